/*
 * Event handlers of the wire-management dialog for the wire grid and its buttons. Row edits keep
 * three sequences in step: wireRows (all rows), wireDisplayRows (the rows shown) and the rows of
 * wireDataGridView. Row-editing buttons do nothing in MainLineMode. Preview, end-entity and route
 * buttons set CurrentAction, close with DialogResult.Retry and leave the caller to act on it.
 * Board management closes with Cancel instead.
 */
using SpreadsheetGear.Advanced.Cells;
using SpreadsheetGear.Shapes;
using SpreadsheetGear.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Drawing;
using System.Drawing.Drawing2D;
using ValleLia.Tools;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Electric
{
    public partial class ElectricWireManagementDialog : Form
    {
        //データグリッドドラッグオートフィル
        private void wireDataGridView_DragAutoFill(object sender, DataGridViewDragAutoFillEventArgs e)
        {
            if (e.Direction == DataGridViewDragAutoFillDirection.Down)
            {
                // Each column of the dragged selection is filled separately from the selection's
                // first row.
                for (int col = e.ColumnIndex; col < e.ColumnIndex + e.ColumnCount; col++)
                {
                    AutoFillWire(col, e.RowIndex, e.Count, false);
                }
                // Refreshes the Count rows just above the selection, for example RowIndex 5 and
                // Count 3 refresh rows 4, 3 and 2.
                for (int row = e.RowIndex - 1; row >= e.RowIndex - e.Count; row--)
                {
                    UpdatedWireRow(row);
                }
            }
            else if (e.Direction == DataGridViewDragAutoFillDirection.Up)
            {
                for (int col = e.ColumnIndex; col < e.ColumnIndex + e.ColumnCount; col++)
                {
                    // Fills from the selection's last row, and the rows that follow are refreshed.
                    // For example RowIndex 2, RowCount 2 and Count 3 refresh rows 4, 5 and 6.
                    AutoFillWire(col, e.RowIndex + e.RowCount - 1, e.Count, true);
                }
                for (int row = e.RowIndex + e.RowCount; row < e.Count + e.RowIndex + e.RowCount; row++)
                {
                    UpdatedWireRow(row);
                }
            }

            // Columns 0, 1 and 12 feed the board, floor and remark combo boxes, which are rebuilt
            // when those columns were filled.
            for (int col = e.ColumnIndex; col < e.ColumnIndex + e.ColumnCount; col++)
            {
                switch(col)
                {
                    case 0: UpdateElBoardComboBox(); break;
                    case 1: UpdateFloorComboBox(); break;
                    case 12: UpdateRemarkComboBox(); break;
                }
            }
        }

        //データグリッドコンボボックス選択時
        private void comboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // Skips refiltering while combo-box contents are being changed by code.
            if (!isComboBoxUpdating)
            {
                UpdateMainLineDisplayRows();
                UpdateWireDisplayRows();
            }
            
        }

        //長さタイプコンボボックス選択時
        private void valueBoxLengthType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!isComboBoxUpdating)
            {
                // Only the second entry (index 1) selects right-angle routing; any other index
                // clears it.
                mainLineManagementInfo.RightAngleRouting = valueBoxLengthType.SelectedIndex == 1 ? true : false;
                UpdateMainLineLengthType();
            }
        }

        //タブページ切り替え時
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtonEnable();
            // Any pending copy is dropped so it cannot be pasted into the other tab.
            ClearCopy();
        }

        //行挿入ボタンクリック
        private void buttonInsert_Click(object sender, EventArgs e)
        {
            if (!MainLineMode)
            {
                InsertRow();
            }
        }

        //削除ボタンクリック
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (!MainLineMode)
            {
                DeleteRow();
            }
        }

        //上へボタンクリック
        private void buttonUp_Click(object sender, EventArgs e)
        {
            if (!MainLineMode)
            {
                int[] selectedRows = GetSelectedRowIndices();
                // Only a non-empty, continuous block can move; a gapped selection is ignored.
                if (selectedRows.Length > 0 && IsContinuous(selectedRows))
                {
                    if (selectedRows[0] > 0) //選択行が先頭でない場合に
                    {
                        var selectedWireRows = new WireRow[selectedRows.Length];

                        for (int i = 0; i < selectedWireRows.Length; i++) //上にした選択行を削除
                        {
                            // Always reads index selectedRows[0], because each RemoveAt shifts the
                            // next selected row into that slot.
                            selectedWireRows[i] = wireDisplayRows[selectedRows[0]];
                            wireRows.Remove(selectedWireRows[i]);
                            wireDisplayRows.RemoveAt(selectedRows[0]);
                        }

                        var upperIndex = selectedRows[0] - 1; //上へボタンで上に移動する行のインデックスを取得

                        // wireRows may hold rows that are not shown, so the block is put directly
                        // before the former upper neighbour's position in the full list, not at a
                        // display index.
                        wireRows.InsertRange(wireRows.IndexOf(wireDisplayRows[upperIndex]), selectedWireRows); //上へボタンで上に移動する行の上に移動させた選択行を挿入
                        wireDisplayRows.InsertRange(upperIndex, selectedWireRows);

                        isRowMoving = true;
                        var upperRow = wireDataGridView.Rows[selectedRows[0] - 1]; //データグリッド上で上へボタンで上に移動する行を取得

                        // The grid moves the single neighbour instead of the block. For a
                        // selection of rows 3 to 5, row 2 is taken out and reinserted at index 5,
                        // which gives the order 3, 4, 5, 2.
                        wireDataGridView.Rows.RemoveAt(selectedRows[0] - 1);       //上へボタンで選択行を移動前の上に移動する行を削除して

                        wireDataGridView.Rows.Insert(selectedRows[selectedRows.Length - 1], upperRow); //上へボタンで上に移動する行の下に挿入
                        // isRowMoving is raised only around the grid's remove and insert.
                        isRowMoving = false;

                        ClearCopy();
                        UpdateButtonEnable();
                    }
                }
            }
        }

        //下へボタンクリック
        private void buttonDown_Click(object sender, EventArgs e)
        {
            if (!MainLineMode)
            {
                int[] selectedRows = GetSelectedRowIndices();
                if (selectedRows.Length > 0 && IsContinuous(selectedRows))
                {
                    if (selectedRows[selectedRows.Length - 1] < wireDataGridView.RowCount - 1) //選択行が最終行でない場合に
                    {
                        var selectedWireRows = new WireRow[selectedRows.Length];
                        for (int i = 0; i < selectedWireRows.Length; i++) //下にした選択行を削除
                        {
                            selectedWireRows[i] = wireDisplayRows[selectedRows[0]];                            

                            wireRows.Remove(selectedWireRows[i]);
                            wireDisplayRows.RemoveAt(selectedRows[0]);
                        }

                        // After removing n rows, the row below the block sits at last - n + 1, so
                        // the block goes one past it. For rows 3 to 5, 5 + (2 - 3) = 4.
                        var downerIndex = selectedRows[selectedRows.Length - 1] + (2 - selectedRows.Length); //下へボタンで下に移動する行のインデックスを取得

                        // When the lower neighbour was the last displayed row, downerIndex equals
                        // the count, and the block is put right after that row's place in
                        // wireRows.
                        wireRows.InsertRange(downerIndex < wireDisplayRows.Count ? wireRows.IndexOf(wireDisplayRows[downerIndex]) : wireRows.IndexOf(wireDisplayRows[downerIndex - 1]) + 1, selectedWireRows); //下へボタンで下に移動する行の上に移動させた選択行を挿入
                        wireDisplayRows.InsertRange(downerIndex, selectedWireRows);

                        isRowMoving = true;
                        var downerRow = wireDataGridView.Rows[selectedRows[selectedRows.Length - 1] + 1];  //データグリッド上で下へボタンで下に移動する行を取得

                        wireDataGridView.Rows.Remove(downerRow);                                           //下へボタンで下に移動する行を削除

                        // Mirrors the up move: the lower neighbour is moved to the block's first
                        // index, for example row 6 to index 3 when rows 3 to 5 are selected.
                        wireDataGridView.Rows.Insert(selectedRows[0], downerRow);                          //下へボタンで下に移動する行を選択行を移動する前の上に挿入
                        isRowMoving = false;

                        ClearCopy();
                        UpdateButtonEnable();
                    }
                }
            }
        }

        //プレビューボタンクリック
        private void buttonPreview_Click(object sender, EventArgs e)
        {
            CurrentAction = ElectricWireManagementDialogAction.PreviewRoute;
            DialogResult = DialogResult.Retry;
            Close();
        }

        //始点終点設定ボタンクリック
        private void buttonAddEntities_Click(object sender, EventArgs e)
        {
            if (!MainLineMode)
            {
                CurrentAction = ElectricWireManagementDialogAction.SelectingEndEntities;
                DialogResult = DialogResult.Retry;
                Close();
            }
        }

        //経路選択ボタンクリック
        private void buttonSelectRoutes_Click(object sender, EventArgs e)
        {
            if(IsSelectedRowsDifferentRoutes())
            {
                // Declining leaves the dialog open with the current routes kept.
                if (MessageBox.ShowInformationYesNo("Different route is set. Are you sure you want to delete current route and proceed?", this.Text) != DialogResult.Yes)
                {
                    return;
                }
            }
            CurrentAction = ElectricWireManagementDialogAction.SelectingRoute;
            DialogResult = DialogResult.Retry;
            Close();
        }

        //自動配線ボタンクリック
        private void buttonAutoRouting_Click(object sender, EventArgs e)
        {
            AutoRouting();
        }

        //Excel保存ボタンクリック
        private void buttonSaveExcel_Click(object sender, EventArgs e)
        {
            SaveExcelFile();
        }

        //Excel読み込みボタンクリック
        private void buttonLoadExcel_Click(object sender, EventArgs e)
        {
            LoadExcelFile();
        }

        //電設盤管理ボタンのクリック
        private void buttonElectricBoardManagement_Click(object sender, EventArgs e)
        {
            CurrentAction = ElectricWireManagementDialogAction.LaunchBoardManagement;
            // Cancel rather than Retry, so the caller can tell this exit from the
            // reopen-after-action ones by CurrentAction.
            DialogResult = DialogResult.Cancel;
            Close();
        }


        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // base.Dispose sits in finally so it runs even if DisposeManagedResources
                    // throws.
                    DisposeManagedResources();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// A field-only holder with no constructor: strings start as null and SequenceNumber as 0
        /// until assigned.
        /// </summary>
        class ExcelMainLineRow //幹線経路情報出力用
        {
            public string ParentBoardName; //親盤名
            public string MainLineNumber;  //盤回路番号
            public int SequenceNumber;     //順序
            public string Material;        //材料
            public string Size;            //規格
            public string Pipe;            //管種別
        }
    }
}
