/*
 * Holds hand-entered room specification values in three levels: classification name, then a
 * floor-and-room pair, then item title to string value. RoomSpecificationProperties owns one
 * classification's rooms and can be filled from settings, from a spreadsheet's first sheet, or by
 * copying. RoomSpecificationData owns the classification map, maps a null classification to the
 * empty string, and creates missing levels in SetValue. Copy and Clone build new dictionaries at
 * every level, so edits to a clone never reach the source. Equals compares every level by content,
 * and Read and Write persist the whole tree under indexed keys laid out the same way by both.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// 部屋仕様書の手入力の値：分類ごとに、階・室ごとの（項目名→値）を持つ。
    /// </summary>
    public class RoomSpecificationData
    {
        /// <summary>１室分の値（項目名→値）</summary>
        public class PropertyData : Dictionary<string, string>
        {
            /// <summary>
            /// Builds a new dictionary with the same pairs, so adding or removing titles on the
            /// clone leaves this room untouched.
            /// </summary>
            public PropertyData Clone()
            {
                PropertyData clone = new PropertyData();
                foreach (KeyValuePair<string, string> pair in this) clone[pair.Key] = pair.Value;
                return clone;
            }
        }

        /// <summary>１分類分の値（階・室→値）</summary>
        public class RoomSpecificationProperties
        {
            /// <summary>
            /// Keyed by FloorAndRoomKeyPair, so lookups rest on that type's equality; every
            /// accessor below builds a new pair from the floor and room strings.
            /// </summary>
            private readonly Dictionary<FloorAndRoomKeyPair, PropertyData> rooms = new Dictionary<FloorAndRoomKeyPair, PropertyData>();

            public int Count { get { return rooms.Count; } }
            /// <summary>
            /// Keys and Values are the dictionary's live collections; changing rooms while a caller
            /// enumerates them makes the enumeration throw.
            /// </summary>
            public Dictionary<FloorAndRoomKeyPair, PropertyData>.KeyCollection Keys { get { return rooms.Keys; } }
            public Dictionary<FloorAndRoomKeyPair, PropertyData>.ValueCollection Values { get { return rooms.Values; } }

            public bool TryGetPropertyData(string floor, string room, out PropertyData propertyData)
            {
                return rooms.TryGetValue(new FloorAndRoomKeyPair(floor, room), out propertyData);
            }

            /// <summary>
            /// Stores the given instance itself, replacing any room with an equal key, so later
            /// edits to that PropertyData show up here.
            /// </summary>
            public void SetPropertyData(string floor, string room, PropertyData propertyData)
            {
                rooms[new FloorAndRoomKeyPair(floor, room)] = propertyData;
            }

            /// <summary>
            /// 設定へ書き込む：key+".RoomData.Count" 室、室ごとに ".Floor"、".Room"、".Count" 個の（".Title"、".Value"）。
            /// </summary>
            public void Save(string key, SettingsProvider settings)
            {
                // Every key starts with this prefix; e.g. key "A" writes "A.RoomData.Count",
                // "A.RoomData.0.Floor" and "A.RoomData.0.1.Title" for the second item of room 0.
                string baseKey = key + ".RoomData.";
                // Removes all earlier entries under the prefix first, so entries from an earlier
                // save with more rooms or items don't linger in the settings.
                settings.RemoveStartsWith(baseKey);
                settings.SetValue(baseKey + "Count", rooms.Count);
                int i = 0;
                foreach (KeyValuePair<FloorAndRoomKeyPair, PropertyData> pair in rooms)
                {
                    string roomKey = baseKey + i++ + ".";
                    // Null floor or room are written as empty strings, and so are null item values
                    // below.
                    settings.SetValue(roomKey + "Floor", pair.Key.Floor ?? string.Empty);
                    settings.SetValue(roomKey + "Room", pair.Key.Room ?? string.Empty);
                    settings.SetValue(roomKey + "Count", pair.Value.Count);
                    int j = 0;
                    foreach (KeyValuePair<string, string> item in pair.Value)
                    {
                        settings.SetValue(roomKey + j + ".Title", item.Key);
                        settings.SetValue(roomKey + j + ".Value", item.Value ?? string.Empty);
                        j++;
                    }
                }
            }

            /// <summary>Save と同じキーで読み込む（今の内容は捨てる）</summary>
            public void Load(string key, SettingsProvider settings)
            {
                // Starts empty; with count left at 0 no room is read.
                rooms.Clear();
                string baseKey = key + ".RoomData.";
                int count = 0;
                settings.GetValue(baseKey + "Count", ref count);
                for (int i = 0; i < count; i++)
                {
                    string roomKey = baseKey + i + ".";
                    PropertyData propertyData = new PropertyData();
                    int itemCount = 0;
                    settings.GetValue(roomKey + "Count", ref itemCount);
                    for (int j = 0; j < itemCount; j++)
                    {
                        // Items with a null or empty title are dropped, and a later item with the
                        // same title overwrites the earlier one.
                        string title = null, value = string.Empty;
                        settings.GetValue(roomKey + j + ".Title", ref title);
                        settings.GetValue(roomKey + j + ".Value", ref value);
                        if (!string.IsNullOrEmpty(title)) propertyData[title] = value;
                    }
                    // Floor and room are read after the items; a later saved room with an equal
                    // floor and room replaces the earlier one.
                    SetPropertyData(settings.get_String(roomKey + "Floor"), settings.get_String(roomKey + "Room"), propertyData);
                }
            }

            /// <summary>全室で項目名を付け替える（新しい名前に値が既にあれば上書き）</summary>
            public void ReplacePropertyDataKey(string oldTitle, string newTitle)
            {
                // Only the inner dictionaries change, so iterating rooms.Values stays valid.
                // Removing before assigning keeps the value when oldTitle equals newTitle, and an
                // existing newTitle is overwritten, e.g. {"A":"1","B":"2"} renamed A→B becomes
                // {"B":"1"}; rooms without oldTitle are untouched.
                foreach (PropertyData propertyData in rooms.Values)
                {
                    string value;
                    if (propertyData.TryGetValue(oldTitle, out value))
                    {
                        propertyData.Remove(oldTitle);
                        propertyData[newTitle] = value;
                    }
                }
            }

            /// <summary>全室から指定した項目を除く</summary>
            public void RemovePropertyDataKey(string title)
            {
                foreach (PropertyData propertyData in rooms.Values) propertyData.Remove(title);
            }

            /// <summary>
            /// Clears first, then clones each key and room, so this object shares no dictionary or
            /// key instance with source.
            /// </summary>
            public void Copy(RoomSpecificationProperties source)
            {
                rooms.Clear();
                foreach (KeyValuePair<FloorAndRoomKeyPair, PropertyData> pair in source.rooms) rooms[pair.Key.Clone()] = pair.Value.Clone();
            }

            /// <summary>
            /// Excelファイルの最初のシートから読み直す：１行目が項目名、２行目から１行１室。「フロア名」と「部屋名」の列が室を決め、
            /// 各列の（項目名→表示の値）が室の値になる。同じ室の行が続くときは、まだ値のない項目だけを足す。
            /// </summary>
            public void LoadFromExcel(string fileName)
            {
                rooms.Clear();
                SpreadsheetGear.IWorkbook workbook = SpreadsheetGear.Factory.GetWorkbook(fileName);
                try
                {
                    // SpreadsheetGear cell indices are zero-based, so row 0 is the title row and
                    // column 0 the first column.
                    SpreadsheetGear.IWorksheet sheet = workbook.Worksheets[0];
                    SpreadsheetGear.IRange used = sheet.UsedRange;
                    // These are the used range's last absolute indices; e.g. a range starting at
                    // row 2 with 5 rows gives lastRow 6. The loops start at 0 and 1, not at the
                    // range start, so leading empty rows or columns are scanned too.
                    int lastRow = used.Row + used.RowCount - 1, lastColumn = used.Column + used.ColumnCount - 1;
                    List<string> titles = new List<string>();
                    // Titles are trimmed and their list index matches the column; a blank header
                    // gives an empty title, which is skipped later.
                    for (int column = 0; column <= lastColumn; column++) titles.Add(sheet.Cells[0, column].Text.Trim());
                    int floorColumn = titles.IndexOf("フロア名"), roomColumn = titles.IndexOf("部屋名");
                    // Without both header columns nothing is read and rooms stays empty; the
                    // finally block still closes the workbook.
                    if (floorColumn < 0 || roomColumn < 0) return;
                    for (int row = 1; row <= lastRow; row++)
                    {
                        // Floor and room are trimmed; a row with either one blank is skipped.
                        string floor = sheet.Cells[row, floorColumn].Text.Trim(), room = sheet.Cells[row, roomColumn].Text.Trim();
                        if (floor.Length == 0 || room.Length == 0) continue;
                        PropertyData propertyData;
                        if (!TryGetPropertyData(floor, room, out propertyData))
                        {
                            propertyData = new PropertyData();
                            SetPropertyData(floor, room, propertyData);
                        }
                        // Every column, the floor and room columns included, becomes an item whose
                        // value is the cell's displayed text, untrimmed. ContainsKey keeps the
                        // first non-empty value, so a repeated row for the same room or a
                        // duplicate header only fills titles still missing.
                        for (int column = 0; column <= lastColumn; column++)
                        {
                            string title = titles[column], value = sheet.Cells[row, column].Text;
                            if (title.Length == 0 || value.Length == 0 || propertyData.ContainsKey(title)) continue;
                            propertyData[title] = value;
                        }
                    }
                }
                finally
                {
                    // Closes the workbook whether reading finishes, returns early or throws.
                    workbook.Close();
                }
            }

            public RoomSpecificationProperties Clone()
            {
                RoomSpecificationProperties clone = new RoomSpecificationProperties();
                clone.Copy(this);
                return clone;
            }

            /// <summary>
            /// True only with the same room count, every key present in other, the same item count
            /// per room and equal values per title; strings compare ordinally, and two null values
            /// count as equal.
            /// </summary>
            internal bool IsSame(RoomSpecificationProperties other)
            {
                if (other == null || other.rooms.Count != rooms.Count) return false;
                foreach (KeyValuePair<FloorAndRoomKeyPair, PropertyData> pair in rooms)
                {
                    PropertyData data;
                    if (!other.rooms.TryGetValue(pair.Key, out data) || data.Count != pair.Value.Count) return false;
                    foreach (KeyValuePair<string, string> item in pair.Value)
                    {
                        string value;
                        if (!data.TryGetValue(item.Key, out value) || value != item.Value) return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Classification name to its rooms; the indexer, Add and Remove map a null name to the
        /// empty string, so null and "" name the same entry.
        /// </summary>
        private readonly Dictionary<string, RoomSpecificationProperties> classifications = new Dictionary<string, RoomSpecificationProperties>();

        /// <summary>分類の値（無ければ null）</summary>
        public RoomSpecificationProperties this[string classification]
        {
            get
            {
                RoomSpecificationProperties properties;
                // An unknown classification gives null rather than an exception.
                return classifications.TryGetValue(classification ?? string.Empty, out properties) ? properties : null;
            }
        }

        public void Add(string classification, RoomSpecificationProperties properties) { classifications[classification ?? string.Empty] = properties; }
        public void Remove(string classification) { classifications.Remove(classification ?? string.Empty); }
        public void Clear() { classifications.Clear(); }

        /// <summary>
        /// propertyData is set to null first so the out value is defined when the classification is
        /// missing.
        /// </summary>
        public bool TryGetPropertyData(string classification, string floor, string room, out PropertyData propertyData)
        {
            propertyData = null;
            RoomSpecificationProperties properties = this[classification];
            return properties != null && properties.TryGetPropertyData(floor, room, out propertyData);
        }

        /// <summary>
        /// value is a ref so the caller's default survives a miss; it is assigned only when
        /// classification, room and title all exist.
        /// </summary>
        public bool TryGetValue(string classification, string floor, string room, string title, ref string value)
        {
            PropertyData propertyData;
            string found;
            if (!TryGetPropertyData(classification, floor, room, out propertyData) || !propertyData.TryGetValue(title, out found)) return false;
            value = found;
            return true;
        }

        /// <summary>値を設定する（分類・室が無ければ作る）</summary>
        public void SetValue(string classification, string floor, string room, string title, string value)
        {
            // Missing levels are created on demand, e.g. SetValue("C","1F","101","W","3") on empty
            // data adds classification C, room (1F,101) and item W=3.
            RoomSpecificationProperties properties = this[classification];
            if (properties == null)
            {
                properties = new RoomSpecificationProperties();
                Add(classification, properties);
            }
            PropertyData propertyData;
            if (!properties.TryGetPropertyData(floor, room, out propertyData))
            {
                propertyData = new PropertyData();
                properties.SetPropertyData(floor, room, propertyData);
            }
            // An existing value for the title is overwritten; a null value is stored as is.
            propertyData[title] = value;
        }

        public void Copy(RoomSpecificationData source)
        {
            classifications.Clear();
            // Keys are copied as stored, and each classification's rooms are deep-copied by Clone.
            foreach (KeyValuePair<string, RoomSpecificationProperties> pair in source.classifications) classifications[pair.Key] = pair.Value.Clone();
        }

        public RoomSpecificationData Clone()
        {
            RoomSpecificationData clone = new RoomSpecificationData();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// Content equality: the same classification names, each with rooms and items that pass
        /// IsSame.
        /// </summary>
        public override bool Equals(object obj)
        {
            RoomSpecificationData other = obj as RoomSpecificationData;
            if (other == null || other.classifications.Count != classifications.Count) return false;
            foreach (KeyValuePair<string, RoomSpecificationProperties> pair in classifications)
            {
                RoomSpecificationProperties properties;
                if (!other.classifications.TryGetValue(pair.Key, out properties) || !pair.Value.IsSame(properties)) return false;
            }
            return true;
        }

        /// <summary>
        /// Only the count is hashed; objects that are Equals always have the same count, so equal
        /// objects get equal hashes, though many unequal ones collide.
        /// </summary>
        public override int GetHashCode() { return classifications.Count; }

        /// <summary>
        /// 読み込む：key+"Count" 個の分類、分類ごとに ".Classification" と ".Count" 個の室、室ごとに階・室と ".Count" 個の（".Title"、".Value"）。
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            // Key layout, e.g. for key "RS.": "RS.Count" classifications, "RS.0.Classification",
            // "RS.0.Count" rooms, "RS.0.1." as the prefix of room 1's pair and its "RS.0.1.Count",
            // and "RS.0.1.2.Title"/".Value" for its third item. Since key is joined directly to
            // "Count", key carries its own separator.
            classifications.Clear();
            int count = 0;
            reader.ReadInt32(key + "Count", ref count);
            for (int i = 0; i < count; i++)
            {
                string classKey = key + i + ".";
                // Defaults to the empty name, the same entry the indexer uses for null.
                string classification = string.Empty;
                reader.ReadString(classKey + "Classification", ref classification);
                RoomSpecificationProperties properties = new RoomSpecificationProperties();
                int roomCount = 0;
                reader.ReadInt32(classKey + "Count", ref roomCount);
                for (int j = 0; j < roomCount; j++)
                {
                    string roomKey = classKey + j + ".";
                    FloorAndRoomKeyPair keyPair = new FloorAndRoomKeyPair();
                    keyPair.Read(reader, roomKey);
                    PropertyData propertyData = new PropertyData();
                    int itemCount = 0;
                    reader.ReadInt32(roomKey + "Count", ref itemCount);
                    for (int k = 0; k < itemCount; k++)
                    {
                        // Items whose title stays null are skipped; a value may stay null here,
                        // unlike Load, which starts values as empty.
                        string title = null, value = null;
                        reader.ReadString(roomKey + k + ".Title", ref title);
                        reader.ReadString(roomKey + k + ".Value", ref value);
                        if (title != null) propertyData[title] = value;
                    }
                    // A later room with an equal floor and room overwrites an earlier one, and a
                    // repeated classification name below replaces the earlier classification.
                    properties.SetPropertyData(keyPair.Floor, keyPair.Room, propertyData);
                }
                classifications[classification] = properties;
            }
        }

        /// <summary>
        /// Writes the layout Read expects, numbering classifications, rooms and items from 0 in
        /// enumeration order; unlike Save it removes no old keys.
        /// </summary>
        public void Write(DictionaryWriter writer, string key)
        {
            writer.WriteInt32(key + "Count", classifications.Count);
            int i = 0;
            foreach (KeyValuePair<string, RoomSpecificationProperties> pair in classifications)
            {
                string classKey = key + i++ + ".";
                writer.WriteString(classKey + "Classification", pair.Key);
                writer.WriteInt32(classKey + "Count", pair.Value.Count);
                int j = 0;
                foreach (FloorAndRoomKeyPair keyPair in pair.Value.Keys)
                {
                    string roomKey = classKey + j++ + ".";
                    keyPair.Write(writer, roomKey);
                    PropertyData propertyData;
                    // Looks the room up again by its own floor and room, so propertyData is the
                    // data stored under keyPair.
                    pair.Value.TryGetPropertyData(keyPair.Floor, keyPair.Room, out propertyData);
                    writer.WriteInt32(roomKey + "Count", propertyData.Count);
                    int k = 0;
                    foreach (KeyValuePair<string, string> item in propertyData)
                    {
                        writer.WriteString(roomKey + k + ".Title", item.Key);
                        writer.WriteString(roomKey + k + ".Value", item.Value);
                        k++;
                    }
                }
            }
        }
    }
}
