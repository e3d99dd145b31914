/*
 * Keeps an ordered list of CoverArea entries and applies geometry and storage operations to all of
 * them. Entries can be appended, inserted in order along a direction vector, found by point, and
 * moved, rotated, scaled, mirrored or projected onto a line in place. Copy and Clone build new
 * CoverArea objects for each entry, so later point changes in one list do not reach the other.
 * Read and Write store the entries under numbered keys plus a count.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.FacilityItems
{
    [Serializable]
    public class CoverAreaList
    {
        // メンバー変数
        private List<CoverArea> covers; // 防火区画情報

        // コンストラクタ
        public CoverAreaList()
        {
            covers = new List<CoverArea>(); // リストの初期化
        }

        // プロパティ
        public List<CoverArea> Covers => covers;

        // インデクサー
        public CoverArea this[int index]
        {
            // An out-of-range index returns null instead of throwing.
            get
            {
                if (covers != null && index >= 0 && index < covers.Count)
                {
                    return covers[index];
                }
                return null; // 存在しない場合はnullを返す
            }
        }

        // 防火情報の数を取得するプロパティ
        public int Count => covers?.Count ?? 0;

        // メソッド
        public void Add(CoverAreaList coverList)
        {
            // A null argument is ignored. Copying through a temporary list adds new CoverArea
            // objects rather than the argument's own entries.
            if (coverList != null)
            {
                if (covers == null)
                {
                    covers = new List<CoverArea>();
                }
                CoverAreaList coverData = new CoverAreaList();
                coverData.Copy(coverList);
                covers.AddRange(coverData.covers);
            }
        }

        public void Add(CoverArea cover)
        {
            if (covers == null)
                covers = new List<CoverArea>();
            covers.Add(cover);
        }

        /// <summary>
        /// Walks the entries in order and inserts cover before the first one for which
        /// vector.ComponentsOfVector(new point minus entry point) is negative. If no entry
        /// qualifies, or the list is empty, cover is appended at the end.
        /// </summary>
        public void Add(Math.Point vector, CoverArea cover)
        {
            if (covers != null && covers.Count > 0)
            {
                for (int i = 0; i < covers.Count; ++i)
                {
                    Math.Point point = covers[i].point;
                    Math.Point vector1 = cover.point - point;
                    if (vector.ComponentsOfVector(vector1) < 0.0)
                    {
                        Insert(i, cover);
                        return;
                    }
                }
            }
            Add(cover);
        }

        /// <summary>
        /// An index outside 0..Count-1 is ignored without an error. Index == Count is ignored too,
        /// so this method never appends.
        /// </summary>
        public void Insert(int index, CoverArea cover)
        {
            if (index >= 0 && index < Count)
            {
                covers.Insert(index, cover);
            }
        }

        /// <summary>
        /// An index that is out of range, or an empty list, leaves the list unchanged.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (Count > 0)
            {
                if (index >= 0 && index < Count)
                {
                    covers.RemoveAt(index);
                }
            }
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public bool Contains(CoverArea cover)
        {
            // List.Contains uses Equals, which CoverArea does not override here. The match is
            // therefore by reference, not by IsEqual.
            return Count == 0 ? false : covers.Contains(cover);
        }

        /// <summary>
        /// Points are returned in list order. The array is empty when there are no entries.
        /// </summary>
        public Math.PointArray GetPoints()
        {
            Math.PointArray pointArray = new Math.PointArray();
            if (covers == null || covers.Count == 0)
                return pointArray;
            for (int i = 0; i < covers.Count; ++i)
            {
                pointArray.Add(covers[i].point);
            }
            return pointArray;
        }

        /// <summary>
        /// Returns the index of the first entry whose point IsNear the argument, or -1 when none
        /// matches or the list is empty.
        /// </summary>
        public int GetIndex(Math.Point point)
        {
            if (covers == null || covers.Count == 0)
                return -1;
            for (int index = 0; index < covers.Count; ++index)
            {
                if (covers[index].IsEqual(point))
                    return index;
            }
            return -1;
        }

        /// <summary>
        /// For each entry, takes the line from its point to point plus Point.ZVector and crosses it
        /// with the given line. On success the point becomes result.S; an entry with no crossing
        /// keeps its point.
        /// </summary>
        public void Tilt(Math.Line line)
        {
            if (covers == null)
                return;
            foreach (CoverArea cover in covers)
            {
                Math.Point zvector = Math.Point.ZVector;
                Math.Point e = cover.point + zvector;
                Math.Line result = new Math.Line();
                if (Math.Line.GetCrossPoint(cover.point, e, line.S, line.E, ref result))
                {
                    Math.Point s = result.S;
                    cover.point = s;
                }
            }
        }

        public void AdjustHeight(double height)
        {
        }

        /// <summary>
        /// Point.Reverse runs on a local copy that is then assigned back, so the update holds
        /// whether Point is a value type or a reference type.
        /// </summary>
        public void Reverse(bool x, bool y, bool z)
        {
            if (covers == null)
                return;
            foreach (CoverArea cover in covers)
            {
                Math.Point point = cover.point;
                point.Reverse(x, y, z);
                Math.Point pnt = point;
                cover.point = pnt;
            }
        }

        /// <summary>
        /// Flips each entry's mode and then reverses the list order, so the entries run the other
        /// way.
        /// </summary>
        public void Reverse()
        {
            if (covers != null)
            {
                foreach (CoverArea cover in covers)
                    cover.Reverse();
                covers.Reverse();
            }
        }

        public void Clear()
        {
            if (covers != null)
                covers.Clear();
        }

        /// <summary>
        /// Existing entries are discarded first. Each source entry becomes a new CoverArea that
        /// still shares its PartsID.
        /// </summary>
        public void Copy(CoverAreaList coverAreaList)
        {
            if (covers == null)
                covers = new List<CoverArea>();
            else
                covers.Clear();

            if (covers != null && coverAreaList != null)
            {
                List<CoverArea> allCovers = coverAreaList.covers;
                if (allCovers != null && allCovers.Count > 0)
                {
                    foreach (CoverArea cover in coverAreaList.covers)
                    {
                        Math.Point point = cover.point;
                        CoverArea.CoverAreaType type = cover.type;
                        VecterMode mode = cover.mode;
                        Tools.PartsID partsID = cover.partsID;
                        double length = cover.length;
                        covers.Add(new CoverArea(point, length, partsID, mode, type));
                    }
                }
            }
        }

        public CoverAreaList Clone()
        {
            CoverAreaList coverAreaList = new CoverAreaList();
            coverAreaList.Copy(this);
            return coverAreaList;
        }

        /// <summary>
        /// Replaces the whole list. With key "L.", the count comes from "L.Count" and entry 0 is
        /// read under "L.Cover.0.".
        /// </summary>
        public void Read(Tools.DictionaryReader reader, string key)
        {
            covers = new List<CoverArea>();
            int init = 0;
            reader.ReadInt32(key + "Count", ref init);
            for (int index = 0; index < init; ++index)
            {
                CoverArea coverArea = new CoverArea();
                coverArea.Read(reader, key + "Cover." + index + ".");
                covers.Add(coverArea);
            }
        }

        /// <summary>
        /// The count is written after the entries and equals the number written, or 0 when the list
        /// is null.
        /// </summary>
        public void Write(Tools.DictionaryWriter writer, string key)
        {
            int val = 0;
            List<CoverArea> allCovers = covers;
            if (allCovers != null)
            {
                foreach (CoverArea cover in allCovers)
                    cover.Write(writer, key + "Cover." + val++ + ".");
            }
            writer.WriteInt32(key + "Count", val);
        }
        /// <summary>
        /// Adds vector to every point. Lengths and modes are left unchanged.
        /// </summary>
        public void Move(Math.Point vector)
        {
            if (covers != null)
            {
                foreach (CoverArea cover in covers)
                {
                    Math.Point e = cover.point + vector;
                    cover.point = e;
                }
            }
        }

        /// <summary>
        /// Each point is transformed by point * mat. Modes and lengths are not touched.
        /// </summary>
        public void Rotate(Math.Matrix mat)
        {
            if (covers != null)
            {
                foreach (CoverArea cover in covers)
                {
                    Math.Point e = cover.point * mat;
                    cover.point = e;
                }
            }
        }

        /// <summary>
        /// Multiplies every point by scale, but the length fields are not scaled.
        /// </summary>
        public void Scale(double scale)
        {
            if (covers != null)
            {
                foreach (CoverArea cover in covers)
                {
                    Math.Point e = cover.point * scale;
                    cover.point = e;
                }
            }
        }
    }
}
