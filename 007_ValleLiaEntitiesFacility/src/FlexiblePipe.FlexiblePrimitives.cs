/*
 * Builds the drawing primitives of a flexible pipe route. Straight runs and bends are cut at
 * hide-area boundaries by DividePipeArea, and each piece becomes a flexible or NewHope outline or
 * a bend outline. Hidden pieces get hide marks at their edges, and those edge positions are
 * written into the shared hideAreas table for the current viewport. areaNo, hideStart and markNo
 * are passed by ref so their state carries from one run or bend to the next. Other helpers draw
 * the three-stroke flexible mark at a chained item and fill missing maximum bend radii on the
 * vertices from flexible route settings. IsMarkDivide, using DividePitch, finds where code marks
 * go along a segment, and GetPrimitivesMark builds each mark as text or a parts symbol.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Calc = ValleLia.Math.Calc;

namespace ValleLia.Entities.Facility
{
    using Line = ValleLia.Math.Line;
    using Matrix = ValleLia.Math.Matrix;
    using Point = ValleLia.Math.Point;
    using Primitives = ValleLia.Primitives.Primitives;
    using Text = ValleLia.Primitives.Text;

    /// <summary>
    /// フレキパイプクラス
    /// </summary>
    public partial class FlexiblePipe : FacilityEntity, IModifyPoint, IRoute
    {
        #region メソッド

        /// <summary>
        /// フレキパイプを作成する
        /// </summary>
        /// <param name="radius">半径</param>
        /// <param name="s">開始点</param>
        /// <param name="length">長さ</param>
        /// <param name="normal">方向ベクトル</param>
        /// <param name="vector">垂直ベクトル</param>
        /// <param name="firstPipe">First Pipeかどうか</param>
        /// <param name="lastPipe">Last Pipeかどうか</param>
        /// <param name="drawingSurface">描画サーフェス</param>
        /// <param name="primKeyExt">プリミティブキー拡張子</param>
        /// <param name="areas">非表示エリアのリスト</param>
        /// <param name="areaNo">エリアNO</param>
        /// <param name="hideStart">非表示スタートかどうか</param>
        /// <param name="primitives">作成したプリミティブを格納するプリミティブリスト</param>
        /// <param name="markNo">印用NO</param>
        /// <remarks>※Divide処理</remarks>
        private void CreatePrimitivesFlexiblePipe(double radius, Point s, double length, Point normal, Point vector, bool firstPipe, bool lastPipe, IDrawingSurface drawingSurface, string primKeyExt, HideAreaList areas, ref int areaNo, ref bool hideStart, ref Primitives primitives, ref int markNo)
        {
            // Splits one straight run at the hide-area boundaries and emits primitives for each
            // piece; every piece goes into primitives under keys made distinct by pieceIndex and
            // primKeyExt.
            bool isLast;
            int pieceIndex;
            List<Area> list;
            // DividePipeArea returns the pieces of the run from s along normal for length, each
            // with its own S, E, Hidden flag and hide-edge flags; a null or empty list produces
            // nothing.
            list = DividePipeArea(s, length, normal, areas, ref areaNo, ref hideStart);
            if (list != null && list.Count > 0)
            {
                isLast = false;
                pieceIndex = 0;
                if (0 < list.Count)
                {
                    do
                    {
                        Primitives primitives2;
                        // isLast stays false for every piece except the last, which takes the
                        // caller's lastPipe, so only the final piece can get an end treatment.
                        isLast = ((pieceIndex == list.Count - 1) ? lastPipe : isLast);
                        // Insulated ducts use the NewHope outline and pass firstPipe and isLast as
                        // they are; every other case calls GetPrimitivesFlexiblePipe with both
                        // flags negated, so a middle piece passes true for both there.
                        if (base.IsDuct() && InsulationThickness > 0.0)
                        {
                            Point point6 = list[pieceIndex].E - list[pieceIndex].S;
                            primitives2 = GetPrimitivesNewHopePipe(radius, list[pieceIndex].S, point6.Length(), normal, vector, firstPipe, isLast, drawingSurface, list[pieceIndex].Hidden);
                        }
                        else
                        {
                            Point point = list[pieceIndex].E - list[pieceIndex].S;
                            primitives2 = GetPrimitivesFlexiblePipe(radius, list[pieceIndex].S, point.Length(), normal, vector, !firstPipe, !isLast, drawingSurface, list[pieceIndex].Hidden);
                        }
                        foreach (string current2 in primitives2.Keys)
                        {
                            // Each key is suffixed with the piece index and primKeyExt, e.g. a key
                            // "body" from piece 2 with extension "_a" becomes "body2_a".
                            primitives.Add(current2 + pieceIndex + primKeyExt, primitives2[current2]);
                        }
                        // Hide edges are only looked at on hidden pieces.
                        if (list[pieceIndex].Hidden)
                        {
                            if (list[pieceIndex].HideEdgeS)
                            {
                                Point startChainedItemPoint = StartChainedItemPoint;
                                // No hide mark is drawn when this edge coincides with the pipe's
                                // start connection point, but the edge is still recorded in
                                // hideAreas below.
                                if (!startChainedItemPoint.IsNear(list[pieceIndex].S))
                                {
                                    // The start mark faces -normal, back against the run, while
                                    // the end mark below faces normal.
                                    Primitives primitives3 = GetPrimitivesHideMark(list[pieceIndex].S, -normal, drawingSurface);
                                    if (primitives3 != null)
                                    {
                                        foreach (string current3 in primitives3.Keys)
                                        {
                                            primitives.Add(current3 + "S" + pieceIndex + primKeyExt, primitives3[current3]);
                                        }
                                    }
                                }
                                // markNo walks through this viewport's hideAreas two edges per
                                // entry: even values write RevicedS and odd values write RevicedE
                                // of entry markNo / 2, so markNo 0, 1, 2 go to [0].RevicedS,
                                // [0].RevicedE, [1].RevicedS. In a straight run it advances for
                                // every hide edge, whether or not a mark was drawn.
                                if (markNo % 2 != 0)
                                {
                                    hideAreas[drawingSurface.ViewportID][markNo / 2].RevicedE = list[pieceIndex].S;
                                }
                                else
                                {
                                    hideAreas[drawingSurface.ViewportID][markNo / 2].RevicedS = list[pieceIndex].S;
                                }
                                markNo++;
                            }
                            if (list[pieceIndex].HideEdgeE)
                            {
                                Point endChainedItemPoint = EndChainedItemPoint;
                                if (!endChainedItemPoint.IsNear(list[pieceIndex].E))
                                {
                                    Primitives primitives4 = GetPrimitivesHideMark(list[pieceIndex].E, normal, drawingSurface);
                                    if (primitives4 != null)
                                    {
                                        foreach (string current4 in primitives4.Keys)
                                        {
                                            primitives.Add(current4 + "E" + pieceIndex + primKeyExt, primitives4[current4]);
                                        }
                                    }
                                }
                                if (markNo % 2 != 0)
                                {
                                    hideAreas[drawingSurface.ViewportID][markNo / 2].RevicedE = list[pieceIndex].E;
                                }
                                else
                                {
                                    hideAreas[drawingSurface.ViewportID][markNo / 2].RevicedS = list[pieceIndex].E;
                                }
                                markNo++;
                            }
                        }
                        // After the first piece, later pieces are never treated as the first pipe.
                        firstPipe = false;
                    }
                    while (++pieceIndex < list.Count);
                }
            }
        }

        /// <summary>
        /// フレキパイプ肘を作成する
        /// </summary>
        /// <param name="radius">半径</param>
        /// <param name="angle">創出角度</param>
        /// <param name="r">半径に乗算する値</param>
        /// <param name="center">真ん中</param>
        /// <param name="normal">方向ベクトル</param>
        /// <param name="vector">垂直ベクトル</param>
        /// <param name="length">長さ</param>
        /// <param name="firstPipe">First Pipeかどうか</param>
        /// <param name="lastPipe">Last Pipeかどうか</param>
        /// <param name="normal2">方向ベクトル2</param>
        /// <param name="drawingSurface">描画サーフェース</param>
        /// <param name="primKeyExt">プリミティブキー拡張名</param>
        /// <param name="areas">非表示エリアのリスト</param>
        /// <param name="areaNo">エリアNO</param>
        /// <param name="hideStart">非表示スタートかどうか</param>
        /// <param name="primitives">作成したプリミティブを格納するプリミティブリスト</param>
        /// <param name="markNo">印用NO</param>
        /// <remarks>※Divide処理</remarks>
        private void CreatePrimitivesFlexibleElbow(double radius, double angle, double r, Point center, Point normal, Point vector, double length, bool firstPipe, bool lastPipe, Point normal2, IDrawingSurface drawingSurface, string primKeyExt, HideAreaList areas, ref int areaNo, ref bool hideStart, ref Primitives primitives, ref int markNo)
        {
            // val is the bend axis, perpendicular to both vector and normal; val2 is the arc
            // centre, reached from center by going back r along vector.
            Point val = Point.Cross(vector, normal);
            Point point = vector * r;
            Point val2 = center - point;
            // The bend is split as its tangent polyline: a first leg from center along normal and
            // a second leg from the corner val3 along normal2, both of the same length, so hide
            // areas are tested against the two straight legs rather than the arc.
            List<Area> list = DividePipeArea(center, length, normal, areas, ref areaNo, ref hideStart);
            Point point2 = normal * length;
            Point val3 = center + point2;
            List<Area> secondLeg = DividePipeArea(val3, length, normal2, areas, ref areaNo, ref hideStart);
            // Nothing is drawn unless both legs produced pieces.
            if (list != null && list.Count != 0 && secondLeg != null && secondLeg.Count != 0)
            {
                // When the last piece of the first leg and the first piece of the second share a
                // hidden state and meet at the corner, they are merged into one piece that takes
                // the second one's end and end hide flag, so no split appears at the corner.
                if (list[list.Count - 1].Hidden == secondLeg[0].Hidden)
                {
                    Point s = secondLeg[0].S;
                    if (list[list.Count - 1].E.IsNear(s))
                    {
                        list[list.Count - 1].E = secondLeg[0].E;
                        list[list.Count - 1].HideEdgeE = secondLeg[0].HideEdgeE;
                        secondLeg.RemoveAt(0);
                    }
                }
                // The remaining second-leg pieces are appended, giving one ordered list from the
                // first leg's start to the second leg's end.
                int index = 0;
                if (0 < secondLeg.Count)
                {
                    do
                    {
                        list.Add(secondLeg[index]);
                    }
                    while (++index < secondLeg.Count);
                }
                int pieceIndex = 0;
                if (0 < list.Count)
                {
                    do
                    {
                        Point val4 = default(Point);
                        Point val5 = default(Point);
                        double sweepAngle;
                        // With r near zero there is no arc to project onto: each piece takes the
                        // given angle and the start direction vector, and no hide marks are
                        // produced for it.
                        if (Calc.IsNearZero(r))
                        {
                            val4 = vector;
                            sweepAngle = angle;
                        }
                        else
                        {
                            // Otherwise each piece's polyline ends are projected onto the arc
                            // through their directions from the arc centre; val4 and val5 are
                            // those unit directions, and the piece's sweep is 180 minus
                            // Point.Angle between them.
                            val4 = (list[pieceIndex].S - val2).UnitVector();
                            val5 = (list[pieceIndex].E - val2).UnitVector();
                            sweepAngle = 180.0 - Point.Angle(val4, val5);
                            if (list[pieceIndex].Hidden)
                            {
                                if (list[pieceIndex].HideEdgeS)
                                {
                                    Point startChainedItemPoint = StartChainedItemPoint;
                                    if (!startChainedItemPoint.IsNear(list[pieceIndex].S))
                                    {
                                        // Rotating -val4 by 90 degrees about the bend axis gives
                                        // the arc tangent at the piece start, which the start hide
                                        // mark faces; the mark sits on the arc at val2 + val4 * r.
                                        Matrix matrix2 = Matrix.RotationV(val, 90.0);
                                        Point negative = -val4 * matrix2;
                                        Point point3 = val2 + val4 * r;
                                        Primitives primitives3 = GetPrimitivesHideMark(point3, negative, drawingSurface);
                                        if (primitives3 != null)
                                        {
                                            foreach (string current in primitives3.Keys)
                                            {
                                                primitives.Add(current + "S" + pieceIndex + primKeyExt, primitives3[current]);
                                            }
                                        }
                                        // Unlike the straight run, markNo advances here only when
                                        // the edge is away from the chained item point, so an edge
                                        // at the connection leaves the hideAreas entry untouched;
                                        // the even/odd rule is the same.
                                        if (markNo % 2 != 0)
                                        {
                                            hideAreas[drawingSurface.ViewportID][markNo / 2].RevicedE = val2 + val4 * r;
                                        }
                                        else
                                        {
                                            hideAreas[drawingSurface.ViewportID][markNo / 2].RevicedS = val2 + val4 * r;
                                        }
                                        markNo++;
                                    }
                                }
                                if (list[pieceIndex].HideEdgeE)
                                {
                                    Point endChainedItemPoint = EndChainedItemPoint;
                                    if (!endChainedItemPoint.IsNear(list[pieceIndex].E))
                                    {
                                        // The end mark uses val5 rotated without negation, giving
                                        // the tangent at the piece end, and sits on the arc at
                                        // val2 + val5 * r.
                                        Matrix matrix = Matrix.RotationV(val, 90.0);
                                        Point point6 = val5 * matrix;
                                        Point point5 = val2 + val5 * r;
                                        Primitives primitives4 = GetPrimitivesHideMark(point5, point6, drawingSurface);
                                        if (primitives4 != null)
                                        {
                                            foreach (string current2 in primitives4.Keys)
                                            {
                                                primitives.Add(current2 + "E" + pieceIndex + primKeyExt, primitives4[current2]);
                                            }
                                        }
                                        if (markNo % 2 != 0)
                                        {
                                            hideAreas[drawingSurface.ViewportID][markNo / 2].RevicedE = val2 + val5 * r;
                                        }
                                        else
                                        {
                                            hideAreas[drawingSurface.ViewportID][markNo / 2].RevicedS = val2 + val5 * r;
                                        }
                                        markNo++;
                                    }
                                }
                            }
                        }
                        // Each piece's arc starts at val2 + val4 * r; when r is near zero this is
                        // center itself.
                        Point point4 = val2 + val4 * r;
                        bool lastPipe2;
                        // The final piece gets the negated lastPipe and every earlier piece gets
                        // true, the same pattern as the negated flags passed for straight pieces.
                        if (pieceIndex == list.Count - 1)
                        {
                            lastPipe2 = !lastPipe;
                        }
                        else
                        {
                            lastPipe2 = true;
                        }
                        // val6, val4 turned a quarter turn about the bend axis, is the start
                        // tangent passed together with the radial direction val4 to
                        // GetPrimitivesFlexibleElbow.
                        Matrix matrix3 = Matrix.RotationV(val, 90.0);
                        Point val6 = val4 * matrix3;
                        Primitives primitives5 = GetPrimitivesFlexibleElbow(radius, sweepAngle, r, 0.0, 0.0, point4, val6, val4, !firstPipe, lastPipe2, drawingSurface, list[pieceIndex].Hidden);
                        foreach (string current3 in primitives5.Keys)
                        {
                            primitives.Add(current3 + pieceIndex + primKeyExt, primitives5[current3]);
                        }
                        firstPipe = false;
                    }
                    while (++pieceIndex < list.Count);
                }
            }
        }

        /// <summary>
        /// フレキマークプリミティブを取得する
        /// </summary>
        /// <param name="item">ChainedItem</param>
        /// <param name="drawingSurface">描画サーフェース</param>
        /// <returns>Primitives</returns>
        private Primitives GetPrimitivesFlexibleMark(ChainedItem item, IDrawingSurface drawingSurface)
        {
            // Draws three short strokes across the pipe behind item.Point as the flexible mark,
            // keyed linemark0 to linemark2.
            Primitives result = new Primitives();
            Point normal = item.Vector;
            bool t = false;
            // With more than two vertices, the direction comes from the route. item.No 1 uses the
            // vectors to vertex 0 from vertices 1 and 2, and item.No 2 does the same at the last
            // vertex. When IsParallel reports those vectors parallel and sets t, the farther
            // vertex is used; otherwise the adjacent one is. Other No values keep item.Vector,
            // which is still normalized.
            if (VertexCount > 2)
            {
                switch (item.No)
                {
                    case 1:
                        if ((GetVertexPoint(0) - GetVertexPoint(1)).IsParallel(GetVertexPoint(0) - GetVertexPoint(2), ref t) && t)
                        {
                            normal = GetVertexPoint(0) - GetVertexPoint(2);
                        }
                        else
                        {
                            normal = GetVertexPoint(0) - GetVertexPoint(1);
                        }
                        break;
                    case 2:
                        if ((GetVertexPoint(VertexCount - 1) - GetVertexPoint(VertexCount - 2)).IsParallel(GetVertexPoint(VertexCount - 1) - GetVertexPoint(VertexCount - 3), ref t) && t)
                        {
                            normal = GetVertexPoint(VertexCount - 1) - GetVertexPoint(VertexCount - 3);
                        }
                        else
                        {
                            normal = GetVertexPoint(VertexCount - 1) - GetVertexPoint(VertexCount - 2);
                        }
                        break;
                }
                normal = normal.UnitVector();
            }
            Matrix transformReverseMatrix;
            Point val;
            Point val2;
            Point val3;
            double value;
            int markIndex;
            transformReverseMatrix = drawingSurface.TransformReverseMatrix;
            // val is perpendicular both to the pipe and to the view's Z axis expressed in model
            // space, so the strokes lie across the pipe in the drawing plane.
            val = Point.Cross(Point.ZVector * transformReverseMatrix, normal);
            // Worked numbers: Size.Value1 = 50 gives value 25 and a fixed step of 10 back along
            // the pipe; the loop then draws strokes 10, 20 and 30 behind the start point with
            // half-lengths 20, 16 and 12.8.
            value = item.Size.Value1 * 0.5;
            val2 = -normal * value * 0.4;
            val3 = item.Point;
            // For insulated pipe the strokes start NewHopeCollarLength back from item.Point.
            if (IsNewHope())
            {
                Point point = normal * NewHopeCollarLength;
                val3 = item.Point - point;
            }
            markIndex = 0;
            do
            {
                // The step val2 stays fixed while the stroke half-length shrinks by 0.8 on each
                // pass.
                value *= 0.8;
                val3 += val2;
                ValleLia.Primitives.Line val4 = new ValleLia.Primitives.Line();
                Point point2 = val * value;
                Point a = val3 + point2;
                val4.Shape.S = a;
                Point point3 = val * value;
                Point b = val3 - point3;
                val4.Shape.E = b;
                val4.HL_NotHiddenInEntity = true;
                result.Add("linemark" + markIndex, val4);
            }
            while (++markIndex < 3);
            return result;
        }

        /// <summary>
        /// フレキデータを更新する
        /// </summary>
        /// <param name="maxRadius">Max半径</param>
        /// <param name="maxRadiusSingle">Max半径（単線）</param>
        private void UpdateFlexibleData(double maxRadius, double maxRadiusSingle)
        {
            // Only fills gaps: a vertex value is assigned when it is still 0 and the supplied
            // value is nonzero, so existing radii are kept and zero arguments change nothing. A
            // null or empty vertex list is skipped.
            List<FlexibleVertex> list = vertexs;
            if (list != null && list.Count > 0)
            {
                foreach (FlexibleVertex item in vertexs)
                {
                    FlexibleVertex flexibleVertex = item;
                    if (flexibleVertex.MaxRadius == 0.0 && maxRadius != 0.0)
                    {
                        flexibleVertex.MaxRadius = maxRadius;
                    }
                    if (flexibleVertex.MaxRadiusSingle == 0.0 && maxRadiusSingle != 0.0)
                    {
                        flexibleVertex.MaxRadiusSingle = maxRadiusSingle;
                    }
                }
            }
        }

        /// <summary>
        /// フレキデータを更新する
        /// </summary>
        private void UpdateFlexibleData()
        {
            double radiusSingle = 0;
            double maxRadius = 0;
            string value = null;
            // Radii are only looked up when the 動作タイプ property equals FlexibleRoute; otherwise the
            // vertices are left alone.
            if (base.GetPropertyValue("動作タイプ") == "FlexibleRoute")
            {
                // Ducts use the 新ホープ settings and other non-refrigerant pipes use 通常, both sized
                // by Size.Value1. Refrigerant pipes read the maximum radius from the フレキの最大半径
                // property instead. If that property is absent, both radii stay 0 and the update
                // below changes nothing.
                if (IsDuct())
                {
                    FlexibleRouteSettings obj = new FlexibleRouteSettings(FlexibleRouteSettings.FlexibleType.新ホープ, DrawingSettings);
                    maxRadius = obj.GetRadius(FlexibleRouteSettings.FlexibleType.新ホープ, Size.Value1);
                    radiusSingle = FlexibleRouteSettings.GetRadiusSingle(FlexibleRouteSettings.FlexibleType.新ホープ);
                }
                else if (!IsRefrigerantPipe())
                {
                    FlexibleRouteSettings obj = new FlexibleRouteSettings(FlexibleRouteSettings.FlexibleType.通常, DrawingSettings);
                    maxRadius = obj.GetRadius(FlexibleRouteSettings.FlexibleType.通常, Size.Value1);
                    radiusSingle = FlexibleRouteSettings.GetRadiusSingle(FlexibleRouteSettings.FlexibleType.通常);
                }
                else if (base.TryGetPropertyValue("フレキの最大半径", ref value))
                {
                    maxRadius = StringConvert.ToDouble(value);
                    radiusSingle = FlexibleRouteSettings.GetRadiusSingle(FlexibleRouteSettings.FlexibleType.冷媒);
                }
                UpdateFlexibleData(maxRadius, radiusSingle);
            }
        }

        /// <summary>
        /// ニューホープであるか取得する
        /// </summary>
        /// <returns>ニューホープかどうか</returns>
        private bool IsNewHope()
        {
            // The negated comparison also returns false for a NaN thickness.
            if (!(InsulationThickness > 0.0))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 印のdivide
        /// </summary>
        /// <param name="s">開始点</param>
        /// <param name="e">終了点</param>
        /// <param name="drawingSurface">描画サーフェース</param>
        /// <param name="points">導出した点（印位置）</param>
        private bool IsMarkDivide(Point s, Point e, IDrawingSurface drawingSurface, ref PointArray points)
        {
            // points is created if null and always cleared, so on any false return the caller
            // holds an empty array.
            if (points == null)
            {
                points = new PointArray();
            }
            points.Clear();
            // Nothing is placed when marks are hidden for this viewport, or when the segment has
            // zero length in the view's XY plane, as for a segment seen end-on.
            if (IsMarkHide(drawingSurface.ViewportID))
            {
                return false;
            }
            Point sv = s * drawingSurface.TransformMatrix;
            Point ev = e * drawingSurface.TransformMatrix;
            if (sv.DistanceXY(ev) == 0.0)
            {
                return false;
            }
            // Spacing and minimum length are paper distances, defaulting to 80 and 25 when the
            // setting is below 0.001, and are divided by TransformScale to get model lengths.
            double spacing = SingleLineSetting.PurposeMarkDistance;
            if (spacing < 0.001)
            {
                spacing = 80.0;
            }
            spacing /= drawingSurface.TransformScale;
            double minLength = SingleLineSetting.PurposeMarkMinDistance;
            if (minLength < 0.001)
            {
                minLength = 25.0;
            }
            minLength /= drawingSurface.TransformScale;
            // Marks only exist when Code is set; with an empty Code the method returns false.
            if (!string.IsNullOrEmpty(Code))
            {
                double startClearance;
                double endClearance;
                // Clearances keep marks away from the segment ends. In text mode both ends use
                // half of the paper mark size plus 2 per character of Code, e.g. size 10 and a
                // 3-character code give (10 + 6) / 2 = 8 paper units. In parts mode each end uses
                // its own 単線距離① or 単線距離② property scaled by the mark ratio, and a missing parts
                // item gives false.
                if (!CodePartsPathMode)
                {
                    double codeWidth = (double)Code.Length * 2.0;
                    double paperClearance = (GetPaperMarkSize(drawingSurface) + codeWidth) * 0.5;
                    startClearance = paperClearance / drawingSurface.TransformScale;
                    endClearance = startClearance;
                }
                else
                {
                    PartsItem symbolPartsItem = GetSymbolPartsItem();
                    if (symbolPartsItem == null)
                    {
                        return false;
                    }
                    double purposeMarkRatio = GetPurposeMarkRatio(drawingSurface);
                    double transformScale = drawingSurface.TransformScale;
                    startClearance = StringConvert.ToDouble(symbolPartsItem.GetPropertyValue("単線距離①")) * purposeMarkRatio / transformScale;
                    endClearance = StringConvert.ToDouble(symbolPartsItem.GetPropertyValue("単線距離②")) * purposeMarkRatio / transformScale;
                }
                Matrix transformMatrix = drawingSurface.TransformMatrix;
                Point val = (e - s) * transformMatrix;
                double value = val.LengthXY();
                // Segments shorter than minLength in the view get no mark.
                if (value < minLength)
                {
                    return false;
                }
                // A segment shorter than one spacing gets at most one mark. It goes at the
                // midpoint when this[ViewportID].IsNear() holds. Otherwise it goes where that
                // viewport point projects strictly inside the segment, and only if that spot is
                // clear of both ends, with the distance measured in model space.
                if (value < spacing)
                {
                    if (this[drawingSurface.ViewportID].IsNear())
                    {
                        Point val2 = (s + e) * 0.5;
                        points.Add(val2);
                        return true;
                    }
                    double projectInterpolater = Line.GetProjectInterpolater(s, e, this[drawingSurface.ViewportID]);
                    if (projectInterpolater > 0.0 && projectInterpolater < 1.0)
                    {
                        Point val3 = Line.Lerp(s, e, projectInterpolater);
                        if (val3.Distance(s) < startClearance || val3.Distance(e) < endClearance)
                        {
                            return false;
                        }
                        points.Add(val3);
                        return true;
                    }
                    return false;
                }
                Point point;
                double x = ev.X;
                double y = ev.Y;
                // Longer segments are stepped along whichever view axis they change more along,
                // with the grid anchored at this viewport's stored coordinate so marks on
                // different segments fall on the same grid; the ratio along that axis is then
                // applied to the model points.
                if (System.Math.Abs(x - sv.X) > System.Math.Abs(y - sv.Y))
                {
                    List<double> list;
                    // DividePitch needs an ascending range, so for a segment running toward
                    // smaller values the range is swapped and the result reversed to keep marks
                    // ordered from s to e.
                    if (sv.X < x)
                    {
                        list = DividePitch(sv.X, x, spacing, this[drawingSurface.ViewportID].X);
                    }
                    else
                    {
                        list = DividePitch(x, sv.X, spacing, this[drawingSurface.ViewportID].X);
                        list.Reverse();
                    }
                    foreach (double item in list)
                    {
                        // Worked: sv.X = 0 and x = 400 with grid positions 80 and 160 give ratios
                        // 0.2 and 0.4.
                        double ratioX = (item - sv.X) / (x - sv.X);
                        point = Line.Lerp(sv, ev, ratioX);
                        // Positions within a clearance of either end are dropped, measured in the
                        // view's XY plane.
                        if (point.DistanceXY(sv) > startClearance && point.DistanceXY(ev) > endClearance)
                        {
                            Point val4 = Line.Lerp(s, e, ratioX);
                            points.Add(val4);
                        }
                    }
                }
                else
                {
                    List<double> positionsY;
                    if (sv.Y < y)
                    {
                        positionsY = DividePitch(sv.Y, y, spacing, this[drawingSurface.ViewportID].Y);
                    }
                    else
                    {
                        positionsY = DividePitch(y, sv.Y, spacing, this[drawingSurface.ViewportID].Y);
                        positionsY.Reverse();
                    }
                    foreach (double item2 in positionsY)
                    {
                        double ratioY = (item2 - sv.Y) / (y - sv.Y);
                        point = Line.Lerp(sv, ev, ratioY);
                        if (point.DistanceXY(sv) > startClearance && point.DistanceXY(ev) > endClearance)
                        {
                            Point val5 = Line.Lerp(s, e, ratioY);
                            points.Add(val5);
                        }
                    }
                }
                // True only when at least one position survived the clearance test.
                if (points.Count > 0)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// ピッチで分割する
        /// </summary>
        /// <param name="s">開始</param>
        /// <param name="e">終了</param>
        /// <param name="pitch">ピッチ</param>
        /// <param name="offset">オフセット</param>
        /// <returns>List（double）</returns>
        private List<double> DividePitch(double s, double e, double pitch, double offset)
        {
            // Returns grid positions offset + k * pitch with s <= position < e: s itself can be
            // included, e never is. A zero pitch returns null.
            if (pitch == 0.0)
            {
                return null;
            }
            // The offset is first reduced into the range 0 to pitch: offset 250 with pitch 80
            // becomes 10, and offset -50 stays -50 and is then lifted to 30. With offset 250, s =
            // 10 and e = 300 then yield 10, 90, 170 and 250.
            offset -= (int)(offset / pitch) * pitch;
            if (offset < 0.0)
            {
                offset = pitch + offset;
            }
            List<double> list = new List<double>();
            // position is the first grid step at or after s, measured from the offset, and limit
            // stops the loop before e.
            double position = System.Math.Ceiling((s - offset) / pitch) * pitch;
            double limit = e - offset;
            if (position < limit)
            {
                do
                {
                    list.Add(position + offset);
                    position += pitch;
                }
                while (position < limit);
            }
            return list;
        }

        /// <summary>
        /// printを作成する
        /// </summary>
        /// <param name="center">真ん中</param>
        /// <param name="markVector">方向</param>
        /// <param name="drawingSurface">描画サーフェース</param>
        /// <param name="hidden">非表示かどうか</param>
        private Primitives GetPrimitivesMark(Point center, Point markVector, IDrawingSurface drawingSurface, bool hidden)
        {
            // With no Code there is no mark; null is also returned when the parts item is missing
            // or the mark direction cannot be laid in the view.
            if (string.IsNullOrEmpty(Code))
            {
                return null;
            }
            Primitives primitives;
            if (codePartsPathMode)
            {
                PartsAlignmentInfo partsAlignmentInfo = default(PartsAlignmentInfo);
                PartsItem symbolPartsItem = GetSymbolPartsItem();
                if (symbolPartsItem == null)
                {
                    return null;
                }
                double markRatio = GetPurposeMarkRatio(drawingSurface);
                // The symbol is scaled by the mark ratio per unit of TransformScale, placed at
                // center and aligned with markVector.
                partsAlignmentInfo.Scale = markRatio / drawingSurface.TransformScale;
                partsAlignmentInfo.Point = center;
                Matrix matrix2 = drawingSurface.TransformMatrix;
                // The mark direction is taken into the view, and nothing is drawn if its Z is near
                // 1. Otherwise it is flattened, turned -90 degrees in the view plane and brought
                // back to model space. Crossing that with markVector gives the normal of the
                // symbol's plane.
                Point point3 = markVector * matrix2;
                if (Calc.IsNearValue(point3.Z, 1.0))
                {
                    return null;
                }
                point3.Z = 0.0;
                point3 = point3.UnitVector();
                point3.RotateZ(-90.0);
                Matrix transformReverseMatrix2 = drawingSurface.TransformReverseMatrix;
                point3 = point3 * transformReverseMatrix2;
                Point normal = Point.Cross(point3, markVector);
                partsAlignmentInfo.Normal = normal;
                partsAlignmentInfo.Vector = markVector;
                primitives = symbolPartsItem.GetPrimitives(partsAlignmentInfo, ValueParameter, drawingSurface);
            }
            else
            {
                primitives = new Primitives();
                Text text = new Text();
                text.PenColor = PenColor;
                Matrix transformMatrix2 = drawingSurface.TransformMatrix;
                // Same orientation steps as the parts branch, here setting the text's normal and
                // direction.
                Point point = markVector * transformMatrix2;
                if (Calc.IsNearValue(point.Z, 1.0))
                {
                    return null;
                }
                point.Z = 0.0;
                point = point.UnitVector();
                point.RotateZ(-90.0);
                Matrix transformReverseMatrix3 = drawingSurface.TransformReverseMatrix;
                point = point * transformReverseMatrix3;
                Point normal2 = Point.Cross(point, markVector);
                text.Normal = normal2;
                text.Vector = markVector;
                Matrix transformMatrix3 = drawingSurface.TransformMatrix;
                // The text's Y vector, seen in the view, decides whether the text direction is
                // reversed. Flips happen for x >= 0 and y <= 0; for x, y > 0 when it is within 15
                // degrees of +X (|x| > |y| tan 75°); and for x, y < 0 unless it is within 15
                // degrees of -X. In angle terms, a Y vector from about 195° round through 0° to
                // 15° is reversed.
                Point point2 = text.YVector * transformMatrix3;
                double yVectorX = point2.X;
                double yVectorY = point2.Y;
                double tan75 = System.Math.Tan(ValleLia.Math.Angle.ToRadian(75.0));
                if (yVectorX >= 0.0 && yVectorY <= 0.0)
                {
                    text.Vector *= -1.0;
                }
                else if (yVectorX > 0.0 && yVectorY > 0.0)
                {
                    if (System.Math.Abs(yVectorX) > System.Math.Abs(yVectorY) * tan75)
                    {
                        text.Vector *= -1.0;
                    }
                }
                else if (yVectorX < 0.0 && yVectorY < 0.0)
                {
                    if (System.Math.Abs(yVectorX) < System.Math.Abs(yVectorY) * tan75)
                    {
                        text.Vector *= -1.0;
                    }
                }
                text.Point = center;
                // The text is paper-defined at GetPaperMarkSize, magnified by PurposeMarkRatio
                // percent and centred on the point.
                text.TypeOfText = Text.DrawingType.PaperDefine;
                text.Decoration = Text.DecorationType.None;
                Setting setting = default(Setting);
                setting.FamilyName = SingleLineSetting.PurposeMarkFont;
                setting.Fitting = Alignment.Center;
                setting.Position = Alignment.Center;
                setting.Scaling = true;
                setting.Size = GetPaperMarkSize(drawingSurface);
                setting.String = code;
                setting.Magnification = SingleLineSetting.PurposeMarkRatio / 100.0;
                text.Setting = setting;
                primitives.Add("text", text);
            }
            // For a hidden piece, each mark primitive has its Paint reset and NoneShowPart
            // cleared, while NoneHidePart, HideShowPart and each HL_ option below are set.
            if (hidden && primitives != null && primitives.Count > 0)
            {
                foreach (Primitive current in primitives.Values)
                {
                    current.Paint = default(PaintFlags);
                    current.NoneShowPart = false;
                    current.NoneHidePart = true;
                    current.HideShowPart = true;
                    current.HL_NoneHiddenLine = true;
                    current.HL_NoneHideMesh = true;
                    current.HL_NoneGapHideMesh = true;
                    current.HL_NoneCrossLineMesh = true;
                    current.HL_NoneHideMeshInEntity = true;
                    current.HL_NotHiddenInEntity = true;
                }
            }
            return primitives;
        }
        #endregion
    }
}
