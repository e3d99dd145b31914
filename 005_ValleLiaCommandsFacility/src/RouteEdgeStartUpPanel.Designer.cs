namespace ValleLia.Commands.Facility
{
    partial class RouteEdgeStartUpPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RouteEdgeStartUpPanel));
            this.destinationsComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.destinationListBox = new ValleLia.Forms.Controls.WheelableNormalListBox();
            this.destinationHeightTextBox = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.destinationHeightCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // destinationsComboBox
            // 
            resources.ApplyResources(this.destinationsComboBox, "destinationsComboBox");
            this.destinationsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.destinationsComboBox.Name = "destinationsComboBox";
            this.destinationsComboBox.SelectedIndexChanged += new System.EventHandler(this.DestinationsComboBox_SelectedIndexChanged);
            this.destinationsComboBox.TextChanged += new System.EventHandler(this.DestinationsComboBox_TextChanged);
            // 
            // destinationListBox
            // 
            resources.ApplyResources(this.destinationListBox, "destinationListBox");
            this.destinationListBox.Name = "destinationListBox";
            this.destinationListBox.RowsDownButton = null;
            this.destinationListBox.RowsUpButton = null;
            this.destinationListBox.SelectedIndexChanged += new System.EventHandler(this.DestinationListBox_SelectedIndexChanged);
            // 
            // destinationHeightTextBox
            // 
            resources.ApplyResources(this.destinationHeightTextBox, "destinationHeightTextBox");
            this.destinationHeightTextBox.Name = "destinationHeightTextBox";
            this.destinationHeightTextBox.ValueType = ValleLia.Forms.Controls.ValueType.SignedRealNumber;
            // 
            // destinationHeightCheckBox
            // 
            resources.ApplyResources(this.destinationHeightCheckBox, "destinationHeightCheckBox");
            this.destinationHeightCheckBox.Name = "destinationHeightCheckBox";
            this.destinationHeightCheckBox.UseVisualStyleBackColor = true;
            this.destinationHeightCheckBox.CheckedChanged += new System.EventHandler(this.DestinationHeightCheckBox_CheckedChanged);
            // 
            // RouteEdgeStartUpPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.destinationHeightTextBox);
            this.Controls.Add(this.destinationHeightCheckBox);
            this.Controls.Add(this.destinationListBox);
            this.Controls.Add(this.destinationsComboBox);
            this.Name = "RouteEdgeStartUpPanel";
            this.Load += new System.EventHandler(this.RouteEdgeStartUpPanel_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ValleLia.Forms.Controls.ComboBoxWithHeadline destinationsComboBox;
        private ValleLia.Forms.Controls.WheelableNormalListBox destinationListBox;
        private ValleLia.Forms.Controls.TextBoxWithUnit destinationHeightTextBox;
        private System.Windows.Forms.CheckBox destinationHeightCheckBox;
    }
}
