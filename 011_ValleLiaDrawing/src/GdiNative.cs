/*
 * Routes each gdi32 call the renderer makes through one switch. On Windows each wrapper calls the
 * matching gdi32 export, and elsewhere it passes the same arguments to GdiManaged. IsNative is
 * read once, when the class is initialized, so one process never mixes the two paths. Callers pass
 * device handles as HDC__ and HRGN__ pointers. They pass points and PolyDraw types in the shared
 * unmanaged buffers held here, which are taken with malloc and given back with free.
 */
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
		/// <summary>
		/// Capacity recorded for pointBuffer. It is static like the buffer, so every GdiGraphics
		/// instance sees the same value, and it has to be updated whenever the buffer is
		/// reallocated.
		/// </summary>
		internal static int pointBufferSize;

		/// <summary>
		/// PolyDraw の点の種類のバッファ。
		/// </summary>
		internal static byte* typeBuffer;
		/// <summary>
		/// Capacity recorded for typeBuffer, kept in step with it the same way pointBufferSize is
		/// with pointBuffer.
		/// </summary>
		internal static int typeBufferSize;

		/// <summary>
		/// Another name for typeBuffer, not a second allocation. Writes through either name land in
		/// the same memory, so path types and PolyDraw types cannot be held at the same time.
		/// </summary>
		internal static byte* pathTypeBuffer => typeBuffer;

		/// <summary>
		/// Takes size bytes through AllocHGlobal. The bytes are not cleared, and a failed
		/// allocation throws OutOfMemoryException instead of returning null.
		/// </summary>
		internal static void* malloc(int size) => Marshal.AllocHGlobal(size).ToPointer();

		/// <summary>
		/// Gives memory back through FreeHGlobal. Pass only pointers that malloc returned, and free
		/// each one at most once.
		/// </summary>
		internal static void free(void* p) => Marshal.FreeHGlobal((IntPtr)p);

		/// <summary>
		/// gdi32 is there on Windows only; elsewhere (Mono) the same calls draw through
		/// System.Drawing on the surface of the HDC (GdiManaged).
		/// </summary>
		internal static readonly bool IsNative = Environment.OSVersion.Platform == PlatformID.Win32NT;

		/// <summary>
		/// The world-to-device transform of the Graphics the HDC was taken from; the clip regions
		/// come in world coordinates where GDI is emulated, so it needs it. Nothing to do on Windows.
		/// </summary>
		internal static void SetDeviceTransform(HDC__* hdc, float scaleX, float scaleY, float offsetX, float offsetY)
		{
			// Only the emulated path keeps the transform. On Windows the arguments are dropped,
			// because gdi32 maps the coordinates itself.
			if (!IsNative)
			{
				GdiManaged.SetDeviceTransform(hdc, scaleX, scaleY, offsetX, offsetY);
			}
		}

		/// <summary>
		/// Each wrapper below picks its target from IsNative on every call and returns whatever
		/// that target returns, so error codes and null handles come back unchanged.
		/// </summary>
		internal static void* SelectObject(HDC__* hdc, void* h) => IsNative ? NativeSelectObject(hdc, h) : GdiManaged.SelectObject(hdc, h);
		internal static int DeleteObject(void* ho) => IsNative ? NativeDeleteObject(ho) : GdiManaged.DeleteObject(ho);
		internal static void* GetStockObject(int i) => IsNative ? NativeGetStockObject(i) : GdiManaged.GetStockObject(i);
		internal static int SelectClipRgn(HDC__* hdc, HRGN__* hrgn) => IsNative ? NativeSelectClipRgn(hdc, hrgn) : GdiManaged.SelectClipRgn(hdc, hrgn);
		internal static int SetBkMode(HDC__* hdc, int mode) => IsNative ? NativeSetBkMode(hdc, mode) : GdiManaged.SetBkMode(hdc, mode);
		internal static int SetPolyFillMode(HDC__* hdc, int mode) => IsNative ? NativeSetPolyFillMode(hdc, mode) : GdiManaged.SetPolyFillMode(hdc, mode);
		internal static int SetROP2(HDC__* hdc, int rop2) => IsNative ? NativeSetROP2(hdc, rop2) : GdiManaged.SetROP2(hdc, rop2);
		internal static int SetMiterLimit(HDC__* hdc, float limit, float* old) => IsNative ? NativeSetMiterLimit(hdc, limit, old) : GdiManaged.SetMiterLimit(hdc, limit, old);
		internal static uint SetTextColor(HDC__* hdc, uint color) => IsNative ? NativeSetTextColor(hdc, color) : GdiManaged.SetTextColor(hdc, color);
		internal static void* CreateSolidBrush(uint color) => IsNative ? NativeCreateSolidBrush(color) : GdiManaged.CreateSolidBrush(color);
		/// <summary>
		/// brush points to a LOGBRUSH laid out as below, and style points to styleCount dash
		/// lengths. Both must stay valid until the call returns.
		/// </summary>
		internal static void* ExtCreatePen(uint penStyle, uint width, LOGBRUSH* brush, uint styleCount, uint* style) => IsNative ? NativeExtCreatePen(penStyle, width, brush, styleCount, style) : GdiManaged.ExtCreatePen(penStyle, width, brush, styleCount, style);
		internal static int MoveToEx(HDC__* hdc, int x, int y, System.Drawing.Point* old) => IsNative ? NativeMoveToEx(hdc, x, y, old) : GdiManaged.MoveToEx(hdc, x, y, old);
		internal static int LineTo(HDC__* hdc, int x, int y) => IsNative ? NativeLineTo(hdc, x, y) : GdiManaged.LineTo(hdc, x, y);
		internal static int Rectangle(HDC__* hdc, int left, int top, int right, int bottom) => IsNative ? NativeRectangle(hdc, left, top, right, bottom) : GdiManaged.Rectangle(hdc, left, top, right, bottom);
		internal static int Ellipse(HDC__* hdc, int left, int top, int right, int bottom) => IsNative ? NativeEllipse(hdc, left, top, right, bottom) : GdiManaged.Ellipse(hdc, left, top, right, bottom);
		internal static uint SetPixel(HDC__* hdc, int x, int y, uint color) => IsNative ? NativeSetPixel(hdc, x, y, color) : GdiManaged.SetPixel(hdc, x, y, color);
		internal static int Polyline(HDC__* hdc, System.Drawing.Point* points, int count) => IsNative ? NativePolyline(hdc, points, count) : GdiManaged.Polyline(hdc, points, count);
		internal static int Polygon(HDC__* hdc, System.Drawing.Point* points, int count) => IsNative ? NativePolygon(hdc, points, count) : GdiManaged.Polygon(hdc, points, count);
		/// <summary>
		/// The count arrays differ in type, uint here and int for PolyPolygon, to match the two
		/// gdi32 signatures. Each entry is the point count of one figure, and the entries together
		/// must not exceed the points in the buffer.
		/// </summary>
		internal static int PolyPolyline(HDC__* hdc, System.Drawing.Point* points, uint* counts, uint count) => IsNative ? NativePolyPolyline(hdc, points, counts, count) : GdiManaged.PolyPolyline(hdc, points, counts, count);
		internal static int PolyPolygon(HDC__* hdc, System.Drawing.Point* points, int* counts, int count) => IsNative ? NativePolyPolygon(hdc, points, counts, count) : GdiManaged.PolyPolygon(hdc, points, counts, count);
		internal static int PolyBezier(HDC__* hdc, System.Drawing.Point* points, uint count) => IsNative ? NativePolyBezier(hdc, points, count) : GdiManaged.PolyBezier(hdc, points, count);
		/// <summary>
		/// types holds one byte per point, so points and types must both have count entries. This
		/// is why pointBuffer and typeBuffer are filled together.
		/// </summary>
		internal static int PolyDraw(HDC__* hdc, System.Drawing.Point* points, byte* types, int count) => IsNative ? NativePolyDraw(hdc, points, types, count) : GdiManaged.PolyDraw(hdc, points, types, count);
		/// <summary>
		/// BeginPath, EndPath and FillPath form one sequence on an HDC: figures drawn between the
		/// first two are recorded as a path, and FillPath then fills that path.
		/// </summary>
		internal static int BeginPath(HDC__* hdc) => IsNative ? NativeBeginPath(hdc) : GdiManaged.BeginPath(hdc);
		internal static int EndPath(HDC__* hdc) => IsNative ? NativeEndPath(hdc) : GdiManaged.EndPath(hdc);
		internal static int FillPath(HDC__* hdc) => IsNative ? NativeFillPath(hdc) : GdiManaged.FillPath(hdc);
		/// <summary>
		/// length counts the UTF-16 chars of text, not bytes.
		/// </summary>
		internal static int TextOutW(HDC__* hdc, int x, int y, string text, int length) => IsNative ? NativeTextOutW(hdc, x, y, text, length) : GdiManaged.TextOutW(hdc, x, y, text, length);

		/// <summary>
		/// The imports are private and named Native*, with the real export name given in
		/// EntryPoint, so the wrappers above can use the gdi32 names without a clash.
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "SelectObject")] static extern void* NativeSelectObject(HDC__* hdc, void* h);
		[DllImport("gdi32.dll", EntryPoint = "DeleteObject")] static extern int NativeDeleteObject(void* ho);
		[DllImport("gdi32.dll", EntryPoint = "GetStockObject")] static extern void* NativeGetStockObject(int i);
		[DllImport("gdi32.dll", EntryPoint = "SelectClipRgn")] static extern int NativeSelectClipRgn(HDC__* hdc, HRGN__* hrgn);
		[DllImport("gdi32.dll", EntryPoint = "SetBkMode")] static extern int NativeSetBkMode(HDC__* hdc, int mode);
		[DllImport("gdi32.dll", EntryPoint = "SetPolyFillMode")] static extern int NativeSetPolyFillMode(HDC__* hdc, int mode);
		[DllImport("gdi32.dll", EntryPoint = "SetROP2")] static extern int NativeSetROP2(HDC__* hdc, int rop2);
		[DllImport("gdi32.dll", EntryPoint = "SetMiterLimit")] static extern int NativeSetMiterLimit(HDC__* hdc, float limit, float* old);
		[DllImport("gdi32.dll", EntryPoint = "SetTextColor")] static extern uint NativeSetTextColor(HDC__* hdc, uint color);
		[DllImport("gdi32.dll", EntryPoint = "CreateSolidBrush")] static extern void* NativeCreateSolidBrush(uint color);
		[DllImport("gdi32.dll", EntryPoint = "ExtCreatePen")] static extern void* NativeExtCreatePen(uint penStyle, uint width, LOGBRUSH* brush, uint styleCount, uint* style);
		[DllImport("gdi32.dll", EntryPoint = "MoveToEx")] static extern int NativeMoveToEx(HDC__* hdc, int x, int y, System.Drawing.Point* old);
		[DllImport("gdi32.dll", EntryPoint = "LineTo")] static extern int NativeLineTo(HDC__* hdc, int x, int y);
		[DllImport("gdi32.dll", EntryPoint = "Rectangle")] static extern int NativeRectangle(HDC__* hdc, int left, int top, int right, int bottom);
		[DllImport("gdi32.dll", EntryPoint = "Ellipse")] static extern int NativeEllipse(HDC__* hdc, int left, int top, int right, int bottom);
		[DllImport("gdi32.dll", EntryPoint = "SetPixel")] static extern uint NativeSetPixel(HDC__* hdc, int x, int y, uint color);
		[DllImport("gdi32.dll", EntryPoint = "Polyline")] static extern int NativePolyline(HDC__* hdc, System.Drawing.Point* points, int count);
		[DllImport("gdi32.dll", EntryPoint = "Polygon")] static extern int NativePolygon(HDC__* hdc, System.Drawing.Point* points, int count);
		[DllImport("gdi32.dll", EntryPoint = "PolyPolyline")] static extern int NativePolyPolyline(HDC__* hdc, System.Drawing.Point* points, uint* counts, uint count);
		[DllImport("gdi32.dll", EntryPoint = "PolyPolygon")] static extern int NativePolyPolygon(HDC__* hdc, System.Drawing.Point* points, int* counts, int count);
		[DllImport("gdi32.dll", EntryPoint = "PolyBezier")] static extern int NativePolyBezier(HDC__* hdc, System.Drawing.Point* points, uint count);
		[DllImport("gdi32.dll", EntryPoint = "PolyDraw")] static extern int NativePolyDraw(HDC__* hdc, System.Drawing.Point* points, byte* types, int count);
		[DllImport("gdi32.dll", EntryPoint = "BeginPath")] static extern int NativeBeginPath(HDC__* hdc);
		[DllImport("gdi32.dll", EntryPoint = "EndPath")] static extern int NativeEndPath(HDC__* hdc);
		[DllImport("gdi32.dll", EntryPoint = "FillPath")] static extern int NativeFillPath(HDC__* hdc);
		/// <summary>
		/// CharSet.Unicode marshals the string as UTF-16, which is what the W export expects.
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "TextOutW", CharSet = CharSet.Unicode)] static extern int NativeTextOutW(HDC__* hdc, int x, int y, string text, int length);

		/// <summary>
		/// ExtCreatePen のブラシ。
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct LOGBRUSH
		{
			public uint lbStyle;
			public uint lbColor;
			/// <summary>
			/// UIntPtr makes this field pointer-sized, so the struct is 12 bytes in a 32-bit
			/// process and 16 in a 64-bit one, matching the ULONG_PTR in the Win32 layout.
			/// </summary>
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
		/// <summary>
		/// Forwards to GdiNative.free, so a pointer from GdiNative.malloc can be released through
		/// either class.
		/// </summary>
		internal static void free(void* p) => GdiNative.free(p);
	}
}
