using System;
using System.Runtime.InteropServices;

namespace ValleLia.Drawing
{
	/// <summary>
	/// GdiGraphics が呼ぶ gdi32 の関数と、点と種類の共有バッファ。
	/// </summary>
	internal static unsafe class GdiNative
	{
		/// <summary>
		/// デバイス座標の点のバッファ（全インスタンスで共有、GdiGraphics.FreeStatic が解放）。
		/// </summary>
		internal static System.Drawing.Point* pointBuffer;
		internal static int pointBufferSize;

		/// <summary>
		/// PolyDraw の点の種類のバッファ。
		/// </summary>
		internal static byte* typeBuffer;
		internal static int typeBufferSize;

		internal static byte* pathTypeBuffer => typeBuffer;

		internal static void* malloc(int size) => Marshal.AllocHGlobal(size).ToPointer();

		internal static void free(void* p) => Marshal.FreeHGlobal((IntPtr)p);

		[DllImport("gdi32.dll")] internal static extern void* SelectObject(HDC__* hdc, void* h);
		[DllImport("gdi32.dll")] internal static extern int DeleteObject(void* ho);
		[DllImport("gdi32.dll")] internal static extern void* GetStockObject(int i);
		[DllImport("gdi32.dll")] internal static extern int SelectClipRgn(HDC__* hdc, HRGN__* hrgn);
		[DllImport("gdi32.dll")] internal static extern int SetBkMode(HDC__* hdc, int mode);
		[DllImport("gdi32.dll")] internal static extern int SetPolyFillMode(HDC__* hdc, int mode);
		[DllImport("gdi32.dll")] internal static extern int SetROP2(HDC__* hdc, int rop2);
		[DllImport("gdi32.dll")] internal static extern int SetMiterLimit(HDC__* hdc, float limit, float* old);
		[DllImport("gdi32.dll")] internal static extern uint SetTextColor(HDC__* hdc, uint color);
		[DllImport("gdi32.dll")] internal static extern void* CreateSolidBrush(uint color);
		[DllImport("gdi32.dll")] internal static extern void* ExtCreatePen(uint penStyle, uint width, LOGBRUSH* brush, uint styleCount, uint* style);
		[DllImport("gdi32.dll")] internal static extern int MoveToEx(HDC__* hdc, int x, int y, System.Drawing.Point* old);
		[DllImport("gdi32.dll")] internal static extern int LineTo(HDC__* hdc, int x, int y);
		[DllImport("gdi32.dll")] internal static extern int Rectangle(HDC__* hdc, int left, int top, int right, int bottom);
		[DllImport("gdi32.dll")] internal static extern int Ellipse(HDC__* hdc, int left, int top, int right, int bottom);
		[DllImport("gdi32.dll")] internal static extern uint SetPixel(HDC__* hdc, int x, int y, uint color);
		[DllImport("gdi32.dll")] internal static extern int Polyline(HDC__* hdc, System.Drawing.Point* points, int count);
		[DllImport("gdi32.dll")] internal static extern int Polygon(HDC__* hdc, System.Drawing.Point* points, int count);
		[DllImport("gdi32.dll")] internal static extern int PolyPolyline(HDC__* hdc, System.Drawing.Point* points, uint* counts, uint count);
		[DllImport("gdi32.dll")] internal static extern int PolyPolygon(HDC__* hdc, System.Drawing.Point* points, int* counts, int count);
		[DllImport("gdi32.dll")] internal static extern int PolyBezier(HDC__* hdc, System.Drawing.Point* points, uint count);
		[DllImport("gdi32.dll")] internal static extern int PolyDraw(HDC__* hdc, System.Drawing.Point* points, byte* types, int count);
		[DllImport("gdi32.dll")] internal static extern int BeginPath(HDC__* hdc);
		[DllImport("gdi32.dll")] internal static extern int EndPath(HDC__* hdc);
		[DllImport("gdi32.dll")] internal static extern int FillPath(HDC__* hdc);
		[DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern int TextOutW(HDC__* hdc, int x, int y, string text, int length);

		/// <summary>
		/// ExtCreatePen のブラシ。
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct LOGBRUSH
		{
			public uint lbStyle;
			public uint lbColor;
			public UIntPtr lbHatch;
		}
	}

	/// <summary>
	/// デバイスコンテキストのハンドルが指す先。ポインタの型としてだけ使います。
	/// </summary>
	internal struct HDC__
	{
	}

	/// <summary>
	/// リージョンのハンドルが指す先。ポインタの型としてだけ使います。
	/// </summary>
	internal struct HRGN__
	{
	}

	/// <summary>
	/// GdiItems の点バッファの確保と解放。
	/// </summary>
	internal static unsafe class Module1
	{
		internal static void free(void* p) => GdiNative.free(p);
	}
}
