/*
 * Supplies the display text, colours, drop-down lists and read-only rules for the load-capacity,
 * subscript-list, subscript-key, free-text and property columns of the secondary table grid, and
 * computes the current totals for the series current columns. Most lookups start from the selected
 * board in boardManagementInfo. A grid row is mapped to a circuit, main line or board ID through
 * the BoardManagementSecondaryTable rows, and that ID is then used to read the circuit or board
 * item. The painting handlers call the display-value helpers, which call the list getters, so the
 * shown text is rebuilt on every paint from stored values and the panel's pending-update
 * dictionaries. The drop-down handlers write the chosen value to both the grid cell and the table
 * row, then call BackupBoardManagementInfo. The current-sum helpers recurse into boards listed on
 * a switchboard, or walk down the rows that share a parent main line.
 */
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using ValleLia.Tools;
using System.Collections;
using Point = System.Drawing.Point;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Electric
{
    // 二次側負荷容量種別表（回路） - 二次側負荷容量種別一覧パネル

    /// <summary>
    /// 二次側負荷容量種別一覧パネルを表すクラス。
    /// </summary>
    public partial class BoardManagementSecondaryTablePanel : UserControl
    {
        /// <summary>
        /// 指定したIfEPSの負荷容量を取得する。
        /// </summary>
        private IList<double> GetLoadCapacityIndividualsByItem(ElectricBoardTypeSettingSecondaryItemInfo itemInfo, int rowIndex, ref Boolean isAutoValue)
        {
            // Stays empty and is returned as-is on every early exit: a row out of range, no board,
            // a switchboard, no table, no circuit ID on the row, or no circuit item.
            List<double> _LoadCapacityIndividuals = new List<double>();

            // Reset first so every early return reports a non-automatic value. It becomes true
            // only when the circuit's stored list is used instead of a pending update.
            isAutoValue = false;

            // 現在の回路を取得する
            uint _CurrentCircuitID = 0;

            // A negative index or one at or past the grid's RowCount falls through to the empty
            // result.
            if (0 <= rowIndex && rowIndex < this.dataGridView.RowCount)
            {
                var row = this.dataGridView.Rows[rowIndex];

                var boardManagementItem = boardManagementInfo.get_BoardItem(selectedBoardID);
                if (boardManagementItem == null)
                {
                    GC.KeepAlive(this);
                    return _LoadCapacityIndividuals;
                }
                // Switchboard rows refer to boards rather than circuits, so they have no
                // individual load capacities.
                if (boardManagementItem.IsSwitchBoardType)
                {
                    GC.KeepAlive(this);
                    return _LoadCapacityIndividuals;
                }

                var row2 = this.BoardManagementSecondaryTable;
                if (row2 == null) return _LoadCapacityIndividuals;

                // The grid row index is used directly as an index into the table rows, so the grid
                // and the table must keep the same row order.
                if (!row2.Rows[rowIndex].TryGetCircuitID(ref _CurrentCircuitID))
                {
                    GC.KeepAlive(this);
                    return _LoadCapacityIndividuals;
                }

                ElectricBoardManagementInfoCircuitItem circuitItem = boardManagementInfo.get_CircuitItem(_CurrentCircuitID);
                if (circuitItem == null)
                {
                    GC.KeepAlive(this);
                    return _LoadCapacityIndividuals;
                }

                // The plain and key VA columns read the same source. Only the key flag passed to
                // the formatter later tells them apart.
                if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_VA || itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.KeyLoadCapacityIndividual_VA)
                {
                    double _LoadCapacityIndividualForUpdate;

                    uint _CircuitID = circuitItem.ID;
                    // A pending value in the panel's VA update dictionary, keyed by circuit ID,
                    // replaces the circuit's list with a single entry. For example, an entry of
                    // 1500 for circuit 12 yields [1500], and isAutoValue stays false.
                    if (this.boardManagementPanel.LoadCapacitiesForUpdateVA.TryGetValue(_CircuitID, out _LoadCapacityIndividualForUpdate))
                    {
                        _LoadCapacityIndividuals.Add(_LoadCapacityIndividualForUpdate);
                    }
                    else
                    {
                        // Without a pending value, the circuit's stored list is returned and
                        // flagged automatic, which the painter draws in blue.
                        _LoadCapacityIndividuals = circuitItem.LoadCapacityIndividual_VA;
                        isAutoValue = true;
                    }
                }
                else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_W || itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.KeyLoadCapacityIndividual_W)
                {
                    // Same rule as the VA branch, but it reads LoadCapacitiesForUpdateW and the
                    // circuit's W list.
                    double _LoadCapacityIndividualForUpdate;

                    uint _CircuitID = circuitItem.ID;
                    if (this.boardManagementPanel.LoadCapacitiesForUpdateW.TryGetValue(_CircuitID, out _LoadCapacityIndividualForUpdate))
                    {
                        _LoadCapacityIndividuals.Add(_LoadCapacityIndividualForUpdate);
                    }
                    else
                    {
                        _LoadCapacityIndividuals = circuitItem.LoadCapacityIndividual_W;
                        isAutoValue = true;
                    }
                }

                // Any other column type leaves the list empty.
                GC.KeepAlive(this);
                return _LoadCapacityIndividuals;
            }

            GC.KeepAlive(this);
            return _LoadCapacityIndividuals;
        }

        /// <summary>
        /// IfEPSから負荷容量セルの表示文字列を取得する。
        /// </summary>
        private string LoadCapacityIndividualCell_GetCellDisplayValue(DataGridViewCell cell, ref Boolean isAutoValue)
        {
            // Cleared here as well, because the early returns below never reach
            // GetLoadCapacityIndividualsByItem.
            isAutoValue = false;

            var boardManagementItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            if (boardManagementItem == null)
            {
                GC.KeepAlive(this);
                return "";
            }

            // Only checked for null here. GetLoadCapacityIndividualsByItem reads the table again
            // itself.
            var row = this.BoardManagementSecondaryTable;
            if (row == null) return "";

            // The column's item info decides both the source list (VA or W) and whether the text
            // is formatted as a key.
            var columnInfo = GetBoardItemInfo(cell.ColumnIndex);
            if (columnInfo == null)
            {
                GC.KeepAlive(this);
                return "";
            }

            IList<double> _LoadCapacityIndividuals = GetLoadCapacityIndividualsByItem(columnInfo, cell.RowIndex, ref isAutoValue);

            bool _IsKey;

            // Key columns pass true as the formatter's second argument. The third argument is
            // always true for these cells.
            if (columnInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.KeyLoadCapacityIndividual_VA || columnInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.KeyLoadCapacityIndividual_W)
            {
                _IsKey = true;
            }
            else
            {
                _IsKey = false;
            }

            string _Text = ElectricBoardManagementInfo.CreateDisplayTextCommaSeparatedForDouble(_LoadCapacityIndividuals, _IsKey, true);

            GC.KeepAlive(this);
            return _Text;
        }

        /// <summary>
        /// 負荷容量セルの内容を描画するときに発生するイベントのハンドラ。
        /// </summary>
        private void LoadCapacityIndividualCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            // The handler is attached per cell, so sender is the cell itself. Any other sender is
            // ignored.
            var cell = sender as DataGridViewCell;
            if (cell == null) return;

            // The grid's new-row placeholder has no table row behind it, so nothing is drawn for
            // it.
            if (cell.OwningRow.IsNewRow)
            {
                GC.KeepAlive(this);
                return;
            }

            Boolean _IsAutoValue = false;
            // Recomputed on every paint, so a change to a pending update or to the circuit item
            // shows up on the next repaint.
            var text = this.LoadCapacityIndividualCell_GetCellDisplayValue(cell, ref _IsAutoValue);

            // セルを描画する
            var selectFlag = (int)e.State & 0x20;

            Color foreColor, backColor;
            // When bit 0x20 of the paint state is set, the selection colours are used. The blue
            // used for automatic values applies only to unselected cells.
            if (selectFlag != 0)
            {
                foreColor = e.Style.SelectionForeColor;
                backColor = e.Style.SelectionBackColor;
            }
            else
            {
                // Outside viewer mode a read-only cell gets the Control background. In viewer mode
                // read-only cells keep the style's background.
                if (!viewerMode && cell.ReadOnly)
                {
                    foreColor = e.Style.ForeColor;
                    backColor = SystemColors.Control;
                }
                else
                {
                    foreColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                }

                // Blue marks values taken from the circuit item rather than from a pending update.
                if (_IsAutoValue)
                {
                    foreColor = Color.FromKnownColor(KnownColor.Blue);
                }
            }

            var r = e.Bounds;
            // Draws the text over the whole cell bounds with the chosen colours.
            ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Style.Font, r, foreColor, backColor, true);

            GC.KeepAlive(this);
        }

        // 動力制御ID

        /// <summary>
        /// 指定したIfEPSの動力制御Idを取得する。
        /// </summary>
        private StringCollection GetCircuitNumberSubscriptListByItem(ElectricBoardTypeSettingSecondaryItemInfo itemInfo, int rowIndex)
        {
            // Returned empty on every early exit, following the same guard chain as
            // GetLoadCapacityIndividualsByItem.
            StringCollection _CircuitNumberSubscriptList = new StringCollection();
            // Filled by TryGetSecondaryItemInfo and TryGetCell, and used only in the
            // backup-circuit branch.
            ElectricBoardTypeSettingSecondaryItemInfo backupInfo = null;
            ElectricBoardManagementSecondaryTableCell row = null;

            // 現在の回路を取得する
            uint _CurrentCircuitID = 0;

            // Guards in order: a valid grid row, an existing non-switchboard board, the table, a
            // circuit ID on the row, and a circuit item.
            if (0 <= rowIndex && rowIndex < this.dataGridView.RowCount)
            {
                var boardManagementItem = boardManagementInfo.get_BoardItem(selectedBoardID);
                if (boardManagementItem == null)
                {
                    GC.KeepAlive(this);
                    return _CircuitNumberSubscriptList;
                }
                if (boardManagementItem.IsSwitchBoardType)
                {
                    GC.KeepAlive(this);
                    return _CircuitNumberSubscriptList;
                }

                var row2 = this.BoardManagementSecondaryTable;
                if (row2 == null) return _CircuitNumberSubscriptList;

                if (!row2.Rows[rowIndex].TryGetCircuitID(ref _CurrentCircuitID))
                {
                    GC.KeepAlive(this);
                    return _CircuitNumberSubscriptList;
                }

                ElectricBoardManagementInfoCircuitItem circuitItem = boardManagementInfo.get_CircuitItem(_CurrentCircuitID);
                if (circuitItem == null)
                {
                    GC.KeepAlive(this);
                    return _CircuitNumberSubscriptList;
                }

                // Only the first subscript list can be overridden for backup circuits. The second
                // and third lists always come straight from the circuit item.
                if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptList)
                {
                    bool _Done = false;
                    backupInfo = null;

                    // バックアップ回路でかつ制御細別用Idが登録されているならバックアップ回路が使用している制御細別Idを取得する

                    if (circuitItem.IsBackupCircuitSubscript)
                    {
                        // バックアップ回路の場合

                        if (boardManagementItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptKey, ref backupInfo))
                        {
                            // For a backup circuit whose board type defines a subscript-key
                            // column, the key text in this row's cell becomes the single list
                            // entry.
                            row = null;
                            if (row2.Rows[rowIndex].TryGetCell(backupInfo.ItemId, ref row))
                            {
                                if (row is ElectricBoardManagementSecondaryTableTextCell textCell)
                                {
                                    _CircuitNumberSubscriptList.Add(textCell.Text);
                                }
                            }
                            // _Done is set even when the row has no such cell or the cell is not a
                            // text cell. In that case the result stays empty and the circuit's own
                            // list is not used.
                            _Done = true;
                        }
                    }

                    if (!_Done)
                    {
                        // Reached when the circuit is not a backup circuit or when the board type
                        // has no subscript-key column.
                        _CircuitNumberSubscriptList = circuitItem.CircuitNumberSubscriptList;
                    }
                }
                else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscript2List)
                {
                    _CircuitNumberSubscriptList = circuitItem.CircuitNumberSubscript2List;
                }
                else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscript3List)
                {
                    _CircuitNumberSubscriptList = circuitItem.CircuitNumberSubscript3List;
                }

                // Any other column type returns the empty list.
                GC.KeepAlive(this);
                return _CircuitNumberSubscriptList;
            }

            GC.KeepAlive(this);
            return _CircuitNumberSubscriptList;
        }

        /// <summary>
        /// IfEPSから動力制御IdセルのDisplayValueを取得する。
        /// </summary>
        private string CircuitNumberSubscriptListCell_GetCellDisplayValue(DataGridViewCell cell)
        {
            // An empty string is shown when no board is selected, no table exists or the column
            // has no item info.
            var boardManagementItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            if (boardManagementItem == null)
            {
                GC.KeepAlive(this);
                return "";
            }

            var row = this.BoardManagementSecondaryTable;
            if (row == null) return "";

            // The column's item info picks which of the three subscript lists is read.
            var columnInfo = GetBoardItemInfo(cell.ColumnIndex);
            if (columnInfo == null)
            {
                GC.KeepAlive(this);
                return "";
            }

            // The chosen list is turned into text by the shared formatter in
            // ElectricBoardManagementInfo.
            string _Text = ElectricBoardManagementInfo.CreateDisplayTextCircuitNumberSubscript(GetCircuitNumberSubscriptListByItem(columnInfo, cell.RowIndex));
            GC.KeepAlive(this);
            return _Text;
        }

        /// <summary>
        /// 動力制御IdセルのDisplayValueを求めた内容を描画するときに発生するイベントのハンドラ。
        /// </summary>
        private void CircuitNumberSubscriptListCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            // Sender is the cell, as with the load-capacity handler. Other senders are ignored.
            DataGridViewCell _Cell = sender as DataGridViewCell;
            if (_Cell == null) return;

            // New-row placeholders are not drawn.
            if (_Cell.OwningRow.IsNewRow)
            {
                GC.KeepAlive(this);
                return;
            }

            var text = this.CircuitNumberSubscriptListCell_GetCellDisplayValue(_Cell);

            // セルを描画する
            var selectFlag = (int)e.State & 0x20;

            Color foreColor, backColor;
            // Unlike the load-capacity cells, unselected subscript-list cells are always blue and
            // keep the style background, whatever their ReadOnly or viewer-mode state.
            if (selectFlag != 0)
            {
                foreColor = e.Style.SelectionForeColor;
                backColor = e.Style.SelectionBackColor;
            }
            else
            {
                foreColor = Color.FromKnownColor(KnownColor.Blue);
                backColor = e.Style.BackColor;
            }
            var r = e.Bounds;
            // These cells pass false as the last drawing argument, where the load-capacity cells
            // pass true.
            ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Style.Font, r, foreColor, backColor, false);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 制御細別キーセルの下向きボタンが押されたときに発生するイベントのハンドラ。
        /// </summary>
        private void CircuitNumberSubscriptKeyCell_DropDownButtonClicked(object sender, DataGridViewCellEventArgs e)
        {
            // Commits any edit in progress before the list opens, so the cell's Value holds what
            // was typed.
            this.dataGridView.EndEdit();
            DropDownFormListBox _ListBox;

            if (!(sender is DataGridViewCell cell))
            {
                GC.KeepAlive(this);
                return;
            }

            // Each column's Tag carries its item info. The cast assumes every column wired to this
            // handler was set up that way.
            ElectricBoardTypeSettingSecondaryItemInfo itemInfo = (ElectricBoardTypeSettingSecondaryItemInfo)dataGridView.Columns[cell.ColumnIndex].Tag;

            if (!(cell is DataGridViewCustomTextCell customCell))
            {
                GC.KeepAlive(this);
                return;
            }

            // 動力制御Id
            var list = new ValueList();

            // Only the subscript-key column gets values. For any other column the list stays
            // empty.
            if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptKey)
            {
                list.AddRange(this.circuitNumberSubScriptValueList);
            }

            // The cell rectangle is relative to the grid, so it is shifted by the grid's screen
            // origin to place the list under the cell on screen.
            var r = dataGridView.GetCellDisplayRectangle(customCell.ColumnIndex, customCell.RowIndex, true);
            var pos = new Point(0, 0);
            var screenPos = dataGridView.PointToScreen(pos);
            r.Offset(screenPos);

            _ListBox = new DropDownFormListBox();
            _ListBox.SetDropDownItems(list);
            // The cell's current value preselects its entry. An empty cell preselects the first
            // entry.
            if (customCell.Value != null)
            {
                _ListBox.SelectedIndex = list.get_IndexOfValue(customCell.Value.ToString());
            }
            else
            {
                _ListBox.SelectedIndex = 0;
            }
            _ListBox.CalcBounds(r);
            // A new list box is created on each click. Its Selected event sends the choice to
            // CircuitNumberSubscriptKeyCell_DropDownSelected.
            _ListBox.Selected += new SelectedIndexEventHandler(CircuitNumberSubscriptKeyCell_DropDownSelected);
            _ListBox.Show(this.dataGridView);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ドロップダウンで選択されたときに発生するイベントのハンドラ。
        /// </summary>
        private void CircuitNumberSubscriptKeyCell_DropDownSelected(object sender, SelectedIndexEventArgs e)
        {
            // The target is the grid's current cell rather than the sender, so this relies on the
            // clicked cell still being current when the choice arrives.
            var cell = dataGridView.CurrentCell;
            if (cell == null)
            {
                GC.KeepAlive(this);
                return;
            }

            ElectricBoardTypeSettingSecondaryItemInfo itemInfo = (ElectricBoardTypeSettingSecondaryItemInfo)dataGridView.Columns[cell.ColumnIndex].Tag;

            if (cell is DataGridViewCustomTextCell customCell)
            {
                // Rebuilt exactly as in the click handler, so that e.Index points at the same
                // entry. This relies on circuitNumberSubScriptValueList not changing while the
                // list is open.
                var list = new ValueList();

                if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptKey)
                {
                    list.AddRange(this.circuitNumberSubScriptValueList);
                }

                // A null entry ends the handler without changing the cell or the table.
                var valueListItem = list[e.Index];
                if (valueListItem == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // IfEPSに記憶させる
                var row = this.BoardManagementSecondaryTable;
                // Without a table, nothing is stored, so the cell is not updated either.
                if (row == null) return;

                // OnChangedCell receives the new name while the grid cell still holds the old
                // value, because the assignment to Value comes after it.
                if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptKey)
                {
                    // 制御細別
                    OnChangedCell(valueListItem.Name, cell, itemInfo);
                }

                // 表示データの更新
                customCell.Value = valueListItem.Name;

                // 内部に値を記憶させる
                row.Rows[customCell.RowIndex].SetCellText(itemInfo.ItemId, customCell.Value.ToString());

                // The all-sum label is refreshed only after the new key has been stored in the
                // table row.
                if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptKey)
                {
                    // 容量合計
                    UpdateLoadCapacityAllSumLabel();
                }

                // 編集のためのバックアップをとる
                boardManagementPanel.BackupBoardManagementInfo();
            }

            // The list is rebuilt, stored and backed up only when the current cell is a custom
            // text cell.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// セルの内容を描画するときに発生するイベントのハンドラ。
        /// </summary>
        private void CircuitNumberSubscriptKeyCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            // Sender is the cell. Other senders are ignored.
            DataGridViewCell _Cell = sender as DataGridViewCell;
            if (_Cell == null) return;

            // New-row placeholders are not drawn.
            if (_Cell.OwningRow.IsNewRow)
            {
                GC.KeepAlive(this);
                return;
            }

            string displayString;
            // The text comes straight from the paint arguments. Key cells need no table lookup,
            // because the drop-down writes the key into the cell's Value.
            if (e.Value != null)
            {
                displayString = e.Value.ToString();
            }
            else
            {
                displayString = "";
            }

            // セルを描画する
            var selectFlag = (int)e.State & 0x20;

            Color foreColor, backColor;
            // Selection colours take priority, then the read-only look outside viewer mode.
            // Editable, unselected key cells are drawn in dark green.
            if (selectFlag != 0)
            {
                foreColor = e.Style.SelectionForeColor;
                backColor = e.Style.SelectionBackColor;
            }
            else if (!viewerMode && _Cell.ReadOnly)
            {
                foreColor = e.Style.ForeColor;
                backColor = SystemColors.Control;
            }
            else
            {
                foreColor = Color.FromKnownColor(KnownColor.DarkGreen);
                backColor = e.Style.BackColor;
            }
            var r = e.Bounds;
            ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, displayString, e.Style.Font, r, foreColor, backColor, false);

            // Marks the paint as done, so the grid does not draw its default content over the
            // custom text.
            e.Handled = true;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// テキストセルの下向きボタンが押されたときに実行されるイベントハンドラ。
        /// </summary>
        private void FreeTextCell_DropDownButtonClicked(object sender, DataGridViewCellEventArgs e)
        {
            // Commits any pending edit first, as the subscript-key drop-down does.
            this.dataGridView.EndEdit();

            // 入力履歴から取得
            var cell = sender as DataGridViewCell;
            if (cell == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // The column's Tag supplies the item info, whose title forms part of the history key
            // below.
            ElectricBoardTypeSettingSecondaryItemInfo itemInfo = (ElectricBoardTypeSettingSecondaryItemInfo)dataGridView.Columns[cell.ColumnIndex].Tag;

            if (!(cell is DataGridViewCustomTextCell customCell))
            {
                GC.KeepAlive(this);
                return;
            }

            var boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            if (boardItem == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // An empty collection is handed to the pin list. Entries are added below only when no
            // history count is stored yet.
            var items = new StringCollection();

            // Converts the cell rectangle to screen coordinates by offsetting it with the grid's
            // screen origin.
            var r = this.dataGridView.GetCellDisplayRectangle(customCell.ColumnIndex, customCell.RowIndex, true);
            var pos = new Point(0, 0);
            var screenPos = this.dataGridView.PointToScreen(pos);
            r.Offset(screenPos);

            // The history key joins the board type name and the column title, so each column of
            // each board type keeps its own history. For example, type "A" and title "B" give
            // "Cmd.BoardManagement.TextHistory.A.B".
            string dialogId = "Cmd.BoardManagement.TextHistory." + boardItem.BoardTypeSettingTypeInfo.TypeName + "." + itemInfo.ItemTitle;
            var _DropDownFormPinList = new DropDownFormPinList(dialogId, items);

            string registryAcceptString = dialogId + ".Count";

            // When Parameters has no ".Count" entry for this key, no history has been saved yet,
            // so the prepared candidates are added as the starting entries.
            if (!Parameters.ContainsKey(registryAcceptString))
            {
                // ここに初期登録する履歴を登録する
                var freeTextItemInfo = itemInfo as ElectricBoardTypeSettingSecondaryFreeTextItemInfo;
                // Only free-text item infos carry prepared candidates. Other column types start
                // with no entries.
                if (freeTextItemInfo != null)
                {
                    foreach (var accept in freeTextItemInfo.PreparedTextCandidates)
                    {
                        _DropDownFormPinList.AddItem(accept, true);
                    }
                }
            }

            _DropDownFormPinList.SetBounds(r);
            // Delegate.Combine appends the close handler to any handler already on Closed instead
            // of replacing it.
            _DropDownFormPinList.Closed = (DropDownFormPinList.TextHistoryCloseEventHandler)Delegate.Combine(_DropDownFormPinList.Closed, new DropDownFormPinList.TextHistoryCloseEventHandler(this.FreeTextCell_DropDownHistoryClosed));
            // The pin list is shown with the panel as its owner. The closing handler then updates
            // the grid's current cell.
            _DropDownFormPinList.Show(this);
        }

        /// <summary>
        /// 履歴ドロップダウンのドロップダウンが閉じたときに実行されるイベントハンドラ。
        /// </summary>
        private void FreeTextCell_DropDownHistoryClosed(string text, List<bool> checkes)
        {
            // Works on the grid's current cell, which is expected to be the cell whose button was
            // pressed.
            var cell = this.dataGridView.CurrentCell;
            if (cell == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // A null or empty text leaves the cell and the table unchanged.
            if (string.IsNullOrEmpty(text))
            {
                GC.KeepAlive(this);
                return;
            }

            // The column Tag gives the ItemId that names the table cell to update.
            ElectricBoardTypeSettingSecondaryItemInfo itemInfo = (ElectricBoardTypeSettingSecondaryItemInfo)dataGridView.Columns[cell.ColumnIndex].Tag;
            if (itemInfo == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // The grid value is set first and then copied into the table row by ItemId, so the
            // stored text matches what the cell shows.
            cell.Value = text;

            // IfEPSに反映
            var row = this.BoardManagementSecondaryTable;
            // Without a table, the grid shows the new text, but nothing is stored or backed up.
            if (row != null)
            {
                row.Rows[cell.RowIndex].SetCellText(itemInfo.ItemId, cell.Value.ToString());
                // A backup is taken after every stored change, as in the subscript-key drop-down.
                this.boardManagementPanel.BackupBoardManagementInfo();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 属性セルの値が取得されるときに実行されるイベントハンドラ。
        /// </summary>
        private void PropertyCell_CellIndividualAttribute(object sender, DataGridViewCellIndividualAttributeEventArgs e)
        {
            // Sender is the cell. Other senders leave the event untouched.
            var cell = sender as DataGridViewCell;
            if (cell == null) return;

            // 新規行の場合は返す
            if (cell.OwningRow.IsNewRow)
            {
                GC.KeepAlive(this);
                return;
            }

            // Without a selected board, the event is left unhandled.
            var boardManagementItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            if (boardManagementItem == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // Rows that pass the checks below set neither ReadOnly nor Handled, so their state is
            // left to whoever raised the event.
            var row = this.BoardManagementSecondaryTable;
            if (row != null)
            {
                // Columns without item info are left unhandled.
                var sderiesOpeRatedCurrentItemInfo = GetBoardItemInfo(cell.ColumnIndex);
                if (sderiesOpeRatedCurrentItemInfo == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // On a switchboard, a row is editable only when it maps to a main line. Rows
                // without one are forced read-only.
                if (boardManagementItem.IsSwitchBoardType)
                {
                    uint mainLineID = 0;
                    if (!row.Rows[cell.RowIndex].TryGetMainLineID(ref mainLineID))
                    {
                        e.ReadOnly = true;
                        e.Handled = true;
                        GC.KeepAlive(this);
                        return;
                    }
                }
                else
                {
                    uint circuitID = 0;
                    var @continue = !row.Rows[cell.RowIndex].TryGetCircuitID(ref circuitID);
                    // On other boards, a row is read-only when it has no circuit or its circuit
                    // has no machines. A circuit ID with no circuit item counts as having no machines.
                    if (@continue || (boardManagementInfo.get_CircuitItem(circuitID)?.MachineEntityList.Count ?? 0) == 0)
                    {
                        e.ReadOnly = true;
                        e.Handled = true;
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// (機器)定格電流/最大電流の合計を取得する。
        /// </summary>
        /// <param name="itemInfo">列情報。</param>
        /// <param name="rowIndex">行番号。</param>
        /// <param name="isAutoValue">自動記入か(true:自動　false:手入力)</param>
        /// <returns>(機器)定格電流/最大電流の合計。</returns>
        private double GetOpeRatedOrMaxCurrentAllSumByItem(ElectricBoardTypeSettingSecondaryItemInfo itemInfo, int rowIndex, ref bool isAutoValue)
        {
            // Uses the selected board. The overload below takes an explicit board ID so it can
            // recurse into the boards listed on a switchboard.
            return GetOpeRatedOrMaxCurrentAllSumByItem(selectedBoardID, itemInfo, rowIndex, ref isAutoValue);
        }

        /// <summary>
        /// (機器)定格電流/最大電流の合計を取得する。
        /// </summary>
        /// <param name="targetBoardID">取得対象の盤ID。</param>
        /// <param name="itemInfo">列情報。</param>
        /// <param name="rowIndex">行番号。</param>
        /// <param name="isAutoValue">自動記入か(true:自動　false:手入力)</param>
        /// <returns>(機器)定格電流/最大電流の合計。</returns>
        private double GetOpeRatedOrMaxCurrentAllSumByItem(uint targetBoardID, ElectricBoardTypeSettingSecondaryItemInfo itemInfo, int rowIndex, ref bool isAutoValue)
        {
            // Starts true, so early returns report an automatic value. The switchboard and
            // distribution-board branches overwrite it, depending on whether the stored current is
            // negative.
            isAutoValue = true;
            double _Total = 0;

            var board = boardManagementInfo.get_BoardItem(targetBoardID);
            if (board == null)
            {
                GC.KeepAlive(this);
                return 0.0;
            }
            // Rows are taken from the target board's own table. During recursion this is not the
            // table shown in the grid.
            var row = board.BoardManagementSecondaryTable;
            if (row == null)
            {
                GC.KeepAlive(this);
                return 0.0;
            }

            // The index is checked against the target board's row count, not the grid's.
            if (0 <= rowIndex && rowIndex < row.Rows.Count)
            {
                _Total = 0;

                // On a switchboard, each row refers to another board, and that board's currents
                // are used.
                if (board.IsSwitchBoardType)
                {
                    // 配電盤の場合

                    uint boardID = 0;
                    // A switchboard row without a board ID gives 0.
                    if (!row.Rows[rowIndex].TryGetBoardID(ref boardID)) return 0.0;

                    var containsBoardItem = boardManagementInfo.get_BoardItem(boardID);
                    if (containsBoardItem == null)
                    {
                        GC.KeepAlive(this);
                        return _Total;
                    }

                    // A negative OpeRatedCurrent or OpeMaxCurrent on the contained board means no
                    // manual value. A zero or positive one returns that board's stored all-sum in
                    // the column's unit.
                    if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.SeriesOpeRatedCurrent_kA)
                    {
                        isAutoValue = containsBoardItem.OpeRatedCurrent < 0.0;
                        if (!isAutoValue)
                        {
                            _Total = containsBoardItem.OpeRatedCurrentAllSum_kA;
                        }
                    }
                    else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.SeriesOpeRatedCurrent_A)
                    {
                        isAutoValue = containsBoardItem.OpeRatedCurrent < 0.0;
                        if (!isAutoValue)
                        {
                            _Total = containsBoardItem.OpeRatedCurrentAllSum_A;
                        }
                    }
                    else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.SeriesOpeMaxCurrent_kA)
                    {
                        isAutoValue = containsBoardItem.OpeMaxCurrent < 0.0;
                        if (!isAutoValue)
                        {
                            _Total = containsBoardItem.OpeMaxCurrentAllSum_kA;
                        }
                    }
                    else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.SeriesOpeMaxCurrent_A)
                    {
                        isAutoValue = containsBoardItem.OpeMaxCurrent < 0.0;
                        if (!isAutoValue)
                        {
                            _Total = containsBoardItem.OpeMaxCurrentAllSum_A;
                        }
                    }

                    // When a manual value exists, the stored sum is returned without recursing.
                    if (!isAutoValue)
                    {
                        GC.KeepAlive(this);
                        return _Total;
                    }

                    // The automatic flags of the child rows are discarded. Only this row's flag is
                    // reported to the caller.
                    bool __ = false;

                    // Automatic case: the total is the sum over every row of the contained board,
                    // computed recursively with that board's ID. For example, circuit rows giving
                    // 10, 20 and 5 A yield 35 A. Nested switchboards recurse further.
                    for (int i = 0; i < containsBoardItem.BoardManagementSecondaryTable.Rows.Count; i++)
                    {
                        _Total += GetOpeRatedOrMaxCurrentAllSumByItem(containsBoardItem.ID, itemInfo, i, ref __);
                    }
                }
                else if (board.IsDistributionBoardType)
                {
                    // 分電盤の場合

                    // 行から回路IDを取得する
                    uint circuitID = 0;
                    // A distribution-board row without a circuit ID gives 0.
                    if (!row.Rows[rowIndex].TryGetCircuitID(ref circuitID))
                    {
                        GC.KeepAlive(this);
                        return 0.0;
                    }

                    // A missing circuit item gives 0, with isAutoValue still true.
                    var circuitItem = boardManagementInfo.get_CircuitItem(circuitID);
                    if (circuitItem == null)
                    {
                        GC.KeepAlive(this);
                        return _Total;
                    }

                    // The stored circuit sum is the default. It is replaced only when the
                    // circuit's own current is negative (not entered) and the panel holds a
                    // pending per-machine value for this circuit.
                    if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.SeriesOpeRatedCurrent_kA)
                    {
                        _Total = circuitItem.OpeRatedCurrentAllSum_kA;

                        isAutoValue = circuitItem.OpeRatedCurrent < 0.0;
                        if (isAutoValue)
                        {
                            // (機器)定格電流が手入力されていない場合

                            double openRatedCurrentForUpdate;

                            if (this.boardManagementPanel.OpeRatedCurrentsForUpdate.TryGetValue(circuitID, out openRatedCurrentForUpdate))
                            {
                                // The pending value is per machine, so it is multiplied by the
                                // machine count. For example, 3 machines at 15 A give 45 A.
                                _Total = circuitItem.MachineEntityList.Count * openRatedCurrentForUpdate;

                                if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.SeriesOpeRatedCurrent_kA)
                                {
                                    // For the kA column, amperes are divided by 1000 and rounded
                                    // to 3 decimals, so 45 A becomes 0.045 kA.
                                    _Total = Calc.Round(_Total / 1000, 3);
                                }
                            }
                        }
                    }
                    else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.SeriesOpeRatedCurrent_A)
                    {
                        // Same rule in amperes, with no unit conversion.
                        _Total = circuitItem.OpeRatedCurrentAllSum_A;

                        isAutoValue = circuitItem.OpeRatedCurrent < 0.0;
                        if (isAutoValue)
                        {
                            // (機器)定格電流が未記入の場合

                            double openRatedCurrentForUpdate;

                            if (this.boardManagementPanel.OpeRatedCurrentsForUpdate.TryGetValue(circuitID, out openRatedCurrentForUpdate))
                            {
                                _Total = circuitItem.MachineEntityList.Count * openRatedCurrentForUpdate;
                            }
                        }
                    }
                    else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.SeriesOpeMaxCurrent_kA)
                    {
                        // Maximum current follows the same rule, using OpeMaxCurrent and
                        // OpeMaxCurrentsForUpdate.
                        _Total = circuitItem.OpeMaxCurrentAllSum_kA;

                        isAutoValue = circuitItem.OpeMaxCurrent < 0.0;
                        if (isAutoValue)
                        {
                            // 最大電流が手入力されていない場合

                            double openMaxCurrentForUpdate;

                            if (this.boardManagementPanel.OpeMaxCurrentsForUpdate.TryGetValue(circuitID, out openMaxCurrentForUpdate))
                            {
                                _Total = circuitItem.MachineEntityList.Count * openMaxCurrentForUpdate;

                                if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.SeriesOpeMaxCurrent_kA)
                                {
                                    // For example, 2 machines at 120 A give 240 A, shown as 0.24
                                    // kA.
                                    _Total = Calc.Round(_Total / 1000, 3);
                                }
                            }
                        }
                    }
                    else if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.SeriesOpeMaxCurrent_A)
                    {
                        // Ampere version of the maximum-current rule, with no conversion.
                        _Total = circuitItem.OpeMaxCurrentAllSum_A;

                        isAutoValue = circuitItem.OpeMaxCurrent < 0.0;
                        if (isAutoValue)
                        {
                            // 最大電流が手入力されていない場合

                            double openMaxCurrentForUpdate;

                            if (this.boardManagementPanel.OpeMaxCurrentsForUpdate.TryGetValue(circuitID, out openMaxCurrentForUpdate))
                            {
                                _Total = circuitItem.MachineEntityList.Count * openMaxCurrentForUpdate;
                            }
                        }
                    }
                }
                else
                {
                    // A board that is neither a switchboard nor a distribution board gives 0.
                    GC.KeepAlive(this);
                    return 0.0;
                }

                GC.KeepAlive(this);
                return _Total;
            }

            GC.KeepAlive(this);
            return 0.0;
        }

        /// <summary>
        /// (機器)定格電流の合計を取得する。
        /// </summary>
        /// <param name="itemInfo">列情報。</param>
        /// <param name="rowIndex">行番号。</param>
        /// <returns>指定列の合計。</returns>
        private double GetOpeRatedOrMaxCurrentAllSumByEmpty(ElectricBoardTypeSettingSecondaryItemInfo itemInfo, int rowIndex)
        {
            // Reads rows from the grid's table of the selected board, while each added value comes
            // from GetOpeRatedOrMaxCurrentAllSumByItem.
            var boardItem = this.boardManagementInfo.get_BoardItem(selectedBoardID);
            if (boardItem == null)
            {
                GC.KeepAlive(this);
                return 0.0;
            }

            var row = this.BoardManagementSecondaryTable;
            if (row == null) return 0.0;

            // Rows outside the table give 0.
            if (0 <= rowIndex && rowIndex < row.Rows.Count)
            {
                // もろもろチェック
                // 主幹回路の取得
                uint parentMainLineID = 0;
                // Only a row that carries a parent main line ID can start a sum. Any other row
                // gives 0.
                if (!row.Rows[rowIndex].TryGetParentMainLineID(ref parentMainLineID))
                {
                    GC.KeepAlive(this);
                    return 0.0;
                }

                // 次の行が存在するか確認する
                if ((rowIndex + 1) >= row.Rows.Count)
                {
                    // The last row has no rows below it, so its sum is 0.
                    GC.KeepAlive(this);
                    return 0.0;
                }

                // 次の行の盤IDを取得する
                uint boardID = 0;
                // The next row must be a board row. Otherwise the main line has no boards directly
                // under it, and the sum is 0.
                if (!row.Rows[rowIndex + 1].TryGetBoardID(ref boardID))
                {
                    GC.KeepAlive(this);
                    return 0.0;
                }

                // そこから下に向かって合計する。合算条件は「同じ主幹を持っているか」

                // 合算する
                double _Total = 0;

                // The walk starts at rowIndex itself, which adds to the total only if that row
                // also carries a board ID.
                int id = rowIndex;
                while (id < row.Rows.Count)
                {
                    uint rowBoardID = 0;
                    // Rows without a board ID are skipped, but they do not stop the walk.
                    if (row.Rows[id].TryGetBoardID(ref rowBoardID))
                    {
                        // 取得できたことをチェック
                        var item = boardManagementInfo.get_BoardItem(rowBoardID);
                        // A board ID with no board item is still added, because only a found item
                        // can fail the main-line test.
                        if (item != null)
                        {
                            // 行の主幹IDと行内の主幹IDが同じチェック
                            if (item.ParentMainLineID != parentMainLineID)
                            {
                                break;
                            }
                        }

                        // The automatic flag of each added row is not needed here.
                        bool __ = false;

                        // Each board row adds its own manual or automatic total, found through the
                        // selected board's table.
                        _Total += GetOpeRatedOrMaxCurrentAllSumByItem(itemInfo, id, ref __);
                    }
                    id++;
                }

                GC.KeepAlive(this);
                return _Total;
            }
            else
            {
                GC.KeepAlive(this);
                return 0.0;
            }
        }
    }
}
