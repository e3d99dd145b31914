/*
 * Menu, toolbar and context-menu handlers for the panel's grid of secondary rows. Each handler
 * works on the grid and on the secondary table of the selected board. It reads or changes the
 * shared board management info, then refreshes the grid through UpdateBoardManagementInfo or the
 * tree view. Most finish with BackupBoardManagementInfo so the change is recorded.
 * SetCircuitNumber is the common step behind the "get circuit number" command: it appends circuit
 * rows for circuit numbers the board has but the grid does not yet show.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
    public partial class BoardManagementSecondaryTablePanel : UserControl
    {
        /// <summary>
        /// Adds a circuit row for each circuit number of the selected board that no grid row
        /// already matches. Matching uses only the key fields that have a column in the grid. With
        /// rowSelect true and a selection present, the new rows are selected and scrolled into view
        /// afterwards. Nothing happens when the grid has no circuit-number-name column.
        /// </summary>
        private void SetCircuitNumber(bool rowSelect)
        {
            // -1 means the column is not shown. Each -1 switches the comparison below to a form of
            // IsEqual that ignores that field.
            int circuitTypeColumn = -1;
            int nameColumn = -1;
            int subscriptColumn = -1;
            // The scan starts at column 1, so column 0 is never taken as a key column; if two
            // columns share an item type, the later one wins.
            for (int columnIndex = 1; columnIndex < this.dataGridView.Columns.Count; columnIndex = columnIndex + 1)
            {
                ElectricBoardTypeSettingSecondaryItemInfo itemInfo;
                itemInfo = this.GetBoardItemInfo(columnIndex);
                if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitType)
                    circuitTypeColumn = columnIndex;
                else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumberName)
                    nameColumn = columnIndex;
                else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubScript)
                    subscriptColumn = columnIndex;
            }
            // Without a name column there is nothing to compare candidates against, so the whole
            // step is skipped.
            if (nameColumn != -1)
            {
                ElectricBoardManagementInfoBoardItem boardItem = null;
                this.boardManagementInfo.TryGetBoardItem(this.selectedBoardID, ref boardItem);
                List<ElectricCircuitNumberInfo> circuitNumberInfos = this.GetCircuitNumberInfos(boardItem);
                // Holds the candidates chosen so far. Each candidate is also checked against this
                // list, so duplicates within circuitNumberInfos are added only once. Example:
                // infos "1","2","1","3" with "2" already in the grid gives "1","3".
                List<ElectricCircuitNumberInfo> addedCircuitNumberInfos = new List<ElectricCircuitNumberInfo>();
                if (circuitTypeColumn != -1)
                {
                    // The four branches below run the same dedup scan with a different key:
                    // type+name+subscript, type+name, name+subscript, or name only. They must stay
                    // in step when one is changed.
                    if (subscriptColumn != -1)
                    {
                        for (int infoIndex = 0; infoIndex < circuitNumberInfos.Count; infoIndex = infoIndex + 1)
                        {
                            bool exists = false;
                            for (int rowIndex = 0; !exists && rowIndex < this.dataGridView.Rows.Count; rowIndex = rowIndex + 1)
                            {
                                // Empty cells compare as ElectricCircuitType.None and the empty
                                // string, so a candidate with those values matches a blank row.
                                ElectricCircuitType circuitType = ElectricCircuitType.None;
                                if (this.dataGridView.Rows[rowIndex].Cells[circuitTypeColumn].Value != null)
                                    circuitType = (ElectricCircuitType)this.dataGridView.Rows[rowIndex].Cells[circuitTypeColumn].Value;
                                string name = "";
                                if (this.dataGridView.Rows[rowIndex].Cells[nameColumn].Value != null)
                                    name = this.dataGridView.Rows[rowIndex].Cells[nameColumn].Value.ToString();
                                string subscript = "";
                                if (this.dataGridView.Rows[rowIndex].Cells[subscriptColumn].Value != null)
                                    subscript = this.dataGridView.Rows[rowIndex].Cells[subscriptColumn].Value.ToString();
                                if (circuitNumberInfos[infoIndex].IsEqual(circuitType, name, subscript))
                                    exists = true;
                            }
                            // Skipped as soon as a grid row matched, because the loop condition
                            // tests !exists.
                            for (int addedIndex = 0; !exists && addedIndex < addedCircuitNumberInfos.Count; addedIndex = addedIndex + 1)
                            {
                                string subscript = addedCircuitNumberInfos[addedIndex].CircuitNumberSubScript;
                                string circuitNumberName = addedCircuitNumberInfos[addedIndex].CircuitNumberName;
                                ElectricCircuitType circuitType = addedCircuitNumberInfos[addedIndex].CircuitType;
                                if (circuitNumberInfos[infoIndex].IsEqual(circuitType, circuitNumberName, subscript))
                                    exists = true;
                            }
                            if (!exists)
                                addedCircuitNumberInfos.Add(circuitNumberInfos[infoIndex]);
                        }
                    }
                    else
                    {
                        for (int infoIndex = 0; infoIndex < circuitNumberInfos.Count; infoIndex = infoIndex + 1)
                        {
                            bool exists = false;
                            for (int rowIndex = 0; !exists && rowIndex < this.dataGridView.Rows.Count; rowIndex = rowIndex + 1)
                            {
                                ElectricCircuitType circuitType = ElectricCircuitType.None;
                                if (this.dataGridView.Rows[rowIndex].Cells[circuitTypeColumn].Value != null)
                                    circuitType = (ElectricCircuitType)this.dataGridView.Rows[rowIndex].Cells[circuitTypeColumn].Value;
                                string name = "";
                                if (this.dataGridView.Rows[rowIndex].Cells[nameColumn].Value != null)
                                    name = this.dataGridView.Rows[rowIndex].Cells[nameColumn].Value.ToString();
                                if (circuitNumberInfos[infoIndex].IsEqual(circuitType, name))
                                    exists = true;
                            }
                            for (int addedIndex = 0; !exists && addedIndex < addedCircuitNumberInfos.Count; addedIndex = addedIndex + 1)
                            {
                                string circuitNumberName = addedCircuitNumberInfos[addedIndex].CircuitNumberName;
                                ElectricCircuitType circuitType = addedCircuitNumberInfos[addedIndex].CircuitType;
                                if (circuitNumberInfos[infoIndex].IsEqual(circuitType, circuitNumberName))
                                    exists = true;
                            }
                            if (!exists)
                                addedCircuitNumberInfos.Add(circuitNumberInfos[infoIndex]);
                        }
                    }
                }
                else if (subscriptColumn != -1)
                {
                    for (int infoIndex = 0; infoIndex < circuitNumberInfos.Count; infoIndex = infoIndex + 1)
                    {
                        bool exists = false;
                        for (int rowIndex = 0; !exists && rowIndex < this.dataGridView.Rows.Count; rowIndex = rowIndex + 1)
                        {
                            string name = "";
                            if (this.dataGridView.Rows[rowIndex].Cells[nameColumn].Value != null)
                                name = this.dataGridView.Rows[rowIndex].Cells[nameColumn].Value.ToString();
                            string subscript = "";
                            if (this.dataGridView.Rows[rowIndex].Cells[subscriptColumn].Value != null)
                                subscript = this.dataGridView.Rows[rowIndex].Cells[subscriptColumn].Value.ToString();
                            if (circuitNumberInfos[infoIndex].IsEqual(name, subscript))
                                exists = true;
                        }
                        for (int addedIndex = 0; !exists && addedIndex < addedCircuitNumberInfos.Count; addedIndex = addedIndex + 1)
                        {
                            string circuitNumberName = addedCircuitNumberInfos[addedIndex].CircuitNumberName;
                            string subscript = addedCircuitNumberInfos[addedIndex].CircuitNumberSubScript;
                            if (circuitNumberInfos[infoIndex].IsEqual(circuitNumberName, subscript))
                                exists = true;
                        }
                        if (!exists)
                            addedCircuitNumberInfos.Add(circuitNumberInfos[infoIndex]);
                    }
                }
                else
                {
                    for (int infoIndex = 0; infoIndex < circuitNumberInfos.Count; infoIndex = infoIndex + 1)
                    {
                        bool exists = false;
                        for (int rowIndex = 0; !exists && rowIndex < this.dataGridView.Rows.Count; rowIndex = rowIndex + 1)
                        {
                            string name = "";
                            if (this.dataGridView.Rows[rowIndex].Cells[nameColumn].Value != null)
                                name = this.dataGridView.Rows[rowIndex].Cells[nameColumn].Value.ToString();
                            if (circuitNumberInfos[infoIndex].IsEqual(name))
                                exists = true;
                        }
                        for (int addedIndex = 0; !exists && addedIndex < addedCircuitNumberInfos.Count; addedIndex = addedIndex + 1)
                        {
                            string circuitNumberName = addedCircuitNumberInfos[addedIndex].CircuitNumberName;
                            if (circuitNumberInfos[infoIndex].IsEqual(circuitNumberName))
                                exists = true;
                        }
                        if (!exists)
                            addedCircuitNumberInfos.Add(circuitNumberInfos[infoIndex]);
                    }
                }
                // When the table already holds rows and something is to be added, AddRow(1) runs
                // once before any circuit is appended.
                if (addedCircuitNumberInfos.Count > 0 && this.BoardManagementSecondaryTable.Rows.Count > 0)
                    this.BoardManagementSecondaryTable.AddRow(1);
                // Collects the table row index of each new circuit for the selection step at the
                // end.
                List<int> values = new List<int>();
                for (int infoIndex = 0; infoIndex < addedCircuitNumberInfos.Count; infoIndex = infoIndex + 1)
                {
                    string circuitNumberName = addedCircuitNumberInfos[infoIndex].CircuitNumberName;
                    // The circuit item is created in the shared info under the candidate's name.
                    // Its ID then places the row in the table and is looked up again to find where
                    // that row landed.
                    uint circuitItem = this.boardManagementInfo.AddCircuitItem(circuitNumberName);
                    this.BoardManagementSecondaryTable.AddChildCircuit(circuitItem);
                    int num = this.BoardManagementSecondaryTable.IndexOfCircuitRow(circuitItem);
                    values.Add(num);
                    if (circuitTypeColumn != -1)
                    {
                        // The column's Tag holds its item info, whose ItemId addresses the
                        // matching cell in the table row.
                        ElectricBoardTypeSettingSecondaryItemInfo columnInfo = (ElectricBoardTypeSettingSecondaryItemInfo)this.dataGridView.Columns[circuitTypeColumn].Tag;
                        ElectricCircuitType circuitType = addedCircuitNumberInfos[infoIndex].CircuitType;
                        this.BoardManagementSecondaryTable.Rows[num].SetCellCircuitType(columnInfo.ItemId, circuitType);
                    }
                    if (subscriptColumn != -1)
                    {
                        ElectricBoardTypeSettingSecondaryItemInfo columnInfo = (ElectricBoardTypeSettingSecondaryItemInfo)this.dataGridView.Columns[subscriptColumn].Tag;
                        string subscript = addedCircuitNumberInfos[infoIndex].CircuitNumberSubScript;
                        this.BoardManagementSecondaryTable.Rows[num].SetCellText(columnInfo.ItemId, subscript);
                    }
                    string backupSubscript = addedCircuitNumberInfos[infoIndex].CircuitNumberSubScript;
                    ElectricCircuitType backupCircuitType = addedCircuitNumberInfos[infoIndex].CircuitType;
                    string parentBoardName = addedCircuitNumberInfos[infoIndex].ParentBoardName;
                    string backupCircuitNumberName = addedCircuitNumberInfos[infoIndex].CircuitNumberName;
                    // Registers the candidate's original name, parent board, type and subscript
                    // against the new circuit ID. The move handler later reads the parent board
                    // name back through TryGetDefaultParentBoardName.
                    this.boardManagementPanel.RegistDefaultNameForBackup(circuitItem, backupCircuitNumberName, parentBoardName, backupCircuitType, backupSubscript);
                }
                // The grid is refreshed from the table here, so the selection below works on the
                // rows just added.
                this.UpdateBoardManagementInfo();
                // The table row indices in values are used directly as grid row indices. This
                // relies on the grid rows lining up with the table rows after the refresh.
                if (rowSelect && this.dataGridView.SelectedCells.Count >= 1 && addedCircuitNumberInfos.Count >= 1)
                {
                    this.dataGridView.ClearSelection();
                    foreach (int rowIndex in values)
                    {
                        for (int cellIndex = 0; cellIndex < this.dataGridView.ColumnCount; cellIndex = cellIndex + 1)
                            this.dataGridView.Rows[rowIndex].Cells[cellIndex].Selected = true;
                    }
                    // Scrolls to the first circuit added, which is not necessarily the topmost new
                    // row.
                    this.dataGridView.FirstDisplayedScrollingRowIndex = values[0];
                }
            }
        }

        private void RowInsertButton_ButtonClick(object sender, EventArgs e) => this.InsertRows(true);

        /// <summary>
        /// Opens the insert menu just under the split button's left edge, at a y offset equal to
        /// the button's height.
        /// </summary>
        private void RowInsertButton_DropDownButtonClick(object sender, EventArgs e)
        {
            SplitFlatButton rowInsertButton = this.rowInsertButton;
            this.rowInsertContextMenuStrip.Show(rowInsertButton, 0, this.rowInsertButton.Height);
        }

        /// <summary>
        /// Moves the selected rows from the current board's secondary table to a board picked in a
        /// tree dialog. It rejects a move into the moved board's own subtree, keeps the main line
        /// branches in step for switchboard targets, then refreshes and reselects the moved rows.
        /// </summary>
        private void MoveRowsToOtherBoardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.dataGridView.SelectedCells.Count == 0) return;
            ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
            if (boardItem is null) return;
            ElectricBoardManagementSecondaryTable secondaryTable = this.BoardManagementSecondaryTable;
            if (secondaryTable is null) return;
            BoardManagementSelectTreeDialog selectTreeDialog = new BoardManagementSelectTreeDialog(this.boardManagementInfo, BoardManagementSelectTreeDialog.DialogMode.SelectBoard);
            selectTreeDialog.MessageText = "Please select the board to move the row to.";
            if (ModalDialog.Show(selectTreeDialog) != DialogResult.OK) return;
            ElectricBoardManagementInfoBoardItem targetBoardItem = null;
            if (!this.boardManagementInfo.TryGetBoardItem(selectTreeDialog.SelectedBoardID, ref targetBoardItem)) return;
            List<int> intList = new List<int>();
            // A row may be represented by several selected cells, so indices are made distinct.
            foreach (DataGridViewCell selectedCell in this.dataGridView.SelectedCells)
            {
                if (!intList.Contains(selectedCell.RowIndex))
                    intList.Add(selectedCell.RowIndex);
            }
            // Descending order puts the grid's new row, which is last, at the front so it can be
            // dropped here. It also lets the RemoveAt loop further down delete rows without
            // shifting the indices still to come.
            intList.Sort();
            intList.Reverse();
            if (intList.Count > 0 && this.dataGridView.Rows[intList[0]].IsNewRow)
                intList.RemoveAt(0);
            if (intList.Count <= 0) return;
            // Any row that is itself a board may not be moved into that board or any of its
            // descendants. One offending row aborts the whole move before anything is changed.
            foreach (int current in intList)
            {
                uint toUpdateBoardID = 0;
                if (current < secondaryTable.Rows.Count && secondaryTable.Rows[current].TryGetBoardID(ref toUpdateBoardID))
                {
                    ElectricBoardManagementInfoBoardItem rowBoardItem = this.boardManagementInfo.get_BoardItem(toUpdateBoardID);
                    if (rowBoardItem != null && (rowBoardItem.ContainsChildBoard(targetBoardItem.ID, true) || toUpdateBoardID == targetBoardItem.ID))
                    {
                        ValleLia.Application.MessageBox.ShowError("You can not move the line to the child's board.", "Board management");
                        return;
                    }
                }
            }
            string error = null;
            // EnabledTranslateRows checks the move without performing it and returns the reason in
            // error when it is refused.
            if (secondaryTable.EnabledTranslateRows(intList.ToArray(), targetBoardItem.ID, ref error))
            {
                // Before the rows leave, each circuit's default parent board name, if one was
                // registered, is copied onto the circuit item's BackupParentBoardName.
                foreach (int num in intList)
                {
                    uint circuitID = 0;
                    if (this.BoardManagementSecondaryTable.Rows[num].TryGetCircuitID(ref circuitID))
                    {
                        string parentBoardName = null;
                        if (this.boardManagementPanel.TryGetDefaultParentBoardName(circuitID, out parentBoardName))
                            this.boardManagementInfo.get_CircuitItem(circuitID).BackupParentBoardName = parentBoardName;
                    }
                }
                // Main line branches are handled only for switchboard targets other than the board
                // with ID 2147483648U.
                if (targetBoardItem.IsSwitchBoardType && targetBoardItem.ID != 2147483648U)
                {
                    List<ElectricMainLineManagementInfoBranchItem> branchItemList = null;
                    List<uint> uintList = null;
                    List<uint> mainLineIDs = null;
                    // From a non-root switchboard source, the rows' branches are taken out of the
                    // source's main line management first. The source's child main line IDs are
                    // read after that removal. Otherwise one null branch per row keeps
                    // branchItemList the same length as intList.
                    if (boardItem.IsSwitchBoardType && !boardItem.IsRootBoard)
                    {
                        uintList = this.MainLineManagement_DeleteRows(this.selectedBoardID, intList, ref branchItemList);
                        mainLineIDs = new List<uint>();
                        mainLineIDs.AddRange(boardItem.GetChildMainLineIDs());
                    }
                    else
                    {
                        branchItemList = new List<ElectricMainLineManagementInfoBranchItem>();
                        for (int index = 0; index < intList.Count; ++index)
                            branchItemList.Add(null);
                    }
                    // Inserts after the target's existing rows. When target and source are the
                    // same board, the moved rows are counted in that total, so they are
                    // subtracted. Example: 10 rows, 3 moved within the board gives insertIndex 7.
                    int insertIndex = targetBoardItem.BoardManagementSecondaryTable.Rows.Count;
                    if (targetBoardItem.ID == this.selectedBoardID)
                        insertIndex -= intList.Count;
                    if (!secondaryTable.TranslateRows(intList.ToArray(), targetBoardItem.ID))
                        return;
                    // Only when branches were removed from the source are its remaining main line
                    // branches recombined.
                    if (mainLineIDs != null && uintList != null)
                        this.MainLineManagement_CombineMainLineBranches(this.selectedBoardID, mainLineIDs, uintList);
                    this.MainLineManagement_InsertBranchiesToBoard(targetBoardItem.ID, insertIndex, branchItemList);
                }
                else if (!secondaryTable.TranslateRows(intList.ToArray(), targetBoardItem.ID))
                    return;
                // skipEvent is set while grid rows are removed and reselected; the selection
                // handler is called once by hand at the end instead.
                this.skipEvent = true;
                foreach (int rowIndex in intList)
                    this.dataGridView.Rows.RemoveAt(rowIndex);
                this.boardManagementPanel.UpdateTreeView();
                ElectricBoardManagementClassificationPanel classificationPanel = this.boardManagementPanel.ClassificationPanel;
                uint targetBoardID = targetBoardItem.ID;
                // The target board is selected in the classification panel after the tree is
                // rebuilt.
                classificationPanel.SetSelectedBoardID(targetBoardID, true);
                this.dataGridView.ClearSelection();
                this.UpdateBoardManagementInfo();
                // Selects the last intList.Count data rows, which is where the moved rows were
                // inserted. RowCount - 2 skips the new row. Example: RowCount 12 and 3 rows moved
                // selects rows 10, 9 and 8.
                for (int index = 0; index < intList.Count; ++index)
                {
                    int rowIndex = this.dataGridView.RowCount + -2 - index;
                    if (rowIndex >= 0 && rowIndex < this.dataGridView.RowCount - 1)
                    {
                        foreach (DataGridViewCell cell in this.dataGridView.Rows[rowIndex].Cells)
                            cell.Selected = true;
                    }
                }
                this.skipEvent = false;
                this.DataGridView_SelectionChanged(this, null);
                this.boardManagementPanel.BackupBoardManagementInfo();
            }
            else
            {
                ValleLia.Application.MessageBox.ShowError(error, "Board management");
            }
        }

        /// <summary>
        /// Asks which boards should receive circuit numbers, with the current board pre-checked.
        /// SetCircuitNumber is then run on each chosen board, with drawing suspended until the end.
        /// </summary>
        private void GetCircuitNumberStripMenuItem_Click(object sender, EventArgs e)
        {
            BoardManagementGetCircuitNumberDialog numberDialog = new BoardManagementGetCircuitNumberDialog(this.boardManagementInfo);
            UInt32Collection checkBoardIDs = new UInt32Collection();
            checkBoardIDs.Add(this.selectedBoardID);
            numberDialog.SetCheckBoardIDs(checkBoardIDs);
            // The dialog's size is restored before it opens and saved after it closes, whatever
            // the result.
            Parameters.GetWindowSize("BoardManagementGetCircuitNumberDialog.Size", numberDialog);
            DialogResult dialogResult = ModalDialog.Show(numberDialog);
            Parameters.SetWindowSize("BoardManagementGetCircuitNumberDialog.Size", numberDialog);
            if (dialogResult != DialogResult.OK) return;
            checkBoardIDs = numberDialog.GetCheckBoardIDs();
            if (checkBoardIDs.Count <= 0) return;
            Windows.SuspendDrawing(this);
            int selectedBoardId = (int)this.selectedBoardID;
            // SetCircuitNumber reads the grid, so each other chosen board is first loaded into it.
            // No rows are selected for those boards, since they are not left on screen.
            foreach (uint num in checkBoardIDs)
            {
                // The int casts keep the uint bit pattern, so this is the same test as comparing
                // the IDs as uint.
                if ((int)num != selectedBoardId)
                {
                    this.SetTableDataGridView(num);
                    this.SetCircuitNumber(false);
                }
            }
            // The current board is always reloaded. Its circuit numbers are filled in, with the
            // new rows selected, only if it was checked.
            this.SetTableDataGridView((uint)selectedBoardId);
            if (checkBoardIDs.Contains((uint)selectedBoardId))
                this.SetCircuitNumber(true);
            // One backup covers the changes to every chosen board.
            this.boardManagementPanel.BackupBoardManagementInfo();
            Windows.ResumeDrawing(this, true);
        }

        private void DeleteButton_ButtonClick(object sender, EventArgs e) => this.ClearCell();

        private void CopyToolStripMenuItem_Click(object sender, EventArgs e) => this.CopyCell();

        private void PasteToolStripMenuItem_Click(object sender, EventArgs e) => this.PasteCell();

        private void RowInsertToolStripMenuItem_Click(object sender, EventArgs e) => this.InsertRows(false);

        private void DeleteToolStripMenuItem_Click(object sender, EventArgs e) => this.ClearCell();

        private void DeleteCompleteToolStripMenuItem_Click(object sender, EventArgs e) => this.ClearCell(true);

        private void FlushUpdateButton_ButtonClick(object sender, EventArgs e) => this.boardManagementPanel.FlushUpdateBoardManagement();

        /// <summary>
        /// Gathers the entity keys of linked boards among the selected board cells and passes them
        /// on the clicked item's Tag. Cells of other kinds and boards that are not linked entities
        /// are ignored. The event is raised even when sender is not a ToolStripItem; in that case
        /// no Tag is set.
        /// </summary>
        private void SelectBoapelreBexToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripItem toolStripItem)
            {
                EntityKeys entityKeys = new EntityKeys();
                foreach (DataGridViewCell selectedCell in this.dataGridView.SelectedCells)
                {
                    if (selectedCell.Value is ElectricBoardManagementSecondaryTableBoardItemCell tableBoardItemCell)
                    {
                        ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(tableBoardItemCell.BoardID);
                        if (boardItem.IsLinkEntity())
                            entityKeys.Add(boardItem.EntityKey);
                    }
                }
                toolStripItem.Tag = entityKeys;
            }
            this.raise_SelectBoapelreBexOnDrawingClicked(sender, e);
        }

        /// <summary>
        /// Sorts the secondary table by the keys chosen in a sort dialog. Each main line or circuit
        /// row moves together with the rows that follow it, so the sort acts on whole groups.
        /// </summary>
        private void SortButton_ButtonClick(object sender, EventArgs e)
        {
            ElectricBoardManagementSecondaryTable boardManagementSecondaryTable = this.BoardManagementSecondaryTable;
            if (boardManagementSecondaryTable is null) return;
            ElectricBoardManagementInfoBoardItem boardItem = boardManagementSecondaryTable.BoardItem;
            if (boardItem is null) return;
            ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = boardItem.BoardTypeSettingTypeInfo;
            if (boardTypeSettingTypeInfo is null) return;
            uint classificationID = this.boardClassificationID;
            BoardManagementSecondaryTableRowSortDialog rowSortDialog = new BoardManagementSecondaryTableRowSortDialog(this.boardManagementPanel.Command, boardTypeSettingTypeInfo, classificationID);
            // Parameters are loaded into the dialog before it is shown and saved back only when it
            // is confirmed.
            rowSortDialog.AcquireParameters();
            if (ModalDialog.Show(rowSortDialog, this, "BoardManagementSecondaryTableRowSortDialog.DialogSize") != DialogResult.OK) return;
            rowSortDialog.UpdateParameters();
            Dictionary<int, List<int>> dictionary = new Dictionary<int, List<int>>();
            int parentRowIndex = -1;
            uint mainLineID = 0;
            uint circuitID = 0;
            // Builds the groups. A row with a main line ID or circuit ID starts a group. A row
            // with neither joins the most recent group, or stands alone if no group has started
            // yet. Example: row 0 none, row 1 circuit, row 2 none, row 3 circuit gives {0:[],
            // 1:[2], 3:[]}.
            foreach (ElectricBoardManagementSecondaryTableRow row in boardManagementSecondaryTable.Rows)
            {
                if (!row.TryGetMainLineID(ref mainLineID) && !row.TryGetCircuitID(ref circuitID))
                {
                    if (parentRowIndex < 0)
                        dictionary[row.RowIndex] = new List<int>();
                    else
                        dictionary[parentRowIndex].Add(row.RowIndex);
                }
                else
                {
                    dictionary[row.RowIndex] = new List<int>();
                    parentRowIndex = row.RowIndex;
                }
            }
            List<BoardManagementSecondaryTablePanel.SortRowItem> sortRowItemList = new List<BoardManagementSecondaryTablePanel.SortRowItem>();
            // Only group heads become sort items, keyed by grid row index. Each head's cell texts
            // are stored under the column's ItemId for the comparer to read.
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                if (dictionary.ContainsKey(row.Index))
                {
                    BoardManagementSecondaryTablePanel.SortRowItem sortRowItem = new BoardManagementSecondaryTablePanel.SortRowItem(row.Index);
                    foreach (DataGridViewCell cell in row.Cells)
                    {
                        ElectricBoardTypeSettingSecondaryItemInfo itemInfo = this.GetBoardItemInfo(cell.ColumnIndex);
                        if (itemInfo != null)
                            sortRowItem.Values[itemInfo.ItemId] = this.GetCellText(cell, itemInfo);
                    }
                    sortRowItemList.Add(sortRowItem);
                }
            }
            // The comparer gets the sort settings chosen in the dialog and orders the group heads
            // by them.
            sortRowItemList.Sort(new BoardManagementSecondaryTablePanel.SortRowItemComparer(rowSortDialog.GetSortInfos()));
            // Flattens the sorted groups back into rows, each head followed by its attached rows
            // in their old order.
            List<ElectricBoardManagementSecondaryTableRow> list = new List<ElectricBoardManagementSecondaryTableRow>();
            foreach (BoardManagementSecondaryTablePanel.SortRowItem sortRowItem in sortRowItemList)
            {
                int rowIndex = sortRowItem.RowIndex;
                list.Add(boardManagementSecondaryTable.Rows[rowIndex]);
                foreach (int key in dictionary[rowIndex])
                    list.Add(boardManagementSecondaryTable.Rows[key]);
            }
            // The list holds row objects, not indices. RowIndex is read when each row is moved,
            // and the row is placed at position index. Example: order [3, 1, 2, 0] moves the row
            // first at 3 to 0, then the row first at 1 to 1, and so on.
            for (int index = 0; index < list.Count; ++index)
                boardManagementSecondaryTable.Move(new int[1] { list[index].RowIndex }, index);
            this.boardManagementPanel.UpdateTreeView(true);
            this.boardManagementPanel.BackupBoardManagementInfo();
        }
    }
}
