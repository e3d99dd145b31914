/*
 * Edits an ordered list of layer-name rows, each paired with one of three pick-up method labels,
 * and turns that list into a dictionary from layer name to AggregateFile.LengthType. The
 * constructor adds the method column's combo items, and CellValueChanged keeps each method cell in
 * step with its layer-name cell. Insert, delete and selection changes all end in SetButtonEnabled,
 * which lets the delete button act only on a row that is not the last. Closing with OK runs
 * GetDataGridview as a check and keeps the dialog open when a layer name repeats. The window size
 * is restored on construction and saved on close under the same key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    public class AggregateElectricWireSepDlg : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Custom grid from ValleLia.Forms.Controls. The designer code gives it the two move
        /// buttons through RowsUpButton and RowsDownButton and turns on drag-and-drop row moves, so
        /// this class wires no Click handlers for those buttons.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridViewSeparateSetting;
        private DataGridViewTextBoxColumn columnLayerName;
        /// <summary>
        /// GetMethodLengthType, GetMethodName and CellValueChanged convert between these labels and
        /// LengthType by exact string match, so the label texts must stay identical in every place
        /// they appear.
        /// </summary>
        private DataGridViewComboBoxColumn columnMethod;
        private ValleLia.Forms.Controls.FlatButton buttonMoveDown;
        private ValleLia.Forms.Controls.FlatButton buttonMoveUp;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonInsert;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button buttonCancel;
        private Label label2;

        /// <summary>
        /// ダイアログボックスの作成。
        /// </summary>
        public AggregateElectricWireSepDlg()
        {
            InitializeComponent();

            DpiHelper.SetupDefaultFont(this);

            const string KEY = ("AggregateElectricWireSepDlg.");
            // Restores the size that OnFormClosed saves; the key must equal the one used there.
            Parameters.GetWindowSize(KEY, this);

            string methodName = "直線で拾う";
            // These three labels are the values the method column offers, and they must match the
            // strings tested in GetMethodLengthType.
            columnMethod.Items.Add(methodName);

            methodName = "直角で拾う";
            columnMethod.Items.Add(methodName);

            methodName = "最短で拾う";
            this.columnMethod.Items.Add(methodName);
        }



        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 使用されているタ リソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AggregateElectricWireSepDlg));
            label1 = new System.Windows.Forms.Label();
            this.dataGridViewSeparateSetting = new ValleLia.Forms.Controls.DataGridView();
            this.columnLayerName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnMethod = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.buttonMoveDown = new ValleLia.Forms.Controls.FlatButton();
            this.buttonMoveUp = new ValleLia.Forms.Controls.FlatButton();
            buttonDelete = new System.Windows.Forms.Button();
            buttonInsert = new System.Windows.Forms.Button();
            okButton = new System.Windows.Forms.Button();
            buttonCancel = new System.Windows.Forms.Button();
            label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSeparateSetting)).BeginInit();
            SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // dataGridViewSeparateSetting
            // 
            dataGridViewSeparateSetting.AllowDrop = true;
            dataGridViewSeparateSetting.AllowUserToResizeRows = false;
            resources.ApplyResources(dataGridViewSeparateSetting, "dataGridViewSeparateSetting");
            dataGridViewSeparateSetting.BackgroundColor = System.Drawing.SystemColors.Window;
            dataGridViewSeparateSetting.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleHorizontal;
            dataGridViewSeparateSetting.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnLayerName,
            this.columnMethod});
            dataGridViewSeparateSetting.EnabledRowsMoveInsertByDragDrop = true;
            dataGridViewSeparateSetting.MultiSelect = false;
            dataGridViewSeparateSetting.Name = "dataGridViewSeparateSetting";
            dataGridViewSeparateSetting.RowHeadersVisible = false;
            dataGridViewSeparateSetting.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
            dataGridViewSeparateSetting.RowsDownButton = this.buttonMoveDown;
            dataGridViewSeparateSetting.RowsUpButton = this.buttonMoveUp;
            dataGridViewSeparateSetting.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            dataGridViewSeparateSetting.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.GridViewSeparateSetting_CellValueChanged);
            dataGridViewSeparateSetting.SelectionChanged += new System.EventHandler(this.DataGridViewSeparateSetting_SelectChanged);
            // 
            // columnLayerName
            // 
            this.columnLayerName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.columnLayerName, "columnLayerName");
            this.columnLayerName.Name = "columnLayerName";
            this.columnLayerName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.columnLayerName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // columnMethod
            // 
            this.columnMethod.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.columnMethod, "columnMethod");
            this.columnMethod.Name = "columnMethod";
            this.columnMethod.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // buttonMoveDown
            // 
            resources.ApplyResources(this.buttonMoveDown, "buttonMoveDown");
            this.buttonMoveDown.ButtonImageKey = "ArrowDown";
            this.buttonMoveDown.FlatStyle = false;
            this.buttonMoveDown.Name = "buttonMoveDown";
            this.buttonMoveDown.ShowImage = true;
            this.buttonMoveDown.ShowText = false;
            // 
            // buttonMoveUp
            // 
            resources.ApplyResources(this.buttonMoveUp, "buttonMoveUp");
            this.buttonMoveUp.ButtonImageKey = "ArrowUp";
            this.buttonMoveUp.FlatStyle = false;
            this.buttonMoveUp.Name = "buttonMoveUp";
            this.buttonMoveUp.ShowImage = true;
            this.buttonMoveUp.ShowText = false;
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(ButtonDelete_Click);
            // 
            // buttonInsert
            // 
            resources.ApplyResources(this.buttonInsert, "buttonInsert");
            this.buttonInsert.Name = "buttonInsert";
            this.buttonInsert.UseVisualStyleBackColor = true;
            this.buttonInsert.Click += new System.EventHandler(this.ButtonInsert_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // AggregateElectricWireSepDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(label2);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonInsert);
            this.Controls.Add(this.buttonMoveDown);
            this.Controls.Add(this.buttonMoveUp);
            this.Controls.Add(dataGridViewSeparateSetting);
            this.Controls.Add(label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AggregateElectricWireSepDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSeparateSetting)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion


        /// <summary>
        /// ダイアログが閉じられるときに事前にチェック
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The base call comes first, so FormClosing handlers see the close before this check
            // can cancel it.
            base.OnFormClosing(e);

            // Only an OK close is validated, and any other result skips the check. GetDataGridview
            // returns null exactly when two non-empty layer names are equal.
            if ((DialogResult == System.Windows.Forms.DialogResult.OK) && (GetDataGridview() == null))
            {
                ValleLia.Application.MessageBox.ShowError("同じレイヤー名を複数行追加することはできません。", this.Text);
                // Cancelling the close keeps the dialog open with the grid unchanged, so the
                // duplicate can be fixed.
                e.Cancel = true;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            const string KEY = ("AggregateElectricWireSepDlg.");
            // Saves the size under the same key that the constructor reads.
            Parameters.SetWindowSize(KEY, this);
        }

        /// <summary>
        /// 挿入と削除ボタンの有効無効を設定する。
        /// </summary>
        private void SetButtonEnabled()
        {
            // Delete is enabled only when a row is selected, at least two rows exist and the
            // selection is not the last row. For example, with 3 rows, selecting index 1 enables
            // it and selecting index 2 disables it. Only the delete button is changed here.
            if (dataGridViewSeparateSetting.RowCount == 0)
            {
                // 行がない時は削除出来ない。
                buttonDelete.Enabled = false;
            }
            else if (dataGridViewSeparateSetting.SelectedRows.Count > 0)
            {
                // 行を選択していて
                if (dataGridViewSeparateSetting.RowCount == 1)
                {
                    // 行が１つのとき削除できない。
                    buttonDelete.Enabled = false;
                }
                else if ((dataGridViewSeparateSetting.RowCount >= 2) &&
                    (dataGridViewSeparateSetting.SelectedRows[0].Index != (dataGridViewSeparateSetting.RowCount - 1)))
                {
                    // 行が２以上で最終行以外を選択していれば削除できる。
                    buttonDelete.Enabled = true;
                }
                else
                {
                    // 上記以外で削除できない。
                    buttonDelete.Enabled = false;
                }
            }
            else
            {
                buttonDelete.Enabled = false;
            }
        }

        /// <summary>
        /// 引数の長さタイプからMethod列の値文字列を取得する。
        /// </summary>
        /// <param name="ctltype">長さタイプ</param>
        /// <returns>Method列の値文字列</returns>
        private string GetMethodName(ValleLia.Tools.AggregateFile.LengthType ctltype)
        {
            // それぞれの計算方法から文字列を取り出す。
            if (ctltype == ValleLia.Tools.AggregateFile.LengthType.Square)
            {
                return "直角で拾う";
            }
            else if (ctltype == ValleLia.Tools.AggregateFile.LengthType.Shortest)
            {
                return "最短で拾う";
            }
            else
            {
                // Straight, and any other value, falls through to the straight label.
                return "直線で拾う";
            }
        }

        /// <summary>
        /// 長さタイプ取得メソッド
        /// </summary>
        /// <param name="ctlName">文字列</param>
        /// <returns>長さタイプ</returns>
        private ValleLia.Tools.AggregateFile.LengthType GetMethodLengthType(string ctlName)
        {
            // 文字列の比較を行い長さタイプを取得
            if (ctlName == "直角で拾う")
            {
                return ValleLia.Tools.AggregateFile.LengthType.Square;
            }
            else if (ctlName == "最短で拾う")
            {
                return ValleLia.Tools.AggregateFile.LengthType.Shortest;
            }
            else
            {
                // Null, empty or unrecognised text maps to Straight; the empty method cell of a
                // freshly inserted row is one such case.
                return ValleLia.Tools.AggregateFile.LengthType.Straight;
            }
        }

        /// <summary>
        /// データーグリッドビューをDictionaryに入れ、
        /// 第一引数にレイヤー、第二引数に長さタイプを帰すメソッド
        /// </summary>
        /// <returns>長さタイプと切り分けを持つオブジェクト</returns>
        public Dictionary<string, ValleLia.Tools.AggregateFile.LengthType> GetDataGridview()
        {
            // Keys use the default ordinal, case-sensitive comparison, so names that differ only
            // in case count as distinct. Rows with an empty layer name are skipped, and the first
            // repeated name makes the method return null instead of a partial map. For example,
            // rows ("A", right angle), ("", ""), ("B", "") give {A: Square, B: Straight}, while
            // adding a second "A" row gives null.
            Dictionary<string, ValleLia.Tools.AggregateFile.LengthType> resultDictionay = new Dictionary<string, ValleLia.Tools.AggregateFile.LengthType>();
            // グリッドビュー上に表示されている行数を代入
            int rowCount = dataGridViewSeparateSetting.RowCount;

            //代入した数だけループを回す
            for (int index = 0; index < rowCount; index++)
            {
                //グリッドビューの[0,index]の値をstring型で代入
                string resultLayerName = dataGridViewSeparateSetting.Rows[index].Cells[0].Value as string;

                // グリッドビューのMethod列の文字列
                string name = dataGridViewSeparateSetting.Rows[index].Cells[1].Value as string;
                // Method列の文字列を長さタイプに当てる
                ValleLia.Tools.AggregateFile.LengthType resultLengthType = GetMethodLengthType(name);

                // レイヤー名が空でなかったら
                if (!string.IsNullOrEmpty(resultLayerName))
                {
                    // Dictionaryに同じKeyの値を格納しようとする時
                    if (resultDictionay.ContainsKey(resultLayerName))
                    {
                        // 重複があればnullを返す
                        return null;
                    }

                    // KeyをresultLayerNameにして長さタイプ格納
                    resultDictionay.Add(resultLayerName, resultLengthType);
                }
            }

            // A grid with no rows, or with only blank layer names, yields an empty dictionary
            // rather than null, which keeps it distinct from the duplicate case.
            return resultDictionay;
        }

        /// <summary>
        /// 挿入ボタンを押した時のメソッド
        /// </summary>
        private void ButtonInsert_Click(object sender, EventArgs e)
        {
            // Stays -1 when the new row is appended, and that skips moving editing to it.
            int rowIndex;

            // セルに何も表示されていない時
            if (dataGridViewSeparateSetting.RowCount == 0)
            {
                rowIndex = 0;
                // With no rows, the blank row becomes row 0 and editing starts on its layer-name
                // cell.
                dataGridViewSeparateSetting.Rows.Insert(0, new object[] { "", "" });
            }
            // すでにセルに表示されている時
            else
            {
                // 選択している行が１つかどうか
                if (dataGridViewSeparateSetting.SelectedRows.Count == 1)
                {
                    // 選択しているセルの行数をrowIndexに代入
                    rowIndex = dataGridViewSeparateSetting.SelectedRows[0].Index;

                    // 行番号が0以上だったら
                    if (rowIndex >= 0)
                    {
                        // The blank row goes above the selected row and takes its index, so
                        // editing begins on the new row.
                        dataGridViewSeparateSetting.Rows.Insert(rowIndex, new object[] { "", "" });
                    }
                }
                else
                {
                    // Without exactly one selected row, the blank row is appended at the end and
                    // no cell enters edit mode.
                    dataGridViewSeparateSetting.Rows.Add(new object[] { "", "" });
                    rowIndex = -1;
                }
            }

            // rowIndexが－１でなかったら
            if (rowIndex != -1)
            {
                // Making the layer-name cell current before BeginEdit(true) starts editing there
                // with its text selected.
                dataGridViewSeparateSetting.CurrentCell = dataGridViewSeparateSetting.Rows[rowIndex].Cells[0];
                dataGridViewSeparateSetting.BeginEdit(true);
            }

            // The row count has changed, so the delete button state is recomputed.
            SetButtonEnabled();
        }

        /// <summary>
        /// 削除ボタンを押した時のメソッド
        /// </summary>
        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            if (dataGridViewSeparateSetting.SelectedRows.Count == 0)
            {
                return;
            }

            int rowIndex = dataGridViewSeparateSetting.SelectedRows[0].Index;

            // The last row is never deleted, the same rule SetButtonEnabled applies, so this
            // button cannot empty the grid.
            if (rowIndex + 1 == dataGridViewSeparateSetting.RowCount)
            {
                return;
            }

            dataGridViewSeparateSetting.Rows.RemoveAt(rowIndex);

            // Clamps rowIndex into the range of the remaining rows before choosing the row to
            // select.
            if (rowIndex >= dataGridViewSeparateSetting.RowCount)
            {
                rowIndex = dataGridViewSeparateSetting.RowCount - 1;
            }

            int selectRowIndex;
            // Selection moves to the row above the deleted one, or to row 0 when the first row was
            // removed. For example, deleting index 2 of 4 rows selects row 1, and deleting index 0
            // selects the row that moved up into position 0.
            if (rowIndex > 0)
            {
                selectRowIndex = rowIndex - 1;
            }
            else
            {
                selectRowIndex = 0;
            }
            // With full-row selection, selecting cell 0 selects the whole row.
            dataGridViewSeparateSetting[0, selectRowIndex].Selected = true;
            dataGridViewSeparateSetting.Focus();

            SetButtonEnabled();
        }

        /// <summary>
        /// セルの値が代わったとき
        /// </summary>
        private void GridViewSeparateSetting_CellValueChanged(Object sender, DataGridViewCellEventArgs e)
        {
            // 0番目の列で、ヘッダー行でない時
            if (e.ColumnIndex == 0 && e.RowIndex != -1)
            {
                // レイヤー名が空の時
                if (string.IsNullOrEmpty(dataGridViewSeparateSetting[0, e.RowIndex].Value as string))
                {
                    // Clearing the layer name also clears the method.
                    string methodName = "";
                    dataGridViewSeparateSetting[1, e.RowIndex].Value = methodName;
                }
                else if (string.IsNullOrEmpty(dataGridViewSeparateSetting[1, e.RowIndex].Value as string))
                {
                    // A newly named row with no method gets the right-angle label by default,
                    // whereas an empty method cell reads as Straight in GetDataGridview.
                    string methodName = "直角で拾う";
                    dataGridViewSeparateSetting[1, e.RowIndex].Value = methodName;
                }
            }
        }

        /// <summary>
        /// 行が選択されたとき
        /// </summary>
        private void DataGridViewSeparateSetting_SelectChanged(object sender, EventArgs e)
        {
            // Keeps the delete button state in step with the current selection.
            SetButtonEnabled();
        }
    }
}
