/*
 * Keeps an axis-aligned 3D box as a Min and Max corner and answers containment and overlap
 * questions about it. A box is built from two or four points, or started with Reset and grown with
 * Include, and can be marked disabled by making Min larger than Max. Tests come in a closed form,
 * where touching counts, and an ExcludeEpsilon form that needs more than Epsilon of overlap.
 * GetRange2D flattens the box into a Range2D, either by dropping Z or by passing all eight corners
 * through a plane matrix.
 */
using System;

namespace ValleLia.Math
{
	[Serializable]
	public struct Range
	{
		/// <summary>
		/// Margin for the ExcludeEpsilon tests: with Max.X 5 and a point X of 4.9995, 5 - 0.001 =
		/// 4.999 is not above 4.9995, so the point does not count as inside.
		/// </summary>
		private const double Epsilon = 0.001f;

		public PointF Min;
		public PointF Max;

		#region public Range(PointF point1, PointF point2, PointF point3, PointF point4)
		/// <summary>
		/// Sorts the first two points per axis so Min never exceeds Max, then widens with points 3
		/// and 4; the else-if is enough for them because a value above Max cannot also be below
		/// Min.
		/// </summary>
		public Range(PointF point1,PointF point2,PointF point3,PointF point4)
		{
			float point_X = point1.X;
			float x = point2.X;
			if (point_X < x)
			{
				Min.X = point_X;
				Max.X = x;
			}
			else
			{
				Min.X = x;
				Max.X = point_X;
			}
			float point_Y = point1.Y;
			float y = point2.Y;
			if (point_Y < y)
			{
				Min.Y = point_Y;
				Max.Y = y;
			}
			else
			{
				Min.Y = y;
				Max.Y = point_Y;
			}
			float point_Z = point1.Z;
			float z = point2.Z;
			if (point_Z < z)
			{
				Min.Z = point_Z;
				Max.Z = z;
			}
			else
			{
				Min.Z = z;
				Max.Z = point_Z;
			}
			x = point3.X;
			if (x > Max.X)
			{
				Max.X = x;
			}
			else if (x < Min.X)
			{
				Min.X = x;
			}
			y = point3.Y;
			if (y > Max.Y)
			{
				Max.Y = y;
			}
			else if (y < Min.Y)
			{
				Min.Y = y;
			}
			z = point3.Z;
			if (z > Max.Z)
			{
				Max.Z = z;
			}
			else if (z < Min.Z)
			{
				Min.Z = z;
			}
			x = point4.X;
			if (x > Max.X)
			{
				Max.X = x;
			}
			else if (x < Min.X)
			{
				Min.X = x;
			}
			y = point4.Y;
			if (y > Max.Y)
			{
				Max.Y = y;
			}
			else if (y < Min.Y)
			{
				Min.Y = y;
			}
			z = point4.Z;
			if (z > Max.Z)
			{
				Max.Z = z;
			}
			else if (z < Min.Z)
			{
				Min.Z = z;
			}
		}
		#endregion

		#region	public Range(PointF point1, PointF point2)
		/// <summary>
		/// Builds the box spanned by two opposite corners given in any order; each axis is sorted
		/// on its own, so (3,0,5) and (1,2,4) give Min (1,0,4) and Max (3,2,5).
		/// </summary>
		public Range(PointF point1,PointF point2)
		{
			float x1 = point1.X;
			float x2 = point2.X;
			if (x1 < x2)
			{
				Min.X = x1;
				Max.X = x2;
			}
			else
			{
				Min.X = x2;
				Max.X = x1;
			}
			float y1 = point1.Y;
			float y2 = point2.Y;
			if (y1 < y2)
			{
				Min.Y = y1;
				Max.Y = y2;
			}
			else
			{
				Min.Y = y2;
				Max.Y = y1;
			}
			float z1 = point1.Z;
			float z2 = point2.Z;
			if (z1 < z2)
			{
				Min.Z = z1;
				Max.Z = z2;
			}
			else
			{
				Min.Z = z2;
				Max.Z = z1;
			}
		}
		#endregion	

		#region public bool IsEmpty
		/// <summary>
		/// True when both corners are the same point, as right after Reset.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return Min == Max;
			}
		}
		#endregion

		#region public bool Disabled
		/// <summary>
		/// True when any axis has Min above Max, the state SetDisabled writes; boxes from the
		/// constructors, Reset or Include on a valid box never get here.
		/// </summary>
		public bool Disabled
		{
			get
			{
				if (Min.X > Max.X || Min.Y > Max.Y || Min.Z > Max.Z)
				{
					return true;
				}
				return false;
			}
		}
		#endregion

		#region public PointF Center
		public PointF Center
		{
			get
			{
				return (Min + Max) * 0.5f;
			}
		}        
		#endregion

		#region public float Radius
		/// <summary>
		/// Half of the distance between the corners: Min (0,0,0) and Max (2,2,1) give a diagonal of
		/// 3 and a radius of 1.5.
		/// </summary>
		public float Radius
		{
			get
			{
				return (Min-Max).Length()*0.5f;
			}
		}
		#endregion
    
		#region public void Reset(PointF point)
		/// <summary>
		/// Collapses the box to one point; start here before growing it point by point with
		/// Include.
		/// </summary>
		public void Reset(PointF point)
		{
			Min=point;
			Max=point;
		}
		#endregion

		#region public void SetDisabled()
		/// <summary>
		/// Min 0 and Max -1 on every axis makes Disabled true and IsEmpty false.
		/// </summary>
		public void SetDisabled()
		{
			Min.X = 0f;
			Min.Y = 0f;
			Min.Z = 0f;
			Max.X = -1f;
			Max.Y = -1f;
			Max.Z = -1f;
		}
		#endregion

		#region public void Include(Range range)
		/// <summary>
		/// Grows this box to also cover the given one, taking the larger Max and smaller Min per
		/// axis.
		/// </summary>
		public void Include(Range range)
		{
			double current = Max.X;
			if (current < range.Max.X)
			{
				Max.X = range.Max.X;
			}
			current = Max.Y;
			if (current < range.Max.Y)
			{
				Max.Y = range.Max.Y;
			}
			current = Max.Z;
			if (current < range.Max.Z)
			{
				Max.Z = range.Max.Z;
			}
			current = Min.X;
			if (current > range.Min.X)
			{
				Min.X = range.Min.X;
			}
			current = Min.Y;
			if (current > range.Min.Y)
			{
				Min.Y = range.Min.Y;
			}
			current = Min.Z;
			if (current > range.Min.Z)
			{
				Min.Z = range.Min.Z;
			}
		}
		#endregion

		#region public void Include(PointF point)
		/// <summary>
		/// Widens only the bound the point lies past on each axis; the else-if is enough only while
		/// Min is not above Max.
		/// </summary>
		public void Include(PointF point)
		{
			float point_X = point.X;
			if (Max.X < point_X)
			{
				Max.X = point_X;
			}
			else if (Min.X > point_X)
			{
				Min.X = point_X;
			}
			float point_Y = point.Y;
			if (Max.Y < point_Y)
			{
				Max.Y = point_Y;
			}
			else if (Min.Y > point_Y)
			{
				Min.Y = point_Y;
			}
			float point_Z = point.Z;
			if (Max.Z < point_Z)
			{
				Max.Z = point_Z;
			}
			else if (Min.Z > point_Z)
			{
				Min.Z = point_Z;
			}
		}
		#endregion

		#region 点との交差
		#region public bool Intersects(PointF point)
		/// <summary>
		/// Closed test, so a point lying on a face, edge or corner counts as inside.
		/// </summary>
		public bool Intersects(PointF point)
		{
			if (Min.X <= point.X && Min.Y <= point.Y && Min.Z <= point.Z && Max.X >= point.X && Max.Y >= point.Y && Max.Z >= point.Z)
			{
				return true;
			}
			return false;
		}
		#endregion
		#endregion

		#region 範囲との交差
		#region public bool Intersects(Range range)
		/// <summary>
		/// Two boxes intersect when their closed intervals overlap on all three axes; boxes that
		/// only share a face, such as Max.X 5 against Min.X 5, still count.
		/// </summary>
		public bool Intersects(Range range)
		{
			if (Min.X <= range.Max.X && Min.Y <= range.Max.Y && Min.Z <= range.Max.Z && Max.X >= range.Min.X && Max.Y >= range.Min.Y && Max.Z >= range.Min.Z)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region public bool IntersectsXY(Range range)
		/// <summary>
		/// Same closed test as Intersects with Z ignored.
		/// </summary>
		public bool IntersectsXY(Range range)
		{
			if (Min.X <= range.Max.X && Min.Y <= range.Max.Y && Max.X >= range.Min.X && Max.Y >= range.Min.Y)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region public bool Overlap(Range range,bool onlyIn2D)
		/// <summary>
		/// Returns false as soon as one of the listed separating conditions holds; with onlyIn2D
		/// only X and Y are tested.
		/// </summary>
		public bool Overlap(Range range,bool onlyIn2D)
		{
			if (onlyIn2D)
			{
				if (Min.X > range.Max.X || Min.Y > range.Max.Y || Max.X < range.Min.X || Max.Y < range.Min.Y)
				{
					return false;
				}
			}
			else if (Min.X > range.Max.X || Min.Y > range.Max.Y || Min.Z > range.Max.Z || Max.X < range.Min.X || Max.Y < range.Min.Y)
			{
				return false;
			}
			return true;
		}
		#endregion
		#endregion

		#region 範囲との交差（微少マージン）
		#region public bool IntersectsExcludeEpsilon(PointF point)
		/// <summary>
		/// Point must lie more than Epsilon inside every face, so points on or near the surface are
		/// rejected.
		/// </summary>
		public bool IntersectsExcludeEpsilon(PointF point)
		{
			if (Min.X + Epsilon < point.X && Min.Y + Epsilon < point.Y && Min.Z + Epsilon < point.Z && Max.X - Epsilon > point.X && Max.Y - Epsilon > point.Y && Max.Z - Epsilon > point.Z)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region public bool IntersectsExcludeEpsilon(Range range)
		/// <summary>
		/// Boxes must overlap by more than Epsilon on each axis, so boxes that merely touch do not
		/// count.
		/// </summary>
		public bool IntersectsExcludeEpsilon(Range range)
		{
			if (Min.X + Epsilon < range.Max.X && Min.Y + Epsilon < range.Max.Y && Min.Z + Epsilon < range.Max.Z && Max.X - Epsilon > range.Min.X && Max.Y - Epsilon > range.Min.Y && Max.Z - Epsilon > range.Min.Z)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region public bool IntersectsXYExcludeEpsilon(Range range)
		public bool IntersectsXYExcludeEpsilon(Range range)
		{
			if (Min.X + Epsilon < range.Max.X && Min.Y + Epsilon < range.Max.Y && Max.X - Epsilon > range.Min.X && Max.Y - Epsilon > range.Min.Y)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region public bool OverlapExcludeEpsilon(Range range)
		public bool OverlapExcludeEpsilon(Range range)
		{
			if (Min.X + Epsilon < range.Max.X && Min.Y + Epsilon < range.Max.Y && Min.Z + Epsilon < range.Max.Z && Max.X - Epsilon > range.Min.X && Max.Y - Epsilon > range.Min.Y)
			{
				return true;
			}
			return false;
		}
		#endregion
		#endregion

        #region 点に覆うか否か
		#region public bool OverlapTo(PointF point)
		/// <summary>
		/// Point must be within the X and Y bounds and not above Max.Z; there is no lower Z bound
		/// here, so a point below the box still counts.
		/// </summary>
		public bool OverlapTo(PointF point)
		{
			if (Min.X <= point.X && Min.Y <= point.Y && Max.X >= point.X && Max.Y >= point.Y && Max.Z >= point.Z)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region public bool OverlapToExcludeEpsilon(PointF point)
		public bool OverlapToExcludeEpsilon(PointF point)
		{
			if (Min.X + Epsilon < point.X && Min.Y + Epsilon < point.Y && Max.X - Epsilon > point.X && Max.Y - Epsilon > point.Y && Max.Z - Epsilon > point.Z)
			{
				return true;
			}
			return false;
		}   
		#endregion
		#endregion

		#region XY平面への投影した範囲を返す
		#region public Range2D GetRange2D(PointF normal, PointF vector)
		/// <summary>
		/// Every one of the eight corners is transformed by the matrix Matrix.ToPlane builds from
		/// normal and vector, and the X and Y of the results are bounded; the transformed Z is
		/// dropped.
		/// </summary>
		public Range2D GetRange2D(PointF normal, PointF vector)
		{
			Matrix matrix = Matrix.ToPlane(normal, vector);
			PointF point = Min * matrix;
			// Seeded from the Min corner so that the later Include calls grow from a real point
			// rather than a default rectangle.
			Range2D ret = new Range2D(point.X, point.Y, point.X, point.Y);

			PointF corner;
			corner.X = Max.X;
			corner.Y = Min.Y;
			corner.Z = Min.Z;
			ret.Include(corner * matrix);

			corner.X = Min.X;
			corner.Y = Max.Y;
			corner.Z = Min.Z;
			ret.Include(corner * matrix);

			corner.X = Min.X;
			corner.Y = Min.Y;
			corner.Z = Max.Z;
			ret.Include(corner * matrix);

			corner.X = Max.X;
			corner.Y = Max.Y;
			corner.Z = Min.Z;
			ret.Include(corner * matrix);

			corner.X = Max.X;
			corner.Y = Min.Y;
			corner.Z = Max.Z;
			ret.Include(corner * matrix);

			corner.X = Min.X;
			corner.Y = Max.Y;
			corner.Z = Max.Z;
			ret.Include(corner * matrix);

			ret.Include(Max * matrix);
			return ret;
		}
		#endregion

		#region public Range2D GetRange2D()
		/// <summary>
		/// Drops Z and keeps the X and Y bounds as they are.
		/// </summary>
		public Range2D GetRange2D()
		{
			Range2D ret = new Range2D(Min.X, Min.Y, Max.X, Max.Y);
			return ret;
		}
		#endregion
		#endregion

        #region public void Move(PointF vector)
        /// <summary>
        /// Shifts both corners by the same vector, so size, Radius and the disabled state do not
        /// change.
        /// </summary>
        public void Move(PointF vector)
        {
            Min+=vector;
            Max+=vector;
        }
        #endregion
    }
}
