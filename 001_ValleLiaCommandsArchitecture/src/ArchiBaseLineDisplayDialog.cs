/*
 * A modal options form that exposes its controls as CheckState properties. A caller sets them to
 * the current display options, shows the form, and reads them back after the OK or Cancel button
 * closes it, since both buttons set a DialogResult. The show/hide radio pair maps to one tri-state
 * value, and changing it turns the balloon selector on or off.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Architecture
{
	public partial class ArchiBaseLineDisplayDialog : Form
	{
		public ArchiBaseLineDisplayDialog()
		{
			InitializeComponent();
			// Runs after InitializeComponent so that the font setup reaches controls that already
			// exist.
			DpiHelper.SetupDefaultFont(this);
		}

		//================================================================================
		// プロパティ
		//================================================================================
		// 形を表示するか
		public CheckState ShowShapeState
		{
			get
			{
				if (showShapeRadioButton.Checked) return CheckState.Checked;
				if (hideShapeRadioButton.Checked) return CheckState.Unchecked;
				// The designer checks neither radio, so an untouched pair reads as Indeterminate.
				// The setter changes nothing for Indeterminate, so that value survives a
				// set-then-get round trip.
				return CheckState.Indeterminate;
			}
			set
			{
				if (value == CheckState.Checked)
				{
					showShapeRadioButton.Checked = true;
					hideShapeRadioButton.Checked = false;
				}
				else if (value == CheckState.Unchecked)
				{
					showShapeRadioButton.Checked = false;
					hideShapeRadioButton.Checked = true;
				}

			}
		}

		// フロードレベルを表示するか
		public CheckState ShowFloatingState
		{
			get { return this.floatingCheckBox.CheckState; }
			set { this.floatingCheckBox.CheckState = value; }
		}

		// 吹き出しを表示するか
		public CheckState ShowTopBalloonState
		{
			get { return this.archiBaseLineBalloonButton.TopCheckState; }
			set { this.archiBaseLineBalloonButton.TopCheckState = value; }
		}
		public CheckState ShowBottomBalloonState
		{
			get { return this.archiBaseLineBalloonButton.BottomCheckState; }
			set { this.archiBaseLineBalloonButton.BottomCheckState = value; }
		}
		public CheckState ShowLeftBalloonState
		{
			get { return this.archiBaseLineBalloonButton.LeftCheckState; }
			set { this.archiBaseLineBalloonButton.LeftCheckState = value; }
		}
		public CheckState ShowRightBalloonState
		{
			get { return this.archiBaseLineBalloonButton.RightCheckState; }
			set { this.archiBaseLineBalloonButton.RightCheckState = value; }
		}

		//================================================================================
		// コントロールのイベントハンドラ
		//================================================================================
		// [適用事項設定]
		private void SettingButton_Click(object sender, EventArgs e)
		{
			// Opens the application's option settings at the "Building" / "Grid line" page;
			// nothing on this form is read or changed here.
			ValleLia.Application.ShowOptionSettingsDialog("Building", "Grid line");
		}

		// 状態の変更
		private void ShowShapeRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Indeterminate counts as shown, so the balloon button is disabled only when hide is
			// selected. Both radios share this handler, so one switch runs it for each radio and
			// ends in the same state.
			int showShapeFlag = (this.ShowShapeState == CheckState.Unchecked) ? 0 : 1;
			this.archiBaseLineBalloonButton.Enabled = (showShapeFlag != 0);
		}
	}
}
