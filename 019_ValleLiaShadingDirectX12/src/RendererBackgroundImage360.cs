using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
#pragma warning disable 162

namespace ValleLia.Shading.DirectX12
{
	/// <summary>
	/// 360度背景画像のレンダラー
	/// </summary>
	public partial class RendererBackgroundImage360 : Renderer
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
		/// <summary>
		/// テクスチャーリソース
		/// </summary>
		private unsafe global::ID3D12Resource* textureResource;
		/// <summary>
		/// テクスチャーディスクリプタポインタ
		/// </summary>
		private ulong textureGpuDescriptorPtr;
		/// <summary>
		/// X分割数
		/// </summary>
		private const int XDivideCount = 0x7F;
		/// <summary>
		/// Y分割数
		/// </summary>
		private const int YDivideCount = 0x7F;
		/// <summary>
		/// 頂点数
		/// </summary>
		private const int VertexCount = 0x4000;
		/// <summary>
		/// インデックス数
		/// </summary>
		private const int IndexCount = 96774;
		/// <summary>
		/// 画像サイズ
		/// </summary>
		private Size imageSize;
		#endregion

		#region インスタンス

		/// <summary>
		/// 構築
		/// </summary>
		/// <param name="d3dDevice"></param>
		public unsafe RendererBackgroundImage360(global::ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue)
			: base(d3dDevice, renderTarget, commandQueue, true)
		{ }

		/// <summary>
		/// 初期化処理
		/// </summary>
		public override unsafe void Initialize()
		{
			base.Initialize();
			CreateRootSignature();
			CreatePipelineState();
			// Two slots: 0 holds the matrices and 1 holds the panorama texture.
			d3dDescriptorHeap = CreateDescriptorHeap(2);
			CreateMatricesResource();
			CreateVerticesResource();
		}
		#endregion

		#region ResourceMethod

		/// <summary>
		/// テクスチャーを作る
		/// </summary>
		/// <param name="filename"></param>
		public unsafe void SetTexture(string filename)
		{
			// テクスチャーを解放する
			ReleaseTextureResource();
			if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
			{
				// イメージ
				using (Image image = Image.FromFile(filename))
				{
					// リソースを作る
					imageSize = image.Size;
					// If the file does not decode to a Bitmap, the as cast gives null.
					global::ID3D12Resource* resource = CreateTextureResource(image as Bitmap);
					textureResource = resource;
					// The texture view always goes into slot 1, replacing the one for the previous
					// image.
					textureGpuDescriptorPtr = CreateGpuDescriptorPtr(d3dDescriptorHeap, 1, resource);
				}
				GC.KeepAlive(this);
			}
			else
				GC.KeepAlive(this);
		}

		/// <summary>
		/// ディスクリプタヒープを作る
		/// </summary>
		private unsafe void CreateDescriptorHeap()
		{
			d3dDescriptorHeap = CreateDescriptorHeap(2);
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
		#endregion

	}
}
