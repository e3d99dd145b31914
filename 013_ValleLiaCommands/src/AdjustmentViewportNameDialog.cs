/*
 * Warns that view-only elements exist where view names are about to change, using a warning icon
 * and the system exclamation sound. The first radio option offers to make those elements
 * view-only. The constructor picks the message and option wording from fromLayout and
 * fromLayoutGroup. It keeps the command, the name map and the group flag only so that the list
 * button can pass them to SameViewportListDialog. The user's choice is read back through IsChange,
 * which mirrors the first radio button.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Drawing;
using System.Collections.Generic;

namespace ValleLia.Commands
{
	/// <summary>
	/// ビュー名調整ダイアログ
	/// </summary>
	public class AdjustmentViewportNameDialog : Form
	{
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private ValleLia.Forms.Controls.FlatButton listButton;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.RadioButton radioButton1;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.Label label3;
		private System.ComponentModel.Container components = null;
        private Command cmd;
        private Dictionary<string, string> changeNames;
        private bool fromLayoutGroup;

		#region プロパティ
		/// <summary>
		/// ビューを変更するかどうかのフラグを取得
		/// </summary>
		public bool IsChange
		{
			get 
			{ 
				// The designer checks radioButton1, so this stays true unless the user picks the
				// second option.
				return this.radioButton1.Checked; 
			}
		}
		#endregion

		#region メソッド
		/// <summary>
		/// ダイアログが表示された時に呼ばれます。
		/// </summary>
		/// <param name="e">イベント情報を格納している EventArgs</param>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// The sound plays each time the dialog is shown, after the base handler has raised the
			// Shown event.
			System.Media.SystemSounds.Exclamation.Play();
		}

		private void ListButton_ButtonClick(object sender, System.EventArgs e)
		{
			// Opens the list of layouts that share the affected views, passing this dialog's
			// command, name map and group flag on unchanged.
			if (ModalDialog.Show(new SameViewportListDialog(this.cmd, 
                this.changeNames, this.fromLayoutGroup)) != DialogResult.OK)
            {
            }
		}
        #endregion
        #region コンストラクタ
        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        public AdjustmentViewportNameDialog(Command cmd, 
            Dictionary<string, string> changeNames, bool fromLayout, bool fromLayoutGroup)
        {
            try
            {
                //
                // Windows フォーム デザイナ サポートに必要です。
                //
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                // InitializeComponent sets the border to None, so the fixed-dialog border has to
                // be set again after it.
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                this.pictureBox.Image = SystemIcons.Warning.ToBitmap();
                this.cmd = cmd;
                this.changeNames = changeNames;
                this.fromLayoutGroup = fromLayoutGroup;
                // With fromLayout the message ties the view renaming to a layout rename; otherwise
                // it only states that view-only elements exist.
                if (fromLayout == true)
                    this.label1.Text = "レイアウト名の変更にともないビュー名が変更されます。\n" +
                        "変更されるビューにビュー専用要素が存在します。";
                else
                    this.label1.Text = "ビュー専用の要素が存在します。";
                // For a layout group the option text names no view; otherwise it names the target
                // view taken from changeNames.
                if (fromLayoutGroup == true)
                    this.radioButton1.Text = "これらの要素をビュー専用に変更する";
                else
                {
                    // Only the first value the dictionary enumerates is used, because the loop
                    // breaks at once; with several renamed views, only one name appears in the
                    // text.
                    string newName = string.Empty;
                    foreach (string name in changeNames.Values)
                    {
                        newName = name;
                        break;
                    }
                    this.radioButton1.Text = string.Format("これらの要素を「{0}」ビュー専用に変更する", newName);
                }
            }
            catch
            {
                // Disposing before the rethrow releases the designer components of the half-built
                // form; a bare throw keeps the original exception and stack.
                this.Dispose(true);
                throw;
            }
        }
        #endregion

        #region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		[HandleProcessCorruptedStateExceptions()]
		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
				{
					if (components != null) 
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				// The base Dispose sits in finally, so it still runs if components.Dispose throws.
				base.Dispose(disposing);
			}
		}
			
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdjustmentViewportNameDialog));
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.listButton = new ValleLia.Forms.Controls.FlatButton();
            this.label2 = new System.Windows.Forms.Label();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // listButton
            // 
            resources.ApplyResources(this.listButton, "listButton");
            this.listButton.FlatStyle = false;
            this.listButton.Name = "listButton";
            this.listButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.listButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.listButton.ButtonClick += new System.EventHandler(this.ListButton_ButtonClick);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // radioButton1
            // 
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Checked = true;
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabStop = true;
            this.radioButton1.UseVisualStyleBackColor = true;
            // 
            // radioButton2
            // 
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // AdjustmentViewportNameDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.listButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdjustmentViewportNameDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		#endregion
    }
}
