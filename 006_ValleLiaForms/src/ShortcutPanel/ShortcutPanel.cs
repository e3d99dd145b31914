/*
 * Shows the library sheets in a drop-down list above a ShortcutListView and keeps the panel data
 * in files under the library folder. LibraryPath is recomputed on every use from the sharing
 * settings, so switching modes and calling Load moves every later read and write. Anything that
 * replaces the sheets or the panel data ends in ResetTabPanel, which refills the drop-down and
 * hands the images, the panel data and the chosen sheet to the list view. Adding an item goes
 * through ShowAddDialog and then AddItem, which saves the panel data at once.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using ValleLia.Tools;
using ComboBox = System.Windows.Forms.ComboBox;

namespace ValleLia.Forms.ShortcutPanel
{
	/// <summary>
	/// ライブラリ（ショートカット）パネル。シートを選ぶ欄と、選んだシートのアイテムを並べる ShortcutListView からなる。
	/// パネルの情報はライブラリ・フォルダの LibraryPanel.dat、ユーザー・アイコンは LibraryImages、ファイルのアイテムは
	/// LibraryFiles に置く。ライブラリ・フォルダは共有モードなら共有フォルダ、そうでなければローカルデータの Library。
	/// </summary>
	public class ShortcutPanel : UserControl
	{
		private const string PanelFileName = "LibraryPanel.dat";

		private ComboBox sheetComboBox;
		private ShortcutListView listView;
		private ShortcutPanelInfo shortcutPanelInfo = new ShortcutPanelInfo();
		private ImageCollection userImages = new ImageCollection();
		/// <summary>
		/// True only while the add dialog is open.
		/// </summary>
		private bool editShortcut;

		public ShortcutPanel()
		{
			sheetComboBox = new ComboBox();
			listView = new ShortcutListView();
			SuspendLayout();
			sheetComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			sheetComboBox.Dock = DockStyle.Top;
			sheetComboBox.SelectedIndexChanged += new EventHandler(SheetComboBox_SelectedIndexChanged);
			listView.Dock = DockStyle.Fill;
			listView.ParentPanel = this;
			// The list is added before the combo box, so docking places the combo box at the top
			// first and the list fills the rest.
			Controls.Add(listView);
			Controls.Add(sheetComboBox);
			ResumeLayout(false);
		}

		/// <summary>
		/// ライブラリ・フォルダ（末尾に区切り）
		/// </summary>
		public static string LibraryPath
		{
			get
			{
				SharingSettings sharing = Application.SharingSettings;
				// The shared folder is used only when sharing mode is on and its path is not
				// empty; otherwise the local folder is used.
				if (sharing != null && sharing.SharingModeLibrary && !string.IsNullOrEmpty(sharing.FullPathLibrary))
					return AddSeparator(sharing.FullPathLibrary);
				return LocalLibraryPath;
			}
		}

		/// <summary>
		/// ローカルのライブラリ・フォルダ（末尾に区切り）
		/// </summary>
		private static string LocalLibraryPath
		{
			get { return AddSeparator(Path.Combine(Application.Directories.LocalDataFiles, "Library")); }
		}

		/// <summary>
		/// ライブラリのファイル・アイテム用の、まだ使われていないファイル名（フォルダなし）
		/// </summary>
		public static string GetNewLibraryFilename()
		{
			string folder = LibraryPath + @"LibraryFiles\";
			string name;
			// New 32-digit hex names are drawn until one does not exist in LibraryFiles. Nothing
			// is created here, so the name is only known to be free at the moment of the check.
			do
			{
				name = Guid.NewGuid().ToString("N");
			}
			while (File.Exists(folder + name));
			return name;
		}

		/// <summary>
		/// アイテムの追加ダイアログを出しているかどうか
		/// </summary>
		public bool EditShortcut
		{
			get { return editShortcut; }
		}

		public ShortcutPanelInfo ShortcutPanelInfo
		{
			get { return shortcutPanelInfo; }
			set
			{
				// A null value is replaced with an empty ShortcutPanelInfo, so the panel always
				// has data to show.
				shortcutPanelInfo = value ?? new ShortcutPanelInfo();
				ResetTabPanel();
			}
		}

		public int CurrentSheetIndex
		{
			get { return sheetComboBox.SelectedIndex; }
		}

		public void SetCurrentSheetIndex(int index)
		{
			// Out-of-range indexes are ignored, and the current selection is kept.
			if (0 <= index && index < sheetComboBox.Items.Count)
				sheetComboBox.SelectedIndex = index;
		}

		/// <summary>
		/// 読み込み済みのアイコンとパネル情報で表示する
		/// </summary>
		public void Load(ImageCollection userImages, ShortcutPanelInfo info)
		{
			this.userImages = userImages ?? new ImageCollection();
			this.shortcutPanelInfo = info ?? new ShortcutPanelInfo();
			ResetTabPanel();
		}

		/// <summary>
		/// ライブラリ・フォルダから読み直す（パネル情報が無ければ既定のもの）
		/// </summary>
		public void Load()
		{
			ImageCollection images = new ImageCollection();
			images.Load(LibraryPath + @"LibraryImages\");
			ShortcutPanelInfo info = new ShortcutPanelInfo();
			// If the library folder has no LibraryPanel.dat, the default file in
			// DefaultLocalDataFiles is read instead. User icons are always read from the current
			// library folder.
			if (File.Exists(LibraryPath + PanelFileName))
				info.Load(LibraryPath + PanelFileName);
			else
				info.Load(Application.Directories.DefaultLocalDataFiles + PanelFileName);
			Load(images, info);
		}

		/// <summary>
		/// パネル情報をライブラリ・フォルダに保存する
		/// </summary>
		public void Save()
		{
			// The folder is created first, so saving into a new shared or local library works.
			Directory.CreateDirectory(LibraryPath);
			shortcutPanelInfo.Save(LibraryPath + PanelFileName);
		}

		/// <summary>
		/// パネル情報をローカルのライブラリ・フォルダに保存する（共有モードでも）
		/// </summary>
		public void SaveLocalLibrary()
		{
			Directory.CreateDirectory(LocalLibraryPath);
			shortcutPanelInfo.Save(LocalLibraryPath + PanelFileName);
		}

		/// <summary>
		/// 既定のパネル情報に戻す
		/// </summary>
		public void Reset()
		{
			ShortcutPanelInfo info = new ShortcutPanelInfo();
			info.Load(Application.Directories.DefaultLocalDataFiles + PanelFileName);
			ShortcutPanelInfo = info;
		}

		/// <summary>
		/// シート・ファイル（ShortcutSheetInfo を BinaryFormatter で書いたもの）を新しいシートとして加える。
		/// 同じ名前のシートがあれば名前に番号を付ける。
		/// </summary>
		public void ImportSheet(string fileName)
		{
			ShortcutSheetInfo sheet;
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				sheet = new BinaryFormatter().Deserialize(stream) as ShortcutSheetInfo;
			}
			if (sheet == null)
				return;
			// The imported sheet gets a new ID. Its name is numbered from 2 upward until it is
			// free, always built from the original name: with "Pipe" and "Pipe (2)" taken, the
			// sheet becomes "Pipe (3)".
			sheet.ID = shortcutPanelInfo.GetNewSheetID();
			string name = sheet.Name;
			for (int number = 2; shortcutPanelInfo.ContainsSheetName(name); number++)
				name = string.Format("{0} ({1})", sheet.Name, number);
			sheet.Name = name;
			shortcutPanelInfo.ShortcutSheetInfos.Add(sheet);
			ResetTabPanel();
		}

		public void Export(Stream stream)
		{
			// Only the sheet list is written, which is the form Import reads back.
			new BinaryFormatter().Serialize(stream, shortcutPanelInfo.ShortcutSheetInfos);
		}

		public void Import(Stream stream)
		{
			ShortcutSheetInfos sheets = new BinaryFormatter().Deserialize(stream) as ShortcutSheetInfos;
			if (sheets == null)
				return;
			// Every existing sheet is replaced; a stream that does not hold a ShortcutSheetInfos
			// changes nothing.
			shortcutPanelInfo.ShortcutSheetInfos.Clear();
			shortcutPanelInfo.ShortcutSheetInfos.AddRange(sheets);
			ResetTabPanel();
		}

		public void AddItem(string command, string argument, string name, string group, string imageKey, string userImageKey, string subArg)
		{
			// With no sheet shown there is nowhere to add the item, so nothing is added or saved.
			if (listView.SheetInfo == null)
				return;
			listView.AddItem(command, argument, name, group, imageKey, userImageKey, subArg);
			Save();
		}

		/// <summary>
		/// 追加ダイアログで名前とグループを確かめてから、今のシートに加える
		/// </summary>
		public void AddItemWithDialog(string command, string argument, string name, string group, string imageKey, bool isUserParts)
		{
			ShowAddDialog(command, argument, name, group, imageKey, null);
		}

		/// <summary>
		/// 追加ダイアログで確かめてから、画像をユーザー・アイコンにしてアイテムを加える。加えたら true。
		/// </summary>
		public bool AddItemWithDialogCopy(string command, string argument, bool isPaperEntity, string name, string group, Image image)
		{
			return ShowAddDialog(command, argument, name, group, null, image);
		}

		public void AddUserImages(string imageKey, Image image)
		{
			userImages.Add(imageKey, image);
		}

		public bool SharingStart(bool once)
		{
			return Application.SharingSettings.ReadStartLibrary();
		}

		public bool SharingEnd()
		{
			Application.SharingSettings.ReadEndLibrary();
			return true;
		}

		public void SetLocalMode()
		{
			Application.SharingSettings.SharingModeLibrary = false;
			Load();
		}

		public void SetSharingMode()
		{
			Application.SharingSettings.SharingModeLibrary = true;
			Load();
		}

		/// <summary>
		/// ライブラリのファイル・アイテムをすべて消す
		/// </summary>
		public void DeleteAllLibraryFiles()
		{
			string folder = LibraryPath + @"LibraryFiles\";
			if (!Directory.Exists(folder))
				return;
			foreach (string file in Directory.GetFiles(folder))
				File.Delete(file);
		}

		/// <summary>
		/// ユーザー・アイコンを消す（ファイルも）
		/// </summary>
		public void ClearUserImages()
		{
			// The icons in memory are cleared even when the folder does not exist.
			userImages.Clear();
			string folder = LibraryPath + @"LibraryImages\";
			if (!Directory.Exists(folder))
				return;
			foreach (string file in Directory.GetFiles(folder))
				File.Delete(file);
		}

		/// <summary>
		/// シートの一覧を作り直し、前に選んでいたシート（無ければ最初のシート）を表示する
		/// </summary>
		public void ResetTabPanel()
		{
			// The index is read before the items are cleared, because clearing drops the
			// selection.
			int index = sheetComboBox.SelectedIndex;
			sheetComboBox.BeginUpdate();
			sheetComboBox.Items.Clear();
			foreach (ShortcutSheetInfo sheet in shortcutPanelInfo.ShortcutSheetInfos)
				sheetComboBox.Items.Add(sheet);
			sheetComboBox.EndUpdate();
			// The list view gets the images and panel data before a sheet is selected. Selecting
			// raises SelectedIndexChanged, which sets listView.SheetInfo from that data.
			listView.UserImages = userImages;
			listView.ShortcutPanelInfo = shortcutPanelInfo;
			if (sheetComboBox.Items.Count == 0)
				listView.SheetInfo = null;
			else
				sheetComboBox.SelectedIndex = (0 <= index && index < sheetComboBox.Items.Count) ? index : 0;
		}

		private bool ShowAddDialog(string command, string argument, string name, string group, string imageKey, Image image)
		{
			ShortcutSheetInfo sheet = listView.SheetInfo;
			if (sheet == null)
				return false;
			// editShortcut stays true for the whole dialog, and the finally block clears it even
			// when the dialog or the save throws.
			editShortcut = true;
			try
			{
				using (AddShortcutDialog dialog = new AddShortcutDialog())
				{
					ShortcutInfo info = new ShortcutInfo();
					info.ID = command;
					info.Arg = argument;
					info.Name = name;
					info.GroupName = group;
					info.ImageKey = imageKey;
					dialog.Initialize(info, sheet.GroupNames, userImages);
					if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
						return false;
					string userImageKey = dialog.UserImageKey;
					// When an image is given, it is saved under a new key that replaces any user
					// icon chosen in the dialog. The key is the lower-case file name, the same
					// form CreateUserImageFile writes.
					if (image != null)
					{
						string path = IconSettingDialog.CreateUserImageFile(image);
						userImageKey = Path.GetFileNameWithoutExtension(path).ToLowerInvariant();
						userImages.Add(userImageKey, path);
					}
					// The command, name, group and image key come from the dialog, while the
					// argument is the caller's.
					AddItem(dialog.Command, argument, dialog.ShortcutName, dialog.GroupName, dialog.ImageKey, userImageKey, "");
					return true;
				}
			}
			finally
			{
				editShortcut = false;
			}
		}

		private void SheetComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			listView.SheetInfo = sheetComboBox.SelectedItem as ShortcutSheetInfo;
		}

		private static string AddSeparator(string path)
		{
			// A trailing separator of either kind is accepted as it is.
			return path.EndsWith(@"\") || path.EndsWith("/") ? path : path + @"\";
		}
	}
}
