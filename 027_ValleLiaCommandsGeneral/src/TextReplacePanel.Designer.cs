namespace ValleLia.Commands.General
{
    partial class TextReplacePanel
    {
        private ValleLia.Forms.Controls.FlatButton buttonReplaceHistory;
        private ValleLia.Forms.Controls.FlatButton buttonSearchHistory;
        private ValleLia.Forms.Controls.FlatButton buttonSearch;
        private ValleLia.Forms.Controls.FlatButton buttonAllReplace;
        private ValleLia.Forms.Controls.FlatButton buttonReplace;
        private ValleLia.Forms.Controls.ValueBox textBoxReplace;
        private ValleLia.Forms.Controls.ValueBox textBoxSearch;

        /// <summary> 
        /// 必要なデザイナー変数です
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing )
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonReplaceHistory = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSearchHistory = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSearch = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAllReplace = new ValleLia.Forms.Controls.FlatButton();
            this.buttonReplace = new ValleLia.Forms.Controls.FlatButton();
            this.textBoxReplace = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxSearch = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // buttonReplaceHistory
            // 
            this.buttonReplaceHistory.DropDownButton = true;
            this.buttonReplaceHistory.FlatStyle = false;
            this.buttonReplaceHistory.Location = new System.Drawing.Point(362, 37);
            this.buttonReplaceHistory.Name = "buttonReplaceHistory";
            this.buttonReplaceHistory.ShowText = false;
            this.buttonReplaceHistory.Size = new System.Drawing.Size(24, 24);
            this.buttonReplaceHistory.TabIndex = 28;
            this.buttonReplaceHistory.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonReplaceHistory.ButtonClick += new System.EventHandler(this.buttonReplaceHistory_Click);
            // 
            // buttonSearchHistory
            // 
            this.buttonSearchHistory.DropDownButton = true;
            this.buttonSearchHistory.FlatStyle = false;
            this.buttonSearchHistory.Location = new System.Drawing.Point(362, 7);
            this.buttonSearchHistory.Name = "buttonSearchHistory";
            this.buttonSearchHistory.ShowText = false;
            this.buttonSearchHistory.Size = new System.Drawing.Size(24, 24);
            this.buttonSearchHistory.TabIndex = 27;
            this.buttonSearchHistory.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonSearchHistory.ButtonClick += new System.EventHandler(this.buttonSearchHistory_Click);
            // 
            // buttonSearch
            // 
            this.buttonSearch.FlatStyle = false;
            this.buttonSearch.Location = new System.Drawing.Point(118, 97);
            this.buttonSearch.Name = "buttonSearch";
            this.buttonSearch.Size = new System.Drawing.Size(89, 24);
            this.buttonSearch.TabIndex = 26;
            this.buttonSearch.Text = "検索(&S)";
            this.buttonSearch.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonSearch.ButtonClick += new System.EventHandler(this.buttonSearch_Click);
            // 
            // buttonAllReplace
            // 
            this.buttonAllReplace.FlatStyle = false;
            this.buttonAllReplace.Location = new System.Drawing.Point(215, 97);
            this.buttonAllReplace.Name = "buttonAllReplace";
            this.buttonAllReplace.Size = new System.Drawing.Size(89, 24);
            this.buttonAllReplace.TabIndex = 25;
            this.buttonAllReplace.Text = "全て置換(&T)";
            this.buttonAllReplace.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAllReplace.ButtonClick += new System.EventHandler(this.buttonAllReplace_Click);
            // 
            // buttonReplace
            // 
            this.buttonReplace.FlatStyle = false;
            this.buttonReplace.Location = new System.Drawing.Point(214, 67);
            this.buttonReplace.Name = "buttonReplace";
            this.buttonReplace.Size = new System.Drawing.Size(89, 24);
            this.buttonReplace.TabIndex = 24;
            this.buttonReplace.Text = "置換(&R)";
            this.buttonReplace.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonReplace.ButtonClick += new System.EventHandler(this.buttonReplace_Click);
            // 
            // textBoxReplace
            // 
            this.textBoxReplace.Location = new System.Drawing.Point(107, 37);
            this.textBoxReplace.Name = "textBoxReplace";
            this.textBoxReplace.Size = new System.Drawing.Size(201, 20);
            this.textBoxReplace.TabIndex = 23;
            // 
            // textBoxSearch
            // 
            this.textBoxSearch.Location = new System.Drawing.Point(107, 7);
            this.textBoxSearch.Name = "textBoxSearch";
            this.textBoxSearch.Size = new System.Drawing.Size(201, 20);
            this.textBoxSearch.TabIndex = 22;
            this.textBoxSearch.ValueChanged += new System.EventHandler(this.textBoxSearch_ValueChanged);
            // 
            // TextReplacePanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonReplaceHistory);
            this.Controls.Add(this.buttonSearchHistory);
            this.Controls.Add(this.buttonSearch);
            this.Controls.Add(this.buttonAllReplace);
            this.Controls.Add(this.buttonReplace);
            this.Controls.Add(this.textBoxReplace);
            this.Controls.Add(this.textBoxSearch);
            this.Name = "TextReplacePanel";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
