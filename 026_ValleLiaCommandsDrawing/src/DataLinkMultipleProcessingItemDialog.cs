/*
 * Shows a modal dialog that edits one DataLinkBatchItem: a type name, whether data is loaded or
 * saved, whether a file path is used and in which form, and an update flag for circuit entities.
 * OnLoad copies the item's values into the controls, and the control handlers keep enabled states
 * and the OK button in step. OnFormClosing checks the resolved path and can cancel the close, and
 * OnFormClosed writes the controls back into the item only when the result is OK. The form height
 * snaps to one of two values, depending on whether the board group is visible, and WndProc blocks
 * vertical resizing. Static helpers build the open and save dialogs and check a path.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Tools;
using static ValleLia.Application;
using Message = System.Windows.Forms.Message;

namespace ValleLia.Commands.Drawing {
	/// <summary>
	/// The caller fills TypeNames and sets Command, which relative-path handling needs, then shows
	/// the dialog. On OK it reads BatchItem, which carries the edited values.
	/// </summary>
	public class DataLinkMultipleProcessingItemDialog : Form {
		private Button buttonOK;
		private Button buttonCancel;
        private Forms.Controls.ValueBox valueBoxType;
        private GroupBox groupBox1;
        private Forms.Controls.RadioButton radioButtonSave;
        private Forms.Controls.RadioButton radioButtonLoad;
        private GroupBox groupBox2;
        private Forms.Controls.RadioButton radioButtonPath;
        private Forms.Controls.RadioButton radioButtonDelegate;
        private Forms.Controls.HelpIcon helpIconDelegate;
        private GroupBox groupBoxElBoard;
        private CheckBox checkBoxUpdateCircuitEntities;
        private Panel panel1;
        private Panel panelPath;
        private Forms.Controls.HelpIcon helpIconPath;
        private Forms.Controls.RadioButton radioButtonAbsolute;
        private Forms.Controls.RadioButton radioButtonRelative;
        private Label label1;
        private Forms.Controls.FlatButton flatButtonBrowse;
        private Forms.Controls.ValueBox valueBoxPath;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components;
		public Command Command;

        /// <summary>
        /// These are the Win32 non-client hit-test message and the hit-test codes that WndProc
        /// remaps.
        /// </summary>
        private const int WM_NCHITTEST = 0x84;
        private const int HTLEFT = 10;
        private const int HTRIGHT = 11;
        private const int HTTOP = 12;
        private const int HTTOPLEFT = 13;
        private const int HTTOPRIGHT = 14;
        private const int HTBOTTOM = 15;
        private const int HTBOTTOMLEFT = 16;
        private const int HTBOTTOMRIGHT = 17;
        private const int HTBORDER = 18;

		/// <summary>
		/// The order matters. The designer sets no border, so the form is made resizable first. The
		/// full height, with the board group shown, is recorded before the group is hidden.
		/// MinimumSize and minHeight are taken from the shrunk size.
		/// </summary>
		public DataLinkMultipleProcessingItemDialog() {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
            bool succeeded = false;
            try {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                this.FormBorderStyle = FormBorderStyle.Sizable;
                // maxHeight is captured while the board group is still visible, so it includes the
                // group's height.
                this.maxHeight = Height;
                // The form is not visible yet, so the early return in ShowBoardManagementGroup
                // does not apply and the height really shrinks.
                this.ShowBoardManagementGroup(false);
                // MinimumSize is set after shrinking, so the collapsed size becomes the lower
                // limit for width and height.
                base.MinimumSize = Size;
                this.minHeight = Height;
                // A fresh enabled item is the default. OnLoad reads it, and OnFormClosed
                // overwrites it on OK.
                this.batchItem = new DataLinkBatchItem();
                this.batchItem.Enable = true;
                succeeded = true;
            } finally {
				// If any setup step throws, the half-built form is disposed before the exception
				// propagates.
				if (!succeeded) {
					base.Dispose(true);
				}
			}
		}
        /// <summary>
        /// コンポーネントを破棄します。
        /// </summary>
        private void DisposeComponents() {
            if (components != null) {
                components.Dispose();
            }
            GC.KeepAlive(this);
        }
        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DataLinkMultipleProcessingItemDialog));
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.valueBoxType = new Forms.Controls.ValueBox();
            this.groupBox1 = new GroupBox();
            this.radioButtonSave = new Forms.Controls.RadioButton();
            this.radioButtonLoad = new Forms.Controls.RadioButton();
            this.groupBox2 = new GroupBox();
            this.panel1 = new Panel();
            this.panelPath = new Panel();
            this.helpIconPath = new Forms.Controls.HelpIcon();
            this.radioButtonAbsolute = new Forms.Controls.RadioButton();
            this.radioButtonRelative = new Forms.Controls.RadioButton();
            this.label1 = new Label();
            this.flatButtonBrowse = new Forms.Controls.FlatButton();
            this.valueBoxPath = new Forms.Controls.ValueBox();
            this.radioButtonDelegate = new Forms.Controls.RadioButton();
            this.radioButtonPath = new Forms.Controls.RadioButton();
            this.helpIconDelegate = new Forms.Controls.HelpIcon();
            this.groupBoxElBoard = new GroupBox();
            this.checkBoxUpdateCircuitEntities = new CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelPath.SuspendLayout();
            this.groupBoxElBoard.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // valueBoxType
            // 
            resources.ApplyResources(this.valueBoxType, "valueBoxType");
            this.valueBoxType.Name = "valueBoxType";
            this.valueBoxType.Style = Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxType.SelectedIndexChanged += new EventHandler(this.ValueBoxType_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.radioButtonSave);
            this.groupBox1.Controls.Add(this.radioButtonLoad);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // radioButtonSave
            // 
            resources.ApplyResources(this.radioButtonSave, "radioButtonSave");
            this.radioButtonSave.Name = "radioButtonSave";
            // 
            // radioButtonLoad
            // 
            resources.ApplyResources(this.radioButtonLoad, "radioButtonLoad");
            this.radioButtonLoad.Checked = true;
            this.radioButtonLoad.Name = "radioButtonLoad";
            this.radioButtonLoad.TabStop = true;
            this.radioButtonLoad.CheckedChanged += new EventHandler(this.RadioButtonLoad_CheckedChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.panel1);
            this.groupBox2.Controls.Add(this.radioButtonDelegate);
            this.groupBox2.Controls.Add(this.radioButtonPath);
            this.groupBox2.Controls.Add(this.helpIconDelegate);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.panelPath);
            this.panel1.Controls.Add(this.flatButtonBrowse);
            this.panel1.Controls.Add(this.valueBoxPath);
            this.panel1.Name = "panel1";
            // 
            // panelPath
            // 
            resources.ApplyResources(this.panelPath, "panelPath");
            this.panelPath.Controls.Add(this.helpIconPath);
            this.panelPath.Controls.Add(this.radioButtonAbsolute);
            this.panelPath.Controls.Add(this.radioButtonRelative);
            this.panelPath.Controls.Add(this.label1);
            this.panelPath.Name = "panelPath";
            // 
            // helpIconPath
            // 
            resources.ApplyResources(this.helpIconPath, "helpIconPath");
            this.helpIconPath.Name = "helpIconPath";
            this.helpIconPath.PageName = "DataLinkPath";
            // 
            // radioButtonAbsolute
            // 
            resources.ApplyResources(this.radioButtonAbsolute, "radioButtonAbsolute");
            this.radioButtonAbsolute.Name = "radioButtonAbsolute";
            // 
            // radioButtonRelative
            // 
            resources.ApplyResources(this.radioButtonRelative, "radioButtonRelative");
            this.radioButtonRelative.Checked = true;
            this.radioButtonRelative.Name = "radioButtonRelative";
            this.radioButtonRelative.TabStop = true;
            this.radioButtonRelative.CheckedChanged += new EventHandler(this.RadioButtonRelative_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // flatButtonBrowse
            // 
            resources.ApplyResources(this.flatButtonBrowse, "flatButtonBrowse");
            this.flatButtonBrowse.FlatStyle = false;
            this.flatButtonBrowse.Name = "flatButtonBrowse";
            this.flatButtonBrowse.TextHorizontalAlignment = Forms.Controls.FlatButton.TextAlignment.Left;
            this.flatButtonBrowse.ButtonClick += new EventHandler(this.FlatButtonBrowse_ButtonClick);
            // 
            // valueBoxPath
            // 
            resources.ApplyResources(this.valueBoxPath, "valueBoxPath");
            this.valueBoxPath.BoxOnly = true;
            this.valueBoxPath.Name = "valueBoxPath";
            this.valueBoxPath.ValueChanged += new EventHandler(this.ValueBoxPath_ValueChanged);
            // 
            // radioButtonDelegate
            // 
            resources.ApplyResources(this.radioButtonDelegate, "radioButtonDelegate");
            this.radioButtonDelegate.Name = "radioButtonDelegate";
            // 
            // radioButtonPath
            // 
            resources.ApplyResources(this.radioButtonPath, "radioButtonPath");
            this.radioButtonPath.Checked = true;
            this.radioButtonPath.Name = "radioButtonPath";
            this.radioButtonPath.TabStop = true;
            this.radioButtonPath.CheckedChanged += new EventHandler(this.RadioButtonPath_CheckedChanged);
            // 
            // helpIconDelegate
            // 
            resources.ApplyResources(this.helpIconDelegate, "helpIconDelegate");
            this.helpIconDelegate.Name = "helpIconDelegate";
            this.helpIconDelegate.PageName = "DataLinkMultipleProcessingDelegate";
            // 
            // groupBoxElBoard
            // 
            resources.ApplyResources(this.groupBoxElBoard, "groupBoxElBoard");
            this.groupBoxElBoard.Controls.Add(this.checkBoxUpdateCircuitEntities);
            this.groupBoxElBoard.Name = "groupBoxElBoard";
            this.groupBoxElBoard.TabStop = false;
            // 
            // checkBoxUpdateCircuitEntities
            // 
            resources.ApplyResources(this.checkBoxUpdateCircuitEntities, "checkBoxUpdateCircuitEntities");
            this.checkBoxUpdateCircuitEntities.Name = "checkBoxUpdateCircuitEntities";
            this.checkBoxUpdateCircuitEntities.UseVisualStyleBackColor = true;
            // 
            // DataLinkMultipleProcessingItemDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.groupBoxElBoard);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.valueBoxType);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataLinkMultipleProcessingItemDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panelPath.ResumeLayout(false);
            this.groupBoxElBoard.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// This is the drop-down's own item collection. Callers fill it before showing the dialog,
        /// and OnLoad selects its first entry when the item has no type name.
        /// </summary>
        public Forms.Controls.ValueBoxItems TypeNames {
            get {
                Forms.Controls.ValueBoxItems ret = this.valueBoxType.Items;
                GC.KeepAlive(this);
                return ret;
            }
        }
        public DataLinkBatchItem BatchItem {
            get { return this.batchItem; }
        }
        /// <summary>
        /// Gives read-only public access to the current drop-down value, for example from a
        /// TypeSelectChanged handler.
        /// </summary>
        public string CurrentTypeName {
            get { return this.TypeName;  }
        }
        private string TypeName {
            get {
                string ret = this.valueBoxType.Value;
                GC.KeepAlive(this);
                return ret;
            }
            set {
                this.valueBoxType.Value = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// True means load and false means save. The setter sets both radio buttons, so the pair
        /// stays consistent without relying on group auto-unchecking.
        /// </summary>
        private bool LoadExcel {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                bool ret = this.radioButtonLoad.Checked;
                GC.KeepAlive(this);
                return ret;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                this.radioButtonLoad.Checked = value;
                this.radioButtonSave.Checked = !value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// True means file-path mode and false means delegate mode. OnFormClosed stores a FilePath
        /// only in path mode.
        /// </summary>
        private bool FileType {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                bool ret = this.radioButtonPath.Checked;
                GC.KeepAlive(this);
                return ret;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                this.radioButtonPath.Checked = value;
                this.radioButtonDelegate.Checked = !value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Holds the text exactly as shown, which may be relative. Use GetFullPath to get the
        /// resolved path.
        /// </summary>
        private string Path {
            get {
                string ret = this.valueBoxPath.Value;
                GC.KeepAlive(this);
                return ret;
            }
            set {
                this.valueBoxPath.Value = value;
                GC.KeepAlive(this);
            }
        }
        private bool Relative {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                bool ret = this.radioButtonRelative.Checked;
                GC.KeepAlive(this);
                return ret;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                this.radioButtonRelative.Checked = value;
                this.radioButtonAbsolute.Checked = !value;
                GC.KeepAlive(this);
            }
        }
        private bool UpdateCircuitEntities {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                bool ret = this.checkBoxUpdateCircuitEntities.Checked;
                GC.KeepAlive(this);
                return ret;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                this.checkBoxUpdateCircuitEntities.Checked = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// The height fields are zero until the constructor measures them, and OnSizeChanged does
        /// no snapping while either is zero. skipSizeCheck suppresses snapping while
        /// ShowBoardManagementGroup resizes the form.
        /// </summary>
        private DataLinkBatchItem batchItem;
        private int maxHeight;
        private int minHeight;
        private bool skipSizeCheck;
        /// <summary>
        /// Raised on every change of the type drop-down, including the selection OnLoad makes.
        /// </summary>
        public event EventHandler TypeSelectChanged;

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);

            // With no stored type name, index 0 is selected only when there is at least one entry,
            // so an empty list leaves the drop-down blank.
            if (string.IsNullOrEmpty(this.BatchItem.TypeName)) {
                if (this.TypeNames.Count > 0) {
                    this.valueBoxType.SelectedIndex = 0;
                }
            } else {
                this.TypeName = this.BatchItem.TypeName;
            }

            // Setting these radio states fires the CheckedChanged handlers only when a state
            // actually changes, which in turn updates the enabled controls.
            this.LoadExcel = this.BatchItem.LoadExcel;
            // A null FilePath is what marks delegate mode in the item, so the path controls are
            // filled only when it is present.
            if (this.BatchItem.FilePath != null) {
                this.FileType = true;
                this.Path = BatchItem.FilePath.Path;
                this.Relative = this.BatchItem.FilePath.Relative;
            } else {
                this.FileType = false;
            }

            this.UpdateCircuitEntities = this.BatchItem.UpdateElBoardCircuitEntities;

            // This call is needed because, if FileType did not change,
            // RadioButtonPath_CheckedChanged never ran to refresh the OK button.
            this.UpdateButtonOK();
        }
        protected override void OnFormClosing(FormClosingEventArgs e) {
            base.OnFormClosing(e);

            // Only an OK close is validated, and delegate mode skips the path check. An empty
            // message means valid. Otherwise the error is shown and e.Cancel keeps the dialog
            // open.
            if (this.DialogResult == DialogResult.OK) {
                string message = null;
                if (this.FileType) {
                    message = DataLinkMultipleProcessingItemDialog.VerifyFilePath(GetFullPath(), this.LoadExcel);
                }
                if (!string.IsNullOrEmpty(message)) {
                    Application.MessageBox.ShowError(message, this.Text);
                    e.Cancel = true;
                }
            }
            GC.KeepAlive(this);
        }
        protected override void OnFormClosed(FormClosedEventArgs e) {
            base.OnFormClosed(e);

            // The item is updated only on OK, so Cancel leaves the caller's BatchItem untouched.
            if (this.DialogResult == DialogResult.OK) {
                this.BatchItem.TypeName = this.TypeName;
                this.BatchItem.LoadExcel = this.LoadExcel;

                if (this.FileType) {
                    // A new DataLinkBatchFilePath is created each time. It stores the resolved
                    // full path, plus the Relative flag to remember the chosen form.
                    this.BatchItem.FilePath = new DataLinkBatchFilePath();
                    this.BatchItem.FilePath.Path = GetFullPath();
                    this.BatchItem.FilePath.Relative = this.Relative;
                } else {
                    this.BatchItem.FilePath = null;
                }
                // When the checkbox reports not visible, false is stored whatever its checked
                // state.
                if (this.checkBoxUpdateCircuitEntities.Visible) {
                    this.BatchItem.UpdateElBoardCircuitEntities = this.UpdateCircuitEntities;
                } else {
                    this.BatchItem.UpdateElBoardCircuitEntities = false;
                }
            }
        }

        /// <summary>
        /// Snaps Height to maxHeight when the board group is shown, else to minHeight. Setting
        /// Height re-enters this method, which then passes to the base once the height matches. The
        /// early return means base.OnSizeChanged runs only for the final size. For example, with
        /// minHeight 250, a height of 300 is set back to 250.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e) {
            if (this.maxHeight > 0 && this.minHeight > 0 && !this.skipSizeCheck) {
                if (this.groupBoxElBoard.Visible) {
                    int height = this.maxHeight;
                    if (this.Height != height) {
                        this.Height = height;
                        return;
                    }
                } else {
                    int height = this.minHeight;
                    if (this.Height != height) {
                        this.Height = height;
                        return;
                    }
                }
            }
            base.OnSizeChanged(e);
        }
        /// <summary>
        /// After the default hit test, top and bottom edges report a plain border and corners
        /// report the left or right edge. Only width can then be dragged, which matches the height
        /// snapping.
        /// </summary>
        protected override void WndProc(ref Message m) {
            if (m.Msg == WM_NCHITTEST) {
                base.WndProc(ref m);

                if (m.Result == new IntPtr(HTBOTTOM) || m.Result == new IntPtr(HTTOP)) {
                    m.Result = new IntPtr(HTBORDER);
                } else if (m.Result == new IntPtr(HTBOTTOMLEFT) || m.Result == new IntPtr(HTTOPLEFT)) {
                    m.Result = new IntPtr(HTLEFT);
                } else if (m.Result == new IntPtr(HTBOTTOMRIGHT) || m.Result == new IntPtr(HTTOPRIGHT)) {
                    m.Result = new IntPtr(HTRIGHT);
                }
                GC.KeepAlive(this);
            } else {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// The start folder comes from the file's own folder, or else from the stored parameter key
        /// + "Folder". CheckFileExists is off, so the FileOk handlers do the checking and run in
        /// the order they are added.
        /// </summary>
        public static OpenFileDialog CreateOpenFileDialog(string filename, string key) {
            string initialDirectory = null;
            if (!string.IsNullOrEmpty(filename)) {
                initialDirectory = System.IO.Path.GetDirectoryName(filename);
            }
            if (string.IsNullOrEmpty(initialDirectory)) {
                initialDirectory = Application.Parameters.GetDirectory(key + "Folder");
            }

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = initialDirectory;
            dialog.Filter = "Microsoft Excelファイル(*.xlsx;*.xlsm;*.xls)|*.xlsx;*.xlsm;*.xls";
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;
            dialog.FileName = System.IO.Path.GetFileName(filename);
            dialog.Title = "Excelファイルの選択";
            dialog.CheckFileExists = false;
            dialog.FileOk += new System.ComponentModel.CancelEventHandler(Application.Tools.CheckSpecifiedFileExt);
            dialog.FileOk += new System.ComponentModel.CancelEventHandler(Application.Tools.CheckFileNameLength);
            dialog.FileOk += new System.ComponentModel.CancelEventHandler(Command.ExistsNotWorksheetInExcel);

            return dialog;
        }
        /// <summary>
        /// The start folder is chosen as for the open dialog. OverwritePrompt is off, so choosing
        /// an existing file is accepted without a prompt.
        /// </summary>
        public static SaveFileDialog CreateSaveFileDialog(string filename, string key) {
            string extension = System.IO.Path.GetExtension(filename);

            string initialDirectory = null;
            if (!string.IsNullOrEmpty(filename)) {
                initialDirectory = System.IO.Path.GetDirectoryName(filename);
            }
            if (string.IsNullOrEmpty(initialDirectory)) {
                initialDirectory = Application.Parameters.GetDirectory(key + "Folder");
            }

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.InitialDirectory = initialDirectory;
            dialog.DefaultExt = extension;
            dialog.Filter = "Excel ブック (*.xlsx)|*.xlsx|Excel マクロ有効ブック (*.xlsm)|*.xlsm|Excel 97-2003 ブック (*.xls)|*.xls";
            dialog.RestoreDirectory = true;
            dialog.OverwritePrompt = false;
            dialog.FileName = System.IO.Path.GetFileName(filename);
            dialog.FileOk += new System.ComponentModel.CancelEventHandler(Application.Tools.CheckFileNameLength);

            // FilterIndex is 1-based, and the filter alternates description and pattern, so the
            // pattern for pair i sits at i + 1 and its index is i / 2 + 1. For "a.XLSM", the
            // pattern "*.xlsm" matches at i = 2, giving 2. No extension or no match falls back to
            // 1.
            int index = 0;
            if (!string.IsNullOrEmpty(extension)) {
                extension = "*" + extension.ToLower();

                string[] filters = dialog.Filter.Split(new char[] { '|' });
                for (int i = 0; i < filters.Length; i += 2) {
                    string[] exts = filters[i + 1].Split(new char[] { ';' });
                    for (int j = 0; j < exts.Length; j++) {
                        if (exts[j].ToLower() == extension) {
                            index = i / 2 + 1;
                            break;
                        }
                    }
                    if (index >= 1) {
                        break;
                    }
                }
            }
            if (index == 0) {
                index = 1;
            }
            dialog.FilterIndex = index;

            return dialog;
        }
        /// <summary>
        /// Returns the first failing check's message, or "" when the path passes. The order is:
        /// folder part, folder exists, not itself a folder, valid characters, length, and for
        /// loading only, no non-worksheet sheets.
        /// </summary>
        public static string VerifyFilePath(string path, [MarshalAs(UnmanagedType.U1)] bool isLoadExcel) {
            string directory = null;
            try {
                // If GetDirectoryName throws on a malformed path, its exception message is
                // returned as the error.
                directory = System.IO.Path.GetDirectoryName(path);

            } catch (Exception e) {
                return e.Message;
            }
            // A path with no folder part yields a null or empty directory, which Directory.Exists
            // reports as missing, so it fails here.
            if (!System.IO.Directory.Exists(directory)) {
                return "フォルダが見つかりません。";
            }
            if (System.IO.Directory.Exists(path)) {
                return "フォルダは指定できません。";
            }
            // ファイル名が有効か調べる.
            if (!StringConvert.IsValidPathName(path, true)) {
                return "ファイル名またはパスは有効ではありません。\n使用できない文字が含まれています。\n";
            }
            // 文字長を超えていないか調べる.
            if (!StringConvert.IsValidPathLength(path)) {
                return "指定されたパスが長すぎます。パスは260文字未満にしてください。ただし、全角文字が含まれる場合は、全角文字を２文字として297文字未満にしてください。";
            }
            if (isLoadExcel) {
                if (DataLinkSetting.ExistsNotWorksheetInExcel(path)) {
                    return "ワークシートでないシートが含まれているExcelファイルは指定できません。";
                }
            }
            return "";
        }


        /// <summary>
        /// The early return only applies once the form is shown. Before that, every call adds or
        /// removes the group's height.
        /// </summary>
        public void ShowBoardManagementGroup([MarshalAs(UnmanagedType.U1)] bool visible) {
            // 二重チェック.
            if (this.Visible && groupBoxElBoard.Visible == visible) {
                GC.KeepAlive(this);
                return;
            }
            // This flag stops OnSizeChanged from snapping the height back to the old target while
            // it changes.
            this.skipSizeCheck = true;
            if (visible) {
                // When showing, the form grows before the group appears. When hiding, the group
                // disappears before the form shrinks, so the group never sits outside the client
                // area.
                int height = this.groupBoxElBoard.Height;
                this.Height += height;
                this.groupBoxElBoard.Visible = true;
            } else {
                this.groupBoxElBoard.Visible = false;
                int height = this.groupBoxElBoard.Height;
                this.Height -= height;
            }
            this.skipSizeCheck = false;
        }

        /// <summary>
        /// OK is disabled only in path mode with an empty path. Delegate mode always allows OK.
        /// </summary>
        private void UpdateButtonOK() {
            bool enabled = true;
            if (this.FileType) {
                enabled = !string.IsNullOrEmpty(this.Path);
            }
            this.buttonOK.Enabled = enabled;

            GC.KeepAlive(this);
        }
        /// <summary>
        /// A relative path is resolved against Command.Document, so Command must be set before this
        /// runs in relative mode. An absolute path is returned as typed.
        /// </summary>
        private string GetFullPath() {
            if (this.Relative) {
                string full = DataLinkSetting.GetFullPath(this.Command.Document, this.Path);
                GC.KeepAlive(this);
                return full;
            } else {
                GC.KeepAlive(this);
                return this.Path;
            }
        }

        private void ValueBoxType_SelectedIndexChanged(object sender, EventArgs e) {
            // The delegate is copied first, so the null check and the call see the same subscriber
            // list.
            EventHandler handler = this.TypeSelectChanged;
            if (handler != null) {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The board-management group is usable only when loading. Because the radio buttons share
        /// a group, switching to Save also fires this through Load unchecking.
        /// </summary>
        private void RadioButtonLoad_CheckedChanged(object sender, EventArgs e) {
            this.groupBoxElBoard.Enabled = this.LoadExcel;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The path box, browse button and relative/absolute panel follow path mode, and OK is
        /// re-evaluated because its rule depends on that mode.
        /// </summary>
        private void RadioButtonPath_CheckedChanged(object sender, EventArgs e) {
            bool enabled = this.FileType;
            this.valueBoxPath.Enabled = enabled;
            this.flatButtonBrowse.Enabled = enabled;
            this.panelPath.Enabled = enabled;

            this.UpdateButtonOK();
        }
        /// <summary>
        /// Toggling between relative and absolute rewrites the current text into the other form
        /// against the document. If the conversion fails, or the box is empty, the text stays as it
        /// is.
        /// </summary>
        private void RadioButtonRelative_CheckedChanged(object sender, EventArgs e) {
            string path = null;

            path = this.Path;
            if (!string.IsNullOrEmpty(path)) {
                if (DataLinkSetting.TryChangePath(this.Command.Document, ref path, this.Relative)) {
                    this.Path = path;
                }
            }
        }

        /// <summary>
        /// The dialog is seeded with the resolved full path. Load mode opens an existing workbook,
        /// and save mode chooses a target.
        /// </summary>
        private void FlatButtonBrowse_ButtonClick(object sender, EventArgs e) {
            FileDialog dialog;
            string fileName = null;

            if (this.LoadExcel) {
                const string key = "Cmd.Drawing.DataLink.DataLinkMultipleProcessing.ItemDialog.";
                dialog = CreateOpenFileDialog(GetFullPath(), key);
            } else {
                const string key = "Cmd.Drawing.DataLink.DataLinkMultipleProcessing.ItemDialog.";
                dialog = CreateSaveFileDialog(GetFullPath(), key);
            }

            if (ModalDialog.Show(dialog) == DialogResult.OK) {
                {
                    const string key = "Cmd.Drawing.DataLink.DataLinkMultipleProcessing.ItemDialog.";
                    // The chosen file's folder is remembered under the same key, so the next
                    // dialog starts there when no path is set.
                    Application.Parameters.set_String(key + "Folder", System.IO.Path.GetDirectoryName(dialog.FileName));
                }

                fileName = dialog.FileName;
                // The picked absolute name is turned into a relative path when Relative is
                // checked, then shown in the path box.
                DataLinkSetting.TryChangePath(this.Command.Document, ref fileName, this.Relative);
                this.Path = fileName;

                this.UpdateButtonOK();
            }
        }

        private void ValueBoxPath_ValueChanged(object sender, EventArgs e) {
            this.UpdateButtonOK();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)] bool disposing) {
            // Component disposal runs first, and the finally block makes the base form dispose
            // even if that throws.
            if (disposing) {
                try {
                    DisposeComponents();
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
    }
}
