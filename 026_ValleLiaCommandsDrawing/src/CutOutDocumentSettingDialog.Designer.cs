namespace ValleLia.Commands.Drawing
{
    partial class CutOutDocumentSettingDialog
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DisposeComponents();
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CutOutDocumentSettingDialog));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.tabControlParts = new System.Windows.Forms.TabControl();
            this.tabPageSetting = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBoxOutputEntityTree = new System.Windows.Forms.CheckBox();
            this.checkBoxOutputCalculation = new System.Windows.Forms.CheckBox();
            this.checkBoxOutputCG = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.helpIcon = new ValleLia.Forms.Controls.HelpIcon();
            this.checkBoxViewOnly = new System.Windows.Forms.CheckBox();
            this.checkBoxPlaneViewOnly = new System.Windows.Forms.CheckBox();
            this.radioButtonDuplication = new System.Windows.Forms.RadioButton();
            this.checkBoxOnlineEntity = new System.Windows.Forms.CheckBox();
            this.radioButtonEntity = new System.Windows.Forms.RadioButton();
            this.radioButtonDivide = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButtonThisFullPath = new System.Windows.Forms.RadioButton();
            this.radioButtonThisRelativePath = new System.Windows.Forms.RadioButton();
            this.checkBoxCutOutVisible = new System.Windows.Forms.CheckBox();
            this.checkBoxThisVisible = new System.Windows.Forms.CheckBox();
            this.checkBoxThisExternal = new System.Windows.Forms.CheckBox();
            this.checkBoxCutOutExternal = new System.Windows.Forms.CheckBox();
            this.radioButtonCutOutFullPath = new System.Windows.Forms.RadioButton();
            this.radioButtonCutOutRelativePath = new System.Windows.Forms.RadioButton();
            this.tabPageLayout = new System.Windows.Forms.TabPage();
            this.checkallButtonEntitySearch = new ValleLia.Forms.Controls.FlatButton();
            this.uncheckallButtonEntitySearch = new ValleLia.Forms.Controls.FlatButton();
            this.minusButtonEntitySearch = new ValleLia.Forms.Controls.FlatButton();
            this.plusButtonEntitySearch = new ValleLia.Forms.Controls.FlatButton();
            this.label2 = new System.Windows.Forms.Label();
            this.treeViewEntitySearch = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.saveToCloudButton = new ValleLia.Forms.Controls.FlatButton();
            this.tabControlParts.SuspendLayout();
            this.tabPageSetting.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabPageLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // tabControlParts
            // 
            resources.ApplyResources(this.tabControlParts, "tabControlParts");
            this.tabControlParts.Controls.Add(this.tabPageSetting);
            this.tabControlParts.Controls.Add(this.tabPageLayout);
            this.tabControlParts.Name = "tabControlParts";
            this.tabControlParts.SelectedIndex = 0;
            // 
            // tabPageSetting
            // 
            resources.ApplyResources(this.tabPageSetting, "tabPageSetting");
            this.tabPageSetting.Controls.Add(this.groupBox3);
            this.tabPageSetting.Controls.Add(this.groupBox2);
            this.tabPageSetting.Controls.Add(this.groupBox1);
            this.tabPageSetting.Name = "tabPageSetting";
            this.tabPageSetting.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.checkBoxOutputEntityTree);
            this.groupBox3.Controls.Add(this.checkBoxOutputCalculation);
            this.groupBox3.Controls.Add(this.checkBoxOutputCG);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // checkBoxOutputEntityTree
            // 
            resources.ApplyResources(this.checkBoxOutputEntityTree, "checkBoxOutputEntityTree");
            this.checkBoxOutputEntityTree.Name = "checkBoxOutputEntityTree";
            this.checkBoxOutputEntityTree.UseVisualStyleBackColor = true;
            // 
            // checkBoxOutputCalculation
            // 
            resources.ApplyResources(this.checkBoxOutputCalculation, "checkBoxOutputCalculation");
            this.checkBoxOutputCalculation.Name = "checkBoxOutputCalculation";
            this.checkBoxOutputCalculation.UseVisualStyleBackColor = true;
            // 
            // checkBoxOutputCG
            // 
            resources.ApplyResources(this.checkBoxOutputCG, "checkBoxOutputCG");
            this.checkBoxOutputCG.Name = "checkBoxOutputCG";
            this.checkBoxOutputCG.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.helpIcon);
            this.groupBox2.Controls.Add(this.checkBoxViewOnly);
            this.groupBox2.Controls.Add(this.checkBoxPlaneViewOnly);
            this.groupBox2.Controls.Add(this.radioButtonDuplication);
            this.groupBox2.Controls.Add(this.checkBoxOnlineEntity);
            this.groupBox2.Controls.Add(this.radioButtonEntity);
            this.groupBox2.Controls.Add(this.radioButtonDivide);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // helpIcon
            // 
            resources.ApplyResources(this.helpIcon, "helpIcon");
            this.helpIcon.Name = "helpIcon";
            this.helpIcon.PageName = "CutOutDocumentSettingDialog";
            // 
            // checkBoxViewOnly
            // 
            resources.ApplyResources(this.checkBoxViewOnly, "checkBoxViewOnly");
            this.checkBoxViewOnly.Name = "checkBoxViewOnly";
            this.checkBoxViewOnly.UseVisualStyleBackColor = true;
            // 
            // checkBoxPlaneViewOnly
            // 
            resources.ApplyResources(this.checkBoxPlaneViewOnly, "checkBoxPlaneViewOnly");
            this.checkBoxPlaneViewOnly.Name = "checkBoxPlaneViewOnly";
            this.checkBoxPlaneViewOnly.UseVisualStyleBackColor = true;
            // 
            // radioButtonDuplication
            // 
            resources.ApplyResources(this.radioButtonDuplication, "radioButtonDuplication");
            this.radioButtonDuplication.Name = "radioButtonDuplication";
            this.radioButtonDuplication.TabStop = true;
            this.radioButtonDuplication.UseVisualStyleBackColor = true;
            // 
            // checkBoxOnlineEntity
            // 
            resources.ApplyResources(this.checkBoxOnlineEntity, "checkBoxOnlineEntity");
            this.checkBoxOnlineEntity.Name = "checkBoxOnlineEntity";
            this.checkBoxOnlineEntity.UseVisualStyleBackColor = true;
            this.checkBoxOnlineEntity.CheckedChanged += new System.EventHandler(this.checkBoxOnlineEntity_CheckedChanged);
            // 
            // radioButtonEntity
            // 
            resources.ApplyResources(this.radioButtonEntity, "radioButtonEntity");
            this.radioButtonEntity.Name = "radioButtonEntity";
            this.radioButtonEntity.TabStop = true;
            this.radioButtonEntity.UseVisualStyleBackColor = true;
            // 
            // radioButtonDivide
            // 
            resources.ApplyResources(this.radioButtonDivide, "radioButtonDivide");
            this.radioButtonDivide.Name = "radioButtonDivide";
            this.radioButtonDivide.TabStop = true;
            this.radioButtonDivide.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.panel1);
            this.groupBox1.Controls.Add(this.checkBoxCutOutVisible);
            this.groupBox1.Controls.Add(this.checkBoxThisVisible);
            this.groupBox1.Controls.Add(this.checkBoxThisExternal);
            this.groupBox1.Controls.Add(this.checkBoxCutOutExternal);
            this.groupBox1.Controls.Add(this.radioButtonCutOutFullPath);
            this.groupBox1.Controls.Add(this.radioButtonCutOutRelativePath);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.radioButtonThisFullPath);
            this.panel1.Controls.Add(this.radioButtonThisRelativePath);
            this.panel1.Name = "panel1";
            // 
            // radioButtonThisFullPath
            // 
            resources.ApplyResources(this.radioButtonThisFullPath, "radioButtonThisFullPath");
            this.radioButtonThisFullPath.Name = "radioButtonThisFullPath";
            this.radioButtonThisFullPath.TabStop = true;
            this.radioButtonThisFullPath.UseVisualStyleBackColor = true;
            // 
            // radioButtonThisRelativePath
            // 
            resources.ApplyResources(this.radioButtonThisRelativePath, "radioButtonThisRelativePath");
            this.radioButtonThisRelativePath.Name = "radioButtonThisRelativePath";
            this.radioButtonThisRelativePath.TabStop = true;
            this.radioButtonThisRelativePath.UseVisualStyleBackColor = true;
            // 
            // checkBoxCutOutVisible
            // 
            resources.ApplyResources(this.checkBoxCutOutVisible, "checkBoxCutOutVisible");
            this.checkBoxCutOutVisible.Name = "checkBoxCutOutVisible";
            this.checkBoxCutOutVisible.UseVisualStyleBackColor = true;
            // 
            // checkBoxThisVisible
            // 
            resources.ApplyResources(this.checkBoxThisVisible, "checkBoxThisVisible");
            this.checkBoxThisVisible.Name = "checkBoxThisVisible";
            this.checkBoxThisVisible.UseVisualStyleBackColor = true;
            // 
            // checkBoxThisExternal
            // 
            resources.ApplyResources(this.checkBoxThisExternal, "checkBoxThisExternal");
            this.checkBoxThisExternal.Name = "checkBoxThisExternal";
            this.checkBoxThisExternal.UseVisualStyleBackColor = true;
            this.checkBoxThisExternal.CheckedChanged += new System.EventHandler(this.checkBoxThisExternal_CheckedChanged);
            // 
            // checkBoxCutOutExternal
            // 
            resources.ApplyResources(this.checkBoxCutOutExternal, "checkBoxCutOutExternal");
            this.checkBoxCutOutExternal.Name = "checkBoxCutOutExternal";
            this.checkBoxCutOutExternal.UseVisualStyleBackColor = true;
            this.checkBoxCutOutExternal.CheckedChanged += new System.EventHandler(this.checkBoxCutOutExternal_CheckedChanged);
            // 
            // radioButtonCutOutFullPath
            // 
            resources.ApplyResources(this.radioButtonCutOutFullPath, "radioButtonCutOutFullPath");
            this.radioButtonCutOutFullPath.Name = "radioButtonCutOutFullPath";
            this.radioButtonCutOutFullPath.TabStop = true;
            this.radioButtonCutOutFullPath.UseVisualStyleBackColor = true;
            // 
            // radioButtonCutOutRelativePath
            // 
            resources.ApplyResources(this.radioButtonCutOutRelativePath, "radioButtonCutOutRelativePath");
            this.radioButtonCutOutRelativePath.Name = "radioButtonCutOutRelativePath";
            this.radioButtonCutOutRelativePath.TabStop = true;
            this.radioButtonCutOutRelativePath.UseVisualStyleBackColor = true;
            // 
            // tabPageLayout
            // 
            resources.ApplyResources(this.tabPageLayout, "tabPageLayout");
            this.tabPageLayout.Controls.Add(this.checkallButtonEntitySearch);
            this.tabPageLayout.Controls.Add(this.uncheckallButtonEntitySearch);
            this.tabPageLayout.Controls.Add(this.minusButtonEntitySearch);
            this.tabPageLayout.Controls.Add(this.plusButtonEntitySearch);
            this.tabPageLayout.Controls.Add(this.label2);
            this.tabPageLayout.Controls.Add(this.treeViewEntitySearch);
            this.tabPageLayout.Name = "tabPageLayout";
            this.tabPageLayout.UseVisualStyleBackColor = true;
            // 
            // checkallButtonEntitySearch
            // 
            resources.ApplyResources(this.checkallButtonEntitySearch, "checkallButtonEntitySearch");
            this.checkallButtonEntitySearch.FlatStyle = false;
            this.checkallButtonEntitySearch.Name = "checkallButtonEntitySearch";
            this.checkallButtonEntitySearch.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.checkallButtonEntitySearch.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // uncheckallButtonEntitySearch
            // 
            resources.ApplyResources(this.uncheckallButtonEntitySearch, "uncheckallButtonEntitySearch");
            this.uncheckallButtonEntitySearch.FlatStyle = false;
            this.uncheckallButtonEntitySearch.Name = "uncheckallButtonEntitySearch";
            this.uncheckallButtonEntitySearch.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.uncheckallButtonEntitySearch.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // minusButtonEntitySearch
            // 
            resources.ApplyResources(this.minusButtonEntitySearch, "minusButtonEntitySearch");
            this.minusButtonEntitySearch.ButtonImageKey = "FolderMinus";
            this.minusButtonEntitySearch.FlatStyle = false;
            this.minusButtonEntitySearch.Name = "minusButtonEntitySearch";
            this.minusButtonEntitySearch.ShowImage = true;
            this.minusButtonEntitySearch.ShowText = false;
            this.minusButtonEntitySearch.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.minusButtonEntitySearch.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // plusButtonEntitySearch
            // 
            resources.ApplyResources(this.plusButtonEntitySearch, "plusButtonEntitySearch");
            this.plusButtonEntitySearch.ButtonImageKey = "FolderPlus";
            this.plusButtonEntitySearch.FlatStyle = false;
            this.plusButtonEntitySearch.Name = "plusButtonEntitySearch";
            this.plusButtonEntitySearch.ShowImage = true;
            this.plusButtonEntitySearch.ShowText = false;
            this.plusButtonEntitySearch.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.plusButtonEntitySearch.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // treeViewEntitySearch
            // 
            resources.ApplyResources(this.treeViewEntitySearch, "treeViewEntitySearch");
            this.treeViewEntitySearch.CheckAllButton = this.checkallButtonEntitySearch;
            this.treeViewEntitySearch.CollapseAllButton = this.minusButtonEntitySearch;
            this.treeViewEntitySearch.ExpandAllButton = this.plusButtonEntitySearch;
            this.treeViewEntitySearch.Name = "treeViewEntitySearch";
            this.treeViewEntitySearch.UncheckAllButton = this.uncheckallButtonEntitySearch;
            this.treeViewEntitySearch.CheckBoxClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewEntitySearch_CheckBoxClick);
            // 
            // saveToCloudButton
            // 
            resources.ApplyResources(this.saveToCloudButton, "saveToCloudButton");
            this.saveToCloudButton.ButtonImageKey = "Doc.SaveAsCloudDocument";
            this.saveToCloudButton.FlatStyle = false;
            this.saveToCloudButton.Name = "saveToCloudButton";
            this.saveToCloudButton.ShowImage = true;
            this.saveToCloudButton.ButtonClick += new System.EventHandler(this.saveToCloudButton_Click);
            // 
            // CutOutDocumentSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.saveToCloudButton);
            this.Controls.Add(this.tabControlParts);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CutOutDocumentSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CutOutDocumentSettingDialog_FormClosed);
            this.Load += new System.EventHandler(this.CutOutDocumentSettingDialog_Load);
            this.tabControlParts.ResumeLayout(false);
            this.tabPageSetting.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tabPageLayout.ResumeLayout(false);
            this.tabPageLayout.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TabControl tabControlParts;
        private System.Windows.Forms.TabPage tabPageSetting;
        private System.Windows.Forms.TabPage tabPageLayout;
        private Forms.Controls.FlatButton checkallButtonEntitySearch;
        private Forms.Controls.FlatButton uncheckallButtonEntitySearch;
        private Forms.Controls.FlatButton minusButtonEntitySearch;
        private Forms.Controls.FlatButton plusButtonEntitySearch;
        private System.Windows.Forms.Label label2;
        private Forms.Controls.ThreeStateCheckTreeView treeViewEntitySearch;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonCutOutFullPath;
        private System.Windows.Forms.RadioButton radioButtonCutOutRelativePath;
        private System.Windows.Forms.CheckBox checkBoxCutOutExternal;
        private System.Windows.Forms.CheckBox checkBoxThisExternal;
        private System.Windows.Forms.RadioButton radioButtonThisFullPath;
        private System.Windows.Forms.RadioButton radioButtonThisRelativePath;
        private System.Windows.Forms.CheckBox checkBoxThisVisible;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox checkBoxOutputEntityTree;
        private System.Windows.Forms.CheckBox checkBoxOutputCalculation;
        private System.Windows.Forms.CheckBox checkBoxOutputCG;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox checkBoxViewOnly;
        private System.Windows.Forms.CheckBox checkBoxPlaneViewOnly;
        private System.Windows.Forms.RadioButton radioButtonDuplication;
        private System.Windows.Forms.CheckBox checkBoxOnlineEntity;
        private System.Windows.Forms.RadioButton radioButtonEntity;
        private System.Windows.Forms.RadioButton radioButtonDivide;
        private System.Windows.Forms.CheckBox checkBoxCutOutVisible;
        private System.Windows.Forms.Panel panel1;
        private Forms.Controls.HelpIcon helpIcon;
        private Forms.Controls.FlatButton saveToCloudButton;
    }
}
