/*
 * Provides the input panel for a three-duct rectangular splitter part: sizes of duct 1 and of two
 * branch ducts, each branch's bend as either an R factor or an inner radius with X/Y lengths, an
 * elbow type, a split of duct 1's width between the branches, and a T16 option. Stored defaults
 * come in through AcquireParameters and go back through UpdateParameters; an existing part's
 * values come in through SetSpotPartsParameters; GetSpotPartsParameters builds the
 * SettingsProvider handed to the spot-parts command. In connect mode SelectedEntity records each
 * pick's size and angle in ductParam under underscore-prefixed keys, and SelectedConnectPoints
 * then turns the picks into final lengths, offsets and sizes, swapping the branches by side.
 * Text-change handlers keep radius, lengths and split widths consistent, and the aVailable flag,
 * set once initialization succeeds, keeps the two split-width handlers from feeding each other.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// ダクト用のスポットパーツコントローラです。
	/// </summary>
	public class DuctCtrlSeparater : SpotPartsControl, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Controls with suffix 1, 2 and 3 hold the first, second and third duct's values; the
		/// second and third ducts each have their own width, height, R, radius, X/Y length and Z
		/// offset boxes.
		/// </summary>
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxH1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxW1;
		private System.Windows.Forms.GroupBox				groupBox3;
		private System.Windows.Forms.GroupBox					groupBox1;
		private System.Windows.Forms.GroupBox			groupBox;
		private System.Windows.Forms.RadioButton		radioButtonEntity;
		private System.Windows.Forms.RadioButton		radioButtonPoint;
		private System.Windows.Forms.GroupBox			groupBox2;
		private System.Windows.Forms.RadioButton		radioButtonRadius2;
		private System.Windows.Forms.RadioButton		radioButtonR2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxLengthY2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxRadius2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxR2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxW2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxH2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxLengthX2;
		private System.Windows.Forms.GroupBox			groupBox4;
		private System.Windows.Forms.RadioButton		radioButtonRadius3;
		private System.Windows.Forms.RadioButton		radioButtonR3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxRadius3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxR3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxW3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxH3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxLengthX3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxSideZ3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxElbowType;
		private System.Windows.Forms.GroupBox			groupBox6;
		/// <summary>
		/// Item 0 is the cross-sectional area ratio mode and item 1 the actual-size mode; the code
		/// throughout tests SelectedIndex 0 or 1 against this order.
		/// </summary>
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxSplitType;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxSideZ2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxLengthY3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxSplit2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline	comboBoxSplit3;
		/// <summary>
		/// When checked, GetImagePath appends ".T16" to the preview path, and the state is passed
		/// on and stored under the "T16" key.
		/// </summary>
		private System.Windows.Forms.CheckBox				checkBoxT16;
		private ValleLia.Forms.Controls.HelpIcon helpIconUseThicknessMoreThan15;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private IContainer components;

		/// <summary>
		/// DuctCtrlSeparaterクラスのインスタンスを初期化します。
		/// </summary>
		public DuctCtrlSeparater() : base()
		{
			// Stays false if InitializeComponent or the DPI font setup throws, so the finally
			// block releases the base control; with no catch, the exception still reaches the
			// caller.
			bool success = false;

			try
			{
				// この呼び出しは、Windows Form デザイナで必要です。
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				
				success = true;
			}
			finally
			{
				if (!success)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// 使用されているリソースを解放します。
		/// </summary>
		/// <param name="disposing">マネージ リソースを解放する場合は true</param>
		protected override void Dispose( bool disposing )
		{
			// Managed path: the designer container is disposed first, and the base disposal sits
			// in finally so it still runs if that throws.
			if( disposing )
			{
				try
				{
					if( components != null )
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose( true );
				}
			}
			else
			{
				// Finalizer path: only the base class is told to release unmanaged resources; the
				// components are not touched.
				base.Dispose( false );
			}
		}

		#region Windows Form デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないようにしてください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlSeparater));
			this.comboBoxH1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxW1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.comboBoxElbowType = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.radioButtonEntity = new System.Windows.Forms.RadioButton();
			this.radioButtonPoint = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.comboBoxH2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxLengthX2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxSideZ2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxLengthY2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxW2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.radioButtonRadius2 = new System.Windows.Forms.RadioButton();
			this.comboBoxR2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.radioButtonR2 = new System.Windows.Forms.RadioButton();
			this.comboBoxRadius2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.comboBoxLengthY3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.radioButtonRadius3 = new System.Windows.Forms.RadioButton();
			this.comboBoxH3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxLengthX3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxW3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxSideZ3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxR3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.radioButtonR3 = new System.Windows.Forms.RadioButton();
			this.comboBoxRadius3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.comboBoxSplit3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxSplit2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxSplitType = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.checkBoxT16 = new System.Windows.Forms.CheckBox();
			this.helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxH1
			// 
			resources.ApplyResources(this.comboBoxH1, "comboBoxH1");
			this.comboBoxH1.MaxLength = 23;
			this.comboBoxH1.Name = "comboBoxH1";
			this.comboBoxH1.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxH1.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			// 
			// comboBoxW1
			// 
			resources.ApplyResources(this.comboBoxW1, "comboBoxW1");
			this.comboBoxW1.MaxLength = 23;
			this.comboBoxW1.Name = "comboBoxW1";
			this.comboBoxW1.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxW1.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			this.comboBoxW1.TextChanged += new System.EventHandler(this.comboBoxW1_TextChanged);
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.comboBoxElbowType);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// comboBoxElbowType
			// 
			resources.ApplyResources(this.comboBoxElbowType, "comboBoxElbowType");
			this.comboBoxElbowType.MaxLength = 32766;
			this.comboBoxElbowType.Name = "comboBoxElbowType";
			this.comboBoxElbowType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxElbowType.SelectedIndexChanged += new System.EventHandler(this.comboBoxElbowType_SelectedIndexChanged);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.comboBoxH1);
			this.groupBox1.Controls.Add(this.comboBoxW1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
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
			this.radioButtonEntity.CheckedChanged += new System.EventHandler(this.radioButtonEntity_CheckedChanged);
			// 
			// radioButtonPoint
			// 
			resources.ApplyResources(this.radioButtonPoint, "radioButtonPoint");
			this.radioButtonPoint.Checked = true;
			this.radioButtonPoint.Name = "radioButtonPoint";
			this.radioButtonPoint.TabStop = true;
			this.radioButtonPoint.UseVisualStyleBackColor = true;
			this.radioButtonPoint.CheckedChanged += new System.EventHandler(this.radioButtonPoint_CheckedChanged);
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.comboBoxH2);
			this.groupBox2.Controls.Add(this.comboBoxLengthX2);
			this.groupBox2.Controls.Add(this.comboBoxSideZ2);
			this.groupBox2.Controls.Add(this.comboBoxLengthY2);
			this.groupBox2.Controls.Add(this.comboBoxW2);
			this.groupBox2.Controls.Add(this.radioButtonRadius2);
			this.groupBox2.Controls.Add(this.comboBoxR2);
			this.groupBox2.Controls.Add(this.radioButtonR2);
			this.groupBox2.Controls.Add(this.comboBoxRadius2);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// comboBoxH2
			// 
			resources.ApplyResources(this.comboBoxH2, "comboBoxH2");
			this.comboBoxH2.MaxLength = 23;
			this.comboBoxH2.Name = "comboBoxH2";
			this.comboBoxH2.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxH2.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			this.comboBoxH2.TextChanged += new System.EventHandler(this.comboBoxWH_TextChanged);
			// 
			// comboBoxLengthX2
			// 
			resources.ApplyResources(this.comboBoxLengthX2, "comboBoxLengthX2");
			this.comboBoxLengthX2.MaxLength = 23;
			this.comboBoxLengthX2.Name = "comboBoxLengthX2";
			this.comboBoxLengthX2.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxLengthX2.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			// 
			// comboBoxSideZ2
			// 
			resources.ApplyResources(this.comboBoxSideZ2, "comboBoxSideZ2");
			this.comboBoxSideZ2.MaxLength = 23;
			this.comboBoxSideZ2.Name = "comboBoxSideZ2";
			this.comboBoxSideZ2.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxSideZ2.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			// 
			// comboBoxLengthY2
			// 
			resources.ApplyResources(this.comboBoxLengthY2, "comboBoxLengthY2");
			this.comboBoxLengthY2.MaxLength = 23;
			this.comboBoxLengthY2.Name = "comboBoxLengthY2";
			this.comboBoxLengthY2.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxLengthY2.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			// 
			// comboBoxW2
			// 
			resources.ApplyResources(this.comboBoxW2, "comboBoxW2");
			this.comboBoxW2.MaxLength = 23;
			this.comboBoxW2.Name = "comboBoxW2";
			this.comboBoxW2.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			this.comboBoxW2.TextChanged += new System.EventHandler(this.comboBoxW2_TextChanged);
			// 
			// radioButtonRadius2
			// 
			resources.ApplyResources(this.radioButtonRadius2, "radioButtonRadius2");
			this.radioButtonRadius2.Checked = true;
			this.radioButtonRadius2.Name = "radioButtonRadius2";
			this.radioButtonRadius2.TabStop = true;
			this.radioButtonRadius2.UseVisualStyleBackColor = true;
			// 
			// comboBoxR2
			// 
			resources.ApplyResources(this.comboBoxR2, "comboBoxR2");
			this.comboBoxR2.MaxLength = 23;
			this.comboBoxR2.Name = "comboBoxR2";
			this.comboBoxR2.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxR2.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			this.comboBoxR2.TextChanged += new System.EventHandler(this.comboBoxR2_TextChanged);
			// 
			// radioButtonR2
			// 
			resources.ApplyResources(this.radioButtonR2, "radioButtonR2");
			this.radioButtonR2.Name = "radioButtonR2";
			this.radioButtonR2.UseVisualStyleBackColor = true;
			this.radioButtonR2.CheckedChanged += new System.EventHandler(this.radioButtonR2_CheckedChanged);
			// 
			// comboBoxRadius2
			// 
			resources.ApplyResources(this.comboBoxRadius2, "comboBoxRadius2");
			this.comboBoxRadius2.MaxLength = 23;
			this.comboBoxRadius2.Name = "comboBoxRadius2";
			this.comboBoxRadius2.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxRadius2.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			this.comboBoxRadius2.TextChanged += new System.EventHandler(this.comboBoxRadius2_TextChanged);
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.comboBoxLengthY3);
			this.groupBox4.Controls.Add(this.radioButtonRadius3);
			this.groupBox4.Controls.Add(this.comboBoxH3);
			this.groupBox4.Controls.Add(this.comboBoxLengthX3);
			this.groupBox4.Controls.Add(this.comboBoxW3);
			this.groupBox4.Controls.Add(this.comboBoxSideZ3);
			this.groupBox4.Controls.Add(this.comboBoxR3);
			this.groupBox4.Controls.Add(this.radioButtonR3);
			this.groupBox4.Controls.Add(this.comboBoxRadius3);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// comboBoxLengthY3
			// 
			resources.ApplyResources(this.comboBoxLengthY3, "comboBoxLengthY3");
			this.comboBoxLengthY3.MaxLength = 23;
			this.comboBoxLengthY3.Name = "comboBoxLengthY3";
			this.comboBoxLengthY3.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxLengthY3.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			// 
			// radioButtonRadius3
			// 
			resources.ApplyResources(this.radioButtonRadius3, "radioButtonRadius3");
			this.radioButtonRadius3.Checked = true;
			this.radioButtonRadius3.Name = "radioButtonRadius3";
			this.radioButtonRadius3.TabStop = true;
			this.radioButtonRadius3.UseVisualStyleBackColor = true;
			// 
			// comboBoxH3
			// 
			resources.ApplyResources(this.comboBoxH3, "comboBoxH3");
			this.comboBoxH3.MaxLength = 23;
			this.comboBoxH3.Name = "comboBoxH3";
			this.comboBoxH3.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxH3.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			this.comboBoxH3.TextChanged += new System.EventHandler(this.comboBoxWH_TextChanged);
			// 
			// comboBoxLengthX3
			// 
			resources.ApplyResources(this.comboBoxLengthX3, "comboBoxLengthX3");
			this.comboBoxLengthX3.MaxLength = 23;
			this.comboBoxLengthX3.Name = "comboBoxLengthX3";
			this.comboBoxLengthX3.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxLengthX3.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			// 
			// comboBoxW3
			// 
			resources.ApplyResources(this.comboBoxW3, "comboBoxW3");
			this.comboBoxW3.MaxLength = 23;
			this.comboBoxW3.Name = "comboBoxW3";
			this.comboBoxW3.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxW3.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			this.comboBoxW3.TextChanged += new System.EventHandler(this.comboBoxW3_TextChanged);
			// 
			// comboBoxSideZ3
			// 
			resources.ApplyResources(this.comboBoxSideZ3, "comboBoxSideZ3");
			this.comboBoxSideZ3.MaxLength = 23;
			this.comboBoxSideZ3.Name = "comboBoxSideZ3";
			this.comboBoxSideZ3.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxSideZ3.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			// 
			// comboBoxR3
			// 
			resources.ApplyResources(this.comboBoxR3, "comboBoxR3");
			this.comboBoxR3.MaxLength = 23;
			this.comboBoxR3.Name = "comboBoxR3";
			this.comboBoxR3.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxR3.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			this.comboBoxR3.TextChanged += new System.EventHandler(this.comboBoxR3_TextChanged);
			// 
			// radioButtonR3
			// 
			resources.ApplyResources(this.radioButtonR3, "radioButtonR3");
			this.radioButtonR3.Name = "radioButtonR3";
			this.radioButtonR3.UseVisualStyleBackColor = true;
			this.radioButtonR3.CheckedChanged += new System.EventHandler(this.radioButtonR3_CheckedChanged);
			// 
			// comboBoxRadius3
			// 
			resources.ApplyResources(this.comboBoxRadius3, "comboBoxRadius3");
			this.comboBoxRadius3.MaxLength = 23;
			this.comboBoxRadius3.Name = "comboBoxRadius3";
			this.comboBoxRadius3.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxRadius3.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			this.comboBoxRadius3.TextChanged += new System.EventHandler(this.comboBoxRadius3_TextChanged);
			// 
			// groupBox6
			// 
			resources.ApplyResources(this.groupBox6, "groupBox6");
			this.groupBox6.Controls.Add(this.comboBoxSplit3);
			this.groupBox6.Controls.Add(this.comboBoxSplit2);
			this.groupBox6.Controls.Add(this.comboBoxSplitType);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.TabStop = false;
			// 
			// comboBoxSplit3
			// 
			resources.ApplyResources(this.comboBoxSplit3, "comboBoxSplit3");
			this.comboBoxSplit3.MaxLength = 23;
			this.comboBoxSplit3.Name = "comboBoxSplit3";
			this.comboBoxSplit3.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxSplit3.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			this.comboBoxSplit3.TextChanged += new System.EventHandler(this.comboBoxSplit3_TextChanged);
			// 
			// comboBoxSplit2
			// 
			resources.ApplyResources(this.comboBoxSplit2, "comboBoxSplit2");
			this.comboBoxSplit2.MaxLength = 23;
			this.comboBoxSplit2.Name = "comboBoxSplit2";
			this.comboBoxSplit2.Style = ValleLia.Forms.Controls.ValueBoxStyle.MinValueAllowedDropDown;
			this.comboBoxSplit2.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			this.comboBoxSplit2.TextChanged += new System.EventHandler(this.comboBoxSplit2_TextChanged);
			// 
			// comboBoxSplitType
			// 
			resources.ApplyResources(this.comboBoxSplitType, "comboBoxSplitType");
			this.comboBoxSplitType.MaxLength = 32766;
			this.comboBoxSplitType.Name = "comboBoxSplitType";
			this.comboBoxSplitType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxSplitType.SelectedIndexChanged += new System.EventHandler(this.comboBoxSplitType_SelectedIndexChanged);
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
			// DuctCtrlSeparater
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.helpIconUseThicknessMoreThan15);
			this.Controls.Add(this.checkBoxT16);
			this.Controls.Add(this.groupBox6);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox3);
			this.Name = "DuctCtrlSeparater";
			this.groupBox3.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox.ResumeLayout(false);
			this.groupBox.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox6.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// 初期化時のイベントを発生します。
		/// </summary>
		public override void OnInitializeCtrl()
		{
			// Any exception during setup is swallowed, and aVailable then stays false, so the
			// split-width text handlers stay inert.
			try
			{
				// An existing part cannot change its placement method or the branch Z offsets;
				// UpdateEnabled reapplies the same lock whenever it runs.
				if( Arg.IsEdit )
				{
					radioButtonPoint.Enabled	= false;
					radioButtonEntity.Enabled	= false;
					comboBoxSideZ2.Enabled		= false;
					comboBoxSideZ3.Enabled		= false;
				}

				// 1系統目のダクト --------------------
				// 幅
				SetComboBoxItem( comboBoxW1, "Duct.Width", 800 );
				// 高さ
				SetComboBoxItem( comboBoxH1, "Duct.Height" );

				// 2系統目のダクト --------------------
				// 幅
				SetComboBoxItem( comboBoxW2, "Duct.Width"	);
				// 高さ
				SetComboBoxItem( comboBoxH2, "Duct.Height" );
				// R
				SetComboBoxItem( comboBoxR2, "Duct.R" );
				// 半径
				SetComboBoxItem( comboBoxRadius2, "Duct.Length2" );
				// x長さ
				SetComboBoxItem( comboBoxLengthX2, "Duct.Length2" );
				// y長さ
				SetComboBoxItem( comboBoxLengthY2, "Duct.Length2" );
				// z長さ
				SetComboBoxItem( comboBoxSideZ2, "Duct.Offset", 0 );

				// 3系統目のダクト --------------------
				SetComboBoxItem( comboBoxW3, "Duct.Width"	);
				// The third duct uses the same value-list keys as the second, so both branches
				// offer the same drop-down choices.
				SetComboBoxItem( comboBoxH3, "Duct.Height" );
				SetComboBoxItem( comboBoxR3, "Duct.R" );
				// 半径
				SetComboBoxItem( comboBoxRadius3, "Duct.Length2" );
				// x長さ
				SetComboBoxItem( comboBoxLengthX3, "Duct.Length2" );
				// y長さ
				SetComboBoxItem( comboBoxLengthY3, "Duct.Length2" );
				// z長さ
				SetComboBoxItem( comboBoxSideZ3, "Duct.Offset", 0 );

				{
					// Elbow choices come from the application's "ElbowType2" value list; if it is
					// missing, the combo stays empty.
					ValueList	source	= null;
					string		stdType	= "ElbowType2";

					// The items added are ValueListItem objects, which GetSpotPartsParameters,
					// SetSpotPartsParameters and GetImagePath cast back to read their Value
					// string.
					source = Application.ValueLists[ stdType ];
					if( source != null )
						comboBoxElbowType.Items.AddRange( source.ToArray() );
				}

				{
					// Added first, so it is index 0, which GetSpotPartsParameters sends as
					// Distribution 0.
					string		type = "断面積比";
					comboBoxSplitType.Items.Add( type );
				}

				{
					// Added second, so it is index 1, which is sent as Distribution 2 and enables
					// manual split widths.
					string		type = "実寸";
					comboBoxSplitType.Items.Add( type );
				}

				// Both split widths draw on the duct width list, since they are portions of duct
				// 1's width.
				SetComboBoxItem( comboBoxSplit2, "Duct.Width" );
				SetComboBoxItem( comboBoxSplit3, "Duct.Width" );

				// Set last so that the split handlers only react after setup, and never if an
				// earlier step threw.
				this.aVailable = true;
			}
			catch( System.Exception )
			{
			}

		}

		/// <summary>
		/// スポットパーツコマンドに渡すパラメータを取得します。
		/// </summary>
		/// <returns>パラメータ</returns>
		public override SettingsProvider GetSpotPartsParameters()
		{
			// Keys written here are read back by SetSpotPartsParameters, so any key renamed in one
			// method must be renamed in the other.
			SettingsProvider	prm = new SettingsProvider();

			// For an edited part whose width and height are swapped, each width key receives the
			// height box and each height key the width box; for example W1 box 400 and H1 box 200
			// give Duct_W1 "200" and Duct_H1 "400". SetSpotPartsParameters applies the same swap,
			// so a round trip keeps the boxes unchanged.
			if( Arg.IsEdit && this.IsDuctSwapWH() )
			{
				prm.set_String( "Duct_W1", comboBoxH1.Text );
				prm.set_String( "Duct_H1", comboBoxW1.Text );
				prm.set_String( "Duct_W2", comboBoxH2.Text );
				prm.set_String( "Duct_H2", comboBoxW2.Text );
				prm.set_String( "Duct_W3", comboBoxH3.Text );
				prm.set_String( "Duct_H3", comboBoxW3.Text );
			}
			else
			{
				prm.set_String( "Duct_W1", comboBoxW1.Text );
				prm.set_String( "Duct_H1", comboBoxH1.Text );
				prm.set_String( "Duct_W2", comboBoxW2.Text );
				prm.set_String( "Duct_H2", comboBoxH2.Text );
				prm.set_String( "Duct_W3", comboBoxW3.Text );
				prm.set_String( "Duct_H3", comboBoxH3.Text );
			}

			// The second duct's bend geometry goes under keys ending in 2.
			prm.set_String( "CurveRadiusOfInside2", comboBoxRadius2.Text );
			prm.set_String( "LengthX2", comboBoxLengthX2.Text );
			prm.set_String( "LengthY2", comboBoxLengthY2.Text );

			// The bottom alignment and Z offset are only sent when placing a new part, matching
			// the Z boxes being disabled and cleared in edit mode.
			if( ! Arg.IsEdit )
			{
				prm.set_String( "揃え(断面)2", "下端" );
				prm.set_String( "Z2(ずれ)", comboBoxSideZ2.Text );
			}

			// The third duct's bend geometry is written under keys ending in 1, not 3;
			// SetSpotPartsParameters and SelectedConnectPoints use the same mapping.
			prm.set_String( "CurveRadiusOfInside1", comboBoxRadius3.Text );
			prm.set_String( "LengthX1", comboBoxLengthX3.Text );
			prm.set_String( "LengthY1", comboBoxLengthY3.Text );

			if( ! Arg.IsEdit )
			{
				prm.set_String( "揃え(断面)3", "下端" );
				prm.set_String( "Z3(ずれ)", comboBoxSideZ3.Text );
			}

			// Sends the item's Value string rather than its index; stored defaults, by contrast,
			// keep the index.
			ValueListItem	type	= comboBoxElbowType.Items[ comboBoxElbowType.SelectedIndex ] as ValueListItem;
			prm.set_String( "ElbowType", type.Value );

			// Index 0 (area ratio) maps to 0 and anything else to 2; SetSpotPartsParameters maps 0
			// back to index 0 and any other value to index 1.
			prm.set_Int32( "Distribution", ( comboBoxSplitType.SelectedIndex == 0 )	? 0 : 2 );
			// Only the third duct's split width is sent; the second follows as duct 1's width
			// minus this value.
			prm.set_Double( "DistributeSize", comboBoxSplit3.ValueDouble );

			prm.set_Boolean( "T16", checkBoxT16.Checked );
			
			// 戻り値の設定 -----------------------
			return prm;
		}

		/// <summary>
		/// スポットパーツコマンドから 設定パラメータを設定します。
		/// </summary>
		/// <param name="params">パラメータ</param>
		public override void SetSpotPartsParameters(SettingsProvider @params)
		{
			//
			// 幅、高さ
			//
			if( Arg.IsEdit && this.IsDuctSwapWH() )
			{
				// Mirror of the swapped branch in GetSpotPartsParameters. Each GetDouble falls
				// back to the box's current value, so a missing key leaves that box as it was.
				comboBoxW1.ValueDouble = @params.GetDouble( "Duct_H1", comboBoxW1.ValueDouble );
				comboBoxH1.ValueDouble = @params.GetDouble( "Duct_W1", comboBoxH1.ValueDouble );
                comboBoxW2.ValueDouble = @params.GetDouble( "Duct_H2", comboBoxW2.ValueDouble );
                comboBoxH2.ValueDouble = @params.GetDouble( "Duct_W2", comboBoxH2.ValueDouble );
                comboBoxW3.ValueDouble = @params.GetDouble( "Duct_H3", comboBoxW3.ValueDouble );
                comboBoxH3.ValueDouble = @params.GetDouble( "Duct_W3", comboBoxH3.ValueDouble );
			}
			else
			{
                comboBoxW1.ValueDouble = @params.GetDouble( "Duct_W1", comboBoxW1.ValueDouble );
                comboBoxH1.ValueDouble = @params.GetDouble( "Duct_H1", comboBoxH1.ValueDouble );
                comboBoxW2.ValueDouble = @params.GetDouble( "Duct_W2", comboBoxW2.ValueDouble );
                comboBoxH2.ValueDouble = @params.GetDouble( "Duct_H2", comboBoxH2.ValueDouble );
                comboBoxW3.ValueDouble = @params.GetDouble( "Duct_W3", comboBoxW3.ValueDouble );
                comboBoxH3.ValueDouble = @params.GetDouble( "Duct_H3", comboBoxH3.ValueDouble );
            }

			//
			// 折曲り(2系統目)
			//

			// 半径
			comboBoxRadius2.ValueDouble	= @params.GetDouble( "CurveRadiusOfInside2", comboBoxRadius2.ValueDouble );
			// x長さ
			comboBoxLengthX2.ValueDouble	= @params.GetDouble( "LengthX2", comboBoxLengthX2.ValueDouble );
			// y長さ
			comboBoxLengthY2.ValueDouble	= @params.GetDouble( "LengthY2", comboBoxLengthY2.ValueDouble );

			// Equal radius, X and Y is the pattern that R mode produces, so the R factor is
			// rebuilt as (X + W/2) / W. Example: W2 400 and all three at 200 give L 200, value
			// 400, R 1, the inverse of SetRadiusR2's W*R - W/2.
			if( comboBoxRadius2.ValueDouble == comboBoxLengthX2.ValueDouble
				&& comboBoxRadius2.ValueDouble == comboBoxLengthY2.ValueDouble )
			{
				double	L		= comboBoxW2.ValueDouble / 2;
				double	value	= comboBoxLengthX2.ValueDouble + L;
				double	R		= value / comboBoxW2.ValueDouble;

				// R
				comboBoxR2.ValueDouble = Calc.Round( R );
				// Selecting R mode may raise radioButtonR2_CheckedChanged, which recomputes radius
				// and lengths from this R.
				radioButtonR2.Checked = true;
			}
			else
			{
				// 半径
				radioButtonRadius2.Checked = true;
			}

			// For an existing part the Z boxes are blanked; IsValid skips them in edit mode, and
			// GetSpotPartsParameters does not send them.
			if( ! Arg.IsEdit )
			{
				comboBoxSideZ2.ValueDouble	= @params.GetDouble( "Z2(ずれ)", comboBoxSideZ2.ValueDouble );
				comboBoxSideZ3.ValueDouble	= @params.GetDouble( "Z3(ずれ)", comboBoxSideZ3.ValueDouble );
			}
			else
			{
				comboBoxSideZ2.Text	= "";
				comboBoxSideZ3.Text	= "";
			}

			//
			// 折曲り(3系統目)
			//
			
			// 半径
			comboBoxRadius3.ValueDouble	= @params.GetDouble( "CurveRadiusOfInside1", comboBoxRadius3.ValueDouble );
			// x長さ
			comboBoxLengthX3.ValueDouble	= @params.GetDouble( "LengthX1", comboBoxLengthX3.ValueDouble );
			// y長さ
			comboBoxLengthY3.ValueDouble	= @params.GetDouble( "LengthY1", comboBoxLengthY3.ValueDouble );
			
			// Same R detection for the third duct, using values that were read from the keys
			// ending in 1.
			if( comboBoxRadius3.ValueDouble == comboBoxLengthX3.ValueDouble
				&& comboBoxRadius3.ValueDouble == comboBoxLengthY3.ValueDouble )
			{
				double	L		= comboBoxW3.ValueDouble / 2;
				double	value	= comboBoxLengthX3.ValueDouble + L;
				double	R		= value / comboBoxW3.ValueDouble;

				// R
				comboBoxR3.ValueDouble = Calc.Round( R );
				radioButtonR3.Checked = true;
			}
			else
			{
				// 半径
				radioButtonRadius3.Checked = true;
			}

			{
				int		i;
				string	stdType;
				
				// Selects the first item whose Value matches the stored ElbowType string; with no
				// match, or no key (compared as ""), the selection is left unchanged.
				for( i = 0; i < comboBoxElbowType.Items.Count; i++ )
				{
					ValueListItem	item = comboBoxElbowType.Items[ i ] as ValueListItem;

					stdType	= "ElbowType";

					if( item.Value == @params.GetString( stdType, "" ) )
					{
						comboBoxElbowType.SelectedIndex = i;
						break;
					}
				}
			}

			{
				string	stdSplitType;
				int		no,_type;
				double	size;
				
				stdSplitType = "Distribution";

				// Defaults to the current index; the stored 0 or 2 is folded back to index 0 or 1.
				_type = @params.GetInt32( stdSplitType, comboBoxSplitType.SelectedIndex );

				no = ( _type == 0 ) ? 0 : 1;

				comboBoxSplitType.SelectedIndex = no;
				
				// In actual-size mode the stored split width is restored into Split3; its
				// text-change handler can then set Split2 to duct 1's width minus it.
				if( comboBoxSplitType.SelectedIndex == 1 )
				{
					string	stdSplitSize;
					stdSplitSize		= "DistributeSize";
					size				= @params.GetDouble( stdSplitSize, comboBoxSplit3.ValueDouble );
					comboBoxSplit3.ValueDouble	= size;
				}
				else
				{
					// In area-ratio mode the split widths are recomputed from the duct areas
					// instead of being read.
					SetSplitSize( 0 );
				}
			}

			string stdT16		= "T16";
			// Falls back to the checkbox's current state when the key is absent.
			checkBoxT16.Checked = @params.GetBoolean( stdT16, checkBoxT16.Checked );
			
			// Run last, so enablement, R-derived radii, split widths and the preview all follow
			// the loaded values.
			UpdateEnabled();
		}

		/// <summary>
		/// マトリックスのデフォルト値を取得します。
		/// </summary>
		/// <returns>マトリックスのデフォルト値</returns>
		/// <remarks>
		/// 異形の設置時の回転などの初期値を与えるために、スポットパーツコマンドから呼ばれます。
		/// </remarks>
		public override Matrix GetDefaultMatrix()
		{
			Matrix		matrix;

			// New parts start rotated 90 degrees about Z.
			matrix	= Matrix.RotationZ( 90 );

			return matrix;
		}

		/// <summary>
		/// パーツ構成メンバを取得します。
		/// </summary>
		/// <returns>パーツ構成メンバ</returns>
		/// <remarks>
		/// スポットパーツコマンドから呼ばれます。
		/// </remarks>
		/// <seealso cref="ValleLia.Databases.PartsItem"/>
		/// <seealso cref="ValleLia.Commands.Parts.SpotPartsCommand"/>
		public override PartsItem GetPartsItem()
		{
			// The size list order is W1, H1, W2, H2, W3, H3; the base GetPartsItem overload
			// receives them in this order.
			List< double >	pl	= new List< double >();

			pl.Add( comboBoxW1.ValueDouble );
			pl.Add( comboBoxH1.ValueDouble );
			pl.Add( comboBoxW2.ValueDouble );
			pl.Add( comboBoxH2.ValueDouble );
			pl.Add( comboBoxW3.ValueDouble );
			pl.Add( comboBoxH3.ValueDouble );

			PartsItem	item = GetPartsItem( pl.ToArray() );

			return item;
		}

		/// <summary>
		/// 設定パラメータを取得します。
		/// </summary>
		/// <param name="prmKey">パラメータのキー</param>
		/// <see cref="ValleLia.Application.Parameters"/>
		public override void AcquireParameters( string prmKey )
		{
			// 設置方法(点 / 直線or円)
			if( ! Arg.IsEdit )
			{
				// The placement method is stored under one shared key, not under prmKey, and is
				// restored only for new placements.
				radioButtonPoint.Checked	= Application.Parameters.GetBoolean( "Cmd.Parts.SpotParts.SetPoint", true );
				radioButtonEntity.Checked	= ! radioButtonPoint.Checked;
				
				comboBoxSideZ2.ValueDouble	= Application.Parameters.GetDouble( prmKey + "SideZ2", comboBoxSideZ2.ValueDouble );
				comboBoxSideZ3.ValueDouble	= Application.Parameters.GetDouble( prmKey + "SideZ3", comboBoxSideZ3.ValueDouble );
			}

			//
			// 1系統目の幅、高さ
			//
			comboBoxW1.ValueDouble	= Application.Parameters.GetDouble( prmKey + "W1", comboBoxW1.ValueDouble );
			comboBoxH1.ValueDouble	= Application.Parameters.GetDouble( prmKey + "H1", comboBoxH1.ValueDouble );

			//
			// 2系統目の幅、高さ
			//
			comboBoxW2.ValueDouble	= Application.Parameters.GetDouble( prmKey + "W2", comboBoxW2.ValueDouble );
			comboBoxH2.ValueDouble	= Application.Parameters.GetDouble( prmKey + "H2", comboBoxH2.ValueDouble );

			// 半径 or R
			radioButtonR2.Checked = Application.Parameters.GetBoolean( prmKey + "SelR2", true );
			radioButtonRadius2.Checked = ( ! radioButtonR2.Checked );
			
			// R
			comboBoxR2.ValueDouble = Application.Parameters.GetDouble( prmKey + "R2", 1 );

			// 半径
			double	tmp			= comboBoxW2.ValueDouble / 2;
			// The default inner radius is half the second duct's width rounded to whole units, for
			// example 400 gives 200, which equals what R 1 yields; X and Y then default to that
			// radius.
			double	defRadius	= Calc.Round( tmp, 0 );

			comboBoxRadius2.ValueDouble	= Application.Parameters.GetDouble( prmKey + "RadiusIn2", defRadius );
			comboBoxLengthX2.ValueDouble	= Application.Parameters.GetDouble( prmKey + "LengthX2", comboBoxRadius2.ValueDouble );
			comboBoxLengthY2.ValueDouble	= Application.Parameters.GetDouble( prmKey + "LengthY2", comboBoxRadius2.ValueDouble );

			//
			// 3系統目の幅、高さ
			//
			comboBoxW3.ValueDouble	= Application.Parameters.GetDouble( prmKey + "W3", comboBoxW3.ValueDouble );
			comboBoxH3.ValueDouble	= Application.Parameters.GetDouble( prmKey + "H3", comboBoxH3.ValueDouble );

			// R
			comboBoxR3.ValueDouble = Application.Parameters.GetDouble( prmKey + "R3", 1 );

			// 半径 or R
			radioButtonR3.Checked = Application.Parameters.GetBoolean( prmKey + "SelR3", true );
			radioButtonRadius3.Checked = ( ! radioButtonR3.Checked );

			// 半径
			tmp			= comboBoxW3.ValueDouble / 2;
			defRadius	= Calc.Round( tmp, 0 );

			comboBoxRadius3.ValueDouble	= Application.Parameters.GetDouble( prmKey + "RadiusIn3", defRadius );
			comboBoxLengthX3.ValueDouble	= Application.Parameters.GetDouble( prmKey + "LengthX3", comboBoxRadius3.ValueDouble );
			comboBoxLengthY3.ValueDouble	= Application.Parameters.GetDouble( prmKey + "LengthY3", comboBoxRadius3.ValueDouble );

			// イルボー種類
			comboBoxElbowType.SelectedIndex	= Application.Parameters.GetInt32( prmKey + "ElbowType", 0 );
		
			// 割付
			comboBoxSplitType.SelectedIndex	= Application.Parameters.GetInt32( prmKey + "SplitType", 0 );
			double	half		= comboBoxW1.ValueDouble / 2;
			// Default third split width is half of duct 1's width, for example 800 gives 400.
			double	default3	= Calc.Round( half, 0 );
			comboBoxSplit3.ValueDouble	= Application.Parameters.GetDouble( prmKey + "Split3", default3 );

			bool def = checkBoxT16.Checked;
			checkBoxT16.Checked = Application.Parameters.GetBoolean( prmKey + "T16", def );

			// In R mode this overwrites the radius and lengths just loaded with values derived
			// from R, and in area-ratio mode it overwrites the loaded split widths.
			UpdateEnabled();
		}

		/// <summary>
		/// 設定パラメータを設定します。
		/// </summary>
		/// <param name="prmKey">パラメータのキー</param>
		/// <see cref="ValleLia.Application.Parameters"/>
		public override void UpdateParameters( string prmKey )
		{
			// 設置方法(点 / 直線or円)
			if( ! Arg.IsEdit )
			{
				// Saved only for new placements, matching the condition in AcquireParameters.
				Application.Parameters.set_Boolean( "Cmd.Parts.SpotParts.SetPoint", this.radioButtonPoint.Checked );

				// Z offsets are only saved when not editing, since edit mode leaves those boxes
				// blank.
				Application.Parameters.set_Double( prmKey + "SideZ2", comboBoxSideZ2.ValueDouble );
				Application.Parameters.set_Double( prmKey + "SideZ3", comboBoxSideZ3.ValueDouble );
			}

			//
			// 1系統目の幅、高さ
			//
			Application.Parameters.set_Double( prmKey + "W1", comboBoxW1.ValueDouble );
			Application.Parameters.set_Double( prmKey + "H1", comboBoxH1.ValueDouble );

			//
			// 2系統目の幅、高さ
			//
			Application.Parameters.set_Double( prmKey + "W2", comboBoxW2.ValueDouble );
			Application.Parameters.set_Double( prmKey + "H2", comboBoxH2.ValueDouble );

			// 半径 or R
			Application.Parameters.set_Boolean( prmKey + "SelR2", radioButtonR2.Checked );
			
			// 半径
			Application.Parameters.set_Double( prmKey + "RadiusIn2", comboBoxRadius2.ValueDouble );
			Application.Parameters.set_Double( prmKey + "LengthX2", comboBoxLengthX2.ValueDouble );
			Application.Parameters.set_Double( prmKey + "LengthY2", comboBoxLengthY2.ValueDouble );

			//
			// 3系統目の幅、高さ
			//
			Application.Parameters.set_Double( prmKey + "W3", comboBoxW3.ValueDouble );
			Application.Parameters.set_Double( prmKey + "H3", comboBoxH3.ValueDouble );

			// 半径 or R
			Application.Parameters.set_Boolean( prmKey + "SelR3", radioButtonR3.Checked );

			// 半径
			Application.Parameters.set_Double( prmKey + "RadiusIn3", comboBoxRadius3.ValueDouble );
			Application.Parameters.set_Double( prmKey + "LengthX3", comboBoxLengthX3.ValueDouble );
			Application.Parameters.set_Double( prmKey + "LengthY3", comboBoxLengthY3.ValueDouble );

			// イルボー種類
			Application.Parameters.set_Int32( prmKey + "ElbowType", comboBoxElbowType.SelectedIndex );
		
			// 割付
			Application.Parameters.set_Int32( prmKey + "SplitType", comboBoxSplitType.SelectedIndex );
			Application.Parameters.set_Double( prmKey + "Split3", comboBoxSplit3.ValueDouble );

			// Keys written here must match those read by AcquireParameters under the same prmKey.
			Application.Parameters.set_Boolean(( prmKey + "T16" ),checkBoxT16.Checked);
			
		}

		/// <summary>
		/// 入力データの妥当性を検査します。
		/// </summary>
		/// <returns>不正な入力項目の一覧</returns>
		public override StringCollection IsValid()
		{
			// Collects a label for each bad input; an empty collection means the panel is valid. A
			// field counts as bad when its text is empty or its numeric value is zero or less.
			StringCollection	strings		= new StringCollection();

			// W1
			if( string.IsNullOrEmpty( comboBoxW1.Text ) || comboBoxW1.ValueDouble <= 0.0 )
			{
				strings.Add( "W1(幅)" );
			}
			
			// H1
			if( string.IsNullOrEmpty( comboBoxH1.Text ) || comboBoxH1.ValueDouble <= 0.0 )
			{
				strings.Add( "H1(厚み)" );
			}

			// W2
			if( string.IsNullOrEmpty( comboBoxW2.Text ) || comboBoxW2.ValueDouble <= 0.0 )
			{
				strings.Add( "W2(幅)" );
			}

			// H2
			if( string.IsNullOrEmpty( comboBoxH2.Text ) || comboBoxH2.ValueDouble <= 0.0 )
			{
				strings.Add( "H2(厚み)" );
			}
			
			// R2
			if( radioButtonR2.Checked )
			{
				if( string.IsNullOrEmpty( comboBoxR2.Text ) || comboBoxR2.ValueDouble <= 0.0 )
				{
					strings.Add( "R2(曲率)" );
				}
			}
			// 半径2
			else
			{
				// The inner radius must also not exceed the smaller of X2 and Y2; for example
				// radius 300 with X2 250 and Y2 400 is flagged. SetRadiusR2 mode 1 raises the
				// lengths to avoid this.
				if( string.IsNullOrEmpty( comboBoxRadius2.Text ) || comboBoxRadius2.ValueDouble <= 0.0 || comboBoxRadius2.ValueDouble > System.Math.Min( comboBoxLengthX2.ValueDouble, comboBoxLengthY2.ValueDouble ) )
				{
					strings.Add( "RI2(内半径)" );
				}

				// Lengths are checked only while enabled; connect mode disables them because
				// SelectedConnectPoints derives them from the picked points.
				if( comboBoxLengthX2.Enabled )
				{
					if( string.IsNullOrEmpty( comboBoxLengthX2.Text ) || comboBoxLengthX2.ValueDouble <= 0.0 )
					{
						strings.Add( "X2(長さ)" );
					}
				}

				if( comboBoxLengthY2.Enabled )
				{
					if( string.IsNullOrEmpty( comboBoxLengthY2.Text ) || comboBoxLengthY2.ValueDouble <= 0.0 )
					{
						strings.Add( "Y2(長さ)" );
					}
				}
			}
			
			// The Z offset only needs to be non-empty; zero or negative offsets are accepted.
			if( ! Arg.IsEdit )
			{
				// SideZ2
				if( string.IsNullOrEmpty( comboBoxSideZ2.Text ) )
				{
					strings.Add( "Z2(高さ)" );
				}
			}
			
			// W3
			if( string.IsNullOrEmpty( comboBoxW3.Text ) || comboBoxW3.ValueDouble <= 0.0 )
			{
				strings.Add( "W3(幅)" );
			}
			
			// H3
			if( string.IsNullOrEmpty( comboBoxH3.Text ) || comboBoxH3.ValueDouble <= 0.0 )
			{
				strings.Add( "H3(厚み)" );
			}

			// R3
			if( radioButtonR3.Checked )
			{
				if( string.IsNullOrEmpty( comboBoxR3.Text ) || comboBoxR3.ValueDouble <= 0.0 )
				{
					strings.Add( "R3(曲率)" );
				}
			}
			// 半径3
			else
			{
				if( string.IsNullOrEmpty( comboBoxRadius3.Text ) || comboBoxRadius3.ValueDouble <= 0.0 || comboBoxRadius3.ValueDouble > System.Math.Min( comboBoxLengthX3.ValueDouble, comboBoxLengthY3.ValueDouble ) )
				{
					strings.Add( "RI3(内半径)" );
				}

				if( comboBoxLengthX3.Enabled )
				{
					if( string.IsNullOrEmpty( comboBoxLengthX3.Text ) || comboBoxLengthX3.ValueDouble <= 0.0 )
					{
						strings.Add( "X3(長さ)" );
					}
				}
				
				if( comboBoxLengthY3.Enabled )
				{
					if( string.IsNullOrEmpty( comboBoxLengthY3.Text ) || comboBoxLengthY3.ValueDouble <= 0.0 )
					{
						strings.Add( "Y3(長さ)" );
					}
				}
			}
			
			if( ! Arg.IsEdit )
			{
				// SideZ3
				if( string.IsNullOrEmpty( comboBoxSideZ3.Text ) )
				{
					strings.Add( "Z3(高さ)" );
				}
			}

			// Split widths are user inputs only in actual-size mode, so only then must both be
			// positive.
			if( comboBoxSplitType.SelectedIndex == 1 )
			{
				// SplitSize2
				if( string.IsNullOrEmpty( comboBoxSplit2.Text ) || comboBoxSplit2.ValueDouble <= 0.0 )
				{
					strings.Add( "S2(割付幅)" );
				}

				// SplitSize3
				if( string.IsNullOrEmpty( comboBoxSplit3.Text ) || comboBoxSplit3.ValueDouble <= 0.0 )
				{
					strings.Add( "S3(割付幅)" );
				}
			}
		
			// Returned even when empty; callers decide validity from its count.
			return strings;
		}

		/// <summary>
		/// イメージのファイルパスを取得します。
		/// </summary>
		/// <returns>イメージのファイルパス</returns>
		public override string GetImagePath()
		{
			// With no elbow type selected there is no image to show.
			if( comboBoxElbowType.SelectedIndex == -1 )
			{
				return "";
			}
			
			string		path;
			ValueListItem	type;

			type = comboBoxElbowType.Items[ comboBoxElbowType.SelectedIndex ] as ValueListItem;

			// For a base path P and elbow value V the result is "P.V", or "P.V.T16" when the
			// checkbox is set.
			path = base.GetImagePath() + ( "." + type.Value );

			if( checkBoxT16.Checked )
			{
				path	= path + ( ".T16" );
			}

			return path;
		}


		/// <summary>
		/// 作図のイベントを記録する。
		/// </summary>
		public override void SelectedConnectPoints( List<Point> points, Point baseVector, SettingsProvider ductParam )
		{
			// Z crossed with the base direction gives a horizontal vector perpendicular to duct 1,
			// which serves as the side test below.
			Point vector = Point.Cross( Point.ZVector, baseVector );
			// Duct 1's size comes from keys SelectedEntity writes for pick 0, falling back to the
			// boxes.
			double	W1	= ductParam.GetDouble("Duct_W1",comboBoxW1.ValueDouble);
			double	H1	= ductParam.GetDouble("Duct_H1",comboBoxH1.ValueDouble);
			// These read the underscore keys written by SelectedEntity, not the final
			// Duct_W2/Duct_W3 keys; when absent, each width falls back to its typed value.
			double	W2	= ductParam.GetDouble("_Duct_W2",comboBoxW2.ValueDouble);
			double	H2	= ductParam.GetDouble("_Duct_H2",comboBoxH2.ValueDouble);
			double	W3	= ductParam.GetDouble("_Duct_W3",comboBoxW3.ValueDouble);
			double	H3	= ductParam.GetDouble("_Duct_H3",comboBoxH3.ValueDouble);

			// Branch angles default to 90 degrees when SelectedEntity did not record one.
			double	angle2	= ductParam.GetDouble("_Angle2",90 );
			double	angle3	= ductParam.GetDouble("_Angle3",90) ;

			bool	connected2	= ductParam.GetBoolean("Connected2",false);
			bool	connected3	= ductParam.GetBoolean("Connected3",false);

			bool	swap	= false;
			// With at least a second pick, its side decides the branch order: a positive component
			// along the side vector makes the second pick the third duct. Sizes, angles and
			// connection flags are then swapped, and the final Duct_W2/Duct_W3 keys are written
			// either way.
			if( points.Count > 1 )
			{
				//　2番目の点が左にある場合は 三番目のダクトが左
				if( (points[1] - points[0]).ComponentsOfVector(vector) > 0.0 )
				{
					ductParam.set_Double("Duct_W2",W3);
					ductParam.set_Double("Duct_W3",W2);
					ductParam.set_Double("Duct_H2",H3);
					ductParam.set_Double("Duct_H3",H2);
					ductParam.set_Double("Angle2",angle3);
					ductParam.set_Double("Angle3",angle2);
					double wkW3 = W3;
					W3	= W2;
					W2	= wkW3;
					double wkH3 = H3;
					H3	= H2;
					H2	= wkH3;
					double wkangle3	= angle3;
					angle3 = angle2;
					angle2 = wkangle3;
					bool	wkconnected3	= connected3;
					connected3 = connected2;
					connected2 = wkconnected3;
					// Tells the blocks below that the second pick belongs to the third duct and
					// the third pick to the second.
					swap = true;
				}
				else
				{
					ductParam.set_Double("Duct_W2",W2);
					ductParam.set_Double("Duct_W3",W3);
					ductParam.set_Double("Duct_H2",H2);
					ductParam.set_Double("Duct_H3",H3);
					ductParam.set_Double("Angle2",angle2);
					ductParam.set_Double("Angle3",angle3);
				}
			}

			//２番目のダクトのこちら向き
			Matrix oleMatrix2 = Matrix.RotationZ(-angle2); 
			// The two branches turn to opposite sides: the second duct's direction is rotated by
			// -angle2 and the third duct's by +angle3.
			Point Direction2 = baseVector * oleMatrix2;
			// ３番目のダクトのこちら向き
			Matrix oleMatrix3 = Matrix.RotationZ(angle3);
			Point Direction3 = baseVector * oleMatrix3;

			if( points.Count > 1 )
			{
				// Difference from the first pick, whose Z component feeds the offset when the
				// branch is connected or at another height.
				Point result = new Point();
				Point newpoint = points[1] - points[0];
				if (swap )
				{
					// The bend corner is where duct 1's axis meets the branch axis through the
					// pick. Lengths are measured from the corner less half the crossing duct's
					// width; for example a corner 1000 from points[0] with W3 400 gives LengthX1
					// 800.
					Line.GetCrossPointXY(points[0],points[0] + baseVector,points[1],points[1] + Direction3, ref result);
					ductParam.set_Double("LengthX1",result.DistanceXY(points[0]) - W3*0.5);
					ductParam.set_Double("LengthY1",result.DistanceXY(points[1]) - W1*0.5);
					// This tests connected3 because the flags were swapped above, so it is the
					// flag that belongs to the second pick. The typed offset is kept only when the
					// point is not on an existing duct and lies at the inlet's height.
					if( ! connected3 && Calc.IsNearValue(points[1].Z,points[0].Z))
					{
						ductParam.set_Double("Z3(ずれ)",comboBoxSideZ3.ValueDouble);
					}
					else
					{
						// Offset is the height difference plus half the difference in duct
						// heights; for example dz 100, H1 300 and H3 200 give 150.
						ductParam.set_Double("Z3(ずれ)",newpoint.ComponentsOfVector(Point.ZVector) + (H1 - H3)*0.5);
					}

					// Until a third pick arrives, the other branch keeps its typed lengths and
					// offset.
					ductParam.set_String("LengthX2",comboBoxLengthX2.Text);
					ductParam.set_String("LengthY2",comboBoxLengthY2.Text);
					ductParam.set_Double("Z2(ずれ)",comboBoxSideZ2.ValueDouble);
				}
				else
				{
					// Unswapped case: the second pick is the second duct, so its lengths go under
					// the keys ending in 2.
					Line.GetCrossPointXY(points[0],points[0] + baseVector,points[1],points[1] + Direction2,ref result);
					ductParam.set_Double("LengthX2",result.DistanceXY(points[0]) - W2*0.5);
					ductParam.set_Double("LengthY2",result.DistanceXY(points[1]) - W1*0.5);
					if( ! connected2 && Calc.IsNearValue(points[1].Z,points[0].Z))
					{
						ductParam.set_Double("Z2(ずれ)",comboBoxSideZ2.ValueDouble);
					}
					else
					{
						ductParam.set_Double("Z2(ずれ)",newpoint.ComponentsOfVector(Point.ZVector)+ (H1 - H2)*0.5);
					}

					ductParam.set_String("LengthX1",comboBoxLengthX3.Text);
					ductParam.set_String("LengthY1",comboBoxLengthY3.Text);

					ductParam.set_Double("Z3(ずれ)",comboBoxSideZ3.ValueDouble);
				}
			}
			else
			{
				// With only one pick, both branches keep their typed lengths.
				ductParam.set_String("LengthX2",comboBoxLengthX2.Text);
				ductParam.set_String("LengthY2",comboBoxLengthY2.Text);
				ductParam.set_String("LengthX1",comboBoxLengthX3.Text);
				ductParam.set_String("LengthY1",comboBoxLengthY3.Text);
			}

			// A third pick sets the remaining branch: the second duct when swapped, otherwise the
			// third.
			if( points.Count > 2 )
			{
				Point result = new Point();
				Point newpoint = points[2] - points[0];
				if ( swap )
				{
					Line.GetCrossPointXY(points[0], points[0] + baseVector, points[2],
					                     points[2] + Direction2, ref result);
					ductParam.set_Double("LengthX2", result.DistanceXY(points[0]) - W2 * 0.5);
					ductParam.set_Double("LengthY2", result.DistanceXY(points[2]) - W1 * 0.5);
					if ( ! connected2 && Calc.IsNearValue(points[2].Z,points[0].Z))
					{
						ductParam.set_Double("Z2(ずれ)",comboBoxSideZ2.ValueDouble);
					}
					else
					{
						ductParam.set_Double("Z2(ずれ)",newpoint.ComponentsOfVector(Point.ZVector) + (H1 - H2)*0.5);
					}

				}
				else
				{
					Line.GetCrossPointXY(points[0], points[0] + baseVector, points[2],
					                     points[2] + Direction3, ref result);
					ductParam.set_Double("LengthX1", result.DistanceXY(points[0]) - W3 * 0.5);
					ductParam.set_Double("LengthY1", result.DistanceXY(points[2]) - W1 * 0.5);
					if ( ! connected3 && Calc.IsNearValue(points[2].Z,points[0].Z) )
					{
						ductParam.set_Double("Z3(ずれ)",comboBoxSideZ3.ValueDouble);
					}
					else
					{
						ductParam.set_Double("Z3(ずれ)",newpoint.ComponentsOfVector(Point.ZVector) + (H1 - H3)*0.5);
					}
				}
			}
		}

		/// <summary>
		/// 作図のイベントを記録する。
		/// </summary>
		public override bool SelectedEntity( ValleLia.Entities.FacilityItems.ChainedItem item, int no, ValleLia.Math.Point baseVector, ValleLia.Math.Point normal, ValleLia.Tools.SettingsProvider ductParam )
		{
			double angle;
			Matrix mt   = new Matrix();
			Point vector = new Point();
			Point item2dvector = new Point();
			// For branch picks on an existing item, the base direction and the item's direction
			// are projected into the plane of the given normal so their angle can be measured in
			// 2D.
			if( no > 0 && item != null)  
			{
				Point normal2 = normal.Vertical();
				mt = Matrix.ToPlane(normal,normal2);
				vector =	baseVector * mt;
				item2dvector = item.Vector * mt;
			}
			// Picking a rectangular duct adopts its nearest size. Branch sizes go to underscore
			// keys so SelectedConnectPoints can assign them to the second or third duct after the
			// side test.
			if (item != null && item.Size.IsRectDuctType() )
			{
				Size size = item.GetNearRectDuctSize(normal);
				switch( no )
				{
					case 0:
						ductParam.set_Double("Duct_W1", size.W);
						ductParam.set_Double("Duct_H1", size.H);
						break;
					case 1:
						ductParam.set_Double("_Duct_W2", size.W);
						ductParam.set_Double("_Duct_H2", size.H);
						ductParam.set_Boolean("Connected2",true);
						break;
					case 2:
						ductParam.set_Double("_Duct_W3",size.W);
						ductParam.set_Double("_Duct_H3",size.H);
						ductParam.set_Boolean("Connected3",true);
						break;
				}
			}
			else
			{
				// Anything else uses the typed sizes and marks the branch as not connected, so
				// SelectedConnectPoints may keep the typed Z offset.
				switch( no )
				{
					case 0:
						ductParam.set_String("Duct_W1", comboBoxW1.Text );
						ductParam.set_String("Duct_H1", comboBoxH1.Text );							break;
					case 1:
						ductParam.set_String("_Duct_W2", comboBoxW2.Text );
						ductParam.set_String("_Duct_H2", comboBoxH2.Text );
						ductParam.set_Boolean("Connected2",false);
						break;
					case 2:
						ductParam.set_String("_Duct_W3", comboBoxW3.Text );
						ductParam.set_String("_Duct_H3", comboBoxH3.Text );
						ductParam.set_Boolean("Connected3",false);
						break;
				}
			}

			if ( item != null)
			{
				if ( no > 0)
				{
					// The angle is measured from the reversed item direction; for example an
					// AngleXY of 90 gives 90 and 180 gives 0.
					angle = System.Math.Abs( 180 - vector.AngleXY(item2dvector));
					switch (no)
					{
						case 1:
							ductParam.set_Double("_Angle2", angle);
							// Picking the first branch again clears a third-branch angle left over
							// from an earlier sequence.
							ductParam.Remove("_Angle3");
							break;
						case 2:
							ductParam.set_Double("_Angle3", angle);
							break;
					}
				}
			}
			else //直接選択
			{
				// Direct picks store 90 degrees for branches; pick 0 clears both, so
				// SelectedConnectPoints falls back to its 90-degree defaults.
				switch( no )
				{
					case 0:
						ductParam.Remove("_Angle2");
						ductParam.Remove("_Angle3");
						break;
					case 1:
						ductParam.set_Double("_Angle2", 90);
						ductParam.Remove("_Angle3");
						break;
					case 2:
						ductParam.set_Double("_Angle3", 90);
						break;
				}
			}
			// Every pick is accepted.
			return true;
			
		}

		/// <summary>
		/// R2から半径を生成する
		/// </summary>
		private void SetRadiusR2( int no )
		{

			// R -> 半径
			if ( no == 0)
			{
				// Mode 0, R to radius, acts only in R mode: radius = W2 * R - W2 / 2 rounded, for
				// example W2 400 and R 1.5 give 400. Radius, X and Y are set equal, the pattern
				// SetSpotPartsParameters later detects as R mode.
				if( radioButtonR2.Checked )
				{
					double	R		= comboBoxR2.ValueDouble;
					double	value	= comboBoxW2.ValueDouble * R;
					double	radius	= Calc.Round( value - comboBoxW2.ValueDouble / 2, 0 );

					comboBoxRadius2.ValueDouble = radius;
					comboBoxLengthX2.ValueDouble	= radius;
					comboBoxLengthY2.ValueDouble	= radius;
				}
			}
			// 半径 -> R
			else if( no == 1 )
			{
				// Mode 1, in radius mode, raises X and Y to at least the radius; for example
				// radius 300 and X 250 makes X 300, which satisfies IsValid's rule.
				if( radioButtonRadius2.Checked )
				{
					if( comboBoxRadius2.ValueDouble > comboBoxLengthX2.ValueDouble )
					{
						comboBoxLengthX2.ValueDouble	= comboBoxRadius2.ValueDouble;
					}
	
					if( comboBoxRadius2.ValueDouble > comboBoxLengthY2.ValueDouble )
					{
						comboBoxLengthY2.ValueDouble	= comboBoxRadius2.ValueDouble;
					}
				}
			}
			// 表示切替え
			else if( no == 2 )
			{
				// Mode 2 applies whichever of the two rules fits the selected radio button;
				// UpdateEnabled uses it to resync both modes.
				if( radioButtonR2.Checked )
				{
					double	R		= comboBoxR2.ValueDouble;
					double	value	= comboBoxW2.ValueDouble * R;
					double	radius	= Calc.Round( value - comboBoxW2.ValueDouble / 2, 0 );

					comboBoxRadius2.ValueDouble = radius;
					comboBoxLengthX2.ValueDouble	= radius;
					comboBoxLengthY2.ValueDouble	= radius;
				}
				else
				{
					if( comboBoxRadius2.ValueDouble > comboBoxLengthX2.ValueDouble )
					{
						comboBoxLengthX2.ValueDouble	= comboBoxRadius2.ValueDouble;
					}
	
					if( comboBoxRadius2.ValueDouble > comboBoxLengthY2.ValueDouble )
					{
						comboBoxLengthY2.ValueDouble	= comboBoxRadius2.ValueDouble;
					}
				}
			}
		}

		/// <summary>
		/// R3から半径を生成する
		/// </summary>
		private void SetRadiusR3( int no )
		{
			
			// R -> 半径
			if ( no == 0)
			{
				// Same conversion as SetRadiusR2, applied to the third duct's boxes.
				if( radioButtonR3.Checked )
				{
					double	R		= comboBoxR3.ValueDouble;
					double	value	= comboBoxW3.ValueDouble * R;
					double	radius	= Calc.Round( value - comboBoxW3.ValueDouble / 2, 0 );
	
					comboBoxRadius3.ValueDouble	= radius;
					comboBoxLengthX3.ValueDouble	= radius;
					comboBoxLengthY3.ValueDouble	= radius;
				}
			}
			// 半径 -> R
			else if( no == 1 )
			{
				// Raises the third duct's lengths to at least its radius, as in SetRadiusR2 mode
				// 1.
				if( radioButtonRadius3.Checked )
				{
					if( comboBoxRadius3.ValueDouble > comboBoxLengthX3.ValueDouble )
					{
						comboBoxLengthX3.ValueDouble	= comboBoxRadius3.ValueDouble;
					}
	
					if( comboBoxRadius3.ValueDouble > comboBoxLengthY3.ValueDouble )
					{
						comboBoxLengthY3.ValueDouble	= comboBoxRadius3.ValueDouble;
					}
				}
			}
			// 表示切替え
			else if( no == 2 )
			{
				// Resync for the third duct, choosing the rule by its radio button.
				if( radioButtonR3.Checked )
				{
					double	R		= comboBoxR3.ValueDouble;
					double	value	= comboBoxW3.ValueDouble * R;
					double	radius	= Calc.Round( value - comboBoxW3.ValueDouble / 2, 0 );
	
					comboBoxRadius3.ValueDouble	= radius;
					comboBoxLengthX3.ValueDouble	= radius;
					comboBoxLengthY3.ValueDouble	= radius;
				}
				else
				{
					if( comboBoxRadius3.ValueDouble > comboBoxLengthX3.ValueDouble )
					{
						comboBoxLengthX3.ValueDouble	= comboBoxRadius3.ValueDouble;
					}
	
					if( comboBoxRadius3.ValueDouble > comboBoxLengthY3.ValueDouble )
					{
						comboBoxLengthY3.ValueDouble	= comboBoxRadius3.ValueDouble;
					}
				}
			}
		}

		/// <summary>
		/// 割付幅を生成する
		/// </summary>
		private void SetSplitSize( int no )
		{
			// Cross-sectional areas of the third (A3) and second (A4) ducts.
			double	A3	= comboBoxW3.ValueDouble * comboBoxH3.ValueDouble;
			double	A4	= comboBoxW2.ValueDouble * comboBoxH2.ValueDouble;

			// If either area is zero, both split widths become zero and nothing else runs, which
			// also keeps A3 + A4 from being zero below.
			if( ( A3 * A4 ) == 0.0 )
			{
				comboBoxSplit2.ValueDouble	= 0;
				comboBoxSplit3.ValueDouble	= 0;
				return;
			}

			// Mode 0 only acts in area-ratio mode: Split2 = W1 * A4 / (A3 + A4) rounded, and
			// Split3 gets the rest. Example: W1 800, second duct 400x200 (80000), third 200x200
			// (40000) give 533 and 267.
			if( no == 0 )
			{
				// 断面積
				if( comboBoxSplitType.SelectedIndex == 0 )
				{
					double	W3		= comboBoxW1.ValueDouble * A4 / ( A3 + A4 );
					comboBoxSplit2.ValueDouble	= Calc.Round( W3, 0 );

					double	W		= comboBoxW1.ValueDouble;
					double	diff	= W - comboBoxSplit2.ValueDouble;

					comboBoxSplit3.ValueDouble	= diff;
				}
			}
			// 割付幅2
			else if( no == 1 )
			{
				// Mode 1: in actual-size mode an edited Split2 makes Split3 the remainder of duct
				// 1's width.
				if( comboBoxSplitType.SelectedIndex == 1 )
				{
					double	W		= comboBoxW1.ValueDouble;
					double	diff	= W - comboBoxSplit2.ValueDouble;

					comboBoxSplit3.ValueDouble	= diff;
				}
				
			}
			// 割付幅3
			else if( no == 2 )
			{
				// Mode 2 is the reverse: an edited Split3 sets Split2 to the remainder.
				if( comboBoxSplitType.SelectedIndex == 1 )
				{
					double	W		= comboBoxW1.ValueDouble;
					double	diff	= W - comboBoxSplit3.ValueDouble;

					comboBoxSplit2.ValueDouble	= diff;
				}
				
			}
			// 幅変更
			else if( no == 3 )
			{
				// Mode 3, used when duct 1's width changes, recomputes the area-ratio split in
				// either split mode.
				double	W3		= comboBoxW1.ValueDouble	* A4 / ( A3 + A4 );
				comboBoxSplit2.ValueDouble	= Calc.Round( W3, 0 );
				double	W		= comboBoxW1.ValueDouble;
				double	diff	= W - comboBoxSplit2.ValueDouble;

				comboBoxSplit3.ValueDouble	= diff;
				
			}
		}

		/// <summary>
		/// 変更
		/// </summary>
		private void UpdateEnabled()
		{
			// 既存追加
			{
				// R mode enables only the R box; radius mode enables the radius and both lengths.
				bool	sel		= radioButtonR2.Checked;

				comboBoxR2.Enabled			= sel;
				comboBoxRadius2.Enabled		= ! sel;
				comboBoxLengthX2.Enabled		= ! sel;
				comboBoxLengthY2.Enabled		= ! sel;
			}

			// 既存追加	
			{
				bool	sel		= radioButtonR3.Checked;

				comboBoxR3.Enabled			= sel;
				comboBoxRadius3.Enabled		= ! sel;
				comboBoxLengthX3.Enabled		= ! sel;
				comboBoxLengthY3.Enabled		= ! sel;
			}

			// 半径、R
			SetRadiusR2( 2 );
			// Brings radius and lengths in line with each branch's current mode.
			SetRadiusR3( 2 );

			// Tells listeners the preview image may need refreshing.
			raise_ImageChanged( null, null );

			// 割付
			if( comboBoxSplitType.SelectedIndex == 0 )
			{
				comboBoxSplit3.Enabled			= false;
				comboBoxSplit2.Enabled			= false;
			}
			else
			{
				comboBoxSplit3.Enabled			= true;
				comboBoxSplit2.Enabled			= true;
			}

			// 直線上に配置する場合は、長さが変わらない
			if( this.IsConnectMode() == true )
			{
				// Runs after the radio-based enablement on purpose, overriding it: in connect mode
				// the lengths come from picked points.
				comboBoxLengthX2.Enabled = false;
				comboBoxLengthY2.Enabled = false;
				comboBoxLengthX3.Enabled = false;
				comboBoxLengthY3.Enabled = false;
			}

			// Reapplies the edit-mode lock, since the steps above may have re-enabled controls.
			if( Arg.IsEdit )
			{
				radioButtonPoint.Enabled	= false;
				radioButtonEntity.Enabled	= false;
				comboBoxSideZ2.Enabled		= false;
				comboBoxSideZ3.Enabled		= false;
			}

			// Recomputes area-ratio split widths last, after any size changes above.
			SetSplitSize( 0 );
		}

		private void comboBoxW1_TextChanged(object sender, System.EventArgs e)
		{
			// Mode 3 recomputes the split even in actual-size mode.
			SetSplitSize( 3 );
		}

		private void comboBoxW2_TextChanged(object sender, System.EventArgs e)
		{
			// The second duct's width affects both the area-ratio split and the radius derived
			// from R.
			SetSplitSize( 0 );
			SetRadiusR2(0);
		}

		private void comboBoxW3_TextChanged(object sender, System.EventArgs e)
		{
			SetSplitSize( 0 );
			SetRadiusR3(0);
		}

		/// <summary>
		/// Shared by the second and third duct heights, which only affect the area ratio.
		/// </summary>
		private void comboBoxWH_TextChanged(object sender, System.EventArgs e)
		{
			SetSplitSize( 0 );
		}

		private void radioButtonR2_CheckedChanged(object sender, System.EventArgs e)
		{
			// Toggles which bend inputs are editable, then derives radius and lengths from R; in
			// radius mode SetRadiusR2(0) does nothing.
			bool	sel		= radioButtonR2.Checked;

			comboBoxR2.Enabled			= sel;
			comboBoxRadius2.Enabled		= ! sel;
			comboBoxLengthX2.Enabled		= ! sel;
			comboBoxLengthY2.Enabled		= ! sel;

			SetRadiusR2( 0 );
		}

		private void radioButtonR3_CheckedChanged(object sender, System.EventArgs e)
		{
			// Same toggle and R-derived update for the third duct.
			bool	sel		= radioButtonR3.Checked;

			comboBoxR3.Enabled			= sel;
			comboBoxRadius3.Enabled		= ! sel;
			comboBoxLengthX3.Enabled		= ! sel;
			comboBoxLengthY3.Enabled		= ! sel;

			SetRadiusR3( 0 );
		}

		private void comboBoxR2_TextChanged(object sender, System.EventArgs e)
		{
			// A new R immediately recomputes radius and lengths when R mode is on.
			SetRadiusR2( 0 );
		}

		private void comboBoxRadius2_TextChanged(object sender, System.EventArgs e)
		{
			// A new radius raises the lengths if they fall below it.
			SetRadiusR2( 1 );
		}

		private void comboBoxR3_TextChanged(object sender, System.EventArgs e)
		{
			SetRadiusR3( 0 );
		}

		private void comboBoxRadius3_TextChanged(object sender, System.EventArgs e)
		{
			SetRadiusR3( 1 );
		}

		private void comboBoxElbowType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A different elbow type changes the preview path built by GetImagePath.
			raise_ImageChanged( this, null );
		}

		private void comboBoxSplitType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Split widths are editable only in actual-size mode.
			if( comboBoxSplitType.SelectedIndex == 0 )
			{
				comboBoxSplit3.Enabled			= false;
				comboBoxSplit2.Enabled			= false;
			}
			else
			{
				comboBoxSplit3.Enabled			= true;
				comboBoxSplit2.Enabled			= true;
			}
			
			// In area-ratio mode this recomputes the widths; in actual-size mode it leaves them as
			// typed.
			SetSplitSize( 0 );
		}

		private void comboBoxSplit2_TextChanged(object sender, System.EventArgs e)
		{
			// Does nothing before initialization succeeds.
			if (this.aVailable == true)
			{
				bool	available = this.aVailable;
				// Cleared while SetSplitSize writes Split3, so Split3's handler skips instead of
				// writing Split2 back and looping; the previous value is restored afterwards.
				this.aVailable = false;
				SetSplitSize( 1 );
				this.aVailable = available;
			}
		}

		private void comboBoxSplit3_TextChanged(object sender, System.EventArgs e)
		{
			if (this.aVailable == true)
			{
				bool	available = this.aVailable;
				this.aVailable = false;
				// Mirror of the Split2 handler, guarded the same way.
				SetSplitSize( 2 );
				this.aVailable = available;
			}
		}

		/// <summary>
		/// False by default until OnInitializeCtrl succeeds, and briefly false while a split
		/// handler runs.
		/// </summary>
		private bool aVailable;

		private void radioButtonPoint_CheckedChanged(object sender, System.EventArgs e)
		{
			// Switching to point placement resets the matrix before enablement is refreshed.
			this.ResetMatrix();
			this.UpdateEnabled();
		}

		private void radioButtonEntity_CheckedChanged(object sender, System.EventArgs e)
		{
			// Connect mode depends on this radio button, so lengths are re-enabled or disabled.
			this.UpdateEnabled();
		}

		private void CheckBoxT16_CheckedChanged(object sender, System.EventArgs e)
		{
			// The T16 flag is part of the image path.
			raise_ImageChanged( null, null );
		}

		#region IMoveFocusByEnterKey メンバ

		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Enter moves focus through the inputs in this order, all in group 0.
			list.Add( comboBoxW1, 0 ); list.Add( comboBoxH1, 0 ); list.Add( comboBoxW2, 0 ); 
			list.Add( comboBoxH2, 0 ); list.Add( comboBoxR2, 0 ); list.Add( comboBoxRadius2, 0 ); 
			list.Add( comboBoxLengthX2, 0 ); list.Add( comboBoxLengthY2, 0 ); 
			list.Add( comboBoxSideZ2, 0 ); 
			list.Add( comboBoxW3, 0 ); list.Add( comboBoxH3, 0 ); list.Add( comboBoxR3, 0 ); 
			list.Add( comboBoxRadius3, 0 ); list.Add( comboBoxLengthX3, 0 );  
			list.Add( comboBoxLengthY3, 0 ); list.Add( comboBoxSideZ3, 0 ); list.Add( comboBoxElbowType, 0 ); 
			list.Add( comboBoxSplitType, 0 ); list.Add( comboBoxSplit2, 0 );
			list.Add( comboBoxSplit3, 0 );
		}

		#endregion
		public override bool IsConnectMode()
		{
			// Entity placement is connect mode, which SelectedEntity and SelectedConnectPoints
			// serve.
			return this.radioButtonEntity.Checked;
		}

		public override int GetConnectItemCount()
		{
			// Three picks: duct 1 and the two branches, matching the pick numbers 0 to 2 handled
			// in SelectedEntity.
			return 3;
		}

		public override int GetConnectAlignmentIndex()
		{
			return 7;
		}


	}
}
