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
		/// a second start can reach the running one. Without user32 (Mono on Linux) it is -1, a
		/// message id that never arrives.
		/// </summary>
		public static readonly int WM_SHOWME = Environment.OSVersion.Platform == PlatformID.Win32NT ? RegisterWindowMessage ("WM_SHOWME") : -1;

		[DllImport ("user32")]
		public static extern bool PostMessage (IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

		[DllImport ("user32")]
		public static extern int RegisterWindowMessage (string message);
	}
}
