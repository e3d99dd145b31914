/*
 * Describes a viewing direction by three angles and derives from them the rotation matrices
 * between model and sheet coordinates. It also classifies the view into the nearest standard plane
 * and axis, and the static helpers give each plane's sheet-right and sheet-up model axes. Views
 * compare field by field.
 */
using System;

namespace ValleLia.Math
{
	/// <summary>
	/// ビューの向き。Elevation は 0 で平面図 (上から見る)、90 で立面図、180 で下面図。
	/// Direction は立面の向き (度、0 で正面図、90 で右側面図、-90 で左側面図、180 で背面図)、
	/// Rotate は紙面上での回転 (度)。Matrix はモデル座標を紙面座標 (Ｘ右、Ｙ上、Ｚ手前) に移す。
	/// </summary>
	[Serializable]
	public struct View
	{
		public double Direction;
		public double Elevation;
		public double Rotate;

		public View( double direction, double elevation, double rotate )
		{
			Direction = direction;
			Elevation = elevation;
			Rotate = rotate;
		}

		/// <summary>作図の基準にする軸 (見る向きに最も近いモデルの軸)</summary>
		public enum Axis
		{
			None = 0,
			X,
			Y,
			Z,
			Global,
			Perspective,
			ThreeDimensions,
			ViewCoord,
			/// <summary>
			/// Several names share values: NotSet is None, and Plane, Plan, AxisXY and Default are
			/// all Z, so these names cannot be told apart once stored.
			/// </summary>
			NotSet = None,
			Plane = Z,
			Plan = Z,
			AxisXY = Z,
			Default = Z,
			ISO = 8,
			Model = 9,
			NotXYZ = 10,
			UNDEFINED = 11,
		}

		/// <summary>作図の基準にする面 (見る向きに最も近い標準の面)</summary>
		public enum Plane
		{
			None = 0,
			Top,
			Bottom,
			Front,
			Back,
			Left,
			Right,
			XY,
			YX,
			XZ,
			ZX,
			YZ,
			ZY,
		}

		public static bool operator ==( View v1, View v2 )
		{
			// Angles compare exactly, so a direction of 0 and one of 360 make different views even
			// though they look the same.
			return v1.Direction == v2.Direction && v1.Elevation == v2.Elevation && v1.Rotate == v2.Rotate;
		}

		public static bool operator !=( View v1, View v2 )
		{
			return !( v1 == v2 );
		}

		public override bool Equals( object obj )
		{
			return obj is View && this == (View)obj;
		}

		public override int GetHashCode()
		{
			return Direction.GetHashCode() ^ ( Elevation.GetHashCode() * 397 ) ^ ( Rotate.GetHashCode() * 7919 );
		}

		// モデル座標 → 紙面座標
		public Matrix Matrix
		{
			// InverseMatrix applies the same three rotations in reverse order with negated angles.
			get { return Matrix.RotationZ( Rotate ) * Matrix.RotationX( -Elevation ) * Matrix.RotationZ( -Direction ); }
		}

		// 紙面座標 → モデル座標
		public Matrix InverseMatrix
		{
			get { return Matrix.RotationZ( Direction ) * Matrix.RotationX( Elevation ) * Matrix.RotationZ( -Rotate ); }
		}

		public Plane BasePlane
		{
			get
			{
				double elevation = Angle.Revise( Elevation );
				// The bounds are strict, so an elevation of exactly 45 falls through to the side
				// planes. With Elevation 90 and Direction 30 the result is Front, and BaseAxis
				// then gives Y.
				if( elevation < 45.0 && elevation > -45.0 ) return Plane.Top;
				if( elevation > 135.0 || elevation < -135.0 ) return Plane.Bottom;
				double direction = Angle.Revise( Direction );
				// A direction of exactly 45 counts as Front, and exactly 135 or -135 ends at Back.
				if( direction >= -45.0 && direction <= 45.0 ) return Plane.Front;
				if( direction > 45.0 && direction < 135.0 ) return Plane.Right;
				if( direction < -45.0 && direction > -135.0 ) return Plane.Left;
				return Plane.Back;
			}
		}

		public Axis BaseAxis
		{
			get
			{
				switch( BasePlane )
				{
					case Plane.Front:
					case Plane.Back:
						return Axis.Y;
					case Plane.Left:
					case Plane.Right:
						return Axis.X;
					default:
						return Axis.Z;
				}
			}
		}

		// 面の紙面右向き・上向きのモデルの軸
		public static Point GetXVector( Plane plane )
		{
			switch( plane )
			{
				// Planes not listed, including Top, Bottom, Front, XY, XZ and None, fall to the
				// model X axis.
				case Plane.Back: return -Point.XVector;
				case Plane.Right: return Point.YVector;
				case Plane.Left: return -Point.YVector;
				case Plane.YX: case Plane.YZ: return Point.YVector;
				case Plane.ZX: case Plane.ZY: return Point.ZVector;
				default: return Point.XVector;
			}
		}

		public static Point GetYVector( Plane plane )
		{
			switch( plane )
			{
				case Plane.Top: case Plane.XY: case Plane.None: return Point.YVector;
				case Plane.Bottom: return -Point.YVector;
				case Plane.YX: case Plane.ZX: return Point.XVector;
				case Plane.ZY: return Point.YVector;
				// Front, Back, Left, Right, XZ and YZ all take Z as sheet-up.
				default: return Point.ZVector;
			}
		}
	}
}
