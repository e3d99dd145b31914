using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Fabricate
{
    partial class OptionRectDuctOpeningPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionRectDuctOpeningPanel));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rectOpeningOffsetHTextBox = new ValueBox();
            this.rectOpeningOffsetWTextBox = new ValueBox();
            this.circleOpeningOffsetTextBox = new ValueBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.rectOpeningOffsetHTextBox);
            this.groupBox1.Controls.Add(this.rectOpeningOffsetWTextBox);
            this.groupBox1.Controls.Add(this.circleOpeningOffsetTextBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // rectOpeningOffsetHTextBox
            // 
            resources.ApplyResources(this.rectOpeningOffsetHTextBox, "rectOpeningOffsetHTextBox");
            this.rectOpeningOffsetHTextBox.Name = "rectOpeningOffsetHTextBox";
            this.rectOpeningOffsetHTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Numerical;
            // 
            // rectOpeningOffsetWTextBox
            // 
            resources.ApplyResources(this.rectOpeningOffsetWTextBox, "rectOpeningOffsetWTextBox");
            this.rectOpeningOffsetWTextBox.Name = "rectOpeningOffsetWTextBox";
            this.rectOpeningOffsetWTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Numerical;
            // 
            // circleOpeningOffsetTextBox
            // 
            resources.ApplyResources(this.circleOpeningOffsetTextBox, "circleOpeningOffsetTextBox");
            this.circleOpeningOffsetTextBox.Name = "circleOpeningOffsetTextBox";
            this.circleOpeningOffsetTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Numerical;
            // 
            // OptionRectDuctOpeningPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "OptionRectDuctOpeningPanel";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private ValueBox rectOpeningOffsetWTextBox;
        private ValueBox circleOpeningOffsetTextBox;
        private ValueBox rectOpeningOffsetHTextBox;

    }
}
