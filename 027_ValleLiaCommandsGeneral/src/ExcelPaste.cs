/*
 * Pastes spreadsheet data from the clipboard as a Chart entity placed at a point the user picks.
 * OnStart loads the clipboard into excelXml once. While the pointer moves, CreateChart builds the
 * chart on its first call, filling cells, styles, column widths, row heights and merged cells;
 * later calls only move and reorient it. Picking a point validates the chart, then flushes or
 * cancels it, and resets entity so the next pick builds a new chart. SetStyle turns an Excel style
 * ID into a chart cell style, and GetXmlStyle resolves each part of that style separately through
 * the parent chain in IDTreeDict.
 */
namespace ValleLia.Commands.General;

using Commands;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Application = ValleLia.Application;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

public class ExcelPaste : Command
{

    /// <summary>
    /// Predicate that GetXmlStyle uses to test whether a style defines one part, such as borders or
    /// font; the return value is marshalled as a single byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private delegate bool ExistStyleHandler(ExcelXmlStyle excelStyle);
    //--------------------------------------------------
    private SelectPoint selectPoint;
    private TextCreatePanelFormat1 panelFormat;

    /// <summary>
    /// Chart shown while the pointer moves; null means the next CreateChart call builds a new chart
    /// from excelXml.
    /// </summary>
    private Chart entity;

    /// <summary>
    /// Created in OnInitialize and filled from the clipboard in OnStart, then read by every
    /// CreateChart and GetXmlStyle call.
    /// </summary>
    private ExcelXmlSpreadsheet excelXml;
    /// <summary>
    /// Set in CreateChart before any cell style is applied and read by SetStyle to turn indents
    /// into margins: indent 2 at size 11 adds 2 × 11 × 0.3527 = 7.76.
    /// </summary>
    private double defaultFontSize;
    //--------------------------------------------------
    private const string LayerInitialKey = "図形\\表\\";
    public ExcelPaste()
    {
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
        selectEntity.Clear();
        this.AddLayerPanel(LayerPanelValueType.Normal, LayerInitialKey);
        this.AddDesignPanel(DesignPanelValueType.Text1, true, true, true, false, true);
        this.excelXml = new ExcelXmlSpreadsheet();
        var selectPoint1 = new SelectPoint();
        selectPoint = selectPoint1;
        selectPoint1.CheckLayerAndBaseFloor = true;
        return true;
    }
    public override void OnStart()
    {
        // fileName stays null unless the "ExcelPaste" debug flag is set, in which case a fixed
        // name in the temporary directory is passed to LoadFromClipboard.
        string fileName = null;
        if (Application.get_Debug("ExcelPaste"))
        {
            var debugFileName = "ExcelPaste.xml";
            fileName = Application.Directories.Temporary + debugFileName;
        }
        // If loading fails, the command shows an error and ends before SelectItem is assigned, so
        // no point picking starts.
        if (!this.excelXml.LoadFromClipboard(fileName))
        {
            Application.Message.Error("クリップボードからExcelのデータを読み込むことができませんでした。");
            this.CommandEnd();
            return;
        }
        // Point picking begins only after the clipboard data has loaded.
        base.OperationMessage = "表を貼り付ける位置を指定します";
        base.SelectItem = selectPoint;
        this.SetLayerInitial(LayerInitialKey);
    }
    public override void OnEnd()
    {
        this.selectPoint.Clear();
        GC.KeepAlive(this);
    }
    /// <summary>
    /// A mode change discards the preview chart, so the next pointer move rebuilds it from scratch.
    /// </summary>
    public override void OnModeChanged()
    {
        this.selectPoint.Clear();
        if ((object)this.entity != null)
        {
            this.CancelUpdateEntities();
            this.entity = null;
            this.Invalidate();
        }
    }
    public override void OnEnter()
    {
        // Enter ends the command; charts already flushed stay in place.
        CommandEnd();
    }
    public override void OnEnterStatus(CommandStatus status)
    {
        status.Enabled = true;
        GC.KeepAlive(this);
    }
    /// <summary>
    /// The preview reference is dropped first. With at least one flushed paste, the last paste is
    /// undone; otherwise the command ends.
    /// </summary>
    public override void OnBack()
    {
        this.entity = null;
        if (base.FlushCount > 0)
            base.Undo();
        else
            this.CommandEnd();
    }
    public override void OnBackStatus(CommandStatus status)
    {
        status.Enabled = true;
        GC.KeepAlive(this);
    }
    public override void OnMovePoint(SelectedPoint tempItem)
    {
        // On the first move the full table is built; later moves only reposition the same chart.
        this.CreateChart(tempItem);
        this.Invalidate();
    }
    public override void OnLeavePoint()
    {
        if ((object)this.entity != null)
        {
            this.CancelUpdateEntities();
            this.entity = null;
            this.Invalidate();
        }
    }
    /// <summary>
    /// A picked point places the chart. CheckParameters either approves the chart, which is then
    /// flushed, or fills the collection with messages, which are shown before the changes are
    /// cancelled. Clearing entity and the picks afterwards lets another copy be pasted.
    /// </summary>
    public override void OnSelectChangedPoint()
    {
        if (this.selectPoint.Count >= 1)
        {
            var selectedPoint1 = this.selectPoint[0];
            this.CreateChart(selectedPoint1);
            StringCollection stringCollection1 = new StringCollection();
            if (this.entity.CheckParameters(stringCollection1))
                this.FlushUpdateEntities();
            else
            {
                Application.Message.Error(stringCollection1);
                this.CancelUpdateEntities();
            }
            this.Invalidate();
            this.entity = null;
            this.selectPoint.Clear();
        }
        else
        {
            if ((object)this.entity != null)
            {
                this.CancelUpdateEntities();
                this.entity = null;
                this.Invalidate();
            }
        }
    }
    public override void OnShownContextForm(ContextForm contextForm)
    {
    }
    /// <summary>
    /// Builds or repositions the chart at p1. Table contents come from excelXml only when a new
    /// entity is created, so pointer moves stay cheap.
    /// </summary>
    private void CreateChart(SelectedPoint p1)
    {
        // exists is true when the existing entity is reused, which skips the table build further
        // down.
        bool exists = true;
        if ((object)this.entity == null)
        {
            this.entity = (Chart)CreateEntity(typeof(Chart));
            exists = false;
        }
        var viewport = p1.Viewport;
        var layout = p1.Layout;
        this.entity.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode);
        this.entity.LayerID = base.GetLayerID();
        var viewport1 = p1.Viewport;
        // Without a viewport, the chart is laid out along the X axis with a Z normal.
        if ((object)viewport1 != null)
        {
            var vector1 = p1.Viewport.Vector;
            this.entity.Vector = vector1;
            var normal1 = p1.Viewport.Normal;
            this.entity.Normal = normal1;
        }
        else
        {
            var vector2 = Point.XVector;
            this.entity.Vector = vector2;
            var point = Point.ZVector;
            this.entity.Normal = point;
        }
        this.entity.BasePoint = p1.Point;
        // Reused charts return here, so cells, styles and sizes are built once per entity.
        if (exists)
        {
            GC.KeepAlive(this);
            return;
        }
        var chartForm = this.entity.ChartForm;
        chartForm.Scaling = true;
        // Fallback text setting for cells, partly overridden by the Default style when one is
        // present.
        Setting setting1 = default(Setting);
        setting1.Bold = false;
        setting1.Italic = false;
        setting1.FamilyName = "ＭＳ Ｐゴシック";
        setting1.LineSpace = 0.0;
        setting1.Magnification = 1.0;
        setting1.Size = 3.9;
        setting1.Space = 0.0;
        setting1.Position = Alignment.Center;
        chartForm.DefaultCellStyle.TextSetting = setting1;
        chartForm.DefaultCellStyle.AutoBreak = false;
        var rows = this.excelXml.Rows;
        // The chart is sized to the row count × ColumnCount; merges reaching past that size add
        // rows or columns later.
        chartForm.CreateChart(rows.Count, this.excelXml.ColumnCount);
        List<ChartCellJoint> joints = new List<ChartCellJoint>();
        chartForm.DefaultCellStyle.ClearBorder();
        // 11.0 stays in place when there is no Default style, no font in it, or a size of zero or
        // less.
        this.defaultFontSize = 11.0;
        if (this.excelXml.Styles.ContainsKey("Default"))
        {
            chartForm.DefaultCellStyle.MarginBottom = 0.5;
            chartForm.DefaultCellStyle.MarginTop = 0.5;
            chartForm.DefaultCellStyle.MarginLeft = 0.5;
            chartForm.DefaultCellStyle.MarginRight = 0.5;
            var defaultStyleID = "Default";
            // This call runs before defaultFontSize is read on the next line, so any indent in the
            // Default style is scaled by 11.0. isString true gives left alignment when the style
            // has no alignment part.
            this.SetStyle(defaultStyleID, chartForm.DefaultCellStyle, true);
            if (this.excelXml.Styles[defaultStyleID].Font is not null)
                this.defaultFontSize = this.excelXml.Styles["Default"].Font.Size;
            if (this.defaultFontSize <= 0.0)
                this.defaultFontSize = 11.0;
        }
        var rowIndex = 0;
        // The guarded do-while runs once per row. Null rows and null cells are skipped and keep
        // only the default style.
        if (0 < this.excelXml.Rows.Count)
        {
            do
            {
                if ((object)this.excelXml.Rows[rowIndex] != null)
                {
                    var columnIndex = 0;
                    if (0 < this.excelXml.Rows[rowIndex].Cells.Count)
                    {
                        do
                        {
                            var cell = this.excelXml.Rows[rowIndex].Cells[columnIndex];
                            if (cell is not null)
                            {
                                string stringData = cell.StringData;
                                chartForm.get_Cells(rowIndex, columnIndex).Text = stringData;
                                // A merge becomes a joint of (MergeDown+1) rows × (MergeAcross+1)
                                // columns. For example, MergeDown 1 and MergeAcross 2 at (3,0)
                                // span 2 rows and 3 columns. Joints are applied only after sizes
                                // are set.
                                if (cell.MergeAcross != 0 || cell.MergeDown != 0)
                                {
                                    var address1 = new ChartCellAddress(rowIndex, columnIndex);
                                    joints.Add(new ChartCellJoint(address1, cell.MergeDown + 1, cell.MergeAcross + 1));
                                }
                                // A cell whose style ID is not in Styles still gets its own style:
                                // strings are aligned left and all other values right.
                                var cellStyleID = this.excelXml.GetCellStyleID(rowIndex, columnIndex);
                                if (this.excelXml.Styles.ContainsKey(cellStyleID))
                                {
                                    chartForm.get_Cells(rowIndex, columnIndex).CreateStyle();
                                    var isString = cell.IsString;
                                    this.SetStyle(cellStyleID, chartForm.get_Cells(rowIndex, columnIndex).Style, isString);
                                }
                                else
                                {
                                    chartForm.get_Cells(rowIndex, columnIndex).CreateStyle();
                                    var textSetting1 = chartForm.get_Cells(rowIndex, columnIndex).Style.TextSetting;
                                    var position1 = cell.IsString ? Alignment.Left : Alignment.Right;
                                    textSetting1.Position = position1;
                                    chartForm.get_Cells(rowIndex, columnIndex).Style.TextSetting = textSetting1;
                                }
                            }
                            columnIndex = columnIndex + 1;
                        }
                        while (columnIndex < this.excelXml.Rows[rowIndex].Cells.Count);
                    }
                }
                rowIndex = rowIndex + 1;
            }
            while (rowIndex < this.excelXml.Rows.Count);
        }
        // The default width is scaled by 0.3527, so 48 becomes 16.93; zero falls back to 20.
        var defaultWidth = this.excelXml.DefaultColumnWidth * 0.3527;
        if (defaultWidth == 0.0)
            defaultWidth = 20.0;
        var column = 0;
        if (0 < chartForm.Columns.Count)
        {
            do
            {
                // A column gets its own width only when excelXml.Columns has a non-null entry with
                // a positive width; columns past the end of that list use the default.
                if (column < this.excelXml.Columns.Count && (object)this.excelXml.Columns[column] != null && this.excelXml.Columns[column].Width > 0.0)
                {
                    double width = this.excelXml.Columns[column].Width * 0.3527;
                    chartForm.Columns.set_Width(column, width);
                }
                else
                    chartForm.Columns.set_Width(column, defaultWidth);
                column = column + 1;
            }
            while (column < chartForm.Columns.Count);
        }
        var row = 0;
        // Only positive heights are set; other rows keep the chart's height. Indexing
        // excelXml.Rows by chart row holds here because rows are added only in the joint step
        // below.
        if (0 < chartForm.Rows.Count)
        {
            do
            {
                if ((object)this.excelXml.Rows[row] != null && this.excelXml.Rows[row].Height > 0.0)
                {
                    double height = this.excelXml.Rows[row].Height * 0.3527;
                    chartForm.Rows.set_Height(row, height);
                }
                row = row + 1;
            }
            while (row < chartForm.Rows.Count);
        }
        // Before joining, the chart is grown to fit each joint. A joint at row 3 with RowCount 2
        // needs rowEnd 5, so a 4-row chart gets one AddRow; columns are grown the same way.
        var jointIndex = 0;
        if (0 < joints.Count)
        {
            do
            {
                var chartCellAddress1 = joints[jointIndex].Address;
                int rowEnd = joints[jointIndex].RowCount + chartCellAddress1.RowIndex;
                if (chartForm.Rows.Count < rowEnd)
                {
                    do
                    {
                        chartForm.AddRow();
                        chartCellAddress1 = joints[jointIndex].Address;
                        rowEnd = joints[jointIndex].RowCount + chartCellAddress1.RowIndex;
                    }
                    while (chartForm.Rows.Count < rowEnd);
                }
                var chartCellAddress2 = joints[jointIndex].Address;
                int columnEnd = joints[jointIndex].ColumnCount + chartCellAddress2.ColumnIndex;
                if (chartForm.Columns.Count < columnEnd)
                {
                    do
                    {
                        chartForm.AddColumn();
                        chartCellAddress2 = joints[jointIndex].Address;
                        columnEnd = joints[jointIndex].ColumnCount + chartCellAddress2.ColumnIndex;
                    }
                    while (chartForm.Columns.Count < columnEnd);
                }
                var chartCellAddress3 = joints[jointIndex].Address;
                chartForm.JointCells(chartCellAddress3, joints[jointIndex].RowCount, joints[jointIndex].ColumnCount, false);
            }
            while (++jointIndex < joints.Count);
        }
        // After all joints exist, the display text and row heights are recomputed.
        chartForm.CenterAcrossSelectionToJointCells();
        chartForm.UpdateDisplayText();
        chartForm.UpdateRowsHeight(false);
        // Assigns the built form back to the entity.
        this.entity.ChartForm = chartForm;
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Each part (borders, interior, alignment, font) is looked up separately, so a style can take
    /// borders from a parent and its font from itself.
    /// </summary>
    private void SetStyle(string styleID, ChartCellStyle chartStyle, [MarshalAs(UnmanagedType.U1)] bool isString)
    {
        ExcelXmlStyle xmlBorderStyle = GetXmlStyle(styleID, ExistBordersStyle);
        if (xmlBorderStyle is not null)
        {
            // The resolved borders replace any existing ones; each border key is converted to
            // ChartBorderType by name, and pen pattern and width numbers are copied.
            chartStyle.ClearBorder();
            var enumerator1 = xmlBorderStyle.Borders.Keys.GetEnumerator();
            if (enumerator1.MoveNext())
            {
                do
                {
                    var borderKey = enumerator1.Current;
                    var lineStyle = new ChartLineStyle();
                    lineStyle.PenPatternNo = xmlBorderStyle.Borders[borderKey].PenPatternNo;
                    lineStyle.PenWidthNo = xmlBorderStyle.Borders[borderKey].PenWidthNo;
                    chartStyle.SetBorder(StringConvert.ToEnum<ChartBorderType>(borderKey), lineStyle);
                }
                while (enumerator1.MoveNext());
            }
        }
        var xmlInteriorStyle = this.GetXmlStyle(styleID, ExistInteriorStyle);
        // Fill is set only when the interior has a color; RGB is mapped to the nearest palette
        // index.
        if (xmlInteriorStyle is not null && xmlInteriorStyle.Interior.HaveColor)
        {
            var color = xmlInteriorStyle.Interior.Color;
            var red = color.R;
            color = xmlInteriorStyle.Interior.Color;
            var green = color.G;
            color = xmlInteriorStyle.Interior.Color;
            var blue = color.B;
            chartStyle.BackgroundColorNo = (short)Application.Colors.NearIndexOf(red, green, blue);
        }
        var xmlAlignmentStyle = this.GetXmlStyle(styleID, ExistAlignmentStyle);
        if (xmlAlignmentStyle is not null)
        {
            var setting1 = chartStyle.TextSetting;
            setting1.Position = StringConvert.ToEnum<Alignment>(xmlAlignmentStyle.Alignment.AlignmentText);
            setting1.Vertical = xmlAlignmentStyle.Alignment.VerticalText;
            chartStyle.TextSetting = setting1;
            // For vertical text, an indent adds margin along the text: both ends when distributed,
            // otherwise bottom if AlignmentText contains "Bottom", else top. Indent 1 at size 11
            // adds 3.88.
            if (setting1.Vertical)
            {
                if (xmlAlignmentStyle.Alignment.Indent > 0)
                {
                    if (xmlAlignmentStyle.Alignment.IsDistributedVertical())
                    {
                        double bottomMargin = xmlAlignmentStyle.Alignment.Indent * (this.defaultFontSize * 0.3527);
                        chartStyle.MarginBottom += bottomMargin;
                        double topMargin = xmlAlignmentStyle.Alignment.Indent * (this.defaultFontSize * 0.3527);
                        chartStyle.MarginTop += topMargin;
                    }
                    else
                    {
                        var bottomText = "Bottom";
                        if (xmlAlignmentStyle.Alignment.AlignmentText.Contains(bottomText))
                        {
                            double bottomMargin = xmlAlignmentStyle.Alignment.Indent * (this.defaultFontSize * 0.3527);
                            chartStyle.MarginBottom += bottomMargin;
                        }
                        else
                        {
                            double topMargin = xmlAlignmentStyle.Alignment.Indent * (this.defaultFontSize * 0.3527);
                            chartStyle.MarginTop += topMargin;
                        }
                    }
                }
            }
            else
            {
                // For horizontal text the same rule applies: both sides when distributed,
                // otherwise right if AlignmentText contains "Right", else left.
                var xmlAlignment = xmlAlignmentStyle.Alignment;
                if (xmlAlignment.Indent > 0)
                {
                    if (xmlAlignment.IsDistributedHorizontal())
                    {
                        double rightMargin = xmlAlignmentStyle.Alignment.Indent * (this.defaultFontSize * 0.3527);
                        chartStyle.MarginRight += rightMargin;
                        double leftMargin = xmlAlignmentStyle.Alignment.Indent * (this.defaultFontSize * 0.3527);
                        chartStyle.MarginLeft += leftMargin;
                    }
                    else
                    {
                        var rightText = "Right";
                        if (xmlAlignmentStyle.Alignment.AlignmentText.Contains(rightText))
                        {
                            double rightMargin = xmlAlignmentStyle.Alignment.Indent * (this.defaultFontSize * 0.3527);
                            chartStyle.MarginRight += rightMargin;
                        }
                        else
                        {
                            double leftMargin = xmlAlignmentStyle.Alignment.Indent * (this.defaultFontSize * 0.3527);
                            chartStyle.MarginLeft += leftMargin;
                        }
                    }
                }
            }
            // ShrinkToFit and WrapText are copied for every style that has an alignment part.
            chartStyle.ShrinkToFit = xmlAlignmentStyle.Alignment.ShrinkToFit;
            chartStyle.AutoBreak = xmlAlignmentStyle.Alignment.WrapText;
            // The horizontal chart alignment is set only for distributed or center-across styles;
            // the vertical one only for distributed styles.
            if (xmlAlignmentStyle.Alignment.IsDistributedHorizontal() || xmlAlignmentStyle.Alignment.IsCenterAcrossSelection())
            {
                var horizontalAlignment1 = StringConvert.ToEnum<ChartAlignmentType>(xmlAlignmentStyle.Alignment.Horizontal);
                chartStyle.AlignmentHorizontal = horizontalAlignment1;
            }
            if (xmlAlignmentStyle.Alignment.IsDistributedVertical())
            {
                var verticalAlignment1 = StringConvert.ToEnum<ChartAlignmentType>(xmlAlignmentStyle.Alignment.Vertical);
                chartStyle.AlignmentVertical = verticalAlignment1;
            }
        }
        else
        {
            // A style with no alignment in its chain aligns strings left and other values right.
            var textSetting2 = chartStyle.TextSetting;
            var alignment = isString ? Alignment.Left : Alignment.Right;
            textSetting2.Position = alignment;
            chartStyle.TextSetting = textSetting2;
        }
        // Font family, bold and italic always come from the resolved font. The size changes only
        // when SizeMM is non-zero, so a zero keeps the previous size. Text color maps to the
        // nearest palette index.
        var xmlFontStyle = this.GetXmlStyle(styleID, ExistFontStyle);
        if (xmlFontStyle is not null)
        {
            var textSetting3 = chartStyle.TextSetting;
            var excelXmlFont = xmlFontStyle.Font;
            textSetting3.FamilyName = excelXmlFont.FontName;
            if (xmlFontStyle.Font.SizeMM != 0.0)
                textSetting3.Size = xmlFontStyle.Font.SizeMM;
            var excelXmlFont2 = xmlFontStyle.Font;
            textSetting3.Bold = excelXmlFont2.Bold;
            var excelXmlFont3 = xmlFontStyle.Font;
            textSetting3.Italic = excelXmlFont3.Italic;
            chartStyle.TextSetting = textSetting3;
            var excelXmlFont4 = xmlFontStyle.Font;
            var red = excelXmlFont4.Color.R;
            var excelXmlFont5 = xmlFontStyle.Font;
            var green = excelXmlFont5.Color.G;
            var excelXmlFont6 = xmlFontStyle.Font;
            var blue = excelXmlFont6.Color.B;
            chartStyle.TextColorNo = (short)Application.Colors.NearIndexOf(red, green, blue);
        }
        GC.KeepAlive(this);
    }
    /// <summary>
    /// True when the style lists at least one border.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool ExistBordersStyle(ExcelXmlStyle excelStyle)
    {
        var exists = excelStyle.Borders.Count > 0;
        GC.KeepAlive(this);
        return exists;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private bool ExistInteriorStyle(ExcelXmlStyle excelStyle)
    {
        return excelStyle.Interior is not null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    private bool ExistAlignmentStyle(ExcelXmlStyle excelStyle)
    {
        return excelStyle.Alignment is not null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    private bool ExistFontStyle(ExcelXmlStyle excelStyle)
    {
        return excelStyle.Font is not null;
    }
    /// <summary>
    /// Walks from styleID toward its parents until a style passes existStyleHandler. For example,
    /// if "s21" has no font and IDTreeDict maps it to "Default", which does, the Default style is
    /// returned. Returns null when the ID is empty, missing from Styles, or has no parent entry.
    /// </summary>
    private ExcelXmlStyle GetXmlStyle(string styleID, ExistStyleHandler existStyleHandler)
    {
        if (!string.IsNullOrEmpty(styleID))
        {
            do
            {
                if (!this.excelXml.Styles.ContainsKey(styleID))
                    break;
                var excelXmlStyle1 = this.excelXml.Styles[styleID];
                if (existStyleHandler(excelXmlStyle1))
                    return excelXmlStyle1;
                if (!this.excelXml.IDTreeDict.ContainsKey(styleID))
                    break;
                styleID = this.excelXml.IDTreeDict[styleID];
            }
            while (!string.IsNullOrEmpty(styleID));
        }
        GC.KeepAlive(this);
        return null;
    }
}
