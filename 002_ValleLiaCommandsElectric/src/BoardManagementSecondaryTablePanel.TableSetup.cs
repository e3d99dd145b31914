/*
 * Rebuilds and manages the secondary-table grid of a board management panel. Columns come from a
 * board type's secondary item list, with widths kept in settings; rows are filled from a board's
 * secondary table; and edited values are pushed back into board, circuit and main line items.
 * SetTableDataGridView and SetTableDataGridViewFromBoardClassification both clear the grid and
 * build columns through SetTableDataGridView_CreateColumns. They raise skipEvent during the
 * rebuild so grid event handlers stay quiet until the table is consistent. The SetSelected methods
 * find cells by the type of object stored as their value, which works because the fill step stores
 * non-text cell objects directly. The load capacity helpers scale non-negative values in the
 * non-VA and non-W columns by 1000 before writing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ControlPaint = ValleLia.Forms.ControlPaint;
using DataGridView = ValleLia.Forms.Controls.DataGridView;
using Label = ValleLia.Forms.Controls.Label;
using UserControl = System.Windows.Forms.UserControl;

namespace ValleLia.Commands.Electric
{
    public partial class BoardManagementSecondaryTablePanel : UserControl
    {
        /// <summary>
        /// Routes keyboard shortcuts from the hosting panel to the grid's cell actions. Delete
        /// clears the cell, Shift+Delete calls ClearCell with true, and Ctrl+C and Ctrl+V copy and
        /// paste. Only these four combinations set e.Handled; any other key is left for the caller
        /// to process.
        /// </summary>
        public void CallKeyDown(KeyEventArgs e)
        {
            // The guard does nothing in viewer mode, which keeps the table read-only. It also does
            // nothing while a cell editor is open, so Delete, Ctrl+C and Ctrl+V reach the text
            // editor rather than acting on whole cells.
            if (!viewerMode && !dataGridView.IsCurrentCellInEditMode)
            {
                // Delete is checked before the Control branch, so Ctrl+Delete also clears, because
                // only Shift is tested here.
                if (e.KeyCode == Keys.Delete)
                {
                    if (e.Shift)
                    {
                        ClearCell(true);
                    }
                    else
                    {
                        ClearCell();
                    }

                    e.Handled = true;
                }
                else
                {
                    // With Control held, only C and V are handled; Ctrl with any other key leaves
                    // e.Handled untouched.
                    if (e.Control)
                    {
                        if (e.KeyCode == Keys.C)
                        {
                            CopyCell();
                            e.Handled = true;
                        }
                        else if (e.KeyCode == Keys.V)
                        {
                            PasteCell();
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a default column width in logical units: the larger of a per-item-type base
        /// width and the header title's measured width plus 10 of padding. For example, a Load
        /// column (base 100) whose title measures 95 logical units gets 105, while a title
        /// measuring 30 under the default base of 50 gets 50.
        /// </summary>
        public int GetDefaultColumnWidthLogical(ElectricBoardTypeSettingSecondaryItemType itemType, string columnTitle)
        {
            int columnWidthBase;

            // Item types not listed fall to the default of 50. Capacity, load and limit types get
            // 100, identifier and text types get 80, and Nichrome gets 120.
            switch (itemType)
            {
                default:
                    columnWidthBase = 50;
                    break;
                case ElectricBoardTypeSettingSecondaryItemType.PhaseCapacity:
                case ElectricBoardTypeSettingSecondaryItemType.Phase2WireCapacity:
                case ElectricBoardTypeSettingSecondaryItemType.Phase3WireCapacity:
                case ElectricBoardTypeSettingSecondaryItemType.Load:
                case ElectricBoardTypeSettingSecondaryItemType.Low:
                case ElectricBoardTypeSettingSecondaryItemType.High:
                case ElectricBoardTypeSettingSecondaryItemType.Load1:
                    columnWidthBase = 100;
                    break;
                case ElectricBoardTypeSettingSecondaryItemType.EquipmentNumberN:
                case ElectricBoardTypeSettingSecondaryItemType.Voltage:
                case ElectricBoardTypeSettingSecondaryItemType.Phase:
                case ElectricBoardTypeSettingSecondaryItemType.EquipmentNumberNf:
                case ElectricBoardTypeSettingSecondaryItemType.StoreName:
                case ElectricBoardTypeSettingSecondaryItemType.RoomName:
                case ElectricBoardTypeSettingSecondaryItemType.Note:
                case ElectricBoardTypeSettingSecondaryItemType.PowerSupplySystem:
                    columnWidthBase = 80;
                    break;
                case ElectricBoardTypeSettingSecondaryItemType.Nichrome:
                    columnWidthBase = 120;
                    break;
            }

            // The title is measured in the grid's own font and converted with DpiHelper.ToLogical,
            // so it is compared with the base widths in the same units.
            Size m = ControlPaint.MeasureTextItem(columnTitle, dataGridView.Font);
            int columnWidthTitle = DpiHelper.ToLogical(m.Width) + 10;

            int columnWidth = System.Math.Max(columnWidthBase, columnWidthTitle);

            return columnWidth;
        }

        /// <summary>
        /// Builds every column for a board type and returns a map from secondary item ID to grid
        /// column index. Row filling uses this map to place each stored cell. The caller must have
        /// cleared Columns first, because the fixed "No." column is assumed to land at index 0.
        /// </summary>
        private Dictionary<uint, int> SetTableDataGridView_CreateColumns(ElectricBoardTypeSettingTypeInfo boardTypeInfo)
        {
            // Width settings are keyed per board type ID and then per item ID, so each board type
            // remembers its own column widths independently.
            string columnWidthSettingItemNamePrefix = "Cmd.BoardManagementSecondaryTablePanel.ColumnWidth." + boardTypeInfo.TypeId + ".";

            {
                // The leading "No." column is read-only, cannot be sorted, and is excluded from
                // drag auto-fill, so a row number can never be typed, dragged over or reordered.
                var column = new DataGridViewCustomTextColumn();
                column.Name = "dataGridViewColumn.0";
                column.HeaderText = "No.";
                column.ReadOnly = true;
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridView.Columns.Add(column);
                dataGridView.DragAutoFillDisableColumns.Add(column);

                string subItemName = "0";
                // The saved width is read under sub-item "0", falling back to 32 logical units
                // when nothing is stored.
                dataGridView.Columns[0].Width = boardManagementPanel.Command.Settings.GetDots(columnWidthSettingItemNamePrefix + subItemName, 32, true);
            }

            // If two secondary items share an ItemId, the later column overwrites the earlier
            // entry, and cells for that ID fill only the last such column.
            var dictionary = new Dictionary<uint, int>();

            foreach (var secondaryItem in boardTypeInfo.SecondaryItemList)
            {
                int columnIndex = AddColumn(secondaryItem);

                // Each column's default width comes from GetDefaultColumnWidthLogical, using the
                // header text AddColumn assigned. A stored setting overrides that default.
                dataGridView.Columns[columnIndex].Width = boardManagementPanel.Command.Settings.GetDots(columnWidthSettingItemNamePrefix + secondaryItem.ItemId, GetDefaultColumnWidthLogical(secondaryItem.ItemType, dataGridView.Columns[columnIndex].HeaderText), true);

                dictionary[secondaryItem.ItemId] = columnIndex;
            }

            return dictionary;
        }

        /// <summary>
        /// Fully rebuilds the grid for a board and chooses what to select. When
        /// selectionMainLineOrCircuitID is non-zero, the first cell holding that main line or
        /// circuit ID is selected. Otherwise the cells selected before the rebuild are reselected
        /// where they still exist, and failing that, column 1 of the first row. If the board is not
        /// found, the grid is left empty with its buttons disabled and selectedBoardID is not
        /// changed.
        /// </summary>
        public void SetTableDataGridView(uint boardID, uint selectionMainLineOrCircuitID)
        {
            // The selection is captured before Columns.Clear discards it. Each tuple stores the
            // column index in Item1 and the row index in Item2, the order later used when
            // restoring.
            var selectedCellRowColumnIndexPairList = new List<Tuple<int, int>>();
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                selectedCellRowColumnIndexPairList.Add(new Tuple<int, int>(cell.ColumnIndex, cell.RowIndex));
            }

            // Drag auto-fill exclusions hold column objects, so they are cleared together with the
            // columns to avoid keeping references to removed columns.
            dataGridView.DragAutoFillDisableColumns.Clear();
            dataGridView.Columns.Clear();
            dataGridView.Rows.Clear();

            // New-row entry is allowed only outside viewer mode. Setting it before columns exist
            // means the placeholder row appears once the columns are added.
            dataGridView.AllowUserToAddRows = !viewerMode;

            totalCapacityLabel.Text = "";

            deleteButton.Enabled = false;
            rowInsertButton.Enabled = false;
            sortButton.Enabled = false;

            // The buttons disabled above stay disabled on this early return and also when no board
            // type info is found. Only a successful rebuild enables the row insert button.
            ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(boardID);
            if (boardItem == null)
            {
                return;
            }

            // These two fields are stored before GetBoardTypeInfo is called, which presumably
            // reads boardClassificationID to pick the board type.
            selectedBoardID = boardID;
            boardClassificationID = boardItem.BoardClassificationID;

            ElectricBoardTypeSettingTypeInfo boardTypeInfo = GetBoardTypeInfo();
            if (boardTypeInfo != null)
            {
                // skipEvent stays true through column creation, row filling and selection, so the
                // selection and value events raised by those steps are ignored. It is reset before
                // DataGridView_SelectionChanged is called by hand.
                skipEvent = true;
                Dictionary<uint, int> secondaryItemIDAndColumnIndexDictionay = SetTableDataGridView_CreateColumns(boardTypeInfo);

                foreach (var tableRow in boardItem.BoardManagementSecondaryTable.Rows)
                {
                    // AddRow returns the index of the row it added, despite the variable name.
                    // Grid rows are therefore added in the same order as the table's rows, which
                    // UpdateDebugMainLineSettingIntegrityCellBackColor relies on when it indexes
                    // secondaryTable.Rows by grid row index.
                    int rowCount = AddRow();

                    foreach (var cell in tableRow.Cells.Values)
                    {
                        // Cells whose board type item ID has no column in the current type are
                        // skipped silently.
                        if (secondaryItemIDAndColumnIndexDictionay.TryGetValue(cell.BoardTypeItemID, out var columnIndex))
                        {
                            // Text, circuit type and system diagram cells are unwrapped to their
                            // plain values for display.
                            if (cell is ElectricBoardManagementSecondaryTableTextCell textCell)
                            {
                                string cellValue = textCell.Text;
                                dataGridView.Rows[rowCount].Cells[columnIndex].Value = cellValue;
                            }
                            else if (cell is ElectricBoardManagementSecondaryTableCircuitTypeCell circuitTypeCell)
                            {
                                ElectricCircuitType cellValue = circuitTypeCell.CircuitType;
                                dataGridView.Rows[rowCount].Cells[columnIndex].Value = cellValue;
                            }
                            else if (cell is ElectricBoardManagementSecondaryTableSystemDiagramCell systemDiagramCell)
                            {
                                ElectricBoardManagementSystemDiagramShape cellValue = systemDiagramCell.Shape;
                                dataGridView.Rows[rowCount].Cells[columnIndex].Value = cellValue;
                            }
                            else
                            {
                                // Every other cell kind is stored as the cell object itself. This
                                // is what lets the selection code and SetSelected methods
                                // recognise main line, circuit and board item cells by their type.
                                dataGridView.Rows[rowCount].Cells[columnIndex].Value = cell;
                            }
                        }
                    }
                }

                // A targeted selection matches either a main line ID or a circuit ID against the
                // same number. The first cell matching either one wins. If nothing matches, the
                // grid is left with no selection.
                if (selectionMainLineOrCircuitID != 0)
                {
                    dataGridView.ClearSelection();

                    bool itemSelected = false;
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        foreach (DataGridViewCell cell in row.Cells)
                        {
                            var cellValue = cell.Value;
                            if (cellValue is ElectricBoardManagementSecondaryTableMainLineItemCell mainLineItemCell && mainLineItemCell.MainLineID == selectionMainLineOrCircuitID)
                            {
                                cell.Selected = true;

                                dataGridView.CurrentCell = cell;
                                itemSelected = true;
                            }

                            if (cellValue is ElectricBoardManagementSecondaryTableCircuitItemCell circuitItemCell && circuitItemCell.CircuitID == selectionMainLineOrCircuitID)
                            {
                                cell.Selected = true;

                                dataGridView.CurrentCell = cell;
                                itemSelected = true;
                            }

                            // Both inner tests run before this break, so a single cell is never
                            // double-selected; the break only stops the search after the first
                            // hit.
                            if (itemSelected)
                            {
                                break;
                            }
                        }

                        if (itemSelected)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Without a target, previously selected cell positions are reapplied to the
                    // new grid.
                    dataGridView.ClearSelection();

                    bool cellSelected = false;
                    if (selectedCellRowColumnIndexPairList.Count > 0)
                    {
                        foreach (var pair in selectedCellRowColumnIndexPairList)
                        {
                            // The bounds check drops positions that no longer exist, for example a
                            // cell at row 7 when the newly loaded board has only 5 rows.
                            if (pair.Item1 >= 0 && pair.Item1 < dataGridView.ColumnCount && pair.Item2 >= 0 && pair.Item2 < dataGridView.RowCount)
                            {
                                var cell = dataGridView.Rows[pair.Item2].Cells[pair.Item1];
                                cell.Selected = true;

                                if (!cellSelected)
                                {
                                    // The first surviving position becomes the current cell; the
                                    // rest are only marked as selected.
                                    dataGridView.CurrentCell = cell;
                                    cellSelected = true;
                                }
                            }
                        }

                        // This early exit runs the same tail as the end of the method so the
                        // fallback below does not replace a restored selection.
                        if (cellSelected)
                        {
                            skipEvent = false;

                            rowInsertButton.Enabled = true;

                            DataGridView_SelectionChanged(this, null);
                            UpdateLoadCapacityAllSumLabel();

                            return;
                        }
                    }

                    // The fallback picks column 1, the first column after "No.", in the first row
                    // that has at least two cells. If the type has no secondary items, nothing is
                    // selected.
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        if (row.Cells.Count >= 2)
                        {
                            row.Cells[1].Selected = true;

                            dataGridView.CurrentCell = row.Cells[1];
                            break;
                        }
                    }
                }

                // Events are enabled again before the manual SelectionChanged call so that handler
                // updates the buttons from the final selection. The total label is then
                // recalculated from the filled rows.
                skipEvent = false;

                rowInsertButton.Enabled = true;

                DataGridView_SelectionChanged(this, null);
                UpdateLoadCapacityAllSumLabel();
            }
        }

        /// <summary>
        /// Rebuilds the grid with no targeted selection, so the previous selection is restored
        /// instead.
        /// </summary>
        public void SetTableDataGridView(uint boardID)
        {
            SetTableDataGridView(boardID, 0);
        }

        /// <summary>
        /// Shows only the column layout for a board classification, without loading any board's
        /// rows, and writes a zero total label for the capacity kinds that type has. Unlike
        /// SetTableDataGridView, this does not change selectedBoardID.
        /// </summary>
        public void SetTableDataGridViewFromBoardClassification(uint boardClassificationID)
        {
            dataGridView.DragAutoFillDisableColumns.Clear();
            dataGridView.Columns.Clear();
            dataGridView.Rows.Clear();

            // New-row entry is always off here, because there is no board whose table could
            // receive the new rows.
            dataGridView.AllowUserToAddRows = false;

            this.boardClassificationID = boardClassificationID;

            ElectricBoardTypeSettingTypeInfo boardTypeInfo = GetBoardTypeInfo();
            if (boardTypeInfo != null)
            {
                // skipEvent is set and cleared only around column creation, since no rows or
                // selection follow.
                skipEvent = true;
                SetTableDataGridView_CreateColumns(boardTypeInfo);
                skipEvent = false;

                deleteButton.Enabled = false;
                rowInsertButton.Enabled = false;
                sortButton.Enabled = false;

                ElectricBoardTypeSettingSecondaryItemInfo secondaryItemInfo;

                secondaryItemInfo = null;
                // Each capacity kind counts as present if either its VA/W column or its plain
                // column exists. The VA variant is tried first, and only the booleans are used
                // afterwards.
                bool b1 = boardTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.EquipmentCapacityVA, ref secondaryItemInfo);
                if (!b1)
                {
                    b1 = boardTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.EquipmentCapacity, ref secondaryItemInfo);
                }

                bool b2 = boardTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.PowerCapacityW, ref secondaryItemInfo);
                if (!b2)
                {
                    b2 = boardTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.PowerCapacity, ref secondaryItemInfo);
                }

                // Example label text: with both kinds present, "Total：0 kVA, 0 kW"; with only
                // power columns, "Total：0 kW". The separator is added only when the kVA part was
                // written first.
                if (b1 || b2)
                {
                    totalCapacityLabel.Text = "Total：";
                    if (b1)
                    {
                        string valueString = "0 kVA";
                        totalCapacityLabel.Text += valueString;
                    }

                    if (b2)
                    {
                        if (b1)
                        {
                            const string separator = ", ";
                            totalCapacityLabel.Text += separator;
                        }

                        string valueString = "0 kW";
                        totalCapacityLabel.Text += valueString;
                    }

                    // The help icon is shown only when a total is shown.
                    totalHelpIcon.Visible = true;
                }
                else
                {
                    totalCapacityLabel.Text = "";
                    totalHelpIcon.Visible = false;
                }
            }
        }

        /// <summary>
        /// Commits any pending cell edit through the grid's commit context, so callers can flush
        /// the editor's value before reading or saving the table.
        /// </summary>
        public void EndEditByCommit()
        {
            dataGridView.EndEdit(DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>
        /// Clears the selection and then selects and makes current the first cell whose value is a
        /// board item cell for boardID. If there is no match, nothing is left selected.
        /// </summary>
        public void SetSelectedBoardID(uint boardID)
        {
            dataGridView.ClearSelection();

            bool itemSelected = false;
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    // The match relies on board item cells being stored as objects during row
                    // filling rather than as unwrapped values.
                    if (cell.Value is ElectricBoardManagementSecondaryTableBoardItemCell boardItemCell && boardItemCell.BoardID == boardID)
                    {
                        cell.Selected = true;

                        dataGridView.CurrentCell = cell;
                        itemSelected = true;
                        break;
                    }
                }

                if (itemSelected)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Same search as SetSelectedBoardID, matching main line item cells by MainLineID; the
        /// first match wins.
        /// </summary>
        public void SetSelectedMainLineID(uint mainLineID)
        {
            dataGridView.ClearSelection();

            bool itemSelected = false;
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    if (cell.Value is ElectricBoardManagementSecondaryTableMainLineItemCell mainLineItemCell && mainLineItemCell.MainLineID == mainLineID)
                    {
                        cell.Selected = true;

                        dataGridView.CurrentCell = cell;
                        itemSelected = true;
                        break;
                    }
                }

                if (itemSelected)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Same search as SetSelectedBoardID, matching circuit item cells by CircuitID; the first
        /// match wins.
        /// </summary>
        public void SetSelectedCircuitID(uint circuitID)
        {
            dataGridView.ClearSelection();

            bool itemSelected = false;
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    if (cell.Value is ElectricBoardManagementSecondaryTableCircuitItemCell circuitCell && circuitCell.CircuitID == circuitID)
                    {
                        cell.Selected = true;

                        dataGridView.CurrentCell = cell;
                        itemSelected = true;
                        break;
                    }
                }

                if (itemSelected)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// For switchboard-type boards, paints every cell of a row pink when the row's parent
        /// branch index is not below its main line's branch count. This flags rows pointing at a
        /// branch the main line no longer has, for example index 3 on a main line with 3 branches.
        /// </summary>
        public void UpdateDebugMainLineSettingIntegrityCellBackColor()
        {
            ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            if (boardItem == null)
            {
                return;
            }

            if (!boardItem.IsSwitchBoardType)
            {
                return;
            }

            // A board whose ID equals this constant gets no highlighting.
            if (selectedBoardID == 2147483648u)
            {
                return;
            }

            var secondaryTable = BoardManagementSecondaryTable;
            if (secondaryTable != null)
            {
                foreach (DataGridViewRow dataGridViewRow in dataGridView.Rows)
                {
                    // The placeholder new row has no matching table row, so skipping it keeps the
                    // index lookup below in range.
                    if (dataGridViewRow.IsNewRow)
                    {
                        continue;
                    }

                    uint mainLineID = 0;
                    int branchIndex = -1;
                    // Rows with no parent main line are not checked.
                    if (!secondaryTable.Rows[dataGridViewRow.Index].TryGetParentMainLineID(ref mainLineID, ref branchIndex))
                    {
                        continue;
                    }

                    var mainLineItem = mainLineManagementInfo.GetMainLine(selectedBoardID, mainLineID);
                    if (branchIndex >= mainLineItem.Branches.Count)
                    {
                        foreach (DataGridViewCell cell in dataGridViewRow.Cells)
                        {
                            Color backColor = Color.FromKnownColor(KnownColor.Pink);
                            cell.Style.BackColor = backColor;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes an edited capacity back to the item behind a row. On switchboards that item is
        /// the sub-board the row refers to; on distribution boards it is the row's circuit. Rows
        /// without such an ID, missing items, and item types other than the four capacity kinds are
        /// ignored.
        /// </summary>
        private void SetLoadCapacity(ElectricBoardManagementSecondaryTableRow tableRow, ElectricBoardTypeSettingSecondaryItemInfo itemInfo, double valueDouble)
        {
            ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            if (boardItem == null)
            {
                return;
            }

            var secondaryTable = BoardManagementSecondaryTable;
            if (secondaryTable != null)
            {
                // Board type decides the target. A board that is neither switchboard nor
                // distribution board type changes nothing.
                if (boardItem.IsSwitchBoardType)
                {
                    uint boardID = 0;
                    if (tableRow.TryGetBoardID(ref boardID))
                    {
                        ElectricBoardManagementInfoBoardItem subBoardItem = boardManagementInfo.get_BoardItem(boardID);
                        if (subBoardItem != null)
                        {
                            switch (itemInfo.ItemType)
                            {
                                case ElectricBoardTypeSettingSecondaryItemType.EquipmentCapacity:
                                    {
                                        // A non-negative value in the plain column is multiplied
                                        // by 1000 into the VA field, so 2.5 becomes 2500. Negative
                                        // values pass through unscaled, so -1 stays -1 rather than
                                        // becoming -1000.
                                        if (valueDouble >= 0)
                                        {
                                            subBoardItem.LoadCapacityVA = valueDouble * 1000;
                                        }
                                        else
                                        {
                                            subBoardItem.LoadCapacityVA = valueDouble;
                                        }
                                        break;
                                    }
                                case ElectricBoardTypeSettingSecondaryItemType.EquipmentCapacityVA:
                                    {
                                        subBoardItem.LoadCapacityVA = valueDouble;
                                        break;
                                    }
                                case ElectricBoardTypeSettingSecondaryItemType.PowerCapacity:
                                    {
                                        if (valueDouble >= 0)
                                        {
                                            subBoardItem.LoadCapacityW = valueDouble * 1000;
                                        }
                                        else
                                        {
                                            subBoardItem.LoadCapacityW = valueDouble;
                                        }
                                        break;
                                    }
                                case ElectricBoardTypeSettingSecondaryItemType.PowerCapacityW:
                                    {
                                        subBoardItem.LoadCapacityW = valueDouble;
                                        break;
                                    }
                            }
                        }
                    }
                }
                else if (boardItem.IsDistributionBoardType)
                {
                    // The same unit rules as the switchboard branch apply, but the value is
                    // written to the circuit item found by the row's circuit ID.
                    uint circuitID = 0;
                    if (tableRow.TryGetCircuitID(ref circuitID))
                    {
                        ElectricBoardManagementInfoCircuitItem circuitItem = boardManagementInfo.get_CircuitItem(circuitID);
                        if (circuitItem != null)
                        {
                            switch (itemInfo.ItemType)
                            {
                                case ElectricBoardTypeSettingSecondaryItemType.EquipmentCapacity:
                                    {
                                        if (valueDouble >= 0)
                                        {
                                            circuitItem.LoadCapacityVA = valueDouble * 1000;
                                        }
                                        else
                                        {
                                            circuitItem.LoadCapacityVA = valueDouble;
                                        }
                                        break;
                                    }
                                case ElectricBoardTypeSettingSecondaryItemType.EquipmentCapacityVA:
                                    {
                                        circuitItem.LoadCapacityVA = valueDouble;
                                        break;
                                    }
                                case ElectricBoardTypeSettingSecondaryItemType.PowerCapacity:
                                    {
                                        if (valueDouble >= 0)
                                        {
                                            circuitItem.LoadCapacityW = valueDouble * 1000;
                                        }
                                        else
                                        {
                                            circuitItem.LoadCapacityW = valueDouble;
                                        }
                                        break;
                                    }
                                case ElectricBoardTypeSettingSecondaryItemType.PowerCapacityW:
                                    {
                                        circuitItem.LoadCapacityW = valueDouble;
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records an individual capacity edit in the owning panel's pending dictionaries, keyed by
        /// circuit ID, instead of writing it to an item. A non-negative value sets or replaces the
        /// entry, and a negative value removes it. Unlike SetLoadCapacity, board type is not
        /// checked; only a circuit ID on the row is required.
        /// </summary>
        private void SetLoadCapacityIndividual(ElectricBoardManagementSecondaryTableRow tableRow, ElectricBoardTypeSettingSecondaryItemInfo itemInfo, double valueDouble)
        {
            ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            if (boardItem == null)
            {
                return;
            }

            var secondaryTable = BoardManagementSecondaryTable;
            if (secondaryTable != null)
            {
                uint circuitID = 0;
                if (tableRow.TryGetCircuitID(ref circuitID))
                {
                    switch (itemInfo.ItemType)
                    {
                        case ElectricBoardTypeSettingSecondaryItemType.IndividualEquipmentCapacity:
                            {
                                // The plain columns are scaled by 1000 into base units, so 1.2 is
                                // stored as 1200; the VA/W columns are stored unchanged.
                                if (valueDouble >= 0)
                                {
                                    boardManagementPanel.LoadCapacitiesForUpdateVA[circuitID] = valueDouble * 1000;
                                }
                                else
                                {
                                    // Removing a missing key is harmless, so clearing a capacity
                                    // that was never set leaves the dictionary unchanged.
                                    boardManagementPanel.LoadCapacitiesForUpdateVA.Remove(circuitID);
                                }
                                break;
                            }
                        case ElectricBoardTypeSettingSecondaryItemType.IndividualEquipmentCapacityVA:
                            {
                                if (valueDouble >= 0)
                                {
                                    boardManagementPanel.LoadCapacitiesForUpdateVA[circuitID] = valueDouble;
                                }
                                else
                                {
                                    boardManagementPanel.LoadCapacitiesForUpdateVA.Remove(circuitID);
                                }
                                break;
                            }
                        case ElectricBoardTypeSettingSecondaryItemType.IndividualPowerCapacity:
                            {
                                if (valueDouble >= 0)
                                {
                                    boardManagementPanel.LoadCapacitiesForUpdateW[circuitID] = valueDouble * 1000;
                                }
                                else
                                {
                                    boardManagementPanel.LoadCapacitiesForUpdateW.Remove(circuitID);
                                }
                                break;
                            }
                        case ElectricBoardTypeSettingSecondaryItemType.IndividualPowerCapacityW:
                            {
                                if (valueDouble >= 0)
                                {
                                    boardManagementPanel.LoadCapacitiesForUpdateW[circuitID] = valueDouble;
                                }
                                else
                                {
                                    boardManagementPanel.LoadCapacitiesForUpdateW.Remove(circuitID);
                                }
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Copies an edited text value to the main line item behind a row, but only on
        /// switchboard-type boards and only for rows that carry a main line ID resolvable through
        /// boardManagementInfo.
        /// </summary>
        private void SetGearingTextForMainLineItem(ElectricBoardManagementSecondaryTableRow tableRow, ElectricBoardTypeSettingSecondaryItemInfo itemInfo, string value)
        {
            ElectricBoardManagementInfoMainLineItem mainLineItem = null;
            ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            if (boardItem == null)
            {
                return;
            }

            var secondaryTable = BoardManagementSecondaryTable;
            if (secondaryTable != null)
            {
                if (!boardItem.IsSwitchBoardType)
                {
                    return;
                }
                else
                {
                    uint mainLineID = 0;
                    if (!tableRow.TryGetMainLineID(ref mainLineID))
                    {
                        return;
                    }

                    mainLineItem = null;
                    if (!boardManagementInfo.TryGetMainLineItem(mainLineID, ref mainLineItem))
                    {
                        return;
                    }
                    else
                    {
                        // Only Voltage, Phase and PowerSupplySystem are mapped, and
                        // PowerSupplySystem is written to PowerSupplyType. Any other item type
                        // leaves the main line unchanged.
                        switch (itemInfo.ItemType)
                        {
                            case ElectricBoardTypeSettingSecondaryItemType.Voltage:
                                {
                                    mainLineItem.Voltage = value;
                                    break;
                                }
                            case ElectricBoardTypeSettingSecondaryItemType.Phase:
                                {
                                    mainLineItem.Phase = value;
                                    break;
                                }
                            case ElectricBoardTypeSettingSecondaryItemType.PowerSupplySystem:
                                {
                                    mainLineItem.PowerSupplyType = value;
                                    break;
                                }
                        }
                    }
                }
            }
        }
    }
}
