/*
 * Builds the primitives of a wire drawn as two parallel lines, with gaps where hidden-line marks
 * cross it. GetPrimitivesDoubleLine offsets the center polyline into two sides, walks the center
 * points in display coordinates and takes marks in list order. Each mark closes one piece per line
 * and opens the next, and the piece, tag and tangent lists grow in step. Backward pieces are
 * dropped, and the rest are trimmed against end symbols, then drawn with sharp corners cut,
 * vertical lines and a short end segment in pattern 1. The other method finds where one gap edge
 * meets the main line, next arc or next line.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// Provides the electric wire.
    /// </summary>
    public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
    {
        /// <summary>
        /// Gets the primitives line create points list get w point2 by main line.
        /// </summary>
        /// <param name="drawingSurface">The drawing surface.</param>
        /// <param name="hiddenLineMarkViewItem">The hidden line mark view item.</param>
        /// <param name="planeLinkPoints">The plane link points.</param>
        /// <param name="lineMain">The line main.</param>
        /// <param name="wPoint">The w point.</param>
        /// <returns>True or False.</returns>
        private bool GetPrimitivesLine_CreatePointsList_GetwPoint2ByMainLine(ValleLia.Drawing.IDrawingSurface drawingSurface, double markDenominator, Math.PointArray planeLinkPoints, HiddenLineMarkViewItem hiddenLineMarkViewItem, Math.Line lineMain, Math.Bezier nextBezier, int nextArcFlag, ref Math.Point wPoint, ref bool isBeforeNextArc)
        {
            // Finds where one edge of a mark's gap meets the wire and writes it to wPoint. It
            // tries the main segment first, then the next arc, then the straight part after the
            // next bend. It returns true only for a real crossing. When it returns false, wPoint
            // is left at the mark point.
            Math.Point normal = Normal;

            // 消すものとの交点
            Math.Point vectorT = Math.Point.Cross(hiddenLineMarkViewItem.Vector, normal);
            // The Cross of the mark vector and the surface normal, scaled to unit length, gives
            // the direction in which half the gap is measured from the mark point.
            Math.Point unitVectorT = vectorT.UnitVector();
            Math.Point tangent = hiddenLineMarkViewItem.Tangent;

            // Reversing the vector when its Valvavan against the mark tangent is negative ties the
            // offset below to the side that the tangent gives, so Start4 is always found on that
            // side.
            if (Math.Point.Valvavan(unitVectorT, tangent) < 0)
            {
                unitVectorT.Reverse();
            }
            Math.Point sPoint4 = hiddenLineMarkViewItem.Point;
            // Half of Distance is used because the gap is centred on the mark point. For a
            // Distance of 10 and a unit vector of (1,0,0), a mark point at (0,0,0) gives Start4 =
            // (5,0,0).
            Math.Point offset4 = unitVectorT * hiddenLineMarkViewItem.Distance * 0.5;
            Math.Point Start4 = sPoint4 + offset4;
            // wPoint is preset to Start4 so that it holds a defined value before GetCrossPointXY
            // fills it through ref.
            wPoint = Start4;
            Math.Point vector4 = hiddenLineMarkViewItem.Vector;
            Math.Point End4 = Start4 + vector4;
            // A crossing only counts when it lies on the main segment itself in XY, not on its
            // extension. The line tested is the one through Start4 along the mark vector.
            var isShortage = (Math.Line.GetCrossPointXY(lineMain.S, lineMain.E, Start4, End4, ref wPoint) && lineMain.IsOnLineXY(wPoint)) ? true : false;

            if (!isShortage)
            {
                // 交点が存在しない場合
                if (nextArcFlag != 0)
                {
                    // 次の要素が円弧の場合
                    Math.Point vector5 = hiddenLineMarkViewItem.Vector;
                    Math.Point End5 = Start4 + vector5;
                    // When nextArcFlag is non-zero, the Bezier of the next element is crossed with
                    // the same line. Only the first parameter in crossPoints5 is used, turned into
                    // a point by Lerp. isBeforeNextArc tells the caller that the point lies on
                    // that arc.
                    var crossPoints5 = nextBezier.GetCrossPointProjectInterpolaterXY(Start4, End5);
                    if (crossPoints5.Count > 0)
                    {
                        Math.Point p45 = nextBezier.Lerp(crossPoints5[0]);
                        wPoint = p45;
                        isShortage = true;
                        isBeforeNextArc = true;
                    }
                }
                if (!isShortage)
                {
                    int lastLineIndex = planeLinkPoints.Count - 1;
                    // The line after the next bend is only tried while LineNo + 1 is below the
                    // last index of planeLinkPoints. For 5 points the last index is 4, so marks
                    // with LineNo 0 to 2 try it and LineNo 3 does not.
                    if (hiddenLineMarkViewItem.LineNo + 1 < lastLineIndex)
                    {
                        // 最終ではない場合
                        Math.Bezier bezier4 = default(Math.Bezier);
                        Math.Arc arc5 = default(Math.Arc);
                        Math.Line line5 = default(Math.Line);
                        Math.Point org4 = Math.Point.Empty;
                        Math.Matrix m5 = Math.Matrix.Identity;
                        int nextLineNo = hiddenLineMarkViewItem.LineNo + 1;
                        // The bend radius is scaled by markDenominator and passed with an identity
                        // matrix, a scale of 1.0 and an empty origin. Of what GetLineAndBend
                        // fills, only line5 is used for the crossing below.
                        double r4 = this.bendRadius * markDenominator;

                        int org_flag4 = 0;
                        Primitives.ElectricWire.GetLineAndBend(m5, 1.0, org4, r4, this.Points, planeLinkPoints, nextLineNo, ref line5, ref arc5, ref bezier4, ref org_flag4);

                        Math.Point vector6 = hiddenLineMarkViewItem.Vector;
                        Math.Point End6 = Start4 + vector6;
                        // 次の線要素
                        isShortage = line5.GetCrossPointXY(Start4, End6, ref wPoint) && line5.IsOnLineXY(wPoint);
                    }
                    if (!isShortage)
                    {
                        // When no crossing is found, the mark point itself is returned, so the
                        // caller always gets a usable point together with false.
                        wPoint = sPoint4;
                    }
                }
            }

            // GC.KeepAlive keeps this instance reachable until the return.
            GC.KeepAlive(this);
            return isShortage;
        }

        /// <summary>
        /// Gets the double line primitives.
        /// </summary>
        /// <param name="points">点列</param>
        /// <returns>複線プリミティブリスト</returns>
        private Primitives.PrimitiveList GetPrimitivesDoubleLine(ValleLia.Drawing.IDrawingSurface drawingSurface, double markDenominator, Math.PointArray points, Primitives.Primitives sPrims, Primitives.Primitives ePrims, List<HiddenLineMarkViewItem> hiddenLineMarkViewItemList, FacilityEntity sEntity, FacilityEntity eEntity, ElectricWireHeightSymbol sHeightSymbol, ElectricWireHeightSymbol eHeightSymbol, bool clipCheck, ref bool clipped)
        {
            // The side lines are offset by DoubleLineDistance scaled by markDenominator. Any
            // result other than exactly two side lists falls through to the empty primitive list
            // at the end.
            List<Math.PointArray> doubleLinePoints = GetDoubleLinePoints(points, DoubleLineDistance * markDenominator);

            if (doubleLinePoints != null && doubleLinePoints.Count == 2)
            {
                // ２点列からなるリストの場合

                // 中心点列
                Math.PointArray pts3 = points.Clone();

                // 表示変換を適用
                if (drawingSurface != null)
                {
                    // The sides and a clone of the center line are moved into display coordinates.
                    // The crossing and direction tests below are therefore made in the view, and
                    // the pieces are moved back before trimming.
                    for (int k = 0; k < doubleLinePoints.Count; k++)
                    {
                        doubleLinePoints[k] *= drawingSurface.TransformMatrix;
                    }
                    pts3 *= drawingSurface.TransformMatrix;
                }

                // Adding the center as the third list makes index 0 and 1 the sides and index 2
                // the center. This matches pointListList and newPointArrayList.
                doubleLinePoints.Add(pts3);
                var pointListList = new List<List<Math.PointArray>>();
                pointListList.Add(new List<Math.PointArray>());//主要素
                pointListList.Add(new List<Math.PointArray>());//副経路
                pointListList.Add(new List<Math.PointArray>());//主経路
                // tagList, wTangentList and each list in pointListList get one entry per closed
                // piece, so index i in any of them refers to the same piece. Every removal below
                // removes from all of them together.
                var tagList = new List<TagHiddenLineMarkCreateView>();
                TagHiddenLineMarkCreateView tag = new TagHiddenLineMarkCreateView();

                var wTangentList = new List<Math.Point>();
                // cnt is the index of the next mark to take. Marks are consumed strictly in list
                // order, one at a time.
                int cnt = 0;
                HiddenLineMarkViewItem objHiddenLineMarkViewItem = null;
                if (cnt < hiddenLineMarkViewItemList.Count)
                {
                    objHiddenLineMarkViewItem = hiddenLineMarkViewItemList[0];
                    cnt++;
                }

                // newPointArrayList holds the open piece of each of the three lines while points
                // are copied in.
                var newPointArrayList = new List<Math.PointArray>();
                newPointArrayList.Add(new Math.PointArray());
                newPointArrayList.Add(new Math.PointArray());
                newPointArrayList.Add(new Math.PointArray());

                // i7 only advances when a point is copied. Several marks on the same segment are
                // therefore handled one after another before point i7 is added.
                for (int i7 = 0; i7 < pts3.Count;)
                {
                    // A mark on segment LineNo is handled after point LineNo has been copied and
                    // before point LineNo + 1, so its cut points fall between them. For LineNo 2
                    // this happens while i7 is 3.
                    if ((objHiddenLineMarkViewItem != null) && (i7 > objHiddenLineMarkViewItem.LineNo))
                    {
                        // 表面の法線
                        Math.Point normal = Normal;

                        // 消すものとの交点
                        Math.Point vectorT = Math.Point.Cross(objHiddenLineMarkViewItem.Vector, normal);
                        Math.Point unitVectorT = vectorT.UnitVector();
                        Math.Point tangent = objHiddenLineMarkViewItem.Tangent;

                        if (Math.Point.Valvavan(unitVectorT, tangent) < 0)
                        {
                            unitVectorT.Reverse();
                        }
                        Math.Point sPoint = objHiddenLineMarkViewItem.Point;
                        Math.Point offset = unitVectorT * objHiddenLineMarkViewItem.Distance * 0.5;
                        // Start and End are the two edges of the gap, half of Distance before and
                        // after the mark point. Start closes the current piece and End opens the
                        // next one.
                        Math.Point Start = sPoint - offset;
                        offset = unitVectorT * objHiddenLineMarkViewItem.Distance * 0.5;
                        Math.Point End = sPoint + offset;

                        // 交点ありフラグ
                        bool stopPointFlg = false;

                        // 交点なしフラグ
                        bool stopNoPointFlg = false;

                        for (int j7 = 0; j7 < doubleLinePoints.Count; j7++)
                        {
                            // Each of the three lines is cut at its own segment LineNo, so the
                            // sides and the center get separate cut points for the same mark.
                            Math.Line lineMain = GetLine(doubleLinePoints[j7], objHiddenLineMarkViewItem.LineNo);

                            Math.Point wPoint1 = sPoint;
                            Math.Point vector1 = objHiddenLineMarkViewItem.Vector;
                            Math.Point End1 = sPoint + vector1;
                            // wPoint1 is the crossing of the unbounded main line with the line
                            // through the mark point. It is the fallback for both edges when no
                            // segment is hit, and sPoint is used if even that crossing fails.
                            bool isCrossMain = lineMain.GetCrossPointXY(sPoint, End1, ref wPoint1);

                            Math.Point wPoint2 = Start;
                            Math.Point vector2 = objHiddenLineMarkViewItem.Vector;
                            Math.Point End2 = Start + vector2;
                            // The Start edge is tried first on segment LineNo and then, if it
                            // misses, on the previous segment. This covers a gap that reaches back
                            // past the segment's first point.
                            bool isShortage = lineMain.GetCrossPointXY(Start, End2, ref wPoint2) && lineMain.IsOnLineXY(wPoint2);
                            if (!isShortage)
                            {
                                // 交点が存在しない場合
                                if ((objHiddenLineMarkViewItem.LineNo - 1 >= 0))
                                {
                                    // 最初の線要素ではない場合
                                    Math.Line prevLine = GetLine(doubleLinePoints[j7], objHiddenLineMarkViewItem.LineNo - 1);

                                    Math.Point vector3 = objHiddenLineMarkViewItem.Vector;
                                    Math.Point End3 = Start + vector3;
                                    // 前の線要素
                                    isShortage = prevLine.GetCrossPointXY(Start, End3, ref wPoint2) && prevLine.IsOnLineXY(wPoint2);
                                }

                                if (!isShortage)
                                {
                                    wPoint2 = isCrossMain ? wPoint1 : sPoint;
                                }
                            }
                            // stopPointFlg becomes true when any of the three lines got a real
                            // crossing at Start.
                            stopPointFlg = isShortage || stopPointFlg;
                            newPointArrayList[j7].Add(wPoint2);

                            // When the piece's last two steps are parallel in XY, the middle point
                            // of the last three is removed. A cut point on the same straight run
                            // then does not leave an extra vertex.
                            if (newPointArrayList[j7].Count >= 3)
                            {
                                // ３点以上の場合
                                Math.Point p33 = newPointArrayList[j7][newPointArrayList[j7].Count - 3];
                                Math.Point tanP3 = newPointArrayList[j7][newPointArrayList[j7].Count - 2] - p33;
                                Math.Point startP3 = newPointArrayList[j7][newPointArrayList[j7].Count - 2];
                                Math.Point endP3 = newPointArrayList[j7][newPointArrayList[j7].Count - 1] - startP3;
                                bool isDeleteP3 = Math.Point.IsParallelXY(endP3, tanP3);
                                if (isDeleteP3)
                                {
                                    newPointArrayList[j7].RemoveAt(newPointArrayList[j7].Count - 2);//2つ目の要素を削除
                                }
                            }

                            // The closed piece is stored and a fresh one is started, so the
                            // stretch between Start and End is never part of any piece.
                            pointListList[j7].Add(newPointArrayList[j7]);

                            newPointArrayList[j7] = new Math.PointArray();

                            Math.Point wPoint5 = End;
                            Math.Point vector5 = objHiddenLineMarkViewItem.Vector;
                            Math.Point End5 = End + vector5;
                            // The End edge mirrors the Start edge, but it tries the next segment
                            // instead of the previous one. It does so only when LineNo + 1 is
                            // below the last center index.
                            isShortage = lineMain.GetCrossPointXY(End, End5, ref wPoint5) && lineMain.IsOnLineXY(wPoint5);
                            if (!isShortage)
                            {
                                // 交点が存在しない場合
                                if ((objHiddenLineMarkViewItem.LineNo + 1 < pts3.Count - 1))
                                {
                                    // 最後の線要素ではない場合
                                    Math.Line nextLine = GetLine(doubleLinePoints[j7], objHiddenLineMarkViewItem.LineNo + 1);

                                    Math.Point vector = objHiddenLineMarkViewItem.Vector;
                                    Math.Point End6 = End + vector;
                                    // 後ろの線要素
                                    isShortage = nextLine.GetCrossPointXY(End, End6, ref wPoint5) && nextLine.IsOnLineXY(wPoint5);
                                }
                                if (!isShortage)
                                {
                                    wPoint5 = isCrossMain ? wPoint1 : sPoint;
                                }
                            }
                            stopNoPointFlg = isShortage || stopNoPointFlg;
                            newPointArrayList[j7].Add(wPoint5);
                        }

                        // The direction of the center segment, in display coordinates, is stored
                        // as the tangent of the piece just closed. It is used later to find pieces
                        // that run backward.
                        Math.Line markLine = GetLine(pts3, objHiddenLineMarkViewItem.LineNo);
                        Math.Point vect = markLine.Vector;
                        wTangentList.Add(vect);

                        // The closed piece's tag takes the mark vector as VectorEnd only if some
                        // line really crossed at Start. The new tag gets it as VectorStart only if
                        // some line crossed at End.
                        if (stopPointFlg)
                        {
                            Math.Point vec = objHiddenLineMarkViewItem.Vector;
                            tag.VectorEnd = vec;
                        }
                        tagList.Add(tag);
                        tag = new TagHiddenLineMarkCreateView();

                        if (stopNoPointFlg)
                        {
                            Math.Point vec = objHiddenLineMarkViewItem.Vector;
                            tag.VectorStart = vec;
                        }

                        // 次のマーク範囲
                        if (cnt < hiddenLineMarkViewItemList.Count)
                        {
                            objHiddenLineMarkViewItem = hiddenLineMarkViewItemList[cnt++];
                        }
                        else
                        {
                            // Once the list runs out, the remaining points are simply copied into
                            // the open pieces.
                            objHiddenLineMarkViewItem = null;
                        }
                    }
                    else
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            // Point i7 of both sides and of the center is copied, so the side
                            // lists are indexed by the center index and need at least as many
                            // points as it has.
                            var p0 = doubleLinePoints[j][i7];
                            newPointArrayList[j].Add(p0);
                        }
                        i7++;
                    }
                }

                // 余り処理
                if ((newPointArrayList[0] != null) && (newPointArrayList[1] != null) && (newPointArrayList[2] != null))
                {
                    // The open pieces become the last entry. They take the current tag and, as
                    // tangent, the direction of the last center segment at index Count − 2.
                    for (int j = 0; j < 3; j++)
                    {
                        pointListList[j].Add(newPointArrayList[j]);
                        newPointArrayList[j] = null;
                    }
                    tagList.Add(tag);

                    // 主線分
                    Math.Line markLine = GetLine(pts3, pts3.Count - 2);
                    Math.Point vect = markLine.Vector;
                    wTangentList.Add(vect);
                }

                // 両側とも逆向きになった区間を削除
                for (int i = 0; i < wTangentList.Count; i++)
                {
                    // Piece i is dropped only when both side pieces have exactly two points and
                    // the step from the first to the second has a negative Valvavan against
                    // tangent i. Pieces with more points are always kept.
                    var isReverses = new bool[2];
                    for (int j = 0; j < 2; j++)
                    {
                        var sidePoints = pointListList[j][i];
                        if (sidePoints.Count == 2)
                        {
                            Math.Point startPoint = sidePoints[0];
                            if (Math.Point.Valvavan(sidePoints[1] - startPoint, wTangentList[i]) < 0.0d)
                            {
                                isReverses[j] = true;
                            }
                        }
                    }
                    if (isReverses[0] && isReverses[1])
                    {
                        foreach (List<Math.PointArray> sideList in pointListList)
                        {
                            sideList.RemoveAt(i);
                        }
                        wTangentList.RemoveAt(i);
                        tagList.RemoveAt(i);
                        // i is decreased so that the entry shifted into index i is tested as well.
                        i--;
                    }
                }

                // 逆変換を適用
                if (drawingSurface != null)
                {
                    // The pieces and tag vectors get the reverse matrix, so trimming and every
                    // later step receive model coordinates.
                    foreach (List<Math.PointArray> point5 in pointListList)
                    {
                        for (int j = 0; j < point5.Count; j++)
                        {
                            point5[j] *= drawingSurface.TransformReverseMatrix;
                        }
                    }
                    foreach (TagHiddenLineMarkCreateView tagHiddenLineMarkCreateView in tagList)
                    {
                        tagHiddenLineMarkCreateView.VectorStart *= drawingSurface.TransformReverseMatrix;
                        tagHiddenLineMarkCreateView.VectorEnd *= drawingSurface.TransformReverseMatrix;
                    }

                    // 消すものとは反対の面なら削除する
                    Math.Point vectorZ6 = Math.Point.ZVector * drawingSurface.TransformMatrix;
                    // Hidden flags are only set when the transformed Z vector passes IsNearXY and
                    // has a positive Z. Otherwise every tag keeps its default HiddenFlag.
                    if (vectorZ6.IsNearXY() && (vectorZ6.Z > 0.0))
                    {
                        // 表からみた場合
                        List<Math.PointArray> pointListList1 = pointListList[2];
                        for (int j = 0; j < pointListList1.Count; j++)
                        {
                            Math.PointArray pointList1 = pointListList1[j];

                            if (pointListList1[j].Count >= 2)
                            {
                                Math.Point p22 = pointList1[1];
                                // The test point is the midpoint of the center piece's first two
                                // points; (0,0,0) and (4,2,0) give (2,1,0). The piece index j is
                                // also the tag index, because both lists are in step.
                                Math.Point p11 = (pointList1[0] + p22) * 0.5;
                                // 消すものとすでに消えたものの重なっている部分を非表示にする
                                tagList[j].HiddenFlag = ContainsPointInHiddenLineRanges(drawingSurface, p11);
                            }
                        }
                    }
                }

                // Article mark IDs are taken before trimming and are drawn after all wire pieces.
                var articleMarkIDList = GetArticleMarkIDList();
                var workPointArrayListList = new List<List<Math.PointArray>>();
                // Every piece is cloned before SymbolTrimToDoubleLine changes pointListList, so
                // that the untrimmed pieces can be restored.
                for (int j = 0; j < pointListList.Count; j++)
                {
                    workPointArrayListList.Add(new List<Math.PointArray>());
                    foreach (Math.PointArray pointList in pointListList[j])
                    {
                        workPointArrayListList[j].Add(pointList.Clone());
                    }
                }

                SymbolTrimToDoubleLine(drawingSurface, sPrims, ePrims, pointListList, tagList, articleMarkIDList);

                // An end counts as level when no entity is connected there or its BasePoint Z is
                // near this wire's Z. Only ends at another height get a vertical line below.
                bool isFromPrefabItem = (sEntity == null || Math.Calc.IsNearValue(sEntity.BasePoint.Z, BasePoint.Z));
                bool isToPrefabItem = (eEntity == null || Math.Calc.IsNearValue(eEntity.BasePoint.Z, BasePoint.Z));

                // Only the points left in side 0 decide whether trimming removed everything. Null
                // or empty pieces add nothing to the count.
                int cntListAll = 0;
                var doublePList = pointListList[0];
                for (int i = 0; i < doublePList.Count; i++)
                {
                    if (doublePList[i] != null && doublePList[i].Count != 0)
                    {
                        // 削除されていない場合のみカウント
                        cntListAll += doublePList[i].Count;
                    }
                }
                if (cntListAll == 0)
                {
                    // トリムで全て消えた場合はトリム前の点列に戻す
                    pointListList = workPointArrayListList;
                }

                bool clip = false, checkMode = false;
                // ClipAndZoneCheckMode decides clip and checkMode for this surface. Both are
                // passed on to every connector call below.
                ClipAndZoneCheckMode(drawingSurface, clipCheck, ref clip, ref checkMode);

                System.Drawing.Color checkColor2 = default(System.Drawing.Color), checkColor1 = default(System.Drawing.Color);
                // In check mode checkColor1 is always set, while checkColor2 is set only for a
                // fixed zone. Outside check mode both colors stay default.
                if (checkMode)
                {
                    // 確認モードは対象
                    if (IsFixZoneOfCheckMode())
                    {
                        checkColor2 = GetDisplayCheckColor();
                    }
                    checkColor1 = GetDisplayCheckColor(false);
                }

                Primitives.PrimitiveList primitiveList = new Primitives.PrimitiveList();
                // Side 0 and side 1 of piece i are drawn together and share tangent i and tag i. A
                // piece is skipped unless both sides still have two or more points after trimming.
                for (int i = 0; i < pointListList[0].Count; i++)
                {
                    var ptsM = pointListList[0][i];
                    var ptsS = pointListList[1][i];

                    if ((ptsM != null) && (ptsM.Count >= 2) && (ptsS != null) && (ptsS.Count >= 2))
                    {
                        // 表示変換を適用
                        if ((drawingSurface != null))
                        {
                            // The backward test is made in display coordinates, the same
                            // coordinates in which the tangents were taken.
                            ptsM *= drawingSurface.TransformMatrix;
                            ptsS *= drawingSurface.TransformMatrix;
                        }

                        var ptsList = new List<Math.PointArray>();
                        ptsList.Add(ptsM);
                        ptsList.Add(ptsS);

                        var flgs = new List<bool>();
                        for (int j = 0; j < 2; j++)
                        {
                            var p55 = ptsList[j];

                            // A side is left undrawn when it is a two-point piece whose step has a
                            // negative Valvavan against the tangent.
                            if (p55.Count == 2)
                            {
                                Math.Point endP5 = wTangentList[i];
                                Math.Point startP5 = p55[0];
                                if (Math.Point.Valvavan(p55[1] - startP5, endP5) < 0.0d)
                                {
                                    flgs.Add(true);
                                    continue;
                                }
                            }
                            flgs.Add(false);
                        }

                        // 逆変換を適用
                        if (drawingSurface != null)
                        {
                            ptsM *= drawingSurface.TransformReverseMatrix;
                            ptsS *= drawingSurface.TransformReverseMatrix;
                        }

                        for (int j = 0; j < 2; j++)
                        {
                            if (!flgs[j])
                            {
                                Math.PointArray pts = ptsList[j];
                                var p6 = new Primitives.ElectricWire();
                                p6.EraseBackground = true;
                                p6.PenColor = PenColor;
                                p6.PenWidth = PenWidth;
                                p6.PenPattern = PenPattern;
                                p6.CGColor = CGColor;
                                p6.Normal = Normal;

                                var cornerList = new List<int>();
                                // angleTurning is +1 for side 0 and −1 for side 1, which flips the
                                // turn test below between the two offsets.
                                double angleTurning = ((j == 1) ? -1.0 : 1.0);
                                for (int n = 0; n < pts.Count - 2; n++)
                                {
                                    Math.Line prevLine = GetLine(pts, n + 0);
                                    Math.Line nextLine = GetLine(pts, n + 1);
                                    // The corner at point n + 1 is sharp when the XY angle between
                                    // the reversed previous segment and the next segment is below
                                    // 45 and not near 45. An angle of 30 qualifies; 45 and 60 do
                                    // not.
                                    double angle = Math.Point.AngleXY((-prevLine.Vector), nextLine.Vector);
                                    if ((angle < 45.0) && (!Math.Angle.IsNear(angle, 45.0)))
                                    {
                                        Math.Point oU = Math.Point.Cross(Normal, prevLine.Vector);
                                        Math.Point ouu = oU.UnitVector() * angleTurning;
                                        // A sharp corner is only recorded when ComponentsOfVector
                                        // of the next segment on the turned Cross of Normal and
                                        // the previous segment is not positive. cornerList stays
                                        // ascending because n increases.
                                        if (ouu.ComponentsOfVector(nextLine.Vector) <= 0.0)
                                        {
                                            cornerList.Add((n + 1));
                                        }
                                    }
                                }

                                // The opposite side supplies the second point that sets the cut
                                // line through each corner.
                                Math.PointArray otherPts;
                                if (j == 0)
                                {
                                    otherPts = ptsList[1];
                                }
                                else
                                {
                                    otherPts = ptsList[0];
                                }

                                Math.PointArray pts1 = new Math.PointArray();
                                for (int o = 0; o < pts.Count; o++)
                                {
                                    // cornerList is ascending and consumed from the front, so each
                                    // recorded corner matches exactly once as o counts up.
                                    if ((cornerList.Count > 0) && (cornerList[0] == o))
                                    {
                                        // 折れ曲がり部分は２点登録
                                        cornerList.RemoveAt(0);

                                        Math.Point p2 = pts[o];
                                        pts1.Add(p2);

                                        // The first and last points are never cut. A corner is
                                        // also only cut if the other side has a point at the same
                                        // index.
                                        if ((o > 0) && (o < (pts.Count - 1)) && (o < (otherPts.Count)))
                                        {
                                            Math.Point p5 = otherPts[o];
                                            // Sp is the midpoint between the two sides at this
                                            // index. postP2 is the unit Cross of Normal with the
                                            // unit vector between them. The line through Sp along
                                            // postP2 is crossed with the segments before and after
                                            // the corner.
                                            Math.Point Sp = (pts[o] + p5) * 0.5;
                                            Math.Point pDiff = pts[o] - otherPts[o];
                                            Math.Point p4 = pDiff.UnitVector();
                                            Math.Point p3 = Math.Point.Cross(Normal, p4);
                                            Math.Point postP2 = p3.UnitVector();
                                            Math.Point iPointPrev = default(Math.Point);
                                            Math.Point iPointPost = default(Math.Point);
                                            Math.Point End = Sp + postP2;
                                            Math.Line prevLine = GetLine(pts, (o - 1));
                                            if (prevLine.GetCrossPointXY(Sp, End, ref iPointPrev))
                                            {
                                                Math.Point End1 = Sp + postP2;
                                                Math.Line nextLine = GetLine(pts, o);
                                                if (nextLine.GetCrossPointXY(Sp, End1, ref iPointPost))
                                                {
                                                    Math.Point p55 = GetPlanePoint(iPointPrev);
                                                    // When both crossings exist, the corner point is
                                                    // replaced by the crossing on the previous segment,
                                                    // and the crossing on the next segment is added,
                                                    // both through GetPlanePoint. One sharp vertex thus
                                                    // becomes two. If either crossing fails, the corner
                                                    // point stays.
                                                    pts1[pts1.Count - 1] = p55;
                                                    Math.Point p66 = GetPlanePoint(iPointPost);
                                                    pts1.Add(p66);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Math.Point p5 = pts[o];
                                        pts1.Add(p5);
                                    }
                                }

                                if (pts1.Count >= 2)
                                {
                                    // 生成できた場合
                                    for (int o = 0; o < pts1.Count; o++)
                                    {
                                        Math.Point p5 = pts1[o];
                                        p6.Add(p5);
                                    }

                                    // 実線（複線）
                                    Primitives.PrimitiveList primList1 = GetPrimitive_Connector(drawingSurface, p6, null, null, clip, ref clipped, checkMode, checkColor2, checkColor1);

                                    // Only primitives of the piece itself get SetHideAreaMode.
                                    // Vertical lines and the end segment added afterwards do not.
                                    if (tagList[i].HiddenFlag)
                                    {
                                        foreach (Primitives.Primitive prim in primList1)
                                        {
                                            SetHideAreaMode(prim);
                                        }
                                    }

                                    //  こちらから機器への垂直線
                                    if ((sEntity != null) && (!isFromPrefabItem))
                                    {
                                        // A vertical line from the start entity is drawn only when
                                        // ProjectForConnectedHeight moves the first point to a
                                        // different position.
                                        Math.Point projP = ProjectForConnectedHeight(sEntity, p6.Points[0]);
                                        if (!projP.IsNear(p6.Points[0]))
                                        {
                                            var p8 = new Primitives.ElectricWire();
                                            p8.EraseBackground = p6.EraseBackground;
                                            p8.PenColor = p6.PenColor;
                                            p8.PenWidth = p6.PenWidth;
                                            p8.PenPattern = p6.PenPattern;
                                            p8.CGColor = p6.CGColor;
                                            p8.IsCurve = false;
                                            p8.Normal = Math.Point.YVector;// 垂直方向線
                                            p8.Add(projP);
                                            p8.Add(p6.Points[0]);
                                            var primList = GetPrimitiveVerticalLine_Connector(drawingSurface, p8, p6, clip, ref clipped, checkMode, checkColor2, checkColor1, true);

                                            // Inserting at an increasing k puts the vertical
                                            // line's primitives at the front of primList1, in
                                            // their own order.
                                            var k = 0;
                                            foreach (var prim in primList)
                                            {
                                                primList1.Insert(k, prim);
                                                k++;
                                            }
                                        }
                                    }
                                    // The end vertical line and the end segment are both inside
                                    // this check, so neither is made without an end entity or an
                                    // end height symbol.
                                    if (eEntity != null || eHeightSymbol != null)
                                    {
                                        //  機器からこちらへの垂直線
                                        if (!isToPrefabItem && eEntity != null)
                                        {
                                            var p9 = p6.Points[p6.Count - 1];
                                            Math.Point projP = ProjectForConnectedHeight(eEntity, p9);
                                            var p10 = p6.Points[p6.Count - 1];
                                            if (!projP.IsNear(p10))
                                            {
                                                var p11 = new Primitives.ElectricWire();
                                                p11.EraseBackground = p6.EraseBackground;
                                                p11.PenColor = p6.PenColor;
                                                p11.PenWidth = p6.PenWidth;
                                                p11.PenPattern = p6.PenPattern;
                                                p11.CGColor = p6.CGColor;
                                                p11.IsCurve = false;
                                                p11.Normal = Math.Point.YVector;// 垂直方向線
                                                p11.Add(projP);
                                                p11.Add(p6.Points[p6.Count - 1]);
                                                Primitives.PrimitiveList primList = GetPrimitiveVerticalLine_Connector(drawingSurface, p11, p6, clip, ref clipped, checkMode, checkColor2, checkColor1, false);

                                                primList1.AddRange(primList);
                                            }
                                        }

                                        // The end segment is skipped for hidden pieces, for export
                                        // and print surfaces, and in export creation mode.
                                        if (!tagList[i].HiddenFlag
                                            && drawingSurface.Type != ValleLia.Drawing.DrawingSurfaceType.Export
                                            && drawingSurface.Type != ValleLia.Drawing.DrawingSurfaceType.Print
                                            && drawingSurface.CreateDrawEntityMode != ValleLia.Drawing.CreateDrawEntityMode.Export)
                                        {
                                            // 一部鎖線表示

                                            short penPattern = GetDisplayPenPattern(drawingSurface);
                                            // The end segment is only added when the display
                                            // pattern is not 1. The added segment itself uses
                                            // pattern 1.
                                            if (penPattern != 1)
                                            {
                                                var patternData = Database.Patterns[penPattern];
                                                if (patternData != null)
                                                {
                                                    // The segment's length is the smaller of 2 and the
                                                    // pattern's first entry, each divided by
                                                    // TransformScale. With a scale of 1 and a first
                                                    // entry of 5, the length is 2.
                                                    var clipLength = 2 / drawingSurface.TransformScale;
                                                    var firstData = (patternData.Pattern[0]);
                                                    var clipLengthTmp = System.Math.Min((firstData / drawingSurface.TransformScale), clipLength);
                                                    var cutPoints = new Math.PointArray();
                                                    cutPoints.Add(pts1[pts1.Count - 1]);
                                                    double wLength = 0;
                                                    // The walk goes backward from the last point of
                                                    // pts1. It adds whole segments while they fit, then
                                                    // one point cut part way along. For pts1 (0,0),
                                                    // (9,0), (10,0) and length 2 it collects (10,0),
                                                    // then (9,0) with wLength 1, then (8,0).
                                                    for (var o = pts1.Count - 2; o >= 0; o--)
                                                    {
                                                        var p = cutPoints[cutPoints.Count - 1];
                                                        var pointO2 = pts1[o];
                                                        var length = pointO2.Distance(p);
                                                        var divLength = (clipLengthTmp - wLength);
                                                        // A segment that exactly fills the remaining length
                                                        // ends the walk on its own point, without
                                                        // interpolating.
                                                        if (Math.Calc.IsNearValue(length, divLength))
                                                        {
                                                            cutPoints.Add(pts1[o]);
                                                            break;
                                                        }
                                                        if (length <= divLength)
                                                        {
                                                            cutPoints.Add(pts1[o]);
                                                            wLength += length;
                                                        }
                                                        else
                                                        {
                                                            var wPoint = cutPoints[cutPoints.Count - 1];
                                                            var wV = pts1[o] - wPoint;
                                                            var wLenV = wV.UnitVector() * (divLength);
                                                            var wPos = cutPoints[cutPoints.Count - 1] + wLenV;
                                                            cutPoints.Add(wPos);
                                                            break;
                                                        }
                                                    }

                                                    if (cutPoints.Count >= 2)
                                                    {
                                                        // cutPoints runs from the wire's end backward, so
                                                        // the line is built in that order with the piece's
                                                        // pen color, width and normal.
                                                        var cutLine = new Primitives.ElectricWire();
                                                        cutLine.PenColor = p6.PenColor;
                                                        cutLine.PenWidth = p6.PenWidth;
                                                        cutLine.PenPattern = 1;
                                                        cutLine.CGColor = p6.CGColor;
                                                        cutLine.Normal = p6.Normal;
                                                        cutLine.IsCurve = false;

                                                        for (int o = 0; o < cutPoints.Count; o++)
                                                        {
                                                            var p7 = cutPoints[o];
                                                            cutLine.Add(p7);
                                                        }
                                                        primList1.AddRange(GetPrimitive_Connector(drawingSurface, cutLine, null, null, clip, ref clipped, checkMode, checkColor2, checkColor1));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    primitiveList.AddRange(primList1);
                                }
                            }
                        }
                    }
                }

                // Article marks collected before trimming are drawn after all pieces, with the
                // same clip and check-mode settings.
                primitiveList.AddRange(GetPrimitives_ArticleMarks(drawingSurface, markDenominator, articleMarkIDList, clip, checkMode));
                GC.KeepAlive(this);
                return primitiveList;
            }

            // Reached only when GetDoubleLinePoints did not give exactly two side lists.
            GC.KeepAlive(this);
            return new Primitives.PrimitiveList();
        }
    }
}
