/*
 * Shows one grid row per purpose from a HiddenLinePurposeOrder, with an editable priority column
 * and a route column, and writes edits back into that order object. ImportSettings loads the order
 * and rebuilds the grid through SetList. ExportSettings clears the order, re-adds each row's
 * HiddenLinePurposeItem (kept in the row Tag) with the cell values copied in, and saves it. One
 * edit can reach several rows: the Edit button opens a dialog prefilled with values the selected
 * rows share, and an in-grid edit is copied to the other rows that were selected when editing
 * began.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing {
    public partial class OptionHiddenLinePanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey {
        //------------------------------------------------------------------------
        #region Private変数の宣言
        private HiddenLinePurposeOrder purposeOrder = null;
        /// <summary>
        /// Snapshot of the selected rows taken in CellBeginEdit and read in CellEndEdit; created on
        /// the first edit.
        /// </summary>
        private List<DataGridViewRow> editingRows = null;

        #endregion

        //------------------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OptionHiddenLinePanel() {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            //---Setup combobox items.----------------------------------------------
            Column3.Items.Add("上");
            // These combobox strings are the same ones compared in GetRoutePrioritySortNo, so a
            // change here must be made there too.
            Column3.Items.Add("下");
            Column3.Items.Add("相同");

            //---Setup control.-----------------------------------------------------
            Text = "断线处理";
            // Built once from the application's purpose list; ImportSettings loads stored values
            // into this same object.
            purposeOrder = new HiddenLinePurposeOrder(Application.PurposeList);

            dataGridView1.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// リストの表示更新
        /// </summary>
        private void SetList() {
            // Cleared first so that calling ImportSettings again does not duplicate rows.
            dataGridView1.Rows.Clear();
            foreach(HiddenLinePurposeItem item in purposeOrder.GetPurposeOrder()) {
                object[] args = new object[3];
                // Column 0 shows the display name, while the item keeps PurposeName, which
                // ExportSettings uses as the key.
                args[0] = Application.PurposeList.GetDisplayNameOfPurposeType(item.PurposeName);
                args[1] = item.Priority;
                args[2] = item.RoutePriorityText;
                // Rows.Add returns the new index. The row Tag carries the item for ExportSettings,
                // and the first cell's Tag keeps the load position, so the third row added gets
                // Tag 2 and sorting by column 0 restores load order.
                int rowNo = dataGridView1.Rows.Add(args);
                if(rowNo >= 0) {
                    dataGridView1.Rows[rowNo].Tag = item;
                    dataGridView1.Rows[rowNo].Cells[0].Tag = rowNo;
                }
            }
        }
        //-----------------------------------------------------------------------------
        /// <summary>
        /// 配管経路の並べ替え値を取得
        /// </summary>
        /// <param name="value">配管経路の文字列</param>
        /// <returns>並べ替え値（上＝０ー＞相同＝１ー＞下＝２ー＞なし＝３）</returns>
        private int GetRoutePrioritySortNo(string value) {
            // The sort order (上 0, 相同 1, 下 2) differs from the combobox order, so "same" sorts
            // between up and down. Any other text, including an empty string, returns 3 and sorts
            // last.
            if(value == "上") {
                return 0;
            } else if(value == "相同") {
                return 1;
            } else if(value == "下") {
                return 2;
            } else {
                return 3;
            }//else
        }

        #region ILocalSettingsObject データの入出力
        //------------------------------------------------------------------------
        /// <summary>
        /// データファイルから、ローカル設定を読み出してコントロールにセットする。
        /// </summary>
        /// <param name="data">ローカル設定データ。</param>
        public virtual void ImportSettings(LocalSettingsData data) {
            // Load must come before SetList because the list is drawn from the loaded order.
            purposeOrder.Load(data.LocalSettings);
            SetList();
        }
        //------------------------------------------------------------------------
        /// <summary>
        /// コントロールにセットした値を、データファイルに保存する。
        /// </summary>
        /// <param name="data">ローカル設定データ。</param>
        /// <param name="status">変更ステータス</param>
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
            // The order is rebuilt only from grid rows, so it holds exactly the purposes shown.
            purposeOrder.Clear();
            int i = 0;
            if(dataGridView1.RowCount > 0) {
                for(i = 0; i < dataGridView1.RowCount; i++) {
                    // The same item object placed by SetList is updated in place.
                    HiddenLinePurposeItem item = (HiddenLinePurposeItem)dataGridView1.Rows[i].Tag;
                    // A null cell leaves the item's previous value unchanged; the same holds for
                    // the route cell.
                    if(dataGridView1.Rows[i].Cells[1].Value != null) {
                        item.Priority = StringConvert.ToInt32(dataGridView1.Rows[i].Cells[1].Value.ToString());
                    }
                    if(dataGridView1.Rows[i].Cells[2].Value != null) {
                        item.RoutePriorityText = dataGridView1.Rows[i].Cells[2].Value.ToString();
                    }
                    // Stored under PurposeName rather than the display text shown in column 0.
                    purposeOrder[item.PurposeName] = item;
                }//for
            }//if
            purposeOrder.Save(data.LocalSettings);
        }
        //------------------------------------------------------------------------
        /// <summary>
        /// このパネルの更新
        /// </summary>
        /// <param name="dialog">ローカル設定ダイアログ</param>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog) {

        }
        //------------------------------------------------------------------------
        /// <summary>
        /// パネルで使用されたコマンドの通知受取先です。
        /// </summary>
        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) {

        }

        //------------------------------------------------------------------------
        /// <summary>
        /// このパネルで保有するコントロール情報をMoveFocusByEnterKeyManagerクラスへ
        /// 登録するときに呼び出されます。
        /// </summary>
        /// <param name="list">[out] 登録するグループリストへの参照</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {

        }
        #endregion

        #region イベント処理
        //--------------------------------------------------------------------------
        private void dataGridView1_SortCompare(object sender, DataGridViewSortCompareEventArgs e) {
            int heightNo1, heightNo2;
            int sortNo1, sortNo2;
            //--- No ---
            if(e.Column.Index == 0) {
                heightNo1 = (int)dataGridView1.Rows[e.RowIndex1].Cells[0].Tag;
                heightNo2 = (int)dataGridView1.Rows[e.RowIndex2].Cells[0].Tag;
                e.SortResult = heightNo1.CompareTo(heightNo2);
                e.Handled = true;
                return;
            }
            //--- Priority ---
            if(e.Column.Index == 1) {
                // Compared as integers so that 10 sorts after 9 instead of by text order.
                int priority1 = StringConvert.ToInt32(e.CellValue1.ToString());
                int priority2 = StringConvert.ToInt32(e.CellValue2.ToString());
                e.SortResult = priority1.CompareTo(priority2);
                e.Handled = true;
                return;
            }
            //--- 配管経路 ---
            if(e.Column.Index == 2) {
                sortNo1 = GetRoutePrioritySortNo(e.CellValue1.ToString());
                sortNo2 = GetRoutePrioritySortNo(e.CellValue2.ToString());
                e.SortResult = sortNo1.CompareTo(sortNo2);
                e.Handled = true;
                return;
            }
        }
        //--------------------------------------------------------------------------
        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e) {
            // Only the priority column is checked. Input that is not an integer, or is 0 or less,
            // cancels the edit and restores the cell's previous value: "abc" or "0" is reverted,
            // "3" is kept. e.Cancel is not set, so focus can still leave the cell.
            if(e.ColumnIndex == 1) {
                int value;
                if(int.TryParse(e.FormattedValue.ToString(), out value)) {
                    if(value <= 0) {
                        dataGridView1.CancelEdit();
                    }//if
                }
                else {
                    dataGridView1.CancelEdit();
                }//if
            }//if
        }
        //--------------------------------------------------------------------------
        private void flatButtonEdit_ButtonClick(object sender, EventArgs e) {

            // The button is enabled only with a selection, as SelectionChanged ensures, and this
            // check guards the same case.
            if(dataGridView1.SelectedRows.Count != 0) {
                OptionHiddenLineDialog dialog = new OptionHiddenLineDialog();
                // Each field ends as the shared text when all non-null selected values are equal,
                // else empty. Priorities 2, 2, 3 give ""; 2, 2 give "2". Null cells are skipped.
                string priorityText = "";
                string machineText = "";
                bool firstPriority = true;
                bool firstMachie = true;
                foreach(DataGridViewRow row in dataGridView1.SelectedRows) {
                    //--- Priority ---
                    if(row.Cells[1].Value != null) {
                        if(firstPriority == true) {
                            priorityText = row.Cells[1].Value.ToString();
                            firstPriority = false;
                        }
                        else {
                            if(priorityText != row.Cells[1].Value.ToString()) {
                                priorityText = "";
                            }//if
                        }//if
                    }//if
                    //--- 配管経路 ---
                    if(row.Cells[2].Value != null) {
                        if(firstMachie == true) {
                            machineText = row.Cells[2].Value.ToString();
                            firstMachie = false;
                        }
                        else {
                            if(machineText != row.Cells[2].Value.ToString()) {
                                machineText = "";
                            }//if
                        }//if
                    }//if
                }//for
                dialog.PriorityText = priorityText;
                dialog.MachineText = machineText;
                if(ModalDialog.Show(dialog, this) == DialogResult.OK) {
                    //--- 値の設定 ---
                    bool setPriority = true;
                    bool setMachine = true;
                    string tmpPriority = dialog.PriorityText;
                    string tmpMachine = dialog.MachineText;
                    // Empty text means leave unchanged, so a mixed field left blank keeps each
                    // row's own value.
                    if(string.IsNullOrEmpty(tmpPriority) == true) {
                        setPriority = false;
                    }
                    if(string.IsNullOrEmpty(tmpMachine) == true) {
                        setMachine = false;
                    }
                    foreach(DataGridViewRow row in dataGridView1.SelectedRows) {
                        if(setPriority == true) {
                            // Stores an int here, while CellEndEdit copies a string;
                            // ExportSettings and SortCompare call ToString, so both forms work.
                            row.Cells[1].Value = StringConvert.ToInt32(tmpPriority);
                        }//if
                        if(setMachine == true) {
                            row.Cells[2].Value = tmpMachine;
                        }//if
                    }//for
                }
            }//if
        }
        //--------------------------------------------------------------------------
        private void dataGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e) {
            if(editingRows == null) {
                editingRows = new List<DataGridViewRow>();
            }
            // Taken when editing starts, so CellEndEdit copies to the rows selected at that
            // moment.
            editingRows.Clear();
            foreach(DataGridViewRow row in dataGridView1.SelectedRows) {
                editingRows.Add(row);
            }
        }
        //--------------------------------------------------------------------------
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e) {
            // Copies only when more than one row was selected, the edited row is among them, and
            // its new value is not null. The value is copied as a string to every other snapshot
            // row, in whichever column was edited.
            if((editingRows.Count > 1) && (editingRows.Contains(dataGridView1.Rows[e.RowIndex]) == true)
             && (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value != null)) {
                string value = dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                foreach(DataGridViewRow row in editingRows) {
                    if(row.Index != e.RowIndex) {
                        row.Cells[e.ColumnIndex].Value = value;
                    }
                }
            }
        }
        //--------------------------------------------------------------------------
        private void dataGridView1_SelectionChanged(object sender, EventArgs e) {
            // Keeps the Edit button usable only while at least one row is selected.
            if(( dataGridView1.SelectedRows != null)&& ( dataGridView1.SelectedRows.Count != 0))
                this.flatButtonEdit.Enabled = true;
            else
                this.flatButtonEdit.Enabled = false;
        }
        #endregion
    }
}
