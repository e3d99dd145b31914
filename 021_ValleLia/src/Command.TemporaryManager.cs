/*
 * Tracks the documents that have temporary files by keeping a list of DocumentInfo records and
 * mirroring it into one .tmpmg file in Application.Directories.Temporary that this instance holds
 * open. Start creates that file under a time-stamped unique name, Flush rewrites it as an Int32
 * count followed by each record, and End closes and deletes it. Files left behind can be read back
 * by the static GetRestoreDocumentInfos, or by RestoreStart. RestoreStart merges them without
 * duplicates into a new Restore-prefixed file, which RestoreEnd rewrites and keeps, or deletes
 * when the list is empty. The filename and fileStream fields are the shared state, and a null
 * stream means management is off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;

namespace ValleLia
{
	/// <summary>
	/// テンポラリーファイルの管理
	/// </summary>
	public class TemporaryManager
	{
		/// <summary>
		/// テンポラリファイルの情報リスト
		/// </summary>
		public List <DocumentInfo> Items
		{
			get {
				return items;
			}
		}

		/// <summary>
		/// テンポラリファイル管理中
		/// </summary>
		public bool Enabled
		{
			[return: MarshalAs (UnmanagedType.U1)]
			get {
				// This becomes true after a successful Start or RestoreStart, and false again when
				// Flush fails.
				return fileStream != null;
			}
		}

		public
		TemporaryManager ()
		{
			items = new List <DocumentInfo> ();
		}

		/// <summary>
		/// テンポラリファイル管理を始める
		/// </summary>
		/// <returns> 開始した場合は true </returns>
		[return: MarshalAs (UnmanagedType.U1)]
		public bool
		Start ()
		{
			try {
				// The folder is created first because the manager file below is placed in it. Any
				// failure here disables management and is reported to the user.
				if (!Directory.Exists (Application.Directories.Temporary)) {
					Directory.CreateDirectory (Application.Directories.Temporary);
				}
			} catch (Exception exception) {
				String message = "仮登録管理でエラーが発生しました。\n";
				message += "仮登録は行われません。\n";
				message += "（";
				message += exception.Message;
				message += "）";
				Application.MessageBox.ShowError (message, "仮登録");
				fileStream = null;
				filename = null;
				return false;
			}

			DateTime datetime = DateTime.Now;
			filename = null;
			fileStream = null;
			// The name is the current time to the second plus a two-digit attempt index; for
			// example, index 3 gives a name ending in "03.tmpmg". FileMode.CreateNew fails if the
			// name already exists, so an instance started in the same second moves on to the next
			// index. After 100 failed attempts fileStream stays null.
			for (int i = 0; fileStream == null && i < 100; ++i) {
				filename = Application.Directories.Temporary;
				filename += String.Format ("{0:d4}{1:d2}{2:d2}{3:d2}{4:d2}{5:d2}{6:d2}.tmpmg",
						datetime.Year, datetime.Month, datetime.Day, datetime.Hour, datetime.Minute, datetime.Second, i);
				try {
					fileStream = new FileStream (filename, System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite);
				} catch (Exception) {
					fileStream = null;
					filename = null;
				}
			}
			if (fileStream == null) {
				String message = "仮登録管理ファイルが作成できませんでした。\n";
				message += "仮登録は行われません。\n";
				Application.MessageBox.ShowError (message, "仮登録");
				return false;
			}
			return true;
		}

		/// <summary>
		/// テンポラリファイル管理を終える
		/// </summary>
		public void
		End ()
		{
			// Without an open stream there is nothing to close. Errors while closing or deleting
			// are ignored.
			if (fileStream == null) {
				return;
			}
			try {
				fileStream.Close ();
				File.Delete (filename);
			} catch (Exception) {
			}
		}

		/// <summary>
		/// テンポラリファイルの情報をファイルに書き出す
		/// </summary>
		/// <returns> 成功したら true </returns>
		[return: MarshalAs (UnmanagedType.U1)]
		public bool
		Flush ()
		{
			if (fileStream == null) {
				return true;
			}
			BinaryFormatter binaryFormatter;
			try {
				// Rewinding and truncating makes each Flush write the whole list from scratch, so
				// a shorter list leaves no stale records after the new ones.
				fileStream.Seek (0, SeekOrigin.Begin);
				fileStream.SetLength (0);
				binaryFormatter = new BinaryFormatter ();
				// The count is written first so that readers know how many DocumentInfo records to
				// deserialize.
				binaryFormatter.Serialize (fileStream, items.Count);
				foreach (DocumentInfo documentInfo in items) {
					binaryFormatter.Serialize (fileStream, documentInfo);
				}
				fileStream.Flush ();
			} catch (Exception exception) {
				// On failure the manager file is closed and deleted and both fields are cleared.
				// Enabled then becomes false, and later Flush calls return true without writing.
				fileStream.Close ();
				File.Delete (filename);
				fileStream = null;
				filename = null;
				String message = "仮登録管理の更新でエラーが発生しました。\n";
				message += "アプリケーションを再起動してください。\n";
				message += "（";
				message += exception.Message;
				message += "）";
				Application.MessageBox.ShowError (message, "仮登録");
				return false;
			}
			return true;
		}

		/// <summary>
		/// 復帰情報リストを取得する
		/// </summary>
		/// <returns> 復帰情報リスト </returns>
		public static List <DocumentInfo>
		GetRestoreDocumentInfos ()
		{
			// Reads every .tmpmg file in the temporary folder, appends its records to one list and
			// deletes each file that was fully read. It uses none of the instance fields.
			List <DocumentInfo> infos = new List <DocumentInfo> ();

			String[] filenames = null;
			try {
				String pattern = "*.tmpmg";
				filenames = Directory.GetFiles (Application.Directories.Temporary, pattern);
			} catch (Exception) {
				return infos;
			}
			foreach (String filename in filenames) {
				if (File.Exists (filename)) {
					try {
						// ReadWrite access is requested. A manager file still held by a FileStream
						// opened with default sharing cannot be opened this way, so the call
						// throws and that file is skipped.
						Stream fileStream = File.Open (filename, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite);
						BinaryFormatter binaryFormatter = new BinaryFormatter ();
						binaryFormatter.Binder = new DocumentInfoDeserializationBinder ();
						fileStream.Seek (0, SeekOrigin.Begin);
						// An empty file, such as one created by Start and never flushed, makes
						// this throw, so it is kept. Records already added from a partly readable
						// file stay in the result, but that file is not deleted.
						int infoCount = (int) binaryFormatter.Deserialize (fileStream);
						for (int i = 0; i < infoCount; ++i) {
							DocumentInfo info = (DocumentInfo) binaryFormatter.Deserialize (fileStream);
							infos.Add (info);
						}
						fileStream.Close ();
						File.Delete (filename);
					} catch (Exception) {
					}
				}
			}
			return infos;
		}

		/// <summary>
		/// 復帰情報リストの取得を開始して、テンポラリファイル管理を始める
		/// テンポラリファイル管理ファイルは、復帰情報リストの情報が統合される
		/// </summary>
		/// <returns> 開始した場合は true </returns>
		[return: MarshalAs (UnmanagedType.U1)]
		public bool
		RestoreStart ()
		{
			// The existing files are listed before the restore file is created, so the file
			// created below is never merged into itself.
			String[] filenames = null;
			try {
				String pattern = "*.tmpmg";
				filenames = Directory.GetFiles (Application.Directories.Temporary, pattern);
			} catch (Exception) {
				return false;
			}

			DateTime datetime = DateTime.Now;
			filename = null;
			fileStream = null;
			for (int i = 0; fileStream == null && i < 100; ++i) {
				filename = Application.Directories.Temporary;
				// This uses the same unique naming as Start with a "Restore" prefix. The name
				// still matches "*.tmpmg", so a kept restore file is found again by the next
				// restore.
				filename += String.Format ("Restore{0:d4}{1:d2}{2:d2}{3:d2}{4:d2}{5:d2}{6:d2}.tmpmg",
						datetime.Year, datetime.Month, datetime.Day, datetime.Hour, datetime.Minute, datetime.Second, i);
				try {
					fileStream = new FileStream (filename, System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite);
				} catch (Exception) {
					fileStream = null;
					filename = null;
				}
			}
			if (fileStream == null) {
				return false;
			}

			// Inside this loop, filename and fileStream are locals that hide the fields, so the
			// restore file opened above is untouched. After the loop the names refer to the fields
			// again.
			foreach (String filename in filenames) {
				if (File.Exists (filename)) {
					try {
						Stream fileStream = File.Open (filename, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite);
						// Zero-length files are not parsed but are still deleted below, unlike in
						// GetRestoreDocumentInfos.
						if (fileStream.Length > 0) {
							BinaryFormatter binaryFormatter = new BinaryFormatter ();
							binaryFormatter.Binder = new DocumentInfoDeserializationBinder ();
							fileStream.Seek (0, SeekOrigin.Begin);
							int infoCount = (int) binaryFormatter.Deserialize (fileStream);
							for (int i = 0; i < infoCount; ++i) {
								DocumentInfo info = (DocumentInfo) binaryFormatter.Deserialize (fileStream);
								// AddInfo drops records that name neither file and records that
								// duplicate one already in items.
								AddInfo (info);
							}
						}
						fileStream.Close ();
						File.Delete (filename);
					} catch (Exception) {
					}
				}
			}

			// When records were merged, the restore file is rewritten in the Flush format and left
			// open, and true is returned. When none were merged, it is closed and deleted and
			// false is returned. A write failure also deletes the file and returns false.
			if (items.Count > 0) {
				try {
					fileStream.Seek (0, SeekOrigin.Begin);
					fileStream.SetLength (0);
					BinaryFormatter binaryFormatter = new BinaryFormatter ();
					binaryFormatter.Serialize (fileStream, items.Count);
					foreach (DocumentInfo documentInfo in items) {
						binaryFormatter.Serialize (fileStream, documentInfo);
					}
					fileStream.Flush ();
				} catch (Exception) {
					try {
						fileStream.Close ();
						File.Delete (filename);
					} catch (Exception) {
					}
					return false;
				}

				return true;
			} else {
				try {
					fileStream.Close ();
					File.Delete (filename);
				} catch (Exception) {
				}
				return false;
			}
		}

		/// <summary>
		/// 復帰情報リストの取得を終えて、テンポラリファイル管理を終える
		/// </summary>
		public void
		RestoreEnd ()
		{
			if (fileStream != null) {
				// The list is written one last time and the restore file is closed but kept, so
				// its records are offered again on the next restore. An empty list deletes the
				// file instead.
				if (items.Count > 0) {
					try {
						fileStream.Seek (0, SeekOrigin.Begin);
						fileStream.SetLength (0);
						BinaryFormatter binaryFormatter = new BinaryFormatter ();
						binaryFormatter.Serialize (fileStream, items.Count);
						foreach (DocumentInfo documentInfo in items) {
							binaryFormatter.Serialize (fileStream, documentInfo);
						}
						fileStream.Flush ();
						fileStream.Close ();
					} catch (Exception) {
						try {
							fileStream.Close ();
							File.Delete (filename);
						} catch (Exception) {
						}
					}
				} else {
					try {
						fileStream.Close ();
						File.Delete (filename);
					} catch (Exception) {
					}
				}
			}
		}

		/// <summary>
		/// テンポラリファイル、オリジナルファイルの最終更新日時を取得する。
		/// テンポラリファイルが無いときはオリジナルファイルを適用する。
		/// オリジナルファイルが無いときは最終更新日時は new DateTime (0) になる。
		/// </summary>
		/// <returns> テンポラリファイルの最終更新日時 </returns>
		public static DateTime
		GetLastWriteTime (DocumentInfo info)
		{
			// new DateTime(0) has Ticks 0 and serves as the not-found marker tested below.
			DateTime lastWriteTime = new DateTime (0);
			// TemporaryFileName is read through the property, so a path whose folder is gone is
			// looked up under the temporary folder.
			if (!String.IsNullOrEmpty (info.TemporaryFileName)) {
				try {
					if (File.Exists (info.TemporaryFileName)) {
						lastWriteTime = File.GetLastWriteTime (info.TemporaryFileName);
					}
				} catch (Exception) {
				}
			}

			// The original file is consulted only when no temporary file time was found.
			// File-system errors leave the time at 0.
			if (lastWriteTime.Ticks == 0 && !String.IsNullOrEmpty (info.OriginalFileName)) {
				try {
					if (File.Exists (info.OriginalFileName)) {
						lastWriteTime = File.GetLastWriteTime (info.OriginalFileName);
					}
				} catch (Exception) {
				}
			}
			return lastWriteTime;
		}

		private void
		AddInfo (DocumentInfo info)
		{
			// Records naming neither a temporary nor an original file are ignored.
			if (String.IsNullOrEmpty (info.TemporaryFileName) && String.IsNullOrEmpty (info.OriginalFileName)) {
				return;
			}
			foreach (DocumentInfo other in items) {
				// A record is a duplicate only when both its temporary and original file names
				// equal those of a listed record. A record with the same temporary file but a
				// different original is still added.
				if (other.TemporaryFileName == info.TemporaryFileName && other.OriginalFileName == info.OriginalFileName) {
					return;
				}
			};
			items.Add (info);
		}

		private
		String filename;
		private
		FileStream fileStream;
		private
		List <DocumentInfo> items;

	}
}
