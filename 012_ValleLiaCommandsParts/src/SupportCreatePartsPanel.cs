using System;
using System.Windows.Forms;
using ValleLia.Databases;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// The parts panel of the support creation command bar: the part the supports are drawn with,
	/// the button that opens the parts dialog (SupportCreatePartsPanelPartsSelectFlatButtonClick),
	/// and the choice, saved with the parts dialog's, to take the insulation thickness stored in
	/// the parts.
	/// </summary>
	public class SupportCreatePartsPanel : UserControl
	{
		private const string UseInsulationThicknessKey = "Cmd.Parts.SupportCreatePartsPanel.UseInsulationThicknessChecked";
		private readonly SupportCommandArg arg;
		private readonly Label partsNameLabel = new Label();
		private readonly Button partsSelectButton = new Button();
		private readonly CheckBox useInsulationThicknessCheckBox = new CheckBox();

		public event EventHandler SupportCreatePartsPanelPartsSelectFlatButtonClick;

		public SupportCreatePartsPanel(SupportCommandArg arg)
		{
			this.arg = arg;
			FlowLayoutPanel layout = new FlowLayoutPanel();
			layout.Dock = DockStyle.Fill;
			layout.WrapContents = false;
			layout.AutoSize = true;
			partsNameLabel.AutoSize = true;
			partsNameLabel.Anchor = AnchorStyles.Left;
			partsSelectButton.Text = "部材の選択";
			partsSelectButton.AutoSize = true;
			useInsulationThicknessCheckBox.Text = "部材の保温厚を使う";
			useInsulationThicknessCheckBox.AutoSize = true;
			layout.Controls.Add(partsNameLabel);
			layout.Controls.Add(partsSelectButton);
			layout.Controls.Add(useInsulationThicknessCheckBox);
			this.Controls.Add(layout);
			this.AutoSize = true;
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			partsSelectButton.Click += delegate
			{
				if (SupportCreatePartsPanelPartsSelectFlatButtonClick != null)
					SupportCreatePartsPanelPartsSelectFlatButtonClick(this, EventArgs.Empty);
			};
			AcquireParameters();
		}

		/// <summary>The insulation thickness stored in the parts is used.</summary>
		public bool UseInsulationThicknessChecked
		{
			get { return useInsulationThicknessCheckBox.Checked; }
		}

		/// <summary>Shows the chosen part and the saved choice.</summary>
		public void AcquireParameters()
		{
			PartsItem partsItem = arg != null ? arg.GetPartsItem() : null;
			partsNameLabel.Text = partsItem != null ? partsItem.GetPropertyValue("名称", partsItem.ItemName) : "";
			useInsulationThicknessCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean(UseInsulationThicknessKey, false);
		}

		/// <summary>Saves the choice where the parts dialog reads it.</summary>
		public void UpdateParameters()
		{
			ValleLia.Application.Parameters.set_Boolean(UseInsulationThicknessKey, useInsulationThicknessCheckBox.Checked);
		}
	}
}
