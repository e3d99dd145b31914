/*
 * Keeps an axis-aligned 3D box as a lower corner Min and an upper corner Max. The box is built
 * from two or four points or grown by Include, then queried for containment and overlap. Validity
 * rests on Min not exceeding Max on any axis; SetDisabled breaks that on purpose and Disabled
 * detects it. The ExcludeEpsilon variants repeat the plain tests with the box shrunk by Epsilon
 * and with strict comparisons, so mere contact does not count. GetRange2D hands results to
 * RangeF2D, either by dropping Z or by transforming all eight corners and bounding them.
 */
using System;
using System.Drawing;

namespace ValleLia.Math
{
	[Serializable]
    public struct RangeF
    {
        /// <summary>
        /// Margin used by the ExcludeEpsilon tests; it is compared as a double against float
        /// coordinates.
        /// </summary>
        private const double Epsilon = 0.001f;

        /// <summary>
        /// Lower corner: each axis holds the smallest coordinate seen, independent of the other
        /// axes, so Min need not be one of the input points.
        /// </summary>
        public PointF Min;
        /// <summary>
        /// Upper corner, the per-axis largest coordinate; a valid range keeps Max &gt;= Min on
        /// every axis.
        /// </summary>
        public PointF Max;

        /// <summary>
        /// Bounding box of four points: the first two are ordered per axis, then the third and
        /// fourth only widen a side. For X values 3, 1, 5, -2 the steps give 1..3, then 1..5, then
        /// -2..5.
        /// </summary>
        public RangeF(PointF point1, PointF point2, PointF point3, PointF point4)
        {
            float x1, x2, y1, y2, z1, z2;
            float x3, y3, z3, x4, y4, z4;

            if (((double)(x1 = point1.X)) < (double)(x2 = point2.X))
            {
                this.Min.X = x1;
                this.Max.X = x2;
            }
            else
            {
                this.Min.X = x2;
                this.Max.X = x1;
            }
            if (((double)(y1 = point1.Y)) < (double)(y2 = point2.Y))
            {
                this.Min.Y = y1;
                this.Max.Y = y2;
            }
            else
            {
                this.Min.Y = y2;
                this.Max.Y = y1;
            }
            if (((double)(z1 = point1.Z)) < (double)(z2 = point2.Z))
            {
                this.Min.Z = z1;
                this.Max.Z = z2;
            }
            else
            {
                this.Min.Z = z2;
                this.Max.Z = z1;
            }
            // The else-if is enough because Min <= Max already holds here, so a coordinate cannot
            // be both above Max and below Min.
            x3 = point3.X;
            if (((double)this.Max.X) < (double)x3)
            {
                this.Max.X = x3;
            }
            else if (((double)this.Min.X) > (double)x3)
            {
                this.Min.X = x3;
            }
            y3 = point3.Y;
            if (((double)this.Max.Y) < (double)y3)
            {
                this.Max.Y = y3;
            }
            else if (((double)this.Min.Y) > (double)y3)
            {
                this.Min.Y = y3;
            }
            z3 = point3.Z;
            if (((double)this.Max.Z) < (double)z3)
            {
                this.Max.Z = z3;
            }
            else if (((double)this.Min.Z) > (double)z3)
            {
                this.Min.Z = z3;
            }
            x4 = point4.X;
            if (((double)this.Max.X) < (double)x4)
            {
                this.Max.X = x4;
            }
            else if (((double)this.Min.X) > (double)x4)
            {
                this.Min.X = x4;
            }
            y4 = point4.Y;
            if (((double)this.Max.Y) < (double)y4)
            {
                this.Max.Y = y4;
            }
            else if (((double)this.Min.Y) > (double)y4)
            {
                this.Min.Y = y4;
            }
            z4 = point4.Z;
            if (((double)this.Max.Z) < (double)z4)
            {
                this.Max.Z = z4;
            }
            else if (((double)this.Min.Z) > (double)z4)
            {
                this.Min.Z = z4;
            }
        }

        /// <summary>
        /// Box spanned by two opposite corners given in any order; on equal coordinates the else
        /// branch takes point2 for both bounds, which is the same value.
        /// </summary>
        public RangeF(PointF point1, PointF point2)
        {
            float x1, x2, y1, y2, z1, z2;

            if (((double)(x1 = point1.X)) < (double)(x2 = point2.X))
            {
                this.Min.X = x1;
                this.Max.X = x2;
            }
            else
            {
                this.Min.X = x2;
                this.Max.X = x1;
            }
            if (((double)(y1 = point1.Y)) < (double)(y2 = point2.Y))
            {
                this.Min.Y = y1;
                this.Max.Y = y2;
            }
            else
            {
                this.Min.Y = y2;
                this.Max.Y = y1;
            }
            if (((double)(z1 = point1.Z)) < (double)(z2 = point2.Z))
            {
                this.Min.Z = z1;
                this.Max.Z = z2;
            }
            else
            {
                this.Min.Z = z2;
                this.Max.Z = z1;
            }
        }

        public bool IsEmpty
        {
            get
            {
                // True when the box has collapsed to a single point, as right after Reset.
                return (this.Min == this.Max);
            }
        }

        public bool Disabled
        {
            get
            {
                // True when any axis has Min above Max, which is the state SetDisabled produces.
                return ((((double)this.Min.X) > ((double)this.Max.X)) || ((((double)this.Min.Y) > ((double)this.Max.Y)) || (((double)this.Min.Z) > ((double)this.Max.Z))));
            }
        }

        public PointF Center
        {
            get
            {
                // Midpoint of the two corners; for 0..2 on each axis it is (1,1,1).
                return ((this.Min + this.Max) * 0.5f);
            }
        }

        public float Radius
        {
            get
            {
                // The sign of the diagonal does not matter because only its length is used. For a
                // 0..2 cube the length is sqrt(12), about 3.46, giving a radius of about 1.73, the
                // sphere around Center through every corner.
                PointF diagonal = this.Min - this.Max;
                return (diagonal.Length() * 0.5f);
            }
        }

        public void Reset(PointF point)
        {
            // Collapses the box onto the point, so later Include calls grow it from a valid Min <=
            // Max state.
            this.Max = this.Min = point;
        }

        public void SetDisabled()
        {
            // Min 0 and Max -1 put Min above Max on every axis, so Disabled reports true.
            this.Min.X = this.Min.Y = this.Min.Z = 0.0f;
            this.Max.X = this.Max.Y = this.Max.Z = -1.0f;
        }

        /// <summary>
        /// 指定した範囲を 含む範囲によって、自身のサイズを広げます。
        /// </summary>
        /// <param name="range">自身にマージする範囲。</param>
        public void Include(RangeF range)
        {
            // Each of the six bounds grows independently, giving the union bounding box; for X
            // ranges 0..4 and 2..7 the result is 0..7.
            float maxX, maxY, maxZ, minX, minY, minZ;
            maxX = range.Max.X;
            if (((double)this.Max.X) < ((double)maxX))
            {
                this.Max.X = maxX;
            }
            maxY = range.Max.Y;
            if (((double)this.Max.Y) < ((double)maxY))
            {
                this.Max.Y = maxY;
            }
            maxZ = range.Max.Z;
            if (((double)this.Max.Z) < ((double)maxZ))
            {
                this.Max.Z = maxZ;
            }
            minX = range.Min.X;
            if (((double)this.Min.X) > ((double)minX))
            {
                this.Min.X = minX;
            }
            minY = range.Min.Y;
            if (((double)this.Min.Y) > ((double)minY))
            {
                this.Min.Y = minY;
            }
            // Returning early when Z needs no change has the same effect as the guarded
            // assignments above.
            minZ = range.Min.Z;
            if (((double)this.Min.Z) <= ((double)minZ))
            {
                return;
            }
            this.Min.Z = minZ;
        }

        /// <summary>
        /// 指定した点を含む範囲によって、自身のサイズを広げます。
        /// </summary>
        /// <param name="point">自身にマージする３次元座標。</param>
        public void Include(PointF point)
        {
            // Relies on Min <= Max: with that, a coordinate beyond Max cannot also lie below Min,
            // so the else-if checks just one side per axis.
            float x, y, z;
            x = point.X;
            if (((double)this.Max.X) < ((double)x))
            {
                this.Max.X = x;
            }
            else if (((double)this.Min.X) > ((double)x))
            {
                this.Min.X = x;
            }
            y = point.Y;
            if (((double)this.Max.Y) < ((double)y))
            {
                this.Max.Y = y;
            }
            else if (((double)this.Min.Y) > ((double)y))
            {
                this.Min.Y = y;
            }
            z = point.Z;
            if (((double)this.Max.Z) < ((double)z))
            {
                this.Max.Z = z;
            }
            else if (((double)this.Min.Z) > ((double)z))
            {
                this.Min.Z = z;
            }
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
            float z = point.Z;
            // Boundaries are inclusive, so a point lying exactly on a face counts as inside.
            return !(this.Min.X > x || this.Min.Y > y || this.Min.Z > z ||
                this.Max.X < x || this.Max.Y < y || this.Max.Z < z);
        }

        /// <summary>
        /// 指定した範囲と，自分自身が交差するかを判定し結果を返します。
        /// </summary>
        /// <param name="range">交差を判定する範囲。</param>
        /// <returns>範囲が交差するばあいは，true。それ以外は false。</returns>
        public bool Intersects(RangeF range)
        {
            // The boxes miss only if one lies wholly past the other on some axis; touching faces
            // count as intersecting.
            return !(this.Min.X > range.Max.X || this.Min.Y > range.Max.Y || this.Min.Z > range.Max.Z ||
                this.Max.X < range.Min.X || this.Max.Y < range.Min.Y || this.Max.Z < range.Min.Z);
        }

        /// <summary>
        /// 指定した範囲とXY平面での交差を判定し結果を返します。
        /// </summary>
        /// <param name="range">交差を判定する範囲。</param>
        /// <returns>範囲が交差するばあいは，true。それ以外は false。</returns>
        public bool IntersectsXY(RangeF range)
        {
            // Same test with Z ignored, so boxes at different heights still intersect when their
            // footprints overlap.
            return !(this.Min.X > range.Max.X || this.Min.Y > range.Max.Y ||
                this.Max.X < range.Min.X || this.Max.Y < range.Min.Y);
        }

        public bool Overlap(RangeF range, bool onlyIn2D)
        {
            // With onlyIn2D the result equals IntersectsXY; otherwise a Z check is added that
            // rejects only when this box starts above the top of range.
            if (onlyIn2D)
            {
                return !(this.Min.X > range.Max.X || this.Min.Y > range.Max.Y ||
                    this.Max.X < range.Min.X || this.Max.Y < range.Min.Y);
            }
            return !(this.Min.X > range.Max.X || this.Min.Y > range.Max.Y || this.Min.Z > range.Max.Z ||
                this.Max.X < range.Min.X || this.Max.Y < range.Min.Y);
        }

        public bool IntersectsExcludeEpsilon(PointF point)
        {
            float x = point.X;
            float y = point.Y;
            float z = point.Z;
            // Shrinks this box by Epsilon on each side and uses strict comparisons. With X from 0
            // to 10, a point at 9.9995 fails because 10 - 0.001 = 9.999 <= 9.9995, and a point at
            // 0.0005 fails the same way at the low side.
            return !(this.Min.X + Epsilon >= x || this.Min.Y + Epsilon >= y || this.Min.Z + Epsilon >= z ||
                this.Max.X - Epsilon <= x || this.Max.Y - Epsilon <= y || this.Max.Z - Epsilon <= z);
        }

        public bool IntersectsExcludeEpsilon(RangeF range)
        {
            // Boxes that only touch, or overlap by Epsilon or less on any axis, are reported as
            // not intersecting.
            return !(this.Min.X + Epsilon >= range.Max.X || this.Min.Y + Epsilon >= range.Max.Y || this.Min.Z + Epsilon >= range.Max.Z ||
                this.Max.X - Epsilon <= range.Min.X || this.Max.Y - Epsilon <= range.Min.Y || this.Max.Z - Epsilon <= range.Min.Z);
        }

        public bool IntersectsXYExcludeEpsilon(RangeF range)
        {
            // XY-only form of the epsilon test, ignoring Z as IntersectsXY does.
            return !(this.Min.X + Epsilon >= range.Max.X || this.Min.Y + Epsilon >= range.Max.Y ||
                this.Max.X - Epsilon <= range.Min.X || this.Max.Y - Epsilon <= range.Min.Y);
        }

        public bool OverlapExcludeEpsilon(RangeF range)
        {
            // Epsilon form of the three-dimensional Overlap branch, with the same one-sided Z
            // check.
            return !(this.Min.X + Epsilon >= range.Max.X || this.Min.Y + Epsilon >= range.Max.Y || this.Min.Z + Epsilon >= range.Max.Z ||
                this.Max.X - Epsilon <= range.Min.X || this.Max.Y - Epsilon <= range.Min.Y);
        }

        public bool OverlapTo(PointF point)
        {
            float x = point.X;
            float y = point.Y;
            // True when the point lies within the XY footprint, edges included, and not above
            // Max.Z; Min.Z is not checked, so a point below the box inside that footprint also
            // passes.
            return !(this.Min.X > x || this.Min.Y > y ||
                this.Max.X < x || this.Max.Y < y || this.Max.Z < point.Z);
        }

        public bool OverlapToExcludeEpsilon(PointF point)
        {
            float x = point.X;
            float y = point.Y;
            // Strict, epsilon-shrunk form of OverlapTo: the point must lie inside the footprint by
            // more than Epsilon and below Max.Z - Epsilon.
            return !(this.Min.X + Epsilon >= x || this.Min.Y + Epsilon >= y ||
                this.Max.X - Epsilon <= x || this.Max.Y - Epsilon <= y || this.Max.Z - Epsilon <= point.Z);
        }

        public RangeF2D GetRange2D(PointF normal, PointF vector)
        {
            // All eight corners go through the matrix built from normal and vector, because after
            // a change of frame any corner can become the extreme in X or Y.
            Matrix matrix = Matrix.ToPlane((Point)normal, (Point)vector);
            PointF minCorner = this.Min * matrix;
            PointF corner1 = new PointF(this.Max.X, this.Min.Y, this.Min.Z) * matrix;
            PointF corner2 = new PointF(this.Min.X, this.Max.Y, this.Min.Z) * matrix;
            PointF corner3 = new PointF(this.Min.X, this.Min.Y, this.Max.Z) * matrix;
            PointF corner4 = new PointF(this.Max.X, this.Max.Y, this.Min.Z) * matrix;
            PointF corner5 = new PointF(this.Max.X, this.Min.Y, this.Max.Z) * matrix;
            PointF corner6 = new PointF(this.Min.X, this.Max.Y, this.Max.Z) * matrix;
            PointF maxCorner = this.Max * matrix;

            // Starts from the transformed Min corner as a zero-size range and widens it with the
            // other seven corners; RangeF2D keeps only their X and Y.
            RangeF2D range = new RangeF2D(minCorner.X, minCorner.Y, minCorner.X, minCorner.Y);
            range.Include(corner1);
            range.Include(corner2);
            range.Include(corner3);
            range.Include(corner4);
            range.Include(corner5);
            range.Include(corner6);
            range.Include(maxCorner);
            return range;
        }

        public RangeF2D GetRange2D()
        {
            // Drops Z and keeps the XY footprint unchanged.
            return new RangeF2D(this.Min.X, this.Min.Y, this.Max.X, this.Max.Y);
        }

        public void Move(PointF vector)
        {
            // Shifts both corners by the same vector, so size and validity are unchanged.
            this.Min += vector;
            this.Max += vector;
        }
    }
}
