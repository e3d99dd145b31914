using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;

namespace ValleLia.Shading.DirectX12
{
	/// <summary>
	/// コマンドキュー: フェンスで完了を待つ
	/// </summary>
	public unsafe partial class CommandQueue
	{
		public bool Initialize()
		{
			d3dCommandQueue = d3dDevice->CreateCommandQueue();
			d3dFence = d3dDevice->CreateFence();
			d3dCommandAllocator = d3dDevice->CreateCommandAllocator();
			d3dGraphicsCommandList = d3dDevice->CreateCommandList(d3dCommandAllocator);
			if (d3dCommandQueue == null || d3dFence == null || d3dGraphicsCommandList == null)
			{
				Direct3D.OutPutDebugMessage("CommandQueue::Initialize");
				Release();
				return false;
			}
			d3dGraphicsCommandList->Close();
			return true;
		}

		public void Release()
		{
			if (d3dCommandQueue != null)
				Wait();
			if (d3dGraphicsCommandList != null) d3dGraphicsCommandList->Release();
			if (d3dCommandAllocator != null) d3dCommandAllocator->Release();
			if (d3dFence != null) d3dFence->Release();
			if (d3dCommandQueue != null) d3dCommandQueue->Release();
			d3dGraphicsCommandList = null;
			d3dCommandAllocator = null;
			d3dFence = null;
			d3dCommandQueue = null;
		}

		/// <summary>
		/// 送ったコマンドがすべて終わるまで待つ
		/// </summary>
		public void Wait()
		{
			ulong value = ++fanceValue;
			d3dCommandQueue->Signal(d3dFence, value);
			while (d3dFence->GetCompletedValue() < value)
				Thread.Sleep(1);
		}

		public void Reset()
		{
			d3dCommandAllocator->Reset();
			d3dGraphicsCommandList->Reset(d3dCommandAllocator);
		}

		public void Close()
		{
			d3dGraphicsCommandList->Close();
		}

		public void Execute(ID3D12GraphicsCommandList5* commandList)
		{
			d3dCommandQueue->ExecuteCommandLists(commandList);
		}
	}

	/// <summary>
	/// レンダーターゲット: 描画先、デプス、スワップチェインへの表示、マークアップの重ね描き
	/// </summary>
	public unsafe partial class RenderTarget
	{
		/// <summary>
		/// デプスステンシル
		/// </summary>
		public ID3D12Resource* DepthStencil { get { return d3dResourceDepthStencil; } }

		/// <summary>
		/// 表示: 描画先をスワップチェインへ写し、マークアップのビットマップがあれば重ねる
		/// </summary>
		public bool Present(Bitmap markup)
		{
			if (Invalid || dxgiSwapChain == null)
				return false;
			commandQueue.Wait();
			commandQueue.Reset();
			ID3D12GraphicsCommandList5* commandList = commandQueue.D3DCommandList;
			ID3D12Resource* backBuffer = dxgiSwapChain->GetBuffer();
			commandList->ResourceBarrier(d3dResourceRenderTarget, SourceState);
			commandList->ResourceBarrier(backBuffer, DestinationState);
			commandList->CopyResource(backBuffer, d3dResourceRenderTarget);
			commandList->ResourceBarrier(backBuffer, D3D12_RESOURCE_STATES.D3D12_RESOURCE_STATE_RENDER_TARGET);
			if (markup != null)
			{
				// マークアップは画面大のテクスチャにして、四角形2枚で上に重ねる
				if (d3dMarkupResourceTexture == null || (int)d3dMarkupResourceTexture->Width != markup.Width || (int)d3dMarkupResourceTexture->Height != markup.Height)
				{
					ReleaseMarkupTexture();
					d3dMarkupResourceTexture = d3dDevice->CreateCommittedResource((ulong)markup.Width, (uint)markup.Height, DXGI_FORMAT.DXGI_FORMAT_B8G8R8A8_UNORM, D3D12_RESOURCE_STATES.D3D12_RESOURCE_STATE_GENERIC_READ);
				}
				Renderer.CopyBitmap(markup, d3dMarkupResourceTexture);
				commandList->SetGraphicsRootSignature(d3dMarkupRootSignature);
				commandList->SetDescriptorHeaps(d3dMarkupDescriptorHeapTexture);
				commandList->SetPipelineState(d3dMarkupPipelineState);
				commandList->RSSetViewport(width, height, 0, 1);
				commandList->SetGraphicsRootDescriptorTable(0, d3dMarkupDescriptorHeapTexture->GetGPUDescriptorHandleForHeapStart());
				D3D12_VERTEX_BUFFER_VIEW view;
				view.BufferLocation = d3dMarkupResourceVertices->GetGPUVirtualAddress();
				view.SizeInBytes = (uint)d3dMarkupResourceVertices->Size;
				view.StrideInBytes = (uint)sizeof(POSITION_TEXTURE);
				commandList->IASetVertexBuffers(&view);
				commandList->DrawInstanced(6);
			}
			commandList->ResourceBarrier(backBuffer, D3D12_RESOURCE_STATES.D3D12_RESOURCE_STATE_PRESENT);
			commandQueue.Close();
			commandQueue.Execute();
			int hr = dxgiSwapChain->Present();
			commandQueue.Wait();
			if (hr != 0)
			{
				Direct3D.OutPutDebugMessage("RenderTarget::Present " + Direct3D.GetErrorMessage(hr));
				return false;
			}
			return true;
		}

		/// <summary>
		/// 描画先の画素をビットマップにする
		/// </summary>
		public Bitmap CreateBitmap()
		{
			commandQueue.Wait();
			Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			byte* texels = (byte*)d3dResourceRenderTarget->Map();
			for (int y = 0; y < height; y++)
				Buffer.MemoryCopy(texels + y * width * 4, (byte*)data.Scan0 + y * data.Stride, width * 4, width * 4);
			bitmap.UnlockBits(data);
			return bitmap;
		}

		private bool InitializeRenderTarget()
		{
			d3dDescriptorHeapRenderTarget = d3dDevice->CreateDescriptorHeap(1);
			return ResizeRenderTarget();
		}

		private bool ResizeRenderTarget()
		{
			if (d3dResourceRenderTarget != null)
				d3dResourceRenderTarget->Release();
			d3dResourceRenderTarget = d3dDevice->CreateCommittedResource((ulong)width, (uint)height, DXGI_FORMAT.DXGI_FORMAT_B8G8R8A8_UNORM, D3D12_RESOURCE_STATES.D3D12_RESOURCE_STATE_RENDER_TARGET);
			return d3dResourceRenderTarget != null;
		}

		private bool InitializeDepthStencil()
		{
			d3dDescriptorHeapDepthStencil = d3dDevice->CreateDescriptorHeap(1);
			return ResizeDepthStencil();
		}

		private bool ResizeDepthStencil()
		{
			if (d3dResourceDepthStencil != null)
				d3dResourceDepthStencil->Release();
			d3dResourceDepthStencil = d3dDevice->CreateCommittedResource((ulong)width, (uint)height, DXGI_FORMAT.DXGI_FORMAT_D24_UNORM_S8_UINT, D3D12_RESOURCE_STATES.D3D12_RESOURCE_STATE_DEPTH_WRITE);
			return d3dResourceDepthStencil != null;
		}

		private bool InitializeMarkupDescriptorHeap()
		{
			return (d3dMarkupDescriptorHeap = d3dDevice->CreateDescriptorHeap(1)) != null;
		}

		private bool InitializeMarkupRootSignature()
		{
			return (d3dMarkupRootSignature = d3dDevice->CreateRootSignature(1)) != null;
		}

		private bool InitializeMarkupPipelineState()
		{
			return (d3dMarkupPipelineState = d3dDevice->CreateGraphicsPipelineState(d3dMarkupRootSignature)) != null;
		}

		/// <summary>
		/// 画面全体を覆う四角形 (三角形2枚)
		/// </summary>
		private bool InitializeMarkupVertices()
		{
			d3dMarkupResourceVertices = d3dDevice->CreateCommittedResource((ulong)sizeof(POSITION_TEXTURE) * 6, 0, DXGI_FORMAT.DXGI_FORMAT_UNKNOWN, D3D12_RESOURCE_STATES.D3D12_RESOURCE_STATE_GENERIC_READ);
			if (d3dMarkupResourceVertices == null)
				return false;
			POSITION_TEXTURE* vertices = (POSITION_TEXTURE*)d3dMarkupResourceVertices->Map();
			float[,] corners = { { -1, 1, 0, 0 }, { 1, 1, 1, 0 }, { -1, -1, 0, 1 }, { 1, 1, 1, 0 }, { 1, -1, 1, 1 }, { -1, -1, 0, 1 } };
			for (int i = 0; i < 6; i++)
			{
				vertices[i].x = corners[i, 0];
				vertices[i].y = corners[i, 1];
				vertices[i].z = 0;
				vertices[i].tu = corners[i, 2];
				vertices[i].tv = corners[i, 3];
			}
			d3dMarkupResourceVertices->Unmap();
			return true;
		}

		private bool InitializeMarkupDescriptorHeapTexture()
		{
			return (d3dMarkupDescriptorHeapTexture = d3dDevice->CreateDescriptorHeap(1)) != null;
		}

		private void ReleaseMarkupTexture()
		{
			if (d3dMarkupResourceTexture != null) d3dMarkupResourceTexture->Release();
			d3dMarkupResourceTexture = null;
		}

		private void ReleaseMarkupDescriptorHeapTexture()
		{
			if (d3dMarkupDescriptorHeapTexture != null) d3dMarkupDescriptorHeapTexture->Release();
			d3dMarkupDescriptorHeapTexture = null;
		}

		private void ReleaseMarkupVertices()
		{
			if (d3dMarkupResourceVertices != null) d3dMarkupResourceVertices->Release();
			d3dMarkupResourceVertices = null;
		}

		private void ReleaseMarkupPipelineState()
		{
			if (d3dMarkupPipelineState != null) d3dMarkupPipelineState->Release();
			d3dMarkupPipelineState = null;
		}

		private void ReleaseMarkupRootSignature()
		{
			if (d3dMarkupRootSignature != null) d3dMarkupRootSignature->Release();
			d3dMarkupRootSignature = null;
		}

		private void ReleaseMarkupDescriptorHeap()
		{
			if (d3dMarkupDescriptorHeap != null) d3dMarkupDescriptorHeap->Release();
			d3dMarkupDescriptorHeap = null;
		}

		private void ReleaseDepthStencil()
		{
			if (d3dResourceDepthStencil != null) d3dResourceDepthStencil->Release();
			if (d3dDescriptorHeapDepthStencil != null) d3dDescriptorHeapDepthStencil->Release();
			d3dResourceDepthStencil = null;
			d3dDescriptorHeapDepthStencil = null;
		}

		private void ReleaseRenderTarget()
		{
			if (d3dResourceRenderTarget != null) d3dResourceRenderTarget->Release();
			if (d3dDescriptorHeapRenderTarget != null) d3dDescriptorHeapRenderTarget->Release();
			d3dResourceRenderTarget = null;
			d3dDescriptorHeapRenderTarget = null;
		}

		private void ReleaseSwapChain()
		{
			if (dxgiSwapChain != null) dxgiSwapChain->Release();
			dxgiSwapChain = null;
		}
	}
}
