using ValleLia.Tools;

namespace ValleLia.Forms
{
	partial class CustomRibbonButtonDialog
	{
		/// <summary>
		/// Shows the values of button in the dialog; the inverse of GetValue. The command is
		/// selected first, because selecting it rewrites the caption and the display radio buttons.
		/// </summary>
		public void SetValue(RibbonInfo.Button button)
		{
			if (!string.IsNullOrEmpty(button.ID))
				SetCommand(button.ID);
			if (button.ShowText && button.ShowImage && bothRadioButton.Enabled)
				bothRadioButton.Checked = true;
			else if (!button.ShowText && iconRadioButton.Enabled)
				iconRadioButton.Checked = true;
			else
				textRadioButton.Checked = true;
			if (!string.IsNullOrEmpty(button.Text))
				textValueBox.Value = button.Text;
			largeRadioButton.Checked = button.Size == RibbonInfo.ButtonSize.Large;
			mediumRadioButton.Checked = button.Size == RibbonInfo.ButtonSize.Medium;
			smallRadioButton.Checked = button.Size != RibbonInfo.ButtonSize.Large && button.Size != RibbonInfo.ButtonSize.Medium;
			samelineRadioButton.Checked = button.Position == RibbonInfo.ButtonPosition.SameLine;
			firstlineRadioButton.Checked = button.Position == RibbonInfo.ButtonPosition.FirstLine;
			nextlineRadioButton.Checked = button.Position != RibbonInfo.ButtonPosition.SameLine && button.Position != RibbonInfo.ButtonPosition.FirstLine;
		}
	}
}
