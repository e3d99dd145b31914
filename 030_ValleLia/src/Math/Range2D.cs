/*
 * Keeps an axis-aligned rectangle as Min and Max corners, grows it to cover points or other
 * rectangles, and tests overlap with closed bounds. GetMinIndex and GetMaxIndex turn the rectangle
 * into cell indices on a square grid whose cell size is pitch.
 */
using System;

namespace ValleLia.Math
{
	[Serializable]
	public struct Range2D
	{
		public System.Drawing.PointF Min;
		public System.Drawing.PointF Max;

		#region public Range2D(float minX, float minY, float maxX, float maxY)
		/// <summary>
		/// Chaining to this() assigns every field first, which a struct constructor needs before it
		/// may set members of Min and Max one by one.
		/// </summary>
		public Range2D(float minX, float minY, float maxX, float maxY) : this()
		{
			Min.X = minX;
			Min.Y = minY;
			Max.X = maxX;
			Max.Y = maxY;
		}
		#endregion

		#region public bool IsEmpty
		public bool IsEmpty
		{
			get
			{
				return Min == Max;
			}
		}
		#endregion

		#region public void Include(Range2D range)
		public void Include(Range2D range)
		{
			double maxX = Max.X;
			if (maxX < range.Max.X)
			{
				Max.X = range.Max.X;
			}
			double maxY = Max.Y;
			if (maxY < range.Max.Y)
			{
				Max.Y = range.Max.Y;
			}
			double minX = Min.X;
			if (minX > range.Min.X)
			{
				Min.X = range.Min.X;
			}
			double  minY = Min.Y;
			if (minY > range.Min.Y)
			{
				Min.Y = range.Min.Y;
			}
		}

		#endregion

		#region public void Include(PointF point)
		/// <summary>
		/// Compares each bound on its own without else-if, so a point below Min and above Max on
		/// the same axis still moves both.
		/// </summary>
		public void Include(PointF point)
		{
			float point_X = point.X;
			if (Min.X > point_X)
			{
				Min.X = point_X;
			}
			float point_Y = point.Y;
			if (Min.Y > point_Y)
			{
				Min.Y = point_Y;
			}
			point_X = point.X;
			if (Max.X < point_X)
			{
				Max.X =point_X;
			}
			point_Y = point.Y;
			if (Max.Y < point_Y)
			{
				Max.Y = point_Y;
			}
		}
		#endregion

		#region public bool Intersects(Range2D range)
		/// <summary>
		/// Closed test written as nested checks; rectangles that share only an edge still
		/// intersect.
		/// </summary>
		public bool Intersects(Range2D range)
		{
			double minX = Min.X;
			if (minX <= range.Max.X)
			{
				double minY = Min.Y;
				if (minY <= range.Max.Y)
				{
					double maxX = Max.X;
					if (maxX >= range.Min.X)
					{
						double maxY = Max.Y;
						if (maxY >= range.Min.Y)
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		#endregion

		#region public bool Intersects(PointF point)
		public bool Intersects(PointF point)
		{
			if (Min.X <= point.X && Min.Y <= point.Y && Max.X >= point.X && Max.Y >= point.Y)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region public Point GetMinIndex(float pitch)
		/// <summary>
		/// Gives floor(Min / pitch), one lower again when Min lies exactly on a grid line: with
		/// pitch 10, Min.X 25 gives 2, 20 gives 1, -5 gives -1 and 0 gives -1.
		/// </summary>
		public System.Drawing.Point GetMinIndex(float pitch)
		{
			System.Drawing.Point ret=new System.Drawing.Point();
			ret.X = (int)((double)Min.X / pitch);
			ret.Y = (int)((double)Min.Y / pitch);
			if (Min.X < 0f || (double)ret.X * pitch == Min.X)
			{
				ret.X = ret.X - 1;
			}
			if (Min.Y < 0f || (double)ret.Y * pitch == Min.Y)
			{
				ret.Y = ret.Y - 1;
			}
			return ret;
		}
		#endregion

		#region public Point GetMaxIndex(float pitch)
		/// <summary>
		/// Gives floor(Max / pitch); truncation toward zero already floors non-negative values, and
		/// the step down fixes only negative values off the grid: with pitch 10, Max.X 25 gives 2,
		/// -5 gives -1 and -20 stays -2.
		/// </summary>
		public System.Drawing.Point GetMaxIndex(float pitch)
		{
			System.Drawing.Point ret=new System.Drawing.Point();
			ret.X = (int)((double)Max.X / pitch);
			ret.Y = (int)((double)Max.Y / pitch);
			if (Max.X < 0f && (double)ret.X * pitch != Max.X)
			{
				ret.X = ret.X - 1;
			}
			if (Max.Y < 0f && (double)ret.Y * pitch != Max.Y)
			{
				ret.Y = ret.Y - 1;
			}
			return ret;
		}
		#endregion
	}
}
