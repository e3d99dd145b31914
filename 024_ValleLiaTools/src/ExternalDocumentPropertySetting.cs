/*
 * Holds where an external document lives, as a file name, cloud storage service and path type,
 * together with the load status of that reference. Read and Write persist it under a caller key
 * through dictionary reader and writer objects. They convert between relative and absolute paths
 * against the reader's or writer's base path, so after a successful conversion Filename holds the
 * absolute path in memory.
 */
using System;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// Information about the external document reference. 
	/// </summary>
	[Serializable()]
	public class ExternalDocumentPropertySetting
	{
		#region Enumeration

		// パスタイプ列挙
		public enum PathTypes
		{
			Absolute,	// 絶対パス
			Relative,	// 相対パス
		};

		// ステータス列挙
		public enum Status
		{
			/// <summary>
			/// Invalid means no reference is set; Initialize puts every new instance into this
			/// state.
			/// </summary>
			Invalid,	// 未設定
			None,		// 未読込
			Loaded,		// 読込済
			Error,		// 読込エラー
			// 呼び出し側が使う項目
			Finished = 4,
			Requested = 5,
			Update = 6,
		};

		#endregion

		#region Constructor

		// constructor
		public ExternalDocumentPropertySetting()
		{
			Initialize();
		}

		#endregion

		#region Properties

		// Is cloud storage file
		public bool IsCloudStorageFile
		{
			get
			{
				bool ret = !String.IsNullOrEmpty(this.CloudStorageService);
				GC.KeepAlive(this);
				return ret;
			}
		}

		// Is dropbox file
		public bool IsDropboxFile
		{
			get
			{
				// The service name must equal Dropbox exactly, including case.
				bool ret = !String.IsNullOrEmpty(this.CloudStorageService) && this.CloudStorageService == "Dropbox";
				GC.KeepAlive(this);
				return ret;
			}
		}

		// Exists Status
		public bool Exists
		{
			get {
				return status == Status.Invalid ? false : true;	//  ステータスが未設定以外の時
			}
		}

		/// <summary>
		/// 参照ステータスの取得/設定
		/// 設定値：Loaded / Error / None
		/// </summary>
		public Status ReferenceStatus
		{
			get
			{
				return status;
			}
			set
			{
				// Invalid is ignored here; only Initialize, Copy and Read can set the status back
				// to Invalid.
				if (Status.Invalid != value) {
					status = value;
				}
			}
		}

		#endregion

		#region Method

		// 初期化
		public void Initialize()
		{
			this.Filename = "";
			this.CloudStorageService = "";
			this.PathType = PathTypes.Absolute;
			this.status = Status.Invalid;
		}

		// クローン
		public ExternalDocumentPropertySetting Clone()
		{
			ExternalDocumentPropertySetting refer = new ExternalDocumentPropertySetting();
			refer.Copy(this);
			return refer;
		}

		// コピー
		public void Copy(ExternalDocumentPropertySetting source)
		{
			this.Filename = source.Filename;
			this.CloudStorageService = source.CloudStorageService;
			this.PathType = source.PathType;
			this.status = source.status;
		}

		// 等価比較
		public bool IsEqual(ExternalDocumentPropertySetting other)
		{
			if (other == null) {
				return false;
			}
			// Strings are compared with ordinal, case-sensitive equality, so names differing only
			// in case are unequal.
			if (this.Filename != other.Filename) {
				GC.KeepAlive(this);
				return false;
			}
			if (this.CloudStorageService != other.CloudStorageService) {
				GC.KeepAlive(this);
				return false;
			}
			if (this.PathType != other.PathType) {
				return false;
			}
			if (this.status != other.status) {
				return false;
			}
			return true;
		}

		// 読み込み
		public void Read(DictionaryReader reader, string key)
		{
			// Defaults are assigned first, so PathType and status stay Absolute and Invalid unless
			// the reader assigns them.
			this.PathType = PathTypes.Absolute;
			reader.ReadEnum(key + "pathType", ref this.PathType);

			string filename = "";
			reader.ReadString(key + "filename", ref filename);
			reader.ReadString(key + "CloudStorageService", ref this.CloudStorageService);
			// A relative name is resolved against the reader's base path. On success the reader's
			// cloud service replaces the stored one; if resolving returns null, the relative name
			// is kept.
			if (this.PathType == PathTypes.Relative) {
				string path = StringConvert.MakeAbsolutePath(reader.BasePath, filename);
				if (path != null) {
					filename = path;
					this.CloudStorageService = reader.CloudStorageService;
				}
			}
			this.Filename = filename;

			this.status = Status.Invalid;
			reader.ReadEnum(key + "status", ref this.status);

			GC.KeepAlive(this);
		}

		// 書き込み
		public void Write(DictionaryWriter writer, string key)
		{
			String filename = this.Filename;
			PathTypes pathType = PathTypes.Absolute;
			// A relative name is written only when both sides use the same cloud service (both
			// empty, or equal ignoring case) and MakeRelativePath succeeds. Otherwise the absolute
			// name is written with PathType Absolute.
			if (this.PathType == PathTypes.Relative) {
				if (((String.IsNullOrEmpty(this.CloudStorageService) && String.IsNullOrEmpty(writer.CloudStorageService))
				     || String.Equals(this.CloudStorageService, writer.CloudStorageService, StringComparison.OrdinalIgnoreCase))) {
					string path = StringConvert.MakeRelativePath(writer.BasePath, filename);
					if (path != null) {
						filename = path;
						pathType = PathTypes.Relative;
					}
				}
			}
			writer.WriteString(key + "filename", filename);
			String cloudStorageService = this.CloudStorageService;
			writer.WriteString(key + "CloudStorageService", cloudStorageService);
			writer.WriteEnum(key + "pathType", pathType);
			Status wStatus = this.status;
			writer.WriteEnum(key + "status", wStatus);
			GC.KeepAlive(this);
		}

		#endregion

		#region Member

		// ファイル名
		public string Filename;

		// クラウドストレージサービス
		public string CloudStorageService;

		// パスタイプ
		public ExternalDocumentPropertySetting.PathTypes PathType;

		// ステータス
		private Status status;

		#endregion
	}
}
