/*
 * Keeps an ordered list of named entries and persists them through SettingsProvider. Each entry
 * bundles an ExternalPropertyItems description list, an ExternalPropertyKeys list, a collection of
 * entity names to disable, a category type and a not-output flag. Entries are reached by position
 * through the indexer and paired get_/set_ methods, or located by name with IndexOf, which returns
 * the first match. Load clears the list, reads every entry under keys built from a prefix and the
 * entry index, then runs Convert to upgrade older data; Save writes the same layout but always
 * stamps LatestVersion. Sort reorders entries, and RemoveDefaultItem filters each entry's
 * description list.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    [Serializable]
    public class ExternalPropertyItemsList
    {
        /// <summary>
        /// Starts with an empty list and a version of 0, since version is only assigned by Load;
        /// Version therefore reports 0 until a load has run.
        /// </summary>
        public ExternalPropertyItemsList()
        {
            items = new List<ItemEntry>();
        }

        /// <summary>
        /// バージョンを取得する
        /// </summary>
        public int Version
        {
            get
            {
                // Reports the version read from the settings, not LatestVersion: Convert upgrades
                // the data but leaves this field as loaded, so data written at version 3 still
                // reports 3 after loading.
                return version;
            }
        }

        /// <summary>
        /// 要素数を取得する
        /// </summary>
        public int Count
        {
            get
            {
                int ret = items.Count;

                // GC.KeepAlive(this) keeps this instance reachable up to this point; it changes
                // neither the list nor the result, and the same call closes most members below.
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// 説明リストを取得、設定する
        /// </summary>
        /// <param name="index">添え字</param>
        /// <returns>説明リスト</returns>
        public ExternalPropertyItems this[int index]
        {
            get
            {
                // Every index-based accessor reads through List indexing, so an index outside
                // 0..Count-1 throws ArgumentOutOfRangeException.
                ExternalPropertyItems ret = items[index].Items;

                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                // The value is copied into the existing list instead of replacing the reference, so
                // references obtained earlier through the getter stay attached to this entry.
                items[index].Items.Copy(value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 名称を取得する
        /// </summary>
        /// <param name="index">添え字</param>
        /// <returns>名称</returns>
        public string get_Name(int index)
        {
            string ret = items[index].Name;

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 名称を設定する
        /// </summary>
        /// <param name="index">添え字</param>
        /// <param name="value">名称</param>
        public void set_Name(int index, string value)
        {
            // ItemEntry is a class, so assigning through items[index] updates the stored entry
            // itself; Name is replaced outright, unlike Keys and DisableEntities, which are filled
            // through Copy.
            items[index].Name = value;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// キーを取得する
        /// </summary>
        /// <param name="index">添え字</param>
        /// <returns>キー</returns>
        public ExternalPropertyKeys get_Keys(int index)
        {
            ExternalPropertyKeys ret = items[index].Keys;

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// キーを設定する
        /// </summary>
        /// <param name="index">添え字</param>
        /// <param name="value">キー</param>
        public void set_Keys(int index, ExternalPropertyKeys value)
        {
            // Copy is called on the entry's existing keys object rather than replacing it, so the
            // object returned earlier by get_Keys remains the one this entry holds.
            items[index].Keys.Copy(value);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 無効にするエンティティ名リストを取得する
        /// </summary>
        /// <param name="index">添え字</param>
        /// <returns>無効にするエンティティ名リスト</returns>
        public StringCollection get_DisableEntities(int index)
        {
            StringCollection ret = items[index].DisableEntities;

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 無効にするエンティティ名リストを設定する
        /// </summary>
        /// <param name="index">添え字</param>
        /// <param name="value">無効にするエンティティ名リスト</param>
        public void set_DisableEntities(int index, StringCollection value)
        {
            // As with set_Keys, the existing collection object stays in place and receives value
            // through Copy.
            items[index].DisableEntities.Copy(value);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// カテゴリタイプを取得する
        /// </summary>
        /// <param name="index">添え字</param>
        /// <returns>カテゴリタイプ</returns>
        public ExternalPropertyCategoryType get_CategoryType(int index)
        {
            ExternalPropertyCategoryType ret = items[index].CategoryType;

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// カテゴリタイプを設定する
        /// </summary>
        /// <param name="index">添え字</param>
        /// <param name="type">カテゴリタイプ</param>
        public void set_CategoryType(int index, ExternalPropertyCategoryType type)
        {
            items[index].CategoryType = type;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 集計しないかどうかのフラグを取得する
        /// </summary>
        /// <param name="index">添え字</param>
        /// <returns>集計しないかどうかのフラグ</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool get_NotOutput(int index)
        {
            // The U1 marshalling attributes make the flag travel as a one-byte value when this
            // member is called across interop; they do not change managed behaviour.
            bool ret = items[index].NotOutput;

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 集計しないかどうかのフラグを設定する
        /// </summary>
        /// <param name="index">添え字</param>
        /// <param name="value">集計しないかどうかのフラグ</param>
        public void set_NotOutput(int index, [MarshalAs(UnmanagedType.U1)] bool value)
        {
            items[index].NotOutput = value;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 追加する
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="externalPropertyItems">拡張属性説明リスト</param>
        /// <param name="externalPropertyKeys">拡張属性キーリスト</param>
        /// <param name="disableEntities">無効にするエンティティ名リスト</param>
        /// <param name="categoryType">カテゴリタイプ</param>
        /// <param name="notOutput">集計しない</param>
        public void Add(string name, ExternalPropertyItems externalPropertyItems, ExternalPropertyKeys externalPropertyKeys, StringCollection disableEntities, ExternalPropertyCategoryType categoryType, [MarshalAs(UnmanagedType.U1)] bool notOutput)
        {
            // Names are not checked for uniqueness: a duplicate name is appended at the end, and
            // IndexOf keeps returning the earlier entry.
            ItemEntry entry = new ItemEntry();

            entry.Name = name;
            entry.Items = externalPropertyItems;
            entry.Keys = externalPropertyKeys;
            entry.DisableEntities = disableEntities;
            entry.CategoryType = categoryType;
            entry.NotOutput = notOutput;
            items.Add(entry);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 挿入する
        /// </summary>
        /// <param name="index">添え字</param>
        /// <param name="name">名称</param>
        /// <param name="externalPropertyItems">拡張属性説明リスト</param>
        /// <param name="externalPropertyKeys">拡張属性キーリスト</param>
        /// <param name="disableEntities">無効にするエンティティ名リスト</param>
        /// <param name="categoryType">カテゴリタイプ</param>
        /// <param name="notOutput">集計しない</param>
        public void Insert(int index, string name, ExternalPropertyItems externalPropertyItems, ExternalPropertyKeys externalPropertyKeys, StringCollection disableEntities, ExternalPropertyCategoryType categoryType, [MarshalAs(UnmanagedType.U1)] bool notOutput)
        {
            // Builds the entry the same way as Add, but List.Insert shifts later entries up by
            // one; index may equal Count to append, and anything outside 0..Count throws
            // ArgumentOutOfRangeException.
            ItemEntry entry = new ItemEntry();

            entry.Name = name;
            entry.Items = externalPropertyItems;
            entry.Keys = externalPropertyKeys;
            entry.DisableEntities = disableEntities;
            entry.CategoryType = categoryType;
            entry.NotOutput = notOutput;
            items.Insert(index, entry);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 削除する
        /// </summary>
        /// <param name="index">添え字</param>
        public void RemoveAt(int index)
        {
            // Later entries shift down by one, so an index a caller holds past this position now
            // points one entry further along.
            items.RemoveAt(index);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 要素を含むかどうかを取得する
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>含むかどうか</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(string name)
        {
            // Relies on the -1 sentinel from IndexOf, so the same exact, case-sensitive name
            // comparison applies.
            return IndexOf(name) >= 0;
        }

        /// <summary>
        /// 要素の位置を取得する
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>添え字。見つからなければ-1</returns>
        public int IndexOf(string name)
        {
            // Linear scan from the front using string equality, which is ordinal and
            // case-sensitive; the first match wins. For example, names [A, B, A] give 0 for A, and
            // a null name matches the first entry whose Name is null.
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Name != name)
                {
                    continue;
                }
                return i;
            }

            GC.KeepAlive(this);
            return -1;
        }

        /// <summary>
        /// 名称リストを取得する
        /// </summary>
        /// <returns>名称リスト</returns>
        public System.Collections.Specialized.StringCollection GetNames()
        {
            // Returns a new BCL StringCollection holding a snapshot of the names in list order,
            // duplicates and nulls included; later changes to the list do not affect it.
            System.Collections.Specialized.StringCollection ret = new System.Collections.Specialized.StringCollection();

            foreach (ItemEntry entry in items)
            {
                ret.Add(entry.Name);
            }

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 並び順を指定する
        /// </summary>
        /// <param name="names">名称並び順リスト</param>
        public void Sort(System.Collections.Specialized.StringCollection names)
        {
            // Builds the new order in two stages: first the entries named in names, in that order,
            // then whatever remains, in its existing order.
            System.Collections.Generic.List<ItemEntry> newItems = new List<ItemEntry>();

            foreach (string name in names)
            {
                // Each matched entry is removed from items, so a repeated name picks the next
                // entry with that name, and IndexOf scans only what is left. Example: items [A, B,
                // C] and names [C, X, A] give newItems [C, A] (X is skipped), leaving [B] to
                // append, so the result is [C, A, B].
                int index = IndexOf(name);

                if (index < 0)
                {
                    continue;
                }
                newItems.Add(items[index]);
                items.RemoveAt(index);
            }
            newItems.AddRange(items);
            // The list object is replaced rather than reordered in place; no entry is added or
            // lost.
            items = newItems;
        }

        /// <summary>
        /// デフォルトアイテムを削除する
        /// </summary>
        public void RemoveDefaultItem()
        {
            // For every entry, builds a fresh ExternalPropertyItems holding only the elements that
            // are disabled or whose ID differs from Name, so each enabled element whose ID equals
            // its Name is dropped.
            foreach (ItemEntry item in items)
            {
                ExternalPropertyItems newItem = new ExternalPropertyItems();

                foreach (ExternalPropertyItem i in item.Items)
                {
                    if (!i.Enabled || i.ID != i.Name)
                    {
                        newItem.Add(i);
                    }
                }
                // Unlike the indexer setter, this replaces the entry's Items object, so a
                // reference obtained earlier through the indexer no longer belongs to the entry.
                item.Items = newItem;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 読み込む
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>成否</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(string filename)
        {
            SettingsProvider settings = new SettingsProvider();

            // If the file cannot be read, the method returns false before touching items, so the
            // current entries and version are kept; on success the empty key yields top-level
            // names such as Version, Count and Name0.
            if (!settings.Load(filename))
            {
                GC.KeepAlive(this);
                return false;
            }
            Load("", settings);
            return true;
        }

        /// <summary>
        /// 読み込む
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="settings">設定プロパイダ</param>
        public void Load(string key, SettingsProvider settings)
        {
            ItemEntry entry;
            int i;
            int j;
            int count = 0;
            string str = null;

            // Existing entries are discarded before reading, so a load always replaces the list
            // rather than merging into it.
            items.Clear();
            // Version is preset to 1 and count to 0, and these stand unless GetValue writes a
            // value; a missing Version is treated as the oldest format and gets every Convert
            // step.
            version = 1;
            settings.GetValue(key + "Version", ref version);
            settings.GetValue(key + "Count", ref count);
            // The key is a prefix joined directly to each name, so with key "Ext." entry 2 reads
            // Ext.Name2, uses Ext.Items2. and Ext.Keys2. as sub-prefixes, and reads
            // Ext.DisableEntities2.Count and Ext.Type2.
            for (i = 0; i < count; i++)
            {
                // Each entry gets fresh item, key and entity collections before its sub-loads, so
                // entries never share these objects.
                entry = new ItemEntry();
                entry.Items = new ExternalPropertyItems();
                entry.Keys = new ExternalPropertyKeys();
                entry.DisableEntities = new StringCollection();
                settings.GetValue(key + "Name" + i, ref entry.Name);
                entry.Items.Load(key + "Items" + i + ".", settings);
                entry.Keys.Load(key + "Keys" + i + ".", settings);
                j = 0;
                settings.GetValue(key + "DisableEntities" + i + ".Count", ref j);
                for (int k = 0; k < j; k++)
                {
                    // Blank entity names are skipped and repeats are kept once, so a stored list
                    // [a, , a, b] with Count 4 loads as [a, b].
                    str = "";
                    settings.GetValue(key + "DisableEntities" + i + "." + k, ref str);
                    if (!string.IsNullOrEmpty(str) && !entry.DisableEntities.Contains(str))
                    {
                        entry.DisableEntities.Add(str);
                    }
                }
                // Category type and NotOutput are first given the defaults Custom and false, which
                // remain unless GetValue writes a stored value.
                entry.CategoryType = ExternalPropertyCategoryType.Custom;
                settings.GetValue<ExternalPropertyCategoryType>(key + "Type" + i, ref entry.CategoryType);
                entry.NotOutput = false;
                settings.GetValue(key + "NotOutput" + i, ref entry.NotOutput);
                items.Add(entry);
            }
            // Convert runs only after every entry has been read, because each upgrade step walks
            // the whole list.
            Convert();
        }

        /// <summary>
        /// 保存する
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>成否</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Save(string filename)
        {
            // Starts from an empty SettingsProvider, so the file holds only this list's keys under
            // the empty prefix; the result is whatever settings.Save reports.
            SettingsProvider settings = new SettingsProvider();

            Save("", settings);

            bool ret = settings.Save(filename);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 保存する
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="settings">設定プロパイダ</param>
        public void Save(string key, SettingsProvider settings)
        {
            // Always writes LatestVersion, not the loaded version. Convert has already upgraded
            // the data, so a file loaded at version 1 and saved again reads back as 5 and skips
            // every conversion.
            settings.SetValue<int>(key + "Version", LatestVersion);

            int count = items.Count;
            settings.SetValue<int>(key + "Count", count);
            for (int i = 0; i < count; i++)
            {
                string name = items[i].Name;
                settings.SetValue(key + "Name" + i, name);
                items[i].Items.Save(key + "Items" + i + ".", settings);
                items[i].Keys.Save(key + "Keys" + i + ".", settings);
                // Entity names are written by enumeration index, and the Count key that follows
                // holds the number actually written, so Load reads back exactly that many slots.
                int j = 0;
                foreach (string str in items[i].DisableEntities)
                {
                    settings.SetValue(key + "DisableEntities" + i + "." + j, str);
                    j++;
                }
                settings.SetValue<int>(key + "DisableEntities" + i + ".Count", j);
                ExternalPropertyCategoryType type = items[i].CategoryType;
                settings.SetValue<ExternalPropertyCategoryType>(key + "Type" + i, type);
                bool notOutput = items[i].NotOutput;
                settings.SetValue<bool>(key + "NotOutput" + i, notOutput);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 変換する
        /// </summary>
        private void Convert()
        {
            // The steps are cumulative and run oldest first: a version 1 load passes all three
            // blocks, a version 3 or 4 load only the last, and version 5 or later none.
            if (version < 2)
            {
                foreach (ItemEntry item in items)
                {
                    item.Items.AddGuidItemIfNothing();
                    item.Keys.AddGuidIfKeyNothing();
                }
            }
            if (version < 3)
            {
                foreach (ItemEntry item in items)
                {
                    item.Keys.ConvertToVer03();
                    // Before version 3 the category type is forced to Custom, overwriting whatever
                    // Load read for Type.
                    item.CategoryType = ExternalPropertyCategoryType.Custom;
                }
            }
            if (version < 5)
            {
                foreach (ItemEntry item in items)
                {
                    item.Keys.ConvertToVer05();
                }
            }
            GC.KeepAlive(this);
        }

        // 内部クラス
        private class ItemEntry
        {
            /// <summary>
            /// The fields are public fields rather than properties so Load can pass Name,
            /// CategoryType and NotOutput by ref to GetValue; ref cannot take a property.
            /// </summary>
            public string Name;                     // 名称
            public ExternalPropertyItems Items;     // 拡張属性説明リスト
            public ExternalPropertyKeys Keys;       // 拡張属性キーリスト
            public StringCollection DisableEntities; // 無効にするエンティティ名リスト
            public ExternalPropertyCategoryType CategoryType; // カテゴリタイプ
            public bool NotOutput;                  // 集計しない

            public ItemEntry()
            {
            }
        }

        /// <summary>
        /// Sort replaces this list object wholesale, so code must not cache a reference to it.
        /// </summary>
        private List<ItemEntry> items;              // リスト
        /// <summary>
        /// Holds the loaded format version; it is zero until Load runs and is not raised by
        /// Convert.
        /// </summary>
        private int version;                        // バージョン
        /// <summary>
        /// Written by every Save and compared with version in Convert; raising it needs a matching
        /// upgrade step there.
        /// </summary>
        private const int LatestVersion = 5;        // 最新のバージョン
    }
}
