using System;
namespace ValleLia.Tools
{
	/// <summary>
	/// BIMCLOUDエントリー
	/// </summary>
	public abstract class BimCloudEntry
	{
		#region メンバー
		private string id;
		private string name;
		private string path;
		private string parentID;
		private string blobServerID;
		private DateTime modifiedDate;
		private long size;
		#endregion メンバー
		//--------------------------------------------------------
		#region コンストラクタ/デストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="id"> 識別子 </param>
		/// <param name="name"> 名称 </param>
		/// <param name="path"> パス </param>
		/// <param name="parentID"> 親エントリー識別子 </param>
		/// <param name="blobServerID"> BLOBサーバー識別子 </param>
		/// <param name="modifiedDate"> 更新日時 </param>
		/// <param name="size"> サイズ </param>
		/// <returns> なし </returns>
		protected BimCloudEntry(string id, string name, string path, string parentID, string blobServerID,
		DateTime modifiedDate, long size) {
			// All values are fixed at construction and exposed read-only, so an entry never
			// changes after it is built.
			this.id = id;
			this.name = name;
			this.path = path;
			this.parentID = parentID;
			this.blobServerID = blobServerID;
			this.modifiedDate = modifiedDate;
			this.size = size;
		}
		#endregion コンストラクタ/デストラクタ
		//--------------------------------------------------------
		#region プロパティ
		/// <summary>
		/// ID
		/// </summary>
		public string ID {
			get { return id; }
		}
		/// <summary>
		/// 名前
		/// </summary>
		public string Name {
			get { return name; }
		}
		/// <summary>
		/// パス
		/// </summary>
		public string Path {
			get { return path; }
		}
		/// <summary>
		/// 親ID
		/// </summary>
		public string ParentID {
			get { return parentID; }
		}
		/// <summary>
		/// BlobServer識別子
		/// </summary>
		public string BlobServerID {
			get { return blobServerID; }
		}
		/// <summary>
		/// 更新日時
		/// </summary>
		public DateTime ModifiedDate {
			get { return modifiedDate; }
		}
		/// <summary>
		/// サイズ
		/// </summary>
		public long Size {
			get { return size; }
		}
		#endregion プロパティ
	}
}
