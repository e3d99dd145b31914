/*
 * Part of Viewport that paints the viewport's own overlays and adjusts points that lie on its
 * range border. GetTriangleNearPointOnRange projects a point onto one edge of Range. It then uses
 * DividehollowEdgeType to group the rectangles in hollowEdgeList that touch Range, and
 * IsOnLineForRangeEdgeWithHollowEdges to test the outline polygons in
 * rangeEdgeWithHollowEdgeArray, so the point can slide onto a hollow rectangle's edge where one
 * overlaps. DrawClip, DrawGrid (through DrawGridLine) and DrawFloorLine draw into a
 * DrawingResource using Scale, view and toPaperMatrix, and negate Y when going from paper values
 * to drawing coordinates. GetSearchLine adds the same floor lines that DrawFloorLine paints, so
 * the two must keep the same rotate cases and signs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using ValleLia.Tools;
using ValleLia.Math;
using static ValleLia.Application;

using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Drawing
{
    // 図面の最終出力フォーマット
    public partial class Viewport : IDrawingSurface
    {
        /// <summary>
        /// Returns marginPoint projected onto edge rangeEdgeLineIndex of Range, moved onto an edge
        /// of a hollow rectangle when one lies along that edge. When no group touches the edge, or
        /// no group's rectangle covers the projection, the plain projection (guide) comes back
        /// unchanged.
        /// </summary>
        Point GetTriangleNearPointOnRange(int rangeEdgeLineIndex, Point marginPoint)
        {
            // line: 補正したい矩形図形の辺で、marginPointが乗っている
            Rectangle rec = new Rectangle(Range);
            Line line = rec.get_EdgeLine(rangeEdgeLineIndex);
            // guide is the fallback result: it is returned as is when nothing touches this edge,
            // and it is restored at the end when the move fails the side check.
            Point guide = line.ProjectXYOnSegment(marginPoint);

            // Only groups with a rectangle on Range's boundary matter here; groups wholly inside
            // Range or away from its border go to the other lists.
            var res = DividehollowEdgeType(Range, hollowEdgeList);
            if (res.IntersectWithEdgeList.Count == 0)
                return guide;

            // Maps 2→0, 1→3, 3→1 and every other index to 2, which for 0 to 3 is (i + 2) mod 4;
            // the result picks the edge used on the hollow rectangles and on Range below.
            int hollowEdgeLineIndex;
            if (rangeEdgeLineIndex == 2)
                hollowEdgeLineIndex = 0;
            else if (rangeEdgeLineIndex == 1)
                hollowEdgeLineIndex = 3;
            else if (rangeEdgeLineIndex == 3)
                hollowEdgeLineIndex = 1;
            else
                hollowEdgeLineIndex = 2;

            // 矩形図形の辺に重なっている塗りつぶし対象領域の塗りつぶし領域の辺を取る
            var target = guide;
            // Groups are tried in order, but the break at the end of this loop stops after the
            // first group that had a rectangle over guide.
            foreach (var indexList in res.IntersectWithEdgeList)
            {
                Line points = Line.Empty;

                // line: 補正したい矩形図形の辺で、target が乗っている
                foreach (var index in indexList)
                {
                    // Hollow rectangles are inflated by 0.001 on each side so that clipping a line
                    // lying exactly on their boundary still yields a segment.
                    var edge = new RectangleF(hollowEdgeList[index].X, hollowEdgeList[index].Y,
                        hollowEdgeList[index].Width, hollowEdgeList[index].Height);
                    edge.Inflate(0.001f, 0.001f);
                    Line low = default(Line);
                    // The first rectangle whose clip of line is non-empty and contains guide
                    // supplies points; the other rectangles in the group are not used for this
                    // step.
                    if (line.GetClipLineXY(edge, ref low) == false || low.IsOnLineXY(
                        guide) == false)
                        continue;
                    points = low;
                    break;
                }
                // A group with no rectangle covering guide is skipped, and the next group is
                // tried.
                if (points.IsEmpty)
                    continue;

                // low: line 上の直線のうち、target から近い位置の直線
                SortedList<double, List<RectangleF>> candidates = new SortedList<double, List<RectangleF>>();
                // 矩形図形の辺に重なっている塗りつぶし対象領域を取る
                foreach (var index in indexList)
                {
                    var range = hollowEdgeList[index];

                    Rectangle edges = new Rectangle(range);
                    var edge = edges.get_EdgeLine(hollowEdgeLineIndex);
                    // Both ends of points are projected onto the hollow rectangle's edge numbered
                    // hollowEdgeLineIndex, and GetCrossOverLine2 with that edge's ends gives the
                    // segment to measure; an empty result drops the rectangle.
                    var p0 = edge.ProjectXY(points.E);
                    Line low = Line.GetCrossOverLine2(edge.ProjectXY(points.S), p0, edge.S, edge.E);
                    if (low.IsEmpty)
                        continue;

                    var distance = low.DistanceXY(guide);
                    if (candidates.ContainsKey(distance) == false)
                        candidates.Add(distance, new List<RectangleF>());
                    candidates[distance].Add(range);
                }

                // low: line 上の直線のうち、target から近い位置の直線
                foreach (var distance in candidates.Keys)
                {
                    foreach (var range in candidates[distance])
                    {
                        var edges = new Rectangle(range);
                        // Rectangles where target is Outer or Inner are skipped, so only a target
                        // on the boundary (or another result value) can move. After a move, the
                        // next rectangle is tested with the new target.
                        var contains = edges.ContainsPlane(target);
                        if (contains == Rectangle.ContainsRes.Outer)
                            continue;
                        if (contains == Rectangle.ContainsRes.Inner)
                            continue;

                        // 塗りつぶし領域の辺のうち rangeEdgeLineIndex の辺にproj
                        // が乗っていて塗りつぶし領域と矩形のいずれかに含まれていない
                        // 場合targetを塗りつぶし領域にそわせる
                        var edge = edges.get_EdgeLine(hollowEdgeLineIndex);
                        var proj = edge.ProjectXYOnSegment(target);
                        // target moves to proj when proj lies on the edge away from its ends, when
                        // proj is on Range's boundary, or when target is on no side of the
                        // rangeEdgeWithHollowEdgeArray outlines.
                        if (edge.IsOnLineExclusionEdge(proj) || rec.ContainsPlane(proj) == Rectangle.ContainsRes.Line ||
                            IsOnLineForRangeEdgeWithHollowEdges(target) == false)
                            target = proj;
                    }
                }
                break;
            }

            // targetがlineからずれている場合は、lineにそわせる
            if (target.IsNear(guide) == false)
            {
                // p0 and p1 are the projections of target and guide onto Range's own edge numbered
                // hollowEdgeLineIndex; a target that already lies on that edge falls back to
                // guide.
                Line original = rec.get_EdgeLine(hollowEdgeLineIndex);
                Point p0 = original.ProjectXYOnSegment(target);
                Point p1 = original.ProjectXYOnSegment(guide);
                if (p0.IsNear(target) == false)
                {
                    // v1 and v0 run from guide and target to their projections on that edge, and
                    // their Point.Valvavan product decides the check below.
                    Point v1 = p1 - guide;
                    Point v0 = p0 - target;
                    var d = Point.Valvavan(v0, v1);
                    // A negative valvavan product means target and guide lie on opposite sides of that
                    // opposite edge, so the move is discarded.
                    if (d < 0)
                        target = guide;
                }
                else
                    target = guide;
            }

            return target;
        }
        /// <summary>
        /// Sorts the indices of rangeList by how each meets range. A group from
        /// GetIntersectsHollowEdgeList goes to IntersectWithEdgeList when any member gives Line
        /// against range, otherwise to ExceptWithEdgeList, and is dropped when every member is
        /// Inner. An index in no group becomes a one-item IntersectWithEdgeList entry for Line,
        /// goes to StandaloneIndexs for results other than Inner, and is dropped when Inner.
        /// </summary>
        static hollowEdgeTypeInfo DividehollowEdgeType(RectangleF range, List<RectangleF> rangeList)
        {
            hollowEdgeTypeInfo res = new hollowEdgeTypeInfo();
            res.IntersectWithEdgeList = new List<Int32Collection>();
            res.ExceptWithEdgeList = new List<Int32Collection>();
            res.StandaloneIndexs = new Int32Collection();

            var intervals = GetIntersectsHollowEdgeList(rangeList);

            Rectangle shape = new Rectangle(range);
            foreach (var interval in intervals)
            {
                // The scan stops at the first Line member, so a group with such a member always
                // has containCount below its Count. For example, a group of three with two Inner
                // members and then a Line member gives 2 < 3 and goes to IntersectWithEdgeList. A
                // group whose members are all Inner gives Count == containCount and is dropped,
                // and so is an empty group (0 == 0).
                int containCount = 0;
                bool sharePoint = false;
                foreach (var index in interval)
                {
                    RectangleF range2 = rangeList[index];
                    Rectangle shape2 = new Rectangle(range2);
                    var contains = shape.IntersectPlane(shape2, null);
                    if (contains == Rectangle.ContainsRes.Line)
                    {
                        sharePoint = true;
                        break;
                    }
                    if (contains == Rectangle.ContainsRes.Inner)
                        containCount++;
                }
                if (containCount != interval.Count)
                {
                    if (sharePoint)
                        res.IntersectWithEdgeList.Add(interval);
                    else
                        res.ExceptWithEdgeList.Add(interval);
                }
            }

            // This loop only handles indices that belong to none of the groups found above.
            int rangeCount = rangeList.Count;
            for (int i = 0; i < rangeCount; i++)
            {
                bool containRange = false;
                foreach (var item in intervals)
                {
                    if (item.Contains(i))
                        containRange = true;
                    if (containRange)
                        break;
                }
                if (containRange)
                    continue;

                RectangleF range2 = rangeList[i];
                Rectangle shape2 = new Rectangle(range2);
                var contains = shape.IntersectPlane(shape2, null);
                if (contains == Rectangle.ContainsRes.Line)
                {
                    Int32Collection indexs = new Int32Collection();
                    indexs.Add(i);
                    res.IntersectWithEdgeList.Add(indexs);
                }
                else if (contains != Rectangle.ContainsRes.Inner)
                    res.StandaloneIndexs.Add(i);
            }

            return res;
        }
        /// <summary>
        /// Returns true when point lies on any side of any polygon in rangeEdgeWithHollowEdgeArray,
        /// including the closing side from the last vertex back to the first; a null array or no
        /// match gives false.
        /// </summary>
        bool IsOnLineForRangeEdgeWithHollowEdges(Point point)
        {
            var rangeEdge = rangeEdgeWithHollowEdgeArray;
            if (rangeEdge != null)
            {
                foreach (Point2DArray polygon in rangeEdge)
                {
                    var count = polygon.Count;
                    int j;
                    for (int i = 0; i < count; i = j)
                    {
                        // k wraps to 0 at the last vertex, so a polygon of n points gives n sides;
                        // with a single point, its one side has both ends equal.
                        j = i + 1;
                        int k;
                        if (j < count)
                            k = j;
                        else
                            k = 0;
                        Point v0 = polygon[i];
                        Point v1 = polygon[k];
                        Line limit = new Line(v0, v1);
                        if (limit.IsOnLineXY(point))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets viewportBarPosition to the view name for the current direction and elevation. When
        /// GetViewName gives an empty string, it uses both angles after Calc.Round(…, 2) in the
        /// form direction°,elevation°. With the base angle enabled, direction 100 and
        /// pointReviseBaseAngle 30 are looked up as 70.
        /// </summary>
        void UpdateViewportBarPositionText()
        {
            var direction = view.Direction;
            var elevation = view.Elevation;
            if (enabledPointReviseBaseAngle)
                direction -= pointReviseBaseAngle;

            var viewName = Application.ViewSettings.GetViewName(direction, elevation);
            if (viewName == "")
            {
                direction = Calc.Round(direction, 2);
                elevation = Calc.Round(elevation, 2);
                viewportBarPosition = direction.ToString() + "°," + elevation.ToString() + "°";
            }
            else
                this.viewportBarPosition = viewName;
        }
        // ビューポートの枠
        protected bool DrawClip(DrawingResource drawingResource)
        {
            // Draws nothing and returns false for a viewport bar, a missing clip or a clip with no
            // boxes; true means boxes were drawn between BeginGdi and EndGdi.
            if (this.IsViewportBar)
                return false;

            ViewportClip clip = this.clip;
            if (clip == null)
                return false;
            var shapes = clip.GetBoxes();

            if (shapes.Count > 0)
            {
                drawingResource.BeginGdi();

                foreach (Box shape in shapes)
                {
                    PointArray p = shape.GetEdges();

                    Point t = default(Point);
                    // Each of the 8 corners goes through toPaperMatrix, is multiplied by Scale and
                    // has Y negated for drawing; p is overwritten in place with the results.
                    for (int i = 0; i < 8; i++)
                    {
                        Point p2 = p[i];
                        p2.op_MultiplicationAssignment(toPaperMatrix);
                        t = p2 * Scale;
                        t.Y = -t.Y;
                        p[i] = t;
                    }

                    // Corners 0–3 and 4–7 form two quadrilaterals, closed by 0-1, 2-3, 4-5, 6-7
                    // and then 1-2, 3-0, 5-6, 7-4, all in the ViewportClip colour at width 2.
                    drawingResource.GdiGraphics.DrawLine((PointF)p[0], (PointF)p[1], Application.SystemColors.ViewportClip,
                        2);
                    drawingResource.GdiGraphics.DrawLine((PointF)p[2], (PointF)p[3], Application.SystemColors.ViewportClip,
                        2);
                    drawingResource.GdiGraphics.DrawLine((PointF)p[4], (PointF)p[5], Application.SystemColors.ViewportClip,
                        2);
                    drawingResource.GdiGraphics.DrawLine((PointF)p[6], (PointF)p[7], Application.SystemColors.ViewportClip,
                        2);

                    drawingResource.GdiGraphics.DrawLine((PointF)p[1], (PointF)p[2], Application.SystemColors.ViewportClip,
                        2);
                    drawingResource.GdiGraphics.DrawLine((PointF)p[3], (PointF)p[0], Application.SystemColors.ViewportClip,
                        2);
                    drawingResource.GdiGraphics.DrawLine((PointF)p[5], (PointF)p[6], Application.SystemColors.ViewportClip,
                        2);
                    drawingResource.GdiGraphics.DrawLine((PointF)p[7], (PointF)p[4], Application.SystemColors.ViewportClip,
                        2);

                    // With positive Depth, the connectors 0-4, 1-5, 2-6 and 3-7 complete the box;
                    // otherwise lines along the normal are drawn through corners 0–3 instead.
                    if (shape.Depth > 0)
                    {
                        drawingResource.GdiGraphics.DrawLine((PointF)p[0], (PointF)p[4], Application.SystemColors.ViewportClip,
                            2);
                        drawingResource.GdiGraphics.DrawLine((PointF)p[1], (PointF)p[5], Application.SystemColors.ViewportClip,
                            2);
                        drawingResource.GdiGraphics.DrawLine((PointF)p[2], (PointF)p[6], Application.SystemColors.ViewportClip,
                            2);
                        drawingResource.GdiGraphics.DrawLine((PointF)p[3], (PointF)p[7], Application.SystemColors.ViewportClip,
                            2);
                    }
                    else
                    {
                        // normal gets toPaperMatrix and the Y flip like the corners, but not
                        // Scale, and is passed as the direction to DrawXline; when it is near zero
                        // in XY, no extra lines are drawn.
                        Point normal = shape.Normal;
                        normal.op_MultiplicationAssignment(toPaperMatrix);
                        var normal2 = normal;
                        normal2.Y = -normal2.Y;

                        if (normal2.IsNearXY() == false)
                        {
                            drawingResource.GdiGraphics.DrawXline((PointF)p[0], (PointF)normal2,
                                Application.SystemColors.ViewportClip, 2);
                            drawingResource.GdiGraphics.DrawXline((PointF)p[1], (PointF)normal2,
                                Application.SystemColors.ViewportClip, 2);
                            drawingResource.GdiGraphics.DrawXline((PointF)p[2], (PointF)normal2,
                                Application.SystemColors.ViewportClip, 2);
                            drawingResource.GdiGraphics.DrawXline((PointF)p[3], (PointF)normal2,
                                Application.SystemColors.ViewportClip, 2);
                        }
                    }
                }
                drawingResource.EndGdi();
                return true;
            }
            return false;
        }
        // グリッド
        protected void DrawGrid(DrawingResource drawingResource)
        {
            // The pitch chosen for drawingResource.Scale becomes two paper vectors along the view
            // plane's X and Y. Z is cleared so that only their XY length counts, and no grid is
            // drawn when either length is zero.
            double gridPitch = GetGridPitch(drawingResource.Scale);
            Point pitch1 = this.BasePlaneVectorOnPaper * (Scale * gridPitch); // ビュー面のX方向に拡張したベクトル
            Point pitch2 = this.BasePlaneYVectorOnPaper * (Scale * gridPitch); // ビュー面のY方向に拡張したベクトル
            pitch1.Z = 0;
            pitch2.Z = 0;
            if (pitch1.LengthXY() > 0 && pitch2.LengthXY() > 0)
            {
                RectangleF rec = drawingResource.RectangleToWindowF(this.Range);
                var ori = this.PointToPaper(this.GridOrigin);
                PointF gridOrigin = drawingResource.PointToWindowF((PointF)ori);
                // rec is Range in window coordinates cut to the resource's Bounds, so the lines
                // cover only the visible part.
                rec.Intersect(drawingResource.Bounds);

                // The transform is reset so that DrawGridLine works in window units; the saved
                // state and SmoothingMode are put back before returning.
                GraphicsState saveState = drawingResource.Graphics.Save();
                drawingResource.Graphics.ResetTransform();
                // d1 and d2 come from Line.Distance on the two pitch vectors and are multiplied by
                // scale into window units. DrawGridLine takes them as the perpendicular spacing
                // between lines running along pitch1 and pitch2 respectively.
                var d1 = Line.Distance(Point.Empty, pitch1, pitch2);
                var d2 = Line.Distance(Point.Empty, pitch2, pitch1);
                var scale = drawingResource.Scale;
                d1 = scale * d1;
                d2 = scale * d2;

                var mode = drawingResource.Graphics.SmoothingMode;
                drawingResource.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                // A positive spacing is needed because DrawGridLine steps by a multiple of it, and
                // a zero step would never end its loops.
                if (d1 > 0)
                {
                    var angle = Angle.ReviseHalf(pitch1.AngleXY());
                    DrawGridLine(drawingResource.Graphics, rec, gridOrigin, angle, d1);
                }
                if (d2 > 0)
                {
                    var angle = Angle.ReviseHalf(pitch2.AngleXY());
                    DrawGridLine(drawingResource.Graphics, rec, gridOrigin, angle, d2);
                }
                drawingResource.Graphics.SmoothingMode = mode;
                drawingResource.Graphics.Restore(saveState);
                // GC.KeepAlive(this) keeps the viewport reachable until the drawing calls are
                // done.
                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Draws one family of parallel lines across range at angle degrees, placed relative to
        /// origin and pitch apart perpendicular to the lines. Lines steeper than 45° step along X
        /// by pitch/sin(angle); flatter ones step along Y by pitch/cos(angle). Each loop runs until
        /// the line's far end passes the opposite side of range.
        /// </summary>
        protected void DrawGridLine(Graphics graphics, RectangleF range, PointF origin, double angle, double pitch)
        {
            Pen pen = new Pen(Application.SystemColors.ViewportGrid);
            if (angle > 45)
            {
                // ai is the X shift per unit of Y along a line. x02 is where the line through
                // origin meets the top of range, and Calc.Revise with pitchX sets x0 from range.X
                // relative to x02. With angle 60 and pitch 10, pitchX ≈ 11.55 and ai ≈ 0.577, so a
                // range 100 tall shifts each line by about 57.7 between top and bottom.
                double pitchX = pitch / System.Math.Sin(Angle.ToRadian(angle));
                double ai = System.Math.Tan(Angle.ToRadian(90 - angle));

                double x02 = origin.X - (range.Y - origin.Y) * ai;
                double x0 = Calc.Revise(range.X - x02, pitchX) + x02;
                double x1 = x0 - range.Height * ai;
                double y = range.Y + range.Height;
                while (x1 < range.X + range.Width)
                {
                    // Each line runs from its top point (x0, range.Y) to its bottom point (x1, y),
                    // and both ends advance by pitchX together.
                    graphics.DrawLine(pen, (float)x0, (float)range.Y, (float)x1, (float)y);
                    x0 += pitchX;
                    x1 += pitchX;
                }
            }
            else if (angle < -45)
            {
                // Below −45 the same stepping is mirrored: x02 is measured on the bottom edge, and
                // each line runs from (x1, top) to (x0, bottom).
                double pitchX = pitch / System.Math.Sin(Angle.ToRadian(-angle));
                double ai = System.Math.Tan(Angle.ToRadian(angle + 90));

                var y = range.Y + range.Height;
                var x02 = origin.X + (y - origin.Y) * ai;
                var x0 = Calc.Revise(range.X - x02, pitchX) + x02;
                var x1 = x0 - range.Height * ai;
                var y2 = range.Y;
                while (x1 < range.X + range.Width)
                {
                    graphics.DrawLine(pen, (float)x1, (float)y2, (float)x0, (float)y);
                    x1 += pitchX;
                    x0 += pitchX;
                }
            }
            else if (angle < 0)
            {
                // From just below 0 down to −45 inclusive, lines step along Y by pitch/cos. y02 is
                // measured at the right edge, and each line runs from the left (x2, y1) to the
                // right (x, y0).
                var angle2 = -angle;
                double pitchX = pitch / System.Math.Cos(Angle.ToRadian(angle2));
                var ai = System.Math.Tan(Angle.ToRadian(angle2));

                var x = range.X + range.Width;
                var y02 = origin.Y + (x - origin.X) * ai;
                var y0 = Calc.Revise(range.Y - y02, pitchX) + y02;
                var y1 = y0 - range.Width * ai;
                var x2 = range.X;
                while (y1 < range.Y + range.Height)
                {
                    graphics.DrawLine(pen, (float)x2, (float)y1, (float)x, (float)y0);
                    y1 += pitchX;
                    y0 += pitchX;
                }
            }
            else
            {
                // Angles from 0 up to exactly 45 land here, with y02 measured at the left edge. At
                // angle 0, ai is 0, so y1 equals y0 and the lines are horizontal with a step equal
                // to pitch.
                double pitchX = pitch / System.Math.Cos(Angle.ToRadian(angle));
                var ai = System.Math.Tan(Angle.ToRadian(angle));

                var y02 = origin.Y - (range.X - origin.X) * ai;
                var y0 = Calc.Revise(range.Y - y02, pitchX) + y02;
                var y1 = y0 - range.Width * ai;
                var x = range.X + range.Width;
                var x2 = range.X;
                while (y1 < range.Y + range.Height)
                {
                    graphics.DrawLine(pen, (float)x2, (float)y0, (float)x, (float)y1);
                    y0 += pitchX;
                    y1 += pitchX;
                }
            }
            pen.Dispose();
            GC.KeepAlive(this);
        }
        // フロア高さ線
        protected void DrawFloorLine(DrawingResource drawingResource, Document document)
        {
            if (CanDrawFloorHeightLine)
            {
                Pen pen = new Pen(Application.SystemColors.FloorHeightLine, (float)(1 / drawingResource.Scale));

                // Only rotate values 0, 180, −90 and 90 draw lines; for any other value the pen is
                // still created and disposed, but nothing is drawn.
                RectangleF range = this.DrawRange;
                var rotate = view.Rotate;
                if (rotate == 0)
                {
                    foreach (FloorHeightSetting.FloorData item in document.FloorHeightSetting)
                    {
                        if (IsVisibleFloorLine(item))
                        {
                            // Y is negated for drawing: Height 3 with Scale 100 gives h = 300 and
                            // a horizontal line at y = −300 across the DrawRange width.
                            float h = (float)(item.Height * this.Scale);
                            var y0 = -h;
                            DrawClippedLine(drawingResource.Graphics, pen, range.X, y0,
                                (float)(range.Width + range.X), y0);
                        }
                    }
                }
                else if (rotate == 180)
                {
                    foreach (FloorHeightSetting.FloorData item in document.FloorHeightSetting)
                    {
                        if (IsVisibleFloorLine(item))
                        {
                            // At 180 the sign flips twice, so the same floor lands at y = +300.
                            float h = -(float)(item.Height * this.Scale);
                            var y = -h;
                            DrawClippedLine(drawingResource.Graphics, pen, range.X, y,
                                (float)(range.Width + range.X), y);
                        }
                    }
                }
                else if (rotate == -90)
                {
                    foreach (FloorHeightSetting.FloorData item in document.FloorHeightSetting)
                    {
                        if (IsVisibleFloorLine(item))
                        {
                            // Rotated views draw vertical lines at x = Height × Scale for −90, or
                            // its negative for 90, spanning DrawRange's Y extent negated into
                            // drawing Y.
                            float x = (float)(item.Height * this.Scale);
                            var y0 = -(float)(range.Height + range.Y);
                            var y = -range.Y;
                            DrawClippedLine(drawingResource.Graphics, pen, x, y, x, y0);
                        }
                    }
                }
                else if (rotate == 90)
                {
                    foreach (FloorHeightSetting.FloorData item in document.FloorHeightSetting)
                    {
                        if (IsVisibleFloorLine(item))
                        {
                            float x = -(float)(item.Height * this.Scale);
                            var y0 = -(float)(range.Height + range.Y);
                            var y = -range.Y;
                            DrawClippedLine(drawingResource.Graphics, pen, x, y, x, y0);
                        }
                    }
                }

                pen.Dispose();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Adds the lines the viewport draws of its own, the floor height lines (as DrawFloorLine
        /// places them, in search coordinates with Y up), cut to the search's ranges.
        /// </summary>
        public void GetSearchLine(SearchPoints searchPoints, Document document)
        {
            // Each line is given as a point on it and the axis it runs along, with the same rotate
            // cases and signs as DrawFloorLine but without its Y negation; other rotate values add
            // nothing.
            if (CanDrawFloorHeightLine)
            {
                var rotate = view.Rotate;
                foreach (FloorHeightSetting.FloorData item in document.FloorHeightSetting)
                {
                    float h = (float)(item.Height * this.Scale);
                    if (!IsVisibleFloorLine(item))
                    {
                        continue;
                    }
                    if (rotate == 0 || rotate == 180)
                    {
                        searchPoints.AddDrawLine(new System.Drawing.PointF(0f, rotate == 0 ? h : -h), new System.Drawing.PointF(1f, 0f), true, this);
                    }
                    else if (rotate == -90 || rotate == 90)
                    {
                        searchPoints.AddDrawLine(new System.Drawing.PointF(rotate == -90 ? h : -h, 0f), new System.Drawing.PointF(0f, 1f), true, this);
                    }
                }
            }
        }
    }
}
