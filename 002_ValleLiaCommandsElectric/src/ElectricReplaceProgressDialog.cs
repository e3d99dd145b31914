/*
 * Shows one progress bar that the caller reuses for each stage of the electric drawing conversion.
 * Each stage starts with a StartProgress method and its item count, moves forward with Step and
 * ends with EndProgress. The count labels can be set at any time. VisibleOKButtun ends the run by
 * showing the button that closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 電気図面変換の進捗ダイアログ（モードレス）。変換・記号への接続・隠れ線の各段階を 1 本の
	/// 進捗バーで進め、作成した記号数と配線数を示す。OK ボタンは変換が終わってから表示され、
	/// 閉じるとコマンドが終わる（ElectricReplace.ProgressDialogClosed）。
	/// </summary>
	public class ElectricReplaceProgressDialog : Form
	{
		private Label messageLabel;
		private ProgressBar progressBar;
		private Label symbolCountLabel;
		private Label wireCountLabel;
		private Button okButton;

		public ElectricReplaceProgressDialog()
		{
			try
			{
				messageLabel = new Label();
				progressBar = new ProgressBar();
				symbolCountLabel = new Label();
				wireCountLabel = new Label();
				okButton = new Button();
				SuspendLayout();
				messageLabel.AutoEllipsis = true;
				messageLabel.SetBounds(12, 12, 320, 20);
				progressBar.SetBounds(12, 38, 320, 20);
				progressBar.Minimum = 0;
				// The maximum stays at 1 until a stage starts with its own count.
				progressBar.Maximum = 1;
				progressBar.Step = 1;
				symbolCountLabel.SetBounds(12, 66, 230, 20);
				wireCountLabel.SetBounds(12, 88, 230, 20);
				okButton.Text = "OK";
				okButton.SetBounds(257, 84, 75, 24);
				okButton.Visible = false;
				okButton.Click += new EventHandler(OkButton_Click);
				AutoScaleMode = AutoScaleMode.Dpi;
				ClientSize = new Size(344, 120);
				FormBorderStyle = FormBorderStyle.FixedDialog;
				MaximizeBox = false;
				MinimizeBox = false;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.CenterParent;
				// With no control box, the OK button is the only way the user can close the
				// dialog.
				ControlBox = false;
				Text = LanguageText.ElectricReplace.Text01;
				Controls.Add(messageLabel);
				Controls.Add(progressBar);
				Controls.Add(symbolCountLabel);
				Controls.Add(wireCountLabel);
				Controls.Add(okButton);
				AcceptButton = okButton;
				ResumeLayout(false);
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		/// <summary>図形を記号と配線に変換する段階を始める（count は記号の型数と配線のまとまり数の和）</summary>
		public void StartProgressExchange(int count)
		{
			StartProgress("Convert shapes to symbols and wires", count);
		}

		/// <summary>配線を記号につなぐ段階を始める</summary>
		public void StartProgressConnect(int count)
		{
			StartProgress("Connect wires to symbols", count);
		}

		/// <summary>配線の隠れ線を作る段階を始める</summary>
		public void StartProgressHidden(int count)
		{
			StartProgress("Hidden lines of wires", count);
		}

		/// <summary>1 つ進める（最大値で止まる）</summary>
		public void Step()
		{
			// Extra steps stop at the maximum. Update repaints at once, so the bar shows the new
			// value without waiting for the message loop.
			if (progressBar.Value < progressBar.Maximum)
			{
				progressBar.PerformStep();
			}
			progressBar.Update();
		}

		/// <summary>段階を終える（バーを満たす）</summary>
		public void EndProgress()
		{
			progressBar.Value = progressBar.Maximum;
			progressBar.Update();
		}

		/// <summary>作成した記号の数</summary>
		public void SetSymbolCount(int count)
		{
			symbolCountLabel.Text = "Symbols: " + count.ToString();
			// Update repaints the label at once, as Step does for the bar.
			symbolCountLabel.Update();
		}

		/// <summary>作成した配線の数</summary>
		public void SetWireCount(int count)
		{
			wireCountLabel.Text = "Wires: " + count.ToString();
			wireCountLabel.Update();
		}

		/// <summary>変換が終わったので OK ボタンを出す（押すと閉じる）</summary>
		public void VisibleOKButtun()
		{
			messageLabel.Text = "Completed";
			okButton.Visible = true;
			// Focus moves to the button so Enter presses it.
			okButton.Focus();
		}

		private void StartProgress(string message, int count)
		{
			messageLabel.Text = message;
			progressBar.Value = 0;
			// A count of 0 or less still gives a maximum of 1, so the bar stays valid and
			// EndProgress can fill it.
			progressBar.Maximum = System.Math.Max(1, count);
			messageLabel.Update();
			progressBar.Update();
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
