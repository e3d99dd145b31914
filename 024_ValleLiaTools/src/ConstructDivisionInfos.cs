using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ValleLia.Math;
namespace ValleLia.Tools
{
    [Serializable]
    public class ConstructDivisionInfos
    {
        private uint newID;

        private Dictionary<uint, ConstructDivisionInfo> dictionary;

        public ConstructDivisionInfos()
        {
            dictionary = new Dictionary<uint, ConstructDivisionInfo>();
        }

        public Dictionary<uint, ConstructDivisionInfo>.KeyCollection Keys
        {
            get
            {
                try
                {
                    return dictionary.Keys;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        public Dictionary<uint, ConstructDivisionInfo>.ValueCollection Values
        {
            get
            {
                try
                {
                    return dictionary.Values;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        public Dictionary<uint, ConstructDivisionInfo> Dictionary => dictionary;

        public int Count
        {
            get
            {
                try
                {
                    return dictionary.Count;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Linear search by exact name that returns the first match, or null. Names are not unique
        /// in the dictionary, but Load avoids adding duplicates by name.
        /// </summary>
        public ConstructDivisionInfo this[string name]
        {
            get
            {
                foreach (ConstructDivisionInfo value in dictionary.Values)
                {
                    if (value.Name == name)
                    {
                        try
                        {
                            return value;
                        }
                        finally
                        {
                            GC.KeepAlive(this);
                        }
                    }
                }

                return null;
            }
        }

        public ConstructDivisionInfo this[uint id]
        {
            get
            {
                if (dictionary.TryGetValue(id, out ConstructDivisionInfo value))
                {
                    try
                    {
                        return value;
                    }
                    finally
                    {
                        GC.KeepAlive(this);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Creates an entry under the lowest free ID at or above newID and returns it. newID is
        /// left on that ID, not past it, so the next call first finds it taken and steps forward
        /// again.
        /// </summary>
        internal uint Add(string name, short patternID, double height, [MarshalAs(UnmanagedType.U1)] bool linesFlag, double width, ConstructDivisionInfo.HeightType type, double floorHeight)
        {
            // IDs start at 1; 0 is the "not found" value of Find and ContainsEqualInfo.
            if (newID < 1)
            {
                newID = 1;
            }

            if (dictionary.ContainsKey(newID))
            {
                uint num;
                // Steps forward until a free key is found. With newID 3 and keys 3 and 4 taken, it
                // lands on 5.
                do
                {
                    num = newID + 1;
                    newID = num;
                }
                while (dictionary.ContainsKey(num));
            }

            ConstructDivisionInfo constructDivisionInfo = new ConstructDivisionInfo(newID);
            constructDivisionInfo.Name = name;
            constructDivisionInfo.PatternID = patternID;
            constructDivisionInfo.LinesFlag = linesFlag;
            constructDivisionInfo.Width = width;
            constructDivisionInfo.Type = type;
            constructDivisionInfo.Height = height;
            constructDivisionInfo.FloorHeight = floorHeight;
            Add(constructDivisionInfo);
            return newID;
        }

        /// <summary>
        /// An entry with an ID already present replaces the old one, and newID is not changed.
        /// </summary>
        internal void Add(ConstructDivisionInfo info)
        {
            dictionary[info.ID] = info;

            GC.KeepAlive(this);
        }

        internal void Remove(uint id)
        {
            dictionary.Remove(id);
            GC.KeepAlive(this);
        }

        internal void Clear()
        {
            dictionary.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Merges entries from settings into this set without clearing it. An entry whose name
        /// already exists is not added; only its ID is remapped in usedNameIDs. Entries whose
        /// stored ID is not a key of usedNameIDs are skipped. Each added entry gets a fresh ID,
        /// recorded in usedNameIDs and setIDs. Returns false only when setting is null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool Load(SettingsProvider setting, string key, CustomPatterns patterns, CustomPatterns patternsFromFile, [MarshalAs(UnmanagedType.U1)] bool convertPatternID, Dictionary<uint, uint> usedNameIDs, UInt32Collection setIDs)
        {
            string id = null;
            string arrayString = null;
            if (setting == null)
            {
                return false;
            }

            int num = 0;

            ConstructDivisionInfo info;

            string key4 = key + nameof(Count);
            setting.GetValue(key4, ref num);

            string key5;

            if (num > 0)
            {
                for (int i = 0; i < num; i++)
                {
                    string text = ".";
                    key5 = key + "Info" + i + text;
                    uint iD = 0u;
                    string text2 = key5 + "ID";
                    setting.GetValue(text2, ref iD);
                    id = "";
                    string key6 = key5 + "Name";
                    setting.GetValue(key6, ref id);
                    string text3 = id;
                    // Matching is by name, so a loaded entry with the same name as an existing one
                    // reuses that entry's ID instead of adding a duplicate.
                    ConstructDivisionInfo constructDivisionInfo = this[text3];
                    if (constructDivisionInfo != null)
                    {
                        // Only existing keys are remapped; no new key is added to usedNameIDs
                        // here.
                        if (usedNameIDs.ContainsKey(iD))
                        {
                            usedNameIDs[iD] = constructDivisionInfo.ID;
                        }
                        continue;
                    }

                    // Only entries the caller has marked as used are imported; all others are
                    // dropped.
                    if (!usedNameIDs.ContainsKey(iD))
                    {
                        continue;
                    }

                    // Finds the largest key in use so Add starts its search from there. With keys
                    // {1, 5, 3}, newID becomes 5, and Add steps it to 6 because 5 is taken.
                    uint num2 = 0u;
                    foreach (uint key7 in Keys)
                    {
                        if (num2 == 0 || num2 < key7)
                        {
                            num2 = key7;
                        }
                    }

                    // With an empty set the maximum stays 0 and newID is left as it is; Add raises
                    // it to at least 1.
                    if (num2 != 0)
                    {
                        newID = num2;
                    }

                    info = new ConstructDivisionInfo();
                    info.Name = text3;

                    short item4 = 0;

                    string key8 = key5 + "PatternID";
                    setting.GetValue(key8, ref item4);
                    info.PatternID = item4;
                    info.Type = setting.GetEnum<ConstructDivisionInfo.HeightType>(key5 + nameof(ConstructDivisionInfo.HeightType), ConstructDivisionInfo.HeightType.Room);

                    double item5 = 0.0;
                    string key9 = key5 + "Height";
                    setting.GetValue(key9, ref item5);
                    info.Height = item5;
                    double item6 = 0.0;
                    string key10 = key5 + "FloorHeight";
                    setting.GetValue(key10, ref item6);
                    info.FloorHeight = item6;
                    bool item7 = false;
                    string key11 = key5 + "LinesFlag";
                    setting.GetValue(key11, ref item7);
                    info.LinesFlag = item7;
                    double item8 = 0.0;
                    string key12 = key5 + "Width";
                    setting.GetValue(key12, ref item8);
                    info.Width = item8;

                    // Only IDs from 100 to 9999 are treated as custom patterns and remapped; other
                    // IDs are kept as stored.
                    if (info.PatternID >= 100 && info.PatternID < 10000 && convertPatternID)
                    {
                        if (patterns != null)
                        {
                            string text4 = null;
                            float[] array = null;
                            // When a separate pattern collection is supplied, definitions come
                            // from it; otherwise they are read from the CustomPattern keys of the
                            // same settings. An ID missing from that collection leaves array null,
                            // and the entry falls back to pattern 1.
                            if (patternsFromFile != null)
                            {
                                if (patternsFromFile.Contains(info.PatternID))
                                {
                                    text4 = patternsFromFile[info.PatternID].Name;
                                    array = patternsFromFile[info.PatternID].Pattern;
                                }
                            }
                            else
                            {
                                string text5 = ".";
                                string text6 = key + "CustomPattern" + info.PatternID + text5;
                                arrayString = "";
                                string key13 = text6 + "Name";
                                setting.GetValue(key13, ref arrayString);
                                text4 = arrayString;
                                int item9 = 0;
                                string key14 = text6 + nameof(Count);
                                setting.GetValue(key14, ref item9);
                                // A missing Count key leaves item9 at 0, giving an empty pattern
                                // array rather than null, so matching still runs.
                                array = new float[item9];
                                for (int j = 0; j < item9; j++)
                                {
                                    float item10 = 0f;
                                    string key15 = text6 + j;
                                    setting.GetValue(key15, ref item10);
                                    array[j] = item10;
                                }
                            }

                            if (array != null)
                            {
                                // First looks for a pattern with the same name and the same
                                // values; a hit is reused as is.
                                short num3 = patterns.Find(text4, array);
                                if (num3 == 0)
                                {
                                    string text7 = text4;
                                    int j = 2;
                                    // The name is taken but with other values, so it tries
                                    // "Name(2)", "Name(3)" and so on. A suffixed name with equal
                                    // values is reused. The first free suffix ends the loop and
                                    // becomes the name of the new pattern.
                                    if (patterns.Find(text4) != 0)
                                    {
                                        while (true)
                                        {
                                            string text8 = ")";
                                            text7 = text4 + "(" + j + text8;
                                            j++;
                                            short num4 = patterns.Find(text7);
                                            if (num4 == 0)
                                            {
                                                break;
                                            }
                                            float[] pattern = patterns[num4].Pattern;
                                            int num5 = array.Length;
                                            // Patterns of different length can never match; only
                                            // element-by-element equal arrays are reused.
                                            if (num5 != pattern.Length)
                                            {
                                                continue;
                                            }

                                            int num6 = 0;
                                            while (num6 < num5 && array[num6] == pattern[num6])
                                            {
                                                num6++;
                                            }

                                            if (num6 >= num5)
                                            {
                                                num3 = num4;
                                                break;
                                            }
                                        }
                                    }

                                    // No reusable pattern was found, so the definition is added
                                    // under the plain name, or under the first free suffixed name.
                                    if (num3 == 0)
                                    {
                                        num3 = patterns.Add(text7, array);
                                    }
                                }
                                info.PatternID = num3;
                            }
                            else
                            {
                                info.PatternID = 1;
                            }
                        }
                        else
                        {
                            // Without a target pattern collection a custom ID cannot be resolved,
                            // so it is reset to 0.
                            info.PatternID = 0;
                        }
                    }

                    // Add assigns the next free ID, so the stored iD is not kept; callers must use
                    // usedNameIDs to translate old IDs to new ones.
                    uint num8 = Add(info.Name, info.PatternID, info.Height, info.LinesFlag, info.Width, info.Type, info.FloorHeight);
                    usedNameIDs[iD] = num8;
                    setIDs.Add(num8);
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Replaces the whole set with the entries from settings and keeps their stored IDs. The
        /// set is cleared before the null check, so a null setting also leaves it empty and returns
        /// false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool Load(SettingsProvider setting, string key, CustomPatterns patterns, CustomPatterns patternsFromFile, [MarshalAs(UnmanagedType.U1)] bool convertPatternID)
        {
            string arrayString = null;
            string id = null;
            dictionary.Clear();
            if (setting == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // 100 is the default next ID when the NewID key is missing.
            uint item = 100u;
            string key2 = key + "NewID";
            setting.GetValue(key2, ref item);
            newID = item;

            int item2 = 0;
            string key3 = key + nameof(Count);
            setting.GetValue(key3, ref item2);

            if (item2 > 0)
            {
                for (int i = 0; i < item2; i++)
                {
                    string text = ".";
                    string text2 = key + "Info" + i + text;

                    uint iD = 0u;
                    string key4 = text2 + "ID";
                    setting.GetValue(key4, ref iD);

                    ConstructDivisionInfo constructDivisionInfo = new ConstructDivisionInfo(iD);
                    arrayString = "";
                    string key5 = text2 + "Name";
                    setting.GetValue(key5, ref arrayString);
                    constructDivisionInfo.Name = arrayString;

                    short item3 = 0;
                    string key6 = text2 + "PatternID";
                    setting.GetValue(key6, ref item3);
                    constructDivisionInfo.PatternID = item3;

                    constructDivisionInfo.Type = setting.GetEnum<ConstructDivisionInfo.HeightType>(text2 + nameof(ConstructDivisionInfo.HeightType), ConstructDivisionInfo.HeightType.Room);

                    double item4 = 0.0;
                    string key7 = text2 + "Height";
                    setting.GetValue(key7, ref item4);
                    constructDivisionInfo.Height = item4;

                    double item5 = 0.0;
                    string key8 = text2 + "FloorHeight";
                    setting.GetValue(key8, ref item5);
                    constructDivisionInfo.FloorHeight = item5;

                    bool item6 = false;
                    string key9 = text2 + "LinesFlag";
                    setting.GetValue(key9, ref item6);
                    constructDivisionInfo.LinesFlag = item6;

                    double item7 = 0.0;
                    string key10 = text2 + "Width";
                    setting.GetValue(key10, ref item7);
                    constructDivisionInfo.Width = item7;

                    // Same custom-pattern remapping as the merging overload: reuse by name and
                    // values, then suffixed names, then add; pattern 1 when no definition is
                    // found, 0 when there is no target collection.
                    if (constructDivisionInfo.PatternID >= 100 && constructDivisionInfo.PatternID < 10000 && convertPatternID)
                    {
                        if (patterns != null)
                        {
                            string text3 = null;
                            float[] array = null;

                            if (patternsFromFile != null)
                            {
                                if (patternsFromFile.Contains(constructDivisionInfo.PatternID))
                                {
                                    text3 = patternsFromFile[constructDivisionInfo.PatternID].Name;
                                    array = patternsFromFile[constructDivisionInfo.PatternID].Pattern;
                                }
                            }
                            else
                            {
                                string text4 = ".";
                                string text5 = key + "CustomPattern" + constructDivisionInfo.PatternID + text4;
                                id = "";
                                string key11 = text5 + "Name";
                                setting.GetValue(key11, ref id);
                                text3 = id;
                                int item8 = 0;
                                string key12 = text5 + nameof(Count);
                                setting.GetValue(key12, ref item8);
                                array = new float[item8];

                                for (int j = 0; j < item8; j++)
                                {
                                    float item9 = 0f;
                                    string key13 = text5 + j;
                                    setting.GetValue(key13, ref item9);
                                    array[j] = item9;
                                }
                            }

                            if (array != null)
                            {
                                short num = patterns.Find(text3, array);
                                if (num == 0)
                                {
                                    string text6 = text3;
                                    int j = 2;
                                    if (patterns.Find(text3) != 0)
                                    {
                                        while (true)
                                        {
                                            string text7 = ")";
                                            text6 = text3 + "(" + j + text7;
                                            j++;
                                            short num2 = patterns.Find(text6);
                                            if (num2 == 0)
                                            {
                                                break;
                                            }

                                            float[] pattern = patterns[num2].Pattern;
                                            int num3 = array.Length;
                                            if (num3 != pattern.Length)
                                            {
                                                continue;
                                            }

                                            int num4 = 0;
                                            while (num4 < num3 && array[num4] == pattern[num4])
                                            {
                                                num4++;
                                            }

                                            if (num4 >= num3)
                                            {
                                                num = num2;
                                                break;
                                            }
                                        }
                                    }

                                    if (num == 0)
                                    {
                                        num = patterns.Add(text6, array);
                                    }
                                }

                                constructDivisionInfo.PatternID = num;
                            }
                            else
                            {
                                constructDivisionInfo.PatternID = 1;
                            }
                        }
                        else
                        {
                            constructDivisionInfo.PatternID = 0;
                        }
                    }

                    // Entries keep their stored IDs; a repeated ID overwrites the earlier entry,
                    // so Count can end lower than the stored count.
                    dictionary[iD] = constructDivisionInfo;
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Writes NewID, Count and one Info&lt;i&gt;. block per entry, in dictionary order. Custom
        /// pattern IDs in use are collected. With patternsToFile they are copied there and the
        /// written IDs are rewritten; otherwise their definitions are written under
        /// CustomPattern&lt;id&gt;. keys. setting must not be null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool Save(SettingsProvider setting, string key, CustomPatterns patterns, CustomPatterns patternsToFile, [MarshalAs(UnmanagedType.U1)] bool convertPatternID)
        {
            uint item = newID;
            string key2 = key + "NewID";
            setting.SetValue(key2, item);

            int item2 = Count;
            string key3 = key + nameof(Count);
            setting.SetValue(key3, item2);

            List<short> list = new List<short>();

            int num = 0;
            foreach (ConstructDivisionInfo value in dictionary.Values)
            {
                string text = ".";
                string text2 = key + "Info" + num + text;

                uint iD = value.ID;
                string key4 = text2 + "ID";
                setting.SetValue(key4, iD);

                string name = value.Name;
                string key5 = text2 + "Name";
                setting.SetValue(key5, name);

                ConstructDivisionInfo.HeightType type = value.Type;
                string key6 = text2 + nameof(ConstructDivisionInfo.HeightType);
                setting.SetValue(key6, type);

                double height = value.Height;
                string key7 = text2 + "Height";
                setting.SetValue(key7, height);

                double floorHeight = value.FloorHeight;
                string key8 = text2 + "FloorHeight";
                setting.SetValue(key8, floorHeight);

                bool linesFlag = value.LinesFlag;
                string key9 = text2 + "LinesFlag";
                setting.SetValue(key9, linesFlag);

                double width = value.Width;
                string key10 = text2 + "Width";
                setting.SetValue(key10, width);

                // A custom pattern ID not present in patterns is written as 0, which matches how
                // Load treats an unresolved pattern.
                if (value.PatternID >= 100 && value.PatternID < 10000 && convertPatternID)
                {
                    if (patterns != null && patterns.Contains(value.PatternID))
                    {
                        // Each used custom pattern is recorded once, even when several entries
                        // share it.
                        if (!list.Contains(value.PatternID))
                        {
                            list.Add(value.PatternID);
                        }

                        short item3 = value.PatternID;
                        string key11 = text2 + "PatternID";
                        setting.SetValue(key11, item3);
                    }
                    else
                    {
                        short item4 = 0;
                        string key12 = text2 + "PatternID";
                        setting.SetValue(key12, item4);
                    }
                }
                else
                {
                    short item5 = value.PatternID;
                    string key13 = text2 + "PatternID";
                    setting.SetValue(key13, item5);
                }

                num++;
            }

            // Second pass: each used pattern is merged into patternsToFile, reusing an equal
            // pattern or adding one under a free name. The PatternID values just written are then
            // read back and replaced with the IDs in patternsToFile.
            if (patternsToFile != null)
            {
                Dictionary<short, short> patternIDMap = new Dictionary<short, short>();
                foreach (short item6 in list)
                {
                    CustomPatterns.Item customPattern = patterns[item6];
                    string text3 = customPattern.Name;
                    int i = 2;
                    short num2 = patternsToFile.Find(text3, customPattern.Pattern);
                    // Unlike Load, a suffixed name is reused only when both name and values match;
                    // a suffixed name with other values just moves on to the next suffix.
                    while (num2 == 0 && patternsToFile.Find(text3) != 0)
                    {
                        string text4 = ")";
                        text3 = customPattern.Name + "(" + i + text4;
                        i++;
                        num2 = patternsToFile.Find(text3, customPattern.Pattern);
                    }

                    if (num2 == 0)
                    {
                        num2 = patternsToFile.Add(text3, customPattern.Pattern);
                    }

                    patternIDMap[item6] = num2;
                }

                int num3 = 0;
                foreach (ConstructDivisionInfo value2 in dictionary.Values)
                {
                    string text5 = ".";
                    string text6 = key + "Info" + num3 + text5;

                    // Must use the same Info<i>. numbering as the first pass; both loops walk
                    // dictionary.Values in the same order with no change to the set in between.
                    short item7 = 1;
                    string key14 = text6 + "PatternID";
                    setting.GetValue(key14, ref item7);

                    // IDs that are not custom patterns have no entry in the map and are left as
                    // written.
                    if (patternIDMap.TryGetValue(item7, out short value3))
                    {
                        short item8 = value3;
                        string key15 = text6 + "PatternID";
                        setting.SetValue(key15, item8);
                    }

                    num3++;
                }

                GC.KeepAlive(this);
                return true;
            }

            // Without a separate pattern target, each used custom pattern is written inline so
            // Load can rebuild it from the same settings.
            foreach (short item9 in list)
            {
                CustomPatterns.Item customPattern2 = patterns[item9];
                string text7 = ".";
                string text8 = key + "CustomPattern" + item9 + text7;

                int i = customPattern2.Pattern.Length;
                string name2 = customPattern2.Name;
                string key16 = text8 + "Name";
                setting.SetValue(key16, name2);

                string key17 = text8 + nameof(Count);
                setting.SetValue(key17, i);

                for (int j = 0; j < i; j++)
                {
                    float item10 = customPattern2.Pattern[j];
                    string key18 = text8 + j;
                    setting.SetValue(key18, item10);
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Stream form of Load without pattern remapping. The keys are key+index+"." with no
        /// "Info", and must match Write exactly. The set is cleared first, and entries keep their
        /// stored IDs.
        /// </summary>
        internal void Read(DictionaryReader reader, string key)
        {
            string text = null;
            dictionary.Clear();

            uint iD = 0u;
            // newID is read in place, so it keeps its current value when the key is absent.
            reader.ReadUInt32(key + "NewID", ref newID);

            var i = 0;
            reader.ReadInt32(key + nameof(Count), ref i);
            short arg = 0;
            if (i > 0)
            {
                for (var j = 0; j < i; j++)
                {
                    string text2 = ".";
                    var str = key + j + text2;

                    // iD is not reset between entries, so a missing ID key repeats the previous
                    // entry's ID and overwrites that entry.
                    reader.ReadUInt32(str + "ID", ref iD);
                    var constructDivisionInfo = new ConstructDivisionInfo(iD);

                    text = null;
                    reader.ReadString(str + "Name", ref text);
                    constructDivisionInfo.Name = text;

                    // arg also carries over from the previous entry when its key is missing.
                    reader.ReadInt16(str + "PatternID", ref arg);
                    constructDivisionInfo.PatternID = arg;

                    var constructDivisionInfo2 = ConstructDivisionInfo.HeightType.Room;
                    reader.ReadEnum(str + nameof(ConstructDivisionInfo.HeightType), ref constructDivisionInfo2);
                    constructDivisionInfo.Type = constructDivisionInfo2;

                    var num = 0.0;
                    reader.ReadDouble(str + "Height", ref num);
                    constructDivisionInfo.Height = num;

                    var num2 = 0.0;
                    reader.ReadDouble(str + "FloorHeight", ref num2);
                    constructDivisionInfo.FloorHeight = num2;

                    var arg2 = false;
                    reader.ReadBoolean(str + "LinesFlag", ref arg2);
                    constructDivisionInfo.LinesFlag = arg2;

                    var num3 = 0.0;
                    reader.ReadDouble(str + "Width", ref num3);
                    constructDivisionInfo.Width = num3;

                    dictionary[iD] = constructDivisionInfo;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Key layout must match Read: key+index+".", with the index counted in dictionary order.
        /// </summary>
        internal void Write(DictionaryWriter writer, string key)
        {
            string text = null;
            uint newID = this.newID;
            writer.WriteUInt32(key + "NewID", newID);

            var num = Count;
            writer.WriteInt32(key + "Count", num);

            var num2 = 0;
            foreach (var value in dictionary.Values)
            {
                string text2 = ".";
                text = key + num2 + text2;

                writer.WriteUInt32(text + "ID", value.ID);
                writer.WriteString(text + "Name", value.Name);
                writer.WriteInt16(text + "PatternID", value.PatternID);
                writer.WriteEnum(text + "HeightType", value.Type);
                writer.WriteDouble(text + "Height", value.Height);
                writer.WriteDouble(text + "FloorHeight", value.FloorHeight);
                writer.WriteBoolean(text + "LinesFlag", value.LinesFlag);
                writer.WriteDouble(text + "Width", value.Width);

                num2++;
            }

            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(uint id)
        {
            try
            {
                return dictionary.ContainsKey(id);
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns the ID of the first entry whose name matches exactly, or 0 when none does. 0 is
        /// never handed out by Add, so it can mean "not found".
        /// </summary>
        public uint Find(string name)
        {
            foreach (ConstructDivisionInfo value in dictionary.Values)
            {
                if (value.Name == name)
                {
                    try
                    {
                        return value.ID;
                    }
                    finally
                    {
                        GC.KeepAlive(this);
                    }
                }
            }

            GC.KeepAlive(this);
            return 0u;
        }

        /// <summary>
        /// Deep copy: each entry is cloned, so later changes to the source entries do not reach
        /// this set. newID is copied too, so the two sets hand out the same next IDs.
        /// </summary>
        public void Copy(ConstructDivisionInfos source)
        {
            dictionary.Clear();
            GC.KeepAlive(this);

            foreach (var current in source.dictionary.Values)
            {
                dictionary[current.ID] = current.Clone();
            }

            newID = source.newID;
        }

        public ConstructDivisionInfos Clone()
        {
            ConstructDivisionInfos constructDivisionInfos = new ConstructDivisionInfos();
            constructDivisionInfos.Copy(this);
            return constructDivisionInfos;
        }

        /// <summary>
        /// Equal when both sets have the same count and every ID maps to an equal entry. newID is
        /// not compared. The order of entries does not matter.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object obj)
        {

            if (!(obj is ConstructDivisionInfos constructDivisionInfos))
            {
                return false;
            }

            ConstructDivisionInfo constructDivisionInfo = null;
            int count = constructDivisionInfos.dictionary.Count;
            if (dictionary.Count != count)
            {
                GC.KeepAlive(this);
                return false;
            }

            foreach (uint key in dictionary.Keys)
            {
                ConstructDivisionInfo constructDivisionInfo2 = dictionary[key];
                constructDivisionInfo = null;

                if (!constructDivisionInfos.dictionary.TryGetValue(key, out constructDivisionInfo))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                if (constructDivisionInfo2.Equals(constructDivisionInfo))
                {
                    continue;
                }

                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the ID of the first entry equal to info, or 0 when none is. Which entry is first
        /// follows dictionary key order, so it is not defined when several match.
        /// </summary>
        public uint ContainsEqualInfo(ConstructDivisionInfo info)
        {
            foreach (uint key in dictionary.Keys)
            {
                if (dictionary[key].Equals(info))
                {
                    try
                    {
                        return key;
                    }
                    finally
                    {
                        GC.KeepAlive(this);
                    }
                }
            }

            return 0u;
        }
    }
}
