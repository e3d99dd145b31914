/*
 * Edits four column widths and whether the height column is used, in a tool window with no control
 * box. The caller places the window itself, since StartPosition is Manual. Setting the properties
 * before showing it also records them as the values Esc goes back to. Enter, Esc or loss of focus
 * closes it, and the caller reads the properties afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 設計記号リストの列幅のドロップダウン（記号・名称・高さ・備考の列幅と、高さ欄を使うか）。
	/// 列幅ボタンの下に開き、ほかへ移るか Enter で閉じる（値は Closed で呼び出し元が読む）。
	/// Esc は開いたときの値に戻して閉じる。列幅は 5 以上。
	/// </summary>
	public class DesignSymbolListCreateSizeDialog : Form
	{
		/// <summary>
		/// Lowest width a box accepts; SetValue clamps to it as well.
		/// </summary>
		private const double MinimumWidth = 5.0;

		private NumericUpDown markBox;
		private NumericUpDown nameBox;
		private NumericUpDown heightBox;
		private NumericUpDown noteBox;
		private CheckBox heightCheckBox;
		private double[] openedWidths;
		private bool openedEnabledHeight;
		private bool closing;

		public DesignSymbolListCreateSizeDialog()
		{
			try
			{
				SuspendLayout();
				markBox = AddBox("Symbol", 8);
				nameBox = AddBox("Name", 34);
				heightBox = AddBox("Height", 60);
				noteBox = AddBox("Note", 86);
				heightCheckBox = new CheckBox();
				heightCheckBox.Text = "Use height column";
				heightCheckBox.SetBounds(8, 112, 180, 22);
				heightCheckBox.CheckedChanged += new EventHandler(HeightCheckBox_CheckedChanged);
				Controls.Add(heightCheckBox);
				AutoScaleMode = AutoScaleMode.Dpi;
				ClientSize = new Size(196, 142);
				FormBorderStyle = FormBorderStyle.FixedToolWindow;
				ControlBox = false;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.Manual;
				KeyPreview = true;
				Text = "Column width";
				ResumeLayout(false);
				// Records the values the boxes hold after construction as the Esc values. The
				// property setters keep this array current from then on; user edits do not change
				// it.
				openedWidths = new double[] { ColumnWidthMark, ColumnWidthName, ColumnWidthHeight, ColumnWidthNote };
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		public double ColumnWidthMark { get { return GetValue(markBox); } set { SetValue(markBox, value, 0); } }
		public double ColumnWidthName { get { return GetValue(nameBox); } set { SetValue(nameBox, value, 1); } }
		public double ColumnWidthHeight { get { return GetValue(heightBox); } set { SetValue(heightBox, value, 2); } }
		public double ColumnWidthNote { get { return GetValue(noteBox); } set { SetValue(noteBox, value, 3); } }

		/// <summary>高さ欄を使うか（使わないときは高さの列幅を入力できない）</summary>
		public bool EnabledSymbolHeight
		{
			get { return heightCheckBox.Checked; }
			set
			{
				heightCheckBox.Checked = value;
				// Set here as well because CheckedChanged does not fire when the value stays the
				// same, and the height box starts enabled.
				heightBox.Enabled = value;
				openedEnabledHeight = value;
			}
		}

		private NumericUpDown AddBox(string text, int y)
		{
			var label = new Label();
			label.Text = text;
			label.SetBounds(8, y + 3, 80, 20);
			var box = new NumericUpDown();
			// One decimal place, in the range from MinimumWidth to 10000.
			box.DecimalPlaces = 1;
			box.Minimum = (decimal)MinimumWidth;
			box.Maximum = 10000;
			box.SetBounds(92, y, 96, 22);
			Controls.Add(label);
			Controls.Add(box);
			return box;
		}

		private static double GetValue(NumericUpDown box)
		{
			return (double)box.Value;
		}

		private void SetValue(NumericUpDown box, double value, int index)
		{
			// Clamps into the box's range before the decimal conversion: 3 becomes 5, and 20000
			// becomes 10000.
			double width = System.Math.Max(MinimumWidth, System.Math.Min((double)box.Maximum, value));
			box.Value = (decimal)width;
			// Null only during construction, before the Esc values exist.
			if (openedWidths != null)
			{
				openedWidths[index] = width;
			}
		}

		private void HeightCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			heightBox.Enabled = heightCheckBox.Checked;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// KeyPreview lets the form see Esc and Enter before the focused box does.
			if (e.KeyCode == Keys.Escape)
			{
				// Esc puts back the values the setters last recorded, then closes.
				markBox.Value = (decimal)openedWidths[0];
				nameBox.Value = (decimal)openedWidths[1];
				heightBox.Value = (decimal)openedWidths[2];
				noteBox.Value = (decimal)openedWidths[3];
				heightCheckBox.Checked = openedEnabledHeight;
				e.Handled = true;
				CloseOnce();
			}
			else if (e.KeyCode == Keys.Return)
			{
				e.Handled = true;
				CloseOnce();
			}
			base.OnKeyDown(e);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			CloseOnce();
		}

		private void CloseOnce()
		{
			// The flag makes every later call do nothing, so Enter or Esc and a deactivation that
			// follows still close the form only once.
			if (!closing)
			{
				closing = true;
				Close();
			}
		}
	}
}
