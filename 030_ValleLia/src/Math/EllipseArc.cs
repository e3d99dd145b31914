/*
 * Models an elliptical arc lying in a 3D plane: Center, Normal and the in-plane axis Vector fix
 * the plane, XRadius and YRadius fix the ellipse, and StartAngle and SweepAngle (degrees, with a
 * signed sweep) select the drawn part. Points come from turning a plane angle into an eccentric
 * angle with Angle.ToEccentric and adding Vector and YVector scaled by the radii, so S, E, Middle,
 * Project and Divide all go through GetPointInCircumferenceInEccentric. Move, Rotate, Scale and
 * Reverse edit the fields in place. GetIntersect clips the arc to another angle range, and
 * PartialDeletionXY returns its results through it.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ValleLia.Math
{

	[Serializable]
	public struct EllipseArc
	{
		/// <summary>
		/// Recomputed as Normal × Vector on every read rather than stored, so Rotate and Reverse
		/// only have to update Normal and Vector.
		/// </summary>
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

		/// <summary>
		/// Halves the sweep in plane angle, not in arc length; with unequal radii the eccentric
		/// conversion is not linear, so this is generally not the arc-length midpoint.
		/// </summary>
		public Point Middle {
			get {
				return this.GetPointInCircumference(this.SweepAngle * 0.5 + this.StartAngle);
			}
		}

		public Point get_Edge(int index) { return this[index]; }
		/// <summary>
		/// Returns an end of one of the full ellipse's axes, ignoring the arc range: 1 gives
		/// +YVector·YRadius, 2 gives −Vector·XRadius, 3 gives −YVector·YRadius, and 0 or any other
		/// index, negative or out of range included, gives +Vector·XRadius, each offset by Center.
		/// </summary>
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
		/// Takes the start from sp and the raw sweep from ep, then uses the through point tp to
		/// pick the direction: if tp's offset from the start is not between 0 and the sweep, the
		/// sweep is swapped for its complement running the other way. Example: sp at 0°, ep at 90°
		/// and tp at 180° give a sweep of 90, tp's offset 180 exceeds it, so the sweep becomes
		/// −270. If sp and ep give a sweep of 0 but tp differs, the result is a full 360° turn.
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
		/// Lifts the point's plane angle by one turn when it falls below the start, then clamps it
		/// to the range. Example: start 30 and sweep 60 with a point at 10° give 370°, which
		/// exceeds the end at 90°, so the end point is returned rather than the nearer start.
		/// </summary>
		public Point Project(Point point) {
			double angle = this.GetAngle(point);
			double startAngle = this.StartAngle;
			if (angle < startAngle) {
				angle += 360.0;
			}
			if (angle < startAngle) {
				angle = startAngle;
			} else {
				double endAngle = this.SweepAngle + startAngle;
				if (angle > endAngle) {
					angle = endAngle;
				}
			}
			return this.GetPointInCircumference(angle);
		}

		/// <summary>
		/// Degrees become radians, then the result is Center + Vector·cos·XRadius +
		/// YVector·sin·YRadius; with XRadius 2, YRadius 1 and eccentric 90° the result is Center +
		/// YVector.
		/// </summary>
		public Point GetPointInCircumferenceInEccentric(double eccentricAngle) {
			eccentricAngle = eccentricAngle / 180.0 * 3.141592653589793;
			double xOffset = System.Math.Cos(eccentricAngle) * this.XRadius;
			double yOffset = System.Math.Sin(eccentricAngle) * this.YRadius;
			Point result = this.Center;
			result += this.Vector * xOffset;
			result += this.YVector * yOffset;
			return result;
		}

		public Point GetPointInCircumference(double angle) {
			return this.GetPointInCircumferenceInEccentric(Angle.ToEccentric(this.XRadius, this.YRadius, angle));
		}

		/// <summary>
		/// Measures the sweep in eccentric angles, converting the end angle separately because the
		/// conversion is not linear, and sizes the count from that span and the larger radius.
		/// </summary>
		public PointArray Divide(DivideSetting divideSetting) {
			double startEccentric = Angle.ToEccentric(this.XRadius, this.YRadius, this.StartAngle);
			double sweepEccentric = Angle.ToEccentric(this.XRadius, this.YRadius, this.SweepAngle + this.StartAngle) - startEccentric;
			return this.Divide(Calc.GetDivideCount(divideSetting, sweepEccentric, System.Math.Max(this.XRadius, this.YRadius)));
		}

		public PointArray Divide() {
			double startEccentric = Angle.ToEccentric(this.XRadius, this.YRadius, this.StartAngle);
			double sweepEccentric = Angle.ToEccentric(this.XRadius, this.YRadius, this.SweepAngle + this.StartAngle) - startEccentric;
			return this.Divide(Calc.GetDivideCount(sweepEccentric, System.Math.Max(this.XRadius, this.YRadius)));
		}

		/// <summary>
		/// Steps evenly in eccentric angle and returns count + 1 points, both ends included, so
		/// count 4 gives 5 points. With count 0 the step divides by zero, but only the start point
		/// is added; a negative count yields an empty array.
		/// </summary>
		public PointArray Divide(int count) {
			double startEccentric = Angle.ToEccentric(this.XRadius, this.YRadius, this.StartAngle);
			double eccentric = startEccentric;
			double step = (Angle.ToEccentric(this.XRadius, this.YRadius, this.SweepAngle + this.StartAngle) - startEccentric) / ((double)count);
			PointArray result = new PointArray();
			for (int i = 0; i <= count; i++) {
				Point pointInCircumferenceInEccentric = this.GetPointInCircumferenceInEccentric(eccentric);
				result.Add(pointInCircumferenceInEccentric);
				eccentric += step;
			}
			return result;
		}

		public double GetAngle(Point point) {
			return Plane.GetAngle(this.Center, this.Normal, this.Vector, point);
		}

		public void Move(Point vector) {
			this.Center += vector;
		}

		/// <summary>
		/// Center is multiplied as well, so the rotation is about the origin, not about the arc's
		/// center; radii and angles stay valid because they are measured from Vector.
		/// </summary>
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
		/// isMirrored ends true only when an odd number of axes is flipped, which is when the
		/// plane's angle direction reverses. The same points are then kept by starting at
		/// −(Start+Sweep) with the sweep unchanged. Example: start 10, sweep 30 and one flipped
		/// axis give a start of −40 before Angle.Revise, so the arc covers −40..−10, the mirror of
		/// 10..40.
		/// </summary>
		public void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z) {
			this.Center.Reverse(x, y, z);
			this.Normal.Reverse(x, y, z);
			this.Vector.Reverse(x, y, z);
			bool isMirrored = false;
			if (x) {
				isMirrored = true;
			}
			if (y) {
				isMirrored = !isMirrored;
			}
			if (z) {
				isMirrored = !isMirrored;
			}
			if (isMirrored) {
				this.StartAngle = Angle.Revise(-this.SweepAngle - this.StartAngle);
			}
		}

		/// <summary>
		/// The bounds come from the default Divide sample points, so between samples they can fall
		/// slightly inside the true curve.
		/// </summary>
		public RectangleF GetRangeOnXY([MarshalAs(UnmanagedType.U1)] bool includeCenter) {
			PointArray ar = this.Divide();
			if (includeCenter) {
				ar.Add(this.Center);
			}
			return ar.GetRangeOnXY();
		}

		/// <summary>
		/// Moves the segment into the arc's plane coordinates and divides Y by YRadius/XRadius, so
		/// the ellipse becomes a circle of radius XRadius for Circle.GetCrossPoint. Y is then
		/// restored, hits outside the arc range are dropped, and the rest are mapped back with the
		/// inverse matrix plus Center. Example: XRadius 4 and YRadius 2 give a yScale of 0.5, so a
		/// local Y of 1 becomes 2 in circle space.
		/// </summary>
		public PointArray GetCrossPoint(Point sp, Point ep) {
			Matrix mat = Matrix.ToPlane(this.Normal, this.Vector);
			Matrix m2 = Matrix.FromPlane(this.Normal, this.Vector);
			double yScale = this.YRadius / this.XRadius;
			sp = (sp - this.Center) * mat;
			ep = (ep - this.Center) * mat;
			sp.Y /= yScale;
			ep.Y /= yScale;
			PointArray crossPoint = Circle.GetCrossPoint(this.XRadius, sp, ep);
			double start = Angle.Revise360(this.StartAngle);
			for (int i = 0; i < crossPoint.Count; i++) {
				Point value = crossPoint[i];
				value.Y *= yScale;
				double hitAngle = Angle.Revise360(value.AngleXY());
				// A hit within 0.001 of the start is not lifted a full turn, so an intersection at
				// the arc's start point is still accepted.
				if (!Angle.IsNear(hitAngle, start, 0.001) && hitAngle < start) {
					hitAngle += 360.0;
				}
				double sweepAngle = this.SweepAngle;
				if (Angle.IsInRange(start, sweepAngle, hitAngle, 0.001)) {
					Point value2 = value * m2 + this.Center;
					crossPoint[i] = value2;
				} else {
					// i-- makes the next pass read the element that shifted into this slot.
					crossPoint.RemoveAt(i);
					i--;
				}
			}
			return crossPoint;
		}

		/// <summary>
		/// Projects both ends onto the arc's plane along Z first, so the intersection is the one
		/// seen in the XY view.
		/// </summary>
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
		/// viewEccentric locates the ellipse point in the given direction, and tangentAngle is the
		/// tangent there; p2 is the point in that tangent's direction, where the ellipse's own
		/// tangent runs parallel to the view. The line Center ± p2 is then cut to the arc. If both
		/// ends are inside, they are returned; if neither is, the arc's end points are returned. If
		/// only one is inside, that point becomes S and E is the arc end chosen by
		/// GetFarPointOnAxis along the in-plane axis perpendicular to the view.
		/// </summary>
		public Line GetSeemingLine(double angle) {
			angle = angle / 180.0 * 3.141592653589793;
			double viewEccentric = System.Math.Atan2(System.Math.Sin(angle) * this.XRadius, System.Math.Cos(angle) * this.YRadius);
			double xOffset = System.Math.Cos(viewEccentric) * this.XRadius;
			double yOffset = System.Math.Sin(viewEccentric) * this.YRadius;
			double tangentAngle = System.Math.Atan2(-(this.YRadius * this.YRadius * xOffset), this.XRadius * this.XRadius * yOffset);
			double tangentEccentric = System.Math.Atan2(System.Math.Sin(tangentAngle) * this.XRadius, System.Math.Cos(tangentAngle) * this.YRadius);
			xOffset = System.Math.Cos(tangentEccentric) * this.XRadius;
			yOffset = System.Math.Sin(tangentEccentric) * this.YRadius;
			Point p2 = this.Vector * xOffset + this.YVector * yOffset;
			Line result = default(Line);
			bool foundStart = false;
			bool foundEnd = false;
			double rangeStart;
			double rangeSweep;
			if (this.SweepAngle < 0.0) {
				rangeStart = Angle.Revise360(this.StartAngle + this.SweepAngle);
				rangeSweep = -this.SweepAngle;
			} else {
				rangeStart = Angle.Revise360(this.StartAngle);
				rangeSweep = this.SweepAngle;
			}
			// xOffset and yOffset are p2's local coordinates, so atan2 gives its plane angle, and
			// the opposite end is tested at that angle plus 180.
			double angle2 = System.Math.Atan2(yOffset, xOffset) / 3.141592653589793 * 180.0;
			double pointAngle = Angle.Revise360(angle2);
			if (!Angle.IsNear(pointAngle, rangeStart, 0.001) && pointAngle < rangeStart) {
				pointAngle += 360.0;
			}
			if (Angle.IsInRange(rangeStart, rangeSweep, pointAngle, 0.001)) {
				Point s = this.Center + p2;
				result.S = s;
				foundStart = true;
			}
			pointAngle = Angle.Revise360(pointAngle + 180.0);
			if (!Angle.IsNear(pointAngle, rangeStart, 0.001) && pointAngle < rangeStart) {
				pointAngle += 360.0;
			}
			if (Angle.IsInRange(rangeStart, rangeSweep, pointAngle, 0.001)) {
				Point e = this.Center - p2;
				result.E = e;
				foundEnd = true;
			}
			if (foundStart && foundEnd) {
				return result;
			}
			if (!foundStart && !foundEnd) {
				Point s2 = this.GetPointInCircumference(this.StartAngle);
				result.S = s2;
				Point e2 = this.E;
				result.E = e2;
				return result;
			}
			if (!foundStart) {
				// When only the Center − p2 end is inside, it is moved into S so that the code
				// below treats S as the single found point.
				result.S = result.E;
			}
			double axisAngle = angle + 1.5707963267948966;
			double axisCos = System.Math.Cos(axisAngle);
			double axisSin = System.Math.Sin(axisAngle);
			Point vector = this.YVector * axisSin;
			Point v = this.Vector * axisCos + vector;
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
			double start = Angle.Revise360(this.StartAngle);
			double revisedAngle = Angle.Revise360(angle);
			if (revisedAngle < start) {
				while (revisedAngle < start) {
					revisedAngle += 360.0;
				}
			}
			return Angle.IsInRange(start, this.SweepAngle, revisedAngle, epsilon);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsInAngleRange(double angle) {
			return this.IsInAngleRange(angle, 0.001);
		}

		/// <summary>
		/// When the plane is vertical, the arc appears in XY as a segment along one axis, so
		/// deleteLine must lie on that axis and the parts outside the overlap are kept. Otherwise
		/// both ends of deleteLine must lie on the arc in XY within 0.001. null means the line does
		/// not fit or does not overlap the arc; an empty list means nothing is kept.
		/// </summary>
		public System.Collections.Generic.List<EllipseArc> PartialDeletionXY(Line deleteLine) {
			if (Calc.IsNearZero(this.Normal.Z)) {
				Point top = this.Center + Point.ZVector;
				double topRadians = this.GetAngle(top) / 180.0 * 3.141592653589793;
				double axisEccentric = System.Math.Atan2(System.Math.Sin(topRadians) * this.XRadius, System.Math.Cos(topRadians) * this.YRadius) - 1.5707963267948966;
				double axisX = System.Math.Cos(axisEccentric) * this.XRadius;
				double axisY = System.Math.Sin(axisEccentric) * this.XRadius;
				Point h = this.YVector;
				Point axis = this.Vector * axisX + h * axisY;
				Line line = default(Line);
				line.S = this.Center;
				line.E = this.Center + axis;
				if (!line.IsSameBorderlineXY(deleteLine)) {
					return null;
				}
				// The YVector component of each delete end is stretched by XRadius/YRadius to
				// match the axis, which was built with XRadius on both components.
				Point vector3 = deleteLine.S - this.Center;
				double alongVector = Point.Valvavan(this.Vector, vector3);
				double stretch = this.XRadius / this.YRadius;
				Point vector4 = h * (Point.Valvavan(h, vector3) * stretch);
				Point s = this.Vector * alongVector + vector4 + this.Center;
				deleteLine.S = s;
				vector3 = deleteLine.E - this.Center;
				alongVector = Point.Valvavan(this.Vector, vector3);
				double stretch2 = this.XRadius / this.YRadius;
				Point vector5 = h * (Point.Valvavan(h, vector3) * stretch2);
				Point e = this.Vector * alongVector + vector5 + this.Center;
				deleteLine.E = e;
				double t1 = line.GetProjectInterpolater(deleteLine.S);
				double t2 = line.GetProjectInterpolater(deleteLine.E);
				// t1 and t2 are used as cosines along the axis, as the ±1 tests and Acos below
				// show; both being past the same end means there is no overlap.
				if (t1 <= -1.0 && t2 <= -1.0 || (t1 >= 1.0 && t2 >= 1.0)) {
					return null;
				}
				if (t1 > t2) {
					double swap = t1;
					t1 = t2;
					t2 = swap;
				}
				System.Collections.Generic.List<EllipseArc> list = new System.Collections.Generic.List<EllipseArc>();
				double axisAngle = axisEccentric / 3.141592653589793 * 180.0;
				// Keeps the piece beyond t2 around the axis direction and the piece beyond t1
				// around the opposite side, each converted back with Angle.ToPolarc and clipped to
				// this arc. Example: t1 = −0.5 and t2 = 0.5 give halfGap 60 for the first piece
				// (axis−60, sweep 120) and halfGap 120 for the second (axis+120, sweep 120).
				if (t2 < 1.0) {
					double halfGap = System.Math.Acos(t2) / 3.141592653589793 * 180.0;
					double pieceStart = Angle.Revise360(axisAngle - halfGap);
					double pieceEnd = halfGap * 2.0 + pieceStart;
					pieceStart = Angle.ToPolarc(this.XRadius, this.YRadius, pieceStart);
					double pieceSweep = Angle.ToPolarc(this.XRadius, this.YRadius, pieceEnd) - pieceStart;
					foreach (EllipseArc item in this.GetIntersect(pieceStart, pieceSweep)) {
						list.Add(item);
					}
				}
				if (t1 > -1.0) {
					double halfGap = System.Math.Acos(t1) / 3.141592653589793 * 180.0;
					double pieceStart = Angle.Revise360(halfGap + axisAngle);
					double pieceEnd = (180.0 - halfGap) * 2.0 + pieceStart;
					pieceStart = Angle.ToPolarc(this.XRadius, this.YRadius, pieceStart);
					double pieceSweep = Angle.ToPolarc(this.XRadius, this.YRadius, pieceEnd) - pieceStart;
					foreach (EllipseArc item2 in this.GetIntersect(pieceStart, pieceSweep)) {
						list.Add(item2);
					}
				}
				return list;
			}
			Point ex = Point.ZVector;
			Point ey = Plane.Project(this.Center, this.Normal, deleteLine.S, ex);
			double deleteStartAngle = this.GetAngle(ey);
			Point point = this.GetPointInCircumference(deleteStartAngle);
			Point vector6 = point - deleteLine.S;
			if (!vector6.IsNearXY(0.001)) {
				return null;
			}
			Point ez = Point.ZVector;
			Point point2 = Plane.Project(this.Center, this.Normal, deleteLine.E, ez);
			double deleteEndAngle = this.GetAngle(point2);
			Point point3 = this.GetPointInCircumference(deleteEndAngle);
			Point ex2 = deleteLine.E;
			Point vector7 = point3 - ex2;
			if (!vector7.IsNearXY(0.001)) {
				return null;
			}
			// Keeps the span from the delete end round to the delete start; if that span is under
			// 180°, the span from the delete start covering 360 minus it is used instead, so the
			// kept part is never under 180°.
			double start = Angle.Revise360(deleteEndAngle);
			double sweep = Angle.Revise360(deleteStartAngle - deleteEndAngle);
			if (sweep < 180.0) {
				start = Angle.Revise360(deleteStartAngle);
				sweep = 360.0 - sweep;
			}
			return this.GetIntersect(start, sweep);
		}

		/// <summary>
		/// Both ranges are first given positive sweeps and ordered so that angle/sweep holds the
		/// lower start. The overlap is tested directly and again with that range shifted a full
		/// turn to catch wrap-around, giving zero, one or two arcs with this arc's geometry.
		/// Example, with normalized starts 300 and 0: this arc covers 300..420 and the other 0..90,
		/// so the direct test fails and the shifted one gives start 360 with sweep 120−60 = 60.
		/// </summary>
		public System.Collections.Generic.List<EllipseArc> GetIntersect(double startAngle, double sweepAngle) {
			double angle;
			double sweep;
			if (this.SweepAngle < 0.0) {
				angle = Angle.Revise360(this.StartAngle + this.SweepAngle);
				sweep = -this.SweepAngle;
			} else {
				angle = Angle.Revise360(this.StartAngle);
				sweep = this.SweepAngle;
			}
			if (sweepAngle < 0.0) {
				startAngle = Angle.Revise360(startAngle + sweepAngle);
				sweepAngle = -sweepAngle;
			} else {
				startAngle = Angle.Revise360(startAngle);
			}
			if (angle > startAngle) {
				double swap = angle;
				angle = startAngle;
				startAngle = swap;
				swap = sweep;
				sweep = sweepAngle;
				sweepAngle = swap;
			}
			System.Collections.Generic.List<EllipseArc> list = new System.Collections.Generic.List<EllipseArc>();
			EllipseArc item = default(EllipseArc);
			item.Center = this.Center;
			item.Normal = this.Normal;
			item.Vector = this.Vector;
			item.XRadius = this.XRadius;
			item.YRadius = this.YRadius;
			if (startAngle < sweep + angle) {
				item.StartAngle = startAngle;
				double overlapSweep = sweep - (startAngle - angle);
				item.SweepAngle = overlapSweep;
				if (overlapSweep > sweepAngle) {
					item.SweepAngle = sweepAngle;
				}
				list.Add(item);
			}
			angle += 360.0;
			if (angle < sweepAngle + startAngle) {
				item.StartAngle = angle;
				double wrapSweep = sweepAngle - (angle - startAngle);
				item.SweepAngle = wrapSweep;
				if (wrapSweep > sweep) {
					item.SweepAngle = sweep;
				}
				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// These change this instance in place; the static operators below apply them to their
		/// by-value parameter and return it, so arc * mat leaves arc itself unchanged.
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

		/// <summary>
		/// Signed; GetIntersect and GetSeemingLine turn a negative sweep into a start at
		/// Start+Sweep with a positive length.
		/// </summary>
		public double SweepAngle;
	}
}
