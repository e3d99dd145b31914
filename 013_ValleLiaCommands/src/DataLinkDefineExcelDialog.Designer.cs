using System;
using System.Windows.Forms;

namespace ValleLia.Commands
{
    public partial class DataLinkDefineExcelDialog : System.Windows.Forms.Form, ValleLia.Tools.IHelpTopic, ValleLia.Forms.IMoveFocusByEnterKey
    {
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataLinkDefineExcelDialog));
            this.splitContainer = new ValleLia.Forms.Controls.SplitContainer();
            this.buttonItemSpuit = new ValleLia.Forms.Controls.FlatButton();
            this.buttonItemDown = new ValleLia.Forms.Controls.FlatButton();
            this.buttonItemUp = new ValleLia.Forms.Controls.FlatButton();
            this.buttonItemDelete = new ValleLia.Forms.Controls.FlatButton();
            this.buttonItemEdit = new ValleLia.Forms.Controls.FlatButton();
            this.buttonItemAdd = new ValleLia.Forms.Controls.FlatButton();
            this.buttonItemAddFromList = new ValleLia.Forms.Controls.FlatButton();
            this.panelSplit1 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelCount = new ValleLia.Forms.Controls.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.flatButtonOrder = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonKey = new ValleLia.Forms.Controls.FlatButton();
            this.searchEntityIncrementPanel = new System.Windows.Forms.Panel();
            this.buttonDecrement = new System.Windows.Forms.Button();
            this.searchEntityCount = new System.Windows.Forms.Label();
            this.buttonIncrement = new System.Windows.Forms.Button();
            this.dataGridViewResult = new ValleLia.Forms.Controls.DataGridView();
            this.ColumnKey = new System.Windows.Forms.DataGridViewImageColumn();
            this.ColumnCell = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnCategory = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panelSearch = new System.Windows.Forms.Panel();
            this.flatButtonSearch = new ValleLia.Forms.Controls.FlatButton();
            this.comboBoxSearchMethod = new ValleLia.Forms.Controls.ValueBox();
            this.flatButtonTerget = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonKeyword = new ValleLia.Forms.Controls.FlatButton();
            this.textBoxSearchWord = new ValleLia.Forms.Controls.ValueBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.flatButtonChartSetting = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonHiddenCells = new ValleLia.Forms.Controls.FlatButton();
            this.labelOperationMsg = new System.Windows.Forms.Label();
            this.panelDir = new System.Windows.Forms.Panel();
            this.radioButtonHorizontalDir = new ValleLia.Forms.Controls.FlatRadioButton();
            this.labelDir = new System.Windows.Forms.Label();
            this.radioButtonVerticalDir = new ValleLia.Forms.Controls.FlatRadioButton();
            this.spreadsheetGearView = new DataLinkSpreadsheetGearView();
            this.buttonClear = new System.Windows.Forms.Button();
            this.buttonFlushCellRange = new System.Windows.Forms.Button();
            this.buttonRemoveAttrItem = new System.Windows.Forms.Button();
            this.helpIconType = new ValleLia.Forms.Controls.HelpIcon();
            this.buttonSettingCopy = new System.Windows.Forms.Button();
            this.buttonCellRange = new System.Windows.Forms.Button();
            this.dropDownButtonOption = new ValleLia.Forms.Controls.FlatButton();
            this.panelZoom = new System.Windows.Forms.Panel();
            this.flatButtonValue = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonZoomDown = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonZoomUp = new ValleLia.Forms.Controls.FlatButton();
            this.trackBarZoom = new System.Windows.Forms.TrackBar();
            this.flatComboBoxTypes = new ValleLia.Forms.Controls.FlatComboBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.panelSplit1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.searchEntityIncrementPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewResult)).BeginInit();
            this.panelSearch.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.panelDir.SuspendLayout();
            this.panelZoom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarZoom)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer.Name = "splitContainer";

            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.BackColor = System.Drawing.SystemColors.Control;
            
            this.splitContainer.Panel1.Controls.Add(this.buttonItemSpuit);
            this.splitContainer.Panel1.Controls.Add(this.buttonItemDown);
            this.splitContainer.Panel1.Controls.Add(this.buttonItemUp);
            this.splitContainer.Panel1.Controls.Add(this.buttonItemDelete);
            this.splitContainer.Panel1.Controls.Add(this.buttonItemEdit);
            this.splitContainer.Panel1.Controls.Add(this.buttonItemAdd);
            this.splitContainer.Panel1.Controls.Add(this.buttonItemAddFromList);
            this.splitContainer.Panel1.Controls.Add(this.panelSplit1);
            this.splitContainer.Panel1.Controls.Add(this.searchEntityIncrementPanel);
            this.splitContainer.Panel1.Controls.Add(this.dataGridViewResult);
            this.splitContainer.Panel1.Controls.Add(this.panelSearch);
            this.splitContainer.Panel1.SizeChanged += new EventHandler(SplitContainer_Panel1_SizeChanged);
            
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer.Panel2.Controls.Add(this.flatButtonChartSetting);
            this.splitContainer.Panel2.Controls.Add(this.flatButtonHiddenCells);
            this.splitContainer.Panel2.Controls.Add(this.labelOperationMsg);
            this.splitContainer.Panel2.Controls.Add(this.panelDir);
            this.splitContainer.Panel2.Controls.Add(this.spreadsheetGearView);
            this.splitContainer.Panel2.Controls.Add(this.buttonClear);
            this.splitContainer.Panel2.Controls.Add(this.buttonFlushCellRange);
            this.splitContainer.Panel2.Controls.Add(this.buttonRemoveAttrItem);
            this.splitContainer.Panel2.Controls.Add(this.helpIconType);
            this.splitContainer.Panel2.Controls.Add(this.buttonSettingCopy);
            this.splitContainer.Panel2.Controls.Add(this.buttonCellRange);
            this.splitContainer.Panel2.Controls.Add(this.dropDownButtonOption);
            this.splitContainer.Panel2.Controls.Add(this.panelZoom);
            this.splitContainer.Panel2.Controls.Add(this.flatComboBoxTypes);
            // 
            // buttonItemSpuit
            // 
            resources.ApplyResources(this.buttonItemSpuit, "buttonItemSpuit");
            this.buttonItemSpuit.ButtonImageKey = "Dropper";
            this.buttonItemSpuit.FlatStyle = false;
            this.buttonItemSpuit.Name = "buttonItemSpuit";
            this.buttonItemSpuit.ShowImage = true;
            this.buttonItemSpuit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonItemSpuit.ButtonClick += new EventHandler(this.buttonItemSpuit_ButtonClick);
            // 
            // buttonItemDown
            // 
            resources.ApplyResources(this.buttonItemDown, "buttonItemDown");
            this.buttonItemDown.ButtonImageKey = "ArrowDown";
            this.buttonItemDown.FlatStyle = false;
            this.buttonItemDown.Name = "buttonItemDown";
            this.buttonItemDown.ShowImage = true;
            this.buttonItemDown.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // buttonItemUp
            // 
            resources.ApplyResources(this.buttonItemUp, "buttonItemUp");
            this.buttonItemUp.ButtonImageKey = "ArrowUp";
            this.buttonItemUp.FlatStyle = false;
            this.buttonItemUp.Name = "buttonItemUp";
            this.buttonItemUp.ShowImage = true;
            this.buttonItemUp.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // buttonItemDelete
            // 
            resources.ApplyResources(this.buttonItemDelete, "buttonItemDelete");
            this.buttonItemDelete.FlatStyle = false;
            this.buttonItemDelete.Name = "buttonItemDelete";
            this.buttonItemDelete.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonItemDelete.ButtonClick += new EventHandler(this.ButtonItemDelete_ButtonClick);
            // 
            // buttonItemEdit
            // 
            resources.ApplyResources(this.buttonItemEdit, "buttonItemEdit");
            this.buttonItemEdit.FlatStyle = false;
            this.buttonItemEdit.Name = "buttonItemEdit";
            this.buttonItemEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonItemEdit.ButtonClick += new EventHandler(this.ButtonItemEdit_ButtonClick);
            // 
            // buttonItemAdd
            // 
            resources.ApplyResources(this.buttonItemAdd, "buttonItemAdd");
            this.buttonItemAdd.FlatStyle = false;
            this.buttonItemAdd.Name = "buttonItemAdd";
            this.buttonItemAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonItemAdd.ButtonClick += new EventHandler(this.ButtonItemAdd_ButtonClick);
            // 
            // buttonItemAddFromList
            // 
            resources.ApplyResources(this.buttonItemAddFromList, "buttonItemAddFromList");
            this.buttonItemAddFromList.FlatStyle = false;
            this.buttonItemAddFromList.Name = "buttonItemAddFromList";
            this.buttonItemAddFromList.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonItemAddFromList.ButtonClick += new EventHandler(this.ButtonItemAddFromList_ButtonClick);
            // 
            // panelSplit1
            // 
            resources.ApplyResources(this.panelSplit1, "panelSplit1");
            this.panelSplit1.Controls.Add(this.pictureBox1);
            this.panelSplit1.Controls.Add(this.labelCount);
            this.panelSplit1.Controls.Add(this.label1);
            this.panelSplit1.Controls.Add(this.flatButtonOrder);
            this.panelSplit1.Controls.Add(this.flatButtonKey);
            this.panelSplit1.Name = "panelSplit1";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BackColor = System.Drawing.Color.Black;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // labelCount
            // 
            resources.ApplyResources(this.labelCount, "labelCount");
            this.labelCount.Name = "labelCount";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

            // 
            // flatButtonOrder
            // 
            resources.ApplyResources(this.flatButtonOrder, "flatButtonOrder");
            this.flatButtonOrder.FlatStyle = false;
            this.flatButtonOrder.Name = "flatButtonOrder";
            this.flatButtonOrder.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonOrder.ButtonClick += new EventHandler(this.FlatButtonOrder_ButtonClick);
            // 
            // flatButtonKey
            // 
            resources.ApplyResources(this.flatButtonKey, "flatButtonKey");
            this.flatButtonKey.FlatStyle = false;
            this.flatButtonKey.Name = "flatButtonKey";
            this.flatButtonKey.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonKey.ButtonClick += new EventHandler(this.FlatButtonKey_ButtonClick);

            // 
            // searchEntityIncrementPanel
            // 
            resources.ApplyResources(this.searchEntityIncrementPanel, "searchEntityIncrementPanel");
            this.searchEntityIncrementPanel.Controls.Add(this.buttonDecrement);
            this.searchEntityIncrementPanel.Controls.Add(this.searchEntityCount);
            this.searchEntityIncrementPanel.Controls.Add(this.buttonIncrement);
            this.searchEntityIncrementPanel.Name = "searchEntityIncrementPanel";
            // 
            // buttonDecrement
            // 
            resources.ApplyResources(this.buttonDecrement, "buttonDecrement");
            this.buttonDecrement.Name = "buttonDecrement";
            this.buttonDecrement.UseVisualStyleBackColor = true;
            this.buttonDecrement.Click += new EventHandler(this.ButtonDecrement_Click);
            // 
            // searchEntityCount
            // 
            resources.ApplyResources(this.searchEntityCount, "searchEntityCount");
            this.searchEntityCount.Name = "searchEntityCount";
            // 
            // buttonIncrement
            // 
            resources.ApplyResources(this.buttonIncrement, "buttonIncrement");
            this.buttonIncrement.Name = "buttonIncrement";
            this.buttonIncrement.UseVisualStyleBackColor = true;
            this.buttonIncrement.Click += new EventHandler(this.ButtonIncrement_Click);

            // 
            // dataGridViewResult
            // 
            this.dataGridViewResult.AllowDrop = true;
            this.dataGridViewResult.AllowUserToAddRows = false;
            this.dataGridViewResult.AllowUserToDeleteRows = false;
            this.dataGridViewResult.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridViewResult, "dataGridViewResult");
            this.dataGridViewResult.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewResult.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnKey,
            this.ColumnCell,
            this.ColumnCategory,
            this.ColumnName,
            this.ColumnValue});
            this.dataGridViewResult.DisplayDisabled = false;
            this.dataGridViewResult.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridViewResult.Name = "dataGridViewResult";
            this.dataGridViewResult.RowHeadersVisible = false;
            this.dataGridViewResult.RowsDownButton = this.buttonItemDown;
            this.dataGridViewResult.RowsUpButton = this.buttonItemUp;
            this.dataGridViewResult.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewResult.CellBeforeSelect += new ValleLia.Forms.Controls.DataGridViewBeforeSelectEventHandler(this.DataGridViewResult_CellBeforeSelect);
            this.dataGridViewResult.RowsMoveStart += new ValleLia.Forms.Controls.DataGridViewRowsMoveStartEventHandler(this.DataGridViewResult_RowsMoveStart);
            this.dataGridViewResult.RowsMove += new ValleLia.Forms.Controls.DataGridViewRowsMoveEventHandler(this.DataGridViewResult_RowsMove);
            this.dataGridViewResult.CellDoubleClick += new DataGridViewCellEventHandler(this.DataGridViewResult_CellDoubleClick);
            this.dataGridViewResult.CellPainting += new DataGridViewCellPaintingEventHandler(this.DataGridViewResult_CellPainting);
            this.dataGridViewResult.SelectionChanged += new EventHandler(this.DataGridViewResult_SelectionChanged);
            this.dataGridViewResult.EnabledChanged += new EventHandler(this.DataGridViewResult_EnabledChanged);

            // 
            // ColumnKey
            // 
            this.ColumnKey.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.ColumnKey, "ColumnKey");
            this.ColumnKey.Name = "ColumnKey";
            this.ColumnKey.ReadOnly = true;
            this.ColumnKey.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // ColumnCell
            // 
            resources.ApplyResources(this.ColumnCell, "ColumnCell");
            this.ColumnCell.Name = "ColumnCell";
            this.ColumnCell.ReadOnly = true;
            this.ColumnCell.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnCategory
            // 
            resources.ApplyResources(this.ColumnCategory, "ColumnCategory");
            this.ColumnCategory.Name = "ColumnCategory";
            this.ColumnCategory.ReadOnly = true;
            this.ColumnCategory.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnName
            // 
            resources.ApplyResources(this.ColumnName, "ColumnName");
            this.ColumnName.Name = "ColumnName";
            this.ColumnName.ReadOnly = true;
            this.ColumnName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnValue
            // 
            this.ColumnValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.ColumnValue, "ColumnValue");
            this.ColumnValue.Name = "ColumnValue";
            this.ColumnValue.ReadOnly = true;
            this.ColumnValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;

            // 
            // panelSearch
            // 
            resources.ApplyResources(this.panelSearch, "panelSearch");
            this.panelSearch.Controls.Add(this.flatButtonSearch);
            this.panelSearch.Controls.Add(this.comboBoxSearchMethod);
            this.panelSearch.Controls.Add(this.flatButtonTerget);
            this.panelSearch.Controls.Add(this.flatButtonKeyword);
            this.panelSearch.Controls.Add(this.textBoxSearchWord);
            this.panelSearch.Controls.Add(this.pictureBox2);
            this.panelSearch.Controls.Add(this.label3);
            this.panelSearch.Name = "panelSearch";
            // 
            // flatButtonSearch
            // 
            resources.ApplyResources(this.flatButtonSearch, "flatButtonSearch");
            this.flatButtonSearch.FlatStyle = false;
            this.flatButtonSearch.Name = "flatButtonSearch";
            this.flatButtonSearch.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonSearch.ButtonClick += new EventHandler(this.FlatButtonSearch_ButtonClick);
            // 
            // comboBoxSearchMethod
            // 
            resources.ApplyResources(this.comboBoxSearchMethod, "comboBoxSearchMethod");
            this.comboBoxSearchMethod.Items.Add(resources.GetString("comboBoxSearchMethod.Items"));
            this.comboBoxSearchMethod.Items.Add(resources.GetString("comboBoxSearchMethod.Items1"));
            this.comboBoxSearchMethod.Items.Add(resources.GetString("comboBoxSearchMethod.Items2"));
            this.comboBoxSearchMethod.Name = "comboBoxSearchMethod";
            this.comboBoxSearchMethod.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // flatButtonTerget
            // 
            resources.ApplyResources(this.flatButtonTerget, "flatButtonTerget");
            this.flatButtonTerget.DropDownButton = true;
            this.flatButtonTerget.Name = "flatButtonTerget";
            this.flatButtonTerget.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonTerget.ButtonClick += new EventHandler(this.FlatButtonTerget_ButtonClick);
            // 
            // flatButtonKeyword
            // 
            resources.ApplyResources(this.flatButtonKeyword, "flatButtonKeyword");
            this.flatButtonKeyword.DropDownButton = true;
            this.flatButtonKeyword.Name = "flatButtonKeyword";
            this.flatButtonKeyword.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonKeyword.ButtonClick += new EventHandler(this.FlatButtonKeyword_ButtonClick);
            // 
            // textBoxSearchWord
            // 
            resources.ApplyResources(this.textBoxSearchWord, "textBoxSearchWord");
            this.textBoxSearchWord.Name = "textBoxSearchWord";
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.BackColor = System.Drawing.Color.Black;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";

            // 
            // flatButtonChartSetting
            // 
            resources.ApplyResources(this.flatButtonChartSetting, "flatButtonChartSetting");
            this.flatButtonChartSetting.FlatStyle = false;
            this.flatButtonChartSetting.Name = "flatButtonChartSetting";
            this.flatButtonChartSetting.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonChartSetting.TextSingleLine = true;
            this.flatButtonChartSetting.ButtonClick += new EventHandler(this.FlatButtonChartSetting_ButtonClick);
            // 
            // flatButtonHiddenCells
            // 
            resources.ApplyResources(this.flatButtonHiddenCells, "flatButtonHiddenCells");
            this.flatButtonHiddenCells.Checked = true;
            this.flatButtonHiddenCells.CheckOnClick = true;
            this.flatButtonHiddenCells.FlatStyle = false;
            this.flatButtonHiddenCells.Name = "flatButtonHiddenCells";
            this.flatButtonHiddenCells.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonHiddenCells.CheckedChange += new EventHandler(this.FlatButtonHiddenCells_CheckedChange);
            // 
            // labelOperationMsg
            // 
            resources.ApplyResources(this.labelOperationMsg, "labelOperationMsg");
            this.labelOperationMsg.AutoEllipsis = true;
            this.labelOperationMsg.Name = "labelOperationMsg";
            this.labelOperationMsg.UseMnemonic = false;
            // 
            // panelDir
            // 
            this.panelDir.Controls.Add(this.radioButtonHorizontalDir);
            this.panelDir.Controls.Add(this.labelDir);
            this.panelDir.Controls.Add(this.radioButtonVerticalDir);
            resources.ApplyResources(this.panelDir, "panelDir");
            this.panelDir.Name = "panelDir";
            // 
            // radioButtonHorizontalDir
            // 
            this.radioButtonHorizontalDir.ButtonImageKey = "Cmd.Drawing.DataLink.HorizontalDir";
            resources.ApplyResources(this.radioButtonHorizontalDir, "radioButtonHorizontalDir");
            this.radioButtonHorizontalDir.Name = "radioButtonHorizontalDir";
            this.radioButtonHorizontalDir.ShowImage = true;
            this.radioButtonHorizontalDir.CheckedChanged += new EventHandler(this.RadioButtonHorizontalDir_CheckedChanged);
            // 
            // labelDir
            // 
            resources.ApplyResources(this.labelDir, "labelDir");
            this.labelDir.Name = "labelDir";
            // 
            // radioButtonVerticalDir
            // 
            this.radioButtonVerticalDir.ButtonImageKey = "Cmd.Drawing.DataLink.VerticalDir";
            this.radioButtonVerticalDir.Checked = true;
            resources.ApplyResources(this.radioButtonVerticalDir, "radioButtonVerticalDir");
            this.radioButtonVerticalDir.Name = "radioButtonVerticalDir";
            this.radioButtonVerticalDir.ShowImage = true;
            this.radioButtonVerticalDir.TabStop = true;
            this.radioButtonVerticalDir.CheckedChanged += new EventHandler(this.RadioButtonVerticalDir_CheckedChanged);

            // 
            // spreadsheetGearView
            // 
            this.spreadsheetGearView.AllowChartExplorer = false;
            this.spreadsheetGearView.AllowEditCommands = false;
            this.spreadsheetGearView.AllowRangeExplorer = false;
            this.spreadsheetGearView.AllowShapeExplorer = false;
            this.spreadsheetGearView.AllowWorkbookDesigner = false;
            this.spreadsheetGearView.AllowWorkbookExplorer = false;
            resources.ApplyResources(this.spreadsheetGearView, "spreadsheetGearView");
            this.spreadsheetGearView.FormulaBar = null;
            this.spreadsheetGearView.HollowSelection = true;
            this.spreadsheetGearView.Name = "spreadsheetGearView";
            this.spreadsheetGearView.SheetProtect = true;
            this.spreadsheetGearView.WorkbookSetState = resources.GetString("spreadsheetGearView.WorkbookSetState");
            this.spreadsheetGearView.Zoom = 100;
            this.spreadsheetGearView.ActiveTabChanged += new SpreadsheetGear.Windows.Forms.ActiveTabChangedEventHandler(this.SpreadsheetGearView_ActiveTabChanged);
            this.spreadsheetGearView.RangeSelectionChanged += new SpreadsheetGear.Windows.Forms.RangeSelectionChangedEventHandler(this.SpreadsheetGearView_RangeSelectionChanged);
            this.spreadsheetGearView.KeyDown += new KeyEventHandler(this.SpreadsheetGearView_KeyDown);
            this.spreadsheetGearView.PreviewKeyDown += new PreviewKeyDownEventHandler(SpreadsheetGearView_PreviewKeyDown);

            // 
            // buttonClear
            // 
            resources.ApplyResources(this.buttonClear, "buttonClear");
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.UseVisualStyleBackColor = true;
            this.buttonClear.Click += new EventHandler(this.ButtonClear_Click);
            // 
            // buttonFlushCellRange
            // 
            resources.ApplyResources(this.buttonFlushCellRange, "buttonFlushCellRange");
            this.buttonFlushCellRange.Name = "buttonFlushCellRange";
            this.buttonFlushCellRange.UseVisualStyleBackColor = true;
            this.buttonFlushCellRange.Click += new EventHandler(this.ButtonFlushCellRange_Click);
            // 
            // buttonRemoveAttrItem
            // 
            resources.ApplyResources(this.buttonRemoveAttrItem, "buttonRemoveAttrItem");
            this.buttonRemoveAttrItem.Name = "buttonRemoveAttrItem";
            this.buttonRemoveAttrItem.UseVisualStyleBackColor = true;
            this.buttonRemoveAttrItem.Click += new EventHandler(this.ButtonRemoveAttrItem_Click);
            // 
            // helpIconType
            // 
            resources.ApplyResources(this.helpIconType, "helpIconType");
            this.helpIconType.Name = "helpIconType";
            this.helpIconType.PageName = "DataLinkDefineExcelDialog";
            // 
            // buttonSettingCopy
            // 
            resources.ApplyResources(this.buttonSettingCopy, "buttonSettingCopy");
            this.buttonSettingCopy.Name = "buttonSettingCopy";
            this.buttonSettingCopy.UseVisualStyleBackColor = true;
            this.buttonSettingCopy.Click += new EventHandler(this.ButtonSettingCopy_Click);
            // 
            // buttonCellRange
            // 
            resources.ApplyResources(this.buttonCellRange, "buttonCellRange");
            this.buttonCellRange.Name = "buttonCellRange";
            this.buttonCellRange.UseVisualStyleBackColor = true;
            this.buttonCellRange.Click += new EventHandler(this.ButtonCellRange_Click);
            // 
            // dropDownButtonOption
            // 
            this.dropDownButtonOption.DropDownButton = true;
            resources.ApplyResources(this.dropDownButtonOption, "dropDownButtonOption");
            this.dropDownButtonOption.FlatStyle = false;
            this.dropDownButtonOption.Name = "dropDownButtonOption";
            this.dropDownButtonOption.ShowText = false;
            this.dropDownButtonOption.ButtonClick += new EventHandler(this.DropDownButtonOption_Click);
            // 
            // panelZoom
            // 
            resources.ApplyResources(this.panelZoom, "panelZoom");
            this.panelZoom.Controls.Add(this.flatButtonValue);
            this.panelZoom.Controls.Add(this.flatButtonZoomDown);
            this.panelZoom.Controls.Add(this.flatButtonZoomUp);
            this.panelZoom.Controls.Add(this.trackBarZoom);
            this.panelZoom.Name = "panelZoom";
            // 
            // flatButtonValue
            // 
            resources.ApplyResources(this.flatButtonValue, "flatButtonValue");
            this.flatButtonValue.Name = "flatButtonValue";
            this.flatButtonValue.ButtonClick += new EventHandler(this.FlatButtonValue_Click);
            // 
            // flatButtonZoomDown
            // 
            resources.ApplyResources(this.flatButtonZoomDown, "flatButtonZoomDown");
            this.flatButtonZoomDown.Name = "flatButtonZoomDown";
            this.flatButtonZoomDown.ButtonClick += new EventHandler(this.FlatButtonZoomDown_Click);
            // 
            // flatButtonZoomUp
            // 
            resources.ApplyResources(this.flatButtonZoomUp, "flatButtonZoomUp");
            this.flatButtonZoomUp.Name = "flatButtonZoomUp";
            this.flatButtonZoomUp.ButtonClick += new EventHandler(this.FlatButtonZoomUp_Click);
            // 
            // trackBarZoom
            // 
            resources.ApplyResources(this.trackBarZoom, "trackBarZoom");
            this.trackBarZoom.LargeChange = 50;
            this.trackBarZoom.Maximum = 400;
            this.trackBarZoom.Minimum = 10;
            this.trackBarZoom.Name = "trackBarZoom";
            this.trackBarZoom.SmallChange = 10;
            this.trackBarZoom.TickFrequency = 0;
            this.trackBarZoom.Value = 100;
            this.trackBarZoom.ValueChanged += new EventHandler(this.TrackBarZoom_ValueChanged);
            // 
            // flatComboBoxTypes
            // 
            this.flatComboBoxTypes.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.flatComboBoxTypes.FlatStyle = false;
            resources.ApplyResources(this.flatComboBoxTypes, "flatComboBoxTypes");
            this.flatComboBoxTypes.ItemImageKeyArray = new string[0];
            this.flatComboBoxTypes.ItemWidth = 148;
            this.flatComboBoxTypes.Name = "flatComboBoxTypes";
            this.flatComboBoxTypes.SelectedChanged += new EventHandler(this.FlatComboBoxTypes_SelectedChanged);
            this.flatComboBoxTypes.ButtonClick += new EventHandler(this.FlatComboBoxTypes_ButtonClick);

            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // DataLinkDefineExcelDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimizeBox = false;
            this.Name = "DataLinkDefineExcelDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;

            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.panelSplit1.ResumeLayout(false);
            this.panelSplit1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.searchEntityIncrementPanel.ResumeLayout(false);
            this.searchEntityIncrementPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewResult)).EndInit();
            this.panelSearch.ResumeLayout(false);
            this.panelSearch.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.panelDir.ResumeLayout(false);
            this.panelDir.PerformLayout();
            this.panelZoom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackBarZoom)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
