/*
 * A mutable 2D double vector that does its own arithmetic, length, clamping and rounding, and
 * hands angles, parallel tests, projection, perpendiculars and rotation to Point by lifting itself
 * to a Point with Z = 0 and copying X and Y back. Equality is exact, while the IsNear family
 * compares per axis within a tolerance. Mutating members change only the variable they are called
 * on, since it is a struct.
 */
using System;

namespace ValleLia.Math
{
	// ２次元ポイント構造体 (Point のＸＹ版)
	[Serializable]
	public struct Point2D
	{
		public double X;
		public double Y;

		public Point2D( double x, double y )
		{
			X = x;
			Y = y;
		}

		public Point2D( Point p )
		{
			X = p.X;
			Y = p.Y;
		}

		public Point2D( System.Drawing.PointF p )
		{
			X = p.X;
			Y = p.Y;
		}

		//------------------------------------------------------------------
		public static Point2D Empty
		{ get { return new Point2D( 0, 0 ); } }

		public static Point2D XVector
		{ get { return new Point2D( 1, 0 ); } }

		public static Point2D YVector
		{ get { return new Point2D( 0, 1 ); } }

		//------------------------------------------------------------------
		// 内積・外積(Ｚ成分)
		public static double Valvavan( Point2D v1, Point2D v2 )
		{
			// Dot product: (1, 2) and (3, 4) give 3 + 8 = 11.
			return v1.X * v2.X + v1.Y * v2.Y;
		}

		public static double Cross( Point2D v1, Point2D v2 )
		{
			// Z of the 3D cross product; in X-right, Y-up axes it is positive when v2 lies
			// counter-clockwise of v1, e.g. (1, 0) and (0, 1) give 1.
			return v1.X * v2.Y - v1.Y * v2.X;
		}

		//------------------------------------------------------------------
		// 角度 (度)。引数なしはＸ軸からの角度
		public double Angle()
		{
			// Atan2 gives a range of (-180, 180]: (0, 1) yields 90 and (-1, 0) yields 180.
			return System.Math.Atan2( Y, X ) / System.Math.PI * 180.0;
		}

		public double Angle( Point2D v )
		{
			return Point.Angle( op_Implicit(), v.op_Implicit() );
		}

		public bool IsEmpty()
		{
			return X == 0 && Y == 0;
		}

		// 各軸ごとに epsilon 未満なら近いとみなす (Point.IsNear と同じ)
		public bool IsNear( double epsilon )
		{
			// A per-axis box test, not a circle: (0.0009, 0.0009) is near for 0.001 although its
			// length is about 0.00127.
			return System.Math.Abs( X ) < epsilon && System.Math.Abs( Y ) < epsilon;
		}

		public bool IsNear()
		{
			return IsNear( 0.001 );
		}

		public bool IsNear( Point2D p, double epsilon )
		{
			// Near when the difference vector passes the per-axis test, so the points may differ
			// by almost epsilon on each axis.
			return ( this - p ).IsNear( epsilon );
		}

		public bool IsNear( Point2D p )
		{
			return ( this - p ).IsNear( 0.001 );
		}

		public bool IsParallel( Point2D vector )
		{
			return Point.IsParallel( op_Implicit(), vector.op_Implicit() );
		}

		// axisVector 方向の成分
		public double ComponentsOfVector( Point2D axisVector )
		{
			return op_Implicit().ComponentsOfVector( axisVector.op_Implicit() );
		}

		public double Length()
		{
			return System.Math.Sqrt( X * X + Y * Y );
		}

		public double LengthSq()
		{
			return X * X + Y * Y;
		}

		public double Distance( Point2D p )
		{
			return ( this - p ).Length();
		}

		public void Maximize( Point2D p )
		{
			// Component-wise, so calls over many points leave the largest X and the largest Y,
			// which need not come from the same point.
			X = System.Math.Max( X, p.X );
			Y = System.Math.Max( Y, p.Y );
		}

		public void Minimize( Point2D p )
		{
			X = System.Math.Min( X, p.X );
			Y = System.Math.Min( Y, p.Y );
		}

		public void Normalize()
		{
			// Replaces this with UnitVector, so a zero vector stays zero rather than turning into
			// NaN.
			this = UnitVector();
		}

		public Point2D UnitVector()
		{
			double length = Length();
			// Exact zero check; any nonzero length, however small, is divided through.
			if( length == 0 ) return Empty;
			return this / length;
		}

		// 右回りに 90 度回した単位ベクトル (Point.Vertical と同じ)
		public Point2D Vertical()
		{
			Point v = op_Implicit().Vertical();
			return new Point2D( v.X, v.Y );
		}

		// 原点を中心に回転 (度)
		public void Rotate( double angle )
		{
			Point p = op_Implicit();
			// Only X and Y are copied back from the rotated point.
			p.RotateZ( angle );
			X = p.X;
			Y = p.Y;
		}

		public void Round( int digits )
		{
			// AwayFromZero rounds exact halves outward: 0.125 at 2 digits gives 0.13, where the
			// default banker's rounding gives 0.12.
			X = System.Math.Round( X, digits, MidpointRounding.AwayFromZero );
			Y = System.Math.Round( Y, digits, MidpointRounding.AwayFromZero );
		}

		public void Round()
		{
			Round( 3 );
		}

		public void Reverse( bool x, bool y )
		{
			if( x ) X = -X;
			if( y ) Y = -Y;
		}

		public void Reverse()
		{
			X = -X;
			Y = -Y;
		}

		//------------------------------------------------------------------
		// オペレータオーバーロード
		public static bool operator ==( Point2D p1, Point2D p2 )
		{
			// Exact comparison of both doubles; use IsNear for a tolerance.
			return p1.X == p2.X && p1.Y == p2.Y;
		}

		public static bool operator !=( Point2D p1, Point2D p2 )
		{
			return !( p1 == p2 );
		}

		public override bool Equals( object obj )
		{
			return obj is Point2D && this == (Point2D)obj;
		}

		public override int GetHashCode()
		{
			// Multiplying Y's hash makes (a, b) and (b, a) usually hash differently.
			return X.GetHashCode() ^ ( Y.GetHashCode() * 397 );
		}

		public static Point2D operator +( Point2D p1, Point2D p2 )
		{
			return new Point2D( p1.X + p2.X, p1.Y + p2.Y );
		}

		public static Point2D operator -( Point2D p )
		{
			return new Point2D( -p.X, -p.Y );
		}

		public static Point2D operator -( Point2D p1, Point2D p2 )
		{
			return new Point2D( p1.X - p2.X, p1.Y - p2.Y );
		}

		public static Point2D operator *( Point2D p, double s )
		{
			return new Point2D( p.X * s, p.Y * s );
		}

		public static Point2D operator /( Point2D p, double d )
		{
			return new Point2D( p.X / d, p.Y / d );
		}

		public void op_AdditionAssignment( Point2D p )
		{
			// Goes through the + operator and assigns to this, so it changes only the variable it
			// is called on.
			this += p;
		}

		public void op_SubtractionAssignment( Point2D p )
		{
			this -= p;
		}

		public void op_MultiplicationAssignment( double s )
		{
			this *= s;
		}

		public void op_DivisionAssignment( double d )
		{
			this /= d;
		}

		// Ｚ = 0 の Point に変換する
		public Point op_Implicit()
		{
			return new Point( X, Y, 0 );
		}

		public static explicit operator System.Drawing.PointF( Point2D p )
		{
			// Narrows each coordinate to float, losing precision beyond about seven significant
			// digits.
			return new System.Drawing.PointF( (float)p.X, (float)p.Y );
		}

		public static implicit operator Point( Point2D p )
		{
			// Lets every Point2D be used where a Point is expected, with Z = 0.
			return p.op_Implicit();
		}

		public Point Implicit()
		{
			return op_Implicit();
		}

		public override string ToString()
		{
			return string.Concat( X, " , ", Y );
		}
	}
}
