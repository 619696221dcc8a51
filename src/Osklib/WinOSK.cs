using Osklib;
using Osklib.Interop;
using System;
using System.Runtime.InteropServices;

namespace Osklib
{
	/// <summary>
	/// Public mode. NotSupported is 1 here, while the interop enum uses 0 for it, so values must be
	/// mapped, not cast.
	/// </summary>
	public enum OnScreenKeyboardDisplayMode
	{
		None = 0,
		NotSupported = 1, // OnScreenKeyboardHelper.IsAvailable == false
		Floating = 2,     // Keyboard is on top of anything else
		Docked = 3        // Keyboard is at bottom of some window, it is resized and placed such that
						  // the window above it is not covered
	}
}

namespace Osklib.Interop
{
	/// <summary>
	/// Numbers as returned by GetIhmLocation; the value 1 is not defined.
	/// </summary>
	enum DisplayMode
	{
		NotSupported = 0,
		Floating = 2,
		Docked = 3
	}

	[ComImport]
	[Guid("9767060c-9476-42e2-8f7b-2f10fd13765c")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IImmersiveShellBroker
	{
		/// <summary>
		/// Fills the first interface slot. Without it, GetInputHostManagerBroker would call the
		/// wrong vtable entry.
		/// </summary>
		void Dummy();
		IInputHostManagerBroker GetInputHostManagerBroker();
	}

	[ComImport]
	[Guid("2166ee67-71df-4476-8394-0ced2ed05274")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IInputHostManagerBroker
	{
		/// <summary>
		/// Method order in ComImport interfaces follows the vtable and must not change.
		/// </summary>
		void GetIhmLocation(out Rect rect, out DisplayMode mode);
	}

	/// <summary>
	/// Fixed buffer requires unsafe. dwOSVersionInfoSize must be set to the struct size before use.
	/// </summary>
	unsafe struct RTL_OSVERSIONINFOEXW
	{
		public uint dwOSVersionInfoSize;
		public int dwMajorVersion;
		public int dwMinorVersion;
		public int dwBuildNumber;
		public uint dwPlatformId;
		public fixed char szCSDVersion[128];
		public ushort wServicePackMajor;
		public ushort wServicePackMinor;
		public ushort wSuiteMask;
		public byte wProductType;
		public byte wReserved;
	}
}

internal static class Useful
{
	[DllImport("shell32.dll", EntryPoint = "IsUserAnAdmin", SetLastError = false)]
	static extern bool IsUserAnAdmin();

	/// <summary>
	/// Where shell32 does not exist (Mono on Linux) the user counts as no administrator.
	/// </summary>
	public static bool IsUserAnAdministrator() { try { return IsUserAnAdmin(); } catch (DllNotFoundException) { return false; } }
}
