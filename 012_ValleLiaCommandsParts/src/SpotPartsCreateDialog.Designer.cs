namespace ValleLia.Commands.Parts
{
    using ValleLia.Entities;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Text;
    using System.Web;
    using System.Windows.Forms;
    using ValleLia.Forms.Controls;

    public partial class SpotPartsCreateDialog
    {
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsCreateDialog));
            this.splitContainerSharing = new ValleLia.Forms.Controls.SplitContainer();
            this.panelPartsType = new System.Windows.Forms.Panel();
            this.radioButtonDataSystemDesignSymbol = new System.Windows.Forms.RadioButton();
            this.radioButtonDataUserDesignSymbol = new System.Windows.Forms.RadioButton();
            this.checkBoxSharing = new System.Windows.Forms.CheckBox();
            this.radioButtonDataMaker = new System.Windows.Forms.RadioButton();
            this.radioButtonDataSystem = new System.Windows.Forms.RadioButton();
            this.labelSharingPath = new ValleLia.Forms.Controls.Label();
            this.radioButtonDataUser = new System.Windows.Forms.RadioButton();
            this.labelDataSharing = new System.Windows.Forms.Label();
            this.languageComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.labelNothing = new System.Windows.Forms.Label();
            this.tabControlParts = new System.Windows.Forms.TabControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.splitContainerTab = new ValleLia.Forms.Controls.SplitContainer();
            this.splitContainerEditList = new ValleLia.Forms.Controls.SplitContainer();
            this.listBoxParts = new ValleLia.Forms.Controls.FlatButtonListBox();
            this.panelListBoxPartsWithLogo = new System.Windows.Forms.Panel();
            this.manufcturLogo = new System.Windows.Forms.PictureBox();
            this.buttonListDown = new System.Windows.Forms.Button();
            this.buttonListUp = new System.Windows.Forms.Button();
            this.buttonListAdd = new System.Windows.Forms.Button();
            this.splitContainerContents = new ValleLia.Forms.Controls.SplitContainer();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.contextMenuStripList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuListShortcut = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripTabEdit = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuTabAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuTabName = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuTabCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuTabDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuTabIcon = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuTabAllDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripListEdit = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuListAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuListName = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuListMove = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuListDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuListIcon = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuListShortcutEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.panelCustom = new System.Windows.Forms.Panel();
            this.flatButtonCustomFolder = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonDropDown = new ValleLia.Forms.Controls.FlatButton();
            this.contextMenuStripAdd = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.designSymbolAddCopyItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.contextMenuStripTabEditNotCustomize = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuTabCopyNotCustomize = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonMeasur = new ValleLia.Forms.Controls.FlatButton();
            this.groupBoxTarget2 = new System.Windows.Forms.GroupBox();
            this.valueBoxPurposeLayer3 = new ValleLia.Forms.Controls.ValueBox();
            this.helpIcon2 = new ValleLia.Forms.Controls.HelpIcon();
            this.radioButtonSameParts2 = new System.Windows.Forms.RadioButton();
            this.radioButtonSelected2 = new System.Windows.Forms.RadioButton();
            this.groupBoxTarget1 = new System.Windows.Forms.GroupBox();
            this.valueBoxPurposeLayer2 = new ValleLia.Forms.Controls.ValueBox();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.valueBoxSize = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxPurposeLayer1 = new ValleLia.Forms.Controls.ValueBox();
            this.radioButtonSameParts1 = new System.Windows.Forms.RadioButton();
            this.radioButtonSelected1 = new System.Windows.Forms.RadioButton();
            this.flatButtonSystemPartsInfoSave = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonSystemDropDown = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonDebugInformation = new ValleLia.Forms.Controls.FlatButton();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerSharing)).BeginInit();
            this.splitContainerSharing.Panel1.SuspendLayout();
            this.splitContainerSharing.Panel2.SuspendLayout();
            this.splitContainerSharing.SuspendLayout();
            this.panelPartsType.SuspendLayout();
            this.tabControlParts.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerTab)).BeginInit();
            this.splitContainerTab.Panel1.SuspendLayout();
            this.splitContainerTab.Panel2.SuspendLayout();
            this.splitContainerTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerEditList)).BeginInit();
            this.splitContainerEditList.Panel1.SuspendLayout();
            this.splitContainerEditList.Panel2.SuspendLayout();
            this.splitContainerEditList.SuspendLayout();
            this.panelListBoxPartsWithLogo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.manufcturLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerContents)).BeginInit();
            this.splitContainerContents.SuspendLayout();
            this.contextMenuStripList.SuspendLayout();
            this.contextMenuStripTabEdit.SuspendLayout();
            this.contextMenuStripListEdit.SuspendLayout();
            this.panelCustom.SuspendLayout();
            this.contextMenuStripAdd.SuspendLayout();
            this.contextMenuStripTabEditNotCustomize.SuspendLayout();
            this.groupBoxTarget2.SuspendLayout();
            this.groupBoxTarget1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerSharing
            // 
            resources.ApplyResources(this.splitContainerSharing, "splitContainerSharing");
            this.splitContainerSharing.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerSharing.Name = "splitContainerSharing";
            // 
            // splitContainerSharing.Panel1
            // 
            this.splitContainerSharing.Panel1.Controls.Add(this.panelPartsType);
            this.splitContainerSharing.Panel1.Controls.Add(this.languageComboBox);
            // 
            // splitContainerSharing.Panel2
            // 
            this.splitContainerSharing.Panel2.Controls.Add(this.labelNothing);
            this.splitContainerSharing.Panel2.Controls.Add(this.tabControlParts);
            // 
            // panelPartsType
            // 
            resources.ApplyResources(this.panelPartsType, "panelPartsType");
            this.panelPartsType.Controls.Add(this.radioButtonDataSystemDesignSymbol);
            this.panelPartsType.Controls.Add(this.radioButtonDataUserDesignSymbol);
            this.panelPartsType.Controls.Add(this.checkBoxSharing);
            this.panelPartsType.Controls.Add(this.radioButtonDataMaker);
            this.panelPartsType.Controls.Add(this.radioButtonDataSystem);
            this.panelPartsType.Controls.Add(this.labelSharingPath);
            this.panelPartsType.Controls.Add(this.radioButtonDataUser);
            this.panelPartsType.Controls.Add(this.labelDataSharing);
            this.panelPartsType.Name = "panelPartsType";
            // 
            // radioButtonDataSystemDesignSymbol
            // 
            resources.ApplyResources(this.radioButtonDataSystemDesignSymbol, "radioButtonDataSystemDesignSymbol");
            this.radioButtonDataSystemDesignSymbol.Name = "radioButtonDataSystemDesignSymbol";
            this.radioButtonDataSystemDesignSymbol.UseVisualStyleBackColor = true;
            this.radioButtonDataSystemDesignSymbol.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // radioButtonDataUserDesignSymbol
            // 
            resources.ApplyResources(this.radioButtonDataUserDesignSymbol, "radioButtonDataUserDesignSymbol");
            this.radioButtonDataUserDesignSymbol.Name = "radioButtonDataUserDesignSymbol";
            this.radioButtonDataUserDesignSymbol.UseVisualStyleBackColor = true;
            this.radioButtonDataUserDesignSymbol.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // checkBoxSharing
            // 
            resources.ApplyResources(this.checkBoxSharing, "checkBoxSharing");
            this.checkBoxSharing.Name = "checkBoxSharing";
            this.checkBoxSharing.UseVisualStyleBackColor = true;
            this.checkBoxSharing.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // radioButtonDataMaker
            // 
            resources.ApplyResources(this.radioButtonDataMaker, "radioButtonDataMaker");
            this.radioButtonDataMaker.Name = "radioButtonDataMaker";
            this.radioButtonDataMaker.UseVisualStyleBackColor = true;
            this.radioButtonDataMaker.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // radioButtonDataSystem
            // 
            resources.ApplyResources(this.radioButtonDataSystem, "radioButtonDataSystem");
            this.radioButtonDataSystem.Checked = true;
            this.radioButtonDataSystem.Name = "radioButtonDataSystem";
            this.radioButtonDataSystem.TabStop = true;
            this.radioButtonDataSystem.UseVisualStyleBackColor = true;
            this.radioButtonDataSystem.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // labelSharingPath
            // 
            resources.ApplyResources(this.labelSharingPath, "labelSharingPath");
            this.labelSharingPath.Name = "labelSharingPath";
            // 
            // radioButtonDataUser
            // 
            resources.ApplyResources(this.radioButtonDataUser, "radioButtonDataUser");
            this.radioButtonDataUser.Name = "radioButtonDataUser";
            this.radioButtonDataUser.UseVisualStyleBackColor = true;
            this.radioButtonDataUser.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // labelDataSharing
            // 
            resources.ApplyResources(this.labelDataSharing, "labelDataSharing");
            this.labelDataSharing.Name = "labelDataSharing";
            // 
            // languageComboBox
            // 
            resources.ApplyResources(this.languageComboBox, "languageComboBox");
            this.languageComboBox.Name = "languageComboBox";
            this.languageComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.languageComboBox.SelectedIndexChanged += new System.EventHandler(this.LanguageComboBox_SelectedIndexChanged);
            // 
            // labelNothing
            // 
            this.labelNothing.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.labelNothing, "labelNothing");
            this.labelNothing.Name = "labelNothing";
            // 
            // tabControlParts
            // 
            this.tabControlParts.Controls.Add(this.tabPage2);
            this.tabControlParts.Controls.Add(this.tabPage3);
            resources.ApplyResources(this.tabControlParts, "tabControlParts");
            this.tabControlParts.Name = "tabControlParts";
            this.tabControlParts.SelectedIndex = 0;
            this.tabControlParts.SelectedIndexChanged += new System.EventHandler(this.tabControlParts_SelectedIndexChanged);
            this.tabControlParts.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControlParts_Selecting);
            this.tabControlParts.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tabControlParts_MouseDown);
            this.tabControlParts.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tabControlParts_MouseMove);
            this.tabControlParts.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tabControlParts_MouseUp);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.splitContainerTab);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // splitContainerTab
            // 
            resources.ApplyResources(this.splitContainerTab, "splitContainerTab");
            this.splitContainerTab.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerTab.Name = "splitContainerTab";
            // 
            // splitContainerTab.Panel1
            // 
            this.splitContainerTab.Panel1.Controls.Add(this.splitContainerEditList);
            // 
            // splitContainerTab.Panel2
            // 
            this.splitContainerTab.Panel2.Controls.Add(this.splitContainerContents);
            // 
            // splitContainerEditList
            // 
            resources.ApplyResources(this.splitContainerEditList, "splitContainerEditList");
            this.splitContainerEditList.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerEditList.Name = "splitContainerEditList";
            // 
            // splitContainerEditList.Panel1
            // 
            this.splitContainerEditList.Panel1.Controls.Add(this.listBoxParts);
            this.splitContainerEditList.Panel1.Controls.Add(this.panelListBoxPartsWithLogo);
            // 
            // splitContainerEditList.Panel2
            // 
            this.splitContainerEditList.Panel2.Controls.Add(this.buttonListDown);
            this.splitContainerEditList.Panel2.Controls.Add(this.buttonListUp);
            this.splitContainerEditList.Panel2.Controls.Add(this.buttonListAdd);
            // 
            // listBoxParts
            // 
            resources.ApplyResources(this.listBoxParts, "listBoxParts");
            this.listBoxParts.Name = "listBoxParts";
            this.listBoxParts.SelectedIndexChanged += new System.EventHandler(this.listBoxParts_SelectedIndexChanged);
            this.listBoxParts.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBoxParts_MouseDown);
            this.listBoxParts.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listBoxParts_MouseMove);
            this.listBoxParts.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listBoxParts_MouseUp);
            // 
            // panelListBoxPartsWithLogo
            // 
            this.panelListBoxPartsWithLogo.Controls.Add(this.manufcturLogo);
            resources.ApplyResources(this.panelListBoxPartsWithLogo, "panelListBoxPartsWithLogo");
            this.panelListBoxPartsWithLogo.Name = "panelListBoxPartsWithLogo";
            // 
            // manufcturLogo
            // 
            resources.ApplyResources(this.manufcturLogo, "manufcturLogo");
            this.manufcturLogo.Name = "manufcturLogo";
            this.manufcturLogo.TabStop = false;
            this.manufcturLogo.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ManufcturLogo_MouseClick);
            this.manufcturLogo.MouseEnter += new System.EventHandler(this.ManufcturLogo_MouseEnter);
            this.manufcturLogo.MouseLeave += new System.EventHandler(this.ManufcturLogo_MouseLeave);
            // 
            // buttonListDown
            // 
            resources.ApplyResources(this.buttonListDown, "buttonListDown");
            this.buttonListDown.Name = "buttonListDown";
            this.buttonListDown.UseVisualStyleBackColor = true;
            this.buttonListDown.Click += new System.EventHandler(this.buttonListDown_Click);
            // 
            // buttonListUp
            // 
            resources.ApplyResources(this.buttonListUp, "buttonListUp");
            this.buttonListUp.Name = "buttonListUp";
            this.buttonListUp.UseVisualStyleBackColor = true;
            this.buttonListUp.Click += new System.EventHandler(this.buttonListUp_Click);
            // 
            // buttonListAdd
            // 
            resources.ApplyResources(this.buttonListAdd, "buttonListAdd");
            this.buttonListAdd.Name = "buttonListAdd";
            this.buttonListAdd.UseVisualStyleBackColor = true;
            this.buttonListAdd.Click += new System.EventHandler(this.buttonListAdd_Click);
            // 
            // splitContainerContents
            // 
            resources.ApplyResources(this.splitContainerContents, "splitContainerContents");
            this.splitContainerContents.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerContents.Name = "splitContainerContents";
            // 
            // tabPage3
            // 
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // contextMenuStripList
            // 
            this.contextMenuStripList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuListShortcut});
            this.contextMenuStripList.Name = "contextMenuStripPartsList";
            resources.ApplyResources(this.contextMenuStripList, "contextMenuStripList");
            this.contextMenuStripList.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripPartsList_Opening);
            // 
            // toolStripMenuListShortcut
            // 
            this.toolStripMenuListShortcut.Name = "toolStripMenuListShortcut";
            resources.ApplyResources(this.toolStripMenuListShortcut, "toolStripMenuListShortcut");
            this.toolStripMenuListShortcut.Click += new System.EventHandler(this.toolStripMenuListShortcut_Click);
            // 
            // contextMenuStripTabEdit
            // 
            this.contextMenuStripTabEdit.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuTabAdd,
            this.toolStripMenuTabName,
            this.toolStripMenuTabCopy,
            this.toolStripMenuTabDelete,
            this.toolStripMenuTabIcon,
            this.toolStripMenuTabAllDelete});
            this.contextMenuStripTabEdit.Name = "contextMenuStripTab";
            resources.ApplyResources(this.contextMenuStripTabEdit, "contextMenuStripTabEdit");
            this.contextMenuStripTabEdit.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripTab_Opening);
            // 
            // toolStripMenuTabAdd
            // 
            this.toolStripMenuTabAdd.Name = "toolStripMenuTabAdd";
            resources.ApplyResources(this.toolStripMenuTabAdd, "toolStripMenuTabAdd");
            this.toolStripMenuTabAdd.Click += new System.EventHandler(this.toolStripMenuTabAdd_Click);
            // 
            // toolStripMenuTabName
            // 
            this.toolStripMenuTabName.Name = "toolStripMenuTabName";
            resources.ApplyResources(this.toolStripMenuTabName, "toolStripMenuTabName");
            this.toolStripMenuTabName.Click += new System.EventHandler(this.toolStripMenuTabName_Click);
            // 
            // toolStripMenuTabCopy
            // 
            this.toolStripMenuTabCopy.Name = "toolStripMenuTabCopy";
            resources.ApplyResources(this.toolStripMenuTabCopy, "toolStripMenuTabCopy");
            this.toolStripMenuTabCopy.Click += new System.EventHandler(this.toolStripMenuTabCopy_Click);
            // 
            // toolStripMenuTabDelete
            // 
            this.toolStripMenuTabDelete.Name = "toolStripMenuTabDelete";
            resources.ApplyResources(this.toolStripMenuTabDelete, "toolStripMenuTabDelete");
            this.toolStripMenuTabDelete.Click += new System.EventHandler(this.toolStripMenuTabDelete_Click);
            // 
            // toolStripMenuTabIcon
            // 
            this.toolStripMenuTabIcon.Name = "toolStripMenuTabIcon";
            resources.ApplyResources(this.toolStripMenuTabIcon, "toolStripMenuTabIcon");
            this.toolStripMenuTabIcon.Click += new System.EventHandler(this.toolStripMenuTabIcon_Click);
            // 
            // toolStripMenuTabAllDelete
            // 
            this.toolStripMenuTabAllDelete.Name = "toolStripMenuTabAllDelete";
            resources.ApplyResources(this.toolStripMenuTabAllDelete, "toolStripMenuTabAllDelete");
            this.toolStripMenuTabAllDelete.Click += new System.EventHandler(this.toolStripMenuTabAllDelete_Click);
            // 
            // contextMenuStripListEdit
            // 
            this.contextMenuStripListEdit.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuListAdd,
            this.toolStripMenuListName,
            this.toolStripMenuListMove,
            this.toolStripMenuListDelete,
            this.toolStripMenuListIcon,
            this.toolStripSeparator1,
            this.toolStripMenuListShortcutEdit});
            this.contextMenuStripListEdit.Name = "contextMenuStripList";
            resources.ApplyResources(this.contextMenuStripListEdit, "contextMenuStripListEdit");
            this.contextMenuStripListEdit.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripList_Opening);
            // 
            // toolStripMenuListAdd
            // 
            this.toolStripMenuListAdd.Name = "toolStripMenuListAdd";
            resources.ApplyResources(this.toolStripMenuListAdd, "toolStripMenuListAdd");
            this.toolStripMenuListAdd.Click += new System.EventHandler(this.toolStripMenuListAdd_Click);
            // 
            // toolStripMenuListName
            // 
            this.toolStripMenuListName.Name = "toolStripMenuListName";
            resources.ApplyResources(this.toolStripMenuListName, "toolStripMenuListName");
            this.toolStripMenuListName.Click += new System.EventHandler(this.toolStripMenuListName_Click);
            // 
            // toolStripMenuListMove
            // 
            this.toolStripMenuListMove.Name = "toolStripMenuListMove";
            resources.ApplyResources(this.toolStripMenuListMove, "toolStripMenuListMove");
            this.toolStripMenuListMove.Click += new System.EventHandler(this.toolStripMenuListMove_Click);
            // 
            // toolStripMenuListDelete
            // 
            this.toolStripMenuListDelete.Name = "toolStripMenuListDelete";
            resources.ApplyResources(this.toolStripMenuListDelete, "toolStripMenuListDelete");
            this.toolStripMenuListDelete.Click += new System.EventHandler(this.toolStripMenuListDelete_Click);
            // 
            // toolStripMenuListIcon
            // 
            this.toolStripMenuListIcon.Name = "toolStripMenuListIcon";
            resources.ApplyResources(this.toolStripMenuListIcon, "toolStripMenuListIcon");
            this.toolStripMenuListIcon.Click += new System.EventHandler(this.toolStripMenuListIcon_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripMenuListShortcutEdit
            // 
            this.toolStripMenuListShortcutEdit.Name = "toolStripMenuListShortcutEdit";
            resources.ApplyResources(this.toolStripMenuListShortcutEdit, "toolStripMenuListShortcutEdit");
            this.toolStripMenuListShortcutEdit.Click += new System.EventHandler(this.toolStripMenuListShortcut_Click);
            // 
            // panelCustom
            // 
            resources.ApplyResources(this.panelCustom, "panelCustom");
            this.panelCustom.Controls.Add(this.flatButtonCustomFolder);
            this.panelCustom.Controls.Add(this.flatButtonDropDown);
            this.panelCustom.Name = "panelCustom";
            // 
            // flatButtonCustomFolder
            // 
            resources.ApplyResources(this.flatButtonCustomFolder, "flatButtonCustomFolder");
            this.flatButtonCustomFolder.CheckOnClick = true;
            this.flatButtonCustomFolder.FlatStyle = false;
            this.flatButtonCustomFolder.Name = "flatButtonCustomFolder";
            this.flatButtonCustomFolder.ShowImage = true;
            this.flatButtonCustomFolder.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonCustomFolder.ButtonClick += new System.EventHandler(this.flatButtonCustomFolder_ButtonClick);
            // 
            // flatButtonDropDown
            // 
            resources.ApplyResources(this.flatButtonDropDown, "flatButtonDropDown");
            this.flatButtonDropDown.DropDownButton = true;
            this.flatButtonDropDown.FlatStyle = false;
            this.flatButtonDropDown.Name = "flatButtonDropDown";
            this.flatButtonDropDown.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonDropDown.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonDropDown.ButtonClick += new System.EventHandler(this.flatButtonDropDown_ButtonClick);
            // 
            // contextMenuStripAdd
            // 
            this.contextMenuStripAdd.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.designSymbolAddCopyItemToolStripMenuItem});
            this.contextMenuStripAdd.Name = "contextMenuStripAdd";
            resources.ApplyResources(this.contextMenuStripAdd, "contextMenuStripAdd");
            // 
            // designSymbolAddCopyItemToolStripMenuItem
            // 
            this.designSymbolAddCopyItemToolStripMenuItem.Name = "designSymbolAddCopyItemToolStripMenuItem";
            resources.ApplyResources(this.designSymbolAddCopyItemToolStripMenuItem, "designSymbolAddCopyItemToolStripMenuItem");
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // contextMenuStripTabEditNotCustomize
            // 
            this.contextMenuStripTabEditNotCustomize.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuTabCopyNotCustomize});
            this.contextMenuStripTabEditNotCustomize.Name = "contextMenuStripTabEditSystem";
            resources.ApplyResources(this.contextMenuStripTabEditNotCustomize, "contextMenuStripTabEditNotCustomize");
            // 
            // toolStripMenuTabCopyNotCustomize
            // 
            this.toolStripMenuTabCopyNotCustomize.Name = "toolStripMenuTabCopyNotCustomize";
            resources.ApplyResources(this.toolStripMenuTabCopyNotCustomize, "toolStripMenuTabCopyNotCustomize");
            this.toolStripMenuTabCopyNotCustomize.Click += new System.EventHandler(this.toolStripMenuTabCopyNotCustomize_Click);
            // 
            // buttonMeasur
            // 
            resources.ApplyResources(this.buttonMeasur, "buttonMeasur");
            this.buttonMeasur.ButtonImageKey = "Cmd.Drawing.Measure";
            this.buttonMeasur.FlatStyle = false;
            this.buttonMeasur.Name = "buttonMeasur";
            this.buttonMeasur.ShowImage = true;
            this.buttonMeasur.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonMeasur.ButtonClick += new System.EventHandler(this.buttonMeasur_Click);
            // 
            // groupBoxTarget2
            // 
            resources.ApplyResources(this.groupBoxTarget2, "groupBoxTarget2");
            this.groupBoxTarget2.Controls.Add(this.valueBoxPurposeLayer3);
            this.groupBoxTarget2.Controls.Add(this.helpIcon2);
            this.groupBoxTarget2.Controls.Add(this.radioButtonSameParts2);
            this.groupBoxTarget2.Controls.Add(this.radioButtonSelected2);
            this.groupBoxTarget2.Name = "groupBoxTarget2";
            this.groupBoxTarget2.TabStop = false;
            // 
            // valueBoxPurposeLayer3
            // 
            resources.ApplyResources(this.valueBoxPurposeLayer3, "valueBoxPurposeLayer3");
            string ValueBoxPurposeLayer3 = "valueBoxPurposeLayer3.Items";
            this.valueBoxPurposeLayer3.Items.Add(resources.GetString(ValueBoxPurposeLayer3));
            string valueBoxPurposeLayer3items1 = "valueBoxPurposeLayer3.Items1";
            this.valueBoxPurposeLayer3.Items.Add(resources.GetString(valueBoxPurposeLayer3items1));
            string valueBoxPurposeLayer3items2 = "valueBoxPurposeLayer3.Items2";
            this.valueBoxPurposeLayer3.Items.Add(resources.GetString(valueBoxPurposeLayer3items2));
            this.valueBoxPurposeLayer3.Name = "valueBoxPurposeLayer3";
            this.valueBoxPurposeLayer3.SelectedIndex = 0;
            this.valueBoxPurposeLayer3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // helpIcon2
            // 
            resources.ApplyResources(this.helpIcon2, "helpIcon2");
            this.helpIcon2.Name = "helpIcon2";
            this.helpIcon2.PageName = "SpotPartsEdit2";
            // 
            // radioButtonSameParts2
            // 
            resources.ApplyResources(this.radioButtonSameParts2, "radioButtonSameParts2");
            this.radioButtonSameParts2.Name = "radioButtonSameParts2";
            this.radioButtonSameParts2.UseVisualStyleBackColor = true;
            this.radioButtonSameParts2.CheckedChanged += new System.EventHandler(this.RadioButtonSameParts_CheckedChanged);
            // 
            // radioButtonSelected2
            // 
            this.radioButtonSelected2.Checked = true;
            resources.ApplyResources(this.radioButtonSelected2, "radioButtonSelected2");
            this.radioButtonSelected2.Name = "radioButtonSelected2";
            this.radioButtonSelected2.TabStop = true;
            this.radioButtonSelected2.UseVisualStyleBackColor = true;
            // 
            // groupBoxTarget1
            // 
            resources.ApplyResources(this.groupBoxTarget1, "groupBoxTarget1");
            this.groupBoxTarget1.Controls.Add(this.valueBoxPurposeLayer2);
            this.groupBoxTarget1.Controls.Add(this.helpIcon1);
            this.groupBoxTarget1.Controls.Add(this.valueBoxSize);
            this.groupBoxTarget1.Controls.Add(this.valueBoxPurposeLayer1);
            this.groupBoxTarget1.Controls.Add(this.radioButtonSameParts1);
            this.groupBoxTarget1.Controls.Add(this.radioButtonSelected1);
            this.groupBoxTarget1.Name = "groupBoxTarget1";
            this.groupBoxTarget1.TabStop = false;
            // 
            // valueBoxPurposeLayer2
            // 
            resources.ApplyResources(this.valueBoxPurposeLayer2, "valueBoxPurposeLayer2");
            string valueBoxPurposeLayer2items = "valueBoxPurposeLayer2.Items";
            this.valueBoxPurposeLayer2.Items.Add(resources.GetString(valueBoxPurposeLayer2items));
            string valueBoxPurposeLayer2items1 = "valueBoxPurposeLayer2.Items1";
            this.valueBoxPurposeLayer2.Items.Add(resources.GetString(valueBoxPurposeLayer2items1));
            this.valueBoxPurposeLayer2.Name = "valueBoxPurposeLayer2";
            this.valueBoxPurposeLayer2.SelectedIndex = 0;
            this.valueBoxPurposeLayer2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "SpotPartsEdit1";
            // 
            // valueBoxSize
            // 
            resources.ApplyResources(this.valueBoxSize, "valueBoxSize");
            string ValueBoxSizeItems = "valueBoxSize.Items";
            this.valueBoxSize.Items.Add(resources.GetString(ValueBoxSizeItems));
            string valueBoxSizeItems1 = "valueBoxSize.Items1";
            this.valueBoxSize.Items.Add(resources.GetString(valueBoxSizeItems1));
            string valueBoxSizeItems2 = "valueBoxSize.Items2";
            this.valueBoxSize.Items.Add(resources.GetString(valueBoxSizeItems2));
            string valueBoxSizeItems3 = "valueBoxSize.Items3";
            this.valueBoxSize.Items.Add(resources.GetString(valueBoxSizeItems3));
            this.valueBoxSize.Name = "valueBoxSize";
            this.valueBoxSize.SelectedIndex = 0;
            this.valueBoxSize.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // valueBoxPurposeLayer1
            // 
            resources.ApplyResources(this.valueBoxPurposeLayer1, "valueBoxPurposeLayer1");
            string ValueBoxPurposeLayer1items = "valueBoxPurposeLayer1.Items";
            this.valueBoxPurposeLayer1.Items.Add(resources.GetString(ValueBoxPurposeLayer1items));
            string valueBoxPurposeLayer1items1 = "valueBoxPurposeLayer1.Items1";
            this.valueBoxPurposeLayer1.Items.Add(resources.GetString(valueBoxPurposeLayer1items1));
            string valueBoxPurposeLayer1items2 = "valueBoxPurposeLayer1.Items2";
            this.valueBoxPurposeLayer1.Items.Add(resources.GetString(valueBoxPurposeLayer1items2));
            this.valueBoxPurposeLayer1.Name = "valueBoxPurposeLayer1";
            this.valueBoxPurposeLayer1.SelectedIndex = 0;
            this.valueBoxPurposeLayer1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // radioButtonSameParts1
            // 
            resources.ApplyResources(this.radioButtonSameParts1, "radioButtonSameParts1");
            this.radioButtonSameParts1.Name = "radioButtonSameParts1";
            this.radioButtonSameParts1.TabStop = true;
            this.radioButtonSameParts1.UseVisualStyleBackColor = true;
            this.radioButtonSameParts1.CheckedChanged += new System.EventHandler(this.RadioButtonSameParts_CheckedChanged);
            // 
            // radioButtonSelected1
            // 
            this.radioButtonSelected1.Checked = true;
            resources.ApplyResources(this.radioButtonSelected1, "radioButtonSelected1");
            this.radioButtonSelected1.Name = "radioButtonSelected1";
            this.radioButtonSelected1.TabStop = true;
            this.radioButtonSelected1.UseVisualStyleBackColor = true;
            // 
            // flatButtonSystemPartsInfoSave
            // 
            resources.ApplyResources(this.flatButtonSystemPartsInfoSave, "flatButtonSystemPartsInfoSave");
            this.flatButtonSystemPartsInfoSave.CheckOnClick = true;
            this.flatButtonSystemPartsInfoSave.FlatStyle = false;
            this.flatButtonSystemPartsInfoSave.Name = "flatButtonSystemPartsInfoSave";
            this.flatButtonSystemPartsInfoSave.ShowImage = true;
            this.flatButtonSystemPartsInfoSave.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonSystemPartsInfoSave.ButtonClick += new System.EventHandler(this.ButtonClick_flatButtonSystemPartsInfoSave);
            // 
            // flatButtonSystemDropDown
            // 
            resources.ApplyResources(this.flatButtonSystemDropDown, "flatButtonSystemDropDown");
            this.flatButtonSystemDropDown.DropDownButton = true;
            this.flatButtonSystemDropDown.FlatStyle = false;
            this.flatButtonSystemDropDown.Name = "flatButtonSystemDropDown";
            this.flatButtonSystemDropDown.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonSystemDropDown.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonSystemDropDown.ButtonClick += new System.EventHandler(this.flatButtonSystemDropDown_ButtonClick);
            // 
            // flatButtonDebugInformation
            // 
            resources.ApplyResources(this.flatButtonDebugInformation, "flatButtonDebugInformation");
            this.flatButtonDebugInformation.ButtonImageKey = "Main.ZoomBar";
            this.flatButtonDebugInformation.CheckOnClick = true;
            this.flatButtonDebugInformation.FlatStyle = false;
            this.flatButtonDebugInformation.Name = "flatButtonDebugInformation";
            this.flatButtonDebugInformation.ShowImage = true;
            this.flatButtonDebugInformation.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonDebugInformation.CheckedChange += new System.EventHandler(this.FlatButtonDebugInformation_CheckedChange);
            // 
            // SpotPartsCreateDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.flatButtonDebugInformation);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.flatButtonSystemDropDown);
            this.Controls.Add(this.flatButtonSystemPartsInfoSave);
            this.Controls.Add(this.groupBoxTarget1);
            this.Controls.Add(this.groupBoxTarget2);
            this.Controls.Add(this.panelCustom);
            this.Controls.Add(this.buttonMeasur);
            this.Controls.Add(this.splitContainerSharing);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SpotPartsCreateDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SpotPartsCreateDialog_FormClosing);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.SpotPartsCreateDialog_Layout);
            this.splitContainerSharing.Panel1.ResumeLayout(false);
            this.splitContainerSharing.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerSharing)).EndInit();
            this.splitContainerSharing.ResumeLayout(false);
            this.panelPartsType.ResumeLayout(false);
            this.panelPartsType.PerformLayout();
            this.tabControlParts.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.splitContainerTab.Panel1.ResumeLayout(false);
            this.splitContainerTab.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerTab)).EndInit();
            this.splitContainerTab.ResumeLayout(false);
            this.splitContainerEditList.Panel1.ResumeLayout(false);
            this.splitContainerEditList.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerEditList)).EndInit();
            this.splitContainerEditList.ResumeLayout(false);
            this.panelListBoxPartsWithLogo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.manufcturLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerContents)).EndInit();
            this.splitContainerContents.ResumeLayout(false);
            this.contextMenuStripList.ResumeLayout(false);
            this.contextMenuStripTabEdit.ResumeLayout(false);
            this.contextMenuStripListEdit.ResumeLayout(false);
            this.panelCustom.ResumeLayout(false);
            this.contextMenuStripAdd.ResumeLayout(false);
            this.contextMenuStripTabEditNotCustomize.ResumeLayout(false);
            this.groupBoxTarget2.ResumeLayout(false);
            this.groupBoxTarget1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
