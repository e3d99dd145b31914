/*
 * A WinForms user control that shows the selected board's primary-table items in a two-column grid
 * and writes edits back to that board's primary table. Column 0 holds each item definition object
 * and column 1 holds its text value. SetTableDataGridView or
 * SetTableDataGridViewFromBoardClassification must run first, because they set selectedBoardID and
 * boardClassificationID. The table lookup, type lookup, header labels and column-width settings
 * all read those two IDs. Edits arrive through cell editing, Delete and Ctrl+C/Ctrl+V passed in
 * via CallKeyDown, or the right-click menu, and the edit button changes the parent main line's
 * supply values through a dialog.
 */
using ValleLia.Forms.Controls;

using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric {

  /// <summary>
  /// プライマリテーブルパネル
  /// </summary>
  public class BoardManagementPrimaryTablePanel : UserControl {

    // コントロール
    private ValleLia.Forms.Controls.DataGridView dataGridView;
    private ValleLia.Forms.Controls.Label informationLabel;
    private ValleLia.Forms.Controls.FlatButton editButton;
    private ValleLia.Forms.Controls.SplitContainer mainSplitContainer;
    private ValleLia.Forms.Controls.Label label1;
    private ValleLia.Forms.Controls.Label attributeLabel;
    private ValleLia.Forms.Controls.SplitContainer headerSplitContainer;
    private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn valueColumn;
    private System.Windows.Forms.ContextMenuStrip tableContextMenuStrip;
    private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
    private System.ComponentModel.IContainer components;

    // データ情報
    private BoardManagementPanel boardManagementPanel;          // “概要”パネル
    private Tools.ElectricBoardManagementInfo boardManagementInfo;  // 電気情報
    /// <summary>
    /// Set by SetTableDataGridView and reset to 0 by SetTableDataGridViewFromBoardClassification;
    /// the table, edit and label paths look the board up by this ID each time rather than caching
    /// the item.
    /// </summary>
    private uint selectedBoardID;
    private bool viewerMode;
    /// <summary>
    /// While true, DataGridView_ColumnWidthChanged returns without writing the column width to the
    /// settings.
    /// </summary>
    private bool skipEvent;
    /// <summary>
    /// Feeds GetBoardTypeInfo; taken from the board item in SetTableDataGridView or passed in
    /// directly when a classification is shown without a board.
    /// </summary>
    private uint boardClassificationID;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="boardManagementPanel"></param>
    /// <param name="viewerMode"></param>
    /// <param name="boardManagementInfo"></param>
    public BoardManagementPrimaryTablePanel(BoardManagementPanel boardManagementPanel, bool viewerMode, Tools.ElectricBoardManagementInfo boardManagementInfo) {
      InitializeComponent();
      Application.DpiHelper.SetupDefaultFont(this);
      this.boardManagementPanel = boardManagementPanel;
      this.boardManagementInfo = boardManagementInfo;
      this.viewerMode = viewerMode;

      // Viewer mode makes the grid read-only with whole-row selection, hides the edit button and
      // stretches the header to the right edge of Panel1 where the button was.
      if (viewerMode) {
        dataGridView.ReadOnly = true;
        dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        editButton.Visible = false;
        headerSplitContainer.Width = mainSplitContainer.Panel1.Width - headerSplitContainer.Left;
        informationLabel.Text = "";
        attributeLabel.Text = "";
      }
    }

    /// <summary>
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing) {
      // components owns the context menu strip, which is created with this.components as its
      // container.
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// コントロールの初期化
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BoardManagementPrimaryTablePanel));
      this.mainSplitContainer = new ValleLia.Forms.Controls.SplitContainer();
      this.headerSplitContainer = new ValleLia.Forms.Controls.SplitContainer();
      this.attributeLabel = new ValleLia.Forms.Controls.Label();
      this.informationLabel = new ValleLia.Forms.Controls.Label();
      this.label1 = new ValleLia.Forms.Controls.Label();
      this.editButton = new ValleLia.Forms.Controls.FlatButton();
      this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
      this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.valueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.tableContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).BeginInit();
      this.mainSplitContainer.Panel1.SuspendLayout();
      this.mainSplitContainer.Panel2.SuspendLayout();
      this.mainSplitContainer.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.headerSplitContainer)).BeginInit();
      this.headerSplitContainer.Panel1.SuspendLayout();
      this.headerSplitContainer.Panel2.SuspendLayout();
      this.headerSplitContainer.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
      this.tableContextMenuStrip.SuspendLayout();
      this.SuspendLayout();
      //
      // mainSplitContainer
      //
      resources.ApplyResources(this.mainSplitContainer, "mainSplitContainer");
      this.mainSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
      this.mainSplitContainer.Name = "mainSplitContainer";
      this.mainSplitContainer.Panel1.Controls.Add(this.headerSplitContainer);
      this.mainSplitContainer.Panel1.Controls.Add(this.label1);
      this.mainSplitContainer.Panel1.Controls.Add(this.editButton);
      this.mainSplitContainer.Panel2.Controls.Add(this.dataGridView);
      //
      // headerSplitContainer
      //
      resources.ApplyResources(this.headerSplitContainer, "headerSplitContainer");
      this.headerSplitContainer.Name = "headerSplitContainer";
      this.headerSplitContainer.Panel1.Controls.Add(this.attributeLabel);
      this.headerSplitContainer.Panel2.Controls.Add(this.informationLabel);
      //
      // attributeLabel
      //
      this.attributeLabel.AutoEllipsis = true;
      resources.ApplyResources(this.attributeLabel, "attributeLabel");
      this.attributeLabel.Name = "attributeLabel";
      this.attributeLabel.PathEllipsis = true;
      this.attributeLabel.UseMnemonic = false;
      //
      // informationLabel
      //
      this.informationLabel.AutoEllipsis = true;
      resources.ApplyResources(this.informationLabel, "informationLabel");
      this.informationLabel.Name = "informationLabel";
      this.informationLabel.PathEllipsis = true;
      this.informationLabel.UseMnemonic = false;
      //
      // label1
      //
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      this.label1.UseMnemonic = false;
      //
      // editButton
      //
      resources.ApplyResources(this.editButton, "editButton");
      this.editButton.FlatStyle = false;
      this.editButton.Name = "editButton";
      this.editButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.editButton.ButtonClick += new System.EventHandler(this.EditButton_ButtonClick);
      //
      // dataGridView
      //
      this.dataGridView.AllowUserToAddRows = false;
      this.dataGridView.AllowUserToDeleteRows = false;
      this.dataGridView.AllowUserToResizeRows = false;
      this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
      this.dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
      this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameColumn,
            this.valueColumn});
      this.dataGridView.DisplayDisabled = false;
      resources.ApplyResources(this.dataGridView, "dataGridView");
      this.dataGridView.Name = "dataGridView";
      this.dataGridView.RowHeadersVisible = false;
      this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
      this.dataGridView.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridView_CellBeginEdit);
      this.dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellEndEdit);
      this.dataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseDown);
      this.dataGridView.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.DataGridView_ColumnWidthChanged);
      //
      // nameColumn
      //
      resources.ApplyResources(this.nameColumn, "nameColumn");
      this.nameColumn.Name = "nameColumn";
      this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      //
      // valueColumn
      //
      this.valueColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.valueColumn, "valueColumn");
      this.valueColumn.Name = "valueColumn";
      this.valueColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      //
      // tableContextMenuStrip
      //
      this.tableContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem});
      this.tableContextMenuStrip.Name = "tableContextMenuStrip";
      resources.ApplyResources(this.tableContextMenuStrip, "tableContextMenuStrip");
      //
      // copyToolStripMenuItem
      //
      this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
      resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
      this.copyToolStripMenuItem.Click += new System.EventHandler(this.CopyToolStripMenuItem_Click);
      //
      // pasteToolStripMenuItem
      //
      this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
      resources.ApplyResources(this.pasteToolStripMenuItem, "pasteToolStripMenuItem");
      this.pasteToolStripMenuItem.Click += new System.EventHandler(this.PasteToolStripMenuItem_Click);
      //
      // BoardManagementPrimaryTablePanel
      //
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.mainSplitContainer);
      this.Name = "BoardManagementPrimaryTablePanel";
      this.mainSplitContainer.Panel1.ResumeLayout(false);
      this.mainSplitContainer.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).EndInit();
      this.mainSplitContainer.ResumeLayout(false);
      this.headerSplitContainer.Panel1.ResumeLayout(false);
      this.headerSplitContainer.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.headerSplitContainer)).EndInit();
      this.headerSplitContainer.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
      this.tableContextMenuStrip.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// プライマリテーブル情報
    /// </summary>
    /// <returns></returns>
    private Tools.ElectricBoardManagementPrimaryTable BoardManagementPrimaryTable {
      get {
        // Returns null when selectedBoardID has no board item, so every caller must check before
        // writing.
        Tools.ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
        if (boardItem == null) {
          return null;
        }
        return boardItem.BoardManagementPrimaryTable;
      }
    }

    /// <summary>
    /// ボードが属する幹線のIDを取得
    /// </summary>
    /// <returns></returns>
    private uint ParentMainLineID {
      get {
        Tools.ElectricBoardManagementInfoBoardItem boardItem = null;
        // Yields 0 both when the board is not found and when the board's ID is 2147483648u;
        // otherwise it yields the board's own parent main line ID.
        if (!this.boardManagementInfo.TryGetBoardItem(this.selectedBoardID, ref boardItem)) {
          return 0;
        }
        if (boardItem.ID == 2147483648u) {
          return 0;
        }
        return boardItem.ParentMainLineID;
      }
    }

    /// <summary>
    /// ボードの物件情報を取得
    /// </summary>
    /// <returns></returns>
    private Tools.ElectricBoardTypeSettingTypeInfo GetBoardTypeInfo() {
      // Two-step lookup: classification item, then its BoardTypeID, then the type info in
      // ReferenceBoardTypeSetting. A miss at any step returns null.
      if (this.boardManagementInfo == null) {
        return null;
      }
      Tools.ElectricBoardTypeSettingTypeInfo typeInfo = null;
      Tools.ElectricBoardClassificationItem item = null;
      if (!this.boardManagementInfo.TryGetBoardClassificationItem(this.boardClassificationID, ref item)) {
        return null;
      }
      typeInfo = null;
      uint boardTypeID = item.BoardTypeID;
      if (!this.boardManagementInfo.ReferenceBoardTypeSetting.TryGetTypeInfo(boardTypeID, ref typeInfo)) {
        return null;
      }
      return typeInfo;
    }

    /// <summary>
    /// データグリッドビューの情報をクリップボードにコピー
    /// </summary>
    /// <remarks>
    /// 複数個の情報をコピーし、貼り付けできる仕組み
    /// </remarks>
    private void CopyCell() {
      // Only column 1 of each selected row is copied, whatever columns the selection spans, as
      // one-element arrays inside a custom clipboard object that PasteCell recognises.
      DataGridViewSelectedArea selectedArea = this.dataGridView.SelectedArea;
      // A selection lying wholly in the name column copies nothing; one that starts in column 0
      // and spans two columns still proceeds.
      if (selectedArea.ColumnIndex == 0 && selectedArea.ColumnCount <= 1) {
        return;
      }
      if (selectedArea.RowCount == 0) {
        return;
      }
      BoardManagementTablePanelCopyCellDatas copyDatas = new BoardManagementTablePanelCopyCellDatas();
      for (int i = 0; i < selectedArea.RowCount; i++) {
        int index = selectedArea.RowIndex + i;
        object[] datas = new object[] { this.dataGridView.Rows[index].Cells[1].Value };
        copyDatas.DatasList.Add(datas);
      }
      Clipboard.SetDataObject(copyDatas);
    }

    /// <summary>
    /// データグリッドビューに文字列貼り付け
    /// </summary>
    private void PasteCell() {
      // Same name-column guard as CopyCell, followed by checks that both the board and its primary
      // table exist before the clipboard is read.
      DataGridViewSelectedArea selectedArea = this.dataGridView.SelectedArea;
      if (selectedArea.ColumnIndex == 0 && selectedArea.ColumnCount <= 1) {
        return;
      }
      Tools.ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
      if (boardItem == null) {
        return;
      }
      Tools.ElectricBoardManagementPrimaryTable primaryTable = this.BoardManagementPrimaryTable;
      if (primaryTable == null) {
        return;
      }
      IDataObject dataObject = Clipboard.GetDataObject();
      if (dataObject == null) {
        return;
      }
      // The custom copy format is preferred; plain clipboard text is wrapped as a single entry so
      // it pastes the same way.
      BoardManagementTablePanelCopyCellDatas copyCellDatas = dataObject.GetData(typeof(BoardManagementTablePanelCopyCellDatas)) as BoardManagementTablePanelCopyCellDatas;
      if (copyCellDatas == null) {
        string clipboardString = dataObject.GetData(typeof(string)) as string;
        if (clipboardString == null) {
          return;
        }
        copyCellDatas = new BoardManagementTablePanelCopyCellDatas();
        var o = new object[] { clipboardString };
        copyCellDatas.DatasList.Add(o);
      }
      if (copyCellDatas.DatasList.Count == 0) {
        return;
      }
      // Rows written: a single selected row expands to the clipboard entry count. For example, 1
      // selected row with 3 entries fills rows r..r+2. With 4 selected rows and 1 entry, all 4
      // receive entry 0. With 4 selected rows and 2 entries, only the first two rows change.
      int maxCellCount = copyCellDatas.DatasList.Count;

      int cellCount = selectedArea.RowCount;
      if (cellCount == 1) {
        cellCount = maxCellCount;
      }
      bool cellCountIsOne = maxCellCount == 1 ? true : false;
      for (int i = 0; i < cellCount; i++) {
        int rowIndex = selectedArea.RowIndex + i;
        // Rows past the end of the grid are skipped silently, so a paste near the bottom is
        // truncated.
        if (rowIndex < this.dataGridView.RowCount) {
          int index = i;
          // コピー元が1行である場合は常にそこからデータを取る
          if (cellCountIsOne) {
            index = 0;
          }
          if (index < copyCellDatas.DatasList.Count) {
            var cell0 = this.dataGridView.Rows[rowIndex].Cells[0];
            var item = cell0.Value as Tools.ElectricBoardTypeSettingPrimaryItemInfo;
            // Rows whose column 0 holds no primary item definition are left untouched.
            if (item != null) {
              object data = copyCellDatas.DatasList[index][0];
              // A secondary-table cell object is bound to this panel's management info before its
              // ToString result is used as the pasted value.
              if (typeof(Tools.ElectricBoardManagementSecondaryTableCell).IsInstanceOfType(data)) {
                ((Tools.ElectricBoardManagementSecondaryTableCell)data).SetBoardManagementInfo(this.boardManagementInfo);
              }
              var cell = this.dataGridView.Rows[rowIndex].Cells[1];
              string value = data?.ToString();
              // Null or empty values remove the item's entry instead of storing an empty string,
              // matching DataGridView_CellEndEdit.
              if (!string.IsNullOrEmpty(value)) {
                cell.Value = value;
                primaryTable.SetData(item.ItemId, value);
              } else {
                cell.Value = null;
                primaryTable.RemoveData(item.ItemId);
              }
            }
          }
        }
      }
      // Runs after the loop even when no row changed.
      this.boardManagementPanel.BackupBoardManagementInfo();
    }

    /// <summary>
    /// 選択範囲のセルをクリアする
    /// </summary>
    private void ClearCell() {
      // Clears column 1 of every selected row that has an item definition and removes its table
      // entry. Nothing is cleared or backed up when the board has no primary table.
      DataGridViewSelectedArea selectedArea = this.dataGridView.SelectedArea;
      if (selectedArea.ColumnIndex == 0 && selectedArea.ColumnCount <= 1) {
        return;
      }
      if (selectedArea.RowCount == 0) {
        return;
      }
      Tools.ElectricBoardManagementPrimaryTable primaryTable = this.BoardManagementPrimaryTable;
      if (primaryTable != null) {
        for (int i = 0; i < selectedArea.RowCount; i++) {
          int index = selectedArea.RowIndex + i;
          var cell0 = this.dataGridView.Rows[index].Cells[0];
          var itemInfo = cell0.Value as Tools.ElectricBoardTypeSettingPrimaryItemInfo;
          if (itemInfo != null) {
            this.dataGridView.Rows[index].Cells[1].Value = null;
            primaryTable.RemoveData(itemInfo.ItemId);
          }
        }
        this.boardManagementPanel.BackupBoardManagementInfo();
      }
    }

    /// <summary>
    /// ボード情報を更新
    /// </summary>
    public void AcquireParameters() {
    }

    /// <summary>
    /// パネル情報更新
    /// </summary>
    public void UpdateParameters() {
    }

    /// <summary>
    /// キーイベント
    /// </summary>
    /// <param name="e">イベントオブジェクト</param>
    public void CallKeyDown(KeyEventArgs e) {
      // Keys are ignored in viewer mode and while a cell is in edit mode, leaving them unhandled
      // for the caller and the cell editor.
      if (!this.viewerMode && !this.dataGridView.IsCurrentCellInEditMode) {
        if (e.KeyCode == Keys.Delete) {
          this.ClearCell();
          e.Handled = true;
        } else if (e.Control) {
          if (e.KeyCode == Keys.C) {
            this.CopyCell();
            e.Handled = true;
          } else if (e.KeyCode == Keys.V) {
            this.PasteCell();
            e.Handled = true;
          }
        }
      }
    }

    /// <summary>
    /// “ボード情報”のラベル表示を更新
    /// </summary>
    public void UpdateInformationLabel() {
      // Both labels are blanked first, so a main line that is not found leaves them empty rather
      // than showing stale text.
      Tools.ElectricBoardManagementInfoMainLineItem mainLineItem = null;
      attributeLabel.Text = "";
      informationLabel.Text = "";
      if (!this.boardManagementInfo.TryGetMainLineItem(this.ParentMainLineID, ref mainLineItem)) {
        return;
      }
      uint newBoardID = this.selectedBoardID;
      // Produces, for example, "[Board A (Class X)]－[Main 1]". The classification part is omitted
      // when the classification is not found, and the whole attribute text is skipped for board ID
      // 2147483648u.
      if (newBoardID != 2147483648u) {
        Tools.ElectricBoardManagementInfoBoardItem boardItem = null;
        if (this.boardManagementInfo.TryGetBoardItem(newBoardID, ref boardItem)) {
          attributeLabel.Text = string.Concat("[", boardItem.Name);
          Tools.ElectricBoardClassificationItem boardClassificationItem = null;
          if (this.boardManagementInfo.TryGetBoardClassificationItem(this.boardClassificationID, ref boardClassificationItem)) {
            attributeLabel.Text += " (" + boardClassificationItem.Name + ")";
          }
          attributeLabel.Text += "]－[" + mainLineItem.Name + "]";
        }
      }
      var powerSupplyType = mainLineItem.PowerSupplyType;
      var phase = mainLineItem.Phase;
      var voltage = mainLineItem.Voltage;
      // Each value is separated by an ideographic space (U+3000).
      informationLabel.Text = "Type： " + powerSupplyType + "\u3000" + "Phase： " + phase + "\u3000" + "Voltage： " + voltage;
    }

    /// <summary>
    /// データグリッドビューの内容をセットする
    /// </summary>
    /// <param name="boardID">ボード</param>
    public void SetTableDataGridView(uint boardID) {
      // Clearing the grid and disabling the button first means an unknown board ends with an empty
      // grid and no edit button. In that case the previous board and classification IDs are kept.
      this.dataGridView.Rows.Clear();
      this.attributeLabel.Text = "";
      this.informationLabel.Text = "";
      this.editButton.Enabled = false;
      Tools.ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(boardID);
      if (boardItem == null) {
        return;
      }
      this.editButton.Enabled = true;
      this.selectedBoardID = boardID;
      this.boardClassificationID = boardItem.BoardClassificationID;
      Tools.ElectricBoardTypeSettingTypeInfo typeInfo = this.GetBoardTypeInfo();
      if (typeInfo != null) {
        // The width key is per board type ID, and the current width is the default when nothing is
        // stored; DataGridView_ColumnWidthChanged writes to the same key.
        string propertyName = "Cmd.BoardManagementPrimaryTablePanel.ColumnWidth." + typeInfo.TypeId;
        this.dataGridView.Columns[0].Width = this.boardManagementPanel.Command.Settings.GetDots(propertyName, this.dataGridView.Columns[0].Width, false);
        // Suppresses width saving while rows are added and the labels are refreshed.
        this.skipEvent = true;
        foreach (Tools.ElectricBoardTypeSettingPrimaryItemInfo itemInfo in typeInfo.PrimaryItemList) {
          int rowIndex = this.dataGridView.Rows.Add();
          var row = this.dataGridView.Rows[rowIndex];
          row.Cells[0].Value = itemInfo;
          string value = null;
          // Items with no stored data keep an empty value cell.
          if (boardItem.BoardManagementPrimaryTable.TryGetData(itemInfo.ItemId, ref value)) {
            row.Cells[1].Value = value;
          }
        }
        this.UpdateInformationLabel();
        this.skipEvent = false;
      }
    }

    /// <summary>
    /// 選択した物件種別のデータを表示する
    /// </summary>
    /// <param name="boardClassificationID"></param>
    public void SetTableDataGridViewFromBoardClassification(uint boardClassificationID) {
      // Shows only the header for a classification: the grid stays empty, the edit button stays
      // disabled and the board ID is set to 0 before the labels are refreshed.
      this.editButton.Enabled = false;
      this.dataGridView.Rows.Clear();
      this.selectedBoardID = 0;
      this.boardClassificationID = boardClassificationID;
      if (this.GetBoardTypeInfo() != null) {
        this.skipEvent = true;
        this.UpdateInformationLabel();
        this.skipEvent = false;
      }
    }

    // セルエディタが終了したことを確定する
    public void EndEditByCommit() {
      // Committing a pending edit raises CellEndEdit, which is what writes the value into the
      // primary table.
      this.dataGridView.EndEdit(DataGridViewDataErrorContexts.Commit);
    }

    // データグリッドビューのセル編集の開始前にいろいろ判定する
    public void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e) {
      // Only the value column accepts edits; the name column holds item definition objects.
      if (e.ColumnIndex != 1) {
        // 編集禁止
        e.Cancel = true;
      }
    }

    /// <summary>
    /// データグリッドビュー編集終了
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void DataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e) {
      // Writes a finished value-column edit into the selected board's primary table and then backs
      // up the management info.
      if (e.ColumnIndex != 1) {
        return;
      }
      if (e.RowIndex >= 0) {
        var count = this.dataGridView.RowCount;
        if (e.RowIndex < count) {
          Tools.ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
          if (boardItem == null) {
            return;
          }
          Tools.ElectricBoardManagementPrimaryTable primaryTable = this.BoardManagementPrimaryTable;
          if (primaryTable == null) {
            return;
          }
          var cell0 = this.dataGridView.Rows[e.RowIndex].Cells[0];
          var item = cell0.Value as Tools.ElectricBoardTypeSettingPrimaryItemInfo;
          if (item == null) {
            return;
          }
          var cell = this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
          // A non-string or empty value is treated as cleared and removes the entry.
          if (!string.IsNullOrEmpty(cell.Value as string)) {
            primaryTable.SetData(item.ItemId, (string)cell.Value);
          } else {
            primaryTable.RemoveData(item.ItemId);
          }
          this.boardManagementPanel.BackupBoardManagementInfo();
        }
      }
    }

    /// <summary>
    /// データグリッドビューの列幅の変更でバックアップ
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e) {
      // Always stores column 0's width, whichever column changed, under the key
      // SetTableDataGridView reads for the current board type.
      if (this.skipEvent) {
        return;
      }
      Tools.ElectricBoardTypeSettingTypeInfo typeInfo = this.GetBoardTypeInfo();
      if (typeInfo != null) {
        string propertyName = "Cmd.BoardManagementPrimaryTablePanel.ColumnWidth." + typeInfo.TypeId;
        this.boardManagementPanel.Command.Settings.SetDots(propertyName, this.dataGridView.Columns[0].Width);
      }
    }

    /// <summary>
    /// データグリッドビューのマウスダウン
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void DataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e) {
      // Handles right clicks on value cells: it moves the selection to the clicked cell unless
      // that cell is already selected, so a multi-cell selection survives for copy and paste.
      if (e.ColumnIndex >= 0) {
        if (e.ColumnIndex < this.dataGridView.ColumnCount) {
          if (e.RowIndex >= 0) {
            if (e.RowIndex < this.dataGridView.RowCount) {
              // Clicks in the name column are ignored, with no selection change and no menu.
              if (e.ColumnIndex == 0) {
                return;
              }
              if (e.Button == MouseButtons.Right) {
                if (!this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Selected) {
                  this.dataGridView.ClearSelection();
                  this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Selected = true;
                  this.dataGridView.CurrentCell = this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                }
                if (!this.viewerMode) {
                  // No menu is shown while an editing control is active.
                  if (this.dataGridView.EditingControl == null) {
                    var rect = this.dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                    // e.Location is relative to the clicked cell, so adding the cell rectangle's
                    // origin gives the mouse position in screen coordinates for the menu.
                    var p = this.dataGridView.PointToScreen(e.Location);
                    p.Offset(rect.Location);
                    tableContextMenuStrip.Show(p);
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// ボード詳細情報ボタン押下
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void EditButton_ButtonClick(object sender, EventArgs e) {
      // The main line comes from the selected board's ParentMainLineID, while the type info is
      // read from that main line's ParentBoardItem.
      Tools.ElectricBoardManagementInfoMainLineItem mainLineItem = null;
      if (!this.boardManagementInfo.TryGetMainLineItem(this.ParentMainLineID, ref mainLineItem)) {
        return;
      }
      var boardItem = mainLineItem.ParentBoardItem;
      if (boardItem == null) {
        return;
      }
      var typeInfo = boardItem.BoardTypeSettingTypeInfo;
      if (typeInfo == null) {
        return;
      }
      // Each field title falls back to the value list's display name when the type defines no
      // secondary item of that kind.
      string enumName = "ElectricBoardTypeSettingSecondaryItemType";
      Tools.ValueList valueList = Application.ValueLists[enumName];
      // History keys take the form prefix + TypeName + "." + title; for example, type "T" with
      // title "Voltage" gives "Cmd.BoardManagement.TextHistory.T.Voltage".
      string historyString = "Cmd.BoardManagement.TextHistory." + typeInfo.TypeName + ".";
      Tools.ElectricBoardTypeSettingSecondaryItemInfo powerSupplyTypeItemInfo = null;
      Tools.ElectricBoardTypeSettingSecondaryItemInfo phaseItemInfo = null;
      Tools.ElectricBoardTypeSettingSecondaryItemInfo voltageItemInfo = null;
      string powerSupplyTypeTitle;
      if (typeInfo.TryGetSecondaryItemInfo(Tools.ElectricBoardTypeSettingSecondaryItemType.PowerSupplyType, ref powerSupplyTypeItemInfo)) {
        powerSupplyTypeTitle = powerSupplyTypeItemInfo.ItemTitle;
      } else {
        powerSupplyTypeTitle = valueList.get_NameOfValue(Tools.ElectricBoardTypeSettingSecondaryItemType.PowerSupplyType.ToString());
      }
      string powerSupplyTypeTextHistory = historyString + powerSupplyTypeTitle;
      string phaseTitle;
      if (typeInfo.TryGetSecondaryItemInfo(Tools.ElectricBoardTypeSettingSecondaryItemType.Phase, ref phaseItemInfo)) {
        phaseTitle = phaseItemInfo.ItemTitle;
      } else {
        phaseTitle = valueList.get_NameOfValue(Tools.ElectricBoardTypeSettingSecondaryItemType.Phase.ToString());
      }
      string phaseTextHistory = historyString + phaseTitle;
      string voltageTitle;
      if (typeInfo.TryGetSecondaryItemInfo(Tools.ElectricBoardTypeSettingSecondaryItemType.Voltage, ref voltageItemInfo)) {
        voltageTitle = voltageItemInfo.ItemTitle;
      } else {
        voltageTitle = valueList.get_NameOfValue(Tools.ElectricBoardTypeSettingSecondaryItemType.Voltage.ToString());
      }
      string voltageTextHistory = historyString + voltageTitle;
      BoardManagementPrimaryTableInformationEditDialog dialog = new BoardManagementPrimaryTableInformationEditDialog(powerSupplyTypeTextHistory, phaseTextHistory, voltageTextHistory);
      dialog.PowerSupplyType = mainLineItem.PowerSupplyType;
      dialog.Phase = mainLineItem.Phase;
      dialog.Voltage = mainLineItem.Voltage;
      // The main line is changed only on OK; the labels are then refreshed and the info backed up.
      if (Application.ModalDialog.Show(dialog) == DialogResult.OK) {
        mainLineItem.PowerSupplyType = dialog.PowerSupplyType;
        mainLineItem.Phase = dialog.Phase;
        mainLineItem.Voltage = dialog.Voltage;
        this.UpdateInformationLabel();
        this.boardManagementPanel.BackupBoardManagementInfo();
      }
    }

    /// <summary>
    /// Same copy as Ctrl+C; the menu is only offered outside viewer mode and outside cell editing.
    /// </summary>
    public void CopyToolStripMenuItem_Click(object sender, EventArgs e) {
      CopyCell();
    }

    /// <summary>
    /// Same paste as Ctrl+V, under the same menu conditions as copy.
    /// </summary>
    public void PasteToolStripMenuItem_Click(object sender, EventArgs e) {
      PasteCell();
    }

  }
}
