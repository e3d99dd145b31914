/*
 * Holds the serializable record kept for each open document: its names, its read-only and error
 * flags, its original-file and cloud-storage details, and four stored paths for its temporary file
 * and side folders. The four path properties return the stored value when its parent folder
 * exists. Otherwise they rebuild the same file or folder name under
 * Application.Directories.Temporary, so records read back after that folder is gone still resolve
 * there. EqualsInfo compares the raw stored values member by member.
 * DocumentInfoDeserializationBinder limits which types a BinaryFormatter may create when such
 * records are read back.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace ValleLia
{
	/// <summary>
	/// ドキュメント情報
	/// </summary>
	[Serializable]
	public class DocumentInfo
	{
		/// <summary>
		/// ドキュメント名
		/// </summary>
		public
		String Name;
		/// <summary>
		/// タイトル
		/// </summary>
		public
		String Title;
		/// <summary>
		/// ファイル名
		/// </summary>
		public
		String FileName;
		/// <summary>
		/// インポートファイル名
		/// </summary>
		public
		String ImportFileName;
		/// <summary>
		/// 読み込みファイル名
		/// </summary>
		public
		String LoadFileName;
		/// <summary>
		/// 読み込み専用かどうか
		/// </summary>
		public
		Boolean ReadOnly;
		/// <summary>
		/// オリジナルファイルの最終保存時にテンポラリファイルの保存に失敗
		/// </summary>
		public
		Boolean TemporaryError;
		/// <summary>
		/// オリジナルファイル
		/// </summary>
		public
		String OriginalFileName;
		/// <summary>
		/// クラウドストレージサービス管理の識別名
		/// </summary>
		public
		String CloudStorageManagerName;
		/// <summary>
		/// クラウドストレージサービス名
		/// </summary>
		public
		String CloudStorageService;
		/// <summary>
		/// クラウドストレージサービス上のパス
		/// </summary>
		public
		String CloudStoragePath;
		/// <summary>
		/// クラウドストレージサービスにあるオリジナルファイルのハッシュ値
		/// </summary>
		public
		String CloudStorageHash;
		/// <summary>
		/// テンポラリファイル
		/// </summary>
		public
		String TemporaryFileName
		{
			get {
				// A null stored path stays null rather than being redirected, so callers can still
				// tell that no temporary file is set.
				if (temporaryFileName == null) {
					return null;
				}

				// テンポラリファイルが無ければユーザーのテンポラリフォルダを基準にした同じ名前のファイルを返す
				if (Directory.Exists (Path.GetDirectoryName (temporaryFileName))) {
					return temporaryFileName;
				} else {
					String filename = temporaryFileName;
					// Only the last path segment is kept and appended directly to the temporary
					// folder string. For a stored "old\abc.tmp" whose "old" folder is gone, the
					// result is the temporary folder followed by "abc.tmp". The stored field
					// itself is not changed.
					return Application.Directories.Temporary + Path.GetFileName (filename);
				}
			}
			set {
				temporaryFileName = value;
			}
		}
		/// <summary>
		/// 埋め込みファイル保存先フォルダ
		/// </summary>
		public
		String EmbeddedFilesFolderPath
		{
			get {
				if (embeddedFilesFolderPath == null) {
					return null;
				}

				// 埋め込みファイル保存先フォルダが無ければユーザーのテンポラリフォルダを基準にした同じ名前のフォルダを返す
				if (Directory.Exists (Path.GetDirectoryName (embeddedFilesFolderPath))) {
					return embeddedFilesFolderPath;
				} else {
					String folderPath = embeddedFilesFolderPath;
					// This uses the same fallback as TemporaryFileName; for a folder path,
					// Path.GetFileName yields the last folder name, which is placed under the
					// temporary folder.
					return Application.Directories.Temporary + Path.GetFileName (folderPath);
				}
			}
			set {
				embeddedFilesFolderPath = value;
			}
		}
		/// <summary>
		/// 埋め込みpdfファイルからの画像ファイルの保存フォルダ
		/// </summary>
		public
		String PdfFilesFolderPath
		{
			get {
				if (pdfFilesFolderPath == null) {
					return null;
				}

				// 画像フォルダが無ければユーザーのテンポラリフォルダを基準にした同じ名前のフォルダを返す
				if (Directory.Exists (Path.GetDirectoryName (pdfFilesFolderPath))) {
					return pdfFilesFolderPath;
				} else {
					String folderPath = pdfFilesFolderPath;
					// The redirected folder is only computed here and is never written back to
					// pdfFilesFolderPath.
					return Application.Directories.Temporary + Path.GetFileName (folderPath);
				}
			}
			set {
				pdfFilesFolderPath = value;
			}
		}
		/// <summary>
		/// 画像情報保存フォルダ
		/// </summary>
		public
		String EmbeddedImageInfoFilesFolderPath
		{
			get {
				if (embeddedImageInfoFilesFolderPath == null) {
					return null;
				}

				// 画像情報保存フォルダが無ければユーザーのテンポラリフォルダを基準にした同じ名前のフォルダを返す
				if (Directory.Exists (Path.GetDirectoryName (embeddedImageInfoFilesFolderPath))) {
					return embeddedImageInfoFilesFolderPath;
				} else {
					String folderPath = embeddedImageInfoFilesFolderPath;
					return Application.Directories.Temporary + Path.GetFileName (folderPath);
				}
			}
			set {
				embeddedImageInfoFilesFolderPath = value;
			}
		}

		/// <summary>
		/// Returns true only when every compared member matches by string value or flag. The four
		/// path members are compared through their backing fields, so the temporary-folder fallback
		/// in the getters never affects the result. Of the cloud-storage members only
		/// CloudStorageManagerName is compared; CloudStorageService, CloudStoragePath and
		/// CloudStorageHash are not. A null info throws NullReferenceException at the first
		/// comparison.
		/// </summary>
		[return: MarshalAs (UnmanagedType.U1)]
		public Boolean
		EqualsInfo (DocumentInfo info)
		{
			// ドキュメント情報の名前をチェックする
			if (Name != info.Name) {
				return false;
			}

			// ドキュメント情報のタイトルをチェックする
			if (Title != info.Title) {
				return false;
			}

			// ドキュメント情報のファイル名をチェックする
			if (FileName != info.FileName) {
				return false;
			}

			// ドキュメント情報のインポートファイル名をチェックする
			if (ImportFileName != info.ImportFileName) {
				return false;
			}

			// ドキュメント情報の読み込みファイル名をチェックする
			if (LoadFileName != info.LoadFileName) {
				return false;
			}

			// ドキュメント情報の読込専用の有無をチェックする
			if (ReadOnly != info.ReadOnly) {
				return false;
			}

			// ドキュメント情報の仮登録エラーの有無をチェックする
			if (TemporaryError != info.TemporaryError) {
				return false;
			}

			// ドキュメント情報のテンポラリファイル名をチェックする
			if (temporaryFileName != info.temporaryFileName) {
				return false;
			}

			// ドキュメント情報のオリジナルファイル名をチェックする
			if (OriginalFileName != info.OriginalFileName) {
				return false;
			}

			// ドキュメント情報の埋め込みファイル保存先フォルダをチェックする
			if (embeddedFilesFolderPath != info.embeddedFilesFolderPath) {
				return false;
			}

			// ドキュメント情報の埋め込みpdfファイルからの画像ファイル保存先フォルダをチェックする
			if (pdfFilesFolderPath != info.pdfFilesFolderPath) {
				return false;
			}

			// ドキュメント情報の画像情報保存先フォルダをチェックする
			if (embeddedImageInfoFilesFolderPath != info.embeddedImageInfoFilesFolderPath) {
				return false;
			}

			// ドキュメント情報のクラウドストレージサービス管理の識別名をチェックする
			if (CloudStorageManagerName != info.CloudStorageManagerName) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// These backing fields hold each path exactly as it was set or deserialized.
		/// BinaryFormatter serializes these fields, not the redirected values the properties
		/// return.
		/// </summary>
		protected
		String temporaryFileName;
		protected
		String embeddedFilesFolderPath;
		protected
		String pdfFilesFolderPath;
		protected
		String embeddedImageInfoFilesFolderPath;

	}

	/// <summary>
	/// ドキュメント情報逆シリアライズクラス
	/// </summary>
	public class DocumentInfoDeserializationBinder : SerializationBinder
	{
		/// <summary>
		/// Maps a serialized type name to a type only for DocumentInfo, Int32 and UInt32, which are
		/// the record, the leading count and the version value written in the record files. The
		/// assembly name is ignored. Any other name throws SerializationException, which aborts
		/// deserializing that stream.
		/// </summary>
		public override Type
		BindToType (String assemblyName, String typeName)
		{
			if (typeName == "ValleLia.DocumentInfo") {
				return typeof (DocumentInfo);
			}
			if (typeName == "System.Int32") {
				return typeof (Int32);
			}
			if (typeName == "System.UInt32") {
				return typeof (UInt32);
			}
			throw new SerializationException ("許可されていない型です: " + typeName);
		}
	}
}
