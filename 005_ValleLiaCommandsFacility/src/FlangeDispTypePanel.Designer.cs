namespace ValleLia.Commands.Facility
{
    partial class FlangeDispTypePanel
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
                if (components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlangeDispTypePanel));
            this.buttonAlignmentF3 = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignmentF0 = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignmentF1 = new ValleLia.Forms.Controls.FlatButton();
            this.radioButtonOnly = new System.Windows.Forms.RadioButton();
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonAlignmentF3
            // 
            resources.ApplyResources(this.buttonAlignmentF3, "buttonAlignmentF3");
            this.buttonAlignmentF3.ButtonImageKey = "DuctFlange3";
            this.buttonAlignmentF3.LargeImage = true;
            this.buttonAlignmentF3.Name = "buttonAlignmentF3";
            this.buttonAlignmentF3.ShowImage = true;
            this.buttonAlignmentF3.Vertical = true;
            this.buttonAlignmentF3.Click += new System.EventHandler(this.buttonAlignmentF3_Click);
            // 
            // buttonAlignmentF0
            // 
            resources.ApplyResources(this.buttonAlignmentF0, "buttonAlignmentF0");
            this.buttonAlignmentF0.ButtonImageKey = "DuctFlange0";
            this.buttonAlignmentF0.LargeImage = true;
            this.buttonAlignmentF0.Name = "buttonAlignmentF0";
            this.buttonAlignmentF0.ShowImage = true;
            this.buttonAlignmentF0.Vertical = true;
            this.buttonAlignmentF0.Click += new System.EventHandler(this.buttonAlignmentF0_Click);
            // 
            // buttonAlignmentF1
            // 
            resources.ApplyResources(this.buttonAlignmentF1, "buttonAlignmentF1");
            this.buttonAlignmentF1.ButtonImageKey = "DuctFlange1";
            this.buttonAlignmentF1.LargeImage = true;
            this.buttonAlignmentF1.Name = "buttonAlignmentF1";
            this.buttonAlignmentF1.ShowImage = true;
            this.buttonAlignmentF1.Vertical = true;
            this.buttonAlignmentF1.Click += new System.EventHandler(this.buttonAlignmentF1_Click);
            // 
            // radioButtonOnly
            // 
            resources.ApplyResources(this.radioButtonOnly, "radioButtonOnly");
            this.radioButtonOnly.Name = "radioButtonOnly";
            this.radioButtonOnly.UseVisualStyleBackColor = true;
            // 
            // radioButtonAll
            // 
            resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
            this.radioButtonAll.Checked = true;
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.radioButtonAll);
            this.groupBox2.Controls.Add(this.radioButtonOnly);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // FlangeDispTypePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonAlignmentF3);
            this.Controls.Add(this.buttonAlignmentF1);
            this.Controls.Add(this.buttonAlignmentF0);
            this.Controls.Add(this.groupBox2);
            this.Name = "FlangeDispTypePanel";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private ValleLia.Forms.Controls.FlatButton buttonAlignmentF3;
        private ValleLia.Forms.Controls.FlatButton buttonAlignmentF0;
        private ValleLia.Forms.Controls.FlatButton buttonAlignmentF1;
        private System.Windows.Forms.RadioButton radioButtonOnly;
        private System.Windows.Forms.RadioButton radioButtonAll;
        private System.Windows.Forms.GroupBox groupBox2;

    }
}
