/*
 * Runs a modal dialog that reads a tab name, either for a new tab or for renaming one. The caller
 * must set Arg, TreeParent and TreeTab before showing it. Load copies TreeTab.Name into the text
 * box. When the dialog closes with OK, the name is checked and normalised, Arg.CheckTreeEdit picks
 * the edit type, which is stored in EditType, and the dialog either stays open or writes the name
 * back to TreeTab.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DA = ValleLia.Application;
using DT = ValleLia.Tools;

#pragma warning disable 1591
#pragma warning disable CS0108  // 前方互換性のための非表示メンバー「。XXXX」を利用には new キーワードが必要です。
#pragma warning disable CS1591
#pragma warning disable 618

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// UserPartsCreateTabDialog の概要の説明です。
	/// </summary>
	public class UserPartsCreateTabDialog : System.Windows.Forms.Form
	{
		#region 各フォーム独自のコントロール変数
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxTabName;
		private System.Windows.Forms.PictureBox pictureBoxTab;
		#endregion

		#region フォーム共通コントロール
		private System.ComponentModel.Container components = null;
		#endregion

		#region コンストラクタ
        /// <summary>
        /// The add flag sets modeAdd, which chooses the window title and is passed on to
        /// CheckTreeEdit.
        /// </summary>
        public UserPartsCreateTabDialog(bool add)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			bool completed = false;
			try
			{
				InitializeComponent();

                // 各フォームで標準のフォントを設定
                DA.DpiHelper.SetupDefaultFont(this);

                modeAdd = add;

				//ボタン
				try
				{
					string imageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir1";
					this.pictureBoxTab.Image = DA.SmallImages[imageKey];

					string title;
					if (modeAdd) title = "タブの追加"; else title = "タブ名の変更";
					this.Text = title;
					completed = true;
					// Returning inside the try still runs the finally block, and completed is
					// already true, so the form is not disposed.
					return;
				}
				catch (Exception)
				{
					// If the image lookup throws, the form is kept but the title is not set
					// either, because the title lines come after it.
					completed = true;
					return;
				}
			}
			finally
			{
				if (completed == false)
				{
					base.Dispose(true);
				}
			}
		}
		#endregion

		#region ガベージコレクション
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		private void Closing()					// new は不要
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		#endregion

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPartsCreateTabDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.textBoxTabName = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.pictureBoxTab = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTab)).BeginInit();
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
			// textBoxTabName
			// 
			resources.ApplyResources(this.textBoxTabName, "textBoxTabName");
			this.textBoxTabName.Name = "textBoxTabName";
			// 
			// pictureBoxTab
			// 
			resources.ApplyResources(this.pictureBoxTab, "pictureBoxTab");
			this.pictureBoxTab.Name = "pictureBoxTab";
			this.pictureBoxTab.TabStop = false;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.pictureBoxTab);
			this.Controls.Add(this.textBoxTabName);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserPartsCreateTabDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserPartsCreateTabDialog_FormClosing);
			this.Load += new System.EventHandler(this.UserPartsCreateTabDialog_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTab)).EndInit();
			this.ResumeLayout(false);

        }
		#endregion

        private void UserPartsCreateTabDialog_Load(object sender, EventArgs e)
        {
            // TreeTab must be assigned before the dialog is shown, or this line throws a
            // NullReferenceException.
            this.textBoxTabName.Text = this.TreeTab.Name;
        }

        private void UserPartsCreateTabDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
				// An empty name shows an error and cancels the close, so the user stays in the
				// dialog.
				if (string.IsNullOrEmpty(this.textBoxTabName.Text))
                {
                    DA.MessageBox.ShowError("タブ名が入力されていません。", this.Text);
                    e.Cancel = true;
                    return;
                }

                // For example, "A\B" becomes "A￥B"; this converted name is the one that is checked
                // and stored.
                string name = this.textBoxTabName.Text.Replace("\\", "￥");

                // EditType is stored before the Cancel test, so it holds the most recent result
                // even when the dialog stays open.
                SpotPartsCommandArg.TreeEditTypes treeEditType = Arg.CheckTreeEdit(this.modeAdd, this.TreeParent, this.TreeTab, name);
                EditType = treeEditType;
                if (treeEditType == SpotPartsCommandArg.TreeEditTypes.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
                // TreeTab is renamed only after every check passes, in both add and rename mode;
                // closing with Cancel leaves it unchanged.
                this.TreeTab.Name = name;
            }
        }

		#region フォームの終了
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// コントロールパーツの後始末
					Closing();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion

		#region プロパティ
		public SpotPartsCommandArg			Arg;
        public DT.SpotPartsTree				TreeParent;
        public DT.SpotPartsTree				TreeTab;
        public SpotPartsCommandArg.TreeEditTypes EditType;
		#endregion

		#region フィールド
		private bool modeAdd;
		#endregion
	}
}
#pragma warning restore CS1591
#pragma warning restore 1591
#pragma warning restore 618
