/*
 * Keeps a small history file with the extension rtm next to each document's temporary file,
 * holding a version value followed by the document's DocumentInfo. This lets earlier temporary
 * files be listed, filtered by version and removed later. CreateItems reads every .rtm file in the
 * temporary folder into Item entries sorted newest first, redirecting missing paths to that
 * folder. DeleteTemporary(Int32) and DeleteTemporaryofVersionDifference pick entries from that
 * list and pass each one to DeleteTemporary(DocumentInfo). That method deletes the history file,
 * the temporary and original files, the side folders and the named cloud storage manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using ValleLia.Drawing;

namespace ValleLia
{
	/// <summary>
	/// テンポラリファイルの管理
	/// </summary>
	public class RecentTemporaryManager
	{
		/// <summary>
		/// テンポラリファイルを履歴ファイルに登録する
		/// </summary>
		/// <param name="documentInfo"></param>
		public static void
		Add (DocumentInfo documentInfo)
		{
			// rtmファイルを上書きする
			const String ext = "rtm";
			// The history name replaces the last three characters of the temporary file name; for
			// example, "abc.tmp" becomes "abc.rtm". A null TemporaryFileName throws here.
			// FileMode.Create overwrites an existing history file, and any IO error propagates to
			// the caller.
			String recentFilename = documentInfo.TemporaryFileName.Remove (documentInfo.TemporaryFileName.Length - 3, 3) + ext;

			FileStream stream = new FileStream (recentFilename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
			BinaryFormatter binaryFormatter = new BinaryFormatter ();
			// The version is written before the record; CreateItems reads it back as UInt32 before
			// the DocumentInfo.
			binaryFormatter.Serialize (stream, Application.Info.Version); // バージョン番号
			binaryFormatter.Serialize (stream, documentInfo); // テンポラリファイル、オリジナルファイルの情報
			stream.Flush ();
			stream.Close ();
		}

		/// <summary>
		/// テンポラリファイルを履歴ファイルから削除する
		/// </summary>
		/// <param name="documentInfo"></param>
		public static void
		Remove (DocumentInfo documentInfo)
		{
			// rtmファイルを削除する
			const String ext = "rtm";
			// This derives the same name as Add, so it removes exactly the file that Add wrote for
			// this temporary file name.
			String recentFilename = documentInfo.TemporaryFileName.Remove (documentInfo.TemporaryFileName.Length - 3, 3) + ext;
			if (File.Exists (recentFilename)) {
				File.Delete (recentFilename);
			}
		}

		/// <summary>
		/// テンポラリファイルとテンポラリファイルの履歴ファイルを削除する
		/// </summary>
		/// <param name="startIndex">削除を開始するインデックス</param>
		public static void
		DeleteTemporary (Int32 startIndex)
		{
			// CreateItems orders entries newest first, so this keeps the first startIndex entries
			// and deletes the rest. For example, with 8 entries and startIndex 5, indices 5 to 7,
			// the three oldest, are deleted. An exception from one deletion stops the loop.
			List<Item> items = CreateItems(true);
			for (Int32 i = startIndex; i < items.Count; ++i) {
				DeleteTemporary (items [i].DocumentInfo);
			}
		}

		/// <summary>
		/// テンポラリファイルとテンポラリファイルの履歴ファイルを削除する
		/// </summary>
		/// <param name="documentInfo"></param>
		public static void
		DeleteTemporary (DocumentInfo documentInfo)
		{
			// テンポラリファイルとテンポラリファイルの履歴ファイルを削除する
			if (!String.IsNullOrEmpty (documentInfo.TemporaryFileName)) {
				// テンポラリファイルの履歴ファイルを削除する
				Remove (documentInfo);

				// テンポラリファイルを削除する
				if (File.Exists (documentInfo.TemporaryFileName)) {
					File.Delete (documentInfo.TemporaryFileName);
				}
			}
			// オリジナルファイルを削除する
			const Int32 DeleteTimes = 10;
			if (!String.IsNullOrEmpty (documentInfo.OriginalFileName)) {
				Boolean isError = true;
				// Up to 10 attempts are made, with a 500 ms wait after each failed one, which
				// gives a locked file time to be released. Ten failures add up to about 5 seconds
				// of waiting.
				for (Int32 i = 0; i < DeleteTimes; ++i) {
					if (!isError) {
						break;
					}

					isError = false;

					try {
						if (File.Exists (documentInfo.OriginalFileName)) {
							File.Delete (documentInfo.OriginalFileName);
						}
					} catch (Exception) {
						System.Threading.Thread.Sleep (500);
						isError = true;
					}
				}

				// After the retries fail, one more unguarded delete lets the exception reach the
				// caller. In that case the folders and the cloud manager below are not cleaned up.
				if (isError) {
					// エラーが出たら、例外を発生させる
					File.Delete (documentInfo.OriginalFileName);
				}
			}

			// 埋め込みファイル保存先フォルダが残っている場合、削除する
			if (!String.IsNullOrEmpty (documentInfo.EmbeddedFilesFolderPath) && Directory.Exists (documentInfo.EmbeddedFilesFolderPath)) {
				// Each side folder is removed recursively with its contents, but only when its
				// path is set and the folder exists. The getters may point these paths into the
				// temporary folder.
				Directory.Delete (documentInfo.EmbeddedFilesFolderPath, true);
			}

			// 埋め込みpdfファイルの画像保存先フォルダが残っている場合、削除する
			if (!String.IsNullOrEmpty (documentInfo.PdfFilesFolderPath) && Directory.Exists (documentInfo.PdfFilesFolderPath)) {
				Directory.Delete (documentInfo.PdfFilesFolderPath, true);
			}

			// 画像情報保存フォルダが残っている場合、削除する
			if (!String.IsNullOrEmpty (documentInfo.EmbeddedImageInfoFilesFolderPath) && Directory.Exists (documentInfo.EmbeddedImageInfoFilesFolderPath)) {
				Directory.Delete (documentInfo.EmbeddedImageInfoFilesFolderPath, true);
			}

			// クラウドストレージサービス管理を取得して閉じる
			if (!String.IsNullOrEmpty (documentInfo.CloudStorageManagerName)) {
				// The manager is recreated from its stored name only so that it can be closed and
				// disposed.
				CloudStorageFileManager manager = CloudStorageFileManager.Create (documentInfo.CloudStorageManagerName);
				manager.Close ();
				((IDisposable) manager).Dispose ();
			}
		}

		/// <summary>
		/// バージョンの違うテンポラリファイルを削除する
		/// </summary>
		public static void
		DeleteTemporaryofVersionDifference ()
		{
			// Clearing the low 8 bits compares versions while ignoring their lowest byte. For
			// example, 0x01020304 and 0x010203A0 both give 0x01020300, so that entry is kept.
			// 0x01030000 differs, so its files are deleted.
			const Int32 mask = ~0xff;
			Int32 version = (Int32) Application.Info.Version & mask;
			List<Item> items = CreateItems(true);
			for (Int32 i = 0; i < items.Count; ++i) {
				if ((items [i].FileVersion & mask) != version) {
					DeleteTemporary (items [i].DocumentInfo); // エラーを出しても処理を続行する
				}
			}
		}

		/// <summary>
		/// タイトル名、テンポラリファイルとオリジナルファイル存在日時、テンポラリファイルのバージョンのリストを作成する。
		/// テンポラリファイルとオリジナルファイルの存在日時の新しい順
		/// </summary>
		/// <param name="isAll"></param>
		/// <returns></returns>
		public static List <Item>
		CreateItems ([MarshalAs (UnmanagedType.U1)] Boolean isAll)
		{
			// Each .rtm file is parsed on its own; one that cannot be opened or read is skipped
			// and left in place.
			List<Item> items = new List<Item> ();

			String [] filenames = null;
			try {
				const String pattern = "*.rtm";
				filenames = Directory.GetFiles (Application.Directories.Temporary, pattern);
			} catch (Exception) {
				return items;
			}

			foreach (String filename in filenames) {
				if (File.Exists (filename)) {
					try {
						Stream stream = File.Open (filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
						try {
							BinaryFormatter binaryFormatter = new BinaryFormatter ();
							binaryFormatter.Binder = new DocumentInfoDeserializationBinder ();
							// The binder restricts deserialization to the version value and
							// DocumentInfo types written by Add.
							UInt32 version = (UInt32) binaryFormatter.Deserialize (stream);
							DocumentInfo info = (DocumentInfo) binaryFormatter.Deserialize (stream);

							// テンポラリファイルがなく、拡張子を除いた名前が同じなら、ユーザーのテンポラリフォルダの同じ名前のテンポラリファイルとして取得する
							if (!File.Exists (info.TemporaryFileName) && Path.GetFileNameWithoutExtension (filename) == Path.GetFileNameWithoutExtension (info.TemporaryFileName)) {
								info.TemporaryFileName = Path.Combine ( Path.GetDirectoryName (filename), Path.GetFileName (info.TemporaryFileName));
							}
							// オリジナルファイルがなく、拡張子を除いた名前が同じなら、ユーザーのテンポラリフォルダの同じ名前のオリジナルファイルをオリジナルファイルとして取得する
							if (!File.Exists (info.OriginalFileName)) {
								String originalFilename = info.OriginalFileName;
								// The original file is relocated the same way, but only when its
								// base name matches the history file's.
								if (Path.GetFileNameWithoutExtension (filename) == Path.GetFileNameWithoutExtension (originalFilename)) {
									String oldOriginalFilename = info.OriginalFileName;
									info.OriginalFileName = Path.Combine (Path.GetDirectoryName (filename), Path.GetFileName (oldOriginalFilename));
								}
							}

							// データを作る
							Item item = new Item ();
							item.DocumentInfo = info;
							// Every listed entry is marked read-only.
							info.ReadOnly = true;
							// The date comes from the temporary file; if that gives nothing, it
							// comes from the original file, and it has Ticks 0 if neither is
							// found.
							DateTime date = TemporaryManager.GetLastWriteTime (info);
							item.Date = date;
							item.FileVersion = (Int32) version;

							// オプションで分ける
							Int32 currentVersion = (Int32) Application.Info.Version & ~0xff;
							Int32 itemVersion = (Int32) version & ~0xff;
							// isAll keeps every entry; otherwise only entries whose version
							// matches the current one above the low 8 bits are kept.
							if (isAll) {
								items.Add (item);
							} else if (itemVersion == currentVersion) {
								items.Add (item);
							}
						} finally {
							stream.Close ();
						}
					} catch (Exception) {
					}
				}
			}

			// 日付の新しい順に並べかえる (CompareTo メソッド参照)
			items.Sort ();

			return items;
		}

		/// <summary>
		///  テンポラリファイルの履歴情報クラス
		/// </summary>
		public class Item : IComparable
		{
			/// <summary>
			/// テンポラリファイルとオリジナルファイルの情報
			/// </summary>
			public DocumentInfo DocumentInfo;
			/// <summary>
			/// テンポラリファイルとオリジナルファイルの存在日時
			/// </summary>
			public DateTime Date;
			/// <summary>
			/// テンポラリファイルのバージョン
			/// </summary>
			public Int32 FileVersion;

			/// <summary>
			/// テンポラリファイルとオリジナルファイルの存在日時の前後を比較する
			/// </summary>
			/// <param name="obj"></param>
			/// <returns></returns>
			public virtual Int32
			CompareTo (Object obj)
			{
				// 日付の新しい順を返す
				Item item = obj as Item;
				if (item != null) {
					// The arguments are reversed so later dates sort first: if this Date is later
					// than item.Date, the result is negative and this entry comes before it in
					// items.Sort.
					return item.Date.CompareTo (Date);
				}

				// Anything that is not an Item compares as equal.
				return 0;
			}
		}

	}
}
