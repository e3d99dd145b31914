namespace ValleLia.Commands.Common
{
    partial class RotateSectionDisplayPanel
    {
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxAngle;
        private System.Windows.Forms.RadioButton commonRadioButton;
        private System.Windows.Forms.RadioButton privateRadioButton;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region コンポーネント デザイナで生成されたコード

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RotateSectionDisplayPanel));
            this.comboBoxAngle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.commonRadioButton = new System.Windows.Forms.RadioButton();
            this.privateRadioButton = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // comboBoxAngle
            // 
            resources.ApplyResources(this.comboBoxAngle, "comboBoxAngle");
            this.comboBoxAngle.Name = "comboBoxAngle";
            this.comboBoxAngle.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxAngle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxAngle.TextChanged += new System.EventHandler(this.comboBoxAngle_TextChanged);
            // 
            // commonRadioButton
            // 
            resources.ApplyResources(this.commonRadioButton, "commonRadioButton");
            this.commonRadioButton.Name = "commonRadioButton";
            this.commonRadioButton.TabStop = true;
            this.commonRadioButton.UseVisualStyleBackColor = true;
            this.commonRadioButton.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // privateRadioButton
            // 
            resources.ApplyResources(this.privateRadioButton, "privateRadioButton");
            this.privateRadioButton.Name = "privateRadioButton";
            this.privateRadioButton.TabStop = true;
            this.privateRadioButton.UseVisualStyleBackColor = true;
            this.privateRadioButton.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // RotateSectionDisplayPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.privateRadioButton);
            this.Controls.Add(this.commonRadioButton);
            this.Controls.Add(this.comboBoxAngle);
            this.Name = "RotateSectionDisplayPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
