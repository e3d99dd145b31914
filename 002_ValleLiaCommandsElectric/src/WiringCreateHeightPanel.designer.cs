namespace ValleLia.Commands.Electric
{
    partial class WiringCreateHeightPanel
    {
        /// Required designer variable.
        private System.Windows.Forms.RadioButton floorRadioButton;
        private System.Windows.Forms.RadioButton roomRadioButton;
        private ValleLia.Forms.Controls.FloorHeightComboBox floorHeightComboBox;
        private ValleLia.Forms.Controls.ValueBox roomBaseValueBox;
        private ValleLia.Forms.Controls.ValueBox roomHeightValueBox;
        private System.ComponentModel.Container components = null;   // required designer variable

        /// Clean up any resources being used.
        /// true if managed resources should be disposed; otherwise, false.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WiringCreateHeightPanel));
            this.floorRadioButton = new System.Windows.Forms.RadioButton();
            this.roomRadioButton = new System.Windows.Forms.RadioButton();
            this.floorHeightComboBox = new ValleLia.Forms.Controls.FloorHeightComboBox();
            this.roomBaseValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.roomHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // floorRadioButton
            // 
            resources.ApplyResources(this.floorRadioButton, "floorRadioButton");
            this.floorRadioButton.Name = "floorRadioButton";
            this.floorRadioButton.UseVisualStyleBackColor = true;
            this.floorRadioButton.CheckedChanged += new System.EventHandler(this.FloorRadioButton_CheckedChanged);
            // 
            // roomRadioButton
            // 
            resources.ApplyResources(this.roomRadioButton, "roomRadioButton");
            this.roomRadioButton.Name = "roomRadioButton";
            this.roomRadioButton.UseVisualStyleBackColor = true;
            this.roomRadioButton.CheckedChanged += new System.EventHandler(this.RoomRadioButton_CheckedChanged);
            // 
            // floorHeightComboBox
            // 
            resources.ApplyResources(this.floorHeightComboBox, "floorHeightComboBox");
            this.floorHeightComboBox.BaseHeight = 0D;
            this.floorHeightComboBox.FloorHeight = 0D;
            this.floorHeightComboBox.FloorName = "";
            this.floorHeightComboBox.Name = "floorHeightComboBox";
            this.floorHeightComboBox.SelectedChanged += new System.EventHandler(this.FloorHeightComboBox_SelectedChanged);
            // 
            // roomBaseValueBox
            // 
            resources.ApplyResources(this.roomBaseValueBox, "roomBaseValueBox");
            this.roomBaseValueBox.Items.AddRange(new object[] {
            resources.GetString("roomBaseValueBox.Items"),
            resources.GetString("roomBaseValueBox.Items1")});
            this.roomBaseValueBox.Name = "roomBaseValueBox";
            this.roomBaseValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboList;
            // 
            // roomHeightValueBox
            // 
            resources.ApplyResources(this.roomHeightValueBox, "roomHeightValueBox");
            this.roomHeightValueBox.Name = "roomHeightValueBox";
            this.roomHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            // 
            // WiringCreateHeightPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.roomHeightValueBox);
            this.Controls.Add(this.roomBaseValueBox);
            this.Controls.Add(this.floorRadioButton);
            this.Controls.Add(this.roomRadioButton);
            this.Controls.Add(this.floorHeightComboBox);
            this.Name = "WiringCreateHeightPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
