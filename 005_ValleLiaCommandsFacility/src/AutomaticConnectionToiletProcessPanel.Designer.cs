#pragma warning disable 1591

namespace ValleLia.Commands.Facility
{
    partial class AutomaticConnectionToiletProcessPanel
    {
        /// <summary> 
        /// 必要なデザイナー変数です。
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

        #region Component Designer generated code

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticConnectionToiletProcessPanel));
            this.materialValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // materialValueBox
            // 
            resources.ApplyResources(this.materialValueBox, "materialValueBox");
            this.materialValueBox.Name = "materialValueBox";
            this.materialValueBox.ReadOnly = true;
            // 
            // AutomaticConnectionToiletProcessPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.materialValueBox);
            this.Name = "AutomaticConnectionToiletProcessPanel";
            this.ResumeLayout(false);

        }

        #endregion

        private ValleLia.Forms.Controls.ValueBox materialValueBox;
    }
}
#pragma warning restore 1591
