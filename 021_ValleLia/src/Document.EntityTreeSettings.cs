/*
 * Builds the data behind the entity tree, with GetEntityTreeParameters as the core. For each
 * requested key it computes a display string for one entity and stores it under that key, plus
 * side entries prefixed "_Hide:", "_Multiple:" and "_ChangeFrom:" that tell callers about filter
 * misses, per-item lists and substituted property IDs. Other methods load tree settings from the
 * main database and from external references flagged IsRebroFile or IsIfcFile, and prune a cloned
 * settings object of IDs whose references or entities are gone. They also map route entities to
 * their single lines and feed incremental updates to EntityTreePanel. The rest pass simple lookups
 * (parameters, bounding box, container, purpose direction, zone and custom-property settings)
 * through to the database and its external references.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;
using ValleLia.Tools.MatchingExpressions;
using ValleLia.Databases;
using ValleLia.Drawing;
using CustomPropertySettings = ValleLia.Tools.CustomPropertySettings;
using ZoneCategory = ValleLia.Tools.ZoneCategory;

namespace ValleLia
{
    public partial class Document : ValleLia.Databases.Document
    {
        /// <summary>
        /// Walks strParamKeys by index, and filters[i] belongs to strParamKeys[i], so a non-null
        /// filters array must be at least as long as the keys or indexing throws. A key that does
        /// not apply to the entity is skipped with continue and gets no entry at all, which differs
        /// from one that applies but has no text (stored as ""). A null entity gives an empty
        /// provider.
        /// </summary>
        public SettingsProvider GetEntityTreeParameters(bool settingToExternal, DbEntity entity, string[] strParamKeys, MatchingExpression[] filters, ElectricCircuitTypeSetting circuitTypeSetting)
        {
            SettingsProvider settings = new SettingsProvider();
            // s holds the display text for the current key and is reset to null at the top of each
            // iteration, so a branch that never assigns it ends up storing an empty string.
            string value, s = null;
            if (entity == null)
            {
                return settings;
            }
            // Property IDs are fetched lazily on the first key that needs them and then reused for
            // every later key of the same entity.
            System.Collections.Specialized.StringCollection ids = null;
            for (int i = 0; i < strParamKeys.Length; i++)
            {
                value = strParamKeys[i];
                s = null;
                bool multiple = false;
                List<string> values = null;
                if (value == "EntityTreeEntityType")
                {
                    // A target entity type with no registered EntityInfo gives no type entry for
                    // this entity.
                    EntityInfo info = Application.EntityInfos[entity.TargetEntityType];
                    if (info == null)
                    {
                        continue;
                    }
                    s = info.Name;
                }
                else if (value == "EntityTreeEntityGroup")
                {
                    EntityInfo info = Application.EntityInfos[entity.TargetEntityType];
                    if (info == null)
                    {
                        continue;
                    }
                    // Display categories are valvavan-separated; a level equal to the one before it is
                    // dropped, e.g. "A.A.B" becomes "A・B".
                    string[] items = info.DisplayCategory.Split('.');
                    s = items[0];
                    for (int j = 1; j < items.Length; j++)
                    {
                        if (items[j] != items[j - 1])
                        {
                            s += "・" + items[j];
                        }
                    }
                }
                else if (value == "LayerName")
                {
                    // Only ValleLia.Entities.Entity instances carry layer data; other DbEntity
                    // kinds skip the key.
                    if (!(entity is ValleLia.Entities.Entity dce))
                    {
                        continue;
                    }
                    s = dce.LayerName;
                    // The layer file name is appended in parentheses only when it is non-empty,
                    // e.g. layer "L1" with file "a" gives "L1 (a)".
                    if ((dce.LayerFilename != null) && (!(dce.LayerFilename == "")))
                    {
                        s += " (" + dce.LayerFilename + ")";
                    }
                    // The external reference name is shown in 【】 only for external entities, and
                    // only when the settings are not being built for external use.
                    if (entity.IsExternal && !settingToExternal)
                    {
                        s += " 【" + entity.ExternalName + "】";
                    }
                }
                else if (value == "BaseFloorName")
                {
                    // BaseFloorName is written entirely inside this branch, including its hide
                    // flag, and ends with continue, so the shared tail below (null-to-empty,
                    // multiple values) never runs for it. The key is skipped when the entity has
                    // base floors disabled and is not an Entity that uses one.
                    if (!entity.EnabledBaseFloor && (!(entity is ValleLia.Entities.Entity dce) || !dce.UsedBaseFloor))
                    {
                        continue;
                    }
                    value = strParamKeys[i];
                    settings.set_String(value, entity.BaseFloor);
                    if (filters != null && filters[i] != null && !filters[i].IsMatch(entity.BaseFloor))
                    {
                        settings.set_Boolean("_Hide:" + strParamKeys[i], true);
                    }
                    continue;
                }
                else if (value == "SystemPurpose" || value == "Purpose")
                {
                    // Both purpose keys need a FacilityEntity with the purpose property enabled
                    // and a non-null Purpose. They differ only in which Purpose field becomes the
                    // text.
                    if (!(entity is FacilityEntity fcEntity) || !fcEntity.EnablePropertyPurpose)
                    {
                        continue;
                    }
                    Purpose purpose = fcEntity.GetPurpose();
                    if (purpose == null)
                    {
                        continue;
                    }
                    // SystemPurpose
                    if (value == "SystemPurpose")
                    {
                        s = purpose.DisplayPurposeType;
                    }
                    // Purpose
                    else
                    {
                        s = purpose.Name;
                    }
                }
                else if (value == "EntityTreeBoardName")
                {
                    // The ref overload fills s. A false return means the entity has no board name,
                    // so the key is skipped.
                    if (!entity.GetParameter(value, ref s))
                    {
                        continue;
                    }
                }
                else if (value == "CircuitType")
                {
                    //
                    // ElParentBoard を持っている物だけ処理する
                    //
                    if (ids == null)
                    {
                        ids = entity.GetPropertyIDs();
                    }
                    if (!ids.Contains("ElParentBoard.CircuitType"))
                    {
                        continue;
                    }

                    // Without a circuitTypeSetting the raw parameter text is kept. With one, the
                    // text is parsed to ElectricCircuitType and replaced by the configured name,
                    // and a result of None becomes an empty string.
                    s = entity.GetParameter(value);
                    if (circuitTypeSetting != null)
                    {
                        ElectricCircuitType e = StringConvert.ToEnum<ElectricCircuitType>(s);
                        if (e != ElectricCircuitType.None)
                        {
                            s = circuitTypeSetting.get_Name(e);
                        }
                        else
                        {
                            s = "";
                        }
                    }
                }
                else if (value == "CircuitNumberName")
                {
                    //
                    // ElParentBoard を持っている物だけ処理する
                    //
                    if (ids == null)
                    {
                        ids = entity.GetPropertyIDs();
                    }
                    if (!ids.Contains("ElParentBoard.CircuitNumberName"))
                    {
                        continue;
                    }
                    s = entity.GetParameter(value);
                }
                else if (value == "BlinkPartition")
                {
                    if (!(entity is FacilityEntity fcEntity) || fcEntity.IsBlinkPartitionEntity() == false)
                    {
                        continue;
                    }

                    // The comma-separated partition list is kept whole in s for the main entry,
                    // and also split so that the shared tail writes each part as its own numbered
                    // entry.
                    s = fcEntity.GetParameter("BlinkPartition");
                    multiple = true;
                    values = new List<string>(s.Split(','));
                }
                else if (value.StartsWith("ZoneProperty_") || value.StartsWith("Zone.ZoneProperty_"))
                {
                    if (!(entity is ValleLia.Entities.Entity dce) || !dce.EnableZoneProperty)
                    {
                        continue;
                    }
                    string category;

                    // The category is whatever follows the prefix: "Zone.ZoneProperty_" is 18
                    // characters and "ZoneProperty_" is 13, so both "Zone.ZoneProperty_X" and
                    // "ZoneProperty_X" give "X".
                    if (value.StartsWith("Zone."))
                    {
                        category = value.Substring(18);
                    }
                    else
                    {
                        category = value.Substring(13);
                    }

                    bool blankFlag = false;
                    // blankFlag comes back through the ref argument. When set, it adds an
                    // outside-of-category label to the joined text and an extra empty item to the
                    // list. A null list is treated as no zones.
                    List<string> zoneNames = dce.GetDependOnZoneList(category, true, ref blankFlag);
                    if (zoneNames == null)
                    {
                        zoneNames = new List<string>();
                    }

                    // values refers to the same list object as zoneNames, so the empty string
                    // added further down also becomes one of the numbered entries.
                    s = string.Join("、", zoneNames);
                    multiple = true;
                    values = zoneNames;

                    if (blankFlag)
                    {
                        // ゾーン区分名 + "以外"
                        if (ZoneCategory.IsRoomCategoryName(category))
                        {
                            s = StringConvert.AddOutsideZoneName("部屋", s, "、");
                        }
                        else if (ZoneCategory.IsBoardTerritoryCategoryName(category))
                        {
                            s = StringConvert.AddOutsideZoneName("盤の管理範囲", s, "、");
                        }
                        else
                        {
                            s = StringConvert.AddOutsideZoneName(category, s, "、");
                        }
                        zoneNames.Add("");
                    }
                }
                else if (value.StartsWith("CustomProperty_") || value.StartsWith("Custom.CustomProperty_"))
                {
                    string key;
                    if (value.StartsWith("Custom."))
                    {
                        // Removing "Custom." (7 characters) leaves the key as "CustomProperty_…",
                        // so both accepted forms check the same ID "Custom.CustomProperty_…" and
                        // read the parameter under the unprefixed key.
                        key = value.Substring(7);
                    }
                    else
                    {
                        key = value;
                    }
                    if (ids == null)
                    {
                        ids = entity.GetPropertyIDs();
                    }
                    if (!ids.Contains("Custom." + key))
                    {
                        continue;
                    }
                    s = entity.GetParameter(key);
                }
                else
                {
                    // Any other key is treated as a property ID. id starts as the key itself and
                    // may be swapped for an alternate ID that the entity actually has.
                    if (ids == null)
                    {
                        ids = entity.GetPropertyIDs();
                    }
                    string id = value;
                    if (!ids.Contains(value))
                    {
                        //
                        // Ⅰ、Ⅱをブランク扱いにする。
                        // Ⅰに対して「負荷容量(W)」があった場合はⅡは「負荷容量(kW)」にする。
                        // Ⅱに対して「負荷容量(kW)」があった場合はⅠは「負荷容量(W)」にする。
                        // Ⅲ、Ⅳをブランク扱いにする。
                        // Ⅲに対して「負荷容量(VA)」があった場合は、Ⅳは「負荷容量(kVA)」にする。
                        // Ⅳに対して「負荷容量(kVA)」があった場合、Ⅲは「負荷容量(VA)」にする。
                        //
                        bool hasPair = false;
                        // For the four load-capacity keys, a present counterpart unit sets
                        // hasPair. That skips the same-name search, and the text is read with the
                        // original id even though the entity lacks it.
                        if (value == "ElAppliances.ElLoadCapacityW")
                        {
                            hasPair = ids.Contains("ElAppliances.ElLoadCapacityKW");
                        }
                        else if (value == "ElAppliances.ElLoadCapacityKW")
                        {
                            hasPair = ids.Contains("ElAppliances.ElLoadCapacityW");
                        }
                        else if (value == "ElAppliances.ElLoadCapacityVA")
                        {
                            hasPair = ids.Contains("ElAppliances.ElLoadCapacityKVA");
                        }
                        else if (value == "ElAppliances.ElLoadCapacityKVA")
                        {
                            hasPair = ids.Contains("ElAppliances.ElLoadCapacityVA");
                        }

                        if (!hasPair)
                        {
                            //
                            // 指定したプロパティがないファイルは場合は、同名で属性が異なるプロパティを探す。
                            // （プロパティ名が同じで分類が異なる場合は内部IDが異なる。プロパティ名にそれらを無視した検索をかける対応。）

                            bool hit = false;

                            // Looks up the property's name and category and scans every ID
                            // registered under that pair. The first one the entity has becomes id,
                            // so the column shows that property instead.
                            PropertyInfo info = Application.PropertyInfos.FindInfo(value);

                            string informalName2 = info.Name;
                            string category2 = info.Category;
                            foreach (string id2 in Application.PropertyInfos.GetIDs(category2, informalName2))
                            {
                                if (ids.Contains(id2))
                                {
                                    //
                                    // 第２候補が見つかったら確定。
                                    //
                                    id = id2;
                                    hit = true;
                                    break;
                                }
                            }

                            // With no counterpart and no same-name alternative, the property does
                            // not apply and no entry is written.
                            if (!hit)
                            {
                                continue;
                            }
                        }
                    }

                    // Reads the text through the possibly substituted id, while the entry is still
                    // stored under the requested key.
                    s = entity.GetPropertyTextForCSVExport(id);

                    // フィルター指定で評価する場合、正しいパラメータで評価しないといけないので、インジケータパラメータを残す。
                    settings.set_String("_ChangeFrom:" + value, id);
                }

                // A null result is stored as "", so every key that reaches this point has an
                // entry, even an empty one.
                if (s != null)
                {
                    settings.set_String(value, s);
                }
                else
                {
                    settings.set_String(value, "");
                }
                // A key is marked hidden when it has a filter and its text fails that filter.
                if (filters != null)
                {
                    MatchingExpression filter = filters[i];
                    if ((filter != null) && !filter.IsMatch(s))
                    {
                        settings.set_Boolean("_Hide:" + value, true);
                    }
                }
                // List-valued keys store the count under "_Multiple:key" and each item under
                // "key:index", with a hide flag per item. For example, partitions "a,b" give count
                // 2, "BlinkPartition:0" = "a" and "BlinkPartition:1" = "b".
                if (multiple)
                {
                    settings.set_Int32("_Multiple:" + value, values.Count);
                    for (int j = 0; j < values.Count; j++)
                    {
                        settings.set_String(value + ":" + j, values[j]);
                        if (filters != null && filters[i] != null && !filters[i].IsMatch(values[j]))
                        {
                            settings.set_Boolean("_Hide:" + value + ":" + j, true);
                        }
                    }
                }
            }
            return settings;
        }

        /// <summary>
        /// Resolves the entity from its external and entity IDs and builds parameters with no
        /// filters, so no "_Hide:" entries are produced. A lookup that yields null returns an empty
        /// provider.
        /// </summary>
        public override SettingsProvider GetEntityTreeParameters(bool settingToExternal, uint externalID, uint entityID, string[] strParamKeys, ElectricCircuitTypeSetting circuitTypeSetting)
        {
            DbEntity entity = database.FindEntity(externalID, entityID);
            return this.GetEntityTreeParameters(settingToExternal, entity, strParamKeys, null, circuitTypeSetting);
        }

        /// <summary>
        /// The main database's settings are loaded first, and external references are then loaded
        /// into the same EntityTreeSettings.
        /// </summary>
        public override void EntityTreeSettingsLoad()
        {
            EntityTreePanel.Settings.Load(database.Settings);
            EntityTreeExternalSettingsLoad();
        }

        /// <summary>
        /// Loads tree settings only from external references flagged IsRebroFile or IsIfcFile that
        /// also have LoadEntityTreeSetting set. Each is tagged with its reference ID and name.
        /// </summary>
        public override void EntityTreeExternalSettingsLoad()
        {
            EntityTreeSettings settings = EntityTreePanel.Settings;
            foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
            {
                if (!item.SettingItem.IsRebroFile && !item.SettingItem.IsIfcFile)
                {
                    continue;
                }

                ExternalReferenceSetting.Item settingItem = item.SettingItem;
                if (!settingItem.LoadEntityTreeSetting)
                {
                    continue;
                }
                string externalName = settingItem.Name;
                uint externalID = settingItem.ID;
                settings.Load(item.Database.Settings, externalID, externalName, (Lookup<string, EntityKey>)null);
            }
        }

        /// <summary>
        /// Calling this leaves the database settings unchanged.
        /// </summary>
        public override void EntityTreeSettingsSave()
        {
            //
            // 外部参照添付図のツリーは保存しない。
            //
        }

        /// <summary>
        /// Maps each route FacilityEntity key to the key of a SingleLine that lists it in
        /// OnLineIDs. The main database is scanned first, then the IsRebroFile and IsIfcFile
        /// references. Assigning through the indexer means a later single line replaces an earlier
        /// one for the same route. Empty panel settings give an empty map.
        /// </summary>
        public override Dictionary<EntityKey, EntityKey> GetDoubleToSingleDictionary()
        {
            Dictionary<EntityKey, EntityKey> dic = new Dictionary<EntityKey, EntityKey>();
            if (EntityTreePanel.IsEmptySettings())
            {
                return dic;
            }
            foreach (DbEntity entity in Database.get_Entities(typeof(SingleLine)))
            {
                SingleLine sline = (SingleLine)entity;
                foreach (uint id in sline.OnLineIDs)
                {
                    DbEntity parent = Database.FindEntity(id);
                    if (parent is ValleLia.Entities.Facility.FacilityEntity f && f.IsRoute())
                    {
                        EntityKey key = new EntityKey(parent.ExternalID, parent.ID);
                        EntityKey value = new EntityKey(sline.ExternalID, sline.ID);
                        dic[key] = value;
                    }
                }
            }
            foreach (ExternalReferenceDatabases.Item item in Database.ExternalReferenceDatabases)
            {
                if (!item.SettingItem.IsRebroFile && !item.SettingItem.IsIfcFile)
                {
                    continue;
                }
                // The external entity collection is walked through a non-generic enumerator, and
                // each element is cast to SingleLine.
                IEnumerator etr = item.Database.get_Entities(typeof(SingleLine)).GetEnumerator();
                while (etr.MoveNext())
                {
                    SingleLine sline = (SingleLine)etr.Current;
                    EntityKey value = new EntityKey(sline.ExternalID, sline.ID);
                    foreach (uint id in sline.OnLineIDs)
                    {
                        // On-line IDs are resolved within the same external database that holds
                        // the single line.
                        DbEntity parent = item.Database.FindEntity(id);
                        if (parent is ValleLia.Entities.Facility.FacilityEntity f && f.IsRoute())
                        {
                            EntityKey key = new EntityKey(parent.ExternalID, parent.ID);
                            dic[key] = value;
                        }
                    }
                }
            }
            return dic;
        }

        /// <summary>
        /// Returns null until the panel is initialized. Otherwise it prunes the clone of IDs that
        /// no longer resolve and returns it.
        /// </summary>
        public override EntityTreeSettings GetOptimizedEntityTreeSettings()
        {
            if (!EntityTreePanel.IsInitialized)
            {
                return null;
            }
            EntityTreeSettings settings = EntityTreePanel.Settings.Clone();

            //
            // 外部参照が存在しないのに設定にIDがある場合は、設定から除外する。
            //
            UInt32Collection exIDs = new UInt32Collection();
            // exIDs collects the IDs of external references that currently have a loaded database.
            foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
            {
                exIDs.Add(item.SettingItem.ID);
            }
            UInt32Collection deleteIds = new UInt32Collection();
            // deleteIds holds the configured reference IDs that have no loaded database.
            foreach (ExternalReferenceSetting.Item item in ExternalReferenceSetting)
            {
                if (!exIDs.Contains(item.ID))
                {
                    deleteIds.Add(item.ID);
                }
            }

            for (int k = 0; k < settings.Count; k++)
            {
                foreach (EntityTreeItem item in settings.get_ValueList(k).List)
                {
                    // The keys are copied to an array first because item.IDs is modified inside
                    // the loop, and removing entries while enumerating its Keys would throw.
                    uint[] keys = new uint[item.IDs.Count];
                    item.IDs.Keys.CopyTo(keys, 0);
                    for (int i = 0; i < keys.Length; i++)
                    {
                        //
                        // skip
                        //
                        uint externalID = keys[i];
                        // External ID 0 is the main document and is always checked. IDs in
                        // deleteIds are left as they are. Any other ID with no loaded reference is
                        // dropped outright.
                        if (externalID != 0 && deleteIds.Contains(externalID))
                        {
                            continue;
                        }
                        else
                        {
                            if (externalID != 0 && !exIDs.Contains(externalID))
                            {
                                item.IDs.Remove(externalID);
                                continue;
                            }
                        }
                        List<uint> entityIds = item.IDs[externalID];
                        // The entity IDs are copied to an array so that missing ones can be
                        // removed from the live list during the loop. A list left empty removes
                        // its whole external ID.
                        uint[] entityIdList = entityIds.ToArray();
                        for (int j = 0; j < entityIdList.Length; j++)
                        {
                            uint entityID = entityIdList[j];
                            if (!ContainsEntity(externalID, entityID))
                            {
                                entityIds.Remove(entityID);
                            }

                        }
                        if (entityIds.Count == 0)
                        {
                            item.IDs.Remove(externalID);
                        }
                    }
                }
            }
            // Only when the panel is shown and the selected setting belongs to the main document
            // (ExternalID 0) are all current panel paths passed to RemoveFolderColors.
            if (EntityTreePanel.IsShow)
            {
                EntityTreeSetting setting = settings.GetSelectSettingList();
                if (setting != null && setting.ExternalID == 0)
                {
                    var paths = EntityTreePanel.GetAllPaths();
                    setting.RemoveFolderColors(paths);
                }
            }
            return settings;
        }

        public override bool ContainsEntity(uint externalID, uint entityID)
        {
            return Database.ContainsEntity(externalID, entityID);
        }

        /// <summary>
        /// Returns false when no entity matches the key; otherwise it returns the entity's own
        /// GetParameter result, with value filled through ref.
        /// </summary>
        public override bool TryGetParameterFromEntity(EntityKey entityKey, string parameterName, ref string value)
        {
            DbEntity entity = database.FindEntity(entityKey);
            if (entity == null)
            {
                return false;
            }
            return entity.GetParameter(parameterName, ref value);
        }

        /// <summary>
        /// boundignBox is written only when the entity is found, so a false result leaves it
        /// unchanged.
        /// </summary>
        public override bool TryGetBoundingBoxFromEntity(EntityKey entityKey, ref Box boundignBox)
        {
            DbEntity entity = database.FindEntity(entityKey);
            if (entity == null)
            {
                return false;
            }
            boundignBox = entity.GetBoundingBox();
            return true;
        }

        /// <summary>
        /// Returns 0 when the key finds no entity or the entity is not a FacilityEntity.
        /// </summary>
        public override uint TryGetContainerID(EntityKey entityKey)
        {
            DbEntity entity = database.FindEntity(entityKey);
            if (!(entity is ValleLia.Entities.Facility.FacilityEntity f))
            {
                return 0;
            }
            return f.ContainerID;
        }

        /// <summary>
        /// Returns false, leaving the flag untouched, when the entity is not a FacilityEntity or
        /// has no Purpose.
        /// </summary>
        public override bool TryGetPurposeIsFlowReverse(EntityKey entityKey, ref bool purposeIsFlowReverse)
        {
            DbEntity entity = database.FindEntity(entityKey);
            if (!(entity is ValleLia.Entities.Facility.FacilityEntity f))
            {
                return false;
            }
            Purpose purpose = f.GetPurpose();
            if (purpose == null)
            {
                return false;
            }
            purposeIsFlowReverse = purpose.IsFlowReverse();
            return true;
        }

        /// <summary>
        /// A null argument skips replacing the stored setting, but the current setting is still
        /// saved to the settings and the database is still marked dirty.
        /// </summary>
        public override void SaveCheckModeSettings(CheckModeSetting checkModeSetting)
        {
            if (checkModeSetting != null)
            {
                database.CheckModeSetting.SetCheckModeSetting(checkModeSetting);
            }
            ValleLia.Databases.Database db = database;
            database.CheckModeSetting.Save(db.Settings);
            database.SetDirty(true, false);
        }

        /// <summary>
        /// Does nothing outside check mode. Otherwise it marks entities for redraw, then updates
        /// and redraws shading, in that order.
        /// </summary>
        public override void UpdateDrawEntityForCheckModeSettings()
        {
            if (!Database.CheckMode)
            {
                return;
            }
            SetUpdateDrawEntity();
            UpdateShadingEntity();
            RedrawShading();
        }

        /// <summary>
        /// Updates the panel incrementally. A panel that needs a full update is rebuilt and nothing
        /// else runs, and empty settings or no selected setting mean no work. Deleted IDs leave the
        /// route-to-single-line map before updated single lines add their routes back.
        /// </summary>
        public override void UpdateEntityTreePanel(UInt32Collection updateIds, UInt32Collection deleteIds, EntityKeys relatedEntityKeys)
        {
            if (EntityTreePanel.RequireUpdate)
            {   //
                //  settingが前回と同じ可能性があるが、ここでは解析しない
                //
                EntityTreePanel.UpdatePanel();
                return;
            }
            if (EntityTreePanel.IsEmptySettings())
            {
                return;
            }

            EntityTreeSetting setting = EntityTreePanel.Settings.GetSelectSettingList();
            if (setting == null)
            {
                return;
            }
            UInt32Collection addIdsTmp = new UInt32Collection();
            UInt32Collection updateIdsTmp = new UInt32Collection();
            EntityKeys releatedEntityKeysTmp = new EntityKeys();
            // These entity-type IDs are passed to IsEntityTreeTargetEntity when deciding whether
            // each updated or related entity belongs in the tree.
            StringCollection ids = Application.EntityInfos.GetIDsOfNotCoveredEntityTreeKey();
            EntityTreePanel.RemoveDoubleToSingleLineDic(deleteIds);
            foreach (uint updateID in updateIds)
            {
                DbEntity entity = database.FindEntity(updateID);
                if (entity == null)
                {
                    continue;
                }
                // The exact-type comparison matches only SingleLine itself, not subclasses. Such
                // entities update the route map and go into neither the add list nor the update
                // list.
                if (typeof(SingleLine) == entity.GetType())
                {
                    SingleLine sline = (SingleLine)entity;
                    foreach (uint onlineID in sline.OnLineIDs)
                    {
                        DbEntity e = database.FindEntity(onlineID);
                        if (e is ValleLia.Entities.Facility.FacilityEntity f && f.IsRoute())
                        {
                            EntityTreePanel.AddDoubleToSingleLineDic(e.ID, sline.ID);
                        }
                    }
                }
                else if (IsEntityTreeTargetEntity(entity, setting, ids))
                {
                    addIdsTmp.Add(updateID);
                }
                else
                {
                    updateIdsTmp.Add(updateID);
                }
            }
            // Related keys are kept only when the entity still exists and qualifies as a tree
            // target.
            foreach (EntityKey releatedEntityKey in relatedEntityKeys)
            {
                DbEntity entity = database.FindEntity(releatedEntityKey.ExternalID, releatedEntityKey.EntityID);
                if (entity != null && IsEntityTreeTargetEntity(entity, setting, ids))
                {
                    releatedEntityKeysTmp.Add(releatedEntityKey);
                }
            }
            EntityTreePanel.UpdatePanel(addIdsTmp, deleteIds, updateIdsTmp, releatedEntityKeysTmp);
        }

        public override void UpdateEntityTreePanel()
        {
            EntityTreePanel.UpdatePanel();
        }

        /// <summary>
        /// A positive externalID clones that reference's zone setting. The loop does not break, so
        /// the last match wins, and with no match a fresh ZoneSetting is returned. Otherwise the
        /// main setting is cloned, and when isExternal is set every reference's setting is merged
        /// into it with Marge(…, false).
        /// </summary>
        public override ZoneSetting GetZoneSetting(bool isExternal, uint externalID)
        {
            ZoneSetting setting = new ZoneSetting();
            if (externalID > 0)
            {
                foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
                {
                    if (externalID == item.SettingItem.ID)
                    {
                        setting = item.Database.ZoneSetting.Clone();
                    }
                }
                return setting;
            }

            setting = database.ZoneSetting.Clone();
            if (isExternal)
            {
                foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
                {
                    setting.Marge(item.Database.ZoneSetting, false);
                }
            }
            return setting;
        }

        /// <summary>
        /// Works like GetZoneSetting but stops at the first matching reference, and for isExternal
        /// appends every reference's custom properties with AddRange instead of merging.
        /// </summary>
        public override CustomPropertySettings GetCustomPropertySettings(bool isExternal, uint externalID)
        {
            CustomPropertySettings settings = new CustomPropertySettings();
            if (externalID > 0)
            {
                foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
                {
                    if (externalID == item.SettingItem.ID)
                    {
                        settings = item.Database.CustomPropertySettings.Clone();
                        break;
                    }
                }
                return settings;
            }

            settings = database.CustomPropertySettings.Clone();
            if (isExternal)
            {
                foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
                {
                    settings.AddRange(item.Database.CustomPropertySettings);
                }
            }
            return settings;
        }
    }
}
