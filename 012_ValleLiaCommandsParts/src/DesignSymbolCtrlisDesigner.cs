/*
 * Builds a reorderable tile list beside tabbed detail pages, wiring each control's events.
 */
using ValleLia.Forms.Controls;
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Parts
{
  public partial class DesignSymbolCtrl : SpotPartsControl, ValleLia.Forms.IMoveFocusByEnterKey
  {
    /// <summary>
    /// Layout stays suspended until every control has its resources and handlers.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignSymbolCtrl));
      this.mainSplitContainer = new ValleLia.Forms.Controls.SplitContainer();
      this.panelFooter = new System.Windows.Forms.Panel();
      this.panelFooterUpDown = new System.Windows.Forms.Panel();
      this.buttonDesignSymbolUp = new ValleLia.Forms.Controls.FlatButton();
      this.buttonDesignSymbolDown = new ValleLia.Forms.Controls.FlatButton();
      this.splitFlatButtonDesignSymbolAdd = new ValleLia.Forms.Controls.SplitFlatButton();
      this.listView = new ValleLia.Forms.Controls.ListView();
      this.buttonItemDataReset = new ValleLia.Forms.Controls.FlatButton();
      this.valueBoxName = new ValleLia.Forms.Controls.ValueBox();
      this.tabControlDetail = new System.Windows.Forms.TabControl();
      this.tabPagePreview = new System.Windows.Forms.TabPage();
      this.splitContainerPreview = new ValleLia.Forms.Controls.SplitContainer();
      this.panelSymbolInfos = new System.Windows.Forms.Panel();
      this.richTextBoxPartsCodeAssignedComponent = new System.Windows.Forms.RichTextBox();
      this.tableLayoutPanelPreviewImage = new System.Windows.Forms.TableLayoutPanel();
      this.checkBoxHidden = new System.Windows.Forms.CheckBox();
      this.borderPanel1 = new System.Windows.Forms.Panel();
      this.panelPreviewImage = new System.Windows.Forms.Panel();
      this.buttonSymbolRatio = new ValleLia.Forms.Controls.FlatButton();
      this.valueBoxView = new ValleLia.Forms.Controls.ValueBox();
      this.pictureBoxImg2 = new System.Windows.Forms.PictureBox();
      this.tabPageAggregate = new System.Windows.Forms.TabPage();
      this.valueBoxAggregateGroup3 = new ValleLia.Forms.Controls.ValueBox();
      this.checkBoxTypeNumber = new System.Windows.Forms.CheckBox();
      this.valueBoxAggregateGroup2 = new ValleLia.Forms.Controls.ValueBox();
      this.valueBoxTypeNumber = new ValleLia.Forms.Controls.ValueBox();
      this.valueBoxAggregateGroup1 = new ValleLia.Forms.Controls.ValueBox();
      this.valueBoxAggregateGroupKey = new ValleLia.Forms.Controls.ValueBox();
      this.radioButtonNonAggregate = new System.Windows.Forms.RadioButton();
      this.radioButtonAggregate = new System.Windows.Forms.RadioButton();
      this.tabPageHeight = new System.Windows.Forms.TabPage();
      this.valueBoxHeight = new ValleLia.Forms.Controls.ValueBox();
      this.tabPageRepresentation = new System.Windows.Forms.TabPage();
      this.panelDiffuserMarkInfo = new System.Windows.Forms.Panel();
      this.valueBoxDiffuserMarkAirDirection = new ValleLia.Forms.Controls.ValueBox();
      this.buttonDiffuserDetailed = new ValleLia.Forms.Controls.FlatButton();
      this.panel1 = new System.Windows.Forms.Panel();
      this.radioButtonDiffuserMarkIsSuction = new System.Windows.Forms.RadioButton();
      this.radioButtonDiffuserMarkIsBalloon = new System.Windows.Forms.RadioButton();
      this.buttonMarkDetailed = new ValleLia.Forms.Controls.FlatButton();
      this.checkBoxIsDiffuserMark = new System.Windows.Forms.CheckBox();
      this.checkBoxIsDiffuserWithBox = new System.Windows.Forms.CheckBox();
      this.checkBoxAddMark = new System.Windows.Forms.CheckBox();
      this.helpIconIsDiffuserMark = new ValleLia.Forms.Controls.HelpIcon();
      this.helpIcon3 = new ValleLia.Forms.Controls.HelpIcon();
      this.tabPageElectricProperty = new System.Windows.Forms.TabPage();
      this.valueBoxElOpeRatedCurrent = new ValleLia.Forms.Controls.ValueBox();
      this.valueBoxElStartMethod = new ValleLia.Forms.Controls.ValueBox();
      this.valueBoxElConstructionSection = new ValleLia.Forms.Controls.ValueBox();
      this.valueBoxElOpeMaxCurrent = new ValleLia.Forms.Controls.ValueBox();
      this.valueBoxElVoltage = new ValleLia.Forms.Controls.ValueBox();
      this.valueBoxElPhase = new ValleLia.Forms.Controls.ValueBox();
      this.valueBoxElLoadCapacityVA = new ValleLia.Forms.Controls.ValueBox();
      this.valueBoxElLoadCapacityKW = new ValleLia.Forms.Controls.ValueBox();
      this.valueBoxElExtraLength = new ValleLia.Forms.Controls.ValueBox();
      this.flatComboBoxUseElLoadCapacityKVA = new ValleLia.Forms.Controls.FlatComboBox();
      this.flatComboBoxUseElLoadCapacityW = new ValleLia.Forms.Controls.FlatComboBox();
      this.checkBoxIsAutoOffsetForElectricWire = new System.Windows.Forms.CheckBox();
      this.checkBoxMoveWithWire = new System.Windows.Forms.CheckBox();
      this.tabPageLightData = new System.Windows.Forms.TabPage();
      this.contextMenuStripDesignSymbol = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.toolStripMenuItemAdd = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemEdit = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemMove = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.contextMenuStripAdd = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.toolStripMenuItemCopy2 = new System.Windows.Forms.ToolStripMenuItem();
      ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).BeginInit();
      this.mainSplitContainer.Panel1.SuspendLayout();
      this.mainSplitContainer.Panel2.SuspendLayout();
      this.mainSplitContainer.SuspendLayout();
      this.panelFooter.SuspendLayout();
      this.panelFooterUpDown.SuspendLayout();
      this.tabControlDetail.SuspendLayout();
      this.tabPagePreview.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerPreview)).BeginInit();
      this.splitContainerPreview.Panel1.SuspendLayout();
      this.splitContainerPreview.Panel2.SuspendLayout();
      this.splitContainerPreview.SuspendLayout();
      this.panelSymbolInfos.SuspendLayout();
      this.tableLayoutPanelPreviewImage.SuspendLayout();
      this.borderPanel1.SuspendLayout();
      this.panelPreviewImage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImg2)).BeginInit();
      this.tabPageAggregate.SuspendLayout();
      this.tabPageHeight.SuspendLayout();
      this.tabPageRepresentation.SuspendLayout();
      this.panelDiffuserMarkInfo.SuspendLayout();
      this.panel1.SuspendLayout();
      this.tabPageElectricProperty.SuspendLayout();
      this.contextMenuStripDesignSymbol.SuspendLayout();
      this.contextMenuStripAdd.SuspendLayout();
      this.SuspendLayout();
      // 
      // mainSplitContainer
      // 
      resources.ApplyResources(this.mainSplitContainer, "mainSplitContainer");
      this.mainSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
      this.mainSplitContainer.Name = "mainSplitContainer";
      // 
      // mainSplitContainer.Panel1
      // 
      resources.ApplyResources(this.mainSplitContainer.Panel1, "mainSplitContainer.Panel1");
      this.mainSplitContainer.Panel1.Controls.Add(this.panelFooter);
      this.mainSplitContainer.Panel1.Controls.Add(this.listView);
      // 
      // mainSplitContainer.Panel2
      // 
      resources.ApplyResources(this.mainSplitContainer.Panel2, "mainSplitContainer.Panel2");
      this.mainSplitContainer.Panel2.Controls.Add(this.buttonItemDataReset);
      this.mainSplitContainer.Panel2.Controls.Add(this.valueBoxName);
      this.mainSplitContainer.Panel2.Controls.Add(this.tabControlDetail);
      // 
      // panelFooter
      // 
      resources.ApplyResources(this.panelFooter, "panelFooter");
      this.panelFooter.Controls.Add(this.panelFooterUpDown);
      this.panelFooter.Controls.Add(this.splitFlatButtonDesignSymbolAdd);
      this.panelFooter.Name = "panelFooter";
      // 
      // panelFooterUpDown
      // 
      resources.ApplyResources(this.panelFooterUpDown, "panelFooterUpDown");
      this.panelFooterUpDown.Controls.Add(this.buttonDesignSymbolUp);
      this.panelFooterUpDown.Controls.Add(this.buttonDesignSymbolDown);
      this.panelFooterUpDown.Name = "panelFooterUpDown";
      // 
      // buttonDesignSymbolUp
      // 
      resources.ApplyResources(this.buttonDesignSymbolUp, "buttonDesignSymbolUp");
      this.buttonDesignSymbolUp.ButtonImageKey = "ArrowUp";
      this.buttonDesignSymbolUp.FlatStyle = false;
      this.buttonDesignSymbolUp.Name = "buttonDesignSymbolUp";
      this.buttonDesignSymbolUp.ShowImage = true;
      this.buttonDesignSymbolUp.ShowText = false;
      this.buttonDesignSymbolUp.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      // 
      // buttonDesignSymbolDown
      // 
      resources.ApplyResources(this.buttonDesignSymbolDown, "buttonDesignSymbolDown");
      this.buttonDesignSymbolDown.ButtonImageKey = "ArrowDown";
      this.buttonDesignSymbolDown.FlatStyle = false;
      this.buttonDesignSymbolDown.Name = "buttonDesignSymbolDown";
      this.buttonDesignSymbolDown.ShowImage = true;
      this.buttonDesignSymbolDown.ShowText = false;
      this.buttonDesignSymbolDown.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      // 
      // splitFlatButtonDesignSymbolAdd
      // 
      resources.ApplyResources(this.splitFlatButtonDesignSymbolAdd, "splitFlatButtonDesignSymbolAdd");
      this.splitFlatButtonDesignSymbolAdd.FlatStyle = false;
      this.splitFlatButtonDesignSymbolAdd.HelpTopic = null;
      this.splitFlatButtonDesignSymbolAdd.Name = "splitFlatButtonDesignSymbolAdd";
      this.splitFlatButtonDesignSymbolAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Right;
      this.splitFlatButtonDesignSymbolAdd.DropDownButtonClick += new System.EventHandler(this.SplitFlatButtonDesignSymbolAdd_DropDownButtonClick);
      this.splitFlatButtonDesignSymbolAdd.ButtonClick += new System.EventHandler(this.SplitFlatButtonDesignSymbolAdd_ButtonClick);
      // 
      // listView
      // 
      resources.ApplyResources(this.listView, "listView");
      this.listView.AllowDrop = true;
      this.listView.AllowUserToAddRows = false;
      this.listView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.listView.EnabledRowsMoveInsertByDragDrop = true;
      this.listView.HideSelection = false;
      this.listView.IntervalScrollByDragDrop = 100;
      this.listView.MultiSelect = false;
      this.listView.Name = "listView";
      this.listView.OwnerDraw = true;
      this.listView.RowsDownButton = this.buttonDesignSymbolDown;
      this.listView.RowsUpButton = this.buttonDesignSymbolUp;
      this.listView.TileSize = new System.Drawing.Size(260, 44);
      this.listView.UseCompatibleStateImageBehavior = false;
      this.listView.View = System.Windows.Forms.View.Tile;
      this.listView.RowsMoveInserted += new ValleLia.Forms.Controls.ListViewRowsMoveInsertEventHandler(this.ListView_RowsMoveInserted);
      this.listView.SelectedIndexChanged += new System.EventHandler(this.ListView_SelectedIndexChanged);
      this.listView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ListView_MouseDoubleClick);
      // 
      // buttonItemDataReset
      // 
      resources.ApplyResources(this.buttonItemDataReset, "buttonItemDataReset");
      this.buttonItemDataReset.FlatStyle = false;
      this.buttonItemDataReset.Name = "buttonItemDataReset";
      this.buttonItemDataReset.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.buttonItemDataReset.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.buttonItemDataReset.ButtonClick += new System.EventHandler(this.ButtonItemDataReset_ButtonClick);
      // 
      // valueBoxName
      // 
      resources.ApplyResources(this.valueBoxName, "valueBoxName");
      this.valueBoxName.Name = "valueBoxName";
      this.valueBoxName.OwnerDropDown = true;
      this.valueBoxName.ValueChanged += new System.EventHandler(this.ValueBoxName_ValueChanged);
      // 
      // tabControlDetail
      // 
      resources.ApplyResources(this.tabControlDetail, "tabControlDetail");
      this.tabControlDetail.Controls.Add(this.tabPagePreview);
      this.tabControlDetail.Controls.Add(this.tabPageAggregate);
      this.tabControlDetail.Controls.Add(this.tabPageHeight);
      this.tabControlDetail.Controls.Add(this.tabPageRepresentation);
      this.tabControlDetail.Controls.Add(this.tabPageElectricProperty);
      this.tabControlDetail.Controls.Add(this.tabPageLightData);
      this.tabControlDetail.Name = "tabControlDetail";
      this.tabControlDetail.SelectedIndex = 0;
      // 
      // tabPagePreview
      // 
      resources.ApplyResources(this.tabPagePreview, "tabPagePreview");
      this.tabPagePreview.Controls.Add(this.splitContainerPreview);
      this.tabPagePreview.Name = "tabPagePreview";
      this.tabPagePreview.UseVisualStyleBackColor = true;
      // 
      // splitContainerPreview
      // 
      resources.ApplyResources(this.splitContainerPreview, "splitContainerPreview");
      this.splitContainerPreview.Name = "splitContainerPreview";
      // 
      // splitContainerPreview.Panel1
      // 
      resources.ApplyResources(this.splitContainerPreview.Panel1, "splitContainerPreview.Panel1");
      this.splitContainerPreview.Panel1.Controls.Add(this.panelSymbolInfos);
      // 
      // splitContainerPreview.Panel2
      // 
      resources.ApplyResources(this.splitContainerPreview.Panel2, "splitContainerPreview.Panel2");
      this.splitContainerPreview.Panel2.Controls.Add(this.tableLayoutPanelPreviewImage);
      // 
      // panelSymbolInfos
      // 
      resources.ApplyResources(this.panelSymbolInfos, "panelSymbolInfos");
      this.panelSymbolInfos.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.panelSymbolInfos.Controls.Add(this.richTextBoxPartsCodeAssignedComponent);
      this.panelSymbolInfos.Name = "panelSymbolInfos";
      // 
      // richTextBoxPartsCodeAssignedComponent
      // 
      resources.ApplyResources(this.richTextBoxPartsCodeAssignedComponent, "richTextBoxPartsCodeAssignedComponent");
      this.richTextBoxPartsCodeAssignedComponent.BackColor = System.Drawing.SystemColors.Window;
      this.richTextBoxPartsCodeAssignedComponent.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.richTextBoxPartsCodeAssignedComponent.Name = "richTextBoxPartsCodeAssignedComponent";
      this.richTextBoxPartsCodeAssignedComponent.ReadOnly = true;
      this.richTextBoxPartsCodeAssignedComponent.ShortcutsEnabled = false;
      this.richTextBoxPartsCodeAssignedComponent.TabStop = false;
      // 
      // tableLayoutPanelPreviewImage
      // 
      resources.ApplyResources(this.tableLayoutPanelPreviewImage, "tableLayoutPanelPreviewImage");
      this.tableLayoutPanelPreviewImage.Controls.Add(this.checkBoxHidden, 0, 0);
      this.tableLayoutPanelPreviewImage.Controls.Add(this.borderPanel1, 0, 1);
      this.tableLayoutPanelPreviewImage.Name = "tableLayoutPanelPreviewImage";
      // 
      // checkBoxHidden
      // 
      resources.ApplyResources(this.checkBoxHidden, "checkBoxHidden");
      this.checkBoxHidden.Checked = true;
      this.checkBoxHidden.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxHidden.Name = "checkBoxHidden";
      this.checkBoxHidden.UseVisualStyleBackColor = true;
      this.checkBoxHidden.CheckedChanged += new System.EventHandler(this.CheckBoxHidden_CheckedChanged);
      // 
      // borderPanel1
      // 
      resources.ApplyResources(this.borderPanel1, "borderPanel1");
      this.borderPanel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.borderPanel1.Controls.Add(this.panelPreviewImage);
      this.borderPanel1.Name = "borderPanel1";
      // 
      // panelPreviewImage
      // 
      resources.ApplyResources(this.panelPreviewImage, "panelPreviewImage");
      this.panelPreviewImage.Controls.Add(this.buttonSymbolRatio);
      this.panelPreviewImage.Controls.Add(this.valueBoxView);
      this.panelPreviewImage.Controls.Add(this.pictureBoxImg2);
      this.panelPreviewImage.Name = "panelPreviewImage";
      // 
      // buttonSymbolRatio
      // 
      resources.ApplyResources(this.buttonSymbolRatio, "buttonSymbolRatio");
      this.buttonSymbolRatio.DropDownButton = true;
      this.buttonSymbolRatio.FlatStyle = false;
      this.buttonSymbolRatio.Name = "buttonSymbolRatio";
      this.buttonSymbolRatio.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.buttonSymbolRatio.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.buttonSymbolRatio.ButtonClick += new System.EventHandler(this.ButtonSymbolRatio_ButtonClick);
      // 
      // valueBoxView
      // 
      resources.ApplyResources(this.valueBoxView, "valueBoxView");
      this.valueBoxView.Name = "valueBoxView";
      this.valueBoxView.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.valueBoxView.SelectedIndexChanged += new System.EventHandler(this.ValueBoxView_SelectedIndexChanged);
      // 
      // pictureBoxImg2
      // 
      resources.ApplyResources(this.pictureBoxImg2, "pictureBoxImg2");
      this.pictureBoxImg2.BackColor = System.Drawing.Color.White;
      this.pictureBoxImg2.Name = "pictureBoxImg2";
      this.pictureBoxImg2.TabStop = false;
      this.pictureBoxImg2.SizeChanged += new System.EventHandler(this.PictureBoxImg2_SizeChanged);
      // 
      // tabPageAggregate
      // 
      resources.ApplyResources(this.tabPageAggregate, "tabPageAggregate");
      this.tabPageAggregate.Controls.Add(this.valueBoxAggregateGroup3);
      this.tabPageAggregate.Controls.Add(this.checkBoxTypeNumber);
      this.tabPageAggregate.Controls.Add(this.valueBoxAggregateGroup2);
      this.tabPageAggregate.Controls.Add(this.valueBoxTypeNumber);
      this.tabPageAggregate.Controls.Add(this.valueBoxAggregateGroup1);
      this.tabPageAggregate.Controls.Add(this.valueBoxAggregateGroupKey);
      this.tabPageAggregate.Controls.Add(this.radioButtonNonAggregate);
      this.tabPageAggregate.Controls.Add(this.radioButtonAggregate);
      this.tabPageAggregate.Name = "tabPageAggregate";
      this.tabPageAggregate.UseVisualStyleBackColor = true;
      // 
      // valueBoxAggregateGroup3
      // 
      resources.ApplyResources(this.valueBoxAggregateGroup3, "valueBoxAggregateGroup3");
      this.valueBoxAggregateGroup3.Name = "valueBoxAggregateGroup3";
      this.valueBoxAggregateGroup3.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
      this.valueBoxAggregateGroup3.ValueChanged += new System.EventHandler(this.ValueBoxAggregateGroup3_ValueChanged);
      // 
      // checkBoxTypeNumber
      // 
      resources.ApplyResources(this.checkBoxTypeNumber, "checkBoxTypeNumber");
      this.checkBoxTypeNumber.Name = "checkBoxTypeNumber";
      this.checkBoxTypeNumber.UseVisualStyleBackColor = true;
      this.checkBoxTypeNumber.CheckedChanged += new System.EventHandler(this.CheckBoxTypeNumber_CheckedChanged);
      // 
      // valueBoxAggregateGroup2
      // 
      resources.ApplyResources(this.valueBoxAggregateGroup2, "valueBoxAggregateGroup2");
      this.valueBoxAggregateGroup2.Name = "valueBoxAggregateGroup2";
      this.valueBoxAggregateGroup2.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
      this.valueBoxAggregateGroup2.ValueChanged += new System.EventHandler(this.ValueBoxAggregateGroup2_ValueChanged);
      // 
      // valueBoxTypeNumber
      // 
      resources.ApplyResources(this.valueBoxTypeNumber, "valueBoxTypeNumber");
      this.valueBoxTypeNumber.Name = "valueBoxTypeNumber";
      this.valueBoxTypeNumber.OwnerDropDown = true;
      this.valueBoxTypeNumber.ValueChanged += new System.EventHandler(this.ValueBoxTypeNumber_ValueChanged);
      // 
      // valueBoxAggregateGroup1
      // 
      resources.ApplyResources(this.valueBoxAggregateGroup1, "valueBoxAggregateGroup1");
      this.valueBoxAggregateGroup1.Name = "valueBoxAggregateGroup1";
      this.valueBoxAggregateGroup1.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
      this.valueBoxAggregateGroup1.ValueChanged += new System.EventHandler(this.ValueBoxAggregateGroup1_ValueChanged);
      // 
      // valueBoxAggregateGroupKey
      // 
      resources.ApplyResources(this.valueBoxAggregateGroupKey, "valueBoxAggregateGroupKey");
      this.valueBoxAggregateGroupKey.Name = "valueBoxAggregateGroupKey";
      this.valueBoxAggregateGroupKey.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.valueBoxAggregateGroupKey.SelectedIndexChanged += new System.EventHandler(this.ValueBoxAggregateGroupKey_SelectedIndexChanged);
      // 
      // radioButtonNonAggregate
      // 
      resources.ApplyResources(this.radioButtonNonAggregate, "radioButtonNonAggregate");
      this.radioButtonNonAggregate.Name = "radioButtonNonAggregate";
      this.radioButtonNonAggregate.UseVisualStyleBackColor = true;
      this.radioButtonNonAggregate.CheckedChanged += new System.EventHandler(this.RadioButtonAggregate_CheckedChanged);
      // 
      // radioButtonAggregate
      // 
      resources.ApplyResources(this.radioButtonAggregate, "radioButtonAggregate");
      this.radioButtonAggregate.Checked = true;
      this.radioButtonAggregate.Name = "radioButtonAggregate";
      this.radioButtonAggregate.TabStop = true;
      this.radioButtonAggregate.UseVisualStyleBackColor = true;
      this.radioButtonAggregate.CheckedChanged += new System.EventHandler(this.RadioButtonAggregate_CheckedChanged);
      // 
      // tabPageHeight
      // 
      resources.ApplyResources(this.tabPageHeight, "tabPageHeight");
      this.tabPageHeight.Controls.Add(this.valueBoxHeight);
      this.tabPageHeight.Name = "tabPageHeight";
      this.tabPageHeight.UseVisualStyleBackColor = true;
      // 
      // valueBoxHeight
      // 
      resources.ApplyResources(this.valueBoxHeight, "valueBoxHeight");
      this.valueBoxHeight.Name = "valueBoxHeight";
      this.valueBoxHeight.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.valueBoxHeight.SelectedIndexChanged += new System.EventHandler(this.ValueBoxHeight_SelectedIndexChanged);
      // 
      // tabPageRepresentation
      // 
      resources.ApplyResources(this.tabPageRepresentation, "tabPageRepresentation");
      this.tabPageRepresentation.Controls.Add(this.panelDiffuserMarkInfo);
      this.tabPageRepresentation.Controls.Add(this.buttonMarkDetailed);
      this.tabPageRepresentation.Controls.Add(this.checkBoxIsDiffuserMark);
      this.tabPageRepresentation.Controls.Add(this.checkBoxIsDiffuserWithBox);
      this.tabPageRepresentation.Controls.Add(this.checkBoxAddMark);
      this.tabPageRepresentation.Controls.Add(this.helpIconIsDiffuserMark);
      this.tabPageRepresentation.Controls.Add(this.helpIcon3);
      this.tabPageRepresentation.Name = "tabPageRepresentation";
      this.tabPageRepresentation.UseVisualStyleBackColor = true;
      // 
      // panelDiffuserMarkInfo
      // 
      resources.ApplyResources(this.panelDiffuserMarkInfo, "panelDiffuserMarkInfo");
      this.panelDiffuserMarkInfo.Controls.Add(this.valueBoxDiffuserMarkAirDirection);
      this.panelDiffuserMarkInfo.Controls.Add(this.buttonDiffuserDetailed);
      this.panelDiffuserMarkInfo.Controls.Add(this.panel1);
      this.panelDiffuserMarkInfo.Name = "panelDiffuserMarkInfo";
      // 
      // valueBoxDiffuserMarkAirDirection
      // 
      resources.ApplyResources(this.valueBoxDiffuserMarkAirDirection, "valueBoxDiffuserMarkAirDirection");
      ((System.Collections.ArrayList)(this.valueBoxDiffuserMarkAirDirection.Items)).Add(resources.GetString("valueBoxDiffuserMarkAirDirection.Items"));
      ((System.Collections.ArrayList)(this.valueBoxDiffuserMarkAirDirection.Items)).Add(resources.GetString("valueBoxDiffuserMarkAirDirection.Items1"));
      ((System.Collections.ArrayList)(this.valueBoxDiffuserMarkAirDirection.Items)).Add(resources.GetString("valueBoxDiffuserMarkAirDirection.Items2"));
      ((System.Collections.ArrayList)(this.valueBoxDiffuserMarkAirDirection.Items)).Add(resources.GetString("valueBoxDiffuserMarkAirDirection.Items3"));
      ((System.Collections.ArrayList)(this.valueBoxDiffuserMarkAirDirection.Items)).Add(resources.GetString("valueBoxDiffuserMarkAirDirection.Items4"));
      ((System.Collections.ArrayList)(this.valueBoxDiffuserMarkAirDirection.Items)).Add(resources.GetString("valueBoxDiffuserMarkAirDirection.Items5"));
      ((System.Collections.ArrayList)(this.valueBoxDiffuserMarkAirDirection.Items)).Add(resources.GetString("valueBoxDiffuserMarkAirDirection.Items6"));
      ((System.Collections.ArrayList)(this.valueBoxDiffuserMarkAirDirection.Items)).Add(resources.GetString("valueBoxDiffuserMarkAirDirection.Items7"));
      ((System.Collections.ArrayList)(this.valueBoxDiffuserMarkAirDirection.Items)).Add(resources.GetString("valueBoxDiffuserMarkAirDirection.Items8"));
      this.valueBoxDiffuserMarkAirDirection.Name = "valueBoxDiffuserMarkAirDirection";
      this.valueBoxDiffuserMarkAirDirection.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.valueBoxDiffuserMarkAirDirection.SelectedIndexChanged += new System.EventHandler(this.ValueBoxDiffuserMarkAirDirection_SelectedIndexChanged);
      // 
      // buttonDiffuserDetailed
      // 
      resources.ApplyResources(this.buttonDiffuserDetailed, "buttonDiffuserDetailed");
      this.buttonDiffuserDetailed.FlatStyle = false;
      this.buttonDiffuserDetailed.Name = "buttonDiffuserDetailed";
      this.buttonDiffuserDetailed.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.buttonDiffuserDetailed.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.buttonDiffuserDetailed.ButtonClick += new System.EventHandler(this.ButtonDiffuserDetailed_ButtonClick);
      // 
      // panel1
      // 
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Controls.Add(this.radioButtonDiffuserMarkIsSuction);
      this.panel1.Controls.Add(this.radioButtonDiffuserMarkIsBalloon);
      this.panel1.Name = "panel1";
      // 
      // radioButtonDiffuserMarkIsSuction
      // 
      resources.ApplyResources(this.radioButtonDiffuserMarkIsSuction, "radioButtonDiffuserMarkIsSuction");
      this.radioButtonDiffuserMarkIsSuction.Name = "radioButtonDiffuserMarkIsSuction";
      this.radioButtonDiffuserMarkIsSuction.UseVisualStyleBackColor = true;
      this.radioButtonDiffuserMarkIsSuction.CheckedChanged += new System.EventHandler(this.RadioButtonDiffuserMarkIsBalloonOrSuction_CheckedChanged);
      // 
      // radioButtonDiffuserMarkIsBalloon
      // 
      resources.ApplyResources(this.radioButtonDiffuserMarkIsBalloon, "radioButtonDiffuserMarkIsBalloon");
      this.radioButtonDiffuserMarkIsBalloon.Checked = true;
      this.radioButtonDiffuserMarkIsBalloon.Name = "radioButtonDiffuserMarkIsBalloon";
      this.radioButtonDiffuserMarkIsBalloon.TabStop = true;
      this.radioButtonDiffuserMarkIsBalloon.UseVisualStyleBackColor = true;
      this.radioButtonDiffuserMarkIsBalloon.CheckedChanged += new System.EventHandler(this.RadioButtonDiffuserMarkIsBalloonOrSuction_CheckedChanged);
      // 
      // buttonMarkDetailed
      // 
      resources.ApplyResources(this.buttonMarkDetailed, "buttonMarkDetailed");
      this.buttonMarkDetailed.FlatStyle = false;
      this.buttonMarkDetailed.Name = "buttonMarkDetailed";
      this.buttonMarkDetailed.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.buttonMarkDetailed.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.buttonMarkDetailed.ButtonClick += new System.EventHandler(this.ButtonMarkDetailed_ButtonClick);
      // 
      // checkBoxIsDiffuserMark
      // 
      resources.ApplyResources(this.checkBoxIsDiffuserMark, "checkBoxIsDiffuserMark");
      this.checkBoxIsDiffuserMark.Name = "checkBoxIsDiffuserMark";
      this.checkBoxIsDiffuserMark.UseVisualStyleBackColor = true;
      this.checkBoxIsDiffuserMark.CheckedChanged += new System.EventHandler(this.CheckBoxIsDiffuserMark_CheckedChanged);
      // 
      // checkBoxIsDiffuserWithBox
      // 
      resources.ApplyResources(this.checkBoxIsDiffuserWithBox, "checkBoxIsDiffuserWithBox");
      this.checkBoxIsDiffuserWithBox.Name = "checkBoxIsDiffuserWithBox";
      this.checkBoxIsDiffuserWithBox.UseVisualStyleBackColor = true;
      this.checkBoxIsDiffuserWithBox.CheckedChanged += new System.EventHandler(this.CheckBoxIsDiffuserWithBox_CheckedChanged);
      // 
      // checkBoxAddMark
      // 
      resources.ApplyResources(this.checkBoxAddMark, "checkBoxAddMark");
      this.checkBoxAddMark.Name = "checkBoxAddMark";
      this.checkBoxAddMark.UseVisualStyleBackColor = true;
      this.checkBoxAddMark.CheckedChanged += new System.EventHandler(this.CheckBoxAddMark_CheckedChanged);
      // 
      // helpIconIsDiffuserMark
      // 
      resources.ApplyResources(this.helpIconIsDiffuserMark, "helpIconIsDiffuserMark");
      this.helpIconIsDiffuserMark.Name = "helpIconIsDiffuserMark";
      this.helpIconIsDiffuserMark.PageName = "AirCurrentMarkOfDiffuser";
      // 
      // helpIcon3
      // 
      resources.ApplyResources(this.helpIcon3, "helpIcon3");
      this.helpIcon3.Name = "helpIcon3";
      this.helpIcon3.PageName = "DiffuserWithBox";
      // 
      // tabPageElectricProperty
      // 
      resources.ApplyResources(this.tabPageElectricProperty, "tabPageElectricProperty");
      this.tabPageElectricProperty.Controls.Add(this.valueBoxElOpeRatedCurrent);
      this.tabPageElectricProperty.Controls.Add(this.valueBoxElStartMethod);
      this.tabPageElectricProperty.Controls.Add(this.valueBoxElConstructionSection);
      this.tabPageElectricProperty.Controls.Add(this.valueBoxElOpeMaxCurrent);
      this.tabPageElectricProperty.Controls.Add(this.valueBoxElVoltage);
      this.tabPageElectricProperty.Controls.Add(this.valueBoxElPhase);
      this.tabPageElectricProperty.Controls.Add(this.valueBoxElLoadCapacityVA);
      this.tabPageElectricProperty.Controls.Add(this.valueBoxElLoadCapacityKW);
      this.tabPageElectricProperty.Controls.Add(this.valueBoxElExtraLength);
      this.tabPageElectricProperty.Controls.Add(this.flatComboBoxUseElLoadCapacityKVA);
      this.tabPageElectricProperty.Controls.Add(this.flatComboBoxUseElLoadCapacityW);
      this.tabPageElectricProperty.Controls.Add(this.checkBoxIsAutoOffsetForElectricWire);
      this.tabPageElectricProperty.Controls.Add(this.checkBoxMoveWithWire);
      this.tabPageElectricProperty.Name = "tabPageElectricProperty";
      this.tabPageElectricProperty.UseVisualStyleBackColor = true;
      // 
      // valueBoxElOpeRatedCurrent
      // 
      resources.ApplyResources(this.valueBoxElOpeRatedCurrent, "valueBoxElOpeRatedCurrent");
      this.valueBoxElOpeRatedCurrent.Name = "valueBoxElOpeRatedCurrent";
      this.valueBoxElOpeRatedCurrent.OwnerDropDown = true;
      this.valueBoxElOpeRatedCurrent.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
      this.valueBoxElOpeRatedCurrent.ValueChanged += new System.EventHandler(this.ValueBoxElOpeRatedCurrent_ValueChanged);
      // 
      // valueBoxElStartMethod
      // 
      resources.ApplyResources(this.valueBoxElStartMethod, "valueBoxElStartMethod");
      this.valueBoxElStartMethod.Name = "valueBoxElStartMethod";
      this.valueBoxElStartMethod.OwnerDropDown = true;
      this.valueBoxElStartMethod.ValueChanged += new System.EventHandler(this.ValueBoxElStartMethod_ValueChanged);
      // 
      // valueBoxElConstructionSection
      // 
      resources.ApplyResources(this.valueBoxElConstructionSection, "valueBoxElConstructionSection");
      this.valueBoxElConstructionSection.Name = "valueBoxElConstructionSection";
      this.valueBoxElConstructionSection.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
      this.valueBoxElConstructionSection.ValueChanged += new System.EventHandler(this.ValueBoxElConstructionSection_ValueChanged);
      // 
      // valueBoxElOpeMaxCurrent
      // 
      resources.ApplyResources(this.valueBoxElOpeMaxCurrent, "valueBoxElOpeMaxCurrent");
      this.valueBoxElOpeMaxCurrent.Name = "valueBoxElOpeMaxCurrent";
      this.valueBoxElOpeMaxCurrent.OwnerDropDown = true;
      this.valueBoxElOpeMaxCurrent.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
      this.valueBoxElOpeMaxCurrent.ValueChanged += new System.EventHandler(this.ValueBoxElOpeMaxCurrent_ValueChanged);
      // 
      // valueBoxElVoltage
      // 
      resources.ApplyResources(this.valueBoxElVoltage, "valueBoxElVoltage");
      this.valueBoxElVoltage.Name = "valueBoxElVoltage";
      this.valueBoxElVoltage.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
      this.valueBoxElVoltage.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
      this.valueBoxElVoltage.ValueChanged += new System.EventHandler(this.ValueBoxElVoltage_ValueChanged);
      // 
      // valueBoxElPhase
      // 
      resources.ApplyResources(this.valueBoxElPhase, "valueBoxElPhase");
      this.valueBoxElPhase.Name = "valueBoxElPhase";
      this.valueBoxElPhase.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
      this.valueBoxElPhase.ValueChanged += new System.EventHandler(this.ValueBoxElPhase_ValueChanged);
      // 
      // valueBoxElLoadCapacityVA
      // 
      resources.ApplyResources(this.valueBoxElLoadCapacityVA, "valueBoxElLoadCapacityVA");
      this.valueBoxElLoadCapacityVA.Name = "valueBoxElLoadCapacityVA";
      this.valueBoxElLoadCapacityVA.OwnerDropDown = true;
      this.valueBoxElLoadCapacityVA.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
      this.valueBoxElLoadCapacityVA.ValueChanged += new System.EventHandler(this.ValueBoxElLoadCapacityVA_ValueChanged);
      // 
      // valueBoxElLoadCapacityKW
      // 
      resources.ApplyResources(this.valueBoxElLoadCapacityKW, "valueBoxElLoadCapacityKW");
      this.valueBoxElLoadCapacityKW.Name = "valueBoxElLoadCapacityKW";
      this.valueBoxElLoadCapacityKW.OwnerDropDown = true;
      this.valueBoxElLoadCapacityKW.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
      this.valueBoxElLoadCapacityKW.ValueChanged += new System.EventHandler(this.ValueBoxElLoadCapacityKW_ValueChanged);
      // 
      // valueBoxElExtraLength
      // 
      resources.ApplyResources(this.valueBoxElExtraLength, "valueBoxElExtraLength");
      this.valueBoxElExtraLength.Name = "valueBoxElExtraLength";
      this.valueBoxElExtraLength.OwnerDropDown = true;
      this.valueBoxElExtraLength.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
      this.valueBoxElExtraLength.ValueChanged += new System.EventHandler(this.ValueBoxElExtraLength_ValueChanged);
      // 
      // flatComboBoxUseElLoadCapacityKVA
      // 
      resources.ApplyResources(this.flatComboBoxUseElLoadCapacityKVA, "flatComboBoxUseElLoadCapacityKVA");
      this.flatComboBoxUseElLoadCapacityKVA.ItemImageKeyArray = new string[0];
      this.flatComboBoxUseElLoadCapacityKVA.ItemWidth = 60;
      this.flatComboBoxUseElLoadCapacityKVA.Name = "flatComboBoxUseElLoadCapacityKVA";
      this.flatComboBoxUseElLoadCapacityKVA.Selected = 0;
      this.flatComboBoxUseElLoadCapacityKVA.SelectedChanged += new System.EventHandler(this.FlatComboBoxUseElLoadCapacityKVA_SelectedChanged);
      // 
      // flatComboBoxUseElLoadCapacityW
      // 
      resources.ApplyResources(this.flatComboBoxUseElLoadCapacityW, "flatComboBoxUseElLoadCapacityW");
      this.flatComboBoxUseElLoadCapacityW.ItemImageKeyArray = new string[0];
      this.flatComboBoxUseElLoadCapacityW.ItemWidth = 60;
      this.flatComboBoxUseElLoadCapacityW.Name = "flatComboBoxUseElLoadCapacityW";
      this.flatComboBoxUseElLoadCapacityW.Selected = 1;
      this.flatComboBoxUseElLoadCapacityW.SelectedChanged += new System.EventHandler(this.FlatComboBoxUseElLoadCapacityW_SelectedChanged);
      // 
      // checkBoxIsAutoOffsetForElectricWire
      // 
      resources.ApplyResources(this.checkBoxIsAutoOffsetForElectricWire, "checkBoxIsAutoOffsetForElectricWire");
      this.checkBoxIsAutoOffsetForElectricWire.Name = "checkBoxIsAutoOffsetForElectricWire";
      this.checkBoxIsAutoOffsetForElectricWire.UseVisualStyleBackColor = true;
      this.checkBoxIsAutoOffsetForElectricWire.CheckedChanged += new System.EventHandler(this.CheckBoxIsAutoOffsetForElectricWire_CheckedChanged);
      // 
      // checkBoxMoveWithWire
      // 
      resources.ApplyResources(this.checkBoxMoveWithWire, "checkBoxMoveWithWire");
      this.checkBoxMoveWithWire.Name = "checkBoxMoveWithWire";
      this.checkBoxMoveWithWire.UseVisualStyleBackColor = true;
      this.checkBoxMoveWithWire.CheckedChanged += new System.EventHandler(this.CheckBoxMoveWithWire_CheckedChanged);
      // 
      // tabPageLightData
      // 
      resources.ApplyResources(this.tabPageLightData, "tabPageLightData");
      this.tabPageLightData.Name = "tabPageLightData";
      this.tabPageLightData.UseVisualStyleBackColor = true;
      // 
      // contextMenuStripDesignSymbol
      // 
      resources.ApplyResources(this.contextMenuStripDesignSymbol, "contextMenuStripDesignSymbol");
      this.contextMenuStripDesignSymbol.ImageScalingSize = new System.Drawing.Size(24, 24);
      this.contextMenuStripDesignSymbol.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemAdd,
            this.toolStripMenuItemCopy,
            this.toolStripMenuItemEdit,
            this.toolStripMenuItemMove,
            this.toolStripMenuItemDelete});
      this.contextMenuStripDesignSymbol.Name = "contextMenuStripItem";
      this.contextMenuStripDesignSymbol.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStripDesignSymbol_Opening);
      // 
      // toolStripMenuItemAdd
      // 
      resources.ApplyResources(this.toolStripMenuItemAdd, "toolStripMenuItemAdd");
      this.toolStripMenuItemAdd.Name = "toolStripMenuItemAdd";
      this.toolStripMenuItemAdd.Click += new System.EventHandler(this.ToolStripMenuItemAdd_Click);
      // 
      // toolStripMenuItemCopy
      // 
      resources.ApplyResources(this.toolStripMenuItemCopy, "toolStripMenuItemCopy");
      this.toolStripMenuItemCopy.Name = "toolStripMenuItemCopy";
      this.toolStripMenuItemCopy.Click += new System.EventHandler(this.ToolStripMenuItemCopy_Click);
      // 
      // toolStripMenuItemEdit
      // 
      resources.ApplyResources(this.toolStripMenuItemEdit, "toolStripMenuItemEdit");
      this.toolStripMenuItemEdit.Name = "toolStripMenuItemEdit";
      this.toolStripMenuItemEdit.Click += new System.EventHandler(this.ToolStripMenuItemEdit_Click);
      // 
      // toolStripMenuItemMove
      // 
      resources.ApplyResources(this.toolStripMenuItemMove, "toolStripMenuItemMove");
      this.toolStripMenuItemMove.Name = "toolStripMenuItemMove";
      this.toolStripMenuItemMove.Click += new System.EventHandler(this.ToolStripMenuItemMove_Click);
      // 
      // toolStripMenuItemDelete
      // 
      resources.ApplyResources(this.toolStripMenuItemDelete, "toolStripMenuItemDelete");
      this.toolStripMenuItemDelete.Name = "toolStripMenuItemDelete";
      this.toolStripMenuItemDelete.Click += new System.EventHandler(this.ToolStripMenuItemDelete_Click);
      // 
      // contextMenuStripAdd
      // 
      resources.ApplyResources(this.contextMenuStripAdd, "contextMenuStripAdd");
      this.contextMenuStripAdd.ImageScalingSize = new System.Drawing.Size(24, 24);
      this.contextMenuStripAdd.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemCopy2});
      this.contextMenuStripAdd.Name = "contextMenuStripAdd";
      // 
      // toolStripMenuItemCopy2
      // 
      resources.ApplyResources(this.toolStripMenuItemCopy2, "toolStripMenuItemCopy2");
      this.toolStripMenuItemCopy2.Name = "toolStripMenuItemCopy2";
      this.toolStripMenuItemCopy2.Click += new System.EventHandler(this.ToolStripMenuItemCopy_Click);
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.mainSplitContainer);
      this.Name = "DesignSymbolCtrl";
      this.mainSplitContainer.Panel1.ResumeLayout(false);
      this.mainSplitContainer.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).EndInit();
      this.mainSplitContainer.ResumeLayout(false);
      this.panelFooter.ResumeLayout(false);
      this.panelFooterUpDown.ResumeLayout(false);
      this.tabControlDetail.ResumeLayout(false);
      this.tabPagePreview.ResumeLayout(false);
      this.splitContainerPreview.Panel1.ResumeLayout(false);
      this.splitContainerPreview.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerPreview)).EndInit();
      this.splitContainerPreview.ResumeLayout(false);
      this.panelSymbolInfos.ResumeLayout(false);
      this.tableLayoutPanelPreviewImage.ResumeLayout(false);
      this.borderPanel1.ResumeLayout(false);
      this.panelPreviewImage.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImg2)).EndInit();
      this.tabPageAggregate.ResumeLayout(false);
      this.tabPageAggregate.PerformLayout();
      this.tabPageHeight.ResumeLayout(false);
      this.tabPageRepresentation.ResumeLayout(false);
      this.tabPageRepresentation.PerformLayout();
      this.panelDiffuserMarkInfo.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.tabPageElectricProperty.ResumeLayout(false);
      this.contextMenuStripDesignSymbol.ResumeLayout(false);
      this.contextMenuStripAdd.ResumeLayout(false);
      this.ResumeLayout(false);

    }
  }
}
