using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Edits the priority and the machine route of the hidden line option rows selected in
	/// OptionHiddenLinePanel. Each box starts with the rows' common value (empty when they differ);
	/// an empty box on OK leaves that column of the rows unchanged.
	/// </summary>
	public class OptionHiddenLineDialog : Form
	{
		private TextBox textBoxPriority;
		private TextBox textBoxMachine;

		public OptionHiddenLineDialog()
		{
			Label labelPriority = new Label();
			labelPriority.Text = "優先順位";
			labelPriority.AutoSize = true;
			labelPriority.Location = new Point(12, 15);
			this.textBoxPriority = new TextBox();
			this.textBoxPriority.Location = new Point(100, 12);
			this.textBoxPriority.Width = 180;

			Label labelMachine = new Label();
			labelMachine.Text = "配管経路";
			labelMachine.AutoSize = true;
			labelMachine.Location = new Point(12, 45);
			this.textBoxMachine = new TextBox();
			this.textBoxMachine.Location = new Point(100, 42);
			this.textBoxMachine.Width = 180;

			Button okButton = new Button();
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new Point(124, 78);
			Button cancelButton = new Button();
			cancelButton.Text = "キャンセル";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(205, 78);

			this.Text = "陰線設定";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(292, 113);
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
			this.Controls.AddRange(new Control[] { labelPriority, this.textBoxPriority, labelMachine, this.textBoxMachine, okButton, cancelButton });
		}

		/// <summary>The priority column's value.</summary>
		public string PriorityText
		{
			get { return this.textBoxPriority.Text; }
			set { this.textBoxPriority.Text = value; }
		}

		/// <summary>The machine route column's value.</summary>
		public string MachineText
		{
			get { return this.textBoxMachine.Text; }
			set { this.textBoxMachine.Text = value; }
		}
	}
}
