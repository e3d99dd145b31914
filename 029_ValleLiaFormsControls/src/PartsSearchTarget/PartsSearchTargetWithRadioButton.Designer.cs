namespace ValleLia.Forms.Controls.PartsSearchTarget
{
    partial class PartsSearchTargetWithRadioButton
    {
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton radioButtonKubun;
        private System.Windows.Forms.RadioButton radioButtonGroup;
        private PartsSearchTargetGeneral partsSearchTargetGeneral;

        /// <summary>
        /// 必要なデザイナ変数
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップする
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッド
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSearchTargetWithRadioButton));
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButtonKubun = new System.Windows.Forms.RadioButton();
            this.radioButtonGroup = new System.Windows.Forms.RadioButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioButtonKubun);
            this.panel1.Controls.Add(this.radioButtonGroup);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // radioButtonKubun
            // 
            resources.ApplyResources(this.radioButtonKubun, "radioButtonKubun");
            this.radioButtonKubun.Checked = true;
            this.radioButtonKubun.Name = "radioButtonKubun";
            this.radioButtonKubun.TabStop = true;
            this.radioButtonKubun.UseVisualStyleBackColor = true;
            // 
            // radioButtonGroup
            // 
            resources.ApplyResources(this.radioButtonGroup, "radioButtonGroup");
            this.radioButtonGroup.Name = "radioButtonGroup";
            this.radioButtonGroup.UseVisualStyleBackColor = true;
            // 
            // PartsSearchTargetWithRadioButton
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel1);
            this.Name = "PartsSearchTargetWithRadioButton";
            this.SizeChanged += new System.EventHandler(this.PartsSearchTargetWithRadioButton_SizeChanged);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
