/*
 * Provides the settings page for a round duct branch fitting: main diameter D1, overall length L,
 * straight length L1, branch diameter D2, branch length L2, branch angle, a right/left orientation
 * pair and a T16 flag. Values move between the controls and three stores: application parameters
 * keyed by a caller prefix (AcquireParameters/UpdateParameters), a SettingsProvider handed to the
 * drawing code (GetSpotPartsParameters/SetSpotPartsParameters), and connection data filled from
 * picked points and entities (SelectedConnectPoints/SelectedEntity). radioButtonEntity selects
 * connect mode, and Arg.IsEdit locks placement, orientation and angle. UpdateEnabled keeps control
 * availability in step with both flags, and every change that affects the preview raises
 * ImageChanged.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// ダクト付属品：CtrlCircleBranchページのクラスを実装します。
	/// </summary>
	public class DuctCtrlCircleBranch : SpotPartsControl, IMoveFocusByEnterKey
    {
		/// <summary>
		/// Main diameter; IsValid requires it to be positive and at least as large as D2.
		/// </summary>
		private ComboBoxWithHeadline comboBoxD1;

		/// <summary>
		/// Branch diameter; the connect handlers clamp it so it never exceeds the main diameter.
		/// </summary>
		private ComboBoxWithHeadline comboBoxD2;

		private GroupBox groupBox1;

		private GroupBox groupBox4;

		private ComboBoxWithHeadline comboBoxSide2;

		/// <summary>
		/// Overall length L; UpdateEnabled disables it in connect mode unless editing, because
		/// SelectedConnectPoints derives it from the picked points.
		/// </summary>
		private ComboBoxWithHeadline comboBoxLength;

		private GroupBox groupBox;

		/// <summary>
		/// Its Checked state is the connect-mode flag returned by IsConnectMode.
		/// </summary>
		private RadioButton radioButtonEntity;

		private RadioButton radioButtonPoint;

		private Label label1;

		private Panel panel1;

		/// <summary>
		/// Together with flatButtonR this forms an exclusive orientation pair; every handler that
		/// sets one sets the other to the opposite value.
		/// </summary>
		private FlatButton flatButtonL;

		private FlatButton flatButtonR;

		private ComboBoxWithHeadline comboBoxL2;

		private ComboBoxWithHeadline comboBoxAngle;

		private ComboBoxWithHeadline comboBoxL1;

		/// <summary>
		/// Adds a ".T16" suffix to the image key and is saved and loaded under the "T16" key.
		/// </summary>
		private CheckBox checkBoxT16;

		private HelpIcon helpIconUseThicknessMoreThan15;
		private IContainer components;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DuctCtrlCircleBranch()
		{
			// The controls are created here first, so the font setup that follows runs on the
			// finished control tree.
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout, and the resources supply positions and text. flatButtonR and
		/// radioButtonPoint start checked, so a fresh page defaults to right-hand orientation in
		/// point mode. Only radioButtonEntity has a CheckedChanged handler, but because both radio
		/// buttons share one group box, switching either of them fires it.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCircleBranch));
			this.comboBoxD1 = new ComboBoxWithHeadline();
			this.comboBoxD2 = new ComboBoxWithHeadline();
			this.comboBoxLength = new ComboBoxWithHeadline();
			this.groupBox1 = new GroupBox();
			this.comboBoxL1 = new ComboBoxWithHeadline();
			this.groupBox4 = new GroupBox();
			this.comboBoxAngle = new ComboBoxWithHeadline();
			this.comboBoxL2 = new ComboBoxWithHeadline();
			this.label1 = new Label();
			this.groupBox = new GroupBox();
			this.panel1 = new Panel();
			this.flatButtonR = new FlatButton();
			this.flatButtonL = new FlatButton();
			this.radioButtonEntity = new RadioButton();
			this.radioButtonPoint = new RadioButton();
			this.checkBoxT16 = new CheckBox();
			this.helpIconUseThicknessMoreThan15 = new HelpIcon();
			this.groupBox1.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxD1
			// 
			resources.ApplyResources(this.comboBoxD1, "comboBoxD1");
			this.comboBoxD1.MaxLength = 23;
			this.comboBoxD1.Name = "comboBoxD1";
			this.comboBoxD1.Style = ValueBoxStyle.DropDown;
			this.comboBoxD1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxD2
			// 
			resources.ApplyResources(this.comboBoxD2, "comboBoxD2");
			this.comboBoxD2.MaxLength = 23;
			this.comboBoxD2.Name = "comboBoxD2";
			this.comboBoxD2.Style = ValueBoxStyle.DropDown;
			this.comboBoxD2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxLength
			// 
			resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
			this.comboBoxLength.MaxLength = 23;
			this.comboBoxLength.Name = "comboBoxLength";
			this.comboBoxLength.Style = ValueBoxStyle.DropDown;
			this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.comboBoxD1);
			this.groupBox1.Controls.Add(this.comboBoxL1);
			this.groupBox1.Controls.Add(this.comboBoxLength);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// comboBoxL1
			// 
			resources.ApplyResources(this.comboBoxL1, "comboBoxL1");
			this.comboBoxL1.MaxLength = 23;
			this.comboBoxL1.Name = "comboBoxL1";
			this.comboBoxL1.Style = ValueBoxStyle.DropDown;
			this.comboBoxL1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.comboBoxAngle);
			this.groupBox4.Controls.Add(this.comboBoxL2);
			this.groupBox4.Controls.Add(this.comboBoxD2);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// comboBoxAngle
			// 
			resources.ApplyResources(this.comboBoxAngle, "comboBoxAngle");
			this.comboBoxAngle.MaxLength = 23;
			this.comboBoxAngle.Name = "comboBoxAngle";
			this.comboBoxAngle.Style = ValueBoxStyle.DropDown;
			this.comboBoxAngle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxL2
			// 
			resources.ApplyResources(this.comboBoxL2, "comboBoxL2");
			this.comboBoxL2.MaxLength = 23;
			this.comboBoxL2.Name = "comboBoxL2";
			this.comboBoxL2.Style = ValueBoxStyle.DropDown;
			this.comboBoxL2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// groupBox
			// 
			resources.ApplyResources(this.groupBox, "groupBox");
			this.groupBox.Controls.Add(this.panel1);
			this.groupBox.Controls.Add(this.radioButtonEntity);
			this.groupBox.Controls.Add(this.radioButtonPoint);
			this.groupBox.Name = "groupBox";
			this.groupBox.TabStop = false;
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.flatButtonR);
			this.panel1.Controls.Add(this.flatButtonL);
			this.panel1.Name = "panel1";
			// 
			// flatButtonR
			// 
			resources.ApplyResources(this.flatButtonR, "flatButtonR");
			this.flatButtonR.ButtonImageKey = "Cmd.Parts.DuctCtrlCircleBranch.R";
			this.flatButtonR.Checked = true;
			this.flatButtonR.LargeImage = true;
			this.flatButtonR.Name = "flatButtonR";
			this.flatButtonR.ShowDisableChecked = true;
			this.flatButtonR.ShowImage = true;
			this.flatButtonR.ButtonClick += new System.EventHandler(this.flatButtonR_Click);
			// 
			// flatButtonL
			// 
			resources.ApplyResources(this.flatButtonL, "flatButtonL");
			this.flatButtonL.ButtonImageKey = "Cmd.Parts.DuctCtrlCircleBranch.L";
			this.flatButtonL.LargeImage = true;
			this.flatButtonL.Name = "flatButtonL";
			this.flatButtonL.ShowDisableChecked = true;
			this.flatButtonL.ShowImage = true;
			this.flatButtonL.ButtonClick += new System.EventHandler(this.flatButtonL_Click);
			// 
			// radioButtonEntity
			// 
			resources.ApplyResources(this.radioButtonEntity, "radioButtonEntity");
			this.radioButtonEntity.Name = "radioButtonEntity";
			this.radioButtonEntity.UseVisualStyleBackColor = true;
			this.radioButtonEntity.CheckedChanged += new System.EventHandler(this.radioButtonEntity_CheckedChanged);
			// 
			// radioButtonPoint
			// 
			resources.ApplyResources(this.radioButtonPoint, "radioButtonPoint");
			this.radioButtonPoint.Checked = true;
			this.radioButtonPoint.Name = "radioButtonPoint";
			this.radioButtonPoint.TabStop = true;
			this.radioButtonPoint.UseVisualStyleBackColor = true;
			// 
			// checkBoxT16
			// 
			resources.ApplyResources(this.checkBoxT16, "checkBoxT16");
			this.checkBoxT16.Name = "checkBoxT16";
			this.checkBoxT16.UseVisualStyleBackColor = true;
			this.checkBoxT16.CheckedChanged += new System.EventHandler(this.CheckBoxT16_CheckedChanged);
			// 
			// helpIconUseThicknessMoreThan15
			// 
			resources.ApplyResources(this.helpIconUseThicknessMoreThan15, "helpIconUseThicknessMoreThan15");
			this.helpIconUseThicknessMoreThan15.Name = "helpIconUseThicknessMoreThan15";
			this.helpIconUseThicknessMoreThan15.PageName = "DuctCtrlUseThicknessMoreThan15";
			// 
			// DuctCtrlCircleBranch
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.helpIconUseThicknessMoreThan15);
			this.Controls.Add(this.checkBoxT16);
			this.Controls.Add(this.groupBox);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox1);
			this.Name = "DuctCtrlCircleBranch";
			this.groupBox1.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox.ResumeLayout(false);
			this.groupBox.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// 初期データをセットする
		/// </summary>
		public override void OnInitializeCtrl()
		{
			// Any exception ends the fill at the step that threw and is ignored, leaving the later
			// controls as they were.
			try
			{
				// The diameter box gets items from two value lists in turn, so its choices combine
				// both.
				SetComboBoxItem(comboBoxD1, "Duct.Diameter");
				SetComboBoxItem(comboBoxD1, "Duct.Diameter2");
				// The length boxes get 800.0 for L and 400.0 for L1 and L2 as their third
				// argument.
				SetComboBoxItem(comboBoxLength, "Duct.Length", 800.0);
				SetComboBoxItem(comboBoxL1, "Duct.Length", 400.0);
				SetComboBoxItem(comboBoxD2, "Duct.Diameter");
				SetComboBoxItem(comboBoxD2, "Duct.Diameter2");
				SetComboBoxItem(comboBoxL2, "Duct.Length", 400.0);
				ValueList valueList = null;
				string key = "ElbowAngle";
				// If no "ElbowAngle" list exists, the angle box gets no items but still receives
				// the 90.0 value below.
				valueList = ValleLia.Application.ValueLists[key];
				if (null != valueList)
				{
					this.comboBoxAngle.Items.AddRange(valueList.GetValueArray());
				}
				this.comboBoxAngle.ValueDouble = 90.0;
				// An edited part keeps its placement and orientation, which SetSpotPartsParameters
				// takes from the entity's normal, so these inputs are locked.
				if (Arg.IsEdit)
				{
					this.radioButtonEntity.Enabled = false;
					this.radioButtonPoint.Enabled = false;
					this.flatButtonL.Enabled = false;
					this.flatButtonR.Enabled = false;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// 部材図面作成に必要なパラメータを取得する
		/// </summary>
		/// <returns>
		/// 部材図面作成に必要なパラメータ
		/// </returns>
		public override SettingsProvider GetSpotPartsParameters()
		{
			// Each value is written as the raw box text, so whatever the user typed is passed on
			// without parsing.
			SettingsProvider settingsProvider = new SettingsProvider();
			string text = "Duct_D1";
			settingsProvider.set_String(text, comboBoxD1.Text);
			string lengthKey = "Length";
			settingsProvider.set_String(lengthKey, comboBoxLength.Text);
			string straightLength1Key = "StraightLength1";
			settingsProvider.set_String(straightLength1Key, comboBoxL1.Text);
			string d2Key = "Duct_D2";
			settingsProvider.set_String(d2Key, comboBoxD2.Text);
			string straightLength2Key = "StraightLength2";
			settingsProvider.set_String(straightLength2Key, comboBoxL2.Text);
			// Orientation and angle are written only when creating a part. In edit mode these keys
			// are left out of the provider.
			if (!Arg.IsEdit)
			{
				if (flatButtonR.Checked)
				{
					settingsProvider.set_String("向き", "右");
				}
				else
				{
					settingsProvider.set_String("向き", "左");
				}
				string angleKey = "Angle";
				settingsProvider.set_String(angleKey, comboBoxAngle.Text);
			}
			string t16Key = "T16";
			settingsProvider.set_Boolean(t16Key, checkBoxT16.Checked);
			return settingsProvider;
		}

		/// <summary>
		/// 部材図面作成に必要なパラメータをセットする
		/// </summary>
		/// <param name="params">
		/// 部材図面作成に必要なパラメータ
		/// </param>
		public override void SetSpotPartsParameters(SettingsProvider @params)
		{
			// The orientation comes from the edited entity, which must be a PartsEntity or the
			// cast throws. A normal with positive Z selects left, and zero or negative Z selects
			// right.
			Point normal = ((PartsEntity)Arg.EditSelectEntityBase).Normal;
			if ((double)normal.Z > 0.0)
			{
				flatButtonR.Checked = false;
				flatButtonL.Checked = (!flatButtonR.Checked == true);
			}
			else
			{
				flatButtonR.Checked = true;
				flatButtonL.Checked = (!flatButtonR.Checked == true);
			}
			string key = "Duct_D1";
			// Each lookup passes the control's current value as the default, so a key missing from
			// the provider leaves that control unchanged.
			comboBoxD1.ValueDouble = @params.GetDouble(key, comboBoxD1.ValueDouble);
			string key2 = "Duct_D2";
			comboBoxD2.ValueDouble = @params.GetDouble(key2, comboBoxD2.ValueDouble);
			string key3 = "StraightLength1";
			comboBoxL1.ValueDouble = @params.GetDouble(key3, comboBoxL1.ValueDouble);
			string key4 = "StraightLength2";
			comboBoxL2.ValueDouble = @params.GetDouble(key4, comboBoxL2.ValueDouble);
			string key5 = "Length";
			comboBoxLength.ValueDouble = @params.GetDouble(key5, comboBoxLength.ValueDouble);
			string key6 = "Angle";
			comboBoxAngle.ValueDouble = @params.GetDouble(key6, comboBoxAngle.ValueDouble);
			string key7 = "T16";
			checkBoxT16.Checked = @params.GetBoolean(key7, checkBoxT16.Checked);
			// Refreshes the preview once after all values are set.
			raise_ImageChanged(null, null);
		}

		/// <summary>
		/// 視線方向を示すベクトルを取得する
		/// </summary>
		/// <returns>
		/// 視線方向を示すベクトル
		/// </returns>
		public override Matrix GetDefaultMatrix()
		{
			// In connect mode the result is always the 180-degree X rotation, whatever the
			// orientation buttons show. In point mode right gives that rotation and left gives the
			// identity.
			if (IsConnectMode())
			{
				return Matrix.RotationX(180.0);
			}
			if (flatButtonR.Checked)
			{
				return Matrix.RotationX(180.0);
			}
			return Matrix.Identity;
		}

		/// <summary>
		/// DBに登録するアイテムを取得
		/// </summary>
		/// <returns>
		/// DBに登録するアイテム
		/// </returns>
		public override PartsItem GetPartsItem()
		{
			// The item is looked up with D1 first and D2 second.
			List<double> list = new List<double>();
			list.Add(comboBoxD1.ValueDouble);
			list.Add(comboBoxD2.ValueDouble);
			return GetPartsItem(list.ToArray());
		}

		/// <summary>
		///  部品登録情報のロード
		/// </summary>
		/// <param name="prmKey">パラメータのキー</param>
		public override void AcquireParameters(string prmKey)
		{
			// Placement mode is stored under a fixed key shared with other spot parts, not under
			// prmKey, and defaults to point mode. Placement mode and angle are restored only
			// outside edit mode.
			if (!Arg.IsEdit)
			{
				this.radioButtonPoint.Checked = ValleLia.Application.Parameters.GetBoolean("Cmd.Parts.SpotParts.SetPoint", true);
				this.radioButtonEntity.Checked = (!this.radioButtonPoint.Checked == true);
				this.comboBoxAngle.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "Angle", this.comboBoxAngle.ValueDouble);
			}
			string key = "SelR";
			// Keys are the prefix plus a suffix; for example, prmKey "P" reads "PSelR". With no
			// stored value the right-hand orientation is chosen.
			this.flatButtonR.Checked = ValleLia.Application.Parameters.GetBoolean(prmKey + key, true);
			this.flatButtonL.Checked = (!this.flatButtonR.Checked == true);
			ComboBoxWithHeadline comboBoxWithHeadline = this.comboBoxD1;
			string key2 = "D1";
			this.comboBoxD1.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key2, comboBoxWithHeadline.ValueDouble);
			ComboBoxWithHeadline comboBoxWithHeadline2 = this.comboBoxD2;
			string key3 = "D2";
			this.comboBoxD2.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key3, comboBoxWithHeadline2.ValueDouble);
			ComboBoxWithHeadline comboBoxWithHeadline3 = this.comboBoxL1;
			string key4 = "L1";
			this.comboBoxL1.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key4, comboBoxWithHeadline3.ValueDouble);
			ComboBoxWithHeadline comboBoxWithHeadline4 = this.comboBoxL2;
			string key5 = "L2";
			this.comboBoxL2.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key5, comboBoxWithHeadline4.ValueDouble);
			ComboBoxWithHeadline comboBoxWithHeadline5 = this.comboBoxLength;
			string key6 = "Length";
			this.comboBoxLength.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key6, comboBoxWithHeadline5.ValueDouble);
			CheckBox checkBox = this.checkBoxT16;
			string key7 = "T16";
			this.checkBoxT16.Checked = ValleLia.Application.Parameters.GetBoolean(prmKey + key7, checkBox.Checked);
			// Syncs control availability with the restored mode and raises ImageChanged through
			// UpdateEnabled.
			UpdateEnabled();
		}

		/// <summary>
		///  部品登録情報のセーブ
		/// </summary>
		/// <param name="prmKey">パラメータのキー</param>
		public override void UpdateParameters(string prmKey)
		{
			// Mirrors AcquireParameters: placement mode and angle are saved only when creating a
			// part, so an edit session leaves the stored values untouched.
			if (!Arg.IsEdit)
			{
				RadioButton radioButton = this.radioButtonPoint;
				string name = "Cmd.Parts.SpotParts.SetPoint";
				ValleLia.Application.Parameters.set_Boolean(name, radioButton.Checked);
				ComboBoxWithHeadline comboBoxWithHeadlineAngle = this.comboBoxAngle;
				string key = "Angle";
				ValleLia.Application.Parameters.set_Double(prmKey + key, comboBoxWithHeadlineAngle.ValueDouble);
			}
			FlatButton flatButton = this.flatButtonR;
			string key2 = "SelR";
			ValleLia.Application.Parameters.set_Boolean(prmKey + key2, flatButton.Checked);
			ComboBoxWithHeadline comboBoxWithHeadline = this.comboBoxD1;
			string key3 = "D1";
			ValleLia.Application.Parameters.set_Double(prmKey + key3, comboBoxWithHeadline.ValueDouble);
			ComboBoxWithHeadline comboBoxWithHeadline2 = this.comboBoxD2;
			string key4 = "D2";
			ValleLia.Application.Parameters.set_Double(prmKey + key4, comboBoxWithHeadline2.ValueDouble);
			ComboBoxWithHeadline comboBoxWithHeadline3 = this.comboBoxL1;
			string key5 = "L1";
			ValleLia.Application.Parameters.set_Double(prmKey + key5, comboBoxWithHeadline3.ValueDouble);
			ComboBoxWithHeadline comboBoxWithHeadline4 = this.comboBoxL2;
			string key6 = "L2";
			ValleLia.Application.Parameters.set_Double(prmKey + key6, comboBoxWithHeadline4.ValueDouble);
			ComboBoxWithHeadline comboBoxWithHeadline5 = this.comboBoxLength;
			string key7 = "Length";
			ValleLia.Application.Parameters.set_Double(prmKey + key7, comboBoxWithHeadline5.ValueDouble);
			CheckBox checkBox = this.checkBoxT16;
			string key8 = "T16";
			ValleLia.Application.Parameters.set_Boolean(prmKey + key8, checkBox.Checked);
		}

		/// <summary>
		/// 入力パラメータのエラーチェック
		/// </summary>
		/// <returns>
		/// エラーがある場合に入力値をセットする部材図面の入力ボックス
		/// </returns>
		public override StringCollection IsValid()
		{
			// Works in two phases. Missing or non-positive fields are collected first and returned
			// on their own; only if all pass are the minimum lengths from DuctJoint checked.
			StringCollection stringCollection = new StringCollection();
			double minLength = 0.0;
			double minL2 = 0.0;
			double minL1 = 0.0;
			double spigot = 0.0;
			if (string.IsNullOrEmpty(this.comboBoxD1.Text) || this.comboBoxD1.ValueDouble <= 0.0)
			{
				stringCollection.Add("D1(直径)");
			}
			// The empty-text test applies only outside connect mode, while a non-positive value is
			// flagged in either mode.
			if ((!IsConnectMode() && string.IsNullOrEmpty(this.comboBoxLength.Text)) || this.comboBoxLength.ValueDouble <= 0.0)
			{
				stringCollection.Add("L(長さ)");
			}
			if (string.IsNullOrEmpty(this.comboBoxL1.Text) || this.comboBoxL1.ValueDouble <= 0.0)
			{
				stringCollection.Add("L1(長さ)");
			}
			// D2 is also flagged when it exceeds a positive D1. For example, D1 200 with D2 250
			// fails, while equal diameters pass.
			if (string.IsNullOrEmpty(this.comboBoxD2.Text) || this.comboBoxD2.ValueDouble <= 0.0 || (this.comboBoxD1.ValueDouble > 0.0 && this.comboBoxD1.ValueDouble < this.comboBoxD2.ValueDouble))
			{
				stringCollection.Add("D2(直径)");
			}
			if (string.IsNullOrEmpty(this.comboBoxL2.Text) || this.comboBoxL2.ValueDouble <= 0.0)
			{
				stringCollection.Add("L2(長さ)");
			}
			// The angle is checked only when creating a part, and the accepted range is 30 to 135
			// inclusive; for example, 135 passes and 136 fails.
			if (!Arg.IsEdit && (string.IsNullOrEmpty(this.comboBoxAngle.Text) || this.comboBoxAngle.ValueDouble < 30.0 || this.comboBoxAngle.ValueDouble > 135.0))
			{
				stringCollection.Add("A(角度)");
			}
			// The DuctJoint limits need all the values above, so it is not called while any basic
			// error exists.
			if (stringCollection.Count != 0)
			{
				return stringCollection;
			}
			ComboBoxWithHeadline comboBoxWithHeadline = this.comboBoxAngle;
			ComboBoxWithHeadline comboBoxWithHeadline2 = this.comboBoxL2;
			ComboBoxWithHeadline comboBoxWithHeadline3 = this.comboBoxL1;
			ComboBoxWithHeadline comboBoxWithHeadline4 = this.comboBoxLength;
			ComboBoxWithHeadline comboBoxWithHeadline5 = this.comboBoxD2;
			// Fills the minimums for L1 (minL1), L2 (minL2) and L (minLength), plus the spigot, from both
			// diameters, the lengths and the angle.
			DuctJoint.GetLimitValueCircleBranch(this.comboBoxD1.ValueDouble, comboBoxWithHeadline5.ValueDouble, comboBoxWithHeadline4.ValueDouble, comboBoxWithHeadline3.ValueDouble, comboBoxWithHeadline2.ValueDouble, comboBoxWithHeadline.ValueDouble, ref minL1, ref minL2, ref minLength, ref spigot, 0);
			// The minimum is rounded up for display; for example, a minimum of 123.2 is reported
			// as 124. The L2 minimum is skipped in connect mode.
			if (!IsConnectMode() && this.comboBoxL2.ValueDouble < minL2)
			{
				string item = "L2(長さ):最小 " + System.Math.Ceiling(minL2);
				stringCollection.Add(item);
			}
			// An L1 failure returns at once, so an L minimum is never reported together with it,
			// though an L2 message may already be present.
			if (this.comboBoxL1.ValueDouble < minL1)
			{
				string item2 = "L1(長さ):最小 " + System.Math.Ceiling(minL1);
				stringCollection.Add(item2);
				return stringCollection;
			}
			if (!IsConnectMode() && this.comboBoxLength.ValueDouble < minLength)
			{
				string item3 = "L(長さ):最小 " + System.Math.Ceiling(minLength);
				stringCollection.Add(item3);
				return stringCollection;
			}
			return stringCollection;
		}

		/// <summary>
		/// 3D表示のZoomの位置情報のファイルのキーを取得する
		/// </summary>
		/// <returns>
		/// ファイルのキー
		/// </returns>
		public override string GetImagePath()
		{
			// For example, a base key "K" with left orientation and T16 checked becomes "K.L.T16".
			string text = base.GetImagePath();
			text = ((!this.flatButtonR.Checked) ? (text + ".L") : (text + ".R"));
			if (this.checkBoxT16.Checked)
			{
				text += ".T16";
			}
			return text;
		}

		/// <summary>
		/// 入力値によって移動するカーソルフォーカスのグループを設定する
		/// </summary>
		/// <param name="list">
		/// グループ管理クラス
		/// </param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// All six boxes share group 0, so Enter moves through them in this order.
			list.Add(this.comboBoxD1 , 0);
			list.Add(this.comboBoxLength , 0);
			list.Add(this.comboBoxL1 , 0);
			list.Add(this.comboBoxD2 , 0);
			list.Add(this.comboBoxL2 , 0);
			list.Add(this.comboBoxAngle , 0);
		}

		public override bool IsConnectMode()
		{
			return this.radioButtonEntity.Checked;
		}

		/// <summary>
		/// Three picks are expected, matching ports 0 to 2 in SelectedEntity and the point indices
		/// used in SelectedConnectPoints.
		/// </summary>
		public override int GetConnectItemCount()
		{
			return 3;
		}

		public override void SelectedConnectPoints(List<Point> points, Point baseVector, SettingsProvider ductParam)
		{
            Point val;
            // The angle comes from ductParam (default 90.0) and is normalised with Angle.Revise360
            // before use.
            double angle = Angle.Revise360(ductParam.GetDouble("Angle", 90.0));
            // The branch is derived only when a third point exists: points[0] starts the main run
            // and points[2] ends the branch.
            if (points.Count > 2)
            {
                Point val3 = default(Point);
                val = points[0];
                Point val4 = points[2] - val;
                // When the branch end lies on the left of baseVector in XY, the angle sign flips,
                // which mirrors the rotation below to that side.
                if (baseVector.IsLeftVectorXY(val4))
                {
                    angle *= -1.0;
                }
                // The branch line runs through points[2] along baseVector rotated about Z, and it
                // meets the main line from points[0] at the junction val3. For example, with
                // baseVector along +X, points[0] at the origin, points[2] at (300, 200) and angle
                // 90, the junction is (300, 0) and L2 is 200.
                Matrix val5 = Matrix.RotationV(Point.ZVector, 0.0 - angle);
                Point val6 = baseVector * val5;
                Point val7 = points[2] + val6;
                Point val8 = points[2];
                Point val9 = points[0] + baseVector;
                Line.GetCrossPointXY(points[0], val9, val8, val7, ref val3);
                val = points[0];
                Point val10 = val3 - val;
                string key3 = "StraightLength1";
                // L1 is the junction offset from points[0], reduced with ComponentsOfVector
                // against baseVector.
                ductParam.set_Double(key3, val10.ComponentsOfVector(baseVector));
                val8 = points[2];
                string key4 = "StraightLength2";
                ductParam.set_Double(key4, val3.DistanceXY(val8));
            }
            // With two or more points the overall length comes from the second point in the same
            // way. With fewer points nothing is written.
            if (points.Count > 1)
            {
                val = points[0];
                Point val11 = points[1] - val;
                string key5 = "Length";
                ductParam.set_Double(key5, val11.ComponentsOfVector(baseVector));
            }
        }

		public override bool SelectedEntity(ChainedItem item, int no, Point baseVector, Point normal, SettingsProvider ductParam)
		{
            // Both the base direction and, for port 2, the picked item's direction are moved into
            // a plane built from the normal, so the branch angle is measured in that plane.
            Point normal2 = normal.Vertical();
            Matrix m = Matrix.ToPlane(normal, normal2);
            Point point = baseVector * m;
            Point point2 = default(Point);
            if (no == 2)
            {
                if (item != null)
                {
                    point2 = item.Vector * m;
                }
                else
                {
                    string key = "Angle";
                    ductParam.set_Double(key, this.comboBoxAngle.ValueDouble);
                }
            }
            // A connected round duct supplies the diameter for its port, and the ConnectedN flags
            // record which ports are attached.
            if (item != null && item.Size.IsCircleDuctCategory())
            {
                Size val = item.Size;
                int portNo = no;
                if (portNo != 0)
                {
                    if (portNo != 1)
                    {
                        if (portNo == 2)
                        {
                            string key2 = "Duct_D2";
                            ductParam.set_Double(key2, val.Value1);
                            ductParam.set_Boolean("Connected3", true);
                            // The branch angle is the supplement of the angle between the two
                            // directions; for example, 60 degrees between them gives 120.
                            double angle = 180.0 - point.AngleXY(point2);
                            ductParam.set_Double("Angle", angle);
                        }
                    }
                    else
                    {
                        string key3 = "Duct_D1";
                        ductParam.set_Double(key3, val.Value1);
                        ductParam.set_Boolean("Connected2", true);
                    }
                }
                else
                {
                    // Port 0 also keeps a backup copy in Duct_D1Bak and clamps D2 to the picked
                    // diameter. For example, a 150 pick with a D2 box value of 200 stores D2 as
                    // 150.
                    string key4 = "Duct_D1";
                    ductParam.set_Double(key4, val.Value1);
                    string key5 = "Duct_D1Bak";
                    ductParam.set_Double(key5, val.Value1);
                    double valueDouble = this.comboBoxD2.ValueDouble;
                    if (val.Value1 < valueDouble)
                    {
                        string key6 = "Duct_D2";
                        ductParam.set_Double(key6, val.Value1);
                    }
                    else
                    {
                        ductParam.set_Double("Duct_D2", valueDouble);
                    }
                    ductParam.set_Boolean("Connected1", true);
                }
            }
            else
            {
                // Without a round duct at the port, the values fall back to the boxes or earlier
                // picks.
                switch (no)
                {
                    case 0:
                        {
                            string key10 = "Duct_D1";
                            ductParam.set_String(key10, this.comboBoxD1.Text);
                            ductParam.set_Boolean("Connected1", false);
                            break;
                        }
                    case 1:
                        {
                            ductParam.set_Boolean("Connected2", false);
                            // If port 0 is connected, its backed-up diameter takes priority over
                            // anything port 1 wrote. If no backup exists, the D1 box text is used.
                            if (ductParam.GetBoolean("Connected1", false))
                            {
                                string text = "Duct_D1Bak";
                                string key7 = "Duct_D1";
                                ductParam.set_String(key7, ductParam.GetString(text, comboBoxD1.Text));
                            }
                            break;
                        }
                    case 2:
                        {
                            string key8 = "Duct_D1";
                            // D2 is clamped to the D1 already in ductParam, or to the box value if
                            // none is set.
                            double d1 = ductParam.GetDouble(key8, this.comboBoxD1.ValueDouble);
                            double d2 = (double)this.comboBoxD2.ValueDouble;
                            if (d1 < d2)
                            {
                                ductParam.set_Double("Duct_D2", d1);
                            }
                            else
                            {
                                ductParam.set_Double("Duct_D2", d2);
                            }
                            ductParam.set_Boolean("Connected3", false);
                            break;
                        }
                }
            }
            return true;
        }

		public override bool IsReverseLeftSide()
		{
			return true;
		}

		public override int GetConnectAlignmentIndex()
		{
			return 0;
		}

		/// <summary>
		/// Connect mode disables orientation and L2 but leaves the angle box in its previous state.
		/// Edit mode disables orientation and angle.
		/// </summary>
		private void UpdateEnabled()
		{
			if (IsConnectMode())
			{
				flatButtonR.Enabled = false;
				flatButtonL.Enabled = false;
				comboBoxL2.Enabled = false;
			}
			else if (Arg.IsEdit)
			{
				flatButtonR.Enabled = false;
				flatButtonL.Enabled = false;
				comboBoxAngle.Enabled = false;
				comboBoxL2.Enabled = true;
			}
			else
			{
				flatButtonR.Enabled = true;
				flatButtonL.Enabled = true;
				comboBoxAngle.Enabled = true;
				comboBoxL2.Enabled = true;
			}
			// The overall length is disabled only when connect mode is on and the part is not
			// being edited.
			if (IsConnectMode() && !Arg.IsEdit)
			{
				comboBoxLength.Enabled = false;
			}
			else
			{
				comboBoxLength.Enabled = true;
			}
			raise_ImageChanged(this, null);
		}

		private void flatButtonL_Click(object sender, EventArgs e)
		{
			// Both buttons are set so the pair stays exclusive; the preview is refreshed because
			// GetImagePath and GetDefaultMatrix read this state.
			flatButtonL.Checked = true;
			flatButtonR.Checked = false;
			raise_ImageChanged(null, null);
		}

		private void flatButtonR_Click(object sender, EventArgs e)
		{
			flatButtonL.Checked = false;
			flatButtonR.Checked = true;
			raise_ImageChanged(null, null);
		}

		private void radioButtonEntity_CheckedChanged(object sender, EventArgs e)
		{
			// This runs on both check and uncheck, so any mode switch resets the matrix, since
			// GetDefaultMatrix depends on the mode, and then refreshes control availability.
			ResetMatrix();
			UpdateEnabled();
		}

		private void CheckBoxT16_CheckedChanged(object sender, EventArgs e)
		{
			// The T16 flag changes the image key, so the preview is refreshed.
			raise_ImageChanged(null, null);
		}
	}
}
