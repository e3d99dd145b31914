namespace ValleLia.Commands.Parts
{
    partial class DuctCtrlCardboardRectDuct
    {
        private System.Windows.Forms.GroupBox groupBoxSize;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxHeight;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxLength;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWidth;

        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCardboardRectDuct));
            this.groupBoxSize = new System.Windows.Forms.GroupBox();
            this.comboBoxHeight = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWidth = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBoxSize.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxSize
            // 
            resources.ApplyResources(this.groupBoxSize, "groupBoxSize");
            this.groupBoxSize.Controls.Add(this.comboBoxHeight);
            this.groupBoxSize.Controls.Add(this.comboBoxLength);
            this.groupBoxSize.Controls.Add(this.comboBoxWidth);
            this.groupBoxSize.Name = "groupBoxSize";
            this.groupBoxSize.TabStop = false;
            // 
            // comboBoxHeight
            // 
            resources.ApplyResources(this.comboBoxHeight, "comboBoxHeight");
            this.comboBoxHeight.Name = "comboBoxHeight";
            this.comboBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxLength
            // 
            resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
            this.comboBoxLength.Name = "comboBoxLength";
            this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxWidth
            // 
            resources.ApplyResources(this.comboBoxWidth, "comboBoxWidth");
            this.comboBoxWidth.Name = "comboBoxWidth";
            this.comboBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // DuctCtrlCardboardRectDuct
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBoxSize);
            this.Name = "DuctCtrlCardboardRectDuct";
            this.groupBoxSize.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
