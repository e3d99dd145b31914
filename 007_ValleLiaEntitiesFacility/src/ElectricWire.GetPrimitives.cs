/*
 * Builds the drawing primitives for an electric wire on a given drawing surface, and reports which
 * end of the wire is linked to a given entity. GetPrimitives first gets the wire's link points,
 * adjusted by start and end gap vectors. When an end is linked to an ElectricWireHeightSymbol, it
 * moves that end point by the port's offset. It then decides whether each end's hidden-line mark
 * from a linked design symbol is kept, and gathers automatic and manual hidden-line ranges for
 * non-3D surfaces. Everything is handed to the curve, single-line or double-line builder, with
 * extra point and debug primitives added afterwards.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
    public partial class ElectricWire : CommonEntity
        , IMove
        , IRotate
        , IScale
        , IReverse
        , IModifyPoint
        , IBaseFloorName
        , IDeleteRange
        , IRouteInfomation
    {
        #region GetPrimitives

        /// <summary>
        /// Passes a null drawing surface to the two-argument GetEdgePoints.
        /// </summary>
        private PointArray GetEdgePoints(bool start)
        {
            return GetEdgePoints(start, null);
        }

        /// <summary>
        /// Returns true when linkEntity is linked at either end of this wire and has at least two
        /// edge points, filling vector with the unit direction along that end; the start flag and
        /// edge points are discarded.
        /// </summary>
        public bool GetLinkSide(
            DbEntity linkEntity
            , ref Point vector
            )
        {
            bool start = false;
            PointArray points = null;
            return GetLinkSide(linkEntity, null, ref start, ref points, ref vector);
        }

        /// <summary>
        /// The linkage items of both ends are compared with linkEntity by ID, and the direction is
        /// taken from the first two edge points of the linked end. If both ends link to the same
        /// entity, the end check runs second and leaves start false, so the end side wins.
        /// </summary>
        private bool GetLinkSide(
            DbEntity linkEntity
            , IDrawingSurface drawingSurface
            , ref bool start
            , ref PointArray points
            , ref Point vector
            )
        {
            // All outputs are reset first, so a caller sees false, Empty and null when there is no
            // link.
            bool linkage = false;
            start = false;
            vector = Point.Empty;
            points = null;

            //始点接続
            LinkageItem sli = GetLinkageItem(GetLinkageName(true));
            if (sli != null && sli.ID == linkEntity.ID)
            {
                start = true;
                linkage = true;
            }

            //終点接続
            LinkageItem eli = GetLinkageItem(GetLinkageName(false));
            if (eli != null && eli.ID == linkEntity.ID)
            {
                start = false;
                linkage = true;
            }

            if (linkage)
            {
                // points keeps the edge points even if there are too few of them and linkage is
                // later turned back to false.
                PointArray edgePoints = GetEdgePoints(start, drawingSurface);
                points = edgePoints;
                // A direction needs two points; with zero or one edge point the link is reported
                // as absent.
                if (edgePoints != null && edgePoints.Count > 1)
                {
                    Point cp = points[0];
                    Point slope = points[1] - cp;
                    // The vector runs from the edge point into the wire, e.g. edge points (0,0)
                    // then (3,4) give (0.6,0.8).
                    Point unitVector = slope.UnitVector();
                    vector = unitVector;
                }
                else
                {
                    linkage = false;
                }
            }

            // Keeps this instance reachable until the method returns.
            GC.KeepAlive(this);
            return linkage;
        }

        /// <summary>
        /// Main primitive builder; the overloads below all end here. A null surface yields an empty
        /// list with clipped false. unitRate is 1/dispScale, or 1/TransformScale when dispScale is
        /// 0, e.g. dispScale 4 gives 0.25.
        /// </summary>
        private PrimitiveList GetPrimitives(
              IDrawingSurface drawingSurface
            , bool clipCheck
            , ref bool clipped
            , double dispScale
            )
        {
            PointArray points;
            FacilityEntity stargDesignSymbol = null;
            FacilityEntity endDesignSymbol = null;
            Rectangle range;
            ElectricWireHeightSymbol stargDesignPort;
            ElectricWireHeightSymbol endDesignPort;
            double unitRate;
            FacilityEntity entity;
            ValleLia.Primitives.Primitives hiddenLineMarkView_StartDesignSymbol = null;
            ValleLia.Primitives.Primitives hiddenLineMarkView_EndDesignSymbol = null;
            LinkageItem linkEntity = null;

            clipped = false;
            //描画タイプの確認
            if (drawingSurface == null)
                return new PrimitiveList();

            //データの挿入/作成 の場合は描画スケールが 0 で渡ってくる事があるので
            //その時はわざわざ計算する
            //（描画スケールが変わらない限りは変わらないので、一応IDrawingSurface.TransformScale も残しておく）
            if (dispScale != 0)
                unitRate = 1d / dispScale;
            else
                unitRate = 1d / drawingSurface.TransformScale;

            //曲線を折れ線に変換するため、曲線描画であっても
            //線種が有効の場合と同様に処理を行う
            hiddenLineMarkView_StartDesignSymbol = null; ;
            hiddenLineMarkView_EndDesignSymbol = null;
            // Gap vectors take the raw dispScale, not unitRate, and are passed into GetLinkPoints
            // to shape the wire's ends.
            Point stargGapVector = GetStartGapVector(drawingSurface, dispScale);
            Point endGapVector = GetEndGapVector(drawingSurface, dispScale);
            stargDesignSymbol = null;
            endDesignSymbol = null;
            // GetLinkPoints also fills, by ref, the hidden-line mark primitives and the design
            // symbols found at each end.
            points = GetLinkPoints(
                drawingSurface
                , stargGapVector
                , endGapVector
                , false // IsBezier
                , ref hiddenLineMarkView_StartDesignSymbol
                , ref hiddenLineMarkView_EndDesignSymbol
                , ref stargDesignSymbol
                , ref endDesignSymbol
                , unitRate
            );
            // linkEntity is cleared before each GetLinkageEntity call, so the Parameter1 checked
            // below belongs to that end's linkage.
            linkEntity = null;
            stargDesignPort = GetLinkageEntity(true, ref linkEntity) as ElectricWireHeightSymbol;
            if (stargDesignPort != null)
            {
                // With three or more points, a second point lying on the first is removed so the
                // direction toward the next point is not zero-length.
                if (points.Count >= 3 && points[0].IsNear(points[1]))
                    points.RemoveAt(1);
                Point start= points[0];
                Point slope = points[1] - start;
                slope.Normalize();
                // The start is moved along the normalized direction toward the next point by the
                // port's start or end offset, e.g. an offset of 3 moves points[0] 3 units toward
                // points[1]. Any other Parameter1 leaves the point unmoved.
                if (linkEntity.Parameter1 == "StartPoint(DesignSymbolConnectingPortElectric)")
                {
                    slope *= stargDesignPort.StartOffsetElectricWire(drawingSurface);
                    Point p = points[0] + slope;
                    points[0] = p;
                }
                else if (linkEntity.Parameter1 == "EndPoint(DesignSymbolConnectingPortElectric)")
                {
                    slope *= stargDesignPort.EndOffsetElectricWire(drawingSurface);
                    Point p = points[0] + slope;
                    points[0] = p;
                }
            }

            linkEntity = null;
            endDesignPort = GetLinkageEntity(false, ref linkEntity) as ElectricWireHeightSymbol;
            if (endDesignPort != null)
            {
                // Mirror of the start case: the direction runs from the last point toward the one
                // before it, so a positive offset pulls the end back into the wire.
                if (points.Count >= 3 && points[points.Count - 1].IsNear(points[points.Count - 2]))
                    points.RemoveAt(points.Count - 2);
                Point end = points[points.Count - 1];
                Point slope = points[points.Count - 2] - end;
                slope.Normalize();
                if (linkEntity.Parameter1 == "StartPoint(DesignSymbolConnectingPortElectric)")
                {
                    slope *= endDesignPort.StartOffsetElectricWire(drawingSurface);
                    Point p = points[points.Count - 1] + slope;
                    points[points.Count - 1] = p;
                }
                else if (linkEntity.Parameter1 == "EndPoint(DesignSymbolConnectingPortElectric)")
                {
                    slope *= endDesignPort.EndOffsetElectricWire(drawingSurface);
                    Point p = points[points.Count - 1] + slope;
                    points[points.Count - 1] = p;
                }
            }

            // A mark from a symbol that is not an electric wire symbol is dropped when that symbol
            // is not drawn on this surface or cannot be depicted alone.
            if (stargDesignSymbol != null && !stargDesignSymbol.IsElectricWireSymbol())
            {
                if (!stargDesignSymbol.IsDraw(drawingSurface) || !stargDesignSymbol.canSingleDepiction(drawingSurface))
                {
                    hiddenLineMarkView_StartDesignSymbol = null;
                }
            }
            if (endDesignSymbol != null && !endDesignSymbol.IsElectricWireSymbol())
            {
                if (!endDesignSymbol.IsDraw(drawingSurface) || !endDesignSymbol.canSingleDepiction(drawingSurface))
                {
                    hiddenLineMarkView_EndDesignSymbol = null;
                }
            }

            Matrix matrix = drawingSurface.TransformMatrix;
            Point transformVector = Point.ZVector * matrix;
            // When the transformed Z axis fails IsNearXY, marks from height-change symbols are
            // dropped if the symbol's base Z differs from this wire's base Z.
            if(!transformVector.IsNearXY())
            {
                if (stargDesignSymbol != null && IsHeightChangeSymbol(stargDesignSymbol))
                {
                    Point p1 = BasePoint;
                    Point p2 = stargDesignSymbol.BasePoint;
                    if (!Calc.IsNearValue(p2.Z, p1.Z))
                        hiddenLineMarkView_StartDesignSymbol = null;
                }
                if (endDesignSymbol != null && IsHeightChangeSymbol(endDesignSymbol))
                {
                    Point p1 = BasePoint;
                    Point p2 = endDesignSymbol.BasePoint;
                    if (!Calc.IsNearValue(p2.Z, p1.Z))
                        hiddenLineMarkView_EndDesignSymbol = null;

                }
            }

            // hiddenLineMarks stays empty on Model3D surfaces, so the builders then get no
            // hidden-line marks.
            PrimitiveList primitives = new PrimitiveList();
            //隠れ線
            List<HiddenLineMarkViewItem> hiddenLineMarks = new List<HiddenLineMarkViewItem>();
            if (drawingSurface.Type != DrawingSurfaceType.Model3D)
            {
                hiddenLineMarks = GetHiddenLineMarkViewItems(drawingSurface);
                // mprn is passed by ref to every Create call, so the same counter carries on
                // across the automatic and manual marks.
                short mprn = -16384;

                //自動隠線がONの場合の設備図形
                if (base.WiringHiddenLineSetting.UseLuminaire)
                {
                    // Automatic marks are only made when the transformed Z axis passes IsNearXY
                    // and points toward positive Z.
                    Point autoZVector = Point.ZVector * drawingSurface.TransformMatrix;
                    if (autoZVector.IsNearXY() && autoZVector.Z > 0)
                    {
                        // Each target is skipped when it is not a FacilityEntity, is not drawn on
                        // this surface, or is connected to this wire; otherwise its
                        // margin-enlarged symbol rectangle becomes a mark range.
                        foreach (uint id in autoHiddenLineTargets)
                        {
                            entity = FindEntity(id) as FacilityEntity;

                            if (entity == null)
                                continue;

                            if (!entity.IsDraw(drawingSurface))
                                continue;

                            if (IsConnected(entity))
                                continue;

                            //位置・縦横寸法にマージンを付加
                            range = entity.GetSymbolHiddenLineRectangle(drawingSurface, true);

                            hiddenLineMarks.AddRange(HiddenLineMarkViewItem.Create(drawingSurface, ref mprn, this, range, ElectricWireMark.Type.Auto));
                        }
                    }
                }

                if (drawingSurface != null)
                {
                    Point manualZVector = Point.ZVector * drawingSurface.TransformMatrix;
                    if (manualZVector.IsNearXY() && manualZVector.Z > 0)
                    {
                        // Manual ranges only apply on the viewports they list.
                        foreach (ManualHiddenLineItem range1 in manualHiddenLineRanges.Values)
                        {
                            if (range1.ContainsViewportID(drawingSurface.ViewportID))
                            {
                                hiddenLineMarks.AddRange(HiddenLineMarkViewItem.Create(drawingSurface, ref mprn, this, range1.Range, range1.MarkType));
                            }
                        }
                    }
                }


                // The marks are sorted with ComparerViewItem before they reach the builders.
                hiddenLineMarks.Sort(new ComparerViewItem());
            }

            // Bezier wires go to the curve builder; other wires use the single-line builder unless
            // IsDoubleLine is set. The line builders also receive the height-symbol ports.
            if (IsBezier)
            {
                primitives.AddRange(GetPrimitivesCurve(
                    drawingSurface
                    , unitRate
                    , points
                    , hiddenLineMarkView_StartDesignSymbol
                    , hiddenLineMarkView_EndDesignSymbol
                    , hiddenLineMarks
                    , stargDesignSymbol
                    , endDesignSymbol
                    , clipCheck
                    , ref clipped
                ));
            }
            else if (!IsDoubleLine)
            {
                primitives.AddRange(GetPrimitivesLine(
                    drawingSurface
                    , unitRate
                    , points
                    , hiddenLineMarkView_StartDesignSymbol
                    , hiddenLineMarkView_EndDesignSymbol
                    , hiddenLineMarks
                    , stargDesignSymbol
                    , endDesignSymbol
                    , stargDesignPort
                    , endDesignPort
                    , clipCheck
                    , ref clipped
                ));
            }
            else
            {
                primitives.AddRange(GetPrimitivesDoubleLine(
                    drawingSurface
                    , unitRate
                    , points
                    , hiddenLineMarkView_StartDesignSymbol
                    , hiddenLineMarkView_EndDesignSymbol
                    , hiddenLineMarks
                    , stargDesignSymbol
                    , endDesignSymbol
                    , stargDesignPort
                    , endDesignPort
                    , clipCheck
                    , ref clipped
                ));
            }

            //start と end が同じ位置にあったら描画できないのでポイントに置き換え
            if (points.Count >= 1)
            {
                // A wire whose XY length is near zero gets an extra point primitive at its first
                // point, using the wire's pen color, width and pattern; the builder's output stays
                // in the list.
                if (Calc.IsNearZero(points.LengthXY(false)))
                {
                    ValleLia.Primitives.Point p = new ValleLia.Primitives.Point();
                    Point z= points[0];
                    p.Location = z;
                    p.PenColor = PenColor;
                    p.PenWidth = PenWidth;
                    p.PenPattern = PenPattern;
                    primitives.Add(p);
                }
            }

            // Debug overlay, shown only while the surface is in MouseInput creation mode. Each
            // hidden-line mark gets an X point and an arrow in color 11, both mapped back through
            // the reverse transform, and each manual range gets a rectangle in color 161.
            if (ValleLia.Application.get_Debug("電気配線_ラバー表示"))
            {
                if (drawingSurface != null)
                {
                    if (drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.MouseInput)
                    {
                        foreach (HiddenLineMarkViewItem markView in hiddenLineMarks)
                        {
                            Point vector = markView.Vector;
                            ValleLia.Primitives.Point markPt = new ValleLia.Primitives.Point();
                            markPt.PenColor = 11;
                            markPt.PenWidth = 1;
                            markPt.PenPattern = 1;
                            Point p = markView.Point;
                            markPt.Location = p;
                            markPt.Type = PointMark.Type.X;
                            Matrix reverseMatrix = drawingSurface.TransformReverseMatrix;
                            markPt.Location.op_MultiplicationAssignment(reverseMatrix);
                            Matrix matrix1 = drawingSurface.TransformReverseMatrix;
                            vector.op_MultiplicationAssignment(matrix1);
                            // Arrow length stays constant on screen, e.g. a TransformScale of 0.5
                            // gives 3 model units.
                            double arrowLength = 1.5 / drawingSurface.TransformScale;
                            primitives.Add(markPt);
                            LineArrowed line = new LineArrowed();
                            line.PenColor = 11;
                            line.PenWidth = 1;
                            line.PenPattern = 1;
                            line.Shape.S = markPt.Location;
                            Point p1 = vector * arrowLength;
                            Point p2 = markPt.Location + p1;
                            line.Shape.E = p2;
                            line.MarkTypeE = EdgeMark.Type.Arrow;
                            line.MarkSize.Width = 0.7F;
                            line.MarkSize.Length = 1F;
                            primitives.Add(line);
                        }

                        foreach (ManualHiddenLineItem ri in manualHiddenLineRanges.Values)
                        {
                            ValleLia.Primitives.Rectangle r = new ValleLia.Primitives.Rectangle();
                            r.PenColor = 161;
                            r.PenWidth = 1;
                            r.PenPattern = 1;
                            r.Shape = ri.Range;
                            primitives.Add(r);
                        }
                    }
                }
            }

            // Keeps this instance reachable until the list is returned.
            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Discards the clipped result and passes the given display scale through.
        /// </summary>
        private PrimitiveList GetPrimitives(
              IDrawingSurface drawingSurface
            , bool clipCheck
            , double dispScale
            )
        {
            bool clipped = false;
            return GetPrimitives(drawingSurface, clipCheck, ref clipped, dispScale);
        }

        /// <summary>
        /// Passes a display scale of 0, so unitRate comes from the surface's TransformScale.
        /// </summary>
        private PrimitiveList GetPrimitives(
              IDrawingSurface drawingSurface
            , bool clipCheck
            , ref bool clipped
            )
        {
            return GetPrimitives(drawingSurface, clipCheck, ref clipped, 0);
        }

        /// <summary>
        /// Uses display scale 0 and discards the clipped result.
        /// </summary>
        private PrimitiveList GetPrimitives(
              IDrawingSurface drawingSurface
            , bool clipCheck
            )
        {
            bool clipped = false;
            return GetPrimitives(drawingSurface, clipCheck, ref clipped, 0);
        }
        #endregion GetPrimitives
    }
}
