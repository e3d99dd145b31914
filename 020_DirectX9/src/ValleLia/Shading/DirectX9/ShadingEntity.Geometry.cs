/*
 * Keeps a DirectX 9 shading entity's geometry in unmanaged memory from Module1.malloc and works on
 * it. Add and AddDrill copy managed lists into those blocks through CreateHeap and store the
 * results in lists created on first use. ReleaseResources frees every block and texture and nulls
 * the lists. For picking, SimpleHitTest rejects rays that miss SimpleHitTestRange, and HitTest
 * scans the triangles of items for the nearest and farthest crossing beyond zNear. GetPositions
 * supplies GetPoints, GetRange and GetBoundingBox, and the export methods turn only the triangles
 * of items into meshes, converting colors with ToRGB.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Shading.DirectX9
{
	/// <summary>
	/// シェーディング図形: 頂点とインデックスのヒープ、ヒットテスト、範囲、書き出し
	/// </summary>
	public unsafe partial class ShadingEntity
	{
		#region ヒープ

		/// <summary>
		/// リストをヒープに写す
		/// </summary>
		private T* CreateHeap<T>(List<T> list) where T : unmanaged
		{
			return CreateHeap<T>(null, 0, list);
		}

		/// <summary>
		/// 前の count 個の後ろにリストを続けた新しいヒープ (前のヒープは呼び出し側が解放する)
		/// </summary>
		private T* CreateHeap<T>(T* old, int count, List<T> list) where T : unmanaged
		{
			// Module1.malloc asks for at least one byte, so an empty list still yields a block.
			// Example: count 2 and a list of 3 make a block of 5, with the new elements at 2, 3
			// and 4.
			T* heap = (T*)Module1.malloc((long)(count + list.Count) * sizeof(T));
			if (count > 0)
				Buffer.MemoryCopy(old, heap, (long)count * sizeof(T), (long)count * sizeof(T));
			for (int i = 0; i < list.Count; i++)
				heap[count + i] = list[i];
			return heap;
		}

		/// <summary>
		/// インデックスに offset を足してヒープに写す
		/// </summary>
		private short* CreateHeap(List<short> indices, short offset)
		{
			return CreateHeap(null, 0, indices, offset);
		}

		private short* CreateHeap(short* old, int count, List<short> indices, short offset)
		{
			short* heap = (short*)Module1.malloc((long)(count + indices.Count) * sizeof(short));
			if (count > 0)
				Buffer.MemoryCopy(old, heap, (long)count * sizeof(short), (long)count * sizeof(short));
			for (int i = 0; i < indices.Count; i++)
				heap[count + i] = (short)(indices[i] + offset);
			return heap;
		}

		/// <summary>
		/// すべてのヒープとテクスチャを解放する
		/// </summary>
		private void ReleaseResources()
		{
			if (items != null)
				foreach (Item item in items)
				{
					Module1.free(item.Vertices);
					Module1.free(item.TriangleIndices);
					Module1.free(item.LineIndices);
				}
			// Billboard line and face items are added to the LineItem and FaceItem lists, so a
			// single loop frees the blocks of both kinds.
			var lines = new List<LineItem>();
			if (lineItems != null) lines.AddRange(lineItems);
			if (billboardLineItems != null) lines.AddRange(billboardLineItems);
			foreach (LineItem item in lines)
			{
				Module1.free(item.Vertices);
				Module1.free(item.Indices);
			}
			var faces = new List<FaceItem>();
			if (faceItems != null) faces.AddRange(faceItems);
			if (billboardFaceItems != null) faces.AddRange(billboardFaceItems);
			foreach (FaceItem item in faces)
			{
				Module1.free(item.Vertices);
				Module1.free(item.Indices);
			}
			if (textureItems != null)
				foreach (TextureItem item in textureItems)
				{
					Module1.free(item.Vertices);
					Module1.free(item.Indices);
					ReleaseTexture(item);
				}
			if (drillItems != null)
				foreach (DrillItem item in drillItems)
				{
					Module1.free(item.Vertices);
					Module1.free(item.TriangleIndices);
				}
			// The lists are nulled so that a repeated call has nothing left to free.
			items = null;
			lineItems = null;
			faceItems = null;
			billboardLineItems = null;
			billboardFaceItems = null;
			textureItems = null;
			drillItems = null;
		}
		#endregion

		#region 追加

		public override void Add(ShadingTextureItem shadingTextureItem)
		{
			// Items with no vertices or no indices are ignored before anything is allocated.
			if (shadingTextureItem.VertexCount <= 0 || shadingTextureItem.Count <= 0)
				return;
			TextureItem textureItem = new TextureItem();
			textureItem.AlphaType = shadingTextureItem.AlphaType;
			// HideBack is carried over from the source item along with its alpha type.
			textureItem.HideBack = shadingTextureItem.HideBack;
			textureItem.Vertices = CreateHeap(shadingTextureItem.Vertices);
			textureItem.VertexCount = shadingTextureItem.VertexCount;
			textureItem.Indices = CreateHeap(shadingTextureItem.Indices, 0);
			textureItem.Count = shadingTextureItem.Count;
			// No texture is made when the item has no bitmap or the device is disabled. The
			// geometry is kept either way.
			CreateTexture(textureItem, shadingTextureItem);
			if (textureItems == null)
				textureItems = new List<TextureItem>();
			textureItems.Add(textureItem);
		}

		/// <summary>
		/// 穴の形と、その中心 (穴を描くかを決める基準)
		/// </summary>
		public override void AddDrill(ShadingItem shadingItem, Point centerPoint)
		{
			if (shadingItem.VertexCount <= 0 || shadingItem.TriangleCount <= 0)
				return;
			DrillItem drillItem = new DrillItem();
			drillItem.CenterPoint = centerPoint;
			drillItem.Color = shadingItem.Color;
			drillItem.AlphaType = shadingItem.AlphaType;
			drillItem.Vertices = CreateHeap(shadingItem.Vertices);
			drillItem.VertexCount = shadingItem.VertexCount;
			drillItem.TriangleIndices = CreateHeap(shadingItem.TriangleIndices, 0);
			drillItem.TriangleCount = shadingItem.TriangleCount;
			if (drillItems == null)
				drillItems = new List<DrillItem>();
			drillItems.Add(drillItem);
		}
		/// <summary>
		/// テクスチャの画像をデバイスのリソースにする
		/// </summary>
		private void CreateTexture(TextureItem textureItem, ShadingTextureItem shadingTextureItem)
		{
			if (shadingTextureItem.Bitmap == null || device.Disabled)
				return;
			// An image that is not a Bitmap is copied into a temporary Bitmap, which is disposed
			// once the texture exists. The caller's image is left as it was.
			System.Drawing.Bitmap bitmap = shadingTextureItem.Bitmap as System.Drawing.Bitmap ?? new System.Drawing.Bitmap(shadingTextureItem.Bitmap);
			textureItem.Texture = device.CreateTexture(bitmap);
			if (bitmap != shadingTextureItem.Bitmap)
				bitmap.Dispose();
		}

		private static void ReleaseTexture(TextureItem textureItem)
		{
			Device.ReleaseObject(textureItem.Texture);
			// The field is cleared after release so the texture is not released again.
			textureItem.Texture = null;
		}
		#endregion

		#region ヒットテスト

		/// <summary>
		/// 視線 (point から vector 方向、zNear より先) が大まかな範囲の箱を通るか
		/// </summary>
		public override bool SimpleHitTest(PointF point, PointF vector, float zNear)
		{
			// items is the only list checked here, so an entity with only lines, faces or textures
			// always reports false.
			if (items == null || SimpleHitTestRange.IsEmpty)
				return false;
			// Starting near at zNear ignores crossings in front of the near plane. t counts
			// multiples of vector, whatever its length.
			double near = zNear, far = double.MaxValue;
			float[] origin = { point.X, point.Y, point.Z }, direction = { vector.X, vector.Y, vector.Z };
			float[] min = { SimpleHitTestRange.Min.X, SimpleHitTestRange.Min.Y, SimpleHitTestRange.Min.Z };
			float[] max = { SimpleHitTestRange.Max.X, SimpleHitTestRange.Max.Y, SimpleHitTestRange.Max.Z };
			for (int i = 0; i < 3; i++)
			{
				// When the ray does not move along this axis, it can be inside only if the origin
				// already sits between the two planes.
				if (direction[i] == 0)
				{
					if (origin[i] < min[i] || origin[i] > max[i])
						return false;
					continue;
				}
				// Example: origin y 1, direction y -1 and box y from -5 to 0 give t1 6 and t2 1,
				// so the interval is limited to 1..6. If near exceeds far, the slabs do not
				// overlap.
				double t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
				near = System.Math.Max(near, System.Math.Min(t1, t2));
				far = System.Math.Min(far, System.Math.Max(t1, t2));
				if (near > far)
					return false;
			}
			return true;
		}

		/// <summary>
		/// 三角形と視線の交点までの距離 (交わらない時は負)
		/// </summary>
		private static float Intersect(PointF point, PointF vector, PointF p0, PointF p1, PointF p2)
		{
			PointF e1 = p1 - p0, e2 = p2 - p0;
			PointF p = PointF.Cross(vector, e2);
			float det = PointF.Valvavan(e1, p);
			// Values of det within 1e-12 of zero count as a miss. Either sign is accepted, so both
			// sides of a triangle can be hit.
			if (System.Math.Abs(det) < 1e-12f)
				return -1;
			PointF s = point - p0;
			float u = PointF.Valvavan(s, p) / det;
			// The crossing is inside the triangle only when u and v are both at least 0 and u + v
			// is at most 1. Otherwise -1 is returned.
			if (u < 0 || u > 1)
				return -1;
			PointF q = PointF.Cross(s, e1);
			float v = PointF.Valvavan(vector, q) / det;
			if (v < 0 || u + v > 1)
				return -1;
			// The returned value t gives the hit point as point + vector * t.
			return PointF.Valvavan(e2, q) / det;
		}

		/// <summary>
		/// Vertex numbers are taken as short, which limits addressable vertices to 32767.
		/// </summary>
		private static PointF Position(POSITION_NORMAL* vertices, short index)
		{
			return new PointF(vertices[index].x, vertices[index].y, vertices[index].z);
		}

		/// <summary>
		/// 視線が通る三角形のうち、zNear より先で最も近いものと最も遠いものを求める。断面で切られた側の交点は除く
		/// </summary>
		public override void HitTest(PointF point, PointF vector, float zNear, CutPlanes cutPlanes, bool gap, HitTestInfo info)
		{
			// Resetting the info first means a null items list or a total miss leaves it reporting
			// no hit.
			info.NearHit = false;
			info.FarHit = false;
			info.MeasurePointInfo = null;
			if (items == null)
				return;
			for (int itemIndex = 0; itemIndex < items.Count; itemIndex++)
			{
				Item item = items[itemIndex];
				for (int triangle = 0; triangle < item.TriangleCount; triangle++)
				{
					short* index = item.TriangleIndices + triangle * 3;
					PointF p0 = Position(item.Vertices, index[0]), p1 = Position(item.Vertices, index[1]), p2 = Position(item.Vertices, index[2]);
					float distance = Intersect(point, vector, p0, p1, p2);
					// A miss returns -1, which fails this test together with crossings nearer than
					// zNear, as long as zNear is above -1.
					if (distance < zNear)
						continue;
					if (cutPlanes != null && cutPlanes.IsClipPoint(CutPlaneFlag, point + vector * distance))
						continue;
					// Only the nearest crossing fills the normal, item and triangle index, measure
					// point and alpha. The farthest keeps only its distance.
					if (!info.NearHit || distance < info.NearDist)
					{
						PointF normal = PointF.Cross(p1 - p0, p2 - p0);
						normal.Normalize();
						// 法線は視点の側へ向ける
						if (PointF.Valvavan(normal, vector) > 0)
							normal = -normal;
						info.NearHit = true;
						info.NearDist = distance;
						info.NearNormal = normal;
						info.NearItemIndex = itemIndex;
						info.NearTriangleIndex = triangle;
						info.MeasurePointInfo = FindMeasurePointInfo(item, triangle);
						info.Alpha = Application.ShadingSettings.GetAlphaForHitTest(Opacity, item.AlphaType, Entity != null && Entity.FixColor != 0);
					}
					if (!info.FarHit || distance > info.FarDist)
					{
						info.FarHit = true;
						info.FarDist = distance;
					}
				}
			}
		}

		/// <summary>
		/// 指定した三角形と同じ平面にある三角形 (3点ずつ)
		/// </summary>
		public override PointFArray GetSamePlaneTriangle(int itemIndex, int triangleIndex)
		{
			PointFArray result = new PointFArray();
			// Null or out-of-range indices produce an empty array.
			if (items == null || itemIndex < 0 || itemIndex >= items.Count || triangleIndex < 0 || triangleIndex >= items[itemIndex].TriangleCount)
				return result;
			Item item = items[itemIndex];
			short* index = item.TriangleIndices + triangleIndex * 3;
			PointF origin = Position(item.Vertices, index[0]);
			// The plane is that of the chosen triangle. Only triangles inside the same Item are
			// compared, and the chosen one is included.
			PointF normal = PointF.Cross(Position(item.Vertices, index[1]) - origin, Position(item.Vertices, index[2]) - origin);
			normal.Normalize();
			for (int triangle = 0; triangle < item.TriangleCount; triangle++)
			{
				index = item.TriangleIndices + triangle * 3;
				PointF p0 = Position(item.Vertices, index[0]), p1 = Position(item.Vertices, index[1]), p2 = Position(item.Vertices, index[2]);
				PointF n = PointF.Cross(p1 - p0, p2 - p0);
				// Triangles whose cross product has zero length have no direction and are skipped.
				if (n.Length() == 0)
					continue;
				n.Normalize();
				// 同じ向き (表裏は問わない) で、平面からの距離がほぼ 0
				if (System.Math.Abs(System.Math.Abs(PointF.Valvavan(n, normal)) - 1) > 1e-4f)
					continue;
				// p0 may lie at most 0.01 from the reference plane, measured along its unit
				// normal.
				if (System.Math.Abs(PointF.Valvavan(p0 - origin, normal)) > 0.01f)
					continue;
				result.Add(p0, p1, p2);
			}
			return result;
		}
		#endregion

		#region 範囲

		/// <summary>
		/// すべての頂点 (ビルボードは基点)
		/// </summary>
		private List<PointF> GetPositions()
		{
			// Drill items are left out, so holes do not affect the points, range or box.
			List<PointF> points = new List<PointF>();
			if (items != null)
				foreach (Item item in items)
					for (int i = 0; i < item.VertexCount; i++)
						points.Add(new PointF(item.Vertices[i].x, item.Vertices[i].y, item.Vertices[i].z));
			if (lineItems != null)
				foreach (LineItem item in lineItems)
					for (int i = 0; i < item.VertexCount; i++)
						points.Add(new PointF(item.Vertices[i].x, item.Vertices[i].y, item.Vertices[i].z));
			if (faceItems != null)
				foreach (FaceItem item in faceItems)
					for (int i = 0; i < item.VertexCount; i++)
						points.Add(new PointF(item.Vertices[i].x, item.Vertices[i].y, item.Vertices[i].z));
			if (textureItems != null)
				foreach (TextureItem item in textureItems)
					for (int i = 0; i < item.VertexCount; i++)
						points.Add(new PointF(item.Vertices[i].x, item.Vertices[i].y, item.Vertices[i].z));
			if (billboardLineItems != null)
				foreach (BillboardLineItem item in billboardLineItems)
					points.Add(item.Point);
			if (billboardFaceItems != null)
				foreach (BillboardFaceItem item in billboardFaceItems)
					points.Add(item.Point);
			return points;
		}

		public override PointArray GetPoints()
		{
			PointArray points = new PointArray();
			foreach (PointF p in GetPositions())
				points.Add(new Point(p.X, p.Y, p.Z));
			return points;
		}

		/// <summary>
		/// 頂点の範囲。頂点が無い時は無効の範囲
		/// </summary>
		public override RangeF GetRange()
		{
			RangeF range = new RangeF();
			bool first = true;
			foreach (PointF p in GetPositions())
			{
				// The first point resets the range, so the empty default never enters the result.
				if (first)
					range.Reset(p);
				else
					range.Include(p);
				first = false;
			}
			// No points at all gives a disabled range.
			if (first)
				range.SetDisabled();
			return range;
		}

		/// <summary>
		/// normal と vector の向きで頂点を包む直方体
		/// </summary>
		public override Box GetBoundingBox(PointF normal, PointF vector)
		{
			Box box = new Box();
			PointArray points = GetPoints();
			// With no points, the default Box is returned unchanged.
			if (points.Count == 0)
				return box;
			box.Normal = ((Point)normal).UnitVector();
			box.Vector = ((Point)vector).UnitVector();
			// Center starts at the first point, and ExpandArea grows the box to enclose every
			// point along the given axes.
			box.Center = points[0];
			box.ExpandArea(points);
			return box;
		}
		#endregion

		#region 書き出し

		/// <summary>
		/// ARGB の色を R が下位の RGB にする。0 の時は既定の色
		/// </summary>
		private uint ToRGB(uint color)
		{
			if (color == 0)
				color = DefaultColor;
			// Alpha is discarded and the first and third bytes swap places. Example: 0xFF112233
			// becomes 0x332211.
			return (color >> 16 & 0xFF) | (color & 0xFF00) | (color & 0xFF) << 16;
		}

		/// <summary>
		/// 面 (Item の三角形) を色ごとのポリゴンデータにする
		/// </summary>
		public override VizitMesh[] GetVizitMeshs()
		{
			List<VizitMesh> meshs = new List<VizitMesh>();
			if (items != null)
				foreach (Item item in items)
				{
					if (item.TriangleCount <= 0)
						continue;
					VizitMesh mesh = new VizitMesh();
					// A zero color is passed on as 0 and is not replaced by DefaultColor.
					mesh.CGColor = item.Color == 0 ? 0 : ToRGB(item.Color);
					for (int i = 0; i < item.VertexCount; i++)
					{
						VizitVertex vertex = new VizitVertex();
						vertex.Point = new PointF(item.Vertices[i].x, item.Vertices[i].y, item.Vertices[i].z);
						vertex.Normal = new PointF(item.Vertices[i].Nx, item.Vertices[i].Ny, item.Vertices[i].Nz);
						mesh.VertexList.Add(vertex);
					}
					for (int i = 0; i < item.TriangleCount; i++)
						mesh.FaceList.Add(new int[] { item.TriangleIndices[i * 3], item.TriangleIndices[i * 3 + 1], item.TriangleIndices[i * 3 + 2] });
					meshs.Add(mesh);
				}
			return meshs.ToArray();
		}

		/// <summary>
		/// 面 (Item の三角形) を glTF のメッシュにして、頂点、法線、インデックスを binaryWriter に書く (バッファ 0)
		/// </summary>
		public override void WriteGLTF(GLTFDocument gltf, BinaryWriter binaryWriter, Point offset)
		{
			if (items == null)
				return;
			int mesh = -1;
			foreach (Item item in items)
			{
				if (item.TriangleCount <= 0)
					continue;
				// One mesh per entity is created on the first item that has triangles. Each such
				// item then becomes a primitive of that mesh.
				if (mesh < 0)
					mesh = gltf.AddMesh(ID.ToString());
				// The bounds begin at opposite extremes so the first written position replaces
				// them. They describe the offset positions.
				PointF min = new PointF(float.MaxValue, float.MaxValue, float.MaxValue), max = new PointF(float.MinValue, float.MinValue, float.MinValue);
				long positionOffset = binaryWriter.BaseStream.Position;
				for (int i = 0; i < item.VertexCount; i++)
				{
					// The offset is added to each coordinate before the value is narrowed to
					// float.
					PointF p = new PointF((float)(item.Vertices[i].x + offset.X), (float)(item.Vertices[i].y + offset.Y), (float)(item.Vertices[i].z + offset.Z));
					binaryWriter.Write(p.X);
					binaryWriter.Write(p.Y);
					binaryWriter.Write(p.Z);
					min = new PointF(System.Math.Min(min.X, p.X), System.Math.Min(min.Y, p.Y), System.Math.Min(min.Z, p.Z));
					max = new PointF(System.Math.Max(max.X, p.X), System.Math.Max(max.Y, p.Y), System.Math.Max(max.Z, p.Z));
				}
				long normalOffset = binaryWriter.BaseStream.Position;
				for (int i = 0; i < item.VertexCount; i++)
				{
					binaryWriter.Write(item.Vertices[i].Nx);
					binaryWriter.Write(item.Vertices[i].Ny);
					binaryWriter.Write(item.Vertices[i].Nz);
				}
				long indexOffset = binaryWriter.BaseStream.Position;
				for (int i = 0; i < item.TriangleCount * 3; i++)
					binaryWriter.Write((ushort)item.TriangleIndices[i]);
				// Example: two triangles write 6 indices, which is 12 bytes, so no pad is needed.
				// One triangle writes 6 bytes and gets 2 pad bytes.
				long indexLength = binaryWriter.BaseStream.Position - indexOffset;
				// 次の頂点が 4 バイト境界に来るよう詰める
				if (indexLength % 4 != 0)
					binaryWriter.Write((ushort)0);
				// Each section's byte length is the difference between stream positions.
				// indexLength was measured before padding, so the pad lies outside the index
				// accessor.
				int position = gltf.AddPositionAccessor(0, positionOffset, normalOffset - positionOffset, min, max);
				int normal = gltf.AddNormalAccessor(0, normalOffset, indexOffset - normalOffset);
				int indices = gltf.AddIndexAccessor(0, indexOffset, indexLength);
				// The material color goes through ToRGB, so a zero item color is exported as
				// DefaultColor.
				gltf.AddPrimitive(mesh, position, normal, indices, gltf.AddMaterial(ToRGB(item.Color)));
			}
		}
		#endregion
	}
}
