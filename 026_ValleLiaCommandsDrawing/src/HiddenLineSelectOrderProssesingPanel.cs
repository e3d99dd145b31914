/*
 * Holds one option, hiding with a second pen pattern, and mirrors it to and from
 * Application.HiddenLineSettings; the check box enables the number box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Hidden lines in the order picked: the second hidden-line pen pattern, for the entity kinds
	/// that the settings name (Application.HiddenLineSettings).
	/// </summary>
	public class HiddenLineSelectOrderProssesingPanel : UserControl, ICommandChildPanel
	{
		private CheckBox penPattern2CheckBox = new CheckBox();
		private NumericUpDown penPattern2UpDown = new NumericUpDown();

		public HiddenLineSelectOrderProssesingPanel()
		{
			Text = "処理";
			penPattern2CheckBox.Text = "別の線種で隠す";
			penPattern2CheckBox.SetBounds(6, 4, 120, 20);
			penPattern2UpDown.SetBounds(130, 2, 66, 22);
			penPattern2UpDown.Maximum = short.MaxValue;
			Controls.Add(penPattern2CheckBox);
			Controls.Add(penPattern2UpDown);
			Size = new Size(210, 30);
			penPattern2CheckBox.CheckedChanged += (s, e) => penPattern2UpDown.Enabled = penPattern2CheckBox.Checked;
		}

		public virtual void AcquireParameters()
		{
			var settings = global::ValleLia.Application.HiddenLineSettings;
			penPattern2CheckBox.Checked = settings.EnabledHidePenPattern2;
			// Negative stored values become 0, because the box's Minimum is 0 and Value does not
			// accept anything below it.
			penPattern2UpDown.Value = System.Math.Max(0, (int)settings.HidePenPattern2);
			// Set directly because CheckedChanged fires only when Checked actually changes.
			penPattern2UpDown.Enabled = settings.EnabledHidePenPattern2;
		}

		public virtual void UpdateParameters()
		{
			var settings = global::ValleLia.Application.HiddenLineSettings;
			settings.EnabledHidePenPattern2 = penPattern2CheckBox.Checked;
			// The number is stored even when the check box is off.
			settings.HidePenPattern2 = (short)penPattern2UpDown.Value;
		}
	}
}
