/*
 * Builds an indexed line list in which vertices are float positions and every two index entries
 * form one segment. Overloads turn polygons, rectangles, lines and divided arcs, ellipses and
 * circles into segments, and each uses the current vertex count as the base for its own indices.
 * Polygon and rectangle edges each get their own pair of vertices, while divided curves share one
 * vertex per point between neighbouring segments. The lists are internal fields, so code in the
 * same assembly can reach them directly as well as through the properties.
 */
namespace ValleLia.Shading
{
	using ValleLia.Math;
	using ValleLia.Tools;
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;

	public class ShadingLineItem
	{
		/// <summary>
		/// Indices are short, so vertex positions must stay below 32768 for the casts to keep their
		/// value.
		/// </summary>
		internal List<POSITION_ONLY> vertices;
		internal List<short> indices;
		public uint Color;
		public ShadingSettings.AlphaTypes AlphaType;

		public ShadingLineItem()
		{
			this.vertices = new List<POSITION_ONLY>();
			this.indices = new List<short>();
		}

		public List<POSITION_ONLY> Vertices
		{
			get
			{
				return this.vertices;
			}
		}

		public List<short> Indices
		{
			get
			{
				return this.indices;
			}
		}

		public int VertexCount
		{
			get
			{
				int vertexCount = this.vertices.Count;
				GC.KeepAlive(this);
				return vertexCount;
			}
		}

		public int Count
		{
			get
			{
				// Integer division ignores a trailing unpaired index.
				int lineCount = this.indices.Count / 2;
				GC.KeepAlive(this);
				return lineCount;
			}
		}

		public void AddVertex(PointArray points)
		{
			int index = 0;
			POSITION_ONLY posOnly = new POSITION_ONLY();
			if (0 < points.Count)
			{
				do
				{
					posOnly.x = (float)points[index].X;
					posOnly.y = (float)points[index].Y;
					posOnly.z = (float)points[index].Z;
					this.vertices.Add(posOnly);
					index = index + 1;
				}while (index < points.Count);
			}
			GC.KeepAlive(this);
		}

		public void AddVertex(Point point)
		{
			POSITION_ONLY posOnly = new POSITION_ONLY();
			posOnly.x = (float)point.X;
			posOnly.y = (float)point.Y;
			posOnly.z = (float)point.Z;
			this.vertices.Add(posOnly);
			GC.KeepAlive(this);
		}

		public void AddLine(short index0, short index1)
		{
			this.indices.Add(index0);
			this.indices.Add(index1);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Connects count consecutive vertices with count-1 segments; e.g. start 5, count 3 gives
		/// (5,6), (6,7).
		/// </summary>
		public void AddLineStrip(short startIndex, short count)
		{
			int segmentCount = count - 1;
			if (0 < segmentCount)
			{
				short index = startIndex;
				short nextIndex;
				int segmentsLeft = segmentCount;
				do {
					nextIndex = (short)((int)index + 1);
					this.AddLine(index, nextIndex);
					index = nextIndex;
					--segmentsLeft;
				} while (segmentsLeft != 0);
			}
		}

		/// <summary>
		/// The strip plus a closing segment from the last vertex back to startIndex; e.g. start 0,
		/// count 3 gives (0,1), (1,2), (2,0).
		/// </summary>
		public void AddLineLoop(short startIndex, short count)
		{
			int segmentCount = count - 1;
			if (0 < segmentCount)
			{
				short index = startIndex;
				short nextIndex;
				int segmentsLeft = segmentCount;
				do {
					nextIndex = (short)((int)index + 1);
					this.AddLine(index, nextIndex);
					index = nextIndex;
					--segmentsLeft;
				} while (segmentsLeft != 0);
			}
			// Added for any count, so count 1 gives the zero-length segment (start, start).
			this.AddLine((short)((int)startIndex + (int)count - 1), startIndex);
		}

		/// <summary>
		/// Walks the edges starting with the one from the last corner to corner 0; e.g. three
		/// corners give (c2,c0), (c0,c1), (c1,c2) over six new vertices. A polygon with no corners
		/// adds nothing.
		/// </summary>
		public void AddPrimitive(Polygon polygon)
		{
			int cornerCount = polygon.Corners;
			int edge = cornerCount - 1;
			int corner = 0;
			if (0 < cornerCount)
			{
				do
				{
					Point point1 = polygon.get_Edge(corner);
					Point point2 = polygon.get_Edge(edge);
					int vertexCount = this.VertexCount;
					this.AddVertex(point2);
					this.AddVertex(point1);
					this.AddLine((short)vertexCount, (short)(vertexCount + 1));
					// The current corner becomes the previous corner for the next edge.
					edge = corner;
					corner = corner + 1;
				}while (corner < polygon.Corners);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Adds edges 0-1, 1-2, 2-3 and 3-0 in turn, each with two new vertices, so eight vertices
		/// and four segments are appended.
		/// </summary>
		public void AddPrimitive(Rectangle rectangle)
		{
			Point vector1 = rectangle.get_Edge(1);
			Point vector2 = rectangle.get_Edge(0);
			int vertexCount = this.VertexCount;
			this.AddVertex(vector2);
			this.AddVertex(vector1);
			this.AddLine((short)vertexCount, (short)(vertexCount + 1));
			Point vector3 = rectangle.get_Edge(2);
			Point vector4 = rectangle.get_Edge(1);
			int secondStart = this.VertexCount;
			this.AddVertex(vector4);
			this.AddVertex(vector3);
			this.AddLine((short)secondStart, (short)(secondStart + 1));
			Point vector5 = rectangle.get_Edge(3);
			Point vector6 = rectangle.get_Edge(2);
			int thirdStart = this.VertexCount;
			this.AddVertex(vector6);
			this.AddVertex(vector5);
			this.AddLine((short)thirdStart, (short)(thirdStart + 1));
			Point vector7 = rectangle.get_Edge(0);
			Point vector8 = rectangle.get_Edge(3);
			int fourthStart = this.VertexCount;
			this.AddVertex(vector8);
			this.AddVertex(vector7);
			this.AddLine((short)fourthStart, (short)(fourthStart + 1));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Arcs are open paths, while ellipses and circles below are closed back to their first
		/// point.
		/// </summary>
		public void AddPrimitive(EllipseArc ellipseArc)
		{
			PointArray points = ellipseArc.Divide(Application.ShadingSettings.DivideSetting);
			this.AddPrimitive(points, false);
		}

		public void AddPrimitive(Ellipse ellipse)
		{
			PointArray points = ellipse.Divide(Application.ShadingSettings.DivideSetting);
			this.AddPrimitive(points, true);
		}

		public void AddPrimitive(Arc arc)
		{
			PointArray points = arc.Divide(Application.ShadingSettings.DivideSetting);
			this.AddPrimitive(points, false);
		}

		public void AddPrimitive(Circle circle)
		{
			PointArray points = circle.Divide(Application.ShadingSettings.DivideSetting);
			this.AddPrimitive(points, true);
		}

		/// <summary>
		/// The start point goes in before the end point, so the segment runs from S to E.
		/// </summary>
		public void AddPrimitive(Line line)
		{
			Point end = line.E;
			Point Start = line.S;
			int vertexCount = this.VertexCount;
			this.AddVertex(Start);
			this.AddVertex(end);
			this.AddLine((short)vertexCount, (short)(vertexCount + 1));
		}

		/// <summary>
		/// Appends all points once and links them in order, and closed adds the segment from the
		/// last point back to the first.
		/// </summary>
		public void AddPrimitive(PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed)
		{
			int vertexCount = this.VertexCount;
			this.AddVertex(points);
			if (closed)
			{
				this.AddLineLoop((short)vertexCount, (short)points.Count);
			}
			else
			{
				short index = (short)vertexCount;
				// An open path of n points gives n-1 segments, and none for one point or fewer.
				int segmentCount = (short)points.Count - 1;
				if (0 < segmentCount)
				{
					int segmentsLeft = segmentCount;
					do {
						short nextIndex = (short)((int)index + 1);
						this.AddLine(index, nextIndex);
						index = nextIndex;
						--segmentsLeft;
					} while (segmentsLeft != 0);
				}
			}
			GC.KeepAlive(this);
		}

		public void AddPrimitive(Point s, Point e)
		{
			int vertexCount = this.VertexCount;
			this.AddVertex(s);
			this.AddVertex(e);
			this.AddLine((short)vertexCount, (short)(vertexCount + 1));
		}

		/// <summary>
		/// Adds the vector to every vertex, summing in double and rounding back to float.
		/// </summary>
		public void Move(PointF vector)
		{
			int index = 0;
			if (0 < this.vertices.Count)
			{
				float x = vector.X;
				float y = vector.Y;
				float z = vector.Z;
				do
				{
					POSITION_ONLY vertex = this.vertices[index];
					vertex.x = (float)((double)vertex.x + (double)x);
					vertex.y = (float)((double)vertex.y + (double)y);
					vertex.z = (float)((double)vertex.z + (double)z);
					this.vertices[index] = vertex;
					index = index + 1;
				}while (index < this.vertices.Count);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Each vertex is multiplied by the matrix as a PointF and written back, and indices are
		/// unchanged.
		/// </summary>
		public void Rotate(Matrix mat)
		{
			int index = 0;
			if (0 < this.vertices.Count)
			{
				do
				{
					POSITION_ONLY vertex = this.vertices[index];
					PointF pointF = new PointF(vertex.x, vertex.y, vertex.z);
					pointF *= mat;
					vertex.x = pointF.X;
					vertex.y = pointF.Y;
					vertex.z = pointF.Z;
					this.vertices[index] = vertex;
					index = index + 1;
				}while (index < this.vertices.Count);
			}
			GC.KeepAlive(this);
		}
	}
}
