namespace ValleLia.Commands.Architecture
{
    partial class ArchiBaseLineDisplayDialog
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArchiBaseLineDisplayDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.hideShapeRadioButton = new System.Windows.Forms.RadioButton();
            this.archiBaseLineBalloonButton = new ValleLia.Forms.Controls.ArchiBaseLineBalloonButton();
            this.showShapeRadioButton = new System.Windows.Forms.RadioButton();
            this.settingButton = new ValleLia.Forms.Controls.FlatButton();
            this.floatingCheckBox = new System.Windows.Forms.CheckBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // hideShapeRadioButton
            // 
            resources.ApplyResources(this.hideShapeRadioButton, "hideShapeRadioButton");
            this.hideShapeRadioButton.Name = "hideShapeRadioButton";
            this.hideShapeRadioButton.UseVisualStyleBackColor = true;
            this.hideShapeRadioButton.CheckedChanged += new System.EventHandler(this.ShowShapeRadioButton_CheckedChanged);
            // 
            // archiBaseLineBalloonButton
            // 
            resources.ApplyResources(this.archiBaseLineBalloonButton, "archiBaseLineBalloonButton");
            this.archiBaseLineBalloonButton.LeftChecked = true;
            this.archiBaseLineBalloonButton.Name = "archiBaseLineBalloonButton";
            this.archiBaseLineBalloonButton.TopChecked = true;
            // 
            // showShapeRadioButton
            // 
            resources.ApplyResources(this.showShapeRadioButton, "showShapeRadioButton");
            this.showShapeRadioButton.Name = "showShapeRadioButton";
            this.showShapeRadioButton.UseVisualStyleBackColor = true;
            this.showShapeRadioButton.CheckedChanged += new System.EventHandler(this.ShowShapeRadioButton_CheckedChanged);
            // 
            // settingButton
            // 
            resources.ApplyResources(this.settingButton, "settingButton");
            this.settingButton.ButtonImageKey = "Main.LocalSettings";
            this.settingButton.FlatStyle = false;
            this.settingButton.Name = "settingButton";
            this.settingButton.ShowImage = true;
            this.settingButton.ShowText = false;
            this.settingButton.Click += new System.EventHandler(this.SettingButton_Click);
            // 
            // floatingCheckBox
            // 
            resources.ApplyResources(this.floatingCheckBox, "floatingCheckBox");
            this.floatingCheckBox.Name = "floatingCheckBox";
            this.floatingCheckBox.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // ArchiBaseLineDisplayDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.settingButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.floatingCheckBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.hideShapeRadioButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.archiBaseLineBalloonButton);
            this.Controls.Add(this.showShapeRadioButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ArchiBaseLineDisplayDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
				if (components != null)
					components.Dispose();
            }
			base.Dispose(disposing);
        }

        private System.Windows.Forms.RadioButton hideShapeRadioButton;
        private System.Windows.Forms.RadioButton showShapeRadioButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private ValleLia.Forms.Controls.ArchiBaseLineBalloonButton archiBaseLineBalloonButton;
        private ValleLia.Forms.Controls.FlatButton settingButton;
        private System.Windows.Forms.CheckBox floatingCheckBox;
        private System.Windows.Forms.Label label1;
    }
}
