using System;
using System.Windows.Forms;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The main child panel of SetFlowVolume: set, clear or show the air volume (ducts) or flow
	/// volume (pipes), the value to set, and whether the flow is adjusted along the route.
	/// SetFlowVolumeContextPanel mirrors it.
	/// </summary>
	public class SetFlowVolumePanel : FacilityChildPanel
	{
		private RadioButton radioButtonSet;

		private RadioButton radioButtonClear;

		private RadioButton radioButtonShow;

		private TextBox textBoxFlowVolume;

		private CheckBox checkBoxFlow;

		/// <summary>Raised when set/clear/show changes.</summary>
		public event EventHandler FlowVolumeChanged;

		/// <param name="mode">"Duct" for air volume; otherwise the flow volume of pipes.</param>
		/// <param name="objectStart">true when the routes were picked before the command started.</param>
		public SetFlowVolumePanel(string mode, bool objectStart) : base(mode == "Duct" ? "風量設定" : "流量設定")
		{
			bool ductMode = mode == "Duct";
			radioButtonSet = AddRadio("設定");
			radioButtonClear = AddRadio("解除", true, 64);
			radioButtonShow = AddRadio("確認", true, 122);
			textBoxFlowVolume = AddText(ductMode ? "風量 (m³/h)" : "流量 (L/min)");
			checkBoxFlow = AddCheck(ductMode ? "流れを自動調整して風量を設定する" : "流れを自動調整して流量を設定する");
			RadioButtonNo = Parameters.GetInt32(ParameterKey + mode + ".RadioButtonNo", 1);
			SetFlow = Parameters.GetBoolean(ParameterKey + mode + ".SetFlow", true);
			EventHandler changed = (sender, e) =>
			{
				if (((RadioButton)sender).Checked)
				{
					textBoxFlowVolume.Enabled = SettingMode;
					checkBoxFlow.Enabled = SettingMode;
					Parameters.set_Int32(ParameterKey + mode + ".RadioButtonNo", RadioButtonNo);
					FlowVolumeChanged?.Invoke(this, EventArgs.Empty);
				}
			};
			radioButtonSet.CheckedChanged += changed;
			radioButtonClear.CheckedChanged += changed;
			radioButtonShow.CheckedChanged += changed;
			checkBoxFlow.CheckedChanged += (sender, e) => Parameters.set_Boolean(ParameterKey + mode + ".SetFlow", SetFlow);
			textBoxFlowVolume.Enabled = SettingMode;
			checkBoxFlow.Enabled = SettingMode;
		}

		/// <summary>1: set, 2: clear, 3: show (as SetFlowVolumeContextPanel numbers them).</summary>
		public int RadioButtonNo
		{
			get { return CheckedIndex(radioButtonSet, radioButtonClear, radioButtonShow) + 1; }
			set { CheckIndex(value - 1, radioButtonSet, radioButtonClear, radioButtonShow); }
		}

		public bool SettingMode
		{
			get { return radioButtonSet.Checked; }
		}

		public bool ClearMode
		{
			get { return radioButtonClear.Checked; }
		}

		/// <summary>Whether the flow is adjusted along the route when the value is set.</summary>
		public bool SetFlow
		{
			get { return checkBoxFlow.Checked; }
			set { checkBoxFlow.Checked = value; }
		}

		public string FlowVolumeString
		{
			get { return textBoxFlowVolume.Text; }
			set { textBoxFlowVolume.Text = value ?? ""; }
		}

		/// <summary>The typed value; 0 when the text is no number.</summary>
		public double FlowVolume
		{
			get { return ToDouble(textBoxFlowVolume, 0); }
		}
	}
}
