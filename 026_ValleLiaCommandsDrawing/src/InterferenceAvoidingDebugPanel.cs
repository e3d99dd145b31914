/*
 * Offers two debug check boxes and reports a change of either one through a single CheckedChanged
 * event; the listener reads IsTestMode and IsSolidColor to learn the new state.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 干渉回避のデバッグ用パネル（デバッグ設定「回避デバッグ」のときだけ表示）。
	/// 試行モード（回避結果を確定しない）と単色表示を切り替え、変更時に CheckedChanged を発生させます。
	/// </summary>
	public class InterferenceAvoidingDebugPanel : UserControl
	{
		private CheckBox checkBoxTestMode;
		private CheckBox checkBoxSolidColor;

		/// <summary>チェックが変わったときに発生します。</summary>
		public event EventHandler CheckedChanged;

		public InterferenceAvoidingDebugPanel()
		{
			this.checkBoxTestMode = new CheckBox();
			this.checkBoxTestMode.Text = "試行モード";
			this.checkBoxTestMode.AutoSize = true;
			this.checkBoxTestMode.Top = 4;
			this.checkBoxTestMode.Left = 4;
			// Both boxes share this handler, so the event does not say which box changed.
			this.checkBoxTestMode.CheckedChanged += this.CheckBox_CheckedChanged;

			this.checkBoxSolidColor = new CheckBox();
			this.checkBoxSolidColor.Text = "単色表示";
			this.checkBoxSolidColor.AutoSize = true;
			this.checkBoxSolidColor.Top = 28;
			this.checkBoxSolidColor.Left = 4;
			this.checkBoxSolidColor.CheckedChanged += this.CheckBox_CheckedChanged;

			this.Controls.Add(this.checkBoxTestMode);
			this.Controls.Add(this.checkBoxSolidColor);
			// A height of 52 leaves room below the second box, which is placed at top 28.
			this.Height = 52;
		}

		/// <summary>回避結果を確定せずに表示だけ行う場合は true。</summary>
		public bool IsTestMode
		{
			get { return this.checkBoxTestMode.Checked; }
		}

		/// <summary>回避したルートを単色で表示する場合は true。</summary>
		public bool IsSolidColor
		{
			get { return this.checkBoxSolidColor.Checked; }
		}

		private void CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Nothing is raised when no handler is attached.
			this.CheckedChanged?.Invoke(this, e);
		}
	}
}
