/*
 * Edits a list of positive numbers, one per line, and gives them back as doubles. The caller fills
 * Values and sets IsDirLeftRight before showing the dialog, then reads Values after an OK result.
 * Values are parsed and written in the current culture, so the decimal separator follows the
 * user's locale. OK checks the lines before it closes the dialog, but the Values getter does not
 * check them again, so only the OK path guarantees that every value is greater than zero.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ValleLia.Commands
{
    /// <summary>
    /// Edits the sizes of the chart's columns (or rows, when the entities run left to right) as
    /// text, one value a line. Built in code; it has no designer resources.
    /// </summary>
    public class DataLinkDefineTextEditorDialog : Form
    {
        private readonly Label label = new Label();
        private readonly TextBox textBox = new TextBox();
        private readonly Button buttonOK = new Button();
        private readonly Button buttonCancel = new Button();
        private bool isDirLeftRight;

        public DataLinkDefineTextEditorDialog()
        {
            this.Text = "テキストで編集";
            this.ClientSize = new Size(280, 320);
            this.MinimumSize = new Size(220, 200);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;

            this.label.SetBounds(8, 8, 264, 18);
            // AcceptsReturn makes Enter start a new line in the text box. No AcceptButton is set,
            // so the user closes with the OK button or with Esc, which goes to CancelButton.
            this.textBox.Multiline = true;
            this.textBox.ScrollBars = ScrollBars.Vertical;
            this.textBox.AcceptsReturn = true;
            this.textBox.SetBounds(8, 30, 264, 246);
            // With all four anchors the text box grows with the form, while the buttons stay at
            // the bottom right.
            this.textBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.buttonOK.Text = "OK";
            this.buttonOK.SetBounds(116, 286, 75, 26);
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.Click += this.ButtonOK_Click;
            this.buttonCancel.Text = "キャンセル";
            this.buttonCancel.SetBounds(197, 286, 75, 26);
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // Because DialogResult is set on this button, a click closes a modal dialog with
            // Cancel and needs no handler.
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.Controls.AddRange(new Control[] { this.label, this.textBox, this.buttonOK, this.buttonCancel });
            this.CancelButton = this.buttonCancel;
            // Assigned through the property and not the field, so the label text is set at once.
            this.IsDirLeftRight = false;
        }

        /// <summary>Whether the values are the rows' heights (entities left to right) rather than the columns' widths.</summary>
        public bool IsDirLeftRight
        {
            get { return this.isDirLeftRight; }
            set
            {
                this.isDirLeftRight = value;
                this.label.Text = value ? "行の高さ(1行に1つ)" : "列の幅(1行に1つ)";
            }
        }

        /// <summary>The values, one a line.</summary>
        public IEnumerable<double> Values
        {
            get
            {
                List<double> values = new List<double>();
                foreach (string line in this.textBox.Lines)
                {
                    double value;
                    // Blank lines and lines that do not parse are skipped silently, and zero or
                    // negative numbers are kept. For example, the lines "10", "", "abc", "2.5"
                    // give [10, 2.5]. NumberStyles.Float allows a sign, a decimal point and an
                    // exponent, but not thousands separators, so "1,000" fails in a culture that
                    // uses "." for decimals.
                    if (line.Trim().Length != 0 && double.TryParse(line.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out value))
                        values.Add(value);
                }
                return values;
            }
            set
            {
                List<string> lines = new List<string>();
                foreach (double v in value)
                    lines.Add(v.ToString(CultureInfo.CurrentCulture));
                this.textBox.Lines = lines.ToArray();
            }
        }

        /// <summary>Every line that is not empty must be a number greater than zero.</summary>
        private void ButtonOK_Click(object sender, EventArgs e)
        {
            foreach (string line in this.textBox.Lines)
            {
                string text = line.Trim();
                double value;
                // Blank lines are allowed. If every line is blank, OK succeeds and Values is
                // empty.
                if (text.Length != 0 && (!double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) || value <= 0.0))
                {
                    Application.MessageBox.ShowError("0より大きい数値を1行に1つずつ入力してください。", this.Text);
                    // The dialog stays open, so the user can correct the line.
                    return;
                }
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
