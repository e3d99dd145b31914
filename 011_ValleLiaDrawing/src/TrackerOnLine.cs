/*
 * Places a tracker on the line between StartPoint and EndPoint instead of at Point, recomputing
 * its window position on every call from the current panel and viewport. In middle mode, the
 * default, it sits at the midpoint of the part of the line visible on the panel, falling back to
 * the full line midpoint. Setting DefaultPoint turns middle mode off and starts from that point
 * instead, pushed away from the line ends when asked and pulled back inside the visible area.
 * GetPaperPoint is derived from that window position, so the base hit tests and drawing follow it,
 * and a click can append the position, projected onto the line, to the command.
 */
using System;
using System.Drawing;

namespace ValleLia.Drawing
{
    /// <summary>ライン上に配置するトラッカークラスです。</summary>
    public class TrackerOnLine : Tracker
    {
        #region クラスの変数

        /// <summary>
        /// Set only by the DefaultPoint setter; until then, default mode overwrites defaultPoint
        /// with the line midpoint on each GetLocation call.
        /// </summary>
        bool enableDefaultPoint;
        Math.Point defaultPoint;

        /// <summary>ラインの間を通るときの開始点を取得または設定します。(論理座標)</summary>
        public Math.Point StartPoint;

        /// <summary>ラインの間を通るときの終了点を取得または設定します。(論理座標)</summary>
        public Math.Point EndPoint;

        /// <summary>マウス位置の座標値を引数に使用するでしょうか。</summary>
        public bool AddPointToArg;

        /// <summary>ラインからずらして開始位置を通るようにするかどうかです。</summary>
        public bool OffsetStartPoint;

        /// <summary>ラインからずらして終了位置を通るようにするかどうかです。</summary>
        public bool OffsetEndPoint;

        /// <summary>中央を通過する方式でしょうか。</summary>
        public bool MiddleMode = true;

        #endregion

        #region プロパティ

        /// <summary>ラインがスタートポイント側へ通過するときの位置</summary>
        public PointF LocationS
        {
            get
            {
                // Start point in paper coordinates, with the logical point used as is when there
                // is no viewport; LocationE does the same for EndPoint.
                Viewport viewport = Viewport;
                if (viewport == null)
                    return (PointF)StartPoint;
                Math.Point paperPoint = viewport.PointToPaper(StartPoint);
                PointF result = (PointF)paperPoint;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>ラインがエンドポイント側へ通過するときの位置</summary>
        public PointF LocationE
        {
            get
            {
                Viewport viewport = Viewport;
                if (viewport == null)
                    return (PointF)EndPoint;
                Math.Point paperPoint = viewport.PointToPaper(EndPoint);
                PointF result = (PointF)paperPoint;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>紙面上の描画位置を取得します。</summary>
        [System.Runtime.CompilerServices.IndexerName("Location")]
        public PointF this[DrawingPanel drawingPanel]
        {
            get
            {
                // Converts the tracker's window position back to paper coordinates; IndexerName
                // exposes this indexer under the name Location.
                Point pos = GetLocation(drawingPanel);
                PointF result = drawingPanel.PointToPaper(pos);
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>通過するポイントを取得または設定します。(論理座標)</summary>
        public Math.Point DefaultPoint
        {
            get
            {
                return defaultPoint;
            }
            set
            {
                // Setting the point also turns MiddleMode off; if MiddleMode is set true again
                // later, defaultPoint is ignored.
                defaultPoint = value;
                enableDefaultPoint = true;
                MiddleMode = false;
            }
        }

        #endregion

        #region メソッド

        /// <summary>通過するポイントを取得します。(中央体)</summary>
        public Point GetLocationPointOfMiddleMode(DrawingPanel drawingPanel)
        {
            // The visible area is the client rectangle, narrowed to the viewport range mapped into
            // window coordinates when a viewport is set.
            RectangleF clientRectangle = drawingPanel.ClientRectangle;
            Viewport viewport = Viewport;
            if (viewport != null)
            {
                RectangleF windowRectangleF = viewport.Range;
                windowRectangleF = drawingPanel.RectangleToWindowF(windowRectangleF);
                clientRectangle.Intersect(windowRectangleF);
            }
            // The line ends are taken into window coordinates, so clipping and the margin test
            // work in pixels.
            PointF startWindowF = drawingPanel.PointToWindowF(LocationS);
            PointF endWindowF = drawingPanel.PointToWindowF(LocationE);
            Math.Point start = startWindowF;
            Math.Point end = endWindowF;
            Math.Line line = new Math.Line(start, end);
            // 図面上を横断している場合
            Math.Rectangle rectangle2 = new Math.Rectangle(clientRectangle);
            Math.Rectangle.ContainsRes lineRes = rectangle2.ContainsPlane(line);
            // Only a line that leaves the visible area is clipped; e.g. with a client area 200
            // wide and a line at y 50 from x -100 to x 150, the clipped ends are x 0 and 150 and
            // the tracker goes to (75, 50).
            if (lineRes == Math.Rectangle.ContainsRes.Out || lineRes == Math.Rectangle.ContainsRes.Clip)
            {
                PointF point20 = PointF.Empty, point21 = PointF.Empty;
                if (Math.Calc.GetClipLine(clientRectangle, startWindowF, endWindowF, ref point20, ref point21))
                {
                    // The margin is 5 logical pixels in device units, removed from every side of
                    // the visible area.
                    float margin = (float)Application.DpiHelper.ToDevice(5d);
                    // 余白を除いた表示領域
                    RectangleF rectangle = clientRectangle;
                    rectangle.X += margin;
                    rectangle.Y += margin;
                    float doubleMargin = margin * 2f;
                    rectangle.Width -= doubleMargin;
                    rectangle.Height -= doubleMargin;
                    float centerX = (float)(((point20.X + point21.X) * 0.5));
                    float centerY = (float)(((point20.Y + point21.Y) * 0.5));
                    Math.Point2D center = new Math.Point2D(centerX, centerY);
                    Math.Point centerP = center;
                    Math.Rectangle rectangle3 = new Math.Rectangle(rectangle);
                    Math.Rectangle.ContainsRes containsRes = rectangle3.ContainsPlane(centerP);
                    // The clipped midpoint is used only when it lies inside the area inset by a
                    // 5 px margin, not outside it or on its edge. Otherwise the method falls
                    // through to the full line midpoint.
                    if (containsRes != Math.Rectangle.ContainsRes.Out && containsRes != Math.Rectangle.ContainsRes.Clip)
                    {
                        // Coordinates are truncated toward zero here, while the fallback below is
                        // converted by the panel.
                        Point point4 = new Point((int)centerX, (int)centerY);
                        GC.KeepAlive(this);
                        return point4;
                    }
                }
            }
            // Fallback: the midpoint of the full line in logical coordinates, taken through the
            // viewport to paper and then to window pixels; this point may lie outside the visible
            // area.
            Math.Point location = (StartPoint + EndPoint) / 2d;
            Viewport viewport2 = Viewport;
            if (viewport2 != null)
            {
                location = viewport2.PointToPaper(location);
            }
            PointF paperPoint = (PointF)location;
            Point result = drawingPanel.PointToWindow(paperPoint);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>通過するポイントを取得します。(デフォルトタイプ)</summary>
        public Point GetLocationPointOfDefaultMode(DrawingPanel drawingPanel)
        {
            RectangleF clientRectangle = drawingPanel.ClientRectangle;
            Viewport viewport = Viewport;
            if (viewport != null)
            {
                RectangleF windowRectangleF = viewport.Range;
                windowRectangleF = drawingPanel.RectangleToWindowF(windowRectangleF);
                clientRectangle.Intersect(windowRectangleF);
            }
            // defaultPoint is logical; it goes to paper through the viewport when one is set, then
            // to window pixels.
            Math.Point point = defaultPoint;
            Viewport viewport2 = Viewport;
            if (viewport2 != null)
            {
                point = viewport2.PointToPaper(point);
            }
            PointF startWindowF = drawingPanel.PointToWindowF(LocationS);
            PointF endWindowF = drawingPanel.PointToWindowF(LocationE);
            PointF lP = (PointF)point;
            PointF oLP = drawingPanel.PointToWindowF(lP);
            // ライン上から離す
            if (OffsetStartPoint)
            {
                // With OffsetStartPoint, a point within 20 device-scaled pixels of the start end
                // on both axes is moved to a spot where the line crosses that 40 by 40 box, the
                // crossing that GetFarPoint selects relative to the start.
                float shikii = (float)Application.DpiHelper.ToDevice(20d);
                float boxSize = shikii * 2;
                float left1 = startWindowF.X - shikii;
                float top1 = startWindowF.Y - shikii;
                RectangleF rectangle = new RectangleF(left1, top1, boxSize, boxSize);
                if (rectangle.Contains(oLP))
                {
                    PointF point20 = PointF.Empty, point21 = PointF.Empty;
                    if (Math.Calc.GetClipLine(rectangle, startWindowF, endWindowF, ref point20, ref point21))
                        oLP = Math.Calc.GetFarPoint(point20, point21, startWindowF);
                }
            }
            // ライン上から離す
            if (OffsetEndPoint)
            {
                // Same treatment around the end, with the crossing chosen relative to the end; it
                // runs after the start check, so a point already moved there can be moved again.
                float shikii = (float)Application.DpiHelper.ToDevice(20d);
                float boxSize2 = shikii * 2;
                float left1 = endWindowF.X - shikii;
                float top1 = endWindowF.Y - shikii;
                RectangleF rectangle = new RectangleF(left1, top1, boxSize2, boxSize2);
                if (rectangle.Contains(oLP))
                {
                    PointF point20 = PointF.Empty, point21 = PointF.Empty;
                    if (Math.Calc.GetClipLine(rectangle, startWindowF, endWindowF, ref point20, ref point21))
                        oLP = Math.Calc.GetFarPoint(point20, point21, endWindowF);
                }
            }
            // ウィンドウを見える範囲に入れる
            {
                // Finally, a point outside the visible area inset by 20 pixels is moved to the
                // crossing that GetNearPoint picks on the part of the line inside that inset area;
                // if the line misses that area, the point stays where it is.
                float shikii = (float)Application.DpiHelper.ToDevice(20d);
                RectangleF rectangle = clientRectangle;
                rectangle.X += shikii;
                rectangle.Y += shikii;
                float doubleInset = shikii * 2f;
                rectangle.Width -= doubleInset;
                rectangle.Height -= doubleInset;
                if (!rectangle.Contains(oLP))
                {
                    PointF startPointf = PointF.Empty, endPointf = PointF.Empty;
                    if (Math.Calc.GetClipLine(rectangle, startWindowF, endWindowF, ref startPointf, ref endPointf))
                        oLP = Math.Calc.GetNearPoint(startPointf, endPointf, oLP);
                }
            }
            // Rounded to the nearest pixel, unlike the truncation used in middle mode.
            Point result = System.Drawing.Point.Round(oLP);
            GC.KeepAlive(this);
            return result;
        }
        #endregion

        #region Trackerメソッド

        /// <summary>描画位置を取得します。(紙面の座標位置)</summary>
        public override PointF GetPaperPoint(DrawingPanel drawingPanel)
        {
            // Derived from the on-line window position, so the base class's viewport clip checks
            // in Contains and Draw use where the tracker is actually shown, not the Point field.
            Point location = GetLocation(drawingPanel);
            PointF result = drawingPanel.PointToPaper(location);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>描画位置を取得します。(ウィンドウの座標位置)</summary>
        public override Point GetLocation(DrawingPanel drawingPanel)
        {
            // MiddleMode takes precedence over any DefaultPoint set earlier.
            if (MiddleMode)
                return this.GetLocationPointOfMiddleMode(drawingPanel);
            if (!enableDefaultPoint)
            {
                // Without an explicit DefaultPoint, default mode starts from the logical midpoint
                // of the line, refreshed on every call so it follows changes to StartPoint and
                // EndPoint.
                Math.Point center = (StartPoint + EndPoint) / 2d;
                defaultPoint = center;
            }
            return this.GetLocationPointOfDefaultMode(drawingPanel);
        }

        /// <summary>クリック時のイベント処理をする</summary>
        protected override void OnClicked(DrawingPanel drawingPanel)
        {
            if (string.IsNullOrEmpty(Command))
            {
                TrackerEventArgs e = new TrackerEventArgs(drawingPanel);
                // Goes through RaiseClicked because Clicked is declared in the base class and
                // cannot be invoked here directly.
                RaiseClicked(this, e);
            }
            else
            {
                if (AddPointToArg)
                {
                    // The tracker's paper position is projected onto the line; with a viewport,
                    // the parameter found between the paper ends is applied to the logical ends,
                    // so the appended point is logical. A parameter of 0.25, for example, gives
                    // the point a quarter of the way from StartPoint to EndPoint.
                    Math.Point point = (Math.Point)this[drawingPanel];
                    Viewport viewport = Viewport;
                    if (viewport != null)
                    {
                        var startPoint = viewport.PointToPaper(StartPoint);
                        var endPoint = viewport.PointToPaper(EndPoint);
                        double interpolater = Math.Line.GetProjectInterpolaterXY(startPoint, endPoint, point);
                        point = Math.Line.Lerp(StartPoint, EndPoint, interpolater);
                    }
                    else
                    {
                        // Without a viewport, paper and logical coordinates coincide, so the point
                        // is projected onto the logical line directly.
                        point = Math.Line.ProjectXY(StartPoint, EndPoint, point);
                    }
                    // The point's text form follows another bar, so a Command of "Cut|1" is sent
                    // as "Cut|1|" followed by the point.
                    string command = Command + "|" + point;
                    Application.MainForm.OnCommand(command);
                }
                else
                {
                    string command = Command;
                    Application.MainForm.OnCommand(command);
                }
            }
            GC.KeepAlive(this);
        }
        #endregion
    }
}
