/*
 * Handles the board management grid's events and writes edits back to the underlying management
 * table and board data. When an edit ends, DataGridView_CellEndEdit_AddData works out what the
 * column holds from its item type. It validates the typed value, stores it in the table row,
 * refreshes the tree view and the load capacity total label, and records the text in a per-column
 * history. The other handlers deal with the context menu, tooltips, display formatting, column
 * auto-fit, saved column widths, selection state, editor key filtering and added rows. The
 * row-move handlers share the skipEvent flag: it is set when the grid inserts moved rows and
 * cleared once they are inserted, so the other handlers skip events raised during the move.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ControlPaint = ValleLia.Forms.ControlPaint;
using MessageBox = ValleLia.Application.MessageBox;
using ElectricBoardManagementInfo = ValleLia.Tools.ElectricBoardManagementInfo;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Electric
{
    public partial class BoardManagementTablePanel : UserControl
    {
        /// <summary>
        /// Applies one finished cell edit to the table row behind it, choosing the action from
        /// itemInfo.ItemType. Cases that end in return handle the edit fully themselves. Cases that
        /// break (ItemMainLineCircuit, ItemMainLineCircuitReal, ItemRemark and any other type) fall
        /// through to the code after the switch, which stores the typed value as plain text. Most
        /// cases read cell.Value.ToString(), so they expect the grid cell to hold a value at this
        /// point.
        /// </summary>
        private void DataGridView_CellEndEdit_AddData(
            DataGridViewCell cell
            , ElectricBoardManagementTable boardManagementTable
            , ElectricBoardTypeSettingItemInfo itemInfo
            , ElectricBoardManagementInfoBoardItem boardItem
            , int rowIndex
            , int columnIndex)
        {
            switch (itemInfo.ItemType)
            {
                // 系統（回路名称）
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemMainLineName:
                    {
                        // The grid row index is used directly as the table row index, so grid rows
                        // and table rows are expected to stay in the same order.
                        ElectricBoardManagementTableRow row = boardManagementTable.Rows[cell.RowIndex];
                        var name = cell.Value.ToString();
                        // Main line names must be unique. A duplicate shows an error, empties the
                        // cell and stops before anything is added, so the data is left unchanged.
                        if (boardManagementInfo.ContainsMainLineItem(name))
                        {
                            MessageBox.ShowError("存在相同名称的干线。", "配电盘管理");
                            ClearCell(columnIndex, rowIndex);
                            return;
                        }
                        // AddMainLineItem returns the new item's ID. The row cell is then linked
                        // to that ID instead of to the typed text.
                        var mainLineItemID = boardManagementInfo.AddMainLineItem(name);
                        row.SetCellMainLine(itemInfo.ItemId, mainLineItemID);
                        
                        ElectricBoardManagementTableCell cell2 = null;
                        // The grid cell is given the table's own cell object in place of the typed
                        // string, so later formatting, tooltips and selection checks see a linked
                        // item. If the row has no cell for this item, the grid cell keeps the
                        // typed string.
                        if (row.TryGetCell(itemInfo.ItemId, ref cell2))
                        {
                            cell.Value = cell2;
                        }

                        // The tree is rebuilt before the new main line is expanded and selected,
                        // because the new node only exists after the rebuild.
                        boardManagementPanel.UpdateTreeView();
                        boardManagementPanel.TreeViewPanel.ExpandMainLine(mainLineItemID);
                        boardManagementPanel.TreeViewPanel.SetSelectedMainLineID(mainLineItemID, false);
                        UpdateLoadCapacityAllSumLabel();

                        return;
                    }

                // 系統（回路名称）
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemMainLineCircuit:
                    break;

                // 系統（回路名称）
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemMainLineCircuit2:
                    {
                        ElectricBoardManagementTableRow row = boardManagementTable.Rows[cell.RowIndex];
                        // Unlike main lines, circuit names are not checked for duplicates, so each
                        // edit adds a new circuit item, even one with a name already in use.
                        var circuitItemID = boardManagementInfo.AddCircuitItem(cell.Value.ToString());
                        row.SetCellCircuit(itemInfo.ItemId, circuitItemID);

                        ElectricBoardManagementTableCell cell2 = null;
                        if (row.TryGetCell(itemInfo.ItemId, ref cell2))
                        {
                            cell.Value = cell2;
                        }

                        boardManagementPanel.UpdateTreeView();
                        boardManagementPanel.TreeViewPanel.ExpandCircuit(circuitItemID);
                        boardManagementPanel.TreeViewPanel.SetSelectedCircuitID(circuitItemID, false);
                        UpdateLoadCapacityAllSumLabel();
                        return;
                    }

                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemMainLineCircuitReal:
                    break;

                // 配電盘
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemDistributionBoardName:
                    {
                        // Switchboard-type boards turn the typed name into a real board item
                        // through a dialog. Other board types only store the name as text.
                        if (boardItem.IsSwitchBoardType)
                        {
                            ElectricBoardManagementTableRow row = boardManagementTable.Rows[cell.RowIndex];

                            // If the row cannot take a board link, the typed name is kept as plain
                            // text and no dialog opens.
                            if (!row.EnabledSetCellBoard())
                            {
                                row.SetCellText(itemInfo.ItemId, cell.Value.ToString());
                                return;
                            }

                            var boardEditDialog = new BoardManagementBoardEditDialog(boardManagementInfo, true);
                            boardEditDialog.BoardName = cell.Value.ToString();
                            // The dialog starts with the typed name and the classification last
                            // chosen in this panel. The user can change both before confirming.
                            boardEditDialog.BoardClassificationID = boardManagementPanel.LastSelectedAddBoardClassificationID;
                            if (ModalDialog.Show(boardEditDialog) == DialogResult.OK)
                            {
                                ElectricBoardManagementTableCell cell2 = null;
                                // The board is created from the dialog's values, not from the cell
                                // text, so a name edited in the dialog wins over the typed one.
                                var boardID = boardManagementInfo.AddBoardItem(boardEditDialog.BoardName, boardEditDialog.BoardClassificationID);
                                row.SetCellBoard(itemInfo.ItemId, boardID);

                                if (row.TryGetCell(itemInfo.ItemId, ref cell2))
                                {
                                    cell.Value = cell2;
                                }

                                boardManagementPanel.UpdateTreeView();

                                // The new board's parent main line is expanded as well as the
                                // board, so the new node can be seen. If the board cannot be
                                // found, the tree is left as UpdateTreeView built it.
                                var newBoardItem = boardManagementInfo.get_BoardItem(boardID);
                                if (newBoardItem != null)
                                {
                                    boardManagementPanel.TreeViewPanel.ExpandMainLine(newBoardItem.ParentMainLineID);
                                    boardManagementPanel.TreeViewPanel.ExpandBoard(newBoardItem.ID);
                                }
                            }
                            else
                            {
                                // Cancelling the dialog empties the grid cell, and nothing is
                                // added to the data.
                                cell.Value = null;
                            }

                            // The classification is remembered even after a cancel, so the next
                            // add dialog starts with whatever classification the user picked last.
                            boardManagementPanel.LastSelectedAddBoardClassificationID = boardEditDialog.BoardClassificationID;
                        }
                        else
                        {
                            var itemName = cell.Value.ToString();
                            ElectricBoardManagementTableCell cell2 = null;
                            // The auto-name check runs only when the text is not empty and the row
                            // has no stored cell for this item, which means the grid is showing
                            // the automatic name. Typing back that same name returns early, so no
                            // explicit copy is stored and the value keeps following the automatic
                            // one.
                            if (!string.IsNullOrEmpty(itemName) && !boardManagementTable.Rows[rowIndex].TryGetCell(itemInfo.ItemId, ref cell2))
                            {
                                var currentName = GetAutoLoadNameByDistributionBoard(cell.RowIndex);
                                if (itemName == currentName)
                                {
                                    cell.Value = null;
                                    return;
                                }
                            }
                            boardManagementTable.Rows[rowIndex].SetCellText(itemInfo.ItemId, itemName);
                            // The typed text is added to a history list keyed by board type name
                            // and column title, so each column of each board type keeps its own
                            // history.
                            DropDownFormPinList.AddParameter($"Cmd.BoardManagement.TextHistory.{boardItem.BoardTypeSettingTypeInfo.TypeName}.{itemInfo.ItemTitle}", cell.Value.ToString());
                        }

                        return;
                    }

                // 配電盘
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadVoltage:
                    {
                        var checkError = false;
                        var voltageValue = (double)0;
                        // Parsing treats text that is not a number and negative numbers the same
                        // way. Both set checkError, so nothing is written. For example, "abc" and
                        // "-5" are both rejected, while "200" is accepted.
                        try
                        {
                            voltageValue = double.Parse(cell.Value.ToString());
                            if (voltageValue < 0)
                            {
                                checkError = true;
                            }
                        }
                        catch (Exception)
                        {
                            checkError = true;
                        }

                        if (!checkError)
                        {
                            var isValue = false;
                            var oldVoltages = GetVoltagesByItem(itemInfo, rowIndex, ref isValue);
                            // The new voltage is written unless exactly one value exists and it
                            // already equals the typed one. For example, existing values [200]
                            // with 200 typed means no write. Values [100, 200] or an empty list
                            // mean the typed value is written.
                            if (oldVoltages.Count != 1 || (oldVoltages.Count == 1 && oldVoltages[0] != voltageValue))
                            {
                                SetVoltage(boardManagementTable.Rows[cell.RowIndex], itemInfo, voltageValue);
                                DropDownFormPinList.AddParameter($"Cmd.BoardManagement.TextHistory.{boardItem.BoardTypeSettingTypeInfo.TypeName}.{itemInfo.ItemTitle}", cell.Value.ToString());
                            }
                        }

                        // The grid cell's value is cleared after every voltage edit, whether it
                        // was accepted, rejected or unchanged, so the typed text is not kept in
                        // the grid cell itself.
                        cell.Value = null;

                        return;
                    }

                // 配電盘
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadPhases:
                    {
                        var isValue = false;
                        var oldText = cell.Value.ToString();
                        // The current phases are turned into the same comma-separated display text
                        // the cell would show, so the typed text can be compared as a string.
                        var currentText = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(GetPhasesByItem(itemInfo, rowIndex, out isValue));
                        // The edit is skipped only when a value exists and the text matches
                        // exactly. Any difference in spacing or order counts as a change and is
                        // passed to SetPhase.
                        if (isValue && oldText == currentText)
                        {
                            cell.Value = null;
                            return;
                        }
                        SetPhase(boardManagementTable.Rows[cell.RowIndex], itemInfo, oldText);
                        DropDownFormPinList.AddParameter($"Cmd.BoardManagement.TextHistory.{boardItem.BoardTypeSettingTypeInfo.TypeName}.{itemInfo.ItemTitle}", cell.Value.ToString());
                        cell.Value = null;
                        return;
                    }

                // 配電盤
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacity:
                // 配電盤
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityIndividual:
                // 配電盤
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityKw:
                // 配電盤
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityIndividualKw:
                    {
                        var checkError = false;
                        var loadValue = (double)0;
                        try
                        {
                            loadValue = double.Parse(cell.Value.ToString());
                            if (loadValue < 0)
                            {
                                checkError = true;
                            }
                        }
                        catch (Exception)
                        {
                            checkError = true;
                        }

                        if (!checkError)
                        {
                            var isValue = false;
                            // The typed value goes through Calc.Round with 3 before it is compared
                            // and stored, so the comparison and the stored value both use the
                            // rounded figure.
                            loadValue = Calc.Round(loadValue, 3);
                            // SetLoadCapacity is called only when the rounded input differs from
                            // the current value. The grand total label is refreshed in every case.
                            if (GetLoadCapacityByItem(itemInfo, rowIndex, out isValue) != loadValue)
                            {
                                SetLoadCapacity(boardManagementTable.Rows[cell.RowIndex], itemInfo, loadValue);
                            }
                        }

                        cell.Value = null;

                        UpdateLoadCapacityAllSumLabel();

                        return;
                    }
                // 配電盤
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityKva:
                // 配電盤
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityIndividualKva:
                // 配電盤
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityWa:
                // 配電盤
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityIndividualWa:
                    {
                        var checkError = false;
                        var loadValue = (double)0;
                        try
                        {
                            loadValue = double.Parse(cell.Value.ToString());
                            if (loadValue < 0)
                            {
                                checkError = true;
                            }
                        }
                        catch (Exception)
                        {
                            checkError = true;
                        }

                        if (!checkError)
                        {
                            var isValue = false;
                            var loadValues = GetLoadCapacityIndividualsByItem(itemInfo, rowIndex, out isValue);
                            // For the non-individual kVA and Wa columns, the values read back are
                            // divided by 1000 before the comparison. For example, a stored 1500
                            // becomes 1.5, so typing 1.5 counts as no change. The individual
                            // variants are compared without scaling.
                            if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityKva
                                || itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityWa)
                            {
                                for (int i = 0; i < loadValues.Count; i++)
                                {
                                    loadValues[i] = loadValues[i] / 1000.0;
                                }
                            }
                            // This uses the same write rule as voltage: nothing is written only
                            // when exactly one value exists and it matches the typed value.
                            if (loadValues.Count != 1 || (loadValues.Count == 1 && loadValues[0] != loadValue))
                            {
                                SetLoadCapacityIndividual(boardManagementTable.Rows[cell.RowIndex], itemInfo, loadValue);
                            }
                        }

                        cell.Value = null;

                        UpdateLoadCapacityAllSumLabel();

                        return;
                    }

                // 配電盤
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemRemark:
                    break;

                // 配電盤部品
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemPartsCode:
                    {
                        var itemName = cell.Value.ToString();
                        ElectricBoardManagementTableCell cell2 = null;
                        // Like the board name, a parts code that matches the automatic value for
                        // the row is not stored while the row has no explicit cell. Unlike the
                        // numeric cases, the grid cell's value is not cleared here.
                        if (!string.IsNullOrEmpty(itemName) && !boardManagementTable.Rows[rowIndex].TryGetCell(itemInfo.ItemId, ref cell2))
                        {
                            var currentName = GetAutoPartsCodeByDistributionBoard(cell.RowIndex);
                            if (itemName == currentName)
                            {
                                cell.Value = null;
                                return;
                            }
                        }
                        boardManagementTable.Rows[rowIndex].SetCellText(itemInfo.ItemId, itemName);
                        DropDownFormPinList.AddParameter($"Cmd.BoardManagement.TextHistory.{boardItem.BoardTypeSettingTypeInfo.TypeName}.{itemInfo.ItemTitle}", cell.Value.ToString());
                        return;
                    }

                // 配電盤部品
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemItemName:
                    {
                        var itemName = cell.Value.ToString();
                        ElectricBoardManagementTableCell cell2 = null;
                        // The item name follows the same auto-value rule as the parts code, but
                        // compares against the automatic item name for the row.
                        if (!string.IsNullOrEmpty(itemName) && !boardManagementTable.Rows[rowIndex].TryGetCell(itemInfo.ItemId, ref cell2))
                        {
                            var currentName = GetAutoPartsItemNameByDistributionBoard(cell.RowIndex);
                            if (itemName == currentName)
                            {
                                cell.Value = null;
                                return;
                            }
                        }
                        boardManagementTable.Rows[rowIndex].SetCellText(itemInfo.ItemId, itemName);
                        DropDownFormPinList.AddParameter($"Cmd.BoardManagement.TextHistory.{boardItem.BoardTypeSettingTypeInfo.TypeName}.{itemInfo.ItemTitle}", cell.Value.ToString());
                        return;
                    }

                // 開閉器容量
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemOpeMaxCurrent:
                    {
                        // The variable is named for voltage, but here it holds the maximum current
                        // parsed from the cell. It is validated the same way: negative values and
                        // text that is not a number are rejected.
                        var checkError = false;
                        var voltageValue = (double)0;
                        try
                        {
                            voltageValue = double.Parse(cell.Value.ToString());
                            if (voltageValue < 0)
                            {
                                checkError = true;
                            }
                        }
                        catch (Exception)
                        {
                            checkError = true;
                        }

                        if (!checkError)
                        {
                            var isValue = false;
                            var oldValues = GetOpeMaxCurrentsByItem(itemInfo, rowIndex, ref isValue);
                            // The maximum current is written, and added to the history, only when
                            // the single existing value differs or there is not exactly one value.
                            if (oldValues.Count != 1 || (oldValues.Count == 1 && oldValues[0] != voltageValue))
                            {
                                SetOpeMaxCurrent(boardManagementTable.Rows[cell.RowIndex], itemInfo, voltageValue);
                                DropDownFormPinList.AddParameter($"Cmd.BoardManagement.TextHistory.{boardItem.BoardTypeSettingTypeInfo.TypeName}.{itemInfo.ItemTitle}", cell.Value.ToString());
                            }
                        }

                        cell.Value = null;

                        return;
                    }

                // 施工区分
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemConstructionSection:
                    {
                        var isValue = false;
                        var oldText = cell.Value.ToString();
                        // Construction sections use the same compare-as-display-text rule as
                        // phases, but the existing values are read through
                        // GetConstructionSectionsByItem with a ref flag.
                        var currentText = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(GetConstructionSectionsByItem(itemInfo, rowIndex, ref isValue));
                        if (isValue && oldText == currentText)
                        {
                            cell.Value = null;
                            return;
                        }
                        SetConstructionSection(boardManagementTable.Rows[cell.RowIndex], itemInfo, oldText);
                        DropDownFormPinList.AddParameter($"Cmd.BoardManagement.TextHistory.{boardItem.BoardTypeSettingTypeInfo.TypeName}.{itemInfo.ItemTitle}", cell.Value.ToString());
                        cell.Value = null;
                        return;
                    }

                // 起動方式
                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemStartMethod:
                    {
                        var isValue = false;
                        var oldText = cell.Value.ToString();
                        // Start methods follow the same text-comparison rule as phases and
                        // construction sections.
                        var currentText = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(GetStartMethodsByItem(itemInfo, rowIndex, ref isValue));
                        if (isValue && oldText == currentText)
                        {
                            cell.Value = null;
                            return;
                        }
                        SetStartMethod(boardManagementTable.Rows[cell.RowIndex], itemInfo, oldText);
                        DropDownFormPinList.AddParameter($"Cmd.BoardManagement.TextHistory.{boardItem.BoardTypeSettingTypeInfo.TypeName}.{itemInfo.ItemTitle}", cell.Value.ToString());
                        cell.Value = null;
                        return;
                    }
                default:
                    break;
            }
            // This fallback runs only for cases that broke out of the switch. It stores the raw
            // text in the row for that item.
            boardManagementTable.Rows[rowIndex].SetCellText(itemInfo.ItemId, cell.Value.ToString());
            // A real circuit value can change the totals, so the sum label is refreshed for that
            // item type only.
            if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemMainLineCircuitReal)
            {
                UpdateLoadCapacityAllSumLabel();
            }
            // Only columns with no system item type record their text in the history here. Typed
            // columns that fall through, such as remarks, do not.
            if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.None)
            {
                DropDownFormPinList.AddParameter($"Cmd.BoardManagement.TextHistory.{boardItem.BoardTypeSettingTypeInfo.TypeName}.{itemInfo.ItemTitle}", cell.Value.ToString());
            }
        }

        /// <summary>
        /// Shows the table context menu on a right click inside the grid's cell area, ignoring
        /// header clicks that carry negative indexes.
        /// </summary>
        private void DataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex >= 0 && e.ColumnIndex < dataGridView.ColumnCount && e.RowIndex >= 0 && e.RowIndex < dataGridView.RowCount)
            {
                if (e.Button == MouseButtons.Right)
                {
                    // Right-clicking a cell outside the current selection replaces the selection
                    // with that cell. Right-clicking inside an existing multi-cell selection keeps
                    // it, so the menu acts on all of those cells.
                    if (!dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Selected)
                    {
                        dataGridView.ClearSelection();

                        dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Selected = true;
                        dataGridView.CurrentCell = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    }

                    // The menu does not open in viewer mode or while a cell is being edited,
                    // although the selection may already have changed.
                    if (!viewerMode && dataGridView.EditingControl == null)
                    {
                        var existsEnabled = false;
                        // The menu item is enabled as soon as one selected cell holds a board
                        // whose IsLinkEntity check passes. The loop stops at the first such board.
                        foreach (DataGridViewCell selectedCell in dataGridView.SelectedCells)
                        {
                            if (selectedCell.Value is ElectricBoardManagementTableBoardItemCell)
                            {
                                var boardItemCell = (ElectricBoardManagementTableBoardItemCell)selectedCell.Value;
                                var boardItem = boardManagementInfo.get_BoardItem(boardItemCell.BoardID);
                                if (boardItem.IsLinkEntity())
                                {
                                    existsEnabled = true;
                                    break;
                                }
                            }
                        }
                        selectBoapelreBexToolStripMenuItem.Enabled = existsEnabled;

                        var bounds = dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                        // e.Location is relative to the clicked cell, so it is added to the cell's
                        // display rectangle origin to get grid client coordinates. For example, a
                        // cell at (120, 40) clicked at (5, 3) gives (125, 43), which PointToScreen
                        // then turns into screen coordinates.
                        var screenPoint = new Point(bounds.Location.X + e.Location.X, bounds.Location.Y + e.Location.Y);
                        tableContextMenuStrip.Show(dataGridView.PointToScreen(screenPoint));
                    }
                }
            }
        }

        /// <summary>
        /// In viewer mode, a left double-click closes the hosting form with OK and so accepts the
        /// current selection. Outside viewer mode the handler does nothing.
        /// </summary>
        private void DataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (viewerMode && (e.Button & MouseButtons.Left) != 0)
            {
                var form = FindForm();
                form.DialogResult = DialogResult.OK;
                form.Close();
            }
        }

        /// <summary>
        /// The tooltip shows the same text GetCellText builds for the cell, so truncated values can
        /// be read in full.
        /// </summary>
        private void DataGridView_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            if (e.ColumnIndex >= 0 && e.ColumnIndex < dataGridView.ColumnCount && e.RowIndex >= 0 && e.RowIndex < dataGridView.RowCount)
            {
                var cell = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                var itemInfo = GetBoardItemInfo(e.ColumnIndex);
                e.ToolTipText = GetCellText(cell, itemInfo);
            }
        }

        private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.ColumnIndex >= 0 && e.ColumnIndex < dataGridView.ColumnCount && e.RowIndex >= 0 && e.RowIndex < dataGridView.RowCount)
            {
                var cell = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                var itemInfo = GetBoardItemInfo(e.ColumnIndex);
                if (itemInfo != null)
                {
                    // Only the ItemMainLineCircuit column replaces its display value. Other
                    // columns show the cell value as it is.
                    if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemMainLineCircuit)
                    {
                        e.Value = CircuitTypeCell_GetCellDisplayValue(cell.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Auto-fits a column to its widest content when the user double-clicks the header divider.
        /// It runs only when a board is selected, and e.Handled stops the grid's own sizing.
        /// </summary>
        private void DataGridView_ColumnDividerDoubleClick(object sender, DataGridViewColumnDividerDoubleClickEventArgs e)
        {
            if (e.ColumnIndex >= 0 && e.ColumnIndex < dataGridView.ColumnCount)
            {
                ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
                if (boardItem != null)
                {
                    var itemInfo = GetBoardItemInfo(e.ColumnIndex);
                    // The starting width is the header text plus 10 device-scaled pixels, so the
                    // column never gets narrower than its header.
                    var size = ControlPaint.MeasureTextItem(dataGridView.Columns[e.ColumnIndex].HeaderText, dataGridView.Font);
                    size.Width = size.Width + DpiHelper.ToDevice(10);
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        // The new-row placeholder is skipped, so its empty cell does not count in
                        // the width.
                        if (row.IsNewRow)
                        {
                            continue;
                        }

                        var cell = row.Cells[e.ColumnIndex];
                        string text = null;
                        var isImage = false;
                        if (itemInfo != null)
                        {
                            text = GetCellText(cell, itemInfo);
                            // The board name column is measured with an icon only for
                            // switchboard-type boards. Main line names always get one, and circuit
                            // names get one only in debug mode.
                            if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemDistributionBoardName)
                            {
                                isImage = boardItem.IsSwitchBoardType;
                            }
                            else
                            {
                                isImage = itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemMainLineName
                                    || (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemMainLineCircuit2 && boardManagementPanel.Debug);
                            }
                        }
                        else
                        {
                            // A column without item info is measured from the row-number text.
                            text = RowNumberCell_GetCellDisplayValue(cell);
                        }
                        var cellSize = new Size();
                        if (isImage)
                        {
                            cellSize = ControlPaint.MeasureImageItem(SmallImages["ElectricBoardManagementInfoBoardItem"], text, dataGridView.Font);
                        }
                        else
                        {
                            cellSize = ControlPaint.MeasureTextItem(text, dataGridView.Font);
                        }
                        if (itemInfo != null)
                        {
                            switch (itemInfo.ItemType)
                            {
                                // 系統(回路名称)
                                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemMainLineCircuit2:
                                // 負荷設備容量
                                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacity:
                                // 個別負荷設備容量
                                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityIndividual:
                                // 負荷設備容量KＶA
                                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityKva:
                                // 個別負荷設備容量KＶA
                                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityIndividualKva:
                                // 負荷設備容量kw
                                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityKw:
                                // 個別負荷設備容量kw
                                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityIndividualKw:
                                // 負荷設備容量A
                                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityWa:
                                // 個別負荷設備容量A
                                case ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityIndividualWa:
                                    // Capacity and circuit name columns get a fixed 4-pixel
                                    // margin, scaled for DPI.
                                    cellSize.Width = cellSize.Width + DpiHelper.ToDevice(4);
                                    break;
                                default:
                                    if (typeof(DataGridViewCustomTextCell).IsInstanceOfType(cell))
                                    {
                                        var customCell = (DataGridViewCustomTextCell)cell;
                                        // Custom text cells add their button width when they show
                                        // an image or drop-down button, otherwise the same 4-pixel
                                        // margin. Combo box columns add their drop-down button
                                        // width. Other cells get no extra width.
                                        if (customCell.ShowImageButton || customCell.ShowDropDownButton)
                                        {
                                            cellSize.Width = customCell.ButtonWidth + cellSize.Width;
                                        }
                                        else
                                        {
                                            cellSize.Width = cellSize.Width + DpiHelper.ToDevice(4);
                                        }
                                    }
                                    else if (typeof(DataGridViewCustomComboBoxColumn).IsInstanceOfType(cell.OwningColumn))
                                    {
                                        cellSize.Width = ((DataGridViewCustomComboBoxColumn)cell.OwningColumn).DropDownButtonWidth + cellSize.Width;
                                    }
                                    break;
                            }
                        }
                        // The column ends up as wide as the largest measured cell or the header,
                        // whichever is wider.
                        if (size.Width < cellSize.Width)
                        {
                            size.Width = cellSize.Width;
                        }
                    }
                    dataGridView.Columns[e.ColumnIndex].Width = size.Width;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Saves a column's width whenever it changes, unless a row move is in progress or no board
        /// is selected.
        /// </summary>
        private void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (!skipEvent && boardManagementInfo.get_BoardItem(selectedBoardID) != null)
            {
                var boardTypeInfo = GetBoardTypeInfo();
                if (boardTypeInfo != null)
                {
                    var itemInfo = e.Column.Tag as ElectricBoardTypeSettingItemInfo;
                    // The key is built from the board type ID and the column's item ID, using 0
                    // for a column without item info. For example, type 3 and item 7 give
                    // "Cmd.BoardManagementTablePanel.ColumnWidth.3.7", so each board type keeps
                    // its own widths.
                    var key = $"Cmd.BoardManagementTablePanel.ColumnWidth.{boardTypeInfo.TypeId}.";
                    if (itemInfo != null)
                    {
                        key = $"{key}{itemInfo.ItemId}";
                    }
                    else
                    {
                        key = $"{key}0";
                    }
                    boardManagementPanel.Command.Settings.SetDots(key, e.Column.Width);
                }
            }
        }

        private void DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (!skipEvent)
            {
                // Delete and sort are enabled whenever at least one cell is selected.
                deleteButton.Enabled = dataGridView.SelectedCells.Count != 0 ? true : false;
                sortButton.Enabled = dataGridView.SelectedCells.Count != 0 ? true : false;
                if (boardManagementPanel.Debug)
                {
                    // The debug label is updated only when exactly one cell is selected. With
                    // several cells selected, or when a lookup fails, it keeps its previous text.
                    var isSelected = dataGridView.SelectedCells.Count == 1;
                    if (isSelected)
                    {
                        var cell = dataGridView.SelectedCells[0];
                        if (typeof(ElectricBoardManagementTableBoardItemCell).IsInstanceOfType(cell.Value))
                        {
                            var boardCell = (ElectricBoardManagementTableBoardItemCell)cell.Value;
                            ElectricBoardManagementInfoBoardItem boardItem = null;
                            if (boardManagementInfo.TryGetBoardItem(boardCell.BoardID, ref boardItem))
                            {
                                debugParentLabel.Text = $"Parent main line id = {boardItem.ParentMainLineID}";
                            }
                        }
                        else if (typeof(ElectricBoardManagementTableMainLineItemCell).IsInstanceOfType(cell.Value))
                        {
                            var mainlineCell = (ElectricBoardManagementTableMainLineItemCell)cell.Value;
                            ElectricBoardManagementInfoMainLineItem mainlineItem = null;
                            if (boardManagementInfo.TryGetMainLineItem(mainlineCell.MainLineID, ref mainlineItem))
                            {
                                debugParentLabel.Text = $"Parent board id = {mainlineItem.ParentBoardID}";
                            }
                        }
                        else
                        {
                            debugParentLabel.Text = "";
                        }
                    }
                }
            }
        }

        private void DataGridView_RowsMoveStart(object sender, DataGridViewRowsMoveStartEventArgs e)
        {
            // Rows can be dragged only from column 0, the same column that switches the grid to
            // full-row selection in DataGridView_CellBeforeSelect.
            if (dataGridView.CurrentCell != null && dataGridView.CurrentCell.ColumnIndex != 0)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs after the grid has placed the moved rows. It clears skipEvent, then moves the same
        /// rows in the table so table order keeps matching grid order, rebuilds the tree and takes
        /// a backup.
        /// </summary>
        private void DataGridView_RowsMoveInserted(object sender, DataGridViewRowsMoveInsertEventArgs e)
        {
            skipEvent = false;
            if (boardManagementInfo.get_BoardItem(selectedBoardID) != null)
            {
                var boardManagementTable = BoardManagementTable;
                if (boardManagementTable != null)
                {
                    boardManagementTable.Move(e.RowIndexes, e.TargetRowIndex);
                    boardManagementPanel.UpdateTreeView();
                    boardManagementPanel.BackupBoardManagementInfo();
                }
            }
        }

        /// <summary>
        /// Set as the grid starts inserting moved rows, so handlers that check skipEvent ignore the
        /// events this raises until DataGridView_RowsMoveInserted clears it.
        /// </summary>
        private void DataGridView_RowsMoveInsert(object sender, DataGridViewRowsMoveInsertEventArgs e)
        {
            skipEvent = true;
        }

        /// <summary>
        /// Vetoes a proposed move when no board is selected, there is no table, or the table
        /// reports the target position as not allowed. Moves are not checked while skipEvent is
        /// set.
        /// </summary>
        private void DataGridView_RowsMove(object sender, DataGridViewRowsMoveEventArgs e)
        {
            if (!skipEvent)
            {
                if (boardManagementInfo.get_BoardItem(selectedBoardID) == null)
                {
                    e.RowsMove = false;
                }
                else
                {
                    var boardManagementTable = BoardManagementTable;
                    if (boardManagementTable == null)
                    {
                        e.RowsMove = false;
                    }
                    else if (!boardManagementTable.EnabledMoveTarget(e.RowIndexes, e.TargetRowIndex))
                    {
                        e.RowsMove = false;
                    }
                }
            }
        }

        private void DataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            var textBox = e.Control as DataGridViewTextBoxEditingControl;
            if (textBox != null)
            {
                // The text box editing control is reused across cells, so the handler is always
                // removed first and then added back only for numeric columns. Removing a new
                // delegate instance works because delegates with the same target and method are
                // equal. Without the removal, handlers would pile up or stay attached to text
                // columns.
                var handler = new KeyPressEventHandler(TextBoxCellKeyPressHandler);
                textBox.KeyPress -= handler;
                var itemInfo = GetBoardItemInfo(dataGridView.CurrentCell.ColumnIndex);
                if (itemInfo != null)
                {
                    // Voltage, every load capacity variant and the maximum current are the numeric
                    // columns whose key presses go through TextBoxCellKeyPressHandler.
                    if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadVoltage
                        || itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacity
                        || itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityKva
                        || itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityWa
                        || itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityKw
                        || itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityIndividual
                        || itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityIndividualKva
                        || itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityIndividualWa
                        || itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemLoadCapacityIndividualKw
                        || itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ItemOpeMaxCurrent)
                    {
                        textBox.KeyPress += handler;
                    }
                }
            }
        }

        private void DataGridView_UserAddedRow(object sender, DataGridViewRowEventArgs e)
        {
            var boardManagementTable = BoardManagementTable;
            if (boardManagementTable != null)
            {
                // SetCells is applied to the row just above e.Row, and the table gets one new row,
                // so the table's row count keeps up with the grid's. A backup is taken afterwards.
                SetCells(dataGridView.Rows[e.Row.Index - 1]);
                boardManagementTable.AddRow(1);
                boardManagementPanel.BackupBoardManagementInfo();
            }
        }

        private void DataGridView_CellBeforeSelect(object sender, DataGridViewBeforeSelectCancelEventArgs e)
        {
            // In viewer mode the selection mode is left as it is.
            if (viewerMode) return;
            // Selecting in column 0 switches to whole-row selection, which row dragging needs. Any
            // other column goes back to single-cell selection.
            if (e.ColumnIndex == 0)
            {
                dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            }
            else
            {
                dataGridView.SelectionMode = DataGridViewSelectionMode.CellSelect;
            }
        }
    }
}
