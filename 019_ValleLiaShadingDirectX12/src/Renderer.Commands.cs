using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ValleLia.Shading.DirectX12
{
	/// <summary>
	/// レンダラー: コマンドリストとリソースの生成、記録
	/// </summary>
	public unsafe partial class Renderer
	{
		/// <summary>
		/// D3Dデバイス
		/// </summary>
		protected ID3D12Device* D3DDevice { get { return d3dDevice; } }

		/// <summary>
		/// コマンドリスト
		/// </summary>
		protected ID3D12GraphicsCommandList5* CommandList { get { return d3dGraphicsCommandList; } }

		/// <summary>
		/// 初期化: コマンドアロケーターとコマンドリストを作る
		/// </summary>
		public virtual void Initialize()
		{
			d3dCommandAllocator = d3dDevice->CreateCommandAllocator();
			d3dGraphicsCommandList = d3dDevice->CreateCommandList(d3dCommandAllocator);
			d3dGraphicsCommandList->Close();
		}

		/// <summary>
		/// 記録を始める。レンダーターゲットが無効の時は false
		/// </summary>
		public virtual bool Begin()
		{
			if (d3dGraphicsCommandList == null || renderTarget.Invalid)
				return false;
			d3dCommandAllocator->Reset();
			d3dGraphicsCommandList->Reset(d3dCommandAllocator);
			d3dGraphicsCommandList->ResourceBarrier(renderTarget.Resource, D3D12_RESOURCE_STATES.D3D12_RESOURCE_STATE_RENDER_TARGET);
			return true;
		}

		/// <summary>
		/// 記録を終える
		/// </summary>
		public virtual void End()
		{
			d3dGraphicsCommandList->Close();
		}

		/// <summary>
		/// コマンドリストを解放する
		/// </summary>
		public virtual void Release()
		{
			if (d3dGraphicsCommandList != null)
			{
				commandQueue.Wait();
				d3dGraphicsCommandList->Release();
			}
			if (d3dCommandAllocator != null)
				d3dCommandAllocator->Release();
			d3dGraphicsCommandList = null;
			d3dCommandAllocator = null;
		}

		/// <summary>
		/// レンダーターゲットを背景色で塗る
		/// </summary>
		public void Clear(Color color)
		{
			float* rgba = stackalloc float[] { color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f };
			d3dGraphicsCommandList->ClearRenderTargetView(renderTarget.Resource, rgba);
			d3dGraphicsCommandList->ClearDepthStencilView(renderTarget.DepthStencil);
		}

		protected void SetViewport(float minDepth, float maxDepth)
		{
			d3dGraphicsCommandList->RSSetViewport(renderTarget.Width, renderTarget.Height, minDepth, maxDepth);
		}

		protected ID3D12DescriptorHeap* CreateDescriptorHeap(int count)
		{
			return d3dDevice->CreateDescriptorHeap(count);
		}

		/// <summary>
		/// アップロード用のバッファ
		/// </summary>
		protected ID3D12Resource* CreateResource(ulong size)
		{
			return d3dDevice->CreateCommittedResource(size, 0, DXGI_FORMAT.DXGI_FORMAT_UNKNOWN, D3D12_RESOURCE_STATES.D3D12_RESOURCE_STATE_GENERIC_READ);
		}

		protected ID3D12Resource* CreateTextureResource(uint height, uint width, DXGI_FORMAT format)
		{
			return d3dDevice->CreateCommittedResource(width, height, format, D3D12_RESOURCE_STATES.D3D12_RESOURCE_STATE_GENERIC_READ);
		}

		/// <summary>
		/// ビットマップからテクスチャを作る。ビットマップが無い時は null
		/// </summary>
		protected ID3D12Resource* CreateTextureResource(Bitmap bitmap)
		{
			if (bitmap == null)
				return null;
			ID3D12Resource* resource = CreateTextureResource((uint)bitmap.Height, (uint)bitmap.Width, DXGI_FORMAT.DXGI_FORMAT_B8G8R8A8_UNORM);
			CopyBitmap(bitmap, resource);
			return resource;
		}

		/// <summary>
		/// ビットマップの画素 (BGRA) をテクスチャへ写す
		/// </summary>
		internal static void CopyBitmap(Bitmap bitmap, ID3D12Resource* resource)
		{
			int width = System.Math.Min(bitmap.Width, (int)resource->Width);
			int height = System.Math.Min(bitmap.Height, (int)resource->Height);
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			try
			{
				byte* texels = (byte*)resource->Map();
				for (int y = 0; y < height; y++)
					Buffer.MemoryCopy((byte*)data.Scan0 + y * data.Stride, texels + (ulong)y * resource->Width * 4, width * 4, width * 4);
				resource->Unmap();
			}
			finally
			{
				bitmap.UnlockBits(data);
			}
		}

		protected ulong CreateGpuDescriptorPtr(ID3D12DescriptorHeap* heap, int index, ID3D12Resource* resource)
		{
			return heap->GetGPUDescriptorHandleForHeapStart() + (ulong)index * d3dDevice->GetDescriptorHandleIncrementSize();
		}

		protected void* MapResource(ID3D12Resource* resource)
		{
			return resource->Map();
		}

		/// <summary>
		/// リソースへ書き込む
		/// </summary>
		protected void WriteResource(ID3D12Resource* resource, void* data, ulong size)
		{
			Buffer.MemoryCopy(data, resource->Map(), (long)resource->Size, (long)size);
			resource->Unmap();
		}

		protected static void Free(ref ID3D12Resource* p) { if (p != null) p->Release(); p = null; }
		protected static void Free(ref ID3D12PipelineState* p) { if (p != null) p->Release(); p = null; }
		protected static void Free(ref ID3D12RootSignature* p) { if (p != null) p->Release(); p = null; }
		protected static void Free(ref ID3D12DescriptorHeap* p) { if (p != null) p->Release(); p = null; }

		/// <summary>
		/// 頂点とインデックスをアロケータに積んで描く
		/// </summary>
		protected void Draw(ResourceAllocator allocator, void* vertices, int vertexCount, uint stride, short* indices, int indexCount)
		{
			if (vertexCount <= 0 || indexCount <= 0)
				return;
			D3D12_VERTEX_BUFFER_VIEW vertexBufferView;
			D3D12_INDEX_BUFFER_VIEW indexBufferView;
			allocator.Allocate(vertices, vertexCount, stride, indices, indexCount, &vertexBufferView, &indexBufferView);
			DrawTriangles(&vertexBufferView, &indexBufferView, indexCount);
		}

		/// <summary>
		/// シェーディング図形の面と線を描く (計測や移動矢印などの補助図形)
		/// </summary>
		protected void Draw(ResourceAllocator allocator, Shading.ShadingEntity shadingEntity)
		{
			ShadingEntity entity = shadingEntity as ShadingEntity;
			if (entity == null)
				return;
			if (entity.Items != null)
				foreach (ShadingEntity.Item item in entity.Items)
				{
					Draw(allocator, item.Vertices, item.VertexCount, (uint)sizeof(POSITION_NORMAL), item.TriangleIndices, item.TriangleCount * 3);
					Draw(allocator, item.Vertices, item.VertexCount, (uint)sizeof(POSITION_NORMAL), item.LineIndices, item.LineCount * 2);
				}
			if (entity.FaceItems != null)
				foreach (ShadingEntity.FaceItem item in entity.FaceItems)
					Draw(allocator, item.Vertices, item.VertexCount, (uint)sizeof(POSITION_ONLY), item.Indices, item.Count * 3);
			if (entity.LineItems != null)
				foreach (ShadingEntity.LineItem item in entity.LineItems)
					Draw(allocator, item.Vertices, item.VertexCount, (uint)sizeof(POSITION_ONLY), item.Indices, item.Count * 2);
		}

		protected ID3D12RootSignature* CreateRootSignature(int parameterCount)
		{
			return d3dDevice->CreateRootSignature(parameterCount);
		}

		protected ID3D12PipelineState* CreatePipelineState(ID3D12RootSignature* rootSignature)
		{
			return d3dDevice->CreateGraphicsPipelineState(rootSignature);
		}

		protected void SetRootSignature(ID3D12RootSignature* rootSignature)
		{
			d3dGraphicsCommandList->SetGraphicsRootSignature(rootSignature);
		}

		protected void SetDescriptorHeaps(ID3D12DescriptorHeap* heap)
		{
			d3dGraphicsCommandList->SetDescriptorHeaps(heap);
		}

		protected void SetPipelineState(ID3D12PipelineState* pipelineState)
		{
			d3dGraphicsCommandList->SetPipelineState(pipelineState);
		}

		protected void SetRootDescriptorTable(int index, ulong gpuDescriptorPtr)
		{
			d3dGraphicsCommandList->SetGraphicsRootDescriptorTable(index, gpuDescriptorPtr);
		}

		public void SetGraphicsRoot32BitConstants(int index, int count, void* data)
		{
			d3dGraphicsCommandList->SetGraphicsRoot32BitConstants(index, count, data);
		}

		/// <summary>
		/// 頂点とインデックスを積んで三角形を描く
		/// </summary>
		protected void DrawTriangles(D3D12_VERTEX_BUFFER_VIEW* vertexBufferView, D3D12_INDEX_BUFFER_VIEW* indexBufferView, int indexCount)
		{
			d3dGraphicsCommandList->IASetVertexBuffers(vertexBufferView);
			d3dGraphicsCommandList->IASetIndexBuffer(indexBufferView);
			d3dGraphicsCommandList->DrawIndexedInstanced(indexCount);
		}

		protected void DrawLine(D3D12_VERTEX_BUFFER_VIEW* vertexBufferView, D3D12_INDEX_BUFFER_VIEW* indexBufferView, int indexCount)
		{
			DrawTriangles(vertexBufferView, indexBufferView, indexCount);
		}

		/// <summary>
		/// 頂点だけで描く
		/// </summary>
		protected void DrawVertices(ID3D12Resource* verticesResource, uint stride, int vertexCount)
		{
			D3D12_VERTEX_BUFFER_VIEW view;
			view.BufferLocation = verticesResource->GetGPUVirtualAddress();
			view.SizeInBytes = (uint)verticesResource->Size;
			view.StrideInBytes = stride;
			d3dGraphicsCommandList->IASetVertexBuffers(&view);
			d3dGraphicsCommandList->DrawInstanced(vertexCount);
		}
	}
}
