using System.Windows.Forms;

namespace ValleLia
{
	/// <summary>
	/// Warns before a hyperlink opens a file of a kind that may run something: OK opens it, and
	/// "don't warn again" (IsNext) stops the warning for files of its extension.
	/// </summary>
	public class HyperLinkWarningDialog : Form
	{
		private readonly Label message = new Label { AutoSize = true, Margin = new Padding(12) };
		private readonly CheckBox next = new CheckBox { AutoSize = true, Text = "今後、この種類のファイルでは確認しない", Margin = new Padding(12, 0, 12, 8) };
		private string fileName;

		public HyperLinkWarningDialog()
		{
			Text = "ハイパーリンク";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Application.DpiHelper.SetupDefaultFont(this);

			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			Button cancel = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel };
			FlowLayoutPanel row = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom };
			row.Controls.Add(cancel);
			row.Controls.Add(ok);
			TableLayoutPanel layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 1 };
			layout.Controls.Add(message, 0, 0);
			layout.Controls.Add(next, 0, 1);
			layout.Controls.Add(row, 0, 2);
			Controls.Add(layout);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>The file the link opens.</summary>
		public string FileName
		{
			get { return fileName; }
			set
			{
				fileName = value;
				message.Text = string.Format("次のファイルを開きます。\n{0}\n\nファイルによってはコンピュータに害を及ぼす可能性があります。開きますか？", value);
			}
		}

		/// <summary>Not to warn again for this kind of file.</summary>
		public bool IsNext
		{
			get { return next.Checked; }
		}
	}
}
