/*
 * Presents one room of a room specification through the sources it can draw values from: the floor
 * and room key pair, hand-entered property data, aggregated room and equipment values, and the
 * item setting. TryGetRoomValue is the central lookup, and both Group and the string comparer rely
 * on it. The floor and room comparers pass only one half of the key pair to
 * FloorAndRoomKeyPairSorter. When the property data, the aggregate or the setting is null, the
 * affected member falls back to false, zero, null or an empty string.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// 部屋仕様書の１室分の値：階・室のキー、手入力の値、自動集計の値（室と設備）。
    /// 値の探し方は RoomSpecification.GetRoomSpecificationValue と同じ（手入力、自動計算、階・室の順）。
    /// </summary>
    public class FloorAndRoomValue
    {
        private readonly FloorAndRoomKeyPair keyPair;
        private readonly RoomSpecificationData.PropertyData propertyData;
        private readonly RoomSpecificationAggregateRoomValues aggregateRoomValues;
        private readonly RoomSpecificationSetting setting;

        /// <summary>
        /// The constructor keeps the given objects themselves, not copies, so later changes to them
        /// show through this value. Use Clone to get separate copies.
        /// </summary>
        public FloorAndRoomValue(FloorAndRoomKeyPair keyPair, RoomSpecificationData.PropertyData propertyData,
            RoomSpecificationAggregateRoomValues aggregateRoomValues, RoomSpecificationSetting setting)
        {
            this.keyPair = keyPair;
            this.propertyData = propertyData;
            this.aggregateRoomValues = aggregateRoomValues;
            this.setting = setting;
        }

        /// <summary>項目名の設定（無ければ null）</summary>
        public RoomSpecificationItem this[string title]
        {
            get { return setting == null ? null : setting.GetItem(title); }
        }

        /// <summary>階と室</summary>
        public FloorAndRoomKeyPair KeyPair { get { return keyPair; } }

        /// <summary>設備の行数</summary>
        public int EquipmentCount { get { return aggregateRoomValues == null ? 0 : aggregateRoomValues.EquipmentCount; } }

        /// <summary>グループ（先頭の項目）の値</summary>
        public string Group
        {
            get
            {
                string value = string.Empty;
                // The first item of RoomItemList is treated as the group. With no setting, no
                // items, or no value for that item, the group is an empty string.
                if (setting == null || setting.RoomItemList.Count == 0) return value;
                return TryGetRoomValue(setting.RoomItemList[0].Title, ref value) ? value : string.Empty;
            }
        }

        /// <summary>室の値：手入力、自動計算の順に探し、階・室の項目はキーの階・室とする。</summary>
        public bool TryGetRoomValue(string title, ref string value)
        {
            // Hand-entered data wins over aggregated values, because the aggregate is tried only
            // when propertyData has no entry. The floor and room overrides run afterwards and
            // replace any value already found, but only when there are at least three items. With
            // item titles "Group", "Floor" and "Room", asking for "Floor" always returns
            // keyPair.Floor. When nothing matches, value keeps whatever the caller set and the
            // method returns false.
            string found;
            bool success = false;
            if (propertyData != null && propertyData.TryGetValue(title, out found))
            {
                value = found;
                success = true;
            }
            else if (aggregateRoomValues != null)
            {
                string aggregate = null;
                if (aggregateRoomValues.TryGetValue(title, ref aggregate))
                {
                    value = aggregate;
                    success = true;
                }
            }
            if (setting != null && setting.RoomItemList.Count > 2)
            {
                if (title == setting.RoomItemList[1].Title) { value = keyPair.Floor; success = true; }
                else if (title == setting.RoomItemList[2].Title) { value = keyPair.Room; success = true; }
            }
            return success;
        }

        /// <summary>設備の値（index 行目）</summary>
        public bool TryGetEquipmentValue(string title, int index, ref string value)
        {
            if (aggregateRoomValues == null) return false;
            string found = null;
            if (!aggregateRoomValues.TryGetEquipmentValue(title, index, ref found)) return false;
            value = found;
            return true;
        }

        public FloorAndRoomValue Clone()
        {
            // The key pair, property data and aggregate values are cloned, but the setting is
            // shared, so both copies see later changes to it.
            return new FloorAndRoomValue(keyPair == null ? null : keyPair.Clone(),
                propertyData == null ? null : propertyData.Clone(),
                aggregateRoomValues == null ? null : aggregateRoomValues.Clone(),
                setting);
        }
    }

    /// <summary>指定した項目の値の文字列順</summary>
    public class FloorAndRoomValueStringComparer : IComparer<FloorAndRoomValue>
    {
        private readonly string title;

        public FloorAndRoomValueStringComparer(string title) { this.title = title; }

        public int Compare(FloorAndRoomValue x, FloorAndRoomValue y)
        {
            string xValue = string.Empty, yValue = string.Empty;
            // The return values are ignored, so a room without the item sorts as an empty string,
            // which comes before any non-empty value under current-culture comparison.
            x.TryGetRoomValue(title, ref xValue);
            y.TryGetRoomValue(title, ref yValue);
            return string.Compare(xValue, yValue, StringComparison.CurrentCulture);
        }
    }

    /// <summary>階の高さ順（FloorAndRoomKeyPairSorter の階の比較）</summary>
    public class FloorAndRoomValueFloorComparer : IComparer<FloorAndRoomValue>
    {
        private readonly FloorAndRoomKeyPairSorter sorter;

        public FloorAndRoomValueFloorComparer(FloorHeightSetting floorHeightSetting) { sorter = new FloorAndRoomKeyPairSorter(floorHeightSetting, null); }

        public int Compare(FloorAndRoomValue x, FloorAndRoomValue y)
        {
            // Room is set to empty on both sides so that only the floors decide the order. The
            // sorter is given no zone category because only floors are compared.
            return sorter.Compare(new FloorAndRoomKeyPair(x.KeyPair.Floor, string.Empty), new FloorAndRoomKeyPair(y.KeyPair.Floor, string.Empty));
        }
    }

    /// <summary>室の分類順（FloorAndRoomKeyPairSorter の室の比較）</summary>
    public class FloorAndRoomValueRoomComparer : IComparer<FloorAndRoomValue>
    {
        private readonly FloorAndRoomKeyPairSorter sorter;

        public FloorAndRoomValueRoomComparer(ZoneCategory zoneCategory) { sorter = new FloorAndRoomKeyPairSorter(null, zoneCategory); }

        public int Compare(FloorAndRoomValue x, FloorAndRoomValue y)
        {
            // Mirrors the floor comparer: floors are set to empty so that only room names reach
            // the sorter, which is given no floor height setting.
            return sorter.Compare(new FloorAndRoomKeyPair(string.Empty, x.KeyPair.Room), new FloorAndRoomKeyPair(string.Empty, y.KeyPair.Room));
        }
    }
}
