/*
 * Handles clear, copy and paste for the secondary table grid of the board management panel,
 * keeping the grid, the table's model rows and the board, main line and circuit records in step.
 * ClearCell groups the selected cells by row, deletes fully selected rows, clears the rest cell by
 * cell, and then refreshes the tree, the selection and the totals. CopyCell puts a rectangle of
 * values on the clipboard. The PasteCell_ helpers each write one value into a destination cell,
 * renaming the record already there or creating a new one, and return whether anything changed.
 */
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 2次テーブルを操作するパネル
    /// </summary>
    public partial class BoardManagementSecondaryTablePanel : UserControl
    {
        /// <summary>
        /// セルクリア
        /// </summary>
        /// <param name="removeItem">機器削除</param>
        private void ClearCell(bool removeItem)
        {
            DataGridViewSelectedCellCollection selectedCells = this.dataGridView.SelectedCells;
            // With nothing selected the method returns at once, so no tree refresh or backup
            // happens.
            if (selectedCells.Count <= 0)
            {
                GC.KeepAlive(this);
                return;
            }
            // When the selected board ID is 0x80000000, removeItem is forced to true whatever the
            // caller passed, so every delete and clear below runs in removal mode.
            removeItem |= this.selectedBoardID == 0x80000000u;
            // Maps each row index to the selected cells in that row, which lets whole-row
            // selections be told apart from partial ones.
            Dictionary<int, List<DataGridViewCell>> dictionary = new Dictionary<int, List<DataGridViewCell>>();
            bool anyCleared = false;
            foreach (DataGridViewCell selectedCell in selectedCells)
            {
                // Header cells report a negative row or column index, so they are left out of the
                // grouping.
                if (selectedCell.RowIndex >= 0 && selectedCell.ColumnIndex >= 0)
                {
                    List<DataGridViewCell> value = null;
                    if (!dictionary.TryGetValue(selectedCell.RowIndex, out value))
                    {
                        value = new List<DataGridViewCell>();
                        dictionary[selectedCell.RowIndex] = value;
                    }
                    value.Add(selectedCell);
                }
            }
            List<int> list = new List<int>();
            foreach (int key2 in dictionary.Keys)
            {
                int columnCount = this.dataGridView.ColumnCount;
                // A row counts as fully selected only when its selected cell count equals the
                // grid's column count. For example, with 5 columns, a row with all 5 cells
                // selected goes to DeleteRows, while a row with 2 selected cells is cleared cell
                // by cell.
                if (dictionary[key2].Count == columnCount)
                {
                    list.Add(key2);
                }
            }
            if (0 < list.Count)
            {
                // Rows are deleted from the highest index down, so removing one row does not shift
                // the indexes of rows still waiting to be deleted.
                list.Sort();
                list.Reverse();
                if (this.DeleteRows(list, removeItem))
                {
                    anyCleared = true;
                }
            }
            // Partly selected rows are also handled from the bottom up, matching the deletion
            // order above.
            List<int> rowIndexes = new List<int>();
            foreach (int key in dictionary.Keys)
            {
                rowIndexes.Add(key);
            }
            rowIndexes.Sort();
            rowIndexes.Reverse();
            foreach (int item in rowIndexes)
            {
                // Rows passed to DeleteRows are skipped here whether or not DeleteRows reported a
                // change.
                if (!list.Contains(item))
                {
                    // A cell whose clear fails is tried once more after the rest of its row has
                    // been cleared, so clears that depend on another cell in the same row being
                    // emptied first can still succeed.
                    List<DataGridViewCell> retryCells = new List<DataGridViewCell>();
                    foreach (DataGridViewCell item2 in dictionary[item])
                    {
                        if (this.ClearCell(item2.ColumnIndex, item2.RowIndex, removeItem))
                        {
                            anyCleared = true;
                        }
                        else
                        {
                            retryCells.Add(item2);
                        }
                    }
                    foreach (DataGridViewCell item3 in retryCells)
                    {
                        if (this.ClearCell(item3.ColumnIndex, item3.RowIndex, removeItem))
                        {
                            anyCleared = true;
                        }
                    }
                }
            }
            // The refresh steps run only if at least one delete or clear reported a change.
            if (anyCleared)
            {
                // The tree is rebuilt first, then the classification and board selections are
                // restored on the classification panel. executeEvent: false restores the board
                // selection without raising its selection event.
                this.boardManagementPanel.UpdateTreeView();
                uint boardClassificationID = this.boardClassificationID;
                this.boardManagementPanel.ClassificationPanel.SetSelectedBoardClassificationID(boardClassificationID);
                uint selectedBoardID = this.selectedBoardID;
                this.boardManagementPanel.ClassificationPanel.SetSelectedBoardID(selectedBoardID, executeEvent: false);
                // For the board ID 0x80000000 the whole grid is reloaded. Other boards keep their
                // grid and only the load capacity total is recalculated.
                if (this.selectedBoardID == 0x80000000u)
                {
                    this.SetTableDataGridView(2147483648u);
                }
                else
                {
                    this.UpdateLoadCapacityAllSumLabel();
                }
                // The backup is taken after all changes and refreshes, so it captures the final
                // state.
                this.boardManagementPanel.BackupBoardManagementInfo();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Parameterless overload that clears cell contents without removing items, unless the
        /// selected board forces removal as described above.
        /// </summary>
        private void ClearCell()
        {
            this.ClearCell(removeItem: false);
        }

        /// <summary>
        /// 子分電盤全取得
        /// </summary>
        /// <param name="boardID">電源盤ID</param>
        /// <param name="getBoardIDs">子分電盤ID取得先</param>
        private void ClearCell_GetAllMainLineIDs(uint boardID, List<uint> getBoardIDs)
        {
            // Walks the board tree depth first from boardID and appends the ID of each non-root
            // switchboard-type board it reaches, following each child main line to its child
            // boards.
            ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(boardID);
            // A board that is not a switchboard type, or is the root board, is neither added nor
            // descended into, so the recursion ends there.
            if (boardItem.IsSwitchBoardType && !boardItem.IsRootBoard)
            {
                getBoardIDs.Add(boardID);
                using (IEnumerator<uint> enumerator = boardItem.GetChildMainLineIDs().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        uint mainLineID = enumerator.Current;
                        foreach (uint childBoardID in this.boardManagementInfo.get_MainLineItem(mainLineID).GetChildBoardIDs())
                        {
                            ElectricBoardManagementInfoBoardItem boardItem2 = this.boardManagementInfo.get_BoardItem(childBoardID);
                            // The recursion passes the same list through every level, so all
                            // results collect in the caller's list in depth-first order.
                            this.ClearCell_GetAllMainLineIDs(boardItem2.ID, getBoardIDs);
                        }
                    }
                    GC.KeepAlive(this);
                    return;
                }
            }
            GC.KeepAlive(this);
        }

        private void ClearCell_PostProcessingByRemoveMainLineCell(int deletedMainLineRowIndex, uint deletedMainLineParentSwitchBoardID, uint deletedMainLineID)
        {
            // Nothing is done when the deleted main line's parent switchboard ID is 2147483648.
            if (deletedMainLineParentSwitchBoardID != 2147483648u)
            {
                ElectricBoardManagementSecondaryTable boardManagementSecondaryTable = this.boardManagementInfo.get_BoardItem(deletedMainLineParentSwitchBoardID).BoardManagementSecondaryTable;
                // Zero means no preceding main line has been found yet.
                uint previousMainLineID = 0u;
                using (IEnumerator<uint> enumerator = boardManagementSecondaryTable.GetChildMainLineIDs().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        uint current = enumerator.Current;
                        // Enumeration stops at the first main line whose row is at or below the
                        // deleted row. With IDs enumerated in row order, previousMainLineID ends up as the last
                        // main line above it. For example, if main lines sit at rows 0, 4 and 9
                        // and row 4 is deleted, the branches go to the main line at row 0.
                        if (boardManagementSecondaryTable.IndexOfMainLineRow(current) >= deletedMainLineRowIndex)
                        {
                            break;
                        }
                        previousMainLineID = current;
                    }
                }
                // When no main line lies above the deleted one, previousMainLineID stays 0 and its branches are
                // removed together with it.
                if (previousMainLineID != 0)
                {
                    // Both main lines are looked up before the removal below, because the deleted
                    // one's branches must still be readable when they are copied.
                    ElectricMainLineManagementInfoMainLineItem mainLine = this.mainLineManagementInfo.GetMainLine(deletedMainLineParentSwitchBoardID, deletedMainLineID);
                    ElectricMainLineManagementInfoMainLineItem mainLine2 = this.mainLineManagementInfo.GetMainLine(deletedMainLineParentSwitchBoardID, previousMainLineID);
                    foreach (ElectricMainLineManagementInfoBranchItem branch in mainLine.Branches)
                    {
                        // Each branch is copied into a new branch appended to the preceding main
                        // line, so the copies follow any branches it already has.
                        mainLine2.AddBranch().Copy(branch);
                    }
                }
                // The deleted main line's entry is removed in every case, after its branches have
                // been copied or when there was no main line above to take them.
                this.mainLineManagementInfo.RemoveMainLine(deletedMainLineParentSwitchBoardID, deletedMainLineID);
                GC.KeepAlive(this);
            }
        }

        private void CopyCell()
        {
            // The selected area is treated as a rectangle given by its top-left row and column and
            // its size.
            DataGridViewSelectedArea selectedArea = this.dataGridView.SelectedArea;
            int rowIndex = selectedArea.RowIndex;
            int rowCount = selectedArea.RowCount;
            int columnIndex = selectedArea.ColumnIndex;
            int columnCount = selectedArea.ColumnCount;
            BoardManagementTablePanelCopyCellDatas boardManagementTablePanelCopyCellDatas = new BoardManagementTablePanelCopyCellDatas();
            if (0 < rowCount)
            {
                int currentRowIndex = rowIndex;
                int rowsLeft = rowCount;
                while (rowsLeft > 0)
                {
                    // Each row of the area becomes one array with one slot per selected column.
                    // For example, an area at row 3 and column 1 of 2 rows by 3 columns yields two
                    // arrays holding columns 1 to 3 of rows 3 and 4.
                    object[] array = new object[columnCount];
                    int columnOffset = 0;
                    if (0 < columnCount)
                    {
                        do
                        {
                            // For the grid's new-row placeholder the array is left full of nulls,
                            // but it is still added, so the copied data keeps its rectangular
                            // shape.
                            if (!this.dataGridView.Rows[currentRowIndex].IsNewRow)
                            {
                                object obj = this.CopyCell_GetValue(currentRowIndex, columnOffset + columnIndex);
                                array[columnOffset] = obj;
                            }
                            columnOffset++;
                        }
                        while (columnOffset < columnCount);
                    }
                    boardManagementTablePanelCopyCellDatas.DatasList.Add(array);
                    currentRowIndex++;
                    rowsLeft--;
                }
            }
            // Clipboard.SetDataObject throws when another process holds the clipboard, so the call
            // is retried.
            bool clipboardSet = false;
            int tryCount = 0;
            while (!clipboardSet)
            {
                try
                {
                    Clipboard.SetDataObject(boardManagementTablePanelCopyCellDatas);
                    clipboardSet = true;
                }
                catch (Exception ex)
                {
                    // tryCount is 0, 1 and then 2 on the first three failures. The error message
                    // is shown only after the third failure, and the loop then gives up.
                    if (tryCount == 2)
                    {
                        string title = "Copy to Clipboard";
                        string text = "The clipboard may be accessed by another process.\r\nPlease try again.";
                        string lineBreak = "\r\n";
                        ValleLia.Application.MessageBox.ShowError(ex.Message + lineBreak + text, title);
                        GC.KeepAlive(this);
                        break;
                    }
                }
                // The counter also advances after a successful call, but clipboardSet is then true
                // and the loop ends.
                tryCount++;
            }
        }

        private object CopyCell_GetValue(int rowIndex, int columnIndex)
        {
            // Returns null when no board is selected or the table model is missing, so those cells
            // copy as empty.
            ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
            if (boardItem == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            ElectricBoardManagementSecondaryTable boardManagementSecondaryTable = this.BoardManagementSecondaryTable;
            if (boardManagementSecondaryTable == null)
            {
                return null;
            }
            ElectricBoardTypeSettingSecondaryItemInfo boardItemInfo = this.GetBoardItemInfo(columnIndex);
            uint MainLineID = 0u;
            ElectricBoardManagementInfoMainLineItem MainLineItem = null;
            // For a switchboard-type board, the power supply type, phase and voltage columns of a
            // row that holds a known main line are read from the main line record instead of from
            // the grid. PasteCell_PasteGearingTextToSwitchBoard writes the same three values back.
            if (boardItemInfo != null && boardItem.IsSwitchBoardType && (boardItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.PowerSupplyType || boardItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Phase || boardItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Voltage) && boardManagementSecondaryTable.Rows[rowIndex].TryGetMainLineID(ref MainLineID) && this.boardManagementInfo.TryGetMainLineItem(MainLineID, ref MainLineItem))
            {
                switch (boardItemInfo.ItemType)
                {
                    case ElectricBoardTypeSettingSecondaryItemType.Voltage:
                        GC.KeepAlive(this);
                        return MainLineItem.Voltage;
                    case ElectricBoardTypeSettingSecondaryItemType.Phase:
                        GC.KeepAlive(this);
                        return MainLineItem.Phase;
                    case ElectricBoardTypeSettingSecondaryItemType.PowerSupplyType:
                        GC.KeepAlive(this);
                        return MainLineItem.PowerSupplyType;
                }
            }
            // Every other cell copies the grid cell's current value as it is.
            object value = this.dataGridView.Rows[rowIndex].Cells[columnIndex].Value;
            GC.KeepAlive(this);
            return value;
        }

        private bool PasteCell_IsEnabledString(object @object)
        {
            // Circuit type values are rejected as text, so they cannot be pasted into name or text
            // columns through ToString. Every other value is accepted.
            if (@object is ElectricCircuitType)
            {
                return false;
            }
            return true;
        }

        private bool PasteCell_PasteBoardItem(int dstColumnIndex, int dstRowIndex, object @object, string overwriteName)
        {
            DataGridViewCell dataGridViewCell = this.dataGridView.Rows[dstRowIndex].Cells[dstColumnIndex];
            // The value type of the destination cell decides the mode: a board item cell renames
            // the board already there, and anything else creates or writes a new value.
            ElectricBoardManagementSecondaryTableBoardItemCell dstBoardItemCell = dataGridViewCell.Value as ElectricBoardManagementSecondaryTableBoardItemCell;
            ElectricBoardManagementSecondaryTableBoardItemCell srcBoardItemCell = @object as ElectricBoardManagementSecondaryTableBoardItemCell;
            // Without column settings for the destination column there is no item ID to write to,
            // so nothing is pasted.
            ElectricBoardTypeSettingSecondaryItemInfo boardItemInfo = this.GetBoardItemInfo(dstColumnIndex);
            if (boardItemInfo == null)
            {
                return false;
            }
            bool result = false;
            if (dstBoardItemCell != null)
            {
                ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(dstBoardItemCell.BoardID);
                if (boardItem != null)
                {
                    uint newClassificationID = 0u;
                    string newValue = "";
                    // A copied board cell supplies both the source board's name and its
                    // classification. Plain pasted text supplies only a name.
                    if (srcBoardItemCell != null)
                    {
                        ElectricBoardManagementInfoBoardItem srcBoardItem = this.boardManagementInfo.get_BoardItem(srcBoardItemCell.BoardID);
                        if (srcBoardItem != null)
                        {
                            newClassificationID = srcBoardItem.BoardClassificationID;
                            newValue = srcBoardItem.Name;
                        }
                    }
                    else if (this.PasteCell_IsEnabledString(@object))
                    {
                        newValue = @object.ToString();
                    }
                    // An empty name, for example from a source board that no longer exists, leaves
                    // the board untouched and returns false.
                    if (!string.IsNullOrEmpty(newValue))
                    {
                        // overwriteName replaces the pasted name, but only after a non-empty name
                        // was obtained from the source.
                        if (!string.IsNullOrEmpty(overwriteName))
                        {
                            newValue = overwriteName;
                        }
                        // Each child circuit of a distribution board stores the board's previous
                        // name in BackupParentBoardName before the rename takes effect.
                        string oldName = boardItem.Name;
                        boardItem.Name = newValue;
                        if (boardItem.IsDistributionBoardType)
                        {
                            foreach (uint circuitID in boardItem.GetChildCircuitIDs())
                            {
                                this.boardManagementInfo.get_CircuitItem(circuitID).BackupParentBoardName = oldName;
                            }
                        }
                        // A change of classification moves the board within the tree, so the whole
                        // tree is rebuilt. A rename alone only refreshes that board's node.
                        if (newClassificationID != 0u && boardItem.BoardClassificationID != newClassificationID)
                        {
                            boardItem.BoardClassificationID = newClassificationID;
                            this.boardManagementPanel.UpdateTreeView();
                        }
                        else
                        {
                            uint id = boardItem.ID;
                            this.boardManagementPanel.TreeViewPanel.UpdateBoardNode(id);
                        }
                        result = true;
                    }
                }
            }
            else
            {
                uint newClassificationID2 = 0u;
                string newValue2 = "";
                if (srcBoardItemCell != null)
                {
                    ElectricBoardManagementInfoBoardItem srcBoardItem2 = this.boardManagementInfo.get_BoardItem(srcBoardItemCell.BoardID);
                    if (srcBoardItem2 != null)
                    {
                        newClassificationID2 = srcBoardItem2.BoardClassificationID;
                        newValue2 = srcBoardItem2.Name;
                    }
                }
                else if (this.PasteCell_IsEnabledString(@object))
                {
                    // Pasted text creates a board with classification 2147483649. A copied board
                    // keeps its own classification.
                    newClassificationID2 = 2147483649u;
                    newValue2 = @object.ToString();
                }
                if (!string.IsNullOrEmpty(newValue2))
                {
                    if (!string.IsNullOrEmpty(overwriteName))
                    {
                        newValue2 = overwriteName;
                    }
                    ElectricBoardManagementSecondaryTableRow row = this.BoardManagementSecondaryTable.Rows[dstRowIndex];
                    // If the row does not accept a board cell, the name is stored as plain cell
                    // text and no board record is created.
                    if (row.EnabledSetCellBoard())
                    {
                        uint board_id = this.boardManagementInfo.AddBoardItem(newValue2, newClassificationID2);
                        row.SetCellBoard(boardItemInfo.ItemId, board_id);
                        ElectricBoardManagementSecondaryTableCell oCell = null;
                        if (row.TryGetCell(boardItemInfo.ItemId, ref oCell))
                        {
                            // The grid cell is given the model's cell object, so it shows the same
                            // value as the table row.
                            dataGridViewCell.Value = oCell;
                        }
                        this.boardManagementPanel.UpdateTreeView();
                        // The tree is rebuilt so the new board has a node, and that node is
                        // expanded.
                        this.boardManagementPanel.TreeViewPanel.ExpandBoard(board_id);
                    }
                    else
                    {
                        row.SetCellText(boardItemInfo.ItemId, newValue2);
                        dataGridViewCell.Value = newValue2;
                    }
                    result = true;
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        private bool PasteCell_PasteMainLineItem(int dstColumnIndex, int dstRowIndex, object @object, string overwriteName)
        {
            // A selected board is needed because adding a main line below depends on the board's
            // type and ID.
            ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
            if (boardItem == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            DataGridViewCell dataGridViewCell = this.dataGridView.Rows[dstRowIndex].Cells[dstColumnIndex];
            ElectricBoardManagementSecondaryTableMainLineItemCell dstMainLineItemCell = dataGridViewCell.Value as ElectricBoardManagementSecondaryTableMainLineItemCell;
            ElectricBoardManagementSecondaryTableMainLineItemCell srcMainLineItemCell = @object as ElectricBoardManagementSecondaryTableMainLineItemCell;
            ElectricBoardTypeSettingSecondaryItemInfo boardItemInfo = this.GetBoardItemInfo(dstColumnIndex);
            if (boardItemInfo == null)
            {
                return false;
            }
            bool result = false;
            if (dstMainLineItemCell != null)
            {
                ElectricBoardManagementInfoMainLineItem mainLineItem = this.boardManagementInfo.get_MainLineItem(dstMainLineItemCell.MainLineID);
                if (mainLineItem != null)
                {
                    string newValue = "";
                    if (srcMainLineItemCell != null)
                    {
                        ElectricBoardManagementInfoMainLineItem srcMainLineItem = this.boardManagementInfo.get_MainLineItem(srcMainLineItemCell.MainLineID);
                        if (srcMainLineItem != null)
                        {
                            newValue = srcMainLineItem.Name;
                        }
                    }
                    else if (this.PasteCell_IsEnabledString(@object))
                    {
                        newValue = @object.ToString();
                    }
                    if (!string.IsNullOrEmpty(newValue))
                    {
                        if (!string.IsNullOrEmpty(overwriteName))
                        {
                            newValue = overwriteName;
                        }
                        string text = newValue;
                        // The name is made unique among main lines, with the item's own current
                        // name still allowed. For example, pasting "A" when "A" and "A (2)" exist
                        // gives "A (3)". If the item is itself named "A (2)", the loop stops at "A
                        // (2)" and the name stays as it is.
                        if (!newValue.Equals(mainLineItem.Name))
                        {
                            int suffixNumber = 2;
                            if (this.boardManagementInfo.ContainsMainLineItem(newValue))
                            {
                                while (!text.Equals(mainLineItem.Name))
                                {
                                    text = newValue + " (" + suffixNumber + ")";
                                    suffixNumber++;
                                    if (!this.boardManagementInfo.ContainsMainLineItem(text))
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        // The main line is renamed in place, so only its own tree node is
                        // refreshed.
                        mainLineItem.Name = text;
                        uint id = mainLineItem.ID;
                        this.boardManagementPanel.TreeViewPanel.UpdateMainLineNode(id);
                        result = true;
                    }
                }
            }
            else
            {
                string newValue2 = "";
                if (srcMainLineItemCell != null)
                {
                    ElectricBoardManagementInfoMainLineItem srcMainLineItem2 = this.boardManagementInfo.get_MainLineItem(srcMainLineItemCell.MainLineID);
                    if (srcMainLineItem2 != null)
                    {
                        newValue2 = srcMainLineItem2.Name;
                    }
                }
                else if (this.PasteCell_IsEnabledString(@object))
                {
                    newValue2 = @object.ToString();
                }
                if (!string.IsNullOrEmpty(newValue2))
                {
                    if (!string.IsNullOrEmpty(overwriteName))
                    {
                        newValue2 = overwriteName;
                    }
                    ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow = this.BoardManagementSecondaryTable.Rows[dstRowIndex];
                    string mainLineName = newValue2;
                    int newSuffixNumber = 2;
                    // A new main line always gets a name no other main line has. For example, with
                    // "A" and "A (2)" taken, the do-while tries "A (2)" and then settles on "A
                    // (3)".
                    if (this.boardManagementInfo.ContainsMainLineItem(newValue2))
                    {
                        do
                        {
                            mainLineName = newValue2 + " (" + newSuffixNumber + ")";
                            newSuffixNumber++;
                        }
                        while (this.boardManagementInfo.ContainsMainLineItem(mainLineName));
                    }
                    // The main line record is created first, and its ID is then bound to the
                    // destination cell of the table row.
                    uint mainLineID = this.boardManagementInfo.AddMainLineItem(mainLineName);
                    electricBoardManagementSecondaryTableRow.SetCellMainLine(boardItemInfo.ItemId, mainLineID);
                    // Branch bookkeeping in the main line management data is done only for
                    // non-root switchboard-type boards.
                    if (boardItem.IsSwitchBoardType && !boardItem.IsRootBoard)
                    {
                        // branchCount counts the rows from the destination down to, but not including,
                        // the next row that holds a main line, or to the end of the table. For
                        // example, with the destination at row 3 and the next main line at row 6,
                        // branchCount is 3.
                        int branchCount = 1;
                        int nextRowIndex = dstRowIndex + 1;
                        uint nextMainLineID = 0u;
                        if (nextRowIndex < this.BoardManagementSecondaryTable.Rows.Count)
                        {
                            while (!this.BoardManagementSecondaryTable.Rows[nextRowIndex].TryGetMainLineID(ref nextMainLineID))
                            {
                                branchCount++;
                                nextRowIndex++;
                                if (nextRowIndex >= this.BoardManagementSecondaryTable.Rows.Count)
                                {
                                    break;
                                }
                            }
                        }
                        uint ParentMainLineID = 0u;
                        int ParentIndex = 0;
                        // If the row above belongs to a parent main line, branchCount branches starting
                        // just after that row's index are moved from the parent to the new main
                        // line. Otherwise the new main line is registered with branchCount branches of
                        // its own.
                        if (dstRowIndex >= 1 && this.BoardManagementSecondaryTable.Rows[dstRowIndex - 1].TryGetParentMainLineID(ref ParentMainLineID, ref ParentIndex))
                        {
                            uint boardManagementFileID = boardItem.ID;
                            // The source and destination board are the same board, so the branches
                            // only move from the parent main line to the new one.
                            this.mainLineManagementInfo.MoveBranches(boardManagementFileID, ParentMainLineID, ParentIndex + 1, branchCount, boardManagementFileID, mainLineID);
                        }
                        else
                        {
                            this.mainLineManagementInfo.AddMainLine(boardItem.ID, mainLineID, branchCount);
                        }
                    }
                    ElectricBoardManagementSecondaryTableCell oCell = null;
                    if (electricBoardManagementSecondaryTableRow.TryGetCell(boardItemInfo.ItemId, ref oCell))
                    {
                        // The grid cell is refreshed from the model cell after the binding, and
                        // the tree is rebuilt so the new main line can be expanded.
                        dataGridViewCell.Value = oCell;
                    }
                    this.boardManagementPanel.UpdateTreeView();
                    this.boardManagementPanel.TreeViewPanel.ExpandMainLine(mainLineID);
                    result = true;
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        private bool PasteCell_PasteCircuitItem(int dstColumnIndex, int dstRowIndex, object @object, string overwriteName)
        {
            DataGridViewCell dataGridViewCell = this.dataGridView.Rows[dstRowIndex].Cells[dstColumnIndex];
            // As with boards, an existing circuit cell is renamed, and any other destination gets
            // a newly created circuit.
            ElectricBoardManagementSecondaryTableCircuitItemCell dstCircuitItemCell = dataGridViewCell.Value as ElectricBoardManagementSecondaryTableCircuitItemCell;
            ElectricBoardManagementSecondaryTableCircuitItemCell srcCircuitItemCell = @object as ElectricBoardManagementSecondaryTableCircuitItemCell;
            ElectricBoardTypeSettingSecondaryItemInfo boardItemInfo = this.GetBoardItemInfo(dstColumnIndex);
            if (boardItemInfo == null)
            {
                return false;
            }
            bool result = false;
            if (dstCircuitItemCell != null)
            {
                ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.get_CircuitItem(dstCircuitItemCell.CircuitID);
                if (circuitItem != null)
                {
                    string newValue = "";
                    if (srcCircuitItemCell != null)
                    {
                        ElectricBoardManagementInfoCircuitItem srcCircuitItem = this.boardManagementInfo.get_CircuitItem(srcCircuitItemCell.CircuitID);
                        if (srcCircuitItem != null)
                        {
                            newValue = srcCircuitItem.Name;
                        }
                    }
                    else if (this.PasteCell_IsEnabledString(@object))
                    {
                        newValue = @object.ToString();
                    }
                    if (!string.IsNullOrEmpty(newValue))
                    {
                        if (!string.IsNullOrEmpty(overwriteName))
                        {
                            newValue = overwriteName;
                        }
                        // Circuit names are not checked for uniqueness, so a paste can give two
                        // circuits the same name.
                        circuitItem.Name = newValue;
                        uint id = circuitItem.ID;
                        this.boardManagementPanel.TreeViewPanel.UpdateCircuitNode(id);
                        result = true;
                    }
                }
            }
            else
            {
                string newValue2 = "";
                if (srcCircuitItemCell != null)
                {
                    ElectricBoardManagementInfoCircuitItem srcCircuitItem2 = this.boardManagementInfo.get_CircuitItem(srcCircuitItemCell.CircuitID);
                    if (srcCircuitItem2 != null)
                    {
                        newValue2 = srcCircuitItem2.Name;
                    }
                }
                else if (this.PasteCell_IsEnabledString(@object))
                {
                    newValue2 = @object.ToString();
                }
                if (!string.IsNullOrEmpty(newValue2))
                {
                    if (!string.IsNullOrEmpty(overwriteName))
                    {
                        newValue2 = overwriteName;
                    }
                    ElectricBoardManagementSecondaryTableRow electricBoardManagementSecondaryTableRow = this.BoardManagementSecondaryTable.Rows[dstRowIndex];
                    // Unlike board pastes, a new circuit is created and bound without checking
                    // whether the row accepts it.
                    uint circuitID = this.boardManagementInfo.AddCircuitItem(newValue2);
                    electricBoardManagementSecondaryTableRow.SetCellCircuit(boardItemInfo.ItemId, circuitID);
                    ElectricBoardManagementSecondaryTableCell oCell = null;
                    if (electricBoardManagementSecondaryTableRow.TryGetCell(boardItemInfo.ItemId, ref oCell))
                    {
                        dataGridViewCell.Value = oCell;
                    }
                    this.boardManagementPanel.UpdateTreeView();
                    this.boardManagementPanel.TreeViewPanel.ExpandCircuit(circuitID);
                    result = true;
                }
            }
            // The load capacity total is recalculated whether or not the paste changed anything.
            this.UpdateLoadCapacityAllSumLabel();
            return result;
        }

        private bool PasteCell_PasteCircuitType(int dstColumnIndex, int dstRowIndex, object @object)
        {
            DataGridViewCell dataGridViewCell = this.dataGridView.Rows[dstRowIndex].Cells[dstColumnIndex];
            ElectricCircuitType electricCircuitType = default(ElectricCircuitType);
            try
            {
                // This is an unboxing cast, so any value that is not a boxed ElectricCircuitType
                // makes it throw, and the paste is turned down with false.
                electricCircuitType = (ElectricCircuitType)@object;
            }
            catch (Exception)
            {
                GC.KeepAlive(this);
                return false;
            }
            ElectricBoardTypeSettingSecondaryItemInfo boardItemInfo = this.GetBoardItemInfo(dstColumnIndex);
            if (boardItemInfo == null)
            {
                return false;
            }
            // The grid cell and the model row receive the same circuit type value.
            dataGridViewCell.Value = electricCircuitType;
            this.BoardManagementSecondaryTable.Rows[dstRowIndex].SetCellCircuitType(boardItemInfo.ItemId, electricCircuitType);
            GC.KeepAlive(this);
            return true;
        }

        private bool PasteCell_PasteCircuitNumberSubscript(int dstColumnIndex, int dstRowIndex, object @object)
        {
            DataGridViewCell dataGridViewCell = this.dataGridView.Rows[dstRowIndex].Cells[dstColumnIndex];
            ElectricBoardTypeSettingSecondaryItemInfo boardItemInfo = this.GetBoardItemInfo(dstColumnIndex);
            if (boardItemInfo == null)
            {
                return false;
            }
            // Circuit type values are rejected here. Anything else is stored as its ToString text
            // in both the model row and the grid cell.
            if (!this.PasteCell_IsEnabledString(@object))
            {
                return false;
            }
            this.BoardManagementSecondaryTable.Rows[dstRowIndex].SetCellText(boardItemInfo.ItemId, @object.ToString());
            dataGridViewCell.Value = @object.ToString();
            GC.KeepAlive(this);
            return true;
        }

        private bool PasteCell_PasteSystemDiagram(int dstColumnIndex, int dstRowIndex, object @object)
        {
            if (@object == null)
            {
                return false;
            }
            // Only an exact ElectricBoardManagementSystemDiagramShape is accepted, because GetType
            // is compared instead of using an is check.
            if (@object.GetType() != typeof(ElectricBoardManagementSystemDiagramShape))
            {
                GC.KeepAlive(this);
                return false;
            }
            ElectricBoardManagementSecondaryTable boardManagementSecondaryTable = this.BoardManagementSecondaryTable;
            if (boardManagementSecondaryTable == null)
            {
                return false;
            }
            DataGridViewCell dataGridViewCell = this.dataGridView.Rows[dstRowIndex].Cells[dstColumnIndex];
            ElectricBoardTypeSettingSecondaryItemInfo boardItemInfo = this.GetBoardItemInfo(dstColumnIndex);
            ElectricBoardManagementSystemDiagramShape systemDiagramShape = (ElectricBoardManagementSystemDiagramShape)@object;
            // The same shape object is placed in the grid cell and in the model row.
            dataGridViewCell.Value = systemDiagramShape;
            boardManagementSecondaryTable.Rows[dstRowIndex].SetCellSystemDiagram(boardItemInfo.ItemId, systemDiagramShape);
            GC.KeepAlive(this);
            return true;
        }

        private bool PasteCell_PasteGearingTextToSwitchBoard(int dstColumnIndex, int dstRowIndex, object @object)
        {
            ElectricBoardManagementInfoMainLineItem newText = null;
            _ = this.dataGridView.Rows[dstRowIndex].Cells[dstColumnIndex];
            ElectricBoardTypeSettingSecondaryItemInfo boardItemInfo = this.GetBoardItemInfo(dstColumnIndex);
            if (boardItemInfo == null)
            {
                return false;
            }
            if (!this.PasteCell_IsEnabledString(@object))
            {
                return false;
            }
            // The text is stored only when the destination row holds a main line and that main
            // line's record exists.
            uint MainLineID = 0u;
            if (!this.BoardManagementSecondaryTable.Rows[dstRowIndex].TryGetMainLineID(ref MainLineID))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!this.boardManagementInfo.TryGetMainLineItem(MainLineID, ref newText))
            {
                GC.KeepAlive(this);
                return false;
            }
            // The column's item type picks which main line property receives the text. For any
            // other item type nothing is written, yet the method still returns true.
            switch (boardItemInfo.ItemType)
            {
                case ElectricBoardTypeSettingSecondaryItemType.Voltage:
                    newText.Voltage = @object.ToString();
                    break;
                case ElectricBoardTypeSettingSecondaryItemType.Phase:
                    newText.Phase = @object.ToString();
                    break;
                case ElectricBoardTypeSettingSecondaryItemType.PowerSupplyType:
                    newText.PowerSupplyType = @object.ToString();
                    break;
            }
            GC.KeepAlive(this);
            return true;
        }
    }
}
