/*
 * Turns grid cells into text and back for the board table, converting between the table cell
 * objects the grid holds and the strings the user types. CellBeginEdit decides whether a cell may
 * be edited, and if so replaces its value with editable text: computed load capacities, phases,
 * voltages or other lists, an automatic name, or the text of a saved table cell. CellEndEdit reads
 * the editingTableCell saved by CellBeginEdit to know which main line, board or circuit the typed
 * text belongs to. It renames that item or passes the value to generic handling, puts the object
 * back, and reselects the board. It ends by taking a history entry. The viewer mode loader and the
 * drag fill also read and change this shared grid state.
 */
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 配電盘管理テーブルのユーザーコントロールクラス。
    /// </summary>
    public partial class BoardManagementTablePanel : UserControl
    {
        /// <summary>
        /// 指定したセルのテキストを取得する。
        /// </summary>
        private string GetCellText(DataGridViewCell cell, ElectricBoardTypeSettingItemInfo itemInfo)
        {
            // Each item type that has its own formatter returns early. Circuit numbers, and any
            // type not listed here, fall through to the raw text at the end.
            switch (itemInfo.ItemType)
            {
                case ElectricBoardTypeSettingItemInfo.SystemItem.CircuitType:
                    return CircuitTypeCell_GetCellDisplayValue(cell.Value);

                // Circuit number cells have no special formatter and use the plain value text
                // below.
                case ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumbera:
                case ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumberSubScript:
                    break;

                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadName:
                    return LoadNameCell_GetCellDisplayValue(cell);

                case ElectricBoardTypeSettingItemInfo.SystemItem.Voltage:
                    {
                        bool isSelected = default;
                        // Only the display text is needed, so the selection flag is discarded.
                        return VoltageCell_GetCellDisplayValue(cell, ref isSelected);
                    }

                case ElectricBoardTypeSettingItemInfo.SystemItem.Phase:
                    {
                        bool isSelected;
                        return PhaseCell_GetCellDisplayValue(cell, out isSelected);
                    }

                // All four load capacity items share one formatter. Only its text is used; the
                // auto-value and edit flags are dropped.
                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacity:
                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacity50Hz:
                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacity60Hz:
                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAll:
                    {
                        bool isAutoValue;
                        bool isEditEnabled;
                        return LoadCapacityCell_GetCellDisplayValue(cell, out isAutoValue, out isEditEnabled);
                    }

                // The individual load capacity items share a second formatter, whose edit flag is
                // likewise dropped.
                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityIndividual:
                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityIndividual50Hz:
                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityIndividual60Hz:
                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityIndividualAll:
                    {
                        bool isEditEnabled;
                        return LoadCapacityIndividualCell_GetCellDisplayValue(cell, out isEditEnabled);
                    }

                case ElectricBoardTypeSettingItemInfo.SystemItem.PartsCount:
                    return PartsCountCell_GetCellDisplayValue(cell);

                case ElectricBoardTypeSettingItemInfo.SystemItem.PartsCode:
                    return PartsCodeCell_GetCellDisplayValue(cell);

                case ElectricBoardTypeSettingItemInfo.SystemItem.PartsItemName:
                    return PartsItemNameCell_GetCellDisplayValue(cell);

                // These three formatters take the flag by ref, so it must be assigned before the
                // call, unlike the out flags above.
                case ElectricBoardTypeSettingItemInfo.SystemItem.OpeMaxCurrent:
                    {
                        bool isEditEnabled = default;
                        return OpeMaxCurrentCell_GetCellDisplayValue(cell, ref isEditEnabled);
                    }

                case ElectricBoardTypeSettingItemInfo.SystemItem.ConstructionSection:
                    {
                        bool isEditEnabled = default;
                        return ConstructionSectionCell_GetCellDisplayValue(cell, ref isEditEnabled);
                    }

                case ElectricBoardTypeSettingItemInfo.SystemItem.StartMethod:
                    {
                        bool isEditEnabled = default;
                        return StartMethodCell_GetCellDisplayValue(cell, ref isEditEnabled);
                    }

                default:
                    break;
            }
            // Use the raw value text, or "" when the value is null or its text is empty.
            if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
            {
                return cell.Value.ToString();
            }
            return "";
        }

        /// <summary>
        /// ユーザーコントロールがロードされた時に実行されます。
        /// </summary>
        private void BoardManagementTablePanel_Load(object sender, EventArgs e)
        {
            // In viewer mode, select the board named by circuitNumberInfo and then the first row
            // whose circuit number name, subscript and type all match it.
            if (viewerMode)
            {
                // Nothing is selected when there is no circuitNumberInfo or when it names no
                // parent board.
                if (circuitNumberInfo != null && !string.IsNullOrEmpty(circuitNumberInfo.ParentBoardName))
                {
                    // 配電盤を取得する
                    ElectricBoardManagementInfoBoardItem parentBoardItem = null;
                    // The first board whose Name equals the parent board name is used; later
                    // boards with the same name are never chosen. If no board matches, the
                    // selection is left alone.
                    foreach (ElectricBoardManagementInfoBoardItem boardItem in boardManagementInfo.BoardItems)
                    {
                        if (boardItem.Name == circuitNumberInfo.ParentBoardName)
                        {
                            parentBoardItem = boardItem;
                            break;
                        }
                    }

                    if (parentBoardItem != null)
                    {
                        // The tree is told first, and then this panel's selectedBoardID is set,
                        // before the table rows are read.
                        boardManagementPanel.TreeViewPanel.SetSelectedBoardID(parentBoardItem.ID, true);
                        this.selectedBoardID = parentBoardItem.ID;

                        if (this.BoardManagementTable != null)
                        {
                            // 行単位で回路種別を調べる
                            int rowIndex = 0;
                            // rowIndex counts table rows and is assumed to line up with grid rows.
                            // The RowCount check below keeps a longer table from indexing past the
                            // grid.
                            foreach (ElectricBoardManagementTableRow row in this.BoardManagementTable.Rows)
                            {
                                // Items that the board type or row lacks keep their empty or None
                                // defaults, so they match only an equally empty target.
                                ElectricCircuitNumberInfo tmpCircuitNumberInfo = new ElectricCircuitNumberInfo(string.Empty, ElectricCircuitType.None, string.Empty, string.Empty);
                                // These two variables are reused by ref in all three lookups
                                // below. Each field of tmpCircuitNumberInfo is set only when the
                                // board type has that item and the row has a cell for it.
                                ElectricBoardManagementTableCell electricBoardManagementTableCell = null;
                                ElectricBoardTypeSettingItemInfo electricBoardTypeSettingItemInfo = null;

                                // 回路番号名
                                if (parentBoardItem.BoardTypeSettingTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumbera, ref electricBoardTypeSettingItemInfo) &&
                                    row.TryGetCell(electricBoardTypeSettingItemInfo.ItemId, ref electricBoardManagementTableCell))
                                {
                                    // The cell's ToString gives the text that is compared with the
                                    // target's name.
                                    tmpCircuitNumberInfo.CircuitNumberName = electricBoardManagementTableCell.ToString();
                                }

                                // 回路番号サブスクリプト
                                if (parentBoardItem.BoardTypeSettingTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumberSubScript, ref electricBoardTypeSettingItemInfo) &&
                                    row.TryGetCell(electricBoardTypeSettingItemInfo.ItemId, ref electricBoardManagementTableCell))
                                {
                                    tmpCircuitNumberInfo.CircuitNumberSubScript = electricBoardManagementTableCell.ToString();
                                }

                                // 回路種別
                                if (parentBoardItem.BoardTypeSettingTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.CircuitType, ref electricBoardTypeSettingItemInfo) &&
                                    row.TryGetCell(electricBoardTypeSettingItemInfo.ItemId, ref electricBoardManagementTableCell))
                                {
                                    // This cast assumes the circuit type item always holds a
                                    // circuit type cell. Any other cell type throws here.
                                    ElectricBoardManagementTableCircuitTypeCell tableCell = (ElectricBoardManagementTableCircuitTypeCell)electricBoardManagementTableCell;
                                    tmpCircuitNumberInfo.CircuitType = tableCell.CircuitType;
                                }

                                // 回路番号名、回路番号サブスクリプト、回路種別が同じ場合
                                if (tmpCircuitNumberInfo.CircuitNumberName == circuitNumberInfo.CircuitNumberName &&
                                    tmpCircuitNumberInfo.CircuitNumberSubScript == circuitNumberInfo.CircuitNumberSubScript &&
                                    tmpCircuitNumberInfo.CircuitType == circuitNumberInfo.CircuitType &&
                                    rowIndex < this.dataGridView.RowCount)
                                {
                                    // 行を選択する
                                    this.dataGridView.CurrentCell = this.dataGridView.Rows[rowIndex].Cells[0];
                                    this.dataGridView.Rows[rowIndex].Selected = true;
                                    // Stop at the first match so only one row is selected.
                                    break;
                                }
                                // rowIndex advances only past rows that did not match.
                                rowIndex++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// DragAutoFill イベント ハンドラ
        /// </summary>
        private void DataGridView_DragAutoFill(object sender, DataGridViewDragAutoFillEventArgs e)
        {
            // Stays false unless at least one AutoFill call reports a change.
            bool result = false;
            // Only right and down drags are filled. Other directions change nothing and take no
            // backup.
            if (e.Direction == DataGridViewDragAutoFillDirection.Right)
            {
                // For a right drag, every column in the dragged block is filled starting at
                // e.RowIndex, with e.Count and false passed to AutoFill; a down drag passes true
                // instead.
                for (int index = e.ColumnIndex; index < e.ColumnIndex + e.ColumnCount; index++)
                {
                    // OR the results so every column is filled even after an earlier one reports a
                    // change.
                    result |= this.AutoFill(index, e.RowIndex, e.Count, false);
                }
            }
            else if (e.Direction == DataGridViewDragAutoFillDirection.Down)
            {
                for (int index = e.ColumnIndex; index < e.ColumnIndex + e.ColumnCount; index++)
                {
                    // A downward fill starts after the last source row. For example, RowIndex 3
                    // with RowCount 2 gives source row 4, and the fill continues below it.
                    result |= this.AutoFill(index, e.RowIndex - 1 + e.RowCount, e.Count, true);
                }
            }

            // 1件でも変更されていればバックアップして負荷容量合計欄を更新する
            if (result)
            {
                // One backup covers the whole drag, so a single undo reverts every filled column.
                this.boardManagementPanel.BackupBoardManagementInfo();
                this.UpdateLoadCapacityAllSumLabel();
            }
        }

        /// <summary>
        /// CellBeginEdit イベント ハンドラ
        /// </summary>
        private void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Header cells report -1 indices, so only cells inside the grid are prepared. Outside
            // this range nothing is cancelled or changed.
            if (e.ColumnIndex >= 0 && e.ColumnIndex < this.dataGridView.ColumnCount &&
                e.RowIndex >= 0 && e.RowIndex < this.dataGridView.RowCount)
            {
                // 配電盤情報を取得する
                ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(this.selectedBoardID);
                if (boardItem != null)
                {
                    // 配電盤管理テーブルを取得する
                    ElectricBoardManagementTable boardManagementTable = this.BoardManagementTable;
                    if (boardManagementTable != null)
                    {
                        // Each column's Tag holds the item info that the column shows. Every
                        // branch below is chosen by its ItemType, and at most one of the item
                        // blocks can run.
                        ElectricBoardTypeSettingItemInfo itemInfo = (ElectricBoardTypeSettingItemInfo)this.dataGridView.Columns[e.ColumnIndex].Tag;
                        // Circuit type cells are never edited as text here, so editing is always
                        // cancelled for them.
                        if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.CircuitType)
                        {
                            e.Cancel = true;
                            return;
                        }

                        // セルを取得する
                        DataGridViewCell cell = this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];

                        // 負荷容量 ( kVA ) [ kW ] の場合
                        if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacity ||
                            itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacity50Hz ||
                            itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacity60Hz ||
                            itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityAll)
                        {
                            // The new row has no board or circuit behind it, so there is no load
                            // capacity to show and editing is cancelled.
                            if (cell.OwningRow.IsNewRow)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // 開閉器盤の配電盤行、または分電盤の回路行の場合はセルにテキストを設定する
                            uint unused269 = 0;
                            uint unused268 = 0;
                            if ((boardItem.IsSwitchBoardType && boardManagementTable.Rows[e.RowIndex].TryGetBoardID(ref unused268)) ||
                                (boardItem.IsDistributionBoardType && boardManagementTable.Rows[e.RowIndex].TryGetCircuitID(ref unused269)))
                            {
                                // 負荷容量を取得する
                                double loadCapacity = GetLoadCapacityByItem(itemInfo, e.RowIndex, out bool _);

                                // セルのテキストを更新する
                                cell.Value = loadCapacity.ToString();
                            }
                            else
                            {
                                // セルを編集不可にする
                                e.Cancel = true;
                                return;
                            }
                        }

                        // 個別負荷容量 ( kVA ) [ kW ] の場合
                        if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityIndividual ||
                            itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityIndividual50Hz ||
                            itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityIndividual60Hz ||
                            itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityIndividualAll)
                        {
                            // Individual values, phase, voltage, current, construction section and
                            // start method are editable only on circuit rows of distribution
                            // boards. New rows and switch boards are always cancelled.
                            if (!cell.OwningRow.IsNewRow && !boardItem.IsSwitchBoardType)
                            {
                                uint unused296 = 0;
                                // On a distribution board, rows without a circuit ID are
                                // cancelled, and so is every row of a board that is neither type.
                                if (boardItem.IsDistributionBoardType && boardManagementTable.Rows[e.RowIndex].TryGetCircuitID(ref unused296))
                                {
                                    // 回路行の場合
                                    // 個別負荷容量を取得する
                                    IList<double> loadCapacities = GetLoadCapacityIndividualsByItem(itemInfo, e.RowIndex, out bool _);

                                    // Only the plain and 60Hz individual items are formatted as
                                    // kW. The 50Hz and All items use the other unit.
                                    bool isKW = itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityIndividual || itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityIndividual60Hz;
                                    string txt = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(loadCapacities, isKW);
                                    // An empty list leaves the cell value untouched instead of
                                    // writing an empty string.
                                    if (!string.IsNullOrEmpty(txt))
                                    {
                                        cell.Value = txt;
                                    }
                                }
                                else
                                {
                                    // セルを編集不可にする
                                    e.Cancel = true;
                                    return;
                                }
                            }
                            else
                            {
                                // セルを編集不可にする
                                e.Cancel = true;
                                return;
                            }
                        }

                        // 相の場合
                        if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.Phase)
                        {
                            // Same row rule as the individual load capacities: only circuit rows
                            // of distribution boards can be edited.
                            if (!cell.OwningRow.IsNewRow && !boardItem.IsSwitchBoardType)
                            {
                                uint unused333 = 0;
                                if (boardItem.IsDistributionBoardType && boardManagementTable.Rows[e.RowIndex].TryGetCircuitID(ref unused333))
                                {
                                    // When the text is empty the value is left as it was. A null
                                    // value then reaches the null check, and a table cell reaches
                                    // the table cell branch below.
                                    string txt = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(GetPhasesByItem(itemInfo, e.RowIndex, out bool _));
                                    if (!string.IsNullOrEmpty(txt))
                                    {
                                        cell.Value = txt;
                                    }
                                }
                                else
                                {
                                    // セルを編集不可にする
                                    e.Cancel = true;
                                    return;
                                }
                            }
                            else
                            {
                                // セルを編集不可にする
                                e.Cancel = true;
                                return;
                            }
                        }

                        // 電圧の場合
                        if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.Voltage)
                        {
                            if (!cell.OwningRow.IsNewRow && !boardItem.IsSwitchBoardType)
                            {
                                uint unused361 = 0;
                                if (boardItem.IsDistributionBoardType && boardManagementTable.Rows[e.RowIndex].TryGetCircuitID(ref unused361))
                                {
                                    bool unused363 = false;
                                    // Voltages and maximum currents go through the double
                                    // formatter with the kW flag false.
                                    string txt = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(GetVoltagesByItem(itemInfo, e.RowIndex, ref unused363), false);
                                    if (!string.IsNullOrEmpty(txt))
                                    {
                                        cell.Value = txt;
                                    }
                                }
                                else
                                {
                                    // セルを編集不可にする
                                    e.Cancel = true;
                                    return;
                                }
                            }
                            else
                            {
                                // セルを編集不可にする
                                e.Cancel = true;
                                return;
                            }
                        }

                        // 動作最大電流の場合
                        if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.OpeMaxCurrent)
                        {
                            if (!cell.OwningRow.IsNewRow && !boardItem.IsSwitchBoardType)
                            {
                                uint unused389 = 0;
                                if (boardItem.IsDistributionBoardType && boardManagementTable.Rows[e.RowIndex].TryGetCircuitID(ref unused389))
                                {
                                    bool unused391 = false;
                                    string txt = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(GetOpeMaxCurrentsByItem(itemInfo, e.RowIndex, ref unused391), false);
                                    if (!string.IsNullOrEmpty(txt))
                                    {
                                        cell.Value = txt;
                                    }
                                }
                                else
                                {
                                    // セルを編集不可にする
                                    e.Cancel = true;
                                    return;
                                }
                            }
                            else
                            {
                                // セルを編集不可にする
                                e.Cancel = true;
                                return;
                            }
                        }

                        // 施工区間の場合
                        if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ConstructionSection)
                        {
                            if (!cell.OwningRow.IsNewRow && !boardItem.IsSwitchBoardType)
                            {
                                uint unused417 = 0;
                                if (boardItem.IsDistributionBoardType && boardManagementTable.Rows[e.RowIndex].TryGetCircuitID(ref unused417))
                                {
                                    bool unused419 = false;
                                    // Construction sections and start methods are text lists, so
                                    // they use the plain formatter.
                                    string txt = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(GetConstructionSectionsByItem(itemInfo, e.RowIndex, ref unused419));
                                    if (!string.IsNullOrEmpty(txt))
                                    {
                                        cell.Value = txt;
                                    }
                                }
                                else
                                {
                                    // セルを編集不可にする
                                    e.Cancel = true;
                                    return;
                                }
                            }
                            else
                            {
                                // セルを編集不可にする
                                e.Cancel = true;
                                return;
                            }
                        }

                        // 起動方式の場合
                        if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.StartMethod)
                        {
                            if (!cell.OwningRow.IsNewRow && !boardItem.IsSwitchBoardType)
                            {
                                uint unused445 = 0;
                                if (boardItem.IsDistributionBoardType && boardManagementTable.Rows[e.RowIndex].TryGetCircuitID(ref unused445))
                                {
                                    bool unused447 = false;
                                    string txt = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(GetStartMethodsByItem(itemInfo, e.RowIndex, ref unused447));
                                    if (!string.IsNullOrEmpty(txt))
                                    {
                                        cell.Value = txt;
                                    }
                                }
                                else
                                {
                                    // セルを編集不可にする
                                    e.Cancel = true;
                                    return;
                                }
                            }
                            else
                            {
                                // セルを編集不可にする
                                e.Cancel = true;
                                return;
                            }
                        }

                        // セルの値が未設定の場合
                        if (cell.Value == null)
                        {
                            // 負荷名称の場合
                            if (boardItem.IsDistributionBoardType && itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.LoadName)
                            {
                                // The new row has no row data for auto-generation, so editing
                                // starts blank.
                                if (cell.OwningRow.IsNewRow)
                                {
                                    return;
                                }
                                // Distribution board rows start editing from an automatically
                                // built load name rather than an empty box; the parts code and
                                // parts item name below work the same way.
                                string loadName = this.GetAutoLoadNameByDistributionBoard(cell.RowIndex);
                                cell.Value = loadName;
                                return;
                            }

                            // 部品図面番号の場合
                            if (boardItem.IsDistributionBoardType && itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.PartsCode)
                            {
                                if (cell.OwningRow.IsNewRow)
                                {
                                    return;
                                }
                                string txt = this.GetAutoPartsCodeByDistributionBoard(cell.RowIndex);
                                cell.Value = txt;
                                return;
                            }

                            // 部品図面品名の場合
                            if (boardItem.IsDistributionBoardType && itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.PartsItemName)
                            {
                                if (cell.OwningRow.IsNewRow)
                                {
                                    return;
                                }
                                string txt = this.GetAutoPartsItemNameByDistributionBoard(cell.RowIndex);
                                cell.Value = txt;
                                return;
                            }

                            // Any other empty cell starts editing blank. Switch boards never get
                            // the automatic texts.
                            return;
                        }

                        // テーブルセルの場合
                        if (typeof(ElectricBoardManagementTableCell).IsInstanceOfType(cell.Value))
                        {
                            // The table cell is saved before its text replaces the cell value.
                            // CellEndEdit relies on editingTableCell to know which main-line,
                            // board or circuit the typed text belongs to.
                            ElectricBoardManagementTableCell tableCell = (ElectricBoardManagementTableCell)cell.Value;

                            // 現在編集中のセルを退避する
                            this.editingTableCell = tableCell;

                            // セルのテキストを設定する
                            cell.Value = tableCell.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CellEndEdit イベント ハンドラ
        /// </summary>
        private void DataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Receives the circuit name kept from the last write, when there is one.
            string result = null;
            // Same guards as CellBeginEdit. If any of them fails, editingTableCell stays as it was
            // and no history entry is taken.
            if (e.ColumnIndex >= 0 && e.ColumnIndex < this.dataGridView.ColumnCount &&
                e.RowIndex >= 0 && e.RowIndex < this.dataGridView.RowCount)
            {
                // 配電盤情報を取得する
                ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(this.selectedBoardID);
                if (boardItem != null)
                {
                    // 配電盤管理テーブルを取得する
                    ElectricBoardManagementTable boardManagementTable = this.BoardManagementTable;
                    if (boardManagementTable != null)
                    {
                        // セルを取得する
                        DataGridViewCell cell = this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                        // The item info comes from the Tag of the edited cell's column, the same
                        // Tag that CellBeginEdit read.
                        ElectricBoardTypeSettingItemInfo itemInfo = (ElectricBoardTypeSettingItemInfo)this.dataGridView.Columns[cell.ColumnIndex].Tag;

                        // 干線名テーブルセルの場合
                        if (typeof(ElectricBoardManagementTableMainLineItemCell).IsInstanceOfType(this.editingTableCell))
                        {
                            // The main line is found by the ID the saved cell carries, not by the
                            // grid row.
                            ElectricBoardManagementInfoMainLineItem mainLineItem = boardManagementInfo.get_MainLineItem(((ElectricBoardManagementTableMainLineItemCell)this.editingTableCell).MainLineID);
                            if (mainLineItem != null)
                            {
                                // 同じ干線名かどうかを判定する為に文字列を取得しておく
                                string oldName = mainLineItem.Name;
                                // as string gives null for a value that is not a string, and null
                                // counts as empty below.
                                string newName = cell.Value as string;
                                // A duplicate name is rejected only when it differs from the
                                // current name, so confirming an unchanged name raises no error.
                                // An empty or null new name passes this check but is never applied
                                // below.
                                if (!oldName.Equals(newName) && boardManagementInfo.ContainsMainLineItem(newName))
                                {
                                    // On a clash the name is left unchanged, yet the saved table
                                    // cell is still put back below, so the old name shows again.
                                    ValleLia.Application.MessageBox.ShowError("存在相同名称的干线。", "配电盘管理");
                                }
                                else
                                {
                                    // 干線名を更新する
                                    if (!string.IsNullOrEmpty(newName))
                                    {
                                        mainLineItem.Name = cell.Value.ToString();
                                    }

                                    // ツリーノードを更新する
                                    this.boardManagementPanel.TreeViewPanel.UpdateMainLineNode(mainLineItem.ID);
                                }
                            }
                            // 干線名テーブルセルを設定し直す
                            cell.Value = this.editingTableCell;
                        }
                        // 配電盤テーブルセルの場合
                        else if (typeof(ElectricBoardManagementTableBoardItemCell).IsInstanceOfType(this.editingTableCell))
                        {
                            ElectricBoardManagementInfoBoardItem boardItem2 = boardManagementInfo.get_BoardItem(((ElectricBoardManagementTableBoardItemCell)this.editingTableCell).BoardID);
                            if (boardItem2 != null)
                            {
                                // Empty text leaves the board name alone. The node refresh and the
                                // restore of the table cell still happen.
                                if (!string.IsNullOrEmpty(cell.Value as string))
                                {
                                    string cacheBoardName = boardItem2.Name;
                                    // The old name is kept first, because after this line it can
                                    // no longer be read from the board.
                                    boardItem2.Name = cell.Value.ToString();
                                    // Only the child circuits of distribution boards are marked;
                                    // the children of a switch board are left untouched.
                                    if (boardItem2.IsDistributionBoardType)
                                    {
                                        foreach (uint circuitID in boardItem2.GetChildCircuitIDs())
                                        {
                                            ElectricBoardManagementInfoCircuitItem circuitItem = boardManagementInfo.get_CircuitItem(circuitID);
                                            // Before the board is renamed, each child circuit
                                            // records the old board name. This happens only when
                                            // the new name is not empty, and only for distribution
                                            // boards.
                                            circuitItem.BackupParentBoardName = cacheBoardName;
                                        }
                                    }
                                }
                                // ツリーのノードを更新する
                                this.boardManagementPanel.TreeViewPanel.UpdateBoardNode(boardItem2.ID);
                            }
                            // 配電盤テーブルセルを設定し直す
                            cell.Value = this.editingTableCell;
                        }
                        // 回路テーブルセルの場合
                        else if (typeof(ElectricBoardManagementTableCircuitItemCell).IsInstanceOfType(this.editingTableCell))
                        {
                            // The circuit is found by the ID carried in the saved cell. If it is
                            // not found, nothing in this branch changes the cell.
                            ElectricBoardManagementInfoCircuitItem circuitItem = boardManagementInfo.get_CircuitItem(((ElectricBoardManagementTableCircuitItemCell)this.editingTableCell).CircuitID);
                            if (circuitItem != null)
                            {
                                if (!string.IsNullOrEmpty(cell.Value as string))
                                {
                                    // 回路の名前が変更された場合
                                    if (this.boardManagementPanel.TryGetDefaultCircuitName(circuitItem.ID, out result))
                                    {
                                        // 回路に属するオブジェクトが１つ以上ある場合
                                        if (circuitItem.MachineEntityList.Count >= 1)
                                        {
                                            // 回路の名前が異なる場合かチェックする
                                            if (!StringConvert.IsEqualString(result, cell.Value.ToString()))
                                            {
                                                // ダイアログを表示してユーザーに図面上の回路の名前を更新するか聞く。
                                                if (ValleLia.Application.MessageBox.ShowInformationYesNo("是否修改图纸中布置的对象的回路编号？", "配电盘管理") == DialogResult.Yes)
                                                {
                                                    circuitItem.BackupName = result;
                                                }
                                                else
                                                {
                                                    circuitItem.BackupName = "";
                                                }
                                            }
                                            else
                                            {
                                                // 同じ場合は空にする
                                                circuitItem.BackupName = "";
                                            }
                                        }
                                    }

                                    // 回路の名前を更新する
                                    circuitItem.Name = cell.Value.ToString();
                                    // Restore the table cell only after the name has been applied.
                                    // When the text is empty, the cell is cleared instead and the
                                    // circuit name stays as it was.
                                    cell.Value = this.editingTableCell;
                                    this.boardManagementPanel.TreeViewPanel.UpdateCircuitNode(circuitItem.ID);
                                }
                                else
                                {
                                    this.ClearCell(cell.ColumnIndex, cell.RowIndex);
                                }

                                // 負荷容量合計欄を更新する
                                this.UpdateLoadCapacityAllSumLabel();
                            }
                        }
                        else
                        {
                            // 回路種別、または入力された回路番号サブスクリプトの場合
                            if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.CircuitType ||
                                (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumberSubScript && !string.IsNullOrEmpty(cell.Value as string)))
                            {
                                this.OnChangedCell(cell.Value, cell, itemInfo);
                            }

                            // セルのテキストを設定する
                            if (!string.IsNullOrEmpty(cell.Value as string))
                            {
                                // 汎用の対応
                                DataGridView_CellEndEdit_AddData(cell, boardManagementTable, itemInfo, boardItem, e.RowIndex, e.ColumnIndex);
                            }
                            else
                            {
                                this.ClearCell(e.ColumnIndex, e.RowIndex);
                            }
                        }

                        // 分類とテーブルとツリーを選択し直す
                        this.boardManagementPanel.ClassificationPanel.SetSelectedBoardClassificationID(boardClassificationID);
                        this.boardManagementPanel.ClassificationPanel.SetSelectedBoardID(selectedBoardID, false);

                        // 編集中のテーブルセル情報をクリアする
                        this.editingTableCell = null;

                        // 配電盤管理情報をバックアップする
                        this.boardManagementPanel.BackupBoardManagementInfo();
                    }
                }
            }
        }
    }
}
