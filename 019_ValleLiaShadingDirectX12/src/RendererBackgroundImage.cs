using System.Windows.Forms;
#pragma warning disable 162

namespace ValleLia.Shading.DirectX12
{
	public partial class RendererBackgroundImage : Renderer
	{
		#region メンバー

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
		/// 頂点バッファ
		/// </summary>
		private unsafe global::ID3D12Resource* verticesResource;
		/// <summary>
		/// テクスチャーリソース
		/// </summary>
		private unsafe global::ID3D12Resource* textureResource;
		/// <summary>
		/// テクスチャーディスクリプタポインタ
		/// </summary>
		private ulong textureGpuDescriptorPtr;
		/// <summary>
		/// グラデーション
		/// </summary>
		private bool gradation;
		/// <summary>
		/// グラデーションタイプ
		/// </summary>
		private ValleLia.Tools.ShadingGradationTypes gradationType;
		/// <summary>
		/// グラデーション色
		/// </summary>
		private int gradationColor;
		/// <summary>
		/// グラデーションシェード
		/// </summary>
		private int gradationShade;
		/// <summary>
		/// イメージファイル名
		/// </summary>
		private string imageFileName;
		/// <summary>
		/// イメージをフィットする時にtrue
		/// </summary>
		private bool fit;
		/// <summary>
		/// イメージ幅
		/// </summary>
		private int imageWidth;
		/// <summary>
		/// イメージ高さ
		/// </summary>
		private int imageHeight;
		#endregion

		#region インスタンス

		/// <summary>
		/// 構築
		/// </summary>
		/// <param name="d3dDevice"></param>
		public unsafe RendererBackgroundImage(global::ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue)
			: base(d3dDevice, renderTarget, commandQueue, false)
		{ }

		/// <summary>
		/// 初期化
		/// </summary>
		public override unsafe void Initialize()
		{
			base.Initialize();
			CreateRootSignature();
			CreatePipelineState();
			// One slot is enough because only the texture is bound through the heap.
			d3dDescriptorHeap = CreateDescriptorHeap(1);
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
		/// 頂点リソースを作る
		/// </summary>
		private unsafe void CreateVerticesResource()
		{
			// Six vertices form two triangles, a quad covering the view with no index buffer.
			verticesResource = CreateResource((uint)sizeof(POSITION_TEXTURE) * 6);
		}
		#endregion

	}
}
