/*
 * Models a circular arc in 3D as a Center, a Normal, an in-plane zero-angle direction Vector, a
 * Radius and a StartAngle/SweepAngle pair in degrees, where positive angles turn from Vector
 * toward YVector. Points are produced by GetPointInCircumference and located by GetAngle, which
 * defers to Plane.GetAngle, and nearly every query is built from those two. Builders (GetArc,
 * SetArc, SetArcXY, SetAngle) fill the fields from points, and transforms (Move, Rotate, Scale,
 * Reverse) change them in place. Intersection and range code rewrites a negative sweep as a
 * positive window starting at StartAngle + SweepAngle and tests with Angle.IsInRange, mostly at a
 * 0.001 tolerance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static System.Math;

namespace ValleLia.Math;

[Serializable]
public struct Arc
{
	/// <summary>
	/// Origin of the arc's local frame; Scale multiplies it too, so scaling is about the world
	/// origin, not about the arc.
	/// </summary>
	public Point Center;

	/// <summary>
	/// Plane normal; together with Vector it fixes YVector and so the direction in which positive
	/// angles run.
	/// </summary>
	public Point Normal;

	/// <summary>
	/// Zero-degree direction. GetPointInCircumference scales it by cos·Radius, so points lie at
	/// distance Radius only if it is a unit vector perpendicular to Normal.
	/// </summary>
	public Point Vector;

	public double Radius;

	/// <summary>
	/// Both angles are in degrees, relative to Vector; a negative SweepAngle runs from StartAngle
	/// toward YVector's opposite side.
	/// </summary>
	public double StartAngle;

	public double SweepAngle;

	/// <summary>
	/// 90° direction of the local frame, derived on every access rather than stored, so it follows
	/// any change to Normal or Vector.
	/// </summary>
	public Point YVector => Point.Cross(Normal, Vector);

	public Point S => GetPointInCircumference(StartAngle);

	public Point E => GetPointInCircumference(SweepAngle + StartAngle);

	public Point Middle => GetPointInCircumference(SweepAngle * 0.5 + StartAngle);

	public Point get_Edge(int index) { return this[index]; }
	/// <summary>
	/// Returns one of the four axis points of the full circle, ignoring StartAngle and SweepAngle:
	/// 1 → YVector (90°), 2 → -Vector (180°), 3 → Cross(Vector, Normal) = -YVector (270°), any
	/// other index → Vector (0°).
	/// </summary>
	public Point this[int index]
	{
		get
		{
			Point vector = index switch
			{
				1 => Point.Cross(Normal, Vector), 
				2 => -Vector, 
				3 => Point.Cross(Vector, Normal), 
				_ => Vector, 
			};
			return vector * Radius + Center;
		}
	}

	/// <summary>
	/// Fits the angles so that the arc runs from sp to ep and passes through tp. The sweep from
	/// Angle.Revise is flipped to the other way round the circle when tp's relative angle falls
	/// outside [0, sweep].
	/// </summary>
	public void SetAngle(Point sp, Point tp, Point ep)
	{
		StartAngle = GetAngle(sp);
		SweepAngle = Angle.Revise(GetAngle(ep) - StartAngle);
		double sweep = SweepAngle;
		double throughAngle = Angle.Revise(GetAngle(tp) - StartAngle);
		// Example: sweep 90 and tp at relative -90 fails the test, so SweepAngle becomes 90 - 360
		// = -270, which runs the long way through tp.
		if (sweep > 0.0)
		{
			if (throughAngle > sweep || throughAngle < 0.0)
			{
				SweepAngle = sweep - 360.0;
			}
		}
		else if (sweep < 0.0)
		{
			if (throughAngle < sweep || throughAngle > 0.0)
			{
				SweepAngle = sweep + 360.0;
			}
		}
		else if (throughAngle != 0.0)
		{
			SweepAngle = 360.0;
		}
	}

	/// <summary>
	/// Same as the three-point form but without a through point, so the direction is whatever
	/// Angle.Revise returns for the difference.
	/// </summary>
	public void SetAngle(Point sp, Point ep)
	{
		StartAngle = GetAngle(sp);
		SweepAngle = Angle.Revise(GetAngle(ep) - StartAngle);
	}

	/// <summary>
	/// Projects point onto the arc's plane along vector first, then clamps it onto the arc.
	/// </summary>
	public Point Project(Point point, Point vector)
	{
		point = Plane.Project(Center, Normal, point, vector);
		return Project(point);
	}

	/// <summary>
	/// Returns the arc point whose angle is point's angle clamped into the arc's window; the result
	/// is always one of the arc's points, the nearest end when outside.
	/// </summary>
	public Point Project(Point point)
	{
		double angle = GetAngle(point);
		// A negative sweep is handled as the mirror case: the window ends at StartAngle.
		if (SweepAngle < 0.0)
		{
			if (angle > StartAngle)
			{
				angle -= 360.0;
			}
			if (angle > StartAngle)
			{
				angle = StartAngle;
			}
			else if (angle < SweepAngle + StartAngle)
			{
				angle = SweepAngle + StartAngle;
			}
			return GetPointInCircumference(angle);
		}
		// Positive sweep: an angle below StartAngle is raised by one turn before clamping.
		// Example: start 30, sweep 60, angle 10 becomes 370, which is above the end 90, so the
		// result is E.
		if (angle < StartAngle)
		{
			angle += 360.0;
		}
		if (angle < StartAngle)
		{
			angle = StartAngle;
		}
		else
		{
			double endAngle = SweepAngle + StartAngle;
			if (angle > endAngle)
			{
				angle = endAngle;
			}
		}
		return GetPointInCircumference(angle);
	}

	/// <summary>
	/// Converts degrees to radians and returns Center + Vector·R·cos + YVector·R·sin; any angle is
	/// accepted, with no wrap needed.
	/// </summary>
	public Point GetPointInCircumference(double angle)
	{
		angle = angle / 180.0 * PI;
		Point val = Vector * (Cos(angle) * Radius);
		Point val2 = YVector * (Sin(angle) * Radius);
		Point result = Center;
		result += val;
		result += val2;
		return result;
	}

	/// <summary>
	/// Walks the arc in steps of the given arc length. The first point is S, and the last point
	/// falls short of E unless the length divides the arc exactly. A length near zero yields an
	/// empty array.
	/// </summary>
	public PointArray Divide(double length)
	{
		PointArray pointArray = new PointArray();
		if (Calc.IsNearZero(length))
		{
			return pointArray;
		}
		// Signed arc length; stepCount uses its absolute value, so the angle per step keeps the
		// sign of SweepAngle.
		double arcLength = Radius * PI * 2.0 * (SweepAngle / 360.0);
		double stepCount = Abs(arcLength) / length;
		// SweepAngle / stepCount is exactly the angle that covers length along the arc. Example: R
		// 10, sweep 90 gives length 15.708; with step 5 that is 3.14 steps of about 28.6° each.
		Matrix mat = Matrix.RotationV(Normal, SweepAngle / stepCount);
		double startRadians = StartAngle / 180.0 * PI;
		Point val = Vector * (Cos(startRadians) * Radius) + YVector * (Sin(startRadians) * Radius);
		Point item = Center + val;
		pointArray.Add(item);
		// Truncating keeps only whole steps: the example gives 3 steps and 4 points, the last at
		// about 85.9° rather than 90°.
		int wholeSteps = (int)stepCount;
		for (int i = 0; i < wholeSteps; i++)
		{
			val = mat.MultiplyTo(val);
			Point item2 = Center + val;
			pointArray.Add(item2);
		}
		return pointArray;
	}

	/// <summary>
	/// Both overloads hand the value from Calc.GetDivideCount to whichever Divide overload matches
	/// its type.
	/// </summary>
	public PointArray Divide(DivideSetting divideSetting)
	{
		return Divide(Calc.GetDivideCount(divideSetting, SweepAngle, Radius));
	}

	public PointArray Divide()
	{
		return Divide(Calc.GetDivideCount(SweepAngle, Radius));
	}

	/// <summary>
	/// Produces count + 1 points: S, then count applications of the same rotation, so the last
	/// point is E.
	/// </summary>
	public PointArray Divide(int count)
	{
		Matrix mat = Matrix.RotationV(Normal, SweepAngle / count);
		double startRadians = StartAngle / 180.0 * PI;
		Point val = Vector * (Cos(startRadians) * Radius) + YVector * (Sin(startRadians) * Radius);
		PointArray pointArray = new PointArray();
		Point item = Center + val;
		pointArray.Add(item);
		for (int i = 0; i < count; i++)
		{
			val = mat.MultiplyTo(val);
			Point item2 = Center + val;
			pointArray.Add(item2);
		}
		return pointArray;
	}

	/// <summary>
	/// Signed: a negative sweep gives a negative length, as Area does.
	/// </summary>
	public double Length()
	{
		return Radius * PI * 2.0 * (SweepAngle / 360.0);
	}

	public double Area()
	{
		double radius = Radius;
		return SweepAngle / 360.0 * (radius * PI * radius);
	}

	/// <summary>
	/// Circular segment area: sector minus the triangle Center-S-E. Past 180° the sine turns
	/// negative, so the triangle is added. Example: sweep 180 gives half the disc.
	/// </summary>
	public double AreaOfChord()
	{
		double sweepRadians = SweepAngle / 180.0 * PI;
		double radius = Radius;
		double triangleArea = Sin(sweepRadians) * (radius * radius) * 0.5;
		return Area() - triangleArea;
	}

	public double GetAngle(Point point)
	{
		return Plane.GetAngle(Center, Normal, Vector, point);
	}

	/// <summary>
	/// Distance from either end to the point where the end tangents meet. Example: R 10 and sweep
	/// 90 give 10.
	/// </summary>
	public double GetHalfAngleTanLength()
	{
		double halfRadians = SweepAngle * 0.5 / 180.0 * PI;
		double radius = Radius;
		return Tan(halfRadians) * radius;
	}

	/// <summary>
	/// Distance from Center to that same tangent meeting point. A radius below 0.001 returns 0,
	/// which keeps GetArc(Arc, double) from using a degenerate value.
	/// </summary>
	public double GetHalfAngleCosLength()
	{
		if (Abs(Radius) < 0.001)
		{
			return 0.0;
		}
		double halfRadians = SweepAngle * 0.5 / 180.0 * PI;
		double radius = Radius;
		return radius / Cos(halfRadians);
	}

	/// <summary>
	/// Only Center moves; the direction vectors and angles are untouched.
	/// </summary>
	public void Move(Point vector)
	{
		Center.op_AdditionAssignment(vector);
	}

	/// <summary>
	/// The angles stay valid because they are measured against Vector and Normal, which rotate with
	/// the center.
	/// </summary>
	public void Rotate(Matrix mat)
	{
		Center.op_MultiplicationAssignment(mat);
		Normal.op_MultiplicationAssignment(mat);
		Vector.op_MultiplicationAssignment(mat);
	}

	/// <summary>
	/// Normal and Vector keep their directions; only position and size scale.
	/// </summary>
	public void Scale(double scale)
	{
		Center.op_MultiplicationAssignment(scale);
		Radius *= scale;
	}

	/// <summary>
	/// Mirrors the arc on the chosen axes.
	/// </summary>
	public void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
	{
		Center.Reverse(x, y, z);
		Normal.Reverse(x, y, z);
		Vector.Reverse(x, y, z);
		// An odd number of flipped axes reverses the frame's handedness, so YVector points the
		// other way relative to the mirrored image. The window [s, s+w] is remapped to start at
		// -(s+w) with the same sweep. Example: start 10, sweep 30 becomes start -40.
		bool isMirrored = x ^ y ^ z;
		if (isMirrored)
		{
			StartAngle = Angle.Revise(0.0 - SweepAngle - StartAngle);
		}
	}

	/// <summary>
	/// Bounding rectangle in the arc's own plane: local 2D coordinates have X along Vector and Y
	/// along YVector. The box holds S, E and each axis extreme point that the window covers, then
	/// is centred back in 3D.
	/// </summary>
	public Rectangle GetRange()
	{
		Point2D p = default(Point2D);
		double radians = StartAngle / 180.0 * PI;
		p.X = Cos(radians) * Radius;
		p.Y = Sin(radians) * Radius;
		Point2D p2 = p;
		Point2D p3 = p;
		radians = (SweepAngle + StartAngle) / 180.0 * PI;
		p.X = Cos(radians) * Radius;
		p.Y = Sin(radians) * Radius;
		p2.Minimize(p);
		p3.Maximize(p);
		// A negative sweep is rewritten as the positive window from its end angle, so the quadrant
		// test needs one direction only.
		double startDegrees = Angle.Revise360(SweepAngle < 0.0 ? SweepAngle + StartAngle : StartAngle);
		double endDegrees = Angle.Revise360(SweepAngle < 0.0 ? StartAngle : SweepAngle + StartAngle);
		// An empty or wrapped window gets one extra turn. A zero sweep therefore covers all four
		// axis points, giving the full circle's box.
		if (startDegrees >= endDegrees)
		{
			endDegrees += 360.0;
		}
		// Quadrants 1-4 test 90, 180, 270 and 360, the last standing for 0°. Example: start 30 and
		// sweep 120 admit only 90, adding (0, R).
		for (int quadrant = 1; quadrant <= 4; quadrant++)
		{
			double quadrantAngle = quadrant * 90.0;
			if (startDegrees >= quadrantAngle)
			{
				quadrantAngle += 360.0;
			}
			if (startDegrees <= quadrantAngle && quadrantAngle <= endDegrees)
			{
				p.X = quadrant switch
				{
					2 => -Radius, 
					4 => Radius, 
					_ => 0.0, 
				};
				p.Y = quadrant switch
				{
					1 => Radius, 
					3 => -Radius, 
					_ => 0.0, 
				};
				p2.Minimize(p);
				p3.Maximize(p);
			}
		}
		Rectangle rectangle = default(Rectangle);
		rectangle.Width = p3.X - p2.X;
		rectangle.Height = p3.Y - p2.Y;
		// The centre of the local min/max box is mapped back to 3D through YVector and Vector.
		Point val = YVector * ((p3.Y + p2.Y) * 0.5);
		Point val2 = Vector * ((p3.X + p2.X) * 0.5);
		Point val3 = Center + val2 + val;
		rectangle.Center = val3;
		rectangle.Normal = Normal;
		rectangle.Vector = Vector;
		return rectangle;
	}

	/// <summary>
	/// Approximate box from the Divide() polyline, so bulges between sample points can be missed;
	/// includeCenter adds Center, as for a sector.
	/// </summary>
	public System.Drawing.RectangleF GetRangeOnXY([MarshalAs(UnmanagedType.U1)] bool includeCenter)
	{
		PointArray pointArray = Divide();
		if (includeCenter)
		{
			pointArray.Add(Center);
		}
		return pointArray.GetRangeOnXY();
	}

	/// <summary>
	/// Intersects the arc's plane with plane to get a line (point p, direction p2). It then tests
	/// the line through p and p + p2 against the arc, or returns an empty array when GetCrossLine
	/// reports no line.
	/// </summary>
	public PointArray GetCrossPoint(Plane plane)
	{
		Point p = default(Point);
		Point p2 = default(Point);
		Point p3 = default(Point);
		if (plane.GetCrossLine(Center, Normal, ref p, ref p2))
		{
			p3 = p + p2;
			return GetCrossPoint(p, p3);
		}
		return new PointArray();
	}

	/// <summary>
	/// Moves the segment into the arc's local frame, intersects it with a circle of Radius at the
	/// origin, keeps only hits inside the angular window and maps those back to world coordinates.
	/// </summary>
	public PointArray GetCrossPoint(Point sp, Point ep)
	{
		Matrix mat = Matrix.ToPlane(Normal, Vector);
		Matrix mat2 = Matrix.FromPlane(Normal, Vector);
		Point p = (ep - Center) * mat;
		Point p2 = (sp - Center) * mat;
		PointArray pointArray = Circle.GetCrossPoint(Radius, p2, p);
		double start = Angle.Revise360(StartAngle);
		int index = 0;
		if (0 < pointArray.Count)
		{
			do
			{
				Point val = pointArray[index];
				double hitAngle = Angle.Revise360(val.AngleXY());
				// A hit just below the start within 0.001 keeps its value instead of being wrapped
				// a full turn, so Angle.IsInRange can still accept it at the start tolerance.
				if (!Angle.IsNear(hitAngle, start, 0.001) && hitAngle < start)
				{
					hitAngle += 360.0;
				}
				double sweepAngle = SweepAngle;
				if (Angle.IsInRange(start, sweepAngle, hitAngle, 0.001))
				{
					Point val2 = pointArray[index] * mat2 + Center;
					pointArray[index] = val2;
				}
				else
				{
					// Removing in place then stepping index back keeps the next element from being
					// skipped.
					pointArray.RemoveAt(index);
					index--;
				}
				index++;
			}
			while (index < pointArray.Count);
		}
		return pointArray;
	}

	/// <summary>
	/// Intersects the two full circles with Circle.GetCrossPointXY, then drops hits that lie
	/// outside either arc's window. Each angle is raised by whole turns until it is not below that
	/// arc's start.
	/// </summary>
	public PointArray GetCrossPointXY(Arc arc)
	{
		PointArray pointArray = new Circle
		{
			Center = Center,
			Vector = Vector,
			Normal = Normal,
			Radius = Radius
		}.GetCrossPointXY(new Circle
		{
			Center = arc.Center,
			Vector = arc.Vector,
			Normal = arc.Normal,
			Radius = arc.Radius
		});
		int index = 0;
		if (0 < pointArray.Count)
		{
			do
			{
				Point val = pointArray[index];
				double angle = GetAngle(val);
				double startAngle = StartAngle;
				while (angle < startAngle)
				{
					angle += 360.0;
				}
				if (!Angle.IsInRange(startAngle, SweepAngle, angle, 0.001))
				{
					pointArray.RemoveAt(index);
					index--;
				}
				else
				{
					Point p = pointArray[index];
					double otherAngle = arc.GetAngle(p);
					double startAngle2 = arc.StartAngle;
					while (otherAngle < startAngle2)
					{
						otherAngle += 360.0;
					}
					if (!Angle.IsInRange(startAngle2, arc.SweepAngle, otherAngle, 0.001))
					{
						pointArray.RemoveAt(index);
						index--;
					}
				}
				index++;
			}
			while (index < pointArray.Count);
		}
		return pointArray;
	}

	/// <summary>
	/// Projects the segment ends onto the arc's plane along Z, so the hits are where the segment
	/// crosses the arc in top view. The returned points lie on the arc's plane.
	/// </summary>
	public PointArray GetCrossPointXY(Point sp, Point ep)
	{
		Point p = Point.ZVector;
		Point p2 = Plane.Project(Center, Normal, ep, p);
		p = Point.ZVector;
		Point sp2 = Plane.Project(Center, Normal, sp, p);
		return GetCrossPoint(sp2, p2);
	}

	/// <summary>
	/// Same search and filter as GetCrossPoint(sp, ep), but returns each kept hit's angle instead
	/// of its point.
	/// </summary>
	public List<double> GetCrossPointAngle(Point sp, Point ep)
	{
		List<double> list = new List<double>();
		Matrix mat = Matrix.ToPlane(Normal, Vector);
		Point p = (ep - Center) * mat;
		Point p2 = (sp - Center) * mat;
		PointArray pointArray = Circle.GetCrossPoint(Radius, p2, p);
		double start = Angle.Revise360(StartAngle);
		int index = 0;
		if (0 < pointArray.Count)
		{
			do
			{
				Point val = pointArray[index];
				double hitAngle = Angle.Revise360(val.AngleXY());
				if (!Angle.IsNear(hitAngle, start, 0.001) && hitAngle < start)
				{
					hitAngle += 360.0;
				}
				double sweepAngle = SweepAngle;
				if (Angle.IsInRange(start, sweepAngle, hitAngle, 0.001))
				{
					// Shifts back from the normalised start into StartAngle's own turn. If
					// Revise360 turned a StartAngle of 390 into 30, a hit at 60 is returned as
					// 420.
					list.Add(StartAngle - start + hitAngle);
				}
				index++;
			}
			while (index < pointArray.Count);
		}
		return list;
	}

	public List<double> GetCrossPointAngleXY(Point sp, Point ep)
	{
		Point p = Point.ZVector;
		Point p2 = Plane.Project(Center, Normal, ep, p);
		p = Point.ZVector;
		Point sp2 = Plane.Project(Center, Normal, sp, p);
		return GetCrossPointAngle(sp2, p2);
	}

	/// <summary>
	/// Builds an arc from sp to ep whose bulge height is rp's distance from the chord, with Vector
	/// aimed at sp so StartAngle stays 0. Example: a bulge equal to half the chord gives sweep 180
	/// and radius halfChord.
	/// </summary>
	public static Arc GetArc(Point sp, Point ep, Point rp)
	{
		// val is the foot of rp on the chord sp-ep. bulge is the bulge height and halfChord is half the
		// chord.
		Point val = Line.Project(sp, ep, rp);
		Point val1 = (rp - val).UnitVector();
		Point normal = Point.Cross((sp - ep).UnitVector(), val1).UnitVector();
		double bulge = (rp - val).Length();
		double halfChord = (sp - ep).Length() * 0.5;
		// halfSweep is half the sweep: twice the angle that the half-chord makes with the bulge height,
		// taken from 180°.
		double halfSweep = PI - Atan2(halfChord, bulge) * 2.0;
		double radius = halfChord / Sin(halfSweep);
		Arc result = default(Arc);
		// The centre lies on the bulge axis through the chord midpoint, radius - bulge back from
		// the chord. For the semicircle that offset is 0.
		Point val2 = (sp + ep) * 0.5 - val1 * (radius - bulge);
		result.Center = val2;
		result.Normal = normal;
		Point val3 = sp - result.Center;
		result.Vector = val3.UnitVector();
		result.Radius = radius;
		result.SweepAngle = halfSweep * 2.0 / PI * 180.0;
		return result;
	}

	/// <summary>
	/// Builds a corner arc at point, tangent to vector1 at point + vector1·length. vector1 is used
	/// as given, so that distance scales with its length. Example: perpendicular vectors give sweep
	/// 90 and radius length.
	/// </summary>
	public static Arc GetArc(Point point, Point vector1, Point vector2, double length)
	{
		Arc result = default(Arc);
		result.StartAngle = 0.0;
		result.SweepAngle = 180.0 - Point.Angle(vector1, vector2);
		Point val = Point.Cross(vector2, vector1).UnitVector();
		result.Normal = val;
		Point val2 = Point.Cross(result.Normal, vector1).UnitVector();
		result.Vector = val2;
		// length / tan(sweep/2) is the radius whose half-angle tangent length equals length.
		double radius = length / Tan(result.SweepAngle * 0.5 / 180.0 * PI);
		result.Radius = radius;
		Point val3 = result.Vector * radius;
		// The centre sits one radius back along -Vector from the tangent point, so angle 0 (Center
		// + Vector·R) is exactly that tangent point.
		Point val4 = point + vector1 * length - val3;
		result.Center = val4;
		return result;
	}

	/// <summary>
	/// Returns a copy with the same start, sweep and direction vectors but a radius chosen so its
	/// GetHalfAngleTanLength equals length. It keeps the same tangent meeting point as arc.
	/// </summary>
	public static Arc GetArc(Arc arc, double length)
	{
		Arc result = default(Arc);
		Point center = arc.Center;
		result.Center = center;
		Point normal = arc.Normal;
		result.Normal = normal;
		Point vector = arc.Vector;
		result.Vector = vector;
		result.Radius = arc.Radius;
		result.StartAngle = arc.StartAngle;
		double sweepAngle = arc.SweepAngle;
		result.SweepAngle = sweepAngle;
		// halfTangentAngle is half the angle between the end tangents. With the sweep at or above about 180° no
		// fillet exists, so the copy comes back unchanged.
		double halfTangentAngle = 90.0 - sweepAngle * 0.5;
		if (halfTangentAngle < 0.001)
		{
			return result;
		}
		// tan(90 - sweep/2) equals 1 / tan(sweep/2), so radius·tan(sweep/2) = length.
		result.Radius = Tan(halfTangentAngle / 180.0 * PI) * length;
		Point point = default(Point);
		Point middle = arc.Middle;
		Point val = arc.Center;
		Point val2 = middle - val;
		// The bisector direction is taken from Center to Middle; when those coincide, it comes
		// instead from rotating Vector by half the sweep.
		if (!val2.IsNear(0.001))
		{
			point = arc.Middle - arc.Center;
		}
		else
		{
			Matrix val3 = Matrix.RotationV(arc.Normal, arc.SweepAngle * 0.5);
			point = arc.Vector * val3;
		}
		point = point.UnitVector();
		double halfAngleCosLength = arc.GetHalfAngleCosLength();
		double halfAngleCosLength2 = result.GetHalfAngleCosLength();
		// Moving the centre along the bisector by the difference of the two
		// centre-to-tangent-meeting distances makes both arcs share that meeting point.
		Point val4 = point * (halfAngleCosLength - halfAngleCosLength2);
		Point val5 = arc.Center + val4;
		result.Center = val5;
		return result;
	}

	public Line GetSeemingLine(Point vecotr)
	{
		Point p = Center + vecotr;
		return GetSeemingLine(GetAngle(p));
	}

	/// <summary>
	/// Finds the segment the arc shows when seen along the direction at angle. Candidate ends are
	/// the diameter ends at angle - 90 and angle + 90 that lie on the arc; missing ends fall back
	/// to S, E or GetFarPointOnAxis.
	/// </summary>
	public Line GetSeemingLine(double angle)
	{
		double rangeStart = 0.0;
		double rangeSweep = 0.0;
		angle -= 90.0;
		double radians = angle / 180.0 * PI;
		Point val = Vector * (Cos(radians) * Radius) + YVector * (Sin(radians) * Radius);
		Line result = default(Line);
		bool foundStart = false;
		bool foundEnd = false;
		// A negative sweep is turned into the equivalent positive window before the in-range
		// tests.
		if (SweepAngle < 0.0)
		{
			rangeStart = Angle.Revise360(StartAngle + SweepAngle);
			rangeSweep = 0.0 - SweepAngle;
		}
		else
		{
			rangeStart = Angle.Revise360(StartAngle);
			rangeSweep = SweepAngle;
		}
		double viewAngle = Angle.Revise360(angle);
		if (!Angle.IsNear(viewAngle, rangeStart, 0.001) && viewAngle < rangeStart)
		{
			viewAngle += 360.0;
		}
		if (Angle.IsInRange(rangeStart, rangeSweep, viewAngle, 0.001))
		{
			Point s = Center + val;
			result.S = s;
			foundStart = true;
		}
		viewAngle = Angle.Revise360(viewAngle + 180.0);
		if (!Angle.IsNear(viewAngle, rangeStart, 0.001) && viewAngle < rangeStart)
		{
			viewAngle += 360.0;
		}
		if (Angle.IsInRange(rangeStart, rangeSweep, viewAngle, 0.001))
		{
			Point s = Center - val;
			result.E = s;
			foundEnd = true;
		}
		// No diameter end lies on the arc: the line runs S to E. With only the second end found,
		// it becomes S, and E is filled below.
		if (!foundStart)
		{
			if (!foundEnd)
			{
				Point s = GetPointInCircumference(StartAngle);
				result.S = s;
				Point e = E;
				result.E = e;
				return result;
			}
			Point s3 = result.E;
			result.S = s3;
		}
		else if (foundEnd)
		{
			return result;
		}
		// With one end known, the other is the point that GetFarPointOnAxis picks from S and E
		// along the diameter direction val.
		Point e2 = E;
		Point pointInCircumference = GetPointInCircumference(StartAngle);
		Point s2 = result.S.GetFarPointOnAxis(val, pointInCircumference, e2);
		result.E = s2;
		return result;
	}

	public Line GetSeemingLineXY()
	{
		Point val = Point.ZVector;
		return GetSeemingLine(val);
	}

	/// <summary>
	/// Removes the part of the arc covered by deleteLine in top view. It returns the remaining
	/// pieces, or null when deleteLine does not fit the arc as seen from above.
	/// </summary>
	public List<Arc> PartialDeletionXY(Line deleteLine)
	{
		List<Arc> list;
		// A vertical arc plane shows the arc as a segment in XY, so deletion works on positions
		// along that segment.
		if (Calc.IsNearZero(Normal.Z))
		{
			Point val = Point.ZVector;
			Point val2 = Center + val;
			double diameterAngle = GetAngle(val2) - 90.0;
			Line line = default(Line);
			line.S = Center;
			Point s = GetPointInCircumference(diameterAngle);
			line.E = s;
			if (!line.IsSameBorderlineXY(deleteLine))
			{
				return null;
			}
			// The two parameters are compared with ±1 as the radius ends at diameterAngle and
			// opposite, then used as cosines. Both beyond the same end means nothing is deleted.
			double projectInterpolaterXY = line.GetProjectInterpolaterXY(deleteLine.S);
			double projectInterpolaterXY2 = line.GetProjectInterpolaterXY(deleteLine.E);
			if ((projectInterpolaterXY <= -1.0 && projectInterpolaterXY2 <= -1.0) || (projectInterpolaterXY >= 1.0 && projectInterpolaterXY2 >= 1.0))
			{
				return null;
			}
			if (projectInterpolaterXY > projectInterpolaterXY2)
			{
				double swap = projectInterpolaterXY;
				projectInterpolaterXY = projectInterpolaterXY2;
				projectInterpolaterXY2 = swap;
			}
			list = new List<Arc>();
			if (projectInterpolaterXY2 < 1.0)
			{
				// Keeps the arc around diameterAngle whose projection exceeds the larger
				// parameter. Example: 0 gives a half-width of 90°, a 180° window.
				double val4 = Acos(projectInterpolaterXY2) / PI * 180.0;
				foreach (Arc item2 in GetIntersect(Angle.Revise360(diameterAngle - val4), val4 * 2.0))
				{
					list.Add(item2);
				}
			}
			if (projectInterpolaterXY > -1.0)
			{
				// Keeps the opposite side, below the smaller parameter. Example: 0 gives a window
				// from diameterAngle + 90 with sweep 180.
				double val5 = Acos(projectInterpolaterXY) / PI * 180.0;
				foreach (Arc item3 in GetIntersect(Angle.Revise360(val5 + diameterAngle), (180.0 - val5) * 2.0))
				{
					list.Add(item3);
				}
			}
		}
		else
		{
			// Non-vertical plane: both ends of deleteLine must sit on the circle in top view,
			// checked by projecting along Z and comparing in XY within 0.001.
			Point val3 = Point.ZVector;
			Point val6 = Plane.Project(Center, Normal, deleteLine.S, val3);
			double deleteStartAngle = GetAngle(val6);
			Point val7 = GetPointInCircumference(deleteStartAngle) - deleteLine.S;
			if (!val7.IsNearXY(0.001))
			{
				return null;
			}
			val3 = Point.ZVector;
			Point val8 = Plane.Project(Center, Normal, deleteLine.E, val3);
			double deleteEndAngle = GetAngle(val8);
			Point val9 = GetPointInCircumference(deleteEndAngle) - deleteLine.E;
			if (!val9.IsNearXY(0.001))
			{
				return null;
			}
			// The kept window is the turn from the delete end to the delete start, or the other
			// way when that is under 180. This keeps the 180° or larger side, given Revise360
			// returns one turn.
			double keepStart = Angle.Revise360(deleteEndAngle);
			double val10 = Angle.Revise360(deleteStartAngle - deleteEndAngle);
			if (val10 < 180.0)
			{
				keepStart = Angle.Revise360(deleteStartAngle);
				val10 = 360.0 - val10;
			}
			list = GetIntersect(keepStart, val10);
		}
		return list;
	}

	/// <summary>
	/// Overlap of the arc's window with another window on the same circle. Both are normalised to
	/// positive sweeps and ordered by start, so the result holds 0, 1 or 2 arcs.
	/// </summary>
	public List<Arc> GetIntersect(double startAngle, double sweepAngle)
	{
		double start1;
		double sweep1;
		if (SweepAngle < 0.0)
		{
			start1 = Angle.Revise360(StartAngle + SweepAngle);
			sweep1 = -SweepAngle;
		}
		else
		{
			start1 = Angle.Revise360(StartAngle);
			sweep1 = SweepAngle;
		}
		double start2;
		double sweep2;
		if (sweepAngle < 0.0)
		{
			start2 = Angle.Revise360(startAngle + sweepAngle);
			sweep2 = -sweepAngle;
		}
		else
		{
			start2 = Angle.Revise360(startAngle);
			sweep2 = sweepAngle;
		}
		if (start1 > start2)
		{
			double swap = start1;
			start1 = start2;
			start2 = swap;
			swap = sweep1;
			sweep1 = sweep2;
			sweep2 = swap;
		}
		List<Arc> list = new List<Arc>();
		Arc arc = new Arc
		{
			Center = Center,
			Normal = Normal,
			Vector = Vector,
			Radius = Radius
		};
		// Direct overlap: the later window starts before the earlier one ends, and the overlap is
		// capped by the later window's sweep.
		if (start2 < sweep1 + start1)
		{
			arc.StartAngle = start2;
			double overlapSweep = sweep1 - (start2 - start1);
			arc.SweepAngle = overlapSweep;
			if (overlapSweep > sweep2)
			{
				arc.SweepAngle = sweep2;
			}
			list.Add(arc);
		}
		// Wrapped overlap: the earlier window one turn on. Example: windows 0+60 and 300+100 give
		// only this piece, start 360 and sweep 40. Adding arc again is fine because the struct is
		// copied into the list.
		start1 += 360.0;
		if (start1 < sweep2 + start2)
		{
			arc.StartAngle = start1;
			double wrapSweep = sweep2 - (start1 - start2);
			arc.SweepAngle = wrapSweep;
			if (wrapSweep > sweep1)
			{
				arc.SweepAngle = sweep1;
			}
			list.Add(arc);
		}
		return list;
	}

	/// <summary>
	/// With noRevice, StartAngle and angle go to Angle.IsInRange untouched. Otherwise both are
	/// normalised and angle is raised by whole turns until it is not below start - epsilon.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsInAngleRange(double angle, double epsilon, [MarshalAs(UnmanagedType.U1)] bool noRevice)
	{
		double startAngle;
		if (noRevice)
		{
			startAngle = StartAngle;
		}
		else
		{
			startAngle = Angle.Revise360(StartAngle);
			angle = Angle.Revise360(angle);
			double lowerLimit = startAngle - epsilon;
			while (angle < lowerLimit)
			{
				angle += 360.0;
			}
		}
		return Angle.IsInRange(startAngle, SweepAngle, angle, epsilon);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsInAngleRange(double angle, double epsilon)
	{
		return IsInAngleRange(angle, epsilon, noRevice: false);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsInAngleRange(double angle)
	{
		return IsInAngleRange(angle, 0.001, noRevice: false);
	}

	/// <summary>
	/// Checks the distance from Center in XY only, while the angle comes from the arc's own plane,
	/// so the test is meant for arcs lying parallel to XY.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsOnLineXY(Point p, double epsilon, [MarshalAs(UnmanagedType.U1)] bool noRevice)
	{
		Point val = Center;
		Point val2 = p - val;
		double distanceXY = val2.LengthXY();
		if (!Calc.IsNearValue(distanceXY, Radius, epsilon))
		{
			return false;
		}
		return IsInAngleRange(GetAngle(p), epsilon, noRevice);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsOnLineXY(Point p, double epsilon)
	{
		return IsOnLineXY(p, epsilon, noRevice: false);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsOnLineXY(Point p)
	{
		return IsOnLineXY(p, 0.001, noRevice: false);
	}

	/// <summary>
	/// True when two arcs on the same circle overlap along a stretch rather than only touching at
	/// shared ends. It needs parallel normals, the same centre and the same radius.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsCrossOverLine(Arc arc, double epsilon)
	{
		if (!Normal.IsParallel(arc.Normal))
		{
			return false;
		}
		Point val = arc.Center;
		Point val2 = Center - val;
		if (!val2.IsNear(epsilon))
		{
			return false;
		}
		if (!Calc.IsNearValue(Radius, arc.Radius, epsilon))
		{
			return false;
		}
		// Both copies are rotated into the arc's local frame so that IsOnLineXY's XY distance test
		// applies.
		Matrix val7 = Matrix.ToPlane(Normal, Vector);
		Arc arc2 = this;
		arc2.Rotate(val7);
		Arc arc3 = arc;
		arc3.Rotate(val7);
		Point pointInCircumference = arc3.GetPointInCircumference(arc3.StartAngle);
		Point val3 = arc2.GetPointInCircumference(arc2.StartAngle) - pointInCircumference;
		bool sameStart = val3.IsNear(epsilon);
		Point e = arc3.E;
		Point val4 = arc2.GetPointInCircumference(arc2.StartAngle) - e;
		bool startOnOtherEnd = val4.IsNear(epsilon);
		Point pointInCircumference2 = arc3.GetPointInCircumference(arc3.StartAngle);
		Point val5 = arc2.E - pointInCircumference2;
		bool endOnOtherStart = val5.IsNear(epsilon);
		Point e2 = arc3.E;
		Point val6 = arc2.E - e2;
		bool sameEnd = val6.IsNear(epsilon);
		Point pointInCircumference3 = arc3.GetPointInCircumference(arc3.StartAngle);
		// An end of one arc on the other counts only if it does not coincide with either end of
		// that other arc, so arcs joined end to end return false.
		if (arc2.IsOnLineXY(pointInCircumference3) && !sameStart && !endOnOtherStart)
		{
			return true;
		}
		Point e3 = arc3.E;
		if (arc2.IsOnLineXY(e3) && !startOnOtherEnd && !sameEnd)
		{
			return true;
		}
		Point pointInCircumference4 = arc2.GetPointInCircumference(arc2.StartAngle);
		if (arc3.IsOnLineXY(pointInCircumference4) && !sameStart && !startOnOtherEnd)
		{
			return true;
		}
		Point e4 = arc2.E;
		return arc3.IsOnLineXY(e4) && !endOnOtherStart && !sameEnd;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsCrossOverLine(Arc arc)
	{
		return IsCrossOverLine(arc, 0.001);
	}

	/// <summary>
	/// Fits a circle through three points in XY from the crossing of the perpendicular bisectors of
	/// sp-tp and ep-tp. It returns false and leaves the fields unchanged when those bisectors do
	/// not cross.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool SetArcXY(Point sp, Point ep, Point tp)
	{
		Line line = default(Line);
		Line line2 = default(Line);
		Point s = (sp + tp) * 0.5;
		line.S = s;
		Point val = sp - tp;
		line.E = val;
		// Rotating the chord by 90° in XY and adding it to the midpoint gives a second point on
		// the bisector.
		line.E.RotateZ(90.0);
		line.E.op_AdditionAssignment(line.S);
		Point s2 = (ep + tp) * 0.5;
		line2.S = s2;
		Point val2 = ep - tp;
		line2.E = val2;
		line2.E.RotateZ(90.0);
		line2.E.op_AdditionAssignment(line2.S);
		Point result = default(Point);
		if (line.GetCrossPointXY(line2.S, line2.E, ref result))
		{
			result.Z = sp.Z;
			Point val3 = sp - result;
			double spAngle = val3.AngleXY();
			Point val4 = ep - result;
			double epAngle = val4.AngleXY();
			Point val5 = tp - result;
			double tpAngle = val5.AngleXY();
			if (epAngle < spAngle)
			{
				epAngle += 360.0;
			}
			if (tpAngle < spAngle)
			{
				tpAngle += 360.0;
			}
			Center = result;
			Point normal = Point.ZVector;
			Normal = normal;
			Point vector = Point.XVector;
			Vector = vector;
			Point val6 = result - sp;
			Radius = val6.LengthXY();
			StartAngle = spAngle;
			SweepAngle = epAngle - spAngle;
			// tp lying past ep means the arc must go the other way: the normal flips, which
			// reverses the angle sense. Example: sp 0°, ep 90°, tp 180° gives start 0, sweep 270.
			if (tpAngle > epAngle)
			{
				Normal.Reverse();
				StartAngle = 0.0 - StartAngle;
				SweepAngle = 360.0 - SweepAngle;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Arc from s to e with the given sweep, symmetric about Vector (start -sweep/2). A negative
	/// sweep reverses Vector, so SweepAngle is always stored positive.
	/// </summary>
	public void SetArc(Point s, Point e, double sweepAngle)
	{
		Point val = e - s;
		Point val1 = val.UnitVector();
		Vector = val1.Vertical();
		if (sweepAngle < 0.0)
		{
			sweepAngle = 0.0 - sweepAngle;
			Vector.Reverse();
		}
		Normal = Point.Cross(Vector, val1).UnitVector();
		double halfSweepRadians = sweepAngle / 180.0 * PI * 0.5;
		Point val4 = s - e;
		// Half chord over sin(half sweep). Example: sweep 180 gives half the chord as radius.
		double radius = (Radius = val4.Length() * 0.5 / Sin(halfSweepRadians));
		StartAngle = 0.0 - sweepAngle * 0.5;
		SweepAngle = sweepAngle;
		double centerOffset = Cos(halfSweepRadians) * radius;
		Point val5 = Vector * centerOffset;
		// The centre lies R·cos(half sweep) behind the chord midpoint along -Vector, so the arc's
		// midpoint bulges toward Vector.
		Point val6 = (s + e) * 0.5 - val5;
		Center = val6;
	}

	/// <summary>
	/// Fillet of the given radius in the corner at p2 between the edges toward p1 and p3. It
	/// returns false for a straight corner (half sweep 0) or a near-zero radius.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool SetArc(Point p1, Point p2, Point p3, double radius)
	{
		Point val = p1 - p2;
		Point val2 = p3 - p2;
		Point val3 = val2.UnitVector();
		// The sum of the two edge unit vectors lies along the inner bisector; the negation lets
		// Center = p2 - val4·d move into the corner.
		Point val4 = -(val.UnitVector() + val3).UnitVector();
		Point val5 = val2;
		double cornerAngle = Point.Angle(val, val5);
		double halfCorner = cornerAngle * 0.5;
		double halfSweep = 180.0 - (halfCorner + 90.0);
		// Example: a 90° corner with R 1 gives halfCorner 45, centre distance √2 and sweep -90.
		if (!Calc.IsNearZero(halfSweep) && !Calc.IsNearZero(radius))
		{
			double centerDistance = radius / Sin(halfCorner / 180.0 * PI);
			Point val6 = val4 * centerDistance;
			Point val7 = (Center = p2 - val6);
			Point normal = val2.UnitVector();
			Normal = Point.Cross(val.UnitVector(), normal).UnitVector();
			// Vector points from the centre to its foot on line p1-p2, so StartAngle 0 is the
			// tangent point on the first edge.
			Point val9 = Line.Project(p1, p2, val7) - val7;
			Point vector = val9.UnitVector();
			Vector = vector;
			Radius = radius;
			StartAngle = 0.0;
			SweepAngle = 0.0 - halfSweep * 2.0;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Approximates the arc with cubic Bézier segments of at most 90° each. Output is the start
	/// point, then two handles and an end per segment, or 3n+1 points; a zero sweep gives an empty
	/// array.
	/// </summary>
	public PointArray GetBezierPoint()
	{
		PointArray pointArray = new PointArray();
		double sweepAngle = SweepAngle;
		double absSweep = sweepAngle;
		if (absSweep < 0.0)
		{
			absSweep = 0.0 - absSweep;
		}
		// Ceiling of |sweep| / 90. Example: 200° needs 3 segments of about 66.7°.
		int segmentCount = (int)(absSweep / 90.0);
		if (segmentCount * 90.0 < absSweep)
		{
			segmentCount++;
		}
		if (segmentCount == 0)
		{
			return pointArray;
		}
		double segmentRadians = sweepAngle / segmentCount / 180.0 * PI;
		double startRadians = StartAngle / 180.0 * PI;
		Point val = Vector * Radius;
		Point val2 = YVector * Radius;
		double cosStep = Cos(segmentRadians);
		double sinStep = Sin(segmentRadians);
		double halfStep = segmentRadians * 0.5;
		double cosHalfStep = Cos(halfStep);
		// Handle length for one Bézier segment of sweep segmentRadians radians, as a fraction of Radius; for
		// a 90° segment it comes to about 0.5523, close to the usual 4/3·tan(θ/4).
		double handleLength = (Sin(halfStep) * 2.0 - sinStep) * 4.0 / 3.0 - (cosStep + 1.0 - cosHalfStep * 2.0) * (cosStep * 4.0) / sinStep / 3.0;
		Point point = Center;
		point += val * Cos(startRadians);
		point += val2 * Sin(startRadians);
		for (int i = 0; i < segmentCount; i++)
		{
			double startTangent = startRadians + PI * 0.5;
			// Every term of handleLength is odd in segmentRadians, so a negative sweep gives a
			// negative length. That turns these +90° and -90° tangent directions around to follow
			// the arc.
			Point point2 = (val * Cos(startTangent) + val2 * Sin(startTangent)) * handleLength;
			double endRadians = startRadians + segmentRadians;
			double endTangent = endRadians - PI * 0.5;
			Point point3 = (val * Cos(endTangent) + val2 * Sin(endTangent)) * handleLength;
			Point point4 = Center;
			point4 += val * Cos(endRadians);
			point4 += val2 * Sin(endRadians);
			pointArray.Add(point);
			pointArray.Add(point2 + point);
			pointArray.Add(point3 + point4);
			startRadians = endRadians;
			point = point4;
		}
		pointArray.Add(point);
		return pointArray;
	}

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
	public static Arc operator *(Arc a, Matrix mat) { a.op_MultiplicationAssignment(mat); return a; }
	/// <summary>
	/// The operand is a struct copy, so these operators return a changed copy and leave the
	/// caller's value alone.
	/// </summary>
	public static Arc operator *(Arc a, double s) { a.op_MultiplicationAssignment(s); return a; }
	public static Arc operator +(Arc a, Point p) { a.op_AdditionAssignment(p); return a; }

	/// <summary>
	/// Compares each field directly, so the same geometric arc described with a different Vector or
	/// StartAngle is not near.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsNear(Arc arc, double epsilon)
	{
		Point val = arc.Center;
		Point val2 = Center - val;
		if (!val2.IsNear(epsilon))
		{
			return false;
		}
		Point val3 = arc.Vector;
		Point val4 = Vector - val3;
		if (!val4.IsNear(epsilon))
		{
			return false;
		}
		Point val5 = arc.Normal;
		Point val6 = Normal - val5;
		if (!val6.IsNear(epsilon))
		{
			return false;
		}
		if (!Calc.IsNearValue(Radius, arc.Radius, epsilon))
		{
			return false;
		}
		if (!Calc.IsNearValue(StartAngle, arc.StartAngle, epsilon))
		{
			return false;
		}
		return Calc.IsNearValue(SweepAngle, arc.SweepAngle, epsilon);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsNear(Arc arc)
	{
		return IsNear(arc, 0.001);
	}

	/// <summary>
	/// Compares the chord midpoint with the arc midpoint, a sagitta test. Example: R 10 and sweep
	/// 10 give about 0.038, which fails at 0.001.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsNearLine(double epsilon)
	{
		Point val = (GetPointInCircumference(StartAngle) + E) / 2.0 - Middle;
		return val.IsNear(epsilon);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsNearLine()
	{
		return IsNearLine(0.001);
	}

	/// <summary>
	/// Unit tangent at S. The sign is chosen from SweepAngle so that it points away from the arc,
	/// opposite to the direction of travel.
	/// </summary>
	public Point GetStartTangentLineVector()
	{
		Point val = GetPointInCircumference(StartAngle) - Center;
		Point val2 = Point.Cross(val.UnitVector(), Normal).UnitVector();
		if (SweepAngle < 0.0)
		{
			return -val2;
		}
		return val2;
	}

	/// <summary>
	/// Unit tangent at E. The sign is chosen from SweepAngle so that it points onward past the end,
	/// away from the arc.
	/// </summary>
	public Point GetEndTangentLineVector()
	{
		Point val = E - Center;
		Point val2 = Point.Cross(val.UnitVector(), Normal).UnitVector();
		if (SweepAngle > 0.0)
		{
			return -val2;
		}
		return val2;
	}
}
