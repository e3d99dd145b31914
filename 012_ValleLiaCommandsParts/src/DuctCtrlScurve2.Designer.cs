namespace ValleLia.Commands.Parts {
	partial class DuctCtrlScurve2 {
		/// <summary>
		/// 必要なデザイナ変数
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用中のリソースを破棄
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true</param>
		protected override void Dispose(bool disposing) {
			if(disposing && (this.components != null)) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッド
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlScurve2));
			this.comboBoxW1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxH1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxW2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxH2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.panelArrangeSection = new System.Windows.Forms.Panel();
			this.radioButtonArrangeSectionLower = new System.Windows.Forms.RadioButton();
			this.radioButtonArrangeSectionUpper = new System.Windows.Forms.RadioButton();
			this.labelArrangeSection = new System.Windows.Forms.Label();
			this.radioButtonArrangeSectionCenter = new System.Windows.Forms.RadioButton();
			this.comboBoxOffsetZ = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.panelArrangePlane = new System.Windows.Forms.Panel();
			this.labelArrangePlane = new System.Windows.Forms.Label();
			this.radioButtonArrangePlaneRight = new System.Windows.Forms.RadioButton();
			this.radioButtonArrangePlaneLeft = new System.Windows.Forms.RadioButton();
			this.radioButtonArrangePlaneCenter = new System.Windows.Forms.RadioButton();
			this.comboBoxOffsetY = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxL1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxL2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.labelH2 = new System.Windows.Forms.Label();
			this.checkBoxW2 = new System.Windows.Forms.CheckBox();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.radioButtonEntity = new System.Windows.Forms.RadioButton();
			this.radioButtonPoint = new System.Windows.Forms.RadioButton();
			this.checkBoxT16 = new System.Windows.Forms.CheckBox();
			this.helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
			this.groupBox3.SuspendLayout();
			this.panelArrangeSection.SuspendLayout();
			this.panelArrangePlane.SuspendLayout();
			this.groupBox1.SuspendLayout();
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
			// 
			// comboBoxH1
			// 
			resources.ApplyResources(this.comboBoxH1, "comboBoxH1");
			this.comboBoxH1.MaxLength = 23;
			this.comboBoxH1.Name = "comboBoxH1";
			this.comboBoxH1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxH1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxW2
			// 
			resources.ApplyResources(this.comboBoxW2, "comboBoxW2");
			this.comboBoxW2.MaxLength = 23;
			this.comboBoxW2.Name = "comboBoxW2";
			this.comboBoxW2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxH2
			// 
			resources.ApplyResources(this.comboBoxH2, "comboBoxH2");
			this.comboBoxH2.MaxLength = 23;
			this.comboBoxH2.Name = "comboBoxH2";
			this.comboBoxH2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxH2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxLength
			// 
			resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
			this.comboBoxLength.MaxLength = 23;
			this.comboBoxLength.Name = "comboBoxLength";
			this.comboBoxLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.panelArrangeSection);
			this.groupBox3.Controls.Add(this.panelArrangePlane);
			this.groupBox3.Controls.Add(this.comboBoxLength);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// panelArrangeSection
			// 
			resources.ApplyResources(this.panelArrangeSection, "panelArrangeSection");
			this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionLower);
			this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionUpper);
			this.panelArrangeSection.Controls.Add(this.labelArrangeSection);
			this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionCenter);
			this.panelArrangeSection.Controls.Add(this.comboBoxOffsetZ);
			this.panelArrangeSection.Name = "panelArrangeSection";
			// 
			// radioButtonArrangeSectionLower
			// 
			resources.ApplyResources(this.radioButtonArrangeSectionLower, "radioButtonArrangeSectionLower");
			this.radioButtonArrangeSectionLower.Checked = true;
			this.radioButtonArrangeSectionLower.Name = "radioButtonArrangeSectionLower";
			this.radioButtonArrangeSectionLower.TabStop = true;
			this.radioButtonArrangeSectionLower.UseVisualStyleBackColor = true;
			this.radioButtonArrangeSectionLower.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
			// 
			// radioButtonArrangeSectionUpper
			// 
			resources.ApplyResources(this.radioButtonArrangeSectionUpper, "radioButtonArrangeSectionUpper");
			this.radioButtonArrangeSectionUpper.Name = "radioButtonArrangeSectionUpper";
			this.radioButtonArrangeSectionUpper.UseVisualStyleBackColor = true;
			this.radioButtonArrangeSectionUpper.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
			// 
			// labelArrangeSection
			// 
			resources.ApplyResources(this.labelArrangeSection, "labelArrangeSection");
			this.labelArrangeSection.Name = "labelArrangeSection";
			// 
			// radioButtonArrangeSectionCenter
			// 
			resources.ApplyResources(this.radioButtonArrangeSectionCenter, "radioButtonArrangeSectionCenter");
			this.radioButtonArrangeSectionCenter.Name = "radioButtonArrangeSectionCenter";
			this.radioButtonArrangeSectionCenter.UseVisualStyleBackColor = true;
			this.radioButtonArrangeSectionCenter.CheckedChanged += new System.EventHandler(this.radioButtonArrangeSectionCenter_CheckedChanged);
			// 
			// comboBoxOffsetZ
			// 
			resources.ApplyResources(this.comboBoxOffsetZ, "comboBoxOffsetZ");
			this.comboBoxOffsetZ.MaxLength = 23;
			this.comboBoxOffsetZ.Name = "comboBoxOffsetZ";
			this.comboBoxOffsetZ.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxOffsetZ.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// panelArrangePlane
			// 
			resources.ApplyResources(this.panelArrangePlane, "panelArrangePlane");
			this.panelArrangePlane.Controls.Add(this.labelArrangePlane);
			this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneRight);
			this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneLeft);
			this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneCenter);
			this.panelArrangePlane.Controls.Add(this.comboBoxOffsetY);
			this.panelArrangePlane.Name = "panelArrangePlane";
			// 
			// labelArrangePlane
			// 
			resources.ApplyResources(this.labelArrangePlane, "labelArrangePlane");
			this.labelArrangePlane.Name = "labelArrangePlane";
			// 
			// radioButtonArrangePlaneRight
			// 
			resources.ApplyResources(this.radioButtonArrangePlaneRight, "radioButtonArrangePlaneRight");
			this.radioButtonArrangePlaneRight.Checked = true;
			this.radioButtonArrangePlaneRight.Name = "radioButtonArrangePlaneRight";
			this.radioButtonArrangePlaneRight.TabStop = true;
			this.radioButtonArrangePlaneRight.UseVisualStyleBackColor = true;
			this.radioButtonArrangePlaneRight.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
			// 
			// radioButtonArrangePlaneLeft
			// 
			resources.ApplyResources(this.radioButtonArrangePlaneLeft, "radioButtonArrangePlaneLeft");
			this.radioButtonArrangePlaneLeft.Name = "radioButtonArrangePlaneLeft";
			this.radioButtonArrangePlaneLeft.UseVisualStyleBackColor = true;
			this.radioButtonArrangePlaneLeft.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
			// 
			// radioButtonArrangePlaneCenter
			// 
			resources.ApplyResources(this.radioButtonArrangePlaneCenter, "radioButtonArrangePlaneCenter");
			this.radioButtonArrangePlaneCenter.Name = "radioButtonArrangePlaneCenter";
			this.radioButtonArrangePlaneCenter.UseVisualStyleBackColor = true;
			this.radioButtonArrangePlaneCenter.CheckedChanged += new System.EventHandler(this.radioButtonArrangePlaneCenter_CheckedChanged);
			// 
			// comboBoxOffsetY
			// 
			resources.ApplyResources(this.comboBoxOffsetY, "comboBoxOffsetY");
			this.comboBoxOffsetY.MaxLength = 23;
			this.comboBoxOffsetY.Name = "comboBoxOffsetY";
			this.comboBoxOffsetY.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxOffsetY.ValueType = ValleLia.Forms.Controls.ValueType.Double;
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
			// comboBoxL2
			// 
			resources.ApplyResources(this.comboBoxL2, "comboBoxL2");
			this.comboBoxL2.MaxLength = 23;
			this.comboBoxL2.Name = "comboBoxL2";
			this.comboBoxL2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxL2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxL2.TextChanged += new System.EventHandler(this.comboBoxL2_TextChanged);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.comboBoxL1);
			this.groupBox1.Controls.Add(this.comboBoxW1);
			this.groupBox1.Controls.Add(this.comboBoxH1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.labelH2);
			this.groupBox2.Controls.Add(this.comboBoxL2);
			this.groupBox2.Controls.Add(this.comboBoxW2);
			this.groupBox2.Controls.Add(this.checkBoxW2);
			this.groupBox2.Controls.Add(this.comboBoxH2);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// labelH2
			// 
			resources.ApplyResources(this.labelH2, "labelH2");
			this.labelH2.Name = "labelH2";
			// 
			// checkBoxW2
			// 
			resources.ApplyResources(this.checkBoxW2, "checkBoxW2");
			this.checkBoxW2.Name = "checkBoxW2";
			this.checkBoxW2.UseVisualStyleBackColor = true;
			this.checkBoxW2.CheckedChanged += new System.EventHandler(this.checkBoxW2_CheckedChanged);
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
			// DuctCtrlScurve2
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.helpIconUseThicknessMoreThan15);
			this.Controls.Add(this.checkBoxT16);
			this.Controls.Add(this.groupBox);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox3);
			this.Name = "DuctCtrlScurve2";
			this.groupBox3.ResumeLayout(false);
			this.panelArrangeSection.ResumeLayout(false);
			this.panelArrangeSection.PerformLayout();
			this.panelArrangePlane.ResumeLayout(false);
			this.panelArrangePlane.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox.ResumeLayout(false);
			this.groupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxLength;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxL1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxL2;
		private System.Windows.Forms.GroupBox groupBox;
		private System.Windows.Forms.RadioButton radioButtonEntity;
		private System.Windows.Forms.RadioButton radioButtonPoint;
		private System.Windows.Forms.CheckBox checkBoxW2;
		private System.Windows.Forms.Panel panelArrangeSection;
		private System.Windows.Forms.RadioButton radioButtonArrangeSectionLower;
		private System.Windows.Forms.RadioButton radioButtonArrangeSectionUpper;
		private System.Windows.Forms.Label labelArrangeSection;
		private System.Windows.Forms.RadioButton radioButtonArrangeSectionCenter;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxOffsetZ;
		private System.Windows.Forms.Panel panelArrangePlane;
		private System.Windows.Forms.Label labelArrangePlane;
		private System.Windows.Forms.RadioButton radioButtonArrangePlaneRight;
		private System.Windows.Forms.RadioButton radioButtonArrangePlaneLeft;
		private System.Windows.Forms.RadioButton radioButtonArrangePlaneCenter;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxOffsetY;
		private System.Windows.Forms.Label labelH2;
		private System.Windows.Forms.CheckBox checkBoxT16;
		private ValleLia.Forms.Controls.HelpIcon helpIconUseThicknessMoreThan15;
	}
}
