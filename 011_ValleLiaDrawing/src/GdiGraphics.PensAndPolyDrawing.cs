using System;
using System.Collections.Generic;
using System.Drawing;

namespace ValleLia.Drawing
{
	public partial class GdiGraphics
	{
		// ExtCreatePen styles.
		const uint PS_SOLID = 0, PS_DOT = 2, PS_USERSTYLE = 7, PS_ALTERNATE = 8;
		const uint PS_ENDCAP_ROUND = 0x000, PS_ENDCAP_FLAT = 0x200, PS_JOIN_MITER = 0x2000;
		const uint PS_COSMETIC = 0x00000, PS_GEOMETRIC = 0x10000;

		static uint ToColorRef(Color color) => (uint)color.R | (uint)color.G << 8 | (uint)color.B << 16;

		/// <summary>
		/// Creates a geometric pen. The width and the dash lengths are world units, taken to device
		/// pixels with the same scale as PointToDevice; a width under one pixel gives a one-pixel pen.
		/// A pattern of one entry or fewer, or null, is solid, as DrawingResource.SetPen reads it.
		/// </summary>
		unsafe void* CreatePen(Color color, float width, float[] pattern, bool endCapRound)
		{
			GdiNative.LOGBRUSH brush = new GdiNative.LOGBRUSH { lbStyle = 0, lbColor = ToColorRef(color) };
			uint deviceWidth = (uint)System.Math.Max(1.0, width * scale * dpiXScale + 0.5);
			uint style = PS_GEOMETRIC | PS_JOIN_MITER | (endCapRound ? PS_ENDCAP_ROUND : PS_ENDCAP_FLAT);
			if (pattern == null || pattern.Length <= 1)
			{
				return GdiNative.ExtCreatePen(style | PS_SOLID, deviceWidth, &brush, 0, null);
			}
			uint* dashes = stackalloc uint[pattern.Length];
			for (int i = 0; i < pattern.Length; i++)
			{
				dashes[i] = (uint)System.Math.Max(1.0, pattern[i] * scale * dpiXScale + 0.5);
			}
			return GdiNative.ExtCreatePen(style | PS_USERSTYLE, deviceWidth, &brush, (uint)pattern.Length, dashes);
		}

		/// <summary>
		/// The valvavan (dotted) pen sets every other pixel; GDI draws that style only one pixel wide.
		/// </summary>
		unsafe void* CreateValvavanPen(Color color, float width)
		{
			GdiNative.LOGBRUSH brush = new GdiNative.LOGBRUSH { lbStyle = 0, lbColor = ToColorRef(color) };
			return GdiNative.ExtCreatePen(PS_COSMETIC | PS_ALTERNATE, 1, &brush, 0, null);
		}

		/// <summary>
		/// Hidden lines are drawn dotted and one pixel wide, whatever their own width.
		/// </summary>
		unsafe void* CreateHidePen(Color color)
		{
			GdiNative.LOGBRUSH brush = new GdiNative.LOGBRUSH { lbStyle = 0, lbColor = ToColorRef(color) };
			return GdiNative.ExtCreatePen(PS_COSMETIC | PS_DOT, 1, &brush, 0, null);
		}

		static unsafe void EnsurePointBuffer(int count)
		{
			if (GdiNative.pointBufferSize < count)
			{
				if (GdiNative.pointBuffer != null)
				{
					GdiNative.free(GdiNative.pointBuffer);
				}
				GdiNative.pointBuffer = (Point*)GdiNative.malloc(count * sizeof(Point));
				GdiNative.pointBufferSize = count;
			}
		}

		/// <summary>
		/// Puts the world points into the shared buffer as device points.
		/// </summary>
		unsafe void SetPointBuffer(List<PointF> points)
		{
			EnsurePointBuffer(points.Count);
			for (int i = 0; i < points.Count; i++)
			{
				GdiNative.pointBuffer[i] = PointToDevice(points[i]);
			}
		}

		unsafe void SetPointBuffer(PointF* points, int count)
		{
			EnsurePointBuffer(count);
			for (int i = 0; i < count; i++)
			{
				GdiNative.pointBuffer[i] = PointToDevice(points[i]);
			}
		}

		unsafe void SetPathTypeBuffer(List<byte> types)
		{
			if (GdiNative.typeBufferSize < types.Count)
			{
				if (GdiNative.typeBuffer != null)
				{
					GdiNative.free(GdiNative.typeBuffer);
				}
				GdiNative.typeBuffer = (byte*)GdiNative.malloc(types.Count);
				GdiNative.typeBufferSize = types.Count;
			}
			for (int i = 0; i < types.Count; i++)
			{
				GdiNative.typeBuffer[i] = types[i];
			}
		}

		/// <summary>
		/// Draws one line with a solid pen of its own colour and pixel width; the current pen is
		/// selected back afterwards.
		/// </summary>
		public unsafe void DrawLine(PointF s, PointF e, Color color, int width)
		{
			GdiNative.LOGBRUSH brush = new GdiNative.LOGBRUSH { lbStyle = 0, lbColor = ToColorRef(color) };
			void* pen = GdiNative.ExtCreatePen(PS_GEOMETRIC | PS_SOLID | PS_ENDCAP_FLAT | PS_JOIN_MITER, (uint)System.Math.Max(1, width), &brush, 0, null);
			void* old = GdiNative.SelectObject((HDC__*)hDC, pen);
			Point p1 = PointToDevice(s);
			Point p2 = PointToDevice(e);
			GdiNative.MoveToEx((HDC__*)hDC, p1.X, p1.Y, null);
			GdiNative.LineTo((HDC__*)hDC, p2.X, p2.Y);
			GdiNative.SelectObject((HDC__*)hDC, old);
			GdiNative.DeleteObject(pen);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// DrawXline with a solid pen of its own colour and pixel width.
		/// </summary>
		public unsafe void DrawXline(PointF p, PointF v, Color color, int width)
		{
			GdiNative.LOGBRUSH brush = new GdiNative.LOGBRUSH { lbStyle = 0, lbColor = ToColorRef(color) };
			void* pen = GdiNative.ExtCreatePen(PS_GEOMETRIC | PS_SOLID | PS_ENDCAP_FLAT | PS_JOIN_MITER, (uint)System.Math.Max(1, width), &brush, 0, null);
			void* old = GdiNative.SelectObject((HDC__*)hDC, pen);
			DrawXline(p, v);
			GdiNative.SelectObject((HDC__*)hDC, old);
			GdiNative.DeleteObject(pen);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// An axis arrow: from the device point of point, length pixels along vector (already in
		/// device orientation), a head of a quarter of the length, and the axis letter past the tip.
		/// </summary>
		public unsafe void DrawArrow(PointF point, PointF vector, float length, Color color, char character)
		{
			Point s = PointToDevice(point);
			float ex = s.X + vector.X * length;
			float ey = s.Y + vector.Y * length;
			float vl = (float)System.Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
			GdiNative.LOGBRUSH brush = new GdiNative.LOGBRUSH { lbStyle = 0, lbColor = ToColorRef(color) };
			void* pen = GdiNative.ExtCreatePen(PS_COSMETIC | PS_SOLID, 1, &brush, 0, null);
			void* old = GdiNative.SelectObject((HDC__*)hDC, pen);
			GdiNative.MoveToEx((HDC__*)hDC, s.X, s.Y, null);
			GdiNative.LineTo((HDC__*)hDC, (int)(ex + 0.5f), (int)(ey + 0.5f));
			if (vl > 0f)
			{
				float ux = vector.X / vl, uy = vector.Y / vl;
				float head = length / 4f;
				for (int side = -1; side <= 1; side += 2)
				{
					float hx = ex - head * ux + side * head * 0.5f * -uy;
					float hy = ey - head * uy + side * head * 0.5f * ux;
					GdiNative.MoveToEx((HDC__*)hDC, (int)(ex + 0.5f), (int)(ey + 0.5f), null);
					GdiNative.LineTo((HDC__*)hDC, (int)(hx + 0.5f), (int)(hy + 0.5f));
				}
				GdiNative.SetTextColor((HDC__*)hDC, ToColorRef(color));
				string text = character.ToString();
				GdiNative.TextOutW((HDC__*)hDC, (int)(ex + ux * head), (int)(ey + uy * head) - 6, text, text.Length);
			}
			GdiNative.SelectObject((HDC__*)hDC, old);
			GdiNative.DeleteObject(pen);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The outline of a polygon with the valvavan (dotted) pen of the colour; not filled, as the
		/// null brush stays selected.
		/// </summary>
		public unsafe void DrawValvavanPolygon(PointF[] points, Color color)
		{
			void* pen = CreateValvavanPen(color, 0f);
			void* old = GdiNative.SelectObject((HDC__*)hDC, pen);
			SetPointBuffer(new List<PointF>(points));
			GdiNative.Polygon((HDC__*)hDC, GdiNative.pointBuffer, points.Length);
			GdiNative.SelectObject((HDC__*)hDC, old);
			GdiNative.DeleteObject(pen);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// points: pointCount world points (PointF); counts: count ints, the points of each figure.
		/// </summary>
		public unsafe void PolyPolygon(void* points, int pointCount, void* counts, int count)
		{
			SetPointBuffer((PointF*)points, pointCount);
			GdiNative.PolyPolygon((HDC__*)hDC, GdiNative.pointBuffer, (int*)counts, count);
			GC.KeepAlive(this);
		}

		public unsafe void PolyPolyline(void* points, int pointCount, void* counts, int count)
		{
			SetPointBuffer((PointF*)points, pointCount);
			GdiNative.PolyPolyline((HDC__*)hDC, GdiNative.pointBuffer, (uint*)counts, (uint)count);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Each figure is one Bezier run (1 + 3n points), drawn on its own.
		/// </summary>
		public unsafe void PolyBezier(void* points, int pointCount, void* counts, int count)
		{
			SetPointBuffer((PointF*)points, pointCount);
			int start = 0;
			for (int i = 0; i < count; i++)
			{
				int n = ((int*)counts)[i];
				GdiNative.PolyBezier((HDC__*)hDC, GdiNative.pointBuffer + start, (uint)n);
				start += n;
			}
			GC.KeepAlive(this);
		}
	}
}
