/*
 * Modal dialog that shows a caption and an editable multi-line text, and hands the edited text
 * back through the public text field. OK copies the box's text into that field and closes with
 * DialogResult.OK. Cancel, or Escape through CancelButton, closes with Cancel and leaves the field
 * unassigned, so callers should read it only after an OK result.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
	public class CatendaHubTextEditDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private ValleLia.Forms.Controls.MultilineTextBox multilineTextBox;
		private System.Windows.Forms.Label captionLabel;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Null until OK is clicked; the constructor's text argument only fills the text box.
		/// </summary>
		public string text;

		public CatendaHubTextEditDialog(string text, string caption)
		{
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();
				multilineTextBox.Text = text;
				captionLabel.Text = caption;
				GC.KeepAlive(this);
			}
			catch
			{
				// Releases whatever InitializeComponent built before the failure, then rethrows
				// the original exception.
				this.Dispose();
				throw;
			}
		}

		#region Windows Form Designer generated code
		private void ReleaseResources()
		{
			if (components != null)
			{
				components.Dispose();
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.multilineTextBox = new ValleLia.Forms.Controls.MultilineTextBox();
			this.captionLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// okButton
			//
			this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.okButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.okButton.Location = new System.Drawing.Point(62, 142);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 21;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.OkButton_Click);
			//
			// cancelButton
			//
			this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cancelButton.Location = new System.Drawing.Point(143, 142);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 22;
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.UseVisualStyleBackColor = true;
			//
			// multilineTextBox
			//
			this.multilineTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
									| System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.multilineTextBox.Location = new System.Drawing.Point(12, 34);
			this.multilineTextBox.Name = "multilineTextBox";
			this.multilineTextBox.Size = new System.Drawing.Size(206, 97);
			this.multilineTextBox.TabIndex = 23;
			//
			// captionLabel
			//
			this.captionLabel.Location = new System.Drawing.Point(12, 9);
			this.captionLabel.Name = "captionLabel";
			this.captionLabel.Size = new System.Drawing.Size(206, 22);
			this.captionLabel.TabIndex = 24;
			this.captionLabel.Text = "caption";
			this.captionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// CatendaHubTextEditDialog
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(230, 177);
			this.Controls.Add(this.captionLabel);
			this.Controls.Add(this.multilineTextBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CatendaHubTextEditDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "CatendaHubTextEditDialog";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// OK ボタンのクリック時の処理
		/// </summary>
		/// <param name="sender">送信元</param>
		/// <param name="e">イベント データ</param>
		private void OkButton_Click(object sender, System.EventArgs e)
		{
			this.text = multilineTextBox.Text;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		#region Clean up any resources being used.
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					ReleaseResources();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion

	}
}
