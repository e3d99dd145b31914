using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms
{
	/// <summary>
	/// 「今後、このメッセージを表示しない」付きの確認ダイアログ（はい／いいえ、または OK／キャンセル）
	/// </summary>
	public class InfomationYesNoDialog : Form
	{
		private Label messageLabel;
		private CheckBox ignoreCheckBox;
		private Button yesButton;
		private Button noButton;

		public InfomationYesNoDialog()
		{
			try
			{
				messageLabel = new Label();
				ignoreCheckBox = new CheckBox();
				yesButton = new Button();
				noButton = new Button();
				SuspendLayout();
				messageLabel.SetBounds(12, 12, 360, 60);
				ignoreCheckBox.Text = "今後、このメッセージを表示しない";
				ignoreCheckBox.SetBounds(12, 80, 260, 20);
				yesButton.Text = "はい";
				yesButton.DialogResult = DialogResult.Yes;
				yesButton.SetBounds(216, 108, 75, 24);
				noButton.Text = LanguageText.InfomationDialog.Text01;
				noButton.DialogResult = DialogResult.No;
				noButton.SetBounds(297, 108, 75, 24);
				AutoScaleMode = AutoScaleMode.Dpi;
				ClientSize = new Size(384, 144);
				FormBorderStyle = FormBorderStyle.FixedDialog;
				MaximizeBox = false;
				MinimizeBox = false;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.CenterParent;
				AcceptButton = yesButton;
				CancelButton = noButton;
				Controls.Add(messageLabel);
				Controls.Add(ignoreCheckBox);
				Controls.Add(yesButton);
				Controls.Add(noButton);
				ResumeLayout(false);
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// メッセージ
		/// </summary>
		public string Message
		{
			get { return messageLabel.Text; }
			set { messageLabel.Text = value; }
		}

		/// <summary>
		/// 「今後、このメッセージを表示しない」がチェックされたかどうか
		/// </summary>
		public bool Ignore
		{
			get { return ignoreCheckBox.Checked; }
		}

		/// <summary>
		/// ボタンを OK／キャンセルに切り替える
		/// </summary>
		public void ToOkCancelButton()
		{
			yesButton.Text = LanguageText.InfomationYesNoDialog.Text01;
			yesButton.DialogResult = DialogResult.OK;
			noButton.Text = LanguageText.InfomationYesNoDialog.Text02;
			noButton.DialogResult = DialogResult.Cancel;
		}
	}
}
