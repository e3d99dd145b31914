namespace ValleLia.Commands.General
{
    partial class OffsetPanel
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows フォーム デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OffsetPanel));
            this.textBoxInterval = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.comboBoxCount = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.debugRubberCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // textBoxInterval
            // 
            resources.ApplyResources(this.textBoxInterval, "textBoxInterval");
            this.textBoxInterval.Name = "textBoxInterval";
            this.textBoxInterval.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.textBoxInterval.TextChanged += new System.EventHandler(this.textBoxInterval_TextChanged);
            // 
            // comboBoxCount
            // 
            resources.ApplyResources(this.comboBoxCount, "comboBoxCount");
            this.comboBoxCount.Name = "comboBoxCount";
            this.comboBoxCount.ValueType = ValleLia.Forms.Controls.ValueType.List;
            this.comboBoxCount.TextChanged += new System.EventHandler(this.comboBoxCount_TextChanged);
            // 
            // debugRubberCheckBox
            // 
            resources.ApplyResources(this.debugRubberCheckBox, "debugRubberCheckBox");
            this.debugRubberCheckBox.Name = "debugRubberCheckBox";
            this.debugRubberCheckBox.UseVisualStyleBackColor = true;
            this.debugRubberCheckBox.CheckedChanged += new System.EventHandler(this.debugRubberCheckBox_CheckedChanged);
            // 
            // OffsetPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.debugRubberCheckBox);
            this.Controls.Add(this.comboBoxCount);
            this.Controls.Add(this.textBoxInterval);
            this.Name = "OffsetPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxInterval;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxCount;
		private System.Windows.Forms.CheckBox debugRubberCheckBox;
    }
}
