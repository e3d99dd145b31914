/*
 * Collects drawing primitives into one PrimitiveList that this object owns, stamping each new
 * primitive with the PenColor, PenWidth and PenPattern values held at the moment it is added.
 * Overloads that take EnvelopeData pass the shape to Envelope first. If that returns a list, each
 * piece is added as its own primitive; if it returns null, the whole shape is added; if the
 * EnvelopeData itself is null, the plain overload runs. With EnvelopeData, rectangles, polygons
 * and polylines are broken into single Line primitives segment by segment. Hatch overloads turn a
 * shape into JointLine arrays through Hatching and add them as polylines. Paint overloads build
 * PaintArea primitives that also carry the AlphaPaint and AlwaysPaint flags.
 */
using MarshalAs=System.Runtime.InteropServices.MarshalAsAttribute;
using UnmanagedType=System.Runtime.InteropServices.UnmanagedType;

using System;
using System.Collections.Generic;

using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Primitives
{
    /// <summary>
    /// Implements IAddDrawItem for vector tools.
    /// </summary>
    public class PrimitiveCreator : IAddDrawItem
    {
        /// <summary>
        /// Created once in the constructor and never reassigned. Every Add method appends to this
        /// same instance.
        /// </summary>
        private PrimitiveList list;
        
        /// <summary>
        /// The pen values are shorts, so each Add copies them into the new primitive. Changing them
        /// later affects only primitives added afterwards.
        /// </summary>
        public short PenColor;
        public short PenWidth;
        public short PenPattern;

        /// <summary>
        /// These two flags are copied only by AddPaint(PointArray). No other primitive type reads
        /// them.
        /// </summary>
        public bool AlphaPaint;
        public bool AlwaysPaint;
        
        public PrimitiveCreator()
        {
            list = new PrimitiveList();
        }

        /// <summary>
        /// Returns the field itself, so callers see and can change the live list that later Add
        /// calls keep appending to.
        /// </summary>
        public PrimitiveList List
        {
            get
            {
                return list;
            }
        }
        
        public int Count
        {
            get
            {
                int result = list.Count;
                // Keeps this instance reachable until the count has been read. It has no effect on
                // the value returned.
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Clear the list of all primitives.
        /// </summary>
        public void Clear()
        {
            list.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A non-empty list from Envelope adds one Line per piece. An empty list adds nothing. A
        /// null list falls back to the whole line, built from its two end points.
        /// </summary>
        public virtual void AddLine(Math.Line line, EnvelopeData envelopeData)
        {
            if(envelopeData == null)
            {
                AddLine(line);
                return;
            }
            
            List<Math.Line> list;
            list = envelopeData.Envelope(line.S, line.E);
            
            if(list != null)
            {
                foreach(Math.Line l in list)
                {
                    AddLine(l.S, l.E);
                }
            }
            else
            {
                AddLine(line.S, line.E);
            }            
        }

        /// <summary>
        /// Add a line defined by the end points.
        /// </summary>
        /// <param name="s">start point</param>
        /// <param name="e">end point</param>
        public virtual void AddLine(Math.Point s, Math.Point e, EnvelopeData envelopeData)
        {
            // Same flow as the Line overload, but the envelope is computed directly from s and e.
            // Pieces are added through AddLine(Point, Point), so each becomes its own Line
            // primitive with the current pen.
            if(envelopeData == null)
            {
                AddLine(s, e);
                return;
            }
            
            List<Math.Line> list;
            list = envelopeData.Envelope(s, e);
            
            if(list != null)
            {
                foreach(Math.Line line in list)
                {
                    AddLine(line.S, line.E);
                }
            }
            else
            {
                AddLine(s, e);
            }
        }

        /// <summary>
        /// Add a line.
        /// </summary>
        /// <param name="line">line</param>
        public virtual void AddLine(Math.Line line)
        {
            ValleLia.Primitives.Line p;
            
            // The Math.Line is assigned to Shape as a whole. Both end points therefore come from
            // the argument unchanged.
            p = new ValleLia.Primitives.Line();
            p.PenColor = this.PenColor;
            p.PenWidth = this.PenWidth;
            p.PenPattern = this.PenPattern;
            p.Shape = line;
            
            list.Add(p);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Add a line defined by the end points.
        /// </summary>
        /// <param name="s">start point</param>
        /// <param name="e">end point</param>
        public virtual void AddLine(PointF s, PointF e)
        {
            ValleLia.Primitives.Line v;
            Math.Point t;
            Math.Point u;
            
            v = new ValleLia.Primitives.Line();
            v.PenColor = this.PenColor;
            v.PenWidth = this.PenWidth;
            v.PenPattern = this.PenPattern;
            // Each PointF is turned into a Math.Point by the conversion between the two types
            // before it is stored in Shape.
            u = s;
            v.Shape.S = u;
            t = e;
            v.Shape.E = t;
            
            list.Add(v);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Add a line defined by the end points.
        /// </summary>
        /// <param name="s">start point</param>
        /// <param name="e">end point</param>
        public virtual void AddLine(Math.Point s, Math.Point e)
        {
            ValleLia.Primitives.Line v;
            
            v = new ValleLia.Primitives.Line();
            v.PenColor = this.PenColor;
            v.PenWidth = this.PenWidth;
            v.PenPattern = this.PenPattern;
            v.Shape.S = s;
            v.Shape.E = e;
            
            list.Add(v);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Envelope pieces of a circle come back as arcs and are added through AddArc(Arc). An
        /// enveloped circle therefore ends up as Arc primitives, never as a Circle primitive.
        /// </summary>
        public virtual void AddCircle(Math.Circle circle, EnvelopeData envelopeData)
        {
            if(envelopeData == null)
            {
                AddCircle(circle);
                return;
            }
            
            List<Math.Arc> list;
            list = envelopeData.Envelope(circle);
            
            if(list != null)
            {
                foreach(Math.Arc a in list)
                {
                    AddArc(a);
                }
            }
            else
            {
                AddCircle(circle);
            }            
        }

        /// <summary>
        /// Add a circle.
        /// </summary>
        /// <param name="circle">circle</param>
        public virtual void AddCircle(Math.Circle circle)
        {
            ValleLia.Primitives.Circle v;
            
            v = new ValleLia.Primitives.Circle();
            v.PenColor = this.PenColor;
            v.PenWidth = this.PenWidth;
            v.PenPattern = this.PenPattern;
            v.Shape = circle;

            list.Add(v);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Envelope pieces come back as elliptical arcs. An enveloped ellipse ends up as EllipseArc
        /// primitives, or as one Ellipse primitive when Envelope returns null.
        /// </summary>
        public virtual void AddEllipse(Math.Ellipse ellipse, EnvelopeData envelopeData)
        {
            if(envelopeData == null)
            {
                AddEllipse(ellipse);
                return;
            }
            
            List<Math.EllipseArc> list;
            list = envelopeData.Envelope(ellipse);
            
            if(list != null)
            {
                foreach(Math.EllipseArc a in list)
                {
                    AddEllipseArc(a);
                }
            }
            else
            {
                AddEllipse(ellipse);
            }            
        }

        /// <summary>
        /// Add an ellipse.
        /// </summary>
        /// <param name="ellipse">ellipse</param>
        public virtual void AddEllipse(Math.Ellipse ellipse)
        {
            ValleLia.Primitives.Ellipse v;
            
            v = new ValleLia.Primitives.Ellipse();
            v.PenColor = this.PenColor;
            v.PenWidth = this.PenWidth;
            v.PenPattern = this.PenPattern;
            v.Shape = ellipse;

            list.Add(v);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Each piece is added through the single-argument AddArc. Pieces are therefore not passed
        /// to Envelope a second time.
        /// </summary>
        public virtual void AddArc(Math.Arc arc, EnvelopeData envelopeData)
        {
            if(envelopeData == null)
            {
                AddArc(arc);
                return;
            }
            
            List<Math.Arc> list;
            list = envelopeData.Envelope(arc);
            
            if(list != null)
            {
                foreach(Math.Arc a in list)
                {
                    AddArc(a);
                }
            }
            else
            {
                AddArc(arc);
            }            
        }

        /// <summary>
        /// Add an arc defined by a circle and angles.
        /// </summary>
        /// <param name="circle">circle</param>
        /// <param name="startAngle">start angle in radians</param>
        /// <param name="sweepAngle">sweep angle in radians</param>
        public virtual void AddArc(Math.Circle circle, double startAngle, double sweepAngle)
        {
            Math.Arc arc;
            
            // Copies centre, normal, vector and radius from the circle, then takes the arc's span
            // from the angles. For example, a start of 0 with a sweep of π/2 gives a quarter of
            // the circle. No envelope is applied.
            arc = new Math.Arc();
            arc.Center = circle.Center;
            arc.Normal = circle.Normal;
            arc.Vector = circle.Vector;
            arc.Radius = circle.Radius;
            arc.StartAngle = startAngle;
            arc.SweepAngle = sweepAngle;
            
            AddArc(arc);
        }

        /// <summary>
        /// Add an arc.
        /// </summary>
        /// <param name="arc">arc</param>
        public virtual void AddArc(Math.Arc arc)
        {
            ValleLia.Primitives.Arc v;
            
            v = new ValleLia.Primitives.Arc();
            v.PenColor = this.PenColor;
            v.PenWidth = this.PenWidth;
            v.PenPattern = this.PenPattern;
            v.Shape = arc;

            list.Add(v);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same flow as AddEllipse with EnvelopeData. Envelope output, or the original arc when it
        /// returns null, is added as EllipseArc primitives.
        /// </summary>
        public virtual void AddEllipseArc(Math.EllipseArc ellipseArc, EnvelopeData envelopeData)
        {
            if(envelopeData == null)
            {
                AddEllipseArc(ellipseArc);
                return;
            }
            
            List<Math.EllipseArc> list;
            list = envelopeData.Envelope(ellipseArc);
            
            if(list != null)
            {
                foreach(Math.EllipseArc a in list)
                {
                    AddEllipseArc(a);
                }
            }
            else
            {
                AddEllipseArc(ellipseArc);
            }            
        }

        /// <summary>
        /// Add an elliptical arc.
        /// </summary>
        /// <param name="ellipseArc">elliptical arc</param>
        public virtual void AddEllipseArc(Math.EllipseArc ellipseArc)
        {
            ValleLia.Primitives.EllipseArc a;
            
            a = new ValleLia.Primitives.EllipseArc();
            a.PenColor = this.PenColor;
            a.PenWidth = this.PenWidth;
            a.PenPattern = this.PenPattern;
            a.Shape = ellipseArc;

            list.Add(a);
            GC.KeepAlive(this);
        }
        
        public virtual void AddRectangle(Math.Rectangle rectangle, EnvelopeData envelopeData)
        {
            if(envelopeData == null)
            {
                AddRectangle(rectangle);
                return;
            }

            // With an envelope, the rectangle's edge points go through the closed-polyline path.
            // The outline therefore ends up as separate Line primitives rather than one Rectangle
            // primitive.
            AddPolyline(rectangle.GetEdgePointArray(), true, envelopeData);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Add a rectangle.
        /// </summary>
        /// <param name="rectangle">rectangle</param>
        public virtual void AddRectangle(Math.Rectangle rectangle)
        {
            ValleLia.Primitives.Rectangle rect;

            rect = new ValleLia.Primitives.Rectangle();
            rect.PenColor = this.PenColor;
            rect.PenWidth = this.PenWidth;
            rect.PenPattern = this.PenPattern;
            rect.Shape = rectangle;
            
            list.Add(rect);
            GC.KeepAlive(this);
        }
        
        public virtual void AddPolygon(Math.Polygon polygon, EnvelopeData envelopeData)
        {
            if(envelopeData == null)
            {
                AddPolygon(polygon);
                return;
            }

            // As with rectangles, an enveloped polygon becomes Line primitives along its closed
            // edge loop. Without an envelope it is stored as one RegularPolygon.
            AddPolyline(polygon.GetEdgePointArray(), true, envelopeData);
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Add a polygon.
        /// </summary>
        /// <param name="polygon">polygon</param>
        public virtual void AddPolygon(Math.Polygon polygon)
        {
            RegularPolygon poly;

            poly = new RegularPolygon();
            poly.PenColor = this.PenColor;
            poly.PenWidth = this.PenWidth;
            poly.PenPattern = this.PenPattern;
            poly.Shape = polygon;
            
            list.Add(poly);
            GC.KeepAlive(this);
        }
        
        public virtual void AddPolyline(List<PointFArray> pointsArray, EnvelopeData envelopeData)
        {
            if(envelopeData == null)
            {
                AddPolyline(pointsArray);
                return;
            }

            // Arrays with fewer than two points are skipped here, and each remaining array is
            // treated as open. The overload without EnvelopeData adds every array, short ones
            // included.
            foreach(PointFArray a in pointsArray)
            {
                if(a.Count > 1)
                {
                    AddPolyline(a, false, envelopeData);
                }
            }
        }

        public virtual void AddPolyline(PointFArray points, [MarshalAs(UnmanagedType.U1)] bool closed, EnvelopeData envelopeData)
        {
            if(envelopeData == null)
            {
                AddPolyline(points, closed);
                return;
            }
            // Zero or one point gives no segment, so nothing is added.
            if(points.Count <= 1)
            {
                GC.KeepAlive(this);
                return;
            }

            Math.Point point0;
            Math.Point point1;
            PointF pointF0;
            PointF pointF1;
            
            int i1;
            int i2;
            
            pointF0 = new PointF();
            pointF1 = new PointF();
            pointF0 = points[0];
            
            // i1 is one past the last end index. For three points, open gives i1 = 3 and segments
            // p0-p1 and p1-p2. Closed gives i1 = 4 and adds p2-p0.
            i1 = points.Count;
            if(closed)
            {
                i1 += 1;
            }
            
            i2 = 1;
            if(i2 < i1)
            {
                do
                {
                    // Only the extra closing step reaches i2 == Count. There the segment runs back
                    // to the first point.
                    if(i2 < points.Count)
                    {
                        pointF1 = points[i2];
                    }
                    else
                    {
                        pointF1 = points[0];
                    }
                    
                    point0 = pointF0;
                    point1 = pointF1;
                    
                    List<Math.Line> envelopeList;
                    envelopeList = envelopeData.Envelope(point0, point1);
        
                    if(envelopeList != null)
                    {
                        foreach(Math.Line line in envelopeList)
                        {
                            AddLine(line.S, line.E);
                        }
                    }
                    else
                    {
                        // When Envelope returns null, the segment is added unchanged from the two
                        // PointF values.
                        AddLine(pointF0, pointF1);
                    }
    
                    // The end of this segment becomes the start of the next one, so segments join
                    // point to point.
                    pointF0 = pointF1;
                    
                    ++i2;
                }while(i2 < i1);
            }
        }
                
        /// <summary>
        /// Works like the PointFArray overload, but an open array whose last point IsNearXY to its
        /// first is treated as closed.
        /// </summary>
        public virtual void AddPolyline(PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed, EnvelopeData envelopeData)
        {
            if(envelopeData == null)
            {
                AddPolyline(points, closed);
                return;
            }
            if(points.Count <= 1)
            {
                GC.KeepAlive(this);
                return;
            }

            int i1;
            int i2;

            int pcount;
            
            Math.Point point0;
            Math.Point point1;
            
            PointF pointF0;
            PointF pointF1;
            
            pcount = points.Count;
            
            // if closed is false and end points overlap the shape
            // is closed
            if(!closed)
            {
                Math.Point p1;
                Math.Point p2;
                
                p1 = points[points.Count-1];
                p2 = points[0];
                // Example: four points where the last lies near the first gives pcount = 3 and
                // closed = true. The segments are p0-p1, p1-p2 and p2-p0, so the near-duplicate
                // last point is dropped and the loop closes exactly on p0.
                if(p2.IsNearXY(p1))
                {
                    closed = true;
                    --pcount;
                }
            }
            
            pointF0 = new PointF();
            pointF1 = new PointF();

            // Points are converted to PointF through an explicit cast here and converted back to
            // Math.Point before Envelope is called.
            pointF0 = (PointF)points[0];
            
            if(closed)
            {
                i1 = pcount + 1;
            }
            else
            {
                i1 = pcount;
            }
            
            i2 = 1;
            if(i2 < i1)
            {
                do
                {
                    if(i2 < pcount)
                    {
                        pointF1 = (PointF)points[i2];
                    }
                    else
                    {
                        pointF1 = (PointF)points[0];
                    }

                    // point0 holds the segment end and point1 its start. The call below passes
                    // point1 first, so Envelope still sees the segment in the same start-to-end
                    // order as pointF0 to pointF1.
                    point0 = pointF1;
                    point1 = pointF0;
                    
                    List<Math.Line> envelopeList;
                    envelopeList = envelopeData.Envelope(point1, point0);
        
                    if(envelopeList != null)
                    {
                        foreach(Math.Line line in envelopeList)
                        {
                            AddLine(line.S, line.E);
                        }
                    }
                    else
                    {
                        AddLine(pointF0, pointF1);
                    }
    
                    pointF0 = pointF1;
                    
                    ++i2;
                }while(i2 < i1);
            }
        }
        
        /// <summary>
        /// Each JointLine's Items go to the matching AddPolyline overload without any envelope. An
        /// empty array adds nothing.
        /// </summary>
        public virtual void AddPolyline(JointLine[] jointLines)
        {
            int i;
            
            i = 0;
            if(i < jointLines.Length)
            {
                do
                {
                    JointLine jl = jointLines[i];
                    AddPolyline(jl.Items);
                    ++i;
                }while(i < jointLines.Length);
            }

            GC.KeepAlive(this);
        }

        public virtual void AddPolyline(JointLine jointLine)
        {
            AddPolyline(jointLine.Items);
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Each array is added as one open Polyline, whatever its point count.
        /// </summary>
        public virtual void AddPolyline(List<PointFArray> pointsArray)
        {
            foreach(PointFArray a in pointsArray)
            {
                AddPolyline(a, false);
            }
        }
        
        /// <summary>
        /// Same as the List overload. Every element becomes an open Polyline in array order.
        /// </summary>
        public virtual void AddPolyline(PointFArray[] pointsArray)
        {
            int i;
            
            i = 0;
            if(i < pointsArray.Length)
            {
                do
                {
                    AddPolyline(pointsArray[i], false);
                    ++i;
                }while(i < pointsArray.Length);
            }
        }

        public virtual void AddPolyline(PointFArray points, [MarshalAs(UnmanagedType.U1)] bool closed)
        {
            ValleLia.Primitives.Polyline pl;
            int i;
            
            // An empty array still adds a Polyline with no points, because the copy loop is
            // skipped but the primitive is appended.
            pl = new Polyline();
            pl.PenColor = this.PenColor;
            pl.PenWidth = this.PenWidth;
            pl.PenPattern = this.PenPattern;
            pl.Closed = closed;

            i = 0;
            if(i < points.Count)
            {
                do
                {
                    Math.Point p;
                    // Points are copied one at a time, each converted from PointF to Math.Point.
                    PointF pfloat = points[i];
                    p = pfloat;
                    pl.Points.Add(p);
                    ++i;
                }while(i < points.Count);
            }
            
            list.Add(pl);
            
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// The whole PointArray is passed to Points.Add in one call, rather than point by point as
        /// in the PointFArray overload.
        /// </summary>
        public virtual void AddPolyline(PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed)
        {
            ValleLia.Primitives.Polyline pl;
            
            pl = new Polyline();
            pl.PenColor = this.PenColor;
            pl.PenWidth = this.PenWidth;
            pl.PenPattern = this.PenPattern;
            pl.Closed = closed;
            pl.Points.Add(points);
            
            list.Add(pl);
            
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Builds a closed four-point polyline. The corners are joined in the argument order p0,
        /// p1, p2, p3 and then back to p0.
        /// </summary>
        public virtual void AddPolyline(Math.Point p0, Math.Point p1, Math.Point p2, Math.Point p3)
        {
            ValleLia.Primitives.Polyline pl;
            
            pl = new Polyline();
            pl.PenColor = this.PenColor;
            pl.PenWidth = this.PenWidth;
            pl.PenPattern = this.PenPattern;
            pl.Closed = true;
            pl.Points.Add(p0);
            pl.Points.Add(p1);
            pl.Points.Add(p2);
            pl.Points.Add(p3);
            
            list.Add(pl);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Stores the control points and closed flag as given. No envelope or point-count check is
        /// applied.
        /// </summary>
        public virtual void AddSpline(PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed)
        {
            ValleLia.Primitives.Spline spline;
            
            spline = new Spline();
            spline.PenColor = this.PenColor;
            spline.PenWidth = this.PenWidth;
            spline.PenPattern = this.PenPattern;
            spline.Closed = closed;
            spline.Points.Add(points);

            list.Add(spline);
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Same as AddSpline, but creates a Bezier primitive.
        /// </summary>
        public virtual void AddBezier(PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed)
        {
            ValleLia.Primitives.Bezier bezier;
            
            bezier = new Bezier();
            bezier.PenColor = this.PenColor;
            bezier.PenWidth = this.PenWidth;
            bezier.PenPattern = this.PenPattern;
            bezier.Closed = closed;
            bezier.Points.Add(points);

            list.Add(bezier);
            GC.KeepAlive(this);
        }
        
        public virtual void AddHatch(Math.Mesh mesh, ValleLia.Tools.HatchStyle hatchStyle)
        {
            JointLine[] jointLines;
            
            // Hatching computes the hatch lines for the mesh with the given style. They are added
            // as polylines with the current pen, and no envelope is applied.
            jointLines = Hatching.GetHatchLines(mesh, hatchStyle);
            
            AddPolyline(jointLines);
            GC.KeepAlive(this);
        }
                
        public virtual void AddHatch(PointArray pointArray, ValleLia.Tools.HatchStyle hatchStyle)
        {
            JointLine[] jointLines;
            
            // Same flow as the Mesh overload, with the point array as the hatch boundary.
            jointLines = Hatching.GetHatchLines(pointArray, hatchStyle);
            
            AddPolyline(jointLines);
            GC.KeepAlive(this);
        }
        
        public virtual void AddHatch(Math.Point p0, Math.Point p1, Math.Point p2, Math.Point p3, ValleLia.Tools.HatchStyle hatchStyle)
        {
            PointArray pointArray;
            JointLine[] jointLines;
            
            // The four corners are collected in argument order, so Hatching receives them as one
            // boundary.
            pointArray = new PointArray();
            pointArray.Add(p0);
            pointArray.Add(p1);
            pointArray.Add(p2);
            pointArray.Add(p3);
            
            jointLines = Hatching.GetHatchLines(pointArray, hatchStyle);
            
            AddPolyline(jointLines);
            GC.KeepAlive(this);
        }
        
        public virtual void AddHatch(Math.Polygon polygon, ValleLia.Tools.HatchStyle hatchStyle)
        {
            JointLine[] jointLines;
            
            // The polygon goes directly to Hatching, and the resulting JointLines become
            // polylines.
            jointLines = Hatching.GetHatchLines(polygon, hatchStyle);
            
            AddPolyline(jointLines);
            GC.KeepAlive(this);
        }
                
        public virtual void AddHatch(Math.Rectangle rectangle, ValleLia.Tools.HatchStyle hatchStyle)
        {
            JointLine[] jointLines;
            
            // The rectangle goes directly to Hatching, like the polygon overload.
            jointLines = Hatching.GetHatchLines(rectangle, hatchStyle);
            
            AddPolyline(jointLines);
            GC.KeepAlive(this);
        }
        
        public virtual void AddHatch(Math.Ellipse ellipse, ValleLia.Tools.HatchStyle hatchStyle)
        {
            JointLine[] jointLines;
            
            // The ellipse goes directly to Hatching, and its hatch lines become polylines with the
            // current pen.
            jointLines = Hatching.GetHatchLines(ellipse, hatchStyle);
            
            AddPolyline(jointLines);
            GC.KeepAlive(this);
        }
        
        public virtual void AddHatch(Math.Circle circle, ValleLia.Tools.HatchStyle hatchStyle)
        {
            JointLine[] jointLines;
            
            // The circle goes directly to Hatching, and its hatch lines become polylines with the
            // current pen.
            jointLines = Hatching.GetHatchLines(circle, hatchStyle);
            
            AddPolyline(jointLines);
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Adds one PaintArea per mesh face whose normal has a Z component of at least 1.0e-3.
        /// Faces with a smaller Z are skipped.
        /// </summary>
        public void AddPaint(Math.Mesh mesh)
        {
            Math.PointArray pointArray;
            
            pointArray = new Math.PointArray();
            
            foreach(Math.Mesh.Face face in mesh.Faces)
            {
                if(face.Normal.Z < 1.0e-3)
                {
                    continue;
                }

                // The same PointArray instance is cleared and refilled for every face before being
                // passed to AddPaint.
                pointArray.Clear();
                
                Math.Mesh.Vertex[] vertex = face.Vertexs;
                
                // The vertices are read in reverse, so v0 is vertex[3] and v3 is vertex[0].
                Math.Mesh.Vertex v3 = vertex[0];
                Math.Mesh.Vertex v2 = vertex[1];
                Math.Mesh.Vertex v1 = vertex[2];
                Math.Mesh.Vertex v0 = vertex[3];
                
                // If vertex[2] and vertex[3] differ, the face is a quad with points vertex[3],
                // vertex[2], vertex[1], vertex[0]. Otherwise it is a triangle with vertex[2],
                // vertex[1], vertex[0], which leaves out the repeated vertex.
                if(v1 != v0)
                {
                    Math.Point point0;
                    point0 = v0.Point;
                    pointArray.Add(point0);
               
                    Math.Point point1;
                    point1 = v1.Point;
                    pointArray.Add(point1);
                        
                    Math.Point point2;
                    point2 = v2.Point;
                    pointArray.Add(point2);
     
                    Math.Point point3;
                    point3 = v3.Point;
                    pointArray.Add(point3);
                }
                else
                {
                    Math.Point point0;
                    point0 = v1.Point;
                    pointArray.Add(point0);
                
                    Math.Point point1;
                    point1 = v2.Point;
                    pointArray.Add(point1);
                        
                    Math.Point point2;
                    point2 = v3.Point;
                    pointArray.Add(point2);
                }
                
                AddPaint(pointArray);
            }
        }

        public void AddPaint(PointArray pointArray)
        {
            PaintArea p;
            
            // Besides the pen values, each PaintArea gets ShowPaint set to true and the current
            // AlphaPaint and AlwaysPaint flags. Its outline comes from SetPoints.
            p = new PaintArea();
            p.PenColor = this.PenColor;
            p.PenWidth = this.PenWidth;
            p.PenPattern = this.PenPattern;
            p.ShowPaint = true;
            p.AlphaPaint = AlphaPaint;
            p.AlwaysPaint = AlwaysPaint;
            p.SetPoints(pointArray);
            
            list.Add(p);
            GC.KeepAlive(this);
        }
        
        public void AddPaint(Math.Point p0, Math.Point p1, Math.Point p2, Math.Point p3)
        {
            PointArray pointArray;
            
            // The four corners are collected in argument order into a new array, which then
            // becomes one PaintArea.
            pointArray = new PointArray();
            
            pointArray.Add(p0);
            pointArray.Add(p1);
            pointArray.Add(p2);
            pointArray.Add(p3);
            
            AddPaint(pointArray);
        }

        public void AddPaint(Math.Polygon polygon)
        {
            // The polygon's edge points become the outline of one PaintArea.
            AddPaint(polygon.GetEdgePointArray());
            GC.KeepAlive(this);
        }
               
        public void AddPaint(Math.Rectangle rectangle)
        {
            // The rectangle's edge points become the outline of one PaintArea.
            AddPaint(rectangle.GetEdgePointArray());
            GC.KeepAlive(this);
        }
        
        public void AddPaint(Math.Ellipse ellipse)
        {
            PointArray pointArray;
            
            // The PointArray returned by Divide becomes the PaintArea outline.
            pointArray = ellipse.Divide();
            
            AddPaint(pointArray);

            GC.KeepAlive(this);
        }
        
        public void AddPaint(Math.Circle circle)
        {
            PointArray pointArray;
            
            // As with the ellipse, the points from the circle's Divide become one PaintArea
            // outline.
            pointArray = circle.Divide();
            
            AddPaint(pointArray);

            GC.KeepAlive(this);
        }
    }
}
