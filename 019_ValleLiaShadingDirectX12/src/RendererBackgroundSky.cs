using System.Windows.Forms;
using ValleLia.Math;
#pragma warning disable 649

namespace ValleLia.Shading.DirectX12
{
	/// <summary>
	/// 空のレンダラー
	/// </summary>
	public partial class RendererBackgroundSky : Renderer
	{
		#region メンバー
		/// <summary>
		/// 分割数
		/// </summary>
		private const int DivideCount = 24;
		/// <summary>
		/// 頂点数
		/// </summary>
		private const int VertexCount = 50;
		/// <summary>
		/// インデックス数
		/// </summary>
		private const int IndexCount = 144;
		/// <summary>
		/// ルートシグネチャ
		/// </summary>
		private unsafe global::ID3D12RootSignature* d3dRootSignature;
		/// <summary>
		/// パイプラインステート
		/// </summary>
		private unsafe global::ID3D12PipelineState* d3dPipelineState;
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
		/// 頂点バッファ
		/// </summary>
		private unsafe global::ID3D12Resource* verticesResource;
		/// <summary>
		/// インデックスバッファ
		/// </summary>
		private unsafe global::ID3D12Resource* indicesResource;
		#endregion

		#region インスタンス

		/// <summary>
		/// 構築
		/// </summary>
		/// <param name="d3dDevice"></param>
		public unsafe RendererBackgroundSky(global::ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue)
			: base(d3dDevice, renderTarget, commandQueue, false)
		{ }
		public override unsafe void Initialize()
		{
			base.Initialize();
			CreateRootSignature();
			CreatePipelineState();
			// The sky needs only the matrix slot; vertex colours replace a texture.
			d3dDescriptorHeap = CreateDescriptorHeap(1);
			CreateMatricesResource();
			CreateVerticesResource();
		}
		#endregion

		#region ResourceMethod

		/// <summary>
		/// ディスクリプタヒープを作る
		/// </summary>
		private unsafe void CreateDescriptorHeap()
		{
			d3dDescriptorHeap = CreateDescriptorHeap(1);
		}
		/// <summary>
		/// マトリクスリソースを作る
		/// </summary>
		private unsafe void CreateMatricesResource()
		{
			global::ID3D12Resource* resource = CreateResource(128);
			matricesResource = resource;
			matricesGpuDescriptorPtr = CreateGpuDescriptorPtr(d3dDescriptorHeap, 0, resource);
		}

		/// <summary>
		/// 頂点リソースを作る
		/// </summary>
		private unsafe void CreateVerticesResource()
		{
			// 50 vertices allow two rings of 25 around the 24 divisions, so the first point is
			// repeated to close the ring.
			verticesResource = CreateResource((uint)sizeof(POSITION_COLORED) * VertexCount);
			// 144 indices are 24 segments x 6, and each 16-bit index takes 2 bytes.
			indicesResource = CreateResource(IndexCount * 2);
		}
		#endregion
	}
}
