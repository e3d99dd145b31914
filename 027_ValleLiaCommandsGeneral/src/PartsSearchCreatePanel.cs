/*
 * A panel with a single checkbox that starts checked; it exposes the box's state and raises
 * BtnChanged on each toggle.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
	public partial class PartsSearchCreatePanel : UserControl, ICommandChildPanel
	{

		public PartsSearchCreatePanel()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			Text = "自動生成";
		}

		public event EventHandler BtnChanged;

		public bool IsCheckAuto
		{
			get
			{
				return checkBoxAuto.Checked;
			}
		}

		public virtual void AcquireParameters()
		{
		}

		public virtual void UpdateParameters()
		{
		}

		private void checkBoxAuto_CheckedChanged(object sender, EventArgs e)
		{
			if (BtnChanged != null)
			{
				// The event passes null for both sender and args, so handlers must not rely on
				// them.
				BtnChanged(null, null);
			}
		}
	}
}
