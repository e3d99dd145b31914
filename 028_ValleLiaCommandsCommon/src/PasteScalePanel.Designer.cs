namespace ValleLia.Commands.Common
{
    partial class PasteScalePanel
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasteScalePanel));
            this.checkBoxScale = new System.Windows.Forms.CheckBox();
            this.comboBoxWithHeadlineScale = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.SuspendLayout();
            // 
            // checkBoxScale
            // 
            resources.ApplyResources(this.checkBoxScale, "checkBoxScale");
            this.checkBoxScale.Name = "checkBoxScale";
            this.checkBoxScale.UseVisualStyleBackColor = true;
            this.checkBoxScale.CheckedChanged += new System.EventHandler(this.CheckBoxScale_CheckedChanged);
            // 
            // comboBoxWithHeadlineScale
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineScale, "comboBoxWithHeadlineScale");
            this.comboBoxWithHeadlineScale.MaxLength = 23;
            this.comboBoxWithHeadlineScale.Name = "comboBoxWithHeadlineScale";
            this.comboBoxWithHeadlineScale.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithHeadlineScale.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadlineScale.SelectedIndexChanged += new System.EventHandler(this.ComboBoxWithHeadlineScale_SelectedIndexChanged);
            this.comboBoxWithHeadlineScale.ValueChanged += new System.EventHandler(this.ComboBoxWithHeadlineScale_ValueChanged);
            // 
            // PasteScalePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.comboBoxWithHeadlineScale);
            this.Controls.Add(this.checkBoxScale);
            this.Name = "PasteScalePanel";
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxScale;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineScale;
    }
}
