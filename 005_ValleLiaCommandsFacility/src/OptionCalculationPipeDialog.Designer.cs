using static ValleLia.Application;
using ValleLia.Forms.Controls;
namespace ValleLia.Commands.Facility
{
    partial class OptionCalculationPipeDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionCalculationPipeDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonPrint = new System.Windows.Forms.Button();
            this.comboBoxWithHeadlineRoughnessDegree = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithUnitVolume = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.checkBoxVolume = new System.Windows.Forms.CheckBox();
            this.labelOutput = new System.Windows.Forms.Label();
            this.labelDuct = new System.Windows.Forms.Label();
            this.textBoxWithHeadlinePressureLossPipe = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.comboBoxWithHeadlineWater = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.labelRoughnessDegree = new System.Windows.Forms.Label();
            this.labelWater = new System.Windows.Forms.Label();
            this.comboBoxWithUnit1 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.labelC = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            this.pictureBox.SizeChanged += new System.EventHandler(this.pictureBox_SizeChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // buttonPrint
            // 
            resources.ApplyResources(this.buttonPrint, "buttonPrint");
            this.buttonPrint.Name = "buttonPrint";
            this.buttonPrint.UseVisualStyleBackColor = true;
            this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Click);
            // 
            // comboBoxWithHeadlineRoughnessDegree
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineRoughnessDegree, "comboBoxWithHeadlineRoughnessDegree");
            this.comboBoxWithHeadlineRoughnessDegree.Name = "comboBoxWithHeadlineRoughnessDegree";
            this.comboBoxWithHeadlineRoughnessDegree.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithHeadlineRoughnessDegree.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineRoughnessDegree_TextChanged);
            this.comboBoxWithHeadlineRoughnessDegree.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineRoughnessDegree_SelectedIndexChanged);
            // 
            // comboBoxWithUnitVolume
            // 
            resources.ApplyResources(this.comboBoxWithUnitVolume, "comboBoxWithUnitVolume");
            this.comboBoxWithUnitVolume.BoxOnly = true;
            this.comboBoxWithUnitVolume.Name = "comboBoxWithUnitVolume";
            this.comboBoxWithUnitVolume.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitVolume.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.comboBoxWithUnitVolume.TextChanged += new System.EventHandler(this.comboBoxWithUnitVolume_TextChanged);
            // 
            // checkBoxVolume
            // 
            resources.ApplyResources(this.checkBoxVolume, "checkBoxVolume");
            this.checkBoxVolume.Name = "checkBoxVolume";
            this.checkBoxVolume.UseVisualStyleBackColor = true;
            this.checkBoxVolume.CheckedChanged += new System.EventHandler(this.checkBoxVolume_CheckedChanged);
            // 
            // labelOutput
            // 
            resources.ApplyResources(this.labelOutput, "labelOutput");
            this.labelOutput.Name = "labelOutput";
            // 
            // labelDuct
            // 
            resources.ApplyResources(this.labelDuct, "labelDuct");
            this.labelDuct.Name = "labelDuct";
            // 
            // textBoxWithHeadlinePressureLossPipe
            // 
            resources.ApplyResources(this.textBoxWithHeadlinePressureLossPipe, "textBoxWithHeadlinePressureLossPipe");
            this.textBoxWithHeadlinePressureLossPipe.Name = "textBoxWithHeadlinePressureLossPipe";
            this.textBoxWithHeadlinePressureLossPipe.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.textBoxWithHeadlinePressureLossPipe.TextChanged += new System.EventHandler(this.textBoxWithHeadlinePressureLossPipe_TextChanged);
            // 
            // comboBoxWithHeadlineWater
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineWater, "comboBoxWithHeadlineWater");
            this.comboBoxWithHeadlineWater.Name = "comboBoxWithHeadlineWater";
            this.comboBoxWithHeadlineWater.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithHeadlineWater.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.comboBoxWithHeadlineWater.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineWater_TextChanged);
            // 
            // labelRoughnessDegree
            // 
            resources.ApplyResources(this.labelRoughnessDegree, "labelRoughnessDegree");
            this.labelRoughnessDegree.Name = "labelRoughnessDegree";
            // 
            // labelWater
            // 
            resources.ApplyResources(this.labelWater, "labelWater");
            this.labelWater.Name = "labelWater";
            // 
            // comboBoxWithUnit1
            // 
            resources.ApplyResources(this.comboBoxWithUnit1, "comboBoxWithUnit1");
            this.comboBoxWithUnit1.BoxOnly = true;
            this.comboBoxWithUnit1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithUnit1.Items.AddRange(new object[] {
            resources.GetString("comboBoxWithUnit1.Items"),
            resources.GetString("comboBoxWithUnit1.Items1")});
            this.comboBoxWithUnit1.Name = "comboBoxWithUnit1";
            this.comboBoxWithUnit1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithUnit1.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithUnit1_SelectedIndexChanged);
            // 
            // labelC
            // 
            resources.ApplyResources(this.labelC, "labelC");
            this.labelC.Name = "labelC";
            // 
            // OptionCalculationPipeDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonOK;
            this.Controls.Add(this.labelC);
            this.Controls.Add(this.comboBoxWithUnit1);
            this.Controls.Add(this.labelWater);
            this.Controls.Add(this.labelRoughnessDegree);
            this.Controls.Add(this.comboBoxWithHeadlineWater);
            this.Controls.Add(this.textBoxWithHeadlinePressureLossPipe);
            this.Controls.Add(this.labelDuct);
            this.Controls.Add(this.labelOutput);
            this.Controls.Add(this.comboBoxWithUnitVolume);
            this.Controls.Add(this.checkBoxVolume);
            this.Controls.Add(this.comboBoxWithHeadlineRoughnessDegree);
            this.Controls.Add(this.buttonPrint);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.buttonOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionCalculationPipeDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.OptionCalculationPipeDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonPrint;
        private ComboBoxWithHeadline comboBoxWithHeadlineRoughnessDegree;
        private ComboBoxWithUnit comboBoxWithUnitVolume;
        private System.Windows.Forms.CheckBox checkBoxVolume;
        private System.Windows.Forms.Label labelOutput;
        private System.Windows.Forms.Label labelDuct;
        private TextBoxWithHeadline textBoxWithHeadlinePressureLossPipe;
        private ComboBoxWithHeadline comboBoxWithHeadlineWater;
        private System.Windows.Forms.Label labelRoughnessDegree;
        private System.Windows.Forms.Label labelWater;
        private ComboBoxWithUnit comboBoxWithUnit1;
        private System.Windows.Forms.Label labelC;
    }
}
