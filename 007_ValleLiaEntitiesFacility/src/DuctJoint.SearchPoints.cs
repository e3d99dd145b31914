/*
 * Builds the named snap points that a duct joint shows on a paper drawing surface, and chooses the
 * alignment-item builder that fits the joint's kind. CreateSearchPoints starts from the base-class
 * set and then adds points for the first kind test that matches. Elbows get focal points where the
 * edge lines of their two ends meet. Hoppers and S-curves get rectangle points at ends pushed back
 * by stored offsets. Bump hoppers get outlines, connection points and optional flange corners, and
 * branch-like joints get distribute points. Both methods read the two connection ends through
 * get_ChainedItem or items with keys 1 and 2, and read offsets through get_Data.
 */
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Forms;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// ダクトジョイント
    /// </summary>
    public partial class DuctJoint : DuctParts , IMeasure, IModifyOnAxis, IDordeNoExport, ISmokeExhaustDiffuser, IIFCExportInsulationThickness
    {
        #region サーチポイント
        /// <summary>
        /// サーチポイント
        /// </summary>
        /// <param name="drawingSurface">描画面の情報</param>
        /// <returns>サーチポイント</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Search points exist only on paper surfaces. Every other surface type returns null,
            // so callers of this override must accept a null result.
            if (drawingSurface.Type != DrawingSurfaceType.Paper)
                return null;

            // Every kind-specific branch below adds to this base-class collection. A joint that
            // matches no branch, or that fails a branch's preconditions, gets only these points.
            var searchPoints = base.CreateSearchPoints(drawingSurface);

            // Rectangular, circular and cardboard rectangular elbows share this focal-point logic.
            // Only the size fields used for the corner offsets differ between them.
            if (this.IsElbow() || this.IsCircleElbow() || this.IsCardboardRectElbow())
            {
                // Both connection ends 1 and 2 must exist. If either is missing, the elbow keeps
                // only the base points.
                if (this.ChainedItems.ContainsKey(1) && this.ChainedItems.ContainsKey(2))
                {
                    // By default the corner offsets run along each end's own YVector. These
                    // defaults are replaced below when the two YVector lines cross.
                    Point yVector = this.get_ChainedItem(1).YVector;
                    Point otherYVector = this.get_ChainedItem(2).YVector;
                    // GetCrossPoint fills crossingLine by reference. Its S is paired with end 1
                    // and its E with end 2 in the lines below.
                    Line crossingLine = new Line();
                    // Each line runs through a connection point in the direction of that end's
                    // YVector. The end points lineEnd1 and lineEnd2 are just one YVector step from
                    // the starts.
                    Point lineEnd2 = this.get_ChainedItem(2).YVector + this.get_ChainedItem(2).Point;
                    Point yVector1 = this.get_ChainedItem(1).YVector;
                    Point lineEnd1 = this.get_ChainedItem(1).Point + yVector1;
                    Point lineStart2 = this.get_ChainedItem(2).Point;

                    if (Line.GetCrossPoint(this.get_ChainedItem(1).Point, lineEnd1, lineStart2, lineEnd2, ref crossingLine))
                    {
                        // When the lines cross, each direction becomes the unit vector from the
                        // crossing point toward that end's connection point, so the offsets point
                        // away from the corner. For example, with end 1 at (0,100,0) and S at
                        // (0,0,0), yVector becomes (0,1,0).
                        yVector = (this.get_ChainedItem(1).Point - crossingLine.S).UnitVector();
                        otherYVector = (this.get_ChainedItem(2).Point - crossingLine.E).UnitVector();
                    }

                    // searchPoint holds two corners at end 1 and searchPoint2 holds two corners at
                    // end 2. Both are filled in the same order: the plus-Normal corner first, then
                    // the minus-Normal corner. That shared order lets index i pair matching edges
                    // in the loop below.
                    var searchPoint = new PointArray();
                    var searchPoint2 = new PointArray();

                    // This branch is reached only by a circle elbow that is not also a rectangular
                    // or cardboard elbow. It offsets by half of Size.Value1 both along Normal and
                    // along the in-plane direction. With Value1 200, Point (0,0,0), Normal (0,0,1)
                    // and yVector (1,0,0), the corners are (100,0,100) and (100,0,-100).
                    if (!this.IsElbow() && !this.IsCardboardRectElbow())
                    {
                        Point normalOffset1 = base.Normal * this.get_ChainedItem(1).Size.Value1 * 0.5;
                        Point yOffset1 = yVector * this.get_ChainedItem(1).Size.Value1 * 0.5;
                        Point corner1 = this.get_ChainedItem(1).Point + normalOffset1 + yOffset1;
                        searchPoint.Add(corner1);
                        Point normalOffset2 = base.Normal * this.get_ChainedItem(1).Size.Value1 * 0.5;
                        Point yOffset2 = yVector * this.get_ChainedItem(1).Size.Value1 * 0.5;
                        Point corner2 = this.get_ChainedItem(1).Point - normalOffset2 + yOffset2;
                        searchPoint.Add(corner2);
                        Point normalOffset3 = base.Normal * this.get_ChainedItem(2).Size.Value1 * 0.5;
                        Point yOffset3 = otherYVector * this.get_ChainedItem(2).Size.Value1 * 0.5;
                        Point corner3 = this.get_ChainedItem(2).Point + normalOffset3 + yOffset3;
                        searchPoint2.Add(corner3);
                        Point normalOffset4 = base.Normal * this.get_ChainedItem(2).Size.Value1 * 0.5;
                        Point yOffset4 = otherYVector * this.get_ChainedItem(2).Size.Value1 * 0.5;
                        Point corner4 = this.get_ChainedItem(2).Point - normalOffset4 + yOffset4;
                        searchPoint2.Add(corner4);
                    }
                    else
                    {
                        // Rectangular elbows use half of HOutside along Normal and half of
                        // WOutside along the in-plane direction. With HOutside 300 and WOutside
                        // 500, each corner sits 150 off the plane and 250 to the side of the
                        // connection point.
                        Point normalOffset1 = base.Normal * this.get_ChainedItem(1).Size.HOutside * 0.5;
                        Point yOffset1 = yVector * this.get_ChainedItem(1).Size.WOutside * 0.5;
                        Point corner1 = this.get_ChainedItem(1).Point + normalOffset1 + yOffset1;
                        searchPoint.Add(corner1);
                        Point normalOffset2 = base.Normal * this.get_ChainedItem(1).Size.HOutside * 0.5;
                        Point yOffset2 = yVector * this.get_ChainedItem(1).Size.WOutside * 0.5;
                        Point corner2 = this.get_ChainedItem(1).Point - normalOffset2 + yOffset2;
                        searchPoint.Add(corner2);
                        Point normalOffset3 = base.Normal * this.get_ChainedItem(2).Size.HOutside * 0.5;
                        Point yOffset3 = otherYVector * this.get_ChainedItem(2).Size.WOutside * 0.5;
                        Point corner3 = this.get_ChainedItem(2).Point + normalOffset3 + yOffset3;
                        searchPoint2.Add(corner3);
                        Point normalOffset4 = base.Normal * this.get_ChainedItem(2).Size.HOutside * 0.5;
                        Point yOffset4 = otherYVector * this.get_ChainedItem(2).Size.WOutside * 0.5;
                        Point corner4 = this.get_ChainedItem(2).Point - normalOffset4 + yOffset4;
                        searchPoint2.Add(corner4);
                    }

                    // For both corner pairs, two kinds of point are tried. FocalPoint0/1 comes
                    // from edge lines that follow each end's YVector. OutFocalPoint0/1 comes from
                    // edge lines that follow each end's Vector.
                    for (int i = 0; i < 2; i++)
                    {
                        Line focalLine = new Line();
                        Point yDirection2 = this.get_ChainedItem(2).YVector;
                        Point yEnd2 = searchPoint2[i] + yDirection2;
                        Point yStart2 = searchPoint2[i];
                        Point yDirection1 = this.get_ChainedItem(1).YVector;
                        Point yEnd1 = searchPoint[i] + yDirection1;

                        // A point is added only when the two edge lines truly meet. The line
                        // between them must be shorter than 0.001, so skew edges add nothing.
                        if (Line.GetCrossPoint(searchPoint[i], yEnd1, yStart2, yEnd2, ref focalLine) && focalLine.Length() < 0.001)
                        {
                            searchPoints.AddPoint("FocalPoint" + i, focalLine.S, drawingSurface);
                        }

                        // The same corners are reused here, now extended along each end's Vector
                        // rather than its YVector. focalLine is overwritten by this second call.
                        Point direction2 = this.get_ChainedItem(2).Vector;
                        Point end2 = searchPoint2[i] + direction2;
                        Point start2 = searchPoint2[i];
                        Point direction1 = this.get_ChainedItem(1).Vector;
                        Point end1 = searchPoint[i] + direction1;

                        if (Line.GetCrossPoint(searchPoint[i], end1, start2, end2, ref focalLine) && focalLine.Length() < 0.001)
                        {
                            searchPoints.AddPoint("OutFocalPoint" + i, focalLine.S, drawingSurface);
                        }
                    }
                }
            }
            else if (this.IsHopper())
            {
                // Connections are read straight from items with keys 1 and 2. The null check below
                // skips all hopper points when either end is missing.
                ChainedItem startItem = items[1];
                ChainedItem endItem = items[2];

                if (startItem != null && endItem != null)
                {
                    // This adds an on-line snap along the straight segment between the two
                    // connection points.
                    searchPoints.AddOnLine("OnLine", startItem.Point, endItem.Point, drawingSurface);

                    #region ポイントの追加
                    // Data(5) is the offset for the start end. A copy of the start item has its
                    // Point moved by minus offset times its Vector, and rectangular duct points
                    // are built there. With Point (0,0,0), Vector (1,0,0) and offset 50, the copy
                    // sits at (-50,0,0).
                    double offset = (double)this.get_Data(5);

                    // An offset that is near zero adds no extra rectangle, because those points
                    // would repeat the connection itself.
                    if (!Calc.IsNearZero(offset))
                    {
                        ChainedItem offsetItem = new ChainedItem();
                        offsetItem.Copy(startItem);
                        Point offsetVector = offsetItem.Vector * offset;
                        offsetItem.Point.op_SubtractionAssignment(offsetVector);
                        searchPoints.Add(this.CreateSearchPointsRectDuct(offsetItem, drawingSurface));
                    }

                    // Data(6) is the offset for the end item. It is applied the same way to a copy
                    // of endItem.
                    offset = (double)this.get_Data(6);

                    if (!Calc.IsNearZero(offset))
                    {
                        ChainedItem offsetItem = new ChainedItem();
                        offsetItem.Copy(endItem);
                        Point offsetVector = offsetItem.Vector * offset;
                        offsetItem.Point.op_SubtractionAssignment(offsetVector);
                        searchPoints.Add(this.CreateSearchPointsRectDuct(offsetItem, drawingSurface));
                    }

                    #endregion
                }
            }
            else if (this.IsCubeCylinderHopper())
            {
                // Cube-cylinder hoppers read their start and end offsets from Data(1) and Data(2).
                // Unlike plain hoppers, they add no OnLine point.
                ChainedItem startItem = items[1];
                ChainedItem endItem = items[2];

                if (startItem != null && endItem != null)
                {
                    #region ポイントの追加
                    double offset = (double)this.get_Data(1);

                    if (!Calc.IsNearZero(offset))
                    {
                        ChainedItem offsetItem = new ChainedItem();
                        offsetItem.Copy(startItem);
                        Point offsetVector = offsetItem.Vector * offset;
                        offsetItem.Point.op_SubtractionAssignment(offsetVector);
                        searchPoints.Add(this.CreateSearchPointsRectDuct(offsetItem, drawingSurface));
                    }

                    offset = (double)this.get_Data(2);

                    if (!Calc.IsNearZero(offset))
                    {
                        ChainedItem offsetItem = new ChainedItem();
                        offsetItem.Copy(endItem);
                        Point offsetVector = offsetItem.Vector * offset;
                        offsetItem.Point.op_SubtractionAssignment(offsetVector);
                        searchPoints.Add(this.CreateSearchPointsRectDuct(offsetItem, drawingSurface));
                    }

                    #endregion

                }
            }
            else if (this.IsCardboardRectHopper())
            {
                ChainedItem startItem = items[1];
                ChainedItem endItem = items[2];

                if (startItem != null && endItem != null)
                {
                    // Cardboard hoppers add the OnLine point as plain hoppers do. They then use a
                    // single offset for both ends.
                    searchPoints.AddOnLine("OnLine", startItem.Point, endItem.Point, drawingSurface);

                    #region ポイントの追加
                    // Data(4) is applied to both ends when it is not near zero. The points come
                    // from the cardboard rectangle builder rather than the rectangular duct one.
                    double offset = (double)this.get_Data(4);

                    if (!Calc.IsNearZero(offset))
                    {
                        ChainedItem startOffsetItem = new ChainedItem();
                        startOffsetItem.Copy(startItem);
                        Point startOffsetVector = startOffsetItem.Vector * offset;
                        startOffsetItem.Point.op_SubtractionAssignment(startOffsetVector);
                        searchPoints.Add(this.CreateSearchPointsCardboardRectDuct(startOffsetItem, drawingSurface));

                        ChainedItem endOffsetItem = new ChainedItem();
                        endOffsetItem.Copy(endItem);
                        Point endOffsetVector = endOffsetItem.Vector * offset;
                        endOffsetItem.Point.op_SubtractionAssignment(endOffsetVector);
                        searchPoints.Add(this.CreateSearchPointsCardboardRectDuct(endOffsetItem, drawingSurface));
                    }

                    #endregion
                }
            }
            else if (this.IsScurve())
            {
                // S-curves read separate offsets for start and end from Data(3) and Data(4). They
                // add no OnLine point.
                ChainedItem startItem = items[1];
                ChainedItem endItem = items[2];

                if (startItem != null && endItem != null)
                {
                    #region ポイントの追加

                    double offset = (double)this.get_Data(3);

                    if (!Calc.IsNearZero(offset))
                    {
                        ChainedItem offsetItem = new ChainedItem();
                        offsetItem.Copy(startItem);
                        Point offsetVector = offsetItem.Vector * offset;
                        offsetItem.Point.op_SubtractionAssignment(offsetVector);
                        searchPoints.Add(this.CreateSearchPointsRectDuct(offsetItem, drawingSurface));
                    }

                    offset = (double)this.get_Data(4);

                    if (!Calc.IsNearZero(offset))
                    {
                        ChainedItem offsetItem = new ChainedItem();
                        offsetItem.Copy(endItem);
                        Point offsetVector = offsetItem.Vector * offset;
                        offsetItem.Point.op_SubtractionAssignment(offsetVector);
                        searchPoints.Add(this.CreateSearchPointsRectDuct(offsetItem, drawingSurface));
                    }

                    #endregion
                }
            }
            else if (this.IsCardboardRectSCurve())
            {
                // Cardboard S-curves use one offset, Data(1), for both ends. The points come from
                // the cardboard rectangle builder.
                ChainedItem startItem = items[1];
                ChainedItem endItem = items[2];

                if (startItem != null && endItem != null)
                {
                    #region ポイントの追加

                    double offset = (double)this.get_Data(1);

                    if (!Calc.IsNearZero(offset))
                    {
                        ChainedItem startOffsetItem = new ChainedItem();
                        startOffsetItem.Copy(startItem);
                        Point startOffsetVector = startOffsetItem.Vector * offset;
                        startOffsetItem.Point.op_SubtractionAssignment(startOffsetVector);
                        searchPoints.Add(this.CreateSearchPointsCardboardRectDuct(startOffsetItem, drawingSurface));

                        ChainedItem endOffsetItem = new ChainedItem();
                        endOffsetItem.Copy(endItem);
                        Point endOffsetVector = endOffsetItem.Vector * offset;
                        endOffsetItem.Point.op_SubtractionAssignment(endOffsetVector);
                        searchPoints.Add(this.CreateSearchPointsCardboardRectDuct(endOffsetItem, drawingSurface));
                    }

                    #endregion
                }
            }
            else if (this.IsBumpHopper())
            {
              
                // purposeType stays null when the joint has no Purpose. It is passed as null to
                // both connection points in that case.
                string purposeType = null;

                Purpose purpose = this.GetPurpose();

                if (purpose != null)
                    purposeType = purpose.PurposeType;

                // The bump end's rectangle supplies the four corner points and the four edge lines
                // of the bump outline.
                ChainedItem bumpItem = this.GetBumpChainItem();

                var bump = bumpItem.GetRectangle();

                var connectPoint = this.get_ChainedItem(1).Point;
                var connectEnd = this.get_ChainedItem(1).ConnectEnd;

                // This adds end 1's connection point, tagged with its ConnectEnd and the purpose
                // type.
                searchPoints.AddConnectPoint("ConnectPoint" + "(1)", purposeType, connectEnd, connectPoint, drawingSurface);

                var bumpRightTopEdgePoint = bump.get_Edge(RectEdge.RightTop);

                searchPoints.AddPoint("BumpRightTopEdgePoint", bumpRightTopEdgePoint , drawingSurface, true);
                var bumpLeftTopEdgePoint = bump.get_Edge(RectEdge.LeftTop);
                searchPoints.AddPoint("BumpLeftTopEdgePoint", bumpLeftTopEdgePoint, drawingSurface, true);
                var bumpLeftBottomEdgePoint = bump.get_Edge(RectEdge.LeftBottom);
                searchPoints.AddPoint("BumpLeftBottomEdgePoint", bumpLeftBottomEdgePoint, drawingSurface, true);
                var bumpRightBottomEdgePoint = bump.get_Edge(RectEdge.RightBottom);
                searchPoints.AddPoint("BumpRightBottomEdgePoint", bumpRightBottomEdgePoint, drawingSurface, true);

                #region フランジ

                // Flange corners are added only when the surface does not allow single depiction,
                // the flange type property is enabled, and GetFlangeRectangle succeeds for the
                // bump item.
                if (!this.canSingleDepiction(drawingSurface) && this.EnablePropertyFlangeType)
                {
                    Rectangle flange = new Rectangle();

                    if (Flange.GetFlangeRectangle(this, bumpItem, ref flange))
                    {
                        var bumpRightTopFlangePoint = flange.get_Edge(RectEdge.RightTop);

                        searchPoints.AddPoint("BumpRightTopFlangePoint" , bumpRightTopFlangePoint , drawingSurface, true);
                        var bumpLeftTopFlangePoint = flange.get_Edge(RectEdge.LeftTop);
                        searchPoints.AddPoint("BumpLeftTopFlangePoint", bumpLeftTopFlangePoint, drawingSurface, true);
                        var bumpLeftBottomFlangePoint = flange.get_Edge(RectEdge.LeftBottom);
                        searchPoints.AddPoint("BumpLeftBottomFlangePoint", bumpLeftBottomFlangePoint, drawingSurface, true);
                        var bumpRightBottomFlangePoint = flange.get_Edge(RectEdge.RightBottom);
                        searchPoints.AddPoint("BumpRightBottomFlangePoint", bumpRightBottomFlangePoint, drawingSurface, true);
                    }
                }
                #endregion

                // The four sides of the bump rectangle are added as on-line snaps. Each is named
                // with the suffix (1).
                var bumpOnLineTop = bump.get_Edge(RectEdge.LeftTop);
                var bumpOnLineTop2 = bump.get_Edge(RectEdge.RightTop);
                Line bumpTopLine = new Line(bumpOnLineTop2, bumpOnLineTop);
                searchPoints.AddOnLine("BumpOnLineTop" + "(1)", bumpTopLine, drawingSurface);

                var bumpOnLineLeft = bump.get_Edge(RectEdge.LeftBottom);
                var bumpOnLineLeft2 = bump.get_Edge(RectEdge.LeftTop);
                Line bumpLeftLine = new Line(bumpOnLineLeft2, bumpOnLineLeft);
                searchPoints.AddOnLine("BumpOnLineLeft" + "(1)", bumpLeftLine, drawingSurface);

              
                var bumpOnLineBottom = bump.get_Edge(RectEdge.RightBottom);
                var bumpOnLineBottom2 = bump.get_Edge(RectEdge.LeftBottom);
                Line bumpBottomLine = new Line(bumpOnLineBottom2, bumpOnLineBottom);
                searchPoints.AddOnLine("BumpOnLineBottom" + "(1)", bumpBottomLine, drawingSurface);

                var bumpOnLineRight = bump.get_Edge(RectEdge.RightTop);
                var bumpOnLineRight2 = bump.get_Edge(RectEdge.RightBottom);
                Line bumpRightLine = new Line(bumpOnLineRight2, bumpOnLineRight);
                searchPoints.AddOnLine("BumpOnLineRight" + "(1)", bumpRightLine, drawingSurface);

                // End 2's rectangle supplies its corner points, optional flange corners and the
                // four on-line sides, all named with the suffix (2).
                var rectangle = this.get_ChainedItem(2).GetRectangle();

                var connectPoint2 = this.get_ChainedItem(2).Point;
                var connectEnd2 = this.get_ChainedItem(2).ConnectEnd;

                searchPoints.AddConnectPoint("ConnectPoint" + "(2)", purposeType, connectEnd2, connectPoint2, drawingSurface);

                var rightTopPoint = rectangle.get_Edge(RectEdge.RightTop);

                searchPoints.AddPoint("RightTopPoint" + "(2)", rightTopPoint, drawingSurface, true);
                var leftTopPoint = rectangle.get_Edge(RectEdge.LeftTop);
                searchPoints.AddPoint("LeftTopPoint" + "(2)", leftTopPoint, drawingSurface, true);
                var rightBottomPoint = rectangle.get_Edge(RectEdge.LeftBottom);
                searchPoints.AddPoint("RightBottomPoint" + "(2)", rightBottomPoint, drawingSurface, true);
                var leftBottomPoint = rectangle.get_Edge(RectEdge.RightBottom);
                searchPoints.AddPoint("LeftBottomPoint" + "(2)", leftBottomPoint, drawingSurface, true);

                #region フランジ

                // The same flange conditions as for the bump apply here. This time the rectangle
                // comes from connection end 2.
                if (!this.canSingleDepiction(drawingSurface) && this.EnablePropertyFlangeType)
                {
                    Rectangle connectFlange = new Rectangle();

                    if (Flange.GetFlangeRectangle(this, this.get_ChainedItem(2), ref connectFlange))
                    {

                        var fAtRightTopFlangePoint = connectFlange.get_Edge(RectEdge.RightTop);

                        searchPoints.AddPoint("RightTopFlangePoint" + "(2)", fAtRightTopFlangePoint, drawingSurface, true);

                        var fAtLeftTopFlangePoint = connectFlange.get_Edge(RectEdge.LeftTop);

                        searchPoints.AddPoint("LeftTopFlangePoint" + "(2)", fAtLeftTopFlangePoint, drawingSurface, true);

                        var fAtLeftBottomFlangePoint = connectFlange.get_Edge(RectEdge.LeftBottom);

                        searchPoints.AddPoint("LeftBottomFlangePoint" + "(2)", fAtLeftBottomFlangePoint, drawingSurface, true);

                        var fAtRightBottomFlangePoint = connectFlange.get_Edge(RectEdge.RightBottom);

                        searchPoints.AddPoint("RightBottomFlangePoint" + "(2)", fAtRightBottomFlangePoint, drawingSurface, true);
                    }
                }

                #endregion

     
                // The four sides of end 2's rectangle become on-line snaps. Each Line is built
                // from the two corners fetched just above it.
                var topLineEnd = rectangle.get_Edge(RectEdge.LeftTop);
                var topLineStart = rectangle.get_Edge(RectEdge.RightTop);
                Line topLine = new Line(topLineStart, topLineEnd);
                searchPoints.AddOnLine("OnLineTop" + "(2)", topLine, drawingSurface);
     
                var bottomLineEnd = rectangle.get_Edge(RectEdge.LeftBottom);
                var bottomLineStart = rectangle.get_Edge(RectEdge.LeftTop);
                Line bottomLine = new Line(bottomLineStart, bottomLineEnd);
                searchPoints.AddOnLine("OnLineBottom" + "(2)", bottomLine, drawingSurface);

                var leftLineStart = rectangle.get_Edge(RectEdge.LeftBottom);
                var leftLineEnd = rectangle.get_Edge(RectEdge.RightBottom);
                Line leftLine = new Line(leftLineStart, leftLineEnd);
                searchPoints.AddOnLine("OnLineLeft" + "(2)", leftLine, drawingSurface);


                var rightLineEnd = rectangle.get_Edge(RectEdge.RightTop);
                var rightLineStart = rectangle.get_Edge(RectEdge.RightBottom);
                Line rightLine = new Line(rightLineStart, rightLineEnd);
                searchPoints.AddOnLine("OnLineRight" + "(2)", rightLine, drawingSurface);

                // After all bump points, a fresh base-class set is also merged into the result.
                searchPoints.Add(base.CreateSearchPoints(drawingSurface));
            }
            else if(this.IsCubeCylinderBumpHopper())
            {
                // Cube-cylinder bump hoppers handle the bump, connection points and bump flange
                // exactly as bump hoppers do. They differ only at end 2.
                string purposeType = null;

                Purpose purpose = this.GetPurpose();

                if (purpose != null)
                    purposeType = purpose.PurposeType;

                ChainedItem bumpItem = this.GetBumpChainItem();

                var bump = bumpItem.GetRectangle();

                var connectPoint = get_ChainedItem(1).Point;
                var connectEnd = get_ChainedItem(1).ConnectEnd;

                searchPoints.AddConnectPoint("ConnectPoint" + "(1)", purposeType, connectEnd, connectPoint, drawingSurface);

                var bumpRightTopEdgePoint = bump.get_Edge(RectEdge.RightTop);

                searchPoints.AddPoint("BumpRightTopEdgePoint", bumpRightTopEdgePoint, drawingSurface, true);
                var bumpLeftTopEdgePoint = bump.get_Edge(RectEdge.LeftTop);
                searchPoints.AddPoint("BumpLeftTopEdgePoint", bumpLeftTopEdgePoint, drawingSurface, true);
                var bumpLeftBottomEdgePoint = bump.get_Edge(RectEdge.LeftBottom);
                searchPoints.AddPoint("BumpLeftBottomEdgePoint", bumpLeftBottomEdgePoint, drawingSurface, true);
                var bumpRightBottomEdgePoint = bump.get_Edge(RectEdge.RightBottom);
                searchPoints.AddPoint("BumpRightBottomEdgePoint", bumpRightBottomEdgePoint, drawingSurface, true);

                #region フランジ

                if (!this.canSingleDepiction(drawingSurface) && this.EnablePropertyFlangeType)
                {
                    Rectangle flange = new Rectangle();

                    if (Flange.GetFlangeRectangle(this, bumpItem, ref flange))
                    {
                        var bumpRightTopFlangePoint = flange.get_Edge(RectEdge.RightTop);

                        searchPoints.AddPoint("BumpRightTopFlangePoint", bumpRightTopFlangePoint, drawingSurface, true);
                        var bumpLeftTopFlangePoint = flange.get_Edge(RectEdge.LeftTop);
                        searchPoints.AddPoint("BumpLeftTopFlangePoint", bumpLeftTopFlangePoint, drawingSurface, true);
                        var bumpLeftBottomFlangePoint = flange.get_Edge(RectEdge.LeftBottom);
                        searchPoints.AddPoint("BumpLeftBottomFlangePoint", bumpLeftBottomFlangePoint, drawingSurface, true);
                        var bumpRightBottomFlangePoint = flange.get_Edge(RectEdge.RightBottom);
                        searchPoints.AddPoint("BumpRightBottomFlangePoint", bumpRightBottomFlangePoint, drawingSurface, true);
                    }
                }
                #endregion

                var bumpOnLineTop = bump.get_Edge(RectEdge.LeftTop);
                var bumpOnLineTop2 = bump.get_Edge(RectEdge.RightTop);

                Line bumpTopLine = new Line(bumpOnLineTop2, bumpOnLineTop);
                searchPoints.AddOnLine("BumpOnLineTop" + "(1)", bumpTopLine, drawingSurface);

                var bumpOnLineLeft = bump.get_Edge(RectEdge.LeftBottom);
                var bumpOnLineLeft2 = bump.get_Edge(RectEdge.LeftTop);
                Line bumpLeftLine = new Line(bumpOnLineLeft2, bumpOnLineLeft);
                searchPoints.AddOnLine("BumpOnLineLeft" + "(1)", bumpLeftLine, drawingSurface);


                var bumpOnLineBottom = bump.get_Edge(RectEdge.RightBottom);
                var bumpOnLineBottom2 = bump.get_Edge(RectEdge.LeftBottom);
                Line bumpBottomLine = new Line(bumpOnLineBottom2, bumpOnLineBottom);
                searchPoints.AddOnLine("BumpOnLineBottom" + "(1)", bumpBottomLine, drawingSurface);

                var bumpOnLineRight = bump.get_Edge(RectEdge.RightTop);
                var bumpOnLineRight2 = bump.get_Edge(RectEdge.RightBottom);
                Line bumpRightLine = new Line(bumpOnLineRight2, bumpOnLineRight);
                searchPoints.AddOnLine("BumpOnLineRight" + "(1)", bumpRightLine, drawingSurface);

                // At end 2, this kind adds the rectangle's Top, Left, Bottom and Right points
                // instead of its corners. It adds no flange or on-line points for that end.
                Rectangle rectangle = this.get_ChainedItem(2).GetRectangle();

                var connectPoint2 = get_ChainedItem(2).Point;
                var connectEnd2 = get_ChainedItem(2).ConnectEnd;

                searchPoints.AddConnectPoint("ConnectPoint" + "(2)", purposeType, connectEnd2, connectPoint2, drawingSurface);

                var topEdgePoint = rectangle.Top;
                searchPoints.AddPoint("TopEdgePoint" + "(2)", topEdgePoint, drawingSurface, true);
                var leftEdgePoint = rectangle.Left;
                searchPoints.AddPoint("LeftEdgePoint" + "(2)", leftEdgePoint, drawingSurface, true);
                var bottomEdgePoint = rectangle.Bottom;
                searchPoints.AddPoint("BottomEdgePoint" + "(2)", bottomEdgePoint, drawingSurface,true);
                var rightEdgePoint = rectangle.Right;
                searchPoints.AddPoint("RightEdgePoint" + "(2)", rightEdgePoint, drawingSurface, true);

                searchPoints.Add(base.CreateSearchPoints(drawingSurface));
            }
            else if (this.IsBranch() || this.IsSeparater() || this.IsBranch3() || this.IsSeparater2() || this.IsSeparater4() || this.IsSplitter())
            {
                // Branches, separators and splitters add only their distribute points. An empty
                // list adds nothing.
                List<Point> distributePoints = this.GetDistributePoints();

                if (distributePoints.Count > 0)
                {
                    // A single point is named plain DistributePoint. Several points are numbered
                    // from 1, as DistributePoint(1), DistributePoint(2) and so on.
                    if (distributePoints.Count == 1)
                    {
                        var distributePoint = distributePoints[0];

                        searchPoints.AddPoint("DistributePoint",distributePoint, drawingSurface);
                    }
                    else
                    {
                        for (int i = 0; i < distributePoints.Count; i++)
                        {
                            var distributePoint = distributePoints[i];

                            string closing = ")";
                            searchPoints.AddPoint("DistributePoint" + "(" + (i + 1) + closing, distributePoint, drawingSurface, true);
                        }
                    }
                }
            }

            // This keeps the joint reachable until all the points above have been built and
            // returned.
            GC.KeepAlive(this);
            return searchPoints;
        }

        #endregion

        #region 整列
        /// <summary>
        /// 整列アイテムの取得
        /// </summary>
        /// <param name="viewport">ビューポート</param>
        /// <param name="alignmentKey">整列キー</param>
        /// <param name="alignmentHeight">整列高さ</param>
        /// <returns>整列アイテム</returns>
        public override SpotCreateAlignmentItem[] GetAlignmentItems(Viewport viewport, string alignmentKey, SpotCreateAlignmentHeights alignmentHeight)
        {
            // The joint's kind is tested in a fixed order and the first match returns, so a joint
            // that passes several tests gets the earliest one's items. An elbow uses the plain
            // elbow builder when the key is "Connect" or when end 2's Vector has a Z near zero.
            // Otherwise, such as with Vector (0,0,1), it uses the up-or-down builder.
            if (this.IsElbow())
            {
                if (alignmentKey == "Connect")
                    return this.GetAlignmentItemsElbow(viewport, alignmentHeight);

                Point vector = this.get_ChainedItem(2).Vector;

                if (Calc.IsNearZero(vector.Z))
                    return this.GetAlignmentItemsElbow(viewport, alignmentHeight);

                return this.GetAlignmentItemsElbowUpOrDown(viewport, alignmentHeight);
            }

            // Separator tests come before branch tests. A joint that satisfies both gets separator
            // alignment items.
            if (this.IsSeparater())
                return this.GetAlignmentItemsSeparater(viewport, alignmentHeight);

            if (this.IsSeparater2())
                return this.GetAlignmentItemsSeparater2(viewport, alignmentHeight);

            if (this.IsSeparater3())
                return this.GetAlignmentItemsSeparater3(viewport, alignmentHeight);

            if (this.IsSeparater4())
                return this.GetAlignmentItemsSeparater4(viewport, alignmentHeight);

            if (this.IsBranch())
                return this.GetAlignmentItemsBranch(viewport, alignmentHeight);

            if (this.IsBranch2())
                return this.GetAlignmentItemsBranch2(viewport, alignmentHeight);

            if (this.IsBranch3())
                return this.GetAlignmentItemsBranch3(viewport, alignmentHeight);

            if (this.IsSplitter())
                return this.GetAlignmentItemsSplitter(viewport, alignmentHeight);

            if (this.IsScurve())
                return this.GetAlignmentItemsScurve(viewport, alignmentHeight);

            if (this.IsScurve2())
                return this.GetAlignmentItemsScurve2(viewport, alignmentHeight);

            if (this.IsHopper())
                return this.GetAlignmentItemsHopper(viewport, alignmentHeight);

            if (this.IsCubeCylinderHopper())
                return this.GetAlignmentItemsCubeCylinderHopper(viewport, alignmentHeight);

            if (this.IsBumpHopper())
                return this.GetAlignmentItemsBumpHopper(viewport, alignmentHeight);

            // Cube-cylinder bump hoppers reuse the bump hopper alignment builder. They have no
            // builder of their own.
            if (this.IsCubeCylinderBumpHopper())
                return this.GetAlignmentItemsBumpHopper(viewport, alignmentHeight);

            if (this.IsEdgeFlange())
                return this.GetAlignmentItemsEdgeFlange(viewport, alignmentHeight);

            if (this.IsEdgeWovenWire())
                return this.GetAlignmentItemsEdgeWovenWire(viewport, alignmentHeight);

            if (this.IsCircleElbow())
                return this.GetAlignmentItemsCircleElbow(viewport, alignmentHeight);

            if (this.IsCircleBranch())
                return this.GetAlignmentItemsCircleBranch(viewport, alignmentHeight);

            if (this.IsCircleHopper())
                return this.GetAlignmentItemsCircleHopper(viewport, alignmentHeight);

            if (this.IsCardboardRectElbow())
                return this.GetAlignmentItemsCardboardRectElbow(viewport, alignmentHeight);

            if (this.IsCardboardRectSCurve())
                return this.GetAlignmentItemsCardboardRectSCurve(viewport, alignmentHeight);

            if (this.IsCardboardRectHopper())
                return this.GetAlignmentItemsCardboardRectHopper(viewport, alignmentHeight);

            if (this.IsCardboardRectBranch())
                return this.GetAlignmentItemsCardboardRectBranch(viewport, alignmentHeight);

            if (this.IsCardboardRectEdgeFlange())
                return this.GetAlignmentItemsCardboardRectEdgeFlange(viewport, alignmentHeight);

            // A joint that matches none of the kinds above has no alignment items, and callers
            // receive null.
            return null;
        }
        #endregion
    }
}
