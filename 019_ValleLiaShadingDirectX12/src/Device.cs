/*
 * RenderTarget builds and owns the swap chain for a panel's window, the render-target and
 * depth-stencil buffers, and the resources used to draw markup, while CommandQueue holds the
 * device, queue, fence, command allocator and command list that submit GPU work. Initialize
 * creates the parts in a fixed order and calls Release on the first failure, which frees every
 * part in roughly the reverse order. Resize first waits on the shared command queue, then rebuilds
 * the swap chain and resizes the two buffers. On any failure Resize zeroes the size so that
 * Invalid reports true. The swap chain is tied to the queue, so the queue must exist before the
 * target is initialized.
 */
using System;
using System.Windows.Forms;
#pragma warning disable 162

namespace ValleLia.Shading.DirectX12
{
	public partial class CommandQueue
	{
		private unsafe global::ID3D12Device* d3dDevice;
		private unsafe global::ID3D12CommandQueue* d3dCommandQueue;
		private unsafe global::ID3D12Fence* d3dFence;
		private ulong fanceValue;
		private unsafe void* fanceEvent;
		private unsafe global::ID3D12CommandAllocator* d3dCommandAllocator;
		private unsafe global::ID3D12GraphicsCommandList5* d3dGraphicsCommandList;

		/// <summary>
		/// Only the device is stored here; the queue, fence, allocator and command list stay null
		/// until they are created outside this constructor.
		/// </summary>
		public unsafe CommandQueue(global::ID3D12Device* d3dDevice)
		{
			this.d3dDevice = d3dDevice;
		}

		/// <summary>
		/// InitializeSwapChain passes this pointer to CreateDXGISwapChain, so the queue must exist
		/// before the render target is initialized.
		/// </summary>
		public unsafe global::ID3D12CommandQueue* D3DCommandQueue { get { return d3dCommandQueue; } }
		public unsafe global::ID3D12GraphicsCommandList5* D3DCommandList { get { return d3dGraphicsCommandList; } }

		/// <summary>
		/// Submits the queue's own command list through the pointer overload, which the renderers
		/// also call with their own lists.
		/// </summary>
		public unsafe void Execute()
		{
			Execute(d3dGraphicsCommandList);
		}

	}

	/// <summary>
	/// レンダーターゲット
	/// </summary>
	public partial class RenderTarget
	{
		#region メンバー

		/// <summary>
		/// シェーディング表示領域
		/// </summary>
		private ShadingPanel shadingPanel;
		/// <summary>
		/// D3Dデバイス
		/// </summary>
		private unsafe global::ID3D12Device* d3dDevice;
		/// <summary>
		/// コマンドキュー
		/// </summary>
		private CommandQueue commandQueue;
		/// <summary>
		/// アンチエイリアシング
		/// </summary>
		private bool antialiasing;
		/// <summary>
		/// DXGIスワップチェイン
		/// </summary>
		private unsafe global::IDXGISwapChain4* dxgiSwapChain;
		/// <summary>
		/// 幅
		/// </summary>
		private int width;
		/// <summary>
		/// 高さ
		/// </summary>
		private int height;
		/// <summary>
		/// ディスクリプタヒープ（レンダーターゲットビュー）
		/// </summary>
		private unsafe global::ID3D12DescriptorHeap* d3dDescriptorHeapRenderTarget;
		/// <summary>
		/// リソース
		/// </summary>
		private unsafe global::ID3D12Resource* d3dResourceRenderTarget;
		/// <summary>
		/// ディスクリプタヒープ（ステンシルビュー）
		/// </summary>
		private unsafe global::ID3D12DescriptorHeap* d3dDescriptorHeapDepthStencil;
		/// <summary>
		/// リソース
		/// </summary>
		private unsafe global::ID3D12Resource* d3dResourceDepthStencil;
		/// <summary>
		/// ディスクリプタヒープ（マークアップ用）
		/// </summary>
		private unsafe global::ID3D12DescriptorHeap* d3dMarkupDescriptorHeap;
		/// <summary>
		/// ルートシグネチャ
		/// </summary>
		private unsafe global::ID3D12RootSignature* d3dMarkupRootSignature;
		/// <summary>
		/// パイプラインステート
		/// </summary>
		private unsafe global::ID3D12PipelineState* d3dMarkupPipelineState;
		/// <summary>
		/// 頂点バッファ
		/// </summary>
		private unsafe global::ID3D12Resource* d3dMarkupResourceVertices;
		/// <summary>
		/// ディスクリプタヒープ（マークアップ文字列用）
		/// </summary>
		private unsafe global::ID3D12DescriptorHeap* d3dMarkupDescriptorHeapTexture;
		/// <summary>
		/// リソース
		/// </summary>
		private unsafe global::ID3D12Resource* d3dMarkupResourceTexture;
		#endregion

		#region インスタンス

		/// <summary>
		/// 構築
		/// </summary>
		/// <param name="d3dDevice"></param>
		public unsafe RenderTarget(ShadingPanel shadingPanel, global::ID3D12Device* d3dDevice, CommandQueue commandQueue, bool antialiasing)
		{
			// Only references are stored; width and height remain 0, so Invalid is true until
			// Initialize or Resize succeeds.
			this.shadingPanel = shadingPanel;
			this.d3dDevice = d3dDevice;
			this.commandQueue = commandQueue;
			this.antialiasing = antialiasing;
		}
		/// <summary>
		/// 無効の時にtrue
		/// </summary>
		public bool Invalid { get { return width <= 0 || height <= 0; } }

		/// <summary>
		/// 幅
		/// </summary>
		public int Width { get { return width; } }
		/// <summary>
		/// 高さ
		/// </summary>
		public int Height { get { return height; } }
		/// <summary>
		/// アスペクト比
		/// </summary>
		public float AspectRatio { get { return width / (float)height; } }

		public unsafe global::ID3D12Resource* Resource { get { return d3dResourceRenderTarget; } }
		#region リソースステート

		public global::D3D12_RESOURCE_STATES DestinationState
		{
			get
			{
				// With antialiasing the target receives a multisample resolve, otherwise a plain
				// copy. For example, antialiasing = false gives COPY_DEST.
				D3D12_RESOURCE_STATES state = antialiasing ? D3D12_RESOURCE_STATES.D3D12_RESOURCE_STATE_RESOLVE_DEST : D3D12_RESOURCE_STATES.D3D12_RESOURCE_STATE_COPY_DEST;
				return state;
			}
		}

		public global::D3D12_RESOURCE_STATES SourceState
		{
			get
			{
				// This is the counterpart of DestinationState: RESOLVE_SOURCE with antialiasing,
				// COPY_SOURCE without.
				D3D12_RESOURCE_STATES state = antialiasing ? D3D12_RESOURCE_STATES.D3D12_RESOURCE_STATE_RESOLVE_SOURCE : D3D12_RESOURCE_STATES.D3D12_RESOURCE_STATE_COPY_SOURCE;
				return state;
			}
		}
		#endregion

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <returns></returns>
		public bool Initialize(int width, int height)
		{
			// The size must be stored first, because InitializeSwapChain reads width and height.
			this.width = width;
			this.height = height;
			// Any failed step triggers Release and returns false. Release runs every release step,
			// including the steps for parts this call never reached.
			if (!InitializeSwapChain())
			{
				Release();
				return false;
			}
			if (!InitializeRenderTarget())
			{
				Release();
				return false;
			}
			if (!InitializeDepthStencil())
			{
				Release();
				return false;
			}
			if (!InitializeMarkupDescriptorHeap())
			{
				Release();
				return false;
			}
			if (!InitializeMarkupRootSignature())
			{
				Release();
				return false;
			}
			if (!InitializeMarkupPipelineState())
			{
				Release();
				return false;
			}
			if (!InitializeMarkupVertices())
			{
				Release();
				return false;
			}
			if (!InitializeMarkupDescriptorHeapTexture())
			{
				Release();
				return false;
			}
			return true;
		}

		/// <summary>
		/// リリース
		/// </summary>
		public void Release()
		{
			// The markup texture is released first even though Initialize does not create it.
			ReleaseMarkupTexture();
			ReleaseMarkupDescriptorHeapTexture();
			ReleaseMarkupVertices();
			ReleaseMarkupPipelineState();
			ReleaseMarkupRootSignature();
			ReleaseMarkupDescriptorHeap();
			ReleaseDepthStencil();
			ReleaseRenderTarget();
			ReleaseSwapChain();
		}

		/// <summary>
		/// リサイズ
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <returns></returns>
		public bool Resize(int width, int height)
		{
			// The wait comes before the size changes and before any buffer is released.
			commandQueue.Wait();
			this.width = width;
			this.height = height;
			// A zero or negative size, such as 0 x 300, returns false without touching the
			// resources. The new size is kept, so Invalid stays true.
			if (Invalid)
				return false;
			// The swap chain is recreated, not resized, just as ResizeSwapChain does.
			ReleaseSwapChain();
			if (!InitializeSwapChain())
			{
				// Zeroing the size marks the target invalid after a partial rebuild.
				this.width = 0;
				this.height = 0;
				return false;
			}
			if (!ResizeRenderTarget())
			{
				this.width = 0;
				this.height = 0;
				return false;
			}
			if (!ResizeDepthStencil())
			{
				this.width = 0;
				this.height = 0;
				return false;
			}
			return true;
		}

		/// <summary>
		/// デプスバッファを設定する
		/// </summary>
		/// <param name="depth"></param>
		public unsafe void SetDepth(void* depth)
		{
			// Runs one Reset, Close and Execute cycle of the queue's own list between two waits,
			// so the call returns only after that submission has been waited on.
			commandQueue.Wait();
			commandQueue.Reset();
			commandQueue.Close();
			commandQueue.Execute();
			commandQueue.Wait();
			// Keeps this instance reachable until the native calls above have returned.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 表示
		/// </summary>
		/// <returns></returns>
		public bool Present() { return Present(null); }
		#endregion

		#region スワップチェインメソッド

		/// <summary>
		/// スワップチェインの初期化
		/// </summary>
		/// <returns></returns>
		private unsafe bool InitializeSwapChain()
		{
			// The swap chain is built on the panel's native window handle at the stored size and
			// bound to the shared command queue.
			global::IDXGISwapChain4* swapChain = Direct3D.CreateDXGISwapChain((global::HWND__*)shadingPanel.Handle.ToPointer(), width, height, commandQueue.D3DCommandQueue);
			// The pointer is stored even when it is null, so a failed creation leaves
			// dxgiSwapChain null.
			dxgiSwapChain = swapChain;
			if (swapChain == null)
			{
				Direct3D.OutPutDebugMessage("Device::InitializeSwapChain CreateDXGISwapChain");
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// スワップチェインのリサイ
		/// </summary>
		/// <returns></returns>
		private bool ResizeSwapChain()
		{
			// Drops the current swap chain and builds a new one at the stored width and height.
			ReleaseSwapChain();
			return InitializeSwapChain();
		}
		#endregion
	}
}
