namespace ValleLia.Drawing
{
    partial class MarkerPinEditDialog
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkerPinEditDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.pointYValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.pointXValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.pointZValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // pointYValueBox
            // 
            resources.ApplyResources(this.pointYValueBox, "pointYValueBox");
            this.pointYValueBox.Name = "pointYValueBox";
            this.pointYValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // pointXValueBox
            // 
            resources.ApplyResources(this.pointXValueBox, "pointXValueBox");
            this.pointXValueBox.Name = "pointXValueBox";
            this.pointXValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // pointZValueBox
            // 
            resources.ApplyResources(this.pointZValueBox, "pointZValueBox");
            this.pointZValueBox.Name = "pointZValueBox";
            this.pointZValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // MarkerPinEditDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.pointZValueBox);
            this.Controls.Add(this.pointXValueBox);
            this.Controls.Add(this.pointYValueBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MarkerPinEditDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private ValleLia.Forms.Controls.ValueBox pointYValueBox;
        private ValleLia.Forms.Controls.ValueBox pointXValueBox;
        private ValleLia.Forms.Controls.ValueBox pointZValueBox;
    }
}
