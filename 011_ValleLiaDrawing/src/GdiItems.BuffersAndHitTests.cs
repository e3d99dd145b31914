/*
 * Builds the native buffers of the GDI poly items and tests them against a rectangle. CopyToNative
 * allocates the point and count arrays with GdiNative.malloc and flips Y. The item constructors
 * store the pointers together with their lengths, and GetRange, ContainsAll and IntersectsAny read
 * those buffers back. The angle overloads rotate each point with RotateZ before testing. Point,
 * axis and xline items flip their coordinates the same way, so every item works in the same Y
 * direction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Point = ValleLia.Math.Point;

namespace ValleLia.Drawing
{
	public partial class GdiItems
	{
		/// <summary>
		/// The native buffers of a poly item: the points (PointF) and the point count of each figure
		/// (int), as PolyPolygon, PolyPolyline and PolyBezier take them. The points are stored with Y
		/// negated, as DummyItem stores its points (GdiGraphics maps Y straight to the device).
		/// </summary>
		static unsafe void CopyToNative(List<PointF> points, List<int> counts, out void* nativePoints, out void* nativeCounts)
		{
			// Sizes are in bytes. The caller receives the pointers, and this method does not free
			// them.
			PointF* p = (PointF*)GdiNative.malloc(points.Count * sizeof(PointF));
			for (int i = 0; i < points.Count; i++)
			{
				p[i] = Flip(points[i]);
			}
			// counts holds the point count of each figure. IntersectsAny reads p[start + i] over
			// these counts, so their sum must not exceed points.Count.
			int* c = (int*)GdiNative.malloc(counts.Count * sizeof(int));
			for (int i = 0; i < counts.Count; i++)
			{
				c[i] = counts[i];
			}
			nativePoints = p;
			nativeCounts = c;
		}

		/// <summary>
		/// Example: (2, 3) becomes (2, -3). Flipping twice restores the point.
		/// </summary>
		static PointF Flip(PointF point) => new PointF(point.X, -point.Y);

		static unsafe RectangleF GetRange(void* points, int pointCount)
		{
			PointF* p = (PointF*)points;
			// An empty buffer gives an empty rectangle at the origin.
			if (pointCount == 0)
			{
				return new RectangleF();
			}
			// Seeding with the first point needs no infinities. Example: points (0,0) and (4,-2)
			// give left 0, top -2, right 4, bottom 0.
			float left = p[0].X, top = p[0].Y, right = p[0].X, bottom = p[0].Y;
			for (int i = 1; i < pointCount; i++)
			{
				left = System.Math.Min(left, p[i].X);
				top = System.Math.Min(top, p[i].Y);
				right = System.Math.Max(right, p[i].X);
				bottom = System.Math.Max(bottom, p[i].Y);
			}
			return RectangleF.FromLTRB(left, top, right, bottom);
		}

		static PointF Rotate(PointF source, double angle)
		{
			Point point = (Point)source;
			point.RotateZ(angle);
			return (PointF)point;
		}

		/// <summary>
		/// Every point inside the range (rotated by angle first, as the other items test).
		/// </summary>
		static unsafe bool ContainsAll(void* points, int pointCount, double angle, bool rotate, RectangleF range)
		{
			PointF* p = (PointF*)points;
			if (pointCount == 0)
			{
				// An empty item is never reported as contained.
				return false;
			}
			for (int i = 0; i < pointCount; i++)
			{
				// RectangleF.Contains includes the left and top edges but excludes the right and
				// bottom ones.
				if (!range.Contains(rotate ? Rotate(p[i], angle) : p[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Any segment of a figure touching the range; a closed figure also has the segment from
		/// its last point back to its first.
		/// </summary>
		static unsafe bool IntersectsAny(void* points, void* counts, int count, bool closed, double angle, bool rotate, RectangleF range)
		{
			PointF* p = (PointF*)points;
			int* c = (int*)counts;
			// start is the offset of the current figure in the flat point array.
			int start = 0;
			for (int f = 0; f < count; f++)
			{
				int n = c[f];
				for (int i = 0; i < n; i++)
				{
					PointF a = rotate ? Rotate(p[start + i], angle) : p[start + i];
					if (range.Contains(a))
					{
						return true;
					}
					int j = i + 1;
					if (j == n)
					{
						// An open figure stops at its last point. A closed figure with 3 or more
						// points adds the closing segment; for 4 points the segments are 0-1, 1-2,
						// 2-3 and 3-0. With 2 points the closing segment would repeat the first
						// one.
						if (!closed || n < 3)
						{
							break;
						}
						j = 0;
					}
					PointF b = rotate ? Rotate(p[start + j], angle) : p[start + j];
					if (SegmentIntersects(a, b, range))
					{
						return true;
					}
				}
				start += n;
			}
			return false;
		}

		static bool SegmentIntersects(PointF a, PointF b, RectangleF r)
		{
			if (r.Contains(a) || r.Contains(b))
			{
				return true;
			}
			PointF lt = new PointF(r.Left, r.Top), rt = new PointF(r.Right, r.Top);
			PointF lb = new PointF(r.Left, r.Bottom), rb = new PointF(r.Right, r.Bottom);
			// If neither endpoint is inside, the segment touches the range only by crossing one of
			// its four edges.
			return SegmentsCross(a, b, lt, rt) || SegmentsCross(a, b, rt, rb) || SegmentsCross(a, b, rb, lb) || SegmentsCross(a, b, lb, lt);
		}

		static bool SegmentsCross(PointF a, PointF b, PointF c, PointF d)
		{
			double d1 = Cross(c, d, a), d2 = Cross(c, d, b), d3 = Cross(a, b, c), d4 = Cross(a, b, d);
			// The sign tests are strict, so a segment that only touches an edge or runs along it
			// does not count as crossing.
			return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
		}

		/// <summary>
		/// The z component of (a - o) × (b - o), computed in double. Example: o (0,0), a (1,0), b
		/// (0,1) gives 1.
		/// </summary>
		static double Cross(PointF o, PointF a, PointF b) => (double)(a.X - o.X) * (b.Y - o.Y) - (double)(a.Y - o.Y) * (b.X - o.X);

		partial class PolylinesItem
		{
			public unsafe PolylinesItem(List<PointF> points, List<int> counts)
			{
				CopyToNative(points, counts, out Points, out Counts);
				// PointCount and Count record the lengths of the two buffers, because the native
				// pointers carry no length.
				PointCount = points.Count;
				Count = counts.Count;
			}

			public override unsafe RectangleF GetDrawRange() => GetRange(Points, PointCount);

			[return: MarshalAs(UnmanagedType.U1)]
			public override unsafe bool Contains(double angle, RectangleF range) => ContainsAll(Points, PointCount, angle, true, range);

			[return: MarshalAs(UnmanagedType.U1)]
			public override unsafe bool Contains(RectangleF range) => ContainsAll(Points, PointCount, 0, false, range);

			[return: MarshalAs(UnmanagedType.U1)]
			public override unsafe bool Intersects(double angle, RectangleF range) => IntersectsAny(Points, Counts, Count, (Flags & 1) != 0, angle, true, range);

			[return: MarshalAs(UnmanagedType.U1)]
			public override unsafe bool Intersects(RectangleF range) => IntersectsAny(Points, Counts, Count, (Flags & 1) != 0, 0, false, range);
		}

		/// <summary>
		/// A Bezier run is tested through its control polygon, which holds the curve.
		/// </summary>
		partial class PolyBezierItem
		{
			public unsafe PolyBezierItem(List<PointF> points, List<int> counts)
			{
				CopyToNative(points, counts, out Points, out Counts);
				PointCount = points.Count;
				Count = counts.Count;
			}

			public override unsafe RectangleF GetDrawRange() => GetRange(Points, PointCount);

			[return: MarshalAs(UnmanagedType.U1)]
			public override unsafe bool Contains(double angle, RectangleF range) => ContainsAll(Points, PointCount, angle, true, range);

			[return: MarshalAs(UnmanagedType.U1)]
			public override unsafe bool Contains(RectangleF range) => ContainsAll(Points, PointCount, 0, false, range);

			[return: MarshalAs(UnmanagedType.U1)]
			public override unsafe bool Intersects(double angle, RectangleF range) => IntersectsAny(Points, Counts, Count, false, angle, true, range);

			[return: MarshalAs(UnmanagedType.U1)]
			public override unsafe bool Intersects(RectangleF range) => IntersectsAny(Points, Counts, Count, false, 0, false, range);
		}

		partial class PointItem
		{
			public PointItem(PointF point, PointMark.Type type)
			{
				// Flipped like the poly buffers, so all items share one Y direction.
				this.point = Flip(point);
				this.type = type;
			}
		}

		partial class AxisItem
		{
			public AxisItem(PointF point, PointF vector)
			{
				this.point = Flip(point);
				this.vector = Flip(vector);
			}
		}

		partial class XlineItem
		{
			public XlineItem(PointF point, PointF vector, bool isBoth)
			{
				// Stored flipped: GetSearchLine flips both back for the snap line.
				this.point = Flip(point);
				this.vector = Flip(vector);
				this.isBoth = isBoth;
			}
		}
	}
}
