using System.Windows.Documents;

namespace ObnoTec.Framework
{
	/// <summary>
	///   Service used to display screens, windows and dialogs
	/// </summary>
	public interface IShow
	{
		/// <summary>
		///   Show the screen in the application, by default screens are stackable
		/// </summary>
		/// <param name="screen">The screen object</param>
		/// <param name="forceClose">Is the screen should be forced closed (without prompt)</param>
		void Screen(IScreen screen, bool forceClose);

		/// <summary>
		///   Show a window for this screen
		/// </summary>
		void Window(IWindow window);

		/// <summary>
		///   Show a window for this screen, awaiting the window's result
		/// </summary>
		/// <param name="window">The window object</param>
		/// <typeparam name="T">The result type</typeparam>
		T Window<T>(IWindow<T> window);

		/// <summary>
		///   Open dialog to save file
		/// </summary>
		/// <param name="fileName">The default file name</param>
		/// <param name="ext">The default extension to use</param>
		/// <param name="filter">The available file extensions to select</param>
		string SaveFileDialog(string fileName, string ext, string filter);

		/// <summary>
		///   Open dialog to open a single file
		/// </summary>
		/// <param name="initialDirectory">The default directory on open</param>
		/// <param name="filter">The available file extensions to select</param>
		string OpenFileDialog(string initialDirectory, string filter);

		/// <summary>
		///   Open dialog to open a directory
		/// </summary>
		/// <param name="initialDirectory">The default directory on open</param>
		/// <returns>A path to a directory</returns>
		string OpenFolderDialog(string initialDirectory);

		/// <summary>
		///   Open dialog to print a document
		/// </summary>
		void PrintDialog(DocumentPaginator document);

		/// <summary>
		///   Close a window
		/// </summary>
		/// <param name="window">The window object</param>
		void Close(IWindow window);

		/// <summary>
		///   Show a confirmation dialog
		/// </summary>
		/// <param name="textKey">The language key used in the message</param>
		/// <param name="args">The message string replacement arguments</param>
		bool Confirmation(string textKey, params object[] args);

		/// <summary>
		///   Show a warning dialog
		/// </summary>
		/// <param name="textKey">The language key used in the message</param>
		/// <param name="args">The message string replacement arguments</param>
		void Warning(string textKey, params object[] args);

		/// <summary>
		///   Show an error dialog
		/// </summary>
		/// <param name="textKey">The language key used in the message</param>
		/// <param name="args">The message string replacement arguments</param>
		void Error(string textKey, params object[] args);

		/// <summary>
		///   Show a notice dialog
		/// </summary>
		/// <param name="textKey">The language key used in the message</param>
		/// <param name="args">The message string replacement arguments</param>
		void Notice(string textKey, params object[] args);
	}
}
