/*
 * Holds one ordered list of 3D points and runs geometry on it: editing (sorted insert, removing
 * near, duplicate or collinear points), in-place transforms, measurements (lengths, XY area,
 * winding, bounds), curve conversion, and XY path queries such as crossings, point-in-polygon
 * tests, trimming, offsetting and outline joining. The private list is the only state. Mutators
 * change it in place, while each method that returns a PointArray builds a new instance, often
 * through Clone. In the XY path methods a closed flag adds the segment from the last point back to
 * the first, so a closed path has as many segments as points. Curves flow from SplineToBezier into
 * BezierToPolyline, and the XY path fractions are shares of LengthXY(closed).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;


namespace ValleLia.Math
{
    /// <summary>
    ///     ポイント配列クラス
    /// </summary>
	[Serializable]
    public class PointArray : IEnumerable
    {
        /// <summary>
        /// 点
        /// </summary>
        private List<Point> points;

        /// <summary>
        /// ポイント配列
        /// </summary>
        /// <param name="initPoints"></param>
        public PointArray(params Point[] initPoints)
        {
            // The list copies the given array, so later changes to the caller's array don't reach
            // this instance. A call with no arguments would pass an empty params array, but new
            // PointArray() binds to the parameterless constructor instead. An explicit null array
            // makes the List constructor throw ArgumentNullException.
            this.points = new List<Point>(initPoints);
        }

        /// <summary>
        /// ポイント配列
        /// </summary>
        /// <param name="capacity"></param>
        public PointArray(int capacity)
        {
            // Capacity only reserves storage: Count starts at 0, and indexing any position throws
            // until points are added. A negative capacity makes the List constructor throw
            // ArgumentOutOfRangeException.
            this.points = new List<Point>(capacity);
        }

        /// <summary>
        /// ポイント配列
        /// </summary>
        public PointArray()
        {
            this.points = new List<Point>();
        }

        /// <summary>
        /// ポイントリスト数
        /// </summary>
        public int Count
        {
            get
            {
                int result = this.points.Count;
                // GC.KeepAlive(this) only keeps this instance reachable up to the call. It neither
                // reads nor changes the list, and the same call follows most operations in the
                // class without affecting any result.
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        ///  ポイントリスト数 内部配列
        /// </summary>
        public int Capacity
        {
            get
            {
                int result = this.points.Capacity;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // List<T> rejects a capacity below the current Count with
                // ArgumentOutOfRangeException; setting it equal to Count drops the spare storage.
                this.points.Capacity = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 点
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Point this[int index]
        {
            get
            {
                // Point is a value type (the class uses Point?), so the getter hands back a copy.
                // Changing a field of the returned point leaves the stored one unchanged unless
                // the copy is written back by index, as ZClear does. Indices outside 0..Count-1
                // throw ArgumentOutOfRangeException.
                Point result = this.points[index];
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.points[index] = value;
                GC.KeepAlive(this);
            }
        }



        /// <summary>
        /// 中心位置.
        /// </summary>
        public Point CenterPoint
        {
            get
            {
                // An empty array returns Point.Empty, which also keeps the division below from
                // running with a zero count.
                if (this.Count <= 0)
                {
                    Point empty = Point.Empty;
                    System.GC.KeepAlive(this);
                    return empty;
                }
                Point total = default;
                for (int i = 0; i < this.Count; i++)
                {
                    Point p = this.points[i];
                    // total starts at default and accumulates each point through
                    // op_AdditionAssignment, called as a named method on the local; for a
                    // non-empty array the sum matches what GetTotalPoint builds.
                    total.op_AdditionAssignment(p);
                }
                double count = this.Count;
                // The sum is divided by Count, converted to double, through the Point / double
                // operator to give the mean position.
                Point center = total / count;
                System.GC.KeepAlive(this);
                return center;
            }
        }



        /// <summary>
        /// 最後の点
        /// </summary>
        public Point LastPoint
        {
            get
            {
                int count = this.Count;
                // With no points the getter answers Point.Empty instead of throwing, so a caller
                // can't tell an empty array from one whose last point equals Point.Empty.
                if (count <= 0)
                {
                    Point empty = Point.Empty;
                    System.GC.KeepAlive(this);
                    return empty;
                }
                Point last = this.points[count - 1];
                System.GC.KeepAlive(this);
                return last;
            }
            set
            {
                int count = this.Count;
                // The setter overwrites the final point. When the array is empty it appends value
                // instead, so value becomes the only and therefore last point; Count grows only in
                // that case.
                if (count > 0)
                {
                    this.points[count - 1] = value;
                }
                else
                {
                    this.points.Add(value);
                    System.GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ベジエ曲線を折線に分割
        /// </summary>
        /// <param name="closed"></param>
        /// <param name="divideCount"></param>
        /// <returns></returns>
        public PointArray BezierToPolyline([MarshalAs(UnmanagedType.U1)] bool closed, int divideCount)
        {
            // 等間隔で折線に変換 分割数により変化
            return BezierToPolyline(closed, divideCount, null);
        }



        /// <summary>
        /// ベジエ曲線を折線に分割
        /// </summary>
        /// <param name="closed"></param>
        /// <param name="divideSetting"></param>
        /// <returns></returns>
        public PointArray BezierToPolyline([MarshalAs(UnmanagedType.U1)] bool closed, DivideSetting divideSetting)
        {
            // 長さから分割数を割出して折線に変換
            return BezierToPolyline(closed, 0, divideSetting);
        }


        /// <summary>
        /// ベジエ曲線を折線に分割
        /// </summary>
        /// <param name="closed"></param>
        /// <returns></returns>
        public PointArray BezierToPolyline([MarshalAs(UnmanagedType.U1)] bool closed)
        {
            // 初期値.
            // 等間隔で折線に変換 分割数により変化
            return BezierToPolyline(closed, 0, null);
        }

        /// <summary>
        /// ベジエ曲線を折線に分割
        /// </summary>
        /// <param name="closed"></param>
        /// <param name="divideCount"></param>
        /// <param name="divideSetting"></param>
        /// <returns></returns>
        private PointArray BezierToPolyline([MarshalAs(UnmanagedType.U1)] bool closed,
                                            int divideCount,
                                            DivideSetting divideSetting)
        {
            // The input is read as a chain of cubic segments laid out anchor, control, control,
            // anchor, with each anchor shared by the next segment; SplineToBezier and
            // AreaXYToBezier produce this layout. An open chain of n segments has 3n+1 points. A
            // closed chain has 3n, because its last segment returns to the first point.
            PointArray result = new PointArray();
            // An empty input yields an empty result. A single point yields just that point,
            // because the segment loop below needs at least two.
            if (this.points.Count <= 0)
            {
                System.GC.KeepAlive(this);
                return result;
            }
            // One Bezier value is reused for every segment. S, C1, C2 and E are all overwritten
            // before each Lerp, so nothing carries over from the previous segment.
            Bezier bezier = default;
            Point first = this.points[0];
            // The first point is emitted once here. Every segment after that adds only its
            // interior samples and, usually, the point in E, so shared anchors never appear twice.
            result.points.Add(first);
            System.GC.KeepAlive(result);
            if (1 < this.points.Count)
            {
                // index marks the last point of the current segment: each pass reads index-3
                // through index. index then steps by 3 while index-2 is still in range, so the
                // final pass may see only one or two trailing points.
                int index = 3;
                do
                {
                    // This branch handles a segment whose first three points exist. Example: 7
                    // open points give passes at index 3 and 6, both complete. 9 closed points
                    // give passes at 3, 6 and 9, and the last of these lacks points[9].
                    if (index - 1 < this.points.Count)
                    {
                        bezier.S = this.points[index - 3];
                        bezier.C1 = this.points[index - 2];
                        bezier.C2 = this.points[index - 1];
                        // E takes the next anchor when it exists. For a closed chain that has run
                        // out, E wraps to points[0]. For an open chain E falls back to the value
                        // in C2, so a three-point tail still produces a curve ending on its last
                        // point.
                        if (index < this.points.Count)
                        {
                            bezier.E = this.points[index];
                        }
                        else if (closed)
                        {
                            bezier.E = this.points[0];
                        }
                        else
                        {
                            bezier.E = bezier.C2;
                        }
                        int count;
                        // A non-zero divideCount fixes the division. Zero asks the Bezier for a
                        // count from divideSetting, which is null on the paths that don't pass
                        // one.
                        if (divideCount != 0)
                        {
                            count = divideCount;
                        }
                        else
                        {
                            count = bezier.GetDivideCount(divideSetting);
                        }
                        // Samples run for i = 1 to count-1 at parameter i/count, so the segment
                        // ends are not sampled here. With count 4 the parameters are 0.25, 0.5 and
                        // 0.75. A count of 1 or less adds no samples and leaves only the anchors.
                        for (int i = 1; i < count; i++)
                        {
                            Point point = bezier.Lerp(i / (double)count);
                            result.points.Add(point);
                            System.GC.KeepAlive(result);
                        }
                        // The point in E is skipped only when a closed chain wrapped to points[0],
                        // because that point already starts the result.
                        if ((index < this.points.Count) || (!closed))
                        {
                            Point end = bezier.E;
                            result.points.Add(end);
                            System.GC.KeepAlive(result);
                        }
                    }
                    else if (closed)
                    {
                        // This branch handles a closed chain with only two points left after the
                        // last anchor. points[0] goes into both C2 and E, and again it is not
                        // appended, since it already opens the result. For 8 closed points this
                        // happens at index 9.
                        bezier.S = this.points[index - 3];
                        bezier.C1 = this.points[index - 2];
                        bezier.C2 = this.points[0];
                        bezier.E = bezier.C2;
                        int count;
                        if (divideCount != 0)
                        {
                            count = divideCount;
                        }
                        else
                        {
                            count = bezier.GetDivideCount(divideSetting);
                        }
                        for (int i = 1; i < count; i++)
                        {
                            Point point = bezier.Lerp(i / (double)count);
                            result.points.Add(point);
                            System.GC.KeepAlive(result);
                        }
                    }
                    else
                    {
                        // This branch handles an open chain with one point left after the last
                        // anchor, as when Count is 2 or 5. That point is appended as a straight
                        // step with no sampling. Example: 2 points give p0, p1.
                        Point point = this.points[index - 2];
                        result.points.Add(point);
                        System.GC.KeepAlive(result);
                    }
                    index = index + 3;
                }
                while ((index - 2) < this.points.Count);
            }
            System.GC.KeepAlive(this);
            return result;
        }



        /// <summary>
        /// 追加.
        /// </summary>
        /// <param name="pointList"></param>
        public void Add(IEnumerable<Point> pointList)
        {
            // AddRange copies the points of any sequence, keeping their order. A null sequence
            // throws ArgumentNullException and nothing is added.
            this.points.AddRange(pointList);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 追加.
        /// </summary>
        /// <param name="ar"></param>
        public void Add(params Point[] ar)
        {
            // Points are appended one by one in array order; a call with no arguments adds
            // nothing.
            for (int i = 0; i < ar.Length; i++)
            {
                this.points.Add(ar[i]);
            }
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// 追加.
        /// </summary>
        /// <param name="ar"></param>
        public void Add(PointArray ar)
        {
            // The other array's points are copied, so later edits to ar don't affect this array.
            this.points.AddRange(ar.points);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 追加.
        /// </summary>
        /// <param name="p"></param>
        public void Add(Point p)
        {
            this.points.Add(p);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// ソートして挿入
        /// </summary>
        /// <param name="p"></param>
        public void AddXSort(Point p)
        {
            // Linear insertion by X. The new point goes before the first stored point whose X is
            // at least p.X, otherwise at the end. This keeps the list in ascending X only if it
            // already was, and among equal X the newest point comes first. Example: X values 1, 3,
            // 5 and p.X = 3 insert at index 1, giving 1, 3 (new), 3, 5.
            double value = p.X;
            for (int index = 0; index < this.points.Count; index++)
            {
                Point point = this.points[index];
                if (value <= point.X)
                {
                    this.points.Insert(index, p);
                    System.GC.KeepAlive(this);
                    return;
                }
            }
            this.points.Add(p);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// ソートして挿入
        /// </summary>
        /// <param name="p"></param>
        public void AddYSort(Point p)
        {
            // The same rule as AddXSort, applied to Y. For Y values 2 and 4, a point with Y 5
            // passes every comparison and is appended.
            double value = p.Y;
            for (int index = 0; index < this.points.Count; index++)
            {
                Point point = this.points[index];
                if (value <= point.Y)
                {
                    this.points.Insert(index, p);
                    System.GC.KeepAlive(this);
                    return;
                }
            }
            this.points.Add(p);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// ソートして挿入
        /// </summary>
        /// <param name="p"></param>
        public void AddZSort(Point p)
        {
            // The same rule applied to Z; an empty array simply receives the point.
            double value = p.Z;
            for (int index = 0; index < this.points.Count; index++)
            {
                Point point = this.points[index];
                if (value <= point.Z)
                {
                    this.points.Insert(index, p);
                    System.GC.KeepAlive(this);
                    return;
                }
            }
            this.points.Add(p);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 挿入
        /// </summary>
        /// <param name="index"></param>
        /// <param name="ar"></param>
        public void Insert(int index, params Point[] ar)
        {
            for (int i = 0; i < ar.Length; i++)
            {
                // Each element goes to index+i, so the block lands as a whole at index in its
                // original order. An index above Count throws ArgumentOutOfRangeException on the
                // first insert.
                this.points.Insert(i + index, ar[i]);
            }
            System.GC.KeepAlive(this);
        }

		/// <summary>
		/// 挿入
		/// </summary>
		/// <param name="index"></param>
		/// <param name="ar"></param>
        public void Insert(int index, PointArray ar)
        {
            // InsertRange copies ar's points in order starting at index; points already at or
            // after index move back by ar.Count.
            this.points.InsertRange(index, ar.points);
            System.GC.KeepAlive(this);
        }

		/// <summary>
		/// 挿入
		/// </summary>
		/// <param name="index"></param>
		/// <param name="p"></param>
        public void Insert(int index, Point p)
        {
            this.points.Insert(index, p);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// クリア
        /// </summary>
        public void Clear()
        {
            this.points.Clear();
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// キャパシティを適正化
        /// </summary>
        public void TrimExcess()
        {
            // Lets the list release spare capacity; Count and the points are unchanged.
            this.points.TrimExcess();
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定位置の要素を削除
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            this.points.RemoveAt(index);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定範囲の要素を削除
        /// </summary>
        /// <param name="index"></param>
        /// <param name="count"></param>
        public void RemoveRange(int index, int count)
        {
            // List.RemoveRange checks both arguments: an index plus count beyond Count throws
            // ArgumentException, and nothing is removed.
            this.points.RemoveRange(index, count);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 線分に乗る点
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        public void RemovePoint(Point s, Point e)
        {
            // Removes every point that Line.IsOnLine accepts for s-e. After a removal i steps back
            // by one, so the point that slid into position i is tested on the next pass instead of
            // being skipped.
            for (int i = 0; i < this.points.Count; i++)
            {
                Point point = this.points[i];
                if (Line.IsOnLine(s, e, point))
                {
                    this.points.RemoveAt(i);
                    i = i - 1;
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 点を除去
        /// </summary>
        /// <param name="p"></param>
        public void RemovePoint(Point p)
        {
            // Removes every point whose difference from p passes IsNear with tolerance 0.001 and
            // keeps the rest in order. All matches of p go, not just the first.
            for (int i = 0; i < this.points.Count; i++)
            {
                Point point = this.points[i];
                Point difference = p - point;
                if (difference.IsNear(0.001))
                {
                    this.points.RemoveAt(i);
                    i = i - 1;
                }
            }
            System.GC.KeepAlive(this);
        }


        /// <summary>
        /// 点を除去.
        /// XYのみで判定
        /// </summary>
        /// <param name="p"></param>
        /// <param name="mat"></param>
        public void RemovePointXY(Point p, Matrix mat)
        {
            // p and each stored point are taken through mat only for the comparison; the stored
            // points themselves are not changed. The match uses IsNearXY with tolerance 0.001 on
            // the transformed difference.
            Point target = p * mat;
            for (int index = 0; index < this.points.Count; index++)
            {
                Point point = this.points[index] * mat;
                Point difference = target - point;
                if (difference.IsNearXY(0.001))
                {
                    this.points.RemoveAt(index);
                    index = index - 1;
                }
            }
            System.GC.KeepAlive(this);
        }



        /// <summary>
        /// 指定の点位置まで点を除去.
        /// </summary>
        /// <param name="p">位置</param>
        public void RemovePointTail(Point p)
        {
            // The scan runs from the end, so the last point matching p decides the cut: that point
            // and every point after it are removed. Example: a, b, c, d with p near b removes b, c
            // and d, leaving a. With no match the array is unchanged.
            for (int index = this.points.Count - 1; index >= 0; index--)
            {
                Point point = this.points[index];
                Point difference = p - point;
                if (difference.IsNear(0.001))
                {
                    int count = this.points.Count - index;
                    this.points.RemoveRange(index, count);
                    break;
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// ポイント配列にする
        /// </summary>
        /// <returns></returns>
        public Point[] ToArray()
        {
            // Returns a new array holding copies of the points; changing that array doesn't touch
            // this PointArray.
            Point[] result = this.points.ToArray();
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 2次元ポイント配列に変換.
        /// </summary>
        /// <returns></returns>
        public PointF[] ToArray2D()
        {
            // Z is dropped and X and Y are narrowed from double to float, so large or finely
            // placed coordinates lose precision.
            PointF[] point2d = new PointF[this.points.Count];
            for (int i = 0; i < this.points.Count; i++)
            {
                Point point = this.points[i];
                point2d[i].X = (float)point.X;
                point2d[i].Y = (float)point.Y;
            }
            System.GC.KeepAlive(this);
            return point2d;
        }

        /// <summary>
        /// 最大のポイントを取得する.
        /// </summary>
        /// <returns></returns>
        public Point Maximum()
        {
            // An empty array returns Point.Empty. Otherwise the result starts as the first point
            // and is folded with Maximize against each later point, so a single point is returned
            // as is.
            if (this.points.Count <= 0)
            {
                Point empty = Point.Empty;
                System.GC.KeepAlive(this);
                return empty;
            }
            Point p = this.points[0];
            for (int i = 1; i < this.points.Count; i++)
            {
                Point t = this.points[i];
                p.Maximize(t);
            }
            System.GC.KeepAlive(this);
            return p;
        }

        /// <summary>
        /// 最小のポイントを取得する.
        /// </summary>
        /// <returns></returns>
        public Point Minimum()
        {
            // Mirror of Maximum: the same fold, using Minimize.
            if (this.points.Count <= 0)
            {
                Point empty = Point.Empty;
                System.GC.KeepAlive(this);
                return empty;
            }
            Point p = this.points[0];
            for (int i = 1; i < this.points.Count; i++)
            {
                Point t = this.points[i];
                p.Minimize(t);
            }
            System.GC.KeepAlive(this);
            return p;
        }

        /// <summary>
        /// 外枠に対する中央を取得する.
        /// </summary>
        /// <returns></returns>
        public Point Middle()
        {
            // Finds both extremes in one pass and returns (max + min) / 2, the centre of the
            // extremes. This differs from CenterPoint, which averages all points, so a dense
            // cluster at one end shifts CenterPoint but not Middle.
            if (this.points.Count <= 0)
            {
                Point empty = Point.Empty;
                System.GC.KeepAlive(this);
                return empty;
            }
            Point max = this.points[0];
            Point min = this.points[0];
            for (int i = 1; i < this.points.Count; i++)
            {
                Point q = this.points[i];
                max.Maximize(q);
                Point point = this.points[i];
                min.Minimize(point);
            }
            Point middle = (max + min) / 2d;
            System.GC.KeepAlive(this);
            return middle;
        }

        /// <summary>
        /// Builds the XY bounding rectangle in float coordinates. Location is the minimum X and Y,
        /// and Width and Height are the spans, so a single point yields a zero-size rectangle at
        /// that point and an empty array yields RectangleF.Empty. Example: (1,2), (4,0), (3,5) give
        /// Location (1,0), Width 3, Height 5.
        /// </summary>
        public RectangleF GetRangeOnXY()
        {
            if (this.points.Count <= 0)
            {
                System.GC.KeepAlive(this);
                return RectangleF.Empty;
            }
            Point first = this.points[0];
            // op_Implicit is called as a named method to get the PointF form of the first point,
            // which seeds both the minimum and the maximum corner.
            PointF pmin = first.op_Implicit();
            Point firstMax = this.points[0];
            PointF pmax = firstMax.op_Implicit();
            for (int i = 1; i < this.points.Count; i++)
            {
                Point point = this.points[i];
                if (pmin.X > (float)point.X)
                {
                    pmin.X = (float)point.X;
                }
                if (pmin.Y > (float)point.Y)
                {
                    pmin.Y = (float)point.Y;
                }
                if (pmax.X < (float)point.X)
                {
                    pmax.X = (float)point.X;
                }
                if (pmax.Y < (float)point.Y)
                {
                    pmax.Y = (float)point.Y;
                }
            }
            RectangleF result = default;
            result.Location = pmin;
            double maxX = pmax.X;
            result.Width = (float)(maxX - pmin.X);
            double maxY = pmax.Y;
            result.Height = (float)(maxY - pmin.Y);
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        ///     全ての点が同一平面上にあるか
        /// </summary>
        /// <param name="lineOrPoint">直線状に全ての点があった場合はTrueになる</param>
        /// <param name="normalVector"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsCoplanar(ref bool lineOrPoint, ref Point normalVector)
        {
            // lineOrPoint is set to true first and turns false only after a plane has been found
            // and every remaining point has passed. Fewer than three points return true with
            // normalVector untouched.
            lineOrPoint = true;
            if (this.points.Count < 3)
            {
                System.GC.KeepAlive(this);
                return true;
            }
            Point[] planePoints = new Point[3];
            int foundCount = 0;
            bool found = false;
            int i = 0;
            // Collects three defining points in order: the first point, the next point that
            // differs from it, and the next point that differs from both and lies more than 0.001
            // from the line through them. The loop stops on the third, leaving i at its index.
            for (; i < this.points.Count; i++)
            {
                Point point = this.points[i];
                if (0 == foundCount)
                {
                    planePoints[0] = point;
                    foundCount = 1;
                }
                else if (1 == foundCount)
                {
                    if (planePoints[0] != point)
                    {
                        planePoints[1] = point;
                        foundCount = 2;
                    }
                }
                else if (2 == foundCount)
                {
                    if ((planePoints[0] != point) && (planePoints[1] != point)
                        && (Line.Distance(planePoints[0], planePoints[1], point) > 0.001))
                    {
                        planePoints[2] = point;
                        found = true;
                        break;
                    }
                }
            }
            // No third point means every point coincides or stays within 0.001 of one line. That
            // counts as coplanar: lineOrPoint stays true and normalVector is not written.
            if (!found)
            {
                return true;
            }
            Plane plane = Plane.MakePlaneBy3Point(planePoints[0], planePoints[1], planePoints[2]);
            // Checking resumes at i, the third defining point itself. Points before it were
            // duplicates or within 0.001 of the first two points' line, so they are not rechecked.
            // Any point farther than 0.001 from the plane returns false at once.
            for (; i < this.points.Count; i++)
            {
                Point p = this.points[i];
                if (plane.GetDistance(p) > 0.001)
                {
                    System.GC.KeepAlive(this);
                    return false;
                }
            }
            lineOrPoint = false;
            // normalVector receives the Normal of the plane built from the three defining points,
            // so its direction depends on which points were found first.
            normalVector = plane.Normal;
            return true;
        }

        /// <summary>
        /// 全ての点が同一平面上にあるか
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsCoplanar()
        {
            bool lineOrPoint = default;
            Point normalVector = default;
            // Discards both outputs and keeps only the yes-or-no answer.
            return this.IsCoplanar(ref lineOrPoint, ref normalVector);
        }

        /// <summary>
        /// 接続されている直線の始まりからの指定した長さの位置を求める
        /// </summary>
        /// <param name="length">直線の接続の始まりからの長さ</param>
        /// <returns></returns>
        public Point GetLengthPoint(double length)
        {
            // Walks the path in 3D from its first point and returns the point at arc length
            // length. An empty array gives Point.Empty, and a single point is returned for any
            // length.
            if (this.points.Count <= 0)
            {
                System.GC.KeepAlive(this);
                return Point.Empty;
            }
            Point previous = this.points[0];
            Point current = this.points[0];
            double total = 0.0;
            for (int i = 1; i < this.points.Count; i++)
            {
                // A length matching the distance already walked to a vertex, within
                // Calc.IsNearValue's tolerance, returns that vertex without interpolating. Since
                // total is 0 on the first pass, a length of about 0 returns the first point.
                if (Calc.IsNearValue(length, total))
                {
                    System.GC.KeepAlive(this);
                    return previous;
                }
                current = this.points[i];
                Point segment = previous - current;
                double next = segment.Length() + total;
                // The target falls inside this segment, so its fraction is the remaining length
                // over the segment length. Example: (0,0,0), (10,0,0), (10,5,0) with length 12
                // passes the first segment (total 10) and lands 2 of 5, a fraction of 0.4, along
                // the second.
                if (length < next)
                {
                    Line line = default;
                    line.S = previous;
                    line.E = current;
                    Point result = line.Lerp((length - total) / line.Length());
                    System.GC.KeepAlive(this);
                    return result;
                }
                total = next;
                previous = current;
            }
            // A length beyond the whole path returns the last point rather than extending past the
            // end.
            System.GC.KeepAlive(this);
            return current;
        }

        /// <summary>
        /// 全長を取得する
        /// </summary>
        /// <returns></returns>
        public double GetTotalLength()
        {
            // Sums the 3D length of each consecutive segment of the open path; no closing segment
            // is added, and fewer than two points give 0. Example: (0,0,0), (3,4,0), (3,4,12) give
            // 5 + 12 = 17.
            double total = 0;
            if (0 < this.points.Count)
            {
                Point p = this.points[0];
                for (int i = 1; i < this.Count; i++)
                {
                    Point q = this[i];
                    Point segment = p - q;
                    total = segment.Length() + total;
                    p = q;
                }
            }
            System.GC.KeepAlive(this);
            return total;
        }

        /// <summary>
        /// 全点を取得する
        /// </summary>
        /// <returns></returns>
        public Point GetTotalPoint()
        {
            // Returns the sum of all points built with op_AdditionAssignment, or Point.Empty when
            // there are none. CenterPoint is this sum divided by Count.
            if (this.points.Count <= 0)
            {
                System.GC.KeepAlive(this);
                return Point.Empty;
            }
            Point result = default;
            for (int i = 0; i < this.points.Count; i++)
            {
                Point p = this.points[i];
                result.op_AdditionAssignment(p);
            }
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ZをクリアしたポイントArray 自身を直接クリアする
        /// </summary>
        /// <param name="z"></param>
        public void ZClear(double z)
        {
            // Each point is copied out, its Z replaced and the copy written back. Because Point is
            // a value type, setting Z on the copy alone would leave the list unchanged; X and Y
            // are kept.
            for (int i = 0; i < this.points.Count; i++)
            {
                Point point = this.points[i];
                point.Z = z;
                this.points[i] = point;
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// ZをクリアしたPointArray 自身を直接クリアする
        /// </summary>
        public void ZClear()
        {
            // The same write-back as ZClear(double), with Z set to 0.
            for (int i = 0; i < this.points.Count; i++)
            {
                Point point = this.points[i];
                point.Z = 0;
                this.points[i] = point;
            }
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// ZをクリアしたPointArray
        /// </summary>
        /// <param name="z"></param>
        /// <returns></returns>
        public PointArray GetZClear(double z)
        {
            // Works on a Clone, so this array keeps its Z values and the caller gets a flattened
            // copy.
            PointArray result = this.Clone();
            result.ZClear(z);
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 近い点を抜き去る
        /// </summary>
        /// <param name="loop"></param>
        /// <param name="indexList"></param>
        /// <returns>抜いた座標の元のリストの番号</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool RemoveNearPoint([MarshalAs(UnmanagedType.U1)] bool loop, List<int> indexList)
        {
            // Removes each point that is IsNear (0.001) its predecessor. After a removal i steps
            // back, so a run of near-equal points collapses onto the first point of the run.
            // indexList receives each removed point's position in the list as it stood at that
            // moment. Example: a, a', a'', b with a' and a'' near a removes both at position 1 and
            // records 1 twice.
            bool pFlag = false;
            for (int i = 1; i < this.points.Count; i++)
            {
                Point q = this.points[i];
                Point difference = this.points[i - 1] - q;
                if (difference.IsNear(0.001))
                {
                    this.points.RemoveAt(i);
                    indexList.Add(i);
                    pFlag = true;
                    i = i - 1;
                }
            }
            // With loop set and at least two points left, a last point near the first is also
            // removed, since on a closed outline it would repeat the start. The return value tells
            // whether anything was removed.
            if (loop && (this.points.Count > 1))
            {
                int last = this.points.Count - 1;
                Point point = this.points[last];
                Point difference = this.points[0] - point;
                if (difference.IsNear(0.001))
                {
                    int removeIndex = this.points.Count - 1;
                    this.points.RemoveAt(removeIndex);
                    indexList.Add(this.points.Count - 1);
                    pFlag = true;
                }
            }
            System.GC.KeepAlive(this);
            return pFlag;
        }

        /// <summary>
        /// 近い点を抜き去る
        /// </summary>
        /// <param name="loop"></param>
        public void RemoveNearPoint([MarshalAs(UnmanagedType.U1)] bool loop)
        {
            // The same collapse as the overload above, without recording indices. Setting i =
            // previous, followed by the loop's increment, retests the same position after a
            // removal.
            for (int i = 1; i < this.points.Count; i++)
            {
                Point q = this.points[i];
                int previous = i - 1;
                Point difference = this.points[previous] - q;
                if (difference.IsNear(0.001))
                {
                    this.points.RemoveAt(i);
                    i = previous;
                }
            }
            // The closing check works as in the recording overload: the last point is dropped when
            // loop is set and it is near the first.
            if (loop && (this.points.Count > 1))
            {
                int last = this.points.Count - 1;
                Point point = this.points[last];
                Point difference = this.points[0] - point;
                if (difference.IsNear(0.001))
                {
                    int removeIndex = this.points.Count - 1;
                    this.points.RemoveAt(removeIndex);
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 近い点を抜き去る
        /// </summary>
        /// <param name="loop"></param>
        /// <param name="epsilon"></param>
        /// <returns></returns>
        public void RemoveNearPointXY([MarshalAs(UnmanagedType.U1)] bool loop, double epsilon)
        {
            // A variant with a caller-chosen epsilon that merges consecutive points whose
            // difference passes IsNearXY(epsilon), then applies the same closing check.
            for (int i = 1; i < this.points.Count; i++)
            {
                Point q = this.points[i];
                int previous = i - 1;
                Point difference = this.points[previous] - q;
                if (difference.IsNearXY(epsilon))
                {
                    this.points.RemoveAt(i);
                    i = previous;
                }
            }
            if (loop && (this.points.Count > 1))
            {
                int last = this.points.Count - 1;
                Point point = this.points[last];
                Point difference = this.points[0] - point;
                if (difference.IsNearXY(epsilon))
                {
                    int removeIndex = this.points.Count - 1;
                    this.points.RemoveAt(removeIndex);
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 近い点を抜き去る
        /// </summary>
        /// <param name="loop"></param>
        /// <returns></returns>
        public void RemoveNearPointXY([MarshalAs(UnmanagedType.U1)] bool loop)
        {
            // The same as RemoveNearPointXY(loop, epsilon) with epsilon fixed at 0.001; ExpendXY
            // calls this on its working copy.
            for (int i = 1; i < this.points.Count; i++)
            {
                Point q = this.points[i];
                int previous = i - 1;
                Point difference = this.points[previous] - q;
                if (difference.IsNearXY(0.001))
                {
                    this.points.RemoveAt(i);
                    i = previous;
                }
            }

            if (loop && (this.points.Count > 1))
            {
                int last = this.points.Count - 1;
                Point point = this.points[last];
                Point difference = this.points[0] - point;
                if (difference.IsNearXY(0.001))
                {
                    int removeIndex = this.points.Count - 1;
                    this.points.RemoveAt(removeIndex);
                }
            }

            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 線に乗る点を削除.
        /// </summary>
        /// <returns></returns>
        public void RemoveOnLinePoint()
        {
            // オープンが既定.
            this.RemoveOnLinePoint(false);
        }


        /// <summary>
        /// 幅のない点を削除.
        /// </summary>
        /// <param name="closed"></param>
        /// <returns></returns>
        public void RemoveOnLinePoint([MarshalAs(UnmanagedType.U1)] bool closed)
        {
            // Open paths start with the triple (0, 1, 2). Closed paths start with next at 0 and
            // with previous and middle at -2 and -1, mapped to Count-2 and Count-1, so the corner
            // at the last point is tested against the first. An open path needs three points to
            // begin, and the while condition stops either mode once fewer than three remain.
            int start = (closed) ? 0 : 2;
            int next = start;
            if (start < this.points.Count)
            {
                int middle = next - 1;
                int previous = next - 2;

                while (this.points.Count >= 3)
                {
                    int previousIndex = previous;
                    if (previous < 0)
                    {
                        previousIndex = this.points.Count + previous;
                    }

                    int middleIndex = middle;
                    if (middle < 0)
                    {
                        middleIndex = this.points.Count + middle;
                    }

                    Point q1 = this.points[previousIndex];
                    Point point = this.points[middleIndex];
                    Point q2 = this.points[next];
                    bool remove = true;
                    Point toPrevious = q1 - point;
                    Point toNext = q2 - point;
                    // The middle point is dropped outright when it lies within 0.001 of either
                    // neighbour. Otherwise both directions are formed as earlier point minus later
                    // point, so for a straight run such as (0,0), (1,0), (2,0), backward and
                    // forward are the same vector (-1,0).
                    if (!toPrevious.IsNear(0.001) && !toNext.IsNear(0.001))
                    {
                        Point backward = q1 - point;
                        Point backwardUnit = backward.UnitVector();
                        Point forward = point - q2;
                        Point forwardUnit = forward.UnitVector();
                        // Removed only when the two directions are exactly parallel (valvavan == 1). A
                        // U-turn gives -1 and is kept.
                        remove = (Point.Valvavan(backwardUnit, forwardUnit) == 1);
                    }
                    // After a removal all three indices are pulled back and then advanced.
                    // previous therefore stays on the same surviving point while middle now names
                    // the old next point, so a straight run of several points is reduced one point
                    // at a time to its two ends.
                    if (remove)
                    {
                        this.points.RemoveAt(middleIndex);
                        next = next - 1;
                        previous = previous - 1;
                        middle = middle - 1;
                    }

                    next = next + 1;
                    previous = previous + 1;
                    middle = middle + 1;

                    // The walk ends once next passes the last index. An open path tests each
                    // interior point as middle; a closed path tests every point, starting with the
                    // last.
                    if (next >= this.points.Count)
                    {
                        break;
                    }
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        ///     幅のない点を削除
        ///     ポリラインにする側で削除した方がよい
        ///     ベジエを判定するときに使う
        /// </summary>
        /// <param name="closed"></param>
        /// <param name="epsilon"></param>
        public void RemoveOnLinePoint([MarshalAs(UnmanagedType.U1)] bool closed, double epsilon)
        {
            // The same walk as RemoveOnLinePoint(closed); only the straightness test below
            // differs.
            int start = (closed) ? 0 : 2;
            int next = start;
            if (start < this.points.Count)
            {
                int middle = next - 1;
                int previous = next - 2;

                while (this.points.Count >= 3)
                {
                    int previousIndex = previous;
                    if (previous < 0)
                    {
                        previousIndex = this.points.Count + previous;
                    }

                    int middleIndex = middle;
                    if (middle < 0)
                    {
                        middleIndex = this.points.Count + middle;
                    }

                    Point q1 = this.points[previousIndex];
                    Point point = this.points[middleIndex];
                    Point q2 = this.points[next];
                    bool remove = true;
                    Point toPrevious = q1 - point;
                    Point toNext = q2 - point;
                    if (!toPrevious.IsNear(0.001) && !toNext.IsNear(0.001))
                    {
                        Point backward = q1 - point;
                        Point backwardUnit = backward.UnitVector();
                        Point forward = point - q2;
                        Point forwardUnit = forward.UnitVector();
                        // Instead of exact equality, the Valvavan value only has to be within
                        // epsilon of 1 according to Calc.IsNearValue, so nearly straight corners
                        // are removed too; a larger epsilon removes more points.
                        double valvavan = Point.Valvavan(backwardUnit, forwardUnit);
                        remove = Calc.IsNearValue(valvavan, 1, epsilon);
                    }
                    if (remove)
                    {
                        this.points.RemoveAt(middleIndex);
                        next = next - 1;
                        previous = previous - 1;
                        middle = middle - 1;
                    }

                    next = next + 1;
                    previous = previous + 1;
                    middle = middle + 1;

                    if (next >= this.points.Count)
                    {
                        break;
                    }
                }
            }
            System.GC.KeepAlive(this);
        }




        /// <summary>
        /// 幅のない点を削除.
        /// </summary>
        /// <param name="near"></param>
        public void RemoveCurvePoint(double near)
        {
            // オープンが既定.
            this.RemoveOnLinePoint(false);

            // After the open straight-run cleanup, passes repeat until one makes no removal. A
            // removal moves the following point under the already advanced index, so that point is
            // only tested on the next pass.
            bool removed;
            do
            {
                removed = false;

                // Two or fewer points have no interior point to test.
                if (0 >= this.points.Count - 2)
                {
                    break;
                }
                int index = 1;
                do
                {
                    Point previous = this.points[index - 1];
                    Point current = this.points[index];
                    int next = index + 1;
                    Point nextPoint = this.points[next];
                    // A middle point is a candidate when Line.Distance from it to the chord
                    // previous-nextPoint is below near.
                    if (Line.Distance(previous, nextPoint, current) < near)
                    {
                        Point whole = nextPoint - previous;
                        Point first = current - previous;
                        Point second = nextPoint - current;
                        double valvavanFirst = Point.Valvavan(whole, first);
                        double valvavanSecond = Point.Valvavan(whole, second);
                        // The point is removed only when Point.Valvavan of the chord with the
                        // first half and with the second half are both non-negative; otherwise it
                        // stays even though it is close to the chord.
                        if ((valvavanFirst >= 0) && (valvavanSecond >= 0))
                        {
                            this.points.RemoveAt(index);
                            removed = true;
                        }
                    }
                    // index jumps to next whether or not a point was removed. The do-while
                    // continues while next would still be a valid index.
                    index = next;
                }
                while (index - 1 < this.points.Count - 2);
            }
            while (removed);

            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 移動
        /// </summary>
        /// <param name="vector"></param>
        public void Move(Point vector)
        {
            // Adds vector to every point in place. operator + and operator - build a moved copy
            // instead.
            for (int i = 0; i < this.points.Count; i++)
            {
                Point moved = this.points[i] + vector;
                this.points[i] = moved;
            }
            System.GC.KeepAlive(this);
        }





        /// <summary>
        /// 4×4回転マトリックスを使用して回転
        /// </summary>
        /// <param name="mat">4×4回転マトリックス</param>
        public void Transform(Matrix mat) => Rotate(mat);

        /// <summary>
        /// Multiplies each point by mat in place and writes the result back. Transform and
        /// op_MultiplicationAssignment(Matrix) both forward here, and operator * does the same on a
        /// Clone.
        /// </summary>
        public void Rotate(Matrix mat)
        {
            for (int i = 0; i < this.points.Count; i++)
            {
                Point rotated = this.points[i] * mat;
                this.points[i] = rotated;
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 3次元に拡大
        /// </summary>
        /// <param name="xscale"></param>
        /// <param name="yscale"></param>
        /// <param name="zscale"></param>
        public void Scale(double xscale, double yscale, double zscale)
        {
            for (int i = 0; i < this.points.Count; i++)
            {
                // Each point is copied, scaled through Point.Scale on the copy, then written back;
                // without the write-back the list would keep the old values, since Point is a
                // value type.
                Point point = this.points[i];
                point.Scale(xscale, yscale, zscale);
                this.points[i] = point;
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 拡大
        /// </summary>
        /// <param name="scale"></param>
        public void Scale(double scale)
        {
            for (int i = 0; i < this.points.Count; i++)
            {
                // A uniform scale through Point * double, applied to every point in place;
                // op_MultiplicationAssignment(double) forwards here.
                Point scaled = this.points[i] * scale;
                this.points[i] = scaled;
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 反転
        /// </summary>
        public void Reverse()
        {
            // Reverses the point order in place; GetReverse returns a reversed copy instead.
            this.points.Reverse();
            System.GC.KeepAlive(this);
        }

        /// <summary>
        ///　指定軸を反転
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
        {
            for (int i = 0; i < this.points.Count; i++)
            {
                // Applies Point.Reverse(x, y, z) to each point on a copy that is written back.
                // Unlike Reverse(), the point order is unchanged.
                Point point = this.points[i];
                point.Reverse(x, y, z);
                this.points[i] = point;
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        ///     反転したポイント配列を取得する
        /// </summary>
        /// <returns></returns>
        public PointArray GetReverse()
        {
            // Builds a new array with capacity Count and fills it from the last point to the
            // first, leaving this array unchanged.
            PointArray result = new PointArray(this.Count);
            if (this.Count > 0)
            {
                for (int i = this.points.Count - 1; i >= 0; i--)
                {
                    Point point = this.points[i];
                    result.points.Add(point);
                }
            }
            System.GC.KeepAlive(this);
            return result;
        }

        #region Operator
        /// <summary>
        /// op_MultiplicationAssignment and op_AdditionAssignment are ordinary public methods that
        /// change this instance in place. A C# compound assignment such as ary *= 2.0 uses operator
        /// * instead, which returns a scaled clone and rebinds the variable.
        /// </summary>
        public void op_MultiplicationAssignment(double s)
        {
            Scale(s);
        }



        /// <summary>
        /// The named-method form of the in-place matrix transform; it forwards to Rotate.
        /// </summary>
        public void op_MultiplicationAssignment(Matrix mat)
        {
            Rotate(mat);
        }

        /// <summary>
        /// An alias for op_MultiplicationAssignment(Matrix), so the call ends in Rotate.
        /// </summary>
        public void MultiplicationAssignment(Matrix mat) { op_MultiplicationAssignment(mat); }


        /// <summary>
        /// An in-place move by p through Move; compare operator +, which leaves the array
        /// unchanged.
        /// </summary>
        public void op_AdditionAssignment(Point p)
        {
            Move(p);
        }

        /// <summary>
        /// 移動したポイント配列を返す
        /// </summary>
        /// <param name="ary"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public static PointArray operator +(PointArray ary, Point p)
        {
            // Clones first, so the left operand is never modified; each binary operator here
            // returns a new array.
            PointArray result = ary.Clone();
            result.Move(p);
            return result;
        }

        public static PointArray operator -(PointArray ary, Point p)
        {
            // Subtraction negates p and reuses operator +, so every point moves by -p on a clone.
            Point point = -p;
            return ary + point;
        }

        public static PointArray operator *(PointArray ary, Matrix mat)
        {
            // Clone, then Rotate: the product is a transformed copy.
            PointArray result = ary.Clone();
            result.Rotate(mat);
            return result;
        }

        public static PointArray operator *(PointArray ary, double s)
        {
            // Clone, then scale the copy in place through op_MultiplicationAssignment(double).
            PointArray result = ary.Clone();
            result.op_MultiplicationAssignment(s);
            return result;
        }

        #endregion
        #region IEnumerable メンバ 
        public virtual IEnumerator GetEnumerator()
        {
            // Returns the list's non-generic enumerator, so elements come out as boxed Point
            // values, and foreach (Point p in ary) casts each one. Adding or removing points
            // during the enumeration makes the next MoveNext throw InvalidOperationException.
            IEnumerator result = this.points.GetEnumerator();
            GC.KeepAlive(this);
            return result;
        }
        #endregion
        #region other Method

        /// <summary>
        /// スプラインをベジエに変えます。
        /// </summary>
        /// <param name="closed">スプラインが閉じていたらTRUE</param> 
        /// <returns></returns>
        public PointArray SplineToBezier([MarshalAs(UnmanagedType.U1)] bool autoClosed)
        {
            // Converts the points, read as a path through every point, into the cubic chain that
            // BezierToPolyline reads: anchor, control, control, anchor. Two or fewer points are
            // copied unchanged, because there are no neighbours to build the side chords from.
            PointArray bezier = new PointArray();
            if (this.points.Count <= 2)
            {
                for (int i = 0; i < this.points.Count; i++)
                {
                    Point point = this.points[i];
                    bezier.points.Add(point);
                    System.GC.KeepAlive(bezier);
                }
                System.GC.KeepAlive(this);
                return bezier;
            }
            // previousTangent is one sixth of the chord entering the first point. It comes from
            // the last point for a closed path and is Point.Empty for an open one, so an open
            // curve's first control leans only on the chord ahead.
            Point previousTangent;
            if (autoClosed)
            {
                int last = this.points.Count - 1;
                Point lastPoint = this.points[last];
                previousTangent = (this.points[0] - lastPoint) / 6d;
            }
            else
            {
                previousTangent = Point.Empty;
            }
            Point start = this.points[0];
            // tangent is one sixth of the chord from the first to the second point; it becomes
            // previousTangent as the loop advances.
            Point tangent = (this.points[1] - start) / 6d;
            Point previous = this.points[0];
            Point first = this.points[0];
            bezier.points.Add(first);
            System.GC.KeepAlive(bezier);
            Point current;
            Point nextTangent;
            // Each pass emits the segment ending at points[index-1]. control1 adds to the previous
            // anchor one sixth of the chord ahead and one sixth of the chord behind it. control2
            // subtracts from the current anchor one sixth of the chord into it and one sixth of
            // the chord out of it. For example, 3 open points give 3n-2 = 7 output points.
            for (int index = 2; index < this.points.Count; index++)
            {
                current = this.points[index - 1];
                Point before = this.points[index - 1];
                nextTangent = (this.points[index] - before) / 6d;
                Point control1 = previous + tangent + previousTangent;
                bezier.points.Add(control1);
                System.GC.KeepAlive(bezier);
                Point control2 = current - tangent - nextTangent;
                bezier.points.Add(control2);
                System.GC.KeepAlive(bezier);
                bezier.points.Add(current);
                System.GC.KeepAlive(bezier);
                previous = current;
                previousTangent = tangent;
                tangent = nextTangent;
            }
            // The last segment, ending at the last point, is emitted after the loop because its
            // outgoing chord depends on closure: it runs back to points[0] when closed and is
            // Point.Empty when open.
            int lastIndex = this.points.Count - 1;
            current = this.points[lastIndex];
            if (autoClosed)
            {
                int last = this.points.Count - 1;
                Point lastPoint = this.points[last];
                nextTangent = (this.points[0] - lastPoint) / 6d;
            }
            else
            {
                nextTangent = Point.Empty;
            }
            Point lastControl1 = previous + tangent + previousTangent;
            bezier.points.Add(lastControl1);
            System.GC.KeepAlive(bezier);
            Point lastControl2 = current - tangent - nextTangent;
            bezier.points.Add(lastControl2);
            System.GC.KeepAlive(bezier);
            bezier.points.Add(current);
            System.GC.KeepAlive(bezier);
            // A closed spline adds the segment back to the first point, but only its two controls.
            // The closing anchor is left implicit, giving 3n points for n inputs, which the closed
            // polyline conversions wrap to points[0]. The outgoing chord here is the one from
            // points[0] to points[1].
            if (autoClosed)
            {
                previous = current;
                previousTangent = tangent;
                tangent = nextTangent;
                current = this.points[0];
                Point firstPoint = this.points[0];
                nextTangent = (this.points[1] - firstPoint) / 6d;
                Point closeControl1 = previous + tangent + previousTangent;
                bezier.points.Add(closeControl1);
                System.GC.KeepAlive(bezier);
                Point closeControl2 = current - tangent - nextTangent;
                bezier.points.Add(closeControl2);
                System.GC.KeepAlive(bezier);
            }
            System.GC.KeepAlive(this);
            return bezier;
        }

        /// <summary>
        /// スプライン曲線を折線に変換.
        /// </summary>
        /// <param name="closed"></param>
        /// <param name="divideSetting"></param>
        /// <returns></returns>
        public PointArray SplineToPolyline([MarshalAs(UnmanagedType.U1)] bool closed, DivideSetting divideSetting)
        {
            // The same closed flag drives both stages, so a closed spline's 3n-point chain is
            // sampled with its final segment ending on the first point; divideSetting decides each
            // segment's division.
            PointArray result = this.SplineToBezier(closed).BezierToPolyline(closed, 0, divideSetting);
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// スプライン曲線を折線に変換
        /// </summary>
        /// <param name="closed"></param>
        /// <returns></returns>
        public PointArray SplineToPolyline([MarshalAs(UnmanagedType.U1)] bool closed)
        {
            // Like the overload above, but each segment's count comes from GetDivideCount with a
            // null setting.
            PointArray result = this.SplineToBezier(closed).BezierToPolyline(closed, 0, null);
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ベジエを指定分割で折線に変換する
        /// </summary>
        /// <param name="closed"></param>
        /// <returns></returns>
        public PointArray BezierToMaxPolyline([MarshalAs(UnmanagedType.U1)] bool closed)
        {
            // The same segment walk as BezierToPolyline, with the division fixed at 24. Each
            // segment contributes 23 interior samples at i/24 plus its end anchor, under the same
            // open and closed end rules.
            PointArray result = new PointArray();
            if (this.points.Count <= 0)
            {
                System.GC.KeepAlive(this);
                return result;
            }
            Bezier bezier = default;
            Point first = this.points[0];
            result.points.Add(first);
            System.GC.KeepAlive(result);
            if (1 < this.points.Count)
            {
                int index = 3;
                do
                {
                    if ((index - 1) < this.points.Count)
                    {
                        bezier.S = this.points[index - 3];
                        bezier.C1 = this.points[index - 2];
                        bezier.C2 = this.points[index - 1];

                        if (index < this.points.Count)
                        {
                            bezier.E = this.points[index];
                        }
                        else if (closed)
                        {
                            bezier.E = this.points[0];
                        }
                        else
                        {
                            bezier.E = bezier.C2;
                        }
                        for (int i = 1; i < 24; i++)
                        {
                            Point point = bezier.Lerp(i / 24d);
                            result.points.Add(point);
                            System.GC.KeepAlive(result);
                        }
                        if ((index < this.points.Count) || (!closed))
                        {
                            Point end = bezier.E;
                            result.points.Add(end);
                            System.GC.KeepAlive(result);
                        }
                    }
                    else if (closed)
                    {
                        bezier.S = this.points[index - 3];
                        bezier.C1 = this.points[index - 2];
                        bezier.C2 = this.points[0];
                        bezier.E = bezier.C2;
                        for (int i = 1; i < 24; i++)
                        {
                            Point point = bezier.Lerp(i / 24d);
                            result.points.Add(point);
                            System.GC.KeepAlive(result);
                        }
                    }
                    else
                    {
                        Point point = this.points[index - 2];
                        result.points.Add(point);
                        System.GC.KeepAlive(result);
                    }
                    index = index + 3;
                }
                while ((index - 2) < this.points.Count);
            }
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ベジエを指定分割で折線に変換する
        /// </summary>
        /// <param name="closed"></param>
        /// <returns></returns>
        public PointArray BezierToMinPolyline([MarshalAs(UnmanagedType.U1)] bool closed)
        {
            // The same walk with the division fixed at 4, giving samples at 0.25, 0.5 and 0.75 per
            // segment; a four-point open chain therefore yields 5 points.
            PointArray result = new PointArray();
            if (this.points.Count <= 0)
            {
                System.GC.KeepAlive(this);
                return result;
            }
            Bezier bezier = default;
            Point first = this.points[0];
            result.points.Add(first);
            System.GC.KeepAlive(result);
            if (1 < this.points.Count)
            {
                int index = 3;
                do
                {
                    if ((index - 1) < this.points.Count)
                    {
                        bezier.S = this.points[index - 3];
                        bezier.C1 = this.points[index - 2];
                        bezier.C2 = this.points[index - 1];

                        if (index < this.points.Count)
                        {
                            bezier.E = this.points[index];
                        }
                        else if (closed)
                        {
                            bezier.E = this.points[0];
                        }
                        else
                        {
                            bezier.E = bezier.C2;
                        }
                        for (int i = 1; i < 4; i++)
                        {
                            Point point = bezier.Lerp(i * 0.25);
                            result.points.Add(point);
                            System.GC.KeepAlive(result);
                        }
                        if ((index < this.points.Count) || (!closed))
                        {
                            Point end = bezier.E;
                            result.points.Add(end);
                            System.GC.KeepAlive(result);
                        }
                    }
                    else if (closed)
                    {
                        bezier.S = this.points[index - 3];
                        bezier.C1 = this.points[index - 2];
                        bezier.C2 = this.points[0];
                        bezier.E = bezier.C2;
                        for (int i = 1; i < 4; i++)
                        {
                            Point point = bezier.Lerp(i * 0.25);
                            result.points.Add(point);
                            System.GC.KeepAlive(result);
                        }
                    }
                    else
                    {
                        Point point = this.points[index - 2];
                        result.points.Add(point);
                        System.GC.KeepAlive(result);
                    }
                    index = index + 3;
                }
                while ((index - 2) < this.points.Count);
            }
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// スプラインを折線に変換.
        /// </summary>
        /// <param name="closed"></param>
        /// <returns></returns>
        public PointArray SplineToMaxPolyline([MarshalAs(UnmanagedType.U1)] bool closed)
        {
            // Spline to Bezier chain, then the fixed 24-division sampling; the closed flag passes
            // to both stages.
            PointArray result = this.SplineToBezier(closed).BezierToMaxPolyline(closed);
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// スプラインを折線に変換.
        /// </summary>
        /// <param name="closed"></param>
        /// <returns></returns>
        public PointArray SplineToMinPolyline([MarshalAs(UnmanagedType.U1)] bool closed)
        {
            // Spline to Bezier chain, then the fixed 4-division sampling, the coarsest of the
            // conversions.
            PointArray result = this.SplineToBezier(closed).BezierToMinPolyline(closed);
            System.GC.KeepAlive(this);
            return result;
        }


        /// <summary>
        /// 外側を囲む四角を取得する
        /// 三角柱、四角柱ではなく、全点をXYZの最大、最小を求め外接する四角を求めている。
        /// </summary>
        /// <returns></returns>
        public Box GetBoundingBox()
        {
            // Normal is set to ZVector and Vector to XVector on every path. When the array is
            // empty, the sizes and the centre stay at their defaults.
            Box result = default;
            result.Normal = Point.ZVector;
            Point vector = Point.XVector;
            result.Vector = vector;
            if (this.Count <= 0)
            {
                return result;
            }
            Point max = this.Maximum();
            Point min = this.Minimum();
            double maxX = max.X;
            double minX = min.X;
            // Width, Height and Depth are the X, Y and Z spans of the extremes, and Abs keeps them
            // non-negative. Example: minimum (0,0,2) and maximum (4,6,5) give 4, 6 and 3.
            result.Width = System.Math.Abs(maxX - minX);
            double maxY = max.Y;
            double minY = min.Y;
            result.Height = System.Math.Abs(maxY - minY);
            double minZ = min.Z;
            result.Depth = System.Math.Abs(max.Z - minZ);
            Point center = default;
            center.X = (minX + maxX) * 0.5;
            center.Y = (minY + maxY) * 0.5;
            // The centre is midway in X and Y but sits at the minimum Z rather than midway in Z;
            // in the example above it is (2,3,2).
            center.Z = minZ;
            result.Center = center;
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 複製品を返す
        /// </summary>
        /// <returns></returns>
        public PointArray Clone()
        {
            // The new list is sized to Count and receives copies of the points. Since Point is a
            // value type, no point storage is shared, and later changes to either array stay
            // separate.
            PointArray result = new PointArray(this.Count);
            if (this.Count > 0)
            {
                result.points.AddRange(this.points);
            }
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// コピー.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public void Copy(PointArray source)
        {
            // Replaces the whole content with copies of source's points; any previous points are
            // discarded first.
            this.points.Clear();
            this.points.AddRange(source.points);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 点毎に等しいかどうかを確認する
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEqual(PointArray source)
        {
            // Arrays of different length are unequal at once. Otherwise points are compared
            // pairwise in order with Point's != operator and no tolerance, so the same points in
            // another order or from another start compare unequal.
            int count = source.points.Count;
            if (this.points.Count != count)
            {
                System.GC.KeepAlive(this);
                return false;
            }
            for (int i = 0; i < this.points.Count; i++)
            {
                Point point = source.points[i];
                if (this.points[i] != point)
                {
                    return false;
                }
            }
            System.GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 点毎に近いか
        /// </summary>
        /// <param name="source"></param>
        /// <param name="epsilon">同一とみなす誤差範囲</param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsNear(PointArray source, double epsilon)
        {
            // The same pairwise walk as IsEqual, but each pair only has to pass IsNear(epsilon) on
            // its difference; order still matters.
            int count = source.points.Count;
            if (points.Count != count)
            {
                System.GC.KeepAlive(this);
                return false;
            }
            for (int i = 0; i < points.Count; i++)
            {
                Point point = source.points[i];
                Point difference = points[i] - point;
                if (!difference.IsNear(epsilon))
                {
                    return false;
                }
            }
            System.GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// A shortcut using the class's usual tolerance of 0.001.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsNear(PointArray source)
        {
            // 誤差デフォルトで呼び出し.
            return IsNear(source, 0.001);
        }

        /// <summary>
        /// 内積をベースにソート.
        /// </summary>
        /// <param name="vector"></param>
        public void Sort(Point vector)
        {
            // The order comes from a PointComparer built with vector. List.Sort is not stable, so
            // points the comparer ranks equal may change their relative order.
            PointComparer comparer = new PointComparer(vector);
            points.Sort(comparer);
            System.GC.KeepAlive(this);
        }

        public PointArray GetOnLinePoints(Point s, Point e)
        {
            PointArray result = new PointArray();
            // Keeps, in their original order, the points that Line.IsOnLine accepts for s-e; the
            // source is unchanged.
            foreach (Point point in this.points)
            {
                if (Line.IsOnLine(s, e, point))
                {
                    result.points.Add(point);
                    System.GC.KeepAlive(result);
                }
            }
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 直線上に乗る点だけを取り出す
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        /// <param name="mat"></param>
        /// <returns></returns>
        public PointArray GetOnLineXYPoints(Point s, Point e, Matrix mat)
        {
            PointArray result = new PointArray();
            // s, e and each point are taken through mat before testing, so the results are in the
            // transformed space. A segment whose XY length is near zero returns an empty result.
            Point start = s * mat;
            Point end = e * mat;
            Point direction = start - end;
            double length = direction.LengthXY();
            if (Calc.IsNearZero(length))
            {
                System.GC.KeepAlive(this);
                return result;
            }
            foreach (Point item in this.points)
            {
                Point transformed = item * mat;
                // Each transformed point is replaced by its XY projection onto the line start-end
                // and is kept only when the projection passes IsOnLineXY. The projected point, not
                // the original, is returned.
                Point projected = Line.ProjectXY(start, end, transformed);
                if (Line.IsOnLineXY(start, end, projected))
                {
                    result.points.Add(projected);
                    System.GC.KeepAlive(result);
                }
            }
            System.GC.KeepAlive(this);
            return result;
        }

        public PointArray GetOnLineXYProjectPoints(Point s, Point e, Matrix mat)
        {
            PointArray result = new PointArray();
            Point start = s * mat;
            Point end = e * mat;
            Point direction = start - end;
            double length = direction.LengthXY();
            if (Calc.IsNearZero(length))
            {
                System.GC.KeepAlive(this);
                return result;
            }
            foreach (Point item in this.points)
            {
                Point transformed = item * mat;
                Point projected = Line.ProjectXY(start, end, transformed);
                if (Line.IsOnLineXY(start, end, projected))
                {
                    // Unlike GetOnLineXYPoints, each kept projection is mapped back with the
                    // inverse of mat, so the results are in the array's own coordinates. The
                    // inverse is computed anew for every kept point.
                    Matrix inverse = mat.Inverse();
                    Point restored = projected * inverse;
                    result.points.Add(restored);
                    System.GC.KeepAlive(result);
                }
            }
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 先の点で同一直線上に並んでいる点をまとめる
        /// ポインタ配列の最初の点を起点に左右に点を行くという指定方法になる
        /// 始点が外れるとやり直し
        /// 
        /// 例：左から2番目の点を始点とした場合に、同一直線上にある右の点を削除して1番目の点からにしてしまう場合。
        ///     左右対象の建物を作成したいが始点が後ろになるため削除されてしまう場合は
        ///     保存データがずれてしまう。保存すべき点を後回しにしなければならない
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        public PointArray GetThinnedOutSameOnLine(Point vector)
        {
            // A point is kept only when no later point is near it or meets the alignment test, so
            // of each group the last member survives and the earlier ones are dropped. Example:
            // three points that all pass the test with one another leave only the third.
            PointArray result = new PointArray();
            for (int index = 0; index < this.points.Count; index++)
            {
                Point q = this.points[index];
                bool skip = false;
                for (int other = index + 1; other < this.points.Count; other++)
                {
                    Point difference = this.points[other] - q;
                    // The alignment test compares the length of the difference with the absolute
                    // Valvavan of vector and the difference, using Calc.IsNearValue.
                    if (difference.IsNear(0.001)
                        || Calc.IsNearValue(difference.Length(), System.Math.Abs(Point.Valvavan(vector, difference))))
                    {
                        skip = true;
                        break;
                    }
                }
                if (!skip)
                {
                    result.points.Add(q);
                    System.GC.KeepAlive(result);
                }
            }
            System.GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(Point point)
        {
            // A linear scan with tolerance 0.001 that returns on the first hit.
            foreach (Point item in this.points)
            {
                Point difference = point - item;
                if (difference.IsNear(0.001))
                {
                    System.GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsXY(Point point)
        {
            // Like Contains, but each match is decided by IsNearXY on the difference.
            foreach (Point item in this.points)
            {
                Point difference = point - item;
                if (difference.IsNearXY(0.001))
                {
                    System.GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 同じ点を消す
        /// </summary>
        public void RemoveSamePoint()
        {
            // For each surviving point in order, every later point near it (0.001) is removed, so
            // the first point of each cluster stays. The test isn't chained: a point near a
            // removed one but not near the kept one survives. The cost grows with the square of
            // Count.
            for (int index = 0; index < this.points.Count; index++)
            {
                for (int other = index + 1; other < this.points.Count; other++)
                {
                    Point q = this.points[other];
                    Point difference = this.points[index] - q;
                    if (difference.IsNear(0.001))
                    {
                        this.points.RemoveAt(other);
                        other = other - 1;
                    }
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 一致する位置のインデックス番号を取得する
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public int IndexOf(Point point)
        {
            // Returns the first index within 0.001 of point, or -1; later matches are ignored.
            for (int index = 0; index < this.points.Count; index++)
            {
                Point difference = this.points[index] - point;
                if (difference.IsNear(0.001))
                {
                    return index;
                }
            }
            System.GC.KeepAlive(this);
            return -1;
        }

        /// <summary>
        /// 作業用ポインタ配列の最初の点に最も近い点のインデックスを見つける
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public int NearPointIndex(Point point)
        {
            // A plain minimum search by 3D distance. The strict < keeps the earliest of equally
            // near points, and an empty array returns -1.
            int nearestIndex = -1;
            double nearestLength = double.MaxValue;
            for (int i = 0; i < this.Count; i++)
            {
                Point difference = this.points[i] - point;
                double length = difference.Length();
                if (length < nearestLength)
                {
                    nearestIndex = i;
                    nearestLength = length;
                }
            }
            System.GC.KeepAlive(this);
            return nearestIndex;
        }

        /// <summary>
        /// 補間によって点に最も近い線のインデックスを見つけます
        /// </summary>
        /// <param name="closed"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public int LineIndexOfXY([MarshalAs(UnmanagedType.U1)] bool closed, Point point)
        {
            // A path whose XY length is near zero has no usable segment and returns -1.
            double totalLength = this.LengthXY(closed);
            if (Calc.IsNearZero(totalLength))
            {
                System.GC.KeepAlive(this);
                return -1;
            }
            double offset = 0;
            int nearestIndex = -1;
            double nearestLength = 0;
            int lineCount = this.points.Count;
            if (!closed)
            {
                lineCount = lineCount - 1;
            }
            // For each segment, point's projection parameter on it is scaled by the segment's
            // share of the total length and shifted by offset, the share of all earlier segments,
            // giving a fraction of the whole path. LerpXY turns that fraction into a point, and
            // the segment whose point lies nearest in XY wins, the earliest on ties. Example:
            // shares 0.75 and 0.25 and a projection of 0.5 on the second segment give 0.875.
            for (int index = 0; index < lineCount; index++)
            {
                int next;
                // On a closed path the segment starting at the last point ends at points[0]. Open
                // paths never reach that index, because lineCount is one less.
                if (index == (this.points.Count - 1))
                {
                    next = 0;
                }
                else
                {
                    next = index + 1;
                }
                Point nextPoint = this.points[next];
                Point segment = this.points[index] - nextPoint;
                double ratio = segment.LengthXY() / totalLength;
                double interpolater = Line.GetProjectInterpolaterXY(this.points[index], nextPoint, point);
                Point lerp = LerpXY(closed, interpolater * ratio + offset);
                if (nearestIndex == -1)
                {
                    Point difference = lerp - point;
                    nearestLength = difference.LengthXY();
                    nearestIndex = index;
                }
                else
                {
                    Point difference = lerp - point;
                    double length = difference.LengthXY();
                    if (length < nearestLength)
                    {
                        nearestLength = length;
                        nearestIndex = index;
                    }
                }
                offset = ratio + offset;
            }
            if (nearestIndex != -1)
            {
                return nearestIndex;
            }
            if (!closed)
            {
                int last = this.points.Count - 1;
                Point lastPoint = this.points[last];
                Point firstPoint = this.points[0];
                Point toLast = point - lastPoint;
                double lastLength = toLast.LengthXY();
                Point toFirst = point - firstPoint;
                if (lastLength < toFirst.LengthXY())
                {
                    System.GC.KeepAlive(this);
                    return lineCount - 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// 補間によって点に最も近い線のインデックスを見つけます
        /// </summary>
        /// <param name="closed"></param>
        /// <param name="interpolater"></param>
        /// <param name="interpolaterOfLine"></param>
        /// <returns></returns>
        public int LineIndexOfXY([MarshalAs(UnmanagedType.U1)] bool closed, double interpolater, ref double interpolaterOfLine)
        {
            // 長さから線のインデックスを検出.
            double totalLength = this.LengthXY(closed);
            if (Calc.IsNearZero(totalLength))
            {
                System.GC.KeepAlive(this);
                return -1;
            }
            // targetLength is the distance along the XY path that interpolater asks for;
            // interpolaterOfLine returns the fraction within the chosen segment.
            double targetLength = totalLength * interpolater;
            int lineCount = this.points.Count;
            if (!closed)
            {
                lineCount = lineCount - 1;

                // Open paths extrapolate instead of clamping. At or below 0 the first segment is
                // returned with a fraction of zero or less; at or above 1 the last segment is
                // returned with a fraction of one or more. Example: total 10, last segment 4 and
                // interpolater 1.2 give (12 - 10) / 4 + 1 = 1.5 on segment Count-2.
                if (interpolater <= 0)
                {
                    Point firstPoint = this.points[0];
                    Point firstSegment = this.points[1] - firstPoint;
                    interpolaterOfLine = targetLength / firstSegment.LengthXY();
                    System.GC.KeepAlive(this);
                    return 0;
                }
                if (interpolater >= 1)
                {
                    Point beforeLast = this.points[this.points.Count - 2];
                    Point lastSegment = this.points[this.points.Count - 1] - beforeLast;
                    interpolaterOfLine = (targetLength - totalLength) / lastSegment.LengthXY() + 1;
                    int lastLineIndex = this.points.Count - 2;
                    System.GC.KeepAlive(this);
                    return lastLineIndex;
                }
            }
            else
            {
                // Closed paths remove the whole part that Calc.RoundDown gives for 0 digits,
                // adding one when the value was negative, and recompute the target from the
                // result.
                double whole = Calc.RoundDown(interpolater, 0);
                if (interpolater < 0)
                {
                    interpolater = interpolater - whole + 1;
                    targetLength = totalLength * interpolater;
                }
                else if (interpolater > 1)
                {
                    interpolater = interpolater - whole;
                    targetLength = totalLength * interpolater;
                }
            }

            double sum = 0;
            // Returns the first segment whose cumulative end lies strictly beyond the target, with
            // the remainder divided by that segment's length. Example: segments of 3 and 1 with a
            // target of 3.5 give segment 1 with fraction 0.5.
            for (int index = 0; index < lineCount; index++)
            {
                int next;
                if (index == (this.points.Count - 1))
                {
                    next = 0;
                }
                else
                {
                    next = index + 1;
                }
                Point nextPoint = this.points[next];
                Point segment = this.points[index] - nextPoint;
                double segmentLength = segment.LengthXY();
                double end = segmentLength + sum;
                if (end > targetLength)
                {
                    interpolaterOfLine = (targetLength - sum) / segmentLength;
                    return index;
                }
                sum = end;
            }
            // A target at or past the final segment end finds no segment, as with interpolater
            // exactly 1 on a closed path or rounding on an open one. A closed path then answers
            // segment 0 at fraction 0, the first point, which is where the loop ends. An open path
            // past halfway answers its last segment at 1.
            if ((!closed) && (interpolater > 0.5))
            {
                interpolaterOfLine = 1;
                System.GC.KeepAlive(this);
                return lineCount - 1;
            }
            interpolaterOfLine = 0;
            return 0;
        }



        /// <summary>
        /// 補間位置から線のインデックスを取得する
        /// </summary>
        /// <param name="closed"></param>
        /// <param name="interpolater"></param>
        /// <returns></returns>
        public int LineIndexOfXY([MarshalAs(UnmanagedType.U1)] bool closed, double interpolater)
        {
            // Discards the in-segment fraction and returns only the segment index.
            double interpolaterOfLine = 0;
            return LineIndexOfXY(closed, interpolater, ref interpolaterOfLine);
        }

        /// <summary>
        /// 指定ポイントとの交点（XYのみで判定）
        /// 
        /// XY平面の2次元的に見て交差している点。
        /// 
        /// 2つの直線が交点を持つ場合、求める。
        /// 自分自身（this）が線になる。
        /// </summary>
        /// <param name="closed">閉じているとしてポイントを使用するときはTRUE</param>
        /// <param name="points2"></param>
        /// <param name="closed2">閉じているとしてポイントを使用するときはTRUE</param>
        /// <param name="epsilon">誤差</param>
        /// <returns></returns>
        public PointArray GetCrossPointXY([MarshalAs(UnmanagedType.U1)] bool closed, PointArray points2, [MarshalAs(UnmanagedType.U1)] bool closed2, double epsilon)
        {
            // For each segment of points2 in order, including its closing segment when closed2 is
            // set, collects the crossings with this path from the segment overload with
            // onLineCheck on. A crossing at a shared vertex can be reported by both neighbouring
            // segments, so duplicates are possible.
            PointArray result = new PointArray();
            int lineCount = points2.Count;
            if (!closed2)
            {
                lineCount = lineCount - 1;
            }
            for (int index = 0; index < lineCount; index++)
            {
                int next;
                if (index == (points2.Count - 1))
                {
                    next = 0;
                }
                else
                {
                    next = index + 1;
                }
                Point end = points2[next];
                Point start = points2[index];
                PointArray crossPoints = GetCrossPointXY(closed, start, end, epsilon, true);
                result.points.AddRange(crossPoints.points);
                System.GC.KeepAlive(result);
            }
            System.GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 交点（XYのみで判定）
        /// 2つの直線が交点を持つ場合、求める。
        /// 自分自身（this）が線になる。
        /// </summary>
        /// <param name="closed">閉じているとしてポイントを使用するときはTRUE</param>
        /// <param name="s"></param>
        /// <param name="e"></param>
        /// <param name="epsilon">誤差</param>
        /// <param name="onLineCheck"></param>
        /// <returns></returns>
        public PointArray GetCrossPointXY([MarshalAs(UnmanagedType.U1)] bool closed, Point s, Point e, double epsilon, [MarshalAs(UnmanagedType.U1)] bool onLineCheck)
        {
            PointArray result = new PointArray();

            // Walks this path's segments, closing back to points[0] when closed is set; an open
            // path of n points has n-1 segments.
            int lineCount = this.points.Count;
            if (!closed)
            {
                lineCount = lineCount - 1;
            }
            for (int index = 0; index < lineCount; index++)
            {
                int next;
                if (index == (this.points.Count - 1))
                {
                    next = 0;
                }
                else
                {
                    next = index + 1;
                }
                Point cross = default;
                Point end = this.points[next];
                Point start = this.points[index];
                // Line.GetCrossPointXY decides whether s-e and the segment give a crossing. The
                // range test below then accepts the point if its projection parameter on the
                // segment lies from 0 to 1 or, failing that, if it is within epsilon in XY of
                // either segment end.
                if (Line.GetCrossPointXY(s, e, start, end, ref cross))
                {
                    Point nextPoint = this.points[next];
                    double lineInterpolater = Line.GetProjectInterpolaterXY(this.points[index], nextPoint, cross);
                    if (!(lineInterpolater >= 0 && lineInterpolater <= 1))
                    {
                        Point toStart = this.points[index] - cross;
                        Point toEnd = this.points[next] - cross;
                        if (!toStart.IsNearXY(epsilon) && !toEnd.IsNearXY(epsilon))
                        {
                            continue;
                        }
                    }
                    // With onLineCheck set, the same test is applied to s-e. With it off, no range
                    // test is made against s-e, so any crossing Line.GetCrossPointXY reports for
                    // it is accepted.
                    if (onLineCheck)
                    {
                        double interpolater = Line.GetProjectInterpolaterXY(s, e, cross);
                        if (!(interpolater >= 0 && interpolater <= 1))
                        {
                            Point toS = s - cross;
                            Point toE = e - cross;
                            if (!toS.IsNearXY(epsilon) && !toE.IsNearXY(epsilon))
                            {
                                continue;
                            }
                        }
                    }
                    result.points.Add(cross);
                    System.GC.KeepAlive(result);
                }
            }
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 交点（XYのみで判定）
        /// 2つの直線が交点を持つ場合、求める。
        /// 自分自身（this）が線になる。
        /// </summary>
        /// <param name="closed">閉じているとしてポイントを使用するときはTRUE</param>
        /// <param name="s"></param>
        /// <param name="e"></param>
        /// <param name="epsilon">誤差</param>
        /// <returns></returns>
        public PointArray GetCrossPointXY([MarshalAs(UnmanagedType.U1)] bool closed, Point s, Point e, double epsilon)
        {
            return this.GetCrossPointXY(closed, s, e, epsilon, true);
        }


        /// <summary>
        ///     交点（XYのみで判定）、見つかるかどうか、見た目の重複を考慮しない
        ///     指定させた複数線分のいずれかと衝突するかどうか判定
        /// </summary>
        /// <param name="closed">閉じているとしてポイントを使用するときはTRUE</param>
        /// <param name="s"></param>
        /// <param name="e"></param>
        /// <param name="epsilon">誤差</param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsCrossLineXY([MarshalAs(UnmanagedType.U1)] bool closed, Point s, Point e, double epsilon)
        {
            // Answers only whether s-e crosses the path and returns at the first hit; unlike
            // GetCrossPointXY, the parameter checks here use open intervals.
            int lineCount = this.points.Count;
            if (!closed)
            {
                lineCount = lineCount - 1;
            }
            for (int index = 0; index < lineCount; index++)
            {
                int next;
                if (index == (this.points.Count - 1))
                {
                    next = 0;
                }
                else
                {
                    next = index + 1;
                }
                Point cross = default;
                Point end = this.points[next];
                Point start = this.points[index];
                if (Line.GetCrossPointXY(s, e, start, end, ref cross))
                {
                    Point nextPoint = this.points[next];
                    double lineInterpolater = Line.GetProjectInterpolaterXY(this.points[index], nextPoint, cross);
                    // On this path the crossing may sit at a segment end as long as it is within
                    // epsilon of that end; otherwise it must lie strictly inside the segment.
                    if (!(lineInterpolater > 0 && lineInterpolater < 1))
                    {
                        Point toStart = this.points[index] - cross;
                        Point toEnd = this.points[next] - cross;
                        if (!toStart.IsNearXY(epsilon) && !toEnd.IsNearXY(epsilon))
                        {
                            continue;
                        }
                    }
                    double interpolater = Line.GetProjectInterpolaterXY(s, e, cross);
                    // On s-e the crossing must lie strictly inside and more than epsilon from both
                    // s and e. A line that merely ends on the path, or touches it at s or e,
                    // therefore does not count.
                    if ((interpolater > 0) && (interpolater < 1))
                    {
                        Point toS = s - cross;
                        Point toE = e - cross;
                        if (!toS.IsNearXY(epsilon) && !toE.IsNearXY(epsilon))
                        {
                            System.GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
            }
            return false;
        }






        /// <summary>
        /// 複数の交点の補間位置を求める
        /// </summary>
        /// <param name="closed"></param>
        /// <param name="points2"></param>
        /// <param name="closed2"></param>
        /// <param name="epsilon"></param>
        /// <returns></returns>
        public double[] GetCrossPointProjectInterpolaterXY([MarshalAs(UnmanagedType.U1)] bool closed, PointArray points2, [MarshalAs(UnmanagedType.U1)] bool closed2, double epsilon)
        {
            // 外側や内側へ延長しない.
            return this.GetCrossPointProjectInterpolaterXY(closed, points2, closed2, epsilon, 0);
        }

        /// <summary>
        /// points2 側をextensionLengthだけ膨らませてから交点位置を求める
        /// </summary>
        /// <param name="closed">this側が閉じているか</param>
        /// <param name="points2">もう片方の線点列</param>
        /// <param name="closed2">もう片方の線点列が閉じているか</param>
        /// <param name="epsilon">誤差判定</param>
        /// <param name="extensionLength">外側に延長する長さ(0で延長しない)内側にする場合はマイナス</param>
        /// <returns></returns>
        public double[] GetCrossPointProjectInterpolaterXY([MarshalAs(UnmanagedType.U1)] bool closed, PointArray points2, [MarshalAs(UnmanagedType.U1)] bool closed2, double epsilon, double extensionLength)
        {
            // Returns, for every crossing between a segment of this path and a segment of points2,
            // the crossing's position along this path as a fraction of LengthXY(closed). Values
            // come in the order of this path's segments and then points2's segments, not sorted.
            List<double> doubleList = new List<double>();

            int lineCount = this.points.Count;
            if (!closed)
            {
                lineCount = lineCount - 1;
            }
            int lineCount2 = points2.Count;
            if (!closed2)
            {
                lineCount2 = lineCount2 - 1;
            }

            // offset accumulates the XY length of the segments already passed, so each value is
            // the length before its segment plus the distance into it, divided by the total.
            double totalLength = this.LengthXY(closed);
            double offset = 0;
            for (int index = 0; index < lineCount; index++)
            {
                int next;
                if (index == (this.points.Count - 1))
                {
                    next = 0;
                }
                else
                {
                    next = index + 1;
                }
                for (int index2 = 0; index2 < lineCount2; index2++)
                {
                    int next2;
                    if (index2 == (points2.Count - 1))
                    {
                        next2 = 0;
                    }
                    else
                    {
                        next2 = index2 + 1;
                    }
                    Point cross = default;
                    Point end2 = points2[next2];
                    Point start2 = points2[index2];
                    Point nextPoint = this.points[next];
                    if (!Line.GetCrossPointXY(this.points[index], nextPoint, start2, end2, ref cross))
                    {
                        continue;
                    }

                    Point startPoint = this.points[index];
                    Point segment = this.points[next] - startPoint;
                    Point direction = segment.UnitVectorXY();
                    Point start;
                    Point end;
                    // For an open path the free ends are stretched for the range test only: the
                    // first segment's start moves back, and the last segment's end moves forward,
                    // by direction times extensionLength. A negative length pulls them in.
                    // Interior segments and closed paths keep their real ends.
                    if (!closed && index == 0)
                    {
                        Point extension = direction * extensionLength;
                        start = this.points[0] - extension;
                    }
                    else
                    {
                        start = this.points[index];
                    }
                    if (!closed && next == (this.points.Count - 1))
                    {
                        Point extension = direction * extensionLength;
                        end = this.points[next] + extension;
                    }
                    else
                    {
                        end = this.points[next];
                    }

                    double interpolater = Line.GetProjectInterpolaterXY(start, end, cross);
                    // The epsilon fallback compares with the unstretched endpoints, so with a
                    // negative extensionLength a crossing near a real endpoint still passes even
                    // though it lies outside the shortened segment.
                    if (!(interpolater >= 0 && interpolater <= 1))
                    {
                        Point toStart = this.points[index] - cross;
                        Point toEnd = this.points[next] - cross;
                        if (!toStart.IsNearXY(epsilon) && !toEnd.IsNearXY(epsilon))
                        {
                            continue;
                        }
                    }

                    Point startPoint2 = points2[index2];
                    Point segment2 = points2[next2] - startPoint2;
                    Point direction2 = segment2.UnitVectorXY();
                    Point otherStart;
                    Point otherEnd;
                    // The same stretching for points2's open ends, using its own direction and
                    // closed2.
                    if (!closed2 && index2 == 0)
                    {
                        Point extension = direction2 * extensionLength;
                        otherStart = points2[0] - extension;
                    }
                    else
                    {
                        otherStart = points2[index2];
                    }
                    if (!closed2 && next2 == (points2.Count - 1))
                    {
                        Point extension = direction2 * extensionLength;
                        otherEnd = points2[next2] + extension;
                    }
                    else
                    {
                        otherEnd = points2[next2];
                    }

                    double interpolater2 = Line.GetProjectInterpolaterXY(otherStart, otherEnd, cross);
                    if (!(interpolater2 >= 0 && interpolater2 <= 1))
                    {
                        Point toStart = points2[index2] - cross;
                        Point toEnd = points2[next2] - cross;
                        if (!toStart.IsNearXY(epsilon) && !toEnd.IsNearXY(epsilon))
                        {
                            continue;
                        }
                    }

                    Point basePoint = this.points[index];
                    // The distance into the segment is the Valvavan of the crossing's offset from
                    // the segment start and the segment's XY unit direction. Adding offset and
                    // dividing by totalLength turns it into a path fraction.
                    double value = (Point.Valvavan(cross - basePoint, direction) + offset) / totalLength;

                    doubleList.Add(value);
                }

                Point nextOfLine = this.points[next];
                Point line = this.points[index] - nextOfLine;
                offset = line.LengthXY() + offset;
            }
            double[] result = doubleList.ToArray();
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        ///  XYだけの投影で間隔率を取得する
        /// </summary>
        /// <param name="closed"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public double GetProjectInterpolaterXY([MarshalAs(UnmanagedType.U1)] bool closed, Point point)
        {
            // Finds the nearest segment with LineIndexOfXY and returns 0 when the path has no
            // usable length.
            int lineIndex = this.LineIndexOfXY(closed, point);
            if (lineIndex == -1)
            {
                return 0;
            }
            double length = 0;
            // Sums the XY lengths of all segments before the chosen one; for lineIndex 0 nothing
            // is added.
            for (int index = 0; index < lineIndex; index++)
            {
                int next;
                if (index == (this.points.Count - 1))
                {
                    next = 0;
                }
                else
                {
                    next = index + 1;
                }
                Point nextPoint = this.points[next];
                Point segment = this.points[index] - nextPoint;

                // 直線の長さを足していく
                length = segment.LengthXY() + length;
            }

            // The segment after the last point wraps to points[0]; only a closed path selects that
            // segment.
            int nextIndex = lineIndex + 1;
            if (nextIndex >= Count)
            {
                nextIndex = nextIndex - Count;
            }

            // ポイントのベクトルを足して
            Point linePoint = this.points[lineIndex];
            Point lineVector = this.points[nextIndex] - linePoint;
            Point unit = lineVector.UnitVectorXY();
            Point startPoint = this.points[lineIndex];
            // Adds the Valvavan of point's offset from the segment start with the segment's XY
            // unit direction, then divides by the total XY length to give a fraction of
            // LengthXY(closed).
            length = Point.Valvavan(point - startPoint, unit) + length;
            System.GC.KeepAlive(this);
            return length / LengthXY(closed);
        }

        /// <summary>
        /// XYだけの投影で間隔率を取得する
        /// </summary>
        /// <param name="closed"></param>
        /// <returns></returns>
        public double[] GetInterpolaterArrayXY([MarshalAs(UnmanagedType.U1)] bool closed)
        {
            // A closed path gets one extra slot for the return to the first point. Entry i is the
            // fraction at vertex i, and the last entry of a closed array is 1.
            int size;
            if (closed)
            {
                size = this.Count + 1;
            }
            else
            {
                size = this.Count;
            }
            double[] result = new double[size];
            // An empty array gives an output of length 0 (open) or one zero (closed). A single
            // point gives zeros only, without dividing by a zero length.
            if (this.Count == 0)
            {
                return result;
            }
            result[0] = 0;
            if (this.Count == 1)
            {
                return result;
            }
            double totalLength = this.LengthXY(closed);
            double arrayValue = 0;
            Point previous = this.points[0];
            // Each entry is the running XY length divided by the total. Example: open (0,0),
            // (3,0), (3,1) give 0, 0.75, 1. The same points closed have a total of 3 + 1 +
            // sqrt(10), about 7.16, and give about 0, 0.419, 0.559, 1.
            for (int i = 1; i < this.Count; i++)
            {
                // 直線の長さを足していく
                Point q = this.points[i] - previous;
                arrayValue = q.LengthXY() + arrayValue;
                result[i] = arrayValue / totalLength;
                previous = this.points[i];
            }
            if (closed)
            {
                result[result.Length - 1] = 1;
            }
            System.GC.KeepAlive(this);
            return result;
        }





        /// <summary>
        /// 指定された直線、円弧の位置を接続する
        /// 接続が不足していたら、終点を始点に接続する
        /// </summary>
        /// <param name="closed"></param>
        /// <param name="interpolater"></param>
        /// <returns></returns>
        public Point LerpXY([MarshalAs(UnmanagedType.U1)] bool closed, double interpolater)
        {
            // No points give Point.Empty, and one point gives that point, since neither has a
            // segment.
            if (this.points.Count == 0)
            {
                Point empty = Point.Empty;
                System.GC.KeepAlive(this);
                return empty;
            }
            if (this.points.Count == 1)
            {
                Point single = this.points[0];
                System.GC.KeepAlive(this);
                return single;
            }
            double dblInterpolater = 0;
            // LineIndexOfXY turns the path fraction into a segment and a fraction inside it; -1
            // means zero XY length, which is answered with the first point.
            int index = this.LineIndexOfXY(closed, interpolater, ref dblInterpolater);
            if (index == -1)
            {
                Point first = this.points[0];
                System.GC.KeepAlive(this);
                return first;
            }
            int next;
            if (index == (this.points.Count - 1))
            {
                next = 0;
            }
            else
            {
                next = index + 1;
            }
            Point end = this.points[next];
            Point start = this.points[index];
            // The segment is interpolated on the full Point, Z included, although the fraction was
            // measured in XY. Example: open (0,0), (3,0), (3,1) at 0.875 target 3.5 and land
            // halfway along the second segment. On open paths, fractions below 0 or above 1
            // extrapolate past the ends.
            Point offset = (end - start) * dblInterpolater;
            Point result = start + offset;
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ポイントから長さを取得する.
        /// </summary>
        /// <param name="closed"></param>
        /// <returns></returns>
        public double LengthXY([MarshalAs(UnmanagedType.U1)] bool closed)
        {
            // Sums the XY segment lengths; closed adds the segment from the last point to the
            // first. An empty array gives 0 either way, and a single closed point gives one
            // zero-length segment.
            double length = 0;
            int lineCount = this.points.Count;
            if (!closed)
            {
                lineCount = lineCount - 1;
            }
            for (int index = 0; index < lineCount; index++)
            {
                int next;
                if (index == (this.points.Count - 1))
                {
                    next = 0;
                }
                else
                {
                    next = index + 1;
                }
                Point nextPoint = this.points[next];
                Point segment = this.points[index] - nextPoint;
                length = segment.LengthXY() + length;
            }
            System.GC.KeepAlive(this);
            return length;
        }

        /// <summary>
        /// 全面積
        /// 
        /// 絶対値を取っているしXYしか求めていない。
        /// </summary>
        /// <param name="isArc"></param>
        /// <returns></returns>
        public double AreaXY(List<bool> isArc)
        {
            // Fewer than three points enclose no area.
            if (this.points.Count < 3)
            {
                System.GC.KeepAlive(this);
                return 0;
            }
            List<Arc> list = new List<Arc>();
            double area = 0;
            int index = 0;
            int middle = 1;
            int end = 2;
            // Walks the outline with three indices. When isArc flags both middle and end, the
            // three points are treated as an arc from start through mid to last: the polygon part
            // uses only the chord start-last, the arc is kept for the correction below, and the
            // extra index step skips mid. Unflagged or out-of-range positions add the straight
            // edge to the next point, wrapping to points[0] at the end.
            do
            {
                int other = middle;
                if ((end < this.points.Count) && (end < isArc.Count) && isArc[middle] && isArc[end])
                {
                    Point start = this.points[index];
                    Point mid = this.points[middle];
                    Point last = this.points[end];

                    Arc arc = default;
                    if (arc.SetArcXY(start, last, mid))
                    {
                        // This is the trapezoid term of the shoelace formula for the chord; summed
                        // over all edges and halved, such terms give the signed polygon area.
                        area = (last.Y + start.Y) * (start.X - last.X) + area;
                        list.Add(arc);
                    }
                    else
                    {
                        // When SetArcXY fails, the three points are summed as two straight edges,
                        // start-mid and mid-last.
                        double midY = mid.Y;
                        double midX = mid.X;
                        area = (start.X - midX) * (start.Y + midY) + area + (midX - last.X) * (last.Y + midY);
                    }
                    index = index + 1;
                    middle = middle + 1;
                    end = end + 1;
                }
                else
                {
                    if (middle >= this.points.Count)
                    {
                        other = 0;
                    }
                    Point start = this.points[index];
                    Point next = this.points[other];
                    area = (next.Y + start.Y) * (start.X - next.X) + area;
                }
                index = index + 1;
                middle = middle + 1;
                end = end + 1;
            }
            while (index < this.points.Count);
            // The straight-edge area is made positive before the arcs are applied, so the
            // correction works on the magnitude.
            area = area * 0.5;
            if (area < 0)
            {
                area = -area;
            }
            // Each arc adds or removes the area between its chord and its curve, using
            // AreaOfChord. The choice depends on the outline's winding from IsClockwiseXY, which
            // uses every vertex including arc midpoints, and on the sign of the arc's Normal.Z.
            if (list.Count > 0)
            {
                if (IsClockwiseXY())
                {
                    foreach (Arc arc in list)
                    {
                        if (arc.Normal.Z > 0)
                        {
                            area = area - arc.AreaOfChord();
                        }
                        else
                        {
                            area = arc.AreaOfChord() + area;
                        }
                    }
                }
                else
                {
                    foreach (Arc arc in list)
                    {
                        if (arc.Normal.Z > 0)
                        {
                            area = arc.AreaOfChord() + area;
                        }
                        else
                        {
                            area = area - arc.AreaOfChord();
                        }
                    }
                }
            }
            System.GC.KeepAlive(this);
            return area;
        }

        /// <summary>
        /// 全面積
        /// 
        /// 絶対値を取っているしXYしか求めていない。
        /// </summary>
        /// <returns></returns>
        public double AreaXY()
        {
            if (this.points.Count < 3)
            {
                System.GC.KeepAlive(this);
                return 0;
            }
            // Shoelace sum: each edge from previous to point adds (y1 + y2) * (x2 - x1), starting
            // with the closing edge from the last point. Example: (0,0), (1,0), (1,1), (0,1) sum
            // to -2, giving area 1.
            double sum = 0;
            int last = this.points.Count - 1;
            Point previous = this.points[last];
            foreach (Point point in this.points)
            {
                sum = (point.Y + previous.Y) * (point.X - previous.X) + sum;
                previous = point;
            }
            // Abs removes the winding sign; IsClockwiseXY reads that sign instead.
            double area = System.Math.Abs(sum * 0.5);
            System.GC.KeepAlive(this);
            return area;
        }

        /// <summary>
        /// 時計回りかどうか
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsClockwiseXY()
        {
            // Fewer than three points count as not clockwise.
            if (this.points.Count < 3)
            {
                System.GC.KeepAlive(this);
                return false;
            }
            double sum = 0;
            int last = this.points.Count - 1;
            Point previous = this.points[last];
            foreach (Point point in this.points)
            {
                sum = (point.Y + previous.Y) * (point.X - previous.X) + sum;
                previous = point;
            }
            System.GC.KeepAlive(this);
            // The same sum as AreaXY() without Abs: positive means clockwise. Example: (0,0),
            // (1,0), (1,1), (0,1) sum to -2 and answer false; listed as (0,0), (0,1), (1,1), (1,0)
            // they sum to 2 and answer true.
            return sum > 0;
        }

        /// <summary>
        /// XY平面の四角形自体が交差しているかどうか判断する
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsCrossAreaXY()
        {
            // Tests every pair of non-adjacent edges of the closed outline and returns true at the
            // first crossing that lies on both edges. Example: (0,0), (1,1), (1,0), (0,1) cross at
            // (0.5,0.5) between edge 0 and edge 2.
            for (int index = 0; index < this.points.Count; index++)
            {
                Line pline = default;
                pline.S = this.points[index];
                if (index == (this.points.Count - 1))
                {
                    pline.E = this.points[0];
                }
                else
                {
                    pline.E = this.points[index + 1];
                }
                // Starting at index+2 skips the following edge, which shares a vertex with this
                // one and would always meet it.
                for (int other = index + 2; other < this.points.Count; other++)
                {
                    Line line = default;
                    line.S = this.points[other];
                    if (other == (this.points.Count - 1))
                    {
                        // For the first edge, the closing edge from the last point to points[0] is
                        // adjacent too, so it is skipped.
                        if (index == 0)
                        {
                            break;
                        }
                        line.E = this.points[0];
                    }
                    else
                    {
                        line.E = this.points[other + 1];
                    }
                    Point cross = default;
                    if (pline.GetCrossPointXY(line.S, line.E, ref cross) && pline.IsOnLineXY(cross) && line.IsOnLineXY(cross))
                    {
                        return true;
                    }
                }
            }
            System.GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 点の配列をベジェに変換する
        /// </summary>
        /// <param name="isArc"></param>
        /// <returns></returns>
        public PointArray AreaXYToBezier(List<bool> isArc)
        {
            // Emits the outline as a closed cubic chain for BezierToPolyline: three points per
            // segment (anchor, control, control), with the next anchor supplied by the following
            // segment and the last segment wrapping to points[0]. Example: triangle A, B, C
            // without arcs gives A, A, B, B, B, C, C, C, A.
            PointArray result = new PointArray();
            if (0 < this.points.Count)
            {
                int index = 0;
                int middle = 1;
                int end = 2;
                do
                {
                    int other = middle;
                    // Arc flags work as in AreaXY(isArc). The arc's GetBezierPoint output is
                    // copied in groups of three, leaving out its final anchor; that anchor is
                    // last, which the following segment emits as its start.
                    if ((end < this.points.Count) && (end < isArc.Count) && isArc[middle] && isArc[end])
                    {
                        Point start = this.points[index];
                        Point mid = this.points[middle];
                        Point last = this.points[end];

                        Arc arc = default;
                        if (arc.SetArcXY(start, last, mid))
                        {
                            PointArray bezierPoints = arc.GetBezierPoint();
                            for (int i = 0; i < (bezierPoints.Count - 2); i += 3)
                            {
                                Point point = bezierPoints[i];
                                result.points.Add(point);
                                System.GC.KeepAlive(result);
                                Point control = bezierPoints[i + 1];
                                result.points.Add(control);
                                System.GC.KeepAlive(result);
                                Point control2 = bezierPoints[i + 2];
                                result.points.Add(control2);
                                System.GC.KeepAlive(result);
                            }
                        }
                        else
                        {
                            // A failed arc becomes two straight segments, start to mid and mid to
                            // last, each with its controls placed on its own ends.
                            result.points.Add(start);
                            System.GC.KeepAlive(result);
                            result.points.Add(start);
                            System.GC.KeepAlive(result);
                            result.points.Add(mid);
                            System.GC.KeepAlive(result);
                            result.points.Add(mid);
                            System.GC.KeepAlive(result);
                            result.points.Add(mid);
                            System.GC.KeepAlive(result);
                            result.points.Add(last);
                            System.GC.KeepAlive(result);
                        }
                        index = index + 1;
                        middle = middle + 1;
                        end = end + 1;
                    }
                    else
                    {
                        if (middle >= this.points.Count)
                        {
                            other = 0;
                        }
                        Point start = this.points[index];
                        Point next = this.points[other];
                        // A straight edge repeats its start as the first control and uses the next
                        // point as the second, so all four points of the cubic lie on the segment
                        // and the curve stays on it.
                        result.points.Add(start);
                        System.GC.KeepAlive(result);
                        result.points.Add(start);
                        System.GC.KeepAlive(result);
                        result.points.Add(next);
                        System.GC.KeepAlive(result);
                    }
                    index = index + 1;
                    middle = middle + 1;
                    end = end + 1;
                }
                while (index < this.points.Count);
            }
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 指定の間の点群を返す
        /// </summary>
        /// <param name="closed">閉じているか</param>
        /// <param name="interpolaterS">始点側間隔(0-1)</param>
        /// <param name="interpolaterE">終点側間隔(0-1)</param>
        /// <returns></returns>
        public PointArray TrimXY([MarshalAs(UnmanagedType.U1)] bool closed, double interpolaterS, double interpolaterE)
        {
            double startInterpolater;
            double endInterpolater;
            bool reverseFlag = false;
            // The two fractions are put in increasing order; reverseFlag restores the caller's
            // direction at the end.
            if (interpolaterS < interpolaterE)
            {
                startInterpolater = interpolaterS;
                endInterpolater = interpolaterE;
            }
            else
            {
                startInterpolater = interpolaterE;
                endInterpolater = interpolaterS;
                reverseFlag = true;
            }
            // Both fractions become absolute XY distances along the path.
            double startLength = LengthXY(closed) * startInterpolater;
            double endLength = LengthXY(closed) * endInterpolater;
            int lineCount = this.points.Count;
            if (!closed)
            {
                lineCount = lineCount - 1;
            }
            double sum = 0;
            int startIndex = -1;
            int endIndex = -1;
            for (int index = 0; index < lineCount; index++)
            {
                int next;
                if (index == (this.points.Count - 1))
                {
                    next = 0;
                }
                else
                {
                    next = index + 1;
                }
                Point nextPoint = this.points[next];
                Point segment = this.points[index] - nextPoint;
                double segmentLength = segment.LengthXY();
                // startIndex is the first segment whose end lies beyond the start distance, and
                // endIndex is the first whose end lies beyond the end distance. Example: open
                // (0,0), (10,0), (10,10) with 0.25 and 0.75 give distances 5 and 15, startIndex 0
                // and endIndex 1.
                if (startIndex == -1 && segmentLength + sum > startLength)
                {
                    startIndex = index;
                }
                double total = segmentLength + sum;
                if (total > endLength)
                {
                    endIndex = index;
                    break;
                }
                sum = total;
            }
            // A start at or past the end of the path falls back to segment 0, and an end that is
            // never reached keeps every vertex up to the last.
            if (startIndex == -1)
            {
                startIndex = 0;
            }
            if (endIndex == -1)
            {
                endIndex = this.points.Count - 1;
            }
            PointArray result = new PointArray();
            // The result starts with the interpolated start point, followed by the vertices after
            // startIndex through endIndex. In the example this gives (5,0), (10,0), then (10,5);
            // with the fractions swapped, the same points come back reversed.
            Point startPoint = LerpXY(closed, startInterpolater);
            result.points.Add(startPoint);
            System.GC.KeepAlive(result);
            for (int index = startIndex + 1; index <= endIndex; index++)
            {
                Point point = this.points[index];
                result.points.Add(point);
                System.GC.KeepAlive(result);
            }
            // The end point is interpolated unless an open walk ran to the last vertex.
            if ((endIndex < (points.Count - 1)) || closed)
            {
                Point endPoint = LerpXY(closed, endInterpolater);
                result.points.Add(endPoint);
                System.GC.KeepAlive(result);
            }
            if (reverseFlag)
            {
                result.points.Reverse();
                System.GC.KeepAlive(result);
            }
            System.GC.KeepAlive(this);
            return result;

        }

        /// <summary>
        /// 外側に拡張した線を作る
        /// ポインタ配列の時点の左が内部になるようなイメージとなる
        /// 同一直線状は考慮される
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        public PointArray ExpendXY(double offset)
        {
            // Treats the points as a closed outline.
            return ExpendXY(true, offset);
        }

        /// <summary>
        /// 外側に拡張した線を作る
        /// ポインタ配列の時点の左が内部になるようなイメージとなる
        /// 同一直線状は考慮される
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        public PointArray ExpendXY([MarshalAs(UnmanagedType.U1)] bool closed, double offset)
        {
            // Works on a copy with consecutive XY-near points merged (0.001), so repeated points
            // don't form zero-length segments; the winding is still taken from this unmodified
            // array.
            PointArray pointArray = Clone();
            pointArray.RemoveNearPointXY(closed);
            bool clockwise = this.IsClockwiseXY();
            PointArray result = new PointArray();
            int start = 0;
            int end = pointArray.Count;
            // Open paths use only the interior points as corners; their two ends are added inside
            // the loop.
            if (!closed)
            {
                start = 1;
                end = end - 1;
            }

            int minimumCount = 2;
            if (closed)
            {
                minimumCount = 3;
            }
            // An open path needs two points and a closed one three; fewer give an empty result.
            if (pointArray.Count < minimumCount)
            {
                System.GC.KeepAlive(this);
                return result;
            }
            if (pointArray.Count == 2)
            {
                // たまたまだが、たった2点の線を左に開くと今の座標軸では入り込んだ線になる
                Point first = pointArray[0];
                // Both points are shifted by the same Vertical() of the segment scaled by offset,
                // so the result runs alongside the original.
                Point segment = pointArray[1] - first;
                Point normal = segment.Vertical();
                Point firstOffset = normal * offset;
                Point firstPoint = pointArray[0] + firstOffset;
                result.points.Add(firstPoint);
                System.GC.KeepAlive(result);
                Point secondOffset = normal * offset;
                Point secondPoint = pointArray[1] + secondOffset;
                result.points.Add(secondPoint);

                System.GC.KeepAlive(result);
            }
            else
            {
                // Each corner is shifted to where the offset copies of its incoming and outgoing
                // segments meet. previous and next wrap around for closed paths; for open ones
                // they stay in range, because only interior points are corners.
                for (int index = start; index < end; index++)
                {
                    int previous;
                    if (index == 0)
                    {
                        previous = pointArray.Count - 1;
                    }
                    else
                    {
                        previous = index - 1;
                    }
                    int next;
                    if (index == (pointArray.Count - 1))
                    {
                        next = 0;
                    }
                    else
                    {
                        next = index + 1;
                    }
                    Point previousPoint = pointArray[previous];
                    Point previousSegment = pointArray[index] - previousPoint;
                    Point previousNormal = previousSegment.Vertical();
                    Point currentPoint = pointArray[index];
                    Point nextSegment = pointArray[next] - currentPoint;
                    Point nextNormal = nextSegment.Vertical();

                    // 外側が反対側になっているとき
                    if (closed && clockwise)
                    {
                        // On a clockwise closed outline both normals are flipped, so a given sign
                        // of offset goes to the same side of the outline whatever its winding;
                        // open paths are never flipped.
                        previousNormal.Reverse();
                        nextNormal.Reverse();
                    }
                    Point offset1 = previousNormal * offset;
                    Point previousStart = pointArray[previous] + offset1;
                    Point offset2 = previousNormal * offset;
                    Point previousEnd = pointArray[index] + offset2;
                    Point offset3 = nextNormal * offset;
                    Point nextStart = pointArray[index] + offset3;
                    Point offset4 = nextNormal * offset;
                    Point nextEnd = pointArray[next] + offset4;
                    // An open result starts with the first point moved along its segment's normal.
                    if (!closed && index == start)
                    {
                        result.points.Add(previousStart);
                        System.GC.KeepAlive(result);
                    }
                    Point cross = default;
                    // The corner is the XY crossing of the two offset lines, with Z taken from the
                    // shifted corner. When Line.GetCrossPointXY finds no crossing, the shifted
                    // corner on the incoming segment is used instead.
                    if (Line.GetCrossPointXY(previousStart, previousEnd, nextStart, nextEnd, ref cross))
                    {
                        cross.Z = previousEnd.Z;
                        result.points.Add(cross);
                        System.GC.KeepAlive(result);
                    }
                    else
                    {
                        result.points.Add(previousEnd);
                        System.GC.KeepAlive(result);
                    }
                    // An open result ends with the last point moved along its segment's normal, so
                    // open and closed results both have as many points as the working copy.
                    if (!closed && index == (end - 1))
                    {
                        result.points.Add(nextEnd);
                        System.GC.KeepAlive(result);
                    }
                }
            }
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        ///     ポイント間で近い場合数値を修正してから一つの座標にまとめる
        ///     ポイントを簡略化する
        /// </summary>
        /// <param name="digits"></param>
        /// <param name="epsilon"></param>
        /// <param name="edge"></param>
        public void RoundAndUnionPoints(int digits, double epsilon, [MarshalAs(UnmanagedType.U1)] bool edge)
        {
            // Every point is rounded to digits through Point.Round on a copy that is written back;
            // consecutive points within epsilon are then merged.
            for (int index = 0; index < this.Count; index++)
            {
                Point point = this[index];
                point.Round(digits);
                this.points[index] = point;
            }
            // Running from the end means a removal only shifts indices already visited, and of
            // each run of near points the first one stays. Example: a, a', b with a' near a
            // removes a'.
            for (int index = this.Count - 1; index > 0; index--)
            {
                int previous = index - 1;
                Point previousPoint = this[previous];
                Point difference = this[index] - previousPoint;
                if (difference.IsNear(epsilon))
                {
                    this.points.RemoveAt(index);
                    System.GC.KeepAlive(this);
                }
            }
            // With edge set and more than two points, a first point within epsilon of the last is
            // removed so a closed outline doesn't repeat its start. Unlike in RemoveNearPoint,
            // here it is the first point that goes.
            if (edge && (this.Count > 2))
            {
                Point last = this[this.Count - 1];
                Point difference = this[0] - last;
                if (difference.IsNear(epsilon))
                {
                    this.points.RemoveAt(0);
                    System.GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        ///     指定点が内部にあるか判定
        /// </summary>
        /// <param name="p">点座標</param>
        /// <param name="epsilon">誤差範囲センチくらい</param>
        /// <returns></returns>
        public SpatialResult SpatialXY(Point p, double epsilon)
        {
            // Returns flags: OnLine when p lies on an edge within epsilon, OnEdge when it is near
            // a vertex, plus either InSide or OutSide. An empty array gives None.
            SpatialResult result = SpatialResult.None;
            int crossCount = 0;
            if (this.points.Count == 0)
            {
                System.GC.KeepAlive(this);
                return SpatialResult.None;
            }

            Point first = this.points[0];
            double minX = first.X;
            double maxX = first.X;
            double minY = first.Y;
            double maxY = first.Y;
            for (int index = 1; index < this.points.Count; index++)
            {
                Point point = this.points[index];
                if (minX > point.X)
                {
                    minX = point.X;
                }
                if (minY > point.Y)
                {
                    minY = point.Y;
                }
                if (maxX < point.X)
                {
                    maxX = point.X;
                }
                if (maxY < point.Y)
                {
                    maxY = point.Y;
                }
            }
            double x = p.X;
            // A point outside the XY bounding box grown by epsilon is reported as OutSide without
            // any edge tests.
            if (!(x <= minX - epsilon) && !(x >= maxX + epsilon))
            {
                double y = p.Y;
                if (!(y <= minY - epsilon) && !(y >= maxY + epsilon))
                {
                    for (int index = 0; index < this.Count; index++)
                    {
                        int next;
                        if (index == (this.Count - 1))
                        {
                            next = 0;
                        }
                        else
                        {
                            next = index + 1;
                        }
                        Point start = this[index];
                        Point end = this[next];
                        // The on-edge and near-vertex flags are set at most once and keep their
                        // value for later edges.
                        if ((result & SpatialResult.OnLine) == 0 && Line.IsOnLineXY(start, end, p, epsilon))
                        {
                            result = result | SpatialResult.OnLine;
                        }
                        if ((result & SpatialResult.OnEdge) == 0)
                        {
                            Point toStart = p - start;
                            Point toEnd = p - end;
                            if (toStart.IsNearXY(epsilon) || toEnd.IsNearXY(epsilon))
                            {
                                result = result | SpatialResult.OnEdge;
                            }
                        }
                        Point cross = default;
                        Point xVector = Point.XVector;
                        // A second point one XVector to the right of p defines the horizontal line
                        // through p; only crossings with cross.X greater than p.X are counted, as
                        // on a ray to the right.
                        Point rayEnd = p + xVector;
                        if (Line.GetCrossPointXY(start, end, p, rayEnd, ref cross) && (cross.X - x) > 0)
                        {
                            Point segment = end - start;
                            // A crossing at a vertex counts for the edge ending there only when
                            // that edge rises, and for the edge starting there only when it falls,
                            // so a ray through a vertex is not counted twice. Rising crossings add
                            // one and falling ones subtract one, so a peak touching the ray nets
                            // zero.
                            bool upward = segment.Y >= 0;
                            bool count;
                            if (Calc.IsNearValue(cross.Y, end.Y, epsilon))
                            {
                                count = upward;
                            }
                            else if (Calc.IsNearValue(cross.Y, start.Y, epsilon))
                            {
                                count = !upward;
                            }
                            else
                            {
                                double interpolater = Line.GetProjectInterpolaterXY(start, end, cross);
                                count = (interpolater > 0) && (interpolater < 1);
                            }
                            if (count)
                            {
                                if (upward)
                                {
                                    crossCount = crossCount + 1;
                                }
                                else
                                {
                                    crossCount = crossCount - 1;
                                }
                            }
                        }
                    }
                    // A non-zero winding count means inside. Example: triangle (0,0), (4,2), (0,4)
                    // with p = (1,2): the ray meets the vertex (4,2), counted once by the rising
                    // first edge. The second edge starts there and also rises by the Y test, so it
                    // isn't counted. The left edge is behind p, so the count is 1 and the result
                    // is InSide.
                    if (crossCount != 0)
                    {
                        result = result | SpatialResult.InSide;
                    }
                    else
                    {
                        result = result | SpatialResult.OutSide;
                    }
                    System.GC.KeepAlive(this);
                    return result;
                }
            }
            System.GC.KeepAlive(this);
            return SpatialResult.OutSide;
        }

        /// <summary>
        /// 指定点が内部にあるか判定
        /// </summary>
        /// <param name="p">点座標</param>
        /// <returns></returns>
        public SpatialResult SpatialXY(Point p)
        {
            // The default tolerance of 0.001 for the epsilon overload.
            return SpatialXY(p, 0.001);
        }


        /// <summary>
        /// ポイント配列に含まれる
        /// </summary>
        /// <param name="addArea"></param>
        /// <param name="epsilon"></param>
        /// <param name="removeIndex"></param>
        /// <param name="removeCount"></param>
        /// <param name="insertIndex"></param>
        /// <param name="insertCount"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Join(PointArray addArea, double epsilon, ref int removeIndex, ref int removeCount, ref int insertIndex, ref int insertCount)
        {
            // Finds the last point of this array that has a near match in addArea. The inner break
            // keeps the first matching addArea point for it, but the outer loop continues, so
            // later points of this array override earlier ones.
            int foundIndex = -1;
            int foundAddIndex = -1;
            for (int index = 0; index < points.Count; index++)
            {
                for (int addIndex = 0; addIndex < addArea.Count; addIndex++)
                {
                    Point addPoint = addArea[addIndex];
                    Point difference = points[index] - addPoint;
                    if (difference.IsNear(epsilon))
                    {
                        foundIndex = index;
                        foundAddIndex = addIndex;
                        break;
                    }
                }
            }
            if (foundIndex == -1)
            {
                System.GC.KeepAlive(this);
                return false;
            }

            // From that pair, this array is walked backward while addArea is walked forward,
            // counting matching points. The shared boundary is expected to run in opposite
            // directions, as it does in two outlines of the same winding that share an edge.
            int maxCount = System.Math.Min(Count, addArea.Count);
            int matchCount = 1;
            int thisIndex = foundIndex;
            int thisAddIndex = foundAddIndex;
            bool allMatched = true;
            for (int i = 0; i < maxCount; i++)
            {
                int previous = thisIndex - 1;
                if (previous < 0)
                {
                    previous = points.Count - 1;
                }
                int nextAdd = thisAddIndex + 1;
                if (nextAdd == addArea.Count)
                {
                    nextAdd = 0;
                }
                Point addPoint = addArea[nextAdd];
                Point difference = points[previous] - addPoint;
                if (!difference.IsNear(epsilon))
                {
                    allMatched = false;
                    break;
                }
                thisIndex = previous;
                thisAddIndex = nextAdd;
                matchCount = matchCount + 1;
            }
            // If the backward walk never fails, matchCount is capped at the smaller point count.
            // Otherwise a forward walk from the same starting pair extends the match in the other
            // direction. thisIndex and thisAddIndex keep the farthest backward match.
            if (allMatched)
            {
                matchCount = maxCount;
            }
            else
            {
                int forwardIndex = foundIndex;
                int forwardAddIndex = foundAddIndex;
                for (int i = 0; i < maxCount; i++)
                {
                    int next = forwardIndex + 1;
                    if (next == points.Count)
                    {
                        next = 0;
                    }
                    int previousAdd = forwardAddIndex - 1;
                    if (previousAdd < 0)
                    {
                        previousAdd = addArea.Count - 1;
                    }
                    Point addPoint = addArea[previousAdd];
                    Point difference = points[next] - addPoint;
                    if (!difference.IsNear(epsilon))
                    {
                        break;
                    }
                    forwardIndex = next;
                    forwardAddIndex = previousAdd;
                    matchCount = matchCount + 1;
                }
            }

            // Fewer than two shared points means there is no shared edge, and nothing changes.
            if (matchCount < 2)
            {
                System.GC.KeepAlive(this);
                return false;
            }

            // The shared run in this array keeps its two ends; the matchCount - 2 points between
            // them are removed, starting right after thisIndex. When the run wraps past the end of
            // the list, the removal is split into a tail part and a head part, and insertion then
            // goes at the end.
            removeIndex = thisIndex + 1;
            if (removeIndex == Count)
            {
                removeIndex = 0;
            }
            removeCount = matchCount - 2;

            int rangeIndex = removeIndex;
            int rangeCount = removeCount;
            int overflow = rangeCount + rangeIndex - Count;
            if (overflow > 0)
            {
                points.RemoveRange(rangeIndex, rangeCount - overflow);
                System.GC.KeepAlive(this);
                points.RemoveRange(0, overflow);
                System.GC.KeepAlive(this);
                insertIndex = Count;
            }
            else
            {
                points.RemoveRange(rangeIndex, rangeCount);
                System.GC.KeepAlive(this);
                insertIndex = removeIndex;
            }

            // The addArea points outside the shared run, addArea.Count - matchCount of them, are
            // inserted in addArea order from after thisAddIndex. Example: square (0,0), (2,0),
            // (2,2), (0,2) joined with (2,0), (4,0), (4,2), (2,2) gives (0,0), (2,0), (4,0),
            // (4,2), (2,2), (0,2), with removeIndex 2, removeCount 0, insertIndex 2 and
            // insertCount 2.
            insertCount = (addArea.Count - matchCount);

            int addPosition = thisAddIndex + 1;
            if (addPosition == addArea.Count)
            {
                addPosition = 0;
            }
            for (int i = 0; i < insertCount; i++)
            {
                Point addPoint = addArea[addPosition];
                points.Insert(insertIndex + i, addPoint);
                System.GC.KeepAlive(this);

                // 次の点
                addPosition = addPosition + 1;
                if (addPosition == addArea.Count)
                {
                    addPosition = 0;
                }
            }
            System.GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// ポイント配列に含まれる
        /// </summary>
        /// <param name="addArea"></param>
        /// <param name="epsilon"></param>
        /// <returns></returns>
        public int Join(PointArray addArea, double epsilon)
        {
            // 全体をチェック 範囲外は次へ
            Point max = addArea.Maximum();
            // addArea's extremes are widened by epsilon into a box. Edges of this array with an
            // endpoint outside the box can't match and are skipped without searching addArea.
            Point min = addArea.Minimum();
            max.X = max.X + epsilon;
            max.Y = max.Y + epsilon;
            double maxZ = max.Z + epsilon;
            max.Z = maxZ;
            min.X = min.X - epsilon;
            min.Y = min.Y - epsilon;
            double minZ = min.Z - epsilon;
            min.Z = minZ;
            int index = 0;
            // Looks for the first edge current-next of this closed outline that appears reversed
            // in addArea: current near addArea[addIndex] and next near the point before it.
            while (index < points.Count)
            {
                Point current = points[index];
                if (!(current.X < min.X) && !(current.Y < min.Y) && !(current.Z < minZ)
                    && !(current.X > max.X) && !(current.Y > max.Y) && !(current.Z > maxZ))
                {
                    int next;
                    if (index == (points.Count - 1))
                    {
                        next = 0;
                    }
                    else
                    {
                        next = index + 1;
                    }
                    Point nextPoint = points[next];
                    if (!(nextPoint.X < min.X) && !(nextPoint.Y < min.Y) && !(nextPoint.Z < minZ)
                        && !(nextPoint.X > max.X) && !(nextPoint.Y > max.Y) && !(nextPoint.Z > maxZ))
                    {
                        for (int addIndex = 0; addIndex < addArea.Count; addIndex++)
                        {
                            int previousAdd;
                            if (addIndex == 0)
                            {
                                previousAdd = addArea.Count - 1;
                            }
                            else
                            {
                                previousAdd = addIndex - 1;
                            }
                            Point addPoint = addArea[addIndex];
                            Point difference = current - addPoint;
                            if (!difference.IsNear(epsilon))
                            {
                                continue;
                            }
                            Point previousAddPoint = addArea[previousAdd];
                            Point nextDifference = nextPoint - previousAddPoint;
                            if (!nextDifference.IsNear(epsilon))
                            {
                                continue;
                            }

                            // All addArea points except the matched pair are inserted between
                            // current and next, in addArea order starting after addIndex and
                            // wrapping. The method returns next, the index where insertion began,
                            // or -1 when no edge matched. Example: the two squares from the other
                            // Join overload give the same merged outline and return 2.
                            int insertPosition = next;
                            if (addIndex == 0)
                            {
                                // Each Insert goes after the points inserted earlier, so the
                                // added points keep their index order.
                                for (int i = 1; i < previousAdd; i++)
                                {
                                    Point point = addArea[i];
                                    points.Insert(insertPosition, point);
                                    insertPosition++;
                                }
                            }
                            else
                            {
                                for (int i = addIndex + 1; i < addArea.Count; i++)
                                {
                                    Point point = addArea[i];
                                    points.Insert(insertPosition, point);
                                    insertPosition++;
                                }
                                for (int i = 0; i < previousAdd; i++)
                                {
                                    Point point = addArea[i];
                                    points.Insert(insertPosition, point);
                                    insertPosition++;
                                }
                            }
                            System.GC.KeepAlive(this);
                            return next;
                        }
                    }
                    else
                    {
                        // When next is outside the box, the edge starting at next can't match
                        // either, so the index moves past it as well.
                        index = index + 1;
                    }
                }
                index = index + 1;
            }
            return -1;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool JoinPolyline(PointArray polyline)
        {
            // Both arrays need at least two points. The ends are tried in the order first-first,
            // first-last, last-first, last-last with tolerance 0.001; the first match wins, and
            // the shared point isn't duplicated.
            if ((points.Count >= 2) && (polyline.Count >= 2))
            {
                Point first = points[0];
                Point last = points[points.Count - 1];
                Point polylineFirst = polyline[0];
                Point polylineLast = polyline[polyline.Count - 1];
                Point difference = first - polylineFirst;
                if (difference.IsNear(0.001))
                {
                    // Inserting polyline[1..] one by one at the front reverses them, so the
                    // polyline leads into this array. Example: A, B joined with A, X, Y gives Y,
                    // X, A, B.
                    for (int i = 1; i < polyline.Count; i++)
                    {
                        Point point = polyline[i];
                        points.Insert(0, point);
                    }
                    System.GC.KeepAlive(this);
                    return true;
                }
                difference = first - polylineLast;
                if (difference.IsNear(0.001))
                {
                    // Walking backward from the second-to-last point keeps the polyline's order:
                    // A, B joined with X, Y, A gives X, Y, A, B.
                    for (int i = polyline.Count - 2; i >= 0; i--)
                    {
                        Point point = polyline[i];
                        points.Insert(0, point);
                    }
                    System.GC.KeepAlive(this);
                    return true;
                }
                difference = last - polylineFirst;
                if (difference.IsNear(0.001))
                {
                    // Appends after the shared point: A, B with B, X, Y gives A, B, X, Y.
                    for (int i = 1; i < polyline.Count; i++)
                    {
                        Point point = polyline[i];
                        points.Add(point);
                    }
                    System.GC.KeepAlive(this);
                    return true;
                }
                difference = last - polylineLast;
                if (difference.IsNear(0.001))
                {
                    // Appends in reverse: A, B with X, Y, B gives A, B, Y, X.
                    for (int i = polyline.Count - 2; i >= 0; i--)
                    {
                        Point point = polyline[i];
                        points.Add(point);
                    }
                    System.GC.KeepAlive(this);
                    return true;
                }
                return false;
            }
            System.GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 簡略化する　(線幅を消す)
        /// </summary>
        /// <param name="epsilon"></param>
        public void Simplification(double epsilon)
        {
            // First pass: an interior point within epsilon of both neighbours is removed, and the
            // index steps back so the point that moves into that position is tested next.
            for (int index = 1; index < points.Count - 1; index++)
            {
                Point next = points[index + 1];
                Point toNext = points[index] - next;
                if (toNext.IsNear(epsilon))
                {
                    int previousIndex = index - 1;
                    Point previous = points[previousIndex];
                    Point toPrevious = points[index] - previous;
                    if (toPrevious.IsNear(epsilon))
                    {
                        points.RemoveAt(index);
                        index = previousIndex;
                    }
                }
            }
            // Second pass: an interior point is removed when Point.Angle between its outgoing and
            // incoming segments is below 0.001. The first and last points are never removed by
            // either pass.
            for (int index = 1; index < points.Count - 1; index++)
            {
                int previousIndex = index - 1;
                Point previous = points[previousIndex];
                Point fromPrevious = points[index] - previous;
                Point current = points[index];
                if (Point.Angle(points[index + 1] - current, fromPrevious) < 0.001)
                {
                    points.RemoveAt(index);
                    index = previousIndex;
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        ///     Y落差最大 角度は直交 最初の2点分無視
        /// </summary>
        /// <returns></returns>
        public double GetRightAngleTotalLengthXY()
        {
            if (points.Count == 0)
            {
                System.GC.KeepAlive(this);
                return 0d;
            }
            double x = 0;
            double y = 0;
            // Sums the X and Y spans of each open segment separately, as for a path that moves
            // only along the axes. Example: (0,0), (3,4), (3,5) give 3 + 5 = 8; fewer than two
            // points give 0.
            for (int index = 0; index < points.Count - 1; index++)
            {
                Point p = points[index];
                Point next = points[index + 1];
                x = System.Math.Abs(next.X - p.X) + x;
                y = System.Math.Abs(next.Y - p.Y) + y;
            }
            System.GC.KeepAlive(this);
            return y + x;
        }

        public double GetShortestLengthXY()
        {
            if (points.Count == 0)
            {
                System.GC.KeepAlive(this);
                return 0d;
            }

            // The XY distance from the last point straight back to the first, ignoring the rest of
            // the path; a single point gives 0.
            int last = points.Count - 1;
            Point lastPoint = points[last];
            Point difference = points[0] - lastPoint;
            double result = difference.LengthXY();
            System.GC.KeepAlive(this);
            return result;
        }

        public Point GetMaxLengthPointsVector([MarshalAs(UnmanagedType.U1)] bool close)
        {
            // The result defaults to XVector, which is returned as is for fewer than two points.
            Point result = Point.XVector;
            if (points.Count < 2)
            {
                System.GC.KeepAlive(this);
                return result;
            }
            double maxLength = 0.0;
            // Finds the longest segment by 3D length, the earliest on ties, and keeps it as
            // earlier point minus later point.
            for (int index = 0; index < (points.Count - 1); index++)
            {
                int next = index + 1;
                Point nextPoint = points[next];
                Point segment = points[index] - nextPoint;
                double length = segment.Length();
                if (length > maxLength)
                {
                    maxLength = length;
                    Point point = points[next];
                    result = points[index] - point;
                }
            }
            // With close set, the segment between the last and first points replaces the winner
            // only when strictly longer; it is taken as last minus first.
            if (close)
            {
                Point first = points[0];
                int last = points.Count - 1;
                Point closing = points[last] - first;
                if (closing.Length() > maxLength)
                {
                    Point firstPoint = points[0];
                    int lastIndex = points.Count - 1;
                    result = points[lastIndex] - firstPoint;
                }
            }
            // The winner is normalised with UnitVector; if every segment has zero length, the
            // default XVector is what goes through it.
            Point unit = result.UnitVector();
            System.GC.KeepAlive(this);
            return unit;
        }

        public Point GetMaxLengthPointsVector()
        {
            return GetMaxLengthPointsVector(false);
        }

        public Line[] ToLines([MarshalAs(UnmanagedType.U1)] bool close)
        {
            if (points.Count < 2)
            {
                System.GC.KeepAlive(this);
                return new Line[0];
            }
            // Works on a copy of the list, so the closing point can be appended without changing
            // this array. Closing needs at least three points, so two points give one line even
            // with close set.
            List<Point> pointList = new List<Point>(points);
            if ((pointList.Count >= 3) && (close))
            {
                Point first = pointList[0];
                pointList.Add(first);
            }
            List<Line> linelist = new List<Line>();
            // Line is a value type, so the single pelement is copied into the list on each Add,
            // and reusing it doesn't overwrite earlier lines.
            Line pelement = default;
            for (int index = 0; index < (pointList.Count - 1); index++)
            {
                Point end = pointList[index + 1];
                Point start = pointList[index];
                pelement.S = start;
                pelement.E = end;
                linelist.Add(pelement);
            }
            Line[] res = linelist.ToArray();
            System.GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// オープンの時はnearチェックを追加
        /// </summary>
        /// <param name="point"></param>
        /// <param name="closed"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOnLine(Point point, [MarshalAs(UnmanagedType.U1)] bool closed)
        {
            // Tests each segment with Line.IsOnLine. At the last point, an open path instead asks
            // whether point is within 0.001 of that vertex, while a closed path tests the segment
            // back to points[0]. An empty array returns false.
            for (int index = 0; index < points.Count; index++)
            {
                int next;
                if (index < (points.Count - 1))
                {
                    next = index + 1;
                }
                else
                {
                    if (!closed)
                    {
                        Point difference = points[index] - point;
                        bool near = difference.IsNear(0.001);
                        System.GC.KeepAlive(this);
                        return near;
                    }
                    next = 0;
                }

                Point nextPoint = points[next];
                if (Line.IsOnLine(points[index], nextPoint, point))
                {
                    return true;
                }
            }
            System.GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 自身のポイント列に乗る点を抽出する
        /// </summary>
        /// <param name="points"></param>
        /// <param name="closed"></param>
        /// <returns></returns>
        public PointArray GetOnLinePoint(PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed)
        {
            PointArray result = new PointArray();
            // Inside this method points names the parameter, not the field; each of its points is
            // kept when IsOnLine places it on this path. The finally block disposes the enumerator
            // when it supports IDisposable, as the boxed List enumerator does.
            IEnumerator enumerator = points.GetEnumerator();

            try
            {
                while (enumerator.MoveNext())
                {
                    Point pelement = (Point)(enumerator.Current);
                    if (IsOnLine(pelement, closed))
                    {
                        result.Add(pelement);
                    }
                }
            }
            finally
            {
                IDisposable idisposable = enumerator as IDisposable;
                if (idisposable != null)
                {
                    idisposable.Dispose();
                }
            }
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 指定した角度より鋭角な部分の点を残す
        /// 
        /// 自動アークに使用
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        public PointArray GetEdgePoint(double angle)
        {
            // 指定した角度より鋭角な部分の点を残す
            PointArray result = new PointArray();
            // Works on a clone so the helper points appended below never reach this array; the
            // local points shadows the field.
            PointArray points = this.Clone();
            if (points.Count >= 2)
            {
                Point? ope = null;
                // limit is the cosine of angle given in degrees: 90 gives about 0 and 120 gives
                // -0.5.
                double limit = System.Math.Cos((angle / 180d) * System.Math.PI);
                Point[] jPoints = new Point[2];

                // ダミーが入っている。
                Point first = points[0];
                jPoints[0] = first;
                Point second = points[1];
                jPoints[1] = second;
                // The first two points are appended again, so the walk also reaches the corner at
                // the first point, between the closing segment and the first segment. The result
                // therefore lists kept corners from points[1] onward, ending with points[0].
                points.Add(jPoints);
                for (int i = 0; i < (points.Count - 1); i++)
                {
                    Point current = points[i];
                    Point next = points[i + 1];
                    // ope holds the unit direction of the previous segment. The first pass only
                    // sets it, so the starting point is not tested until the walk returns to it.
                    if (ope.HasValue)
                    {
                        Point segment = next - current;
                        Point unit = segment.UnitVector();
                        Point reversed = -(ope.Value);
                        // A corner is kept when the turn is sharper than angle degrees: the valvavan of
                        // the reversed incoming direction and the outgoing direction is above
                        // cos(angle).
                        if (Point.Valvavan(reversed, unit) > limit)
                        {
                            Point edge = points[i];
                            result.points.Add(edge);
                            System.GC.KeepAlive(result);
                        }
                        ope = unit;
                    }
                    else
                    {
                        Point segment = next - current;
                        ope = segment.UnitVector();
                    }
                }
            }
            else if (points.Count == 1)
            {
                // With one point this branch runs.
                Point single = points[0];
                result.points.Add(single);
                System.GC.KeepAlive(result);
            }
            System.GC.KeepAlive(this);
            return result;
        }

        #endregion
    }


}
