/*
 * A mutable three-component float vector that serves both as a point and as a direction. Its
 * arithmetic widens each component to double and rounds the result back to float once. Conversions
 * to and from Point and System.Drawing.PointF let it pass between 3D code and 2D drawing code;
 * toward the 2D type Z is dropped, and from it Z is set to zero. Projections and parallel or
 * perpendicular tests go through Valvavan (the dot product), normalization divides by Length, and
 * the XY intersection routines feed the rectangle and segment crossing tests. Methods named like
 * operators change the instance in place, while the real operators return new values.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ValleLia.Math
{
	[Serializable]
	public struct PointF
	{
		public float X;

		public float Y;

		public float Z;

		/// <summary>
		/// Empty is the all-zero vector that IsEmpty tests for exactly; XVector, YVector and
		/// ZVector are the unit axes.
		/// </summary>
		public static PointF Empty
		{
			get
			{
				PointF result = new PointF(0f, 0f, 0f);
				return result;
			}
		}

		public static PointF XVector
		{
			get
			{
				PointF result = new PointF(1f, 0f, 0f);
				return result;
			}
		}

		public static PointF YVector
		{
			get
			{
				PointF result = new PointF(0f, 1f, 0f);
				return result;
			}
		}

		public static PointF ZVector
		{
			get
			{
				PointF result = new PointF(0f, 0f, 1f);
				return result;
			}
		}

		public PointF(Point point)
		{
			X = (float)point.X;
			Y = (float)point.Y;
			Z = (float)point.Z;
		}

		/// <summary>
		/// System.Drawing.PointF has only X and Y, so Z starts at 0.
		/// </summary>
		public PointF(System.Drawing.PointF point)
		{
			X = point.X;
			Y = point.Y;
			Z = 0f;
		}

		public PointF(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>
		/// Dot product v1·v2, computed in double and rounded once; e.g. (1,2,3)·(4,5,6) = 4+10+18 =
		/// 32.
		/// </summary>
		public static float Valvavan(PointF v1, PointF v2)
		{
			float result = (float)((double)v1.Y * (double)v2.Y + (double)v1.X * (double)v2.X + (double)v1.Z * (double)v2.Z);
			return result;
		}

		/// <summary>
		/// Right-handed cross product xv × yv, so XVector × YVector gives ZVector, and swapping the
		/// arguments flips the sign.
		/// </summary>
		public static PointF Cross(PointF xv, PointF yv)
		{
			PointF result = default(PointF);
			float yvZ = yv.Z;
			float xvY = xv.Y;
			float xvZ = xv.Z;
			float yvY = yv.Y;
			result.X = (float)((double)xvY * (double)yvZ - (double)yvY * (double)xvZ);
			float yvX = yv.X;
			float xvX = xv.X;
			result.Y = (float)((double)yvX * (double)xvZ - (double)xvX * (double)yvZ);
			result.Z = (float)((double)xvX * (double)yvY - (double)yvX * (double)xvY);
			return result;
		}

		/// <summary>
		/// s + (e − s)·interpolater: 0 gives s and 1 gives e. Nothing clamps the factor, so values
		/// outside [0,1] extrapolate along the same line.
		/// </summary>
		public static PointF Lerp(PointF s, PointF e, float interpolater)
		{
			PointF pointF = (e - s) * interpolater;
			return s + pointF;
		}

		/// <summary>
		/// An exact all-zero test, unlike IsNear(). The MarshalAs(U1) return attribute here and on
		/// the other bool members makes interop callers see a one-byte boolean.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsEmpty()
		{
			bool result;
			if (X == 0f && Y == 0f)
			{
				result = (Z == 0f);
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsEqual(PointF p)
		{
			bool result;
			if ((double)X == (double)p.X && (double)Y == (double)p.Y)
			{
				result = ((double)Z == (double)p.Z);
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsNear(PointF p, float epsilon)
		{
			PointF pointF = default(PointF);
			pointF = this - p;
			return pointF.IsNear(epsilon);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsNear(PointF p)
		{
			PointF pointF = default(PointF);
			pointF = this - p;
			return pointF.IsNear(0.001f);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsNear(float epsilon)
		{
			bool result;
			if ((double)System.Math.Abs(X) < (double)epsilon && (double)System.Math.Abs(Y) < (double)epsilon)
			{
				result = ((double)System.Math.Abs(Z) < (double)epsilon);
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsNear()
		{
			return IsNear(0.001f);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsNearXY(PointF p, float epsilon)
		{
			PointF pointF = default(PointF);
			pointF = this - p;
			return pointF.IsNearXY(epsilon);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsNearXY(PointF p)
		{
			PointF pointF = default(PointF);
			pointF = this - p;
			return pointF.IsNearXY(0.001f);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsNearXY(float epsilon)
		{
			bool result;
			if ((double)System.Math.Abs(X) < (double)epsilon)
			{
				result = ((double)System.Math.Abs(Y) < (double)epsilon);
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsNearXY()
		{
			return IsNearXY(0.001f);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsEqualXY(PointF p)
		{
			bool result;
			if ((double)X == (double)p.X)
			{
				result = ((double)Y == (double)p.Y);
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Euclidean length in double, e.g. (3,4,0) gives 5. Normalize, UnitVector and Vertical
		/// divide by it.
		/// </summary>
		public float Length()
		{
			double y = Y;
			double x = X;
			double z = Z;
			float result = (float)System.Math.Sqrt(x * x + y * y + z * z);
			return result;
		}

		public float LengthXY()
		{
			double y = Y;
			double x = X;
			float result = (float)System.Math.Sqrt(x * x + y * y);
			return result;
		}

		/// <summary>
		/// Squared length without the square root, so (3,4,0) gives 25.
		/// </summary>
		public float LengthSq()
		{
			double y = Y;
			double x = X;
			double z = Z;
			float result = (float)(x * x + y * y + z * z);
			return result;
		}

		public float LengthSqXY()
		{
			double y = Y;
			double x = X;
			float result = (float)(x * x + y * y);
			return result;
		}

		/// <summary>
		/// Perpendicular distance from this point to the infinite line through s and e, by
		/// Pythagoras: the squared length of (this − s) minus its squared projection on the unit
		/// direction. Example: s=(0,0,0), e=(2,0,0), this=(1,3,0) gives length² 10 and projection
		/// 1, so the result is √9 = 3.
		/// </summary>
		public float Distance(PointF s, PointF e)
		{
			float sx = s.X;
			double dx = e.X - sx;
			float sy = s.Y;
			double dy = e.Y - sy;
			float sz = s.Z;
			double dz = e.Z - sz;
			PointF v = default(PointF);
			v = new PointF(X - sx, Y - sy, Z - sz);
			PointF pointF = default(PointF);
			pointF = new PointF((float)dx, (float)dy, (float)dz);
			pointF.Normalize();
			double length = v.Length();
			// When this coincides with s, the distance is zero and the projection step is skipped.
			if (length <= 0.0)
			{
				return 0f;
			}
			double projection = Valvavan(pointF, v);
			double d = length * length - projection * projection;
			return (float)System.Math.Sqrt(d);
		}

		/// <summary>
		/// Plain point-to-point Euclidean distance, unlike the line overload above.
		/// </summary>
		public float Distance(PointF p)
		{
			PointF pointF = default(PointF);
			pointF = this - p;
			return pointF.Length();
		}

		public float DistanceXY(PointF p)
		{
			PointF pointF = default(PointF);
			pointF = this - p;
			return pointF.LengthXY();
		}

		/// <summary>
		/// Direction of the XY part in degrees from Atan2, in the range −180 to 180; (0,1,0) gives
		/// 90 and (−1,0,0) gives 180.
		/// </summary>
		public float AngleXY()
		{
			float result = (float)(System.Math.Atan2(Y, X) / System.Math.PI * 180.0);
			return result;
		}

		/// <summary>
		/// Returns a scaled copy and leaves this unchanged, whereas Normalize scales in place.
		/// </summary>
		public PointF UnitVector()
		{
			PointF result = this / Length();
			return result;
		}

		/// <summary>
		/// Componentwise maximum returned as a Point; (1,5,2) and (3,0,4) give (3,5,4). Together
		/// with Minimize this yields bounding-box corners.
		/// </summary>
		public static Point Maximize(PointF p1, PointF p2)
		{
			Point result = default(Point);
			result.X = System.Math.Max(p1.X, p2.X);
			result.Y = System.Math.Max(p1.Y, p2.Y);
			result.Z = System.Math.Max(p1.Z, p2.Z);
			return result;
		}

		/// <summary>
		/// The in-place form grows this point toward p, so folding it over a list of points leaves
		/// the upper corner of their bounds.
		/// </summary>
		public void Maximize(PointF p)
		{
			X = System.Math.Max(X, p.X);
			Y = System.Math.Max(Y, p.Y);
			Z = System.Math.Max(Z, p.Z);
		}

		public static Point Minimize(PointF p1, PointF p2)
		{
			Point result = default(Point);
			result.X = System.Math.Min(p1.X, p2.X);
			result.Y = System.Math.Min(p1.Y, p2.Y);
			result.Z = System.Math.Min(p1.Z, p2.Z);
			return result;
		}

		public void Minimize(PointF p)
		{
			X = System.Math.Min(X, p.X);
			Y = System.Math.Min(Y, p.Y);
			Z = System.Math.Min(Z, p.Z);
		}

		/// <summary>
		/// Divides this instance in place by its own length. The change persists only when it is
		/// called on a variable, not on a temporary copy.
		/// </summary>
		public void Normalize()
		{
			op_DivisionAssignment(Length());
		}

		/// <summary>
		/// Perpendicular to the XY part, turned −90°, normalized and with Z = 0: (1,0,0) becomes
		/// (0,−1,0) and (0,2,0) becomes (1,0,0). When the XY part is near zero it has no direction,
		/// so XVector is returned instead.
		/// </summary>
		public PointF Vertical()
		{
			if (IsNearXY(0.001f))
			{
				return XVector;
			}
			PointF result = new PointF(Y, 0f - X, 0f);
			result.op_DivisionAssignment(result.Length());
			return result;
		}

		/// <summary>
		/// Negates only the flagged components; Reverse(true,false,false) mirrors across the YZ
		/// plane.
		/// </summary>
		public void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
		{
			if (x)
			{
				X = 0f - X;
			}
			if (y)
			{
				Y = 0f - Y;
			}
			if (z)
			{
				Z = 0f - Z;
			}
		}

		public void Reverse()
		{
			X = 0f - X;
			Y = 0f - Y;
			Z = 0f - Z;
		}

		/// <summary>
		/// Builds the rotation with Matrix.RotationX and replaces this with the MultiplyTo product;
		/// the other Rotate methods follow the same pattern.
		/// </summary>
		public void RotateX(double angle)
		{
			Matrix matrix = Matrix.RotationX(angle);
			PointF pointF = matrix.MultiplyTo(this);
			this = pointF;
		}

		public void RotateY(double angle)
		{
			Matrix matrix = Matrix.RotationY(angle);
			PointF pointF = matrix.MultiplyTo(this);
			this = pointF;
		}

		public void RotateZ(double angle)
		{
			Matrix matrix = Matrix.RotationZ(angle);
			PointF pointF = matrix.MultiplyTo(this);
			this = pointF;
		}

		public void RotateV(PointF vector, double angle)
		{
			// The axis is converted to Point because it is passed to Matrix.RotationV in that
			// form.
			Matrix matrix = Matrix.RotationV((Point)vector, angle);
			PointF pointF = matrix.MultiplyTo(this);
			this = pointF;
		}

		public void Scale(float xscale, float yscale, float zscale)
		{
			X = (float)((double)X * (double)xscale);
			Y = (float)((double)Y * (double)yscale);
			Z = (float)((double)Z * (double)zscale);
		}

		/// <summary>
		/// All three components must match exactly; != is its exact negation.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator ==(PointF p1, PointF p2)
		{
			bool result;
			if ((double)p1.X == (double)p2.X && (double)p1.Y == (double)p2.Y)
			{
				result = ((double)p1.Z == (double)p2.Z);
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator !=(PointF p1, PointF p2)
		{
			bool result;
			if ((double)p1.X == (double)p2.X && (double)p1.Y == (double)p2.Y && (double)p1.Z == (double)p2.Z)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Mixing with Point gives a Point, so adding a PointF offset keeps the Point type.
		/// </summary>
		public static Point operator +(PointF p1, Point p2)
		{
			Point result = new Point(p1.X + p2.X, p1.Y + p2.Y, p1.Z + p2.Z);
			return result;
		}

		public static Point operator +(Point p1, PointF p2)
		{
			Point result = new Point(p2.X + p1.X, p2.Y + p1.Y, p2.Z + p1.Z);
			return result;
		}

		public static PointF operator +(PointF p1, PointF p2)
		{
			PointF result = new PointF((float)((double)p1.X + (double)p2.X), (float)((double)p1.Y + (double)p2.Y), (float)((double)p1.Z + (double)p2.Z));
			return result;
		}

		public static PointF operator -(PointF p)
		{
			PointF result = new PointF(0f - p.X, 0f - p.Y, 0f - p.Z);
			return result;
		}

		public static PointF operator -(PointF p1, PointF p2)
		{
			PointF result = new PointF((float)((double)p1.X - (double)p2.X), (float)((double)p1.Y - (double)p2.Y), (float)((double)p1.Z - (double)p2.Z));
			return result;
		}

		/// <summary>
		/// Applies the matrix through MultiplyTo, the same call that
		/// op_MultiplicationAssignment(Matrix) uses.
		/// </summary>
		public static PointF operator *(PointF p, Matrix mat)
		{
			PointF result = mat.MultiplyTo(p);
			return result;
		}

		public static PointF operator *(PointF p, float s)
		{
			PointF result = new PointF((float)((double)p.X * (double)s), (float)((double)p.Y * (double)s), (float)((double)p.Z * (double)s));
			return result;
		}

		public static PointF operator /(PointF p, float d)
		{
			PointF result = new PointF((float)((double)p.X / (double)d), (float)((double)p.Y / (double)d), (float)((double)p.Z / (double)d));
			return result;
		}

		/// <summary>
		/// Named after compound operators, these methods change this instead of returning a value
		/// and are called directly, as Normalize does with op_DivisionAssignment.
		/// </summary>
		public void op_AdditionAssignment(PointF p)
		{
			X = (float)((double)X + (double)p.X);
			Y = (float)((double)Y + (double)p.Y);
			Z = (float)((double)Z + (double)p.Z);
		}

		public void op_SubtractionAssignment(PointF p)
		{
			X = (float)((double)X - (double)p.X);
			Y = (float)((double)Y - (double)p.Y);
			Z = (float)((double)Z - (double)p.Z);
		}

		public void op_MultiplicationAssignment(Matrix mat)
		{
			PointF pointF = mat.MultiplyTo(this);
			this = pointF;
		}

		public void op_MultiplicationAssignment(float s)
		{
			X = (float)((double)X * (double)s);
			Y = (float)((double)Y * (double)s);
			Z = (float)((double)Z * (double)s);
		}

		public void op_DivisionAssignment(float d)
		{
			X = (float)((double)X / (double)d);
			Y = (float)((double)Y / (double)d);
			Z = (float)((double)Z / (double)d);
		}

		public static implicit operator PointF(Point p)
		{
			PointF result = new PointF(p);
			return result;
		}

		public static implicit operator PointF(System.Drawing.PointF p)
		{
			PointF result = new PointF(p);
			return result;
		}

		/// <summary>
		/// Drops Z; converting back yields Z = 0, so the round trip loses depth.
		/// </summary>
		public static implicit operator System.Drawing.PointF(PointF p)
		{
			System.Drawing.PointF result = new System.Drawing.PointF(p.X, p.Y);
			return result;
		}

		public static implicit operator Point(PointF p)
		{
			Point result = new Point(p.X, p.Y, p.Z);
			return result;
		}

		/// <summary>
		/// Returns this converted to Point through the implicit operator above.
		/// </summary>
		public Point op_Implicit()
		{
			return this;
		}

		public System.Drawing.PointF Cast
		{
			get { return this; }
		}

		public void Set(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>
		/// Z is reset to 0 because the source has no depth.
		/// </summary>
		public void Set(System.Drawing.PointF point)
		{
			X = point.X;
			Y = point.Y;
			Z = 0f;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsNaN()
		{
			// True when any component is NaN: NaN in X or Y keeps the initial true, otherwise the
			// answer is Z's check.
			bool result = true;
			if (!float.IsNaN(X) && !float.IsNaN(Y))
			{
				result = float.IsNaN(Z);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool GetCrossPointXY(PointF s1, PointF e1, PointF s2, PointF e2, ref PointF crossPoint)
		{
			float sx1 = s1.X;
			double dx1 = (double)e1.X - (double)sx1;
			float sy1 = s1.Y;
			double dy1 = (double)e1.Y - (double)sy1;
			float sx2 = s2.X;
			double dx2 = (double)e2.X - (double)sx2;
			float sy2 = s2.Y;
			double dy2 = (double)e2.Y - (double)sy2;
			// Both lines are non-vertical, so slope-intercept form gives x = (b2 − b1)/(m1 − m2).
			// Example: (0,0)–(2,2) and (0,2)–(2,0) give m1=1, b1=0, m2=−1, b2=2, so x=1, y=1 and
			// t=0.5.
			if (!Calc.IsNearZero(dx1, 0.0001) && !Calc.IsNearZero(dx2, 0.0001))
			{
				double slope1 = dy1 / dx1;
				double slope2 = dy2 / dx2;
				if (slope1 == slope2)
				{
					return false;
				}
				double intercept1 = (double)sy1 - (double)sx1 * slope1;
				double x = ((double)sy2 - (double)sx2 * slope2 - intercept1) / (slope1 - slope2);
				double d = x * slope1 + intercept1;
				// t is the fraction along s1→e1 (0 at s1, 1 at e1) and interpolates Z from s1.Z to
				// e1.Z.
				double t = (x - (double)sx1) / dx1;
				crossPoint.X = (float)x;
				crossPoint.Y = (float)d;
				float sz = s1.Z;
				crossPoint.Z = (float)(((double)e1.Z - (double)sz) * t + (double)sz);
				return true;
			}
			// The second line is vertical with nonzero height, so the crossing lies at x = s2.X on
			// the first line.
			if (!Calc.IsNearZero(dx1, 0.0001) && !Calc.IsNearZero(dy2, 0.0001))
			{
				double slope1 = dy1 / dx1;
				double x = sx2;
				double d2 = (double)sy1 - (double)sx1 * slope1 + slope1 * x;
				double t = (x - (double)sx1) / dx1;
				crossPoint.X = (float)x;
				crossPoint.Y = (float)d2;
				float sz = s1.Z;
				crossPoint.Z = (float)(((double)e1.Z - (double)sz) * t + (double)sz);
				return true;
			}
			// The first line is vertical, so the crossing lies at x = s1.X, and t is measured by Y
			// because X does not change along it.
			if (!Calc.IsNearZero(dx2, 0.0001) && !Calc.IsNearZero(dy1, 0.0001))
			{
				double slope2 = dy2 / dx2;
				double x = sx1;
				double y = (double)sy2 - (double)sx2 * slope2 + slope2 * x;
				double t = (y - (double)sy1) / dy1;
				crossPoint.X = (float)x;
				crossPoint.Y = (float)y;
				float sz = s1.Z;
				crossPoint.Z = (float)(((double)e1.Z - (double)sz) * t + (double)sz);
				return true;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool GetCrossPointXYOnSegment(PointF s1, PointF e1, PointF s2, PointF e2, ref PointF crossPoint)
		{
			float sx1 = s1.X;
			double dx1 = (double)e1.X - (double)sx1;
			float sy1 = s1.Y;
			double dy1 = (double)e1.Y - (double)sy1;
			float sx2 = s2.X;
			double dx2 = (double)e2.X - (double)sx2;
			float sy2 = s2.Y;
			double dy2 = (double)e2.Y - (double)sy2;
			double x;
			double d;
			double t;
			if (!Calc.IsNearZero(dx1) && !Calc.IsNearZero(dx2))
			{
				double slope1 = dy1 / dx1;
				double slope2 = dy2 / dx2;
				if (slope1 == slope2)
				{
					return false;
				}
				double intercept1 = (double)sy1 - (double)sx1 * slope1;
				x = ((double)sy2 - (double)sx2 * slope2 - intercept1) / (slope1 - slope2);
				d = x * slope1 + intercept1;
				t = (x - (double)sx1) / dx1;
			}
			else if (!Calc.IsNearZero(dx1) && !Calc.IsNearZero(dy2))
			{
				double slope1 = dy1 / dx1;
				x = sx2;
				d = (double)sy1 - (double)sx1 * slope1 + slope1 * x;
				t = (x - (double)sx1) / dx1;
			}
			else if (!Calc.IsNearZero(dx2) && !Calc.IsNearZero(dy1))
			{
				double slope2 = dy2 / dx2;
				x = sx1;
				d = (double)sy2 - (double)sx2 * slope2 + slope2 * x;
				t = (d - (double)sy1) / dy1;
			}
			else
			{
				return false;
			}
			// crossPoint is written before the range check, so it holds the computed point even
			// when false is returned.
			crossPoint.X = (float)x;
			crossPoint.Y = (float)d;
			float sz = s1.Z;
			crossPoint.Z = (float)(((double)e1.Z - (double)sz) * t + (double)sz);
			// A t outside [0,1] is still accepted when the crossing lies within 0.001 in XY of the
			// nearer endpoint, so touching an end counts despite rounding.
			if (t < 0.0)
			{
				PointF b = s1 - crossPoint;
				if (!b.IsNearXY())
				{
					return false;
				}
			}
			else if (t > 1.0)
			{
				PointF b2 = e1 - crossPoint;
				if (!b2.IsNearXY())
				{
					return false;
				}
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsCross(System.Drawing.RectangleF range, PointF point, PointF vector)
		{
			if (range.Contains((System.Drawing.PointF)point))
			{
				return true;
			}
			// v2 is a struct copy that walks the corners: Location, then +Width, +Height, −Width,
			// −Height. Each s copy captures the previous corner before v2 moves, so the four tests
			// cover the four edges.
			System.Drawing.PointF location = range.Location;
			PointF v = new PointF(location);
			PointF v2 = v;
			v2.X = range.Width + v2.X;
			PointF s = point;
			PointF pointF = point + vector;
			PointF crossPoint = default(PointF);
			if (GetCrossPointXYOnSegment(v, v2, s, pointF, ref crossPoint))
			{
				return true;
			}
			PointF s2 = v2;
			v2.Y = range.Height + v2.Y;
			PointF s3 = point;
			PointF pointF2 = point + vector;
			PointF crossPoint2 = default(PointF);
			if (GetCrossPointXYOnSegment(s2, v2, s3, pointF2, ref crossPoint2))
			{
				return true;
			}
			PointF s4 = v2;
			v2.X = v2.X - range.Width;
			PointF s5 = point;
			PointF pointF3 = point + vector;
			PointF crossPoint3 = default(PointF);
			if (GetCrossPointXYOnSegment(s4, v2, s5, pointF3, ref crossPoint3))
			{
				return true;
			}
			PointF s6 = v2;
			v2.Y = v2.Y - range.Height;
			PointF s7 = point;
			PointF pointF4 = point + vector;
			PointF crossPoint4 = default(PointF);
			return GetCrossPointXYOnSegment(s6, v2, s7, pointF4, ref crossPoint4);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsCross(PointF s, PointF e, PointF point, PointF vector)
		{
			PointF pointF = point + vector;
			PointF crossPoint = default(PointF);
			return GetCrossPointXYOnSegment(s, e, point, pointF, ref crossPoint);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsParallel(PointF v1, PointF v2, ref bool IsInversion)
		{
			double product = Valvavan(v1, v2);
			double lengthProduct = v1.Length() * v2.Length();
			if (Calc.IsNearValue(product, lengthProduct))
			{
				IsInversion = false;
				return true;
			}
			if (Calc.IsNearValue(product, 0.0 - lengthProduct))
			{
				IsInversion = true;
				return true;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsParallel(PointF v1, PointF v2)
		{
			double product = Valvavan(v1, v2);
			double lengthProduct = v1.Length() * v2.Length();
			int result;
			if (!Calc.IsNearValue(System.Math.Abs(product), lengthProduct))
			{
				result = 0;
			}
			else
			{
				result = 1;
			}
			return result != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsParallel(PointF vector, ref bool IsInversion)
		{
			return IsParallel(this, vector, ref IsInversion);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsParallel(PointF vector)
		{
			return IsParallel(this, vector);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsVertical(PointF v1, PointF v2)
		{
			v1.op_DivisionAssignment(v1.Length());
			v2.op_DivisionAssignment(v2.Length());
			return Calc.IsNearZero(Valvavan(v1, v2));
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsVertical(PointF vector)
		{
			return IsVertical(this, vector);
		}

		public static PointF ProjectToPlane(PointF planePoint, PointF planeNormal, PointF point, PointF vector)
		{
			vector.op_DivisionAssignment(vector.Length());
			PointF b = planePoint - point;
			float numerator = Valvavan(planeNormal, b);
			float denominator = Valvavan(planeNormal, vector);
			// A direction parallel to the plane has no single crossing, so point is returned
			// unchanged.
			if (Calc.IsNearZero(denominator))
			{
				return point;
			}
			return vector * (float)((double)numerator / (double)denominator) + point;
		}

		public override string ToString()
		{
			return X + " , " + Y + " , " + Z;
		}

		public static PointF Parse(string str)
		{
			PointF result = default(PointF);
			string[] array = str.Split(',');
			if (array.Length >= 1)
			{
				float result2;
				float.TryParse(array[0], out result2);
				result.X = result2;
			}
			if (array.Length >= 2)
			{
				float result2;
				float.TryParse(array[1], out result2);
				result.Y = result2;
			}
			if (array.Length >= 3)
			{
				float result2;
				float.TryParse(array[2], out result2);
				result.Z = result2;
			}
			return result;
		}

		public static float ComponentsOfVector(PointF vector, PointF axisVector)
		{
			float axisLength = axisVector.Length();
			if (axisLength == 0f)
			{
				return 0f;
			}
			return (float)((double)Valvavan(vector, axisVector) / (double)axisLength);
		}

		public float ComponentsOfVector(PointF axisVector)
		{
			float result = 0f;
			PointF vector = this;
			PointF axisVector2 = axisVector;
			float axisLength = axisVector2.Length();
			if (axisLength != 0f)
			{
				result = (float)((double)Valvavan(vector, axisVector2) / (double)axisLength);
			}
			return result;
		}
	}
}
