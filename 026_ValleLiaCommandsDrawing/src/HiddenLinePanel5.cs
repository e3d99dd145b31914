/*
 * Swaps the range group of HiddenLinePanel1 for three choices, and stores the extra current-view
 * choice in Application.HiddenLineSettings after the base values.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Manual hidden lines on a layout with no viewport chosen: every viewport, the current view,
	/// or the selection; the other choices as in HiddenLinePanel1.
	/// </summary>
	public class HiddenLinePanel5 : HiddenLinePanel1
	{
		private RadioButton currentViewRadioButton;

		/// <summary>
		/// Runs from the base constructor before any constructor body of this class, so the
		/// current-view button has to be created in this method; the group is 66 pixels high and
		/// the next row starts 68 below y.
		/// </summary>
		protected override int AddRange(Panel range, int y)
		{
			currentViewRadioButton = new RadioButton();
			allRadioButton.Text = "すべてのビューポート";
			allRadioButton.SetBounds(0, 0, 190, 20);
			currentViewRadioButton.Text = "現在のビュー";
			currentViewRadioButton.SetBounds(0, 22, 190, 20);
			selectRadioButton.Text = "選択した要素";
			selectRadioButton.SetBounds(0, 44, 190, 20);
			range.Controls.Add(currentViewRadioButton);
			range.SetBounds(6, y, 190, 66);
			// The base class hooks only the whole-range button, so this button is hooked too in
			// order to refresh Start.
			currentViewRadioButton.CheckedChanged += (s, e) => UpdateStart();
			return y + 68;
		}

		public bool IsCurrentView { get { return currentViewRadioButton.Checked; } }

		public bool IsSelected { get { return selectRadioButton.Checked; } }

		protected override void AcquireRange(ValleLia.Tools.HiddenLineSettings settings)
		{
			allRadioButton.Checked = settings.IsAllChecked;
			// The whole range takes priority; otherwise the current-view flag picks between
			// current view and selection, so exactly one button is checked.
			currentViewRadioButton.Checked = !settings.IsAllChecked && settings.IsCurrentViewChecked;
			selectRadioButton.Checked = !settings.IsAllChecked && !settings.IsCurrentViewChecked;
		}

		public override void UpdateParameters()
		{
			base.UpdateParameters();
			global::ValleLia.Application.HiddenLineSettings.IsCurrentViewChecked = currentViewRadioButton.Checked;
		}
	}
}
