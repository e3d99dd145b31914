/*
 * Represents a segment in 3D space as two mutable endpoints S and E, and gathers static geometry
 * routines on raw endpoint pairs, with instance overloads that pass S and E to them. The
 * projection routines reduce to an interpolater t, where s + (e - s) * t gives the point, so the
 * On-segment variants clamp or reject t outside 0..1. The XY variants drop or zero Z before
 * working. The distance, overlap, split and clip routines build on the projection and on-line
 * tests. Tolerances are mostly a fixed 0.001, 0.05 in clipping, and Calc.IsNearZero's own default
 * elsewhere.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace ValleLia.Math
{
    /// <summary>
    /// Line 構造体 (線分を表す構造体)
    /// </summary>
    [Serializable]
    public struct Line
    {
        /// <summary>
        /// Start point. It is a public field, so Line is a mutable struct: changes made through a
        /// copy, such as a value read out of a collection, do not reach the stored line.
        /// </summary>
        public Point S;
        public Point E;

        public Line(Point s, Point e)
        {
            S = s;
            E = e;
        }

        /// <summary>
        /// Both ends are set to Point.Empty. IsEmpty recognises exactly this pair, so a real
        /// segment whose ends both equal Point.Empty cannot be told apart from it.
        /// </summary>
        public static Line Empty
        {
            get
            {
                return new Line(Point.Empty, Point.Empty);
            }
        }
        /// <summary>
        /// Average of the two ends, computed afresh from the current S and E on every read.
        /// </summary>
        public Point Middle
        {
            get
            {
                return (S + E) * 0.5;
            }
        }
        /// <summary>
        /// Direction from S toward E through UnitVector, so it flips when S and E are swapped.
        /// </summary>
        public Point Vector
        {
            get
            {
                return (E - S).UnitVector();
            }
        }
        public bool IsEmpty
        {
            get
            {
                if (S == Point.Empty && E == Point.Empty)
                    return true;

                return false;
            }
        }
        public void Set(Point s, Point e)
        {
            S = s;
            E = e;
        }
        /// <summary>
        /// Recentres the segment: each end is placed length / 2 along Vector from the old Middle,
        /// so the result keeps the same line direction and midpoint.
        /// </summary>
        public void Extends(double length)
        {
            Point vector = Vector * length / 2.0;
            // Middle is cached before S is overwritten. Reading the property after the next line
            // would use the new S and shift the centre used for E.
            Point m = Middle;
            S = m - vector;
            E = m + vector;
        }

        public double Length()
        {
            Point vector = E - S;
            return vector.Length();
        }
        /// <summary>
        /// Length measured after mapping by toPlane, delegated to Point.DistanceXY.
        /// </summary>
        public double LengthXY(Matrix toPlane)
        {
            return S.DistanceXY(E, toPlane);
        }
        public double LengthXY()
        {
            return (E - S).LengthXY();
        }
        /// <summary>
        /// Shortest distance between segments s1-e1 and s2-e2. A near-degenerate segment is treated
        /// as a point and measured to its clamped projection on the other segment. Otherwise the
        /// two direction vectors give a 2x2 system, and its determinant decides between the
        /// parallel case and solving for the closest parameters t and s.
        /// </summary>
        public static double Distance(Point s1, Point e1, Point s2, Point e2)
        {
            double ret;

            Point d1 = e1 - s1;
            // A first segment within 0.001 of zero length (IsNear) collapses to s1. The result is
            // then the distance from s1 to its nearest point on the second segment.
            if (d1.IsNear(0.001))
            {
                return (s1 - Line.ProjectOnSegment(s2, e2, s1)).Length();
            }

            Point d2 = e2 - s2;
            // Likewise, a near-zero second segment collapses to s2 and is measured against the
            // first segment.
            if (d2.IsNear(0.001))
            {
                return (s2 - Line.ProjectOnSegment(s1, e1, s2)).Length();
            }

            // 線分が張る二次元平面の計量テンソル
            double g11 = d1.LengthSq();
            double g22 = d2.LengthSq();
            double g12 = Point.Valvavan(d1, d2);
            double g11g22 = g11 * g22;
            // The determinant combines the two squared lengths with g12. The next test compares it
            // with a tolerance proportional to g11 * g22, so the threshold grows with the size of
            // both segments.
            double det = g11g22 - g12 * g12;

            // Near-singular case: no unique closest pair is solved for. The minimum is taken over
            // all four endpoint-to-endpoint distances and all four endpoint-to-segment distances.
            if (Calc.IsNearZero(det, g11g22 * 3.04617419786709e-06))
            {
                ret = (s1 - s2).Length();
                ret = System.Math.Min((s1 - e2).Length(), ret);
                ret = System.Math.Min((e1 - s2).Length(), ret);
                ret = System.Math.Min((e1 - e2).Length(), ret);
                ret = System.Math.Min(DistanceToSegment(s1, s2, d2, g22), ret);
                ret = System.Math.Min(DistanceToSegment(e1, s2, d2, g22), ret);
                ret = System.Math.Min(DistanceToSegment(s2, s1, d1, g11), ret);
                ret = System.Math.Min(DistanceToSegment(e2, s1, d1, g11), ret);
            }
            else
            {
                Point pos = s1 - s2;
                double b = Point.Valvavan(d1, pos);
                double c = Point.Valvavan(d2, pos);
                // t parameterises the first segment (s1 + d1 * t) and s the second (s2 + d2 * s).
                // Both come from division by det, which the branch above keeps away from near
                // zero.
                double t = (g12 * c - g22 * b) / det;
                double s = (g11 * c - g12 * b) / det;

                // Only when both parameters fall inside 0..1 do the two points lie on the segments
                // themselves. Otherwise the four clamped endpoint-to-segment distances are used
                // instead.
                if (0.0 <= t && t <= 1.0 &&
                    0.0 <= s && s <= 1.0)
                {
                    ret = (s1 + d1 * t - (s2 + d2 * s)).Length();
                }
                else
                {
                    ret = DistanceToSegment(s1, s2, d2, g22);
                    ret = System.Math.Min(DistanceToSegment(e1, s2, d2, g22), ret);
                    ret = System.Math.Min(DistanceToSegment(s2, s1, d1, g11), ret);
                    ret = System.Math.Min(DistanceToSegment(e2, s1, d1, g11), ret);
                }
            }

            return ret;
        }
        // 点から s を始点とし d を方向とする線分までの距離
        private static double DistanceToSegment(Point point, Point s, Point d, double lengthSq)
        {
            // The parameter is clamped to 0..1, so the nearest point never leaves the segment.
            // lengthSq must be nonzero; callers reach this only after the near-zero length checks
            // on d1 and d2.
            double t = Calc.Clamp(Point.Valvavan(point - s, d) / lengthSq, 0.0, 1.0);
            return (point - (s + d * t)).Length();
        }
        public double Distance(Point s, Point e)
        {
            return Distance(S, E, s, e);
        }
        public double Distance(Line line)
        {
            return Distance(S, E, line.S, line.E);
        }
        /// <summary>
        /// Distance from point to the infinite line through s and e, not clamped to the segment. p
        /// is point relative to s, and the result is the square root of length squared minus the
        /// squared Valvavan of the unit direction with p.
        /// </summary>
        public static double Distance(Point s, Point e, Point point)
        {
            Point vec = new Point(e.X - s.X, e.Y - s.Y, e.Z - s.Z);
            Point p = new Point(point.X - s.X, point.Y - s.Y, point.Z - s.Z);
            vec.Normalize();

            double length = p.Length();
            // A point coinciding with s returns 0 directly.
            if (length <= 0.0)
            {
                return 0.0;
            }

            double valvavan = Point.Valvavan(vec, p);
            // Guards the square root. When length does not exceed the absolute Valvavan, length *
            // length - valvavan * valvavan is zero or negative, possibly from rounding, and
            // Math.Sqrt would return NaN, so 0 is returned instead.
            if (length <= System.Math.Abs(valvavan))
            {
                return 0.0;
            }

            return System.Math.Sqrt(length * length - valvavan * valvavan);
        }

        public double Distance(Point point)
        {
            return Distance(S, E, point);
        }

        /// <summary>
        /// Same infinite-line distance as Distance(s, e, point), but Z is set to 0 on both the
        /// direction and the offset, so height differences are ignored.
        /// </summary>
        public static double DistanceXY(Point s, Point e, Point point)
        {
            Point vec = new Point(e.X - s.X, e.Y - s.Y, 0.0);
            Point p = new Point(point.X - s.X, point.Y - s.Y, 0.0);
            vec.Normalize();

            double length = p.Length();
            if (length <= 0.0)
            {
                return 0.0;
            }

            double valvavan = Point.Valvavan(vec, p);
            if (length <= System.Math.Abs(valvavan))
            {
                return 0.0;
            }

            return System.Math.Sqrt(length * length - valvavan * valvavan);
        }
        public double DistanceXY(Point point)
        {
            return DistanceXY(S, E, point);
        }

        public double AngleXY()
        {
            return (E - S).AngleXY();
        }

        /// <summary>
        /// Interpolater 0 gives s, 1 gives e, and values outside 0..1 extrapolate. For s=(0,0,0),
        /// e=(10,0,0) and 0.25, the result is (2.5,0,0).
        /// </summary>
        public static Point Lerp(Point s, Point e, double interpolater)
        {
            return s + ((e - s) * interpolater);
        }
        public Point Lerp(double interpolater)
        {
            return S + ((E - S) * interpolater);
        }
        /// <summary>
        /// Finds the interpolater of point along s-e as seen after transforming by mat, but returns
        /// a point on the untransformed s-e line. When the transformed ends coincide in XY within
        /// 0.001, the XY projection would be degenerate, so the plain 3D interpolater on the
        /// original points is used instead.
        /// </summary>
        public static Point Project(Matrix mat, Point s, Point e, Point point)
        {
            Point a = s * mat;
            Point b = e * mat;

            double interpolater;

            if ((a - b).IsNearXY(0.001))
            {
                interpolater = GetProjectInterpolater(s, e, point);
            }
            else
            {
                Point tempPoint = point * mat;
                interpolater = GetProjectInterpolaterXY(a, b, tempPoint);
            }

            // The interpolater found in transformed space is applied to the original s and e.
            return s + ((e - s) * interpolater);
        }
        public static Point Project(Point s, Point e, Point point)
        {
            double interpolater = GetProjectInterpolater(s, e, point);
            return s + ((e - s) * interpolater);
        }
        public Point Project(Point point)
        {
            return Project(S, E, point);
        }
        /// <summary>
        /// Only the interpolater is computed in toPlane space. The returned point is interpolated
        /// between the untransformed s and e, so its Z follows the original segment.
        /// </summary>
        public static Point ProjectXY(Point s, Point e, Point point, Matrix toPlane)
        {
            Point tp = point * toPlane;
            Point te = e * toPlane;

            double t = GetProjectInterpolaterXY(s * toPlane, te, tp);

            return s + ((e - s) * t);
        }
        public Point ProjectXY(Point point, Matrix toPlane)
        {
            return ProjectXY(S, E, point, toPlane);
        }

        /// <summary>
        /// A null input yields an empty PointArray rather than null. Each point maps, in order, to
        /// its XY projection onto the infinite s-e line, with Z taken from interpolating s and e.
        /// </summary>
        public static PointArray ProjectXY(Point s, Point e, PointArray points)
        {
            PointArray retPoints = new PointArray();

            if (points != null)
            {
                for (int i = 0; i < points.Count; i++)
                {
                    Point outP = points[i];

                    double t = GetProjectInterpolaterXY(s, e, outP);

                    Point newp = s + ((e - s) * t);

                    retPoints.Add(newp);
                }
            }

            return retPoints;
        }
        public PointArray ProjectXY(PointArray points)
        {
            return ProjectXY(S, E, points);
        }
        public static Point ProjectXY(Point s, Point e, Point point)
        {
            double t = GetProjectInterpolaterXY(s, e, point);

            return s + ((e - s) * t);
        }
        public Point ProjectXY(Point point)
        {
            return ProjectXY(S, E, point);
        }
        /// <summary>
        /// Unlike Project, the interpolater is limited to the segment: values at or below 0 return
        /// s exactly, and values at or above 1 return e exactly.
        /// </summary>
        public static Point ProjectOnSegment(Point s, Point e, Point point)
        {
            double t = GetProjectInterpolater(s, e, point);

            if (t <= 0.0)
            {
                return s;
            }

            if (t >= 1.0)
            {
                return e;
            }

            return s + ((e - s) * t);
        }
        public Point ProjectOnSegment(Point point)
        {
            return ProjectOnSegment(S, E, point);
        }
        public static Point ProjectXYOnSegment(Point s, Point e, Point point)
        {
            double t = GetProjectInterpolaterXY(s, e, point);

            if (t <= 0.0)
            {
                return s;
            }

            if (t >= 1.0)
            {
                return e;
            }

            return s + ((e - s) * t);
        }
        public Point ProjectXYOnSegment(Point point)
        {
            return ProjectXYOnSegment(S, E, point);
        }
        /// <summary>
        /// Returns the unclamped parameter t of point along s-e. After vec is normalised, its
        /// Valvavan with the offset is divided by the length a second time, so the value can be
        /// used directly in s + (e - s) * t. A zero-length segment returns 0, which maps every
        /// point to s.
        /// </summary>
        public static double GetProjectInterpolater(Point s, Point e, Point point)
        {
            Point vec = new Point(e.X - s.X, e.Y - s.Y, e.Z - s.Z);
            double length = vec.Length();

            if (length <= 0.0)
            {
                return 0.0;
            }

            vec /= length;

            Point p = point - s;

            return Point.Valvavan(vec, p) / length;
        }
        public double GetProjectInterpolater(Point point)
        {
            return GetProjectInterpolater(S, E, point);
        }
        /// <summary>
        /// XY version: Z is dropped from both the direction and the offset, so height has no effect
        /// on t. A segment whose ends share X and Y returns 0.
        /// </summary>
        public static double GetProjectInterpolaterXY(Point s, Point e, Point point)
        {
            Point vec = new Point(e.X - s.X, e.Y - s.Y, 0.0);
            double length = vec.Length();

            if (length <= 0.0)
            {
                return 0.0;
            }

            vec /= length;

            Point p = new Point(point.X - s.X, point.Y - s.Y, 0.0);

            return Point.Valvavan(vec, p) / length;
        }

        public double GetProjectInterpolaterXY(Point point)
        {
            return GetProjectInterpolaterXY(S, E, point);
        }

        /// <summary>
        /// Crosses two 3D lines. It rotates all four points about Z and then about X by angles
        /// derived from the Cross result p, intersects the rotated lines in XY, and rotates back.
        /// On success outline.S takes its Z from rotated s1 and outline.E from rotated s2, sharing
        /// the crossing's X and Y. outline is left untouched whenever false is returned.
        /// </summary>
        public static bool GetCrossPoint(Point s1, Point e1, Point s2, Point e2, ref Line outline)
        {
            Point v1 = (s1 - e1).UnitVector();
            Point v2 = (s2 - e2).UnitVector();

            // Both directions must be non-degenerate. A near-zero-length segment falls through to
            // false.
            if (!Calc.IsNearZero(v1.Length()) && !Calc.IsNearZero(v2.Length()))
            {
                Point p = Point.Cross(v1, v2);
                // A near-zero Cross result is treated as parallel lines with no single crossing.
                if (Calc.IsNearZero(p.Length()))
                {
                    return false;
                }
                else
                {
                    Matrix m = Matrix.Identity;
                    double zr = 0.0;
                    double xr = 0.0;
                    // Angles are in degrees: xr converts Atan's radians by 180 / PI. When p is
                    // near zero in XY, both angles stay 0 and the rotations below are by 0
                    // degrees.
                    if (!p.IsNearXY(0.001))
                    {
                        Point tp = p;
                        zr = (90.0 - tp.AngleXY());
                        m = Matrix.RotationZ(zr);
                        tp = m.MultiplyTo(tp);
                        xr = 90.0 - ((System.Math.Atan(tp.Z / tp.Y) / System.Math.PI) * 180.0);
                    }
                    // The Z rotation is applied before the X rotation. The inverse below undoes X
                    // first and then Z; rotations generally do not commute, so swapping that order
                    // would not restore the original frame.
                    m = Matrix.RotationZ(zr);
                    Point p1 = m.MultiplyTo(s1);
                    Point q1 = m.MultiplyTo(e1);
                    Point p2 = m.MultiplyTo(s2);
                    Point q2 = m.MultiplyTo(e2);
                    m = Matrix.RotationX(xr);
                    p1 = m.MultiplyTo(p1);
                    q1 = m.MultiplyTo(q1);
                    p2 = m.MultiplyTo(p2);
                    q2 = m.MultiplyTo(q2);

                    Point crossp = new Point();

                    // checkParallel is false because parallel lines were already rejected by the
                    // Cross test above.
                    if (GetCrossPointXY(p1, q1, p2, q2, false, ref crossp))
                    {
                        double x, y;

                        x = crossp.X;
                        y = crossp.Y;
                        // Both output ends share the crossing's rotated X and Y; only their Z
                        // values differ before rotating back.
                        outline.S.X = x;
                        outline.S.Y = y;
                        outline.S.Z = p1.Z;
                        outline.E.X = x;
                        outline.E.Y = y;
                        outline.E.Z = p2.Z;

                        // Inverse rotations are applied in reverse order: X by -xr first, then Z
                        // by -zr.
                        m = Matrix.RotationX(-xr);

                        Point tmp;

                        tmp = m.MultiplyTo(outline.S);
                        outline.S = tmp;
                        tmp = m.MultiplyTo(outline.E);
                        outline.E = tmp;
                        m = Matrix.RotationZ(-zr);
                        tmp = m.MultiplyTo(outline.S);
                        outline.S = tmp;
                        tmp = m.MultiplyTo(outline.E);
                        outline.E = tmp;
                        return true;
                    }
                }
            }

            return false;
        }
        //
        // 現在の線分と指定された s1-e1 線との交点を求める
        //  戻り値：交点が見つかった場合は true 見つからない場合は false
        //
        public bool GetCrossPoint(Point s1, Point e1, ref Line outline)
        {
            return GetCrossPoint(S, E, s1, e1, ref outline);
        }
        public bool GetCrossPoint(Line line, ref Line outline)
        {
            return GetCrossPoint(S, E, line.S, line.E, ref outline);
        }
        //
        // XY 平面上での２直線/線分の交点を求める関数
        // checkParallel : 始めに平行なら交点なしと判断するか
        //
        //  戻り値：交点が見つかった場合は true 見つからない場合は false
        //
        public static bool GetCrossPointXY(Point s1, Point e1, Point s2, Point e2, bool checkParallel, ref Point crossPoint)
        {
            // When requested, parallel directions are rejected up front through
            // Point.IsParallelXY. Otherwise, parallel lines are caught by the slope comparison or
            // the final fallthrough.
            if (checkParallel == true)
            {
                if (Point.IsParallelXY(e1 - s1, e2 - s2))
                {
                    return false; // 平行なら交点なしと判断
                }
            }

            double x13 = s1.X;
            double dx13 = e1.X - x13;
            double y13 = s1.Y;
            double dy13 = e1.Y - y13;

            double x24 = s2.X;
            double dx24 = e2.X - x24;
            double y24 = s2.Y;
            double dy24 = e2.Y - y24;

            // Crossing of the two infinite lines, not the segments. Only X and Y of crossPoint are
            // written; Z keeps its prior value. When neither line is vertical, slopes and
            // intercepts give x directly: with s1=(0,0), e1=(2,2), s2=(0,2), e2=(2,0), the slopes
            // are 1 and -1, b13=0, x=(2-0)/2=1 and y=1.
            if (!Calc.IsNearZero(dx13) && !Calc.IsNearZero(dx24))
            {
                double slope13 = dy13 / dx13;
                double slope24 = dy24 / dx24;
                double slopeDif = slope13 - slope24;

                // Slopes equal within tolerance mean parallel or coincident lines, which are
                // reported as no crossing.
                if (Calc.IsNearZero(slopeDif))
                {
                    return false;
                }

                double b13 = y13 - x13 * slope13;
                double x = (y24 - x24 * slope24 - b13) / slopeDif;
                double y = x * slope13 + b13;

                crossPoint.X = x;
                crossPoint.Y = y;
            }
            else if (!Calc.IsNearZero(dx13) && !Calc.IsNearZero(dy24))
            {
                // The second line has near-zero X extent but some Y extent, so the crossing lies
                // at x = x24 on the first line.
                double slope13 = dy13 / dx13;

                double x = x24;
                double y = y13 - x13 * slope13 + x * slope13;

                crossPoint.X = x;
                crossPoint.Y = y;
            }
            else if (!Calc.IsNearZero(dx24) && !Calc.IsNearZero(dy13))
            {
                // The first line has near-zero X extent, so the crossing lies at x = x13 on the
                // second line.
                double slope24 = dy24 / dx24;

                double x = x13;
                double y = y24 - x24 * slope24 + x * slope24;

                crossPoint.X = x;
                crossPoint.Y = y;
            }
            else
            {
                // Reached when both lines are vertical, or a line has near-zero extent, so no
                // single crossing exists.
                return false;
            }

            return true;
        }
        //
        // XY 平面上での２直線/線分の交点を求める関数
        //  戻り値：交点が見つかった場合は true 見つからない場合は false
        //
        public static bool GetCrossPointXY(Point s1, Point e1, Point s2, Point e2, ref Point crossPoint)
        {
            return GetCrossPointXY(s1, e1, s2, e2, false, ref crossPoint);
        }
        public bool GetCrossPointXY(Point s1, Point e1, ref Point crossPoint)
        {
            return GetCrossPointXY(S, E, s1, e1, false, ref crossPoint);
        }
        public bool GetCrossPointXY(Line line, ref Point crossPoint)
        {
            return GetCrossPointXY(S, E, line.S, line.E, false, ref crossPoint);
        }
        /// <summary>
        /// A crossing of the infinite lines is accepted only if it lies on both segments in XY
        /// (IsOnLineXY, tolerance 0.001). With edgeIncluded false, a crossing within 0.001 in XY of
        /// any of the four endpoints is rejected, so segments that only touch at an end return
        /// false. crossPoint may already be written when false is returned.
        /// </summary>
        public static bool GetCrossPointOnSegmentXY(Point s1, Point e1, Point s2, Point e2, ref Point crossPoint, bool edgeIncluded)
        {
            if (GetCrossPointXY(s1, e1, s2, e2, false, ref crossPoint))
            {
                if (IsOnLineXY(s1, e1, crossPoint) && IsOnLineXY(s2, e2, crossPoint))
                {
                    Point temp;
                    if (edgeIncluded == false)
                    {
                        temp = s1 - crossPoint;
                        if (temp.IsNearXY(0.001))
                        {
                            return false;
                        }

                        temp = e1 - crossPoint;
                        if (temp.IsNearXY(0.001))
                        {
                            return false;
                        }

                        temp = s2 - crossPoint;
                        if (temp.IsNearXY(0.001))
                        {
                            return false;
                        }

                        temp = e2 - crossPoint;
                        if (temp.IsNearXY(0.001))
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }

            return false;
        }
        //
        // XY 平面上の s-e 上で p から v の方向に下ろした点が s-e の線分上に存在し、かつその線分上での座標を求める
        //  戻り値：下ろした点が線分上に存在するなら true し
        //          そうでないなら false
        //  point : 線分上での下ろした点の位置を返す
        //
        public static bool GetProjectPointOnSegmentInXY(Point s, Point e, Point p, Point v, ref Point point)
        {
            // Intersects the segment's line with the line through p along v in XY, then tests the
            // hit against the segment. In case 1 neither the segment nor v has near-zero X extent,
            // so both slopes exist and the lines meet where the two intercept forms agree.
            if (!Calc.IsNearZero(e.X - s.X) && !Calc.IsNearZero(v.X))
            {
                double m0 = (s.Y - e.Y) / (s.X - e.X);
                double m1 = v.Y / v.X;
                // Equal slopes mean parallel lines, so there is no single foot point.
                if (m0 == m1)
                {
                    return false;
                }

                double b0 = (s.Y - s.X * m0);
                double x = (p.Y - p.X * m1 - b0) / (m0 - m1);
                double y = x * m0 + b0;
                // t is the fraction along the segment measured in X. It is used both for the range
                // test and to interpolate Z. For s=(0,0), e=(4,0) and a hit at x=1, t is 0.25.
                double t = (x - s.X) / (e.X - s.X);

                // A hit at or before s is still accepted when it lies within 0.001 of s in XY;
                // otherwise it is off the segment. The same rule applies past e.
                if (t <= 0.0)
                {
                    Point tempPoint = new Point(0, 0, 0);
                    tempPoint.X = x;
                    tempPoint.Y = y;
                    tempPoint.Z = 0.0;
                    Point dif = s - tempPoint;
                    if (!dif.IsNearXY(0.001))
                    {
                        return false;
                    }
                }

                if (t >= 1.0)
                {
                    Point tempPoint = new Point(0, 0, 0);
                    tempPoint.X = x;
                    tempPoint.Y = y;
                    tempPoint.Z = 0.0;
                    Point dif = e - tempPoint;
                    if (!dif.IsNearXY(0.001))
                    {
                        return false;
                    }
                }

                point.X = x;
                point.Y = y;
                // X and Y come from the XY intersection, while Z is interpolated along the segment
                // with t.
                point.Z = (e.Z - s.Z) * t + s.Z;

                return true;
            }
            else if (!Calc.IsNearZero(e.X - s.X) && !Calc.IsNearZero(v.Y))
            {
                // Case 2 is reached with the segment not vertical but v.X near zero, so the foot
                // lies straight along Y at x = p.X.
                double m0 = (s.Y - e.Y) / (s.X - e.X);
                double x = p.X;
                double b0 = s.Y - s.X * m0;
                double y = b0 + m0 * x;
                double t = (x - s.X) / (e.X - s.X);

                if (t <= 0.0)
                {
                    Point tempPoint = new Point(0, 0, 0);
                    tempPoint.X = x;
                    tempPoint.Y = y;
                    tempPoint.Z = 0.0;
                    Point dif = s - tempPoint;
                    if (!dif.IsNearXY(0.001))
                    {
                        return false;
                    }
                }
                else if (t >= 1.0)
                {
                    Point tempPoint = new Point(0, 0, 0);
                    tempPoint.X = x;
                    tempPoint.Y = y;
                    tempPoint.Z = 0.0;
                    Point dif = e - tempPoint;
                    if (!dif.IsNearXY(0.001))
                    {
                        return false;
                    }
                }

                point.X = x;
                point.Y = y;
                point.Z = (e.Z - s.Z) * t + s.Z;

                return true;
            }
            else if (!Calc.IsNearZero(v.X) && !Calc.IsNearZero(e.Y - s.Y))
            {
                // Case 3 is reached with v.X nonzero, so the earlier cases failed because the
                // segment has near-zero X extent. The segment is vertical at x = s.X, and t is
                // measured in Y instead.
                double m1 = v.Y / v.X;
                double x = s.X;
                double b1 = p.Y - p.X * m1;
                double y = b1 + m1 * x;
                double t = (y - s.Y) / (e.Y - s.Y);

                if (t <= 0.0)
                {
                    Point tempPoint = new Point(0, 0, 0);
                    tempPoint.X = x;
                    tempPoint.Y = y;
                    tempPoint.Z = 0.0;
                    Point dif = s - tempPoint;
                    if (!dif.IsNearXY(0.001))
                    {
                        return false;
                    }
                }
                else if (t >= 1.0)
                {
                    Point tempPoint = new Point(0, 0, 0);
                    tempPoint.X = x;
                    tempPoint.Y = y;
                    tempPoint.Z = 0.0;
                    Point dif = e - tempPoint;
                    if (!dif.IsNearXY(0.001))
                    {
                        return false;
                    }
                }

                point.X = x;
                point.Y = y;
                point.Z = (e.Z - s.Z) * t + s.Z;

                return true;
            }
            // No usable pair of directions, for example a v with near-zero X and Y, or a segment
            // with near-zero extent in both X and Y.
            return false;
        }
        /// <summary>
        /// Lineを移動
        /// </summary>
        /// <param name="vector">移動ベクトル</param>
        public void Move(Point vector)
        {
            S += vector;
            E += vector;
        }
        /// <summary>
        /// Lineを回転
        /// </summary>
        /// <param name="mat">回転行列</param>
        public void Rotate(Matrix mat)
        {
            // Same operation as Transform and the Matrix overload of op_MultiplicationAssignment.
            S *= mat;
            E *= mat;
        }
        /// <summary>
        /// Lineを拡大
        /// </summary>
        /// <param name="scale">拡大倍率</param>
        public void Scale(double scale)
        {
            S *= scale;
            E *= scale;
        }
        /// <summary>
        /// Lineを反転
        /// </summary>
        /// <param name="x">x軸周りの反転</param>
        /// <param name="y">y軸周りの反転</param>
        /// <param name="z">z軸周りの反転</param>
        public void Reverse(bool x, bool y, bool z)
        {
            // Each end is changed in place through its own field, with the axis flags passed on
            // unchanged.
            S.Reverse(x, y, z);
            E.Reverse(x, y, z);
        }
        public void RotateX(double angle)
        {
            S.RotateX(angle);
            E.RotateX(angle);
        }
        public void RotateY(double angle)
        {
            S.RotateY(angle);
            E.RotateY(angle);
        }
        public void RotateZ(double angle)
        {
            S.RotateZ(angle);
            E.RotateZ(angle);
        }
        public void Transform(Matrix mat)
        {
            S *= mat;
            E *= mat;
        }
        /// <summary>
        /// Rectangle情報取得　XY平面射影時の値として取得する
        /// </summary>
        /// <returns>Rectangle情報</returns>
        public RectangleF GetRangeOnXY()
        {
            // Builds the XY bounding box with non-negative width and height, whichever end has the
            // smaller coordinate. Z is ignored and values are narrowed to float. For S=(5,1) and
            // E=(2,4), the result is X=2, Y=1, Width=3, Height=3.
            RectangleF info = new RectangleF(0, 0, 0, 0);
            double x1 = S.X;
            double x2 = E.X;
            if (x1 < x2)
            {
                info.X = (float)x1;
                info.Width = (float)(E.X - S.X);
            }
            else
            {
                info.X = (float)x2;
                info.Width = (float)(S.X - E.X);
            }

            double y1 = S.Y;
            double y2 = E.Y;
            if (y1 < y2)
            {
                info.Y = (float)y1;
                info.Height = (float)(E.Y - S.Y);
            }
            else
            {
                info.Y = (float)y2;
                info.Height = (float)(S.Y - E.Y);
            }
            return info;
        }

        // (P) が線分[SE]に乗っていれば true、乗っていなければ false
        public static bool IsOnLine(Point s, Point e, Point p, double epsilon, ref double interpolater)
        {
            // -1 is stored before any check. A false from the distance test therefore leaves -1,
            // while a false from the later range test leaves the computed t.
            interpolater = -1.0;

            double dist = Line.Distance(s, e, p);

            // The distance is to the infinite line, so this only screens out points off the line.
            // The segment bounds are checked afterward.
            if (!Calc.IsNearZero(dist, epsilon))
            {
                return false;
            }

            double t;
            Point dif = s - p;
            // Endpoint matches within epsilon are accepted before the range test. A point slightly
            // beyond an end, but within epsilon of it, still counts and reports exactly 0 or 1.
            if (dif.IsNear(epsilon))
            {
                interpolater = 0.0;
                return true;
            }

            dif = e - p;
            if (dif.IsNear(epsilon))
            {
                interpolater = 1.0;
                return true;
            }

            t = Line.GetProjectInterpolater(s, e, p);
            interpolater = t;

            if (t < 0.0 || t > 1.0)
            {
                return false;
            }

            return true;
        }
        public static bool IsOnLine(Point s, Point e, Point p, double epsilon)
        {
            double dummy = -1.0;

            return IsOnLine(s, e, p, epsilon, ref dummy);
        }
        public static bool IsOnLine(Point s, Point e, Point p)
        {
            double dummy = -1.0;

            return IsOnLine(s, e, p, 0.001, ref dummy);
        }
        public bool IsOnLine(Point p, double epsilon)
        {
            return IsOnLine(S, E, p, epsilon);
        }
        public bool IsOnLine(Point p)
        {
            return IsOnLine(S, E, p);
        }
        /// <summary>
        /// Flattens all three points to Z = 0 and reuses the 3D test, so points at any height above
        /// or below the segment still count as on it.
        /// </summary>
        public static bool IsOnLineXY(Point s, Point e, Point p, double epsilon)
        {
            Point ts = new Point(s.X, s.Y, 0.0);
            Point te = new Point(e.X, e.Y, 0.0);
            Point tp = new Point(p.X, p.Y, 0.0);

            return IsOnLine(ts, te, tp, epsilon);
        }
        public static bool IsOnLineXY(Point s, Point e, Point p)
        {
            Point ts = new Point(s.X, s.Y, 0.0);
            Point te = new Point(e.X, e.Y, 0.0);
            Point tp = new Point(p.X, p.Y, 0.0);

            return IsOnLine(ts, te, tp);
        }
        public bool IsOnLineXY(Point p, double epsilon)
        {
            return IsOnLineXY(S, E, p, epsilon);
        }
        public bool IsOnLineXY(Point p)
        {
            return IsOnLineXY(S, E, p);
        }

        // (P) が線分[SE]の両端以外に乗っていれば true、乗っていなければ false
        public static bool IsOnLineExclusionEdge(Point s, Point e, Point p)
        {
            // Rejects points within 0.001 of either end in 3D before the ordinary on-line test, so
            // only interior points qualify.
            Point temp = s - p;
            if (temp.IsNear(0.001))
            {
                return false;
            }

            temp = e - p;
            if (temp.IsNear(0.001))
            {
                return false;
            }

            return IsOnLine(s, e, p);
        }
        public bool IsOnLineExclusionEdge(Point p)
        {
            return IsOnLineExclusionEdge(S, E, p);
        }
        public static bool IsOnLineXYExclusionEdge(Point s, Point e, Point p)
        {
            // Same as IsOnLineExclusionEdge, but the ends are compared with IsNearXY and the
            // on-line test ignores Z.
            Point temp = s - p;
            if (temp.IsNearXY(0.001))
            {
                return false;
            }

            temp = e - p;
            if (temp.IsNearXY(0.001))
            {
                return false;
            }

            return IsOnLineXY(s, e, p);
        }
        public bool IsOnLineXYExclusionEdge(Point p)
        {
            return IsOnLineXYExclusionEdge(S, E, p);
        }

        // s0-e0 と s1-e1 が同一直線上で重なっていれば true、そうでなければ false
        public static bool IsCrossOverLine(Point s0, Point e0, Point s1, Point e1)
        {
            // Both ends of s1-e1 must lie on the infinite s0-e0 line within Calc.IsNearZero's
            // default tolerance.
            double dist = Line.Distance(s0, e0, s1);

            if (!Calc.IsNearZero(dist))
            {
                return false;
            }

            dist = Line.Distance(s0, e0, e1);

            if (!Calc.IsNearZero(dist))
            {
                return false;
            }

            Point temp = s0 - e0;
            Point temp1 = s1 - e1;
            // Collinear segments overlap when no pair of endpoints is farther apart than their
            // combined length. Subtracting 0.001 makes touching count as no overlap: segments of
            // lengths 2 and 3 joined end to end put their far ends 5 apart, which exceeds 4.999.
            double lineLengthCombined = temp1.Length() + temp.Length() - 0.001;
            temp = s0 - s1;

            if (temp.Length() > lineLengthCombined)
            {
                return false;
            }

            temp = s0 - e1;
            if (temp.Length() > lineLengthCombined)
            {
                return false;
            }

            temp = e0 - s1;
            if (temp.Length() > lineLengthCombined)
            {
                return false;
            }

            temp = e0 - e1;
            if (temp.Length() > lineLengthCombined)
            {
                return false;
            }

            return true;
        }
        public bool IsCrossOverLine(Line line)
        {
            return IsCrossOverLine(S, E, line.S, line.E);
        }
        /// <summary>
        /// Length of GetCrossOverLine's result. Non-collinear input gives 0, since both ends of
        /// Line.Empty are equal.
        /// </summary>
        public static double GetCrossOverLength(Point s0, Point e0, Point s1, Point e1)
        {
            Line retLine = GetCrossOverLine(s0, e0, s1, e1);
            return retLine.Length();
        }
        /// <summary>
        /// Returns Line.Empty unless s1 and e1 both lie on the infinite s0-e0 line. Otherwise it
        /// returns GetLongestLine: the span from the lesser start to the greater end along s0-e0's
        /// direction.
        /// </summary>
        public static Line GetCrossOverLine(Point s0, Point e0, Point s1, Point e1)
        {
            double dist = Line.Distance(s0, e0, s1);

            if (!Calc.IsNearZero(dist))
            {
                return Line.Empty;
            }

            dist = Line.Distance(s0, e0, e1);
            if (!Calc.IsNearZero(dist))
            {
                return Line.Empty;
            }

            return Line.GetLongestLine(s0, e0, s1, e1);
        }
        /// <summary>
        /// Retries with the roles swapped when the first attempt yields an Empty line, so the test
        /// also passes when s0 and e0 lie on the s1-e1 line within tolerance but not the other way
        /// round.
        /// </summary>
        public static Line GetCrossOverLine2(Point s0, Point e0, Point s1, Point e1)
        {
            Line line = Line.GetCrossOverLine(s0, e0, s1, e1);
            if (line.IsEmpty == true)
            {
                line = Line.GetCrossOverLine(s1, e1, s0, e0);
            }
            return line;
        }
        /// <summary>
        /// 線と線が重なっている領域を求める
        /// </summary>
        /// <param name="s0">線の開始座標</param>
        /// <param name="e0">線の終了座標</param>
        /// <param name="s1">もう一つの線の開始座標</param>
        /// <param name="e1">もう一つの線の終了座標</param>
        /// <param name="retLine">求めた重なっている領域</param>
        /// <returns>　成否</returns>
        public static bool GetOverlapLine(Point s0, Point e0, Point s1, Point e1, ref Line retLine)
        {
            // retLine is reset to Empty first, so a false return always leaves it Empty.
            Line returnLine = Line.Empty;
            retLine = returnLine;

            if (!IsCrossOverLine(s0, e0, s1, e1))
            {
                return false;
            }

            Point line1vec = (e0 - s0).UnitVector();
            Point line2vec = (e1 - s1).UnitVector();

            Point leftPt, rightPt;

            // The sign of the Valvavan of the two directions chooses which end of s1-e1 becomes
            // the candidate start (rightPt) and which the candidate end (leftPt).
            if (Point.Valvavan(line1vec, line2vec) < 0.0)
            {
                rightPt = e1;
                leftPt = s1;
            }
            else
            {
                rightPt = s1;
                leftPt = e1;
            }

            double rproj = -1;
            Point newStart;
            // Each candidate replaces the matching end of s0-e0 only when it lies on that segment
            // within 0.001. Otherwise the s0-e0 end itself bounds the overlap.
            if (IsOnLine(s0, e0, rightPt, 0.001, ref rproj))
            {
                newStart = rightPt;
            }
            else
            {
                newStart = s0;
            }

            double lproj = -1;
            Point newEnd;
            if (IsOnLine(s0, e0, leftPt, 0.001, ref lproj))
            {
                newEnd = leftPt;
            }
            else
            {
                newEnd = e0;
            }

            Line result = new Line(newStart, newEnd);
            retLine = result;
            return true;
        }
        /// <summary>
        /// ２つの線と線が重なっている領域を求める
        /// </summary>
        /// <param name="line">もう一つの線</param>
        /// <param name="retLine">求めた重なっている領域</param>
        /// <returns>　成否</returns>
        public bool GetOverlapLine(Line line, ref Line retLine)
        {
            return GetOverlapLine(S, E, line.S, line.E, ref retLine);
        }
        /// <summary>
        /// ２つの線と線が重なっている領域を求める
        /// </summary>
        /// <param name="s">もう一つの線の開始座標</param>
        /// <param name="e">もう一つの線の終了座標</param>
        /// <param name="retLine">求めた重なっている領域</param>
        /// <returns>　成否</returns>
        public bool GetOverlapLine(Point s, Point e, ref Line retLine)
        {
            return GetOverlapLine(S, E, s, e, ref retLine);
        }
        /// <summary>
        /// 指定した線の始点と終点がこの線の延長上（XY平面）にあるか判定する
        /// </summary>
        /// <param name="line">判定する別の線</param>
        /// <returns>ある場合true</returns>
        public bool IsSameBorderlineXY(Line line)
        {
            // Both ends of line must lie on this line's infinite XY extension within
            // Calc.IsNearZero's default tolerance. They need not fall inside the segment.
            double dist = DistanceXY(line.S);

            if (!Calc.IsNearZero(dist))
            {
                return false;
            }

            dist = DistanceXY(line.E);
            if (Calc.IsNearZero(dist))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 線から指定した線を削除する、（可能な場合）２つに分割される
        /// </summary>
        /// <param name="deleteLine">削除する線</param>
        /// <returns>分割された線</returns>
        public List<Line> PartialDeletionXY(Line deleteLine)
        {
            // Returns null when the lines are not collinear in XY, or when deleteLine lies wholly
            // at or before S or wholly at or past E. An empty list means deleteLine covers the
            // whole segment.
            if (!IsSameBorderlineXY(deleteLine))
            {
                return null;
            }

            // Positions of deleteLine's ends as interpolaters along this line, where 0 is S and 1
            // is E.
            double i1 = GetProjectInterpolaterXY(deleteLine.S);
            double i2 = GetProjectInterpolaterXY(deleteLine.E);

            if (((i1 <= 0) && (i2 <= 0)) || ((i1 >= 1) && (i2 >= 1)))
            {
                return null;
            }

            List<Line> retList = new List<Line>();

            // Sorted so i1 is the end nearer S, since deleteLine may run in either direction.
            if (i1 > i2)
            {
                double temp = i1;
                i1 = i2;
                i2 = temp;
            }

            if ((i1 <= 0) && (i2 >= 1))
            {
                return retList;
            }

            // The surviving pieces are S to Lerp(i1) and Lerp(i2) to E, each dropped when shorter
            // than 0.001 in XY. For i1 = 0.2 and i2 = 0.6, the result is [S, Lerp(0.2)] and
            // [Lerp(0.6), E]. For i1 = -0.5 and i2 = 0.6, only [Lerp(0.6), E] remains.
            if (i1 > 0)
            {
                Point old = Lerp(i1);
                if ((S - old).IsNearXY(0.001) == false)
                {
                    Line line = new Line(S, old);
                    retList.Add(line);
                }
            }

            if (i2 < 1)
            {
                Point now = Lerp(i2);
                if ((E - now).IsNearXY(0.001) == false)
                {
                    Line line = new Line(now, E);
                    retList.Add(line);
                }
            }
            return retList;
        }

        /// <summary>
        /// Span of two segments along s0-e0's direction. s1-e1 is first ordered to match, then the
        /// start is whichever of s0 and leftPt has the smaller Valvavan with line0vec, and the end
        /// whichever of e0 and rightPt has the larger. GetCrossOverLine checks collinearity first;
        /// the instance overload projects onto this line first.
        /// </summary>
        public static Line GetLongestLine(Point s0, Point e0, Point s1, Point e1)
        {
            Point line0vec = (e0 - s0).UnitVector();
            Point line1vec = (e1 - s1).UnitVector();

            Point leftPt, rightPt;

            if (Point.Valvavan(line0vec, line1vec) < 0.0)
            {
                leftPt = e1;
                rightPt = s1;
            }
            else
            {
                leftPt = s1;
                rightPt = e1;
            }

            Point retStart;
            if (Point.Valvavan(s0, line0vec) < Point.Valvavan(leftPt, line0vec))
            {
                retStart = s0;
            }
            else
            {
                retStart = leftPt;
            }

            Point retEnd;
            if (Point.Valvavan(e0, line0vec) > Point.Valvavan(rightPt, line0vec))
            {
                retEnd = e0;
            }
            else
            {
                retEnd = rightPt;
            }

            Line retLine = new Line(retStart, retEnd);
            return retLine;
        }
        public Line GetLongestLine(Line line)
        {
            Point nn, ns;

            // The other line's ends are projected onto this infinite line first, so the result
            // stays on this line even when line is offset from it.
            nn = this.Project(line.E);
            ns = this.Project(line.S);
            return Line.GetLongestLine(S, E, ns, nn);
        }
        /// <summary>
        /// Reverses orientation, which flips Vector and changes which end the interpolater-based
        /// methods treat as 0.
        /// </summary>
        public void Swap()
        {
            Point temp = S;
            S = E;
            E = temp;
        }

        /// <summary>
        /// Compares the 3D length with epsilon. The parameterless overload uses 0.001, while
        /// IsZeroLengthXY uses Calc.IsNearZero's own default.
        /// </summary>
        public bool IsZeroLength(double epsilon)
        {
            double len = Length();
            return Calc.IsNearZero(len, epsilon);
        }
        public bool IsZeroLength()
        {
            return IsZeroLength(0.001);
        }
        public bool IsZeroLengthXY()
        {
            double len = LengthXY();
            return Calc.IsNearZero(len);
        }
        public bool GetClipLineXY(RectangleF range, ref Line outline)
        {
            // Bounding box of the line in XY. range is a copy, because RectangleF is a struct, so
            // intersecting it here does not change the caller's rectangle.
            RectangleF rect = new RectangleF((float)System.Math.Min(S.X, E.X), (float)System.Math.Min(S.Y, E.Y), (float)System.Math.Abs(S.X - E.X), (float)System.Math.Abs(S.Y - E.Y));
            range.Intersect(rect);

            // Only a result with both width and height zero is rejected. A horizontal or vertical
            // line, whose box has one zero side, can still pass.
            if ((range.Width == 0) && (range.Height == 0))
            {
                return false;
            }

            // When the intersection equals the line's whole box, the line is copied unchanged with
            // its own Z. Every clipped result below has Z = 0.
            if (rect == range)
            {
                outline.S = S;
                outline.E = E;
                return true;
            }
            else
            {
                Point sp = this.S;
                Point ep = this.E - this.S;
                // From here on, range is the overlap of the original range and the line's box, and
                // the crossing tests use that smaller rectangle. bottom is range.Y and top is
                // bottom + Height.
                double left = range.X;
                double right = left + range.Width;
                double bottom = range.Y;
                double top = bottom + range.Height;
                double dx = ep.X;
                double dy = ep.Y;
                bool hitStart = false;
                bool hitEnd = false;
                bool xedge = false;
                bool yedge = false;
                outline.S = sp;
                outline.E = sp;

                // For a sloped line, crossings are tested with x = left and x = right, then with y
                // = top and y = bottom, each with a 0.05 tolerance, filling outline.S first and
                // outline.E second. For S=(0,0), E=(10,10) and range (2,2,4,4): slope 1 and
                // intercept 0, so left gives (2,2) and right gives (6,6).
                if (!Calc.IsNearZero(dx) && !Calc.IsNearZero(dy))
                {
                    double slope = dy / dx;
                    double Intercept = sp.Y - (sp.X * slope);

                    double py = (slope * left) + Intercept;

                    if (py >= (bottom - 0.05) && py <= (top + 0.05))
                    {
                        outline.S = new Point(left, py, 0.0);
                        hitStart = true; // 左端

                        // A side hit within 0.05 of a corner sets xedge (top) or yedge (bottom).
                        // That flag skips the matching horizontal-side test below, so the corner
                        // is not counted twice.
                        if (System.Math.Abs(py - top) <= 0.05)
                        {
                            xedge = true; // 上端
                        }

                        if (System.Math.Abs(py - bottom) <= 0.05)
                        {
                            yedge = true; // 下端
                        }
                    }

                    py = (slope * right) + Intercept;                    // 右端と交差

                    if (py >= (bottom - 0.05) && py <= (top + 0.05))
                    {
                        if (hitStart == false)
                        {
                            outline.S = new Point(right, py, 0.0);
                            hitStart = true;
                        }
                        else
                        {
                            outline.E = new Point(right, py, 0.0);
                            hitEnd = true;
                        }

                        if (System.Math.Abs(py - top) <= 0.05)
                        {
                            xedge = true; // 上端
                        }

                        if (System.Math.Abs(py - bottom) <= 0.05)
                        {
                            yedge = true; // 下端
                        }
                    }

                    if (!hitEnd && !xedge)
                    {
                        double px = (top - Intercept) / slope;                       // 上端との交差
                        if (px >= left - 0.05 && px <= right + 0.05)
                        {
                            if (hitStart == false)
                            {
                                outline.S = new Point(px, top, 0.0);
                                hitStart = true;
                            }
                            else
                            {
                                outline.E = new Point(px, top, 0.0);
                                hitEnd = true;
                            }
                        }
                    }

                    if (!hitEnd && !yedge)
                    {
                        double px = (bottom - Intercept) / slope;                          // 下端との交差

                        if (px >= left - 0.05 && px <= right + 0.05)
                        {
                            if (hitStart == false)
                            {
                                outline.S = new Point(px, bottom, 0.0);
                                hitStart = true;
                            }
                            else
                            {
                                outline.E = new Point(px, bottom, 0.0);
                                hitEnd = true;
                            }
                        }
                    }
                }
                else if (!Calc.IsNearZero(dx))
                { // 水平線
                    // For a horizontal line, the result spans the full width of the intersected
                    // range at S.Y when S.Y is within 0.05 of that range.
                    double sy = S.Y;

                    if (sy >= bottom - 0.05 && sy <= top + 0.05)
                    {
                        outline.S = new Point(left, sy, 0.0);
                        outline.E = new Point(right, sy, 0.0);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (!Calc.IsNearZero(dy))
                { // 垂直線
                    // For a vertical line, the result spans from top to bottom of the intersected
                    // range at S.X, so it runs downward whatever the line's own direction.
                    double sx = S.X;

                    if (sx >= left - 0.05 && sx <= right + 0.05)
                    {
                        outline.S = new Point(sx, top, 0.0);
                        outline.E = new Point(sx, bottom, 0.0);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                // A sloped line with no hit is outside the range. A single hit that came from a
                // corner is returned as a zero-length line at that point.
                if (hitStart == false)
                {
                    return false;
                }

                if (hitEnd == false)
                {
                    if ((xedge == true) || (yedge == true))
                    {
                        outline.E = outline.S;
                        hitEnd = true;
                    }
                }

                if ((hitStart == true) && (hitEnd == true))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Ends are compared pairwise, S with S and E with E, within 0.001. The same segment stored
        /// in reverse is therefore not near.
        /// </summary>
        public static bool IsNear(Line line1, Line line2)
        {
            Point dif = line1.S - line2.S;
            if (dif.IsNear(0.001))
            {
                dif = line1.E - line2.E;
                if (dif.IsNear(0.001))
                {
                    return true;
                }
            }
            return false;
        }
        public bool IsNear(Line line)
        {
            return IsNear(this, line);
        }
        /// <summary>
        /// Zeroes Z on both ends of line1 and line2 and then reuses IsNear, so only X and Y are
        /// compared.
        /// </summary>
        public static bool IsNearXY(Line line1, Line line2)
        {
            line1.S.Z = 0.0;
            line1.E.Z = 0.0;
            line2.S.Z = 0.0;
            line2.E.Z = 0.0;
            return IsNear(line1, line2);
        }
        public bool IsNearXY(Line line)
        {
            return IsNearXY(this, line);
        }
        /// <summary>
        /// Exact comparison through Point's == operator, with no tolerance. IsNear provides the
        /// 0.001-tolerance comparison.
        /// </summary>
        public static bool operator ==(Line line1, Line line2)
        {
            if ((line1.S == line2.S) && (line1.E == line2.E))
            {
                return true;
            }
            return false;
        }
        public static bool operator !=(Line line1, Line line2)
        {
            if ((line1.S != line2.S) || (line1.E != line2.E))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The op_ methods change this line in place. The operators below call them on their
        /// by-value parameter and return that changed copy.
        /// </summary>
        public void op_MultiplicationAssignment(double s)
        {
            Scale(s);
        }
        public void op_MultiplicationAssignment(Matrix mat)
        {
            S *= mat;
            E *= mat;
        }
        public void op_AdditionAssignment(Point p)
        {
            S += p;
            E += p;
        }

        // 演算子 (*=, += もこれで使える)
        public static Line operator *(Line l, double s) { l.op_MultiplicationAssignment(s); return l; }
        /// <summary>
        /// l is a by-value copy of the caller's Line. The operator returns that copy after shifting
        /// both ends by p.
        /// </summary>
        public static Line operator +(Line l, Point p) { l.op_AdditionAssignment(p); return l; }
        public static Line operator -(Line l, Point p) { l.op_SubtractionAssignment(p); return l; }
        public void op_SubtractionAssignment(Point p)
        {
            // Subtraction is done as addition of -p to both ends.
            Point n = -p;
            S += n;
            E += n;
        }
        public static Line operator *(Line line, Matrix mat)
        {
            line.S *= mat;
            line.E *= mat;
            return line;
        }
    }
}
