/*
 * Builds and fills the board management grid and writes cell edits back to the board data.
 * SetTableDataGridView clears the grid and then adds a leading "No." column and one column per
 * board type item, reading each width from saved settings or from GetDefaultColumnWidthLogical. It
 * then fills rows from the board's table and restores a selection.
 * SetTableDataGridViewFromBoardClassification builds the same columns with no rows and shows a
 * zero total. The SetSelected* methods move the selection to the cell whose stored object carries
 * an ID. The Set* writers either change board or circuit objects directly or stage per-circuit
 * values in boardManagementPanel dictionaries keyed by circuit ID, where a negative or null value
 * removes the staged entry.
 */
namespace ValleLia.Commands.Electric
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;

    /// <summary>配電盤管理表作成をテーブルタブパネルクラス</summary>
    public partial class BoardManagementTablePanel : UserControl
    {
        /// <summary>列幅のデフォルトを取得</summary>
        /// <param name="itemType">項目種別</param>
        /// <param name="columnTitle">列のタイトル</param>
        /// <returns>列幅</returns>
        public int GetDefaultColumnWidthLogical(ElectricBoardTypeSettingItemInfo.SystemItem itemType, string columnTitle)
        {
            // Sets a minimum width per item type, then widens it if the header text needs more.
            // Name-like items get 100, circuit type gets 120, the six listed items get 80 and all
            // other types get 50.
            double minimumWidth;
            switch (itemType)
            {
                case ElectricBoardTypeSettingItemInfo.SystemItem.Name:
                case ElectricBoardTypeSettingItemInfo.SystemItem.ClassificationName:
                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadName:
                case ElectricBoardTypeSettingItemInfo.SystemItem.PartsItemNameAuto:
                    minimumWidth = 100;
                    break;
                case ElectricBoardTypeSettingItemInfo.SystemItem.CircuitType:
                    minimumWidth = 120;
                    break;
                case ElectricBoardTypeSettingItemInfo.SystemItem.Place:
                case ElectricBoardTypeSettingItemInfo.SystemItem.VoltageAuto:
                case ElectricBoardTypeSettingItemInfo.SystemItem.PhaseAuto:
                case ElectricBoardTypeSettingItemInfo.SystemItem.OpeMaxCurrentsAuto:
                case ElectricBoardTypeSettingItemInfo.SystemItem.ConstructionSection:
                case ElectricBoardTypeSettingItemInfo.SystemItem.StartMethodAuto:
                    minimumWidth = 80;
                    break;
                default:
                    minimumWidth = 50;
                    break;
            }

            // Measures the title in the grid's own font, so a larger font gives wider defaults.
            Size minimumItemSize = ValleLia.Forms.ControlPaint.MeasureTextItem(columnTitle, dataGridView.Font);
            // Converts the measured width to logical units and adds 10 of padding, then keeps the
            // larger of the two widths. Example: for CircuitType with a title measuring 130
            // logical, max(120, 140) gives 140; for a default item whose title measures 20,
            // max(50, 30) gives 50.
            minimumWidth = Math.Max(minimumWidth, DpiHelper.ToLogical(minimumItemSize.Width) + 10);
            return (int)minimumWidth;
        }

        /// <summary>テーブルのDataGridView用の列を作成</summary>
        /// <param name="boardTypeInfo">盤種別情報</param>
        /// <returns>項目ID、列</returns>
        private Dictionary<uint, int> SetTableDataGridView_CreateColumns(ElectricBoardTypeSettingTypeInfo boardTypeInfo)
        {
            // The settings key is scoped by board type and then by item, so widths saved for one
            // board type never apply to another. Example: TypeId 5 gives
            // "Cmd.BoardManagementTablePanel.ColumnWidth.5." with "0" appended for the No. column
            // and the item ID (such as "12") for each item column.
            string loadKey = "Cmd.BoardManagementTablePanel.ColumnWidth." + boardTypeInfo.TypeId + ".";

            // 先頭に"No."列を追加
            {
                // The row-number column is read-only, cannot be sorted and is excluded from drag
                // auto-fill. The callers clear the grid first, so this column always lands at
                // index 0, and the Width assignment below relies on that.
                DataGridViewCustomTextColumn column = new DataGridViewCustomTextColumn();
                column.Name = "dataGridViewColumn.0";
                column.HeaderText = "No.";
                column.ReadOnly = true;
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridView.Columns.Add(column);
                dataGridView.DragAutoFillDisableColumns.Add(column);
                // Uses the saved width for key "...0" and falls back to 32 when none is stored.
                dataGridView.Columns[0].Width = boardManagementPanel.Command.Settings.GetDots(loadKey + "0", 32, true);
            }

            // Maps each item ID to the grid column index returned by AddColumn. The row filler
            // uses this map to route each model cell to its column. If two items share an ID, the
            // later column wins.
            Dictionary<uint, int> resultDictionary = new Dictionary<uint, int>();
            foreach (ElectricBoardTypeSettingItemInfo itemInfo in boardTypeInfo.ItemList)
            {
                int columnIndex = AddColumn(itemInfo);
                // The fallback width is computed from the header text that AddColumn set, so the
                // column must be added before its width is looked up.
                dataGridView.Columns[columnIndex].Width = boardManagementPanel.Command.Settings.GetDots(
                    loadKey + itemInfo.ItemId, GetDefaultColumnWidthLogical(itemInfo.ItemType, dataGridView.Columns[columnIndex].HeaderText), true);
                resultDictionary[itemInfo.ItemId] = columnIndex;
            }

            return resultDictionary;
        }

        /// <summary>テーブルのDataGridViewを作成</summary>
        /// <param name="boardID">配電盤ID</param>
        /// <param name="mainLineOrCircuitID">母線、回路ID</param>
        public void SetTableDataGridView(uint boardID, uint mainLineOrCircuitID)
        {
            // Selected cells are saved as (column, row) index pairs before the grid is cleared,
            // because clearing columns and rows drops the selection. Indices are kept instead of
            // cell objects, since the old cells no longer exist after the rebuild.
            List<Tuple<int, int>> selectedCellQuery = new List<Tuple<int, int>>();
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                selectedCellQuery.Add(new Tuple<int, int>(cell.ColumnIndex, cell.RowIndex));
            }

            // The grid is emptied before the board lookup, so an unknown board ID leaves an empty
            // grid rather than stale rows. User row adding is turned off in viewer mode.
            dataGridView.DragAutoFillDisableColumns.Clear();
            dataGridView.Columns.Clear();
            dataGridView.Rows.Clear();
            dataGridView.AllowUserToAddRows = !viewerMode;
            ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(boardID);
            if (boardItem == null)
            {
                // Exits early, leaving selectedBoardID, the buttons and the total label unchanged.
                return;
            }

            // selectedBoardID and boardClassificationID must be set before GetBoardTypeInfo and
            // before the Set* writers run, because those read the fields instead of taking
            // parameters.
            selectedBoardID = boardID;
            boardClassificationID = boardItem.BoardClassificationID;
            ElectricBoardTypeSettingTypeInfo typeInfo = GetBoardTypeInfo();
            if (typeInfo == null)
            {
                return;
            }

            // スキップ開始
            skipEvent = true;

            // skipEvent is raised only after both lookups succeed, so the early returns never
            // leave it set.
            Dictionary<uint, int> itemIdDictionary = SetTableDataGridView_CreateColumns(typeInfo);

            // Adds one grid row per model row in table order. Model cells whose item has no column
            // in the current board type are silently skipped.
            foreach (ElectricBoardManagementTableRow tableRow in boardItem.BoardManagementTable.Rows)
            {
                int rowIndex = AddRow();

                foreach (var cell in tableRow.Cells.Values)
                {
                    if (itemIdDictionary.TryGetValue(cell.BoardTypeItemID, out int columnIndex))
                    {
                        // Text cells display their string and circuit-type cells display their
                        // CircuitType value. Every other cell type is stored as the model object
                        // itself, which is what the ID searches below and the SetSelected* methods
                        // rely on.
                        if (cell is ElectricBoardManagementTableTextCell)
                        {
                            dataGridView.Rows[rowIndex].Cells[columnIndex].Value = ((ElectricBoardManagementTableTextCell)((object)cell)).Text;
                        }
                        else if (cell is ElectricBoardManagementTableCircuitTypeCell)
                        {
                            dataGridView.Rows[rowIndex].Cells[columnIndex].Value = ((ElectricBoardManagementTableCircuitTypeCell)((object)cell)).CircuitType;
                        }
                        else
                        {
                            dataGridView.Rows[rowIndex].Cells[columnIndex].Value = cell;
                        }
                    }
                }
            }

            // A non-zero ID means jump to a specific main line or circuit. The same ID is compared
            // against both main-line cells and circuit cells, and the first match in row-major
            // order is selected. The previously saved selection is discarded on this path. If
            // nothing matches, the selection stays empty.
            if (mainLineOrCircuitID != 0)
            {
                dataGridView.ClearSelection();
                bool isFound = false;
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    foreach (DataGridViewCell cell in row.Cells)
                    {
                        if (cell.Value is ElectricBoardManagementTableMainLineItemCell)
                        {
                            ElectricBoardManagementTableMainLineItemCell itemCell = (ElectricBoardManagementTableMainLineItemCell)cell.Value;
                            if (itemCell.MainLineID == mainLineOrCircuitID)
                            {
                                cell.Selected = true;
                                dataGridView.CurrentCell = cell;
                                isFound = true;
                            }
                        }
                        else if (cell.Value is ElectricBoardManagementTableCircuitItemCell)
                        {
                            ElectricBoardManagementTableCircuitItemCell itemCell = (ElectricBoardManagementTableCircuitItemCell)cell.Value;
                            if (itemCell.CircuitID == mainLineOrCircuitID)
                            {
                                cell.Selected = true;
                                dataGridView.CurrentCell = cell;
                                isFound = true;
                            }
                        }

                        // Leaves the cell loop on the first match. The row loop repeats this
                        // check, so at most one cell is ever selected.
                        if (isFound)
                        {
                            break;
                        }
                    }

                    if (isFound)
                    {
                        break;
                    }
                }
            }
            else
            {
                // An ID of zero means restore the selection saved before the rebuild. Pairs that
                // fall outside the new grid are skipped, for example a row index of 7 when only 5
                // rows remain. The first valid pair becomes the current cell. Indices are reused
                // as they are, so after switching to another board they may select different
                // content.
                dataGridView.ClearSelection();
                bool isFound = false;
                if (selectedCellQuery.Count > 0)
                {
                    foreach (Tuple<int, int> selectedCellIndex in selectedCellQuery)
                    {
                        if (selectedCellIndex.Item1 >= 0 && selectedCellIndex.Item1 < dataGridView.ColumnCount &&
                            selectedCellIndex.Item2 >= 0 && selectedCellIndex.Item2 < dataGridView.RowCount)
                        {
                            DataGridViewCell cell = dataGridView.Rows[selectedCellIndex.Item2].Cells[selectedCellIndex.Item1];
                            cell.Selected = true;
                            if (!isFound)
                            {
                                dataGridView.CurrentCell = cell;
                                isFound = true;
                            }
                        }
                    }
                }

                // Fallback when nothing could be restored: selects column 1 (the first item column
                // after "No.") of the first row that has at least two cells. When user row adding
                // is on, the new-row placeholder also counts as a row here.
                if (!isFound)
                {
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
            }

            // スキップ終了
            skipEvent = false;

            // skipEvent is cleared before the selection handler is called directly, so that call
            // behaves like a real user selection change and refreshes whatever depends on the
            // current cell.
            rowInsertButton.Enabled = true;

            DataGridView_SelectionChanged(this, null);

            UpdateLoadCapacityAllSumLabel();
        }

        /// <summary>テーブルのDataGridViewを作成</summary>
        /// <param name="boardID">配電盤ID</param>
        public void SetTableDataGridView(uint boardID)
        {
            // Equivalent to passing ID 0, which restores the previous selection by index instead
            // of jumping to a main line or circuit.
            SetTableDataGridView(boardID, 0);
        }

        /// <summary>盤分類のIDからテーブルのDataGridViewを作成</summary>
        /// <param name="boardClassificationID">盤分類のID</param>
        public void SetTableDataGridViewFromBoardClassification(uint boardClassificationID)
        {
            // Builds a header-only grid for a board classification without a concrete board. No
            // rows are added and user row adding is disabled whatever the viewer mode.
            // selectedBoardID is not changed here.
            dataGridView.DragAutoFillDisableColumns.Clear();
            dataGridView.Columns.Clear();
            dataGridView.Rows.Clear();
            dataGridView.AllowUserToAddRows = false;
            this.boardClassificationID = boardClassificationID;
            ElectricBoardTypeSettingTypeInfo typeInfo = GetBoardTypeInfo();
            if (typeInfo == null)
            {
                return;
            }

            // スキップ開始
            skipEvent = true;

            // The returned item-to-column map is not needed because no rows are filled.
            SetTableDataGridView_CreateColumns(typeInfo);

            // スキップ終了
            skipEvent = false;

            // Delete, insert and sort stay disabled because there is no board whose table could be
            // edited.
            deleteButton.Enabled = false;
            rowInsertButton.Enabled = false;
            sortButton.Enabled = false;
            ElectricBoardTypeSettingItemInfo itemInfo = null;
            // A kVA total is shown if the type has either the manual or the automatic VA item; the
            // manual item is checked first and the automatic item is the fallback.
            bool haveCapacityVA = typeInfo.TryGetItemInfo(
                ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityVA,
                ref itemInfo);

            if (haveCapacityVA == false)
            {
                haveCapacityVA = typeInfo.TryGetItemInfo(
                    ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityVAAuto,
                    ref itemInfo);
            }

            // The W side is checked the same way: LoadCapacityW first, then LoadCapacityWAuto.
            bool haveCapacityW = typeInfo.TryGetItemInfo(
                ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityW,
                ref itemInfo);

            if (haveCapacityW == false)
            {
                haveCapacityW = typeInfo.TryGetItemInfo(
                    ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityWAuto,
                    ref itemInfo);
            }

            // With neither capacity item, the label is blanked and the help icon hidden. Otherwise
            // the label shows zero totals, since there are no rows: "合计 0 kVA" for VA only, "合计 0
            // kW" for W only, or "合计 0 kVA、0 kW" for both.
            if (haveCapacityVA == false && haveCapacityW == false)
            {
                totalCapacityLabel.Text = "";
                totalHelpIcon.Visible = false;
            }
            else
            {
                totalCapacityLabel.Text = "合计 ";
                if (haveCapacityVA)
                {
                    totalCapacityLabel.Text += "0 kVA";
                }

                if (haveCapacityW)
                {
                    if (haveCapacityVA)
                    {
                        totalCapacityLabel.Text += "、";
                    }

                    totalCapacityLabel.Text += "0 kW";
                }

                totalHelpIcon.Visible = true;
            }
        }

        /// <summary>編集時をコミットへ変更</summary>
        public void EndEditByCommit()
        {
            // Commits a pending cell edit, so callers can be sure the value the user typed has
            // reached the grid before they read or save it.
            dataGridView.EndEdit(DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>選択された配電盤IDの設定</summary>
        /// <param name="boardID">配電盤ID</param>
        public void SetSelectedBoardID(uint boardID)
        {
            // The selection is cleared before searching, so if no cell holds a board item with
            // this ID the grid ends with nothing selected and the previous current cell kept.
            dataGridView.ClearSelection();

            bool isFound = false;
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    // Only cells whose value is the stored board item object can match; text and
                    // circuit-type cells hold plain values and never match. The first match in
                    // row-major order is selected and made current.
                    if (cell.Value is ElectricBoardManagementTableBoardItemCell)
                    {
                        ElectricBoardManagementTableBoardItemCell itemCell = (ElectricBoardManagementTableBoardItemCell)cell.Value;
                        if (itemCell.BoardID == boardID)
                        {
                            cell.Selected = true;
                            dataGridView.CurrentCell = cell;
                            isFound = true;
                            break;
                        }
                    }
                }

                if (isFound)
                {
                    break;
                }
            }
        }

        /// <summary>選択された母線IDの設定</summary>
        /// <param name="mainLineID">母線ID</param>
        public void SetSelectedMainLineID(uint mainLineID)
        {
            // Same search as SetSelectedBoardID, but it matches main-line item cells on
            // MainLineID.
            dataGridView.ClearSelection();

            bool isFound = false;
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    if (cell.Value is ElectricBoardManagementTableMainLineItemCell)
                    {
                        ElectricBoardManagementTableMainLineItemCell itemCell = (ElectricBoardManagementTableMainLineItemCell)cell.Value;
                        if (itemCell.MainLineID == mainLineID)
                        {
                            cell.Selected = true;
                            dataGridView.CurrentCell = cell;
                            isFound = true;
                            break;
                        }
                    }
                }

                if (isFound)
                {
                    break;
                }
            }
        }

        /// <summary>選択された回路IDの設定</summary>
        /// <param name="circuitID">回路ID</param>
        public void SetSelectedCircuitID(uint circuitID)
        {
            // Same search as SetSelectedBoardID, but it matches circuit item cells on CircuitID.
            dataGridView.ClearSelection();

            bool isFound = false;
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    if (cell.Value is ElectricBoardManagementTableCircuitItemCell)
                    {
                        ElectricBoardManagementTableCircuitItemCell itemCell = (ElectricBoardManagementTableCircuitItemCell)cell.Value;
                        if (itemCell.CircuitID == circuitID)
                        {
                            cell.Selected = true;
                            dataGridView.CurrentCell = cell;
                            isFound = true;
                            break;
                        }
                    }
                }

                if (isFound)
                {
                    break;
                }
            }
        }

        /// <summary>負荷容量値の設定</summary>
        /// <param name="tableRow">テーブル行</param>
        /// <param name="itemInfo">項目情報</param>
        /// <param name="valueDouble">負荷容量</param>
        private void SetLoadCapacity(ElectricBoardManagementTableRow tableRow, ElectricBoardTypeSettingItemInfo itemInfo, double valueDouble)
        {
            // Writes a load capacity directly onto a model object rather than staging it. Which
            // object is chosen depends on the selected board. On a switchboard a row stands for a
            // child board, found by its board ID. On a distribution board a row stands for a
            // circuit, found by its circuit ID. Rows without the matching ID, unknown targets,
            // boards of neither kind and item types other than the four capacity items leave
            // everything unchanged.
            ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            uint tableRowId = 0;
            uint circuitId = 0;

            if (boardItem != null && BoardManagementTable != null)
            {
                if (boardItem.IsSwitchBoardType)
                {
                    if (tableRow.TryGetBoardID(ref tableRowId))
                    {
                        ElectricBoardManagementInfoBoardItem targetBoard = boardManagementInfo.get_BoardItem(tableRowId);
                        if (targetBoard != null)
                        {
                            switch (itemInfo.ItemType)
                            {
                                // Automatic items arrive in kilo units and are stored in base
                                // units. Example: 2.5 is stored as 2500 VA. Negative values are
                                // stored unchanged, so the sign survives the conversion.
                                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityVAAuto:
                                    if (valueDouble >= 0)
                                    {
                                        targetBoard.LoadCapacityVA = valueDouble * 1000; // kVA to VA
                                    }
                                    else
                                    {
                                        targetBoard.LoadCapacityVA = valueDouble;
                                    }

                                    break;
                                // The manual VA item is stored exactly as given, with no scaling
                                // and no sign check.
                                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityVA:
                                    targetBoard.LoadCapacityVA = valueDouble;
                                    break;
                                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityWAuto:
                                    if (valueDouble >= 0)
                                    {
                                        targetBoard.LoadCapacityW = valueDouble * 1000; // kW to W
                                    }
                                    else
                                    {
                                        // "選択不要"か"未選択"のそれぞれの納める値
                                        targetBoard.LoadCapacityW = valueDouble;
                                    }

                                    break;
                                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityW:
                                    targetBoard.LoadCapacityW = valueDouble;
                                    break;
                            }
                        }
                    }
                }
                else if (boardItem.IsDistributionBoardType)
                {
                    if (tableRow.TryGetCircuitID(ref circuitId))
                    {
                        ElectricBoardManagementInfoCircuitItem targetCircuit = boardManagementInfo.get_CircuitItem(circuitId);
                        if (targetCircuit != null)
                        {
                            switch (itemInfo.ItemType)
                            {
                                // Same conversions as the switchboard branch, but they are applied
                                // to the circuit found from the row's circuit ID.
                                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityVAAuto:
                                    if (valueDouble >= 0)
                                    {
                                        targetCircuit.LoadCapacityVA = valueDouble * 1000; // kVA to VA
                                    }
                                    else
                                    {
                                        targetCircuit.LoadCapacityVA = valueDouble;
                                    }

                                    break;
                                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityVA:
                                    targetCircuit.LoadCapacityVA = valueDouble;
                                    break;
                                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityWAuto:
                                    if (valueDouble >= 0)
                                    {
                                        targetCircuit.LoadCapacityW = valueDouble * 1000; // kW to W
                                    }
                                    else
                                    {
                                        // "選択不要"か"未選択"のそれぞれの納める値
                                        targetCircuit.LoadCapacityW = valueDouble;
                                    }

                                    break;
                                case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityW:
                                    targetCircuit.LoadCapacityW = valueDouble;
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>負荷容量個別値の設定</summary>
        /// <param name="tableRow">テーブル行</param>
        /// <param name="itemInfo">項目情報</param>
        /// <param name="valueDouble">負荷容量個別値</param>
        private void SetLoadCapacityIndividual(ElectricBoardManagementTableRow tableRow, ElectricBoardTypeSettingItemInfo itemInfo, double valueDouble)
        {
            // Stages an individual load capacity for the row's circuit in boardManagementPanel's
            // pending VA or W dictionaries, keyed by circuit ID, instead of writing to the
            // circuit. A non-negative value adds or replaces the entry. A negative value removes
            // it, so no update is pending for that circuit. The board type is not checked; only a
            // circuit ID on the row is required.
            ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            uint tableRowId = 0;

            if (boardItem != null && BoardManagementTable != null)
            {
                if (tableRow.TryGetCircuitID(ref tableRowId))
                {
                    switch (itemInfo.ItemType)
                    {
                        case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityVAIndividualAuto:
                            if (valueDouble >= 0)
                            {
                                // Automatic items are scaled from kilo units. Example: 1.2 kVA is
                                // staged as 1200 VA, while the manual variant below stages 1.2
                                // unchanged.
                                boardManagementPanel.LoadCapacitiesForUpdateVA[tableRowId] = valueDouble * 1000; // kVA to VA
                            }
                            else
                            {
                                boardManagementPanel.LoadCapacitiesForUpdateVA.Remove(tableRowId);
                            }

                            break;
                        case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityVAIndividual:
                            if (valueDouble >= 0)
                            {
                                boardManagementPanel.LoadCapacitiesForUpdateVA[tableRowId] = valueDouble;
                            }
                            else
                            {
                                boardManagementPanel.LoadCapacitiesForUpdateVA.Remove(tableRowId);
                            }

                            break;
                        case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityWIndividualAuto:
                            if (valueDouble >= 0)
                            {
                                boardManagementPanel.LoadCapacitiesForUpdateW[tableRowId] = valueDouble * 1000; // kW to W
                            }
                            else
                            {
                                boardManagementPanel.LoadCapacitiesForUpdateW.Remove(tableRowId);
                            }

                            break;
                        case ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacityWIndividual:
                            if (valueDouble >= 0)
                            {
                                boardManagementPanel.LoadCapacitiesForUpdateW[tableRowId] = valueDouble;
                            }
                            else
                            {
                                boardManagementPanel.LoadCapacitiesForUpdateW.Remove(tableRowId);
                            }

                            break;
                    }
                }
            }
        }

        /// <summary>配線方式の設定（相数）</summary>
        /// <param name="tableRow">テーブル行</param>
        /// <param name="itemInfo">項目情報</param>
        /// <param name="value">配線方式（相数）</param>
        private void SetPhase(ElectricBoardManagementTableRow tableRow, ElectricBoardTypeSettingItemInfo itemInfo, string value)
        {
            // Stages the phase text for the row's circuit in PhasesForUpdate. Only PhaseAuto items
            // take effect, and null removes any staged entry, unlike an empty string, which is
            // stored.
            ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            uint tableRowId = 0;

            if (boardItem != null && BoardManagementTable != null)
            {
                if (tableRow.TryGetCircuitID(ref tableRowId))
                {
                    if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.PhaseAuto)
                    {
                        if (value != null)
                        {
                            boardManagementPanel.PhasesForUpdate[tableRowId] = value;
                        }
                        else
                        {
                            boardManagementPanel.PhasesForUpdate.Remove(tableRowId);
                        }
                    }
                }
            }
        }

        /// <summary>配線方式の設定（電圧）</summary>
        /// <param name="tableRow">テーブル行</param>
        /// <param name="itemInfo">項目情報</param>
        /// <param name="valueDouble">電圧[V]</param>
        private void SetVoltage(ElectricBoardManagementTableRow tableRow, ElectricBoardTypeSettingItemInfo itemInfo, double valueDouble)
        {
            // Stages a voltage for the row's circuit in VoltagesForUpdate when the item is
            // VoltageAuto. Negative values remove the entry, and zero is stored. No unit scaling
            // is applied.
            ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            uint tableRowId = 0;

            if (boardItem != null && BoardManagementTable != null)
            {
                if (tableRow.TryGetCircuitID(ref tableRowId))
                {
                    if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.VoltageAuto)
                    {
                        if (valueDouble >= 0)
                        {
                            boardManagementPanel.VoltagesForUpdate[tableRowId] = valueDouble;
                        }
                        else
                        {
                            boardManagementPanel.VoltagesForUpdate.Remove(tableRowId);
                        }
                    }
                }
            }
        }

        /// <summary>動作最大電流の設定</summary>
        /// <param name="tableRow">テーブル行</param>
        /// <param name="itemInfo">項目情報</param>
        /// <param name="valueDouble">動作最大電流</param>
        private void SetOpeMaxCurrent(ElectricBoardManagementTableRow tableRow, ElectricBoardTypeSettingItemInfo itemInfo, double valueDouble)
        {
            // Stages the maximum operating current for the row's circuit in
            // OpeMaxCurrentsForUpdate when the item is OpeMaxCurrentsAuto. The sign rule is the
            // same as for voltage: a negative value removes the entry and zero or above is stored
            // unscaled.
            ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            uint tableRowId = 0;

            if (boardItem != null && BoardManagementTable != null)
            {
                if (tableRow.TryGetCircuitID(ref tableRowId))
                {
                    if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.OpeMaxCurrentsAuto)
                    {
                        if (valueDouble >= 0)
                        {
                            boardManagementPanel.OpeMaxCurrentsForUpdate[tableRowId] = valueDouble;
                        }
                        else
                        {
                            boardManagementPanel.OpeMaxCurrentsForUpdate.Remove(tableRowId);
                        }
                    }
                }
            }
        }

        /// <summary>工事区間の設定</summary>
        /// <param name="tableRow">テーブル行</param>
        /// <param name="itemInfo">項目情報</param>
        /// <param name="value">工事区間</param>
        private void SetConstructionSection(ElectricBoardManagementTableRow tableRow, ElectricBoardTypeSettingItemInfo itemInfo, string value)
        {
            // Stages the construction section text for the row's circuit in
            // ConstructionSectionsForUpdate when the item is ConstructionSection. Null removes the
            // entry.
            ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            uint tableRowId = 0;

            if (boardItem != null && BoardManagementTable != null)
            {
                if (tableRow.TryGetCircuitID(ref tableRowId))
                {
                    if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.ConstructionSection)
                    {
                        if (value != null)
                        {
                            boardManagementPanel.ConstructionSectionsForUpdate[tableRowId] = value;
                        }
                        else
                        {
                            boardManagementPanel.ConstructionSectionsForUpdate.Remove(tableRowId);
                        }
                    }
                }
            }
        }

        /// <summary>起動方法の設定</summary>
        /// <param name="tableRow">テーブル行</param>
        /// <param name="itemInfo">項目情報</param>
        /// <param name="value">起動方法</param>
        private void SetStartMethod(ElectricBoardManagementTableRow tableRow, ElectricBoardTypeSettingItemInfo itemInfo, string value)
        {
            // Stages the start method text for the row's circuit in StartMethodsForUpdate when the
            // item is StartMethodAuto. Null removes the entry.
            ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            uint tableRowId = 0;

            if (boardItem != null && BoardManagementTable != null)
            {
                if (tableRow.TryGetCircuitID(ref tableRowId))
                {
                    if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.StartMethodAuto)
                    {
                        if (value != null)
                        {
                            boardManagementPanel.StartMethodsForUpdate[tableRowId] = value;
                        }
                        else
                        {
                            boardManagementPanel.StartMethodsForUpdate.Remove(tableRowId);
                        }
                    }
                }
            }
        }

        /// <summary>自動負荷名称の設定（分電盤用）</summary>
        /// <param name="rowIndex">対象行のインデックス</param>
        /// <returns>自動負荷名称</returns>
        private string GetAutoLoadNameByDistributionBoard(int rowIndex)
        {
            // rowIndex indexes the model table's rows, not the grid's, and is range-checked
            // against them. A missing table, an out-of-range index, a row without a circuit ID or
            // an unknown circuit each yield "" rather than an exception.
            ElectricBoardManagementTable table = BoardManagementTable;
            if (table == null)
            {
                return "";
            }

            uint circuitID = 0;
            ElectricBoardManagementInfoCircuitItem circuitItem;
            if (rowIndex >= 0 && rowIndex < table.Rows.Count)
            {
                if (table.Rows[rowIndex].TryGetCircuitID(ref circuitID) == false)
                {
                    return "";
                }

                circuitItem = boardManagementInfo.get_CircuitItem(circuitID);
                if (circuitItem == null)
                {
                    return "";
                }

                // Joins the circuit's load names into one comma-separated display string.
                return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(circuitItem.LoadNames);
            }

            return "";
        }

        /// <summary>機材符号(部材符号)の取得</summary>
        /// <param name="rowIndex">対象行のインデックス</param>
        /// <returns>機材符号(部材符号)</returns>
        private string GetAutoPartsCodeByDistributionBoard(int rowIndex)
        {
            // Uses the same lookup and the same "" fallbacks as
            // GetAutoLoadNameByDistributionBoard, but joins the circuit's parts codes.
            ElectricBoardManagementTable table = BoardManagementTable;
            if (table == null)
            {
                return "";
            }

            uint circuitID = 0;
            ElectricBoardManagementInfoCircuitItem circuitItem;
            if (rowIndex >= 0 && rowIndex < table.Rows.Count)
            {
                if (table.Rows[rowIndex].TryGetCircuitID(ref circuitID) == false)
                {
                    return "";
                }

                circuitItem = boardManagementInfo.get_CircuitItem(circuitID);
                if (circuitItem == null)
                {
                    return "";
                }

                return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(circuitItem.PartsCodes);
            }

            return "";
        }

        /// <summary>機材名称(部材名称)の取得</summary>
        /// <param name="rowIndex">対象行のインデックス</param>
        /// <returns>機材名称(部材名称)</returns>
        private string GetAutoPartsItemNameByDistributionBoard(int rowIndex)
        {
            // Uses the same lookup and the same "" fallbacks again, but joins the circuit's parts
            // item names.
            ElectricBoardManagementTable table = BoardManagementTable;
            if (table == null)
            {
                return "";
            }

            uint circuitID = 0;
            ElectricBoardManagementInfoCircuitItem circuitItem;
            if (rowIndex >= 0 && rowIndex < table.Rows.Count)
            {
                if (table.Rows[rowIndex].TryGetCircuitID(ref circuitID) == false)
                {
                    return "";
                }

                circuitItem = boardManagementInfo.get_CircuitItem(circuitID);
                if (circuitItem == null)
                {
                    return "";
                }

                return ElectricBoardManagementInfo.CreateDisplayTextCommaSeparated(circuitItem.PartsItemNames);
            }

            return "";
        }

        /// <summary>盤に属する回路番号情報を取得</summary>
        /// <param name="boardItem">盤情報</param>
        /// <returns>回路番号情報のリスト</returns>
        private List<ElectricCircuitNumberInfo> GetCircuitNumberInfos(ElectricBoardManagementInfoBoardItem boardItem)
        {
            // Collects the circuit numbers in the auto-sum equipment map whose parent board name
            // equals this board's name. Matching is by name only, so boards that share a name
            // share entries. The result is a new list, which is empty when nothing matches.
            List<ElectricCircuitNumberInfo> circuitNumberInfos = new List<ElectricCircuitNumberInfo>();

            foreach (ElectricCircuitNumberInfo circuitNumberInfo in boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos.Keys)
            {
                if (circuitNumberInfo.ParentBoardName != boardItem.Name)
                {
                    continue;
                }

                circuitNumberInfos.Add(circuitNumberInfo);
            }

            // Sorts with CircuitNumberComparer, so callers get the numbers in that comparer's
            // order instead of the dictionary's key order.
            circuitNumberInfos.Sort(new CircuitNumberComparer());

            return circuitNumberInfos;
        }
    }
}
