/*
 * Keeps an axis-aligned 2D rectangle as Min and Max corners, grows it by Include and tests it for
 * overlap with points and other rectangles. Both Include overloads check every side separately, so
 * they work from the zero-size start that RangeF.GetRange2D uses. GetMinIndex and GetMaxIndex map
 * the corners to integer cell indexes on a grid with the given pitch.
 */
using System;
using System.Drawing;

namespace ValleLia.Math
{
	[Serializable()]
    public struct RangeF2D
    {
        public System.Drawing.PointF Min;
        public System.Drawing.PointF Max;

        /// <summary>
        /// Corners are stored as given without reordering, so callers must pass minX &lt;= maxX and
        /// minY &lt;= maxY.
        /// </summary>
        public RangeF2D(float minX, float minY, float maxX, float maxY)
        {
            this.Min.X = minX;
            this.Min.Y = minY;
            this.Max.X = maxX;
            this.Max.Y = maxY;
        }

        public bool IsEmpty
        {
            get
            {
                // True when the rectangle has collapsed to a single point.
                return (this.Min == this.Max);
            }
        }

        /// <summary>
        /// 指定した範囲を 含む範囲によって、自身のサイズを広げます。
        /// </summary>
        /// <param name="range">自身にマージする範囲。</param>
        public void Include(RangeF2D range)
        {
            // Each bound moves independently, giving the union bounding rectangle.
            if (this.Max.X < range.Max.X)
            {
                this.Max.X = range.Max.X;
            }
            if (this.Max.Y < range.Max.Y)
            {
                this.Max.Y = range.Max.Y;
            }
            if (this.Min.X > range.Min.X)
            {
                this.Min.X = range.Min.X;
            }
            if (this.Min.Y > range.Min.Y)
            {
                this.Min.Y = range.Min.Y;
            }
        }

        /// <summary>
        /// 指定した点を含む範囲によって、自身のサイズを広げます。
        /// </summary>
        /// <param name="point">自身にマージする２次元座標。</param>
        public void Include(PointF point)
        {
            float x = point.X;
            float y = point.Y;
            if (this.Min.X > x)
            {
                this.Min.X = x;
            }
            if (this.Min.Y > y)
            {
                this.Min.Y = y;
            }
            if (this.Max.X < x)
            {
                this.Max.X = x;
            }
            if (this.Max.Y < y)
            {
                this.Max.Y = y;
            }
        }

        /// <summary>
        /// 指定した範囲と，自分自身が交差するかを判定し結果を返します。
        /// </summary>
        /// <param name="range">交差を判定する範囲。</param>
        /// <returns>範囲が交差するばあいは，true。それ以外は false。</returns>
        public bool Intersects(RangeF2D range)
        {
            // Touching edges count as intersecting.
            return !(this.Min.X > range.Max.X || this.Min.Y > range.Max.Y || this.Max.X < range.Min.X || this.Max.Y < range.Min.Y);
        }

        /// <summary>
        /// 指定した点と，自分自身が交差するかを判定し結果を返します。
        /// </summary>
        /// <param name="point">交差を判定する点。</param>
        /// <returns>点が交差するばあいは，true。それ以外は false。</returns>
        public bool Intersects(PointF point)
        {
            float x = point.X;
            float y = point.Y;
            // A point lying on an edge counts as inside.
            return !(this.Min.X > x || this.Min.Y > y || this.Max.X < x || this.Max.Y < y);
        }

        /// <summary>
        /// 指定した間隔ごとに最小値を取得します。
        /// </summary>
        /// <param name="pitch">計算間隔</param>
        /// <returns>間隔ごとの最小値</returns>
        public System.Drawing.Point GetMinIndex(float pitch)
        {
            System.Drawing.Point point = new System.Drawing.Point();

            // Casting to int truncates toward zero, and the step below turns that into the cell
            // just under Min. With pitch 2, Min.X 5 gives 2; 4 gives 2 then 1; -3 gives -1 then
            // -2; -4 gives -2 then -3.
            point.X = (int)((double)this.Min.X / (double)pitch);
            point.Y = (int)((double)this.Min.Y / (double)pitch);

            // The exact-multiple test compares the rebuilt product with Min, so a bound sitting on
            // a grid line also moves down one cell.
            if (0.0 > this.Min.X || ((double)(float)point.X * (double)pitch) == this.Min.X)
            {
                point.X -= 1;
            }

            if (0.0 > this.Min.Y || ((double)(float)point.Y * (double)pitch) == this.Min.Y)
            {
                point.Y -= 1;
            }

            return point;
        }

        /// <summary>
        /// 指定した間隔ごとに最大値を取得します。
        /// </summary>
        /// <param name="pitch">計算間隔</param>
        /// <returns>間隔ごとの最大値</returns>
        public System.Drawing.Point GetMaxIndex(float pitch)
        {
            System.Drawing.Point point = new System.Drawing.Point();

            // Truncation is kept for non-negative Max, so with pitch 2 both 4 and 5 give 2.
            point.X = (int)((double)this.Max.X / (double)pitch);
            point.Y = (int)((double)this.Max.Y / (double)pitch);

            // For a negative Max that is not a multiple of pitch, truncation rounded up, so one is
            // taken away: -3 gives -1 then -2, while -4 stays at -2.
            if (0.0 > this.Max.X)
            {
                if (((double)(float)point.X * (double)pitch) != this.Max.X)
                {
                    point.X -= 1;
                }
            }

            if (0.0 > this.Max.Y)
            {
                if (((double)(float)point.Y * (double)pitch) != this.Max.Y)
                {
                    point.Y -= 1;
                }
            }

            return point;
        }
    }
}
