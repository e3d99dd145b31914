/*
 * Keeps a chart's grid of cells consistent when columns and rows are inserted, removed, moved or
 * reordered, and also exports its text, works out minimum row heights, rescales it and builds
 * drawing data. Each edit changes the row or column collection and the per-row cell lists in step,
 * then renumbers the RowIndex or ColumnIndex of every shifted cell. Merged areas (Joint) are
 * widened, shrunk or reset along the way, and most edits end with ReviceJoint. MoveRow and
 * MoveColumn are built from InsertRow/InsertColumn, a copy, and then RemoveRow/RemoveColumn.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using static ValleLia.Primitives.Text;
using System;
using System.Collections.Generic;
namespace ValleLia.Entities.General {
public partial class ChartForm {
public int InsertColumn(int columnIndex)
{
    // The collection returns the index actually used, and everything below works with that value
    // rather than the requested one.
    columnIndex = this.columns.Insert(columnIndex);
    for (int i = 0; i < this.rows.Count; i++)
    {
        // Each row gets its new cell inserted at the index, or appended when the index is at or
        // past the row's end, as it is for AddColumn.
        if (columnIndex < this.cells[i].Count)
        {
            this.cells[i].Insert(columnIndex, new ChartCell(this, i, columnIndex));
        }
        else
        {
            this.cells[i].Add(new ChartCell(this, i, columnIndex));
        }
    }

    // Cells to the right of the new column moved one place, so their stored ColumnIndex is
    // rewritten to match their new position.
    for (int i = columnIndex + 1; i < this.columns.Count; i++)
    {
        for (int j = 0; j < this.rows.Count; j++) { this[j, i].ColumnIndex = i; }
    }

    // The new column copies its format from a neighbour: the column to its left, or, when
    // inserting at 0, the old first column (now at 1). copyLast marks that second case, and a
    // chart with only the new column has nothing to copy from.
    bool copyLast = false;
    int baseIndex;
    if (0 < columnIndex) { baseIndex = columnIndex - 1; }
    else if (1 < this.columns.Count) { copyLast = true; baseIndex = 1; }
    else { this.ReviceJoint(); return columnIndex; }
    for (int i = 0; i < this.rows.Count; i++)
    {
        this[i, columnIndex].Copy(this[i, baseIndex]);
        // Only the format is inherited, so the text and string format just copied from the
        // neighbour are cleared.
        this[i, columnIndex].Text = "";
        this[i, columnIndex].StringFormat = "";
    }
    for (int i = 0; i < this.rows.Count; i++)
    {
        ChartCellJoint joint = this[i, baseIndex].Joint;
        if (joint != null)
        {
            // The joint's address is still from before the insert. For a joint starting at column
            // 2 with 3 columns (2..4), inserting at 3 uses base 2, and since 3 <= 4 the joint
            // grows to 4 columns. Inserting at 5 fails the test and the new cell is left unjoined.
            if ((!copyLast) && columnIndex <= joint.ColumnCount + joint.Address.ColumnIndex - 1)
            {
                ChartCellJoint jointToSet = new ChartCellJoint(
                    new ChartCellAddress(joint.Address.RowIndex, joint.Address.ColumnIndex),
                    joint.RowCount,
                    joint.ColumnCount + 1);

                for (int j = 0; j < jointToSet.RowCount; j++)
                {
                    for (int k = 0; k < jointToSet.ColumnCount; k++)
                    {
                        ChartCell cell = this[joint.Address.RowIndex + j, joint.Address.ColumnIndex + k];
                        // Every cell in the widened area gets its own clone of the new joint. The
                        // indexer result is checked for null before it is used.
                        if (cell != null) { cell.Joint = jointToSet.Clone(); }
                    }
                }
                // The rows covered by this joint have already been updated, so the loop skips past
                // them.
                i += joint.RowCount - 1;
            }
            else this[i, columnIndex].Joint = null;
        }
    }

    this.ReviceJoint();
    return columnIndex;
}

/// <summary>
/// Add a column to the chart
/// </summary>
/// <returns>column index</returns>
public int AddColumn()
{
    int rt = this.InsertColumn(this.columns.Count);

    return rt;
}

/// <summary>
/// delete row of index
/// </summary>
public void RemoveRow(int rowIndex)
{
    // Every cell whose joint covers the removed row loses one row from its RowCount, down to a
    // minimum of 1, before the row itself is removed.
    for (int i = 0; i < this.rows.Count; i++)
    {
        for (int j = 0; j < this.columns.Count; j++)
        {
            if (this[i, j].Joint != null)
            {
                if (this[i, j].Joint.Address.RowIndex <= rowIndex &&
                    this[i, j].Joint.RowCount + this[i, j].Joint.Address.RowIndex > rowIndex)
                {
                    if (this[i, j].Joint != null && this[i, j].Joint.RowCount > 1)
                        this[i, j].Joint.RowCount--;
                }
            }
        }
    }
    this.rows.RemoveAt(rowIndex);
    this.cells.RemoveAt(rowIndex);
    // Rows below the removed one moved up, so their cells' RowIndex is renumbered from rowIndex
    // on.
    for (int i = 0; i < this.columns.Count; i++)
    {
        for (int j = rowIndex; j < this.rows.Count; j++)
        { this[j, i].RowIndex = j; }
    }
    this.ReviceJoint();
}

/// <summary>
/// delete Column of index
/// </summary>
public void RemoveColumn(int columnIndex)
{
    // Works like RemoveRow but on columns: every joint that spans the removed column is narrowed
    // by one, keeping at least 1.
    for (int i = 0; i < this.rows.Count; i++)
    {
        for (int j = 0; j < this.columns.Count; j++)
        {
            if (this[i, j].Joint != null)
            {
                if (this[i, j].Joint.Address.ColumnIndex <= columnIndex &&
                    this[i, j].Joint.ColumnCount + this[i, j].Joint.Address.ColumnIndex > columnIndex)
                {
                    if (this[i, j].Joint != null && this[i, j].Joint.ColumnCount > 1)
                        this[i, j].Joint.ColumnCount--;
                }
            }
        }
    }
    this.columns.RemoveAt(columnIndex);
    for (int i = 0; i < this.rows.Count; i++)
    {
        this.cells[i].RemoveAt(columnIndex);
    }
    for (int i = columnIndex; i < this.columns.Count; i++)
    {
        for (int j = 0; j < this.rows.Count; j++)
        { this[j, i].ColumnIndex = i; }
    }
    this.ReviceJoint();
}

/// <summary>
/// move fromIndex to toIndex
/// </summary>
/// <param name="fromIndex"></param>
/// <param name="toIndex"></param>
public void MoveRow(int fromIndex, int toIndex)
{
    // A blank row is inserted at the target first. When the target is above the source, the insert
    // pushes the source down one, hence the increment. For MoveRow(5, 2) the source becomes row 6,
    // is copied into row 2, and then row 6 is removed.
    this.InsertRow(toIndex);
    if (toIndex < fromIndex) fromIndex++;
    this.rows.set_Height(toIndex,this.rows.get_Height(fromIndex));
    for (int i = 0; i < this.columns.Count; i++)
    {
        this[toIndex, i].Copy(this[fromIndex, i]);
        // 結合状態の再設定を行う
        if (this[toIndex, i].Joint != null)
        {
            ChartCellJoint joint = this[toIndex, i].Joint;
            // 結合域に収まっているか
            if (joint.Address.RowIndex <= toIndex && joint.RowCount + joint.Address.RowIndex >= toIndex)
            {
                continue;
            }
            // 結合セルの前の行の結合域が被さっている場合、前の結合を解除する
            else if (toIndex > 0 && this[toIndex - 1, i].Joint != null && toIndex > this[toIndex - 1, i].Joint.Address.RowIndex &&
                toIndex <= this[toIndex - 1, i].Joint.RowCount + this[toIndex - 1, i].Joint.Address.RowIndex)
            {
                this.DivideJointCells(this[toIndex - 1, i].Joint, false);
            }
            // The copied joint is reduced to a single row anchored at the target row.
            joint.RowCount = 1;
            joint.Address = new ChartCellAddress(toIndex, joint.Address.ColumnIndex);
            this[toIndex, i].Joint = joint;
        }
    }
    for (int i = 0; i < this.columns.Count; i++)
    {
        // When the source was the main cell of a multi-row joint that starts at the source row,
        // the joint address moves down one row and the main cell's text is written there, so the
        // text outlives the source row removed below.
        if (this[fromIndex, i].IsJointMainCell() &&
            !this[toIndex, i].IsJointMainCell() &&
            this[toIndex, i].Joint != null)
        {
            ChartCellAddress address = this[toIndex, i].Joint.Address;
            if (address.RowIndex == fromIndex &&
                this[fromIndex, i].Joint != null &&
                this[fromIndex, i].Joint.RowCount > 1)
            {
                address.RowIndex++;
                this[address.RowIndex, address.ColumnIndex].Text = this[fromIndex, i].Text;
            }
        }
    }
    this.RemoveRow(fromIndex);
}

/// <summary>
/// move fromIndex to toIndex
/// </summary>
/// <param name="fromIndex"></param>
/// <param name="toIndex"></param>
public void MoveColumn(int fromIndex, int toIndex)
{
    // Column version of MoveRow: a blank column is inserted at toIndex, and the source index moves
    // right by one when the insert lands before it.
    this.InsertColumn(toIndex);
    if (toIndex < fromIndex) fromIndex++;
    this.columns.set_Width(toIndex, this.columns.get_Width(fromIndex));
    for (int i = 0; i < this.rows.Count; i++)
    {
        this[i, toIndex].Copy(this[i, fromIndex]);
        // 結合状態の再設定を行う
        if (this[i, toIndex].Joint != null)
        {
            ChartCellJoint joint = this[i, toIndex].Joint;
            // 結合域に収まっているか
            if (joint.Address.ColumnIndex <= toIndex && joint.ColumnCount + joint.Address.ColumnIndex >= toIndex)
            {
                continue;
            }
            // 前の結合列の結合域が被さっている場合、前の結合を解除する
            else if (toIndex > 0 && this[i, toIndex - 1].Joint != null && toIndex > this[i, toIndex - 1].Joint.Address.ColumnIndex &&
                toIndex <= this[i, toIndex - 1].Joint.ColumnCount + this[i, toIndex - 1].Joint.Address.ColumnIndex)
            {
                this.DivideJointCells(this[i, toIndex - 1].Joint, false);
            }
            // Otherwise the joint is cut to one column anchored at the target column, after any
            // overlapping joint from the column to the left has been split.
            joint.ColumnCount = 1;
            joint.Address = new ChartCellAddress(joint.Address.RowIndex, toIndex);
            this[i, toIndex].Joint = joint;
        }
    }
    for (int i = 0; i < this.rows.Count; i++)
    {
        // Passes the text of a multi-column joint's main cell to the next column, as MoveRow does
        // for rows, before the source column is removed.
        if (this[i, fromIndex].IsJointMainCell() &&
            !this[i, toIndex].IsJointMainCell() &&
            this[i, toIndex].Joint != null)
        {
            ChartCellAddress address = this[i, toIndex].Joint.Address;
            if (address.ColumnIndex == fromIndex &&
                this[i, fromIndex].Joint != null &&
                this[i, fromIndex].Joint.ColumnCount > 1)
            {
                address.ColumnIndex++;
                this[address.RowIndex, address.ColumnIndex].Text = this[i, fromIndex].Text;
            }
        }
    }

    this.RemoveColumn(fromIndex);
}

/// <summary>
/// change the order of rows
/// </summary>
/// <param name="newOrder"></param>
public void SetRowNewOrder(List<int> newOrder)
{
    // Row i of the new order takes the data of old row newOrder[i]. With newOrder [2,0,1], new row
    // 0 gets the cells of old row 2. The list needs at least rows.Count entries.
    this.rows.SetRowNewOrder(newOrder);

    List<List<ChartCell>> s = new List<List<ChartCell>>();
    for (int i = 0; i < newOrder.Count; i++)
    {
        s.Add(new List<ChartCell>());
    }

    for (int i = 0; i < this.rows.Count; i++)
    {
        for (int j = 0; j < this.columns.Count; j++)
        {
            // New cells are created with the row and column they will actually occupy, and then
            // filled by Copy from the old grid.
            s[i].Add(new ChartCell(this, i, j));
            s[i][j].Copy(this.cells[newOrder[i]][j]);
        }
    }

    this.cells = s;
}

/// <summary>
/// make the CSV with joint
/// </summary>
public string GetCSV()
{
    String rt = "";
    for (int i = 0; i < this.rows.Count; i++)
    {
        for (int j = 0; j < this.columns.Count; j++)
        {
            // Each row produces one field per column, separated by commas. Hidden or empty cells
            // give an empty field, so every line has the same number of fields.
            if (j != 0) rt += ",";
            if (!this[i, j].IsHide() && !String.IsNullOrEmpty(this[i, j].Text))
            {
                // Embedded double quotes are doubled, and every non-empty field is wrapped in
                // quotes: He said "hi" becomes "He said ""hi""".
                string s = this[i, j].Text.Replace("\"", "\"\"");
                // Decorated cells start with an apostrophe, and circle or square decorations wrap
                // the text in parentheses or brackets, giving "'(text)" and "'[text]".
                if (this[i, j].Style.DecorationToFit)
                {
                    if (this[i, j].Style.Decoration == DecorationType.Circle)
                    {
                        rt += "\"'(" + s + ")\"";
                    }
                    else if (this[i, j].Style.Decoration == DecorationType.Square)
                    {
                        rt += "\"'[" + s + "]\"";
                    }
                    else
                    {
                        rt += "\"'" + s + "\"";
                    }
                }
                else
                {
                    rt += "\"" + s + "\"";
                }
            }
        }
        // Every row, the last included, ends with CRLF.
        rt += "\r\n";
    }
    return rt;
}

/// <summary>
/// make the text with joint
/// </summary>
public string GetText()
{
    String rt = "";
    for (int i = 0; i < this.rows.Count; i++)
    {
        for (int j = 0; j < this.columns.Count; j++)
        {
            // Tab-separated version of GetCSV, with no quoting and no apostrophe, so one cell's
            // value must not contain line breaks.
            if (j != 0) rt += "\t";
            if (!this[i, j].IsHide() && !String.IsNullOrEmpty(this[i, j].Text))
            {
                string s = this[i, j].Text;
                // CRLF is removed first, then any lone LF, so a multi-line cell ends up on one
                // line.
                s = s.Replace("\r\n", "");
                s = s.Replace("\n", "");
                if (this[i, j].Style.DecorationToFit)
                {
                    if (this[i, j].Style.Decoration == DecorationType.Circle)
                    {
                        rt += "(" + s + ")";
                    }
                    else if (this[i, j].Style.Decoration == DecorationType.Square)
                    {
                        rt += "[" + s + "]";
                    }
                    else
                    {
                        rt += s;
                    }
                }
                else
                {
                    rt += s;
                }
            }
        }
        rt += "\r\n";
    }
    return rt;
}

/// <summary>
/// Get The Minimum Height for rowIndex
/// </summary>
public double GetMinimumHeight(int rowIndex)
{
    // An index out of range returns 0. The result never goes below the scaled base value
    // scaleByCommand * displayScaleY.
    if (0 <= rowIndex && rowIndex < this.rows.Count)
    {
        double rt = this.scaleByCommand * this.displayScaleY;
        for (int i = 0; i < this.columns.Count; i++)
        {
            // Only unjoined cells and the main cells of joints are measured. Other joined cells
            // are covered by their main cell.
            if (this[rowIndex, i].Joint == null || this[rowIndex, i].IsJointMainCell())
            {
                double dd = this[rowIndex, i].GetMinimumHeight();
                if (rt < dd)
                {
                    if (this[rowIndex, i].IsJointMainCell())
                    {
                        // A main cell shares the height of its whole merged area, so the row only
                        // has to grow by the shortfall. With a row height of 10, a JointedHeight
                        // of 30 and a needed 36, the row needs 10 + 36 - 30 = 16. If the merged
                        // area is already tall enough, the current row height is kept.
                        if (this[rowIndex, i].JointedHeight < dd)
                        {
                            dd = this.rows.get_Height(rowIndex) + dd - this[rowIndex, i].JointedHeight;
                        }
                        else dd = this.rows.get_Height(rowIndex);
                    }
                    if (rt < dd) rt = dd;
                }
            }
        }
        return rt;
    }
    else return 0;
}

public double GetDisplayScaleX() { return this.displayScaleX; }
public double GetDisplayScaleY() { return this.displayScaleY; }
/// <summary>
/// Set the display scale X(chart extract is old method)
/// </summary>
/// <param name="scale"></param>
public void SetDisplayScaleX(double scale)
{
    // A zero scale is treated as 1 so the ratio below cannot divide by zero.
    if (this.displayScaleX == 0) this.displayScaleX = 1;
    // Near-equal values and scales below 0.001 are ignored. Otherwise the chart is rescaled by the
    // ratio between the new and old scale (2 to 3 applies ScaleX(1.5)), and the absolute value is
    // stored.
    if (Calc.IsNearValue(this.displayScaleX, scale) || scale < 0.001)
        return;
    this.ScaleX(scale / this.displayScaleX);
    this.displayScaleX = scale;
}
/// <summary>
/// Set the display scale Y(chart extract is old method)
/// </summary>
/// <param name="scale"></param>
public void SetDisplayScaleY(double scale)
{
    // Same as SetDisplayScaleX, on the Y axis.
    if (this.displayScaleY == 0) this.displayScaleY = 1;
    if (Calc.IsNearValue(this.displayScaleY, scale) || scale < 0.001)
        return;
    this.ScaleY(scale / this.displayScaleY);
    this.displayScaleY = scale;
}
/// <summary>
/// Get The Primitives
/// </summary>
public ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface, bool backGround)
{
    // Text, border and paint primitives are merged into one keyed collection. A later group
    // overwrites an earlier entry with the same key.
    ValleLia.Primitives.Primitives rt = new ValleLia.Primitives.Primitives();
    ValleLia.Primitives.Primitives pt = this.GetPrimitivesText(drawingSurface);
    if (pt !=null && 0 < pt.Count)
        foreach (string key in pt.Keys) rt[key] = pt[key];
    pt = this.GetPrimitivesBorder(drawingSurface);
    if (pt != null && 0 < pt.Count)
        foreach (string key in pt.Keys) rt[key] = pt[key];
    // Paint primitives are left out for both shading surface types.
    if (DrawingSurfaceType.shading10CM != drawingSurface.Type &&
        DrawingSurfaceType.shading80CM != drawingSurface.Type)
    {
        pt = this.GetPrimitivesPaint(drawingSurface,backGround);
        if (pt != null && 0 < pt.Count)
            foreach (string key in pt.Keys) rt[key] = pt[key];
    }
    return rt;
}
/// <summary>
/// Change the ChartHeight
/// </summary>
/// <param name="newHeight"></param>
/// <param name="textChange"></param>
public void ChangeHeight(double newHeight, bool textChange)
{
    // A zero-height chart is left alone to avoid dividing by zero. Targets below 1 are raised to
    // 1. Going from height 50 to 100 gives scale 2.
    if (this.Height == 0) return;
    if (newHeight < 1) newHeight = 1;
    double scale = newHeight / this.Height;
    this.rows.Scale(scale);
    // Only the vertical factor changes. The default style is scaled once, and each cell style that
    // is not the default is scaled on its own.
    this.defaultCellStyle.Scale(1, scale, textChange);
    for (int i = 0; i < this.rows.Count; i++)
    {        
        for (int j = 0; j < this.columns.Count; j++)
        {
            ChartCellStyle style = this[i, j].Style;
            if(style!=null && !style.IsDefaultStyle())
            {
                style.Scale(1,scale,textChange);
            }
            // Cells that shrink or decorate their text to fit get their display text rebuilt for
            // the new size.
            if (this[i, j].Style.ShrinkToFit || this[i, j].Style.DecorationToFit) this[i, j].CreateDisplayText();
        }
    }
}
/// <summary>
/// Change the ChartWidth
/// </summary>
/// <param name="newWidth"></param>
/// <param name="textChange"></param>
public void ChangeWidth(double newWidth, bool textChange)
{
    // Horizontal version of ChangeHeight: the factor is newWidth / Width, applied to column widths
    // and styles.
    if (this.Width == 0) return;
    if (newWidth < 1) newWidth = 1;
    double scale = newWidth / this.Width;
    this.columns.Scale(scale);
    this.defaultCellStyle.Scale(scale, 1, textChange);
    for (int i = 0; i < this.rows.Count; i++)
    {
        for (int j = 0; j < this.columns.Count; j++)
        {
            ChartCellStyle style = this[i, j].Style;
            if (style != null && !style.IsDefaultStyle())
            {
                style.Scale(scale, 1, textChange);
            }
            if (this[i, j].Style.ShrinkToFit || this[i, j].Style.DecorationToFit) this[i, j].CreateDisplayText();
        }
    }
}
/// <summary>
/// RubberBand for the table move
/// </summary>
public void GetRubberOfCellLine(IDrawingSurface drawingSurface,
    int cellIndex1, int cellIndex2, bool rowFlag, bool boxFlag,
    ref List<Math.Point[]> pointsList)
{
    // Appends line segments as point pairs to pointsList, leaving existing entries in place. An
    // empty grid adds nothing.
    if (this.rows.Count == 0 || this.columns.Count == 0)
        return;
    // lengthLine turns chart lengths into drawing lengths: 1 / TransformScale when scaling is on,
    // or 1 / shadingScale on a 10CM shading surface once that scale has been read.
    double lengthLine = 1;
    if (this.scaling && drawingSurface != null && drawingSurface.TransformScale != 0)
        lengthLine = 1 / drawingSurface.TransformScale;
    double shadingScale = 0;
    if (this.scaling && drawingSurface != null &&
        drawingSurface.Type == DrawingSurfaceType.shading10CM &&
        TryGetShadingScale(drawingSurface as ShadingDrawingSurface, ref shadingScale))
    {
        lengthLine = 1.0 / shadingScale;
    }

    // handle revers cellIndex1&2
    if (cellIndex1 != cellIndex2 && cellIndex1 > cellIndex2)
    {
        int swap = cellIndex1;
        cellIndex1 = cellIndex2;
        cellIndex2 = swap;
    }

    // Offsets down the chart run along the negative YVector, and offsets across run along vector,
    // both from basePoint.
    Math.Point bP = -this.YVector;
    double length = 0, hight = 0;
    if (rowFlag)
    {
        // The loop runs up to rows.Count inclusive, so the bottom edge can be chosen. Heights are
        // summed until row cellIndex1 is reached; with heights 10, 20, 30 and cellIndex1 = 2 the
        // offset is 30. An index beyond the count adds nothing.
        for (int i = 0; i <= this.rows.Count; i++)
        {
            if (i == cellIndex1)
            {
                Math.Point rubberPoint = bP * hight;
                Math.Point basePointA = this.basePoint + rubberPoint;

                for (int j = 0; j < this.columns.Count; j++)
                { length = this.columns.get_Width(j) * lengthLine + length; }

                // The first segment is a horizontal line across the full width at the top of row
                // cellIndex1.
                Math.Point xL = this.vector * length;
                Math.Point yL = bP * hight;
                Math.Point rubberPointA = (this.basePoint + xL) + yL;

                Math.Point[] points = new Math.Point[2];
                points[0] = basePointA;
                points[1] = rubberPointA;
                pointsList.Add(points);
                if (boxFlag)
                {
                    // In box mode the offset grows by the heights of rows cellIndex1 through
                    // cellIndex2. Left, right and bottom segments are then added so the four lines
                    // form a closed box.
                    for (int j = i; j <= cellIndex2; j++)
                    {
                        if (j < this.rows.Count)
                            hight = this.rows.get_Height(j) * lengthLine + hight;
                    }
                    Math.Point yLb = bP * hight;
                    Math.Point basePointB = this.basePoint + yLb;
                    Math.Point yLa = bP * hight;
                    Math.Point xLa = this.vector * length;
                    Math.Point rubberPointB = (this.basePoint + xLa) + yLa;

                    Math.Point[] pointsBL = new Math.Point[2];
                    pointsBL[0] = basePointA;
                    pointsBL[1] = basePointB;
                    pointsList.Add(pointsBL);
                    Math.Point[] pointsBR = new Math.Point[2];
                    pointsBR[0] = rubberPointA;
                    pointsBR[1] = rubberPointB;
                    pointsList.Add(pointsBR);
                    Math.Point[] pointsBT = new Math.Point[2];
                    pointsBT[0] = basePointB;
                    pointsBT[1] = rubberPointB;
                    pointsList.Add(pointsBT);
                }
                break;
            }
            if (i < this.rows.Count)
                hight = this.rows.get_Height(i) * lengthLine + hight;
        }
    }
    else
    {
        // Column mode mirrors row mode: column widths are summed up to cellIndex1 and a vertical
        // line is drawn over the full table height.
        for (int i = 0; i <= this.columns.Count; i++)
        {
            if (i == cellIndex1)
            {
                Math.Point xL = this.vector * length;
                Math.Point basePointA = this.basePoint + xL;

                for (int j = 0; j < this.rows.Count; j++)
                { hight = this.rows.get_Height(j) * lengthLine + hight; }

                Math.Point yL = this.vector * length;
                Math.Point xLa = bP * hight;
                Math.Point rubberPointA = (this.basePoint + xLa) + yL;

                Math.Point[] points = new Math.Point[2];
                points[0] = basePointA;
                points[1] = rubberPointA;
                pointsList.Add(points);
                if (boxFlag)
                {
                    // In box mode the widths of columns cellIndex1 through cellIndex2 are added,
                    // and the top, far-side and bottom segments close the box.
                    for (int j = i; j <= cellIndex2; j++)
                    {
                        if (j < this.columns.Count)
                            length = this.columns.get_Width(j) * lengthLine + length;
                    }
                    Math.Point xLb = this.vector * length;
                    Math.Point basePointB = this.basePoint + xLb;
                    Math.Point yLa = this.vector * length;
                    Math.Point xLaa = bP * hight;
                    Math.Point rubberPointB = (this.basePoint + xLaa) + yLa;

                    Math.Point[] pointsBL = new Math.Point[2];
                    pointsBL[0] = basePointA;
                    pointsBL[1] = basePointB;
                    pointsList.Add(pointsBL);
                    Math.Point[] pointsBR = new Math.Point[2];
                    pointsBR[0] = rubberPointA;
                    pointsBR[1] = rubberPointB;
                    pointsList.Add(pointsBR);
                    Math.Point[] pointsBT = new Math.Point[2];
                    pointsBT[0] = basePointB;
                    pointsBT[1] = rubberPointB;
                    pointsList.Add(pointsBT);
                }
                break;
            }
            if (i < this.columns.Count)
                length = this.columns.get_Width(i) * lengthLine + length;
        }
    }

}
}
}
