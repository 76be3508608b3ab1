namespace ObnoTec.Framework
{
	/// <summary>
	/// Host that owns the application panel into which screens are opened.
	/// </summary>
	public interface IShell
	{
		/// <summary>
		///   Open a screen in the applications panel
		/// </summary>
		/// <param name="screen">The screen object</param>
		/// <param name="forceClose">True is the screen should be forced to close (without prompt)</param>
		void OpenScreen(IScreen screen, bool forceClose);
	}
}
