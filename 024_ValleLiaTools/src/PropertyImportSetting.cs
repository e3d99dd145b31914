/*
 * Describes how imported values are mapped. Each PropertyImportReadInfo ties a source item name to
 * a destination category and item, and can mark that pair as a key. PropertyImportReadInfos keeps
 * these entries in order with lookups by source item name, and PropertyImportSetting adds a
 * setting name and a collection of disabled entity names. All three load from and save to a
 * SettingsProvider under keys formed by appending fixed suffixes and indexes to a caller-supplied
 * key, so each outer Load or Save calls the inner ones with an extended key. Passing asVer1 to
 * Save leaves out IsKey and the disabled entity names.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// PropertyImportReadInfoクラス
    /// </summary>
    public class PropertyImportReadInfo
    {
        /// <summary>
        /// 読込元の項目名
        /// </summary>
        public string ReadItem;

        /// <summary>
        /// 設定先のカテゴリ名
        /// </summary>
        public string PropertyCategory;

        /// <summary>
        /// 設定先の項目名
        /// </summary>
        public string PropertyItem;

        /// <summary>
        /// キーか
        /// </summary>
        public bool IsKey;

        /// <summary>
        /// PropertyImportReadInfoクラスのインスタンスを初期化する
        /// </summary>
        public PropertyImportReadInfo()
        {
            // Fields start as empty strings, not null, so the comparisons in ContainsInfo and the
            // TryGet methods compare against "" on a fresh instance.
            this.ReadItem = "";
            this.PropertyCategory = "";
            this.PropertyItem = "";
            this.IsKey = false;
        }

        /// <summary>
        /// PropertyImportReadInfoクラスをコピーする
        /// </summary>
        /// <param name="source"></param>
        public void Copy(PropertyImportReadInfo source)
        {
            // All four fields are copied by value. Strings are immutable, so sharing them leaves
            // the two objects independent.
            this.ReadItem = source.ReadItem;
            this.PropertyCategory = source.PropertyCategory;
            this.PropertyItem = source.PropertyItem;
            this.IsKey = source.IsKey;
        }

        /// <summary>
        /// SettingProviderの指定したキーでPropertyImportReadInfoクラスをロードする
        /// </summary>
        /// <param name="key"></param>
        /// <param name="setting"></param>
        public void Load(string key, SettingsProvider setting)
        {
            string prop = null;
            string cat = null;
            bool iskey;
            string readItem = "";
            // With key "K.Info0" the reads go to "K.Info0.ReadItem", "K.Info0.PropertyCategory",
            // "K.Info0.PropertyItem" and "K.Info0.IsKey". Each local holds "" or false when
            // GetValue is called.
            setting.GetValue(string.Concat(key, ".ReadItem"), ref readItem);
            this.ReadItem = readItem;
            cat = "";
            setting.GetValue(string.Concat(key, ".PropertyCategory"), ref cat);
            this.PropertyCategory = cat;
            prop = "";
            setting.GetValue(string.Concat(key, ".PropertyItem"), ref prop);
            this.PropertyItem = prop;
            iskey = false;
            setting.GetValue(string.Concat(key, ".IsKey"), ref iskey);
            this.IsKey = iskey;
            GC.KeepAlive(this);
        }
                
        /// <summary>
        /// SettingProviderの指定したキーに設定値を保存する
        /// </summary>
        /// <param name="key"></param>
        /// <param name="setting"></param>
        public void Save(string key, SettingsProvider setting, bool asVer1)
        {
            string readItem = this.ReadItem;
            setting.SetValue(string.Concat(key, ".ReadItem"), readItem);
            string str = this.PropertyCategory;
            setting.SetValue(string.Concat(key, ".PropertyCategory"), str);
            str = this.PropertyItem;
            setting.SetValue(string.Concat(key, ".PropertyItem"), str);
            // In the version 1 layout IsKey is not written, so data saved that way carries no key
            // flag for Load to find.
            if (!asVer1)
            {
                bool iskey = this.IsKey;
                setting.SetValue(string.Concat(key, ".IsKey"), iskey);
            }
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// PropertyImportReadInfoリスト
    /// </summary>
    public class PropertyImportReadInfos
    {
        /// <summary>
        /// Ordered entries. They are reached only through the methods below, which keep list order
        /// for Save and Load.
        /// </summary>
        private List<PropertyImportReadInfo> infos;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PropertyImportReadInfos()
        {
            this.infos = new List<PropertyImportReadInfo>();
        }

        /// <summary>
        /// リスト内のPropertyImportReadInfoの数を取得
        /// </summary>
        public int Count
        {
            get { int ret = this.infos.Count; GC.KeepAlive(this); return ret; ; }
        }
        /// <summary>
        /// infosの添字indexに対応したPropertyImportReadInfoを取得
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public PropertyImportReadInfo this[int index]
        {
            get
            {
                PropertyImportReadInfo result = this.infos[index];
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.infos[index] = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ソースから値をコピーする
        /// </summary>
        /// <param name="source"></param>
        public void Copy(PropertyImportReadInfos source)
        {
            PropertyImportReadInfo info;
            PropertyImportReadInfo copy;
            // Old entries are cleared first and each source entry is copied into a new object, so
            // the two lists share no entries.
            this.infos.Clear();
            foreach (PropertyImportReadInfo s in source.infos)
            {
                info = s;
                copy = new PropertyImportReadInfo();
                copy.Copy(info);
                this.infos.Add(copy);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// リストに追加する
        /// </summary>
        /// <param name="info"></param>
        public void Add(PropertyImportReadInfo info)
        {
            // The entry is stored by reference, not copied.
            this.infos.Add(info);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// リストの指定した位置に挿入する
        /// </summary>
        /// <param name="index"></param>
        /// <param name="info"></param>
        public void Insert(int index, PropertyImportReadInfo info)
        {
            this.infos.Insert(index, info);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定した項目を削除する。
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            this.infos.RemoveAt(index);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// リストをクリアする
        /// </summary>
        public void Clear()
        {
            this.infos.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定した「key」からPropertyImportReadInfoを読み込む
        /// </summary>
        /// <param name="key"></param>
        /// <param name="setting"></param>
        public void Load(string key, SettingsProvider setting)
        {
            infos.Clear();
            int count = 0;
            // With key "S.ReadInfos" the count is read from "S.ReadInfos.InfoCount". A count of 0
            // or less leaves the list empty.
            setting.GetValue(string.Concat(key, ".InfoCount"), ref count);
            for (int i = 0; i < count; i++)
            {
                PropertyImportReadInfo info = new PropertyImportReadInfo();
                // string.Concat with the int index gives "S.ReadInfos.Info0", "S.ReadInfos.Info1"
                // and so on, the same keys Save writes.
                info.Load(string.Concat(key, ".Info", i), setting);
                this.infos.Add(info);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// SettingsProviderに設定値を保存する
        /// </summary>
        /// <param name="key"></param>
        /// <param name="setting"></param>
        public void Save(string key, SettingsProvider setting, bool asVer1)
        {
            int count = this.infos.Count;
            // The count is written before the entries, and i follows list order, so Load reads
            // each entry back into the same position.
            setting.SetValue(string.Concat(key, ".InfoCount"), count);
            int i = 0;
            foreach (PropertyImportReadInfo info in this.infos)
            {
                info.Save(string.Concat(key, ".Info", i), setting, asVer1);
                i++;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 現在のインスタンスに指定されたソースの値と一致するPropertyImportReadInfoが含まれているか
        /// </summary>
        /// <param name="sourceInfo"></param>
        /// <returns></returns>
        public bool ContainsInfo(PropertyImportReadInfo sourceInfo)
        {
            // Compares by value on all four fields with ordinal string equality, not by reference.
            // An empty list gives false.
            foreach (PropertyImportReadInfo info in this.infos)
            {
                if (info.ReadItem == sourceInfo.ReadItem && 
                    info.PropertyCategory == sourceInfo.PropertyCategory && 
                    info.PropertyItem == sourceInfo.PropertyItem && 
                    info.IsKey == sourceInfo.IsKey)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 指定した読込元の項目名を含むPropertyImportReadInfoクラスを取得する
        /// </summary>
        /// <param name="readItem"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool TryGetInfo(string readItem, ref PropertyImportReadInfo info)
        {
            // Only ReadItem is compared and the first match wins. The stored object itself is
            // handed back, so edits to it change the list. When nothing matches, info keeps the
            // value passed in.
            foreach (PropertyImportReadInfo i in this.infos)
            {
                if (i.ReadItem == readItem)
                {
                    info = i;
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 指定した読込元の項目名を含む設定先のカテゴリ名の文字列を取得する
        /// </summary>
        /// <param name="readItem"></param>
        /// <param name="propertyCategory"></param>
        /// <returns></returns>
        public bool TryGetPropertyCategory(string readItem, ref string propertyCategory)
        {
            // Same first-match search as TryGetInfo, but returns only the category.
            // propertyCategory is left unchanged when no entry matches.
            foreach (PropertyImportReadInfo i in this.infos)
            {
                if (i.ReadItem == readItem)
                {
                    propertyCategory = i.PropertyCategory;
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 指定した読込元の項目名を含む設定先の項目名の文字列を取得する
        /// </summary>
        /// <param name="readItem"></param>
        /// <param name="propertyItem"></param>
        /// <returns></returns>
        public bool TryGetPropertyItem(string readItem, ref string propertyItem)
        {
            // Same first-match search, returning only the destination item name. propertyItem is
            // left unchanged when no entry matches.
            foreach (PropertyImportReadInfo i in this.infos)
            {
                if (i.ReadItem == readItem)
                {
                    propertyItem = i.PropertyItem;
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// PropertyImportSettingクラス
    /// </summary>
    public class PropertyImportSetting
    {
        private string settingName;
        private PropertyImportReadInfos readInfos;
        /// <summary>
        /// Entity names to leave out. Load skips empty names and repeats, so this holds no
        /// duplicates after a load.
        /// </summary>
        private StringCollection disableEntities;

        /// <summary>
        /// PropertyImportSettingクラスのインスタンスを初期化します
        /// </summary>
        public PropertyImportSetting()
        {
            this.settingName = "";
            this.readInfos = new PropertyImportReadInfos();
            this.disableEntities = new StringCollection();
        }

        /// <summary>
        /// 設定名
        /// </summary>
        public string SettingName { get { return settingName; } set { settingName = value; } }

        /// <summary>
        /// 指定したインデックスのPropertyImportReadInfoを取得する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.IndexerName("ReadInfos")]
        public PropertyImportReadInfo this[int index] { get { PropertyImportReadInfo result = this.readInfos[index]; GC.KeepAlive(this); return result; } }

        /// <summary>
        /// PropertyImportReadInfosのCount
        /// </summary>
        public int ReadInfosCount { get { int c = this.readInfos.Count; GC.KeepAlive(this); return c; } }

        /// <summary>
        /// 除外エンティティの文字列コレクション
        /// </summary>
        public StringCollection DisableEntities { get { return this.disableEntities; } }

        /// <summary>
        /// PropertyImportSettingクラスを複製する
        /// </summary>
        /// <returns></returns>
        public PropertyImportSetting Clone()
        {
            PropertyImportSetting result = new PropertyImportSetting();
            result.Copy(this);
            return result;
        }
        
        /// <summary>
        /// 指定したPropertyImportSettingのクラスをコピーする
        /// </summary>
        /// <param name="source"></param>
        public void Copy(PropertyImportSetting source)
        {
            // Read infos are copied entry by entry into the existing list object. The disabled
            // entity collection is replaced by the value returned from the source collection's
            // Clone.
            this.settingName = source.settingName;
            this.readInfos.Copy(source.readInfos);
            this.disableEntities = source.disableEntities.Clone();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定した「key」に対応したPropertyImportSettingをロードする
        /// </summary>
        /// <param name="key"></param>
        /// <param name="setting"></param>
        public void Load(string key, SettingsProvider setting)
        {
            string disableEntity = null;
            string name = "";
            // With key "Import0" the values sit under "Import0.SettingName", under keys starting
            // "Import0.ReadInfos", and under "Import0.DisableEntities0",
            // "Import0.DisableEntities1" and so on, with the number in
            // "Import0.DisableEntitiesCount".
            setting.GetValue(string.Concat(key, ".SettingName"), ref name);
            this.settingName = name;
            PropertyImportReadInfos infos = new PropertyImportReadInfos();
            infos.Load(string.Concat(key, ".ReadInfos"), setting);
            // A new read-info list replaces the old object instead of being filled in place.
            this.readInfos = infos;
            this.disableEntities.Clear();
            int count = 0;
            setting.GetValue(string.Concat(key, ".DisableEntitiesCount"), ref count);
            for (int i = 0; i < count; i++)
            {
                disableEntity = "";
                setting.GetValue(
                    string.Concat(key, ".DisableEntities", i),
                    ref disableEntity);
                string str = disableEntity;
                // Null or empty names and names already present are skipped: stored "A", "", "A",
                // "B" load as "A", "B". The loaded count can therefore be lower than
                // DisableEntitiesCount.
                if (!string.IsNullOrEmpty(str) && !this.disableEntities.Contains(str))
                {
                    this.disableEntities.Add(str);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// SettingProviderに設定値を保存する
        /// </summary>
        /// <param name="key"></param>
        /// <param name="setting"></param>
        public void Save(string key, SettingsProvider setting, bool asVer1)
        {
            string settingName = this.settingName;
            setting.SetValue(string.Concat(key, ".SettingName"), settingName);
            this.readInfos.Save(string.Concat(key, ".ReadInfos"), setting, asVer1);
            // With asVer1, no disabled entities and no DisableEntitiesCount are written. The read
            // infos are still saved, without their IsKey.
            if (!asVer1)
            {
                int count = 0;
                foreach (string disableEntity in this.disableEntities)
                {
                    string str2 = string.Concat(key, ".DisableEntities", count);
                    setting.SetValue(str2, disableEntity);
                    count++;
                }
                // The count is written after the loop, so it equals the number of names just
                // written.
                setting.SetValue(string.Concat(key, ".DisableEntitiesCount"), count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// PropertyImportReadInfoをリストの末尾に追加する
        /// </summary>
        /// <param name="info"></param>
        public void AddReadInfo(PropertyImportReadInfo info)
        {
            this.readInfos.Add(info);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// PropertyImportReadInfosの指定したインデックスの要素を削除する
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAtReadInfo(int index)
        {
            int count = this.readInfos.Count;
            GC.KeepAlive(this);
            // The check passes only for index below count: with 3 entries, index 3 is ignored. A
            // negative index still passes the check and goes on to RemoveAt.
            if (count >= index + 1)
            {
                this.readInfos.RemoveAt(index);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// PropertyImportReadInfosの要素を削除する
        /// </summary>
        public void ClearReadInfos()
        {
            this.readInfos.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したソースの情報がPropertyImportReadInfosに含まれるか
        /// </summary>
        /// <param name="sourceInfo"></param>
        /// <returns></returns>
        public bool ContainsInfo(PropertyImportReadInfo sourceInfo)
        {
            bool result = this.readInfos.ContainsInfo(sourceInfo);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 指定された名前を含むPropertyImportReadInfoを取得する
        /// </summary>
        /// <param name="readItem"></param>
        /// <param name="Info"></param>
        /// <returns></returns>
        public bool TryGetInfo(string readItem, ref PropertyImportReadInfo Info)
        {
            bool result = this.readInfos.TryGetInfo(readItem, ref Info);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 文字列表現を取得する
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Only the name is returned, so settings that differ only in their read infos print
            // the same.
            return this.settingName;
        }

        /// <summary>
        /// インスタンスが同一かどうか
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Anything that is not a PropertyImportSetting, including null, is unequal.
            PropertyImportSetting s = obj as PropertyImportSetting;
            if (s == null)
            {
                return false;
            }
            int i;
            if (this.settingName != s.settingName)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Disabled entities are compared through StringCollection.IsEqual. The read infos are
            // checked only after the name, collection and count tests pass.
            if (!StringCollection.IsEqual(this.disableEntities, s.disableEntities))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (this.readInfos.Count != s.readInfos.Count)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Two empty read-info lists with matching name and disabled entities are equal.
            if (this.readInfos.Count == 0)
            {
                return true;
            }
            // Each entry of this object is searched for by value in s, so order does not matter:
            // [A, B] and [B, A] compare equal.
            for (i = 0; i < this.readInfos.Count; i++)
            {
                PropertyImportReadInfo info = this.readInfos[i];
                // The loop returns false as soon as one entry of this object is not found in s.
                if (!s.readInfos.ContainsInfo(info))
                {
                    return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// PropertyImportReadInfoにキーのGUID情報を追加する
        /// </summary>
        public void AddGUIDKeyReadInfo()
        {
            // Appends the fixed GUID key entry without checking whether one is already there, so
            // two calls leave two identical entries.
            PropertyImportReadInfo info = new PropertyImportReadInfo();
            info.ReadItem = "GUID";
            info.PropertyCategory = "識別情報";
            info.PropertyItem = "GUID";
            info.IsKey = true;
            this.readInfos.Add(info);
            GC.KeepAlive(this);
        }
    }
}
