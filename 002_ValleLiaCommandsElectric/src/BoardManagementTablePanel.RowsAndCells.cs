/*
 * Builds and edits the rows and columns of the board management grid, and keeps them in step with
 * the BoardManagementTable rows and the boardManagementInfo items behind them. AddColumn makes one
 * grid column per setting item and stores that item in the column's Tag. AddRow and InsertRow
 * create grid rows, then SetCells reads each column's Tag and the selected board's type to attach
 * cell painting and button handlers, so columns must exist before rows are wired. ClearCell works
 * from the current selection: it deletes fully selected rows, clears the other cells through the
 * item-specific setters or RemoveCell, then refreshes the panel once. CopyCell puts raw cell
 * values on the clipboard, and PasteCell_PasteBoardItem turns a pasted value into a renamed or
 * newly created board; both use the same grid row index to reach BoardManagementTable.Rows.
 */
using ValleLia;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric;

public partial class BoardManagementTablePanel : UserControl
{
    /// <summary>
    /// Attaches handlers to every cell of one new row, picking them by the
    /// ElectricBoardTypeSettingItemInfo that AddColumn stored in the owning column's Tag. Handlers
    /// are added with +=, so each call adds another subscription; AddRow and InsertRow call it once
    /// per new row.
    /// </summary>
    private void SetCells(DataGridViewRow row)
{
    // With no selected board item the method returns before touching any cell. The load-name case
    // below needs the board's switch or distribution type to choose its handlers.
    ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
    if (boardItem == null)
    {
        return;
    }

    foreach (DataGridViewCell dataGridViewCell in row.Cells)
    {
        // Text cells and combo-box cells are told apart by runtime type; AddColumn makes a
        // combo-box column only for ItemCircuitType and text columns for every other item.
        if (typeof(DataGridViewCustomTextCell).IsInstanceOfType(dataGridViewCell))
        {
            DataGridViewCustomTextCell dataGridViewCustomTextCell = (DataGridViewCustomTextCell)dataGridViewCell;
            // A column whose Tag is not an ElectricBoardTypeSettingItemInfo falls to the else
            // branch and is wired as a row-number cell.
            if (dataGridView.Columns[dataGridViewCell.ColumnIndex].Tag is ElectricBoardTypeSettingItemInfo electricBoardTypeSettingItemInfo)
            {
                switch (electricBoardTypeSettingItemInfo.ItemType)
                {
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemNameText:
                    dataGridViewCustomTextCell.DropDownButtonClicked += FreeTextCell_DropDownButtonClicked;
                    break;

                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemCircuitList:
                    dataGridViewCustomTextCell.CellContentPainting += LinkItemCell_CellContentPainting;
                    dataGridViewCustomTextCell.ImageButtonClicked += LinkItemCell_ImageButtonClicked;
                    break;

                // A text cell for this item gets no handlers here; circuit-type combo-box cells
                // are wired in the branch further down.
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemCircuitType:
                    break;

                // Board number cells get the link painter only while the panel's Debug flag is
                // set; otherwise no handler is attached.
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemBoardNo:
                    if (boardManagementPanel.Debug)
                    {
                        dataGridViewCustomTextCell.CellContentPainting += LinkItemCell_CellContentPainting;
                    }

                    break;

                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemBoardName:
                    dataGridViewCustomTextCell.DropDownButtonClicked += TextCell_DropDownButtonClicked;
                    break;

                // On a switchboard the load name gets the same link painting and image-button
                // handlers as ItemCircuitList; on a distribution board it gets its own painter
                // plus the free-text drop-down. A board of neither type gets no handlers, while
                // AddColumn splits on IsSwitchBoardType alone.
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadName:
                    if (boardItem.IsSwitchBoardType)
                    {
                        dataGridViewCustomTextCell.CellContentPainting += LinkItemCell_CellContentPainting;
                        dataGridViewCustomTextCell.ImageButtonClicked += LinkItemCell_ImageButtonClicked;
                    }
                    else if (boardItem.IsDistributionBoardType)
                    {
                        dataGridViewCustomTextCell.CellContentPainting += LoadNameCell_CellContentPainting;
                        dataGridViewCustomTextCell.DropDownButtonClicked += FreeTextCell_DropDownButtonClicked;
                    }

                    break;

                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadVoltage:
                    dataGridViewCustomTextCell.CellContentPainting += VoltageCell_CellContentPainting;
                    dataGridViewCustomTextCell.DropDownButtonClicked += VoltageCell_DropDownButtonClicked;
                    break;

                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadPhase:
                    dataGridViewCustomTextCell.CellContentPainting += PhaseCell_CellContentPainting;
                    dataGridViewCustomTextCell.DropDownButtonClicked += PhaseCell_DropDownButtonClicked;
                    break;

                // These four load items share one painter, and ClearCell resets the same four as a
                // group through SetLoadCapacity.
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadDemandFactor:
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadPowerFactor:
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadEquipmentCapacity:
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacity:
                    dataGridViewCustomTextCell.CellContentPainting += LoadCapacityCell_CellContentPainting;
                    break;

                // The four individual variants share a separate painter and are reset together
                // through SetLoadCapacityIndividual in ClearCell.
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityIndividual:
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadPowerFactorIndividual:
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadEquipmentCapacityIndividual:
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacitySumIndividual:
                    dataGridViewCustomTextCell.CellContentPainting += LoadCapacityIndividualCell_CellContentPainting;
                    break;

                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemPartsCount:
                    dataGridViewCustomTextCell.CellContentPainting += PartsCountCell_CellContentPainting;
                    break;

                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemPartsCode:
                    dataGridViewCustomTextCell.CellContentPainting += PartsCodeCell_CellContentPainting;
                    dataGridViewCustomTextCell.DropDownButtonClicked += FreeTextCell_DropDownButtonClicked;
                    break;

                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemPartsItemName:
                    dataGridViewCustomTextCell.CellContentPainting += PartsItemNameCell_CellContentPainting;
                    dataGridViewCustomTextCell.DropDownButtonClicked += FreeTextCell_DropDownButtonClicked;
                    break;

                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemOpeMaxCurrent:
                    dataGridViewCustomTextCell.CellContentPainting += OpeMaxCurrentCell_CellContentPainting;
                    dataGridViewCustomTextCell.DropDownButtonClicked += OpeMaxCurrentCell_DropDownButtonClicked;
                    break;
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemConstructionSection:
                    dataGridViewCustomTextCell.CellContentPainting += ConstructionSectionCell_CellContentPainting;
                    dataGridViewCustomTextCell.DropDownButtonClicked += ConstructionSectionCell_DropDownButtonClicked;
                    break;
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemStartMethod:
                    dataGridViewCustomTextCell.CellContentPainting += StartMethodCell_CellContentPainting;
                    dataGridViewCustomTextCell.DropDownButtonClicked += StartMethodCell_DropDownButtonClicked;
                    break;
                }
            }
            else
            {
                // Only RowNumberCell_CellContentPainting is attached, and the stored value is set
                // to an empty string.
                dataGridViewCustomTextCell.CellContentPainting += RowNumberCell_CellContentPainting;
                dataGridViewCustomTextCell.Value = "";
            }
        }
        else if (typeof(DataGridViewCustomComboBoxCell).IsInstanceOfType(dataGridViewCell))
        {
            DataGridViewCustomComboBoxCell dataGridViewCustomComboBoxCell = (DataGridViewCustomComboBoxCell)dataGridViewCell;
            // The Tag is cast directly here, so combo-box columns rely on AddColumn having tagged
            // them. Circuit-type cells start at ElectricCircuitType.Power, the same value
            // ClearCell restores when such a cell is cleared.
            if (((ElectricBoardTypeSettingItemInfo)dataGridView.Columns[dataGridViewCell.ColumnIndex].Tag).ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemCircuitType)
            {
                dataGridViewCustomComboBoxCell.DrawItem += CircuitTypeCell_DrawItem;
                dataGridViewCustomComboBoxCell.DropDown += CircuitTypeCell_DropDown;
                dataGridViewCustomComboBoxCell.Value = ElectricCircuitType.Power;
            }
        }
    }
}

    /// <summary>
    /// Appends one grid row and wires its cells; BoardManagementTable is not touched here. The
    /// returned index is where Rows.Add placed the row.
    /// </summary>
    private int AddRow()
    {
        int rowIndex = dataGridView.Rows.Add();
        SetCells(dataGridView.Rows[rowIndex]);
        return rowIndex;
    }

    /// <summary>
    /// Inserts one row at index, shifting later rows down. For example, inserting at 2 in a
    /// five-row grid moves old row 2 to row 3, and only the new row is passed to SetCells.
    /// </summary>
    private void InsertRow(int index)
    {
        dataGridView.Rows.Insert(index, 1);
        SetCells(dataGridView.Rows[index]);
    }

    /// <summary>
    /// Builds a column whose class and buttons depend on the item type, viewerMode and
    /// isSwitchBoardType, tags it with itemInfo, and returns its index. In viewer mode every column
    /// is read-only and its buttons are hidden. ItemPartsCount is read-only in every mode.
    /// </summary>
    private int AddColumn(ElectricBoardTypeSettingItemInfo itemInfo, bool isSwitchBoardType)
    {
        // Set for computed or list-driven items so that, once the column is added, it joins
        // DragAutoFillDisableColumns.
        bool noDragAutoFill = false;
        DataGridViewColumn val;
        switch (itemInfo.ItemType)
        {
        // ButtonImageKey and ShowImageButton are set together, and the image button is hidden
        // whenever viewerMode makes the column read-only.
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemCircuitList:
        {
            DataGridViewCustomTextColumn dataGridViewCustomTextColumn = new DataGridViewCustomTextColumn();
            dataGridViewCustomTextColumn.ButtonImageKey = "HyperLinkEdit";
            dataGridViewCustomTextColumn.ShowImageButton = !viewerMode;
            dataGridViewCustomTextColumn.ReadOnly = viewerMode;
            val = dataGridViewCustomTextColumn;
            break;
        }
        // The only combo-box column. SetCells depends on this to wire the CircuitTypeCell handlers
        // and the Power default.
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemCircuitType:
        {
            DataGridViewCustomComboBoxColumn dataGridViewCustomComboBoxColumn = new DataGridViewCustomComboBoxColumn();
            dataGridViewCustomComboBoxColumn.ReadOnly = viewerMode;
            val = dataGridViewCustomComboBoxColumn;
            break;
        }
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemBoardNo:
        {
            DataGridViewCustomTextColumn dataGridViewCustomTextColumn3 = new DataGridViewCustomTextColumn();
            dataGridViewCustomTextColumn3.ReadOnly = viewerMode;
            val = dataGridViewCustomTextColumn3;
            break;
        }
        // Switchboards get the link image button and other boards get a drop-down button, both
        // hidden in viewer mode.
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadName:
        {
            DataGridViewCustomTextColumn dataGridViewCustomTextColumn2 = new DataGridViewCustomTextColumn();
            dataGridViewCustomTextColumn2.ReadOnly = viewerMode;
            if (isSwitchBoardType)
            {
                dataGridViewCustomTextColumn2.ButtonImageKey = "HyperLinkEdit";
                dataGridViewCustomTextColumn2.ShowImageButton = !viewerMode;
            }
            else
            {
                dataGridViewCustomTextColumn2.ShowDropDownButton = !viewerMode;
            }
            val = dataGridViewCustomTextColumn2;
            break;
        }
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadVoltage:
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadPhase:
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemOpeMaxCurrent:
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemConstructionSection:
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemStartMethod:
        {
            DataGridViewCustomTextColumn dataGridViewCustomTextColumn7 = new DataGridViewCustomTextColumn();
            dataGridViewCustomTextColumn7.ReadOnly = viewerMode;
            // The drop-down shows only when the board is not a switchboard and the panel is not in
            // viewer mode. For example, a distribution board in edit mode shows it, but a
            // switchboard never does.
            dataGridViewCustomTextColumn7.ShowDropDownButton = !isSwitchBoardType && !viewerMode;
            noDragAutoFill = true;
            val = dataGridViewCustomTextColumn7;
            break;
        }
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadDemandFactor:
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacity:
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadPowerFactor:
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadEquipmentCapacity:
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityIndividual:
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadPowerFactorIndividual:
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadEquipmentCapacityIndividual:
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacitySumIndividual:
        {
            DataGridViewCustomTextColumn dataGridViewCustomTextColumn6 = new DataGridViewCustomTextColumn();
            dataGridViewCustomTextColumn6.ReadOnly = viewerMode;
            noDragAutoFill = true;
            val = dataGridViewCustomTextColumn6;
            break;
        }
        // Parts count ignores viewerMode and is always read-only, so ClearCell refuses its cells.
        case ElectricBoardTypeSettingItemInfo.SystemItem.ItemPartsCount:
        {
            DataGridViewCustomTextColumn dataGridViewCustomTextColumn5 = new DataGridViewCustomTextColumn();
            dataGridViewCustomTextColumn5.ReadOnly = true;
            noDragAutoFill = true;
            val = dataGridViewCustomTextColumn5;
            break;
        }
        // Every other item, such as ItemNameText, ItemBoardName, ItemPartsCode and
        // ItemPartsItemName, gets a text column with a drop-down button in edit mode.
        default:
        {
            DataGridViewCustomTextColumn dataGridViewCustomTextColumn8 = new DataGridViewCustomTextColumn();
            dataGridViewCustomTextColumn8.ReadOnly = viewerMode;
            dataGridViewCustomTextColumn8.ShowDropDownButton = !viewerMode;
            val = dataGridViewCustomTextColumn8;
            break;
        }
        }
        // The name is the prefix followed by ItemId, e.g. ItemId 12 gives "dataGridViewColumn.12".
        // The Tag keeps itemInfo for every later lookup by column index.
        val.Name = "dataGridViewColumn." + itemInfo.ItemId;
        val.HeaderText = itemInfo.ItemTitle;
        // Header clicks cannot reorder rows, which keeps grid row i paired with
        // BoardManagementTable.Rows[i] as the clearing and paste code assumes.
        val.SortMode = DataGridViewColumnSortMode.NotSortable;
        val.Tag = itemInfo;
        dataGridView.Columns.Add(val);
        // The column is registered for disabled drag auto-fill only after Columns.Add has placed
        // it in the grid.
        if (noDragAutoFill)
        {
            dataGridView.DragAutoFillDisableColumns.Add(val);
        }
        // The new column is appended, so its index is the last one. For example, with four
        // existing columns the result is 4.
        return dataGridView.ColumnCount - 1;
    }

    /// <summary>
    /// Takes the switchboard flag from the selected board; with no board selected, it passes false
    /// and load-name columns get a drop-down button.
    /// </summary>
    private int AddColumn(ElectricBoardTypeSettingItemInfo itemInfo)
    {
        bool isSwitchBoardType = false;
        ElectricBoardManagementInfoBoardItem? electricBoardManagementInfoBoardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
        if (electricBoardManagementInfoBoardItem != null)
        {
            isSwitchBoardType = electricBoardManagementInfoBoardItem.IsSwitchBoardType;
        }
        return AddColumn(itemInfo, isSwitchBoardType);
    }

    /// <summary>
    /// Returns false when it refuses: viewer mode, indices out of range, a read-only cell, the
    /// new-row placeholder, a main line the row won't release, or a link-entity board while
    /// selectedBoardID is 2147483648u. Otherwise it returns true, even if RemoveCell then reports
    /// nothing removed. The bulk ClearCell uses the result both to decide the refresh and to retry
    /// refused cells.
    /// </summary>
    private bool ClearCell(int columnIndex, int rowIndex, bool removeItem)
    {
        if (viewerMode)
        {
            return false;
        }
        // Out-of-range indices return false instead of throwing, so callers may pass stale
        // selection indices.
        if (rowIndex >= 0 && rowIndex < dataGridView.RowCount && columnIndex >= 0 && columnIndex < dataGridView.ColumnCount)
        {
            DataGridViewCell dataGridViewCell = dataGridView.Rows[rowIndex].Cells[columnIndex];
            if (dataGridViewCell.ReadOnly)
            {
                return false;
            }
            // The grid's new-row placeholder is never cleared.
            if (dataGridViewCell.OwningRow.IsNewRow)
            {
                return false;
            }
            // Every column reaching here is cast to ElectricBoardTypeSettingItemInfo, so it must
            // carry the Tag set by AddColumn.
            ElectricBoardTypeSettingItemInfo electricBoardTypeSettingItemInfo = (ElectricBoardTypeSettingItemInfo)dataGridView.Columns[dataGridViewCell.ColumnIndex].Tag;
            // Computed items are reset through their setters instead of being removed. They are
            // passed -1.0, or null for phase, construction section and start method, and these
            // branches skip RemoveCell.
            if (electricBoardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacity || electricBoardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadDemandFactor || electricBoardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadPowerFactor || electricBoardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadEquipmentCapacity)
            {
                SetLoadCapacity(BoardManagementTable.Rows[dataGridViewCell.RowIndex], electricBoardTypeSettingItemInfo, -1.0);
            }
            else if (electricBoardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityIndividual || electricBoardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadPowerFactorIndividual || electricBoardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacitySumIndividual || electricBoardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadEquipmentCapacityIndividual)
            {
                SetLoadCapacityIndividual(BoardManagementTable.Rows[dataGridViewCell.RowIndex], electricBoardTypeSettingItemInfo, -1.0);
            }
            else if (electricBoardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadPhase)
            {
                SetPhase(BoardManagementTable.Rows[dataGridViewCell.RowIndex], electricBoardTypeSettingItemInfo, null);
            }
            else if (electricBoardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadVoltage)
            {
                SetVoltage(BoardManagementTable.Rows[dataGridViewCell.RowIndex], electricBoardTypeSettingItemInfo, -1.0);
            }
            else if (electricBoardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemOpeMaxCurrent)
            {
                SetOpeMaxCurrent(BoardManagementTable.Rows[dataGridViewCell.RowIndex], electricBoardTypeSettingItemInfo, -1.0);
            }
            else if (electricBoardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemConstructionSection)
            {
                SetConstructionSection(BoardManagementTable.Rows[dataGridViewCell.RowIndex], electricBoardTypeSettingItemInfo, null);
            }
            else if (electricBoardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemStartMethod)
            {
                SetStartMethod(BoardManagementTable.Rows[dataGridViewCell.RowIndex], electricBoardTypeSettingItemInfo, null);
            }
            else
            {
                // Any other item is looked up by ItemId in the matching table row. A missing cell
                // skips the type checks below but still reaches RemoveCell.
                ElectricBoardManagementTableCell electricBoardManagementTableCell = BoardManagementTable.Rows[dataGridViewCell.RowIndex].get_Cell(electricBoardTypeSettingItemInfo.ItemId);
                if (electricBoardManagementTableCell != null)
                {
                    // A main-line cell is kept unless the row allows removing it. When removal is
                    // allowed and the line's parent board ID is not 2147483648u, the tree view
                    // selects that parent board (force: false) before the cell is removed.
                    if (electricBoardManagementTableCell is ElectricBoardManagementTableMainLineItemCell)
                    {
                        uint mainLineID = ((ElectricBoardManagementTableMainLineItemCell)electricBoardManagementTableCell).MainLineID;
                        if (!BoardManagementTable.Rows[dataGridViewCell.RowIndex].EnabledRemoveCellMainLine())
                        {
                            return false;
                        }
                        ElectricBoardManagementInfoMainLineItem electricBoardManagementInfoMainLineItem = boardManagementInfo.get_MainLineItem(mainLineID);
                        if (electricBoardManagementInfoMainLineItem != null)
                        {
                            uint parentBoardID = electricBoardManagementInfoMainLineItem.ParentBoardID;
                            if (parentBoardID != 2147483648u)
                            {
                                boardManagementPanel.TreeViewPanel.SetSelectedBoardID(parentBoardID, force: false);
                            }
                        }
                    }
                    else if (electricBoardManagementTableCell is ElectricBoardManagementTableBoardItemCell)
                    {
                        // A board cell is refused only when selectedBoardID is 2147483648u and the
                        // board is a link entity. Otherwise it is removed below without
                        // OnChangedCell.
                        uint boardID = ((ElectricBoardManagementTableBoardItemCell)electricBoardManagementTableCell).BoardID;
                        ElectricBoardManagementInfoBoardItem electricBoardManagementInfoBoardItem = boardManagementInfo.get_BoardItem(boardID);
                        if (selectedBoardID == 2147483648u && electricBoardManagementInfoBoardItem != null && electricBoardManagementInfoBoardItem.IsLinkEntity())
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Plain cells report the change as an empty string before their table cell
                        // is removed.
                        OnChangedCell("", dataGridViewCell, electricBoardTypeSettingItemInfo);
                    }
                }
                // The grid value changes only when RemoveCell succeeds. A circuit type falls back
                // to Power, as SetCells sets, and any other item goes to null.
                if (BoardManagementTable.Rows[dataGridViewCell.RowIndex].RemoveCell(electricBoardTypeSettingItemInfo.ItemId, removeItem))
                {
                    if (electricBoardTypeSettingItemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemCircuitType)
                    {
                        dataGridViewCell.Value = ElectricCircuitType.Power;
                    }
                    else
                    {
                        dataGridViewCell.Value = null;
                    }
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears one cell with removeItem false. The result follows the same rules as the
    /// three-argument form.
    /// </summary>
    private bool ClearCell(int columnIndex, int rowIndex)
    {
        return ClearCell(columnIndex, rowIndex, removeItem: false);
    }

    /// <summary>
    /// Clears the whole selection. Fully selected rows are deleted, the remaining cells are cleared
    /// row by row, and the panel is refreshed once if anything changed.
    /// </summary>
    private void ClearCell(bool removeItem)
    {
        DataGridViewSelectedCellCollection selectedCells = dataGridView.SelectedCells;
        if (selectedCells.Count <= 0)
        {
            return;
        }
        // When selectedBoardID is 2147483648u, removeItem is forced to true for every cell and row
        // cleared below.
        removeItem = removeItem || selectedBoardID == 2147483648u;
        // Selected cells are grouped by row index. Cells with a negative row or column index are
        // left out.
        Dictionary<int, List<DataGridViewCell>> dictionary = new Dictionary<int, List<DataGridViewCell>>();
        bool anyCleared = false;
        foreach (DataGridViewCell current in selectedCells)
        {
            List<DataGridViewCell> value;
            if (current.RowIndex >= 0 && current.ColumnIndex >= 0)
            {
                if (!dictionary.TryGetValue(current.RowIndex, out value))
                {
                    value = new List<DataGridViewCell>();
                    dictionary[current.RowIndex] = value;
                }
                value.Add(current);
            }
        }
        // A row counts as fully selected when its selected-cell count equals ColumnCount. For
        // example, with six columns, row 3 with all six selected is deleted, while row 4 with two
        // selected is cleared cell by cell.
        List<int> list = new List<int>();
        foreach (int key in dictionary.Keys)
        {
            if (dictionary[key].Count == dataGridView.ColumnCount)
            {
                list.Add(key);
            }
        }
        if (list.Count != 0)
        {
            // Deleting from the highest index down keeps lower pending indices valid. For example,
            // rows 5 and 2 are deleted as 5, then 2, so row 2 has not shifted.
            list.Sort();
            list.Reverse();
            if (DeleteRows(list, removeItem))
            {
                anyCleared = true;
            }
        }
        // Partly selected rows are also handled highest first, and rows already sent to DeleteRows
        // are skipped.
        List<int> rowIndexes = new List<int>();
        foreach (int key2 in dictionary.Keys)
        {
            rowIndexes.Add(key2);
        }
        rowIndexes.Sort();
        rowIndexes.Reverse();
        foreach (int item in rowIndexes)
        {
            if (list.Contains(item))
            {
                continue;
            }
            // A refused cell gets one more try after the row's other selected cells are done,
            // since some checks, such as EnabledRemoveCellMainLine, are asked of the whole row. A
            // cell refused twice stays as it was.
            List<DataGridViewCell> retryCells = new List<DataGridViewCell>();
            foreach (DataGridViewCell item2 in dictionary[item])
            {
                if (ClearCell(item2.ColumnIndex, item2.RowIndex, removeItem))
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
                if (ClearCell(item3.ColumnIndex, item3.RowIndex, removeItem))
                {
                    anyCleared = true;
                }
            }
        }
        // Only a change triggers the refresh. It backs up the info, rebuilds the tree, and
        // restores the classification and board selection. It then rebuilds the whole table when
        // selectedBoardID is 2147483648u, or only the load capacity total label otherwise.
        if (anyCleared)
        {
            boardManagementPanel.BackupBoardManagementInfo();
            boardManagementPanel.UpdateTreeView();
            boardManagementPanel.ClassificationPanel.SetSelectedBoardClassificationID(boardClassificationID);
            boardManagementPanel.ClassificationPanel.SetSelectedBoardID(selectedBoardID, force: false);
            if (selectedBoardID == 2147483648u)
            {
                SetTableDataGridView(2147483648u);
            }
            else
            {
                UpdateLoadCapacityAllSumLabel();
            }
        }
    }

    /// <summary>
    /// Clears the selection without forcing removeItem, though the 2147483648u board still forces
    /// it inside.
    /// </summary>
    private void ClearCell()
    {
        ClearCell(removeItem: false);
    }

    /// <summary>
    /// Copies the selected rectangle as CopyCellDatas, one object[] of columnCount raw values per
    /// row. For example, an area at row 2, column 1, two rows by three columns copies rows 2–3,
    /// columns 1–3, as two arrays of three. The new-row placeholder contributes an all-null array.
    /// </summary>
    private void CopyCell()
    {
        DataGridViewSelectedArea selectedArea = dataGridView.SelectedArea;
        int rowIndex = selectedArea.RowIndex;
        int rowCount = selectedArea.RowCount;
        int columnIndex = selectedArea.ColumnIndex;
        int columnCount = selectedArea.ColumnCount;
        BoardManagementTablePanel.CopyCellDatas copyCellDatas = new BoardManagementTablePanel.CopyCellDatas();
        for (int i = rowIndex; i < rowIndex + rowCount; i++)
        {
            object[] array = new object[columnCount];
            for (int j = 0; j < columnCount; j++)
            {
                if (!dataGridView.Rows[i].IsNewRow)
                {
                    array[j] = dataGridView.Rows[i].Cells[j + columnIndex].Value;
                }
            }
            copyCellDatas.DatasList.Add(array);
        }
        System.Windows.Forms.Clipboard.SetDataObject(copyCellDatas);
    }

    /// <summary>
    /// Unboxing to ElectricCircuitType succeeds for a circuit-type value, and the method then
    /// returns false. Any value that fails the unbox makes it return true, so circuit types are not
    /// taken as board names.
    /// </summary>
    private bool PasteCell_IsEnabledString(object @object)
    {
        try
        {
            _ = (ElectricCircuitType)@object;
            return false;
        }
        catch (Exception)
        {
        }
        return true;
    }

    /// <summary>
    /// If the destination already holds a board cell, renames that board to the source board's
    /// name, or to a plain string. Otherwise it creates a new board, or stores the name as text
    /// when the row refuses a board. A nonempty overwriteName replaces the name in both paths. The
    /// method returns true only when a name was applied.
    /// </summary>
    private bool PasteCell_PasteBoardItem(int dstColumnIndex, int dstRowIndex, object @object, string overwriteName)
    {
        DataGridViewCell dataGridViewCell = dataGridView.Rows[dstRowIndex].Cells[dstColumnIndex];
        ElectricBoardManagementTableBoardItemCell electricBoardManagementTableBoardItemCell = dataGridViewCell.Value as ElectricBoardManagementTableBoardItemCell;
        ElectricBoardManagementTableBoardItemCell electricBoardManagementTableBoardItemCell2 = @object as ElectricBoardManagementTableBoardItemCell;
        // A column without item info is refused before anything changes.
        ElectricBoardTypeSettingItemInfo boardItemInfo = GetBoardItemInfo(dstColumnIndex);
        if (boardItemInfo == null)
        {
            return false;
        }
        bool result = false;
        if (electricBoardManagementTableBoardItemCell != null)
        {
            ElectricBoardManagementInfoBoardItem electricBoardManagementInfoBoardItem = boardManagementInfo.get_BoardItem(electricBoardManagementTableBoardItemCell.BoardID);
            // A destination cell pointing at a board no longer in boardManagementInfo leaves
            // everything as it was and returns false.
            if (electricBoardManagementInfoBoardItem == null)
            {
                return result;
            }
            uint classificationID = 0u;
            string text = "";
            if (electricBoardManagementTableBoardItemCell2 != null)
            {
                ElectricBoardManagementInfoBoardItem electricBoardManagementInfoBoardItem2 = boardManagementInfo.get_BoardItem(electricBoardManagementTableBoardItemCell2.BoardID);
                if (electricBoardManagementInfoBoardItem2 != null)
                {
                    classificationID = electricBoardManagementInfoBoardItem2.BoardClassificationID;
                    text = electricBoardManagementInfoBoardItem2.Name;
                }
            }
            else if (PasteCell_IsEnabledString(@object))
            {
                text = @object.ToString();
            }
            // An empty name changes nothing and returns false. This covers a pasted circuit type,
            // an empty string, and a source board that no longer exists.
            if (!string.IsNullOrEmpty(text))
            {
                if (!string.IsNullOrEmpty(overwriteName))
                {
                    text = overwriteName;
                }
                // The old name is kept so that, on a distribution board, each child circuit
                // records it as BackupParentBoardName after the rename.
                string name = electricBoardManagementInfoBoardItem.Name;
                electricBoardManagementInfoBoardItem.Name = text;
                if (electricBoardManagementInfoBoardItem.IsDistributionBoardType)
                {
                    foreach (uint childCircuitID in electricBoardManagementInfoBoardItem.GetChildCircuitIDs())
                    {
                        boardManagementInfo.get_CircuitItem(childCircuitID)!.BackupParentBoardName = name;
                    }
                }
                // A zero classification means the source had none to give, as with a plain string.
                // In that case, or when the classification is unchanged, only this board's tree
                // node is updated; moving it to another classification rebuilds the whole tree.
                if (classificationID != 0 && electricBoardManagementInfoBoardItem.BoardClassificationID != classificationID)
                {
                    electricBoardManagementInfoBoardItem.BoardClassificationID = classificationID;
                    boardManagementPanel.UpdateTreeView();
                }
                else
                {
                    boardManagementPanel.TreeViewPanel.UpdateBoardNode(electricBoardManagementInfoBoardItem.ID);
                }
                result = true;
            }
        }
        else
        {
            // Empty destination: the board name and classification come from the source board, or
            // from the string itself.
            uint newClassificationID = 0u;
            string boardName = "";
            if (electricBoardManagementTableBoardItemCell2 != null)
            {
                ElectricBoardManagementInfoBoardItem electricBoardManagementInfoBoardItem3 = boardManagementInfo.get_BoardItem(electricBoardManagementTableBoardItemCell2.BoardID);
                if (electricBoardManagementInfoBoardItem3 != null)
                {
                    newClassificationID = electricBoardManagementInfoBoardItem3.BoardClassificationID;
                    boardName = electricBoardManagementInfoBoardItem3.Name;
                }
            }
            else if (PasteCell_IsEnabledString(@object))
            {
                // A plain string creates a board under classification 2147483649u.
                newClassificationID = 2147483649u;
                boardName = @object.ToString();
            }
            if (!string.IsNullOrEmpty(boardName))
            {
                if (!string.IsNullOrEmpty(overwriteName))
                {
                    boardName = overwriteName;
                }
                ElectricBoardManagementTableRow electricBoardManagementTableRow = BoardManagementTable.Rows[dstRowIndex];
                // When the row accepts a board, a new board item is added and linked by ItemId.
                // The grid shows the row's resulting table cell, and the tree is rebuilt with the
                // new board expanded.
                if (electricBoardManagementTableRow.EnabledSetCellBoard())
                {
                    uint boardID = boardManagementInfo.AddBoardItem(boardName, newClassificationID);
                    electricBoardManagementTableRow.SetCellBoard(boardItemInfo.ItemId, boardID);
                    ElectricBoardManagementTableCell cell = null;
                    if (electricBoardManagementTableRow.TryGetCell(boardItemInfo.ItemId, ref cell))
                    {
                        dataGridViewCell.Value = cell;
                    }
                    boardManagementPanel.UpdateTreeView();
                    boardManagementPanel.TreeViewPanel.ExpandBoard(boardID);
                }
                else
                {
                    // When the row does not accept a board, only the text is stored, in both the
                    // table row and the grid cell.
                    electricBoardManagementTableRow.SetCellText(boardItemInfo.ItemId, boardName);
                    dataGridViewCell.Value = boardName;
                }
                result = true;
            }
        }
        return result;
    }
}
