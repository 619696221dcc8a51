// Stand-in for the Osklib on-screen keyboard library (a Windows touch keyboard driven through the Windows shell).
// There is no on-screen keyboard on this machine: this plain stand-in only keeps whether the keyboard was asked to be
// shown, so that the program's keyboard buttons (OnScreenKeyboard.Show/Close/Toggle) run.
namespace Osklib
{
	public static class OnScreenKeyboard
	{
		static bool bOpened;

		public static void Show() { bOpened = true; }

		public static void Close() { bOpened = false; }

		public static bool IsOpened() { return bOpened; }
	}
}

namespace Osklib.Interop
{
	/// <summary>
	/// The screen rectangle the keyboard reports for its window.
	/// </summary>
	public struct Rect
	{
		public int Left, Top, Right, Bottom;
	}
}
