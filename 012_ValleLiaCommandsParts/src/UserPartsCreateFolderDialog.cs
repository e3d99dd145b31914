/*
 * Asks for a folder name, either for a new folder or to rename an existing one, as chosen by the
 * constructor argument. Load shows TreeFolder's current name, so TreeFolder must be set in both
 * modes, along with Arg and TreeParent. When the dialog is closed with OK, Arg.CheckTreeEdit
 * checks the name and its result is left in EditType. The dialog stays open on an empty name or a
 * None result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts {

	public class UserPartsCreateFolderDialog : System.Windows.Forms.Form {
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.ComponentModel.Container components;

		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxFolderName;
		private System.Windows.Forms.PictureBox pictureBoxFolder;

		private bool modeAdd;

		public SpotPartsCommandArg Arg;

		public SpotPartsTree TreeParent;
		public SpotPartsTree TreeFolder;
		public SpotPartsCommandArg.TreeEditTypes EditType;

		public UserPartsCreateFolderDialog(bool add) {
			try {
				// この呼び出しはデザイナで必要です。
				InitializeComponent();

				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				this.modeAdd = add;
				// A missing image or a failure setting the title is ignored, and the dialog stays
				// usable.
				try {
					this.pictureBoxFolder.Image = ValleLia.Application.SmallImages["Cmd.Parts.UserPartsCreateItemDialog.Dir3"];
					this.Text = this.modeAdd ? "フォルダの追加" : "フォルダ名の変更";
				}
				catch(System.Exception) {
				}
			}
			catch {
				Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			try {
				if(disposing)
				{
					components?.Dispose();
				}
			}
			finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPartsCreateFolderDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.textBoxFolderName = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.pictureBoxFolder = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxFolder)).BeginInit();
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
			//
			// textBoxFolderName
			//
			resources.ApplyResources(this.textBoxFolderName, "textBoxFolderName");
			this.textBoxFolderName.Name = "textBoxFolderName";
			//
			// pictureBoxFolder
			//
			resources.ApplyResources(this.pictureBoxFolder, "pictureBoxFolder");
			this.pictureBoxFolder.Name = "pictureBoxFolder";
			this.pictureBoxFolder.TabStop = false;
			//
			// UserPartsCreateFolderDialog
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.pictureBoxFolder);
			this.Controls.Add(this.textBoxFolderName);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserPartsCreateFolderDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserPartsCreateFolderDialog_FormClosing);
			this.Load += new System.EventHandler(this.UserPartsCreateFolderDialog_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxFolder)).EndInit();
			this.ResumeLayout(false);

		}

		private void UserPartsCreateFolderDialog_Load(object sender, System.EventArgs e)
		{
			this.textBoxFolderName.Text = this.TreeFolder.Name;
		}

		private void UserPartsCreateFolderDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if(this.DialogResult == System.Windows.Forms.DialogResult.OK) {
				if(string.IsNullOrEmpty(this.textBoxFolderName.Text)) {
					ValleLia.Application.MessageBox.ShowError("フォルダ名が入力されていません。", Text);
					e.Cancel = true;
				}
				else {
					// Backslashes in the name become full-width yen signs before the check.
					string name = this.textBoxFolderName.Text.Replace("\\", "￥");
					SpotPartsCommandArg.TreeEditTypes edit_type = this.Arg.CheckTreeEdit(this.modeAdd, this.TreeParent, this.TreeFolder, name);
					this.EditType = edit_type;
					if(edit_type == SpotPartsCommandArg.TreeEditTypes.None) {
						e.Cancel = true;
					}
					else if(!this.modeAdd && this.TreeFolder.Name != name) {
						//【RV0571】：変更前に置換対象を判定する
						int onTree = (null == this.TreeFolder.Parent.FindTreeByName(name)) ? 0 : 1;

						this.TreeFolder.Name = name;
						if(onTree != 0) {
							SpotPartsTree t = this.TreeFolder;
							this.TreeFolder.Parent.Append(t);
						}
					}
					else {
						this.TreeFolder.Name = name;
					}
				}
			}
		}
	}

}
