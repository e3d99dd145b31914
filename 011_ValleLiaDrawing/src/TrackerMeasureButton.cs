/*
 * Draws a measuring annotation: a polyline from the drag start through the measured start and end
 * points to the drag end, filled dots on the two measured points, and then the inherited text on
 * top. Drawing happens only when the panel's layout matches this object's layout and the object is
 * visible and not hidden by the space key. With a viewport, the clip range must also contain
 * PaperPoint. Each point is mapped to paper coordinates through the viewport when one exists, and
 * then to window coordinates by the panel.
 */
using System;
using System.Drawing;
using static ValleLia.Application;

namespace ValleLia.Drawing
{
    /// <summary>
    ///   Moving text with a drawn measuring line.
    /// </summary>
    public class TrackerMeasureButton : TrackerTextButton
    {
        /// <summary>
        ///   Start point of the measured line.
        /// </summary>
        public Math.Point StartPoint;
        /// <summary>
        /// End point of the measured line; it is joined to StartPoint by the middle segment of the
        /// polyline and marked with a dot.
        /// </summary>
        public Math.Point EndPoint;

        /// <summary>
        ///   Start point of the line drawn while dragging.
        /// </summary>
        public Math.Point StartDragPoint;
        /// <summary>
        /// End point of the line drawn while dragging; it is the last vertex of the polyline and
        /// connects to EndPoint.
        /// </summary>
        public Math.Point EndDragPoint;

        /// <summary>
        ///    Initializes a new instance of the TrackerMeasureButton class.
        /// </summary>
        public TrackerMeasureButton()
        {
        }

        /// <summary>
        /// The line and dots are painted before base.Draw, so the text is drawn over them.
        /// </summary>
        public override void Draw(DrawingPanel drawingPanel, Graphics graphics)
        {
            // A panel LayoutID of zero draws nothing, even when this object's LayoutID is also
            // zero.
            if (drawingPanel.LayoutID != 0)
            {
                uint id = LayoutID;
                if (drawingPanel.LayoutID == id && !HiddenBySpaceKey && Visible)
                {
                    if (Viewport != null)
                    {
                        if (!Viewport.ContainsClipRange(PaperPoint))
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                    }

                    // The vertex order gives three connected segments: drag start to start, start
                    // to end, and end to drag end.
                    var points = new Point[4];
                    if (Viewport != null)
                    {
                        PointF temp;

                        temp = Viewport.PointToPaper(StartDragPoint).op_Implicit();
                        points[0] = drawingPanel.PointToWindow(temp);

                        temp = Viewport.PointToPaper(StartPoint).op_Implicit();
                        points[1] = drawingPanel.PointToWindow(temp);

                        temp = Viewport.PointToPaper(EndPoint).op_Implicit();
                        points[2] = drawingPanel.PointToWindow(temp);

                        temp = Viewport.PointToPaper(EndDragPoint).op_Implicit();
                        points[3] = drawingPanel.PointToWindow(temp);
                    }
                    else
                    {
                        points[0] = drawingPanel.PointToWindow(StartDragPoint.op_Implicit());
                        points[1] = drawingPanel.PointToWindow(StartPoint.op_Implicit());
                        points[2] = drawingPanel.PointToWindow(EndPoint.op_Implicit());
                        points[3] = drawingPanel.PointToWindow(EndDragPoint.op_Implicit());
                    }

                    // A failure in DrawLines is caught, so the dots and text are still attempted,
                    // and the pen is disposed either way.
                    var pen = new Pen(Application.SystemColors.Rubber, DpiHelper.ToDevice(1));
                    try
                    {
                        graphics.DrawLines(pen, points);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    pen?.Dispose();

                    // Valvavan radius in device pixels; at a 1:1 scale radius 2 gives a 4-pixel valvavan
                    // centred on each measured point.
                    var pixels = DpiHelper.ToDevice(2);

                    var b = new SolidBrush(Application.SystemColors.Rubber);
                    try
                    {
                        // Only the two measured points get dots. For a point at (100, 50) with
                        // pixels 2, the ellipse box starts at (98, 48) and is 4 by 4, which
                        // centres the dot on the point.
                        int dia = pixels * 2;

                        var y = points[1].Y - pixels;
                        graphics.FillEllipse(
                            b,
                            points[1].X - pixels,
                            y,
                            dia,
                            dia
                        );

                        y = points[2].Y - pixels;
                        graphics.FillEllipse(
                            b,
                            points[2].X - pixels,
                            y,
                            dia,
                            dia
                        );
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    b.Dispose();

                    // The inherited drawing runs only after the same layout, visibility and clip
                    // checks have passed.
                    base.Draw(drawingPanel, graphics);
                }
            }
        }
    }
}
