namespace ValleLia.Commands.Facility
{
    partial class AdjustHeightPanel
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdjustHeightPanel));
            this.radioButtonHeight = new System.Windows.Forms.RadioButton();
            this.radioButtonRelative = new System.Windows.Forms.RadioButton();
            this.checkSlope = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.radioButtonWRelative = new System.Windows.Forms.RadioButton();
            this.textBoxWithUnitWRelativeHeight = new ValleLia.Forms.Controls.ValueBox();
            this.flatButtonDn = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonUp = new ValleLia.Forms.Controls.FlatButton();
            this.helpIcon = new ValleLia.Forms.Controls.HelpIcon();
            this.textBoxWithUnitRelativeHeight = new ValleLia.Forms.Controls.ValueBox();
            this.flatComboBoxBaseFloor = new ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxWithUnitHeight = new ValleLia.Forms.Controls.ValueBox();
            this.flatComboBoxHeight = new ValleLia.Forms.Controls.FlatComboBox();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.checkBoxSameHeight = new System.Windows.Forms.CheckBox();
            this.checkBoxSleeveExpand = new System.Windows.Forms.CheckBox();
            this.spuitButton = new ValleLia.Forms.Controls.FlatButton();
            this.sleeveExpandHelpIcon = new ValleLia.Forms.Controls.HelpIcon();
            this.label1 = new System.Windows.Forms.Label();
            this.flatButtonRouteDivide = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // radioButtonHeight
            // 
            resources.ApplyResources(this.radioButtonHeight, "radioButtonHeight");
            this.radioButtonHeight.Name = "radioButtonHeight";
            this.radioButtonHeight.TabStop = true;
            this.radioButtonHeight.UseVisualStyleBackColor = true;
            this.radioButtonHeight.CheckedChanged += new System.EventHandler(this.radioButtonHeight_CheckedChanged);
            // 
            // radioButtonRelative
            // 
            resources.ApplyResources(this.radioButtonRelative, "radioButtonRelative");
            this.radioButtonRelative.Name = "radioButtonRelative";
            this.radioButtonRelative.TabStop = true;
            this.radioButtonRelative.UseVisualStyleBackColor = true;
            this.radioButtonRelative.CheckedChanged += new System.EventHandler(this.radioButtonRelative_CheckedChanged);
            // 
            // checkSlope
            // 
            resources.ApplyResources(this.checkSlope, "checkSlope");
            this.checkSlope.Name = "checkSlope";
            this.checkSlope.UseVisualStyleBackColor = true;
            this.checkSlope.CheckedChanged += new System.EventHandler(this.checkSlope_CheckedChanged);
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // radioButtonWRelative
            // 
            resources.ApplyResources(this.radioButtonWRelative, "radioButtonWRelative");
            this.radioButtonWRelative.Name = "radioButtonWRelative";
            this.radioButtonWRelative.TabStop = true;
            this.radioButtonWRelative.UseVisualStyleBackColor = true;
            this.radioButtonWRelative.CheckedChanged += new System.EventHandler(this.radioButtonWRelative_CheckedChanged);
            // 
            // textBoxWithUnitWRelativeHeight
            // 
            resources.ApplyResources(this.textBoxWithUnitWRelativeHeight, "textBoxWithUnitWRelativeHeight");
            this.textBoxWithUnitWRelativeHeight.BoxOnly = true;
            this.textBoxWithUnitWRelativeHeight.Name = "textBoxWithUnitWRelativeHeight";
            this.textBoxWithUnitWRelativeHeight.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // flatButtonDn
            // 
            resources.ApplyResources(this.flatButtonDn, "flatButtonDn");
            this.flatButtonDn.ButtonImageKey = "HeightDn";
            this.flatButtonDn.FlatStyle = false;
            this.flatButtonDn.Name = "flatButtonDn";
            this.flatButtonDn.ShowImage = true;
            this.flatButtonDn.ShowText = false;
            this.flatButtonDn.ButtonClick += new System.EventHandler(this.flatButtonDn_ButtonClick);
            // 
            // flatButtonUp
            // 
            resources.ApplyResources(this.flatButtonUp, "flatButtonUp");
            this.flatButtonUp.ButtonImageKey = "HeightUp";
            this.flatButtonUp.FlatStyle = false;
            this.flatButtonUp.Name = "flatButtonUp";
            this.flatButtonUp.ShowImage = true;
            this.flatButtonUp.ShowText = false;
            this.flatButtonUp.ButtonClick += new System.EventHandler(this.flatButtonUp_ButtonClick);
            // 
            // helpIcon
            // 
            resources.ApplyResources(this.helpIcon, "helpIcon");
            this.helpIcon.Name = "helpIcon";
            this.helpIcon.PageName = "AdjustHeightPanel";
            // 
            // textBoxWithUnitRelativeHeight
            // 
            resources.ApplyResources(this.textBoxWithUnitRelativeHeight, "textBoxWithUnitRelativeHeight");
            this.textBoxWithUnitRelativeHeight.BoxOnly = true;
            this.textBoxWithUnitRelativeHeight.Name = "textBoxWithUnitRelativeHeight";
            this.textBoxWithUnitRelativeHeight.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithUnitRelativeHeight.TextChanged += new System.EventHandler(this.textBoxWithUnitRelativeHeight_TextChanged);
            // 
            // flatComboBoxBaseFloor
            // 
            resources.ApplyResources(this.flatComboBoxBaseFloor, "flatComboBoxBaseFloor");
            this.flatComboBoxBaseFloor.ItemImageKeyArray = new string[0];
            this.flatComboBoxBaseFloor.ItemWidth = 60;
            this.flatComboBoxBaseFloor.Name = "flatComboBoxBaseFloor";
            this.flatComboBoxBaseFloor.SelectedChanged += new System.EventHandler(this.flatComboBoxBaseFloor_SelectedChanged);
            this.flatComboBoxBaseFloor.ButtonClick += new System.EventHandler(this.flatComboBoxBaseFloor_ButtonClick);
            // 
            // textBoxWithUnitHeight
            // 
            resources.ApplyResources(this.textBoxWithUnitHeight, "textBoxWithUnitHeight");
            this.textBoxWithUnitHeight.BoxOnly = true;
            this.textBoxWithUnitHeight.Name = "textBoxWithUnitHeight";
            this.textBoxWithUnitHeight.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithUnitHeight.TextChanged += new System.EventHandler(this.textBoxWithUnitHeight_TextChanged);
            // 
            // flatComboBoxHeight
            // 
            resources.ApplyResources(this.flatComboBoxHeight, "flatComboBoxHeight");
            this.flatComboBoxHeight.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.flatComboBoxHeight.ItemImageKeyArray = new string[0];
            this.flatComboBoxHeight.ItemWidth = 60;
            this.flatComboBoxHeight.Name = "flatComboBoxHeight";
            this.flatComboBoxHeight.ShowCheckMarginFlag = false;
            this.flatComboBoxHeight.SelectedChanged += new System.EventHandler(this.flatComboBoxHeight_SelectedChanged);
            this.flatComboBoxHeight.ButtonClick += new System.EventHandler(this.flatComboBoxHeight_ButtonClick);
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "AdjustHeightPanel_End";
            // 
            // checkBoxSameHeight
            // 
            resources.ApplyResources(this.checkBoxSameHeight, "checkBoxSameHeight");
            this.checkBoxSameHeight.Name = "checkBoxSameHeight";
            this.checkBoxSameHeight.UseVisualStyleBackColor = true;
            this.checkBoxSameHeight.CheckedChanged += new System.EventHandler(this.checkBoxSameHeight_CheckedChanged);
            // 
            // checkBoxSleeveExpand
            // 
            resources.ApplyResources(this.checkBoxSleeveExpand, "checkBoxSleeveExpand");
            this.checkBoxSleeveExpand.Name = "checkBoxSleeveExpand";
            this.checkBoxSleeveExpand.UseVisualStyleBackColor = true;
            this.checkBoxSleeveExpand.CheckedChanged += new System.EventHandler(this.CheckBoxSleeveExpand_CheckedChanged);
            // 
            // spuitButton
            // 
            resources.ApplyResources(this.spuitButton, "spuitButton");
            this.spuitButton.ButtonImageKey = "Dropper";
            this.spuitButton.FlatStyle = false;
            this.spuitButton.Name = "spuitButton";
            this.spuitButton.ShowImage = true;
            this.spuitButton.ShowText = false;
            this.spuitButton.ButtonClick += new System.EventHandler(this.SpuitButton_Click);
            // 
            // sleeveExpandHelpIcon
            // 
            resources.ApplyResources(this.sleeveExpandHelpIcon, "sleeveExpandHelpIcon");
            this.sleeveExpandHelpIcon.Name = "sleeveExpandHelpIcon";
            this.sleeveExpandHelpIcon.PageName = "MoveSleeveWithRoute";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.SystemColors.ControlText;
            this.label1.Name = "label1";
            // 
            // flatButtonRouteDivide
            // 
            resources.ApplyResources(this.flatButtonRouteDivide, "flatButtonRouteDivide");
            this.flatButtonRouteDivide.FlatStyle = false;
            this.flatButtonRouteDivide.Name = "flatButtonRouteDivide";
            this.flatButtonRouteDivide.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            this.flatButtonRouteDivide.ButtonClick += new System.EventHandler(this.FlatButtonRouteDivide_ButtonClick);
            // 
            // AdjustHeightPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.flatButtonRouteDivide);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.sleeveExpandHelpIcon);
            this.Controls.Add(this.spuitButton);
            this.Controls.Add(this.checkBoxSleeveExpand);
            this.Controls.Add(this.checkBoxSameHeight);
            this.Controls.Add(this.helpIcon1);
            this.Controls.Add(this.textBoxWithUnitWRelativeHeight);
            this.Controls.Add(this.radioButtonWRelative);
            this.Controls.Add(this.flatButtonDn);
            this.Controls.Add(this.flatButtonUp);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.helpIcon);
            this.Controls.Add(this.checkSlope);
            this.Controls.Add(this.textBoxWithUnitRelativeHeight);
            this.Controls.Add(this.radioButtonRelative);
            this.Controls.Add(this.flatComboBoxBaseFloor);
            this.Controls.Add(this.textBoxWithUnitHeight);
            this.Controls.Add(this.flatComboBoxHeight);
            this.Controls.Add(this.radioButtonHeight);
            this.Name = "AdjustHeightPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxBaseFloor;
        private ValleLia.Forms.Controls.ValueBox textBoxWithUnitHeight;
        private System.Windows.Forms.RadioButton radioButtonHeight;
        private System.Windows.Forms.RadioButton radioButtonRelative;
        private System.Windows.Forms.CheckBox checkSlope;
        private ValleLia.Forms.Controls.ValueBox textBoxWithUnitRelativeHeight;
        private ValleLia.Forms.Controls.HelpIcon helpIcon;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxHeight;
        private System.Windows.Forms.CheckBox checkBox1;
        private ValleLia.Forms.Controls.FlatButton flatButtonUp;
        private ValleLia.Forms.Controls.FlatButton flatButtonDn;
        private System.Windows.Forms.RadioButton radioButtonWRelative;
        private ValleLia.Forms.Controls.ValueBox textBoxWithUnitWRelativeHeight;
        private ValleLia.Forms.Controls.HelpIcon helpIcon1;
        private System.Windows.Forms.CheckBox checkBoxSameHeight;
        private System.Windows.Forms.CheckBox checkBoxSleeveExpand;
        private ValleLia.Forms.Controls.FlatButton spuitButton;
        private ValleLia.Forms.Controls.HelpIcon sleeveExpandHelpIcon;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.FlatButton flatButtonRouteDivide;
    }
}
