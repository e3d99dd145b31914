namespace ValleLia.Commands.General {
    partial class PreviewEntityInfoPanel {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定してください。</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewEntityInfoPanel));
            this.defaultRadioButton = new System.Windows.Forms.RadioButton();
            this.ceqRadioButton = new System.Windows.Forms.RadioButton();
            this.revitRadioButton = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.boundingBoxCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.primitiveBoundingBoxRadioButton = new System.Windows.Forms.RadioButton();
            this.entityBoundingBoxRadioButton = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // defaultRadioButton
            // 
            resources.ApplyResources(this.defaultRadioButton, "defaultRadioButton");
            this.defaultRadioButton.Name = "defaultRadioButton";
            this.defaultRadioButton.TabStop = true;
            this.defaultRadioButton.UseVisualStyleBackColor = true;
            this.defaultRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // ceqRadioButton
            // 
            resources.ApplyResources(this.ceqRadioButton, "ceqRadioButton");
            this.ceqRadioButton.Name = "ceqRadioButton";
            this.ceqRadioButton.TabStop = true;
            this.ceqRadioButton.UseVisualStyleBackColor = true;
            this.ceqRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // revitRadioButton
            // 
            resources.ApplyResources(this.revitRadioButton, "revitRadioButton");
            this.revitRadioButton.Name = "revitRadioButton";
            this.revitRadioButton.TabStop = true;
            this.revitRadioButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label1.Name = "label1";
            // 
            // boundingBoxCheckBox
            // 
            resources.ApplyResources(this.boundingBoxCheckBox, "boundingBoxCheckBox");
            this.boundingBoxCheckBox.Name = "boundingBoxCheckBox";
            this.boundingBoxCheckBox.UseVisualStyleBackColor = true;
            this.boundingBoxCheckBox.CheckedChanged += new System.EventHandler(this.BoundingBoxCheckBox_CheckedChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.primitiveBoundingBoxRadioButton);
            this.groupBox1.Controls.Add(this.entityBoundingBoxRadioButton);
            this.groupBox1.Controls.Add(this.boundingBoxCheckBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // primitiveBoundingBoxRadioButton
            // 
            resources.ApplyResources(this.primitiveBoundingBoxRadioButton, "primitiveBoundingBoxRadioButton");
            this.primitiveBoundingBoxRadioButton.Name = "primitiveBoundingBoxRadioButton";
            this.primitiveBoundingBoxRadioButton.TabStop = true;
            this.primitiveBoundingBoxRadioButton.UseVisualStyleBackColor = true;
            this.primitiveBoundingBoxRadioButton.CheckedChanged += new System.EventHandler(this.BoundingBoxRadioButton_CheckedChanged);
            // 
            // entityBoundingBoxRadioButton
            // 
            resources.ApplyResources(this.entityBoundingBoxRadioButton, "entityBoundingBoxRadioButton");
            this.entityBoundingBoxRadioButton.Name = "entityBoundingBoxRadioButton";
            this.entityBoundingBoxRadioButton.TabStop = true;
            this.entityBoundingBoxRadioButton.UseVisualStyleBackColor = true;
            this.entityBoundingBoxRadioButton.CheckedChanged += new System.EventHandler(this.BoundingBoxRadioButton_CheckedChanged);
            // 
            // PreviewEntityInfoPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.revitRadioButton);
            this.Controls.Add(this.ceqRadioButton);
            this.Controls.Add(this.defaultRadioButton);
            this.Name = "PreviewEntityInfoPanel";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.RadioButton defaultRadioButton;
        private System.Windows.Forms.RadioButton ceqRadioButton;
        private System.Windows.Forms.RadioButton revitRadioButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox boundingBoxCheckBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton primitiveBoundingBoxRadioButton;
        private System.Windows.Forms.RadioButton entityBoundingBoxRadioButton;
    }
}
