namespace ValleLia.Commands.Fabricate {
    partial class ChartCreateTemplatePanel {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                if(components != null) {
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
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartCreateTemplatePanel));
            this.createModeSplitContainer = new ValleLia.Forms.Controls.SplitContainer();
            this.errorTemplateLabel = new System.Windows.Forms.Label();
            this.templateDetailButton = new ValleLia.Forms.Controls.FlatButton();
            this.templateValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.templateCreateButton = new ValleLia.Forms.Controls.FlatButton();
            this.templateEditButton = new ValleLia.Forms.Controls.FlatButton();
            this.templateExportButton = new ValleLia.Forms.Controls.FlatButton();
            this.templateImportButton = new ValleLia.Forms.Controls.FlatButton();
            this.templateDeleteButton = new ValleLia.Forms.Controls.FlatButton();
            this.templateChangeNameButton = new ValleLia.Forms.Controls.FlatButton();
            this.debugForeignNumberKeysValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.foreignDocumentValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.templateGroupBox = new System.Windows.Forms.GroupBox();
            this.csvExportCharCodeValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.csvExportCheckBox = new System.Windows.Forms.CheckBox();
            this.addForeignDocumentRadioButton = new System.Windows.Forms.RadioButton();
            this.createNewRadioButton = new System.Windows.Forms.RadioButton();
            this.radioPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.createModeSplitContainer)).BeginInit();
            this.createModeSplitContainer.Panel1.SuspendLayout();
            this.createModeSplitContainer.Panel2.SuspendLayout();
            this.createModeSplitContainer.SuspendLayout();
            this.templateGroupBox.SuspendLayout();
            this.radioPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // createModeSplitContainer
            // 
            resources.ApplyResources(this.createModeSplitContainer, "createModeSplitContainer");
            this.createModeSplitContainer.Name = "createModeSplitContainer";
            // 
            // createModeSplitContainer.Panel1
            // 
            resources.ApplyResources(this.createModeSplitContainer.Panel1, "createModeSplitContainer.Panel1");
            this.createModeSplitContainer.Panel1.Controls.Add(this.errorTemplateLabel);
            this.createModeSplitContainer.Panel1.Controls.Add(this.templateDetailButton);
            this.createModeSplitContainer.Panel1.Controls.Add(this.templateValueBox);
            this.createModeSplitContainer.Panel1.Controls.Add(this.templateCreateButton);
            this.createModeSplitContainer.Panel1.Controls.Add(this.templateEditButton);
            this.createModeSplitContainer.Panel1.Controls.Add(this.templateExportButton);
            this.createModeSplitContainer.Panel1.Controls.Add(this.templateImportButton);
            this.createModeSplitContainer.Panel1.Controls.Add(this.templateDeleteButton);
            this.createModeSplitContainer.Panel1.Controls.Add(this.templateChangeNameButton);
            // 
            // createModeSplitContainer.Panel2
            // 
            resources.ApplyResources(this.createModeSplitContainer.Panel2, "createModeSplitContainer.Panel2");
            this.createModeSplitContainer.Panel2.Controls.Add(this.debugForeignNumberKeysValueBox);
            this.createModeSplitContainer.Panel2.Controls.Add(this.foreignDocumentValueBox);
            // 
            // errorTemplateLabel
            // 
            resources.ApplyResources(this.errorTemplateLabel, "errorTemplateLabel");
            this.errorTemplateLabel.Name = "errorTemplateLabel";
            // 
            // templateDetailButton
            // 
            resources.ApplyResources(this.templateDetailButton, "templateDetailButton");
            this.templateDetailButton.FlatStyle = false;
            this.templateDetailButton.Name = "templateDetailButton";
            this.templateDetailButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.templateDetailButton.ButtonClick += new System.EventHandler(this.TemplateDetailButton_ButtonClick);
            // 
            // templateValueBox
            // 
            resources.ApplyResources(this.templateValueBox, "templateValueBox");
            this.templateValueBox.Name = "templateValueBox";
            this.templateValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.templateValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.TemplateValueBox_DrawItem);
            this.templateValueBox.SelectedIndexChanged += new System.EventHandler(this.TemplateValueBox_SelectedIndexChanged);
            // 
            // templateCreateButton
            // 
            resources.ApplyResources(this.templateCreateButton, "templateCreateButton");
            this.templateCreateButton.FlatStyle = false;
            this.templateCreateButton.Name = "templateCreateButton";
            this.templateCreateButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.templateCreateButton.ButtonClick += new System.EventHandler(this.TemplateCreateButton_ButtonClick);
            // 
            // templateEditButton
            // 
            resources.ApplyResources(this.templateEditButton, "templateEditButton");
            this.templateEditButton.FlatStyle = false;
            this.templateEditButton.Name = "templateEditButton";
            this.templateEditButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.templateEditButton.ButtonClick += new System.EventHandler(this.TemplateEditButton_ButtonClick);
            // 
            // templateExportButton
            // 
            resources.ApplyResources(this.templateExportButton, "templateExportButton");
            this.templateExportButton.FlatStyle = false;
            this.templateExportButton.Name = "templateExportButton";
            this.templateExportButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.templateExportButton.ButtonClick += new System.EventHandler(this.TemplateExportButton_ButtonClick);
            // 
            // templateImportButton
            // 
            resources.ApplyResources(this.templateImportButton, "templateImportButton");
            this.templateImportButton.FlatStyle = false;
            this.templateImportButton.Name = "templateImportButton";
            this.templateImportButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.templateImportButton.ButtonClick += new System.EventHandler(this.TemplateImportButton_ButtonClick);
            // 
            // templateDeleteButton
            // 
            resources.ApplyResources(this.templateDeleteButton, "templateDeleteButton");
            this.templateDeleteButton.FlatStyle = false;
            this.templateDeleteButton.Name = "templateDeleteButton";
            this.templateDeleteButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.templateDeleteButton.ButtonClick += new System.EventHandler(this.TemplateDeleteButton_ButtonClick);
            // 
            // templateChangeNameButton
            // 
            resources.ApplyResources(this.templateChangeNameButton, "templateChangeNameButton");
            this.templateChangeNameButton.FlatStyle = false;
            this.templateChangeNameButton.Name = "templateChangeNameButton";
            this.templateChangeNameButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.templateChangeNameButton.ButtonClick += new System.EventHandler(this.TemplateChangeNameButton_ButtonClick);
            // 
            // debugForeignNumberKeysValueBox
            // 
            resources.ApplyResources(this.debugForeignNumberKeysValueBox, "debugForeignNumberKeysValueBox");
            this.debugForeignNumberKeysValueBox.Name = "debugForeignNumberKeysValueBox";
            this.debugForeignNumberKeysValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // foreignDocumentValueBox
            // 
            resources.ApplyResources(this.foreignDocumentValueBox, "foreignDocumentValueBox");
            this.foreignDocumentValueBox.Name = "foreignDocumentValueBox";
            this.foreignDocumentValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.foreignDocumentValueBox.SelectedIndexChanged += new System.EventHandler(this.ForeignDocumentValueBox_SelectedIndexChanged);
            // 
            // templateGroupBox
            // 
            resources.ApplyResources(this.templateGroupBox, "templateGroupBox");
            this.templateGroupBox.Controls.Add(this.createModeSplitContainer);
            this.templateGroupBox.Controls.Add(this.csvExportCharCodeValueBox);
            this.templateGroupBox.Controls.Add(this.csvExportCheckBox);
            this.templateGroupBox.Name = "templateGroupBox";
            this.templateGroupBox.TabStop = false;
            // 
            // csvExportCharCodeValueBox
            // 
            resources.ApplyResources(this.csvExportCharCodeValueBox, "csvExportCharCodeValueBox");
            this.csvExportCharCodeValueBox.Name = "csvExportCharCodeValueBox";
            this.csvExportCharCodeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // csvExportCheckBox
            // 
            resources.ApplyResources(this.csvExportCheckBox, "csvExportCheckBox");
            this.csvExportCheckBox.Name = "csvExportCheckBox";
            this.csvExportCheckBox.UseVisualStyleBackColor = true;
            this.csvExportCheckBox.CheckedChanged += new System.EventHandler(this.CsvExportCheckBox_CheckedChanged);
            // 
            // addForeignDocumentRadioButton
            // 
            resources.ApplyResources(this.addForeignDocumentRadioButton, "addForeignDocumentRadioButton");
            this.addForeignDocumentRadioButton.Name = "addForeignDocumentRadioButton";
            this.addForeignDocumentRadioButton.UseVisualStyleBackColor = true;
            this.addForeignDocumentRadioButton.CheckedChanged += new System.EventHandler(this.CreateModeRadioButton_CheckedChanged);
            // 
            // createNewRadioButton
            // 
            resources.ApplyResources(this.createNewRadioButton, "createNewRadioButton");
            this.createNewRadioButton.Checked = true;
            this.createNewRadioButton.Name = "createNewRadioButton";
            this.createNewRadioButton.TabStop = true;
            this.createNewRadioButton.UseVisualStyleBackColor = true;
            this.createNewRadioButton.CheckedChanged += new System.EventHandler(this.CreateModeRadioButton_CheckedChanged);
            // 
            // radioPanel
            // 
            resources.ApplyResources(this.radioPanel, "radioPanel");
            this.radioPanel.Controls.Add(this.createNewRadioButton);
            this.radioPanel.Controls.Add(this.addForeignDocumentRadioButton);
            this.radioPanel.Name = "radioPanel";
            // 
            // ChartCreateTemplatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioPanel);
            this.Controls.Add(this.templateGroupBox);
            this.Name = "ChartCreateTemplatePanel";
            this.createModeSplitContainer.Panel1.ResumeLayout(false);
            this.createModeSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.createModeSplitContainer)).EndInit();
            this.createModeSplitContainer.ResumeLayout(false);
            this.templateGroupBox.ResumeLayout(false);
            this.radioPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox templateGroupBox;
        private ValleLia.Forms.Controls.SplitContainer createModeSplitContainer;
        private ValleLia.Forms.Controls.ValueBox templateValueBox;
        private ValleLia.Forms.Controls.FlatButton templateCreateButton;
        private ValleLia.Forms.Controls.FlatButton templateEditButton;
        private ValleLia.Forms.Controls.FlatButton templateExportButton;
        private ValleLia.Forms.Controls.FlatButton templateImportButton;
        private ValleLia.Forms.Controls.FlatButton templateDeleteButton;
        private ValleLia.Forms.Controls.FlatButton templateChangeNameButton;
        private ValleLia.Forms.Controls.ValueBox foreignDocumentValueBox;
        private ValleLia.Forms.Controls.ValueBox csvExportCharCodeValueBox;
        private System.Windows.Forms.CheckBox csvExportCheckBox;
        private System.Windows.Forms.RadioButton addForeignDocumentRadioButton;
        private System.Windows.Forms.RadioButton createNewRadioButton;
        private ValleLia.Forms.Controls.FlatButton templateDetailButton;
        private System.Windows.Forms.Panel radioPanel;
        private ValleLia.Forms.Controls.ValueBox debugForeignNumberKeysValueBox;
        private System.Windows.Forms.Label errorTemplateLabel;
    }
}
