namespace ValleLia.Commands.Drawing
{
    partial class OptionAutoHiddenLineGeneralPanel
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true、破棄しない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionAutoHiddenLineGeneralPanel));
            this.timeTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.aroundViewSettingButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // timeTextBox
            // 
            resources.ApplyResources(this.timeTextBox, "timeTextBox");
            this.timeTextBox.Name = "timeTextBox";
            this.timeTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // aroundViewSettingButton
            // 
            resources.ApplyResources(this.aroundViewSettingButton, "aroundViewSettingButton");
            this.aroundViewSettingButton.Name = "aroundViewSettingButton";
            this.aroundViewSettingButton.UseVisualStyleBackColor = true;
            this.aroundViewSettingButton.Click += new System.EventHandler(this.AroundViewSettingButton_Click);
            // 
            // OptionAutoHiddenLineGeneralPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.timeTextBox);
            this.Controls.Add(this.aroundViewSettingButton);
            this.Name = "OptionAutoHiddenLineGeneralPanel";
            this.ResumeLayout(false);

        }

        #endregion

        private ValleLia.Forms.Controls.TextBoxWithHeadline timeTextBox;
        private System.Windows.Forms.Button aroundViewSettingButton;
    }
}
