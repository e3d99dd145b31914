using System;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using ComboBox = System.Windows.Forms.ComboBox;
using RadioButton = System.Windows.Forms.RadioButton;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The duct child panel of Sizing: the pressure loss per metre the sizes are chosen for, which
	/// side of a rectangular duct is kept (the aspect ratio, the width or the height), and whether
	/// the size stays the same along a section. SizingContextPanel mirrors it.
	/// </summary>
	public class SizingPanel2 : FacilityChildPanel
	{
		private TextBox textBoxPressureLoss;

		private RadioButton[] radioButtons;

		private ComboBox comboBoxAspect;

		private CheckBox checkBoxKeepSizeConstant;

		public event EventHandler PanelChanged;

		public SizingPanel2() : base("ダクト")
		{
			textBoxPressureLoss = AddText("単位摩擦損失 (Pa/m)");
			radioButtons = new RadioButton[]
			{
				AddRadio("縦横比"),
				AddRadio("幅固定", true, 70),
				AddRadio("高さ固定", true, 130),
			};
			comboBoxAspect = AddCombo("縦横比");
			comboBoxAspect.DropDownStyle = ComboBoxStyle.DropDown;
			if (AspectRatios != null)
			{
				comboBoxAspect.Items.AddRange(AspectRatios.GetNameArray());
			}
			checkBoxKeepSizeConstant = AddCheck("区間内のサイズを一定にする");
			PressureLossUnit = Parameters.GetDouble(ParameterKey + "PressureLossUnit", 1.0);
			RadioNo = Parameters.GetInt32(ParameterKey + "RadioNo", 0);
			AspectRatioString = Parameters.GetString(ParameterKey + "AspectRatio", comboBoxAspect.Items.Count > 0 ? comboBoxAspect.Items[0].ToString() : "1");
			IsKeepSizeConstant = Parameters.GetBoolean(ParameterKey + "IsKeepSizeConstant", false);
			EventHandler changed = (sender, e) =>
			{
				comboBoxAspect.Enabled = RadioNo == 0;
				Parameters.set_Double(ParameterKey + "PressureLossUnit", PressureLossUnit);
				Parameters.set_Int32(ParameterKey + "RadioNo", RadioNo);
				Parameters.set_String(ParameterKey + "AspectRatio", AspectRatioString);
				Parameters.set_Boolean(ParameterKey + "IsKeepSizeConstant", IsKeepSizeConstant);
				PanelChanged?.Invoke(this, EventArgs.Empty);
			};
			textBoxPressureLoss.TextChanged += changed;
			foreach (RadioButton radioButton in radioButtons)
			{
				radioButton.CheckedChanged += changed;
			}
			comboBoxAspect.TextChanged += changed;
			checkBoxKeepSizeConstant.CheckedChanged += changed;
			comboBoxAspect.Enabled = RadioNo == 0;
		}

		private static ValueList AspectRatios
		{
			get { return ValleLia.Application.ValueLists["AspectRatio"]; }
		}

		public double PressureLossUnit
		{
			get { return ToDouble(textBoxPressureLoss, 1.0); }
			set { textBoxPressureLoss.Text = value.ToString(); }
		}

		/// <summary>0: the aspect ratio, 1: the width is kept, 2: the height is kept.</summary>
		public int RadioNo
		{
			get { return System.Math.Max(0, CheckedIndex(radioButtons)); }
			set { CheckIndex(value == 1 || value == 2 ? value : 0, radioButtons); }
		}

		/// <summary>The aspect ratio as shown (a name of the "AspectRatio" list, or a number).</summary>
		public string AspectRatioString
		{
			get { return comboBoxAspect.Text; }
			set { comboBoxAspect.Text = value ?? ""; }
		}

		/// <summary>The aspect ratio (width / height); 1 when the text says none.</summary>
		public double AspectRatio
		{
			get
			{
				string text = AspectRatioString;
				string value = AspectRatios == null ? null : AspectRatios.get_ValueOfName(text);
				double ratio;
				if (double.TryParse(string.IsNullOrEmpty(value) ? text : value, out ratio) && ratio > 0)
				{
					return ratio;
				}
				return 1.0;
			}
		}

		public bool IsKeepSizeConstant
		{
			get { return checkBoxKeepSizeConstant.Checked; }
			set { checkBoxKeepSizeConstant.Checked = value; }
		}

		/// <summary>Offered only when one section is sized.</summary>
		public bool EnabledKeepSizeConstant
		{
			get { return checkBoxKeepSizeConstant.Enabled; }
			set { checkBoxKeepSizeConstant.Enabled = value; }
		}
	}
}
