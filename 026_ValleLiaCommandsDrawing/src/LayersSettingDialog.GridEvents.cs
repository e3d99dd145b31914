/*
 * Draws, hit-tests and edits the layers grid. Custom painting turns each item's state value into
 * an image from SmallImages, and draws the floor column as a row of check boxes. Click handlers
 * pass the clicked item to the ChangeXxxSelectedItem methods and then repaint. The floor painter
 * records each check box's horizontal span in floorCellCheckBoxPosList, and the click handler
 * reads that list, so a floor cell must have been painted before its clicks can be matched. The
 * drag handlers share dropTargetCell with the painter to frame the row under the cursor, and a
 * drop ends in MoveItems. Column widths and sort keys are written into the current TabSetting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    // The grid's painting, clicking, editing and drag handlers.
    public partial class LayersSettingDialog
    {
        // The state columns draw the combined state of the selected masks: 0 off, 1 mixed, 2 on,
        // 3 blocked by a parent mask (drawn as in the layers panel).
        static string GetStateImageKey(string baseName, int state)
        {
            // Any value other than 1, 2 or 3 falls to the default, so an unknown state is drawn as
            // off. For example, baseName "Display" with state 3 gives the key
            // "DisplayOff_Invalid".
            switch (state)
            {
                case 2: return baseName + "On";
                case 1: return baseName + "On_Question";
                case 3: return baseName + "Off_Invalid";
                default: return baseName + "Off";
            }
        }

        void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Header cells, whose row or column index is -1, keep the grid's own painting and
            // never get the drag frame.
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }
            // Rows without an Item tag skip the state painting but can still get the drag frame
            // below.
            Item item = dataGridView.Rows[e.RowIndex].Tag as Item;
            if (item != null)
            {
                string key = null;
                switch (e.ColumnIndex)
                {
                    case DisplayColumnIndex: key = GetStateImageKey("Display", item.Display); break;
                    case SearchColumnIndex: key = GetStateImageKey("Search", item.Search); break;
                    case PrintColumnIndex: key = GetStateImageKey("Print", item.Print); break;
                    case PaintColumnIndex: key = GetStateImageKey("Paint", item.Paint); break;
                }
                if (key != null)
                {
                    // Only the background is painted for a state cell, so the cell's own value is
                    // never drawn under the image.
                    e.PaintBackground(e.CellBounds, (e.State & DataGridViewElementStates.Selected) != 0);
                    // When the lookup gives no image, the cell shows just its background and is
                    // still marked handled.
                    Image image = SmallImages[key];
                    if (image != null)
                    {
                        // Centres the image in the cell. For example, a 16-pixel image in a
                        // 40-pixel cell at X 100 starts at 100 + (40 - 16) / 2 = 112.
                        int x = e.CellBounds.X + (e.CellBounds.Width - image.Width) / 2;
                        int y = e.CellBounds.Y + (e.CellBounds.Height - image.Height) / 2;
                        e.Graphics.DrawImage(image, x, y, image.Width, image.Height);
                    }
                    // Handled keeps the grid from painting its default content over the image.
                    e.Handled = true;
                }
                else if (e.ColumnIndex == FloorColumnIndex && ShownFloors != null)
                {
                    // When ShownFloors is null, the floor column is left to the grid's default
                    // painting.
                    PaintFloorCell(e, item);
                }
            }
            // The folder row under a drag is marked with a frame.
            if (dropTargetCell != null && dropTargetCell.RowIndex == e.RowIndex)
            {
                // A cell not drawn above is painted in full here first, so the frame lines land on
                // top of its content instead of being covered by it.
                if (!e.Handled)
                {
                    e.Paint(e.CellBounds, DataGridViewPaintParts.All);
                    e.Handled = true;
                }
                Rectangle bounds = e.CellBounds;
                // Top and bottom lines across every cell of the row together form one frame around
                // the row. Using Bottom - 1 keeps the lower line inside the cell bounds.
                e.Graphics.DrawLine(SystemPens.Highlight, bounds.Left, bounds.Top, bounds.Right, bounds.Top);
                e.Graphics.DrawLine(SystemPens.Highlight, bounds.Left, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);
            }
        }

        // One check box and name a floor; the positions are kept for the click handler.
        void PaintFloorCell(DataGridViewCellPaintingEventArgs e, Item item)
        {
            e.PaintBackground(e.CellBounds, (e.State & DataGridViewElementStates.Selected) != 0);
            // A fresh list is built on every paint and then replaces floorCellCheckBoxPosList, so
            // the click handler always sees the spans of the floor cell painted last.
            List<FloorCellCheckBoxPos> positions = new List<FloorCellCheckBoxPos>();
            Font font = e.CellStyle.Font ?? dataGridView.Font;
            Color color = (e.State & DataGridViewElementStates.Selected) != 0 ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
            // x is measured from the cell's left edge, which matches the cell-relative e.X of the
            // click event.
            int x = 2;
            foreach (string floor in ShownFloors)
            {
                Size box = CheckBoxRenderer.GetGlyphSize(e.Graphics, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
                Size text = TextRenderer.MeasureText(e.Graphics, floor, font);
                // A Checked state draws the checked glyph and Indeterminate draws the mixed glyph;
                // any other state draws unchecked.
                CheckState state = FloorCheckState(item, floor);
                System.Windows.Forms.VisualStyles.CheckBoxState glyph = state == CheckState.Checked ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal
                    : state == CheckState.Indeterminate ? System.Windows.Forms.VisualStyles.CheckBoxState.MixedNormal : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal;
                int top = e.CellBounds.Y + (e.CellBounds.Height - box.Height) / 2;
                CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(e.CellBounds.X + x, top), glyph);
                // The label starts one pixel past the box and is centred vertically on its own
                // measured height.
                TextRenderer.DrawText(e.Graphics, floor, font, new Point(e.CellBounds.X + x + box.Width + 1, e.CellBounds.Y + (e.CellBounds.Height - text.Height) / 2), color);
                FloorCellCheckBoxPos pos = new FloorCellCheckBoxPos();
                pos.FloorName = floor;
                pos.Start = x;
                // Each span covers the box, the gap and the label, so a click on the floor's name
                // also toggles it. For example, with x at 2, a 13-pixel box and a 30-pixel label
                // give Start 2 and End 46, and the next floor starts at 50.
                pos.End = x + box.Width + 1 + text.Width;
                positions.Add(pos);
                x = pos.End + 4;
            }
            floorCellCheckBoxPosList = positions;
            e.Handled = true;
        }

        // The state columns are not selected by a click: the click toggles the state.
        void dataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Header clicks and any button other than the left one do nothing here.
            if (e.RowIndex < 0 || e.Button != MouseButtons.Left)
            {
                return;
            }
            Item item = dataGridView.Rows[e.RowIndex].Tag as Item;
            if (item == null)
            {
                return;
            }
            // A click in any other column changes nothing but still repaints the row below.
            switch (e.ColumnIndex)
            {
                case DisplayColumnIndex: ChangeDisplaySelectedItem(item); break;
                case SearchColumnIndex: ChangeSearchSelectedItem(item); break;
                case PrintColumnIndex: ChangePrintSelectedItem(item); break;
                case PaintColumnIndex: ChangePaintSelectedItem(item); break;
                case FloorColumnIndex:
                    if (floorCellCheckBoxPosList != null)
                    {
                        foreach (FloorCellCheckBoxPos pos in floorCellCheckBoxPosList)
                        {
                            // Start is inclusive and End is exclusive, so a click in the 4-pixel
                            // gap between two floors matches no floor.
                            if (e.X >= pos.Start && e.X < pos.End)
                            {
                                ChangeFloorSelectedItem(item, pos.FloorName);
                                break;
                            }
                        }
                    }
                    break;
            }
            // Repaints the clicked row so its images follow the change. While Thumbnail is set,
            // the thumbnail list is repainted as well.
            dataGridView.InvalidateRow(e.RowIndex);
            if (Thumbnail)
            {
                listView.Invalidate();
            }
        }

        // A right click on a row outside the selection selects that row alone, so that the
        // context menu works on it.
        void dataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || e.RowIndex < 0)
            {
                return;
            }
            DataGridViewRow row = dataGridView.Rows[e.RowIndex];
            if (!row.Selected)
            {
                // The selection is cleared before the row is selected, so the right-clicked row
                // ends up as the only one selected.
                dataGridView.ClearSelection();
                row.Selected = true;
                // A click on the row header (column -1) makes the name cell current instead,
                // because CurrentCell needs a real column.
                dataGridView.CurrentCell = row.Cells[e.ColumnIndex >= 0 ? e.ColumnIndex : NameColumnIndex];
            }
        }

        // A click on the name of a row already current starts editing it, as in a file list.
        void dataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Editing starts only on a second plain left click on the name of the one selected
            // row. The first click stores the row in clickedRowIndex; the second click, made
            // without Ctrl or Shift, matches it.
            if (e.Button == MouseButtons.Left && e.RowIndex >= 0 && e.ColumnIndex == NameColumnIndex
                && (ModifierKeys & (Keys.Control | Keys.Shift)) == 0 && dataGridView.SelectedRows.Count == 1
                && clickedRowIndex == e.RowIndex)
            {
                dataGridView.BeginEdit(true);
            }
            // Every cell click is recorded, including those on other rows or with other buttons,
            // so a click anywhere else in between breaks the pairing.
            clickedRowIndex = e.RowIndex;
        }

        /// <summary>
        /// Row index of the previous cell click, or -1 before any click.
        /// </summary>
        int clickedRowIndex = -1;

        // Only names can be edited, and only those of the current drawing.
        void dataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            Item item = e.RowIndex >= 0 ? dataGridView.Rows[e.RowIndex].Tag as Item : null;
            // Rows of external items (ExternalID not 0) are read-only, and so is every row while
            // the tab is external.
            if (item == null || e.ColumnIndex != NameColumnIndex || item.ExternalID != 0 || (CurrentTabSetting != null && CurrentTabSetting.IsExternal()))
            {
                e.Cancel = true;
            }
        }

        // A layer gets the new name; a folder of the file name key renames the file.
        void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            DataGridViewCell cell = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
            Item item = dataGridView.Rows[e.RowIndex].Tag as Item;
            string newName = cell.Value as string;
            // An empty, unchanged or non-item value changes nothing; the shown name is put back
            // when there is an item to read it from.
            if (item == null || string.IsNullOrEmpty(newName) || newName == item.Name)
            {
                if (item != null)
                {
                    cell.Value = item.Name;
                }
                return;
            }
            // The rename calls may set marged to true; when they do, the whole grid is rebuilt
            // instead of only this cell.
            bool marged = false;
            bool renamed;
            LayerItem layerItem = item as LayerItem;
            if (layerItem != null)
            {
                renamed = RenameLayer(layerItem, newName, ref marged);
            }
            else
            {
                // Any item that is not a LayerItem is renamed as a file, looked up by its current
                // name.
                renamed = RenameFile(item.Name, newName, ref marged);
            }
            if (!renamed)
            {
                // When the rename is refused, the old name is shown again.
                cell.Value = item.Name;
                return;
            }
            if (marged)
            {
                RefreshDataGridView();
            }
            else
            {
                // The cell is reloaded from item.Name, so it shows whatever name the item holds
                // after the rename.
                cell.Value = item.Name;
            }
        }

        // Dragging selected rows onto a folder moves them there.
        void dataGridView_CellDrag(object sender, DataGridViewCellEventArgs e)
        {
            // Dragging is disabled when there is no tab or the tab is external.
            if (e.RowIndex < 0 || CurrentTabSetting == null || CurrentTabSetting.IsExternal())
            {
                return;
            }
            List<Item> items = new List<Item>();
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {
                Item item = row.Tag as Item;
                // Hidden rows and external items are left out of the drag.
                if (item != null && row.Visible && item.ExternalID == 0)
                {
                    items.Add(item);
                }
            }
            if (items.Count > 0)
            {
                // The list itself is the drag data, and DragEnter and DragOver accept only data of
                // type List<Item>.
                dataGridView.DoDragDrop(items, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Finds the folder that a drop at screen point (e.X, e.Y) would go into, and returns the
        /// hit cell through cell so that row can be framed.
        /// </summary>
        FolderItem GetDropFolder(DragEventArgs e, out DataGridViewCell cell)
        {
            cell = null;
            Point point = dataGridView.PointToClient(new Point(e.X, e.Y));
            DataGridView.HitTestInfo hit = dataGridView.HitTest(point.X, point.Y);
            if (hit.RowIndex < 0)
            {
                // A drop below the last row goes to rootFolder unless the tab is missing or
                // external. In both cases cell stays null, so no row is framed.
                return CurrentTabSetting != null && !CurrentTabSetting.IsExternal() ? rootFolder : null;
            }
            DataGridViewRow row = dataGridView.Rows[hit.RowIndex];
            cell = row.Cells[hit.ColumnIndex >= 0 ? hit.ColumnIndex : NameColumnIndex];
            Item item = row.Tag as Item;
            if (item == null)
            {
                return null;
            }
            // A folder row is itself the target, while a layer row gives its parent. A null parent
            // refuses the drop.
            return item as FolderItem ?? item.Parent;
        }

        void SetDropTargetCell(DataGridViewCell cell)
        {
            // Repaints only when the target cell changes: the old row is repainted to lose its
            // frame and the new row to gain one. Passing null just clears the frame.
            if (dropTargetCell != cell)
            {
                if (dropTargetCell != null && dropTargetCell.RowIndex >= 0)
                {
                    dataGridView.InvalidateRow(dropTargetCell.RowIndex);
                }
                dropTargetCell = cell;
                if (cell != null && cell.RowIndex >= 0)
                {
                    dataGridView.InvalidateRow(cell.RowIndex);
                }
            }
        }

        void dataGridView_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = e.Data.GetDataPresent(typeof(List<Item>)) ? DragDropEffects.Move : DragDropEffects.None;
        }

        void dataGridView_DragOver(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(List<Item>)))
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            DataGridViewCell cell;
            FolderItem folder = GetDropFolder(e, out cell);
            e.Effect = folder != null ? DragDropEffects.Move : DragDropEffects.None;
            // The frame follows the cursor only over rows that accept the drop.
            SetDropTargetCell(folder != null ? cell : null);
        }

        void dataGridView_DragLeave(object sender, EventArgs e)
        {
            SetDropTargetCell(null);
        }

        void dataGridView_DragDrop(object sender, DragEventArgs e)
        {
            // The frame is cleared first, so it disappears even when the drop is refused.
            SetDropTargetCell(null);
            List<Item> items = e.Data.GetData(typeof(List<Item>)) as List<Item>;
            DataGridViewCell cell;
            FolderItem folder = GetDropFolder(e, out cell);
            if (items == null || folder == null)
            {
                return;
            }
            MoveItems(folder, items);
        }

        // A double click on a divider fits the column to its widest text.
        void dataGridView_ColumnDividerDoubleClick(object sender, DataGridViewColumnDividerDoubleClickEventArgs e)
        {
            int width;
            // Without a positive width stored in columnMaxWidths, the event is left unhandled and
            // the grid's own fitting runs.
            if (columnMaxWidths != null && columnMaxWidths.TryGetValue(e.ColumnIndex, out width) && width > 0)
            {
                dataGridView.Columns[e.ColumnIndex].Width = width;
                e.Handled = true;
            }
        }

        // The widths are kept per tab.
        void dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Width changes made while Initializing are not stored.
            if (Initializing)
            {
                return;
            }
            if (e.Column == Column1)
            {
                // Column1's width is also saved in Parameters, separately from the per-tab list.
                Parameters.SetDots("LayersSettingDialog.Column1Width", Column1.Width);
            }
            TabSetting tab = CurrentTabSetting;
            if (tab != null)
            {
                // Pads ColumnWidth with zeros until the index exists. For example, index 5 on a
                // list of 3 adds three zeros, at indexes 3, 4 and 5.
                while (tab.ColumnWidth.Count <= e.Column.Index)
                {
                    tab.ColumnWidth.Add(0);
                }
                tab.ColumnWidth[e.Column.Index] = e.Column.Width;
            }
        }

        // A click on a sortable header sorts by that column; a second click reverses the order.
        void dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            TabSetting tab = CurrentTabSetting;
            if (tab == null || e.Button != MouseButtons.Left || e.ColumnIndex < 0)
            {
                return;
            }
            // The header text is used as the sort key.
            string key = dataGridView.Columns[e.ColumnIndex].HeaderText;
            switch (e.ColumnIndex)
            {
                // The state columns and the floor column never sort.
                case DisplayColumnIndex:
                case SearchColumnIndex:
                case PrintColumnIndex:
                case PaintColumnIndex:
                case FloorColumnIndex:
                    return;
            }
            // Clicking the current first key again flips SortReverse. A different key moves to the
            // front, the other keys stay behind it as later keys, and SortReverse is reset to
            // false.
            if (tab.SortKeys.Count > 0 && tab.SortKeys[0] == key)
            {
                tab.SortReverse = !tab.SortReverse;
            }
            else
            {
                // The key is removed first, so a key that was already further back does not appear
                // twice.
                tab.SortKeys.Remove(key);
                tab.SortKeys.Insert(0, key);
                tab.SortReverse = false;
            }
            SortLayer();
        }

        void dataGridView_Resize(object sender, EventArgs e)
        {
            // Repaints the whole grid on resize, so the centred images and the floor spans are
            // computed again for the new sizes.
            dataGridView.Invalidate();
        }
    }
}
