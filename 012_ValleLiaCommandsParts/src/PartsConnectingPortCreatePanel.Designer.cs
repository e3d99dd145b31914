using System.Windows.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
    partial class PartsConnectingPortCreatePanel
    {
        private ComboBoxWithHeadline comboBoxPurposeName;
        private ComboBoxWithHeadline comboBoxSizeCategory;
        private RadioButton radioButtonPipe;
        private RadioButton radioButtonDuct;
        private PictureBox pictureBox1;
        private RadioButton radioButtonElectric3D;
        private RadioButton radioButtonElectricWire;
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsConnectingPortCreatePanel));
            this.comboBoxPurposeName = new ComboBoxWithHeadline();
            this.comboBoxSizeCategory = new ComboBoxWithHeadline();
            this.radioButtonPipe = new RadioButton();
            this.radioButtonDuct = new RadioButton();
            this.pictureBox1 = new PictureBox();
            this.radioButtonElectric3D = new RadioButton();
            this.radioButtonElectricWire = new RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBoxPurposeName
            // 
            resources.ApplyResources(this.comboBoxPurposeName, "comboBoxPurposeName");
            this.comboBoxPurposeName.Name = "comboBoxPurposeName";
            this.comboBoxPurposeName.Style = ValueBoxStyle.DropDownList;
            // 
            // comboBoxSizeCategory
            // 
            resources.ApplyResources(this.comboBoxSizeCategory, "comboBoxSizeCategory");
            this.comboBoxSizeCategory.Name = "comboBoxSizeCategory";
            this.comboBoxSizeCategory.Style = ValueBoxStyle.DropDownList;
            this.comboBoxSizeCategory.SelectedIndexChanged += new System.EventHandler(this.comboBoxSizeCategory_SelectedIndexChanged);
            // 
            // radioButtonPipe
            // 
            resources.ApplyResources(this.radioButtonPipe, "radioButtonPipe");
            this.radioButtonPipe.Name = "radioButtonPipe";
            this.radioButtonPipe.TabStop = true;
            this.radioButtonPipe.UseVisualStyleBackColor = true;
            this.radioButtonPipe.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonDuct
            // 
            resources.ApplyResources(this.radioButtonDuct, "radioButtonDuct");
            this.radioButtonDuct.Name = "radioButtonDuct";
            this.radioButtonDuct.TabStop = true;
            this.radioButtonDuct.UseVisualStyleBackColor = true;
            this.radioButtonDuct.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // radioButtonElectric3D
            // 
            resources.ApplyResources(this.radioButtonElectric3D, "radioButtonElectric3D");
            this.radioButtonElectric3D.Name = "radioButtonElectric3D";
            this.radioButtonElectric3D.TabStop = true;
            this.radioButtonElectric3D.UseVisualStyleBackColor = true;
            this.radioButtonElectric3D.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonElectricWire
            // 
            resources.ApplyResources(this.radioButtonElectricWire, "radioButtonElectricWire");
            this.radioButtonElectricWire.Name = "radioButtonElectricWire";
            this.radioButtonElectricWire.TabStop = true;
            this.radioButtonElectricWire.UseVisualStyleBackColor = true;
            this.radioButtonElectricWire.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // PartsConnectingPortCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonElectricWire);
            this.Controls.Add(this.radioButtonElectric3D);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.radioButtonDuct);
            this.Controls.Add(this.radioButtonPipe);
            this.Controls.Add(this.comboBoxSizeCategory);
            this.Controls.Add(this.comboBoxPurposeName);
            this.Name = "PartsConnectingPortCreatePanel";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
