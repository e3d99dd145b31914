using System;
namespace ValleLia.Tools
{
	/// <summary>
	/// BIMCLOUDディレクトリーエントリー
	/// </summary>
	public sealed class BimCloudDirectoryEntry : BimCloudEntry
	{
		#region コンストラクタ/デストラクタ
		/// <summary>
		/// 内部用コンストラクタ
		/// </summary>
		/// <param name="id"> 識別子 </param>
		/// <param name="name"> 名称 </param>
		/// <param name="path"> パス </param>
		/// <param name="parentID"> 親エントリー識別子 </param>
		/// <param name="blobServerID"> BLOBサーバー識別子 </param>
		/// <param name="modifiedDate"> 更新日時 </param>
		/// <param name="size"> サイズ </param>
		/// <returns> なし </returns>
		internal BimCloudDirectoryEntry(string id, string name, string path, string parentID,
			string blobServerID, DateTime modifiedDate, long size) : base(id, name, path, parentID,
			blobServerID, modifiedDate, size) {
		}
		#endregion コンストラクタ/デストラクタ
	}
}
