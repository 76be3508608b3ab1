/*
 * Declares Kernel32 functions to create a file mapping, map and unmap views of it, and close
 * handles, with callers doing all cleanup themselves.
 */
using System;
using System.Runtime.InteropServices;

namespace ObnoTec
{
	internal static class NativeMethods
	{
		/// <summary>
		/// CharSet.Unicode marshals lpName as UTF-16 and binds to the wide-character
		/// CreateFileMapping entry point.
		/// </summary>
		[DllImport("Kernel32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr CreateFileMapping(IntPtr hFile, IntPtr lpAttributes, uint flProtect, uint dwMaximumSizeHigh, uint dwMaximumSizeLow, string lpName);

		[DllImport("Kernel32.dll")]
		public static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, uint dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, uint dwNumberOfBytesToMap);

		[DllImport("Kernel32.dll")]
		public static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

		[DllImport("Kernel32.dll")]
		public static extern bool CloseHandle(IntPtr hObject);
	}
}
