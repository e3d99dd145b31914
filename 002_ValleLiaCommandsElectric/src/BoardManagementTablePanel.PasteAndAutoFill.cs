/*
 * Handles clipboard paste, auto-fill, row insertion and deletion, cell-change follow-ups and the
 * load-capacity total for the board management grid. Ctrl+V reaches PasteCell, which turns the
 * clipboard into a block of values and sends each target cell to PasteCell_Paste. That method
 * picks a handler by the column's item type. Each handler writes the data model
 * (boardManagementInfo and the BoardManagementTable row) and the matching dataGridView cell, so
 * grid rows and table rows must stay aligned by index. AutoFill reuses the same handlers for rows
 * above or below a cell. After edits, callers refresh the tree view, the load-capacity label and
 * the backup kept by boardManagementPanel.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Primitives;
using ValleLia.Tools;
using static ValleLia.Application;

using SpreadsheetGear;
using SpreadsheetGear.Drawing;
using SpreadsheetGear.Windows.Forms;
using Clipboard = System.Windows.Forms.Clipboard;


namespace ValleLia.Commands.Electric
{
    // 配電盤管理
    public partial class BoardManagementTablePanel : UserControl
    {
        /// -------------------------------------------------------------------------------------------------
        #region PasteCellの関数.

        private bool PasteCell_PasteMainLineItem(int dstColumnIndex, int dstRowIndex, object @object, string overwriteName)
        {
            // A null overwrite is treated as "no overwrite", so the later Length check never sees
            // null.
            if (overwriteName == null) { overwriteName = ""; }
            // The destination is read from the grid cell itself. If it already holds a main-line
            // cell, the row links a block and the rename branch below is taken. Otherwise a new
            // block is created.
            var cell = dataGridView.Rows[dstRowIndex].Cells[dstColumnIndex];
            // クリップボードに格納したセル情報を取得.
            var dstCell = cell.Value as ElectricBoardManagementTableMainLineItemCell;
            // srcCell is set only when a copied main-line cell is pasted. Plain text or any other
            // object leaves it null, and the string path is tried instead.
            var srcCell = @object as ElectricBoardManagementTableMainLineItemCell;

            // 貼り付け対象の情報を取得.
            var info = GetBoardItemInfo(dstColumnIndex);
            // Without item info for the column, nothing is changed and false is returned, so
            // AutoFill does not count this row.
            if (info == null) { return false; }

            // 貼り付け処理.
            bool result = false;

            // 幹線ブロックからペーストする.
            if (dstCell != null)
            {
                // If the destination cell's block ID no longer resolves to a block, nothing is
                // renamed and the method returns false.
                var mainLineItem = boardManagementInfo.get_MainLineItem(dstCell.MainLineID);
                if (mainLineItem != null)
                {
                    // copyText stays empty when the source block is missing or the object is not
                    // accepted as text. An empty copyText skips the whole rename.
                    string copyText = "";
                    // 切り取りまたはコピー.
                    if (srcCell != null)
                    {
                        var srcMainLineItem = boardManagementInfo.get_MainLineItem(srcCell.MainLineID);
                        // The pasted name is the source block's current name, looked up by ID, not
                        // text stored in the copied cell.
                        if (srcMainLineItem != null) { copyText = srcMainLineItem.Name; }
                    }
                    // セルから貼り付け.
                    else if (PasteCell_IsEnabledString(@object)) { copyText = @object.ToString(); }
                    // 取得結果.
                    if (string.IsNullOrEmpty(copyText) == false)
                    {
                        // 名前の上書き.
                        if (overwriteName.Length != 0) { copyText = overwriteName; } // 上書き情報がある場合.
                        // 幹線ブロック名を変更.
                        var newName = copyText;
                        // Keeping the current name is allowed even though it already exists,
                        // because that match is the block itself.
                        if (copyText.Equals(mainLineItem.Name) == false)
                        {
                            // Numbering starts at 2, so the first alternative tried for "Pump" is
                            // "Pump (2)".
                            var copyIndex = 2;
                            // If copyText is not used by any block yet, newName stays equal to
                            // copyText and is applied without a suffix.
                            if (boardManagementInfo.ContainsMainLineItem(copyText) == true)
                            {
                                // Tries "name (2)", "name (3)", and so on until a free name is
                                // found. The loop also stops if the candidate equals the block's
                                // own name. Example: with "A" and "A (2)" taken, the result is "A
                                // (3)".
                                while (newName.Equals(mainLineItem.Name) == false)
                                {
                                    // コピー名を求める.
                                    newName = copyText + " (" + copyIndex + ")";
                                    ++copyIndex;
                                    // コピーした名前が存在しない場合、終了.
                                    if (boardManagementInfo.ContainsMainLineItem(newName) == false) { break; }
                                }
                            }
                        }
                        // 名前の変更.
                        mainLineItem.Name = newName;
                        // 表示の更新.
                        boardManagementPanel.TreeViewPanel.UpdateMainLineNode(mainLineItem.ID);
                        // result becomes true even when the name ends up unchanged, for example
                        // when the pasted name already equals this block's own name.
                        result = true;
                    }
                }
            }
            // セルから貼り付け.
            else
            {
                // An empty destination cell gets a new block instead of a rename. The source is
                // chosen by the same rules as the branch above.
                string copyText = "";
                // 切り取りまたはコピー.
                if (srcCell != null)
                {
                    var srcMainLineItem = boardManagementInfo.get_MainLineItem(srcCell.MainLineID);
                    // A copied cell whose block was deleted since copying yields no name, so no
                    // block is created.
                    if (srcMainLineItem != null) { copyText = srcMainLineItem.Name; }
                }
                // セルから貼り付け.
                else if (PasteCell_IsEnabledString(@object)) { copyText = @object.ToString(); }
                if (string.IsNullOrEmpty(copyText) == false)
                {
                    // 名前の上書き.
                    if (overwriteName.Length != 0) { copyText = overwriteName; } // 上書き情報がある場合.
                    // 回路行を求める.
                    var row = BoardManagementTable.Rows[dstRowIndex];
                    // name is what the new block receives. It stays equal to copyText when that
                    // name is still free.
                    var name = copyText;
                    // 幹線ブロックを追加.
                    var copyIndex = 2;
                    // A new block must not share a name, so the numbered suffix is searched until
                    // unused.
                    if (boardManagementInfo.ContainsMainLineItem(copyText) == true)
                    {
                        // Example: with "Main" and "Main (2)" both taken, the first pass sets
                        // "Main (2)", finds it taken and loops, and the second pass settles on
                        // "Main (3)".
                        do
                        {
                            // コピー名を求める.
                            name = copyText + " (" + copyIndex + ")";
                            ++copyIndex;
                        } while (boardManagementInfo.ContainsMainLineItem(name) == true);
                    }
                    // AddMainLineItem returns the new block's ID. That ID both links the row's
                    // cell and selects the tree node expanded below.
                    var mainLineItemID = boardManagementInfo.AddMainLineItem(name);
                    // The row is linked in the table first, then its cell object is read back so
                    // the grid shows the same instance the table holds.
                    row.SetCellMainLine(info.ItemId, mainLineItemID);
                    // 幹線ブロック名を設定.
                    ElectricBoardManagementTableCell wkBase = null;
                    // If the table returns no cell for the item, the grid keeps its previous value
                    // even though the block was created and linked.
                    if (row.TryGetCell(info.ItemId, ref wkBase) == true)
                    {
                        cell.Value = wkBase;
                    }
                    // 表示更新.
                    boardManagementPanel.UpdateTreeView();
                    // The tree is rebuilt before expanding, so the new block's node exists to be
                    // expanded.
                    boardManagementPanel.TreeViewPanel.ExpandMainLine(mainLineItemID);
                    result = true;
                }
            }
            // true only when an existing block was renamed or a new block was created and linked.
            return result;
        }

        /// <summary>
        /// Uses the same two branches as PasteCell_PasteMainLineItem, but circuit names are stored
        /// exactly as given. No numbered suffix is searched, so two circuit blocks may end up with
        /// the same name.
        /// </summary>
        private bool PasteCell_PasteCircuitItem(int dstColumnIndex, int dstRowIndex, object @object, string overwriteName)
        {
            if (overwriteName == null) { overwriteName = ""; }
            var cell = dataGridView.Rows[dstRowIndex].Cells[dstColumnIndex];
            // クリップボードに格納したセル情報を取得.
            var dstCell = cell.Value as ElectricBoardManagementTableCircuitItemCell;
            var srcCell = @object as ElectricBoardManagementTableCircuitItemCell;

            // 貼り付け対象の情報を取得.
            var info = GetBoardItemInfo(dstColumnIndex);
            if (info == null) { return false; }

            // 貼り付け処理.
            bool result = false;

            // 回路ブロックからペーストする.
            if (dstCell != null)
            {
                // A destination circuit ID that no longer resolves leaves result false, but the
                // load-capacity label below is still refreshed.
                var circuitItem = boardManagementInfo.get_CircuitItem(dstCell.CircuitID);
                if (circuitItem != null)
                {
                    string copyText = "";
                    // 切り取りまたはコピー.
                    if (srcCell != null)
                    {
                        // As with main lines, the name comes from the source circuit looked up by
                        // ID at paste time.
                        var srcCircuitItem = boardManagementInfo.get_CircuitItem(srcCell.CircuitID);
                        if (srcCircuitItem != null) { copyText = srcCircuitItem.Name; }
                    }
                    // セルから貼り付け.
                    else if (PasteCell_IsEnabledString(@object)) { copyText = @object.ToString(); }
                    // 取得結果.
                    if (string.IsNullOrEmpty(copyText) == false)
                    {
                        // 名前の上書き.
                        if (overwriteName.Length != 0) { copyText = overwriteName; } // 上書き情報がある場合.
                        // 名前の変更.
                        circuitItem.Name = copyText;
                        // 表示の更新.
                        boardManagementPanel.TreeViewPanel.UpdateCircuitNode(circuitItem.ID);
                        // The existing circuit block is renamed and only its tree node is
                        // refreshed. The grid cell keeps the same cell object.
                        result = true;
                    }
                }
            }
            // セルから貼り付け.
            else
            {
                string copyText = "";
                // 切り取りまたはコピー.
                if (srcCell != null)
                {
                    // A missing source circuit leaves copyText empty, and then no circuit block is
                    // added.
                    var srcCircuitItem = boardManagementInfo.get_CircuitItem(srcCell.CircuitID);
                    if (srcCircuitItem != null) { copyText = srcCircuitItem.Name; }
                }
                // セルから貼り付け.
                else if (PasteCell_IsEnabledString(@object)) { copyText = @object.ToString(); }

                // An accepted value always creates a new circuit block here, even when a block
                // with that name exists.
                if (string.IsNullOrEmpty(copyText) == false)
                {
                    // 名前の上書き.
                    if (overwriteName.Length != 0) { copyText = overwriteName; } // 上書き情報がある場合.
                    // 回路行を求める.
                    var row = BoardManagementTable.Rows[dstRowIndex];
                    // 回路ブロックに追加.
                    var circuitItemID = boardManagementInfo.AddCircuitItem(copyText);
                    // The row is linked to the new circuit before its cell is read back, so the
                    // grid shows the cell the table now holds.
                    row.SetCellCircuit(info.ItemId, circuitItemID);
                    // 回路名を求めてセルに設定.
                    ElectricBoardManagementTableCell wkBase = null;
                    if (row.TryGetCell(info.ItemId, ref wkBase) != false)
                    {
                        // If TryGetCell fails, the grid cell keeps its old value although the
                        // circuit was added and linked.
                        cell.Value = wkBase;
                    }
                    // 表示更新.
                    boardManagementPanel.UpdateTreeView();
                    // The tree is rebuilt first so that the new circuit's node exists when it is
                    // expanded.
                    boardManagementPanel.TreeViewPanel.ExpandCircuit(circuitItemID);
                    result = true;
                }
            }
            // 負荷容量.
            UpdateLoadCapacityAllSumLabel();

            // The load-capacity refresh above runs on both branches, whether or not anything
            // changed. Only the missing-info return skips it.
            return result;
        }

        /// -------------------------------------------------------------------------------------------------
        private bool PasteCell_PasteCircuitType(int dstColumnIndex, int dstRowIndex, object @object)
        {
            // The cast is tried before the item info lookup, so an unconvertible object returns
            // false without touching grid or table.
            var cell = dataGridView.Rows[dstRowIndex].Cells[dstColumnIndex];
            // クリップボードに格納したセル情報を取得.
            ElectricCircuitType newValue = ElectricCircuitType.SingleCircuit;
            // Only a boxed ElectricCircuitType or a value that unboxes to it is accepted. Text
            // fails the cast and nothing is written.
            try { newValue = (ElectricCircuitType)@object; }
            catch(Exception) { return false; }

            // 貼り付け対象の情報を取得.
            var info = GetBoardItemInfo(dstColumnIndex);
            // No item info means the cast value is dropped and false is returned.
            if (info == null) { return false; }

            // The grid cell is written first, then the table row under info.ItemId. Both hold the
            // same enum value.
            cell.Value = newValue;
            BoardManagementTable.Rows[dstRowIndex].SetCellCircuitType(info.ItemId, newValue);
            // true means the circuit type was written to both grid and table.
            return true;
        }

        /// -------------------------------------------------------------------------------------------------
        private bool PasteCell_PasteCircuitNumberSubscript(int dstColumnIndex, int dstRowIndex, object @object)
        {
            // Unlike the block handlers, no block object is created or renamed. The text is stored
            // directly in the row.
            var cell = dataGridView.Rows[dstRowIndex].Cells[dstColumnIndex];

            // 貼り付け対象の情報を取得.
            var info = GetBoardItemInfo(dstColumnIndex);
            // The item info check comes before the text check, so a column without info rejects
            // every value.
            if (info == null) { return false; }
            // 書き込み可能な値であるか.
            if (PasteCell_IsEnabledString(@object) == false) { return false; }

            // Table and grid are both written with the same text so they stay in step without a
            // reload.
            BoardManagementTable.Rows[dstRowIndex].SetCellText(info.ItemId, @object.ToString());
            // The grid gets the same string as the table, so the two do not differ until the next
            // reload.
            cell.Value = @object.ToString();
            return true;
        }

        /// -------------------------------------------------------------------------------------------------
        private bool PasteCell_Paste(int dstColumnIndex, int dstRowIndex, object @object)
        {
            // Acts as the single entry point per cell for PasteCell and AutoFill's default case,
            // choosing the handler from the column's item type.
            var cell = dataGridView.Rows[dstRowIndex].Cells[dstColumnIndex];

            // Pasting into the new-row placeholder first adds a real grid row and a matching table
            // row, which keeps grid and table indexes aligned.
            if (cell.OwningRow.IsNewRow == true)
            {
                // 行追加.
                AddRow();
                // The placeholder row is turned into a real row before the item info check, so a
                // row is added even when the column has no item info.
                BoardManagementTable.AddRow(1);
            }
            var info = GetBoardItemInfo(dstColumnIndex);
            // With no item info, nothing is written, but true is still returned below.
            if (info != null)
            {
                // 幹線ブロック.
                if (info.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.MainLineName)
                {
                    // A null overwrite name makes the handler use the source block name or the
                    // pasted text unchanged.
                    PasteCell_PasteMainLineItem(dstColumnIndex, dstRowIndex, @object, null);
                }
                // 回路種類.
                else if (info.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.CircuitType)
                {
                    // The result is ignored here. A value that is not a circuit type still counts
                    // as pasted for PasteCell.
                    PasteCell_PasteCircuitType(dstColumnIndex, dstRowIndex, @object);
                }
                // 回路ブロック.
                else if (info.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.CircuitName)
                {
                    // Circuit blocks follow the same create-or-rename rules as main lines, without
                    // name deduplication.
                    PasteCell_PasteCircuitItem(dstColumnIndex, dstRowIndex, @object, null);
                }
                // 回路番号下付き文字.
                else if (info.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumberSubscript)
                {
                    // The subscript text is stored as is in both table and grid.
                    PasteCell_PasteCircuitNumberSubscript(dstColumnIndex, dstRowIndex, @object);
                }
                // 配電盤ブロック.
                else if (info.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.BoardName)
                {
                    // Board-name columns go to PasteCell_PasteBoardItem with the same arguments
                    // and null overwrite as the other block handlers.
                    PasteCell_PasteBoardItem(dstColumnIndex, dstRowIndex, @object, null);
                }
                // 貼り付けない項目以外.
                else if (((info.ItemType >= ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumber &&
                    info.ItemType <= ElectricBoardTypeSettingItemInfo.SystemItem.BreakerFrame) ||
                    (info.ItemType >= ElectricBoardTypeSettingItemInfo.SystemItem.ConnectedBoardName &&
                    info.ItemType <= ElectricBoardTypeSettingItemInfo.SystemItem.ConnectedCircuitName)) == false)
                {
                    // 書き込み可能な値であるか.
                    if (PasteCell_IsEnabledString(@object) == true)
                    {
                        // Reached only for item types outside the ranges
                        // CircuitNumber..BreakerFrame and
                        // ConnectedBoardName..ConnectedCircuitName. The check depends on the
                        // enum's declared order, so a new type placed inside either range is never
                        // written by this generic text branch.
                        BoardManagementTable.Rows[dstRowIndex].SetCellText(info.ItemId, @object.ToString());
                        // The grid cell receives the same string as the table, matching
                        // PasteCell_PasteCircuitNumberSubscript.
                        cell.Value = @object.ToString();
                    }
                }
            }
            // This always returns true, even when nothing was written, so the caller treats every
            // reached cell as pasted.
            return true;
        }

        /// <summary>
        ///  セル貼り付け.
        /// </summary>
        private void PasteCell()
        {
            // クリップボードからデータを取得.
            var iDataObject = Clipboard.GetDataObject();
            // An empty clipboard ends the paste with no change, no backup and no refresh.
            if (iDataObject == null) { return; }

            // A CopyCellDatas block is preferred over plain text when the clipboard holds both.
            var cellData = iDataObject.GetData(typeof(CopyCellDatas)) as CopyCellDatas;
            // Plain clipboard text becomes a 1x1 block, so the same fill path handles text and
            // copied cells.
            if (cellData == null)
            {
                // Other clipboard formats are ignored. Only a string is accepted as a fallback.
                var textData = iDataObject.GetData(typeof(string)) as string;
                if (textData == null) { return; }

                // クリップボードに格納した文字列をセル情報に切り替え.
                cellData = new CopyCellDatas();
                // One row holding one value, so both srcColumnCount and srcRowCount become 1 and
                // the value is repeated over the whole selection.
                cellData.DatasList.Add(new object[] { textData });
            }
            // DatasList[0] is read below for the source width, so an empty list has to stop here.
            if (cellData.DatasList.Count == 0) { return; }
            // データを反映する矩形領域を取得.
            var area = dataGridView.SelectedArea;
            // With no selected area nothing is pasted, and the backup and refresh steps below are
            // skipped.
            if (area.IsEmpty == false)
            {
                // クリップボードに格納したデータの矩形領域を取得.
                var srcColumnCount = cellData.DatasList[0].Length;
                // The width comes from the first row only. Later rows that are shorter are covered
                // by the per-row length check in the inner loop.
                var srcRowCount = cellData.DatasList.Count;
                // 対象エリア情報.
                var dstColumnIndex = area.ColumnIndex;
                var dstColumnCount = area.ColumnCount;
                var dstRowIndex = area.RowIndex;
                // The selected area is in grid coordinates, so rows and columns index dataGridView
                // and the table row at the same position.
                var dstRowCount = area.RowCount;
                // A single selected column or row grows to the clipboard's size. Example: 1x1
                // selected and 3x2 copied fills 3 rows by 2 columns from the selected cell.
                var copyColumnCount = (dstColumnCount == 1 ? srcColumnCount : dstColumnCount);
                var copyRowCount = (dstRowCount == 1 ? srcRowCount : dstRowCount);
                // 複数のセルにコピーするフラグ.
                bool pasteMultiColumn = (srcColumnCount == 1);
                // A source of one column or one row is repeated: index 0 is used for every target
                // column or row, so a single copied value fills every selected cell.
                bool pasteMultiRow = (srcRowCount == 1);
                // pasted records whether any cell changed. The backup and refresh steps after the
                // loops run only when it is true.
                bool pasted = false;
                // 縦方向にコピー.
                for (int rowIndex = dstRowIndex, i = -dstRowIndex, i2 = i + rowIndex; i2 < copyRowCount; ++rowIndex, ++i, i2 = i + rowIndex)
                {
                    // GridView.Rowsの範囲外のとき(IsNewRow列)はコピーを終了する.
                    if (rowIndex >= dataGridView.RowCount) { continue; }
                    // クリップボードのデータから貼り付けるデータを取得.
                    var srcRowIndex = (pasteMultiRow ? 0 : i2);
                    // クリップボードのデータから貼り付けるデータを取得.
                    if (srcRowIndex >= cellData.DatasList.Count) { continue; }
                    // 横方向にコピー.
                    for (int columnIndex = dstColumnIndex, j = -dstColumnIndex, j2 = j + columnIndex; j2 < copyColumnCount; ++columnIndex, ++j, j2 = j + columnIndex)
                    {
                        // GridView.Columnsの範囲外のときはコピーを終了する.
                        if (columnIndex >= dataGridView.ColumnCount) { continue; }
                        // クリップボードのデータから貼り付けるデータを取得.
                        var srcColumnIndex = (pasteMultiColumn ? 0 : j2);
                        // クリップボードのデータから貼り付けるデータを取得.
                        if (srcColumnIndex >= cellData.DatasList[srcRowIndex].Length) { continue; }
                        // Readonlyのとき貼り付けない.
                        if (dataGridView.Rows[rowIndex].Cells[columnIndex].ReadOnly == true) { continue; }

                        // 格納されている型を調べて潜入に合わせて書き込む.
                        var valueData = cellData.DatasList[srcRowIndex][srcColumnIndex];
                        // A null entry clears the target cell instead of pasting. It counts as a
                        // change only when ClearCell reports one.
                        if (valueData == null)
                        {
                            // A cleared cell sets pasted just like a written one, so the backup
                            // below also covers clears.
                            if (ClearCell(columnIndex, rowIndex) == true) { pasted = true; }
                            // The null entry is never passed to PasteCell_Paste, so no row is
                            // added for it on the placeholder row.
                            continue;
                        }
                        // BoardManagementInfoを反映.
                        if (typeof(ElectricBoardManagementTableCell).IsInstanceOfType(valueData) == true)
                        {
                            ((ElectricBoardManagementTableCell)valueData).SetBoardManagementInfo(boardManagementInfo);
                        }

                        // PasteCell_Paste returns true whenever it is reached, so any non-null
                        // entry that passes the range and read-only checks marks the paste as
                        // done.
                        if (PasteCell_Paste(columnIndex, rowIndex, valueData) == true) { pasted = true; }
                    }
                }
                // セルを更新する.
                if (pasted == true)
                {
                    // バックアップ更新.
                    boardManagementPanel.BackupBoardManagementInfo();
                    // 負荷容量.
                    UpdateLoadCapacityAllSumLabel();
                    // グループ化される配電盤の情報を更新する.
                    boardManagementPanel.ClassificationPanel.SetSelectedBoardClassificationID(boardClassificationID);
                    // A backup is taken before the load total and the selections are refreshed, so
                    // the stored state includes every cell written in this paste. The
                    // classification ID is set before the board ID.
                    boardManagementPanel.ClassificationPanel.SetSelectedBoardID(selectedBoardID, false);
                }
            }
        }

        #endregion

        /// -------------------------------------------------------------------------------------------------
        private bool AutoFill(int columnIndex, int rowIndex, int count, bool forward)
        {
            //　フッター行である時は処理しない.
            if (dataGridView.Rows[rowIndex].IsNewRow == true) { return false; }

            // オートフィル対象の値を探す.
            var valueData = dataGridView.Rows[rowIndex].Cells[columnIndex].Value;
            // tmpRow is the target for each step: rowIndex + 1 + i going forward, and rowIndex - 1
            // - i going backward. Example: rowIndex 5 and count 3 give rows 6, 7, 8 forward, or 4,
            // 3, 2 backward.
            int tmpRow;
            // result turns true once any target row reports a change, and then stays true.
            bool result = false;
            int i, j, j2;

            // 貼り付け対象の情報を取得.
            var info = GetBoardItemInfo(columnIndex);
            // Missing item info stops before any row is touched, for both the fill and the clear
            // path.
            if (info == null) { return false; }

            // A non-null source value is copied into the target rows. A null source clears them
            // instead.
            if (valueData != null)
            {
                // カンマよる数値自動入力の予測.
                string[] name = ElectricWireManagementDialog.GetAutoFillValues(valueData.ToString(), count, forward);
                // name holds one predicted value per step, indexed by i. The block-name cases
                // below read name[i], so the array needs at least count entries.
                bool paste = false;

                // A count of zero or less writes nothing and returns false.
                if (0 < count)
                {
                    // 上に向かう場合.
                    // 下に向かう場合.
                    for (i = 0, j = rowIndex - 1, j2 = rowIndex + 1; i < count; ++i, --j)
                    {
                        if (forward == true) { tmpRow = j2 + i; }
                        else { tmpRow = j; }

                        // 挿入したブロック行は入力しない.
                        if (dataGridView.Rows[tmpRow].IsNewRow == true) { continue; }

                        // 格納されている型を調べて潜入に合わせて書き込む.
                        switch (info.ItemType)
                        {
                            // 幹線ブロック.
                            case ElectricBoardTypeSettingItemInfo.SystemItem.MainLineName:
                                // Only the block-name columns use the predicted name. Other types
                                // repeat the source value.
                                paste = PasteCell_PasteMainLineItem(columnIndex, tmpRow, valueData, name[i]);
                                // The predicted name is passed as the overwrite, so each row's
                                // block gets name[i] instead of the source block's name. Duplicate
                                // main-line names still get a numbered suffix.
                                break;
                            // 回路種類.
                            case ElectricBoardTypeSettingItemInfo.SystemItem.CircuitType:
                                // Every target row receives the same circuit type as the source
                                // cell.
                                paste = PasteCell_PasteCircuitType(columnIndex, tmpRow, valueData);
                                break;
                            // 回路ブロック.
                            case ElectricBoardTypeSettingItemInfo.SystemItem.CircuitName:
                                // Each row gets a new circuit block, or its existing circuit is
                                // renamed, using the predicted name for that step.
                                paste = PasteCell_PasteCircuitItem(columnIndex, tmpRow, valueData, name[i]);
                                break;
                            // 回路番号下付き文字.
                            case ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumberSubscript:
                                paste = PasteCell_PasteCircuitNumberSubscript(columnIndex, tmpRow, valueData);
                                // The subscript is copied unchanged. No predicted value is used
                                // for this column.
                                break;
                            // 配電盤ブロック.
                            case ElectricBoardTypeSettingItemInfo.SystemItem.BoardName:
                                // Board blocks take the predicted name the same way as main-line
                                // and circuit blocks.
                                paste = PasteCell_PasteBoardItem(columnIndex, tmpRow, valueData, name[i]);
                                break;
                            // Other types are sent through PasteCell_Paste, which returns true,
                            // unless they fall in the two excluded ranges, where paste keeps its
                            // previous value.
                            default:
                                // 貼り付けない項目.
                                if ((info.ItemType >= ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumber &&
                                    info.ItemType <= ElectricBoardTypeSettingItemInfo.SystemItem.BreakerFrame) ||
                                    (info.ItemType >= ElectricBoardTypeSettingItemInfo.SystemItem.ConnectedBoardName &&
                                    info.ItemType <= ElectricBoardTypeSettingItemInfo.SystemItem.ConnectedCircuitName)) { break; }
                                // PasteCell_Paste checks the item type again and reaches its
                                // generic text branch for these columns.
                                paste = PasteCell_Paste(columnIndex, tmpRow, valueData);
                                break;
                        }

                        if (paste == false)
                        {
                            result = result;
                        }
                        else
                        {
                            // One successful row is enough for AutoFill to report a change.
                            result = true;
                        }
                    }
                }
            }
            // 値がない場合.
            else
            {
                // 上に向かう場合.
                // 下に向かう場合.
                for (i = 0, j = rowIndex - 1, j2 = rowIndex + 1; i < count; ++i, --j)
                {
                    // Same row mapping as the fill loop above, so the same rows are cleared as
                    // would have been filled.
                    if (forward == true) { tmpRow = j2 + i; }
                    else { tmpRow = j; }

                    // 挿入したブロック行は入力しない.
                    if (dataGridView.Rows[tmpRow].IsNewRow == true) { continue; }

                    // A cleared row counts only when ClearCell reports that something changed.
                    if (ClearCell(columnIndex, tmpRow) == false) { result = result; }
                    else { result = true; }
                }

            }
            // The caller gets true only if at least one row was written or cleared.
            return result;
        }

        /// -------------------------------------------------------------------------------------------------
        /// <summary>
        /// 行追加
        /// </summary>
        private void InsertRows(bool showDialog)
        
        {
            // The table is read once and reused. A null table stops before any dialog is shown.
            var tableData = BoardManagementTable;
            if (tableData == null) { return; }
            // 選択されていない.
            if (dataGridView.SelectedCells.Count == 0) { return; }
            // Defaults to one row so the dialog-less path inserts exactly one.
            var addDialog = new BoardManagementTableRowAddDialog();
            // Without the dialog, this default of one row is what gets inserted per selected row.
            addDialog.RowCount = 1;
            if (showDialog == true)
            {
                // Cancelling the dialog leaves grid, table and selection unchanged.
                if (ModalDialog.Show(addDialog) != DialogResult.OK) { return; }
            }
            // A row count of zero from the dialog inserts nothing and makes no backup.
            if (addDialog.RowCount == 0) { return; }

            // 行の情報.
            var rowIndexList = new List<int>();

            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                // Several selected cells in one row add that row only once.
                if (rowIndexList.Contains(cell.RowIndex) == false) { rowIndexList.Add(cell.RowIndex); }
            }
            if (rowIndexList.Count == 0) { return; }
            // After the ascending sort, index 0 is the topmost selected row, which is the one kept
            // when the dialog is used.
            rowIndexList.Sort();

            // ダイアログ表示の場合は一つだけ.
            if (showDialog == true && rowIndexList.Count >= 2)
            {
                // 最初の一つだけ.
                do
                {
                    // Removing index 1 repeatedly leaves only the smallest row index. Example:
                    // rows 2, 5 and 7 selected with the dialog leave only row 2.
                    rowIndexList.RemoveAt(1);
                } while (rowIndexList.Count >= 2);
            }

            // 選択解除.
            dataGridView.ClearSelection();

            // Ensures CurrentCell is moved only once, even when several rows are inserted.
            bool isSetCell = false;
            // 行数追加.
            for (int i = rowIndexList.Count - 1; i >= 0; --i)
            {
                // Iterating from the largest index down means an insertion at a lower row never
                // shifts a row still to be processed. Example: rows 2 and 5 without the dialog get
                // one row each, first at 5 and then at 2.
                var rowIndex = rowIndexList[i];

                // 表示行追加.
                for (int j = 0; j < addDialog.RowCount; ++j)
                {
                    // Each pass inserts one grid row and then one table row at the same index,
                    // which keeps grid and table rows aligned.
                    InsertRow(rowIndex);
                    if (isSetCell == false)
                    {
                        // The current cell is set only once, at the first inserted row.
                        dataGridView.CurrentCell = dataGridView.Rows[rowIndex].Cells[0];
                        // Because of the descending loop, the current cell ends up in the first
                        // column of the largest selected row.
                        isSetCell = true;
                    }

                    // ブロックも選択.
                    foreach (DataGridViewCell cell in dataGridView.Rows[rowIndex].Cells)
                    {
                        // The selection was cleared before the loop, so afterwards it holds only
                        // the cells selected here at each insert position.
                        cell.Selected = true;
                    }

                    // データテーブルの行追加.
                    tableData.InsertRow(rowIndex, 1);
                }
            }
            // The grid is repainted once after all insertions, and then the backup records the
            // result.
            dataGridView.Invalidate();
            // バックアップ更新.
            boardManagementPanel.BackupBoardManagementInfo();
        }

        /// -------------------------------------------------------------------------------------------------
        private void DeleteRow()
        {
            // 削除データが存在しない.
            if (BoardManagementTable == null) { return; }
            // 選択されていない.
            if (dataGridView.SelectedCells.Count == 0) { return; }

            // 削除する行のインデックスを求める.
            List<int> rowIndexList = new List<int>();
            // Row indexes are collected in SelectedCells order. DeleteRows sorts them, so no order
            // is needed here.
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                // Duplicate rows from several selected cells in one row are kept out, so no index
                // is removed twice.
                if (rowIndexList.Contains(cell.RowIndex) == false) { rowIndexList.Add(cell.RowIndex); }
            }
            // 項目も削除するか.
            var removeItem = false;
            // With this selectedBoardID the underlying items are removed too, not only the rows.
            if (selectedBoardID == 0x80000000) { removeItem = true; }
            // 行削除.
            if (DeleteRows(rowIndexList, removeItem) == true)
            {
                // 配電盤ツリービュー更新.
                boardManagementPanel.UpdateTreeView();
                // バックアップ更新.
                boardManagementPanel.BackupBoardManagementInfo();
            }
        }

        /// -------------------------------------------------------------------------------------------------
        private bool DeleteRows(List<int> indexList, bool removeItem)
        {
            // A null table returns false, so DeleteRow skips the tree refresh and the backup.
            var dataTable = BoardManagementTable;
            if (dataTable == null) { return false; }
            // Descending order lets rows be removed one by one without shifting the indexes still
            // to be removed.
            indexList.Sort();
            // After sorting and reversing, the list is in descending order, which the placeholder
            // check below relies on.
            indexList.Reverse();
            // An empty index list deletes nothing and returns false.
            if (indexList.Count == 0) { return false; }

            // フッター行の場合は削除しない.
            if (dataGridView.Rows[indexList[0]].IsNewRow == true) { indexList.RemoveAt(0); }
            // 削除可能な範囲か.
            if (dataTable.EnabledRemoveRows(indexList.ToArray()) == false) { return false; }

            // リンクしている行は削除しない.
            if (selectedBoardID == 0x80000000)
            {
                // The linked-row exclusion runs only for this selectedBoardID. For any other
                // board, the list goes to RemoveRows unfiltered.
                for (int i = 0; i < indexList.Count; ++i)
                {
                    // 配電盤ブロック情報取得.
                    uint boardID = 0;
                    // Rows with no board ID, or whose board item is not found, stay in the list
                    // and are deleted.
                    if (dataTable.Rows[indexList[i]].TryGetBoardID(ref boardID) == true)
                    {
                        ElectricBoardManagementInfoBoardItem boardItem = null;
                        if (boardManagementInfo.TryGetBoardItem(boardID, ref boardItem) == true)
                        {
                            // A board item linked to an entity keeps its row. Its index is removed
                            // from the list, so the table and grid removals below both skip it.
                            if (boardItem.IsLinkEntity() == true)
                            {
                                // リンク行を削除しない.
                                indexList.RemoveAt(i);
                                // Steps back after RemoveAt so the element that moved into slot i
                                // is still checked.
                                i -= 1;
                                continue;
                            }
                        }
                    }
                }
            }

            // A failed table removal returns true and leaves the grid untouched. The caller then
            // still refreshes the tree and backup.
            if (dataTable.RemoveRows(indexList.ToArray(), removeItem) == false) { return true; }
            foreach (var index in indexList)
            {
                // The grid removal follows the same descending list used for the table, after the
                // table removal succeeded, so each index still refers to its original row.
                dataGridView.Rows.RemoveAt(index);
            }
            // true here means both table and grid removals ran.
            return true;
        }

        #region セルイベント.

        /// -------------------------------------------------------------------------------------------------
        private void OnChangedCell(object value, DataGridViewCell cell, ElectricBoardTypeSettingItemInfo itemInfo)
        {
            // 回路編号が変更.
            if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.CircuitNumberSubscript)
            {
                // A null value is treated as an empty subscript when compared with the default.
                string circuitNumber = "";
                if (value != null) { circuitNumber = (string)value; }

                uint circuitItemID = 0;
                // A row without a circuit ID, or whose circuit is not found, leaves every
                // circuit's backup fields unchanged.
                if (BoardManagementTable.Rows[cell.RowIndex].TryGetCircuitID(ref circuitItemID) == true)
                {
                    // 回路情報取得.
                    var circuitItem = boardManagementInfo.get_CircuitItem(circuitItemID);
                    if (circuitItem != null)
                    {
                        string defaultCircuitNumber = null;
                        // 回路ブロックで設定されている値.
                        if (boardManagementPanel.TryGetDefaultCircuitSubscript(circuitItem.ID, ref defaultCircuitNumber) == false) { return; }
                        if (circuitItem.MachineEntityList.Count < 1) { return; }
                        // 回路ブロックで設定されている値と異なる場合は更新確認.
                        if (StringConvert.IsEqualString(defaultCircuitNumber, circuitNumber) == false)
                        {
                            // The yes/no question is shown only when the edited subscript differs
                            // from the circuit block's default.
                            if (ValleLia.Application.MessageBox.ShowInformationYesNo("是否修改图纸中布置的对象的回路编号下标？", "配电盘管理") == DialogResult.Yes)
                            {
                                // On Yes, the previous default is stored as a backup and flagged.
                                // On No, or when the value equals the default, the backup is
                                // cleared.
                                circuitItem.BackupCircuitSubscript = defaultCircuitNumber;
                                // The backup holds the default from before the edit, paired with a
                                // true flag.
                                circuitItem.IsBackupCircuitSubscript = true;
                            }
                            else
                            {
                                circuitItem.BackupCircuitSubscript = "";
                                circuitItem.IsBackupCircuitSubscript = false;
                            }
                        }
                        else
                        {
                            circuitItem.BackupCircuitSubscript = "";
                            circuitItem.IsBackupCircuitSubscript = false;
                        }
                    }
                }
            }
            else if (itemInfo.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.CircuitType) // 回路種類が変更.
            {
                // Starts from SingleCircuit so a failed cast below leaves a defined value.
                ElectricCircuitType circuitType = ElectricCircuitType.SingleCircuit;
                // A value that does not cast falls back to SingleCircuit instead of throwing.
                try { circuitType = (ElectricCircuitType)value; }
                catch (Exception) { circuitType = ElectricCircuitType.SingleCircuit; }

                uint circuitItemID = 0;
                // Same lookup as for the subscript. A row with no circuit, or an unknown circuit
                // ID, changes nothing.
                if (BoardManagementTable.Rows[cell.RowIndex].TryGetCircuitID(ref circuitItemID) == true)
                {
                    // 回路情報取得.
                    var circuititem = boardManagementInfo.get_CircuitItem(circuitItemID);
                    if (circuititem != null)
                    {
                        // 回路ブロックで設定されている値.
                        ElectricCircuitType defaultCircuitType = ElectricCircuitType.SingleCircuit;
                        // No default type, or a circuit without machine entities, ends the handler
                        // with no backup change.
                        if (boardManagementPanel.TryGetDefaultCircuitType(circuititem.ID, ref defaultCircuitType) == false) { return; }
                        if (circuititem.MachineEntityList.Count < 1) { return; }
                        // 回路ブロックで設定されている値と異なる場合は更新確認.
                        if (circuitType != defaultCircuitType)
                        {
                            // Circuit types are compared by enum value, and the question is asked
                            // only when they differ.
                            if (ValleLia.Application.MessageBox.ShowInformationYesNo("是否修改图纸中布置的对象的回路种类？", "配电盘管理") == DialogResult.Yes)
                            {
                                circuititem.BackupCircuitType = defaultCircuitType;
                                circuititem.IsBackupCircuitType = true;
                            }
                            else
                            {
                                // SingleCircuit is stored as the neutral backup value whenever the
                                // flag is false.
                                circuititem.BackupCircuitType = ElectricCircuitType.SingleCircuit;
                                circuititem.IsBackupCircuitType = false;
                            }
                        }
                        else
                        {
                            circuititem.BackupCircuitType = ElectricCircuitType.SingleCircuit;
                            circuititem.IsBackupCircuitType = false;
                        }
                    }
                }
            }
        }

        #endregion

        /// -------------------------------------------------------------------------------------------------
        public void UpdateBoardManagementInfo() { SetTableDataGridView(selectedBoardID); }

        /// -------------------------------------------------------------------------------------------------
        public void UpdateLoadCapacityAllSumLabel()
        {
            // With no table loaded, the label keeps whatever text it had.
            var table = BoardManagementTable;
            if (table == null) { return; }

            // The board item supplies the column layout that decides which load-capacity columns
            // exist.
            var item = boardManagementInfo.get_BoardItem(selectedBoardID);
            if (item == null) { return; }

            // [単位]がkW列, kVA列の時だけ.

            ElectricBoardTypeSettingItemInfo info = null;

            // Prefers the 1kVA column and falls back to the 2kVA one. Only the fallback's values
            // are divided by 1000 and rounded to 3 places, so that column appears to hold VA.
            // Example: 1500 is added as 1.5.
            bool kVA = item.BoardTypeSettingTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacity1kVA, ref info);
            // k2VA is looked up only when the 1kVA column is absent, so at most one kVA column is
            // summed.
            bool k2VA = false;
            if (kVA == false)
            {
                k2VA = item.BoardTypeSettingTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacity2kVA, ref info);
            }
            double sumVA = 0;
            if (kVA == true || k2VA == true)
            {
                for (int i = 0; i < table.Rows.Count; ++i)
                {
                    bool wkResult = false;
                    double value = GetLoadCapacityByItem(info, i, out wkResult);
                    // The division depends on kVA being false, which here means the value came
                    // from the fallback column.
                    if (kVA == false) { value = Calc.Round(value / 1000.0, 3); }
                    sumVA += value;
                }
            }

            // The info chosen here overwrites the kVA one, which is safe only because the kVA sum
            // is already complete.
            bool kW = item.BoardTypeSettingTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacity1kW, ref info);
            // As with kVA, the 2kW column is looked up only when there is no 1kW column.
            bool k2W = false;
            if (kW == false)
            {
                k2W = item.BoardTypeSettingTypeInfo.TryGetItemInfo(ElectricBoardTypeSettingItemInfo.SystemItem.LoadCapacity2kW, ref info);
            }
            double sumW = 0;
            if (kW == true || k2W == true)
            {
                for (int i = 0; i < table.Rows.Count; ++i)
                {
                    bool wkResult = false;
                    double value = GetLoadCapacityByItem(info, i, out wkResult);
                    // Example: a value of 2500 from the fallback kW column is added as 2.5.
                    if (kW == false) { value = Calc.Round(value / 1000.0, 3); }
                    sumW += value;
                }
            }

            // 対象列がない, どちらの場合も合計無し.
            if (kVA == false && k2VA == false && kW == false && k2W == false)
            {
                // With none of the four columns present, the label is emptied and the help icon
                // hidden.
                totalCapacityLabel.Text = "";
                totalHelpIcon.Visible = false;
            }
            else
            {
                // Both totals share one label, separated by "、" when both kinds of column exist.
                totalCapacityLabel.Text = "合计 ";

                if (kVA == true || k2VA == true)
                {
                    double wkValue = sumVA;
                    string wkString = wkValue.ToString();
                    // double.ToString never returns empty, so "0" is only a guard. A zero sum
                    // already prints "0".
                    if (string.IsNullOrEmpty(wkString) == true) { wkString = "0"; }
                    // Example: kVA rows summing to 3.5 and kW rows summing to 2 give "合计 3.5 kVA、2
                    // kW".
                    totalCapacityLabel.Text += wkString + " kVA";
                }

                if (kW == true || k2W == true)
                {
                    if (kVA == true || k2VA == true) { totalCapacityLabel.Text += "、"; }
                    double wkValue = sumW;
                    string wkString = wkValue.ToString();
                    if (string.IsNullOrEmpty(wkString) == true) { wkString = "0"; }
                    totalCapacityLabel.Text += wkString + " kW";
                }

                // The help icon is shown whenever at least one total is displayed.
                totalHelpIcon.Visible = true;
            }
            // The grid is repainted after the label update, even when the label did not change.
            dataGridView.Invalidate();
        }

        /// -------------------------------------------------------------------------------------------------
        public void SetFlushUpdateButtonEnabled(bool enabled) { flushUpdateButton.Enabled = enabled; }

        /// -------------------------------------------------------------------------------------------------
        public void CallKeyDown(KeyEventArgs e)
        {
            // 閲覧モードの時は処理しない.
            if (viewerMode == true) { return; }
            // セル編集中は処理しない.
            if (dataGridView.IsCurrentCellInEditMode == true) { return; }

            // Delete.
            if (e.KeyCode == Keys.Delete)
            {
                // シフトキーを押しているか.
                if (e.Shift == true) { ClearCell(true); }
                else { ClearCell(); }

                // Both Delete and Shift+Delete are marked handled, so the key is not processed
                // further. Because Delete is checked first, Ctrl+Delete clears cells too.
                e.Handled = true;
            }
            else if (e.Control == true)
            {
                // Ctrlキー + C.
                if (e.KeyCode == Keys.C) { CopyCell(); e.Handled = true; }
                // Ctrlキー + V.
                else if (e.KeyCode == Keys.V) { PasteCell(); e.Handled = true; }
                // Ctrlキー + Z.
                else if (e.KeyCode == Keys.Z) { boardManagementPanel.UndoBoardManagementInfo(); e.Handled = true; }
                // Ctrlキー + Y.
                else if (e.KeyCode == Keys.Y) { boardManagementPanel.RedoBoardManagementInfo(); e.Handled = true; }
            }
        }
    }
}
