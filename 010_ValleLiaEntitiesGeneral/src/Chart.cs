/*
 * Chart is a drawing entity that wraps a ChartForm, the table of rows, columns and cells that also
 * holds the chart's base point, direction vectors and overall size. It exposes that data through
 * properties whose setters call Backup() before a change is written. The geometry methods add up
 * row heights and column widths in running totals. get_PassPoint, get_OnLinePointH/V and
 * GetCellArea turn row and column indices into points on the drawing, while GetCellAddress and the
 * GetInsert methods turn a picked point back into indices by projecting it onto the chart's
 * vectors. When Scaling is on, chart sizes are divided by the owning surface's TransformScale on
 * the way to the drawing and multiplied by it on the way back, so both directions agree. Most
 * members end with GC.KeepAlive(this), which keeps the entity reachable until the value has been
 * read out of chartForm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using static ValleLia.Shading.DirectX;
using ValleLia.Primitives;
using ValleLia.Tools;
using DRAWING = System.Drawing;
using SpreadsheetGear;

namespace ValleLia.Entities.General
{
    [Serializable]
    public partial class Chart : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyOnAxis,
        IDeleteRange, IModifyRectangleVertex, ICopyToClipboard, IChart
    {
        /// <summary>
        /// The table model behind the entity. Every geometry, size, text and font member reads or
        /// writes this instance, and the ChartForm getter hands out only clones of it.
        /// </summary>
        protected ChartForm chartForm;
        /// <summary>
        /// The pen and color settings live on the entity itself, not in chartForm. Their overriding
        /// properties call Backup() only when a new value differs.
        /// </summary>
        protected short     penColor;
        protected short     penWidth;
        protected short     penPattern;
        protected uint      cgColor;
        /// <summary>
        /// Passed to ChartForm.GetPrimitives when the chart is drawn. The constructor turns it on.
        /// </summary>
        protected bool      background;
        protected bool      disableCheckModeColor;

        /// <summary>
        /// Starts with an empty ChartForm and Background on. The pen fields keep their zero
        /// defaults.
        /// </summary>
        public Chart()
        {
            chartForm     = new ChartForm();
            background    = true;
        }

        /// <summary>
        /// The getter returns chartForm.Clone(), so edits to the returned form reach this entity
        /// only once the form is assigned back. The setter replaces null with a new empty ChartForm
        /// and calls Backup() on every assignment, with no change check.
        /// </summary>
        public ChartForm ChartForm
        {
            get {ChartForm sendValue = chartForm.Clone(); GC.KeepAlive(this); return sendValue;}
            set 
            {
                if (value == null)
                {
                    value = new ChartForm();
                }
                Backup(); chartForm = value;
            }
        }

        /// <summary>
        /// Returns a clone of the Excel link settings only when HaveWorkBook() is true and both
        /// DataLinkSetting and its ExcelSetting exist; otherwise it returns null. The setter writes
        /// straight into chartForm.DataLinkSetting without those checks.
        /// </summary>
        public DataLinkExcelSetting DataLinkExcelSetting
        {
            get
            {
                if (HaveWorkBook() && chartForm.DataLinkSetting != null && chartForm.DataLinkSetting.ExcelSetting != null)
                {DataLinkExcelSetting sendValue = chartForm.DataLinkSetting.ExcelSetting.Clone(); GC.KeepAlive(this); return sendValue;}
                GC.KeepAlive(this); return null;
            }
            set {chartForm.DataLinkSetting.ExcelSetting = value; GC.KeepAlive(this);}
        }
        /// <summary>
        /// Unlike DataLinkExcelSetting, this returns the DataLinkSetting object held by chartForm
        /// itself, not a clone. It returns null when there is no workbook or no setting.
        /// </summary>
        public DataLinkSetting DataLinkSetting
        {
            get
            {
                if (HaveWorkBook() && chartForm.DataLinkSetting != null)
                {
                    DataLinkSetting sendValue = chartForm.DataLinkSetting; 
                    GC.KeepAlive(this); return sendValue;
                }
                GC.KeepAlive(this); return null;
            }
        }

        /// <summary>
        /// Paper mode is simply the inverse of IsModel. Switching it calls Backup() once and then
        /// re-expresses the stored vectors and base point through the owning surface's or the
        /// current viewport's transform.
        /// </summary>
        public virtual bool PaperModel
        {
            get
            {
                return (!this.IsModel);
            }
            set 
            {
                if (this.PaperModel != value)
                {
                    Backup();
                    // Going to paper: the vectors and base point are multiplied by the surface
                    // matrix, then the base point is scaled by TransformScale and shifted by
                    // TransformOffset. The entity then takes the current layout ID. With no owning
                    // surface, only the layout ID changes.
                    if (value == true)
                    {
                        IDrawingSurface drawingSurface;
                        drawingSurface   = this.OwnerDrawingSurface;
                        if (drawingSurface != null)
                        {
                            Matrix transformMatrix = drawingSurface.TransformMatrix;
                            chartForm.Vector      = this.chartForm.Vector * transformMatrix;
                            chartForm.Normal      = this.chartForm.Normal * transformMatrix;
                            chartForm.BasePoint   = this.chartForm.BasePoint * transformMatrix;
                            chartForm.BasePoint   = this.chartForm.BasePoint * drawingSurface.TransformScale;
                            Math.Point transformOffset = drawingSurface.TransformOffset;
                            chartForm.BasePoint   = this.chartForm.BasePoint + transformOffset;
                        }
                        this.LayoutID = this.CurrentLayoutID;
                    }
                    else
                    {
                        // Going back to model runs the paper steps in reverse order: subtract the
                        // viewport offset, apply the reverse matrix, then divide by the viewport
                        // scale. A zero scale skips the division. With no current viewport, no
                        // field changes after the Backup() call.
                        Viewport currentViewport = this.CurrentViewport;
                        if (currentViewport != null)
                        {
                            Math.Point transformOffset = currentViewport.TransformOffset;
                            chartForm.BasePoint   = this.chartForm.BasePoint - transformOffset;
                            Matrix transformReverseMatrix = currentViewport.TransformReverseMatrix;
                            chartForm.Vector      = this.chartForm.Vector * transformReverseMatrix;
                            chartForm.Normal      = this.chartForm.Normal * transformReverseMatrix;
                            chartForm.BasePoint   = this.chartForm.BasePoint * transformReverseMatrix;
                            if (currentViewport.Scale != 0.0)
                            {
                                chartForm.BasePoint = this.chartForm.BasePoint / currentViewport.Scale;
                            }
                            // Leaving paper mode clears the layout ID to 0 and takes the viewport
                            // name from the viewport used for the conversion.
                            this.LayoutID   = 0;
                            this.ViewportName = currentViewport.Name;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This setter and the three pen setters after it compare with the stored value first, so
        /// assigning the same value does not call Backup().
        /// </summary>
        public override short PenColor
        {
            get {return penColor;}
            set 
            {
                if (penColor != value)
                {
                    Backup(); penColor = value;
                }
            }
        }

        public override short PenWidth
        {
            get {return penWidth;}
            set 
            {
                if (penWidth != value)
                {
                    Backup(); penWidth = value;
                }
            }
        }

        public override short PenPattern
        {
            get {return penPattern;}
            set 
            {
                if (penPattern != value)
                {
                    Backup(); penPattern = value;
                }
            }
        }

        public override uint CGColor
        {
            get {return cgColor;}
            set 
            {
                if (cgColor != value)
                {
                    Backup(); cgColor = value;
                }
            }
        }

        /// <summary>
        /// True for model-space charts, the opposite of PaperModel.
        /// </summary>
        public override bool UsedBaseFloor
        {
            get {return (this.IsModel);}
        }

        /// <summary>
        /// BasePoint, Normal and Vector all compare with the current value first. Backup() and the
        /// write into chartForm happen only on a real change.
        /// </summary>
        public override Math.Point BasePoint
        {
            get {Math.Point sendValue = chartForm.BasePoint; GC.KeepAlive(this); return sendValue;}
            set 
            {
                if (BasePoint == value)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    Backup(); chartForm.BasePoint = value; GC.KeepAlive(this);
                }
            }
        }

        public Math.Point Normal
        {
            get {Math.Point sendValue = chartForm.Normal; GC.KeepAlive(this); return sendValue;}
            set 
            {
                if (Normal == value)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    Backup(); chartForm.Normal = value; GC.KeepAlive(this);
                }
            }
        }

        public Math.Point Vector
        {
            get {Math.Point sendValue = chartForm.Vector; GC.KeepAlive(this); return sendValue;}
            set 
            {
                if (Vector == value)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    Backup(); chartForm.Vector = value; GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Read-only, taken from chartForm. Row offsets are subtracted along this vector, so
        /// successive rows run in the direction of -YVector.
        /// </summary>
        public Math.Point YVector
        {
            get {Math.Point sendValue = chartForm.YVector; GC.KeepAlive(this); return sendValue;}
        }

        /// <summary>
        /// Returns the grid corner at the top-left of cell (row, col). That is BasePoint, moved
        /// along Vector by the widths of columns 0..col-1 and along -YVector by the heights of rows
        /// 0..row-1. Example: with widths 10, 20, 30, col 2 gives 30 and col 5 gives 60, the right
        /// edge.
        /// </summary>
        public Math.Point get_PassPoint(int row, int col)
        {
            int     i;
            int     j;
            double  height, width, scale;
            IDrawingSurface workSurface;
            workSurface = this.OwnerDrawingSurface;
            scale       = 1.0;
            // With Scaling on, chart sizes are divided by the surface's TransformScale; a scale of
            // 2 turns a width of 30 into 15. A missing surface or a zero TransformScale leaves the
            // factor at 1. The other geometry methods below repeat this test.
            if (chartForm.Scaling == true && workSurface != null)
            {
                if (workSurface.TransformScale != 0.0)
                {
                    scale   = 1.0 / workSurface.TransformScale;
                }
            }
            Math.Point yVector = this.YVector;
            Math.Point passPoint;
            Math.Point vector;
            height = 0.0;
            width  = 0.0;
            j      = 0;
            // An empty column list skips the sum, leaving width 0, so the point lies on the
            // BasePoint column line.
            if (0 < chartForm.Columns.Count)
            {
                while (j < col)
                {
                    width = chartForm.Columns.get_Width(j) + width;
                    j++;
                    // The break stops the sum at the last column, so an index at or past
                    // Columns.Count adds every width once and never reads past the list.
                    if (j >= chartForm.Columns.Count)
                    {
                        break;
                    }
                }
            }
            i  = 0;
            if (0 < chartForm.Rows.Count)
            {
                while (i < row)
                {
                    height = chartForm.Rows.get_Height(i) + height;
                    i++;
                    if (i >= chartForm.Rows.Count)
                    {
                        break;
                    }
                }
            }
            // Rows grow against YVector, hence the subtraction; columns grow along Vector.
            passPoint  = yVector * (height * scale);
            vector = this.Vector * (width * scale);
            passPoint  = this.BasePoint + vector - passPoint;
            GC.KeepAlive(this);
            return passPoint;
        }

        public Math.Point get_OnLinePointH(int row, double inp)
        {
            int     i;
            double  height, scale;
            IDrawingSurface workSurface;
            workSurface = this.OwnerDrawingSurface;
            scale       = 1.0;
            if (chartForm.Scaling == true && workSurface != null)
            {
                if (workSurface.TransformScale != 0.0)
                {
                    scale   = 1.0 / workSurface.TransformScale;
                }
            }
            Math.Point basePoint = this.BasePoint;
            Math.Point yVector   = this.YVector;
            Math.Point vector;
            Math.Point start;
            Math.Point endpoint;
            height = 0.0;
            i      = 0;
            // A row index past the end stops at the total height, which gives the bottom edge.
            if (0 < chartForm.Rows.Count)
            {
                while (i < row)
                {
                    height = chartForm.Rows.get_Height(i) + height;
                    i++;
                    if (i >= chartForm.Rows.Count)
                    {
                        break;
                    }
                }
            }
            yVector  = yVector * (height * scale);
            start    = this.BasePoint - yVector;
            vector   = this.Vector * (chartForm.Width * scale);
            endpoint = start + vector;
            vector   = Math.Line.Lerp(start, endpoint, inp);
            GC.KeepAlive(this);
            return vector;
        }

        /// <summary>
        /// Vertical counterpart of get_OnLinePointH. The line starts at the top of the boundary
        /// left of column col and ends the scaled Height further along -YVector. inp 0 is the top
        /// edge and 1 the bottom.
        /// </summary>
        public Math.Point get_OnLinePointV(int col, double inp)
        {
            int     i;
            double  width, scale;
            IDrawingSurface workSurface;
            workSurface = this.OwnerDrawingSurface;
            scale       = 1.0;
            if (chartForm.Scaling == true && workSurface != null)
            {
                if (workSurface.TransformScale != 0.0)
                {
                    scale   = 1.0 / workSurface.TransformScale;
                }
            }
            Math.Point basePoint = this.BasePoint;
            Math.Point vector;
            Math.Point start;
            Math.Point endpoint;
            width  =  0.0;
            i      =  0;
            if (0 < chartForm.Columns.Count)
            {
                while (i < col)
                {
                    width = chartForm.Columns.get_Width(i) + width;
                    i++;
                    if (i >= chartForm.Columns.Count)
                    {
                        break;
                    }
                }
            }
            vector   = this.Vector * (width * scale);
            start    = this.BasePoint + vector;
            vector   = this.YVector * (chartForm.Height * scale);
            endpoint = start - vector;
            vector   = Math.Line.Lerp(start, endpoint, inp);
            GC.KeepAlive(this);
            return vector;
        }

        /// <summary>
        /// A missing cell reads as an empty string, not null.
        /// </summary>
        public virtual string get_Text(ChartCellAddress address)
        {
            ChartCell cell;
            cell = chartForm[address];
            if (cell != null)
            {
                string sendValue = cell.Text; GC.KeepAlive(this); return sendValue;
            }
            GC.KeepAlive(this);
            return "";
        }
        public virtual string get_Text(int row, int column)
        {
            ChartCell cell;
            cell = chartForm[row, column];
            if (cell != null)
            {
                string sendValue = cell.Text; GC.KeepAlive(this); return sendValue;
            }
            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// Delegates to the index overload, which holds the change check and the follow-up updates.
        /// </summary>
        public virtual void set_Text(ChartCellAddress address, string value)
        {
            set_Text(address.RowIndex, address.ColumnIndex, value);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes only when the cell exists and its text differs; a missing cell is ignored. On a
        /// change, Backup() runs first, then the cell's display text is rebuilt and UpdateRowHight
        /// is called for that row.
        /// </summary>
        public virtual void set_Text(int row, int column, string value)
        {
            ChartCell cell;
            cell = chartForm[row, column];
            if (cell != null && cell.Text != value)
            {
                Backup();
                cell.Text = value;
                chartForm[row, column].CreateDisplayText();
                chartForm.Rows.UpdateRowHight(row, false);
            }
            GC.KeepAlive(this);
        }

        public int RowCount
        {
            get {int sendValue = chartForm.Rows.Count; GC.KeepAlive(this); return sendValue;}
        }

        public int ColumnCount
        {
            get {int sendValue = chartForm.Columns.Count; GC.KeepAlive(this); return sendValue;}
        }

        /// <summary>
        /// Reports the common height when every row is near-equal, by Calc.IsNearValue, to the
        /// first nonzero height met. It reports 0.0 when the rows differ or there are none.
        /// Example: 5, 5, 5 gives 5, while 5, 6 gives 0.
        /// </summary>
        public double RowHeight
        {
            get
            {
                int    i;
                double height;
                height = 0.0;
                i      = 0;
                if (0 < this.RowCount)
                {
                    do
                    {
                        // A zero height counts as not yet set, so a zero-height first row makes
                        // the next row the reference.
                        if (height == 0.0)
                        {
                            height = chartForm.Rows.get_Height(i);
                        }
                        else
                        {
                            if (Calc.IsNearValue(height, chartForm.Rows.get_Height(i)) == false)
                            {
                                return 0.0;
                            }
                        }
                        i++;
                    } while (i < this.RowCount);
                }
                GC.KeepAlive(this);
                return height;
            }
            // Non-positive values are ignored. A positive value goes to every row, then display
            // text and row heights are recomputed for the whole form. The change test is an exact
            // comparison with the getter's result, which is 0.0 for mixed rows.
            set
            {
                int i;
                if (this.RowHeight == value)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    if (value > 0.0)
                    {
                        Backup();
                        i  = 0;
                        if (0 < this.RowCount)
                        {
                            do
                            {
                                chartForm.Rows.set_Height(i, value);
                                i++;
                            } while (i < this.RowCount);
                        }
                        chartForm.UpdateDisplayText();
                        chartForm.UpdateRowsHeight(false);
                        GC.KeepAlive(this);
                    }
                }
            }
        }

        /// <summary>
        /// An out-of-range index reads as 0.0 instead of throwing.
        /// </summary>
        public double get_RowHeight(int rowIndex)
        {
            if (rowIndex >= 0 && rowIndex < this.RowCount)
            {
                {double sendValue = chartForm.Rows.get_Height(rowIndex); GC.KeepAlive(this); return sendValue;}
            }
            return 0.0;
        }

        /// <summary>
        /// Out-of-range indices and unchanged values are ignored. Unlike the RowHeight setter there
        /// is no positivity test here, and only that row's display text is rebuilt.
        /// </summary>
        public void set_RowHeight(int rowIndex, double value)
        {
            if (rowIndex >= 0 && rowIndex < this.RowCount)
            {
                if (value != this.get_RowHeight(rowIndex))
                {
                    Backup();
                    chartForm.Rows.set_Height(rowIndex, value);
                    chartForm.UpdateDisplayTextRow(rowIndex);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Same rule as RowHeight, applied to columns: the shared width, or 0.0 when the widths
        /// differ or there are no columns.
        /// </summary>
        public double ColumnWidth
        {
            get
            {
                int    i;
                double width;
                width = 0.0;
                i     = 0;
                if (0 < this.ColumnCount)
                {
                    do
                    {
                        if (width == 0.0)
                        {
                            width = chartForm.Columns.get_Width(i);
                        }
                        else
                        {
                            if (Calc.IsNearValue(width, chartForm.Columns.get_Width(i)) == false)
                            {
                                return 0.0;
                            }
                        }
                        i++;
                    } while (i < this.ColumnCount);
                }
                GC.KeepAlive(this);
                return width;
            }
            // Accepts positive values only. Unlike the RowHeight setter, it rebuilds only the
            // display text, not the row heights.
            set
            {
                int i;
                if (this.ColumnWidth == value)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    if (value > 0.0)
                    {
                        Backup();
                        i   = 0;
                        if (0 < this.ColumnCount)
                        {
                            do
                            {
                                chartForm.Columns.set_Width(i, value);
                                i++;
                            } while (i < this.ColumnCount);
                        }
                        chartForm.UpdateDisplayText();
                        GC.KeepAlive(this);
                    }
                }
            }
        }

        /// <summary>
        /// An out-of-range index reads as 0.0.
        /// </summary>
        public double get_ColumnWidth(int columnIndex)
        {
            if (columnIndex >= 0 && columnIndex < this.ColumnCount)
            {
                double sendValue = chartForm.Columns.get_Width(columnIndex); GC.KeepAlive(this); return sendValue;
            }
            return 0.0;
        }

        /// <summary>
        /// Ignores out-of-range indices and unchanged values. Only that column's display text is
        /// rebuilt.
        /// </summary>
        public void set_ColumnWidth(int columnIndex, double value)
        {
            if (columnIndex >= 0 && columnIndex < this.ColumnCount)
            {
                if (value != this.get_ColumnWidth(columnIndex))
                {
                    Backup();
                    chartForm.Columns.set_Width(columnIndex, value);
                    chartForm.UpdateDisplayTextColumn(columnIndex);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Decides whether the geometry methods scale chart sizes by the surface's TransformScale.
        /// </summary>
        public bool Scaling
        {
            get {bool sendValue = chartForm.Scaling; GC.KeepAlive(this); return sendValue;}
            set 
            {
                if (this.Scaling != value)
                {
                    Backup(); chartForm.Scaling = value; GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Overall chart size from chartForm. It gives the far ends in get_OnLinePointH/V and the
        /// bounds of the CellSide test in GetCellAddress.
        /// </summary>
        public double Width
        {
            get {double sendValue = chartForm.Width; GC.KeepAlive(this); return sendValue;}
        }

        public double Height
        {
            get {double sendValue = chartForm.Height; GC.KeepAlive(this); return sendValue;}
        }

        /// <summary>
        /// Takes the first non-empty Style.FontName and returns null as soon as a later cell's
        /// TextSetting.FamilyName differs from it. With no cells, it returns null.
        /// </summary>
        public string FontName
        {
            get
            {
                string fontName;
                List<ChartCell> cells;
                fontName = null;
                cells    = chartForm.GetAllCells();
                foreach (ChartCell cell in cells)
                {
                    if (string.IsNullOrEmpty(fontName) == true)
                    {
                        fontName = cell.Style.FontName;
                    }
                    else
                    {
                        if (fontName != cell.Style.TextSetting.FamilyName)
                        {
                            GC.KeepAlive(this); return null;
                        }
                    }
                }
                return fontName;
            }
            // Writes the name into DefaultCellStyle and every cell's style, then recomputes
            // display text and row heights. The change test goes through the getter, so a chart
            // that reads as null counts as changed for any non-null value.
            set 
            {
                List<ChartCell> cells;
                if (this.FontName == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                chartForm.DefaultCellStyle.FontName = value;
                cells = chartForm.GetAllCells();
                foreach (ChartCell cell in cells)
                {
                    cell.Style.FontName = value;
                }
                chartForm.UpdateDisplayText();
                chartForm.UpdateRowsHeight(false);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The size shared by all cells, or 0.0 when the sizes differ or there are no cells.
        /// </summary>
        public double FontSize
        {
            get
            {
                double fontSize;
                List<ChartCell> cells;
                fontSize = 0.0;
                cells    = chartForm.GetAllCells();
                foreach (ChartCell cell in cells)
                {
                    if (fontSize == 0.0)
                    {
                        fontSize   = cell.Style.FontSize;
                    }
                    else
                    {
                        if (fontSize != cell.Style.FontSize)
                        {
                            GC.KeepAlive(this); return 0.0;
                        }
                    }
                }
                return fontSize;
            }
            set 
            {
                double inputSize;
                double marginX;
                if (this.FontSize != value)
                {
                    Backup();
                    inputSize  = value;
                    // The left and right margins follow the size: marginX is the size divided by
                    // the square root of 2, minus half the size, passed to Calc.RoundUp with 1.
                    // For size 10, the value before rounding is 7.071 - 5 = 2.071. The default
                    // style and every cell get the same three values.
                    marginX    = Calc.RoundUp((inputSize / 1.41421356) - (inputSize * 0.5), 1);
                    chartForm.DefaultCellStyle.FontSize           = inputSize;
                    chartForm.DefaultCellStyle.MarginLeft         = marginX;
                    chartForm.DefaultCellStyle.MarginRight        = marginX;
                    foreach (ChartCell cell in chartForm.GetAllCells())
                    {
                        cell.Style.FontSize                         = inputSize;
                        cell.Style.MarginLeft                       = marginX;
                        cell.Style.MarginRight                      = marginX;
                    }
                    chartForm.UpdateDisplayText();
                    chartForm.UpdateRowsHeight(false);
                    GC.KeepAlive(this);
                }
            }
        }

        public bool Background
        {
            get {return background;}
            set 
            {
                if (this.Background != value)
                {
                    Backup(); background = value;
                }
            }
        }

        /// <summary>
        /// Backup() runs only when the value changes, but the field is assigned either way.
        /// </summary>
        public bool DisableCheckModeColor
        {
            get {return disableCheckModeColor;}
            set 
            {
                if (this.DisableCheckModeColor != value)
                {
                    Backup();
                }
                disableCheckModeColor = value;
            }
        }

        /// <summary>
        /// Reads a cell's StringFormat, or an empty string when the cell is missing. The setter
        /// calls Backup() with no change check, then runs the workbook-based linkage update when
        /// HaveWorkBook() is true and the plain one otherwise.
        /// </summary>
        [IndexerName("StringFormat")]
        public string this[ChartCellAddress address]
        {
            get
            {
                ChartCell cell;
                cell = chartForm[address];
                if (cell != null)
                {
                    string sendValue = cell.StringFormat;
                    GC.KeepAlive(this); return sendValue;
                }
                GC.KeepAlive(this); return "";
            }
            set 
            {
                Backup();
                chartForm[address].StringFormat = value;
                if (HaveWorkBook()) {UpdateDataLinkAllLinkageByStringFormat();}
                else                {UpdateAllLinkageByStringFormat();}
            }
        }

        /// <summary>
        /// Cell text by row and column (the list entities override the setter to write the text
        /// back to their entities). A missing cell reads as an empty string.
        /// </summary>
        [IndexerName("StringFormat")]
        public virtual string this[int row, int column]
        {
            get
            {
                ChartCell cell = chartForm[row, column];
                GC.KeepAlive(this);
                return cell != null ? cell.Text : "";
            }
            // Unlike set_Text, the base setter writes with no change check and rebuilds neither
            // display text nor row height.
            set
            {
                Backup();
                chartForm[row, column].Text = value;
            }
        }

        /// <summary>
        /// Virtual; in the base entity, conversion is allowed only when a workbook is attached.
        /// </summary>
        public virtual bool CanToChart
        {
            get {return (HaveWorkBook());}
        }
        /// <summary>
        /// Turning fixing off calls UpdateRowsHeight to recompute the rows. Turning it on leaves
        /// the current heights as they are.
        /// </summary>
        public bool RowHeightFixed
        {
            get 
            {
                bool sendValue = chartForm.RowHeightFixed; 
                GC.KeepAlive(this); return sendValue;
            }
            set 
            {
                if (chartForm.RowHeightFixed == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                chartForm.RowHeightFixed = value;
                if (chartForm.RowHeightFixed == false)
                {
                    chartForm.UpdateRowsHeight(false);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Page and sheet data of the linked workbook, read straight from chartForm.
        /// </summary>
        public int DataLinkPageNo
        {
            get {int sendValue = chartForm.DataLinkPageNo; GC.KeepAlive(this); return sendValue;}
        }
        public int DataLinkDisplayPageNo
        {
            get {int sendValue = chartForm.DataLinkDisplayPageNo; GC.KeepAlive(this); return sendValue;}
        }
        public string DataLinkDisplaySheetName
        {
            get {string sendValue = chartForm.DataLinkDisplaySheetName; GC.KeepAlive(this); return sendValue;}
        }
        public IWorksheet DataLinkDisplayWorksheet
        {
            get {IWorksheet sendValue = chartForm.DataLinkDisplayWorksheet; GC.KeepAlive(this); return sendValue;}
        }

        /// <summary>
        /// Drawing output comes from chartForm, with the Background flag passed along.
        /// </summary>
        public virtual Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            Primitives.Primitives sendValue = chartForm.GetPrimitives(drawingSurface, background);
            GC.KeepAlive(this); return sendValue;
        }

        /// <summary>
        /// Builds a new Chart entity from this one. It copies the common members, orientation,
        /// Background and DisableCheckModeColor, then works on the clone returned by the ChartForm
        /// getter. Display text is rebuilt, the clone's WorkBook is set to null, and the form is
        /// given to the new entity.
        /// </summary>
        public virtual Chart ConvertToChartEntity(List<DbEntities> groupEntitiesList)
        {
            Chart       newInstanse;
            ChartForm   chartForm;
            List<ChartCell> chartCells;
            newInstanse = (Chart)CreateEntity(typeof(Chart));
            newInstanse.CopyCommonMember(this);
            newInstanse.Vector     = this.Vector;
            newInstanse.Normal     = this.Normal;
            newInstanse.BasePoint  = this.BasePoint;
            newInstanse.Background = this.Background;
            newInstanse.DisableCheckModeColor = this.DisableCheckModeColor;
            chartForm  = this.ChartForm;
            chartCells = chartForm.GetAllCells();
            if (chartCells != null && chartCells.Count > 0)
            {
                foreach (ChartCell chartCell in chartCells)
                {
                    // A cell with a Format gets that format applied once and then cleared; for
                    // example, Format "{0} mm" with Text "12" becomes "12 mm". Otherwise, when a
                    // workbook is attached, StringFormat is cleared.
                    if (string.IsNullOrEmpty(chartCell.Format) == false)
                    {
                        chartCell.Text   = string.Format(chartCell.Format, chartCell.Text);
                        chartCell.Format = "";
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(chartCell.StringFormat) == false && HaveWorkBook())
                        {
                            chartCell.StringFormat = "";
                        }
                    }
                }
            }
            chartForm.UpdateDisplayText();
            chartForm.WorkBook    = null;
            newInstanse.ChartForm = chartForm;
            GC.KeepAlive(this);
            return newInstanse;
        }

        /// <summary>
        /// Maps a point to the cell under it. The offset from BasePoint is projected onto Vector
        /// and onto -YVector, then multiplied by TransformScale when Scaling is on, the reverse of
        /// the division used when drawing. The first column and first row whose running total
        /// passes the local coordinate are chosen. Example: widths 10, 20, 30 and localX 25 give
        /// column 1.
        /// </summary>
        public ChartCellAddress GetCellAddress(Math.Point point, IDrawingSurface drawingSurface, ref CellSide cellSide)
        {
            int i;
            int j;
            ChartCellAddress address;
            double height, width, localY, localX, scale;
            scale = 1.0;
            if (chartForm.Scaling == true && drawingSurface != null)
            {
                if (drawingSurface.TransformScale != 0.0)
                {
                    scale = drawingSurface.TransformScale;
                }
            }
            Math.Point vector = this.Vector;
            Math.Point basePoint = this.BasePoint;
            Math.Point yVector;
            localX      = (point - basePoint).ComponentsOfVector(vector) * scale;
            yVector     = -YVector; basePoint = this.BasePoint;
            localY      = (point - basePoint).ComponentsOfVector(yVector) * scale;
            address     = new ChartCellAddress();
            width       = 0.0;
            i = 0;
            // With positive widths, a point before the start lands in index 0. A point past the
            // last column or row leaves that index as a new ChartCellAddress has it.
            if (0 < chartForm.Columns.Count)
            {
                do
                {
                    width = chartForm.Columns.get_Width(i) + width;
                    if (localX < width)
                    {
                        address.ColumnIndex = i; break;
                    }
                    i++;
                } while (i < chartForm.Columns.Count);
            }
            height = 0.0;
            j      = 0;
            if (0 < chartForm.Rows.Count)
            {
                do
                {
                    height = chartForm.Rows.get_Height(j) + height;
                    if (localY < height)
                    {
                        address.RowIndex = j; break;
                    }
                    j++;
                } while (j < chartForm.Rows.Count);
            }
            // A hidden cell is redirected to the address of its Joint cell, the cell whose
            // JointedWidth and JointedHeight GetCellArea uses.
            if (chartForm[address] != null)
            {
                if (chartForm[address].IsHide() == true)
                {
                    address = chartForm[address].Joint.Address;
                }
            }
            // Sorts the point into nine regions against the outline 0..Width by 0..Height. localX
            // picks left, inside or right, and localY picks top, inside or bottom; a point below
            // and right of the chart, for example, gives BottomRight. Points exactly on the border
            // count as inside.
            cellSide = CellSide.Non;
            if (localX < 0.0)
            {
                if (localY < 0.0)
                {
                    cellSide = CellSide.TopLeft;
                }
                else if (localY <= chartForm.Height)
                {
                    cellSide = CellSide.Left;
                }
                else
                {
                    cellSide = CellSide.BottomLeft;
                }
            }
            else if (localX <= chartForm.Width)
            {
                if (localY < 0.0)
                {
                    cellSide = CellSide.Top;
                }
                else if (localY <= chartForm.Height)
                {
                    cellSide = CellSide.Inside;
                }
                else
                {
                    cellSide = CellSide.Bottom;
                }
            }
            else
            {
                if (localY < 0.0)
                {
                    cellSide = CellSide.TopRight;
                }
                else if (localY <= chartForm.Height)
                {
                    cellSide = CellSide.Right;
                }
                else
                {
                    cellSide = CellSide.BottomRight;
                }
            }
            GC.KeepAlive(this);
            return address;
        }

        /// <summary>
        /// Same mapping as the overload above, without the CellSide classification. A change to one
        /// overload's mapping needs the same change in the other.
        /// </summary>
        public ChartCellAddress GetCellAddress(Math.Point point, IDrawingSurface drawingSurface)
        {
            int i;
            int j;
            ChartCellAddress addresso;
            double height, width, localX, localY, scale;
            scale = 1.0;
            if (chartForm.Scaling == true && drawingSurface != null)
            {
                if (drawingSurface.TransformScale != 0.0)
                {
                    scale = drawingSurface.TransformScale;
                }
            }
            Math.Point vector = this.Vector;
            Math.Point basePoint = this.BasePoint;
            Math.Point yVector;
            localX     = (point - basePoint).ComponentsOfVector(vector) * scale;
            yVector    = -YVector; basePoint = this.BasePoint;
            localY     = (point - basePoint).ComponentsOfVector(yVector) * scale;
            addresso   = new ChartCellAddress();
            width      = 0.0;
            i = 0;
            if (0 < chartForm.Columns.Count)
            {
                do
                {
                    width = chartForm.Columns.get_Width(i) + width;
                    if (localX < width)
                    {
                        addresso.ColumnIndex = i; break;
                    }
                    i++;
                } while (i < chartForm.Columns.Count);
            }
            height = 0.0;
            j      = 0;
            if (0 < chartForm.Rows.Count)
            {
                do
                {
                    height = chartForm.Rows.get_Height(j) + height;
                    if (localY < height)
                    {
                        addresso.RowIndex = j; break;
                    }
                    j++;
                } while (j < chartForm.Rows.Count);
            }
            if (chartForm[addresso] != null)
            {
                if (chartForm[addresso].IsHide() == true)
                {
                    addresso = chartForm[addresso].Joint.Address;
                }
            }
            GC.KeepAlive(this);
            return addresso;
        }
        /// <summary>
        /// Returns the oriented rectangle of the cell at address, using the Joint cell's jointed
        /// size when the cell is hidden. The center is BasePoint, moved along Vector by the earlier
        /// column widths plus half the width, and against YVector by the earlier row heights plus
        /// half the height. Example at scale 1: widths 10 and 20, column 1 with jointed width 20
        /// gives posX 10 and a center 20 along Vector.
        /// </summary>
        public Math.Rectangle GetCellArea(ChartCellAddress address, IDrawingSurface drawingSurface)
        {
            int    i, j;
            double height, width, posX, posY, scale;
            Math.Rectangle rectangle;
            scale = 1.0;
            if (chartForm.Scaling == true && drawingSurface != null)
            {
                if (drawingSurface.TransformScale != 0.0)
                {
                    scale = 1.0 / drawingSurface.TransformScale;
                }
            }
            rectangle = new Math.Rectangle();
            // A missing cell gives a default Rectangle.
            if (chartForm[address] == null)
            {
                GC.KeepAlive(this);
                return rectangle;
            }
            if (chartForm[address].IsHide())
            {
                address = chartForm[address].Joint.Address;
            }
            Math.Point normal = this.Normal;
            rectangle.Normal = normal;
            Math.Point vector = this.Vector;
            rectangle.Vector = vector;
            rectangle.Width  = chartForm[address].JointedWidth * scale;
            height           = chartForm[address].JointedHeight * scale;
            rectangle.Height = height;
            posX = 0.0;
            j    = 0;
            // Offsets of the cell's top-left corner; index 0 leaves each at 0.
            if (0 < address.ColumnIndex)
            {
                do
                {
                    posX = chartForm.Columns.get_Width(j) + posX;
                    j++;
                } while (j < address.ColumnIndex);
            }
            posY = 0.0;
            i    = 0;
            if (0 < address.RowIndex)
            {
                do
                {
                    posY = chartForm.Rows.get_Height(i) + posY;
                    i++;
                } while (i < address.RowIndex);
            }
            Math.Point yVector = this.YVector;
            // The width and height are already scaled and posX and posY are scaled here, so every
            // term of the center is in drawing units.
            yVector = yVector * (posY * scale + height * 0.5);
            vector  = this.Vector * (rectangle.Width * 0.5 + posX * scale);
            Math.Point bp    = this.BasePoint;
            normal = bp + vector - yVector;
            rectangle.Center = normal;
            GC.KeepAlive(this);
            return rectangle;
        }

        /// <summary>
        /// Picks the row boundary nearest the point, as the index for an inserted row. Within the
        /// row holding localY, the nearer of its top (i) and bottom (i + 1) wins, and a tie goes to
        /// the bottom. Example: with two rows of height 10, localY 13 gives 1 and localY 17 gives
        /// 2.
        /// </summary>
        public int GetInsertRowIndex(Math.Point point, IDrawingSurface drawingSurface)
        {
            int i;
            int rowIndex;
            double height, localY, scale, oldHeight;
            scale = 1.0;
            if (chartForm.Scaling == true && drawingSurface != null)
            {
                if (drawingSurface.TransformScale != 0.0)
                    {scale = drawingSurface.TransformScale;}
            }
            Math.Point yVector = -YVector;
            Math.Point bp      = this.BasePoint;
            localY        = (point - bp).ComponentsOfVector(yVector) * scale;
            // Starts at Rows.Count, so a point below every row gives the end index. With positive
            // heights, a point above the top gives 0.
            rowIndex      = chartForm.Rows.Count;
            height        = 0.0;
            i             = 0;
            if (0 < chartForm.Rows.Count)
            {
                do
                {
                    oldHeight = height;
                    height    = chartForm.Rows.get_Height(i) + height;
                    if (localY < height)
                    {
                        if (localY - oldHeight < height - localY)
                        {
                            rowIndex = i;
                        }
                        else
                        {
                            rowIndex = i + 1;
                        }
                        break;
                    }
                    i++;
                } while (i < chartForm.Rows.Count);
            }
            GC.KeepAlive(this);
            return rowIndex;
        }

        /// <summary>
        /// Column counterpart along Vector: the nearer of the left (i) and right (i + 1) edges of
        /// the column holding localX. A point past the right edge gives Columns.Count.
        /// </summary>
        public int GetInsertColumnIndex(Math.Point point, IDrawingSurface drawingSurface)
        {
            int i;
            int columnIndex;
            double width, localX, scale, oldWidth;
            scale = 1.0;
            if (chartForm.Scaling == true && drawingSurface != null)
            {
                if (drawingSurface.TransformScale != 0.0)
                {
                    scale = drawingSurface.TransformScale;
                }
            }
            Math.Point vector = this.Vector;
            Math.Point bp     = this.BasePoint;
            localX       = (point - bp).ComponentsOfVector(vector) * scale;
            columnIndex  = chartForm.Columns.Count;
            width        = 0.0;
            i            = 0;
            if (0 < chartForm.Columns.Count)
            {
                do
                {
                    oldWidth = width;
                    width    = chartForm.Columns.get_Width(i) + width;
                    if (localX < width)
                    {
                        if (localX - oldWidth < width - localX)
                        {
                            columnIndex = i;
                        }
                        else
                        {
                            columnIndex = i + 1;
                        }
                        break;
                    }
                    i++;
                } while (i < chartForm.Columns.Count);
            }
            GC.KeepAlive(this);
            return columnIndex;
        }
    }
}
