/*
 * A WinForms panel for a circular air-volume duct part collects the duct diameter, the body size
 * (a diameter for the circle shape, or width and thickness for the rectangle shape), the body
 * length, an optional control-device size and a property grid. AcquireParameters loads stored
 * values under a key prefix, and UpdateParameters writes them back, except in edit mode.
 * GetSpotPartsParameters and SetSpotPartsParameters exchange the same values through a
 * SettingsProvider. In edit mode they also carry "_Empty" flags so that blank boxes stay blank.
 * SetEditData merges properties from every selected entity, blanks values that differ and records
 * their keys in Arg.EditCheckDataKeys. GetProperties later reads those records. The check-box and
 * radio handlers keep box visibility and enabled state in step with the flags, and GetImagePath
 * builds the preview image name from the same flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Parts {

	/// <summary>
	/// Besides the SpotPartsControl overrides, the class supplies the Enter-key focus order through
	/// IMoveFocusByEnterKey.
	/// </summary>
	public class DuctCtrlCircleAirVolume : SpotPartsControl, IMoveFocusByEnterKey {

		ValueBox comboBoxBH;
		ValueBox comboBoxBL;
		ValueBox comboBoxBW;
		ValueBox comboBoxD;
		GroupBox groupBox3;
		GroupBox groupBox1;
		GroupBox groupBox2;
		RadioButton radioButtonRectangle;
		RadioButton radioButtonCircle;
		ValueBox comboBoxBD;
		CheckBox checkBoxAdjustAirVolumeSize;
		CheckBox checkBoxControlDeviceSize;
		GroupBox groupBox4;
		ValueBox comboBoxCL;
		ValueBox comboBoxCH;
		ValueBox comboBoxCW;
		IContainer components;

		/// <summary>
		/// Built in the constructor rather than in InitializeComponent. It holds the part name,
		/// number, codes and the property rows.
		/// </summary>
		SpotPartsCreatePropertyInfoPanel propertyPanel;

		/// <summary>
		/// Part ID of the first selected entity, captured by SetEditData. GetProperties compares it
		/// with the part found for the current diameter.
		/// </summary>
		PartsID oldPartsID;
		/// <summary>
		/// Keys that IsInsertLengthKey accepts, gathered from every selected entity by SetEditData.
		/// Keys are only added, with a duplicate check, and the list is never cleared here.
		/// </summary>
		List<string> insertLengthPropertyKeys;

		public DuctCtrlCircleAirVolume()
			: base() {
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);            
            // The panel is placed directly under groupBox4, and the control grows by the panel's
            // height so the panel is not clipped. Its width is copied once, here, and does not
            // follow later resizes.
            var propertyPanel = new SpotPartsCreatePropertyInfoPanel();
            this.propertyPanel = propertyPanel;
			Controls.Add(propertyPanel);
			propertyPanel.Location = new Point(0, groupBox4.Location.Y + groupBox4.Height);
			propertyPanel.Width = Width;

			int propertyPanelHeight = propertyPanel.Height;
			Height = Height + propertyPanelHeight;

			insertLengthPropertyKeys = new List<string>();
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Parts.DuctCtrlCircleAirVolume));
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.checkBoxAdjustAirVolumeSize = new System.Windows.Forms.CheckBox();
			this.comboBoxBD = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxBW = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxBL = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxBH = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.comboBoxD = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.radioButtonRectangle = new System.Windows.Forms.RadioButton();
			this.radioButtonCircle = new System.Windows.Forms.RadioButton();
			this.checkBoxControlDeviceSize = new System.Windows.Forms.CheckBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.comboBoxCL = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxCH = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxCW = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.checkBoxAdjustAirVolumeSize);
			this.groupBox3.Controls.Add(this.comboBoxBD);
			this.groupBox3.Controls.Add(this.comboBoxBW);
			this.groupBox3.Controls.Add(this.comboBoxBL);
			this.groupBox3.Controls.Add(this.comboBoxBH);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// checkBoxAdjustAirVolumeSize
			// 
			resources.ApplyResources(this.checkBoxAdjustAirVolumeSize, "checkBoxAdjustAirVolumeSize");
			this.checkBoxAdjustAirVolumeSize.Name = "checkBoxAdjustAirVolumeSize";
			this.checkBoxAdjustAirVolumeSize.UseVisualStyleBackColor = true;
			this.checkBoxAdjustAirVolumeSize.CheckedChanged += new System.EventHandler(this.CheckBoxAdjustAirVolumeSize_CheckedChanged);
			// 
			// comboBoxBD
			// 
			resources.ApplyResources(this.comboBoxBD, "comboBoxBD");
			this.comboBoxBD.Name = "comboBoxBD";
			this.comboBoxBD.Style = ValleLia.Forms.Controls.ValueBoxStyle.ReadOnly;
			this.comboBoxBD.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
			// 
			// comboBoxBW
			// 
			resources.ApplyResources(this.comboBoxBW, "comboBoxBW");
			this.comboBoxBW.Name = "comboBoxBW";
			this.comboBoxBW.Style = ValleLia.Forms.Controls.ValueBoxStyle.ReadOnly;
			this.comboBoxBW.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
			// 
			// comboBoxBL
			// 
			resources.ApplyResources(this.comboBoxBL, "comboBoxBL");
			this.comboBoxBL.Name = "comboBoxBL";
			this.comboBoxBL.Style = ValleLia.Forms.Controls.ValueBoxStyle.ReadOnly;
			this.comboBoxBL.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
			// 
			// comboBoxBH
			// 
			resources.ApplyResources(this.comboBoxBH, "comboBoxBH");
			this.comboBoxBH.Name = "comboBoxBH";
			this.comboBoxBH.Style = ValleLia.Forms.Controls.ValueBoxStyle.ReadOnly;
			this.comboBoxBH.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.comboBoxD);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// comboBoxD
			// 
			resources.ApplyResources(this.comboBoxD, "comboBoxD");
			this.comboBoxD.Name = "comboBoxD";
			this.comboBoxD.Style = ValleLia.Forms.Controls.ValueBoxStyle.ReadOnly;
			this.comboBoxD.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.radioButtonRectangle);
			this.groupBox2.Controls.Add(this.radioButtonCircle);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// radioButtonRectangle
			// 
			resources.ApplyResources(this.radioButtonRectangle, "radioButtonRectangle");
			this.radioButtonRectangle.Name = "radioButtonRectangle";
			this.radioButtonRectangle.UseVisualStyleBackColor = true;
			this.radioButtonRectangle.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// radioButtonCircle
			// 
			resources.ApplyResources(this.radioButtonCircle, "radioButtonCircle");
			this.radioButtonCircle.Name = "radioButtonCircle";
			this.radioButtonCircle.UseVisualStyleBackColor = true;
			this.radioButtonCircle.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// checkBoxControlDeviceSize
			// 
			resources.ApplyResources(this.checkBoxControlDeviceSize, "checkBoxControlDeviceSize");
			this.checkBoxControlDeviceSize.Name = "checkBoxControlDeviceSize";
			this.checkBoxControlDeviceSize.UseVisualStyleBackColor = true;
			this.checkBoxControlDeviceSize.CheckedChanged += new System.EventHandler(this.CheckBoxControlDeviceSize_CheckedChanged);
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.comboBoxCL);
			this.groupBox4.Controls.Add(this.comboBoxCH);
			this.groupBox4.Controls.Add(this.comboBoxCW);
			this.groupBox4.Controls.Add(this.checkBoxControlDeviceSize);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// comboBoxCL
			// 
			resources.ApplyResources(this.comboBoxCL, "comboBoxCL");
			this.comboBoxCL.Name = "comboBoxCL";
			this.comboBoxCL.Style = ValleLia.Forms.Controls.ValueBoxStyle.ReadOnly;
			this.comboBoxCL.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
			// 
			// comboBoxCH
			// 
			resources.ApplyResources(this.comboBoxCH, "comboBoxCH");
			this.comboBoxCH.Name = "comboBoxCH";
			this.comboBoxCH.Style = ValleLia.Forms.Controls.ValueBoxStyle.ReadOnly;
			this.comboBoxCH.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
			// 
			// comboBoxCW
			// 
			resources.ApplyResources(this.comboBoxCW, "comboBoxCW");
			this.comboBoxCW.Name = "comboBoxCW";
			this.comboBoxCW.Style = ValleLia.Forms.Controls.ValueBoxStyle.ReadOnly;
			this.comboBoxCW.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
			// 
			// DuctCtrlCircleAirVolume
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox3);
			this.Name = "DuctCtrlCircleAirVolume";
			this.groupBox3.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Setting true checks the circle button and setting false checks the rectangle button.
		/// Both buttons share groupBox2, so checking one unchecks the other. The getter reads only
		/// the circle button, so it returns false when neither is checked.
		/// </summary>
		public bool IsCircle {
			set {
				if (value == true) {
					radioButtonCircle.Checked = true;
				} else {
					radioButtonRectangle.Checked = true;
				}
			}
			get {
				return radioButtonCircle.Checked;
			}
		}

		public bool IsAdjustAirVolumeSize {
			set {
				if (value) {
					checkBoxAdjustAirVolumeSize.Checked = true;
				} else {
					checkBoxAdjustAirVolumeSize.Checked = false;
				}
			}
			get {
				return checkBoxAdjustAirVolumeSize.Checked;
			}
		}

		public bool IsControlDeviceSize {
			set {
				if (value) {
					checkBoxControlDeviceSize.Checked = true;
				} else {
					checkBoxControlDeviceSize.Checked = false;
				}
			}
			get {
				return checkBoxControlDeviceSize.Checked;
			}
		}

		/// <summary>
		/// Hands each box a key to SetComboBoxItem. The two diameter boxes each receive two keys.
		/// An exception stops the remaining calls and is swallowed, so the later boxes are simply
		/// left unfilled.
		/// </summary>
		public override void OnInitializeCtrl() {
			try {
				SetComboBoxItem(comboBoxD, "Spiral.Diameter");
				SetComboBoxItem(comboBoxD, "Spiral.Diameter2");
				SetComboBoxItem(comboBoxBD, "Spiral.Diameter");
				SetComboBoxItem(comboBoxBD, "Spiral.Diameter2");
				SetComboBoxItem(comboBoxBH, "AirVolume.Height");
				SetComboBoxItem(comboBoxBW, "AirVolume.Width");
				SetComboBoxItem(comboBoxBL, "AirVolume.Length");
				SetComboBoxItem(comboBoxCW, "ControlDevice.Width");
				SetComboBoxItem(comboBoxCH, "ControlDevice.Height");
				SetComboBoxItem(comboBoxCL, "ControlDevice.Length");
			} catch (Exception) {
			}
		}

		public override SettingsProvider GetSpotPartsParameters() {
			var param = new SettingsProvider();

			// "形状" is always written as "Circle". The shape the user picked travels separately as
			// CircleType.
			param.set_String("形状", "Circle");

			param.set_Boolean("CircleType", IsCircle);
			param.set_Boolean("IsAdjustAirVolumeSize", IsAdjustAirVolumeSize);
			// Every value is written whatever the shape or check-box state, including boxes that
			// are hidden or disabled.
			param.set_Double("Length", comboBoxBL.ValueDouble);
			param.set_Double("Width", comboBoxBW.ValueDouble);
			param.set_Double("Thickness", comboBoxBH.ValueDouble);
			param.set_Double("Diameter", comboBoxBD.ValueDouble);
			param.set_Double("Duct_Phi", comboBoxD.ValueDouble);
			param.set_Boolean("IsControlDeviceSize", IsControlDeviceSize);
			param.set_Double("ControlDevice_CW", comboBoxCW.ValueDouble);
			param.set_Double("ControlDevice_CH", comboBoxCH.ValueDouble);
			param.set_Double("ControlDevice_CL", comboBoxCL.ValueDouble);

			// 編集処理のときは書き込む
			if (Arg.IsEdit == true) {
				if (string.IsNullOrEmpty(comboBoxBL.Text)) {
					param.set_Boolean("Length_Empty", true);
				}
				if (string.IsNullOrEmpty(comboBoxBW.Text)) {
					param.set_Boolean("Width_Empty", true);
				}
				if (string.IsNullOrEmpty(comboBoxBH.Text)) {
					param.set_Boolean("Thickness_Empty", true);
				}
				if (string.IsNullOrEmpty(comboBoxBD.Text)) {
					param.set_Boolean("Diameter_Empty", true);
				}
				if (string.IsNullOrEmpty(comboBoxD.Text)) {
					param.set_Boolean("Duct_Phi_Empty", true);
				}
				if (string.IsNullOrEmpty(comboBoxCW.Text)) {
					param.set_Boolean("ControlDevice_CW_Empty", true);
				}
				if (string.IsNullOrEmpty(comboBoxCH.Text)) {
					param.set_Boolean("ControlDevice_CH_Empty", true);
				}
				if (string.IsNullOrEmpty(comboBoxCL.Text)) {
					param.set_Boolean("ControlDevice_CL_Empty", true);
				}
			}

			return param;
		}

		/// <summary>
		/// IsCircle is restored first because the branch below depends on it. Each read uses the
		/// box's current value as its default, so a missing key leaves that box unchanged.
		/// </summary>
		public override void SetSpotPartsParameters(SettingsProvider @params) {
			IsCircle = @params.GetBoolean("CircleType", IsCircle);
			IsAdjustAirVolumeSize = @params.GetBoolean("IsAdjustAirVolumeSize", IsAdjustAirVolumeSize);
			if (IsCircle == true) {
				// For the circle shape, the diameter is mirrored into width and thickness. For
				// example, Diameter 300 sets BD, BW and BH all to 300. For the rectangle shape,
				// width is mirrored into the diameter: Width 400 with Thickness 200 gives BD 400.
				comboBoxBD.ValueDouble = @params.GetDouble("Diameter", comboBoxBD.ValueDouble);
				comboBoxBW.ValueDouble = comboBoxBD.ValueDouble;
				comboBoxBH.ValueDouble = comboBoxBD.ValueDouble;
			} else {
				comboBoxBW.ValueDouble = @params.GetDouble("Width", comboBoxBW.ValueDouble);
				comboBoxBH.ValueDouble = @params.GetDouble("Thickness", comboBoxBH.ValueDouble);
				comboBoxBD.ValueDouble = comboBoxBW.ValueDouble;
			}
			comboBoxBL.ValueDouble = @params.GetDouble("Length", comboBoxBL.ValueDouble);
			comboBoxD.ValueDouble = @params.GetDouble("Duct_Phi", comboBoxD.ValueDouble);
			IsControlDeviceSize = @params.GetBoolean("IsControlDeviceSize", IsControlDeviceSize);
			comboBoxCW.ValueDouble = @params.GetDouble("ControlDevice_CW", comboBoxCW.ValueDouble);
			comboBoxCH.ValueDouble = @params.GetDouble("ControlDevice_CH", comboBoxCH.ValueDouble);
			comboBoxCL.ValueDouble = @params.GetDouble("ControlDevice_CL", comboBoxCL.ValueDouble);

			// 編集処理のときは空白にする
			if (Arg.IsEdit == true) {
				if (IsCircle == true) {
					if (@params.GetBoolean("Diameter_Empty", false) == true) {
						comboBoxBD.Text = "";
						comboBoxBW.Text = "";
						comboBoxBH.Text = "";
					}
				} else {
					if (@params.GetBoolean("Width_Empty", false) == true) {
						comboBoxBW.Text = "";
						comboBoxBD.Text = "";
					}
					if (@params.GetBoolean("Thickness_Empty", false) == true) {
						comboBoxBH.Text = "";
					}
				}
				if (@params.GetBoolean("Length_Empty", false) == true) {
					comboBoxBL.Text = "";
				}
				if (@params.GetBoolean("Duct_Phi_Empty", false) == true) {
					comboBoxD.Text = "";
				}
				if (@params.GetBoolean("ControlDevice_CW_Empty", false) == true) {
					comboBoxCW.Text = "";
				}
				if (@params.GetBoolean("ControlDevice_CH_Empty", false) == true) {
					comboBoxCH.Text = "";
				}
				if (@params.GetBoolean("ControlDevice_CL_Empty", false) == true) {
					comboBoxCL.Text = "";
				}
			}
		}

		/// <summary>
		/// Only the duct diameter D is passed to the base lookup. The body and control-device sizes
		/// play no part in choosing the part item.
		/// </summary>
		public override PartsItem GetPartsItem() {
			List<double> len = new List<double>();
			len.Add(comboBoxD.ValueDouble);

			return GetPartsItem(len.ToArray());
		}

		/// <summary>
		/// The stored key names differ from the SettingsProvider ones: thickness is "Depth" and
		/// duct diameter is "D". Missing values fall back to true for all three flags and to 600
		/// for Diameter. Every other missing double keeps the box's current value.
		/// </summary>
		public override void AcquireParameters(string prmKey) {
			IsCircle = Parameters.GetBoolean(prmKey + "CircleType", true);
			IsAdjustAirVolumeSize = Parameters.GetBoolean(prmKey + "IsAdjustAirVolumeSize", true);
			comboBoxBL.ValueDouble = Parameters.GetDouble(prmKey + "Length", comboBoxBL.ValueDouble);
			comboBoxBW.ValueDouble = Parameters.GetDouble(prmKey + "Width", comboBoxBW.ValueDouble);
			comboBoxBH.ValueDouble = Parameters.GetDouble(prmKey + "Depth", comboBoxBH.ValueDouble);
			comboBoxBD.ValueDouble = Parameters.GetDouble(prmKey + "Diameter", 600);
			comboBoxD.ValueDouble = Parameters.GetDouble(prmKey + "D", comboBoxD.ValueDouble);
			IsControlDeviceSize = Parameters.GetBoolean(prmKey + "IsControlDeviceSize", true);
			comboBoxCW.ValueDouble = Parameters.GetDouble(prmKey + "ControlDevice_CW", comboBoxCW.ValueDouble);
			comboBoxCH.ValueDouble = Parameters.GetDouble(prmKey + "ControlDevice_CH", comboBoxCH.ValueDouble);
			comboBoxCL.ValueDouble = Parameters.GetDouble(prmKey + "ControlDevice_CL", comboBoxCL.ValueDouble);

			// This must come after comboBoxD is filled, because GetPartsItem reads it. The item's
			// "名称" becomes the default PartsName when none was saved.
			PartsItem item = GetPartsItem();
			string itemName = "";

			if (item != null) {
				itemName = item.GetPropertyValue("名称");
				propertyPanel.PartsItem = item;
			}

			propertyPanel.PartsName = Parameters.GetString(prmKey + "PartsName", itemName);
			propertyPanel.PartsNo = Parameters.GetString(prmKey + "PartsNo", "");
			propertyPanel.PartsCode = Parameters.GetString(prmKey + "PartsCode", "");
			propertyPanel.PartsSubCode = Parameters.GetString(prmKey + "PartsSubCode", "");

			// A count of -1 means no rows were ever saved. Two default rows are then seeded as
			// two-element key/value arrays with empty values. Saved rows are read back as
			// key/value/stem-code triples, matching the layout that UpdateParameters writes.
			int unitCnt = Parameters.GetInt32(prmKey + "Pro.Count", -1);
			List<string[]> strUnits = new List<string[]>();
			if (unitCnt == -1) {
				string[] strUnit1 = new string[2];
				strUnit1[0] = "メーカー名";
				strUnit1[1] = "";
				strUnits.Add(strUnit1);
				string[] strUnit2 = new string[2];
				strUnit2[0] = "備考";
				strUnit2[1] = "";
				strUnits.Add(strUnit2);
			} else {
				for (int i = 0; i < unitCnt; i++) {
					string key = Parameters.GetString(prmKey + "Pro." + i + ".Key", "");
					string value = Parameters.GetString(prmKey + "Pro." + i + ".Value", "");
					string stemCode = Parameters.GetString(prmKey + "Pro." + i + ".StemCode", "");

					string[] strUnit = new string[3];
					strUnit[0] = key;
					strUnit[1] = value;
					strUnit[2] = stemCode;
					strUnits.Add(strUnit);
				}
			}

			propertyPanel.SetProperties(strUnits);

			// Assigning Checked its current value raises no CheckedChanged in WinForms. These
			// direct calls therefore make sure the enabled state and the image always match the
			// loaded flags.
			CheckBoxAdjustAirVolumeSize_CheckedChanged(this, null);
			CheckBoxControlDeviceSize_CheckedChanged(this, null);
		}

		public override void UpdateParameters(string prmKey) {
			// Nothing is written in edit mode, so stored values are only updated from new-part
			// input.
			if (Arg.IsEdit == true) return;

			Parameters.set_Boolean(prmKey + "CircleType", IsCircle);
			Parameters.set_Boolean(prmKey + "IsAdjustAirVolumeSize", IsAdjustAirVolumeSize);
			// Only the active shape's size is saved. For the circle shape, the stored Width and
			// Depth keep their earlier values, and the reverse holds for the rectangle shape.
			if (IsCircle == true) {
				Parameters.set_Double(prmKey + "Diameter", comboBoxBD.ValueDouble);
			} else {
				Parameters.set_Double(prmKey + "Width", comboBoxBW.ValueDouble);
				Parameters.set_Double(prmKey + "Depth", comboBoxBH.ValueDouble);
			}
			Parameters.set_Double(prmKey + "Length", comboBoxBL.ValueDouble);
			Parameters.set_Double(prmKey + "D", comboBoxD.ValueDouble);
			Parameters.set_Boolean(prmKey + "IsControlDeviceSize", IsControlDeviceSize);
			Parameters.set_Double(prmKey + "ControlDevice_CW", comboBoxCW.ValueDouble);
			Parameters.set_Double(prmKey + "ControlDevice_CH", comboBoxCH.ValueDouble);
			Parameters.set_Double(prmKey + "ControlDevice_CL", comboBoxCL.ValueDouble);
			Parameters.set_String(prmKey + "PartsName", propertyPanel.PartsName);
			Parameters.set_String(prmKey + "PartsNo", propertyPanel.PartsNo);
			Parameters.set_String(prmKey + "PartsCode", propertyPanel.PartsCode);
			Parameters.set_String(prmKey + "PartsSubCode", propertyPanel.PartsSubCode);

			ValleLia.Databases.PartsDatas items = propertyPanel.GetProperties();

			// The rows are numbered from 0 and the count is written last. Leftover rows from an
			// earlier, longer save stay in the store but are ignored, because AcquireParameters
			// stops at the count.
			int i = 0;
			foreach (string key in items.Keys) {
				Parameters.set_String(prmKey + "Pro." + i + ".Key", key);
				Parameters.set_String(prmKey + "Pro." + i + ".Value", items.GetValue(key));
				Parameters.set_String(prmKey + "Pro." + i + ".StemCode", items.GetStemInfoCode(key));
				i++;
			}

			Parameters.set_Int32(prmKey + "Pro.Count", i);
		}

		/// <summary>
		/// Returns the labels of the offending fields. An empty collection means the input passed.
		/// </summary>
		public override StringCollection IsValid() {
			StringCollection rtn = new StringCollection();

			// In edit mode a blank box is accepted everywhere and only non-positive entries are
			// reported. In new mode D and BL are required, so a blank or a value of 0 both add the
			// label. The body size is checked only when the adjust box is unchecked, and the
			// control-device size only when its box is checked.
			if (Arg.IsEdit == true) {
				if (!string.IsNullOrEmpty(comboBoxD.Text) && comboBoxD.ValueDouble <= 0) rtn.Add("D(直径)");
				if (!string.IsNullOrEmpty(comboBoxBL.Text) && comboBoxBL.ValueDouble <= 0) rtn.Add("BL(長さ)");
				if (IsAdjustAirVolumeSize == false) {
					if (IsCircle == true) {
						if (!string.IsNullOrEmpty(comboBoxBD.Text) && comboBoxBD.ValueDouble <= 0) rtn.Add("BD(直径)");
					} else {
						if (!string.IsNullOrEmpty(comboBoxBW.Text) && comboBoxBW.ValueDouble <= 0) rtn.Add("BW(幅)");
						if (!string.IsNullOrEmpty(comboBoxBH.Text) && comboBoxBH.ValueDouble <= 0) rtn.Add("BH(厚み)");
					}
				}
				if (IsControlDeviceSize == true) {
					if (!string.IsNullOrEmpty(comboBoxCW.Text) && comboBoxCW.ValueDouble <= 0) rtn.Add("CW(厚み)");
					if (!string.IsNullOrEmpty(comboBoxCH.Text) && comboBoxCH.ValueDouble <= 0) rtn.Add("CH(高さ)");
					if (!string.IsNullOrEmpty(comboBoxCL.Text) && comboBoxCL.ValueDouble <= 0) rtn.Add("CL(長さ)");
				}
			} else {
				if (string.IsNullOrEmpty(comboBoxD.Text) || comboBoxD.ValueDouble <= 0) rtn.Add("D(直径)");
				if (string.IsNullOrEmpty(comboBoxBL.Text) || comboBoxBL.ValueDouble <= 0) rtn.Add("BL(長さ)");
				if (IsAdjustAirVolumeSize == false) {
					if (IsCircle == true) {
						if (!string.IsNullOrEmpty(comboBoxBD.Text) && comboBoxBD.ValueDouble <= 0) rtn.Add("BD(直径)");
					} else {
						if (!string.IsNullOrEmpty(comboBoxBW.Text) && comboBoxBW.ValueDouble <= 0) rtn.Add("BW(幅)");
						if (!string.IsNullOrEmpty(comboBoxBH.Text) && comboBoxBH.ValueDouble <= 0) rtn.Add("BH(厚み)");
					}
				}
				if (IsControlDeviceSize == true) {
					if (!string.IsNullOrEmpty(comboBoxCW.Text) && comboBoxCW.ValueDouble <= 0) rtn.Add("CW(厚み)");
					if (!string.IsNullOrEmpty(comboBoxCH.Text) && comboBoxCH.ValueDouble <= 0) rtn.Add("CH(高さ)");
					if (!string.IsNullOrEmpty(comboBoxCL.Text) && comboBoxCL.ValueDouble <= 0) rtn.Add("CL(長さ)");
				}
			}

			return rtn;
		}

		#region IMoveFocusByEnterKey
		/// <summary>
		/// Enter moves focus in this order: D, BW, BD, BH, BL, CW, CH, CL, all with group 0. Hidden
		/// boxes are listed as well.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
			list.Add(comboBoxD, 0);
			list.Add(comboBoxBW, 0);
			list.Add(comboBoxBD, 0);
			list.Add(comboBoxBH, 0);
			list.Add(comboBoxBL, 0);
			list.Add(comboBoxCW, 0);
			list.Add(comboBoxCH, 0);
			list.Add(comboBoxCL, 0);
		}
		#endregion

		/// <summary>
		/// If the diameter still resolves to the part the first edited entity had, every collected
		/// insert-length key is set to blank and recorded in EditCheckDataKeys. Keys are added
		/// there without checking for duplicates.
		/// </summary>
		public override PartsDatas GetProperties() {
			PartsDatas properties = propertyPanel.GetProperties();

			PartsItem partsItem = GetPartsItem();
			if (partsItem != null) {
				if (partsItem.PartsID == oldPartsID) {
					foreach (string key in insertLengthPropertyKeys) {
						Arg.EditCheckDataKeys.Add(key);
						properties.SetValue(key, "");
					}
				}
			}

			return properties;
		}

		/// <summary>
		/// The first selected entity seeds the panel. Each later entity is compared against it, and
		/// any field that disagrees is blanked and its key recorded in Arg.EditCheckDataKeys. When
		/// nothing is selected, the loop does not run and the panel is left untouched.
		/// </summary>
		public override void SetEditData() {
			StringCollection setProperties = null;

			for (int index = 0; index < Arg.EditSelectEntities.Count; index++) {
				var duct = Arg.EditSelectEntities[index];
				if (index == 0) {
					oldPartsID = duct.PartsID;
					propertyPanel.ClearProperties();
					propertyPanel.PartsCode = duct.GetPartsCode(true);
					propertyPanel.PartsSubCode = duct.GetPartsSubCode(true);
					propertyPanel.PartsName = duct.GetAggregateMachineName(true);
					propertyPanel.PartsNo = duct.GetAggregateModelNumber(true);

					// 品番情報を元に属性を書き換える
					setProperties = duct.GetPropertyKeys(true);
					foreach (string key in setProperties) {
						// Name, model number, codes and classification keys are skipped here,
						// because the panel's own fields or nothing at all carry them.
						// Insert-length keys are only collected, not shown.
						switch (key) {
							case "名称":
							case "型番":
							case "PartsCode":
							case "PartsSubCode":
							case "大分類":
							case "中分類":
							case "小分類":
								break;
							default:
								if (IsInsertLengthKey(key) == true) {
									if (!insertLengthPropertyKeys.Contains(key)) {
										insertLengthPropertyKeys.Add(key);
									}
								} else {
									string unit = duct.GetPropertyUnit(key);
									string value = duct.GetPropertyValue(key, true);
									string stem = duct.GetPropertyStemInfoCode(key, true);
									// A unit is appended to the display key, so key "A" with unit
									// "mm" becomes "A[mm]". Only DataGrid-type properties are
									// added to the panel.
									string newKey = key;
									if (!string.IsNullOrEmpty(unit)) {
										newKey = key + "[" + unit + "]";
									}
									if (duct.GetPropertyType(key, true) == ValleLia.Databases.PartsDataTypes.DataGrid) {
										propertyPanel.AddProperty(key, unit, newKey, value, stem);
                                    }
								}
								break;
						}
					}
				} else {
					// ダクト丸の属性情報が同じか判定
					if (!Arg.EditCheckDataKeys.Contains("PartsCode") && propertyPanel.PartsCode != duct.GetPartsCode(true)) {
						propertyPanel.PartsCode = "";
						Arg.EditCheckDataKeys.Add("PartsCode");
					}
					if (!Arg.EditCheckDataKeys.Contains("PartsSubCode") && propertyPanel.PartsSubCode != duct.GetPartsSubCode(true)) {
						propertyPanel.PartsSubCode = "";
						Arg.EditCheckDataKeys.Add("PartsSubCode");
					}
					if (!Arg.EditCheckDataKeys.Contains("PartsName") && propertyPanel.PartsName != duct.GetAggregateMachineName(true)) {
						propertyPanel.PartsName = "";
						Arg.EditCheckDataKeys.Add("PartsName");
					}
					if (!Arg.EditCheckDataKeys.Contains("PartsNo") && propertyPanel.PartsNo != duct.GetAggregateModelNumber(true)) {
						propertyPanel.PartsNo = "";
						Arg.EditCheckDataKeys.Add("PartsNo");
					}

					// 差込み代以外の備考や製番情報をチェック
					StringCollection keys = duct.GetPropertyKeys(true);
					foreach (string key in keys) {
						switch (key) {
							case "名称":
							case "型番":
							case "PartsCode":
							case "PartsSubCode":
							case "大分類":
							case "中分類":
							case "小分類":
								break;
							default:
								if (IsInsertLengthKey(key) == true) {
									if (!insertLengthPropertyKeys.Contains(key)) {
										insertLengthPropertyKeys.Add(key);
									}
								} else {
									string unit = duct.GetPropertyUnit(key);
									string value = duct.GetPropertyValue(key, true);
									string stem = duct.GetPropertyStemInfoCode(key, true);
									string newKey = key;
									if (!string.IsNullOrEmpty(unit)) {
										newKey = key + "[" + unit + "]";
									}
									if (duct.GetPropertyType(key, true) == ValleLia.Databases.PartsDataTypes.DataGrid) {
										// A DataGrid key not yet marked as mixed is handled in one
										// of two ways. If the panel holds a different value, that
										// value is blanked and the key recorded. If the panel has
										// no such row (null), the row is added empty and grayed,
										// so it shows that some entities lack the value.
										if (Arg.EditCheckDataKeys.Contains(key) == false) {
											string currentValue = propertyPanel.GetDataGridPropertyValue(key);
											if (currentValue != null) {
												if (currentValue != value) {  // 属性値が異なっているとき
													propertyPanel.SetDataGridPropertyValue(key, "");
													Arg.EditCheckDataKeys.Add(key);
												}
											} else {  // 属性値が設定されていないとき
												propertyPanel.AddProperty(key, unit, newKey, "", stem);
												propertyPanel.ToGray(key);
												Arg.EditCheckDataKeys.Add(key);
											}
										}
									}
								}
								break;
						}
					}

					// 設定できる属性などになかったもの
					foreach (string key in setProperties) {
						if (!Arg.EditCheckDataKeys.Contains(key) && !keys.Contains(key)) {
							propertyPanel.ToGray(key);
							Arg.EditCheckDataKeys.Add(key);
							propertyPanel.SetDataGridPropertyValue(key, "");
						}
					}
				}
			}
		}

		/// <summary>
		/// Suffixes are appended in a fixed order. A base path "X" with both flags set becomes
		/// "X.SpiralDuctJoint.ControlDevice".
		/// </summary>
		public override string GetImagePath() {
			string imagePath = base.GetImagePath();
			if (IsCircle == true) {
				imagePath = imagePath + ".SpiralDuctJoint";
			}
			if (IsControlDeviceSize == true) {
				imagePath = imagePath + ".ControlDevice";
			}
			return imagePath;
		}

		/// <summary>
		/// The part codes live only in the property panel, so these accessors pass straight through
		/// to it.
		/// </summary>
		public override string GetPartsCode() {
			return propertyPanel.PartsCode;
		}

		public override string GetPartsSubCode() {
			return propertyPanel.PartsSubCode;
		}

		public override void SetPartsCode(string value) {
			propertyPanel.PartsCode = value;
		}

		public override void SetPartsSubCode(string value) {
			propertyPanel.PartsSubCode = value;
		}

		public override void SetPartsCodeAndPartsSubCodeDisabledForAirVolume(bool isDisnabled) {
			propertyPanel.SetPartsCodeAndPartsSubCodeDisabled(isDisnabled);
		}

		/// <summary>
		/// Accepts exactly "差込み代" (length 4), or that prefix followed by a single circled numeral
		/// from ① to ⑳ (length 5). "差込み代③" is accepted, while "差込み代x" and "差込み代21" are not.
		/// </summary>
		private bool IsInsertLengthKey(string key) {
			if (key == null) return false;

			if (key.StartsWith("差込み代") == true) {
				if (key.Length == 4) {
					return true;
				} else if (key.Length < 6) {
					if ("①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳".IndexOf(key[4]) >= 0) {
						return true;
					}
				}
			}

			return false;
		}

		// ラジオボタンが選ばれた時の処理
		private void RadioButton_CheckedChanged(object sender, EventArgs e) {
			// Both radio buttons are wired to this handler, so one shape change runs it twice,
			// once for each button. The result is the same each time. The circle shape shows only
			// the diameter box, and the rectangle shape shows width and thickness.
			if (radioButtonCircle.Checked == true) {
				comboBoxBW.Visible = false;
				comboBoxBH.Visible = false;
				comboBoxBD.Visible = true;
			} else {
				comboBoxBW.Visible = true;
				comboBoxBH.Visible = true;
				comboBoxBD.Visible = false;
			}

			raise_ImageChanged(this, null);
		}

		// 風量調整用のチェックボタン値が変わった時の処理
		private void CheckBoxAdjustAirVolumeSize_CheckedChanged(object sender, EventArgs e) {
			// When the adjust box is checked, all three body-size boxes are disabled. Unlike the
			// other two handlers, this one raises no image change, because GetImagePath does not
			// read this flag.
			if (IsAdjustAirVolumeSize == true) {
				comboBoxBW.Enabled = false;
				comboBoxBD.Enabled = false;
				comboBoxBH.Enabled = false;
			} else {
				comboBoxBW.Enabled = true;
				comboBoxBD.Enabled = true;
				comboBoxBH.Enabled = true;
			}
		}

		// 制気器外形用のチェックボタン値が変わった時の処理
		private void CheckBoxControlDeviceSize_CheckedChanged(object sender, EventArgs e) {
			// The control-device boxes are enabled only while the box is checked. The image change
			// is raised because GetImagePath appends a suffix for this flag.
			if (IsControlDeviceSize == true) {
				comboBoxCW.Enabled = true;
				comboBoxCH.Enabled = true;
				comboBoxCL.Enabled = true;
			} else {
				comboBoxCW.Enabled = false;
				comboBoxCH.Enabled = false;
				comboBoxCL.Enabled = false;
			}

			raise_ImageChanged(this, null);
		}
	}
}
