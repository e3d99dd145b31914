/*
 * Modeless progress window with a message, a bar running from 0 to 100, and an optional stop
 * button. The work loop sets Message and Value as it runs and polls Cancel to decide whether to
 * stop. Pressing the button only raises the flag and disables the button; closing the window is
 * left to the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms
{
	/// <summary>
	/// 進捗ダイアログ（モードレス）。値は 0～100 の割合で受け取り、中止ボタンが押されたかを Cancel で返す。
	/// </summary>
	public class ProgressDialog : Form
	{
		private Label messageLabel;
		private ProgressBar progressBar;
		private Button cancelButton;
		private bool cancel;

		public ProgressDialog()
		{
			try
			{
				messageLabel = new Label();
				progressBar = new ProgressBar();
				cancelButton = new Button();
				SuspendLayout();
				// Long messages end in an ellipsis instead of wrapping past the single line.
				messageLabel.AutoEllipsis = true;
				messageLabel.SetBounds(12, 12, 320, 20);
				progressBar.SetBounds(12, 38, 320, 20);
				progressBar.Minimum = 0;
				progressBar.Maximum = 100;
				cancelButton.Text = LanguageText.InfomationYesNoDialog.Text02;
				cancelButton.SetBounds(257, 66, 75, 24);
				cancelButton.Click += new EventHandler(CancelButton_Click);
				AutoScaleMode = AutoScaleMode.Dpi;
				ClientSize = new Size(344, 100);
				FormBorderStyle = FormBorderStyle.FixedDialog;
				MaximizeBox = false;
				MinimizeBox = false;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.CenterParent;
				// Removes the title-bar buttons, including the close box, while work runs.
				ControlBox = false;
				Controls.Add(messageLabel);
				Controls.Add(progressBar);
				Controls.Add(cancelButton);
				ResumeLayout(false);
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// タイトル
		/// </summary>
		public string Title
		{
			get { return Text; }
			set { Text = value; }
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
		/// 進捗（0～100、範囲外は端に寄せる）
		/// </summary>
		public int Value
		{
			get { return progressBar.Value; }
			// Example: 130 is shown as 100 and -5 as 0. Callers can pass raw percentages, since
			// ProgressBar.Value would otherwise throw for values outside its range.
			set { progressBar.Value = System.Math.Max(progressBar.Minimum, System.Math.Min(progressBar.Maximum, value)); }
		}

		/// <summary>
		/// 中止ボタンを表示するかどうか
		/// </summary>
		public bool VisibleCancel
		{
			get { return cancelButton.Visible; }
			set { cancelButton.Visible = value; }
		}

		/// <summary>
		/// 中止ボタンが押されたかどうか
		/// </summary>
		public bool Cancel
		{
			get { return cancel; }
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			// The flag is never reset, so a dialog once stopped stays stopped. Disabling the
			// button prevents repeated clicks.
			cancel = true;
			cancelButton.Enabled = false;
		}
	}
}
