/*
 * Translates column titles into positions in the value arrays of room and equipment aggregate
 * values. When built from a RoomSpecificationSetting, it numbers room item titles from the fourth
 * item on, and numbers equipment item titles in order. Parts-code equipment items get the marker
 * -1 instead of a position. Both dictionaries can be copied, cloned, saved to and loaded from a
 * dictionary under a base key, and compared by content.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools
{
    internal class RoomSpecificationAggregateValuesIndexTable
    {
        /// <summary>
        /// Maps a room item title to its position among the room values, counting from 0.
        /// </summary>
        private Dictionary<string, int> roomValueIndexTable;
        /// <summary>
        /// Maps an equipment item title to its position in the equipment value array, or to -1 for
        /// the parts-code column.
        /// </summary>
        private Dictionary<string, int> equipmentValueIndexTable;

        internal RoomSpecificationAggregateValuesIndexTable(RoomSpecificationSetting setting)
        {
            roomValueIndexTable = new Dictionary<string, int>();
            equipmentValueIndexTable = new Dictionary<string, int>();

            // Room items 0 to 2 get no entry, so the fourth room item maps to position 0;
            // duplicate titles make Dictionary.Add throw.
            for (int i = 3; i < setting.RoomItemList.Count; i++)
            {
                // The dictionary's current size is the next free position.
                roomValueIndexTable.Add(setting.RoomItemList[i].Title, roomValueIndexTable.Count);
            }

            int count = 0;
            for (int i = 0; i < setting.EquipmentItemList.Count; i++)
            {
                // Example: equipment items Name, a parts-code item and Size map to 0, -1 and 1, so
                // the parts code takes no slot in the value array.
                var mark = setting.EquipmentItemList[i] as RoomSpecificationEquipmentPropertyItem;
                if (mark != null &&
                    mark.PropertyType == RoomSpecificationEquipmentPropertyType.PartsCode)
                {
                    equipmentValueIndexTable.Add(setting.EquipmentItemList[i].Title, -1);
                }
                else
                {
                    var index = count;
                    count++;
                    equipmentValueIndexTable.Add(setting.EquipmentItemList[i].Title, index);
                }
            }
        }

        /// <summary>
        /// Empty table that Clone fills through Copy.
        /// </summary>
        internal RoomSpecificationAggregateValuesIndexTable()
        {
            roomValueIndexTable = new Dictionary<string, int>();
            equipmentValueIndexTable = new Dictionary<string, int>();

        }

        public int RoomValueCount
        {
            get
            {
                return this.roomValueIndexTable.Count;
            }
        }

        /// <summary>
        /// Counts every equipment title, parts-code entries included, so this can be larger than
        /// the number of array positions.
        /// </summary>
        public int EquipmentValueCount
        {
            get
            {
                return this.equipmentValueIndexTable.Count;
            }
        }

        public bool TryGetRoomValueIndex(string title, ref int index)
        {
            return roomValueIndexTable.TryGetValue(title, out index);
        }

        /// <summary>
        /// When the title is not found, the out argument sets index to 0 and the method returns
        /// false.
        /// </summary>
        public bool TryGetEquipmentValueIndex(string title, ref int index)
        {
            return equipmentValueIndexTable.TryGetValue(title, out index);
        }

        /// <summary>
        /// Clears this table's entries and refills them from source, so the two tables keep
        /// separate dictionaries.
        /// </summary>
        public void Copy(RoomSpecificationAggregateValuesIndexTable source)
        {
            this.roomValueIndexTable.Clear();
            foreach (var key in source.roomValueIndexTable.Keys)
            {
                this.roomValueIndexTable[key] = source.roomValueIndexTable[key];
            }

            this.equipmentValueIndexTable.Clear();
            foreach (var key in source.equipmentValueIndexTable.Keys)
            {
                this.equipmentValueIndexTable[key] = source.equipmentValueIndexTable[key];
            }
        }

        public RoomSpecificationAggregateValuesIndexTable Clone()
        {
            var clone = new RoomSpecificationAggregateValuesIndexTable();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// Replaces both dictionaries with the pairs stored by Write. The numbers in the keys are
        /// only serial positions; the real index is stored in the matching value key.
        /// </summary>
        public void Read(DictionaryReader reader, string baseKey)
        {
            string roomKey = null, equipmentKey = null;

            // RoomValues

            this.roomValueIndexTable.Clear();

            int count = 0;
            reader.ReadInt32(baseKey + "RoomCount", ref count);

            int roomValue = 0;
            for (int i = 0; i < count; i++)
            {
                roomKey = null;
                reader.ReadString(baseKey + "RoomKey." + i, ref roomKey);

                reader.ReadInt32(baseKey + "RoomValue." + i, ref roomValue);

                // Assigning through the indexer lets a repeated key overwrite the earlier pair
                // instead of throwing.
                this.roomValueIndexTable[roomKey] = roomValue;
            }

            // EquipmentValues

            this.equipmentValueIndexTable.Clear();

            // 装置の個数
            count = 0;
            reader.ReadInt32(baseKey + "EquipmentCount", ref count);

            int equipmentValue = 0;
            for (int i = 0; i < count; i++)
            {
                // 装置のキー
                equipmentKey = null;
                reader.ReadString(baseKey + "EquipmentKey." + i, ref equipmentKey);

                reader.ReadInt32(baseKey + "EquipmentValue." + i, ref equipmentValue);

                this.equipmentValueIndexTable[equipmentKey] = equipmentValue;
            }
        }

        /// <summary>
        /// Writes a count, then key/value pairs numbered in dictionary enumeration order. The order
        /// does not matter because each index is stored next to its title.
        /// </summary>
        public void Write(DictionaryWriter writer, string baseKey)
        {
            string roomKey, equipmentKey;

            // RoomValues

            writer.WriteInt32(baseKey + "RoomCount", this.roomValueIndexTable.Count);

            int i = 0;
            foreach (var key in this.roomValueIndexTable.Keys)
            {
                // キーを書き込む
                roomKey = key;
                writer.WriteString(baseKey + "RoomKey." + i, roomKey);

                // 番号を書き込む
                writer.WriteInt32(baseKey + "RoomValue." + i, this.roomValueIndexTable[key]);

                i++;
            }

            // EquipmentValues

            // 装置の個数
            writer.WriteInt32(baseKey + "EquipmentCount", this.equipmentValueIndexTable.Count);

            i = 0;
            foreach (var key in this.equipmentValueIndexTable.Keys)
            {
                // 装置のキー
                equipmentKey = key;
                writer.WriteString(baseKey + "EquipmentKey." + i, equipmentKey);

                writer.WriteInt32(baseKey + "EquipmentValue." + i, this.equipmentValueIndexTable[key]);
                i++;
            }
        }

        /// <summary>
        /// Compares without regard to order: equal when both dictionaries in each table hold the
        /// same titles with the same indices.
        /// </summary>
        public override bool Equals(object o)
        {
            var value = o as RoomSpecificationAggregateValuesIndexTable;
            if (value == null)
            {
                return false;
            }

            if (this.roomValueIndexTable.Count != value.roomValueIndexTable.Count)
            {
                return false;
            }
            foreach (var key in this.roomValueIndexTable.Keys)
            {
                if (value.roomValueIndexTable.ContainsKey(key) == false)
                {
                    return false;
                }
                if (this.roomValueIndexTable[key] !=
                    value.roomValueIndexTable[key])
                {
                    return false;
                }
            }

            if (this.equipmentValueIndexTable.Count !=
                value.equipmentValueIndexTable.Count)
            {
                return false;
            }
            foreach (var key in this.equipmentValueIndexTable.Keys)
            {
                if (value.equipmentValueIndexTable.ContainsKey(key) == false)
                {
                    return false;
                }
                if (this.equipmentValueIndexTable[key] !=
                    value.equipmentValueIndexTable[key])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
