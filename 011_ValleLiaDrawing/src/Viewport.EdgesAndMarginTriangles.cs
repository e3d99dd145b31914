/*
 * Draws the viewport's hollow-edge outlines and its margin triangles, and moves window-space
 * rectangles off hollow areas. Outlines come from point arrays such as hollowEdgeArray and
 * rangeEdgeWithHollowEdgeArray. They are converted to window coordinates through a DrawingPanel
 * when one is given, then drawn either as whole polygons or segment by segment against a rectangle
 * whose sides can each be suppressed. The two AvoidHollowRects overloads repeat passes over
 * hollowEdgeList, shifting or shrinking a rectangle until no area overlaps it, and return
 * Rectangle.Empty once it leaves Range. DrawMarginTriangleToTriangle builds two triangles with
 * GetTriangleWithMarginLine and draws the line between their base points. It then fills each
 * triangle with a brush from CreateMarginTriangleBrush, inside a clip widened by
 * SetDrawableMarginTriangle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Drawing;
using static ValleLia.Application;
using System.Runtime;
using Point = ValleLia.Math.Point;
using Rectangle = System.Drawing.Rectangle;
using Matrix = ValleLia.Math.Matrix;
using PointF = System.Drawing.PointF;

namespace ValleLia.Drawing
{
    /// <summary>
    /// ビューポートクラス
    /// </summary>
    public partial class Viewport : IDrawingSurface
    {
        /// <summary>
        /// グリッド枠線を描画する
        /// </summary>
        /// <param name="graphics">Graphics</param>
        /// <param name="drawingPanel">DrawingPanel</param>
        /// <param name="pen">Pen</param>
        /// <param name="boundsF">RectangleF</param>
        /// <param name="topEdge">topEdge</param>
        /// <param name="leftEdge">leftEdge</param>
        /// <param name="rightEdge">rightEdge</param>
        /// <param name="bottomEdge">bottomEdge</param>
        /// <param name="edgesArray">Point2DArrayArray</param>
        private void DrawHollowEdges(Graphics graphics, DrawingPanel drawingPanel, Pen pen, RectangleF boundsF, bool topEdge, bool leftEdge, bool rightEdge, bool bottomEdge, Point2DArrayArray edgesArray)
        {
            // Segment-by-segment variant: every point is brought into bounds, and each segment of
            // the closed outline is clipped to the Graphics clip. Segments lying on a side whose
            // flag is false are skipped, so sides of bounds that are only clip borders are not
            // drawn.
            var bounds = new ValleLia.Math.Rectangle(boundsF);
            bounds.GetEdgePoint2DArray();
            foreach (Point2DArray edgeArray in edgesArray)
            {
                var keepArray = new Point2DArray();
                foreach (Point2D point in edgeArray)
                {
                    // With a null drawingPanel, as the thumbnail caller passes, the point is used
                    // as it is; otherwise it is converted to window coordinates before the bounds
                    // test.
                    var rep = point;
                    if (drawingPanel != null)
                    {
                        rep = new Point2D(drawingPanel.PointToWindowF((PointF)point));
                    }
                    // Points on or inside bounds are kept unchanged; any other result is replaced
                    // by bounds.Project of the point, so outside parts of the outline are pulled
                    // onto bounds.
                    var res = bounds.ContainsPlane((Point)rep);
                    switch (res)
                    {
                        case ValleLia.Math.Rectangle.ContainsRes.On:
                        case ValleLia.Math.Rectangle.ContainsRes.Inside:
                            keepArray.Add(rep);
                            break;
                        default:
                            var p = (Point)rep;
                            var np = bounds.Project(p);
                            keepArray.Add((PointF)np);
                            break;
                    }
                }
                // Each point is paired with the next and the last with the first, closing the
                // outline: with 3 points the segments are 0-1, 1-2 and 2-0. A single point pairs
                // with itself.
                var length = keepArray.Count;
                for (var i = 0; i < length; ++i)
                {
                    var fi = (i + 1 >= length) ? 0 : i + 1;
                    var fa = (PointF)keepArray[i];
                    var to = (PointF)keepArray[fi];
                    var nto = (PointF)keepArray[fi];
                    var nfa = (PointF)keepArray[i];
                    // fa and to receive the part of the segment inside graphics.ClipBounds, while
                    // nfa and nto keep the unclipped ends; a segment wholly outside the clip is
                    // skipped.
                    if (!Calc.GetClipLine(graphics.ClipBounds, nfa, nto, ref fa, ref to)) continue;
                    // Ends are rounded to whole pixels so the side test and DrawLine use the same
                    // integer coordinates.
                    var nfapt = System.Drawing.Point.Round(fa);
                    var ntopt = System.Drawing.Point.Round(to);
                    var snfa = new Point2D(nfapt.X, nfapt.Y);
                    var snto = new Point2D(ntopt.X, ntopt.Y);
                    var sp1 = (Point)snto;
                    var sp0 = (Point)snfa;
                    // A segment crossing over a side of bounds is drawn only when that side's flag
                    // is set: edges 2 and 3 use topEdge, 1 and 2 leftEdge, 3 and 0 rightEdge, 0
                    // and 1 bottomEdge. The tests run in that order, so the first match decides,
                    // and segments matching no side are always drawn.
                    if (Line.IsCrossOverLine(bounds.get_Edge(2), bounds.get_Edge(3), sp0, sp1))
                    {
                        if (!topEdge) continue;
                    }
                    else if (Line.IsCrossOverLine(bounds.get_Edge(1), bounds.get_Edge(2), sp0, sp1))
                    {
                        if (!leftEdge) continue;
                    }
                    else if (Line.IsCrossOverLine(bounds.get_Edge(3), bounds.get_Edge(0), sp0, sp1))
                    {
                        if (!rightEdge) continue;
                    }
                    else if (Line.IsCrossOverLine(bounds.get_Edge(0), bounds.get_Edge(1), sp0, sp1))
                    {
                        if (!bottomEdge) continue;
                    }
                    graphics.DrawLine(pen, nfapt, ntopt);
                }
            }
            // Keeps this viewport reachable until drawing is finished; the other methods end the
            // same way.
            GC.KeepAlive(this);
        }
        /// <summary>
        /// グリッド枠線を描画する
        /// </summary>
        /// <param name="graphics">Graphics</param>
        /// <param name="drawingPanel">DrawingPanel</param>
        /// <param name="pen">Pen</param>
        /// <param name="edgesArray">Point2DArrayArray</param>
        private void DrawHollowEdges(Graphics graphics, DrawingPanel drawingPanel, Pen pen, Point2DArrayArray edgesArray)
        {
            // Whole-polygon variant with no clipping: each outline is converted to window
            // coordinates when drawingPanel is given, and DrawPolygon draws it closed.
            foreach (Point2DArray edgeArray in edgesArray)
            {
                var keepArray = new Point2DArray();
                foreach (Point2D point in edgeArray)
                {
                    if (drawingPanel != null)
                    {
                        var rep = drawingPanel.PointToWindowF((PointF)point);
                        keepArray.Add(rep);
                    }
                    else
                    {
                        keepArray.Add(point);
                    }
                }
                var pt = Array.ConvertAll(keepArray.ToPointFArray(), p => (System.Drawing.PointF)p);
                // Outlines with fewer than two points are skipped, so empty or single-point arrays
                // draw nothing.
                if (pt.Length >= 2)
                {
                    graphics.DrawPolygon(pen, pt);
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 中空矩形を避ける
        /// </summary>
        /// <param name="drawingPanel">DrawingPanel</param>
        /// <param name="bounds">Rectangle</param>
        /// <param name="isToUpper">上から下に伸びる</param>
        /// <returns>無ければRectangle.Empty、あればbounds</returns>
        private Rectangle AvoidHollowRects(DrawingPanel drawingPanel, Rectangle bounds, bool isToUpper)
        {
            // Passes over hollowEdgeList repeat until one moves nothing, because moving bounds off
            // one area can push it onto an area already checked.
            var isModify = true;
            while (isModify)
            {
                isModify = false;
                foreach (var area in this.hollowEdgeList)
                {
                    // Hollow areas are stored in panel coordinates and compared in window
                    // coordinates.
                    var rc = drawingPanel.RectangleToWindow(area);
                    if (rc.IntersectsWith(bounds))
                    {
                        // First try sliding bounds left so its right side lands on the area's left
                        // side. For example, bounds spanning X 100 to 150 against an area starting
                        // at 120 gives width 30 and a candidate spanning 70 to 120. The slide is
                        // kept only if ContainsRangeByWindow accepts the candidate.
                        var width = bounds.Right - rc.Left;
                        var temp = bounds;
                        temp.Offset(-width, 0);
                        if (ContainsRangeByWindow(drawingPanel, temp))
                        {
                            bounds = temp;
                        }
                        else
                        {
                            // Otherwise move vertically. With isToUpper the bottom is put on the
                            // area's top, which is a negative offset when they overlap; without
                            // it, the top is put on the area's bottom.
                            int height;
                            if (isToUpper)
                            {
                                height = rc.Top - bounds.Bottom;
                            }
                            else
                            {
                                height = rc.Bottom - bounds.Top;
                            }
                            bounds.Offset(0, height);

                            // When the moved rectangle no longer touches the range, no place is
                            // left and Rectangle.Empty is returned.
                            if (!IntersectsRangeByWindow(drawingPanel, bounds))
                            {
                                return Rectangle.Empty;
                            }
                        }
                        isModify = true;
                    }
                }
            }
            return bounds;
        }
        /// <summary>
        /// 中空矩形を避ける
        /// </summary>
        /// <param name="drawingPanel">DrawingPanel</param>
        /// <param name="bounds">Rectangle</param>
        /// <param name="isMenu">メニュー移動チェック</param>
        /// <param name="wkX">wkX</param>
        /// <returns></returns>
        private Rectangle AvoidHollowRects(DrawingPanel drawingPanel, Rectangle bounds, bool isMenu, int wkX)
        {
            // Works like the other overload, but may shrink the rectangle or move it right as well
            // as down. après is the working rectangle. localWkX starts at wkX and, in menu mode,
            // advances when après moves right.
            Rectangle après = bounds;
            int localWkX = wkX;
            while (true)
            {
                bool isModify = false;
                foreach (var area in this.hollowEdgeList)
                {
                    // bits is the rectangle actually tested against each area. In menu mode its
                    // left side is pulled back to localWkX, so the span from localWkX is kept
                    // clear too; otherwise it is widened on the right by the DPI-scaled 28 units.
                    var bits = après;
                    if (isMenu)
                    {
                        bits.X = localWkX;
                        bits.Width = après.Right - localWkX;
                    }
                    else
                    {
                        bits.Width += Application.DpiHelper.ToDevice(28);
                    }
                    var rc = drawingPanel.RectangleToWindow(area);
                    if (rc.IntersectsWith(bits))
                    {
                        isModify = true;
                        var intersectRc = Rectangle.Intersect(rc, bits);
                        // When the area starts right of bits' left side, first try giving up the
                        // overlapping right part, width = bits.Right - rc.Left. Menu mode slides
                        // après left by it if more than the 28-unit margin of bits would remain;
                        // the other mode shrinks après by it if some width remains. Example with
                        // ToDevice(28) at 28: après at X 0, width 100, gives bits width 128; an
                        // area starting at 90 gives width 38, and après shrinks to 62.
                        if (intersectRc.Left != bits.Left)
                        {
                            var width = bits.Right - rc.Left;
                            if (isMenu)
                            {
                                if (bits.Width - Application.DpiHelper.ToDevice(28) > width)
                                {
                                    après.Offset(-width, 0);
                                    continue;
                                }
                            }
                            else
                            {
                                if (après.Width - width > 0)
                                {
                                    après.Width -= width;
                                    continue;
                                }
                            }
                        }
                        {
                            // Otherwise move right past the area: width is the distance from bits'
                            // left side to the area's right side. Before that, après and bits
                            // return to the original width, and in menu mode après.X is set
                            // titleSize.Width past localWkX.
                            var width = rc.Right - bits.Left;
                            après.Width = bounds.Width;
                            bits.Width = bounds.Width;

                            if (isMenu)
                            {
                                après.X = titleSize.Width + localWkX;
                                bits.Width = après.Right - localWkX;
                            }
                            else
                            {
                                bits.Width += Application.DpiHelper.ToDevice(28);
                            }
                            var offsetbits = bits;
                            offsetbits.Offset(width, 0);

                            // If the shifted test rectangle still fits the range, après takes the
                            // shift, with localWkX in menu mode, and the scan goes on to the next
                            // area.
                            if (ContainsRangeByWindow(drawingPanel, offsetbits))
                            {
                                if (isMenu)
                                {
                                    localWkX += width;
                                }
                                après.Offset(width, 0);
                                continue;
                            }
                            // Otherwise measure how far the shifted rectangle overruns the range's
                            // right side. The range is in window coordinates and limited to the
                            // client area unless the panel is in capture mode.
                            var localClientRectangle = drawingPanel.ClientRectangle;
                            var rangeRc = drawingPanel.RectangleToWindow(Range);
                            if (!drawingPanel.CaptureMode)
                            {
                                rangeRc.Intersect(localClientRectangle);
                            }
                            var overWidth = offsetbits.Right - rangeRc.Right;
                            // A partial overrun is absorbed when enough room is left: menu mode
                            // pins après 28 scaled units left of the range's right side, and the
                            // other mode moves right and drops the overrun width.
                            if (isMenu)
                            {
                                if (bits.Width - overWidth > Application.DpiHelper.ToDevice(28))
                                {
                                    localWkX += width;
                                    après.X = rangeRc.Right - Application.DpiHelper.ToDevice(28);
                                    continue;
                                }
                            }
                            else
                            {
                                if (après.Width > overWidth)
                                {
                                    après.Offset(width, 0);
                                    après.Width -= overWidth;
                                    continue;
                                }
                            }
                            // When nothing horizontal works, après moves down so its top meets the
                            // area's bottom and takes back its original X, width and wkX;
                            // Rectangle.Empty is returned if that leaves the range.
                            var height = rc.Bottom - après.Top;
                            après.Offset(0, height);
                            localWkX = wkX;
                            après.X = bounds.X;
                            après.Width = bounds.Width;

                            if (!IntersectsRangeByWindow(drawingPanel, après))
                            {
                                return Rectangle.Empty;
                            }
                        }
                    }
                }
                // Every overlap found sets isModify, so the loop ends only after a pass in which
                // no area intersects the test rectangle.
                if (isModify == false)
                {
                    break;
                }
            }
            return après;
        }
        /// <summary>
        /// サムネールにビューポート上のエッジを描画する
        /// </summary>
        /// <param name="drawingResource">DrawingResource</param>
        private void DrawEdgesOnThumbnail(DrawingResource drawingResource)
        {
            // The state is saved and Y is flipped so the thumbnail's points, passed with no
            // DrawingPanel, are drawn as they are; Restore at the end undoes the flip.
            var graphicsState = drawingResource.Graphics.Save();
            drawingResource.Graphics.ScaleTransform(1, -1);
            var hollowColor = Application.SystemColors.ViewportFrame;
            using (var pen = new Pen(hollowColor))
            {
                var localClipBounds = drawingResource.Graphics.ClipBounds;
                // When the clip holds all of Range, whole polygons are drawn, and
                // rangeEdgeWithHollowEdgeArray replaces the plain Range rectangle when it has
                // outlines.
                if (localClipBounds.Contains(Range))
                {
                    DrawHollowEdges(drawingResource.Graphics, null, pen, hollowEdgeArray);
                    if (rangeEdgeWithHollowEdgeArray != null && rangeEdgeWithHollowEdgeArray.Count != 0)
                    {
                        DrawHollowEdges(drawingResource.Graphics, null, pen, rangeEdgeWithHollowEdgeArray);
                    }
                    else
                    {
                        drawingResource.Graphics.DrawRectangle(pen, Range.X, Range.Y, Range.Width, Range.Height);
                    }
                }
                else
                {
                    // Otherwise only the visible part of Range, rounded to whole units, is drawn.
                    // Each flag tells by near-equality whether that side of Range lies inside the
                    // clip; sides cut by the clip are left undrawn, both in the outlines and in
                    // the fallback rectangle.
                    var cliptRange = RectangleF.Intersect(Range, localClipBounds);
                    var drawRc = (RectangleF)Rectangle.Round(cliptRange);
                    var leftOn = Calc.IsNearValue(cliptRange.Left, Range.Left);
                    var rightOn = Calc.IsNearValue(cliptRange.Right, Range.Right);
                    var topOn = Calc.IsNearValue(cliptRange.Top, Range.Top);
                    var bottomOn = Calc.IsNearValue(cliptRange.Bottom, Range.Bottom);
                    DrawHollowEdges(drawingResource.Graphics, null, pen, drawRc, topOn, leftOn, rightOn, bottomOn, hollowEdgeArray);
                    if (rangeEdgeWithHollowEdgeArray != null && rangeEdgeWithHollowEdgeArray.Count != 0)
                    {
                        DrawHollowEdges(drawingResource.Graphics, null, pen, drawRc, topOn, leftOn, rightOn, bottomOn, rangeEdgeWithHollowEdgeArray);
                    }
                    else
                    {
                        if (topOn)
                        {
                            drawingResource.Graphics.DrawLine(pen, drawRc.Left, drawRc.Top, drawRc.Right, drawRc.Top);
                        }
                        if (leftOn)
                        {
                            drawingResource.Graphics.DrawLine(pen, drawRc.Left, drawRc.Top, drawRc.Left, drawRc.Bottom);
                        }
                        if (rightOn)
                        {
                            drawingResource.Graphics.DrawLine(pen, drawRc.Right, drawRc.Top, drawRc.Right, drawRc.Bottom);
                        }
                        if (bottomOn)
                        {
                            drawingResource.Graphics.DrawLine(pen, drawRc.Left, drawRc.Bottom, drawRc.Right, drawRc.Bottom);
                        }
                    }
                }
                drawingResource.Graphics.Restore(graphicsState);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 余白領域三角から三角へ結ぶ線を描画する
        /// </summary>
        /// <param name="graphics">Graphics</param>
        /// <param name="drawingPanel">DrawingPanel</param>
        /// <param name="pen">Pen</param>
        /// <param name="range">RectangleF</param>
        /// <param name="sflag">余白を描く始点フラグ</param>
        /// <param name="eflag">余白を描く終点フラグ</param>
        private void DrawMarginTriangleToTriangle(Graphics graphics, DrawingPanel drawingPanel, Pen pen, RectangleF range, HotButtonFlags sflag, HotButtonFlags eflag)
        {
            // Both triangles are built in window coordinates, and the connecting line runs between
            // their base points.
            var sTri = GetTriangleWithMarginLine(drawingPanel, sflag);
            var eTri = GetTriangleWithMarginLine(drawingPanel, eflag);
            var spt = sTri.BasePoint;
            var ept = eTri.BasePoint;
            var rangeF = drawingPanel.RectangleToWindowF(this.Range);
            bool isDrawS = true, isDrawE = true;
            var pltRange = graphics.ClipBounds;
            // When the clip shows only part of the range, the line is clipped, and a triangle
            // whose base point no longer lies on the visible line is left out.
            if (pltRange.Contains(rangeF) == false)
            {
                var liteRange = rangeF;
                liteRange.Intersect(pltRange);
                // Each flag is true when that side of the range is visible rather than cut by the
                // clip.
                var clipLeftOn = Calc.IsNearValue(liteRange.Left, rangeF.Left);
                var clipRightOn = Calc.IsNearValue(liteRange.Right, rangeF.Right);
                var clipTopOn = Calc.IsNearValue(liteRange.Top, rangeF.Top);
                var clipBottomOn = Calc.IsNearValue(liteRange.Bottom, rangeF.Bottom);
                var sTriRect = sTri.GetBoundingRectangleF();
                var eTriRect = eTri.GetBoundingRectangleF();
                var triUnion = RectangleF.Union(sTriRect, eTriRect);
                // Nothing is drawn when neither triangle's bounding box touches the visible range.
                if (liteRange.IntersectsWith(triUnion) == false)
                {
                    GC.KeepAlive(this);
                    return;
                }
                // The clip box is widened so triangles just outside the range still count. On
                // visible sides it grows by the scaled TriangleToViewEdge, the same distance
                // GetTriangleWithMarginLine offsets the triangles by. On cut sides it grows by the
                // triangles' width for left and right, only if their union is taller than wide,
                // and by their height for top and bottom, only if it is wider than tall.
                var prominenceEdge = (float)Application.DpiHelper.ToDevice(TriangleToViewEdge);
                var expandtRange = liteRange;
                if (clipLeftOn)
                {
                    expandtRange.X -= prominenceEdge;
                    expandtRange.Width += prominenceEdge;
                }
                else
                {
                    if (triUnion.Height > triUnion.Width)
                    {
                        expandtRange.X -= triUnion.Width;
                        expandtRange.Width += triUnion.Width;
                    }
                }
                if (clipRightOn)
                {
                    expandtRange.Width += prominenceEdge;
                }
                else
                {
                    if (triUnion.Height > triUnion.Width)
                    {
                        expandtRange.Width += triUnion.Width;
                    }
                }
                if (clipTopOn)
                {
                    expandtRange.Y -= prominenceEdge;
                    expandtRange.Height += prominenceEdge;
                }
                else
                {
                    if (triUnion.Width > triUnion.Height)
                    {
                        expandtRange.Y -= triUnion.Height;
                        expandtRange.Height += triUnion.Height;
                    }
                }
                if (clipBottomOn)
                {
                    expandtRange.Height += prominenceEdge;
                }
                else
                {
                    if (triUnion.Width > triUnion.Height)
                    {
                        expandtRange.Height += triUnion.Height;
                    }
                }
                var sPt = (PointF)spt;
                var ePt = (PointF)ept;
                // sPt and ePt receive the clipped ends; a line wholly outside the widened box
                // draws nothing.
                if (!Calc.GetClipLine(expandtRange, (PointF)spt, (PointF)ept, ref sPt, ref ePt))
                {
                    GC.KeepAlive(this);
                    return;
                }
                var cliptSpt = (Point)sPt;
                var cliptEpt = (Point)ePt;
                var isParallel = false;
                var cliptSvec = cliptEpt - cliptSpt;
                // When Point.IsParallel reports the clipped vector parallel to ept - spt, the
                // clipped ends are swapped before being matched to spt and ept.
                Point.IsParallel(ept - spt, cliptSvec, ref isParallel);
                if (isParallel)
                {
                    Calc.Swap(ref cliptSpt, ref cliptEpt);
                }
                // An end moved by clipping replaces the original and suppresses that end's
                // triangle.
                if (spt.IsNearXY(cliptSpt) == false)
                {
                    spt = cliptSpt;
                    isDrawS = false;
                }
                if (ept.IsNearXY(cliptEpt) == false)
                {
                    ept = cliptEpt;
                    isDrawE = false;
                }
            }
            // If either triangle is the hot one, the line is drawn solid with a clone, leaving the
            // caller's pen and its dash style unchanged.
            if (sflag == this.HotButton || eflag == this.HotButton)
            {
                var passPen = (Pen)pen.Clone();
                passPen.DashStyle = DashStyle.Solid;
                graphics.DrawLine(passPen, (PointF)spt, (PointF)ept);
                passPen.Dispose();
            }
            else
            {
                graphics.DrawLine(pen, (PointF)spt, (PointF)ept);
            }
            // The saved state lets Restore drop the clip that SetDrawableMarginTriangle widens for
            // each triangle.
            var state = graphics.Save();
            if (isDrawS)
            {
                // Union with the triangle path lets the fill show even where the triangle lies
                // outside the current clip.
                SetDrawableMarginTriangle(graphics, sTri);
                var color = pen.Color;
                using (var brush = CreateMarginTriangleBrush(sTri, color, sflag))
                {
                    graphics.FillPolygon(brush, sTri.GetEdgeSystemPointArray());
                }
            }
            if (isDrawE)
            {
                SetDrawableMarginTriangle(graphics, eTri);
                var color = pen.Color;
                using (var brush = CreateMarginTriangleBrush(eTri, color, eflag))
                {
                    graphics.FillPolygon(brush, eTri.GetEdgeSystemPointArray());
                }
            }
            graphics.Restore(state);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 余白三角グラデーションブラシ
        /// </summary>
        /// <param name="tri">Triangle</param>
        /// <param name="color">Color</param>
        /// <param name="flag">HotButtonFlags</param>
        /// <returns></returns>
        private Brush CreateMarginTriangleBrush(Triangle tri, Color color, HotButtonFlags flag)
        {
            Brush brush;
            // Vertices are ordered by Sort along -Point.YVector; fr and to are the first and last
            // of that order.
            var edgePt = tri.GetEdgePointArray();
            var downY = -Point.YVector;
            edgePt.Sort(downY);
            var fr = edgePt[0];
            var to = edgePt.LastPoint;
            // vec is fr moved one unit in Y, so fr and vec fix a line parallel to Y; crossPt, from
            // Line.ProjectXY with to, is where the gradient ends.
            var vec = fr - Point.YVector;
            var crossPt = Line.ProjectXY(fr, vec, to);
            // Only the hot triangle gets a gradient: light to dark when it is also the pushed one,
            // dark to light otherwise. Every other triangle is filled solid, and the caller
            // disposes the brush.
            if (flag == HotButton)
            {
                if (flag == PushButton)
                {
                    var dark = ControlPaint.Dark(color);
                    var light = ControlPaint.Light(color);
                    brush = new LinearGradientBrush((PointF)fr, (PointF)crossPt, light, dark);
                }
                else
                {
                    var light = ControlPaint.Light(color);
                    var dark = ControlPaint.Dark(color);
                    brush = new LinearGradientBrush((PointF)fr, (PointF)crossPt, dark, light);
                }
            }
            else
            {
                brush = new SolidBrush(color);
            }
            GC.KeepAlive(this);
            return brush;
        }
        /// <summary>
        /// 余白三角の描画域を作る
        /// </summary>
        /// <param name="graphics">Graphics</param>
        /// <param name="tri">Triangle</param>
        private void SetDrawableMarginTriangle(Graphics graphics, Triangle tri)
        {
            // Winding fill with CombineMode.Union adds the whole triangle to the existing clip
            // instead of replacing it; the caller's saved state removes it again.
            var gPath = new GraphicsPath();
            gPath.FillMode = FillMode.Winding;
            gPath.AddPolygon(tri.GetEdgeSystemPointArray());
            graphics.SetClip(gPath, CombineMode.Union);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 余白領域三角を制御する
        /// </summary>
        /// <param name="drawingPanel">DrawingPanel</param>
        /// <param name="flag">余白を描くフラグ</param>
        private Triangle GetTriangleWithMarginLine(DrawingPanel drawingPanel, HotButtonFlags flag)
        {
            // distance is the DPI-scaled gap moved from the near range point to the triangle's
            // base point.
            var distance = Application.DpiHelper.ToDevice(TriangleToViewEdge);
            // The unrotated triangle has its tip at the origin and its other two corners 11 scaled
            // units along -X, at Y -6 and 5, so it points along +X.
            var tri = new Triangle();
            var p0 = new Point(Application.DpiHelper.ToDevice(-11d), Application.DpiHelper.ToDevice(-6d), 0);
            var p1 = new Point(Application.DpiHelper.ToDevice(-11d), Application.DpiHelper.ToDevice(5d), 0);
            var p2 = new Point(0, 0, 0);
            tri.SetPoint(p2, p1, p0);
            var marginRange = MarginRange;
            var marginLeftButtom = new Point(marginRange.Left, marginRange.Bottom, 0);
            var marginLeftTop = new Point(marginRange.Left, marginRange.Top, 0);
            var marginRightButtom = new Point(marginRange.Right, marginRange.Bottom, 0);
            var marginRightTop = new Point(marginRange.Right, marginRange.Top, 0);
            // Each flag picks a rotation, a MarginRange corner, a side index for
            // GetTriangleNearPointOnRange and an offset direction. The base point is the near
            // point converted to window coordinates and moved by distance.
            switch (flag)
            {
                // LeftTop and RightTop: rotated +90 degrees, side 0, with window Y decreased by
                // distance.
                case HotButtonFlags.MarginLeftTop:
                case HotButtonFlags.MarginRightTop:
                    {
                        var textRotationZ = Matrix.RotationZ(+90);
                        tri.Rotate(textRotationZ);
                        var point = default(Point);
                        if (flag == HotButtonFlags.MarginLeftTop)
                        {
                            point = marginLeftButtom;
                        }
                        else
                        {
                            point = marginRightButtom;
                        }
                        var triPoint = GetTriangleNearPointOnRange(0, point);
                        var pt = (PointF)triPoint;
                        triPoint = (Point)drawingPanel.PointToWindowF(pt);
                        triPoint.Y -= distance;
                        tri.BasePoint = triPoint;
                        break;
                    }
                // RightBottom and LeftBottom: rotated -90 degrees, side 2, with window Y increased
                // by distance.
                case HotButtonFlags.MarginRightBottom:
                case HotButtonFlags.MarginLeftBottom:
                    {
                        var textRotationZ = Matrix.RotationZ(-90);
                        tri.Rotate(textRotationZ);
                        var point = default(Point);
                        if (flag == HotButtonFlags.MarginLeftBottom)
                        {
                            point = marginLeftTop;
                        }
                        else
                        {
                            point = marginRightTop;
                        }
                        var triPoint = GetTriangleNearPointOnRange(2, point);
                        var pt = (PointF)triPoint;
                        triPoint = (Point)drawingPanel.PointToWindowF(pt);
                        triPoint.Y += distance;
                        tri.BasePoint = triPoint;
                        break;
                    }
                // TopLeft and BottomLeft keep the unrotated triangle, use side 1 and move X left
                // by distance.
                case HotButtonFlags.MarginTopLeft:
                case HotButtonFlags.MarginBottomLeft:
                    {
                        var point = default(Point);
                        if (flag == HotButtonFlags.MarginTopLeft)
                        {
                            point = marginLeftButtom;
                        }
                        else
                        {
                            point = marginLeftTop;
                        }
                        var triPoint = GetTriangleNearPointOnRange(1, point);
                        var pt = (PointF)triPoint;
                        triPoint = (Point)drawingPanel.PointToWindowF(pt);
                        triPoint.X -= distance;
                        tri.BasePoint = triPoint;
                        break;
                    }
                // Every other flag rotates 180 degrees, uses side 3 and moves X right by distance.
                // MarginTopRight takes the right-bottom corner, and any other flag takes the
                // right-top one.
                default:
                    {
                        var textRotationZ = Matrix.RotationZ(180);
                        tri.Rotate(textRotationZ);
                        var point = default(Point);
                        if (flag == HotButtonFlags.MarginTopRight)
                        {
                            point = marginRightButtom;
                        }
                        else
                        {
                            point = marginRightTop;
                        }
                        var triPoint = GetTriangleNearPointOnRange(3, point);
                        var pt = (PointF)triPoint;
                        triPoint = (Point)drawingPanel.PointToWindowF(pt);
                        triPoint.X += distance;
                        tri.BasePoint = triPoint;
                        break;
                    }
            }
            GC.KeepAlive(this);
            return tri;
        }
    }
}
