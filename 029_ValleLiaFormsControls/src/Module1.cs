using System;
using System.Runtime.InteropServices;

/// <summary>
/// このアセンブリが呼ぶ Win32 の関数。
/// user32 stands only on Windows: elsewhere (Mono) no message is sent and 0 comes back.
/// </summary>
internal static unsafe class Module1
{
	[DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
	private static extern long NativeSendMessageW(HWND__* hWnd, uint msg, ulong wParam, long lParam);

	internal static long SendMessageW(HWND__* hWnd, uint msg, ulong wParam, long lParam)
	{
		return Environment.OSVersion.Platform == PlatformID.Win32NT ? NativeSendMessageW(hWnd, msg, wParam, lParam) : 0;
	}
}

/// <summary>
/// ウィンドウハンドルが指す先。ポインタの型としてだけ使います。
/// </summary>
internal struct HWND__
{
}
