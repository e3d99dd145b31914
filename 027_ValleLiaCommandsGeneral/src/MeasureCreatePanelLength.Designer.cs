namespace ValleLia.Commands.General
{
    partial class MeasureCreatePanelLength
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components is object)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasureCreatePanelLength));
            lengthCheckBox = new System.Windows.Forms.CheckBox();
            lengthTextBox = new Forms.Controls.TextBoxWithHeadline();
            SuspendLayout();
            // 
            // lengthCheckBox
            // 
            resources.ApplyResources(lengthCheckBox, "lengthCheckBox");
            lengthCheckBox.Name = "lengthCheckBox";
            lengthCheckBox.UseVisualStyleBackColor = true;
            lengthCheckBox.CheckedChanged += new System.EventHandler(this.LengthCheckBox_CheckedChanged);
            // 
            // lengthTextBox
            // 
            resources.ApplyResources(lengthTextBox, "lengthTextBox");
            lengthTextBox.Name = "lengthTextBox";
            lengthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            lengthTextBox.TextChanged += new System.EventHandler(this.LengthTextBox_TextChanged);
            // 
            // MeasureCreatePanelLength
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            Controls.Add(lengthTextBox);
            Controls.Add(lengthCheckBox);
            Name = "MeasureCreatePanelLength";
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox lengthCheckBox;
        private Forms.Controls.TextBoxWithHeadline lengthTextBox;
        private MeasureCreatePanelLength contextRibbon;
    }
}
