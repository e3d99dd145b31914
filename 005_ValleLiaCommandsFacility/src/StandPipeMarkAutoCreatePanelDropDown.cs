using System;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The drop-down of StandPipeMarkAutoCreatePanel's mark type button: whether refrigerant pipes
	/// get the refrigerant size mark. It closes when it loses the focus; DropDownClosed tells the
	/// panel to read the choice.
	/// </summary>
	public class StandPipeMarkAutoCreatePanelDropDown : Form
	{
		private CheckBox checkBoxRefrigerantSizeMark;

		public event EventHandler DropDownClosed;

		public StandPipeMarkAutoCreatePanelDropDown()
		{
			checkBoxRefrigerantSizeMark = new CheckBox { AutoSize = true, Text = "冷媒管にサイズ記号を記入する", Location = new System.Drawing.Point(8, 8) };
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			FormBorderStyle = FormBorderStyle.FixedSingle;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			ClientSize = new System.Drawing.Size(220, 36);
			Controls.Add(checkBoxRefrigerantSizeMark);
			ResumeLayout(false);
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		public bool RefrigerantSizeMark
		{
			get { return checkBoxRefrigerantSizeMark.Checked; }
			set { checkBoxRefrigerantSizeMark.Checked = value; }
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			ValleLia.Application.FormManager.AddDropDown(this);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			Close();
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			ValleLia.Application.FormManager.Remove(this);
			DropDownClosed?.Invoke(this, EventArgs.Empty);
		}
	}
}
