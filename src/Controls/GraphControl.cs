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
	/// Tracks a GDI drawing context through idle, drawing and ready states.
	/// </summary>
	internal enum GdiContextState
	{
		Idle,
		Drawing,
		Ready
	}
}
