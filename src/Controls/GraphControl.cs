using System;

namespace ObnoTec.Controls
{
	/// <summary>
	/// Handler for marker events on a graph.
	/// </summary>
	public delegate void MarkerEventHandler(object sender, MarkerEventArgs e);

	/// <summary>
	/// Handler for indicator events on a graph.
	/// </summary>
	public delegate void GraphIndicatorEventHandler(object sender, GraphIndicatorEventArgs e);

	/// <summary>
	/// Arguments of a marker event.
	/// </summary>
	public class MarkerEventArgs : EventArgs
	{
	}

	/// <summary>
	/// Arguments of an indicator event.
	/// </summary>
	public class GraphIndicatorEventArgs : EventArgs
	{
	}

	/// <summary>
	/// Tracks a GDI drawing context through idle, drawing and ready states.
	/// </summary>
	internal enum GdiContextState
	{
		Idle,
		Drawing,
		Ready
	}
}
