/*
 * Holds a floor-name and a room-name filter value with two integer offsets, and moves all four
 * between instances and two kinds of key-value store. Copy and Clone duplicate the fields. Both
 * Read/Write pairs append the same suffixes (.Floor, .Room, .OffsetFloor, .OffsetRoom) to a
 * caller-supplied prefix, so values written under a prefix are read back under that prefix. One
 * overload pair works on a SettingsProvider with the key after the provider; the other works on a
 * DictionaryReader or DictionaryWriter with the key first.
 */
using System;

namespace ValleLia.Tools
{
	/// <summary>
	///  属性値と部屋名称などの抽出条件フィールドを管理するクラスです。
	/// </summary>
    [Serializable]
    public class DataLinkAttrItemRefineKeys
    {
		#region パブリックフィールド
		/// <summary>
		/// 階名称
		/// </summary>
        public string FloorName;

		/// <summary>
		/// 部屋名称
		/// </summary>
        public string RoomName;

		/// <summary>
		/// 階名称のExcel上情報（該方向）
		/// </summary>
        public int OffsetFloorName;

		/// <summary>
		/// 部屋名称のExcel上情報（該方向）
		/// </summary>
        public int OffsetRoomName;
		#endregion

		#region パブリックメソッド
		/// <summary>
		/// コピーします。
		/// </summary>
		/// <param name="source"></param>
		public void Copy(DataLinkAttrItemRefineKeys source)
        {
            // A null source is ignored and leaves all four fields as they were instead of clearing
            // them.
            if (source != null)
            {
                this.FloorName = source.FloorName;
                this.RoomName = source.RoomName;

                this.OffsetFloorName = source.OffsetFloorName;
                this.OffsetRoomName = source.OffsetRoomName;
            }
        }

		/// <summary>
		/// クローンを作ります。
		/// </summary>
		/// <returns></returns>
		public DataLinkAttrItemRefineKeys Clone()
        {
            // Clone takes its field list from Copy, so the clone matches only the fields Copy
            // handles.
            DataLinkAttrItemRefineKeys newInstance = new DataLinkAttrItemRefineKeys();
            newInstance.Copy(this);
            return newInstance;
        }

		/// <summary>
		/// 読込を行います。
		/// </summary>
		/// <param name="settings">設定情報のプロバイダ</param>
		/// <param name="key"></param>
        public void Read(SettingsProvider settings, string key)
        {
            // Each string lookup gets its own starting value, so the room lookup never starts from
            // what the floor lookup returned.
            string defValueString = "";
            string emptyValueString = "";

            string keyStr = null;
            keyStr = key + ".Floor";
            settings.GetValue(keyStr, ref emptyValueString);
            this.FloorName = emptyValueString;
            keyStr = key + ".Room";
            settings.GetValue(keyStr, ref defValueString);
            this.RoomName = defValueString;

            int defValueWord = 0;

            keyStr = key + ".OffsetFloor";
            settings.GetValue(keyStr, ref defValueWord);
            this.OffsetFloorName = defValueWord;
            // Reset so the room offset lookup starts from 0 rather than from the floor offset just
            // read.
            defValueWord = 0;
            keyStr = key + ".OffsetRoom";
            settings.GetValue(keyStr, ref defValueWord);
            this.OffsetRoomName = defValueWord;
        }

		/// <summary>
		/// 辞書データのすべて項目から読込を行います。
		/// </summary>
		/// <param name="key"></param>
		/// <param name="reader"></param>
        public void Read(string key, DictionaryReader reader)
        {
            // Unlike the settings overload, the current field values are passed by reference as
            // the starting values, so the lookups don't begin from empty strings and 0.
            reader.ReadString(key + ".Floor", ref this.FloorName);
            reader.ReadString(key + ".Room", ref this.RoomName);
            reader.ReadInt32(key + ".OffsetFloor", ref this.OffsetFloorName);
            reader.ReadInt32(key + ".OffsetRoom", ref this.OffsetRoomName);
        }

		/// <summary>
		/// 書込を行います。
		/// </summary>
		/// <param name="settings">設定情報のプロバイダ</param>
        public void Write(SettingsProvider settings, string key)
        {
            string stringValue;
            // A null name is written as an empty string, so the store is never handed null.
            if (string.IsNullOrEmpty(this.FloorName))
            {
                stringValue = "";
            }
            else
            {
                stringValue = this.FloorName;
            }
            settings.SetValue(key + ".Floor", stringValue);

            if (string.IsNullOrEmpty(this.RoomName))
            {
                stringValue = "";
            }
            else
            {
                stringValue = this.RoomName;
            }
            settings.SetValue(key + ".Room", stringValue);

            // Offsets are written as plain ints with no range check, so negative values are stored
            // as they are.
            int intValue = this.OffsetFloorName;
            settings.SetValue<int>(key + ".OffsetFloor", intValue);
            intValue = this.OffsetRoomName;
            settings.SetValue<int>(key + ".OffsetRoom", intValue);
        }

		/// <summary>
		/// 辞書データのすべて項目への書込を行います。
		/// </summary>
		/// <param name="key"></param>
		/// <param name="writer"></param>
        public void Write(string key, DictionaryWriter writer)
        {
            string stringValue;
            // Same null-to-empty handling and key suffixes as the settings overload, so both
            // stores hold the same layout.
            if (string.IsNullOrEmpty(this.FloorName))
            {
                stringValue = "";
            }
            else
            {
                stringValue = this.FloorName;
            }
            writer.WriteString(key + ".Floor", stringValue);

            if (string.IsNullOrEmpty(this.RoomName))
            {
                stringValue = "";
            }
            else
            {
                stringValue = this.RoomName;
            }
            writer.WriteString(key + ".Room", stringValue);

            int intValue = this.OffsetFloorName;
            writer.WriteInt32(key + ".OffsetFloor", intValue);
            intValue = this.OffsetRoomName;
            writer.WriteInt32(key + ".OffsetRoom", intValue);
        }
		#endregion
	}
}
