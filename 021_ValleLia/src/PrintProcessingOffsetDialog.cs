/*
 * Modal dialog that edits a printer paper offset as two millimetre values, X and Y. Each value
 * sits in a spin box with one decimal place, a range of -100 to 100 and a step of 0.5. The caller
 * sets Offset, shows the dialog, and reads Offset back after an OK result. The setter pins any
 * value outside the range to the nearest limit instead of rejecting it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia
{
	/// <summary>
	/// The printer's offset in millimetres (where the printer shifts the paper), X and Y.
	/// </summary>
	public class PrintProcessingOffsetDialog : Form
	{
		/// <summary>
		/// NumericUpDown throws if Value is set outside Minimum..Maximum, which is why the Offset
		/// setter clamps before assigning.
		/// </summary>
		private readonly NumericUpDown x = new NumericUpDown { DecimalPlaces = 1, Minimum = -100, Maximum = 100, Increment = 0.5m };
		private readonly NumericUpDown y = new NumericUpDown { DecimalPlaces = 1, Minimum = -100, Maximum = 100, Increment = 0.5m };

		public PrintProcessingOffsetDialog()
		{
			Text = "オフセット";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Application.DpiHelper.SetupDefaultFont(this);

			TableLayoutPanel layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Padding = new Padding(8) };
			layout.Controls.Add(new Label { Text = "X (mm)", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
			layout.Controls.Add(x, 1, 0);
			layout.Controls.Add(new Label { Text = "Y (mm)", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
			layout.Controls.Add(y, 1, 1);
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			Button cancel = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel };
			// With right-to-left flow, the first control added sits at the right edge, so Cancel
			// ends up rightmost with OK to its left.
			FlowLayoutPanel row = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
			row.Controls.Add(cancel);
			row.Controls.Add(ok);
			layout.Controls.Add(row, 0, 2);
			layout.SetColumnSpan(row, 2);
			Controls.Add(layout);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>The offset, X and Y in millimetres.</summary>
		public PointF Offset
		{
			get { return new PointF((float)x.Value, (float)y.Value); }
			set
			{
				// Example: X = 150.3 becomes 100, X = -120 becomes -100, and X = 12.5 passes
				// through unchanged.
				x.Value = System.Math.Max(x.Minimum, System.Math.Min(x.Maximum, (decimal)value.X));
				y.Value = System.Math.Max(y.Minimum, System.Math.Min(y.Maximum, (decimal)value.Y));
			}
		}
	}
}
