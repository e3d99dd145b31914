using System.Runtime.InteropServices;

/// <summary>
/// このアセンブリが呼ぶ Win32 の関数。
/// </summary>
internal static unsafe class Module1
{
	[DllImport("user32.dll", CharSet = CharSet.Unicode)]
	internal static extern long SendMessageW(HWND__* hWnd, uint msg, ulong wParam, long lParam);
}

/// <summary>
/// ウィンドウハンドルが指す先。ポインタの型としてだけ使います。
/// </summary>
internal struct HWND__
{
}
