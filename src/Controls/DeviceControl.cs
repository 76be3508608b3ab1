using System;

namespace ObnoTec.Controls
{
	/// <summary>
	/// Handler for device events raised by a device control.
	/// </summary>
	public delegate void DeviceEventHandler(object sender, DeviceEventArgs e);

	/// <summary>
	/// Handler raised when a device control draws.
	/// </summary>
	public delegate void DrawEventHandler(object sender, DrawEventArgs e);

	/// <summary>
	/// Arguments of a device event.
	/// </summary>
	public class DeviceEventArgs : EventArgs
	{
	}

	/// <summary>
	/// Arguments of a draw event.
	/// </summary>
	public class DrawEventArgs : EventArgs
	{
	}
}
