/*
 * Builds an indexed mesh for shading: vertices that pair a position with a normal, plus separate
 * short index lists for triangles and for edge lines. Each AddPrimitive variant reads VertexCount
 * first, appends its vertices, and then adds triangles and lines whose indices are offsets from
 * that starting count, so vertices must always be appended before the indices that refer to them.
 * The index pattern helpers (strips, loops, fans, circles, line strips) only emit indices and
 * assume the matching vertices are already in place. Circles and ellipses take their segment count
 * from the application's shading settings, while cylinders, cones and spheres always use 12
 * segments. ReCalcNormal can afterwards replace normals with per-vertex averages of face normals.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Shading
{
	public class ShadingItem
	{
		private List<POSITION_NORMAL> vertices;
		/// <summary>
		/// Three consecutive entries form one triangle, and TriangleCount and ReCalcNormal both
		/// rely on that grouping.
		/// </summary>
		private List<short> triangleIndices;
		/// <summary>
		/// Two consecutive entries form one line segment.
		/// </summary>
		private List<short> lineIndices;

		public uint Color;
		public ValleLia.Tools.ShadingSettings.AlphaTypes AlphaType;
		public ShadingMeasurePointInfo MeasurePointInfo;

		public ShadingItem()
		{
			this.vertices = new List<POSITION_NORMAL>();
			this.triangleIndices = new List<short>();
			this.lineIndices = new List<short>();
		}

		/// <summary>
		/// Returns the live list rather than a copy, so changes made by a caller are seen by every
		/// count and builder below.
		/// </summary>
		public List<POSITION_NORMAL> Vertices
		{
			get { return this.vertices; }
		}

		public List<short> TriangleIndices
		{
			get { return this.triangleIndices; }
		}

		public List<short> LineIndices
		{
			get { return this.lineIndices; }
		}

		public int VertexCount
		{
			get
			{
				int ret = this.vertices.Count;
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// Uses integer division, so a list whose length is not a multiple of three reports only
		/// the complete triangles.
		/// </summary>
		public int TriangleCount
		{
			get
			{
				int ret = this.triangleIndices.Count / 3;
				GC.KeepAlive(this);
				return ret;
			}
		}

		public int LineCount
		{
			get
			{
				int ret = this.lineIndices.Count / 2;
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// Every point receives the same normal. Only the position fields change between additions,
		/// and the normal fields keep the values set before the loop.
		/// </summary>
		public void AddVertex(PointArray points, Point normal)
		{
			int i;
			POSITION_NORMAL vertex = new POSITION_NORMAL();
			vertex.Nx = (float)normal.X;
			vertex.Ny = (float)normal.Y;
			vertex.Nz = (float)normal.Z;
			for (i = 0; i < points.Count; i++)
			{
				vertex.x = (float)points[i].X;
				vertex.y = (float)points[i].Y;
				vertex.z = (float)points[i].Z;
				this.vertices.Add(vertex);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Pairs points[i] with normals[i], so normals needs at least as many entries as points.
		/// </summary>
		public void AddVertex(PointArray points, PointArray normals)
		{
			int i;
			POSITION_NORMAL vertex = new POSITION_NORMAL();
			for (i = 0; i < points.Count; i++)
			{
				vertex.x = (float)points[i].X;
				vertex.y = (float)points[i].Y;
				vertex.z = (float)points[i].Z;
				vertex.Nx = (float)normals[i].X;
				vertex.Ny = (float)normals[i].Y;
				vertex.Nz = (float)normals[i].Z;
				this.vertices.Add(vertex);
			}
			GC.KeepAlive(this);
		}

		public void AddVertex(Point point, Point normal)
		{
			POSITION_NORMAL vertex = new POSITION_NORMAL();
			vertex.x = (float)point.X;
			vertex.y = (float)point.Y;
			vertex.z = (float)point.Z;
			vertex.Nx = (float)normal.X;
			vertex.Ny = (float)normal.Y;
			vertex.Nz = (float)normal.Z;
			this.vertices.Add(vertex);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Splits the quad 0-1-2-3 along its 0-2 diagonal into the triangles (0,1,2) and (2,3,0),
		/// and both keep the same winding.
		/// </summary>
		public void AddTriangle(short index0, short index1, short index2, short index3)
		{
			this.triangleIndices.Add(index0);
			this.triangleIndices.Add(index1);
			this.triangleIndices.Add(index2);

			this.triangleIndices.Add(index2);
			this.triangleIndices.Add(index3);
			this.triangleIndices.Add(index0);
			GC.KeepAlive(this);
		}

		public void AddTriangle(short index0, short index1, short index2)
		{
			this.triangleIndices.Add(index0);
			this.triangleIndices.Add(index1);
			this.triangleIndices.Add(index2);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// For each i, joins the row starting at startIndex0 to the row starting at startIndex1
		/// with two triangles, but skips every i where (i+1) is a multiple of stepIndex, which
		/// stops a quad from bridging the end of one row and the start of the next. For example,
		/// with startIndex0=0, startIndex1=10, count=4 and stepIndex=4, i=0..2 are emitted and i=3
		/// is skipped; i=0 gives (0,1,10) and (10,1,11). A stepIndex of 0 makes the modulo throw.
		/// </summary>
		public void AddTriangleStrip(short startIndex0, short startIndex1, short count, short stepIndex)
		{
			int i;
			short index, index0;
			short index1, index2;
			for (i = 0; i < count; i++)
			{
				if ((i + 1) % stepIndex == 0)
					continue;
				index1 = (short)(startIndex1 + i);
				index = (short)index1;
				index0 = (short)(startIndex0 + i);
				index2 = (short)(index0 + 1);
				this.AddTriangle(index0, index2, index);
				this.AddTriangle(index, index2, (short)(index1 + 1));
			}
		}

		/// <summary>
		/// Joins two parallel rows of count vertices with count-1 quads, two triangles each. For
		/// example, startIndex0=0, startIndex1=12 and count=3 give (0,1,13), (13,12,0), (1,2,14),
		/// (14,13,1). A count of 1 or less adds nothing.
		/// </summary>
		public void AddTriangleStrip(short startIndex0, short startIndex1, short count)
		{
			int i;
			short index0 = startIndex0, index1 = startIndex1;
			short nextIndex0, nextIndex1;
			for (i = count - 1; i > 0; i--)
			{
				nextIndex1 = (short)(index1 + 1);
				nextIndex0 = (short)(index0 + 1);
				this.AddTriangle(index0, nextIndex0, nextIndex1);
				this.AddTriangle(nextIndex1, index1, index0);
				index0 = nextIndex0;
				index1 = nextIndex1;
			}
		}

		/// <summary>
		/// Same as AddTriangleStrip, but moves along each row by step instead of 1, for rows whose
		/// vertices are interleaved or stored as columns.
		/// </summary>
		public void AddTriangleStripStep(short startIndex0, short startIndex1, short count, short step)
		{
			int i;
			short index0 = startIndex0, index1 = startIndex1;
			short nextIndex0, nextIndex1;
			for (i = count - 1; i > 0; i--)
			{
				nextIndex1 = (short)(index1 + step);
				nextIndex0 = (short)(index0 + step);
				this.AddTriangle(index0, nextIndex0, nextIndex1);
				this.AddTriangle(nextIndex1, index1, index0);
				index0 = nextIndex0;
				index1 = nextIndex1;
			}
		}

		/// <summary>
		/// Adds the strip and then one closing quad between the last and first vertex of each row,
		/// which makes a closed band. Cylinder sides and sphere bands use it.
		/// </summary>
		public void AddTriangleLoop(short startIndex0, short startIndex1, short count)
		{
			int index0 = startIndex0 + count - 1;

			this.AddTriangleStrip(startIndex0, startIndex1, count);
			this.AddTriangle((short)index0, startIndex0, startIndex1);
			this.AddTriangle(startIndex1, (short)(startIndex1 + count - 1), (short)index0);
		}

		/// <summary>
		/// Emits count-1 triangles sharing centerIndex across consecutive rim vertices. The fan
		/// stays open, with no triangle from the last rim vertex back to the first.
		/// </summary>
		public void AddTriangleFan(short centerIndex, short startIndex, short count)
		{
			int i;
			short index = startIndex;
			short nextIndex;
			for (i = count - 1; i > 0; i--)
			{
				nextIndex = (short)(index + 1);
				this.AddTriangle(centerIndex, index, nextIndex);
				index = nextIndex;
			}
		}

		/// <summary>
		/// Same as AddTriangleFan, plus the closing triangle (center, last, first), so a rim of
		/// count vertices yields exactly count triangles.
		/// </summary>
		public void AddTriangleCircle(short centerIndex, short startIndex, short count)
		{
			int i;
			short index = startIndex;
			short nextIndex;
			for (i = count - 1; i > 0; i--)
			{
				nextIndex = (short)(index + 1);
				this.AddTriangle(centerIndex, index, nextIndex);
				index = nextIndex;
			}
			this.AddTriangle(centerIndex, (short)(startIndex + count - 1), startIndex);
		}

		public void AddLine(short index0, short index1)
		{
			this.lineIndices.Add(index0);
			this.lineIndices.Add(index1);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Links count consecutive vertices with count-1 segments and leaves the end open.
		/// </summary>
		public void AddLineStrip(short startIndex, short count)
		{
			int i;
			short index = startIndex;
			short nextIndex;
			for (i = count - 1; i > 0; i--)
			{
				nextIndex = (short)(index + 1);
				this.AddLine(index, nextIndex);
				index = nextIndex;
			}
		}

		public void AddLineStripStep(short startIndex, short count, short step)
		{
			int i;
			short index = startIndex;
			short nextIndex;
			for (i = count - 1; i > 0; i--)
			{
				nextIndex = (short)(index + step);
				this.AddLine(index, nextIndex);
				index = nextIndex;
			}
		}

		/// <summary>
		/// Adds count-1 consecutive segments and then the segment from the last vertex back to
		/// startIndex, so count vertices give count segments.
		/// </summary>
		public void AddLineLoop(short startIndex, short count)
		{
			int i;
			short index = startIndex;
			short nextIndex;
			for (i = count - 1; i > 0; i--)
			{
				nextIndex = (short)(index + 1);
				this.AddLine(index, nextIndex);
				index = (short)nextIndex;
			}
			this.AddLine((short)(startIndex + count - 1), startIndex);
		}

		/// <summary>
		/// A corner that equals the next corner collapses the quad into a triangle. That corner is
		/// dropped along with the flag of the zero-length edge, and edgeLineK stays tied to edge
		/// pK→p(K+1). For example, when p0 == p1 the triangle p1,p2,p3 keeps flags 1, 2 and 3, and
		/// flag 3 now covers p3→p1. Only the first matching pair is checked.
		/// </summary>
		public void AddPrimitive(Point p0, Point p1, Point p2, Point p3, [MarshalAs(UnmanagedType.U1)]bool edgeLine0, [MarshalAs(UnmanagedType.U1)]bool edgeLine1, [MarshalAs(UnmanagedType.U1)]bool edgeLine2, [MarshalAs(UnmanagedType.U1)]bool edgeLine3, [MarshalAs(UnmanagedType.U1)]bool bothSides)
		{
			if (p0 == p1)
			{
				AddPrimitive(p1, p2, p3, edgeLine1, edgeLine2, edgeLine3, bothSides);
				return;
			}
			if (p1 == p2)
			{
				AddPrimitive(p0, p2, p3, edgeLine0, edgeLine2, edgeLine3, bothSides);
				return;
			}
			if (p2 == p3)
			{
				AddPrimitive(p0, p1, p3, edgeLine0, edgeLine1, edgeLine3, bothSides);
				return;
			}
			if (p3 == p0)
			{
				AddPrimitive(p0, p1, p2, edgeLine0, edgeLine1, edgeLine2, bothSides);
				return;
			}
			// A proper quad becomes two triangles. Their shared diagonal p2→p0 is passed as false
			// so it is never drawn as an edge line.
			AddPrimitive(p0, p1, p2, edgeLine0, edgeLine1, false, bothSides);
			AddPrimitive(p2, p3, p0, edgeLine2, edgeLine3, false, bothSides);
		}

		/// <summary>
		/// Appends three new vertices every call, so adjacent triangles never share vertices and
		/// keep a flat face normal. The normal is the normalized cross product of (p1-p0) and
		/// (p2-p1), so it follows the p0→p1→p2 winding.
		/// </summary>
		public void AddPrimitive(Point p0, Point p1, Point p2, [MarshalAs(UnmanagedType.U1)]bool edgeLine0, [MarshalAs(UnmanagedType.U1)]bool edgeLine1, [MarshalAs(UnmanagedType.U1)]bool edgeLine2, [MarshalAs(UnmanagedType.U1)]bool bothSides)
		{
			int startIndex = this.VertexCount;
			Point delta1 = p1 - p0;
			Point delta2 = p2 - p1;
			Point normal = Point.Cross(delta1, delta2);
			normal.Normalize();

			short index0, index1, index2;
			index0 = (short)startIndex;
			index1 = (short)(startIndex + 1);
			index2 = (short)(startIndex + 2);
			this.AddVertex(p0, normal);
			this.AddVertex(p1, normal);
			this.AddVertex(p2, normal);
			this.AddTriangle(index0, index1, index2);

			// The back face gets its own three vertices with the reversed normal and reversed
			// order p2,p1,p0. The winding then flips with the normal, and the back copy takes the
			// next three indices after the front ones.
			if (bothSides)
			{
				normal.Reverse();
				this.AddVertex(p2, normal);
				this.AddVertex(p1, normal);
				this.AddVertex(p0, normal);
				this.AddTriangle((short)(startIndex + 3), (short)(startIndex + 4), (short)(startIndex + 5));
			}

			// Edge lines only ever reference the front-face vertices, even when both sides are
			// built.
			if (edgeLine0)
			{
				this.AddLine(index0, index1);
			}
			if (edgeLine1)
			{
				this.AddLine(index1, index2);
			}
			if (edgeLine2)
			{
				this.AddLine(index2, index0);
			}
		}

		/// <summary>
		/// Every corner gets the polygon's single normal. Three corners give one triangle, four
		/// give two split along corner 0-2, and five or more get an extra center vertex appended
		/// after the corners and a closed triangle circle. A polygon with fewer than three corners
		/// adds vertices and, if asked, its outline, but no triangles.
		/// </summary>
		public void AddPrimitive(Polygon polygon, [MarshalAs(UnmanagedType.U1)]bool edgeLine)
		{
			int startIndex = this.VertexCount;
			int i, n;
			short index;
			for (i = 0; i < polygon.Corners; i++)
			{
				this.AddVertex(polygon.get_Edge(i), polygon.Normal);
			}
			n = polygon.Corners;
			switch (n)
			{
				case 3:
					this.AddTriangle((short)startIndex, (short)(startIndex + 1), (short)(startIndex + 2));
					break;
				case 4:
					index = (short)startIndex;
					this.AddTriangle(index, (short)(startIndex + 1), (short)(startIndex + 2));
					this.AddTriangle((short)(startIndex + 2), (short)(startIndex + 3), index);
					break;
				default:
					if (n >= 5)
					{
						int centerStartIndex = this.VertexCount;
						this.AddVertex(polygon.Center, polygon.Normal);
						this.AddTriangleCircle((short)centerStartIndex, (short)startIndex, (short)polygon.Corners);
					}
					break;
			}

			if (edgeLine)
			{
				this.AddLineLoop((short)startIndex, (short)polygon.Corners);
			}
		}

		/// <summary>
		/// Corners 0 to 3 are split along the 0-2 diagonal like the four-corner polygon case, and
		/// the outline, when requested, is a closed loop over all four corners.
		/// </summary>
		public void AddPrimitive(Rectangle rectangle, [MarshalAs(UnmanagedType.U1)]bool edgeLine)
		{
			int startIndex = this.VertexCount;
			short index;
			this.AddVertex(rectangle.get_Edge(0), rectangle.Normal);
			this.AddVertex(rectangle.get_Edge(1), rectangle.Normal);
			this.AddVertex(rectangle.get_Edge(2), rectangle.Normal);
			this.AddVertex(rectangle.get_Edge(3), rectangle.Normal);
			index = (short)(startIndex + 2);
			this.AddTriangle((short)(startIndex), (short)(startIndex + 1), index);
			this.AddTriangle(index, (short)(startIndex + 3), (short)(startIndex));

			if (edgeLine)
			{
				this.AddLineLoop((short)startIndex, 4);
			}
		}

		/// <summary>
		/// The center vertex is added first, so the rim starts one index later. The triangle circle
		/// then covers the whole divided outline, with one triangle per rim point.
		/// </summary>
		public void AddPrimitive(Ellipse ellipse, [MarshalAs(UnmanagedType.U1)]bool edgeLine, int divCount)
		{
			PointArray divArray = ellipse.Divide(divCount);
			int centerStartIndex;
			int startIndex;
			short index0;
			centerStartIndex = this.VertexCount;
			this.AddVertex(ellipse.Center, ellipse.Normal);

			startIndex = this.VertexCount;
			this.AddVertex(divArray, ellipse.Normal);
			index0 = (short)startIndex;
			this.AddTriangleCircle((short)centerStartIndex, index0, (short)divArray.Count);
			if (edgeLine)
			{
				this.AddLineLoop(index0, (short)divArray.Count);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Computes a segment count for each radius and uses the larger one, so the longer axis
		/// sets the smoothness of the whole ellipse.
		/// </summary>
		public void AddPrimitive(Ellipse ellipse, [MarshalAs(UnmanagedType.U1)]bool edgeLine)
		{
			int div, divX, divY;
			divX = Calc.GetDivideCount(Application.ShadingSettings.DivideSetting, 360d, ellipse.XRadius);
			divY = Calc.GetDivideCount(Application.ShadingSettings.DivideSetting, 360d, ellipse.YRadius);
			div = (divX > divY) ? divX : divY;
			AddPrimitive(ellipse, edgeLine, div);
		}

		/// <summary>
		/// Same layout as the ellipse version: center vertex, then rim points, then a closed
		/// triangle circle and an optional outline loop.
		/// </summary>
		public void AddPrimitive(Circle circle, [MarshalAs(UnmanagedType.U1)]bool edgeLine, int divCount)
		{
			PointArray divArray = circle.Divide(divCount);
			int centerStartIndex;
			int startIndex;
			short index0;
			centerStartIndex = this.VertexCount;
			this.AddVertex(circle.Center, circle.Normal);

			startIndex = this.VertexCount;
			this.AddVertex(divArray, circle.Normal);
			index0 = (short)startIndex;
			this.AddTriangleCircle((short)centerStartIndex, index0, (short)divArray.Count);
			if (edgeLine)
			{
				this.AddLineLoop(index0, (short)divArray.Count);
			}
			GC.KeepAlive(this);
		}

		public void AddPrimitive(Circle circle, [MarshalAs(UnmanagedType.U1)]bool edgeLine)
		{
			int div = Calc.GetDivideCount(Application.ShadingSettings.DivideSetting, 360d, circle.Radius);
			AddPrimitive(circle, edgeLine, div);
		}

		/// <summary>
		/// Builds two 12-point rings around the s→e axis. The ring plane is set by using the axis
		/// as the circle normal and a perpendicular from Vertical() as its reference vector. All
		/// vertices get Point.Empty instead of a computed normal.
		/// </summary>
		public void AddPrimitiveCylinder(Point s, Point e, double radius, [MarshalAs(UnmanagedType.U1)]bool edgeLine)
		{
			PointArray startPoints, endPoints;
			int divCount;
			int startIndex;
			short index;
			Point delta, unitVector, normal;
			Circle circle = new Circle();
			Point dummy;

			delta = e - s;
			unitVector = delta.UnitVector();
			circle.Normal = unitVector;
			normal = circle.Normal.Vertical();
			circle.Vector = normal;
			circle.Radius = radius;

			divCount = 12;
			circle.Center = s;
			startPoints = circle.Divide(divCount);
			circle.Center = e;
			endPoints = circle.Divide(divCount);
			startIndex = this.VertexCount;
			dummy = Point.Empty;
			this.AddVertex(startPoints, dummy);
			this.AddVertex(endPoints, dummy);
			// The side band uses its own copies of both rings, and each cap below appends further
			// copies. Normals recomputed by ReCalcNormal therefore stay separate between the sides
			// and the caps.
			this.AddTriangleLoop((short)startIndex, (short)(startIndex + 12), 12);

			// Reversing the start ring makes the start cap wind the opposite way to the end cap,
			// so both caps face away from the cylinder.
			startPoints.Reverse();
			startIndex = this.VertexCount;
			this.AddVertex(s, dummy);
			this.AddVertex(startPoints, dummy);
			index = (short)(startIndex + 1);
			this.AddTriangleCircle((short)startIndex, index, 12);
			if (edgeLine)
			{
				this.AddLineLoop(index, 12);
			}

			startIndex = this.VertexCount;
			this.AddVertex(e, dummy);
			this.AddVertex(endPoints, dummy);
			index = (short)(startIndex + 1);
			this.AddTriangleCircle((short)startIndex, index, 12);
			if (edgeLine)
			{
				this.AddLineLoop(index, 12);
			}
		}

		/// <summary>
		/// Appends 12 copies of the apex e at startIndex..+11 and then the 12 base-ring points at
		/// +12..+23. Each apex copy is used by exactly one side triangle, so the apex never
		/// averages normals across faces.
		/// </summary>
		public void AddPrimitiveCone(Point s, Point e, double radius, [MarshalAs(UnmanagedType.U1)]bool edgeLine)
		{
			int m, n;
			uint count;
			PointArray circlePoints;
			int startIndex;
			int centerIndex;
			int index;
			Point dummy;
			Point delta, unitVector, normal;
			Circle circle = new Circle();

			delta = e - s;
			unitVector = delta.UnitVector();
			circle.Normal = unitVector;
			normal = circle.Normal.Vertical();
			circle.Vector = normal;
			circle.Radius = radius;
			circle.Center = s;

			startIndex = this.VertexCount;
			circlePoints = circle.Divide(12);
			dummy = Point.Empty;
			for (count = 12u; count > 0u; count--)
			{
				this.AddVertex(e, dummy);
			}
			this.AddVertex(circlePoints, dummy);

			// For n=13..24 the triangle is (apex copy n-13, ring point n-1, ring point m), where m
			// wraps from 24 back to 12 to close the ring. For example, n=13 gives (s+0, s+12,
			// s+13) and n=24 gives (s+11, s+23, s+12), with s standing for startIndex.
			for (n = 13; n <= 24; n++)
			{
				m = n;
				if (n == 24)
				{
					m = 12;
				}
				this.AddTriangle((short)(startIndex - 13 + n), (short)(startIndex - 1 + n), (short)(m + startIndex));
			}

			// As with the cylinder, the base cap uses reversed copies of the ring and is wound to
			// face away from the apex.
			circlePoints.Reverse();
			centerIndex = this.VertexCount;
			this.AddVertex(s, dummy);
			this.AddVertex(circlePoints, dummy);
			index = centerIndex + 1;
			this.AddTriangleCircle((short)centerIndex, (short)index, 12);
			if (edgeLine)
			{
				this.AddLineLoop((short)index, 12);
			}
		}

		/// <summary>
		/// Produces 7 rings of 12 vertices (84 in all) at latitudes i*30° for i = -3..3, measured
		/// along the Z axis through p. The middle rings have radius r·cos(angle) and are shifted by
		/// r·sin(angle) along Z. For example, i=-2 is -60°, which gives radius 0.5r at Z offset
		/// about -0.866r. Each vertex gets its radial unit normal.
		/// </summary>
		public void AddPrimitiveSphere(Point p, double radius)
		{
			int i, j;
			int startIndex, endIndex;
			PointArray circlePoints;
			Point t, normal, center, vector, unitVector;
			Circle circle = new Circle();
			Circle ring;
			uint count;
			double angle;
			double a;
			circle.Normal = Point.ZVector;
			circle.Vector = Point.XVector;
			circle.Radius = radius;
			circle.Center = p;

			startIndex = this.VertexCount;
			center = circle.Center;
			vector = circle.Normal * circle.Radius;
			for (i = -3; i <= 3; i++)
			{
				if (i != -3 && i != 3)
				{
					angle = Angle.ToRadian((double)i * 30.0);
					ring = circle;
					a = ring.Radius;
					ring.Radius = System.Math.Cos(angle) * a;
					t = vector * System.Math.Sin(angle);
					ring.Center += t;
					circlePoints = ring.Divide(12);
					for (j = 0; j < circlePoints.Count; j++)
					{
						t = circlePoints[j] - center;
						unitVector = t.UnitVector();
						this.AddVertex(circlePoints[j], unitVector);
					}
				}
				else
				{
					// A pole can't be divided into a ring, so it is repeated 12 times. The pole
					// then lines up with the 12-vertex rings, and the same loop pattern can join
					// every pair of neighbouring rings.
					for (count = 12u; count > 0u; count--)
					{
						if (i == -3)
						{
							t = center - vector - center;
							normal = t.UnitVector();
							this.AddVertex(center - vector, normal);
						}
						else
						{
							t = center + vector - center;
							normal = t.UnitVector();
							this.AddVertex(center + vector, normal);
						}
					}
				}
			}

			// Joins ring k (startIndex) to ring k+1 (startIndex+12) for each of the 6 gaps between
			// the 7 rings.
			for (count = 6u; count > 0u; count--)
			{
				endIndex = startIndex + 12;
				this.AddTriangleLoop((short)startIndex, (short)endIndex, 12);
				startIndex = endIndex;
			}
		}

		/// <summary>
		/// The face normal of each triangle is normalized and added to all three of its corners, so
		/// each vertex ends up with the normalized sum of the unit normals of every triangle using
		/// it, all weighted equally. Degenerate triangles with a zero-length cross product add
		/// nothing. With emptyOnly set, only vertices whose stored normal is exactly (0,0,0) are
		/// rewritten.
		/// </summary>
		public void ReCalcNormal([MarshalAs(UnmanagedType.U1)] bool emptyOnly)
		{
			int i;
			PointF normal, delta1, delta2;
			PointF point0, point1, point2;
			PointF[] normals = new PointF[this.vertices.Count];
			POSITION_NORMAL vertex;
			POSITION_NORMAL vn;
			int triangleIndex;

			// The loop condition reduces to i < TriangleIndices.Count, with i pointing at the
			// third index of each triple.
			for (i = 2; i - 2 < this.triangleIndices.Count - 2; i = i + 3)
			{
				vertex = this.vertices[this.triangleIndices[i - 2]];
				point0 = new PointF(vertex.x, vertex.y, vertex.z);
				vertex = this.vertices[this.triangleIndices[i - 1]];
				point1 = new PointF(vertex.x, vertex.y, vertex.z);
				vertex = this.vertices[this.triangleIndices[i]];
				point2 = new PointF(vertex.x, vertex.y, vertex.z);
				delta1 = point1 - point0;
				delta2 = point2 - point1;
				normal = PointF.Cross(delta1, delta2);
				if (normal.Length() > 0)
				{
					normal.Normalize();
					triangleIndex = this.triangleIndices[i - 2];
					normals[triangleIndex] += normal;
					triangleIndex = this.triangleIndices[i - 1];
					normals[triangleIndex] += normal;
					triangleIndex = this.triangleIndices[i];
					normals[triangleIndex] += normal;
				}
			}

			int idx;
			vn = new POSITION_NORMAL();
			if (emptyOnly)
			{
				for (idx = 0; idx < this.vertices.Count; idx++)
				{
					vertex = this.vertices[idx];
					if (vertex.Nx == 0 && this.vertices[idx].Ny == 0
						&& this.vertices[idx].Nz == 0)
					{
						normals[idx].Normalize();
						// Reads the stored vertex, changes only its normal fields and writes it
						// back into the list, so the position is kept.
						vn = this.vertices[idx];
						vn.Nx = normals[idx].X;
						vn.Ny = normals[idx].Y;
						vn.Nz = normals[idx].Z;
						this.vertices[idx] = vn;
					}
				}
			}
			else
			{
				for (idx = 0; idx < this.vertices.Count; idx++)
				{
					normals[idx].Normalize();
					vn = this.vertices[idx];
					vn.Nx = normals[idx].X;
					vn.Ny = normals[idx].Y;
					vn.Nz = normals[idx].Z;
					this.vertices[idx] = vn;
				}
			}
			GC.KeepAlive(this);
		}
	}
}
