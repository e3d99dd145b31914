/*
 * Asks for confirmation before a script file's commands are run in the active drawing. OK returns
 * DialogResult.OK and Cancel or Escape returns DialogResult.Cancel, so the caller decides from the
 * ShowDialog result.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Debug
{
	/// <summary>
	/// レブロスクリプトの読み込み（実行）前の確認ダイアログ
	/// </summary>
	public class RebroScriptLoadDebugDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelMessage;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.ComponentModel.Container components = null;

		public RebroScriptLoadDebugDialog()
		{
			InitializeComponent();

			// The font is set after InitializeComponent, so it reaches the label and buttons
			// already created there.
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			// InitializeComponent の枠なしを上書きする
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.labelMessage = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelMessage
			// 
			this.labelMessage.Location = new System.Drawing.Point(12, 12);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new System.Drawing.Size(320, 48);
			this.labelMessage.TabIndex = 0;
			this.labelMessage.Text = "選択するレブロスクリプトファイルのコマンドを、アクティブな図面で順に実行します。\r\nよろしいですか？";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(176, 68);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 25);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(257, 68);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 25);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// RebroScriptLoadDebugDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(344, 105);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.labelMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RebroScriptLoadDebugDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "レブロスクリプトファイルの読み込み";
			this.ResumeLayout(false);
		}
	}
}
