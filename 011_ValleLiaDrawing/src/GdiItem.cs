/*
 * Turns geometric shapes into flat lists of float points that a drawing layer can replay, sorted
 * into five groups: open polylines, closed polygons, cubic Bezier splines, filled polygons and
 * single dummy points. Each group's point list is created on first use and, except for dummy
 * points, is paired with a count list holding how many points each figure added, so the flat list
 * can be split back into figures in order. Circles, ellipses and arcs become Bezier control
 * points, and straight edges become polyline pieces cut every 1000 units. A shape with a near-zero
 * size collapses to one dummy point, and one whose normal has a near-zero Z is drawn as its
 * seeming line. Overloads taking EnvelopeData ask it for the pieces to draw, fall back to the
 * plain overload when it is null or returns null, and feed each piece back through the plain
 * overloads.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	public class GdiItem : IAddDrawItem
	{
		/// <summary>
		/// PenColor, PenWidth and PenPattern start at 1; every flag starts false and every points
		/// list null, so a new item is Empty.
		/// </summary>
		public GdiItem()
		{
			this.PenColor = 1;
			this.PenWidth = 1;
			this.PenPattern = 1;
		}
		
		/// <summary>
		/// True until the first point of any kind is added, since the lists are only created on
		/// first use; no code in this class sets a list back to null, so once false it stays false.
		/// </summary>
		public bool Empty => polylinePoints == null && polygonPoints == null && splinePoints == null && fillPoints == null && dummyPoints == null;

		/// <summary>
		/// Draws a small mark at point, oriented by vector, with a side axis taken from
		/// Point.Cross(normal, vector). The mark kind is markType minus one, and any index outside
		/// 0 to 10 draws nothing. size supplies Width, Length or Diameter depending on the kind,
		/// with half the width going to each side of the axis.
		/// </summary>
		public void AddEdgeMark(EdgeMark.Type markType, EdgeMark.Direction direction, EdgeMark.Size size, Point point, Point vector, Point normal)
		{
			int markIndex = (int)markType - 1;
			switch (markIndex)
			{
			default:
				return;
			// Open three-point V with point as the tip and both arms ending size.Length behind it
			// along vector, half the width to either side. Example: width 4 and length 10 put the
			// arm ends at point - 10*vector ± 2*side.
			case 0:
			{
				Point w_YVector = Point.Cross(normal, vector);
				PointArray pointArray = new PointArray();
				double halfWidth = size.Width * 0.5;
				double backLength = -size.Length;
				Point point2 = vector * backLength + w_YVector * halfWidth + point;
				pointArray.Add(point2);
				pointArray.Add(point);
				Point point3 = vector * backLength + w_YVector * -halfWidth + point;
				pointArray.Add(point3);
				AddPolyline(pointArray, false);
				return;
			}
			// Three separate lines fan forward from point: two reach size.Length ahead at half the
			// width to each side, and the middle one reaches twice that length. Example: length 5
			// puts the side ends 5 ahead and the middle end 10 ahead.
			case 1:
			{
				Point w_YVector2 = Point.Cross(normal, vector);
				double halfWidth2 = size.Width * 0.5;
				Point point4 = w_YVector2 * halfWidth2;
				float length = size.Length;
				double markLength = length;
				Point point5 = vector * markLength + point4 + point;
				AddLine(point, point5);
				Point point6 = w_YVector2 * -halfWidth2;
				Point point7 = vector * markLength + point6 + point;
				AddLine(point, point7);
				Point point8 = vector * (length * 2.0) + point;
				AddLine(point, point8);
				return;
			}
			// Circle outline of size.Diameter centred on point, in the plane given by normal and
			// vector; it goes to the spline list through AddCircle.
			case 2:
			{
				Circle circle = new Circle();
				circle.Center = point;
				circle.Normal = normal;
				circle.Vector = vector;
				circle.Radius = size.Diameter * 0.5;
				AddCircle(circle);
				return;
			}
			// The same circle, but its outline from circle.Divide() goes to the fill list instead
			// of the spline list.
			case 3:
			{
				Circle circle2 = new Circle();
				circle2.Center = point;
				circle2.Normal = normal;
				circle2.Vector = vector;
				circle2.Radius = size.Diameter * 0.5;
				PointArray w_pointArray = circle2.Divide();
				AddFillPolygon(w_pointArray);
				return;
			}
			// Closed triangle outline with its tip at point and the two back corners placed as in
			// case 0; passing closed as true means that, unless an edge cut splits it, it is
			// stored as a polygon.
			case 4:
			{
				Point w_YVector3 = Point.Cross(normal, vector);
				PointArray pointArray2 = new PointArray();
				pointArray2.Add(point);
				double halfWidth3 = size.Width * 0.5;
				Point point9 = w_YVector3 * halfWidth3;
				double backLength2 = -size.Length;
				Point point10 = vector * backLength2 + point9 + point;
				pointArray2.Add(point10);
				Point point11 = w_YVector3 * -halfWidth3;
				Point point12 = vector * backLength2 + point11 + point;
				pointArray2.Add(point12);
				AddPolyline(pointArray2, true);
				return;
			}
			// The same triangle as case 4, sent to the fill list; AddFillPolygon drops it if its
			// corners coincide.
			case 5:
			{
				Point w_YVector4 = Point.Cross(normal, vector);
				PointArray pointArray3 = new PointArray();
				pointArray3.Add(point);
				double halfWidth4 = size.Width * 0.5;
				Point point13 = w_YVector4 * halfWidth4;
				double backLength3 = -size.Length;
				Point point14 = vector * backLength3 + point13 + point;
				pointArray3.Add(point14);
				Point point15 = w_YVector4 * -halfWidth4;
				Point point16 = vector * backLength3 + point15 + point;
				pointArray3.Add(point16);
				AddFillPolygon(pointArray3);
				return;
			}
			// One diagonal through point, from -halfWidth*(vector+side) to
			// +halfWidth*(vector+side). Only Width is read, so the stroke spans the width along
			// both axes.
			case 6:
			{
				Point w_XVector = Point.Cross(normal, vector);
				double halfWidth5 = size.Width * 0.5;
				Point point17 = w_XVector * halfWidth5;
				Point point18 = vector * halfWidth5 + point17 + point;
				double negHalfWidth = -halfWidth5;
				Point point19 = w_XVector * negHalfWidth;
				Point point20 = vector * negHalfWidth + point19 + point;
				AddLine(point20, point18);
				return;
			}
			// The other diagonal, from -halfWidth*vector + halfWidth*side to +halfWidth*vector -
			// halfWidth*side.
			case 7:
			{
				Point w_XVector2 = Point.Cross(normal, vector);
				double halfWidth6 = size.Width * 0.5;
				double negHalfWidth2 = -halfWidth6;
				Point point21 = w_XVector2 * negHalfWidth2;
				Point point22 = vector * halfWidth6 + point21 + point;
				Point point23 = w_XVector2 * halfWidth6;
				Point point24 = vector * negHalfWidth2 + point23 + point;
				AddLine(point24, point22);
				return;
			}
			// Both diagonals of cases 6 and 7, drawn as two separate lines that cross at point.
			case 8:
			{
				Point w_XVector3 = Point.Cross(normal, vector);
				double halfWidth7 = size.Width * 0.5;
				Point point25 = w_XVector3 * halfWidth7;
				Point point26 = vector * halfWidth7 + point25 + point;
				double negHalfWidth3 = -halfWidth7;
				Point point27 = w_XVector3 * negHalfWidth3;
				Point point28 = vector * negHalfWidth3 + point27 + point;
				AddLine(point28, point26);
				Point point29 = w_XVector3 * negHalfWidth3;
				Point point30 = vector * halfWidth7 + point29 + point;
				Point point31 = w_XVector3 * halfWidth7;
				Point point32 = vector * negHalfWidth3 + point31 + point;
				AddLine(point32, point30);
				return;
			}
			// Single stroke from point back size.Length and out half the width to one side. A
			// non-zero direction picks the side explicitly, and only Reverse flips it. The zero
			// value lets Text.Calc.IsReverse(vector) decide whether to flip.
			case 9:
			{
				Point w_p = Point.Cross(normal, vector);
				if (direction != 0)
				{
					if (direction == EdgeMark.Direction.Reverse)
					{
						w_p.Reverse();
					}
				}
				else if (Text.Calc.IsReverse(vector))
				{
					w_p.Reverse();
				}
				PointArray pointArray4 = new PointArray();
				pointArray4.Add(point);
				Point pt0 = w_p * (size.Width * 0.5);
				Point point33 = vector * (double)(-size.Length) + pt0 + point;
				pointArray4.Add(point33);
				AddPolyline(pointArray4, false);
				return;
			}
			// Like case 9, with the same side choice, plus a third point back on the axis. This
			// gives a two-segment open polyline running from point to the side corner and then to
			// the axis point.
			case 10:
			{
				Point w_p2 = Point.Cross(normal, vector);
				if (direction != 0)
				{
					if (direction == EdgeMark.Direction.Reverse)
					{
						w_p2.Reverse();
					}
				}
				else if (Text.Calc.IsReverse(vector))
				{
					w_p2.Reverse();
				}
				PointArray pointArray5 = new PointArray();
				pointArray5.Add(point);
				Point point34 = w_p2 * (size.Width * 0.5);
				double backLength4 = -size.Length;
				Point point35 = vector * backLength4 + point34 + point;
				pointArray5.Add(point35);
				Point pt2 = vector * backLength4 + point;
				pointArray5.Add(pt2);
				AddPolyline(pointArray5, false);
				return;
			}
			}
		}

		/// <summary>
		/// Splits the Line into its two ends so the envelope handling lives in the Point overload.
		/// </summary>
		public virtual void AddLine(Line line, EnvelopeData envelopeData)
		{
			if (envelopeData == null)
			{
				this.AddLine(line);
				return;
			}
			
			this.AddLine(line.S, line.E, envelopeData);
		}

		/// <summary>
		/// Envelope(s, e) returns the pieces of the segment to draw, or null to draw it whole. Each
		/// piece goes to the plain AddLine, so it is not enveloped again. An empty list draws
		/// nothing.
		/// </summary>
		public virtual void AddLine(Point s, Point e, EnvelopeData envelopeData)
		{
			if (envelopeData == null)
			{
				this.AddLine(s, e);
				return;
			}
			
			List<Line> list = envelopeData.Envelope(s, e);
			if (list != null)
			{
				foreach (Line line in list)
				{
					this.AddLine(line.S, line.E);
				}
				return;
			}

			this.AddLine(s, e);
		}
		
		public virtual void AddLine(Line line)
		{
			this.AddLine(line.S, line.E);
		}

		/// <summary>
		/// Appends the segment to the polyline lists as one or more two-point pieces. Each piece
		/// adds 2 to polylineCounts, so this method always grows the points list in pairs.
		/// </summary>
		public virtual void AddLine(PointF s, PointF e)
		{
			// A degenerate line is kept as a single dummy point. With a round end cap it is still
			// drawn, because the cap makes it visible as a valvavan.
			if (s.IsNearXY(e) && !EndCapRoundPen)
			{
				this.AddDummyPoint(s.Cast);
				GC.KeepAlive(this);
				return;
			}

			double dx = (double)e.X - (double)s.X;
			double dy = (double)e.Y - (double)s.Y;
			double lineLength = System.Math.Sqrt(dy * dy + dx * dx);
			
			// A segment longer than 1E+08 is not drawn; both of its ends are kept only as dummy
			// points.
			if (lineLength > 1E+08)
			{
				this.AddDummyPoint(s.Cast);
				this.AddDummyPoint(e.Cast);
				GC.KeepAlive(this);
				return;
			}
			
			var polylinePoints = this.polylinePoints;
			if (polylinePoints == null)
			{
				polylinePoints = (this.polylinePoints = new List<System.Drawing.PointF>());
			}
			var polylineCounts = this.polylineCounts;
			if (polylineCounts == null)
			{
				polylineCounts = (this.polylineCounts = new List<int>());
			}
			polylinePoints.Add(s.Cast);


			// Cut loop: while more than 1000 units remain past the last cut, a cut point is placed
			// 1000 further on. It ends the current piece and, added again, starts the next.
			// Example: length 2500 gives points s, c1000, c1000, c2000, c2000, e and counts 2, 2,
			// 2; a length of exactly 2000 gives a single cut.
			var point = new System.Drawing.PointF();
			double cutDistance = 0.0;
			if (lineLength - 0.0 > 1000.0)
			{
				do
				{
					cutDistance += 1000.0;
					double ratio = cutDistance / lineLength;
					
					// The cut point is interpolated from s in float arithmetic, matching how the
					// points are stored.
					point.X = (float)((double)(float)s.X + (double)((float)(ratio * dx)));
					point.Y = (float)((double)(float)s.Y + (double)((float)(ratio * dy)));
					polylinePoints.Add(point);
					polylineCounts.Add(2);
					polylinePoints.Add(point);
				}
				while (lineLength - cutDistance > 1000.0);
			}
			polylinePoints.Add( e.Cast);
			polylineCounts.Add(2);
			
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same handling as the PointF overload, starting from the Point coordinates; each stored
		/// point goes through Cast to System.Drawing.PointF.
		/// </summary>
		public virtual void AddLine(Point s, Point e)
		{
			if (s.IsNearXY(e) && !EndCapRoundPen)
			{
				AddDummyPoint(s.Cast);
				GC.KeepAlive(this);
				return;
			}

			double dx = e.X - s.X;
			double dy = e.Y - s.Y;
			double length = System.Math.Sqrt(dy * dy + dx * dx);
			
			if (length > 1E+08)
			{
				AddDummyPoint(s.Cast);
				AddDummyPoint(e.Cast);
				GC.KeepAlive(this);
				return;
			}
			
			var polylinePoints = this.polylinePoints;
			if (polylinePoints == null)
			{
				polylinePoints = (this.polylinePoints = new List<System.Drawing.PointF>());
			}
			var polylineCounts = this.polylineCounts;
			if (polylineCounts == null)
			{
				polylineCounts = (this.polylineCounts = new List<int>());
			}
			polylinePoints.Add(s.Cast);


			var point = new System.Drawing.PointF();
			double cutDistance = 0.0;
			if (length - 0.0 > 1000.0)
			{
				do
				{
					cutDistance += 1000.0;
					double ratio = cutDistance / length;
					point.X = (float)((double)(float)s.X + (double)((float)(ratio * dx)));
					point.Y = (float)((double)(float)s.Y + (double)((float)(ratio * dy)));
					polylinePoints.Add(point);
					polylineCounts.Add(2);
					polylinePoints.Add(point);
				}
				while (length - cutDistance > 1000.0);
			}
			polylinePoints.Add( e.Cast);
			polylineCounts.Add(2);
			
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// The degenerate and edge-on checks run before Envelope, so Envelope only sees a proper
		/// circle; an edge-on circle is enveloped as its seeming line instead. Pieces come back as
		/// arcs and are drawn with the plain AddArc.
		/// </summary>
		public virtual void AddCircle(Circle circle, EnvelopeData envelopeData)
		{
			if (envelopeData == null)
			{
				this.AddCircle(circle);
				return;
			}

			if (Calc.IsNearZero(circle.Radius))
			{
				this.AddDummyPoint(circle.Center.Cast);
				GC.KeepAlive(this);
				return;
			}
			
			if (Calc.IsNearZero(circle.Normal.Z))
			{
				Line seemingLineXY = circle.GetSeemingLineXY();
				this.AddLine(seemingLineXY, envelopeData);
				return;
			}
			
			List<Arc> list = envelopeData.Envelope(circle);
			if (list != null)
			{
				foreach (Arc arc in list)
				{
					this.AddArc(arc);
				}
				return;
			}
			
			this.AddCircle(circle);
		}

		/// <summary>
		/// A near-zero radius gives one dummy point at the center. A circle whose plane is edge-on
		/// to XY (Normal.Z near zero) is drawn as its seeming line. Otherwise four cubic Bezier
		/// quarters are stored as one 13-point spline figure.
		/// </summary>
		public virtual void AddCircle(Circle circle)
		{
			if (Calc.IsNearZero(circle.Radius))
			{
				AddDummyPoint(circle.Center.Cast);
				GC.KeepAlive(this);
				return;
			}

			if (Calc.IsNearZero(circle.Normal.Z))
			{
				Line seemingLineXY = circle.GetSeemingLineXY();
				AddLine(seemingLineXY);
				GC.KeepAlive(this);
				return;
			}
			
			List<System.Drawing.PointF> list = new List<System.Drawing.PointF>();
			
			// a and a3 are the radius vectors along Vector and YVector; a2 and a4 are the same
			// vectors scaled by 0.552284749, the well-known cubic Bezier handle factor for a
			// quarter circle.
			Point a = circle.Vector * circle.Radius;
			Point a2 = a * 0.552284749;
			Point a3 = circle.YVector * circle.Radius;
			Point a4 = a3 * 0.552284749;

			// Each quarter adds an on-curve point, the handle leaving it and the handle entering
			// the next on-curve point. The figure starts and ends at Center + a, giving 1 + 4*3 =
			// 13 points. Example: with radius 10, Vector +X and YVector +Y, it begins (10,0),
			// (10,5.52), (5.52,10), (0,10).
			list.Add((circle.Center + a).Cast);
			list.Add((circle.Center + a + a4).Cast);
			list.Add((circle.Center + a3 + a2).Cast);
			list.Add((circle.Center + a3).Cast);
			list.Add((circle.Center + a3 - a2).Cast);
			list.Add((circle.Center - a + a4).Cast);
			list.Add((circle.Center - a).Cast);
			list.Add((circle.Center - a - a4).Cast);
			list.Add((circle.Center - a3 - a2).Cast);
			list.Add((circle.Center - a3).Cast);
			list.Add((circle.Center - a3 + a2).Cast);
			list.Add((circle.Center + a - a4).Cast);
			list.Add((circle.Center + a).Cast);
			
			AddSplinePoints(list);
		}

		/// <summary>
		/// Same flow as the enveloped AddCircle, except that the pieces come back as EllipseArc and
		/// are drawn with the plain AddEllipseArc.
		/// </summary>
		public virtual void AddEllipse(Ellipse ellipse, EnvelopeData envelopeData)
		{
			if (envelopeData == null)
			{
				this.AddEllipse(ellipse);
				return;
			}

			// An ellipse collapses to a valvavan only when both radii are near zero. With one radius
			// near zero, it is still drawn as a flat curve.
			if (Calc.IsNearZero(ellipse.XRadius) && Calc.IsNearZero(ellipse.YRadius))
			{
				this.AddDummyPoint(ellipse.Center.Cast);
				GC.KeepAlive(this);
				return;
			}

			if (Calc.IsNearZero(ellipse.Normal.Z))
			{
				Line seemingLineXY = ellipse.GetSeemingLineXY();
				this.AddLine(seemingLineXY, envelopeData);
				return;
			}

			List<EllipseArc> list = envelopeData.Envelope(ellipse);
			if (list != null)
			{
				foreach (EllipseArc ellipseArc in list)
				{
					this.AddEllipseArc(ellipseArc);
				}
				return;
			}

			this.AddEllipse(ellipse);
		}

		/// <summary>
		/// Like AddCircle, but the handles use XRadius along Vector and YRadius along YVector.
		/// Example: XRadius 10 and YRadius 4 give handles of 4*0.5523≈2.21 at the Vector ends and
		/// 10*0.5523≈5.52 at the YVector ends.
		/// </summary>
		public virtual void AddEllipse(Ellipse ellipse)
		{
			if (Calc.IsNearZero(ellipse.XRadius) && Calc.IsNearZero(ellipse.YRadius))
			{
				AddDummyPoint(ellipse.Center.Cast);
				GC.KeepAlive(this);
				return;
			}
			
			if (Calc.IsNearZero(ellipse.Normal.Z))
			{
				Line seemingLineXY = ellipse.GetSeemingLineXY();
				AddLine(seemingLineXY);
				GC.KeepAlive(this);
				return;
			}
			
			List<System.Drawing.PointF> list = new List<System.Drawing.PointF>();
			
			Point a = ellipse.Vector * ellipse.XRadius;
			Point a2 = a * 0.552284749;
			Point a3 = ellipse.YVector * ellipse.YRadius;
			Point a4 = a3 * 0.552284749;

			list.Add((ellipse.Center + a).Cast);
			list.Add((ellipse.Center + a + a4).Cast);
			list.Add((ellipse.Center + a3 + a2).Cast);
			list.Add((ellipse.Center + a3).Cast);
			list.Add((ellipse.Center + a3 - a2).Cast);
			list.Add((ellipse.Center - a + a4).Cast);
			list.Add((ellipse.Center - a).Cast);
			list.Add((ellipse.Center - a - a4).Cast);
			list.Add((ellipse.Center - a3 - a2).Cast);
			list.Add((ellipse.Center - a3).Cast);
			list.Add((ellipse.Center - a3 + a2).Cast);
			list.Add((ellipse.Center + a - a4).Cast);
			list.Add((ellipse.Center + a).Cast);
			
			AddSplinePoints(list);
		}
		
		/// <summary>
		/// Same flow as the enveloped AddCircle; the arc pieces returned by Envelope are drawn with
		/// the plain AddArc.
		/// </summary>
		public virtual void AddArc(Arc arc, EnvelopeData envelopeData)
		{
			if (envelopeData == null)
			{
				this.AddArc(arc);
				return;
			}

			if (Calc.IsNearZero(arc.Radius))
			{
				this.AddDummyPoint(arc.Center.Cast);
				GC.KeepAlive(this);
				return;
			}

			if (Calc.IsNearZero(arc.Normal.Z))
			{
				Line seemingLineXY = arc.GetSeemingLineXY();
				this.AddLine(seemingLineXY, envelopeData);
				return;
			}

			List<Arc> list = envelopeData.Envelope(arc);
			if (list != null)
			{
				foreach (Arc arc2 in list)
				{
					this.AddArc(arc2);
				}
				return;
			}

			this.AddArc(arc);
		}

		/// <summary>
		/// Builds an Arc from the circle's center, normal, vector and radius; the ref locals write
		/// straight into the arc's fields. The angles are passed through unchanged, in degrees as
		/// AddArc expects.
		/// </summary>
		public virtual void AddArc(Circle circle, double startAngle, double sweepAngle)
		{
			Arc arc = new Arc();
			ref Point center = ref arc.Center;
			center = circle.Center;
			ref Point normal = ref arc.Normal;
			normal = circle.Normal;
			ref Point vector = ref arc.Vector;
			vector = circle.Vector;
			arc.Radius = circle.Radius;
			arc.StartAngle = startAngle;
			arc.SweepAngle = sweepAngle;
			this.AddArc(arc);
		}

		/// <summary>
		/// Stores the arc as cubic Bezier segments of equal angle, none wider than 90 degrees, in
		/// one spline figure of 3n+1 points for n segments.
		/// </summary>
		public virtual void AddArc(Arc arc)
		{
			if (Calc.IsNearZero(arc.Radius))
			{
				AddDummyPoint(arc.Center.Cast);
				GC.KeepAlive(this);
				return;
			}

			if (Calc.IsNearZero(arc.Normal.Z))
			{
				Line seemingLineXY = arc.GetSeemingLineXY();
				AddLine(seemingLineXY);
				GC.KeepAlive(this);
				return;
			}
			
			List<System.Drawing.PointF> list = new List<System.Drawing.PointF>();
			
			double totalSweep = arc.SweepAngle;
			double absSweep = totalSweep;
			if (absSweep < 0.0)
			{
				absSweep = - absSweep;
			}
			// segmentCount is |sweep| / 90 rounded up. Example: a sweep of 200 gives 2, and since
			// 180 < 200 it becomes 3 segments of 66.67 degrees; a sweep of 90 gives exactly 1; a
			// sweep of -45 gives 1 segment of -45.
			int segmentCount = (int)(absSweep / 90.0);
			if (((double)segmentCount) * 90.0 < absSweep)
			{
				segmentCount++;
			}
			
			// Only a sweep of exactly zero reaches this, since any non-zero sweep rounds up to at
			// least one segment; the arc then collapses to a dummy point at its start.
			if (segmentCount == 0)
			{
				AddDummyPoint(arc.S.Cast);
				GC.KeepAlive(this);
				return;
			}

			// StartAngle and SweepAngle are in degrees and converted here. A negative sweep keeps
			// its sign, so the segments run the other way round the center.
			double segmentAngle = Angle.ToRadian(totalSweep / ((double)segmentCount));
			double currentAngle = Angle.ToRadian(arc.StartAngle);
			
			Point point3 = arc.Vector * arc.Radius;
			Point point2 = arc.YVector * arc.Radius;
			
			double cosSegment = System.Math.Cos(segmentAngle);
			double sinSegment = System.Math.Sin(segmentAngle);
			double halfSegment = segmentAngle * 0.5;
			double cosHalf = System.Math.Cos(halfSegment);
			
			// Magnitude of the Bezier control handles for one segment of `segmentAngle` radians, as a
			// fraction of the radius. For a 90 degree segment this gives about 0.5523, the same
			// factor AddCircle hard-codes as 0.552284749.
			double handleLength = (System.Math.Sin(halfSegment) * 2.0 - sinSegment) * 4.0 / 3.0 - (cosSegment + 1.0 - cosHalf * 2.0) * (cosSegment * 4.0) / sinSegment / 3.0;
			
			Point wPoint = new Point();
			Point wPoint4 = new Point();
			Point wPoint3 = new Point();
			Point wPoint2 = new Point();
			
			// wPoint is the on-curve start point: Center + Vector*r*cos(angle) +
			// YVector*r*sin(angle).
			wPoint = arc.Center;
			Point point4 = point3 * System.Math.Cos(currentAngle);
			wPoint.op_AdditionAssignment(point4);
			Point point5 = point2 * System.Math.Sin(currentAngle);
			wPoint.op_AdditionAssignment(point5);
			
			if (0 < segmentCount)
			{
				int remaining = segmentCount;
				do
				{
					// Start handle: the direction 90 degrees ahead of currentAngle in the (Vector,
					// YVector) frame, scaled by handleLength. Because handleLength takes the sign
					// of the segment (about -0.5523 for -90 degrees), a negative sweep gets
					// handles that point backward.
					double startTangentAngle = currentAngle + 1.5707963267948966;
					double tangentCos = System.Math.Cos(startTangentAngle);
					double tangentSin = System.Math.Sin(startTangentAngle);
					Point point6 = point2 * tangentSin;
					wPoint4 = point3 * tangentCos + point6;
					wPoint4.op_MultiplicationAssignment(handleLength);

					// The end handle uses the direction 90 degrees behind endAngle, the reversed
					// tangent, so the control point sits before the end point along the curve.
					double endAngle = currentAngle + segmentAngle;
					double endTangentAngle = endAngle - 1.5707963267948966;
					tangentCos = System.Math.Cos(endTangentAngle);
					tangentSin = System.Math.Sin(endTangentAngle);
					Point point7 = point2 * tangentSin;
					wPoint3 = point3 * tangentCos + point7;
					wPoint3.op_MultiplicationAssignment(handleLength);

					wPoint2 = arc.Center;
					Point point8 = point3 * System.Math.Cos(endAngle);
					wPoint2.op_AdditionAssignment(point8);
					Point point9 = point2 * System.Math.Sin(endAngle);
					wPoint2.op_AdditionAssignment(point9);
					
					// Each segment adds its start point and two handles. Its end becomes the next
					// start, and only the final end is added, once, after the loop.
					list.Add(wPoint.Cast);
					Point wPoint5 = wPoint4 + wPoint;
					list.Add(wPoint5.Cast);
					Point wPoint6 = wPoint3 + wPoint2;
					list.Add(wPoint6.Cast);

					currentAngle = endAngle;
					wPoint = wPoint2;
					remaining += -1;
				}
				while (remaining != 0);
			}
			list.Add(wPoint.Cast);

			AddSplinePoints(list);
		}
		
		public virtual void AddEllipseArc(EllipseArc ellipseArc, EnvelopeData envelopeData)
		{
			if (envelopeData == null)
			{
				this.AddEllipseArc(ellipseArc);
				return;
			}
			
			if (Calc.IsNearZero(ellipseArc.XRadius) && Calc.IsNearZero(ellipseArc.YRadius))
			{
				this.AddDummyPoint(ellipseArc.Center.Cast);
				GC.KeepAlive(this);
				return;
			}

			if (Calc.IsNearZero(ellipseArc.Normal.Z))
			{
				Line seemingLineXY = ellipseArc.GetSeemingLineXY();
				this.AddLine(seemingLineXY, envelopeData);
				return;
			}

			List<EllipseArc> list = envelopeData.Envelope(ellipseArc);
			if (list != null)
			{
				foreach (EllipseArc ellipseArc2 in list)
				{
					this.AddEllipseArc(ellipseArc2);
				}
				return;
			}

			this.AddEllipseArc(ellipseArc);
		}
		
		/// <summary>
		/// Same segment construction as AddArc, applied to the ellipse's parametric angle: start
		/// and end go through Angle.ToEccentric, and the sweep is their difference.
		/// </summary>
		public virtual void AddEllipseArc(EllipseArc ellipseArc)
		{
			if (Calc.IsNearZero(ellipseArc.XRadius) && Calc.IsNearZero(ellipseArc.YRadius))
			{
				AddDummyPoint(ellipseArc.Center.Cast);
				GC.KeepAlive(this);
				return;
			}

			if (Calc.IsNearZero(ellipseArc.Normal.Z))
			{
				Line seemingLineXY = ellipseArc.GetSeemingLineXY();
				AddLine(seemingLineXY);
				GC.KeepAlive(this);
				return;
			}
			
			List<System.Drawing.PointF> list = new List<System.Drawing.PointF>();
			
			double eccentricStart = Angle.ToEccentric(ellipseArc.XRadius, ellipseArc.YRadius, ellipseArc.StartAngle);
			double eccentricSweep = Angle.ToEccentric(ellipseArc.XRadius, ellipseArc.YRadius, ellipseArc.SweepAngle + ellipseArc.StartAngle) - eccentricStart;
			
			double absSweep = eccentricSweep;
			if (eccentricSweep < 0.0)
			{
				absSweep = -eccentricSweep;
			}
			// Same rounding as AddArc, applied to the converted sweep; a converted sweep of zero
			// gives a dummy point at ellipseArc.S.
			int segmentCount = (int)(absSweep / 90.0);
			if (((double)segmentCount) * 90.0 < absSweep)
			{
				segmentCount++;
			}
			
			if (segmentCount == 0)
			{
				AddDummyPoint(ellipseArc.S.Cast);
				GC.KeepAlive(this);
				return;
			}
			
			double segmentAngle = Angle.ToRadian(eccentricSweep / ((double)segmentCount));
			double currentAngle = Angle.ToRadian(eccentricStart);
			// With one radius per axis, each segment is the circular construction stretched along
			// Vector and YVector, so the same handleLength fits.
			Point point3 = ellipseArc.Vector * ellipseArc.XRadius;
			Point point2 = ellipseArc.YVector * ellipseArc.YRadius;
			
			double cosSegment = System.Math.Cos(segmentAngle);
			double sinSegment = System.Math.Sin(segmentAngle);
			double halfSegment = segmentAngle * 0.5;
			double cosHalf = System.Math.Cos(halfSegment);
			double handleLength = (System.Math.Sin(halfSegment) * 2.0 - sinSegment) * 4.0 / 3.0 - (cosSegment + 1.0 - cosHalf * 2.0) * (cosSegment * 4.0) / sinSegment / 3.0;
			
			Point wPoint = new Point();
			Point wPoint5 = new Point();
			Point wPoint4 = new Point();
			Point wPoint3 = new Point();
			
			wPoint = ellipseArc.Center;
			Point point4 = point3 * System.Math.Cos(currentAngle);
			wPoint.op_AdditionAssignment(point4);
			Point point5 = point2 * System.Math.Sin(currentAngle);
			wPoint.op_AdditionAssignment(point5);
			
			if (0 < segmentCount)
			{
				int remaining = segmentCount;
				do
				{
					double startTangentAngle = currentAngle + 1.5707963267948966;
					double tangentCos = System.Math.Cos(startTangentAngle);
					double tangentSin = System.Math.Sin(startTangentAngle);
					Point point6 = point2 * tangentSin;
					wPoint5 = point3 * tangentCos + point6;
					wPoint5.op_MultiplicationAssignment(handleLength);
					
					double endAngle = currentAngle + segmentAngle;
					double endTangentAngle = endAngle - 1.5707963267948966;
					tangentCos = System.Math.Cos(endTangentAngle);
					tangentSin = System.Math.Sin(endTangentAngle);
					
					Point point7 = point2 * tangentSin;
					wPoint4 = point3 * tangentCos + point7;
					wPoint4.op_MultiplicationAssignment(handleLength);
					
					wPoint3 = ellipseArc.Center;
					Point point8 = point3 * System.Math.Cos(endAngle);
					wPoint3.op_AdditionAssignment(point8);
					Point point9 = point2 * System.Math.Sin(endAngle);
					wPoint3.op_AdditionAssignment(point9);
					
					list.Add(wPoint.Cast);
					Point wPoint6 = wPoint5 + wPoint;
					list.Add(wPoint6.Cast);
					Point wPoint7 = wPoint4 + wPoint3;
					list.Add(wPoint7.Cast);
					currentAngle = endAngle;
					wPoint = wPoint3;
					remaining += -1;
				}
				while (remaining != 0);
			}
			list.Add(wPoint.Cast);

			AddSplinePoints(list);
		}

		/// <summary>
		/// The outline is enveloped edge by edge through the closed PointArray polyline overload. A
		/// rectangle counts as degenerate only when both Width and Height are near zero, so one
		/// with zero height but some width is still drawn.
		/// </summary>
		public virtual void AddRectangle(Rectangle rectangle, EnvelopeData envelopeData)
		{
			if (envelopeData == null)
			{
				this.AddRectangle(rectangle);
				return;
			}
			
			if (Calc.IsNearZero(rectangle.Width) && Calc.IsNearZero(rectangle.Height))
			{
				this.AddDummyPoint(rectangle.Center.Cast);
				GC.KeepAlive(this);
				return;
			}

			if (Calc.IsNearZero(rectangle.Normal.Z))
			{
				Line seemingLineXY = rectangle.GetSeemingLineXY();
				this.AddLine(seemingLineXY, envelopeData);
			}
			else
			{
				this.AddPolyline(rectangle.GetEdgePointArray(), true, envelopeData);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same checks as the enveloped overload; a normal rectangle becomes a closed polyline of
		/// its edge points.
		/// </summary>
		public virtual void AddRectangle(Rectangle rectangle)
		{
			if (Calc.IsNearZero(rectangle.Width) && Calc.IsNearZero(rectangle.Height))
			{
				AddDummyPoint(rectangle.Center.Cast);
				GC.KeepAlive(this);
				return;
			}

			if (Calc.IsNearZero(rectangle.Normal.Z))
			{
				Line seemingLineXY = rectangle.GetSeemingLineXY();
				AddLine(seemingLineXY);
			}
			else
			{
				AddPolyline(rectangle.GetEdgePointArray(), true);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// For a polygon only a near-zero Radius counts as degenerate; otherwise the flow matches
		/// the enveloped AddRectangle.
		/// </summary>
		public virtual void AddPolygon(Polygon polygon, EnvelopeData envelopeData)
		{
			if (envelopeData == null)
			{
				this.AddPolygon(polygon);
				return;
			}
			
			if (Calc.IsNearZero(polygon.Radius))
			{
				this.AddDummyPoint(polygon.Center.Cast);
				GC.KeepAlive(this);
				return;
			}
			
			if (Calc.IsNearZero(polygon.Normal.Z))
			{
				Line seemingLineXY = polygon.GetSeemingLineXY();
				this.AddLine(seemingLineXY, envelopeData);
			}
			else
			{
				this.AddPolyline(polygon.GetEdgePointArray(), true, envelopeData);
			}
			GC.KeepAlive(this);
		}

		public virtual void AddPolygon(Polygon polygon)
		{
			if (Calc.IsNearZero(polygon.Radius))
			{
				AddDummyPoint(polygon.Center.Cast);
				GC.KeepAlive(this);
				return;
			}
			
			if (Calc.IsNearZero(polygon.Normal.Z))
			{
				Line seemingLineXY = polygon.GetSeemingLineXY();
				AddLine(seemingLineXY);
			}
			else
			{
				AddPolyline(polygon.GetEdgePointArray(), true);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Each array is drawn as an open polyline. Arrays with fewer than two points are skipped
		/// here, not turned into dummy points.
		/// </summary>
		public virtual void AddPolyline(List<PointFArray> pointsArray, EnvelopeData envelopeData)
		{
			if (envelopeData == null)
			{
				AddPolyline(pointsArray);
				return;
			}
			foreach (PointFArray points in pointsArray)
			{
				if (points.Count > 1)
				{
					AddPolyline(points, false, envelopeData);
				}
			}
		}

		/// <summary>
		/// Unlike the plain overload, every edge is enveloped and drawn as its own line piece. The
		/// result therefore lands in the polyline lists, never as a polygon, and the 1000-unit cuts
		/// restart on each edge.
		/// </summary>
		public virtual void AddPolyline(PointFArray points, bool closed, EnvelopeData envelopeData)
		{
			if (envelopeData == null)
			{
				AddPolyline(points, closed);
				return;
			}
			
			if (points.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}

			if (points.Count <= 1)
			{
				AddDummyPoint(((PointF)points[0]).Cast);
				GC.KeepAlive(this);
				return;
			}

			// Edge walk: w_S is the current start, and each loop draws one edge and moves it on to
			// that edge's end.
			int pointCount = points.Count;
			// An open outline whose last point coincides with its first is treated as closed. The
			// duplicate end point is dropped (pointCount is reduced by 1), so the closing edge is not
			// emitted twice.
			if (!closed)
			{
				PointF _s = points[points.Count - 1];
				PointF pointF = points[0];
				if (pointF.IsNearXY(_s))
				{
					closed = true;
					pointCount += -1;
				}
			}

			var w_E = new Point();
			Point _s2 = (Point)points[0];
			Point w_S = _s2;
			
			// stopIndex is the edge count + 1; a closed outline gets one extra edge back to
			// points[0]. Example: 4 closed points give edges 0-1, 1-2, 2-3, 3-0. 4 open points
			// whose last matches the first give pointCount 3 and edges 0-1, 1-2, 2-0.
			int stopIndex;
			if (closed)
			{
				stopIndex = pointCount + 1;
			}
			else
			{
				stopIndex = pointCount;
			}

			int index = 1;
			if (1 >= stopIndex)
			{
				GC.KeepAlive(this);
				return;
			}
			do
			{
				// index equals pointCount only on the closing edge, which ends at points[0].
				if (index < pointCount)
				{
					Point pointF2 = (Point)points[index];
					w_E = pointF2;
				}
				else
				{
					w_E = (Point)points[0];
				}
				List<Line> list = envelopeData.Envelope(w_S, w_E);
				if (list != null)
				{
					foreach (Line line in list)
					{
						this.AddLine(line.S, line.E);
					}
				}
				else
				{
					this.AddLine(w_S, w_E);
				}
				w_S = w_E;
				index++;
			}
			while (index < stopIndex);
		}

		/// <summary>
		/// Same edge walk as the PointFArray overload; points are converted to PointF for the walk
		/// and back to Point for Envelope.
		/// </summary>
		public virtual void AddPolyline(PointArray points, bool closed, EnvelopeData envelopeData)
		{
			if (envelopeData == null)
			{
				this.AddPolyline(points, closed);
				return;
			}

			if (points.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}

			if (points.Count <= 1)
			{
				AddDummyPoint(((Point)points[0]).Cast);
				GC.KeepAlive(this);
				return;
			}

			int pointCount = points.Count;
			if (!closed)
			{
				Point point = points[points.Count - 1];
				Point point2 = points[0];
				if (point2.IsNearXY(point))
				{
					closed = true;
					pointCount += -1;
				}
			}
			PointF w_S = (PointF)points[0];
			PointF w_E = new PointF();
			int stopIndex;
			if (closed)
			{
				stopIndex = pointCount + 1;
			}
			else
			{
				stopIndex = pointCount;
			}
			int index = 1;
			if (1 >= stopIndex)
			{
				return;
			}
			do
			{
				if (index < pointCount)
				{
					w_E = (PointF)points[index];
				}
				else
				{
					w_E = (PointF)points[0];
				}
				List<Line> list = envelopeData.Envelope((Point)w_S, (Point)w_E);
				if (list != null)
				{
					foreach (Line line in list)
					{
						this.AddLine(line.S, line.E);
					}
				}
				else
				{
					this.AddLine(w_S, w_E);
				}
				w_S = w_E;
				index++;
			}
			while (index < stopIndex);

		}

		/// <summary>
		/// Draws each JointLine's Items in order through the matching AddPolyline overload; an
		/// empty array draws nothing.
		/// </summary>
		public virtual void AddPolyline(JointLine[] jointLines)
		{
			int index = 0;
			if (0 < jointLines.Length)
			{
				do
				{
					JointLine jointLine = jointLines[index];
					AddPolyline(jointLine.Items);
					index++;
				}
				while (index < jointLines.Length);
			}
			GC.KeepAlive(this);
		}

		public virtual void AddPolyline(JointLine jointLine)
		{
			AddPolyline(jointLine.Items);
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Each array is drawn as an open polyline; arrays with fewer than two points are skipped.
		/// </summary>
		public virtual void AddPolyline(List<PointFArray> pointsArray)
		{
			foreach (PointFArray points in pointsArray)
			{
				if (points.Count > 1)
				{
					this.AddPolyline(points, false);
				}
			}
		}

		public virtual void AddPolyline(PointFArray[] pointsArray)
		{
			int index = 0;
			if (0 < pointsArray.Length)
			{
				do
				{
					PointFArray points = pointsArray[index];
					if (points.Count > 1)
					{
						AddPolyline(points, false);
					}
					index++;
				} 
				while (index < pointsArray.Length);
			}
		}
		
		/// <summary>
		/// Builds one continuous figure from the outline and cuts it every 1000 units of total
		/// length. A closed outline that needs no cut goes to the polygon list; everything else
		/// goes to the polyline list.
		/// </summary>
		public virtual void AddPolyline(PointFArray points, bool closed)
		{
			if (points.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}
			
			if (points.Count <= 1)
			{
				AddDummyPoint(((PointF)points[0]).Cast);
				GC.KeepAlive(this);
				return;
			}

			int pointCount = points.Count;
			if (!closed)
			{
				PointF cached = points[points.Count - 1];
				PointF pointF = points[0];
				if (pointF.IsNearXY(cached))
				{
					closed = true;
					pointCount += -1;
				}
			}

			List<System.Drawing.PointF> list = new List<System.Drawing.PointF>();
			
			System.Drawing.PointF point2 = new System.Drawing.PointF();
			System.Drawing.PointF point3 = new System.Drawing.PointF();
			
			PointF pointF2 = points[0];
			System.Drawing.PointF point4 = (System.Drawing.PointF)pointF2.Cast;
			list.Add(point4);
			
			double carriedLength = 0.0;

			int stopIndex;
			if (closed)
			{
				stopIndex = pointCount + 1;
			}
			else
			{
				stopIndex = pointCount;
			}

			int index = 1;
			if (1 < stopIndex)
			{
				do
				{
					if (index < pointCount)
					{
						PointF pointF3 = points[index];
						point2 = (System.Drawing.PointF)pointF3.Cast;
					}
					else
					{
						PointF pointF4 = points[0];
						point2 = (System.Drawing.PointF)pointF4.Cast;
					}

					// Edge vector and length are taken from the float copies of the points.
					double x = point2.X;
					System.Drawing.PointF singlePoint = point4;
					float x2 = (float)(x - singlePoint.X);
					double y = point2.Y;
					singlePoint = point4; 
					float dy = (float)(y - singlePoint.Y);
					float w_sy = dy;
					float w_sx = x2;
					double edgeLength = System.Math.Sqrt((double)w_sx * w_sx + (double)w_sy * w_sy);
					
					// An edge over 1E+08 ends the whole outline. The points gathered so far are
					// stored, or their start as a dummy point, and the far end becomes a dummy
					// point. Later edges are dropped.
					if (edgeLength > 1E+08)
					{
						if (list.Count > 1)
						{
							AddPolylinePoints(list);
						}
						else
						{
							AddDummyPoint(point4);
						}
						AddDummyPoint(point2);
						GC.KeepAlive(this);
						return;
					}
					
					// Zero-length edges add nothing, so repeated points collapse; point4 only
					// advances past an edge that was kept.
					if (edgeLength > 0.0)
					{
						double cutOffset = 0.0;
						// `carriedLength` carries the length already emitted since the last cut over into
						// the next edge. Cuts then fall every 1000 units along the whole polyline,
						// not per edge. Example: after a 600-unit edge, a 900-unit edge is cut 400
						// units in.
						if (edgeLength - 0.0 + carriedLength > 1000.0)
						{
							// Once cut, the outline is spread over several figures and can no
							// longer be one polygon, so closed is cleared.
							closed = false;
							do
							{
								// Each cut stores the gathered points as a polyline figure and
								// starts the next figure at the cut point, so consecutive figures
								// share that point.
								cutOffset = 1000.0 - carriedLength + cutOffset;
								double ratio = cutOffset / edgeLength;
								point3.X = (float)((double)point4.X + (double)(float)(x2 * ratio));
								point3.Y = (float)((double)point4.Y + (double)(float)(dy * ratio));
								list.Add(point3);
								AddPolylinePoints(list);
								list.Clear();
								list.Add(point3);
								carriedLength = 0.0;
							}
							while (edgeLength - cutOffset + 0.0 > 1000.0);
						}
						// Length drawn since the last cut, carried into the next edge.
						carriedLength = edgeLength - cutOffset + carriedLength;
						list.Add( point2);
						point4 = point2;
					}
					index++;
				}
				while (index < stopIndex);
			}

			// Only the first point was kept, which means every edge had zero length.
			if (list.Count == 1)
			{
				System.Drawing.PointF cached = list[0];
				AddDummyPoint(cached);
				GC.KeepAlive(this);
				return;
			}
			// The closing edge re-added points[0], so the exact duplicate is removed before the
			// figure is stored as a polygon. Two or fewer points fall through to the polyline
			// list.
			if (closed)
			{
				System.Drawing.PointF singlePoint = list[list.Count - 1];
				System.Drawing.PointF singlePoint2 = list[0];
				if (singlePoint2 == singlePoint)
				{
					list.RemoveAt(list.Count - 1);
				}
				if (list.Count > 2)
				{
					AddPolygonPoints(list);
					GC.KeepAlive(this);
					return;
				}
			}
			AddPolylinePoints(list);
		}

		/// <summary>
		/// Same walk and cutting as the PointFArray overload, with a further cap of 1000 points per
		/// stored figure.
		/// </summary>
		public virtual void AddPolyline(PointArray points, bool closed)
		{
			if (points.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}

			if (points.Count <= 1)
			{
				AddDummyPoint(((Point)points[0]).Cast);
				GC.KeepAlive(this);
				return;
			}

			int pointCount = points.Count;
			if (!closed)
			{
				Point value = points[points.Count - 1];
				Point value2 = points[0];
				if (value2.IsNearXY(value))
				{
					closed = true;
					pointCount += -1;
				}
			}
			List<System.Drawing.PointF> list = new List<System.Drawing.PointF>();

			System.Drawing.PointF point2 = new System.Drawing.PointF();
			
			System.Drawing.PointF point3 = new System.Drawing.PointF();
			Point value3 = points[0];
			System.Drawing.PointF point4 = value3.Cast;
			list.Add(point4);
			
			double carriedLength = 0.0;
			int stopIndex;
			if (closed)
			{
				stopIndex = pointCount + 1;
			}
			else
			{
				stopIndex = pointCount;
			}

			int index = 1;
			if (1 < stopIndex)
			{
				do
				{
					if (index < pointCount)
					{
						Point value4 = points[index];
						point2 = value4.Cast;
					}
					else
					{
						Point value5 = points[0];
						point2 = value5.Cast;
					}
					float dx = (float)((double)point2.X - point4.X);
					float _sy = (float)((double)point2.Y - point4.Y);
					
					float dy = _sy;
					float sx = dx;
					
					double edgeLength = System.Math.Sqrt((double)sx * sx + (double)dy * dy);
					if (edgeLength > 1E+08)
					{
						if (list.Count > 1)
						{
							AddPolylinePoints(list);
						}
						else
						{
							AddDummyPoint(point4);
						}
						AddDummyPoint(point2);
						GC.KeepAlive(this);
						return;
					}

					if (edgeLength > 0.0)
					{
						double cutOffset = 0.0;
						// Example: one 2500-unit edge with nothing carried gives cuts at 1000 and
						// 2000 and two stored figures, then leaves 500 carried and the list
						// holding the 2000 cut and the end.
						if (edgeLength - 0.0 + carriedLength > 1000.0)
						{
							closed = false;
							do
							{
								cutOffset = 1000.0 - carriedLength + cutOffset;
								double ratio = cutOffset / edgeLength;
								point3.X = (float)((double)point4.X + (double)(float)(dx * ratio));
								point3.Y = (float)((double)point4.Y + (double)(float)(_sy * ratio));
								list.Add(point3);
								AddPolylinePoints(list);
								list.Clear();
								list.Add(point3);
								carriedLength = 0.0;
							}
							while (edgeLength - cutOffset + 0.0 > 1000.0);
						}
						carriedLength = edgeLength - cutOffset + carriedLength;
						list.Add(point2);
						point4 = point2;
					}
					index++;
				}
				while (index < stopIndex);
			}

			if (list.Count == 1)
			{
				System.Drawing.PointF cached = list[0];
				AddDummyPoint(cached);
				GC.KeepAlive(this);
				return;
			}
			if (closed)
			{
				System.Drawing.PointF current = list[list.Count - 1];
				System.Drawing.PointF point5 = list[0];
				if (point5 == current)
				{
					list.RemoveAt(list.Count - 1);
				}
			}
			// A figure of more than 1000 points is stored in 1000-point pieces. RemoveRange
			// removes only 999, so the 1000th point starts the next piece and the pieces join.
			// Example: 2500 open points give two pieces of 1000 and leave 502 for the final
			// figure.
			if (list.Count > 1000)
			{
				do
				{
					// A closed outline first gets its start point appended, so the closing edge
					// survives as the end of the last open piece.
					if (closed)
					{
						System.Drawing.PointF cached = list[0];
						list.Add(cached);
						closed = false;
					}
					List<System.Drawing.PointF> chunkPoints = new List<System.Drawing.PointF>();
					int chunkIndex = 0;
					do
					{
						System.Drawing.PointF item = list[chunkIndex];
						chunkPoints.Add(item);
						chunkIndex++;
					}
					while (chunkIndex < 1000);
					AddPolylinePoints(chunkPoints);
					list.RemoveRange(0, 999);
				}
				while (list.Count > 1000);
			}
			if (closed && list.Count > 2)
			{
				AddPolygonPoints(list);
				GC.KeepAlive(this);
				return;
			}
			AddPolylinePoints(list);
		}

		/// <summary>
		/// Closed quadrilateral through the four points, taken in order.
		/// </summary>
		public virtual void AddPolyline(Point p0, Point p1, Point p2, Point p3)
		{
			PointArray pointArray = new PointArray();
			pointArray.Add(p0);
			pointArray.Add(p1);
			pointArray.Add(p2);
			pointArray.Add(p3);
			this.AddPolyline(pointArray, true);
		}

		/// <summary>
		/// Fewer than three points need no curve fitting: one point becomes a dummy point and two
		/// become a straight line. Otherwise SplineToBezier turns the points into Bezier control
		/// points for AddBezier.
		/// </summary>
		public virtual void AddSpline(PointArray points, bool closed)
		{
			if (points.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}
			
			if (points.Count == 1)
			{
				AddDummyPoint(((Point)points[0]).Cast);
				GC.KeepAlive(this);
				return;
			}

			if (points.Count == 2)
			{
				Point point = points[1];
				Point point2 = points[0];
				AddLine(point2, point);
				GC.KeepAlive(this);
				return;
			}
			
			this.AddBezier(points.SplineToBezier(closed), closed);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Expects control points laid out as a start point followed by three per cubic segment,
		/// and stores them as spline figures.
		/// </summary>
		public virtual void AddBezier(PointArray points, bool closed)
		{
			if (points.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}

			if (points.Count == 1)
			{
				AddDummyPoint(((Point)points[0]).Cast);
				GC.KeepAlive(this);
				return;
			}

			List<System.Drawing.PointF> list = new List<System.Drawing.PointF>();
			int index = 0;

			if (0 < points.Count)
			{
				do
				{
					Point _point = points[index];
					var point = (System.Drawing.PointF)_point.Cast;
					list.Add(point);
					// A figure is stored once it reaches 100 points, which is 1 + 3*33, so it
					// holds whole cubic segments. The last point is repeated to start the next
					// figure so the curve stays joined.
					if (list.Count >= 100)
					{
						AddSplinePoints(list);
						list.Clear();
						Point _point2 = points[index];
						var point2 =  (System.Drawing.PointF)_point2.Cast;
						list.Add(point2);
					}
					index++;
				}
				while (index < points.Count);
			}

			// Closing adds the first point again as the final on-curve point.
			if (closed)
			{
				Point value = points[0];
				var point3 = (System.Drawing.PointF) value.Cast;
				list.Add(point3);
			}

			// Pads the figure to 1 + 3k points by repeating the last point, which turns a short
			// tail into a degenerate segment. Example: 5 points give 4 % 3 = 1, so two copies are
			// added, making 7; 6 points get one copy, also making 7.
			int excess = (list.Count - 1) % 3;
			
			if (excess == 1)
			{
				System.Drawing.PointF point = list[list.Count - 1];
				list.Add(point);
				System.Drawing.PointF point2 = list[list.Count - 1];
				list.Add(point2);
			}
			else if (excess == 2)
			{
				System.Drawing.PointF point3 = list[list.Count - 1];
				list.Add(point3);
			}
			AddSplinePoints(list);
			
		}

		/// <summary>
		/// Each AddHatch overload gets hatch lines from Hatching.GetHatchLines and draws them
		/// through the AddPolyline overload that matches their type.
		/// </summary>
		public virtual void AddHatch(Mesh mesh, HatchStyle hatchStyle)
		{
			AddPolyline(Hatching.GetHatchLines(mesh, hatchStyle));
			GC.KeepAlive(this);
		}

		public virtual void AddHatch(PointArray pointArray, HatchStyle hatchStyle)
		{
			AddPolyline(Hatching.GetHatchLines(pointArray, hatchStyle));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The four corners, taken in order, bound the hatched region.
		/// </summary>
		public virtual void AddHatch(Point p0, Point p1, Point p2, Point p3, HatchStyle hatchStyle)
		{
			PointArray pointArray = new PointArray();
			pointArray.Add(p0);
			pointArray.Add(p1);
			pointArray.Add(p2);
			pointArray.Add(p3);

			AddPolyline(Hatching.GetHatchLines(pointArray, hatchStyle));
			GC.KeepAlive(this);
		}

		public virtual void AddHatch(Polygon polygon, HatchStyle hatchStyle)
		{
			AddPolyline(Hatching.GetHatchLines(polygon, hatchStyle));
			GC.KeepAlive(this);
		}

		public virtual void AddHatch(Rectangle rectangle, HatchStyle hatchStyle)
		{
			AddPolyline(Hatching.GetHatchLines(rectangle, hatchStyle));
			GC.KeepAlive(this);
		}

		public virtual void AddHatch(Ellipse ellipse, HatchStyle hatchStyle)
		{
			AddPolyline(Hatching.GetHatchLines(ellipse, hatchStyle));
			GC.KeepAlive(this);
		}

		public virtual void AddHatch(Circle circle, HatchStyle hatchStyle)
		{
			AddPolyline(Hatching.GetHatchLines(circle, hatchStyle));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Stores a filled outline after cleanup. Fewer than three input points draw nothing. Each
		/// point is compared with the last kept point, and near duplicates are skipped. A final
		/// point near the first is dropped. Only outlines still above two points are stored.
		/// Example: a square given with its start repeated at the end (5 points) is stored as 4.
		/// </summary>
		public void AddFillPolygon(PointArray points)
		{
			if (points.Count <= 2)
			{
				GC.KeepAlive(this);
				return;
			}
			
			var array = new List<System.Drawing.PointF>();
			Point _s = points[0];
			System.Drawing.PointF singlePoint = (System.Drawing.PointF)_s.Cast;
			array.Add(singlePoint);

			System.Drawing.PointF point;
			for (int i = 1; i < points.Count; i++)
			{
				Point _s2 = points[i];
				point = (System.Drawing.PointF)_s2.Cast;
				if (Calc.IsNearValue((double)singlePoint.X, (double)point.X) && Calc.IsNearValue((double)singlePoint.Y, (double)point.Y))
				{
					continue;
				}
				
				array.Add(point);
				singlePoint = point;
			}
			
			if (array.Count >= 2)
			{
				System.Drawing.PointF singlePoint2 = array[array.Count - 1];
				System.Drawing.PointF singlePoint3 = array[0];
				if (Calc.IsNearValue((double)singlePoint3.X, (double)singlePoint2.X))
				{
					System.Drawing.PointF singlePoint4 = array[array.Count - 1];
					System.Drawing.PointF singlePoint5 = array[0];
					if (Calc.IsNearValue((double)singlePoint5.Y, (double)singlePoint4.Y))
					{
						array.RemoveAt(array.Count - 1);
					}
				}
			}

			if (array.Count > 2)
			{
				this.AddFillPoints(array);
			}
		}
		
		/// <summary>
		/// Flat point lists with matching count lists. Each count is the number of points one
		/// figure appended, so a group's counts add up to its point count. A list stays null until
		/// its group is first used.
		/// </summary>
		internal List<System.Drawing.PointF> polylinePoints;
		internal List<int> polylineCounts;
		internal List<System.Drawing.PointF> polygonPoints;
		internal List<int> polygonCounts;
		internal List<System.Drawing.PointF> splinePoints;
		internal List<int> splineCounts;
		internal List<System.Drawing.PointF> fillPoints;
		internal List<int> fillCounts;
		/// <summary>
		/// Single points kept for shapes that collapse or are too long to draw; each entry is one
		/// point, so there is no counts list.
		/// </summary>
		internal List<System.Drawing.PointF> dummyPoints;

		/// <summary>
		/// A closed curve becomes a full ellipse from curveInfo, and the points are not read. An
		/// open curve becomes an EllipseArc from curveInfo whose angles SetAngle sets from the
		/// points; fewer than two points draw nothing.
		/// </summary>
		public void AddCurve(CurveInfo curveInfo, PointFArray points, bool closed)
		{
			Point wPoint;
			Point wPoint2;
			Point wPoint3;
			
			if (closed)
			{
				Ellipse ellipse = new Ellipse();
				ref Point center = ref ellipse.Center;
				center = curveInfo.Center;
				ref Point normal = ref ellipse.Normal;
				normal = curveInfo.Normal;
				ref Point vector = ref ellipse.Vector;
				vector = curveInfo.Vector;
				ellipse.XRadius = curveInfo.XRadius;
				ellipse.YRadius = curveInfo.YRadius;
				AddEllipse(ellipse);
				return;
			}
			
			if (points.Count < 2)
			{
				return;
			}
			
			EllipseArc ellipseArc = new EllipseArc();
			ref Point wp_center = ref ellipseArc.Center;
			wp_center = curveInfo.Center;
			ref Point normal2 = ref ellipseArc.Normal;
			normal2 = curveInfo.Normal;
			ref Point vector2 = ref ellipseArc.Vector;
			vector2 = curveInfo.Vector;
			ellipseArc.XRadius = curveInfo.XRadius;
			ellipseArc.YRadius = curveInfo.YRadius;
			// With three or more points SetAngle gets the first, second and last points; with
			// exactly two it gets the first and second.
			if (points.Count >= 3)
			{
				PointF pointF = points[points.Count - 1];
				wPoint = (Point)pointF;
				pointF = points[1];
				wPoint3 = (Point)pointF;
				PointF pointF2 = points[0];
				wPoint2 = (Point)pointF2;
				ellipseArc.SetAngle(wPoint2, wPoint3, wPoint);

			}
			else
			{
				PointF pointF3 = points[1];
				wPoint3 = (Point)pointF3;
				PointF pointF4 = points[0];
				wPoint = (Point)pointF4;
				ellipseArc.SetAngle(wPoint, wPoint3);
			}
			AddEllipseArc(ellipseArc);
		}

		/// <summary>
		/// Each private Add*Points method appends one figure: its points are added in order and its
		/// size is pushed to the matching counts list.
		/// </summary>
		private void AddPolylinePoints(List<System.Drawing.PointF> pts)
		{
			var _polylinePoints = polylinePoints = polylinePoints ?? new List<System.Drawing.PointF>();
			var _polylineCounts = polylineCounts = polylineCounts ?? new List<int>();
			
			_polylinePoints.AddRange(pts);
			_polylineCounts.Add(pts.Count);

			GC.KeepAlive(this);
		}

		private void AddPolygonPoints(List<System.Drawing.PointF> pts)
		{
			var _polygonPoints = polygonPoints = polygonPoints ?? new List<System.Drawing.PointF>();
			var _polygonCounts = polygonCounts = polygonCounts ?? new List<int>();
			
			_polygonPoints.AddRange(pts);
			_polygonCounts.Add(pts.Count);

			GC.KeepAlive(this);
		}

		private void AddSplinePoints(List<System.Drawing.PointF> pts)
		{
			var _splinePoints = splinePoints = splinePoints ?? new List<System.Drawing.PointF>();
			var _splineCounts = splineCounts = splineCounts ?? new List<int>();
			
			_splinePoints.AddRange(pts);
			_splineCounts.Add(pts.Count);

			GC.KeepAlive(this);
		}

		private void AddFillPoints(List<System.Drawing.PointF> pts)
		{
			var _fillPoints = fillPoints = fillPoints ?? new List<System.Drawing.PointF>();
			var _fillCounts = fillCounts = fillCounts ?? new List<int>();
			
			_fillPoints.AddRange(pts);
			_fillCounts.Add(pts.Count);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Dummy points are appended one at a time with no count.
		/// </summary>
		private void AddDummyPoint(System.Drawing.PointF p)
		{
			var _dummyPoints = dummyPoints = dummyPoints ?? new List<System.Drawing.PointF>();
			
			_dummyPoints.Add(p);
			
			GC.KeepAlive(this);
		}
		
		public short PenColor;
		
		public short PenWidth;
		
		public short PenPattern;
		
		public bool Hide;
		
		public bool NotSearch;
		
		/// <summary>
		/// When true, AddLine keeps a zero-length line as a real two-point piece instead of a dummy
		/// point.
		/// </summary>
		public bool EndCapRoundPen;
		
		public bool NoneDrawPoint;
		
		public bool EraseBackground;

		public bool SearchLineOnly;
	}
}
