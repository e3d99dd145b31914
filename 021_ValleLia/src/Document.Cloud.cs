/*
 * Saves, saves-as, exports and imports the document through online storage services. SaveToCloud()
 * reads the service key, path and hash stored in documentInfo. It either falls back to the save-as
 * dialog or calls the four-argument SaveToCloud, which writes the database to a temporary file,
 * uploads it, moves the cloud lock and rewrites documentInfo. SaveToCloudAs picks a service,
 * ensures an OAuth2 login, and repeats the save dialog until a target is accepted. It then saves
 * the native format directly or queues an export-and-upload chain through ExportToCloud. The
 * import methods follow the same service, login and dialog pattern and map the chosen import type
 * and extension to a command ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Commands.Drawing;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Web.CloudStorage;
using ValleLia.Web.OAuth;
using ValleLia.Tools;

namespace ValleLia
{
	/// <summary>
	/// レブロビューワで使用可能なドキュメント クラス
	/// </summary>
	public partial class Document : Databases.Document
	{
		/// <summary>
		/// オンラインストレージにレブロファイルを保存を実行する
		/// </summary>
		/// <param name="serviceKey">オンラインストレージ識別キー</param>
		/// <param name="path">オンラインストレージ上でのファイルパス</param>
		/// <param name="file">IFileオブジェクト  nullの場合は指定されたパスのファイルが指す</param>
		/// <param name="directory">指定されたパスの親となるIDirectoryオブジェクト　nullの場合は指定されたパスより推測</param>
		/// <returns>成功で<c>true</c> 、失敗で<c>false</c></returns>
		protected bool SaveToCloud(string serviceKey, string path, IFile file, IDirectory directory)
		{
            // Stops before anything is written when DeleteNotUsed reports failure; no backup,
            // unlock or upload has happened at that point.
            if (!DeleteNotUsed())
                return false;

			string tempFileName = null;

			// 「念のためのバックアップ」機能として旧ファイルをバックアップフォルダにコピー
			if (documentInfo.FileName != null)
			{
				// The current working file is copied to the backup folder under the base name of
				// the new target, e.g. path "dir/plan.reb" gives "plan".
				string oldFileName = documentInfo.FileName;
				var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(path);
				SaveBackup(oldFileName, fileNameWithoutExtension);
			}

			// ロックを解除
			var tempFS = this.fileStream;
			// Releases the stream that holds the current working file and clears the field, so the
			// document no longer keeps that handle while the new file is written and uploaded.
			if (tempFS != null)
			{
				UnlockStream(tempFS, false);
				this.fileStream = null;
			}

			// 一時ステージングレブロファイルを一時テンポラリレブロファイルに保存
			var stream = CreateSaveTempStream();
			// The database is serialized into a temporary stream with the target path and service
			// key. The stream's file name is read before closing because the upload and
			// RestartTemporary both work from that name.
			database.Save(stream, path, serviceKey);
			var saveFileName = stream.Name;
			stream.Close();
			CheckFileSizeZero(saveFileName);

			tempFileName = null;

			// オンラインストレージにテンポラリレブロファイルをアップロード
			IFile cloudFile;
			// The upload target is chosen by what is known. An existing file object is written
			// over in place; otherwise a directory object plus the file name of path is used;
			// otherwise only the service key and path. The out value becomes
			// documentInfo.FileName.
			if (file != null)
				cloudFile = CloudStorageFileManager.UploadFile(file, saveFileName, out tempFileName);
			else if (directory != null)
				cloudFile = CloudStorageFileManager.UploadFile(directory, Path.GetFileName(path), saveFileName, out tempFileName);
			else
				cloudFile = CloudStorageFileManager.UploadFile(serviceKey, path, false, saveFileName, out tempFileName);

			// On a failed upload documentInfo is left unchanged and false is returned.
			if (cloudFile == null)
			{
				GC.KeepAlive(this);
				return false;
			}

            // 既存の共有ファイルと同一ファイルであればロック解除はしない（ロック解除成功してもロック取得ができないため）
            if (documentInfo.CloudStorageService != null
				&& documentInfo.CloudStoragePath != null)
			{
				// The previous cloud lock is released only when the service or the path differs,
				// both compared case-insensitively. Saving over the same server file keeps its
				// lock, which is requested again just below. A failed unlock only shows an error;
				// the save continues.
				if (!string.Equals(documentInfo.CloudStorageService, serviceKey, StringComparison.OrdinalIgnoreCase)
					|| !string.Equals(documentInfo.CloudStoragePath, cloudFile.Path, StringComparison.OrdinalIgnoreCase))
				{
					var doc = documentInfo;
					if (!CloudStorageFileManager.UnlockFile(doc.CloudStorageService, doc.CloudStoragePath, false))
					{
						Application.MessageBox.ShowError("ファイルのロック解除に失敗しました。");
					}
				}
			}
			
			// アップロードしたファイルにロック取得
			var readonly1 = false;
			// Failing to take the lock does not fail the save; the document is marked read-only
			// instead, which makes the next plain SaveToCloud() go to save-as.
			if (!CloudStorageFileManager.LockFile(cloudFile))
			{
				readonly1 = true;
			}

			// バックアップのためファイル保存時刻

			var backupTime = DateTime.Now;
			// Resets the auto-backup clock to the moment of this save.
			this.lastAutoBackupTime = backupTime;

			// DocumentInfo更新
			documentInfo.Name = Path.GetFileNameWithoutExtension(cloudFile.Path);
			var title = documentInfo.Name;
			var title1 = string.Format("{0} ({1})", title, Path.GetDirectoryName(cloudFile.Path));
			documentInfo.Title = title1;
			documentInfo.FileName = tempFileName;// ワーキングファイル名
			// The service, path and hash are stored so that the next plain save can compare this
			// hash with the server copy before overwriting it.
			documentInfo.ImportFileName = null;
			documentInfo.CloudStorageService = serviceKey;
			documentInfo.CloudStoragePath = cloudFile.Path;
			documentInfo.CloudStorageHash = cloudFile.Hash;
			documentInfo.ReadOnly = readonly1;

			OnCommand("Cmd.Drawing.ReflectLastWriteDateTime");
			OnCommand("Cmd.Drawing.UpdateExternalDocumentProperty");
            
			// The uploaded temporary file becomes the new working temporary before the temporary
			// manager and the window title are refreshed.
			RestartTemporary(saveFileName);

				UpdateTemporaryManager();
				UpdateTitle();

			// Automatic PDF export runs only outside the academic edition, with the same path and
			// service key.
			if (!Application.Info.AcademicOption)
			{
				AutoExportPDF(path, serviceKey);
			}

			return true;
		}

		/// <summary>
		/// オンラインストレージにレブロファイルを保存を実行する
		/// </summary>
		/// <returns>成功で<c>true</c> 、失敗で<c>false</c></returns>
		protected bool SaveToCloud()
		{

			try
			{
				// Falls back to save-as whenever something needed to identify the server copy is
				// missing. With no service the service picker opens first; with no path or no hash
				// the save dialog opens for the known service.
				if (string.IsNullOrEmpty(documentInfo.CloudStorageService))
				{
					return SaveToCloudAs(false);
				}

				if (string.IsNullOrEmpty(documentInfo.CloudStoragePath))
				{
					return SaveToCloudAs(documentInfo.CloudStorageService, false);
				}

				if (string.IsNullOrEmpty(documentInfo.CloudStorageHash))
				{
					return SaveToCloudAs(documentInfo.CloudStorageService, false);
				}

				//図面情報
				var fileInfo = documentInfo;

				//読み取り専用
				if (fileInfo.ReadOnly)
				{
					// A read-only document is never written over; the save dialog opens for the
					// same service instead.
					return SaveToCloudAs(fileInfo.CloudStorageService, false);
				}

				//存在チェック
				var cloudPath = fileInfo.CloudStoragePath;
				var cloudKey = fileInfo.CloudStorageService;
				// Looks up the server copy. If it exists, writing goes ahead only when it reports
				// CanWrite and its hash equals the one stored at the last save or open. Example:
				// stored hash "A" and server hash "B" means the file changed elsewhere, so the
				// save is refused.
				var file = CloudStorageFileManager.GetFileMetadata(cloudKey, cloudPath, false);
				if (file != null)
				{
					//書き込め
					if (file.CanWrite)
					{
						var fileInfo2 = documentInfo;
						if (!fileInfo2.ReadOnly)
						{
							//ファイルが最新か？
							var fileHash = fileInfo2.CloudStorageHash;
							if (file.Hash != fileHash)
							{
								//最新じゃない場合は、メッセージを表示
								var errmsg1 = string.Format("{0} は、別のユーザーで編集された可能性があります。\n", documentInfo.CloudStoragePath);
								errmsg1 += "\n" + "別の名前を指定してください。";

								Application.MessageBox.ShowError(errmsg1);
								return false;
							}

							var doc = documentInfo;
							// The existing file object is passed so that the upload writes over it
							// in place.
							return SaveToCloud(doc.CloudStorageService, doc.CloudStoragePath, file, null);
						}
					}

					//読み取り専用のためメッセージを表示
					var errmsg = string.Format("{0}は、読み取り専用です。\n", documentInfo.CloudStoragePath);
					errmsg += "\n" + "別の名前を指定してください。";
					Application.MessageBox.ShowError(errmsg);
					return false;
				}


				// When the file is not found on the server, its parent folder is looked up. A
				// writable folder gets a new upload under the stored path; a missing folder leads
				// to save-as.
				var dirpath = documentInfo.CloudStoragePath;
				var service = documentInfo.CloudStorageService;
				var directory = CloudStorageFileManager.GetDirectoryMetadata(service, Path.GetDirectoryName(dirpath), false);
				if (directory != null)
				{
					if (!directory.CanWrite)
					{
						//読み取り専用のためメッセージを表示
						var errmsg = string.Format("{0}は、読み取り専用です。\n", documentInfo.CloudStoragePath);
						errmsg += "\n" + "別の名前を指定してください。";
						Application.MessageBox.ShowError(errmsg);
						return false;
					}

					var doc = documentInfo;
					return SaveToCloud(doc.CloudStorageService, doc.CloudStoragePath, null, directory);
				}

				return SaveToCloudAs(documentInfo.CloudStorageService, false);
			}
			catch (Exception)
			{
				// Any exception from the lookups or the save is shown as a general save failure,
				// and false is returned.
				Application.MessageBox.ShowError("ファイルの保存に失敗しました。");
				return false;
			}

		}

		/// <summary>
		/// オンラインストレージに名前を付けて保存を実行する
		/// </summary>
		/// <param name="serviceKey">オンラインストレージ識別キー</param>
		/// <param name="enableExport">ファイルエクスポート許可</param>
		/// <returns>成功で<c>true</c> 、失敗で<c>false</c></returns>
		protected bool SaveToCloudAs(string serviceKey, bool enableExport)
		{
			// An unknown service key returns false without any message.
			var service = CloudStorageManager.GetService(serviceKey, Application.Parameters);
			if (service == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			//OAuth2経由だと、ログインしてない場合は自動でログインダイアログを表示
			var auth2 = service as IOAuth2Client;
			// Only OAuth2 services show the login dialog; cancelling it ends the save.
			if (auth2 != null)
			{
				if (OAuth2Dialog.ShowDialogIfNeedLogin(auth2, false, true) != DialogResult.OK)
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			var saveDialog = new CloudSaveFileDialog(service);
			saveDialog.Text = string.Format("{0}に保存", service.ServiceName);
			//オンラインストレージに図面を保存するにはREBフォーマットのみ
			if (Application.Info.AcademicOption)
			{
				saveDialog.FileName = documentInfo.Name + ".areb";
				saveDialog.FileTypes.Add("図面ファイル (*.areb)", ".areb");
			}
			else
			{
				saveDialog.FileName = documentInfo.Name + ".reb";
				saveDialog.FileTypes.Add("図面ファイル (*.reb)", ".reb");
			}
            // The order of these types matters because the code after the dialog tells variants
            // apart by FileTypeIndex. Index 1 is .dwg and 2 is .dxf; 3 and 4 are their 3D
            // variants. Then come 5 .jww, 6 .ceq, 7 .ifc, 8 .ifczip, 9 .stl, 10 PDF and 11 3D PDF.
            if (enableExport)
            {
                saveDialog.FileTypes.Add("AutoCADファイル (*.dwg)", ".dwg");
                saveDialog.FileTypes.Add("AutoCADファイル (*.dxf)", ".dxf");
                saveDialog.FileTypes.Add("AutoCADファイル(３Ｄ) (*.dwg)", ".dwg");
                saveDialog.FileTypes.Add("AutoCADファイル(３Ｄ) (*.dxf)", ".dxf");
                saveDialog.FileTypes.Add("JWWファイル (*.jww)", ".jww");
                saveDialog.FileTypes.Add("BE-Bridgeファイル (*.ceq)", ".ceq");
                saveDialog.FileTypes.Add("IFCファイル (*.ifc)", ".ifc");
                saveDialog.FileTypes.Add("IFCZIPファイル (*.ifczip)", ".ifczip");
                saveDialog.FileTypes.Add("STLファイル (*.stl)", ".stl");
               saveDialog.FileTypes.Add("PDFファイル (*.pdf)", ".pdf");

                saveDialog.FileTypes.Add("PDF(3D)ファイル (*.pdf)", ".pdf");

                // These two types are appended after index 11, so they do not shift the indexes
                // tested below.
                if (Application.Info.RevitAddin)
                {
                    saveDialog.FileTypes.Add("Revit専用レブロリンクファイル (*.RebroLinkToRevit)", ".RebroLinkToRevit");
                    saveDialog.FileTypes.Add("Revitプロジェクトファイル (*.rvt)", ".rvt");
                }
            }

			IDirectory directory = null;
			IFile file = null;
			string path = null;
			string outputPath = null;
			string ext = null;
            // The dialog is shown again after each refusal (continue) until the user accepts a
            // target (break) or cancels (return false).
            while (true)
            {
				if (Application.ModalDialog.Show(saveDialog) != DialogResult.OK)
				{
					GC.KeepAlive(this);
					return false;
				}

				directory = saveDialog.CurrentDirectory;
				file = saveDialog.SelectedFile;
				path = saveDialog.CloudStorageKey;
				outputPath = saveDialog.SelectedPath;
				ext = Path.GetExtension(outputPath).ToUpperInvariant();

				// True when no existing file was picked, meaning a new file will be created in the
				// current directory.
				bool overMode = file == null;
				//Jww書き出し
				List<string> imageFiles = null;
				// For .dwg/.dxf and .jww, the current-directory files that the exporter's
				// IsImageFile matches for this output name are collected, so the user can be
				// warned before they are replaced.
				if (ext == ".DXF" || ext == ".DWG")
				{
					var files = saveDialog.GetCurrentDirectoryFiles();
					imageFiles = new List<string>();
					foreach (var file2 in files)
					{
						if (ValleLia.Commands.DWGdirect.Export.IsImageFile(outputPath, file2.Name))
						{
							imageFiles.Add(file2.Name);
						}
					}
				}
				else if (ext == ".JWW")
				{
					var files = saveDialog.GetCurrentDirectoryFiles();
					imageFiles = new List<string>();
					foreach (var file2 in files)
					{
						if (ValleLia.Commands.JWWdirect.Export.IsImageFile(outputPath, file2.Name))
						{
							imageFiles.Add(file2.Name);
						}
					}
				}
				else if (ext == ".CEQ")
				{
					// For .ceq the companion image files are gathered as for .dwg, and a .dxf with
					// the same base name is also looked for. Example: "plan.ceq" checks for
					// "plan.dxf", case-insensitively. Declining the replace prompt shows the
					// dialog again.
					var files = saveDialog.GetCurrentDirectoryFiles();
					var name = ".dxf";

					name = Path.ChangeExtension(Path.GetFileName(outputPath), name);
					imageFiles = new List<string>();
					bool existDXF = false;
					foreach (var file2 in files)
					{
						if (ValleLia.Commands.DWGdirect.Export.IsImageFile(outputPath, file2.Name))
						{
							imageFiles.Add(file2.Name);
						}
						else if (string.Equals(file2.Name, name, StringComparison.OrdinalIgnoreCase))
						{
							existDXF = true;
						}
					}

					if (existDXF)
					{
						const string title = "名前を付けて保存";
						if (Application.MessageBox.ShowWarningYesNo($"ファイル {name} は既に存在します。\n置き換えますか？", title) != DialogResult.Yes)
						{
							continue;
						}
					}
				}

				// A new file, or any export with a companion list (even an empty one), needs a
				// writable directory. Otherwise an error is shown and the dialog reopens.
				if ((imageFiles != null || overMode) && !directory.CanWrite)
				{
					var errmsg = string.Format("{0}は、読み取り専用です。\n", directory.Name);
					errmsg += "\n" + "別の名前を指定してください。";
					Application.MessageBox.ShowError(errmsg);
					continue;
                }
                // The warning lists the matched companion files sorted by name. Yes accepts the
                // target and No reopens the dialog; with no matches the loop ends at once.
                if (imageFiles != null && imageFiles.Count >= 1)
                {
                    imageFiles.Sort();
                    var message = string.Format("{0} に付属される画像ファイルが既に存在します。", Path.GetFileName(outputPath));
                    foreach (var data in imageFiles)
                    {
                        message += "\n\t" + data;
                    }
                    message += "\n" + "保存を行うとこれらのファイルは削除または上書きされます。\n" + "よろしいですか？" + 
					"\n\n" + "削除または上書きしない場合は、「いいえ」を選択して別の名前を指定してください。";
                    if (Application.MessageBox.ShowInformationYesNo(message, "名前を付けて保存") == DialogResult.Yes)
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

			// ext is upper-cased, so every extension test is case-insensitive. Any non-native
			// extension goes through the queued export chain instead of a direct save.
			if (ext != ".REB" && ext != ".AREB")
			{
				//Temporaryフォルダにエクスポートファイルを生成するので
				//REBファイル以外はエクスポートするように変更
				OnCommand("Cmd.Drawing.UpdateExternalDocumentProperty");
				var currentDirectoryFiles = saveDialog.GetCurrentDirectoryFiles();
				if (ext == ".DXF" || ext == ".DWG")
				{
					// Index 3 or 4 (the 3D entries) selects the 3D export; indexes 1 and 2 select
					// the 2D one.
					if (saveDialog.FileTypeIndex >= 3)
					{
						GC.KeepAlive(this);
						return ExportToCloud(path, outputPath, file, directory, "Cmd.DWGdirect.Export3D", currentDirectoryFiles);
					}

					GC.KeepAlive(this);
					return ExportToCloud(path, outputPath, file, directory, "Cmd.DWGdirect.Export", currentDirectoryFiles);
				}
				else if (ext == ".JWW")
				{
					GC.KeepAlive(this);
					return ExportToCloud(path, outputPath, file, directory, "Cmd.JWWdirect.Export", currentDirectoryFiles);
				}
				else if (ext == ".CEQ")
				{
					GC.KeepAlive(this);
					return ExportToCloud(path, outputPath, file, directory, "Cmd.CEQdirect.Export", currentDirectoryFiles);
				}
				else if (ext == ".IFC" || ext == ".IFCZIP")
				{
					GC.KeepAlive(this);
					return ExportToCloud(path, outputPath, file, directory, "Cmd.IFCdirect.Export", currentDirectoryFiles);
				}
				else if (ext == ".PDF")
				{
					// Index 11 is the 3D PDF entry; index 10 is the normal PDF. Both carry the
					// extension .pdf.
					if (saveDialog.FileTypeIndex >= 11)
					{
						GC.KeepAlive(this);
						return ExportToCloud(path, outputPath, file, directory, "Cmd.DWGdirect.ExportPDF3D", currentDirectoryFiles);
					}
					else
					{
						GC.KeepAlive(this);
						return ExportToCloud(path, outputPath, file, directory, "Cmd.Drawing.ExportPDF", currentDirectoryFiles);
					}
				}
				else if (ext == ".STL")
				{
					GC.KeepAlive(this);
					return ExportToCloud(path, outputPath, file, directory, "Cmd.Drawing.STLExport", currentDirectoryFiles);
				}
				else if (ext == ".REBROLINKTOREVIT")
				{
					GC.KeepAlive(this);
					return ExportToCloud(path, outputPath, file, directory, "Cmd.RebroLink.RevitExport", currentDirectoryFiles);
				}
				else if (ext == ".RVT")
				{
					GC.KeepAlive(this);
					return ExportToCloud(path, outputPath, file, directory, "Cmd.RebroLink.BimRvExport", currentDirectoryFiles);
				}
				//サポート外のファイル
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			GC.KeepAlive(this);
			// The native format is saved directly with the chosen service key, the selected path
			// and the file or directory the dialog reported.
			return SaveToCloud(path, outputPath, file, directory);
		}

		/// <summary>
		/// オンラインストレージに名前を付けて保存を実行する
		/// </summary>
		/// <param name="enableExport">ファイルエクスポート許可</param>
		/// <returns>成功で<c>true</c> 、失敗で<c>false</c></returns>
		protected bool SaveToCloudAs(bool enableExport)
		{
			// An empty or null key from the service picker means the user cancelled.
			string key = CloudStorageSelectDialog.ShowDialog("クラウドに保存");
			if (string.IsNullOrEmpty(key))
			{
				GC.KeepAlive(this);
				return false;
			}

			return SaveToCloudAs(key, enableExport);
		}

		/// <summary>
		/// エンティティ情報からオンラインストレージに3D形式に保存する
		/// </summary>
		/// <param name="cloudStorageKey">オンラインストレージ識別キー</param>
		/// <param name="path">オンラインストレージ上でのファイルパス</param>
		/// <param name="file">IFileオブジェクト　nullの場合は指定されたパスのファイルが指す</param>
		/// <param name="directory">指定されたパスの親となるIDirectoryオブジェクト　nullの場合は指定されたパスより推測</param>
		/// <param name="exportCommand">エクスポートコマンドID</param>
		/// <param name="currentDirectoryFiles">現在ディレクトリファイル情報</param>
		/// <returns>成功で<c>true</c> 、失敗で<c>false</c></returns>
		protected bool ExportToCloud(string cloudStorageKey, string path, IFile file, IDirectory directory, string exportCommand, IFile[] currentDirectoryFiles)
		{
			// Commands are only queued here: a property update, the export into a temporary file,
			// then the upload step. StartContinuousCommand runs the chain after all of them are
			// queued.
			AddContinuousCommand("Cmd.Drawing.UpdateExternalDocumentProperty");

			var fileExtension = Path.GetExtension(path).ToUpperInvariant();

			// The temporary name is created from the target extension without its dot, e.g. ".dwg"
			// passes "dwg".
			var tempFileName =
				Application.Temporary.CreateFileName(Path.GetExtension(path).TrimStart('.'));

			// .dxf, .dwg and .ceq match the first branch, so their command is "ID|temp|basename".
			// The other listed types reach the second branch and get ".ToCloud" appended, e.g.
			// "Cmd.JWWdirect.Export.ToCloud|temp|plan".
			if (fileExtension == ".DXF" || fileExtension == ".DWG" || fileExtension == ".CEQ")
			{
				AddContinuousCommand(exportCommand + "|" + tempFileName + "|" + Path.GetFileNameWithoutExtension(path));
			}
			else if (fileExtension == ".DXF" || fileExtension == ".DWG" || fileExtension == ".JWW" || fileExtension == ".CEQ"
				|| fileExtension == ".IFC" || fileExtension == ".IFCZIP" || fileExtension == ".PDF" || fileExtension == ".STL"
				|| fileExtension == ".REBROLINKTOREVIT" || fileExtension == ".RVT")
			{
				AddContinuousCommand(exportCommand + ".ToCloud" + "|" + tempFileName + "|" + Path.GetFileNameWithoutExtension(path));
			}
			else
			{
				// Any other extension passes only the temporary file name.
				AddContinuousCommand(exportCommand + "|" + tempFileName);
			}


			//オンラインストレージにアップロード
			var param = new CommandParameters.UploadToCloudParameters();
			// The upload step receives the target location, the temporary file written by the
			// export, and the directory listing taken after the dialog.
			param.CloudStorageKey = cloudStorageKey;
			param.OutputPath = path;
			param.TempFileName = tempFileName;
			param.OutputFileExtension = fileExtension;
			param.TargetDirectory = directory;
			param.TargetFile = file;
			param.CurrentDirectoryFiles = currentDirectoryFiles;
			param.ModifiedFileNameExists = FileExistsMode.None;

			// The parameters are registered under the same ID as the queued upload command, which
			// runs after the export step.
			AddCommandParam("Doc.UploadToCloudDocument", param);
			AddContinuousCommand("Doc.UploadToCloudDocument");

			StartContinuousCommand();

			// Returns true as soon as the chain is started; the outcome of the export and the
			// upload is not reflected here.
			return true;
		}

		/// <summary>
		/// オンラインストレージ上にクラウドストレージに存在するファイルと重複がある場合は、ファイル名に「(番号)」を付与する
		/// </summary>
		/// <param name="sourceFile">該当ファイル</param>
		/// <param name="oldText">REBファイル拡張子</param>
		/// <param name="newText">変更後の拡張子</param>
		/// <param name="currentDirectoryFiles">現在ディレクトリファイル情報</param>
		/// <returns>カウントアップしたファイル名</returns>
		protected string CountUpFileNameIfCloudExists(string sourceFile, string oldText, string newText, IFile[] currentDirectoryFiles)
		{
			// Names in the current directory go into a case-sensitive set. oldText is replaced
			// with newText, and while that name is taken, a counter from 2 is appended to newText.
			// Example: "plan.reb" with ".reb"→".pdf" and "plan.pdf" taken gives "plan.pdf(2)".
			var fileList = new HashSet<string>();
			for (int i = 0; i < currentDirectoryFiles.Length; i++)
			{
				IFile file = currentDirectoryFiles[i];
				fileList.Add(file.Name);
			}

			int countUpNumber = 2;
			var result = Path.GetFileName(sourceFile).Replace(oldText, newText);
			while (fileList.Contains(result))
			{
				var newTextCountUp = newText + "(" + countUpNumber + ")";
				// If the counter reaches int.MaxValue, the plain replaced name is returned even
				// though it is taken.
				if (countUpNumber >= int.MaxValue)
				{
					return Path.GetFileName(sourceFile).Replace(oldText, newText);
				}

				countUpNumber++;
				result = Path.GetFileName(sourceFile).Replace(oldText, newTextCountUp);
			}

			return result;
		}

		/// <summary>
		/// エンティティ情報をオンラインストレージにインポートする
		/// </summary>
		/// <param name="cloudStorageKey">オンラインストレージ識別キー</param>
		/// <param name="path">オンラインストレージ上でのファイルパス</param>
		/// <param name="file">IFileオブジェクト　nullの場合は指定されたパスのファイルが指す</param>
		/// <param name="directory">指定されたパスの親となるIDirectoryオブジェクト　nullの場合は指定されたパスより推測</param>
		/// <param name="importCommand">インポートコマンド</param>
		/// <returns>成功で<c>true</c> 、失敗で<c>false</c></returns>
		protected bool ImportFromCloud(string cloudStorageKey, string path, IFile file, IDirectory directory, string importCommand)
		{
			return false;
		}
		/// <summary>
		/// エンティティ情報を既存のものと置き換えるかを尋ねたあとオンラインストレージからインポートする
		/// </summary>
		/// <param name="importType">インポートするファイルの種類</param>
		/// <param name="serviceKey">ServiceKey</param>
		/// <returns>成功で<c>true</c> 、失敗で<c>false</c></returns>
		protected bool ImportFromCloud(string importType, string serviceKey)
		{
			// Same service lookup and OAuth2 login pattern as SaveToCloudAs; an unknown service or
			// a cancelled login returns false.
			var service = CloudStorageManager.GetService(serviceKey, Application.Parameters);
			if (service == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			//OAuth2経由だと、ログインしてない場合は自動でログインダイアログを表示
			var auth2 = service as IOAuth2Client;
			if (auth2 != null)
			{
				if (OAuth2Dialog.ShowDialogIfNeedLogin(auth2, false, true) != DialogResult.OK)
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			var loadDialog = new CloudOpenFileDialog(service);
			loadDialog.Text = string.Format("{0}から読み込み", service.ServiceName);
			// Filters depend on importType; a type not listed here adds no filter at all.
			if (importType == "REB" || importType == "REBLayout")
			{
				//オンラインストレージから読み込む図面ファイルはREBファイル
				if (Application.Info.AcademicOption)
					loadDialog.Filters.Add("図面ファイル (*.areb;*.reb)", new string[] { ".areb", ".reb" });
				else
					loadDialog.Filters.Add("図面ファイル (*.reb)", new string[] { ".reb" });
			}
			else if (importType == "DWG")
			{
				loadDialog.Filters.Add("AutoCADファイル (*.dwg;*.dxf)", new string[] { ".dwg", ".dxf" });
			}
			else if (importType == "JWW")
			{
				loadDialog.Filters.Add("JWWファイル (*.jww)", new string[] { ".jww" });
			}
			else if (importType == "CEQ")
			{
				loadDialog.Filters.Add("BE-Bridgeファイル (*.ceq)", new string[] { ".ceq" });
			}
			else if (importType == "IFC")
			{
				loadDialog.Filters.Add("IFCファイル (*.ifc;*.ifczip)", new string[] { ".ifc", ".ifczip" });
			}
			else if (importType == "PDF" || importType == "Image")
			{
				loadDialog.Filters.Add("PDFファイル (*.pdf)", new string[] { ".pdf" });
				loadDialog.Filters.Add("画像ファイル (*.bmp;*.jpg;*.gif;*.tif;*.png)", new string[] { ".bmp", ".jpg", ".gif", ".tif", ".png" });
				// Both filters are present; "PDF" preselects the PDF filter (index 0) and "Image"
				// the image filter (index 1).
				loadDialog.FilterIndex = importType == "PDF" ? 0 : 1;
			}
			else if (importType == "SelectPDF")
			{
				loadDialog.Filters.Add("PDFファイル (*.pdf)", new string[] { ".pdf" });
			}
			else if (importType == "RebroLinkRevit")
			{
				loadDialog.Filters.Add("Revit専用レブロリンクファイル (*.RebroLinkFromRevit)", new string[] { ".RebroLinkFromRevit" });
			}
			else if (importType == "RebroLinkInfiPoints")
			{
				loadDialog.Filters.Add("InfiPoints専用レブロリンクファイル (*.RebroLinkFromInfiPoints)", new string[] { ".RebroLinkFromInfiPoints" });
			}
			if (Application.ModalDialog.Show(loadDialog) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return false;
			}

			string cloudStorageKey = loadDialog.CloudStorageKey;
			IFile file = loadDialog.SelectedFile;
			IDirectory directory = loadDialog.CurrentDirectory;
			// The path comes from the selected file itself, not from the dialog's key.
			string path = file.Path;
			string ext = Path.GetExtension(path).ToUpperInvariant();

			// Each import type accepts only its own extensions, and .areb is accepted for REB and
			// REBLayout only in the academic edition. A mismatch falls through to the error
			// message below.
			if (importType == "REB")
			{
				if (ext == ".REB")
				{
					GC.KeepAlive(this);
					return ImportFromCloud(cloudStorageKey, path, file, directory, "Cmd.Common.CompositeDrawing");
				}
				else if (Application.Info.AcademicOption && ext == ".AREB")
				{
					GC.KeepAlive(this);
					return ImportFromCloud(cloudStorageKey, path, file, directory, "Cmd.Common.CompositeDrawing");
				}
			}
			else if (importType == "REBLayout")
			{
				if (ext == ".REB")
				{
					GC.KeepAlive(this);
					return ImportFromCloud(cloudStorageKey, path, file, directory, "Cmd.Common.CompositeDrawing.Layout");
				}
				else if (Application.Info.AcademicOption && ext == ".AREB")
				{
					GC.KeepAlive(this);
					return ImportFromCloud(cloudStorageKey, path, file, directory, "Cmd.Common.CompositeDrawing.Layout");
				}
			}
			else if (importType == "DWG")
			{
				if ((ext == ".DWG") || (ext == ".DXF"))
				{
					GC.KeepAlive(this);
					return ImportFromCloud(cloudStorageKey, path, file, directory, "Cmd.DWGdirect.Import");
				}
			}
			else if (importType == "CEQ")
			{
				if (ext == ".CEQ")
				{
					GC.KeepAlive(this);
					return ImportFromCloud(cloudStorageKey, path, file, directory, "Cmd.CEQdirect.Import");
				}
			}
			else if (importType == "JWW")
			{
				if (ext == ".JWW")
				{
					GC.KeepAlive(this);
					return ImportFromCloud(cloudStorageKey, path, file, directory, "Cmd.JWWdirect.Import");
				}
			}
			else if (importType == "IFC")
			{
				if (ext == ".IFC" || ext == ".IFCZIP")
				{
					GC.KeepAlive(this);
					return ImportFromCloud(cloudStorageKey, path, file, directory, "Cmd.IFCdirect.Import");
				}
			}
			else if (importType == "PDF" || importType == "Image")
			{
				if (ext == ".PDF" || ext == ".BMP" || ext == ".JPG" || ext == ".GIF" || ext == ".TIF" || ext == ".PNG")
				{
					GC.KeepAlive(this);
					return ImportFromCloud(cloudStorageKey, path, file, directory, "Cmd.General.ImageCreate");
				}
			}
			else if (importType == "SelectPDF")
			{
				if (ext == ".PDF" || ext == ".BMP" || ext == ".JPG" || ext == ".GIF" || ext == ".TIF" || ext == ".PNG")
				{
					//凍結図面は画像ファイル/PDFファイルを表示するコマンドが指定されているためこちらのを呼び出す
					GC.KeepAlive(this);
					return ImportFromCloud(cloudStorageKey, path, file, directory, "Cmd.DWGdirect.ImportPDF");
				}
			}
			else if (importType == "RebroLinkRevit")
			{
				if (ext == ".REBROLINKFROMREVIT")
				{
					GC.KeepAlive(this);
					return ImportFromCloud(cloudStorageKey, path, file, directory, "Cmd.RebroLink.RevitImport");
				}
			}
			else if (importType == "RebroLinkInfiPoints")
			{
				if (ext == ".REBROLINKFROMINFIPOINTS")
				{
					GC.KeepAlive(this);
					return ImportFromCloud(cloudStorageKey, path, file, directory, "Cmd.RebroLink.XMpLantImport");
				}
			}
			// A .areb file gets a message that it was saved by the academic edition and cannot be
			// opened. Any other rejected file gets a generic message.
			if (ext == ".AREB")
			{
				Application.Message.Error(string.Format("{0}は、教育用レブロで保存された図面ファイルのため、開けません。", file.Name));
			}
			else
			{
				Application.Message.Error(string.Format("{0}は、開けません。", file.Name));
			}

			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// エンティティ情報を既存のものと置き換えるかを尋ねたあとオンラインストレージからインポートする
		/// </summary>
		/// <param name="importType">インポートするファイルの種類</param>
		/// <returns>成功で<c>true</c> 、失敗で<c>false</c></returns>
		protected bool ImportFromCloud(string importType)
		{
			// An empty or null key from the service picker means the user cancelled.
			string key = CloudStorageSelectDialog.ShowDialog("クラウドから読み込み");
			if (string.IsNullOrEmpty(key))
			{
				GC.KeepAlive(this);
				return false;
			}

			return ImportFromCloud(importType, key);
		}
	}
}
