/*
 * Trims wire polylines and Bézier curves where they pass into electric symbol hide areas, builds
 * the two offset paths of a double line and the curves that round a polyline's corners, and finds
 * positions and lengths along the wire. Trimming walks in from each end. GetSymbolHideAreaLine
 * gives the covered stretch of the leading segment, TrimingPoints decides whether that segment is
 * cut, uncut leading points are dropped, and the caller's hidden-line marks and article mark IDs
 * are updated along the way. Point arrays held in the caller's lists are edited in place.
 * GetBeziers chains one curve per interior vertex, passing a ratio through a ref argument so each
 * curve starts where the previous one ended. GetBeziersPoints flattens those curves,
 * GetNearLineIndex maps a point to a segment index and ratio, and GetLength sums segment lengths.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 電線クラス
    /// </summary>
    public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
    {
        /// <summary>
        /// 電気関係図行の記号形状を重ねた場合の2重線の処理
        /// </summary>
        /// <param name="drawingSurface">対象ビュー</param>
        /// <param name="sPrims">始点候補判定図形</param>
        /// <param name="ePrims">終点候補判定図形</param>
        /// <param name="pointsListArrays">前処理ポイントリスト群</param>
        /// <param name="hiddenLineMarkCreateViewList">隠線マーク情報リスト</param>
        /// <param name="articleMarkIDList">露出数量標記号のID配列リスト</param>
        /// <remarks>戻り値　なし</remarks>
        private void SymbolTrimToDoubleLine(IDrawingSurface drawingSurface, ValleLia.Primitives.Primitives sPrims,
            ValleLia.Primitives.Primitives ePrims, List<List<PointArray>> pointsListArrays, List<TagHiddenLineMarkCreateView> hiddenLineMarkCreateViewList, List<short> articleMarkIDList)
        {
            PointArray pathPoints;
            PointArray clipPoints;
            int i;
            int j;
            int clipIndex;
            Point endPoint;
            Point startPoint;
            Line checkClipLine;
            Line checkCenterLine;
            Point endPointEx;
            Point startPointEx;
            // Holds two private copies of the third list's arrays, one copy for each of lists 0
            // and 1, so each path list has clip arrays it can trim in step with its own; these
            // copies are never handed back to the caller.
            List<List<PointArray>> clipPointsListArrays = new List<List<PointArray>>();
            int lineNo = 0;
            // Runs exactly twice, once per path list; each pass clones every array of
            // pointsListArrays[2] so the two copies share no arrays.
            do
            {
                clipPointsListArrays.Add(new List<PointArray>());
                foreach (PointArray points in pointsListArrays[2]) clipPointsListArrays[lineNo].Add(points.Clone());
                lineNo++;
            } while (lineNo < 2);

            // 始点側で記号形状リミッティングを判定
            if (sPrims != null && sPrims.Count > 0 && pointsListArrays.Count > 2)
            {
                // Start side: for each of the first two lists, walks its arrays forward from the
                // first until one still has a segment left after trimming.
                for (i = 0; i < 2; i++)
                {
                    int pointIndex = 0;
                    if (0 < pointsListArrays[i].Count)
                    {
                        do
                        {
                            pathPoints = pointsListArrays[i][pointIndex];
                            // When the clip list has fewer arrays than the path list, a clone of
                            // the path array stands in as the clip array.
                            if (pointIndex < clipPointsListArrays[i].Count) clipPoints = clipPointsListArrays[i][pointIndex];
                            else clipPoints = pathPoints.Clone();
                            if (pathPoints != null && clipPoints != null)
                            {
                                if (pathPoints.Count > 1)
                                {
                                    // トリミング処理
                                    do
                                    {
                                        // Trimming also stops once the clip copy has no segment
                                        // left, even when the path array still has points.
                                        if (clipPoints.Count <= 1) break;


                                        endPointEx = clipPoints[1];
                                        startPointEx = clipPoints[0];
                                        // Both hide-area lines come from the leading segment only,
                                        // the clip copy's first and the path's first; each is a
                                        // degenerate (start, start) line when that segment meets
                                        // no hide area.
                                        checkClipLine = GetSymbolHideAreaLine(drawingSurface, sPrims, startPointEx, endPointEx);
                                        endPoint = pathPoints[1];
                                        startPoint = pathPoints[0];
                                        checkCenterLine = GetSymbolHideAreaLine(drawingSurface, sPrims, startPoint, endPoint);
                                        // Drops article mark IDs whose point lies on the covered
                                        // stretch, before the path's points change.
                                        if (articleMarkIDList != null) RemoveOnLineArticleMark(drawingSurface, articleMarkIDList, checkClipLine, checkCenterLine);
                                        // A result of 0 means this segment was not trimmed; any
                                        // other value ends the loop, and only a positive value
                                        // updates the hidden-line mark.
                                        clipIndex = TrimingPoints(checkCenterLine, pathPoints);

                                        // トリミング無しの場合はそのライン上の1座標を削除
                                        if (clipIndex == 0)
                                        {
                                            // Removes the leading point from both arrays together
                                            // so they stay aligned, and the next pass tests the
                                            // following segment; a 4-point path whose first two
                                            // passes return 0 is left with 2 points.
                                            pathPoints.RemoveAt(0);
                                            clipPoints.RemoveAt(0);
                                        }
                                        else
                                        {
                                            // 隠線マーク情報にデータが存在したら点線形状区分
                                            if (hiddenLineMarkCreateViewList != null && clipIndex > 0 && pointIndex > 0 && pointIndex - 1 < hiddenLineMarkCreateViewList.Count)
                                                hiddenLineMarkCreateViewList[pointIndex - 1].MarkTypeStart = ElectricWireMark.Type.Valvavan;
                                            break;
                                        }
                                    } while (pathPoints.Count > 1);
                                }
                                // Fewer than two points leave no segment, so both arrays are
                                // emptied rather than left holding a lone point.
                                if (pathPoints.Count < 2)
                                {
                                    pathPoints.Clear();
                                    clipPoints.Clear();
                                }
                                pointsListArrays[i][pointIndex] = pathPoints;
                                clipPointsListArrays[i][pointIndex] = clipPoints;
                                // Stops at the first array that survives; an array trimmed away
                                // completely lets trimming carry on into the next array of the
                                // same list.
                                if (pathPoints.Count > 1) break;
                            }
                            pointIndex++;
                        } while (pointIndex < pointsListArrays[i].Count);
                    }
                }
            }
            // 終点側で記号形状リミッティングを判定
            if (ePrims != null && ePrims.Count > 0 && pointsListArrays.Count > 2)
            {
                // End side: same walk, but from each list's last array backwards.
                for (j = 0; j < 2; j++)
                {
                    for (i = pointsListArrays[j].Count - 1; i >= 0; i--)
                    {
                        pathPoints = pointsListArrays[j][i];
                        if (i >= 0) clipPoints = clipPointsListArrays[j][i];
                        else clipPoints = pathPoints.Clone();
                        if (pathPoints != null && clipPoints != null)
                        {
                            // Reversing both arrays lets the front-trimming loop below work from
                            // the end point; survivors are reversed back afterwards.
                            pathPoints.Reverse();
                            clipPoints.Reverse();

                            if (pathPoints.Count > 1)
                            {
                                // トリミング処理
                                do
                                {
                                    if (clipPoints.Count <= 1) break;
                                    endPointEx = clipPoints[1];
                                    startPointEx = clipPoints[0];
                                    checkClipLine = GetSymbolHideAreaLine(drawingSurface, ePrims, startPointEx, endPointEx);
                                    endPoint = pathPoints[1];
                                    startPoint = pathPoints[0];
                                    checkCenterLine = GetSymbolHideAreaLine(drawingSurface, ePrims, startPoint, endPoint);
                                    if (articleMarkIDList != null) RemoveOnLineArticleMark(drawingSurface, articleMarkIDList, checkClipLine, checkCenterLine);
                                    clipIndex = TrimingPoints(checkCenterLine, pathPoints);

                                    // トリミング無しの場合はそのライン上の1座標を削除
                                    if (clipIndex == 0)
                                    {
                                        pathPoints.RemoveAt(0);
                                        clipPoints.RemoveAt(0);
                                    }
                                    else
                                    {
                                        // 隠線マーク情報にデータが存在したら点線形状区分
                                        if (hiddenLineMarkCreateViewList != null && clipIndex > 0 && i < hiddenLineMarkCreateViewList.Count)
                                            hiddenLineMarkCreateViewList[i].MarkTypeEnd = ElectricWireMark.Type.Valvavan;
                                        break;
                                    }
                                } while (pathPoints.Count > 1);
                            }
                            // Only arrays that keep a segment need their order restored; emptied
                            // arrays are left empty.
                            if (pathPoints.Count < 2)
                            {
                                pathPoints.Clear();
                                clipPoints.Clear();
                            }
                            else
                            {
                                pathPoints.Reverse();
                                clipPoints.Reverse();
                            }
                            pointsListArrays[j][i] = pathPoints;
                            clipPointsListArrays[j][i] = clipPoints;
                            // As on the start side, the walk stops at the first array from the end
                            // that keeps a segment.
                            if (pathPoints.Count > 1) break;
                        }
                    }
                }
            }
            // Keeps this instance reachable up to this point, as at the end of most methods here.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 電気関係図行の記号形状を重ねた場合の2重線の処理。ベジエ用
        /// </summary>
        /// <param name="drawingSurface">対象ビュー</param>
        /// <param name="sPrims">始点候補判定図形</param>
        /// <param name="ePrims">終点候補判定図形</param>
        /// <param name="pointsList">前処理ポイントリスト</param>
        /// <param name="hiddenLineMarkCreateViewList">隠線マーク情報リスト</param>
        /// <param name="articleMarkIDList">露出数量標記号のID配列リスト</param>
        /// <param name="replaceLineNoList">置換ライン番号リスト</param>
        private void SymbolTrimToBezier(IDrawingSurface drawingSurface, ValleLia.Primitives.Primitives sPrims,
            ValleLia.Primitives.Primitives ePrims, List<PointArray> pointsList, List<TagHiddenLineMarkCreateView> hiddenLineMarkCreateViewList, List<short> articleMarkIDList, List<Dictionary<int, int>> replaceLineNoList)
        {
            PointArray checkBezierPoints;
            PointArray editBezierPoints;

            int i;

            // One from-to index map per curve entry, built only when the caller asks for mappings;
            // the inverse maps are appended to the caller's list at the end.
            List<Dictionary<int, int>> replaceLineNoListEx = null;
            if (replaceLineNoList != null)
            {
                replaceLineNoListEx = new List<Dictionary<int, int>>();
                for (int ii = 0; ii < pointsList.Count; ii++)
                {
                    Dictionary<int, int> item = new Dictionary<int, int>();
                    replaceLineNoListEx.Add(item);
                }
            }

            // 始点側で記号形状リミッティングを判定
            if (sPrims != null && sPrims.Count > 0)
            {
                // Start side: curves are visited from the first; each fully covered curve is
                // emptied and the next one is tried.
                for (i = 0; i < pointsList.Count; i++)
                {
                    checkBezierPoints = pointsList[i];
                    // An entry needs at least four points; the first four are taken as start,
                    // control 1, control 2 and end, while every point is entered in the index map.
                    if (checkBezierPoints != null && checkBezierPoints.Count > 3)
                    {
                        Dictionary<int, int> replaceLineDict = null;
                        if (replaceLineNoListEx != null) replaceLineDict = replaceLineNoListEx[i];
                        if (replaceLineDict != null)
                        {
                            // The map is filled as identity (0→0, 1→1, …), since trimming rewrites
                            // control points in place and keeps their positions.
                            for (int ii = 0; ii < checkBezierPoints.Count; ii++) replaceLineDict[ii] = ii;
                        }

                        Bezier clipBezier = new Bezier { S = checkBezierPoints[0], C1 = checkBezierPoints[1], C2 = checkBezierPoints[2], E = checkBezierPoints[3] };
                        // Flattening the curve with Divide(24) lets the same segment-by-segment
                        // trimming used for straight lines run on it.
                        editBezierPoints = clipBezier.Divide(24);
                        if (editBezierPoints != null)
                        {
                            if (editBezierPoints.Count > 1)
                            {
                                // トリミング処理
                                do
                                {
                                    Point endPoint = editBezierPoints[1];
                                    Point startPoint = editBezierPoints[0];
                                    Line checkCenterLine = GetSymbolHideAreaLine(drawingSurface, sPrims, startPoint, endPoint);
                                    // Curves have no clip copy, so the single-line overload is
                                    // used.
                                    if (articleMarkIDList != null) RemoveOnLineArticleMark(drawingSurface, articleMarkIDList, checkCenterLine);
                                    int clipIndex = TrimingPoints(checkCenterLine, editBezierPoints);
                                    // トリミング無しの場合はそのライン上の1座標を削除
                                    if (clipIndex == 0)
                                        editBezierPoints.RemoveAt(0);
                                    else
                                    {
                                        // 隠線マーク情報にデータが存在したら点線形状区分
                                        if (hiddenLineMarkCreateViewList != null && clipIndex > 0 && i > 0 && i - 1 < hiddenLineMarkCreateViewList.Count)
                                            hiddenLineMarkCreateViewList[i - 1].MarkTypeStart = ElectricWireMark.Type.Valvavan;
                                        break;
                                    }
                                } while (editBezierPoints.Count > 1);
                            }
                            // A fully covered curve is replaced by the empty flattened array, so
                            // the entry holds no points afterwards.
                            if (editBezierPoints.Count < 2)
                            {
                                editBezierPoints.Clear();
                                pointsList[i] = editBezierPoints;
                            }
                            else
                            {
                                // The first surviving flattened point is projected back onto the
                                // curve to get its parameter; the curve is cut there and its four
                                // points are written back into the original array, so the
                                // flattened array only serves for measuring.
                                Point startPoint = editBezierPoints[0];
                                double interpolater1 = clipBezier.GetProjectInterpolaterXY(startPoint);
                                clipBezier = clipBezier.Trim(interpolater1, true);
                                checkBezierPoints[0] = clipBezier.S;
                                checkBezierPoints[1] = clipBezier.C1;
                                checkBezierPoints[2] = clipBezier.C2;
                                checkBezierPoints[3] = clipBezier.E;
                                pointsList[i] = checkBezierPoints;
                            }

                            // Only the first curve that keeps a segment is trimmed on this side.
                            if (editBezierPoints.Count > 1) break;
                        }
                    }
                }
            }

            // 終点側で記号形状リミッティングを判定
            if (ePrims != null && ePrims.Count > 0 && pointsList.Count > 0)
            {
                // End side: curves are visited from the last one backwards.
                for (i = pointsList.Count - 1; i >= 0; i--)
                {
                    checkBezierPoints = pointsList[i];
                    if (checkBezierPoints != null && checkBezierPoints.Count > 3)
                    {
                        Bezier clipBezier = new Bezier { S = checkBezierPoints[0], C1 = checkBezierPoints[1], C2 = checkBezierPoints[2], E = checkBezierPoints[3] };

                        Dictionary<int, int> replaceLineDict = null;
                        if (replaceLineNoListEx != null) replaceLineDict = replaceLineNoListEx[i];
                        if (replaceLineDict != null)
                        {
                            for (int ii = 0; ii < checkBezierPoints.Count; ii++) replaceLineDict[ii] = ii;
                        }

                        editBezierPoints = clipBezier.Divide(24);
                        if (editBezierPoints != null)
                        {
                            // Reversed so the trimming loop starts at the curve's end point.
                            editBezierPoints.Reverse();
                            if (editBezierPoints.Count > 1)
                            {
                                // トリミング処理
                                do
                                {
                                    Point endPoint = editBezierPoints[1];
                                    Point startPoint = editBezierPoints[0];
                                    Line checkCenterLine = GetSymbolHideAreaLine(drawingSurface, ePrims, startPoint, endPoint);
                                    if (articleMarkIDList != null) RemoveOnLineArticleMark(drawingSurface, articleMarkIDList, checkCenterLine);
                                    int clipIndex = TrimingPoints(checkCenterLine, editBezierPoints);
                                    // トリミング無しの場合はそのライン上の1座標を削除
                                    if (clipIndex == 0)
                                        editBezierPoints.RemoveAt(0);
                                    else
                                    {
                                        // 隠線マーク情報にデータが存在したら点線形状区分
                                        if (hiddenLineMarkCreateViewList != null && clipIndex > 0 && i < hiddenLineMarkCreateViewList.Count)
                                            hiddenLineMarkCreateViewList[i].MarkTypeEnd = ElectricWireMark.Type.Valvavan;
                                        break;
                                    }
                                } while (editBezierPoints.Count > 1);
                            }
                            if (editBezierPoints.Count < 2)
                            {
                                editBezierPoints.Clear();
                                pointsList[i] = editBezierPoints;
                            }
                            else
                            {
                                // After the reversal this is the surviving flattened point nearest
                                // the end, and Trim is called with false here instead of the start
                                // side's true.
                                Point startPoint = editBezierPoints[0];
                                double interpolater1 = clipBezier.GetProjectInterpolaterXY(startPoint);
                                clipBezier = clipBezier.Trim(interpolater1, false);
                                checkBezierPoints[0] = clipBezier.S;
                                checkBezierPoints[1] = clipBezier.C1;
                                checkBezierPoints[2] = clipBezier.C2;
                                checkBezierPoints[3] = clipBezier.E;
                                pointsList[i] = checkBezierPoints;
                            }

                            if (editBezierPoints.Count > 1) break;
                        }
                    }
                }
            }
            // Inverts each from-to map into a to-from map over the indices the entry still has; a
            // 4-point curve that was checked gives {0→0, 1→1, 2→2, 3→3}, while an emptied or
            // never-checked entry gives an empty map.
            if (replaceLineNoList != null)
            {
                for (int ii = 0; ii < pointsList.Count; ii++)
                {
                    Dictionary<int, int> fromTo = replaceLineNoListEx[ii];
                    Dictionary<int, int> toFrom = new Dictionary<int, int>();
                    for (int j0 = 0; j0 < pointsList[ii].Count; j0++)
                    {
                        if (fromTo.ContainsKey(j0) && fromTo[j0] >= 0)
                        {
                            toFrom[fromTo[j0]] = j0;
                        }
                    }
                    // Maps are appended, one per entry, after whatever the caller's list already
                    // holds.
                    replaceLineNoList.Add(toFrom);
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Same trimming without index maps.
        /// </summary>
        private void SymbolTrimToBezier(IDrawingSurface drawingSurface, ValleLia.Primitives.Primitives sPrims,
            ValleLia.Primitives.Primitives ePrims, List<PointArray> pointsList, List<TagHiddenLineMarkCreateView> hiddenLineMarkCreateViewList, List<short> articleMarkIDList)
        {
            SymbolTrimToBezier(drawingSurface, sPrims, ePrims, pointsList, hiddenLineMarkCreateViewList, articleMarkIDList, null);
        }

        /// <summary>
        /// 電気記号の隠蔽領域との交差線を取得する
        /// </summary>
        /// <param name="drawingSurface">描画サーフェス</param>
        /// <param name="prims">電気記号形状群</param>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <returns>Line</returns>
        public Line GetSymbolHideAreaLine(IDrawingSurface drawingSurface, ValleLia.Primitives.Primitives prims, Point s, Point e)
        {
            // Starts as a zero-length line at s, which is what comes back when prims is null or no
            // hide area is crossed.
            Line line = new Line(s, s);
            double workDistance;
            double distance;
            int objectCount;
            int objectIndex;
            string key;
            PointArray points;
            if (prims != null)
            {
                Point checkPoint;
                Point subjectPoint;
                PointArray hitPoints = new PointArray();
                checkPoint = s;

                foreach (string key_loopVariable in prims.Keys)
                {
                    key = key_loopVariable;
                    // Only primitives whose key contains this text count as hide areas; all others
                    // are ignored.
                    if (key.IndexOf("ElectricSymbolHideArea") >= 0)
                    {
                        // Crossing points of a copy of the shape with s–e are gathered from every
                        // hide area into one list.
                        points = prims[key].Clone().GetCrossPointXY(s, e);
                        if (points != null && points.Count > 0) hitPoints.Add(points);
                    }
                }
                if (hitPoints.Count > 0)
                {
                    // With one crossing, s is taken as lying inside the area, so the covered
                    // stretch runs from s to the crossing.
                    if (hitPoints.Count == 1)
                    {
                        line.S = checkPoint;
                        line.E = hitPoints[0];
                    }
                    else if (hitPoints.Count == 2)
                    {
                        // Two crossings bound the covered stretch directly, in the order they were
                        // found.
                        line.S = hitPoints[0];
                        line.E = hitPoints[1];
                    }
                    else
                    {
                        // With three or more crossings, the farthest-apart pair is kept; for
                        // crossings at (0,0), (3,0) and (1,0) the line becomes (0,0)–(3,0). If all
                        // crossings coincide, no distance beats 0 and the line stays at (s,s).
                        workDistance = 0;
                        for (objectIndex = 0; objectIndex <= hitPoints.Count - 2; objectIndex++)
                        {
                            for (objectCount = objectIndex + 1; objectCount < hitPoints.Count; objectCount++)
                            {
                                subjectPoint = hitPoints[objectCount];
                                checkPoint = hitPoints[objectIndex];
                                distance = checkPoint.Distance(subjectPoint);
                                if (workDistance < distance)
                                {
                                    workDistance = distance;
                                    s = hitPoints[objectIndex];
                                    line.S = s;
                                    e = hitPoints[objectCount];
                                    line.E = e;
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return line;
        }

        /// <summary>
        /// 露出数量標記号のコントロール点が基線上にあったら、リストから除去する。直線用 ～20170522仕様～
        /// </summary>
        /// <param name="drawingSurface">描画サーフェス</param>
        /// <param name="articleMarkIDList">露出数量標記号のコントロール点IDリスト</param>
        /// <param name="centerline">中心線</param>
        /// <param name="line">裁断線</param>
        /// <remarks>戻り値　なし</remarks>
        private void RemoveOnLineArticleMark(IDrawingSurface drawingSurface, List<short> articleMarkIDList, Line centerline, Line line)
        {
            bool hFlip = false;
            // Does nothing when either line has zero length, which is the case whenever
            // GetSymbolHideAreaLine found no crossing. The trimming loops pass the clip copy's
            // line first and the path's line second.
            if (articleMarkIDList != null && !centerline.S.IsNear(centerline.E) && !line.S.IsNear(line.E))
            {
                for (int ii = 0; ii < articleMarkIDList.Count; ii++)
                {
                    Point r = new Point();
                    Point m = new Point();
                    // Only the returned point is used; r, m and hFlip are filled and ignored.
                    Point markPoint = GetArticleMarkPoint(drawingSurface, articleMarkIDList[ii], ref r, ref m, ref hFlip);

                    // コントロール点が中心線上に存在するかを調べる
                    if (centerline.IsOnLineXY(markPoint))
                    {
                        // 裁断線上に射影して
                        markPoint = line.Project(markPoint);
                        // それも裁断線上にあったら同じ位置の標記号なので、ポイントとして出力しない
                        if (line.IsOnLineXY(markPoint))
                        {
                            // Stepping ii back keeps the element that slides into this slot from
                            // being skipped.
                            articleMarkIDList.RemoveAt(ii);
                            ii--;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 露出数量標記号のコントロール点が基線上にあったら、リストから除去する。単独用
        /// </summary>
        /// <param name="drawingSurface">描画サーフェス</param>
        /// <param name="articleMarkIDList">露出数量標記号のコントロール点IDリスト</param>
        /// <param name="line">中心線</param>
        /// <remarks>戻り値　なし</remarks>
        private void RemoveOnLineArticleMark(IDrawingSurface drawingSurface, List<short> articleMarkIDList, Line line)
        {
            bool hFlip = false;
            if (articleMarkIDList != null && !line.S.IsNear(line.E))
            {
                for (int ii = 0; ii < articleMarkIDList.Count; ii++)
                {
                    Point r = new Point();
                    Point m = new Point();
                    Point markPoint = GetArticleMarkPoint(drawingSurface, articleMarkIDList[ii], ref r, ref m, ref hFlip);


                    // For curves and double lines the point is projected onto the line first, so
                    // only its position along the line is tested.
                    if (IsBezier || IsDoubleLine)
                    {
                        markPoint = line.Project(markPoint);
                    }

                    // コントロール点が中心線上に存在するかを調べる
                    if (line.IsOnLineXY(markPoint))
                    {
                        articleMarkIDList.RemoveAt(ii);
                        ii--;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 視点座標クリッピング処理
        /// </summary>
        /// <param name="drawingSurface">描画サーフェス</param>
        /// <param name="clipCheck">クリッピング判定の有無</param>
        /// <param name="clipCheckMode">クリッピング判定モード</param>
        /// <param name="zoneCheckMode">ゾーン判定モード</param>
        private void ClipAndZoneCheckMode(IDrawingSurface drawingSurface, bool clipCheck, ref bool clipCheckMode, ref bool zoneCheckMode)
        {
            // With clipCheck false both outputs end up false.
            zoneCheckMode = clipCheck;
            if (clipCheck)
            {
                // Zone checking also needs the global zone-check setting and a viewport ID other
                // than this constant.
                zoneCheckMode = CheckModeSetting.IsZoneCheckMode() && drawingSurface.ViewportID != 2147483651u;
                clipCheckMode = IsClipTarget(false, drawingSurface);
            }
            else
            {
                clipCheckMode = false;
            }
        }


        /// <summary>
        /// 複線のポイント配列を取得する
        /// </summary>
        /// <param name="points">対象ポイント配列</param>
        /// <param name="doubleLineDistance">複線間の距離</param>
        /// <returns>ポイント配列リスト</returns>
        private List<PointArray> GetDoubleLinePoints(PointArray points, double doubleLineDistance)
        {
            PointArray checkPoints;
            List<PointArray> pointsList = new List<PointArray>();
            Line line = new Line();
            Line line2 = new Line();
            Point startPoint;
            Point endPoint;
            Point offset;
            Point sideVector;
            Point lineVector;
            Point crossPoint = new Point();
            Point point;
            double halfDistance;
            int index;
            int prevIndex;

            // Fewer than two points give an empty list instead of two offset paths.
            if (points.Count < 2)
            {
                GC.KeepAlive(this);
                return pointsList;
            }

            // Both offset paths start as copies of the input, so each has one point per input
            // point, and every point is then moved.
            pointsList.Add(points.Clone());
            pointsList.Add(points.Clone());

            line = GetLine(points, 0);
            lineVector = line.Vector;
            // The side direction is the cross product of Normal with the segment direction, scaled
            // to half the spacing, so the two paths sit one on each side of the input.
            sideVector = Point.Cross(Normal, lineVector);
            offset = sideVector.UnitVector();
            halfDistance = doubleLineDistance * 0.5;
            offset = offset * halfDistance;

            // The first segment is shifted whole: +offset into the first path and −offset into the
            // second.
            startPoint = line.S + offset;
            checkPoints = pointsList[0];
            checkPoints[0] = startPoint;
            endPoint = line.E + offset;
            checkPoints[1] = endPoint;

            startPoint = line.S - offset;
            checkPoints = pointsList[1];
            checkPoints[0] = startPoint;
            endPoint = line.E - offset;
            checkPoints[1] = endPoint;

            // Each later segment is offset the same way, and the shared vertex is moved to where
            // the new offset segment meets the previous one; with Normal along +Z, points
            // (0,0),(10,0),(10,10) and spacing 2, the first path becomes (0,1),(9,1),(9,10).
            for (index = 1; index < points.Count - 1; index++)
            {
                line2 = GetLine(points, index);
                lineVector = line2.Vector;
                sideVector = Point.Cross(Normal, lineVector);
                offset = sideVector.UnitVector();
                offset = offset * halfDistance;
                crossPoint = new Point();

                checkPoints = pointsList[0];

                startPoint = line2.S + offset;

                line = new Line();
                line.S = startPoint;
                endPoint = line2.E + offset;
                line.E = endPoint;

                // 交点作成1行目
                endPoint = checkPoints[index];
                // Always index − 1: the previous offset segment runs from the point before this
                // vertex to the vertex itself.
                prevIndex = index + 1 - 2;
                startPoint = checkPoints[prevIndex];
                // If the two offset segments give no crossing (e.g. parallel), the vertex keeps
                // the previous segment's offset end.
                if (line.GetCrossPointXY(startPoint, endPoint, ref crossPoint))
                {
                    point = GetPlanePoint(crossPoint);
                    checkPoints[index] = point;
                }
                // The next point is set to the new segment's offset end; the next pass or the
                // final segment may still move it.
                checkPoints[index + 1] = line.E;

                checkPoints = pointsList[1];

                startPoint = line2.S - offset;
                line = new Line();
                line.S = startPoint;
                endPoint = line2.E - offset;
                line.E = endPoint;

                // 交点作成2行目
                endPoint = checkPoints[index];
                // Same corner step for the second path; crossPoint is reused and is overwritten
                // when a crossing is found.
                startPoint = checkPoints[prevIndex];
                if (line.GetCrossPointXY(startPoint, endPoint, ref crossPoint))
                {
                    point = GetPlanePoint(crossPoint);
                    checkPoints[index] = point;
                }
                checkPoints[index + 1] = line.E;
            }
            GC.KeepAlive(this);
            return pointsList;
        }

        /// <summary>
        /// バージ配列の取得
        /// </summary>
        /// <param name="points">対象ポイント配列</param>
        /// <param name="lineNo">基線番号</param>
        /// <param name="beforIntr">前始点側比率</param>
        /// <returns>バージ配列</returns>
        private List<Bezier> GetBeziers(PointArray points, int lineNo, ref double beforIntr)
        {
            List<Bezier> beziers = new List<Bezier>();

            // to is the segment count; lineNo must name a segment, otherwise the list comes back
            // empty.
            int to = points.Count - 1;
            double befor;
            double after;
            double length1;
            if (lineNo < to)
            {
                // isFirst skips the start adjustment on the first segment; isLast marks the last
                // two segments, where the end point is not pulled back.
                bool isFirst = (lineNo == 0) ? true : false;
                bool isLast = (lineNo < to - 2) ? false : true;
                Line line;
                Line line2;

                line2 = new Line();

                line = GetLine(points, lineNo);
                // On the last segment the pair moves back one place, so the curve spans the final
                // corner.
                if (lineNo == to - 1)
                {
                    line2 = line;
                    line = GetLine(points, lineNo - 1);
                    isFirst = ((lineNo - 1) == 0) ? true : false;
                }
                else
                {
                    line2 = GetLine(points, lineNo + 1);
                }

                Line baseLine = line;
                // A later curve starts at the ratio the previous call left in beforIntr, on this
                // same segment, so consecutive curves join.
                if (!isFirst)
                {
                    // 前の始点側インターポレータの点を始点に強制
                    line.S = line.Lerp(beforIntr);
                }

                // Sets the ratio along line2 where this curve ends; it is returned through
                // beforIntr so the next call starts from the same point.
                if (!isLast)
                {
                    // ここで終点側比率を調整する
                    int toto = lineNo + 2;
                    if (toto < to)
                    {
                        Line cutLine2 = GetLine(points, toto);
                        befor = baseLine.Length();
                        length1 = cutLine2.Length();
                        Point reverseVector = -cutLine2.Vector;
                        Point dummy = baseLine.Vector;
                        // The ratio is this segment's share of its length plus the segment two
                        // ahead, and is pulled halfway towards 0.5 when the two point against each
                        // other.
                        if (dummy.ComponentsOfVector(reverseVector) > 0)
                        {
                            // For lengths 10 and 30 the share is 0.25; pulled halfway towards 0.5
                            // it becomes 0.375, while 0.75 would become 0.625.
                            after = befor / (length1 + befor);
                            beforIntr = after;
                            if (after < 0.5)
                            {
                                beforIntr = (0.5 - after) * 0.5 + after;
                            }
                            else
                            {
                                beforIntr = after - (after - 0.5) * 0.5;
                            }
                        }
                        else
                        {
                            // Without that test passing the plain share is used, 0.25 for the same
                            // lengths.
                            beforIntr = befor / (length1 + befor);
                        }
                    }
                    else
                    {
                        // With no segment two ahead, the curve ends at the middle of line2.
                        beforIntr = 1 - 0.5;
                    }
                    // 次の始点側インターポレータの点を終点に強制する
                    line2.E = line2.Lerp(beforIntr);
                }

                // Controls sit at the middle of each side, except that the shorter side's length
                // scales the longer one's control towards the corner; for lengths 4 and 8, C1
                // stays at 0.5 of line and C2 moves to 0.25 of line2.
                double interperate3 = 0.5;
                double interperate2 = 0.5;
                double length = line.Length();
                double length0 = line2.Length();
                if (length < length0)
                {
                    interperate2 = length / length0 * 0.5;
                }
                else
                {
                    interperate3 = 1 - length0 / length * 0.5;
                }

                // The curve runs from line's (possibly moved) start through the two controls to
                // line2's (possibly moved) end, rounding the corner between the two segments.
                Bezier bezier = new Bezier();
                bezier.S = line.S;
                Point wPoint;
                wPoint = line.Lerp(interperate3);
                bezier.C1 = wPoint;
                wPoint = line2.Lerp(interperate2);
                bezier.C2 = wPoint;
                bezier.E = line2.E;
                beziers.Add(bezier);
            }
            GC.KeepAlive(this);
            return beziers;
        }

        /// <summary>
        /// バージ配列の取得
        /// </summary>
        /// <param name="points">対象ポイント配列</param>
        /// <returns>バージ配列</returns>
        private List<Bezier> GetBeziers(PointArray points)
        {
            int lineNo;
            List<Bezier> beziers = new List<Bezier>();
            List<Bezier> beziers2;
            // The starting ratio is ignored by the first call, since it only applies when isFirst
            // is false.
            double beforIntr = 0.5;
            // One curve per interior vertex: 4 points give curves for segments 0 and 1, and fewer
            // than 3 points give none.
            for (lineNo = 0; lineNo < points.Count - 2; lineNo++)
            {
                beziers2 = GetBeziers(points, lineNo, ref beforIntr);
                beziers.AddRange(beziers2);
            }
            GC.KeepAlive(this);
            return beziers;
        }

        /// <summary>
        /// バージ配列の取得
        /// </summary>
        /// <param name="drawingSurface">描画サーフェス</param>
        /// <returns>バージ配列</returns>
        private List<Bezier> GetBeziers(IDrawingSurface drawingSurface)
        {
            PointArray linkPoints;
            Point endVector;
            Point startVector;
            // The curves are built from the view's link points with both end gap vectors applied.
            startVector = GetStartGapVector(drawingSurface);
            endVector = GetEndGapVector(drawingSurface);
            linkPoints = GetLinkPoints(drawingSurface, startVector, endVector);
            return GetBeziers(linkPoints);
        }

        /// <summary>
        /// ベジエからポイント配列を取得する。使用前にGetLinkPointsを呼ぶ
        /// </summary>
        /// <param name="beziers">ベジエ群配列</param>
        /// <returns>ポイント配列</returns>
        private PointArray GetBeziersPoints(List<Bezier> beziers)
        {
            int index;
            PointArray pointArray = null;
            Bezier bezier;
            PointArray points;

            // A null or empty list returns null, not an empty array.
            if (beziers != null && beziers.Count > 0)
            {
                for (index = 0; index < beziers.Count; index++)
                {
                    bezier = beziers[index];
                    points = bezier.Divide(24);
                    if (pointArray == null)
                    {
                        pointArray = points;
                    }
                    else
                    {
                        // Each later curve starts where the previous one ended, so its first
                        // flattened point is dropped to avoid a duplicate; the first curve's array
                        // is reused as the result.
                        points.RemoveAt(0);
                        pointArray.Add(points);
                    }
                }
            }
            GC.KeepAlive(this);
            return pointArray;
        }

        /// <summary>
        /// 配線の実測値上のインターポレータ取得
        /// </summary>
        /// <param name="drawingSurface">描画サーフェス</param>
        /// <param name="point">ポイント</param>
        /// <param name="interpolater">比例位置補正値</param>
        /// <param name="realInterpolater">比例位置補正値</param>
        /// <returns>int</returns>
        public int GetNearLineIndex(IDrawingSurface drawingSurface, Point point, ref double interpolater, ref double realInterpolater)
        {
            // Without a view the ratios default to 0.5 and −1 means no segment.
            if (drawingSurface == null)
            {
                realInterpolater = interpolater = 0.5;
                return -1;
            }

            Matrix transformMatrix;
            Point cPoint;
            Point endVector;
            Point startVector;

            transformMatrix = drawingSurface.TransformMatrix;
            // The point is moved by the view's transform before comparing, while the link points
            // and Points supply the two arrays matched by segment index.
            cPoint = point * transformMatrix;
            GC.KeepAlive(this);
            endVector = GetEndGapVector(drawingSurface);
            startVector = GetStartGapVector(drawingSurface);

            return GetNearLineIndex(GetLinkPoints(drawingSurface, startVector, endVector), Points, cPoint, ref interpolater, ref realInterpolater, false, false);
        }

        /// <summary>
        /// 線配列上ポイント上の比例位置とライン番号取得
        /// </summary>
        /// <param name="points">局所座標変換なしの配線ポイント配列</param>
        /// <param name="realPoins">実測的な局所座標値のポイント配列</param>
        /// <param name="point">線配列上ポイント</param>
        /// <param name="interpolater">比例位置補正値</param>
        /// <param name="realInterpolater">比例位置補正値実測距離</param>
        /// <param name="onLineCheck">線上であればここで終了する</param>
        /// <param name="isByDistance">近接ラインを端点からの距離で判定</param>
        /// <returns>int</returns>
        private int GetNearLineIndex(PointArray points, PointArray realPoins, Point point, ref double interpolater, ref double realInterpolater, bool onLineCheck, bool isByDistance)
        {
            // Segments of points and realPoins are matched by index; the second gives the ratio on
            // the real coordinates.
            if (points != null && points.Count != 0 && realPoins != null && realPoins.Count != 0)
            {
                int lineNo;
                double subInterpolater;
                double distance;
                double minDistance;
                double minInterpolater;
                double minRealInterpolater;
                Line line;
                Line line2;
                int minIndex;

                // Segment 0 is the first candidate; the loop below covers the rest.
                minIndex = 0;
                line = GetLine(points, 0);
                minDistance = line.DistanceXY(point);
                minInterpolater = line.GetProjectInterpolaterXY(point);
                line2 = GetLine(realPoins, 0);
                minRealInterpolater = line2.GetProjectInterpolaterXY(point);

                // 直線上 or ベジエ上の指定ポイントと近い距離のラインを取得
                for (lineNo = 1; lineNo < points.Count - 1; lineNo++)
                {
                    line = GetLine(points, lineNo);
                    distance = line.DistanceXY(point);
                    subInterpolater = line.GetProjectInterpolaterXY(point);

                    // By distance, the nearest segment wins whatever its ratio.
                    if (isByDistance)
                    {
                        if (distance < minDistance)
                        {
                            minDistance = distance;
                            minInterpolater = subInterpolater;
                            minIndex = lineNo;
                            line2 = GetLine(realPoins, lineNo);
                            minRealInterpolater = line2.GetProjectInterpolaterXY(point);

                        }
                    }
                    else if (subInterpolater >= 0 && subInterpolater <= 1)
                    {
                        // Otherwise a segment whose projection falls inside it wins over a best
                        // that falls outside, and among inside ones the nearer one wins.
                        if (minInterpolater < 0 || minInterpolater > 1 || distance < minDistance)
                        {
                            minDistance = distance;
                            minInterpolater = subInterpolater;
                            minIndex = lineNo;
                            line2 = GetLine(realPoins, lineNo);
                            minRealInterpolater = line2.GetProjectInterpolaterXY(point);

                        }
                    }
                    else if (!onLineCheck)
                    {
                        // Overshoot past the nearer end: a ratio of 1.4 gives 0.4 and −0.1 gives
                        // 0.1, so −0.1 replaces 1.4; an in-range best yields zero or less and is
                        // never replaced here.
                        double a, b;
                        if (minInterpolater > 0) a = minInterpolater - 1; else a = -minInterpolater;
                        if (subInterpolater > 0) b = subInterpolater - 1; else b = -subInterpolater;
                        if (a > b || (a == b && distance < minDistance))
                        {
                            minDistance = distance;
                            minInterpolater = subInterpolater;
                            minIndex = lineNo;
                            line2 = GetLine(realPoins,  lineNo);
                            minRealInterpolater = line2.GetProjectInterpolaterXY(point);

                        }
                    }
                }

                // An in-range result returns both ratios as found.
                if (minInterpolater >= 0 && minInterpolater <= 1)
                {
                    interpolater = minInterpolater;
                    realInterpolater = minRealInterpolater;
                    GC.KeepAlive(this);
                    return minIndex;
                }

                // With onLineCheck, an out-of-range best yields −1 and leaves both ratios
                // untouched.
                if (!onLineCheck)
                {

                    // Ratios are clamped to 0 or 1 by the side of overshoot; the real ratio
                    // follows the same value, not its own projection.
                    if (isByDistance)
                    {
                        if (minInterpolater < 0)
                        {
                            interpolater = 0;
                            realInterpolater = 0;
                        }
                        else
                        {
                            interpolater = 1;
                            realInterpolater = 1;
                        }
                        return minIndex;
                    }

                    // Curves clamp the same way, while straight wires fall back to the middle of
                    // the segment.
                    if (IsBezier)
                    {
                        if (minInterpolater < 0)
                        {
                            interpolater = 0;
                            realInterpolater = 0;
                        }
                        else
                        {
                            interpolater = 1;
                            realInterpolater = 1;
                        }
                    }
                    else
                    {
                        interpolater = realInterpolater = 0.5;
                    }
                    return minIndex;
                }
                return -1;
            }
            // Reached when either array is null or empty.
            realInterpolater = interpolater = 0.5;
            GC.KeepAlive(this);
            return -1;
        }
        private int GetNearLineIndex(PointArray points, PointArray realPoins, Point point, ref double interpolater, ref double realInterpolater, bool onLineCheck)
        {
            // Keeps the default ratio-based choice of segment.
            return GetNearLineIndex(points, realPoins, point, ref interpolater, ref realInterpolater, onLineCheck, false);
        }

        /// <summary>
        /// 配線の実測値上の距離（配線長）取得
        /// </summary>
        /// <returns>double</returns>
        public double GetLength()
        {
            int lineIndex;
            double distance = 0;
            // Sums the length of every segment GetLineCount reports, with no view applied.
            for (lineIndex = 0; lineIndex < GetLineCount(); lineIndex++)
            {
                Line line = GetLine(lineIndex);
                distance = line.Length() + distance;
            }
            GC.KeepAlive(this);
            return distance;
        }

        /// <summary>
        /// 配線の実測値上の距離（配線長）取得
        /// </summary>
        /// <param name="drawingSurface">取得視点</param>
        /// <returns>double</returns>
        public double GetLength(IDrawingSurface drawingSurface)
        {
            int lineIndex;
            double distance = 0;
            for (lineIndex = 0; lineIndex < GetLineCount(); lineIndex++)
            {
                // The same sum, but each segment is taken as seen from the given view.
                Line line = GetLine(drawingSurface, lineIndex);
                distance = line.Length() + distance;
            }
            GC.KeepAlive(this);
            return distance;
        }



        /// <summary>
        /// ポイント配列上の距離取得
        /// </summary>
        /// <param name="points">局所座標変換なしの配線ポイント配列</param>
        /// <returns>double</returns>
        private double GetLength(PointArray points)
        {
            int lineNo;
            double distance = 0;
            // Segments run between consecutive points, so fewer than two points give a length of
            // 0.
            for (lineNo = 0; lineNo < points.Count - 1; lineNo++)
            {
                Line line = GetLine(points, lineNo);
                distance = line.Length() + distance;
            }
            GC.KeepAlive(this);
            return distance;
        }
    }
}
