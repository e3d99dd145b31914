/*
 * Handles clipboard paste, auto-fill, row insertion and deletion, and system-diagram
 * auto-completion for the grid of the selected board's secondary table. Every edit is made twice,
 * once to the DataGridView and once to the ElectricBoardManagementSecondaryTable of the board
 * named by selectedBoardID, so the two must stay row-aligned. For a switchboard-type board that is
 * not the root board, row changes are also mirrored into mainLineManagementInfo as branch
 * additions, insertions or deletions. PasteCell and AutoFill both route each target cell to a
 * handler picked by the column's item type. When anything changes, the methods finish by calling
 * boardManagementPanel.BackupBoardManagementInfo.
 */
namespace ValleLia.Commands.Electric
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using SpreadsheetGear;
    using SpreadsheetGear.Windows.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;
    using Clipboard = System.Windows.Forms.Clipboard;

    public partial class BoardManagementSecondaryTablePanel : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Writes one pasted value into the grid cell at (dstColumnIndex, dstRowIndex) and into the
        /// matching table row, choosing a handler by the column's item type. It returns false only
        /// when the selected board item or the secondary table is missing. In every other case it
        /// returns true, including columns with no item info and the computed types that are
        /// ignored, so callers treat true as "row handled" rather than "value written".
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool PasteCell_Paste(int dstColumnIndex, int dstRowIndex, object @object)
        {
            // Filled by TryGetParentMainLineID only when a new row is created below.
            uint parentMainLineID = 0;

            ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
            if ((object)boardItem == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            ValleLia.Tools.ElectricBoardManagementSecondaryTable boardManagementSecondaryTable = this.BoardManagementSecondaryTable;
            if ((object)boardManagementSecondaryTable == null)
            {
                return false;
            }

            // Pasting onto the grid's trailing new row first adds a real row to both the grid and
            // the table, so the handlers below always have an existing table row at dstRowIndex to
            // write into.
            DataGridViewCell cell = this.dataGridView.Rows[dstRowIndex].Cells[dstColumnIndex];
            if (cell.OwningRow.IsNewRow)
            {
                this.AddRow();

                // The table row is added after the grid row, so index should line up with
                // dstRowIndex. For a non-root switchboard, the new row's parent main line, if it
                // reports one, gets a matching branch so the main line data keeps one branch per
                // table row.
                int index = boardManagementSecondaryTable.AddRow(1);
                if (boardItem.IsSwitchBoardType && !boardItem.IsRootBoard && boardManagementSecondaryTable.Rows[index].TryGetParentMainLineID(ref parentMainLineID))
                {
                    this.mainLineManagementInfo.AddBranch(this.selectedBoardID, parentMainLineID);
                }
            }

            // Maps the grid column to its item setting. With no setting the column takes no value,
            // yet the method still returns true.
            ValleLia.Tools.ElectricBoardTypeSettingSecondaryItemInfo boardItemInfo = this.GetBoardItemInfo(dstColumnIndex);
            if ((object)boardItemInfo != null)
            {
                switch (boardItemInfo.ItemType)
                {
                    case ElectricBoardTypeSettingSecondaryItemType.MainLineNumber:
                        {
                            this.PasteCell_PasteMainLineItem(dstColumnIndex, dstRowIndex, @object, null);
                            break;
                        }
                    case ElectricBoardTypeSettingSecondaryItemType.CircuitBranchCircuitType:
                    {
                        this.PasteCell_PasteCircuitType(dstColumnIndex, dstRowIndex, @object);
                        break;
                    }
                    case ElectricBoardTypeSettingSecondaryItemType.CircuitLoad1:
                    {
                        this.PasteCell_PasteCircuitItem(dstColumnIndex, dstRowIndex, @object, null);
                        break;
                    }
                    case ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscript:
                    {
                        this.PasteCell_PasteCircuitNumberSubscript(dstColumnIndex, dstRowIndex, @object);
                        break;
                    }
                    case ElectricBoardTypeSettingSecondaryItemType.MainBoardNumber:
                    {
                        this.PasteCell_PasteBoardItem(dstColumnIndex, dstRowIndex, @object, null);
                        break;
                    }
                    // Gearing and breaker-rating columns share one handler, which writes the text
                    // through to the switch board.
                    case ElectricBoardTypeSettingSecondaryItemType.ReducingGear1:
                    case ElectricBoardTypeSettingSecondaryItemType.ReducingGear2:
                    case ElectricBoardTypeSettingSecondaryItemType.BreakerRatedCurrentValue:
                    {
                        this.PasteCell_PasteGearingTextToSwitchBoard(dstColumnIndex, dstRowIndex, @object);
                        break;
                    }
                    // Current, load, power, demand, index and floor columns are never written by a
                    // paste, and the switch leaves them unchanged.
                    case ElectricBoardTypeSettingSecondaryItemType.MainLineMaxCurrentValue:
                    case ElectricBoardTypeSettingSecondaryItemType.MainLineMaxCurrentValueChange:
                    case ElectricBoardTypeSettingSecondaryItemType.CircuitMaxCurrentValue:
                    case ElectricBoardTypeSettingSecondaryItemType.CircuitLoadCapacitySum:
                    case ElectricBoardTypeSettingSecondaryItemType.CircuitLoadCapacityAllSum:
                    case ElectricBoardTypeSettingSecondaryItemType.CircuitLoad2Sum:
                    case ElectricBoardTypeSettingSecondaryItemType.CircuitLoad3Sum:
                    case ElectricBoardTypeSettingSecondaryItemType.CircuitLoad4Sum:
                    case ElectricBoardTypeSettingSecondaryItemType.CircuitLoad5Sum:
                    case ElectricBoardTypeSettingSecondaryItemType.CircuitUsingPower:
                    case ElectricBoardTypeSettingSecondaryItemType.CircuitUsingPowerPhaseR:
                    case ElectricBoardTypeSettingSecondaryItemType.CircuitUsingPowerPhaseS:
                    case ElectricBoardTypeSettingSecondaryItemType.CircuitUsingPowerPhaseT:
                    case ElectricBoardTypeSettingSecondaryItemType.CircuitDemandFactor:
                    case ElectricBoardTypeSettingSecondaryItemType.CircuitIndex:
                    case ElectricBoardTypeSettingSecondaryItemType.CircuitFloor:
                    {
                        break;
                    }
                    case ElectricBoardTypeSettingSecondaryItemType.SystemDiagram:
                    {
                        this.PasteCell_PasteSystemDiagram(dstColumnIndex, dstRowIndex, @object);
                        break;
                    }
                    default:
                    {
                        // Any other column takes plain text. The value is written as text to the
                        // table cell identified by ItemId and then mirrored into the grid cell,
                        // but only when PasteCell_IsEnabledString accepts it.
                        if (this.PasteCell_IsEnabledString(@object))
                        {
                            boardManagementSecondaryTable.Rows[dstRowIndex].SetCellText(boardItemInfo.ItemId, @object.ToString());
                            cell.Value = @object.ToString();
                        }
                        break;
                    }
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Pastes the clipboard into the current selection. It reads either the panel's own copy
        /// format or a plain string, tiles the source over the selected area, and hands each target
        /// cell to ClearCell or PasteCell_Paste. After at least one success it refreshes the
        /// load-sum label, reselects the board in the classification panel and backs up the
        /// management info.
        /// </summary>
        private void PasteCell()
        {
            IDataObject dataObject = null;

            // Clipboard.GetDataObject can throw while another process holds the clipboard. It is
            // tried up to three times (n = 0, 1, 2), and only the third failure shows an error and
            // aborts. A success breaks out at once, so dataObject is non-null after the loop.
            for (int n = 0; n <= 2; n++)
            {
                try
                {
                    dataObject = Clipboard.GetDataObject();
                    break;
                }
                catch (Exception exception)
                {
                    if (n == 2)
                    {
                        string text = "Paste from clipboard";
                        string retryMessage = "The clipboard may be accessed by another process.\r\nPlease try again.";
                        string str2 = "\r\n";
                        ValleLia.Application.MessageBox.ShowError(((exception.Message + str2) + retryMessage), text);
                        return;
                    }
                }
            }

            // The custom copy format keeps typed cell objects and nulls. A plain string is wrapped
            // as a 1×1 source, so text copied from elsewhere pastes like a single copied cell.
            BoardManagementTablePanelCopyCellDatas data = dataObject.GetData(typeof(BoardManagementTablePanelCopyCellDatas)) as BoardManagementTablePanelCopyCellDatas;
            if (data == null)
            {
                String datum = dataObject.GetData(typeof(String)) as String;
                if (datum == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                data = new BoardManagementTablePanelCopyCellDatas();
                data.DatasList.Add(new object[] {datum});
            }

            int count = data.DatasList.Count;
            if (count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            
            DataGridViewSelectedArea selectedArea = this.dataGridView.SelectedArea;
            if (selectedArea.IsEmpty)
            {
                GC.KeepAlive(this);
                return;
            }

            // The source width is taken from the first row only. Rows may differ in length, so
            // each cell is checked again against its own row's length further down.
            int sourceColumnCount = data.DatasList[0].Length;
            int sourceRowCount = data.DatasList.Count;
            int columnIndex = selectedArea.ColumnIndex;
            int columnCount = selectedArea.ColumnCount;
            int rowIndex = selectedArea.RowIndex;
            int rowCount = selectedArea.RowCount;
            // A one-column or one-row selection grows to the source size. Example: the user
            // selects one cell and the source is 3 rows by 2 columns, so columnCount becomes 2 and
            // rowCount becomes 3, and the block is pasted as is from that cell. A larger selection
            // keeps its own size.
            columnCount = ((columnCount == 1) ? sourceColumnCount : columnCount);
            rowCount = ((rowCount == 1) ? sourceRowCount : rowCount);
            bool singleColumn = sourceColumnCount == 1;
            bool singleRow = sourceRowCount == 1;
            bool result = false;
            if (0 < rowCount)
            {
                // Target rows and columns past the grid's end are skipped, not added, so a paste
                // near the bottom is cut off at the last grid row, which may be the new row.
                for (int i = rowIndex; i - rowIndex < rowCount; i = i + 1)
                {
                    if (this.dataGridView.RowCount <= i)
                    {
                        continue;
                    }

                    // A single source row is repeated down every selected row. Otherwise source
                    // row i − rowIndex is used, and selected rows beyond the source are skipped,
                    // not repeated. Example: 4 selected rows and 2 source rows fill only the first
                    // 2.
                    int sourceRowIndex = singleRow ? 0 : i - rowIndex;
                    if (count <= sourceRowIndex || columnCount <= 0)
                    {
                        continue;
                    }

                    for (int k = columnIndex; k - columnIndex < columnCount; k = k + 1)
                    {
                        if (this.dataGridView.ColumnCount <= k)
                        {
                            continue;
                        }

                        // Works the same way as the row mapping: a single source column fills
                        // every selected column, and a narrower source leaves the extra columns
                        // untouched.
                        int sourceColumnIndex = singleColumn ? 0 : k - columnIndex;
                        if (data.DatasList[sourceRowIndex].Length <= sourceColumnIndex)
                        {
                            continue;
                        }

                        // Read-only cells are skipped unless they are custom text cells that show
                        // a drop-down button. Those still take pasted values through the
                        // type-specific handlers.
                        if (this.dataGridView.Rows[i].Cells[k].ReadOnly)
                        {
                            DataGridViewCustomTextCell cell = (DataGridViewCustomTextCell)this.dataGridView.Rows[i].Cells[k];
                            if ((object)cell == null || !cell.ShowDropDownButton)
                            {
                                continue;
                            }
                        }

                        // A null element in the copied data means the source cell was empty, so
                        // the target is cleared instead of pasted.
                        object cellData = data.DatasList[sourceRowIndex][sourceColumnIndex];
                        if (cellData == null)
                        {
                            if (this.ClearCell(k, i))
                            {
                                result = true;
                            }
                        }
                        else
                        {
                            // Copied table cells are re-bound to this panel's boardManagementInfo
                            // before use, so the handlers resolve IDs against the board data being
                            // pasted into.
                            if (typeof(ValleLia.Tools.ElectricBoardManagementSecondaryTableCell).IsInstanceOfType(cellData))
                            {
                                ((ValleLia.Tools.ElectricBoardManagementSecondaryTableCell)cellData).SetBoardManagementInfo(this.boardManagementInfo);
                            }
                            
                            if (this.PasteCell_Paste(k, i, cellData))
                            {
                                result = true;
                            }
                        }
                    }
                }

                // The refresh and the backup run once after the whole block, and only when at
                // least one cell was cleared or pasted.
                if (result)
                {
                    this.UpdateLoadCapacityAllSumLabel();
                    uint selectedBoardClassificationID = this.boardClassificationID;
                    this.boardManagementPanel.ClassificationPanel.SetSelectedBoardClassificationID(selectedBoardClassificationID);
                    uint value = this.selectedBoardID;
                    this.boardManagementPanel.ClassificationPanel.SetSelectedBoardID(value, false);
                    this.boardManagementPanel.BackupBoardManagementInfo();
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Repeats the value of the cell at (columnIndex, rowIndex) into count rows below it
        /// (forward) or above it (backward). It returns true when any target was written or
        /// cleared. Example: rowIndex 5 and count 3 target rows 6, 7 and 8 going forward, or rows
        /// 4, 3 and 2 going backward. The target indices go straight into Rows without a range
        /// check, so callers must keep count within the rows on that side.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool AutoFill(int columnIndex, int rowIndex, int count, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool forward)
        {
            if (this.dataGridView.Rows[rowIndex].IsNewRow)
            {
                GC.KeepAlive(this);
                return false;
            }

            object value = this.dataGridView.Rows[rowIndex].Cells[columnIndex].Value;
            ValleLia.Tools.ElectricBoardTypeSettingSecondaryItemInfo boardItemInfo = this.GetBoardItemInfo(columnIndex);
            if ((object)boardItemInfo == null)
            {
                return false;
            }

            bool result = false;
            // A null source value means an empty cell. The else branch then clears every target
            // instead of filling it.
            if (value != null)
            {
                // Returns one series value per target. Element i goes with the i-th target row,
                // but only the main line, circuit load and board handlers use it. The other
                // handlers paste the source value unchanged.
                string[] autoFillValues = ValleLia.Commands.Electric.ElectricWireManagementDialog.GetAutoFillValues(value.ToString(), count, forward);
                bool pasted = false;
                for (int i=0; i < count; i=i+1)
                {
                    // Skips the grid's new row, since fill writes only into existing rows and
                    // never creates one the way a paste does.
                    int targetRowIndex;
                    if (forward)
                    {
                        targetRowIndex = rowIndex + 1 + i;
                    }
                    else
                    {
                        targetRowIndex = rowIndex - 1 + -i;
                    }

                    if (!this.dataGridView.Rows[targetRowIndex].IsNewRow)
                    {
                        // The dispatch mirrors PasteCell_Paste. pasted is not reset between
                        // targets, and result only ever moves from false to true.
                        switch (boardItemInfo.ItemType)
                        {
                            case ElectricBoardTypeSettingSecondaryItemType.MainLineNumber:
                            {
                                pasted = this.PasteCell_PasteMainLineItem(columnIndex, targetRowIndex, value, autoFillValues[i]);
                                break;
                            }
                            case ElectricBoardTypeSettingSecondaryItemType.CircuitBranchCircuitType:
                            {
                                pasted = this.PasteCell_PasteCircuitType(columnIndex, targetRowIndex, value);
                                break;
                            }
                            case ElectricBoardTypeSettingSecondaryItemType.CircuitLoad1:
                            {
                                pasted = this.PasteCell_PasteCircuitItem(columnIndex, targetRowIndex, value, autoFillValues[i]);
                                break;
                            }
                            case ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscript:
                            {
                                pasted = this.PasteCell_PasteCircuitNumberSubscript(columnIndex, targetRowIndex, value);
                                break;
                            }
                            case ElectricBoardTypeSettingSecondaryItemType.MainBoardNumber:
                            {
                                pasted = this.PasteCell_PasteBoardItem(columnIndex, targetRowIndex, value, autoFillValues[i]);
                                break;
                            }
                            case ElectricBoardTypeSettingSecondaryItemType.ReducingGear1:
                            case ElectricBoardTypeSettingSecondaryItemType.ReducingGear2:
                            case ElectricBoardTypeSettingSecondaryItemType.BreakerRatedCurrentValue:
                            {
                                pasted = this.PasteCell_PasteGearingTextToSwitchBoard(columnIndex, targetRowIndex, value);
                                break;
                            }
                            // Computed columns are never filled. pasted keeps its previous value
                            // here.
                            case ElectricBoardTypeSettingSecondaryItemType.MainLineMaxCurrentValue:
                            case ElectricBoardTypeSettingSecondaryItemType.MainLineMaxCurrentValueChange:
                            case ElectricBoardTypeSettingSecondaryItemType.CircuitMaxCurrentValue:
                            case ElectricBoardTypeSettingSecondaryItemType.CircuitLoadCapacitySum:
                            case ElectricBoardTypeSettingSecondaryItemType.CircuitLoadCapacityAllSum:
                            case ElectricBoardTypeSettingSecondaryItemType.CircuitLoad2Sum:
                            case ElectricBoardTypeSettingSecondaryItemType.CircuitLoad3Sum:
                            case ElectricBoardTypeSettingSecondaryItemType.CircuitLoad4Sum:
                            case ElectricBoardTypeSettingSecondaryItemType.CircuitLoad5Sum:
                            case ElectricBoardTypeSettingSecondaryItemType.CircuitUsingPower:
                            case ElectricBoardTypeSettingSecondaryItemType.CircuitUsingPowerPhaseR:
                            case ElectricBoardTypeSettingSecondaryItemType.CircuitUsingPowerPhaseS:
                            case ElectricBoardTypeSettingSecondaryItemType.CircuitUsingPowerPhaseT:
                            case ElectricBoardTypeSettingSecondaryItemType.CircuitDemandFactor:
                            case ElectricBoardTypeSettingSecondaryItemType.CircuitIndex:
                            case ElectricBoardTypeSettingSecondaryItemType.CircuitFloor:
                            {
                                break;
                            }
                            default:
                            {
                                pasted = this.PasteCell_Paste(columnIndex, targetRowIndex, value);
                                break;
                            }
                        }

                        if (pasted)
                        {
                            result = true;
                        }
                    }
                }
            }
            else
            {
                // Clearing also skips the new row. Each successful ClearCell marks the fill as
                // having changed something.
                for (int j = 0; j < count; j = j + 1)
                {
                    int targetRowIndex;
                    if (forward)
                    {
                        targetRowIndex = rowIndex + 1 + j;
                    }
                    else
                    {
                        targetRowIndex = rowIndex - 1 + -j;
                    }

                    if (!this.dataGridView.Rows[targetRowIndex].IsNewRow && this.ClearCell(columnIndex, targetRowIndex))
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Inserts empty rows above the selected rows. With showDialog it asks for the count and
        /// inserts only above the topmost selected row. Without it, one row goes above each
        /// distinct selected row. The new rows end up selected, and the management info is backed
        /// up once at the end.
        /// </summary>
        private void InsertRows([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool showDialog)
        {
            int rowIndex;

            ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
            if ((object)boardItem == null)
            {
                GC.KeepAlive(this);
                return;
            }

            ValleLia.Tools.ElectricBoardManagementSecondaryTable boardManagementSecondaryTable = this.BoardManagementSecondaryTable;
            if ((object)boardManagementSecondaryTable != null)
            {
                if (this.dataGridView.SelectedCells.Count == 0)
                {
                    GC.KeepAlive(this);
                    return;
                }

                BoardManagementSecondaryTableRowAddDialog dialog = new BoardManagementSecondaryTableRowAddDialog();
                dialog.RowCount = 1;
                // Without the dialog, RowCount keeps the preset value of 1. A cancelled dialog, or
                // a count of zero entered in it, inserts nothing.
                if (showDialog && ModalDialog.Show(dialog) != DialogResult.OK)
                {
                    GC.KeepAlive(this);
                    return;
                }

                if (dialog.RowCount == 0)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // Many selected cells can share a row, so the row indices are de-duplicated before
                // inserting.
                List<int> list = new List<int>();
                foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
                {
                    if (!list.Contains(cell.RowIndex))
                    {
                        list.Add(cell.RowIndex);
                    }
                }

                if (list.Count == 0)
                {
                    GC.KeepAlive(this);
                    return;
                }

                list.Sort();
                // After sorting, the repeated RemoveAt(1) leaves only list[0], the lowest selected
                // row, when the dialog chose the count.
                if (showDialog && 2 <= list.Count)
                {
                    do
                    {
                        list.RemoveAt(1);
                    }
                    while (2 <= list.Count);
                }

                // skipEvent is held true while rows are inserted and selected one by one. It is
                // cleared before DataGridView_SelectionChanged is called once directly with the
                // final selection.
                this.skipEvent = true;
                this.dataGridView.ClearSelection();
                bool currentCellSet = false;
                uint parentMainLineID = 0;
                int columnIndex = 0;

                // Rows are processed from the highest index down, so inserting at a lower index
                // never shifts a row still waiting its turn. Example: rows 2 and 5 are selected
                // with a count of 1, so a row is inserted at 5 and then at 2, and the original row
                // 5 ends up at 7.
                for (int i = list.Count - 1; -1 < i; i = i - 1)
                {
                    rowIndex = list[i];
                    for (int j = 0; j < dialog.RowCount; j = j + 1)
                    {
                        this.InsertRow(rowIndex);
                        if (!currentCellSet)
                        {
                            this.dataGridView.CurrentCell = this.dataGridView.Rows[rowIndex].Cells[0];
                            currentCellSet = true;
                        }
                        foreach (DataGridViewCell item in this.dataGridView.Rows[rowIndex].Cells)
                        {
                            item.Selected = true;
                        }

                        // The table gets the same insertion at the same index as the grid, keeping
                        // them aligned. For a non-root switchboard, the new row's parent main line
                        // and column index place a matching branch in mainLineManagementInfo.
                        boardManagementSecondaryTable.InsertRow(rowIndex, 1);
                        if (boardItem.IsSwitchBoardType && !boardItem.IsRootBoard && boardManagementSecondaryTable.Rows[rowIndex].TryGetParentMainLineID(ref parentMainLineID, ref columnIndex))
                        {
                            this.mainLineManagementInfo.InsertBranch(this.selectedBoardID, parentMainLineID, columnIndex);
                        }
                    }
                }

                // Invalidate redraws the grid after the bulk change.
                this.skipEvent = false;
                this.DataGridView_SelectionChanged(this, null);
                this.dataGridView.Invalidate();
                this.boardManagementPanel.BackupBoardManagementInfo();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Deletes every row that holds a selected cell. On success it refreshes the panel's tree
        /// view and backs up the management info.
        /// </summary>
        private void DeleteRow()
        {
            if ((object)this.BoardManagementSecondaryTable != null)
            {
                if (this.dataGridView.SelectedCells.Count == 0)
                {
                    GC.KeepAlive(this);
                    return;
                }

                List<int> list = new List<int>();
                foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
                {
                    if (!list.Contains(cell.RowIndex))
                    {
                        list.Add(cell.RowIndex);
                    }
                }

                bool removeItem = false;
                // removeItem is passed on to the table's RemoveRows. It is true only when
                // selectedBoardID equals this particular constant.
                if (this.selectedBoardID == 2147483648u)
                {
                    removeItem = true;
                }

                if (this.DeleteRows(list, removeItem))
                {
                    this.boardManagementPanel.UpdateTreeView();
                    this.boardManagementPanel.BackupBoardManagementInfo();
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Removes the listed rows from the table and then from the grid, in that order. The table
        /// may refuse the removal as a whole, and rows whose board is a link entity are kept on the
        /// root board. It returns false when nothing could be attempted. Note that indexList is
        /// sorted, reversed and filtered in place, so the caller's list changes.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool DeleteRows(List<int> indexList, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool removeItem)
        {
            ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.selectedBoardID);
            if ((object)boardItem == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            ValleLia.Tools.ElectricBoardManagementSecondaryTable boardManagementSecondaryTable = this.BoardManagementSecondaryTable;
            if ((object)boardManagementSecondaryTable == null)
            {
                return false;
            }

            // Sorting in descending order lets rows be removed one index at a time without
            // shifting the indices still to be removed.
            indexList.Sort();
            indexList.Reverse();
            if (indexList.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            // The grid's new row is always last, so after the descending sort only indexList[0]
            // can be it. It has no table row and is dropped.
            if (this.dataGridView.Rows[indexList[0]].IsNewRow)
            {
                indexList.RemoveAt(0);
            }

            // The table can reject the whole set. In that case nothing is removed from either the
            // table or the grid.
            if (!boardManagementSecondaryTable.EnabledRemoveRows(indexList.ToArray()))
            {
                GC.KeepAlive(this);
                return false;
            }

            // On the root board, rows whose board ID resolves to a link-entity board are taken out
            // of the list. The index is stepped back after RemoveAt so the element that moved into
            // slot i is checked too.
            if (boardItem.IsRootBoard)
            {
                uint boardID = 0;
                for (int i = 0; i < indexList.Count; i=i+1)
                {
                    if (boardManagementSecondaryTable.Rows[indexList[i]].TryGetBoardID(ref boardID))
                    {
                        ElectricBoardManagementInfoBoardItem boardManagementInfoBoardItem = null;
                        if (this.boardManagementInfo.TryGetBoardItem(boardID, ref boardManagementInfoBoardItem) && boardManagementInfoBoardItem.IsLinkEntity())
                        {
                            indexList.RemoveAt(i);
                            i = i - 1;
                        }
                    }
                }
            }

            // For a non-root switchboard, the main line data is updated before the rows go. The
            // IDs returned from deleting branches and the board's child main line IDs are both
            // captured beforehand and used to merge the remaining branches after the table rows
            // are removed.
            if (boardItem.IsSwitchBoardType && !boardItem.IsRootBoard)
            {
                List<ElectricMainLineManagementInfoBranchItem> branchItems = null;
                List<uint> list = this.MainLineManagement_DeleteRows(this.selectedBoardID, indexList, ref branchItems);
                List<uint> childMainLineIDs = new List<uint>();
                childMainLineIDs.AddRange(boardItem.GetChildMainLineIDs());
                if (boardManagementSecondaryTable.RemoveRows(indexList.ToArray(), removeItem))
                {
                    this.MainLineManagement_CombineMainLineBranches(this.selectedBoardID, childMainLineIDs, list);
                }
                else
                {
                    return true;
                }
            }
            else if (!boardManagementSecondaryTable.RemoveRows(indexList.ToArray(), removeItem))
            {
                return true;
            }

            this.skipEvent = true;
            // Grid rows are removed in the same descending order as the table rows, keeping both
            // aligned. skipEvent is set around the removals, and the selection handler then runs
            // once.
            using (List<int>.Enumerator enumerator = indexList.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    do
                    {
                        int index = enumerator.Current;
                        this.dataGridView.Rows.RemoveAt(index);
                    }
                    while (enumerator.MoveNext());
                }
            }
            this.skipEvent = false;
            this.DataGridView_SelectionChanged(this, null);

            return true;
        }

        /// <summary>
        /// Recomputes the system-diagram shape of every diagram cell in the selection, or in the
        /// whole table when all is set. GetChangedShape derives each shape from the surrounding
        /// cells, and the result is written to both the grid and the table. It reports success only
        /// if at least one cell held or received a shape.
        /// </summary>
        private AutoCompleteResult AutoCompleteSystemDiagram([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool all)
        {
            int startRowIndex, startColumnIndex, endRowIndex, endColumnIndex;
            {
                DataGridViewSelectedArea selectedArea = this.dataGridView.SelectedArea;
                startRowIndex = selectedArea.RowIndex;
                // The inclusive end comes from start plus count minus one. Example: RowIndex 3
                // with RowCount 4 covers rows 3 to 6.
                endRowIndex = (selectedArea.RowCount + selectedArea.RowIndex)-1;
                startColumnIndex = selectedArea.ColumnIndex;
                endColumnIndex = (selectedArea.ColumnCount + selectedArea.ColumnIndex)-1;
            }

            // Collects the grid indices of all diagram columns. fromColumnIndex and toColumnIndex
            // hold the first and last of them and bound the range used when all is set.
            int fromColumnIndex = -1, toColumnIndex = -1;
            List<int> tableSystemDiagramColumnIndexList = new List<int>();
            for (int columnIndex = 0; columnIndex < this.dataGridView.Columns.Count; ++columnIndex)
            {
                ElectricBoardTypeSettingSecondaryItemInfo info = this.GetBoardItemInfo(columnIndex);
                if (info != null)
                {
                    if (info.ItemType == ElectricBoardTypeSettingSecondaryItemType.SystemDiagram)
                    {
                        tableSystemDiagramColumnIndexList.Add(columnIndex);
                        if (fromColumnIndex == -1)
                        {
                            fromColumnIndex = columnIndex;
                        }
                        toColumnIndex = columnIndex;
                    }
                }
            }

            if (tableSystemDiagramColumnIndexList.Count == 0)
            {
                GC.KeepAlive(this);
                return AutoCompleteResult.CreateFailureResult();
            }

            // With all set, the range becomes every grid row and the span from the first to the
            // last diagram column.
            if (all)
            {
                startRowIndex = 0;
                startColumnIndex = fromColumnIndex;
                endRowIndex = this.dataGridView.Rows.Count-1;
                endColumnIndex = toColumnIndex;
            }

            ValleLia.Tools.ElectricBoardManagementInfo managementInfo = this.boardManagementInfo;
            if ((object)managementInfo == null)
            {
                GC.KeepAlive(this);
                return AutoCompleteResult.CreateFailureResult();
            }

            ValleLia.Tools.ElectricBoardManagementInfoBoardItem boardItem = managementInfo.get_BoardItem(this.selectedBoardID);
            if ((object)boardItem == null)
            {
                GC.KeepAlive(this);
                return AutoCompleteResult.CreateFailureResult();
            }

            AutoCompleteSystemDiagramItemList list = AutoCompleteSystemDiagramItemList.CreateListFromBoardItem(boardItem);
            if (list.Count == 0)
            {
                GC.KeepAlive(this);
                return AutoCompleteResult.CreateFailureResult("No cells available for autoComplete.");
            }

            ValleLia.Tools.ElectricBoardManagementSecondaryTable boardManagementSecondaryTable = this.BoardManagementSecondaryTable;
            if ((object)boardManagementSecondaryTable == null)
            {
                GC.KeepAlive(this);
                return AutoCompleteResult.CreateFailureResult();
            }

            // Computed once, together with the shape set below, and passed to GetChangedShape for
            // every cell, so each cell reads the same snapshot of the list.
            Dictionary<int, SortedSet<int>> containsCorner1Columns = list.GetContainsCorner1Columns();

            HashSet<ElectricBoardManagementSystemDiagramShape> hashSet = new HashSet<ElectricBoardManagementSystemDiagramShape>(ElectricBoardManagementSystemDiagram.Parts);
            int changedCount = 0;
            // Rows are also bounded by the table's row count, so the grid's trailing new row,
            // which has no table row, is never written.
            for (int rowIndex = startRowIndex; rowIndex <= endRowIndex && rowIndex < boardManagementSecondaryTable.Rows.Count; rowIndex = rowIndex + 1)
            {
                for (int gridColumnIndex = startColumnIndex; gridColumnIndex <= endColumnIndex; gridColumnIndex = gridColumnIndex + 1)
                {
                    ElectricBoardTypeSettingSecondaryItemInfo boardItemInfo = this.GetBoardItemInfo(gridColumnIndex);
                    if ((object)boardItemInfo != null && boardItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.SystemDiagram)
                    {
                        // The shape list is addressed by the position among diagram columns, not
                        // by grid index. Example: diagram columns at grid indices 7, 8 and 9 map
                        // to 0, 1 and 2. Non-diagram columns inside the range are skipped.
                        int diagramColumnIndex = tableSystemDiagramColumnIndexList.IndexOf(gridColumnIndex);
                        AutoCompleteSystemDiagramAroundCellData aroundCellData = list.GetAroundCellData(rowIndex, diagramColumnIndex);
                        ElectricBoardManagementSystemDiagramShape currentShape = aroundCellData.Shapes[AutoCompleteSystemDiagramAroundCellData.direction.c];
                        ElectricBoardManagementSystemDiagramShape changedShape = this.GetChangedShape(rowIndex, diagramColumnIndex, list, hashSet, containsCorner1Columns);
                        // A cell counts when it had a shape before or gets one now. A cell that
                        // keeps the same non-None shape therefore still counts, while a cell that
                        // stays empty does not.
                        if (currentShape != ElectricBoardManagementSystemDiagramShape.None || ElectricBoardManagementSystemDiagramShape.None != changedShape)
                        {
                            changedCount = changedCount+1;
                        }

                        this.dataGridView.Rows[rowIndex].Cells[gridColumnIndex].Value = changedShape;

                        // A None shape removes the cell from the table row instead of storing
                        // None, so empty diagram cells have no table entry.
                        if (changedShape != ElectricBoardManagementSystemDiagramShape.None)
                        {
                            boardManagementSecondaryTable.Rows[rowIndex].SetCellSystemDiagram(boardItemInfo.ItemId, changedShape);
                        }
                        else
                        {
                            boardManagementSecondaryTable.Rows[rowIndex].RemoveCell(boardItemInfo.ItemId);
                        }
                    }
                }
            }

            // The backup runs only when some cell was counted. Otherwise the failure result
            // carries the same message as when the board has no diagram items.
            if (changedCount != 0)
            {
                this.boardManagementPanel.BackupBoardManagementInfo();
                AutoCompleteResult successResult = AutoCompleteResult.CreateSuccessResult();
                GC.KeepAlive(this);
                return successResult;
            }
            else
            {
                AutoCompleteResult failureResult = AutoCompleteResult.CreateFailureResult("No cells available for autoComplete.");
                GC.KeepAlive(this);
                return failureResult;
            }
        }
    }
}
