/*
 * Offers three exclusive ways to load items whose names clash, with overwrite checked at the
 * start. OK and Cancel close the form through their DialogResult values. After OK, the caller
 * reads OverwriteModeSelected and RenameModeSelected; skipping is the case where both are false.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Asks how to load items whose names are already taken: overwrite them, load them under a
	/// new name, or skip them. The caller sets Text and Message.
	/// </summary>
	public class OverlapHandlingDialog : Form
	{
		private Label labelMessage;
		private RadioButton radioButtonOverwrite;
		private RadioButton radioButtonRename;
		private RadioButton radioButtonSkip;
		private Button okButton;
		private Button cancelButton;

		public OverlapHandlingDialog()
		{
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
		}

		private void InitializeComponent()
		{
			this.labelMessage = new Label();
			this.radioButtonOverwrite = new RadioButton();
			this.radioButtonRename = new RadioButton();
			this.radioButtonSkip = new RadioButton();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			this.labelMessage.Location = new Point(12, 12);
			this.labelMessage.Size = new Size(336, 40);
			this.radioButtonOverwrite.Location = new Point(24, 56);
			this.radioButtonOverwrite.Size = new Size(300, 22);
			this.radioButtonOverwrite.Text = "上書きする";
			this.radioButtonOverwrite.Checked = true;
			this.radioButtonRename.Location = new Point(24, 80);
			this.radioButtonRename.Size = new Size(300, 22);
			this.radioButtonRename.Text = "名前を変更して読み込む";
			this.radioButtonSkip.Location = new Point(24, 104);
			this.radioButtonSkip.Size = new Size(300, 22);
			this.radioButtonSkip.Text = "読み込まない";
			this.okButton.Location = new Point(192, 136);
			this.okButton.Size = new Size(75, 24);
			this.okButton.Text = "OK";
			this.okButton.DialogResult = DialogResult.OK;
			this.cancelButton.Location = new Point(273, 136);
			this.cancelButton.Size = new Size(75, 24);
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(360, 172);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.radioButtonOverwrite);
			this.Controls.Add(this.radioButtonRename);
			this.Controls.Add(this.radioButtonSkip);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "OverlapHandlingDialog";
			this.ResumeLayout(false);
		}

		public string Message
		{
			get { return labelMessage.Text; }
			set { labelMessage.Text = value; }
		}

		public bool OverwriteModeSelected
		{
			get { return radioButtonOverwrite.Checked; }
		}

		public bool RenameModeSelected
		{
			get { return radioButtonRename.Checked; }
		}
	}
}
