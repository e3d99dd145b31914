/*
 * Packs per-frame data into a chain of mapped upload buffers and returns GPU addresses for it.
 * Allocate rounds each request up to a multiple of 256 bytes and writes it at the current offset.
 * When the open buffer cannot hold a request, CloseResource unmaps that buffer and advances
 * resourceIndex. OpenResource then maps the next buffer, reusing the one already in resourceItems
 * if it is large enough and replacing it otherwise. The vertex/index overload fills both views
 * through two such calls, so vertices and indices may land in different buffers. Release frees
 * everything and resets both indexes to zero.
 */
namespace ValleLia.Shading.DirectX12
{
	/// <summary>
	/// リソースアロケータ: フレームごとの頂点やインデックスをアップロードバッファに積む
	/// </summary>
	public unsafe partial class ResourceAllocator
	{
		/// <summary>
		/// データを積み、そのGPUアドレスを返す。バッファが一杯なら次のバッファへ移る
		/// </summary>
		public ulong Allocate(void* data, ulong size)
		{
			// 定数バッファの境界 (256バイト) に揃える
			ulong alignedSize = (size + 255UL) & ~255UL;
			// A null resourceBuffer means no buffer is open yet, so the first call also takes this
			// path. CloseResource then returns at once, and OpenResource maps the buffer at the
			// current index.
			if (resourceBuffer == null || resourceOffset + alignedSize > resourceItems[resourceIndex].Resource->Size)
			{
				CloseResource();
				OpenResource(alignedSize);
			}
			// Example: size 300 gives alignedSize (300 + 255) & ~255 = 512. Only 300 bytes are
			// copied, and the other 212 keep whatever the buffer held before.
			System.Buffer.MemoryCopy(data, resourceBuffer + resourceOffset, (long)alignedSize, (long)size);
			ulong gpuAddress = resourceItems[resourceIndex].Resource->GetGPUVirtualAddress() + resourceOffset;
			resourceOffset += alignedSize;
			return gpuAddress;
		}

		/// <summary>
		/// 頂点とインデックスを積み、そのビューを作る
		/// </summary>
		public void Allocate(void* vertices, int vertexCount, uint stride, short* indices, int indexCount, D3D12_VERTEX_BUFFER_VIEW* vertexBufferView, D3D12_INDEX_BUFFER_VIEW* indexBufferView)
		{
			vertexBufferView->SizeInBytes = (uint)vertexCount * stride;
			vertexBufferView->StrideInBytes = stride;
			vertexBufferView->BufferLocation = Allocate(vertices, vertexBufferView->SizeInBytes);
			// Indices are 16-bit, two bytes each, which matches the R16_UINT format set below.
			indexBufferView->SizeInBytes = (uint)indexCount * 2;
			indexBufferView->Format = DXGI_FORMAT.DXGI_FORMAT_R16_UINT;
			indexBufferView->BufferLocation = Allocate(indices, indexBufferView->SizeInBytes);
		}

		/// <summary>
		/// 次のリソースバッファを開く。無ければ作り、小さければ作り直す
		/// </summary>
		private void OpenResource(ulong size)
		{
			// A request larger than ResourceBufferSize gets a buffer of exactly its own size.
			ulong bufferSize = size > ResourceBufferSize ? size : ResourceBufferSize;
			// An existing buffer in this slot that is too small is released and removed, so the
			// insert below puts its replacement at the same position and the order of the list is
			// kept.
			if (resourceIndex < resourceItems.Count && resourceItems[resourceIndex].Resource->Size < bufferSize)
			{
				resourceItems[resourceIndex].Resource->Release();
				resourceItems.RemoveAt(resourceIndex);
			}
			if (resourceIndex >= resourceItems.Count)
			{
				ResourceItem item;
				item.Resource = d3dDevice->CreateCommittedResource(bufferSize, 0, DXGI_FORMAT.DXGI_FORMAT_UNKNOWN, D3D12_RESOURCE_STATES.D3D12_RESOURCE_STATE_GENERIC_READ);
				resourceItems.Insert(resourceIndex, item);
			}
			resourceBuffer = (byte*)resourceItems[resourceIndex].Resource->Map();
			resourceOffset = 0;
		}

		/// <summary>
		/// 開いているリソースバッファを閉じ、次のバッファへ進める
		/// </summary>
		private void CloseResource()
		{
			if (resourceBuffer == null)
				return;
			resourceItems[resourceIndex].Resource->Unmap();
			resourceBuffer = null;
			resourceIndex++;
			resourceOffset = 0;
		}

		/// <summary>
		/// すべてのバッファを解放する
		/// </summary>
		public void Release()
		{
			CloseResource();
			foreach (ResourceItem item in resourceItems)
				item.Resource->Release();
			foreach (DescriptorHeapItem item in descriptorHeapItems)
				item.DescriptorHeap->Release();
			resourceItems.Clear();
			descriptorHeapItems.Clear();
			resourceIndex = 0;
			descriptorIndex = 0;
			descriptorHeap = null;
		}
	}
}
