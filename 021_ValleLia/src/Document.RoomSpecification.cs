/*
 * Builds and queries room specification data for this document. Three caches are rebuilt together
 * by UpdateRoomSpecificationCache from the zones and entities of the main database and of every
 * external reference database. The first maps floor and room pairs to zone keys, the second maps
 * room pairs to equipment keys, and the third maps equipment key strings to equipment keys.
 * roomSpecificationCacheInvalid marks the caches stale, and the two equipment lookup methods
 * rebuild them before reading. Most other methods pick the RoomSpecification entity of the local
 * database (externalId 0) or of a found external reference, then read or write its settings,
 * imported property data and aggregate data. GC.KeepAlive(this) keeps this Document reachable
 * until each method is about to return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Tools;

using ValleLia.Commands;
using Zone = ValleLia.Drawing.Zone;
using ZoneCategory = ValleLia.Drawing.ZoneCategory;

namespace ValleLia
{
    public partial class Document : ValleLia.Databases.Document
    {
        /// <summary>
        /// Returns, for each cached floor and room pair, the equipment key strings of the equipment
        /// recorded in that room. The cache is rebuilt first when flagged invalid. Keys that no
        /// longer resolve to an Entity and entities whose key string is null or empty are skipped.
        /// This method passes true to GetRoomSpecificationEquipmentKey, the same flag used when the
        /// keyed equipment cache is filled, while the single-room method below passes false.
        /// </summary>
        public override Lookup<FloorAndRoomKeyPair, string> GetRoomSpecificationPartsCodesEachRoom()
        {
            if (roomSpecificationCacheInvalid)
            {
                UpdateRoomSpecificationCache();
            }

            string keyValue;

            Entity entity;

            Lookup<FloorAndRoomKeyPair, string> result = new Lookup<FloorAndRoomKeyPair, string>();

            // Each group holds the entity keys that the cache assigned to one floor and room pair,
            // from the main or an external database.
            foreach (LookupGroup<FloorAndRoomKeyPair, EntityKey> group in roomSpecificationRoomEquipmentsCache)
            {
                foreach (EntityKey entityKey in group)
                {
                    entity = Database.FindEntity(entityKey) as Entity;
                    if (entity == null)
                    {
                        continue;
                    }
                    keyValue = GetRoomSpecificationEquipmentKey(entity, true);
                    if (!string.IsNullOrEmpty(keyValue))
                    {
                        // TryAddUnique is used here, whereas the single-room method uses Add, so a
                        // room with several items sharing one code goes through TryAddUnique for
                        // each repeat.
                        result.TryAddUnique(group.Key, keyValue);
                    }
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Groups the entity keys of one room's equipment by their equipment key string. If the
        /// pair is not in the cache, the result is an empty lookup, not null.
        /// </summary>
        public override Lookup<string, EntityKey> GetRoomSpecificationPartsEntityKeyInSpecifiedRoom(FloorAndRoomKeyPair keyPair)
        {
            if (roomSpecificationCacheInvalid)
            {
                UpdateRoomSpecificationCache();
            }
            Lookup<string, EntityKey> result = new Lookup<string, EntityKey>();

            LookupGroup<FloorAndRoomKeyPair, EntityKey> group = null;
            if (roomSpecificationRoomEquipmentsCache.TryGetValues(keyPair, out group))
            {
                foreach (EntityKey entityKey in group)
                {
                    Entity entity = Database.FindEntity(entityKey) as Entity;
                    if (entity == null)
                    {
                        continue;
                    }
                    string keyValue = GetRoomSpecificationEquipmentKey(entity, false);
                    if (!string.IsNullOrEmpty(keyValue))
                    {
                        // Several entities can share one key string, so three items with the same
                        // code end up as one group holding three entity keys.
                        result.Add(keyValue, entityKey);
                    }
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// MarshalAs U1 marshals the bool return as a single byte for unmanaged callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool UpdateRoomSpecification(uint[] addEntityIDs, uint[] removeEntityIDs, uint[] backupEntityIDs)
        {
            if (!ContainsRoomSpecificationTarget(addEntityIDs, removeEntityIDs, backupEntityIDs))
            {
                return false;
            }

            return UpdateRoomSpecification();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool UpdateRoomSpecification()
        {
            // With no settings the caches are cleared, which also leaves them flagged invalid, so
            // the next equipment query rebuilds them lazily.
            if (RoomSpecificationSettings.Count >= 1)
            {
                UpdateRoomSpecificationCache();
            }
            else
            {
                ClearRoomSpecificationCache();
            }

            // The cache step above has already run, even when this lookup finds no entity and the
            // method returns false.
            RoomSpecification roomSpecification = database.FindEntity(typeof(RoomSpecification)) as RoomSpecification;
            if (roomSpecification == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Gets one aggregate entry per setting, keyed by Classification. The loop index is
            // passed to GetFloorAndRoomKeyList and GetPartsCodes, so the entity's per-index lists
            // are read in the same order as RoomSpecificationSettings.
            RoomSpecificationAggregateData aggregateData = new RoomSpecificationAggregateData();
            for (int index = 0; index < RoomSpecificationSettings.Count; index++)
            {
                RoomSpecificationSetting setting = RoomSpecificationSettings[index];

                // With AutoCollectEquipment set, only the room list is passed. Otherwise the parts
                // codes stored at the same index are passed as well.
                if (setting.AutoCollectEquipment)
                {
                    aggregateData.Add(setting.Classification, CreateRoomSpecificationAggregateValues(setting, roomSpecification.GetFloorAndRoomKeyList(index)));
                }
                else
                {
                    aggregateData.Add(setting.Classification, CreateRoomSpecificationAggregateValues(setting, roomSpecification.GetFloorAndRoomKeyList(index), roomSpecification.GetPartsCodes(index)));
                }
            }

            // The whole aggregate data object is replaced, so classifications that no longer have
            // a setting do not survive an update.
            roomSpecification.SetRoomSpecificationAggregateData(aggregateData);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Reloads imported property data for each setting that has a ReferenceFileName. Settings
        /// without one keep their existing data and room key list. An Excel reference is read with
        /// LoadFromExcel, and any other type is read through RoomSpecificationFromBLoop and copied
        /// in. The room key list stored for the setting's index is the set of keys the loaded
        /// properties contain. The method returns false only when no RoomSpecification entity
        /// exists.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool UpdateRoomSpecificationExcelReference()
        {
            RoomSpecificationSetting setting;

            RoomSpecification roomSpecification = database.FindEntity(typeof(RoomSpecification)) as RoomSpecification;
            if (roomSpecification == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            RoomSpecificationData roomSpecificationData = roomSpecification.GetRoomSpecificationData();
            for (int index = 0; index < RoomSpecificationSettings.Count; index++)
            {
                setting = RoomSpecificationSettings[index];
                if (!string.IsNullOrEmpty(setting.ReferenceFileName))
                {
                    // The existing properties for the classification are reused when present.
                    // Otherwise a new object is created and registered before loading.
                    RoomSpecificationData.RoomSpecificationProperties roomSpecificationProperties = roomSpecificationData[setting.Classification];
                    if (roomSpecificationProperties == null)
                    {
                        roomSpecificationProperties = new RoomSpecificationData.RoomSpecificationProperties();
                        roomSpecificationData.Add(setting.Classification, roomSpecificationProperties);
                    }

                    // The list is created outside the try, so the SetFloorAndRoomKeyList call
                    // after the catch still runs when loading throws. If the load itself throws,
                    // that list is still empty.
                    List<FloorAndRoomKeyPair> floorAndRoomKeyList = new List<FloorAndRoomKeyPair>();
                    try
                    {
                        if (setting.GetReferenceFileType() == RoomSpecificationSetting.ReferenceFileType.Excel)
                        {
                            roomSpecificationProperties.LoadFromExcel(setting.GetFullExcelPath(this));
                        }
                        else
                        {
                            var ps = Commands.Drawing.RoomSpecificationFromBLoop.GetRoomSpecificationPropertiesFromBLoop(setting.GetFullExcelPath(this));
                            roomSpecificationProperties.Copy(ps);
                        }

                        foreach (FloorAndRoomKeyPair keyPair in roomSpecificationProperties.Keys)
                        {
                            floorAndRoomKeyList.Add(keyPair);
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception drops the classification's whole entry instead of keeping
                        // partly loaded data. The loop continues with the next setting, and the
                        // method still returns true.
                        roomSpecificationData.Remove(setting.Classification);
                    }

                    // Stored at the setting's own index, which is the index
                    // CreateRoomSpecificationValueList later uses to fetch this list.
                    roomSpecification.SetFloorAndRoomKeyList(index, floorAndRoomKeyList);
                }
            }

            // Written back once, after every setting has been processed.
            roomSpecification.SetRoomSpecificationData(roomSpecificationData);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Uses the same target filter as the UpdateRoomSpecification overload, but only rebuilds
        /// the caches and reports nothing.
        /// </summary>
        public override void UpdateRoomSpecificationCache(uint[] addEntityIDs, uint[] removeEntityIDs, uint[] backupEntityIDs)
        {
            if (ContainsRoomSpecificationTarget(addEntityIDs, removeEntityIDs, backupEntityIDs))
            {
                UpdateRoomSpecificationCache();
            }
        }

        /// <summary>
        /// Clearing first sets the invalid flag, and the flag is reset only at the end. If a scan
        /// throws partway through, the caches stay flagged invalid and the next equipment query
        /// rebuilds them.
        /// </summary>
        public override void UpdateRoomSpecificationCache()
        {
            ClearRoomSpecificationCache();

            ZoneCategory zoneCategory = Database.Zones.GetRoomCategory();
            if (zoneCategory != null)
            {
                foreach (Zone zone in zoneCategory)
                {
                    // The zone's ExternalID and ID form the key, the same form used for external
                    // zones further down, so zones with the same floor and name from different
                    // databases keep distinct keys.
                    EntityKey entityKey = new EntityKey(zone.ExternalID, zone.ID);
                    roomSpecificationRoomsCache.Add(new FloorAndRoomKeyPair(zone.BaseFloorName, zone.ZoneName), entityKey);
                }
            }

            // Every entity of the main database is checked, and only those accepted by
            // IsRoomSpecificationEquipment are cached.
            foreach (Entity entity in Database.get_Entities(typeof(Entity)))
            {
                if (!IsRoomSpecificationEquipment(entity))
                {
                    continue;
                }

                // The room cache and the keyed cache are filled independently. Equipment with no
                // room key can still be added under its key string, and the reverse also holds.
                FloorAndRoomKeyPair roomKeyPair = GetRoomSpecificationRoomKey(entity);
                if (roomKeyPair != null)
                {
                    EntityKey entityKey = entity.EntityKey;
                    roomSpecificationRoomEquipmentsCache.Add(roomKeyPair, entityKey);
                }

                string keyValue = GetRoomSpecificationEquipmentKey(entity, true);
                if(!string.IsNullOrEmpty(keyValue))
                {
                    EntityKey entityKey = entity.EntityKey;
                    roomSpecificationKeyedEquipmentsCache.Add(keyValue, entityKey);
                }
            }

            // External reference databases are scanned the same way into the same three caches,
            // and their entries are told apart only by their EntityKey. Every item is scanned here
            // whether or not LoadRoomSpecificationSetting is set. That setting only filters the
            // classification list built by GetAllRoomSpecificationClassificationsWithExternal.
            foreach (ExternalReferenceDatabases.Item item in Database.ExternalReferenceDatabases)
            {
                zoneCategory = item.Database.Zones.GetRoomCategory();
                if (zoneCategory != null)
                {
                    foreach (Zone zone in zoneCategory)
                    {
                        EntityKey entityKey = new EntityKey(zone.ExternalID, zone.ID);
                        roomSpecificationRoomsCache.Add(new FloorAndRoomKeyPair(zone.BaseFloorName, zone.ZoneName), entityKey);
                    }
                }

                foreach (Entity entity in item.Database.get_Entities(typeof(Entity)))
                {
                    if (!IsRoomSpecificationEquipment(entity))
                    {
                        continue;
                    }

                    FloorAndRoomKeyPair roomKeyPair = GetRoomSpecificationRoomKey(entity);
                    if (roomKeyPair != null)
                    {
                        EntityKey entityKey = entity.EntityKey;
                        roomSpecificationRoomEquipmentsCache.Add(roomKeyPair, entityKey);
                    }
                    string keyValue = GetRoomSpecificationEquipmentKey(entity, true);
                    if (!string.IsNullOrEmpty(keyValue))
                    {
                        EntityKey entityKey = entity.EntityKey;
                        roomSpecificationKeyedEquipmentsCache.Add(keyValue, entityKey);
                    }
                }
            }

            roomSpecificationCacheInvalid = false;
        }

        /// <summary>
        /// Flags the caches invalid before emptying them, so any equipment query that follows
        /// rebuilds them.
        /// </summary>
        public override void ClearRoomSpecificationCache()
        {
            roomSpecificationCacheInvalid = true;

            roomSpecificationRoomsCache.Clear();
            roomSpecificationRoomEquipmentsCache.Clear();
            roomSpecificationKeyedEquipmentsCache.Clear();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the classification list for the panel, starting with every local setting, which
        /// carries external id 0 and its setting index. Then come the settings of each external
        /// reference with LoadRoomSpecificationSetting set, which carry the item's ID. That
        /// external id and index pair is what CreateRoomSpecificationValueList and
        /// GetRoomSpecificationSettingWithExternal accept.
        /// </summary>
        public override RoomSpecificationPanel.ClassificationData[] GetAllRoomSpecificationClassificationsWithExternal()
        {
            List<RoomSpecificationPanel.ClassificationData> result = new List<RoomSpecificationPanel.ClassificationData>();

            for (int specificationSettingIndex = 0; specificationSettingIndex < Database.RoomSpecificationSettings.Count; ++specificationSettingIndex)
            {
                var rs = Database.RoomSpecificationSettings[specificationSettingIndex];

                string kindsName = rs.Classification;
                if(!string.IsNullOrEmpty(rs.ReferenceFileName))
                {
                    // A local classification "A" with reference file "D:\work\spec.xlsx" is shown
                    // as "A【spec.xlsx】". Without a reference file, it is shown as plain "A".
                    kindsName = string.Format("{0}【{1}】", rs.Classification, Path.GetFileName(rs.ReferenceFileName));
                }
                result.Add(new RoomSpecificationPanel.ClassificationData(kindsName, 0, specificationSettingIndex));
            }

            foreach (ValleLia.Databases.ExternalReferenceDatabases.Item item in Database.ExternalReferenceDatabases)
            {
                if (!item.SettingItem.LoadRoomSpecificationSetting)
                {
                    continue;
                }

                for (int specificationSettingIndex = 0; specificationSettingIndex < item.Database.RoomSpecificationSettings.Count; ++specificationSettingIndex)
                {
                    var rs = item.Database.RoomSpecificationSettings[specificationSettingIndex];

                    string externalName = item.SettingItem.Name;

                    // External entries are always tagged with the item's name, whether or not they
                    // have a reference file.
                    string kindsName = string.Format("{0}【{1}】", rs.Classification, externalName);
                    result.Add(new RoomSpecificationPanel.ClassificationData(kindsName, item.SettingItem.ID, specificationSettingIndex));
                }
            }
            RoomSpecificationPanel.ClassificationData[] v = result.ToArray();
            GC.KeepAlive(this);
            return v;
        }

        /// <summary>
        /// Acts only on the local database's RoomSpecification. It returns false when none exists,
        /// and otherwise returns whatever SetParameter reports.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetRoomSpecificationProperty(string name, string value)
        {
            RoomSpecification roomSpecification = database.FindEntity(typeof(RoomSpecification)) as RoomSpecification;
            if (roomSpecification == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            bool result = roomSpecification.SetParameter(name, value);

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// An externalId of 0 selects the local settings. Otherwise the external reference item
        /// with that ID is used. An unknown item or an index outside 0 to Count minus 1 gives null.
        /// </summary>
        public override RoomSpecificationSetting GetRoomSpecificationSettingWithExternal(uint externalId, int classificationIndex)
        {
            if (externalId == 0)
            {
                if (classificationIndex >= 0 && classificationIndex < this.RoomSpecificationSettings.Count)
                {
                    var v0 = this.RoomSpecificationSettings[classificationIndex];
                    GC.KeepAlive(this);
                    return v0;
                }
                else
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
            else
            {
                ExternalReferenceDatabases.Item item = this.Database.ExternalReferenceDatabases.Find(externalId);
                if (item == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                else
                {
                    if (classificationIndex >= 0 && classificationIndex < item.Database.RoomSpecificationSettings.Count)
                    {
                        var v1 = item.Database.RoomSpecificationSettings[classificationIndex];
                        GC.KeepAlive(this);
                        return v1;
                    }
                    else
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// For the local database, a missing classification entry is created and stored in the
        /// dictionary, so the returned object is the stored one and later edits to it persist. For
        /// an external database, a missing entry yields a new object that is not stored, and an
        /// unknown external id yields null.
        /// </summary>
        public override RoomSpecificationDataGridViewSetting GetRoomSpecificationDataGridViewSettingWithExternal(uint externalId, string classification)
        {
            if (externalId == 0)
            {
                if (!Database.RoomSpecificationDataGridViewSettings.ContainsKey(classification))
                {
                    Database.RoomSpecificationDataGridViewSettings[classification] = new RoomSpecificationDataGridViewSetting();
                }
                var v0 = Database.RoomSpecificationDataGridViewSettings[classification];
                GC.KeepAlive(this);
                return v0;
            }
            else
            {
                ExternalReferenceDatabases.Item item = Database.ExternalReferenceDatabases.Find(externalId);
                if (item == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                if (!item.Database.RoomSpecificationDataGridViewSettings.ContainsKey(classification))
                {
                    GC.KeepAlive(this);
                    return new RoomSpecificationDataGridViewSetting();
                }
                var v1 = item.Database.RoomSpecificationDataGridViewSettings[classification];
                GC.KeepAlive(this);
                return v1;
            }
        }

        /// <summary>
        /// Builds one row per floor and room key stored at the setting index. Each row joins the
        /// imported property data for the setting's classification with that room's aggregate
        /// values. It returns null when the index is out of range, the external item is unknown, or
        /// the entity, key list or property data is missing. Rows are still added when the per-room
        /// lookups find nothing.
        /// </summary>
        public override FloorAndRoomValueList CreateRoomSpecificationValueList(uint externalId, int roomSpecificationSettingsIndex)
        {
            RoomSpecificationAggregateValues roomSpecificationAggregateValues = null;
            RoomSpecificationAggregateRoomValues roomSpecificationAggregateRoomValues = null;
            RoomSpecification roomSpecification = null;
            RoomSpecificationSetting roomSpecificationSetting = null;
            if (externalId == 0)
            {
                if (roomSpecificationSettingsIndex >= 0 && roomSpecificationSettingsIndex < RoomSpecificationSettings.Count)
                {
                    roomSpecification = this.database.FindEntity(typeof(RoomSpecification)) as RoomSpecification;
                    roomSpecificationSetting = RoomSpecificationSettings[roomSpecificationSettingsIndex];
                }
                else
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
            else
            {
                ExternalReferenceDatabases.Item item = Database.ExternalReferenceDatabases.Find(externalId);
                if (item == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                if (roomSpecificationSettingsIndex >= 0 && roomSpecificationSettingsIndex < item.Database.RoomSpecificationSettings.Count)
                {
                    roomSpecification = item.Database.FindEntity(typeof(RoomSpecification)) as RoomSpecification;
                    roomSpecificationSetting = item.Database.RoomSpecificationSettings[roomSpecificationSettingsIndex];
                }
                else
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
            if (roomSpecification == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            // The key list is fetched with the same index as the setting, which relies on the
            // entity's per-index lists staying aligned with RoomSpecificationSettings.
            List<FloorAndRoomKeyPair> floorAndRoomKeyList = roomSpecification.GetFloorAndRoomKeyList(roomSpecificationSettingsIndex);
            if (floorAndRoomKeyList == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            RoomSpecificationData roomSpecificationData = roomSpecification.GetRoomSpecificationData();
            if (roomSpecificationData == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            RoomSpecificationAggregateData roomSpecificationAggregateData = roomSpecification.GetRoomSpecificationAggregateData();
            roomSpecificationAggregateValues = null;
            if (roomSpecificationAggregateData != null)
            {
                // When no aggregate exists for the classification,
                // roomSpecificationAggregateValues stays null and every row gets null aggregate
                // values.
                roomSpecificationAggregateData.TryGetValues(roomSpecificationSetting.Classification, out roomSpecificationAggregateValues);
            }

            FloorAndRoomValueList floorAndRoomValueList = new FloorAndRoomValueList();
            foreach (FloorAndRoomKeyPair floorAndRoomKeyPair in floorAndRoomKeyList)
            {
                RoomSpecificationData.PropertyData propertyData = null;
                string room = floorAndRoomKeyPair.Room;
                var floor = floorAndRoomKeyPair.Floor;
                roomSpecificationData.TryGetPropertyData(roomSpecificationSetting.Classification, floor, room, out propertyData);
                // Resetting on each pass stops a previous room's aggregate values from being
                // reused when roomSpecificationAggregateValues is null.
                roomSpecificationAggregateRoomValues = null;
                if (roomSpecificationAggregateValues != null)
                {
                    roomSpecificationAggregateValues.TryGetRoomValues(floorAndRoomKeyPair.Floor, floorAndRoomKeyPair.Room, out roomSpecificationAggregateRoomValues);
                }

                floorAndRoomValueList.Add(new FloorAndRoomValue(floorAndRoomKeyPair, propertyData, roomSpecificationAggregateRoomValues, roomSpecificationSetting));
            }
            GC.KeepAlive(this);
            return floorAndRoomValueList;
        }

        /// <summary>
        /// Uses the panel's current selection. It returns null when there is no panel or the
        /// selected index is outside 0 to Length minus 1; for example, index 2 with two
        /// classifications gives null.
        /// </summary>
        public override FloorAndRoomValueList CreateRoomSpecificationValueList()
        {
            if (RoomSpecificationPanel == null)
            {
                return null;
            }

            if (RoomSpecificationPanel.ClassificationSelectedIndex >= 0)
            {
                int value = RoomSpecificationPanel.Classifications.Length;
                if (RoomSpecificationPanel.ClassificationSelectedIndex < value)
                {
                    var classification = RoomSpecificationPanel.Classifications[RoomSpecificationPanel.ClassificationSelectedIndex];
                    GC.KeepAlive(this);
                    return CreateRoomSpecificationValueList(classification.ExternalId, classification.RoomSpecificationSettingsIndex);
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Reads the raw value from the local or the matching external RoomSpecification, and
        /// returns null when either is missing. A non-empty value gets a unit appended, while an
        /// empty string is returned unchanged.
        /// </summary>
        public override string GetRoomSpecificationValue(RoomSpecificationValueKey valueKey)
        {
            if (valueKey == null)
            {
                return null;
            }

            RoomSpecification roomSpecification = null;
            if (valueKey.ExternalId == 0)
            {
                roomSpecification = this.database.FindEntity(typeof(RoomSpecification)) as RoomSpecification;
            }
            else
            {
                ExternalReferenceDatabases.Item item = Database.ExternalReferenceDatabases.Find(valueKey.ExternalId);
                if (item != null)
                {
                    roomSpecification = item.Database.FindEntity(typeof(RoomSpecification)) as RoomSpecification;
                }
            }

            if (roomSpecification == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            string result = roomSpecification.GetRoomSpecificationValue(valueKey);
            if (result == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            if (result.Length > 0)
            {
                if (valueKey.AutoUnit)
                {
                    // The pattern matches a parenthesised or bracketed suffix at the very end of
                    // the title. Group 2 holds the text in parentheses and group 3 the text in
                    // brackets. This pattern always yields four groups on success.
                    Regex regex = new Regex(@"(\(([^\)]*)\)|\[([^\]]*)\])$");
                    Match match = regex.Match(valueKey.Title);
                    if (match.Success && match.Groups.Count == 4)
                    {
                        string unit;
                        // For the title "Area(m2)", group 2 is "m2", so "12" becomes "12m2". For
                        // "Height[mm]", group 2 is empty and group 3 gives "mm". For "Size()",
                        // both groups are empty and nothing is appended, and a title without such
                        // a suffix does not match.
                        if (string.IsNullOrEmpty(match.Groups[2].Value))
                        {
                            unit = match.Groups[3].Value;
                        }
                        else
                        {
                            unit = match.Groups[2].Value;
                        }
                        result = result + unit;
                    }
                }
                else
                {
                    // A null ManualUnit leaves the value unchanged, since string concatenation
                    // treats null as empty.
                    result = result + valueKey.ManualUnit;
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Returns the aggregated equipment count for one classification, floor and room in the
        /// local or external RoomSpecification. It returns 0 when the entity, the aggregate data or
        /// the entry is missing, so a real zero count and a missing entry cannot be told apart.
        /// </summary>
        public override int GetRoomSpecificationEquipmentCount(uint externalID, string classification, string floor, string room)
        {
            RoomSpecification roomSpecification = null;
            if (externalID == 0)
            {
                roomSpecification = database.FindEntity(typeof(RoomSpecification)) as RoomSpecification;
            }
            else
            {
                ExternalReferenceDatabases.Item item = Database.ExternalReferenceDatabases.Find(externalID);
                if (item != null)
                {
                    roomSpecification = item.Database.FindEntity(typeof(RoomSpecification)) as RoomSpecification;
                }
            }
            if (roomSpecification == null)
            {
                GC.KeepAlive(this);
                return 0;
            }

            RoomSpecificationAggregateData roomSpecificationAggregateData = roomSpecification.GetRoomSpecificationAggregateData();
            if (roomSpecificationAggregateData == null)
            {
                GC.KeepAlive(this);
                return 0;
            }
            int result;
            if (roomSpecificationAggregateData.TryGetEquipmentCount(classification, floor, room, out result))
            {
                GC.KeepAlive(this);
                return result;
            }
            return 0;
        }

        public override List<Zone> GetRoomList([MarshalAs(UnmanagedType.U1)] bool isContainExternal)
        {
            // The fixed "___ROOM___" string is passed to GetZoneList as is, and isContainExternal
            // is forwarded unchanged.
            List<Zone> result = database.GetZoneList("___ROOM___", isContainExternal);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// An external key selects the matching reference database. If no item has that ExternalID,
        /// targetDatabase stays the local database and the EntityID is looked up there. It returns
        /// null when there is no room category or no zone with that ID.
        /// </summary>
        public override Zone FindRoom(EntityKey key)
        {
            Database targetDatabase = this.database;
            if (key.IsExternal)
            {
                ExternalReferenceDatabases.Item item = Database.ExternalReferenceDatabases.Find(key.ExternalID);
                if (item != null)
                {
                    targetDatabase = item.Database;
                }
            }

            if (targetDatabase == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            ZoneCategory zoneCategory = targetDatabase.Zones.GetRoomCategory();
            if (zoneCategory == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            int index = zoneCategory.IndexOf(key.EntityID);
            if (index < 0)
            {
                GC.KeepAlive(this);
                return null;
            }

            Zone result = zoneCategory[index];
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Collects the Chart entities that have a workbook and a non-null ElBoardLink in their
        /// Excel data link setting. It then hands them all to propertyCommand.RebuildDataLinkCharts
        /// in a single call, with true as the second argument.
        /// </summary>
        public void UpdateDataLinkCharts()
        {
            List<Chart> targets = new List<Chart>();
            foreach (Entity entity in this.database.FindEntities(typeof(Chart)))
            {
                Chart chart = entity as Chart;
                if (!chart.HaveWorkBook())
                {
                    continue;
                }
                if (chart.ChartForm.DataLinkSetting.ExcelSetting.ElBoardLink == null)
                {
                    continue;
                }
                targets.Add(chart);
            }
            propertyCommand.RebuildDataLinkCharts(targets, true);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reinitialises the marker panel only when the changed IDs include the local
        /// MarkerManagement entity's ID. It does nothing when no such entity exists.
        /// </summary>
        public override void UpdateMarkerPanel(UInt32Collection ids)
        {
            MarkerManagement markerManagement;

            markerManagement = database.FindEntity(typeof(MarkerManagement)) as MarkerManagement;
            if (markerManagement == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if(ids.Contains(markerManagement.ID))
            {
                MarkerPanel.Initialize();
            }
            GC.KeepAlive(this);
        }
    }
}
