/*
 * Builds textured triangle meshes whose vertices carry a position and tu/tv texture coordinates,
 * with every three indices forming one triangle. Each Add method takes the current vertex count as
 * the base for its new indices, so rectangles, faces, polyfaces and cylinders can share one set of
 * lists. The quad builders give their four corners (tu,tv) of (1,0), (0,0), (0,1), (1,1) in that
 * order. Bitmap, HideBack and AlphaType are only stored here.
 */
namespace ValleLia.Shading
{
	using ValleLia.Math;
	using ValleLia.Tools;
	using System;
	using System.Collections.Generic;

	public class ShadingTextureItem
	{
		/// <summary>
		/// Indices are short, so vertex positions must stay below 32768 for the casts to keep their
		/// value.
		/// </summary>
		private List<POSITION_TEXTURE> vertices;
		private List<short> indices;
		public System.Drawing.Image Bitmap;
		public bool HideBack;
		public ShadingSettings.AlphaTypes AlphaType;

		public ShadingTextureItem()
		{
			this.vertices = new List<POSITION_TEXTURE>();
			this.indices = new List<short>();
		}

		public List<POSITION_TEXTURE> Vertices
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
				int triangleCount = this.indices.Count / 3;
				GC.KeepAlive(this);
				return triangleCount;
			}
		}

		public void AddRectangle(Rectangle rectangle)
		{
			int count = this.vertices.Count;
			POSITION_TEXTURE posTexture = new POSITION_TEXTURE();
			int index = 0;
			do
			{
				Point point = rectangle.get_Edge(index);
				posTexture.x = (float)point.X;
				posTexture.y = (float)point.Y;
				posTexture.z = (float)point.Z;
				posTexture.tu = index == 0 || index == 3 ? 1f : 0.0f;
				// The index >= 4 test never holds inside this four-step loop, so tv is 0 for
				// corners 0 and 1 and 1 for corners 2 and 3, which matches AddFace's corner
				// coordinates.
				posTexture.tv = index <= 1 || index >= 4 ? 0.0f : 1f;
				this.vertices.Add(posTexture);
				index = index + 1;
			}while (index < 4);
			// Two triangles, (0,1,2) and (2,3,0) from the base, split the quad along corner 0 to
			// corner 2.
			short index1 = (short)count;
			this.indices.Add(index1);
			this.indices.Add((short)(count + 1));
			int corner2Index = count + 2;
			this.indices.Add((short)corner2Index);
			this.indices.Add((short)corner2Index);
			this.indices.Add((short)(count + 3));
			this.indices.Add(index1);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Each point's offset from leftTop is measured against the unit top edge and the unit left
		/// edge with Point.Valvavan, then divided by that edge's length. Both edge lengths must be
		/// nonzero, or the divisions give non-finite values.
		/// </summary>
		public void AddPolyface(Polyface polyface, Point leftTop, Point rightTop, Point leftBottm)
		{
			int count = this.vertices.Count;
			PointArray polyPoints = polyface.GetPoints();
			Point vector1 = rightTop - leftTop;
			Point vector2 = leftBottm - leftTop;
			double u = vector1.Length();
			double v = vector2.Length();
			vector1 /= u;
			vector2 /= v;
			POSITION_TEXTURE posTexture = new POSITION_TEXTURE();
			foreach (Point point in polyPoints)
			{
				posTexture.x = (float)point.X;
				posTexture.y = (float)point.Y;
				posTexture.z = (float)point.Z;
				Point vector3 = point - leftTop;
				posTexture.tu = (float)(Point.Valvavan(vector1, vector3) / u);
				posTexture.tv = (float)(Point.Valvavan(vector2, vector3) / v);
				this.vertices.Add(posTexture);
			}
			// The polyface's own triangle indices are shifted by the base count, which lines up
			// only when they refer to positions in the GetPoints order.
			List<short> shortList = polyface.DivideTriangle();
			foreach (int index in shortList)
				this.indices.Add((short)(index + count));
			GC.KeepAlive(this);
		}

		public void AddFace(Point rightTop, Point leftTop, Point leftBottom, Point rightBottom)
		{
			int count = this.vertices.Count;
			POSITION_TEXTURE posTexture1 = new POSITION_TEXTURE();
			posTexture1.x = (float)rightTop.X;
			posTexture1.y = (float)rightTop.Y;
			posTexture1.z = (float)rightTop.Z;
			posTexture1.tu = 1f;
			posTexture1.tv = 0.0f;
			this.vertices.Add(posTexture1);
			POSITION_TEXTURE posTexture2 = new POSITION_TEXTURE();
			posTexture2.x = (float)leftTop.X;
			posTexture2.y = (float)leftTop.Y;
			posTexture2.z = (float)leftTop.Z;
			posTexture2.tu = 0.0f;
			posTexture2.tv = 0.0f;
			this.vertices.Add(posTexture2);
			POSITION_TEXTURE posTexture3 = new POSITION_TEXTURE();
			posTexture3.x = (float)leftBottom.X;
			posTexture3.y = (float)leftBottom.Y;
			posTexture3.z = (float)leftBottom.Z;
			posTexture3.tu = 0.0f;
			posTexture3.tv = 1f;
			this.vertices.Add(posTexture3);
			POSITION_TEXTURE posTexture4 = new POSITION_TEXTURE();
			posTexture4.x = (float)rightBottom.X;
			posTexture4.y = (float)rightBottom.Y;
			posTexture4.z = (float)rightBottom.Z;
			posTexture4.tu = 1f;
			posTexture4.tv = 1f;
			this.vertices.Add(posTexture4);
			// These indices are offset by the vertex count taken before the four corners were added,
			// so they address the vertices just added.
			this.indices.Add((short)count);
			this.indices.Add((short)(count + 1));
			this.indices.Add((short)(count + 2));
			this.indices.Add((short)(count + 2));
			this.indices.Add((short)(count + 3));
			this.indices.Add((short)count);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The bottom ring comes from the divided circle and the top ring is that ring shifted
		/// along the circle's normal by depth; tv is 1 on the bottom ring and 0 on the top.
		/// </summary>
		public void AddCylinder(Circle shapeOfLower, DivideSetting divideSetting, double depth)
		{
			int count = this.vertices.Count;
			PointArray pointArray1 = shapeOfLower.Divide(divideSetting);
			Point point1 = pointArray1[0];
			// Repeating the first point gives the seam a second vertex at the same place, so tu
			// can reach 1 there instead of wrapping back to 0. This also lengthens the array that
			// Divide returned.
			pointArray1.Add(point1);
			PointArray pointArray2 = new PointArray();
			Point point2 = shapeOfLower.Normal * depth;
			foreach (Point point3 in pointArray1)
			{
				Point point4 = point3 + point2;
				pointArray2.Add(point4);
			}
			float bottomStep = 0.0f;
			// tu = step / (ring size - 1); e.g. 8 divided points plus the seam give 9 per ring, so
			// tu runs 0, 0.125, ..., 1.
			float lastStep = (float)(pointArray1.Count - 1);
			POSITION_TEXTURE posTexture1 = new POSITION_TEXTURE();
			foreach (Point point3 in pointArray1)
			{
				posTexture1.x = (float)point3.X;
				posTexture1.y = (float)point3.Y;
				posTexture1.z = (float)point3.Z;
				posTexture1.tu = (float)((double)bottomStep / (double)lastStep);
				posTexture1.tv = 1f;
				this.vertices.Add(posTexture1);
				bottomStep += 1f;
			}
			float topStep = 0.0f;
			foreach (Point point3 in pointArray2)
			{
				POSITION_TEXTURE posTexture2 = new POSITION_TEXTURE();
				posTexture2.x = (float)point3.X;
				posTexture2.y = (float)point3.Y;
				posTexture2.z = (float)point3.Z;
				posTexture2.tu = (float)((double)topStep / (double)lastStep);
				posTexture2.tv = 0.0f;
				this.vertices.Add(posTexture2);
				topStep += 1f;
			}
			// Each quad between the rings uses bottom i, i+1 and top i+1, i. Indices are offset
			// by the vertex count taken at the start.
			for (int index = 0; index < pointArray1.Count - 1; ++index)
			{
				short index1 = (short)(count + index);
				this.indices.Add(index1);
				this.indices.Add((short)(count + index + 1));
				// Top-ring vertices start at count + ring size, so top vertex i sits at count +
				// ring size + i.
				int topNextIndex = count + pointArray1.Count + index + 1;
				this.indices.Add((short)topNextIndex);
				int repeatedTopNextIndex = count + pointArray1.Count + index + 1;
				this.indices.Add((short)repeatedTopNextIndex);
				int topIndex = count + pointArray1.Count + index;
				this.indices.Add((short)topIndex);
				this.indices.Add(index1);
			}
			GC.KeepAlive(this);
		}
	}
}
