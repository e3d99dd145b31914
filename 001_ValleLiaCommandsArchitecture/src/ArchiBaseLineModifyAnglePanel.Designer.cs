namespace ValleLia.Commands.Architecture
{
    partial class ArchiBaseLineModifyAnglePanel
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArchiBaseLineModifyAnglePanel));
            this.parallelCheckBox = new System.Windows.Forms.CheckBox();
            this.trimmingCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // parallelCheckBox
            // 
            resources.ApplyResources(this.parallelCheckBox, "parallelCheckBox");
            this.parallelCheckBox.Name = "parallelCheckBox";
            this.parallelCheckBox.UseVisualStyleBackColor = true;
            this.parallelCheckBox.CheckedChanged += new System.EventHandler(this.ParallelCheckBox_CheckedChanged);
            // 
            // trimmingCheckBox
            // 
            resources.ApplyResources(this.trimmingCheckBox, "trimmingCheckBox");
            this.trimmingCheckBox.Name = "trimmingCheckBox";
            this.trimmingCheckBox.UseVisualStyleBackColor = true;
            this.trimmingCheckBox.CheckedChanged += new System.EventHandler(this.TrimmingCheckBox_CheckedChanged);
            // 
            // ArchiBaseLineModifyAnglePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.parallelCheckBox);
            this.Controls.Add(this.trimmingCheckBox);
            this.Name = "ArchiBaseLineModifyAnglePanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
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
        private System.Windows.Forms.CheckBox parallelCheckBox;
        private System.Windows.Forms.CheckBox trimmingCheckBox;
    }
}
