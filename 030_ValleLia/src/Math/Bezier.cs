/*
 * Models a cubic Bézier curve by its start S, end E and two control points, and builds everything
 * else on Lerp, which evaluates the curve at a parameter from 0 to 1. Divide samples that range
 * into a polyline, and the projection, crossing and bounding-box methods work on its 24 chords,
 * mapping a hit at position f on chord i back to the curve parameter (i - 1 + f) / 24. Trim splits
 * the curve by de Casteljau subdivision, and GetApproximateBezier and TryGetArc convert from and
 * to circular arcs. The transform methods change the four points in place, and the operators apply
 * them to a by-value copy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ValleLia.Math
{
    /// <summary>
    /// ３次ベジェ曲線
    /// </summary>
    [Serializable]
    public partial struct Bezier
    {
        #region メンバ変数
        /// <summary>
        /// 始点
        /// </summary>
        public Point S;

        /// <summary>
        /// 終点
        /// </summary>
        public Point E;

        /// <summary>
        /// 始点から出る制御点
        /// </summary>
        public Point C1;

        /// <summary>
        /// 終点へ向かう制御点
        /// </summary>
        public Point C2;

        /// <summary>
        /// 分割最大数
        /// </summary>
        public const int DivideMaxCount = 24;

        /// <summary>
        /// 分割最小数
        /// </summary>
        public const int DivideMinCount = 4;
        #endregion

        #region プロパティ
        /// <summary>
        /// ベジェ曲線の中間点
        /// </summary>
        public Point Middle
        {
            get
            {
                // Evaluates the curve at parameter 0.5, where the weights of S, C1, C2 and E are
                // 1/8, 3/8, 3/8 and 1/8; this is the parametric midpoint, not the midpoint of the
                // arc length.
                return Lerp(0.5);
            }
        }
        #endregion

        #region メソッド

        /// <summary>
        /// 線形補間の計算 ( 別名：linear interpolation )
        /// </summary>
        /// <param name="interpolater">0に近ければ始点に近く、1に近ければ終点に近くなります。</param>
        /// <returns>点</returns>
        public Point Lerp(double interpolater)
        {
            // Evaluates the cubic Bernstein form S(1-t)^3 + 3C1 t(1-t)^2 + 3C2 t^2(1-t) + E t^3
            // with t = interpolater; t = 0 gives S, t = 1 gives E, and values outside 0 to 1
            // extrapolate along the same polynomial.
            Point dp;

            Point dp1;

            Point dp2;

            Point dp3;

            dp2 = this.E * (interpolater * interpolater * interpolater);

            // t2 holds 3t and t1 holds 1 - t, so the C2 weight is 3t·t·(1-t) and the C1 weight is
            // (1-t)·3t·(1-t); at t = 0.25 these are 0.140625 and 0.421875, and with S at 0.421875
            // and E at 0.015625 the four weights sum to 1.
            double t2 = interpolater * 3.0;

            double t1 = 1.0 - interpolater;

            dp3 = this.C2 * (t2 * interpolater * t1);

            dp1 = this.C1 * (t1 * t2 * t1);

            dp = (this.S * (t1 * t1 * t1)) + dp1 + dp3 + dp2; ;

            return dp;
        }

        /// <summary>
        /// 接線ベクトル
        /// </summary>
        /// <param name="interpolater">0に近ければ始点に近く、1に近ければ終点に近くなります。</param>
        /// <returns>接線ベクトル</returns>
        public Point Tangent(double interpolater)
        {
            // Computes the first derivative with one weight per point: S gets -3(1-t)^2, C1 gets
            // 3(1-4t+3t^2), C2 gets 3(2t-3t^2) and E gets 3t^2. At t = 0 the weights are -3, 3, 0,
            // 0, so the direction is that of C1 - S.
            double t_1;

            double mt_1;

            double tone = interpolater * interpolater * 3.0;
            double t1_2 = (1 - (interpolater * 4) + tone) * 3.0;

            mt_1 = (interpolater * 6.0) - 3.0 - tone;

            t_1 = (interpolater * 2.0 - tone) * 3.0;

            Point tangent;
            tangent.X = this.S.X * mt_1 + this.C1.X * t1_2 + this.C2.X * t_1 + this.E.X * tone;
            tangent.Y = this.S.Y * mt_1 + this.C1.Y * t1_2 + this.C2.Y * t_1 + this.E.Y * tone;
            tangent.Z = this.S.Z * mt_1 + this.C1.Z * t1_2 + this.C2.Z * t_1 + this.E.Z * tone;

            // Only the direction is returned; the curve's speed at t is discarded by UnitVector.
            return tangent.UnitVector();
        }

        /// <summary>
        /// 分割数取得
        /// </summary>
        /// <param name="divideSetting">分割設定</param>
        /// <returns>分割数</returns>
        public int GetDivideCount(DivideSetting divideSetting)
        {
            // Estimates the curve length by the control polygon length |S-C1| + |C1-C2| + |C2-E|,
            // which is at least the length of the curve itself.
            int divideCount;

            double allAngle;

            //始点から制御点1
            Point point2Vector = this.C1;

            Point point2 = this.S - point2Vector;

            double length2 = point2.Length();

            //制御点1から制御点2
            Point point3Vector = this.C2;

            Point point3 = this.C1 - point3Vector;

            double length3 = point3.Length();

            //制御点２から終点
            Point point4Vector = this.E;

            Point point4 = this.C2 - point4Vector;

            double length4 = point4.Length();

            // The length is handed to Calc.GetDivideCount as a 180-degree arc of radius length/π,
            // the radius of a half circle with that arc length; for legs of 10, 10 and 10 the
            // radius is 30/π ≈ 9.55.
            double degAngle = 180.0;
            allAngle = length4 + (length3 + length2);
            divideCount = Calc.GetDivideCount(divideSetting, degAngle, allAngle / System.Math.PI);

            //指定限界数を超えた場合は制限
            if (divideCount > DivideMaxCount)
            {
                // Whatever Calc returns is clamped to DivideMinCount..DivideMaxCount, 4 to 24, so
                // 30 becomes 24 and 2 becomes 4.
                divideCount = DivideMaxCount;
            }
            else
            {
                if (divideCount < DivideMinCount)
                {
                    divideCount = DivideMinCount;
                }
                else
                {
                    //問題ない場合はなにもしない
                }
            }

            return divideCount;
        }

        /// <summary>
        /// PointArray分割
        /// </summary>
        /// <param name="count">分割数</param>
        /// <returns>PointArray</returns>
        public PointArray Divide(int count)
        {
            // Produces count + 1 points: S, the curve at i/count for i = 1 to count - 1, and E,
            // with the endpoints copied rather than evaluated. For count 4 the inner parameters
            // are 0.25, 0.5 and 0.75; for count 1 or less the loop is skipped and only S and E are
            // returned.
            PointArray points = new PointArray();

            points.Add(this.S);

            int i = 1;

            if (i < count)
            {
                do
                {
                    Point point = this.Lerp(i / (double)count);

                    points.Add(point);

                    i++;
                }
                while (i < count);
            }

            points.Add(this.E);

            return points;
        }

        /// <summary>
        /// ベジェ上の点で、指定点に垂直に向かう座標上にある点があるポジションを求める
        /// </summary>
        /// <param name="point">座標</param>
        /// <returns>ポジション</returns>
        public double GetProjectInterpolaterXY(Point point)
        {
            // Finds the curve parameter whose point is nearest to point in XY, searched over the
            // 24 chords of Divide(DivideMaxCount); each candidate is built from a chord index
            // divided by 24, so the result lies between 0 and 1.
            PointArray bezierPoints = this.Divide(DivideMaxCount);

            double pointInterpolater = 0.0;

            // shortestDistance starts at 0 but the i == 1 test below accepts the first candidate
            // regardless, so it is replaced before any real comparison.
            double shortestDistance = 0.0;
            Point shortestPointOnBezier = new Point();

            //length : count - 1
            for (int i = 1; i < bezierPoints.Count; i++)
            {
                Point bezierPoint = bezierPoints[i];

                int prevBezierPointIndex = i - 1;

                // The returned value is treated as a position along the chord from the previous
                // sample to this one, 0 at its start and 1 at its end; anything at or beyond an
                // end is snapped to that sample.
                double nullable = Line.GetProjectInterpolaterXY(bezierPoints[prevBezierPointIndex], bezierPoint, point);

                if (nullable <= 0)
                {
                    nullable = prevBezierPointIndex / (double)DivideMaxCount;

                    shortestPointOnBezier = bezierPoints[prevBezierPointIndex];
                }
                else
                {
                    if (nullable >= 1)
                    {
                        nullable = i / (double)DivideMaxCount;
                        shortestPointOnBezier = bezierPoints[i];
                    }
                    else
                    {
                        // An interior position maps to the whole curve as prev/24 + f/24; on the
                        // chord with prev index 2 and f = 0.5 this gives 2.5/24 ≈ 0.104.
                        nullable = prevBezierPointIndex / (double)DivideMaxCount + nullable / DivideMaxCount;

                        // The candidate is re-evaluated on the curve at that parameter, so the
                        // distance compared below is to the curve, not to the chord.
                        shortestPointOnBezier = this.Lerp(nullable);
                    }
                }

                //Gets the distance between the actual drawing point and the perpendicular projection.
                Point atv = point - shortestPointOnBezier;
                double dist = atv.LengthXY();

                //Gets the interpolater value with the shortest distance.
                if (i == 1 || dist < shortestDistance)
                {
                    // Only a strictly smaller distance replaces the best, so on ties the earliest
                    // chord wins.
                    pointInterpolater = nullable;
                    shortestDistance = dist;
                }
            }

            return pointInterpolater;
        }

        /// <summary>
        /// ベジェ上の点で、指定点に垂直に向かう座標上にある点
        /// </summary>
        /// <param name="point">座標</param>
        /// <returns>ベジェ上の点</returns>
        public Point ProjectXY(Point point)
        {
            double pointInterpolater = this.GetProjectInterpolaterXY(point);

            // The returned point lies on the curve, but it is only as near to point as the
            // 24-chord search allows.
            return this.Lerp(pointInterpolater);
        }

        /// <summary>
        /// 指定始点終点を通るベジェ曲線上の交点を取得するメソッド。
        /// 交点で垂直に交差する座標では精度が落ちます。
        /// </summary>
        /// <param name="sp">指定した始点</param>
        /// <param name="ep">指定した終点</param>
        /// <returns>交点を含むPointArray</returns>
        public PointArray GetCrossPointXY(Point sp, Point ep)
        {
            PointArray crossPoints = new PointArray();
            Point crosspointXY;
            // Tests sp–ep against each of the 24 chords with Line.GetCrossPointXY and converts
            // every crossing found into a point on the curve.
            PointArray bezierPoints = this.Divide(DivideMaxCount);

            Point bezierCrosspointXY = default(Point);

            for (int i = 1; i < bezierPoints.Count; i++)
            {
                Point bezierPoint2 = bezierPoints[i];

                Point bezierPoint1 = bezierPoints[i - 1];

                //ポリラインの始点終点を通る線とベジェ曲線の交点を含むかをチェックする
                if (Line.GetCrossPointXY(sp, ep, bezierPoint1, bezierPoint2, ref bezierCrosspointXY))
                {
                    //交点を得る。
                    Point b = bezierPoints[i];

                    // The crossing is converted to a position f along the chord, and only f within
                    // 0 to 1 is kept.
                    double f2 = Line.GetProjectInterpolaterXY(bezierPoints[i - 1], b, bezierCrosspointXY);

                    if (f2 >= 0 && f2 <= 1)
                    {
                        // 24 here equals DivideMaxCount; the parameter (i - 1)/24 + f/24 is
                        // evaluated on the curve, so the reported point lies on the curve rather
                        // than on the chord where the crossing was detected.
                        crosspointXY = this.Lerp((i - 1) / (double)24 + (f2 / 24.0));

                        //コレクションに状態をいれる
                        crossPoints.Add(crosspointXY);
                    }
                }
            }

            return crossPoints;
        }

        /// <summary>
        /// 指定線との交点位置を、それぞれ自分ベジェ上での線形補間で返すメソッド。
        /// 交点で垂直に交差する座標では精度が落ちます。
        /// </summary>
        /// <param name="bezier">指定したベジェ</param>
        /// <param name="epsilon">誤差</param>
        /// <returns>Listの中にそれぞれ交点の線形補間をもったList</returns>
        public List<double> GetCrossPointProjectInterpolaterXY(Bezier bezier, double epsilon)
        {
            List<double> points = new List<double>();

            // Approximates the other curve by 24 chords and, for each chord, asks the line
            // overload for this curve's crossing parameters; the results are parameters on this
            // curve, not on the other one.
            PointArray points1 = bezier.Divide(24);

            for (int j = 1; j < points1.Count; j++)
            {
                Point end1 = points1[j];

                Point start1 = points1[j - 1];

                //線形補間で交点を得る
                List<double> nullableIneterpolaters = this.GetCrossPointProjectInterpolaterXY(start1, end1, epsilon);

                // A parameter is kept only if this curve's point at it lies on the current chord
                // of the other curve within epsilon.
                foreach (double interpolater2 in nullableIneterpolaters)
                {
                    Point crossPoint2 = this.Lerp(interpolater2);

                    //交点が指定ベジェの分割線上にあるものだけコレクションに入れる
                    Point bezierPointXY2 = points1[j];

                    if (Line.IsOnLineXY(points1[j - 1], bezierPointXY2, crossPoint2, epsilon))
                    {
                        //コレクションに状態をいれる
                        points.Add(interpolater2);
                    }
                }
            }

            //昇順ソート
            points.Sort();

            //重複要素削除
            for (int k = 1; k < points.Count; k++)
            {
                // After sorting, neighbours whose curve points are within epsilon in XY are merged
                // by removing the later one; setting k back to kp makes the loop's k++ revisit the
                // same index, so the kept value is compared with the next survivor, and three
                // near-equal values such as 0.2, 0.2004 and 0.2008 collapse to 0.2.
                int kp = k - 1;

                Bezier bezier2 = this;

                Point nv1 = bezier2.Lerp(points[kp]);

                Bezier bezier1 = this;

                Point nv2 = bezier1.Lerp(points[k]);

                Point resultVector = nv1 - nv2;

                if (resultVector.IsNearXY(epsilon))
                {
                    points.RemoveAt(k);

                    k = kp;
                }
            }

            return points;
        }

        /// <summary>
        /// 指定線との交点位置を、それぞれ自分ベジェ上での線形補間で返すメソッド。
        /// 交点で垂直に交差する座標では精度が落ちます。
        /// </summary>
        /// <param name="bezier">指定したベジェ</param>
        /// <returns>Listの中にそれぞれ交点の線形補間をもったList</returns>
        public List<double> GetCrossPointProjectInterpolaterXY(Bezier bezier)
        {
            // Uses 0.001 for both the on-chord test and the merging of near-equal crossings.
            return this.GetCrossPointProjectInterpolaterXY(bezier, 0.001);
        }

        /// <summary>
        /// 指定始点終点の線との交点位置を、それぞれ自分ベジェ上での線形補間で返すメソッド。
        /// </summary>
        /// <param name="sp">指定した始点</param>
        /// <param name="ep">指定した終点</param>
        /// <returns>Listの中にそれぞれ交点の線形補間をもったList</returns>
        public List<double> GetCrossPointProjectInterpolaterXY(Point sp, Point ep)
        {
            // Uses 0.001 as epsilon.
            return this.GetCrossPointProjectInterpolaterXY(sp, ep, 0.001);
        }

        /// <summary>
        /// 指定始点終点を通る直線との交点位置を、自分ベジェ上での線形補間で昇順に返すメソッド。
        /// 曲線は DivideMaxCount 本の線分で近似し、epsilon 以内で重なる交点は 1 つにまとめます。
        /// </summary>
        public List<double> GetCrossPointProjectInterpolaterXY(Point sp, Point ep, double epsilon)
        {
            // Walks the 24 chords in order, so parameters come out nondecreasing and merging only
            // needs to compare with the last value added.
            List<double> interpolaters = new List<double>();
            PointArray bezierPoints = this.Divide(DivideMaxCount);
            Point crossPoint = default(Point);
            for (int i = 1; i < bezierPoints.Count; i++)
            {
                Point b1 = bezierPoints[i - 1];
                Point b2 = bezierPoints[i];
                // A chord counts only when Line.GetCrossPointXY reports a crossing and that
                // crossing also lies on the chord within epsilon.
                if (Line.GetCrossPointXY(sp, ep, b1, b2, ref crossPoint) && Line.IsOnLineXY(b1, b2, crossPoint, epsilon))
                {
                    // The chord position is clamped to 0..1, so a crossing that is on the chord
                    // only within epsilon still maps inside this chord's parameter range.
                    double f = System.Math.Min(System.Math.Max(Line.GetProjectInterpolaterXY(b1, b2, crossPoint), 0.0), 1.0);
                    // Chord i covers parameters (i-1)/24 to i/24; for i = 5 and f = 0.25 the
                    // result is 4.25/24 ≈ 0.177.
                    double interpolater = (i - 1 + f) / DivideMaxCount;
                    // A crossing at a shared chord endpoint can be found by both neighbouring
                    // chords; comparing the curve points at the new and the last parameter drops
                    // the second copy.
                    if (interpolaters.Count == 0 || !(this.Lerp(interpolaters[interpolaters.Count - 1]) - this.Lerp(interpolater)).IsNearXY(epsilon))
                    {
                        interpolaters.Add(interpolater);
                    }
                }
            }
            return interpolaters;
        }

        /// <summary>
        /// 指定した線形補間で、交点から始点終点で分割処理するメソッド。
        /// </summary>
        /// <param name="interpolaters">Listの中にそれぞれ交点の線形補間をもったList</param>
        /// <returns>List</returns>
        public List<Bezier> Trim(List<double> interpolaters)
        {
            List<Bezier> beziers = new List<Bezier>();

            //昇順ソート
            List<double> newInterpolaters = new List<double>();
            // The input is copied before sorting, so the caller's list keeps its order.
            newInterpolaters.AddRange(interpolaters);
            newInterpolaters.Sort();

            // leftBezier is the still-uncut remainder, covering the original parameters from
            // beforeInterpolater to 1.
            Bezier leftBezier = this;
            double beforeInterpolater = 0;

            foreach (double n in newInterpolaters)
            {
                // Rescales an original parameter into the remainder's own 0..1 range; cuts at 0.25
                // and 0.5 use 0.25 first and then (0.5 - 0.25)/(1 - 0.25) = 1/3.
                double newInterpolater = (n - beforeInterpolater) / ((1) - beforeInterpolater);

                // The part before the cut is stored and the part after it becomes the new
                // remainder, so the pieces are listed from S towards E.
                Bezier cuttedBezier = leftBezier.Trim(newInterpolater, false);
                beziers.Add(cuttedBezier);

                leftBezier = leftBezier.Trim(newInterpolater, true);

                beforeInterpolater = n;
            }

            // The final remainder ends at E, so n parameters give n + 1 pieces; an empty list
            // returns only a copy of this curve.
            beziers.Add(leftBezier);

            return beziers;
        }

        /// <summary>
        /// 指定した線形補間で、分割処理するメソッド。IsLatterがfalseのとき左側に、それ以外は右側にベジェを返します。
        /// </summary>
        /// <param name="interpolater">線形補間</param>
        /// <param name="latter">分割位置より終点側かどうか</param>
        /// <returns>ベジェ</returns>
        public Bezier Trim(double interpolater, [MarshalAs(UnmanagedType.U1)] bool latter)
        {
            //分割位置左と右の場合刻みが殆どないときは意味がないので処理しない
            if (latter == false && Calc.IsNearValue(interpolater, 1))
            {
                // The part before a cut at t ≈ 1, or after a cut at t ≈ 0, is the whole curve, so
                // it is returned unchanged; the opposite extremes are not shortcut and yield a
                // piece of almost zero length.
                return this;
            }
            else
            {
                //分割位置左と右の場合刻みが殆どないときは意味がないので処理しない
                if (latter == true && Calc.IsNearZero(interpolater))
                {
                    return this;
                }
            }

            // De Casteljau subdivision at t: dp is the split point on the curve, shared as the end
            // of the left piece and the start of the right piece.
            Point dp = this.Lerp(interpolater);

            // newbc1v is the point t of the way from C1 to C2, the middle point of the first
            // subdivision level, used by both branches.
            Point newBC1 = (this.C2 - this.C1) * interpolater;

            Point newbc1v = this.C1 + newBC1;
            Bezier trimmedBezier = new Bezier();

            if (latter == true)
            {
                // Right piece: its controls are the second-level point between newbc1v and the
                // point t along C2–E, and that C2–E point itself.
                Point newBC2 = (this.E - this.C2) * interpolater;

                Point newbc2v = this.C2 + newBC2;

                Point newbc1v3 = (newbc2v - newbc1v) * interpolater;

                Point newbc1v2 = newbc1v + newbc1v3;

                trimmedBezier.S = dp;
                trimmedBezier.C1 = newbc1v2;
                trimmedBezier.C2 = newbc2v;
                trimmedBezier.E = this.E;
            }
            else
            {
                // Left piece: its controls are the point t along S–C1 and the second-level point
                // between it and newbc1v. S=(0,0), C1=(0,2), C2=(2,2), E=(2,0) split at 0.5 gives
                // controls (0,1) and (0.5,1.5) ending at (1,1.5).
                Point newBC1v = (this.C1 - this.S) * interpolater;

                Point newbc1v4 = this.S + newBC1v;

                Point newBC1v3 = (newbc1v - newbc1v4) * interpolater;

                Point newBC1v2 = newbc1v4 + newBC1v3;

                trimmedBezier.S = this.S;
                trimmedBezier.C1 = newbc1v4;
                trimmedBezier.C2 = newBC1v2;
                trimmedBezier.E = dp;
            }

            return trimmedBezier;
        }

        /// <summary>
        /// Ｂｅｚｉｅｒを移動させるメソッド。
        /// </summary>
        /// <param name="vector">移動量ベクトル</param>
        public void Move(Point vector)
        {
            // Bezier is a struct, so these methods change the instance they are called on; called
            // on a copy, such as a value read through a List indexer, they leave the stored curve
            // untouched.
            this.S += vector;
            this.E += vector;
            this.C1 += vector;
            this.C2 += vector;
        }

        /// <summary>
        /// Ｂｅｚｉｅｒを回転させるメソッド。
        /// </summary>
        /// <param name="mat">回転マトリクス</param>
        public void Rotate(Matrix mat)
        {
            // Transforming the four points is enough for any affine mat, because the affine image
            // of a Bézier curve is the Bézier curve of its transformed points.
            this.S *= mat;
            this.E *= mat;
            this.C1 *= mat;
            this.C2 *= mat;
        }

        /// <summary>
        /// Ｂｅｚｉｅｒを倍率変更させるメソッド。
        /// </summary>
        /// <param name="scale">倍率</param>
        public void Scale(double scale)
        {
            // Scales the coordinates about the origin, not about the curve itself.
            this.S *= scale;
            this.E *= scale;
            this.C1 *= scale;
            this.C2 *= scale;
        }

        /// <summary>
        /// Ｂｅｚｉｅｒを反転させるメソッド。
        /// </summary>
        /// <param name="x">X軸反転</param>
        /// <param name="y">Y軸反転</param>
        /// <param name="z">Z軸反転</param>
        public void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
        {
            // All four points are reversed in place with the same flags.
            this.S.Reverse(x, y, z);

            this.E.Reverse(x, y, z);

            this.C1.Reverse(x, y, z);

            this.C2.Reverse(x, y, z);
        }

        /// <summary>
        /// XY平面とのRangeF
        /// </summary>
        /// <param name="includeControlPoint">制御点を含めるか</param>
        /// <returns>RectangleF</returns>
        public System.Drawing.RectangleF GetRangeOnXY([MarshalAs(UnmanagedType.U1)] bool includeControlPoint)
        {
            // A box over the 25 samples alone can fall slightly inside the curve between samples;
            // adding C1 and C2 yields a box containing the whole curve, since a Bézier curve lies
            // in the convex hull of its control points.
            PointArray points = this.Divide(DivideMaxCount);

            if (includeControlPoint)
            {
                points.Add(this.C1);

                points.Add(this.C2);
            }

            return points.GetRangeOnXY();
        }

        /// <summary>
        /// 指定ベクトルと平行なときの線形補間をそれぞれ記録するArray
        /// </summary>
        /// <param name="vector">指定ベクトル</param>
        /// <returns>交点を捕らえた線形補間</returns>
        public double[] GetParallelInterpolatersXY(Point vector)
        {
            // Finds the parameters where the tangent in XY is parallel to vector: the curve is
            // rotated about Z by the signed angle between vector and the X axis, and the roots of
            // the rotated curve's Y derivative are returned.
            Matrix mat;

            List<double> newInterpolaters;

            double c3;
            double c4;

            //ベクトルから角度を取って回転マトリクスにいれる
            Point ux = Point.XVector;

            double radB = Point.AngleXY(vector, ux);

            Point ux2 = Point.XVector;

            // The sign of the angle is flipped when vector is not on the left of the X axis, so
            // the rotation direction depends on which side vector lies.
            if (!vector.IsLeftVectorXY(ux2))
            {
                radB = -radB;
            }

            mat = Matrix.RotationZ(radB);

            //ベクトル回転！
            Bezier rotatedBezier = default(Bezier);

            Point s = this.S * mat;
            rotatedBezier.S = s;

            Point c1 = this.C1 * mat;
            rotatedBezier.C1 = c1;

            Point c2 = this.C2 * mat;
            rotatedBezier.C2 = c2;

            Point p = this.E * mat;
            rotatedBezier.E = p;

            double psy = rotatedBezier.S.Y;

            double pc1y = rotatedBezier.C1.Y;

            double pc2y = rotatedBezier.C2.Y;

            double pey = rotatedBezier.E.Y;

            // The rotated Y derivative is exactly p2 t^2 + p1 t + 3(C1y - Sy); p3 is the square
            // root of its discriminant.
            double p2 = (pey * 3) + ((pc1y * 9) - (psy * 3) - (pc2y * 9));

            double p1 = psy * 6 - pc1y * 12 + pc2y * 6;

            // A negative discriminant makes Math.Sqrt return NaN; every comparison with NaN is
            // false, so neither root passes the range checks and an empty array is returned.
            double p3 = System.Math.Sqrt(p1 * p1 - (pc1y * 3.0 - psy * 3) * (p2 * 4));

            //一直線なら中間だけ返却
            if (Calc.IsNearZero(p2))
            {
                // When the t^2 coefficient is near zero the quadratic formula is not used and the
                // single value 0.5 is returned.
                return new double[] { 0.5 };
            }
            else
            {
                newInterpolaters = new List<double>();

                c3 = (p3 - p1) / (p2 * 2.0);

                c4 = (-p1 - p3) / (p2 * 2.0);

                // Only roots within 0..1 are kept; a double root, where p3 is 0, adds the same
                // value twice.
                if (c3 >= 0 && c3 <= 1)
                {
                    newInterpolaters.Add(c3);
                }

                if (c4 >= 0 && c4 <= 1)
                {
                    newInterpolaters.Add(c4);
                }

                return newInterpolaters.ToArray();
            }
        }

        /// <summary>
        /// 低精度ベジェ近似
        /// </summary>
        /// <param name="arc">円弧</param>
        /// <returns>ベジェ</returns>
        public static Bezier GetApproximateBezier(Arc arc)
        {
            Point cv2;

            Point cv1;

            Point bezierE;

            // Uses the cubic arc approximation with handle length r·(4/3)·tan(θ/4), θ being the
            // sweep converted from degrees to radians; a 90-degree arc gives about 0.5523 r.
            double bezierAngle = arc.SweepAngle / 180.0 * System.Math.PI;

            double n1 = System.Math.Tan(bezierAngle * 0.25) * 1.3333333333333333333333333333333;

            double f = arc.Radius * n1;

            Point x1 = arc.GetPointInCircumference(arc.StartAngle) - arc.Center;

            // Normal × (start - center) is the tangent at the start point; its unit vector times
            // the handle length places C1.
            Point newNv3 = Point.Cross(arc.Normal, x1);

            Point newNv2 = newNv3.UnitVector();

            Point v2 = arc.E;

            Point x = arc.Center - v2;

            // At the end the radius vector is reversed, center - E, so Normal × it points back
            // along the arc from E, the direction the C2 handle needs.
            Point newNv = Point.Cross(arc.Normal, x);

            Point newn = newNv.UnitVector();

            Bezier bezier3 = default(Bezier);
            // S is the circumference point at StartAngle and E is arc.E, so the curve's ends are
            // the arc's ends as the Arc type reports them.
            bezierE = arc.GetPointInCircumference(arc.StartAngle);
            bezier3.S = bezierE;

            Point nv2 = newNv2 * f;

            cv1 = arc.GetPointInCircumference(arc.StartAngle) + nv2;

            bezier3.C1 = cv1;

            Point newNormal = newn * f;

            //円に垂直に交差する
            cv2 = arc.E + newNormal;

            bezier3.C2 = cv2;

            Point e2 = arc.E;

            bezier3.E = e2;

            return bezier3;
        }
        #endregion

        #region 逆生成
        /// <summary>
        /// 円弧を取得する
        /// </summary>
        /// <param name="arc">円弧</param>
        /// <returns>取得結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetArc(ref Arc arc)
        {
            // Succeeds only when the end tangents C1 - S and E - C2 are not parallel, the normals
            // at S and E meet at a point equally distant from S, E and the curve point at t = 0.5,
            // and the tangent at 0.5 lies along the sum of the end tangents.
            Point c1toS = this.C1 - this.S;

            //始点⇒制御点１
            Point ux = c1toS.UnitVector();
            Point ex = this.E - this.C2;

            //制御点２⇒終点
            Point uy = ex.UnitVector();

            if (Point.IsParallel(ux, uy))
            {
                return false;
            }

            Point uz = Point.Cross(ux, uy);

            Point uzz = uz.UnitVector();

            // A working copy is moved by Matrix.ToPlane(uzz, ux) into the plane of the end
            // tangents so the XY helpers apply; mat2 from Matrix.FromPlane maps the found center
            // back.
            Matrix mat = Matrix.ToPlane(uzz, ux);

            Matrix mat2 = Matrix.FromPlane(uzz, ux);

            Bezier b = this;

            Point ax = ux;

            Point ay = uy;

            b.Rotate(mat);
            ax *= mat;
            ay *= mat;

            // Vertical gives perpendiculars to the rotated tangents; the lines S→S+px and E→E+py
            // are the normals, and their crossing ipv is the candidate center.
            Point px = ax.Vertical();
            Point py = ay.Vertical();

            Point ipv = default(Point);

            Point ax2 = b.E + py;
            Point ay2 = b.S + px;

            if (!Line.GetCrossPointXY(b.S, ay2, b.E, ax2, ref ipv))
            {
                //交点検出失敗
                return false;
            }

            Point bsv = b.S;

            Point vbs = ipv - bsv;

            double vbs2 = vbs.LengthXY();

            Point bev = b.E;

            Point vbe = ipv - bev;

            double vbe2 = vbe.LengthXY();

            // Distances from the candidate center to S, E and the midpoint are compared with
            // Calc.IsNearValue; any mismatch means the curve is not on one circle about ipv.
            if (!Calc.IsNearValue(vbs2, vbe2))
            {
                return false;
            }

            Point lerpv = b.Lerp(0.5);

            Point vbl = ipv - lerpv;

            double vbl2 = vbl.LengthXY();

            if (!Calc.IsNearValue(vbs2, vbl2))
            {
                return false;
            }

            // The unit tangent at 0.5 must match the normalized sum of the two end tangents within
            // 0.001 in XY.
            Point tangentv = b.Tangent(0.5);
            Point tangent2 = tangentv.UnitVectorXY();

            Point tradd = ax + ay;

            Point tradd2 = tradd.UnitVectorXY();

            Point trsub = tangent2 - tradd2;

            if (!trsub.IsNearXY(0.001))
            {
                return false;
            }

            // arc is written only here, after every check has passed, so on a false return the
            // caller's value is unchanged.
            Point newN = ipv * mat2;

            arc.Center = newN;
            arc.Normal = uzz;
            // The arc starts at angle 0 along Vector, its radius is the center-to-S distance, and
            // its sweep is the angle between the end tangents.
            arc.Vector = -Point.Cross(uzz, ux).UnitVector();
            arc.Radius = vbs2;
            arc.StartAngle = 0;
            arc.SweepAngle = Point.AngleXY(ax, ay);

            return true;
        }
        #endregion

        #region シンボル
        /// <summary>
        /// t * Bezier
        /// </summary>
        /// <param name="s">s</param>
        public void op_MultiplicationAssignment(double s)
        {
            // These carry the metadata names of compound operators but are ordinary instance
            // methods that change this instance.
            this.Scale(s);
        }

        /// <summary>
        /// Matrix * Bezier
        /// </summary>
        /// <param name="mat">matrix</param>
        public void op_MultiplicationAssignment(Matrix mat)
        {
            this.Rotate(mat);
        }

        /// <summary>
        /// Point + Vector
        /// </summary>
        /// <param name="p">point</param>
        public void op_AdditionAssignment(Point p)
        {
            this.Move(p);
        }

        // 演算子 (*=, += もこれで使える)
        public static Bezier operator *(Bezier b, Matrix mat) { b.op_MultiplicationAssignment(mat); return b; }
        /// <summary>
        /// The operators receive b by value, change that copy and return it, so a * mat leaves a
        /// unchanged and b *= mat works as b = b * mat.
        /// </summary>
        public static Bezier operator *(Bezier b, double s) { b.op_MultiplicationAssignment(s); return b; }
        public static Bezier operator +(Bezier b, Point p) { b.op_AdditionAssignment(p); return b; }
        #endregion
    }
}
