/*
 * Edits the settings for blink partition texts: the mark drawn with the letters, a diameter for
 * marks that have one, the angle, the column display and its options, the base alignment and
 * whether the position is fixed. The constructor builds the rows and wires their events, and the
 * properties read and write the controls, turning text into numbers and enum names.
 * AcquireParameters fills the controls from Parameters and UpdateParameters writes them back under
 * ParameterKey. Changing the mark reloads that mark's own stored diameter, so a circle and a
 * diamond each keep their own.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using Alignment = ValleLia.Drawing.Text.Alignment;
using CheckBox = System.Windows.Forms.CheckBox;
using ComboBox = System.Windows.Forms.ComboBox;
using ExtendedDecorationTypeForBlinkPartition = ValleLia.Entities.Facility.BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The child panel of the blink partition texts: the mark drawn with the letters (its diameter
	/// for a circle or diamond, kept for each), the angle, the column display (columns, reversed
	/// order, text direction kept), the base alignment and whether the text stays where it is put.
	/// 002's BlinkPartition reads the same keys.
	/// </summary>
	public class RouteInfomationTextCreateBlinkPartitionPanel : FacilityChildPanel
	{
		private ComboBox comboBoxDecoration;

		private TextBox textBoxDiameter;

		private TextBox textBoxAngle;

		private CheckBox checkBoxColumnDisplay;

		private TextBox textBoxColumnNumber;

		private CheckBox checkBoxReverse;

		private CheckBox checkBoxKeepTextVector;

		private ComboBox comboBoxBaseAlignment;

		private CheckBox checkBoxFixPos;

		public event EventHandler PanelChanged;

		public event EventHandler ColumnDisplayChanged;

		public event EventHandler ReverseChanged;

		public event EventHandler ColumnNumberChanged;

		public event EventHandler KeepTextVectorChanged;

		public RouteInfomationTextCreateBlinkPartitionPanel(TextCreatePanelFormat1 panelFormat) : base("点滅区分")
		{
			// The items are the enum's names, so the combo text can be turned back into an
			// ExtendedDecorationTypeForBlinkPartition value by HasDiameter and written to
			// Parameters as it is.
			comboBoxDecoration = AddCombo("記号", Enum.GetNames(typeof(ExtendedDecorationTypeForBlinkPartition)));
			textBoxDiameter = AddText("直径", "6");
			textBoxAngle = AddText("角度", "0");
			checkBoxColumnDisplay = AddCheck("列で表示する");
			textBoxColumnNumber = AddText("列数", "1");
			checkBoxReverse = AddCheck("逆順");
			checkBoxKeepTextVector = AddCheck("文字の向きを保つ");
			comboBoxBaseAlignment = AddCombo("基準位置", Enum.GetNames(typeof(Alignment)));
			checkBoxFixPos = AddCheck("位置を固定する");
			// The diameter is read from a key that contains the mark's name, so each mark has its
			// own stored value. Setting Diameter also raises TextChanged, so PanelChanged can fire
			// twice for one change of mark.
			comboBoxDecoration.SelectedIndexChanged += (sender, e) =>
			{
				textBoxDiameter.Enabled = HasDiameter;
				if (HasDiameter)
				{
					Diameter = Parameters.GetDouble(ParameterKey + ExtendedDecoration + ".Diameter", 6.0);
				}
				PanelChanged?.Invoke(this, EventArgs.Empty);
			};
			textBoxDiameter.TextChanged += (sender, e) => PanelChanged?.Invoke(this, EventArgs.Empty);
			textBoxAngle.TextChanged += (sender, e) => PanelChanged?.Invoke(this, EventArgs.Empty);
			comboBoxBaseAlignment.SelectedIndexChanged += (sender, e) => PanelChanged?.Invoke(this, EventArgs.Empty);
			checkBoxColumnDisplay.CheckedChanged += (sender, e) =>
			{
				// The column count, reversed order and text direction only count when columns are
				// shown, so these rows are enabled only while the box is checked.
				textBoxColumnNumber.Enabled = checkBoxReverse.Enabled = checkBoxKeepTextVector.Enabled = IsColumnDisplay;
				ColumnDisplayChanged?.Invoke(this, EventArgs.Empty);
			};
			// The column options raise their own events rather than PanelChanged, so listeners can
			// react to each option separately.
			textBoxColumnNumber.TextChanged += (sender, e) => ColumnNumberChanged?.Invoke(this, EventArgs.Empty);
			checkBoxReverse.CheckedChanged += (sender, e) => ReverseChanged?.Invoke(this, EventArgs.Empty);
			checkBoxKeepTextVector.CheckedChanged += (sender, e) => KeepTextVectorChanged?.Invoke(this, EventArgs.Empty);
			// The column box starts unchecked and its CheckedChanged has not run yet, so the
			// dependent rows are disabled here by hand. Loading IsColumnDisplay = true later
			// raises CheckedChanged and enables them.
			textBoxColumnNumber.Enabled = checkBoxReverse.Enabled = checkBoxKeepTextVector.Enabled = false;
		}

		/// <summary>Only a circle or a diamond has a diameter.</summary>
		private bool HasDiameter
		{
			get
			{
				ExtendedDecorationTypeForBlinkPartition type = ValleLia.Math.StringConvert.ToEnum<ExtendedDecorationTypeForBlinkPartition>(ExtendedDecoration);
				return type == ExtendedDecorationTypeForBlinkPartition.Circle || type == ExtendedDecorationTypeForBlinkPartition.Diamond;
			}
		}

		/// <summary>The name of the chosen mark (BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition).</summary>
		public string ExtendedDecoration
		{
			get { return comboBoxDecoration.Text; }
			set { comboBoxDecoration.SelectedItem = value; }
		}

		public double Diameter
		{
			get { return ToDouble(textBoxDiameter, 6); }
			set { textBoxDiameter.Text = value.ToString(); }
		}

		public double Angle
		{
			get { return ToDouble(textBoxAngle, 0); }
			set { textBoxAngle.Text = value.ToString(); }
		}

		public bool IsColumnDisplay
		{
			get { return checkBoxColumnDisplay.Checked; }
			set { checkBoxColumnDisplay.Checked = value; }
		}

		public int ColumnNumber
		{
			get { return System.Math.Max(1, (int)ToDouble(textBoxColumnNumber, 1)); }
			set { textBoxColumnNumber.Text = value.ToString(); }
		}

		public bool IsReverse
		{
			get { return checkBoxReverse.Checked; }
			set { checkBoxReverse.Checked = value; }
		}

		public bool IsKeepTextVector
		{
			get { return checkBoxKeepTextVector.Checked; }
			set { checkBoxKeepTextVector.Checked = value; }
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

		public override void AcquireParameters()
		{
			// Selecting the mark raises the combo's SelectedIndexChanged, and that handler loads
			// the diameter. This is why no diameter key is read here. CrossLine is the default
			// when nothing is stored.
			ExtendedDecoration = Parameters.GetEnum(ParameterKey + "ExtendedDecoration", ExtendedDecorationTypeForBlinkPartition.CrossLine).ToString();
			Angle = Parameters.GetDouble(ParameterKey + "Angle", 0);
			IsColumnDisplay = Parameters.GetBoolean(ParameterKey + "IsColumnDisplay", false);
			ColumnNumber = Parameters.GetInt32(ParameterKey + "ColumnNumber", 1);
			IsReverse = Parameters.GetBoolean(ParameterKey + "IsReverse", false);
			IsKeepTextVector = Parameters.GetBoolean(ParameterKey + "IsKeepTextVector", false);
			BaseAlignment = Parameters.GetEnum(ParameterKey + "BaseAlignment", default(Alignment));
			FixPos = Parameters.GetBoolean(ParameterKey + "FixPos", false);
		}

		public override void UpdateParameters()
		{
			// Nothing is written while SaveParameters is false. The controls keep their values.
			if (!SaveParameters)
			{
				return;
			}
			Parameters.set_String(ParameterKey + "ExtendedDecoration", ExtendedDecoration);
			// Only a circle or diamond writes a diameter, and it goes under that mark's own key.
			// The diameters stored for other marks are left alone.
			if (HasDiameter)
			{
				Parameters.set_Double(ParameterKey + ExtendedDecoration + ".Diameter", Diameter);
			}
			Parameters.set_Double(ParameterKey + "Angle", Angle);
			Parameters.set_Boolean(ParameterKey + "IsColumnDisplay", IsColumnDisplay);
			Parameters.set_Int32(ParameterKey + "ColumnNumber", ColumnNumber);
			Parameters.set_Boolean(ParameterKey + "IsReverse", IsReverse);
			Parameters.set_Boolean(ParameterKey + "IsKeepTextVector", IsKeepTextVector);
			// The alignment is stored as its name, and AcquireParameters reads it back with
			// GetEnum.
			Parameters.set_String(ParameterKey + "BaseAlignment", BaseAlignment.ToString());
			Parameters.set_Boolean(ParameterKey + "FixPos", FixPos);
		}
	}
}
