/*
 * Turns chart cells into drawable electric-circuit symbols, and converts SpreadsheetGear workbook
 * data (default style, range bounds, merges, colours, border weights, alignments) into chart
 * settings and cell string formats. CreateCurcuitTypeSymbolPrimitive looks up a cell's circuit
 * type and sizes a square box and a wider box from the cell height. It hands one of them to a
 * shape builder, then gives every resulting primitive the pen and colour of the cell's text. The
 * double-outline builders add an inner copy of the shape inset by an interval. ReviceJoint
 * rebuilds joint spans from each cell's joint address, and SetDataLinkStringFormat walks data-link
 * cell ranges, resolves their entities and writes link formats into the matching cells.
 */
namespace ValleLia.Entities.General {
    using ValleLia.Math;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Drawing.Text;
    using ValleLia.Entities;
    using ValleLia.Forms.Controls;
    using ValleLia.Primitives;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using SpreadsheetGear;
    using SpreadsheetGear.Drawing;
    using Calc = ValleLia.Math.Calc;

    public partial class ChartForm {
        /// <summary>
        /// 電気回路記号作成
        /// </summary>
        protected Primitives CreateCurcuitTypeSymbolPrimitive(ValleLia.Primitives.Text text, ChartCell cell, double scale) {
            // A null cell, a missing circuit-type table or a cell with no registered type all
            // return an empty collection, so callers always receive a non-null Primitives.
            if (cell == null) return new Primitives();
            if (this.circuitTypes != null) {
                int rowIndex = cell.Address.RowIndex;
                int colIndex = cell.Address.ColumnIndex;
                ElectricCircuitType circuitType = default(ElectricCircuitType);
                // The type is looked up by the cell's row and column; when TryGetType fails,
                // control drops to the empty result at the end.
                if (this.circuitTypes.TryGetType(rowIndex, colIndex, ref circuitType)) {
                    //セル全てのサイズ
                    double JointedWidth = cell.JointedWidth;
                    //セル間の間隔
                    double MarginLeft = cell.Style.MarginLeft;
                    double MarginRight = cell.Style.MarginRight;
                    //セル全ての高さ
                    double pureHeight = cell.JointedHeight - cell.Style.MarginTop;
                    // Symbol size comes from the usable joined height, less a further 0.5, then
                    // scaled: JointedHeight 10, top and bottom margins 1 each and scale 2 give (10
                    // - 1 - 1 - 0.5) * 2 = 15.
                    double h = (pureHeight - cell.Style.MarginBottom - 0.5) * scale;
                    // The box takes its position and orientation from the text's bounding box in
                    // the text's own plane; only its width and height are overwritten below.
                    ValleLia.Math.Rectangle boxRect = text.GetBoundingBox().GetRectangle(text.Normal);
                    //正円
                    ValleLia.Math.Rectangle roundBox = boxRect;
                    // The square h by h box is used by the circle-based and triangle symbols,
                    // whose builders read width or height as a diameter.
                    roundBox.Height = h;
                    roundBox.Width = h;
                    //楕円
                    ValleLia.Math.Rectangle ellipseBox = boxRect;
                    ellipseBox.Height = h;
                    // The wider box keeps height h and stretches width by SymbolRatio; ellipses,
                    // oblongs and diamonds use it.
                    ellipseBox.Width = h * SymbolRatio;
                    //間隔
                    double interval = scale * SymbolInterval;
                    Primitives ret = new Primitives();
                    // Each case fills ret under fixed keys. A circuit type not listed leaves ret
                    // empty, so nothing is drawn for it.
                    switch(circuitType) {
                        case ElectricCircuitType.CircleType: {
                                string key = "circle";
                                ret.Add(key, CreateCircleSymbolPrimitive(roundBox));
                                break;
                            }
                        case ElectricCircuitType.DoubleCircleType: {
                                ret = Create2CirclesSymbolPrimitives(roundBox, interval);
                                break;
                            }
                        case ElectricCircuitType.PentagonType: {
                                // The pentagon and rhombus types both draw a circle with an
                                // inscribed square; they differ only in the rotation passed, 0 or
                                // 45 degrees.
                                ret = CreateRectInCircleSymbolPrimitives(roundBox, 0);
                                break;
                            }
                        case ElectricCircuitType.RhombusType: {
                                ret = CreateRectInCircleSymbolPrimitives(roundBox, 45);
                                break;
                            }
                        case ElectricCircuitType.TriangleType: {
                                ret = CreateTriangleInCircleSymbolPrimitives(roundBox);
                                break;
                            }
                        case ElectricCircuitType.EllipseType: {
                                string key = "ellipse";
                                ret.Add(key, CreateEllipseSymbolPrimitive(ellipseBox));
                                break;
                            }
                        case ElectricCircuitType.DoubleEllipseType: {
                                ret = Create2EllipsesSymbolPrimitives(ellipseBox, interval);
                                break;
                            }
                        case ElectricCircuitType.OblongType: {
                                ret.Add("oblong", new ValleLia.Primitives.Rectangle() { Shape = ellipseBox });
                                break;
                            }
                        case ElectricCircuitType.DoubleOblongType: {
                                ret = Create2RectanglesSymbolPrimitives(ellipseBox, interval);
                                break;
                            }
                        case ElectricCircuitType.DiamondType: {
                                string key = "Diamond";
                                ret.Add(key, CreateDiamondSymbolPrimitive(ellipseBox));
                                break;
                            }
                        case ElectricCircuitType.DoubleDiamondType: {
                                ret = Create2DiamondSymbolPrimitives(ellipseBox, interval);
                                break;
                            }
                        case ElectricCircuitType.BottomTriangleType: {
                                string key = "triangle";
                                // Passing true keeps the round box's height as the triangle height
                                // instead of deriving it from the width.
                                ret.Add(key, CreateTriangleSymbolPrimitive(roundBox, true));
                                break;
                            }
                        case ElectricCircuitType.DoubleBottomTriangleType: {
                                ret = Create2TriangleSymbolPrimitives(roundBox, true, interval);
                                break;
                            }
                    }
                    // Every primitive, whichever builder produced it, receives the text's pen
                    // colour, pen pattern and CG colour, with pen width fixed at 1.
                    using(IEnumerator<Primitive> enumerator = ret.Values.GetEnumerator()) {
                        while(enumerator.MoveNext()) {
                            Primitive current = enumerator.Current;
                            current.SetPenColor(text.PenColor);
                            current.SetPenPattern(text.PenPattern);
                            current.SetPenWidth(1);
                            current.SetCGColor(text.CGColor);
                        }
                    }
                    System.GC.KeepAlive(this);
                    return ret;
                }
            }
            return new Primitives();
        }

        protected ValleLia.Primitives.Circle CreateCircleSymbolPrimitive(ValleLia.Math.Rectangle rect) {
            ValleLia.Primitives.Circle circle = new ValleLia.Primitives.Circle();
            circle.Shape.Normal = rect.Normal;
            circle.Shape.Vector = rect.Vector;
            circle.Shape.Center = rect.Center;
            // Only the width sets the radius and the height is ignored, so callers pass a square
            // box.
            circle.Shape.Radius = rect.Width * 0.5;
            return circle;
        }

        protected Primitives Create2CirclesSymbolPrimitives(ValleLia.Math.Rectangle rect, double interval) {
            Primitives primitives = new Primitives();
            string key = "outerCircle";
            primitives.Add(key, CreateCircleSymbolPrimitive(rect));
            // The inner diameter shrinks by one interval on each side: width 15 and interval 1.5
            // give 12, so the inner radius is 6 against an outer 7.5.
            double nWidth = rect.Width - (interval * 2);
            rect.Width = nWidth;
            rect.Height = nWidth;
            string innerKey = "innerCircie";
            primitives.Add(innerKey, CreateCircleSymbolPrimitive(rect));
            System.GC.KeepAlive(this);
            return primitives;
        }

        protected Primitives CreateRectInCircleSymbolPrimitives(ValleLia.Math.Rectangle rect, double angle) {
            Primitives primitives = new Primitives();
            string key = "circle";
            primitives.Add(key, CreateCircleSymbolPrimitive(rect));
            // Dividing the diameter by √2 gives the side of a square whose corners touch the
            // circle: diameter 15 gives a side of about 10.61.
            double nWidth = rect.Width / System.Math.Sqrt(2);
            rect.Width = nWidth;
            rect.Height = nWidth;
            angle = ValleLia.Math.Angle.ReviseHalf180(angle);
            // A square looks the same after a 90-degree turn, so angles of 90 and above are
            // reduced by 90 before rotating.
            if(angle >= 90) {
                angle -= 90;
            }
            // The square is moved so its center is at the origin, rotated about its normal, then
            // moved back. This keeps the rotation applied with the center at the origin, so the
            // square stays centered in the circle.
            if(!ValleLia.Math.Calc.IsNearZero(angle)) {
                ValleLia.Math.Point center = rect.Center;
                ValleLia.Math.Point v = -center;
                rect.Move(v);
                Matrix xfrom = Matrix.RotationV(rect.Normal, angle);
                rect.Rotate(xfrom);
                rect.Move(center);
            }
            ValleLia.Math.Rectangle shape = rect;
            ValleLia.Primitives.Rectangle rectangle = new ValleLia.Primitives.Rectangle();
            rectangle.Shape = shape;
            primitives.Add("rect", rectangle);
            System.GC.KeepAlive(this);
            return primitives;
        }

        protected Primitives CreateTriangleInCircleSymbolPrimitives(ValleLia.Math.Rectangle rect) {
            Primitives primitives = new Primitives();
            string key = "circle";
            primitives.Add(key, CreateCircleSymbolPrimitive(rect));
            string triangleKey = "triangle";
            // The single-argument overload sets the triangle's circumradius to half the box
            // height, which equals the circle's radius for a square box, so the triangle is
            // inscribed in the circle.
            primitives.Add(triangleKey, CreateTriangleSymbolPrimitive(rect));
            System.GC.KeepAlive(this);
            return primitives;
        }
        protected ValleLia.Primitives.Ellipse CreateEllipseSymbolPrimitive(ValleLia.Math.Rectangle rect) {
            ValleLia.Primitives.Ellipse primitive;
            ValleLia.Math.Ellipse shape = new ValleLia.Math.Ellipse();
            shape.Center = rect.Center;
            shape.Normal = rect.Normal;
            shape.Vector = rect.Vector;
            // The radii are half the box width and half the box height, so the ellipse touches the
            // box's edge midpoints.
            shape.XRadius = rect.Width * 0.5;
            shape.YRadius = rect.Height * 0.5;
            primitive = new ValleLia.Primitives.Ellipse();
            primitive.Shape = shape;
            return primitive;
        }

        protected Primitives Create2EllipsesSymbolPrimitives(ValleLia.Math.Rectangle rect, double interval) {
            Primitives primitives = new Primitives();
            string key = "outerEllipse";
            primitives.Add(key, CreateEllipseSymbolPrimitive(rect));
            // Both dimensions shrink by twice the interval, so the inner ellipse sits one interval
            // inside the outer one at each axis end.
            double doubleInterval = interval * 2;
            rect.Height -= doubleInterval;
            rect.Width -= doubleInterval;
            string innerKey = "innerEllipse";
            primitives.Add(innerKey, CreateEllipseSymbolPrimitive(rect));
            System.GC.KeepAlive(this);
            return primitives;
        }

        protected ValleLia.Primitives.Rectangle CreateRectangleSymbolPrimitive(ValleLia.Math.Rectangle rect) {
            return new ValleLia.Primitives.Rectangle() { Shape = rect };
        }

        protected Primitives Create2RectanglesSymbolPrimitives(ValleLia.Math.Rectangle rect, double interval) {
            Primitives primitives = new Primitives();
            ValleLia.Math.Rectangle shape = rect;
            ValleLia.Primitives.Rectangle primitive = new ValleLia.Primitives.Rectangle();
            primitive.Shape = shape;
            primitives.Add("outerSquare", primitive);
            // The inner rectangle is inset by one interval on each of its four sides.
            double doubleInterval = interval * 2;
            rect.Width -= doubleInterval;
            rect.Height -= doubleInterval;
            ValleLia.Math.Rectangle innerShape = rect;
            ValleLia.Primitives.Rectangle innerRectangle = new ValleLia.Primitives.Rectangle();
            innerRectangle.Shape = innerShape;
            primitives.Add("innerSquare", innerRectangle);
            System.GC.KeepAlive(this);
            return primitives;
        }

        protected ValleLia.Primitives.Polyline CreateDiamondSymbolPrimitive(ValleLia.Math.Rectangle rect) {
            ValleLia.Math.Point left;
            ValleLia.Math.Point bottom;
            ValleLia.Math.Point right;
            ValleLia.Primitives.Polyline primitive = new ValleLia.Primitives.Polyline();
            // The closed polyline joins the box's Top, Right, Bottom and Left points in that
            // order, and the last point connects back to the first.
            primitive.Closed = true;
            ValleLia.Math.Point top = rect.Top;
            primitive.Points.Add(top);
            right = rect.Right;
            primitive.Points.Add(right);
            bottom = rect.Bottom;
            primitive.Points.Add(bottom);
            left = rect.Left;
            primitive.Points.Add(left);
            System.GC.KeepAlive(this);
            return primitive;
        }

        protected Primitives Create2DiamondSymbolPrimitives(ValleLia.Math.Rectangle rect, double interval) {
            Primitives primitives = new Primitives();
            string key = "outerDiamond";
            primitives.Add(key, CreateDiamondSymbolPrimitive(rect));
            double height = rect.Height;
            // d is the angle between the diamond's width axis and its edge, taken from
            // atan2(height, width).
            double d = System.Math.Atan2(height, rect.Width);
            double doubleInterval = interval * 2;
            // Dividing the double interval by cos(d) and sin(d) insets each slanted edge by one
            // interval measured perpendicular to that edge. For a 15 by 15 box with interval 1, d
            // is 45 degrees and both dimensions shrink by about 2.83, to about 12.17.
            rect.Height = height - (doubleInterval / System.Math.Cos(d));
            rect.Width -= doubleInterval / System.Math.Sin(d);
            string innerKey = "innerDiamond";
            primitives.Add(innerKey, CreateDiamondSymbolPrimitive(rect));
            System.GC.KeepAlive(this);
            return primitives;
        }

        protected ValleLia.Primitives.RegularPolygon CreateTriangleSymbolPrimitive(ValleLia.Math.Rectangle rect, bool heightAsBase) {
            double radius;
            // When heightAsBase is false, the width is treated as the side of an equilateral
            // triangle, and the height becomes √3/2 of it: width 10 gives about 8.66.
            if (!heightAsBase) {
                double d = rect.Width * 0.5;
                rect.Height = System.Math.Sqrt(3) * d;
            }
            // Two thirds of an equilateral triangle's height is its circumradius. Height 15 gives
            // radius 10, and the center is placed 10 from Top against YVector, so a triangle with
            // that circumradius spans 15, the full height.
            radius = rect.Height * 2 / 3;
            ValleLia.Math.Point yVector = rect.YVector;
            yVector.Normalize();
            ValleLia.Math.Point t = yVector * radius;
            ValleLia.Math.Point top = rect.Top - t;
            rect.Center = top;
            // Setting the height to twice the radius makes the single-argument overload, which
            // uses half the height, receive exactly this circumradius.
            rect.Height = radius * 2;
            System.GC.KeepAlive(this);
            return this.CreateTriangleSymbolPrimitive(rect);
        }

        protected ValleLia.Primitives.RegularPolygon CreateTriangleSymbolPrimitive(ValleLia.Math.Rectangle rect) {
            ValleLia.Primitives.RegularPolygon primitive;
            ValleLia.Math.Polygon shape = new ValleLia.Math.Polygon();
            shape.Center = rect.Center;
            shape.Normal = rect.Normal;
            ValleLia.Math.Point yVector = rect.YVector;
            yVector.Normalize();
            // The normalized YVector becomes the polygon's reference direction, so the triangle is
            // oriented along the box's Y axis.
            shape.Vector = yVector;
            shape.Radius = rect.Height * 0.5;
            shape.Corners = 3;
            primitive = new ValleLia.Primitives.RegularPolygon();
            primitive.Shape = shape;
            System.GC.KeepAlive(this);
            return primitive;
        }

        protected Primitives Create2TriangleSymbolPrimitives(ValleLia.Math.Rectangle rect, bool heightAsBase, double interval) {
            Primitives primitives = new Primitives();
            string key = "outerTriangle";
            primitives.Add(key, this.CreateTriangleSymbolPrimitive(rect, heightAsBase));
            if (!heightAsBase) {
                double d = rect.Width * 0.5;
                rect.Height = System.Math.Sqrt(3) * d;
            }
            // interval / sin 30° + interval equals three intervals. Insetting every side of an
            // equilateral triangle by one interval lowers its inradius by one interval, and its
            // height, three inradii, by three.
            double reduction = (interval / System.Math.Sin(Angle.ToRadian(30))) + interval;
            double innerHeight = rect.Height - reduction;
            ValleLia.Math.Point yVector = rect.YVector;
            yVector.Normalize();
            // The inner box center is placed half the inner height plus one interval from the
            // outer Bottom. With height 15 and interval 1, the inner height is 12 and the center
            // sits 7 from Bottom, leaving a one-interval gap above the base.
            ValleLia.Math.Point t = yVector * ((innerHeight * 0.5) + interval);
            ValleLia.Math.Point bottom = rect.Bottom + t;
            rect.Center = bottom;
            rect.Height = innerHeight;
            string innerKey = "innerTriangle";
            // The inner triangle always uses heightAsBase true, because its height has already
            // been computed above.
            primitives.Add(innerKey, this.CreateTriangleSymbolPrimitive(rect, true));
            System.GC.KeepAlive(this);
            return primitives;
        }

        private void ReviceJoint() {
            // In the first pass, each cell that carries a joint has its span recounted and
            // re-applied through JointCells.
            for(int i = 0; i < this.rows.Count; i++) {
                for(int j = 0; j < this.columns.Count; j++) {
                    if(this[i, j].Joint != null) {
                        ChartCell cell = this[i, j];
                        // A non-main cell is skipped when the cell its joint address points to is
                        // a main cell, because the group is rebuilt from that main cell. If the
                        // addressed cell is null or not a main cell, this cell rebuilds the span
                        // itself.
                        if(!cell.IsJointMainCell()) {
                            ChartCellAddress address = cell.Joint.Address;
                            ChartCell chartCell = this[address.RowIndex, address.ColumnIndex];
                            System.GC.KeepAlive(this);
                            if(chartCell != null) {
                                address = cell.Joint.Address;
                                ChartCell jointCell = this[address.RowIndex, address.ColumnIndex];
                                System.GC.KeepAlive(this);
                                if(jointCell.IsJointMainCell()) {
                                    continue;
                                }
                            }
                        }
                        ChartCellJoint joint = cell.Joint;
                        int columnCount = 1;
                        int rowCount = 1;
                        // Rows below in the same column are counted whenever their joint has the
                        // same address; the count is not limited to adjacent rows.
                        for(int k = i + 1; k < this.rows.Count; k++) {
                            if(this[k, j].Joint != null) {
                                ChartCellAddress jointAddress = joint.Address;
                                if(ChartCellAddress.Equals(this[k, j].Joint.Address, jointAddress)) {
                                    rowCount++;
                                }
                            }
                        }
                        // Columns to the right in the same row are counted by the same rule,
                        // giving the span's column count.
                        for(int k = j + 1; k < this.columns.Count; k++) {
                            if(this[i, k].Joint != null) {
                                ChartCellAddress jointAddress = joint.Address;
                                if(ChartCellAddress.Equals(this[i, k].Joint.Address, jointAddress)) {
                                    columnCount++;
                                }
                            }
                        }
                        ChartCellAddress cellAddress = new ChartCellAddress(i, j);
                        // This pass passes false as the last JointCells argument, while
                        // SetCellJointByExcel passes true.
                        this.JointCells(cellAddress, rowCount, columnCount, false);
                        System.GC.KeepAlive(this);
                    }
                }
            }
            // In the second pass, joints left spanning a single row and a single column are
            // cleared, so only real multi-cell spans remain.
            for(int i = 0; i < this.rows.Count; i++) {
                for(int j = 0; j < this.columns.Count; j++) {
                    if((this[i, j].Joint != null) && ((this[i, j].Joint.RowCount == 1) && (this[i, j].Joint.ColumnCount == 1))) {
                        this[i, j].Joint = null;
                    }
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Excelデータからデフォルト設定をセット
        /// </summary>
        private bool SetDefaultCellStyleByExcel(IWorkbook workBook) {
            if(workBook == null) {
                return false;
            }
            // Only the first entry of the workbook's Styles collection is read. An empty
            // collection returns false and leaves defaultCellStyle unchanged.
            if(workBook.Styles.Count > 0) {
                IStyle loadStyle = workBook.Styles[0];
                Setting textSetting = new Setting();
                textSetting.Bold = loadStyle.Font.Bold;
                textSetting.Italic = loadStyle.Font.Italic;
                textSetting.FamilyName = loadStyle.Font.Name;
                textSetting.LineSpace = 0;
                textSetting.Magnification = 0.8;
                // The font's point size is scaled by 0.35, close to the millimetres in one point:
                // an 11-point font gives 3.85.
                textSetting.Size = loadStyle.Font.Size * 0.35;
                textSetting.Space = 0;
                textSetting.Position = Alignment.Left;
                textSetting.Scaling = false;
                defaultCellStyle.TextSetting = textSetting;
                defaultCellStyle.TextColorNo = 0;
                defaultCellStyle.AutoBreak = true;
                double size = textSetting.Size;
                // The side margin is size/√2 - size/2, rounded up by Calc.RoundUp at precision 1.
                // For size 3.85 this is 2.722 - 1.925 = 0.797 before rounding, and the same value
                // is used for both sides.
                double value = Calc.RoundUp((size / 1.41421356) - (size * 0.5), 1);
                defaultCellStyle.MarginLeft = value;
                defaultCellStyle.MarginRight = value;
                System.GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// ExcelデータのRnageからアドレスと行・列の数を取得
        /// </summary>
        private bool GetExcelRange(SpreadsheetGear.IRange range, ref int minRow, ref int maxRow,
            ref int minCol, ref int maxCol) {
            if(range == null) {
                return false;
            }
            SpreadsheetGear.IRange area;
            // The first area seeds all four bounds, and each later area can only widen them,
            // giving one bounding box over a multi-area range.
            for(int j = 0; j < range.AreaCount; j++) {
                area = range.GetArea(j);
                if(j == 0) {
                    minRow = area.Row;
                    int nRow = (area.Row - 1);
                    // The last row is inclusive, start + count - 1: an area starting at row 3 with
                    // 4 rows gives maxRow 6. Columns follow the same rule.
                    maxRow = area.RowCount + nRow;
                    minCol = area.Column;
                    int nCol = (area.Column - 1);
                    maxCol = area.ColumnCount + nCol;
                }
                else {
                    minRow = System.Math.Min(minRow, area.Row);
                    int nRow = (area.Row - 1);
                    int nCol = (area.RowCount + nRow);
                    maxRow = System.Math.Max(maxRow, nCol);
                    minCol = System.Math.Min(minCol, area.Column);
                    int nLowCol = (area.Column - 1);
                    int nMaxCol = (area.ColumnCount + nLowCol);
                    maxCol = System.Math.Max(maxCol, nMaxCol);
                }
            }
            System.GC.KeepAlive(this);
            // A range with no areas still returns true and leaves the four ref values as the
            // caller passed them.
            return true;
        }

        /// <summary>
        /// Excelデータ（结合）からセルのJOINTをセット
        /// </summary>
        private void SetCellJointByExcel(SpreadsheetGear.IRange cell, ChartCell myCell) {
            SpreadsheetGear.IRange range = cell.MergeArea;
            // Only merge areas larger than one cell create a joint.
            if(range.RowCount > 1 || range.ColumnCount > 1) {
                // Only the merge area's top-left cell triggers the join, so a merge is joined once
                // even when this runs for every cell inside it.
                if(range.Row == cell.Row && range.Column == cell.Column) {
                    ChartCellAddress address = myCell.Address;
                    this.JointCells(address, range.RowCount, range.ColumnCount, true);
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// ExcelデータからColorNOを取得
        /// </summary>
        private short GetColorNoByExcel(SpreadsheetGear.Color color) {
            // Near-white colours, with all three channels above 250, map to -1 rather than a
            // palette index. (255, 255, 255) gives -1, but (251, 251, 240) goes to the palette
            // search because blue is not above 250.
            if(color.R > 250 && color.G > 250 && color.B > 250) {
                System.GC.KeepAlive(this);
                return -1;
            }
            // The nearest palette entry is chosen by hue, saturation and brightness from the RGB
            // channels, then narrowed to short.
            short colorNo = (short)ValleLia.Application.Colors.NearIndexOfByHSB(color.R, color.G, color.B);
            System.GC.KeepAlive(this);
            return colorNo;
        }

        /// <summary>
        /// ExcelデータからPenWidthNoを取得
        /// </summary>
        private short GetPenWidthNoByExcel(BorderWeight weight) {
            // Hairline, thin and any unlisted weight map to pen width number 1; medium maps to 9
            // and thick to 13.
            short penWidthNo = 1;
            switch(weight) {
                case BorderWeight.Hairline: {
                        penWidthNo = 1;
                        break;
                    }
                case BorderWeight.Thin: {
                        penWidthNo = 1;
                        break;
                    }
                case BorderWeight.Medium: {
                        penWidthNo = 9;
                        break;
                    }
                case BorderWeight.Thick: {
                        penWidthNo = 13;
                        break;
                    }
                default: {
                        penWidthNo = 1;
                        break;
                    }
            }
            return penWidthNo;
        }

        /// <summary>
        /// Excelデータから再現したセルBorderTypeを取得
        /// </summary>
        private ChartBorderType GetChartBorderTypeByExcel(BordersIndex idx) {
            // Left is the fallback, so any border index not listed, such as an inside border, is
            // reported as a left border.
            ChartBorderType type = ChartBorderType.Left;
            switch(idx) {
                case BordersIndex.DiagonalDown: {
                        type = ChartBorderType.BackSlash;
                        break;
                    }
                case BordersIndex.DiagonalUp: {
                        type = ChartBorderType.Slash;
                        break;
                    }
                case BordersIndex.EdgeBottom: {
                        type = ChartBorderType.Bottom;
                        break;
                    }
                case BordersIndex.EdgeLeft: {
                        type = ChartBorderType.Left;
                        break;
                    }
                case BordersIndex.EdgeRight: {
                        type = ChartBorderType.Right;
                        break;
                    }
                case BordersIndex.EdgeTop: {
                        type = ChartBorderType.Top;
                        break;
                    }
            }
            return type;
        }

        /// <summary>
        /// ExcelデータからAlignmentを取得
        /// </summary>
        private Alignment GetAlignmentByExcel(HAlign hAlign, VAlign vAlign, SpreadsheetGear.ValueType valueType) {
            // The General horizontal alignment is resolved from the value type: numbers go right,
            // logical values centre, and everything else, text included, goes left.
            if(hAlign == HAlign.General) {
                switch(valueType) {
                    case SpreadsheetGear.ValueType.Number: {
                            hAlign = HAlign.Right;
                            break;
                        }
                    case SpreadsheetGear.ValueType.Logical: {
                            hAlign = HAlign.Center;
                            break;
                        }
                    default: {
                            hAlign = HAlign.Left;
                            break;
                        }
                }
            }
            // The vertical alignment picks the variant: Top and Bottom choose the top or bottom
            // form, and every other vertical value (centre, justify, distributed) falls to the
            // middle form.
            switch(hAlign) {
                case HAlign.Right: {
                        return (vAlign == VAlign.Top) ? Alignment.RightTop : ((vAlign == VAlign.Bottom) ? Alignment.RightBottom : Alignment.Right);
                    }
                case HAlign.Center:
                // CenterAcrossSelection is drawn as centred here; its spanning behaviour is
                // reported separately by GetChartAlignmentTypeByExcel.
                case HAlign.CenterAcrossSelection: {
                        return (vAlign == VAlign.Top) ? Alignment.Top : ((vAlign == VAlign.Bottom) ? Alignment.Bottom : Alignment.Center);
                    }
                default: {
                        return (vAlign == VAlign.Top) ? Alignment.LeftTop : ((vAlign == VAlign.Bottom) ? Alignment.LeftBottom : Alignment.Left);
                    }
            }
        }

        /// <summary>
        /// Excelデータから様々な揃える方法
        /// </summary>
        private ChartAlignmentType GetChartAlignmentTypeByExcel(VAlign vAlign) {
            ChartAlignmentType distributed = ChartAlignmentType.None;
            if(vAlign == VAlign.Distributed) {
                return ChartAlignmentType.Distributed;
            }
            // Justify maps to JustifyDistributed, and any other vertical value yields None.
            return ((vAlign == VAlign.Justify) ? ChartAlignmentType.JustifyDistributed : distributed);
        }

        /// <summary>
        /// Excelデータから様々な揃える方法
        /// </summary>
        private ChartAlignmentType GetChartAlignmentTypeByExcel(HAlign hAlign) {
            ChartAlignmentType distributed = ChartAlignmentType.None;
            if(hAlign == HAlign.Distributed) {
                return ChartAlignmentType.Distributed;
            }
            // The horizontal overload adds CenterAcrossSelection to the vertical rules; every
            // other horizontal value yields None.
            return ((hAlign == HAlign.Justify) ? ChartAlignmentType.JustifyDistributed : ((hAlign == HAlign.CenterAcrossSelection) ? ChartAlignmentType.CenterAcrossSelection : distributed));
        }

        /// <summary>
        /// データリンク用セルの文字列形式をセットする
        /// </summary>
        private void SetDataLinkStringFormat(Database database, DataLinkKeyCategorize searchResults) {
            string key;
            int elementBoardNum = 0;
            string markerIdText;
            ChartCell cell;
            DbEntities entities;
            DbEntitiesDictionary entitiesDictionary;
            DataLinkCellAddress address;
            string connectionText = null;
            List<ChartDataLinkCellRangeScope> cellRangeScopeList;
            int elBoardRowIndex = 0;
            // An elBoardRowCount of -1 means no element-board range is defined, and it stops
            // RegistElboardRowRange from running below.
            int elBoardRowCount = -1;
            DataLinkCellRange elBoardRange = this.dataLinkSetting.ExcelSetting.GetElBoardRange(0);
            if(elBoardRange != null) {
                elBoardRowCount = Chart.GetRowCountForMergeCell(this.workBook, elBoardRange, elBoardRange.RowCount);
            }
            // With refine keys, the cell ranges are split into scopes matching the search results;
            // otherwise a single scope covers every cell range from index 0.
            if(this.dataLinkSetting.ExcelSetting.IsDefinedRefineKeys()) {
                cellRangeScopeList = this.GetCellRangeScopeList(this.dataLinkSetting.ExcelSetting.CellRange, searchResults);
            }
            else {
                ChartDataLinkCellRangeScope item = new ChartDataLinkCellRangeScope {
                    StartIndex = 0,
                    Count = this.dataLinkSetting.ExcelSetting.CellRange.Count
                };
                cellRangeScopeList = new List<ChartDataLinkCellRangeScope>();
                cellRangeScopeList.Add(item);
            }
            // elBoardsInfoList is cleared before any scope is walked.
            this.elBoardsInfoList = null;
            using(List<ChartDataLinkCellRangeScope>.Enumerator enumerator = cellRangeScopeList.GetEnumerator()) {
                int rangeIndex;
                while(enumerator.MoveNext()) {
                    ChartDataLinkCellRangeScope current = enumerator.Current;
                    int startIndex = current.StartIndex;
                    // endIndex is exclusive: StartIndex 2 with Count 3 visits range indexes 2, 3
                    // and 4.
                    int endIndex = current.Count + startIndex;
                    rangeIndex = startIndex;
                    while(rangeIndex < endIndex) {
                        // If a range index has no board number, or the number is beyond the
                        // cell-range count, the whole method returns, so later ranges and scopes
                        // keep their previous formats.
                        if(!searchResults.TryGetIndexFromCellRangeIndex(rangeIndex, ref elementBoardNum) || (elementBoardNum >= this.dataLinkSetting.ExcelSetting.CellRange.Count)) {
                            return;
                        }
                        // The key entities are gathered from the key categories of the board's
                        // keyword.
                        List<DataLinkKeyEntity> keyEntities = searchResults[searchResults.DataLinkKeyWord[elementBoardNum].KeyCategories];
                        string entityIdText = "";
                        UInt32Collection attachEntityIds = null;
                        // Besides the entity dictionary, this call fills attachEntityIds and
                        // entityIdText through its ref arguments.
                        entitiesDictionary = Chart.GetEntitiesByDataLinkKeyEntities(database, this.dataLinkSetting.ExcelSetting, keyEntities, ref attachEntityIds, ref entityIdText);
                        if((attachEntityIds != null) && (elBoardRowCount >= 0)) {
                            RegistElboardRowRange(database, rangeIndex, attachEntityIds, elBoardRowCount, ref elBoardRowIndex);
                        }
                        // Only the dictionary entry under key 0 is used as this range's entities;
                        // when it is absent, an empty collection stands in.
                        if(entitiesDictionary.Contains(0u)) {
                            entities = entitiesDictionary[0u];
                        }
                        else {
                            entities = new DbEntities();
                        }
                        markerIdText = "";
                        if(this.dataLinkSetting.Type == DataLinkSetting.TypeFlag.Marker) {
                            markerIdText = GetMarkerLinkEntityIDText(database, entities);
                        }
                        // Each attribute item maps a property key to a sheet, row and column;
                        // addresses with no matching chart cell are skipped.
                        Dictionary<string, DataLinkCellAddress> attrItemsInRange = this.dataLinkSetting.ExcelSetting.GetAttrItemsInRange(rangeIndex);
                        using(Dictionary<string, DataLinkCellAddress>.KeyCollection.Enumerator enumerator2 = attrItemsInRange.Keys.GetEnumerator()) {
                            int row;
                            while(enumerator2.MoveNext()) {
                                key = enumerator2.Current;
                                address = attrItemsInRange[key];
                                row = address.Row;
                                int column = address.Column;
                                cell = this.GetCellByWorkBookAddress(address.SheetName, row, column);
                                if(cell != null) {
                                    int entityCount = 0;
                                    connectionText = null;
                                    // A link format is written only when the key is not a counted
                                    // item, not a non-property connection item and not an image
                                    // property.
                                    if(!Chart.TryCountRefineDataLinkCountEntities(key, entitiesDictionary, ref entityCount) && (!Chart.TryNonPropertyItemConnectionInformation(key, entitiesDictionary, ref connectionText) && !Chart.IsImageTypePropertyID(key))) {
                                        if(this.dataLinkSetting.Type == DataLinkSetting.TypeFlag.Marker) {
                                            string drawingSetID;
                                            // Drawing-marker setting properties are joined with
                                            // the range's text-link name, the marker id text, the
                                            // key, the fixed id "a" and the cell's current text.
                                            if(Chart.IsDrawingMarkerSettingProperty(key)) {
                                                drawingSetID = "a";
                                                cell.StringFormat = StringConvert.JoinStringFormat(PrmName.get_TextLinks(rangeIndex), markerIdText, key, drawingSetID, cell.Text);
                                            }
                                            else if(key.StartsWith("Marker.")) {
                                                UpdateCellStringFormat(cell, entities, markerIdText, rangeIndex, key);
                                            }
                                            else {
                                                // Other keys format against the entities the markers
                                                // target, taken from entry 0; when there is none,
                                                // the cell keeps its format.
                                                DbEntitiesDictionary markersTargetEntities = Chart.GetMarkersTargetEntities(database, entities);
                                                if(markersTargetEntities.Contains(0u)) {
                                                    UpdateCellStringFormat(cell, markersTargetEntities[0u], markerIdText, rangeIndex, key);
                                                }
                                                System.GC.KeepAlive(this);
                                            }
                                        }
                                        else {
                                            // Outside marker mode, the entity id text from the
                                            // entity lookup is used instead of the marker id text.
                                            UpdateCellStringFormat(cell, entities, entityIdText, rangeIndex, key);
                                        }
                                    }
                                }
                            }
                        }
                        rangeIndex++;
                    }
                }
            }
        }
    }
}
