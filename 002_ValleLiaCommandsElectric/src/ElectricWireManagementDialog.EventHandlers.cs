/*
 * Handlers for the electric wire management dialog's two grids, the main-line table and the wire
 * table. Column buttons open a DropDownFormListBox under the clicked cell, and the pick is written
 * into the row from GetSelectedRowIndex in whichever table MainLineMode names. Other buttons
 * commit the open edit, record a CurrentAction and close the dialog with DialogResult.Retry. The
 * main-line system diagram column is owner-drawn: each cell is split into one strip per shape, and
 * vertical segments take colours from the rows they join, while the circuit type column is drawn
 * as an image with a name. Typed edits reach the same setters through the CellValueChanged
 * handlers, which write nothing while isNonUserValueChanged is set.
 */
using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
    public partial class ElectricWireManagementDialog : Form
    {
#region EventHandler

        /// <summary>
        /// Writes the board picked in the drop-down as the end of the selected row. A pick index
        /// outside ElBoards, or no selected row (a negative index), leaves every row unchanged.
        /// </summary>
        private void EndEntitySelected(
            object sender,
            SelectedIndexEventArgs e)
        {
            if ((e.Index >= 0)
                    && (e.Index < ElBoards.Count)) {
                var elBoard = ElBoards[e.Index];
                var index = GetSelectedRowIndex();
                if (index >= 0) {
                    if (MainLineMode) {
                        SetMainLineEndEntity(
                            index,
                            elBoard,
                            true);
                    } else {
                        SetWireEndEntity(
                            index,
                            elBoard,
                            true);
                    }
                }
            }
        }

        /// <summary>
        /// Puts the picked history remark into the selected row, then passes it to SetRemarkHistory
        /// and rebuilds the remark combo box. The bounds check uses the history count read before
        /// SetRemarkHistory runs.
        /// </summary>
        private void RemarkSelected(
            object sender,
            SelectedIndexEventArgs e)
        {
            if (e.Index >= 0) {
                var count = remarkHistory.Count;
                if (e.Index < count) {
                    var remark = remarkHistory[e.Index];
                    var index = GetSelectedRowIndex();
                    if (index >= 0) {
                        if (MainLineMode) {
                            SetMainLineRemark(
                                index,
                                remark,
                                true);
                        } else {
                            SetWireRemark(
                                index,
                                remark,
                                true);
                        }
                        SetRemarkHistory(remark);
                        UpdateRemarkComboBox();
                    }
                }
            }
        }

        /// <summary>
        /// Colour numbers are written only to the main-line table, whatever MainLineMode says. A
        /// negative number, or no selected row, writes nothing.
        /// </summary>
        private void DiagramColorSelected(
            int colorNo)
        {
            if (colorNo >= 0) {
                var index = GetSelectedRowIndex();
                if (index >= 0) {
                    SetMainLineDiagramColor(
                        index,
                        (short)colorNo,
                        true);
                }
            }
        }

        private void StartEntitySelected(
            object sender,
            SelectedIndexEventArgs e)
        {
            // The start end of EndEntitySelected: the picked board becomes the start of the one
            // selected row, in the main-line or the wire table.
            if ((e.Index >= 0)
                    && (e.Index < ElBoards.Count)) {
                var elBoard = ElBoards[e.Index];
                var index = GetSelectedRowIndex();
                if (index >= 0) {
                    if (MainLineMode) {
                        SetMainLineStartEntity(
                            index,
                            elBoard,
                            true);
                    } else {
                        SetWireStartEntity(
                            index,
                            elBoard,
                            true);
                    }
                }
            }
        }

        /// <summary>
        /// Main-line rows receive only the ID of the picked construction division, while wire rows
        /// receive the whole entry.
        /// </summary>
        private void ConstructDivisionSelected(
            object sender,
            SelectedIndexEventArgs e)
        {
            // The index is checked against a fresh GetInfoList(), as the route dialog does.
            var list = ConstructDivisionSetting.GetInfoList();
            if ((e.Index >= 0)
                    && (e.Index < list.Count)) {
                var construction = list[e.Index];
                var index = GetSelectedRowIndex();
                if (index >= 0) {
                    if (MainLineMode) {
                        SetMainLineConstructDivision(
                            index,
                            construction.ID,
                            true);
                    } else {
                        SetWireConstructDivision(
                            index,
                            construction,
                            true);
                    }
                }
            }
        }

        /// <summary>
        /// The screen rectangle of the cell whose drop-down button was clicked, so the list opens
        /// right under the cell.
        /// </summary>
        private static Rectangle GetDropDownCellBounds(
            DataGridViewCustomTextColumn column,
            DataGridViewCellEventArgs e)
        {
            // With cutOverflow true, this is the visible part of the cell in grid client
            // coordinates. Offsetting by the screen position of the grid's client origin turns it
            // into screen coordinates: a cell at (40, 20) in a grid whose origin sits at screen
            // (300, 200) becomes (340, 220).
            Rectangle displayArea = column.DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
            displayArea.Offset(column.DataGridView.PointToScreen(new System.Drawing.Point(0, 0)));
            return displayArea;
        }

        /// <summary>
        /// Shared by every drop-down button. It builds a new list box for each click, lets setItems
        /// fill it, places it under the clicked cell and wires the given handler to Selected before
        /// showing it over the grid. A sender that is not a DataGridViewCustomTextColumn gets no
        /// list.
        /// </summary>
        private void ShowDropDown(
            object sender,
            DataGridViewCellEventArgs e,
            Action<DropDownFormListBox> setItems,
            SelectedIndexEventHandler selected)
        {
            if (sender is DataGridViewCustomTextColumn column) {
                var dropDown = new DropDownFormListBox();
                setItems(dropDown);
                dropDown.CalcBounds(GetDropDownCellBounds(column, e));
                dropDown.Selected += selected;
                dropDown.Show(column.DataGridView);
            }
        }

        private void DropDownStartEntity(
            object sender,
            DataGridViewCellEventArgs e)
        {
            // Both end columns list the same boards; only the handler passed here decides which
            // end is written.
            ShowDropDown(sender, e, dropDown => dropDown.SetDropDownItems(ElBoards, "ElBoardName"), StartEntitySelected);
        }

        private void DropDownEndEntity(
            object sender,
            DataGridViewCellEventArgs e)
        {
            ShowDropDown(sender, e, dropDown => dropDown.SetDropDownItems(ElBoards, "ElBoardName"), EndEntitySelected);
        }

        private void DropDownRemark(
            object sender,
            DataGridViewCellEventArgs e)
        {
            // The list shows the history in its stored order, so a picked index maps straight back
            // into remarkHistory in RemarkSelected.
            ShowDropDown(sender, e, dropDown => dropDown.SetDropDownItems(remarkHistory.ToArray()), RemarkSelected);
        }

        /// <summary>
        /// The drawing's electric wire layers by name; the pick becomes the layer of the one
        /// selected row, in the main-line or the wire table.
        /// </summary>
        private void DropDownLayer(
            object sender,
            DataGridViewCellEventArgs e)
        {
            // The layer list is fetched once and captured by both lambdas, so the picked index is
            // resolved against the same list whose names were shown.
            var layers = this.command.GetElWireLayers();
            ShowDropDown(sender, e, dropDown => dropDown.SetDropDownItems(layers.ConvertAll(layer => layer.Name).ToArray()), (s, args) => LayerSelected(layers, args.Index));
        }

        /// <summary>
        /// Needs the index to lie inside the captured list and a row to be selected; otherwise it
        /// writes nothing.
        /// </summary>
        private void LayerSelected(System.Collections.Generic.List<ValleLia.Drawing.Layer> layers, int layerIndex)
        {
            var index = GetSelectedRowIndex();
            if (layerIndex >= 0 && layerIndex < layers.Count && index >= 0) {
                if (MainLineMode) {
                    SetMainLineLayer(index, layers[layerIndex], true);
                } else {
                    SetWireLayer(index, layers[layerIndex], true);
                }
            }
        }

        private void DropDownConstructDivision(
            object sender,
            DataGridViewCellEventArgs e)
        {
            ShowDropDown(sender, e, dropDown => dropDown.SetDropDownItems(ConstructDivisionSetting.GetInfoList(), "Name"), ConstructDivisionSelected);
        }

        private void DropDownDiagramColor(
            object sender,
            DataGridViewCellEventArgs e)
        {
            // The list shows the colour table, so the picked index is the colour number.
            ShowDropDown(sender, e, dropDown => dropDown.SetDropDownItems(ValleLia.Application.Colors), (s, args) => DiagramColorSelected(args.Index));
        }

        /// <summary>
        /// Commits any open cell edit, records in CurrentAction that a start entity is to be
        /// picked, and closes the dialog with DialogResult.Retry. The four handlers below repeat
        /// these steps with another action.
        /// </summary>
        private void SpuitStartEntity(
            object sender,
            DataGridViewCellEventArgs e)
        {
            if (sender is DataGridViewCustomTextColumn column) {
                // 編集中であれば、編集終了にしておく必要がある。
                column.DataGridView.EndEdit();
                CurrentAction = ElectricWireManagementDialogAction.SelectingStartEntity;
                DialogResult = DialogResult.Retry;
                Close();
            }
        }

        /// <summary>
        /// Same steps as SpuitStartEntity, recording that an end entity is to be picked.
        /// </summary>
        private void SpuitEndEntity(
            object sender,
            DataGridViewCellEventArgs e)
        {
            if (sender is DataGridViewCustomTextColumn column) {
                // 編集中であれば、編集終了にしておく必要がある。
                column.DataGridView.EndEdit();
                CurrentAction = ElectricWireManagementDialogAction.SelectingEndEntity;
                DialogResult = DialogResult.Retry;
                Close();
            }
        }

        /// <summary>
        /// Same steps as SpuitStartEntity, recording that a start point is to be picked.
        /// </summary>
        private void SelectStartPoint(
            object sender,
            DataGridViewCellEventArgs e)
        {
            if (sender is DataGridViewCustomTextColumn column) {
                // 編集中であれば、編集終了にしておく必要がある。
                column.DataGridView.EndEdit();
                CurrentAction = ElectricWireManagementDialogAction.SelectingStartPoint;
                DialogResult = DialogResult.Retry;
                Close();
            }
        }

        /// <summary>
        /// Same steps as SpuitStartEntity, recording that an end point is to be picked.
        /// </summary>
        private void SelectEndPoint(
            object sender,
            DataGridViewCellEventArgs e)
        {
            if (sender is DataGridViewCustomTextColumn column) {
                // 編集中であれば、編集終了にしておく必要がある。
                column.DataGridView.EndEdit();
                CurrentAction = ElectricWireManagementDialogAction.SelectingEndPoint;
                DialogResult = DialogResult.Retry;
                Close();
            }
        }

        /// <summary>
        /// Same steps as SpuitStartEntity, recording that a route is to be picked.
        /// </summary>
        private void SelectRoute(
            object sender,
            DataGridViewCellEventArgs e)
        {
            if (sender is DataGridViewCustomTextColumn column) {
                // 編集中であれば、編集終了にしておく必要がある。
                column.DataGridView.EndEdit();
                CurrentAction = ElectricWireManagementDialogAction.SelectingRoute;
                DialogResult = DialogResult.Retry;
                Close();
            }
        }

        /// <summary>
        /// Owner-draws the system diagram cell of a main-line row. Header rows, rows past
        /// mainLineDisplayRows and rows with no shapes keep Handled false, so the grid paints them
        /// as usual.
        /// </summary>
        private void SystemDiagramCellContentPainting(
            object sender,
            DataGridViewCellContentPaintingEventArgs e)
        {
            if (e.RowIndex >= 0) {
                if (e.RowIndex < mainLineDisplayRows.Count) {
                    var row = mainLineDisplayRows[e.RowIndex];
                    var shapes = row.BoardManagementSecondaryTableRow.GetSystemDiagramShapes();
                    var color = row.MainLineManagementInfoBranchItem.Color;
                    if (shapes.Length == 0)
                        return;
                    // The selection state is passed to every strip so each fills with the
                    // highlight colour when the cell is selected.
                    var cellSelected = e.State.HasFlag(DataGridViewElementStates.Selected);
                    // The drawing area is the cell inset by one device-scaled pixel on every side.
                    var padding = DpiHelper.ToDevice(1);
                    var bounds = new Rectangle(
                        e.CellBounds.X + padding,
                        e.CellBounds.Y + padding,
                        e.CellBounds.Width - (padding * 2),
                        e.CellBounds.Height - (padding * 2));
                    // The state is saved before the clip is narrowed, so the restore at the end
                    // hands the grid back its own clip. The early return above leaves before any
                    // change is made.
                    var graphicsState = e.Graphics.Save();
                    e.Graphics.IntersectClip(e.Bounds);
                    // 分割
                    var eachWidth = bounds.Width / shapes.Length;
                    // 余り
                    var remainder = bounds.Width % shapes.Length;
                    var x = 0;
                    for (var index = 0; index < shapes.Length; ++index) {
                        var diagramShape = shapes[index];
                        // -1 means no alternative colour, and DrawSystemDiagram then uses the row
                        // colour for that segment.
                        short color1 = -1;
                        short color2 = -1;
                        // A pass-through with a right branch, or a point, colours its lower
                        // segment from a search down then up and its upper segment from a search
                        // up only. A pass-through without a right branch gets one searched colour
                        // for both halves, and only when a later strip in the row is drawn. When
                        // every later strip is None, both colours stay -1.
                        if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Up)
                                && diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Down)) {
                            if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Right)) {
                                color1 = GetSystemDiagramAltColor(e.RowIndex, index, true, true);
                                color2 = GetSystemDiagramAltColor(e.RowIndex, index, false, true);
                            } else {
                                for (var i = index + 1; i < shapes.Length; ++i) {
                                    if (shapes[i] != ElectricBoardManagementSystemDiagramShape.None) {
                                        color1 = GetSystemDiagramAltColor(e.RowIndex, index, true, true);
                                        color2 = color1;
                                        break;
                                    }
                                }
                            }
                        } else if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Point)) {
                            color1 = GetSystemDiagramAltColor(e.RowIndex, index, true, true);
                            color2 = GetSystemDiagramAltColor(e.RowIndex, index, false, true);
                        }
                        // Strips get the integer share of the width, and the first remainder
                        // strips get one extra pixel, so together they fill it exactly. For
                        // example, width 10 with 3 shapes gives eachWidth 3 and remainder 1, so
                        // strips start at offsets 0, 4 and 7 with widths 4, 3 and 3. x adds only
                        // the base width; Min(index, remainder) adds the earlier extra pixels.
                        var left = System.Math.Min(index, remainder) + bounds.X + x;
                        var width = (index < remainder) ? eachWidth + 1 : eachWidth;
                        var diagramBounds = new Rectangle(
                            left,
                            bounds.Y,
                            width,
                            bounds.Height);
                        DrawSystemDiagram(e.Graphics, diagramBounds, diagramShape, color, color1, color2, cellSelected);
                        x += eachWidth;
                    }
                    e.Graphics.Restore(graphicsState);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Paints one strip: the background, then a line from the centre to each flagged edge, then
        /// an optional filled point and an optional boxed "B". The Right and Left lines use the row
        /// colour, Down uses altColor1 and Up uses altColor2; a negative alternative falls back to
        /// the row colour.
        /// </summary>
        private void DrawSystemDiagram(
            Graphics graphics,
            Rectangle bounds,
            ElectricBoardManagementSystemDiagramShape diagramShape,
            short color,
            short altColor1,
            short altColor2,
            bool selected)
        {
            // 背景色
            if (selected) {
                graphics.FillRectangle(SystemBrushes.Highlight, bounds);
            } else {
                graphics.FillRectangle(SystemBrushes.Window, bounds);
            }
            // A None strip shows only the background, so empty strips still carry the selection
            // highlight.
            if (diagramShape == ElectricBoardManagementSystemDiagramShape.None)
                return;
            // 基点
            var center = new PointF(
                bounds.X + (float)(bounds.Width * 0.5),
                bounds.Y + (float)(bounds.Height * 0.5));
            var left = new PointF(
                bounds.X,
                bounds.Y + (float)(bounds.Height * 0.5));
            var top = new PointF(
                bounds.X + (float)(bounds.Width * 0.5),
                bounds.Y);
            var bottom = new PointF(
                bounds.X + (float)(bounds.Width * 0.5),
                bounds.Y + bounds.Height);
            var right = new PointF(
               bounds.X + bounds.Width,
               bounds.Y + (float)(bounds.Height * 0.5));
            Pen pen1 = null;
            Pen pen2 = null;
            Pen pen3 = null;
            Brush brush = null;
            Font fontOfFrame = null;
            try {
                // The line width is 2 units converted to device pixels; the point and box sizes
                // below scale from it.
                var lineWidth = (float)DpiHelper.ToDevice(2d);
                // 実線をひいてみる
                pen1 = new Pen(GetColor(color), lineWidth);
                pen2 = new Pen(GetColor(altColor1 >= 0 ? altColor1 : color), lineWidth);
                pen3 = new Pen(GetColor(altColor2 >= 0 ? altColor2 : color), lineWidth);
                if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Right)) {
                    graphics.DrawLine(pen1, center, right);
                }
                if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Left)) {
                    graphics.DrawLine(pen1, center, left);
                }
                if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Down)) {
                    graphics.DrawLine(pen2, center, bottom);
                }
                if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Up)) {
                    graphics.DrawLine(pen3, center, top);
                }
                if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Point)) {
                    // The junction valvavan is three line widths across and centred on the cell centre.
                    var valvavanSize = lineWidth * 3;
                    // With lineWidth 2 the dot is 6 pixels across and starts 3 pixels left of and
                    // above the centre.
                    var half = valvavanSize * 0.5;
                    var left2 = (float)(center.X - half);
                    var top2 = (float)(center.Y - half);
                    // One brush in the row colour serves both the point and the box letter; it is
                    // created on first use.
                    if (brush == null) {
                        brush = new SolidBrush(GetColor(color));
                    }
                    graphics.FillEllipse(brush, left2, top2, valvavanSize, valvavanSize);
                }
                // SetBox
                if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.SetBox)) {
                    // The box is at most two thirds of the strip height and at most half the width
                    // less three line widths, but never under 1.5 line widths. For a 40 by 18
                    // strip with lineWidth 2, min(12, 14) gives 12, and max(12, 3) keeps 12.
                    var valvavanSize = (float)(bounds.Width * 0.5d - (lineWidth * 3d));
                    var boxSize = System.Math.Max(
                        System.Math.Min((float)(bounds.Height / 3d * 2d), valvavanSize),
                        lineWidth * 1.5f);
                    var half = boxSize * 0.5;
                    var left2 = (float)(center.X - half);
                    var top2 = (float)(center.Y - half);
                    // The box starts centred and is moved off the junction. It goes right of the
                    // centre for Right with Up, flush right for Right with Down, flush left for
                    // Right with Left or for Left alone, and to the top edge for Up without Right.
                    if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Right)) {
                        if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Up)) {
                            left2 = (float)(center.X + (lineWidth * 2));
                        } else if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Down)) {
                            left2 = (float)(right.X - boxSize);
                        } else if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Left)) {
                            left2 = left.X;
                        }
                    } else if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Up)) {
                        top2 = top.Y;
                    } else if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.Left)) {
                        left2 = left.X;
                    }
                    // 白で線を消してから描く
                    if (brush == null) {
                        brush = new SolidBrush(GetColor(color));
                    }
                    if (fontOfFrame == null) {
                        // The em size is the box size in pixels, so the letter scales with the
                        // box.
                        fontOfFrame = new Font("MS UI Gothic", boxSize, GraphicsUnit.Pixel);   
                    }
                    graphics.FillRectangle(SystemBrushes.Window, left2, top2, boxSize, boxSize);
                    var layoutRectangle = new RectangleF(left2, top2, boxSize, boxSize);
                    graphics.DrawString("B", fontOfFrame, brush, layoutRectangle);
                    graphics.DrawRectangle(pen1, left2, top2, boxSize, boxSize);
                }
            } finally {
                // All five drawing objects are released here even when drawing throws; ones never
                // created are still null and are skipped.
                pen1?.Dispose();
                pen2?.Dispose();
                pen3?.Dispose();
                brush?.Dispose();
                fontOfFrame?.Dispose();
            }
        }

        /// <summary>
        /// Finds the colour of the row that the vertical line in strip shapeIndex runs to. It looks
        /// below first when searchDown is set, then above when searchUp is set; -1 means neither
        /// search found a row.
        /// </summary>
        private short GetSystemDiagramAltColor(
            int rowIndex,
            int shapeIndex,
            bool searchDown,
            bool searchUp)
        {
            if (searchDown) {
                var hasRight = false;
                // Walking down, each row must continue the line with Up and no Point, or the
                // search stops. A row without Down ends the line and gives its colour, unless a
                // pass-through with Right was crossed first. A pass-through without Right gives
                // its colour when no strip right of shapeIndex is drawn; otherwise the walk goes
                // on. For example, when row 1 strip 0 is Up|Down|Right, a row 2 strip 0 of Up
                // alone returns row 2's colour.
                for (var rowIndex2 = rowIndex + 1; rowIndex2 < mainLineDisplayRows.Count; ++rowIndex2) {
                    var row2 = mainLineDisplayRows[rowIndex2];
                    var shapes2 = row2.BoardManagementSecondaryTableRow.GetSystemDiagramShapes();
                    var shape2 = shapes2[shapeIndex];
                    // 「点」には直接繋がらない。
                    if (shape2.HasFlag(ElectricBoardManagementSystemDiagramShape.Up)
                            && (!shape2.HasFlag(ElectricBoardManagementSystemDiagramShape.Point))) {
                        if (!shape2.HasFlag(ElectricBoardManagementSystemDiagramShape.Down)) {
                            if (hasRight) {
                                break;
                            }
                            return row2.MainLineManagementInfoBranchItem.Color;
                        }
                        if (shape2.HasFlag(ElectricBoardManagementSystemDiagramShape.Right)) {
                            hasRight = true;
                        } else {
                            var temp = shapeIndex + 1;
                            var count = shapes2.Length;
                            if (temp >= count) {
                                return row2.MainLineManagementInfoBranchItem.Color;
                            }
                            while (shapes2[temp] == ElectricBoardManagementSystemDiagramShape.None) {
                                ++temp;
                                if (temp >= count) {
                                    return row2.MainLineManagementInfoBranchItem.Color;
                                }
                            }
                        }
                    } else {
                        break;
                    }
                }
            }
            if (searchUp) {
                var hasLeft = false;
                // Walking up mirrors the down walk, with Down and Up swapped and Left in place of
                // Right. A pass-through that has Right is passed over without the rightward check.
                // For example, a row 0 strip 0 of Down|Right with no Up returns row 0's colour.
                for (var rowIndex2 = rowIndex - 1; rowIndex2 >= 0; --rowIndex2) {
                    var row2 = mainLineDisplayRows[rowIndex2];
                    var shapes2 = row2.BoardManagementSecondaryTableRow.GetSystemDiagramShapes();
                    var shape2 = shapes2[shapeIndex];
                    // 「点」には直接繋がらない。
                    if (shape2.HasFlag(ElectricBoardManagementSystemDiagramShape.Down)
                            && (!shape2.HasFlag(ElectricBoardManagementSystemDiagramShape.Point))) {
                        if (!shape2.HasFlag(ElectricBoardManagementSystemDiagramShape.Up)) {
                            if (hasLeft) {
                                break;
                            }
                            return row2.MainLineManagementInfoBranchItem.Color;
                        }
                        if (shape2.HasFlag(ElectricBoardManagementSystemDiagramShape.Left)) {
                            hasLeft = true;
                        } else if (!shape2.HasFlag(ElectricBoardManagementSystemDiagramShape.Right)) {
                            var temp = shapeIndex + 1;
                            var count = shapes2.Length;
                            if (temp >= count) {
                                return row2.MainLineManagementInfoBranchItem.Color;
                            }
                            while (shapes2[temp] == ElectricBoardManagementSystemDiagramShape.None) {
                                ++temp;
                                if (temp >= count) {
                                    return row2.MainLineManagementInfoBranchItem.Color;
                                }
                            }
                        }
                    } else {
                        break;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Colour numbers that the application colour table does not accept are drawn black.
        /// </summary>
        private System.Drawing.Color GetColor(short colorNo)
        {
            if (ValleLia.Application.Colors.IsEnableIndex(colorNo)) {
                return ValleLia.Application.Colors[colorNo].Color;
            } else {
                return System.Drawing.Color.Black;
            }
        }

        /// <summary>
        /// Draws the circuit type cell as the type's image plus its display name, both looked up by
        /// the enum value's name, in the style colours that match the selection state. A null value
        /// leaves the cell to default painting.
        /// </summary>
        private void CTypeCellContentPainting(
            object sender,
            DataGridViewCellContentPaintingEventArgs e)
        {
            if (e.Value != null) {
                var type = (ElectricCircuitType)e.Value;
                var text = circuitTypeList.get_NameOfValue(type.ToString());
                Image image;
                if (type == ElectricCircuitType.None) {
                    image = OtherImages["Text.ExtendedDecoration.None"];
                } else {
                    image = OtherImages[$"Text.ExtendedDecoration.{type.ToString()}"];
                }
                var backColor = (e.State.HasFlag(DataGridViewElementStates.Selected)) ?
                    e.Style.SelectionBackColor : e.Style.BackColor;
                var foreColor = (e.State.HasFlag(DataGridViewElementStates.Selected)) ?
                    e.Style.SelectionForeColor : e.Style.ForeColor;
                var bounds = e.Bounds;
                ValleLia.Forms.ControlPaint.DrawImageItem(
                    e.Graphics,
                    image,
                    text,
                    e.Style.Font,
                    bounds,
                    foreColor,
                    backColor);
                e.Handled = true;
            }
        }

#region テキストボックスのキーイベントの拾いごと

        /// <summary>
        /// Limits typing in the wire grid's column 10 text box to backspace, digits and the four
        /// arithmetic signs.
        /// </summary>
        private void TextBoxCellKeyPressHandler(
            object sender,
            KeyPressEventArgs e)
        {
            switch (e.KeyChar) {
                // バックスペース
                case '\b':
                // 0以上は許可
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                // *と+と-と/
                case '*':
                case '+':
                case '-':
                case '/':
                    break;
                // Any other key, such as '.', a space or a letter, is marked handled so the text
                // box drops it.
                default:
                    e.Handled = true;
                    break;
            }
        }
#endregion

#region メインライン側のDataGridViewのイベント

        /// <summary>
        /// Routes a user edit in the main-line grid to the setter for its column. Nothing is
        /// written while isNonUserValueChanged is set or for an unlisted column, and a non-string
        /// cell value reaches the setter as null.
        /// </summary>
        private void mainLineDataGridView_CellValueChanged(
            object sender,
            DataGridViewCellEventArgs e)
        {
            if (!isNonUserValueChanged) {
                var value = mainLineDataGridView[e.ColumnIndex, e.RowIndex].Value as string;
                switch (e.ColumnIndex) {
                    case 4:
                        SetMainLineBranchNumber(e.RowIndex, value, true);
                        break;
                    case 8:
                        SetMainLineMaterial(e.RowIndex, value, true);
                        break;
                    case 9:
                        SetMainLineSize(e.RowIndex, value, true);
                        break;
                    case 10:
                        SetMainLinePipe(e.RowIndex, value, true);
                        break;
                    case 12:
                        SetMainLineStartEntity(e.RowIndex, value, true);
                        break;
                    case 13:
                        SetMainLineEndEntity(e.RowIndex, value, true);
                        break;
                    case 15:
                        SetMainLineExtraLength(e.RowIndex, value, true);
                        break;
                    // The remark column also adds the new text to the history and rebuilds the
                    // remark combo box.
                    case MainLineRemarkColumnIndex:
                        SetMainLineRemark(e.RowIndex, value, true);
                        SetRemarkHistory(value);
                        UpdateRemarkComboBox();
                        break;
                }
            }
        }

        private void mainLineDataGridView_SelectionChanged(
            object sender,
            EventArgs e)
        {
            UpdateButtonEnable();
        }

        /// <summary>
        /// After the grid copies cells by dragging, this refills each dragged column through
        /// AutoFillMainLine, then refreshes every filled row through UpdatedMainLine.
        /// </summary>
        private void mainLineDataGridView_DragAutoFill(
            object sender,
            DataGridViewDragAutoFillEventArgs e)
        {
            // An upward fill covers the e.Count rows above e.RowIndex: RowIndex 5 with Count 3
            // refreshes rows 4, 3 and 2.
            if (e.Direction == DataGridViewDragAutoFillDirection.Up) {
                for (var column = e.ColumnIndex; column < e.ColumnIndex + e.ColumnCount; ++column) {
                    AutoFillMainLine(
                        column,
                        e.RowIndex,
                        e.Count,
                        false);
                }
                // 上向き
                for (var rowIndex = e.RowIndex - 1;
                     rowIndex >= e.RowIndex - e.Count;
                     --rowIndex) {
                    UpdatedMainLine(rowIndex);
                }
            } else if (e.Direction == DataGridViewDragAutoFillDirection.Down) {
                for (var column = e.ColumnIndex; column < e.ColumnIndex + e.ColumnCount; ++column) {
                    // A downward fill starts from the last source row, RowIndex - 1 + RowCount.
                    // RowIndex 2, RowCount 2 and Count 3 give source row 3 and refresh rows 4, 5
                    // and 6.
                    var count = (e.RowIndex - 1) + e.RowCount;
                    AutoFillMainLine(
                        column,
                        count,
                        e.Count,
                        true);
                }
                // 下向き
                for (var rowIndex = e.RowIndex + e.RowCount;
                     rowIndex < e.Count + (e.RowIndex + e.RowCount);
                     ++rowIndex) {
                    UpdatedMainLine(rowIndex);
                }
            }
            // The remark combo box is rebuilt once when the fill covers the remark column.
            for (var column = e.ColumnIndex; column < e.ColumnIndex + e.ColumnCount; ++column) {
                if (column == MainLineRemarkColumnIndex) {
                    // 評言の玉手箱を再構築
                    UpdateRemarkComboBox();
                }
            }
        }
#endregion

        private void wireDataGridView_EditingControlShowing(
            object sender,
            DataGridViewEditingControlShowingEventArgs e)
        {
            // The grid reuses its text box editing control across cells, so the key filter is
            // removed first and re-added only for column 10. Removing with a new delegate works
            // because delegates compare equal by target and method, and it keeps the handler from
            // being attached twice.
            if (e.Control is DataGridViewTextBoxEditingControl editingControl) {
                var handler = new KeyPressEventHandler(TextBoxCellKeyPressHandler);
                editingControl.KeyPress -= handler;
                if (wireDataGridView.CurrentCell.ColumnIndex == 10) {
                    editingControl.KeyPress += handler;
                }
            }
        }

        /// <summary>
        /// Works like the main-line handler for the wire columns. Column 0 also rebuilds the board
        /// combo box, and column 12 adds to the remark history and rebuilds the remark combo box.
        /// </summary>
        private void wireDataGridView_CellValueChanged(
            object sender,
            DataGridViewCellEventArgs e)
        {
            if (!isNonUserValueChanged) {
                var value = wireDataGridView[e.ColumnIndex, e.RowIndex].Value as string;
                switch (e.ColumnIndex) {
                case 0:
                    SetWireElBoard(e.RowIndex, value, true);
                    UpdateElBoardComboBox();
                    break;
                case 3:
                    SetWireCNumber(e.RowIndex, value, true);
                    break;
                case 5:
                    SetWireArticleMarkOrMaterial(e.RowIndex, value, true);
                    break;
                case 7:
                    SetWireStartEntity(e.RowIndex, value, true);
                    break;
                case 8:
                    SetWireEndEntity(e.RowIndex, value, true);
                    break;
                case 10:
                    SetWireExtraLength(e.RowIndex, value, true);
                    break;
                case 12:
                    SetWireRemark(e.RowIndex, value, true);
                    SetRemarkHistory(value);
                    UpdateRemarkComboBox();
                    break;
                default:
                    break;
                }
            }
        }

        private void wireDataGridView_SelectionChanged(
            object sender,
            EventArgs e)
        {
            UpdateButtonEnable();
        }

#endregion
    }
}
