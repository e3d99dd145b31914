/*
 * Sets up sizing for pipes: the pressure loss per metre, the water temperature and whether the
 * size stays the same along a section. The constructor builds the rows, fills the temperature list
 * and loads the stored values. Only after that does it attach one handler that writes all three
 * values back and raises PanelChanged. Text that cannot be read falls back to 300 Pa/m or 20 ℃.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using ComboBox = System.Windows.Forms.ComboBox;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The pipe child panel of Sizing: the pressure loss per metre the sizes are chosen for, the
	/// water temperature (with the Darcy-Weisbach calculation), and whether the size stays the same
	/// along a section. SizingContextPanel2 mirrors it.
	/// </summary>
	public class SizingPanel3 : FacilityChildPanel
	{
		private TextBox textBoxPressureLoss;

		private ComboBox comboBoxWater;

		private CheckBox checkBoxKeepSizeConstant;

		public event EventHandler PanelChanged;

		public SizingPanel3() : base("配管")
		{
			textBoxPressureLoss = AddText("単位摩擦損失 (Pa/m)");
			comboBoxWater = AddCombo("水温 (℃)");
			// The DropDown style lets the user type a temperature that is not in the list.
			comboBoxWater.DropDownStyle = ComboBoxStyle.DropDown;
			ValleLia.Tools.ValueList values = ValleLia.Application.ValueLists["WaterTemperature"];
			// When there is no WaterTemperature list, the combo stays empty and only accepts typed
			// values.
			if (values != null)
			{
				comboBoxWater.Items.AddRange(values.GetValueArray());
			}
			checkBoxKeepSizeConstant = AddCheck("区間内のサイズを一定にする");
			// The values are loaded before the handlers are attached at the end of the
			// constructor, so loading them does not write them straight back or raise
			// PanelChanged.
			PressureLossUnit = Parameters.GetDouble(ParameterKey + "PressureLossUnit", 300);
			WaterTemperature = Parameters.GetDouble(ParameterKey + "WaterTemperature", 20);
			IsKeepSizeConstant = Parameters.GetBoolean(ParameterKey + "IsKeepSizeConstant", false);
			// Any change of any row writes all three values at once. Unlike the other panels,
			// there is no SaveParameters check here.
			EventHandler changed = (sender, e) =>
			{
				Parameters.set_Double(ParameterKey + "PressureLossUnit", PressureLossUnit);
				Parameters.set_Double(ParameterKey + "WaterTemperature", WaterTemperature);
				Parameters.set_Boolean(ParameterKey + "IsKeepSizeConstant", IsKeepSizeConstant);
				PanelChanged?.Invoke(this, EventArgs.Empty);
			};
			textBoxPressureLoss.TextChanged += changed;
			comboBoxWater.TextChanged += changed;
			checkBoxKeepSizeConstant.CheckedChanged += changed;
		}

		public double PressureLossUnit
		{
			get { return ToDouble(textBoxPressureLoss, 300); }
			set { textBoxPressureLoss.Text = value.ToString(); }
		}

		public string WaterTemperatureString
		{
			get { return comboBoxWater.Text; }
			set { comboBoxWater.Text = value ?? ""; }
		}

		public double WaterTemperature
		{
			get
			{
				double value;
				// Text that does not parse gives 20. For example, an empty combo or "abc" both
				// read as 20.
				return double.TryParse(WaterTemperatureString, out value) ? value : 20;
			}
			set { WaterTemperatureString = value.ToString(); }
		}

		/// <summary>The temperature is used only by the Darcy-Weisbach calculation.</summary>
		public bool WaterTemperatureEnabled
		{
			get { return comboBoxWater.Enabled; }
			set { comboBoxWater.Enabled = value; }
		}

		public bool IsKeepSizeConstant
		{
			get { return checkBoxKeepSizeConstant.Checked; }
			set { checkBoxKeepSizeConstant.Checked = value; }
		}

		public bool EnabledKeepSizeConstant
		{
			get { return checkBoxKeepSizeConstant.Enabled; }
			set { checkBoxKeepSizeConstant.Enabled = value; }
		}
	}
}
