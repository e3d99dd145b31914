/*
 * Edits one line type of the poly pipe option. The caller sets Code, Style and Dwidth, shows the
 * form and reads them back after an OK result. Code and Style come back trimmed.
 */
using System;
using System.Windows.Forms;
using Button = System.Windows.Forms.Button;
using Label = System.Windows.Forms.Label;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// One line type of the poly pipe option: the code it applies to, the line style and the line
	/// width in points (the option panel's table shows them as "##0.# pt"). OK needs a code.
	/// </summary>
	public class OptionPolyPipeLineTypeDialog : Form
	{
		private TextBox textBoxCode;
		private TextBox textBoxStyle;
		private NumericUpDown numericWidth;

		public OptionPolyPipeLineTypeDialog()
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>コード</summary>
		public string Code
		{
			get { return this.textBoxCode.Text.Trim(); }
			set { this.textBoxCode.Text = value ?? ""; }
		}

		/// <summary>線種</summary>
		public string Style
		{
			get { return this.textBoxStyle.Text.Trim(); }
			set { this.textBoxStyle.Text = value ?? ""; }
		}

		/// <summary>線幅 (pt)</summary>
		public double Dwidth
		{
			get { return (double)this.numericWidth.Value; }
			// The value is clamped before the decimal conversion, so an out-of-range width never
			// reaches Value. Example: 1200 becomes 999.9, and a negative width becomes the
			// Minimum, left at the control's default of 0.
			set { this.numericWidth.Value = (decimal)System.Math.Max((double)this.numericWidth.Minimum, System.Math.Min((double)this.numericWidth.Maximum, value)); }
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			// The trimmed code is tested, so a code of only spaces is rejected. The OK button has
			// no DialogResult of its own, so the form closes only when this check passes.
			if (this.Code.Length == 0)
			{
				ValleLia.Application.MessageBox.ShowError("コードを入力してください。", this.Text);
				return;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private Control AddRow(string caption, Control box, int top)
		{
			Label label = new Label();
			label.Location = new System.Drawing.Point(10, top + 3);
			label.Size = new System.Drawing.Size(70, 20);
			label.Text = caption;
			this.Controls.Add(label);
			box.Location = new System.Drawing.Point(85, top);
			box.Size = new System.Drawing.Size(160, 20);
			this.Controls.Add(box);
			return box;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.textBoxCode = (TextBox)this.AddRow("コード", new TextBox(), 10);
			this.textBoxStyle = (TextBox)this.AddRow("線種", new TextBox(), 40);
			this.numericWidth = (NumericUpDown)this.AddRow("線幅 (pt)", new NumericUpDown(), 70);
			this.numericWidth.DecimalPlaces = 1;
			this.numericWidth.Increment = 0.1m;
			this.numericWidth.Maximum = 999.9m;
			Button okButton = new Button();
			okButton.Location = new System.Drawing.Point(79, 105);
			okButton.Size = new System.Drawing.Size(80, 26);
			okButton.Text = "OK";
			okButton.Click += new EventHandler(this.OkButton_Click);
			Button cancelButton = new Button();
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new System.Drawing.Point(165, 105);
			cancelButton.Size = new System.Drawing.Size(80, 26);
			cancelButton.Text = "キャンセル";
			this.Controls.Add(okButton);
			this.Controls.Add(cancelButton);
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(255, 141);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionPolyPipeLineTypeDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "線種の設定";
			this.ResumeLayout(false);
		}
	}
}
