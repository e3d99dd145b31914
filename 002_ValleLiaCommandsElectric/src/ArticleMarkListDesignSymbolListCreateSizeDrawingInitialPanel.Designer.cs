namespace ValleLia.Commands.Electric
{
    partial class ArticleMarkListDesignSymbolListCreateSizeDrawingInitialPanel
    {
        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose( bool disposing) 
        {
            if (disposing) 
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArticleMarkListDesignSymbolListCreateSizeDrawingInitialPanel));
            this.detailButton = new ValleLia.Forms.Controls.FlatButton();
            this.chartWidthFixedCheckBox = new System.Windows.Forms.CheckBox();
            this.rowHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.chartValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rowHeightValueBox2 = new ValleLia.Forms.Controls.ValueBox();
            this.chartValueBox2 = new ValleLia.Forms.Controls.ValueBox();
            this.columnsWidthButton = new ValleLia.Forms.Controls.FlatButton();
            this.chartWidthFixedCheckBox2 = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // detailButton
            // 
            resources.ApplyResources(this.detailButton, "detailButton");
            this.detailButton.FlatStyle = false;
            this.detailButton.Name = "detailButton";
            this.detailButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.detailButton.ButtonClick += new System.EventHandler(this.DetailButton_ButtonClick);
            // 
            // chartWidthFixedCheckBox
            // 
            resources.ApplyResources(this.chartWidthFixedCheckBox, "chartWidthFixedCheckBox");
            this.chartWidthFixedCheckBox.Name = "chartWidthFixedCheckBox";
            this.chartWidthFixedCheckBox.UseVisualStyleBackColor = true;
            this.chartWidthFixedCheckBox.CheckedChanged += new System.EventHandler(this.ChartWidthFixedCheckBox_CheckedChanged);
            // 
            // rowHeightValueBox
            // 
            resources.ApplyResources(this.rowHeightValueBox, "rowHeightValueBox");
            this.rowHeightValueBox.Name = "rowHeightValueBox";
            // 
            // chartValueBox
            // 
            resources.ApplyResources(this.chartValueBox, "chartValueBox");
            this.chartValueBox.Name = "chartValueBox";
            this.chartValueBox.ValueChanged += new System.EventHandler(this.ChartValueBox_ValueChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.detailButton);
            this.groupBox1.Controls.Add(this.rowHeightValueBox);
            this.groupBox1.Controls.Add(this.chartWidthFixedCheckBox);
            this.groupBox1.Controls.Add(this.chartValueBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.rowHeightValueBox2);
            this.groupBox2.Controls.Add(this.chartValueBox2);
            this.groupBox2.Controls.Add(this.columnsWidthButton);
            this.groupBox2.Controls.Add(this.chartWidthFixedCheckBox2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // rowHeightValueBox2
            // 
            resources.ApplyResources(this.rowHeightValueBox2, "rowHeightValueBox2");
            this.rowHeightValueBox2.Name = "rowHeightValueBox2";
            // 
            // chartValueBox2
            // 
            resources.ApplyResources(this.chartValueBox2, "chartValueBox2");
            this.chartValueBox2.Name = "chartValueBox2";
            // 
            // columnsWidthButton
            // 
            resources.ApplyResources(this.columnsWidthButton, "columnsWidthButton");
            this.columnsWidthButton.FlatStyle = false;
            this.columnsWidthButton.Name = "columnsWidthButton";
            this.columnsWidthButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.columnsWidthButton.ButtonClick += new System.EventHandler(this.ColumnsWidthButton_ButtonClick);
            // 
            // chartWidthFixedCheckBox2
            // 
            resources.ApplyResources(this.chartWidthFixedCheckBox2, "chartWidthFixedCheckBox2");
            this.chartWidthFixedCheckBox2.Name = "chartWidthFixedCheckBox2";
            this.chartWidthFixedCheckBox2.UseVisualStyleBackColor = true;
            this.chartWidthFixedCheckBox2.CheckedChanged += new System.EventHandler(this.ChartWidthFixedCheckBox2_CheckedChanged);
            // 
            // ArticleMarkListDesignSymbolListCreateSizeDrawingInitialPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "ArticleMarkListDesignSymbolListCreateSizeDrawingInitialPanel";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private ValleLia.Forms.Controls.FlatButton detailButton;
        private System.Windows.Forms.CheckBox chartWidthFixedCheckBox;
        private ValleLia.Forms.Controls.ValueBox rowHeightValueBox;
        private ValleLia.Forms.Controls.ValueBox chartValueBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private ValleLia.Forms.Controls.ValueBox rowHeightValueBox2;
        private ValleLia.Forms.Controls.ValueBox chartValueBox2;
        private ValleLia.Forms.Controls.FlatButton columnsWidthButton;
        private System.Windows.Forms.CheckBox chartWidthFixedCheckBox2;
    }
}
