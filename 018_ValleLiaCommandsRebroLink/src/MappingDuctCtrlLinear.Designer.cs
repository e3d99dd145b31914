namespace ValleLia.Commands.RebroLink
{
    partial class MappingDuctCtrlLinear
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
        	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingDuctCtrlLinear));
        	this.groupBox3 = new System.Windows.Forms.GroupBox();
        	this.groupBox4 = new System.Windows.Forms.GroupBox();
        	this.boxLevelCheckBox = new System.Windows.Forms.CheckBox();
        	this.boxLevelHeightComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        	this.groupBox1 = new System.Windows.Forms.GroupBox();
        	this.boxSizeCheckBox = new System.Windows.Forms.CheckBox();
        	this.boxHeightComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        	this.boxDepthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        	this.boxWidthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        	this.insulationTypeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        	this.boxCheckBox = new System.Windows.Forms.CheckBox();
        	this.insulationCheckBox = new System.Windows.Forms.CheckBox();
        	this.insulationThicknessComboBox = new ValleLia.Forms.Controls.ComboBoxWithUnit();
        	this.groupBox2 = new System.Windows.Forms.GroupBox();
        	this.groupBox5 = new System.Windows.Forms.GroupBox();
        	this.sizeCheckBox = new System.Windows.Forms.CheckBox();
        	this.widthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        	this.heightComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        	this.partsSubSetCodeTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
        	this.partsListBox = new System.Windows.Forms.ListBox();
        	this.groupBox6 = new System.Windows.Forms.GroupBox();
        	this.pithTypeCheckBox = new System.Windows.Forms.CheckBox();
        	this.imagePictureBox = new System.Windows.Forms.PictureBox();
        	this.pithTypeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        	this.groupBox3.SuspendLayout();
        	this.groupBox4.SuspendLayout();
        	this.groupBox1.SuspendLayout();
        	this.groupBox2.SuspendLayout();
        	this.groupBox5.SuspendLayout();
        	this.groupBox6.SuspendLayout();
        	((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).BeginInit();
        	this.SuspendLayout();
        	// 
        	// groupBox3
        	// 
        	resources.ApplyResources(this.groupBox3, "groupBox3");
        	this.groupBox3.Controls.Add(this.groupBox4);
        	this.groupBox3.Controls.Add(this.groupBox1);
        	this.groupBox3.Controls.Add(this.insulationTypeComboBox);
        	this.groupBox3.Controls.Add(this.boxCheckBox);
        	this.groupBox3.Controls.Add(this.insulationCheckBox);
        	this.groupBox3.Controls.Add(this.insulationThicknessComboBox);
        	this.groupBox3.Name = "groupBox3";
        	this.groupBox3.TabStop = false;
        	// 
        	// groupBox4
        	// 
        	resources.ApplyResources(this.groupBox4, "groupBox4");
        	this.groupBox4.Controls.Add(this.boxLevelCheckBox);
        	this.groupBox4.Controls.Add(this.boxLevelHeightComboBox);
        	this.groupBox4.Name = "groupBox4";
        	this.groupBox4.TabStop = false;
        	// 
        	// boxLevelCheckBox
        	// 
        	resources.ApplyResources(this.boxLevelCheckBox, "boxLevelCheckBox");
        	this.boxLevelCheckBox.Name = "boxLevelCheckBox";
        	this.boxLevelCheckBox.UseVisualStyleBackColor = true;
        	this.boxLevelCheckBox.CheckedChanged += new System.EventHandler(this.BoxLevelCheckBox_CheckedChanged);
        	// 
        	// boxLevelHeightComboBox
        	// 
        	resources.ApplyResources(this.boxLevelHeightComboBox, "boxLevelHeightComboBox");
        	this.boxLevelHeightComboBox.Name = "boxLevelHeightComboBox";
        	this.boxLevelHeightComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Type1;
        	this.boxLevelHeightComboBox.ValueType = ValleLia.Forms.Controls.ValueType.NumericPositive;
        	// 
        	// groupBox1
        	// 
        	resources.ApplyResources(this.groupBox1, "groupBox1");
        	this.groupBox1.Controls.Add(this.boxSizeCheckBox);
        	this.groupBox1.Controls.Add(this.boxHeightComboBox);
        	this.groupBox1.Controls.Add(this.boxDepthComboBox);
        	this.groupBox1.Controls.Add(this.boxWidthComboBox);
        	this.groupBox1.Name = "groupBox1";
        	this.groupBox1.TabStop = false;
        	// 
        	// boxSizeCheckBox
        	// 
        	resources.ApplyResources(this.boxSizeCheckBox, "boxSizeCheckBox");
        	this.boxSizeCheckBox.Name = "boxSizeCheckBox";
        	this.boxSizeCheckBox.UseVisualStyleBackColor = true;
        	this.boxSizeCheckBox.CheckedChanged += new System.EventHandler(this.BoxSizeCheckBox_CheckedChanged);
        	// 
        	// boxHeightComboBox
        	// 
        	resources.ApplyResources(this.boxHeightComboBox, "boxHeightComboBox");
        	this.boxHeightComboBox.Name = "boxHeightComboBox";
        	this.boxHeightComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Type1;
        	this.boxHeightComboBox.ValueType = ValleLia.Forms.Controls.ValueType.NumericPositive;
        	// 
        	// boxDepthComboBox
        	// 
        	resources.ApplyResources(this.boxDepthComboBox, "boxDepthComboBox");
        	this.boxDepthComboBox.Name = "boxDepthComboBox";
        	this.boxDepthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Type1;
        	this.boxDepthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.NumericPositive;
        	// 
        	// boxWidthComboBox
        	// 
        	resources.ApplyResources(this.boxWidthComboBox, "boxWidthComboBox");
        	this.boxWidthComboBox.Name = "boxWidthComboBox";
        	this.boxWidthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Type1;
        	this.boxWidthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.NumericPositive;
        	// 
        	// insulationTypeComboBox
        	// 
        	resources.ApplyResources(this.insulationTypeComboBox, "insulationTypeComboBox");
        	this.insulationTypeComboBox.Name = "insulationTypeComboBox";
        	this.insulationTypeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Type2;
        	// 
        	// boxCheckBox
        	// 
        	resources.ApplyResources(this.boxCheckBox, "boxCheckBox");
        	this.boxCheckBox.Name = "boxCheckBox";
        	this.boxCheckBox.UseVisualStyleBackColor = true;
        	this.boxCheckBox.CheckedChanged += new System.EventHandler(this.BoxCheckBox_CheckedChanged);
        	// 
        	// insulationCheckBox
        	// 
        	resources.ApplyResources(this.insulationCheckBox, "insulationCheckBox");
        	this.insulationCheckBox.Name = "insulationCheckBox";
        	this.insulationCheckBox.UseVisualStyleBackColor = true;
        	this.insulationCheckBox.CheckedChanged += new System.EventHandler(this.InsulationCheckBox_CheckedChanged);
        	// 
        	// insulationThicknessComboBox
        	// 
        	resources.ApplyResources(this.insulationThicknessComboBox, "insulationThicknessComboBox");
        	this.insulationThicknessComboBox.BoxOnly = true;
        	this.insulationThicknessComboBox.Name = "insulationThicknessComboBox";
        	this.insulationThicknessComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Type1;
        	this.insulationThicknessComboBox.ValueType = ValleLia.Forms.Controls.ValueType.NumericPositive;
        	// 
        	// groupBox2
        	// 
        	resources.ApplyResources(this.groupBox2, "groupBox2");
        	this.groupBox2.Controls.Add(this.groupBox5);
        	this.groupBox2.Controls.Add(this.partsSubSetCodeTextBox);
        	this.groupBox2.Controls.Add(this.partsListBox);
        	this.groupBox2.Name = "groupBox2";
        	this.groupBox2.TabStop = false;
        	// 
        	// groupBox5
        	// 
        	resources.ApplyResources(this.groupBox5, "groupBox5");
        	this.groupBox5.Controls.Add(this.sizeCheckBox);
        	this.groupBox5.Controls.Add(this.widthComboBox);
        	this.groupBox5.Controls.Add(this.heightComboBox);
        	this.groupBox5.Name = "groupBox5";
        	this.groupBox5.TabStop = false;
        	// 
        	// sizeCheckBox
        	// 
        	resources.ApplyResources(this.sizeCheckBox, "sizeCheckBox");
        	this.sizeCheckBox.Name = "sizeCheckBox";
        	this.sizeCheckBox.UseVisualStyleBackColor = true;
        	this.sizeCheckBox.CheckedChanged += new System.EventHandler(this.SizeCheckBox_CheckedChanged);
        	// 
        	// widthComboBox
        	// 
        	resources.ApplyResources(this.widthComboBox, "widthComboBox");
        	this.widthComboBox.Name = "widthComboBox";
        	this.widthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Type1;
        	this.widthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.NumericPositive;
        	// 
        	// heightComboBox
        	// 
        	resources.ApplyResources(this.heightComboBox, "heightComboBox");
        	this.heightComboBox.Name = "heightComboBox";
        	this.heightComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Type1;
        	this.heightComboBox.ValueType = ValleLia.Forms.Controls.ValueType.NumericPositive;
        	// 
        	// partsSubSetCodeTextBox
        	// 
        	resources.ApplyResources(this.partsSubSetCodeTextBox, "partsSubSetCodeTextBox");
        	this.partsSubSetCodeTextBox.Name = "partsSubSetCodeTextBox";
        	// 
        	// partsListBox
        	// 
        	resources.ApplyResources(this.partsListBox, "partsListBox");
        	this.partsListBox.FormattingEnabled = true;
        	this.partsListBox.Name = "partsListBox";
        	this.partsListBox.SelectedIndexChanged += new System.EventHandler(this.PartsListBox_SelectedIndexChanged);
        	// 
        	// groupBox6
        	// 
        	resources.ApplyResources(this.groupBox6, "groupBox6");
        	this.groupBox6.Controls.Add(this.pithTypeCheckBox);
        	this.groupBox6.Controls.Add(this.imagePictureBox);
        	this.groupBox6.Controls.Add(this.pithTypeComboBox);
        	this.groupBox6.Name = "groupBox6";
        	this.groupBox6.TabStop = false;
        	// 
        	// pithTypeCheckBox
        	// 
        	resources.ApplyResources(this.pithTypeCheckBox, "pithTypeCheckBox");
        	this.pithTypeCheckBox.Name = "pithTypeCheckBox";
        	this.pithTypeCheckBox.UseVisualStyleBackColor = true;
        	this.pithTypeCheckBox.CheckedChanged += new System.EventHandler(this.PithTypeCheckBox_CheckedChanged);
        	// 
        	// imagePictureBox
        	// 
        	resources.ApplyResources(this.imagePictureBox, "imagePictureBox");
        	this.imagePictureBox.Name = "imagePictureBox";
        	this.imagePictureBox.TabStop = false;
        	// 
        	// pithTypeComboBox
        	// 
        	resources.ApplyResources(this.pithTypeComboBox, "pithTypeComboBox");
        	this.pithTypeComboBox.Name = "pithTypeComboBox";
        	this.pithTypeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Type2;
        	this.pithTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.PithTypeComboBox_SelectedIndexChanged);
        	// 
        	// $this
        	// 
        	resources.ApplyResources(this, "$this");
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        	this.Controls.Add(this.groupBox6);
        	this.Controls.Add(this.groupBox3);
        	this.Controls.Add(this.groupBox2);
        	this.Name = "MappingDuctCtrlLinear";
        	this.groupBox3.ResumeLayout(false);
        	this.groupBox3.PerformLayout();
        	this.groupBox4.ResumeLayout(false);
        	this.groupBox4.PerformLayout();
        	this.groupBox1.ResumeLayout(false);
        	this.groupBox1.PerformLayout();
        	this.groupBox2.ResumeLayout(false);
        	this.groupBox5.ResumeLayout(false);
        	this.groupBox5.PerformLayout();
        	this.groupBox6.ResumeLayout(false);
        	this.groupBox6.PerformLayout();
        	((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).EndInit();
        	this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.CheckBox boxLevelCheckBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline boxLevelHeightComboBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox boxSizeCheckBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline boxHeightComboBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline boxDepthComboBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline boxWidthComboBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline insulationTypeComboBox;
        private System.Windows.Forms.CheckBox boxCheckBox;
        private System.Windows.Forms.CheckBox insulationCheckBox;
        private ValleLia.Forms.Controls.ComboBoxWithUnit insulationThicknessComboBox;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.CheckBox sizeCheckBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline widthComboBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline heightComboBox;
        private ValleLia.Forms.Controls.TextBoxWithHeadline partsSubSetCodeTextBox;
        private System.Windows.Forms.ListBox partsListBox;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.CheckBox pithTypeCheckBox;
        private System.Windows.Forms.PictureBox imagePictureBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline pithTypeComboBox;
    }
}
