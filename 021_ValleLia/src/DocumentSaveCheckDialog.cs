using System.Drawing;
using System.Windows.Forms;

namespace ValleLia
{
	/// <summary>
	/// Asks, when a drawing closes, whether the viewer's scenes or the drawing markers edited in it
	/// are to be saved first: Yes saves, No closes without, Cancel keeps the drawing open.
	/// </summary>
	public class DocumentSaveCheckDialog : Form
	{
		/// <summary>What is unsaved.</summary>
		public enum SaveType
		{
			VIEWER_SCENE,
			VIEWER_MARKER,
		}

		public DocumentSaveCheckDialog(string title, SaveType saveType)
		{
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Application.DpiHelper.SetupDefaultFont(this);

			Label message = new Label();
			message.AutoSize = true;
			message.Margin = new Padding(12);
			message.Text = saveType == SaveType.VIEWER_SCENE
				? LanguageText2.DocumentSaveCheckDialog.MessageFormat01
				: LanguageText2.DocumentSaveCheckDialog.MessageFormat02;

			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.AutoSize = true;
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.Dock = DockStyle.Bottom;
			Button cancel = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel };
			Button no = new Button { Text = "いいえ", DialogResult = DialogResult.No };
			Button yes = new Button { Text = "はい", DialogResult = DialogResult.Yes };
			buttons.Controls.AddRange(new Control[] { cancel, no, yes });

			TableLayoutPanel layout = new TableLayoutPanel();
			layout.AutoSize = true;
			layout.ColumnCount = 1;
			layout.Controls.Add(message, 0, 0);
			layout.Controls.Add(buttons, 0, 1);
			Controls.Add(layout);

			AcceptButton = yes;
			CancelButton = cancel;
		}
	}
}
