using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// The panel of the support creation command that chooses how supports are placed: one support
	/// at the point given (Single), along the whole route system (System), or between two supports
	/// given (Range), where the standard and the antiseismic supports already standing between them
	/// may be placed again. The choices are kept in the parameters under the command's key.
	/// </summary>
	public class SupportCreateTypePanel : UserControl, ICommandChildPanel
	{
		public enum SupportCreateType
		{
			Single,
			System,
			Range
		}

		/// <summary>Raised when the way of placing changes.</summary>
		public event EventHandler SupportCreateTypePanelChanged;

		private RadioButton radioButtonSingle;
		private RadioButton radioButtonSystem;
		private RadioButton radioButtonRange;
		private CheckBox checkBoxRecreateStandard;
		private CheckBox checkBoxRecreateAntiseismic;
		private string key = "";
		private bool suppressEvent;

		public SupportCreateTypePanel()
		{
			this.radioButtonSingle = NewRadioButton("単独配置", 0);
			this.radioButtonSystem = NewRadioButton("系統配置", 1);
			this.radioButtonRange = NewRadioButton("範囲配置", 2);
			this.checkBoxRecreateStandard = NewCheckBox("標準支持を再配置する", 3);
			this.checkBoxRecreateAntiseismic = NewCheckBox("耐震支持を再配置する", 4);
			this.Text = "作図種別";
			this.Height = DpiHelper.ToDevice(5 * 22);
			DpiHelper.SetupDefaultFont(this);
			this.radioButtonSingle.Checked = true;
			UpdateEnabled();
		}

		private RadioButton NewRadioButton(string text, int row)
		{
			RadioButton radioButton = new RadioButton();
			radioButton.Text = text;
			radioButton.AutoSize = true;
			radioButton.Location = new System.Drawing.Point(DpiHelper.ToDevice(3), DpiHelper.ToDevice(3 + row * 22));
			radioButton.CheckedChanged += RadioButton_CheckedChanged;
			this.Controls.Add(radioButton);
			return radioButton;
		}

		private CheckBox NewCheckBox(string text, int row)
		{
			CheckBox checkBox = new CheckBox();
			checkBox.Text = text;
			checkBox.AutoSize = true;
			checkBox.Location = new System.Drawing.Point(DpiHelper.ToDevice(21), DpiHelper.ToDevice(3 + row * 22));
			checkBox.CheckedChanged += CheckBox_CheckedChanged;
			this.Controls.Add(checkBox);
			return checkBox;
		}

		/// <summary>The way of placing chosen.</summary>
		public SupportCreateType CreateType
		{
			get
			{
				if (this.radioButtonSystem.Checked)
					return SupportCreateType.System;
				if (this.radioButtonRange.Checked)
					return SupportCreateType.Range;
				return SupportCreateType.Single;
			}
			set
			{
				switch (value)
				{
					case SupportCreateType.System:
						this.radioButtonSystem.Checked = true;
						break;
					case SupportCreateType.Range:
						this.radioButtonRange.Checked = true;
						break;
					default:
						this.radioButtonSingle.Checked = true;
						break;
				}
			}
		}

		/// <summary>Placing between two supports, the standard supports between them are placed again.</summary>
		public bool RecreateStandardSupport
		{
			get { return this.CreateType == SupportCreateType.Range && this.checkBoxRecreateStandard.Checked; }
		}

		/// <summary>Placing between two supports, the antiseismic supports between them are placed again.</summary>
		public bool RecreateAntiseismicSupport
		{
			get { return this.CreateType == SupportCreateType.Range && this.checkBoxRecreateAntiseismic.Checked; }
		}

		/// <summary>Shows the choices kept for the command of the argument.</summary>
		public void SetPanelDesign(SupportCommandArg arg)
		{
			this.key = arg != null && arg.Key != null ? arg.Key : "";
			AcquireParameters();
		}

		private string ParameterKey(string name)
		{
			return "CmdPanel.Parts.SupportCreateTypePanel." + this.key + name;
		}

		public void AcquireParameters()
		{
			this.suppressEvent = true;
			this.CreateType = Parameters.GetEnum<SupportCreateType>(ParameterKey("CreateType"), SupportCreateType.Single);
			this.checkBoxRecreateStandard.Checked = Parameters.GetBoolean(ParameterKey("RecreateStandardSupport"), false);
			this.checkBoxRecreateAntiseismic.Checked = Parameters.GetBoolean(ParameterKey("RecreateAntiseismicSupport"), false);
			this.suppressEvent = false;
			UpdateEnabled();
		}

		public void UpdateParameters()
		{
			Parameters.SetValue<SupportCreateType>(ParameterKey("CreateType"), this.CreateType);
			Parameters.set_Boolean(ParameterKey("RecreateStandardSupport"), this.checkBoxRecreateStandard.Checked);
			Parameters.set_Boolean(ParameterKey("RecreateAntiseismicSupport"), this.checkBoxRecreateAntiseismic.Checked);
		}

		/// <summary>The supports between are placed again only when placing between two supports.</summary>
		private void UpdateEnabled()
		{
			bool isRange = this.CreateType == SupportCreateType.Range;
			this.checkBoxRecreateStandard.Enabled = isRange;
			this.checkBoxRecreateAntiseismic.Enabled = isRange;
		}

		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Each change unchecks one button and checks another: act once, on the checked one.
			if (!((RadioButton)sender).Checked)
				return;
			UpdateEnabled();
			if (this.suppressEvent)
				return;
			UpdateParameters();
			if (SupportCreateTypePanelChanged != null)
				SupportCreateTypePanelChanged(this, EventArgs.Empty);
		}

		private void CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (!this.suppressEvent)
				UpdateParameters();
		}
	}
}
