namespace ValleLia.Commands.Architecture
{
    partial class DivideBeamPenetrationAreaPanel
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline;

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
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DivideBeamPenetrationAreaPanel));
            this.textBoxWithHeadline = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.SuspendLayout();
            // 
            // textBoxWithHeadline
            // 
            resources.ApplyResources(this.textBoxWithHeadline, "textBoxWithHeadline");
            this.textBoxWithHeadline.Name = "textBoxWithHeadline";
            this.textBoxWithHeadline.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // DivideBeamPenetrationAreaPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.textBoxWithHeadline);
            this.Name = "DivideBeamPenetrationAreaPanel";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
