using System;
using System.Runtime.InteropServices;

namespace Kassa
{
	// P/Invoke declarations to make it all possible.
	internal class NativeMethods
	{
		public const int WM_QUIT = 0x0012;
		public const int HWND_BROADCAST = 0xffff;
		/// <summary>
		/// Registered by name, so every process asking for "WM_SHOWME" gets the same message id and
		/// a second start can reach the running one.
		/// </summary>
		public static readonly int WM_SHOWME = RegisterWindowMessage ("WM_SHOWME");

		[DllImport ("user32")]
		public static extern bool PostMessage (IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

		[DllImport ("user32")]
		public static extern int RegisterWindowMessage (string message);
	}
}
