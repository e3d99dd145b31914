using ValleLia.Forms;
using ValleLia.Forms.Controls;
using DataGridView = ValleLia.Forms.Controls.DataGridView;

namespace ValleLia.Commands.Parts
{
    public partial class SpotPartsCtrlTree : SpotPartsControl, IMoveFocusByEnterKey
    {
        #region Designer

        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(global::ValleLia.Commands.Parts.SpotPartsCtrlTree));
            this.splitContainerParamImg = new global::ValleLia.Forms.Controls.SplitContainer();
            this.splitContainerParamChain = new global::ValleLia.Forms.Controls.SplitContainer();
            this.pictureBoxParam = new global::System.Windows.Forms.PictureBox();
            this.textBoxPrmImg = new global::System.Windows.Forms.TextBox();
            this.radioButtonParamImgChain = new global::System.Windows.Forms.RadioButton();
            this.radioButtonParamImgShape = new global::System.Windows.Forms.RadioButton();
            this.dataGridViewParam = new global::ValleLia.Forms.Controls.DataGridView();
            this.ColumnParamName = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column1 = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnParamValue = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnParamValueBuf = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.splitContainerMainLR = new global::ValleLia.Forms.Controls.SplitContainer();
            this.buttonFind = new global::System.Windows.Forms.Button();
            this.splitContainerMainTree = new global::ValleLia.Forms.Controls.SplitContainer();
            this.buttonSplitContainer = new global::ValleLia.Forms.Controls.SplitContainer();
            this.mainBorderPanel1 = new global::System.Windows.Forms.Panel();
            this.splitContainerEditFolder = new global::ValleLia.Forms.Controls.SplitContainer();
            this.treeView = new SpotPartsTreeControl();
            this.buttonFolderDown = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonFolderAdd = new global::System.Windows.Forms.Button();
            this.buttonFolderUp = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonMinus = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonPlus = new global::ValleLia.Forms.Controls.FlatButton();
            this.mainBorderPanel2 = new global::System.Windows.Forms.Panel();
            this.splitContainerEditItem = new global::ValleLia.Forms.Controls.SplitContainer();
            this.splitContainerSingle = new global::ValleLia.Forms.Controls.SplitContainer();
            this.radioButtonDouble = new global::System.Windows.Forms.RadioButton();
            this.radioButtonSingle = new global::System.Windows.Forms.RadioButton();
            this.splitContainerSize = new global::ValleLia.Forms.Controls.SplitContainer();
            this.checkBoxChangeSizeForEdit = new global::System.Windows.Forms.CheckBox();
            this.checkBoxChangeSize = new global::System.Windows.Forms.CheckBox();
            this.splitContainerPolyName = new global::ValleLia.Forms.Controls.SplitContainer();
            this.listBoxPartsItem = new global::ValleLia.Forms.Controls.ListBox();
            this.labelPolyName = new global::System.Windows.Forms.Label();
            this.buttonSort = new global::System.Windows.Forms.Button();
            this.labelFullID = new global::System.Windows.Forms.Label();
            this.buttonItemAdd = new global::System.Windows.Forms.Button();
            this.splitContainerMasterReset = new global::ValleLia.Forms.Controls.SplitContainer();
            this.splitContainerMaster = new global::ValleLia.Forms.Controls.SplitContainer();
            this.tabControlView = new global::System.Windows.Forms.TabControl();
            this.tabPagePram = new global::System.Windows.Forms.TabPage();
            this.tabPagePreview = new global::System.Windows.Forms.TabPage();
            this.checkBoxHidden = new global::System.Windows.Forms.CheckBox();
            this.splitContainerPreview = new global::ValleLia.Forms.Controls.SplitContainer();
            this.borderPanel1 = new global::System.Windows.Forms.Panel();
            this.mixiedSelectionLabel1 = new global::System.Windows.Forms.Label();
            this.panelImg1 = new global::System.Windows.Forms.Panel();
            this.buttonAxisL = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonAxisT = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonAxisR = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonAxisB = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonRotateL1 = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonRotateR = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonRotateR1 = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonRotateL = new global::ValleLia.Forms.Controls.FlatButton();
            this.comboBoxWithHeadlinePith = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.buttonReset = new global::System.Windows.Forms.Button();
            this.pictureBoxImg1 = new global::System.Windows.Forms.PictureBox();
            this.borderPanel2 = new global::System.Windows.Forms.Panel();
            this.panel1 = new global::System.Windows.Forms.Panel();
            this.panelImg2 = new global::System.Windows.Forms.Panel();
            this.mixiedSelectionLabel2 = new global::System.Windows.Forms.Label();
            this.pictureBoxImg2 = new global::System.Windows.Forms.PictureBox();
            this.buttonSymbolRatio = new global::ValleLia.Forms.Controls.FlatButton();
            this.comboBoxView = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.tabPageProperty = new global::System.Windows.Forms.TabPage();
            this.splitContainerPropty = new global::ValleLia.Forms.Controls.SplitContainer();
            this.groupBox1 = new global::System.Windows.Forms.GroupBox();
            this.labelStem = new global::System.Windows.Forms.Label();
            this.labelStemTitle = new global::System.Windows.Forms.Label();
            this.buttonPropertyDown = new global::ValleLia.Forms.Controls.FlatButton();
            this.textBoxPartsSubCode = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxPartsCode = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.buttonPropertyUp = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonPropertyDelete = new global::System.Windows.Forms.Button();
            this.buttonPropertyEdit = new global::System.Windows.Forms.Button();
            this.buttonPropertyAdd = new global::System.Windows.Forms.Button();
            this.dataGridViewProperty = new global::ValleLia.Forms.Controls.DataGridView();
            this.Column3 = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column8 = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column6 = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox2 = new global::System.Windows.Forms.GroupBox();
            this.dataGridViewChain = new global::ValleLia.Forms.Controls.DataGridView();
            this.Column7 = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn1 = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPageOther = new global::System.Windows.Forms.TabPage();
            this.groupBox3 = new global::System.Windows.Forms.GroupBox();
            this.textBoxGroupType = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.comboBoxGroupType = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.radioButtonAggregate = new global::System.Windows.Forms.RadioButton();
            this.radioButtonNonAggregate = new global::System.Windows.Forms.RadioButton();
            this.comboBoxGroup1 = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxGroup2 = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxGroup3 = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.labelPartsNo = new global::System.Windows.Forms.Label();
            this.labelPartsName = new global::System.Windows.Forms.Label();
            this.labelPartsNameTitle = new global::System.Windows.Forms.Label();
            this.labelPartsNoTitle = new global::System.Windows.Forms.Label();
            this.tabPageElectricAttribute = new global::System.Windows.Forms.TabPage();
            this.valueBoxElOpeRatedCurrent = new global::ValleLia.Forms.Controls.ValueBox();
            this.valueBoxElStartMethod = new global::ValleLia.Forms.Controls.ValueBox();
            this.valueBoxElConstructionSection = new global::ValleLia.Forms.Controls.ValueBox();
            this.valueBoxElOpeMaxCurrent = new global::ValleLia.Forms.Controls.ValueBox();
            this.valueBoxElVoltage = new global::ValleLia.Forms.Controls.ValueBox();
            this.valueBoxElPhase = new global::ValleLia.Forms.Controls.ValueBox();
            this.checkBoxIsAutoOffsetForElectricWire = new global::System.Windows.Forms.CheckBox();
            this.checkBoxMoveWithWire = new global::System.Windows.Forms.CheckBox();
            this.valueBoxElLoadCapacityVA = new global::ValleLia.Forms.Controls.ValueBox();
            this.valueBoxElLoadCapacityKW = new global::ValleLia.Forms.Controls.ValueBox();
            this.valueBoxElExtraLength = new global::ValleLia.Forms.Controls.ValueBox();
            this.flatComboBoxUseElLoadCapacityKVA = new global::ValleLia.Forms.Controls.FlatComboBox();
            this.flatComboBoxUseElLoadCapacityW = new global::ValleLia.Forms.Controls.FlatComboBox();
            this.tabPageLightData = new global::System.Windows.Forms.TabPage();
            this.textBoxPartsName = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxPartsNo = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.buttonItemDataReset = new global::System.Windows.Forms.Button();
            this.buttonParamEdit = new global::System.Windows.Forms.Button();
            this.buttonParamAdd = new global::System.Windows.Forms.Button();
            this.contextMenuStripDir = new global::System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuDirShortcut2 = new global::System.Windows.Forms.ToolStripMenuItem();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStripItem = new global::System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemList = new global::System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripDirEdit = new global::System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuDirAdd = new global::System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuDirName = new global::System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuDirMove = new global::System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuDirDelete = new global::System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new global::System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuDirShortcut = new global::System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripUserParts = new global::System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemAdd = new global::System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemCopy = new global::System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemEdit = new global::System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemMove = new global::System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemDelete = new global::System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new global::System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemShortcut = new global::System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripPram = new global::System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuPramSort = new global::System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuPramDelete = new global::System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new global::System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemShortcut2 = new global::System.Windows.Forms.ToolStripMenuItem();

            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerParamImg)).BeginInit();
            this.splitContainerParamImg.Panel1.SuspendLayout();
            this.splitContainerParamImg.Panel2.SuspendLayout();
            this.splitContainerParamImg.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerParamChain)).BeginInit();
            this.splitContainerParamChain.Panel1.SuspendLayout();
            this.splitContainerParamChain.Panel2.SuspendLayout();
            this.splitContainerParamChain.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBoxParam)).BeginInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.dataGridViewParam)).BeginInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerMainLR)).BeginInit();
            this.splitContainerMainLR.Panel1.SuspendLayout();
            this.splitContainerMainLR.Panel2.SuspendLayout();
            this.splitContainerMainLR.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerMainTree)).BeginInit();
            this.splitContainerMainTree.Panel1.SuspendLayout();
            this.splitContainerMainTree.Panel2.SuspendLayout();
            this.splitContainerMainTree.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.buttonSplitContainer)).BeginInit();
            this.buttonSplitContainer.Panel1.SuspendLayout();
            this.buttonSplitContainer.Panel2.SuspendLayout();
            this.buttonSplitContainer.SuspendLayout();
            this.mainBorderPanel1.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerEditFolder)).BeginInit();
            this.splitContainerEditFolder.Panel1.SuspendLayout();
            this.splitContainerEditFolder.Panel2.SuspendLayout();
            this.splitContainerEditFolder.SuspendLayout();
            this.mainBorderPanel2.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerEditItem)).BeginInit();
            this.splitContainerEditItem.Panel1.SuspendLayout();
            this.splitContainerEditItem.Panel2.SuspendLayout();
            this.splitContainerEditItem.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerSingle)).BeginInit();
            this.splitContainerSingle.Panel1.SuspendLayout();
            this.splitContainerSingle.Panel2.SuspendLayout();
            this.splitContainerSingle.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerSize)).BeginInit();
            this.splitContainerSize.Panel1.SuspendLayout();
            this.splitContainerSize.Panel2.SuspendLayout();
            this.splitContainerSize.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerPolyName)).BeginInit();
            this.splitContainerPolyName.Panel1.SuspendLayout();
            this.splitContainerPolyName.Panel2.SuspendLayout();
            this.splitContainerPolyName.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerMasterReset)).BeginInit();
            this.splitContainerMasterReset.Panel1.SuspendLayout();
            this.splitContainerMasterReset.Panel2.SuspendLayout();
            this.splitContainerMasterReset.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerMaster)).BeginInit();
            this.splitContainerMaster.Panel1.SuspendLayout();
            this.splitContainerMaster.Panel2.SuspendLayout();
            this.splitContainerMaster.SuspendLayout();
            this.tabControlView.SuspendLayout();
            this.tabPagePram.SuspendLayout();
            this.tabPagePreview.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerPreview)).BeginInit();
            this.splitContainerPreview.Panel1.SuspendLayout();
            this.splitContainerPreview.Panel2.SuspendLayout();
            this.splitContainerPreview.SuspendLayout();
            this.borderPanel1.SuspendLayout();
            this.panelImg1.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBoxImg1)).BeginInit();
            this.borderPanel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelImg2.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBoxImg2)).BeginInit();
            this.tabPageProperty.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerPropty)).BeginInit();
            this.splitContainerPropty.Panel1.SuspendLayout();
            this.splitContainerPropty.Panel2.SuspendLayout();
            this.splitContainerPropty.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.dataGridViewProperty)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.dataGridViewChain)).BeginInit();
            this.tabPageOther.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tabPageElectricAttribute.SuspendLayout();
            this.contextMenuStripDir.SuspendLayout();
            this.contextMenuStripItem.SuspendLayout();
            this.contextMenuStripDirEdit.SuspendLayout();
            this.contextMenuStripUserParts.SuspendLayout();
            this.contextMenuStripPram.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerParamImg
            // 
            resources.ApplyResources(this.splitContainerParamImg, "splitContainerParamImg");
            this.splitContainerParamImg.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainerParamImg.Name = "splitContainerParamImg";
            // 
            // splitContainerParamImg.Panel1
            // 
            resources.ApplyResources(this.splitContainerParamImg.Panel1, "splitContainerParamImg.Panel1");
            this.splitContainerParamImg.Panel1.BackColor = System.Drawing.Color.White;
            this.splitContainerParamImg.Panel1.Controls.Add(this.splitContainerParamChain);
            // 
            // splitContainerParamImg.Panel2
            // 
            this.splitContainerParamImg.Panel2.Controls.Add(this.dataGridViewParam);
            // 
            // splitContainerParamChain
            // 
            resources.ApplyResources(this.splitContainerParamChain, "splitContainerParamChain");
            this.splitContainerParamChain.Name = "splitContainerParamChain";
            // 
            // splitContainerParamChain.Panel1
            // 
            this.splitContainerParamChain.Panel1.Controls.Add(this.pictureBoxParam);
            this.splitContainerParamChain.Panel1.Controls.Add(this.textBoxPrmImg);
            // 
            // splitContainerParamChain.Panel2
            // 
            this.splitContainerParamChain.Panel2.Controls.Add(this.radioButtonParamImgChain);
            this.splitContainerParamChain.Panel2.Controls.Add(this.radioButtonParamImgShape);
            // 
            // pictureBoxParam
            // 
            resources.ApplyResources(this.pictureBoxParam, "pictureBoxParam");
            this.pictureBoxParam.Name = "pictureBoxParam";
            this.pictureBoxParam.TabStop = false;
            this.pictureBoxParam.Resize += new global::System.EventHandler(this.pictureBoxParam_Resize);
            // 
            // textBoxPrmImg
            // 
            resources.ApplyResources(this.textBoxPrmImg, "textBoxPrmImg");
            this.textBoxPrmImg.Name = "textBoxPrmImg";
            // 
            // radioButtonParamImgChain
            // 
            resources.ApplyResources(this.radioButtonParamImgChain, "radioButtonParamImgChain");
            this.radioButtonParamImgChain.Name = "radioButtonParamImgChain";
            this.radioButtonParamImgChain.TabStop = true;
            this.radioButtonParamImgChain.UseVisualStyleBackColor = true;
            this.radioButtonParamImgChain.CheckedChanged += new global::System.EventHandler(this.radioButtonParamImg_CheckedChanged);
            // 
            // radioButtonParamImgShape
            // 
            resources.ApplyResources(this.radioButtonParamImgShape, "radioButtonParamImgShape");
            this.radioButtonParamImgShape.Checked = true;
            this.radioButtonParamImgShape.Name = "radioButtonParamImgShape";
            this.radioButtonParamImgShape.TabStop = true;
            this.radioButtonParamImgShape.UseVisualStyleBackColor = true;
            this.radioButtonParamImgShape.CheckedChanged += new global::System.EventHandler(this.radioButtonParamImg_CheckedChanged);
            // 
            // dataGridViewParam
            // 
            this.dataGridViewParam.AllowUserToAddRows = false;
            this.dataGridViewParam.AllowUserToDeleteRows = false;
            this.dataGridViewParam.AllowUserToResizeRows = false;
            this.dataGridViewParam.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewParam.BorderStyle = global::System.Windows.Forms.BorderStyle.None;
            this.dataGridViewParam.Columns.AddRange(new global::System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnParamName,
            this.Column1,
            this.ColumnParamValue,
            this.ColumnParamValueBuf});
            this.dataGridViewParam.DisplayDisabled = false;
            resources.ApplyResources(this.dataGridViewParam, "dataGridViewParam");
            this.dataGridViewParam.MultiSelect = false;
            this.dataGridViewParam.Name = "dataGridViewParam";
            this.dataGridViewParam.RowHeadersVisible = false;
            this.dataGridViewParam.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridViewParam.CellBeginEdit += new global::System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridViewParam_CellBeginEdit);
            this.dataGridViewParam.CellMouseClick += new global::System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewParam_CellMouseClick);
            this.dataGridViewParam.CellValueChanged += new global::System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewParam_CellValueChanged);
            this.dataGridViewParam.EditingControlShowing += new global::System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView_EditingControlShowing);
            // 
            // ColumnParamName
            // 
            resources.ApplyResources(this.ColumnParamName, "ColumnParamName");
            this.ColumnParamName.FillWeight = 200F;
            this.ColumnParamName.Name = "ColumnParamName";
            this.ColumnParamName.ReadOnly = true;
            // 
            // Column1
            // 
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            // 
            // ColumnParamValue
            // 
            resources.ApplyResources(this.ColumnParamValue, "ColumnParamValue");
            this.ColumnParamValue.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnParamValue.Name = "ColumnParamValue";
            // 
            // ColumnParamValueBuf
            // 
            resources.ApplyResources(this.ColumnParamValueBuf, "ColumnParamValueBuf");
            this.ColumnParamValueBuf.Name = "ColumnParamValueBuf";
            // 
            // splitContainerMainLR
            // 
            resources.ApplyResources(this.splitContainerMainLR, "splitContainerMainLR");
            this.splitContainerMainLR.FixedPanel = global::System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerMainLR.Name = "splitContainerMainLR";
            // 
            // splitContainerMainLR.Panel1
            // 
            this.splitContainerMainLR.Panel1.Controls.Add(this.buttonFind);
            this.splitContainerMainLR.Panel1.Controls.Add(this.splitContainerMainTree);
            // 
            // splitContainerMainLR.Panel2
            // 
            this.splitContainerMainLR.Panel2.Controls.Add(this.splitContainerMasterReset);
            // 
            // buttonFind
            // 
            resources.ApplyResources(this.buttonFind, "buttonFind");
            this.buttonFind.Name = "buttonFind";
            this.buttonFind.UseVisualStyleBackColor = true;
            this.buttonFind.Click += new global::System.EventHandler(this.buttonFind_Click);
            // 
            // splitContainerMainTree
            // 
            resources.ApplyResources(this.splitContainerMainTree, "splitContainerMainTree");
            this.splitContainerMainTree.Name = "splitContainerMainTree";
            // 
            // splitContainerMainTree.Panel1
            // 
            this.splitContainerMainTree.Panel1.BackColor = System.Drawing.Color.White;
            this.splitContainerMainTree.Panel1.Controls.Add(this.buttonSplitContainer);
            // 
            // splitContainerMainTree.Panel2
            // 
            this.splitContainerMainTree.Panel2.BackColor = System.Drawing.Color.White;
            this.splitContainerMainTree.Panel2.Controls.Add(this.mainBorderPanel2);
            // 
            // buttonSplitContainer
            // 
            resources.ApplyResources(this.buttonSplitContainer, "buttonSplitContainer");
            this.buttonSplitContainer.FixedPanel = global::System.Windows.Forms.FixedPanel.Panel2;
            this.buttonSplitContainer.Name = "buttonSplitContainer";
            // 
            // buttonSplitContainer.Panel1
            // 
            this.buttonSplitContainer.Panel1.Controls.Add(this.mainBorderPanel1);
            // 
            // buttonSplitContainer.Panel2
            // 
            this.buttonSplitContainer.Panel2.Controls.Add(this.buttonMinus);
            this.buttonSplitContainer.Panel2.Controls.Add(this.buttonPlus);
            // 
            // mainBorderPanel1
            // 
            this.mainBorderPanel1.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.mainBorderPanel1.Controls.Add(this.splitContainerEditFolder);
            resources.ApplyResources(this.mainBorderPanel1, "mainBorderPanel1");
            this.mainBorderPanel1.Name = "mainBorderPanel1";
            // 
            // splitContainerEditFolder
            // 
            resources.ApplyResources(this.splitContainerEditFolder, "splitContainerEditFolder");
            this.splitContainerEditFolder.FixedPanel = global::System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerEditFolder.Name = "splitContainerEditFolder";
            // 
            // splitContainerEditFolder.Panel1
            // 
            this.splitContainerEditFolder.Panel1.Controls.Add(this.treeView);
            // 
            // splitContainerEditFolder.Panel2
            // 
            this.splitContainerEditFolder.Panel2.Controls.Add(this.buttonFolderDown);
            this.splitContainerEditFolder.Panel2.Controls.Add(this.buttonFolderAdd);
            this.splitContainerEditFolder.Panel2.Controls.Add(this.buttonFolderUp);
            // 
            // treeView
            // 
            this.treeView.AllowDrop = true;
            this.treeView.BorderStyle = global::System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.HideSelection = false;
            this.treeView.Name = "treeView";
            this.treeView.RowsDownButton = null;
            this.treeView.RowsUpButton = null;
            this.treeView.DrawNode += new global::System.Windows.Forms.DrawTreeNodeEventHandler(this.treeView_DrawNode);
            this.treeView.ItemDrag += new global::System.Windows.Forms.ItemDragEventHandler(this.treeView_ItemDrag);
            this.treeView.AfterSelect += new global::System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            this.treeView.DragDrop += new global::System.Windows.Forms.DragEventHandler(this.treeView_DragDrop);
            this.treeView.DragOver += new global::System.Windows.Forms.DragEventHandler(this.treeView_DragOver);
            this.treeView.MouseDoubleClick += new global::System.Windows.Forms.MouseEventHandler(this.treeView_MouseDoubleClick);
            this.treeView.MouseDown += new global::System.Windows.Forms.MouseEventHandler(this.treeView_MouseDown);
            // 
            // buttonFolderDown
            // 
            this.buttonFolderDown.ButtonImageKey = "ArrowDown";
            this.buttonFolderDown.FlatStyle = false;
            resources.ApplyResources(this.buttonFolderDown, "buttonFolderDown");
            this.buttonFolderDown.Name = "buttonFolderDown";
            this.buttonFolderDown.ShowImage = true;
            this.buttonFolderDown.ShowText = false;
            this.buttonFolderDown.ButtonClick += new global::System.EventHandler(this.buttonFolderDown_Click);
            // 
            // buttonFolderAdd
            // 
            resources.ApplyResources(this.buttonFolderAdd, "buttonFolderAdd");
            this.buttonFolderAdd.Name = "buttonFolderAdd";
            this.buttonFolderAdd.UseVisualStyleBackColor = true;
            this.buttonFolderAdd.Click += new global::System.EventHandler(this.buttonFolderAdd_Click);
            // 
            // buttonFolderUp
            // 
            this.buttonFolderUp.ButtonImageKey = "ArrowUp";
            this.buttonFolderUp.FlatStyle = false;
            resources.ApplyResources(this.buttonFolderUp, "buttonFolderUp");
            this.buttonFolderUp.Name = "buttonFolderUp";
            this.buttonFolderUp.ShowImage = true;
            this.buttonFolderUp.ShowText = false;
            this.buttonFolderUp.ButtonClick += new global::System.EventHandler(this.buttonFolderUp_Click);
            // 
            // buttonMinus
            // 
            this.buttonMinus.ButtonImageKey = "FolderMinus";
            this.buttonMinus.FlatStyle = false;
            resources.ApplyResources(this.buttonMinus, "buttonMinus");
            this.buttonMinus.Name = "buttonMinus";
            this.buttonMinus.ShowImage = true;
            this.buttonMinus.ShowText = false;
            this.buttonMinus.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
            this.buttonMinus.TextVerticalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
            this.buttonMinus.ButtonClick += new global::System.EventHandler(this.buttonMinus_Click);
            // 
            // buttonPlus
            // 
            this.buttonPlus.ButtonImageKey = "FolderPlus";
            this.buttonPlus.FlatStyle = false;
            resources.ApplyResources(this.buttonPlus, "buttonPlus");
            this.buttonPlus.Name = "buttonPlus";
            this.buttonPlus.ShowImage = true;
            this.buttonPlus.ShowText = false;
            this.buttonPlus.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
            this.buttonPlus.ButtonClick += new global::System.EventHandler(this.buttonPlus_Click);
            // 
            // mainBorderPanel2
            // 
            this.mainBorderPanel2.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.mainBorderPanel2.Controls.Add(this.splitContainerEditItem);
            resources.ApplyResources(this.mainBorderPanel2, "mainBorderPanel2");
            this.mainBorderPanel2.Name = "mainBorderPanel2";
            // 
            // splitContainerEditItem
            // 
            resources.ApplyResources(this.splitContainerEditItem, "splitContainerEditItem");
            this.splitContainerEditItem.FixedPanel = global::System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerEditItem.Name = "splitContainerEditItem";
            // 
            // splitContainerEditItem.Panel1
            // 
            this.splitContainerEditItem.Panel1.Controls.Add(this.splitContainerSingle);
            // 
            // splitContainerEditItem.Panel2
            // 
            this.splitContainerEditItem.Panel2.Controls.Add(this.buttonSort);
            this.splitContainerEditItem.Panel2.Controls.Add(this.labelFullID);
            this.splitContainerEditItem.Panel2.Controls.Add(this.buttonItemAdd);
            // 
            // splitContainerSingle
            // 
            resources.ApplyResources(this.splitContainerSingle, "splitContainerSingle");
            this.splitContainerSingle.FixedPanel = global::System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerSingle.Name = "splitContainerSingle";
            // 
            // splitContainerSingle.Panel1
            // 
            this.splitContainerSingle.Panel1.Controls.Add(this.radioButtonDouble);
            this.splitContainerSingle.Panel1.Controls.Add(this.radioButtonSingle);
            // 
            // splitContainerSingle.Panel2
            // 
            this.splitContainerSingle.Panel2.Controls.Add(this.splitContainerSize);
            // 
            // radioButtonDouble
            // 
            resources.ApplyResources(this.radioButtonDouble, "radioButtonDouble");
            this.radioButtonDouble.Name = "radioButtonDouble";
            this.radioButtonDouble.UseVisualStyleBackColor = true;
            this.radioButtonDouble.CheckedChanged += new global::System.EventHandler(this.radioButtonSingleOrDouble_CheckedChanged);
            // 
            // radioButtonSingle
            // 
            resources.ApplyResources(this.radioButtonSingle, "radioButtonSingle");
            this.radioButtonSingle.Checked = true;
            this.radioButtonSingle.Name = "radioButtonSingle";
            this.radioButtonSingle.TabStop = true;
            this.radioButtonSingle.UseVisualStyleBackColor = true;
            this.radioButtonSingle.CheckedChanged += new global::System.EventHandler(this.radioButtonSingleOrDouble_CheckedChanged);
            // 
            // splitContainerSize
            // 
            resources.ApplyResources(this.splitContainerSize, "splitContainerSize");
            this.splitContainerSize.FixedPanel = global::System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerSize.Name = "splitContainerSize";
            // 
            // splitContainerSize.Panel1
            // 
            this.splitContainerSize.Panel1.Controls.Add(this.checkBoxChangeSizeForEdit);
            this.splitContainerSize.Panel1.Controls.Add(this.checkBoxChangeSize);
            // 
            // splitContainerSize.Panel2
            // 
            this.splitContainerSize.Panel2.Controls.Add(this.splitContainerPolyName);
            // 
            // checkBoxChangeSizeForEdit
            // 
            resources.ApplyResources(this.checkBoxChangeSizeForEdit, "checkBoxChangeSizeForEdit");
            this.checkBoxChangeSizeForEdit.Checked = true;
            this.checkBoxChangeSizeForEdit.CheckState = global::System.Windows.Forms.CheckState.Checked;
            this.checkBoxChangeSizeForEdit.Name = "checkBoxChangeSizeForEdit";
            this.checkBoxChangeSizeForEdit.UseVisualStyleBackColor = true;
            // 
            // checkBoxChangeSize
            // 
            resources.ApplyResources(this.checkBoxChangeSize, "checkBoxChangeSize");
            this.checkBoxChangeSize.Name = "checkBoxChangeSize";
            this.checkBoxChangeSize.UseVisualStyleBackColor = true;
            this.checkBoxChangeSize.CheckedChanged += new global::System.EventHandler(this.checkBoxChangeSize_CheckedChanged);
            // 
            // splitContainerPolyName
            // 
            resources.ApplyResources(this.splitContainerPolyName, "splitContainerPolyName");
            this.splitContainerPolyName.FixedPanel = global::System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerPolyName.Name = "splitContainerPolyName";
            // 
            // splitContainerPolyName.Panel1
            // 
            this.splitContainerPolyName.Panel1.Controls.Add(this.listBoxPartsItem);
            // 
            // splitContainerPolyName.Panel2
            // 
            this.splitContainerPolyName.Panel2.Controls.Add(this.labelPolyName);
            // 
            // listBoxPartsItem
            // 
            resources.ApplyResources(this.listBoxPartsItem, "listBoxPartsItem");
            this.listBoxPartsItem.BorderStyle = global::System.Windows.Forms.BorderStyle.None;
            this.listBoxPartsItem.EnabledRowsMoveInsertByDragDrop = true;
            this.listBoxPartsItem.MultiColumn = true;
            this.listBoxPartsItem.Name = "listBoxPartsItem";
            this.listBoxPartsItem.RowsMoveInsert += new global::ValleLia.Forms.Controls.ListBoxRowsMoveInsertEventHandler(this.listBoxPartsItem_RowsMoveInsert);
            this.listBoxPartsItem.RowsMove += new global::ValleLia.Forms.Controls.ListBoxRowsMoveEventHandler(this.listBoxPartsItem_RowsMove);
            this.listBoxPartsItem.SelectedIndexChanged += new global::System.EventHandler(this.listBoxPartsItem_SelectedIndexChanged);
            this.listBoxPartsItem.ItemDoubleClick += new global::System.EventHandler(this.listBoxPartsItem_ItemDoubleClick);
            this.listBoxPartsItem.DragDrop += new global::System.Windows.Forms.DragEventHandler(this.listBoxPartsItem_DragDrop);
            this.listBoxPartsItem.DragOver += new global::System.Windows.Forms.DragEventHandler(this.listBoxPartsItem_DragOver);
            this.listBoxPartsItem.QueryContinueDrag += new global::System.Windows.Forms.QueryContinueDragEventHandler(this.listBoxPartsItem_QueryContinueDrag);
            this.listBoxPartsItem.MouseDown += new global::System.Windows.Forms.MouseEventHandler(this.listBoxPartsItem_MouseDown);
            this.listBoxPartsItem.MouseMove += new global::System.Windows.Forms.MouseEventHandler(this.listBoxPartsItem_MouseMove);
            this.listBoxPartsItem.MouseUp += new global::System.Windows.Forms.MouseEventHandler(this.listBoxPartsItem_MouseUp);
            // 
            // labelPolyName
            // 
            resources.ApplyResources(this.labelPolyName, "labelPolyName");
            this.labelPolyName.Name = "labelPolyName";
            // 
            // buttonSort
            // 
            resources.ApplyResources(this.buttonSort, "buttonSort");
            this.buttonSort.Name = "buttonSort";
            this.buttonSort.UseVisualStyleBackColor = true;
            this.buttonSort.Click += new global::System.EventHandler(this.buttonSort_Click);
            // 
            // labelFullID
            // 
            resources.ApplyResources(this.labelFullID, "labelFullID");
            this.labelFullID.Name = "labelFullID";
            // 
            // buttonItemAdd
            // 
            resources.ApplyResources(this.buttonItemAdd, "buttonItemAdd");
            this.buttonItemAdd.Name = "buttonItemAdd";
            this.buttonItemAdd.UseVisualStyleBackColor = true;
            this.buttonItemAdd.Click += new global::System.EventHandler(this.buttonItemAdd_Click);
            // 
            // splitContainerMasterReset
            // 
            resources.ApplyResources(this.splitContainerMasterReset, "splitContainerMasterReset");
            this.splitContainerMasterReset.FixedPanel = global::System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerMasterReset.Name = "splitContainerMasterReset";
            // 
            // splitContainerMasterReset.Panel1
            // 
            this.splitContainerMasterReset.Panel1.Controls.Add(this.splitContainerMaster);
            // 
            // splitContainerMasterReset.Panel2
            // 
            this.splitContainerMasterReset.Panel2.Controls.Add(this.buttonItemDataReset);
            this.splitContainerMasterReset.Panel2.Controls.Add(this.buttonParamEdit);
            this.splitContainerMasterReset.Panel2.Controls.Add(this.buttonParamAdd);
            // 
            // splitContainerMaster
            // 
            resources.ApplyResources(this.splitContainerMaster, "splitContainerMaster");
            this.splitContainerMaster.FixedPanel = global::System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerMaster.Name = "splitContainerMaster";
            // 
            // splitContainerMaster.Panel1
            // 
            this.splitContainerMaster.Panel1.Controls.Add(this.tabControlView);
            // 
            // splitContainerMaster.Panel2
            // 
            this.splitContainerMaster.Panel2.Controls.Add(this.textBoxPartsName);
            this.splitContainerMaster.Panel2.Controls.Add(this.textBoxPartsNo);
            // 
            // tabControlView
            // 
            this.tabControlView.Controls.Add(this.tabPagePram);
            this.tabControlView.Controls.Add(this.tabPagePreview);
            this.tabControlView.Controls.Add(this.tabPageProperty);
            this.tabControlView.Controls.Add(this.tabPageOther);
            this.tabControlView.Controls.Add(this.tabPageElectricAttribute);
            this.tabControlView.Controls.Add(this.tabPageLightData);
            resources.ApplyResources(this.tabControlView, "tabControlView");
            this.tabControlView.Name = "tabControlView";
            this.tabControlView.SelectedIndex = 0;
            this.tabControlView.SelectedIndexChanged += new global::System.EventHandler(this.tabControlView_SelectedIndexChanged);
            // 
            // tabPagePram
            // 
            this.tabPagePram.Controls.Add(this.splitContainerParamImg);
            resources.ApplyResources(this.tabPagePram, "tabPagePram");
            this.tabPagePram.Name = "tabPagePram";
            this.tabPagePram.UseVisualStyleBackColor = true;
            // 
            // tabPagePreview
            // 
            this.tabPagePreview.Controls.Add(this.checkBoxHidden);
            this.tabPagePreview.Controls.Add(this.splitContainerPreview);
            resources.ApplyResources(this.tabPagePreview, "tabPagePreview");
            this.tabPagePreview.Name = "tabPagePreview";
            this.tabPagePreview.UseVisualStyleBackColor = true;
            // 
            // checkBoxHidden
            // 
            resources.ApplyResources(this.checkBoxHidden, "checkBoxHidden");
            this.checkBoxHidden.Checked = true;
            this.checkBoxHidden.CheckState = global::System.Windows.Forms.CheckState.Checked;
            this.checkBoxHidden.Name = "checkBoxHidden";
            this.checkBoxHidden.UseVisualStyleBackColor = true;
            this.checkBoxHidden.CheckedChanged += new global::System.EventHandler(this.checkBoxHidden_CheckedChanged);
            // 
            // splitContainerPreview
            // 
            resources.ApplyResources(this.splitContainerPreview, "splitContainerPreview");
            this.splitContainerPreview.Name = "splitContainerPreview";
            // 
            // splitContainerPreview.Panel1
            // 
            this.splitContainerPreview.Panel1.BackColor = System.Drawing.Color.White;
            this.splitContainerPreview.Panel1.Controls.Add(this.borderPanel1);
            // 
            // splitContainerPreview.Panel2
            // 
            this.splitContainerPreview.Panel2.BackColor = System.Drawing.Color.White;
            this.splitContainerPreview.Panel2.Controls.Add(this.borderPanel2);
            // 
            // borderPanel1
            // 
            this.borderPanel1.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.borderPanel1.Controls.Add(this.mixiedSelectionLabel1);
            this.borderPanel1.Controls.Add(this.panelImg1);
            resources.ApplyResources(this.borderPanel1, "borderPanel1");
            this.borderPanel1.Name = "borderPanel1";
            // 
            // mixiedSelectionLabel1
            // 
            resources.ApplyResources(this.mixiedSelectionLabel1, "mixiedSelectionLabel1");
            this.mixiedSelectionLabel1.Name = "mixiedSelectionLabel1";
            // 
            // panelImg1
            // 
            this.panelImg1.BackColor = System.Drawing.Color.White;
            this.panelImg1.Controls.Add(this.buttonAxisL);
            this.panelImg1.Controls.Add(this.buttonAxisT);
            this.panelImg1.Controls.Add(this.buttonAxisR);
            this.panelImg1.Controls.Add(this.buttonAxisB);
            this.panelImg1.Controls.Add(this.buttonRotateL1);
            this.panelImg1.Controls.Add(this.buttonRotateR);
            this.panelImg1.Controls.Add(this.buttonRotateR1);
            this.panelImg1.Controls.Add(this.buttonRotateL);
            this.panelImg1.Controls.Add(this.comboBoxWithHeadlinePith);
            this.panelImg1.Controls.Add(this.buttonReset);
            this.panelImg1.Controls.Add(this.pictureBoxImg1);
            resources.ApplyResources(this.panelImg1, "panelImg1");
            this.panelImg1.Name = "panelImg1";
            // 
            // buttonAxisL
            // 
            this.buttonAxisL.FlatStyle = false;
            resources.ApplyResources(this.buttonAxisL, "buttonAxisL");
            this.buttonAxisL.Name = "buttonAxisL";
            this.buttonAxisL.ShowImage = true;
            this.buttonAxisL.ShowText = false;
            this.buttonAxisL.ButtonClick += new global::System.EventHandler(this.buttonAxisL_Click);
            // 
            // buttonAxisT
            // 
            this.buttonAxisT.FlatStyle = false;
            resources.ApplyResources(this.buttonAxisT, "buttonAxisT");
            this.buttonAxisT.Name = "buttonAxisT";
            this.buttonAxisT.ShowImage = true;
            this.buttonAxisT.ShowText = false;
            this.buttonAxisT.ButtonClick += new global::System.EventHandler(this.buttonAxisT_Click);
            // 
            // buttonAxisR
            // 
            this.buttonAxisR.FlatStyle = false;
            resources.ApplyResources(this.buttonAxisR, "buttonAxisR");
            this.buttonAxisR.Name = "buttonAxisR";
            this.buttonAxisR.ShowImage = true;
            this.buttonAxisR.ShowText = false;
            this.buttonAxisR.ButtonClick += new global::System.EventHandler(this.buttonAxisR_Click);
            // 
            // buttonAxisB
            // 
            this.buttonAxisB.FlatStyle = false;
            resources.ApplyResources(this.buttonAxisB, "buttonAxisB");
            this.buttonAxisB.Name = "buttonAxisB";
            this.buttonAxisB.ShowImage = true;
            this.buttonAxisB.ShowText = false;
            this.buttonAxisB.ButtonClick += new global::System.EventHandler(this.buttonAxisB_Click);
            // 
            // buttonRotateL1
            // 
            this.buttonRotateL1.FlatStyle = false;
            resources.ApplyResources(this.buttonRotateL1, "buttonRotateL1");
            this.buttonRotateL1.Name = "buttonRotateL1";
            this.buttonRotateL1.ShowImage = true;
            this.buttonRotateL1.ShowText = false;
            this.buttonRotateL1.ButtonClick += new global::System.EventHandler(this.buttonRotateL_Click);
            // 
            // buttonRotateR
            // 
            this.buttonRotateR.FlatStyle = false;
            resources.ApplyResources(this.buttonRotateR, "buttonRotateR");
            this.buttonRotateR.Name = "buttonRotateR";
            this.buttonRotateR.ShowImage = true;
            this.buttonRotateR.ShowText = false;
            this.buttonRotateR.ButtonClick += new global::System.EventHandler(this.buttonRotateR_Click);
            // 
            // buttonRotateR1
            // 
            this.buttonRotateR1.FlatStyle = false;
            resources.ApplyResources(this.buttonRotateR1, "buttonRotateR1");
            this.buttonRotateR1.Name = "buttonRotateR1";
            this.buttonRotateR1.ShowImage = true;
            this.buttonRotateR1.ShowText = false;
            this.buttonRotateR1.ButtonClick += new global::System.EventHandler(this.buttonRotateR_Click);
            // 
            // buttonRotateL
            // 
            this.buttonRotateL.FlatStyle = false;
            resources.ApplyResources(this.buttonRotateL, "buttonRotateL");
            this.buttonRotateL.Name = "buttonRotateL";
            this.buttonRotateL.ShowImage = true;
            this.buttonRotateL.ShowText = false;
            this.buttonRotateL.ButtonClick += new global::System.EventHandler(this.buttonRotateL_Click);
            // 
            // comboBoxWithHeadlinePith
            // 
            resources.ApplyResources(this.comboBoxWithHeadlinePith, "comboBoxWithHeadlinePith");
            this.comboBoxWithHeadlinePith.MaxLength = 23;
            this.comboBoxWithHeadlinePith.Name = "comboBoxWithHeadlinePith";
            this.comboBoxWithHeadlinePith.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithHeadlinePith.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // buttonReset
            // 
            resources.ApplyResources(this.buttonReset, "buttonReset");
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new global::System.EventHandler(this.buttonReset_Click);
            // 
            // pictureBoxImg1
            // 
            resources.ApplyResources(this.pictureBoxImg1, "pictureBoxImg1");
            this.pictureBoxImg1.BackColor = System.Drawing.Color.White;
            this.pictureBoxImg1.Name = "pictureBoxImg1";
            this.pictureBoxImg1.TabStop = false;
            // 
            // borderPanel2
            // 
            this.borderPanel2.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.borderPanel2.Controls.Add(this.panel1);
            resources.ApplyResources(this.borderPanel2, "borderPanel2");
            this.borderPanel2.Name = "borderPanel2";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panelImg2);
            this.panel1.Controls.Add(this.buttonSymbolRatio);
            this.panel1.Controls.Add(this.comboBoxView);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panelImg2
            // 
            resources.ApplyResources(this.panelImg2, "panelImg2");
            this.panelImg2.Controls.Add(this.mixiedSelectionLabel2);
            this.panelImg2.Controls.Add(this.pictureBoxImg2);
            this.panelImg2.Name = "panelImg2";
            // 
            // mixiedSelectionLabel2
            // 
            resources.ApplyResources(this.mixiedSelectionLabel2, "mixiedSelectionLabel2");
            this.mixiedSelectionLabel2.Name = "mixiedSelectionLabel2";
            // 
            // pictureBoxImg2
            // 
            resources.ApplyResources(this.pictureBoxImg2, "pictureBoxImg2");
            this.pictureBoxImg2.BackColor = System.Drawing.Color.White;
            this.pictureBoxImg2.Name = "pictureBoxImg2";
            this.pictureBoxImg2.TabStop = false;
            this.pictureBoxImg2.SizeChanged += new global::System.EventHandler(this.pictureBoxImg_SizeChanged);
            // 
            // buttonSymbolRatio
            // 
            resources.ApplyResources(this.buttonSymbolRatio, "buttonSymbolRatio");
            this.buttonSymbolRatio.DropDownButton = true;
            this.buttonSymbolRatio.FlatStyle = false;
            this.buttonSymbolRatio.Name = "buttonSymbolRatio";
            this.buttonSymbolRatio.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
            this.buttonSymbolRatio.TextVerticalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
            this.buttonSymbolRatio.ButtonClick += new global::System.EventHandler(this.buttonSymbolRatio_ButtonClick);
            // 
            // comboBoxView
            // 
            resources.ApplyResources(this.comboBoxView, "comboBoxView");
            this.comboBoxView.MaxLength = 32766;
            this.comboBoxView.Name = "comboBoxView";
            this.comboBoxView.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxView.SelectedIndexChanged += new global::System.EventHandler(this.comboBoxView_SelectedIndexChanged);
            // 
            // tabPageProperty
            // 
            this.tabPageProperty.Controls.Add(this.splitContainerPropty);
            resources.ApplyResources(this.tabPageProperty, "tabPageProperty");
            this.tabPageProperty.Name = "tabPageProperty";
            this.tabPageProperty.UseVisualStyleBackColor = true;
            // 
            // splitContainerPropty
            // 
            resources.ApplyResources(this.splitContainerPropty, "splitContainerPropty");
            this.splitContainerPropty.Name = "splitContainerPropty";
            // 
            // splitContainerPropty.Panel1
            // 
            this.splitContainerPropty.Panel1.Controls.Add(this.groupBox1);
            // 
            // splitContainerPropty.Panel2
            // 
            this.splitContainerPropty.Panel2.Controls.Add(this.groupBox2);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.labelStem);
            this.groupBox1.Controls.Add(this.labelStemTitle);
            this.groupBox1.Controls.Add(this.buttonPropertyDown);
            this.groupBox1.Controls.Add(this.textBoxPartsSubCode);
            this.groupBox1.Controls.Add(this.textBoxPartsCode);
            this.groupBox1.Controls.Add(this.buttonPropertyUp);
            this.groupBox1.Controls.Add(this.buttonPropertyDelete);
            this.groupBox1.Controls.Add(this.buttonPropertyEdit);
            this.groupBox1.Controls.Add(this.buttonPropertyAdd);
            this.groupBox1.Controls.Add(this.dataGridViewProperty);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // labelStem
            // 
            resources.ApplyResources(this.labelStem, "labelStem");
            this.labelStem.Name = "labelStem";
            // 
            // labelStemTitle
            // 
            resources.ApplyResources(this.labelStemTitle, "labelStemTitle");
            this.labelStemTitle.Name = "labelStemTitle";
            // 
            // buttonPropertyDown
            // 
            resources.ApplyResources(this.buttonPropertyDown, "buttonPropertyDown");
            this.buttonPropertyDown.ButtonImageKey = "ArrowDown";
            this.buttonPropertyDown.FlatStyle = false;
            this.buttonPropertyDown.Name = "buttonPropertyDown";
            this.buttonPropertyDown.ShowImage = true;
            this.buttonPropertyDown.ShowText = false;
            this.buttonPropertyDown.ButtonClick += new global::System.EventHandler(this.buttonPropertyDown_Click);
            // 
            // textBoxPartsSubCode
            // 
            resources.ApplyResources(this.textBoxPartsSubCode, "textBoxPartsSubCode");
            this.textBoxPartsSubCode.MaxLength = 32766;
            this.textBoxPartsSubCode.Name = "textBoxPartsSubCode";
            this.textBoxPartsSubCode.TextChanged += new global::System.EventHandler(this.textBoxPartsSubCode_TextChanged);
            // 
            // textBoxPartsCode
            // 
            resources.ApplyResources(this.textBoxPartsCode, "textBoxPartsCode");
            this.textBoxPartsCode.MaxLength = 32766;
            this.textBoxPartsCode.Name = "textBoxPartsCode";
            this.textBoxPartsCode.TextChanged += new global::System.EventHandler(this.textBoxPartsCode_TextChanged);
            // 
            // buttonPropertyUp
            // 
            resources.ApplyResources(this.buttonPropertyUp, "buttonPropertyUp");
            this.buttonPropertyUp.ButtonImageKey = "ArrowUp";
            this.buttonPropertyUp.FlatStyle = false;
            this.buttonPropertyUp.Name = "buttonPropertyUp";
            this.buttonPropertyUp.ShowImage = true;
            this.buttonPropertyUp.ShowText = false;
            this.buttonPropertyUp.ButtonClick += new global::System.EventHandler(this.buttonPropertyUp_Click);
            // 
            // buttonPropertyDelete
            // 
            resources.ApplyResources(this.buttonPropertyDelete, "buttonPropertyDelete");
            this.buttonPropertyDelete.Name = "buttonPropertyDelete";
            this.buttonPropertyDelete.UseVisualStyleBackColor = true;
            this.buttonPropertyDelete.Click += new global::System.EventHandler(this.buttonPropertyDelete_Click);
            // 
            // buttonPropertyEdit
            // 
            resources.ApplyResources(this.buttonPropertyEdit, "buttonPropertyEdit");
            this.buttonPropertyEdit.Name = "buttonPropertyEdit";
            this.buttonPropertyEdit.UseVisualStyleBackColor = true;
            this.buttonPropertyEdit.Click += new global::System.EventHandler(this.buttonPropertyEdit_Click);
            // 
            // buttonPropertyAdd
            // 
            resources.ApplyResources(this.buttonPropertyAdd, "buttonPropertyAdd");
            this.buttonPropertyAdd.Name = "buttonPropertyAdd";
            this.buttonPropertyAdd.UseVisualStyleBackColor = true;
            this.buttonPropertyAdd.Click += new global::System.EventHandler(this.buttonPropertyAdd_Click);
            // 
            // dataGridViewProperty
            // 
            this.dataGridViewProperty.AllowDrop = true;
            this.dataGridViewProperty.AllowUserToAddRows = false;
            this.dataGridViewProperty.AllowUserToDeleteRows = false;
            this.dataGridViewProperty.AllowUserToResizeRows = false;
            this.dataGridViewProperty.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewProperty.Columns.AddRange(new global::System.Windows.Forms.DataGridViewColumn[] {
            this.Column3,
            this.Column5,
            this.Column2,
            this.Column4,
            this.Column8,
            this.Column6});
            this.dataGridViewProperty.DisplayDisabled = false;
            this.dataGridViewProperty.EnabledRowsMoveInsertByDragDrop = true;
            resources.ApplyResources(this.dataGridViewProperty, "dataGridViewProperty");
            this.dataGridViewProperty.MultiSelect = false;
            this.dataGridViewProperty.Name = "dataGridViewProperty";
            this.dataGridViewProperty.RowHeadersVisible = false;
            this.dataGridViewProperty.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.dataGridViewProperty.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridViewProperty.CellEndEdit += new global::System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewProperty_CellEndEdit);
            this.dataGridViewProperty.CellMouseClick += new global::System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridViewProperty_CellMouseClick);
            this.dataGridViewProperty.CellMouseDoubleClick += new global::System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewProperty_CellMouseDoubleClick);
            this.dataGridViewProperty.CellMouseLeave += new global::System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewProperty_CellMouseLeave);
            this.dataGridViewProperty.CellMouseMove += new global::System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridViewProperty_CellMouseMove);
            this.dataGridViewProperty.CellPainting += new global::System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.DataGridViewProperty_CellPainting);
            this.dataGridViewProperty.CellValueChanged += new global::System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewProperty_CellValueChanged);
            this.dataGridViewProperty.SelectionChanged += new global::System.EventHandler(this.dataGridViewProperty_SelectionChanged);
            // 
            // Column3
            // 
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            // 
            // Column5
            // 
            resources.ApplyResources(this.Column5, "Column5");
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            // 
            // Column2
            // 
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column4
            // 
            this.Column4.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column4, "Column4");
            this.Column4.Name = "Column4";
            this.Column4.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column8
            // 
            resources.ApplyResources(this.Column8, "Column8");
            this.Column8.Name = "Column8";
            this.Column8.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column6
            // 
            this.Column6.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column6, "Column6");
            this.Column6.Name = "Column6";
            this.Column6.ReadOnly = true;
            this.Column6.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.dataGridViewChain);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // dataGridViewChain
            // 
            this.dataGridViewChain.AllowUserToAddRows = false;
            this.dataGridViewChain.AllowUserToDeleteRows = false;
            this.dataGridViewChain.AllowUserToResizeRows = false;
            this.dataGridViewChain.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewChain.Columns.AddRange(new global::System.Windows.Forms.DataGridViewColumn[] {
            this.Column7,
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2});
            this.dataGridViewChain.DisplayDisabled = false;
            resources.ApplyResources(this.dataGridViewChain, "dataGridViewChain");
            this.dataGridViewChain.MultiSelect = false;
            this.dataGridViewChain.Name = "dataGridViewChain";
            this.dataGridViewChain.RowHeadersVisible = false;
            this.dataGridViewChain.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.dataGridViewChain.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridViewChain.CellValueChanged += new global::System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewChain_CellValueChanged);
            // 
            // Column7
            // 
            resources.ApplyResources(this.Column7, "Column7");
            this.Column7.Name = "Column7";
            this.Column7.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn1.FillWeight = 150F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // tabPageOther
            // 
            this.tabPageOther.Controls.Add(this.groupBox3);
            resources.ApplyResources(this.tabPageOther, "tabPageOther");
            this.tabPageOther.Name = "tabPageOther";
            this.tabPageOther.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.textBoxGroupType);
            this.groupBox3.Controls.Add(this.comboBoxGroupType);
            this.groupBox3.Controls.Add(this.radioButtonAggregate);
            this.groupBox3.Controls.Add(this.radioButtonNonAggregate);
            this.groupBox3.Controls.Add(this.comboBoxGroup1);
            this.groupBox3.Controls.Add(this.comboBoxGroup2);
            this.groupBox3.Controls.Add(this.comboBoxGroup3);
            this.groupBox3.Controls.Add(this.labelPartsNo);
            this.groupBox3.Controls.Add(this.labelPartsName);
            this.groupBox3.Controls.Add(this.labelPartsNameTitle);
            this.groupBox3.Controls.Add(this.labelPartsNoTitle);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // textBoxGroupType
            // 
            resources.ApplyResources(this.textBoxGroupType, "textBoxGroupType");
            this.textBoxGroupType.MaxLength = 32766;
            this.textBoxGroupType.Name = "textBoxGroupType";
            this.textBoxGroupType.ReadOnly = true;
            // 
            // comboBoxGroupType
            // 
            resources.ApplyResources(this.comboBoxGroupType, "comboBoxGroupType");
            this.comboBoxGroupType.MaxLength = 32766;
            this.comboBoxGroupType.Name = "comboBoxGroupType";
            this.comboBoxGroupType.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxGroupType.SelectedIndexChanged += new global::System.EventHandler(this.comboBoxGroupType_SelectedIndexChanged);
            // 
            // radioButtonAggregate
            // 
            resources.ApplyResources(this.radioButtonAggregate, "radioButtonAggregate");
            this.radioButtonAggregate.Checked = true;
            this.radioButtonAggregate.Name = "radioButtonAggregate";
            this.radioButtonAggregate.TabStop = true;
            this.radioButtonAggregate.UseVisualStyleBackColor = true;
            // 
            // radioButtonNonAggregate
            // 
            resources.ApplyResources(this.radioButtonNonAggregate, "radioButtonNonAggregate");
            this.radioButtonNonAggregate.Name = "radioButtonNonAggregate";
            this.radioButtonNonAggregate.UseVisualStyleBackColor = true;
            this.radioButtonNonAggregate.CheckedChanged += new global::System.EventHandler(this.radioButtonNonAggregate_CheckedChanged);
            // 
            // comboBoxGroup1
            // 
            resources.ApplyResources(this.comboBoxGroup1, "comboBoxGroup1");
            this.comboBoxGroup1.MaxLength = 32766;
            this.comboBoxGroup1.Name = "comboBoxGroup1";
            this.comboBoxGroup1.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxGroup1.TextChanged += new global::System.EventHandler(this.comboBoxGroup1_TextChanged);
            // 
            // comboBoxGroup2
            // 
            resources.ApplyResources(this.comboBoxGroup2, "comboBoxGroup2");
            this.comboBoxGroup2.MaxLength = 32766;
            this.comboBoxGroup2.Name = "comboBoxGroup2";
            this.comboBoxGroup2.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxGroup2.TextChanged += new global::System.EventHandler(this.comboBoxGroup2_TextChanged);
            // 
            // comboBoxGroup3
            // 
            resources.ApplyResources(this.comboBoxGroup3, "comboBoxGroup3");
            this.comboBoxGroup3.MaxLength = 32766;
            this.comboBoxGroup3.Name = "comboBoxGroup3";
            this.comboBoxGroup3.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxGroup3.TextChanged += new global::System.EventHandler(this.comboBoxGroup3_TextChanged);
            // 
            // labelPartsNo
            // 
            resources.ApplyResources(this.labelPartsNo, "labelPartsNo");
            this.labelPartsNo.AutoEllipsis = true;
            this.labelPartsNo.Name = "labelPartsNo";
            // 
            // labelPartsName
            // 
            resources.ApplyResources(this.labelPartsName, "labelPartsName");
            this.labelPartsName.AutoEllipsis = true;
            this.labelPartsName.Name = "labelPartsName";
            // 
            // labelPartsNameTitle
            // 
            resources.ApplyResources(this.labelPartsNameTitle, "labelPartsNameTitle");
            this.labelPartsNameTitle.Name = "labelPartsNameTitle";
            // 
            // labelPartsNoTitle
            // 
            resources.ApplyResources(this.labelPartsNoTitle, "labelPartsNoTitle");
            this.labelPartsNoTitle.Name = "labelPartsNoTitle";
            // 
            // tabPageElectricAttribute
            // 
            this.tabPageElectricAttribute.Controls.Add(this.valueBoxElOpeRatedCurrent);
            this.tabPageElectricAttribute.Controls.Add(this.valueBoxElStartMethod);
            this.tabPageElectricAttribute.Controls.Add(this.valueBoxElConstructionSection);
            this.tabPageElectricAttribute.Controls.Add(this.valueBoxElOpeMaxCurrent);
            this.tabPageElectricAttribute.Controls.Add(this.valueBoxElVoltage);
            this.tabPageElectricAttribute.Controls.Add(this.valueBoxElPhase);
            this.tabPageElectricAttribute.Controls.Add(this.checkBoxIsAutoOffsetForElectricWire);
            this.tabPageElectricAttribute.Controls.Add(this.checkBoxMoveWithWire);
            this.tabPageElectricAttribute.Controls.Add(this.valueBoxElLoadCapacityVA);
            this.tabPageElectricAttribute.Controls.Add(this.valueBoxElLoadCapacityKW);
            this.tabPageElectricAttribute.Controls.Add(this.valueBoxElExtraLength);
            this.tabPageElectricAttribute.Controls.Add(this.flatComboBoxUseElLoadCapacityKVA);
            this.tabPageElectricAttribute.Controls.Add(this.flatComboBoxUseElLoadCapacityW);
            resources.ApplyResources(this.tabPageElectricAttribute, "tabPageElectricAttribute");
            this.tabPageElectricAttribute.Name = "tabPageElectricAttribute";
            this.tabPageElectricAttribute.UseVisualStyleBackColor = true;
            // 
            // valueBoxElOpeRatedCurrent
            // 
            resources.ApplyResources(this.valueBoxElOpeRatedCurrent, "valueBoxElOpeRatedCurrent");
            this.valueBoxElOpeRatedCurrent.Name = "valueBoxElOpeRatedCurrent";
            this.valueBoxElOpeRatedCurrent.OwnerDropDown = true;
            this.valueBoxElOpeRatedCurrent.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            this.valueBoxElOpeRatedCurrent.ValueChanged += new global::System.EventHandler(this.ValueBoxElOpeRatedCurrent_ValueChanged);
            // 
            // valueBoxElStartMethod
            // 
            resources.ApplyResources(this.valueBoxElStartMethod, "valueBoxElStartMethod");
            this.valueBoxElStartMethod.Name = "valueBoxElStartMethod";
            this.valueBoxElStartMethod.OwnerDropDown = true;
            this.valueBoxElStartMethod.ValueChanged += new global::System.EventHandler(this.ValueBoxElStartMethod_ValueChanged);
            // 
            // valueBoxElConstructionSection
            // 
            resources.ApplyResources(this.valueBoxElConstructionSection, "valueBoxElConstructionSection");
            this.valueBoxElConstructionSection.Name = "valueBoxElConstructionSection";
            this.valueBoxElConstructionSection.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.valueBoxElConstructionSection.ValueChanged += new global::System.EventHandler(this.ValueBoxElConstructionSection_ValueChanged);
            // 
            // valueBoxElOpeMaxCurrent
            // 
            resources.ApplyResources(this.valueBoxElOpeMaxCurrent, "valueBoxElOpeMaxCurrent");
            this.valueBoxElOpeMaxCurrent.Name = "valueBoxElOpeMaxCurrent";
            this.valueBoxElOpeMaxCurrent.OwnerDropDown = true;
            this.valueBoxElOpeMaxCurrent.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            this.valueBoxElOpeMaxCurrent.ValueChanged += new global::System.EventHandler(this.ValueBoxElOpeMaxCurrent_ValueChanged);
            // 
            // valueBoxElVoltage
            // 
            resources.ApplyResources(this.valueBoxElVoltage, "valueBoxElVoltage");
            this.valueBoxElVoltage.Name = "valueBoxElVoltage";
            this.valueBoxElVoltage.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.valueBoxElVoltage.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            this.valueBoxElVoltage.ValueChanged += new global::System.EventHandler(this.ValueBoxElVoltage_ValueChanged);
            // 
            // valueBoxElPhase
            // 
            resources.ApplyResources(this.valueBoxElPhase, "valueBoxElPhase");
            this.valueBoxElPhase.Name = "valueBoxElPhase";
            this.valueBoxElPhase.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.valueBoxElPhase.ValueChanged += new global::System.EventHandler(this.ValueBoxElPhase_ValueChanged);
            // 
            // checkBoxIsAutoOffsetForElectricWire
            // 
            resources.ApplyResources(this.checkBoxIsAutoOffsetForElectricWire, "checkBoxIsAutoOffsetForElectricWire");
            this.checkBoxIsAutoOffsetForElectricWire.Name = "checkBoxIsAutoOffsetForElectricWire";
            this.checkBoxIsAutoOffsetForElectricWire.UseVisualStyleBackColor = true;
            this.checkBoxIsAutoOffsetForElectricWire.CheckedChanged += new global::System.EventHandler(this.CheckBoxIsAutoOffsetForElectricWire_CheckedChanged);
            // 
            // checkBoxMoveWithWire
            // 
            resources.ApplyResources(this.checkBoxMoveWithWire, "checkBoxMoveWithWire");
            this.checkBoxMoveWithWire.Name = "checkBoxMoveWithWire";
            this.checkBoxMoveWithWire.UseVisualStyleBackColor = true;
            this.checkBoxMoveWithWire.CheckedChanged += new global::System.EventHandler(this.CheckBoxMoveWithWire_CheckedChanged);
            // 
            // valueBoxElLoadCapacityVA
            // 
            resources.ApplyResources(this.valueBoxElLoadCapacityVA, "valueBoxElLoadCapacityVA");
            this.valueBoxElLoadCapacityVA.Name = "valueBoxElLoadCapacityVA";
            this.valueBoxElLoadCapacityVA.OwnerDropDown = true;
            this.valueBoxElLoadCapacityVA.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            this.valueBoxElLoadCapacityVA.ValueChanged += new global::System.EventHandler(this.ValueBoxElLoadCapacityVA_ValueChanged);
            // 
            // valueBoxElLoadCapacityKW
            // 
            resources.ApplyResources(this.valueBoxElLoadCapacityKW, "valueBoxElLoadCapacityKW");
            this.valueBoxElLoadCapacityKW.Name = "valueBoxElLoadCapacityKW";
            this.valueBoxElLoadCapacityKW.OwnerDropDown = true;
            this.valueBoxElLoadCapacityKW.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            this.valueBoxElLoadCapacityKW.ValueChanged += new global::System.EventHandler(this.ValueBoxElLoadCapacityKW_ValueChanged);
            // 
            // valueBoxElExtraLength
            // 
            resources.ApplyResources(this.valueBoxElExtraLength, "valueBoxElExtraLength");
            this.valueBoxElExtraLength.Name = "valueBoxElExtraLength";
            this.valueBoxElExtraLength.OwnerDropDown = true;
            this.valueBoxElExtraLength.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            this.valueBoxElExtraLength.ValueChanged += new global::System.EventHandler(this.ValueBoxElExtraLength_ValueChanged);
            // 
            // flatComboBoxUseElLoadCapacityKVA
            // 
            resources.ApplyResources(this.flatComboBoxUseElLoadCapacityKVA, "flatComboBoxUseElLoadCapacityKVA");
            this.flatComboBoxUseElLoadCapacityKVA.ItemImageKeyArray = new string[0];
            this.flatComboBoxUseElLoadCapacityKVA.ItemWidth = 60;
            this.flatComboBoxUseElLoadCapacityKVA.Name = "flatComboBoxUseElLoadCapacityKVA";
            this.flatComboBoxUseElLoadCapacityKVA.Selected = 0;
            this.flatComboBoxUseElLoadCapacityKVA.SelectedChanged += new global::System.EventHandler(this.FlatComboBoxUseElLoadCapacityKVA_SelectedChanged);
            // 
            // flatComboBoxUseElLoadCapacityW
            // 
            resources.ApplyResources(this.flatComboBoxUseElLoadCapacityW, "flatComboBoxUseElLoadCapacityW");
            this.flatComboBoxUseElLoadCapacityW.ItemImageKeyArray = new string[0];
            this.flatComboBoxUseElLoadCapacityW.ItemWidth = 60;
            this.flatComboBoxUseElLoadCapacityW.Name = "flatComboBoxUseElLoadCapacityW";
            this.flatComboBoxUseElLoadCapacityW.Selected = 1;
            this.flatComboBoxUseElLoadCapacityW.SelectedChanged += new global::System.EventHandler(this.FlatComboBoxUseElLoadCapacityW_SelectedChanged);
            // 
            // tabPageLightData
            // 
            resources.ApplyResources(this.tabPageLightData, "tabPageLightData");
            this.tabPageLightData.Name = "tabPageLightData";
            this.tabPageLightData.UseVisualStyleBackColor = true;
            // 
            // textBoxPartsName
            // 
            resources.ApplyResources(this.textBoxPartsName, "textBoxPartsName");
            this.textBoxPartsName.MaxLength = 32766;
            this.textBoxPartsName.Name = "textBoxPartsName";
            this.textBoxPartsName.TextChanged += new global::System.EventHandler(this.textBoxPartsName_TextChanged);
            // 
            // textBoxPartsNo
            // 
            resources.ApplyResources(this.textBoxPartsNo, "textBoxPartsNo");
            this.textBoxPartsNo.MaxLength = 32766;
            this.textBoxPartsNo.Name = "textBoxPartsNo";
            this.textBoxPartsNo.TextChanged += new global::System.EventHandler(this.textBoxPartsNo_TextChanged);
            // 
            // buttonItemDataReset
            // 
            resources.ApplyResources(this.buttonItemDataReset, "buttonItemDataReset");
            this.buttonItemDataReset.Name = "buttonItemDataReset";
            this.buttonItemDataReset.UseVisualStyleBackColor = true;
            this.buttonItemDataReset.Click += new global::System.EventHandler(this.buttonItemDataReset_Click);
            // 
            // buttonParamEdit
            // 
            resources.ApplyResources(this.buttonParamEdit, "buttonParamEdit");
            this.buttonParamEdit.Name = "buttonParamEdit";
            this.buttonParamEdit.UseVisualStyleBackColor = true;
            this.buttonParamEdit.Click += new global::System.EventHandler(this.buttonParamEdit_Click);
            // 
            // buttonParamAdd
            // 
            resources.ApplyResources(this.buttonParamAdd, "buttonParamAdd");
            this.buttonParamAdd.Name = "buttonParamAdd";
            this.buttonParamAdd.UseVisualStyleBackColor = true;
            this.buttonParamAdd.Click += new global::System.EventHandler(this.buttonParamAdd_Click);
            // 
            // contextMenuStripDir
            // 
            this.contextMenuStripDir.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuDirShortcut2});
            resources.ApplyResources(this.contextMenuStripDir, "contextMenuStripDir");
            this.contextMenuStripDir.Name = "contextMenuStrip2";
            this.contextMenuStripDir.Opening += new global::System.ComponentModel.CancelEventHandler(this.contextMenuStripDir_Opening);
            // 
            // toolStripMenuDirShortcut2
            // 
            resources.ApplyResources(this.toolStripMenuDirShortcut2, "toolStripMenuDirShortcut2");
            this.toolStripMenuDirShortcut2.Name = "toolStripMenuDirShortcut2";
            this.toolStripMenuDirShortcut2.Click += new global::System.EventHandler(this.toolStripMenuDirShortcut_Click);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // contextMenuStripItem
            // 
            this.contextMenuStripItem.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemList});
            resources.ApplyResources(this.contextMenuStripItem, "contextMenuStripItem");
            this.contextMenuStripItem.Name = "contextMenuStrip3";
            this.contextMenuStripItem.Opening += new global::System.ComponentModel.CancelEventHandler(this.contextMenuStripItem_Opening);
            // 
            // toolStripMenuItemList
            // 
            resources.ApplyResources(this.toolStripMenuItemList, "toolStripMenuItemList");
            this.toolStripMenuItemList.Name = "toolStripMenuItemList";
            this.toolStripMenuItemList.Click += new global::System.EventHandler(this.toolStripMenuItemShortcut_Click);
            // 
            // contextMenuStripDirEdit
            // 
            this.contextMenuStripDirEdit.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuDirAdd,
            this.toolStripMenuDirName,
            this.toolStripMenuDirMove,
            this.toolStripMenuDirDelete,
            this.toolStripSeparator2,
            this.toolStripMenuDirShortcut});
            resources.ApplyResources(this.contextMenuStripDirEdit, "contextMenuStripDirEdit");
            this.contextMenuStripDirEdit.Name = "contextMenuStripDir";
            this.contextMenuStripDirEdit.Opening += new global::System.ComponentModel.CancelEventHandler(this.contextMenuStripDirEdit_Opening);
            // 
            // toolStripMenuDirAdd
            // 
            resources.ApplyResources(this.toolStripMenuDirAdd, "toolStripMenuDirAdd");
            this.toolStripMenuDirAdd.Name = "toolStripMenuDirAdd";
            this.toolStripMenuDirAdd.Click += new global::System.EventHandler(this.toolStripMenuDirAdd_Click);
            // 
            // toolStripMenuDirName
            // 
            resources.ApplyResources(this.toolStripMenuDirName, "toolStripMenuDirName");
            this.toolStripMenuDirName.Name = "toolStripMenuDirName";
            this.toolStripMenuDirName.Click += new global::System.EventHandler(this.toolStripMenuDirName_Click);
            // 
            // toolStripMenuDirMove
            // 
            resources.ApplyResources(this.toolStripMenuDirMove, "toolStripMenuDirMove");
            this.toolStripMenuDirMove.Name = "toolStripMenuDirMove";
            this.toolStripMenuDirMove.Click += new global::System.EventHandler(this.toolStripMenuDirMove_Click);
            // 
            // toolStripMenuDirDelete
            // 
            resources.ApplyResources(this.toolStripMenuDirDelete, "toolStripMenuDirDelete");
            this.toolStripMenuDirDelete.Name = "toolStripMenuDirDelete";
            this.toolStripMenuDirDelete.Click += new global::System.EventHandler(this.toolStripMenuDirDelete_Click);
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // toolStripMenuDirShortcut
            // 
            resources.ApplyResources(this.toolStripMenuDirShortcut, "toolStripMenuDirShortcut");
            this.toolStripMenuDirShortcut.Name = "toolStripMenuDirShortcut";
            this.toolStripMenuDirShortcut.Click += new global::System.EventHandler(this.toolStripMenuDirShortcut_Click);
            // 
            // contextMenuStripUserParts
            // 
            this.contextMenuStripUserParts.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemAdd,
            this.toolStripMenuItemCopy,
            this.toolStripMenuItemEdit,
            this.toolStripMenuItemMove,
            this.toolStripMenuItemDelete,
            this.toolStripSeparator1,
            this.toolStripMenuItemShortcut});
            resources.ApplyResources(this.contextMenuStripUserParts, "contextMenuStripUserParts");
            this.contextMenuStripUserParts.Name = "contextMenuStripItem";
            this.contextMenuStripUserParts.Opening += new global::System.ComponentModel.CancelEventHandler(this.contextMenuStripUserParts_Opening);
            // 
            // toolStripMenuItemAdd
            // 
            resources.ApplyResources(this.toolStripMenuItemAdd, "toolStripMenuItemAdd");
            this.toolStripMenuItemAdd.Name = "toolStripMenuItemAdd";
            this.toolStripMenuItemAdd.Click += new global::System.EventHandler(this.toolStripMenuItemAdd_Click);
            // 
            // toolStripMenuItemCopy
            // 
            resources.ApplyResources(this.toolStripMenuItemCopy, "toolStripMenuItemCopy");
            this.toolStripMenuItemCopy.Name = "toolStripMenuItemCopy";
            this.toolStripMenuItemCopy.Click += new global::System.EventHandler(this.toolStripMenuItemCopy_Click);
            // 
            // toolStripMenuItemEdit
            // 
            resources.ApplyResources(this.toolStripMenuItemEdit, "toolStripMenuItemEdit");
            this.toolStripMenuItemEdit.Name = "toolStripMenuItemEdit";
            this.toolStripMenuItemEdit.Click += new global::System.EventHandler(this.toolStripMenuItemEdit_Click);
            // 
            // toolStripMenuItemMove
            // 
            resources.ApplyResources(this.toolStripMenuItemMove, "toolStripMenuItemMove");
            this.toolStripMenuItemMove.Name = "toolStripMenuItemMove";
            this.toolStripMenuItemMove.Click += new global::System.EventHandler(this.toolStripMenuItemMove_Click);
            // 
            // toolStripMenuItemDelete
            // 
            resources.ApplyResources(this.toolStripMenuItemDelete, "toolStripMenuItemDelete");
            this.toolStripMenuItemDelete.Name = "toolStripMenuItemDelete";
            this.toolStripMenuItemDelete.Click += new global::System.EventHandler(this.toolStripMenuItemDelete_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // toolStripMenuItemShortcut
            // 
            resources.ApplyResources(this.toolStripMenuItemShortcut, "toolStripMenuItemShortcut");
            this.toolStripMenuItemShortcut.Name = "toolStripMenuItemShortcut";
            this.toolStripMenuItemShortcut.Click += new global::System.EventHandler(this.toolStripMenuItemShortcut_Click);
            // 
            // contextMenuStripPram
            // 
            this.contextMenuStripPram.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuPramSort,
            this.toolStripMenuPramDelete,
            this.toolStripSeparator3,
            this.toolStripMenuItemShortcut2});
            resources.ApplyResources(this.contextMenuStripPram, "contextMenuStripPram");
            this.contextMenuStripPram.Name = "contextMenuStrip3";
            this.contextMenuStripPram.Opening += new global::System.ComponentModel.CancelEventHandler(this.contextMenuStripPram_Opening);
            // 
            // toolStripMenuPramSort
            // 
            resources.ApplyResources(this.toolStripMenuPramSort, "toolStripMenuPramSort");
            this.toolStripMenuPramSort.Name = "toolStripMenuPramSort";
            this.toolStripMenuPramSort.Click += new global::System.EventHandler(this.toolStripMenuPramSort_Click);
            // 
            // toolStripMenuPramDelete
            // 
            resources.ApplyResources(this.toolStripMenuPramDelete, "toolStripMenuPramDelete");
            this.toolStripMenuPramDelete.Name = "toolStripMenuPramDelete";
            this.toolStripMenuPramDelete.Click += new global::System.EventHandler(this.toolStripMenuPramDelete_Click);
            // 
            // toolStripSeparator3
            // 
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // toolStripMenuItemShortcut2
            // 
            resources.ApplyResources(this.toolStripMenuItemShortcut2, "toolStripMenuItemShortcut2");
            this.toolStripMenuItemShortcut2.Name = "toolStripMenuItemShortcut2";
            this.toolStripMenuItemShortcut2.Click += new global::System.EventHandler(this.toolStripMenuItemShortcut_Click);
            // 
            // SpotPartsCtrlTree
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.splitContainerMainLR);
            this.Name = "SpotPartsCtrlTree";
            this.splitContainerParamImg.Panel1.ResumeLayout(false);
            this.splitContainerParamImg.Panel2.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerParamImg)).EndInit();
            this.splitContainerParamImg.ResumeLayout(false);
            this.splitContainerParamChain.Panel1.ResumeLayout(false);
            this.splitContainerParamChain.Panel1.PerformLayout();
            this.splitContainerParamChain.Panel2.ResumeLayout(false);
            this.splitContainerParamChain.Panel2.PerformLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerParamChain)).EndInit();
            this.splitContainerParamChain.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBoxParam)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.dataGridViewParam)).EndInit();
            this.splitContainerMainLR.Panel1.ResumeLayout(false);
            this.splitContainerMainLR.Panel2.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerMainLR)).EndInit();
            this.splitContainerMainLR.ResumeLayout(false);
            this.splitContainerMainTree.Panel1.ResumeLayout(false);
            this.splitContainerMainTree.Panel2.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerMainTree)).EndInit();
            this.splitContainerMainTree.ResumeLayout(false);
            this.buttonSplitContainer.Panel1.ResumeLayout(false);
            this.buttonSplitContainer.Panel2.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.buttonSplitContainer)).EndInit();
            this.buttonSplitContainer.ResumeLayout(false);
            this.mainBorderPanel1.ResumeLayout(false);
            this.splitContainerEditFolder.Panel1.ResumeLayout(false);
            this.splitContainerEditFolder.Panel2.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerEditFolder)).EndInit();
            this.splitContainerEditFolder.ResumeLayout(false);
            this.mainBorderPanel2.ResumeLayout(false);
            this.splitContainerEditItem.Panel1.ResumeLayout(false);
            this.splitContainerEditItem.Panel2.ResumeLayout(false);
            this.splitContainerEditItem.Panel2.PerformLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerEditItem)).EndInit();
            this.splitContainerEditItem.ResumeLayout(false);
            this.splitContainerSingle.Panel1.ResumeLayout(false);
            this.splitContainerSingle.Panel2.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerSingle)).EndInit();
            this.splitContainerSingle.ResumeLayout(false);
            this.splitContainerSize.Panel1.ResumeLayout(false);
            this.splitContainerSize.Panel2.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerSize)).EndInit();
            this.splitContainerSize.ResumeLayout(false);
            this.splitContainerPolyName.Panel1.ResumeLayout(false);
            this.splitContainerPolyName.Panel2.ResumeLayout(false);
            this.splitContainerPolyName.Panel2.PerformLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerPolyName)).EndInit();
            this.splitContainerPolyName.ResumeLayout(false);
            this.splitContainerMasterReset.Panel1.ResumeLayout(false);
            this.splitContainerMasterReset.Panel2.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerMasterReset)).EndInit();
            this.splitContainerMasterReset.ResumeLayout(false);
            this.splitContainerMaster.Panel1.ResumeLayout(false);
            this.splitContainerMaster.Panel2.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerMaster)).EndInit();
            this.splitContainerMaster.ResumeLayout(false);
            this.tabControlView.ResumeLayout(false);
            this.tabPagePram.ResumeLayout(false);
            this.tabPagePreview.ResumeLayout(false);
            this.splitContainerPreview.Panel1.ResumeLayout(false);
            this.splitContainerPreview.Panel2.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerPreview)).EndInit();
            this.splitContainerPreview.ResumeLayout(false);
            this.borderPanel1.ResumeLayout(false);
            this.panelImg1.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBoxImg1)).EndInit();
            this.borderPanel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panelImg2.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBoxImg2)).EndInit();
            this.tabPageProperty.ResumeLayout(false);
            this.splitContainerPropty.Panel1.ResumeLayout(false);
            this.splitContainerPropty.Panel2.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerPropty)).EndInit();
            this.splitContainerPropty.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.dataGridViewProperty)).EndInit();
            this.groupBox2.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.dataGridViewChain)).EndInit();
            this.tabPageOther.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.tabPageElectricAttribute.ResumeLayout(false);
            this.contextMenuStripDir.ResumeLayout(false);
            this.contextMenuStripItem.ResumeLayout(false);
            this.contextMenuStripDirEdit.ResumeLayout(false);
            this.contextMenuStripUserParts.ResumeLayout(false);
            this.contextMenuStripPram.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private SplitContainer splitContainerParamImg;
        private SplitContainer splitContainerParamChain;
        private System.Windows.Forms.PictureBox pictureBoxParam;
        private System.Windows.Forms.TextBox textBoxPrmImg;
        private System.Windows.Forms.RadioButton radioButtonParamImgChain;
        private System.Windows.Forms.RadioButton radioButtonParamImgShape;
        private DataGridView dataGridViewParam;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnParamName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnParamValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnParamValueBuf;
        private global::ValleLia.Forms.Controls.SplitContainer splitContainerMainLR;
        private global::System.Windows.Forms.Button buttonFind;
        private global::ValleLia.Forms.Controls.SplitContainer splitContainerMainTree;
        private global::ValleLia.Forms.Controls.SplitContainer buttonSplitContainer;
        private global::System.Windows.Forms.Panel mainBorderPanel1;
        private global::ValleLia.Forms.Controls.SplitContainer splitContainerEditFolder;
        private SpotPartsTreeControl treeView;
        private global::ValleLia.Forms.Controls.FlatButton buttonFolderDown;
        private global::System.Windows.Forms.Button buttonFolderAdd;
        private global::ValleLia.Forms.Controls.FlatButton buttonFolderUp;
        private global::ValleLia.Forms.Controls.FlatButton buttonMinus;
        private global::ValleLia.Forms.Controls.FlatButton buttonPlus;
        private global::System.Windows.Forms.Panel mainBorderPanel2;
        private global::ValleLia.Forms.Controls.SplitContainer splitContainerEditItem;
        private global::ValleLia.Forms.Controls.SplitContainer splitContainerSingle;
        private global::System.Windows.Forms.RadioButton radioButtonDouble;
        private global::System.Windows.Forms.RadioButton radioButtonSingle;
        private global::ValleLia.Forms.Controls.SplitContainer splitContainerSize;
        private global::System.Windows.Forms.CheckBox checkBoxChangeSizeForEdit;
        private global::System.Windows.Forms.CheckBox checkBoxChangeSize;
        private global::ValleLia.Forms.Controls.SplitContainer splitContainerPolyName;
        private global::ValleLia.Forms.Controls.ListBox listBoxPartsItem;
        private global::System.Windows.Forms.Label labelPolyName;
        private global::System.Windows.Forms.Button buttonSort;
        private global::System.Windows.Forms.Label labelFullID;
        private global::System.Windows.Forms.Button buttonItemAdd;
        private global::ValleLia.Forms.Controls.SplitContainer splitContainerMasterReset;
        private global::ValleLia.Forms.Controls.SplitContainer splitContainerMaster;
        private global::System.Windows.Forms.TabControl tabControlView;
        private global::System.Windows.Forms.TabPage tabPagePram;
        private global::System.Windows.Forms.TabPage tabPagePreview;
        private global::System.Windows.Forms.CheckBox checkBoxHidden;
        private global::ValleLia.Forms.Controls.SplitContainer splitContainerPreview;
        private global::System.Windows.Forms.Panel borderPanel1;
        private global::System.Windows.Forms.Label mixiedSelectionLabel1;
        private global::System.Windows.Forms.Panel panelImg1;
        private global::ValleLia.Forms.Controls.FlatButton buttonAxisL;
        private global::ValleLia.Forms.Controls.FlatButton buttonAxisT;
        private global::ValleLia.Forms.Controls.FlatButton buttonAxisR;
        private global::ValleLia.Forms.Controls.FlatButton buttonAxisB;
        private global::ValleLia.Forms.Controls.FlatButton buttonRotateL1;
        private global::ValleLia.Forms.Controls.FlatButton buttonRotateR;
        private global::ValleLia.Forms.Controls.FlatButton buttonRotateR1;
        private global::ValleLia.Forms.Controls.FlatButton buttonRotateL;
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlinePith;
        private global::System.Windows.Forms.Button buttonReset;
        private global::System.Windows.Forms.PictureBox pictureBoxImg1;
        private global::System.Windows.Forms.Panel borderPanel2;
        private global::System.Windows.Forms.Panel panel1;
        private global::System.Windows.Forms.Panel panelImg2;
        private global::System.Windows.Forms.Label mixiedSelectionLabel2;
        private global::System.Windows.Forms.PictureBox pictureBoxImg2;
        private global::ValleLia.Forms.Controls.FlatButton buttonSymbolRatio;
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxView;
        private global::System.Windows.Forms.TabPage tabPageProperty;
        private global::ValleLia.Forms.Controls.SplitContainer splitContainerPropty;
        private global::System.Windows.Forms.GroupBox groupBox1;
        private global::System.Windows.Forms.Label labelStem;
        private global::System.Windows.Forms.Label labelStemTitle;
        private global::ValleLia.Forms.Controls.FlatButton buttonPropertyDown;
        private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxPartsSubCode;
        private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxPartsCode;
        private global::ValleLia.Forms.Controls.FlatButton buttonPropertyUp;
        private global::System.Windows.Forms.Button buttonPropertyDelete;
        private global::System.Windows.Forms.Button buttonPropertyEdit;
        private global::System.Windows.Forms.Button buttonPropertyAdd;
        private DataGridView dataGridViewProperty;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column8;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column6;
        private global::System.Windows.Forms.GroupBox groupBox2;
        private DataGridView dataGridViewChain;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column7;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private global::System.Windows.Forms.TabPage tabPageOther;
        private global::System.Windows.Forms.GroupBox groupBox3;
        private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxGroupType;
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxGroupType;
        private global::System.Windows.Forms.RadioButton radioButtonAggregate;
        private global::System.Windows.Forms.RadioButton radioButtonNonAggregate;
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxGroup1;
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxGroup2;
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxGroup3;
        private global::System.Windows.Forms.Label labelPartsNo;
        private global::System.Windows.Forms.Label labelPartsName;
        private global::System.Windows.Forms.Label labelPartsNameTitle;
        private global::System.Windows.Forms.Label labelPartsNoTitle;
        private global::System.Windows.Forms.TabPage tabPageElectricAttribute;
        private global::ValleLia.Forms.Controls.ValueBox valueBoxElOpeRatedCurrent;
        private global::ValleLia.Forms.Controls.ValueBox valueBoxElStartMethod;
        private global::ValleLia.Forms.Controls.ValueBox valueBoxElConstructionSection;
        private global::ValleLia.Forms.Controls.ValueBox valueBoxElOpeMaxCurrent;
        private global::ValleLia.Forms.Controls.ValueBox valueBoxElVoltage;
        private global::ValleLia.Forms.Controls.ValueBox valueBoxElPhase;
        private global::System.Windows.Forms.CheckBox checkBoxIsAutoOffsetForElectricWire;
        private global::System.Windows.Forms.CheckBox checkBoxMoveWithWire;
        private global::ValleLia.Forms.Controls.ValueBox valueBoxElLoadCapacityVA;
        private global::ValleLia.Forms.Controls.ValueBox valueBoxElLoadCapacityKW;
        private global::ValleLia.Forms.Controls.ValueBox valueBoxElExtraLength;
        private global::ValleLia.Forms.Controls.FlatComboBox flatComboBoxUseElLoadCapacityKVA;
        private global::ValleLia.Forms.Controls.FlatComboBox flatComboBoxUseElLoadCapacityW;
        private global::System.Windows.Forms.TabPage tabPageLightData;
        private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxPartsName;
        private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxPartsNo;
        private global::System.Windows.Forms.Button buttonItemDataReset;
        private global::System.Windows.Forms.Button buttonParamEdit;
        private global::System.Windows.Forms.Button buttonParamAdd;
        
        private global::System.Windows.Forms.ContextMenuStrip contextMenuStripDir;
        private global::System.Windows.Forms.ToolStripMenuItem toolStripMenuDirShortcut2;
        private global::System.Windows.Forms.ColumnHeader columnHeader1;
        private global::System.Windows.Forms.ContextMenuStrip contextMenuStripItem;
        private global::System.Windows.Forms.ToolStripMenuItem toolStripMenuItemList;
        private global::System.Windows.Forms.ContextMenuStrip contextMenuStripDirEdit;
        private global::System.Windows.Forms.ToolStripMenuItem toolStripMenuDirAdd;
        private global::System.Windows.Forms.ToolStripMenuItem toolStripMenuDirName;
        private global::System.Windows.Forms.ToolStripMenuItem toolStripMenuDirMove;
        private global::System.Windows.Forms.ToolStripMenuItem toolStripMenuDirDelete;
        private global::System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private global::System.Windows.Forms.ToolStripMenuItem toolStripMenuDirShortcut;
        private global::System.Windows.Forms.ContextMenuStrip contextMenuStripUserParts;
        private global::System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAdd;
        private global::System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCopy;
        private global::System.Windows.Forms.ToolStripMenuItem toolStripMenuItemEdit;
        private global::System.Windows.Forms.ToolStripMenuItem toolStripMenuItemMove;
        private global::System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDelete;
        private global::System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private global::System.Windows.Forms.ToolStripMenuItem toolStripMenuItemShortcut;
        private global::System.Windows.Forms.ContextMenuStrip contextMenuStripPram;
        private global::System.Windows.Forms.ToolStripMenuItem toolStripMenuPramSort;
        private global::System.Windows.Forms.ToolStripMenuItem toolStripMenuPramDelete;
        private global::System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private global::System.Windows.Forms.ToolStripMenuItem toolStripMenuItemShortcut2;

        #endregion
    }
}
