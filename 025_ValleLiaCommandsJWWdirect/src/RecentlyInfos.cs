using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.JWWdirect
{
    /// <summary>
    /// The import settings last used for one JWW file: whether the scale was given, the scale and the
    /// origin. One CSV line each in RecentlyImportedJWW.CSV: the quoted file name, then CheckScale
    /// (0/1), Scale and the origin's X, Y, Z.
    /// </summary>
    public class RecentlyInfo
    {
        public string Name;
        public bool CheckScale;
        public double Scale;
        public Point Origin;

        public string ToCSV()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return String.Format(c, "\"{0}\",{1},{2},{3},{4},{5}", (Name ?? "").Replace("\"", "\"\""),
                CheckScale ? 1 : 0, Scale.ToString("R", c), Origin.X.ToString("R", c), Origin.Y.ToString("R", c), Origin.Z.ToString("R", c));
        }

        /// <summary>Reads a line ToCSV wrote; null when the line is not one.</summary>
        public static RecentlyInfo FromCSV(string line)
        {
            if (String.IsNullOrEmpty(line) || line[0] != '"')
                return null;
            StringBuilder name = new StringBuilder();
            int i = 1;
            for (; i < line.Length; ++i)
            {
                if (line[i] == '"')
                {
                    if (i + 1 < line.Length && line[i + 1] == '"')
                    {
                        name.Append('"');
                        ++i;
                        continue;
                    }
                    break;
                }
                name.Append(line[i]);
            }
            string[] values = line.Substring(System.Math.Min(line.Length, i + 1)).TrimStart(',').Split(',');
            double scale, x, y, z;
            CultureInfo c = CultureInfo.InvariantCulture;
            if (values.Length < 5 || !Double.TryParse(values[1], NumberStyles.Float, c, out scale) ||
                !Double.TryParse(values[2], NumberStyles.Float, c, out x) || !Double.TryParse(values[3], NumberStyles.Float, c, out y) ||
                !Double.TryParse(values[4], NumberStyles.Float, c, out z))
                return null;
            RecentlyInfo info = new RecentlyInfo();
            info.Name = name.ToString();
            info.CheckScale = values[0] == "1";
            info.Scale = scale;
            info.Origin = new Point(x, y, z);
            return info;
        }
    }

    /// <summary>The recent import settings, oldest first, one entry a file name (compared without case).</summary>
    public class RecentlyInfos : IEnumerable<RecentlyInfo>
    {
        private readonly List<RecentlyInfo> items = new List<RecentlyInfo>();

        public int Count
        {
            get { return items.Count; }
        }

        public void Add(RecentlyInfo info)
        {
            items.Add(info);
        }

        /// <summary>Adds the entry of a CSV line; a line that is no entry is skipped.</summary>
        public void Add(string csvLine)
        {
            RecentlyInfo info = RecentlyInfo.FromCSV(csvLine);
            if (info != null)
                items.Add(info);
        }

        /// <summary>The latest entry of the file, or null.</summary>
        public RecentlyInfo Find(string name)
        {
            return items.FindLast(i => String.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Removes every entry of the file.</summary>
        public void Remove(string name)
        {
            items.RemoveAll(i => String.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        public IEnumerator<RecentlyInfo> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
