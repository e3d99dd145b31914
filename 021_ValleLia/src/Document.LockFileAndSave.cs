using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Tools;

namespace ValleLia
{
	public partial class Document : Databases.Document
	{
		/// <summary>
		/// 外部プロパティのプロパティ名カテゴリ設定（指定色そのまま）あるものだけ取得
		/// </summary>
		/// <param name="propertyName">フラットカテゴリ名（@～@）は含まないこと</param>
		public CheckCustomPropertyColorSetting GetExternalPropertyColorSetting(string propertyName)
		{
			// The returned setting always carries the requested property name; entries are added
			// only from databases whose category setting is of the property-name type.
			var setting = new CheckCustomPropertyColorSetting(propertyName);

			// The category is resolved once from the main database's external properties and is
			// reused below to look up each external reference's own setting.
			var category = ExternalProperties.ToCategory(propertyName);
			ExternalPropertySetting extcs = database.ExternalPropertySettings.GetSetting(this, category);
			if (extcs != null
			&& extcs.CategoryType == ExternalPropertyCategoryType.PropertyName)
			{
				// Every entity is visited, and each non-empty value of the property becomes one
				// colour entry, so entities sharing a value each call Add with that same name.
				foreach (Entity entity in database.get_Entities(typeof(Entity)))
				{
					//プロパティ名のみ取得
					string name = entity.get_ExternalProperty(propertyName);
					if (!string.IsNullOrEmpty(name)) 
					{
						var property = new CheckCustomPropertyColorData();
						property.Name = name;
						setting.Add(property);
					}
				}
			}

			// 外部参照から取得
			foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
			{
				// External reference databases are checked independently: a reference can
				// contribute names even when the main database has no property-name setting for
				// this category.
				ExternalPropertySetting extcs2 = item.Database.ExternalPropertySettings.GetSetting(this, category);
				if (extcs2 != null 
				&& extcs2.CategoryType == ExternalPropertyCategoryType.PropertyName) 
				{ 
					foreach (Entity entity in item.Database.get_Entities(typeof(Entity))) 
					{
						//プロパティ名のみ取得
						string name = entity.get_ExternalProperty(propertyName);
						if (!string.IsNullOrEmpty(name))
						{
							var property = new CheckCustomPropertyColorData();
							property.Name = name;
							setting.Add(property);
						}
					}
				}
			}
			// Keeps this document reachable until this point so it cannot be collected while the
			// database calls above are still running; the same call ends most methods here.
			GC.KeepAlive(this);
			return setting;
		}

		public CheckCaltaNoBIMColorSettings GetCheckCaltaNoBIMColorSettings()
		{
			// The main database's settings form the base, and each external reference's settings
			// are then merged into it.
			CheckCaltaNoBIMColorSettings setting = new CheckCaltaNoBIMColorSettings(database.CaltaNoBimProperties);
			
			if (database.ExternalReferenceDatabases != null && database.ExternalReferenceDatabases.Count > 0)
			{
				foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
				{
					if (item.Database.CaltaNoBimProperties != null && item.Database.CaltaNoBimProperties != null)
					{
						CheckCaltaNoBIMColorSettings settingExternal = new CheckCaltaNoBIMColorSettings(item.Database.CaltaNoBimProperties);
						setting.Marge(settingExternal, false);
					}
				}
				GC.KeepAlive(this);
				return setting;
			}
			GC.KeepAlive(this);
			return setting;
		}

		public void ResetPropertyEntityID()
		{
			propertyCommand.ResetEntityID();
			GC.KeepAlive(this);
		}

		public void UpdatePropertyPanel()
		{
			propertyCommand.UpdateButton();
			GC.KeepAlive(this);
		}

		public void UpdateInterferencePanel()
		{
			interferencePanel.UpdateButton();
			GC.KeepAlive(this);
		}

		public void ViewportScrollCommand(DrawingPanel drawingPanel, string cmd)
		{
		}

		/// <param name="centerMode">コマンド実行の場合は、パネルの中心に表示する</param>
		public void ShowZoomBar(DrawingPanel drawingPanel, bool centerMode)
		{
			const string ScaleName = "ZoomBarScale";
			const string MouseMowName = "ZoomBarMouseMove";

			//全体ズームの倍率を取得
			float scale = Application.Settings.GetSingle(ScaleName, 10.00f);
			//ズーム時にマウスカーソルを移動させるか
			bool isMouseMove = Application.Settings.GetBoolean(MouseMowName, false);

			// Panel choice, in order of priority: the active panel, then the passed panel, then
			// the panel under the mouse when not in centre mode.
			DrawingPanel drawing_panel = ActiveDrawingPanel;

			if (drawingPanel != null)
			{
				drawing_panel = drawingPanel;
			}
			// The screen position is captured before any command runs, so later steps place the
			// zoom at where the mouse was when the call began.
			Point mouse_point = Control.MousePosition;
			//コマンド実行の場合は、パネルの中心を対象にする
			if (!centerMode)
			{
				//マウスのあるベースビューに表示
				if (mainForm.MouseEnterPanel is DrawingPanel panel)
				{
					drawing_panel = panel;
				}
			}
			if (drawing_panel == null)
			{	//アクティブなパネルが無い場合
				GC.KeepAlive(this);
				return;
			}
			// A viewport bar panel cannot be the source of a zoom bar, so nothing is shown for it.
			if (drawing_panel.IsViewportBar)
			{
				GC.KeepAlive(this);
				return;
			}
			CommandStatus commandStatus = new CommandStatus();
			string name;

			name = "Main.ZoomBar";
			// The zoom bar command is queried first and invoked only when it is disabled or
			// unchecked, which turns the bar on without toggling it off when it is already shown.
			Application.MainForm.OnCommandStatus(name, commandStatus);
			if ((!commandStatus.Enabled) || (!commandStatus.Checked))
			{
				name = "Main.ZoomBar";
				Application.MainForm.OnCommand(name);
			}
			// The mouse position is used as the zoom centre only when it falls inside the panel;
			// otherwise the panel's centre is used.
			Point local_point = drawing_panel.PointToClient(mouse_point);
			//コマンド実行の場合、またはマウスがパネル外の場合は、パネルの中心に表示する
			if (centerMode || !drawing_panel.Bounds.Contains(local_point))
			{
				local_point.X = drawing_panel.Location.X + drawing_panel.Width / 2;
				local_point.Y = drawing_panel.Location.Y + drawing_panel.Height / 2;
			}
			var point = drawing_panel.PointToPaper(local_point);
			if (zoomPanel.Visible && zoomPanel.Parent != null && zoomPanel.Parent.Parent != null)
			{
				// Repaints the zoom panel's grandparent container before the layout is switched,
				// but only when the panel is already visible and attached.
				zoomPanel.Parent.Parent.Update();
			}
			// The previous layout must be deactivated before the zoom panel takes the new layout
			// ID, and the new one activated afterwards, so only one layout at a time is bound to
			// the zoom panel.
			DeactiveLayout(zoomPanel.DrawingPanel.LayoutID);
			zoomPanel.DrawingPanel.LayoutID = drawing_panel.LayoutID;
			// The drawing range is the source panel's ratio times the configured scale, for
			// example a ratio of 2 with the default scale of 10 gives a range of 20.
			float range = (float)((double)drawing_panel.Ratio * scale);
			zoomPanel.SetDrawRange(point, range);
			ActiveLayout(zoomPanel.DrawingPanel.LayoutID);
			zoomPanel.Enabled = true;
			//ZoomBar表示時のマウスコントロールで表示位置がわかるように修正
			zoomPanel.DrawingPanel.Focus();
			if (isMouseMove)
			{
				// When the cursor-move setting is on, the cursor is placed at the centre of the
				// zoom panel in screen coordinates.
				Rectangle rectangle = zoomPanel.ClientRectangle;
				var screen_point = new Point(rectangle.X + rectangle.Width / 2, rectangle.Y + rectangle.Height / 2);
				Cursor.Position = zoomPanel.PointToScreen(screen_point);
			}
			GC.KeepAlive(this);
		}

		public void DeactiveZoomPanel()
		{
			// Resetting the layout ID to 0 after deactivation detaches the zoom panel from any
			// layout until the next ShowZoomBar call.
			DeactiveLayout(zoomPanel.DrawingPanel.LayoutID);
			zoomPanel.DrawingPanel.LayoutID = 0;
			zoomPanel.Enabled = false;
			GC.KeepAlive(this);
		}

		public void DeactiveViewportPanel(int no)
		{
			database.DeactiveViewportBar(no);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// プロパティーパネルの選択エンティティーの一覧から、選択エンティティーを解除するコマンド
		/// </summary>
		public void ClearSelectedEntityFromLayersPanel()
		{
			if (IsActivePropertyCommand)
			{
				// The flag is raised only for the duration of the delete, so the layers panel list
				// is not rebuilt while the selection is being removed, and is cleared again
				// afterwards.
				propertyCommand.NotUpdateSelectedItemsOfLayersPanel = true;
				DeleteCommand(false);
				propertyCommand.NotUpdateSelectedItemsOfLayersPanel = false;
			}
		}
		
		/// <summary>
		/// プロパティーパネルの選択エンティティーの一覧を更新する関数
		/// </summary>
		public void UpdateSelectedItemsOfLayersPanel()
		{
			if (IsActivePropertyCommand)
			{
				propertyCommand.UpdateSelectedItemsOfLayersPanel(false);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ビューポートバーの半透明モードを更新する
		/// </summary>
		public void UpdateAlphaModeOfViewportBar()
		{
			// Only viewport bars that are in shading mode take the global alpha mode; each one
			// updated is also marked for redraw through its viewport bar layout ID.
			for (int no = 0; no < viewportPanels.Length; no++)
			{
				if (ViewportBarIsShading(no))
				{
					database.GetShadingDocumentOfViewportBar(no).Settings.AlphaMode = Application.StaticSettings.AlphaModeOfViewportBar;
					SetUpdateDrawEntity(Layout.ToViewportBarID(no));
				}
			}
			GC.KeepAlive(this);
		}


		public static string ToLockFileName(string filename)
		{
			// The lock file sits next to the drawing, named with a "$$$$" prefix, the base name,
			// and a "~" followed by the temporary extension, so "dir\plan.ext" becomes
			// "dir\$$$$plan.~" plus that extension.
			string dirPath = Path.GetDirectoryName(filename);
			string name = Path.GetFileNameWithoutExtension(filename);
			string ttt_extention = GetTemporaryFileExt(filename);
			string ttt = "~";
			return Path.Combine(dirPath, "$$$$" + name + "." + ttt+ ttt_extention);
		}

		/// <summary>
		/// Answers whether this running instance owns the lock: true only when the lock file exists
		/// and its first stored string equals this instance's GUID; unreadable or missing files
		/// give false.
		/// </summary>
		public static bool IsLockingFile(string filename)
		{
			filename = ToLockFileName(filename);
			if (File.Exists(filename))
			{
				try
				{
					// The lock file layout is four length-prefixed strings written by
					// CreateLockFile: GUID, machine name, user name, account name.
					BinaryReader reader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read));
					string guid = reader.ReadString();
					reader.Close();
					if (guid == Application.InternetInfos.GUID)
					{
						return true;
					}
				}
				catch (Exception)
				{
				}
			}
			return false;
		}

		/// <summary>
		/// The mirror of IsLockingFile: true only when a readable lock file belongs to another
		/// instance, and the ref arguments are filled from it for display.
		/// </summary>
		public static bool IsLockedFile(string filename, ref string machineName, ref string userName)
		{
			filename = ToLockFileName(filename);
			if (File.Exists(filename))
			{
				try
				{
					BinaryReader reader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read));
					string guid = reader.ReadString();
					machineName = reader.ReadString();
					userName = reader.ReadString();
					string accountName = reader.ReadString();
					reader.Close();
					// The display name combines both names, for example user "A" and account "B"
					// give "A , B"; with no user name the account name alone is used.
					if (!string.IsNullOrEmpty(userName))
					{
						if (!string.IsNullOrEmpty(accountName))
						{
							userName += $" , {accountName}";
						}
					}
					else
					{
						userName = accountName;
					}
					// The names are filled in even when the lock is this instance's own, but the
					// method then returns false.
					if (guid != Application.InternetInfos.GUID)
					{
						return true;
					}
				}
				catch (Exception)
				{
				}
			}
			return false;
		}

		public static void CreateLockFile(string filename)
		{
			// Does nothing when this instance already holds the lock; any existing lock file at
			// this point belongs to someone else or could not be read, so creation fails with an
			// IOException.
			if (!IsLockingFile(filename))
			{
				filename = ToLockFileName(filename);
				if (File.Exists(filename)) 
				{
					throw new IOException("CreateLockFile Error");
				}
				// CreateNew also throws if another process creates the lock file between the
				// existence check and this open.
				var stream = File.Open(filename, FileMode.CreateNew, FileAccess.Write, FileShare.None);
				var writer = new BinaryWriter(stream);
				writer.Write(Application.InternetInfos.GUID);
				writer.Write(Application.MachineInfo.MachineName);
				writer.Write(Application.MachineInfo.UserName);
				writer.Write(Application.MachineInfo.AccountName);
				writer.Close();
				File.SetAttributes(filename, FileAttributes.Hidden);
			}
		}

		public static void DeleteLockFile(string filename)
		{
			// Only a lock owned by this instance is removed, so another user's lock file is never
			// deleted here.
			if (IsLockingFile(filename))
			{
				filename = ToLockFileName(filename);
				Application.Tools.DeleteFileWithRetry(filename);
			}
		}

		/// <summary>
		/// Returns a read-shared stream that keeps the drawing open plus an own lock file; null
		/// means locking failed and the caller treats the drawing as read-only.
		/// </summary>
		protected FileStream LockStream(string filename)
		{
			// ファイルを読み取り共有モードで開く
			FileStream fileStream = null;
			try
			{
				fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
				CreateLockFile(filename);
			}
			catch (Exception e)
			{
				Application.MessageBox.ShowError($"ファイルのロックでエラーが発生しました。\n({e.Message})\n\n現在の図面は読み取り専用になります。", "ファイルのロック");
				if (fileStream != null)
				{
					fileStream.Close();
					fileStream = null;
				}
				// Cleans up a lock file that may already have been created before the failure;
				// DeleteLockFile removes it only if it is this instance's.
				DeleteLockFile(filename);
			}
			GC.KeepAlive(this);
			return fileStream;
		}

		protected FileStream LockStream(FileStream stream)
		{
			// The name must be taken before closing, then the file is reopened and locked through
			// the string overload.
			string filename = stream.Name;
			stream.Close();
			GC.KeepAlive(this);
			return LockStream(filename);
		}

		protected FileStream LockStreamOfOpenFile(string filename, ref bool readOnly)
		{
			// Decision order: a read-only file, then a file locked by someone else, then an
			// exclusive-open probe; each path either returns a read-only stream after the user
			// agrees or returns null.
			readOnly = false;

			// ファイルを開く
			FileStream fileStream;
			FileInfo fileInfo = null;
			try
			{
				fileInfo = new FileInfo(filename);
			}
			catch (Exception e)
			{
				Application.MessageBox.ShowError(e.Message, "開く");
				return null;
			}

			fileStream = null;

			// 読み込み専用?
			if (fileInfo.IsReadOnly && fileInfo.Exists)
			{
				string message = $"{filename}は、読み取り専用です。\n";
				message += "読み取り専用で開きますか？";
				if (Application.MessageBox.ShowWarningYesNo(message, "開く") != DialogResult.Yes)
				{
					GC.KeepAlive(this);
					return null;
				}
				try
				{
					fileStream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
				}
				catch (Exception e)
				{
					Application.MessageBox.ShowError(e.Message, "開く");
					return null;
				}
				readOnly = true;
				return fileStream;
			}

			string machineName = null;
			string userName = null;

			// 編集中？
			machineName = null;
			userName = null;
			if (IsLockedFile(filename, ref machineName, ref userName))
			{
				string message = $"{filename} は、下記のユーザーで使用されています。\nコンピューター名：{machineName}\nユーザー名：{userName}\n";
				message += "\n" + "読み取り専用で開きますか？";
				if (Application.MessageBox.ShowWarningYesNo(message, "開く") != DialogResult.Yes)
				{
					GC.KeepAlive(this);
					return null;
				}
				try
				{
					fileStream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
				}
				catch (Exception e)
				{
					Application.MessageBox.ShowError(e.Message, "開く");
					return null;
				}
				readOnly = true;
				return fileStream;
			}

			// 排他で開けることを確認してから、読み取り共有で開き直す
			try
			{
				// The exclusive read-write open proves that no other process has the file open and
				// that it is writable; it is closed at once and replaced by a read-shared stream
				// held while editing.
				fileStream = fileInfo.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);

				try
				{
					fileStream.Close();
					fileStream = null;
					fileStream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read);

					try
					{
						// If the lock file cannot be created the user may still continue
						// read-only, and the stream opened above is kept.
						CreateLockFile(filename);
					}
					catch (Exception)
					{
						string message = $"{filename} は、下記のユーザーで使用されています。\nコンピューター名：{machineName}\nユーザー名：{userName}\n";
						message += "\n" + "読み取り専用で開きますか？";
						if (Application.MessageBox.ShowWarningYesNo(message, "開く") != DialogResult.Yes)
						{
							fileStream?.Close();
							GC.KeepAlive(this);
							return null;
						}
						readOnly = true;
					}
				}
				catch (Exception e)
				{
					Application.MessageBox.ShowError(e.Message, "開く");
					fileStream?.Close();
					GC.KeepAlive(this);
					return null;
				}
			}
			catch (Exception)
			{
				// Reached when the exclusive probe fails; a plain read-shared open is tried and,
				// if the user agrees, the drawing opens read-only.
				try
				{
					fileStream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
				}
				catch (Exception e)
				{
					Application.MessageBox.ShowError(e.Message, "開く");
					GC.KeepAlive(this);
					return null;
				}

				string message = $"{filename}は、使用中かアクセス権がありません。\n";
				message += "読み取り専用で開きますか？";
				if (Application.MessageBox.ShowWarningYesNo(message, "開く") != DialogResult.Yes)
				{
					fileStream.Close();
					GC.KeepAlive(this);
					return null;
				}
				readOnly = true;
				return fileStream;
			}

			return fileStream;
		}

		/// <summary>
		/// Restoring only locks a file that exists and is not read-only; every other case and any
		/// failure returns null without asking the user.
		/// </summary>
		protected FileStream LockStreamOfRestoreFile(string filename)
		{
			// ファイルを開く
			FileStream fileStream;
			FileInfo fileInfo = null;
			try
			{
				fileInfo = new FileInfo(filename);
			}
			catch (Exception e)
			{
				Application.MessageBox.ShowError($"ファイルのロックでエラーが発生しました。\n({e.Message})\n\n現在の図面は読み取り専用になります。", "復元");
				return null;
			}

			fileStream = null;

			if (fileInfo.Exists && !fileInfo.IsReadOnly)
			{
				// 排他で開けることを確認してから、読み取り共有で開き直す
				try
				{
					// Same exclusive probe as when opening; when the probe itself fails the method
					// returns null silently, while a failure after it reports the error.
					fileStream = fileInfo.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);

					try
					{
						fileStream.Close();
						fileStream = null;
						fileStream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
						CreateLockFile(filename);
					}
					catch (Exception e)
					{
						Application.MessageBox.ShowError($"ファイルのロックでエラーが発生しました。\n({e.Message})\n\n現在の図面は読み取り専用になります。", "復元");
						fileStream?.Close();
						return null;
					}
				}
				catch (Exception)
				{
					return null;
				}
				GC.KeepAlive(this);
				return fileStream;
			}
			GC.KeepAlive(this);
			return null;
		}

		protected void UnlockStream(FileStream stream, bool leaveLockFile)
		{
			// Passing true closes the stream but keeps the lock file, which Save uses to keep a
			// file locked when it rewrites that same path.
			if (!leaveLockFile)
			{
				DeleteLockFile(stream.Name);
			}
			stream.Close();
			GC.KeepAlive(this);
		}

		protected string GetTempFileName()
		{
			string filename = null;
			int counter = 0;

			// The time is taken once so only the counter changes between attempts; names are 17
			// digits of date and time plus a counter of at least two digits, for example counter 0
			// then 1, until a name that does not exist is found.
			DateTime time = DateTime.Now;

			while (filename == null)
			{
				filename = Application.Directories.Temporary;
				filename += string.Format("{0:d4}{1:d2}{2:d2}{3:d2}{4:d2}{5:d2}{6:d3}{7:d2}.rebtmp",
					time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, time.Millisecond, counter);
				++counter;
				if (File.Exists(filename))
				{
					filename = null;
				}
			}
			GC.KeepAlive(this);
			return filename;
		}

		protected FileStream CreateSaveTempStream()
		{
			FileInfo info = new FileInfo(GetTempFileName());
			// FileMode.Create truncates any file already at the name, and FileShare.None keeps
			// other processes out while the save is written.
			var ret = info.Open(FileMode.Create, FileAccess.Write, FileShare.None);
			GC.KeepAlive(this);
			return ret;
		}

		protected FileStream CreateOpenTempStream(string filename, bool progress)
		{
			string tempFilename = GetTempFileName();

			FileStream tempFileStream = null;

			try
			{
				// The copy runs with progress from 0 to 15; a false result means the copy was
				// cancelled and nothing is opened.
				if (!Application.Tools.FileCopy(filename, tempFilename, "開く", true, 0, 15))
				{
					Application.Message.Warning($"開く({filename})が中止されました");
					return null;
				}
				// Giving the copy the source's last write time lets later code read the original
				// file time from the temporary copy.
				DateTime dt = File.GetLastWriteTime(filename);
				File.SetLastWriteTime(tempFilename, dt);
				FileInfo info = new FileInfo(tempFilename);
				tempFileStream = info.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
			}
			catch (Exception e)
			{
				Application.MessageBox.ShowError($"一時ファイルの作成ができません。\n({e.Message})", "開く");
				return null;
			}
			GC.KeepAlive(this);
			return tempFileStream;
		}

		protected void CheckFileSizeZero(string filename)
		{
			string message;
			FileInfo fileInfo = new FileInfo(filename);
			// Throws an IOException rather than returning, so a zero-length write stops the
			// calling save before the following steps run.
			if (fileInfo.Length == 0)
			{
				message = $"保存したファイルのサイズが０になっています。\r\n" +
						$"({filename})";
				throw new IOException(message);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The database is first written to a temporary file, then copied into the target, so a
		/// failed write leaves a checked temporary copy rather than only a partly written target.
		/// </summary>
		protected bool Save(string filename)
		{
			if (!DeleteNotUsed())
			{
				return false;
			}

			string machineName = null;
			string userName = null;
			// Saving over a file locked by another instance is refused so their lock is not
			// overwritten.
			if (IsLockedFile(filename, ref machineName, ref userName))
			{
				string message = $"{filename} は、下記のユーザーで使用されています。\nコンピューター名：{machineName}\nユーザー名：{userName}\n";
				message += "\n" +
						"別の名前を指定してください。";
				Application.MessageBox.ShowError(message);
				GC.KeepAlive(this);
				return false;
			}
			// 保存する
			SaveBackup(filename, Path.GetFileNameWithoutExtension(filename));

			// When saving to the file already held, the lock file is kept so the path stays locked
			// between closing the old stream and relocking below.
			bool leaveLockFile = false;
			if (fileStream != null)
			{
				leaveLockFile = (fileStream.Name == filename);
				UnlockStream(fileStream, leaveLockFile);
				fileStream = null;
			}

			FileStream outputFileStream = null;
			try
			{
				FileInfo info = new FileInfo(filename);
				// The target is created or truncated before the database is written; if this
				// fails, a lock file kept above is removed because no stream holds the file any
				// more.
				outputFileStream = info.Open(FileMode.Create, FileAccess.Write, FileShare.None);
			}
			catch (Exception e)
			{
				Application.MessageBox.ShowError($"保存ファイル({filename})の作成ができません。\n({e.Message})");
				if (leaveLockFile)
				{
					DeleteLockFile(filename);
				}
				return false;
			}

			FileStream tempFileStream = CreateSaveTempStream();

			string tempFilename = tempFileStream.Name;
			FileStream inputFileStream = null;
			try
			{
				database.Save(tempFileStream, filename, null);

				tempFileStream.Close();
				// The temporary file must be closed before its size is checked and before it is
				// reopened for reading.
				CheckFileSizeZero(tempFilename);

				inputFileStream = new FileStream(tempFilename, FileMode.Open, FileAccess.Read, FileShare.Read);
				// Copying the temporary file into the target reports progress from 90 to 100.
				Application.Tools.FileCopy(inputFileStream, outputFileStream, "保存", false, 90, 100);
			}
			finally
			{
				// Closing all three streams in finally means a failure in writing or copying still
				// releases the target and temporary files before the exception leaves the method.
				tempFileStream.Close();
				inputFileStream?.Close();
				outputFileStream.Close();
			}

			DateTime dt = File.GetLastWriteTime(filename);
			// The temporary file takes the target's new write time so both carry the same time
			// after the copy.
			File.SetLastWriteTime(tempFilename, dt);
			CheckFileSizeZero(filename);
			Application.Tools.FileCopyCheck(tempFilename, filename);

			DateTime now = DateTime.Now;
			// A completed save counts as a backup point for the automatic backup timer.
			lastAutoBackupTime = now;

			// Records whether worksharing was ended, because that decides below whether the
			// temporary manager is restarted or started anew.
			bool changedToAloneMode = false;
			if (IsWorksharing)
			{
				EndTemporaryWorksharing();
				worksharing.End(true);
				worksharing = null;
				mainForm.VisibleRibbonWorksharingPage = false;
				changedToAloneMode = true;
			}

			//クラウドストレージ上のファイルをロック解除
			if (!string.IsNullOrEmpty(documentInfo.CloudStorageService) && !string.IsNullOrEmpty(documentInfo.CloudStoragePath))
			{
				DocumentInfo info = documentInfo;
				string sPath = info.CloudStoragePath;
				string sService = info.CloudStorageService;

				if (!CloudStorageFileManager.UnlockFile(sService, sPath, false))
				{
					Application.MessageBox.ShowError("ファイルのロック解除に失敗しました。");
				}
			}

			documentInfo.Name = Path.GetFileNameWithoutExtension(filename);
			string arg = documentInfo.Name;
			string str = string.Format("{0} ({1})", arg, Path.GetDirectoryName(filename));
			documentInfo.Title = str;
			documentInfo.FileName = filename;
			documentInfo.ImportFileName = null;
			documentInfo.LoadFileName = filename;
			documentInfo.ReadOnly = false;
			documentInfo.CloudStorageService = null;
			documentInfo.CloudStoragePath = null;
			documentInfo.CloudStorageHash = null;

			// The saved file is locked again for editing; if that fails the document becomes
			// read-only and its title is prefixed to show it.
			FileStream fs = LockStream(filename);
			fileStream = fs;
			if (fs == null)
			{
				documentInfo.ReadOnly = true;
				documentInfo.Title = $"読み取り専用-{documentInfo.Title}";
			}

			OnCommand("Cmd.Drawing.ReflectLastWriteDateTime");
			// 外部参照などを更新
			OnCommand("Cmd.Drawing.UpdateExternalDocumentProperty");

			if (!changedToAloneMode)
			{
				RestartTemporary(tempFilename);
			}
			else
			{
				StartTemporary(tempFilename);
			}
			UpdateTemporaryManager();
			UpdateTitle();
			Application.RecentFiles.Add(filename);
			// PDF自動出力
			if (!Application.Info.AcademicOption)
			{
				AutoExportPDF(filename, null);
			}

			return true;
		}
		protected bool Save()
		{
			return true;
		}

		protected bool SaveAs(bool rebOnly, string filterName)
		{
			if (filterName == "PDF")
			{
				// PDFファイルの保存
				SaveFileDialog dlg = new SaveFileDialog();
				dlg.FileOk += Application.Tools.CheckFileNameLength;
				string directory = Application.Parameters.GetDirectory("Doc.OpenDocumentFolder");
				string name = documentInfo.Name;
				// The leading separator is removed so the filter string is exactly a description
				// and pattern pair.
				string filter = "|PDFファイル (*.pdf)|*.pdf".Remove(0, 1);
				dlg.InitialDirectory = directory;
				dlg.DefaultExt = "pdf";
				dlg.Filter = filter;
				dlg.RestoreDirectory = true;
				// On Windows Vista and later the suggested file name includes the ".pdf"
				// extension.
				if (Environment.OSVersion.Version.Major >= 6)
				{ // Windows Vista or later
					name += ".pdf";
				}
				dlg.FileName = name;

				if (Application.ModalDialog.Show(dlg) != DialogResult.OK)
				{
					GC.KeepAlive(this);
					return false;
				}

				// The chosen folder is remembered as the default folder for later open and save
				// dialogs.
				Application.Parameters.set_String("Doc.OpenDocumentFolder", Path.GetDirectoryName(dlg.FileName));
				string path = Path.GetFullPath(dlg.FileName);
				//拡張子 .pdf の場合は、PDF出力
				var ext = Path.GetExtension(path).ToLowerInvariant();
				// Only a path ending in ".pdf", compared without case, is exported; document
				// properties are refreshed first so the export uses current values.
				if (ext == ".pdf")
				{
					OnCommand("Cmd.Drawing.UpdateExternalDocumentProperty");
					OnCommand("Cmd.Drawing.ExportPDF|" + path);

					GC.KeepAlive(this);
					return true;
				}

			}
			return true;
		}

		/// <summary>
		/// Writes the same temporary-then-copy sequence as Save, but leaves the document's file
		/// name, lock and read-only state unchanged.
		/// </summary>
		protected bool SaveCopyAs(string filename)
		{
			string machineName = null;
			string userName = null;
			if (IsLockedFile(filename, ref machineName, ref userName))
			{
				string message = $"{filename} は、下記のユーザーで使用されています。\nコンピューター名：{machineName}\nユーザー名：{userName}\n";
				message += "\n" +
						"別の名前を指定してください。";
				Application.MessageBox.ShowError(message);
				GC.KeepAlive(this);
				return false;
			}

			FileStream outputFileStream = null;
			try
			{
				FileInfo info = new FileInfo(filename);
				outputFileStream = info.Open(FileMode.Create, FileAccess.Write, FileShare.None);
			}
			catch (Exception e)
			{
				Application.MessageBox.ShowError($"保存ファイル({filename})の作成ができません。\n({e.Message})");
				return false;
			}
			// The dirty flag is read before writing so it can be restored afterwards, so writing a
			// copy does not make an unsaved document look saved.
			bool isDirty = database.Dirty;

			FileStream tempFileStream = CreateSaveTempStream();

			string tempFilename = tempFileStream.Name;
			FileStream inputFileStream = null;
			try
			{
				database.Save(tempFileStream, filename, null);

				tempFileStream.Close();
				CheckFileSizeZero(tempFilename);

				inputFileStream = new FileStream(tempFilename, FileMode.Open, FileAccess.Read, FileShare.Read);
				Application.Tools.FileCopy(inputFileStream, outputFileStream, "保存", false, 90, 100);
			}
			finally
			{
				tempFileStream.Close();
				inputFileStream?.Close();
				outputFileStream.Close();
			}

			DateTime dt = File.GetLastWriteTime(filename);
			File.SetLastWriteTime(tempFilename, dt);
			CheckFileSizeZero(filename);
			Application.Tools.FileCopyCheck(tempFilename, filename);

			if (isDirty)
			{
				database.SetDirty();
			}

			GC.KeepAlive(this);
			return true;
		}
	}
}
