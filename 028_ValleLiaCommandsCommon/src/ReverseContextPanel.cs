/*
 * Mirrors the radio-button choices of two other panels and edits them: a ReverseCopyPanel (reverse
 * or copy) and a ReversePanel (horizontal or vertical). The constructor stores both panels and
 * calls InitParam, which copies each panel's current RadioType into the buttons. After that, the
 * CheckedChanged handlers write every new choice back to the matching panel. Either panel may be
 * null; its button group is then neither loaded nor written back.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Entities;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
	public partial class ReverseContextPanel : UserControl
	{
		/// <summary>
		/// Stays false while InitParam sets the buttons, so the CheckedChanged events raised during
		/// loading do not push values back into the panels.
		/// </summary>
		private bool bStarted;
		private ReverseCopyPanel panel1;
		private ReversePanel    panel2;

		public ReverseContextPanel(ReverseCopyPanel panel1,ReversePanel panel2)
		{
			InitializeComponent();

			bStarted = false;
			this.panel1 = panel1;
			this.panel2 = panel2;
			InitParam();
		}

		#region Method
		void InitParam()
		{
			if (panel1!=null)
			{
				if (panel1.RadioType==ReverseCopyPanel.ReverseCopyType.ReverseOnCopyFalse)
				{
					radioButtonReverse.Checked = true;
				}
				else
				{
					radioButtonCopy.Checked = true;
				}
			}

			if (panel2!=null)
			{
				// ReverseLengthWise maps to radioButtonH and any other value maps to radioButtonV;
				// radioButton_CheckedChanged2 uses the same mapping in reverse.
				if (panel2.RadioType==ReversePanel.ReverseType.ReverseLengthWise)
				{
					radioButtonH.Checked = true;
				}
				else
				{
					radioButtonV.Checked = true;
				}
			}	

			bStarted = true;
		}
		#endregion

		#region Event handler
		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (bStarted)
			{
				if (panel1 != null)
				{
					ReverseCopyPanel.ReverseCopyType n;
					// Switching buttons fires CheckedChanged on both the newly checked and the
					// unchecked button. Both calls read radioButtonReverse, so each writes the
					// same value: reverse gives ReverseOnCopyFalse and copy gives
					// ReverseOnCopyTrue.
					if( radioButtonReverse.Checked)n = ReverseCopyPanel.ReverseCopyType.ReverseOnCopyFalse;
					else n = ReverseCopyPanel.ReverseCopyType.ReverseOnCopyTrue;
					panel1.RadioType = n;
				}
			}
		}

		private void radioButton_CheckedChanged2(object sender, EventArgs e)
		{
			if (bStarted)
			{
				if (panel2 != null)
				{
					ReversePanel.ReverseType n;
					if (radioButtonH.Checked) n = ReversePanel.ReverseType.ReverseLengthWise;
					else n = ReversePanel.ReverseType.ReverseWidthWise;
					panel2.RadioType = n;
				}
			}
		}
		#endregion
	}
}
