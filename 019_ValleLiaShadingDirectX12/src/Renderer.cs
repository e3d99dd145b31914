using System;
using System.Windows.Forms;
#pragma warning disable 162

namespace ValleLia.Shading.DirectX12
{
	/// <summary>
	/// レンダラー
	/// </summary>
	public partial class Renderer
	{
		#region メンバー

		/// <summary>
		/// D3Dデバイス
		/// </summary>
		private unsafe global::ID3D12Device* d3dDevice;
		/// <summary>
		/// レンダーターゲット
		/// </summary>
		private RenderTarget renderTarget;
		/// <summary>
		/// コマンドキュー
		/// </summary>
		private CommandQueue commandQueue;
		/// <summary>
		/// アルファ合成レンダリングの時にtrue
		/// </summary>
		private bool alphaRender;
		/// <summary>
		/// コマンドアロケーター
		/// </summary>
		private unsafe global::ID3D12CommandAllocator* d3dCommandAllocator;
		/// <summary>
		/// コマンドリスト
		/// </summary>
		private unsafe global::ID3D12GraphicsCommandList5* d3dGraphicsCommandList;

		#endregion

		#region インスタンス

		/// <summary>
		/// 構築
		/// </summary>
		/// <param name="d3dDevice"></param>
		public unsafe Renderer(global::ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue, bool alphaRender)
		{
			this.d3dDevice = d3dDevice;
			this.renderTarget = renderTarget;
			this.commandQueue = commandQueue;
			this.alphaRender = alphaRender;
		}

		/// <summary>
		/// レンダーターゲット
		/// </summary>
		public RenderTarget RenderTarget { get { return renderTarget; } }

		/// <summary>
		/// アルファ合成レンダリング
		/// </summary>
		public bool AlphaRender { get { return alphaRender; } }

		#region Execute

		/// <summary>
		/// リストを実行する
		/// </summary>
		public virtual unsafe void Execute()
		{
			// This submits the renderer's own list on the shared queue; the caller must have
			// closed it first.
			commandQueue.Execute(d3dGraphicsCommandList);
			// KeepAlive keeps this object, and so its native list, alive until the submit call
			// returns.
			GC.KeepAlive(this);
		}
		#endregion

		/// <summary>
		/// ビューポートを設定する
		/// </summary>
		protected void SetViewport()
		{
			// The viewport covers the full depth range 0 to 1.
			SetViewport(0.0f, 1.0f);
		}
		#endregion
	}
}
