/*
 * Builds a fixed-size notice dialog with an icon or image, a message, an optional read-only detail
 * box, an optional "do not show again" check box and one or two buttons. It also offers static
 * helpers that create, fill, show and dispose the dialog in one call. Show first checks
 * Application.Parameters under the given key and may skip the dialog altogether. After a shown
 * dialog closes, Show writes the check box state back under that key. Instance callers configure
 * the dialog through SetIcon or SetImage, the Hide methods and ToOkCancel or ToYesNo before
 * showing it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms
{
	/// <summary>
	/// お知らせダイアログ: アイコンまたは画像、メッセージ、詳細（サブメッセージ）、
	/// 「今後、このメッセージを表示しない」と OK（または OK／キャンセル、はい／いいえ）
	/// </summary>
	public class InfomationDialog : Form
	{
		private PictureBox pictureBox;
		private Label messageLabel;
		private TextBox subMessageTextBox;
		private CheckBox ignoreCheckBox;
		private Button okButton;
		private Button cancelButton;

		public InfomationDialog()
		{
			// If creating or setting up any control throws, the half-built form is disposed before
			// the exception is rethrown, so the controls already created are released.
			try
			{
				pictureBox = new PictureBox();
				messageLabel = new Label();
				subMessageTextBox = new TextBox();
				ignoreCheckBox = new CheckBox();
				okButton = new Button();
				cancelButton = new Button();
				SuspendLayout();
				pictureBox.SetBounds(12, 12, 32, 32);
				pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
				messageLabel.SetBounds(56, 12, 360, 64);
				subMessageTextBox.SetBounds(56, 80, 360, 96);
				subMessageTextBox.Multiline = true;
				subMessageTextBox.ReadOnly = true;
				subMessageTextBox.ScrollBars = ScrollBars.Vertical;
				ignoreCheckBox.Text = "今後、このメッセージを表示しない";
				ignoreCheckBox.SetBounds(12, 188, 260, 20);
				okButton.Text = LanguageText.InfomationYesNoDialog.Text01;
				okButton.DialogResult = DialogResult.OK;
				okButton.SetBounds(260, 214, 75, 24);
				cancelButton.Text = LanguageText.InfomationYesNoDialog.Text02;
				cancelButton.DialogResult = DialogResult.Cancel;
				cancelButton.SetBounds(341, 214, 75, 24);
				// The second button starts hidden, and only SetTwoButtons makes it visible.
				cancelButton.Visible = false;
				AutoScaleMode = AutoScaleMode.Dpi;
				ClientSize = new Size(428, 250);
				FormBorderStyle = FormBorderStyle.FixedDialog;
				MaximizeBox = false;
				MinimizeBox = false;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.CenterParent;
				AcceptButton = okButton;
				// While only the OK button shows, Escape also closes the dialog as OK.
				// SetTwoButtons moves Escape to the second button.
				CancelButton = okButton;
				Controls.Add(pictureBox);
				Controls.Add(messageLabel);
				Controls.Add(subMessageTextBox);
				Controls.Add(ignoreCheckBox);
				Controls.Add(okButton);
				Controls.Add(cancelButton);
				ResumeLayout(false);
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		/// <summary>メッセージ</summary>
		public string Message
		{
			get { return messageLabel.Text; }
			set { messageLabel.Text = value; }
		}

		/// <summary>詳細（サブメッセージ）</summary>
		public string SubMessage
		{
			get { return subMessageTextBox.Text; }
			set { subMessageTextBox.Text = value; }
		}

		/// <summary>「今後、このメッセージを表示しない」がチェックされたかどうか</summary>
		public bool Ignore
		{
			get { return ignoreCheckBox.Checked; }
		}

		public void SetIcon(MessageBoxIcon icon)
		{
			// Icons that GetIconImage does not list give a null image, which leaves the picture
			// box empty.
			pictureBox.Image = GetIconImage(icon);
		}

		public void SetImage(Image image)
		{
			pictureBox.Image = image;
		}

		/// <summary>ボタンを OK／キャンセルにする</summary>
		public void ToOkCancel()
		{
			SetTwoButtons(LanguageText.InfomationYesNoDialog.Text01, DialogResult.OK, LanguageText.InfomationYesNoDialog.Text02, DialogResult.Cancel);
		}

		/// <summary>ボタンを はい／いいえ にする</summary>
		public void ToYesNo()
		{
			SetTwoButtons("はい", DialogResult.Yes, LanguageText.InfomationDialog.Text01, DialogResult.No);
		}

		/// <summary>
		/// Both two-button layouts go through here. After ToOkCancel or ToYesNo, Escape returns
		/// cancelResult (Cancel or No) rather than the first button's result.
		/// </summary>
		private void SetTwoButtons(string okText, DialogResult okResult, string cancelText, DialogResult cancelResult)
		{
			okButton.Text = okText;
			okButton.DialogResult = okResult;
			cancelButton.Text = cancelText;
			cancelButton.DialogResult = cancelResult;
			cancelButton.Visible = true;
			CancelButton = cancelButton;
		}

		public void HideIgnore()
		{
			ignoreCheckBox.Visible = false;
		}

		public void HideSubMessage()
		{
			subMessageTextBox.Visible = false;
		}

		/// <summary>OK だけのお知らせを表示する</summary>
		public static void ShowMessage(string title, string message)
		{
			ShowMessage(title, message, null, null, false);
		}

		/// <summary>
		/// OK だけのお知らせを表示する。ignoreKey の設定が「表示しない」なら表示せず、
		/// showIgnore のとき「今後、このメッセージを表示しない」を選べ、その選択を ignoreKey に残す。
		/// </summary>
		public static void ShowMessage(string title, string message, string subMessage, string ignoreKey, bool showIgnore)
		{
			Show(title, message, subMessage, ignoreKey, showIgnore, MessageBoxIcon.Information, false, null);
		}

		/// <summary>はい／いいえ の警告を表示する。ignoreKey の設定が「表示しない」なら表示せず Yes を返す。</summary>
		public static DialogResult ShowWarningYesNoMessage(string title, string message, string subMessage, string ignoreKey, IWin32Window owner)
		{
			return Show(title, message, subMessage, ignoreKey, ignoreKey != null, MessageBoxIcon.Warning, true, owner);
		}

		private static DialogResult Show(string title, string message, string subMessage, string ignoreKey, bool showIgnore,
			MessageBoxIcon icon, bool yesNo, IWin32Window owner)
		{
			// A stored true under ignoreKey means the user chose not to see this message again.
			// The dialog is then skipped and the positive answer is returned: Yes for yes/no
			// warnings, OK otherwise. A key that has never been set reads as false.
			if (ignoreKey != null && Application.Parameters.GetBoolean(ignoreKey, false))
			{
				return yesNo ? DialogResult.Yes : DialogResult.OK;
			}
			using (InfomationDialog dialog = new InfomationDialog())
			{
				dialog.Text = title;
				dialog.Message = message;
				dialog.SetIcon(icon);
				// Null or empty detail text hides the detail box instead of leaving an empty
				// frame.
				if (string.IsNullOrEmpty(subMessage))
				{
					dialog.HideSubMessage();
				}
				else
				{
					dialog.SubMessage = subMessage;
				}
				// The check box is offered only when there is a key to store it under.
				// ShowWarningYesNoMessage passes ignoreKey != null as showIgnore, so every keyed
				// warning shows the check box.
				if (ignoreKey == null || !showIgnore)
				{
					dialog.HideIgnore();
				}
				if (yesNo)
				{
					dialog.ToYesNo();
				}
				DialogResult result = owner == null ? Application.ModalDialog.Show(dialog) : Application.ModalDialog.Show(dialog, owner);
				// The choice is stored whichever button closed the dialog. Only true is ever
				// written, so this method never clears the setting once it is set.
				if (ignoreKey != null && dialog.Ignore)
				{
					Application.Parameters.SetBoolean(ignoreKey, true);
				}
				return result;
			}
		}

		/// <summary>
		/// Each call converts the system icon to a new bitmap. None and any other value map to
		/// null.
		/// </summary>
		private static Image GetIconImage(MessageBoxIcon icon)
		{
			switch (icon)
			{
				case MessageBoxIcon.Information:
					return SystemIcons.Information.ToBitmap();
				case MessageBoxIcon.Warning:
					return SystemIcons.Warning.ToBitmap();
				case MessageBoxIcon.Error:
					return SystemIcons.Error.ToBitmap();
				case MessageBoxIcon.Question:
					return SystemIcons.Question.ToBitmap();
				default:
					return null;
			}
		}
	}
}
