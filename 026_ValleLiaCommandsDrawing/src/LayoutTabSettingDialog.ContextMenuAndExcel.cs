/*
 * Drives the layout/view list dialog's row drag-and-drop, its right-click and split-button menu,
 * and its Excel export, with each grid row's Tag holding an ItemData for a group, layout or
 * viewport. Before a move, dataGridView_RowsMoveInsert widens the moved rows to each selected
 * group or layout plus the rows under it, and may send the drop to the end of the grid. After the
 * move, dataGridView_RowsMoveInserted trims the selection, expands a group and pulls the grid back
 * in through UpdateDataGridItemDatas. Menu commands first confirm through IsDialogCloseOK, which
 * compares the grid with backupItems, then set contextMenuCommand (and for some commands
 * selectedItems) and close with DialogResult.OK. The export asks for a path, opens an xlsx
 * template, fills its list sheet through the two SetViewportInfo overloads while stepping the
 * shared progress bar, and saves the result as a new file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using System.ComponentModel;
using ValleLia.Entities.General;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Entities.Drawing;
using SpreadsheetGear;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing {
    /// <summary>
    /// レイアウト・ビューを選択するダイアログです。
    /// </summary>
    public partial class LayoutTabSettingDialog : System.Windows.Forms.Form {

        /// <summary>
        /// ビューの縮尺と基準点。
        /// </summary>
        public class ViewRangeSizeF {

            /// <summary>
            /// 表示範囲の左下のレイアウト左下からの相対位置X座標
            /// </summary>
            public float OffsetX;

            /// <summary>
            /// 表示範囲の左下のレイアウト左下からの相対位置Y座標
            /// </summary>
            public float OffsetY;

            /// <summary>
            /// 同一内容のオブジェクトを生成します。
            /// </summary>
            /// <returns>コピーしたビュー縮尺情報です。</returns>
            public ViewRangeSizeF Clone() {
                // Returns an independent copy with both offsets copied, so changing the copy's
                // OffsetX or OffsetY leaves this instance unchanged.
                ViewRangeSizeF viewrangeF = new ViewRangeSizeF();
                viewrangeF.OffsetX = OffsetX;
                viewrangeF.OffsetY = OffsetY;
                return viewrangeF;
            }

        }

        /// <summary>
        /// レイアウト・ビュー選択一覧のデータ。
        /// </summary>
        public class ItemData {
            /// <summary>
            /// データ名です。
            /// </summary>
            public string Name;

            /// <summary>
            /// 同一内容のオブジェクトを生成します。
            /// </summary>
            /// <returns>コピーした選択一覧データです。</returns>
            public virtual ItemData Clone() {
                // Builds a new base instance and fills it through the virtual Copy; derived types
                // override Clone to create their own type first, as LayoutGroupData does below, so
                // the Copy matching the runtime type does the filling.
                ItemData data = new ItemData();
                data.Copy(this);
                return data;
            }

            /// <summary>
            /// データをコピーします。
            /// </summary>
            /// <param name="sourceData">コピー元データです。</param>
            public virtual void Copy(ItemData sourceData) {
                // Only Name is copied at this level; fields added by derived types are copied only
                // by their own Copy overrides.
                Name = sourceData.Name;
            }

            /// <summary>
            /// 渡されたデータと内容が異なるかどうかを判定します。
            /// </summary>
            /// <param name="checkData">比較するデータです。</param>
            /// <returns>内容が異なる場合はtrueを返し、
            /// 内容が同じ場合はfalseを返します。</returns>
            public virtual bool IsChange(ItemData checkData) {
                // The base comparison uses Name only, with the ordinal, case-sensitive string
                // inequality. IsDialogCloseOK calls this once per row, so an override decides
                // which other fields count as an edit.
                bool changed = Name != checkData.Name;

                // GC.KeepAlive keeps this instance reachable until this point; the same call ends
                // most methods in this file and has no effect on any result.
                GC.KeepAlive(this);
                return changed;
            }

            /// <summary>
            /// レイアウトグループ・データかどうかを判定します。
            /// </summary>
            /// <returns>レイアウトグループ・データの場合はtrueを返し、
            /// レイアウトグループ・データでない場合はfalseを返します。</returns>
            public bool IsLayoutGroupData() {
                // Uses the is operator, so the check is also true for any subclass of
                // LayoutGroupData; the same holds for the two checks below.
                return this is LayoutGroupData;
            }

            /// <summary>
            /// レイアウト・データかどうかを判定します。
            /// </summary>
            /// <returns>レイアウト・データの場合はtrueを返し、
            /// レイアウト・データでない場合はfalseを返します。</returns>
            public bool IsLayoutData() {
                return this is LayoutData;
            }

            /// <summary>
            /// ビューポート・データかどうかを判定します。
            /// </summary>
            /// <returns>ビューポート・データの場合はtrueを返し、
            /// ビューポート・データでない場合はfalseを返します。</returns>
            public bool IsViewportData() {
                return this is ViewportData;
            }
        }

        /// <summary>
        /// レイアウトグループのデータ。
        /// </summary>
        public partial class LayoutGroupData : ItemData {
            /// <summary>
            /// 折り畳みの状態です。折り畳みされている場合はtrueです。
            /// </summary>
            public bool Collapse;

            /// <summary>
            /// 同一内容のオブジェクトを生成します。
            /// </summary>
            /// <returns>コピーしたレイアウトグループ・データです。</returns>
            public override ItemData Clone() {
                // Creates a LayoutGroupData rather than a base ItemData, then relies on the
                // virtual Copy so that the Copy chosen by the runtime type fills the new object.
                LayoutGroupData data = new LayoutGroupData();
                data.Copy(this);
                return data;
            }
        }

        // 行の並べ替え通知
        private void dataGridView_RowsMoveInsert(object sender, DataGridViewRowsMoveInsertEventArgs e) {
            // Runs before rows move. It replaces e.RowIndexes with each selected group or layout
            // row plus the rows that follow it, so the block moves as one, and may move
            // e.TargetRowIndex to the end. Example: a group at row 3, views at 4 and 5, and the
            // next group at 6 give rows 3, 4 and 5. A selected row that is neither group nor
            // layout data adds nothing to the list.
            int targetRowIndex = e.TargetRowIndex;

            // 挿入先は、別のレイアウト情報のビューの場所には挿入できない
            List<int> okTargetRowIndexes = new List<int>();
            int rowIndex, groupRowIndex;
            foreach (int selectRowIndex in e.RowIndexes) {
                ItemData itemData = (ItemData)dataGridView.Rows[selectRowIndex].Tag;
                if (itemData is LayoutTabSettingDialog.LayoutGroupData) {
                    // 移動元がグループ情報の場合

                    // 現在選択中のグループの後にあるビューの数をカウント
                    int groupCount = 0;
                    // Walks forward from the row after the group until the next group row or the
                    // end of the grid; every row passed, whether layout or viewport, counts toward
                    // the group's block.
                    rowIndex = selectRowIndex + 1;
                    if (rowIndex < dataGridView.Rows.Count) {
                        do {
                            if (dataGridView.Rows[rowIndex].Tag is LayoutTabSettingDialog.LayoutGroupData) {
                                break;
                            }
                            ++groupCount;
                            ++rowIndex;
                        } while (rowIndex < dataGridView.Rows.Count);
                    }
                    // 選択中のグループの現在の行から、そのグループに属しているビュー行に
                    // 挿入可能とする
                    for (groupRowIndex = 0; groupRowIndex < groupCount + 1; ++groupRowIndex) {
                        // Adds the group row itself at offset 0, then its groupCount following
                        // rows.
                        okTargetRowIndexes.Add(groupRowIndex + selectRowIndex);
                    }

                    // No redirect is made when the drop is past the last row, or when it goes to
                    // the upper side of the target.
                    if (targetRowIndex >= dataGridView.RowCount
                        || !e.DropToLower) {
                        continue;
                    }

                    // The redirect applies only when the row above the target is a group row and
                    // GetNextVisibleIndex(targetRowIndex) returns -1; otherwise the original
                    // target stays.
                    if (!(dataGridView.Rows[targetRowIndex - 1].Tag is LayoutTabSettingDialog.LayoutGroupData)
                        || GetNextVisibleIndex(targetRowIndex) != -1) {
                        continue;
                    }

                    // 移動先のひとつ上がグループ情報の場合、
                    // 移動先を末尾にする
                    groupRowIndex = targetRowIndex + 1;
                    // This loop always ends with groupRowIndex equal to Rows.Count. With 10 rows
                    // and target 7 it counts 8, 9 and 10; with target 9 it starts at 10 and skips
                    // the loop. The drop therefore goes to the end of the grid.
                    if (groupRowIndex < dataGridView.Rows.Count) {
                        do {
                            ++groupRowIndex;
                        } while (groupRowIndex < dataGridView.Rows.Count);
                    }
                    e.TargetRowIndex = groupRowIndex;
                }
                else if (itemData is LayoutTabSettingDialog.LayoutData) {
                    // 移動元がレイアウト情報の場合

                    // 現在選択中のレイアウトの後にあるビューの数をカウント
                    int layoutCount = 0;
                    // Same walk as for groups, but it stops at the next layout row as well as at
                    // the next group row, so a layout's block holds only the rows up to its next
                    // sibling layout.
                    rowIndex = selectRowIndex + 1;
                    if (rowIndex < dataGridView.Rows.Count) {
                        do {
                            ItemData getItemData = (ItemData)dataGridView.Rows[rowIndex].Tag;
                            if (getItemData is LayoutData) {
                                break;
                            }
                            if (getItemData is LayoutGroupData) {
                                break;
                            }
                            ++layoutCount;
                            ++rowIndex;
                        } while (rowIndex < dataGridView.Rows.Count);
                    }
                    // 選択中のレイアウトの現在の行から、そのレイアウトに属しているビュー行に
                    // 挿入可能とする
                    for (groupRowIndex = 0; groupRowIndex < layoutCount + 1; ++groupRowIndex) {
                        okTargetRowIndexes.Add(groupRowIndex + selectRowIndex);
                    }

                    if (targetRowIndex >= dataGridView.RowCount
                        || !e.DropToLower) {
                        continue;
                    }

                    // Unlike the group branch, the redirect here also applies when the row above
                    // the target is a layout row, not only a group row.
                    ItemData aboveItemData = (ItemData)dataGridView.Rows[targetRowIndex - 1].Tag;
                    if (!(aboveItemData is LayoutData)
                        && !(aboveItemData is LayoutGroupData)) {
                        continue;
                    }
                    if (this.GetNextVisibleIndex(targetRowIndex) != -1) {
                        continue;
                    }

                    // 移動先のひとつ上がレイアウト情報の場合、
                    // 移動先を末尾にする
                    rowIndex = targetRowIndex + 1;
                    // As in the group branch, rowIndex ends equal to Rows.Count, so the drop goes
                    // to the end of the grid.
                    if (rowIndex < dataGridView.Rows.Count) {
                        do {
                            ++rowIndex;
                        } while (rowIndex < dataGridView.Rows.Count);
                    }
                    e.TargetRowIndex = rowIndex;
                }
            }

            e.RowIndexes = okTargetRowIndexes.ToArray();

            GC.KeepAlive(this);
        }

        // 行の並べ替えイベント
        private void dataGridView_RowsMoveInserted(object sender, DataGridViewRowsMoveInsertEventArgs e) {
            // Runs after the move. The group count is read from the selection as the move left it,
            // and it decides which kind of row stays selected.
            int selectedGroupCount = GetSelectedGroupCount();

            // グループ化していた場合
            if (selectedGroupCount > 0) {
                // グループ行以外の選択を解除
                for (int rowIndex = 0; rowIndex < dataGridView.Rows.Count; ++rowIndex) {
                    // After a group move, only the moved group rows stay selected; the rows
                    // carried along with them are deselected.
                    if (!(dataGridView.Rows[rowIndex].Tag is LayoutTabSettingDialog.LayoutGroupData)) {
                        dataGridView.Rows[rowIndex].Selected = false;
                    }
                }
            }

            // グループ化していない場合
            if (selectedGroupCount == 0) {
                // 挿入先行を探す
                int movedRowGroupIndex = -1;
                // Tracks the most recent group row at or above each row, so at the first selected
                // row it holds that row's owning group. If no group row comes before it, -1 is
                // passed to GroupExpand.
                for (int rowIndex = 0; rowIndex < dataGridView.Rows.Count; ++rowIndex) {
                    movedRowGroupIndex =
                        dataGridView.Rows[rowIndex].Tag is LayoutTabSettingDialog.LayoutGroupData ?
                        rowIndex : movedRowGroupIndex;

                    if (dataGridView.Rows[rowIndex].Selected) {
                        // 挿入したグループ行を展開する
                        GroupExpand(movedRowGroupIndex, true);
                        // Stops at the first selected row, so only one group is expanded even when
                        // the moved rows span several groups.
                        break;
                    }
                }

                // レイアウト行以外の選択を解除
                for (int rowIndex = 0; rowIndex < dataGridView.Rows.Count; ++rowIndex) {
                    // After a layout move, only layout rows stay selected, and the viewport rows
                    // that moved with them are deselected.
                    if (!(dataGridView.Rows[rowIndex].Tag is LayoutTabSettingDialog.LayoutData)) {
                        dataGridView.Rows[rowIndex].Selected = false;
                    }
                }
            }

            // 変更したデータを取り込む
            UpdateDataGridItemDatas();
        }

        /// <summary>
        /// マウスクリックイベントを処理します。
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクトです。</param>
        /// <param name="e">マウスによるイベントの情報です。</param>
        private void DataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e) {
            // The do/while(false) only provides break as an early exit; the body runs once.
            do {
                // Header clicks report a negative row index and are ignored here.
                if (e.RowIndex < 0 || e.RowIndex >= this.dataGridView.Rows.Count) {
                    GC.KeepAlive(this);
                    break;
                }

                // 右クリック以外は、抜ける
                if (e.Button != MouseButtons.Right) {
                    GC.KeepAlive(this);
                    break;
                }

                // MousePosition is in screen coordinates. Converting it to grid client coordinates
                // opens the menu at the pointer, wherever the cell lies.
                System.Drawing.Point pos = MousePosition;
                pos = dataGridView.PointToClient(pos);
                dataGridViewContextMenuStrip.Show(dataGridView, pos);
                GC.KeepAlive(this);
            } while (false);
        }

        /// <summary>
        /// 右クリックメニュー表示開始時の処理です。
        /// </summary>
        private void DataGridViewContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
            // 選択状態の確認
            int selectedGroupCount = GetSelectedGroupCount();
            // The three counts pick one of three menu states. Layout rows alone enable only
            // properties. Viewport rows alone enable view-only selection and properties, plus the
            // common top plane item when a selected viewport has CommonTopPlane. A group row, a
            // mix, or nothing selected disables all three.
            int selectedLayoutCount = GetSelectedLayoutCount();
            int selectedViewportCount = GetSelectedViewportCount();

            if (selectedLayoutCount > 0
                && selectedGroupCount == 0
                && selectedViewportCount == 0) {
                this.selectViewOnlyToolStripMenuItem.Enabled = false;
                this.selectCommonTopPlaneViewToolStripMenuItem.Enabled = false;
                this.propertyToolStripMenuItem.Enabled = true;
            }
            else if (selectedLayoutCount == 0 && selectedGroupCount == 0) {
                // The single-viewport and multiple-viewport branches set the same states.
                // Properties are enabled for several viewports too, and
                // PropertyToolStripMenuItem_Click then uses only the first selected item.
                if (selectedViewportCount == 1) {
                    this.selectViewOnlyToolStripMenuItem.Enabled = true;
                    this.selectCommonTopPlaneViewToolStripMenuItem.Enabled = IsSelectedCommonTopPlaneViewport();
                    this.propertyToolStripMenuItem.Enabled = true;
                }
                else if (selectedViewportCount > 0) {
                    this.selectViewOnlyToolStripMenuItem.Enabled = true;
                    this.selectCommonTopPlaneViewToolStripMenuItem.Enabled = IsSelectedCommonTopPlaneViewport();
                    this.propertyToolStripMenuItem.Enabled = true;
                }
                else {
                    this.selectViewOnlyToolStripMenuItem.Enabled = false;
                    this.selectCommonTopPlaneViewToolStripMenuItem.Enabled = false;
                    this.propertyToolStripMenuItem.Enabled = false;
                }
            }
            else {
                this.selectViewOnlyToolStripMenuItem.Enabled = false;
                this.selectCommonTopPlaneViewToolStripMenuItem.Enabled = false;
                this.propertyToolStripMenuItem.Enabled = false;
            }

            // 編集・削除メニューはボタンの状態に合わせる
            editToolStripMenuItem.Enabled = editButton.Enabled;
            // Edit and delete follow the dialog buttons' Enabled state, so their enabling rules
            // live with the buttons.
            delToolStripMenuItem.Enabled = delButton.Enabled;
            GC.KeepAlive(this);
        }

        private bool IsSelectedCommonTopPlaneViewport() {
            // Scans selected rows in grid order and returns true at the first viewport row whose
            // CommonTopPlane is set; it returns false when there is none.
            for (int rowIndex = 0; rowIndex < dataGridView.Rows.Count; ++rowIndex) {
                if (!dataGridView.Rows[rowIndex].Selected) {
                    continue;
                }

                ItemData itemData = (ItemData)dataGridView.Rows[rowIndex].Tag;
                if ((itemData is ViewportData)
                    && ((ViewportData)itemData).CommonTopPlane) {
                    return true;
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// ビューのみの選択メニュー選択時の処理です。
        /// </summary>
        private void SelectViewOnlyToolStripMenuItem_Click(object sender, EventArgs e) {
            // Same action as the main part of the split button.
            SelectViewOnlyEntities();
        }

        /// <summary>
        /// 共通平面図の選択メニュー選択時の処理です。
        /// </summary>
        private void SelectCommonTopPlaneViewToolStripMenuItem_Click(object sender, EventArgs e) {
            // With nothing selected, the click does nothing and the dialog stays open.
            if (this.dataGridView.SelectedRows.Count == 0) {
                GC.KeepAlive(this);
                return;
            }

            // 閉じてよいかどうかを判定
            if (this.IsDialogCloseOK()) {
                // Setting DialogResult on a modal form closes it, and the caller reads
                // contextMenuCommand. Unlike the view-only and property commands, this one does
                // not refresh selectedItems.
                this.contextMenuCommand = ContextMenuCommands.CommonTopPlane;
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// プロパティメニュー選択時の処理です。
        /// </summary>
        private void PropertyToolStripMenuItem_Click(object sender, EventArgs e) {
            if (this.dataGridView.SelectedRows.Count == 0) {
                GC.KeepAlive(this);
                return;
            }

            // 閉じてよいかどうかを判定
            if (this.IsDialogCloseOK()) {

                // 現在、選択しているアイテムを取得
                this.selectedItems = this.GetSelectedItems();

                // The command follows the first selected item in grid order. If that item is
                // neither layout nor viewport data, contextMenuCommand keeps its previous value
                // while the dialog still closes with OK.
                if (selectedItems.Count > 0) {
                    if (selectedItems[0] is LayoutTabSettingDialog.LayoutData) {
                        this.contextMenuCommand = ContextMenuCommands.LayoutProperty;
                    }
                    else if (selectedItems[0] is LayoutTabSettingDialog.ViewportData) {
                        this.contextMenuCommand = ContextMenuCommands.ViewportProperty;
                    }
                }

                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// 現在、選択している選択項目を取得します。
        /// </summary>
        /// <returns>現在、選択している選択項目を返します。</returns>
        private List<ItemData> GetSelectedItems() {
            // Collects the Tag data of selected rows in grid row order, not in the order of
            // SelectedRows, so index 0 is the topmost selected row.
            List<ItemData> itemDatas = new List<ItemData>();
            for (int rowIndex = 0; rowIndex < dataGridView.Rows.Count; ++rowIndex) {
                if (!dataGridView.Rows[rowIndex].Selected) {
                    continue;
                }
                ItemData itemData = (ItemData)dataGridView.Rows[rowIndex].Tag;
                itemDatas.Add(itemData);
            }

            GC.KeepAlive(this);
            return itemDatas;
        }

        /// <summary>
        /// ダイアログを閉じてよいかどうかを確認します。
        /// </summary>
        /// <returns>入力が有効な場合は、trueを返し、
        /// 無効な場合は、falseを返します。</returns>
        private bool IsDialogCloseOK() {
            // Asks only when the grid differs from backupItems; an unchanged list returns true
            // without a prompt, and a No answer returns false so callers keep the dialog open.
            string questionTitle = "レイアウト・ビューの一覧";
            string questionMessage = "設定を確定し、ダイアログを閉じます。";

            // 行数が異なる場合は確認
            if (dataGridView.RowCount != backupItems.Count) {
                bool confirmed = ValleLia.Application.MessageBox.ShowInformationYesNo(questionMessage, questionTitle) == DialogResult.Yes;
                GC.KeepAlive(this);
                return confirmed;
            }

            // 表示内容を比較
            for (int rowIndex = 0; rowIndex < dataGridView.Rows.Count; ++rowIndex) {
                ItemData item1 = (ItemData)dataGridView.Rows[rowIndex].Tag;
                ItemData item2 = backupItems[rowIndex];

                // 異なる項目が見つかった場合は、確認
                if (item1.IsChange(item2)) {
                    bool confirmed = ValleLia.Application.MessageBox.ShowInformationYesNo(questionMessage, questionTitle) == DialogResult.Yes;
                    GC.KeepAlive(this);
                    return confirmed;
                }
            }

            GC.KeepAlive(this);

            // OK
            return true;
        }
        /// <summary>
        /// 編集メニューの選択イベントを処理します。
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクトです。</param>
        /// <param name="e">イベントの引数です。</param>
        private void EditToolStripMenuItem_Click(object sender, EventArgs e) {
            // Delegates to the button handler so that menu and button share one code path; the
            // Opening handler enables this item only when the button is enabled.
            EditButton_Click(sender, e);
        }

        /// <summary>
        /// 削除メニューの選択イベントを処理します。
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクトです。</param>
        /// <param name="e">イベントの引数です。</param>
        private void DelToolStripMenuItem_Click(object sender, EventArgs e) {
            DelButton_Click(sender, e);
        }

        // ビューのみの選択ボタン
        private void SelectViewOnlyButton_ButtonClick(object sender, EventArgs e) {
            // Handles the main part of the split button; the arrow part is handled separately
            // below.
            SelectViewOnlyEntities();
        }

        // ビューのみのエンティティを選択
        private void SelectViewOnlyEntities() {
            // Same close flow as the other commands: nothing happens without a selection, or when
            // the user declines the confirmation.
            if (this.dataGridView.SelectedRows.Count == 0) {
                GC.KeepAlive(this);
                return;
            }

            // 閉じてよいかどうかを判定
            if (this.IsDialogCloseOK()) {
                this.contextMenuCommand = ContextMenuCommands.ViewOnly;

                // The selection is captured before closing so the caller can read it from
                // selectedItems.
                this.selectedItems = this.GetSelectedItems();

                this.DialogResult = DialogResult.OK;
            }
        }

        // 右側のドロップダウンしたボタンの処理
        private void SelectViewOnlyButton_DropDownButtonClick(object sender, EventArgs e) {
            // The arrow shows the same context menu under the button with the view-only item
            // hidden, and the Closed handler makes it visible again. Show(button, 0, Height) puts
            // the menu's top-left corner at the button's bottom-left corner.
            this.selectViewOnlyToolStripMenuItem.Visible = false;
            SplitFlatButton button = selectViewOnlyButton;
            dataGridViewContextMenuStrip.Show(button, 0, this.selectViewOnlyButton.Height);
            GC.KeepAlive(this);
        }

        // 右クリックメニュー表示終了時の処理。
        private void DataGridViewContextMenuStrip_Closed(object sender, ToolStripDropDownClosedEventArgs e) {
            // "ビューのみを選択"メニューを再度出力する
            this.selectViewOnlyToolStripMenuItem.Visible = true;
            GC.KeepAlive(this);
        }

        // Excelに出力ボタンの処理
        private void OutputButton_Click(object sender, System.EventArgs e) {
            // 保存ダイアログ
            var saveFileDialog = new SaveFileDialog();

            // 出力対象のレイアウト数を取得
            int layoutCount = this.GetLayoutDatas().Count;

            // 出力先の設定
            saveFileDialog.InitialDirectory = Parameters.GetDirectory("Cmd.Drawing.LayoutTabSetting.Directory");
            // The layout count taken above becomes the progress maximum, while SetViewportInfo
            // steps once per layout it writes.
            saveFileDialog.Filter = "Microsoft Excelファイル(*.xlsx)|*.xlsx";
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.DefaultExt = "xlsx";
            saveFileDialog.Title = "Excelファイルに保存";
            // The default name combines a fixed title with documentName in parentheses, and the
            // result is then passed to GetUniqueFileName with the initial directory and the
            // extension.
            saveFileDialog.FileName = "レイアウト・ビュー一覧" + " (" + this.documentName + ")";
            saveFileDialog.FileName = StringConvert.GetUniqueFileName(
                saveFileDialog.InitialDirectory,
                saveFileDialog.FileName,
                saveFileDialog.DefaultExt,
                true,
                false);

            // ファイルチェックメソッドを登録
            saveFileDialog.FileOk += new CancelEventHandler(ValleLia.Application.Tools.CheckExcelFileName);

            // Cancelling returns before anything is stored, so the remembered directory changes
            // only after a confirmed choice. The FileOk handler attached above runs before OK is
            // reported and can keep the dialog open.
            if (ModalDialog.Show(saveFileDialog) != System.Windows.Forms.DialogResult.OK) {
                GC.KeepAlive(this);
                return;
            }

            Parameters.set_String(
                "Cmd.Drawing.LayoutTabSetting.Directory",
                Path.GetDirectoryName(saveFileDialog.FileName));

            // The progress bar and wait cursor surround the save and are reset whether or not it
            // succeeds, because SaveExcel catches its own exceptions and returns false instead of
            // throwing.
            ValleLia.Application.ProgressBar.Start(false, "Excelファイルに保存", 0, layoutCount, 1, 1);

            // 待機カーソルに変更
            this.Cursor = ValleLia.Application.Cursors["WaitCursor"];

            // Excelファイルに保存
            var ok = this.SaveExcel(saveFileDialog.FileName);

            ValleLia.Application.ProgressBar.End();

            // 通常アイコンに変更
            this.Cursor = ValleLia.Application.Cursors["Default"];

            // 失敗した場合
            if (!ok) {
                // 何もしない
                GC.KeepAlive(this);
                return;
            }
            // Reached only when SaveExcel returned true; on failure it has already posted its
            // error through Application.Message.
            Forms.InfomationDialog.ShowMessage(
                "レイアウト・ビュー一覧",
                "ファイルの出力が完了しました。");

            GC.KeepAlive(this);
        }

        // Excelファイルへ保存
        private bool SaveExcel(string saveFilePath) {

            // wb is declared outside the try so that the finally can close the workbook on the
            // success path and also after the catch's false return.
            IWorkbook wb = null;
            try {
                // Excelファイルにビューの情報を追加
                try {
                    // テンプレートで開く
                    var templatesPath = Directories.Templates;
                    var file = "LayoutListTemplate.xlsx";
                    // The template is opened and the result is written with SaveAs to the chosen
                    // path, so the template file itself is not rewritten.
                    wb = Factory.GetWorkbook(templatesPath + file);

                    this.SetViewportInfo(wb);

                    var extension = Path.GetExtension(saveFilePath).ToLower();

                    // 新規ファイルに保存
                    wb.SaveAs(
                        saveFilePath,
                        FileFormat.OpenXMLWorkbook);
                }
                catch (Exception ex) {
                    // Any exception while opening, filling or saving ends here, including a failed
                    // lookup in SetViewportInfo; pending messages are cleared before the error is
                    // added.
                    ValleLia.Application.Message.Stock.Clear();
                    ValleLia.Application.Message.Error(string.Format("Excelブックの作成に失敗しました({0})", ex.Message));
                    return false;
                }
            }
            finally {
                // Close runs after a successful SaveAs and also after a failure, since the finally
                // covers the catch's return.
                if (wb != null) {
                    // Excelを閉じる
                    wb.Close();
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        // ブックにビューポートの情報を取得して設定
        private void SetViewportInfo(IWorksheet sheet, int currentRow) {
            // Writes one block per group starting at currentRow, a zero-based index as in
            // SpreadsheetGear's Cells[row, column]. Each column comes from a range looked up by a
            // name such as "GroupName", so the template must provide every name. A group shares
            // its row with its first layout, and a layout with its first viewport. Example: group
            // A with L1 (two viewports) and L2 (none) fills row 2 with A, L1 and the first
            // viewport, row 3 with the second viewport, and row 4 with L2.
            int col;

            // グループ名を取得
            List<string> groups = this.GetGroups();

            foreach (string groupName in groups) {
                // 現在の行にグループ名を出力
                string _groupName = "GroupName";
                col = sheet.Cells[_groupName].Column;
                sheet.Cells[currentRow, col].Value = groupName;

                // レイアウト名を取得
                List<LayoutData> layoutDatas = this.GetLayoutDatasFromLayoutGroup(groupName);

                int layoutCount = 0;
                foreach (LayoutData layoutData in layoutDatas) {
                    // 非表示は除く。
                    if (layoutData.Hide) {
                        continue;
                    }

                    ++layoutCount;

                    // DB内のレイアウト情報を取得する
                    Layout dbLayout = null;
                    uint dbLayoutId;

                    // A copied layout reads its database values from the layout named by SourceID,
                    // and any other layout from its own ID. Of dbLayout, only PrintMark is used
                    // below; name and paper size come from layoutData.
                    if (layoutData.Copied) {
                        dbLayoutId = layoutData.SourceID;
                        dbLayout = this.cmd.Database.FindEntity(dbLayoutId) as Layout;
                    }
                    else {
                        dbLayoutId = layoutData.ID;
                        dbLayout = this.cmd.Database.FindEntity(dbLayoutId) as Layout;
                    }

                    // 現在の行にレイアウト名を出力
                    string _layoutName = "LayoutName";
                    col = sheet.Cells[_layoutName].Column;
                    string layoutName = layoutData.Name;
                    sheet.Cells[currentRow, col].Value = layoutName;

                    // 現在の行に用紙名を出力
                    string _paperName = "PaperName";
                    col = sheet.Cells[_paperName].Column;
                    string paperName = "Paper";
                    var paperListParts = Application.ValueLists[paperName];
                    // The Paper list is searched by a "width,height" string; for example, 420 and
                    // 297 give "420,297". No match (-1) writes the fixed custom label instead of a
                    // list name.
                    var paperInfoStr = string.Format("{0},{1}",layoutData.PaperWidth, layoutData.PaperHeight);
                    var paperListIdx = paperListParts.get_IndexOfValue(paperInfoStr);

                    if(paperListIdx == -1) {
                        string paperNameTemp = "カスタム";
                        sheet.Cells[currentRow, col].Value = paperNameTemp;
                    }
                    else {
                        sheet.Cells[currentRow, col].Value = paperListParts.get_NameOfIndex(paperListIdx);
                    }

                    string _paperWidth = "PaperWidth";
                    col = sheet.Cells[_paperWidth].Column;
                    double paperWidth = layoutData.PaperWidth;
                    sheet.Cells[currentRow, col].Value = paperWidth;

                    string _paperHeight = "PaperHeight";
                    col = sheet.Cells[_paperHeight].Column;
                    double paperHeight = layoutData.PaperHeight;
                    sheet.Cells[currentRow, col].Value = paperHeight;

                    string _printMark = "PrintMark";
                    col = sheet.Cells[_printMark].Column;
                    string printMark = "PrintMark";
                    var printMarkCombo = Application.ValueLists[printMark];
                    // The integer PrintMark is turned into its string form and mapped to a display
                    // name through the PrintMark value list.
                    int printMarkValue = dbLayout.PrintMark;
                    sheet.Cells[currentRow, col].Value = printMarkCombo.get_NameOfValue(printMarkValue.ToString());

                    // レイアウトに含まれるビューポートを取得する
                    List<ViewportData> viewportDatas = this.GetViewportDatasFromLayout(layoutData.ID);
                    foreach (ViewportData viewportData in viewportDatas) {
                        // DB内のビューポート情報を取得する
                        uint dbViewportId = viewportData.ID;
                        // dbViewport supplies the view name, direction, elevation, rotation,
                        // alignment, location, size and margins; the name, scale and center come
                        // from the dialog's viewportData.
                        Viewport dbViewport = this.cmd.Database.FindEntity(dbViewportId) as Viewport;

                        // 現在の行にビューポート名を出力
                        string _viewportName = "ViewportName";
                        col = sheet.Cells[_viewportName].Column;
                        string viewportName = viewportData.Name;
                        sheet.Cells[currentRow, col].Value = viewportName;

                        // 現在の行に縮尺情報を出力
                        string _scale = "ScaleDenominator";
                        col = sheet.Cells[_scale].Column;
                        uint viewportId = viewportData.ID;
                        Dictionary<uint, double> scalesDictionary = layoutData.ViewScales;
                        // The scale is looked up by viewport ID in the layout's ViewScales. A
                        // missing key throws KeyNotFoundException, which SaveExcel catches and
                        // reports as a failed export. A scale of 100 is written as the text
                        // "1/100".
                        double scale = scalesDictionary[viewportId];
                        string scaleStr = "1/" + scale;
                        sheet.Cells[currentRow, col].Value = scaleStr;

                        string _view = "ViewName";
                        col = sheet.Cells[_view].Column;
                        string viewName = dbViewport.ViewName;
                        sheet.Cells[currentRow, col].Value = viewName;

                        string _direction = "Direction";
                        col = sheet.Cells[_direction].Column;
                        var direction = dbViewport.Direction;
                        sheet.Cells[currentRow, col].Value = direction;

                        string _elevation = "Elevation";
                        col = sheet.Cells[_elevation].Column;
                        double elevation = dbViewport.Elevation;
                        sheet.Cells[currentRow, col].Value = elevation;

                        string _rotate = "Rotate";
                        col = sheet.Cells[_rotate].Column;
                        double rotate = dbViewport.Rotate;
                        sheet.Cells[currentRow, col].Value = rotate;

                        // 基本位置
                        ValleLia.Math.Point center = viewportData.CenterPoint;
                        center.Round(2);
                        // X
                        string centerX = "Center.X";
                        col = sheet.Cells[centerX].Column;
                        double centerXDouble = center.X;
                        sheet.Cells[currentRow, col].Value = centerXDouble;
                        // Y
                        string centerY = "Center.Y";
                        col = sheet.Cells[centerY].Column;
                        double centerYDouble = center.Y;
                        sheet.Cells[currentRow, col].Value = centerYDouble;
                        // Z
                        string centerZ = "Center.Z";
                        col = sheet.Cells[centerZ].Column;
                        double centerZDouble = center.Z;
                        sheet.Cells[currentRow, col].Value = centerZDouble;

                        // 基点
                        string BaseAlignment = "BaseAlignment";
                        col = sheet.Cells[BaseAlignment].Column;
                        Viewport.Alignment dbViewportAlignment = dbViewport.BaseAlignment;
                        string BaseAlignmentDatas = "BaseAlignment";
                        var BaseAlignmentCombo = Application.ValueLists[BaseAlignmentDatas];
                        // The alignment enum's ToString gives its member name, which is looked up
                        // as a value in the BaseAlignment list to get its display name.
                        sheet.Cells[currentRow, col].Value = BaseAlignmentCombo.get_NameOfValue(dbViewportAlignment.ToString());

                        // レイアウト先端からのXオフセット
                        string _offsetX = "LocationX";
                        col = sheet.Cells[_offsetX].Column;
                        float offsetX = dbViewport.LocationX;
                        // Location, size and margin values are written as text through
                        // float.ToString with the current culture, while paper size, elevation and
                        // rotation go into their cells as numbers.
                        sheet.Cells[currentRow, col].Value = offsetX.ToString();

                        // レイアウト先端からのYオフセット
                        string _offsetY = "LocationY";
                        col = sheet.Cells[_offsetY].Column;
                        float offsetY = dbViewport.LocationY;
                        sheet.Cells[currentRow, col].Value = offsetY.ToString();

                        // Width
                        string _sizeWidth = "SizeWidth";
                        col = sheet.Cells[_sizeWidth].Column;
                        float sizeWidth = dbViewport.SizeWidth;
                        sheet.Cells[currentRow, col].Value = sizeWidth.ToString();

                        // Height
                        string _sizeHeight = "SizeHeight";
                        col = sheet.Cells[_sizeHeight].Column;
                        float sizeHeight = dbViewport.SizeHeight;
                        sheet.Cells[currentRow, col].Value = sizeHeight.ToString();

                        // 表示領域上オフセット
                        string _marginTop = "MarginTop";
                        col = sheet.Cells[_marginTop].Column;
                        float marginTop = dbViewport.MarginTop;
                        sheet.Cells[currentRow, col].Value = marginTop.ToString();
                        // 表示領域下オフセット
                        string _marginBottom = "MarginBottom";
                        col = sheet.Cells[_marginBottom].Column;
                        float marginBottom = dbViewport.MarginBottom;
                        sheet.Cells[currentRow, col].Value = marginBottom.ToString();

                        // 表示領域左オフセット
                        string _marginLeft = "MarginLeft";
                        col = sheet.Cells[_marginLeft].Column;
                        float marginLeft = dbViewport.MarginLeft;
                        sheet.Cells[currentRow, col].Value = marginLeft.ToString();
                        // 表示領域右オフセット
                        string _marginRight = "MarginRight";
                        col = sheet.Cells[_marginRight].Column;
                        float marginRight = dbViewport.MarginRight;
                        sheet.Cells[currentRow, col].Value = marginRight.ToString();

                        // 次のビューポートの行へ
                        ++currentRow;
                    }

                    // ビューポートがない場合は、改行だけ追加
                    if (viewportDatas.Count < 1) {
                        // A layout without viewports still uses one row for its name. The progress
                        // step that follows fires once per written layout.
                        ++currentRow;
                    }

                    // 処理の進捗を更新
                    ValleLia.Application.ProgressBar.PerformStep();
                }

                // レイアウトがない場合は、改行だけ追加
                if (layoutCount < 1) {
                    // A group with no written layouts still uses one row for its name, so the next
                    // group starts below it.
                    ++currentRow;
                }
            }

            GC.KeepAlive(this);
        }

        // ブックにビューポートの情報を取得して設定
        private void SetViewportInfo(IWorkbook workBook) {

            // The data sheet is found by its fixed name in the template; selecting it and then
            // reading ActiveWorksheet yields that sheet.
            string sheetName = "一覧";

            IWorksheet worksheet = null;

            workBook.Worksheets[sheetName].Select();
            worksheet = workBook.ActiveWorksheet;

            // Row index 2 is zero-based, so writing starts on the third sheet row, below the
            // template's top rows.
            this.SetViewportInfo(worksheet, 2);
        }
    }
}
