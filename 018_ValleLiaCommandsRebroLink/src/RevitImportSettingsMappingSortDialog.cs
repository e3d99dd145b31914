/*
 * Shows a small tool window listing sort keys with a direction for each. Rows can be reordered,
 * and each row's direction can be changed from a drop-down list. The caller fills the grid through
 * SortDirections and reads the result back in row order. Both a reorder and a direction change
 * raise SortChanging with the proposed key-to-direction map before the change is kept. A handler
 * can cancel the change by setting Cancel. The window registers itself with FormManager while
 * shown and closes on Enter or Escape.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DataGridView = ValleLia.Forms.Controls.DataGridView;
using ControlPaint = ValleLia.Forms.ControlPaint;
using Label = System.Windows.Forms.Label;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.RebroLink
{
    public class RevitImportSettingsMappingSortDialog : Form
    {

        private DataGridView sortDataGridView;
        private Label label1;

        private FlatButton downButton;
        private FlatButton upButton;

        private Label label2;
        private DataGridViewCustomComboBoxColumn sortKeyColumn;
        private DataGridViewCustomComboBoxColumn sortDirectionColumn;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Maps each key stored in column 0 to the text drawn for it. It is read only by
        /// SortKeyCell_DrawItem, so a key missing here still works but is drawn with a fixed
        /// placeholder label.
        /// </summary>
        private Dictionary<string, string> tableNames;

        private Dictionary<string, string> tableDirections;

        /// <summary>
        /// Holds the direction cell whose list is open, so that DropDownFormListBox_Selected knows
        /// which cell to change. It is set in SortDirectionCell_DropDown and cleared once a choice
        /// is handled.
        /// </summary>
        private DataGridViewCell editingCell = null;


        public RevitImportSettingsMappingSortDialog(Dictionary<string, string> tableNames)
        {

            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.tableNames = tableNames;
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Setting EditMode to EditProgrammatically stops cells from entering edit mode on click.
        /// Directions are changed only through the custom drop-down, and rows are moved by the
        /// grid's up/down buttons or by drag and drop.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(RevitImportSettingsMappingSortDialog));
            this.sortDataGridView = new DataGridView();
            this.sortKeyColumn = new DataGridViewCustomComboBoxColumn();
            this.sortDirectionColumn = new DataGridViewCustomComboBoxColumn();
            this.downButton = new FlatButton();
            this.upButton = new FlatButton();
            this.label1 = new Label();
            this.label2 = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.sortDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // sortDataGridView
            // 
            resources.ApplyResources(this.sortDataGridView, "sortDataGridView");
            this.sortDataGridView.AllowDrop = true;
            this.sortDataGridView.AllowUserToAddRows = false;
            this.sortDataGridView.AllowUserToDeleteRows = false;
            this.sortDataGridView.AllowUserToResizeRows = false;
            this.sortDataGridView.BackgroundColor = SystemColors.Window;
            this.sortDataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
            this.sortDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.sortDataGridView.Columns.AddRange(new DataGridViewColumn[]
            {
                this.sortKeyColumn,
                this.sortDirectionColumn
            });
            this.sortDataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.sortDataGridView.EnabledDragAutoFillMode = DataGridViewDragAutoFillMode.None;
            this.sortDataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.sortDataGridView.MultiSelect = false;
            this.sortDataGridView.Name = "sortDataGridView";
            this.sortDataGridView.NotSelectColumns = null;
            this.sortDataGridView.RowHeadersVisible = false;
            this.sortDataGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.sortDataGridView.RowsDownButton = this.downButton;
            this.sortDataGridView.RowsUpButton = this.upButton;
            this.sortDataGridView.RowTemplate.Height = 20;
            this.sortDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.sortDataGridView.RowsMoveInsert += this.SortDataGridView_RowsMoveInsert;
            // 
            // sortKeyColumn
            // 
            this.sortKeyColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.sortKeyColumn, "sortKeyColumn");
            this.sortKeyColumn.Name = "sortKeyColumn";
            this.sortKeyColumn.ReadOnly = true;
            this.sortKeyColumn.Resizable = DataGridViewTriState.False;
            this.sortKeyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // sortDirectionColumn
            // 
            resources.ApplyResources(this.sortDirectionColumn, "sortDirectionColumn");
            this.sortDirectionColumn.Name = "sortDirectionColumn";
            this.sortDirectionColumn.Resizable = DataGridViewTriState.False;
            this.sortDirectionColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // downButton
            // 
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.Vertical = true;
            // 
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.Vertical = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // RevitImportSettingsMappingSortDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.sortDataGridView);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RevitImportSettingsMappingSortDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.sortDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Column 0 holds the key and column 1 holds ASC, DESC or NONE.
        /// </summary>
        public Dictionary<string, string> SortDirections
        {
            get
            {
                // Keys are inserted in row order, so the map reflects the order the user sees. If
                // two rows share a key, the later row's direction wins.
                Dictionary<string, string> result = new Dictionary<string, string>();
                foreach (DataGridViewRow row in sortDataGridView.Rows)
                {
                    result[(string)row.Cells[0].Value] = (string)row.Cells[1].Value;
                }
                return result;
            }
            // Appends one row per key in the map's enumeration order, without clearing existing
            // rows. It attaches the draw handlers that turn raw keys and direction codes into
            // display text, and the drop-down handler to each direction cell.
            set
            {
                int index;
                string direction = null;
                foreach (string key in value.Keys)
                {
                    index = sortDataGridView.Rows.Add();
                    sortDataGridView.Rows[index].Cells[0].Value = key;
                    direction = null;
                    if(!value.TryGetValue(key, out direction))
                    {
                        direction = "NONE";
                    }
                    sortDataGridView.Rows[index].Cells[1].Value = direction;
                    ((DataGridViewCustomComboBoxCell)sortDataGridView.Rows[index].Cells[0]).DrawItem += SortKeyCell_DrawItem;
                    var cell = (DataGridViewCustomComboBoxCell)sortDataGridView.Rows[index].Cells[1];
                    cell.DrawItem += SortDirectionCell_DrawItem;
                    cell.DropDown += SortDirectionCell_DropDown;
                }
            }
        }


        /// <summary>
        /// Despite the name, this works with the key in column 0 of the selected row, not its
        /// direction. MultiSelect is off, so at most one row is selected.
        /// </summary>
        public string SelectedDirection
        {
            get
            {
                if (sortDataGridView.SelectedRows.Count == 0)
                {
                    return "";
                }
                foreach (DataGridViewRow row in sortDataGridView.SelectedRows)
                {
                    return (string)row.Cells[0].Value;
                }
                return "";
            }
            // Selects the first row whose key equals the value and makes its direction cell
            // current. If no row matches, the selection is left as it was.
            set
            {
                foreach (DataGridViewRow row in sortDataGridView.Rows)
                {
                    if ((string)row.Cells[0].Value == value)
                    {
                        row.Selected = true;
                        sortDataGridView.CurrentCell = row.Cells[1];
                        break;
                    }
                }

            }
        }


        public event RevitImportSettingsMappingSortChangingEventHandler SortChanging;
        /// <summary>
        /// Raised from both change paths with the proposed ordering. Handlers that set Cancel make
        /// the caller undo the change.
        /// </summary>
        protected void OnSortChanging(object sender, RevitImportSettingsMappingSortChangingEventArgs e)
        {
            if (SortChanging != null)
            {
                SortChanging(sender, e);
            }
        }

        /// <summary>
        /// Keeps the form's current size and moves it to open below cellBounds, or above it when
        /// dropup is true, using ControlPaint's drop-down placement.
        /// </summary>
        public void CalcBounds(Rectangle cellBounds, bool dropup)
        {
            Size size = new Size();
            size.Width = Width;
            size.Height = Height;
            if (dropup)
            {
                Bounds = ControlPaint.GetDropUpBounds(cellBounds, size);
            }
            else
            {
                Bounds = ControlPaint.GetDropDownBounds(cellBounds, size);
            }
        }
        public void CalcBounds(Rectangle cellBounds)
        {
            CalcBounds(cellBounds, false);
        }

        /// <summary>
        /// Enter and Escape both just close the window. Direction changes have already been written
        /// to the cells, so Escape does not undo them.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                Close();
                return true;
            }
            else if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Registration with FormManager on show is paired with removal in OnClosed.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            FormManager.AddDropDown(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            FormManager.Remove(this);

        }

        private void SortKeyCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
        {
            string valueString = null;
            Color backcolor;
            Color forecolor;
            // Selected rows use the selection colours so the custom text matches the row
            // highlight.
            bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
            if (selected)
            {
                forecolor = e.CellStyle.SelectionForeColor;
                backcolor = e.CellStyle.SelectionBackColor;
            }
            else
            {
                forecolor = e.CellStyle.ForeColor;
                backcolor = e.CellStyle.BackColor;
            }
            string key = (string)e.Value;
            valueString = null;
            if (!tableNames.TryGetValue(key, out valueString))
            {
                valueString = "不明な列";

            }

            var r = e.CellBounds;
            ControlPaint.DrawTextItem(e.Graphics, valueString, e.CellStyle.Font, r, forecolor, backcolor);
        }

        /// <summary>
        /// Draws using the normal colours only, whatever the selection state. Any value other than
        /// ASC or DESC, including NONE or null, is drawn as the third label.
        /// </summary>
        private void SortDirectionCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
        {
            var state = e.State;
            var forecolor = e.CellStyle.ForeColor;
            var backcolor = e.CellStyle.BackColor;

            var key = (string)e.Value;

            string valueString = null;
            if (key == "ASC")
            {
                valueString = "昇順";
            }
            else if (key == "DESC")
            {
                valueString = "降順";
            }
            else
            {
                valueString = "なし";
            }

            var r = e.CellBounds;
            ControlPaint.DrawTextItem(e.Graphics, valueString, e.CellStyle.Font, r, forecolor, backcolor);
        }
        private void SortDirectionCell_DropDown(object sender, EventArgs e)
        {
            // The grid-relative cell rectangle is moved into screen coordinates by adding the
            // grid's screen origin. For example, a grid at screen (100, 200) with the cell at (50,
            // 40) gives (150, 240). The rectangle then loses 1 pixel in Y and in width before the
            // list is placed.
            var cell = sender as DataGridViewCell;
            if (cell != null)
            {
                editingCell = cell;
                var location = new Point(0, 0);
                var screenPoint = sortDataGridView.PointToScreen(location);
                var rect = sortDataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);

                var cellLocation = rect.Location;
                cellLocation.Offset(screenPoint);
                rect.Location = cellLocation;

                //1px補正
                rect.Y -= 1;
                rect.Width -= 1;

                // Item positions 0, 1 and 2 stand for NONE, ASC and DESC. The preselected index
                // and DropDownFormListBox_Selected both depend on this order.
                var items = new List<string>();
                items.Add("なし");
                items.Add("昇順");
                items.Add("降順");
                var index = 0;
                string value;
                value = "ASC";
                if ((string)cell.Value == value)
                {
                    index = 1;
                }
                else
                {
                    value = "DESC";
                    if ((string)cell.Value == value)
                    {
                        index = 2;
                    }
                }

                var dropdown = new DropDownFormListBox();
                dropdown.SetDropDownItems(items);
                dropdown.CalcBounds(rect);
                dropdown.SelectedIndex = index;
                dropdown.Selected += DropDownFormListBox_Selected;
                dropdown.Show(sortDataGridView);
            }
        }

        private void DropDownFormListBox_Selected(object sender, SelectedIndexEventArgs e)
        {
            // The new value is written before SortChanging is raised, because the event's map is
            // read back from the grid. On cancel, the old value is restored. An index outside 0 to
            // 2 leaves the value as it was but still raises the event.
            var cell = editingCell;
            if (cell != null)
            {
                var oldValue = (string)cell.Value;


                if (e.Index == 0)
                {
                    editingCell.Value = "NONE";
                }
                else if (e.Index == 1)
                {
                    editingCell.Value = "ASC";
                }
                else if (e.Index == 2)
                {
                    editingCell.Value = "DESC";
                }

                var args = new RevitImportSettingsMappingSortChangingEventArgs(SortDirections);
                OnSortChanging(this, args);
                if (args.Cancel)
                {
                    editingCell.Value = oldValue;
                }
                editingCell = null;
            }
        }
        /// <summary>
        /// Builds the order the grid would have after the move, without changing any rows. It adds
        /// rows before the target, then the moved row, then the rest, skipping the source row each
        /// time. For example, with rows A, B, C, D, source 3 and target 1, the result is A, D, B,
        /// C. Only the first moved index is used, since only one row can be selected.
        /// </summary>
        private void SortDataGridView_RowsMoveInsert(object sender, DataGridViewRowsMoveInsertEventArgs e)
        {
            var directions = new Dictionary<string, string>();

            var sourceRowIndex = e.RowIndexes[0];
            var i = 0;
            if (0 < e.TargetRowIndex)
            {
                do
                {
                    if (i != sourceRowIndex)
                    {
                        directions[(string)sortDataGridView.Rows[i].Cells[0].Value] = (string)sortDataGridView.Rows[i].Cells[1].Value;
                    }
                    i = i + 1;
                }
                while (i < e.TargetRowIndex);
            }
            directions[(string)sortDataGridView.Rows[sourceRowIndex].Cells[0].Value] = (string)sortDataGridView.Rows[sourceRowIndex].Cells[1].Value;
            i = e.TargetRowIndex;
            if (i < sortDataGridView.RowCount)
            {
                do
                {
                    if (i != sourceRowIndex)
                    {
                        directions[(string)sortDataGridView.Rows[i].Cells[0].Value] = (string)sortDataGridView.Rows[i].Cells[1].Value;

                    }
                    i = i + 1;
                }
                while (i < sortDataGridView.RowCount);
            }

            var args = new RevitImportSettingsMappingSortChangingEventArgs(directions);
            OnSortChanging(this, args);
            // A cancelled change is passed back to the grid through e.Manually.
            if (args.Cancel)
            {
                e.Manually = true;
            }
        }




    }
}
