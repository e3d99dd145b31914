using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ValleLia.Drawing
{
	/// <summary>
	/// The gdi32 calls of GdiGraphics where there is no gdi32 (Mono): pens and brushes are kept
	/// as handles of this table, and the drawing goes through a System.Drawing.Graphics made on
	/// the HDC (Graphics.FromHdc draws on the surface the HDC was taken from). The points come in
	/// device pixels, as GdiGraphics computes them for GDI. The raster operations GDI+ lacks:
	/// XOR (7) passes are left out (the three-pass tint of GdiGraphics.Fill then comes to its
	/// merge pass), merge (15) and mask (9) draw half transparent, the rest draws over.
	/// </summary>
	internal static unsafe class GdiManaged
	{
		const int NULL_BRUSH = 5, NULL_PEN = 8;
		const int R2_XORPEN = 7, R2_MASKPEN = 9, R2_MERGEPEN = 15;
		const byte PT_CLOSEFIGURE = 1, PT_LINETO = 2, PT_BEZIERTO = 4, PT_MOVETO = 6;

		/// <summary>
		/// A pen as ExtCreatePen describes it.
		/// </summary>
		private sealed class PenObject
		{
			public Color Color;
			public float Width;
			public DashStyle DashStyle;
			public float[] DashPattern;
			public bool FlatCap;
			public bool MiterJoin;
			public bool Null;
		}

		/// <summary>
		/// A solid brush, or the null brush.
		/// </summary>
		private sealed class BrushObject
		{
			public Color Color;
			public bool Null;
		}

		/// <summary>
		/// What GDI keeps in a device context.
		/// </summary>
		private sealed class DeviceContext
		{
			public IntPtr Hdc;
			public Graphics Graphics;
			public Matrix DeviceTransform;
			public Region Clip;
			public IntPtr Pen;
			public IntPtr Brush;
			public System.Drawing.Point Position;
			public int Rop2 = 13;
			public int PolyFillMode = 1;
			public int BkMode = 2;
			public float MiterLimit = 10f;
			public uint TextColor;
			public GraphicsPath Path;
			public bool Recording;
		}

		private static readonly object sync = new object();
		private static readonly Dictionary<IntPtr, object> objects = new Dictionary<IntPtr, object>();
		private static readonly Dictionary<IntPtr, DeviceContext> contexts = new Dictionary<IntPtr, DeviceContext>();
		private static long nextHandle = 0x10000;
		private static IntPtr nullBrush, nullPen;

		private static IntPtr AddObject(object value)
		{
			lock (sync)
			{
				nextHandle += 4;
				var handle = new IntPtr(nextHandle);
				objects[handle] = value;
				return handle;
			}
		}

		private static T Find<T>(IntPtr handle) where T : class
		{
			lock (sync)
			{
				return objects.TryGetValue(handle, out object value) ? value as T : null;
			}
		}

		private static DeviceContext Get(HDC__* hdc)
		{
			lock (sync)
			{
				var key = (IntPtr)hdc;
				if (!contexts.TryGetValue(key, out DeviceContext dc))
				{
					dc = new DeviceContext { Hdc = key };
					contexts[key] = dc;
				}
				return dc;
			}
		}

		/// <summary>
		/// The Graphics on the HDC, made at the first drawing (setting the state alone makes none).
		/// </summary>
		private static Graphics GetGraphics(DeviceContext dc)
		{
			if (dc.Graphics == null)
			{
				dc.Graphics = Graphics.FromHdc(dc.Hdc);
				if (dc.Clip != null)
				{
					dc.Graphics.Clip = dc.Clip;
				}
			}
			return dc.Graphics;
		}

		/// <summary>
		/// Ends the Graphics on the HDC, so the surface is free when the HDC goes back.
		/// </summary>
		private static void EndGraphics(DeviceContext dc)
		{
			if (dc.Graphics != null)
			{
				dc.Graphics.Flush();
				dc.Graphics.Dispose();
				dc.Graphics = null;
			}
		}

		internal static void SetDeviceTransform(HDC__* hdc, float scaleX, float scaleY, float offsetX, float offsetY)
		{
			lock (sync)
			{
				if (contexts.TryGetValue((IntPtr)hdc, out DeviceContext old))
				{
					EndGraphics(old);
					contexts.Remove((IntPtr)hdc);
				}
			}
			Get(hdc).DeviceTransform = new Matrix(scaleX, 0, 0, scaleY, offsetX, offsetY);
		}

		internal static void* GetStockObject(int i)
		{
			lock (sync)
			{
				if (i == NULL_BRUSH)
				{
					if (nullBrush == IntPtr.Zero)
					{
						nullBrush = AddObject(new BrushObject { Null = true });
					}
					return nullBrush.ToPointer();
				}
				if (i == NULL_PEN)
				{
					if (nullPen == IntPtr.Zero)
					{
						nullPen = AddObject(new PenObject { Null = true });
					}
					return nullPen.ToPointer();
				}
				return null;
			}
		}

		private static Color FromColorRef(uint color) => Color.FromArgb((int)(color & 0xff), (int)((color >> 8) & 0xff), (int)((color >> 16) & 0xff));

		internal static void* CreateSolidBrush(uint color) => AddObject(new BrushObject { Color = FromColorRef(color) }).ToPointer();

		internal static void* ExtCreatePen(uint penStyle, uint width, GdiNative.LOGBRUSH* brush, uint styleCount, uint* style)
		{
			var pen = new PenObject
			{
				Color = FromColorRef(brush->lbColor),
				Width = (penStyle & 0x10000) != 0 ? System.Math.Max(1u, width) : 1f,
				FlatCap = (penStyle & 0xf00) == 0x200,
				MiterJoin = (penStyle & 0xf000) == 0x2000,
				DashStyle = DashStyle.Solid,
			};
			switch (penStyle & 0xf)
			{
				case 1: // PS_DASH
					pen.DashStyle = DashStyle.Dash;
					break;
				case 2: // PS_DOT
					pen.DashStyle = DashStyle.Dot;
					break;
				case 5: // PS_NULL
					pen.Null = true;
					break;
				case 7: // PS_USERSTYLE, lengths in device pixels
					if (styleCount > 0)
					{
						pen.DashPattern = new float[styleCount];
						for (int i = 0; i < styleCount; i++)
						{
							pen.DashPattern[i] = System.Math.Max(1f, style[i] / pen.Width);
						}
					}
					break;
				case 8: // PS_ALTERNATE, every other pixel
					pen.DashPattern = new[] { 1f, 1f };
					break;
			}
			return AddObject(pen).ToPointer();
		}

		internal static int DeleteObject(void* ho)
		{
			lock (sync)
			{
				var handle = (IntPtr)ho;
				if (handle == nullBrush || handle == nullPen)
				{
					return 1;
				}
				return objects.Remove(handle) ? 1 : 0;
			}
		}

		internal static void* SelectObject(HDC__* hdc, void* h)
		{
			DeviceContext dc = Get(hdc);
			object value = Find<object>((IntPtr)h);
			IntPtr old;
			if (value is PenObject)
			{
				old = dc.Pen;
				dc.Pen = (IntPtr)h;
			}
			else if (value is BrushObject)
			{
				old = dc.Brush;
				dc.Brush = (IntPtr)h;
			}
			else
			{
				return null;
			}
			return old.ToPointer();
		}

		/// <summary>
		/// The region comes from Region.GetHrgn, which gives world coordinates here; it is copied
		/// and taken to device pixels. Null drops the clip and ends the Graphics on the HDC (the
		/// HDC goes back right after).
		/// </summary>
		internal static int SelectClipRgn(HDC__* hdc, HRGN__* hrgn)
		{
			DeviceContext dc = Get(hdc);
			dc.Clip?.Dispose();
			dc.Clip = null;
			if (hrgn == null)
			{
				EndGraphics(dc);
				return 1;
			}
			Region region = Region.FromHrgn((IntPtr)hrgn);
			dc.Clip = region.Clone();
			// The wrapper shares the handle that ReleaseHrgn frees.
			GC.SuppressFinalize(region);
			if (dc.DeviceTransform != null)
			{
				dc.Clip.Transform(dc.DeviceTransform);
			}
			if (dc.Graphics != null)
			{
				dc.Graphics.Clip = dc.Clip;
			}
			return 2;
		}

		internal static int SetBkMode(HDC__* hdc, int mode)
		{
			DeviceContext dc = Get(hdc);
			int old = dc.BkMode;
			dc.BkMode = mode;
			return old;
		}

		internal static int SetPolyFillMode(HDC__* hdc, int mode)
		{
			DeviceContext dc = Get(hdc);
			int old = dc.PolyFillMode;
			dc.PolyFillMode = mode;
			return old;
		}

		internal static int SetROP2(HDC__* hdc, int rop2)
		{
			DeviceContext dc = Get(hdc);
			int old = dc.Rop2;
			dc.Rop2 = rop2;
			return old;
		}

		internal static int SetMiterLimit(HDC__* hdc, float limit, float* old)
		{
			DeviceContext dc = Get(hdc);
			if (old != null)
			{
				*old = dc.MiterLimit;
			}
			dc.MiterLimit = limit;
			return 1;
		}

		internal static uint SetTextColor(HDC__* hdc, uint color)
		{
			DeviceContext dc = Get(hdc);
			uint old = dc.TextColor;
			dc.TextColor = color;
			return old;
		}

		private static Color WithRop(DeviceContext dc, Color color)
		{
			return dc.Rop2 == R2_MERGEPEN || dc.Rop2 == R2_MASKPEN ? Color.FromArgb(128, color) : color;
		}

		/// <summary>
		/// The pen selected, null for the null pen or under XOR.
		/// </summary>
		private static Pen CreatePen(DeviceContext dc)
		{
			PenObject value = Find<PenObject>(dc.Pen);
			if (value == null || value.Null || dc.Rop2 == R2_XORPEN)
			{
				return null;
			}
			var pen = new Pen(WithRop(dc, value.Color), value.Width) { DashStyle = value.DashStyle, MiterLimit = dc.MiterLimit };
			if (value.DashPattern != null)
			{
				pen.DashPattern = value.DashPattern;
			}
			LineCap cap = value.FlatCap ? LineCap.Flat : LineCap.Round;
			pen.SetLineCap(cap, cap, value.FlatCap ? DashCap.Flat : DashCap.Round);
			pen.LineJoin = value.MiterJoin ? LineJoin.Miter : LineJoin.Round;
			return pen;
		}

		/// <summary>
		/// The brush selected, null for the null brush or under XOR.
		/// </summary>
		private static Brush CreateBrush(DeviceContext dc)
		{
			BrushObject value = Find<BrushObject>(dc.Brush);
			if (value == null || value.Null || dc.Rop2 == R2_XORPEN)
			{
				return null;
			}
			return new SolidBrush(WithRop(dc, value.Color));
		}

		private static FillMode GetFillMode(DeviceContext dc) => dc.PolyFillMode == 2 ? FillMode.Winding : FillMode.Alternate;

		private static System.Drawing.Point[] ToArray(System.Drawing.Point* points, int count)
		{
			var array = new System.Drawing.Point[System.Math.Max(0, count)];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = points[i];
			}
			return array;
		}

		/// <summary>
		/// Strokes the figure, or between BeginPath and EndPath adds it to the path.
		/// </summary>
		private static void Stroke(DeviceContext dc, Action<GraphicsPath> figure)
		{
			if (dc.Recording)
			{
				figure(dc.Path);
				return;
			}
			using (Pen pen = CreatePen(dc))
			{
				if (pen == null)
				{
					return;
				}
				using (var path = new GraphicsPath())
				{
					figure(path);
					GetGraphics(dc).DrawPath(pen, path);
				}
			}
		}

		/// <summary>
		/// Fills the closed figure with the brush and strokes it with the pen, as GDI's shapes do.
		/// </summary>
		private static void FillAndStroke(DeviceContext dc, Action<GraphicsPath> figure)
		{
			if (dc.Recording)
			{
				figure(dc.Path);
				return;
			}
			using (var path = new GraphicsPath(GetFillMode(dc)))
			{
				figure(path);
				using (Brush brush = CreateBrush(dc))
				{
					if (brush != null)
					{
						GetGraphics(dc).FillPath(brush, path);
					}
				}
				using (Pen pen = CreatePen(dc))
				{
					if (pen != null)
					{
						GetGraphics(dc).DrawPath(pen, path);
					}
				}
			}
		}

		internal static int MoveToEx(HDC__* hdc, int x, int y, System.Drawing.Point* old)
		{
			DeviceContext dc = Get(hdc);
			if (old != null)
			{
				*old = dc.Position;
			}
			dc.Position = new System.Drawing.Point(x, y);
			if (dc.Recording)
			{
				dc.Path.StartFigure();
			}
			return 1;
		}

		internal static int LineTo(HDC__* hdc, int x, int y)
		{
			DeviceContext dc = Get(hdc);
			System.Drawing.Point start = dc.Position;
			var end = new System.Drawing.Point(x, y);
			Stroke(dc, path => path.AddLine(start, end));
			dc.Position = end;
			return 1;
		}

		internal static int Rectangle(HDC__* hdc, int left, int top, int right, int bottom)
		{
			DeviceContext dc = Get(hdc);
			FillAndStroke(dc, path => path.AddRectangle(new System.Drawing.Rectangle(left, top, right - left - 1, bottom - top - 1)));
			return 1;
		}

		internal static int Ellipse(HDC__* hdc, int left, int top, int right, int bottom)
		{
			DeviceContext dc = Get(hdc);
			FillAndStroke(dc, path => path.AddEllipse(new System.Drawing.Rectangle(left, top, right - left - 1, bottom - top - 1)));
			return 1;
		}

		internal static uint SetPixel(HDC__* hdc, int x, int y, uint color)
		{
			DeviceContext dc = Get(hdc);
			using (var brush = new SolidBrush(FromColorRef(color)))
			{
				GetGraphics(dc).FillRectangle(brush, x, y, 1, 1);
			}
			return color;
		}

		internal static int Polyline(HDC__* hdc, System.Drawing.Point* points, int count)
		{
			DeviceContext dc = Get(hdc);
			System.Drawing.Point[] array = ToArray(points, count);
			if (array.Length >= 2)
			{
				Stroke(dc, path =>
				{
					path.StartFigure();
					path.AddLines(array);
				});
			}
			return 1;
		}

		internal static int Polygon(HDC__* hdc, System.Drawing.Point* points, int count)
		{
			DeviceContext dc = Get(hdc);
			System.Drawing.Point[] array = ToArray(points, count);
			if (array.Length >= 2)
			{
				FillAndStroke(dc, path => path.AddPolygon(array));
			}
			return 1;
		}

		internal static int PolyPolyline(HDC__* hdc, System.Drawing.Point* points, uint* counts, uint count)
		{
			for (uint i = 0, start = 0; i < count; start += counts[i], i++)
			{
				Polyline(hdc, points + start, (int)counts[i]);
			}
			return 1;
		}

		internal static int PolyPolygon(HDC__* hdc, System.Drawing.Point* points, int* counts, int count)
		{
			DeviceContext dc = Get(hdc);
			var polygons = new List<System.Drawing.Point[]>();
			for (int i = 0, start = 0; i < count; start += counts[i], i++)
			{
				if (counts[i] >= 2)
				{
					polygons.Add(ToArray(points + start, counts[i]));
				}
			}
			FillAndStroke(dc, path =>
			{
				foreach (System.Drawing.Point[] polygon in polygons)
				{
					path.AddPolygon(polygon);
				}
			});
			return 1;
		}

		internal static int PolyBezier(HDC__* hdc, System.Drawing.Point* points, uint count)
		{
			DeviceContext dc = Get(hdc);
			System.Drawing.Point[] array = ToArray(points, (int)count);
			if (array.Length >= 4)
			{
				Stroke(dc, path =>
				{
					path.StartFigure();
					path.AddBeziers(array);
				});
			}
			return 1;
		}

		/// <summary>
		/// Moves, lines and Bézier runs of three points, a figure closed where the type says so.
		/// </summary>
		internal static int PolyDraw(HDC__* hdc, System.Drawing.Point* points, byte* types, int count)
		{
			DeviceContext dc = Get(hdc);
			System.Drawing.Point position = dc.Position;
			Stroke(dc, path =>
			{
				for (int i = 0; i < count; i++)
				{
					byte type = types[i];
					if ((type & PT_MOVETO) == PT_MOVETO)
					{
						path.StartFigure();
						position = points[i];
					}
					else if ((type & PT_BEZIERTO) != 0 && i + 2 < count)
					{
						path.AddBezier(position, points[i], points[i + 1], points[i + 2]);
						position = points[i + 2];
						type = types[i + 2];
						i += 2;
					}
					else if ((type & PT_LINETO) != 0)
					{
						path.AddLine(position, points[i]);
						position = points[i];
					}
					if ((type & PT_CLOSEFIGURE) != 0 && (type & PT_MOVETO) != PT_MOVETO)
					{
						path.CloseFigure();
					}
				}
			});
			dc.Position = position;
			return 1;
		}

		internal static int BeginPath(HDC__* hdc)
		{
			DeviceContext dc = Get(hdc);
			dc.Path?.Dispose();
			dc.Path = new GraphicsPath();
			dc.Recording = true;
			return 1;
		}

		internal static int EndPath(HDC__* hdc)
		{
			Get(hdc).Recording = false;
			return 1;
		}

		/// <summary>
		/// Fills the path closed, with the brush and the fill mode selected, and drops it.
		/// </summary>
		internal static int FillPath(HDC__* hdc)
		{
			DeviceContext dc = Get(hdc);
			if (dc.Path == null || dc.Recording)
			{
				return 0;
			}
			using (GraphicsPath path = dc.Path)
			using (Brush brush = CreateBrush(dc))
			{
				dc.Path = null;
				path.FillMode = GetFillMode(dc);
				path.CloseAllFigures();
				if (brush != null)
				{
					GetGraphics(dc).FillPath(brush, path);
				}
			}
			return 1;
		}

		internal static int TextOutW(HDC__* hdc, int x, int y, string text, int length)
		{
			DeviceContext dc = Get(hdc);
			using (var brush = new SolidBrush(FromColorRef(dc.TextColor)))
			{
				GetGraphics(dc).DrawString(text.Substring(0, System.Math.Min(length, text.Length)), SystemFonts.DefaultFont, brush, x, y);
			}
			return 1;
		}
	}
}
