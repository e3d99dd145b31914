using System;
using System.Windows.Forms;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The number child panel of the fabricate numbering texts: which number is written (the
	/// systematic number of the fabricate list and unit chart, the group or the single part number
	/// of pipes) and whether only the number is written.
	/// </summary>
	public class RouteInfomationTextCreateNumberPanel : FacilityChildPanel
	{
		private readonly string formatType;

		private RadioButton[] radioButtons;

		private CheckBox checkBoxNumOnly;

		/// <summary>Raised when "number only" changes.</summary>
		public event EventHandler CheckedChanged;

		/// <summary>Raised when the number kind changes.</summary>
		public event EventHandler ModeChanged;

		public RouteInfomationTextCreateNumberPanel(string formatType) : base("番号")
		{
			this.formatType = formatType;
			radioButtons = new RadioButton[]
			{
				AddRadio("加工集計・ユニット図"),
				AddRadio("グループ"),
				AddRadio("単品", true, 90),
			};
			// Only the pipe numbering has group and single part numbers.
			radioButtons[1].Visible = radioButtons[2].Visible = formatType == "FabricateNumber";
			checkBoxNumOnly = AddCheck("系統番号のみ記入する");
			radioButtons[0].Checked = true;
			foreach (RadioButton radioButton in radioButtons)
			{
				radioButton.CheckedChanged += (sender, e) =>
				{
					if (((RadioButton)sender).Checked)
					{
						ModeChanged?.Invoke(this, EventArgs.Empty);
					}
				};
			}
			checkBoxNumOnly.CheckedChanged += (sender, e) => CheckedChanged?.Invoke(this, EventArgs.Empty);
		}

		public string FormatType
		{
			get { return formatType; }
		}

		/// <summary>0: systematic number, 1: group number, 2: single part number.</summary>
		public int RadioNo
		{
			get { return System.Math.Max(0, CheckedIndex(radioButtons)); }
			set { CheckIndex(value, radioButtons); }
		}

		/// <summary>The name of the chosen number kind.</summary>
		public string RadioText
		{
			get { return radioButtons[RadioNo].Text; }
		}

		/// <summary>Only the number, without the systematic name.</summary>
		public bool NumOnly
		{
			get { return checkBoxNumOnly.Checked; }
			set { checkBoxNumOnly.Checked = value; }
		}

		/// <summary>The text is written on a spiral duct body: its joint number follows the name.</summary>
		public bool IsSpiralDuctJointNumber { get; set; }

		/// <summary>The format of the full number text: the systematic name of the chosen kind (with the joint number of a spiral duct body).</summary>
		public string StringFormat
		{
			get
			{
				string format;
				switch (formatType == "FabricateNumber" ? RadioNo : 0)
				{
				case 1:
					format = Link("Fabricate.SystematicNamePipeGroup", "グループ名");
					break;
				case 2:
					format = Link("Fabricate.SystematicNamePipeSingle", "単品名");
					break;
				default:
					format = Link("Fabricate.SystematicName", "系統名");
					break;
				}
				if (IsSpiralDuctJointNumber)
				{
					format += "-" + Link("Fabricate.SystematicJointNumber", "継手番号");
				}
				return format;
			}
		}

		/// <summary>A field of the linked entity, written as the numbering texts write theirs.</summary>
		private static string Link(string property, string name)
		{
			return "{#Link#}:{#EntityID/#}:" + property + "::" + name + "{#/Link#}";
		}

		public override void AcquireParameters()
		{
			RadioNo = Parameters.GetInt32(ParameterKey + formatType + ".RadioNo", 0);
			NumOnly = Parameters.GetBoolean(ParameterKey + formatType + ".NumOnly", false);
		}

		public override void UpdateParameters()
		{
			if (SaveParameters)
			{
				Parameters.set_Int32(ParameterKey + formatType + ".RadioNo", RadioNo);
				Parameters.set_Boolean(ParameterKey + formatType + ".NumOnly", NumOnly);
			}
		}
	}
}
