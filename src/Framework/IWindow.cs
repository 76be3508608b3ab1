namespace ObnoTec.Framework
{
	/// <summary>
	///   A window that can be shown and closed
	/// </summary>
	public interface IWindow
	{
	}

	/// <summary>
	///   A screen that is shown in an external window
	/// </summary>
	public interface IWindow<T> : IWindow, IScreen
	{
		/// <summary>
		///   Get the windows resulting action
		/// </summary>
		T Result { get; }
	}
}
