/*
 * Event handlers for the Excel data-link definition dialog, all working on the shared
 * spreadsheetGearView, dgvResultManager and dataLinkSetting state. They copy detailed cell-range
 * settings from the shown sheet to other sheets, and keep the board-link frame and its tooltip in
 * step with the board-link sub-dialog. They also shift cell references for the marker dialog, edit
 * and reorder the property list (reserved rows are locked in marker design mode), page through
 * found parts, and open drop-down filter and keyword dialogs whose close handlers write back into
 * dataLinkSetting. After the property list changes, handlers call SaveItemSettingParameter and
 * then ReflectSearchResultsToDataGridViewResult with displayPartsInfoIndex, so the grid shows the
 * current part. Most handlers end with GC.KeepAlive(this), which keeps the form reachable up to
 * that call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Tools;
using SystemColors = System.Drawing.SystemColors;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands
{
    /// <summary>
    /// データリンク「定義方法」ダイアログ.
    /// </summary>
    public partial class DataLinkDefineExcelDialog: Form, IHelpTopic, Forms.IMoveFocusByEnterKey
    {
        #region コントロールイベントデリゲート

        /// <summary>
        /// 定義方法_Excelの設定をコピー ボタン.Click イベントハンドラ
        /// </summary>
        private void ButtonSettingCopy_Click(object sender, System.EventArgs e)
        {
            // 他シートの情報を取得
            var sheetNames = new Dictionary<int, string>();
            // TryGetSheetNameList fills the dictionary with sheet index to sheet name. If it
            // fails, no copy dialog is shown and nothing changes.
            if (!spreadsheetGearView.TryGetSheetNameList(sheetNames))
            {
                GC.KeepAlive(this);
                return;
            }

            // 表示されているシートのインデックスを取得
            int selectSheetIndex = spreadsheetGearView.GetActiveSheetIndex();

            // 主要設定のシートと設定済みシート名の取得
            int mainSheetIndex = spreadsheetGearView.FrameList.GetMainCellRangeFrame().SheetIndex;
            // Names of sheets that already carry settings. They become HasSetting on each row,
            // which later decides whose existing sub-range frames are wiped before the copy.
            StringCollection settingSheetNames = GetSettingSheetNames();

            // コピー先シートの表示セットアップ
            var items = new List<DataLinkDefineExcelSettingCopyDialog.Item>();
            // Builds one dialog row per sheet except the shown one, because the shown sheet is the
            // copy source. For example, with sheets 0, 1 and 2 and sheet 1 active, rows are made
            // for sheets 0 and 2.
            foreach (int i in sheetNames.Keys)
            {
                // 選択シート以外
                if (i != selectSheetIndex)
                {
                    var item = new DataLinkDefineExcelSettingCopyDialog.Item();
                    item.SheetIndex = i;

                    // 名称の取得
                    string sheetName = sheetNames[i];
                    item.SheetName = sheetName;
                    // HasSetting is true when this sheet's name appears among the already
                    // configured sheet names.
                    item.HasSetting = settingSheetNames.Contains(sheetName) ? true : false;

                    // 主要設定が有るかを取得
                    int flag = i == mainSheetIndex ? 1 : 0;
                    // Only the sheet that holds the main cell-range frame is flagged as having the
                    // main setting.
                    item.HasMainSetting = flag != 0;

                    items.Add(item);
                }
            }

            // ダイアログの設定する
            var dialog = new DataLinkDefineExcelSettingCopyDialog();
            dialog.Items = items;

            var result = Application.ModalDialog.Show(dialog, "CmdPanel.DataLinkDefineExcelDialog.DataLinkDefineExcelSettingCopyDialog.Size");
            // On any result other than OK the handler falls through and changes nothing.
            if (result == DialogResult.OK)
            {
                // 選択シートの名称を取得
                string selectSheetName = spreadsheetGearView.GetSheetName(selectSheetIndex);

                // 選択シートと同名のセル範囲を取得
                var cellRanges = new List<DataLinkCellRange>();
                // The source ranges are every defined cell range whose sheet name equals the shown
                // sheet's name. They serve as templates that are cloned for each destination
                // sheet.
                foreach (DataLinkCellRange range in GetCellRange())
                {
                    if (range.SheetName == selectSheetName)
                    {
                        cellRanges.Add(range);
                    }
                }

                // 他シートの詳細設定を除去
                var subRangeFrames = spreadsheetGearView.FrameList.GetSubCellRangeFrames();
                var removeFrameIDs = new StringCollection();
                // Collects the IDs of sub-range frames on each destination sheet that is both
                // checked for copying and already configured. The Contains check keeps each ID
                // once.
                foreach (var item in dialog.Items)
                {
                    if (item.IsCopied && item.HasSetting)
                    {
                        for (int i = 0; i < subRangeFrames.Length; i++)
                        {
                            var frame = subRangeFrames[i];
                            if (frame.SheetIndex == item.SheetIndex && !removeFrameIDs.Contains(frame.ID))
                            {
                                removeFrameIDs.Add(frame.ID);
                            }
                        }
                    }
                }

                // Frames are removed and renumbered only when something was collected. Renumbering
                // closes the gaps in displayed sub-range names that the removals leave.
                if (removeFrameIDs.Count > 0)
                {
                    // 各シートにある詳細設定を除去
                    foreach (string frameID in removeFrameIDs)
                    {
                        spreadsheetGearView.RemoveFrame(frameID);
                    }

                    // 画面上の名称を削除によるズレ防止に更新する
                    spreadsheetGearView.RenumberIndexOfSubRanges();
                }

                // 詳細設定の挿入する位置を取得
                int insertIndex;
                // New sub ranges are appended after the last frame. If the last frame is the main
                // range there are no sub ranges yet, so insertion starts at 0. Otherwise it starts
                // after the last index; for example, a last sub frame with Index 3 gives
                // insertIndex 4.
                DataLinkCellRangeFrame lastFrame = spreadsheetGearView.GetLastRangeFrame();
                if (lastFrame.ID == "CellRange.Main")
                {
                    insertIndex = 0;
                }
                else
                {
                    insertIndex = lastFrame.Index + 1;
                }

                // 選択したコピー先シートに詳細設定する
                foreach (var item in dialog.Items)
                {
                    if (item.IsCopied)
                    {
                        var destCellRanges = new List<DataLinkCellRange>();
                        foreach (DataLinkCellRange range in cellRanges)
                        {
                            // Each template is cloned so the source sheet's ranges stay untouched.
                            // Only the left-top cell's sheet name and defined sheet index are
                            // moved to the destination.
                            DataLinkCellRange cloneRange = range.Clone();
                            cloneRange.LeftTopCell.SheetName = item.SheetName;
                            cloneRange.LeftTopCell.DefinedSheetIndex = item.SheetIndex;
                            destCellRanges.Add(cloneRange);
                        }

                        // SetSubCellRange returns the next insertion index. Feeding it back makes
                        // the sheets copied later append after the ones copied earlier.
                        insertIndex = SetSubCellRange(insertIndex, item.SheetIndex, destCellRanges);
                    }
                }

                // 描画を更新します
                spreadsheetGearView.CreateAddAreaOnLastRange();
                spreadsheetGearView.UpdateAttrItems();
                spreadsheetGearView.UpdateStaticItems();
                spreadsheetGearView.Invalidate();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 定義方法_Excel.MouseEnter イベントハンドラ
        /// </summary>
        private void ElBoardLinkDialog_MouseEnter(object sender, System.EventArgs e)
        {
            // The spreadsheet view's tooltip is switched off while the pointer is over the
            // board-link dialog, and switched back on by the MouseLeave handler.
            spreadsheetGearView.ActiveToolTip(false);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 定義方法_Excel.MouseLeave イベントハンドラ
        /// </summary>
        private void ElBoardLinkDialog_MouseLeave(object sender, System.EventArgs e)
        {
            spreadsheetGearView.ActiveToolTip(true);
           GC.KeepAlive(this);
        }

        /// <summary>
        /// 定義方法_Excel.Closed イベントハンドラ
        /// </summary>
        private void ElBoardLinkDialog_Closed(object sender, System.EventArgs e)
        {
            // The first close of the board-link dialog is special. If it closes without OK, the
            // ElBoardLink attribute frame placed for it is removed again. IsFirstTime is cleared
            // before that, so later closes skip this branch.
            DataLinkElBoardLinkDialog dialog = this.elBoardLinkDialog;
            if (dialog.IsFirstTime)
            {
                dialog.IsFirstTime = false;

                // Cancelならば、テキストリンク追加が中止されたとみなし、配置した枠を削除する
                if (this.elBoardLinkDialog.DialogResult != DialogResult.OK)
                {
                    // 現在の見掛けの選択範囲
                    SpreadsheetGear.IRange selectRange = this.spreadsheetGearView.RangeSelection;

                    // 存在するのか
                    string ownerID = "ElBoardLink";
                    // If no frame is owned by the "ElBoardLink" ID there is nothing to remove, and
                    // the tooltip update below is skipped as well.
                    var frame = this.spreadsheetGearView.FrameList.GetAttrItemFrame(ownerID);
                    if (frame == null)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    // 削除
                    this.spreadsheetGearView.SelectCell(frame.SheetIndex, frame.Row, frame.Column, 1, 1);
                    PerformRemoveAttrItemButtonClick();

                    // 見掛けの選択範囲に戻す
                    if (selectRange.ColumnCount > 0 && selectRange.RowCount > 0)
                    {
                        this.spreadsheetGearView.SelectCell(selectRange);
                    }

                    GC.KeepAlive(this);
                    return;
                }
            }

            // 詳細設定を変更したか
            if (this.elBoardLinkDialog.DialogResult == DialogResult.OK)
            {
                // An OK close marks the search results dirty because the board-link details may
                // have changed.
                this.isDirtySearchResult = true;
            }

            // ToolTipTextを更新します
            // -- プロパティ定義登録名
            string propertyID = "ElBoardLink";
            DataLinkElBoardLink value = this.elBoardLink;
            Command command = this.Command;
            // The tooltip is a fixed heading line followed by the command's board-type text for
            // the current elBoardLink. It is applied to every attribute frame registered under the
            // same property ID.
            string texts = "盤の管理" + "\r\n" + command.GetElBoardTypeText(value);
            this.spreadsheetGearView.FrameList.SetAttrItemFramesToolTipText(propertyID, texts);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定出力_条件マッピング設定ダイアログ.MappingButtonClicked イベントハンドラ
        /// </summary>
        private void DataLinkDefineMarkerCommentDialog_MappingButtonClicked(object sender, EventArgs e)
        {
            // Senders of any other type are ignored. A null list returned by the mapping dialog
            // leaves the marker dialog's list unchanged.
            var dialog = sender as DataLinkDefineMarkerCommentDialog;
            if (dialog != null)
            {
                var list = dialog.GetValueMappingList();
                var newList = this.ShowMarkerConditionMappingSettingDialog(list);
                if (newList != null)
                {
                    dialog.SetValueMappingList(newList);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 指定出力_条件マッピング設定ダイアログ.ExcelCountRequest イベントハンドラ
        /// </summary>
        private void DataLinkDefineMarkerCommentDialog_ExcelCountRequest(object sender, DataLinkDefineMarkerCommentDialog.ExcelCountEventArg arg)
        {
            // Error is set up front so that every early return reports failure. It is cleared only
            // after a shifted cell name has been resolved.
            arg.Error = true;

            // 指定セルを取得
            int sheetIndex = arg.SheetIndex;

            int row, column;
            // Resolves the A1-style name on the given sheet. A null range means the name did not
            // resolve, and the request fails.
            SpreadsheetGear.IRange range = this.spreadsheetGearView.GetCellByReferenceStyleA1(sheetIndex, arg.CellName);
            if (range == null)
            {
                GC.KeepAlive(this);
                return;
            }
            row = range.Row;
            column = range.Column;

            // ずらすセルのオフセットを取得
            Size cellSize = this.spreadsheetGearView.GetCellSize(sheetIndex, row, column);

            // ずらす方向の調整
            if (arg.IsRowDir)
            {
                row += cellSize.Height;
            }
            else
            {
                column += cellSize.Width;
            }

            // ずらしたセルを取得
            // マージセルの場合、Left-Topセルを取得する
            SpreadsheetGear.IRange newRange = this.spreadsheetGearView.GetCell(sheetIndex, row, column);

            // nullならば存在しないはず
            if (newRange == null)
            {
                // No cell at the shifted position means the shift ran off the sheet, so Error
                // stays true.
                GC.KeepAlive(this);
                return;
            }

            // セル名を取得
            string cellName = this.spreadsheetGearView.GetCellNameByReferenceStyleA1(newRange);

            // セル名称がIsnullで無ければ取得OKとみなす
            if (!string.IsNullOrEmpty(cellName))
            {
                // The caller receives the A1 name of the shifted cell in place of the one it sent.
                arg.CellName = cellName;
                arg.Error = false;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定出力_プロパティ定義登録ボタン_設定登録ボタン.ButtonClick イベントハンドラ
        /// </summary>
        private void FlatButtonSetting_ButtonClick(object sender, System.EventArgs e)
        {
            // 設定ダイアログ表示
            this.ShowPropertySettingDialog(DataLinkDefineExcelPropertySettingDialog.DialogType.Item, (FlatButton)sender);
        }

        /// <summary>
        /// 指定出力_プロパティ定義登録キー項目.ButtonClick イベントハンドラ
        /// </summary>
        private void FlatButtonKey_ButtonClick(object sender, System.EventArgs e)
        {
            // 設定ダイアログ表示
            this.ShowPropertySettingDialog(DataLinkDefineExcelPropertySettingDialog.DialogType.Key, (FlatButton)sender);
        }

        /// <summary>
        /// 指定出力_ソート順項目.ButtonClick イベントハンドラ
        /// </summary>
        private void FlatButtonOrder_ButtonClick(object sender, System.EventArgs e)
        {
            // In marker design mode a marker-order dialog is used instead of the property setting
            // dialog. It is fed the current order, the allowable marker properties and the
            // category list, and an OK result stores its order back into markerOrder.
            if(this.isDrawingMarkerDesignMode)
            {
                var dlg = new DataLinkDefineMarkerOrderDialog();
                dlg.MarkerOrder = this.markerOrder;
                dlg.Proplib = this.CreateDrawingMarkerAllowableProperties();
                dlg.CategoryListOrder = Application.PropertyInfos.GetCategoryList(this.LoadedExternalPropertyNames, this.CustomPropertySettings);
                // Uses the same row-added handler as the property selection dialog, so added rows
                // are filled the same way.
                dlg.PropertySelectRowsAdded += this.PropertyExportPropertySelectDialog_RowsAdded;
                if (Application.ModalDialog.Show(dlg) == System.Windows.Forms.DialogResult.OK)
                {
                    this.markerOrder = dlg.MarkerOrder;
                }
            }
            else
            {
                // 設定ダイアログ表示
                ShowPropertySettingDialog(DataLinkDefineExcelPropertySettingDialog.DialogType.Order, (FlatButton)sender);
            }
        }

        /// <summary>
        /// 定義方法_プロパティ定義登録.リストから追加ボタン.Click イベントハンドラ
        /// </summary>
        private void ButtonItemAddFromList_ButtonClick(object sender, EventArgs e)
        {
            // 表示するプロパティ定義名を取得
            DataLinkPropertyLibrary proplib;
            // The candidate properties come from the drawing-marker set in marker design mode and
            // from the Item-type allowable set otherwise.
            if(this.isDrawingMarkerDesignMode)
            {
                proplib = this.CreateDrawingMarkerAllowableProperties();
            }
            else
            {
                proplib = this.CreateAllowableProperties(DataLinkDefineExcelPropertySettingDialog.DialogType.Item);
            }

            // 一覧に未登録のプロパティを取得
            ValueList reserved = this.GetReservedPropertiesNoInnerProperty();
            var propertyIDs = new System.Collections.Specialized.StringCollection();
            // Offers only property IDs that are not already rows in the result grid. Reserved
            // properties are handled separately below and passed as extra IDs.
            foreach (string propertyID in proplib.GetAllPropertyIDs(reserved))
            {
                if (!this.dgvResultManager.ContainsProperty(propertyID))
                {
                    propertyIDs.Add(propertyID);
                }
            }

            var extraPropertyIDs = new List<PropertyInfo>();
            foreach (PropertyInfo info in proplib.GetReservedPropertyIDs(reserved))
            {
                if (!this.dgvResultManager.ContainsProperty(info.ID))
                {
                    extraPropertyIDs.Add(info);
                }
            }

            // ダイアログを設定
            var dialog = new PropertyExportPropertySelectDialog();
            // The selection dialog is restricted and extended through these flags before it is
            // shown.
            dialog.NotTextLinkOnly = true;
            dialog.ShowElBoardInfo = true;
            dialog.ShowPartsStemInfo = true;
            dialog.PropertyIDs = propertyIDs;
            dialog.ExtraPropertyIDs = extraPropertyIDs;
            dialog.CheckDataLink = true;

            // 表示する取合いプロパティ値
            // 値は追加時に検知
            var validCol = new DataGridViewTextBoxColumn();
            validCol.Name = "dataLinkPropertyValueColumn";
            validCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            validCol.ReadOnly = true;
            validCol.SortMode = DataGridViewColumnSortMode.NotSortable;
            validCol.HeaderText = "プロパティ値";
            dialog.AddColumn(validCol);
            dialog.DataGridViewRowsAdded += this.PropertyExportPropertySelectDialog_RowsAdded;

            // ダイアログの初期幅を設定する
            var defaults = new List<string>();
            // Sample strings passed to SetDefaultWidth to size the dialog. The viewpoint text
            // comes from the view's value list when it has that name, and is empty otherwise. The
            // last sample is three runs of 15 'M' characters joined by " | ".
            defaults.Add("プロパティ以外の項目(イメージ)");
            var valueList = Application.ValueLists[this.spreadsheetGearView.ValueListID];
            if (valueList != null && valueList.ContainsName("DataLink.ViewpointIsometricUpRightFront"))
            {
                defaults.Add(valueList.get_ValueOfName("DataLink.ViewpointIsometricUpRightFront"));
            }
            else
            {
                defaults.Add("");
            }
            var elBoardInfoValue = new string('M', 15);
            defaults.Add($"{elBoardInfoValue} | {elBoardInfoValue} | {elBoardInfoValue}");
            dialog.SetDefaultWidth(defaults);

            // 一括設定ダイアログの表示
            var result = Application.ModalDialog.Show(dialog, "CmdPanel.DataLinkDefineExcelDialog.DataLinkDefineExcelPropertySettingDialog.SelectDlg.Size");
            if (result == DialogResult.OK)
            {
                // 取得したプロパティ名を一覧に追加する
                foreach (string t in dialog.GetSelectPropertyIDs())
                {
                    // IDs that the library cannot resolve are skipped. IsKey is taken from whether
                    // the ID is among keyPropertyIDs.
                    DataLinkProperty dataLinkProperty = proplib.GetProperty(t);

                    // 存在しない場合は追加しない
                    if (dataLinkProperty != null)
                    {
                        var item = new PropertyIDItem();
                        item.IsKey = this.keyPropertyIDs.Contains(t);
                        item.ID = t;
                        item.Category = dataLinkProperty.CategoryName;
                        item.Name = dataLinkProperty.PropertyName;
                        this.dgvResultManager.AddPropertyInfo(item);
                    }
                }

                // The settings are saved and the grid is redrawn for the part currently shown,
                // once for the whole batch.
                this.SaveItemSettingParameter();
                this.ReflectSearchResultsToDataGridViewResult(this.displayPartsInfoIndex);
            }
        }

        /// <summary>
        /// 指定出力_プロパティ定義登録_項目追加ボタン.ButtonClick イベントハンドラ
        /// </summary>
        private void ButtonItemAdd_ButtonClick(object sender, EventArgs e)
        {
            // A null argument asks for a new item. Item1 is the OK flag, and Item2 is the item or
            // null when the entry was not valid.
            Tuple<bool, PropertyIDItem> result = this.ShowSelectDialog(null);
            if (result.Item1)
            {
                // OKの場合
                var addItem = result.Item2;
                if (addItem != null)
                {
                    // 重複追加防止
                    if (this.dgvResultManager.ContainsProperty(addItem.ID))
                    {
                        Application.MessageBox.ShowError("すでに存在するプロパティ項目です。", this.Text);
                    }
                    else
                    {
                        this.dgvResultManager.AddPropertyInfo(addItem);
                        this.SaveItemSettingParameter();
                        this.ReflectSearchResultsToDataGridViewResult(this.displayPartsInfoIndex);
                    }
                }
                else
                {
                    Application.MessageBox.ShowError("設定したプロパティ項目は正しくありません。", this.Text);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定出力_プロパティ定義登録_項目編集ボタン.ButtonClick イベントハンドラ
        /// </summary>
        private void ButtonItemEdit_ButtonClick(object sender, EventArgs e)
        {
            // Editing runs only while the edit button is visible and enabled, which also guards
            // the double-click path that calls this handler.
            if (this.buttonItemEdit.Visible && this.buttonItemEdit.Enabled)
            {
                var selected = this.dgvResultManager.GetTopSelectedPropertyInfo();
                var result = this.ShowSelectDialog(selected);
                if (result.Item1)
                {
                    // OKの場合
                    var item = result.Item2;
                    if (item != null)
                    {
                        // The replacement is keyed by the old ID, so an edit may change the
                        // property ID itself.
                        this.dgvResultManager.ReplacePropertyInfo(selected.ID, item);
                        this.SaveItemSettingParameter();
                        this.ReflectSearchResultsToDataGridViewResult(this.displayPartsInfoIndex);
                    }
                    else
                    {
                        Application.MessageBox.ShowError("設定したプロパティ項目は正しくありません。", this.Text);
                    }
                }

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 指定出力_プロパティ定義登録_項目削除ボタン.Click イベントハンドラ
        /// </summary>
        private void ButtonItemDelete_ButtonClick(object sender, EventArgs e)
        {
            // Removes every selected row, then saves and redraws the grid.
            this.dgvResultManager.RemoveSelectedProperties();
            this.SaveItemSettingParameter();
            this.ReflectSearchResultsToDataGridViewResult(this.displayPartsInfoIndex);
        }

        private void buttonItemSpuit_ButtonClick(object sender, System.EventArgs e)
        {
            // Records the key and closes this form with DialogResult.Abort.
            this.SpuitKey = "DataLink.DataLinkParameter";
            this.DialogResult = DialogResult.Abort;
            this.Close();
        }

        private void DataGridViewResult_CellBeforeSelect(object sender, DataGridViewBeforeSelectCancelEventArgs e)
        {
            bool clicked = false;
            // ClickedPropertyListIcon returns whether the icon click applies, and reports through
            // clicked which action to take. When clicked is true, the row selection is cancelled
            // and a pick-from-sheet session starts. Otherwise the selected properties' cell frames
            // are cleared.
            if (this.ClickedPropertyListIcon(e, ref clicked))
            {
                e.Cancel = clicked;

                // マウス入力によるSpuit操作開始/終了
                if (clicked)
                {
                    // インデックスの初期化
                    this.propIDToCellsInfo = new PropertyIDToCellsInfo();

                    // スポイトの操作開始を設定する
                    var panel = new SpuitablePanel();
                    // The overlay panel drives picking on the spreadsheet view, allows scrolling
                    // and wheel input, and keeps panelZoom usable during the session.
                    panel.SpuitableControl = this.spreadsheetGearView;
                    panel.UseScrollBar = true;
                    panel.UseMouseWheel = true;
                    panel.UseControls.Add(this.panelZoom);

                    // 開始ハンドラを追加
                    panel.MouseMove += this.SpuitablePanel_CellRangeSpreadsheetGearViewMouseMove;
                    panel.MouseClick += this.SpuitablePanel_CellRangeSpreadsheetGearViewMouseClick;

                    // Menu.Clickハンドラを定義する
                    panel.MenuCancelClicked += this.SpuitablePanel_MenuCancelClicked;

                    // 専用パネルを取り付け
                    panel.Attach(this);

                    // 操作途中の情報をメッセージ表示する
                    this.SetOperationMessage();
                }
                else
                {
                    // elBoardLink情報ダイアログを閉じる
                    this.CloseElBoardLinkDialog();

                    // 追加中の枠ならば枠を破棄する
                    this.spreadsheetGearView.TerminateAddSubRangeFrame();

                    // 入力されているセル範囲の枠と文字列を削除
                    foreach (PropertyIDItem info in this.dgvResultManager.GetSelectedPropertyInfoList())
                    {
                        // Deletes the frames and text of each cell range bound to a selected
                        // property.
                        RemoveFramesInSelectedCells(this.spreadsheetGearView.GetAttrItemCellRange(info.ID));
                    }
                    this.dataGridViewResult.Refresh();

                    // ボタンの状態を更新
                    UpdateButtonState();

                    // 操作途中の情報を更新する
                    this.SetOperationMessage();
                }
            }
        }

        private void DataGridViewResult_SelectionChanged(object sender, System.EventArgs e)
        {
            // DataLink定義上のマーカー設計の場合
            if(this.isDrawingMarkerDesignMode)
            {
                // 高さ指定式プロパティ用のマーカータイプを変更する
                this.UpdateDrawingMarkerTypeItemComboBox();
            }

            // The mode is changed only when the attribute frames were reflected from the selected
            // property items. The button state is refreshed in every case, using the current
            // selection.
            bool reflect = this.ReflectAttrItemFrameByPropertyItems();

            // 見掛上の選択セル範囲
            SpreadsheetGear.IRange selectRange = this.spreadsheetGearView.RangeSelection;

            // 選択枠に応じてモードを変更する
            if (reflect)
            {
                this.ChangeModeBySelectFrame(selectRange);
            }

            UpdateButtonState(selectRange);
        }

        private void DataGridViewResult_EnabledChanged(object sender, System.EventArgs e)
        {
            // ReadOnly時の固有色
            if (this.dataGridViewResult.Enabled)
            {
                // When enabled, the colours stored in the dgv fields are restored.
                this.dataGridViewResult.BackgroundColor = this.dgvBackgroundColor;
                this.dataGridViewResult.DefaultCellStyle.BackColor = this.dgvDefaultCellStyleBackColor;
                this.dataGridViewResult.DefaultCellStyle.ForeColor = this.dgvDefaultCellStyleForeColor;
                this.dataGridViewResult.ColumnHeadersDefaultCellStyle.BackColor = this.dgvColumnHeadersDefaultCellStyleBackColor;
                this.dataGridViewResult.ColumnHeadersDefaultCellStyle.ForeColor = this.dgvColumnHeadersDefaultCellStyleForeColor;
                this.dataGridViewResult.EnableHeadersVisualStyles = this.dgvEnableHeadersVisualStyles;
            }
            else
            {
                // When disabled, system control and gray-text colours are used. Header visual
                // styles are turned off because WinForms ignores header style colours while
                // EnableHeadersVisualStyles is true.
                Color backgroundColor = SystemColors.Control;
                Color cellStyleBackColor = SystemColors.Control;
                Color cellStyleForeColor = SystemColors.GrayText;
                Color columnHeadersCellStyleBackColor = SystemColors.Control;
                Color columnHeadersCellStyleForeColor = SystemColors.GrayText;
                this.dataGridViewResult.BackgroundColor = backgroundColor;
                this.dataGridViewResult.DefaultCellStyle.BackColor = cellStyleBackColor;
                this.dataGridViewResult.DefaultCellStyle.ForeColor = cellStyleForeColor;
                this.dataGridViewResult.ColumnHeadersDefaultCellStyle.BackColor = columnHeadersCellStyleBackColor;
                this.dataGridViewResult.ColumnHeadersDefaultCellStyle.ForeColor = columnHeadersCellStyleForeColor;
                this.dataGridViewResult.EnableHeadersVisualStyles = false;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 対象プロパティ
        /// 行移動が開始される直前に発生します.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridViewResult_RowsMoveStart(object sender, DataGridViewRowsMoveStartEventArgs e)
        {
            // DataLink定義上のマーカー設計の場合
            if(this.isDrawingMarkerDesignMode)
            {
                // In marker design mode a drag is cancelled as soon as any dragged row holds a
                // reserved property.
                var reserved = this.GetReservedPropertiesNoInnerProperty();

                // 予約済みの場合は行入れ替えを行わせない
                foreach (int rowIntex in e.RowIndexes)
                {
                    PropertyIDItem item = this.dgvResultManager.GetPropertyInfo(rowIntex);
                    if (reserved.ContainsName(item.ID))
                    {
                        e.Cancel = true;
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 対象プロパティ
        /// 行移動が発生する前に発生します.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridViewResult_RowsMove(object sender, DataGridViewRowsMoveEventArgs e)
        {
            // DataLink定義上のマーカー設計の場合
            if(this.isDrawingMarkerDesignMode)
            {
                var reserved = this.GetReservedPropertiesNoInnerProperty();
                // Row count taken before any target is adjusted. A target at or past it, such as a
                // drop after the last row, is left unchanged.
                int rowCount = this.dgvResultManager.Count;

                // 予約済みの場合は行入れ替えを行わせない
                foreach (int rowIntex in e.RowIndexes)
                {
                    PropertyIDItem item = this.dgvResultManager.GetPropertyInfo(rowIntex);
                    // A reserved row in the moved set rejects the move: RowsMove is set to false
                    // and the target to -1.
                    if (item != null && reserved.ContainsName(item.ID))
                    {
                        e.RowsMove = false;
                        e.TargetRowIndex = -1;
                        GC.KeepAlive(this);
                        return;
                    }
                }

                // 移動先以降で未予約の位置を割り当てる
                if (e.TargetRowIndex < rowCount)
                {
                    // The target is moved forward to the first non-reserved row at or after it.
                    // For example, with rows 0 to 4 where rows 2 and 3 are reserved, a target of 2
                    // becomes 4. If the scan reaches the end without finding one, the move is
                    // rejected.
                    int index = e.TargetRowIndex;
                    if (index < this.dgvResultManager.Count)
                    {
                        for (; ; )
                        {
                            PropertyIDItem item = this.dgvResultManager.GetPropertyInfo(index);
                            if (item != null && !reserved.ContainsName(item.ID))
                            {
                                // 見つかった
                                e.TargetRowIndex = index;
                                GC.KeepAlive(this);
                                return;
                            }

                            index++;
                            if (index >= dgvResultManager.Count)
                            {
                                break;
                            }
                        }
                    }

                    // 見つからなかった
                    e.RowsMove = false;
                    e.TargetRowIndex = -1;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定出力_プロパティ定義登録_一覧表.CellDoubleClick イベントハンドラ
        /// </summary>
        private void DataGridViewResult_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header and row-header cells report negative indexes and are ignored, so only data
            // cells open the edit dialog.
            if ((e.RowIndex >= 0) && (e.ColumnIndex >= 0))
            {
                if (this.buttonItemEdit.Visible && this.buttonItemEdit.Enabled)
                {
                    ButtonItemEdit_ButtonClick(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Lot単位で、部材数を表示を行う
        /// </summary>
        private void ButtonIncrement_Click(object sender, EventArgs e)
        {
            // displayPartsInfoIndex runs from 0 to partsCount - 1. For example, with 3 parts and
            // index 2, newIndex 3 is out of range and nothing changes. The grid is refreshed only
            // when search results exist for dataLinkTypeName and there are parts. The count
            // display is updated in every case.
            int partsCount = this.GetPartsCount();
            int newIndex = this.displayPartsInfoIndex + 1;
            if (newIndex < partsCount)
            {
                this.displayPartsInfoIndex = newIndex;

                // 検索データからLOTごとに取得して出力する
                if (this.searchResults.Contains(this.dataLinkTypeName) && partsCount > 0)
                {
                    this.ReflectSearchResultsToDataGridViewResult(this.displayPartsInfoIndex);
                }
            }

            this.ShowCurrentDisplayPartsCount(partsCount);
        }

        /// <summary>
        /// Lot単位で、部材数を表示を行う
        /// </summary>
        private void ButtonDecrement_Click(object sender, EventArgs e)
        {
            int partsCount = this.GetPartsCount();
            int oldIndex = this.displayPartsInfoIndex;
            // Stops at 0. It otherwise mirrors the increment handler.
            if (oldIndex > 0)
            {
                this.displayPartsInfoIndex = oldIndex - 1;

                // 検索データからLOTごとに取得して出力する
                if (this.searchResults.Contains(this.dataLinkTypeName) && partsCount > 0)
                {
                    this.ReflectSearchResultsToDataGridViewResult(this.displayPartsInfoIndex);
                }
            }

            this.ShowCurrentDisplayPartsCount(partsCount);
        }

        /// <summary>
        /// データ参照設定(検索範囲の設定).ButtonClick イベントハンドラ
        /// </summary>
        private void FlatButtonTerget_ButtonClick(object sender, EventArgs e)
        {
            // DataLink定義上のマーカー設計の場合
           if(this.isDrawingMarkerDesignMode)
            {
                // In marker design mode a marker filter dialog opens as a drop-down below the
                // button, using the button's screen rectangle. It is shown modelessly, and its
                // result is applied in MarkerFilterSettingsDlg_DialogClosed.
                var dialog = this.CreateMarkerFilterSettingsDlg();
                dialog.DialogClosed += this.MarkerFilterSettingsDlg_DialogClosed;
                var size = dialog.Size;
                Rectangle bound = this.panelSearch.RectangleToScreen(this.flatButtonTerget.Bounds);
                dialog.Bounds = Forms.ControlPaint.GetDropDownBounds(bound, size);
                dialog.Show(this);
           }
           else
           {
                // 対象設定を抜き出す(ダイアログ終了時に設定が変わってるかをもとめる)
                DataLinkTarget target = dataLinkSetting.RebroSearch.Target.Clone();

                // メニュー中は図面選択ができるかをきめる
                byte mode = this.Mode == DataLinkDefineExcelDialog.DialogMode.ElBoardToCell || this.elBoardLink != null ? (byte)1 : (byte)0;

                // ダイアログの初期化
                var dialog = new PartsSearchTergetDialog(this.Command.PartsSearchPanel.Document, target, mode != 0);
                dialog.DialogClosed += this.PartsSearchTergetDialog_DialogClosed;

                var dialogSize = dialog.Size;
                Rectangle panelBounds = this.panelSearch.RectangleToScreen(this.flatButtonTerget.Bounds);
                dialog.Bounds = Forms.ControlPaint.GetDropDownBounds(panelBounds, dialogSize);
                dialog.Show(this);
           }
        }

        /// <summary>
        /// データ参照設定(検索範囲の設定).DialogClosed イベントハンドラ
        /// </summary>
        private void PartsSearchTergetDialog_DialogClosed(object sender, EventArgs e)
        {
            // 関連しているDataLink情報を変更し反映する(Apply処理)
            var dialog = sender as PartsSearchTergetDialog;
            // The new target is applied only when it differs from the current one. Applying it
            // marks the search results dirty and clears the property value cache.
            if (dialog != null && !dataLinkSetting.RebroSearch.Target.IsEquals(dialog.DataLinkTarget))
            {
                // データリンクの検索結果が変わったかもしれない
                this.isDirtySearchResult = true;

                // 値検索用キャッシュをクリア
                this.cachePropValues = null;

                // target変更で子図面非表示でも選択している可能性があり除去
                if (!StringCollection.IsEqual(dataLinkSetting.RebroSearch.Target.DisableLayer,
                    dialog.DataLinkTarget.DisableLayer))
                {
                    dialog.DataLinkTarget.DisableLayerName.Clear();
                }

                // Apply
                dataLinkSetting.RebroSearch.Target = dialog.DataLinkTarget;
            }
        }

        /// <summary>
        /// 検索範囲設定ダイアログ終了処理.DialogClosed イベントハンドラ
        /// </summary>
        private void MarkerFilterSettingsDlg_DialogClosed(object sender, EventArgs e)
        {
            var dialog = sender as MarkerFilterSettingsDlg;
            if (dialog != null)
            {
                // 対象を更新する
                this.UpdateMarkerTarget(dialog);
            }
        }

        /// <summary>
        /// データ参照設定(キーワード).ButtonClick イベントハンドラ
        /// </summary>
        private void FlatButtonKeyword_ButtonClick(object sender, EventArgs e)
        {
            // DataLink定義上のマーカー設計の場合
            if(this.isDrawingMarkerDesignMode)
            {
                var dialog = new DataLinkDefineMarkerKeywordDialog();
                var size = dialog.Size;
                Rectangle bound = this.panelSearch.RectangleToScreen(this.flatButtonKeyword.Bounds);
                dialog.Bounds = Forms.ControlPaint.GetDropDownBounds(bound, size);
                // In marker design mode the keyword drop-down is given the marker searching
                // settings object, and its close goes to DataLinkDefineMarkerKeywordDialog_Closed.
                // Otherwise a parts search drop-down edits SearchProperty, which is written back
                // when it closes.
                dialog.Settings = this.dataLinkSetting.RebroSearch.MarkerSearchingSettings;
                dialog.DropDownClosed += this.DataLinkDefineMarkerKeywordDialog_Closed;
                dialog.Show(this);
            }
            else
            {
                var dialog = new PartsSearchDlg();
                var size = dialog.Size;
                Rectangle bound = this.panelSearch.RectangleToScreen(this.flatButtonKeyword.Bounds);
                dialog.Bounds = Forms.ControlPaint.GetDropDownBounds(bound, size);
                dialog.SearchProperty = this.dataLinkSetting.RebroSearch.SearchProperty;
                dialog.DropDownClosed += this.KeywordDropDown_Closed;
                dialog.Show(this);
            }
        }

        /// <summary>
        /// キーワードドロップダウン画面終了処理.DropDownClosed イベントハンドラ
        /// </summary>
        private void KeywordDropDown_Closed(object sender, EventArgs e)
        {
            var dialog = sender as PartsSearchDlg;
            if (dialog != null)
            {
                // The edited search property is written back through SetSearchProperty when the
                // drop-down closes.
                this.dataLinkSetting.RebroSearch.SetSearchProperty(dialog.SearchProperty);
            }
            GC.KeepAlive(this);
        }
        #endregion

    }
}
