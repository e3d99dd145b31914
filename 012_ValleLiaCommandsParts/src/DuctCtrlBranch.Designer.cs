using System;

namespace ValleLia.Commands.Parts
{
	partial class DuctCtrlBranch
	{
		private System.Windows.Forms.GroupBox groupBox3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxLength;
		private System.Windows.Forms.GroupBox groupBox1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW2;
		private System.Windows.Forms.GroupBox groupBox2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxZ2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxY2;
		private System.Windows.Forms.GroupBox groupBox4;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxY3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxZ3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxX3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW3;
		private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxRI3;
		private System.Windows.Forms.RadioButton radioButtonR3;
		private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxR3;
		private System.Windows.Forms.RadioButton radioButtonRI3;
		private System.Windows.Forms.GroupBox groupBox5;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxS3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxS2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxSplitType;
		private System.Windows.Forms.GroupBox groupBox;
		private System.Windows.Forms.RadioButton radioButtonEntity;
		private System.Windows.Forms.RadioButton radioButtonPoint;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panel1;
		private ValleLia.Forms.Controls.FlatButton flatButtonR;
		private ValleLia.Forms.Controls.FlatButton flatButtonL;
		private System.Windows.Forms.CheckBox checkBoxT16;
		private ValleLia.Forms.Controls.HelpIcon helpIconUseThicknessMoreThan15;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region コンポーネント デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlBranch));
			groupBox3 = new System.Windows.Forms.GroupBox();
			comboBoxLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			groupBox1 = new System.Windows.Forms.GroupBox();
			groupBox2 = new System.Windows.Forms.GroupBox();
			groupBox4 = new System.Windows.Forms.GroupBox();
			radioButtonRI3 = new System.Windows.Forms.RadioButton();
			comboBoxW1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			comboBoxH1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			comboBoxW2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			comboBoxY2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			comboBoxZ2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			comboBoxH2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			comboBoxW3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			comboBoxY3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			comboBoxX3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			comboBoxRI3 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
			comboBoxR3 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
			comboBoxH3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			groupBox5 = new System.Windows.Forms.GroupBox();
			comboBoxSplitType = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			comboBoxS3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			comboBoxS2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			comboBoxZ3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			groupBox = new System.Windows.Forms.GroupBox();
			panel1 = new System.Windows.Forms.Panel();
			label1 = new System.Windows.Forms.Label();
			flatButtonR = new ValleLia.Forms.Controls.FlatButton();
			flatButtonL = new ValleLia.Forms.Controls.FlatButton();
			radioButtonEntity = new System.Windows.Forms.RadioButton();
			radioButtonPoint = new System.Windows.Forms.RadioButton();
			checkBoxT16 = new System.Windows.Forms.CheckBox();
			helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
			radioButtonR3 = new System.Windows.Forms.RadioButton();
			groupBox3.SuspendLayout();
			groupBox1.SuspendLayout();
			groupBox2.SuspendLayout();
			groupBox4.SuspendLayout();
			groupBox5.SuspendLayout();
			groupBox.SuspendLayout();
			panel1.SuspendLayout();
			SuspendLayout();
			// 
			// comboBoxH2
			// 
			resources.ApplyResources(comboBoxH2, "comboBoxH2");
			comboBoxH2.MaxLength = 23;
			comboBoxH2.Name = "comboBoxH2";
			comboBoxH2.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			comboBoxH2.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			comboBoxH2.TextChanged += new System.EventHandler(comboBoxWH_TextChanged);
			// 
			// comboBoxH1
			// 
			resources.ApplyResources(comboBoxH1, "comboBoxH1");
			comboBoxH1.MaxLength = 23;
			comboBoxH1.Name = "comboBoxH1";
			comboBoxH1.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			comboBoxH1.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			comboBoxH1.TextChanged += new System.EventHandler(comboBoxWH_TextChanged);
			// 
			// comboBoxW2
			// 
			resources.ApplyResources(comboBoxW2, "comboBoxW2");
			comboBoxW2.MaxLength = 23;
			comboBoxW2.Name = "comboBoxW2";
			comboBoxW2.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			comboBoxW2.TextChanged += new System.EventHandler(comboBoxWH_TextChanged);
			// 
			// comboBoxW1
			// 
			resources.ApplyResources(comboBoxW1, "comboBoxW1");
			comboBoxW1.MaxLength = 23;
			comboBoxW1.Name = "comboBoxW1";
			comboBoxW1.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			comboBoxW1.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			comboBoxW1.TextChanged += new System.EventHandler(comboBoxW1_TextChanged);
			// 
			// comboBoxW3
			// 
			resources.ApplyResources(comboBoxW3, "comboBoxW3");
			comboBoxW3.MaxLength = 23;
			comboBoxW3.Name = "comboBoxW3";
			comboBoxW3.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			comboBoxW3.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			comboBoxW3.TextChanged += new System.EventHandler(comboBoxW3_TextChanged);
			// 
			// comboBoxH3
			// 
			resources.ApplyResources(comboBoxH3, "comboBoxH3");
			comboBoxH3.MaxLength = 23;
			comboBoxH3.Name = "comboBoxH3";
			comboBoxH3.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			comboBoxH3.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			comboBoxH3.TextChanged += new System.EventHandler(comboBoxWH_TextChanged);
			// 
			// groupBox3
			// 
			resources.ApplyResources(groupBox3, "groupBox3");
			groupBox3.Controls.Add(comboBoxLength);
			groupBox3.Name = "groupBox3";
			groupBox3.TabStop = false;
			// 
			// comboBoxLength
			// 
			resources.ApplyResources(comboBoxLength, "comboBoxLength");
			comboBoxLength.MaxLength = 23;
			comboBoxLength.Name = "comboBoxLength";
			comboBoxLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// groupBox1
			// 
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Controls.Add(comboBoxH1);
			groupBox1.Controls.Add(comboBoxW1);
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			resources.ApplyResources(groupBox2, "groupBox2");
			groupBox2.Controls.Add(comboBoxZ2);
			groupBox2.Controls.Add(comboBoxY2);
			groupBox2.Controls.Add(comboBoxH2);
			groupBox2.Controls.Add(comboBoxW2);
			groupBox2.Name = "groupBox2";
			groupBox2.TabStop = false;
			// 
			// comboBoxZ2
			// 
			resources.ApplyResources(comboBoxZ2, "comboBoxZ2");
			comboBoxZ2.MaxLength = 23;
			comboBoxZ2.Name = "comboBoxZ2";
			comboBoxZ2.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			comboBoxZ2.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// comboBoxY2
			// 
			resources.ApplyResources(comboBoxY2, "comboBoxY2");
			comboBoxY2.MaxLength = 23;
			comboBoxY2.Name = "comboBoxY2";
			comboBoxY2.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			comboBoxY2.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// groupBox4
			// 
			resources.ApplyResources(groupBox4, "groupBox4");
			groupBox4.Controls.Add(comboBoxH3);
			groupBox4.Controls.Add(comboBoxY3);
			groupBox4.Controls.Add(comboBoxZ3);
			groupBox4.Controls.Add(comboBoxX3);
			groupBox4.Controls.Add(comboBoxW3);
			groupBox4.Controls.Add(comboBoxRI3);
			groupBox4.Controls.Add(radioButtonR3);
			groupBox4.Controls.Add(comboBoxR3);
			groupBox4.Controls.Add(radioButtonRI3);
			groupBox4.Name = "groupBox4";
			groupBox4.TabStop = false;
			// 
			// comboBoxY3
			// 
			resources.ApplyResources(comboBoxY3, "comboBoxY3");
			comboBoxY3.MaxLength = 23;
			comboBoxY3.Name = "comboBoxY3";
			comboBoxY3.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			comboBoxY3.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// comboBoxZ3
			// 
			resources.ApplyResources(comboBoxZ3, "comboBoxZ3");
			comboBoxZ3.MaxLength = 23;
			comboBoxZ3.Name = "comboBoxZ3";
			comboBoxZ3.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			comboBoxZ3.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// comboBoxX3
			// 
			resources.ApplyResources(comboBoxX3, "comboBoxX3");
			comboBoxX3.MaxLength = 23;
			comboBoxX3.Name = "comboBoxX3";
			comboBoxX3.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			comboBoxX3.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// comboBoxRI3
			// 
			resources.ApplyResources(comboBoxRI3, "comboBoxRI3");
			comboBoxRI3.BoxOnly = true;
			comboBoxRI3.MaxLength = 32766;
			comboBoxRI3.Name = "comboBoxRI3";
			comboBoxRI3.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			comboBoxRI3.TextChanged += new System.EventHandler(comboBoxRI3_TextChanged);
			// 
			// radioButtonR3
			// 
			resources.ApplyResources(radioButtonR3, "radioButtonR3");
			radioButtonR3.Checked = true;
			radioButtonR3.Name = "radioButtonR3";
			radioButtonR3.TabStop = true;
			radioButtonR3.UseVisualStyleBackColor = true;
			radioButtonR3.CheckedChanged += new System.EventHandler(radioButtonR3RI3_CheckedChanged);
			// 
			// comboBoxR3
			// 
			resources.ApplyResources(comboBoxR3, "comboBoxR3");
			comboBoxR3.BoxOnly = true;
			comboBoxR3.MaxLength = 32766;
			comboBoxR3.Name = "comboBoxR3";
			comboBoxR3.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			comboBoxR3.TextChanged += new System.EventHandler(comboBoxR3_TextChanged);
			// 
			// radioButtonRI3
			// 
			resources.ApplyResources(radioButtonRI3, "radioButtonRI3");
			radioButtonRI3.Name = "radioButtonRI3";
			radioButtonRI3.UseVisualStyleBackColor = true;
			radioButtonRI3.CheckedChanged += new System.EventHandler(radioButtonR3RI3_CheckedChanged);
			// 
			// groupBox5
			// 
			resources.ApplyResources(groupBox5, "groupBox5");
			groupBox5.Controls.Add(comboBoxS3);
			groupBox5.Controls.Add(comboBoxS2);
			groupBox5.Controls.Add(comboBoxSplitType);
			groupBox5.Name = "groupBox5";
			groupBox5.TabStop = false;
			// 
			// comboBoxSplitType
			// 
			resources.ApplyResources(comboBoxSplitType, "comboBoxSplitType");
			comboBoxSplitType.MaxLength = 32766;
			comboBoxSplitType.Name = "comboBoxSplitType";
			comboBoxSplitType.Style = ValleLia.Forms.Controls.ValueBoxStyle.EditDropDown;
			comboBoxSplitType.SelectedIndexChanged += new System.EventHandler(comboBoxSplitType_SelectedIndexChanged);
			// 
			// comboBoxS3
			// 
			resources.ApplyResources(comboBoxS3, "comboBoxS3");
			comboBoxS3.MaxLength = 23;
			comboBoxS3.Name = "comboBoxS3";
			comboBoxS3.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			comboBoxS3.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			comboBoxS3.TextChanged += new System.EventHandler(comboBoxS3_TextChanged);
			// 
			// comboBoxS2
			// 
			resources.ApplyResources(comboBoxS2, "comboBoxS2");
			comboBoxS2.MaxLength = 23;
			comboBoxS2.Name = "comboBoxS2";
			comboBoxS2.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			comboBoxS2.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			comboBoxS2.TextChanged += new System.EventHandler(comboBoxS2_TextChanged);
			// 
			// groupBox
			// 
			resources.ApplyResources(groupBox, "groupBox");
			groupBox.Controls.Add(panel1);
			groupBox.Controls.Add(radioButtonEntity);
			groupBox.Controls.Add(radioButtonPoint);
			groupBox.Name = "groupBox";
			groupBox.TabStop = false;
			// 
			// panel1
			// 
			resources.ApplyResources(panel1, "panel1");
			panel1.Controls.Add(flatButtonR);
			panel1.Controls.Add(flatButtonL);
			panel1.Controls.Add(label1);
			panel1.Name = "panel1";
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// flatButtonR
			// 
			resources.ApplyResources(flatButtonR, "flatButtonR");
			flatButtonR.ButtonImageKey = "Cmd.Parts.DuctCtrlBranch.R";
			flatButtonR.Checked = true;
			flatButtonR.LargeImage = true;
			flatButtonR.Name = "flatButtonR";
			flatButtonR.ShowDisableChecked = true;
			flatButtonR.ShowImage = true;
			flatButtonR.ButtonClick += new System.EventHandler(flatButtonLR_Click);
			// 
			// flatButtonL
			// 
			resources.ApplyResources(flatButtonL, "flatButtonL");
			flatButtonL.ButtonImageKey = "Cmd.Parts.DuctCtrlBranch.L";
			flatButtonL.LargeImage = true;
			flatButtonL.Name = "flatButtonL";
			flatButtonL.ShowDisableChecked = true;
			flatButtonL.ShowImage = true;
			flatButtonL.ButtonClick += new System.EventHandler(flatButtonLR_Click);
			// 
			// radioButtonEntity
			// 
			resources.ApplyResources(radioButtonEntity, "radioButtonEntity");
			radioButtonEntity.Name = "radioButtonEntity";
			radioButtonEntity.UseVisualStyleBackColor = true;
			radioButtonEntity.CheckedChanged += new System.EventHandler(radioButtonEntity_CheckedChanged);
			// 
			// radioButtonPoint
			// 
			resources.ApplyResources(radioButtonPoint, "radioButtonPoint");
			radioButtonPoint.Checked = true;
			radioButtonPoint.Name = "radioButtonPoint";
			radioButtonPoint.TabStop = true;
			radioButtonPoint.UseVisualStyleBackColor = true;
			radioButtonPoint.CheckedChanged += new System.EventHandler(radioButtonPoint_CheckedChanged);
			// 
			// checkBoxT16
			// 
			resources.ApplyResources(checkBoxT16, "checkBoxT16");
			checkBoxT16.Name = "checkBoxT16";
			checkBoxT16.UseVisualStyleBackColor = true;
			checkBoxT16.CheckedChanged += new System.EventHandler(CheckBoxT16_CheckedChanged);
			// 
			// helpIconUseThicknessMoreThan15
			// 
			resources.ApplyResources(helpIconUseThicknessMoreThan15, "helpIconUseThicknessMoreThan15");
			helpIconUseThicknessMoreThan15.Name = "helpIconUseThicknessMoreThan15";
			helpIconUseThicknessMoreThan15.PageName = "DuctCtrlUseThicknessMoreThan15";
			// 
			// DuctCtrlBranch
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			Controls.Add(helpIconUseThicknessMoreThan15);
			Controls.Add(checkBoxT16);
			Controls.Add(groupBox);
			Controls.Add(groupBox5);
			Controls.Add(groupBox4);
			Controls.Add(groupBox2);
			Controls.Add(groupBox1);
			Controls.Add(groupBox3);
			Name = "DuctCtrlBranch";
			groupBox3.ResumeLayout(false);
			groupBox1.ResumeLayout(false);
			groupBox2.ResumeLayout(false);
			groupBox4.ResumeLayout(false);
			groupBox4.PerformLayout();
			groupBox5.ResumeLayout(false);
			groupBox.ResumeLayout(false);
			groupBox.PerformLayout();
			panel1.ResumeLayout(false);
			panel1.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
