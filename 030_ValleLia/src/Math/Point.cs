/*
 * Represents a 3D position or direction as a mutable value type of three doubles. It supports
 * vector algebra, tolerance-based comparisons, angle queries, rounding, parsing and conversion to
 * and from System.Drawing.PointF. Because it is a struct, every argument and return is a copy:
 * methods that zero Z or normalize a parameter never affect the caller's value, while instance
 * methods such as Normalize, Rotate* and Round rewrite the receiver in place. Most XY variants
 * copy their inputs with Z set to 0 and delegate to the 3D version. Angle results are in degrees,
 * whereas the Rotate methods take radians and go through Matrix.
 */
using System;
using System.Linq;
using System.Drawing;

namespace ValleLia.Math
{
	// ポイント構造体
	[Serializable]
	public struct Point
	{
		/// <summary>
		/// Public mutable fields. A copy of a Point made by assignment, parameter passing or return
		/// is independent, so changing a copy's fields never alters the original.
		/// </summary>
		public double X;
		public double Y;
		public double Z;

		public Point( double x, double y, double z )
		{
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>A point on the XY plane (Z = 0).</summary>
		public Point( double x, double y )
			: this( x, y, 0.0 )
		{
		}

		//------------------------------------------------------------------
		// 空座標
		public static Point Empty
		{ get { return new Point( 0, 0, 0 ); } }

		//------------------------------------------------------------------
		// Ｘ軸の方向ベクトル
		public static Point XVector
		{ get { return new Point( 1, 0, 0 ); } }

		//------------------------------------------------------------------
		// Ｙ軸の方向ベクトル
		public static Point YVector
		{ get { return new Point( 0, 1, 0 ); } }

		//------------------------------------------------------------------
		// Ｚ軸の方向ベクトル
		public static Point ZVector
		{ get { return new Point( 0, 0, 1 ); } }

		//------------------------------------------------------------------
		// ２つのベクトルの内積を返す
		public static double Valvavan( Point v1, Point v2 )
		{
			// Plain dot product, also exposed as Dot. Example: (1,2,3) and (4,5,6) give 10 + 4 +
			// 18 = 32.
			return v1.Y * v2.Y + v1.X * v2.X + v1.Z * v2.Z;
		}

		//------------------------------------------------------------------
		// ２つのベクトルの外積を返す
		public static Point Cross( Point xv, Point yv )
		{
			// Right-handed cross product xv × yv, so XVector × YVector yields ZVector: X = 0·0 −
			// 1·0 = 0, Y = 0·0 − 1·0 = 0, Z = 1·1 − 0·0 = 1. The result is the zero vector when
			// the inputs are parallel or either one is zero.
			double yv_y = yv.Y;
			double yv_z = yv.Z;
			double xv_y = xv.Y;
			double xv_z = xv.Z;

			// Declared without new, so C# definite assignment requires all three fields to be set
			// before p is returned.
			Point p;
			p.X = ( xv_y * yv_z ) - ( yv_y * xv_z );

			double yv_x = yv.X;

			double xv_x = xv.X;

			p.Y = ( yv_x * xv_z ) - ( xv_x * yv_z );
			p.Z = ( xv_x * yv_y ) - ( yv_x * xv_y );

			return p;
		}

		//------------------------------------------------------------------
		// ２つの座標によって生成される方向ベクトルからなす角度を返す
		public double Angle( Point p )
		{
			return Angle( this, p );
		}

		/// <summary>
		/// Returns the unsigned angle between two vectors in degrees, from 0 to 180, as acos of the
		/// dot product over the product of the lengths. Example: (1,0,0) and (1,1,0) give 1/√2,
		/// which is 45. If either vector has zero length the result is 0 instead of a division by
		/// zero.
		/// </summary>
		public static double Angle( Point v1, Point v2 )
		{
			double angle;
			double v1v2Length = v1.Length() * v2.Length();
			if( v1v2Length == 0 ) return 0;

			angle = Valvavan( v1, v2 ) / v1v2Length;

			// Rounding error can push the cosine slightly past ±1 for parallel vectors, and Acos
			// would then return NaN. Clamping keeps the result at exactly 0 or 180.
			if( angle > 1.0 ) angle = 1;
			else if( angle < -1.0 ) angle = -1;

			return System.Math.Acos( angle ) / System.Math.PI * 180.0;
		}

		//------------------------------------------------------------------
		// 原点から伸びるＸＹ平面におけるベクトルからみた座標の角度を返す。
		public double AngleXY()
		{
			// Atan2 gives the signed direction of this point's XY projection, measured from +X in
			// degrees within −180 to 180. For example, (0,1,0) gives 90, (−1,0,0) gives 180 and
			// (0,−1,0) gives −90. Z is ignored.
			return System.Math.Atan2( this.Y, this.X ) / System.Math.PI * 180.0;
		}

		public double AngleXY( Point p )
		{
			return AngleXY( this, p );
		}

		/// <summary>
		/// The parameters are copies, so zeroing Z here only flattens the local vectors before the
		/// unsigned 3D Angle is measured.
		/// </summary>
		public static double AngleXY( Point v1, Point v2 )
		{
			v1.Z = 0;
			v2.Z = 0;
			return Angle( v1, v2 );
		}

		//------------------------------------------------------------------
		// ２つのベクトルが、ＸＹ平面上にあるとき、v2から見てv1が垂直方向を
		// 中心に左回転した角度を返す。 normalは、ＸＹ平面でなくてはならない。
		public static double AngleXY360( Point v1, Point v2, Point normal )
		{
			// Starts from the unsigned 0–180 angle and takes the turn direction from the cross
			// product. For two vectors flattened to Z = 0, that cross product lies along ±Z, so
			// normal must lie along the Z axis to pass the parallel test. Returns 0 when either
			// flattened vector has zero length or when the cross product is not parallel to
			// normal.
			v1.Z = 0;
			v2.Z = 0;

			double angle = Angle( v1, v2 );
			if( v2.Length() * v1.Length() > 0 )
			{
				Point cross = Point.Cross( v1, v2 );

				if( Point.IsParallel( normal, cross ) )
				{
					bool IsInversion = false;
					if( Point.IsParallel( normal, cross, ref IsInversion ) && !IsInversion ) //同方向
					{
					}
					else
					{
						// When the cross product opposes normal, the angle is mirrored into the
						// 180–360 range. An angle of 0 would become 360, and the next line wraps
						// it back to 0.
						angle = 360 - angle;
						if( angle >= 360 ) angle -= 360;
					}
					return angle;
				}
			}
			return 0;
		}

		//------------------------------------------------------------------
		// XY平面。Y軸が北を向いていて、Z軸が地面に垂直に立った状態で方向を得る
		//------------------------------------------------------------------
		public double Direction()
		{
			// A vector with no XY extent has no heading, so 0 is returned rather than calling
			// Angle on a zero vector.
			if( this.IsEmptyXY() ) return 0;

			// The reference is −Y and the sign comes from X. Traced values: (0,−1,z) gives 0,
			// (1,0,z) gives 90, (−1,0,z) gives −90 and (0,1,z) gives 180, so results lie between
			// −180 and 180.
			Point north = -YVector, p = this;

			p.Z = 0;
			double angle = Angle( p.UnitVector(), north );
			if( this.X < 0 ) angle = -angle; // 西向き

			return angle;
		}

		//------------------------------------------------------------------
		// XY平面から高さ(Z)がどれだけか角度を得る。
		//------------------------------------------------------------------
		public double Elevation()
		{
			double angle;

			// Measures the angle from +Z. acos(lxy/length) is the angle above or below the XY
			// plane, and the branch maps it to 0 for straight up, 90 for horizontal and 180 for
			// straight down. Example: (1,0,1) has lxy = 1 and length = √2, acos gives 45, and Z >
			// 0 gives 90 − 45 = 45. A zero vector returns 0.
			double length = Length();
			if( length == 0 ) return 0;

			double lxy = LengthXY();

			angle = System.Math.Acos( lxy / length ) / System.Math.PI * 180.0;

			if( this.Z > 0 ) angle = 90 - angle;
			else angle += 90;

			return angle;
		}

		//------------------------------------------------------------------
		// メソッド
		//------------------------------------------------------------------
		// 空座標であるかどうか。
		public bool IsEmpty()
		{
			// Exact comparison with zero, so a component like 1e-12 makes the point non-empty;
			// IsNear gives a tolerant test.
			return (this.X == 0 && this.Y == 0 && this.Z == 0);
		}

		public bool IsEmptyXY()
		{
			return (this.X == 0 && this.Y == 0);
		}

		public bool IsEqual( Point p )
		{
			return this.X == p.X && this.Y == p.Y && this.Z == p.Z;
		}

		public bool IsNear( Point p, double epsilon )
		{
			// The difference is tested per component against epsilon with a strict less-than, so
			// the tolerance region is a box rather than a sphere. For example, (0.0009, 0.0009,
			// 0.0009) counts as near under the 0.001 default even though its length is about
			// 0.00156.
			Point d = this - p;

			return d.IsNear( epsilon );
		}

		public bool IsNear( Point p )
		{
			Point d = this - p;

			return d.IsNear( 0.001 );
		}

		public bool IsNear( double epsilon )
		{
			return System.Math.Abs( X ) < epsilon && System.Math.Abs( Y ) < epsilon && System.Math.Abs( Z ) < epsilon;
		}

		public bool IsNear()
		{
			return IsNear( 0.001 );
		}

		public bool IsEqualXY( Point p )
		{
			return this.X == p.X && this.Y == p.Y;
		}

		public bool IsNearXY( Point p, double epsilon )
		{
			Point d = this - p;

			return d.IsNearXY( epsilon );
		}

		public bool IsNearXY( Point p )
		{
			Point d = this - p;

			return d.IsNearXY( 0.001 );
		}

		public bool IsNearXY( double epsilon )
		{
			return System.Math.Abs( X ) < epsilon && System.Math.Abs( Y ) < epsilon;
		}

		public bool IsNearXY()
		{
			return IsNearXY( 0.001 );
		}

		// 軸を示すベクトルで近いかどうか判断する。
		public bool IsAxisVector()
		{
			// Counts the components that Calc.IsNearZero does not treat as zero, and is true only
			// when exactly one remains. So (0,5,0) and (−2,0,0) qualify, while (1,1,0) and the
			// zero vector do not.
			return ( ( Calc.IsNearZero( X ) ? 0 : 1 ) + ( Calc.IsNearZero( Y ) ? 0 : 1 ) + ( Calc.IsNearZero( Z ) ? 0 : 1 ) ) == 1;
		}

		// 直線の長さを返す ＸＹＺの3次元
		public double Length()
		{
			return System.Math.Sqrt( X * X + Y * Y + Z * Z );
		}
		// 直線のＸＹ平面に投影した長さを返す
		public double LengthXY()
		{
			return System.Math.Sqrt( X * X + Y * Y );
		}

		// 直線の長さの２乗を返す     ＸＹＺの3次元
		public double LengthSq()
		{
			// The squared forms skip Sqrt and are enough for comparing distances with each other.
			return X * X + Y * Y + Z * Z;
		}

		// 直線のＸＹ平面に投影した長さの２乗を返す
		public double LengthSqXY()
		{
			return X * X + Y * Y;
		}

		// ２つの座標から直線の長さを返す  ＸＹＺの3次元
		public double Distance( Point p )
		{
			Point d = this - p;

			return d.Length();
		}

		// 指定した座標変換でＸＹ平面で投影して長さを測る
		public double DistanceXY( Point p, Matrix toPlane )
		{
			// Both points are mapped by the same matrix before they are subtracted. The distance
			// is therefore measured in the transformed frame's XY, and the transformed Z is
			// ignored.
			Point pp = toPlane.MultiplyTo( p );
			Point tp = toPlane.MultiplyTo( this );
			Point d = tp - pp;

			return d.LengthXY();
		}

		// ２つの座標から直線のＸＹ平面に投影した長さを返す
		public double DistanceXY( Point p )
		{
			Point d = this - p;

			return d.LengthXY();
		}

		//------------------------------------------------------------------
		public double Tilt()
		{
			// Returns the angle between this vector and its own XY projection, in degrees from 0
			// to 90 whatever the sign of Z: (1,0,1) and (1,0,−1) both give 45. When the projection
			// is within 0.001 of zero, 90 is returned directly, since Angle with a zero partner
			// would give 0.
			Point p;

			p.X = X;
			p.Y = Y;
			p.Z = 0;

			if( p.IsNear() ) return 90;

			Point NorthDirection;
			NorthDirection.X = this.X;
			NorthDirection.Y = this.Y;
			NorthDirection.Z = 0.0;

			return Angle( this, NorthDirection );
		}

		//------------------------------------------------------------------
		public static Point Maximize( Point p1, Point p2 )
		{
			Point p;

			// Takes the maximum of each component separately; together with Minimize this grows a
			// bounding box. The result need not be either input: (1,5,0) and (3,2,0) give (3,5,0).
			p.X = System.Math.Max( p1.X, p2.X );
			p.Y = System.Math.Max( p1.Y, p2.Y );
			p.Z = System.Math.Max( p1.Z, p2.Z );

			return p;
		}

		public void Maximize( Point p )
		{
			this.X = System.Math.Max( this.X, p.X );
			this.Y = System.Math.Max( this.Y, p.Y );
			this.Z = System.Math.Max( this.Z, p.Z );
		}

		public static Point Minimize( Point p1, Point p2 )
		{
			Point p;

			p.X = System.Math.Min( p1.X, p2.X );
			p.Y = System.Math.Min( p1.Y, p2.Y );
			p.Z = System.Math.Min( p1.Z, p2.Z );

			return p;
		}

		public void Minimize( Point p )
		{
			this.X = System.Math.Min( this.X, p.X );
			this.Y = System.Math.Min( this.Y, p.Y );
			this.Z = System.Math.Min( this.Z, p.Z );
		}

		//------------------------------------------------------------------
		// ベクトルの正規化
		public void Normalize()
		{
			double length = Length();
			// A zero-length vector becomes Empty; dividing 0 by 0 would fill it with NaN instead.
			if( length == 0 ) this = Point.Empty;
			else this /= length;
		}

		// ベクトルを返す
		public Point UnitVector()
		{
			double length = Length();
			if( length == 0 ) return Point.Empty;

			return this / length;
		}

		// ＸＹ平面の単位ベクトルを返す
		public Point UnitVectorXY()
		{
			// Flattens a copy first, so the result has Z = 0 and length 1, or is Empty when the XY
			// part is zero.
			Point p = this;
			p.Z = 0;

			return p.UnitVector();
		}

		public static bool IsUnitVector( double x, double y, double z )
		{
			// Accepts lengths near 1 using Calc.IsNearValue with a tolerance of 0.01, so slightly
			// unnormalized vectors still count.
			double length = System.Math.Sqrt( x * x + y * y + z * z );
			return Calc.IsNearValue( length, 1, 0.01 );
		}

		// 垂直（直交する） ＸＹ平面で 90o 回転するベクトルを返す
		public Point Vertical() // 2D 
		{
			// With no usable XY part, the method falls back to XVector.
			if( IsNearXY() ) return XVector;

			Point p = new Point();

			// (x, y) becomes (y, −x), a clockwise 90-degree turn in XY. For example, (1,0,0)
			// becomes (0,−1,0), and (0,2,5) becomes (1,0,0) after normalization; Z is dropped.
			p.X = Y;
			p.Y = -X;
			p.Z = 0;
			p.Normalize();

			return p;
		}

		//------------------------------------------------------------------
		public void Round( int digits )
		{
			// AwayFromZero rounds midpoints outward: with 0 digits, 2.5 becomes 3 and −2.5 becomes
			// −3, where .NET's default rounding would give 2 and −2. Round() uses 3 digits.
			X = System.Math.Round( X, digits, MidpointRounding.AwayFromZero );
			Y = System.Math.Round( Y, digits, MidpointRounding.AwayFromZero );
			Z = System.Math.Round( Z, digits, MidpointRounding.AwayFromZero );
		}

		public void Round()
		{
			Round( 3 );
		}

		public void RoundEntity()
		{
			// Each component goes to the matching Calc helper. The static BasePointRound rounds a
			// copy and returns it, leaving its argument unchanged.
			X = Calc.RoundEntity( X );
			Y = Calc.RoundEntity( Y );
			Z = Calc.RoundEntity( Z );
		}

		public void BasePointRound()
		{
			X = Calc.BasePointRound( X );
			Y = Calc.BasePointRound( Y );
			Z = Calc.BasePointRound( Z );
		}

		public static Point BasePointRound( Point value )
		{
			Point result = value;
			result.BasePointRound();
			return result;
		}

		//------------------------------------------------------------------
		// 指定した納まりのよい数値になるように初期位置を調整する
		public void Revise( double xPitch, double yPitch, double zPitch )
		{
			// Calc.Revise adjusts each axis with its own pitch; the single-argument overload
			// applies one pitch to all three axes.
			X = Calc.Revise( X, xPitch );
			Y = Calc.Revise( Y, yPitch );
			Z = Calc.Revise( Z, zPitch );
		}

		public void Revise( double pitch )
		{
			Revise( pitch, pitch, pitch );
		}

		//------------------------------------------------------------------
		// Ｘ軸中心に回転 ラジアン角で指示する
		public void RotateX( double angle )
		{
			// The angle is in radians, unlike the degree results of Angle and related methods. The
			// matrix result replaces the whole struct, so a rotation applied to a copy, such as a
			// value read from a property or collection, is lost.
			Matrix m = Matrix.RotationX( angle );

			Point result;
			result = m.MultiplyTo( this );

			this = result;
		}

		// Ｙ軸中心に回転 ラジアン角で指示する
		public void RotateY( double angle )
		{
			Matrix m = Matrix.RotationY( angle );

			Point result;

			result = m.MultiplyTo( this );

			this = result;
		}

		// Ｚ軸中心に回転 ラジアン角で指示する
		public void RotateZ( double angle )
		{
			Matrix m = Matrix.RotationZ( angle );

			Point result;

			result = m.MultiplyTo( this );

			this = result;
		}

		/// <summary>
		/// Rotates about an arbitrary axis given by vector, using Matrix.RotationV.
		/// </summary>
		public void RotateV( Point vector, double angle )
		{
			Matrix m = Matrix.RotationV( vector, angle );

			Point result;

			result = m.MultiplyTo( this );

			this = result;
		}

		//------------------------------------------------------------------
		// 各軸に沿ってスケールする
		public void Scale( double xscale, double yscale, double zscale )
		{
			X *= xscale;
			Y *= yscale;
			Z *= zscale;
		}

		//------------------------------------------------------------------
		// 反転する
		public void Reverse( bool x, bool y, bool z )
		{
			// Each flag mirrors its own axis independently; Reverse() flips all three in place,
			// giving the same result as unary minus.
			if( x ) X = -X;
			if( y ) Y = -Y;
			if( z ) Z = -Z;
		}

		public void Reverse()
		{
			X = -X;
			Y = -Y;
			Z = -Z;
		}

		//------------------------------------------------------------------
		// ベクトルに変換行列を乗算した結果を得る
		public void Transform( Matrix mat )
		{
			// Same result as op_MultiplicationAssignment and as the * operator with a Matrix, but
			// it overwrites this.
			Point p = mat.MultiplyTo( this );
			this = p;
		}

		//------------------------------------------------------------------
		// オペレータオーバーロード
		//------------------------------------------------------------------
		public static bool operator ==( Point p1, Point p2 )
		{
			// Exact floating-point equality, so points that differ only by rounding error compare
			// unequal.
			return ( p1.X == p2.X && p1.Y == p2.Y && p1.Z == p2.Z );
		}

		public static bool operator !=( Point p1, Point p2 )
		{
			return !( p1.X == p2.X && p1.Y == p2.Y && p1.Z == p2.Z );
		}

		//------------------------------------------------------------------
		public static Point operator +( Point p1, Point p2 )
		{
			Point p;
			p.X = p1.X + p2.X;
			p.Y = p1.Y + p2.Y;
			p.Z = p1.Z + p2.Z;

			return p;
		}

		public static Point operator -( Point p )
		{
			Point np;
			np.X = -p.X;
			np.Y = -p.Y;
			np.Z = -p.Z;

			return np;
		}

		public static Point operator -( Point p1, Point p2 )
		{
			Point p;
			p.X = p1.X - p2.X;
			p.Y = p1.Y - p2.Y;
			p.Z = p1.Z - p2.Z;

			return p;
		}

		public static Point operator *( Point p, Matrix mat )
		{
			return mat.MultiplyTo( p );
		}

		public static Point operator *( Point p, double s )
		{
			Point np;
			np.X = p.X * s;
			np.Y = p.Y * s;
			np.Z = p.Z * s;

			return np;
		}

		/// <summary>
		/// Dividing by zero yields infinities or NaN rather than throwing; Normalize and UnitVector
		/// check for zero length before calling this.
		/// </summary>
		public static Point operator /( Point p, double d )
		{
			Point np;
			np.X = p.X / d;
			np.Y = p.Y / d;
			np.Z = p.Z / d;

			return np;
		}

		//------------------------------------------------------------------
		public void op_AdditionAssignment( Point p )
		{
			// These are ordinary instance methods. C# compound assignment such as p += q goes
			// through operator +, not through these; called directly, they modify the receiver in
			// place.
			X += p.X;
			Y += p.Y;
			Z += p.Z;
		}

		public void op_SubtractionAssignment( Point p )
		{
			X -= p.X;
			Y -= p.Y;
			Z -= p.Z;
		}

		public void op_MultiplicationAssignment( Matrix mat )
		{
			Point p = mat.MultiplyTo( this );
			this = p;
		}

		public void op_MultiplicationAssignment( double s )
		{
			X *= s;
			Y *= s;
			Z *= s;
		}

		public void op_DivisionAssignment( double d )
		{
			X /= d;
			Y /= d;
			Z /= d;
		}

		//------------------------------------------------------------------
		public static implicit operator Point( System.Drawing.PointF p )
		{
			// Each float widens to double, and Z is set to 0.
			Point np;
			np.X = p.X;
			np.Y = p.Y;
			np.Z = 0;
			return np;
		}

		public System.Drawing.PointF op_Implicit()
		{
			// Narrows each double to float and drops Z, so precision beyond float and any height
			// are lost.
			return new System.Drawing.PointF( (float)this.X, (float)this.Y );
		}

		public static implicit operator System.Drawing.PointF( Point p )
		{
			return p.op_Implicit();
		}

		// 他の呼び方
		public System.Drawing.PointF ToPointF() { return op_Implicit(); }
		public System.Drawing.PointF Cast { get { return op_Implicit(); } }
		/// <summary>
		/// Empty, Zero and ZERO each build a fresh all-zero point, equal to default(Point).
		/// </summary>
		public static Point Zero { get { return Empty; } }
		public static Point ZERO { get { return Empty; } }
		public static double Dot( Point v1, Point v2 ) { return Valvavan( v1, v2 ); }
		/// <summary>
		/// Because Point is a struct, returning this already hands back an independent copy.
		/// </summary>
		public Point Clone() { return this; }
		public Point Subtract( Point p ) { return this - p; }
		public void MultiplicationAssignment( Matrix mat ) { op_MultiplicationAssignment( mat ); }
		public double Mod() { return Length(); }

		public void Set( double x, double y, double z )
		{
			this.X = x;
			this.Y = y;
			this.Z = z;
		}

		public void Set( PointF point )
		{
			this.X = point.X;
			this.Y = point.Y;
			this.Z = 0;
		}

		//------------------------------------------------------------------
		public override string ToString()
		{
			// Concatenation formats the doubles with the current culture, separated by " , ".
			return string.Concat( this.X, " , ", this.Y, " , ", this.Z );
		}

		public string ToRoundString( int round )
		{
			// The digit count is spliced into each format item, so round 1 on (1, 2.5, 0) produces
			// "1.0,2.5,0.0". ToCEQString uses six decimals, and string.Format follows the current
			// culture.
			return string.Format( "{0:f" + round + "},{1:f" + round + "},{2:f" + round + "}", this.X, this.Y, this.Z );
		}

		public string ToCEQString()
		{
			return ToRoundString( 6 );
		}

		public Point2D ToPoint2D()
		{
			Point2D p2d;

			// Z is dropped.
			p2d.X = X;
			p2d.Y = Y;

			return p2d;
		}

		public static Point Parse( string str, ref bool validX, ref bool validY, ref bool validZ )
		{
			// Lenient parse: the text is split on ',' and each of the first three fields is parsed
			// independently. A missing or unparsable field leaves that component at 0 with its
			// flag false; for example, "1,abc" gives (1,0,0) with only validX true. Fields after
			// the third are ignored, and str must not be null because Split is called on it.
			Point p = new Point();

			// The flags are reset first, so a field that fails reports false whatever the caller
			// passed in.
			validX = validY = validZ = false;
			string[] s = str.Split( ',' );
			double d;

			if( s.Length >= 1 )
			{
				if( double.TryParse( s[0], out d ) )
				{
					p.X = d;
					validX = true;
				}
			}

			if( s.Length >= 2 )
			{
				if( double.TryParse( s[1], out d ) )
				{
					p.Y = d;
					validY = true;
				}
			}

			if( s.Length >= 3 )
			{
				if( double.TryParse( s[2], out d ) )
				{
					p.Z = d;
					validZ = true;
				}
			}

			return p;
		}

		public static Point Parse( string str )
		{
			bool x = false, y = false, z = false;
			return Parse( str, ref x, ref y, ref z );
		}

		public static bool TryParse( string str, ref Point p )
		{
			// Strict counterpart of Parse: at least three fields are required and all three must
			// parse, otherwise false is returned and p is left unassigned. Fields after the third
			// are ignored.
			string[] s = str.Split( ',' );
			if( s.Length < 3 )
			{
				return false;
			}

			double x, y, z;

			if( double.TryParse( s[0], out x ) && double.TryParse( s[1], out y ) && double.TryParse( s[2], out z ) )
			{
				p = new Point( x, y, z );
				return true;
			}
			else
			{
				return false;
			}
		}

		//------------------------------------------------------------------
		// 与えられた２つのベクトルが並行であるかどうかを計算する
		//------------------------------------------------------------------

		public static bool IsParallel( Point v1, Point v2, double epsilonAngle, ref bool IsInversion )
		{
			// Reset up front, so a non-parallel result never reports an inversion left over from
			// the caller.
			IsInversion = false;

			bool Parallel = IsParallel( v1, v2, epsilonAngle );

			if( Parallel )
			{
				// Runs only when the vectors are parallel within tolerance. A negative valvavan then
				// means they point in opposite directions.
				IsInversion = Point.Valvavan( v1, v2 ) < 0;
			}
			return Parallel;
		}

		public static bool IsParallel( Point v1, Point v2, double epsilonAngle )
		{
			double valvavan = Point.Valvavan( v1, v2 );
			double vlength = v1.Length() * v2.Length();

			// Turns an angle tolerance in degrees into a cosine gap. 1 degree gives 1 - cos(1°),
			// about 0.000152. The gap is compared against the raw valvavan, so it is not scaled by the
			// vector lengths.
			double epsilon = 1 - System.Math.Cos( epsilonAngle / 180 * System.Math.PI );

			return Calc.IsNearValue( System.Math.Abs( valvavan ), vlength, epsilon );
		}

		public static bool IsParallel( Point v1, Point v2, ref bool IsInversion )
		{
			// Unlike the overload that takes epsilonAngle, this one compares the signed dot
			// product with the positive and the negative length product separately. When neither
			// matches, it returns false without assigning IsInversion, so the ref value keeps what
			// it held; callers in this struct preset it to false.
			double valvavan = Point.Valvavan( v1, v2 );
			double vlength = v1.Length() * v2.Length();

			// Tolerance on valvavan versus the product of lengths. Identical and opposite directions
			// are tested separately so the sign can be reported through IsInversion.
			if( Calc.IsNearValue( valvavan, vlength, 1.523086712301197e-06 ) )
			{
				IsInversion = false;
				return true;
			}
			else if( Calc.IsNearValue( valvavan, -vlength, 1.523086712301197e-06 ) )
			{
				IsInversion = true;
				return true;
			}
			return false;
		}

		public static bool IsParallel( Point v1, Point v2 )
		{
			// Abs folds opposite directions into the same test, so (1,0,0) and (−1,0,0) count as
			// parallel here.
			double valvavan = Point.Valvavan( v1, v2 );
			double vlength = v1.Length() * v2.Length();

			return Calc.IsNearValue( System.Math.Abs( valvavan ), vlength, 1.523086712301197e-06 );
		}

		public bool IsParallel( Point vector, ref bool IsInversion )
		{
			return IsParallel( this, vector, ref IsInversion );
		}
		public bool IsParallel( Point vector )
		{
			return IsParallel( this, vector );
		}

		//------------------------------------------------------------------
		// ひとつめのベクトルがXY平面上にあるとして、ふたつめのベクトルがそれと平行かどうか
		//		角度は無視する
		//------------------------------------------------------------------
		public static bool IsParallelXY( Point v1, Point v2, double epsilonAngle ) // 2D
		{
			// Only the local copies lose Z.
			v1.Z = 0;
			v2.Z = 0;
			return IsParallel( v1, v2, epsilonAngle );
		}

		public static bool IsParallelXY( Point v1, Point v2, ref bool IsInversion ) // 2D
		{
			v1.Z = 0;
			v2.Z = 0;
			return IsParallel( v1, v2, ref IsInversion );
		}

		public static bool IsParallelXY( Point v1, Point v2 ) // 2D
		{
			v1.Z = 0;
			v2.Z = 0;
			return IsParallel( v1, v2 );
		}

		public bool IsParallelXY( Point vector, ref bool IsInversion ) // 2D
		{
			Point v1 = this, v2 = vector;
			v1.Z = 0;
			v2.Z = 0;
			return IsParallel( v1, v2, ref IsInversion );
		}

		public bool IsParallelXY( Point vector ) // 2D
		{
			Point v1 = this, v2 = vector;
			v1.Z = 0;
			v2.Z = 0;
			return IsParallel( v1, v2 );
		}

		//------------------------------------------------------------------
		// 同じ方向かどうか
		// 並行でなければfalse返す
		//------------------------------------------------------------------
		public static bool IsSameDirection( Point v1, Point v2 )
		{
			bool IsInversion = false;

			// Requires the vectors to be parallel and not reversed: (1,0,0) and (2,0,0) pass,
			// while (1,0,0) and (−1,0,0) do not.
			return IsParallel( v1, v2, ref IsInversion ) && !IsInversion;
		}

		public bool IsSameDirection( Point vector )
		{
			bool IsInversion = false;

			return IsParallel( this, vector, ref IsInversion ) && !IsInversion;
		}

		//------------------------------------------------------------------
		public static bool IsSameDirectionXY( Point v1, Point v2 )
		{
			bool IsInversion = false;

			return IsParallelXY( v1, v2, ref IsInversion ) && !IsInversion;
		}

		public bool IsSameDirectionXY( Point vector )
		{
			bool IsInversion = false;

			return IsParallelXY( this, vector, ref IsInversion ) && !IsInversion;
		}

		//------------------------------------------------------------------
		// 垂直であるかどうか
		//------------------------------------------------------------------
		public static bool IsVertical( Point v1, Point v2 ) //垂直
		{
			// Normalizing first makes the zero test on the valvavan independent of vector length. A
			// zero vector normalizes to empty, which makes the valvavan 0, so it counts as
			// perpendicular to everything.
			v1.Normalize();
			v2.Normalize();

			return Calc.IsNearZero( Point.Valvavan( v1, v2 ) );
		}

		public bool IsVertical( Point vector ) //垂直
		{
			Point fromVector = this;
			Point toVector = vector;

			fromVector.Normalize();
			toVector.Normalize();

			return Calc.IsNearZero( Point.Valvavan( fromVector, toVector ) );
		}

		public bool IsVerticalXY( Point vector ) //垂直
		{
			// vector is a by-value parameter, so zeroing its Z does not touch the caller's vector.
			vector.Z = 0;
			Point pfrom = this;

			pfrom.Z = 0;

			Point fromVector = pfrom;
			Point toVector = vector;

			fromVector.Normalize();
			toVector.Normalize();

			return Calc.IsNearZero( Point.Valvavan( fromVector, toVector ) );
		}

		//------------------------------------------------------------------
		// 方向ベクトルからみた垂直線成分を求める
		//------------------------------------------------------------------
		public static double ComponentsOfVector( Point vector, Point axisVector )
		{
			// Signed scalar projection of vector onto the direction of axisVector. Example: vector
			// (3,4,0) on axis (0,2,0) gives 8 / 2 = 4, and a vector pointing against the axis
			// gives a negative value. A zero-length axis returns 0.
			double axisVectorLength = axisVector.Length();
			if( axisVectorLength == 0 ) return 0;

			return Point.Valvavan( vector, axisVector ) / axisVectorLength;
		}

		public double ComponentsOfVector( Point axisVector )
		{
			Point vector = this;
			double axisVectorLength = axisVector.Length();
			if( axisVectorLength == 0 ) return 0;

			return Point.Valvavan( vector, axisVector ) / axisVectorLength;
		}

		//------------------------------------------------------------------
		// 指定したベクトルが現在のベクトルをＺ軸と見た時に、Ｙ正方向であるかどうか
		//------------------------------------------------------------------
		public bool IsLeftVectorXY( Point vector ) // 2D 
		{
			// The matrix comes from Matrix.ToPlane with ZVector and this. The vector is mapped
			// into that frame, and only the sign of the resulting Y decides the answer.
			Matrix m = Matrix.ToPlane( Point.ZVector, this );

			Point c = m.MultiplyTo( vector );
			if( c.Y > 0 ) return true;

			return false;
		}

		//------------------------------------------------------------------
		// 指定したベクトルが現在のベクトルをＺ軸と見た時に、Ｙ負方向であるかどうか
		//------------------------------------------------------------------
		public bool IsRightVectorXY( Point vector ) // 2D 
		{
			// Plain negation, so a vector whose transformed Y is exactly 0 counts as right, not
			// left.
			return !IsLeftVectorXY( vector );
		}

		//------------------------------------------------------------------
		// NaNが含まれているかどうか
		//------------------------------------------------------------------
		public bool IsNaN()
		{
			// True when any of the three components is NaN.
			if( !double.IsNaN( X ) &&
				!double.IsNaN( Y ) &&
				!double.IsNaN( Z ) )
				return false;
			return true;
		}

		//------------------------------------------------------------------
		public Point Near( params Point[] points )
		{
			// Null or empty input returns Empty, which looks the same as a real candidate at the
			// origin.
			if( points == null || points.Length == 0 ) return Empty;

			Point near = points[0];

			Point diff = this - points[0];
			double minv = diff.Length();

			for( int i = 1; i < points.Length; i++ )
			{
				Point point = points[i];
				Point dp = this - point;
				double len = dp.Length();

				// The strict less-than keeps the earliest of several equally distant candidates.
				if( len < minv )
				{
					near = points[i];
					minv = len;
				}
			}

			return near;
		}

		/// <summary>
		/// 指定したベクトル軸から遠い方の点を得る
		/// </summary>
		/// <param name="vector">評価軸</param>
		/// <param name="p1">座標1</param>
		/// <param name="p2">座標2</param>
		/// <returns>遠いほうの座標</returns>
		public Point GetFarPointOnAxis( Point vector, Point p1, Point p2 )
		{
			// Compares the absolute dot products of vector with each point's offset from this.
			// vector need not be unit length, because the same scale factor applies to both
			// products; ties return p1. Example: with vector (1,0,0), this at the origin, p1
			// (−5,0,0) and p2 (3,0,0), |−5| > |3|, so p1 is returned even though it lies on the
			// negative side.
			Point from = p1 - this;
			double len1 = Point.Valvavan( vector, from );

			Point to = p2 - this;
			double len2 = Point.Valvavan( vector, to );

			if( System.Math.Abs( len1 ) < System.Math.Abs( len2 ) ) return p2;

			return p1;
		}

		//------------------------------------------------------------------
		// ＸＹ平面での角度が起点からみて、45～135度、-135～-45度に
		// 入っていたら真を返す。
		//------------------------------------------------------------------
		public bool IsArchiBaseLineXType()
		{
			// AngleXY gives degrees in the range −180 to 180. The window bounds are offset by
			// 0.001, so 45 and −135 fall inside while 135 and −45 fall outside. Thus (0,1,0) at 90
			// and (0,−1,0) at −90 return true, and (1,0,0) at 0 and (−1,0,0) at 180 return false.
			double a = this.AngleXY();

			if(
				( a > 44.999 && a <= 134.999 )
				||
				( a > -135.001 && a <= -45.001 )
				) return true;

			return false;
		}

		//------------------------------------------------------------------
		// 座標位置からピッチをもとにした番号を返す 5 -> 0 , -2 ->  -1
		//------------------------------------------------------------------
		public PointIndex ToPointIndex( double pitch )
		{
			PointIndex index;
			double x, y, z;

			index = new PointIndex();
			x = this.X;
			// The int cast truncates toward zero, so negative values need a correction to floor.
			// With pitch 10: 5 gives 0; −2 gives (int)(−0.2) = 0, and since 0·10 ≠ −2 it is
			// decremented to −1; −20 gives −2 exactly and stays −2.
			index.X = (int)( x / pitch );

			y = this.Y;
			index.Y = (int) ( y / pitch );

			z = this.Z;
			index.Z = (int)( z / pitch );

			// The exactness check keeps values that lie exactly on a grid line from being pushed
			// one cell lower.
			if( x < 0 && ( index.X * pitch != x ) )
				--index.X;

			if( y < 0 && ( index.Y * pitch != y ) )
				--index.Y;

			if( z < 0 && ( index.Z * pitch != z ) )
				--index.Z;

			return index;
		}
	}

}
