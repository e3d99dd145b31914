using System;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using ComboBox = System.Windows.Forms.ComboBox;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The mark child panel of the stand pipe mark commands: the length of the mark's line, its
	/// arrow (shape, size, angle); for the automatic marks also the pitch between marks, the
	/// distance of the inserted symbol, which side the marks stand on and whether the line takes
	/// the colour of the pipe. The values are kept apart for the automatic and the manual command.
	/// </summary>
	public class StandPipeMarkCreatePanel : FacilityChildPanel
	{
		public enum MarkCreateMode
		{
			Auto,
			Manual,
		}

		private readonly string key;

		private TextBox textBoxLength;

		private ComboBox comboBoxArrowShape;

		private TextBox textBoxArrowSize;

		private TextBox textBoxAngle;

		private TextBox textBoxPitch;

		private TextBox textBoxSymbolDistance;

		private CheckBox checkBoxMarkPositionLeft;

		private CheckBox checkBoxInsertSymbol;

		private CheckBox checkBoxFitSpearColor;

		public StandPipeMarkCreatePanel(MarkCreateMode mode, SettingsProvider settings) : base("立管記号")
		{
			key = ParameterKey + mode + ".";
			textBoxLength = AddText("長さ", Parameters.GetDouble(key + "Length", 10).ToString());
			comboBoxArrowShape = AddCombo("矢印", "開", "閉", "なし");
			comboBoxArrowShape.SelectedIndex = Parameters.GetInt32(key + "ArrowShapeFlag", 0);
			textBoxArrowSize = AddText("矢印の大きさ", Parameters.GetDouble(key + "ArrowSize", 2).ToString());
			textBoxAngle = AddText("矢印の角度", Parameters.GetDouble(key + "Angle", 30).ToString());
			if (mode == MarkCreateMode.Auto)
			{
				textBoxPitch = AddText("間隔", Parameters.GetDouble(key + "Pitch", 5).ToString());
				textBoxSymbolDistance = AddText("記号の距離", Parameters.GetDouble(key + "SymbolDistance", 2).ToString());
				checkBoxMarkPositionLeft = AddCheck("記号を左に置く");
				checkBoxInsertSymbol = AddCheck("記号を挿入する");
				checkBoxFitSpearColor = AddCheck("配管の色に合わせる");
				checkBoxMarkPositionLeft.Checked = Parameters.GetBoolean(key + "IsMarkPositionLeft", false);
				checkBoxInsertSymbol.Checked = Parameters.GetBoolean(key + "DoInsertSymbol", false);
				checkBoxFitSpearColor.Checked = Parameters.GetBoolean(key + "FitSpearColor", false);
			}
		}

		public double Length
		{
			get { return ToDouble(textBoxLength, 0); }
		}

		/// <summary>0: open arrow, 1: closed arrow, 2: none.</summary>
		public int ArrowShapeFlag
		{
			get { return comboBoxArrowShape.SelectedIndex; }
		}

		public double ArrowSize
		{
			get { return ToDouble(textBoxArrowSize, 0); }
		}

		public double Angle
		{
			get { return ToDouble(textBoxAngle, 0); }
		}

		/// <summary>The pitch between automatic marks (0 for the manual marks).</summary>
		public double Pitch
		{
			get { return textBoxPitch == null ? 0 : ToDouble(textBoxPitch, 0); }
		}

		public double SymbolDistance
		{
			get { return textBoxSymbolDistance == null ? 0 : ToDouble(textBoxSymbolDistance, 0); }
		}

		public bool IsMarkPositionLeft
		{
			get { return checkBoxMarkPositionLeft != null && checkBoxMarkPositionLeft.Checked; }
		}

		public bool DoInsertSymbol
		{
			get { return checkBoxInsertSymbol != null && checkBoxInsertSymbol.Checked; }
		}

		public bool FitSpearColor
		{
			get { return checkBoxFitSpearColor != null && checkBoxFitSpearColor.Checked; }
		}

		public override void UpdateParameters()
		{
			if (!SaveParameters)
			{
				return;
			}
			Parameters.set_Double(key + "Length", Length);
			Parameters.set_Int32(key + "ArrowShapeFlag", ArrowShapeFlag);
			Parameters.set_Double(key + "ArrowSize", ArrowSize);
			Parameters.set_Double(key + "Angle", Angle);
			if (textBoxPitch != null)
			{
				Parameters.set_Double(key + "Pitch", Pitch);
				Parameters.set_Double(key + "SymbolDistance", SymbolDistance);
				Parameters.set_Boolean(key + "IsMarkPositionLeft", IsMarkPositionLeft);
				Parameters.set_Boolean(key + "DoInsertSymbol", DoInsertSymbol);
				Parameters.set_Boolean(key + "FitSpearColor", FitSpearColor);
			}
		}
	}
}
