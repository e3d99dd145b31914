/*
 * A modeless dialog that edits one spreadsheet cell. Setting EditingCell fills the text box with
 * the cell's displayed text and puts the address in the title. OK writes the typed text back as
 * the cell's value only when it differs from that text, and then sets UpdateValue. OK and Cancel
 * both set DialogResult before closing the form.
 */
using System;
using System.Windows.Forms;
using SpreadsheetGear;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// データリンクのプレビューで、編集できるセルの値を入力する小さなダイアログ (モードレス)。
	/// OK で値をセルに書き、値が変わったときは UpdateValue が true になる。
	/// </summary>
	public class DataLinkPreviewEditInputDialog : Form
	{
		private TextBox textBoxValue;
		private Button okButton;
		private Button cancelButton;
		private IRange editingCell;
		private bool updateValue;
		private System.ComponentModel.Container components = null;

		public DataLinkPreviewEditInputDialog()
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
			this.textBoxValue = new TextBox();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			this.textBoxValue.Location = new System.Drawing.Point(10, 10);
			this.textBoxValue.Size = new System.Drawing.Size(260, 20);
			this.okButton.Location = new System.Drawing.Point(104, 40);
			this.okButton.Size = new System.Drawing.Size(80, 26);
			this.okButton.Text = "OK";
			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(190, 40);
			this.cancelButton.Size = new System.Drawing.Size(80, 26);
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(280, 76);
			this.Controls.Add(this.textBoxValue);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "DataLinkPreviewEditInputDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "値の入力";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// 編集するセル。設定するとセルの表示文字が入力欄に入り、見出しにセルの番地が出る
		/// </summary>
		public IRange EditingCell
		{
			get { return editingCell; }
			set
			{
				editingCell = value;
				this.textBoxValue.Text = value == null ? "" : value.Text;
				if (value != null)
				{
					this.Text = "値の入力 (" + value.Address + ")";
				}
			}
		}

		/// <summary>OK でセルの値を変えた場合に true</summary>
		public bool UpdateValue { get { return updateValue; } }

		private void okButton_Click(object sender, EventArgs e)
		{
			// The comparison is against the cell's Text, not its Value, so confirming text that
			// was left as shown does not rewrite the cell. With no cell set, OK only closes.
			if (editingCell != null && this.textBoxValue.Text != editingCell.Text)
			{
				editingCell.Value = this.textBoxValue.Text;
				updateValue = true;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
	}
}
