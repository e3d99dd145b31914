namespace ValleLia.Shading
{
    public partial class ShadingForm
    {
        private System.Windows.Forms.Panel controlPanelMini;
        private ValleLia.Forms.Controls.ImageCheckButton buttonMovie_s;
        private ValleLia.Forms.Controls.ImageButton buttonLayer_s;
        private ValleLia.Forms.Controls.ImageButton buttonOption_s;
        private ValleLia.Forms.Controls.ImageCheckButton buttonPin_s;
        private ValleLia.Forms.Controls.ImageButton buttonCtrlOpen;
        private ValleLia.Forms.Controls.ImageButton buttonScreen;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxMoveLength;
        private System.Windows.Forms.Panel panelCtrl;
        private ValleLia.Forms.Controls.FloorHeightComboBox comboBoxFloorHeight;
        private System.Windows.Forms.CheckBox checkBoxFloorHeight;
        private System.Windows.Forms.Label label2;
        private ValleLia.Forms.Controls.ImageButton imageButton1;
        private ValleLia.Forms.Controls.ImageTrackBar imageTrackBar1;
        private ValleLia.Forms.Controls.ImageButton buttonPreset;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label labelSpeed;
        private ValleLia.Forms.Controls.ImageCheckButton buttonScene_s;
        private ValleLia.Forms.Controls.ImageCheckButton buttonMeasure;
        private ValleLia.Forms.Controls.ImageButton buttonPrint;
        private ValleLia.Forms.Controls.ImageCheckButton buttonParts_s;
        private System.Windows.Forms.PictureBox alphaModePictureBox;
        private System.Windows.Forms.PictureBox alphaModeDropDownPictureBox;
        private ValleLia.Forms.Controls.CustomComboBox comboBoxPreset;
        private ValleLia.Forms.Controls.ImageCheckButton buttonDocking_s;
        private ValleLia.Forms.Controls.SplitContainer splitContainerPanel;
        private ValleLia.Forms.Controls.ImageCheckButton buttonSelect;
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShadingForm));
            this.splitContainerPanel = new ValleLia.Forms.Controls.SplitContainer();
            this.buttonCtrlOpen = new ValleLia.Forms.Controls.ImageButton();
            this.controlPanelMini = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.buttonDocking_s = new ValleLia.Forms.Controls.ImageCheckButton();
            this.buttonParts_s = new ValleLia.Forms.Controls.ImageCheckButton();
            this.buttonScene_s = new ValleLia.Forms.Controls.ImageCheckButton();
            this.buttonOption_s = new ValleLia.Forms.Controls.ImageButton();
            this.buttonLayer_s = new ValleLia.Forms.Controls.ImageButton();
            this.buttonMovie_s = new ValleLia.Forms.Controls.ImageCheckButton();
            this.panel3 = new System.Windows.Forms.Panel();
            this.alphaModeDropDownPictureBox = new System.Windows.Forms.PictureBox();
            this.alphaModePictureBox = new System.Windows.Forms.PictureBox();
            this.buttonPin_s = new ValleLia.Forms.Controls.ImageCheckButton();
            this.panel4 = new System.Windows.Forms.Panel();
            this.comboBoxPreset = new ValleLia.Forms.Controls.CustomComboBox();
            this.buttonPreset = new ValleLia.Forms.Controls.ImageButton();
            this.panelCtrl = new System.Windows.Forms.Panel();
            this.buttonPrint = new ValleLia.Forms.Controls.ImageButton();
            this.buttonMeasure = new ValleLia.Forms.Controls.ImageCheckButton();
            this.labelSpeed = new System.Windows.Forms.Label();
            this.imageTrackBar1 = new ValleLia.Forms.Controls.ImageTrackBar();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.imageButton1 = new ValleLia.Forms.Controls.ImageButton();
            this.buttonScreen = new ValleLia.Forms.Controls.ImageButton();
            this.comboBoxFloorHeight = new ValleLia.Forms.Controls.FloorHeightComboBox();
            this.checkBoxFloorHeight = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonSelect = new ValleLia.Forms.Controls.ImageCheckButton();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerPanel)).BeginInit();
            this.splitContainerPanel.SuspendLayout();
            this.controlPanelMini.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.alphaModeDropDownPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.alphaModePictureBox)).BeginInit();
            this.panel4.SuspendLayout();
            this.panelCtrl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainerPanel
            // 
            resources.ApplyResources(this.splitContainerPanel, "splitContainerPanel");
            this.splitContainerPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainerPanel.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerPanel.Name = "splitContainerPanel";
            // 
            // splitContainerPanel.Panel1
            // 
            resources.ApplyResources(this.splitContainerPanel.Panel1, "splitContainerPanel.Panel1");
            // 
            // splitContainerPanel.Panel2
            // 
            resources.ApplyResources(this.splitContainerPanel.Panel2, "splitContainerPanel.Panel2");
            // 
            // buttonCtrlOpen
            // 
            resources.ApplyResources(this.buttonCtrlOpen, "buttonCtrlOpen");
            this.buttonCtrlOpen.Name = "buttonCtrlOpen";
            this.buttonCtrlOpen.ButtonClick += new System.EventHandler(this.buttonCtrlOpen_Click);
            // 
            // controlPanelMini
            // 
            resources.ApplyResources(this.controlPanelMini, "controlPanelMini");
            this.controlPanelMini.BackColor = System.Drawing.Color.White;
            this.controlPanelMini.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.controlPanelMini.Controls.Add(this.panel2);
            this.controlPanelMini.Controls.Add(this.panel3);
            this.controlPanelMini.Controls.Add(this.panel4);
            this.controlPanelMini.Controls.Add(this.panelCtrl);
            this.controlPanelMini.Name = "controlPanelMini";
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.buttonDocking_s);
            this.panel2.Controls.Add(this.buttonParts_s);
            this.panel2.Controls.Add(this.buttonScene_s);
            this.panel2.Controls.Add(this.buttonOption_s);
            this.panel2.Controls.Add(this.buttonLayer_s);
            this.panel2.Controls.Add(this.buttonMovie_s);
            this.panel2.Name = "panel2";
            // 
            // buttonDocking_s
            // 
            resources.ApplyResources(this.buttonDocking_s, "buttonDocking_s");
            this.buttonDocking_s.Checked = false;
            this.buttonDocking_s.Name = "buttonDocking_s";
            this.buttonDocking_s.CheckChanged += new System.EventHandler(this.buttonSeparate_CheckChanged);
            // 
            // buttonParts_s
            // 
            resources.ApplyResources(this.buttonParts_s, "buttonParts_s");
            this.buttonParts_s.Checked = false;
            this.buttonParts_s.Name = "buttonParts_s";
            this.buttonParts_s.CheckChanged += new System.EventHandler(this.buttonParts_CheckChanged);
            // 
            // buttonScene_s
            // 
            resources.ApplyResources(this.buttonScene_s, "buttonScene_s");
            this.buttonScene_s.Checked = false;
            this.buttonScene_s.Name = "buttonScene_s";
            this.buttonScene_s.CheckChanged += new System.EventHandler(this.buttonScene_CheckChanged);
            // 
            // buttonOption_s
            // 
            resources.ApplyResources(this.buttonOption_s, "buttonOption_s");
            this.buttonOption_s.Name = "buttonOption_s";
            this.buttonOption_s.ButtonClick += new System.EventHandler(this.buttonOption_Click);
            // 
            // buttonLayer_s
            // 
            resources.ApplyResources(this.buttonLayer_s, "buttonLayer_s");
            this.buttonLayer_s.Name = "buttonLayer_s";
            this.buttonLayer_s.ButtonClick += new System.EventHandler(this.buttonLayer_Click);
            // 
            // buttonMovie_s
            // 
            resources.ApplyResources(this.buttonMovie_s, "buttonMovie_s");
            this.buttonMovie_s.Checked = false;
            this.buttonMovie_s.Name = "buttonMovie_s";
            this.buttonMovie_s.CheckChanged += new System.EventHandler(this.buttonMovie_CheckChanged);
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Controls.Add(this.alphaModeDropDownPictureBox);
            this.panel3.Controls.Add(this.alphaModePictureBox);
            this.panel3.Controls.Add(this.buttonPin_s);
            this.panel3.Name = "panel3";
            // 
            // alphaModeDropDownPictureBox
            // 
            resources.ApplyResources(this.alphaModeDropDownPictureBox, "alphaModeDropDownPictureBox");
            this.alphaModeDropDownPictureBox.Name = "alphaModeDropDownPictureBox";
            this.alphaModeDropDownPictureBox.TabStop = false;
            this.alphaModeDropDownPictureBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.AlphaModeDropDownPictureBox_Click);
            this.alphaModeDropDownPictureBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.AlphaModeDropDownPictureBox_Click);
            // 
            // alphaModePictureBox
            // 
            resources.ApplyResources(this.alphaModePictureBox, "alphaModePictureBox");
            this.alphaModePictureBox.Name = "alphaModePictureBox";
            this.alphaModePictureBox.TabStop = false;
            this.alphaModePictureBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.AlphaModePictureBox_Click);
            this.alphaModePictureBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.AlphaModePictureBox_Click);
            // 
            // buttonPin_s
            // 
            resources.ApplyResources(this.buttonPin_s, "buttonPin_s");
            this.buttonPin_s.Checked = false;
            this.buttonPin_s.Name = "buttonPin_s";
            // 
            // panel4
            // 
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Controls.Add(this.comboBoxPreset);
            this.panel4.Controls.Add(this.buttonPreset);
            this.panel4.Controls.Add(this.buttonSelect);
            this.panel4.Name = "panel4";
            // 
            // comboBoxPreset
            // 
            resources.ApplyResources(this.comboBoxPreset, "comboBoxPreset");
            this.comboBoxPreset.Name = "comboBoxPreset";
            this.comboBoxPreset.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ComboBoxPreset_DrawItem);
            this.comboBoxPreset.PrevItem += new System.EventHandler(this.ComboBoxPreset_PrevItem);
            this.comboBoxPreset.NextItem += new System.EventHandler(this.ComboBoxPreset_NextItem);
            this.comboBoxPreset.DropDown += new System.EventHandler(this.ComboBoxPreset_DropDown);
            // 
            // buttonPreset
            // 
            resources.ApplyResources(this.buttonPreset, "buttonPreset");
            this.buttonPreset.Name = "buttonPreset";
            this.buttonPreset.ButtonClick += new System.EventHandler(this.buttonPreset_Click);
            // 
            // panelCtrl
            // 
            resources.ApplyResources(this.panelCtrl, "panelCtrl");
            this.panelCtrl.Controls.Add(this.buttonPrint);
            this.panelCtrl.Controls.Add(this.buttonMeasure);
            this.panelCtrl.Controls.Add(this.labelSpeed);
            this.panelCtrl.Controls.Add(this.imageTrackBar1);
            this.panelCtrl.Controls.Add(this.pictureBox2);
            this.panelCtrl.Controls.Add(this.pictureBox1);
            this.panelCtrl.Controls.Add(this.imageButton1);
            this.panelCtrl.Controls.Add(this.buttonScreen);
            this.panelCtrl.Controls.Add(this.comboBoxFloorHeight);
            this.panelCtrl.Controls.Add(this.checkBoxFloorHeight);
            this.panelCtrl.Controls.Add(this.buttonCtrlOpen);
            this.panelCtrl.Controls.Add(this.label2);
            this.panelCtrl.Name = "panelCtrl";
            // 
            // buttonPrint
            // 
            resources.ApplyResources(this.buttonPrint, "buttonPrint");
            this.buttonPrint.Name = "buttonPrint";
            this.buttonPrint.ButtonClick += new System.EventHandler(this.buttonPrint_Click);
            // 
            // buttonMeasure
            // 
            resources.ApplyResources(this.buttonMeasure, "buttonMeasure");
            this.buttonMeasure.Checked = false;
            this.buttonMeasure.Name = "buttonMeasure";
            this.buttonMeasure.CheckChanged += new System.EventHandler(this.buttonMeasure_CheckChanged);
            // 
            // labelSpeed
            // 
            resources.ApplyResources(this.labelSpeed, "labelSpeed");
            this.labelSpeed.Name = "labelSpeed";
            // 
            // imageTrackBar1
            // 
            resources.ApplyResources(this.imageTrackBar1, "imageTrackBar1");
            this.imageTrackBar1.BarValue = 0D;
            this.imageTrackBar1.Name = "imageTrackBar1";
            this.imageTrackBar1.ValueChanged += new System.EventHandler(this.imageTrackBar1_ValueChanged);
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // imageButton1
            // 
            resources.ApplyResources(this.imageButton1, "imageButton1");
            this.imageButton1.Name = "imageButton1";
            this.imageButton1.ButtonClick += new System.EventHandler(this.imageButton1_Click);
            // 
            // buttonScreen
            // 
            resources.ApplyResources(this.buttonScreen, "buttonScreen");
            this.buttonScreen.Name = "buttonScreen";
            this.buttonScreen.ButtonClick += new System.EventHandler(this.buttonScreen_Click);
            // 
            // comboBoxFloorHeight
            // 
            resources.ApplyResources(this.comboBoxFloorHeight, "comboBoxFloorHeight");
            this.comboBoxFloorHeight.Name = "comboBoxFloorHeight";
            this.comboBoxFloorHeight.SelectedChanged += new System.EventHandler(this.comboBoxFloorHeight_SelectedChanged);
            this.comboBoxFloorHeight.Enter += new System.EventHandler(this.comboBoxFloorHeight_Enter);
            this.comboBoxFloorHeight.Leave += new System.EventHandler(this.comboBoxFloorHeight_Leave);
            // 
            // checkBoxFloorHeight
            // 
            resources.ApplyResources(this.checkBoxFloorHeight, "checkBoxFloorHeight");
            this.checkBoxFloorHeight.Name = "checkBoxFloorHeight";
            this.checkBoxFloorHeight.UseVisualStyleBackColor = true;
            this.checkBoxFloorHeight.CheckedChanged += new System.EventHandler(this.checkBoxFloorHeight_CheckedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // buttonSelect
            // 
            resources.ApplyResources(this.buttonSelect, "buttonSelect");
            this.buttonSelect.Checked = false;
            this.buttonSelect.Name = "buttonSelect";
            // 
            // ShadingForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.splitContainerPanel);
            this.Controls.Add(this.controlPanelMini);
            this.Name = "ShadingForm";
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerPanel)).EndInit();
            this.splitContainerPanel.ResumeLayout(false);
            this.controlPanelMini.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.alphaModeDropDownPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.alphaModePictureBox)).EndInit();
            this.panel4.ResumeLayout(false);
            this.panelCtrl.ResumeLayout(false);
            this.panelCtrl.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
