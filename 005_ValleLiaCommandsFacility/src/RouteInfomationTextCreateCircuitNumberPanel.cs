using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;
using Alignment = ValleLia.Drawing.Text.Alignment;
using CheckBox = System.Windows.Forms.CheckBox;
using ComboBox = System.Windows.Forms.ComboBox;
using ExtendedDecorationType = ValleLia.Entities.Facility.RouteInfomationText.ExtendedDecorationType;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The child panel of the circuit number texts: the frame drawn around the number (chosen from
	/// the circuit type, or by hand), its size and spacing, the text angle, the base alignment and
	/// whether the text stays where it is put. The sizes are kept for each frame shape, under the
	/// keys RouteInfomationTextCreate reads for several circuit types.
	/// </summary>
	public class RouteInfomationTextCreateCircuitNumberPanel : FacilityChildPanel
	{
		private CheckBox checkBoxManual;

		private ComboBox comboBoxDecoration;

		private TextBox textBoxH;

		private TextBox textBoxW;

		private TextBox textBoxSpace;

		private TextBox textBoxAngle;

		private ComboBox comboBoxBaseAlignment;

		private CheckBox checkBoxFixPos;

		private List<ElectricCircuitType> selectedCircuitTypeList = new List<ElectricCircuitType>();

		public event EventHandler PanelChanged;

		public RouteInfomationTextCreateCircuitNumberPanel(TextCreatePanelFormat1 panelFormat, RouteInfomationTextCreate command) : base("回路番号")
		{
			checkBoxManual = AddCheck("囲みを指定する");
			comboBoxDecoration = AddCombo("囲み", Enum.GetNames(typeof(ExtendedDecorationType)));
			textBoxH = AddText("高さ", "6");
			textBoxW = AddText("幅", "6");
			textBoxSpace = AddText("間隔", "0.5");
			textBoxAngle = AddText("角度", "0");
			comboBoxBaseAlignment = AddCombo("基準位置", Enum.GetNames(typeof(Alignment)));
			checkBoxFixPos = AddCheck("位置を固定する");
			comboBoxDecoration.Enabled = false;
			checkBoxManual.CheckedChanged += (sender, e) =>
			{
				comboBoxDecoration.Enabled = IsManualExtendedDecoration;
				Changed(sender, e);
			};
			// Another frame shape shows the sizes kept for it.
			comboBoxDecoration.SelectedIndexChanged += (sender, e) =>
			{
				ReadSizes();
				Changed(sender, e);
			};
			textBoxH.TextChanged += Changed;
			textBoxW.TextChanged += Changed;
			textBoxSpace.TextChanged += Changed;
			textBoxAngle.TextChanged += Changed;
			comboBoxBaseAlignment.SelectedIndexChanged += Changed;
		}

		private void Changed(object sender, EventArgs e)
		{
			PanelChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>The frame is the chosen one, not the one of the circuit type.</summary>
		public bool IsManualExtendedDecoration
		{
			get { return checkBoxManual.Checked; }
			set { checkBoxManual.Checked = value; }
		}

		/// <summary>The name of the chosen frame (RouteInfomationText.ExtendedDecorationType).</summary>
		public string ExtendedDecoration
		{
			get { return comboBoxDecoration.Text; }
			set { comboBoxDecoration.SelectedItem = value; }
		}

		/// <summary>The circuit types of the picked wires; with one type its frame is shown.</summary>
		public List<ElectricCircuitType> SelectedCircuitTypeList
		{
			get { return selectedCircuitTypeList; }
			set { selectedCircuitTypeList = value ?? new List<ElectricCircuitType>(); }
		}

		public double H
		{
			get { return ToDouble(textBoxH, 6); }
			set { textBoxH.Text = value.ToString(); }
		}

		public double W
		{
			get { return ToDouble(textBoxW, 6); }
			set { textBoxW.Text = value.ToString(); }
		}

		public double Space
		{
			get { return ToDouble(textBoxSpace, 0.5); }
			set { textBoxSpace.Text = value.ToString(); }
		}

		public double Angle
		{
			get { return ToDouble(textBoxAngle, 0); }
			set { textBoxAngle.Text = value.ToString(); }
		}

		public Alignment BaseAlignment
		{
			get { return ValleLia.Math.StringConvert.ToEnum<Alignment>(comboBoxBaseAlignment.Text); }
			set { comboBoxBaseAlignment.SelectedItem = value.ToString(); }
		}

		public bool FixPos
		{
			get { return checkBoxFixPos.Checked; }
			set { checkBoxFixPos.Checked = value; }
		}

		/// <summary>The kept sizes of the chosen frame (ellipses and diamonds are 9 wide by default).</summary>
		private void ReadSizes()
		{
			string shape = ExtendedDecoration;
			string key = ParameterKey + shape + ".";
			H = Parameters.GetDouble(key + "H", 6);
			W = Parameters.GetDouble(key + "W", shape.StartsWith("Ellipse") || shape.StartsWith("Diamond") ? 9 : 6);
			Space = Parameters.GetDouble(key + "Space", 0.5);
		}

		public override void AcquireParameters()
		{
			IsManualExtendedDecoration = Parameters.GetBoolean(ParameterKey + "IsManualExtendedDecoration", false);
			ExtendedDecoration = Parameters.GetString(ParameterKey + "ExtendedDecoration", ExtendedDecorationType.None.ToString());
			ReadSizes();
			Angle = Parameters.GetDouble(ParameterKey + "Angle", 0);
			BaseAlignment = Parameters.GetEnum(ParameterKey + "BaseAlignment", default(Alignment));
			FixPos = Parameters.GetBoolean(ParameterKey + "FixPos", false);
		}

		public override void UpdateParameters()
		{
			if (!SaveParameters)
			{
				return;
			}
			Parameters.set_Boolean(ParameterKey + "IsManualExtendedDecoration", IsManualExtendedDecoration);
			Parameters.set_String(ParameterKey + "ExtendedDecoration", ExtendedDecoration);
			string key = ParameterKey + ExtendedDecoration + ".";
			Parameters.set_Double(key + "H", H);
			Parameters.set_Double(key + "W", W);
			Parameters.set_Double(key + "Space", Space);
			Parameters.set_Double(ParameterKey + "Angle", Angle);
			Parameters.set_String(ParameterKey + "BaseAlignment", BaseAlignment.ToString());
			Parameters.set_Boolean(ParameterKey + "FixPos", FixPos);
		}
	}
}
