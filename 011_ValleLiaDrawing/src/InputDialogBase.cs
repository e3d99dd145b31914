using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
	/// <summary>
	/// The layout the small input dialogs of this assembly share: rows of a label and a field,
	/// then OK and Cancel. A dialog checks its input in IsValidInput before it closes with OK.
	/// </summary>
	public class InputDialogBase : Form
	{
		private readonly TableLayoutPanel table;
		private readonly FlowLayoutPanel buttons;
		protected readonly Button okButton;
		protected readonly Button cancelButton;

		public InputDialogBase(string title)
		{
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Padding = new Padding(8);
			table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Top };
			buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Bottom };
			okButton = new Button { Text = "OK", DialogResult = DialogResult.None };
			cancelButton = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel };
			okButton.Click += OkButton_Click;
			buttons.Controls.Add(cancelButton);
			buttons.Controls.Add(okButton);
			Controls.Add(table);
			Controls.Add(buttons);
			AcceptButton = okButton;
			CancelButton = cancelButton;
			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// Adds a row; the field may be any control.
		/// </summary>
		protected T AddRow<T>(string label, T field) where T : Control
		{
			var text = new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left, Margin = new Padding(3, 6, 3, 3) };
			field.Width = System.Math.Max(field.Width, 160);
			table.Controls.Add(text, 0, table.RowCount);
			table.Controls.Add(field, 1, table.RowCount);
			table.RowCount++;
			return field;
		}

		protected TextBox AddTextRow(string label, string value, bool readOnly)
		{
			return AddRow(label, new TextBox { Text = value, ReadOnly = readOnly });
		}

		protected TextBox AddNumberRow(string label, double value, bool readOnly)
		{
			return AddTextRow(label, value.ToString(System.Globalization.CultureInfo.CurrentCulture), readOnly);
		}

		/// <summary>
		/// The number in the box, or null when it holds none.
		/// </summary>
		protected static double? ReadNumber(TextBox box)
		{
			double value;
			return double.TryParse(box.Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out value) ? value : (double?)null;
		}

		protected virtual bool IsValidInput()
		{
			return true;
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			if (IsValidInput())
			{
				DialogResult = DialogResult.OK;
			}
		}
	}
}
