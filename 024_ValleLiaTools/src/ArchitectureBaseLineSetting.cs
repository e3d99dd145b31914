/*
 * Holds an ordered list of named base lines of two kinds: X lines placed by where they cross the X
 * axis and Y lines placed by where they cross the Y axis, each stored as that intercept plus an
 * angle. Lines are added from two points or from intercept and angle, found by name or by their
 * place among lines of the same kind, removed, sorted, shifted, copied and compared. The stored
 * intercept and angle rebuild each line as a point and a direction, which drive nearest-line
 * labels such as "X1+250" and the crossing point of a named X and Y line. Read and Write keep the
 * list under numbered dictionary keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// Both kinds share one list; a per-kind index, as used by the two-argument indexer, Insert and
    /// Remove(type, index), counts only lines of that kind in list order, so kind index 1 is the
    /// second line of that kind wherever it sits.
    /// </summary>
    [Serializable]
    public class ArchitectureBaseLineSetting : IEnumerable
    {
        /// <summary>
        /// X lines start from a direction along Y and are placed by their X-axis intercept; Y lines
        /// start from a direction along X and are placed by their Y-axis intercept (see Point and
        /// Vector).
        /// </summary>
        public enum BaseLineType
        {
            X,
            Y,
        };

        [Serializable]
        public class BaseLineData : IComparable
        {
            public BaseLineType Type;
            public string Name;
            /// <summary>
            /// Axis intercept: the Y value at x = 0 for a Y line, the X value at y = 0 for an X
            /// line.
            /// </summary>
            public double Position;
            /// <summary>
            /// Rotation applied to the base direction in Vector; Offset passes it through
            /// Angle.ToRadian before taking its tangent.
            /// </summary>
            public double Angle;

            public BaseLineData()
            {
            }

            /// <summary>
            /// Starts from (1, 0) for a Y line or (0, -1) for an X line and rotates it about Z by
            /// Angle; the rotation is skipped when Angle is exactly zero.
            /// </summary>
            public Point Vector
            {
                get
                {
                    Point vec = Point.Empty;

                    if (Type == BaseLineType.Y)
                    {
                        vec.X = (double)1.0;
                    }
                    else
                    {
                        vec.Y = (double)-1.0;
                    }

                    double ang = Angle;
                    if (ang != (double)0.0)
                    {
                        vec.RotateZ(ang);
                    }

                    return (vec);
                }
            }

            /// <summary>
            /// The intercept as a point on the line, (0, Position) for a Y line or (Position, 0)
            /// for an X line; together with Vector it gives the two points GetNear and GetPoint
            /// build lines from.
            /// </summary>
            public Point Point
            {
                get
                {
                    Point p = Point.Empty;

                    if (Type == BaseLineType.Y)
                    {
                        p.Y = Position;
                    }
                    else
                    {
                        p.X = Position;
                    }

                    return (p);
                }
            }

            /// <summary>
            /// Orders X lines before Y lines, then by ascending Position, the same order Sort
            /// produces; e.g. an X line at 500 against a Y line at 100 gives -1 although its
            /// Position is larger. obj must be a BaseLineData, since any other type fails the cast.
            /// </summary>
            public virtual int CompareTo(object obj)
            {
                int cmp = 0;
                BaseLineData data = (BaseLineData)obj;
                if (Type != data.Type)
                {
                    cmp = 1;
                    if (Type != BaseLineType.Y)
                    {
                        cmp = -cmp;
                    }
                }
                if (cmp == 0)
                {
                    double x = Position;
                    double y = data.Position;
                    if ((double)x < (double)y)
                    {
                        cmp = -1;
                    }
                    else if ((double)x > (double)y)
                    {
                        cmp = 1;
                    }
                }

                return (cmp);
            }

            public override string ToString()
            {
                return (Name);
            }

            /// <summary>
            /// Copies all four fields, so Clone yields a separate entry that can be changed without
            /// touching the original.
            /// </summary>
            public void Copy(BaseLineData source)
            {
                Type = source.Type;
                Name = source.Name;
                Position = source.Position;
                Angle = source.Angle;
            }

            public BaseLineData Clone()
            {
                BaseLineData data = new BaseLineData();
                data.Copy(this);
                return (data);
            }
        }; // BaseLineData

        /// <summary>
        /// All base lines of both kinds; its order defines list indexes, per-kind indexes,
        /// enumeration and Write order.
        /// </summary>
        private List<BaseLineData> baseLineDatas = null;

        public ArchitectureBaseLineSetting()
        {
            baseLineDatas = new List<BaseLineData>();
        }

        /// <summary>
        /// Number of lines of one kind, the bound for per-kind indexes in the indexer and
        /// Remove(type, index).
        /// </summary>
        public int get_Count(BaseLineType type)
        {
            int cnt = 0;
            foreach (BaseLineData data in baseLineDatas)
            {
                if (data.Type == type)
                {
                    cnt++;
                }
            }

            return cnt;
        }

        public int Count
        { get { return baseLineDatas.Count; } }

        /// <summary>
        /// Walks the list counting only lines of the given kind and returns the index-th one; an
        /// out-of-range or negative index gives null instead of throwing, unlike the plain int
        /// indexer.
        /// </summary>
        public BaseLineData this[BaseLineType type, int index]
        {
            get
            {
                int i = 0;
                foreach (BaseLineData data in baseLineDatas)
                {
                    if (data.Type == type)
                    {
                        if (i == index)
                        {
                            return (data);
                        }

                        i += 1;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Plain list index across both kinds, as returned by FindIndex; List throws when it is out
        /// of range.
        /// </summary>
        public BaseLineData this[int index]
        {
            get
            {
                BaseLineData data = baseLineDatas[index];
                return (data);
            }
        }

        /// <summary>
        /// Finds the line of the given kind nearest to point: each line is rebuilt from Point and
        /// Point + Vector, point is projected onto it with Line.ProjectXY, and the offset from that
        /// foot is measured in XY. The first candidate is always taken through the !rc test and
        /// later ones only when strictly closer, so ties keep the earlier line. Returns false and
        /// leaves the ref values unchanged when no line of that kind exists.
        /// </summary>
        private bool GetNear(Point point, BaseLineType type, ref string nearName, ref double nearLen, ref Point nearVec)
        {
            BaseLineData data;
            bool rc = false;
            Point p1 = Point.Empty, p2, dir;
            Point p, vec;
            double len;

            foreach (BaseLineData data2 in baseLineDatas)
            {
                data = data2;
                if (data.Type == type)
                {
                    p1 = data.Point;
                    dir = data.Vector;
                    p2 = data.Point + dir;

                    p = Line.ProjectXY(p1, p2, point);
                    vec = point - p;
                    len = vec.LengthXY();
                    if (!rc || len < nearLen)
                    {
                        nearName = data.Name;
                        nearLen = len;
                        nearVec = vec;
                        rc = true;
                    }
                }
            }

            return (rc);
        }

        public ArchitectureBaseLineSetting Clone()
        {
            ArchitectureBaseLineSetting setting = new ArchitectureBaseLineSetting();
            setting.Copy(this);
            return (setting);
        }

        /// <summary>
        /// Fills the list with new entries holding the source's values, so later edits to one
        /// setting don't show in the other; existing entries are dropped first.
        /// </summary>
        public void Copy(ArchitectureBaseLineSetting source)
        {
            baseLineDatas.Clear();
            BaseLineData data, src;
            foreach (BaseLineData data2 in source.baseLineDatas)
            {
                src = data2;
                data = new BaseLineData();
                data.Type = src.Type;
                data.Name = src.Name;
                data.Position = src.Position;
                data.Angle = src.Angle;
                baseLineDatas.Add(data);
            }
        }

        /// <summary>
        /// Compares entry by entry in list order with exact double equality, so the same lines in
        /// another order, or positions differing only by rounding, count as different.
        /// </summary>
        public bool IsEqual(ArchitectureBaseLineSetting source)
        {
            int src_cnt = source.baseLineDatas.Count;
            if (baseLineDatas.Count != src_cnt)
            {
                return (false);
            }

            int i;
            BaseLineData data, src;
            for (i = 0; i < baseLineDatas.Count; i++)
            {
                data = baseLineDatas[i];
                src = source.baseLineDatas[i];
                if (data.Type != src.Type || data.Name != src.Name ||
                    data.Position != src.Position || data.Angle != src.Angle)
                {
                    return (false);
                }
            }

            return (true);
        }

        /// <summary>
        /// Converts the two points to intercept and angle through CreateBaseLineData, which also
        /// rounds them.
        /// </summary>
        public void Add(BaseLineType type, string name, Point p1, Point p2)
        {
            BaseLineData data = CreateBaseLineData(type, name, p1, p2);
            baseLineDatas.Add(data);
        }

        /// <summary>
        /// Position and angle are rounded to six decimals, as CreateBaseLineData does.
        /// </summary>
        public void Add(BaseLineType type, string name, double position, double angle)
        {
            BaseLineData data = new BaseLineData();
            data.Type = type;
            data.Name = name;
            data.Position = Calc.Round(position, 6);
            data.Angle = Calc.Round(angle, 6);
            baseLineDatas.Add(data);
        }

        /// <summary>
        /// Stores the given object itself, without rounding or copying, so later changes to it show
        /// in this setting.
        /// </summary>
        public void Add(BaseLineData data)
        {
            baseLineDatas.Add(data);
        }

        public void Insert(int index, BaseLineType type, string name, double position, double angle)
        {
            BaseLineData data = new BaseLineData();
            data.Type = type;
            data.Name = name;
            data.Position = Calc.Round(position, 6);
            data.Angle = Calc.Round(angle, 6);
            Insert(index, data);
        }


        /// <summary>
        /// Inserts data before the index-th existing line of its own kind: the scan breaks there
        /// with add_index at that line's list position. If index is negative or at least the count
        /// of that kind, the loop runs out and the entry goes at the end. Example: in [X0, Y0, X1],
        /// an X line at kind index 1 passes X0 and Y0, breaks at X1 and is inserted at list
        /// position 2.
        /// </summary>
        public void Insert(int index, BaseLineData data)
        {
            int add_index = 0, cnt = 0;
            foreach (BaseLineData data2 in baseLineDatas)
            {
                if (data2.Type == data.Type)
                {
                    if (cnt == index)
                    {
                        break;
                    }
                    cnt += 1;
                }
                add_index += 1;
            }

            baseLineDatas.Insert(add_index, data);
        }

        /// <summary>
        /// Turns the line through p1 and p2 into intercept and angle: for a Y line, the Y value
        /// where it meets x = 0; for an X line, the X value where it meets y = 0. Example: a Y line
        /// through (2, 3) and (4, 5) has dir (2, 2), slope 1 and position 3 - 1 * 2 = 1. A line
        /// parallel to the intercept axis meets it nowhere, and position falls back to 0.
        /// </summary>
        public BaseLineData CreateBaseLineData(BaseLineType type, string name, Point p1, Point p2)
        {
            Point dir = p2 - p1;
            double position, angle;
            if (type == BaseLineType.Y)
            {
                if (!Calc.IsNearZero(dir.X))
                {
                    position = p1.Y - dir.Y / dir.X * p1.X;
                }
                else
                {
                    position = 0.0;
                }
                angle = Angle.ReviseHalf(dir.AngleXY());

            }
            else
            {
                if (!Calc.IsNearZero(dir.Y))
                {
                    position = p1.X - dir.X / dir.Y * p1.Y;
                }
                else
                {
                    position = 0.0;
                }
                angle = Angle.ReviseHalf(dir.AngleXY() + 90.0);
            }

            BaseLineData data = new BaseLineData();
            data.Type = type;
            data.Name = name;
            data.Position = Calc.Round(position, 6);
            data.Angle = Calc.Round(angle, 6);
            return (data);
        }

        /// <summary>
        /// Repeats the conversion of CreateBaseLineData, without its rounding, and removes every
        /// line of that kind whose position and angle are near the results by Calc.IsNearValue, so
        /// duplicates all go.
        /// </summary>
        public void Remove(BaseLineType type, Point p1, Point p2)
        {
            Point dir = p2 - p1;
            double position, angle;
            if (type == BaseLineType.Y)
            {
                if (!Calc.IsNearZero(dir.X))
                {
                    position = p1.Y - dir.Y / dir.X * p1.X;
                }
                else
                {
                    position = 0.0;
                }
                angle = Angle.ReviseHalf(dir.AngleXY());

            }
            else
            {
                if (!Calc.IsNearZero(dir.Y))
                {
                    position = p1.X - dir.X / dir.Y * p1.Y;
                }
                else
                {
                    position = 0.0;
                }
                angle = Angle.ReviseHalf(dir.AngleXY() + 90.0);
            }

            int i;
            for (i = 0; i < baseLineDatas.Count; i++)
            {
                if (baseLineDatas[i].Type == type &&
                    Calc.IsNearValue(baseLineDatas[i].Position, position) &&
                    Calc.IsNearValue(baseLineDatas[i].Angle, angle))
                {
                    baseLineDatas.RemoveAt(i);
                    // After RemoveAt the next entry slides into slot i; stepping i back makes the
                    // loop test it instead of skipping it.
                    i--;
                }
            }
        }

        /// <summary>
        /// Removes the index-th line of the given kind; an out-of-range index removes nothing. The
        /// break right after Remove is required, since continuing a foreach over a List after
        /// changing it throws InvalidOperationException.
        /// </summary>
        public void Remove(BaseLineType type, int index)
        {
            int cnt = 0;
            foreach (BaseLineData data in baseLineDatas)
            {
                if (data.Type == type)
                {
                    if (cnt == index)
                    {
                        baseLineDatas.Remove(data);
                        break;
                    }
                    cnt += 1;
                }
            }
        }

        /// <summary>
        /// Out-of-range list indexes are ignored instead of throwing.
        /// </summary>
        public void Remove(int index)
        {
            if (index >= 0 && index < baseLineDatas.Count)
            {
                baseLineDatas.RemoveAt(index);
            }
        }

        /// <summary>
        /// Removes only the first line with this name, of either kind; the break again ends the
        /// foreach before the changed list is enumerated.
        /// </summary>
        public void Remove(string name)
        {
            foreach (BaseLineData data in baseLineDatas)
            {
                if (name == data.Name)
                {
                    baseLineDatas.Remove(data);
                    break;
                }
            }
        }

        public void Clear()
        {
            baseLineDatas.Clear();
        }

        /// <summary>
        /// Stable selection sort in place: the first loop moves the X line with the smallest
        /// Position among slots i onward to slot i, ties keeping the earliest, and stops once no X
        /// line is left, so i then marks the first slot after all X lines. The second loop does the
        /// same for the remaining Y lines. Example: [Y5, X3, X1] becomes [X1, Y5, X3], then [X1,
        /// X3, Y5].
        /// </summary>
        public void Sort()
        {
            int i = 0, j, k = 0;
            bool found;
            double min_position = 0.0;

            for (i = 0; i < baseLineDatas.Count; i++)
            {
                found = false;
                for (j = i; j < baseLineDatas.Count; j++)
                {
                    if (baseLineDatas[j].Type == BaseLineType.X)
                    {
                        if (!found)
                        {
                            min_position = baseLineDatas[j].Position;
                            k = j;
                            found = true;
                        }
                        else if (min_position > baseLineDatas[j].Position)
                        {
                            min_position = baseLineDatas[j].Position;
                            k = j;
                        }
                    }
                }
                if (!found)
                {
                    break;
                }
                BaseLineData data = baseLineDatas[k];
                baseLineDatas.RemoveAt(k);
                baseLineDatas.Insert(i, data);
            }

            for (; i < baseLineDatas.Count; i++)
            {
                found = false;
                for (j = i; j < baseLineDatas.Count; j++)
                {
                    if (baseLineDatas[j].Type == BaseLineType.Y)
                    {
                        if (!found)
                        {
                            min_position = baseLineDatas[j].Position;
                            k = j;
                            found = true;
                        }
                        else if (min_position > baseLineDatas[j].Position)
                        {
                            min_position = baseLineDatas[j].Position;
                            k = j;
                        }
                    }
                }
                if (!found)
                {
                    break;
                }
                BaseLineData data = baseLineDatas[k];
                baseLineDatas.RemoveAt(k);
                baseLineDatas.Insert(i, data);
            }
        }

        /// <summary>
        /// Shifts every line by (x, y), keeping its angle: a Y line's intercept moves by y, and a
        /// tilted one also by -tan(Angle) * x, because sliding it sideways changes where it meets x
        /// = 0; an X line's moves by x plus tan(Angle) * y. Example: a Y line at Position 10 whose
        /// angle has tangent 1, offset by (2, 3), ends at 10 + 3 - 2 = 11.
        /// </summary>
        public void Offset(double x, double y)
        {
            double ang, xx, yy;
            foreach (var data in baseLineDatas)
            {
                if (data.Type == BaseLineType.Y)
                {
                    data.Position += y;
                    // A zero shift along the other axis or a zero angle skips the tangent term,
                    // which would add nothing.
                    if (x != (double)0.0)
                    {
                        ang = data.Angle;
                        if (ang != (double)0.0)
                        {
                            xx = System.Math.Tan(Angle.ToRadian(ang));
                            data.Position -= xx * x;
                        }
                    }
                }
                else
                {
                    data.Position += x;
                    if (y != (double)0.0)
                    {
                        ang = data.Angle;
                        if (ang != (double)0.0)
                        {
                            yy = System.Math.Tan(Angle.ToRadian(ang));
                            data.Position += yy * y;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// First line with the name, of either kind, or null.
        /// </summary>
        public BaseLineData Find(string name)
        {
            foreach (var data in baseLineDatas)
            {
                if (name == data.Name)
                {
                    return (data);
                }
            }

            return (null);
        }

        /// <summary>
        /// Gives the plain list index usable with this[int] and Remove(int), not a per-kind index;
        /// -1 when no line has the name.
        /// </summary>
        public int FindIndex(string name)
        {
            int i;

            for (i = 0; i < baseLineDatas.Count; i++)
            {
                if (name == baseLineDatas[i].Name)
                {
                    return (i);
                }
            }

            return (-1);
        }

        public bool Contains(string name)
        {
            foreach (var data in baseLineDatas)
            {
                if (name == data.Name)
                {
                    return (true);
                }
            }

            return (false);
        }

        /// <summary>
        /// Only joins the two strings, e.g. "X" and "1" give "X1"; the result is not checked
        /// against names already in the list.
        /// </summary>
        public string GetNewName(string name, string startNo)
        {
            string newname = name + startNo;
            return (newname);
        }

        /// <summary>
        /// Labels a point's X position as nearest X line name, sign and distance rounded to whole
        /// units; the sign follows the X part of the offset from the line. Example: with line X1 at
        /// Position 1000 and Angle 0, the point (1250, 300) projects to (1000, 300), giving offset
        /// (250, 0) and "X1+250". With no X lines only the rounded X coordinate is returned.
        /// </summary>
        public string GetXPositionText(Point point)
        {
            string ptext;
            double nearLen = 0.0;
            string nearName = null;
            Point nearVec = Point.Empty;
            if (GetNear(point, BaseLineType.X, ref nearName, ref nearLen, ref nearVec))
            {
                if (nearVec.X < 0.0)
                {
                    ptext = string.Format("{0}-{1}", nearName, Calc.Round(nearLen, 0));
                }
                else
                {
                    ptext = string.Format("{0}+{1}", nearName, Calc.Round(nearLen, 0));
                }
            }
            else
            {
                ptext = string.Format("{0}", Calc.Round(point.X, 0));
            }
            return (ptext);
        }

        /// <summary>
        /// Same scheme for Y lines, with the sign taken from the Y part of the offset; e.g. a point
        /// 40 below a horizontal line Y2 reads "Y2-40".
        /// </summary>
        public string GetYPositionText(Point point)
        {
            string ptext;
            double nearLen = 0.0;
            string nearName = null;
            Point nearVec = Point.Empty;
            if (GetNear(point, BaseLineType.Y, ref nearName, ref nearLen, ref nearVec))
            {
                if (nearVec.Y < 0.0)
                {
                    ptext = string.Format("{0}-{1}", nearName, Calc.Round(nearLen, 0));
                }
                else
                {
                    ptext = string.Format("{0}+{1}", nearName, Calc.Round(nearLen, 0));
                }
            }
            else
            {
                ptext = string.Format("{0}", Calc.Round(point.Y, 0));
            }
            return (ptext);
        }

        /// <summary>
        /// Returns where the X line named nameX crosses the Y line named nameY, each rebuilt from
        /// Point and Point + Vector; names are matched only within their own kind. Point.Empty
        /// comes back when either name is not found or GetCrossPoint returns false.
        /// </summary>
        public Point GetPoint(string nameX, string nameY)
        {
            Point px1, px2, vecX;
            Point py1, py2, vecY;
            Line lineX = new Line();
            Line lineY = new Line();
            Line resLine = new Line();
            foreach (var data in baseLineDatas)
            {
                if (data.Type == BaseLineType.X)
                {
                    if (data.Name == nameX && lineX.IsEmpty)
                    {
                        px1 = data.Point;
                        lineX.S = px1;
                        vecX = data.Vector;
                        px2 = data.Point + vecX;
                        lineX.E = px2;
                    }
                }
                else
                {
                    if (data.Name == nameY && lineY.IsEmpty)
                    {
                        py1 = data.Point;
                        lineY.S = py1;
                        vecY = data.Vector;
                        py2 = data.Point + vecY;
                        lineY.E = py2;
                    }
                }
            }

            if (!lineX.IsEmpty && !lineY.IsEmpty)
            {
                if (lineX.GetCrossPoint(lineY, ref resLine))
                {
                    return (resLine.S);
                }
            }

            return (Point.Empty);
        }

        /// <summary>
        /// Yields the BaseLineData entries in list order with both kinds mixed; the list must not
        /// change while it is being enumerated.
        /// </summary>
        public virtual IEnumerator GetEnumerator()
        {
            return ((IEnumerator)baseLineDatas.GetEnumerator());
        }

        /// <summary>
        /// Replaces the list with entries read from key + "Count" and key + i + "." + field, e.g.
        /// key "BL" reads "BLCount", then "BL0.Type", "BL0.Name" and so on; cnt starts at 0. Values
        /// are kept as stored, without the six-decimal rounding of Add.
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            baseLineDatas.Clear();
            BaseLineData data;
            string key1;
            int i;
            int cnt = 0;
            reader.ReadInt32(key + "Count", ref cnt);

            for (i = 0; i < cnt; i++)
            {
                key1 = key + i + ".";
                data = new BaseLineData();
                reader.ReadEnum<BaseLineType>(key1 + "Type", ref data.Type);
                reader.ReadString(key1 + "Name", ref data.Name);
                reader.ReadDouble(key1 + "Position", ref data.Position);
                reader.ReadDouble(key1 + "Angle", ref data.Angle);
                baseLineDatas.Add(data);
            }
        }

        /// <summary>
        /// Writes the key layout Read expects, in list order, so writing and then reading keeps
        /// both the order and the per-kind indexes.
        /// </summary>
        public void Write(DictionaryWriter writer, string key)
        {
            int i;
            BaseLineData data;
            string key1;
            writer.WriteInt32(key + "Count", baseLineDatas.Count);
            for (i = 0; i < baseLineDatas.Count; i++)
            {
                key1 = key + i + ".";
                data = baseLineDatas[i];
                BaseLineType type = data.Type;
                writer.WriteEnum<BaseLineType>(key1 + "Type", type);
                string name = data.Name;
                writer.WriteString(key1 + "Name", name);
                double position = data.Position;
                writer.WriteDouble(key1 + "Position", position);
                double angle = data.Angle;
                writer.WriteDouble(key1 + "Angle", angle);
            }
        }
    };// ArchitectureBaseLineSetting
}
