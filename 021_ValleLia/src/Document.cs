/*
 * Connects one open drawing database to the main window and the file system. On activation it
 * moves this document's dockable panels and command ribbon page into the main form's bars. It
 * writes timed auto-backups and pre-overwrite copies into the auto-backup folder. It keeps a
 * temporary registration pair: a ".tmp" file that AppendTemporary extends, and the pre-edit
 * drawing moved next to it under the same stem. It also runs idle-time work (queued commands,
 * panel refreshes, redraw checks), resolves help topics and gathers custom-property colour-check
 * values. StartTemporary must set documentInfo.TemporaryFileName before RestartTemporary or
 * AppendTemporary do any work, since both return early while it is null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ValleLia.Commands;
using ValleLia.Commands.DWGdirect;
using ValleLia.Commands.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using SpreadsheetGear;
using ValleLia.Tools;
using ValleLia.Forms.DockingBar;
using ValleLia.Entities.Facility;
using static ValleLia.Databases.ExternalReferenceDatabases;
using ValleLia.Math;
using ValleLia.Forms.Docking;
using ValleLia.Forms;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia
{
	public partial class Document : ValleLia.Databases.Document
	{
		/// <summary>
		/// 子ウインドウのアクティブ化または非アクティブ化の通知を受け取る
		/// </summary>
		public void Activated(ChildForm childForm)
		{
			mainForm.SetStateChanged();

			// Stored before the panels and ribbon are switched over, so the rest of this method
			// runs with this window as the active one.
			activeChildForm = childForm;

			mainForm.PropertyBar.SetChildControl(propertyCommand.Panel);	// プロパティパネルをプロパティバーに移動
			
			// Viewport panel i goes into viewport bar i, so the main form needs at least as many
			// viewport bars as this document has viewport panels.
			for(int i=0;i<viewportPanels.Length;i++)
				mainForm.get_ViewportBar(i).SetChildControl(viewportPanels[i]);
			
			mainForm.LayerBar.SetChildControl(layersPanel);

			mainForm.InterferenceBar.SetChildControl(interferencePanel);
			// The interference panel's binding source is reset each time it is moved into the bar.
			interferencePanel.SetBindingSource("パネル初期化");

			mainForm.PartsSearchBar.SetChildControl(partsSearchPanel);

			mainForm.MarkerBar.SetChildControl(markerPanel);

			mainForm.ZoomBar.SetChildControl(zoomPanel);

			mainForm.EntityTreeBar.SetChildControl(entityTreePanel);

			mainForm.ProgressManagementBar.SetChildControl(progressManagementPanel);

			// With the academic option on, the room specification bar is not given this document's
			// panel and keeps whatever child it already had.
			if (!Application.Info.AcademicOption)
			{
				mainForm.RoomSpecificationBar.SetChildControl(roomSpecificationPanel);
			}

			mainForm.SmokeExhaustAreaBar.SetChildControl(smokeExhaustAreaPanel);

			// Debug panels are keyed by docking control name; a key with no matching control (the
			// indexer returns null) is skipped.
			foreach (string key in debugPanels.Keys)
			{
				DockingControl dockingControl = mainForm[key];
				if (dockingControl !=null)
					dockingControl.SetChildControl(debugPanels[key]);
			}

			mainForm.UpdateSimulationRubber();

			if (entityTreePanel.RequireUpdate)
				entityTreePanel.UpdatePanel(); // ツリーが表示された時点で再生成しないと重たくて使い物にならないので、表示された時点で再生成する。

			// Only acts when the shading form exists: it shows this database's shading document,
			// or is hidden when there is none, so it never keeps showing another document's
			// shading.
			if(this.MainForm.ShadingForm != null)
			{
				if(Database.ShadingDocument != null)
				{
					this.MainForm.ShowShadingForm(Database.ShadingDocument);
				}
				else
				{
					this.MainForm.HideShadingForm();
				}
			}
			
			// The selected page is saved first, because removing the command page below can clear
			// the selection; RestoreSelectedRibbonPage uses it as a fallback.
			BackupSelectedRibbonPage();

			const string RibbonCommandPageName = "Command";
			// Removes the command page left by whatever was active before; "Command" is the fixed
			// name under which such a page is registered.
			mainForm.Ribbon.Remove(RibbonCommandPageName);
			mainForm.VisibleRibbonWorksharingPage = IsWorksharing;
			// The active command's own page is added and selected only when the ribbon is expanded
			// and nothing else is selected.
			if (activeCommand != null && activeCommand.RibbonPage != null)
			{
				mainForm.Ribbon.Add(activeCommand.RibbonPage);
				if (!mainForm.Ribbon.IsMinimum && mainForm.Ribbon.Selected == null)
					mainForm.Ribbon.Selected = activeCommand.RibbonPage;
			}
			// If nothing is selected yet, the page saved by BackupSelectedRibbonPage is restored.
			if (!mainForm.Ribbon.IsMinimum && mainForm.Ribbon.Selected == null)
			{
				RestoreSelectedRibbonPage(null);
			}

			// The command is notified only after its ribbon page is in place.
			if (activeCommand != null)
				activeCommand.Activated();

			UpdateCurrentLayoutID();
			UpdateTracker();
		}
		
		/// <summary>
		/// （予約）
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool AutoBackup()
		{
			// Returns false without doing anything unless IsActivePropertyCommand is true.
			if ( !IsActivePropertyCommand ) { return false; }
			
			DateTime now = DateTime.Now;
			TimeSpan time = now - lastAutoBackupTime;
			// AutoBackupSpan is in minutes: with a span of 10, a call nine minutes after the last
			// backup returns false, and a call ten minutes after proceeds.
			if (time.TotalMinutes < Application.StaticSettings.AutoBackupSpan) { return false; }
			
			string str;
			string directory = Application.Directories.AutoBackup;
			// If the folder cannot be created, auto backup is switched off in the static settings
			// and the error is shown.
			if ( !Directory.Exists(directory) )
			{
				try
				{
					Directory.CreateDirectory(directory);
				}
				catch (Exception ex)
				{
					str = "自動保存を行うためのフォルダが作成できません。" + "\n";
					str += "(" + ex.Message + ")";
					str += "\n" + "自動保存をOFFにします。";
                    Application.StaticSettings.EnabledAutoBackup = false;
                    Application.MessageBox.ShowError(str);
					return false;
				}
			}
			
			string extension;
			if (Application.Info.AcademicOption) { extension = "areb"; }
			else                                 { extension = "reb"; }
			// The name has the form "~Name_yyyyMMdd_HHmm.ext". The directory string is
			// concatenated directly, so it must end with a path separator.
			string path = directory + string.Format("~{0}_{1:d4}{2:d2}{3:d2}_{4:d2}{5:d2}.{6}", documentInfo.Name, now.Year, now.Month, now.Day, now.Hour, now.Minute, extension);
			int i = 0;
			// A second backup in the same minute gets "_1", then "_2", and so on; the first unused
			// suffix is taken.
			if (File.Exists(path))
			{
				do
				{
					i++;
					path = directory + string.Format("~{0}_{1:d4}{2:d2}{3:d2}_{4:d2}{5:d2}_{6:d}.{7}", documentInfo.Name, now.Year, now.Month, now.Day, now.Hour, now.Minute, i, extension);
				}
				while (File.Exists(path));
			}
			
			bool result = false;
			
			// 自動保存中に例外（メモリ不足など）が発生してもビュアーが終了しないように
			lastAutoBackupTime = now;
			try
			{
				// The result from the database is returned as is; false also covers the exception
				// path below.
				result = database.AutoBackup(path);
			}
			catch (Exception ex)
			{
				// メモリ不足もしくはシステムエラーで、壊れたファイルが残ったら嫌なので念のため消す
				try
				{
					// Errors from the delete are swallowed so the original exception is still
					// reported.
					System.IO.File.Delete(path);
				}
				catch (Exception) {}

				string caption = "自動保存" + "（" + this.Name + "）";
				string description;
				description = "'" + this.Title + "'" + "\n" +
						"の自動保存中にメモリ不足またはシステムエラーが発生したため、バックアップファイルの作成ができません。" + "\n" +
						"（" + ex.Message + "）" + "\n" + "\n" +
						"下記の操作でメモリを解放し、図面を保存してください。" + "\n" +
						"・ＣＧウィンドウを開いている場合は、閉じてください。" + "\n" +
						"・複数の図面を開いている場合は、使用しない図面を閉じてください。" + "\n" +
						"・複数のウィンドウを開いている場合は、２つ目以降のウィンドウを閉じてください。" + "\n" +
						"・[元に戻す]アイコンのドロップダウンにある、[履歴の削除]を行ってください。" + "\n" + "\n" +
						"保存後に、レブロを再起動してください。";
				Application.MessageBox.ShowError(description, caption);
			}
			
			return result;
		}
		/// <summary>
		/// （予約）
		/// </summary>
		public void SaveBackup(string path, string name)
		{
			// Backs up only if overwrite backup is enabled, or the lower-version option is enabled
			// and the target file is an older-version file; otherwise it returns at once.
			if ((Application.StaticSettings.EnabledAutoBackupOfOverwrite == false) && 
				(Application.StaticSettings.EnabledAutoBackupOfOverwriteLowerVersion == false || DatabaseFile.IsLowerVersionFile(path) == false))
				return;	

			// 上書き先のファイルがあるか
			if ( !File.Exists(path) ) { return; }
			
			// 上書き保存した時点の前回の保存日時を取得する
			DateTime dateTimeUtc = File.GetLastWriteTime(path);

			// 自動バックアップフォルダ
			string backupDirectory = Application.Directories.AutoBackup;
			// Unlike AutoBackup, a failure to create the folder here only reports the error and
			// leaves the settings unchanged.
			if ( !Directory.Exists(backupDirectory) )
			{
				try
				{
					Directory.CreateDirectory(backupDirectory);
				}
				catch (Exception ex)
				{
					var str = "自動保存を行うためのフォルダが作成できません。" + "\n";
					str += "(" + ex.Message + ")";
					Application.MessageBox.ShowError(str);
					return;
				}
			}

			// ファイル名作成と書き込み先ファイルがすでに存在するかどうか
			string extension = Path.GetExtension(path);
			// The stamp is the existing file's last-write time from before the overwrite, which
			// File.GetLastWriteTime returns in local time. The extension keeps the target's own,
			// dot included.
			string backupPath = backupDirectory + string.Format("~{0}_{1:d4}{2:d2}{3:d2}_{4:d2}{5:d2}{6}", name, dateTimeUtc.Year, dateTimeUtc.Month, dateTimeUtc.Day, dateTimeUtc.Hour, dateTimeUtc.Minute, extension);
			int i = 0;
			// Same-minute collisions get "_1", "_2", and so on, as in AutoBackup.
			if (File.Exists(backupPath))
			{
				do
				{
					i++;
					backupPath = backupDirectory + string.Format("~{0}_{1:d4}{2:d2}{3:d2}_{4:d2}{5:d2}_{6:d}{7}", name, dateTimeUtc.Year, dateTimeUtc.Month, dateTimeUtc.Day, dateTimeUtc.Hour, dateTimeUtc.Minute, i, extension);
				}
				while (File.Exists(backupPath));
			}
			
			// ファイルを退避する
			try
			{
				// A copy failure is reported but not rethrown, so the caller's save goes on
				// without a backup.
				Application.Tools.FileCopy(path, backupPath, "保存", false, 0, 10);
			}
			catch (Exception ex)
			{
				// 書き込みに失敗した場合のエラーメッセージを表示するが、処理は続行する。
				string str = "上書き先のファイルを退避できません。" + "\n";
				str += "(" + ex.Message + ")" + "\n";
				str += "退避を行わずに保存を続行します。";
				Application.MessageBox.ShowError(str);
			}
		}
		/// <summary>
		/// 閉じるコマンド
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Closing()
		{
			// Closing is refused while any drawing panel is still painting; the caller gets false
			// and the document stays open.
			if (zoomPanel.DrawingPanel.IsPainting)
				return false;
			foreach (ValleLia.Drawing.ViewportPanel viewportPanel in viewportPanels)
			{
				if (viewportPanel.DrawingPanel.IsPainting)
					return false;
			}

			DeleteCommand(true); // アクティブコマンドが編集系コマンドの場合、ここでキャンセルにしておかないと、編集中にプロパティーパネルで「レブロを終了」すると、立ち上げなおした際に保存確認がでて、やむなく保存すると編集状態に入った状態で保存したデータを開いてしまうので、立ち上げなおすことができなってしまうという問題を解消するため。

			// When the database is not dirty, neither the scene check nor the marker check is
			// made.
			if (database.Dirty == true)
			{
				bool rebroResult = true;
				bool markerResult = true;

				// レブロビューシーンが保存されていない場合、保存を促すダイアログを開く
				if(database.Scenes.IsNeedSaveByViewer() == true)
				{
					// Yes opens the shading form by command and saves the scene, No continues
					// without saving, and Cancel aborts the close.
					DialogResult result = Application.ModalDialog.Show(new DocumentSaveCheckDialog(this.documentInfo.Title, DocumentSaveCheckDialog.SaveType.VIEWER_SCENE));
					if (result == DialogResult.Yes)
					{
						this.OnCommand("Main.ShadingForm");
						if (database.ShadingDocument != null && database.ShadingDocument.ShadingPanel  != null)
						{
							rebroResult = database.ShadingDocument.ShadingPanel.ShadingPanelSaveRebroScene(true);
						}
					}
					else if (result == DialogResult.Cancel)
					{
						// 閉じるのを中止する
						return false;
					}
				}

				// 不動産情報が保存されていない場合、保存を促すダイアログを開く
				if (database.MarkerDirty == true)
				{
					DialogResult result = Application.ModalDialog.Show(new DocumentSaveCheckDialog(this.documentInfo.Title, DocumentSaveCheckDialog.SaveType.VIEWER_MARKER));
					if (result == DialogResult.Yes)
					{
						// The command shows the marker bar before database.MarkerPanel is read for
						// saving.
						this.OnCommand("Main.MarkerBar|True");
						if (database.MarkerPanel != null)
						{
							markerResult = database.MarkerPanel.MarkerSave();
						}
					}
					else if (result == DialogResult.Cancel)
					{
						// 閉じるのを中止する
						return false;
					}
				}

				// Returns true only if each save that was asked for succeeded; a failed save keeps
				// the document open.
				return rebroResult && markerResult;

			}
			return true;
		}
		
		/// <summary>
		/// （予約）
		/// </summary>
		public void StartTemporary(string tempFileName)
		{
			// With the temporary manager disabled, the given file is deleted and documentInfo is
			// left as it was.
			if (!mainForm.EnabledTemporaryManager)
			{
				if (!string.IsNullOrEmpty(tempFileName))
				{
					File.Delete(tempFileName);
				}

				return;
			}

			DateTime now = DateTime.Now;
			
			// 仮登録名を決定する
			int delim = 0;
			// Cleared so the loop below picks a fresh name and runs at least once.
			documentInfo.TemporaryFileName = null;
			
			// 仮登録するファイルの種類（drwかjwwかSFで選択）
			string extension = GetTemporaryFileExt(tempFileName);

			while (documentInfo.TemporaryFileName == null)
			{
				string name = Application.Directories.Temporary;
				// The stem is the timestamp to the millisecond plus a two-digit counter. If the
				// "00" candidate is taken, "01" is tried next, and so on.
				name += string.Format("{0:d4}{1:d2}{2:d2}{3:d2}{4:d2}{5:d2}{6:d3}{7:d2}", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond, delim);
				delim++;

				string pathTmp = name + ".tmp";
				string pathTarget = name + "." + extension;

				// Both names must be free, because the .tmp file is the append target and the same
				// stem with the drawing extension receives the moved original.
				if (!File.Exists(pathTmp) && !File.Exists(pathTarget))
					documentInfo.TemporaryFileName = pathTmp;  // テンポラリフォルダに ".tmp" の名前はない、書き込みに使用するファイルの名前
			}
			
			// エラーフラグを下げる（以前のデータが残っている可能性があるので）
			documentInfo.TemporaryError = false;
			
			if (!string.IsNullOrEmpty(tempFileName))
			{
				// 元の図面を保存ファイルの位置に移動する
				int index = documentInfo.TemporaryFileName.Length - 3;

				// 編集前のバックアップファイル
				documentInfo.OriginalFileName = documentInfo.TemporaryFileName.Remove(index, 3) + extension;
				// The original's name is the .tmp path with its last three characters replaced by
				// the extension ("stem.tmp" becomes "stem." plus the extension). The move means
				// tempFileName no longer exists afterwards.
				File.Move(tempFileName, documentInfo.OriginalFileName);
			}
			else
			{
				// 編集前のファイルはない
				documentInfo.OriginalFileName = null;
			}
		}
		/// <summary>
		/// （予約）
		/// </summary>
		public void RestartTemporary(string tempFileName)
		{
			// No temporary session is active, so the incoming file is only deleted.
			if (documentInfo.TemporaryFileName == null)
			{
				Application.Tools.DeleteFileWithRetry(tempFileName);
				return;
			}
			
			// エラーフラグを下げる（以前のデータが残っている可能性があるので）
			documentInfo.TemporaryError = false;
			
			// 以前の仮登録データを削除する（移動でも良い）
			Application.Tools.DeleteFileWithRetry(documentInfo.TemporaryFileName);
			// An old original is deleted only if one was recorded.
			if (!string.IsNullOrEmpty(documentInfo.OriginalFileName))
			{
				Application.Tools.DeleteFileWithRetry(documentInfo.OriginalFileName);
			}

			// 仮登録するファイルの種類（drwかjwwかSFで選択）
			string extension = GetTemporaryFileExt(tempFileName);

			// Reuses the existing stem, so TemporaryFileName stays the same while the original is
			// replaced by the newly saved file.
			int index = documentInfo.TemporaryFileName.Length - 3;
			documentInfo.OriginalFileName = documentInfo.TemporaryFileName.Remove(index, 3) + extension;
			File.Move(tempFileName, documentInfo.OriginalFileName);
		}
		/// <summary>
		/// 仮登録ファイルに変更を追記する
		/// </summary>
		public void AppendTemporary()
		{
			// バックアップファイル名が設定されていない場合なにもしない
			if (documentInfo.TemporaryFileName == null) { return; }
			// エラーが発生していた場合もバックアップは行わない
			if (documentInfo.TemporaryError)
			{
				// Once an error has occurred, pending changes are cleared rather than written.
				database.ClearAppendTemporary();
				return;
			}
			try
			{
				var temporaryDb = this.database;
				// A requested reset re-saves the whole drawing instead of appending; the flag is
				// cleared first so it runs only once.
				if (temporaryDb.ResetTemporary == true)
				{
					temporaryDb.ResetTemporary = false;
					this.ResetTemporary();
					// ↓この関数ではないと保存済みレイアウトのダーティーフラグが落とせない不具合があった。
					database.ClearAppendTemporary();
					return;
				}
				// Normal path: the database appends its pending changes to the .tmp file.
				database.AppendTemporary(documentInfo.TemporaryFileName);
			}
			catch (Exception e)
			{
				// 以降の仮登録を行わないようにエラーフラグを立てる
				documentInfo.TemporaryError = true;
				
				string message;
				message = "仮登録中にメモリ不足またはシステムエラーが発生したため、仮登録ができません。" + "\n" +
						"（" + e.Message + "）" + "\n" + "\n" +
						"下記の操作でメモリを解放し、図面を保存してください。" + "\n" +
						"・ＣＧウィンドウを開いている場合は、閉じてください。" + "\n" +
						"・複数の図面を開いている場合は、使用しない図面を閉じてください。" + "\n" +
						"・複数のウィンドウを開いている場合は、２つ目以降のウィンドウを閉じてください。" + "\n" +
						"・[元に戻す]アイコンのドロップダウンにある、[履歴の削除]を行ってください。" + "\n" + "\n" +
						"保存後に、レブロを再起動してください。";
				// Shown once, because the error flag set above makes later calls return early.
				Application.MessageBox.ShowError(message, "仮登録");
			}
		}
		/// <summary>
		/// 現在の図面を保存し直して仮登録データを作り直す
		/// </summary>
		public void ResetTemporary()
		{
			// Writes a full save of the current database into a new temporary-folder file; its
			// name is read before the stream is closed.
			var stream = CreateSaveTempStream();	// テンポラリフォルダにファイルを作る
			DocumentInfo info = this.documentInfo;
			database.Save(stream, info.FileName, info.CloudStorageService, true);
			var tempFileName = stream.Name;
			stream.Close();
			// The saved file is checked for zero size before it replaces the recorded original.
			CheckFileSizeZero(tempFileName);

			// RestartTemporary deletes the old pair and moves the new file in as the original; the
			// manager is then refreshed.
			RestartTemporary(tempFileName);
			UpdateTemporaryManager();
		}
		/// <summary>
		/// アプリを停止してシステム的に一時保存用に作ったファイルを削除する
		/// </summary>
		public void CancelTemporary(bool isCompulsionDelete, bool isDirty)
		{
			// Deletion of the temporary files recorded in documentInfo is handed to
			// RecentTemporaryManager.
			RecentTemporaryManager.DeleteTemporary(documentInfo);
		}
		/// <summary>
		/// 仮登録管理を更新する
		/// </summary>
		public void UpdateTemporaryManager()
		{
			mainForm.UpdateTemporaryManager();
		}
		/// <summary>
		/// ワークシェアの初期設定
		/// </summary>
		public void StartWorksharing()
		{
			// Worksharing starts from the full list of entity IDs currently in the database.
			worksharing.Start(database.GetEntityIDs());
		}
		/// <summary>
		/// ワークシェアを終了して子ウインドウを閉じる
		/// </summary>
		public void CloseWorksharing()
		{
			worksharing.End(false);

			// With Dirty cleared, Closing skips its save prompts for this document.
			database.ResetDirty();

			// Iterates over a snapshot, so changes to childForms while windows close do not affect
			// the loop.
			ChildForm[] list = childForms.ToArray();
			foreach (ChildForm childForm in list)
			{
				childForm.Close();
			}
		}
		/// <summary>
		/// ワークシェアの保存確認
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool CheckSavedWorksharing()
		{
			bool check = worksharing.CheckSavedDocument();
			return check;
		}
		/// <summary>
		/// （予約）
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool RunIdleCommand()
		{
			// idleCommand is a first-in, first-out queue; one command is removed and run per call,
			// and true means one ran.
			if (idleCommand.Count > 0)
			{
				string commandString = idleCommand[0];
				idleCommand.RemoveAt(0);
				this.MainForm.OnCommand(commandString);
				return true;
			}
			return false;
		}
		/// <summary>
		/// （予約）
		/// </summary>
		public void Idle()
		{
			// The drawing-mode change check runs first on every idle pass.
			UpdateRedrawBySelectDrawingMode();
			
			if (activeCommand != null) { activeCommand.Idle(); }
			// Layer items are refreshed only while the panel is visible and has asked for an idle
			// update.
			if (layersPanel.Visible)
			{
				if (layersPanel.IsUpdateItemsInIdle)
				{
					layersPanel.UpdateItems();
				}
			}

			// Each pending parts-search update is applied, and the rubber band is then marked for
			// redraw so the display reflects it.
			if (partsSearchPanel.IsUpdateSearchItemOfSleeveChecksInIdle)
			{
				partsSearchPanel.UpdateSearchItemOfSleeveChecks();
				this.SetRedrawRubber();
			}

			if (partsSearchPanel.IsUpdateSearchItemOfFireCompartmentChecksInIdle)
			{
				partsSearchPanel.UpdateSearchItemOfFireCompartmentChecks();
				this.SetRedrawRubber();
			}

			entityTreePanel.UpdateStatus();

			if (Application.Info.SerialNumber == 31034 && !string.IsNullOrEmpty(documentInfo.OriginalFileName))
			{
				crackingException = true; // クラック検出
			}

			// One-shot report: the flag is cleared at once. An elapsed time of 1234.56 seconds
			// prints as "1,234.6".
			if (benchmark)
			{
				benchmark = false;
				Application.Message.Normal("クリック：{0:#,##0.#}秒", (DateTime.Now - benchmarkStartTime).TotalSeconds);
			}
		}
		/// <summary>
		/// （予約）
		/// </summary>
		public void UpdateRedrawBySelectDrawingMode()
		{
			DrawingMode newSelectDrawingMode = this.SelectDrawingMode;
			bool newDrawDisableColorByDrawingMode = this.DrawDisableColorByDrawingMode;

			// The last values are cached, so the layout is redrawn only when the mode or the
			// disable-colour flag actually changes.
			if ( newSelectDrawingMode != lastSelectDrawingMode || newDrawDisableColorByDrawingMode != lastDrawDisableColorByDrawingMode )
			{
				lastSelectDrawingMode = newSelectDrawingMode;
				lastDrawDisableColorByDrawingMode = newDrawDisableColorByDrawingMode;
				SetRedrawLayout();
			}
		}
	
		#region IMainFormActivity メンバ

		/// <summary>
		/// （予約）
		/// </summary>
		public void Print(DrawingResource drawingResource)
		{
			database.Print(drawingResource);
		}
		/// <summary>
		/// （予約）
		/// </summary>
		public string GetHelpTopic()
		{
			if (activeViewport != null)
			{
				string value = null;
				
				// Only these three hot buttons map to topics. Any other button falls through to
				// the active command, and the shading-position and tracker branches are skipped.
				switch (activeViewport.HotButton)
				{
					case Viewport.HotButtonFlags.RESIZE           : value = "Cmd.Drawing.ViewportResize";                break;
					case Viewport.HotButtonFlags.LOCK             : value = activeViewport.Lock ? "Cmd.Drawing.ViewportLock.Reset" : "Cmd.Drawing.ViewportLock"; break;
					case Viewport.HotButtonFlags.SHOW_ALL         : value = "Cmd.Drawing.SectionViewMarkActivate";       break;
				}
				
				if (value != null) { return value; }
			}
			else if (activeShadingPositionViewport != null)
			{
				return "Main.ShowShadingPosition";
			}
			else if (activeTracker != null && !string.IsNullOrEmpty(activeTracker.Command))
			{
				char[] delim = { '|' };
				// A tracker command such as "Key|args" is split on '|', and only the part before
				// the first '|' is used as the lookup key.
				string[] strs = activeTracker.Command.Split(delim);
				if (!string.IsNullOrEmpty(strs[0]))
				{
					if (Application.CommandInfos != null)
					{
						string key = strs[0];
						CommandInfo info = Application.CommandInfos[key];
						if (info != null) { return info.HelpTopic; }
					}
					// Without command infos or a matching entry, the raw key itself is returned as
					// the topic.
					return strs[0];
				}
			}

			// The property command is excluded; if no other source applies, the result is null.
			if (activeCommand != null && activeCommand != propertyCommand)
			{
				if (Application.CommandInfos != null)
				{
					CommandInfo info = Application.CommandInfos[activeCommand.ID];
					if (info != null) { return info.HelpTopic; }
				}
				return activeCommand.ID;
			}
			
			return null;
		}
		/// <summary>
		/// （設定の変更）
		/// </summary>
		public void OptionSettingsChanged()
		{
			if (activeCommand != null) { activeCommand.OptionSettingsChanged(); }
		}
		/// <summary>
		/// 色分けによるチェック設定
		/// </summary>
		public void UpdateHvacMeasurePanel()
		{
			if (hvacMeasurePanel != null) hvacMeasurePanel.UpdateHvacMeasurePanel();
		}
		/// <summary>
		/// 色分けにるチェックに使用する、カスタムプロパティ設定を取得する
		/// </summary>
		public CheckCustomPropertyColorSettings GetColorSettings()
		{
			var result = new CheckCustomPropertyColorSettings();

			// Each external setting is replaced by one holding the values found in the external
			// databases.
			CheckCustomPropertyColorSettings externalSettings = database.GetExternalReferenceCustomPropertyColorSetting();
			foreach (CheckCustomPropertyColorSetting setting in externalSettings)
			{
				var newSetting = GetExternalCustomPropertyValueList(setting);
				externalSettings.SetCheckCustomPropertyColorSetting(newSetting, true);
			}

			// Settings for this database are built from its own custom-property settings and
			// filled the same way.
			CheckCustomPropertyColorSettings settings = new CheckCustomPropertyColorSettings(database.CustomPropertySettings);

			foreach (CheckCustomPropertyColorSetting setting in settings)
			{
				var newSetting = GetCustomPropertyValueList(setting);
				settings.SetCheckCustomPropertyColorSetting(newSetting, true);
			}
			
			// External settings are merged in before this database's own settings.
			result.Marge(externalSettings, false);
			result.Marge(settings, false);

			return result;
		}
		/// <summary>
		/// 色分けにるチェックに使用する自身のカスタムプロパティの値一覧を取得する
		/// </summary>
		public CheckCustomPropertyColorSetting GetCustomPropertyValueList(CheckCustomPropertyColorSetting setting)
		{
			CheckCustomPropertyColorSetting result = new CheckCustomPropertyColorSetting(setting.PropertyID);

			foreach (Entity entity in database.get_Entities(typeof(Entity)))
			{
				// The category and property names come from the setting's PropertyID. Each entity
				// with a non-empty value adds one entry, so a value shared by several entities is
				// added once per entity unless Add merges them.
				string category = CustomPropertySetting.ToCategoryName(setting.PropertyID);
				string property = CustomPropertySetting.ToPropertyName(setting.PropertyID);
				string customProperty = entity.get_CustomProperty(category, property);

				if (!string.IsNullOrEmpty(customProperty))
				{
					result.Add(new CheckCustomPropertyColorData { Name = customProperty });
				}
			}
			return result;
		}
		/// <summary>
		/// 色分けチェックに使用するカスタムプロパティの値一覧を取得する（外部参照より）
		/// </summary>
		public CheckCustomPropertyColorSetting GetExternalCustomPropertyValueList(CheckCustomPropertyColorSetting setting)
		{
			CheckCustomPropertyColorSetting result = new CheckCustomPropertyColorSetting(setting.PropertyID);

			foreach (Item externalReferenceDatabase in database.ExternalReferenceDatabases)
			{
				// External databases without a check-mode setting or custom-property settings
				// contribute no values.
				if (externalReferenceDatabase.Database.CheckModeSetting == null || externalReferenceDatabase.Database.CustomPropertySettings == null)
				{
					continue;
				}
				foreach (Entity entity in externalReferenceDatabase.Database.get_Entities(typeof(Entity)))
				{
					string category = CustomPropertySetting.ToCategoryName(setting.PropertyID);
					string property = CustomPropertySetting.ToPropertyName(setting.PropertyID);
					string customProperty = entity.get_CustomProperty(category, property);

					if (!string.IsNullOrEmpty(customProperty))
					{
						result.Add(new CheckCustomPropertyColorData { Name = customProperty });
					}
				}
			}
			return result;
		}
		#endregion
	}
}
