using System.Drawing;
using System.Windows.Forms;

namespace ValleLia
{
	/// <summary>
	/// Asks before the drawings of the multiple print list are printed: OK starts.
	/// </summary>
	public class PrintMultipleProcessingStartDialog : Form
	{
		public PrintMultipleProcessingStartDialog(int count)
		{
			PrintMultipleProcessingStartDialogLayout.Build(this,
				string.Format("{0}件の図面を連続印刷します。\nよろしいですか？", count),
				new Button { Text = "開始", DialogResult = DialogResult.OK },
				new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel });
		}
	}

	/// <summary>
	/// Asks before a multiple print that stopped partway is taken up again: OK prints the drawings
	/// left, Retry prints them all from the start.
	/// </summary>
	public class PrintMultipleProcessingStartDialog2 : Form
	{
		public PrintMultipleProcessingStartDialog2(int remainingCount, int count)
		{
			PrintMultipleProcessingStartDialogLayout.Build(this,
				string.Format("{1}件中{0}件の図面が印刷されていません。\n続きから印刷しますか？", remainingCount, count),
				new Button { Text = "続きから", DialogResult = DialogResult.OK },
				new Button { Text = "最初から", DialogResult = DialogResult.Retry },
				new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel });
		}
	}

	/// <summary>
	/// The start dialogs' plain layout: the message over a row of buttons, the first accepts, the
	/// last cancels.
	/// </summary>
	internal static class PrintMultipleProcessingStartDialogLayout
	{
		public static void Build(Form form, string message, params Button[] buttons)
		{
			form.Text = "連続印刷";
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MaximizeBox = false;
			form.MinimizeBox = false;
			form.ShowInTaskbar = false;
			form.StartPosition = FormStartPosition.CenterParent;
			form.AutoSize = true;
			form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Application.DpiHelper.SetupDefaultFont(form);

			Label label = new Label { AutoSize = true, Margin = new Padding(12), Text = message };
			FlowLayoutPanel row = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom };
			for (int i = buttons.Length - 1; i >= 0; i--)
				row.Controls.Add(buttons[i]);
			TableLayoutPanel layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 1 };
			layout.Controls.Add(label, 0, 0);
			layout.Controls.Add(row, 0, 1);
			form.Controls.Add(layout);
			form.AcceptButton = buttons[0];
			form.CancelButton = buttons[buttons.Length - 1];
		}
	}
}
