/*
 * Shows a modal Windows Forms dialog that browses a BIMcloud server's folder tree and lets the
 * user pick a file name for saving, opening or importing IFC data. The caller sets
 * BIMcloudExecutionType, which fills the file-type list, along with BimCloudClient, TempDir and
 * FolderName. Changing the folder box looks up the directory on the server, stores it in
 * bimCloudDirectoryEntry, and rebuilds the grid through SetFileDataGridView. Grid rows keep the
 * file entry in the first column, null for folders, and the click, paint and name checks all use
 * that to tell folders from files. OK and double-click go through ConfirmSelectedFileInDialog,
 * which on success in open and import mode leaves the chosen entry in BimCloudFileEntry. When the
 * server reports NotAccept, the handlers log in again with the saved settings and repeat the step,
 * or close the dialog if login fails.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;
using System.IO;
using System.Drawing.Drawing2D;
using ValleLia.Forms.Controls;
using MessageBox = ValleLia.Application.MessageBox;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Forms {

	/// <summary>
	/// BimCloud接続ダイアログのフォームクラスです。
	/// </summary>
	public class BIMcloudFolderDialog : System.Windows.Forms.Form, ValleLia.Tools.IHelpTopic {

		/// <summary>
		/// 実行種類を返す種別です。
		/// </summary>
		public enum ExecutionType {
			/// <summary>
			/// IFC保存
			/// </summary>
			SaveIFC,
			/// <summary>
			/// IFCを開く
			/// </summary>
			OpenIFC,

			/// <summary>
			/// 読込
			/// </summary>
			Import,

			/// <summary>
			/// Names the standby dialog and the IFCdirect commands use for the same kinds.
			/// </summary>
			Export = SaveIFC,
			/// <summary>
			/// IFCexport and Main share the underlying values of SaveIFC and Import, so every
			/// comparison, title choice and help-topic choice treats them exactly like those
			/// members.
			/// </summary>
			IFCexport = SaveIFC,
			Main = Import
		}

		/// <summary>
		/// BIMcloudのファイル／フォルダの表示情報です。
		/// </summary>
		public class BimCloudFolder {

			/// <summary>
			/// Holds the server file entry for file rows and null for folder rows, as
			/// SetFileDataGridView builds them; the grid handlers depend on that null.
			/// </summary>
			private ValleLia.Tools.BimCloudFileEntry fileEntry;

			private string fileName;

			private string updatedDate;

			private string size;

			/// <summary>
			/// BimCloudFolderのコンストラクタです。
			/// </summary>
			/// <param name="fileEntry">BimCloudのファイルエントリ。</param>
			/// <param name="fileName">ファイル名。</param>
			/// <param name="updatedDate">更新日時。</param>
			/// <param name="size">ファイルサイズ。</param>
			public BimCloudFolder(ValleLia.Tools.BimCloudFileEntry fileEntry, string fileName, string updatedDate, string size) {
				this.fileEntry = fileEntry;
				this.fileName = fileName;
				this.updatedDate = updatedDate;
				this.size = size;
			}

			/// <summary>
			/// BimCloudのファイルエントリを取得します。
			/// </summary>
			public ValleLia.Tools.BimCloudFileEntry FileEntry {
				get {
					return fileEntry;
				}
			}

			/// <summary>
			/// ファイル名を取得します。
			/// </summary>
			public string FileName {
				get {
					return fileName;
				}
			}

			/// <summary>
			/// 更新日時を取得します。
			/// </summary>
			public string UpdatedDate {
				get {
					return updatedDate;
				}
			}

			/// <summary>
			/// ファイルサイズを取得します。
			/// </summary>
			public string Size {
				get {
					return size;
				}
			}
		}

		#region フィールド
		/// <summary>
		/// ファイル一覧のコントロールです。
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView fileDataGridView;
		/// <summary>
		/// フォルダ名称のコントロールです。
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox folderValueBox;
		/// <summary>
		/// 上位フォルダボタンのコントロールです。
		/// </summary>
		private System.Windows.Forms.Button upperFolderButton;
		/// <summary>
		/// ファイル名称のコントロールです。
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox fileNameValueBox;
		/// <summary>
		/// OKボタンのコントロールです。
		/// </summary>
		private System.Windows.Forms.Button okButton;
		/// <summary>
		/// キャンセルボタンのコントロールです。
		/// </summary>
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// ファイル種別のコントロールです。
		/// </summary>
		private System.Windows.Forms.ComboBox fileTypeComboBox;
		/// <summary>
		/// ファイルエントリの列入れ物です。
		/// </summary>
		private DataGridViewTextBoxColumn ColumnBimCloudFileEntry;
		/// <summary>
		/// ファイル名の列入れ物です。
		/// </summary>
		private DataGridViewTextBoxColumn ColumnFileName;
		/// <summary>
		/// 更新日時の列入れ物です。
		/// </summary>
		private DataGridViewTextBoxColumn ColumnUpdatedDate;
		/// <summary>
		/// サイズの列述です。
		/// </summary>
		private DataGridViewTextBoxColumn ColumnSize;
		/// <summary>
		/// 付帯情報の列入れ物です。
		/// </summary>
		private DataGridViewTextBoxColumn ColumnNone;
		/// <summary>
		/// InitializeComponent()のインスタンスです。
		/// </summary>
		private System.ComponentModel.Container components;
		/// <summary>
		/// 内部状態の ExecutionType 値です。
		/// </summary>
		private BIMcloudFolderDialog.ExecutionType executionType;
		/// <summary>
		/// ファイルエントリの列のインデックスを指します。
		/// </summary>
		private const int ColumnBimCloudFileEntryIndex = 0;
		/// <summary>
		/// ファイル名の列のインデックスを指します。
		/// </summary>
		private const int ColumnFileNameIndex = 1;
		/// <summary>
		/// 更新日時の列のインデックスを指します。
		/// </summary>
		private const int ColumnUpdatedDateIndex = 2;
		/// <summary>
		/// サイズの列のインデックスを指します。
		/// </summary>
		private const int ColumnSizeIndex = 3;

		/// <summary>
		/// BimCloudの接続クラスです。
		/// </summary>
		private BimCloudClient bimCloudClient;

		/// <summary>
		/// 一時ディレクトリです。
		/// </summary>
		private string tempDir;

		/// <summary>
		/// BimCloudのファイルエントリを返す種別です。
		/// </summary>
		private BimCloudFileEntry bimCloudFileEntry;

		/// <summary>
		/// BimCloudのディレクトリエントリを返す種別です。
		/// </summary>
		private BimCloudDirectoryEntry bimCloudDirectoryEntry;

		/// <summary>
		/// ネットワークでエラーがでたとき真となる内部状態の値です。
		/// </summary>
		private bool isNetWorkError;

		#endregion

		#region 編集

		/// <summary>
		/// BIMcloudFolderDialogのコンストラクタです。
		/// </summary>
		public BIMcloudFolderDialog() : base() {
			// success stays false if InitializeComponent or the font setup throws, so the finally
			// block disposes the partly built form before the exception leaves the constructor.
			var success = false;
			try {
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				// The designer leaves the border style None; switching to Sizable here and pinning
				// MinimumSize to the designed size lets the user enlarge the dialog but not shrink
				// it below its layout.
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
				this.MinimumSize = this.Size;
				success = true;
			} finally {
				if (!success) {
					base.Dispose(true);
				}
			}
		}

		#endregion

		#region InitializeComponent
		/// <summary>
		/// オブジェクトを初期化します。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BIMcloudFolderDialog));
			fileDataGridView = new ValleLia.Forms.Controls.DataGridView();
			ColumnBimCloudFileEntry = new DataGridViewTextBoxColumn();
			ColumnFileName = new DataGridViewTextBoxColumn();
			ColumnUpdatedDate = new DataGridViewTextBoxColumn();
			ColumnSize = new DataGridViewTextBoxColumn();
			ColumnNone = new DataGridViewTextBoxColumn();
			folderValueBox = new ValleLia.Forms.Controls.ValueBox();
			upperFolderButton = new System.Windows.Forms.Button();
			fileNameValueBox = new ValleLia.Forms.Controls.ValueBox();
			okButton = new System.Windows.Forms.Button();
			cancelButton = new System.Windows.Forms.Button();
			fileTypeComboBox = new System.Windows.Forms.ComboBox();
			((System.ComponentModel.ISupportInitialize)(fileDataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// fileDataGridView
			// 
			fileDataGridView.AllowUserToAddRows = false;
			fileDataGridView.AllowUserToDeleteRows = false;
			fileDataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(fileDataGridView, "fileDataGridView");
			fileDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			fileDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
			fileDataGridView.Columns.AddRange(new DataGridViewColumn[] {
            ColumnBimCloudFileEntry,
            ColumnFileName,
            ColumnUpdatedDate,
            ColumnSize,
            ColumnNone});
			fileDataGridView.MultiSelect = false;
			fileDataGridView.Name = "fileDataGridView";
			fileDataGridView.ReadOnly = true;
			fileDataGridView.RowHeadersVisible = false;
			fileDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			fileDataGridView.CellClick += new DataGridViewCellEventHandler(FileDataGridView_CellClick);
			fileDataGridView.CellDoubleClick += new DataGridViewCellEventHandler(FileDataGridView_CellDoubleClick);
			fileDataGridView.CellPainting += new DataGridViewCellPaintingEventHandler(FileDataGridView_CellPainting);
			// 
			// ColumnBimCloudFileEntry
			// 
			resources.ApplyResources(ColumnBimCloudFileEntry, "ColumnBimCloudFileEntry");
			ColumnBimCloudFileEntry.Name = "ColumnBimCloudFileEntry";
			ColumnBimCloudFileEntry.ReadOnly = true;
			ColumnBimCloudFileEntry.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnFileName
			// 
			resources.ApplyResources(ColumnFileName, "ColumnFileName");
			ColumnFileName.Name = "ColumnFileName";
			ColumnFileName.ReadOnly = true;
			ColumnFileName.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnUpdatedDate
			// 
			resources.ApplyResources(ColumnUpdatedDate, "ColumnUpdatedDate");
			ColumnUpdatedDate.Name = "ColumnUpdatedDate";
			ColumnUpdatedDate.ReadOnly = true;
			ColumnUpdatedDate.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnSize
			// 
			DataGridViewCellStyle dataGridViewCellStyle = new DataGridViewCellStyle();
			dataGridViewCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			ColumnSize.DefaultCellStyle = dataGridViewCellStyle;
			resources.ApplyResources(ColumnSize, "ColumnSize");
			ColumnSize.Name = "ColumnSize";
			ColumnSize.ReadOnly = true;
			ColumnSize.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnNone
			// 
			ColumnNone.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(ColumnNone, "ColumnNone");
			ColumnNone.Name = "ColumnNone";
			ColumnNone.ReadOnly = true;
			ColumnNone.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// folderValueBox
			// 
			resources.ApplyResources(folderValueBox, "folderValueBox");
			folderValueBox.Name = "folderValueBox";
			folderValueBox.ReadOnly = true;
			folderValueBox.ValueChanged += new EventHandler(FolderValueBox_ValueChanged);
			// 
			// upperFolderButton
			// 
			resources.ApplyResources(upperFolderButton, "upperFolderButton");
			upperFolderButton.Name = "upperFolderButton";
			upperFolderButton.UseVisualStyleBackColor = true;
			upperFolderButton.Click += new EventHandler(UpperFolderButton_Click);
			// 
			// fileNameValueBox
			// 
			resources.ApplyResources(fileNameValueBox, "fileNameValueBox");
			fileNameValueBox.Name = "fileNameValueBox";
			fileNameValueBox.ValueEditEnd += new EventHandler(FileNameValueBox_ValueEditEnd);
			// 
			// okButton
			// 
			resources.ApplyResources(okButton, "okButton");
			okButton.DialogResult = DialogResult.OK;
			okButton.Name = "okButton";
			okButton.UseVisualStyleBackColor = true;
			okButton.Click += new EventHandler(OKButton_Click);
			// 
			// cancelButton
			// 
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			// 
			// fileTypeComboBox
			// 
			resources.ApplyResources(fileTypeComboBox, "fileTypeComboBox");
			fileTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			fileTypeComboBox.FormattingEnabled = true;
			fileTypeComboBox.Name = "fileTypeComboBox";
			fileTypeComboBox.SelectedIndexChanged += new EventHandler(FileTypeComboBox_SelectedIndexChanged);
			// 
			// BIMcloudFolderDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = cancelButton;
			this.Controls.Add(fileTypeComboBox);
			this.Controls.Add(cancelButton);
			this.Controls.Add(okButton);
			this.Controls.Add(fileNameValueBox);
			this.Controls.Add(upperFolderButton);
			this.Controls.Add(folderValueBox);
			this.Controls.Add(fileDataGridView);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BIMcloudFolderDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(fileDataGridView)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		#region プロパティ
		/// <summary>
		/// BIMcloudに保存(BIMcloudFolderDialog.ExecutionType.SaveIFC),
		/// BIMcloudから開く(BIMcloudFolderDialog.ExecutionType.OpenIFC), or BIMcloudから読込(BIMcloudFolderDialog.ExecutionType.Import)を表す
		/// BIMcloudFolderDialog.ExecutionType値を取得または設定します。
		/// </summary>
		public BIMcloudFolderDialog.ExecutionType BIMcloudExecutionType {
			get {
				return this.executionType;
			}
			set {
				this.executionType = value;
				if (value == BIMcloudFolderDialog.ExecutionType.SaveIFC) {
					this.Text = "BIMcloudにIFCを保存";
				} else if (value == BIMcloudFolderDialog.ExecutionType.OpenIFC) {
					this.Text = "BIMcloudからIFCを開く";
				} else if (value == BIMcloudFolderDialog.ExecutionType.Import) {
					this.Text = "BIMcloudから図面に読み込み";
				}

				// Items are cleared and refilled on every set, and selecting index 0 raises
				// FileTypeComboBox_SelectedIndexChanged, which reloads the grid once a folder is
				// set.
				this.fileTypeComboBox.Items.Clear();
				string[] subItem = null;
				// In save mode each extension is its own entry, so the first extension of the
				// selected entry can be appended to the file name; open and import list a combined
				// IFC filter and a match-all entry.
				if (value == BIMcloudFolderDialog.ExecutionType.SaveIFC) {
					subItem = new string[] {
                    "*.ifc",
                    "*.ifczip"
                };
				} else if (value == BIMcloudFolderDialog.ExecutionType.OpenIFC || value == BIMcloudFolderDialog.ExecutionType.Import) {
					subItem = new string[] {
                    "*.ifc;*.ifczip",
                    "*.*"
                };
				}
				this.fileTypeComboBox.Items.AddRange(subItem);
				this.fileTypeComboBox.SelectedIndex = 0;
			}
		}
		/// <summary>
		/// フォルダ名を表す文字列を取得または設定します。
		/// </summary>
		public string FolderName {
			get {
				return this.folderValueBox.Value;
			}
			set {
				// If the value box raises ValueChanged on assignment, FolderValueBox_ValueChanged
				// queries the server through bimCloudClient, so BimCloudClient should be set
				// before this.
				this.folderValueBox.Value = value;
			}
		}

		/// <summary>
		/// ファイル名を表す文字列を取得または設定します。
		/// </summary>
		public string FileName {
			get {
				return this.fileNameValueBox.Value;
			}
			set {
				this.fileNameValueBox.Value = value;
			}
		}

		/// <summary>
		/// BimCloudの接続クラスを取得または設定します。
		/// </summary>
		public BimCloudClient BimCloudClient {
			get {
				return this.bimCloudClient;
			}
			set {
				this.bimCloudClient = value;
			}
		}

		/// <summary>
		/// 一時ディレクトリを返す文字列を取得または設定します。
		/// </summary>
		public string TempDir {
			get {
				return this.tempDir;
			}
			set {
				// Used only in save mode, to check the length of the path the chosen name would
				// have inside this directory.
				this.tempDir = value;
			}
		}

		/// <summary>
		/// BimCloudのファイルエントリを取得します。
		/// </summary>
		public BimCloudFileEntry BimCloudFileEntry {
			get {
				// Assigned only by ConfirmSelectedFileInDialog in open and import mode; in save
				// mode it stays null.
				return this.bimCloudFileEntry;
			}
		}

		/// <summary>
		/// BimCloudのディレクトリエントリを取得します。
		/// </summary>
		public BimCloudDirectoryEntry BimCloudDirectoryEntry {
			get {
				// Falls back to the server root because bimCloudDirectoryEntry is null at "/" and
				// before any folder is resolved; returns null if no client is set either.
				BimCloudDirectoryEntry entry = null;
				if (this.bimCloudDirectoryEntry != null) {
					entry = this.bimCloudDirectoryEntry;
				} else if (this.bimCloudClient != null) {
					entry = this.bimCloudClient.GetRootDirectoryEntry();
				}
				return entry;
			}
		}

		#endregion

		#region メソッド
		/// <summary>
		/// ダイアログの復元を行います。
		/// </summary>
		public void RestoreDialogState() {
			// Reads the saved size and column widths, keeping the current width as the default for
			// each key; the entry column's width is neither restored nor saved.
			Parameters.GetWindowSize("BIMcloudFolderDialog.DialogSize", this);
			this.ColumnFileName.Width = Parameters.GetDots("BIMcloudFolderDialog.ColW.FileName", this.ColumnFileName.Width, false);
			this.ColumnUpdatedDate.Width = Parameters.GetDots("BIMcloudFolderDialog.ColW.UpdatedDate", this.ColumnUpdatedDate.Width, false);
			this.ColumnSize.Width = Parameters.GetDots("BIMcloudFolderDialog.ColW.Size", this.ColumnSize.Width, false);
			this.ColumnNone.Width = Parameters.GetDots("BIMcloudFolderDialog.ColW.None", this.ColumnNone.Width, false);
		}
		/// <summary>
		/// ダイアログの保存を行います。
		/// </summary>
		public void SaveDialogState() {
			// Writes the same keys RestoreDialogState reads, so the two key lists must stay in
			// step.
			Parameters.SetWindowSize("BIMcloudFolderDialog.DialogSize", this);
			Parameters.SetDots("BIMcloudFolderDialog.ColW.FileName", this.ColumnFileName.Width);
			Parameters.SetDots("BIMcloudFolderDialog.ColW.UpdatedDate", this.ColumnUpdatedDate.Width);
			Parameters.SetDots("BIMcloudFolderDialog.ColW.Size", this.ColumnSize.Width);
			Parameters.SetDots("BIMcloudFolderDialog.ColW.None", this.ColumnNone.Width);
		}

		/// <summary>
		/// BimCloudの接続クラスにログインを行います。
		/// </summary>
		/// <param name="bimCloudClient">BimCloudの接続クラス。</param>
		/// <returns>true、BimCloud接続成功。<br/>
		/// false、BimCloud接続失敗。</returns>
		public bool BimCloudClientLogin(ref BimCloudClient bimCloudClient) {
			string account = "";
			string password = "";
			string bcUri = "";

			// Server and account come from the persistent settings; the password is taken from the
			// temporary settings first and then from the persistent ones, and either stored form
			// is passed through StringConvert.Unprotect before use.
			bcUri = Parameters.GetString("BIMcloud.Server", bcUri);
			account = Parameters.GetString("BIMcloud.Account", account);
			password = TemporaryParameters.GetString("BIMcloud.Password", "");
			if (string.IsNullOrEmpty(password) == false) {
				password = StringConvert.Unprotect(password);
			}

			if (string.IsNullOrEmpty(password)) {
				password = Parameters.GetString("BIMcloud.Password", "");
				if (string.IsNullOrEmpty(password) == false) {
					password = StringConvert.Unprotect(password);
				}
			}
			try {
				// A string Uri cannot parse throws and lands in the catch below with the same
				// message; a parsed URI passes only with scheme http or https.
				Uri uri = new Uri(bcUri);
				if (uri.Scheme != "http") {
					if (uri.Scheme != "https") {
						MessageBox.ShowError("サーバーが正しく入力されていません。BIMcloudログイン設定を行ってください。");
						return false;
					}
				}
			} catch (Exception) {
				MessageBox.ShowError("サーバーが正しく入力されていません。BIMcloudログイン設定を行ってください。");
				return false;
			}
			// Missing account and password are reported together before each is checked alone, so
			// the user sees one message naming everything missing.
			if (string.IsNullOrEmpty(account) && string.IsNullOrEmpty(password)) {
				MessageBox.ShowError("アカウント、パスワードが入力されていません。BIMcloudログイン設定を行ってください。");
				return false;
			} else if (string.IsNullOrEmpty(account)) {
				MessageBox.ShowError("アカウントが入力されていません。BIMcloudログイン設定を行ってください。");
				return false;
			} else if (string.IsNullOrEmpty(password)) {
				MessageBox.ShowError("パスワードが入力されていません。BIMcloudログイン設定を行ってください。");
				return false;
			}

			try {
				// The caller's variable is replaced as soon as the client is constructed, before
				// Login runs; callers pass ref this.bimCloudClient so the dialog uses the new
				// client afterwards.
				bimCloudClient = new BimCloudClient(bcUri, Application.InternetInfos.GetProxy());
				if (bimCloudClient.Login(account, password) == false) {
					MessageBox.ShowError("BIMcloudの接続に失敗しました。BIMcloudログイン設定を行ってください。");
					return false;
				}
			} catch (ValleLia.Tools.BimCloudPortalServerException portalEx) {
				MessageBox.ShowError("BIMcloudの接続に失敗しました。BIMcloudログイン設定を行ってください。" + "\n［Portal］" + "\n　ErrorType：" + portalEx.ErrorType + "\n　Message：" + portalEx.Message);
				return false;
			}catch (System.Net.Http.HttpRequestException) {
				MessageBox.ShowError("BIMcloudの接続に失敗しました。ネットワークの接続状態、BIMcloudログイン設定の内容を確認してください。");
				return false;
			} catch (Exception ex) {
				MessageBox.ShowError("BIMcloudの接続に失敗しました。BIMcloudログイン設定を行ってください。" + "\n［Exception］" + "\n　Message：" + ex.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// ファイル一覧を設定し直す関数です。
		/// </summary>
		private void SetFileDataGridView() {
			// Rows are cleared first, so on any failure below the grid is left empty.
			this.fileDataGridView.Rows.Clear();

			BimCloudEntry[] bimCloudEntryList = null;

			try {
				// A null directory entry stands for the root, so the parameterless GetEntries is
				// used.
				if (this.bimCloudDirectoryEntry != null) {
					bimCloudEntryList = this.bimCloudClient.GetEntries(this.bimCloudDirectoryEntry);
				} else {
					bimCloudEntryList = this.bimCloudClient.GetEntries();
				}
			} catch (ValleLia.Tools.BimCloudPortalServerException portalEx) {
				// NotAccept triggers a fresh login and a recursive reload with the new client, and
				// a failed login closes the dialog; other portal errors only show a message.
				if (portalEx.ErrorType == BimCloudPortalServerError.NotAccept) {
					if (BimCloudClientLogin(ref this.bimCloudClient)) {
						SetFileDataGridView();
					} else {
						this.Close();
					}
				} else {
					MessageBox.ShowError("BIMcloud上のファイル・フォルダ一覧取得処理に失敗しました。" + "\n［Portal］" + "\n　ErrorType：" + portalEx.ErrorType + "\n　Message：" + portalEx.Message);
				}
				return;
			} catch (System.Net.Http.HttpRequestException) {
				MessageBox.ShowError("ネットワークに接続できません。ネットワークの接続状態を確認してください。");
				return;
			} catch (Exception ex) {
				MessageBox.ShowError("BIMcloud上のファイル・フォルダ一覧取得処理に失敗しました。" + "\n［Exception］" + "\n　Message：" + ex.Message);
				return;
			}

			// 拡張子の取得
			string[] fileTypeExt = this.GetFileTypeExt();

			// フォルダ・拡張子毎のファイルのフィルタリング
			int dirCount = 0;
			// The first pass only counts folders and files that pass the filter, so the two arrays
			// below can be sized exactly; the second pass must apply the same test or it would
			// overrun an array or leave null slots.
			int fileCount = 0;
			for (int i = 0; i < bimCloudEntryList.Length; i++) {
				BimCloudEntry entry = bimCloudEntryList[i];
				BimCloudFileEntry fileEntry = entry as BimCloudFileEntry;
				if (entry is BimCloudDirectoryEntry) {
					dirCount++;
				} else if (fileEntry != null) {
					for (int j = 0; j < fileTypeExt.Length; j++) {
						// A '.*' extension from the '*.*' entry accepts every file; otherwise the
						// name must end with one of the extensions, ignoring case. Example: with
						// '*.ifc;*.ifczip', 'A.IFC' matches '.ifc' and the break counts it once.
						if (fileTypeExt[j] == ".*") {
							fileCount++;
							break;
						} else {
							if (fileEntry.Name.EndsWith(fileTypeExt[j], StringComparison.OrdinalIgnoreCase)) {
								fileCount++;
								break;
							}
						}
					}
				}
			}

			// With no folders and no matching files the grid stays empty.
			if (fileCount + dirCount > 0) {
				BimCloudFolder[] bimCloudFolderList = new BimCloudFolder[dirCount];
				int dirIndex = 0;
				BimCloudFolder[] bimCloudFileList = new BimCloudFolder[fileCount];
				int fileIndex = 0;
				for (int i = 0; i < bimCloudEntryList.Length; i++) {
					BimCloudEntry entry = bimCloudEntryList[i];
					BimCloudDirectoryEntry directoryEntry = entry as BimCloudDirectoryEntry;
					BimCloudFileEntry fileEntry = entry as BimCloudFileEntry;
					if (directoryEntry != null) {
						// Folder rows get a null file entry and empty date and size; that null is
						// what the other handlers test to tell folders from files.
						BimCloudFolder bimCloudFolder = new BimCloudFolder(null, directoryEntry.Name, "", "");
						bimCloudFolderList[dirIndex] = bimCloudFolder;
						dirIndex++;
					} else if (fileEntry != null) {
						for (int j = 0; j < fileTypeExt.Length; j++) {
							if (fileTypeExt[j] == ".*") {
								string fileDate = fileEntry.ModifiedDate.ToString("yyyy/MM/dd HH:mm:ss");
								// 0.0009765625 is 1/1024, so bytes become kilobytes: 2048 bytes
								// gives 2, passed to Calc.Round with 0 digits, and 'KB' is
								// appended.
								string fileSize = Calc.Round(fileEntry.Size * 0.0009765625, 0) + "KB";
								BimCloudFolder bimCloudFile = new BimCloudFolder(fileEntry, fileEntry.Name, fileDate, fileSize);
								bimCloudFileList[fileIndex] = bimCloudFile;
								fileIndex++;
								break;
							} else {
								if (fileEntry.Name.EndsWith(fileTypeExt[j], StringComparison.OrdinalIgnoreCase)) {
									string fileDate = fileEntry.ModifiedDate.ToString("yyyy/MM/dd HH:mm:ss");
									string fileSize = Calc.Round(fileEntry.Size * 0.0009765625, 0) + "KB";
									BimCloudFolder bimCloudFile = new BimCloudFolder(fileEntry, fileEntry.Name, fileDate, fileSize);
									bimCloudFileList[fileIndex] = bimCloudFile;
									fileIndex++;
									break;
								}
							}
						}
					}
				}

				// Folders are added before files, and each group is sorted by name, so folders
				// appear above files.
				this.SetSortFileDataGridView(bimCloudFolderList);
				this.SetSortFileDataGridView(bimCloudFileList);
				this.fileDataGridView.ClearSelection();
			}
		}

		/// <summary>
		/// 選択されたファイルが一覧に存在するか判定するメソッドです。
		/// </summary>
		/// <param name="targetFileName">対象のファイルパスです。</param>
		/// <returns>true、一覧に存在する。<br/>
		/// false、一覧に存在しない。</returns>
		private bool ExistsFileName(string targetFileName) {
			// Only rows with a non-null entry in the first column, which are file rows, are
			// compared; the name comparison is exact and case-sensitive.
			for (int i = 0; i < this.fileDataGridView.RowCount; i++) {
				if (this.fileDataGridView[0, i].Value != null) {
					if (this.fileDataGridView[1, i].Value.ToString() == targetFileName) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 選択されているファイルの拡張子の配列を取得するメソッドです。
		/// </summary>
		/// <returns>対象ファイルの拡張子の配列です。</returns>
		private string[] GetFileTypeExt() {
			// Splits the selected filter text on ';' and keeps each part's extension. Example:
			// '*.ifc;*.ifczip' gives '.ifc' and '.ifczip', and '*.*' gives '.*'. SelectedItem is
			// set once BIMcloudExecutionType has been assigned.
			string[] fileExts = this.fileTypeComboBox.SelectedItem.ToString().Split(new char[] { ';' });
			int size = fileExts.Length;
			string[] fileType = new string[size];
			for (int i = 0; i < fileExts.Length; i++) {
				fileType[i] = Path.GetExtension(fileExts[i]);
			}
			return fileType;
		}

		/// <summary>
		/// 入力されたファイル名の確認を行うメソッドです。
		/// </summary>
		/// <param name="targetFileName">対象のファイルパスです。</param>
		/// <returns>true、このフォームで指定したファイル名が有効です。<br />
		/// false、このフォームで指定したファイル名が無効です。</returns>
		private bool ConfirmSelectedFileInDialog(string targetFileName) {
			// An empty name fails without a message, so OK leaves the dialog open with focus on
			// the name box.
			if (string.IsNullOrEmpty(targetFileName)) {
				return false;
			}

			// Check Invalid Characters
			if (targetFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) {
				MessageBox.ShowError(
					"ファイル名に使用できない文字が含まれています。", this.Text);
				return false;
			}

			// The root needs no lookup; any other folder is checked again on the server, and if it
			// is not found the box is reset to the root.
			if (this.folderValueBox.Value != "/") {
				try {
					if (this.bimCloudClient.GetDirectoryEntryFromPath(this.folderValueBox.Value) == null) {
						MessageBox.ShowError(
							"対象のフォルダが存在しません。", this.Text);
						this.folderValueBox.Value = "/";
						return false;
					}
				} catch (ValleLia.Tools.BimCloudPortalServerException portalEx) {
					if (portalEx.ErrorType == BimCloudPortalServerError.NotAccept) {
						// After a new login the list is reloaded and the whole check runs again
						// from the start with the new client.
						if (BimCloudClientLogin(ref this.bimCloudClient)) {
							this.SetFileDataGridView();
							return this.ConfirmSelectedFileInDialog(targetFileName);
						} else {
							Close();
							return false;
						}
					} else {
						MessageBox.ShowError(
							"BIMcloud上のファイル・フォルダ一覧取得処理に失敗しました。" + "\n［Portal］" + "\n　ErrorType：" + portalEx.ErrorType + "\n　Message：" + portalEx.Message);
						return false;
					}
				} catch (System.Net.Http.HttpRequestException) {
					MessageBox.ShowError("ネットワークに接続できません。ネットワークの接続状態を確認してください。");
					return false;
				} catch (Exception ex) {
					MessageBox.ShowError(
						"BIMcloud上のファイル・フォルダ一覧取得処理に失敗しました。" + "\n［Exception］" + "\n　Message：" + ex.Message);
					return false;
				}
			}

			// In save mode an existing file row with the same name asks before overwriting, and
			// the full path under TempDir must pass StringConvert.IsValidPathLength.
			if (this.BIMcloudExecutionType == BIMcloudFolderDialog.ExecutionType.SaveIFC) {
				if (this.ExistsFileName(this.fileNameValueBox.Value)) {
					if (MessageBox.ShowWarningYesNo(
						string.Format("ファイル {0} は既に存在します。\n上書きしますか？", targetFileName), this.Text) != DialogResult.Yes) {
						return false;
					}
				}

				// Check Invalid Length Path
				if (StringConvert.IsValidPathLength(Path.Combine(tempDir, targetFileName)) == false) {
					MessageBox.ShowError(
						"ファイル名が長すぎます。", this.Text);
					return false;
				}
			}

			if (this.BIMcloudExecutionType == BIMcloudFolderDialog.ExecutionType.OpenIFC
				|| this.BIMcloudExecutionType == BIMcloudFolderDialog.ExecutionType.Import) {
				try {
					// Open and import need both a server entry at folder plus name and a matching
					// row in the grid; the entry found here is what BimCloudFileEntry later
					// returns.
					this.bimCloudFileEntry = this.bimCloudClient.GetFileEntryFromPath(this.GetCombineFolderFileName(this.folderValueBox.Value, this.fileNameValueBox.Value));
					if (this.bimCloudFileEntry == null || this.ExistsFileName(this.fileNameValueBox.Value) == false) {
						MessageBox.ShowError(
							"対象のファイルが存在しません。", this.Text);
						this.SetFileDataGridView();
						return false;
					}
				} catch (ValleLia.Tools.BimCloudPortalServerException portalEx) {
					if (portalEx.ErrorType == BimCloudPortalServerError.NotAccept) {
						if (BimCloudClientLogin(ref this.bimCloudClient)) {
							this.SetFileDataGridView();
							return this.ConfirmSelectedFileInDialog(targetFileName);
						} else {
							Close();
							return false;
						}
					} else {
						MessageBox.ShowError(
							"BIMcloud上のファイル・フォルダ一覧取得処理に失敗しました。" + "\n［Portal］" + "\n　ErrorType：" + portalEx.ErrorType + "\n　Message：" + portalEx.Message);
						return false;
					}
				} catch (System.Net.Http.HttpRequestException) {
					MessageBox.ShowError("ネットワークに接続できません。ネットワークの接続状態を確認してください。");
					return false;
				} catch (Exception ex) {
					MessageBox.ShowError(
						"BIMcloud上のファイル・フォルダ一覧取得処理に失敗しました。" + "\n［Exception］" + "\n　Message：" + ex.Message);
					return false;
				}

				// A name without an extension is refused before the filter check.
				string fileExt = Path.GetExtension(targetFileName);
				if (string.IsNullOrEmpty(fileExt)) {
					MessageBox.ShowError(
						"ファイル名に拡張子が設定されておりません。", this.Text);
					return false;
				}
				// The extension must match one listed in any combo entry, not only the selected
				// one, and '.*' is skipped. Example: in open mode the entries give '.ifc',
				// '.ifczip' and '.*', so 'a.IFCZIP' passes while 'a.txt' fails even with '*.*'
				// selected.
				for (int i = 0; i < this.fileTypeComboBox.Items.Count; i++) {
					string[] fileExts = this.fileTypeComboBox.Items[i].ToString().Split(new char[] { ';' });
					for (int j = 0; j < fileExts.Length; j++) {
						string tempExt = Path.GetExtension(fileExts[j]);
						if (tempExt != ".*" && string.Equals(tempExt, fileExt, StringComparison.OrdinalIgnoreCase)) {
							return true;
						}
					}
				}
				MessageBox.ShowError(
					"ファイル名に入力された拡張子は使用できません。", this.Text);
				return false;
			}
			return true;
		}

		/// <summary>
		/// BIMcloudの表示周りの並べ替えを行います。
		/// </summary>
		/// <param name="bimCloudFolderList">BIMcloudのファイル／フォルダの配列です。</param>
		private void SetSortFileDataGridView(BimCloudFolder[] bimCloudFolderList) {
			// Bubble sort in place using string CompareTo, which follows the current culture;
			// after each outer pass the largest remaining name sits at index i.
			for (int i = bimCloudFolderList.Length - 1; i >= 0; i--) {
				for (int j = 0; j <= i - 1; j++) {
					BimCloudFolder bimCloudFolder = bimCloudFolderList[j + 1];
					if (bimCloudFolderList[j].FileName.CompareTo(bimCloudFolder.FileName) > 0) {
						BimCloudFolder temp = bimCloudFolderList[j];
						bimCloudFolderList[j] = bimCloudFolderList[j + 1];
						bimCloudFolderList[j + 1] = temp;
					}
				}
			}

			// ソートされたファイルをデータグリッドに表示
			for (int i = 0; i < bimCloudFolderList.Length; i++) {
				// Each item fills a new row through the index constants, which must match the
				// column order added in InitializeComponent.
				int rowIndex = this.fileDataGridView.Rows.Add();
				BimCloudFolder bimCloudFolder = bimCloudFolderList[i];

				this.fileDataGridView[ColumnBimCloudFileEntryIndex, rowIndex].Value = bimCloudFolder.FileEntry;
				bimCloudFolder = bimCloudFolderList[i];
				this.fileDataGridView[ColumnFileNameIndex, rowIndex].Value = bimCloudFolder.FileName;
				bimCloudFolder = bimCloudFolderList[i];
				this.fileDataGridView[ColumnUpdatedDateIndex, rowIndex].Value = bimCloudFolder.UpdatedDate;
				bimCloudFolder = bimCloudFolderList[i];
				this.fileDataGridView[ColumnSizeIndex, rowIndex].Value = bimCloudFolder.Size;
			}
		}

		/// <summary>
		/// 対象フォルダ名と対象ファイル名を結合し返すメソッドです。
		/// </summary>
		/// <param name="targetFolderName">対象フォルダ名です。</param>
		/// <param name="targetFileName">対象ファイル名です。</param>
		/// <returns>結合したフォルダパス＋ファイル名です。</returns>
		private string GetCombineFolderFileName(string targetFolderName, string targetFileName) {
			// Example: '/' with 'a.ifc' gives '/a.ifc', and '/proj' with 'a.ifc' gives
			// '/proj/a.ifc'.
			if (targetFolderName.EndsWith("/")) {
				return targetFolderName + targetFileName;
			} else {
				return targetFolderName + "/" + targetFileName;
			}
		}
		#endregion

		#region Event
		/// <summary>
		/// ファイル一覧の中の行情報をペイントした時のイベント処理です。
		/// </summary>
		/// <param name="sender">イベント引数です。</param>
		/// <param name="e">イベント引数です。</param>
		private void FileDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e) {
			// Header cells, with row index -1, keep the default painting.
			if (e.RowIndex < 0) {
				return;
			}
			Color fgColor;
			Color bkColor;
			// Colors follow the selection state, so the hand-drawn cell matches the rest of a
			// selected row.
			if ((e.State & DataGridViewElementStates.Selected) != 0) {
				fgColor = e.CellStyle.SelectionForeColor;
				bkColor = e.CellStyle.SelectionBackColor;
			} else {
				fgColor = e.CellStyle.ForeColor;
				bkColor = e.CellStyle.BackColor;
			}

			// Only the name column is drawn by hand, with a folder or file image chosen by whether
			// the row has an entry; setting Handled stops the default text from drawing over it,
			// while other columns paint normally.
			if (e.ColumnIndex == ColumnFileNameIndex) {
				string imgKey;
				if (this.fileDataGridView[ColumnBimCloudFileEntryIndex, e.RowIndex].Value == null) {
					imgKey = "Folder";
				} else {
					imgKey = "File";
				}

				string fileName = this.fileDataGridView[ColumnFileNameIndex, e.RowIndex].Value.ToString();
				Rectangle cellBounds = e.CellBounds;
				ControlPaint.DrawImageItem(e.Graphics, imgKey, fileName, e.CellStyle.Font, cellBounds, fgColor, bkColor);
				e.Handled = true;
			}
		}

		/// <summary>
		/// ファイル一覧の中の行情報をクリックした時のイベント処理です。
		/// </summary>
		/// <param name="sender">イベント引数です。</param>
		/// <param name="e">イベント引数です。</param>
		private void FileDataGridView_CellClick(object sender, DataGridViewCellEventArgs e) {
			if (e.RowIndex < 0) {
				return;
			}

			// Clicking a folder row leaves the name box unchanged, so only file names are copied
			// into it.
			if (this.fileDataGridView[ColumnBimCloudFileEntryIndex, e.RowIndex].Value != null) {
				this.fileNameValueBox.Value = this.fileDataGridView[ColumnFileNameIndex, e.RowIndex].Value.ToString();
			}
		}

		/// <summary>
		/// ファイル一覧の中の行情報をダブルクリックした時のイベント処理です。
		/// </summary>
		/// <param name="sender">イベント引数です。</param>
		/// <param name="e">イベント引数です。</param>
		private void FileDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
			if (e.RowIndex < 0) {
				return;
			}
			// A folder row opens that folder by appending its name to the current path; a file row
			// is validated, and on success setting DialogResult to OK closes the modal dialog.
			if (this.fileDataGridView[ColumnBimCloudFileEntryIndex, e.RowIndex].Value == null) {
				this.folderValueBox.Value = this.GetCombineFolderFileName(this.folderValueBox.Value, this.fileDataGridView[ColumnFileNameIndex, e.RowIndex].Value.ToString());
			} else {
				if (this.ConfirmSelectedFileInDialog(this.fileDataGridView[ColumnFileNameIndex, e.RowIndex].Value.ToString())) {
					this.DialogResult = DialogResult.OK;
				}
			}
		}

		/// <summary>
		/// 対象フォルダを変更した時のイベント処理です。
		/// </summary>
		/// <param name="sender">イベント引数です。</param>
		/// <param name="e">イベント引数です。</param>
		private void FolderValueBox_ValueChanged(object sender, EventArgs e) {
			// The parent button is disabled at the root, since there is no folder above it.
			if (folderValueBox.Value == "/") {
				// 親フォルダ移動を不活性。
				this.upperFolderButton.Enabled = false;
			} else {
				// 親フォルダ移動を活性。
				this.upperFolderButton.Enabled = true;
			}

			// isNetWorkError is true while the network catch below resets the box, so if that
			// assignment re-enters this handler the nested call skips the server lookup and the
			// reload.
			if (isNetWorkError == false) {
				try {
					if (this.folderValueBox.Value == "/") {
						this.bimCloudDirectoryEntry = null;
					} else {
						// A path the server does not know resets the box to the root;
						// bimCloudDirectoryEntry is already null by then, so the reload lists the
						// root.
						BimCloudDirectoryEntry bimCloudDialEntry = this.bimCloudClient.GetDirectoryEntryFromPath(this.folderValueBox.Value);
						bimCloudDirectoryEntry = bimCloudDialEntry;
						if (bimCloudDialEntry == null) {
							this.folderValueBox.Value = "/";
						}
					}
				} catch (ValleLia.Tools.BimCloudPortalServerException portalEx) {
					if (portalEx.ErrorType == BimCloudPortalServerError.NotAccept) {
						if (BimCloudClientLogin(ref this.bimCloudClient)) {
							// After a fresh login the handler runs again for the same path with
							// the new client.
							this.FolderValueBox_ValueChanged(sender, e);
						} else {
							this.Close();
							return;
						}
					} else {
						MessageBox.ShowError(
							"BIMcloud上のファイル・フォルダ一覧取得処理に失敗しました。" + "\n［Portal］" + "\n　ErrorType：" + portalEx.ErrorType + "\n　Message：" + portalEx.Message);
						return;
					}
				} catch (System.Net.Http.HttpRequestException) {
					// On a network failure the box returns to the last resolved directory's path,
					// or to the root when none is known.
					MessageBox.ShowError("ネットワークに接続できません。ネットワークの接続状態を確認してください。");
					this.isNetWorkError = true;
					if (bimCloudDirectoryEntry != null) {
						this.folderValueBox.Value = this.bimCloudDirectoryEntry.Path;
					} else {
						this.folderValueBox.Value = "/";
					}
					this.isNetWorkError = false;
					return;
				} catch (Exception ex) {
					MessageBox.ShowError(
						"BIMcloud上のファイル・フォルダ一覧取得処理に失敗しました。" + "\n［Exception］" + "\n　Message：" + ex.Message);
					return;
				}

				// Reached after the lookup succeeds or after the re-login retry, so the grid
				// reflects the folder in bimCloudDirectoryEntry.
				this.SetFileDataGridView();
			}
		}

		/// <summary>
		/// 上位フォルダボタンをクリックした時のイベント処理です。
		/// </summary>
		/// <param name="sender">イベント引数です。</param>
		/// <param name="e">イベント引数です。</param>
		private void UpperFolderButton_Click(object sender, EventArgs e) {
			string folder = null;
			// Drops the last path segment. Example: '/a/b' splits into '', 'a', 'b', so only 'a'
			// is rejoined, giving '/a'; '/a' splits into '', 'a', the loop does not run, and the
			// result falls back to '/'.
			string[] folderName = this.folderValueBox.Value.Split(new char[] { '/' });
			if (1 < folderName.Length - 1) {
				for (int i = 1; i < folderName.Length - 1; i++) {
					string folderTemp = folderName[i];
					folder = folder + "/" + folderTemp;
				}
			}
			if (string.IsNullOrEmpty(folder)) {
				folder = "/";
			}
			this.folderValueBox.Value = folder;
		}

		/// <summary>
		/// ファイル名を編集終了した時のイベント処理です。
		/// </summary>
		/// <param name="sender">イベント引数です。</param>
		/// <param name="e">イベント引数です。</param>
		private void FileNameValueBox_ValueEditEnd(object sender, EventArgs e) {
			// Only save mode forces an extension: the first extension of the selected filter is
			// appended when the name does not already end with it. Example: with '*.ifczip'
			// selected, 'house' becomes 'house.ifczip'.
			if (this.BIMcloudExecutionType == BIMcloudFolderDialog.ExecutionType.SaveIFC) {
				string defaultExt = this.GetFileTypeExt()[0];
				if (string.IsNullOrEmpty(this.fileNameValueBox.Value) == false) {
					if (this.fileNameValueBox.Value.EndsWith(defaultExt, StringComparison.OrdinalIgnoreCase) == false) {
						this.fileNameValueBox.Value += defaultExt;
					}
				}
			}
		}

		/// <summary>
		/// OKボタンをクリックした時のイベント処理です。
		/// </summary>
		/// <param name="sender">イベント引数です。</param>
		/// <param name="e">イベント引数です。</param>
		private void OKButton_Click(object sender, EventArgs e) {
			// okButton carries DialogResult.OK from the designer, so the click would close the
			// dialog; setting None after a failed check keeps it open and returns focus to the
			// name box.
			if (this.ConfirmSelectedFileInDialog(this.fileNameValueBox.Value) == false) {
				this.DialogResult = DialogResult.None;
				this.fileNameValueBox.Select();
			}
		}

		/// <summary>
		/// ファイル種別のコントロールを選択した時のイベント処理です。
		/// </summary>
		/// <param name="sender">イベント引数です。</param>
		/// <param name="e">イベント引数です。</param>
		private void FileTypeComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			// In save mode the typed name's extension is swapped for the new filter's first one.
			// Example: 'house.ifc' becomes 'house.ifczip' after choosing '*.ifczip'.
			if (this.BIMcloudExecutionType == BIMcloudFolderDialog.ExecutionType.SaveIFC) {
				if (string.IsNullOrEmpty(this.fileNameValueBox.Value) == false) {
					string beforeExt = Path.GetExtension(this.fileNameValueBox.Value);
					string afterExt = this.GetFileTypeExt()[0];
					if (string.IsNullOrEmpty(beforeExt) == false) {
						this.fileNameValueBox.Value = this.fileNameValueBox.Value.Replace(beforeExt, afterExt);
					}
				}
			}
			// The list reloads only once a folder is set, so the combo change made by the
			// BIMcloudExecutionType setter loads nothing while the folder box is still empty.
			if (string.IsNullOrEmpty(this.folderValueBox.Value) == false) {
				this.SetFileDataGridView();
			}
		}
		#endregion

		/// <summary>
		/// ヘルプのトピックIDを取得します。
		/// </summary>
		public virtual string GetHelpTopic() {
			// Each execution type maps to its own help topic ID.
			if (this.BIMcloudExecutionType == ExecutionType.OpenIFC) {
				return "Main.BIMcloudOpenIFC";
			} else if (this.BIMcloudExecutionType == ExecutionType.Import) {
				return "Cmd.IFCdirect.BIMcloudImport";
			} else if (this.BIMcloudExecutionType == ExecutionType.SaveIFC) {
				return "Cmd.IFCdirect.BIMcloudExport";
			} else {
				return null;
			}
		}

		#region Disposeメソッド
		/// <summary>
		/// BIMcloudFolderDialogが使用していたリソースをアンマネージアクセス・マネージアクセスとも解放します。
		/// </summary>
		/// <param name="disposing">マネージ リソースを解放するときは true 、解放しないときは false。</param>
		protected override void Dispose(bool disposing) {
			// With disposing true the component container is released first, and the base form is
			// disposed even if that throws; the finalizer path only calls the base.
			if (disposing) {
				try {
					this.DisposeComponents();
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}

		/// <summary>
		/// コンポーネントのリソースを解放します。
		/// </summary>
		private void DisposeComponents() {
			if (this.components != null) {
				this.components.Dispose();
			}
		}
		#endregion
	}
}
