namespace ValleLia.Commands.Facility
{
    partial class SetSizeContextPanel
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetSizeContextPanel));
            listBoxSize1 = new ValleLia.Forms.Controls.WheelableNormalListBox();
            labelCross = new System.Windows.Forms.Label();
            listBoxSize2 = new ValleLia.Forms.Controls.WheelableNormalListBox();
            radioButton1 = new System.Windows.Forms.RadioButton();
            radioButton2 = new System.Windows.Forms.RadioButton();
            flatButtonSwap = new ValleLia.Forms.Controls.FlatButton();
            refrigerantPipeSizeflatButton = new ValleLia.Forms.Controls.FlatButton();
            flatButtonNum = new ValleLia.Forms.Controls.FlatButton();
            radioButton3 = new System.Windows.Forms.RadioButton();
            ductulatorButton = new ValleLia.Forms.Controls.FlatButton();
            SuspendLayout();
            // 
            // listBoxSize1
            // 
            resources.ApplyResources(listBoxSize1, "listBoxSize1");
            listBoxSize1.Name = "listBoxSize1";
            listBoxSize1.SelectedIndexChanged += listBoxSize1_SelectedIndexChanged;
            // 
            // labelCross
            // 
            resources.ApplyResources(labelCross, "labelCross");
            labelCross.Name = "labelCross";
            // 
            // listBoxSize2
            // 
            resources.ApplyResources(listBoxSize2, "listBoxSize2");
            listBoxSize2.Name = "listBoxSize2";
            listBoxSize2.SelectedIndexChanged += listBoxSize2_SelectedIndexChanged;
            // 
            // radioButton1
            // 
            resources.ApplyResources(radioButton1, "radioButton1");
            radioButton1.Name = "radioButton1";
            radioButton1.TabStop = true;
            radioButton1.UseVisualStyleBackColor = true;
            radioButton1.CheckedChanged += radioButton_CheckedChanged;
            // 
            // radioButton2
            // 
            resources.ApplyResources(radioButton2, "radioButton2");
            radioButton2.Name = "radioButton2";
            radioButton2.TabStop = true;
            radioButton2.UseVisualStyleBackColor = true;
            radioButton2.CheckedChanged += radioButton_CheckedChanged;
            // 
            // flatButtonSwap
            // 
            resources.ApplyResources(flatButtonSwap, "flatButtonSwap");
            flatButtonSwap.ButtonImageKey = "WHChange";
            flatButtonSwap.FlatStyle = false;
            flatButtonSwap.Name = "flatButtonSwap";
            flatButtonSwap.ShowImage = true;
            flatButtonSwap.ShowText = false;
            flatButtonSwap.ButtonClick += flatButtonSwap_ButtonClick;
            // 
            // refrigerantPipeSizeflatButton
            // 
            resources.ApplyResources(refrigerantPipeSizeflatButton, "refrigerantPipeSizeflatButton");
            refrigerantPipeSizeflatButton.FlatStyle = false;
            refrigerantPipeSizeflatButton.Name = "refrigerantPipeSizeflatButton";
            refrigerantPipeSizeflatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            refrigerantPipeSizeflatButton.ButtonClick += refrigerantPipeSizeflatButton_ButtonClick;
            // 
            // flatButtonNum
            // 
            resources.ApplyResources(flatButtonNum, "flatButtonNum");
            flatButtonNum.FlatStyle = false;
            flatButtonNum.Name = "flatButtonNum";
            flatButtonNum.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            flatButtonNum.ButtonClick += flatButtonNum_ButtonClick;
            // 
            // radioButton3
            // 
            resources.ApplyResources(radioButton3, "radioButton3");
            radioButton3.Name = "radioButton3";
            radioButton3.TabStop = true;
            radioButton3.UseVisualStyleBackColor = true;
            radioButton3.CheckedChanged += radioButton_CheckedChanged;
            // 
            // ductulatorButton
            // 
            resources.ApplyResources(ductulatorButton, "ductulatorButton");
            ductulatorButton.ButtonImageKey = "Ductulator";
            ductulatorButton.FlatStyle = false;
            ductulatorButton.Name = "ductulatorButton";
            ductulatorButton.ShowImage = true;
            ductulatorButton.ShowText = false;
            ductulatorButton.ButtonClick += ductulatorButton_ButtonClick;
            // 
            // SetSizeContextPanel
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            Controls.Add(ductulatorButton);
            Controls.Add(radioButton3);
            Controls.Add(flatButtonNum);
            Controls.Add(refrigerantPipeSizeflatButton);
            Controls.Add(flatButtonSwap);
            Controls.Add(radioButton2);
            Controls.Add(radioButton1);
            Controls.Add(listBoxSize2);
            Controls.Add(labelCross);
            Controls.Add(listBoxSize1);
            Name = "SetSizeContextPanel";
            Load += SetSizeContextPanel_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        System.Windows.Forms.Label labelCross;
        System.Windows.Forms.RadioButton radioButton1;
        System.Windows.Forms.RadioButton radioButton2;
        ValleLia.Forms.Controls.FlatButton flatButtonSwap;
        ValleLia.Forms.Controls.FlatButton refrigerantPipeSizeflatButton;
        ValleLia.Forms.Controls.WheelableNormalListBox listBoxSize1;
        ValleLia.Forms.Controls.WheelableNormalListBox listBoxSize2;
        ValleLia.Forms.Controls.FlatButton flatButtonNum;
        System.Windows.Forms.RadioButton radioButton3;
        ValleLia.Forms.Controls.FlatButton ductulatorButton;
    }
}
