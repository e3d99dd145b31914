/*
 * Shows the board type setting panel in a modal dialog, with OK and Cancel below it. The caller
 * builds it from a setting and management info and may call AcquireParameters to reselect the last
 * chosen board type. After the dialog is shown and OK is pressed, the caller reads
 * BoardTypeSetting and calls UpdateParameters to store the choice. OK closes only after the
 * panel's check passes, while Cancel closes through its DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 盤種別の設定ダイアログ。盤種別設定パネル（BoardTypeSettingPanel）を載せ、OK で設定の誤り
	/// （幹線番号と回路番号、負荷名、幹線項目の組み合わせ）を調べ、誤りがあればパネルが示して閉じない。
	/// </summary>
	public class BoardTypeSettingDialog : Form
	{
		private const string SelectedTypeKey = "Cmd.Electric.BoardTypeSettingDialog.SelectedTypeId";

		private BoardTypeSettingPanel panel;
		private Button okButton;
		private Button cancelButton;

		public BoardTypeSettingDialog(ElectricBoardTypeSetting setting, ElectricBoardManagementInfo info)
		{
			try
			{
				SuspendLayout();
				panel = new BoardTypeSettingPanel(setting, info);
				panel.Location = new Point(0, 0);
				okButton = new Button();
				okButton.Text = "OK";
				okButton.Click += new EventHandler(OkButton_Click);
				cancelButton = new Button();
				cancelButton.Text = "Cancel";
				cancelButton.DialogResult = DialogResult.Cancel;
				AutoScaleMode = AutoScaleMode.Dpi;
				// The client area is the panel plus a 40 px strip for the buttons. The buttons sit
				// 8 px above the bottom edge, 6 px apart and 12 px from the right edge.
				ClientSize = new Size(panel.Width, panel.Height + 40);
				panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				okButton.SetBounds(ClientSize.Width - 168, ClientSize.Height - 32, 75, 24);
				cancelButton.SetBounds(ClientSize.Width - 87, ClientSize.Height - 32, 75, 24);
				okButton.Anchor = cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
				Controls.Add(panel);
				Controls.Add(okButton);
				Controls.Add(cancelButton);
				AcceptButton = okButton;
				CancelButton = cancelButton;
				MinimizeBox = false;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.CenterParent;
				Text = LanguageText.BoardTypeSettingDialog.Text01;
				ResumeLayout(false);
			}
			catch
			{
				// Frees the controls already created before the exception goes on to the caller.
				Dispose(true);
				throw;
			}
		}

		/// <summary>編集中の盤種別設定</summary>
		public ElectricBoardTypeSetting BoardTypeSetting
		{
			get { return panel.BoardTypeSetting; }
		}

		/// <summary>前回選んでいた盤種別を図面の設定から選び直す</summary>
		public void AcquireParameters(Command command)
		{
			// The current selection is the fallback, so with no stored key the panel keeps the
			// board type it chose itself.
			panel.SelectedBoardTypeId = command.Settings.GetUInt32(SelectedTypeKey, panel.SelectedBoardTypeId);
		}

		/// <summary>選んでいる盤種別を図面の設定に残す</summary>
		public void UpdateParameters(Command command)
		{
			command.Settings.set_UInt32(SelectedTypeKey, panel.SelectedBoardTypeId);
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			// The OK button has no DialogResult of its own, so only this handler closes the form
			// with OK. That happens only after the panel reports no invalid settings.
			if (panel.IsInvalidSettings())
			{
				panel.ExecuteErrorHandling();
				return;
			}
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
