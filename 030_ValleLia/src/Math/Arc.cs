using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static System.Math;

namespace ValleLia.Math;

[Serializable]
public struct Arc
{
	public Point Center;

	public Point Normal;

	public Point Vector;

	public double Radius;

	public double StartAngle;

	public double SweepAngle;

	public Point YVector => Point.Cross(Normal, Vector);

	public Point S => GetPointInCircumference(StartAngle);

	public Point E => GetPointInCircumference(SweepAngle + StartAngle);

	public Point Middle => GetPointInCircumference(SweepAngle * 0.5 + StartAngle);

	public Point get_Edge(int index) { return this[index]; }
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

	public void SetAngle(Point sp, Point tp, Point ep)
	{
		StartAngle = GetAngle(sp);
		// The raw sweep from sp to ep is taken first, and its sign is then corrected so the arc
		// passes through tp.
		SweepAngle = Angle.Revise(GetAngle(ep) - StartAngle);
		double num = SweepAngle;
		double num2 = Angle.Revise(GetAngle(tp) - StartAngle);
		if (num > 0.0)
		{
			// tp lies outside the positive sweep, so the arc must run the other way round the
			// circle: 90° becomes -270°.
			if (num2 > num || num2 < 0.0)
			{
				SweepAngle = num - 360.0;
			}
		}
		else if (num < 0.0)
		{
			// Same as the positive case, mirrored: -90° becomes 270° when tp is not between 0 and
			// the sweep.
			if (num2 < num || num2 > 0.0)
			{
				SweepAngle = num + 360.0;
			}
		}
		else if (num2 != 0.0)
		{
			SweepAngle = 360.0;
		}
	}

	public void SetAngle(Point sp, Point ep)
	{
		StartAngle = GetAngle(sp);
		SweepAngle = Angle.Revise(GetAngle(ep) - StartAngle);
	}

	public Point Project(Point point, Point vector)
	{
		point = Plane.Project(Center, Normal, point, vector);
		return Project(point);
	}

	public Point Project(Point point)
	{
		double num = GetAngle(point);
		// A negative sweep is handled as the mirror case: the window ends at StartAngle.
		if (SweepAngle < 0.0)
		{
			if (num > StartAngle)
			{
				num -= 360.0;
			}
			if (num > StartAngle)
			{
				num = StartAngle;
			}
			else if (num < SweepAngle + StartAngle)
			{
				num = SweepAngle + StartAngle;
			}
			return GetPointInCircumference(num);
		}
		// The angle is moved into the window that begins at StartAngle, then clamped to the arc,
		// so points off the arc project onto the nearer end only when they lie past an end in the
		// positive direction.
		if (num < StartAngle)
		{
			num += 360.0;
		}
		// This test is still true only if the angle was more than 360° below StartAngle.
		if (num < StartAngle)
		{
			num = StartAngle;
		}
		else
		{
			double num2 = SweepAngle + StartAngle;
			if (num > num2)
			{
				num = num2;
			}
		}
		return GetPointInCircumference(num);
	}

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

	public PointArray Divide(double length)
	{
		PointArray pointArray = new PointArray();
		if (Calc.IsNearZero(length))
		{
			return pointArray;
		}
		double num = Radius * PI * 2.0 * (SweepAngle / 360.0);
		double num2 = Abs(num) / length;
		// Each step rotates by an equal fraction of the sweep, but only whole steps are taken, so
		// the last point falls short of E whenever the arc length is not a multiple of length.
		Matrix mat = Matrix.RotationV(Normal, SweepAngle / num2);
		double num3 = StartAngle / 180.0 * PI;
		Point val = Vector * (Cos(num3) * Radius) + YVector * (Sin(num3) * Radius);
		Point item = Center + val;
		pointArray.Add(item);
		// Truncation: an arc of length 10 split at 3 gives 3.33 steps, so 4 points in all, the
		// last at 9 along the arc.
		int num7 = (int)num2;
		for (int i = 0; i < num7; i++)
		{
			val = mat.MultiplyTo(val);
			Point item2 = Center + val;
			pointArray.Add(item2);
		}
		return pointArray;
	}

	public PointArray Divide(DivideSetting divideSetting)
	{
		return Divide(Calc.GetDivideCount(divideSetting, SweepAngle, Radius));
	}

	public PointArray Divide()
	{
		return Divide(Calc.GetDivideCount(SweepAngle, Radius));
	}

	public PointArray Divide(int count)
	{
		// count must be non-zero, because the step angle divides by it. The result always has
		// count+1 points, running from S to E.
		Matrix mat = Matrix.RotationV(Normal, SweepAngle / count);
		double num = StartAngle / 180.0 * PI;
		Point val = Vector * (Cos(num) * Radius) + YVector * (Sin(num) * Radius);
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

	public double Length()
	{
		return Radius * PI * 2.0 * (SweepAngle / 360.0);
	}

	public double Area()
	{
		double radius = Radius;
		return SweepAngle / 360.0 * (radius * PI * radius);
	}

	public double AreaOfChord()
	{
		double num = SweepAngle / 180.0 * PI;
		double radius = Radius;
		// This is the triangle between the center and the chord ends, ½r²·sin θ. Past 180° the
		// sine turns negative, so the triangle is added to the sector, which matches the larger
		// segment.
		double num2 = Sin(num) * (radius * radius) * 0.5;
		return Area() - num2;
	}

	public double GetAngle(Point point)
	{
		return Plane.GetAngle(Center, Normal, Vector, point);
	}

	public double GetHalfAngleTanLength()
	{
		double num = SweepAngle * 0.5 / 180.0 * PI;
		double radius = Radius;
		return Tan(num) * radius;
	}

	public double GetHalfAngleCosLength()
	{
		// A near-zero radius gives 0 rather than dividing by a cosine that may be tiny.
		if (Abs(Radius) < 0.001)
		{
			return 0.0;
		}
		double num = SweepAngle * 0.5 / 180.0 * PI;
		double radius = Radius;
		return radius / Cos(num);
	}

	public void Move(Point vector)
	{
		Center.op_AdditionAssignment(vector);
	}

	public void Rotate(Matrix mat)
	{
		Center.op_MultiplicationAssignment(mat);
		Normal.op_MultiplicationAssignment(mat);
		Vector.op_MultiplicationAssignment(mat);
	}

	public void Scale(double scale)
	{
		Center.op_MultiplicationAssignment(scale);
		Radius *= scale;
	}

	public void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
	{
		Center.Reverse(x, y, z);
		Normal.Reverse(x, y, z);
		Vector.Reverse(x, y, z);
		// An odd number of mirrored axes flips the handedness, so the start is moved to where the
		// old end lands and the arc keeps its sweep direction.
		bool flag = x ^ y ^ z;
		if (flag)
		{
			StartAngle = Angle.Revise(0.0 - SweepAngle - StartAngle);
		}
	}

	public Rectangle GetRange()
	{
		// The bounds are worked out in the arc's own plane (Vector as X, YVector as Y), starting
		// from the two end points and then taking in every axis extreme the sweep crosses.
		Point2D p = default(Point2D);
		double num2 = StartAngle / 180.0 * PI;
		p.X = Cos(num2) * Radius;
		p.Y = Sin(num2) * Radius;
		Point2D p2 = p;
		Point2D p3 = p;
		num2 = (SweepAngle + StartAngle) / 180.0 * PI;
		p.X = Cos(num2) * Radius;
		p.Y = Sin(num2) * Radius;
		p2.Minimize(p);
		p3.Maximize(p);
		double num8 = Angle.Revise360(SweepAngle < 0.0 ? SweepAngle + StartAngle : StartAngle);
		double num9 = Angle.Revise360(SweepAngle < 0.0 ? StartAngle : SweepAngle + StartAngle);
		// The end is unwrapped past the start so the quadrant check can use a plain interval:
		// start 300°, end 30° becomes 300°..390°.
		if (num8 >= num9)
		{
			num9 += 360.0;
		}
		// The loop tries 90°, 180°, 270° and 360° in turn; the 0° extreme is reached as 360°.
		for (int num = 1; num <= 4; num++)
		{
			double num5 = num * 90.0;
			// Quadrant angles at or below the start are shifted by 360° into the unwrapped
			// interval, so 90° is tested as 450°.
			if (num8 >= num5)
			{
				num5 += 360.0;
			}
			if (num8 <= num5 && num5 <= num9)
			{
				p.X = num switch
				{
					2 => -Radius, 
					4 => Radius, 
					_ => 0.0, 
				};
				p.Y = num switch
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
		// The rectangle center is put back into world space from the plane-local middle of the
		// min/max box.
		Point val = YVector * ((p3.Y + p2.Y) * 0.5);
		Point val2 = Vector * ((p3.X + p2.X) * 0.5);
		Point val3 = Center + val2 + val;
		rectangle.Center = val3;
		rectangle.Normal = Normal;
		rectangle.Vector = Vector;
		return rectangle;
	}

	public System.Drawing.RectangleF GetRangeOnXY([MarshalAs(UnmanagedType.U1)] bool includeCenter)
	{
		PointArray pointArray = Divide();
		if (includeCenter)
		{
			pointArray.Add(Center);
		}
		return pointArray.GetRangeOnXY();
	}

	public PointArray GetCrossPoint(Plane plane)
	{
		Point p = default(Point);
		Point p2 = default(Point);
		Point p3 = default(Point);
		if (plane.GetCrossLine(Center, Normal, ref p, ref p2))
		{
			// The crossing line is given as a point and a direction, so a second point on it is
			// built for the segment overload.
			p3 = p + p2;
			return GetCrossPoint(p, p3);
		}
		return new PointArray();
	}

	public PointArray GetCrossPoint(Point sp, Point ep)
	{
		Matrix mat = Matrix.ToPlane(Normal, Vector);
		Matrix mat2 = Matrix.FromPlane(Normal, Vector);
		// Both points are moved into the arc's plane with Center at the origin, so the XY angle of
		// each crossing can be tested against the arc's angles directly.
		Point p = (ep - Center) * mat;
		Point p2 = (sp - Center) * mat;
		PointArray pointArray = Circle.GetCrossPoint(Radius, p2, p);
		double num = Angle.Revise360(StartAngle);
		int num2 = 0;
		if (0 < pointArray.Count)
		{
			do
			{
				Point val = pointArray[num2];
				double num3 = Angle.Revise360(val.AngleXY());
				// Angles just below the start within tolerance are left alone, so a hit on the
				// start point is not pushed a full turn away.
				if (!Angle.IsNear(num3, num, 0.001) && num3 < num)
				{
					num3 += 360.0;
				}
				double sweepAngle = SweepAngle;
				if (Angle.IsInRange(num, sweepAngle, num3, 0.001))
				{
					Point val2 = pointArray[num2] * mat2 + Center;
					pointArray[num2] = val2;
				}
				else
				{
					pointArray.RemoveAt(num2);
					// After a removal the index is stepped back, so the element that moved into
					// this slot is checked next.
					num2--;
				}
				num2++;
			}
			while (num2 < pointArray.Count);
		}
		return pointArray;
	}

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
		int num = 0;
		if (0 < pointArray.Count)
		{
			do
			{
				Point val = pointArray[num];
				double num2 = GetAngle(val);
				double startAngle = StartAngle;
				// The angle is unwrapped to StartAngle or above before the range test. Every hit
				// must lie on both arcs to be kept.
				while (num2 < startAngle)
				{
					num2 += 360.0;
				}
				if (!Angle.IsInRange(startAngle, SweepAngle, num2, 0.001))
				{
					pointArray.RemoveAt(num);
					num--;
				}
				else
				{
					Point p = pointArray[num];
					double num5 = arc.GetAngle(p);
					double startAngle2 = arc.StartAngle;
					while (num5 < startAngle2)
					{
						num5 += 360.0;
					}
					if (!Angle.IsInRange(startAngle2, arc.SweepAngle, num5, 0.001))
					{
						pointArray.RemoveAt(num);
						num--;
					}
				}
				num++;
			}
			while (num < pointArray.Count);
		}
		return pointArray;
	}

	public PointArray GetCrossPointXY(Point sp, Point ep)
	{
		Point p = Point.ZVector;
		Point p2 = Plane.Project(Center, Normal, ep, p);
		p = Point.ZVector;
		Point sp2 = Plane.Project(Center, Normal, sp, p);
		return GetCrossPoint(sp2, p2);
	}

	public List<double> GetCrossPointAngle(Point sp, Point ep)
	{
		List<double> list = new List<double>();
		Matrix mat = Matrix.ToPlane(Normal, Vector);
		Point p = (ep - Center) * mat;
		Point p2 = (sp - Center) * mat;
		PointArray pointArray = Circle.GetCrossPoint(Radius, p2, p);
		double num = Angle.Revise360(StartAngle);
		int num2 = 0;
		if (0 < pointArray.Count)
		{
			do
			{
				Point val = pointArray[num2];
				double num3 = Angle.Revise360(val.AngleXY());
				if (!Angle.IsNear(num3, num, 0.001) && num3 < num)
				{
					num3 += 360.0;
				}
				double sweepAngle = SweepAngle;
				if (Angle.IsInRange(num, sweepAngle, num3, 0.001))
				{
					// The angle is given in the caller's frame: the 360° normalising offset of
					// StartAngle is added back.
					list.Add(StartAngle - num + num3);
				}
				num2++;
			}
			while (num2 < pointArray.Count);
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

	public static Arc GetArc(Point sp, Point ep, Point rp)
	{
		// val is the foot of rp on the chord sp-ep. num2 is the bulge height and num3 is half the
		// chord.
		Point val = Line.Project(sp, ep, rp);
		Point val1 = (rp - val).UnitVector();
		Point normal = Point.Cross((sp - ep).UnitVector(), val1).UnitVector();
		double num2 = (rp - val).Length();
		double num3 = (sp - ep).Length() * 0.5;
		// num4 is half the sweep: twice the angle that the half-chord makes with the bulge height,
		// taken from 180°.
		double num4 = PI - Atan2(num3, num2) * 2.0;
		// Radius = halfChord / sin(halfSweep); a half chord of 1 with a bulge of 1 gives a half
		// sweep of 90° and a radius of 1.
		double num5 = num3 / Sin(num4);
		// StartAngle stays 0, because Vector points from the center to sp.
		Arc result = default(Arc);
		Point val2 = (sp + ep) * 0.5 - val1 * (num5 - num2);
		result.Center = val2;
		result.Normal = normal;
		Point val3 = sp - result.Center;
		result.Vector = val3.UnitVector();
		result.Radius = num5;
		result.SweepAngle = num4 * 2.0 / PI * 180.0;
		return result;
	}

	public static Arc GetArc(Point point, Point vector1, Point vector2, double length)
	{
		Arc result = default(Arc);
		result.StartAngle = 0.0;
		result.SweepAngle = 180.0 - Point.Angle(vector1, vector2);
		Point val = Point.Cross(vector2, vector1).UnitVector();
		result.Normal = val;
		Point val2 = Point.Cross(result.Normal, vector1).UnitVector();
		result.Vector = val2;
		// A fillet tangent to both directions: the tangent length from the corner divided by
		// tan(half sweep) gives the radius.
		double num = length / Tan(result.SweepAngle * 0.5 / 180.0 * PI);
		result.Radius = num;
		Point val3 = result.Vector * num;
		Point val4 = point + vector1 * length - val3;
		result.Center = val4;
		return result;
	}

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
		// num is half the angle between the end tangents. With the sweep at or above about 180° no
		// fillet exists, so the copy comes back unchanged.
		double num = 90.0 - sweepAngle * 0.5;
		if (num < 0.001)
		{
			return result;
		}
		result.Radius = Tan(num / 180.0 * PI) * length;
		Point point = default(Point);
		Point middle = arc.Middle;
		Point val = arc.Center;
		Point val2 = middle - val;
		// When Middle sits on Center (zero radius), the mid direction is rotated from Vector
		// instead.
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
		// The center is moved along the bisector so the new arc keeps the same tangent lines,
		// using the distances from the corner to each center.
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

	public Line GetSeemingLine(double angle)
	{
		double num = 0.0;
		double num2 = 0.0;
		// The point is taken 90° before the viewing direction, so S to E spans the arc's width as
		// seen along that direction.
		angle -= 90.0;
		double num3 = angle / 180.0 * PI;
		Point val = Vector * (Cos(num3) * Radius) + YVector * (Sin(num3) * Radius);
		Line result = default(Line);
		bool flag = false;
		bool flag2 = false;
		// A negative sweep is turned into an equal positive range that starts at its end, so the
		// range tests need only one direction.
		if (SweepAngle < 0.0)
		{
			num = Angle.Revise360(StartAngle + SweepAngle);
			num2 = 0.0 - SweepAngle;
		}
		else
		{
			num = Angle.Revise360(StartAngle);
			num2 = SweepAngle;
		}
		double num4 = Angle.Revise360(angle);
		if (!Angle.IsNear(num4, num, 0.001) && num4 < num)
		{
			num4 += 360.0;
		}
		if (Angle.IsInRange(num, num2, num4, 0.001))
		{
			Point s = Center + val;
			result.S = s;
			flag = true;
		}
		num4 = Angle.Revise360(num4 + 180.0);
		if (!Angle.IsNear(num4, num, 0.001) && num4 < num)
		{
			num4 += 360.0;
		}
		if (Angle.IsInRange(num, num2, num4, 0.001))
		{
			Point s = Center - val;
			result.E = s;
			flag2 = true;
		}
		if (!flag)
		{
			if (!flag2)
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
		else if (flag2)
		{
			return result;
		}
		Point e2 = E;
		Point pointInCircumference = GetPointInCircumference(StartAngle);
		// Only one silhouette extreme lies on the arc, so the other end is the arc end furthest
		// along the silhouette axis.
		Point s2 = result.S.GetFarPointOnAxis(val, pointInCircumference, e2);
		result.E = s2;
		return result;
	}

	public Line GetSeemingLineXY()
	{
		Point val = Point.ZVector;
		return GetSeemingLine(val);
	}

	public List<Arc> PartialDeletionXY(Line deleteLine)
	{
		List<Arc> list;
		// The arc plane is vertical, so seen from above it is a line segment, and the delete line
		// is cut out as a projection interval along its diameter.
		if (Calc.IsNearZero(Normal.Z))
		{
			Point val = Point.ZVector;
			Point val2 = Center + val;
			double num = GetAngle(val2) - 90.0;
			Line line = default(Line);
			line.S = Center;
			Point s = GetPointInCircumference(num);
			line.E = s;
			if (!line.IsSameBorderlineXY(deleteLine))
			{
				return null;
			}
			double projectInterpolaterXY = line.GetProjectInterpolaterXY(deleteLine.S);
			double projectInterpolaterXY2 = line.GetProjectInterpolaterXY(deleteLine.E);
			// The delete interval lies wholly outside the diameter, so nothing is removed.
			if ((projectInterpolaterXY <= -1.0 && projectInterpolaterXY2 <= -1.0) || (projectInterpolaterXY >= 1.0 && projectInterpolaterXY2 >= 1.0))
			{
				return null;
			}
			if (projectInterpolaterXY > projectInterpolaterXY2)
			{
				double num2 = projectInterpolaterXY;
				projectInterpolaterXY = projectInterpolaterXY2;
				projectInterpolaterXY2 = num2;
			}
			list = new List<Arc>();
			if (projectInterpolaterXY2 < 1.0)
			{
				// Acos turns the interval end on the diameter into the half-angle of the part left
				// beyond it.
				double val4 = Acos(projectInterpolaterXY2) / PI * 180.0;
				foreach (Arc item2 in GetIntersect(Angle.Revise360(num - val4), val4 * 2.0))
				{
					list.Add(item2);
				}
			}
			if (projectInterpolaterXY > -1.0)
			{
				double val5 = Acos(projectInterpolaterXY) / PI * 180.0;
				foreach (Arc item3 in GetIntersect(Angle.Revise360(val5 + num), (180.0 - val5) * 2.0))
				{
					list.Add(item3);
				}
			}
		}
		else
		{
			Point val3 = Point.ZVector;
			Point val6 = Plane.Project(Center, Normal, deleteLine.S, val3);
			double num3 = GetAngle(val6);
			Point val7 = GetPointInCircumference(num3) - deleteLine.S;
			if (!val7.IsNearXY(0.001))
			{
				return null;
			}
			val3 = Point.ZVector;
			Point val8 = Plane.Project(Center, Normal, deleteLine.E, val3);
			double num4 = GetAngle(val8);
			Point val9 = GetPointInCircumference(num4) - deleteLine.E;
			if (!val9.IsNearXY(0.001))
			{
				return null;
			}
			double num5 = Angle.Revise360(num4);
			// The piece that is kept starts at the end point and runs to the start point, taking
			// the side of the circle that spans 180° or more.
			double val10 = Angle.Revise360(num3 - num4);
			if (val10 < 180.0)
			{
				num5 = Angle.Revise360(num3);
				val10 = 360.0 - val10;
			}
			list = GetIntersect(num5, val10);
		}
		return list;
	}

	public List<Arc> GetIntersect(double startAngle, double sweepAngle)
	{
		double num;
		double num2;
		if (SweepAngle < 0.0)
		{
			num = Angle.Revise360(StartAngle + SweepAngle);
			num2 = -SweepAngle;
		}
		else
		{
			num = Angle.Revise360(StartAngle);
			num2 = SweepAngle;
		}
		double num3;
		double num4;
		if (sweepAngle < 0.0)
		{
			num3 = Angle.Revise360(startAngle + sweepAngle);
			num4 = -sweepAngle;
		}
		else
		{
			num3 = Angle.Revise360(startAngle);
			num4 = sweepAngle;
		}
		// Both ranges are made positive and sorted by start, so overlaps are tested only forward
		// and then once more with the lower range shifted by 360°.
		if (num > num3)
		{
			double swap = num;
			num = num3;
			num3 = swap;
			swap = num2;
			num2 = num4;
			num4 = swap;
		}
		List<Arc> list = new List<Arc>();
		Arc arc = new Arc
		{
			Center = Center,
			Normal = Normal,
			Vector = Vector,
			Radius = Radius
		};
		if (num3 < num2 + num)
		{
			arc.StartAngle = num3;
			double num5 = num2 - (num3 - num);
			arc.SweepAngle = num5;
			if (num5 > num4)
			{
				arc.SweepAngle = num4;
			}
			list.Add(arc);
		}
		// The wrap-around overlap: a range at 350°+20° can meet one at 5°+10° only after a shift
		// of 360°.
		num += 360.0;
		if (num < num4 + num3)
		{
			arc.StartAngle = num;
			double num6 = num4 - (num - num3);
			arc.SweepAngle = num6;
			if (num6 > num2)
			{
				arc.SweepAngle = num2;
			}
			list.Add(arc);
		}
		return list;
	}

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
			// The angle is unwrapped to no less than start-epsilon so a point just before the
			// start still counts.
			double num = startAngle - epsilon;
			while (angle < num)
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

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsOnLineXY(Point p, double epsilon, [MarshalAs(UnmanagedType.U1)] bool noRevice)
	{
		Point val = Center;
		Point val2 = p - val;
		// Only the XY distance is compared to Radius, so the test holds for arcs lying in a
		// horizontal plane.
		double num = val2.LengthXY();
		if (!Calc.IsNearValue(num, Radius, epsilon))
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
		// Both arcs are moved into this arc's plane so the XY on-arc tests can be used.
		Matrix val7 = Matrix.ToPlane(Normal, Vector);
		Arc arc2 = this;
		arc2.Rotate(val7);
		Arc arc3 = arc;
		arc3.Rotate(val7);
		Point pointInCircumference = arc3.GetPointInCircumference(arc3.StartAngle);
		Point val3 = arc2.GetPointInCircumference(arc2.StartAngle) - pointInCircumference;
		bool flag = val3.IsNear(epsilon);
		Point e = arc3.E;
		Point val4 = arc2.GetPointInCircumference(arc2.StartAngle) - e;
		bool flag2 = val4.IsNear(epsilon);
		Point pointInCircumference2 = arc3.GetPointInCircumference(arc3.StartAngle);
		Point val5 = arc2.E - pointInCircumference2;
		bool flag3 = val5.IsNear(epsilon);
		Point e2 = arc3.E;
		Point val6 = arc2.E - e2;
		bool flag4 = val6.IsNear(epsilon);
		Point pointInCircumference3 = arc3.GetPointInCircumference(arc3.StartAngle);
		// An overlap is reported only when an end of one arc lies inside the other and is not
		// merely a shared end point, so arcs that only touch end to end do not count.
		if (arc2.IsOnLineXY(pointInCircumference3) && !flag && !flag3)
		{
			return true;
		}
		Point e3 = arc3.E;
		if (arc2.IsOnLineXY(e3) && !flag2 && !flag4)
		{
			return true;
		}
		Point pointInCircumference4 = arc2.GetPointInCircumference(arc2.StartAngle);
		if (arc3.IsOnLineXY(pointInCircumference4) && !flag && !flag2)
		{
			return true;
		}
		Point e4 = arc2.E;
		return arc3.IsOnLineXY(e4) && !flag3 && !flag4;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsCrossOverLine(Arc arc)
	{
		return IsCrossOverLine(arc, 0.001);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool SetArcXY(Point sp, Point ep, Point tp)
	{
		Line line = default(Line);
		Line line2 = default(Line);
		// The center is found where the perpendicular bisectors of sp-tp and ep-tp cross in XY; it
		// returns false when they are parallel, as with collinear points.
		Point s = (sp + tp) * 0.5;
		line.S = s;
		Point val = sp - tp;
		line.E = val;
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
			double num = val3.AngleXY();
			Point val4 = ep - result;
			double num2 = val4.AngleXY();
			Point val5 = tp - result;
			double num3 = val5.AngleXY();
			if (num2 < num)
			{
				num2 += 360.0;
			}
			if (num3 < num)
			{
				num3 += 360.0;
			}
			Center = result;
			Point normal = Point.ZVector;
			Normal = normal;
			Point vector = Point.XVector;
			Vector = vector;
			Point val6 = result - sp;
			Radius = val6.LengthXY();
			StartAngle = num;
			SweepAngle = num2 - num;
			// tp is not between sp and ep counter-clockwise, so the normal is flipped and the
			// sweep measured the other way.
			if (num3 > num2)
			{
				Normal.Reverse();
				StartAngle = 0.0 - StartAngle;
				SweepAngle = 360.0 - SweepAngle;
			}
			return true;
		}
		return false;
	}

	public void SetArc(Point s, Point e, double sweepAngle)
	{
		Point val = e - s;
		Point val1 = val.UnitVector();
		// Vector lies perpendicular to the chord. A negative sweep flips it to the other side, so
		// the center moves to the opposite side of the chord.
		Vector = val1.Vertical();
		if (sweepAngle < 0.0)
		{
			sweepAngle = 0.0 - sweepAngle;
			Vector.Reverse();
		}
		Normal = Point.Cross(Vector, val1).UnitVector();
		double num = sweepAngle / 180.0 * PI * 0.5;
		Point val4 = s - e;
		double num2 = (Radius = val4.Length() * 0.5 / Sin(num));
		// Start is set so the arc is symmetric about Vector, running from -half to +half.
		StartAngle = 0.0 - sweepAngle * 0.5;
		SweepAngle = sweepAngle;
		double num3 = Cos(num) * num2;
		Point val5 = Vector * num3;
		Point val6 = (s + e) * 0.5 - val5;
		Center = val6;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool SetArc(Point p1, Point p2, Point p3, double radius)
	{
		Point val = p1 - p2;
		Point val2 = p3 - p2;
		Point val3 = val2.UnitVector();
		Point val4 = -(val.UnitVector() + val3).UnitVector();
		Point val5 = val2;
		double num = Point.Angle(val, val5);
		double num2 = num * 0.5;
		double num3 = 180.0 - (num2 + 90.0);
		// The corner must not be a straight line, and the radius must not be zero.
		if (!Calc.IsNearZero(num3) && !Calc.IsNearZero(radius))
		{
			double num4 = radius / Sin(num2 / 180.0 * PI);
			Point val6 = val4 * num4;
			Point val7 = (Center = p2 - val6);
			Point normal = val2.UnitVector();
			Normal = Point.Cross(val.UnitVector(), normal).UnitVector();
			Point val9 = Line.Project(p1, p2, val7) - val7;
			Point vector = val9.UnitVector();
			Vector = vector;
			Radius = radius;
			StartAngle = 0.0;
			// The sweep is negative, so the arc runs from the foot on p1-p2 toward p3-p2 around
			// Normal.
			SweepAngle = 0.0 - num3 * 2.0;
			return true;
		}
		return false;
	}

	public PointArray GetBezierPoint()
	{
		PointArray pointArray = new PointArray();
		double sweepAngle = SweepAngle;
		double num2 = sweepAngle;
		if (num2 < 0.0)
		{
			num2 = 0.0 - num2;
		}
		// The sweep is split into the fewest segments of at most 90° each, rounding up: 100° gives
		// 2 segments of 50°, 90° gives 1, and 0° gives an empty array.
		int num = (int)(num2 / 90.0);
		if (num * 90.0 < num2)
		{
			num++;
		}
		if (num == 0)
		{
			return pointArray;
		}
		// Signed, so a negative sweep yields segments that run clockwise from StartAngle.
		double num3 = sweepAngle / num / 180.0 * PI;
		double num5 = StartAngle / 180.0 * PI;
		Point val = Vector * Radius;
		Point val2 = YVector * Radius;
		double num9 = Cos(num3);
		double num10 = Sin(num3);
		double num11 = num3 * 0.5;
		double num12 = Cos(num11);
		// Handle length for one Bézier segment of sweep num3 radians, as a fraction of Radius; for
		// a 90° segment it comes to about 0.5523, close to the usual 4/3·tan(θ/4).
		double num13 = (Sin(num11) * 2.0 - num10) * 4.0 / 3.0 - (num9 + 1.0 - num12 * 2.0) * (num9 * 4.0) / num10 / 3.0;
		Point point = Center;
		point += val * Cos(num5);
		point += val2 * Sin(num5);
		for (int i = 0; i < num; i++)
		{
			// The control vectors run along the tangent, +90° at the segment start and -90° at its
			// end, so each handle points into the segment.
			double num6 = num5 + PI * 0.5;
			Point point2 = (val * Cos(num6) + val2 * Sin(num6)) * num13;
			double num4 = num5 + num3;
			double num7 = num4 - PI * 0.5;
			Point point3 = (val * Cos(num7) + val2 * Sin(num7)) * num13;
			Point point4 = Center;
			point4 += val * Cos(num4);
			point4 += val2 * Sin(num4);
			// Each segment adds its start point and its two control points, and the end point is
			// added once after the loop, so the result holds 3·count+1 points with shared joins.
			pointArray.Add(point);
			pointArray.Add(point2 + point);
			pointArray.Add(point3 + point4);
			num5 = num4;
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
	public static Arc operator *(Arc a, double s) { a.op_MultiplicationAssignment(s); return a; }
	public static Arc operator +(Arc a, Point p) { a.op_AdditionAssignment(p); return a; }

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

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsNearLine(double epsilon)
	{
		// The arc counts as a line when its middle lies within epsilon of the chord's midpoint.
		Point val = (GetPointInCircumference(StartAngle) + E) / 2.0 - Middle;
		return val.IsNear(epsilon);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsNearLine()
	{
		return IsNearLine(0.001);
	}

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
