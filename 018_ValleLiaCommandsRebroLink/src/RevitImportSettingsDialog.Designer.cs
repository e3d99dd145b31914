namespace ValleLia.Commands.RebroLink {
  using System;
  using System.Drawing.Design;
  using System.Windows.Forms;

  using System.Diagnostics.CodeAnalysis;

  using ValleLia;
  using ValleLia.Databases;
  using ValleLia.Primitives;
  using Application = ValleLia.Application;
  using ValleLia.Tools;
  using ValleLia.Math;
  using ValleLia.Entities;
  using ValleLia.Commands;
  using ValleLia.Forms;
  using ValleLia.Forms.Controls;

  using RebroLinkForRevit.Documents;
  using RebroLinkForRevit.Elements;
  using RebroLinkForRevit.Geometries;
  using CheckBox = System.Windows.Forms.CheckBox;
  using Label = System.Windows.Forms.Label;
  using RadioButton = System.Windows.Forms.RadioButton;

  public partial class RevitImportSettingsDialog : Form {

    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows フォーム デザイナで生成されたコード

    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RevitImportSettingsDialog));
      this.cancelButton = new System.Windows.Forms.Button();
      this.okButton = new System.Windows.Forms.Button();
      this.importTabControl = new System.Windows.Forms.TabControl();
      this.baseTabPage = new System.Windows.Forms.TabPage();
      this.mepImportGroupBox = new System.Windows.Forms.GroupBox();
      this.symbolGroupBox = new System.Windows.Forms.GroupBox();
      this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
      this.symbolPaperRadioButton = new System.Windows.Forms.RadioButton();
      this.symbolModelRadioButton = new System.Windows.Forms.RadioButton();
      this.symbolRevitRadioButton = new System.Windows.Forms.RadioButton();
      this.reviseCEQPartsCheckBox = new System.Windows.Forms.CheckBox();
      this.facilityMappingButton = new ValleLia.Forms.Controls.FlatButton();
      this.loadCEQShapeNotRadioButton = new System.Windows.Forms.RadioButton();
      this.loadCEQShapeRadioButton = new System.Windows.Forms.RadioButton();
      this.groupBox14 = new System.Windows.Forms.GroupBox();
      this.groupNameValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.checkBoxLayoutGroupName = new System.Windows.Forms.CheckBox();
      this.checkBoxRoomNote = new System.Windows.Forms.CheckBox();
      this.helpIcon5 = new ValleLia.Forms.Controls.HelpIcon();
      this.checkBoxFloorNewLayout = new System.Windows.Forms.CheckBox();
      this.checkBoxFloorLayout = new System.Windows.Forms.CheckBox();
      this.groupBox4 = new System.Windows.Forms.GroupBox();
      this.zOriginValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.yOriginValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.xOriginValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.loadProjectLocationCheckBox = new System.Windows.Forms.CheckBox();
      this.loadDirectionCheckBox = new System.Windows.Forms.CheckBox();
      this.buttonOrigin = new System.Windows.Forms.Button();
      this.entityTabPage = new System.Windows.Forms.TabPage();
      this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
      this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
      this.minusButton = new ValleLia.Forms.Controls.FlatButton();
      this.plusButton = new ValleLia.Forms.Controls.FlatButton();
      this.entitiyTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
      this.architectureTabPage = new System.Windows.Forms.TabPage();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.label4 = new System.Windows.Forms.Label();
      this.realisticCheckBox = new System.Windows.Forms.CheckBox();
      this.groupBox8 = new System.Windows.Forms.GroupBox();
      this.floorMaterialInfoButton = new System.Windows.Forms.Button();
      this.label3 = new System.Windows.Forms.Label();
      this.wallInfoSettingButton = new System.Windows.Forms.Button();
      this.label2 = new System.Windows.Forms.Label();
      this.fireCompartmentSettingButton = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.fireProofStructureSettingButton = new System.Windows.Forms.Button();
      this.label9 = new System.Windows.Forms.Label();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.checkBoxBaseLine = new System.Windows.Forms.CheckBox();
      this.checkBoxBaseLineShow = new System.Windows.Forms.CheckBox();
      this.labelFileVersion = new System.Windows.Forms.Label();
      this.labelFileName = new System.Windows.Forms.Label();
      this.pictureBoxImport = new System.Windows.Forms.PictureBox();
      this.labelSize = new System.Windows.Forms.Label();
      this.debugButton = new ValleLia.Forms.Controls.SplitFlatButton();
      this.importTabControl.SuspendLayout();
      this.baseTabPage.SuspendLayout();
      this.mepImportGroupBox.SuspendLayout();
      this.symbolGroupBox.SuspendLayout();
      this.groupBox14.SuspendLayout();
      this.groupBox4.SuspendLayout();
      this.entityTabPage.SuspendLayout();
      this.architectureTabPage.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.groupBox8.SuspendLayout();
      this.groupBox2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImport)).BeginInit();
      this.SuspendLayout();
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
      // importTabControl
      // 
      resources.ApplyResources(this.importTabControl, "importTabControl");
      this.importTabControl.Controls.Add(this.baseTabPage);
      this.importTabControl.Controls.Add(this.entityTabPage);
      this.importTabControl.Controls.Add(this.architectureTabPage);
      this.importTabControl.Name = "importTabControl";
      this.importTabControl.SelectedIndex = 0;
      // 
      // baseTabPage
      // 
      resources.ApplyResources(this.baseTabPage, "baseTabPage");
      this.baseTabPage.Controls.Add(this.mepImportGroupBox);
      this.baseTabPage.Controls.Add(this.groupBox14);
      this.baseTabPage.Controls.Add(this.groupBox4);
      this.baseTabPage.Name = "baseTabPage";
      this.baseTabPage.UseVisualStyleBackColor = true;
      // 
      // mepImportGroupBox
      // 
      resources.ApplyResources(this.mepImportGroupBox, "mepImportGroupBox");
      this.mepImportGroupBox.Controls.Add(this.symbolGroupBox);
      this.mepImportGroupBox.Controls.Add(this.reviseCEQPartsCheckBox);
      this.mepImportGroupBox.Controls.Add(this.facilityMappingButton);
      this.mepImportGroupBox.Controls.Add(this.loadCEQShapeNotRadioButton);
      this.mepImportGroupBox.Controls.Add(this.loadCEQShapeRadioButton);
      this.mepImportGroupBox.Name = "mepImportGroupBox";
      this.mepImportGroupBox.TabStop = false;
      // 
      // symbolGroupBox
      // 
      resources.ApplyResources(this.symbolGroupBox, "symbolGroupBox");
      this.symbolGroupBox.Controls.Add(this.helpIcon1);
      this.symbolGroupBox.Controls.Add(this.symbolPaperRadioButton);
      this.symbolGroupBox.Controls.Add(this.symbolModelRadioButton);
      this.symbolGroupBox.Controls.Add(this.symbolRevitRadioButton);
      this.symbolGroupBox.Name = "symbolGroupBox";
      this.symbolGroupBox.TabStop = false;
      // 
      // helpIcon1
      // 
      resources.ApplyResources(this.helpIcon1, "helpIcon1");
      this.helpIcon1.Name = "helpIcon1";
      this.helpIcon1.PageName = "RevitImportSymbolScale";
      // 
      // symbolPaperRadioButton
      // 
      resources.ApplyResources(this.symbolPaperRadioButton, "symbolPaperRadioButton");
      this.symbolPaperRadioButton.Name = "symbolPaperRadioButton";
      this.symbolPaperRadioButton.TabStop = true;
      this.symbolPaperRadioButton.UseVisualStyleBackColor = true;
      // 
      // symbolModelRadioButton
      // 
      resources.ApplyResources(this.symbolModelRadioButton, "symbolModelRadioButton");
      this.symbolModelRadioButton.Name = "symbolModelRadioButton";
      this.symbolModelRadioButton.TabStop = true;
      this.symbolModelRadioButton.UseVisualStyleBackColor = true;
      // 
      // symbolRevitRadioButton
      // 
      resources.ApplyResources(this.symbolRevitRadioButton, "symbolRevitRadioButton");
      this.symbolRevitRadioButton.Name = "symbolRevitRadioButton";
      this.symbolRevitRadioButton.TabStop = true;
      this.symbolRevitRadioButton.UseVisualStyleBackColor = true;
      // 
      // reviseCEQPartsCheckBox
      // 
      resources.ApplyResources(this.reviseCEQPartsCheckBox, "reviseCEQPartsCheckBox");
      this.reviseCEQPartsCheckBox.Name = "reviseCEQPartsCheckBox";
      this.reviseCEQPartsCheckBox.UseVisualStyleBackColor = true;
      // 
      // facilityMappingButton
      // 
      resources.ApplyResources(this.facilityMappingButton, "facilityMappingButton");
      this.facilityMappingButton.ButtonImageKey = "Cmd.Parts.SpotPartsCreate.Fan";
      this.facilityMappingButton.FlatStyle = false;
      this.facilityMappingButton.LargeImage = true;
      this.facilityMappingButton.Name = "facilityMappingButton";
      this.facilityMappingButton.ShowImage = true;
      this.facilityMappingButton.ButtonClick += new System.EventHandler(this.FacilityMappingButton_Click);
      // 
      // loadCEQShapeNotRadioButton
      // 
      resources.ApplyResources(this.loadCEQShapeNotRadioButton, "loadCEQShapeNotRadioButton");
      this.loadCEQShapeNotRadioButton.Checked = true;
      this.loadCEQShapeNotRadioButton.Name = "loadCEQShapeNotRadioButton";
      this.loadCEQShapeNotRadioButton.TabStop = true;
      this.loadCEQShapeNotRadioButton.UseVisualStyleBackColor = true;
      this.loadCEQShapeNotRadioButton.CheckedChanged += new System.EventHandler(this.LoadCEQShapeRadioButton_CheckedChanged);
      // 
      // loadCEQShapeRadioButton
      // 
      resources.ApplyResources(this.loadCEQShapeRadioButton, "loadCEQShapeRadioButton");
      this.loadCEQShapeRadioButton.Name = "loadCEQShapeRadioButton";
      this.loadCEQShapeRadioButton.UseVisualStyleBackColor = true;
      this.loadCEQShapeRadioButton.CheckedChanged += new System.EventHandler(this.LoadCEQShapeRadioButton_CheckedChanged);
      // 
      // groupBox14
      // 
      resources.ApplyResources(this.groupBox14, "groupBox14");
      this.groupBox14.Controls.Add(this.groupNameValueBox);
      this.groupBox14.Controls.Add(this.checkBoxLayoutGroupName);
      this.groupBox14.Controls.Add(this.checkBoxRoomNote);
      this.groupBox14.Controls.Add(this.helpIcon5);
      this.groupBox14.Controls.Add(this.checkBoxFloorNewLayout);
      this.groupBox14.Controls.Add(this.checkBoxFloorLayout);
      this.groupBox14.Name = "groupBox14";
      this.groupBox14.TabStop = false;
      // 
      // groupNameValueBox
      // 
      resources.ApplyResources(this.groupNameValueBox, "groupNameValueBox");
      this.groupNameValueBox.Name = "groupNameValueBox";
      this.groupNameValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Combo;
      this.groupNameValueBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
      // 
      // checkBoxLayoutGroupName
      // 
      resources.ApplyResources(this.checkBoxLayoutGroupName, "checkBoxLayoutGroupName");
      this.checkBoxLayoutGroupName.Name = "checkBoxLayoutGroupName";
      this.checkBoxLayoutGroupName.UseVisualStyleBackColor = true;
      this.checkBoxLayoutGroupName.CheckedChanged += new System.EventHandler(this.CheckBoxLayoutGroupName_CheckedChanged);
      this.checkBoxLayoutGroupName.EnabledChanged += new System.EventHandler(this.CheckBoxLayoutGroupName_EnabledChanged);
      // 
      // checkBoxRoomNote
      // 
      resources.ApplyResources(this.checkBoxRoomNote, "checkBoxRoomNote");
      this.checkBoxRoomNote.Name = "checkBoxRoomNote";
      this.checkBoxRoomNote.UseVisualStyleBackColor = true;
      // 
      // helpIcon5
      // 
      resources.ApplyResources(this.helpIcon5, "helpIcon5");
      this.helpIcon5.Name = "helpIcon5";
      this.helpIcon5.PageName = "ImportCreateNewLayout";
      // 
      // checkBoxFloorNewLayout
      // 
      resources.ApplyResources(this.checkBoxFloorNewLayout, "checkBoxFloorNewLayout");
      this.checkBoxFloorNewLayout.Name = "checkBoxFloorNewLayout";
      this.checkBoxFloorNewLayout.UseVisualStyleBackColor = true;
      this.checkBoxFloorNewLayout.CheckedChanged += new System.EventHandler(this.CheckBoxFloorNewLayout_CheckedChanged);
      // 
      // checkBoxFloorLayout
      // 
      resources.ApplyResources(this.checkBoxFloorLayout, "checkBoxFloorLayout");
      this.checkBoxFloorLayout.Checked = true;
      this.checkBoxFloorLayout.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxFloorLayout.Name = "checkBoxFloorLayout";
      this.checkBoxFloorLayout.UseVisualStyleBackColor = true;
      this.checkBoxFloorLayout.CheckedChanged += new System.EventHandler(this.CheckBoxFloorLayout_CheckedChanged);
      // 
      // groupBox4
      // 
      resources.ApplyResources(this.groupBox4, "groupBox4");
      this.groupBox4.Controls.Add(this.zOriginValueBox);
      this.groupBox4.Controls.Add(this.yOriginValueBox);
      this.groupBox4.Controls.Add(this.xOriginValueBox);
      this.groupBox4.Controls.Add(this.loadProjectLocationCheckBox);
      this.groupBox4.Controls.Add(this.loadDirectionCheckBox);
      this.groupBox4.Controls.Add(this.buttonOrigin);
      this.groupBox4.Name = "groupBox4";
      this.groupBox4.TabStop = false;
      // 
      // zOriginValueBox
      // 
      resources.ApplyResources(this.zOriginValueBox, "zOriginValueBox");
      this.zOriginValueBox.Name = "zOriginValueBox";
      this.zOriginValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      // 
      // yOriginValueBox
      // 
      resources.ApplyResources(this.yOriginValueBox, "yOriginValueBox");
      this.yOriginValueBox.Name = "yOriginValueBox";
      this.yOriginValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      // 
      // xOriginValueBox
      // 
      resources.ApplyResources(this.xOriginValueBox, "xOriginValueBox");
      this.xOriginValueBox.Name = "xOriginValueBox";
      this.xOriginValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      // 
      // loadProjectLocationCheckBox
      // 
      resources.ApplyResources(this.loadProjectLocationCheckBox, "loadProjectLocationCheckBox");
      this.loadProjectLocationCheckBox.Name = "loadProjectLocationCheckBox";
      this.loadProjectLocationCheckBox.UseVisualStyleBackColor = true;
      // 
      // loadDirectionCheckBox
      // 
      resources.ApplyResources(this.loadDirectionCheckBox, "loadDirectionCheckBox");
      this.loadDirectionCheckBox.Name = "loadDirectionCheckBox";
      this.loadDirectionCheckBox.UseVisualStyleBackColor = true;
      // 
      // buttonOrigin
      // 
      resources.ApplyResources(this.buttonOrigin, "buttonOrigin");
      this.buttonOrigin.DialogResult = System.Windows.Forms.DialogResult.Retry;
      this.buttonOrigin.Name = "buttonOrigin";
      this.buttonOrigin.UseVisualStyleBackColor = true;
      // 
      // entityTabPage
      // 
      resources.ApplyResources(this.entityTabPage, "entityTabPage");
      this.entityTabPage.Controls.Add(this.checkallButton);
      this.entityTabPage.Controls.Add(this.uncheckallButton);
      this.entityTabPage.Controls.Add(this.minusButton);
      this.entityTabPage.Controls.Add(this.plusButton);
      this.entityTabPage.Controls.Add(this.entitiyTreeView);
      this.entityTabPage.Name = "entityTabPage";
      this.entityTabPage.UseVisualStyleBackColor = true;
      // 
      // checkallButton
      // 
      resources.ApplyResources(this.checkallButton, "checkallButton");
      this.checkallButton.FlatStyle = false;
      this.checkallButton.Name = "checkallButton";
      this.checkallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.checkallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      // 
      // uncheckallButton
      // 
      resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
      this.uncheckallButton.FlatStyle = false;
      this.uncheckallButton.Name = "uncheckallButton";
      this.uncheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.uncheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      // 
      // minusButton
      // 
      resources.ApplyResources(this.minusButton, "minusButton");
      this.minusButton.ButtonImageKey = "FolderMinus";
      this.minusButton.FlatStyle = false;
      this.minusButton.Name = "minusButton";
      this.minusButton.ShowImage = true;
      this.minusButton.ShowText = false;
      this.minusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.minusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      // 
      // plusButton
      // 
      resources.ApplyResources(this.plusButton, "plusButton");
      this.plusButton.ButtonImageKey = "FolderPlus";
      this.plusButton.FlatStyle = false;
      this.plusButton.Name = "plusButton";
      this.plusButton.ShowImage = true;
      this.plusButton.ShowText = false;
      this.plusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.plusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      // 
      // entitiyTreeView
      // 
      resources.ApplyResources(this.entitiyTreeView, "entitiyTreeView");
      this.entitiyTreeView.CheckAllButton = this.checkallButton;
      this.entitiyTreeView.CollapseAllButton = this.minusButton;
      this.entitiyTreeView.ExpandAllButton = this.plusButton;
      this.entitiyTreeView.Name = "entitiyTreeView";
      this.entitiyTreeView.UncheckAllButton = this.uncheckallButton;
      // 
      // architectureTabPage
      // 
      resources.ApplyResources(this.architectureTabPage, "architectureTabPage");
      this.architectureTabPage.Controls.Add(this.groupBox1);
      this.architectureTabPage.Controls.Add(this.groupBox8);
      this.architectureTabPage.Controls.Add(this.groupBox2);
      this.architectureTabPage.Name = "architectureTabPage";
      this.architectureTabPage.UseVisualStyleBackColor = true;
      // 
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.label4);
      this.groupBox1.Controls.Add(this.realisticCheckBox);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // realisticCheckBox
      // 
      resources.ApplyResources(this.realisticCheckBox, "realisticCheckBox");
      this.realisticCheckBox.Name = "realisticCheckBox";
      this.realisticCheckBox.UseVisualStyleBackColor = true;
      // 
      // groupBox8
      // 
      resources.ApplyResources(this.groupBox8, "groupBox8");
      this.groupBox8.Controls.Add(this.floorMaterialInfoButton);
      this.groupBox8.Controls.Add(this.label3);
      this.groupBox8.Controls.Add(this.wallInfoSettingButton);
      this.groupBox8.Controls.Add(this.label2);
      this.groupBox8.Controls.Add(this.fireCompartmentSettingButton);
      this.groupBox8.Controls.Add(this.label1);
      this.groupBox8.Controls.Add(this.fireProofStructureSettingButton);
      this.groupBox8.Controls.Add(this.label9);
      this.groupBox8.Name = "groupBox8";
      this.groupBox8.TabStop = false;
      // 
      // floorMaterialInfoButton
      // 
      resources.ApplyResources(this.floorMaterialInfoButton, "floorMaterialInfoButton");
      this.floorMaterialInfoButton.Name = "floorMaterialInfoButton";
      this.floorMaterialInfoButton.UseVisualStyleBackColor = true;
      this.floorMaterialInfoButton.Click += new System.EventHandler(this.FloorMaterialInfoButton_Click);
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // wallInfoSettingButton
      // 
      resources.ApplyResources(this.wallInfoSettingButton, "wallInfoSettingButton");
      this.wallInfoSettingButton.Name = "wallInfoSettingButton";
      this.wallInfoSettingButton.UseVisualStyleBackColor = true;
      this.wallInfoSettingButton.Click += new System.EventHandler(this.WallInfoSettingButton_Click);
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // fireCompartmentSettingButton
      // 
      resources.ApplyResources(this.fireCompartmentSettingButton, "fireCompartmentSettingButton");
      this.fireCompartmentSettingButton.Name = "fireCompartmentSettingButton";
      this.fireCompartmentSettingButton.UseVisualStyleBackColor = true;
      this.fireCompartmentSettingButton.Click += new System.EventHandler(this.FireCompartmentSettingButton_Click);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // fireProofStructureSettingButton
      // 
      resources.ApplyResources(this.fireProofStructureSettingButton, "fireProofStructureSettingButton");
      this.fireProofStructureSettingButton.Name = "fireProofStructureSettingButton";
      this.fireProofStructureSettingButton.UseVisualStyleBackColor = true;
      this.fireProofStructureSettingButton.Click += new System.EventHandler(this.FireProofStructureSettingButton_Click);
      // 
      // label9
      // 
      resources.ApplyResources(this.label9, "label9");
      this.label9.Name = "label9";
      // 
      // groupBox2
      // 
      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.groupBox2.Controls.Add(this.checkBoxBaseLine);
      this.groupBox2.Controls.Add(this.checkBoxBaseLineShow);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.TabStop = false;
      // 
      // checkBoxBaseLine
      // 
      resources.ApplyResources(this.checkBoxBaseLine, "checkBoxBaseLine");
      this.checkBoxBaseLine.Name = "checkBoxBaseLine";
      this.checkBoxBaseLine.UseVisualStyleBackColor = true;
      this.checkBoxBaseLine.CheckedChanged += new System.EventHandler(this.CheckBoxBaseLine_CheckedChanged);
      // 
      // checkBoxBaseLineShow
      // 
      resources.ApplyResources(this.checkBoxBaseLineShow, "checkBoxBaseLineShow");
      this.checkBoxBaseLineShow.Name = "checkBoxBaseLineShow";
      this.checkBoxBaseLineShow.UseVisualStyleBackColor = true;
      // 
      // labelFileVersion
      // 
      resources.ApplyResources(this.labelFileVersion, "labelFileVersion");
      this.labelFileVersion.Name = "labelFileVersion";
      this.labelFileVersion.UseMnemonic = false;
      // 
      // labelFileName
      // 
      resources.ApplyResources(this.labelFileName, "labelFileName");
      this.labelFileName.Name = "labelFileName";
      this.labelFileName.UseMnemonic = false;
      // 
      // pictureBoxImport
      // 
      resources.ApplyResources(this.pictureBoxImport, "pictureBoxImport");
      this.pictureBoxImport.Name = "pictureBoxImport";
      this.pictureBoxImport.TabStop = false;
      // 
      // labelSize
      // 
      resources.ApplyResources(this.labelSize, "labelSize");
      this.labelSize.Name = "labelSize";
      this.labelSize.UseMnemonic = false;
      // 
      // debugButton
      // 
      resources.ApplyResources(this.debugButton, "debugButton");
      this.debugButton.ButtonImageKey = "Main.LocalSettings";
      this.debugButton.FlatStyle = false;
      this.debugButton.HelpTopic = null;
      this.debugButton.Name = "debugButton";
      this.debugButton.ShowImage = true;
      this.debugButton.DropDownButtonClick += new System.EventHandler(this.DebugButton_DropDownButtonClick);
      this.debugButton.ButtonClick += new System.EventHandler(this.DebugButton_ButtonClick);
      // 
      // RevitImportSettingsDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.cancelButton;
      this.Controls.Add(this.debugButton);
      this.Controls.Add(this.labelFileVersion);
      this.Controls.Add(this.labelFileName);
      this.Controls.Add(this.pictureBoxImport);
      this.Controls.Add(this.labelSize);
      this.Controls.Add(this.importTabControl);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.cancelButton);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "RevitImportSettingsDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RevitImportSettingsDialog_FormClosed);
      this.Load += new System.EventHandler(this.RevitImportSettingsDialog_Load);
      this.importTabControl.ResumeLayout(false);
      this.baseTabPage.ResumeLayout(false);
      this.mepImportGroupBox.ResumeLayout(false);
      this.symbolGroupBox.ResumeLayout(false);
      this.groupBox14.ResumeLayout(false);
      this.groupBox4.ResumeLayout(false);
      this.entityTabPage.ResumeLayout(false);
      this.architectureTabPage.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.groupBox8.ResumeLayout(false);
      this.groupBox2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImport)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.TabControl importTabControl;
    private System.Windows.Forms.TabPage entityTabPage;
    private System.Windows.Forms.Label labelFileVersion;
    private System.Windows.Forms.Label labelFileName;
    private System.Windows.Forms.PictureBox pictureBoxImport;
    private System.Windows.Forms.Label labelSize;
    private System.Windows.Forms.TabPage baseTabPage;
    private ValleLia.Forms.Controls.ThreeStateCheckTreeView entitiyTreeView;
    private System.Windows.Forms.GroupBox groupBox4;
    private System.Windows.Forms.Button buttonOrigin;
    private System.Windows.Forms.GroupBox groupBox14;
    private HelpIcon helpIcon5;
    private System.Windows.Forms.CheckBox checkBoxFloorNewLayout;
    private System.Windows.Forms.CheckBox checkBoxFloorLayout;
    private System.Windows.Forms.CheckBox checkBoxRoomNote;
    private GroupBox mepImportGroupBox;
    private RadioButton loadCEQShapeNotRadioButton;
    private RadioButton loadCEQShapeRadioButton;
    private FlatButton facilityMappingButton;
    private CheckBox loadProjectLocationCheckBox;
    private CheckBox loadDirectionCheckBox;
    private SplitFlatButton debugButton;
    private CheckBox reviseCEQPartsCheckBox;
    private CheckBox checkBoxLayoutGroupName;
    private FlatButton checkallButton;
    private FlatButton uncheckallButton;
    private FlatButton minusButton;
    private FlatButton plusButton;
    private GroupBox symbolGroupBox;
    private RadioButton symbolModelRadioButton;
    private RadioButton symbolRevitRadioButton;
    private RadioButton symbolPaperRadioButton;
    private HelpIcon helpIcon1;
    private ValueBox groupNameValueBox;
    private ValueBox zOriginValueBox;
    private ValueBox yOriginValueBox;
    private ValueBox xOriginValueBox;
    private TabPage architectureTabPage;
    private GroupBox groupBox8;
    private Button fireProofStructureSettingButton;
    private Label label9;
    private GroupBox groupBox2;
    private CheckBox checkBoxBaseLine;
    private CheckBox checkBoxBaseLineShow;
    private Button fireCompartmentSettingButton;
    private Label label1;
    private Button wallInfoSettingButton;
    private Label label2;
    private Button floorMaterialInfoButton;
    private Label label3;
    private GroupBox groupBox1;
    private Label label4;
    private CheckBox realisticCheckBox;
  }
}
