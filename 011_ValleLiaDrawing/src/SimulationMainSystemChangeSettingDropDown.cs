/*
 * A small tool window with two check boxes that acts as a drop-down. The owner sets the two
 * properties and places the window before showing it. While shown, the window is registered with
 * FormManager. It reports back only through DropDownClosed, which is when the owner reads the
 * properties again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
	/// <summary>
	/// The options of the system add button: show every interval when the system changes, and
	/// add the systems of a route selection by themselves. Enter, Escape or deactivation close
	/// it; the owner reads the options on DropDownClosed.
	/// </summary>
	public class SimulationMainSystemChangeSettingDropDown : Form
	{
		private readonly CheckBox allCheckBox;
		private readonly CheckBox autoAddCheckBox;

		public event EventHandler DropDownClosed;

		public SimulationMainSystemChangeSettingDropDown()
		{
			allCheckBox = new CheckBox { Text = "系統切替時に全区間を表示", AutoSize = true, Dock = DockStyle.Top };
			autoAddCheckBox = new CheckBox { Text = "ルート選択で系統を自動追加", AutoSize = true, Dock = DockStyle.Top };
			// Top-docked controls stack so that the one added last sits highest, which puts the
			// all-intervals box above the auto-add box.
			Controls.Add(autoAddCheckBox);
			Controls.Add(allCheckBox);
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Padding = new Padding(4);
			ControlBox = false;
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			// Manual placement makes the form use the Location the owner sets, not a default
			// position.
			StartPosition = FormStartPosition.Manual;
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		public bool IsCheckAllWhenSystemChange
		{
			get { return allCheckBox.Checked; }
			set { allCheckBox.Checked = value; }
		}

		public bool IsCheckAutoAddSystem
		{
			get { return autoAddCheckBox.Checked; }
			set { autoAddCheckBox.Checked = value; }
		}

		public void SetEnableCheckAutoAddSystemCheckBox(bool enabled)
		{
			autoAddCheckBox.Enabled = enabled;
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Return || keyData == Keys.Escape)
			{
				// Return and Escape both close the window and keep the current check states, so
				// there is no cancel that restores earlier values.
				Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			ValleLia.Application.FormManager.AddDropDown(this);
			// The bounds are adjusted only after the form is shown, when its auto size is known,
			// so that a drop-down opened near a screen edge is moved back into the working area.
			Bounds = ValleLia.Forms.ControlPaint.BoundsInWorkingArea(Bounds);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			// Any change of focus away from the window closes it, just as a click outside closes a
			// drop-down.
			Close();
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			ValleLia.Application.FormManager.Remove(this);
			// Raised last, after the base Closed handling and the FormManager removal; handlers
			// read the two properties at this point.
			DropDownClosed?.Invoke(this, e);
		}
	}
}
