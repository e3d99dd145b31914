using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The floor height settings shown for reference (the floor height command): the table of
	/// FloorHeightSettingDialog with nothing to edit. Only its OK and cancel buttons stay
	/// enabled, and the command writes nothing back.
	/// </summary>
	public class FloorHeightSettingViewerDialog : FloorHeightSettingDialog
	{
		public FloorHeightSettingViewerDialog()
		{
			this.Text = "階高設定の参照";
			this.SetReadOnly(this.Controls);
		}

		private void SetReadOnly(Control.ControlCollection controls)
		{
			foreach (Control control in controls)
			{
				if (control is System.Windows.Forms.DataGridView grid)
				{
					grid.ReadOnly = true;
				}
				else if (control != this.AcceptButton && control != this.CancelButton
					&& (control is ButtonBase || control is ValleLia.Forms.Controls.FlatButton || control is ValleLia.Forms.Controls.ComboBoxWithHeadline))
				{
					control.Enabled = false;
				}
				this.SetReadOnly(control.Controls);
			}
		}
	}
}
