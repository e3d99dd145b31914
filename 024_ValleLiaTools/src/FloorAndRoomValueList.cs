/*
 * Maps a list of floor-and-room entries onto the rows of a data grid, and looks up values by row,
 * by floor/room key or by column title. Each entry takes one row per equipment item, or one row
 * when it has none. The last entry of each run of equal Group values is followed by one extra
 * aggregate row. TotalCount, GetDataGridRowIndex and RowIndexToValueIndex all apply this rule, so
 * their results only agree while the list stays unchanged between calls. Sort orders entries by
 * the grid's keys, and GetAggregateValue computes the text of a group's aggregate row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace ValleLia.Tools
{
    public class FloorAndRoomValueList : List<FloorAndRoomValue>
    {
        /// <summary>
        /// Counts grid rows using the shared layout rule. Example: A (group g1, 2 equipment), B
        /// (g1, 0), C (g2, 3) give 2 + (1 + 1) + (3 + 1) = 8 rows, because B and C each end a
        /// group.
        /// </summary>
        public int TotalCount
        {
            get
            {
                int totalCount = 0;

                for (int i = 0; i < this.Count; i++)
                {
                    var itemCount = this[i].EquipmentCount > 0 ? this[i].EquipmentCount : 1;
                    totalCount += itemCount;

                    // A group ends where the next entry has a different Group or where the list
                    // ends, and that entry gets one aggregate row. Groups are only detected
                    // between neighbours, so a group split up by other entries gets more than one
                    // aggregate row.
                    if ((i < this.Count - 1 && this[i].Group != this[i + 1].Group) ||
                        i == this.Count - 1)
                    {
                        totalCount++;
                    }
                }
                return totalCount;
            }
        }

        /// <summary>
        /// Searches the list in order by key pair and returns the first match, or null when there
        /// is none.
        /// </summary>
        public FloorAndRoomValue this[FloorAndRoomKeyPair keyPair]
        {
            get
            {
                var index = IndexOf(keyPair);
                return (index != -1) ? this[index] : null;
            }
        }

        /// <summary>
        /// Appends clones of the source's entries without clearing this list first, so any entries
        /// already here are kept.
        /// </summary>
        public void Copy(FloorAndRoomValueList source)
        {
            foreach (var item in source)
            {
                Add(item.Clone());
            }
        }

        public FloorAndRoomValueList Clone()
        {
            var clone = new FloorAndRoomValueList();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// Returns the position of the first entry whose KeyPair equals keyPair, or -1.
        /// </summary>
        public int IndexOf(FloorAndRoomKeyPair keyPair)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].KeyPair.Equals(keyPair))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Holds an entry's position in the list and the row offset inside that entry's block of
        /// grid rows. An offset equal to the block's item row count marks the group's aggregate
        /// row, and (-1, -1) means no row.
        /// </summary>
        private struct ValueIndexes
        {
            public int Index;
            public int EquipmentIndex;

            public ValueIndexes(int index, int equipmentIndex)
            {
                Index = index;
                EquipmentIndex = equipmentIndex;
            }
        }

        /// <summary>
        /// Looks for the title among the entry's room values first, then among the values of the
        /// equipment at EquipmentIndex.
        /// </summary>
        private bool TryGetValue(ValueIndexes indexes, string title, ref string value)
        {
            var floorAndRoom = this[indexes.Index];
            if (floorAndRoom.TryGetRoomValue(title, ref value))
            {
                // Room values belong to the whole entry, so they appear only on its first row and
                // are blanked on later equipment rows and on the aggregate row.
                if (indexes.EquipmentIndex > 0)
                {
                    value = string.Empty;
                }
                return true;
            }
            else if (floorAndRoom.TryGetEquipmentValue(title, indexes.EquipmentIndex, ref value))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool TryGetValue(string floor, string room, string title, int equipmentIndex, ref string value)
        {
            // An unknown floor/room pair returns false without touching value; equipmentIndex is
            // passed on without a range check.
            var floorAndRoom = this[new FloorAndRoomKeyPair(floor, room)];
            if (floorAndRoom == null)
            {
                return false;
            }

            var indexes = new ValueIndexes();
            {
                // Calls List<T>.IndexOf with the found entry itself, not the key-pair overload
                // above.
                indexes.Index = IndexOf(floorAndRoom);
                indexes.EquipmentIndex = equipmentIndex;
            }

            return TryGetValue(indexes, title, ref value);
        }

        /// <summary>
        /// Resolves a grid row to an entry and a row offset, then reads the title's value there;
        /// negative rows and rows past the end return false.
        /// </summary>
        public bool TryGetValue(int rowIndex, string title, ref string value)
        {
            var index = RowIndexToValueIndex(rowIndex);

            if (index.Index >= 0 &&
                index.Index < this.Count &&
                index.EquipmentIndex >= 0)
            {
                return TryGetValue(index, title, ref value);
            }
            return false;
        }

        /// <summary>
        /// Succeeds only for equipment rows, where the offset is below the entry's EquipmentCount.
        /// The single row of an entry without equipment, and every aggregate row, return false and
        /// leave the ref arguments unchanged. With the layout above, row 5 gives listIndex 2 and
        /// equipmentIndex 1.
        /// </summary>
        public bool TryGetListIndex(
            int rowIndex,
            ref int listIndex, ref int equipmentIndex)
        {
            var index = RowIndexToValueIndex(rowIndex);

            if (index.Index >= 0 &&
                index.Index < this.Count)
            {
                var equipmentCount = index.EquipmentIndex;

                if (equipmentCount >= 0 &&
                    equipmentCount < this[index.Index].EquipmentCount)
                {
                    if (this[index.Index].EquipmentCount == 0)
                    {
                        return false;
                    }
                    listIndex = index.Index;
                    equipmentIndex = index.EquipmentIndex;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Unlike the overload above, any row inside an entry's block, the aggregate row included,
        /// maps to the entry's list index.
        /// </summary>
        public bool TryGetListIndex(int rowIndex, ref int listIndex)
        {
            var index = RowIndexToValueIndex(rowIndex);

            if (index.Index >= 0 &&
                index.Index < this.Count &&
                index.EquipmentIndex >= 0)
            {
                listIndex = index.Index;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first grid row of the entry at listIndex by adding up the blocks of all
        /// earlier entries, aggregate rows included. With the layout above, listIndex 2 gives 2 + 2
        /// = 4. listIndex equal to Count gives TotalCount, and a larger value throws.
        /// </summary>
        public int GetDataGridRowIndex(int listIndex)
        {
            int rowIndex = 0;
            for (int i = 0; i < listIndex; i++)
            {
                var itemCount = this[i].EquipmentCount > 0 ? this[i].EquipmentCount : 1;
                rowIndex += itemCount;

                if ((i < this.Count - 1 && this[i].Group != this[i + 1].Group) ||
                    i == this.Count - 1)
                {
                    rowIndex++;
                }
            }
            return rowIndex;
        }

        /// <summary>
        /// True for the second and later equipment rows of an entry (offsets 1 to EquipmentCount -
        /// 1). The first row, the aggregate row and entries without equipment give false.
        /// </summary>
        public bool IsUnder2ndLine(int rowIndex)
        {
            var index = RowIndexToValueIndex(rowIndex);

            if (index.Index >= 0 &&
                index.Index < this.Count)
            {
                var equipmentCount = index.EquipmentIndex;

                if (equipmentCount >= 1 &&
                    equipmentCount < this[index.Index].EquipmentCount)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True for the row just after an entry's item rows, that is offset 3 for an entry with 3
        /// equipment items, or offset 1 for an entry with none.
        /// </summary>
        public bool IsAggregateRow(int rowIndex)
        {
            var index = RowIndexToValueIndex(rowIndex);
            if (index.Index >= 0 &&
                index.Index < this.Count)
            {
                var equipmentCount = index.EquipmentIndex;

                if (equipmentCount >= 1 &&
                    equipmentCount >= this[index.Index].EquipmentCount)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sorts in place with a list of comparers: the first room item's title always comes first,
        /// then each enabled key in order.
        /// </summary>
        public void Sort(
            RoomSpecificationSetting setting,
            RoomSpecificationDataGridViewSetting dataGridViewSetting,
            FloorHeightSetting floorHeightSetting,
            ZoneCategory zoneCategory)
        {
            // When any key is enabled, RoomItemList must hold at least three items, because
            // positions 1 and 2 are read for every key.
            if (this.Count == 0 || dataGridViewSetting.EnableKeyCount == 0)
            {
                return;
            }
            var comparerList = new List<IComparer<FloorAndRoomValue>>();
            {
                var comparer = new FloorAndRoomValueStringComparer(
                    setting.RoomItemList[0].Title);
                comparerList.Add(comparer);
            }
            for (int i = 0; i < dataGridViewSetting.EnableKeyCount; i++)
            {
                IComparer<FloorAndRoomValue> comparer;
                // Keys that name the floor or room column get comparers based on floor heights or
                // zone categories instead of plain string order.
                if (dataGridViewSetting.get_Key(i) == setting.RoomItemList[1].Title)
                {
                    comparer = new FloorAndRoomValueFloorComparer(floorHeightSetting);
                }
                else if (dataGridViewSetting.get_Key(i) == setting.RoomItemList[2].Title)
                {
                    comparer = new FloorAndRoomValueRoomComparer(zoneCategory);
                }
                else
                {
                    comparer = new FloorAndRoomValueStringComparer(
                        dataGridViewSetting.get_Key(i));
                }
                // A false flag for the key means descending order, which is done by wrapping the
                // comparer.
                if (dataGridViewSetting[i] == false)
                {
                    comparer = new ReverseComparer<FloorAndRoomValue>(comparer);
                }
                comparerList.Add(comparer);
            }
            var combinedComparer = new CombinedComparer<FloorAndRoomValue>(comparerList.ToArray());
            // List<T>.Sort is not stable, so entries that compare equal on every key may change
            // their relative order.
            this.Sort(combinedComparer);
        }

        /// <summary>
        /// Returns a new list of the entries whose key pair is not in the given list; the entries
        /// are shared with this list, not cloned.
        /// </summary>
        public FloorAndRoomValueList Filter(FloorAndRoomList filterCheckOffFloorAndRoomList)
        {
            var result = new FloorAndRoomValueList();

            foreach (var item in this)
            {
                if (filterCheckOffFloorAndRoomList.Contains(item.KeyPair) == false)
                {
                    result.Add(item);
                }
            }

            return result;
        }

        public string GetAggregateValue(string group, string title)
        {
            if (this.Count == 0)
            {
                return string.Empty;
            }

            // The aggregate type comes from the first entry's setting for the title, whatever
            // group that entry is in; an unknown title gives an empty string.
            var typeSetting = this[0][title];
            if (typeSetting == null)
            {
                return string.Empty;
            }

            var values = new List<string>();

            foreach (var item in this)
            {
                if (item.Group != group)
                {
                    continue;
                }

                string value = null;
                // A title found among room values adds one value per entry. Otherwise each
                // equipment item of the entry adds its value, if it has one.
                if (item.TryGetRoomValue(title, ref value))
                {
                    values.Add(value);
                }
                else
                {
                    for (int i = 0; i < item.EquipmentCount; i++)
                    {
                        if (item.TryGetEquipmentValue(title, i, ref value))
                        {
                            values.Add(value);
                        }
                    }
                }
            }

            // Any aggregate type other than the four listed gives an empty string.
            switch (typeSetting.AggregateType)
            {
                case RoomSpecificationAggregateType.Sum:
                    return StringAggregate.Sum(values);
                case RoomSpecificationAggregateType.Min:
                    return StringAggregate.Min(values);
                case RoomSpecificationAggregateType.Max:
                    return StringAggregate.Max(values);
                case RoomSpecificationAggregateType.Average:
                    return StringAggregate.Average(values);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Walks the entries, adding each block's row count, until it finds the block that contains
        /// rowIndex. With the layout above, row 3 falls in B's block (rows 2–3) and gives (1, 1),
        /// which is B's aggregate row. Negative rows and rows at or past TotalCount give (-1, -1).
        /// </summary>
        private ValueIndexes RowIndexToValueIndex(int rowIndex)
        {
            ValueIndexes indexes = new ValueIndexes(-1, -1);

            if (rowIndex < 0)
            {
                return indexes;
            }

            int currentRowIndex = 0;
            int totalItemCount;

            for (int i = 0; i < this.Count; i++)
            {
                var itemCount = this[i].EquipmentCount > 0 ? this[i].EquipmentCount : 1;
                totalItemCount = itemCount;

                if ((i < this.Count - 1 && this[i].Group != this[i + 1].Group) ||
                    i == this.Count - 1)
                {
                    // The last entry of a group reserves one more row for the aggregate.
                    totalItemCount = itemCount + 1;
                }

                if (rowIndex >= currentRowIndex && rowIndex < (totalItemCount + currentRowIndex))
                {
                    indexes.Index = i;
                    indexes.EquipmentIndex = rowIndex - currentRowIndex;
                    return indexes;
                }
                currentRowIndex += totalItemCount;
            }
            return indexes;
        }
    }
}
