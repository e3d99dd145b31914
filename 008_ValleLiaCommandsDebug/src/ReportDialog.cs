/*
 * Shows text that callers add line by line through AddTextLine, in a read-only multiline box that
 * does not wrap and grows with the form. The single close button is both accept and cancel button,
 * so Enter, Escape and a click all return DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Debug
{
	/// <summary>
	/// デバッグコマンドの結果を行ごとに表示するダイアログ
	/// </summary>
	public class ReportDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBoxReport;
		private System.Windows.Forms.Button closeButton;
		private System.ComponentModel.Container components = null;

		public ReportDialog()
		{
			InitializeComponent();

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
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
			this.textBoxReport = new System.Windows.Forms.TextBox();
			this.closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// textBoxReport
			// 
			this.textBoxReport.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxReport.Location = new System.Drawing.Point(12, 12);
			this.textBoxReport.Multiline = true;
			this.textBoxReport.Name = "textBoxReport";
			this.textBoxReport.ReadOnly = true;
			this.textBoxReport.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxReport.Size = new System.Drawing.Size(460, 300);
			this.textBoxReport.TabIndex = 0;
			this.textBoxReport.WordWrap = false;
			// 
			// closeButton
			// 
			this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.closeButton.Location = new System.Drawing.Point(397, 322);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(75, 25);
			this.closeButton.TabIndex = 1;
			this.closeButton.Text = "閉じる";
			this.closeButton.UseVisualStyleBackColor = true;
			// 
			// ReportDialog
			// 
			this.AcceptButton = this.closeButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(484, 359);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.textBoxReport);
			this.MinimizeBox = false;
			this.Name = "ReportDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// 報告に一行を加えます。
		/// </summary>
		public void AddTextLine(string text)
		{
			this.textBoxReport.AppendText(text + Environment.NewLine);
		}
	}
}
