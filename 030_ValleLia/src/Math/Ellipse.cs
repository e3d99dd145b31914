/*
 * Models an ellipse in 3D by a center, a normal, an in-plane x direction and two radii, and
 * answers geometry questions about it: rim points, sampling into point arrays, intersections, the
 * outline seen along an axis, and trimming. It uses two kinds of angle: polar angles measured from
 * Vector by GetAngle, and eccentric angles used by the parametric form; GetPointInCircumference
 * converts the first into the second before evaluating. The XY methods project along Z onto the
 * ellipse's plane, so they describe the ellipse as it appears from above. The transform methods
 * change the struct in place, while the operators work on a copy.
 */
#pragma warning disable 0169
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Drawing;

using System.Windows.Forms;

namespace ValleLia.Math
{
    // Summary:
    //     楕円を表します。
    [Serializable]
    public struct Ellipse
    {
        public Point Center;
        public Point Normal;
        /// <summary>
        /// X axis of the local frame. Rim points are built as Vector*XRadius and YVector*YRadius,
        /// so the radii come out right only when Normal and Vector are perpendicular unit vectors.
        /// </summary>
        public Point Vector;
        public double XRadius;
        public double YRadius;

        /// <summary>中心・向き・半径が epsilon の誤差で同じか</summary>
        public bool IsNear(Ellipse ellipse, double epsilon)
        {
            // Each part is compared separately, so an ellipse given with negated or swapped axes
            // compares as different even when it traces the same curve.
            return Center.IsNear(ellipse.Center, epsilon) && Normal.IsNear(ellipse.Normal, epsilon) && Vector.IsNear(ellipse.Vector, epsilon)
                && Calc.IsNearValue(XRadius, ellipse.XRadius, epsilon) && Calc.IsNearValue(YRadius, ellipse.YRadius, epsilon);
        }

        /// <summary>
        /// Local y axis. Plane.GetAngle builds its y axis with the same Cross(Normal, Vector), so
        /// measured angles and generated rim points share one frame.
        /// </summary>
        public Point YVector { get { return Point.Cross(Normal, Vector); } }

        public Point get_Edge(int index) { return this[index]; }
        /// <summary>
        /// Axis end points: 1 is +YVector, 2 is −Vector and 3 is −YVector. Index 0, or any other
        /// value including negatives, gives the +Vector end.
        /// </summary>
        public Point this[int index]
        {
            get
            {
                Point point = default(Point);
                switch(index)
                {
                    case 1:point = YVector * YRadius;break;
                    case 2:point = -Vector * XRadius;break;
                    case 3:point = -YVector * YRadius;break;
                    default:point = Vector * XRadius; break;
                }
                return point + Center;
            }
        }

        /// <summary>
        /// The whole ellipse as an arc that starts at 0 and sweeps 360 degrees.
        /// </summary>
        public EllipseArc EllipseArc
        {
            get
            {
                EllipseArc ellipseArc = default(EllipseArc);
                ellipseArc.Center = this.Center;
                ellipseArc.Normal = this.Normal;
                ellipseArc.Vector = this.Vector;
                ellipseArc.XRadius = this.XRadius;
                ellipseArc.YRadius = this.YRadius;
                ellipseArc.StartAngle = 0.0;
                ellipseArc.SweepAngle = 360.0;
                return ellipseArc;
            }
        }

        /// <summary>
        /// Moves point onto the ellipse's plane along vector first. It then returns the rim point
        /// in the same polar direction from Center, where a ray from Center through the projected
        /// point meets the rim.
        /// </summary>
        public Point Project(Point point, Point vector)
        {
            point = Plane.Project(this.Center, this.Normal, point, vector);
            double angle = this.GetAngle(point);
            return this.GetPointInCircumference(angle);
        }
        /// <summary>
        /// Without the plane step the result is the same as a perpendicular projection, since
        /// GetAngle uses only the dot products with Vector and YVector.
        /// </summary>
        public Point Project(Point point)
        {
            double angle = this.GetAngle(point);
            return this.GetPointInCircumference(angle);
        }

		public Point GetPointInCircumferenceInEccentric(double eccentricAngle)
        {
            Point pt;
            Point vt;
            Point vt2;
            // Degrees are converted to radians for Math. Example with XRadius 4, YRadius 2 and 90
            // degrees: the offsets are about 0 and 2, giving Center + 2·YVector.
            eccentricAngle = eccentricAngle / 180.0 * System.Math.PI;
            double xOffset = System.Math.Cos(eccentricAngle) * this.XRadius;
            double yOffset = System.Math.Sin(eccentricAngle) * this.YRadius;
            pt = this.Center;
            vt = this.Vector * xOffset;
            pt += vt;
            vt2 = this.YVector * yOffset;
            pt += vt2;
            return pt;
        }

        public Point GetPointInCircumference(double angle)
        {
            // A polar direction and the eccentric parameter differ unless the radii are equal, so
            // the angle is converted before the parametric form is evaluated.
            double eccentricAngle = Angle.ToEccentric(this.XRadius, this.YRadius, angle);
            return this.GetPointInCircumferenceInEccentric(eccentricAngle);
        }

        public PointArray Divide(DivideSetting divideSetting)
        {
            return this.Divide(Calc.GetDivideCount(divideSetting, 360.0, System.Math.Max(this.XRadius, this.YRadius)));
        }

        public PointArray Divide()
        {
            return this.Divide(Calc.GetDivideCount(360.0, System.Math.Max(this.XRadius, this.YRadius)));
        }

        /// <summary>
        /// Samples are spaced evenly in eccentric angle, not polar angle, and start at the +Vector
        /// end. A count of 4 gives the four axis ends in indexer order. A count of 0 or less gives
        /// an empty array because the loop never runs.
        /// </summary>
        public PointArray Divide(int count)
        {
            double step = 360.0 / (double)count;
            PointArray array = new PointArray();
            double eccentric = 0.0;
            for (int i = 0; i < count; i++)
            {
                Point points = this.GetPointInCircumferenceInEccentric(eccentric);
                array.Add(points);
                eccentric += step;
            }
            return array;
        }

        public double GetAngle(Point point)
        {
            // Degrees from −180 to 180, measured from Vector toward YVector about Normal.
            return Plane.GetAngle(this.Center, this.Normal, this.Vector, point);
        }

        public void Move(Point vector)
        {
            this.Center += vector;
        }

        /// <summary>
        /// Only the position and directions turn; the radii keep their values.
        /// </summary>
        public void Rotate(Matrix mat)
        {
            this.Center *= mat;
            this.Normal *= mat;
            this.Vector *= mat;
        }

        public void Scale(double scale)
        {
            // Center is scaled as well, so scaling is about the origin rather than about Center.
            // Normal and Vector keep their length.
            this.Center *= scale;
            this.XRadius *= scale;
            this.YRadius *= scale;
        }

        public void Reverse(bool x, bool y, bool z)
        {
            this.Center.Reverse(x, y, z);
            this.Normal.Reverse(x, y, z);
            this.Vector.Reverse(x, y, z);
        }
        public RectangleF GetRangeOnXY()
        {
            // The box comes from the default sample points, so between samples it can fall
            // slightly inside the true outline.
            return this.Divide().GetRangeOnXY();
        }

        public PointArray GetCrossPoint(Point sp, Point ep)
        {
            Matrix toPlaneM = Matrix.ToPlane(Normal, Vector);//オブジェクト座標へ変換するMatrix toPlaneM
            Matrix toCdMPlaneM = Matrix.FromPlane(Normal, Vector);
            // Squeezes the ellipse into a circle of radius XRadius by dividing local y by
            // YRadius/XRadius. With XRadius 4 and YRadius 2, the rim point at local y 2 becomes y
            // 4. This relies on local x following Vector and local y following YVector, since only
            // y is rescaled.
            double YtoX = YRadius / XRadius;
            Point csp = (sp - this.Center) * toPlaneM;
            Point cep = (ep - this.Center) * toPlaneM;
            csp.Y = csp.Y / YtoX;
            cep.Y = cep.Y / YtoX;
            PointArray crossPoints = Circle.GetCrossPoint(XRadius, csp, cep);
            // Undoes the stretch, then maps back to world coordinates around Center.
            for (int i = 0; i < crossPoints.Count; i++)
            {
                Point p = crossPoints[i];
                p.Y *= YtoX;
                p = (p) * toCdMPlaneM + this.Center;
                crossPoints[i] = p;
            }
            return crossPoints;
        }
        public PointArray GetCrossPointXY(Point sp, Point ep)
        {
             // Both ends move along Z onto the ellipse's plane, so the crossings are the ones seen
             // from above. If the plane is parallel to Z, Plane.Project returns the ends
             // unchanged.
             Point crossSp = Plane.Project(this.Center, this.Normal, sp, Point.ZVector);
             Point crossEp = Plane.Project(this.Center, this.Normal, ep, Point.ZVector);
             return GetCrossPoint(crossSp, crossEp);
        }
        public Line GetSeemingLine(Point vecotr)
        {
            Point vt = this.Center + vecotr;
            double angle = this.GetAngle(vt);
            return this.GetSeemingLine(angle);
        }
        public Line GetSeemingLine(double angle)
        {
            angle = angle / 180.0 * System.Math.PI;
            double scaledSin = System.Math.Sin(angle) * this.XRadius;
            double scaledCos = System.Math.Cos(angle) * this.YRadius;
            // Atan2(XRadius·sinθ, YRadius·cosθ) is the eccentric angle of the rim point in polar
            // direction θ. Subtracting 90 degrees gives the conjugate diameter, whose ends are
            // where the tangent runs along θ: the edges of the ellipse seen edge-on from that
            // direction. Example for a circle of radius r and θ = 0: vt is −r·YVector, so S =
            // Center − r·YVector and E = Center + r·YVector.
            double turnEccentric = System.Math.Atan2(scaledSin, scaledCos) + -1.5707963267948966;
            double xOffset = System.Math.Cos(turnEccentric) * this.XRadius;
            double yOffset = System.Math.Sin(turnEccentric) * this.YRadius;
            Point p = this.YVector * yOffset;
            Point vt = (this.Vector * xOffset) + p;
            Line line = default(Line);
            Point pt2 = this.Center + vt;
            line.S = pt2;
            Point pt = this.Center - vt;
            line.E = pt;
            return line;
        }

        public Line GetSeemingLineXY()
        {
            Point vector = Point.ZVector;
            return this.GetSeemingLine(vector);
        }

        public EllipseArc GetSeemingEllipseArcXY()
        {
            Point vt = this.Center + Point.ZVector;
            double viewRadians = this.GetAngle(vt) / 180.0 * System.Math.PI;
            double A = System.Math.Sin(viewRadians) * this.XRadius;
            double B = System.Math.Cos(viewRadians) * this.YRadius;
            double viewEccentric = System.Math.Atan2(A, B);
            double xOffset = System.Math.Cos(viewEccentric) * XRadius;
            double yOffset = System.Math.Sin(viewEccentric) * YRadius;
            double d = YRadius * YRadius;
            double xRadiusSq = XRadius * XRadius;
            // Dividing both arguments by XRadius·YRadius leaves Atan2(−YRadius·cos t, XRadius·sin
            // t). That is the polar angle of the rim point at eccentric t − 90, the S end of
            // GetSeemingLine. A 180-degree sweep from there ends at E and passes through the rim
            // point lying toward +Z's in-plane direction.
            double startRadians = System.Math.Atan2(-(d * xOffset), xRadiusSq * yOffset);
            EllipseArc arc = new EllipseArc();
            arc.Center = this.Center;
            arc.Normal = this.Normal;
            arc.Vector = this.Vector;
            arc.XRadius = this.XRadius;
            arc.YRadius = this.YRadius;
            arc.StartAngle = startRadians / 3.1415926535897931 * 180.0;
            arc.SweepAngle = 180.0;
            return arc;
        }
        // Summary:
        //     部分消去する
        // Returns:
        //     消去し残った分
        public List<EllipseArc> PartialDeletionXY(Line deleteLine)
        {
			// A normal with no Z part means the plane is parallel to Z, so from above the ellipse
			// shows as a segment. The other branch handles every other orientation.
			if (Calc.IsNearZero(Normal.Z))
			{
				Point vectorx = Point.ZVector;
				Point point = this.Center + vectorx;
				double angle = this.GetAngle(point) / 180.0 * System.Math.PI;
				double a = System.Math.Cos(angle) * this.YRadius;
				double c = System.Math.Sin(angle) * this.XRadius;
				double axisEccentric = System.Math.Atan2(c, a) - 1.5707963267948966;
				double value = System.Math.Cos(axisEccentric) * this.XRadius;
				// axisEccentric is the conjugate angle that GetSeemingLine uses. Both offsets use
				// XRadius, giving that axis end on the circle of radius XRadius that the ellipse
				// becomes when its YVector part is stretched by XRadius/YRadius. line2 runs from
				// Center to that end.
				double value2 = System.Math.Sin(axisEccentric) * this.XRadius;
				Point yVector = this.YVector;
				Point point2 = yVector * value2;
				Point vector = this.Vector;
				Point pt = vector * value + point2;
				Line line2 = new Line();
				line2.S=this.Center;
				pt = this.Center + pt;
				line2.E=pt;
				if (!line2.IsSameBorderlineXY(deleteLine))
				{
					// Null rather than an empty list: the delete line is not on the same XY
					// borderline as the edge-on outline, so nothing is trimmed.
					return null;
				}
				// Each delete end moves into the same stretched frame: the Vector part is kept,
				// the YVector part is multiplied by XRadius/YRadius, and the Normal part is
				// dropped.
				Point point3 = deleteLine.S - this.Center;
				double alongVector = Point.Valvavan(this.Vector, point3);
				double scale = this.XRadius / this.YRadius;
				double alongYVector = Point.Valvavan(yVector, point3) * scale;
				point2 = yVector * alongYVector;
				Point vt = this.Vector * alongVector;
				point3 = vt + point2 + this.Center;
				deleteLine.S=point3;
				point3 = deleteLine.E - this.Center;
				alongVector = Point.Valvavan(this.Vector, point3);
				scale = this.XRadius / this.YRadius;
				alongYVector = Point.Valvavan(yVector, point3) * scale;
				point2 = yVector * alongYVector;
				vt = this.Vector * alongVector;
				point3 = vt + point2 + this.Center;
				deleteLine.E=point3;
				double projectInterpolater = line2.GetProjectInterpolater(deleteLine.S);
				double projectInterpolater2 = line2.GetProjectInterpolater(deleteLine.E);
				// Values are read against line2, with ±1 taken as the ends of that diameter. When
				// both ends lie beyond the same end, the delete segment misses the ellipse.
				if (projectInterpolater <= -1.0 && projectInterpolater2 <= -1.0 || projectInterpolater >= 1.0 && projectInterpolater2 >= 1.0)
				{
					return null;
				}
				if (projectInterpolater > projectInterpolater2)
				{
					double swap = projectInterpolater;
					projectInterpolater = projectInterpolater2;
					projectInterpolater2 = swap;
				}
				List<EllipseArc> list = new List<EllipseArc>();
				EllipseArc arc = new EllipseArc();
				arc.Center = this.Center;
				arc.Normal = this.Normal;
				arc.Vector = this.Vector;
				arc.XRadius = this.XRadius;
				arc.YRadius = this.YRadius;
				angle = axisEccentric / 3.1415926535897931 * 180.0;
				if (projectInterpolater2 < 1.0)
				{
					// Rim points whose position along line2 equals p lie at eccentric axis ±
					// acos(p), where the axis is now in degrees. This piece therefore spans axis ±
					// acos(p2) around the +1 end. Example: p2 = 0 gives acos 90, so the piece is
					// half the ellipse. Arcs store polar angles, so both ends are converted.
					double bpint2Velocity = System.Math.Acos(projectInterpolater2) / 3.1415926535897931 * 180.0;
					double pieceStart = Angle.Revise360(angle - bpint2Velocity);
					double startPolar = Angle.ToPolarc(this.XRadius, this.YRadius, pieceStart);
					arc.StartAngle = startPolar;
					double endPolar = Angle.ToPolarc(this.XRadius, this.YRadius, (bpint2Velocity * 2.0) + pieceStart);
					arc.SweepAngle = endPolar - startPolar;
					list.Add(arc);
				}
				if (projectInterpolater > -1.0)
				{
					// The mirror case for the −1 side. The piece starts at axis + acos(p1) and
					// spans 2·(180 − acos(p1)) degrees, so it ends at axis − acos(p1) one turn
					// later. With p1 = 0 it runs from axis + 90 to axis + 270.
					double halfGap = System.Math.Acos(projectInterpolater) / 3.1415926535897931 * 180.0;
					double pieceStart = Angle.Revise360(halfGap + angle);
					double startPolar = Angle.ToPolarc(this.XRadius, this.YRadius, pieceStart);
					arc.StartAngle = startPolar;
					double endPolar = Angle.ToPolarc(this.XRadius, this.YRadius, ((180.0 - halfGap) * 2.0) + pieceStart);
					arc.SweepAngle = endPolar - startPolar;
					list.Add(arc);
				}
				return list;
			}
			else
			{
				// Each delete end must lie on the rim as seen from above. It is projected along Z
				// onto the plane and its polar angle is taken. The rim point at that angle must
				// then match the end within 0.001 in X and Y.
				Point point7 = Plane.Project(this.Center, this.Normal, deleteLine.S, Point.ZVector);
				double angle1 = this.GetAngle(point7);
				if (!(this.GetPointInCircumference(angle1) - deleteLine.S).IsNearXY(0.001))
				{
					return null;
				}
				Point point8 = Plane.Project(this.Center, this.Normal, deleteLine.E, Point.ZVector);
				double angle2 = this.GetAngle(point8);
				if (!(this.GetPointInCircumference(angle2) - deleteLine.E).IsNearXY(0.001))
				{
					return null;
				}
				List<EllipseArc> list = new List<EllipseArc>();
				EllipseArc arc = new EllipseArc();
				arc.Center = this.Center;
				arc.Normal = this.Normal;
				arc.Vector = this.Vector;
				arc.XRadius = this.XRadius;
				arc.YRadius = this.YRadius;
				arc.StartAngle= Angle.Revise360(angle2);
				// The arc first runs from angle2 to angle1. When that span is under 180 degrees,
				// the complement starting at angle1 is kept instead, so the shorter piece between
				// the ends is the one removed. Example: angle1 30 and angle2 0 give a span of 30,
				// so the kept arc starts at 30 and sweeps 330.
				double d = Angle.Revise360(angle1 - angle2);
				arc.SweepAngle=d;
				if (d < 180.0)
				{
					arc.StartAngle= Angle.Revise360(angle1);
					arc.SweepAngle=360 - arc.SweepAngle;
				}
				list.Add(arc);
				return list;
			}
        }

        /// <summary>
        /// These methods change this instance in place, unlike the static operators below.
        /// </summary>
        public void op_MultiplicationAssignment(double s)
        {
            Scale(s);
        }

        public void op_MultiplicationAssignment(Matrix mat)
        {
            Rotate(mat);
        }
        public void op_AdditionAssignment(Point p)
        {
            Center.op_AdditionAssignment(p);
        }

        // 演算子 (*=, += もこれで使える)
        public static Ellipse operator *(Ellipse e, Matrix mat) { e.op_MultiplicationAssignment(mat); return e; }
        /// <summary>
        /// e is a by-value copy, so the operator leaves the caller's ellipse unchanged and returns
        /// the changed copy. C# builds *= and += from these operators.
        /// </summary>
        public static Ellipse operator *(Ellipse e, double s) { e.op_MultiplicationAssignment(s); return e; }
        public static Ellipse operator +(Ellipse e, Point p) { e.op_AdditionAssignment(p); return e; }
    }
}
