/*
 * Packs the shading pieces queued in each group's ToAdd list into one GPU vertex buffer and
 * matching index buffers per group, and releases those buffers again. Each Create method sizes its
 * buffers from the group's stored totals, then walks ToAdd in order. For each piece, Append copies
 * its vertices after those already written and shifts its indices by the running vertex count, and
 * ToAdd is dropped afterwards. Mesh items hold normals with separate triangle and line index
 * buffers, while line, face and billboard items hold positions only with a single index buffer.
 * DisposeBuffers releases everything and nulls every list, so the Create methods then do nothing.
 */
using System.Collections.Generic;

namespace ValleLia.Shading.DirectX9
{
	/// <summary>
	/// 頂点バッファ: SetupBuffer で集めた図形 (ToAdd) を、色ごとに1本の頂点バッファとインデックスバッファにまとめる
	/// </summary>
	public unsafe partial class ShadingEntityBuffer
	{

		/// <summary>
		/// 頂点を続けて写し、インデックスには前までの頂点数を足す
		/// </summary>
		private static void Append(byte* vertexBuffer, int vertexCount, void* vertices, int count, int stride, short* indexBuffer, ref int indexCount, short* indices, int count2)
		{
			// Copies count*stride bytes into the slot just after the vertexCount vertices already
			// written; for example, with stride s and 4 vertices already in place, the copy starts
			// at byte 4*s. The destination size passed equals the copy size, so only the caller's
			// sizing of vertexBuffer bounds the write.
			System.Buffer.MemoryCopy(vertices, vertexBuffer + vertexCount * stride, (long)count * stride, (long)count * stride);
			// Each index is shifted by vertexCount so that it points at this piece's own vertices
			// in the shared buffer: index 0 of a piece added after 4 vertices becomes 4. The
			// result is stored as a 16-bit short.
			for (int i = 0; i < count2; i++)
				indexBuffer[indexCount + i] = (short)(indices[i] + vertexCount);
			// Only the index count advances through ref; vertexCount is passed by value, so the
			// caller must add the piece's vertex count itself once all its indices are written.
			indexCount += count2;
		}

		/// <summary>
		/// The buffers are sized from item.VertexCount, TriangleCount and LineCount, so these must
		/// be at least the sums over the item's ToAdd pieces, because Append writes every piece
		/// without any bounds check.
		/// </summary>
		private void CreateItemBuffer()
		{
			if (items == null)
				return;
			foreach (Item item in items)
			{
				item.VertexBuffer = device.CreateVertexBuffer((long)(item.VertexCount * sizeof(POSITION_NORMAL)));
				// Sizes are in bytes, with three indices per triangle, two per line and two bytes
				// per short index: for example, 10 triangles give 60 bytes and 10 lines give 40.
				item.TriangleIndexBuffer = device.CreateIndexBuffer((long)(item.TriangleCount * 3 * 2));
				item.LineIndexBuffer = device.CreateIndexBuffer((long)(item.LineCount * 2 * 2));
				byte* vertices = (byte*)item.VertexBuffer;
				short* triangles = (short*)item.TriangleIndexBuffer, lines = (short*)item.LineIndexBuffer;
				int vertexCount = 0, triangleIndexCount = 0, lineIndexCount = 0;
				foreach (ShadingEntity.Item add in item.ToAdd)
				{
					// This call both copies the piece's vertices and appends its triangle indices,
					// rebased on the current vertexCount.
					Append(vertices, vertexCount, add.Vertices, add.VertexCount, sizeof(POSITION_NORMAL), triangles, ref triangleIndexCount, add.TriangleIndices, add.TriangleCount * 3);
					// Passing a count of 0 copies no vertices, but the line indices are still
					// rebased on the same vertexCount, so they refer to the vertices copied just
					// above.
					Append(vertices, vertexCount, add.Vertices, 0, sizeof(POSITION_NORMAL), lines, ref lineIndexCount, add.LineIndices, add.LineCount * 2);
					// The running vertex count is advanced only after both calls, so the triangle
					// and line indices of one piece share the same base.
					vertexCount += add.VertexCount;
				}
				item.ToAdd = null;
			}
		}

		private void CreateLineItemBuffer()
		{
			if (lineItems != null)
				foreach (LineItem item in lineItems)
					CreateBuffer(item, 2, item.ToAdd);
		}

		private void CreateFaceItemBuffer()
		{
			if (faceItems != null)
				foreach (FaceItem item in faceItems)
					CreateBuffer(item, 3, item.ToAdd);
		}

		private void CreateBillboardLineItemBuffer()
		{
			if (billboardLineItems != null)
				foreach (BillboardLineItem item in billboardLineItems)
				{
					CreateBuffer(item, 2, item.ToAdd);
					item.ToAdd = null;
				}
		}

		private void CreateBillboardFaceItemBuffer()
		{
			if (billboardFaceItems != null)
				foreach (BillboardFaceItem item in billboardFaceItems)
				{
					CreateBuffer(item, 3, item.ToAdd);
					item.ToAdd = null;
				}
		}

		/// <summary>
		/// Used both for plain line items and for billboard line items, which are passed as
		/// LineItem; indicesPerItem is 2 from both callers, and the vertices are position-only.
		/// </summary>
		private void CreateBuffer<T>(LineItem item, int indicesPerItem, List<T> toAdd) where T : ShadingEntity.LineItem
		{
			item.VertexBuffer = device.CreateVertexBuffer((long)(item.VertexCount * sizeof(POSITION_ONLY)));
			item.IndexBuffer = device.CreateIndexBuffer((long)(item.Count * indicesPerItem * 2));
			byte* vertices = (byte*)item.VertexBuffer;
			short* indices = (short*)item.IndexBuffer;
			int vertexCount = 0, indexCount = 0;
			foreach (T add in toAdd)
			{
				Append(vertices, vertexCount, add.Vertices, add.VertexCount, sizeof(POSITION_ONLY), indices, ref indexCount, add.Indices, add.Count * indicesPerItem);
				vertexCount += add.VertexCount;
			}
			// Clearing ToAdd here means the Create callers that do not clear it themselves still
			// leave no queued pieces behind.
			item.ToAdd = null;
		}

		/// <summary>
		/// This is the face version of the method above, chosen by the item's type; both face
		/// callers pass 3 indices per item.
		/// </summary>
		private void CreateBuffer<T>(FaceItem item, int indicesPerItem, List<T> toAdd) where T : ShadingEntity.FaceItem
		{
			item.VertexBuffer = device.CreateVertexBuffer((long)(item.VertexCount * sizeof(POSITION_ONLY)));
			item.IndexBuffer = device.CreateIndexBuffer((long)(item.Count * indicesPerItem * 2));
			byte* vertices = (byte*)item.VertexBuffer;
			short* indices = (short*)item.IndexBuffer;
			int vertexCount = 0, indexCount = 0;
			foreach (T add in toAdd)
			{
				Append(vertices, vertexCount, add.Vertices, add.VertexCount, sizeof(POSITION_ONLY), indices, ref indexCount, add.Indices, add.Count * indicesPerItem);
				vertexCount += add.VertexCount;
			}
			item.ToAdd = null;
		}

		/// <summary>
		/// バッファを解放する
		/// </summary>
		private void DisposeBuffers()
		{
			if (items != null)
				foreach (Item item in items)
				{
					Device.ReleaseObject(item.VertexBuffer); item.VertexBuffer = null;
					Device.ReleaseObject(item.TriangleIndexBuffer); item.TriangleIndexBuffer = null;
					Device.ReleaseObject(item.LineIndexBuffer); item.LineIndexBuffer = null;
				}
			// Plain and billboard line items are collected into one list, since a
			// BillboardLineItem is released exactly like a LineItem; faces are handled the same
			// way below.
			var all = new List<LineItem>();
			if (lineItems != null) all.AddRange(lineItems);
			if (billboardLineItems != null) all.AddRange(billboardLineItems);
			foreach (LineItem item in all)
			{
				Device.ReleaseObject(item.VertexBuffer); item.VertexBuffer = null;
				Device.ReleaseObject(item.IndexBuffer); item.IndexBuffer = null;
			}
			var faces = new List<FaceItem>();
			if (faceItems != null) faces.AddRange(faceItems);
			if (billboardFaceItems != null) faces.AddRange(billboardFaceItems);
			foreach (FaceItem item in faces)
			{
				Device.ReleaseObject(item.VertexBuffer); item.VertexBuffer = null;
				Device.ReleaseObject(item.IndexBuffer); item.IndexBuffer = null;
			}
			// Nulling the lists makes the null checks in every Create method skip their work until
			// the lists are assigned again.
			items = null;
			lineItems = null;
			faceItems = null;
			billboardLineItems = null;
			billboardFaceItems = null;
		}
	}
}
