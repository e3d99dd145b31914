/*
 * Keeps a set of ConstructDivisionInfo records keyed by uint ID and moves them to and from two
 * storage forms. The seven-argument Add hands out IDs from the newID counter, stepping past any ID
 * already in use. Both Load overloads and Save use a SettingsProvider, with keys built as key +
 * "Info" + index + "." plus a field name. They can also remap custom pattern IDs between 100 and
 * 9999 against a CustomPatterns table. The seven-argument Load merges only the entries the caller
 * lists in usedNameIDs, while the five-argument one replaces the contents. Read and Write use a
 * flat key + index + "." layout with no pattern handling, and Copy, Clone, Equals and the lookups
 * work on the in-memory dictionary only.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ValleLia.Math;
namespace ValleLia.Tools
{
    /// <summary>
    /// Serializable collection whose only state is the ID counter and the dictionary; Equals looks
    /// only at the dictionary contents.
    /// </summary>
    [Serializable]
    public class ConstructDivisionInfos
    {
        /// <summary>
        /// Next ID candidate for the seven-argument Add. It is not advanced after an Add, so the
        /// following Add finds it taken and steps on. Load, Read and Copy overwrite it, and the
        /// merging Load raises it to the highest key in use.
        /// </summary>
        private uint newID;

        /// <summary>
        /// Entries keyed by ID. Add(info), Load, Read and Copy all insert through the indexer, so a
        /// repeated ID replaces the earlier entry rather than throwing.
        /// </summary>
        private Dictionary<uint, ConstructDivisionInfo> dictionary;

        public ConstructDivisionInfos()
        {
            dictionary = new Dictionary<uint, ConstructDivisionInfo>();
        }

        /// <summary>
        /// Live view of the IDs: it reflects later additions and removals, and, as with any
        /// Dictionary view, enumerating it while the collection changes throws. GC.KeepAlive here
        /// and elsewhere only keeps this instance reachable until that point and never changes a
        /// result.
        /// </summary>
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

        /// <summary>
        /// Live view of the entries, in the same order as Keys; Save and Write number the saved
        /// entries by this order.
        /// </summary>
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

        /// <summary>
        /// Hands out the internal dictionary itself, so changes made through it bypass the ID
        /// allocation in Add and are seen by every other member.
        /// </summary>
        public Dictionary<uint, ConstructDivisionInfo> Dictionary => dictionary;

        /// <summary>
        /// Number of entries; Save and Write store it as the count that the Load overloads and Read
        /// loop over.
        /// </summary>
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
        /// Linear search by name: returns the first entry in enumeration order whose Name equals
        /// name under ordinal string ==, or null when none does. The merging Load uses it to detect
        /// names already present.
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

        /// <summary>
        /// Returns null rather than throwing when the ID is absent.
        /// </summary>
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
        /// Creates an entry with a fresh ID and returns that ID. The counter is raised to at least
        /// 1, then, if that value is taken, increased until a free one is found. Example: with keys
        /// {1, 2, 3} and newID 1, the loop tries 2, 3, then 4, which is free, so the entry gets ID
        /// 4 and newID stays 4.
        /// </summary>
        internal uint Add(string name, short patternID, double height, [MarshalAs(UnmanagedType.U1)] bool linesFlag, double width, ConstructDivisionInfo.HeightType type, double floorHeight)
        {
            // A zero counter, as after construction, is bumped to 1 so allocation starts at 1.
            if (newID < 1)
            {
                newID = 1;
            }

            if (dictionary.ContainsKey(newID))
            {
                uint nextID;
                // The loop tests nextID, which already equals the updated newID, so it stops with
                // newID on the first unused value.
                do
                {
                    nextID = newID + 1;
                    newID = nextID;
                }
                while (dictionary.ContainsKey(nextID));
            }

            // The constructor fixes the ID and the remaining properties come from the arguments.
            // Add(info) then stores the entry under that ID.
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
        /// Stores info under its own ID, replacing any entry already there; no ID is allocated.
        /// </summary>
        internal void Add(ConstructDivisionInfo info)
        {
            dictionary[info.ID] = info;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Removing an absent ID does nothing, and newID is left unchanged, so Add, which only
        /// searches upward from newID, does not return to a removed lower ID.
        /// </summary>
        internal void Remove(uint id)
        {
            dictionary.Remove(id);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Empties the entries but keeps newID.
        /// </summary>
        internal void Clear()
        {
            dictionary.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Merges saved entries into this collection instead of replacing it. usedNameIDs maps
        /// saved IDs to IDs here, and only saved IDs already present as keys are imported; each
        /// such key's value is set to the ID the entry ends up under. A saved entry whose name
        /// already exists is not added, and its saved ID is pointed at the existing entry. Each
        /// newly added ID is also appended to setIDs, and the method returns false only when
        /// setting is null.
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

            int count = 0;

            ConstructDivisionInfo info;

            // The count key is key + "Count"; count starts at 0, so if it stays 0 or is negative
            // no entry is read.
            string key4 = key + nameof(Count);
            setting.GetValue(key4, ref count);

            string key5;

            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    string text = ".";
                    // Each saved entry lives under key + "Info" + i + ".", the layout Save writes,
                    // so i is the saved position, not the ID.
                    key5 = key + "Info" + i + text;
                    uint iD = 0u;
                    string idKey = key5 + "ID";
                    setting.GetValue(idKey, ref iD);
                    id = "";
                    string key6 = key5 + "Name";
                    setting.GetValue(key6, ref id);
                    string name = id;
                    // A name match wins over the ID: a saved entry with the same name as an
                    // existing one is never duplicated.
                    ConstructDivisionInfo constructDivisionInfo = this[name];
                    if (constructDivisionInfo != null)
                    {
                        // Only IDs the caller already listed are remapped; assigning through the
                        // indexer without this check would add new keys.
                        if (usedNameIDs.ContainsKey(iD))
                        {
                            usedNameIDs[iD] = constructDivisionInfo.ID;
                        }
                        continue;
                    }

                    // Saved entries the caller did not list are skipped, so only referenced
                    // divisions are imported.
                    if (!usedNameIDs.ContainsKey(iD))
                    {
                        continue;
                    }

                    // Finds the largest key; with an empty collection maxID stays 0 and newID
                    // keeps its value. Example: keys {3, 7} set newID to 7, and the Add below,
                    // finding 7 taken, allocates 8.
                    uint maxID = 0u;
                    foreach (uint key7 in Keys)
                    {
                        if (maxID == 0 || maxID < key7)
                        {
                            maxID = key7;
                        }
                    }

                    if (maxID != 0)
                    {
                        newID = maxID;
                    }

                    // This temporary only carries the values read; its own ID is never stored,
                    // because the seven-argument Add allocates a new one.
                    info = new ConstructDivisionInfo();
                    info.Name = name;

                    short item4 = 0;

                    string key8 = key5 + "PatternID";
                    setting.GetValue(key8, ref item4);
                    info.PatternID = item4;
                    // Room is passed to GetEnum as the default height type.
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

                    // Pattern IDs from 100 to 9999 are treated as custom patterns and, when
                    // convertPatternID is set, translated into IDs of the patterns table; other
                    // IDs are kept as read. With no patterns table the ID becomes 0.
                    if (info.PatternID >= 100 && info.PatternID < 10000 && convertPatternID)
                    {
                        if (patterns != null)
                        {
                            string patternName = null;
                            float[] array = null;
                            // With a file table, the name and values come from it, and an ID it
                            // lacks leaves array null. Without one, they are read from the
                            // CustomPattern block that Save writes under key + "CustomPattern" +
                            // id + ".".
                            if (patternsFromFile != null)
                            {
                                if (patternsFromFile.Contains(info.PatternID))
                                {
                                    patternName = patternsFromFile[info.PatternID].Name;
                                    array = patternsFromFile[info.PatternID].Pattern;
                                }
                            }
                            else
                            {
                                string dot = ".";
                                string patternKey = key + "CustomPattern" + info.PatternID + dot;
                                arrayString = "";
                                string key13 = patternKey + "Name";
                                setting.GetValue(key13, ref arrayString);
                                patternName = arrayString;
                                int item9 = 0;
                                string key14 = patternKey + nameof(Count);
                                setting.GetValue(key14, ref item9);
                                // The stored count sizes the array, so a count of 0 gives an empty
                                // pattern that still goes through the lookup below.
                                array = new float[item9];
                                for (int j = 0; j < item9; j++)
                                {
                                    float item10 = 0f;
                                    string key15 = patternKey + j;
                                    setting.GetValue(key15, ref item10);
                                    array[j] = item10;
                                }
                            }

                            if (array != null)
                            {
                                // A pattern with the same name and values is reused as is.
                                // Otherwise, if the plain name is taken, name(2), name(3) and so
                                // on are tried: a candidate with identical values is reused, one
                                // with different values is skipped, and the first unused candidate
                                // becomes the name the pattern is added under. Example: Dash
                                // differs, Dash(2) differs and Dash(3) is absent, so the pattern
                                // is added as Dash(3).
                                short patternID = patterns.Find(patternName, array);
                                if (patternID == 0)
                                {
                                    string candidateName = patternName;
                                    int j = 2;
                                    if (patterns.Find(patternName) != 0)
                                    {
                                        while (true)
                                        {
                                            string closeParen = ")";
                                            candidateName = patternName + "(" + j + closeParen;
                                            j++;
                                            short foundID = patterns.Find(candidateName);
                                            if (foundID == 0)
                                            {
                                                break;
                                            }
                                            // Values are compared element by element with float ==
                                            // once the lengths agree. A length mismatch moves on
                                            // to the next suffix, because j has already been
                                            // incremented.
                                            float[] pattern = patterns[foundID].Pattern;
                                            int length = array.Length;
                                            if (length != pattern.Length)
                                            {
                                                continue;
                                            }

                                            int matchCount = 0;
                                            while (matchCount < length && array[matchCount] == pattern[matchCount])
                                            {
                                                matchCount++;
                                            }

                                            if (matchCount >= length)
                                            {
                                                patternID = foundID;
                                                break;
                                            }
                                        }
                                    }

                                    // A 0 here means no reusable pattern was found; candidateName
                                    // is the plain name if it was free, else the first unused
                                    // suffixed name.
                                    if (patternID == 0)
                                    {
                                        patternID = patterns.Add(candidateName, array);
                                    }
                                }
                                info.PatternID = patternID;
                            }
                            else
                            {
                                // Reached only when patternsFromFile was given but lacks this ID;
                                // the entry falls back to pattern 1.
                                info.PatternID = 1;
                            }
                        }
                        else
                        {
                            info.PatternID = 0;
                        }
                    }

                    // Allocates a fresh ID in this collection, then records the saved-to-new
                    // mapping and reports the ID through setIDs.
                    uint addedID = Add(info.Name, info.PatternID, info.Height, info.LinesFlag, info.Width, info.Type, info.FloorHeight);
                    usedNameIDs[iD] = addedID;
                    setIDs.Add(addedID);
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Replaces the contents with the entries saved under key. The dictionary is emptied first,
        /// so a null setting leaves the collection empty and returns false. newID is read from key
        /// + "NewID" into a value seeded with 100 and passed by ref. Entries keep their saved IDs,
        /// and pattern IDs are converted as in the merging overload, but without name checks or
        /// usedNameIDs.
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
                    string prefix = key + "Info" + i + text;

                    uint iD = 0u;
                    string key4 = prefix + "ID";
                    setting.GetValue(key4, ref iD);

                    // The saved ID is used directly, so the entry keeps the identity it had when
                    // saved.
                    ConstructDivisionInfo constructDivisionInfo = new ConstructDivisionInfo(iD);
                    arrayString = "";
                    string key5 = prefix + "Name";
                    setting.GetValue(key5, ref arrayString);
                    constructDivisionInfo.Name = arrayString;

                    short item3 = 0;
                    string key6 = prefix + "PatternID";
                    setting.GetValue(key6, ref item3);
                    constructDivisionInfo.PatternID = item3;

                    constructDivisionInfo.Type = setting.GetEnum<ConstructDivisionInfo.HeightType>(prefix + nameof(ConstructDivisionInfo.HeightType), ConstructDivisionInfo.HeightType.Room);

                    double item4 = 0.0;
                    string key7 = prefix + "Height";
                    setting.GetValue(key7, ref item4);
                    constructDivisionInfo.Height = item4;

                    double item5 = 0.0;
                    string key8 = prefix + "FloorHeight";
                    setting.GetValue(key8, ref item5);
                    constructDivisionInfo.FloorHeight = item5;

                    bool item6 = false;
                    string key9 = prefix + "LinesFlag";
                    setting.GetValue(key9, ref item6);
                    constructDivisionInfo.LinesFlag = item6;

                    double item7 = 0.0;
                    string key10 = prefix + "Width";
                    setting.GetValue(key10, ref item7);
                    constructDivisionInfo.Width = item7;

                    // Same custom-pattern translation as the merging Load; an ID outside 100 to
                    // 9999, or any ID when convertPatternID is false, is stored unchanged.
                    if (constructDivisionInfo.PatternID >= 100 && constructDivisionInfo.PatternID < 10000 && convertPatternID)
                    {
                        if (patterns != null)
                        {
                            string patternName = null;
                            float[] array = null;

                            if (patternsFromFile != null)
                            {
                                if (patternsFromFile.Contains(constructDivisionInfo.PatternID))
                                {
                                    patternName = patternsFromFile[constructDivisionInfo.PatternID].Name;
                                    array = patternsFromFile[constructDivisionInfo.PatternID].Pattern;
                                }
                            }
                            else
                            {
                                string dot = ".";
                                string patternKey = key + "CustomPattern" + constructDivisionInfo.PatternID + dot;
                                id = "";
                                string key11 = patternKey + "Name";
                                setting.GetValue(key11, ref id);
                                patternName = id;
                                int item8 = 0;
                                string key12 = patternKey + nameof(Count);
                                setting.GetValue(key12, ref item8);
                                array = new float[item8];

                                for (int j = 0; j < item8; j++)
                                {
                                    float item9 = 0f;
                                    string key13 = patternKey + j;
                                    setting.GetValue(key13, ref item9);
                                    array[j] = item9;
                                }
                            }

                            if (array != null)
                            {
                                short patternID = patterns.Find(patternName, array);
                                if (patternID == 0)
                                {
                                    string candidateName = patternName;
                                    int j = 2;
                                    if (patterns.Find(patternName) != 0)
                                    {
                                        while (true)
                                        {
                                            string closeParen = ")";
                                            candidateName = patternName + "(" + j + closeParen;
                                            j++;
                                            short foundID = patterns.Find(candidateName);
                                            if (foundID == 0)
                                            {
                                                break;
                                            }

                                            float[] pattern = patterns[foundID].Pattern;
                                            int length = array.Length;
                                            if (length != pattern.Length)
                                            {
                                                continue;
                                            }

                                            int matchCount = 0;
                                            while (matchCount < length && array[matchCount] == pattern[matchCount])
                                            {
                                                matchCount++;
                                            }

                                            if (matchCount >= length)
                                            {
                                                patternID = foundID;
                                                break;
                                            }
                                        }
                                    }

                                    if (patternID == 0)
                                    {
                                        patternID = patterns.Add(candidateName, array);
                                    }
                                }

                                constructDivisionInfo.PatternID = patternID;
                            }
                            else
                            {
                                // patternsFromFile was given but lacks this ID, so pattern 1 is
                                // used.
                                constructDivisionInfo.PatternID = 1;
                            }
                        }
                        else
                        {
                            // With no patterns table the custom pattern reference is dropped to 0.
                            constructDivisionInfo.PatternID = 0;
                        }
                    }

                    // Stored under the saved ID; if two saved entries share an ID, only the last
                    // is kept.
                    dictionary[iD] = constructDivisionInfo;
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Writes NewID, Count and each entry under key + "Info" + index + ".", where the index is
        /// the enumeration position. With convertPatternID, each custom pattern ID (100 to 9999)
        /// that the patterns table holds is collected once, and those it does not hold are written
        /// as 0. The collected patterns then go into patternsToFile, with the saved IDs rewritten
        /// to that table's IDs, or else into CustomPattern blocks in the settings. Returns true on
        /// both paths.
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

            // Distinct custom pattern IDs referenced by entries, in first-use order; both pattern
            // output paths below are driven by this list.
            List<short> list = new List<short>();

            int entryIndex = 0;
            foreach (ConstructDivisionInfo value in dictionary.Values)
            {
                string text = ".";
                string prefix = key + "Info" + entryIndex + text;

                uint iD = value.ID;
                string key4 = prefix + "ID";
                setting.SetValue(key4, iD);

                string name = value.Name;
                string key5 = prefix + "Name";
                setting.SetValue(key5, name);

                ConstructDivisionInfo.HeightType type = value.Type;
                string key6 = prefix + nameof(ConstructDivisionInfo.HeightType);
                // nameof gives "HeightType", the same key both Load overloads pass to GetEnum.
                setting.SetValue(key6, type);

                double height = value.Height;
                string key7 = prefix + "Height";
                setting.SetValue(key7, height);

                double floorHeight = value.FloorHeight;
                string key8 = prefix + "FloorHeight";
                setting.SetValue(key8, floorHeight);

                bool linesFlag = value.LinesFlag;
                string key9 = prefix + "LinesFlag";
                setting.SetValue(key9, linesFlag);

                double width = value.Width;
                string key10 = prefix + "Width";
                setting.SetValue(key10, width);

                // Only custom IDs are checked against patterns; other IDs, and all IDs when
                // convertPatternID is false, are written unchanged.
                if (value.PatternID >= 100 && value.PatternID < 10000 && convertPatternID)
                {
                    if (patterns != null && patterns.Contains(value.PatternID))
                    {
                        if (!list.Contains(value.PatternID))
                        {
                            list.Add(value.PatternID);
                        }

                        short item3 = value.PatternID;
                        string key11 = prefix + "PatternID";
                        setting.SetValue(key11, item3);
                    }
                    else
                    {
                        short item4 = 0;
                        string key12 = prefix + "PatternID";
                        setting.SetValue(key12, item4);
                    }
                }
                else
                {
                    short item5 = value.PatternID;
                    string key13 = prefix + "PatternID";
                    setting.SetValue(key13, item5);
                }

                entryIndex++;
            }

            // With a target table, patterns are merged into it instead of the settings, and no
            // CustomPattern blocks are written.
            if (patternsToFile != null)
            {
                Dictionary<short, short> patternIDMap = new Dictionary<short, short>();
                foreach (short item6 in list)
                {
                    CustomPatterns.Item customPattern = patterns[item6];
                    string patternName = customPattern.Name;
                    int i = 2;
                    // Reuses a pattern with the same name and values; otherwise tries name(2),
                    // name(3) and so on until one matches exactly or the name is free. Example:
                    // Dash exists with other values and Dash(2) is absent, so the loop stops at
                    // Dash(2) and the pattern is added under that name.
                    short newPatternID = patternsToFile.Find(patternName, customPattern.Pattern);
                    while (newPatternID == 0 && patternsToFile.Find(patternName) != 0)
                    {
                        string closeParen = ")";
                        patternName = customPattern.Name + "(" + i + closeParen;
                        i++;
                        newPatternID = patternsToFile.Find(patternName, customPattern.Pattern);
                    }

                    if (newPatternID == 0)
                    {
                        newPatternID = patternsToFile.Add(patternName, customPattern.Pattern);
                    }

                    // Maps the ID in patterns to the ID in patternsToFile.
                    patternIDMap[item6] = newPatternID;
                }

                // Walks Values again in the same order as the first loop, since the dictionary has
                // not changed in between, so rereadIndex addresses the same prefix. Each written
                // PatternID is read back, seeded with 1, and replaced by its mapped ID when there
                // is one; written zeros and unmapped IDs stay as they are.
                int rereadIndex = 0;
                foreach (ConstructDivisionInfo value2 in dictionary.Values)
                {
                    string dot = ".";
                    string prefix = key + "Info" + rereadIndex + dot;

                    short item7 = 1;
                    string key14 = prefix + "PatternID";
                    setting.GetValue(key14, ref item7);

                    if (patternIDMap.TryGetValue(item7, out short value3))
                    {
                        short item8 = value3;
                        string key15 = prefix + "PatternID";
                        setting.SetValue(key15, item8);
                    }

                    rereadIndex++;
                }

                GC.KeepAlive(this);
                return true;
            }

            // Without a target table, each referenced pattern is written under key +
            // "CustomPattern" + id + "." as Name, Count and one value per index, the block Load
            // reads when patternsFromFile is null.
            foreach (short item9 in list)
            {
                CustomPatterns.Item customPattern2 = patterns[item9];
                string dot = ".";
                string patternKey = key + "CustomPattern" + item9 + dot;

                int i = customPattern2.Pattern.Length;
                string name2 = customPattern2.Name;
                string key16 = patternKey + "Name";
                setting.SetValue(key16, name2);

                string key17 = patternKey + nameof(Count);
                setting.SetValue(key17, i);

                for (int j = 0; j < i; j++)
                {
                    float item10 = customPattern2.Pattern[j];
                    string key18 = patternKey + j;
                    setting.SetValue(key18, item10);
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Replaces the contents from a DictionaryReader, using key + index + "." prefixes with no
        /// "Info" part and no pattern translation. newID is read straight into the field, and each
        /// entry is stored under its saved ID, matching the layout Write produces.
        /// </summary>
        internal void Read(DictionaryReader reader, string key)
        {
            string text = null;
            dictionary.Clear();

            uint iD = 0u;
            reader.ReadUInt32(key + "NewID", ref newID);

            var i = 0;
            reader.ReadInt32(key + nameof(Count), ref i);
            short arg = 0;
            if (i > 0)
            {
                for (var j = 0; j < i; j++)
                {
                    string dot = ".";
                    var str = key + j + dot;

                    reader.ReadUInt32(str + "ID", ref iD);
                    var constructDivisionInfo = new ConstructDivisionInfo(iD);

                    text = null;
                    reader.ReadString(str + "Name", ref text);
                    constructDivisionInfo.Name = text;

                    reader.ReadInt16(str + "PatternID", ref arg);
                    constructDivisionInfo.PatternID = arg;

                    // Room is the value in place before ReadEnum runs.
                    var constructDivisionInfo2 = ConstructDivisionInfo.HeightType.Room;
                    reader.ReadEnum(str + nameof(ConstructDivisionInfo.HeightType), ref constructDivisionInfo2);
                    constructDivisionInfo.Type = constructDivisionInfo2;

                    var height = 0.0;
                    reader.ReadDouble(str + "Height", ref height);
                    constructDivisionInfo.Height = height;

                    var floorHeight = 0.0;
                    reader.ReadDouble(str + "FloorHeight", ref floorHeight);
                    constructDivisionInfo.FloorHeight = floorHeight;

                    var arg2 = false;
                    reader.ReadBoolean(str + "LinesFlag", ref arg2);
                    constructDivisionInfo.LinesFlag = arg2;

                    var width = 0.0;
                    reader.ReadDouble(str + "Width", ref width);
                    constructDivisionInfo.Width = width;

                    dictionary[iD] = constructDivisionInfo;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Counterpart of Read: writes NewID, Count, then each entry in enumeration order under key
        /// + index + ".". The literals "Count" and "HeightType" match the nameof keys Read uses.
        /// </summary>
        internal void Write(DictionaryWriter writer, string key)
        {
            string text = null;
            uint newID = this.newID;
            writer.WriteUInt32(key + "NewID", newID);

            var count = Count;
            writer.WriteInt32(key + "Count", count);

            var index = 0;
            foreach (var value in dictionary.Values)
            {
                string dot = ".";
                text = key + index + dot;

                writer.WriteUInt32(text + "ID", value.ID);
                writer.WriteString(text + "Name", value.Name);
                writer.WriteInt16(text + "PatternID", value.PatternID);
                writer.WriteEnum(text + "HeightType", value.Type);
                writer.WriteDouble(text + "Height", value.Height);
                writer.WriteDouble(text + "FloorHeight", value.FloorHeight);
                writer.WriteBoolean(text + "LinesFlag", value.LinesFlag);
                writer.WriteDouble(text + "Width", value.Width);

                index++;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Checks only the ID key, not names.
        /// </summary>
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
        /// Returns the ID of the first entry, in enumeration order, whose name matches, or 0 when
        /// none does; IDs from Add start at 1.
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
        /// Replaces this collection's entries with the Clone() results of the source's entries,
        /// each under its own ID. It also takes the source's newID so later Add calls continue from
        /// the same counter.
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

        /// <summary>
        /// A new instance filled by Copy, so its entries are Clone() results rather than the same
        /// objects.
        /// </summary>
        public ConstructDivisionInfos Clone()
        {
            ConstructDivisionInfos constructDivisionInfos = new ConstructDivisionInfos();
            constructDivisionInfos.Copy(this);
            return constructDivisionInfos;
        }

        /// <summary>
        /// Equal when the other object is a ConstructDivisionInfos with the same number of entries
        /// and, for every key here, has an entry under the same key that
        /// ConstructDivisionInfo.Equals accepts; newID is not compared. Equal counts plus every key
        /// being found make the two key sets identical.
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
        /// Returns the key of the first entry, in enumeration order, that equals info by
        /// ConstructDivisionInfo.Equals, or 0 if none does.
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
