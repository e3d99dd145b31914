/*
 * Keeps floor-and-room key pairs either as an ordered list, which may hold repeats, or as a set,
 * which drops them. String-pair shortcuts wrap the two names in a FloorAndRoomKeyPair before
 * adding, finding or removing. Both types compare by content. Both reach the same sort order: the
 * set copies itself into a list, and the list sorts with FloorAndRoomKeyPairSorter, which ranks
 * floors by height and rooms by zone category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace ValleLia.Tools
{
    /// <summary>
    /// Names the inherited integer indexer as the type's default member for reflection.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class FloorAndRoomList : List<FloorAndRoomKeyPair>
    {
        public FloorAndRoomList(FloorAndRoomKeyPair[] sourceArray) : base(sourceArray)
        {
        }

        public FloorAndRoomList() : base()
        {
        }

        /// <summary>
        /// Builds a new list with the same items in the same order, so adding to or removing from
        /// the copy leaves this list's membership unchanged.
        /// </summary>
        public FloorAndRoomList Clone()
        {
            FloorAndRoomList output = new FloorAndRoomList();
            output.AddRange(this);
            return output;
        }

        /// <summary>
        /// Whether a stored pair matches depends on how FloorAndRoomKeyPair defines equality.
        /// </summary>
        public bool Contains(string floor, string room)
        {
            return Contains(new FloorAndRoomKeyPair(floor, room));
        }

        public void Add(string floor, string room)
        {
            Add(new FloorAndRoomKeyPair(floor, room));
        }

        public void Remove(string floor, string room)
        {
            // List.Remove drops only the first matching pair, so any later repeat stays in the
            // list.
            Remove(new FloorAndRoomKeyPair(floor, room));
        }
        /// <summary>
        /// Order matters: lists holding the same pairs in different positions, such as [A,B] and
        /// [B,A], are unequal. Two nulls or the same instance give true, and one null gives false.
        /// </summary>
        public static bool Equals(FloorAndRoomList obj1, FloorAndRoomList obj2)
        {
            // If both are null, or both are same instance, return true.
            if (object.ReferenceEquals(obj1, obj2))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((obj1 != null)
                        && (obj2 != null)))
            {
                // Return true if the fields match:
                if (!obj1.Count.Equals(obj2.Count))
                {
                    return false;
                }
                // The counts already match, so indexing obj2 with n stays in range.
                int n = 0;
                while ((n
                            < obj1.Count))
                {
                    if (!obj1[n].Equals(obj2[n]))
                    {
                        return false;
                    }
                    n = (n + 1);
                }
                return true;
            }
            return false;
        }

        public bool Equals(FloorAndRoomList items)
        {
            return ValleLia.Tools.FloorAndRoomList.Equals(this, items);
        }

        /// <summary>
        /// ソート
        /// </summary>
        /// <param name="zoneCategory">分類順</param>
        public void Sort(ValleLia.Tools.FloorHeightSetting floorHeightSetting, ValleLia.Tools.ZoneCategory zoneCategory)
        {
            // Sorts in place. List.Sort is not stable, so pairs the comparer reports as equal may
            // change their relative order.
            Sort(new FloorAndRoomKeyPairSorter(floorHeightSetting, zoneCategory));
        }
    }

    /// <summary>
    /// Adding a pair that is already present is ignored, so Count is the number of distinct pairs.
    /// </summary>
    public class FloorAndRoomCollection : System.Collections.Generic.HashSet<FloorAndRoomKeyPair>
    {
        public FloorAndRoomCollection Clone()
        {
            FloorAndRoomCollection output = new FloorAndRoomCollection();
            // Uses the Add(FloorAndRoomCollection) overload below to copy every member of this set
            // into the new one.
            output.Add(this);
            return output;
        }

        public bool Contains(string floor, string room)
        {
            return Contains(new FloorAndRoomKeyPair(floor, room));
        }

        public void Add(FloorAndRoomCollection collection)
        {
            foreach (FloorAndRoomKeyPair key in collection)
            {
                this.Add(key);
            }
        }

        public void Add(FloorAndRoomList list)
        {
            foreach (FloorAndRoomKeyPair key in list)
            {
                this.Add(key);
            }
        }

        /// <summary>
        /// A null array throws on reading Length, and repeats within the array collapse to one
        /// member.
        /// </summary>
        public void Add(FloorAndRoomKeyPair[] ar)
        {
            int n = 0;
            while ((n < ar.Length))
            {
                this.Add(ar[n]);
                n = (n + 1);
            }
        }

        public void Add(string floor, string room)
        {
            this.Add(new FloorAndRoomKeyPair(floor, room));
        }

        public void Remove(string floor, string room)
        {
            Remove(new FloorAndRoomKeyPair(floor, room));
        }
        /// <summary>
        /// Order does not matter. Neither set holds duplicates, so equal counts plus every member
        /// of obj2 being in obj1 means both hold the same pairs. For example, {A,B} equals {B,A},
        /// while {A,B} against {A,C} fails at C.
        /// </summary>
        public static bool Equals(FloorAndRoomCollection obj1, FloorAndRoomCollection obj2)
        {
            // If both are null, or both are same instance, return true.
            if (object.ReferenceEquals(obj1, obj2))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((obj1 != null)
                        && (obj2 != null)))
            {
                // Return true if the fields match:
                if (!obj1.Count.Equals(obj2.Count))
                {
                    return false;
                }
                foreach (FloorAndRoomKeyPair item in obj2)
                {
                    if (!obj1.Contains(item))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        public bool Equals(FloorAndRoomCollection items)
        {
            return ValleLia.Tools.FloorAndRoomCollection.Equals(this, items);
        }

        /// <summary>
        /// ソートしたものをを取得
        /// </summary>
        /// <param name="zoneCategory">分類順</param>
        public FloorAndRoomKeyPair[] GetSortedArray(ValleLia.Tools.FloorHeightSetting floorHeightSetting, ValleLia.Tools.ZoneCategory zoneCategory)
        {
            // The set keeps no order, so each call copies it into a list, sorts the copy and
            // returns a fresh array, leaving the set unchanged.
            FloorAndRoomList work = new FloorAndRoomList();
            work.AddRange(this);
            work.Sort(floorHeightSetting, zoneCategory);
            ValleLia.Tools.FloorAndRoomKeyPair[] output = work.ToArray();
            GC.KeepAlive(this);
            return output;
        }
    }
    /// <summary>
    /// Orders pairs on one floor by zone category, then by room name. Orders pairs on different
    /// floors by floor height, then by floor name.
    /// </summary>
    public class FloorAndRoomKeyPairSorter : IComparer<FloorAndRoomKeyPair>
    {
        public ValleLia.Tools.FloorHeightSetting floorHeightSetting;
        public ValleLia.Tools.ZoneCategory zoneCategory;

        public FloorAndRoomKeyPairSorter(
                    ValleLia.Tools.FloorHeightSetting floorHeightSetting,
                    ValleLia.Tools.ZoneCategory zoneCategory)
        {
            this.floorHeightSetting = floorHeightSetting;
            this.zoneCategory = zoneCategory;
        }

        public virtual int Compare(ValleLia.Tools.FloorAndRoomKeyPair x, ValleLia.Tools.FloorAndRoomKeyPair y)
        {
            if ((x.Floor == y.Floor))
            {
                if (x.Room == y.Room)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                // 分類順
                int xi = this.zoneCategory.IndexOf(x.Room);
                int yi = this.zoneCategory.IndexOf(y.Room);
                if ((xi > yi))
                {
                    GC.KeepAlive(this);
                    return 1;
                }
                if ((xi < yi))
                {
                    return -1;
                }
                int res = x.Room.CompareTo(y.Room);
                GC.KeepAlive(this);
                return res;
            }
            // 階の高さ順
            int xh = floorHeightSetting.Find(x.Floor);
            int yh = floorHeightSetting.Find(y.Floor);
            if ((xh >= 0))
            {
                if ((yh >= 0))
                {
                    if (xh > yh)
                    {
                        GC.KeepAlive(this);
                        return 1;
                    }
                    if ((xh < yh))
                    {
                        return -1;
                    }
                }
                else
                {
                    return -1;
                }
            }
            else if ((yh >= 0))
            {
                return 1;
            }
            int res2 = x.Floor.CompareTo(y.Floor);
            GC.KeepAlive(this);
            return res2;
        }
    }
}
