/*
 * Maps pen pattern numbers to numbers through a ConvertShortSettings and, alongside it, maps
 * pattern names to numbers through a dictionary; both lookups fall back to the same DefaultNo.
 * Load and Save move both parts through a SettingsProvider under one key. The numeric part is
 * stored under the key itself, and the named part as ExCount plus numbered ExKey and ExValue
 * pairs.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public class ConvertPenPatternSettings
    {
        /// <summary>
        /// Named entries, matched with the dictionary's default case-sensitive string comparison.
        /// </summary>
        private Dictionary<string, short> dictionary;
        private ConvertShortSettings penPatterns;
        public ConvertPenPatternSettings()
        {
            dictionary = new Dictionary<string, short>();
            penPatterns = new ConvertShortSettings();
        }

        /// <summary>
        /// Replaces the named entries with those stored under key. The numeric part is loaded
        /// first, so its DefaultNo is the value a name keeps when its ExValue entry is absent.
        /// Entries with an empty name are skipped, and a repeated name keeps the later value. With
        /// ExCount 2, ExKey.0 "A", ExValue.0 3 and an empty ExKey.1, the result holds only A mapped
        /// to 3.
        /// </summary>
        public void Load(SettingsProvider settingsProvider, string key)
        {
            int index;
            string exPatternName;
            int count;
            string exPatternName2 = null;
            dictionary.Clear();
            penPatterns.Load(settingsProvider, key);
            count = 0;
            string key2 = key + ".ExCount";
            // count stays 0 when the count key is absent, so the loop below reads no named entries.
            settingsProvider.GetValue(key2, ref count);
            index = 0;
            if (0 < count)
            {
                do
                {
                    int keyIndex = index;
                    exPatternName2 = "";
                    string key3 = key + ".ExKey." + keyIndex.ToString();
                    settingsProvider.GetValue(key3, ref exPatternName2);
                    exPatternName = exPatternName2;
                    if (!string.IsNullOrEmpty(exPatternName))
                    {
                        int valueIndex = index;
                        short no = penPatterns.DefaultNo;
                        short no2 = no;
                        string key4 = key + ".ExValue." + valueIndex.ToString();
                        settingsProvider.GetValue(key4, ref no2);
                        dictionary[exPatternName] = no2;
                    }
                    index++;
                }
                while (index < count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes the named entries at indexes 0 to n-1 in dictionary order and then ExCount n.
        /// Load uses that count as its bound, so entries left at higher indexes by an earlier,
        /// longer save are not read back.
        /// </summary>
        public void Save(SettingsProvider settingsProvider, string key)
        {
            penPatterns.Save(settingsProvider, key);
            int index = 0;
            foreach (string item in dictionary.Keys)
            {
                int keyIndex = index;
                string name = key + ".ExKey." + keyIndex.ToString();
                settingsProvider.SetValue(name, item);
                int valueIndex = index;
                string name2 = key + ".ExValue." + valueIndex.ToString();
                settingsProvider.SetValue(name2, dictionary[item]);
                index++;
            }
            string name3 = key + ".ExCount";
            settingsProvider.SetValue(name3, index);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// An unknown name yields DefaultNo rather than throwing; the setter adds the name or
        /// replaces its value.
        /// </summary>
        public short this[string exPatternName]
        {
            get
            {
                if (dictionary.TryGetValue(exPatternName, out short value))
                {
                    GC.KeepAlive(this);
                    return value;
                }
                short defaultNo = penPatterns.DefaultNo;
                GC.KeepAlive(this);
                return defaultNo;
            }
            set
            {
                dictionary[exPatternName] = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Reads and writes pass straight to the numeric table.
        /// </summary>
        public short this[short no]
        {
            get
            {
                short result = penPatterns[no];
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                penPatterns[no] = value;
                GC.KeepAlive(this);
            }
        }

        public short DefaultNo
        {
            get
            {
                short defaultNo = penPatterns.DefaultNo;
                GC.KeepAlive(this);
                return defaultNo;
            }
            set
            {
                penPatterns.DefaultNo = value;
                GC.KeepAlive(this);
            }
        }

        public bool Contains(string exPatternName)
        {
            bool result = dictionary.ContainsKey(exPatternName);
            GC.KeepAlive(this);
            return result;
        }

        public bool Contains(short no)
        {
            bool result = penPatterns.Contains(no);
            GC.KeepAlive(this);
            return result;
        }

        public List<short> GetKeys()
        {
            List<short> result = penPatterns.GetKeys();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Returns a new, sorted list of the names, so changes to it leave the dictionary as it is.
        /// </summary>
        public List<string> GetExKeys()
        {
            List<string> list = new List<string>();
            Dictionary<string, short>.KeyCollection.Enumerator enumerator = dictionary.Keys.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    string item = enumerator.Current;
                    list.Add(item);
                }
                while (enumerator.MoveNext());
            }
            list.Sort();
            GC.KeepAlive(this);
            return list;
        }
    }
}
