/*
 * Handles the parts search panel's events for the drawings comparison, sleeve check, fire
 * compartment penetration check and connect inspect modes, and defines the nested data classes
 * that grid rows and rubber display use. Each checkbox handler follows the same pattern behind the
 * init flag. It splits the selected grid rows into those the new filter will hide (their fixed
 * coloring is released and a rubber reset is flagged) and those that stay. It then re-filters,
 * rebuilds the selection and cacheSelectedRows, and redraws the document only when something was
 * hidden. Other buttons either open modeless drop-down dialogs or send command strings to
 * Document.
 */
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Point = ValleLia.Math.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Drawing {
    // 部品検索パネル
    public partial class PartsSearchPanel : UserControl {

        #region イベントプロシージャ（図面比較モード）

        // [図面比較モード] 削除チェック ON/OFF
        public void checkBoxDrawingsComparison_CheckedChanged(Object sender, EventArgs e) {
            // イベント処理中でないか判定
            if (this.init == false) {         // 初期
                // init is set first so that a re-entry into this handler, or into another handler
                // gated on init, during the filter and selection changes below returns at once. It
                // is cleared near the end so the next user change is handled.
                this.init = true;

                // 選択行のうち非表示となる図面要素IDを収拾
                List<String> selectionGUID = new List<String>();
                Boolean rubberResetFlag = false;
                // Collects entity IDs of the items being hidden, so their draw entities can be
                // marked for regeneration before the redraw.
                UInt32CollectionDictionary updateEntityIDs = new UInt32CollectionDictionary();
                foreach (DataGridViewRow dataGridViewRow in this.dataGridViewParts.SelectedRows) {
                    SearchItemOfDrawingsComparison searchItemOfDrawingsComparison = dataGridViewRow.Cells[1].Value as SearchItemOfDrawingsComparison;
                    if (searchItemOfDrawingsComparison != null) {
                        // A selected row is hidden when the checkbox for its ComparisonType is
                        // off: Before pairs with checkBoxDelete, After with checkBoxAdd and Both
                        // with checkBoxEdit. Items of type None never match this test, so they are
                        // always kept.
                        if (((searchItemOfDrawingsComparison.ComparisonType == SearchItemOfDrawingsComparison.ComparisonTypes.Before) && (checkBoxDelete.Checked == false)) ||      // 削除かつ削除が無効
                            ((searchItemOfDrawingsComparison.ComparisonType == SearchItemOfDrawingsComparison.ComparisonTypes.After) && (checkBoxAdd.Checked == false)) ||       // 追加かつ追加が無効
                            ((searchItemOfDrawingsComparison.ComparisonType == SearchItemOfDrawingsComparison.ComparisonTypes.Both) && (checkBoxEdit.Checked == false))) {          // 編集かつ編集が無効
                            rubberResetFlag = true; // ラバーのリセットをON
                            // Releasing the fixed color lets the hidden item's entities be shaded
                            // normally again by RedrawShading below.
                            SetEntityFixColor(searchItemOfDrawingsComparison, false);  // 着色抑止を解除する
                            updateEntityIDs.AddRange(searchItemOfDrawingsComparison.GetAllEntityIDs());
                        } else {
                            selectionGUID.Add(searchItemOfDrawingsComparison.GUID);
                        }
                    }
                }

                // The filter always admits None rows and adds one clause for each checked box.
                // With Delete and Edit checked and Add unchecked it becomes DataType='None'OR
                // DataType='Before'OR DataType='Both'.
                String filterText = "DataType='" + SearchItemOfDrawingsComparison.ComparisonTypes.None.ToString() + "'";
                if (checkBoxDelete.Checked) {   // 削除
                    filterText += @"OR DataType='" + SearchItemOfDrawingsComparison.ComparisonTypes.Before.ToString() + @"'";
                }
                if (checkBoxAdd.Checked) {   // 追加
                    filterText += @"OR DataType='" + SearchItemOfDrawingsComparison.ComparisonTypes.After.ToString() + @"'";
                }
                if (checkBoxEdit.Checked) {   // 編集
                    filterText += @"OR DataType='" + SearchItemOfDrawingsComparison.ComparisonTypes.Both.ToString() + @"'";
                }

                // フィルターを設定
                this.bindingSource.Filter = filterText;

                // 行の選択状態をクリア
                var selectedRows = this.dataGridViewParts.SelectedRows;
                // Deselects every currently selected row and empties cacheSelectedRows, so the
                // cache afterwards mirrors only the rows re-selected below.
                for (Int32 index = 0; index < selectedRows.Count; index++) {
                    selectedRows[index].Selected = false;
                }
                this.cacheSelectedRows.Clear();

                // 図面比較で使用する図面要素を収拾
                List<SearchItem> partsSearchList = new List<SearchItem>();
                // Rows now reflects the filtered view. Only visible rows whose GUID was kept are
                // re-selected, cached and collected for the rubber display.
                foreach (DataGridViewRow dataGridViewRow in this.dataGridViewParts.Rows) {
                    SearchItemOfDrawingsComparison searchItemOfDrawingsComparison = dataGridViewRow.Cells[1].Value as SearchItemOfDrawingsComparison;
                    if (searchItemOfDrawingsComparison != null && selectionGUID.Contains(searchItemOfDrawingsComparison.GUID)) {
                        partsSearchList.Add(searchItemOfDrawingsComparison);
                        dataGridViewRow.Selected = true;    // 行を選択
                        this.cacheSelectedRows.Add(dataGridViewRow);
                    }
                }

                // Rubber, selection entities and redraw are reset only when at least one selected
                // row was hidden. If every selected row stays visible, only the grid selection
                // rebuilt above changes.
                if (rubberResetFlag == true) {
                    SearchItem[] selectedPartsSearchRubberItems = partsSearchList.ToArray();
                    SetRubber(selectedPartsSearchRubberItems);
                    SetSelectEntities(selectedPartsSearchRubberItems);
                    // Marks draw entities for the IDs collected from hidden items for
                    // regeneration; the layout redraw and shading follow in that order.
                    this.Document.SetUpdateDrawEntityByModelEntity(updateEntityIDs);   // 図面要素の再生成必要
                    this.Document.SetRedrawLayout();                                   // 再描画発行
                    this.Document.RedrawShading();                                     // 着色抑止を解除するのでシェーディングを行う
                }
                this.init = false;

                // Saves the three checkbox states to application parameters after each handled
                // change. A re-entrant call returns before reaching this and saves nothing.
                Application.Parameters.set_Boolean("PartsSearchPanel.CheckDrawingsComparisonAdd", checkBoxAdd.Checked);
                Application.Parameters.set_Boolean("PartsSearchPanel.CheckDrawingsComparisonEdit", checkBoxEdit.Checked);
                Application.Parameters.set_Boolean("PartsSearchPanel.CheckDrawingsComparisonDelete", checkBoxDelete.Checked);
                // GC.KeepAlive(this) keeps the panel reachable up to this point of the method;
                // many handlers below end with the same call.
                GC.KeepAlive(this);
            }
        }

        // [図面比較モード] 図面比較ボタン クリック
        public void buttonDrawingsComparison_ButtonClick(object sender, EventArgs e) {
            // 図面比較モードの準備を開始
            this.CallDrawingsComparison();
        }

        // [図面比較モード] ターゲットボタン クリック
        public void FlatButtonTerget_Click(object sender, EventArgs e) {
            // The dialog is constructed before its Size is read, so the drop-down placement below
            // uses the dialog's own initial size.
            PartsSearchTergetDialog partsSearchTergetDialog = new PartsSearchTergetDialog(this.Document, true, this.DrawingsComperisonMode);

            // ダイアログサイズを取得
            Size dialogSize = partsSearchTergetDialog.Size;

            // スクリーン枠を取得
            Rectangle screenArea = this.RectangleToScreen(this.flatButtonTerget.Bounds);

            // 画面領域の取得
            Rectangle dialogBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(screenArea, dialogSize);
            // Bounds come from GetDropDownBounds, which uses the target button's screen rectangle
            // and the dialog size. Show(this) then opens the dialog modeless with the panel as
            // owner, so this handler returns immediately.
            partsSearchTergetDialog.Bounds = dialogBounds;

            // ダイアログを開く
            partsSearchTergetDialog.Show(this);

        }

        // [図面比較モード] 検索ボタン クリック
        public void FlatButtonKeyword_Click(object sender, EventArgs e) {
            // Uses the same drop-down placement and modeless Show as the target dialog, anchored
            // to the keyword button.
            PartsSearchDlg partsSearchDlg = new PartsSearchDlg();

            // ダイアログサイズを取得
            Size dialogSize = partsSearchDlg.Size;

            // スクリーン枠を取得
            Rectangle screenArea = this.RectangleToScreen(this.flatButtonKeyword.Bounds);

            // 画面領域の取得
            Rectangle dialogBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(screenArea, dialogSize);
            partsSearchDlg.Bounds = dialogBounds;

            // ダイアログを開く
            partsSearchDlg.Show(this);

        }

        // [図面比較モード] 表示設定ボタン クリック
        public void FlatButtonIndicated_Click(object sender, EventArgs e) {
            // Uses the same drop-down placement and modeless Show, anchored to the display
            // settings button.
            PartsSearchSettingsDlg partsSearchSettingsDlg = new PartsSearchSettingsDlg();

            // ダイアログサイズを取得
            Size dialogSize = partsSearchSettingsDlg.Size;

            // スクリーン枠を取得
            Rectangle screenArea = this.RectangleToScreen(this.flatButtonIndicated.Bounds);

            // 画面領域の取得
            Rectangle dialogBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(screenArea, dialogSize);
            partsSearchSettingsDlg.Bounds = dialogBounds;

            // ダイアログを開く
            partsSearchSettingsDlg.Show(this);

        }

        #endregion

        #region イベントプロシージャ（配管貫通チェックモード）

        // [配管貫通チェック] 未確認チェック OK/NG
        public void checkBoxSleeveCheck_CheckedChanged(object sender, EventArgs e) {
            // イベント処理中でないか判定
            if (this.init == false) {         // 初期
                // Uses the same init guard as the drawings comparison handler, so nested calls
                // caused by the table writes and filtering below are dropped.
                this.init = true;

                // 配管貫通チェック
                if (this.dataTable != null) {
                    // Every sleeve check row in the data table gets its filter key recomputed from
                    // its IsBeam value, and the resulting FilterType string is written to column
                    // 2. This happens before selected rows are tested and SetSleeveCheckFilter
                    // runs. Rows whose column 1 holds another type are left untouched.
                    for (int i = 0; i < this.dataTable.Rows.Count; i++) {
                        var row = this.dataTable.Rows[i];
                        if (row != null) {
                            var cell = row[1] as SearchItemOfSleeveCheck;
                            if (cell != null) {   // 配管貫通チェック
                                cell.SetFilterKey(cell.IsBeam);
                                row[2] = cell.FilterType.ToString();
                            }
                        }
                    }
                }

                // 行の選択状態を作成
                List<String> selectionIDList = new List<String>();
                Boolean rubberResetFlag = false;
                // Selected rows whose refreshed FilterType fails IsDrawFilterSleeveCheckItem lose
                // fixed coloring and flag a rubber reset. The others are remembered by ExternalID,
                // a dot and ID; for example ExternalID 12 and ID 345 give "12.345".
                foreach (DataGridViewRow dataGridViewRow in this.dataGridViewParts.SelectedRows) {
                    SearchItemOfSleeveCheck cell = dataGridViewRow.Cells[1].Value as SearchItemOfSleeveCheck;
                    if (cell != null) {
                        if (IsDrawFilterSleeveCheckItem(cell.FilterType) == false) {
                            rubberResetFlag = true; // ラバーのリセットをON
                            SetEntityFixColor(cell, false);  // 着色抑止を解除する
                        } else {
                            selectionIDList.Add(cell.ExternalID + "." + cell.ID);
                        }
                    }
                }

                // フィルターを適用
                List<SearchItem> list = SetSleeveCheckFilter(selectionIDList);

                // The rubber and layout are redrawn only when at least one selected row dropped
                // out under the new filter.
                if (rubberResetFlag == true) {
                    SearchItem[] selectedPartsSearchRubberItems = list.ToArray();
                    SetRubber(selectedPartsSearchRubberItems);

                    this.Document.SetRedrawLayout();                                   // 再描画発行
                    this.Document.RedrawShading();
                }

                // init is cleared before PartsSearchPanelSelectionChanged, so that call runs
                // outside the guarded state.
                this.init = false;

                PartsSearchPanelSelectionChanged();
            }
        }

        // [配管貫通チェック] 梁チェック ON/OFF
        public void checkBoxBeam_CheckedChanged(object sender, EventArgs e) {
            // The beam, polymesh, unconfirmed and NG checkboxes all forward to the shared sleeve
            // check handler with sender and e unchanged. That handler re-evaluates the whole table
            // rather than only the box that changed.
            this.checkBoxSleeveCheck_CheckedChanged(sender, e);
        }

        // [配管貫通チェック] ポリメッシュチェック ON/OFF
        public void checkBoxPolymesh_CheckedChanged(object sender, EventArgs e) {
            this.checkBoxSleeveCheck_CheckedChanged(sender, e);
        }

        // [配管貫通チェック] 未確認チェック ON/OFF
        public void checkBoxUnconfirmed_CheckedChanged(object sender, EventArgs e) {
            this.checkBoxSleeveCheck_CheckedChanged(sender, e);
        }

        // [配管貫通チェック] NGチェック ON/OFF
        public void checkBoxNg_CheckedChanged(object sender, EventArgs e) {
            this.checkBoxSleeveCheck_CheckedChanged(sender, e);
        }

        #endregion

        #region イベントプロシージャ（共通図面モード）

        // [配管貫通チェック][防火区画貫通チェック] データグリッドビューパーツ マウスダウン
        public void dataGridViewParts_MouseDown(object sender, MouseEventArgs e) {

            // 貫通チェックモード時
            if (this.SleeveCheckMode || this.FireCompartmentMode) {
                // 左ボタンか判定、行が存在するか判定
                if (e.Button == MouseButtons.Left && this.dataGridViewParts.Rows.Count != 0) {

                    // 未確認ボタンの画像を取得
                    Image penetrationUnconfirmedOKButtonImageRectangle = Application.OtherImages["BeamPenetrationUnconfirmedButton"];

                    // 現在の表示行
                    Int32 displayRow = this.dataGridViewParts.FirstDisplayedScrollingRowIndex;

                    // Walks rows from the first displayed one. For rows not on screen,
                    // GetCellDisplayRectangle returns an empty rectangle, so the hit test cannot
                    // match them. The walk stops at the first hit or after the last row.
                    while (displayRow < this.dataGridViewParts.Rows.Count) {

                        // 未確認ボタンの矩形を表示行のセルの位置に移動
                        Rectangle cellRect = this.dataGridViewParts.GetCellDisplayRectangle(1, displayRow, false);
                        // The button sits at the right edge of column 1, inset by 5 pixels. For
                        // example, a cell Right of 200 and an image Width of 16 give a left edge
                        // of 200 - 5 - 16 = 179, so the hit area spans x 179 to 195 from the
                        // cell's top, for the image height.
                        Int32 HorizonPoint = 0 - 5 - penetrationUnconfirmedOKButtonImageRectangle.Width;

                        Rectangle targetRectangle = new Rectangle(cellRect.Right + HorizonPoint, cellRect.Top, penetrationUnconfirmedOKButtonImageRectangle.Width, penetrationUnconfirmedOKButtonImageRectangle.Height);
                        // 表示行の未確認ボタンであれば
                        if (targetRectangle.Contains(e.Location) == true) {
                            // Column 1 holds either a sleeve check item or a fire compartment
                            // item, and the sleeve branch is tried first. A row holding neither is
                            // passed over and the walk continues.
                            SearchItemOfSleeveCheck cell = this.dataGridViewParts.Rows[displayRow].Cells[1].Value as SearchItemOfSleeveCheck;
                            SearchItemOfFireCompartmentCheck dataItem = this.dataGridViewParts.Rows[displayRow].Cells[1].Value as SearchItemOfFireCompartmentCheck;
                            if (cell != null) {
                                // mouseDownRowIndex keeps the pressed row until MouseUp resets it
                                // to -1.
                                this.mouseDownRowIndex = displayRow;
                                // Comfirmed is read before CommandBeamCondition runs on the
                                // clicked row, so the loop below compares other rows against the
                                // clicked row's earlier state.
                                bool isOK = cell.Comfirmed;
                                this.CommandBeamCondition(cell);

                                // 対象セルが選択セルであればほかの選択セルについても同じ対応を行う
                                if (this.dataGridViewParts.Rows[displayRow].Selected) {
                                    foreach (DataGridViewRow row in this.dataGridViewParts.SelectedRows) {
                                        if (row.Index != displayRow) {
                                            SearchItemOfSleeveCheck cell1 = row.Cells[1].Value as SearchItemOfSleeveCheck;
                                            if (cell1 != null && cell1.Comfirmed == isOK) {
                                                this.CommandBeamCondition(cell1);
                                            }
                                        }
                                    }

                                }

                                GC.KeepAlive(this);
                                // The break ends the walk after the first row whose button
                                // contains the click point.
                                break;
                            } else if (dataItem != null) {
                                // Follows the same flow for fire compartment items, using
                                // CommandFireCompartmentCondition and the same earlier-state
                                // comparison.
                                this.mouseDownRowIndex = displayRow;
                                bool isOK = dataItem.Comfirmed;
                                this.CommandFireCompartmentCondition(dataItem);

                                // 対象セルが選択セルであればほかの選択セルについても同じ対応を行う
                                if (this.dataGridViewParts.Rows[displayRow].Selected) {
                                    foreach (DataGridViewRow row in this.dataGridViewParts.SelectedRows) {
                                        if (row.Index != displayRow) {
                                            SearchItemOfFireCompartmentCheck cell1 = row.Cells[1].Value as SearchItemOfFireCompartmentCheck;
                                            if (cell1 != null && cell1.Comfirmed == isOK) {
                                                this.CommandFireCompartmentCondition(cell1);
                                            }
                                        }
                                    }

                                }

                                GC.KeepAlive(this);
                                break;
                            }
                        }
                        displayRow++;
                    }
                }
                GC.KeepAlive(this);
            }
        }

        // [共通図面モード] データグリッドビューパーツ マウスアップ
        public void dataGridViewParts_MouseUp(object sender, MouseEventArgs e) {
            // Update paints pending regions now and Invalidate queues a full repaint, so the grid
            // is redrawn after mouseDownRowIndex is cleared.
            this.mouseDownRowIndex = -1;
            this.dataGridViewParts.Update();
            this.dataGridViewParts.Invalidate();

            GC.KeepAlive(this);
        }

        // 全選択ボタン クリック
        public void buttonAllSelect_Click(object sender, EventArgs e) {
            // Selects every row through the grid itself; cacheSelectedRows is not touched in this
            // handler.
            this.dataGridViewParts.SelectAll();
            GC.KeepAlive(this);
        }

        // 全解除ボタン クリック
        public void buttonAllClear_Click(object sender, EventArgs e) {
            this.dataGridViewParts.ClearSelection();
            GC.KeepAlive(this);
        }

        #endregion

        #region イベントプロシージャ（防火区画貫通チェック）

        // [防火区画貫通チェック] チェック ON/OFF
        public void CheckBoxFireCompartmentCheck_CheckedChanged(object sender, EventArgs e) {
            // イベント処理中でないか判定
            if (this.init == false) {         // 初期待ち
                // Uses the same init guard as the sleeve check handler, so nested calls caused by
                // the table writes and filtering below are dropped.
                this.init = true;

                // 防火区画貫通チェック
                if (this.dataTable != null) {
                    // Each fire compartment row gets SetFilterKey() with no argument, and its
                    // FilterType string is written to column 2 before selected rows are tested.
                    for (int i = 0; i < this.dataTable.Rows.Count; i++) {
                        var row = this.dataTable.Rows[i];
                        if (row != null) {
                            var cell = row[1] as SearchItemOfFireCompartmentCheck;
                            if (cell != null) {   // 防火区画貫通チェック

                                cell.SetFilterKey();
                                row[2] = cell.FilterType.ToString();
                            }
                        }
                    }
                }

                // 行の選択状態を作成
                List<Tuple<EntityKey, EntityKey>> selectedPartsSearchList = new List<Tuple<EntityKey, EntityKey>>();
                Boolean rubberResetFlag = false;
                // Selected rows that fail IsDrawFilterFireCompartmentCheckItem lose fixed
                // coloring. Kept rows are identified by the pair of FireCompartmentID and
                // CrossEntityID, not by a string key.
                foreach (DataGridViewRow dataGridViewRow in this.dataGridViewParts.SelectedRows) {
                    SearchItemOfFireCompartmentCheck cell = dataGridViewRow.Cells[1].Value as SearchItemOfFireCompartmentCheck;
                    if (cell != null) {
                        if (IsDrawFilterFireCompartmentCheckItem(cell.FilterType) == false) {
                            rubberResetFlag = true; // ラバーのリセットをON
                            SetEntityFixColor(cell, false);  // 着色抑止を解除する
                        } else {
                            selectedPartsSearchList.Add(new Tuple<EntityKey, EntityKey>(cell.FireCompartmentID, cell.CrossEntityID));
                        }
                    }
                }

                // 防火区画貫通チェック
                List<SearchItem> list = SetFireCompartmentCheckFilter(selectedPartsSearchList);

                // The rubber and layout are redrawn only when at least one selected row was
                // filtered out.
                if (rubberResetFlag == true) {
                    SearchItem[] selectedPartsSearchRubberItems = list.ToArray();
                    SetRubber(selectedPartsSearchRubberItems);

                    this.Document.SetRedrawLayout();                                   // 再描画発行
                    this.Document.RedrawShading();
                }

                this.init = false;

                // Selection change processing runs after init is cleared, as in the sleeve check
                // handler.
                PartsSearchPanelSelectionChanged();
            }
        }

        // [防火区画貫通チェック] 未確認チェック ON/OFF
        public void CheckBoxPenetrationUnconfirmed_CheckedChanged(object sender, EventArgs e) {
            // The unconfirmed and NG checkboxes forward to the shared fire compartment handler,
            // which re-evaluates every row.
            this.CheckBoxFireCompartmentCheck_CheckedChanged(sender, e);
        }

        // [防火区画貫通チェック] NGチェック ON/OFF
        public void CheckBoxPenetrationNg_CheckedChanged(object sender, EventArgs e) {
            this.CheckBoxFireCompartmentCheck_CheckedChanged(sender, e);
        }
        #endregion

        #region イベントプロシージャ

        // 確認再読込 ボタン クリック
        public void FlatButtonReaffirm_ButtonClick(object sender, EventArgs e) {
            // The rubber item is cleared before the select command, then a layout redraw is
            // requested and the fire compartment check command is re-run with the argument true,
            // in that order.
            this.Document.SetPartsSearchRubberItem(null);               // 初期化
            this.Document.OnCommand("Cmd.Drawing.PartsSearch.Select");
            this.Document.SetRedrawLayout();
            this.Document.OnCommand("Cmd.Architecture.FireCompartmentCheck|true");
            GC.KeepAlive(this);
        }

        #endregion

        #region イベントプロシージャ（納まり点検）

        /// <summary>
        /// The connect inspect buttons all send the same command; the text after the bar selects
        /// the action: Immediate, ShowExclude or AddExclude.
        /// </summary>
        public void ButtonConnectInspectUpdate_ButtonClick(object sender, EventArgs e) {
            this.Document.OnCommand("Cmd.Drawing.ConnectInspect|Immediate");
            GC.KeepAlive(this);
        }

        public void ButtonConnectInspectExclude_ButtonClick(object sender, EventArgs e) {
            this.Document.OnCommand("Cmd.Drawing.ConnectInspect|ShowExclude");
            GC.KeepAlive(this);
        }

        public void ButtonConnectInspectExclude_DropDownButtonClick(object sender, EventArgs e) {
            var btn = this.buttonConnectInspectExclude;
            // Shows the menu directly below the button, at x 0 and y equal to the button height in
            // the button's coordinates.
            this.contextMenuConnectInspectExclude.Show(btn, 0, this.buttonConnectInspectExclude.Height);
            GC.KeepAlive(this);
        }

        public void ContextMenuConnectInspectExclude_Opening(object sender, CancelEventArgs e) {
            // The add item is enabled only when cacheSelectedRows has at least one row; with zero
            // cached rows it is disabled. Opening is never cancelled here.
            var enable = this.cacheSelectedRows.Count >= 1;
            this.contextMenuItemConnectInspectAdd.Enabled = enable;
            GC.KeepAlive(this);
        }

        public void ContextMenuItemConnectInspectAdd_Click(object sender, EventArgs e) {
            this.Document.OnCommand("Cmd.Drawing.ConnectInspect|AddExclude");
            GC.KeepAlive(this);
        }

        public void CheckBoxConnectInspect_CheckedChanged(object sender, EventArgs e) {
            if (this.init == false) {
                this.init = true;

                // The connect inspect filter string from GetConnectInspectFilter replaces whatever
                // filter was set before.
                this.bindingSource.Filter = GetConnectInspectFilter();

                // 行の選択状態をクリア
                foreach (var item in this.cacheSelectedRows) {
                    item.Selected = false;
                }

                this.cacheSelectedRows.Clear();

                var dt = this.dataTable;
                if (dt != null) {
                    // Fixed coloring is released for every row of the data table, not only for
                    // selected rows.
                    for (int i = 0; i < dt.Rows.Count; i++) {
                        var row = this.dataTable.Rows[i];
                        if (row != null) {
                            var cell = row[1] as SearchItemOfConnectInspect;
                            this.SetEntityFixColor(cell, false);
                        }
                    }
                }

                this.init = false;

                // Selection change processing runs after init is cleared.
                this.PartsSearchPanelSelectionChanged();
            }
        }

        #endregion

        #region 破棄

        // フォームを破棄
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(Boolean disposing) {
            // 例外処理
            if (disposing) {
                // The finally block makes base.Dispose(true) run even if DisposeComponents throws.
                // The finalizer path, where disposing is false, skips DisposeComponents and only
                // calls the base.
                try {
                    // 管理リソースの破棄
                    this.DisposeComponents();
                } finally {
                    // 基本クラスのDispose
                    base.Dispose(true);
                }
            } else {
                // 基本クラスのDispose
                base.Dispose(false);
            }
        }
        #endregion

        // 部品検索パネルのデータ格納用クラス
        public class SearchItem {

            #region プロパティ

            /// <summary>
            /// ExternalID and ID together identify an element; the sleeve check handler builds its
            /// "ExternalID.ID" key from them.
            /// </summary>
            public uint ExternalID;            // 図面ID
            public uint ID;                    // 要素ID
            /// <summary>
            /// IsPaper reads this field; only a value of 0 counts as not paper.
            /// </summary>
            public uint LayoutID;              // レイアウトID
            public string Name1;               // 名前1
            public string Name2;               // 名前2
            public string EntityName;          // 図形名
            public string LayerName;           // レイヤー名
            public string PurposeName;         // 用途名
            public string PartsCode;           // 部品コード
            public string BaseFloorName;       // 基準階
            public string PositionText;        // 位置情報
            public string Property1;           // プロパティ名1
            public string Property2;           // プロパティ名2
            public string ContentText;         // 内容テキスト
            public Point BasePoint;        // 基準点
            public Box Box;                // 図形領域
            public PointArray OtherPoints;     // 追加点はここに作って使用する

            // 図面比較モードでラバー表示する文字色を指定。Emptyなら無視。（赤、黄、青）
            public Color RubberColor;

            #endregion

            // コンストラクダ

            public SearchItem() {
                // Color.Empty is the default, so no rubber text color applies unless a caller sets
                // one.
                this.RubberColor = Color.Empty;
            }

            // 用紙空間判定用
            public Boolean IsPaper {
                // For example, LayoutID 0 gives false and LayoutID 3 gives true.
                get { return (this.LayoutID == 0) ? false : true; }
            }
        }

        //20220517 定規用の連動先の点保持クラス
        public class LinkagePoint {
            //連動点の座標
            public Point linkPoint;
            //連動先のエンティティID
            public EntityKey linkageID;
            //連動パラメータ
            public string parameterKey;

            /// <summary>
            /// Builds a point linked to an entity and parameter key. The public fields and the
            /// properties below share the same storage, and SwapDrawPoints writes the fields
            /// directly.
            /// </summary>
            public LinkagePoint(Point point, EntityKey id, string key) {
                this.linkPoint = point;
                this.linkageID = id;
                this.parameterKey = key;
            }
            /// <summary>
            /// A point with no link: linkageID gets a default EntityKey and parameterKey an empty
            /// string.
            /// </summary>
            public LinkagePoint(Point point) {
                this.linkPoint = point;
                this.linkageID = new EntityKey();
                this.parameterKey = "";
            }

            //連動点の座標取得設定
            public Point LinkPoint {
                get { return this.linkPoint; }
                set { this.linkPoint = value; }
            }
            //連動エンティティのID取得設定
            public EntityKey LinkageID {
                get { return this.linkageID; }
                set { this.linkageID = value; }
            }
            //連動パラメータ取得設定
            public string ParameterKey {
                get { return this.parameterKey; }
                set { this.parameterKey = value; }
            }
        }

        //20220311 配管ルート情報テキスト
        public class RubberCreateItemOfRouteInfomationText {
            //環境に合わせて文字を置く位置を決める
            public enum AnchorTypes {
                Center,              // 文字の中央下辺
                Left,                // 文字の左下
                Right                // 文字の右下
            }

            /// <summary>
            /// These public fields are the storage behind the properties below, so writing through
            /// either path changes the same values.
            /// </summary>
            public Point textPoint;             // テキスト表示座標
            public string text;                 // テキスト
            public AnchorTypes anchor;           // アンカー
            public LinkagePoint entityPoint;

            // テキスト表示座標
            public Point TextPoint {
                get { return this.textPoint; }
                set { this.textPoint = value; }
            }

            // テキスト
            public string Text {
                get { return this.text; }
                set { this.text = value; }
            }

            // アンカー
            public AnchorTypes Anchor {
                get { return this.anchor; }
                set { this.anchor = value; }
            }

            public LinkagePoint EntityPoint {
                get { return this.entityPoint; }
                set { this.entityPoint = value; }
            }

            /// <summary>
            /// テキスト表示座標、連動点、アンカーに応じた文字範囲の端点を取得
            /// </summary>
            /// <returns>表示範囲に含める点</returns>
            public PointArray GetPointsIncludeFitRange(Point vector) {
                // Returns the points a fit-to-view range must include: textPoint, the linked
                // point, and the text's end points for the current anchor. entityPoint must be set
                // before this is called. Each end is raised by Point.ZVector * 300 and offset
                // along vector by the text length times a per-character amount.
                PointArray textArray = new PointArray();

                //表示座標
                textArray.Add(textPoint);//ドラッグドロップで動かす線

                textArray.Add(entityPoint.linkPoint);

                //文字のベースアンカーポイント
                switch (anchor) {
                    // For a Left anchor the text runs forward from textPoint. A 4-character text
                    // gives textPoint + vector * 600 + ZVector * 300.
                    case AnchorTypes.Left:
                        Point vectorLeft = Point.ZVector * 300;
                        Point widthLeft = vector * (text.Length * 150);
                        Point anchorLeft = textPoint + widthLeft + vectorLeft;
                        textArray.Add(anchorLeft);
                        break;
                    // For a Right anchor the text runs backward. A 4-character text gives
                    // textPoint - vector * 600 + ZVector * 300.
                    case AnchorTypes.Right:
                        Point vectorRight = Point.ZVector * 300;
                        Point widthRight = vector * (text.Length * 150);
                        Point anchorRight = textPoint - widthRight + vectorRight;
                        textArray.Add(anchorRight);
                        break;
                    // Center, and any other anchor value, adds both ends at 75 per character. A
                    // 4-character text gives textPoint ± vector * 300, each raised by ZVector *
                    // 300.
                    default:
                        Point vectorC = Point.ZVector * 300;
                        Point widthC = vector * (text.Length * 75);
                        Point anchorC = textPoint + widthC + vectorC;
                        textArray.Add(anchorC);//ドラッグドロップで動かす線

                        Point vectorC2 = Point.ZVector * 300;
                        Point width2C = vector * (text.Length * 75);
                        Point anchorC2 = textPoint - width2C + vectorC2;
                        textArray.Add(anchorC2);//ドラッグドロップで動かす線
                        break;
                }

                // The returned array holds 3 points for Left or Right and 4 points otherwise.
                return textArray;

            }
        }

        // 定規情報
        public partial class RubberCreateItemOfMeasure {
            // 寸法線ベクトル
            public Point measureVector;

            // 寸法線座標
            public Point measurePoint;

            // 図形の座標（リストで複数持つ）
            public List<LinkagePoint> drawPoints;

            // OKorNG判定テキスト
            public List<string> nGorOKTexts;

            // 寸法線ベクトル
            public Point MeasureVector {
                get { return this.measureVector; }
                set { this.measureVector = value; }
            }

            // 寸法線座標
            public Point MeasurePoint {
                get { return this.measurePoint; }
                set { this.measurePoint = value; }
            }

            // 図形の座標（リストで複数持つ）
            public LinkagePoint get_DrawPoint(Int32 index) {
                // Returns null when the list is null, the index is negative, or the index is Count
                // or more.
                var drawPoints = this.drawPoints;
                if ((drawPoints != null) && (index >= 0) && (index <= (drawPoints.Count - 1)))
                {
                    LinkagePoint value = this.drawPoints[index];
                    GC.KeepAlive(this);
                    return value;
                }

                GC.KeepAlive(this);
                return null;
            }

            // OKorNG判定テキスト
            public string get_NGorOKText(int index) {
                // Delegates to the indexer, so the same range rule applies and null is returned
                // outside it.
                return this[index];
            }

            /// <summary>
            /// IndexerName gives the indexer the metadata name NGorOKTextItem instead of the
            /// default Item.
            /// </summary>
            [System.Runtime.CompilerServices.IndexerName("NGorOKTextItem")]
            public string this[int index] {
                get {
                    // Returns null for a null list or an index outside 0 to Count - 1.
                    if (this.nGorOKTexts != null && index >= 0
                        && index <= this.nGorOKTexts.Count - 1) {
                        var result = nGorOKTexts[index];
                        GC.KeepAlive(this);
                        return result;
                    } else {
                        GC.KeepAlive(this);
                        return null;
                    }

                }
            }

            // OKorNG判定テキスト
            public List<string> OKorNGTexts {
                // Exposes the same list the indexer and NGorOKTextsCount read; setting it replaces
                // that list for all of them.
                get { return this.nGorOKTexts; }
                set { this.nGorOKTexts = value; }
            }

            // 図形の座標を点を追加
            public void AddDrawPoints(LinkagePoint point) {
                // The list is created on first add, so a new instance with no points reports a
                // count of 0.
                if (this.drawPoints == null) {
                    this.drawPoints = new List<LinkagePoint>();
                }

                this.drawPoints.Add(point);
                GC.KeepAlive(this);
            }

            // 図形の座標を点を挿入
            public void InsertDrawPoints(Int32 index, LinkagePoint point) {
                if (this.drawPoints == null) {
                    this.drawPoints = new List<LinkagePoint>();
                }

                // List.Insert accepts indices from 0 to Count inclusive; the list is created first
                // if needed.
                this.drawPoints.Insert(index, point);
                GC.KeepAlive(this);
            }

            // 図形の座標を点を削除
            public void RemoveAtDrawPoints(Int32 index) {
                var drawPoints = this.drawPoints;
                if (drawPoints != null) {
                    // Nothing happens when no points were ever added.
                    drawPoints.RemoveAt(index);
                    GC.KeepAlive(this);
                }
            }

            public void SwapDrawPoints(Int32 swap0, Int32 swap1) {
                // Acts only when both indices are in range. It swaps the contents of the two
                // LinkagePoint objects rather than their list slots, so each object stays at its
                // index and outside references see the swapped values. A temporary copy holds
                // swap0's values, and equal indices leave the point unchanged.
                if (((0 <= swap0) && (swap0 < this.drawPoints.Count)) && ((0 <= swap1) && (swap1 < this.drawPoints.Count))) {
                    LinkagePoint drawPoints = new LinkagePoint(this.drawPoints[swap0].linkPoint, this.drawPoints[swap0].linkageID, this.drawPoints[swap0].parameterKey);
                    this.drawPoints[swap0].linkPoint = this.drawPoints[swap1].linkPoint;
                    this.drawPoints[swap0].linkageID = this.drawPoints[swap1].linkageID;
                    this.drawPoints[swap0].parameterKey = this.drawPoints[swap1].parameterKey;
                    this.drawPoints[swap1].linkPoint = drawPoints.linkPoint;
                    this.drawPoints[swap1].linkageID = drawPoints.linkageID;
                    this.drawPoints[swap1].parameterKey = drawPoints.parameterKey;
                }
                GC.KeepAlive(this);
            }

            /// <summary>
            /// Returns 0 when no points list exists yet.
            /// </summary>
            public Int32 DrawPointsCount() {
                var drawPoints = this.drawPoints;
                if (drawPoints != null) {
                    var result = drawPoints.Count;
                    GC.KeepAlive(this);
                    return result;
                }

                GC.KeepAlive(this);
                return 0;
            }

            /// <summary>
            /// Returns 0 when no text list has been set.
            /// </summary>
            public Int32 NGorOKTextsCount() {
                var nGorOKTexts = this.nGorOKTexts;
                if (nGorOKTexts != null) {
                    var result = nGorOKTexts.Count;
                    GC.KeepAlive(this);
                    return result;
                }

                GC.KeepAlive(this);
                return 0;
            }
        }
    }
}
