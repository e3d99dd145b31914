using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia
{
	/// <summary>
	/// The window messages the windows send themselves.
	/// </summary>
	public static class WindowMessages
	{
		public const int SYSCOMMAND = 0x0112;
	}

	// Opaque window and menu handles of user32, as the windows' native calls take them.
	internal struct HWND__ { }
	internal struct HMENU__ { }

	/// <summary>
	/// The native calls of the message filter and the windows, and the filter's scroll count.
	/// user32 stands only on Windows: elsewhere the key state comes from Windows Forms and a message
	/// to another window is not sent.
	/// </summary>
	internal static unsafe class Module1
	{
		/// <summary>Scroll clicks counted towards the next zoom step (MessageFilter).</summary>
		public static int mmc_scroll_mouse_count;

		private static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

		[DllImport("user32.dll", EntryPoint = "SendMessageW")]
		private static extern long NativeSendMessageW(HWND__* hWnd, uint msg, ulong wParam, long lParam);

		[DllImport("user32.dll", EntryPoint = "GetKeyState")]
		private static extern short NativeGetKeyState(int virtualKey);

		[DllImport("user32.dll", EntryPoint = "GetSystemMenu")]
		private static extern HMENU__* NativeGetSystemMenu(HWND__* hWnd, int revert);

		public static long SendMessageW(HWND__* hWnd, uint msg, ulong wParam, long lParam)
		{
			return IsWindows ? NativeSendMessageW(hWnd, msg, wParam, lParam) : 0;
		}

		/// <summary>
		/// The key's state, bit 0x80 while it is down (Shift 16, Ctrl 17, Alt 18 from Windows Forms
		/// where user32 is missing).
		/// </summary>
		public static short GetKeyState(int virtualKey)
		{
			if (IsWindows)
				return NativeGetKeyState(virtualKey);
			Keys modifier = virtualKey == 16 ? Keys.Shift : virtualKey == 17 ? Keys.Control : virtualKey == 18 ? Keys.Alt : Keys.None;
			return (short)((modifier != Keys.None && (Control.ModifierKeys & modifier) == modifier) ? 0x80 : 0);
		}

		/// <summary>The window's system menu; null where user32 is missing.</summary>
		public static HMENU__* GetSystemMenu(IntPtr handle)
		{
			return IsWindows ? NativeGetSystemMenu((HWND__*)handle.ToPointer(), 0) : null;
		}
	}

	public partial class ChildForm
	{
		/// <summary>
		/// Takes the window's system menu once it has a handle.
		/// </summary>
		private unsafe void InitializeCustomSystemMenu()
		{
			hSystemMenu = (IntPtr)Module1.GetSystemMenu(Handle);
		}
	}

	public partial class SubForm
	{
		private unsafe void InitializeCustomSystemMenu()
		{
			hSystemMenu = Module1.GetSystemMenu(Handle);
		}
	}
}
