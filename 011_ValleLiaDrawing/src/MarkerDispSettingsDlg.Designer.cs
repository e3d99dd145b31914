namespace ValleLia.Drawing
{
    partial class MarkerDispSettingsDlg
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkerDispSettingsDlg));
            this.dispTargetRubberCheckBox = new System.Windows.Forms.CheckBox();
            this.textSizeValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.pinWidthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.pinHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.pinSizeLabel = new System.Windows.Forms.Label();
            this.isChangeLayoutCheckBox = new System.Windows.Forms.CheckBox();
            this.isShowCGSceneCheckBox = new System.Windows.Forms.CheckBox();
            this.isShowLayerCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // dispTargetRubberCheckBox
            // 
            resources.ApplyResources(this.dispTargetRubberCheckBox, "dispTargetRubberCheckBox");
            this.dispTargetRubberCheckBox.Checked = true;
            this.dispTargetRubberCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.dispTargetRubberCheckBox.Name = "dispTargetRubberCheckBox";
            this.dispTargetRubberCheckBox.UseVisualStyleBackColor = true;
            // 
            // textSizeValueBox
            // 
            resources.ApplyResources(this.textSizeValueBox, "textSizeValueBox");
            this.textSizeValueBox.Name = "textSizeValueBox";
            this.textSizeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.textSizeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // pinWidthValueBox
            // 
            resources.ApplyResources(this.pinWidthValueBox, "pinWidthValueBox");
            this.pinWidthValueBox.Name = "pinWidthValueBox";
            this.pinWidthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // pinHeightValueBox
            // 
            resources.ApplyResources(this.pinHeightValueBox, "pinHeightValueBox");
            this.pinHeightValueBox.Name = "pinHeightValueBox";
            this.pinHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // pinSizeLabel
            // 
            resources.ApplyResources(this.pinSizeLabel, "pinSizeLabel");
            this.pinSizeLabel.Name = "pinSizeLabel";
            // 
            // isChangeLayoutCheckBox
            // 
            resources.ApplyResources(this.isChangeLayoutCheckBox, "isChangeLayoutCheckBox");
            this.isChangeLayoutCheckBox.Checked = true;
            this.isChangeLayoutCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.isChangeLayoutCheckBox.Name = "isChangeLayoutCheckBox";
            this.isChangeLayoutCheckBox.UseVisualStyleBackColor = true;
            // 
            // isShowCGSceneCheckBox
            // 
            resources.ApplyResources(this.isShowCGSceneCheckBox, "isShowCGSceneCheckBox");
            this.isShowCGSceneCheckBox.Checked = true;
            this.isShowCGSceneCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.isShowCGSceneCheckBox.Name = "isShowCGSceneCheckBox";
            this.isShowCGSceneCheckBox.UseVisualStyleBackColor = true;
            // 
            // isShowLayerCheckBox
            // 
            resources.ApplyResources(this.isShowLayerCheckBox, "isShowLayerCheckBox");
            this.isShowLayerCheckBox.Checked = true;
            this.isShowLayerCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.isShowLayerCheckBox.Name = "isShowLayerCheckBox";
            this.isShowLayerCheckBox.UseVisualStyleBackColor = true;
            // 
            // MarkerDispSettingsDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.isShowLayerCheckBox);
            this.Controls.Add(this.isShowCGSceneCheckBox);
            this.Controls.Add(this.isChangeLayoutCheckBox);
            this.Controls.Add(this.pinSizeLabel);
            this.Controls.Add(this.pinHeightValueBox);
            this.Controls.Add(this.pinWidthValueBox);
            this.Controls.Add(this.textSizeValueBox);
            this.Controls.Add(this.dispTargetRubberCheckBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MarkerDispSettingsDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.CheckBox dispTargetRubberCheckBox;
        private ValleLia.Forms.Controls.ValueBox textSizeValueBox;
        private ValleLia.Forms.Controls.ValueBox pinWidthValueBox;
        private ValleLia.Forms.Controls.ValueBox pinHeightValueBox;
        private System.Windows.Forms.Label pinSizeLabel;
        private System.Windows.Forms.CheckBox isChangeLayoutCheckBox;
        private System.Windows.Forms.CheckBox isShowCGSceneCheckBox;
        private System.Windows.Forms.CheckBox isShowLayerCheckBox;
    }
}
