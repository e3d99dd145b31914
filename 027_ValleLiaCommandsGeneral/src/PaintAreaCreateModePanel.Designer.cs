namespace ValleLia.Commands.General
{
    partial class PaintAreaCreateModePanel
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PaintAreaCreateModePanel));
            this.selectPointRadioButton = new System.Windows.Forms.RadioButton();
            this.selectEntityRadioButton = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // selectPointRadioButton
            // 
            resources.ApplyResources(this.selectPointRadioButton, "selectPointRadioButton");
            this.selectPointRadioButton.Name = "selectPointRadioButton";
            this.selectPointRadioButton.TabStop = true;
            this.selectPointRadioButton.UseVisualStyleBackColor = true;
            this.selectPointRadioButton.CheckedChanged += new System.EventHandler(this.SelectPointRadioButton_CheckedChanged);
            // 
            // selectEntityRadioButton
            // 
            resources.ApplyResources(this.selectEntityRadioButton, "selectEntityRadioButton");
            this.selectEntityRadioButton.Name = "selectEntityRadioButton";
            this.selectEntityRadioButton.TabStop = true;
            this.selectEntityRadioButton.UseVisualStyleBackColor = true;
            // 
            // PaintAreaCreateModePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.selectEntityRadioButton);
            this.Controls.Add(this.selectPointRadioButton);
            this.Name = "PaintAreaCreateModePanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton selectPointRadioButton;
        private System.Windows.Forms.RadioButton selectEntityRadioButton;
    }
}
