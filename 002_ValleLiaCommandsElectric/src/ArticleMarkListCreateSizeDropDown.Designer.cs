namespace ValleLia.Commands.Electric
{
    partial class ArticleMarkListCreateSizeDropDown
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArticleMarkListCreateSizeDropDown));
            this.markColumnWidthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.noteColumnEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.noteColumnWidthFixedCheckBox = new System.Windows.Forms.CheckBox();
            this.noteColumnWidthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.SuspendLayout();
            // 
            // markColumnWidthTextBox
            // 
            resources.ApplyResources(this.markColumnWidthTextBox, "markColumnWidthTextBox");
            this.markColumnWidthTextBox.Name = "markColumnWidthTextBox";
            this.markColumnWidthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // noteColumnEnabledCheckBox
            // 
            resources.ApplyResources(this.noteColumnEnabledCheckBox, "noteColumnEnabledCheckBox");
            this.noteColumnEnabledCheckBox.Name = "noteColumnEnabledCheckBox";
            this.noteColumnEnabledCheckBox.UseVisualStyleBackColor = true;
            this.noteColumnEnabledCheckBox.CheckedChanged += new System.EventHandler(this.NoteColumnEnabledCheckBox_CheckedChanged);
            // 
            // noteColumnWidthFixedCheckBox
            // 
            resources.ApplyResources(this.noteColumnWidthFixedCheckBox, "noteColumnWidthFixedCheckBox");
            this.noteColumnWidthFixedCheckBox.Name = "noteColumnWidthFixedCheckBox";
            this.noteColumnWidthFixedCheckBox.UseVisualStyleBackColor = true;
            this.noteColumnWidthFixedCheckBox.CheckedChanged += new System.EventHandler(this.NoteColumnWidthFixedCheckBox_CheckedChanged);
            // 
            // noteColumnWidthTextBox
            // 
            resources.ApplyResources(this.noteColumnWidthTextBox, "noteColumnWidthTextBox");
            this.noteColumnWidthTextBox.Name = "noteColumnWidthTextBox";
            this.noteColumnWidthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // ArticleMarkListCreateSizeDropDown
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.noteColumnWidthTextBox);
            this.Controls.Add(this.noteColumnWidthFixedCheckBox);
            this.Controls.Add(this.noteColumnEnabledCheckBox);
            this.Controls.Add(this.markColumnWidthTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ArticleMarkListCreateSizeDropDown";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ArticleMarkListCreateSizeDropDown_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ValleLia.Forms.Controls.TextBoxWithHeadline markColumnWidthTextBox;
        private System.Windows.Forms.CheckBox noteColumnEnabledCheckBox;
        private System.Windows.Forms.CheckBox noteColumnWidthFixedCheckBox;
        private ValleLia.Forms.Controls.TextBoxWithHeadline noteColumnWidthTextBox;
    }
}
