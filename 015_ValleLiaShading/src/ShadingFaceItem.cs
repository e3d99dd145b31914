/*
 * Builds an indexed triangle mesh in which vertices are float positions and every three index
 * entries form one triangle. Each AddPrimitive records the vertex count before it adds vertices
 * and offsets its indices by that count, so several primitives can be appended into the same
 * lists. The strip, loop, fan and circle helpers emit triangles over runs of consecutive vertex
 * indices, so those vertices must already be present. Move and Rotate then change the stored
 * positions in place, while Color and AlphaType travel with the mesh.
 */
namespace ValleLia.Shading
{
	using ValleLia.Math;
	using ValleLia.Tools;
	using System;
	using System.Collections.Generic;

	public class ShadingFaceItem
	{
		/// <summary>
		/// Indices are stored as short, so every vertex position must stay below 32768 for the
		/// casts used throughout to keep their value.
		/// </summary>
		private List<POSITION_ONLY> vertices;
		private List<short> indices;
		public uint Color;
		public ShadingSettings.AlphaTypes AlphaType;

		public ShadingFaceItem()
		{
			this.vertices = new List<POSITION_ONLY>();
			this.indices = new List<short>();
		}

		/// <summary>
		/// Returns the live list rather than a copy, so callers can change the mesh directly.
		/// </summary>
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
				// Integer division ignores one or two trailing indices that do not form a full
				// triangle.
				int triangleCount = this.indices.Count / 3;
				GC.KeepAlive(this);
				return triangleCount;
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

		public void AddTriangle(short index0, short index1, short index2)
		{
			this.indices.Add(index0);
			this.indices.Add(index1);
			this.indices.Add(index2);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Joins two parallel rows of count consecutive vertices, starting at startIndex0 and
		/// startIndex1, with two triangles per step; e.g. rows from 0 and 4 with count 3 give
		/// (0,1,5), (5,4,0), (1,2,6), (6,5,1). A count of 1 or less adds nothing.
		/// </summary>
		public void AddTriangleStrip(short startIndex0, short startIndex1, short count)
		{
			short index1 = startIndex0;
			short nextIndex2;
			short nextIndex1;
			int stepCount = count - 1;
			if (0 < stepCount)
			{
				short index2 = startIndex1;
				int stepsLeft = stepCount;
				do {
					nextIndex2 = (short)((int)index2 + 1);
					nextIndex1 = (short)((int)index1 + 1);
					this.AddTriangle(index1, nextIndex1, nextIndex2);
					this.AddTriangle(nextIndex2, index2, index1);
					index1 = nextIndex1;
					index2 = nextIndex2;
					--stepsLeft;
				} while (stepsLeft != 0);
			}
		}

		/// <summary>
		/// Adds the strip, then the quad that joins the last column back to the first; e.g. rows
		/// from 0 and 4 with count 3 add (2,0,4) and (4,6,2). The closing pair is added even when
		/// count is 1 or less.
		/// </summary>
		public void AddTriangleLoop(short startIndex0, short startIndex1, short count)
		{
			this.AddTriangleStrip(startIndex0, startIndex1, count);
			int lastOffset = count - 1;
			int index = (int)startIndex0 + lastOffset;
			this.AddTriangle((short)index, startIndex0, startIndex1);
			this.AddTriangle(startIndex1, (short)((int)startIndex1 + lastOffset), (short)index);
		}

		/// <summary>
		/// Open fan with count-1 triangles from centerIndex over consecutive vertices, and none
		/// when count is 1 or less.
		/// </summary>
		public void AddTriangleFan(short centerIndex, short startIndex, short count)
		{
			int stepCount = count - 1;
			if (0 < stepCount)
			{
				short index = startIndex;
				short nextIndex;
				int stepsLeft = stepCount;
				do {
					nextIndex = (short)((int)index + 1);
					this.AddTriangle(centerIndex, index, nextIndex);
					index = nextIndex;
					--stepsLeft;
				} while (stepsLeft != 0);
			}
		}

		/// <summary>
		/// Closed fan: the open fan plus a final triangle back to startIndex; e.g. center 0, start
		/// 1, count 4 gives (0,1,2), (0,2,3), (0,3,4), (0,4,1).
		/// </summary>
		public void AddTriangleCircle(short centerIndex, short startIndex, short count)
		{
			int stepCount = count - 1;
			if (0 < stepCount)
			{
				short index = startIndex;
				short nextIndex;
				int stepsLeft = stepCount;
				do {
					nextIndex = (short)((int)index + 1);
					this.AddTriangle(centerIndex, index, nextIndex);
					index = nextIndex;
					--stepsLeft;
				} while (stepsLeft != 0);
			}
			// The closing triangle is added for any count, so count 1 gives the degenerate
			// (center, start, start).
			this.AddTriangle(centerIndex, (short)((int)startIndex + (int)count - 1), startIndex);
		}

		public void AddPrimitive(Polygon polygon)
		{
			// The vertex count before the corners are added becomes the base for this polygon's
			// indices.
			int vertexCount = this.VertexCount;
			int index1 = 0;
			if (0 < polygon.Corners)
			{
				do
				{
					Point point = polygon.get_Edge(index1);
					this.AddVertex(point);
					index1 = index1 + 1;
				}while (index1 < polygon.Corners);
			}
			// Three corners give one triangle and four give two, split along corner 0 to corner 2.
			// Five or more get a centre vertex after the corners and a closed fan around it. Fewer
			// than three corners add vertices but no triangles.
			switch (polygon.Corners)
			{
			case 3:
				this.AddTriangle((short)vertexCount, (short)(vertexCount + 1), (short)(vertexCount + 2));
				break;
			case 4:
				int corner2Index = vertexCount + 2;
				short index2 = (short)vertexCount;
				this.AddTriangle(index2, (short)(vertexCount + 1), (short)corner2Index);
				this.AddTriangle((short)corner2Index, (short)(vertexCount + 3), index2);
				break;
			default:
				if (5 <= polygon.Corners)
				{
					// Taken after the corners are in, so the centre vertex directly follows them.
					int index3 = this.VertexCount;
					this.AddVertex(polygon.Center);
					this.AddTriangleCircle((short)index3, (short)vertexCount, (short)polygon.Corners);
					break;
				}
				break;
			}
		}

		/// <summary>
		/// Uses the same split as a four-corner polygon: (0,1,2) and (2,3,0) relative to the base.
		/// </summary>
		public void AddPrimitive(Rectangle rectangle)
		{
			int vertexCount = this.VertexCount;
			Point vector1 = rectangle.get_Edge(0);
			this.AddVertex(vector1);
			Point vector2 = rectangle.get_Edge(1);
			this.AddVertex(vector2);
			Point vector3 = rectangle.get_Edge(2);
			this.AddVertex(vector3);
			Point vector4 = rectangle.get_Edge(3);
			this.AddVertex(vector4);
			int corner2Index = vertexCount + 2;
			short index = (short)vertexCount;
			this.AddTriangle(index, (short)(vertexCount + 1), (short)corner2Index);
			this.AddTriangle((short)corner2Index, (short)(vertexCount + 3), index);
		}

		/// <summary>
		/// Vertex order is centre first, then the divided outline, so the closed fan runs from the
		/// centre around every outline point. The number of points depends on the shared
		/// DivideSetting.
		/// </summary>
		public void AddPrimitive(Ellipse ellipse)
		{
			PointArray points = ellipse.Divide(Application.ShadingSettings.DivideSetting);
			int index1 = this.VertexCount;
			this.AddVertex(ellipse.Center);
			int index2 = this.VertexCount;
			this.AddVertex(points);
			this.AddTriangleCircle((short)index1, (short)index2, (short)points.Count);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same layout as the ellipse: centre vertex, outline points, then a closed fan.
		/// </summary>
		public void AddPrimitive(Circle circle)
		{
			PointArray points = circle.Divide(Application.ShadingSettings.DivideSetting);
			int index1 = this.VertexCount;
			this.AddVertex(circle.Center);
			int index2 = this.VertexCount;
			this.AddVertex(points);
			this.AddTriangleCircle((short)index1, (short)index2, (short)points.Count);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Adds the vector to every vertex, summing in double and rounding back to float, and
		/// leaves indices unchanged.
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
		/// Each vertex is multiplied by the matrix as a PointF and written back to the list, and
		/// indices are unchanged.
		/// </summary>
		public void Rotate(Matrix mat)
		{
			int vertexIndex = 0;
			if (0 < this.vertices.Count)
			{
				do
				{
					POSITION_ONLY vertex = this.vertices[vertexIndex];
					PointF pointF = new PointF(vertex.x, vertex.y, vertex.z);
					pointF *= mat;
					vertex.x = pointF.X;
					vertex.y = pointF.Y;
					vertex.z = pointF.Z;
					this.vertices[vertexIndex] = vertex;
					vertexIndex = vertexIndex + 1;
				}
				while (vertexIndex < this.vertices.Count);
			}
			GC.KeepAlive(this);
		}
	}
}
