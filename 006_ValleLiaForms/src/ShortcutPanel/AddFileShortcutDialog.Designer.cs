namespace ValleLia.Forms.ShortcutPanel
{
    partial class AddFileShortcutDialog
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースが破棄される場合 true、破棄されない場合は false です。</param>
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

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddFileShortcutDialog));
            this.imagePictureBox = new System.Windows.Forms.PictureBox();
            this.nameTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.changeImageButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.comboBoxWithHeadlineSheet = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.button1 = new System.Windows.Forms.Button();
            this.roomComboBox = new ValleLia.Forms.Controls.ComboBox();
            this.roomTextBoxWithHeadline = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.roomCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imagePictureBox
            // 
            resources.ApplyResources(this.imagePictureBox, "imagePictureBox");
            this.imagePictureBox.Name = "imagePictureBox";
            this.imagePictureBox.TabStop = false;
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Name = "nameTextBox";
            // 
            // groupComboBox
            // 
            resources.ApplyResources(this.groupComboBox, "groupComboBox");
            this.groupComboBox.Name = "groupComboBox";
            // 
            // changeImageButton
            // 
            resources.ApplyResources(this.changeImageButton, "changeImageButton");
            this.changeImageButton.Name = "changeImageButton";
            this.changeImageButton.UseVisualStyleBackColor = true;
            this.changeImageButton.Click += new System.EventHandler(this.ChangeImageButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // comboBoxWithHeadlineSheet
            // 
            this.comboBoxWithHeadlineSheet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxWithHeadlineSheet, "comboBoxWithHeadlineSheet");
            this.comboBoxWithHeadlineSheet.Name = "comboBoxWithHeadlineSheet";
            this.comboBoxWithHeadlineSheet.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineSheet_SelectedIndexChanged);
            this.comboBoxWithHeadlineSheet.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineSheet_TextChanged);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // roomComboBox
            // 
            this.roomComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.roomComboBox.FormattingEnabled = true;
            this.roomComboBox.Items.AddRange(new object[] {
            resources.GetString("roomComboBox.Items"),
            resources.GetString("roomComboBox.Items1")});
            resources.ApplyResources(this.roomComboBox, "roomComboBox");
            this.roomComboBox.Name = "roomComboBox";
            // 
            // roomTextBoxWithHeadline
            // 
            resources.ApplyResources(this.roomTextBoxWithHeadline, "roomTextBoxWithHeadline");
            this.roomTextBoxWithHeadline.Name = "roomTextBoxWithHeadline";
            this.roomTextBoxWithHeadline.ValueType = ValleLia.Forms.Controls.ValueType.Float;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.roomTextBoxWithHeadline);
            this.groupBox1.Controls.Add(this.roomComboBox);
            this.groupBox1.Controls.Add(this.roomCheckBox);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // roomCheckBox
            // 
            resources.ApplyResources(this.roomCheckBox, "roomCheckBox");
            this.roomCheckBox.Name = "roomCheckBox";
            this.roomCheckBox.UseVisualStyleBackColor = true;
            this.roomCheckBox.CheckedChanged += new System.EventHandler(this.RoomCheckBox_CheckedChanged);
            // 
            // AddFileShortcutDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.comboBoxWithHeadlineSheet);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.changeImageButton);
            this.Controls.Add(this.groupComboBox);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.imagePictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddFileShortcutDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AddFileShortcutDialog_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.PictureBox imagePictureBox;
        private ValleLia.Forms.Controls.TextBoxWithHeadline nameTextBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline groupComboBox;
        private System.Windows.Forms.Button changeImageButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private Controls.ComboBoxWithHeadline comboBoxWithHeadlineSheet;
        private System.Windows.Forms.Button button1;
        private Controls.ComboBox roomComboBox;
        private Controls.TextBoxWithHeadline roomTextBoxWithHeadline;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox roomCheckBox;
    }
}
