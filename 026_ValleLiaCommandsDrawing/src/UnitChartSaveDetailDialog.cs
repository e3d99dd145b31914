/*
 * Edits two numbers for a unit chart's list: a row count from 1 to 1000, and a row height from 0.1
 * to 1000 shown with one decimal and stepped by 0.5. Both setters clamp incoming values to these
 * ranges before storing them in the spin boxes, so callers can pass any saved value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The unit chart save dialog's detail settings: how many rows a unit chart's list has and how high
	/// each row is. The caller sets both before showing it and reads them back after OK.
	/// </summary>
	public class UnitChartSaveDetailDialog : Form
	{
		private NumericUpDown rowCountUpDown;
		private NumericUpDown rowHeightUpDown;
		private Button okButton;
		private Button cancelButton;

		public UnitChartSaveDetailDialog()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The number of rows (1 or more).
		/// </summary>
		public int RowCount
		{
			get { return (int)this.rowCountUpDown.Value; }
			// NumericUpDown rejects values outside Minimum..Maximum, so the value is clamped
			// first. For example, 0 becomes 1 and 5000 becomes 1000.
			set { this.rowCountUpDown.Value = System.Math.Max(this.rowCountUpDown.Minimum, System.Math.Min(this.rowCountUpDown.Maximum, value)); }
		}

		/// <summary>
		/// The height of one row in mm (more than 0).
		/// </summary>
		public double RowHeight
		{
			get { return (double)this.rowHeightUpDown.Value; }
			// The double is converted to decimal and then clamped like RowCount. For example, 0.05
			// is stored as 0.1.
			set { this.rowHeightUpDown.Value = System.Math.Max(this.rowHeightUpDown.Minimum, System.Math.Min(this.rowHeightUpDown.Maximum, (decimal)value)); }
		}

		private void InitializeComponent()
		{
			Label rowCountLabel = new Label();
			Label rowHeightLabel = new Label();
			this.rowCountUpDown = new NumericUpDown();
			this.rowHeightUpDown = new NumericUpDown();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			rowCountLabel.AutoSize = true;
			rowCountLabel.Location = new System.Drawing.Point(12, 15);
			rowCountLabel.Text = "行数";
			this.rowCountUpDown.Location = new System.Drawing.Point(120, 12);
			this.rowCountUpDown.Size = new System.Drawing.Size(100, 19);
			this.rowCountUpDown.Minimum = 1;
			this.rowCountUpDown.Maximum = 1000;
			rowHeightLabel.AutoSize = true;
			rowHeightLabel.Location = new System.Drawing.Point(12, 42);
			rowHeightLabel.Text = "行の高さ(mm)";
			this.rowHeightUpDown.Location = new System.Drawing.Point(120, 39);
			this.rowHeightUpDown.Size = new System.Drawing.Size(100, 19);
			this.rowHeightUpDown.DecimalPlaces = 1;
			this.rowHeightUpDown.Increment = 0.5m;
			this.rowHeightUpDown.Minimum = 0.1m;
			this.rowHeightUpDown.Maximum = 1000;
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(64, 72);
			this.okButton.Text = "OK";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(145, 72);
			this.cancelButton.Text = "キャンセル";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(234, 107);
			this.Controls.Add(rowCountLabel);
			this.Controls.Add(this.rowCountUpDown);
			this.Controls.Add(rowHeightLabel);
			this.Controls.Add(this.rowHeightUpDown);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "ユニット図の詳細設定";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
