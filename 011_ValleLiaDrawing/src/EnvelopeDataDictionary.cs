using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Drawing
{
    /// <summary>
    /// EnvelopeDataのDictionary。
    /// </summary>
    [Serializable]
    public partial class EnvelopeDataDictionary
    {
        /// <summary>
        /// Stays null until the first Add or a Read with a positive count, and Clear sets it back
        /// to null; every member treats null as empty.
        /// </summary>
        private Dictionary<uint, EnvelopeData> dictionary = null;

        /// <summary>
        /// 初期化。
        /// </summary>
        public EnvelopeDataDictionary()
        {
        }

        /////////////////////
        // プロパティ

        /// <summary>
        /// Dictionaryが空かどうか。
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (this.dictionary == null)
                    return true;

                // GC.KeepAlive(this) keeps this instance reachable until the count has been read;
                // the same pattern follows every access below.
                var b = this.dictionary.Count == 0;
                GC.KeepAlive(this);
                return b;
            }
        }

        /// <summary>
        /// Dictionaryのカウント数。
        /// </summary>
        public int Count
        {
            get
            {
                if (this.dictionary == null)
                    return 0;

                var count = this.dictionary.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// EnvelopeDataを取得する。
        /// </summary>
        public EnvelopeData this[uint id]
        {
            get
            {
                // A null dictionary and a missing id both give null rather than throwing
                // KeyNotFoundException.
                if (this.dictionary == null)
                    return null;

                if (!this.dictionary.ContainsKey(id))
                {
                    GC.KeepAlive(this);
                    return null;
                }

                var data = this.dictionary[id];
                GC.KeepAlive(this);
                return data;
            }
        }

        /// <summary>
        /// EnvelopeDataのコレクション。
        /// </summary>
        public Dictionary<uint, EnvelopeData>.ValueCollection Values
        {
            get
            {
                // While the dictionary is null an empty collection is returned.
                var dict = (this.dictionary ?? new Dictionary<uint, EnvelopeData>()).Values;
                GC.KeepAlive(this);
                return dict;
            }
        }

        /// <summary>
        /// EnvelopeDataのキーのコレクション。
        /// </summary>
        public Dictionary<uint, EnvelopeData>.KeyCollection Keys
        {
            get
            {
                // Same as Values: an empty collection when nothing has been added or after Clear.
                var coll = (this.dictionary ?? new Dictionary<uint, EnvelopeData>()).Keys;
                GC.KeepAlive(this);
                return coll;
            }
        }

        /////////////////////
        // メソッド

        /// <summary>
        /// クローンを作成する。
        /// </summary>
        public EnvelopeDataDictionary Clone()
        {
            var clone = new EnvelopeDataDictionary();
            // Copy is defined in another part of this partial class; the clone starts empty and
            // takes its content from there.
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// EnvelopDataを追加。
        /// </summary>
        public void Add(uint id, EnvelopeData envelopeData)
        {
            if (this.dictionary == null)
                this.dictionary = new Dictionary<uint, EnvelopeData>();
            // The indexer overwrites an existing entry, so adding the same id twice keeps the last
            // data instead of throwing.
            this.dictionary[id] = envelopeData;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// EnvelopeDataを削除。
        /// </summary>
        public void Remove(uint id)
        {
            if (this.dictionary == null)
                return;
            this.dictionary.Remove(id);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// EnvelopeDataをクリア。
        /// </summary>
        public void Clear()
        {
            // Drops the whole dictionary instead of emptying it, so IsEmpty, Count and Contains
            // report empty through their null checks.
            this.dictionary = null;
        }

        /// <summary>
        /// 指定されたIDを含んでいるかどうか。
        /// </summary>
        public bool Contains(uint id)
        {
            if (this.dictionary == null)
                return false;

            var b = this.dictionary.ContainsKey(id);
            GC.KeepAlive(this);
            return b;
        }

        /// <summary>
        /// 指定されたDictionaryにアクセスして、自分自身のデータを復元する。
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            // If the key is absent the count stays 0, and the collection ends up cleared.
            int count = 0;
            reader.ReadInt32(key + "Count", ref count);

            if (count > 0)
            {
                // Existing entries are always replaced, never merged.
                this.dictionary = new Dictionary<uint, EnvelopeData>();

                for (int index = 0; index < count; index++)
                {
                    // Item keys are the prefix, the index and a valvavan; for example key "Env" with
                    // index 2 gives "Env2.ID" and data fields under "Env2.".
                    string itemKey = key + index + ".";
                    EnvelopeData envdata = new EnvelopeData();
                    uint id = 0;
                    reader.ReadUInt32(itemKey + "ID", ref id);
                    envdata.Read(reader, itemKey);
                    // A duplicate saved id overwrites the earlier item, so Count can end up below
                    // the stored count.
                    this.dictionary[id] = envdata;
                }
            }
            else
            {
                this.dictionary = null;
            }
        }

    }
}
