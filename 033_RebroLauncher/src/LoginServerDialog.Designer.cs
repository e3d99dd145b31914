namespace RebroLauncher
{
    partial class LoginServerDialog
	{
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
		{
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.serverTextBox = new System.Windows.Forms.TextBox();
            this.portTextBox = new System.Windows.Forms.TextBox();
            this.httpsRadioButton = new System.Windows.Forms.RadioButton();
            this.httpRadioButton = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.subPortTextBox = new System.Windows.Forms.TextBox();
            this.subServerTextBox = new System.Windows.Forms.TextBox();
            this.subHttpsRadioButton = new System.Windows.Forms.RadioButton();
            this.subHttpRadioButton = new System.Windows.Forms.RadioButton();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.subPanel = new System.Windows.Forms.Panel();
            this.mainPanel.SuspendLayout();
            this.subPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "サーバー";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(33, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "ポート";
            // 
            // serverTextBox
            // 
            this.serverTextBox.Location = new System.Drawing.Point(80, 12);
            this.serverTextBox.Name = "serverTextBox";
            this.serverTextBox.Size = new System.Drawing.Size(258, 19);
            this.serverTextBox.TabIndex = 1;
            this.serverTextBox.TextChanged += new System.EventHandler(this.ServerChangedHandler);
            // 
            // portTextBox
            // 
            this.portTextBox.Location = new System.Drawing.Point(80, 37);
            this.portTextBox.Name = "portTextBox";
            this.portTextBox.Size = new System.Drawing.Size(80, 19);
            this.portTextBox.TabIndex = 3;
            this.portTextBox.TextChanged += new System.EventHandler(this.ServerChangedHandler);
            // 
            // httpsRadioButton
            // 
            this.httpsRadioButton.AutoSize = true;
            this.httpsRadioButton.Checked = true;
            this.httpsRadioButton.Location = new System.Drawing.Point(192, 38);
            this.httpsRadioButton.Name = "httpsRadioButton";
            this.httpsRadioButton.Size = new System.Drawing.Size(49, 16);
            this.httpsRadioButton.TabIndex = 4;
            this.httpsRadioButton.TabStop = true;
            this.httpsRadioButton.Text = "https";
            this.httpsRadioButton.UseVisualStyleBackColor = true;
            this.httpsRadioButton.CheckedChanged += new System.EventHandler(this.UseSslChangedHandler);
            // 
            // httpRadioButton
            // 
            this.httpRadioButton.AutoSize = true;
            this.httpRadioButton.Location = new System.Drawing.Point(257, 38);
            this.httpRadioButton.Name = "httpRadioButton";
            this.httpRadioButton.Size = new System.Drawing.Size(43, 16);
            this.httpRadioButton.TabIndex = 5;
            this.httpRadioButton.TabStop = true;
            this.httpRadioButton.Text = "http";
            this.httpRadioButton.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 15);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 12);
            this.label3.TabIndex = 6;
            this.label3.Text = "サブサーバー";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 40);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(33, 12);
            this.label4.TabIndex = 8;
            this.label4.Text = "ポート";
            // 
            // subPortTextBox
            // 
            this.subPortTextBox.Location = new System.Drawing.Point(80, 37);
            this.subPortTextBox.Name = "subPortTextBox";
            this.subPortTextBox.Size = new System.Drawing.Size(80, 19);
            this.subPortTextBox.TabIndex = 9;
            this.subPortTextBox.TextChanged += new System.EventHandler(this.ServerChangedHandler);
            // 
            // subServerTextBox
            // 
            this.subServerTextBox.Location = new System.Drawing.Point(80, 12);
            this.subServerTextBox.Name = "subServerTextBox";
            this.subServerTextBox.Size = new System.Drawing.Size(258, 19);
            this.subServerTextBox.TabIndex = 7;
            this.subServerTextBox.TextChanged += new System.EventHandler(this.ServerChangedHandler);
            // 
            // subHttpsRadioButton
            // 
            this.subHttpsRadioButton.AutoSize = true;
            this.subHttpsRadioButton.Checked = true;
            this.subHttpsRadioButton.Location = new System.Drawing.Point(192, 38);
            this.subHttpsRadioButton.Name = "subHttpsRadioButton";
            this.subHttpsRadioButton.Size = new System.Drawing.Size(49, 16);
            this.subHttpsRadioButton.TabIndex = 10;
            this.subHttpsRadioButton.TabStop = true;
            this.subHttpsRadioButton.Text = "https";
            this.subHttpsRadioButton.UseVisualStyleBackColor = true;
            this.subHttpsRadioButton.CheckedChanged += new System.EventHandler(this.UseSslChangedHandler);
            // 
            // subHttpRadioButton
            // 
            this.subHttpRadioButton.AutoSize = true;
            this.subHttpRadioButton.Location = new System.Drawing.Point(257, 38);
            this.subHttpRadioButton.Name = "subHttpRadioButton";
            this.subHttpRadioButton.Size = new System.Drawing.Size(43, 16);
            this.subHttpRadioButton.TabIndex = 11;
            this.subHttpRadioButton.TabStop = true;
            this.subHttpRadioButton.Text = "http";
            this.subHttpRadioButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(182, 155);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 12;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(263, 155);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 13;
            this.cancelButton.Text = "キャンセル";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.label1);
            this.mainPanel.Controls.Add(this.serverTextBox);
            this.mainPanel.Controls.Add(this.portTextBox);
            this.mainPanel.Controls.Add(this.label2);
            this.mainPanel.Controls.Add(this.httpsRadioButton);
            this.mainPanel.Controls.Add(this.httpRadioButton);
            this.mainPanel.Location = new System.Drawing.Point(0, 0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(350, 70);
            this.mainPanel.TabIndex = 14;
            // 
            // subPanel
            // 
            this.subPanel.Controls.Add(this.label3);
            this.subPanel.Controls.Add(this.subServerTextBox);
            this.subPanel.Controls.Add(this.subHttpRadioButton);
            this.subPanel.Controls.Add(this.subPortTextBox);
            this.subPanel.Controls.Add(this.subHttpsRadioButton);
            this.subPanel.Controls.Add(this.label4);
            this.subPanel.Location = new System.Drawing.Point(0, 70);
            this.subPanel.Name = "subPanel";
            this.subPanel.Size = new System.Drawing.Size(350, 70);
            this.subPanel.TabIndex = 15;
            // 
            // LoginServerDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(350, 190);
            this.Controls.Add(this.subPanel);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginServerDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "設定";
            this.Load += new System.EventHandler(this.LoginServerDialog_Load);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.subPanel.ResumeLayout(false);
            this.subPanel.PerformLayout();
            this.ResumeLayout(false);

		}

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox serverTextBox;
        private System.Windows.Forms.TextBox portTextBox;
        private System.Windows.Forms.RadioButton httpsRadioButton;
        private System.Windows.Forms.RadioButton httpRadioButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox subServerTextBox;
        private System.Windows.Forms.TextBox subPortTextBox;
        private System.Windows.Forms.RadioButton subHttpsRadioButton;
        private System.Windows.Forms.RadioButton subHttpRadioButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Panel mainPanel;
        private System.Windows.Forms.Panel subPanel;
    }
}
