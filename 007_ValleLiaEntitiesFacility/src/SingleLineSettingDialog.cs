/*
 * Shows a fixed-size modal dialog that hosts an OptionSingleLinePanel for editing single-line
 * symbol settings, and moves those settings between the panel, a caller's SingleLineSetting object
 * and files. The constructor builds the designer controls and creates the panel, but the panel is
 * added to the form only in the Load handler. Callers pass settings in with LoadSetting and read
 * them back with SaveSetting. The import drop-down button opens a menu that reads or writes the
 * panel's state to a user-chosen file or to one fixed file under the local data folder.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using static ValleLia.Application;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using Point = ValleLia.Math.Point;


namespace ValleLia.Entities.Facility {
	/// <summary>
	/// 単線記号設定ダイアログです。
	/// </summary>
	public class SingleLineSettingDialog : Form {
		/// <summary>
		/// Created in the constructor but added to Controls only on Load, so LoadSetting and
		/// SaveSetting can run on it before the dialog is shown.
		/// </summary>
		private OptionSingleLinePanel panel;

		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private ValleLia.Forms.Controls.FlatButton flatButtonImport;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripSetting;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemLoad;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemSave;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemLoadMaster;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemSaveMaster;
		private System.ComponentModel.IContainer components;


		public SingleLineSettingDialog() {
			try {
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				//
				// 単線オプションパネル
				//
				panel = new OptionSingleLinePanel();
			} catch {
				// If designer setup or font setup throws, the components created so far are
				// released before the exception is rethrown.
				Dispose();
				throw;
			}
		}


		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing) {
			// The components container is disposed first, and the finally block makes sure the
			// base form is disposed even if that throws; the return keeps base.Dispose(false) from
			// running as well.
			if (disposing) {
				try {
					if (components != null) {
						components.Dispose();
					}
				} finally {
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}


		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SingleLineSettingDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.flatButtonImport = new ValleLia.Forms.Controls.FlatButton();
			this.contextMenuStripSetting = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ToolStripMenuItemLoad = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripMenuItemSave = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.ToolStripMenuItemLoadMaster = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripMenuItemSaveMaster = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStripSetting.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.ButtonOK_Click);
			// 
			// flatButtonImport
			// 
			resources.ApplyResources(this.flatButtonImport, "flatButtonImport");
			this.flatButtonImport.DropDownButton = true;
			this.flatButtonImport.FlatStyle = false;
			this.flatButtonImport.Name = "flatButtonImport";
			this.flatButtonImport.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonImport.ButtonClick += new System.EventHandler(this.flatButtonImport_ButtonClick);
			// 
			// contextMenuStripSetting
			// 
			this.contextMenuStripSetting.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemLoad,
            this.ToolStripMenuItemSave,
            this.toolStripSeparator2,
            this.ToolStripMenuItemLoadMaster,
            this.ToolStripMenuItemSaveMaster});
			this.contextMenuStripSetting.Name = "contextMenuStripSetting";
			resources.ApplyResources(this.contextMenuStripSetting, "contextMenuStripSetting");
			// 
			// ToolStripMenuItemLoad
			// 
			this.ToolStripMenuItemLoad.Name = "ToolStripMenuItemLoad";
			resources.ApplyResources(this.ToolStripMenuItemLoad, "ToolStripMenuItemLoad");
			this.ToolStripMenuItemLoad.Click += new System.EventHandler(this.ToolStripMenuItemLoad_Click);
			// 
			// ToolStripMenuItemSave
			// 
			this.ToolStripMenuItemSave.Name = "ToolStripMenuItemSave";
			resources.ApplyResources(this.ToolStripMenuItemSave, "ToolStripMenuItemSave");
			this.ToolStripMenuItemSave.Click += new System.EventHandler(this.ToolStripMenuItemSave_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// ToolStripMenuItemLoadMaster
			// 
			this.ToolStripMenuItemLoadMaster.Name = "ToolStripMenuItemLoadMaster";
			resources.ApplyResources(this.ToolStripMenuItemLoadMaster, "ToolStripMenuItemLoadMaster");
			this.ToolStripMenuItemLoadMaster.Click += new System.EventHandler(this.ToolStripMenuItemLoadMaster_Click);
			// 
			// ToolStripMenuItemSaveMaster
			// 
			this.ToolStripMenuItemSaveMaster.Name = "ToolStripMenuItemSaveMaster";
			resources.ApplyResources(this.ToolStripMenuItemSaveMaster, "ToolStripMenuItemSaveMaster");
			this.ToolStripMenuItemSaveMaster.Click += new System.EventHandler(this.ToolStripMenuItemSaveMaster_Click);
			// 
			// SingleLineSettingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.flatButtonImport);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SingleLineSettingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.SingleLineSettingDialog_Load);
			this.contextMenuStripSetting.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion


		/// <summary>
		/// ダイアログに単線設定を読み込みます。
		/// </summary>
		public void LoadSetting(ValleLia.Tools.SingleLineSetting setting) {
			panel.LoadSetting(setting);
		}


		/// <summary>
		/// ダイアログから単線設定を書き込みます。
		/// </summary>
		public void SaveSetting(ValleLia.Tools.SingleLineSetting setting) {
			panel.SaveSetting(setting);
		}


		/// <summary>
		/// ダイアログのLoad
		/// </summary>
		private void SingleLineSettingDialog_Load(object sender, EventArgs e) {
			//
			// 単線オプションパネル
			//
			Controls.Add(panel);
			// The panel is pinned to the form's top-left corner and given tab index 0.
			panel.Location = new System.Drawing.Point(0, 0);
			panel.TabIndex = 0;
		}


		/// <summary>
		///コンテキストメニュー表示
		/// </summary>
		void flatButtonImport_ButtonClick(object sender, EventArgs e) {
			// Passing the button's height as the y offset opens the menu directly below the
			// button.
			contextMenuStripSetting.Show(flatButtonImport, 0, flatButtonImport.Height);
		}


		/// <summary>
		/// 読み込み
		/// </summary>
		private void ToolStripMenuItemLoad_Click(object sender, EventArgs e) {
			OpenFileDialog dialog = new OpenFileDialog();
			// Loading and saving share this Parameters key, so whichever folder was used last
			// becomes the starting folder for both.
			dialog.InitialDirectory = Parameters.GetDirectory("SingleLineSettingDialog.SaveFolder");
			dialog.Filter = "単線表現ファイル (*.RebroSingleLineSetting)|*.RebroSingleLineSetting";
			dialog.RestoreDirectory = true;
			dialog.Multiselect = false;
			dialog.Title = "単線表現の読み込み";
			// Cancelling leaves both the remembered folder and the panel unchanged.
			if (ModalDialog.Show(dialog) != DialogResult.OK) {
				return;
			}
			// The folder is stored before importing, so it is remembered even if the import fails.
			Parameters.set_String("SingleLineSettingDialog.SaveFolder", Path.GetDirectoryName(dialog.FileName));
			panel.Import(dialog.FileName);
		}


		/// <summary>
		/// 書きこみ
		/// </summary>
		private void ToolStripMenuItemSave_Click(object sender, EventArgs e) {
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.InitialDirectory = Parameters.GetDirectory("SingleLineSettingDialog.SaveFolder");
			dialog.Filter = "単線表現ファイル (*.RebroSingleLineSetting)|*.RebroSingleLineSetting";
			dialog.RestoreDirectory = true;
			dialog.DefaultExt = "RebroSingleLineSetting";
			// The default name is the prefix plus today's date as six digits (yyMMdd), and the
			// next line makes it unique within the starting folder for this extension.
			dialog.FileName = "単線表現" + DateTime.Today.ToString("yyMMdd");
			dialog.FileName = StringConvert.GetUniqueFileName(dialog.InitialDirectory, dialog.FileName, dialog.DefaultExt);
			dialog.Title = "単線表現の保存";
			if (ModalDialog.Show(dialog) != DialogResult.OK) {
				return;
			}
			Parameters.set_String("SingleLineSettingDialog.SaveFolder", Path.GetDirectoryName(dialog.FileName));
			panel.Export(dialog.FileName);
		}


		/// <summary>
		/// 『図面の初期値』から読み込む
		/// </summary>
		private void ToolStripMenuItemLoadMaster_Click(object sender, EventArgs e) {
			// This import happens only after the user answers Yes, and it reads the same fixed
			// file that the save-master item writes.
			if (ValleLia.Application.MessageBox.ShowInformationYesNo("単線記号の設定を「図面の初期値」から読み込みます。", "「図面の初期値」から読み込む") != DialogResult.Yes) return;
			//
			panel.Import(Directories.LocalDataFiles + "SingleLineSetting.dat");
		}


		/// <summary>
		/// 『図面の初期値』として書き込む
		/// </summary>
		private void ToolStripMenuItemSaveMaster_Click(object sender, EventArgs e) {
			if (ValleLia.Application.MessageBox.ShowInformationYesNo("単線記号の設定を「図面の初期値」に保存します。", "「図面の初期値」に保存する") != DialogResult.Yes) return;
			//
			panel.Export(Directories.LocalDataFiles + "SingleLineSetting.dat");
		}


		/// <summary>ＯＫボタンを押した時の処理</summary>
		private void ButtonOK_Click(object sender, EventArgs e) {
			// Runs before the dialog closes with the OK result set on the button.
			InfomationDialog.ShowMessage("単線記号の設定", "手動隠線されている場合\r\n解除すると、記号の設定が反映されます。", null, "Facility.SingleLineSettingDialog.Ignore", true);
		}
	}
}
