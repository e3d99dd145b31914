/*
 * Opens a drawing document by several routes (local file, blank or imported new drawing, cloud
 * file, restore from saved state, batch), saves and closes it, and manages its child windows. Each
 * interactive open fills documentInfo, sets the database's PDF and image scratch folders, and
 * registers the document with mainForm. It then makes propertyCommand the active command, loads
 * data through a temporary stream, starts temporary-file handling, and creates a first child
 * window. After that it runs creation or conversion commands and initializes the side panels.
 * Close reverses these steps and disposes the panels. NewWindow and ClosedChildForm keep
 * childFormCounter and window numbers consistent, and closing the last child window closes the
 * document.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Web.CloudStorage;

namespace ValleLia
{
	public partial class Document
	{
		/// <summary>
		/// 図面を開く
		/// </summary>
		/// <param name="mainForm">画面</param>
		/// <param name="newDocument">新規かどうか</param>
		/// <param name="filename">ファイル名</param>
		/// <param name="importFileName">商用作図パッケージから取り込むファイル名</param>
		/// <param name="layoutCreateItemName">作図空間新規作成設定での詳細作成設定名称</param>
		/// <param name="isUnitTemplate">単位テンプレート図かどうか</param>
		/// <returns>成功したかどうか</returns>
		public bool Open(MainForm mainForm, bool newDocument, string filename, string importFileName, string layoutCreateItemName, bool isUnitTemplate)
		{
			// The form is stored before anything else because NewWindow later passes this field to
			// every ChildForm it initializes.
			this.mainForm = mainForm;
			// クラウドストレージ操作クラスを生成
			this.cloudStorageFileManager = ValleLia.CloudStorageFileManager.Create();

			// ドキュメントの情報
			if (newDocument)
			{
				// The counter is incremented before it is formatted, so the number shown is the
				// value after this open; imports share the same counter as blank drawings.
				newDocumentCounter += 1;
				// For an import, FileName stays null so the result is a new unsaved drawing. For
				// example, importFileName "C:\w\plan.dat" with counter 3 gives Name "plan" and
				// Title "plan (新規図面3)".
				if (!String.IsNullOrEmpty(importFileName))
				{
					// 商用作図パッケージから作図空間を取り込み
					documentInfo.Name = Path.GetFileNameWithoutExtension(importFileName);
					documentInfo.Title = String.Format("{0} (新規図面{1})", documentInfo.Name, newDocumentCounter);
					documentInfo.FileName = null;
					documentInfo.ImportFileName = importFileName;
				}
				else
				{
					documentInfo.Name = String.Format("新規図面{0}", newDocumentCounter);
					documentInfo.Title = documentInfo.Name;
					documentInfo.FileName = null;
					documentInfo.ImportFileName = null;
				}
			}
			else
			{
				// This returns before mainForm.AddDocument, so there is nothing to unregister on
				// this failure.
				if (String.IsNullOrEmpty(filename))
					return false;

				documentInfo.Name = Path.GetFileNameWithoutExtension(filename);
				// For example, "C:\work\plant.reb" gives Name "plant" and Title "plant (C:\work)".
				documentInfo.Title = String.Format("{0} ({1})", documentInfo.Name, Path.GetDirectoryName(filename));
				documentInfo.FileName = filename;
				documentInfo.ImportFileName = null;
			}
			// Each open builds new folder names under the application temporary directory with a
			// fresh GUID.NewID suffix, so two open documents do not share PDF or image scratch
			// folders.
			documentInfo.EmbeddedFilesFolderPath = EmbeddedFilesFolderPath;
			// PDFファイル用の一時フォルダのパスを取得し、保存
			documentInfo.PdfFilesFolderPath = Path.Combine(Application.Directories.Temporary, "Pdf_" + GUID.NewID);
			// PDFファイルが表示に使用する一時ファイル用のフォルダを設定
			database.PdfDocumentsTemporaryFolder = documentInfo.PdfFilesFolderPath;
			// 画像情報ファイル用の一時フォルダのパスを取得し、保存
			documentInfo.EmbeddedImageInfoFilesFolderPath = Path.Combine(Application.Directories.Temporary, "Image_" + GUID.NewID);
			// 画像ファイルが表示に使用する一時ファイル用のフォルダを設定
			database.EmbeddedimagesTemporaryFolder = documentInfo.EmbeddedImageInfoFilesFolderPath;
			// The manager name is recorded so that RestoreOpen can recreate the same kind of
			// manager through CloudStorageFileManager.Create(info.CloudStorageManagerName).
			documentInfo.CloudStorageManagerName = CloudStorageFileManager.LocalName;

			// 最初に画面に登録し、キーイベント等での絞込を有効にする
			mainForm.AddDocument(this);

			// The property command is initialized and made active before any data is loaded, so
			// the document already has an active command when its first window is created.
			propertyCommand.Initialize(this, database);
			PropertyCommand _activeCommand = propertyCommand;
			this.activeCommand = _activeCommand;
			_activeCommand.Restart(false);

			// tempFilename stays null for a blank new drawing, and StartTemporary then receives
			// null.
			string tempFilename = null;
			if (!String.IsNullOrEmpty(filename))
			{
				// When the temporary stream cannot be created, any stream held in the fileStream
				// field is unlocked and cleared, and the document is unregistered from the form
				// before returning false.
				FileStream stream = CreateOpenTempStream(filename, !newDocument);
				if (stream == null)
				{
					if (fileStream != null)
					{
						UnlockStream(fileStream, true);
						fileStream = null;
					}
					mainForm.RemoveDocument(this);
					return false;
				}
				// The fileStream field is unlocked and cleared on the success path too, before the
				// database reads from the temporary stream.
				if (fileStream != null)
				{
					UnlockStream(fileStream, true);
					fileStream = null;
				}
				tempFilename = stream.Name;
				// Load reads from the temporary stream but receives the real filename, both
				// directly and through the external-reference callback, rather than the temporary
				// name.
				if (!database.Load(stream, filename, null, !newDocument, new UpdateExternalReferenceDatabasesCallbackAction(filename, null)))
				{
					// On a failed load nothing else will use the temporary file, so it is closed
					// and deleted here. On success it is kept and handed to StartTemporary.
					stream.Close();
					File.Delete(tempFilename);

					if (fileStream != null)
					{
						UnlockStream(fileStream, true);
						fileStream = null;
					}
					mainForm.RemoveDocument(this);
					return false;
				}
				stream.Close();
				// データを読み込んだ際のファイル名を保存
				documentInfo.LoadFileName = filename;
				// 開いた時点では、外部参照ファイルはLoadしないためLoadに合わせて読み込み専用固定にする。
				documentInfo.ReadOnly = true;
			}

			// Outside worksharing, temporary handling starts and a fresh window is created. In
			// worksharing, stopAppendTemporaryWorksharing stays true until the commands below have
			// run, and the window is built from the existing worksharing document's active child
			// form when there is one.
			if (!IsWorksharing)
			{
				StartTemporary(tempFilename);
				UpdateTemporaryManager();
				NewWindow();
			}
			else
			{
				StartTemporaryWorksharing(tempFilename);
				stopAppendTemporaryWorksharing = true;
				Document worksharingDocument = WorksharingDocument;
				if (worksharingDocument != null)
				{
					NewWindow(worksharingDocument.ActiveChildForm);
				}
				else
				{
					NewWindow();
				}
			}

			DateTime now = DateTime.Now;
			lastAutoBackupTime = now;

			// error stays true if any command below throws, so the finally block deletes this
			// document's temporary data while the exception keeps propagating and the panels are
			// never initialized.
			bool error = true;
			try
			{
				// Only a new drawing without a filename runs DatabaseCreate, with the layout
				// setting name appended after "|". Opened files run DatabaseConvert and then
				// report references that cannot be resolved.
				if (newDocument && String.IsNullOrEmpty(filename))
				{
					OnCommand("Cmd.Drawing.DatabaseCreate|" + layoutCreateItemName);
				}
				else
				{
					OnCommand("Cmd.Drawing.DatabaseConvert");

					database.SetCannotReferenceFileInfos();
					database.ShowErrorMessageOfCannotReferenceFile();
				}
				if (IsWorksharing)
				{
					stopAppendTemporaryWorksharing = false;

					// After StartWorksharing, the previous worksharing document's dirty state is
					// copied into this database before that document is closed and the reference
					// is cleared.
					StartWorksharing();
					if (WorksharingDocument != null)
					{
						database.Purge(true);
						if (WorksharingDocument.Database.Dirty)
						{
							database.SetDirty();
						}
						WorksharingDocument.CloseWorksharing();
						WorksharingDocument = null;
					}
				}
				error = false;
			}
			finally
			{
				if (error)
				{
					mainForm.DeleteTemporary(this);
				}
			}

			this.propertyCommand.ResetPropertyPanel();

			this.layersPanel.Initialize();

			this.entityTreePanel.Initialize(newDocument, importFileName);

			this.markerPanel.Initialize();

			this.progressManagementPanel.Initialize(newDocument, importFileName);

			// The room specification panel is only initialized outside AcademicOption, and Close
			// disposes it under the same condition. The classification index is read from settings
			// with a default of 0.
			if (!Application.Info.AcademicOption)
			{
				this.roomSpecificationPanel.Initialize(this.GetAllRoomSpecificationClassificationsWithExternal(),
					Database.Settings.GetInt32("RoomSpecification.ClassificationIndex", 0));
			}

			this.smokeExhaustAreaPanel.Initialize();
			// The AutoRun colour command is optional. A failure only shows an error and the open
			// still succeeds. ResetDirty follows it so that applying the colours does not mark the
			// drawing as modified.
			try
			{
				if (EnabledCaltaNoBIMSetting())
				{
					this.OnCommand("Cmd.Drawing.CaltaNoBimReferenceColor|AutoRun");
					this.database.ResetDirty();
				}
			}
			catch(Exception)
			{
				Application.Message.Error("S+BIMの色情報の読み込みに失敗しました。");
			}
			// GC.KeepAlive keeps this instance reachable until the method returns, a pattern
			// repeated at the exits below.
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 図面を開く
		/// </summary>
		/// <param name="mainForm">画面</param>
		/// <param name="filename">ファイル名</param>
		/// <param name="isUnitTemplate">単位テンプレート図かどうか</param>
		/// <returns>成功したかどうか</returns>
		public bool Open(MainForm mainForm, string filename, bool isUnitTemplate)
		{
			// The extension comparison is case-insensitive, so "a.reb" and "A.REB" open as
			// existing files. "a.txt", or a name with no extension (which gives ""), shows an
			// error instead.
			if (Path.GetExtension(filename).ToUpperInvariant() == ".REB")
			{
				GC.KeepAlive(this);
				return Open(mainForm, false, filename, null, null, false);
			}

			Application.Message.Error(string.Format("{0}は、開けません。", Path.GetFileName(filename)));
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 図面を開く
		/// </summary>
		/// <param name="mainForm">画面</param>
		/// <param name="importCommand">商用作図パッケージから取り込むコマンド名</param>
		/// <param name="file">クラウドに保管されているファイル</param>
		/// <param name="readOnly">読み取り専用かどうか</param>
		/// <returns>成功したかどうか</returns>
		public bool OpenFromCloud(MainForm mainForm, string importCommand, IFile file, bool readOnly)
		{
			// The cloud open follows the same sequence as Open. The difference is that the source
			// is first downloaded to a local temporary file.
			this.mainForm = mainForm;
			// クラウドストレージ操作クラスを生成
			this.cloudStorageFileManager = ValleLia.CloudStorageFileManager.Create();

			// キャンセルが押されてもログインを試行
			OAuth2Dialog.BeginSkipLoginIfCanceled();
			// The try pairs with EndSkipLoginIfCanceled in the outer finally, so every return
			// inside it, and any rethrown exception, ends the skip-login mode.
			try
			{
				string tempFileName = null;

				// ドキュメントの情報
				if (string.IsNullOrEmpty(importCommand))
				{
					// クラウドストレージに存在するファイルを一時ファイルにダウンロード
					tempFileName = this.CloudStorageFileManager.DownloadFile(file);
					// A failed download returns before AddDocument, so the form has nothing to
					// remove.
					if (tempFileName == null)
					{
						GC.KeepAlive(this);
						return false;
					}
					documentInfo.Name = Path.GetFileNameWithoutExtension(file.Name);
					documentInfo.Title = String.Format("{0} ({1})", documentInfo.Name, Path.GetDirectoryName(file.Path));
					// ここで設定するファイル名は一時ファイル名
					documentInfo.FileName = tempFileName;
					// FileName holds the downloaded temporary path, while the cloud service key,
					// path and hash identify the stored original.
					documentInfo.ImportFileName = null;
					documentInfo.LoadFileName = null;
					documentInfo.ReadOnly = readOnly;
					documentInfo.CloudStorageService = CloudStorageManager.GetCloudStorageKey(file);
					documentInfo.CloudStoragePath = file.Path;
					documentInfo.CloudStorageHash = file.Hash;
				}
				else
				{
					// クラウドストレージに存在するファイルを一時ファイルにダウンロード
					tempFileName = this.CloudStorageFileManager.DownloadFile(file);
					// An import also needs the download, because the import command reads the
					// temporary file. The result is a new drawing, so it has no cloud path or hash
					// and keeps file.Path only as ImportFileName.
					if (tempFileName == null)
					{
						GC.KeepAlive(this);
						return false;
					}
					newDocumentCounter += 1;
					documentInfo.Name = Path.GetFileNameWithoutExtension(file.Name);
					documentInfo.Title = String.Format("{0} (新規図面{1})", documentInfo.Name, newDocumentCounter);
					documentInfo.FileName = null;
					documentInfo.ImportFileName = file.Path;
					documentInfo.LoadFileName = null;
					documentInfo.ReadOnly = false;
					documentInfo.CloudStorageService = CloudStorageManager.GetCloudStorageKey(file);
					documentInfo.CloudStoragePath = null;
					documentInfo.CloudStorageHash = null;
				}
				documentInfo.EmbeddedFilesFolderPath = EmbeddedFilesFolderPath;
				// PDFファイル用の一時フォルダのパスを取得し、保存
				documentInfo.PdfFilesFolderPath = Path.Combine(Application.Directories.Temporary, "Pdf_" + GUID.NewID);
				// PDFファイルが表示に使用する一時ファイル用のフォルダを設定
				database.PdfDocumentsTemporaryFolder = documentInfo.PdfFilesFolderPath;
				// 画像情報ファイル用の一時フォルダのパスを取得し、保存
				documentInfo.EmbeddedImageInfoFilesFolderPath = Path.Combine(Application.Directories.Temporary, "Image_" + GUID.NewID);
				// 画像ファイルが表示に使用する一時ファイル用のフォルダを設定
				database.EmbeddedimagesTemporaryFolder = documentInfo.EmbeddedImageInfoFilesFolderPath;
				documentInfo.CloudStorageManagerName = CloudStorageFileManager.LocalName;

				// 最初に画面に登録し、キーイベント等での絞込を有効にする
				mainForm.AddDocument(this);

				propertyCommand.Initialize(this, database);
				PropertyCommand _activeCommand = propertyCommand;
				this.activeCommand = _activeCommand;
				_activeCommand.Restart(false);

				string temporaryFilename = null;
				if (string.IsNullOrEmpty(importCommand))
				{
					// For a plain open, the database loads with the cloud path and service key in
					// place of a local filename, and the callback gets the same pair.
					FileStream stream = CreateOpenTempStream(this.documentInfo.FileName, true);
					if (stream == null)
					{
						mainForm.RemoveDocument(this);
						GC.KeepAlive(this);
						return false;
					}
					try
					{
						string cloudStorageService = this.documentInfo.CloudStorageService;
						string cloudStoragePath = this.documentInfo.CloudStoragePath;
						UpdateExternalReferenceDatabasesCallbackAction callback =
							new UpdateExternalReferenceDatabasesCallbackAction(cloudStoragePath, cloudStorageService);
						if (!this.database.Load(stream, this.documentInfo.CloudStoragePath, this.documentInfo.CloudStorageService, true, callback))
						{
							mainForm.RemoveDocument(this);
							GC.KeepAlive(this);
							return false;
						}

						temporaryFilename = stream.Name;
					}
					finally
					{
						// The stream is disposed even after a failed load. temporaryFilename is
						// set only on success and stays null for imports.
						stream?.Dispose();
					}
				}

				StartTemporary(temporaryFilename);
				UpdateTemporaryManager();
				NewWindow();

				DateTime now = DateTime.Now;
				lastAutoBackupTime = now;

				try
				{
					if (string.IsNullOrEmpty(importCommand))
					{
						OnCommand("Cmd.Drawing.DatabaseConvert");

						this.database.SetCannotReferenceFileInfos();
						this.database.ShowErrorMessageOfCannotReferenceFile();
					}
					else
					{
						// An import first creates an empty drawing, then runs the import with its
						// arguments joined by "|". For example, importCommand "X" with temporary
						// file "C:\t\a.tmp" becomes "X|C:\t\a.tmp". The four direct-import
						// commands also get the service key and cloud path. XMpLantImport gets
						// only the cloud path.
						OnCommand("Cmd.Drawing.DatabaseCreate|");
						if (importCommand == "Cmd.IFCdirect.Import"
							|| importCommand == "Cmd.DWGdirect.Import"
							|| importCommand == "Cmd.CEQdirect.Import"
							|| importCommand == "Cmd.JWWdirect.Import")
						{
							OnCommand($"{importCommand}.FromCloud|{tempFileName}|{this.documentInfo.CloudStorageService}|{file.Path}");
						}
						else if (importCommand == "Cmd.RebroLink.XMpLantImport")
						{
							OnCommand($"{importCommand}.FromCloud|{tempFileName}|{file.Path}");
						}
						else
						{
							OnCommand($"{importCommand}|{tempFileName}");
						}

						// On an import error the active child form is closed; through
						// ClosedChildForm this closes the whole document when it was the only
						// window.
						if (this.database.OpenImportError)
						{
							this.ActiveChildForm.Close();
							GC.KeepAlive(this);
							return false;
						}

						// 簡易デバッグモードでPurgeを無効化する場合の動作
						const string DEBUG_MODE_MANUAL_PURGE = "ValleLia.Document.ManualPurge";
						// When the debug flag is set it is removed, so it affects one import only,
						// and Purge and SetDirty are skipped. Otherwise the imported drawing is
						// purged and marked dirty so it counts as unsaved.
						if (Application.get_Debug(DEBUG_MODE_MANUAL_PURGE))
						{
							Application.DebugFlags.Remove(DEBUG_MODE_MANUAL_PURGE);
						}
						else
						{
							database.Purge(false);
							database.SetDirty();
						}
					}
				}
				catch(Exception)
				{
					// The temporary data is deleted before rethrowing, and the outer finally still
					// ends the skip-login mode.
					mainForm.DeleteTemporary(this);

					throw;
				}
			}
			finally
			{
				OAuth2Dialog.EndSkipLoginIfCanceled();
			}

			try
			{
				if (EnabledCaltaNoBIMSetting())
				{
					this.OnCommand("Cmd.Drawing.CaltaNoBimReferenceColor|AutoRun");
					this.database.ResetDirty();
				}
			}
			catch (Exception)
			{
				Application.Message.Error("S+BIMの色情報の読み込みに失敗しました。");
			}

			this.propertyCommand.ResetPropertyPanel();

			this.layersPanel.Initialize();

			// The panels treat a cloud import as a new drawing, in the same way that Open passes
			// its newDocument flag.
			this.entityTreePanel.Initialize(!string.IsNullOrEmpty(importCommand), this.documentInfo.ImportFileName);

			this.markerPanel.Initialize();

			this.progressManagementPanel.Initialize(!string.IsNullOrEmpty(importCommand), this.documentInfo.ImportFileName);

			if (!Application.Info.AcademicOption)
			{
				this.roomSpecificationPanel.Initialize(this.GetAllRoomSpecificationClassificationsWithExternal(),
					Database.Settings.GetInt32("RoomSpecification.ClassificationIndex", 0));
			}

			this.smokeExhaustAreaPanel.Initialize();

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 図面を開く
		/// </summary>
		/// <param name="mainForm">画面</param>
		/// <param name="file">クラウドに保管されているファイル</param>
		/// <param name="readOnly">読み取り専用かどうか</param>
		/// <returns>成功したかどうか</returns>
		public bool OpenFromCloud(MainForm mainForm, IFile file, bool readOnly)
		{
			// A file without read permission is rejected with a message box before any download is
			// attempted. The cloud storage manager is still created on this path.
			if (!file.CanRead)
			{
				// クラウドストレージ操作クラスを生成
				this.cloudStorageFileManager = ValleLia.CloudStorageFileManager.Create();
				Application.MessageBox.ShowError("ファイルの読み取り権限がありません。");
				GC.KeepAlive(this);
				return false;
			}

			// file.Extension is itself passed through Path.GetExtension, so only a value
			// containing a dot, such as ".reb", yields ".REB".
			if (Path.GetExtension(file.Extension).ToUpperInvariant() == ".REB")
			{
				var result = OpenFromCloud(mainForm, null, file, readOnly);
				return result;
			}

			// クラウドストレージ操作クラスを生成
			this.cloudStorageFileManager = ValleLia.CloudStorageFileManager.Create();
			Application.Message.Error(string.Format("{0}は、開けません。", file.Name));
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 新規図面を開く
		/// </summary>
		/// <param name="mainForm">画面</param>
		/// <param name="layoutCreateItemName">詳細作成設定名称</param>
		/// <returns>成功したかどうか</returns>
		public bool NewOpen(MainForm mainForm, string layoutCreateItemName)
		{
			// A blank drawing is opened through Open with no filename or import file, so it takes
			// the DatabaseCreate branch.
			return Open(mainForm, true, null, null, layoutCreateItemName, false);
		}

		/// <summary>
		/// 復元して図面を開く
		/// </summary>
		/// <param name="mainForm">画面</param>
		/// <param name="info">復元に必要な情報</param>
		/// <returns>成功したかどうか</returns>
		public bool RestoreOpen(MainForm mainForm, DocumentInfo info)
		{
			// Restoring copies every field from the saved info, including the earlier scratch
			// folder paths instead of new GUID-named ones. It recreates the same kind of cloud
			// storage manager by name.
			this.mainForm = mainForm;
			this.cloudStorageFileManager = ValleLia.CloudStorageFileManager.Create(info.CloudStorageManagerName);

			// ドキュメントの情報
			documentInfo.Name = info.Name;
			documentInfo.Title = info.Title;
			documentInfo.FileName = info.FileName;
			documentInfo.ImportFileName = info.ImportFileName;
			documentInfo.LoadFileName = info.LoadFileName;
			documentInfo.ReadOnly = info.ReadOnly;
			documentInfo.TemporaryFileName = info.TemporaryFileName;
			documentInfo.OriginalFileName = info.OriginalFileName;
			documentInfo.EmbeddedFilesFolderPath = info.EmbeddedFilesFolderPath;
			// PDFファイル用の一時フォルダのパスを取得し、保存
			documentInfo.PdfFilesFolderPath = info.PdfFilesFolderPath;
			// PDFファイルが表示に使用する一時ファイル用のフォルダを設定
			database.PdfDocumentsTemporaryFolder = documentInfo.PdfFilesFolderPath;
			// 画像情報ファイル用の一時フォルダのパスを取得し、保存
			documentInfo.EmbeddedImageInfoFilesFolderPath = info.EmbeddedImageInfoFilesFolderPath;
			// 画像ファイルが表示に使用する一時ファイル用のフォルダを設定
			database.EmbeddedimagesTemporaryFolder = documentInfo.EmbeddedImageInfoFilesFolderPath;

			documentInfo.CloudStorageManagerName = info.CloudStorageManagerName;
			documentInfo.CloudStorageService = info.CloudStorageService;
			documentInfo.CloudStoragePath = info.CloudStoragePath;
			documentInfo.CloudStorageHash = info.CloudStorageHash;

			// 最初に画面に登録し、キーイベント等での絞込を有効にする
			mainForm.AddDocument(this);

			propertyCommand.Initialize(this, database);
			PropertyCommand _activeCommand = propertyCommand;
			this.activeCommand = _activeCommand;
			_activeCommand.Restart(false);

			// This local fileStream is distinct from the field. The original file is opened
			// read-only with FileShare.Read and passed to Restore. When OriginalFileName is empty,
			// Restore receives null.
			FileStream fileStream = null;
			if (!String.IsNullOrEmpty(documentInfo.OriginalFileName))
			{
				try
				{
					FileInfo info2 = null;
					info2 = new FileInfo(documentInfo.OriginalFileName);
					fileStream = info2.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
				}
				catch (Exception e)
				{
					string title = documentInfo.Title;
					Application.MessageBox.ShowError(String.Format("元図面が開けないため、{0}は復元できません。\n({1})", title, e.Message), "復元");
					mainForm.RemoveDocument(this);
					GC.KeepAlive(this);
					return false;
				}
			}

			string loadFileName = null;
			string cloudStorageService = null;
			// The load name is the cloud path when a cloud service is recorded and the local
			// LoadFileName otherwise. The service key is passed in both cases.
			if (String.IsNullOrEmpty(documentInfo.CloudStorageService))
			{
				loadFileName = documentInfo.LoadFileName;
			}
			else
			{
				loadFileName = documentInfo.CloudStoragePath;
			}
			cloudStorageService = documentInfo.CloudStorageService;

			// On failure the stream is closed and the document is unregistered. Unlike the other
			// exits, this one has no GC.KeepAlive call.
			if (!database.Restore(fileStream, loadFileName, cloudStorageService, documentInfo.TemporaryFileName))
			{
				fileStream?.Close();
				mainForm.RemoveDocument(this);

				return false;
			}
			fileStream?.Close();

			// 通常は、ロードしたファイル名を元に自動起動で全体を取得するが、復元ファイルを直接開いた場合は、復元ファイルがファイル名に設定されているので、それを解除する
			if (!String.IsNullOrEmpty(documentInfo.LoadFileName))
			{
				// If the last write times of the load file and the original file differ, the
				// document is detached from its file (FileName null) and forced read-only.
				if (File.Exists(documentInfo.LoadFileName) && File.Exists(documentInfo.OriginalFileName))
				{
					DateTime now = File.GetLastWriteTime(documentInfo.OriginalFileName);
					if (File.GetLastWriteTime(documentInfo.LoadFileName) != now)
					{
						documentInfo.FileName = null;
						documentInfo.ReadOnly = true;
					}
				}
				// A document that is still attached and writable is locked, and the stream is
				// stored in the field so that Close can unlock it. If the lock cannot be taken,
				// the document falls back to read-only.
				if (documentInfo.FileName != null)
				{
					if (!documentInfo.ReadOnly)
					{
						fileStream = LockStreamOfRestoreFile(documentInfo.LoadFileName);
						this.fileStream = fileStream;
						if (fileStream == null)
						{
							documentInfo.FileName = null;
							documentInfo.ReadOnly = true;
						}
					}
				}
			}
			// ファイルを読み取り専用で開いた場合は、タイトルもそれにあわせる。
			if (!info.ReadOnly)
			{
				// Only a document that was writable in the saved info and became read-only here
				// gets the prefix. For example, "plan (C:\w)" becomes "読み取り専用-plan (C:\w)".
				if (documentInfo.ReadOnly)
				{
					documentInfo.Title = "読み取り専用-" + documentInfo.Title;
				}
			}

			// No StartTemporary call is made here; the saved TemporaryFileName was passed to
			// Restore instead.
			UpdateTemporaryManager();
			NewWindow();

			DateTime now2 = DateTime.Now;
			lastAutoBackupTime = now2;

			try
			{
				if (this.EnabledCaltaNoBIMSetting())
				{
					this.OnCommand("Cmd.Drawing.CaltaNoBimReferenceColor|AutoRun");
					this.database.ResetDirty();
				}
			}
			catch (Exception)
			{
				Application.Message.Error("S+BIMの色情報の読み込みに失敗しました。");
			}

			this.propertyCommand.ResetPropertyPanel();

			this.layersPanel.Initialize();

			// Restored documents are always given to the panels as not new, with no import file.
			this.entityTreePanel.Initialize(false, null);

			this.markerPanel.Initialize();

			this.progressManagementPanel.Initialize(false, null);

			if (!Application.Info.AcademicOption)
			{
				this.roomSpecificationPanel.Initialize(this.GetAllRoomSpecificationClassificationsWithExternal(),
					Database.Settings.GetInt32("RoomSpecification.ClassificationIndex", 0));
			}

			smokeExhaustAreaPanel.Initialize();

			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// バッチ用図面を開く
		/// </summary>
		/// <param name="mainForm">画面</param>
		/// <param name="filename">ファイル名</param>
		/// <returns>成功したかどうか</returns>
		public bool BatchOpen(MainForm mainForm, string filename)
		{
			// Batch opening creates no window and no scratch folders, and it does not start
			// temporary handling.
			this.mainForm = mainForm;
			// クラウドストレージ操作クラスを生成
			this.cloudStorageFileManager = ValleLia.CloudStorageFileManager.Create();

			if (String.IsNullOrEmpty(filename))
			{
				GC.KeepAlive(this);
				return false;
			}

			// ドキュメントの情報
			documentInfo.Name = Path.GetFileNameWithoutExtension(filename);
			documentInfo.Title = String.Format("{0} ({1})", documentInfo.Name, Path.GetDirectoryName(filename));
			documentInfo.FileName = filename;
			documentInfo.ImportFileName = null;

			// 最初に画面に登録し、キーイベント等での絞込を有効にする
			mainForm.AddDocument(this);

			propertyCommand.Initialize(this, database);
			PropertyCommand _activeCommand = propertyCommand;
			this.activeCommand = _activeCommand;
			_activeCommand.Restart(false);

			// The temporary file is deleted right after loading, whether the load succeeds or
			// fails. The load gets batchOpenType in place of an external-reference callback.
			FileStream stream = CreateOpenTempStream(filename, true);
			if (stream == null)
			{
				mainForm.RemoveDocument(this);
				return false;
			}
			string tempFilename = stream.Name;
			if (!database.Load(stream, filename, null, true, batchOpenType))
			{
				stream.Close();
				File.Delete(tempFilename);
				mainForm.RemoveDocument(this);
				return false;
			}
			stream.Close();
			File.Delete(tempFilename);

			// データを読み込んだ際のファイル名を保存
			documentInfo.LoadFileName = filename;
			// 開いた時点では、外部参照ファイルはLoadしないためLoadに合わせて読み込み専用固定にする。
			documentInfo.ReadOnly = true;

			// Conversion runs through OnBatchCommand rather than OnCommand.
			OnBatchCommand("Cmd.Drawing.DatabaseConvert");

			DateTime now = DateTime.Now;
			lastAutoBackupTime = now;

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Any exception from database.BatchSave is turned into false, with no message shown.
		/// </summary>
		public bool BatchSave(string filename)
		{
			bool result = false;

			try
			{
				database.BatchSave(filename);
				result = true;
			}
			catch(Exception)
			{
				result = false;
			}

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 作図空間以外の情報を保存する
		/// </summary>
		/// <param name="filename">ファイル名</param>
		/// <returns>成功したかどうか</returns>
		public bool SaveForFilder(string filename)
		{
			// The destination is opened exclusively first. If it cannot be created, false is
			// returned before any temporary file exists.
			FileStream resultFileStream = null;
			try
			{
				FileInfo info = new FileInfo(filename);
				resultFileStream = info.Open(FileMode.Create, FileAccess.Write, FileShare.None);
			}
			catch (Exception)
			{
				return false;
			}

			// 保存用一時ファイルを構成する
			FileStream saveTempStream = CreateSaveTempStream();
			string tempRemoveFilename = saveTempStream.Name;
			FileStream tempRemoveFileStream = null;
			try
			{
				// The database writes into the temporary stream but is given the final filename.
				database.Save(saveTempStream, filename, null);
				saveTempStream.Close();
				// The temporary file is size-checked before its contents are copied into the
				// destination, with progress running from 90 to 100 under the "保存" caption.
				CheckFileSizeZero(tempRemoveFilename);

				// 一時ファイルから結果ファイルにデータコピー
				tempRemoveFileStream = new FileStream(tempRemoveFilename, FileMode.Open, FileAccess.Read, FileShare.Read);
				Application.Tools.FileCopy(tempRemoveFileStream, resultFileStream, "保存", false, 90, 100);
			}
			finally
			{
				// All three streams are closed even if saving or copying throws. Closing
				// saveTempStream a second time is harmless for a FileStream.
				saveTempStream.Close();
				tempRemoveFileStream?.Close();
				resultFileStream.Close();
			}

			// 書き出したファイルの更新日時を一時ファイルに設定
			DateTime lastWriteTime = File.GetLastWriteTime(filename);
			// The temporary file receives the written file's last write time before both files are
			// passed to FileCopyCheck. It is deleted afterwards.
			File.SetLastWriteTime(tempRemoveFilename, lastWriteTime);
			CheckFileSizeZero(filename);
			Application.Tools.FileCopyCheck(tempRemoveFilename, filename);

			File.Delete(tempRemoveFilename);
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 図面を閉じる
		/// </summary>
		public void Close()
		{
			// The dirty flag is read before database.Close so that CancelTemporary can use the
			// state the open database had.
			bool dirty = database.Dirty;

			// The order is: close the cloud manager, unregister from the form, end the property
			// command, close the database, release the file lock, then finish temporary or
			// worksharing handling, and only then dispose the panels.
			this.CloudStorageFileManager.Close();
			mainForm.RemoveDocument(this);
			propertyCommand.End();
			database.Close();
			if (fileStream != null)
			{
				UnlockStream(fileStream, false);
				fileStream = null;
			}
			if (!IsWorksharing)
			{
				// CancelTemporary receives the dirty flag captured before the database was closed.
				CancelTemporary(false, dirty);
				UpdateTemporaryManager();
			}
			else
			{
				EndTemporaryWorksharing();
				worksharing.End(true);
			}

			// パーツ検索パネルの破棄
			if (partsSearchPanel != null)
			{
				((IDisposable)partsSearchPanel).Dispose();
			}
			// マーカーパネルの破棄
			if (markerPanel != null)
			{
				((IDisposable)markerPanel).Dispose();
			}
			// ビューポートパネルの破棄
			int i = 0;
			// The length check keeps the do-while from indexing an empty array. Null entries are
			// skipped.
			if (0 < viewportPanels.Length)
			{
				do
				{
					if (viewportPanels[i] != null)
					{
						((IDisposable)viewportPanels[i]).Dispose();
					}
					i++;
				}
				while (i < viewportPanels.Length);
			}

			// レイヤパネルの破棄
			if (layersPanel != null)
			{
				((IDisposable)layersPanel).Dispose();
			}
			// 干渉チェックパネル
			if (interferencePanel != null)
			{
				((IDisposable)interferencePanel).Dispose();
			}
			// ズームパネルの破棄
			if (zoomPanel != null)
			{
				((IDisposable)zoomPanel).Dispose();
			}
			// 図面構成要素パネルの破棄
			if (entityTreePanel != null)
			{
				((IDisposable)entityTreePanel).Dispose();
			}
			// 工程管理パネルの破棄
			if (progressManagementPanel != null)
			{
				((IDisposable)progressManagementPanel).Dispose();
			}
			// The room specification panel is disposed under the same AcademicOption condition
			// under which Open initializes it.
			if (!Application.Info.AcademicOption)
			{
				if (roomSpecificationPanel != null)
				{
					((IDisposable)roomSpecificationPanel).Dispose();
				}
			}
			// The panel is notified of the close before it is disposed.
			this.smokeExhaustAreaPanel.OnDocumentClose();
			if (smokeExhaustAreaPanel != null)
			{
				((IDisposable)smokeExhaustAreaPanel).Dispose();
			}
			// デバッグビューの破棄
			foreach (UserControl userControl in debugPanels.Values)
			{
				if (userControl != null)
				{
					((IDisposable)userControl).Dispose();
				}
			}
			// isClosed is set last, after every resource has been released.
			isClosed = true;
		}
		public void ActiveLayout(uint layoutID)
		{
			// The layout ID is forwarded unchanged to the database.
			database.ActiveLayout(layoutID);
			GC.KeepAlive(this);
		}
		public void DeactiveLayout(uint layoutID)
		{
			// The layout ID is forwarded unchanged to the database.
			database.DeactiveLayout(layoutID);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 現在のレイアウトのIDを更新する
		/// </summary>
		public void UpdateCurrentLayoutID()
		{
			// The panels and command are refreshed only when the database's current layout differs
			// from the stored ID. For example, a change from 5 to 7 stores 7, refreshes the layers
			// panel, then calls CurrentLayoutChanged(5) with the previous ID.
			uint currentLayoutId = database.CurrentLayoutID;
			if (this.currentLayoutID != currentLayoutId)
			{
				uint layoutID = this.currentLayoutID;
				this.currentLayoutID = currentLayoutId;

				this.layersPanel.UpdateState();

				Command command = this.activeCommand;
				if (command != null)
				{
					command.CurrentLayoutChanged(layoutID);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// トラッカーを更新する
		/// </summary>
		public void UpdateTracker()
		{
			PropertyCommand command = this.propertyCommand;
			// The tracker is updated only while propertyCommand is the active command.
			if (this.activeCommand == command && command != null)
			{
				command.OnUpdateTracker();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 子ウインドウを閉じる際の後始末
		/// </summary>
		/// <param name="childForm">子ウインドウ</param>
		public void ClosedChildForm(ChildForm childForm)
		{
			// If the closed window was the active one, the first remaining window becomes active.
			childForms.Remove(childForm);

			if (childForms.Count > 0)
			{
				if (this.activeChildForm == childForm)
				{
					this.activeChildForm = childForms[0];
				}
				// When one window remains, the counter and its number are reset to 1. For example,
				// with windows 1, 2 and 3, closing 2 and then 3 leaves window 1 alone, and the
				// next new window is numbered 2. When no window remains, the document itself
				// closes.
				if (childForms.Count == 1)
				{
					childFormCounter = 1;
					childForms[0].Number = 1;
					childForms[0].UpdateTitle();
				}
			}
			else
			{
				this.activeChildForm = null;
				this.Close();
			}
		}

		/// <summary>
		/// 子ウインドウを新規作成する
		/// </summary>
		/// <param name="subForm">枠線の無いフォーム</param>
		public void NewWindow(SubForm subForm, ChildForm oldChildForm)
		{
			ChildForm item = new ChildForm();
			childForms.Add(item);
			// The counter is incremented before it is assigned, so numbering continues after the
			// highest number used; after a reset to 1 the next window is 2.
			int num = childFormCounter + 1;
			childFormCounter = num;
			item.Number = num;
			item.Initialize(mainForm, subForm, this, oldChildForm);
			// Only the first window becomes active automatically. Later windows leave the active
			// window unchanged.
			if (activeChildForm == null)
			{
				activeChildForm = item;
			}
			// The first window's title is refreshed when a second window appears, mirroring the
			// refresh in ClosedChildForm when the count drops back to one.
			if (childForms.Count == 2)
			{
				childForms[0].UpdateTitle();
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 子ウインドウを新規作成する
		/// </summary>
		public void NewWindow(ChildForm oldChildForm)
		{
			// The window is created with no sub-form.
			NewWindow(null, oldChildForm);
		}

		/// <summary>
		/// 子ウインドウを新規作成する
		/// </summary>
		public void NewWindow()
		{
			// The window is created without an earlier child form to base it on.
			NewWindow(null);
		}
	}
}
