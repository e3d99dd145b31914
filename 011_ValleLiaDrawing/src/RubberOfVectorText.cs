/*
 * Draws a text label for a direction as rubber. A short leader runs from a model point at one of
 * four diagonal angles chosen from Vector and YVector, and ends in a horizontal underline with the
 * text sitting on it; when the text is too wide, a small triangle marker is drawn instead. The
 * public DrawRubber runs only when Viewport belongs to the current layout, and it wraps the work
 * in a Graphics save and restore. The protected overload opens the viewport with BeginDraw, gets
 * the angle from CheckVector, builds the leader and text positions in paper coordinates with Y
 * negated, and closes with EndDraw. DrawTriangleRubber rotates the Graphics and then rotates it
 * back.
 */
using ValleLia.Math;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;

namespace ValleLia.Drawing
{
    public class RubberOfVectorText : IRubberItem
    {
        /// <summary>
        /// Triangle height and base width in device units, before ToDevice and division by the
        /// drawing scale.
        /// </summary>
        private const float TriangleSize = 8;

        public string Text;
        /// <summary>
        /// Only the height is used, as the font size before scaling.
        /// </summary>
        public SizeF textSize;
        public Point Point;
        public Viewport Viewport;
        public Point Vector;
        public Point YVector;

        public RubberOfVectorText()
        {
            this.textSize = new SizeF(10, 10);
        }

        /// <summary>
        /// Nothing is drawn unless BeginDraw succeeds. After that, EndDraw is reached even if
        /// drawing throws, because the catch absorbs the exception and the font is disposed first.
        /// </summary>
        protected void DrawRubber(DrawingResource drawingResource, Viewport viewport)
        {
            if (viewport.BeginDraw(drawingResource) == false)
            {
                return;
            }

            float angle = 0;
            Font font = null;

            try
            {
                this.CheckVector(viewport, ref angle);

                var drawTextSize = (float)(this.textSize.Height / drawingResource.Scale * drawingResource.RubberTextScale);
                font = new Font("Arial", drawTextSize, FontStyle.Regular);
                var textMeasureSize = drawingResource.Graphics.MeasureString(this.Text, font);
                
                var stringFormat = new StringFormat();
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.Alignment = StringAlignment.Near;
                stringFormat.FormatFlags = StringFormatFlags.NoWrap;

                var arrow = new Point();
                // The leader is 30 device units long on screen. With ToDevice(30) at 30, Scale 2
                // and RubberTextScale 1 it is 15 paper units, laid along X and then turned by the
                // negated angle.
                arrow.X = drawingResource.RubberTextScale * (Application.DpiHelper.ToDevice(30.0) / drawingResource.Scale);
                arrow.Y = 0;
                arrow.RotateZ(-angle);

                var matrix = viewport.ToPaperMatrix;
                var drawPoint = this.Point * matrix * viewport.Scale;
                var point = new PointF();
                point.X = (float)drawPoint.X;
                // Y is negated here, as the other rubber items do when drawing.
                point.Y = -(float)drawPoint.Y;
                var endPoint = new PointF();
                endPoint.X =(float)(arrow.X + point.X);
                endPoint.Y = (float)(arrow.Y + point.Y);
                var textPoint = new PointF();
                textPoint.X = endPoint.X;
                textPoint.Y = endPoint.Y;

                // Text wider than 10 device units is replaced by an unrotated triangle at the
                // point, and no leader or text is drawn.
                if (textMeasureSize.Width > Application.DpiHelper.ToDevice(10.0))
                {
                    this.DrawTriangleRubber(drawingResource, point, 0);
                }
                else
                {
                    // For ±135 the text is moved left by its width, so it ends at the leader's tip
                    // instead of starting there.
                    if (angle > 45 || angle < -45)
                    {
                        var px = textPoint.X;
                        textPoint.X = (float)(px - textMeasureSize.Width);
                    }
                    var py = textPoint.Y;
                    // Raising the centre by half the text height, with Center line alignment, puts
                    // the bottom of the text on the underline at endPoint.Y.
                    textPoint.Y = (float)(py - textMeasureSize.Height * 0.5);

                    var pen = new Pen(Application.SystemColors.Rubber, 0.001f);
                    drawingResource.Graphics.DrawLine(pen, point.X, point.Y, endPoint.X, endPoint.Y);
                    var lx = textPoint.X;
                    // ey is the right end of the underline, which spans exactly the measured text
                    // width from textPoint.X.
                    var ey = (float)(lx + textMeasureSize.Width);
                    drawingResource.Graphics.DrawLine(pen, textPoint.X, endPoint.Y, ey, endPoint.Y);

                    if (pen != null)
                    {
                        pen.Dispose();
                    }

                    var pens = new SolidBrush(Application.SystemColors.Rubber);
                    drawingResource.Graphics.DrawString(this.Text, font, pens, textPoint, stringFormat);
                    if (pens != null)
                    {
                        pens.Dispose();
                    }
                }
            }
            catch (Exception)
            {
            }

            if (font != null)
            {
                font.Dispose();
            }

            viewport.EndDraw(drawingResource);
        }

        public virtual void DrawRubber(DrawingResource drawingResource)
        {
            var viewport = this.Viewport;
            if (viewport != null)
            {
                if (drawingResource.Layout.ID == viewport.LayoutID)
                {
                    var saveState = drawingResource.Graphics.Save();


                    this.DrawRubber(drawingResource, this.Viewport);

                    drawingResource.Graphics.Restore(saveState);

                    drawingResource.UpdateClipBounds();
                }
            }
        }

        public virtual bool IsBlink()
        {
            return false;
        }

        /// <summary>
        /// Chooses -45, 45, 135 or -135 for the leader from the paper-space directions of Vector
        /// and the negated YVector. Each is mapped to paper, has its XY part zeroed when it is
        /// parallel to Z, and is then normalised in XY.
        /// </summary>
        protected void CheckVector(Viewport viewport, ref float angle)
        {
            var vector = this.Vector;
            vector = viewport.VectorToPaper(vector);

            if (vector.IsParallel(Point.ZVector))
            {
                vector.X = 0;
                vector.Y = 0;
            }
            vector = vector.UnitVectorXY();

            var yVector = -this.YVector;
            yVector = viewport.VectorToPaper(yVector);

            if (yVector.IsParallel(Point.ZVector))
            {
                yVector.X = 0;
                yVector.Y = 0;
            }
            yVector = yVector.UnitVectorXY();

            // With no usable Vector, the YVector direction stands in; with neither usable, -45 is
            // returned at once.
            if (Calc.IsNearZero(vector.LengthXY()))
            {
                if (Calc.IsNearZero(yVector.LengthXY()))
                {
                    angle = -45;
                    return;
                }
                else
                {
                    vector = yVector;
                }
            }

            // When the two directions differ and YVector is usable, their bisector decides.
            // Whichever of its XVector and YVector components is larger selects which sign pair is
            // tested.
            if (vector.IsParallelXY(yVector) == false && yVector.IsEmptyXY() == false)
            {
                var bisector = (vector + yVector) / 2;
                var unitBisector = bisector.UnitVectorXY();

                var xy = Point.XVector.ComponentsOfVector(unitBisector);
                // An exactly axis-aligned bisector has its cross component forced to 0, so only
                // the axis it lies along counts.
                if (unitBisector.IsParallel(Point.YVector))
                {
                    xy = 0;
                }
                var xx = Point.YVector.ComponentsOfVector(unitBisector);
                if (unitBisector.IsParallel(Point.XVector))
                {
                    xx = 0;
                }
                // Example: xy 0.7 and xx 0.2 take this branch. With xy positive, yx -0.3 gives -45
                // and yx 0.3 gives 45.
                if (System.Math.Abs(xy) >= System.Math.Abs(xx))
                {
                    var yx = Point.YVector.ComponentsOfVector(yVector);
                    if (yVector.IsParallel(Point.XVector))
                    {
                        yx = 0;
                    }
                    if (xy > 0)
                    {
                        if (yx >= 0)
                        {
                            angle = 45;
                        }
                        else
                        {
                            angle = -45;
                        }
                    }
                    else
                    {
                        if (yx >= 0)
                        {
                            angle = 45 + 90;
                        }
                        else
                        {
                            angle = -(45 + 90);
                        }
                    }
                }
                else
                {
                    // Here xx dominates, and the sign of yVector's XVector component picks between
                    // the two angles on that side.
                    xy = Point.XVector.ComponentsOfVector(yVector);
                    if (yVector.IsParallel(Point.YVector))
                    {
                        xy = 0;
                    }
                    if (xx > 0)
                    {
                        if (xy >= 0)
                        {
                            angle = 45;
                        }
                        else
                        {
                            angle = 90 + 45;
                        }
                    }
                    else
                    {
                        if (xy >= 0)
                        {
                            angle = -45;
                        }
                        else
                        {
                            angle = -(90 + 45);
                        }
                    }
                }
            }
            else
            {
                {
                    // With one direction only, the vector is flipped so that its dominant
                    // component is not negative; opposite directions therefore give the same
                    // angle.
                    var vx = Point.XVector.ComponentsOfVector(vector);
                    if (vector.IsParallel(Point.YVector))
                    {
                        vx = 0;
                    }
                    var yx = Point.YVector.ComponentsOfVector(vector);
                    if (vector.IsParallel(Point.XVector))
                    {
                        yx = 0;
                    }
                    if (System.Math.Abs(vx) >= System.Math.Abs(yx))
                    {
                        if (vx < 0)
                        {
                            vector = -vector;
                        }
                    }
                    else
                    {
                        if (yx < 0)
                        {
                            vector = -vector;
                        }
                    }
                }

                // -45 is kept when both components share a sign or one is zero, and opposite signs
                // give 45. For example, xy 0.9 with xx -0.4 gives 45, while xx 0.4 keeps -45.
                angle = -45;

                var xy = Point.XVector.ComponentsOfVector(vector);
                if (vector.IsParallel(Point.YVector))
                {
                    xy = 0;
                }
                var xx = Point.YVector.ComponentsOfVector(vector);
                if (vector.IsParallel(Point.XVector))
                {
                    xx = 0;
                }
                if (System.Math.Abs(xy) >= System.Math.Abs(xx))
                {
                    if (xy > 0 && xx < 0)
                    {
                        angle = 45;
                    }
                    else if (xy < 0 && xx > 0)
                    {
                        angle = 45;
                    }
                }
                else
                {
                    if (xx > 0 && xy < 0)
                    {
                        angle = 45;
                    }
                    else if (xx < 0 && xy > 0)
                    {
                        angle = 45;
                    }
                }
            }
        }

        /// <summary>
        /// Draws a filled triangle with its apex at drawPoint and its base size units lower in Y,
        /// sized to TriangleSize device units on screen. With ToDevice(8) at 8 and Scale 2, size is
        /// 4 and the base runs from X-2 to X+2 at Y-4. The fill uses the rubber colour and the
        /// outline uses the frame colour.
        /// </summary>
        protected void DrawTriangleRubber(DrawingResource drawingResource, PointF drawPoint, float angle)
        {
            drawingResource.Graphics.RotateTransform(angle);

            var pen = new Pen(Application.SystemColors.CalcRubberFrame, 0.001f);
            var pens = new SolidBrush(Application.SystemColors.Rubber);
            var sixe = (float)Application.DpiHelper.ToDevice(TriangleSize);
            var size = (float)(sixe / drawingResource.Scale);
            var points = new PointF[3];
            points[0] = drawPoint;
            double y = drawPoint.Y - size;
            var er = size * 0.5;
            var buf = new PointF((float)(drawPoint.X - er), (float)y);
            points[1] = buf;
            var gb = drawPoint.Y - size;
            var cc = new PointF((float)(drawPoint.X + er), (float)gb);
            points[2] = cc;

            drawingResource.Graphics.FillPolygon(pens, points);
            drawingResource.Graphics.DrawPolygon(pen, points);

            if (pens != null)
            {
                pens.Dispose();
            }

            if (pen != null)
            {
                pen.Dispose();
            }

            // Rotating back by the same angle undoes the earlier RotateTransform, so later drawing
            // is unaffected.
            drawingResource.Graphics.RotateTransform(-angle);
        }
    }
}
