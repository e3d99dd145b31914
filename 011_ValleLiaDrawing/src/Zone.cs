/*
 * Keeps building zones grouped by category name: each Zone carries an ID, a name, a sort key and a
 * box-shaped Range, each ZoneCategory is a list of zones sharing one category name, and Zones is
 * the list of categories. Zones.AddZone files a zone under the category named by its CategoryName
 * field, creating that category on first use, so the field and the holding list must agree.
 * SetZoneCategory keeps them in step by removing, renaming and re-adding. Range gives tolerant
 * containment and overlap tests against points and segments.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Drawing
{
    public class Zone : IComparable
    {
        /// <summary>
        /// An axis-aligned box from Min to Max, grown point by point with Reset followed by
        /// Include.
        /// </summary>
        public struct Range
        {
            public Math.Point Min;
            public Math.Point Max;

            /// <summary>
            /// A box whose Z extent is nearly zero counts as flat, and the Z tests below then
            /// accept any height.
            /// </summary>
            public bool IsNoneZ => Math.Calc.IsNearValue(Min.Z, Max.Z);

            public void Reset(Math.Point point)
            {
                Min = point;
                Max = point;
            }

            public void Include(Math.Point point)
            {
                Min.Minimize(point);
                Max.Maximize(point);
            }

            public void Move(Math.Point vector)
            {
                Min += vector;
                Max += vector;
            }

            public bool Contains(Math.Point p)
            {
                return ContainsXY(p) && ContainsZ(p);
            }

            /// <summary>
            /// Borders are widened by 0.001 on each side: with Min.X 0 and Max.X 10, X 10.0005
            /// passes and X 10.002 fails.
            /// </summary>
            public bool ContainsXY(Math.Point p)
            {
                double tolerance = 1 / 1000.0;
                if (p.X < Min.X - tolerance || p.X > Max.X + tolerance)
                {
                    return false;
                }
                if (p.Y < Min.Y - tolerance || p.Y > Max.Y + tolerance)
                {
                    return false;
                }
                return true;
            }

            public bool ContainsZ(Math.Point p)
            {
                var tolerance = 1 / 1000.0;
                if (IsNoneZ) return true;
                if (p.Z < Min.Z - tolerance || p.Z > Max.Z + tolerance)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Rejects only when both ends of the segment lie beyond the same face of the box, so
            /// it tests the segment's own bounding box against this one. For a box 0..10 in X and
            /// Y, a segment from (-5,5) to (15,5) passes, while one from (12,0) to (15,20) fails on
            /// X.
            /// </summary>
            public bool Intersects(Math.Point diagonalS, Math.Point diagonalE)
            {
                var tolerance = 1 / 1000.0;
                if (diagonalS.X < Min.X - tolerance && diagonalE.X < Min.X - tolerance ||
                    diagonalS.X > Max.X + tolerance && diagonalE.X > Max.X + tolerance ||
                    diagonalS.Y < Min.Y - tolerance && diagonalE.Y < Min.Y - tolerance ||
                    diagonalS.Y > Max.Y + tolerance && diagonalE.Y > Max.Y + tolerance)
                {
                    return false;
                }
                // Z is checked only for boxes with real height, matching ContainsZ.
                if (!IsNoneZ &&
                     (diagonalS.Z < Min.Z - tolerance && diagonalE.Z < Min.Z - tolerance ||
                    diagonalS.Z > Max.Z + tolerance && diagonalE.Z > Max.Z + tolerance))
                {
                    return false;
                }
                return true;
            }
        }

        public uint ID;
        public uint ExternalID;
        public string CategoryName;
        public string ZoneName;
        public int SortID;
        public Range SimpleRange;
        // 部屋面積
        public double AreaSize;
        // 仕上情報(下階床名)
        public string BaseFloorName;
        public bool CeilingSpace;

        /// <summary>
        /// SortID -1 marks a zone with no sort position; such zones compare equal to each other and
        /// before any zone with a non-negative SortID.
        /// </summary>
        public Zone()
        {
            SortID = -1;
        }

        public bool IsRoom()
        {
            return Tools.ZoneCategory.IsRoomCategoryName(CategoryName);
        }

        public bool IsBoardTerritory()
        {
            return Tools.ZoneCategory.IsBoardTerritoryCategoryName(CategoryName);
        }

        public void Copy(Zone source)
        {
            ID = source.ID;
            ExternalID = source.ExternalID;
            CategoryName = source.CategoryName;
            ZoneName = source.ZoneName;
            SortID = source.SortID;
            SimpleRange = source.SimpleRange;
            AreaSize = source.AreaSize;
            BaseFloorName = source.BaseFloorName;
        }

        /// <summary>
        /// Orders by SortID. The exact type check means a subclass instance or any other object
        /// yields -1, and a null argument throws when GetType is called.
        /// </summary>
        public virtual int CompareTo(Object obj)
        {
            if (obj.GetType() == typeof(Zone))
            {
                Zone z = (Zone)obj;
                return SortID.CompareTo(z.SortID);
            }
            return -1;
        }
    }

    [System.Reflection.DefaultMember("Item")]
    public class ZoneCategory : List<Zone>, IComparable
    {
        public string CategoryName;
        public int SortID;

        public ZoneCategory(string name)
        {
            CategoryName = name;
            SortID = -1;
        }

        public bool IsRoomCategory()
        {
            return Tools.ZoneCategory.IsRoomCategoryName(CategoryName);
        }

        public bool IsBoardTerritoryCategory()
        {
            return Tools.ZoneCategory.IsBoardTerritoryCategoryName(CategoryName);
        }

        /// <summary>
        /// Linear scan by ID that returns the first match, or -1 when the ID is absent or the list
        /// is empty.
        /// </summary>
        public int IndexOf(uint id)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (this[i].ID == id)
                {
                    return i;
                }
            }
            return -1;
        }

        public bool Contains(uint id)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (this[i].ID == id)
                {
                    return true;
                }
            }
            return false;
        }

        public virtual int CompareTo(Object obj)
        {
            if (obj.GetType() == typeof(ZoneCategory))
            {
                ZoneCategory z = (ZoneCategory)obj;
                return SortID.CompareTo(z.SortID);
            }
            return -1;
        }
    }

    public class Zones : List<ZoneCategory>
    {
        /// <summary>
        /// Looks up the category first, then returns the first zone in it with the given name; null
        /// if either lookup fails.
        /// </summary>
        public Zone this[string zoneName, string categoryName] { get { ZoneCategory cats = this[categoryName]; if (cats != null) { foreach (Zone z in cats) { if (z.ZoneName == zoneName) { return z; } } } return null; } }

        /// <summary>
        /// Returns the first category with this name, or null, so callers such as AddZone depend on
        /// names being unique.
        /// </summary>
        public ZoneCategory this[string name]
        {
            get
            {
                foreach (ZoneCategory cat in this)
                {
                    if (cat.CategoryName == name)
                    {
                        return cat;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// A new category is appended at the end of the list, so category order follows first use
        /// unless the list is sorted later.
        /// </summary>
        public void AddZone(Zone zone)
        {
            if (!Contains(zone.CategoryName))
            {
                Add(new ZoneCategory(zone.CategoryName));
            }
            this[zone.CategoryName].Add(zone);
        }

        public bool Contains(string categoryName)
        {
            foreach (ZoneCategory cat in this)
            {
                if (cat.CategoryName == categoryName)
                {
                    return true;
                }
            }
            return false;
        }

        public int IndexOf(string categoryName)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (this[i].CategoryName == categoryName)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Removes only the first zone with this ID, searching categories in list order. An emptied
        /// category stays in the list.
        /// </summary>
        public bool RemoveZone(uint id)
        {
            int index;
            ZoneCategory cat;
            foreach (ZoneCategory cats in this)
            {
                index = cats.IndexOf(id);
                if (index >= 0)
                {
                    cat = cats;
                    cat.RemoveAt(index);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the fixed name of the room category; returns null until some zone has been added
        /// with that category name.
        /// </summary>
        public ZoneCategory GetRoomCategory()
        {
            return this["___ROOM___"];
        }

        public ZoneCategory GetBoardTerritoryCategory()
        {
            return this["___BOARDTERRITORY___"];
        }

        public Zone FindZone(uint id)
        {
            int index;
            ZoneCategory cat;
            foreach (ZoneCategory cats in this)
            {
                index = cats.IndexOf(id);
                if (index >= 0)
                {
                    cat = cats;
                    return cat[index];
                }
            }
            return null;
        }

        /// <summary>
        /// The order matters: the zone is taken out of its old list while CategoryName still names
        /// it, then renamed, and AddZone uses the new name to choose or create its new list.
        /// Returns false, changing nothing, for an unknown ID or an unchanged category.
        /// </summary>
        public bool SetZoneCategory(uint id, string category)
        {
            Zone zone = FindZone(id);
            if (zone == null || zone.CategoryName == category)
            {
                return false;
            }
            RemoveZone(id);
            zone.CategoryName = category;
            AddZone(zone);
            return true;
        }
    }
}
