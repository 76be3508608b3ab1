namespace ObnoTec.Framework
{
	/// <summary>
	///   A single screen in the application
	/// </summary>
	public interface IScreen
	{
		/// <summary>
		///   Activates the screen, raised when the screen has been shown
		/// </summary>
		void Activate();

		/// <summary>
		///   Deactivates the screen, raised when another screen was activated
		/// </summary>
		void Deactivate();

		/// <summary>
		///   Checks if the screen can be closed
		/// </summary>
		/// <returns>True if the screen can close, otherwise False</returns>
		bool CanClose();

		/// <summary>
		///   Invokes cleanup before the screen closes
		/// </summary>
		void Close();
	}
}
