/*
 * Holds four name lists (floors, layers, layer-name groups keyed by file name, and entities) plus
 * an external flag, and moves them to and from two key/value stores under a caller-supplied
 * prefix. Each list is stored as a Count entry followed by Checked.0 through Checked.N-1. The
 * SettingsProvider pair also round-trips the layer-name groups and stores either the groups or the
 * plain layer list, never both. The DictionaryReader/Writer pair covers only floors, layers,
 * entities and the flag. Static factories fill the entity list from EntityInfos through
 * IsTargetCategory, Convert adds entity names for data from older versions, and Clone and IsEquals
 * copy and compare all five parts.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools {
    /// <summary>
    /// データ交点設定情報クラスです。
    /// </summary>
    [Serializable]
    public class DataLinkTarget {
        /// <summary>
        /// 階名一覧を保持するフィールドです。
        /// </summary>
        private StringCollection disableFloor;

        /// <summary>
        /// レイヤ一覧を保持するフィールドです。
        /// </summary>
        private StringCollection disableLayer;

        /// <summary>
        /// レイヤ名一覧を保持するフィールドです。
        /// </summary>
        private Dictionary<string, StringCollection> disableLayerName;


        /// <summary>
        /// 部品・建具一覧を保持するフィールドです。
        /// </summary>
        private StringCollection disableEntity;

        /// <summary>
        /// テンプレートが外部データであるかどうかを表す真偽値です。
        /// 真の場合は外部データ、偽の場合は内部データです。
        /// </summary>
        public bool IsExternal;

        /// <summary>
        /// DataLinkTargetクラスの新しいインスタンスを
        /// 初期化する機能を提供します。
        /// </summary>
        public DataLinkTarget() {
            // Every collection starts empty. The flag starts true, so a new instance counts as
            // external until Read or a factory changes it.
            disableFloor = new StringCollection();
            disableLayer = new StringCollection();
            disableLayerName = new Dictionary<string, StringCollection>();
            disableEntity = new StringCollection();
            IsExternal = true;
        }

        /// <summary>
        /// 階名一覧を取得する機能を提供します。
        /// </summary>
        public StringCollection DisableFloor {
            get {
                return this.disableFloor;
            }
        }

        /// <summary>
        /// レイヤ一覧を取得する機能を提供します。
        /// </summary>
        public StringCollection DisableLayer {
            get {
                return this.disableLayer;
            }
        }

        /// <summary>
        /// レイヤ名一覧を取得する機能を提供します。
        /// </summary>
        public Dictionary<string, StringCollection> DisableLayerName {
            // Unlike the other getters, this one recreates the dictionary when the field is null.
            // Read and Write go through the property, so they always get a non-null dictionary;
            // Clone and IsEquals use the field directly and handle null themselves.
            get {
                if (this.disableLayerName == null) {
                    this.disableLayerName = new Dictionary<string, StringCollection>();
                }
                return this.disableLayerName;
            }
        }

        /// <summary>
        /// 部品・建具一覧を取得する機能を提供します。
        /// </summary>
        public StringCollection DisableEntity {
            get {
                return this.disableEntity;
            }
        }

        /// <summary>
        /// データ交点設定情報の複製を作成する機能を提供します。
        /// </summary>
        /// <returns>
        /// このデータ交点設定情報のコピーを作成し、
        /// その複製を返します。
        /// </returns>
        public DataLinkTarget Clone() {
            // The constructor already builds fresh collections, but each is then replaced by a
            // Clone of this instance's list, so the copy does not share list objects with the
            // original.
            DataLinkTarget newSetting = new DataLinkTarget();
            newSetting.disableFloor = this.disableFloor.Clone();
            newSetting.disableLayer = this.disableLayer.Clone();
            // Each group's list is cloned under the same key. A null dictionary stays null in the
            // copy, so IsEquals sees the same null-versus-empty state on both sides.
            if (this.disableLayerName != null) {
                newSetting.disableLayerName.Clear();
                foreach (String key in this.disableLayerName.Keys) {
                    newSetting.disableLayerName[key]
                        = this.disableLayerName[key].Clone();
                }
            } else {
                newSetting.disableLayerName = null;
            }
            newSetting.disableEntity = this.disableEntity.Clone();
            // The flag is copied last; without this line the copy would always report true from
            // the constructor.
            newSetting.IsExternal = this.IsExternal;
            return newSetting;
        }

        /// <summary>
        /// データ交点設定情報が等しいかどうかを評価する機能を提供します。
        /// </summary>
        /// <param name="value">
        /// 比較対象のデータ交点設定情報です。
        /// </param>
        /// <returns>
        /// 等しい場合は [True]、等しくない場合は [False] です。
        /// </returns>
        public bool IsEquals(DataLinkTarget value) {
            // 階名
            if (this.disableFloor.Count != value.disableFloor.Count) {
                // Each list is checked in two steps: equal counts first, then every entry of this
                // list must be found in the other. Order does not matter, so ["1F","2F"] equals
                // ["2F","1F"].
                GC.KeepAlive(this);
                return false;
            }
            foreach (string key in this.disableFloor) {
                if (!value.disableFloor.Contains(this.disableFloor[key])) {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            // レイヤ(フロアなし)
            if (this.disableLayer.Count != value.disableLayer.Count) {
                GC.KeepAlive(this);
                return false;
            }
            foreach (string key in this.disableLayer) {
                if (!value.disableLayer.Contains(this.disableLayer[key])) {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            // レイヤ名(フロア付き)
            if (this.disableLayerName != null && value.disableLayerName != null) {
                // When both dictionaries exist, they must have the same number of groups, every
                // key here must exist there, and StringCollection.IsEqual must hold for each pair
                // of groups.
                Dictionary<string, StringCollection> valueDisableLayerName = value.disableLayerName;
                int count = valueDisableLayerName.Count;
                if (this.disableLayerName.Count != count) {
                    GC.KeepAlive(this);
                    return false;
                }

                foreach (String key in this.disableLayerName.Keys) {
                    if (!value.disableLayerName.ContainsKey(key)) {
                        GC.KeepAlive(this);
                        return false;
                    }

                    Dictionary<string, StringCollection> valueDictionary = value.disableLayerName;
                    if (!StringCollection.IsEqual(this.disableLayerName[key], valueDictionary[key])) {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            } else if (this.disableLayerName != null) {
                // A null dictionary on one side is treated as empty: the instances still match if
                // the other side has no groups, and differ as soon as it has at least one.
                if (this.disableLayerName.Count > 0) {
                    GC.KeepAlive(this);
                    return false;
                }
            } else {
                // This branch is reached when this dictionary is null; the other side may be null
                // too, which also counts as a match.
                Dictionary<string, StringCollection> valueDictionaryForWrite = value.disableLayerName;
                if (valueDictionaryForWrite != null && valueDictionaryForWrite.Count > 0) {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            // 部品・建具一覧
            if (this.disableEntity.Count != value.disableEntity.Count) {
                GC.KeepAlive(this);
                return false;
            }
            foreach (string key in this.disableEntity) {
                if (!value.disableEntity.Contains(this.disableEntity[key])) {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            // The flag is compared only after every list has matched.
            return IsExternal == value.IsExternal;
        }

        /// <summary>
        /// SettingsProvider からこのオブジェクトにデータ交点設定情報を読み込む機能を提供します。
        /// </summary>
        /// <param name="settingsProvider">
        /// データ交点設定情報の読み込み元を指定する SettingsProvider です
        /// </param>
        /// <param name="key">
        /// この SettingsProvider に含まれているデータ交点設定情報を特定するために設定するキーです
        /// </param>
        public void Read(SettingsProvider settingsProvider, string key) {
            // These prefixes make flat keys: with key "A." the floor count is read from
            // "A.Floor.Count" and the first floor from "A.Floor.Checked.0". Write builds the same
            // names.
            String text = key + "Floor.";
            String str = key + "Layername.";
            String str0 = key + "Layer.";
            String str1 = key + "Entity.";
            // All lists are cleared first, so the result reflects only what the provider holds and
            // not earlier contents.
            disableFloor.Clear();
            disableLayer.Clear();
            DisableLayerName.Clear();
            disableEntity.Clear();
            string tempString;

            int tempCount = 0;
            settingsProvider.GetValue(text + "Count", ref tempCount);
            // Count sets how many indexed entries are tried. Missing or empty strings are skipped,
            // so the list can end up shorter than Count.
            for (int i = 0; i < tempCount; i++) {
                tempString = "";
                settingsProvider.GetValue(text + "Checked." + i, ref tempString);
                if (!string.IsNullOrEmpty(tempString)) {
                    disableFloor.Add(tempString);
                }
            }

            DisableLayerName.Clear();
            int layerNameCount = 0;
            settingsProvider.GetValue(str + "Count", ref layerNameCount);
            // Each group j lives under "{key}Layername.{j}." with its own Filename, Count and
            // Checked.k entries, matching the layout Write produces.
            for (int j = 0; j < layerNameCount; j++) {
                String valueName = str + j + ".";
                tempString = "";
                settingsProvider.GetValue(valueName + "Filename", ref tempString);
                string keyString = tempString;
                // The group is keyed by its Filename value. If two groups share a file name, the
                // later group replaces the earlier one.
                DisableLayerName[keyString] = new StringCollection();
                int count = 0;
                settingsProvider.GetValue(valueName + "Count", ref count);
                for (int k = 0; k < count; k++) {
                    tempString = "";
                    settingsProvider.GetValue(valueName + "Checked." + k, ref tempString);
                    if (!string.IsNullOrEmpty(tempString)) {
                        DisableLayerName[keyString].Add(tempString);
                    }
                }
            }

            // The plain layer list is read only when no layer-name groups were stored, mirroring
            // Write, which saves that list only when there are no groups.
            if (layerNameCount == 0) {
                int layerCount = 0;
                settingsProvider.GetValue(str0 + "Count", ref layerCount);
                for (int count3 = 0; count3 < layerCount; count3++) {
                    tempString = "";
                    settingsProvider.GetValue(str0 + "Checked." + count3, ref tempString);
                    if (!string.IsNullOrEmpty(tempString)) {
                        disableLayer.Add(tempString);
                    }
                }
            }

            int entityCount = 0;
            settingsProvider.GetValue(str1 + "Count", ref entityCount);
            for (int entityIndex = 0; entityIndex < entityCount; entityIndex++) {
                tempString = "";
                settingsProvider.GetValue(str1 + "Checked." + entityIndex, ref tempString);
                if (!string.IsNullOrEmpty(tempString)) {
                    disableEntity.Add(tempString);
                }
            }

            // Starts at true, so the flag stays true unless GetValue assigns a value.
            bool result = true;
            settingsProvider.GetValue(key + "OnExternal", ref result);
            IsExternal = result;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ファイルから データ交点設定を読み込みます
        /// </summary>
        /// <param name="key">設定に使用するキーを文字列で指定します</param>
        /// <param name="reader">辞書データの読み込みに使用するリーダを指定します</param>
        public void Read(String key, DictionaryReader reader) {
            // This overload clears only floors, layers and entities. Layer-name groups are neither
            // cleared nor read, so any groups already present stay as they are.
            string value3;
            disableFloor.Clear();
            disableLayer.Clear();
            disableEntity.Clear();

            int floorCount = 0;
            String key2 = key + "Floor.";
            reader.ReadInt32(key2 + "Count", ref floorCount);
            for (int floorIndex = 0; floorIndex < floorCount; floorIndex++) {
                value3 = "";
                // An entry is added only when ReadString returns true. Unlike the SettingsProvider
                // overload, empty strings are not filtered out.
                if (reader.ReadString(key2 + "Checked." + floorIndex, ref value3)) {
                    disableFloor.Add(value3);
                }
            }

            int layerCount = 0;
            key2 = key + "Layer.";
            reader.ReadInt32(key2 + "Count", ref layerCount);
            for (int i = 0; i < layerCount; i++) {
                value3 = "";
                if (reader.ReadString(key2 + "Checked." + i, ref value3)) {
                    disableLayer.Add(value3);
                }
            }

            int entityCount = 0;
            key2 = key + "Entity.";
            reader.ReadInt32(key2 + "Count", ref entityCount);
            for (int j = 0; j < entityCount; j++) {
                value3 = "";
                if (reader.ReadString(key2 + "Checked." + j, ref value3)) {
                    disableEntity.Add(value3);
                }
            }

            // IsExternal changes only when ReadBoolean returns true; otherwise the value the
            // instance already had is kept.
            bool value4 = false;
            if (reader.ReadBoolean(key + "OnExternal", ref value4)) {
                IsExternal = value4;
            }
        }

        /// <summary>
        /// データ交点設定情報を SettingsProvider に保存します
        /// </summary>
        /// <param name="settingsProvider">
        /// データ交点設定情報の書き込み先を指定する SettingsProvider です
        /// </param>
        /// <param name="key">
        /// データ交点設定情報を特定するためにこの SettingsProvider に設定する文字列値です
        /// </param>
        public void Write(SettingsProvider settingsProvider, String key) {
            int i, tempCount;
            string value;
            String key2 = key + "Floor.";
            String str0 = key + "Layername.";
            String str1 = key + "Layer.";
            String entityKey = key + "Entity.";
            // Old entries under all four prefixes are removed before writing. Otherwise, shrinking
            // a list from 5 to 3 entries would leave stale Checked.3 and Checked.4 values behind.
            // The OnExternal key is not removed; it is simply overwritten.
            settingsProvider.RemoveStartsWith(key2);
            settingsProvider.RemoveStartsWith(str0);
            settingsProvider.RemoveStartsWith(str1);
            settingsProvider.RemoveStartsWith(entityKey);
            i = 0;
            int count = disableFloor.Count;
            String key3 = key2 + "Count";
            String str3;
            // The count is written from the list's Count, and each entry then gets the next index,
            // so indices run from 0 to Count-1 as Read expects.
            settingsProvider.SetValue(key3, count);
            foreach (string str2 in this.disableFloor) {
                str3 = key2 + "Checked." + i;
                settingsProvider.SetValue(str3, str2);
                i++;
            }

            tempCount = 0;
            count = DisableLayerName.Count;
            key3 = str0 + "Count";
            settingsProvider.SetValue(key3, count);
            // Groups are numbered in the order the dictionary enumerates its keys. The group's
            // Count is written after its entries, because checkedIndex only ends up holding the
            // number written once the loop finishes.
            foreach (string str in DisableLayerName.Keys) {
                String valueName;
                int checkedIndex;
                String key4;
                String str4;
                checkedIndex = 0;
                valueName = str0 + tempCount + ".";
                value = valueName + "Filename";
                settingsProvider.SetValue(value, str);
                foreach (string str5 in DisableLayerName[str]) {
                    str4 = valueName + "Checked." + checkedIndex;
                    settingsProvider.SetValue(str4, str5);
                    checkedIndex++;
                }
                key4 = valueName + "Count";
                settingsProvider.SetValue(key4, checkedIndex);
                tempCount++;
            }

            // The plain layer list is written only when there are no layer-name groups. With
            // groups present, the "Layer." keys stay absent after the removal above, and Read then
            // takes the group path.
            if (DisableLayerName.Count == 0) {
                int layerCount;
                int layerIndex;
                String key5;
                String valueChecked2;
                layerCount = disableLayer.Count;
                key5 = str1 + "Count";
                settingsProvider.SetValue(key5, layerCount);
                layerIndex = 0;
                foreach (string str6 in this.disableLayer) {
                    valueChecked2 = str1 + "Checked." + layerIndex;
                    settingsProvider.SetValue(valueChecked2, str6);
                    layerIndex++;
                }
            }

            int entityCount, j;
            entityCount = disableEntity.Count;
            String key6 = entityKey + "Count";
            String valueChecked3;
            settingsProvider.SetValue(key6, entityCount);
            j = 0;
            foreach (string str7 in this.disableEntity) {
                valueChecked3 = entityKey + "Checked." + j;
                settingsProvider.SetValue(valueChecked3, str7);
                j++;
            }

            // The flag is written as a single key directly under the caller's prefix, outside the
            // four list prefixes.
            bool value2 = this.IsExternal;
            String key7 = key + "OnExternal";
            settingsProvider.SetValue(key7, value2);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ファイルにデータ交点設定を保存します
        /// </summary>
        /// <param name="key">設定に使用するキーを文字列で指定します</param>
        /// <param name="writer">書き込みに使用するためのディクショナリ・ライタを指定します</param>
        public void Write(string key, DictionaryWriter writer) {
            // This overload writes floors, layers, entities and the flag in that order. Layer-name
            // groups are not written, which matches the DictionaryReader overload of Read not
            // reading them.
            int layerIndex, floorIndex, entityIndex;
            String key3;
            bool value = this.IsExternal;
            key3 = key + "Floor.";
            String key4 = key + "Layer.";
            String key5 = key + "Entity.";
            writer.WriteInt32(key3 + "Count", this.disableFloor.Count);
            floorIndex = 0;
            foreach (string value2 in this.disableFloor) {
                writer.WriteString(key3 + "Checked." + floorIndex, value2);
                floorIndex++;
            }

            writer.WriteInt32(key4 + "Count", this.disableLayer.Count);
            layerIndex = 0;
            foreach (string value3 in this.disableLayer) {
                writer.WriteString(key4 + "Checked." + layerIndex, value3);
                layerIndex++;
            }

            writer.WriteInt32(key5 + "Count", this.disableEntity.Count);
            entityIndex = 0;
            foreach (string value4 in this.disableEntity) {
                writer.WriteString(key5 + "Checked." + entityIndex, value4);
                entityIndex++;
            }

            // No old entries are removed here, so the writer is expected to receive a complete
            // fresh set of keys.
            writer.WriteBoolean(key + "OnExternal", value);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// スイッチボードのテンプレートが非表示対象に含まれるかを評価します
        /// </summary>
        /// <param name="entityInfos">
        /// テンプレート情報を取得する為に使用するオブジェクトを渡して下さい
        /// </param>
        /// <returns>
        /// スイッチボードのテンプレートが非表示対象に含まれていれば真を返す
        /// </returns>
        public bool IsSwitchboardTarget(EntityInfos entityInfos) {
            // A key counts as a switchboard when its last valvavan-separated part is exactly
            // "Switchboard", for example "X.Y.Switchboard".
            List<String> switchboardIdList = new List<String>();
            // Switchboard keys are collected first, then checked against the entity list in a
            // second pass.
            foreach (string key in entityInfos.Keys) {
                String[] strArray = key.Split('.');
                int partCount = strArray.Length;
                if (partCount > 0)
                    if (strArray[partCount - 1] == "Switchboard") {
                        switchboardIdList.Add(key);
                    }
            }
            // Returns true at the first switchboard whose FullKey is absent from disableEntity. It
            // returns false when every switchboard's FullKey is listed or when no key ends in
            // "Switchboard".
            foreach (string switchboardId in switchboardIdList) {
                EntityInfo info = entityInfos[switchboardId];
                if (!disableEntity.Contains(info.FullKey)) {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 既定のデータ交点設定情報インスタンスを生成します
        /// </summary>
        /// <param name="entityInfos">
        /// テンプレート情報を取得する為に使用するオブジェクトを渡して下さい
        /// </param>
        /// <returns>生成したデータ交点設定情報インスタンスを返します</returns>
        public static DataLinkTarget CreateDefaultDataLinkTarget(EntityInfos entityInfos) {
            string[] keys;
            // Names in this list are never added by the default factory, either as a top-level
            // category or as a two-part name.
            StringCollection thru = new StringCollection();
            thru.Add("ダクト");
            thru.Add("ダクト.ダンパー");
            thru.Add("ダクト.VAV");
            thru.Add("ダクト.CAV");
            thru.Add("機器・器具");

            // The result keeps the constructor's flag value of true; only disableEntity is filled.
            DataLinkTarget defaultTarget = new DataLinkTarget();
            foreach (string value in entityInfos.Keys) {
                EntityInfo info = entityInfos[value];
                keys = info.FullKey.Split('.');
                // An entity qualifies when its FullKey has at least two parts, its ID does not
                // start with "Facility.SingleLine.", it is in use, and its first part passes
                // IsTargetCategory.
                if (keys.Length >= 2
                 && !info.ID.StartsWith("Facility.SingleLine.")
                 && !info.NotUse
                 && IsTargetCategory(keys[0])) {
                    // Example: FullKey "配管.継手.X" adds "配管" and "配管.継手". "ダクト.ダンパー.Y" adds nothing,
                    // because both "ダクト" and "ダクト.ダンパー" are in the list above.
                    if (!(defaultTarget.disableEntity.Contains(keys[0])
                     || thru.Contains(keys[0]))) {
                        defaultTarget.disableEntity.Add(keys[0]);
                    }
                    // Two-part names under "機器・器具" are skipped. Since "機器・器具" itself is in the
                    // list above, entities in that category add nothing at all.
                    if (keys.Length > 1 && !(keys[0] + "." + keys[1]).StartsWith("機器・器具")) {
                        if (!defaultTarget.disableEntity.Contains(keys[0] + "." + keys[1])
                         && !thru.Contains(keys[0] + "." + keys[1])) {
                            String secondLevelKey = keys[0] + "." + keys[1];
                            defaultTarget.disableEntity.Add(secondLevelKey);
                        }
                    }
                }
            }

            return defaultTarget;
        }

        /// <summary>
        /// スイッチボードのデータ交点設定情報インスタンスを生成します
        /// </summary>
        /// <param name="entityInfos">
        /// テンプレート情報を取得する為に使用するオブジェクトを渡して下さい
        /// </param>
        /// <param name="isExternal">外部データならtrue</param>
        /// <returns>生成したデータ交点設定情報インスタンスを返します</returns>
        public static DataLinkTarget CreateBoardDataLinkTarget(EntityInfos entityInfos, bool isExternal) {
            string[] keys;
            DataLinkTarget defaultTarget = new DataLinkTarget();
            // Unlike the default factory, this one takes the flag from the caller and does not
            // filter by the ID prefix or by a skip list.
            defaultTarget.IsExternal = isExternal;
            int i;
            String str;
            foreach (EntityInfo entityInfo in entityInfos.Values) {
                if (!entityInfo.NotUse) {
                    keys = entityInfo.FullKey.Split('.');
                    if (keys.Length >= 2
                     && IsTargetCategory(keys[0])) {
                        // For "機器・器具", an entity whose ID's last dot-separated part is
                        // "Switchboard" is skipped entirely, so it adds nothing. Other entities in
                        // this category add their path names below, but never the bare category
                        // name.
                        if (keys[0] == "機器・器具") {
                            String[] str2 = entityInfo.ID.Split('.');
                            int partCount = str2.Length;
                            if (partCount > 0 && str2[partCount - 1] == "Switchboard") {
                                continue;
                            }
                        } else {
                            // For every other target category, the top-level name is added once.
                            if (!defaultTarget.disableEntity.Contains(keys[0])) {
                                defaultTarget.disableEntity.Add(keys[0]);
                            }
                        }

                        // Every prefix from two parts up to the full path is added. Example:
                        // "配管.継手.エルボ" adds "配管.継手" and "配管.継手.エルボ", after "配管" was added above.
                        str = keys[0];
                        for (i = 1; i < keys.Length; i++) {
                            str = str + ("." + keys[i]);
                            if (!defaultTarget.disableEntity.Contains(str)) {
                                defaultTarget.disableEntity.Add(str);
                            }
                        }
                    }
                }
            }
            return defaultTarget;
        }

        /// <summary>
        /// 分類が編集対象かを評価します
        /// </summary>
        /// <param name="value">分類を文字列で指定して下さい</param>
        /// <returns>
        /// 編集対象なら true、編集対象でなければ falseを返します
        /// </returns>
        public static bool IsTargetCategory(string value) {
            // The comparison is exact and case-sensitive against eleven fixed category names. Any
            // other value, including null, gives false.
            int result;
            if (!(value == "配管")
             && !(value == "ダクト")
             && !(value == "電気")
             && !(value == "機器・器具")
             && !(value == "文字")
             && !(value == "寸法線")
             && !(value == "３Ｄ図形")
             && !(value == "鋼材")
             && !(value == "スリーブ・インサート")
             && !(value == "建築")
             && !(value == "ゾーン")) {
                result = 0;
            } else {
                result = 1;
            }
            return result != 0;
        }

        /// <summary>
        /// データ交点設定情報の設定バージョンによる変換を行います
        /// </summary>
        /// <param name="version">変換前のバージョンをfloat型で指定</param>
        public void Convert(float version) {
            // Both steps run in this order, and each checks its own threshold. Example: 0.5 runs
            // both, 1.5 runs only the second, and 2.0 or higher runs neither.
            ConvertDisableEntityFromBefore1_0(version);
            ConvertDisableEntityFromBefore2_1(version);
        }

        /// <summary>
        /// v1.0より前の情報に対する変換を行います。
        /// </summary>
        /// <param name="version">バージョンをfloat型で指定</param>
        private void ConvertDisableEntityFromBefore1_0(float version) {
            // Versions 1.0 and above are left unchanged.
            if (version >= 1f) {
                GC.KeepAlive(this);
            } else {
                // If the first name is present, the second is added, unless it is already there.
                if (disableEntity.Contains("機器・器具.支持金物")) {
                    if (!disableEntity.Contains("機器・器具.Uボルト")) {
                        disableEntity.Add("機器・器具.Uボルト");
                    }
                }

                // The plate name is added only when all three listed names are present, so having
                // just one or two of them adds nothing.
                if (disableEntity.Contains("鋼材.ガセットプレート")
                 && disableEntity.Contains("鋼材.リブプレート(四角)")
                 && disableEntity.Contains("鋼材.リブプレート(三角)")) {
                    if (!disableEntity.Contains("鋼材.プレート")) {
                        disableEntity.Add("鋼材.プレート");
                    }
                }

                // Likewise, the combined name is added only when all four listed names are
                // present.
                if (disableEntity.Contains("鋼材.ブラケット")
                 && disableEntity.Contains("鋼材.竪管支持金具")
                 && disableEntity.Contains("鋼材.支持金具")
                 && disableEntity.Contains("鋼材.吊り金具")) {
                    if (!disableEntity.Contains("鋼材.支持鋼材")) {
                        disableEntity.Add("鋼材.支持鋼材");
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// v2.0より前の情報に対する変換を行います。
        /// </summary>
        /// <param name="version">バージョンをfloat型で指定</param>
        private void ConvertDisableEntityFromBefore2_1(float version) {
            // The threshold here is 2.0: any lower version gets the entry added, and 2.0 and above
            // are left unchanged.
            if (version >= 2f) {
                GC.KeepAlive(this);
            } else {
                // Added without any condition other than the version, and only when missing, so
                // repeated calls do not create duplicates.
                if (!disableEntity.Contains("建築.防火区画")) {
                    disableEntity.Add("建築.防火区画");
                }

                GC.KeepAlive(this);
            }
        }
    }
}
