/*
 * Two settings panels for the packing update command. The first chooses how the packing is
 * decided, the width to enter and the reverse flag; the second chooses how targets are picked.
 * Each constructor adds its controls, loads stored values with AcquireParameters and only then
 * attaches its handlers, so loading never writes back or raises PanelChanged. After that, a user
 * change is written to the application parameters (unless SaveParameters is off) before
 * PanelChanged is raised.
 */
using System;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// パッキン更新のパッキン設定パネルです：パッキンの決め方（用途の設定／幅の入力／なし）、入力する幅、反転。
	/// PackingMode は PackingUpdateContextPanel と同じ 0 用途、1 入力、2 なしです。
	/// </summary>
	public class PackingUpdatePanel : FacilityChildPanel
	{
		/// <summary>
		/// The three radio buttons are passed to CheckedIndex and CheckIndex in this order, which
		/// fixes their indices at 0, 1 and 2.
		/// </summary>
		private readonly RadioButton purposeRadioButton;
		private readonly RadioButton inputRadioButton;
		private readonly RadioButton noneRadioButton;
		private readonly TextBox lengthTextBox;
		private readonly CheckBox reverseCheckBox;

		/// <summary>設定が変わったとき</summary>
		public event EventHandler PanelChanged;

		public PackingUpdatePanel()
			: base("パッキン")
		{
			purposeRadioButton = AddRadio("用途の設定に従う");
			inputRadioButton = AddRadio("幅を入力する");
			noneRadioButton = AddRadio("パッキンなし");
			lengthTextBox = AddText("幅", "3");
			reverseCheckBox = AddCheck("反転");
			// Handlers are not attached yet, so setting the stored mode, width and reverse here
			// saves nothing and raises no event.
			AcquireParameters();
			purposeRadioButton.CheckedChanged += ModeChanged;
			inputRadioButton.CheckedChanged += ModeChanged;
			noneRadioButton.CheckedChanged += ModeChanged;
			lengthTextBox.TextChanged += ValueChanged;
			reverseCheckBox.CheckedChanged += ValueChanged;
		}

		/// <summary>0 用途の設定に従う、1 幅を入力する、2 パッキンなし</summary>
		public int PackingMode
		{
			// A negative index is clamped to 0, so a group with nothing checked reads as mode 0.
			get { return System.Math.Max(0, CheckedIndex(purposeRadioButton, inputRadioButton, noneRadioButton)); }
			// Any value other than 1 or 2, such as -1 or 7 from stored parameters, falls back to
			// 0.
			set { CheckIndex((value == 1 || value == 2) ? value : 0, purposeRadioButton, inputRadioButton, noneRadioButton); }
		}

		public bool PackingPurpose { get { return PackingMode == 0; } }

		public bool PackingInput { get { return PackingMode == 1; } }

		public bool PackingNone { get { return PackingMode == 2; } }

		/// <summary>入力するパッキンの幅</summary>
		public double Length
		{
			get { return ToDouble(lengthTextBox, 0.0); }
			set { lengthTextBox.Text = value.ToString(); }
		}

		public bool Reverse
		{
			get { return reverseCheckBox.Checked; }
			set { reverseCheckBox.Checked = value; }
		}

		public bool ReverseEnabled
		{
			get { return reverseCheckBox.Enabled; }
			set { reverseCheckBox.Enabled = value; }
		}

		public override void AcquireParameters()
		{
			PackingMode = ValleLia.Application.Parameters.GetInt32(ParameterKey + "PackingMode", 0);
			Length = ValleLia.Application.Parameters.GetDouble(ParameterKey + "Length", 3.0);
			Reverse = ValleLia.Application.Parameters.GetBoolean(ParameterKey + "Reverse", false);
			// The width box is editable only in mode 1; modes 0 and 2 grey it out.
			lengthTextBox.Enabled = PackingInput;
		}

		public override void UpdateParameters()
		{
			// With SaveParameters off, changes stay in the controls and nothing is stored.
			if (!SaveParameters) return;
			ValleLia.Application.Parameters.set_Int32(ParameterKey + "PackingMode", PackingMode);
			ValleLia.Application.Parameters.set_Double(ParameterKey + "Length", Length);
			ValleLia.Application.Parameters.set_Boolean(ParameterKey + "Reverse", Reverse);
		}

		private void ModeChanged(object sender, EventArgs e)
		{
			// ラジオボタンは外れる側と入る側で2回来るので、入る側だけ扱います
			var radioButton = sender as RadioButton;
			if (radioButton != null && !radioButton.Checked) return;
			// Keeps the width box's enabled state in step with the newly checked mode before
			// saving and notifying.
			lengthTextBox.Enabled = PackingInput;
			ValueChanged(sender, e);
		}

		private void ValueChanged(object sender, EventArgs e)
		{
			// Saving comes before raising PanelChanged, so the stored parameters already hold the
			// new values when handlers run.
			UpdateParameters();
			// Copying the delegate to a local means a handler removed between the null check and
			// the call cannot cause a null call.
			EventHandler handler = PanelChanged;
			if (handler != null) handler(this, e);
		}
	}

	/// <summary>
	/// パッキン更新の対象の選び方のパネルです。RadioMode は PackingUpdateContextPanel と同じ 0 単品、1 範囲、2 一連。
	/// </summary>
	public class PackingUpdatePanel2 : FacilityChildPanel
	{
		private readonly RadioButton singleRadioButton;
		private readonly RadioButton areaRadioButton;
		private readonly RadioButton allRadioButton;

		/// <summary>選び方が変わったとき</summary>
		public event EventHandler PanelChanged;

		public PackingUpdatePanel2()
			: base("作図方法")
		{
			singleRadioButton = AddRadio("単品");
			areaRadioButton = AddRadio("範囲");
			allRadioButton = AddRadio("一連");
			// Loads the stored mode before the handlers exist, so startup does not save or raise
			// PanelChanged.
			AcquireParameters();
			singleRadioButton.CheckedChanged += ModeChanged;
			areaRadioButton.CheckedChanged += ModeChanged;
			allRadioButton.CheckedChanged += ModeChanged;
		}

		/// <summary>0 単品、1 範囲、2 一連</summary>
		public int RadioMode
		{
			get { return System.Math.Max(0, CheckedIndex(singleRadioButton, areaRadioButton, allRadioButton)); }
			set { CheckIndex((value == 1 || value == 2) ? value : 0, singleRadioButton, areaRadioButton, allRadioButton); }
		}

		public bool Single { get { return RadioMode == 0; } }

		public bool Area { get { return RadioMode == 1; } }

		public bool All { get { return RadioMode == 2; } }

		public override void AcquireParameters()
		{
			RadioMode = ValleLia.Application.Parameters.GetInt32(ParameterKey + "RadioMode", 0);
		}

		public override void UpdateParameters()
		{
			if (!SaveParameters) return;
			ValleLia.Application.Parameters.set_Int32(ParameterKey + "RadioMode", RadioMode);
		}

		private void ModeChanged(object sender, EventArgs e)
		{
			var radioButton = sender as RadioButton;
			// Only the button being checked is handled, so one switch saves and notifies once
			// instead of twice.
			if (radioButton != null && !radioButton.Checked) return;
			UpdateParameters();
			EventHandler handler = PanelChanged;
			if (handler != null) handler(this, e);
		}
	}
}
