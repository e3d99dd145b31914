using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ValleLia.Math
{

	/// <summary>
	/// Elliptical arc in 3D: Center, plane Normal, major direction Vector, radii along Vector and
	/// YVector, and angles in degrees measured in that plane. A negative SweepAngle runs the other
	/// way.
	/// </summary>
	[Serializable]
	public struct EllipseArc
	{
		public Point YVector {
			get {
				return Point.Cross(this.Normal, this.Vector);
			}
		}

		public Point S {
			get {
				return this.GetPointInCircumference(this.StartAngle);
			}
		}

		public Point E {
			get {
				return this.GetPointInCircumference(this.SweepAngle + this.StartAngle);
			}
		}

		public Point Middle {
			get {
				return this.GetPointInCircumference(this.SweepAngle * 0.5 + this.StartAngle);
			}
		}

		/// <summary>
		/// Axis end points: 0 (and any other value) is +Vector, 1 is +YVector, 2 is -Vector, 3 is
		/// -YVector, each scaled by its radius and offset by Center.
		/// </summary>
		public Point get_Edge(int index) { return this[index]; }
		public Point this[int index] {
			get {
				Point result = default(Point);
				switch (index) {
				case 1:
					result = this.YVector * this.YRadius;
					break;
				case 2:
					result = -this.Vector * this.XRadius;
					break;
				case 3:
					result = -this.YVector * this.YRadius;
					break;
				default:
					result = this.Vector * this.XRadius;
					break;
				}
				result += this.Center;
				return result;
			}
		}

		/// <summary>
		/// tp is a point the arc must pass through. If tp's angle falls outside the sweep from sp
		/// to ep, the arc is taken the other way round by shifting the sweep by 360; coincident
		/// ends with tp elsewhere give a full ellipse.
		/// </summary>
		public void SetAngle(Point sp, Point tp, Point ep) {
			this.StartAngle = this.GetAngle(sp);
			double startAngle = this.StartAngle;
			this.SweepAngle = Angle.Revise(this.GetAngle(ep) - startAngle);
			double angle = Angle.Revise(this.GetAngle(tp) - this.StartAngle);
			double sweepAngle = this.SweepAngle;
			if (sweepAngle > 0.0) {
				if (angle > sweepAngle || angle < 0.0) {
					this.SweepAngle = sweepAngle - 360.0;
				}
			} else if (sweepAngle < 0.0) {
				if (angle < sweepAngle || angle > 0.0) {
					this.SweepAngle = sweepAngle + 360.0;
				}
			} else if (angle != 0.0) {
				this.SweepAngle = 360.0;
			}
		}

		public void SetAngle(Point sp, Point ep) {
			this.StartAngle = this.GetAngle(sp);
			double startAngle = this.StartAngle;
			this.SweepAngle = Angle.Revise(this.GetAngle(ep) - startAngle);
		}

		public Point Project(Point point, Point vector) {
			point = Plane.Project(this.Center, this.Normal, point, vector);
			return this.Project(point);
		}

		/// <summary>
		/// Clamps the point's angle into [StartAngle, StartAngle+SweepAngle] so the result always
		/// lies on the arc; one added 360 lets an angle just before the start wrap forward.
		/// </summary>
		public Point Project(Point point) {
			double num = this.GetAngle(point);
			double startAngle = this.StartAngle;
			if (num < startAngle) {
				num += 360.0;
			}
			if (num < startAngle) {
				num = startAngle;
			} else {
				double num2 = this.SweepAngle + startAngle;
				if (num > num2) {
					num = num2;
				}
			}
			return this.GetPointInCircumference(num);
		}

		/// <summary>
		/// The angle here is the eccentric (parametric) angle, not the polar angle seen from
		/// Center; GetPointInCircumference converts from the polar angle first.
		/// </summary>
		public Point GetPointInCircumferenceInEccentric(double eccentricAngle) {
			eccentricAngle = eccentricAngle / 180.0 * 3.141592653589793;
			double num = System.Math.Cos(eccentricAngle) * this.XRadius;
			double num2 = System.Math.Sin(eccentricAngle) * this.YRadius;
			Point result = this.Center;
			result += this.Vector * num;
			result += this.YVector * num2;
			return result;
		}

		public Point GetPointInCircumference(double angle) {
			return this.GetPointInCircumferenceInEccentric(Angle.ToEccentric(this.XRadius, this.YRadius, angle));
		}

		public PointArray Divide(DivideSetting divideSetting) {
			double num = Angle.ToEccentric(this.XRadius, this.YRadius, this.StartAngle);
			double num2 = Angle.ToEccentric(this.XRadius, this.YRadius, this.SweepAngle + this.StartAngle) - num;
			return this.Divide(Calc.GetDivideCount(divideSetting, num2, System.Math.Max(this.XRadius, this.YRadius)));
		}

		public PointArray Divide() {
			double num = Angle.ToEccentric(this.XRadius, this.YRadius, this.StartAngle);
			double num2 = Angle.ToEccentric(this.XRadius, this.YRadius, this.SweepAngle + this.StartAngle) - num;
			return this.Divide(Calc.GetDivideCount(num2, System.Math.Max(this.XRadius, this.YRadius)));
		}

		/// <summary>
		/// Returns count+1 points, including both ends, evenly spaced in eccentric angle rather
		/// than along the arc length. Example: count 4 over a 0..90 eccentric span steps by 22.5.
		/// </summary>
		public PointArray Divide(int count) {
			double num = Angle.ToEccentric(this.XRadius, this.YRadius, this.StartAngle);
			double num2 = num;
			double num3 = (Angle.ToEccentric(this.XRadius, this.YRadius, this.SweepAngle + this.StartAngle) - num) / ((double)count);
			PointArray result = new PointArray();
			for (int i = 0; i <= count; i++) {
				Point pointInCircumferenceInEccentric = this.GetPointInCircumferenceInEccentric(num2);
				result.Add(pointInCircumferenceInEccentric);
				num2 += num3;
			}
			return result;
		}

		public double GetAngle(Point point) {
			return Plane.GetAngle(this.Center, this.Normal, this.Vector, point);
		}

		public void Move(Point vector) {
			this.Center += vector;
		}

		public void Rotate(Matrix mat) {
			this.Center *= mat;
			this.Normal *= mat;
			this.Vector *= mat;
		}

		public void Scale(double scale) {
			this.Center *= scale;
			this.XRadius *= scale;
			this.YRadius *= scale;
		}

		/// <summary>
		/// A mirror flips orientation only when an odd number of axes are reversed; the start then
		/// becomes the mirrored old end, -(Start+Sweep), so the sweep can stay unchanged.
		/// </summary>
		public void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z) {
			this.Center.Reverse(x, y, z);
			this.Normal.Reverse(x, y, z);
			this.Vector.Reverse(x, y, z);
			bool flag = false;
			if (x) {
				flag = true;
			}
			if (y) {
				flag = !flag;
			}
			if (z) {
				flag = !flag;
			}
			if (flag) {
				this.StartAngle = Angle.Revise(-this.SweepAngle - this.StartAngle);
			}
		}

		public RectangleF GetRangeOnXY([MarshalAs(UnmanagedType.U1)] bool includeCenter) {
			PointArray ar = this.Divide();
			if (includeCenter) {
				ar.Add(this.Center);
			}
			return ar.GetRangeOnXY();
		}

		/// <summary>
		/// Maps the segment into the arc's plane and scales Y by XRadius/YRadius so the ellipse
		/// becomes a circle of XRadius; hits are scaled back, kept only if inside the sweep, and
		/// returned in world space.
		/// </summary>
		public PointArray GetCrossPoint(Point sp, Point ep) {
			Matrix mat = Matrix.ToPlane(this.Normal, this.Vector);
			Matrix m2 = Matrix.FromPlane(this.Normal, this.Vector);
			double num = this.YRadius / this.XRadius;
			sp = (sp - this.Center) * mat;
			ep = (ep - this.Center) * mat;
			sp.Y /= num;
			ep.Y /= num;
			PointArray crossPoint = Circle.GetCrossPoint(this.XRadius, sp, ep);
			double num2 = Angle.Revise360(this.StartAngle);
			for (int i = 0; i < crossPoint.Count; i++) {
				Point value = crossPoint[i];
				value.Y *= num;
				double num3 = Angle.Revise360(value.AngleXY());
				// Angles just below the start are moved up by 360 so the range test works across
				// the 0/360 seam; one within 0.001 of the start stays as is.
				if (!Angle.IsNear(num3, num2, 0.001) && num3 < num2) {
					num3 += 360.0;
				}
				double sweepAngle = this.SweepAngle;
				if (Angle.IsInRange(num2, sweepAngle, num3, 0.001)) {
					Point value2 = value * m2 + this.Center;
					crossPoint[i] = value2;
				} else {
					crossPoint.RemoveAt(i);
					i--;
				}
			}
			return crossPoint;
		}

		public PointArray GetCrossPointXY(Point sp, Point ep) {
			Point vector = Point.ZVector;
			ep = Plane.Project(this.Center, this.Normal, ep, vector);
			Point vector2 = Point.ZVector;
			sp = Plane.Project(this.Center, this.Normal, sp, vector2);
			return this.GetCrossPoint(sp, ep);
		}

		public Line GetSeemingLine(Point vecotr) {
			Point p = this.Center + vecotr;
			return this.GetSeemingLine(this.GetAngle(p));
		}

		/// <summary>
		/// Finds the two points where the ellipse tangent is parallel to the viewing direction,
		/// i.e. the silhouette edge seen from angle. An end not on the arc is replaced; if neither
		/// lies on the arc the chord S to E is used.
		/// </summary>
		public Line GetSeemingLine(double angle) {
			angle = angle / 180.0 * 3.141592653589793;
			double num = System.Math.Atan2(System.Math.Sin(angle) * this.XRadius, System.Math.Cos(angle) * this.YRadius);
			double num2 = System.Math.Cos(num) * this.XRadius;
			double num3 = System.Math.Sin(num) * this.YRadius;
			double num4 = System.Math.Atan2(-(this.YRadius * this.YRadius * num2), this.XRadius * this.XRadius * num3);
			double num5 = System.Math.Atan2(System.Math.Sin(num4) * this.XRadius, System.Math.Cos(num4) * this.YRadius);
			num2 = System.Math.Cos(num5) * this.XRadius;
			num3 = System.Math.Sin(num5) * this.YRadius;
			Point p2 = this.Vector * num2 + this.YVector * num3;
			Line result = default(Line);
			bool flag = false;
			bool flag2 = false;
			double num7;
			double num8;
			// The range is normalised to a positive sweep starting at the lower end, so a reversed
			// arc is tested the same way.
			if (this.SweepAngle < 0.0) {
				num7 = Angle.Revise360(this.StartAngle + this.SweepAngle);
				num8 = -this.SweepAngle;
			} else {
				num7 = Angle.Revise360(this.StartAngle);
				num8 = this.SweepAngle;
			}
			double angle2 = System.Math.Atan2(num3, num2) / 3.141592653589793 * 180.0;
			double num9 = Angle.Revise360(angle2);
			if (!Angle.IsNear(num9, num7, 0.001) && num9 < num7) {
				num9 += 360.0;
			}
			if (Angle.IsInRange(num7, num8, num9, 0.001)) {
				Point s = this.Center + p2;
				result.S = s;
				flag = true;
			}
			num9 = Angle.Revise360(num9 + 180.0);
			if (!Angle.IsNear(num9, num7, 0.001) && num9 < num7) {
				num9 += 360.0;
			}
			if (Angle.IsInRange(num7, num8, num9, 0.001)) {
				Point e = this.Center - p2;
				result.E = e;
				flag2 = true;
			}
			if (flag && flag2) {
				return result;
			}
			if (!flag && !flag2) {
				Point s2 = this.GetPointInCircumference(this.StartAngle);
				result.S = s2;
				Point e2 = this.E;
				result.E = e2;
				return result;
			}
			// Only one silhouette point is on the arc; the other end becomes whichever arc end is
			// farthest along the axis perpendicular to angle.
			if (!flag) {
				result.S = result.E;
			}
			double num10 = angle + 1.5707963267948966;
			double num11 = System.Math.Cos(num10);
			double num12 = System.Math.Sin(num10);
			Point vector = this.YVector * num12;
			Point v = this.Vector * num11 + vector;
			Point ar = this.E;
			Point ar2 = this.GetPointInCircumference(this.StartAngle);
			Point b = result.S.GetFarPointOnAxis(v, ar2, ar);
			result.E = b;
			return result;
		}

		public Line GetSeemingLineXY() {
			Point normal = Point.ZVector;
			return this.GetSeemingLine(normal);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsInAngleRange(double angle, double epsilon) {
			double num = Angle.Revise360(this.StartAngle);
			double num2 = Angle.Revise360(angle);
			if (num2 < num) {
				while (num2 < num) {
					num2 += 360.0;
				}
			}
			return Angle.IsInRange(num, this.SweepAngle, num2, epsilon);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsInAngleRange(double angle) {
			return this.IsInAngleRange(angle, 0.001);
		}

		/// <summary>
		/// Removes the part of the arc covered by deleteLine as seen from above, returning the
		/// pieces that remain. null means deleteLine is not on the arc's outline, or misses it.
		/// </summary>
		public System.Collections.Generic.List<EllipseArc> PartialDeletionXY(Line deleteLine) {
			// An arc in a vertical plane shows as a line from above, so the cut is worked out
			// along that projected axis in units of the radius: interpolaters -1 and 1 are its two
			// ends.
			if (Calc.IsNearZero(this.Normal.Z)) {
				Point top = this.Center + Point.ZVector;
				double num = this.GetAngle(top) / 180.0 * 3.141592653589793;
				double num5 = System.Math.Atan2(System.Math.Sin(num) * this.XRadius, System.Math.Cos(num) * this.YRadius) - 1.5707963267948966;
				double axisX = System.Math.Cos(num5) * this.XRadius;
				double axisY = System.Math.Sin(num5) * this.XRadius;
				Point h = this.YVector;
				Point axis = this.Vector * axisX + h * axisY;
				Line line = default(Line);
				line.S = this.Center;
				line.E = this.Center + axis;
				if (!line.IsSameBorderlineXY(deleteLine)) {
					return null;
				}
				Point vector3 = deleteLine.S - this.Center;
				double num7 = Point.Valvavan(this.Vector, vector3);
				// Stretching the YVector part by XRadius/YRadius puts the cut ends on the circle
				// of XRadius, so Acos of the interpolater gives the angle on that circle.
				double num8 = this.XRadius / this.YRadius;
				Point vector4 = h * (Point.Valvavan(h, vector3) * num8);
				Point s = this.Vector * num7 + vector4 + this.Center;
				deleteLine.S = s;
				vector3 = deleteLine.E - this.Center;
				num7 = Point.Valvavan(this.Vector, vector3);
				double num9 = this.XRadius / this.YRadius;
				Point vector5 = h * (Point.Valvavan(h, vector3) * num9);
				Point e = this.Vector * num7 + vector5 + this.Center;
				deleteLine.E = e;
				double num10 = line.GetProjectInterpolater(deleteLine.S);
				double num11 = line.GetProjectInterpolater(deleteLine.E);
				if (num10 <= -1.0 && num11 <= -1.0 || (num10 >= 1.0 && num11 >= 1.0)) {
					return null;
				}
				if (num10 > num11) {
					double num12 = num10;
					num10 = num11;
					num11 = num12;
				}
				System.Collections.Generic.List<EllipseArc> list = new System.Collections.Generic.List<EllipseArc>();
				double num2 = num5 / 3.141592653589793 * 180.0;
				if (num11 < 1.0) {
					double num13 = System.Math.Acos(num11) / 3.141592653589793 * 180.0;
					double num3 = Angle.Revise360(num2 - num13);
					double num15 = num13 * 2.0 + num3;
					num3 = Angle.ToPolarc(this.XRadius, this.YRadius, num3);
					double num14 = Angle.ToPolarc(this.XRadius, this.YRadius, num15) - num3;
					foreach (EllipseArc item in this.GetIntersect(num3, num14)) {
						list.Add(item);
					}
				}
				if (num10 > -1.0) {
					double num16 = System.Math.Acos(num10) / 3.141592653589793 * 180.0;
					double num3 = Angle.Revise360(num16 + num2);
					double num17 = (180.0 - num16) * 2.0 + num3;
					num3 = Angle.ToPolarc(this.XRadius, this.YRadius, num3);
					double num18 = Angle.ToPolarc(this.XRadius, this.YRadius, num17) - num3;
					foreach (EllipseArc item2 in this.GetIntersect(num3, num18)) {
						list.Add(item2);
					}
				}
				return list;
			}
			Point ex = Point.ZVector;
			Point ey = Plane.Project(this.Center, this.Normal, deleteLine.S, ex);
			double num19 = this.GetAngle(ey);
			Point point = this.GetPointInCircumference(num19);
			Point vector6 = point - deleteLine.S;
			if (!vector6.IsNearXY(0.001)) {
				return null;
			}
			Point ez = Point.ZVector;
			Point point2 = Plane.Project(this.Center, this.Normal, deleteLine.E, ez);
			double num20 = this.GetAngle(point2);
			Point point3 = this.GetPointInCircumference(num20);
			Point ex2 = deleteLine.E;
			Point vector7 = point3 - ex2;
			if (!vector7.IsNearXY(0.001)) {
				return null;
			}
			// For a tilted plane both ends must lie on the ellipse within 0.001 in XY; the kept
			// part is the longer way round, always at least 180 degrees of sweep.
			double start = Angle.Revise360(num20);
			double sweep = Angle.Revise360(num19 - num20);
			if (sweep < 180.0) {
				start = Angle.Revise360(num19);
				sweep = 360.0 - sweep;
			}
			return this.GetIntersect(start, sweep);
		}

		/// <summary>
		/// Overlap of this arc with a given angle range, both first made positive sweeps; the
		/// second test repeats the check with the earlier start shifted by 360 to catch overlap
		/// across the seam, so up to two arcs come back.
		/// </summary>
		public System.Collections.Generic.List<EllipseArc> GetIntersect(double startAngle, double sweepAngle) {
			double angle;
			double num;
			if (this.SweepAngle < 0.0) {
				angle = Angle.Revise360(this.StartAngle + this.SweepAngle);
				num = -this.SweepAngle;
			} else {
				angle = Angle.Revise360(this.StartAngle);
				num = this.SweepAngle;
			}
			if (sweepAngle < 0.0) {
				startAngle = Angle.Revise360(startAngle + sweepAngle);
				sweepAngle = -sweepAngle;
			} else {
				startAngle = Angle.Revise360(startAngle);
			}
			if (angle > startAngle) {
				double num2 = angle;
				angle = startAngle;
				startAngle = num2;
				num2 = num;
				num = sweepAngle;
				sweepAngle = num2;
			}
			System.Collections.Generic.List<EllipseArc> list = new System.Collections.Generic.List<EllipseArc>();
			EllipseArc item = default(EllipseArc);
			item.Center = this.Center;
			item.Normal = this.Normal;
			item.Vector = this.Vector;
			item.XRadius = this.XRadius;
			item.YRadius = this.YRadius;
			if (startAngle < num + angle) {
				item.StartAngle = startAngle;
				double num3 = num - (startAngle - angle);
				item.SweepAngle = num3;
				if (num3 > sweepAngle) {
					item.SweepAngle = sweepAngle;
				}
				list.Add(item);
			}
			angle += 360.0;
			if (angle < sweepAngle + startAngle) {
				item.StartAngle = angle;
				double num4 = sweepAngle - (angle - startAngle);
				item.SweepAngle = num4;
				if (num4 > num) {
					item.SweepAngle = num;
				}
				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// Named like the compound operators, but they are ordinary instance methods that change
		/// this value in place.
		/// </summary>
		public void op_MultiplicationAssignment(double s) {
			this.Scale(s);
		}

		public void op_MultiplicationAssignment(Matrix mat) {
			this.Rotate(mat);
		}

		public void op_AdditionAssignment(Point p) {
			this.Center += p;
		}

		// 演算子 (*=, += もこれで使える)
		public static EllipseArc operator *(EllipseArc e, Matrix mat) { e.op_MultiplicationAssignment(mat); return e; }
		public static EllipseArc operator *(EllipseArc e, double s) { e.op_MultiplicationAssignment(s); return e; }
		public static EllipseArc operator +(EllipseArc e, Point p) { e.op_AdditionAssignment(p); return e; }

		public Point Center;

		public Point Normal;

		public Point Vector;

		public double XRadius;

		public double YRadius;

		public double StartAngle;

		public double SweepAngle;
	}
}
