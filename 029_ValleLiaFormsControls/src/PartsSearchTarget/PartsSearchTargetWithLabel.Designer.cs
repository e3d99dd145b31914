namespace ValleLia.Forms.Controls.PartsSearchTarget
{
    partial class PartsSearchTargetWithLabel
    {
        private System.Windows.Forms.Label label;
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
            this.label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.AutoSize = true;
            this.label.BackColor = System.Drawing.Color.Transparent;
            this.label.Location = new System.Drawing.Point(6, 11);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(52, 12);
            this.label.TabIndex = 0;
            this.label.Text = "labelText";
            // 
            // PartsSearchTargetWithLabel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label);
            this.Name = "PartsSearchTargetWithLabel";
            this.Size = new System.Drawing.Size(350, 400);
            this.SizeChanged += new System.EventHandler(this.PartsSearchTargetWithLabel_SizeChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
