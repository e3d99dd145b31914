/*
 * Draws a measurement mark: a line between two picked points with optional length, leg and angle
 * labels, plus selection tests against a rectangle. Set must run first; it stores every point with
 * its Y negated, and each later test and drawing step works on those flipped values. Draw builds
 * the end crosses, the angle arc and label boxes, then hides the three leg labels if any two label
 * boxes overlap. PrintDesign holds nothing this mark uses.
 */
namespace ValleLia.Drawing
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    using static ValleLia.Application;
    using Math = ValleLia.Math;
    using Tools;

    /// <summary>
    /// A MarkItem whose drawn extent is the segment s–e; labels and the angle arc are left out of
    /// hit tests and of the draw range.
    /// </summary>
    public class MeasureMarkItem : MarkItem
    {
        /// <summary>
        /// Measured segment ends, stored Y-negated by Set.
        /// </summary>
        PointF s;
        PointF e;

        string lengthText;
        string lengthXText;
        string lengthYText;
        string lengthZText;

        /// <summary>
        /// Corners of the leg path s → crossPoint1 → crossPoint2 → e; the X, Y and Z leg labels sit
        /// on the first, second and third legs.
        /// </summary>
        PointF crossPoint1;
        PointF crossPoint2;

        string angleText;
        /// <summary>
        /// Third point of the angle at s, measured against the direction s → e.
        /// </summary>
        ValleLia.Math.PointF anglePoint;

        /// <summary>
        /// Codes passed unchanged to DrawingResource.SetPen for every solid line of the mark.
        /// </summary>
        public short PenColor;
        public short PenWidth;
        public short PenPattern;
        
        /// <summary>
        /// Copies each point with its Y sign inverted, so (5, 3) is stored as (5, -3); callers pass
        /// unflipped points and the labels as already formatted text.
        /// </summary>
        public void Set(PointF s, PointF e, string lengthText, PointF crossPoint1, PointF crossPoint2, string lengthXText, string lengthYText, string lengthZText, ValleLia.Math.PointF anglePoint, string angleText) 
        {
            this.anglePoint.X = anglePoint.X;
            this.anglePoint.Y = -anglePoint.Y; // Y軸更転
            // The angle point is handled as a flat 2D point, so any incoming Z is dropped.
            this.anglePoint.Z = 0.0f;
            this.angleText = angleText;

            this.s.X = s.X;
            this.s.Y = -s.Y; // Y軸更転
            this.e.X = e.X;
            this.e.Y = -e.Y; // Y軸更転
            this.lengthText = lengthText;

            this.crossPoint1.X = crossPoint1.X;
            this.crossPoint1.Y = -crossPoint1.Y; // Y軸更転
            this.crossPoint2.X = crossPoint2.X;
            this.crossPoint2.Y = -crossPoint2.Y; // Y軸更転
            this.lengthXText = lengthXText;
            this.lengthYText = lengthYText;
            this.lengthZText = lengthZText;
        }

        /// <summary>
        /// Rotates both ends by angle with RotateZ, then tests the results; the mark counts as
        /// enclosed only when both ends fall inside range.
        /// </summary>
        internal override bool Contains(double angle, RectangleF range, float scale)
        {
            Math.Point s = (Math.Point)this.s;
            Math.Point e = (Math.Point)this.e;

            s.RotateZ(angle);
            e.RotateZ(angle);

            PointF startf = (PointF)s;
            PointF endf = (PointF)e;

            if(range.Contains(startf) && range.Contains(endf))
            {
                // KeepAlive only keeps this instance reachable up to this point; it does not
                // change the result.
                GC.KeepAlive(this);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Same full-enclosure test on the stored, unrotated ends.
        /// </summary>
        internal override bool Contains(RectangleF range, float scale)
        {
            if(range.Contains(s) && range.Contains(e))
            {
                GC.KeepAlive(this);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Rotates both ends by angle, then asks Calc.Intersects whether the segment between them
        /// touches range.
        /// </summary>
        internal override bool Intersects(double angle, RectangleF range, float scale)
        {
            Math.Point s = (Math.Point)this.s;
            Math.Point e = (Math.Point)this.e;

            s.RotateZ(angle);
            e.RotateZ(angle);

            PointF startf = (PointF)s;
            PointF endf = (PointF)e;

            if(Math.Calc.Intersects(range, startf, endf))
            {
                GC.KeepAlive(this);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Unrotated form of the segment-against-rectangle test.
        /// </summary>
        internal override bool Intersects(RectangleF range, float scale)
        {
            if(Math.Calc.Intersects(range, s, e))
            {
                GC.KeepAlive(this);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Union of two zero-size rectangles is the bounding box of the ends: s = (0, 0), e = (3,
        /// -4) gives X 0, Y -4, width 3, height 4.
        /// </summary>
        internal override RectangleF GetDrawRange(float scale)
        {
            RectangleF range = new RectangleF(e, SizeF.Empty);
            RectangleF range1 = new RectangleF(s, SizeF.Empty);

            RectangleF ret = RectangleF.Union(range1, range);

            GC.KeepAlive(this);

            return ret;
        }

        /// <summary>
        /// Order matters: solid lines first, then dotted legs, leg labels, the angle, and the main
        /// length label last, so each label's background box covers the lines beneath it.
        /// </summary>
        internal override void Draw(DrawingResource drawingResource)
        {
            Math.PointF startf = new ValleLia.Math.PointF(this.s);
            Math.PointF endf = new ValleLia.Math.PointF(this.e);

            #region マーク作成
            // Direction s → e as a unit vector plus its perpendicular; both become the half-arms
            // of the end crosses.
            Math.PointF delta = endf - startf;
            Math.PointF unitVector = delta.UnitVector();
            Math.PointF vertical = unitVector.Vertical();

            // Four device units divided by the view scale keep the cross arms the same size on
            // screen at any zoom.
            float delta_v = (float)Application.DpiHelper.ToDevice(4);
            unitVector *= (float)(delta_v / drawingResource.Scale);

            float delta_h = (float)Application.DpiHelper.ToDevice(4);
            vertical *= (float)(delta_h / drawingResource.Scale);
            #endregion

            // The same pen then draws the main line, the crosses and the angle lines.
            drawingResource.SetPen(this.PenColor, this.PenWidth, this.PenPattern);

            PointF epoint = this.e;
            PointF spoint = this.s;
            this.DrawLine(drawingResource, drawingResource.Pen, spoint, epoint);

            GC.KeepAlive(this);

            // Crosses at both ends are drawn only when a main length label exists.
            if(!string.IsNullOrEmpty(this.lengthText))
            {
                // Corners start ± (unit + vertical) and start ± (unit − vertical) give two
                // diagonals crossing at the point; the end point repeats this.
                Math.PointF pLineStart1 = startf - unitVector - vertical;
                PointF pLineStart1f = pLineStart1;

                Math.PointF pLineEnd1 = startf + unitVector + vertical;
                PointF pLineEnd1f = pLineEnd1;

                this.DrawLine(drawingResource, drawingResource.Pen, pLineEnd1f, pLineStart1f);

                GC.KeepAlive(this);

                Math.PointF pLineStart2 = startf + unitVector - vertical;
                PointF pLineStart2f = pLineStart2;

                Math.PointF pLineEnd2 = startf - unitVector + vertical;
                PointF pLineEnd2f = pLineEnd2;

                this.DrawLine(drawingResource, drawingResource.Pen, pLineEnd2f, pLineStart2f);

                GC.KeepAlive(this);

                Math.PointF pLineStart3 = endf - unitVector - vertical;
                PointF pLineStart3f = pLineStart3;

                Math.PointF pLineEnd3 = endf + unitVector + vertical;
                PointF pLineEnd3f = pLineEnd3;

                this.DrawLine(drawingResource, drawingResource.Pen, pLineEnd3f, pLineStart3f);

                GC.KeepAlive(this);

                Math.PointF pLineStart4 = endf + unitVector - vertical;
                PointF pLineStart4f = pLineStart4;

                Math.PointF pLineEnd4 = endf - unitVector + vertical;
                PointF pLineEnd4f = pLineEnd4;

                this.DrawLine(drawingResource, drawingResource.Pen, pLineEnd4f, pLineStart4f);

                GC.KeepAlive(this);
            }
	    
            // The brush in drawingResource carries the pen colour and draws every label; bgBrush
            // fills label boxes with the background colour.
            drawingResource.SetBrush(this.PenColor);

            Brush bgBrush = new SolidBrush(drawingResource.BackgroundColor);

            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;

            // Font size follows the same 10 / Scale × RubberTextScale factor as the arc radius, so
            // text and arc scale together.
            Font font = new Font("Arial", (float)(10.0 / drawingResource.Scale * drawingResource.RubberTextScale));

            RectangleF rectAngle = new RectangleF();
            Math.PointF centerAngle = new ValleLia.Math.PointF();
            ValleLia.Math.Arc arc = new Math.Arc();

            // The angle is skipped when its text is empty or the angle point coincides with s,
            // since no direction from s exists.
            bool drawAngle = !string.IsNullOrEmpty(this.angleText);
            drawAngle &= (this.anglePoint != startf);
            if(drawAngle)
            {
                Math.PointF rAnglePoint = this.anglePoint - startf;
                Math.PointF unitVectorAngle = rAnglePoint.UnitVector();

                Math.PointF rendAngle = endf - startf;
                Math.PointF unitVectorEnd = rendAngle.UnitVector();

                Math.Point pfAngle = unitVectorAngle;
                Math.Point unitVectorXAngle = ValleLia.Math.Point.XVector;
                // Angle from the X axis is taken as 0 to 180; a vector with negative Y is mapped
                // to 360 − a, so an Angle of 90 below the axis becomes 270.
                double a = unitVectorXAngle.Angle(pfAngle);

                if(unitVectorAngle.Y < 0.0f)
                {
                    a = 360.0 - a;
                }

                Math.Point pfEnd = unitVectorEnd;
                Math.Point unitVectorXEnd = ValleLia.Math.Point.XVector;
                double e1 = unitVectorXEnd.Angle(pfEnd);

                if(unitVectorEnd.Y < 0.0f)
                {
                    e1 = 360.0 - e1;
                }

                // A sweep over 180 is replaced by its complement starting at the end direction, so
                // a 300 sweep becomes a 60 arc starting at e1.
                double angle = Math.Angle.GetSweepAngle(a, e1);
                if(angle > 180)
                {
                    a = e1;
                    angle = 360 - angle;
                }

                // A zero sweep means the two directions match; the angle is then dropped rather
                // than drawing an empty arc.
                if(angle != 0.0)
                {
                    arc.Center = (Math.Point)startf;
                    arc.Normal = Math.Point.ZVector;
                    arc.Vector = Math.Point.XVector;
                    // The radius uses the same factor as the font size.
                    arc.Radius = 10.0 / drawingResource.Scale * drawingResource.RubberTextScale;
                    arc.StartAngle = a;
                    arc.SweepAngle = angle;

                    // With a length label the arc gets two short radius-length rays from s;
                    // without one, full lines s → e and s → angle point are drawn instead.
                    if(!string.IsNullOrEmpty(this.lengthText))
                    {
                        Math.PointF startAngle = unitVectorAngle * (float)arc.Radius;
                        Math.PointF endAngle = startf + startAngle;
                        PointF endf1 = endAngle;
                        PointF startf1 = startf;

                        this.DrawLine(drawingResource, drawingResource.Pen, startf1, endf1);

                        GC.KeepAlive(this);

                        Math.PointF eAngle = unitVectorEnd * (float)arc.Radius;
                        Math.PointF endAngle1 = startf + eAngle;
                        PointF endf2 = endAngle1;
                        PointF startf2 = startf;
                        this.DrawLine(drawingResource, drawingResource.Pen, startf2, endf2);

                        GC.KeepAlive(this);
                    }
                    else 
                    {
                        PointF endf3 = endf;
                        PointF startf3 = startf;
                        this.DrawLine(drawingResource, drawingResource.Pen, startf3, endf3);

                        GC.KeepAlive(this);

                        PointF pAngle = anglePoint;
                        PointF startf4 = startf;
                        this.DrawLine(drawingResource, drawingResource.Pen, startf4, pAngle);

                        GC.KeepAlive(this);
                    }

                    // The label starts at the arc midpoint and is then pushed out by half its box
                    // width and/or height, chosen by the midpoint direction.
                    centerAngle = (Math.PointF)arc.Middle;
                    PointF pf1 = centerAngle;

                    SizeF sz1 = drawingResource.Graphics.MeasureString(this.angleText, font, pf1, stringFormat);
                    rectAngle.Size = sz1;

                    // Direction of the arc middle, kept in 0 to 360. Example: a box 20 × 10 at e2
                    // = 45 moves +10 in X and +5 in Y; at e2 = 180 only −10 in X.
                    double e2 = Math.Angle.Revise360(arc.SweepAngle * 0.5 + arc.StartAngle);
                    if(e2 <= 10.0)
                    {
                        double cx = rectAngle.Width * 0.5;
                        centerAngle.X = (float)(centerAngle.X + cx);
                    }
                    else if(e2 <= 80.0)
                    {
                        double cx = rectAngle.Width * 0.5;
                        centerAngle.X = (float)(centerAngle.X + cx);

                        double cy = rectAngle.Height * 0.5;
                        centerAngle.Y = (float)(centerAngle.Y + cy);


                    }
                    else if(e2 <= 110.0)
                    {
                        double cy = rectAngle.Height * 0.5;
                        centerAngle.Y = (float)(centerAngle.Y + cy);
                    }
                    else if(e2 <= 170.0)
                    {
                        double cx = centerAngle.X;
                        centerAngle.X = (float)(cx - rectAngle.Width * 0.5);

                        double cy = rectAngle.Height * 0.5;
                        centerAngle.Y = (float)(centerAngle.Y + cy);


                    }
                    else if(e2 <= 190.0)
                    {
                        double cx = centerAngle.X;
                        centerAngle.X = (float)(cx - rectAngle.Width * 0.5);
                    }
                    else if(e2 <= 260.0)
                    {
                        double cx = centerAngle.X;
                        centerAngle.X = (float)(cx - rectAngle.Width * 0.5);

                        double cy = centerAngle.Y;
                        centerAngle.Y = (float)(cy - rectAngle.Height * 0.5);


                    }
                    else if(e2 <= 280.0)
                    {
                        double cy = centerAngle.Y;
                        centerAngle.Y = (float)(cy - rectAngle.Height * 0.5);
                    }
                    else if(e2 <= 350.0)
                    {
                        double cx = rectAngle.Width * 0.5;
                        centerAngle.X = (float)(centerAngle.X + cx);

                        double cy = centerAngle.Y;
                        centerAngle.Y = (float)(cy - rectAngle.Height * 0.5);


                    }
                    else
                    {
                        double cx = rectAngle.Width * 0.5;
                        centerAngle.X = (float)(centerAngle.X + cx);
                    }

                    // The fill box is rebuilt around the shifted centre so it lines up with the
                    // centred string drawn later.
                    rectAngle.X = (float)(centerAngle.X - rectAngle.Width * 0.5);
                    rectAngle.Y = (float)(centerAngle.Y - rectAngle.Height * 0.5);
                }
                else
                {
                    drawAngle = false;
                }
            }

            Math.PointF crossPoint1 = new Math.PointF(this.crossPoint1);
            Math.PointF crossPoint2 = new Math.PointF(this.crossPoint2);

            RectangleF rectLengthZ = new RectangleF();
            RectangleF rectLengthY = new RectangleF();
            RectangleF rectLengthX = new RectangleF();
            RectangleF rectLength = new RectangleF();

            // A leg label is drawn only when it has text and its leg has length; IsNearXY drops
            // legs whose two ends nearly coincide.
            bool drawLengthZ = !string.IsNullOrEmpty(this.lengthZText);
            drawLengthZ &= !crossPoint2.IsNearXY(endf);
            if(drawLengthZ)
            {
                // Each leg label is centred on the midpoint of its leg.
                Math.PointF pf1 = (crossPoint2 + endf) * 0.5f;

                rectLengthZ = this.GetMeasureTextRect(drawingResource, pf1, this.lengthZText, font, bgBrush, stringFormat);
            }

            bool drawLengthY = !(string.IsNullOrEmpty(this.lengthYText));
            drawLengthY &= !(crossPoint1.IsNearXY(crossPoint2));
            if(drawLengthY)
            {
                Math.PointF pf1 = (crossPoint1 + crossPoint2) * 0.5f;

                rectLengthY = this.GetMeasureTextRect(drawingResource, pf1, this.lengthYText, font, bgBrush, stringFormat);
            }

            bool drawLengthX = !string.IsNullOrEmpty(this.lengthXText);
            drawLengthX &= !(startf.IsNearXY(crossPoint1));
            if(drawLengthX)
            {
                Math.PointF pf1 = (startf + crossPoint1) * 0.5f;

                rectLengthX = this.GetMeasureTextRect(drawingResource, pf1, this.lengthXText, font, bgBrush, stringFormat);
            }

            if(!string.IsNullOrEmpty(this.lengthText))
            {
                Math.PointF pf1 = (startf + endf) * 0.5f;

                rectLength = this.GetMeasureTextRect(drawingResource, pf1, this.lengthText, font, bgBrush, stringFormat);
            }

            // If the angle box or any drawn leg box overlaps another label box, every leg label is
            // hidden; the angle and main length labels are still drawn.
            bool drawText = true;

            if((drawAngle && (rectLengthZ.IntersectsWith(rectAngle) || rectLengthY.IntersectsWith(rectAngle) || rectLengthX.IntersectsWith(rectAngle))) ||
               (drawLengthZ && (rectLengthZ.IntersectsWith(rect: rectLength) || rectLengthZ.IntersectsWith(rectLengthX) || rectLengthZ.IntersectsWith(rectLengthY))) ||
               (drawLengthY && (rectLengthY.IntersectsWith(rect: rectLength) || rectLengthY.IntersectsWith(rectLengthX))) ||
               (drawLengthX && (rectLengthX.IntersectsWith(rect: rectLength))))
            {
                drawText = false;
            }

            // Thin dotted pen whose width and dash values are divided by the scale, for the leg
            // guide lines.
            Pen pppp = new Pen(drawingResource.Pen.Color, (float)(1.0/drawingResource.Scale));

            pppp.DashStyle = DashStyle.Custom;
            float[] pattern = new float[2];
            pattern[0] = (float)(1.0/drawingResource.Scale);
            pattern[1] = (float)(1.0/drawingResource.Scale);
            pppp.DashPattern = pattern;

            // Leg lines are drawn whenever the leg is shown, even when its text is hidden by the
            // overlap rule.
            if(drawLengthZ) { this.DrawLine(drawingResource, pppp, this.crossPoint2, this.e); }
            if(drawLengthY) { this.DrawLine(drawingResource, pppp, this.crossPoint1, this.crossPoint2); }
            if(drawLengthX) { this.DrawLine(drawingResource, pppp, this.s, this.crossPoint1); }
            
            pppp?.Dispose();

            // Midpoints are recomputed here and match those used for the label boxes above.
            if(drawText)
            {
                if(drawLengthZ)
                {
                    Math.PointF pf1 = (crossPoint2 + endf) * 0.5f;

                    this.DrawMeasureText(drawingResource, pf1, this.lengthZText, font, bgBrush, stringFormat, rectLengthZ);
                }

                if(drawLengthY)
                {
                    Math.PointF pf1 = (crossPoint1 + crossPoint2) * 0.5f;

                    this.DrawMeasureText(drawingResource, pf1, this.lengthYText, font, bgBrush, stringFormat, rectLengthY);
                }

                if(drawLengthX)
                {
                    Math.PointF pf1 = (startf + crossPoint1) * 0.5f;

                    this.DrawMeasureText(drawingResource, pf1, this.lengthXText, font, bgBrush, stringFormat, rectLengthX);
                }
            }

            if(drawAngle)
            {
                // Background box first, so the arc and text stay readable over any line beneath.
                drawingResource.Graphics.FillRectangle(bgBrush, rectAngle);

                float sweepAngle = (float)arc.SweepAngle;
                float startAngle = (float)arc.StartAngle;

                float radius = (float)arc.Radius;
                float diameter = radius * 2.0f;

                // DrawArc takes the square bounding the circle centred on s, plus start and sweep
                // in degrees.
                float y = (float)(startf.Y - radius);
                float x = (float)(startf.X - radius);

                drawingResource.Graphics.DrawArc(drawingResource.Pen, x, y, diameter, diameter, startAngle, sweepAngle);

                PointF centerAnglef = centerAngle;
                string angleText = this.angleText;
                drawingResource.Graphics.DrawString(angleText, font, drawingResource.Brush, centerAnglef, stringFormat);
            }

            // The main length label is drawn last so it sits on top of everything else.
            if(!string.IsNullOrEmpty(this.lengthText))
            {
                Math.PointF pf1 = (startf + endf) * 0.5f;

                this.DrawMeasureText(drawingResource, pf1, this.lengthText, font, bgBrush, stringFormat, rectLength);
            }

            // The font is created per Draw call and released here.
            font?.Dispose();

            GC.KeepAlive(this);
        }

        internal override void Export(ExportResource exportResource)
        {
        }

        /// <summary>
        /// Measures text with the centred format and returns a box of that size centred on center:
        /// a 30 × 12 string at (100, 50) gives (85, 44, 30, 12).
        /// </summary>
        RectangleF GetMeasureTextRect(DrawingResource drawingResource, Math.PointF center, string text, Font font, Brush brush, StringFormat stringFormat)
        {
            RectangleF ret = new RectangleF();

            PointF pf = center;

            SizeF sz1 = drawingResource.Graphics.MeasureString(text, font, pf, stringFormat);
            ret.Size = sz1;

            double cx = center.X - ret.Width * 0.5;
            ret.X = (float)cx;

            double cy = center.Y - ret.Height * 0.5;
            ret.Y = (float)cy;

            GC.KeepAlive(this);

            return ret;
        }

        /// <summary>
        /// Does nothing for empty text; otherwise fills rectLength with the background colour, then
        /// draws the text centred on center.
        /// </summary>
        void DrawMeasureText(DrawingResource drawingResource, Math.PointF center, string text, Font font, Brush brush, StringFormat stringFormat, RectangleF rectLength)
        {
            if(!string.IsNullOrEmpty(text))
            {
                Brush bgBrush = new SolidBrush(drawingResource.BackgroundColor);

                drawingResource.Graphics.FillRectangle(bgBrush, rectLength);

                PointF pf = center;

                drawingResource.Graphics.DrawString(text, font, drawingResource.Brush, pf, stringFormat);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Any exception from Graphics.DrawLine is discarded, and Draw goes on with the next part
        /// of the mark.
        /// </summary>
        void DrawLine(DrawingResource drawingResource, Pen pen, PointF start, PointF end)
        {
            try
            {
                drawingResource.Graphics.DrawLine(pen, start, end);
            }
            catch(Exception)
            {
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws with the pen last set on drawingResource.
        /// </summary>
        void DrawLine(DrawingResource drawingResource, PointF start, PointF end)
        {            
            this.DrawLine(drawingResource, drawingResource.Pen, start, end);

            GC.KeepAlive(this);
        }
    }
}
