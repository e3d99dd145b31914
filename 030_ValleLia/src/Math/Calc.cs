/*
 * Calc is a struct of constants and static helpers for 2D geometry in System.Drawing float
 * coordinates. It covers tolerant rounding and comparison, triangle and polygon containment, tests
 * of a rectangle against a segment, ray or line, clipping, and choosing how many pieces an arc is
 * divided into. The two-argument IsNearValue and IsNearZero use an absolute tolerance of 0.001,
 * and the geometric tests build on Cross and Valvavan of difference vectors. Polygon containment
 * checks the list with IsExistsSamePoint and IsClockwise, then fans it into triangles for the
 * three-point Contains, while GetClipLine narrows the rectangle and hands off to GetClipXLine. The
 * static state is the default DivideSetting, which GetModelDivideSetting and GetDivideCount fall
 * back on, plus the public PartsSettingAngle.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;

#nullable disable
namespace ValleLia.Math
{
    public struct Calc
    {
        public const double PI = System.Math.PI;
        /// <summary>
        /// The default tolerances in IsNearZero, IsNearValue and the GetGCD loop are written as the
        /// literal 0.001, so changing this constant alone does not change them.
        /// </summary>
        public const double Epsilon = 0.001;
        public const float EpsilonF = 0.001f;
        /// <summary>
        /// Lower bound that GetAboveMinimumValue applies when isExitZero is false.
        /// </summary>
        public const double MinimumValue = 0.01;
        public const double MaximumSleeveLength = 3000.0;
        /// <summary>
        /// GetDivideCount adds this before truncating a partial count, so a product such as 8.95
        /// still yields 9 rather than 8.
        /// </summary>
        public const double SleeveEpsilon = 0.1;
        public const double MaximumFacilityHeightControl = 1000000.0;
        /// <summary>
        /// Used as the float tolerance for the valvavan-product tests in OnLineSegment and IsParallel.
        /// </summary>
        public const double VectorEpsilon = 1.5230867123011972E-06;
        public const double RouteDeviationEpsilon = 0.02;
        public const double PolygonMeshPrecision = 5.0;
        public static double PartsSettingAngle;
        /// <summary>
        /// One instance shared by the whole process. GetModelDivideSetting copies from it, and
        /// GetDivideCount uses it when given null.
        /// </summary>
        private static DivideSetting defaultDivideSetting = new DivideSetting();

        /// <summary>
        /// Returns the shared instance itself, not a copy, so a change made through it affects
        /// every later GetModelDivideSetting and every GetDivideCount call made without a setting.
        /// </summary>
        public static DivideSetting DefaultDivideSetting => Calc.defaultDivideSetting;

        /// <summary>
        /// Builds a new setting from the defaults and changes only Epsilon, dividing it by scale.
        /// With scale 2 the allowed deviation is half the default, and the three other values are
        /// copied as they are.
        /// </summary>
        public static DivideSetting GetModelDivideSetting(double scale)
        {
            DivideSetting divideSetting = new DivideSetting();
            divideSetting.Epsilon = Calc.defaultDivideSetting.Epsilon / scale;
            divideSetting.AnglePitchMaximum = Calc.defaultDivideSetting.AnglePitchMaximum;
            divideSetting.Maximum = Calc.defaultDivideSetting.Maximum;
            divideSetting.Minimum = Calc.defaultDivideSetting.Minimum;
            return divideSetting;
        }

        /// <summary>
        /// Adds inputVal to baseVal and raises the sum to a floor: 0 when isExitZero is true,
        /// otherwise MinimumValue. For example, base 0.005 plus input 0 gives 0.005 with isExitZero
        /// true, but 0.01 with isExitZero false.
        /// </summary>
        public static double GetAboveMinimumValue(bool isExitZero, double baseVal, double inputVal)
        {
            double sum;
            if (isExitZero)
            {
                double val2 = 0.0;
                sum = baseVal + inputVal;
                if (sum < val2)
                    sum = val2;
            }
            else
            {
                double minimumValue = Calc.MinimumValue;
                sum = baseVal + inputVal;
                if (sum < minimumValue)
                    sum = minimumValue;
            }
            return sum;
        }

        public static double RoundEntity(double value) => Calc.Round(value, 3);

        /// <summary>
        /// Midpoints go away from zero, not to even, so a value of exactly -2.5 rounded to 0 digits
        /// gives -3. Round, RoundEntity and BasePointRound only fix the digits at 3, 3 and 4.
        /// </summary>
        public static double Round(double value, int digits)
        {
            return System.Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }

        public static double Round(double value) => Calc.Round(value, 3);

        public static double BasePointRound(double value) => Calc.Round(value, 4);

        /// <summary>
        /// Rounds away from zero to the given digits. A scaled value within 0.001 of a whole number
        /// is treated as that number, so float noise does not push it up one step. For example,
        /// 1.2300001 to 2 digits gives 1.23, and -1.234 gives -1.24.
        /// </summary>
        /// <summary>RoundUp to 3 digits.</summary>
        public static double RoundUp3(double value) => RoundUp(value, 3);

        /// <summary>
        /// The 0.001 tolerance is applied to the scaled value, so at 3 digits it allows noise of
        /// 0.000001 in the input. For negatives, a scaled value within tolerance of its ceiling
        /// stays there. For example, -1.2300001 at 2 digits scales to -123.00001 and keeps -123,
        /// giving -1.23 rather than -1.24.
        /// </summary>
        public static double RoundUp(double value, int digits)
        {
            double scaled = System.Math.Pow(10.0, (double)digits) * value;
            double rounded = System.Math.Ceiling(scaled);
            double floor = System.Math.Floor(scaled);
            if (scaled >= 0.0)
            {
                if (Calc.IsNearValue(scaled, floor))
                    rounded = floor;
            }
            else if (!Calc.IsNearValue(scaled, rounded))
                rounded = floor;
            return rounded / System.Math.Pow(10.0, (double)digits);
        }

        /// <summary>
        /// Rounds toward zero, the mirror of RoundUp. For example, 1.2299999 at 2 digits scales to
        /// 122.99999, which is within 0.001 of the ceiling 123, so it gives 1.23. And -1.239 scales
        /// to about -123.9, which is not near the floor -124, so the ceiling -123 is taken and the
        /// result is -1.23.
        /// </summary>
        public static double RoundDown(double value, int digits)
        {
            double scaled = System.Math.Pow(10.0, (double)digits) * value;
            double rounded = System.Math.Floor(scaled);
            double ceiling = System.Math.Ceiling(scaled);
            if (scaled >= 0.0)
            {
                if (Calc.IsNearValue(scaled, ceiling))
                    rounded = ceiling;
            }
            else if (!Calc.IsNearValue(scaled, rounded))
                rounded = ceiling;
            return rounded / System.Math.Pow(10.0, (double)digits);
        }

        /// <summary>
        /// Snaps value to the nearest multiple of pitch, with halves going away from zero. For
        /// example, 7 with pitch 5 gives 5, and 7.5 gives 1.5 steps, which rounds to 2 and returns
        /// 10. A pitch of exactly 0 returns value unchanged.
        /// </summary>
        public static double Revise(double value, double pitch)
        {
            if (pitch != 0.0)
                value = System.Math.Round(value / pitch, 0, MidpointRounding.AwayFromZero) * pitch;
            return value;
        }

        /// <summary>
        /// Every overload returns double. min is tested before max, so when min is greater than
        /// max, values below min return min and all others return max.
        /// </summary>
        public static double Clamp(uint value, uint min, uint max)
        {
            if (value < min)
                return (double)min;
            return value > max ? (double)max : (double)value;
        }

        public static double Clamp(int value, int min, int max)
        {
            if (value < min)
                return (double)min;
            return value > max ? (double)max : (double)value;
        }

        public static double Clamp(float value, float min, float max)
        {
            if ((double)value < (double)min)
                return (double)min;
            return (double)value > (double)max ? (double)max : (double)value;
        }

        public static double Clamp(double value, double min, double max)
        {
            if (value < min)
                return min;
            return value > max ? max : value;
        }

        public static double GetGCD(double value1, double value2)
        {
            double abs1 = System.Math.Abs(value1);
            double abs2 = System.Math.Abs(value2);
            // Equal values, or a value of about 1, short-cut the loop. When one value is about 1
            // and the other is about a whole number, the value of about 1 is returned.
            if (Calc.IsNearValue(abs1, abs2))
                return abs1;
            if (Calc.IsNearValue(abs1, 1.0) && Calc.IsNearValue(abs2, System.Math.Round(abs2)))
                return abs1;
            if (Calc.IsNearValue(abs2, 1.0) && Calc.IsNearValue(abs1, System.Math.Round(abs1)))
                return abs2;
            // Euclid's algorithm on doubles: the remainder is taken with Truncate, and the loop
            // stops when it falls below 0.001 rather than at exact zero, so fractional inputs end
            // on a value close to the true divisor.
            double dividend = System.Math.Max(abs1, abs2);
            double val2 = System.Math.Min(abs1, abs2);
            double nextDividend;
            // For 12 and 18, the first remainder is 18 - 1*12 = 6, so the pair becomes 12 and 6.
            // The next remainder, 12 - 2*6 = 0, ends the loop, and 6 is returned. For 0.6 and 0.4
            // the result is about 0.2.
            for (double val1 = dividend - System.Math.Truncate(dividend / val2) * val2; val1 >= 0.001; val1 = nextDividend - System.Math.Truncate(nextDividend / val1) * val1)
            {
                dividend = val2;
                val2 = val1;
                nextDividend = dividend;
            }
            return val2;
        }

        public static double GetLCM(double value1, double value2)
        {
            // Uses a*b/gcd and rounds to 3 decimals away from zero, so 12 and 18 give 216/6 = 36.
            double d = System.Math.Abs(value1 * value2 / Calc.GetGCD(value1, value2));
            return System.Math.Round(d, 3, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Multiplies by standard gravity, 9.80665 m/s².
        /// </summary>
        public static double KgToN(double kilogram) => kilogram * 9.80665;

        /// <summary>
        /// An epsilon of exactly 0 switches to exact equality. Otherwise the test is strict, so a
        /// magnitude equal to epsilon is not near, and a negative epsilon is never met.
        /// </summary>
        public static bool IsNearZero(float value, float epsilon)
        {
            return epsilon != 0.0f ? (double)System.Math.Abs(value) < (double)epsilon : (double)value == 0.0;
        }

        public static bool IsNearZero(float value) => Calc.IsNearZero(value, 0.001f);

        public static bool IsNearZero(double value, double epsilon)
        {
            return epsilon != 0.0 ? System.Math.Abs(value) < epsilon : value == 0.0;
        }

        public static bool IsNearZero(double value) => System.Math.Abs(value) < 0.001;

        public static bool IsNearValue(float value1, float value2, float epsilon)
        {
            return epsilon != 0.0f ? (double)System.Math.Abs(value1 - value2) < (double)epsilon : (double)value1 == (double)value2;
        }

        public static bool IsNearValue(float value1, float value2) => Calc.IsNearValue(value1, value2, 0.001f);

        public static bool IsNearValue(double value1, double value2, double epsilon)
        {
            return epsilon != 0.0 ? System.Math.Abs(value1 - value2) < epsilon : value1 == value2;
        }

        /// <summary>
        /// Same strict test as the epsilon overload with the tolerance fixed at 0.001, but without
        /// its exact-equality branch for a zero tolerance.
        /// </summary>
        public static bool IsNearValue(double value1, double value2)
        {
            return System.Math.Abs(value1 - value2) < 0.001;
        }

        /// <summary>
        /// Both corners are lifted to Z = 0 Point values and passed through RotateZ(angle), then
        /// cast back to PointF. The axis-aligned box is taken in that turned frame, so it bounds
        /// the two points as seen at that angle.
        /// </summary>
        public static System.Drawing.RectangleF Range(System.Drawing.PointF point1, System.Drawing.PointF point2, double angle)
        {
            Point point1_1 = new Point();
            point1_1.X = (double)point1.X;
            point1_1.Y = (double)point1.Y;
            point1_1.Z = 0.0;
            Point point2_1 = new Point();
            point2_1.X = (double)point2.X;
            point2_1.Y = (double)point2.Y;
            point2_1.Z = 0.0;
            point1_1.RotateZ(angle);
            point2_1.RotateZ(angle);
            System.Drawing.PointF point2_2 = (System.Drawing.PointF)point2_1;
            return Calc.Range((System.Drawing.PointF)point1_1, point2_2);
        }

        /// <summary>
        /// The result is normalised, so the corners may come in any order: X and Y are the smaller
        /// coordinates, and Width and Height are never negative. Equal points give a zero-size
        /// rectangle at that point.
        /// </summary>
        public static System.Drawing.RectangleF Range(System.Drawing.PointF point1, System.Drawing.PointF point2)
        {
            System.Drawing.RectangleF rectangleF = new System.Drawing.RectangleF();
            if ((double)point1.X < (double)point2.X)
            {
                rectangleF.X = point1.X;
                rectangleF.Width = (float)((double)point2.X - (double)point1.X);
            }
            else
            {
                rectangleF.X = point2.X;
                rectangleF.Width = (float)((double)point1.X - (double)point2.X);
            }
            if ((double)point1.Y < (double)point2.Y)
            {
                rectangleF.Y = point1.Y;
                rectangleF.Height = (float)((double)point2.Y - (double)point1.Y);
            }
            else
            {
                rectangleF.Y = point2.Y;
                rectangleF.Height = (float)((double)point1.Y - (double)point2.Y);
            }
            return rectangleF;
        }

        public static System.Drawing.Rectangle Range(System.Drawing.Point point1, System.Drawing.Point point2)
        {
            System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle();
            if (point1.X < point2.X)
            {
                rectangle.X = point1.X;
                rectangle.Width = point2.X - point1.X;
            }
            else
            {
                rectangle.X = point2.X;
                rectangle.Width = point1.X - point2.X;
            }
            if (point1.Y < point2.Y)
            {
                rectangle.Y = point1.Y;
                rectangle.Height = point2.Y - point1.Y;
            }
            else
            {
                rectangle.Y = point2.Y;
                rectangle.Height = point1.Y - point2.Y;
            }
            return rectangle;
        }

        /// <summary>
        /// Turns the four corners of angleRange by -angle, where Range(point1, point2, angle) uses
        /// angle, and grows range to cover each one as a zero-size rectangle. RectangleF.Union
        /// takes the min and max of the edges, so a default (empty) range still counts the origin
        /// (0,0) as covered.
        /// </summary>
        public static System.Drawing.RectangleF UnionRange(System.Drawing.RectangleF range, double angle, System.Drawing.RectangleF angleRange)
        {
            double reverseAngle = -angle;
            Point point1_1 = new Point();
            point1_1.X = (double)angleRange.Left;
            point1_1.Y = (double)angleRange.Top;
            point1_1.Z = 0.0;
            Point point1_2 = new Point();
            point1_2.X = (double)angleRange.Left;
            point1_2.Y = (double)angleRange.Bottom;
            point1_2.Z = 0.0;
            Point point2_1 = new Point();
            point2_1.X = (double)angleRange.Right;
            point2_1.Y = (double)angleRange.Top;
            point2_1.Z = 0.0;
            Point point2_2 = new Point();
            point2_2.X = (double)angleRange.Right;
            point2_2.Y = (double)angleRange.Bottom;
            point2_2.Z = 0.0;
            point1_1.RotateZ(reverseAngle);
            point1_2.RotateZ(reverseAngle);
            point2_1.RotateZ(reverseAngle);
            point2_2.RotateZ(reverseAngle);
            range = System.Drawing.RectangleF.Union(range, new System.Drawing.RectangleF((float)point1_1.X, (float)point1_1.Y, 0.0f, 0.0f));
            range = System.Drawing.RectangleF.Union(range, new System.Drawing.RectangleF((float)point1_2.X, (float)point1_2.Y, 0.0f, 0.0f));
            range = System.Drawing.RectangleF.Union(range, new System.Drawing.RectangleF((float)point2_1.X, (float)point2_1.Y, 0.0f, 0.0f));
            range = System.Drawing.RectangleF.Union(range, new System.Drawing.RectangleF((float)point2_2.X, (float)point2_2.Y, 0.0f, 0.0f));
            return range;
        }

        /// <summary>
        /// Edge vectors run p1-&gt;p2-&gt;p3-&gt;p4-&gt;p1. Each turn value is a.Y*b.X - a.X*b.Y,
        /// and it is negative when the usual cross product a.X*b.Y - a.Y*b.X is positive. The
        /// method returns 0 for fewer than two negative turns and -1 for three or four. With
        /// exactly two negatives, which a simple quadrilateral cannot have since its turns cannot
        /// cancel, it returns a corner number from 1 to 4.
        /// </summary>
        public static int IsClockwiseSquareTwisted(
          System.Drawing.PointF point1,
          System.Drawing.PointF point2,
          System.Drawing.PointF point3,
          System.Drawing.PointF point4)
        {
            System.Drawing.PointF point = new System.Drawing.PointF(point2.X - point1.X, point2.Y - point1.Y);
            System.Drawing.PointF point2_1 = new System.Drawing.PointF(point3.X - point2.X, point3.Y - point2.Y);
            System.Drawing.PointF point3_1 = new System.Drawing.PointF(point4.X - point3.X, point4.Y - point3.Y);
            System.Drawing.PointF point4_1 = new System.Drawing.PointF(point1.X - point4.X, point1.Y - point4.Y);
            int negativeTurns = 0;
            int corner = -1;
            // Turn 1 is at point2, turn 2 at point3, turn 3 at point4 and turn 4 at point1. A
            // value of exactly zero, from collinear edges, is not counted as negative.
            if ((double)point.Y * (double)point2_1.X - (double)point.X * (double)point2_1.Y < 0.0)
            {
                corner = 1;
                negativeTurns = 1;
            }
            if ((double)point2_1.Y * (double)point3_1.X - (double)point2_1.X * (double)point3_1.Y < 0.0)
            {
                corner = negativeTurns != 0 ? corner : 2;
                ++negativeTurns;
            }
            if ((double)point3_1.Y * (double)point4_1.X - (double)point3_1.X * (double)point4_1.Y < 0.0)
            {
                corner = negativeTurns != 0 ? corner : 3;
                ++negativeTurns;
            }
            // The wrap-around pair of turns 4 and 1 reports 4. So adjacent pairs {1,2}, {2,3},
            // {3,4} and {4,1} give 1, 2, 3 and 4, while the opposite pairs {1,3} and {2,4} give 1
            // and 2.
            if ((double)point4_1.Y * (double)point.X - (double)point4_1.X * (double)point.Y < 0.0)
            {
                if (negativeTurns == 0 || negativeTurns == 1 && corner == 1)
                    corner = 4;
                ++negativeTurns;
            }
            if (negativeTurns == 2)
                return corner;
            return negativeTurns < 2 ? 0 : -1;
        }

        public static bool Contains(System.Drawing.PointF trip1, System.Drawing.PointF trip2, System.Drawing.PointF trip3, System.Drawing.PointF p)
        {
            // Testing the edges first accepts a point on the boundary even for a degenerate
            // triangle whose vertices are collinear.
            if (Calc.OnLineSegment(trip1, trip2, p) || Calc.OnLineSegment(trip2, trip3, p) || Calc.OnLineSegment(trip3, trip1, p))
                return true;
            // A triangle with a repeated vertex has no interior, and the point was already tested
            // against its edges.
            if (trip1 == trip2 || trip1 == trip3 || trip2 == trip3)
                return false;
            // The point is inside when it is on the same side of all three edges, in either
            // winding. For (0,0), (4,0), (0,4) and p (1,1), the three crosses are 4, 8 and 4, all
            // positive, so the result is true. If the vertices are distinct but collinear, every
            // cross is zero and the result is false.
            return Calc.Cross(trip1, trip2, trip1, p) > 0.0 && Calc.Cross(trip2, trip3, trip2, p) > 0.0 && Calc.Cross(trip3, trip1, trip3, p) > 0.0 || (double)Calc.Cross(trip1, trip2, trip1, p) < 0.0 && (double)Calc.Cross(trip2, trip3, trip2, p) < 0.0 && (double)Calc.Cross(trip3, trip1, trip3, p) < 0.0;
        }

        /// <summary>
        /// Zero points contain nothing. One point contains only an exact match, two points are
        /// treated as a segment, and three as a triangle. Four or more must pass the convexity
        /// check before the fan test.
        /// </summary>
        public static bool Contains(IList<System.Drawing.PointF> range, System.Drawing.PointF p)
        {
            int count = range.Count;
            if (count == 0)
                return false;
            if (count == 1)
                return range[0] == p;
            if (count == 2)
                return Calc.OnLineSegment(range[0], range[1], p);
            if (count == 3)
                return Calc.Contains(range[0], range[1], range[2], p);
            // Any repeated point, including a closing point equal to range[0], makes the result
            // false even if p lies inside. The IsClockwise call with strict false only asks that
            // every checked turn has the same sign.
            if (Calc.IsExistsSamePoint(range) || !Calc.IsClockwise(range, false, false))
                return false;
            // Splits the convex polygon into triangles that all share range[0]: (0,1,2), (0,2,3)
            // and so on up to (0,n-2,n-1). It stops at the first triangle that holds p.
            int fanIndex = 1;
            int lastIndex = count - 1;
            while (fanIndex < lastIndex)
            {
                int index = fanIndex + 1;
                System.Drawing.PointF trip3 = range[index];
                System.Drawing.PointF trip2 = range[fanIndex];
                if (Calc.Contains(range[0], trip2, trip3, p))
                    return true;
                fanIndex = index;
            }
            return false;
        }

        /// <summary>
        /// A rectangle is convex, so both endpoints inside means the whole segment is inside.
        /// RectangleF.Contains excludes the right and bottom edges, so an endpoint lying on them
        /// fails.
        /// </summary>
        public static bool Contains(System.Drawing.RectangleF range, System.Drawing.PointF sp, System.Drawing.PointF ep)
        {
            return range.Contains(sp) && range.Contains(ep);
        }

        /// <summary>
        /// True exactly when a vertex of one polygon passes Contains for the other. Each direction
        /// first checks the containing polygon with IsExistsSamePoint and IsClockwise.
        /// </summary>
        public static bool Intersects(IList<System.Drawing.PointF> rangeA, IList<System.Drawing.PointF> rangeB)
        {
            return Calc.IsIntersectsBWithA(rangeA, rangeB) || Calc.IsIntersectsBWithA(rangeB, rangeA);
        }

        public static bool Intersects(System.Drawing.RectangleF range, System.Drawing.PointF sp, System.Drawing.PointF ep)
        {
            // Only when neither endpoint is inside do the edge crossings below need checking. A
            // zero-length segment gets no further test.
            if (range.Contains(sp) || range.Contains(ep))
                return true;
            float left1 = range.X;
            float right = range.Width + range.X;
            float top = range.Y;
            // bottom is Y+Height, the larger Y. top and top1 both hold range.Y.
            float bottom = range.Height + range.Y;
            float top1 = range.Y;
            float dx = ep.X - sp.X;
            float dy = ep.Y - sp.Y;
            if ((double)dx != 0.0)
            {
                if ((double)dy != 0.0)
                {
                    // For a sloped segment, each edge is checked only if the segment's x-span or
                    // y-span reaches that edge's line. The hit must then fall within the other
                    // axis, bounds included. For range (0,0,10,10) and the segment (-5,5)->(5,15),
                    // slope 1 and intercept 10 give y = 10 at the left edge, which is within
                    // bounds, so the result is true.
                    float slope = dy / dx;
                    float intercept = (float)((double)sp.Y - (double)sp.X * (double)slope);
                    if ((double)sp.X <= (double)left1 && (double)ep.X >= (double)left1 || (double)sp.X >= (double)left1 && (double)ep.X <= (double)left1)
                    {
                        float yAtLeft = (float)((double)slope * (double)left1 + (double)intercept);
                        if ((double)yAtLeft >= (double)top && (double)yAtLeft <= (double)bottom)
                            return true;
                    }
                    if ((double)sp.X <= (double)right && (double)ep.X >= (double)right || (double)sp.X >= (double)right && (double)ep.X <= (double)right)
                    {
                        float yAtRight = (float)((double)slope * (double)right + (double)intercept);
                        if ((double)yAtRight >= (double)top && (double)yAtRight <= (double)bottom)
                            return true;
                    }
                    if ((double)sp.Y <= (double)bottom && (double)ep.Y >= (double)bottom || (double)sp.Y >= (double)bottom && (double)ep.Y <= (double)bottom)
                    {
                        float xAtBottom = (float)(((double)bottom - (double)intercept) / (double)slope);
                        if ((double)xAtBottom >= (double)left1 && (double)xAtBottom <= (double)right)
                            return true;
                    }
                    if ((double)sp.Y <= (double)top1 && (double)ep.Y >= (double)top1 || (double)sp.Y >= (double)top1 && (double)ep.Y <= (double)top1)
                    {
                        float xAtTop = (float)(((double)top1 - (double)intercept) / (double)slope);
                        if ((double)xAtTop >= (double)left1 && (double)xAtTop <= (double)right)
                            return true;
                    }
                }
                else
                {
                    // A horizontal segment (dy 0) can only cross the left or right edge, and its
                    // constant Y, sp.Y, must lie between top and bottom.
                    if ((double)sp.X <= (double)left1 && (double)ep.X >= (double)left1 || (double)sp.X >= (double)left1 && (double)ep.X <= (double)left1)
                    {
                        if ((double)sp.Y >= (double)top && (double)sp.Y <= (double)bottom)
                            return true;
                    }
                    if (((double)sp.X <= (double)right && (double)ep.X >= (double)right || (double)sp.X >= (double)right && (double)ep.X <= (double)right) && ((double)sp.Y >= (double)top && (double)sp.Y <= (double)bottom))
                        return true;
                }
            }
            else if ((double)dy != 0.0)
            {
                // A vertical segment (dx 0) can only cross the bottom or top edge, and its
                // constant X must lie between left and right.
                if ((double)sp.Y <= (double)bottom && (double)ep.Y >= (double)bottom || (double)sp.Y >= (double)bottom && (double)ep.Y <= (double)bottom)
                {
                    if ((double)sp.X >= (double)left1 && (double)sp.X <= (double)right)
                        return true;
                }
                if ((double)sp.Y <= (double)top && (double)ep.Y >= (double)top || (double)sp.Y >= (double)top && (double)ep.Y <= (double)top)
                {
                    if ((double)sp.X >= (double)left1 && (double)sp.X <= (double)right)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same edge tests as the segment overload, but for a ray from p along v. An edge is
        /// considered only when p is on one side of it and v points toward it, with no far endpoint
        /// to stop the ray. A zero v is tested only for p inside.
        /// </summary>
        public static bool IntersectsRay(System.Drawing.RectangleF range, System.Drawing.PointF p, System.Drawing.PointF v)
        {
            if (range.Contains(p))
                return true;
            float left1 = range.X;
            float right = range.Width + range.X;
            float top = range.Y;
            float bottom = range.Height + range.Y;
            float top1 = range.Y;
            float dx = v.X;
            float dy = v.Y;
            if ((double)dx != 0.0)
            {
                if ((double)dy != 0.0)
                {
                    float slope = dy / dx;
                    float intercept = (float)((double)p.Y - (double)p.X * (double)slope);
                    // The two conditions are p at or before the left edge while moving right, or p
                    // at or past it while moving left. Either way the ray reaches x = left.
                    if ((double)p.X <= (double)left1 && (double)v.X > 0.0 || (double)p.X >= (double)left1 && (double)v.X < 0.0)
                    {
                        float yAtLeft = (float)((double)slope * (double)left1 + (double)intercept);
                        if ((double)yAtLeft >= (double)top && (double)yAtLeft <= (double)bottom)
                            return true;
                    }
                    if ((double)p.X <= (double)right && (double)v.X > 0.0 || (double)p.X >= (double)right && (double)v.X < 0.0)
                    {
                        float yAtRight = (float)((double)slope * (double)right + (double)intercept);
                        if ((double)yAtRight >= (double)top && (double)yAtRight <= (double)bottom)
                            return true;
                    }
                    if ((double)p.Y <= (double)bottom && (double)v.Y > 0.0 || (double)p.Y >= (double)bottom && (double)v.Y < 0.0)
                    {
                        float xAtBottom = (float)(((double)bottom - (double)intercept) / (double)slope);
                        if ((double)xAtBottom >= (double)left1 && (double)xAtBottom <= (double)right)
                            return true;
                    }
                    if ((double)p.Y <= (double)top1 && (double)v.Y > 0.0 || (double)p.Y >= (double)top1 && (double)v.Y < 0.0)
                    {
                        float xAtTop = (float)(((double)top1 - (double)intercept) / (double)slope);
                        if ((double)xAtTop >= (double)left1 && (double)xAtTop <= (double)right)
                            return true;
                    }
                }
                else
                {
                    if ((double)p.X <= (double)left1 && (double)v.X > 0.0 || (double)p.X >= (double)left1 && (double)v.X < 0.0)
                    {
                        if ((double)p.Y >= (double)top && (double)p.Y <= (double)bottom)
                            return true;
                    }
                    if (((double)p.X <= (double)right && (double)v.X > 0.0 || (double)p.X >= (double)right && (double)v.X < 0.0) && ((double)p.Y >= (double)top && (double)p.Y <= (double)bottom))
                        return true;
                }
            }
            else if ((double)dy != 0.0)
            {
                if ((double)p.Y <= (double)bottom && (double)v.Y > 0.0 || (double)p.Y >= (double)bottom && (double)v.Y < 0.0)
                {
                    if ((double)p.X >= (double)left1 && (double)p.X <= (double)right)
                        return true;
                }
                if ((double)p.Y <= (double)top && (double)v.Y > 0.0 || (double)p.Y >= (double)top && (double)v.Y < 0.0)
                {
                    if ((double)p.X >= (double)left1 && (double)p.X <= (double)right)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Treats p and v as an infinite line, so every edge is tested with no direction or span
        /// condition. A sloped line hits when the point it gives on any edge lies within that edge,
        /// bounds included. A horizontal or vertical line hits when its constant coordinate falls
        /// within the rectangle's span.
        /// </summary>
        public static bool IntersectsXline(System.Drawing.RectangleF range, System.Drawing.PointF p, System.Drawing.PointF v)
        {
            if (range.Contains(p))
                return true;
            float left1 = range.X;
            float right = range.Width + range.X;
            float bottom = range.Height + range.Y;
            float top1 = range.Y;
            float dx = v.X;
            float dy = v.Y;
            if ((double)dx != 0.0)
            {
                if ((double)dy != 0.0)
                {
                    float slope = dy / dx;
                    float intercept = (float)((double)p.Y - (double)p.X * (double)slope);
                    float yAtLeft = (float)((double)slope * (double)left1 + (double)intercept);
                    if ((double)yAtLeft >= (double)top1 && (double)yAtLeft <= (double)bottom)
                        return true;
                    float yAtRight = (float)((double)slope * (double)right + (double)intercept);
                    if ((double)yAtRight >= (double)top1 && (double)yAtRight <= (double)bottom)
                        return true;
                    float xAtBottom = (float)(((double)bottom - (double)intercept) / (double)slope);
                    if ((double)xAtBottom >= (double)left1 && (double)xAtBottom <= (double)right)
                        return true;
                    float xAtTop = (float)(((double)top1 - (double)intercept) / (double)slope);
                    if ((double)xAtTop >= (double)left1 && (double)xAtTop <= (double)right)
                        return true;
                }
                else if ((double)p.Y >= (double)top1 && (double)p.Y <= (double)bottom)
                    return true;
            }
            else if ((double)dy != 0.0 && (double)p.X >= (double)left1 && (double)p.X <= (double)right)
                return true;
            return false;
        }

        public static bool IsRectBContainedRectA(System.Drawing.RectangleF rectA, System.Drawing.RectangleF rectB)
        {
            // rectA is a copy passed by value, so growing it by 0.001 on every side does not
            // change the caller's rectangle. The growth lets rectB touch or slightly cross rectA's
            // edges and still count as contained.
            rectA.Inflate(0.001f, 0.001f);
            return rectA.Contains(rectB);
        }

        public static bool IsIntersectsBWithA(IList<System.Drawing.PointF> rangeA, IList<System.Drawing.PointF> rangeB)
        {
            // Unlike the list overload of Contains, this check also applies to triangles. A rangeA
            // with zero or one point fails it, because IsClockwise returns false when no turn is
            // computed.
            if (Calc.IsExistsSamePoint(rangeA) || !Calc.IsClockwise(rangeA, false, false))
                return false;
            foreach (System.Drawing.PointF point in (IEnumerable<System.Drawing.PointF>)rangeB)
            {
                if (Calc.Contains((IList<System.Drawing.PointF>)rangeA, point))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Compares every pair once with exact PointF equality, n*(n-1)/2 comparisons, so points
        /// that differ only by float noise are not treated as the same.
        /// </summary>
        public static bool IsExistsSamePoint(IList<System.Drawing.PointF> points)
        {
            int count = points.Count;
            for (int index1 = 0; index1 < count - 1; ++index1)
            {
                System.Drawing.PointF point = points[index1];
                for (int index2 = index1 + 1; index2 < count; ++index2)
                {
                    if (point == points[index2])
                        return true;
                }
            }
            return false;
        }

        public static bool IsClockwise(IList<System.Drawing.PointF> points, bool strict, bool anti)
        {
            int count = points.Count;
            bool? nullable = new bool?();
            // For count points the loop checks count-1 turns, wrapping to points[0] for the last.
            // For 4 points these are (0,1,2), (1,2,3) and (2,3,0).
            for (int index1 = 2; index1 - 2 < count - 1; ++index1)
            {
                System.Drawing.PointF point1 = points[index1 - 2];
                System.Drawing.PointF point2 = points[index1 - 1];
                System.Drawing.PointF point = new System.Drawing.PointF();
                if (index1 < count)
                    point = points[index1];
                else if (count > 0)
                    point = points[0];
                // This is (point2-point1) x (point3-point2). A cross of exactly zero, from
                // collinear points, falls in the same group as negative turns, so it mixes with
                // negative turns but not with positive ones.
                double cross = (double)Calc.Cross(point1, point2, point2, point);
                if (nullable.HasValue)
                {
                    if (nullable.Value != cross > 0.0)
                        return false;
                }
                else
                    nullable = new bool?(cross > 0.0);
            }
            // No turn checked (count below 2) gives false. Otherwise, when strict is false,
            // consistent turns give true. When strict is true, the result is true only for
            // positive turns if anti is false, and only for non-positive turns if anti is true.
            return !nullable.HasValue ? nullable.HasValue : (!strict ? true : (!anti ? nullable.Value : !nullable.Value));
        }

        /// <summary>
        /// p is on the segment when the vector sp-&gt;p points the same way as sp-&gt;ep (its valvavan
        /// equals the product of the lengths, so the two are collinear) and is no longer than the
        /// segment. Exact endpoint matches are accepted before any length is computed.
        /// </summary>
        public static bool OnLineSegment(System.Drawing.PointF sp, System.Drawing.PointF ep, System.Drawing.PointF p)
        {
            if (sp == p || ep == p)
                return true;
            // For sp (0,0), ep (4,0) and p (2,0), the product 8 equals 2*4 and 2 <= 4, so p is on
            // the segment. For p (5,0), the product 20 equals 5*4 but the distance 5 is beyond the
            // end. For p (-2,0), the product -8 does not match 8. A segment shorter than 0.001
            // accepts only exact endpoint matches.
            double segmentLength = Calc.Distance(sp, ep);
            double pointDistance = Calc.Distance(sp, p);
            if (!Calc.IsNearZero(segmentLength))
            {
                float product = Calc.Valvavan(sp, ep, sp, p);
                // The tolerance is very tight against float valvavan products, so points only slightly
                // off the line are rejected.
                if (Calc.IsNearValue(product, (float)(pointDistance * segmentLength), 1.5230867E-06f) && (Calc.IsNearValue(segmentLength, pointDistance) || pointDistance < segmentLength))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns v1.X*v2.X + v1.Y*v2.Y, worked out in double and then cast to float.
        /// </summary>
        public static float Valvavan(System.Drawing.PointF v1, System.Drawing.PointF v2) => (float)((double)v2.X * (double)v1.X + (double)v2.Y * (double)v1.Y);

        public static float Valvavan(System.Drawing.PointF sp1, System.Drawing.PointF ep1, System.Drawing.PointF sp2, System.Drawing.PointF ep2)
        {
            return Calc.Valvavan(new System.Drawing.PointF(ep1.X - sp1.X, ep1.Y - sp1.Y), new System.Drawing.PointF(ep2.X - sp2.X, ep2.Y - sp2.Y));
        }

        /// <summary>
        /// Returns v1.X*v2.Y - v1.Y*v2.X. The four-point overloads below first turn each pair into
        /// a difference vector, ep - sp.
        /// </summary>
        public static float Cross(System.Drawing.PointF v1, System.Drawing.PointF v2) => (float)((double)v2.Y * (double)v1.X - (double)v2.X * (double)v1.Y);

        public static float Cross(System.Drawing.PointF sp1, System.Drawing.PointF ep1, System.Drawing.PointF sp2, System.Drawing.PointF ep2)
        {
            return Calc.Cross(new System.Drawing.PointF(ep1.X - sp1.X, ep1.Y - sp1.Y), new System.Drawing.PointF(ep2.X - sp2.X, ep2.Y - sp2.Y));
        }

        public static double Distance(System.Drawing.PointF p1, System.Drawing.PointF p2)
        {
            // Each difference is rounded to float before squaring, to match the float precision of
            // Valvavan and Cross.
            double d = (double)(float)((double)p2.X - (double)p1.X);
            double dy = (double)(float)((double)p2.Y - (double)p1.Y);
            return System.Math.Sqrt(d * d + dy * dy);
        }

        /// <summary>
        /// Two vectors are parallel when their valvavan equals plus or minus the product of their
        /// lengths. isInversion is set only when true is returned, and it tells whether they point
        /// opposite ways.
        /// </summary>
        public static bool IsParallel(
          System.Drawing.PointF sp1,
          System.Drawing.PointF ep1,
          System.Drawing.PointF sp2,
          System.Drawing.PointF ep2,
          ref bool isInversion)
        {
            // If either vector has zero length, both the product and the length product are 0, so
            // the vectors are reported parallel with isInversion false.
            float product = Calc.Valvavan(sp1, ep1, sp2, ep2);
            float lengthProduct = (float)((double)Calc.Distance(sp1, ep1) * (double)Calc.Distance(sp2, ep2));
            if (Calc.IsNearValue(product, lengthProduct, 1.5230867E-06f))
            {
                isInversion = false;
                return true;
            }
            if (Calc.IsNearValue(product, -lengthProduct, 1.5230867E-06f))
            {
                isInversion = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Intersects the two infinite lines, not the segments, so the point returned may lie
        /// outside both segments. The point is written only when true is returned. For (0,0)-(2,2)
        /// and (0,4)-(4,0), slopes 1 and -1 with intercepts 0 and 4 give x = 4/2 = 2, so the point
        /// is (2,2).
        /// </summary>
        public static bool GetCrossPoint(
          System.Drawing.PointF sp1,
          System.Drawing.PointF ep1,
          System.Drawing.PointF sp2,
          System.Drawing.PointF ep2,
          ref System.Drawing.PointF point)
        {
            float dx1 = ep1.X - sp1.X;
            float dy1 = ep1.Y - sp1.Y;
            float dx2 = ep2.X - sp2.X;
            float dy2 = ep2.Y - sp2.Y;
            if ((double)dx1 != 0.0)
            {
                if ((double)dx2 != 0.0)
                {
                    float slope1 = dy1 / dx1;
                    float slope2 = dy2 / dx2;
                    // Equal slopes, compared exactly, mean the lines are parallel or the same
                    // line, and there is no single crossing.
                    if ((double)slope1 == (double)slope2)
                        return false;
                    float intercept1 = (float)((double)sp1.Y - (double)sp1.X * (double)slope1);
                    float intercept2 = (float)((double)sp2.Y - (double)sp2.X * (double)slope2);
                    point.X = (float)(((double)intercept2 - (double)intercept1) / ((double)slope1 - (double)slope2));
                    point.Y = (float)((double)point.X * (double)slope1 + (double)intercept1);
                    return true;
                }
                if ((double)dy2 != 0.0)
                {
                    float slope1 = dy1 / dx1;
                    float intercept1 = (float)((double)sp1.Y - (double)sp1.X * (double)slope1);
                    point.X = sp2.X;
                    point.Y = (float)((double)point.X * (double)slope1 + (double)intercept1);
                    return true;
                }
            }
            else if ((double)dx2 != 0.0 && (double)dy1 != 0.0)
            {
                float slope2 = dy2 / dx2;
                float intercept2 = (float)((double)sp2.Y - (double)sp2.X * (double)slope2);
                point.X = sp1.X;
                point.Y = (float)((double)point.X * (double)slope2 + (double)intercept2);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes the step angle whose chord departs from the arc by at most Epsilon, 2*acos((r -
        /// Epsilon)/r) in degrees, capped at AnglePitchMaximum. The full-circle count is rounded
        /// up, clamped, and rounded up to a multiple of 4, and a partial arc takes its share.
        /// Example, with Epsilon 0.5, AnglePitchMaximum 15, Minimum 8, Maximum 100 and radius 100:
        /// the step is about 11.46°, 360/11.46 is about 31.4, giving 31 and then 32. A 90° arc then
        /// gives 8.
        /// </summary>
        public static int GetDivideCount(DivideSetting divideSetting, double angle, double radius)
        {
            if (divideSetting == null)
                divideSetting = Calc.defaultDivideSetting;
            angle = System.Math.Abs(angle);
            radius = System.Math.Abs(radius);
            double innerRadius = radius - divideSetting.Epsilon;
            double anglePitchMaximum;
            // When radius is no larger than Epsilon, or Epsilon is not positive, the acos form
            // does not apply, and the pitch falls back to AnglePitchMaximum.
            if (innerRadius < radius && innerRadius > 0.0)
            {
                double halfStep = System.Math.Acos(innerRadius / radius);
                anglePitchMaximum = halfStep / System.Math.PI * 180.0 * 2.0;
            }
            else
                anglePitchMaximum = divideSetting.AnglePitchMaximum;
            double pitchLimit = divideSetting.AnglePitchMaximum;
            if (anglePitchMaximum > pitchLimit)
                anglePitchMaximum = pitchLimit;
            // Truncating, then adding one when the pieces fall short of 360°, is a ceiling. A
            // pitch of 10 gives exactly 36.
            int fullCount = (int)(360.0 / anglePitchMaximum);
            if ((double)fullCount * anglePitchMaximum < 360.0)
                ++fullCount;
            int minimum = divideSetting.Minimum;
            if (fullCount < minimum)
                fullCount = minimum;
            else if (fullCount > divideSetting.Maximum)
                fullCount = divideSetting.Maximum;
            // Rounds up to a multiple of 4, so 30 becomes 32. This happens after the Maximum
            // clamp, so a full circle can end up to 3 above Maximum.
            int roundedCount = fullCount / 4 * 4;
            if (roundedCount < fullCount)
                roundedCount += 4;
            int returnValue = roundedCount;
            // Only an angle of exactly 360 (after Abs) keeps the full count. Any other angle,
            // including 720, is scaled by angle/360 and then clamped to between 3 and Maximum.
            if (angle != 360.0)
            {
                int partCount = (int)(angle / 360.0 * (double)roundedCount + Calc.SleeveEpsilon);
                if (partCount < 3)
                    partCount = 3;
                else if (partCount > divideSetting.Maximum)
                    partCount = divideSetting.Maximum;
                returnValue = partCount;
            }
            return returnValue;
        }

        public static int GetDivideCount(double angle, double radius)
        {
            return Calc.GetDivideCount((DivideSetting)null, angle, radius);
        }

        /// <summary>
        /// Clips a ray from p along v to the rectangle. sp is the entry point, and it stays p when
        /// p is already inside or no entry edge is found. ep is the exit point, and true is
        /// returned only when an exit is found. For range (0,0,10,10), p (-5,2) and v (1,1), the
        /// ray enters at (0,7) on the left edge, misses the right edge (y 17), and leaves at (3,10)
        /// on the bottom edge.
        /// </summary>
        public static bool GetClipRayLine(
          System.Drawing.RectangleF range,
          System.Drawing.PointF p,
          System.Drawing.PointF v,
          ref System.Drawing.PointF sp,
          ref System.Drawing.PointF ep)
        {
            float left1 = range.X;
            float right = range.Width + range.X;
            float bottom = range.Height + range.Y;
            float top1 = range.Y;
            float x = v.X;
            float y = v.Y;
            // Both outputs start at p, so a caller still sees p in sp and ep after a false result.
            sp = p;
            ep = p;
            if ((double)x != 0.0)
            {
                if ((double)y != 0.0)
                {
                    float slope = y / x;
                    float intercept = (float)((double)p.Y - (double)p.X * (double)slope);
                    bool isStartFound = false;
                    // The entry is sought on the left or right edge first. The bottom or top edge
                    // is tried only if neither side edge gave an entry.
                    if ((double)p.X <= (double)left1 && (double)v.X > 0.0)
                    {
                        float entryLeftY = (float)((double)slope * (double)left1 + (double)intercept);
                        if ((double)entryLeftY >= (double)top1 && (double)entryLeftY <= (double)bottom)
                        {
                            sp = new System.Drawing.PointF(left1, entryLeftY);
                            isStartFound = true;
                        }
                    }
                    else if ((double)p.X >= (double)right && (double)v.X < 0.0)
                    {
                        float entryRightY = (float)((double)slope * (double)right + (double)intercept);
                        if ((double)entryRightY >= (double)top1 && (double)entryRightY <= (double)bottom)
                        {
                            sp = new System.Drawing.PointF(right, entryRightY);
                            isStartFound = true;
                        }
                    }
                    if (!isStartFound)
                    {
                        if ((double)p.Y >= (double)bottom && (double)v.Y < 0.0)
                        {
                            float entryBottomX = (float)(((double)bottom - (double)intercept) / (double)slope);
                            if ((double)entryBottomX >= (double)left1 && (double)entryBottomX <= (double)right)
                                sp = new System.Drawing.PointF(entryBottomX, bottom);
                        }
                        else if ((double)p.Y <= (double)top1 && (double)v.Y > 0.0)
                        {
                            float entryTopX = (float)(((double)top1 - (double)intercept) / (double)slope);
                            if ((double)entryTopX >= (double)left1 && (double)entryTopX <= (double)right)
                                sp = new System.Drawing.PointF(entryTopX, top1);
                        }
                    }
                    // The exit is tested on the side edge the ray is heading toward, then on the
                    // horizontal edge. The first that lies within bounds returns at once, so a ray
                    // through a corner can get the same point for entry and exit.
                    if ((double)p.X >= (double)left1 && (double)v.X < 0.0)
                    {
                        float exitLeftY = (float)((double)slope * (double)left1 + (double)intercept);
                        if ((double)exitLeftY >= (double)top1 && (double)exitLeftY <= (double)bottom)
                        {
                            ep = new System.Drawing.PointF(left1, exitLeftY);
                            return true;
                        }
                    }
                    else if ((double)p.X <= (double)right && (double)v.X > 0.0)
                    {
                        float exitRightY = (float)((double)slope * (double)right + (double)intercept);
                        if ((double)exitRightY >= (double)top1 && (double)exitRightY <= (double)bottom)
                        {
                            ep = new System.Drawing.PointF(right, exitRightY);
                            return true;
                        }
                    }
                    if ((double)p.Y <= (double)bottom && (double)v.Y > 0.0)
                    {
                        float exitBottomX = (float)(((double)bottom - (double)intercept) / (double)slope);
                        if ((double)exitBottomX >= (double)left1 && (double)exitBottomX <= (double)right)
                        {
                            ep = new System.Drawing.PointF(exitBottomX, bottom);
                            return true;
                        }
                    }
                    else if ((double)p.Y >= (double)top1 && (double)v.Y < 0.0)
                    {
                        float exitTopX = (float)(((double)top1 - (double)intercept) / (double)slope);
                        if ((double)exitTopX >= (double)left1 && (double)exitTopX <= (double)right)
                        {
                            ep = new System.Drawing.PointF(exitTopX, top1);
                            return true;
                        }
                    }
                    // No edge crossed within bounds ahead of p, so the ray misses the rectangle.
                    // sp may still hold an entry point found above.
                    return false;
                }
                // Horizontal ray: the entry and exit are on the left and right edges at p.Y, and
                // both require p.Y within top and bottom.
                if ((double)p.X <= (double)left1 && (double)v.X > 0.0)
                {
                    if ((double)p.Y >= (double)top1 && (double)p.Y <= (double)bottom)
                        sp = new System.Drawing.PointF(left1, p.Y);
                }
                else if ((double)p.X >= (double)right && (double)v.X < 0.0 && ((double)p.Y >= (double)top1 && (double)p.Y <= (double)bottom))
                    sp = new System.Drawing.PointF(right, p.Y);
                if ((double)p.X >= (double)left1 && (double)v.X < 0.0)
                {
                    if ((double)p.Y >= (double)top1 && (double)p.Y <= (double)bottom)
                    {
                        ep = new System.Drawing.PointF(left1, p.Y);
                        return true;
                    }
                }
                else if ((double)p.X <= (double)right && (double)v.X > 0.0 && ((double)p.Y >= (double)top1 && (double)p.Y <= (double)bottom))
                {
                    ep = new System.Drawing.PointF(right, p.Y);
                    return true;
                }
            }
            else if ((double)y != 0.0)
            {
                // Vertical ray: the entry and exit are on the bottom edge (Y + Height) and the top
                // edge (Y), and both require p.X within left and right.
                if ((double)p.Y >= (double)bottom && (double)v.Y < 0.0)
                {
                    if ((double)p.X >= (double)left1 && (double)p.X <= (double)right)
                        sp = new System.Drawing.PointF(p.X, bottom);
                }
                else if ((double)p.Y <= (double)top1 && (double)v.Y > 0.0 && ((double)p.X >= (double)left1 && (double)p.X <= (double)right))
                    sp = new System.Drawing.PointF(p.X, top1);
                if ((double)p.Y <= (double)bottom && (double)v.Y > 0.0)
                {
                    if ((double)p.X >= (double)left1 && (double)p.X <= (double)right)
                    {
                        ep = new System.Drawing.PointF(p.X, bottom);
                        return true;
                    }
                }
                else if ((double)p.Y >= (double)top1 && (double)v.Y < 0.0 && ((double)p.X >= (double)left1 && (double)p.X <= (double)right))
                {
                    ep = new System.Drawing.PointF(p.X, top1);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clips the infinite line through p along v to the rectangle, with a 0.05 margin around
        /// each edge. Edges are tried in the order left, right, bottom, top. The first hit becomes
        /// sp and the second ep, and hits within the margin are returned as computed, so they may
        /// lie up to 0.05 outside. For range (0,0,10,10), p (5,5) and v (1,1), the hits are (0,0)
        /// and (10,10). With v (-1,-1), the final swap returns them as (10,10) and (0,0).
        /// </summary>
        public static bool GetClipXLine(
          System.Drawing.RectangleF range,
          System.Drawing.PointF p,
          System.Drawing.PointF v,
          ref System.Drawing.PointF sp,
          ref System.Drawing.PointF ep)
        {
            const float tolerance = 0.05f;
            float left = range.X;
            float right = range.Width + range.X;
            float bottom = range.Height + range.Y;
            float top1 = range.Y;
            float x = v.X;
            float y = v.Y;
            bool hasStart = false;
            bool hasEnd = false;
            bool atBottomCorner = false;
            bool atTopCorner = false;
            // Both outputs start at p, so after a false return they hold p unless a hit was
            // already stored.
            sp = p;
            ep = p;
            if ((double)x != 0.0)
            {
                if ((double)y != 0.0)
                {
                    float slope = y / x;
                    float intercept = (float)((double)p.Y - (double)p.X * (double)slope);
                    float yAtLeft = (float)((double)slope * (double)left + (double)intercept);
                    if ((double)yAtLeft >= (double)top1 - (double)tolerance && (double)yAtLeft <= (double)bottom + (double)tolerance)
                    {
                        sp = new System.Drawing.PointF(left, yAtLeft);
                        hasStart = true;
                        // atBottomCorner and atTopCorner record that a side-edge hit already lies at the bottom
                        // or top corner. The matching horizontal-edge test is then skipped, so the
                        // same corner is not taken twice as both ends.
                        if (System.Math.Abs(yAtLeft - bottom) <= tolerance)
                            atBottomCorner = true;
                        if (System.Math.Abs(yAtLeft - top1) <= tolerance)
                            atTopCorner = true;
                    }
                    float yAtRight = (float)((double)slope * (double)right + (double)intercept);
                    if ((double)yAtRight >= (double)top1 - (double)tolerance && (double)yAtRight <= (double)bottom + (double)tolerance)
                    {
                        if (!hasStart)
                        {
                            sp = new System.Drawing.PointF(right, yAtRight);
                            hasStart = true;
                        }
                        else
                        {
                            ep = new System.Drawing.PointF(right, yAtRight);
                            hasEnd = true;
                        }
                        if (System.Math.Abs(yAtRight - bottom) <= tolerance)
                            atBottomCorner = true;
                        if (System.Math.Abs(yAtRight - top1) <= tolerance)
                            atTopCorner = true;
                    }
                    if (!hasEnd && !atBottomCorner)
                    {
                        float xAtBottom = (float)(((double)bottom - (double)intercept) / (double)slope);
                        if ((double)xAtBottom >= (double)left - (double)tolerance && (double)xAtBottom <= (double)right + (double)tolerance)
                        {
                            if (!hasStart)
                            {
                                sp = new System.Drawing.PointF(xAtBottom, bottom);
                                hasStart = true;
                            }
                            else
                            {
                                ep = new System.Drawing.PointF(xAtBottom, bottom);
                                hasEnd = true;
                            }
                        }
                    }
                    if (!hasEnd && !atTopCorner)
                    {
                        float xAtTop = (float)(((double)top1 - (double)intercept) / (double)slope);
                        if ((double)xAtTop >= (double)left - (double)tolerance && (double)xAtTop <= (double)right + (double)tolerance)
                        {
                            if (!hasStart)
                            {
                                sp = new System.Drawing.PointF(xAtTop, top1);
                                hasStart = true;
                            }
                            else
                            {
                                ep = new System.Drawing.PointF(xAtTop, top1);
                                hasEnd = true;
                            }
                        }
                    }
                    // No hit within the margin means the line misses the rectangle.
                    if (!hasStart)
                        return false;
                    // A single hit is accepted only at a corner, where the line just touches the
                    // rectangle, and then both ends are that corner. A single hit elsewhere
                    // returns false.
                    if (!hasEnd)
                    {
                        if (!atBottomCorner && !atTopCorner)
                            return false;
                        ep = sp;
                    }
                }
                else
                {
                    // A horizontal line spans the full width at p.Y, from the left edge to the
                    // right edge.
                    if (!((double)p.Y >= (double)top1 - (double)tolerance) || !((double)p.Y <= (double)bottom + (double)tolerance))
                        return false;
                    sp = new System.Drawing.PointF(left, p.Y);
                    ep = new System.Drawing.PointF(right, p.Y);
                }
            }
            else
            {
                // A zero v gives false. A vertical line spans the full height at p.X, from the
                // bottom edge (Y + Height) to the top edge (Y).
                if ((double)y == 0.0 || !((double)p.X >= (double)left - (double)tolerance) || !((double)p.X <= (double)right + (double)tolerance))
                    return false;
                sp = new System.Drawing.PointF(p.X, bottom);
                ep = new System.Drawing.PointF(p.X, top1);
            }
            // The ends are swapped when IsParallel reports that sp->ep points against v, so the
            // clipped segment runs in v's direction. If IsParallel returns false under its tight
            // tolerance, the order stays as found.
            bool isInversion = false;
            float aheadX = (float)((double)v.X + (double)p.X);
            float aheadY = (float)((double)v.Y + (double)p.Y);
            System.Drawing.PointF point2 = new System.Drawing.PointF(aheadX, aheadY);
            if (Calc.IsParallel(p, point2, sp, ep, ref isInversion) && isInversion)
                Calc.Swap<System.Drawing.PointF>(ref sp, ref ep);
            return true;
        }

        /// <summary>
        /// Clips the segment pointS-&gt;pointE to range. It first narrows range to the overlap with
        /// the segment's bounding box, then clips the infinite line through the segment against
        /// that overlap, so the result stays within both the segment's span and the range.
        /// </summary>
        public static bool GetClipLine(
          System.Drawing.RectangleF range,
          System.Drawing.PointF pointS,
          System.Drawing.PointF pointE,
          ref System.Drawing.PointF outputS,
          ref System.Drawing.PointF outputE)
        {
            System.Drawing.RectangleF rectangleF = new System.Drawing.RectangleF(System.Math.Min(pointS.X, pointE.X), System.Math.Min(pointS.Y, pointE.Y), System.Math.Abs(pointS.X - pointE.X), System.Math.Abs(pointS.Y - pointE.Y));
            // RectangleF.Intersect yields an empty rectangle when there is no overlap, which the
            // test below rejects. A horizontal or vertical segment has a flat bounding box, and
            // its overlap is zero in only one dimension, so it passes.
            range.Intersect(rectangleF);
            if ((double)range.Width == 0.0 && (double)range.Height == 0.0)
                return false;
            // If the overlap is the whole bounding box, the segment lies inside range and its
            // endpoints are returned unchanged, with no clipping.
            if (rectangleF == range)
            {
                outputS = pointS;
                outputE = pointE;
                return true;
            }
            // The direction is pointE - pointS, so GetClipXLine's final swap orders the output
            // from the pointS side toward pointE.
            System.Drawing.PointF v = new System.Drawing.PointF(pointE.X - pointS.X, pointE.Y - pointS.Y);
            return Calc.GetClipXLine(range, pointS, v, ref outputS, ref outputE);
        }

        /// <summary>
        /// Compares the XY lengths of sp - p and ep - p, and returns sp on a tie. GetFarPoint also
        /// returns sp on a tie.
        /// </summary>
        public static System.Drawing.PointF GetNearPoint(System.Drawing.PointF sp, System.Drawing.PointF ep, System.Drawing.PointF p)
        {
            PointF pointF1 = new PointF(sp);
            PointF pointF2 = new PointF(ep);
            PointF pointF3 = new PointF(p);
            return (pointF1 - pointF3).LengthXY() <= (float)(pointF2 - pointF3).LengthXY() ? sp : ep;
        }

        public static System.Drawing.PointF GetFarPoint(System.Drawing.PointF sp, System.Drawing.PointF ep, System.Drawing.PointF p)
        {
            PointF pointF1 = new PointF(sp);
            PointF pointF2 = new PointF(ep);
            PointF pointF3 = new PointF(p);
            return (pointF1 - pointF3).LengthXY() >= (float)(pointF2 - pointF3).LengthXY() ? sp : ep;
        }

        public static void Swap<TInput>(ref TInput value1, ref TInput value2)
        {
            TInput input = value1;
            value1 = value2;
            value2 = input;
        }

        public static double InchToMillimeter(double inch) => inch * 25.4;

        public static double MillimeterToInch(double millimeter) => millimeter / 25.4;

        /// <summary>
        /// Unpacks a Windows message lParam with x in the low 16 bits and y in the next 16. Each
        /// part is cast to short, so coordinates keep their sign. For example, 0x0005FFFE gives x =
        /// -2 and y = 5. On 64-bit, only the low 32 bits are used.
        /// </summary>
        public static System.Drawing.Point LParamToPoint(IntPtr lParam)
        {
            int int32 = unchecked((int)lParam.ToInt64());
            return new System.Drawing.Point((int)(short)int32, (int)(short)(int32 >> 16));
        }
    }
}
