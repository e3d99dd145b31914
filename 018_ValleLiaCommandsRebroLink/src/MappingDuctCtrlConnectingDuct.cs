/*
 * Edits the parameters of a duct that joins another duct: the first and second section sizes, the
 * lengths L and L2, a horizontal alignment picked by three radio buttons, the Y and Z offsets, and
 * insulation. OnInitializeCtrl loads the defaults and the button images. GetSpotPartsParameters
 * and SetSpotPartsParameters move the values to and from a SettingsProvider under "Parametric."
 * keys. AcquireParameters and UpdateParameters persist the same state in Parameters under a
 * caller-supplied prefix, using different key names. The CheckedChanged handlers, replayed through
 * UpdateEnabled, keep each field's Enabled state in line with its checkbox or radio button.
 * IsValid reports the names of the fields that fail their range checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Tools;
using System.Windows.Forms.VisualStyles;
using ValleLia.Math;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.RebroLink
{
	public class MappingDuctCtrlConnectingDuct : MappingPartsControl, IMoveFocusByEnterKey
	{
		#region コンストラクタ/デストラクタ
		public MappingDuctCtrlConnectingDuct()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer で作成、編集されるメンバ変数
		private GroupBox groupBox4;
		private RadioButton rRadioButton;
		private ComboBoxWithHeadline insulationTypeComboBox;
		private ComboBoxWithHeadline lengthComboBox;
		private RadioButton lRadioButton;
		private CheckBox insulationCheckBox;
		private Label label1;
		private ComboBoxWithUnit insulationThicknessComboBox;
		private RadioButton cRadioButton;
		private ComboBoxWithHeadline offsetYComboBox;
		private ComboBoxWithHeadline offsetZComboBox;
		private GroupBox groupBox2;
		private ComboBoxWithHeadline w2ComboBox;
		private ComboBoxWithHeadline h2ComboBox;
		private ComboBoxWithHeadline length2ComboBox;
		private GroupBox groupBox3;
		private ComboBoxWithHeadline w1ComboBox;
		private ComboBoxWithHeadline h1ComboBox;
		private CheckBox ductSizeCheckBox;
		private CheckBox sizeCheckBox;
		private System.ComponentModel.IContainer components;
		#endregion

		#region コード
		/// <summary>
		/// Makes R the initially checked alignment and wires all three radio buttons to one shared
		/// handler. The checkboxes get their own handlers, so Enabled states follow user clicks.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MappingDuctCtrlConnectingDuct));
			groupBox4 = new GroupBox();
			rRadioButton = new RadioButton();
			insulationTypeComboBox = new ComboBoxWithHeadline();
			lengthComboBox = new ComboBoxWithHeadline();
			lRadioButton = new RadioButton();
			insulationCheckBox = new CheckBox();
			label1 = new Label();
			insulationThicknessComboBox = new ComboBoxWithUnit();
			cRadioButton = new RadioButton();
			offsetYComboBox = new ComboBoxWithHeadline();
			offsetZComboBox = new ComboBoxWithHeadline();
			groupBox2 = new GroupBox();
			sizeCheckBox = new CheckBox();
			w2ComboBox = new ComboBoxWithHeadline();
			h2ComboBox = new ComboBoxWithHeadline();
			length2ComboBox = new ComboBoxWithHeadline();
			groupBox3 = new GroupBox();
			ductSizeCheckBox = new CheckBox();
			w1ComboBox = new ComboBoxWithHeadline();
			h1ComboBox = new ComboBoxWithHeadline();
			groupBox4.SuspendLayout();
			groupBox2.SuspendLayout();
			groupBox3.SuspendLayout();
			SuspendLayout();
			// 
			// groupBox4
			// 
			resources.ApplyResources(groupBox4, "groupBox4");
			groupBox4.Controls.Add(rRadioButton);
			groupBox4.Controls.Add(insulationTypeComboBox);
			groupBox4.Controls.Add(lengthComboBox);
			groupBox4.Controls.Add(lRadioButton);
			groupBox4.Controls.Add(insulationCheckBox);
			groupBox4.Controls.Add(label1);
			groupBox4.Controls.Add(insulationThicknessComboBox);
			groupBox4.Controls.Add(cRadioButton);
			groupBox4.Controls.Add(offsetYComboBox);
			groupBox4.Controls.Add(offsetZComboBox);
			groupBox4.Name = "groupBox4";
			groupBox4.TabStop = false;
			// 
			// rRadioButton
			// 
			resources.ApplyResources(rRadioButton, "rRadioButton");
			rRadioButton.Checked = true;
			rRadioButton.Name = "rRadioButton";
			rRadioButton.TabStop = true;
			rRadioButton.UseVisualStyleBackColor = true;
			rRadioButton.CheckedChanged += RadioButton_CheckedChanged;
			// 
			// insulationTypeComboBox
			// 
			resources.ApplyResources(insulationTypeComboBox, "insulationTypeComboBox");
			insulationTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			insulationTypeComboBox.Name = "insulationTypeComboBox";
			// 
			// lengthComboBox
			// 
			resources.ApplyResources(lengthComboBox, "lengthComboBox");
			lengthComboBox.Name = "lengthComboBox";
			lengthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// lRadioButton
			// 
			resources.ApplyResources(lRadioButton, "lRadioButton");
			lRadioButton.Name = "lRadioButton";
			lRadioButton.UseVisualStyleBackColor = true;
			lRadioButton.CheckedChanged += RadioButton_CheckedChanged;
			// 
			// insulationCheckBox
			// 
			resources.ApplyResources(insulationCheckBox, "insulationCheckBox");
			insulationCheckBox.Name = "insulationCheckBox";
			insulationCheckBox.UseVisualStyleBackColor = true;
			insulationCheckBox.CheckedChanged += InsulationCheckBox_CheckedChanged;
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// insulationThicknessComboBox
			// 
			resources.ApplyResources(insulationThicknessComboBox, "insulationThicknessComboBox");
			insulationThicknessComboBox.DropDownHeight = 300;
			insulationThicknessComboBox.Name = "insulationThicknessComboBox";
			insulationThicknessComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// cRadioButton
			// 
			resources.ApplyResources(cRadioButton, "cRadioButton");
			cRadioButton.Name = "cRadioButton";
			cRadioButton.UseVisualStyleBackColor = true;
			cRadioButton.CheckedChanged += RadioButton_CheckedChanged;
			// 
			// offsetYComboBox
			// 
			resources.ApplyResources(offsetYComboBox, "offsetYComboBox");
			offsetYComboBox.Name = "offsetYComboBox";
			offsetYComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// offsetZComboBox
			// 
			resources.ApplyResources(offsetZComboBox, "offsetZComboBox");
			offsetZComboBox.Name = "offsetZComboBox";
			offsetZComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// groupBox2
			// 
			resources.ApplyResources(groupBox2, "groupBox2");
			groupBox2.Controls.Add(sizeCheckBox);
			groupBox2.Controls.Add(w2ComboBox);
			groupBox2.Controls.Add(h2ComboBox);
			groupBox2.Controls.Add(length2ComboBox);
			groupBox2.Name = "groupBox2";
			groupBox2.TabStop = false;
			// 
			// sizeCheckBox
			// 
			resources.ApplyResources(sizeCheckBox, "sizeCheckBox");
			sizeCheckBox.Name = "sizeCheckBox";
			sizeCheckBox.UseVisualStyleBackColor = true;
			sizeCheckBox.CheckedChanged += SizeCheckBox_CheckedChanged;
			// 
			// w2ComboBox
			// 
			resources.ApplyResources(w2ComboBox, "w2ComboBox");
			w2ComboBox.Name = "w2ComboBox";
			w2ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// h2ComboBox
			// 
			resources.ApplyResources(h2ComboBox, "h2ComboBox");
			h2ComboBox.Name = "h2ComboBox";
			h2ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// length2ComboBox
			// 
			resources.ApplyResources(length2ComboBox, "length2ComboBox");
			length2ComboBox.Name = "length2ComboBox";
			length2ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// groupBox3
			// 
			resources.ApplyResources(groupBox3, "groupBox3");
			groupBox3.Controls.Add(ductSizeCheckBox);
			groupBox3.Controls.Add(w1ComboBox);
			groupBox3.Controls.Add(h1ComboBox);
			groupBox3.Name = "groupBox3";
			groupBox3.TabStop = false;
			// 
			// ductSizeCheckBox
			// 
			resources.ApplyResources(ductSizeCheckBox, "ductSizeCheckBox");
			ductSizeCheckBox.Name = "ductSizeCheckBox";
			ductSizeCheckBox.UseVisualStyleBackColor = true;
			ductSizeCheckBox.CheckedChanged += DuctSizeCheckBox_CheckedChanged;
			// 
			// w1ComboBox
			// 
			resources.ApplyResources(w1ComboBox, "w1ComboBox");
			w1ComboBox.Name = "w1ComboBox";
			w1ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// h1ComboBox
			// 
			resources.ApplyResources(h1ComboBox, "h1ComboBox");
			h1ComboBox.Name = "h1ComboBox";
			h1ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// MappingDuctCtrlConnectingDuct
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(groupBox4);
			Controls.Add(groupBox2);
			Controls.Add(groupBox3);
			Name = "MappingDuctCtrlConnectingDuct";
			groupBox4.ResumeLayout(false);
			groupBox4.PerformLayout();
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			groupBox3.ResumeLayout(false);
			groupBox3.PerformLayout();
			ResumeLayout(false);
		}

		/// <summary>
		/// Sets the starting values: W1 400, H1 200, W2 600, H2 200, L 1000, L2 600, and both
		/// offsets 0. Any exception thrown during setup is caught and ignored, so the control can
		/// still come up partly filled.
		/// </summary>
		public override void OnInitializeCtrl()
		{
			// コントロールの規定値設定
			try
			{
				SetComboBoxItem(w1ComboBox, "Duct.Width", 400);
				SetComboBoxItem(h1ComboBox, "Duct.Height", 200);
				SetComboBoxItem(w2ComboBox, "Duct.Width", 600);
				SetComboBoxItem(h2ComboBox, "Duct.Height", 200);
				SetComboBoxItem(lengthComboBox, "Duct.Length", 1000);
				SetComboBoxItem(length2ComboBox, "Duct.Length", 600);
				SetComboBoxItem(offsetYComboBox, "Duct.Offset", 0);
				SetComboBoxItem(offsetZComboBox, "Duct.Offset", 0);
				String s;
				// Item order matters: index 0 is read back as the inside type and index 1 as the
				// outside type by the Get/SetSpotPartsParameters mapping.
				insulationTypeComboBox.Items.Add(s = "内貼り");
				insulationTypeComboBox.Items.Add(s = "外貼り");
				SetComboBoxItem(insulationThicknessComboBox, "Insulation");

				String key = "Cmd.Parts.DuctCtrlConnectingDuct.";
				String s3;
				// Each image is looked up by the shared key prefix followed by the button letter.
				cRadioButton.Image = SmallImages[key + (s3 = "C")];
				String s5;
				lRadioButton.Image = SmallImages[key + (s5 = "L")];
				String s7;
				rRadioButton.Image = SmallImages[key + (s7 = "R")];
			}
			catch (Exception exception)
			{
			}
		}

		public override SettingsProvider GetSpotPartsParameters()
		{
			SettingsProvider sp = new SettingsProvider();
			// The stored flag is the negation of the checkbox, because checked means manual entry.
			// A checked box therefore stores false here.
			sp.set_Boolean("Parametric.ダクトサイズの自動取得", !this.ductSizeCheckBox.Checked);
			sp.set_Double("Parametric.W1(幅)", w1ComboBox.ValueDouble);
			sp.set_Double("Parametric.H1(厚み)", h1ComboBox.ValueDouble);
			sp.set_Boolean("Parametric.サイズの自動取得", !this.sizeCheckBox.Checked);
			sp.set_Double("Parametric.W2(幅)", w2ComboBox.ValueDouble);
			sp.set_Double("Parametric.H2(厚み)", h2ComboBox.ValueDouble);
			sp.set_Double("Parametric.L2(長さ)", length2ComboBox.ValueDouble);
			sp.set_Double("Parametric.L(長さ)", lengthComboBox.ValueDouble);
			// Center alignment always stores a Y of 0 and ignores whatever offsetYComboBox holds.
			// Left and right store the entered offset.
			if (this.cRadioButton.Checked)
			{
				sp.set_String("Parametric.揃え(横)", "中心");
				sp.set_Double("Parametric.Y(振り幅)", 0);
			}
			else if (this.lRadioButton.Checked)
			{
				sp.set_String("Parametric.揃え(横)", "左");
				sp.set_Double("Parametric.Y(振り幅)", offsetYComboBox.ValueDouble);
			}
			else
			{
				sp.set_String("Parametric.揃え(横)", "右");
				sp.set_Double("Parametric.Y(振り幅)", offsetYComboBox.ValueDouble);
			}
			sp.set_Double("Parametric.Z(高さ)", offsetZComboBox.ValueDouble);
			Byte val3;
			// Only index 0 gives false. Index 1, and also -1 when nothing is selected, give true.
			if (this.insulationTypeComboBox.SelectedIndex == 0)
			{
				val3 = 0;
			}
			else
			{
				val3 = 1;
			}
			sp.set_Boolean("Parametric.外貼り保温", val3 != 0);
			Double val1;
			// Thickness is written as 0 when insulation is off. SetSpotPartsParameters reads a 0
			// thickness back as "insulation off".
			if (this.insulationCheckBox.Checked)
			{
				val1 = this.insulationThicknessComboBox.ValueDouble;
			}
			else
			{
				val1 = 0;
			}
			sp.set_Double("Parametric.保温厚", val1);
			return sp;
		}

		public override void SetSpotPartsParameters(SettingsProvider @params)
		{
			// The fallback is the negated current state, so the double negation leaves the
			// checkbox unchanged when the key is absent.
			this.ductSizeCheckBox.Checked = !(@params.GetBoolean("Parametric.ダクトサイズの自動取得", !this.ductSizeCheckBox.Checked));
			// The fallback is half of the W2 value already in the control, rounded; for example W2
			// 600 gives W1 300. W2 is restored only later, so the fallback uses the old W2.
			this.w1ComboBox.ValueDouble = @params.GetDouble("Parametric.W1(幅)", Calc.Round(this.w2ComboBox.ValueDouble / 2, 0));
			this.h1ComboBox.ValueDouble = @params.GetDouble("Parametric.H1(厚み)", Calc.Round(this.h2ComboBox.ValueDouble / 2, 0));
			this.sizeCheckBox.Checked = !(@params.GetBoolean("Parametric.サイズの自動取得", !this.sizeCheckBox.Checked));
			this.w2ComboBox.ValueDouble = @params.GetDouble("Parametric.W2(幅)", this.w2ComboBox.ValueDouble);
			this.h2ComboBox.ValueDouble = @params.GetDouble("Parametric.H2(厚み)", this.h2ComboBox.ValueDouble);
			this.length2ComboBox.ValueDouble = @params.GetDouble("Parametric.L2(長さ)", this.length2ComboBox.ValueDouble);
			this.lengthComboBox.ValueDouble = @params.GetDouble("Parametric.L(長さ)", this.lengthComboBox.ValueDouble);
			String val1;
			val1 = @params.GetString("Parametric.揃え(横)", "中心");
			// All three buttons are cleared first, so an unrecognized alignment string leaves none
			// of them checked.
			this.cRadioButton.Checked = false;
			this.lRadioButton.Checked = false;
			this.rRadioButton.Checked = false;
			if (val1 == "中心")
			{
				this.cRadioButton.Checked = true;
			}
			else if (val1 == "左")
			{
				this.lRadioButton.Checked = true;
			}
			else if (val1 == "右")
			{
				this.rRadioButton.Checked = true;
			}
			Int32 val4;
			// A missing key counts as true, which selects index 1.
			if (!@params.GetBoolean("Parametric.外貼り保温", true))
			{
				val4 = 0;
			}
			else
			{
				val4 = 1;
			}
			this.insulationTypeComboBox.SelectedIndex = val4;
			Double val2;
			val2 = @params.GetDouble("Parametric.保温厚", this.insulationThicknessComboBox.ValueDouble);
			// A nonzero thickness turns insulation on and copies the value. A zero thickness only
			// unchecks the box and keeps the thickness already shown.
			if (val2 != 0)
			{
				this.insulationThicknessComboBox.ValueDouble = val2;
				this.insulationCheckBox.Checked = true;
			}
			else
			{
				this.insulationCheckBox.Checked = false;
			}
			this.offsetYComboBox.ValueDouble = @params.GetDouble("Parametric.Y(振り幅)", this.offsetYComboBox.ValueDouble);
			this.offsetZComboBox.ValueDouble = @params.GetDouble("Parametric.Z(高さ)", this.offsetZComboBox.ValueDouble);
			// Re-runs the alignment and size handlers, because assigning Checked directly may not
			// change a value and so may not raise their events.
			UpdateEnabled();
		}

		public override PartsItem GetPartsItem()
		{
			List<Double> lengths = new List<Double>();
			lengths.Add(w1ComboBox.ValueDouble);
			lengths.Add(h1ComboBox.ValueDouble);
			// The part is chosen only from W1 and H1, in the connecting-duct parts folder for the
			// selected language.
			PartsItem val = GetPartsItem(PartsCache.GetPartsFolder(Database, PartsID.GetDuctConnectingDuctFolderPartsID().GetPartsIDByLanguage(SelectedLanguage)), lengths.ToArray());
			return val;
		}

		public override void AcquireParameters(String prmKey)
		{
			offsetYComboBox.ValueDouble = Parameters.GetDouble(prmKey + "OffsetY", offsetYComboBox.ValueDouble);
			offsetZComboBox.ValueDouble = Parameters.GetDouble(prmKey + "OffsetZ", offsetZComboBox.ValueDouble);
			sizeCheckBox.Checked = Parameters.GetBoolean(prmKey + "SizeManual", sizeCheckBox.Checked);
			w2ComboBox.ValueDouble = Parameters.GetDouble(prmKey + "W2", w2ComboBox.ValueDouble);
			h2ComboBox.ValueDouble = Parameters.GetDouble(prmKey + "H2", h2ComboBox.ValueDouble);
			length2ComboBox.ValueDouble = Parameters.GetDouble(prmKey + "L2", length2ComboBox.ValueDouble);
			ductSizeCheckBox.Checked = Parameters.GetBoolean(prmKey + "DuctSizeManual", ductSizeCheckBox.Checked);
			// W2 and H2 are restored first, so the half-size fallback here is computed from the
			// restored values.
			w1ComboBox.ValueDouble = Parameters.GetDouble(prmKey + "W1", Calc.Round(w2ComboBox.ValueDouble * 0.5, 0));
			h1ComboBox.ValueDouble = Parameters.GetDouble(prmKey + "H1", Calc.Round(h2ComboBox.ValueDouble * 0.5, 0));
			lengthComboBox.ValueDouble = Parameters.GetDouble(prmKey + "L", lengthComboBox.ValueDouble);
			// A missing alignment key defaults to center.
			String selectKey = Parameters.GetString(prmKey + "SelArrange", "ButtonC");
			SetRadioButton(selectKey);
			// Insulation defaults to on when the key is absent, unlike the other keys, which fall
			// back to the current control value.
			insulationCheckBox.Checked = Parameters.GetBoolean(prmKey + "Insulation", true);
			insulationTypeComboBox.SelectedIndex = Parameters.GetInt32(prmKey + "InsulationType", 0);
			insulationThicknessComboBox.ValueDouble = Parameters.GetDouble(prmKey + "InsulationThickness", insulationThicknessComboBox.ValueDouble);
			UpdateEnabled();
		}

		public override void UpdateParameters(String prmKey)
		{
			Parameters.set_Double(prmKey + "OffsetY", offsetYComboBox.ValueDouble);
			Parameters.set_Double(prmKey + "OffsetZ", offsetZComboBox.ValueDouble);
			Parameters.set_Boolean(prmKey + "DuctSizeManual", ductSizeCheckBox.Checked);
			Parameters.set_Double(prmKey + "W1", w1ComboBox.ValueDouble);
			Parameters.set_Double(prmKey + "H1", h1ComboBox.ValueDouble);
			// Unlike the "Parametric." keys, these manual flags are stored as the checkbox state
			// itself, not negated.
			Parameters.set_Boolean(prmKey + "SizeManual", sizeCheckBox.Checked);
			Parameters.set_Double(prmKey + "W2", w2ComboBox.ValueDouble);
			Parameters.set_Double(prmKey + "H2", h2ComboBox.ValueDouble);
			Parameters.set_Double(prmKey + "L", lengthComboBox.ValueDouble);
			Parameters.set_Double(prmKey + "L2", length2ComboBox.ValueDouble);

			// Stays null if no button is checked. On reload, SetRadioButton turns null into right
			// alignment.
			String val3 = null;
			if (this.cRadioButton.Checked)
			{
				val3 = "ButtonC";
			}
			else if (this.lRadioButton.Checked)
			{
				val3 = "ButtonL";
			}
			else if (this.rRadioButton.Checked)
			{
				val3 = "ButtonR";
			}
			Parameters.set_String(prmKey + "SelArrange", val3);
			Parameters.set_Boolean(prmKey + "Insulation", this.insulationCheckBox.Checked);
			Parameters.set_Double(prmKey + "InsulationThickness", this.insulationThicknessComboBox.ValueDouble);
			Parameters.set_Int32(prmKey + "InsulationType", this.insulationTypeComboBox.SelectedIndex);
		}

		/// <summary>
		/// Returns the labels of the failing fields; an empty collection means every check passed.
		/// </summary>
		public override StringCollection IsValid()
		{
			StringCollection missing = new StringCollection();
			if (String.IsNullOrEmpty(w1ComboBox.Text) || w1ComboBox.ValueDouble <= 0)
			{
				missing.Add("W1(幅)");
			}
			if (String.IsNullOrEmpty(h1ComboBox.Text) || h1ComboBox.ValueDouble <= 0)
			{
				missing.Add("H1(厚み)");
			}
			if (String.IsNullOrEmpty(w2ComboBox.Text) || w2ComboBox.ValueDouble < 1)
			{
				missing.Add("W2(幅)");
			}
			if (String.IsNullOrEmpty(h2ComboBox.Text) || h2ComboBox.ValueDouble < 1)
			{
				missing.Add("H2(厚み)");
			}
			// L2 must be at least 1 and at least 1 shorter than L. With L 1000, L2 600 passes and
			// L2 1000 fails. This check runs even when lengthComboBox is disabled.
			if (String.IsNullOrEmpty(length2ComboBox.Text) || length2ComboBox.ValueDouble < 1 || lengthComboBox.ValueDouble - length2ComboBox.ValueDouble < 1)
			{
				missing.Add("L2(長さ)");
			}
			// スポット長さフィールド「L(長さ)
			if (lengthComboBox.Enabled == true)
			{
				// L is checked only while it is editable, and must be at least 2.
				if (String.IsNullOrEmpty(lengthComboBox.Text) || lengthComboBox.ValueDouble < 2)
				{
					missing.Add("L(長さ)");
				}
			}
			// スポット長さフィールド「Y(振り幅)
			if (offsetYComboBox.Enabled == true)
			{
				// Y must lie between -W1/2 and W1/2 + (W2 - W1). With W1 400 and W2 600 the
				// allowed range is -200 to 400.
				if (String.IsNullOrEmpty(offsetYComboBox.Text) || offsetYComboBox.ValueDouble < w1ComboBox.ValueDouble * -0.5 || offsetYComboBox.ValueDouble > w1ComboBox.ValueDouble * 0.5 + (w2ComboBox.ValueDouble - w1ComboBox.ValueDouble))
				{
					missing.Add("Y(振り幅)");
				}
			}
			// スポット長さフィールド「Z(高さ)
			if (offsetZComboBox.Enabled == true)
			{
				// Z must lie between -H1/2 and H2 - H1/2. With H1 200 and H2 200 the allowed range
				// is -100 to 100.
				if (String.IsNullOrEmpty(offsetZComboBox.Text) || offsetZComboBox.ValueDouble < -h1ComboBox.ValueDouble * 0.5 || offsetZComboBox.ValueDouble > h2ComboBox.ValueDouble - h1ComboBox.ValueDouble * 0.5)
				{
					missing.Add("Z(高さ)");
				}
			}
			// Thickness must be positive only while insulation is checked.
			if (this.insulationCheckBox.Checked == true && (String.IsNullOrEmpty(insulationThicknessComboBox.Text) || insulationThicknessComboBox.ValueDouble <= 0))
			{
				missing.Add("保温");
			}
			return missing;
		}

		/// <summary>
		/// Registers the fields in Enter-key focus order, all in group 0.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(w1ComboBox, 0);
			list.Add(h1ComboBox, 0);
			list.Add(w2ComboBox, 0);
			list.Add(h2ComboBox, 0);
			list.Add(length2ComboBox, 0);
			list.Add(lengthComboBox, 0);
			list.Add(offsetYComboBox, 0);
			list.Add(offsetZComboBox, 0);
			list.Add(insulationTypeComboBox, 0);
			list.Add(insulationThicknessComboBox, 0);
		}

		#region Private Method

		/// <summary>
		/// A checked box means manual sizing, so W1 and H1 become editable only then.
		/// </summary>
		private void DuctSizeCheckBox_CheckedChanged(System.Object sender, EventArgs e)
		{
			 Boolean isChecked = this.ductSizeCheckBox.Checked;
			this.w1ComboBox.Enabled = isChecked;
			this.h1ComboBox.Enabled = isChecked;
		}


		/// <summary>
		/// The same checkbox also controls whether L is editable, which in turn decides whether
		/// IsValid checks L.
		/// </summary>
		private void SizeCheckBox_CheckedChanged(System.Object sender, EventArgs e)
		{
			 Boolean isChecked = this.sizeCheckBox.Checked;
			this.w2ComboBox.Enabled = isChecked;
			this.h2ComboBox.Enabled = isChecked;
			this.lengthComboBox.Enabled = isChecked;
		}

		/// <summary>
		/// Y is disabled for center alignment because center always stores Y as 0.
		/// </summary>
		private void RadioButton_CheckedChanged(System.Object sender, EventArgs e)
		{
			if (this.cRadioButton.Checked == true)
			{
				this.offsetYComboBox.Enabled = false;
			}
			else
			{
				this.offsetYComboBox.Enabled = true;
			}
		}

		private void InsulationCheckBox_CheckedChanged(System.Object sender, EventArgs e)
		{
			this.insulationThicknessComboBox.Enabled = this.insulationCheckBox.Checked;
			this.insulationTypeComboBox.Enabled = this.insulationCheckBox.Checked;
		}

		/// <summary>
		/// Passes null EventArgs; the handlers read only the control states, never their arguments.
		/// </summary>
		private void UpdateEnabled()
		{
			RadioButton_CheckedChanged(this, null);
			DuctSizeCheckBox_CheckedChanged(this, null);
			SizeCheckBox_CheckedChanged(this, null);
		}
		/// <summary>
		/// Any key other than "ButtonC" or "ButtonL", including null, selects right alignment. The
		/// buttons share groupBox4, so checking one clears the others.
		/// </summary>
		private void SetRadioButton(String selectKey)
		{
			if (selectKey == "ButtonC")
			{
				cRadioButton.Checked = true;
			}
			else if (selectKey == "ButtonL")
			{
				lRadioButton.Checked = true;
			}
			else
			{
				rRadioButton.Checked = true;
			}
		}
		#endregion

		#endregion
	}
}
