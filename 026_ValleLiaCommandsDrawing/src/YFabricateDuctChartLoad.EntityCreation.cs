/*
 * Builds the drawing entities of a fabricated-duct unit chart: outlines, openings, leader arrows,
 * dimensions and notes for one part seen from one face. Low-level helpers create lines, closed
 * polylines, texts, manual dimensions and arrows with fixed pens and fonts. Shape builders draw
 * straight ducts, box chambers and connecting pieces, and dimension builders add L and height
 * dimensions plus one column or row per opening. The per-part entry points at the end find the
 * unit-chart layer, map it to its new layer ID, mirror opening coordinates for see-through faces
 * when required, and collect everything into one DbEntities. All geometry is local to the part, in
 * the XY plane with z = 0.
 */
using ValleLia.Databases;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Alignment = ValleLia.Drawing.Text.Alignment;
using Line = ValleLia.Entities.General.Line;
using PaintFlags = ValleLia.Drawing.PaintFlags;
using Point = ValleLia.Math.Point;
using Text = ValleLia.Entities.General.Text;

namespace ValleLia.Commands.Drawing
{
    public partial class YFabricateDuctChartLoad
    {
        #region エンティティ作成関数

        #region 共通関数
        /// <summary>
        /// 線エンティティを作成します。
        /// </summary>
        private Line CreateLineEntity(uint layerID, short penColor, short penWidth, short penPattern, Point startPoint, Point endPoint)
        {
            // The entity gets only layer, pen and end points here. Adding it to a list is left to
            // the caller.
            var line = (Line)this.CreateEntity(typeof(ValleLia.Entities.General.Line));
            line.LayerID = layerID;
            line.PenColor = penColor;
            line.PenWidth = penWidth;
            line.PenPattern = penPattern;
            line.StartPoint = startPoint;
            line.EndPoint = endPoint;

            return line;
        }
        /// <summary>
        /// 線エンティティを作成します。
        /// </summary>
        private Line CreateLineEntity(uint layerID, short penColor, short penWidth, Point startPoint, Point endPoint)
        {
            // The overloads chain from most to fewest arguments. Each fills in one default and
            // calls the next longer one, so every line is finally built by the six-argument
            // version.
            short defaultPenPattern = 0;
            return this.CreateLineEntity(layerID, penColor, penWidth, defaultPenPattern, startPoint, endPoint);
        }
        /// <summary>
        /// 線エンティティを作成します。
        /// </summary>
        private Line CreateLineEntity(uint layerID, short penColor, Point startPoint, Point endPoint)
        {
            short defaultPenWidth = 1;
            return this.CreateLineEntity(layerID, penColor, defaultPenWidth, startPoint, endPoint);
        }
        /// <summary>
        /// 線エンティティを作成します。
        /// </summary>
        private Line CreateLineEntity(uint layerID, Point startPoint, Point endPoint)
        {
            // This overload uses pen colour 250, pen width 1 and pattern 0.
            short defaultPenColor = 250;
            return this.CreateLineEntity(layerID, defaultPenColor, startPoint, endPoint);
        }

        /// <summary>
        /// ポリラインエンティティを作成します。
        /// </summary>
        private Polyline CreatePolylineEntity(uint layerID, short penColor, short penWidth, PointArray points, PaintFlags paint)
        {
            var line = (Polyline)this.CreateEntity(typeof(ValleLia.Entities.General.Polyline));
            line.LayerID = layerID;
            line.PenColor = penColor;
            line.PenWidth = penWidth;
            // Paint decides the fill. Callers pass None for outlines and Solid only for the
            // bottom-end triangle.
            line.Paint = paint;
            // Every polyline made here is closed, so four corner points draw a full rectangle.
            line.Closed = true;
            // The points are taken in order as the path, so the caller's point order fixes the
            // outline's shape.
            line.Add(points);
            return line;
        }

        /// <summary>
        /// 文字エンティティを作成します。
        /// </summary>
        private Text CreateTextEntity(uint layerID, Double size, Double angle, Alignment alignment, String stringFormat, Point basePoint)
        {
            var text = (Text)this.CreateEntity(typeof(ValleLia.Entities.General.Text));
            text.LayerID = layerID;
            // Texts always use pen colour 7, whatever the layer.
            text.PenColor = 7;

            // Direction +X with normal +Z keeps the text in the drawing plane. Any rotation comes
            // only from Angle.
            Point vector = Math.Point.XVector;
            text.Vector = vector;

            Point normal = Math.Point.ZVector;
            text.Normal = normal;

            text.FontName = "HGPｺﾞｼｯｸM";
            text.StandardScale = 1;
            text.ScaleModePaper = false;

            text.Size = size;
            text.Angle = angle;

            // Placement is always Left. The caller's alignment goes to BaseAlignment and decides
            // which part of the text sits on the base point.
            text.Placement = Alignment.Left;
            text.BaseAlignment = alignment;
            text.FontRatio = 0.8;
            text.TextType = ValleLia.Primitives.Text.DrawingType.Internal;

            //文字のセット
            text.StringFormat = stringFormat;

            Point pos = new Point(basePoint.X, basePoint.Y, basePoint.Z);
            text.BasePoint = pos;
            return text;
        }
        /// <summary>
        /// 寸法エンティティを作成します。
        /// </summary>
        private ValleLia.Entities.General.Measure CreateMeasureEntity(uint layerID, Math.Point dragStartPoint, Math.Point dragEndPoint, Math.Point centerLineStartPoint, Math.Point centerLineEndPoint, Alignment alignment, String value)
        {
            // The dimension line runs along centreLineStart→End, and its text centre is projected
            // onto that line from the midpoint of the two drag points. Drag points are the
            // measured feature points; the centre line fixes where the dimension is drawn.
            Math.Point centerLineStartPoint1 = new Math.Point(centerLineStartPoint.X, centerLineStartPoint.Y, centerLineStartPoint.Z);
            Math.Point centerLineEndPoint1 = new Math.Point(centerLineEndPoint.X, centerLineEndPoint.Y, centerLineEndPoint.Z);
            // Vector follows the centre line direction, so the order of the two centre-line points
            // decides which way the dimension runs.
            Math.Point centerLineVector = (centerLineEndPoint1 - centerLineStartPoint1).UnitVector();
            Math.Line centerLine = new Math.Line(centerLineStartPoint1, centerLineEndPoint1);

            var measureEntity = this.CreateEntity(typeof(ValleLia.Entities.General.Measure)) as ValleLia.Entities.General.Measure;
            measureEntity.LayerID = layerID;
            measureEntity.PenColor = 7;
            measureEntity.PenWidth = 1;
            measureEntity.FontName = "HGPｺﾞｼｯｸM";
            measureEntity.StandardScale = 1;
            measureEntity.ScaleModePaper = false;

            measureEntity.FontSize = MeasureValueFontSize;
            measureEntity.FontRatio = 0.8;

            Math.Point vector = centerLineVector;
            measureEntity.Vector = vector;

            Math.Point normal = Math.Point.ZVector;
            measureEntity.Normal = normal;

            // For example, drag points (0,0) and (0,1000) give a centre of (0,500). Projected onto
            // a centre line along x = −300, it becomes (−300,500).
            Math.Point centerPos = (dragStartPoint + dragEndPoint) / 2;
            measureEntity.Center = centerPos;

            //寸法位置を強制移動
            var position = measureEntity.Center;
            Point newPosition = centerLine.Project(position);
            measureEntity.Center = newPosition;

            //Gap
            measureEntity.Gap = MeasureEntityGapValue;
            //Offset
            measureEntity.Offset = 0;
            //端末記号
            measureEntity.ArrowTypeS = ValleLia.Drawing.EdgeMark.Type.FillTriangle;
            measureEntity.ArrowTypeE = ValleLia.Drawing.EdgeMark.Type.FillTriangle;

            measureEntity.ArrowW = 32;
            measureEntity.ArrowL = 60;
            measureEntity.ArrowD = 16;

            // Drag points are stored as given, not projected, so the extension lines reach back to
            // the measured features.
            measureEntity.DragPoint0 = dragStartPoint;
            measureEntity.DragPoint1 = dragEndPoint;

            measureEntity.TextAlignment = alignment;
            // Manual mode shows the given value string instead of a measured distance.
            measureEntity.Manualed = true;
            // Value is the text shown, for example "1000", or "×" followed by H elsewhere.
            measureEntity.Value = value;

            measureEntity.Background = true;

            return measureEntity;
        }
        private LineArrowed CreateArrowEntity(uint layerID, Point startPoint, Point endPoint)
        {
            // Leader arrows always use pen colour 7 and width 1, whatever the layer.
            var line = (LineArrowed)this.CreateEntity(typeof(ValleLia.Entities.General.LineArrowed));
            line.LayerID = layerID;
            line.PenColor = 7;
            line.PenWidth = 1;
            line.StartPoint = startPoint;
            line.EndPoint = endPoint;
            line.ArrowTypeE = ValleLia.Drawing.EdgeMark.Type.None;
            // The arrowhead is at the start point only, so callers pass the pointed-to spot as the
            // start.
            line.ArrowTypeS = ValleLia.Drawing.EdgeMark.Type.Arrow;
            line.ArrowD = 1.5f;
            line.ArrowL = 3;
            line.ArrowW = 2;

            return line;
        }
        #endregion

        #region ダクト品番情報
        /// <summary>
        /// The outline spans x=0..L and y=0..WH. The end lines extend 25 beyond both edges, and the
        /// flange lines are 25 inside each end.
        /// </summary>
        private DbEntities CreateStraightDuct(uint layerID, FabricateDuctCreateEntityArg arg)
        {
            var dbEntities = new DbEntities();

            //端部線
            {
                // The first end line lies on x = 0. The matching one on x = L is added after the
                // flanges.
                var start = new Point(0, -DuctFlangeOffset, 0);
                var end = new Point(0, arg.WH + DuctFlangeOffset, 0);
                var line = this.CreateLineEntity(layerID, PenColorDuct, PenWidthDuct, start, end);
                dbEntities.Add(line);
            }

            //□記載
            PointArray points;
            // The corners run (L,0) → (0,0) → (0,WH) → (L,WH), and the closed polyline returns to
            // (L,0), so the last side is the x = L edge.
            points = new PointArray();
            {
                var point = new Point(arg.L, 0.0, 0.0);
                points.Add(point);
            }
            {
                var point = new Point(0.0, 0.0, 0.0);
                points.Add(point);
            }
            {
                var point = new Point(0.0, arg.WH, 0.0);
                points.Add(point);
            }
            {
                var point = new Point(arg.L, arg.WH, 0.0);
                points.Add(point);
            }

            var pl1 = this.CreatePolylineEntity(layerID, PenColorDuct, PenWidthDuct, points, PaintFlags.None);
            dbEntities.Add(pl1);

            //品番ダクトのフランジ
            {
                var start = new Point(DuctFlangeOffset, 0, 0);
                var end = new Point(DuctFlangeOffset, arg.WH, 0);
                // Flange lines differ from end lines only in using PenWidthDuctFlange.
                var line = this.CreateLineEntity(layerID, PenColorDuct, PenWidthDuctFlange, start, end);
                dbEntities.Add(line);
            }
            {
                var start = new Point(arg.L - DuctFlangeOffset, 0, 0);
                var end = new Point(arg.L - DuctFlangeOffset, arg.WH, 0);
                var line = this.CreateLineEntity(layerID, PenColorDuct, PenWidthDuctFlange, start, end);
                dbEntities.Add(line);
            }

            //端部線
            {
                var start = new Point(arg.L, -DuctFlangeOffset, 0);
                var end = new Point(arg.L, arg.WH + DuctFlangeOffset, 0);
                var line = this.CreateLineEntity(layerID, PenColorDuct, PenWidthDuct, start, end);
                dbEntities.Add(line);
            }

            // Only the duct outline pieces are grouped. The dimension and text lists that the
            // entry points add later are not.
            this.Grouping(dbEntities);

            return dbEntities;
        }
        #endregion

        #region ボックスチャンバー品番情報
        private DbEntities CreateBoxChamber(uint layerID, FabricateDuctCreateEntityArg arg)
        {
            PointArray points;
            DbEntities dbEntities = new DbEntities();
            points = new PointArray();
            {
                var point = new Point(arg.L, 0.0, 0.0);
                points.Add(point);
            }
            {
                var point = new Point(0.0, 0.0, 0.0);
                points.Add(point);
            }
            {
                var point = new Point(0.0, arg.WH, 0.0);
                points.Add(point);
            }
            {
                var point = new Point(arg.L, arg.WH, 0.0);
                points.Add(point);
            }

            // The box chamber uses the same corner order as the straight duct, but with its own
            // pen. It has no end or flange lines and is not grouped.
            var pl1 = this.CreatePolylineEntity(layerID, PenColorBoxChamber, PenWidthBoxChamber, points, PaintFlags.None);
            dbEntities.Add(pl1);

            return dbEntities;
        }
        #endregion

        #region 接続系品番情報
        /// <summary>
        /// Builds the outline of the connecting piece for the current face. far = extent − L2 is
        /// the distance from port ① to the start of the port ② straight section. For example,
        /// L=1000 and L2=300 give far=700. When the Trigonometry setting is off, the Bottom face
        /// reuses the Top shape and Left reuses Right.
        /// </summary>
        private DbEntities CreateConnectingDuct(uint layerID, FabricateDuctCreateConnectingDuctEntityArg arg)
        {
            DbEntities dbEntities = new DbEntities();
            // Top and Bottom measure far along WH, and every other face along L. For example,
            // WH=800 and L2=200 on Top give far=600.
            var whD = arg.L;
            switch (arg.Plane)
            {
                case YFabricateDuctOpeningPlanes.Top:
                case YFabricateDuctOpeningPlanes.Bottom:
                    whD = arg.WH;
                    break;
            }
            //ポート②側までの距離
            var far = whD - arg.L2;
            String cfgPath = "Cmd.Drawing.FabricateDuctExportDialog.Chart.Trigonometry";
            // The parameter is inverted: a stored true (the default) means trigonometry is false,
            // which selects see-through (透過) drawing of rear faces.
            var trigonometry = !Application.Parameters.GetBoolean(cfgPath, true);
            var plane = arg.Plane;

            // When trigonometry is true (stored setting false), Bottom is drawn with the Top shape
            // and Left with the Right shape. When it is false, both get their own flipped shapes
            // below.
            if (plane == YFabricateDuctOpeningPlanes.Top ||
                (trigonometry && plane == YFabricateDuctOpeningPlanes.Bottom))
            {
                #region 上面
                // Port ① sits at y=0, offset by O2 horizontally with width W1. Port ② spans
                // x=0..W1+O2+O1 at y=far..far+L2. The slope runs between y=25 and far.
                Point point0 = new Point(arg.O2, 0, 0);
                Point point1 = new Point(arg.O2, DuctFlangeOffset, 0);
                Point point2 = new Point(0, far, 0);
                Point point3 = new Point(0, arg.L2 + far, 0);
                Point point4 = new Point(arg.W1 + arg.O2 + arg.O1, arg.L2 + far, 0);
                Point point5 = new Point(arg.W1 + arg.O2 + arg.O1, far, 0);
                Point point6 = new Point(arg.W1 + arg.O2, DuctFlangeOffset, 0);
                Point point7 = new Point(arg.W1 + arg.O2, 0, 0);

                // The points go from port ①'s left corner up the slope to port ②, across it and
                // back down. Closing the polyline then draws port ①'s edge from point7 to point0.
                var pp = new PointArray();
                pp.Add(point0);
                pp.Add(point1);
                pp.Add(point2);
                pp.Add(point3);
                pp.Add(point4);
                pp.Add(point5);
                pp.Add(point6);
                pp.Add(point7);

                var pgon = this.CreatePolylineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, pp, PaintFlags.None);
                dbEntities.Add(pgon);

                //稜線
                var ridgeLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuctFlange, PenPatternConnectingDuctRidgeLine, point2, point5);
                dbEntities.Add(ridgeLine);

                //フランジ
                var flangeLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuctFlange, point1, point6);
                dbEntities.Add(flangeLine);

                //端部線
                {
                    // The end line follows port ①'s edge at y = 0 and extends DuctFlangeOffset
                    // past both corners. For example, O2=100 and W1=400 span from 100 − offset to
                    // 500 + offset.
                    Point delta = new Point(DuctFlangeOffset, 0, 0);
                    var newPosition = point7 + delta;

                    Point delta2 = new Point(-DuctFlangeOffset, 0, 0);
                    var newPosition2 = point0 + delta2;

                    var mirror = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, newPosition2, newPosition);
                    dbEntities.Add(mirror);
                }
                #endregion
            }
            else if (plane == YFabricateDuctOpeningPlanes.Bottom)
            {
                #region 底面
                // This is the Top outline flipped vertically: port ②'s straight part is at y =
                // 0..L2 across the full width, and port ① is at the top, y = L2 + far, with its
                // flange DuctFlangeOffset below.
                Point point0 = new Point(0, 0, 0);
                Point point1 = new Point(0, arg.L2, 0);
                Point point2 = new Point(arg.O2, arg.L2 + far - DuctFlangeOffset, 0);
                Point point3 = new Point(arg.O2, arg.L2 + far, 0);
                Point point4 = new Point(arg.W1 + arg.O2, arg.L2 + far, 0);
                Point point5 = new Point(arg.W1 + arg.O2, arg.L2 + far - DuctFlangeOffset, 0);
                Point point6 = new Point(arg.W1 + arg.O2 + arg.O1, arg.L2, 0);
                Point point7 = new Point(arg.W1 + arg.O2 + arg.O1, 0, 0);

                var pp = new PointArray();
                pp.Add(point0);
                pp.Add(point1);
                pp.Add(point2);
                pp.Add(point3);
                pp.Add(point4);
                pp.Add(point5);
                pp.Add(point6);
                pp.Add(point7);

                var pgon = this.CreatePolylineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, pp, PaintFlags.None);
                dbEntities.Add(pgon);

                //稜線
                var ridgeLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuctFlange, PenPatternConnectingDuctRidgeLine, point1, point6);
                dbEntities.Add(ridgeLine);

                //フランジ
                var flangeLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuctFlange, point2, point5);
                dbEntities.Add(flangeLine);

                //端部線
                {
                    Point delta = new Point(DuctFlangeOffset, 0, 0);
                    var newPosition = point7 + delta;

                    Point delta2 = new Point(-DuctFlangeOffset, 0, 0);
                    var newPosition2 = point0 + delta2;

                    // Here the end line follows port ②'s bottom edge at y = 0, not port ①, because
                    // the shape is flipped.
                    var mirror = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, newPosition2, newPosition);
                    dbEntities.Add(mirror);
                }
                #endregion
            }
            else if (plane == YFabricateDuctOpeningPlanes.Right ||
                (trigonometry && plane == YFabricateDuctOpeningPlanes.Left))
            {
                #region 右面
                // Port ① stands at x = 0 with height H1. Port ②'s straight part spans x = far..far
                // + L2.
                Point point0 = new Point(0, 0, 0);
                Point point1 = new Point(DuctFlangeOffset, 0, 0);
                // The side view raises port ② by Z. For example, H1=400, H2=300 and Z=50 put port
                // ② between y=50 and y=350.
                Point point2 = new Point(far, arg.Z, 0);
                Point point3 = new Point(arg.L2 + far, arg.Z, 0);
                Point point4 = new Point(arg.L2 + far, arg.H2 + arg.Z, 0);
                Point point5 = new Point(far, arg.H2 + arg.Z, 0);
                Point point6 = new Point(DuctFlangeOffset, arg.H1, 0);
                Point point7 = new Point(0, arg.H1, 0);

                var pp = new PointArray();
                pp.Add(point0);
                pp.Add(point1);
                pp.Add(point2);
                pp.Add(point3);
                pp.Add(point4);
                pp.Add(point5);
                pp.Add(point6);
                pp.Add(point7);

                var pgon = this.CreatePolylineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, pp, PaintFlags.None);
                dbEntities.Add(pgon);

                //稜線
                var ridgeLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuctFlange, PenPatternConnectingDuctRidgeLine, point2, point5);
                dbEntities.Add(ridgeLine);

                //フランジ
                var flangeLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuctFlange, point1, point6);
                dbEntities.Add(flangeLine);

                //端部線
                {
                    // The end line is vertical along x = 0 and reaches DuctFlangeOffset below 0
                    // and above H1.
                    Point delta = new Point(0, DuctFlangeOffset, 0);
                    var newPosition = point7 + delta;

                    Point delta2 = new Point(0, -DuctFlangeOffset, 0);
                    var newPosition2 = point0 + delta2;

                    var mirror = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, newPosition2, newPosition);
                    dbEntities.Add(mirror);
                }
                #endregion
            }
            else if (plane == YFabricateDuctOpeningPlanes.Left)
            {
                #region 左面
                // Port ②'s straight part is at x = 0..L2 with height H2. Port ① sits at the far
                // end, x = L2 + far, with its flange DuctFlangeOffset inside it.
                Point point0 = new Point(0, 0, 0);
                Point point1 = new Point(arg.L2, 0, 0);
                // This mirrored side draws port ② at the far end, shifted down by Z.
                Point point2 = new Point(arg.L2 + far - DuctFlangeOffset, -arg.Z, 0);
                Point point3 = new Point(arg.L2 + far, -arg.Z, 0);
                Point point4 = new Point(arg.L2 + far, arg.H1 - arg.Z, 0);
                Point point5 = new Point(arg.L2 + far - DuctFlangeOffset, arg.H1 - arg.Z, 0);
                Point point6 = new Point(arg.L2, arg.H2, 0);
                Point point7 = new Point(0, arg.H2, 0);

                var pp = new PointArray();
                pp.Add(point0);
                pp.Add(point1);
                pp.Add(point2);
                pp.Add(point3);
                pp.Add(point4);
                pp.Add(point5);
                pp.Add(point6);
                pp.Add(point7);

                var pgon = this.CreatePolylineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, pp, PaintFlags.None);
                dbEntities.Add(pgon);

                //稜線
                var ridgeLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuctFlange, PenPatternConnectingDuctRidgeLine, point1, point6);
                dbEntities.Add(ridgeLine);

                //フランジ
                var flangeLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuctFlange, point2, point5);
                dbEntities.Add(flangeLine);

                //端部線
                {
                    // Unlike the other branches, the end line is drawn at port ①'s end, from
                    // point3 to point4, and reaches DuctFlangeOffset past each.
                    Point delta = new Point(0, DuctFlangeOffset, 0);
                    var newPosition = point4 + delta;

                    Point delta2 = new Point(0, -DuctFlangeOffset, 0);
                    var newPosition2 = point3 + delta2;

                    var mirror = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, newPosition2, newPosition);
                    dbEntities.Add(mirror);
                }
                #endregion
            }
            else if (plane == YFabricateDuctOpeningPlanes.Back)
            {
                #region 背面
                // The Back view draws only port ②'s W2 × H2 rectangle, with no ridge, flange or
                // end lines.
                var pp = new PointArray();
                {
                    Point point = new Point(0, 0, 0);
                    pp.Add(point);
                }
                {
                    Point point = new Point(arg.W2, 0, 0);
                    pp.Add(point);
                }
                {
                    Point point = new Point(arg.W2, arg.H2, 0);
                    pp.Add(point);
                }
                {
                    Point point = new Point(0, arg.H2, 0);
                    pp.Add(point);
                }

                var pgon = this.CreatePolylineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, pp, PaintFlags.None);
                dbEntities.Add(pgon);
                #endregion
            }
            // Any other face, such as Front, falls through all branches and returns an empty list.
            return dbEntities;
        }

        /// <summary>
        /// 接続口の番号（①②）を文字として作成します。
        /// </summary>
        private DbEntities CreateConnectingPortNumber(uint layerID, double posLeftX, FabricateDuctCreateEntityArg arg)
        {
            var dbEntities = new DbEntities();
            {
                // Both marks sit 100 below the outline: ① at posLeftX and ② 100 past L. For
                // example, L=1000 puts ② at (1100,−100). Callers pass −100 for ①, which mirrors
                // ②'s offset.
                var pos = new Point(posLeftX, -100, 0);
                var text = this.CreateTextEntity(layerID, PortNumberFontSize, 0, Alignment.Center, "①", pos);
                dbEntities.Add(text);
            }
            {
                var position = new Point(arg.L + 100, -100, 0);
                var text = this.CreateTextEntity(layerID, PortNumberFontSize, 0, Alignment.Center, "②", position);
                dbEntities.Add(text);
            }

            return dbEntities;
        }
        #endregion

        #region 開口系品番情報

        /// <summary>
        /// 開口を作ります。
        /// </summary>
        private DbEntities CreateOpening(uint layerID, short penPattern, Dictionary<String, KeyValuePair<String, String>> opening)
        {
            var dbEntities = new DbEntities();

            // Each missing required key returns an empty list, so an incomplete opening draws
            // nothing.
            if (!opening.ContainsKey("開口の形状"))
            {
                return dbEntities;
            }

            if (!opening.ContainsKey("X"))
            {
                return dbEntities;
            }

            if (!opening.ContainsKey("Y"))
            {
                return dbEntities;
            }

            // The opening must have all four rectangle size keys, or D together with its
            // extension. Only then is it drawn.
            if ((!opening.ContainsKey("W") || !opening.ContainsKey("H") || !opening.ContainsKey("開口の拡張W") || !opening.ContainsKey("開口の拡張H"))
                && (!opening.ContainsKey("D") || !opening.ContainsKey("開口の拡張D")))
            {
                return dbEntities;
            }

            var shape = opening["開口の形状"];
            String shapeNumber = "1";
            // Only shape "1" is a rectangle. Any other shape value is drawn as a circle.
            var isRectangle = (shape.Key == shapeNumber);
            var xValObj = opening["X"];
            // Numbers are read from each entry's Key. Only 開口面 is read from Value, in
            // CreateOpeningIndicator.
            var x = StringConvert.ToDouble(xValObj.Key);
            var yValObj = opening["Y"];
            var y = StringConvert.ToDouble(yValObj.Key);

            if (isRectangle)
            {
                var wValObj = opening["開口の拡張W"];
                var extendW = StringConvert.ToDouble(wValObj.Key);
                var hValObj = opening["開口の拡張H"];
                var extendH = StringConvert.ToDouble(hValObj.Key);

                // 開口
                {
                    var rect = (ValleLia.Entities.General.Rectangle)this.CreateEntity(typeof(ValleLia.Entities.General.Rectangle));
                    rect.LayerID = layerID;
                    rect.PenColor = PenColorOpening;
                    rect.PenWidth = PenWidthDuctOpening;
                    // penPattern is non-zero only for faces the entry points draw see-through.
                    rect.PenPattern = penPattern;


                    Point normal = Math.Point.ZVector;
                    rect.Normal = normal;
                    // X and Y go straight to the base point. The dimension builders treat them as
                    // the opening's centre.
                    Point basePoint = new Point(x, y, 0);
                    rect.BasePoint = basePoint;
                    Point vector = Math.Point.XVector;
                    rect.Vector = vector;
                    var wValue = opening["W"];
                    // The enlargement is added on both sides. For example, W=200 and 開口の拡張W=10
                    // give a drawn width of 220.
                    rect.Width = StringConvert.ToDouble(wValue.Key) + (extendW * 2);
                    var hValue = opening["H"];
                    rect.Height = StringConvert.ToDouble(hValue.Key) + (extendH * 2);

                    dbEntities.Add(rect);
                }
            }
            else //丸
            {
                var extendObj = opening["開口の拡張D"];
                var extendD = StringConvert.ToDouble(extendObj.Key);

                // 開口
                {
                    var circle = (ValleLia.Entities.General.Circle)this.CreateEntity(typeof(ValleLia.Entities.General.Circle));
                    circle.LayerID = layerID;
                    circle.PenColor = PenColorOpening;
                    circle.PenWidth = PenWidthDuctOpening;
                    circle.PenPattern = penPattern;

                    Point normal = Math.Point.ZVector;
                    circle.Normal = normal;
                    Point basePoint = new Point(x, y, 0);
                    circle.BasePoint = basePoint;
                    Point vector = Math.Point.XVector;
                    circle.Vector = vector;
                    var dValue = opening["D"];
                    // For example, D=150 and 開口の拡張D=5 give a radius of 80.
                    circle.Radius = StringConvert.ToDouble(dValue.Key) * 0.5 + extendD;

                    dbEntities.Add(circle);
                }
            }
            return dbEntities;
        }

        /// <summary>
        /// 開口の指示線を作ります。
        /// </summary>
        private DbEntities CreateOpeningIndicator(uint layerID, FabricateDuctCreateEntityArg arg)
        {
            var dbEntities = new DbEntities();
            // The dictionary groups openings by the face's display text. Each tuple holds the
            // opening number, X and Y.
            var dict = new Dictionary<string, List<Tuple<string, double, double>>>();
            // get_ValueOfName maps a face's display text to a plane name, which is compared with
            // the enum's ToString.
            var valueList = Application.ValueLists["FabricateDuctOutputOpeningFaces"];

            int addOpeningCount = 0;
            // Openings with no face, number or X are skipped without notice.
            foreach (var opening in arg.ExportValue.Openings)
            {
                if (!opening.ContainsKey("開口面"))
                {
                    continue;
                }
                if (!opening.ContainsKey("開口番号"))
                {
                    continue;
                }
                if (!opening.ContainsKey("X"))
                {
                    continue;
                }

                var openingFaceObj = opening["開口面"];
                var openingFace = openingFaceObj.Value;
                var openingNumObj = opening["開口番号"];
                var openingNum = openingNumObj.Key;
                var st_x = StringConvert.ToDouble(opening["X"].Key);
                var st_y = StringConvert.ToDouble(opening["Y"].Key);

                var inputPlane = YFabricateDuctOpeningPlanes.Top;
                // Openings on Top get no leader here. They only raise addOpeningCount, which
                // lengthens the other faces' leaders.
                if (valueList.get_ValueOfName(openingFace) == inputPlane.ToString())
                {
                    addOpeningCount += 1;
                    continue;
                }

                if (!dict.ContainsKey(openingFace))
                {
                    dict[openingFace] = new List<Tuple<string, double, double>>();
                }
                dict[openingFace].Add(Tuple.Create(openingNum, st_x, st_y));
            }

            //上面の加工穴情報が1つでもあれば、指示線のオフセット量を250から500へ拡張する
            double indicatorLength;
            // For example, with two Top openings, front leaders end 540 below the outline and back
            // leaders end 150+540 above it.
            if (addOpeningCount > 0)
            {
                indicatorLength = 500;
            }
            else
            {
                indicatorLength = 250;
            }
            var X_offset = indicatorLength + 40;
            var Y_offset = addOpeningCount * 250 + 40;

            // Only each tuple's opening number and X are used below. X places the leader along the
            // matching outline edge.
            foreach (var side in dict.Keys)
            {
                foreach (var val in dict[side])
                {
                    string openingFace = valueList.get_ValueOfName(side);

                    double posX;
                    double posY;
                    double posEndX;
                    double posEndY;
                    double textPosX;
                    double textPosY;
                    // For example, with no Top openings a Front leader runs from (X,0) down to
                    // (X,−290), and its text sits OpeningIndicatorTextPosFromArrow below that.
                    if (openingFace == YFabricateDuctOpeningPlanes.Front.ToString())
                    {
                        posX = val.Item2;
                        posEndX = val.Item2;
                        textPosX = val.Item2;
                        posY = 0;
                        posEndY = 0 - X_offset;
                        textPosY = posEndY - OpeningIndicatorTextPosFromArrow;
                    }
                    else if (openingFace == YFabricateDuctOpeningPlanes.Back.ToString())
                    {
                        posX = val.Item2;
                        posEndX = val.Item2;
                        textPosX = val.Item2;
                        posY = arg.WH;
                        posEndY = posY + 150 + Y_offset;
                        textPosY = posEndY + OpeningIndicatorTextPosFromArrow;
                    }
                    else if (openingFace == YFabricateDuctOpeningPlanes.Left.ToString())
                    {
                        // Left leaders run from the x = 0 edge out to x = −400, always the same
                        // length whatever the Top count.
                        posX = 0;
                        posEndX = -400;
                        textPosX = posEndX - OpeningIndicatorTextPosFromArrow;
                        // Left-face positions are measured from the far edge, so Y is WH − X.
                        posY = arg.WH - val.Item2;
                        posEndY = arg.WH - val.Item2;
                        textPosY = arg.WH - val.Item2;
                    }
                    else if (openingFace == YFabricateDuctOpeningPlanes.Right.ToString())
                    {
                        // Right leaders run from the x = L edge out to L + 400 at height X. For
                        // example, L=1000 and X=300 give (1000,300) to (1400,300).
                        posX = arg.L;
                        posEndX = posX + 250 + 150;
                        textPosX = posEndX + OpeningIndicatorTextPosFromArrow;
                        posY = val.Item2;
                        posEndY = val.Item2;
                        textPosY = val.Item2;
                    }
                    else
                    {
                        // Top and unmapped faces are skipped. Top entries never reach here because
                        // they were counted instead.
                        continue;
                    }

                    var colPos = new Point(posEndX, posEndY, 0);
                    var colEnd = new Point(posX, posY, 0);

                    // The outline point is passed as the start, so the arrowhead lands on the duct
                    // edge and the free end carries the label.
                    var colLine = this.CreateArrowEntity(layerID, colEnd, colPos);

                    var textPosVar = new Point(textPosX, textPosY, 0);

                    // The label is the opening number in square brackets, for example "[3]".
                    var startStr = "[";
                    var endStr = "]";
                    var text = this.CreateTextEntity(layerID, OpeningIndicatorFontSize, 0, Alignment.Center, startStr + val.Item1 + endStr, textPosVar);

                    dbEntities.Add(colLine);
                    dbEntities.Add(text);
                }
            }

            return dbEntities;
        }
        #endregion

        #region 測定寸法
        /// <summary>
        /// In the Top view, the height label shows W and a rotated "×H" text. Other faces show WH.
        /// </summary>
        private DbEntities CreateMeasureHW(uint layerID, FabricateDuctCreateEntityArg arg, List<Dictionary<String, KeyValuePair<String, String>>> openingsOnPlane)
        {
            DbEntities dbEntities = new DbEntities();
            {
                var value = "";
                // The Top view labels the height with W and adds "×H" below. Every other face
                // shows WH alone.
                if (arg.Plane == YFabricateDuctOpeningPlanes.Top)
                {
                    value = arg.W.ToString();
                }
                else
                {
                    value = arg.WH.ToString();
                }

                var start = new Point(-MeasureHWOffsetX, arg.WH, 0);
                var end = new Point(-MeasureHWOffsetX, 0, 0);
                var dragStart = new Point(-MeasureEntityOffsetValue, arg.WH, 0);
                var dragEnd = new Point(-MeasureEntityOffsetValue, 0, 0);
                // Passing the y = 0 points first makes the centre line run upward, so the
                // dimension's Vector is +Y.
                var line = this.CreateMeasureEntity(layerID, dragEnd, dragStart, end, start, Alignment.Top, value);
                dbEntities.Add(line);
            }

            if (arg.Plane == YFabricateDuctOpeningPlanes.Top)
            {
                // The "×H" text is rotated 90 degrees at mid-height on the dimension line,
                // anchored by its bottom. For example, WH=600 puts it at y = 300.
                var start = new Point(-MeasureHWOffsetX, arg.WH * 0.5, 0);
                var value = "×" + arg.H.ToString();
                var text = this.CreateTextEntity(layerID, MeasureValueFontSize, 90, Alignment.Bottom, value, start);
                dbEntities.Add(text);
            }

            // Opening columns are always added. An empty opening list yields an empty list.
            dbEntities.Add(this.CreateOpeningMeasureHW(layerID, arg, openingsOnPlane));

            return dbEntities;
        }
        /// <summary>
        /// Only Top splits the height into the run from port ① to the start of port ② plus the L2
        /// port ② length. For example, WH=1000 and L2=300 give 700 and 300, with the overall 1000
        /// drawn at twice the offset.
        /// </summary>
        private DbEntities CreateMeasureConnectingDuctHW(uint layerID, FabricateDuctCreateConnectingDuctEntityArg arg, List<Dictionary<String, KeyValuePair<String, String>>> openingsOnPlane)
        {
            DbEntities dbEntities = new DbEntities();
            if (arg.Plane == YFabricateDuctOpeningPlanes.Top)
            {
                var value1 = arg.L2;
                var value2 = arg.WH - value1;

                // 全高
                var value1at = arg.WH;

                {
                    // The overall height sits at twice the offset, outside the two split
                    // dimensions that share the single-offset line.
                    var start = new Point(-MeasureHWOffsetX * 2, arg.WH, 0);
                    var end = new Point(-MeasureHWOffsetX * 2, 0, 0);
                    var dragStart = new Point(-MeasureEntityOffsetValue, arg.WH, 0);
                    var dragEnd = new Point(-MeasureEntityOffsetValue, 0, 0);
                    var line1 = this.CreateMeasureEntity(layerID, dragEnd, dragStart, end, start, Alignment.Top, value1at.ToString());
                    dbEntities.Add(line1);
                }

                // ポート①からポート②の手前まで
                {
                    // The lower segment's drag end is at port ①'s corner, x = O2, not the outline
                    // edge, so its extension line starts at the port.
                    var start = new Point(-MeasureHWOffsetX, value2, 0);
                    var end = new Point(-MeasureHWOffsetX, 0, 0);
                    var dragStart = new Point(-MeasureEntityOffsetValue, value2, 0);
                    var dragEnd = new Point(arg.O2 - MeasureEntityOffsetValue, 0, 0);
                    var line1 = this.CreateMeasureEntity(layerID, dragEnd, dragStart, end, start, Alignment.Top, value2.ToString());
                    dbEntities.Add(line1);
                }

                // ポート②の長さ
                {
                    // The upper segment spans from the split point up to WH and shows L2.
                    var start = new Point(-MeasureHWOffsetX, arg.WH, 0);
                    var end = new Point(-MeasureHWOffsetX, value2, 0);
                    var dragStart = new Point(-MeasureEntityOffsetValue, arg.WH, 0);
                    var dragEnd = new Point(-MeasureEntityOffsetValue, value2, 0);
                    var line1 = this.CreateMeasureEntity(layerID, dragEnd, dragStart, end, start, Alignment.Top, value1.ToString());
                    dbEntities.Add(line1);
                }
            }
            else
            {
                // Other faces get one WH dimension, with no split.
                var value = arg.WH;
                var start = new Point(-MeasureHWOffsetX, arg.WH, 0);
                var end = new Point(-MeasureHWOffsetX, 0, 0);
                var dragStart = new Point(-MeasureEntityOffsetValue, arg.WH, 0);
                var dragEnd = new Point(-MeasureEntityOffsetValue, 0, 0);
                var line = this.CreateMeasureEntity(layerID, dragEnd, dragStart, end, start, Alignment.Top, value.ToString());
                dbEntities.Add(line);
            }

            dbEntities.Add(this.CreateOpeningMeasureHW(layerID, arg, openingsOnPlane));

            return dbEntities;
        }

        /// <summary>
        /// Openings are processed in reverse, and each one gets its own column at L + 250×(i+1).
        /// The first opening sits nearest the outline.
        /// </summary>
        private DbEntities CreateOpeningMeasureHW(uint layerID, FabricateDuctCreateEntityArg arg, List<Dictionary<String, KeyValuePair<String, String>>> openingsOnPlane)
        {
            DbEntities dbEntities = new DbEntities();
            for (int i = openingsOnPlane.Count - 1; i >= 0; --i)
            {
                var opening = openingsOnPlane[i];
                if (opening.ContainsKey("X")
                    && opening.ContainsKey("Y"))
                {
                    var x_obj = opening["X"];
                    var x = StringConvert.ToDouble(x_obj.Key);
                    var y_obj = opening["Y"];
                    var y = StringConvert.ToDouble(y_obj.Key);
                    // For example, L=1000 gives columns at 1250, 1500 and so on, each showing Y
                    // and WH − Y for one opening.
                    var value = arg.L + (MeasureLOffsetY * (i + 1));
                    // For example, WH=800 and Y=300 in a column at L + 250 show 300 from y = 0 to
                    // Y, and 500 from Y to WH. Both are dragged from the opening's centre.
                    var start0 = new Point(value, y, 0);
                    var start1 = new Point(arg.L + MeasureEntityGapValue, 0, 0);
                    var end0 = new Point(x, y, 0);
                    var end1 = new Point(value, 0, 0);
                    var line0 = this.CreateMeasureEntity(layerID, start1, end0, end1, start0, Alignment.Top, y.ToString());

                    var value0 = arg.WH - y;
                    var start2 = new Point(value, arg.WH, 0);
                    var start3 = new Point(value, y, 0);
                    var value1 = arg.L + MeasureEntityGapValue;
                    var end2 = new Point(value1, arg.WH, 0);
                    var end3 = new Point(x, y, 0);
                    var line2 = this.CreateMeasureEntity(layerID, end3, end2, start3, start2, Alignment.Top, value0.ToString());
                    dbEntities.Add(line0);
                    dbEntities.Add(line2);
                }
            }

            // A second pass adds each rectangular opening's height. Round openings fail the key
            // check, because they have no W or H.
            for (int i = openingsOnPlane.Count - 1; i >= 0; --i)
            {
                var opening = openingsOnPlane[i];
                if (opening.ContainsKey("開口の形状")
                    && opening.ContainsKey("開口の拡張W")
                    && opening.ContainsKey("開口の拡張H")
                    && opening.ContainsKey("X")
                    && opening.ContainsKey("Y")
                    && opening.ContainsKey("W")
                    && opening.ContainsKey("H")
                    )
                {
                    var shapeObj = opening["開口の形状"];
                    String shapeString = "1";
                    // The key check only needs the extension keys. Even so, only shape "1" gets a
                    // height dimension.
                    var isRect = (shapeObj.Key == shapeString);
                    if (isRect)
                    {
                        var wExtObj = opening["開口の拡張W"];
                        var extW = StringConvert.ToDouble(wExtObj.Key);
                        var hExtObj = opening["開口の拡張H"];
                        var extH = StringConvert.ToDouble(hExtObj.Key);

                        var xObj = opening["X"];
                        var x = StringConvert.ToDouble(xObj.Key);
                        var yObj = opening["Y"];
                        var y = StringConvert.ToDouble(yObj.Key);
                        var wObj = opening["W"];
                        // w and h are half sizes including the enlargement. The printed height is
                        // 2h; for example, H=200 and 開口の拡張H=10 print 220.
                        var w = StringConvert.ToDouble(wObj.Key) * 0.5 + extW;
                        var hObj = opening["H"];
                        var h = StringConvert.ToDouble(hObj.Key) * 0.5 + extH;
                        var height = h * 2;

                        // centerX holds x − w, which is the opening's left edge when X is its
                        // centre.
                        var centerX = x - w;
                        var posX = centerX;

                        var posY = y - h;
                        var posStartY = y + h;

                        var start0 = new Point(posX, posY, 0);
                        var start1 = new Point(posX, posStartY, 0);
                        // The height dimension sits 1.5 × MeasureEntityGapValue left of that edge,
                        // between y − h and y + h.
                        var affsetY = MeasureEntityGapValue * 1.5;
                        var end0 = new Point(posX - affsetY, posY, 0);
                        var end1 = new Point(posX - affsetY, posStartY, 0);
                        var line2 = this.CreateMeasureEntity(layerID, start0, start1, end0, end1, Alignment.Top, height.ToString());
                        dbEntities.Add(line2);
                    }
                }
            }
            return dbEntities;
        }
        /// <summary>
        /// With openings on the face, the L dimension moves down a further 250 to leave room for
        /// the opening width dimensions at −250.
        /// </summary>
        private DbEntities CreateMeasureL(uint layerID, FabricateDuctCreateEntityArg arg, List<Dictionary<String, KeyValuePair<String, String>>> openingsOnPlane)
        {
            DbEntities dbEntities = new DbEntities();
            Double value;
            // With openings on the face, the L dimension sits at −2 × MeasureHWOffsetX. Without
            // them it sits at −MeasureHWOffsetX.
            if (openingsOnPlane.Count > 0)
            {
                value = MeasureHWOffsetX;
            }
            else
            {
                value = 0;
            }
            var offset = -MeasureHWOffsetX - value;
            {
                // The dimension runs from x = 0 to L and is dragged from just below the outline.
                // Its label is L.
                var start = new Point(arg.L, offset, 0);
                var end = new Point(0, offset, 0);
                var dragStart = new Point(arg.L, -MeasureEntityOffsetValue, 0);
                var dragEnd = new Point(0, -MeasureEntityOffsetValue, 0);
                var line = this.CreateMeasureEntity(layerID, dragEnd, dragStart, end, start, Alignment.Top, arg.L.ToString());
                dbEntities.Add(line);
            }

            // The per-opening rows are added even when no openings exist, which adds an empty
            // list.
            dbEntities.Add(this.CreateOpeningMeasureL(layerID, arg, openingsOnPlane));

            return dbEntities;
        }
        private DbEntities CreateMeasureConnectingDuctL(uint layerID, FabricateDuctCreateConnectingDuctEntityArg arg, List<Dictionary<String, KeyValuePair<String, String>>> openingsOnPlane)
        {
            DbEntities dbEntities = new DbEntities();
            Double value;
            if (openingsOnPlane.Count > 0)
            {
                value = MeasureHWOffsetX;
            }
            else
            {
                value = 0;
            }
            var offset = -MeasureHWOffsetX - value;
            // This uses WH − L2 for far even when the face is not Top, where it matches
            // CreateConnectingDuct only for Top and Bottom.
            var far = arg.WH - arg.L2;

            // Only Top splits the bottom edge into port ①, O1 and O2, and adds port ②'s size
            // above. Other faces show L alone.
            if (arg.Plane == YFabricateDuctOpeningPlanes.Top)
            {
                // ポート①の幅と高さ
                {
                    // Port ①'s width spans x = O2..O2 + W1. The "×H1" text is centred under it on
                    // the same line.
                    var start = new Point(arg.O2 + arg.W1, offset, 0);
                    var end = new Point(arg.O2, offset, 0);
                    var dragStart = new Point(arg.O2 + arg.W1, -MeasureEntityOffsetValue, 0);
                    var dragEnd = new Point(arg.O2, -MeasureEntityOffsetValue, 0);
                    var line = this.CreateMeasureEntity(layerID, dragEnd, dragStart, end, start, Alignment.Top, arg.W1.ToString());

                    var textPos = new Point(arg.W1 * 0.5 + arg.O2, offset, 0);
                    var text = this.CreateTextEntity(layerID, MeasureValueFontSize, 0, Alignment.Bottom, "×" + arg.H1.ToString(), textPos);

                    dbEntities.Add(line);
                    dbEntities.Add(text);
                }

                // dragY lets the O1 and O2 extension lines reach up to where port ② starts, since
                // those offsets are measured against port ②.
                var dragY = far - MeasureEntityOffsetValue;
                // O1
                {
                    double o1;
                    // The absolute flag comes from SetAbs; without it, a negative offset is
                    // printed with its sign.
                    if (arg.IsO1Abs)
                    {
                        o1 = System.Math.Abs(arg.O1);
                    }
                    else
                    {
                        o1 = arg.O1;
                    }

                    // The O1 dimension spans from port ①'s right edge to W2. For example, O2=100,
                    // W1=400 and W2=600 span 500..600. Its label is o1, not the span.
                    var start = new Point(arg.W2, offset, 0);
                    var end = new Point(arg.O2 + arg.W1, offset, 0);
                    var dragStart = new Point(arg.W2, dragY, 0);
                    var dragEnd = new Point(arg.O2 + arg.W1, -MeasureEntityOffsetValue, 0);
                    var line = this.CreateMeasureEntity(layerID, dragEnd, dragStart, end, start, Alignment.Top, o1.ToString());
                    dbEntities.Add(line);
                }

                // O2
                {
                    double o2;
                    if (arg.IsO2Abs)
                    {
                        o2 = System.Math.Abs(arg.O2);
                    }
                    else
                    {
                        o2 = arg.O2;
                    }

                    // The O2 dimension spans x = 0..O2. Its left drag point is at port ②'s level.
                    var start = new Point(arg.O2, offset, 0);
                    var end = new Point(0, offset, 0);
                    var dragStart = new Point(arg.O2, -MeasureEntityOffsetValue, 0);
                    var dragEnd = new Point(0, dragY, 0);
                    var line = this.CreateMeasureEntity(layerID, dragEnd, dragStart, end, start, Alignment.Top, o2.ToString());
                    dbEntities.Add(line);
                }

                // ポート②の幅と高さ
                {
                    // Port ② dimensions sit above the opening columns, with 250 per opening, so
                    // they never overlap them.
                    value = openingsOnPlane.Count * MeasureLOffsetY;
                    offset = arg.WH + MeasureHWOffsetX + value + MeasureEntityGapValue;

                    var start = new Point(arg.W2, offset, 0);
                    var end = new Point(0, offset, 0);
                    var dragStart = new Point(arg.W2, arg.WH + MeasureEntityGapValue, 0);
                    var dragEnd = new Point(0, arg.WH + MeasureEntityGapValue, 0);
                    var line = this.CreateMeasureEntity(layerID, dragEnd, dragStart, end, start, Alignment.Top, arg.W2.ToString());

                    var textPos = new Point(arg.W2 * 0.5, offset, 0);
                    var text = this.CreateTextEntity(layerID, MeasureValueFontSize, 0, Alignment.Bottom, "×" + arg.H2.ToString(), textPos);

                    dbEntities.Add(line);
                    dbEntities.Add(text);
                }

                // 高さの合わせ方の表記
                var tateH = this.ReplaceZValueRectDuct(arg.H1, arg.H2, arg.Z);
                if (!string.IsNullOrEmpty(tateH))
                {
                    // The alignment note arrow is placed at 10% of W1 past port ①'s left edge. A
                    // negative O2 is clamped to 0, so the arrow stays inside the outline.
                    var textOffset1 = System.Math.Max(arg.O2, 0);
                    // The arrow runs between y = 400 and y = 50, with its head on the y = 400
                    // point passed as start. For example, W1=400 and O2=−50 put it at x = 40 and
                    // the note at x = 80.
                    var end3 = new Point(0.1 * arg.W1 + textOffset1, 50, 0);
                    var end4 = new Point(0.1 * arg.W1 + textOffset1, 400, 0);
                    var seiLine = this.CreateArrowEntity(layerID, end4, end3);

                    // The note sits at half the slope height, 0.5 × far, and is left-aligned.
                    var posOffset = new Point(0.2 * arg.W1 + textOffset1, 0.5 * far, 0);
                    var seiText = this.CreateTextEntity(layerID, ConnectingDuctAlignFontSize, 0, Alignment.Left, tateH, posOffset);

                    dbEntities.Add(seiLine);
                    dbEntities.Add(seiText);
                }
            }
            else
            {
                {
                    // Other faces use the plain L dimension at the same offset as CreateMeasureL.
                    var start = new Point(arg.L, offset, 0);
                    var end = new Point(0, offset, 0);
                    var dragStart = new Point(arg.L, -MeasureEntityOffsetValue, 0);
                    var dragEnd = new Point(0, -MeasureEntityOffsetValue, 0);
                    var line = this.CreateMeasureEntity(layerID, dragEnd, dragStart, end, start, Alignment.Top, arg.L.ToString());

                    dbEntities.Add(line);
                }
            }

            // Opening rows are added for every face, Top included.
            dbEntities.Add(this.CreateOpeningMeasureL(layerID, arg, openingsOnPlane));

            return dbEntities;
        }

        private DbEntities CreateOpeningMeasureL(uint layerID, FabricateDuctCreateEntityArg arg, List<Dictionary<String, KeyValuePair<String, String>>> openingsOnPlane)
        {
            DbEntities dbEntities = new DbEntities();
            // Rows are built from last to first, and each row's height comes from its index, so
            // the first opening sits nearest the outline.
            for (int i = openingsOnPlane.Count - 1; i >= 0; --i)
            {
                var opening = openingsOnPlane[i];
                if (opening.ContainsKey("開口の形状")
                    && opening.ContainsKey("X")
                    && opening.ContainsKey("Y")
                    && opening.ContainsKey("開口番号")
                    )
                {
                    // Rectangles need their size and extension keys, and circles need D and its
                    // extension. Anything else gets no rows.
                    if ((opening.ContainsKey("W")
                        && opening.ContainsKey("H")
                        && opening.ContainsKey("開口の拡張W")
                        && opening.ContainsKey("開口の拡張H")) ||
                        (opening.ContainsKey("D")
                        && opening.ContainsKey("開口の拡張D")))
                    {
                        var xObj = opening["X"];
                        var x = StringConvert.ToDouble(xObj.Key);
                        var yObj = opening["Y"];
                        var y = StringConvert.ToDouble(yObj.Key);
                        // Each opening gets its own row at WH + 250×(i+1), showing X and L − X.
                        var val = arg.WH + ((i + 1) * MeasureLOffsetY);
                        var start0 = new Point(x, val, 0);
                        var start1 = new Point(0, val, 0);

                        // For example, L=1000 and X=300 give 300 for 0..X and 700 for X..L in row
                        // WH + 250 × (i + 1). Both are dragged from the opening's centre.
                        var end0 = new Point(x, y, 0);
                        var end1 = new Point(0, arg.WH + MeasureEntityGapValue, 0);
                        var line0 = this.CreateMeasureEntity(layerID, end1, end0, start1, start0, Alignment.Top, x.ToString());
                        dbEntities.Add(line0);

                        var value = arg.L - x;
                        var start2 = new Point(arg.L, val, 0);
                        var start3 = new Point(x, val, 0);
                        var offset = arg.WH + MeasureEntityGapValue;
                        var end2 = new Point(x, y, 0);
                        var end3 = new Point(arg.L, offset, 0);
                        var line1 = this.CreateMeasureEntity(layerID, end2, end3, start3, start2, Alignment.Top, value.ToString());
                        dbEntities.Add(line1);

                        var shapeObj = opening["開口の形状"];
                        String valueShape = "1";
                        // Shape "1" reads W and H. Any other shape reads D for both width and
                        // height.
                        var isRect = (shapeObj.Key == valueShape);
                        var aObj = opening["開口番号"];
                        var opNum = aObj.Key;

                        double width;
                        double height;
                        double extW;
                        double halfHeight;
                        if (isRect)
                        {
                            var wObj = opening["W"];
                            width = StringConvert.ToDouble(wObj.Key);
                            var hObj = opening["H"];
                            height = StringConvert.ToDouble(hObj.Key);
                            var wExtObj = opening["開口の拡張W"];
                            extW = StringConvert.ToDouble(wExtObj.Key);
                            var hExtObj = opening["開口の拡張H"];
                            var extH = StringConvert.ToDouble(hExtObj.Key);
                            halfHeight = height * 0.5 + extH;
                        }
                        else
                        {
                            // For a round opening, the width dimension's extension line starts at
                            // the centre height.
                            var dObj = opening["D"];
                            width = StringConvert.ToDouble(dObj.Key);
                            var hObj = opening["D"];
                            height = StringConvert.ToDouble(hObj.Key);
                            var hExtObj = opening["開口の拡張D"];
                            extW = StringConvert.ToDouble(hExtObj.Key);

                            // Round openings use the centre Y for the width dimension, since no
                            // height offset applies.
                            halfHeight = 0;
                        }

                        // This is the half width including the enlargement. For example, D=150 and
                        // 開口の拡張D=5 give 80, so 160 is printed.
                        var seiVal = width * 0.5 + extW;

                        // posOffset and posOffset2 are the opening's right and left edges
                        // including the enlargement.
                        var posOffset = x + seiVal;
                        var posOffset2 = x - seiVal;
                        var posOffset3 = y - halfHeight;

                        // The width dimension lies below the outline at y = −MeasureHWOffsetX,
                        // dragged from the rectangle's bottom edge or the circle's centre line.
                        var drag0 = new Point(posOffset2, posOffset3, 0);
                        var drag1 = new Point(posOffset, posOffset3, 0);
                        var end30 = new Point(posOffset2, -MeasureHWOffsetX, 0);
                        var end31 = new Point(posOffset, -MeasureHWOffsetX, 0);

                        var line2 = this.CreateMeasureEntity(layerID, drag0, drag1, end30, end31, Alignment.Top, (seiVal * 2).ToString());

                        // The bracketed number is centred at X on the same line. It is anchored by
                        // its bottom, so it sits above the line.
                        var rightTop = new Point(x, -MeasureHWOffsetX, 0);
                        var text = this.CreateTextEntity(layerID, ConnectingDuctAlignFontSize, 0, Alignment.Bottom, "[" + opNum + "]", rightTop);
                        dbEntities.Add(line2);
                        dbEntities.Add(text);
                    }
                }
            }
            return dbEntities;
        }
        #endregion

        /// <summary>
        /// Draws the bottom-end mark: an 80 line along lineVector, and a filled triangle with its
        /// apex 40 from the line end and base points at 15 and 65. triangleHight sets which side
        /// the triangle points to and its height.
        /// </summary>
        private DbEntities CreateBottomEndMark(uint layerID, Point lineVector, Point lineStartPoint, Double triangleHight)
        {
            var dbEntities = new DbEntities();
            //線
            {
                // The mark's line runs BottomEndMarkLineLength along lineVector and uses pen
                // colour 1.
                Point end = lineVector * BottomEndMarkLineLength;
                Point lineEndPoint = lineStartPoint + end;

                var line = this.CreateLineEntity(layerID, 1, lineStartPoint, lineEndPoint);
                dbEntities.Add(line);
            }

            //三角
            var points = new PointArray();
            // The apex lies on the line. The two base points lie triangleHight to the side via
            // Vertical(), so the sign of triangleHight flips the triangle.
            points.Add(lineStartPoint + lineVector * (BottomEndMarkLineLength - BottomEndMarkTrianglePosFromLineRightPos));
            points.Add(lineStartPoint + lineVector * 65 + lineVector.Vertical() * triangleHight);
            points.Add(lineStartPoint + lineVector * 15 + lineVector.Vertical() * triangleHight);

            // The triangle is closed, filled solid and drawn with pen width 0.
            var polyline = this.CreatePolylineEntity(layerID, 1, 0, points, PaintFlags.Solid);
            dbEntities.Add(polyline);

            // The line and triangle are grouped, so the mark stays one unit.
            this.Grouping(dbEntities);

            return dbEntities;
        }

        /// <summary>
        /// Nothing is drawn when both S1 and S2 are zero. The note sits below the L dimension and
        /// drops a further 250 when openings are present.
        /// </summary>
        private DbEntities CreateBoxChamberNotchText(uint layerID, FabricateDuctCreateBoxChamberEntityArg arg, [MarshalAs(UnmanagedType.U1)] bool haveOpening)
        {
            DbEntities dbEntities = new DbEntities();
            // IsNearZero treats tiny values as zero, so near-zero S1 and S2 produce no note.
            if (Calc.IsNearZero(arg.S1) && Calc.IsNearZero(arg.S2))
            {
                return dbEntities;
            }
            Double offsetVal;
            if (haveOpening)
            {
                offsetVal = MeasureHWOffsetX;
            }
            else
            {
                offsetVal = 0;
            }
            // The note starts a further BottomEndMarkLineLength below the L dimension. For
            // example, with openings it starts at −2 × MeasureHWOffsetX − BottomEndMarkLineLength.
            var offsetY = -MeasureHWOffsetX - offsetVal - BottomEndMarkLineLength;
            {
                var pos = new Point(0, offsetY, 0);
                var text = this.CreateTextEntity(layerID, BoxChamberNotchTextFontSize, 0, Alignment.LeftBottom, "切り欠き面の直部長さ", pos);
                dbEntities.Add(text);
            }
            {
                // The second line sits one font size lower and prints, for example, "S1:100 S2:0".
                var position = new Point(0, offsetY - BoxChamberNotchTextFontSize, 0);
                var text = this.CreateTextEntity(layerID, BoxChamberNotchTextFontSize, 0, Alignment.LeftBottom, String.Format("S1:{0} S2:{1}", arg.S1, arg.S2), position);
                dbEntities.Add(text);
            }

            return dbEntities;
        }
        #endregion

        #region エンティティ作成関数（品番ごと）
        /// <summary>
        /// Nothing is drawn when the argument is invalid or the unit-chart layer is missing from
        /// the figure file; the viewport then fits an empty list.
        /// </summary>
        private DbEntities CreateStraightDuctEntities(FabricateDuctCreateEntityArg arg, UnitChartParameter unitChartParameter, ReplacedInformation layerReplacedInfo)
        {
            var entities = new DbEntities();
            // An invalid argument draws nothing, so the caller gets an empty list.
            if (!arg.IsValid())
            {
                return entities;
            }
            //品番毎に作る
            var layerName = unitChartParameter.UnitChartLayerName;

            // The layer is looked up by its unit-chart name in the loaded figure file. GetNewID
            // then maps its ID to the layer used in the output.
            var srcLayer = this.loadDatabase.Layers.FindLayer(layerName, "");
            if (srcLayer == null)
            {
                return entities;
            }
            var newLayerID = layerReplacedInfo.GetNewID(srcLayer.ID);

            entities.Add(this.CreateStraightDuct(newLayerID, arg));

            // An empty opening list keeps the dimensions at their single offsets and adds no
            // opening rows or columns.
            List<Dictionary<String, KeyValuePair<String, String>>> openingsOnPlane = new List<Dictionary<string, KeyValuePair<string, string>>>();
            entities.Add(this.CreateMeasureL(newLayerID, arg, openingsOnPlane));
            entities.Add(this.CreateMeasureHW(newLayerID, arg, openingsOnPlane));
            // −100 places ① left of the outline, mirroring ②'s 100 past L.
            entities.Add(this.CreateConnectingPortNumber(newLayerID, -100.0, arg));

            return entities;
        }

        private DbEntities CreateStraightDuctWithOpeningEntities(FabricateDuctCreateEntityArg arg, UnitChartParameter unitChartParameter, ReplacedInformation layerReplacedInfo, List<Dictionary<String, KeyValuePair<String, String>>> openingsOnPlane)
        {
            var entities = new DbEntities();
            if (!arg.IsValid())
            {
                return entities;
            }

            //品番毎に作る
            var layerName = unitChartParameter.UnitChartLayerName;

            var srcLayer = this.loadDatabase.Layers.FindLayer(layerName, "");
            if (srcLayer == null)
            {
                return entities;
            }
            var newLayerID = layerReplacedInfo.GetNewID(srcLayer.ID);

            entities.Add(this.CreateStraightDuct(newLayerID, arg));

            // The setting is read again on each call. It is inverted exactly as in
            // CreateConnectingDuct.
            String cfgPath = "Cmd.Drawing.FabricateDuctExportDialog.Chart.Trigonometry";
            var trigonometry = !Application.Parameters.GetBoolean(cfgPath, true);

            // Mirroring must happen before CreateOpening and the measures, because all of them
            // read the changed X and Y values.
            if (trigonometry &&
                (arg.Plane == YFabricateDuctOpeningPlanes.Back ||
                 arg.Plane == YFabricateDuctOpeningPlanes.Bottom))
            {
                // 透過表示で描くため、座標の方を事前に置換え
                var plane = arg.Plane;
                this.ExchangeTrigonometryToPermeationMethod(arg.WH, arg.L, plane, openingsOnPlane);
            }

            // Faces drawn see-through get PenPatternPermeationMethod for their openings. Every
            // other face uses pattern 0.
            var penPattern = (short)((trigonometry &&
                                       (arg.Plane == YFabricateDuctOpeningPlanes.Back ||
                                        arg.Plane == YFabricateDuctOpeningPlanes.Bottom))
                                         ? PenPatternPermeationMethod
                                         : 0);


            // Each opening is drawn after any mirroring, at its possibly changed X and Y.
            foreach (var opening in openingsOnPlane)
            {
                entities.Add(this.CreateOpening(newLayerID, penPattern, opening));
            }

            // Leader arrows are drawn only in the Top view. They point to openings on the other
            // faces.
            if (arg.Plane == YFabricateDuctOpeningPlanes.Top)
            {
                entities.Add(this.CreateOpeningIndicator(newLayerID, arg));
            }
            entities.Add(this.CreateMeasureL(newLayerID, arg, openingsOnPlane));
            entities.Add(this.CreateMeasureHW(newLayerID, arg, openingsOnPlane));
            // The straight duct gets the bottom-end mark only on Front and Back.
            if (arg.Plane == YFabricateDuctOpeningPlanes.Front || arg.Plane == YFabricateDuctOpeningPlanes.Back)
            {
                int opCount;
                // The mark goes at the top edge only on the Back face when the Trigonometry
                // setting is off. Otherwise it goes at the bottom edge, with the triangle flipped
                // by the sign of len.
                if (trigonometry == false && arg.Plane == YFabricateDuctOpeningPlanes.Back)
                {
                    opCount = 1;
                }
                else
                {
                    opCount = 0;
                }

                var isOpen = opCount != 0;
                var width = isOpen ? arg.WH : 0;
                var len = isOpen ? -43.28 : 43.82;
                var normal = -Point.XVector;
                // The mark starts at x = MeasureEntityOffsetValue − 330, on y = 0 or WH, and runs
                // toward −X.
                var pos = new Point(MeasureEntityOffsetValue - 330, width, 0.0);
                entities.Add(CreateBottomEndMark(newLayerID, normal, pos, len));
            }

            // Port numbers are added last, after all outlines and dimensions.
            entities.Add(this.CreateConnectingPortNumber(newLayerID, -100.0, arg));

            return entities;
        }

        private DbEntities CreateBoxChamberEntities(FabricateDuctCreateEntityArg argBase, UnitChartParameter unitChartParameter, ReplacedInformation layerReplacedInfo)
        {
            var entities = new DbEntities();
            // A different argument type fails the cast and returns an empty list.
            var arg = argBase as FabricateDuctCreateBoxChamberEntityArg;
            if (arg != null && arg.IsValid())
            {
                //品番毎に作る
                var layerName = unitChartParameter.UnitChartLayerName;

                var srcLayer = this.loadDatabase.Layers.FindLayer(layerName, "");
                if (srcLayer == null)
                {
                    return entities;
                }
                var newLayerID = layerReplacedInfo.GetNewID(srcLayer.ID);

                entities.Add(this.CreateBoxChamber(newLayerID, arg));

                var openingsOnPlane = new List<Dictionary<String, KeyValuePair<String, String>>>();
                entities.Add(this.CreateMeasureL(newLayerID, arg, openingsOnPlane));
                entities.Add(this.CreateMeasureHW(newLayerID, arg, openingsOnPlane));
                // Without openings, the notch note sits directly below the L dimension.
                if (arg.Plane == YFabricateDuctOpeningPlanes.Top)
                {
                    entities.Add(this.CreateBoxChamberNotchText(newLayerID, arg, false));
                }
            }

            return entities;
        }

        private DbEntities CreateBoxChamberWithOpeningEntities(FabricateDuctCreateEntityArg argBase, UnitChartParameter unitChartParameter, ReplacedInformation layerReplacedInfo, List<Dictionary<String, KeyValuePair<String, String>>> openingsOnPlane)
        {
            var entities = new DbEntities();
            var arg = argBase as FabricateDuctCreateBoxChamberEntityArg;
            if (arg != null && arg.IsValid())
            {
                //品番毎に作る
                var layerName = unitChartParameter.UnitChartLayerName;

                var srcLayer = this.loadDatabase.Layers.FindLayer(layerName, "");
                if (srcLayer == null)
                {
                    return entities;
                }
                var newLayerID = layerReplacedInfo.GetNewID(srcLayer.ID);

                entities.Add(this.CreateBoxChamber(newLayerID, arg));

                // The mirroring and pen pattern follow the straight-duct rule, with Left added.
                String cfgPath = "Cmd.Drawing.FabricateDuctExportDialog.Chart.Trigonometry";
                var trigonometry = !Application.Parameters.GetBoolean(cfgPath, true);

                // Boxes, chambers and connecting pieces also mirror the Left face, which the
                // straight duct does not.
                if (trigonometry &&
                    (arg.Plane == YFabricateDuctOpeningPlanes.Back ||
                     arg.Plane == YFabricateDuctOpeningPlanes.Bottom ||
                     arg.Plane == YFabricateDuctOpeningPlanes.Left))
                {
                    // 透過表示で描くため、座標の方を事前に置換え
                    var plane = arg.Plane;
                    this.ExchangeTrigonometryToPermeationMethod(arg.WH, arg.L, plane, openingsOnPlane);
                }
                var penPattern = (short)((trigonometry &&
                                           (arg.Plane == YFabricateDuctOpeningPlanes.Back ||
                                            arg.Plane == YFabricateDuctOpeningPlanes.Bottom ||
                                            arg.Plane == YFabricateDuctOpeningPlanes.Left))
                                             ? PenPatternPermeationMethod
                                             : 0);

                // Openings are drawn at the possibly mirrored coordinates, with the chosen pen
                // pattern.
                foreach (var opening in openingsOnPlane)
                {
                    entities.Add(this.CreateOpening(newLayerID, penPattern, opening));
                }

                if (arg.Plane == YFabricateDuctOpeningPlanes.Top)
                {
                    entities.Add(this.CreateOpeningIndicator(newLayerID, arg));
                }
                entities.Add(this.CreateMeasureL(newLayerID, arg, openingsOnPlane));
                entities.Add(this.CreateMeasureHW(newLayerID, arg, openingsOnPlane));
                // Boxes and chambers get the bottom-end mark on all four side faces. It starts at
                // x = 0, not at the straight duct's offset position.
                if (arg.Plane == YFabricateDuctOpeningPlanes.Front ||
                    arg.Plane == YFabricateDuctOpeningPlanes.Back ||
                    arg.Plane == YFabricateDuctOpeningPlanes.Right ||
                    arg.Plane == YFabricateDuctOpeningPlanes.Left)
                {
                    int opCount;
                    if (trigonometry == false && arg.Plane == YFabricateDuctOpeningPlanes.Back)
                    {
                        opCount = 1;
                    }
                    else
                    {
                        opCount = 0;
                    }

                    var isOpen = opCount != 0;
                    var width = isOpen ? arg.WH : 0;
                    var len = isOpen ? -43.28 : 43.82;
                    var normal = -Point.XVector;
                    var pos = new Point(0.0, width, 0.0);
                    entities.Add(CreateBottomEndMark(newLayerID, normal, pos, len));
                }
                if (arg.Plane == YFabricateDuctOpeningPlanes.Top)
                {
                    // With openings, the notch note drops a further MeasureHWOffsetX to clear the
                    // opening width dimensions.
                    var isOpenning = (openingsOnPlane.Count > 0);
                    entities.Add(this.CreateBoxChamberNotchText(newLayerID, arg, haveOpening: isOpenning));
                }
            }

            return entities;
        }

        private DbEntities CreateConnectingDuctEntities(FabricateDuctCreateEntityArg argBase, UnitChartParameter unitChartParameter, ReplacedInformation layerReplacedInfo)
        {
            var entities = new DbEntities();
            // Only a FabricateDuctCreateConnectingDuctEntityArg passes the cast. Any other
            // argument gives an empty list.
            var arg = argBase as FabricateDuctCreateConnectingDuctEntityArg;
            if (arg != null && arg.IsValid())
            {
                //品番毎に作る
                var layerName = unitChartParameter.UnitChartLayerName;

                var srcLayer = this.loadDatabase.Layers.FindLayer(layerName, "");
                if (srcLayer == null)
                {
                    return entities;
                }

                // SetAbs must come before CreateMeasureConnectingDuctL, which reads IsO1Abs and
                // IsO2Abs.
                arg.SetAbs(unitChartParameter);
                var newLayerID = layerReplacedInfo.GetNewID(srcLayer.ID);

                // The outline's shape depends on Plane and on the Trigonometry setting read inside
                // CreateConnectingDuct.
                entities.Add(this.CreateConnectingDuct(newLayerID, arg));
                // With no openings, CreateMeasureConnectingDuctL keeps the L dimension at its
                // single offset and places port ②'s size directly above the outline.
                var openingsOnPlane = new List<Dictionary<String, KeyValuePair<String, String>>>();
                entities.Add(this.CreateMeasureConnectingDuctL(newLayerID, arg, openingsOnPlane));
                entities.Add(this.CreateMeasureConnectingDuctHW(newLayerID, arg, openingsOnPlane));
            }

            return entities;
        }
        private DbEntities CreateConnectingDuctWithOpeningEntities(FabricateDuctCreateEntityArg argBase, UnitChartParameter unitChartParameter, ReplacedInformation layerReplacedInfo, List<Dictionary<String, KeyValuePair<String, String>>> openingsOnPlane)
        {
            var entities = new DbEntities();
            var arg = argBase as FabricateDuctCreateConnectingDuctEntityArg;
            // This follows CreateConnectingDuctEntities, with mirroring and opening drawing added
            // between the outline and the dimensions.
            if (arg != null && arg.IsValid())
            {
                //品番毎に作る
                var layerName = unitChartParameter.UnitChartLayerName;

                var srcLayer = this.loadDatabase.Layers.FindLayer(layerName, "");
                if (srcLayer == null)
                {
                    return entities;
                }

                arg.SetAbs(unitChartParameter);
                var newLayerID = layerReplacedInfo.GetNewID(srcLayer.ID);
                // The outline is built before the openings are mirrored, since it does not depend
                // on opening coordinates.
                entities.Add(this.CreateConnectingDuct(newLayerID, arg));

                String cfgPath = "Cmd.Drawing.FabricateDuctExportDialog.Chart.Trigonometry";
                var trigonometry = !Application.Parameters.GetBoolean(cfgPath, true);

                if (trigonometry &&
                    (arg.Plane == YFabricateDuctOpeningPlanes.Back ||
                    arg.Plane == YFabricateDuctOpeningPlanes.Bottom ||
                    arg.Plane == YFabricateDuctOpeningPlanes.Left)
                    )
                {
                    // 透過表示で描くため、座標の方を事前に置換え
                    var plane = arg.Plane;
                    this.ExchangeTrigonometryToPermeationMethod(arg.WH, arg.L, plane, openingsOnPlane);
                }
                // Left, Back and Bottom get the see-through pattern when trigonometry is true,
                // matching the box-chamber rule.
                var penPattern = (short)((trigonometry &&
                                           (arg.Plane == YFabricateDuctOpeningPlanes.Back ||
                                            arg.Plane == YFabricateDuctOpeningPlanes.Bottom ||
                                            arg.Plane == YFabricateDuctOpeningPlanes.Left))
                                             ? PenPatternPermeationMethod
                                             : 0);

                foreach (var opening in openingsOnPlane)
                {
                    entities.Add(this.CreateOpening(newLayerID, penPattern, opening));
                }

                if (arg.Plane == YFabricateDuctOpeningPlanes.Top)
                {
                    entities.Add(this.CreateOpeningIndicator(newLayerID, arg));
                }
                // The connecting-piece versions of the dimensions split the edges into port and
                // offset parts.
                entities.Add(this.CreateMeasureConnectingDuctL(newLayerID, arg, openingsOnPlane));
                entities.Add(this.CreateMeasureConnectingDuctHW(newLayerID, arg, openingsOnPlane));
                // The bottom-end mark is placed as for boxes, at x = 0 on y = 0, or on y = WH for
                // Back when trigonometry is false.
                if (arg.Plane == YFabricateDuctOpeningPlanes.Front ||
                    arg.Plane == YFabricateDuctOpeningPlanes.Back ||
                    arg.Plane == YFabricateDuctOpeningPlanes.Right ||
                    arg.Plane == YFabricateDuctOpeningPlanes.Left)
                {
                    int opCount;
                    if (trigonometry == false && arg.Plane == YFabricateDuctOpeningPlanes.Back)
                    {
                        opCount = 1;
                    }
                    else
                    {
                        opCount = 0;
                    }

                    var isOpen = opCount != 0;
                    var width = isOpen ? arg.WH : 0;
                    var len = isOpen ? -43.28 : 43.82;
                    var normal = -Point.XVector;
                    var pos = new Point(0.0, width, 0.0);
                    entities.Add(CreateBottomEndMark(newLayerID, normal, pos, len));
                }

            }

            return entities;
        }

        #endregion
    }
}
