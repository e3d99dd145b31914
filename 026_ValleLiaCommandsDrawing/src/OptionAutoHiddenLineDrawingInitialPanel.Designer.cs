namespace ValleLia.Commands.Drawing
{
    partial class OptionAutoHiddenLineDrawingInitialPanel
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionAutoHiddenLineDrawingInitialPanel));
            this.autoHiddenCheckBox = new System.Windows.Forms.CheckBox();
            this.settingButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // autoHiddenCheckBox
            // 
            resources.ApplyResources(this.autoHiddenCheckBox, "autoHiddenCheckBox");
            this.autoHiddenCheckBox.Name = "autoHiddenCheckBox";
            this.autoHiddenCheckBox.UseVisualStyleBackColor = true;
            // 
            // settingButton
            // 
            resources.ApplyResources(this.settingButton, "settingButton");
            this.settingButton.Name = "settingButton";
            this.settingButton.UseVisualStyleBackColor = true;
            this.settingButton.Click += new System.EventHandler(this.SettingButton_Click);
            // 
            // OptionAutoHiddenLineDrawingInitialPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.settingButton);
            this.Controls.Add(this.autoHiddenCheckBox);
            this.Name = "OptionAutoHiddenLineDrawingInitialPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox autoHiddenCheckBox;
        private System.Windows.Forms.Button settingButton;
    }
}
