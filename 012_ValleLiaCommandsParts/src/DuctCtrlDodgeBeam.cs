/*
 * Provides a WinForms input panel for a rectangular duct spot part with three section sizes, a
 * total length split into end lengths, a straight length, two optional A lengths, and two height
 * offsets. Values move in three ways: into and out of a part SettingsProvider through
 * GetSpotPartsParameters and SetSpotPartsParameters, to and from prefixed stored Parameters
 * through AcquireParameters and UpdateParameters, and into a duct parameter set when the user
 * picks points or entities. The noUpdate flag, shared by the TextChanged handlers, blocks values
 * from cascading between boxes while they are filled in bulk. The constructor leaves it true, so
 * OnInitializeCtrl can fill the lists without side effects, and only a load method turns the
 * linkage on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Databases;
using static ValleLia.Application;
using Label = System.Windows.Forms.Label;
using Point = ValleLia.Math.Point;
namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// Implements IMoveFocusByEnterKey through MoveFocusByEnterKey, which lists the value boxes in
	/// Enter-key order.
	/// </summary>
	public class DuctCtrlDodgeBeam : SpotPartsControl, IMoveFocusByEnterKey
	{
		
		/// <summary>
		/// W1 and H1 are always the governing section. W2/H2 and W3/H3 count as separate values
		/// only when checkBoxW2 or checkBoxW3 is checked; otherwise the exported parameters copy
		/// W1/H1 into them.
		/// </summary>
		private ComboBoxWithHeadline comboBoxW1;
		private ComboBoxWithHeadline comboBoxZ1;
		private ComboBoxWithHeadline comboBoxLength;
		private GroupBox groupBox3;
		private GroupBox groupBox1;
		private ComboBoxWithHeadline comboBoxH1;
		private ComboBoxWithHeadline comboBoxStraight;
		private ComboBoxWithHeadline comboBoxL1;
		private GroupBox groupBox4;
		private Label labelA2;
		private ComboBoxWithHeadline comboBoxL2;
		/// <summary>
		/// When unchecked, W2/H2 are disabled and every exporting method substitutes W1/H1 for
		/// them.
		/// </summary>
		private CheckBox checkBoxW2;
		private ComboBoxWithHeadline comboBoxW2;
		private ComboBoxWithHeadline comboBoxH2;
		private ComboBoxWithHeadline comboBoxA2;
		private ComboBoxWithHeadline comboBoxA1;
		private ComboBoxWithHeadline comboBoxZ2;
		private GroupBox groupBox2;
		private CheckBox checkBoxW3;
		private ComboBoxWithHeadline comboBoxW3;
		private ComboBoxWithHeadline comboBoxH3;
		/// <summary>
		/// When checked in point mode, A1/A2 are enabled and IsValid requires L to equal L1 + S +
		/// L2 + A1 + A2 exactly.
		/// </summary>
		private CheckBox checkBoxA;
		private GroupBox groupBox;
		/// <summary>
		/// Checking this button turns on connect mode (IsConnectMode). Point mode is the designer
		/// default.
		/// </summary>
		private RadioButton radioButtonEntity;
		private RadioButton radioButtonPoint;
		private Label label1;
		private Label label2;
		/// <summary>
		/// Adds ".T16" to the image path and raises an image change when toggled.
		/// </summary>
		private CheckBox checkBoxT16;
		private ValleLia.Forms.Controls.HelpIcon helpIconUseThicknessMoreThan15;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// While true, the handlers that copy or rebalance values between boxes return at once, so
		/// bulk assignments do not overwrite each other.
		/// </summary>
		private bool noUpdate;			// Updateを行わないように制御

		
		public DuctCtrlDodgeBeam()
		{
			this.InitializeComponent();

			DpiHelper.SetupDefaultFont( this );
			
			// Stays true through OnInitializeCtrl, so filling the lists does not copy W1 into
			// W2/W3 or recompute A1/A2. AcquireParameters or SetSpotPartsParameters clears it.
			noUpdate = true;
		}
		

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlDodgeBeam));
			this.comboBoxW1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxZ1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.labelA2 = new System.Windows.Forms.Label();
			this.comboBoxA2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.checkBoxA = new System.Windows.Forms.CheckBox();
			this.comboBoxStraight = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxA1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.comboBoxL1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxH1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxL2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.checkBoxW2 = new System.Windows.Forms.CheckBox();
			this.comboBoxW2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxZ2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxH2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.checkBoxW3 = new System.Windows.Forms.CheckBox();
			this.comboBoxW3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxH3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.radioButtonEntity = new System.Windows.Forms.RadioButton();
			this.radioButtonPoint = new System.Windows.Forms.RadioButton();
			this.checkBoxT16 = new System.Windows.Forms.CheckBox();
			this.helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxW1
			// 
			resources.ApplyResources(this.comboBoxW1, "comboBoxW1");
			this.comboBoxW1.MaxLength = 23;
			this.comboBoxW1.Name = "comboBoxW1";
			this.comboBoxW1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxW1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxW1.TextChanged += new System.EventHandler(this.comboBoxW1_TextChanged);
			// 
			// comboBoxZ1
			// 
			resources.ApplyResources(this.comboBoxZ1, "comboBoxZ1");
			this.comboBoxZ1.MaxLength = 23;
			this.comboBoxZ1.Name = "comboBoxZ1";
			this.comboBoxZ1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxZ1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxZ1.TextChanged += new System.EventHandler(this.comboBoxZ1_TextChanged);
			// 
			// comboBoxLength
			// 
			resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
			this.comboBoxLength.MaxLength = 23;
			this.comboBoxLength.Name = "comboBoxLength";
			this.comboBoxLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxLength.TextChanged += new System.EventHandler(this.comboBoxLength_TextChanged);
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.labelA2);
			this.groupBox3.Controls.Add(this.comboBoxA2);
			this.groupBox3.Controls.Add(this.checkBoxA);
			this.groupBox3.Controls.Add(this.comboBoxStraight);
			this.groupBox3.Controls.Add(this.comboBoxA1);
			this.groupBox3.Controls.Add(this.comboBoxLength);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// labelA2
			// 
			resources.ApplyResources(this.labelA2, "labelA2");
			this.labelA2.Name = "labelA2";
			// 
			// comboBoxA2
			// 
			resources.ApplyResources(this.comboBoxA2, "comboBoxA2");
			this.comboBoxA2.MaxLength = 23;
			this.comboBoxA2.Name = "comboBoxA2";
			this.comboBoxA2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxA2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxA2.TextChanged += new System.EventHandler(this.comboBoxA2_TextChanged);
			// 
			// checkBoxA
			// 
			resources.ApplyResources(this.checkBoxA, "checkBoxA");
			this.checkBoxA.Name = "checkBoxA";
			this.checkBoxA.UseVisualStyleBackColor = true;
			this.checkBoxA.CheckedChanged += new System.EventHandler(this.checkBoxA_CheckedChanged);
			// 
			// comboBoxStraight
			// 
			resources.ApplyResources(this.comboBoxStraight, "comboBoxStraight");
			this.comboBoxStraight.MaxLength = 23;
			this.comboBoxStraight.Name = "comboBoxStraight";
			this.comboBoxStraight.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxStraight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxStraight.TextChanged += new System.EventHandler(this.comboBoxStraight_TextChanged);
			// 
			// comboBoxA1
			// 
			resources.ApplyResources(this.comboBoxA1, "comboBoxA1");
			this.comboBoxA1.MaxLength = 23;
			this.comboBoxA1.Name = "comboBoxA1";
			this.comboBoxA1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxA1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxA1.TextChanged += new System.EventHandler(this.comboBoxA1_TextChanged);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.comboBoxW1);
			this.groupBox1.Controls.Add(this.comboBoxL1);
			this.groupBox1.Controls.Add(this.comboBoxH1);
			this.groupBox1.Controls.Add(this.comboBoxZ1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// comboBoxL1
			// 
			resources.ApplyResources(this.comboBoxL1, "comboBoxL1");
			this.comboBoxL1.MaxLength = 23;
			this.comboBoxL1.Name = "comboBoxL1";
			this.comboBoxL1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxL1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxL1.TextChanged += new System.EventHandler(this.comboBoxL1_TextChanged);
			// 
			// comboBoxH1
			// 
			resources.ApplyResources(this.comboBoxH1, "comboBoxH1");
			this.comboBoxH1.MaxLength = 23;
			this.comboBoxH1.Name = "comboBoxH1";
			this.comboBoxH1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxH1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxH1.TextChanged += new System.EventHandler(this.comboBoxH1_TextChanged);
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.label1);
			this.groupBox4.Controls.Add(this.comboBoxL2);
			this.groupBox4.Controls.Add(this.checkBoxW2);
			this.groupBox4.Controls.Add(this.comboBoxW2);
			this.groupBox4.Controls.Add(this.comboBoxZ2);
			this.groupBox4.Controls.Add(this.comboBoxH2);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// comboBoxL2
			// 
			resources.ApplyResources(this.comboBoxL2, "comboBoxL2");
			this.comboBoxL2.MaxLength = 23;
			this.comboBoxL2.Name = "comboBoxL2";
			this.comboBoxL2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxL2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxL2.TextChanged += new System.EventHandler(this.comboBoxL2_TextChanged);
			// 
			// checkBoxW2
			// 
			resources.ApplyResources(this.checkBoxW2, "checkBoxW2");
			this.checkBoxW2.Name = "checkBoxW2";
			this.checkBoxW2.UseVisualStyleBackColor = true;
			this.checkBoxW2.CheckedChanged += new System.EventHandler(this.checkBoxW2_CheckedChanged);
			// 
			// comboBoxW2
			// 
			resources.ApplyResources(this.comboBoxW2, "comboBoxW2");
			this.comboBoxW2.MaxLength = 23;
			this.comboBoxW2.Name = "comboBoxW2";
			this.comboBoxW2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxZ2
			// 
			resources.ApplyResources(this.comboBoxZ2, "comboBoxZ2");
			this.comboBoxZ2.MaxLength = 23;
			this.comboBoxZ2.Name = "comboBoxZ2";
			this.comboBoxZ2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxZ2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxH2
			// 
			resources.ApplyResources(this.comboBoxH2, "comboBoxH2");
			this.comboBoxH2.MaxLength = 23;
			this.comboBoxH2.Name = "comboBoxH2";
			this.comboBoxH2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxH2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.checkBoxW3);
			this.groupBox2.Controls.Add(this.comboBoxW3);
			this.groupBox2.Controls.Add(this.comboBoxH3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// checkBoxW3
			// 
			resources.ApplyResources(this.checkBoxW3, "checkBoxW3");
			this.checkBoxW3.Name = "checkBoxW3";
			this.checkBoxW3.UseVisualStyleBackColor = true;
			this.checkBoxW3.CheckedChanged += new System.EventHandler(this.checkBoxW3_CheckedChanged);
			// 
			// comboBoxW3
			// 
			resources.ApplyResources(this.comboBoxW3, "comboBoxW3");
			this.comboBoxW3.MaxLength = 23;
			this.comboBoxW3.Name = "comboBoxW3";
			this.comboBoxW3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxW3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxH3
			// 
			resources.ApplyResources(this.comboBoxH3, "comboBoxH3");
			this.comboBoxH3.MaxLength = 23;
			this.comboBoxH3.Name = "comboBoxH3";
			this.comboBoxH3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxH3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// groupBox
			// 
			resources.ApplyResources(this.groupBox, "groupBox");
			this.groupBox.Controls.Add(this.radioButtonEntity);
			this.groupBox.Controls.Add(this.radioButtonPoint);
			this.groupBox.Name = "groupBox";
			this.groupBox.TabStop = false;
			// 
			// radioButtonEntity
			// 
			resources.ApplyResources(this.radioButtonEntity, "radioButtonEntity");
			this.radioButtonEntity.Name = "radioButtonEntity";
			this.radioButtonEntity.UseVisualStyleBackColor = true;
			// 
			// radioButtonPoint
			// 
			resources.ApplyResources(this.radioButtonPoint, "radioButtonPoint");
			this.radioButtonPoint.Checked = true;
			this.radioButtonPoint.Name = "radioButtonPoint";
			this.radioButtonPoint.TabStop = true;
			this.radioButtonPoint.UseVisualStyleBackColor = true;
			this.radioButtonPoint.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// checkBoxT16
			// 
			resources.ApplyResources(this.checkBoxT16, "checkBoxT16");
			this.checkBoxT16.Name = "checkBoxT16";
			this.checkBoxT16.UseVisualStyleBackColor = true;
			this.checkBoxT16.CheckedChanged += new System.EventHandler(this.checkBoxT16_CheckedChanged);
			// 
			// helpIconUseThicknessMoreThan15
			// 
			resources.ApplyResources(this.helpIconUseThicknessMoreThan15, "helpIconUseThicknessMoreThan15");
			this.helpIconUseThicknessMoreThan15.Name = "helpIconUseThicknessMoreThan15";
			this.helpIconUseThicknessMoreThan15.PageName = "DuctCtrlUseThicknessMoreThan15";
			// 
			// DuctCtrlDodgeBeam
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.helpIconUseThicknessMoreThan15);
			this.Controls.Add(this.checkBoxT16);
			this.Controls.Add(this.groupBox);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox3);
			this.Name = "DuctCtrlDodgeBeam";
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox.ResumeLayout(false);
			this.groupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
			
		}

		#endregion

		/// <summary>
		/// 初期化処理を行います。
		/// </summary>
		public override void OnInitializeCtrl()
		{
			// Any exception while filling the lists is swallowed, which leaves the boxes with
			// whatever entries they already had.
			try {
					// In edit mode the placement method is fixed, so both radio buttons are
					// locked.
					if (Arg.IsEdit)
					{
						radioButtonPoint.Enabled = false;
						radioButtonEntity.Enabled = false;
					}

					// The two-argument form is used for the width and height boxes. Lengths and
					// offsets pass an extra number to SetComboBoxItem.
					SetComboBoxItem( comboBoxW1, "Duct.Width" );
					SetComboBoxItem( comboBoxH1, "Duct.Height" );
					SetComboBoxItem( comboBoxL1, "Duct.StraightLength", 200.0 );
					SetComboBoxItem( comboBoxZ1, "Duct.Offset", 200.0 );

					SetComboBoxItem( comboBoxW2, "Duct.Width" );
					SetComboBoxItem( comboBoxH2, "Duct.Height" );
					SetComboBoxItem( comboBoxL2, "Duct.StraightLength", 200.0 );
					SetComboBoxItem( comboBoxZ2, "Duct.Offset", 200.0 );
						
					SetComboBoxItem( comboBoxW3, "Duct.Width" );
					SetComboBoxItem( comboBoxH3, "Duct.Height" );

					SetComboBoxItem( comboBoxLength, "Duct.Length", 1800.0 );
					SetComboBoxItem( comboBoxStraight, "Duct.StraightLength", 400.0 );

					SetComboBoxItem( comboBoxA1, "Duct.StraightLength", 500.0 );
					SetComboBoxItem( comboBoxA2, "Duct.StraightLength", 500.0 );
			}
			catch (Exception) {
			}
		}

		/// <summary>
		/// 入力値からパーツのパラメータを取得します
		/// </summary>
		/// <returns>パラメータ</returns>
		public override SettingsProvider GetSpotPartsParameters()
		{
			// Returns a fresh provider that always holds all three sections. For example, with
			// W1=300, H1=200 and checkBoxW2 off, Duct_W2=300 and Duct_H2=200 whatever the W2/H2
			// boxes show.
			SettingsProvider retSettings = new SettingsProvider();
			{
				const string key = "Duct_H1";
				retSettings.set_Double(key, comboBoxH1.ValueDouble);
			}
			{
				const string key = "Duct_W1";
				retSettings.set_Double(key, comboBoxW1.ValueDouble);
			}
			if (checkBoxW2.Checked) {
				const string key = "Duct_H2";
				retSettings.set_Double(key, comboBoxH2.ValueDouble);
			}
			else {
				const string key = "Duct_H2";
				retSettings.set_Double(key, comboBoxH1.ValueDouble);
			}
			if (checkBoxW2.Checked) {
				const string key = "Duct_W2";
				retSettings.set_Double(key, comboBoxW2.ValueDouble);
			}
			else {
				const string key = "Duct_W2";
				retSettings.set_Double(key, comboBoxW1.ValueDouble);
			}
			if (checkBoxW3.Checked) {
				const string key = "Duct_H3";
				retSettings.set_Double(key, comboBoxH3.ValueDouble);
			}
			else {
				const string key = "Duct_H3";
				retSettings.set_Double(key, comboBoxH1.ValueDouble);
			}
			if (checkBoxW3.Checked) {
				const string key = "Duct_W3";
				retSettings.set_Double(key, comboBoxW3.ValueDouble);
			}
			else {
				const string key = "Duct_W3";
				retSettings.set_Double(key, comboBoxW1.ValueDouble);
			}
			{
				const string key = "Length";
				retSettings.set_Double(key, comboBoxLength.ValueDouble);
			}
			{
				const string key = "StraightLength";
				retSettings.set_Double(key, comboBoxStraight.ValueDouble);
			}
			{
				const string key = "Length1";
				retSettings.set_Double(key, comboBoxL1.ValueDouble);
			}
			{
				const string key = "Length2";
				retSettings.set_Double(key, comboBoxL2.ValueDouble);
			}
			{
				const string key = "Z1";
				retSettings.set_Double(key, comboBoxZ1.ValueDouble);
			}
			{
				const string key = "Z2";
				retSettings.set_Double(key, comboBoxZ2.ValueDouble);
			}
			{
				// UseA, A1 and A2 are written whether or not the A option or connect mode is
				// active. Consumers must check UseA themselves.
				const string key = "UseA";
				retSettings.set_Boolean(key, checkBoxA.Checked);
			}
			{
				const string key = "A1";
				retSettings.set_Double(key, comboBoxA1.ValueDouble);
			}
			{
				const string key = "A2";
				retSettings.set_Double(key, comboBoxA2.ValueDouble);
			}
			{
				const string key = "T16";
				retSettings.set_Boolean(key, checkBoxT16.Checked);
			}
			return retSettings;
		}
		
		public override void SetSpotPartsParameters(SettingsProvider @params)
		{
			// Stops the W1/H1/Z1 handlers from overwriting W2/H2/Z2, and stops the A handlers from
			// rebalancing, while the stored values are written one by one.
			noUpdate = true;
			
			{
				const string key = "Duct_H1";
				comboBoxH1.ValueDouble = @params.GetDouble(key, comboBoxH1.ValueDouble);
			}
			{
				const string key = "Duct_W1";
				comboBoxW1.ValueDouble = @params.GetDouble(key, comboBoxW1.ValueDouble);
			}
			{
				const string key = "Duct_H2";
				comboBoxH2.ValueDouble = @params.GetDouble(key, comboBoxH2.ValueDouble);
			}
			{
				const string key = "Duct_W2";
				comboBoxW2.ValueDouble = @params.GetDouble(key, comboBoxW2.ValueDouble);
			}
			{
				const string key = "Duct_H3";
				comboBoxH3.ValueDouble = @params.GetDouble(key, comboBoxH3.ValueDouble);
			}
			{
				const string key = "Duct_W3";
				comboBoxW3.ValueDouble = @params.GetDouble(key, comboBoxW3.ValueDouble);
			}
			{
				const string key = "Length";
				comboBoxLength.ValueDouble = @params.GetDouble(key, comboBoxLength.ValueDouble);
			}
			{
				const string key = "StraightLength";
				comboBoxStraight.ValueDouble = @params.GetDouble(key, comboBoxStraight.ValueDouble);
			}
			{
				const string key = "Length1";
				comboBoxL1.ValueDouble = @params.GetDouble(key, comboBoxL1.ValueDouble);
			}
			{
				const string key = "Length2";
				comboBoxL2.ValueDouble = @params.GetDouble(key, comboBoxL2.ValueDouble);
			}
			{
				const string key = "Z1";
				comboBoxZ1.ValueDouble = @params.GetDouble(key, comboBoxZ1.ValueDouble);
			}
			{
				const string key = "Z2";
				comboBoxZ2.ValueDouble = @params.GetDouble(key, comboBoxZ2.ValueDouble);
			}
			{
				const string key = "UseA";
				checkBoxA.Checked = @params.GetBoolean(key, checkBoxA.Checked);
			}
			{
				const string key = "A1";
				comboBoxA1.ValueDouble = @params.GetDouble(key, comboBoxA1.ValueDouble);
			}
			{
				const string key = "A2";
				comboBoxA2.ValueDouble = @params.GetDouble(key, comboBoxA2.ValueDouble);
			}

			// The check boxes are not stored in this provider. They are inferred from exact
			// equality of the sections, so H1=200, H2=200, W1=300, W2=400 checks checkBoxW2.
			checkBoxW2.Checked = (comboBoxH1.ValueDouble != comboBoxH2.ValueDouble || comboBoxW1.ValueDouble != comboBoxW2.ValueDouble);
			checkBoxW3.Checked = (comboBoxH1.ValueDouble != comboBoxH3.ValueDouble || comboBoxW1.ValueDouble != comboBoxW3.ValueDouble);

			{
				const string key = "T16";
				checkBoxT16.Checked = @params.GetBoolean(key, checkBoxT16.Checked);
			}
			
			// Cleared before the enable update so that the boxes react normally to the user from
			// here on.
			noUpdate = false;
			UpdateControlEnable();
		}
		
		
		
		/// <summary>
		/// ダクトアイテムを取得します
		/// </summary>
		/// <returns>ダクトアイテム</returns>
		public override ValleLia.Databases.PartsItem GetPartsItem()
		{
			// Only W1 then H1 are passed to the base lookup, so the parts item depends on the
			// first section alone.
			List<double> prm = new List<double>();
			prm.Add( comboBoxW1.ValueDouble );
			prm.Add( comboBoxH1.ValueDouble );
			return GetPartsItem( prm.ToArray() );
		}
		
		
		
		/// <summary>
		/// Keys here are prmKey plus short names (L1, W2 and so on), which differ from the part
		/// keys (Length1, Duct_W2). The SetPoint key is global, not prefixed. noUpdate is not set
		/// here; right after construction it is still true, so the values below do not cascade.
		/// </summary>
		public override void AcquireParameters( string prmKey )
		{
			// === キーを元にレジストリからコントロールを初期化する ===

			if (!Arg.IsEdit) {
				const string key = "Cmd.Parts.SpotParts.SetPoint";
				// Defaults to point mode when nothing is stored. The entity button is set as the
				// opposite so that exactly one stays checked.
				radioButtonPoint.Checked = Parameters.GetBoolean(key, true);
				radioButtonEntity.Checked = !radioButtonPoint.Checked;
			}

			{
				// Check boxes are restored before the values. Their CheckedChanged handlers
				// refresh the enabled states as they change.
				const string key = "UseW2";
				checkBoxW2.Checked = Parameters.GetBoolean( prmKey + key, false );
			}
			{
				const string key = "UseW3";
				checkBoxW3.Checked = Parameters.GetBoolean( prmKey + key, false );
			}
			{
				const string key = "UseA";
				checkBoxA.Checked = Parameters.GetBoolean( prmKey + key, false );
			}
			{
				const string key = "W1";
				comboBoxW1.ValueDouble = Parameters.GetDouble( prmKey + key, comboBoxW1.ValueDouble );
			}
			{
				const string key = "H1";
				comboBoxH1.ValueDouble = Parameters.GetDouble( prmKey + key, comboBoxH1.ValueDouble );
			}
			{
				const string key = "W2";
				comboBoxW2.ValueDouble = Parameters.GetDouble( prmKey + key, comboBoxW2.ValueDouble );
			}
			{
				const string key = "H2";
				comboBoxH2.ValueDouble = Parameters.GetDouble( prmKey + key, comboBoxH2.ValueDouble );
			}
			{
				const string key = "W3";
				comboBoxW3.ValueDouble = Parameters.GetDouble( prmKey + key, comboBoxW3.ValueDouble );
			}
			{
				const string key = "H3";
				comboBoxH3.ValueDouble = Parameters.GetDouble( prmKey + key, comboBoxH3.ValueDouble );
			}
			{
				const string key = "Length";
				comboBoxLength.ValueDouble = Parameters.GetDouble( prmKey + key, comboBoxLength.ValueDouble );
			}
			{
				const string key = "StraightLength";
				comboBoxStraight.ValueDouble = Parameters.GetDouble( prmKey + key, comboBoxStraight.ValueDouble );
			}
			{
				const string key = "L1";
				comboBoxL1.ValueDouble = Parameters.GetDouble( prmKey + key, comboBoxL1.ValueDouble );
			}
			{
				const string key = "L2";
				comboBoxL2.ValueDouble = Parameters.GetDouble( prmKey + key, comboBoxL2.ValueDouble );
			}
			{
				const string key = "Z1";
				comboBoxZ1.ValueDouble = Parameters.GetDouble( prmKey + key, comboBoxZ1.ValueDouble );
			}
			{
				const string key = "Z2";
				comboBoxZ2.ValueDouble = Parameters.GetDouble( prmKey + key, comboBoxZ2.ValueDouble );
			}
			{
				const string key = "A1";
				comboBoxA1.ValueDouble = Parameters.GetDouble( prmKey + key, comboBoxA1.ValueDouble );
			}
			{
				const string key = "A2";
				comboBoxA2.ValueDouble = Parameters.GetDouble( prmKey + key, comboBoxA2.ValueDouble );
			}
			{
				const string key = "T16";
				checkBoxT16.Checked = Parameters.GetBoolean( prmKey + key, checkBoxT16.Checked );
			}
			
			// The enabled states are settled while updates are still suppressed, and then the
			// linkage is switched on.
			UpdateControlEnable();
			noUpdate = false;
		}
	
		
		/// <summary>
		/// Writes under the same prmKey-prefixed names that AcquireParameters reads. W2/H2/W3/H3
		/// are saved as shown even when their check box is off.
		/// </summary>
		public override void UpdateParameters( string prmKey )
		{
			// === キーを元にレジストリにコントロールの初期状態を保存する ===
			if (!Arg.IsEdit) {
				// Skipped in edit mode, where the radio buttons are locked and do not reflect a
				// user choice.
				const string key = "Cmd.Parts.SpotParts.SetPoint";
				Parameters.set_Boolean(key, radioButtonPoint.Checked);
			}
			
			{
				const string key = "UseW2";
				Parameters.set_Boolean( prmKey + key, checkBoxW2.Checked );
			}
			{
				const string key = "UseW3";
				Parameters.set_Boolean( prmKey + key, checkBoxW3.Checked );
			}
			{
				const string key = "UseA";
				Parameters.set_Boolean( prmKey + key, checkBoxA.Checked );
			}
			{
				const string key = "W1";
				Parameters.set_Double( prmKey + key, comboBoxW1.ValueDouble );
			}
			{
				const string key = "H1";
				Parameters.set_Double( prmKey + key, comboBoxH1.ValueDouble );
			}
			{
				const string key = "W2";
				Parameters.set_Double( prmKey + key, comboBoxW2.ValueDouble );
			}
			{
				const string key = "H2";
				Parameters.set_Double( prmKey + key, comboBoxH2.ValueDouble );
			}
			{
				const string key = "W3";
				Parameters.set_Double( prmKey + key, comboBoxW3.ValueDouble );
			}
			{
				const string key = "H3";
				Parameters.set_Double( prmKey + key, comboBoxH3.ValueDouble );
			}
			{
				const string key = "Length";
				Parameters.set_Double( prmKey + key, comboBoxLength.ValueDouble );
			}
			{
				const string key = "StraightLength";
				Parameters.set_Double( prmKey + key, comboBoxStraight.ValueDouble );
			}
			{
				const string key = "L1";
				Parameters.set_Double( prmKey + key, comboBoxL1.ValueDouble );
			}
			{
				const string key = "L2";
				Parameters.set_Double( prmKey + key, comboBoxL2.ValueDouble );
			}
			{
				const string key = "Z1";
				Parameters.set_Double( prmKey + key, comboBoxZ1.ValueDouble );
			}
			{
				const string key = "Z2";
				Parameters.set_Double( prmKey + key, comboBoxZ2.ValueDouble );
			}
			{
				const string key = "A1";
				Parameters.set_Double( prmKey + key, comboBoxA1.ValueDouble );
			}
			{
				const string key = "A2";
				Parameters.set_Double( prmKey + key, comboBoxA2.ValueDouble );
			}
			{
				const string key = "T16";
				Parameters.set_Boolean( prmKey + key, checkBoxT16.Checked );
			}
		}

		/// <summary>
		/// 実行前のパラメーターチェック
		/// </summary>
		public override StringCollection IsValid()
		{
			// Returns the labels of the invalid fields; an empty collection means the input
			// passes. Widths, heights, L, A1 and A2 must be positive. S, L1 and L2 may be zero. Z1
			// and Z2 only need text and may be negative.
			StringCollection errors = new StringCollection();

			if (string.IsNullOrEmpty(comboBoxW1.Text) || comboBoxW1.ValueDouble <= 0) {
				errors.Add("W1(幅)");
			}

			if (string.IsNullOrEmpty(comboBoxH1.Text) || comboBoxH1.ValueDouble <= 0) {
				errors.Add("H1(厚み)");
			}
			
			if (checkBoxW2.Checked) {
				if (string.IsNullOrEmpty(comboBoxW2.Text) || comboBoxW2.ValueDouble <= 0) {
					errors.Add("W2(幅)");
				}
				if (string.IsNullOrEmpty(comboBoxH2.Text) || comboBoxH2.ValueDouble <= 0) {
					errors.Add("H2(厚み)");
				}
			}
			
			if (checkBoxW3.Checked) {
				if (string.IsNullOrEmpty(comboBoxW3.Text) || comboBoxW3.ValueDouble <= 0) {
					errors.Add("W3(幅)");
				}
				if (string.IsNullOrEmpty(comboBoxH3.Text) || comboBoxH3.ValueDouble <= 0) {
					errors.Add("H3(厚み)");
				}
			}
			
			if (string.IsNullOrEmpty(comboBoxLength.Text) || comboBoxLength.ValueDouble <= 0.0) {
				errors.Add("L(長さ)");
			}

			if (string.IsNullOrEmpty(comboBoxStraight.Text) || comboBoxStraight.ValueDouble < 0.0) {
				errors.Add("S(直部長さ)");
			}

			// A1/A2 are validated under the same condition that enables them in
			// UpdateControlEnable.
			if (checkBoxA.Checked && !IsConnectMode()) {
				if (string.IsNullOrEmpty(comboBoxA1.Text) || comboBoxA1.ValueDouble <= 0.0) {
					errors.Add("A1(長さ)");
				}
				if (string.IsNullOrEmpty(comboBoxA2.Text) || comboBoxA2.ValueDouble <= 0.0) {
					errors.Add("A2(長さ)");
				}
			}

			if (string.IsNullOrEmpty(comboBoxL1.Text) || comboBoxL1.ValueDouble < 0.0) {
				errors.Add("L1(端部長さ)");
			}

			if (string.IsNullOrEmpty(comboBoxL2.Text) || comboBoxL2.ValueDouble < 0.0) {
				errors.Add("L2(端部長さ)");
			}
			
			if (string.IsNullOrEmpty(comboBoxZ1.Text)) {
				errors.Add("Z1(高さ)");
			}
			if (string.IsNullOrEmpty(comboBoxZ2.Text)) {
				errors.Add("Z2(高さ)");
			}

			{
				// The variable l2 holds the L1 value. The check below requires L > L2 + S + L1.
				// For example, L=1800, L1=200, S=400, L2=200 gives 800 and passes, while L=800
				// fails. The Contains tests keep labels from being added twice.
				double length = comboBoxLength.ValueDouble;
				double l2 = comboBoxL1.ValueDouble;
				double straight = comboBoxStraight.ValueDouble + l2;
				
				if (length <= comboBoxL2.ValueDouble + straight) {
					if (!errors.Contains("L(長さ)")) errors.Add("L(長さ)");
					if (!errors.Contains("L1(端部長さ)")) errors.Add("L1(端部長さ)");
					if (!errors.Contains("L2(端部長さ)")) errors.Add("L2(端部長さ)");
					if (!errors.Contains("S(直部長さ)")) errors.Add("S(直部長さ)");
				}

				if (checkBoxA.Checked && !IsConnectMode()) {
					double a2 = comboBoxL2.ValueDouble + straight;
					double a1 = comboBoxA1.ValueDouble + a2;
					
					// The comparison is exact. L=1800 matches 200+400+200+500+500 = 1800, but A
					// values that leave any difference flag every length field.
					if (length != comboBoxA2.ValueDouble + a1) {
						if (!errors.Contains("L(長さ)")) errors.Add("L(長さ)");
						if (!errors.Contains("L1(端部長さ)")) errors.Add("L1(端部長さ)");
						if (!errors.Contains("L2(端部長さ)")) errors.Add("L2(端部長さ)");
						if (!errors.Contains("S(直部長さ)")) errors.Add("S(直部長さ)");
						if (!errors.Contains("A1(長さ)")) errors.Add("A1(長さ)");
						if (!errors.Contains("A2(長さ)")) errors.Add("A2(長さ)");
					}
				}
			}

			return errors;
		}

		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Every box is added to group 0 in this order: first section, second section, third
			// section, then the lengths.
			list.Add(comboBoxW1, 0);
			list.Add(comboBoxH1, 0);
			list.Add(comboBoxL1, 0);
			list.Add(comboBoxZ1, 0);
			list.Add(comboBoxW2, 0);
			list.Add(comboBoxH2, 0);
			list.Add(comboBoxL2, 0);
			list.Add(comboBoxZ2, 0);
			list.Add(comboBoxW3, 0);
			list.Add(comboBoxH3, 0);
			list.Add(comboBoxLength, 0);
			list.Add(comboBoxStraight, 0);
			list.Add(comboBoxA1, 0);
			list.Add(comboBoxA2, 0);
		}
		
		/// <summary>
		/// パーツを端部指定するか（レイアウト領域を指定するか）
		/// </summary>
		/// <returns>パーツを端部指定する場合は true / レイアウト領域指定をする場合は false</returns>
		public override bool IsConnectMode()
		{
			// Returns true when the ends are picked from existing entities rather than by free
			// points.
			return radioButtonEntity.Checked;
		}
		/// <summary>
		/// 配管端部のパラメータを受け取る
		/// </summary>
		/// <param name="points">配管端点の配列</param>
		/// <param name="baseVector">方向ベクトル</param>
		/// <param name="ductParam">ダクトのパラメータ</param>
		public override void SelectedConnectPoints(List<Point> points, Point baseVector, SettingsProvider ductParam)
		{
			// The sideways direction is baseVector turned 90.0 about Z and is used for the Y2
			// offset below.
			Point vector = baseVector;
			vector.RotateZ(90.0);

			string key = "Duct_H1";
			double h1 = ductParam.GetDouble(key, comboBoxH1.ValueDouble);
			key = "Duct_H2";
			double h2 = ductParam.GetDouble(key, comboBoxH2.ValueDouble);

			// Set by SelectedEntity to true only when the second end was attached to a duct item.
			bool connected2 = ductParam.GetBoolean("Connected2", false);
			
			var p0 = points[0];
			var p1 = points[1];

			Point line1 = p1 - p0;
			
			// Length is the component of the span p0→p1 along baseVector. If it is 0.001 or less
			// (coincident or reversed picks), the Length box value is used instead.
			double length = line1.ComponentsOfVector(baseVector);
			if (length <= 0.001) {
				length = comboBoxLength.ValueDouble;
			}
			ductParam.set_Double( "Length", length );
			
			p0 = points[0];
			Point line2 = p1 - p0;
			key = "Y2";
			// Y2 is the sideways component of the same span, measured along the rotated vector.
			ductParam.set_Double( key, line2.ComponentsOfVector(vector) );
			
			var p2 = points[0];
			var p5 = points[1];
			
			// When the second end is free and both picks share a height, Z2 comes straight from
			// its box.
			if (false == connected2 && ValleLia.Math.Calc.IsNearValue( p5.Z, p2.Z )) {
				key = "Z2";
				ductParam.set_Double( key, comboBoxZ2.ValueDouble );
			} else {
				double z2, z1;
			
				var p6 = points[1];
				var p7 = points[0];
				z1 = comboBoxZ1.ValueDouble;
			    // Otherwise Z2 follows the real height difference, corrected by half the
			    // difference in section heights. For example, Z1=200, p1.Z−p0.Z=100, h1=300,
			    // h2=200 gives 200+100+50 = 350.
			    z2 = z1 + ((p6.Z - p7.Z) + ((h1) - (h2)) * .5);
			
				ductParam.set_Double( "Z2", z2 );
			}
		}
	
		/// <summary>
		/// ダクト部材を選択しました
		/// </summary>
		/// <param name="item">選択された部材</param>
		/// <param name="no">端部の番号</param>
		/// <param name="baseVector">方向ベクトル</param>
		/// <param name="normal">向き</param>
		/// <param name="ductParam">ダクトのパラメータ</param>
		public override bool SelectedEntity(ChainedItem item, int no, Point baseVector, Point normal, SettingsProvider ductParam)
		{
			// A null item means an end was picked with no duct. no==1 is the second end; any other
			// number is the first end. The method returns false only for a non-rectangular item,
			// which rejects the pick.
			if (item == null) {
				if (no == 1) {
					if (checkBoxW2.Checked) {
						const string key = "Duct_H2";
						ductParam.set_Double( key, comboBoxH2.ValueDouble );
					}
					else {
						const string key1 = "Duct_H1";
						const string key = "Duct_H2";
						// Unchecked sections copy the Duct_H1/Duct_W1 already in ductParam, which
						// a first-end pick or the part itself set earlier. The box value is only
						// the fallback.
						ductParam.set_Double( key, ductParam.GetDouble( key1, comboBoxH2.ValueDouble ) );
					}

					if (checkBoxW2.Checked) {
						const string key = "Duct_W2";
						ductParam.set_Double( key, comboBoxW2.ValueDouble );
					}
					else {
						const string key1 = "Duct_W1";
						const string key = "Duct_W2";
						ductParam.set_Double( key, ductParam.GetDouble( key1, comboBoxW2.ValueDouble ) );
					}

					if (checkBoxW3.Checked) {
						const string key = "Duct_H3";
						ductParam.set_Double( key, comboBoxH3.ValueDouble );
					}
					else {
						const string key1 = "Duct_H1";
						const string key = "Duct_H3";
						ductParam.set_Double( key, ductParam.GetDouble( key1, comboBoxH3.ValueDouble ) );
					}

					if (checkBoxW3.Checked) {
						const string key = "Duct_W3";
						ductParam.set_Double( key, comboBoxW3.ValueDouble );
					}
					else {
						const string key1 = "Duct_W1";
						const string key = "Duct_W3";
						ductParam.set_Double( key, ductParam.GetDouble( key1, comboBoxW3.ValueDouble ) );
					}

					// Tells SelectedConnectPoints that the second end is free, so Z2 may come from
					// its box.
					ductParam.set_Boolean( "Connected2", false );
				}
				else {
					{
						const string key = "Duct_H1";
						ductParam.set_Double( key, comboBoxH1.ValueDouble );
					}
					{
						const string key = "Duct_W1";
						ductParam.set_Double( key, comboBoxW1.ValueDouble );
					}
				}

				return true;
			}

			// Only rectangular duct items can supply a section, so any other pick is refused.
			if (!item.Size.IsRectDuctCategory()) {
				return false;
			}
			
			// The W and H for the face matching normal become the section at this end.
			var s = item.GetNearRectDuctSize( normal );

			// A second-end pick sets only section 2 and marks Connected2; section 3 keeps whatever
			// was set before.
			if (no == 1) {
				{
					const string key = "Duct_W2";
					ductParam.set_Double( key, s.W );
				}
				{
					const string key = "Duct_H2";
					ductParam.set_Double( key, s.H );
				}
				ductParam.set_Boolean( "Connected2", true );
			}
			else {
				{
					const string key = "Duct_W1";
					ductParam.set_Double( key, s.W );
				}
				{
					const string key = "Duct_H1";
					ductParam.set_Double( key, s.H );
				}

				// On a first-end pick, sections 2 and 3 follow the picked item's size unless their
				// check box requests their own values.
				if (checkBoxW2.Checked) {
					const string key = "Duct_H2";
					ductParam.set_Double( key, comboBoxH2.ValueDouble );
				}
				else {
					const string key = "Duct_H2";
					ductParam.set_Double( key, s.H );
				}
				
				if (checkBoxW2.Checked) {
					const string key = "Duct_W2";
					ductParam.set_Double( key, comboBoxW2.ValueDouble );
				}
				else {
					const string key = "Duct_W2";
					ductParam.set_Double( key, s.W );
				}

				if (checkBoxW3.Checked) {
					const string key = "Duct_H3";
					ductParam.set_Double( key, comboBoxH3.ValueDouble );
				}
				else {
					const string key = "Duct_H3";
					ductParam.set_Double( key, s.H );
				}

				if (checkBoxW3.Checked) {
					const string key = "Duct_W3";
					ductParam.set_Double( key, comboBoxW3.ValueDouble );
				}
				else {
					const string key = "Duct_W3";
					ductParam.set_Double( key, s.W );
				}
			}
			
			return true;
		}

		public override string GetImagePath()
		{
			// The base path is kept and only suffixed, so the T16 image is a variant of the normal
			// one.
			string imagePath = base.GetImagePath();
			
			if (checkBoxT16.Checked) {
				imagePath += ".T16";
			}
			
			return imagePath;
		}
		#region イベントハンドラ
		/// <summary>
		/// 指定のイベントに対して、コントロールのEnalbleを切り替える
		/// </summary>
		private void UpdateControlEnable() {
			// Every enable rule is kept here, so check boxes, radio buttons and loads all call
			// this one method.
			comboBoxW2.Enabled = checkBoxW2.Checked;
			comboBoxH2.Enabled = checkBoxW2.Checked;
			comboBoxW3.Enabled = checkBoxW3.Checked;
			comboBoxH3.Enabled = checkBoxW3.Checked;
			
			// In connect mode the length comes from the picked points, so the A option and the
			// Length box are disabled.
			if (IsConnectMode()) {
				checkBoxA.Enabled = false;
				labelA2.Enabled = false;
				comboBoxA1.Enabled = false;
				comboBoxA2.Enabled = false;
			} else {
				checkBoxA.Enabled = true;
				labelA2.Enabled = true;
				comboBoxA1.Enabled = checkBoxA.Checked;
				comboBoxA2.Enabled = checkBoxA.Checked;
			}

			// Z2 cannot be changed while editing an existing part.
			comboBoxZ2.Enabled = Arg.IsEdit ? false : true;
			comboBoxLength.Enabled = IsConnectMode() ? false : true;
		}
		
		/// <summary>
		/// パーツの全長が変更になった場合にパーツの寸法値の各Lenthを再求出します。\n
		/// Length = Length1 + Length2 + Straight  + A1 + A2
		/// </summary>
		private void UpdateALength()
		{
			// During bulk loads the A lengths are left as loaded instead of being recomputed.
			if (noUpdate) {
				return;
			}
			
			double s, l1, v;
			
			double length = comboBoxLength.ValueDouble;
			s = comboBoxStraight.ValueDouble;
			l1 = comboBoxL1.ValueDouble;
			// The length left after L1 + S + L2 is split evenly. For example, L=1800, L1=200,
			// S=400, L2=200 gives (1800−800)×0.5 = 500 each. A negative remainder becomes 0.
			v = (length - (comboBoxL2.ValueDouble + (l1 + s))) * 0.5;
			if( v < 0.0 ) v = 0.0;
			
			// Prevents the A1 handler from rebalancing A2 while both are being set.
			noUpdate = true;
			comboBoxA1.ValueDouble = v;
			comboBoxA2.ValueDouble = v;
			noUpdate = false;
		}
		
		/// <summary>
		/// Wired only to radioButtonPoint. Switching to the entity button also unchecks the point
		/// button, so this one handler covers both directions.
		/// </summary>
		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			ResetMatrix();
			UpdateControlEnable();
		}

		private void checkBoxW2_CheckedChanged(object sender, EventArgs e)
		{
			UpdateControlEnable();
		}
		
		private void checkBoxW3_CheckedChanged(object sender, EventArgs e)
		{
			UpdateControlEnable();
		}

		private void checkBoxA_CheckedChanged(object sender, EventArgs e)
		{
			UpdateControlEnable();
		}

		private void comboBoxW1_TextChanged(object sender, EventArgs e)
		{
			if (noUpdate) {
				return;
			}
			
			// Copies W1 into W2 and W3 even when their check boxes are on, so editing W1
			// overwrites custom widths.
			double w = comboBoxW1.ValueDouble;
			comboBoxW2.ValueDouble = w;
			comboBoxW3.ValueDouble = w;
		}

		private void comboBoxH1_TextChanged(object sender, EventArgs e)
		{
			if (noUpdate) {
				return;
			}
			
			double h = comboBoxH1.ValueDouble;
			comboBoxH2.ValueDouble = h;
			comboBoxH3.ValueDouble = h;
		}

		private void comboBoxZ1_TextChanged(object sender, EventArgs e)
		{
			if (noUpdate) {
				return;
			}
			// Z2 follows Z1 unless updates are suppressed.
			comboBoxZ2.ValueDouble = comboBoxZ1.ValueDouble;
		}

		private void comboBoxLength_TextChanged(object sender, EventArgs e)
		{
			// Any change to L, S, L1 or L2 resets A1 and A2 to equal halves of the remainder.
			UpdateALength();
		}
	
		private void comboBoxStraight_TextChanged(object sender, EventArgs e)
		{
			UpdateALength();
		}

		private void comboBoxL1_TextChanged(object sender, EventArgs e)
		{
			UpdateALength();
		}
		
		private void comboBoxL2_TextChanged(object sender, EventArgs e)
		{
			UpdateALength();
		}
		
		private void comboBoxA1_TextChanged(object sender, EventArgs e)
		{
			if (noUpdate) {
				return;
			}
			
			double length = comboBoxLength.ValueDouble;
			
			// A2 takes what A1 leaves: L=1800, L1+S+L2=800, A1=600 gives A2=400, clamped at 0. The
			// flag below stops A2's handler from recomputing A1 in turn.
			double distance = length -
				(comboBoxL1.ValueDouble + comboBoxStraight.ValueDouble + comboBoxL2.ValueDouble) -
				comboBoxA1.ValueDouble;
			
			if( distance < 0.0 ) {
				distance = 0.0;
			}

			noUpdate = true;
			comboBoxA2.ValueDouble = distance;
			noUpdate = false;
		}
		
		private void comboBoxA2_TextChanged(object sender, EventArgs e)
		{
			if (noUpdate) {
				return;
			}
			
			double length = comboBoxLength.ValueDouble;
			
			// This mirrors the A1 handler, so editing either A length keeps their sum equal to the
			// remainder.
			double distance = length -
				(comboBoxL1.ValueDouble + comboBoxStraight.ValueDouble + comboBoxL2.ValueDouble) -
				comboBoxA2.ValueDouble;
			
			if( distance < 0.0 ) {
				distance = 0.0;
			}
		
			noUpdate = true;
			comboBoxA1.ValueDouble = distance;
			noUpdate = false;
		}
		
		private void checkBoxT16_CheckedChanged(object sender, EventArgs e)
		{
			// Signals listeners to reload the image; GetImagePath then reflects the new T16 state.
			raise_ImageChanged( null, null );
		}
		#endregion

		protected  override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Designer components are released only on an explicit dispose. The finally block
				// makes sure base disposal runs even if releasing them throws.
				try {
					if(components != null)
					{
						components.Dispose();
					}
				}
				finally {
					base.Dispose( true );
				}
			}
			else
			{
				base.Dispose( false );
			}
		}
		
	}
}
