using System;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Tools;
using static ValleLia.Application;
using static ValleLia.Entities.Facility.RouteInfomationText;
using static ValleLia.Primitives.Text;
using CheckBox = System.Windows.Forms.CheckBox;
using ComboBox = System.Windows.Forms.ComboBox;
using RadioButton = System.Windows.Forms.RadioButton;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The style child panel of the route information text commands: where the text goes (lead
	/// line, fixed lead line, centre, on the route, free point), its angle and direction, and the
	/// lead line values (arrow, line kind, leads of each route kind, decoration) that
	/// RouteInfomationTextCreateStylePanelDropDown edits. Every value is kept per format type.
	/// </summary>
	public class RouteInfomationTextCreateStylePanel : FacilityChildPanel
	{
		/// <summary>Where the text is placed.</summary>
		public enum RadioTypeFlags
		{
			/// <summary>引出線</summary>
			Leadline1,
			/// <summary>引出線（位置固定）</summary>
			Leadline2,
			/// <summary>中心</summary>
			Center,
			/// <summary>経路上</summary>
			Route,
			/// <summary>任意点</summary>
			Free,
			/// <summary>既定（書式の配置に従う）</summary>
			Default,
		}

		private readonly string formatType;

		private readonly string key;

		private RadioButton[] radioButtons;

		private TextBox textBoxAngle;

		private ComboBox comboBoxTextMode;

		private CheckBox checkBoxNoPrint;

		private bool radioTypeFixed;

		private bool enabledDecoration = true;

		public event EventHandler RadioButtonChanged;

		public event EventHandler AngleChanged;

		public event EventHandler TextModeChanged;

		public event EventHandler NoPrintCheckedChanged;

		/// <param name="formatType">The kind of route information ("Pipe", "Duct", ...); the values are kept apart for each.</param>
		/// <param name="settings">The drawing's settings.</param>
		public RouteInfomationTextCreateStylePanel(string formatType, SettingsProvider settings) : base("配置")
		{
			this.formatType = formatType;
			key = ParameterKey + formatType + ".";
			radioButtons = new RadioButton[]
			{
				AddRadio("引出線"),
				AddRadio("引出線(固定)", true, 90),
				AddRadio("中心"),
				AddRadio("経路上", true, 90),
				AddRadio("任意点"),
			};
			textBoxAngle = AddText("角度", "0");
			comboBoxTextMode = AddCombo("文字の向き");
			if (TextBaseAngleModeValueList != null)
			{
				comboBoxTextMode.Items.AddRange(TextBaseAngleModeValueList.GetNameArray());
			}
			checkBoxNoPrint = AddCheck("仮表示（印刷しない）");
			foreach (RadioButton radioButton in radioButtons)
			{
				radioButton.CheckedChanged += (sender, e) =>
				{
					if (((RadioButton)sender).Checked)
					{
						RadioButtonChanged?.Invoke(this, EventArgs.Empty);
					}
				};
			}
			textBoxAngle.TextChanged += (sender, e) => AngleChanged?.Invoke(this, EventArgs.Empty);
			comboBoxTextMode.SelectedIndexChanged += (sender, e) => TextModeChanged?.Invoke(this, EventArgs.Empty);
			checkBoxNoPrint.CheckedChanged += (sender, e) => NoPrintCheckedChanged?.Invoke(this, EventArgs.Empty);
		}

		public RadioTypeFlags RadioType
		{
			get
			{
				int index = CheckedIndex(radioButtons);
				return index < 0 ? RadioTypeFlags.Default : (RadioTypeFlags)index;
			}
			set { CheckIndex((int)value, radioButtons); }
		}

		/// <summary>The command fixed the placement from its argument: the buttons are locked.</summary>
		public bool RadioTypeFixed
		{
			get { return radioTypeFixed; }
			set
			{
				radioTypeFixed = value;
				foreach (RadioButton radioButton in radioButtons)
				{
					radioButton.Enabled = !value;
				}
			}
		}

		/// <summary>The text angle in degrees for the free point placement.</summary>
		public double Angle
		{
			get { return ToDouble(textBoxAngle, 0); }
			set { textBoxAngle.Text = value.ToString(); }
		}

		/// <summary>The names and values of the text direction choices.</summary>
		public ValueList TextBaseAngleModeValueList
		{
			get { return ValleLia.Application.ValueLists["TextBaseAngleMode"]; }
		}

		public BaseAngleModeType BaseAngleMode
		{
			get
			{
				ValueList list = TextBaseAngleModeValueList;
				string value = list == null ? null : list.get_ValueOfName(comboBoxTextMode.Text);
				return string.IsNullOrEmpty(value) ? BaseAngleModeType.Parallel : ValleLia.Math.StringConvert.ToEnum<BaseAngleModeType>(value);
			}
			set
			{
				ValueList list = TextBaseAngleModeValueList;
				int index = list == null ? -1 : list.get_IndexOfValue(value.ToString());
				if (index < comboBoxTextMode.Items.Count)
				{
					comboBoxTextMode.SelectedIndex = index;
				}
			}
		}

		/// <summary>The text is drawn but not printed.</summary>
		public bool NoPrint
		{
			get { return checkBoxNoPrint.Checked; }
			set { checkBoxNoPrint.Checked = value; }
		}

		public EdgeMark.Type ArrowType { get; set; }

		public double ArrowLength { get; set; }

		public double ArrowWidth { get; set; }

		public double ArrowDiameter { get; set; }

		public DuctLeadType PipeLead { get; set; }

		public DuctLeadType DuctLead { get; set; }

		public DuctLeadType SpiralLead { get; set; }

		public DuctLeadType CablerackLead { get; set; }

		public DuctLeadType TubeLead { get; set; }

		public DecorationType DecorationOfFree { get; set; }

		public DecorationType DecorationOfLeadLine { get; set; }

		public double DecorationSize { get; set; }

		/// <summary>A decoration can be chosen (not with a refrigerant size written in a circle).</summary>
		public bool EnabledDecoration
		{
			get { return enabledDecoration; }
			set { enabledDecoration = value; }
		}

		/// <summary>One text for several picked routes.</summary>
		public bool MultiSelect { get; set; }

		/// <summary>The lead line is a polyline (several points) rather than one line.</summary>
		public bool Polyline { get; set; }

		/// <summary>The text stays where it is put when the route moves.</summary>
		public bool FixPos { get; set; }

		/// <summary>The kept "fixed position" choice of the one-line or the polyline lead line.</summary>
		public bool GetFixPos(bool polyline)
		{
			return Parameters.GetBoolean(key + (polyline ? "Polyline" : "Line") + ".FixPos", false);
		}

		/// <summary>Numbering texts are always one a route.</summary>
		public bool IsMultiSelect()
		{
			return MultiSelect && !RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(formatType);
		}

		public override void AcquireParameters()
		{
			RadioType = Parameters.GetEnum(key + "RadioType", RadioTypeFlags.Leadline1);
			Angle = Parameters.GetDouble(key + "Angle", 0);
			BaseAngleMode = Parameters.GetEnum(key + "BaseAngleMode", BaseAngleModeType.Parallel);
			NoPrint = Parameters.GetBoolean(key + "NoPrint", false);
			ArrowType = Parameters.GetEnum(key + "ArrowType", EdgeMark.Type.None);
			ArrowLength = Parameters.GetDouble(key + "ArrowLength", 3);
			ArrowWidth = Parameters.GetDouble(key + "ArrowWidth", 1);
			ArrowDiameter = Parameters.GetDouble(key + "ArrowDiameter", 1);
			PipeLead = Parameters.GetEnum(key + "PipeLead", default(DuctLeadType));
			DuctLead = Parameters.GetEnum(key + "DuctLead", default(DuctLeadType));
			SpiralLead = Parameters.GetEnum(key + "SpiralLead", default(DuctLeadType));
			CablerackLead = Parameters.GetEnum(key + "CablerackLead", default(DuctLeadType));
			TubeLead = Parameters.GetEnum(key + "TubeLead", default(DuctLeadType));
			DecorationOfFree = Parameters.GetEnum(key + "DecorationOfFree", default(DecorationType));
			DecorationOfLeadLine = Parameters.GetEnum(key + "DecorationOfLeadLine", default(DecorationType));
			DecorationSize = Parameters.GetDouble(key + "DecorationSize", 0);
			MultiSelect = Parameters.GetBoolean(key + "MultiSelect", false);
			Polyline = Parameters.GetBoolean(key + "Polyline", false);
			FixPos = GetFixPos(Polyline);
		}

		public override void UpdateParameters()
		{
			if (!SaveParameters)
			{
				return;
			}
			if (!RadioTypeFixed)
			{
				Parameters.set_String(key + "RadioType", RadioType.ToString());
			}
			Parameters.set_Double(key + "Angle", Angle);
			Parameters.set_String(key + "BaseAngleMode", BaseAngleMode.ToString());
			Parameters.set_Boolean(key + "NoPrint", NoPrint);
			Parameters.set_String(key + "ArrowType", ArrowType.ToString());
			Parameters.set_Double(key + "ArrowLength", ArrowLength);
			Parameters.set_Double(key + "ArrowWidth", ArrowWidth);
			Parameters.set_Double(key + "ArrowDiameter", ArrowDiameter);
			Parameters.set_String(key + "PipeLead", PipeLead.ToString());
			Parameters.set_String(key + "DuctLead", DuctLead.ToString());
			Parameters.set_String(key + "SpiralLead", SpiralLead.ToString());
			Parameters.set_String(key + "CablerackLead", CablerackLead.ToString());
			Parameters.set_String(key + "TubeLead", TubeLead.ToString());
			Parameters.set_String(key + "DecorationOfFree", DecorationOfFree.ToString());
			Parameters.set_String(key + "DecorationOfLeadLine", DecorationOfLeadLine.ToString());
			Parameters.set_Double(key + "DecorationSize", DecorationSize);
			Parameters.set_Boolean(key + "MultiSelect", MultiSelect);
			Parameters.set_Boolean(key + "Polyline", Polyline);
			Parameters.set_Boolean(key + (Polyline ? "Polyline" : "Line") + ".FixPos", FixPos);
		}
	}
}
