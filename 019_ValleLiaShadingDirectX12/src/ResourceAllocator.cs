using System.Collections.Generic;

namespace ValleLia.Shading.DirectX12
{
	/// <summary>
	/// リソースアロケータ
	/// </summary>
	public partial class ResourceAllocator
	{
		#region メンバー

		/// <summary>
		/// D3Dデバイス
		/// </summary>
		private unsafe global::ID3D12Device* d3dDevice;
		/// <summary>
		/// リソースリスト
		/// </summary>
		protected struct ResourceItem
		{
			public unsafe global::ID3D12Resource* Resource;
		}
		/// <summary>
		/// リソースアイテムのリスト
		/// </summary>
		private List<ResourceItem> resourceItems;
		/// <summary>
		/// ディスクリプタヒープリスト
		/// </summary>
		protected struct DescriptorHeapItem
		{
			public unsafe global::ID3D12DescriptorHeap* DescriptorHeap;
		}
		/// <summary>
		/// ディスクリプタヒープアイテムのリスト
		/// </summary>
		private List<DescriptorHeapItem> descriptorHeapItems;
		/// <summary>
		/// リソースインデックス
		/// </summary>
		private int resourceIndex;
		/// <summary>
		/// リソースオフセット
		/// </summary>
		private ulong resourceOffset;
		/// <summary>
		/// リソースバッファ
		/// </summary>
		private unsafe byte* resourceBuffer;
		/// <summary>
		/// リソースバッファサイズ
		/// </summary>
		private const ulong ResourceBufferSize = 0xA00000;
		/// <summary>
		/// ディスクリプタヒープインデックス
		/// </summary>
		private int descriptorIndex;
		/// <summary>
		/// ディスクリプタヒープカウント
		/// </summary>
		private int descriptorCount;
		/// <summary>
		/// ディスクリプタヒープインクリメントサイズ
		/// </summary>
		private int descriptorIncrementSize;
		/// <summary>
		/// ディスクリプタヒープ
		/// </summary>
		private unsafe global::ID3D12DescriptorHeap* descriptorHeap;
		/// <summary>
		/// ディスクリプタ
		/// </summary>
		const uint NumDescriptors = 0x1000;
		#endregion

		#region Property

		/// <summary>
		/// ディスクリプタヒープ
		/// </summary>
		public unsafe global::ID3D12DescriptorHeap* DescriptorHeap { get { return descriptorHeap; } }
		#endregion

		#region インスタンス

		/// <summary>
		/// 構築
		/// </summary>
		/// <param name="d3dDevice"></param>
		public unsafe ResourceAllocator(global::ID3D12Device* d3dDevice)
		{
			this.d3dDevice = d3dDevice;
			// リソースリスト
			resourceItems = new List<ResourceItem>();
			// ヒープリスト
			descriptorHeapItems = new List<DescriptorHeapItem>();
		}
		/// <summary>
		/// リセット
		/// </summary>
		public void Reset()
		{
			// リソースバッファのリセット
			ResetResource();
			// ディスクリプタバッファのリセット
			ResetDescriptorHeap();
		}

		/// <summary>
		/// クローズ
		/// </summary>
		public void Close()
		{
			// Close ends the current resource buffer and descriptor heap; the next Reset starts
			// again from the first.
			CloseResource();
			CloseDescriptorHeap();
		}
		/// <summary>
		/// リソースバッファのリセット
		/// </summary>
		private unsafe void ResetResource()
		{
			// リソースバッファが生成されている時
			if (resourceBuffer != null)
				// クローズする
				CloseResource();
			// リソースインデックス
			resourceIndex = 0;
			// リソースオフセット
			resourceOffset = 0;

		}

		/// <summary>
		/// ディスクリプタヒープのリセット
		/// </summary>
		private unsafe void ResetDescriptorHeap()
		{
			// ディスクリプタリストが存在する時
			if (descriptorHeap != null)
				// クローズする
				CloseDescriptorHeap();
			// ディスクリプタインデックス
			descriptorIndex = 0;
			// ディスクリプタカウント
			descriptorCount = 0;
		}

		/// <summary>
		/// ディスクリプタヒープをクローズする
		/// </summary>
		private unsafe void CloseDescriptorHeap()
		{
			// ディスクリプタインデックス
			int index = descriptorIndex;
			// ディスクリプタインデックスがディスクリプタリストの範囲内のとき
			if (index < descriptorHeapItems.Count && descriptorHeap != null)
			{
				// ディスクリプタインデックスをインクリメントする
				descriptorIndex = index + 1;
				// ディスクリプタカウントをクリアする
				descriptorCount = 0;
				// ディスクリプタをクリアする
				descriptorHeap = null;
			}
		}

		#endregion
	}
}
