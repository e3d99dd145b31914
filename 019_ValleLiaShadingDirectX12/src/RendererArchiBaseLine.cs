/*
 * RendererArchiBaseLine draws with one root signature, separate line and face pipeline states, a
 * one-slot descriptor heap and a 128-byte matrix resource. Its ResourceAllocator is reset each
 * frame. Initialize must create the heap before the matrix resource, because the matrix descriptor
 * is written into slot 0. Begin resets the allocator and binds the root signature and heap. End
 * closes the allocator before base.End runs. SetView only stores the angles.
 */
using System.Windows.Forms;
#pragma warning disable 162

namespace ValleLia.Shading.DirectX12
{
	/// <summary>
	/// 建築基線のレンダラー
	/// </summary>
	public partial class RendererArchiBaseLine : Renderer
	{
		#region メンバー

		/// <summary>
		/// ルートシグネチャ
		/// </summary>
		private unsafe global::ID3D12RootSignature* d3dRootSignature;
		/// <summary>
		/// ラインパイプラインステート
		/// </summary>
		private unsafe global::ID3D12PipelineState* d3dLinePipelineState;
		/// <summary>
		/// フェイスパイプラインステート
		/// </summary>
		private unsafe global::ID3D12PipelineState* d3dFacePipelineState;
		/// <summary>
		/// ディスクリプタヒープ
		/// </summary>
		private unsafe global::ID3D12DescriptorHeap* d3dDescriptorHeap;
		/// <summary>
		/// マトリクスリソース
		/// </summary>
		private unsafe global::ID3D12Resource* matricesResource;
		/// <summary>
		/// マトリクスディスクリプタポインタ
		/// </summary>
		private ulong matricesGpuDescriptorPtr;
		/// <summary>
		/// リソースアロケータ
		/// </summary>
		private ResourceAllocator resourceAllocator;
		/// <summary>
		/// 標高角
		/// </summary>
		private float elevation;
		/// <summary>
		/// 方角角
		/// </summary>
		private float direction;
		#endregion

		#region インスタンス

		/// <summary>
		/// 構築
		/// </summary>
		/// <param name="d3dDevice"></param>
		public unsafe RendererArchiBaseLine(global::ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue)
			: base(d3dDevice, renderTarget, commandQueue, false)
		{
			// The allocator is created on the same device as the renderer.
			resourceAllocator = new ResourceAllocator(d3dDevice);
		}
		public override unsafe void Initialize()
		{
			// The base setup runs first, before this renderer's own objects are built.
			base.Initialize();
			CreateRootSignature();
			CreatePipelineState();
			// The heap must exist before CreateMatricesResource writes into slot 0.
			d3dDescriptorHeap = CreateDescriptorHeap(1);
			CreateMatricesResource();
		}
		public override unsafe bool Begin()
		{
			if (!base.Begin())
				return false;
			// When base.Begin fails, the method returns false before the allocator is reset and
			// before anything is bound.
			resourceAllocator.Reset();
			SetRootSignature(d3dRootSignature);
			SetDescriptorHeaps(d3dDescriptorHeap);
			return true;
		}
		public override void End()
		{
			// The allocator is closed before the base class ends the frame.
			resourceAllocator.Close();
			base.End();
		}
		public void SetView(float elevation, float direction)
		{
			// The angles are only stored here, with no GPU work.
			this.elevation = elevation;
			this.direction = direction;
		}
		#endregion

		#region ResourceMethod

		/// <summary>
		/// ディスクリプタヒープを作る
		/// </summary>
		private unsafe void CreateDescriptorHeap()
		{
			// Builds the same one-slot heap that Initialize creates.
			d3dDescriptorHeap = CreateDescriptorHeap(1);
		}
		/// <summary>
		/// マトリクスリソースを作る
		/// </summary>
		private unsafe void CreateMatricesResource()
		{
			// 128 bytes is the size of two 4x4 float matrices, at 64 bytes each.
			global::ID3D12Resource* resource = CreateResource(128);
			matricesResource = resource;
			// The matrix buffer's descriptor goes into heap slot 0, and its GPU address is kept
			// for binding.
			matricesGpuDescriptorPtr = CreateGpuDescriptorPtr(d3dDescriptorHeap, 0, resource);
		}
		#endregion

	}
}
