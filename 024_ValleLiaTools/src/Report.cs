using System;
using System.Windows.Forms;

namespace ValleLia.Tools
{
	/// <summary>
	/// Tells the user of a failure caught below the program's own message boxes (Application's
	/// stand above this part): the exception's message as an error, over the active window.
	/// </summary>
	public static class Report
	{
		public static void Error(Exception ex)
		{
			Form owner = Form.ActiveForm;
			string caption = System.Windows.Forms.Application.ProductName;
			if (owner != null)
			{
				MessageBox.Show(owner, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				MessageBox.Show(ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
