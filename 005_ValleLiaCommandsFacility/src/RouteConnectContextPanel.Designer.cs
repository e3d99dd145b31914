namespace ValleLia.Commands.Facility
{
    partial class RouteConnectContextPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineHopperLength;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineScurveLength;
        private System.Windows.Forms.CheckBox checkBoxReverse;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxCircleHopperLength;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RouteConnectContextPanel));
            this.textBoxWithHeadlineHopperLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineScurveLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.checkBoxReverse = new System.Windows.Forms.CheckBox();
            this.textBoxCircleHopperLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.SuspendLayout();
            // 
            // textBoxWithHeadlineHopperLength
            // 
            resources.ApplyResources(this.textBoxWithHeadlineHopperLength, "textBoxWithHeadlineHopperLength");
            this.textBoxWithHeadlineHopperLength.Name = "textBoxWithHeadlineHopperLength";
            this.textBoxWithHeadlineHopperLength.ValueType = ValleLia.Forms.Controls.ValueType.SignedRealNumber;
            this.textBoxWithHeadlineHopperLength.TextChanged += new System.EventHandler(this.textBoxWithHeadlineHopperLength_TextChanged);
            // 
            // textBoxWithHeadlineScurveLength
            // 
            resources.ApplyResources(this.textBoxWithHeadlineScurveLength, "textBoxWithHeadlineScurveLength");
            this.textBoxWithHeadlineScurveLength.Name = "textBoxWithHeadlineScurveLength";
            this.textBoxWithHeadlineScurveLength.ValueType = ValleLia.Forms.Controls.ValueType.SignedRealNumber;
            this.textBoxWithHeadlineScurveLength.TextChanged += new System.EventHandler(this.textBoxWithHeadlineScurveLength_TextChanged);
            // 
            // checkBoxReverse
            // 
            resources.ApplyResources(this.checkBoxReverse, "checkBoxReverse");
            this.checkBoxReverse.Name = "checkBoxReverse";
            this.checkBoxReverse.UseVisualStyleBackColor = true;
            this.checkBoxReverse.CheckedChanged += new System.EventHandler(this.checkBoxReverse_CheckedChanged);
            // 
            // textBoxCircleHopperLength
            // 
            resources.ApplyResources(this.textBoxCircleHopperLength, "textBoxCircleHopperLength");
            this.textBoxCircleHopperLength.Name = "textBoxCircleHopperLength";
            this.textBoxCircleHopperLength.ValueType = ValleLia.Forms.Controls.ValueType.SignedRealNumber;
            this.textBoxCircleHopperLength.TextChanged += new System.EventHandler(this.textBoxCircleHopperLength_TextChanged);
            // 
            // RouteConnectContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.textBoxCircleHopperLength);
            this.Controls.Add(this.checkBoxReverse);
            this.Controls.Add(this.textBoxWithHeadlineScurveLength);
            this.Controls.Add(this.textBoxWithHeadlineHopperLength);
            this.Name = "RouteConnectContextPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
