/*
 * Maps short keys to short values and returns a default number (1 after construction) for any key
 * not stored. Load and Save move the map through a SettingsProvider as flat entries named from a
 * base key: key.Count, key.Key.i and key.Value.i for i counting from 0, and key.Default.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public class ConvertShortSettings
    {
        private Dictionary<short, short> dictionary;
        private short defaultNo;

        public ConvertShortSettings()
        {
            this.dictionary = new Dictionary<short, short>();
            this.defaultNo = 1;
        }
        /// <summary>
        /// The getter returns defaultNo for a missing key, so a stored value equal to the default
        /// looks the same as no entry; use Contains to tell them apart. The setter adds a new entry
        /// or overwrites an existing one.
        /// </summary>
        public short this[short no]
        {
            get
            {
                short n;
                if (!this.dictionary.TryGetValue(no, out n))
                {
                    return this.defaultNo;
                }
                return n;
            }
            set
            {
                this.dictionary[no] = value;
                GC.KeepAlive(this);
            }
        }
        public short DefaultNo
        {
            get
            {
                return this.defaultNo;
            }
            set
            {
                this.defaultNo = value;
            }
        }
        public bool Contains(short no)
        {
            bool b = this.dictionary.ContainsKey(no);
            GC.KeepAlive(this);
            return b;
        }
        /// <summary>
        /// Returns a new list of the keys sorted ascending, so changing the list does not change
        /// the map.
        /// </summary>
        public List<short> GetKeys()
        {
            List<short> list = new List<short>();
            foreach (short no in this.dictionary.Keys)
            {
                list.Add(no);
            }
            list.Sort();
            GC.KeepAlive(this);
            return list;
        }
        /// <summary>
        /// 読み込み
        /// </summary>
        /// <param name="settingsProvider">設定情報提供者</param>
        /// <param name="key">キー</param>
        public void Load(SettingsProvider settingsProvider, string key)
        {
            // Clearing first makes Load replace the whole map rather than merge into it.
            this.dictionary.Clear();
            string s = key + ".Count";
            int n = 0;
            settingsProvider.GetValue(s, ref n);
            int i = 0;
            // With a count of 0 or less, no pairs are read.
            while (i < n)
            {
                int p = i;
                short k1 = 0;
                String k3 = ".Key.";
                string k = key + k3 + p.ToString();
                settingsProvider.GetValue(k, ref k1);
                int q = i;
                short v1 = 0;
                string v3 = ".Value.";
                string v = key + v3 + q.ToString();
                settingsProvider.GetValue(v, ref v1);
                // If two indices hold the same key, the later index wins.
                this.dictionary[k1] = v1;
                i = i + 1;
            }
            // Starts at 1, the same default the constructor sets.
            short d = 1;
            string d2 = key + ".Default";
            settingsProvider.GetValue(d2, ref d);
            this.defaultNo = d;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="settingsProvider">設定情報提供者</param>
        /// <param name="key">キー</param>
        public void Save(SettingsProvider settingsProvider, string key)
        {
            // For base key "A" with two entries, this writes A.Key.0, A.Value.0, A.Key.1 and
            // A.Value.1, then A.Count = 2.
            int i = 0;
            foreach (short no in this.dictionary.Keys)
            {
                int p = i;
                String k1 = ".Key.";
                string k = key + k1 + p.ToString();
                settingsProvider.SetValue(k, no);
                int q = i;
                short v = this.dictionary[no];
                String v1 = ".Value.";
                string v2 = key + v1 + q.ToString();
                settingsProvider.SetValue(v2, v);
                i = i + 1;
            }
            int c = i;
            string s = key + ".Count";
            settingsProvider.SetValue(s, c);
            short d = this.defaultNo;
            string d2 = key + ".Default";
            settingsProvider.SetValue(d2, d);
            GC.KeepAlive(this);
        }
    }
}
