#pragma warning disable 1591

namespace ValleLia.Commands.Architecture
{
    partial class InsertCreateDrawingInitialPanel
    {
        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertCreateDrawingInitialPanel));
            this.textBoxWithHeadlineSize = new ValleLia.Forms.Controls.ValueBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonEtc = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBoxWithHeadlineSize
            // 
            resources.ApplyResources(this.textBoxWithHeadlineSize, "textBoxWithHeadlineSize");
            this.textBoxWithHeadlineSize.Name = "textBoxWithHeadlineSize";
            this.textBoxWithHeadlineSize.ValueType = ValleLia.Forms.Controls.ValueType.Real;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // buttonEtc
            // 
            resources.ApplyResources(this.buttonEtc, "buttonEtc");
            this.buttonEtc.Name = "buttonEtc";
            this.buttonEtc.UseVisualStyleBackColor = true;
            this.buttonEtc.Click += new System.EventHandler(this.buttonEtc_Click);
            // 
            // InsertCreateDrawingInitialPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonEtc);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.textBoxWithHeadlineSize);
            this.Name = "InsertCreateDrawingInitialPanel";
            this.ResumeLayout(false);

        }

        #endregion

        private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineSize;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonEtc;
    }
}
#pragma warning restore 1591
