using System;
using System.Windows.Forms;
using static ValleLia.Application;
using RadioButton = System.Windows.Forms.RadioButton;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The main child panel of SetFakedLength: set or clear the faked (drawn) length of the picked
	/// bends, and the length to set. SetFakedLengthContextPanel mirrors it.
	/// </summary>
	public class SetFakedLengthPanel : FacilityChildPanel
	{
		private RadioButton radioButtonSet;

		private RadioButton radioButtonDel;

		private TextBox textBoxLength;

		private bool enabledLength;

		/// <summary>Raised when set/clear changes.</summary>
		public event EventHandler FakedLengthChanged;

		/// <param name="objectStart">true when the bends were picked before the command started, so a length can be typed at once.</param>
		public SetFakedLengthPanel(bool objectStart) : base("見せかけ長さ")
		{
			radioButtonSet = AddRadio("設定");
			radioButtonDel = AddRadio("削除", true, 80);
			textBoxLength = AddText("長さ");
			radioButtonSet.Checked = Parameters.GetBoolean(ParameterKey + "SettingMode", true);
			radioButtonDel.Checked = !radioButtonSet.Checked;
			EnabledLength = objectStart;
			radioButtonSet.CheckedChanged += (sender, e) =>
			{
				textBoxLength.Enabled = EnabledLength;
				Parameters.set_Boolean(ParameterKey + "SettingMode", SettingMode);
				FakedLengthChanged?.Invoke(this, EventArgs.Empty);
			};
		}

		/// <summary>true: set the length; false: clear it.</summary>
		public bool SettingMode
		{
			get { return radioButtonSet.Checked; }
			set
			{
				radioButtonSet.Checked = value;
				radioButtonDel.Checked = !value;
			}
		}

		/// <summary>The length box can be typed in only in set mode and when the command allows it.</summary>
		public bool EnabledLength
		{
			get { return enabledLength && SettingMode; }
			set
			{
				enabledLength = value;
				textBoxLength.Enabled = EnabledLength;
			}
		}

		public string FakedLengthString
		{
			get { return textBoxLength.Text; }
			set { textBoxLength.Text = value ?? ""; }
		}

		/// <summary>The typed length, or -1 when the text is no number.</summary>
		public double FakedLength
		{
			get { return ToDouble(textBoxLength, -1); }
		}
	}
}
