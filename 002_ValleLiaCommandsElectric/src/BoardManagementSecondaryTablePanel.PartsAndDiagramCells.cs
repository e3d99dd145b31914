/*
 * Paints and supplies the text for the parts-code, parts-item-name, used-count, main-line
 * management, system-diagram and row-number cells of the secondary table grid, and runs the
 * drop-down that picks a system-diagram shape. The text-cell painting handlers skip the new row
 * and choose fore and back colours from the selected state, and for some columns also from
 * read-only state and viewer mode. They then draw the string from the matching GetCellDisplayValue
 * method through ControlPaint.DrawTextItem. When a cell holds no value, its text comes from the
 * BoardManagementSecondaryTable row, boardManagementInfo or mainLineManagementInfo. A
 * system-diagram choice goes from DropDownButtonClicked to the list's DrawItem and Selected
 * events, which write the shape into the grid cell and the table row and then call
 * BackupBoardManagementInfo; SystemDiagramCell_DrawDiagram paints both the list items and the
 * cell.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using System.Drawing;
using Keys = System.Windows.Forms.Keys;
using ControlPaint = ValleLia.Forms.ControlPaint;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 盤管理二次表用のパネルです。
    /// </summary>
    public partial class BoardManagementSecondaryTablePanel : UserControl
    {
        /// <summary>
        /// 部材記号セルのContentPaintingイベントの処理です。
        /// </summary>
        private void PartsCodeCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            // The sender is the cell itself rather than the grid; any other sender is ignored and
            // nothing is drawn.
            DataGridViewCell cell = sender as DataGridViewCell;
            if (cell != null)
            {
                // The new-row placeholder gets no custom text; the handler returns without drawing
                // anything.
                if (cell.OwningRow.IsNewRow)
                {
                    // GC.KeepAlive(this) keeps the panel reachable up to this point; the same call
                    // is placed before most returns in this file.
                    GC.KeepAlive(this);
                    return;
                }

                // Bit 5 of the state is DataGridViewElementStates.Selected, value 32; for example
                // a state of 0x61 gives (0x61 >> 5) & 1 = 1, so the cell is painted with the
                // selection colours.
                bool selected = (((int)e.State >> 5) & 0x1) != 0;

                Color foreColor, backColor;
                if (selected)
                {
                    foreColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    // Outside viewer mode a read-only cell gets the control colour as its
                    // background; in viewer mode every unselected cell keeps its style back
                    // colour.
                    if (viewerMode == false && cell.ReadOnly == true)
                    {
                        foreColor = e.Style.ForeColor;
                        backColor = SystemColors.Control;
                    }
                    else
                    {
                        foreColor = e.Style.ForeColor;
                        backColor = e.Style.BackColor;
                    }
                }
                // A null value means the text shown is not stored in the cell, and such text is
                // drawn in blue unless the cell is selected, where the selection colour wins.
                if (cell.Value == null && selected == false)
                {
                    foreColor = Color.FromKnownColor(KnownColor.Blue);
                }

                Rectangle cellDisplayRect = e.Bounds;
                // The text comes from PartsCodeCell_GetCellDisplayValue; unlike the count and
                // row-number cells, no trailing true is passed to DrawTextItem.
                ControlPaint.DrawTextItem(e.Graphics, PartsCodeCell_GetCellDisplayValue(cell), e.Style.Font, cellDisplayRect, foreColor, backColor);

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 部材品名セルのCellContentPaintingイベントの処理です。
        /// </summary>
        private void PartsItemNameCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            // Same colour rules as the parts-code handler; only the source of the display text
            // differs.
            DataGridViewCell cell = sender as DataGridViewCell;
            if (cell != null)
            {
                if (cell.OwningRow.IsNewRow)
                {
                    GC.KeepAlive(this);
                    return;
                }

                bool selected = (((int)e.State >> 5) & 0x1) != 0;

                Color foreColor, backColor;
                if (selected)
                {
                    foreColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    if (viewerMode == false && cell.ReadOnly == true)
                    {
                        foreColor = e.Style.ForeColor;
                        backColor = SystemColors.Control;
                    }
                    else
                    {
                        foreColor = e.Style.ForeColor;
                        backColor = e.Style.BackColor;
                    }
                }
                // For a null value the name shown is generated by
                // PartsItemNameCell_GetCellDisplayValue, and it is drawn in blue to set it apart
                // from a typed name.
                if (cell.Value == null && selected == false)
                {
                    foreColor = Color.FromKnownColor(KnownColor.Blue);
                }

                Rectangle cellDisplayRect = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, PartsItemNameCell_GetCellDisplayValue(cell), e.Style.Font, cellDisplayRect, foreColor, backColor);

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 部材品名セルの表示するテキストを取得します。
        /// </summary>
        private string PartsItemNameCell_GetCellDisplayValue(DataGridViewCell cell)
        {
            // A null value falls back to a name computed for the row index by
            // GetAutoPartsItemNameByDistributionBoard; any stored value takes priority and is
            // shown through ToString.
            if (cell.Value == null)
            {
                string text =  GetAutoPartsItemNameByDistributionBoard(cell.RowIndex);

                GC.KeepAlive(this);
                return text;
            }
            else
            {
                string text = cell.Value.ToString();

                GC.KeepAlive(this);
                return text;
            }
        }

        /// <summary>
        /// 使用数量セルの表示するテキストを取得します。
        /// </summary>
        private string PartsCountCell_GetCellDisplayValue(DataGridViewCell cell)
        {
            // The table is read once into a local, so every check below works on the same
            // instance.
            ElectricBoardManagementSecondaryTable boardManagementSecondaryTable = BoardManagementSecondaryTable;
            if (boardManagementSecondaryTable == null)
            {
                return "";
            }

            // The grid can have more rows than the table, so a row index outside the table gives
            // an empty string instead of an exception.
            if (cell.RowIndex < 0 || cell.RowIndex >= boardManagementSecondaryTable.Rows.Count)
            {
                GC.KeepAlive(this);
                return "";
            }

            string text = "";
            uint circuitID = 0;
            // A row tied to a circuit counts the machine entities of that circuit; only rows
            // without a circuit ID fall through to the board ID.
            if (boardManagementSecondaryTable.Rows[cell.RowIndex].TryGetCircuitID(ref circuitID))
            {
                // A circuit ID with no circuit item gives a count of 0 through the
                // null-conditional chain, which leaves the text empty.
                int count = boardManagementInfo.get_CircuitItem(circuitID)?.MachineEntityList.Count ?? 0;
                // A count of zero is shown as an empty cell rather than as a number.
                if (count > 0)
                {
                    text = StringConvert.ConvertToCommaSeparated(count);
                }
            }
            else
            {
                uint boardID = 0;
                // Rows with neither a circuit ID nor a board ID keep the empty text.
                if (boardManagementSecondaryTable.Rows[cell.RowIndex].TryGetBoardID(ref boardID))
                {
                    int count = boardManagementInfo.get_BoardItem(boardID).MachineEntityList.Count;
                    if (count > 0)
                    {
                        text = StringConvert.ConvertToCommaSeparated(count);
                    }
                }
            }

            GC.KeepAlive(this);
            return text;
        }

        /// <summary>
        /// 使用数量セルのContentPaintingイベントの処理です。
        /// </summary>
        private void PartsCountCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            DataGridViewCell cell = sender as DataGridViewCell;
            if (cell != null)
            {
                if (cell.OwningRow.IsNewRow)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // Same Selected bit test as the other handlers, kept as an int instead of a bool.
                int selected = ((int)e.State >> 5) & 0x1;

                Color foreColor, backColor;
                if (selected != 0)
                {
                    foreColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    // Unselected count text is always blue on the style background, because the
                    // value shown is computed from the management info and never read from the
                    // cell; read-only state and viewer mode do not change it.
                    foreColor = Color.FromKnownColor(KnownColor.Blue);
                    backColor = e.Style.BackColor;
                }

                Rectangle cellDisplayRect = e.Bounds;
                // The count text is drawn with the trailing true flag, as the row numbers and the
                // LmLength column are.
                ControlPaint.DrawTextItem(e.Graphics, PartsCountCell_GetCellDisplayValue(cell), e.Style.Font, cellDisplayRect, foreColor, backColor, true);

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 系統管理セルの表示するテキストを取得します。
        /// </summary>
        private string MainLineManagementCell_GetCellDisplayValue(DataGridViewCell cell)
        {
            // Main-line values are shown only when the currently selected board, selectedBoardID,
            // is a switchboard type; any other board leaves the cell empty.
            ElectricBoardManagementInfoBoardItem boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
            if (boardItem == null)
            {
                GC.KeepAlive(this);
                return "";
            }

            if (boardItem.IsSwitchBoardType == false)
            {
                GC.KeepAlive(this);
                return "";
            }

            ElectricBoardManagementSecondaryTable srcTable = BoardManagementSecondaryTable;
            if (srcTable == null)
            {
                return "";
            }

            // RowIndex is used directly as the table row index, so grid rows and table rows must
            // be in the same order.
            ElectricBoardManagementSecondaryTableRow row = srcTable.Rows[cell.RowIndex];
            if (row == null)
            {
                GC.KeepAlive(this);
                return "";
            }

            // GetBoardItemInfo maps the grid column to its secondary item definition, which gives
            // both the ID of the stored cell and the item type used below.
            ElectricBoardTypeSettingSecondaryItemInfo infoItem = GetBoardItemInfo(cell.ColumnIndex);
            if (infoItem == null)
            {
                GC.KeepAlive(this);
                return "";
            }

            ElectricBoardManagementSecondaryTableCell objCell = null;
            // A value stored in the table row for this item overrides the value derived from the
            // main line; the code falls back to branch data only when no cell is stored.
            if (row.TryGetCell(infoItem.ItemId, ref objCell))
            {
                string text = objCell.ToString();

                GC.KeepAlive(this);
                return text;
            }

            uint mainLineID = 0;
            int branchNo = 0;
            // A row names its branch by parent main-line ID plus branch index; rows without that
            // link show nothing.
            if (row.TryGetParentMainLineID(ref mainLineID, ref branchNo) == false)
            {
                GC.KeepAlive(this);
                return "";
            }

            ElectricMainLineManagementInfoMainLineItem mainLineItem = mainLineManagementInfo.FindMainLine(selectedBoardID, mainLineID);
            if (mainLineItem != null)
            {
                // Guards the branch index: with 3 branches, branchNo 3 or more returns an empty
                // string, while 0 to 2 are read.
                if (mainLineItem.Branches.Count <= branchNo)
                {
                    GC.KeepAlive(this);
                    return "";
                }

                ElectricMainLineManagementInfoBranchItem branch = mainLineItem.Branches[branchNo];
                if (branch == null)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                // The item type picks which branch field is shown; types not listed here give an
                // empty string.
                if (infoItem.ItemType == ElectricBoardTypeSettingSecondaryItemType.ST12_Number)
                {
                    string number = branch.Number;

                    GC.KeepAlive(this);
                    return number;
                }
                else if (infoItem.ItemType == ElectricBoardTypeSettingSecondaryItemType.ST12_Material)
                {
                    string material = branch.Material;

                    GC.KeepAlive(this);
                    return material;
                }
                else if (infoItem.ItemType == ElectricBoardTypeSettingSecondaryItemType.ST12_Size)
                {
                    string size = branch.Size;

                    GC.KeepAlive(this);
                    return size;
                }
                else if (infoItem.ItemType == ElectricBoardTypeSettingSecondaryItemType.ST12_Pipe)
                {
                    string pipe = branch.Pipe;

                    GC.KeepAlive(this);
                    return pipe;
                }
                else if (infoItem.ItemType == ElectricBoardTypeSettingSecondaryItemType.ST12_LmLength)
                {
                    // The length is not a stored field: the board management panel computes it
                    // from the branch and the right-angle routing setting of the main-line info.
                    string virtualWireLength = boardManagementPanel.GetVirtualWireLength(branch, mainLineManagementInfo.RightAngleRouting);

                    GC.KeepAlive(this);
                    return virtualWireLength;
                }

                GC.KeepAlive(this);
                return "";
            }

            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// 系統管理セルのContentPaintingイベントの処理です。
        /// </summary>
        private void MainLineManagementCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            DataGridViewCell cell = sender as DataGridViewCell;
            if (cell != null)
            {
                if (cell.OwningRow.IsNewRow)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // The item info is looked up here because the draw call below reads its ItemType;
                // MainLineManagementCell_GetCellDisplayValue makes the same lookup on its own.
                ElectricBoardTypeSettingSecondaryItemInfo infoItem = GetBoardItemInfo(cell.ColumnIndex);

                // HasFlag makes the same Selected test that the other handlers make with a bit
                // shift.
                bool selected = e.State.HasFlag(DataGridViewElementStates.Selected);

                Color foreColor, backColor;
                if (selected)
                {
                    foreColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    foreColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                    // A null cell value means the text is derived from the main line, so it is
                    // drawn in blue; read-only state does not change the colours here.
                    if (cell.Value == null)
                    {
                        foreColor = Color.FromKnownColor(KnownColor.Blue);
                    }
                }

                string text = MainLineManagementCell_GetCellDisplayValue(cell);

                // Only the LmLength column passes true for the trailing flag, like the count and
                // row-number cells.
                ControlPaint.DrawTextItem(e.Graphics, text, e.Style.Font, e.Bounds, foreColor, backColor, (infoItem.ItemType == ElectricBoardTypeSettingSecondaryItemType.ST12_LmLength) ? true : false);
                // The event is marked handled here; the parts-code, item-name, count and
                // row-number handlers leave this flag unset.
                e.Handled = true;

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 系統図セルのDropDownButtonClickedイベントの処理です。
        /// </summary>
        private void SystemDiagramCell_DropDownButtonClicked(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewCell dataGridViewCell = sender as DataGridViewCell;
            if (dataGridViewCell != null)
            {
                // The cell rectangle is in grid client coordinates; offsetting it by the grid's
                // screen origin gives screen coordinates, so a cell at (40, 20) in a grid whose
                // origin is at screen (300, 200) becomes (340, 220).
                Rectangle bounds = dataGridView.GetCellDisplayRectangle(dataGridViewCell.ColumnIndex, dataGridViewCell.RowIndex, true);
                Point point = dataGridView.PointToScreen(new Point(0, 0));
                bounds.Offset(point);

                DropDownFormListBox dropDownFormListBox = new DropDownFormListBox();
                int itemNewCount = ElectricBoardManagementSystemDiagram.Parts.Length;
                // One owner-drawn item is made for each entry of
                // ElectricBoardManagementSystemDiagram.Parts, each the size of the cell, so list
                // index i stands for Parts[i].
                dropDownFormListBox.SetDropDownOwnerDrawItems(itemNewCount, bounds.Width, bounds.Height);
                dropDownFormListBox.CalcBounds(bounds);
                // A new list with freshly attached handlers is created on each button click.
                dropDownFormListBox.DrawItem += SystemDiagramCell_DropDownDrawItem;
                dropDownFormListBox.Selected += SystemDiagramCell_DropDownSelected;
                dropDownFormListBox.Show(dataGridView);

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// コンボボックスのドロップダウンリストのDrawItemイベントの処理です。
        /// </summary>
        private void SystemDiagramCell_DropDownDrawItem(object sender, DrawItemEventArgs e)
        {
            // An index outside Parts, including -1 for no item, draws only the background, as for
            // None.
            ElectricBoardManagementSystemDiagramShape diagramShape = ElectricBoardManagementSystemDiagramShape.None;
            if (e.Index >= 0)
            {
                int count = ElectricBoardManagementSystemDiagram.Parts.Length;
                if (e.Index < count)
                {
                    diagramShape = ElectricBoardManagementSystemDiagram.Parts[e.Index];
                }
            }

            Rectangle itemBounds = e.Bounds;
            int state = (int)e.State;
            // Casting the state through int lets HasFlag pick the highlight background for the
            // selected list item.
            SystemDiagramCell_DrawDiagram(e.Graphics, itemBounds, diagramShape, ((DrawItemState)state).HasFlag(DrawItemState.Selected));


            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンボボックスのドロップダウンリストのSelectedイベントの処理です。
        /// </summary>
        private void SystemDiagramCell_DropDownSelected(object sender, SelectedIndexEventArgs e)
        {
            // The target cell is taken from the grid's current cell; without one, the selection is
            // dropped.
            DataGridViewCell cell = dataGridView.CurrentCell;
            if (cell == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (e.Index >= 0)
            {
                int count = ElectricBoardManagementSystemDiagram.Parts.Length;
                if (e.Index < count)
                {
                    ElectricBoardManagementSystemDiagramShape diagramShape = ElectricBoardManagementSystemDiagram.Parts[e.Index];
                    // The grid cell gets the shape even when the table is missing; only the table
                    // update below needs the table.
                    cell.Value = diagramShape;

                    ElectricBoardManagementSecondaryTable boardManagementSecondaryTable = BoardManagementSecondaryTable;
                    if (boardManagementSecondaryTable != null)
                    {
                        // The Tag of a system-diagram column holds its item definition, whose
                        // ItemId keys the cell in the table row.
                        ElectricBoardTypeSettingSecondaryItemInfo infoItem = (ElectricBoardTypeSettingSecondaryItemInfo)dataGridView.Columns[cell.ColumnIndex].Tag;
                        // Choosing None removes the stored cell instead of storing an empty shape,
                        // so None and a missing cell read back the same way.
                        if (diagramShape != ElectricBoardManagementSystemDiagramShape.None)
                        {
                            boardManagementSecondaryTable.Rows[cell.RowIndex].SetCellSystemDiagram(infoItem.ItemId, diagramShape);
                        }
                        else
                        {
                            boardManagementSecondaryTable.Rows[cell.RowIndex].RemoveCell(infoItem.ItemId);
                        }
                        // The backup runs only after the table row has been changed; an
                        // out-of-range index or a missing table skips it.
                        boardManagementPanel.BackupBoardManagementInfo();

                        GC.KeepAlive(this);
                        return;
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 系統図セルのCellContentPaintingイベントの処理です。
        /// </summary>
        private void SystemDiagramCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            DataGridViewCell cell = sender as DataGridViewCell;
            if (cell != null)
            {
                if (cell.OwningRow.IsNewRow)
                {
                    GC.KeepAlive(this);
                    return;
                }

                ElectricBoardManagementSystemDiagramShape diagramShape = ElectricBoardManagementSystemDiagramShape.None;
                // Values that are not a diagram shape, such as null or a string, are painted as
                // None, which is only the background fill.
                if (cell.Value != null && typeof(ElectricBoardManagementSystemDiagramShape).IsInstanceOfType(cell.Value))
                {
                    diagramShape = (ElectricBoardManagementSystemDiagramShape)cell.Value;
                }

                // The graphics state is saved before clipping to the displayed bounds and restored
                // afterwards, so the clip does not carry over into later painting on the same
                // Graphics.
                System.Drawing.Drawing2D.GraphicsState gs = e.Graphics.Save();
                Rectangle cellDisplayBounds = e.Bounds;
                e.Graphics.IntersectClip(cellDisplayBounds);

                // Drawing uses the full cell bounds while the clip uses the displayed bounds, so a
                // cell that is partly scrolled out of view keeps its picture in place and is only
                // cut off.
                Rectangle itemBounds = e.CellBounds;
                int state =  (int)e.State;
                SystemDiagramCell_DrawDiagram(e.Graphics, itemBounds, diagramShape, ((DataGridViewElementStates)state).HasFlag(DataGridViewElementStates.Selected));

                e.Graphics.Restore(gs);
                // The event is marked handled after the diagram has replaced the cell content.
                e.Handled = true;

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 系統図を描画します。
        /// </summary>
        private void SystemDiagramCell_DrawDiagram(Graphics graphics, Rectangle bounds, ElectricBoardManagementSystemDiagramShape diagramShape, bool selected)
        {
            // The background is filled first, so the lines drawn later sit on the highlight or
            // window colour; a None shape stops after this fill.
            if (selected)
            {
                graphics.FillRectangle(SystemBrushes.Highlight, bounds);
            }
            else
            {
                graphics.FillRectangle(SystemBrushes.Window, bounds);
            }

            if (diagramShape == ElectricBoardManagementSystemDiagramShape.None)
            {
                GC.KeepAlive(this);
                return;
            }

            // Both widths go through DpiHelper.ToDevice, so they follow the display scaling.
            float thickness = (float)DpiHelper.ToDevice(1);
            float thickness2 = (float)DpiHelper.ToDevice(2);

            // The end points are inset by thickness from each edge; for bounds (0, 0, 40, 20) and
            // thickness 1 the centre is (20, 10), left (1, 10), right (39, 10), top (20, 1) and
            // bottom (20, 19).
            PointF pointCenter   = new PointF(bounds.X + bounds.Width * 0.5f          , bounds.Y + bounds.Height * 0.5f);
            PointF pointLeft     = new PointF(bounds.X + thickness                   , bounds.Y + bounds.Height * 0.5f);
            PointF pointTop      = new PointF(bounds.X + bounds.Width * 0.5f, bounds.Y + thickness);
            PointF pointBottom   = new PointF(bounds.X + bounds.Width * 0.5f, bounds.Y + bounds.Height - thickness);
            PointF pointRight    = new PointF(bounds.X + bounds.Width - thickness, bounds.Y + bounds.Height * 0.5f);

            Pen pen = null;
            Brush brush = null;
            Font font = null;
            try
            {
                pen = new Pen(Color.Black, thickness2);

                // Each direction flag draws its own segment out from the centre, so Left plus
                // Right gives a straight line across the cell and adding Top turns it into a T.
                if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Right))
                {
                    graphics.DrawLine(pen, pointCenter, pointRight);
                }
                if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Left))
                {
                    graphics.DrawLine(pen, pointCenter, pointLeft);
                }
                if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Bottom))
                {
                    graphics.DrawLine(pen, pointCenter, pointBottom);
                }
                if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Top))
                {
                    graphics.DrawLine(pen, pointCenter, pointTop);
                }
                if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.PhaseRotationRelay))
                {
                    // The valvavan's diameter is three pen widths and it is centred on the junction. If
                    // thickness2 is 2, this is a 6-unit valvavan.
                    float x = (float)(thickness2 * 3);
                    double x2 = x * 0.5;
                    float left = (float)(pointCenter.X - x2);
                    float top = (float)(pointCenter.Y - x2);
                    if (brush == null)
                    {
                        brush = new SolidBrush(Color.Black);
                    }
                    graphics.FillEllipse(Brushes.Black, left, top, x, x);
                }
                if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.GroundIndicator))
                {
                    // Marker size is half the width less three thick widths, capped at two thirds
                    // of the height, with a floor of 1.5 thick widths; for bounds 40 by 20 and
                    // thickness2 2 this is min(13.33, 14) = 13.33, which stays above the floor of
                    // 3.
                    float fontSize = (float)(bounds.Width * 0.5 - thickness2 * 3);
                    float x = System.Math.Max(System.Math.Min((float)(bounds.Height / 3.0 * 2.0), fontSize), (float)(thickness2 * 1.5));
                    double x2 = x * 0.5;
                    float left = (float)(pointCenter.X - x2);
                    float top = (float)(pointCenter.Y - x2);
                    // Without these cases the marker is centred; with Right and Top it moves right
                    // of the centre, with Right and Bottom against the right edge, with Right and
                    // Left to the left edge, with Top and no Right to the top edge, and with Left
                    // and no Right or Top to the left edge.
                    if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Right))
                    {
                        if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Top))
                        {
                            left = (float)(pointCenter.X + thickness2 * 2);
                        }
                        else if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Bottom))
                        {
                            left = (float)(pointRight.X - x);
                        }
                        else if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Left))
                        {
                            left = pointLeft.X;
                        }
                    }
                    else if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Top))
                    {
                        top = (float)(pointTop.Y);
                    }
                    else if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Left))
                    {
                        left = pointLeft.X;
                    }
                    brush = new SolidBrush(Color.Black);
                    // The font size in pixels equals the side of the square, so the letter is
                    // scaled to fill the box.
                    font = new Font("MS UI Gothic", x, GraphicsUnit.Pixel);
                    // The box is filled with the window colour first, which covers the lines under
                    // it; the letter and its border are then drawn on top.
                    graphics.FillRectangle(SystemBrushes.Window, left, top, x, x);
                    RectangleF rectangleF = new RectangleF(left, top, x, x);
                    graphics.DrawString("B", font, brush, rectangleF);
                    graphics.DrawRectangle(pen, left, top, x, x);
                }
            }
            finally
            {
                // Pen, brush and font are disposed in finally, so they are released even if a draw
                // call throws.
                if (pen != null)
                {
                    pen.Dispose();
                }
                if (brush != null)
                {
                    brush.Dispose();
                }
                if (font != null)
                {
                    font.Dispose();
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 行番号セルの表示するテキストを取得します。
        /// </summary>
        private string RowNumberCell_GetCellDisplayValue(DataGridViewCell cell)
        {
            // A cell without an owning row has no index to number, so it shows an empty string.
            if (cell.OwningRow == null)
            {
                GC.KeepAlive(this);

                return "";
            }

            // Numbers are 1-based from the grid row index, so they follow the displayed order and
            // renumber when rows are added or removed.
            int rowNumber = cell.OwningRow.Index + 1;
            string text = rowNumber.ToString();

            GC.KeepAlive(this);

            return text;
        }

        /// <summary>
        /// 行番号セルのCellContentPaintingイベントの処理です。
        /// </summary>
        private void RowNumberCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            DataGridViewCell cell = sender as DataGridViewCell;
            if (cell != null)
            {
                if (cell.OwningRow.IsNewRow)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // Row numbers use only the Selected bit; read-only state and viewer mode do not
                // change their colours.
                int selected = ((int)e.State >> 5) & 0x1;

                Color foreColor, backColor;
                if (selected != 0)
                {
                    foreColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    foreColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                }

                Rectangle cellDisplayRect = e.Bounds;

                // Row numbers are drawn with the trailing true flag, as the count cells are.
                ControlPaint.DrawTextItem(e.Graphics, RowNumberCell_GetCellDisplayValue(cell), e.Style.Font, cellDisplayRect, foreColor, backColor, true);

                GC.KeepAlive(this);
            }
        }
    }
}
