/*
 * Builds one vertex list from a chain of picked lines. Each line is flattened to a polyline and
 * cut between where it meets the previous line and where it meets the next, and the cut pieces are
 * joined in order. CreateMultiPoints drives the loop over every neighbouring pair, the last line
 * paired with the first. For each pair it gets crossing parameters from
 * GetCrossPointProjectInterpolaterXY, then CreateFigureList_GetCrossPointFirst (first line) or
 * CreateFigureList_GetCrossPoint (later lines) picks where to stop and which way to walk, so that
 * the piece holds the point picked on that line. The code treats parameter 0 as a line's first
 * vertex and 1 as its last, and the stop found on one line becomes the start on the next through
 * iLastCross. An optional debug panel supplies the Bezier division count and the line extension
 * length.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Entities.General;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using Arc = ValleLia.Math.Arc;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// Base for commands that turn a chain of picked lines into vertices; subclasses can react to
    /// debug parameter changes through OnMultiPointsDebugParamChanged.
    /// </summary>
    public abstract class MultiPointsCommand : Command
    {
        /// <summary>
        /// Chooses the Bezier division source: true uses the shading divide setting, false uses
        /// bezierDivideCount.
        /// </summary>
        protected bool Is3D;

        /// <summary>
        /// One picked line: a clone of its points, the pick point, whether the points are Bezier
        /// control points to flatten, and whether a flattened Bezier may be reduced to a
        /// three-point arc.
        /// </summary>
        protected class TagSelectedLine
        {
            Point selectPoint;
            PointArray points;
            bool bezier;
            bool isBezierToArc;

            public TagSelectedLine(PointArray points, Point selectPoint, bool bezier, bool isBezierToArc)
            {
                this.points = points.Clone();
                this.selectPoint = selectPoint;
                this.bezier = bezier;
                this.isBezierToArc = isBezierToArc;
            }

            /// <summary>
            /// Same as the full constructor with arc reduction turned off.
            /// </summary>
            public TagSelectedLine(PointArray points, Point selectPoint, bool bezier)
                : this(points, selectPoint, bezier, false)
            { }

            public PointArray Points
            {
                get { return points; }
            }

            public Point SelectPoint
            {
                get { return selectPoint; }
            }

            public bool IsBezier
            {
                get { return bezier; }
            }

            public bool IsBezierToArc
            {
                get { return isBezierToArc; }
            }
        }

        /// <summary>
        /// Division count for flattening Bezier lines when Is3D is false; only
        /// MultiPointsDebugParamChanged assigns it, so it keeps its default of zero unless the
        /// debug panel exists.
        /// </summary>
        int bezierDivideCount;
        bool showRubberPoint;
        RubberOfPrimitive rubberOfPoints;
        List<ValleLia.Primitives.Point> rubberPoints;

        /// <summary>
        /// Null unless InitializeMultiPointsDebugMode created it;
        /// GetCrossPointProjectInterpolaterXY checks for null before reading it.
        /// </summary>
        MultiPointsDebugPanel debugPanel;
        protected MultiPointsDebugPanel DebugPanel
        {
            get { return debugPanel; }
        }

        /// <summary>
        /// 最初の線の交点を取得
        /// </summary>
        bool CreateFigureList_GetCrossPointFirst(PointArray points1, bool line1Closed, PointArray points2, bool line2Closed, List<double> inpCrossList, double inpSelectPoint, ref double inpCrossPoint, ref double inpLastCross, ref double inpLastCrossNext)
        {
            // For the first line, where no start exists yet, chooses both ends of the piece:
            // inpCrossPoint where it stops, inpLastCross where it starts, and returns true when
            // the piece is walked from higher to lower parameters. inpCrossList comes sorted from
            // GetCrossPointProjectInterpolaterXY with 0 and 1 appended, so its size tells the
            // case: 2 means no crossing, 3 one crossing, 4 or more several.
            bool inverted = false;
            {
                if (inpCrossList.Count == 2)
                {
                    List<double> distanceList = new List<double>();
                    distanceList.Add(points1[0].DistanceXY(points2[0]));
                    distanceList.Add(points1[0].DistanceXY(points2[points2.Count - 1]));
                    distanceList.Add(points1[points1.Count - 1].DistanceXY(points2[0]));
                    distanceList.Add(points1[points1.Count - 1].DistanceXY(points2[points2.Count - 1]));

                    double minDis = -1;
                    int minIdx = -1;
                    for (int i = 0; i < distanceList.Count; i++)
                    {
                        if (minIdx == -1 || distanceList[i] < minDis)
                        {
                            minDis = distanceList[i];
                            minIdx = i;
                        }
                    }

                    if (minIdx <= 1)
                        inverted = true;

                    if (inverted) //最小が始点同士 または 始点と終点 もしくは 次の点が始点
                        inpCrossPoint = 0;
                    else //最小が終点同士 または 終点と始点 もしくは 次の点が終点
                        inpCrossPoint = 1;

                    if (minIdx % 2 == 1) //終点基準
                        inpLastCrossNext = 1;
                    else
                        inpLastCrossNext = 0;

                    if (inverted)
                        inpLastCross = 1;
                    else
                        inpLastCross = 0;
                }
                else if (inpCrossList.Count == 3)
                {
                    // One crossing: walk backward when the pick lies beyond it. Example on an open
                    // line: crossing 0.4, pick 0.7 gives inverted, start 1 and stop 0.4, so the
                    // piece is the part holding the pick.
                    inverted = inpSelectPoint > inpCrossList[1] ? true : false;
                    double cp = inpCrossList[1];

                    inpCrossPoint = cp;
                    // On a closed line the piece starts and stops at the same crossing, taking the
                    // whole loop.
                    if (line1Closed)
                        inpLastCross = cp;
                    else
                        inpLastCross = inverted ? 1 : 0;
                }
                else if (inpCrossList.Count >= 4)
                {
                    // Several crossings: the interior crossings are bracketed by neighbours. On a
                    // closed line the last interior crossing minus 1 goes first and the first
                    // interior crossing plus 1 goes last, so the nearest search and the neighbour
                    // step wrap across the seam; on an open line the ends 0 and 1 stay.
                    List<double> crossList = new List<double>();
                    if (line1Closed)
                        crossList.Add(inpCrossList[inpCrossList.Count - 2] - 1);
                    else
                        crossList.Add(inpCrossList[0]);

                    for (int idx = 1; idx < inpCrossList.Count - 1; idx++)
                        crossList.Add(inpCrossList[idx]);

                    if (line1Closed)
                        crossList.Add(inpCrossList[1] + 1);
                    else
                        crossList.Add(inpCrossList[inpCrossList.Count - 1]);

                    int minIdx = -1;
                    double minDis = 0;
                    bool minInverted = false;
                    // Finds the entry nearest the pick; minInverted records that it lies below the
                    // pick, so the piece runs down to it from the entry above.
                    for (int idx = 0; idx < crossList.Count; idx++)
                    {
                        double dx = crossList[idx] - inpSelectPoint;
                        var d = System.Math.Abs(dx);
                        if (minIdx == -1 || d < minDis)
                        {
                            minIdx = idx;
                            minDis = d;
                            minInverted = dx < 0;
                        }
                    }

                    // On an open line the nearest entry can be an end instead of a crossing; then
                    // the piece runs from that end to the neighbouring crossing.
                    if (!line1Closed && minIdx == crossList.Count - 1)
                    {
                        inverted = true;
                        inpCrossPoint = crossList[minIdx - 1];
                        inpLastCross = 1;
                    }
                    else if (!line1Closed && minIdx == 0)
                    {
                        inverted = false;
                        inpCrossPoint = crossList[1];
                        inpLastCross = 0;
                    }
                    else
                    {
                        // Example on an open line: crossings 0.3 and 0.6 with pick 0.5 give [0,
                        // 0.3, 0.6, 1]; nearest is 0.6, above the pick, so not inverted, stop 0.6
                        // and start at the previous entry 0.3.
                        inverted = minInverted;
                        double tmpIcp = crossList[minIdx];
                        inpCrossPoint = tmpIcp;
                        // Bracket values outside 0..1 are folded back by one. Example on a closed
                        // line: crossings 0.2 and 0.8 give [-0.2, 0.2, 0.8, 1.2]; pick 0.95 is
                        // nearest 0.8 and above it, so inverted, start 1.2 folded to 0.2, and the
                        // walk goes down from 0.2 through the seam to 0.8.
                        if (tmpIcp < 0)
                            inpCrossPoint += 1;
                        else if (tmpIcp > 1)
                            inpCrossPoint -= 1;

                        int nextIdx;
                        if (minInverted)
                        {
                            nextIdx = minIdx + 1;
                            if (nextIdx >= crossList.Count)
                                nextIdx = 0;
                        }
                        else
                        {
                            nextIdx = minIdx - 1;
                            if (nextIdx < 0)
                                nextIdx = crossList.Count - 1;
                        }

                        var tmp = crossList[nextIdx];
                        inpLastCross = tmp;
                        if (tmp < 0)
                            inpLastCross += 1;
                        else if (tmp > 1)
                            inpLastCross -= 1;
                    }
                }
            }

            GC.KeepAlive(this);
            return inverted;
        }

        /// <summary>
        /// 線の交点を取得
        /// </summary>
        bool CreateFigureList_GetCrossPoint(PointArray points1, bool line1Closed, PointArray points2, bool line2Closed, List<double> inpCrossList, double inpLastCross, double inpSelectPoint, ref double inpCrossPoint, ref double inpLastCrossNext, bool isTwoPointsMode, bool isLastIndex, PointArray crossedPoints)
        {
            // For each line after the first: inpLastCross is where this line's piece starts,
            // carried from the previous line. The method picks inpCrossPoint, where the piece
            // stops, and returns whether the walk goes toward lower parameters. Cases follow the
            // crossing count as in CreateFigureList_GetCrossPointFirst.
            bool inverted = false;

            {
                if (inpCrossList.Count == 2)
                {
                    List<double> distanceList = new List<double>();
                    // A closed line with no crossing is taken whole, stopping where it started;
                    // distances run from that point to both ends of the next line.
                    if (line1Closed)
                    {
                        inverted = false;
                        Point ip = points1.LerpXY(line1Closed, inpLastCross);
                        distanceList.Add(ip.DistanceXY(points2[0]));
                        distanceList.Add(ip.DistanceXY(points2[points2.Count - 1]));
                    }
                    else
                    {
                        // An open line runs from its start toward whichever end lies on the pick's
                        // side, and distances run from that end to both ends of the next line.
                        inverted = inpLastCross > inpSelectPoint ? true : false;
                        if (inverted)
                        {
                            distanceList.Add(points2[0].DistanceXY(points1[0]));
                            distanceList.Add(points2[points2.Count - 1].DistanceXY(points1[0]));
                        }
                        else
                        {
                            distanceList.Add(points2[0].DistanceXY(points1[points1.Count - 1]));
                            distanceList.Add(points2[points2.Count - 1].DistanceXY(points1[points1.Count - 1]));
                        }
                    }

                    int minIdx = -1;
                    double minDis = 0;
                    for (int i = 0; i < distanceList.Count; i++)
                    {
                        if (minIdx == -1 || distanceList[i] < minDis)
                        {
                            minDis = distanceList[i];
                            minIdx = i;
                        }
                    }

                    if (line1Closed)
                        inpCrossPoint = inpLastCross;
                    else
                        inpCrossPoint = inverted ? 0 : 1;

                    // The last line's next is the first line, so the start carried to it is 0;
                    // otherwise the next line starts at whichever of its ends was nearer.
                    if (isLastIndex)
                        inpLastCrossNext = 0;
                    else
                        inpLastCrossNext = minIdx == 1 ? 1 : 0;
                }
                else if (inpCrossList.Count == 3)
                {
                    // Closed line, one crossing: inverted when the crossing lies on the forward
                    // path from start to pick, because a forward walk would stop before reaching
                    // the pick. When the pick is below the start the forward path wraps through 1,
                    // hence the or-test.
                    if (line1Closed)
                    {
                        if (inpSelectPoint > inpLastCross)
                        {
                            if (inpCrossList[1] > inpLastCross && inpCrossList[1] < inpSelectPoint)
                                inverted = true;
                        }
                        else
                        {
                            if (inpCrossList[1] > inpLastCross || inpCrossList[1] < inpSelectPoint)
                                inverted = true;
                        }

                        inpCrossPoint = inpCrossList[1];
                    }
                    else
                    {
                        // Open line: the walk goes from the start toward the pick and stops at the
                        // single crossing.
                        inverted = inpLastCross > inpSelectPoint ? true : false;
                        inpCrossPoint = inpCrossList[1];
                    }
                }
                else if (inpCrossList.Count >= 4)
                {
                    if (line1Closed)
                    {
                        // Sorted interior crossings plus this line's start, so the start can be
                        // located among them.
                        List<double> crossList = new List<double>();
                        for (int idx = 1; idx < inpCrossList.Count - 1; idx++)
                            crossList.Add(inpCrossList[idx]);

                        crossList.Add(inpLastCross);
                        crossList.Sort();

                        // Drops an entry whose point coincides with the point of the entry before
                        // it; t keeps the value from before any removal, so comparisons continue
                        // from the removed value.
                        double tmp = crossList[0];
                        for (int idx = 1; idx < crossList.Count - 1; idx++)
                        {
                            double t = crossList[idx]; //更新前の値
                            var p1 = points1.LerpXY(line1Closed, tmp);
                            var p2 = points1.LerpXY(line1Closed, crossList[idx]);
                            if (p2.IsNearXY(p1))
                            {
                                crossList.RemoveAt(idx);
                                idx--;
                            }
                            tmp = t;
                        }

                        // If the first and last entries both map onto the seam point points1[0],
                        // they are the same place seen at both ends of the range, so the last is
                        // dropped.
                        var p3 = points1.LerpXY(line1Closed, crossList[0]);
                        if (points1[0].IsNearXY(p3))
                        {
                            var p4 = points1.LerpXY(line1Closed, crossList[crossList.Count - 1]);
                            if (points1[0].IsNearXY(p4))
                            {
                                crossList.RemoveAt(crossList.Count - 1);
                            }
                        }

                        // hitCount is the index of the start, matched by value or by a difference
                        // of 1 for a start on the other side of the seam.
                        int hitCount = -1;
                        for (int idx = 0; idx < crossList.Count; idx++)
                        {
                            if (Calc.IsNearValue(crossList[idx], inpLastCross)
                                || Calc.IsNearValue(System.Math.Abs(crossList[idx] - inpLastCross), 1))
                            {
                                hitCount = idx;
                                break;
                            }
                        }

                        // selCross is the gap holding the pick: from entry idx up to the next
                        // entry, with the last gap wrapping past 1 to the first entry.
                        int selCross = -1;
                        for (int idx = 0; idx < crossList.Count; idx++)
                        {
                            if (idx == crossList.Count - 1)
                            {
                                if (inpSelectPoint >= crossList[idx] || inpSelectPoint < crossList[0])
                                {
                                    selCross = idx;
                                    break;
                                }
                            }
                            else if (inpSelectPoint >= crossList[idx] && inpSelectPoint < crossList[idx + 1])
                            {
                                selCross = idx;
                                break;
                            }
                        }

                        if (selCross != -1)
                        {
                            int nextIdx = hitCount + 1;
                            if (nextIdx >= crossList.Count)
                                nextIdx -= crossList.Count;

                            int beforeCrossingIdx = hitCount - 1;
                            if (beforeCrossingIdx < 0)
                                beforeCrossingIdx += crossList.Count;

                            // Pick in the gap right after the start: walk forward to the next
                            // crossing; pick in the gap right before it: walk backward to the
                            // previous one. Example: entries [0.1, 0.4, 0.7] with start 0.4; pick
                            // 0.5 stops at 0.7 going forward, pick 0.2 stops at 0.1 going
                            // backward.
                            if (selCross == hitCount)
                            {
                                //交点が線同士じゃない
                                inverted = false;
                                inpCrossPoint = crossList[nextIdx];
                            }
                            else if (selCross == beforeCrossingIdx)
                            {
                                inverted = true;
                                inpCrossPoint = crossList[beforeCrossingIdx];
                            }
                            else
                            {
                                // Otherwise stop at the next crossing and compare forward
                                // distances to it, folded into (0,1]: d1 from the start, d2 from
                                // the pick. d2 <= d1 means the pick is passed on the way, so walk
                                // forward. Example: entries [0.1, 0.4, 0.7, 0.9], start 0.4, pick
                                // 0.8 give cp 0.7, d1 0.3, d2 0.9, so inverted.
                                double cp = crossList[nextIdx];
                                inpCrossPoint = cp;

                                var d1 = cp - inpLastCross;
                                if (d1 <= 0)
                                    d1 += 1;

                                var d2 = cp - inpSelectPoint;
                                if (d2 <= 0)
                                    d2 += 1;

                                if (d2 <= d1)
                                    inverted = false;
                                else
                                    inverted = true;
                            }
                        }
                        else
                        {
                            // No gap matched the pick; the stop is placed just below the start.
                            inpCrossPoint = inpLastCross - .001; //同じ値になってしまう場合がある
                        }
                    }
                    else
                    {
                        // Open line, several crossings: only crossings strictly beyond the start
                        // in the walk direction count, and the one nearest the pick is taken.
                        List<double> crossList = new List<double>();

                        for (int idx = 1; idx < inpCrossList.Count - 1; idx++)
                            crossList.Add(inpCrossList[idx]);

                        crossList.Sort();

                        inverted = inpLastCross > inpSelectPoint ? true : false;
                        int cp1 = -1;
                        double selCrossDis = 0;

                        // If none lies that way the direction is flipped and the search runs once
                        // more; if still none, inpCrossPoint keeps the value passed in, which
                        // CreateMultiPoints sets to 0.
                        for (int cnt = 0; cnt < 2; cnt++)
                        {
                            for (int i = 0; i < crossList.Count; i++)
                            {
                                double cp = crossList[i];

                                if (inverted)
                                {
                                    if (cp >= inpLastCross)
                                        continue;
                                }
                                else
                                {
                                    if (cp <= inpLastCross)
                                        continue;
                                }

                                double d = System.Math.Abs(cp - inpSelectPoint);
                                if (cp1 == -1 || selCrossDis > d)
                                {
                                    cp1 = i;
                                    selCrossDis = d;
                                }
                            }

                            if (cp1 != -1)
                                break;

                            inverted = !inverted;
                        }

                        if (cp1 != -1)
                            inpCrossPoint = crossList[cp1];
                    }
                }
            }

            GC.KeepAlive(this);
            return inverted;
        }

        /// <summary>
        /// デバック モードを初期化
        /// </summary>
        protected void InitializeMultiPointsDebugMode()
        {
            // Without the named debug flag no panel is created and debugPanel stays null.
            if (!Application.get_Debug("[部材]タブの表示"))
            {
                GC.KeepAlive(this);
                return;
            }

            // The handler is also called once directly, so bezierDivideCount matches the panel
            // before any change event fires.
            debugPanel = new MultiPointsDebugPanel();
            {
                AddPanel(debugPanel, 20);
                debugPanel.ParamChanged += new EventHandler(MultiPointsDebugParamChanged);
                MultiPointsDebugParamChanged(this, null);
            }
        }

        /// <summary>
        /// デバック モードお値が変わった場合のハンドル
        /// </summary>
        protected void MultiPointsDebugParamChanged(object sender, EventArgs e)
        {
            // Expects debugPanel to exist. Copies the division count, then lets subclasses react
            // through OnMultiPointsDebugParamChanged.
            bezierDivideCount = debugPanel.DivideCount;
            OnMultiPointsDebugParamChanged();
        }

        /// <summary>
        /// 頂点のリストを作成
        /// </summary>
        protected PointArray CreateMultiPoints(List<TagSelectedLine> lineList, ValleLia.Drawing.Viewport viewport, List<PolyfaceSolidVertexType> vertexTypeList)
        {
            // Returns the joined vertex list. With two or more lines the pieces are cut at
            // crossings and, when vertexTypeList is given, one type per returned vertex is
            // appended to it; with one line its flattened points are returned; with none the
            // result is empty. All cutting runs on viewport-transformed points, which are
            // transformed back at the end.
            var divideSetting = Application.ShadingSettings.DivideSetting;

            // Arc midpoints inserted below, keyed by point, so the vertex-type pass can mark them
            // Between.
            Dictionary<Point, PolyfaceSolidVertexType> arcPointDictionary = new Dictionary<Point, PolyfaceSolidVertexType>();

            PointArray points = new PointArray();

            if (lineList.Count >= 2)
            {

                List<bool> lineBezierList = new List<bool>();
                List<bool> lineBezierToArcList = new List<bool>();
                List<PointArray> lines = new List<PointArray>();
                List<Point> selPoints = new List<Point>();
                for (int i = 0; i < lineList.Count; i++)
                {
                    PointArray tmpPoints;
                    // Bezier control points are flattened, treated as closed when the first and
                    // last points meet in XY; 3D commands use the shading divide setting, others
                    // bezierDivideCount.
                    if (lineList[i].IsBezier)
                    {
                        if (Is3D)
                        {
                            var bezierPoints = lineList[i].Points;
                            tmpPoints = bezierPoints.BezierToPolyline(bezierPoints[0].IsNearXY(bezierPoints[bezierPoints.Count - 1]), divideSetting);
                        }
                        else
                        {
                            var bezierPoints = lineList[i].Points;
                            tmpPoints = bezierPoints.BezierToPolyline(bezierPoints[0].IsNearXY(bezierPoints[bezierPoints.Count - 1]), bezierDivideCount);
                        }
                    }
                    else
                    {
                        tmpPoints = lineList[i].Points.Clone();
                    }
                    Point selp = lineList[i].SelectPoint;

                    // Lines that flatten to fewer than two points are dropped, so lines, selPoints
                    // and the two flag lists stay index-aligned with one another but not with
                    // lineList.
                    if (tmpPoints.Count >= 2)
                    {
                        // 回転
                        if (viewport != null)
                        {
                            // Points and pick go through the same TransformMatrix, so the XY
                            // crossing and distance tests below run on transformed coordinates.
                            tmpPoints.Rotate(viewport.TransformMatrix);
                            selp *= viewport.TransformMatrix;
                        }

                        lines.Add(tmpPoints);
                        selPoints.Add(selp);
                        lineBezierList.Add(lineList[i].IsBezier);
                        lineBezierToArcList.Add(lineList[i].IsBezierToArc);
                    }
                }

                // With exactly two lines each is both the other's previous and next line; this
                // decides whether the first piece is trimmed afterwards.
                bool isTwoPointsMode = (lines.Count == 2);

                // Every chosen stop point, passed to each crossing lookup so a crossing already
                // used is not offered again.
                PointArray allCrossedPoints = new PointArray();

                // Start parameter of the current line's piece: set by the first-line helper, then
                // carried from each stop point onto the next line.
                double iLastCross = 0;

                {
                    for (int lineIdx = 0; lineIdx < lines.Count; lineIdx++)
                    {
                        // Pairs each line with the next, the last with the first.
                        int nextIdx = lineIdx + 1;
                        if (nextIdx >= lines.Count)
                        {
                            nextIdx -= lines.Count;
                        }

                        PointArray points1 = lines[lineIdx];
                        PointArray points2 = lines[nextIdx];
                        bool line1Closed = points1[0].IsNearXY(points1[points1.Count - 1]);
                        bool line2Closed = points2[0].IsNearXY(points2[points2.Count - 1]);

                        // Pick position as a parameter along the current line.
                        double iSelectPoint = points1.GetProjectInterpolaterXY(line1Closed, selPoints[lineIdx]);
                        double iCrossPoint = 0;
                        double iLastCrossNext = 0;
                        bool isLastIndex = (lineIdx == lines.Count - 1);

                        List<double> crossList = GetCrossPointProjectInterpolaterXY(points1, line1Closed, points2, line2Closed, viewport, allCrossedPoints);
                        // Two entries means only the appended 0 and 1, so no crossing survived
                        // filtering.
                        bool isCouldCross = (crossList.Count == 2);

                        bool inverted;

                        if (lineIdx == 0)
                        {
                            inverted = CreateFigureList_GetCrossPointFirst(points1, line1Closed, points2, line2Closed, crossList, iSelectPoint, ref iCrossPoint, ref iLastCross, ref iLastCrossNext);
                        }
                        else
                        {
                            inverted = CreateFigureList_GetCrossPoint(points1, line1Closed, points2, line2Closed, crossList, iLastCross, iSelectPoint, ref iCrossPoint, ref iLastCrossNext, isTwoPointsMode, isLastIndex, allCrossedPoints);
                        }
                        Point cp = points1.LerpXY(line1Closed, iCrossPoint);
                        allCrossedPoints.Add(cp);

                        PointArray figure = new PointArray();

                        // Vertex parameters of the current line, sorted, and reversed for a
                        // backward walk; a closed line's reversed list loses its largest entry,
                        // and a start of 0 becomes 1 so the backward walk begins at the top of the
                        // range.
                        double[] interpolaterList = points1.GetInterpolaterArrayXY(line1Closed);
                        List<double> interpolaterTmpList = new List<double>();
                        interpolaterTmpList.AddRange(interpolaterList);
                        interpolaterTmpList.Sort();

                        if (inverted)
                        {
                            interpolaterTmpList.Reverse();
                            if (line1Closed)
                            {
                                interpolaterTmpList.RemoveAt(0);
                                if (iLastCross == 0)
                                    iLastCross = 1;
                            }
                        }

                        // afi is the first vertex strictly past the start in walk direction, or 0
                        // when none is.
                        int afi = 0;
                        for (int i = 0; i < interpolaterTmpList.Count; i++)
                        {
                            if (inverted)
                            {
                                if (iLastCross > interpolaterTmpList[i])
                                {
                                    afi = i;
                                    break;
                                }
                            }
                            else
                            {
                                if (iLastCross < interpolaterTmpList[i])
                                {
                                    afi = i;
                                    break;
                                }
                            }
                        }

                        // Default end of the vertex run: every vertex to the end on an open line,
                        // afi on a closed line, which the copy below treats as a full loop.
                        int beforeCutIdx = (line1Closed ? afi : points1.Count);

                        // The stop is shifted by one so it lies ahead of the start in walk
                        // direction. Example: a forward walk on a closed line from 0.8 to 0.2
                        // gives 1.2.
                        double currentLast = iCrossPoint;
                        if (inverted)
                        {
                            if (iCrossPoint > iLastCross)
                                currentLast -= 1;
                        }
                        else
                        {
                            if (iCrossPoint < iLastCross)
                                currentLast += 1;
                        }

                        // Walks vertices from afi, wrapping on a closed line with values shifted
                        // by one, and ends the run at the first vertex that reaches the stop.
                        for (int i = afi; i - afi < interpolaterTmpList.Count; i++)
                        {
                            int idx = i;
                            double interpolater;
                            if (idx >= interpolaterTmpList.Count)
                            {
                                if (!line1Closed)
                                    break;

                                idx -= interpolaterTmpList.Count;

                                if (inverted)
                                    interpolater = interpolaterTmpList[idx] - 1;
                                else
                                    interpolater = interpolaterTmpList[idx] + 1;
                            }
                            else
                            {
                                interpolater = interpolaterTmpList[idx];
                            }

                            if (inverted)
                            {
                                if (currentLast >= interpolater)
                                {
                                    beforeCutIdx = idx;
                                    break;
                                }
                            }
                            else
                            {
                                if (currentLast <= interpolater)
                                {
                                    beforeCutIdx = idx;
                                    break;
                                }
                            }
                        }

                        // The piece is the start point, the vertices from afi up to but not
                        // including beforeCutIdx, then the stop point; indices refer to the clone,
                        // reversed for a backward walk. On an open line beforeCutIdx equal to afi
                        // means no vertex lies between.
                        Point cb = points1.LerpXY(line1Closed, iLastCross);
                        figure.Add(cb);

                        if (line1Closed || beforeCutIdx != afi)
                        {
                            PointArray tmpCutPoints = points1.Clone();
                            if (inverted)
                                tmpCutPoints.Reverse();

                            if (beforeCutIdx > afi)
                            {
                                for (int i = afi; i < beforeCutIdx; i++)
                                {
                                    Point cc = tmpCutPoints[i];
                                    figure.Add(cc);
                                }
                            }
                            else
                            {
                                // The run wraps past the last vertex back to index 0; on a closed
                                // line with beforeCutIdx equal to afi this copies every vertex
                                // once.
                                for (int i = afi; i < tmpCutPoints.Count; i++)
                                {
                                    Point cc = tmpCutPoints[i];
                                    figure.Add(cc);
                                }
                                for (int i = 0; i < beforeCutIdx; i++)
                                {
                                    Point cc = tmpCutPoints[i];
                                    figure.Add(cc);
                                }
                            }
                        }

                        figure.Add(cp);

                        // Next start: without a crossing, the end the helper chose; otherwise the
                        // stop point projected onto the next line.
                        if (isCouldCross)
                        {
                            iLastCross = iLastCrossNext;
                        }
                        else
                        {
                            iLastCross = points2.GetProjectInterpolaterXY(line2Closed, cp);
                        }

                        // Later iterations see this piece, not the original line: the last line's
                        // next is lines[0], so its crossing lookup, its projection and the trim
                        // below all work on the first piece.
                        lines[lineIdx] = figure;
                    }
                }

                if (!isTwoPointsMode)
                {
                    // With three or more lines, the first piece is passed to TrimXY with the start
                    // the last line's stop projected onto it and 1 as the other bound.
                    lines[0] = lines[0].TrimXY(false, iLastCross, 1);
                }

                for (int i = 0; i < lines.Count; i++)
                {
                    PointArray pa = lines[i];
                    if (lineBezierList[i])
                    {
                        // Only when vertexTypeList is given: a flattened Bezier of three or more
                        // points marked IsBezierToArc becomes start, arc midpoint and end, where
                        // the arc runs through both ends and the middle flattened point, and the
                        // midpoint is recorded as Between.
                        if (vertexTypeList != null && pa.Count >= 3 && lineBezierToArcList[i])
                        {
                            Point sp = pa[pa.Count / 2];
                            Arc a = Arc.GetArc(pa[0], pa[pa.Count - 1], sp);
                            sp = a.Middle;
                            PointArray pa2 = new PointArray();
                            pa2.Add(pa[0]);
                            pa2.Add(sp);
                            pa2.Add(pa[pa.Count - 1]);
                            points.Add(pa2);
                            arcPointDictionary[sp] = PolyfaceSolidVertexType.Between;
                        }
                        else
                        {
                            points.Add(pa);
                        }
                    }
                    else
                    {
                        points.Add(pa);
                    }
                }

                // RemoveNearPointXY gets a tolerance of 0.01, measured in transformed coordinates
                // since the reverse transform comes later.
                points.RemoveNearPointXY(true, 0.01);

                if (vertexTypeList != null)
                {
                    // One type per remaining point: Between for recorded arc midpoints, StartPoint
                    // for all others; the match relies on the dictionary's equality for Point
                    // keys.
                    foreach (Point p in points)
                    {
                        PolyfaceSolidVertexType pt = PolyfaceSolidVertexType.StartPoint;
                        if (arcPointDictionary.TryGetValue(p, out pt))
                        {
                            vertexTypeList.Add(pt);
                        }
                        else
                        {
                            vertexTypeList.Add(PolyfaceSolidVertexType.StartPoint);
                        }
                    }
                }
            }
            else if (lineList.Count == 1)
            {
                // One line: flattened and transformed as above, its closing point dropped when it
                // meets the first, and no vertexTypeList entries added.
                PointArray linePoints;

                if (lineList[0].IsBezier)
                {
                    if (Is3D)
                    {
                        PointArray bezierPoints = lineList[0].Points;
                        linePoints = bezierPoints.BezierToPolyline(bezierPoints[0].IsNearXY(bezierPoints[bezierPoints.Count - 1]), divideSetting);
                    }
                    else
                    {
                        PointArray bezierPoints = lineList[0].Points;
                        linePoints = bezierPoints.BezierToPolyline(bezierPoints[0].IsNearXY(bezierPoints[bezierPoints.Count - 1]), bezierDivideCount);
                    }
                }
                else
                {
                    linePoints = lineList[0].Points.Clone();
                }

                if (linePoints.Count >= 2)
                {
                    // 回転
                    if (viewport != null)
                    {
                        linePoints.Rotate(viewport.TransformMatrix);
                    }

                    Point p2 = linePoints[linePoints.Count - 1];
                    if (linePoints[0].IsNearXY(p2))
                    {
                        linePoints.RemoveAt(linePoints.Count - 1);
                    }

                    points.Add(linePoints);
                }
            }

            if (viewport != null)
            {
                // Back from transformed space. When paper revision is enabled but not active, each
                // point is replaced by Plane.Project with the origin, the base-plane normal and
                // the view normal.
                points.Rotate(viewport.TransformReverseMatrix);
                if (viewport.EnabledPointReviseOnPaper && !viewport.PointReviseOnPaper)
                {
                    var normal = viewport.Normal;
                    var bpNormal = viewport.BasePlaneNormal;

                    for (int i = 0; i < points.Count; i++)
                    {
                        Point pt = points[i];
                        Point result = Plane.Project(Point.Empty, bpNormal, pt, normal);
                        points[i] = result;
                    }
                }
            }

            GC.KeepAlive(this);
            return points;
        }

        /// <summary>
        /// 頂点のリストを作成
        /// </summary>
        protected PointArray CreateMultiPoints(List<TagSelectedLine> lineList, ValleLia.Drawing.Viewport viewport)
        {
            // Same without vertex types; since arc reduction needs vertexTypeList, lines marked
            // IsBezierToArc keep all their flattened points here.
            return CreateMultiPoints(lineList, viewport, null);
        }

        /// <summary>
        /// 交差点を取得
        /// </summary>
        protected List<double> GetCrossPointProjectInterpolaterXY(PointArray points1, bool line1Closed, PointArray points2, bool line2Closed, Viewport viewport, PointArray crossedPoints)
        {
            // Returns the sorted crossing parameters along points1 with points2. The extension
            // length is 1, or the debug panel's value when one exists, divided by the viewport's
            // TransformScale to match the transformed points CreateMultiPoints passes.
            double extensionLength = 1d;

            MultiPointsDebugPanel debugPanel = this.debugPanel;
            if (debugPanel != null)
                extensionLength = debugPanel.ExtensionLength;

            if (viewport != null)
                extensionLength /= viewport.TransformScale;

            List<double> interpolaters = new List<double>();
            double[] interp = points1.GetCrossPointProjectInterpolaterXY(line1Closed, points2, line2Closed, 1E-3, extensionLength);
            for (int i = 0; i < interp.Length; i++)
            {
                double ip = interp[i];
                // Exact duplicate parameters are skipped, as are parameters whose point is near a
                // stop point already used.
                if (interpolaters.Contains(ip))
                    continue;

                bool isRemove = false;
                Point tp = points1.LerpXY(line1Closed, ip);
                foreach (Point r in crossedPoints)
                    isRemove = isRemove || r.IsNearXY(tp);

                if (isRemove)
                    continue;

                interpolaters.Add(ip);
            }

            // Endpoints are appended after filtering and never skipped, so the list always holds
            // at least two entries, with the count telling callers how many crossings remain.
            interpolaters.Add(0);
            interpolaters.Add(1);
            interpolaters.Sort();
            GC.KeepAlive(this);
            return interpolaters;
        }

        /// <summary>
        /// デバック状態のパラメータが変わった場合の処理
        /// </summary>
        public virtual void OnMultiPointsDebugParamChanged()
        { }
    }
}
