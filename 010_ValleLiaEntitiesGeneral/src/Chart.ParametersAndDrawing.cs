/*
 * Chart is a table entity laid out by its chartForm, a grid of rows and columns with a Width,
 * Height and a Scaling flag. SetParameter changes named settings, and GetPropertyIDs,
 * GetPropertyState and GetParameterNamesOfParameterLink tell the property UI which of them exist
 * and whether they can be edited. ReplacedEntityID rewrites entity IDs stored inside each cell's
 * StringFormat. The remaining methods build geometry for drawing, snapping, handles, hidden-line
 * and shading output from BasePoint, Vector (the row direction) and YVector (rows run along
 * −YVector). When chartForm.Scaling is set, most of them multiply lengths by 1 / TransformScale so
 * the grid keeps a fixed size on screen.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Rectangle = ValleLia.Primitives.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    public partial class Chart : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyOnAxis, IDeleteRange, IModifyRectangleVertex, ICopyToClipboard, IChart
    {
        /// <summary>
        /// Sets one setting by name and returns true if the base class or this class handled it,
        /// false otherwise. The names here are bare ("Size", "ScaleX"), unlike the prefixed
        /// property IDs listed below. Branches that change layout (font, size, row height, column
        /// width, scale, fixed row height) read the symbol-list and data-link cell data before
        /// assigning the new value. They then pass that data to UpdateDesignSymbol and
        /// ModifyDataLinkPictures afterwards, so the order read, assign, update must be kept.
        /// </summary>
        public override bool SetParameter(string name, string value)
        {

            // The base class gets the first chance. A name it accepts never reaches the
            // chart-specific branches below.
            if (base.SetParameter(name, value))
            {
                return true;
            }
            // These two lists are assigned only in the layout-affecting branches, and each of
            // those branches fills both before using them.
            SymbolListEditCellDataList symbolDataList;
            DataLinkCellDataList dataLinkCellDataList;
            if (name == "PaperModel")
            {
                this.PaperModel = StringConvert.ToBoolean(value);
            }
            else if (name == "PenColor")
            {
                this.PenColor = StringConvert.ToInt16(value);
            }
            else if (name == "PenWidth")
            {
                this.PenWidth = StringConvert.ToInt16(value);
            }
            else if (name == "PenPattern")
            {
                this.PenPattern = StringConvert.ToInt16(value);
            }
            else if (name == "CGColor")
            {
                this.CGColor = StringConvert.ToUInt32(value);
            }
            else if (name == "FontName")
            {
                // Read before FontName changes, so the lists describe the cells as they were under
                // the old font.
                symbolDataList = GetSymbolListEditCellDataList();
                dataLinkCellDataList = GetDataLinkCellData();
                this.FontName = value;
                UpdateDesignSymbol(symbolDataList);
                ModifyDataLinkPictures(dataLinkCellDataList);
            }
            else if (name == "Size")
            {
                symbolDataList = GetSymbolListEditCellDataList();
                dataLinkCellDataList = GetDataLinkCellData();
                // "Size" maps to FontSize, the text size, not the chart's extent.
                this.FontSize = StringConvert.ToDouble(value);
                UpdateDesignSymbol(symbolDataList);
                ModifyDataLinkPictures(dataLinkCellDataList);
            }
            else if (name == "RowHeight")
            {
                symbolDataList = GetSymbolListEditCellDataList();
                dataLinkCellDataList = GetDataLinkCellData();
                this.RowHeight = StringConvert.ToDouble(value);
                UpdateDesignSymbol(symbolDataList);
                ModifyDataLinkPictures(dataLinkCellDataList);
            }
            else if (name == "ColumnWidth")
            {
                symbolDataList = GetSymbolListEditCellDataList();
                dataLinkCellDataList = GetDataLinkCellData();
                this.ColumnWidth = StringConvert.ToDouble(value);
                UpdateDesignSymbol(symbolDataList);
                ModifyDataLinkPictures(dataLinkCellDataList);
            }
            else if (name == "Background")
            {
                this.Background = StringConvert.ToBoolean(value);
            }
            else if (name == "ScaleX")
            {
                // Backup is taken only for the scale branches. All other branches change the value
                // without it.
                this.Backup();
                symbolDataList = GetSymbolListEditCellDataList();
                dataLinkCellDataList = GetDataLinkCellData();
                // The scale is held by chartForm, not by a field of the entity itself.
                this.chartForm.SetDisplayScaleX(StringConvert.ToDouble(value));
                UpdateDesignSymbol(symbolDataList);
                ModifyDataLinkPictures(dataLinkCellDataList);
                // Grouped entities move only when a workbook is attached, and only along X. For
                // example, value "2" calls MoveGroupEntityByScale(2.0, 1.0).
                if (HaveWorkBook())
                {
                    MoveGroupEntityByScale(StringConvert.ToDouble(value), 1.0);
                }
            }
            else if (name == "ScaleY")
            {
                this.Backup();
                symbolDataList = GetSymbolListEditCellDataList();
                dataLinkCellDataList = GetDataLinkCellData();
                this.chartForm.SetDisplayScaleY(StringConvert.ToDouble(value));
                UpdateDesignSymbol(symbolDataList);
                ModifyDataLinkPictures(dataLinkCellDataList);
                if (HaveWorkBook())
                {
                    MoveGroupEntityByScale(1.0, StringConvert.ToDouble(value));
                }
            }
            else if (name == "RowHeightFixed")
            {
                symbolDataList = GetSymbolListEditCellDataList();
                dataLinkCellDataList = GetDataLinkCellData();
                // RowHeightFixed is handled here and listed by GetPropertyIDs, but it is not among
                // the link parameter names.
                this.RowHeightFixed = StringConvert.ToBoolean(value);
                UpdateDesignSymbol(symbolDataList);
                ModifyDataLinkPictures(dataLinkCellDataList);
            }
            else
            {
                // Unknown names return false so the caller can tell the value was not consumed.
                // Every handled branch falls through to return true.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Performs no validation: it adds nothing to errs and always reports success.
        /// </summary>
        public override bool CheckParameters(StringCollection errs)
        {

            return true;
        }

        /// <summary>
        /// Extends the base list with the chart's linkable parameter names. Chart.RowHeightFixed
        /// and the Geometry entries from GetPropertyIDs are not included.
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {

            StringCollection parameterNames = base.GetParameterNamesOfParameterLink();

            // for CommonEntity
            parameterNames.Add("Common.PaperModel");
            // for EntityDesign
            parameterNames.Add("Design.PenColor");
            parameterNames.Add("Design.PenWidth");
            parameterNames.Add("Design.PenPattern");
            parameterNames.Add("Design.CGColor");
            // for EntityText
            parameterNames.Add("Text.FontName");
            parameterNames.Add("Text.Size");
            parameterNames.Add("Chart.RowHeight");
            parameterNames.Add("Chart.ColumnWidth");
            parameterNames.Add("Chart.Background");
            // Keeps this instance reachable until the list is built. The same call ends most
            // methods in this class.
            GC.KeepAlive(this);
            return parameterNames;
        }

        /// <summary>
        /// Lists the property IDs the chart exposes. The two data-link IDs appear only while a
        /// workbook is attached, and GetPropertyState applies the same condition.
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {

            StringCollection ids = base.GetPropertyIDs(arg);
            // for CommonEntity
            ids.Add("Common.PaperModel");
            // for EntityDesign
            ids.Add("Design.PenColor");
            ids.Add("Design.PenWidth");
            ids.Add("Design.PenPattern");
            ids.Add("Design.CGColor");
            // for EntityText
            ids.Add("Text.FontName");
            ids.Add("Text.Size");
            ids.Add("Chart.RowHeight");
            ids.Add("Chart.ColumnWidth");
            ids.Add("Chart.Background");
            ids.Add("Chart.RowHeightFixed");
            if (HaveWorkBook())
            {
                ids.Add("Chart.DataLinkOverwriteMode");
                ids.Add("Chart.DataLinkPageNo");
            }
            // for EntityGeometry
            ids.Add("Geometry.ScaleX");
            ids.Add("Geometry.ScaleY");
            ids.Add("Geometry.BasePoint");
            ids.Add("Geometry.Normal");
            ids.Add("Geometry.Vector");

            GC.KeepAlive(this);
            return ids;
        }

        /// <summary>
        /// Decides a state only when the base class returned None, so any state set by the base
        /// wins. Each line tests a single distinct ID, so at most one of them changes readState.
        /// Most chart properties are ReadOnly, while BasePoint, Normal and Vector stay Normal.
        /// Example: "Chart.DataLinkPageNo" without a workbook stays None, and with one it becomes
        /// ReadOnly.
        /// </summary>
        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            DbEntity.PropertyState readState = base.GetPropertyState(propertyID);
            if (readState == PropertyState.None)
            {
                // for CommonEntity
                readState = propertyID == "Common.PaperModel" ? PropertyState.ReadOnly : readState;
                // for EntityDesign
                readState = propertyID == "Design.PenColor" ? PropertyState.ReadOnly : readState;
                readState = propertyID == "Design.PenWidth" ? PropertyState.ReadOnly : readState;
                readState = propertyID == "Design.PenPattern" ? PropertyState.ReadOnly : readState;
                readState = propertyID == "Design.CGColor" ? PropertyState.ReadOnly : readState;
                // for EntityText
                readState = propertyID == "Text.FontName" ? PropertyState.ReadOnly : readState;
                readState = propertyID == "Text.Size" ? PropertyState.ReadOnly : readState;
                readState = propertyID == "Chart.RowHeight" ? PropertyState.ReadOnly : readState;
                readState = propertyID == "Chart.ColumnWidth" ? PropertyState.ReadOnly : readState;
                readState = propertyID == "Chart.Background" ? PropertyState.ReadOnly : readState;
                readState = propertyID == "Chart.RowHeightFixed" ? PropertyState.ReadOnly : readState;
                // DataLinkOverwriteMode is the only chart-specific property that can be edited,
                // and only while a workbook exists.
                readState = propertyID == "Chart.DataLinkOverwriteMode" ? (HaveWorkBook() ? PropertyState.Normal : PropertyState.None) : readState;
                readState = propertyID == "Chart.DataLinkPageNo" ? (HaveWorkBook() ? PropertyState.ReadOnly : PropertyState.None) : readState;
                // for EntityGeometry
                readState = propertyID == "Geometry.ScaleX" ? PropertyState.ReadOnly : readState;
                readState = propertyID == "Geometry.ScaleY" ? PropertyState.ReadOnly : readState;
                readState = propertyID == "Geometry.BasePoint" ? PropertyState.Normal : readState;
                readState = propertyID == "Geometry.Normal" ? PropertyState.Normal : readState;
                readState = propertyID == "Geometry.Vector" ? PropertyState.Normal : readState;
            }
            GC.KeepAlive(this);
            return readState;
        }

        /// <summary>
        /// Remaps entity IDs inside one cell. DivStringFormat splits the cell's StringFormat into
        /// parallel collections of formats, names, data links, options and text. For each segment
        /// with a format, names holds a comma-separated ID list. Each positive ID is looked up in
        /// info.Dictionary: mapped IDs are kept under their new value, and unmapped ones are
        /// dropped. Example: names "5,7" with a dictionary {5→12} becomes "12".
        /// </summary>
        public void ReplacedEntityID(ChartCell cell, ReplacedInformation info)
        {
            StringCollection fs = new StringCollection();
            StringCollection names = new StringCollection();
            string[] ids;
            StringCollection dataLinks=new StringCollection ();
            StringCollection options = new StringCollection();
            StringCollection text=new StringCollection();

            StringConvert.DivStringFormat(cell.StringFormat, fs, names, dataLinks, options,
                                            text);
            bool changed = false;
            // The loop runs over text.Count but indexes fs and names, so all collections from
            // DivStringFormat must have the same length.
            for (int l = 0; l < text.Count; l++)
            {
                if (fs[l] != null)
                {
                    ids = names[l].Split(',');
                    List<string> strIDs = new List<string>();
                    for (int k = 0; k < ids.Length; k++)
                    {

                        // IDs that parse to 0 are skipped entirely and do not mark the cell as
                        // changed.
                        uint id = StringConvert.ToUInt32(ids[k]);
                        if (id > 0)
                        {
                            if (info.Dictionary.ContainsKey(id))
                            {
                                uint newID = info.Dictionary[id];
                                strIDs.Add(newID.ToString());
                            }
                            // Set for every positive ID, including one that was dropped for being
                            // absent from the dictionary. This is how a cell whose IDs all
                            // vanished still gets rewritten.
                            changed = true;
                        }

                    }
                    if (strIDs.Count > 0)
                    {
                        names[l] = string.Join(",", strIDs);
                    }
                    else
                    {
                        // When no IDs survive, the segment's format is cleared, so it no longer
                        // refers to any entity.
                        fs[l] = null;
                    }
                }
            }
            if (changed)
            {
                // The cell is rebuilt only if a positive ID was seen. Otherwise StringFormat and
                // Text are left untouched.
                cell.StringFormat = StringConvert.JoinStringFormat(fs, names, 
                    dataLinks, options, text);
                // Text is regenerated from the text segments unless the data links include an
                // image property ID.
                if (!ContainsImagePropertyID(dataLinks))
                {
                    cell.Text = StringConvert.JoinStringFormat(text);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Takes a backup, lets the base class remap its own IDs, then applies the per-cell
        /// remapping to every cell in chartForm.
        /// </summary>
        public override void ReplacedEntityID(ReplacedInformation info)
        {
            this.Backup();
            ChartCell cell;

            base.ReplacedEntityID(info);
            foreach (ChartCell chartCell in chartForm.GetAllCells())
            {
                cell = chartCell;
                ReplacedEntityID(cell, info);
            }
        }

        /// <summary>
        /// Returns the chart's bounding rectangle in surface coordinates. It builds the four
        /// corners from BasePoint, then transforms each one to device space and takes the XY
        /// extent.
        /// </summary>
        public override RectangleF GetDrawRange(IDrawingSurface drawingSurface)
        {
            RectangleF entity = new RectangleF();
            PointArray vertexes;
            int i;
            double pScale;

            // With Scaling on, lengths are divided by TransformScale here and multiplied back
            // later, so the screen size equals the model size. Example: TransformScale 0.5 gives
            // pScale 2, so a width of 100 spans 200 model units and maps back to 100. A zero scale
            // leaves pScale at 1 and avoids the division.
            pScale = 1.0;
            if (chartForm.Scaling)
            {
                if (drawingSurface.TransformScale != 0.0)
                {
                    pScale = 1.0 / drawingSurface.TransformScale;
                }
            }
            double width = chartForm.Width;
            double depth = chartForm.Height;
            vertexes = new PointArray();
            Math.Point bp = this.BasePoint;
            vertexes.Add(bp);
            Math.Point vxy = this.Vector * width * pScale;
            Math.Point p0=this.BasePoint + vxy;
            vertexes.Add(p0);
            // The second row of corners lies below the first, along −YVector, because rows grow
            // downward.
            Math.Point yxz = this.YVector * depth* pScale;
            Math.Point p1=this.BasePoint - yxz;
            vertexes.Add(p1);
            Math.Point vxy_2 = this.Vector * width*pScale;
            // vertexes[2] is the lower-left corner, so this adds the lower-right corner.
            Math.Point p2=vertexes[2] + vxy_2;
            vertexes.Add(p2);
            // Each vertex is multiplied by the matrix, then scaled, then offset. Changing this
            // order would move the rectangle.
            for (i = 0; i < vertexes.Count; i++)
            {
                Matrix tMatrix = drawingSurface.TransformMatrix;

                Math.Point p_0=vertexes[i] * tMatrix;
                vertexes[i] = p_0;
                Math.Point p_5=vertexes[i] * drawingSurface.TransformScale;
                vertexes[i] = p_5;
                Math.Point offset = drawingSurface.TransformOffset;
                Math.Point p_3=vertexes[i] + offset;
                vertexes[i] = p_3;

            }
            entity = vertexes.GetRangeOnXY();
            GC.KeepAlive(this);
            return entity;
        }


        /// <summary>
        /// Builds the on-screen drawing. It returns null when the basic draw entity cannot be
        /// created, and SymbolDraw mirrors the background flag. A frame rectangle keyed "DummyRect"
        /// is added to the chart's primitives, and every primitive is then given default pen
        /// settings and emitted.
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            DrawEntity drawEntity = this.CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null)
            {
                return null;
            }
            if (this.background)
            {
                drawEntity.SymbolDraw = true;
            }
            else
            {
                drawEntity.SymbolDraw = false;
            }
            Primitive primitive;
            Primitives.Rectangle rect;
            double h;
            double w;
            // The default color is used only when check mode applies below.
            Color color = new Color();
            if (this.CheckMode && !this.DisableCheckModeColor)
            {
                color = base.GetDisplayCheckColor();
            }
            ValleLia.Primitives.Primitives primitives = GetPrimitives(drawingSurface);

            if (primitives != null)
            {
                // Unlike the other methods, this divides by TransformScale regardless of
                // chartForm.Scaling, and it uses the entity's Width and Height rather than
                // chartForm's.
                w = this.Width / drawingSurface.TransformScale;
                h = this.Height / drawingSurface.TransformScale;
                rect = new Primitives.Rectangle();
                Math.Point unitVector = this.YVector * h * 0.5;
                Math.Point unitVector2 = this.Vector * w * 0.5;
                // The center is half the width along Vector and half the height down from
                // BasePoint. BasePoint is the top-left corner.
                Math.Point basePoint = this.BasePoint + unitVector2 - unitVector;
                rect.Shape.Center = basePoint;
                rect.Shape.Width = w;
                rect.Shape.Height = h;
                Math.Point vector = this.Vector;
                rect.Shape.Vector = vector;
                Math.Point normal = this.Normal;
                rect.Shape.Normal = normal;
                rect.PenWidth = 1;
                // The frame is drawn 1 wide, with HideShowPart set.
                rect.HideShowPart = true;
                primitives.Add("DummyRect", rect);
                if (primitives.Count > 0)
                {
                    foreach (Primitive current in primitives.Values)
                    {
                        primitive = current;
                        // A zero attribute on a primitive counts as unset and takes the chart's
                        // value. Non-zero attributes are kept.
                        if (primitive.GetPenColor() == 0)
                        {
                            primitive.SetPenColor(this.PenColor);
                        }
                        if (primitive.GetPenWidth() == 0)
                        {
                            primitive.SetPenWidth(this.PenWidth);
                        }
                        if (primitive.GetPenPattern() == 0)
                        {
                            primitive.SetPenPattern(this.PenPattern);
                        }
                        if (primitive.GetCGColor() == 0)
                        {
                            primitive.SetCGColor(this.CGColor);
                        }
                        // The check-mode color is applied after the defaults, so it overrides any
                        // pen color, explicit ones included.
                        if (this.CheckMode && !this.DisableCheckModeColor)
                        {
                            primitive.SetPenColor(color);
                        }
                        primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                    }
                }
            }
            GC.KeepAlive(this);
            return drawEntity;
        }

        /// <summary>
        /// Builds snap points for the grid. Nodes are visited column by column (k from 0 to
        /// Columns.Count inclusive) and row by row (j likewise). Cell centers are added only for
        /// real cells. Every node is a pass point, and pass-center points mark the midpoint of the
        /// segment to the right and of the segment below. Example: 2 rows and 3 columns give 12
        /// pass points, 6 cell centers and 9 + 8 = 17 pass-center points.
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            SearchPoints searchPoints = new SearchPoints();
            double pScale = 1.0;

            if (chartForm.Scaling)
            {
                if (drawingSurface.TransformScale != 0.0)
                {
                    pScale = 1.0 / drawingSurface.TransformScale;
                }
            }

            SearchPoints passPoints = new SearchPoints();
            SearchPoints passCenterPoints = new SearchPoints();
            // Rows advance along −YVector, so the code subtracts row steps.
            Math.Point unitVector = YVector;
            int j;
            int k;
            Math.Point columnStart = this.BasePoint;
            for (k = 0; k <= chartForm.Columns.Count; k++)
            {
                Math.Point start = columnStart;
                for (j = 0; j <= chartForm.Rows.Count; j++)
                {
                    if (k < chartForm.Columns.Count && j < chartForm.Rows.Count)
                    {
                        Math.Point halfRow = unitVector * (chartForm.Rows.get_Height(j) * 0.5 * pScale);
                        Math.Point halfColumn = this.Vector * (chartForm.Columns.get_Width(k) * 0.5 * pScale);
                        // A cell center lies half a column width right of and half a row height
                        // below the cell's top-left node.
                        Math.Point center = start + halfColumn - halfRow;
                        searchPoints.AddPoint(PrmName.get_CenterPoints(j, k), center, drawingSurface);
                    }
                    passPoints.AddPoint(PrmName.get_PassPoints(j, k), start, drawingSurface);
                    if (k < chartForm.Columns.Count)
                    {
                        Math.Point halfColumn = this.Vector * (chartForm.Columns.get_Width(k) * 0.5 * pScale);
                        Math.Point columnCenter = start + halfColumn;
                        // Both midpoints of a node are registered under the same
                        // get_PassCenterPoints(j, k) name.
                        passCenterPoints.AddPoint(PrmName.get_PassCenterPoints(j, k), columnCenter, drawingSurface);
                    }
                    if (j < chartForm.Rows.Count)
                    {
                        Math.Point halfRow = unitVector * (chartForm.Rows.get_Height(j) * 0.5 * pScale);
                        Math.Point rowCenter = start - halfRow;
                        passCenterPoints.AddPoint(PrmName.get_PassCenterPoints(j, k), rowCenter, drawingSurface);
                    }
                    // After the last row there is no further height to step, so start stays at the
                    // bottom node.
                    if (j < chartForm.Rows.Count)
                    {
                        Math.Point rowStep = unitVector * (chartForm.Rows.get_Height(j) * pScale);
                        start.op_SubtractionAssignment(rowStep);
                    }
                }
                if (k < chartForm.Columns.Count)
                {
                    Math.Point columnStep = this.Vector * (chartForm.Columns.get_Width(k) * pScale);
                    columnStart.op_AdditionAssignment(columnStep);
                }
            }
            searchPoints.Add(passPoints);
            searchPoints.Add(passCenterPoints);
            // Grid lines: Rows.Count + 1 horizontal lines with index 0, each spanning the full
            // width, then Columns.Count + 1 vertical lines with index 1, each spanning the full
            // height.
            Math.Point rowLine = this.Vector * (chartForm.Width * pScale);
            Math.Point columnLine = -unitVector * (chartForm.Height * pScale);
            Math.Point lineStart = this.BasePoint;
            for (j = 0; j <= chartForm.Rows.Count; j++)
            {
                Math.Point lineEnd = lineStart + rowLine;
                Math.Line line = new Math.Line(lineStart, lineEnd);
                searchPoints.AddOnLine(PrmName.get_OnLines(0, j), line, drawingSurface);
                if (j < chartForm.Rows.Count)
                {
                    Math.Point rowStep = unitVector * (chartForm.Rows.get_Height(j) * pScale);
                    lineStart.op_SubtractionAssignment(rowStep);
                }
            }
            columnStart = this.BasePoint;
            for (k = 0; k <= chartForm.Columns.Count; k++)
            {
                Math.Point lineEnd = columnStart + columnLine;
                Math.Line line = new Math.Line(columnStart, lineEnd);
                searchPoints.AddOnLine(PrmName.get_OnLines(1, k), line, drawingSurface);
                if (k < chartForm.Columns.Count)
                {
                    Math.Point columnStep = this.Vector * (chartForm.Columns.get_Width(k) * pScale);
                    columnStart.op_AdditionAssignment(columnStep);
                }
            }
            GC.KeepAlive(this);
            return searchPoints;
        }

        /// <summary>
        /// Builds the editing handles. It creates four edge-midpoint handles that move along their
        /// outward axes, four corner handles aimed diagonally outward from the opposite corner, and
        /// a rotate handle and a move handle at BasePoint. It also creates line-move handles for
        /// every row boundary on the left and right edges, and for every column boundary on the top
        /// and bottom edges. Every handle that is not null is put in cursor mode.
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            double pScale = 1.0;

            Trackers trackers = new Trackers();
            if (this.chartForm.Scaling)
            {
                if (drawingSurface.TransformScale != 0.0)
                {
                    pScale = 1.0 / drawingSurface.TransformScale;
                }
            }
            // vy points down the chart, the direction rows advance.
            Math.Point vy = -YVector;
            double width = this.chartForm.Width * pScale;
            double height = this.chartForm.Height * pScale;

            // leftPoint is the midpoint of the left edge, and rightPoint is the same point shifted
            // across the full width.
            Math.Point halfHeight = this.YVector * (height * 0.5);
            Math.Point leftPoint = BasePoint - halfHeight;
            Math.Point rightPoint = leftPoint + (Vector * width);

            Tracker leftTracker = CreateModifyOnAxisCustomTracker(drawingSurface, "LeftPoint", leftPoint,
                leftPoint, Vector * -1.0);
            if (leftTracker != null)
            {
                leftTracker.Mode = TrackerMode.Cursor;
            }
            trackers.Add(leftTracker);
            Tracker rightTracker = CreateModifyOnAxisCustomTracker(drawingSurface, "RightPoint", rightPoint, rightPoint, Vector);
            if (rightTracker != null)
            {
                rightTracker.Mode = TrackerMode.Cursor;
            }
            trackers.Add(rightTracker);
            Math.Point halfWidth = this.Vector * (width * 0.5);
            Math.Point topPoint = BasePoint + halfWidth;
            Math.Point fullHeight = YVector * height;
            Math.Point bottomPoint = topPoint - fullHeight;
            Tracker topTracker = CreateModifyOnAxisCustomTracker(drawingSurface, "TopPoint", topPoint, topPoint, YVector);
            if (topTracker != null)
            {
                topTracker.Mode = TrackerMode.Cursor;
            }
            trackers.Add(topTracker);
            Tracker bottomTracker = CreateModifyOnAxisCustomTracker(drawingSurface, "BottomPoint", bottomPoint, bottomPoint, YVector * -1.0);
            if (bottomTracker != null)
            {
                bottomTracker.Mode = TrackerMode.Cursor;
            }
            trackers.Add(bottomTracker);
            // Each corner's direction is the unit vector from the opposite corner through it.
            Math.Point rightBottomPoint = BasePoint + Vector * width - YVector * height;
            Math.Point leftTopDirection = (BasePoint - rightBottomPoint).UnitVector();
            Math.Point leftTopPoint = BasePoint;

            Tracker leftTopTracker = base.CreateModifyRectangleVertexTracker(drawingSurface, "LeftTopPoint", leftTopPoint, leftTopDirection);
            if (leftTopTracker != null)
            {
                leftTopTracker.Mode = TrackerMode.Cursor;
            }
            trackers.Add(leftTopTracker);
            Math.Point rightBottomDirection = (rightBottomPoint - BasePoint).UnitVector();
            Tracker rightBottomTracker = base.CreateModifyRectangleVertexTracker(drawingSurface, "RightBottomPoint", rightBottomPoint, rightBottomDirection);
            if (rightBottomTracker != null)
            {
                rightBottomTracker.Mode = TrackerMode.Cursor;
            }
            trackers.Add(rightBottomTracker);
            Math.Point leftBottomPoint = BasePoint - YVector * height;
            Math.Point rightTopPoint = BasePoint + Vector * width;
            Math.Point leftBottomDirection = (leftBottomPoint - rightTopPoint).UnitVector();
            Tracker leftBottomTracker = base.CreateModifyRectangleVertexTracker(drawingSurface, "LeftBottomPoint", leftBottomPoint, leftBottomDirection);
            if (leftBottomTracker != null)
            {
                leftBottomTracker.Mode = TrackerMode.Cursor;
            }
            trackers.Add(leftBottomTracker);
            Math.Point rightTopDirection = (rightTopPoint - leftBottomPoint).UnitVector();
            Tracker rightTopTracker = base.CreateModifyRectangleVertexTracker(drawingSurface, "RightTopPoint", rightTopPoint, rightTopDirection);
            if (rightTopTracker != null)
            {
                rightTopTracker.Mode = TrackerMode.Cursor;
            }
            trackers.Add(rightTopTracker);
            // The rotate handle's angle comes from the perpendicular of chartForm.Vector, not of
            // this.Vector.
            Math.Point formVector = chartForm.Vector;
            Math.Point rotateVector = formVector.Vertical();
            Tracker rotateTracker = base.CreateRotateTracker(drawingSurface, BasePoint, rotateVector.AngleXY());
            trackers.Add(rotateTracker);
            Matrix matrix = drawingSurface.TransformMatrix;
            // radian is the screen angle of the chart's downward direction. The pixel offsets
            // below are rotated by it so the handles keep their place relative to the chart's
            // screen orientation.
            Math.Point screenDown = -this.YVector * matrix;
            Math.Point screenDirection = screenDown.UnitVectorXY();
            double radian = screenDirection.AngleXY();
            Tracker moveTracker = base.CreateMoveTracker(drawingSurface, BasePoint);
            // The move handle sits 24 pixels off BasePoint after rotation and rounding, with Y
            // negated when stored in Offset.Height. Example: radian 0 gives Width −24 and Height
            // 0.
            Math.Point vertex = new Math.Point(-24.0, 0.0, 0.0);
            vertex.RotateZ(radian);
            vertex.Round(0);
            moveTracker.Offset.Width = (int)vertex.X;
            moveTracker.Offset.Height = (int)-vertex.Y;
            trackers.Add(moveTracker);
            Math.Point rowOffset = new Math.Point(0.0, 12.0, 0.0);
            rowOffset.RotateZ(radian);
            rowOffset.Round(0);
            Math.Point linePoint = BasePoint;
            // side 0 places row handles along the left edge, and side 1 moves linePoint across the
            // width to the right edge.
            for (long side = 0; side < 2; side++)
            {
                double rowTop = 0.0;
                // There are RowCount + 1 boundaries. rowTop adds up the row heights, scaled by
                // pScale, and is advanced after each handle is placed.
                for (int row = 0; row <= this.RowCount; row++)
                {
                    Math.Point rowPoint = linePoint + vy * rowTop;
                    Tracker rowTracker = this.CreateLineMoveTracker(drawingSurface, rowPoint, row, 0, LineMoveMode.Row);
                    rowTop = this.get_RowHeight(row) * pScale + rowTop;
                    // The offset sign flips between the two sides, so the handles on opposite
                    // edges are pushed in mirrored directions.
                    int sign = side == 1 ? 1 : -1;
                    rowTracker.Offset.Width = (int)(rowOffset.X * sign);
                    rowTracker.Offset.Height = (int)(-rowOffset.Y * sign);
                    trackers.Add(rowTracker);
                }
                Math.Point step = this.Vector * width;
                linePoint.op_AdditionAssignment(step);
            }
            Math.Point columnOffset = new Math.Point(-12.0, 0.0, 0.0);
            columnOffset.RotateZ(radian);
            columnOffset.Round(0);
            linePoint = BasePoint;
            // side 0 places column handles along the top edge, and side 1 moves linePoint down the
            // full height to the bottom edge. Here the sign is +1 on the first side, the reverse
            // of the row loop.
            for (long side = 0; side < 2; side++)
            {
                double columnLeft = 0.0;
                for (int column = 0; column <= this.ColumnCount; column++)
                {
                    Math.Point columnPoint = linePoint + this.Vector * columnLeft;
                    Tracker columnTracker = this.CreateLineMoveTracker(drawingSurface, columnPoint, 0, column, LineMoveMode.Column);
                    columnLeft = this.get_ColumnWidth(column) * pScale + columnLeft;
                    int sign = side == 0 ? 1 : -1;
                    columnTracker.Offset.Width = (int)(columnOffset.X * sign);
                    columnTracker.Offset.Height = (int)(-columnOffset.Y * sign);
                    trackers.Add(columnTracker);
                }
                Math.Point step = vy * height;
                linePoint.op_AdditionAssignment(step);
            }
            GC.KeepAlive(this);
            return trackers;
        }

        /// <summary>
        /// Builds the hidden-line form of the chart. Primitives get the same zero-means-unset pen
        /// defaults as in drawing. No frame rectangle is added and no check-mode color is applied.
        /// </summary>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
        {
            Primitive primitive;
            HiddenEntity entity = this.CreateBasicHiddenEntity(drawingSurface, 0f);
            if (entity == null)
            {
                return null;
            }
            ValleLia.Primitives.Primitives primitives = GetPrimitives(drawingSurface);
            if ((primitives != null) && (primitives.Count > 0))
            {
                foreach (Primitive current in primitives.Values)
                {
                    primitive = current;
                    if (primitive.GetPenColor() == 0)
                    {
                        primitive.SetPenColor(this.PenColor);
                    }
                    if (primitive.GetPenWidth() == 0)
                    {
                        primitive.SetPenWidth(this.PenWidth);
                    }
                    if (primitive.GetPenPattern() == 0)
                    {
                        primitive.SetPenPattern(this.PenPattern);
                    }
                    if (primitive.GetCGColor() == 0)
                    {
                        primitive.SetCGColor(this.CGColor);
                    }
                    primitive.AddHiddenItemsToHiddenEntity(entity, drawingSurface);
                }
            }
            GC.KeepAlive(this);
            return entity;
        }

        /// <summary>
        /// Builds shading output only when the settings ask for lines, and otherwise returns null.
        /// The primitives are produced on a new ShadingDrawingSurface whose base CG scale comes
        /// from the shading settings.
        /// </summary>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            Primitive primitive;
            if (!shadingDocument.Settings.CreateLine)
            {
                return null;
            }
            ShadingEntity entity = this.CreateBasicShadingEntity(shadingDocument);
            if (entity == null)
            {
                return null;
            }
            Color color = new Color();
            // Here check mode ignores DisableCheckModeColor, and it overrides the CG color rather
            // than the pen color.
            if (this.CheckMode)
            {
                color = this.GetDisplayCheckColor();
            }
            ShadingDrawingSurface drawingSurface = new ShadingDrawingSurface();
            drawingSurface.BaseScaleOfCG = shadingDocument.Settings.Scale;
            ValleLia.Primitives.Primitives primitives = this.GetPrimitives(drawingSurface);
            if ((primitives != null) && (primitives.Count > 0))
            {
                foreach (Primitive current in primitives.Values)
                {
                    primitive = current;
                    if (primitive.GetPenColor() == 0)
                    {
                        primitive.SetPenColor(this.PenColor);
                    }
                    if (primitive.GetPenWidth() == 0)
                    {
                        primitive.SetPenWidth(this.PenWidth);
                    }
                    if (primitive.GetPenPattern() == 0)
                    {
                        primitive.SetPenPattern(this.PenPattern);
                    }
                    if (primitive.GetCGColor() == 0)
                    {
                        primitive.SetCGColor(this.CGColor);
                    }
                    if (this.CheckMode)
                    {
                        primitive.SetCGColor(color);
                    }
                    primitive.AddShadingItemsToShadingEntity(entity, shadingDocument.Settings);
                }
            }
            GC.KeepAlive(this);
            return entity;
        }

        /// <summary>
        /// Tests only BasePoint against the clip box, not the chart's rectangle.
        /// </summary>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            bool intersects;
            Math.Point point=BasePoint;
            intersects = clipBox.Intersects(point);

            GC.KeepAlive(this);
            return intersects;
        }
    }
}
