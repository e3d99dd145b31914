/*
 * Holds an ordered list of circular and polygonal openings, with methods to edit them, transform
 * them, merge them, hit-test them, cut segments with them and store them in a dictionary. Each
 * opening is an OpeningCircle or an OpeningRect in one private list. Most methods either call into
 * each opening or turn the openings into Point2DArray outlines. GetCombinedOpeningData merges
 * those outlines, and GetOpenedPoints2DArrayArray passes the result to Point2DArray.Opening to cut
 * the openings out of a source outline. Write and Read use the same key scheme, so a list written
 * under a key can be rebuilt by reading that key. Nearly every method ends with
 * GC.KeepAlive(this), which keeps the instance reachable up to that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

//========================================================================
/// <summary>
/// 開口リスト
/// </summary>
//========================================================================
namespace ValleLia.Tools
{
    using ValleLia;
    using ValleLia.Math;

    [Serializable()]
    public class OpeningList
    {
        /// <summary>
        /// Records which side of a bounding rectangle a point lies on. The X bits (Left, Right) and
        /// the Y bits (Top, Bottom) can be combined. For example, a point beyond both min.X and
        /// min.Y is Left|Top, which is 0x0011. InSide is the zero value, meaning no bit is set.
        /// </summary>
        [Flags]
        private enum BoundRect : ushort
        {
            InSide = 0,
            Left = 0x0001,
            Right = 0x0002,
            Top = 0x0010,
            Bottom = 0x0020,
        }

        /// <summary>
        /// The only state in the class. Entries are OpeningCircle or OpeningRect instances, and
        /// their order is the index order used by every index-based method.
        /// </summary>
        private List<Opening> openingList;

        public OpeningList()
        {
            openingList = new List<Opening>();
        }

        public Opening this[int index]
        {
            get
            {
                Opening opening;
                // An index out of range gives null here and does not throw. Methods that index
                // openingList directly (IsCircle, GetClockwisePoints, RemoveAt and others) throw
                // ArgumentOutOfRangeException instead.
                if (index >= 0 && index < openingList.Count)
                {
                    opening = openingList[index];
                    GC.KeepAlive(this);
                    return opening;
                }
                GC.KeepAlive(this);
                return null;
            }
        }

        /// <summary>
        /// 開口の総数を返す。
        /// </summary>
        /// <returns></returns>
        public int Count()
        {
            int ret = openingList.Count;
            GC.KeepAlive(this);
            return ret;
        }

        public void SetCapacity(int capacity)
        {
            // Setting Capacity below the current Count throws ArgumentOutOfRangeException from
            // List<T>.
            openingList.Capacity = capacity;
            GC.KeepAlive(this);
        }

        public void SetOpeningPoints(int index, Point2D center, double radius)
        {
            // Replaces the entry at index with a new circle, whatever kind the old entry was. The
            // index must already exist, because this does not append.
            OpeningCircle op2 = new OpeningCircle(center, radius);
            openingList[index] = op2;
            GC.KeepAlive(this);
        }

        public void SetOpeningPoints(int index, Point2DArray point2DArray)
        {
            // Replaces the entry at index with a new polygon opening built from the given points.
            // The index must already exist.
            OpeningRect op1 = new OpeningRect(point2DArray);
            openingList[index] = op1;
            GC.KeepAlive(this);
        }

        public Point2DArray GetOpeningPoints2D(int index)
        {
            Point2DArray point2DArray = new Point2DArray();
            // An index out of range gives an empty array, not null.
            if (index >= 0 && index < openingList.Count)
            {
                // A circle is reduced to a single point, its center, so callers cannot tell a
                // circle from a one-vertex polygon by looking at this result.
                if (IsCircle(index))
                {
                    OpeningCircle circle = openingList[index] as OpeningCircle;
                    Point2D c = circle.GetCenter();
                    point2DArray.Add(c);
                }
                else
                {
                    OpeningRect rect = openingList[index] as OpeningRect;
                    point2DArray = rect.GetPoints();
                }
            }
            GC.KeepAlive(this);
            return point2DArray;
        }

        public Circle GetOpeningCircle(int index, Point vector, Point normal)
        {
            Circle c = new Circle();
            // If the entry is not a circle, the default Circle is returned without setting vector
            // or normal. The 2D center is converted to a Point before it is assigned.
            var circle = openingList[index] as OpeningCircle;
            if (circle != null)
            {
                Point2D c2 = circle.GetCenter();
                Point c3 = c2;
                c.Center = c3;
                c.Radius = circle.GetRadius();
                c.Vector = vector;
                c.Normal = normal;
            }
            GC.KeepAlive(this);
            return c;
        }

        public Point2DArray GetClockwisePoints(int index, DivideSetting divideSetting)
        {
            // The opening itself builds the outline, so circles are divided according to
            // divideSetting.
            Point2DArray ptArray = openingList[index].GetClockwisePoints(divideSetting);
            GC.KeepAlive(this);
            return ptArray;
        }

        /// <summary>
        /// The caller's object is stored as it is, so later changes to it are seen through this
        /// list.
        /// </summary>
        internal void Add(Opening value)
        {
            openingList.Add(value);
            GC.KeepAlive(this);
        }

        public void Add(Point2D center, double radius)
        {
            OpeningCircle op2 = new OpeningCircle(center, radius);
            openingList.Add(op2);
            GC.KeepAlive(this);
        }

        public void Add(Point2DArray point2DArray)
        {
            OpeningRect op1 = new OpeningRect(point2DArray);
            openingList.Add(op1);
            GC.KeepAlive(this);
        }

        public void RemoveAt(int index)
        {
            openingList.RemoveAt(index);
            GC.KeepAlive(this);
        }

        public void RemoveSameOpening()
        {
            int j;
            // Keeps the first opening of each group of near openings and removes the later ones.
            // After RemoveAt(j), the next element moves down into slot j, so j-- makes sure it is
            // still checked. For example, with [A, B, C] where B is near A: B is removed, C moves
            // to index 1, and j returns to 1 so C is compared with A.
            for (int i = 0; i < openingList.Count; i = i + 1)
            {
                for (j = i + 1; j < openingList.Count; j = j + 1)
                {
                    List<Opening> openings = openingList;
                    if (openingList[i].IsNear(openings[j]))
                    {
                        openingList.RemoveAt(j);
                        j--;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        public void Clear()
        {
            openingList.Clear();
            GC.KeepAlive(this);
        }

        public void ModifyOpeningPoints(int openingIndex, double xMove, double yMove)
        {
            // Moves only the opening at openingIndex by the given offsets. The overload below
            // moves every opening.
            openingList[openingIndex].ModifyOpeningPoints(xMove, yMove);
            GC.KeepAlive(this);
        }

        public void ModifyOpeningPoints(double xMove, double yMove)
        {
            for (int i = 0; i < openingList.Count; i = i + 1)
            {
                openingList[i].ModifyOpeningPoints(xMove, yMove);
            }
            GC.KeepAlive(this);
        }

        public bool IsCircle(int openingIndex)
        {
            bool ret = false;
            if (openingList[openingIndex] as OpeningCircle != null)
            {
                ret = true;
            }
            GC.KeepAlive(this);
            return ret;
        }

        public void Copy(OpeningList source)
        {
            // Makes a deep copy: each source opening is cloned, so later changes to source do not
            // affect this list. Capacity is set ahead of time to avoid growing the list while
            // adding.
            openingList.Clear();
            openingList.Capacity = source.openingList.Count;
            for (int i = 0; i < source.openingList.Count; i = i + 1)
            {
                Opening o = source.openingList[i].Clone();
                openingList.Add(o);
            }
            GC.KeepAlive(this);
        }

        public void Scale(double scaleX, double scaleY, double scaleZ, Point normal, Point vector)
        {
            // Each of these transforms is applied to every opening in place, in list order.
            foreach (Opening o in openingList)
            {
                o.Scale(scaleX, scaleY, scaleZ, normal, vector);
            }
            GC.KeepAlive(this);
        }

        public void Scale(double scale)
        {
            for (int i = 0; i < openingList.Count; i = i + 1)
            {
                openingList[i].Scale(scale);
            }
            GC.KeepAlive(this);
        }

        public void Rotate(double angle)
        {
            for (int i = 0; i < openingList.Count; i = i + 1)
            {
                openingList[i].Rotate(angle);
            }
            GC.KeepAlive(this);
        }

        public void Reverse(bool x, bool y, bool z)
        {
            foreach (Opening o in openingList)
            {
                o.Reverse(x, y, z);
            }
            GC.KeepAlive(this);
        }

        public Point2DArrayArray GetOpenedPoints2DArrayArray(Point2DArray source, DivideSetting divideSetting, ITransformOpening iTransformOpening)
        {
            // Filled by GetCombinedOpeningData with extra outlines grouped by integer key. These
            // outlines are clipped separately in the loop further below.
            Dictionary<int, Point2DArrayArray> hashtable = new Dictionary<int, Point2DArrayArray>();
            Point2DArrayArray openings = GetCombinedOpeningData(divideSetting, hashtable, iTransformOpening);
            Point2DArray ptArray = source.Clone();
            // Near-duplicate consecutive points are removed, and the outline is reversed if it
            // runs clockwise, so Point2DArray.Opening always receives a counter-clockwise outer
            // outline.
            ptArray.RemoveContinueNearPoint(true);
            if (ptArray.IsClockwise())
            {
                ptArray.Reverse();
            }
            // The outline is split into separate pieces by DivideTwist, and each piece has the
            // merged openings cut from it.
            Point2DArrayArray ptArrayArray1 = ptArray.DivideTwist(true, null);
            Point2DArrayArray ptArrayArray2 = new Point2DArrayArray();
            foreach (Point2DArray pts in ptArrayArray1)
            {
                Point2DArrayArray ptArrayArray3 = Point2DArray.Opening(pts, openings);
                ptArrayArray2.Add(ptArrayArray3);
            }
            // For each outline stored in the dictionary, every source piece is clipped with it.
            // The clip results are added after the opened pieces.
            foreach (Point2DArrayArray ptArrayArray4 in hashtable.Values)
            {
                foreach (Point2DArray pts in ptArrayArray4)
                {
                    foreach (Point2DArray pts2 in ptArrayArray1)
                    {
                        Point2DArrayArray ptArray1 = Point2DArray.Cliping(pts2, pts);
                        ptArrayArray2.Add(ptArray1);
                    }
                }
            }
            GC.KeepAlive(this);
            return ptArrayArray2;
        }

        public Point2DArrayArray GetCombinedOpeningData(DivideSetting divideSetting, Dictionary<int, Point2DArrayArray> openings, ITransformOpening iTransformOpening)
        {
            Point2DArrayArray ptArrayArray1 = new Point2DArrayArray();
            double value;
            // The threshold is used both to widen and to narrow outlines. It comes from
            // iTransformOpening when one is given, and is 0.1 otherwise. A threshold of zero or
            // less turns off the widening and narrowing steps.
            if (iTransformOpening != null)
            {
                value = iTransformOpening.GetExpandThreshold();
            }
            else
            {
                value = 0.1D;
            }
            foreach (Opening o in openingList)
            {
                Point2DArray ptArray;
                if (iTransformOpening != null)
                {
                    // A transformer may supply its own vertices for each opening. Without one, the
                    // opening's own clockwise outline is used.
                    ptArray = iTransformOpening.TranslateVertices(o, divideSetting);
                }
                else
                {
                    ptArray = o.GetClockwisePoints(divideSetting);
                }
                Point2DArrayArray points = ptArray.DivideTwist(true, null);
                foreach (Point2DArray pts in points)
                {
                    Point2DArray ptArray1 = pts;
                    // Each outline is widened by the threshold before merging, so openings that
                    // touch or nearly touch overlap and can be combined into one outline.
                    if (value > 0.0D)
                    {
                        ptArray1 = pts.Expend(value);
                    }
                    ptArrayArray1.Add(ptArray1);
                }
            }
            Dictionary<int, Point2DArrayArray> hashtable = new Dictionary<int, Point2DArrayArray>();
            Point2DArrayArray combinedOpenings = new Point2DArrayArray();
            // Combine merges the widened outlines and also fills hashtable, which is passed on to
            // the caller's dictionary below.
            Point2DArrayArray point2DArrayArray = Point2DArray.Combine(ptArrayArray1, hashtable);
            foreach (Point2DArray pts in point2DArrayArray)
            {
                Point2DArray ptArray1;
                if (value > 0.0D)
                {
                    // Narrows each merged outline by the same threshold, which undoes the
                    // widening. Near points within that threshold are then removed.
                    Point2DArray ptArray = pts.Expend(-value);
                    ptArray.RemoveContinueNearPoint(true, value);
                    ptArray1 = ptArray;
                }
                else
                {
                    ptArray1 = pts;
                    pts.RemoveContinueNearPoint(true);
                }
                combinedOpenings.Add(ptArray1);
            }
            // The caller's dictionary is cleared and refilled only when one is passed. Passing
            // null skips this part.
            if (openings != null)
            {
                openings.Clear();
                foreach (int i in hashtable.Keys)
                {
                    openings[i] = new Point2DArrayArray();
                    foreach (Point2DArray pts in hashtable[i])
                    {
                        Point2DArray ptArray1;
                        if (value > 0.0D)
                        {
                            // Outlines from Combine's dictionary are widened again by the
                            // threshold, but merged outlines are narrowed. So the two kinds of
                            // output use different offsets.
                            ptArray1 = pts.Expend(value);
                        }
                        else
                        {
                            ptArray1 = pts;
                        }
                        openings[i].Add(ptArray1);
                    }
                }
            }
            GC.KeepAlive(this);
            return combinedOpenings;
        }

        public bool Contains(Point2D pt)
        {
            // True as soon as any opening reports that it contains the point. An empty list gives
            // false.
            foreach (Opening o in openingList)
            {
                if (o.Contains(pt))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 指定位置を含む開口のインデックスを取得する。
        /// </summary>
        /// <param name="pt">指定位置</param>
        /// <returns></returns>
        public Int32Collection GetContainsIndex(Point2D pt)
        {
            Int32Collection openIndexList = new Int32Collection();
            for (int i = 0; i < openingList.Count; i = i + 1)
            {
                if (openingList[i].Contains(pt))
                {
                    // Each index appears at most once, in ascending order, because the loop visits
                    // every opening exactly once.
                    if (!openIndexList.Contains(i))
                    {
                        openIndexList.Add(i);
                    }
                }
            }
            GC.KeepAlive(this);
            return openIndexList;
        }

        /// <summary>
        /// 指定された線分を開口で切る。
        /// </summary>
        /// <param name="sp">始点</param>
        /// <param name="ep">終点</param>
        /// <returns></returns>
        public Point2DArrayArray Cut(Point2D sp, Point2D ep)
        {
            Point2DArrayArray ret;
            // The segment starts as a two-point array. Each opening in turn replaces the current
            // set of pieces with what is left after cutting them.
            Point2DArray cutLine = new Point2DArray();
            cutLine.Add(sp, ep);
            Point2DArrayArray cutLines = new Point2DArrayArray();
            cutLines.Add(cutLine);
            foreach (Opening o in openingList)
            {
                Point2DArray bounds = o.GetBoundingRectangle();
                ret = new Point2DArrayArray();
                foreach (Point2DArray pts in cutLines)
                {
                    // Pieces that cannot reach the opening's bounding rectangle are kept as they
                    // are. Only pieces that may cross it are passed to the opening's Cut.
                    if (IntersectBoundRect(bounds, pts))
                    {
                        Point2D st = pts[1];
                        Point2D p = pts[0];
                        foreach (Point2DArray ptArray in o.Cut(p, st))
                        {
                            if (!ret.Contains(ptArray))
                            {
                                ret.Add(ptArray);
                            }
                        }
                    }
                    else
                    {
                        if (!ret.Contains(pts))
                        {
                            ret.Add(pts);
                        }
                    }
                }
                // If the pieces are all cut away by one opening, the empty result is returned at
                // once and later openings are not checked.
                if (ret.Count == 0)
                {
                    GC.KeepAlive(this);
                    return ret;
                }
                cutLines = ret;
            }
            return cutLines;
        }

        public Dictionary<int, Point2DArray> PickoutCrossPoints(Point2DArrayArray openedpointsArray, DivideSetting divideSetting)
        {
            Dictionary<int, Point2DArray> hashtable = new Dictionary<int, Point2DArray>();
            Point2DArray crossList = new Point2DArray();
            foreach (Point2DArray pts in openedpointsArray)
            {
                Point2DArrayArray ptArrayArray = pts.GetOpeningBoundaries();
                foreach (Point2DArray boundPoints in ptArrayArray)
                {
                    if (boundPoints.Count > 0)
                    {
                        Point2D st = boundPoints[0];
                        Point2D ep = boundPoints[boundPoints.Count - 1];
                        // Each boundary is closed by repeating its first point, unless its last
                        // point is already near the first one.
                        if (!ep.IsNear(st))
                        {
                            Point2D p = boundPoints[0];
                            boundPoints.Add(p);
                        }
                    }
                    for (int i = 0; i < openingList.Count; i = i + 1)
                    {
                        foreach (Point2D tp in openingList[i].PickoutCrossPoints(boundPoints, false, divideSetting))
                        {
                            // A cross point is recorded only once across all openings, under the
                            // first opening index that reports it.
                            if (!crossList.Contains(tp))
                            {
                                crossList.Add(tp);
                                if (!hashtable.ContainsKey(i))
                                {
                                    hashtable[i] = new Point2DArray();
                                }
                                hashtable[i].Add(tp);
                            }
                        }
                    }
                }
            }
            if (hashtable.Count != 0)
            {
                foreach (Opening o in openingList)
                {
                    // Vertices of polygon openings are removed from every opening's cross-point
                    // set. Keys whose set becomes empty are dropped. The loop walks a copy of the
                    // keys because removing entries while enumerating Dictionary.Keys throws.
                    if (typeof(OpeningRect).IsInstanceOfType(o))
                    {
                        Point2DArray pta = ((OpeningRect)o).GetPoints();
                        foreach (int i in (new List<int>(hashtable.Keys)))
                        {
                            Point2DArray pts = hashtable[i];
                            pts.ExceptWith(pta);
                            if (pts.Count == 0)
                            {
                                hashtable.Remove(i);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return hashtable;
        }

        public void UpdateCircleToRect(DivideSetting divideSetting)
        {
            for (int i = 0; i < openingList.Count; i = i + 1)
            {
                // Circles are replaced by polygon openings built from their divided clockwise
                // outline. Polygons are left as they are, so list order and indices stay the same.
                var circle = openingList[i] as OpeningCircle;
                if (circle != null)
                {
                    OpeningRect rect = new OpeningRect(circle.GetClockwisePoints(divideSetting));
                    openingList[i] = rect;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 他の開口に包含される開口のインデックスを取得する。
        /// </summary>
        /// <returns></returns>
        public Int32Collection GetContainsOpenings()
        {
            // A check for nesting needs at least two openings, so an empty list is returned early.
            if (openingList.Count <= 1)
            {
                GC.KeepAlive(this);
                return new Int32Collection();
            }
            Point2DArrayArray openArray = new Point2DArrayArray();
            List<int> indexMap = new List<int>();
            int openIndex = 0;
            foreach (Opening op in openingList)
            {
                Point2DArray pts = op.GetClockwisePoints(null);
                // Outlines with fewer than three points are left out. indexMap maps each openArray
                // position back to its index in openingList.
                if (pts.Count >= 3)
                {
                    openArray.Add(pts);
                    indexMap.Add(openIndex);
                }
                openIndex = openIndex + 1;
            }
            if (openArray.Count <= 1)
            {
                GC.KeepAlive(this);
                return new Int32Collection();
            }
            Int32Collection list = new Int32Collection();
            for (int i = 0; i < openArray.Count; i = i + 1)
            {
                // Opening i is covered if nothing with three or more points remains after the
                // union of the other outlines is removed from it. Those other outlines are widened
                // by 0.1, and openings already found to be covered are not part of the union. So
                // of two identical openings A and B, only A is reported: A is covered by B, and
                // then B is checked without A and is not covered.
                if (!list.Contains(i))
                {
                    Point2DArray array = new Point2DArray();
                    array.Copy(openArray[i]);
                    // The opening being tested is made counter-clockwise, matching the outer
                    // outline that GetOpenedPoints2DArrayArray passes to Point2DArray.Opening.
                    if (array.IsClockwise())
                    {
                        array.Reverse();
                    }
                    Point2DArrayArray condensedArray = new Point2DArrayArray();
                    int j = 0;
                    if (0 < openArray.Count)
                    {
                        do
                        {
                            if (!list.Contains(j))
                            {
                                if (j != i)
                                {
                                    Point2DArray arrayExpand = new Point2DArray();
                                    arrayExpand.Copy(openArray[j]);
                                    arrayExpand = arrayExpand.Expend(0.1);
                                    condensedArray.Add(arrayExpand);
                                }
                            }
                            j = j + 1;
                        } while (j < openArray.Count);
                    }
                    Point2DArrayArray combinedPoints = Point2DArray.Combine(condensedArray);
                    Point2DArrayArray outPoints = Point2DArray.Opening(array, combinedPoints);
                    bool ret = false;
                    foreach (Point2DArray pts in outPoints)
                    {
                        if (pts.Count >= 3)
                        {
                            ret = true;
                            break;
                        }
                    }
                    if (!ret)
                    {
                        list.Add(i);
                    }
                }
            }
            // Positions in openArray are turned back into openingList indices through indexMap.
            Int32Collection result = new Int32Collection();
            foreach (int k in list)
            {
                result.Add(indexMap[k]);
            }
            GC.KeepAlive(this);
            return result;
        }

        public bool ExistsContainsOpenings()
        {
            if (GetContainsOpenings().Count > 0)
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        public void RemoveContainsOpenings()
        {
            Int32Collection containsOpenings = GetContainsOpenings();
            if (containsOpenings.Count > 0)
            {
                List<int> list = new List<int>(containsOpenings);
                // Removes from the highest index down so earlier removals do not shift indices
                // still to be removed. For example, with [1, 3], index 3 is removed first and then
                // index 1.
                list.Sort();
                for (int i = list.Count - 1; i >= 0; i = i - 1)
                {
                    openingList.RemoveAt(list[i]);
                }
            }
            GC.KeepAlive(this);
        }

        public static bool IsNearShape(OpeningList listA, OpeningList listB)
        {
            // Two null lists count as the same shape, while one null list does not match anything.
            // Otherwise every opening in A must be near some opening in B, and every opening in B
            // must be near some opening in A. Counts do not need to match one-to-one.
            if (listA != null)
            {
                if (listB != null)
                {
                    Int32Collection countListA = new Int32Collection();
                    Int32Collection countListB = new Int32Collection();
                    for (int i = 0; i < listA.Count(); i = i + 1)
                    {
                        Opening o1 = listA[i];
                        bool isInclude = false;
                        for (int j = 0; j < listB.Count(); j = j + 1)
                        {
                            Opening o2 = listB[j];
                            if (o1.IsNear(o2))
                            {
                                if (!countListB.Contains(j))
                                {
                                    countListB.Add(j);
                                }
                                isInclude = true;
                            }
                        }
                        if (isInclude)
                        {
                            countListA.Add(i);
                        }
                    }
                    if (countListA.Count == listA.Count() && countListB.Count == listB.Count())
                        return true;
                    return false;
                }
            }
            else
            {
                if (listB == null)
                {
                    return true;
                }
            }
            return false;
        }

        public void Read(DictionaryReader reader, string key)
        {
            // The list is cleared before reading, so a stored count of zero leaves it empty.
            openingList.Clear();
            GC.KeepAlive(this);
            int count = 0;
            reader.ReadInt32(key + "OpeningCount", ref count);
            if (count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            openingList.Capacity = count;
            GC.KeepAlive(this);
            for (int i = 0; i < count; i = i + 1)
            {
                int size = 0;
                reader.ReadInt32(key + "Opening." + i + ".VertexCount", ref size);
                // A VertexCount of 1 is read as a circle with a center and a radius. Any other
                // count is read as that many polygon vertices stored under the .X.j and .Y.j keys.
                if (size == 1)
                {
                    Point2D point = new Point2D();
                    double radius = 0.0D;
                    reader.ReadDouble(key + "Opening." + i + ".X.Center", ref point.X);
                    reader.ReadDouble(key + "Opening." + i + ".Y.Center", ref point.Y);
                    reader.ReadDouble(key + "Opening." + i + ".Radius", ref radius);
                    OpeningCircle op2 = new OpeningCircle(point, radius);
                    openingList.Add(op2);
                    GC.KeepAlive(this);
                }
                else
                {
                    Point2DArray source = new Point2DArray();
                    source.Capacity = size;
                    for (int j = 0; j < size; j = j + 1)
                    {
                        Point2D pt = new Point2D();
                        reader.ReadDouble(key + "Opening." + i + ".X." + j, ref pt.X);
                        reader.ReadDouble(key + "Opening." + i + ".Y." + j, ref pt.Y);
                        source.Add(pt);
                    }
                    Add(source);
                }
            }
        }

        public void Write(DictionaryWriter writer, string key)
        {
            // The first loop removes entries for which GetOpeningPoints2D returns null. The count
            // is then read again so that the stored OpeningCount matches the entries that are
            // written.
            int count = Count();
            for (int i = 0; i < count; i = i + 1)
            {
                if (GetOpeningPoints2D(i) == null)
                {
                    openingList.RemoveAt(i);
                    GC.KeepAlive(this);
                    count--;
                    i--;
                }
            }
            count = Count();
            writer.WriteInt32(key + "OpeningCount", count);
            for (int i = 0; i < count; i = i + 1)
            {
                Opening o = openingList[i];
                // Circles are written with VertexCount 1 and their center and radius, which is the
                // layout Read expects for a count of 1.
                if (typeof(OpeningCircle).IsInstanceOfType(o))
                {
                    OpeningCircle oc = (OpeningCircle)o;
                    writer.WriteInt32(key + "Opening." + i + ".VertexCount", 1);
                    writer.WriteDouble(key + "Opening." + i + ".X.Center", oc.GetCenter().X);
                    writer.WriteDouble(key + "Opening." + i + ".Y.Center", oc.GetCenter().Y);
                    writer.WriteDouble(key + "Opening." + i + ".Radius", oc.GetRadius());
                }
                else if (typeof(OpeningRect).IsInstanceOfType(o))
                {
                    OpeningRect or = (OpeningRect)o;
                    // Polygons are written with their vertex count and one X key and one Y key per
                    // vertex, indexed by j.
                    writer.WriteInt32(key + "Opening." + i + ".VertexCount", or.GetPoints().Count);
                    for (int j = 0; j < or.GetPoints().Count; j = j + 1)
                    {
                        Point2D pt = or.GetPoint(j);
                        writer.WriteDouble(key + "Opening." + i + ".X." + j, pt.X);
                        pt = or.GetPoint(j);
                        writer.WriteDouble(key + "Opening." + i + ".Y." + j, pt.Y);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        internal void SetOpening(int index, Opening value)
        {
            openingList[index] = value;
            GC.KeepAlive(this);
        }

        internal void AddRange(OpeningList source)
        {
            // Unlike Copy, this adds the same opening objects, so transforming them through either
            // list affects both lists.
            openingList.AddRange(source.openingList);
            GC.KeepAlive(this);
        }

        private bool IntersectBoundRect(Point2DArray bounds, Point2DArray pts)
        {
            Point2D max = bounds.Maximum();
            Point2D min = bounds.Minimum();
            Point2D st = pts[0];
            Point2D ep = pts[1];
            // A segment whose two ends are near each other is treated as a point. It counts as
            // crossing only if that point lies inside the rectangle.
            if (st.IsNear(ep))
            {
                if (CheckBoundRectRelationship(max, min, pts[0]) == BoundRect.InSide)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }
            BoundRect nowBounds = CheckBoundRectRelationship(max, min, pts[0]);
            BoundRect endBounds = CheckBoundRectRelationship(max, min, pts[1]);
            // The segment is accepted if either end is inside the rectangle.
            if (nowBounds == BoundRect.InSide || endBounds == BoundRect.InSide)
            {
                GC.KeepAlive(this);
                return true;
            }
            // The segment is rejected if both ends lie beyond the same side, because it cannot
            // reach the rectangle then.
            if ((nowBounds.HasFlag(BoundRect.Left) && endBounds.HasFlag(BoundRect.Left))
                || (nowBounds.HasFlag(BoundRect.Right) && endBounds.HasFlag(BoundRect.Right))
                || (nowBounds.HasFlag(BoundRect.Top) && endBounds.HasFlag(BoundRect.Top))
                || (nowBounds.HasFlag(BoundRect.Bottom) && endBounds.HasFlag(BoundRect.Bottom)))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Each bound point is projected onto the line through the segment. The offset from the
            // point to its projection is perpendicular to the line. If two offsets point opposite
            // ways (negative valvavan product), the line separates the points and so crosses the
            // rectangle.
            Point? lineVector = null;
            foreach (Point2D boundPoint in bounds)
            {
                Point boundPointD = boundPoint;
                Point ept = pts[1];
                Point stp = pts[0];
                Point boundP = Line.ProjectXY(stp, ept, boundPointD);
                Point boundP2 = boundPoint;
                // A corner that lies on the segment's line counts as crossing straight away.
                if (boundP.IsNear(boundP2))
                {
                    GC.KeepAlive(this);
                    return true;
                }
                // The first corner's offset becomes the reference that each later corner's offset
                // is compared against.
                if (lineVector == null)
                {
                    Point boundP2D = boundPoint;
                    lineVector = boundP - boundP2D;
                }
                else
                {
                    Point boundP2D = boundPoint;
                    if (Point.Valvavan((Point)lineVector, boundP - boundP2D) < 0.0D)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        private BoundRect CheckBoundRectRelationship(Point2D max, Point2D min, Point2D pt)
        {
            BoundRect? b = null;
            // A tolerance of 0.001 counts points on or just outside an edge as inside. For
            // example, with min.X = 0, pt.X = -0.0005 is InSide, but -0.002 is Left.
            if (pt.X < min.X - 0.001)
            {
                b = BoundRect.Left;
            }
            else if (pt.X > max.X + 0.001)
            {
                b = BoundRect.Right;
            }
            // Top means Y below min.Y and Bottom means Y above max.Y. Either one is OR-ed onto any
            // X bit already set.
            if (pt.Y < min.Y - 0.001)
            {
                if (b != null)
                {
                    b = (BoundRect)((ushort)b | ((ushort)BoundRect.Top));
                }
                else
                {
                    b = BoundRect.Top;
                }
            }
            else if (pt.Y > max.Y + 0.001)
            {
                if (b != null)
                {
                    b = (BoundRect)((ushort)b | ((ushort)BoundRect.Bottom));
                }
                else
                {
                    b = BoundRect.Bottom;
                }
            }
            BoundRect ret;
            if (b != null)
            {
                ret = (BoundRect)b;
            }
            else
            {
                ret = BoundRect.InSide;
            }
            GC.KeepAlive(this);
            return ret;
        }
    }

}
