/*
 * Keeps an ordered list of named entity-tree settings with a selected position, and stores and
 * restores that list through a SettingsProvider, either the database one or one read from or
 * written to a file stream. Entries are keyed by kind name, and AddValueList, NewValueList and
 * CopyValueList add a "(n)" suffix so that their names do not collide. Entries with a non-zero
 * ExternalID come from another file: they carry the file name in their shown name, are skipped by
 * the database Save, and can be split off or copied by ID. Most accessors for the selected entry
 * read through SelectedIndex and return an empty or default value when nothing is selected. BIM
 * entries are found by a fixed name prefix among local manual entries.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// Every lookup goes by list position. An index outside 0..Count-1 makes the get_* helpers
    /// return false or null instead of throwing.
    /// </summary>
    public class EntityTreeSettings
    {
        /// <summary>
        /// Ordered pairs of kind name and setting. In the database Save, the position is the number
        /// written to the ListN keys, and it is what selectIndex points to.
        /// </summary>
        List<KeyValuePair<string, EntityTreeSetting>> settingList;
        /// <summary>
        /// -1 means no selection. The raw value can be out of range until it is read through
        /// SelectedIndex.
        /// </summary>
        Int32 selectIndex;
        /// <summary>
        /// Handed to each setting loaded from a provider and used by AddDefSetting for display
        /// names. Clone and the split-off instance share this same reference.
        /// </summary>
        ValueList entityTreePropertyValueList;

        public EntityTreeSettings(ValueList list)
        {
            this.settingList = new List<KeyValuePair<string, EntityTreeSetting>>();
            this.selectIndex = 0;
            this.entityTreePropertyValueList = list;
        }

        public System.Int32 Count
        {
            get { return this.settingList.Count; }
        }

        /// <summary>
        /// Counts entries whose ExternalID is not zero by walking the whole list through
        /// get_IsExternalSetting.
        /// </summary>
        public System.Int32 ExternalSettingCount
        {
            get
            {
                Int32 cnt = 0;
                for (Int32 i = 0; i < this.settingList.Count; i++)
                {
                    if (this.get_IsExternalSetting(i))
                        cnt++;
                }
                return cnt;
            }
        }

        public System.Boolean get_IsManual(System.Int32 index)
        {
            if (0 <= index && index < this.settingList.Count)
            {
                if (this.settingList[index].Value != null)
                    return this.settingList[index].Value.IsManual;
            }
            return false;
        }

        /// <summary>
        /// An entry is external when its ExternalID is non-zero. A null setting or a bad index
        /// counts as local.
        /// </summary>
        public System.Boolean get_IsExternalSetting(System.Int32 index)
        {
            if (0 <= index && index < this.settingList.Count)
            {
                if (this.settingList[index].Value != null)
                    return (this.settingList[index].Value.ExternalID != 0);
            }
            return false;
        }

        public System.Boolean get_IsExistenceCircuitType(System.Int32 index)
        {
            if (0 <= index && index < this.settingList.Count)
            {
                if (this.settingList[index].Value != null)
                    return this.settingList[index].Value.IsExistenceCircuitType;
            }
            return false;
        }

        public System.String get_KindName(System.Int32 index)
        {
            if (0 <= index && index < this.settingList.Count)
                return this.settingList[index].Key;
            return null;
        }

        /// <summary>
        /// KeyValuePair cannot be changed in place, so the whole pair is rebuilt around the old
        /// setting. The new name is not checked against existing names.
        /// </summary>
        public void set_KindName(System.Int32 index, System.String value)
        {
            if (0 <= index && index < this.settingList.Count)
            {
                var setting = this.settingList[index];
                this.settingList[index] = new KeyValuePair<string, EntityTreeSetting>(value, setting.Value);
            }
        }

        public EntityTreeSetting get_ValueList(System.Int32 index)
        {
            if (0 <= index && index < this.settingList.Count)
                return this.settingList[index].Value;
            return null;
        }

        /// <summary>
        /// Exposed under the name DisableEntity to other .NET languages. It returns the entry's
        /// disabled-entity collection, or null for an index outside the list.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("DisableEntity")]
        public StringCollection this[System.Int32 index]
        {
            get
            {
                if (0 <= index && index < this.settingList.Count)
                    return this.settingList[index].Value.DisableEntity;
                return null;
            }
        }

        public System.Int32 SelectedIndex
        {
            // Falls back to 0 when the stored index is out of range and the list has items. With
            // an empty list the stored value is returned as is. For example, 3 entries and a
            // stored 5 give 0, while no entries and a stored -1 give -1.
            get { return ((this.selectIndex < 0 || this.selectIndex >= this.settingList.Count) && this.settingList.Count > 0) ? 0 : this.selectIndex; }
            // The setter stores any value unchecked; the range is only applied on read.
            set { this.selectIndex = value; }
        }

        public List<string> GetSettingNames()
        {
            // Passes true, which leaves out every entry with ExternalID above zero, so only local
            // names are listed.
            return GetSettingNames(true);
        }
        /// <summary>
        /// The flag selects the filtering. True skips external entries, and false lists every name
        /// in list order.
        /// </summary>
        List<string> GetSettingNames(bool enableExternalSetting)
        {
            List<string> kindNames = new List<string>();
            for (int i = 0; i < this.settingList.Count; i++)
            {
                if (enableExternalSetting)
                {
                    if (0 < this.settingList[i].Value.ExternalID)
                    {
                        continue;
                    }
                }
                kindNames.Add(this.get_KindName(i));
            }
            return kindNames;
        }

        /// <summary>
        /// Reads KindCount and then each List{i}.kindName block. Entries are appended to the
        /// current list, so a caller that wants a fresh list clears it first. Always returns true.
        /// </summary>
        public System.Boolean Load(ValleLia.Tools.SettingsProvider databaseSettings, System.UInt32 externalID, string filename, Lookup<string, ValleLia.Tools.EntityKey> layerLookup)
        {
            String key = null;

            Int32 kindCount = 0;
            databaseSettings.GetValue("EntityTreeSettings.KindCount", ref kindCount);
            for (Int32 i = 0; i < kindCount; i++)
            {
                // For example, i = 2 gives the prefix "EntityTreeSettings.List2.", under which the
                // setting's own keys are read.
                String kindPath = ("EntityTreeSettings.List" + i.ToString() + ".");
                key = "";
                databaseSettings.GetValue((kindPath + "kindName"), ref key);
                String kindName = key;
                // Blocks with an empty or missing kindName are skipped, so later entries move down
                // and do not keep their stored number as their position.
                if (!String.IsNullOrEmpty(kindName))
                {
                    var entityTreeSetting = new EntityTreeSetting(true);
                    entityTreeSetting.Load(databaseSettings, this.entityTreePropertyValueList, kindPath, externalID, layerLookup);
                    entityTreeSetting.ExternalFileName = String.Empty;
                    // For external loads the raw name is kept in ExternalKindName, which
                    // FindKindNameIndex(externalID, name) matches on. The shown name gets the file
                    // name in brackets appended, so kind "A" from file "f" becomes "A 【f】".
                    if (externalID > 0)
                    {
                        entityTreeSetting.ExternalID = externalID;
                        entityTreeSetting.ExternalFileName = (" 【" + filename + "】");
                        entityTreeSetting.ExternalKindName = kindName;
                        kindName += entityTreeSetting.ExternalFileName;
                    }
                    // AddValueList may still append "(2)" and up if the name is already taken.
                    this.AddValueList(kindName, entityTreeSetting);
                }
            }
            return true;
        }
        /// <summary>
        /// Replaces the whole list with the database's entries, loaded as local ones (external ID
        /// 0, no file name), and then restores the selection.
        /// </summary>
        public System.Boolean Load(ValleLia.Tools.SettingsProvider databaseSettings)
        {
            this.settingList.Clear();
            Load(databaseSettings, 0, null, null);
            Int32 selectIdx = 0;
            databaseSettings.GetValue("EntityTreeSettings.SelectIndex", ref selectIdx);
            this.selectIndex = selectIdx;
            // The stored index is clamped: -1 when nothing loaded, and 0 when it points past the
            // loaded entries, such as a saved 4 with only 3 entries.
            if (this.settingList.Count < 1)
            {
                this.selectIndex = -1;
            }
            else if (this.selectIndex < 0 || this.selectIndex >= this.settingList.Count)
            {
                this.selectIndex = 0;
            }
            return true;
        }

        /// <summary>
        /// Any exception while opening or reading is caught and reported as false. On success,
        /// entries are appended as local ones through Read.
        /// </summary>
        public System.Boolean Load(System.String filename, Lookup<string, ValleLia.Tools.EntityKey> layerLookup)
        {
            System.Boolean result = false;
            try
            {
                var stream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                this.Read(stream, layerLookup);
                stream.Close();

                result = true;
            }
            catch (System.Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// kindName is a '|'-separated list of the names to export. Names not found are skipped,
        /// and the rest are numbered from 0 in the order given, so "A|X|B" with no X writes List0 =
        /// A, List1 = B and KindCount 2.
        /// </summary>
        public System.Boolean Save(ValleLia.Tools.SettingsProvider databaseSettings, System.String kindName, EntityKeyDictionary<string> layerDictionary)
        {
            String[] kindNameArray = kindName.Split('|');
            //データベースの表示定義番号も振り直し
            Int32 kindCount = 0;
            for (Int32 i = 0; i < kindNameArray.Length; i++)
            {
                var idx = this.FindKindNameIndex(kindNameArray[i]);
                if (0 <= idx)
                {
                    String kindPath = ("EntityTreeSettings.List" + kindCount.ToString() + ".");
                    databaseSettings.SetValue((kindPath + "kindName"), this.settingList[idx].Key);
                    // The true flag and layerDictionary go to each setting's own Save, unlike the
                    // database Save, which passes false and null.
                    this.settingList[idx].Value.Save(databaseSettings, kindPath, true, layerDictionary);
                    kindCount++;
                }
            }
            //表示定義数の保存
            databaseSettings.SetValue("EntityTreeSettings.KindCount", kindCount);

            return true;
        }

        /// <summary>
        /// With truncate, every key under "EntityTreeSettings." is removed first, so List blocks
        /// left over from a longer earlier list do not stay in the provider.
        /// </summary>
        public System.Boolean Save(ValleLia.Tools.SettingsProvider databaseSettings, System.Boolean truncate)
        {
            if (truncate)
            {
                ValleLia.Tools.EntityTreeSettings.RemoveSettings(databaseSettings);
            }
            return this.Save(databaseSettings);
        }
        /// <summary>
        /// Writes each local entry under its own list position, so external entries leave unused
        /// numbers. The count written is the full list length, and the selection written is the raw
        /// field.
        /// </summary>
        public System.Boolean Save(ValleLia.Tools.SettingsProvider databaseSettings)
        {
            for (Int32 i = 0; i < this.settingList.Count; i++)
            {
                //既存データベースの表示定義番号も引き継ぐ
                if (this.settingList[i].Value.ExternalID <= 0)
                {
                    String kindPath = ("EntityTreeSettings.List" + i.ToString() + ".");
                    databaseSettings.SetValue((kindPath + "kindName"), this.settingList[i].Key);
                    this.settingList[i].Value.Save(databaseSettings, kindPath, false, null);
                }
            }
            //表示定義数の保存
            databaseSettings.SetValue("EntityTreeSettings.KindCount", this.settingList.Count);
            databaseSettings.SetValue("EntityTreeSettings.SelectIndex", this.selectIndex);
            return true;
        }

        /// <summary>
        /// FileMode.Create replaces an existing file. Any exception is caught and reported as
        /// false.
        /// </summary>
        public System.Boolean Save(System.String filename, string kindName, EntityKeyDictionary<string> layerDictionary)
        {
            System.Boolean result = false;
            try
            {
                var stream = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                this.Write(stream, kindName, layerDictionary);
                stream.Close();

                result = true;
            }
            catch (System.Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// The stream is parsed into a fresh provider and loaded with external ID 0, so entries are
        /// appended as local ones and the selection is not touched.
        /// </summary>
        public System.Boolean Read(System.IO.Stream stream, Lookup<string, EntityKey> layerLookup)
        {
            var prov = new ValleLia.Tools.SettingsProvider();
            prov.Read(stream);
            return Load(prov, 0, null, layerLookup);
        }

        /// <summary>
        /// Builds the export in a fresh provider so that only the named kinds are written, then
        /// serializes it. The result is Save's, which is always true.
        /// </summary>
        public System.Boolean Write(System.IO.Stream stream, string kindName, EntityKeyDictionary<string> layerDictionary)
        {
            var prov = new ValleLia.Tools.SettingsProvider();
            var result = Save(prov, kindName, layerDictionary);
            prov.Write(stream);
            return result;
        }

        /// <summary>
        /// Appends three preset trees and selects position 0. Existing entries are kept, so with a
        /// non-empty list, index 0 may not be one of the presets.
        /// </summary>
        public void AddDefSetting()
        {
            var values = entityTreePropertyValueList;
            String key;
            // The first preset's name joins the floor and room display names with "+".
            key = values.get_NameOfValue("BaseFloorName") + "+" + values.get_NameOfValue("ZoneProperty____ROOM___");
            var defTree1 = new EntityTreeSetting();
            // Each level's folder path extends the previous one with '|'. With display names F and
            // R, the first two levels get "F" and "F|R", each paired with its property key.
            var folderName = values.get_NameOfValue("BaseFloorName");
            defTree1.Add(folderName, "BaseFloorName");
            folderName += ('|' + values.get_NameOfValue("ZoneProperty____ROOM___"));
            defTree1.Add(folderName, "ZoneProperty____ROOM___");
            folderName += ('|' + values.get_NameOfValue("EntityTreeEntityGroup"));
            defTree1.Add(folderName, "EntityTreeEntityGroup");
            folderName += ('|' + values.get_NameOfValue("EntityTreeEntityType"));
            defTree1.Add(folderName, "EntityTreeEntityType");
            KeyValuePair<String, EntityTreeSetting> entityTree1 = new KeyValuePair<String, EntityTreeSetting>(key, defTree1);
            this.settingList.Add(entityTree1);

            //----------------------------------------------
            var kindName = values.get_NameOfValue("BlinkPartition");
            var defTree2 = new EntityTreeSetting();
            folderName = values.get_NameOfValue("BaseFloorName");
            defTree2.Add(folderName, "BaseFloorName");
            folderName += ('|' + values.get_NameOfValue("ZoneProperty____ROOM___"));
            defTree2.Add(folderName, "ZoneProperty____ROOM___");
            folderName += ('|' + values.get_NameOfValue("BlinkPartition"));
            defTree2.Add(folderName, "BlinkPartition");
            // Disables the default-other and machine category lists, then takes six specific
            // category keys back out so those stay visible in this tree.
            defTree2.DisableEntity.AddRange(EntityTreeSetting.OthserDefaultArray());
            defTree2.DisableEntity.AddRange(EntityTreeSetting.MachineArray());
            key = "機器・器具.照明器具";
            defTree2.DisableEntity.Remove(key);
            key = "機器・器具.電気器具";
            defTree2.DisableEntity.Remove(key);
            key = "機器・器具.ユーザー部材.照明器具（ユーザー部材）";
            defTree2.DisableEntity.Remove(key);
            key = "機器・器具.ユーザー部材.電気器具（ユーザー部材）";
            defTree2.DisableEntity.Remove(key);
            key = "機器・器具.設備機器ライブラリ部材.照明器具（設備機器ライブラリ部材）";
            defTree2.DisableEntity.Remove(key);
            key = "機器・器具.設備機器ライブラリ部材.電気器具（設備機器ライブラリ部材）";
            defTree2.DisableEntity.Remove(key);
            KeyValuePair<String, EntityTreeSetting> KindEntity2 = new KeyValuePair<String, EntityTreeSetting>(kindName, defTree2);
            this.settingList.Add(KindEntity2);

            //----------------------------------------------
            kindName = values.get_NameOfValue("CircuitNumberName");
            var defTree3 = new EntityTreeSetting();
            folderName = values.get_NameOfValue("BaseFloorName");
            defTree3.Add(folderName, "BaseFloorName");
            folderName += ('|' + values.get_NameOfValue("CircuitType"));
            defTree3.Add(folderName, "CircuitType");
            folderName += ('|' + values.get_NameOfValue("CircuitNumberName"));
            defTree3.Add(folderName, "CircuitNumberName");
            folderName += ('|' + values.get_NameOfValue("EntityTreeEntityGroup"));
            defTree3.Add(folderName, "EntityTreeEntityGroup");
            folderName += ('|' + values.get_NameOfValue("EntityTreeEntityType"));
            defTree3.Add(folderName, "EntityTreeEntityType");
            // Only the one key below is taken back out of the default-other list for this tree.
            defTree3.DisableEntity.AddRange(EntityTreeSetting.OthserDefaultArray());
            key = "電気.ボックス";
            defTree3.DisableEntity.Remove(key);
            KeyValuePair<String, EntityTreeSetting> entityTree3 = new KeyValuePair<String, EntityTreeSetting>(kindName, defTree3);
            this.settingList.Add(entityTree3);

            //----------------------------------------------
            selectIndex = 0;
        }


        /// <summary>
        /// After Clear the selection is -1, and SelectedIndex also returns -1 until entries are
        /// added, because the list is empty.
        /// </summary>
        public void Clear()
        {
            this.settingList.Clear();
            this.selectIndex = -1;
        }

        /// <summary>
        /// Static. Removes every provider key that starts with "EntityTreeSettings.", including the
        /// count and the selection.
        /// </summary>
        public static void RemoveSettings(ValleLia.Tools.SettingsProvider databaseSettings)
        {
            databaseSettings.RemoveStartsWith("EntityTreeSettings.");
        }
        /// <summary>
        /// With isAll false, only local entries count. For example, 3 entries of which 2 are
        /// external leave 1, so the result is not empty.
        /// </summary>
        public System.Boolean IsEmpty(System.Boolean isAll)
        {
            if (isAll)
            {
                return (0 == this.Count);
            }
            else
            {
                return ((this.Count - this.ExternalSettingCount) == 0);
            }
        }
        public System.Boolean IsEmpty()
        {
            return this.IsEmpty(true);
        }

        /// <summary>
        /// Compares against the stored field rather than SelectedIndex.
        /// </summary>
        public System.Boolean IsSelectBIM(BimType bimType)
        {
            Int32 select = this.selectIndex;
            return (this.FindBIM(bimType) == select);
        }
        /// <summary>
        /// Only local (ExternalID 0) entries marked manual are considered, and the first whose name
        /// begins with the type's prefix wins. Prefix matching also finds names like "prefix(2)"
        /// made by GetBIMKindName. Types other than NORLETIA and DRADAVAN return -1.
        /// </summary>
        public Int32 FindBIM(BimType bimType)
        {
            String name;
            switch (bimType)
            {
                case BimType.NORLETIA:
                    name = "冷媒系統（NORLETIA）";
                    break;
                case BimType.DRADAVAN:
                    name = "冷媒系統（DRADAVAN）";
                    break;
                default:
                    return -1;
            }
            for (Int32 i = 0; i < this.settingList.Count; i++)
            {
                if (this.settingList[i].Value.ExternalID == 0)
                {
                    if (this.settingList[i].Value.IsManual == true)
                    {
                        if (this.settingList[i].Key.StartsWith(name) == true)
                        {
                            //BIM既存
                            return i;
                        }
                    }
                }
            }
            return -1;
        }
        public System.Boolean ContainsBIM(BimType bimType)
        {
            return (this.FindBIM(bimType) < 0) ? false : true;
        }
        /// <summary>
        /// Returns the prefix if it is free, otherwise the first free "prefix(n)" with n from 2. If
        /// every name up to "(998)" is taken, the loop ends on "(999)" without checking it. Unknown
        /// types give an empty string.
        /// </summary>
        public string GetBIMKindName(BimType bimType)
        {
            string name;
            switch (bimType)
            {
                case BimType.NORLETIA:
                    name = "冷媒系統（NORLETIA）";
                    break;
                case BimType.DRADAVAN:
                    name = "冷媒系統（DRADAVAN）";
                    break;
                default:
                    return "";
            }

            string kindName = name;
            // Each pass checks the name built on the previous pass: pass 2 checks the bare prefix,
            // pass 3 checks "(2)", and so on.
            for (Int32 i = 2; i < 1000; i++)
            {
                if (this.ContainsKindName(kindName))
                {
                    kindName = String.Format("{0}({1})", name, i);
                }
                else
                {
                    break;
                }
            }
            return kindName;
        }

        /// <summary>
        /// Delegates to the BIM entry found by FindBIM and returns false when there is none.
        /// </summary>
        public bool SetBIMIDs(BimType bimType, List<List<EntityKey>> keyIDs, List<List<EntityKey>> addIDs)
        {
            Int32 idx = this.FindBIM(bimType);
            if (0 <= idx && idx < this.settingList.Count)
            {
                return this.settingList[idx].Value.SetBIMIDs(keyIDs, addIDs);
            }
            return false;
        }
        /// <summary>
        /// Without a BIM entry, an empty list is returned rather than null.
        /// </summary>
        public List<EntityKey> NoBelongBIMIDs(BimType bimType, List<List<EntityKey>> keyIDs)
        {
            Int32 idx = this.FindBIM(bimType);
            if (0 <= idx && idx < this.settingList.Count)
            {
                return this.settingList[idx].Value.NoBelongBIMIDs(keyIDs);
            }
            return new List<EntityKey>();
        }

        /// <summary>
        /// Each setting goes through its own Clone, and the selection is copied as stored. The
        /// value list reference is shared.
        /// </summary>
        public EntityTreeSettings Clone()
        {
            var result = new EntityTreeSettings(this.entityTreePropertyValueList);
            foreach (var setting in this.settingList)
            {
                var newSetting = new KeyValuePair<string, EntityTreeSetting>(setting.Key, setting.Value.Clone());
                result.settingList.Add(newSetting);
            }
            result.selectIndex = this.selectIndex;
            return result;
        }
        /// <summary>
        /// For example, with "A" and "A(2)" present, "A" gives "A(3)". Only suffixes 2 to 99 are
        /// tried, and when all are taken the original, duplicate name is returned.
        /// </summary>
        public String GetNewKindName(String kindName)
        {
            if (this.ContainsKindName(kindName) == false)
            {
                return kindName;
            }
            for (Int32 i = 2; i < 100; i++)
            {
                var newName = kindName + "(" + i + ")";
                if (this.ContainsKindName(newName) == false)
                {
                    return newName;
                }
            }
            return kindName;
        }

        /// <summary>
        /// String == is ordinal and case-sensitive, so names differing only in case count as
        /// different.
        /// </summary>
        public System.Boolean ContainsKindName(System.String kindName)
        {
            for (Int32 i = 0; i < this.settingList.Count; i++)
            {
                if (this.get_KindName(i) == kindName)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Replaces the pair at the stored selection, but only when that index is in range. The
        /// name is not checked for duplicates.
        /// </summary>
        public void SetValueList(System.String kindName, EntityTreeSetting valueList)
        {
            if (0 <= this.selectIndex && this.selectIndex < this.settingList.Count)
            {
                KeyValuePair<String, EntityTreeSetting> entityTree = new KeyValuePair<String, EntityTreeSetting>(kindName, valueList);
                this.settingList[this.selectIndex] = entityTree;
            }
        }
        /// <summary>
        /// Copies by Clone every entry of the other instance whose ExternalID equals the given one,
        /// keeping its name unchanged. Returns true if at least one was copied. With ID 0, this
        /// copies the other instance's local entries.
        /// </summary>
        public System.Boolean AddValueList(System.UInt32 externalID, EntityTreeSettings existSettings)
        {
            Boolean ret = false;
            if (existSettings != null && 0 < existSettings.Count)
            {
                foreach (var setting in existSettings.settingList)
                {
                    if (setting.Value.ExternalID == externalID)
                    {
                        KeyValuePair<String, EntityTreeSetting> entityTree = new KeyValuePair<String, EntityTreeSetting>(setting.Key, setting.Value.Clone());
                        this.settingList.Add(entityTree);
                        ret = true;
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// The name is made unique by GetNewKindName, and the given setting object itself is
        /// stored.
        /// </summary>
        public void AddValueList(System.String kindName, EntityTreeSetting valueList)
        {
            String newName = this.GetNewKindName(kindName);
            KeyValuePair<String, EntityTreeSetting> entityTree = new KeyValuePair<String, EntityTreeSetting>(newName, valueList);
            this.settingList.Add(entityTree);
        }

        /// <summary>
        /// Each node fills a new setting's List, whose first item is removed before the setting is
        /// added under a unique name.
        /// </summary>
        public void AddValueLists(EntityTreeNodes nodes)
        {
            EntityTreeSetting entityTree;
            foreach (var kindName in nodes.Keys)
            {
                var etn = nodes[kindName];
                entityTree = new EntityTreeSetting();
                etn.SetEntityTreeItem(entityTree.List);
                entityTree.List.RemoveAt(0);
                this.AddValueList(kindName, entityTree);
            }
        }
        /// <summary>
        /// The new entry gets a unique name based on "系統" and becomes the selection; its index is
        /// returned.
        /// </summary>
        public Int32 NewValueList()
        {
            String newName = this.GetNewKindName("系統");
            KeyValuePair<String, EntityTreeSetting> entityTree = new KeyValuePair<String, EntityTreeSetting>(newName, new EntityTreeSetting());
            this.settingList.Add(entityTree);
            this.selectIndex = (this.settingList.Count - 1);
            return this.selectIndex;
        }

        /// <summary>
        /// Copies the entry at the stored selection field under a unique name and selects the copy.
        /// When that index gives no setting, an empty setting with an empty name is appended
        /// instead.
        /// </summary>
        public Int32 CopyValueList()
        {
            String newName = this.GetNewKindName(this.get_KindName(this.selectIndex));
            EntityTreeSetting valueList = this.get_ValueList(this.selectIndex);
            if (valueList == null)
            {
                var entityTree = new KeyValuePair<String, EntityTreeSetting>("", new EntityTreeSetting());
                this.settingList.Add(entityTree);
            }
            else
            {
                var entityTree = new KeyValuePair<String, EntityTreeSetting>(newName, valueList.Clone());
                this.settingList.Add(entityTree);
            }
            this.selectIndex = (this.settingList.Count - 1);
            return this.selectIndex;
        }
        /// <summary>
        /// Removes the entry at the stored selection and keeps the selection on the same position,
        /// or moves it to the new last entry. For example, 3 entries with selection 2 leave 2
        /// entries and selection 1; removing the only entry sets -1.
        /// </summary>
        public void RemoveAtValueList()
        {
            if (this.selectIndex >= 0)
            {
                Int32 index = this.selectIndex;
                if (index < this.settingList.Count)
                {
                    this.settingList.RemoveAt(index);
                    Int32 maxIndex = this.settingList.Count - 1;
                    if (this.selectIndex > maxIndex)
                    {
                        this.selectIndex = this.settingList.Count - 1;
                    }
                }
            }
        }
        /// <summary>
        /// Moves external entries out: clones go to a new instance that shares the value list, and
        /// the originals are removed from this one. The selection here is not adjusted.
        /// </summary>
        public EntityTreeSettings RemoveExternalSettingValueList()
        {
            var newTreeSettings = new EntityTreeSettings(this.entityTreePropertyValueList);
            for (Int32 i = 0; i < this.settingList.Count; i++)
            {
                if (this.get_IsExternalSetting(i))
                {
                    var newSetting = new KeyValuePair<string, EntityTreeSetting>(this.settingList[i].Key, this.settingList[i].Value.Clone());
                    newTreeSettings.settingList.Add(newSetting);

                    // The post-decrement keeps i on the entry that moved into the removed slot, so
                    // external entries next to each other are all taken.
                    this.settingList.RemoveAt(i--);
                }
            }
            return newTreeSettings;
        }
        /// <summary>
        /// Returns the first entry with an equal name, or null when there is none.
        /// </summary>
        public EntityTreeSetting GetValueList(System.String kindName)
        {
            for (Int32 i = 0; i < this.settingList.Count; i++)
            {
                if (this.get_KindName(i) == kindName)
                {
                    return this.get_ValueList(i);
                }
            }
            return null;
        }
        /// <summary>
        /// For a non-zero ID the match is on ExternalKindName, the name without the file suffix
        /// added by Load, so "A" finds the entry shown as "A 【f】". ID 0 falls back to matching the
        /// shown name.
        /// </summary>
        public Int32 FindKindNameIndex(UInt32 externalID, String externalKindName)
        {
            if (externalID == 0)
                return this.FindKindNameIndex(externalKindName);

            for (Int32 i = 0; i < this.settingList.Count; i++)
            {
                if (this.get_ValueList(i).ExternalID == externalID && this.get_ValueList(i).ExternalKindName == externalKindName)
                {
                    return i;
                }
            }
            return -1;
        }
        public Int32 FindKindNameIndex(System.String kindName)
        {
            for (Int32 i = 0; i < this.settingList.Count; i++)
            {
                if (this.get_KindName(i) == kindName)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// The setting object is changed in place and then stored back under the same name at the
        /// selected index.
        /// </summary>
        public void SetSelectDisableEntity(StringCollection disableEntity)
        {
            // Reads through SelectedIndex, so a stored index past the end acts on entry 0.
            var valueList = this.get_ValueList(this.SelectedIndex);
            if (valueList != null)
            {
                valueList.DisableEntity = disableEntity;
                this.settingList[this.SelectedIndex] = new KeyValuePair<string, EntityTreeSetting>(this.settingList[this.SelectedIndex].Key, valueList);
            }
        }
        /// <summary>
        /// Returns null when the list is empty.
        /// </summary>
        public StringCollection GetSelectDisableEntity()
        {
            var valueList = this.get_ValueList(this.SelectedIndex);
            if (valueList != null)
                return valueList.DisableEntity;
            else
                return null;
        }
        public void SetSelectIsExternal(System.Boolean value)
        {
            var valueList = this.get_ValueList(this.SelectedIndex);
            if (valueList != null)
                valueList.IsExternal = value;
        }
        /// <summary>
        /// Returns true when no entry is selected.
        /// </summary>
        public System.Boolean GetSelectIsExternal()
        {
            var valueList = this.get_ValueList(this.SelectedIndex);
            if (valueList != null)
                return valueList.IsExternal;
            return true;
        }

        /// <summary>
        /// Passes false so that external entries are included, in list order.
        /// </summary>
        public string[] GetSettingNamesWithExternalArray()
        {
            return this.GetSettingNames(false).ToArray();
        }

        /// <summary>
        /// This accessor and those below act on the SelectedIndex entry. When there is none, they
        /// return an empty array, an empty collection or an empty string, or change nothing.
        /// </summary>
        public System.String[] GetTreeParams()
        {
            var setting = this.get_ValueList(this.SelectedIndex);
            if (setting == null)
            {
                return new string[0];
            }
            return setting.GetTreeParams();
        }
        public ValleLia.Tools.MatchingExpressions.MatchingExpression[] GetTreeFilters()
        {
            var setting = this.get_ValueList(this.SelectedIndex);
            if (setting == null)
            {
                return new ValleLia.Tools.MatchingExpressions.MatchingExpression[0];
            }
            return setting.GetTreeFilters();
        }

        public System.String[] GetListParams()
        {
            var setting = this.get_ValueList(this.SelectedIndex);
            if (setting == null)
            {
                return new string[0];
            }
            return setting.ParamKeys.ToArray();
        }
        public void SetListValueList(System.Collections.Generic.IEnumerable<string> list)
        {
            var setting = this.get_ValueList(this.SelectedIndex);
            if (setting != null)
            {
                setting.ParamKeys.Clear();
                setting.ParamKeys.AddRange(list);
            }
        }
        /// <summary>
        /// Returns the setting's own dictionary, so changes to it change the stored setting. The
        /// fallback is a new empty dictionary.
        /// </summary>
        public System.Collections.Generic.Dictionary<System.String, System.UInt32> GetListColumnWidths()
        {
            var setting = this.get_ValueList(this.SelectedIndex);
            if (setting != null)
            {
                return setting.ColumnWidths;
            }
            return new Dictionary<string, uint>();
        }
        public void SetListColumnWidths(System.Collections.Generic.Dictionary<System.String, System.UInt32> columnWidths)
        {
            var setting = this.get_ValueList(this.SelectedIndex);
            if (setting != null)
            {
                setting.ColumnWidths = columnWidths;
            }
        }

        public System.Boolean IsSelectIndexManual()
        {
            return this.get_IsManual(this.SelectedIndex);
        }

        public System.Boolean IsSelectIndexExternalSetting()
        {
            return this.get_IsExternalSetting(this.SelectedIndex);
        }

        public System.Boolean IsSelectExistenceCircuitType()
        {
            return this.get_IsExistenceCircuitType(this.SelectedIndex);
        }

        public EntityTreeSetting GetSelectSettingList()
        {
            return this.get_ValueList(this.SelectedIndex);
        }
        public System.String GetKindName()
        {
            return this.get_KindName(this.SelectedIndex);
        }

        /// <summary>
        /// index2 is treated as an insertion position, so when moving down it is reduced by one,
        /// and the pair is then ordered so that trueIndex1 is the smaller. With A,B,C,D and (0,3),
        /// positions 0 and 2 are exchanged, giving C,B,A,D.
        /// </summary>
        public void SwapKindList(System.Int32 index1, System.Int32 index2)
        {
            var trueIndex1 = index1;
            var trueIndex2 = index2;

            if (index1 < index2)
            {
                trueIndex2 = index2 - 1;//挿入位置ずらし
            }
            if (index1 > trueIndex2)
            {
                ValleLia.Math.Calc.Swap(ref trueIndex1, ref trueIndex2);
            }

            String kindName1 = this.get_KindName(trueIndex1);
            String kindName2 = this.get_KindName(trueIndex2);
            EntityTreeSetting valueList1 = this.get_ValueList(trueIndex1);
            EntityTreeSetting valueList2 = this.get_ValueList(trueIndex2);

            // Nothing happens when either index is outside the list or both name the same entry.
            if (valueList1 != null && valueList2 != null && trueIndex1 != trueIndex2)
            {
                // The higher index is removed first so the lower one still points at its entry.
                // Inserting at the lower position first then lets the second insert land back on
                // trueIndex2.
                this.settingList.RemoveAt(trueIndex2);
                this.settingList.RemoveAt(trueIndex1);
                this.settingList.Insert(trueIndex1, new KeyValuePair<String, EntityTreeSetting>(kindName2, valueList2));
                this.settingList.Insert(trueIndex2, new KeyValuePair<String, EntityTreeSetting>(kindName1, valueList1));
            }
        }

        public System.String[] GetSumParamIDs()
        {
            var setting = this.get_ValueList(this.SelectedIndex);
            if (setting == null)
            {
                return new string[0];
            }
            return setting.SumParamIDs.ToArray();
        }
        public void SetSumParamIDs(System.Collections.Generic.IEnumerable<string> paramKey)
        {
            var setting = this.get_ValueList(this.SelectedIndex);
            if (setting != null)
            {
                setting.SumParamIDs.Clear();
                setting.SumParamIDs.AddRange(paramKey);
            }
        }
        public System.String GetSelectedSumParamID()
        {
            var setting = this.get_ValueList(this.SelectedIndex);
            if (setting != null)
            {
                return setting.SelectedSumParamID;
            }
            return string.Empty;
        }
        public void SetSelectedSumParamID(string paramID)
        {
            var setting = this.get_ValueList(this.SelectedIndex);
            if (setting != null)
            {
                setting.SelectedSumParamID = paramID;
            }
        }

        /// <summary>
        /// Rewrites each entry's DisableLayer strings of the form "prefix.id". When the prefix
        /// converts to a number above zero, the string is kept with its id. Otherwise the id is
        /// mapped through replaceDic, and ids without a mapping are dropped. With {15→42}, "0.15"
        /// becomes "0.42", "3.15" stays and "0.7" is dropped.
        /// </summary>
        public System.Boolean ConverSettings(Dictionary<UInt32, UInt32> replaceDic)
        {
            Boolean result = false;
            if (this.settingList.Count == 0)
            {
                return false;
            }

            var disPatchDisableLayers = new StringCollection[this.settingList.Count];
            for (int t = 0; t < this.settingList.Count; t++)
            {
                var disablelayers = new StringCollection();
                foreach (string strDis in this.settingList[t].Value.DisableLayer)
                {
                    char[] cs = new char[1];
                    cs[0] = '.';
                    string[] related = strDis.Split(cs);

                    UInt32 id = ValleLia.Math.StringConvert.ToUInt32(related[1]);
                    UInt32 newId;
                    if (ValleLia.Math.StringConvert.ToInt32(related[0]) > 0)
                    {
                        disablelayers.Add(related[0] + "." + id.ToString());
                    }
                    else if(replaceDic.TryGetValue(id, out newId))
                    {
                        disablelayers.Add(related[0] + "." + newId.ToString());
                    }
                    else
                    {
                        continue;
                    }
                    // result turns true when any string in any entry was kept or mapped.
                    result = true;
                }
                disPatchDisableLayers[t] = disablelayers;
            }

            // Entries whose new list came out empty keep their old DisableLayer unchanged, as do
            // all entries when nothing was kept.
            if (result == true)
            {
                for (int v = 0; v< this.settingList.Count; v++)
                {
                    if (disPatchDisableLayers[v] != null && disPatchDisableLayers[v].Count > 0)
                    {
                        this.settingList[v].Value.DisableLayer.Clear();
                        this.settingList[v].Value.DisableLayer.AddRange(disPatchDisableLayers[v]);
                    }
                }
            }
            return result;
        }
        public void DownConvertTo2024(PropertyInfos propertyInfos)
        {
            // The IDs matching "Purpose.SystemPurpose" are looked up once and removed from every
            // setting.
            var deleteIds = propertyInfos.FindSameIDs("Purpose.SystemPurpose");
            for (int v = 0; v < this.settingList.Count; v++)
            {
                var t = this.settingList[v];
                t.Value.DeleteSystemPurpose(deleteIds);
            }
        }
        /// <summary>
        /// Passes the conversion on to each setting in list order.
        /// </summary>
        public void DownConvertTo2025()
        {
            for (int v = 0; v < this.settingList.Count; v++)
            {
                var t = this.settingList[v];
                t.Value.DownConvertTo2025();
            }
        }
        /// <summary>
        /// Appends a tree with one item whose IDs map key 0 to the given list, under a unique name
        /// based on "エラー要素", and returns that name. The selection is not changed.
        /// </summary>
        public String DebugErrEntitySetting(List<UInt32> errIds)
        {
            EntityTreeSetting errTree = new EntityTreeSetting();
            var eti = new EntityTreeItem();
            var iDs = new Dictionary<UInt32, List<UInt32>>();
            iDs.Add(0, errIds);
            eti.IDs = iDs;
            errTree.Add(eti);
            String kindName = this.GetNewKindName("エラー要素");
            KeyValuePair<String, EntityTreeSetting> entityTree = new KeyValuePair<String, EntityTreeSetting>(kindName, errTree);
            this.settingList.Add(entityTree);

            return kindName;
        }

        /// <summary>
        /// FindBIM and GetBIMKindName handle only NORLETIA and DRADAVAN. DradaVan (3) is a separate
        /// value and gets -1 or an empty name there.
        /// </summary>
        public enum BimType
        {
            Unknown = 0,
            NORLETIA = 1,
            DRADAVAN = 2,
            // 呼び出し側が使う項目
            DradaVan = 3,
            Facility = 4,
        }
    }
}
