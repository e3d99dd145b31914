/*
 * Edits the electric part of the sleeve size settings held in sleeveSizeListSettings. Three grids
 * (spiral duct, conduit pipe and cable) list size-to-sleeve-size pairs and end in a fixed "Over,
 * more than" row, whose offset cell shows the list's OffsetSize as "+N". SetTabPage_Electric fills
 * the conduit and cable grids from their lists. After that, every finished edit, row insert or row
 * delete rebuilds the matching list from the grid through its ReSetDataWithDataGridView method.
 * Cell validation rejects non-numeric or negative input and repeated sizes before an edit can end,
 * and six value boxes write offsets or remarks straight back into their lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Shading;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
    public partial class SleeveSettingPanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
    {
        #region [ Events ]
        /// <summary>
        /// Runs each time the spiral duct grid shows an editing control. Removing the handler
        /// before adding it keeps exactly one PreviewKeyDown subscription on that control, even
        /// when the grid shows the same control again for another cell.
        /// </summary>
        private void dataGridViewSpiralDuct_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {

            if (e.Control != null)
            {
                // The delegate is built once and kept in a field, so later calls reuse it for both
                // the removal and the addition.
                if (previewKeyDownDelegateSpiralDuct == null)
                {
                    previewKeyDownDelegateSpiralDuct = new PreviewKeyDownEventHandler(dataGridViewEditingSpiralDuct_PreviewKeyDown);
                }

                e.Control.PreviewKeyDown -= previewKeyDownDelegateSpiralDuct;
                e.Control.PreviewKeyDown += previewKeyDownDelegateSpiralDuct;
            }
        }

        /// <summary>
        /// Handles Home and End while a spiral duct cell is being edited. It acts only when the
        /// editing control is a text box and the selection covers the whole text; it then clears
        /// the selection. A partial selection, or any other key, is left as it is.
        /// </summary>
        void dataGridViewEditingSpiralDuct_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {

            if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End)
            {
                //文字列ボックスはHomeキーとEndキーでカーソル位置が移動する。
                DataGridViewTextBoxEditingControl dataGridViewTextBoxEditingControl
                  = this.dataGridViewSpiralDuct.EditingControl as DataGridViewTextBoxEditingControl;
                if (dataGridViewTextBoxEditingControl == null)
                    return;

                // With empty text, SelectionLength and TextLength are both 0, so DeselectAll runs
                // and has no visible effect.
                var selectionLength = dataGridViewTextBoxEditingControl.SelectionLength;
                if (selectionLength == dataGridViewTextBoxEditingControl.TextLength)
                    dataGridViewTextBoxEditingControl.DeselectAll();
            }
        }

        /// <summary>
        /// The Delete key does the same as the row delete button. Passing null for sender and
        /// arguments is fine because that handler ignores both.
        /// </summary>
        private void dataGridViewSpiralDuct_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.KeyCode == Keys.Delete)
            {
                this.buttonRowDeleteSpiralDuct_ButtonClick(null, null);
            }
        }

        /// <summary>
        /// After an edit ends, fills an emptied cell in the "Over, more than" row with 0, rebuilds
        /// the data from the grid, and rewrites the offset cell in its "+N" form.
        /// </summary>
        private void dataGridViewSpiralDuct_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // With no spiral duct list selected in valueBoxSpiralDuctName, nothing is stored or
            // reformatted, and the typed value stays as entered.
            SleeveSizeList list = this.valueBoxSpiralDuctName.SelectedItem as SleeveSizeList;
            if (list == null)
                return;

            //Over, more than以上セルのときは0を格納
            if (!IsCellsNullOrEmpty(this.dataGridViewSpiralDuct[0, e.RowIndex]))
            {
                var overMoreThan = "Over, more than";

                // The row is found by its label text in column 0. If the edited cell in that row
                // was cleared, it receives 0d so the row still carries a number.
                if (this.dataGridViewSpiralDuct[0, e.RowIndex].Value.ToString() == overMoreThan)
                {
                    if (IsCellsNullOrEmpty(this.dataGridViewSpiralDuct[e.ColumnIndex, e.RowIndex]))
                    {
                        this.dataGridViewSpiralDuct[e.ColumnIndex, e.RowIndex].Value = 0d;
                    }
                }
            }

            // The rebuild runs before the offset cell is rewritten, so the "+N" text below
            // reflects the OffsetSize as stored, not the raw input.
            this.ReSetDataWithDataGridViewSpiralDuct();

            // In this grid the offset sits in column 2 of the last row; the conduit and cable
            // grids use column 1. For example, typing 30 there is redisplayed as "+30" once the
            // offset reads 30, and a cleared cell first becomes 0 and then shows "+0".
            if (e.ColumnIndex == 2 && e.RowIndex == this.dataGridViewSpiralDuct.Rows.Count - 1)
            {
                this.dataGridViewSpiralDuct[e.ColumnIndex, e.RowIndex].Value = "+" + list.OffsetSize.ToString();
            }
        }

        /// <summary>
        /// Checks a cell's new text before the edit ends. Setting e.Cancel keeps the user in the
        /// cell until the value passes.
        /// </summary>
        private void dataGridViewSpiralDuct_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            var columnCount = this.dataGridViewSpiralDuct.ColumnCount;
            var rowCount = this.dataGridViewSpiralDuct.RowCount;

            // Column 0 of the last row always gets the "Over, more than" label back and is
            // accepted, whatever the user typed there.
            if (e.RowIndex == rowCount - 1 && e.ColumnIndex == 0)
            {
                //Over, more than以上セルはセルを出力して終了
                var editTxt = "Over, more than";
                this.dataGridViewSpiralDuct[0, rowCount - 1].Value = editTxt;

                return;
            }

            // Empty text passes with no further checks. CellEndEdit later turns an empty cell in
            // the "Over, more than" row into 0.
            var currentValue = e.FormattedValue.ToString();
            if (string.IsNullOrEmpty(currentValue))
            {
                return;
            }

            //Over, more than以上セルの足の部分から数値を取得
            if (e.RowIndex == rowCount - 1 && currentValue.Length >= 2 && currentValue.StartsWith("+"))
            {
                // Only the last row may carry the leading "+": "+25" becomes "25" for parsing. A
                // lone "+" is too short to strip, so it fails the parse below and is rejected.
                currentValue = currentValue.Substring(1);
            }

            double d = 0;
            // Zero and any positive number pass this check. Text such as "-5" or "abc" shows the
            // "more than 0" message and cancels the edit.
            if (double.TryParse(currentValue, out d) && d >= 0)
            {
                // The duplicate search skips column 1 and the last row, so the sleeve sizes in
                // column 1 may repeat. Any other column, including column 2 in this grid, must
                // stay unique.
                if (e.ColumnIndex != 1 && e.RowIndex != rowCount - 1)
                {
                    // Values are compared as text after parsing. Typing "50.0" yields d = 50,
                    // whose text is "50", so it clashes with another row holding 50. The loop
                    // stops at the first clash.
                    var currentText = d.ToString();
                    for (var i = 0; i < rowCount; i++)
                    {
                        if (i != e.RowIndex)
                        {
                            if (!IsCellsNullOrEmpty(this.dataGridViewSpiralDuct[e.ColumnIndex, i]))
                            {
                                if (this.dataGridViewSpiralDuct[e.ColumnIndex, i].Value.ToString() == currentText)
                                {
                                    ValleLia.Application.MessageBox.Show(this, "Size has been already defined.");
                                    e.Cancel = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                ValleLia.Application.MessageBox.Show(this, "Please input values more than 0", "List of size");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Inserts a blank row at the row index of the first selected cell, which pushes that row
        /// down. Because the index is always below the row count, the new row can land above the
        /// "Over, more than" row but never after it. With no selected cell, nothing happens.
        /// </summary>
        private void buttonRowAddSpiralDuct_ButtonClick(object sender, EventArgs e)
        {
            if (this.dataGridViewSpiralDuct.SelectedCells.Count > 0)
            {
                var number = this.dataGridViewSpiralDuct.SelectedCells[0].RowIndex;
                var count = this.dataGridViewSpiralDuct.Rows.Count;
                if (number >= 0 && number < count)
                {
                    object[] rowValues = new object[] { };
                    this.dataGridViewSpiralDuct.Rows.Insert(number, rowValues);
                    this.ReSetDataWithDataGridViewSpiralDuct();
                }
            }
        }

        /// <summary>
        /// Removes rows through RemoveRows and then rebuilds the data, so deleted pairs also leave
        /// the stored list.
        /// </summary>
        private void buttonRowDeleteSpiralDuct_ButtonClick(object sender, EventArgs e)
        {
            this.RemoveRows(this.dataGridViewSpiralDuct);
            this.ReSetDataWithDataGridViewSpiralDuct();
        }
        #endregion

        #region [ Functions ]
        /// <summary>
        /// Same handler pattern as for the spiral duct grid: exactly one PreviewKeyDown
        /// subscription per conduit pipe editing control, using the delegate cached in
        /// previewKeyDownDelegateConduitPipe.
        /// </summary>
        private void dataGridViewConduitPipe_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {

            if (e.Control != null)
            {
                if (previewKeyDownDelegateConduitPipe == null)
                {
                    previewKeyDownDelegateConduitPipe = new PreviewKeyDownEventHandler(dataGridViewEditingConduitPipe_PreviewKeyDown);
                }

                e.Control.PreviewKeyDown -= previewKeyDownDelegateConduitPipe;
                e.Control.PreviewKeyDown += previewKeyDownDelegateConduitPipe;
            }
        }

        /// <summary>
        /// Clears a full-text selection on Home or End in the conduit pipe editing text box, and
        /// leaves partial selections and other keys alone.
        /// </summary>
        void dataGridViewEditingConduitPipe_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {

            if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End)
            {
                //文字列ボックスはHomeキーとEndキーでカーソル位置が移動する。
                DataGridViewTextBoxEditingControl dataGridViewTextBoxEditingControl
                  = this.dataGridViewConduitPipe.EditingControl as DataGridViewTextBoxEditingControl;
                if (dataGridViewTextBoxEditingControl == null)
                    return;

                var selectionLength = dataGridViewTextBoxEditingControl.SelectionLength;
                if (selectionLength == dataGridViewTextBoxEditingControl.TextLength)
                    dataGridViewTextBoxEditingControl.DeselectAll();
            }
        }

        /// <summary>
        /// The Delete key in the conduit pipe grid runs the row delete button handler.
        /// </summary>
        private void dataGridViewConduitPipe_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.KeyCode == Keys.Delete)
            {
                this.buttonRowDeleteConduitPipe_ButtonClick(null, null);
            }
        }

        /// <summary>
        /// Unlike the spiral duct handler, this one needs no selected list: it always works on
        /// ElPipeSleeveSizeList. An emptied cell in the "Over, more than" row receives 0d before
        /// the rebuild.
        /// </summary>
        private void dataGridViewConduitPipe_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {

            //Over, more than以上セルのときは0を格納
            if (!IsCellsNullOrEmpty(this.dataGridViewConduitPipe[0, e.RowIndex]))
            {
                var overMoreThan = "Over, more than";

                if (this.dataGridViewConduitPipe[0, e.RowIndex].Value.ToString() == overMoreThan)
                {
                    if (IsCellsNullOrEmpty(this.dataGridViewConduitPipe[e.ColumnIndex, e.RowIndex]))
                        this.dataGridViewConduitPipe[e.ColumnIndex, e.RowIndex].Value = 0d;
                }
            }

            this.ReSetDataWithDataGridViewConduitPipe();

            // Column 1 of the last row holds the offset. It is redisplayed from the rebuilt
            // OffsetSize, for example "15" becomes "+15".
            if (e.ColumnIndex == 1 && e.RowIndex == this.dataGridViewConduitPipe.Rows.Count - 1)
            {
                this.dataGridViewConduitPipe[e.ColumnIndex, e.RowIndex].Value = "+" + this.sleeveSizeListSettings.ElPipeSleeveSizeList.OffsetSize.ToString();
            }
        }

        /// <summary>
        /// Follows the same validation rules as the spiral duct grid. The last row's column 0 is
        /// forced to the label, and a leading "+" is allowed only in the last row.
        /// </summary>
        private void dataGridViewConduitPipe_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            var columnCount = this.dataGridViewConduitPipe.ColumnCount;
            var rowCount = this.dataGridViewConduitPipe.RowCount;

            if (e.RowIndex == rowCount - 1 && e.ColumnIndex == 0)
            {
                //Over, more than以上セルはセルを出力して終了
                var editTxt = "Over, more than";
                this.dataGridViewConduitPipe[0, rowCount - 1].Value = editTxt;

                return;
            }

            var currentValue = e.FormattedValue.ToString();
            if (string.IsNullOrEmpty(currentValue))
            {
                return;
            }

            //Over, more than以上セルの足の部分から数値を取得
            if (e.RowIndex == rowCount - 1 && currentValue.Length >= 2 && currentValue.StartsWith("+"))
            {
                currentValue = currentValue.Substring(1);
            }

            double d = 0;
            // Negative or unparsable text shows the message and cancels, so the edit cannot end
            // with such a value.
            if (double.TryParse(currentValue, out d) && d >= 0)
            {
                // Here only column 0, the size, is checked for duplicates; sleeve sizes in column
                // 1 may repeat.
                if (e.ColumnIndex != 1 && e.RowIndex != rowCount - 1)
                {
                    var currentText = d.ToString();
                    for (var i = 0; i < rowCount; i++)
                    {
                        if (i != e.RowIndex)
                        {
                            if (!IsCellsNullOrEmpty(this.dataGridViewConduitPipe[e.ColumnIndex, i]))
                            {
                                if (this.dataGridViewConduitPipe[e.ColumnIndex, i].Value.ToString() == currentText)
                                {
                                    ValleLia.Application.MessageBox.Show(this, "Size has been already defined.");
                                    e.Cancel = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                ValleLia.Application.MessageBox.Show(this, "Please input values more than 0", "List of size");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Inserts a blank row above the first selected cell's row, then rebuilds
        /// ElPipeSleeveSizeList from the grid.
        /// </summary>
        private void buttonRowAddConduitPipe_ButtonClick(object sender, EventArgs e)
        {
            if (this.dataGridViewConduitPipe.SelectedCells.Count > 0)
            {
                var number = this.dataGridViewConduitPipe.SelectedCells[0].RowIndex;
                var count = this.dataGridViewConduitPipe.Rows.Count;
                if (number >= 0 && number < count)
                {
                    object[] rowValues = new object[] { };
                    this.dataGridViewConduitPipe.Rows.Insert(number, rowValues);
                    this.ReSetDataWithDataGridViewConduitPipe();
                }
            }
        }

        /// <summary>
        /// Removes rows through RemoveRows, then rebuilds the conduit pipe list so it matches the
        /// remaining rows.
        /// </summary>
        private void buttonRowDeleteConduitPipe_ButtonClick(object sender, EventArgs e)
        {
            this.RemoveRows(this.dataGridViewConduitPipe);
            this.ReSetDataWithDataGridViewConduitPipe();
        }

        /// <summary>
        /// Rebuilds ElPipeSleeveSizeList from scratch: the list is cleared, then every row not
        /// judged empty by IsRowsNullOrEmpty is read in grid order. The "Over, more than" row sets
        /// OffsetSize, and each other row becomes an Item.
        /// </summary>
        private void ReSetDataWithDataGridViewConduitPipe()
        {
            var list = this.sleeveSizeListSettings.ElPipeSleeveSizeList;
            list.Clear();
            var number = this.dataGridViewConduitPipe.RowCount;
            for (var r = 0; r < number; r++)
            {
                if (IsRowsNullOrEmpty(this.dataGridViewConduitPipe.Rows[r]) == false)
                {
                    var overMoreThan = "Over, more than";
                    // The offset row is picked out by its label, not by its position, so it is
                    // read wherever it sits.
                    if (this.dataGridViewConduitPipe[0, r].Value.ToString() == overMoreThan)
                    {
                        var offsetValue = this.dataGridViewConduitPipe[1, r].Value.ToString();
                        offsetValue = offsetValue.Replace("+", "");
                        list.OffsetSize = StringConvert.ToDouble(offsetValue);
                    }
                    else
                    {
                        var item = new SleeveSizeList.Item();
                        item.Size = StringConvert.ToDouble(this.dataGridViewConduitPipe[0, r].Value.ToString());
                        item.SleevSize = StringConvert.ToDouble(this.dataGridViewConduitPipe[1, r].Value.ToString());
                        // A pair is added only when both values are above 0, and only when
                        // Items.Contains does not already report it. A row such as "40 | 0" stays
                        // in the grid but is left out of the list, and of two matching rows only
                        // the first is kept.
                        if ((list.Items.Contains(item) == false) && item.Size > 0 && item.SleevSize > 0)
                            list.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Same handler pattern for the cable grid: the cached previewKeyDownDelegateCable is
        /// detached and reattached, so each editing control carries one subscription.
        /// </summary>
        private void dataGridViewCable_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {

            if (e.Control != null)
            {
                if (previewKeyDownDelegateCable == null)
                {
                    previewKeyDownDelegateCable = new PreviewKeyDownEventHandler(dataGridViewEditingCable_PreviewKeyDown);
                }

                e.Control.PreviewKeyDown -= previewKeyDownDelegateCable;
                e.Control.PreviewKeyDown += previewKeyDownDelegateCable;
            }
        }

        /// <summary>
        /// Clears a full-text selection on Home or End in the cable editing text box; other keys
        /// and partial selections pass through.
        /// </summary>
        void dataGridViewEditingCable_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {

            if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End)
            {
                //文字列ボックスはHomeキーとEndキーでカーソル位置が移動する。
                DataGridViewTextBoxEditingControl dataGridViewTextBoxEditingControl
                  = this.dataGridViewCable.EditingControl as DataGridViewTextBoxEditingControl;
                if (dataGridViewTextBoxEditingControl == null)
                    return;

                var selectionLength = dataGridViewTextBoxEditingControl.SelectionLength;
                if (selectionLength == dataGridViewTextBoxEditingControl.TextLength)
                    dataGridViewTextBoxEditingControl.DeselectAll();
            }
        }

        /// <summary>
        /// The Delete key in the cable grid runs the cable row delete handler.
        /// </summary>
        private void dataGridViewCable_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.KeyCode == Keys.Delete)
            {
                this.buttonRowDeleteCable_ButtonClick(null, null);
            }
        }

        /// <summary>
        /// Always works on ElCablePipeSleeveSizeList. It puts 0 into an emptied "Over, more than"
        /// cell, rebuilds that list, and then reformats the offset cell.
        /// </summary>
        private void dataGridViewCable_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {

            //Over, more than以上セルのときは0を格納
            if (!IsCellsNullOrEmpty(this.dataGridViewCable[0, e.RowIndex]))
            {
                var overMoreThan = "Over, more than";

                if (this.dataGridViewCable[0, e.RowIndex].Value.ToString() == overMoreThan)
                {
                    if (IsCellsNullOrEmpty(this.dataGridViewCable[e.ColumnIndex, e.RowIndex]))
                        this.dataGridViewCable[e.ColumnIndex, e.RowIndex].Value = 0d;
                }
            }

            this.ReSetDataWithDataGridViewCable();

            // Column 1 of the last row is the offset. It is rewritten as "+" followed by the
            // stored OffsetSize, for example "+10".
            if (e.ColumnIndex == 1 && e.RowIndex == this.dataGridViewCable.Rows.Count - 1)
            {
                this.dataGridViewCable[e.ColumnIndex, e.RowIndex].Value = "+" + this.sleeveSizeListSettings.ElCablePipeSleeveSizeList.OffsetSize.ToString();
            }
        }

        /// <summary>
        /// Uses the same rules as the conduit pipe grid: the label is forced in the last row, a "+"
        /// prefix is allowed only there, values must be numeric and at least 0, and sizes in column
        /// 0 must be unique.
        /// </summary>
        private void dataGridViewCable_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            var columnCount = this.dataGridViewCable.ColumnCount;
            var rowCount = this.dataGridViewCable.RowCount;

            if (e.RowIndex == rowCount - 1 && e.ColumnIndex == 0)
            {
                //Over, more than以上セルはセルを出力して終了
                var editTxt = "Over, more than";
                this.dataGridViewCable[0, rowCount - 1].Value = editTxt;

                return;
            }

            var currentValue = e.FormattedValue.ToString();
            if (string.IsNullOrEmpty(currentValue))
            {
                return;
            }

            //Over, more than以上セルの足の部分から数値を取得
            if (e.RowIndex == rowCount - 1 && currentValue.Length >= 2 && currentValue.StartsWith("+"))
            {
                currentValue = currentValue.Substring(1);
            }

            double d = 0;
            if (double.TryParse(currentValue, out d) && d >= 0)
            {
                // The last row and column 1 are excluded from the duplicate search.
                if (e.ColumnIndex != 1 && e.RowIndex != rowCount - 1)
                {
                    var currentText = d.ToString();
                    for (var i = 0; i < rowCount; i++)
                    {
                        if (i != e.RowIndex)
                        {
                            if (!IsCellsNullOrEmpty(this.dataGridViewCable[e.ColumnIndex, i]))
                            {
                                if (this.dataGridViewCable[e.ColumnIndex, i].Value.ToString() == currentText)
                                {
                                    ValleLia.Application.MessageBox.Show(this, "Size has been already defined.");
                                    e.Cancel = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                ValleLia.Application.MessageBox.Show(this, "Please input values more than 0", "List of size");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Inserts a blank row at the first selected cell's row index and rebuilds the cable list.
        /// It does nothing when no cell is selected.
        /// </summary>
        private void buttonRowAddCable_ButtonClick(object sender, EventArgs e)
        {
            if (this.dataGridViewCable.SelectedCells.Count > 0)
            {
                var number = this.dataGridViewCable.SelectedCells[0].RowIndex;
                var count = this.dataGridViewCable.Rows.Count;
                if (number >= 0 && number < count)
                {
                    object[] rowValues = new object[] { };
                    this.dataGridViewCable.Rows.Insert(number, rowValues);
                    this.ReSetDataWithDataGridViewCable();
                }
            }
        }

        /// <summary>
        /// Removes rows through RemoveRows, then rebuilds the cable list from what remains.
        /// </summary>
        private void buttonRowDeleteCable_ButtonClick(object sender, EventArgs e)
        {
            this.RemoveRows(this.dataGridViewCable);
            this.ReSetDataWithDataGridViewCable();
        }

        /// <summary>
        /// Rebuilds ElCablePipeSleeveSizeList the same way as the conduit pipe version: clear, then
        /// read each non-empty row, setting OffsetSize from the labelled row and adding positive,
        /// not yet contained pairs as Items.
        /// </summary>
        private void ReSetDataWithDataGridViewCable()
        {
            var list = this.sleeveSizeListSettings.ElCablePipeSleeveSizeList;
            list.Clear();
            var number = this.dataGridViewCable.RowCount;
            for (var r = 0; r < number; r++)
            {
                if (IsRowsNullOrEmpty(this.dataGridViewCable.Rows[r]) == false)
                {
                    var overMoreThan = "Over, more than";
                    if (this.dataGridViewCable[0, r].Value.ToString() == overMoreThan)
                    {
                        var offsetValue = this.dataGridViewCable[1, r].Value.ToString();
                        // "+8" becomes "8", which is then converted into OffsetSize.
                        offsetValue = offsetValue.Replace("+", "");
                        list.OffsetSize = StringConvert.ToDouble(offsetValue);
                    }
                    else
                    {
                        var item = new SleeveSizeList.Item();
                        item.Size = StringConvert.ToDouble(this.dataGridViewCable[0, r].Value.ToString());
                        item.SleevSize = StringConvert.ToDouble(this.dataGridViewCable[1, r].Value.ToString());
                        // Pairs with a zero size or a zero sleeve size are dropped from the list.
                        // Duplicates, as judged by Items.Contains, are kept only once.
                        if ((list.Items.Contains(item) == false) && item.Size > 0 && item.SleevSize > 0)
                            list.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the electric tab from sleeveSizeListSettings. Four lists show only their
        /// OffsetSize in value boxes, while the conduit pipe and cable lists show their Remarks and
        /// have their grids rebuilt from their Items. Any list that is null is skipped.
        /// </summary>
        private void SetTabPage_Electric()
        {
            var electric = this.sleeveSizeListSettings.ElRackSleeveSizeList;
            if (electric != null)
            {
                if (electric.Items.Count >= 0)
                {
                    // For the cable rack list, only the offset appears on this tab; its items are
                    // not shown here.
                    this.valueBoxCableRack.Text = electric.OffsetSize.ToString();
                }
            }
            var electric2 = this.sleeveSizeListSettings.ElLacewaySleeveSizeList;
            if (electric2 != null)
            {
                if (electric2.Items.Count >= 0)
                {
                    this.valueBoxRaceway.Text = electric2.OffsetSize.ToString();
                }
            }
            var electric3 = this.sleeveSizeListSettings.ElDuctSleeveSizeList;
            if (electric3 != null)
            {
                if (electric3.Items.Count >= 0)
                {
                    this.valueBoxCableDuct.Text = electric3.OffsetSize.ToString();
                }
            }
            var electric4 = this.sleeveSizeListSettings.ElBusductSleeveSizeList;
            if (electric4 != null)
            {
                if (electric4.Items.Count >= 0)
                {
                    this.valueBoxBusDuct.Text = electric4.OffsetSize.ToString();
                }
            }
            var electric5 = this.sleeveSizeListSettings.ElPipeSleeveSizeList;
            if (electric5 != null)
            {
                if (electric5.Items.Count >= 0)
                {
                    // The conduit pipe value box carries the list's Remarks, not an offset; the
                    // offset goes into the grid's last row instead.
                    this.valueBoxConduitPipe.Text = electric5.Remarks;
                    var cntItems = electric5.Items.Count;
                    // noCellValidating is raised while the rows are cleared and refilled, and
                    // lowered once the "Over, more than" row is in place.
                    noCellValidating = true;
                    this.dataGridViewConduitPipe.Rows.Clear();
                    if (cntItems > 0)
                    {
                        // One row is added per item, in item order. For example, 3 items fill rows
                        // 0 to 2 with Size in column 0 and SleevSize in column 1.
                        this.dataGridViewConduitPipe.Rows.Add(cntItems);
                        for (int i = 0; i < cntItems; i++)
                        {
                            var rackData = electric5.Items[i].Size;
                            this.dataGridViewConduitPipe[0, i].Value = rackData;
                            var ductData = electric5.Items[i].SleevSize;
                            this.dataGridViewConduitPipe[1, i].Value = ductData;

                        }
                    }
                    // The label row is always appended last, even with no items. With 3 items it
                    // becomes row 3, showing for example "+50" for an offset of 50; with 0 items
                    // it is the only row.
                    this.dataGridViewConduitPipe.Rows.Add(1);
                    var lastNumber = this.dataGridViewConduitPipe.Rows.Count - 1;
                    var overMoreThan = "Over, more than";
                    this.dataGridViewConduitPipe[0, lastNumber].Value = overMoreThan;
                    this.dataGridViewConduitPipe[1, lastNumber].Value = "+" + electric5.OffsetSize.ToString();
                    noCellValidating = false;
                }
            }
            var electric6 = this.sleeveSizeListSettings.ElCablePipeSleeveSizeList;
            if (electric6 != null)
            {
                if (electric6.Items.Count >= 0)
                {
                    // The cable value box shows the list's Remarks; the grid below is rebuilt the
                    // same way as the conduit pipe grid.
                    this.valueBoxCable.Text = electric6.Remarks;
                    var cntItems = electric6.Items.Count;
                    noCellValidating = true;
                    this.dataGridViewCable.Rows.Clear();
                    if (cntItems > 0)
                    {
                        this.dataGridViewCable.Rows.Add(cntItems);
                        for (int i = 0; i < cntItems; i++)
                        {
                            var rackData = electric6.Items[i].Size;
                            this.dataGridViewCable[0, i].Value = rackData;
                            var ductData = electric6.Items[i].SleevSize;
                            this.dataGridViewCable[1, i].Value = ductData;

                        }
                    }
                    // Appends the "Over, more than" row after the items, with the offset written
                    // as "+" followed by OffsetSize.
                    this.dataGridViewCable.Rows.Add(1);
                    var lastNumber = this.dataGridViewCable.Rows.Count - 1;
                    var overMoreThan = "Over, more than";
                    this.dataGridViewCable[0, lastNumber].Value = overMoreThan;
                    this.dataGridViewCable[1, lastNumber].Value = "+" + electric6.OffsetSize.ToString();
                    noCellValidating = false;
                }
            }
        }

        private void valueBoxCableRack_ValueChanged(object sender, EventArgs e)
        {
            if (this.sleeveSizeListSettings.ElRackSleeveSizeList != null)
            {
                this.sleeveSizeListSettings.ElRackSleeveSizeList.OffsetSize = StringConvert.ToDouble(this.valueBoxCableRack.Text);
            }
        }

        /// <summary>
        /// Stores the raceway box's converted text as the OffsetSize of ElLacewaySleeveSizeList, if
        /// that list exists.
        /// </summary>
        private void valueBoxRaceway_ValueChanged(object sender, EventArgs e)
        {
            if (this.sleeveSizeListSettings.ElLacewaySleeveSizeList != null)
            {
                this.sleeveSizeListSettings.ElLacewaySleeveSizeList.OffsetSize = StringConvert.ToDouble(this.valueBoxRaceway.Text);
            }
        }

        /// <summary>
        /// Stores the cable duct box's converted text as the OffsetSize of ElDuctSleeveSizeList, if
        /// that list exists.
        /// </summary>
        private void valueBoxCableDuct_ValueChanged(object sender, EventArgs e)
        {
            if (this.sleeveSizeListSettings.ElDuctSleeveSizeList != null)
            {
                this.sleeveSizeListSettings.ElDuctSleeveSizeList.OffsetSize = StringConvert.ToDouble(this.valueBoxCableDuct.Text);
            }
        }

        /// <summary>
        /// Stores the bus duct box's converted text as the OffsetSize of ElBusductSleeveSizeList,
        /// if that list exists.
        /// </summary>
        private void valueBoxBusDuct_ValueChanged(object sender, EventArgs e)
        {
            if (this.sleeveSizeListSettings.ElBusductSleeveSizeList != null)
            {
                this.sleeveSizeListSettings.ElBusductSleeveSizeList.OffsetSize = StringConvert.ToDouble(this.valueBoxBusDuct.Text);
            }
        }

        /// <summary>
        /// Copies the conduit pipe box's text unchanged into the list's Remarks; no number
        /// conversion takes place.
        /// </summary>
        private void valueBoxConduitPipe_ValueChanged(object sender, EventArgs e)
        {
            if (this.sleeveSizeListSettings.ElPipeSleeveSizeList != null)
            {
                var text = this.valueBoxConduitPipe.Text;
                this.sleeveSizeListSettings.ElPipeSleeveSizeList.Remarks = text;
            }
        }

        /// <summary>
        /// Copies the cable box's text unchanged into the Remarks of ElCablePipeSleeveSizeList, if
        /// that list exists.
        /// </summary>
        private void valueBoxCable_ValueChanged(object sender, EventArgs e)
        {
            if (this.sleeveSizeListSettings.ElCablePipeSleeveSizeList != null)
            {
                var text = this.valueBoxCable.Text;
                this.sleeveSizeListSettings.ElCablePipeSleeveSizeList.Remarks = text;
            }
        }
        #endregion
    }
}
