namespace ValleLia.Commands.General
{
    partial class TextReplaceTargetPanel
    {
        private System.Windows.Forms.RadioButton radioButtonSel;
        private System.Windows.Forms.RadioButton radioButtonCur;
        private System.Windows.Forms.RadioButton radioButtonAll;

        /// <summary> 
        /// 必要なデザイナー変数です。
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
            this.radioButtonSel = new System.Windows.Forms.RadioButton();
            this.radioButtonCur = new System.Windows.Forms.RadioButton();
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // radioButtonSel
            // 
            this.radioButtonSel.Location = new System.Drawing.Point(16, 61);
            this.radioButtonSel.Name = "radioButtonSel";
            this.radioButtonSel.Size = new System.Drawing.Size(333, 24);
            this.radioButtonSel.TabIndex = 4;
            this.radioButtonSel.Text = "選択図形";
            this.radioButtonSel.UseVisualStyleBackColor = true;
            this.radioButtonSel.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonCur
            // 
            this.radioButtonCur.Location = new System.Drawing.Point(16, 31);
            this.radioButtonCur.Name = "radioButtonCur";
            this.radioButtonCur.Size = new System.Drawing.Size(333, 24);
            this.radioButtonCur.TabIndex = 5;
            this.radioButtonCur.Text = "現在のブロック定義";
            this.radioButtonCur.UseVisualStyleBackColor = true;
            this.radioButtonCur.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonAll
            // 
            this.radioButtonAll.Checked = true;
            this.radioButtonAll.Location = new System.Drawing.Point(16, 1);
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.Size = new System.Drawing.Size(333, 24);
            this.radioButtonAll.TabIndex = 6;
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.Text = "すべて";
            this.radioButtonAll.UseVisualStyleBackColor = true;
            this.radioButtonAll.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // TextReplaceTargetPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonSel);
            this.Controls.Add(this.radioButtonCur);
            this.Controls.Add(this.radioButtonAll);
            this.Name = "TextReplaceTargetPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public bool IsAll { get {
                bool retValue = this.radioButtonAll.Checked;
                return retValue;
            } }
        public bool IsSelect { get {
                bool retValue = this.radioButtonSel.Checked;
                return retValue;
            } set
            {
                this.radioButtonSel.Checked = value;
                this.radioButtonAll.Checked = !value;
            } }

        public string RadioButtonCurText { set => this.radioButtonCur.Text = value; }

        public  event System.EventHandler OnRadioButton_Changed = delegate { };
    }
}
