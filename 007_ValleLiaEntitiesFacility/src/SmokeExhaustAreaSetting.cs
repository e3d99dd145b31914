/*
 * Keeps one smoke-exhaust area setting and mirrors it into the owning database. When the setting
 * changes, or the entity is added to or restored into the database, the setting is copied into the
 * database's own setting and the database's list of smoke-exhaust areas is rebuilt. Each rebuilt
 * area takes its name, floor and size from a zone, local or from an external reference database,
 * found through the area's reference key. Write saves a per-area snapshot of name, floor and size
 * from that list, and Read loads it into a dictionary keyed by area ID for
 * GetCacheAttributeForCompositeDrawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
    [Serializable()]
    public class SmokeExhaustAreaSetting : SystemEntity
    {
        /// <summary>
        /// Owned instance that is never replaced, only copied into, so Set, Copy and Read all
        /// update this same object.
        /// </summary>
        private ValleLia.Tools.SmokeExhaustAreaSetting smokeExhaustAreaSetting = null;
        /// <summary>
        /// Stays null until Read runs, and Copy and Clone never carry it over, so a cloned or
        /// freshly built entity has no cache.
        /// </summary>
        private Dictionary<uint, CacheAttributeForCompositeDrawing> cacheAttributesForCompositeDrawing = null;

        public SmokeExhaustAreaSetting() : base()
        {
            this.smokeExhaustAreaSetting = new ValleLia.Tools.SmokeExhaustAreaSetting();
        }

        /// <summary>
        /// Returns a clone, so a caller changing the result does not touch this entity or the
        /// database until it is passed back through Set.
        /// </summary>
        public ValleLia.Tools.SmokeExhaustAreaSetting Get()
        {
            var result = this.smokeExhaustAreaSetting.Clone();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// A null argument does nothing; otherwise it uses the other entity's inner setting through
        /// the overload below.
        /// </summary>
        public void Set(SmokeExhaustAreaSetting setting)
        {
            if (setting != null)
            {
                this.Set(setting.smokeExhaustAreaSetting);
            }
        }

        /// <summary>
        /// A null setting returns before Backup, so no undo state is recorded for it. The order
        /// matters: Backup must capture the old state before the copy, and the database setting
        /// must be updated before UpdateSmokeExhaustAreas rebuilds the area list from this entity's
        /// setting.
        /// </summary>
        public void Set(ValleLia.Tools.SmokeExhaustAreaSetting smokeExhaustAreaSetting)
        {
            if (smokeExhaustAreaSetting != null)
            {
                this.Backup();

                this.smokeExhaustAreaSetting.Copy(smokeExhaustAreaSetting);
                var smokeExhaustAreaSetting_ = this.smokeExhaustAreaSetting;
                this.Database.SmokeExhaustAreaSetting.Copy(smokeExhaustAreaSetting_);
                this.UpdateSmokeExhaustAreas();
            }
        }

        /// <summary>
        /// Returns null both when Read has never run and when the ID is not in the loaded cache, so
        /// callers cannot tell these cases apart.
        /// </summary>
        public CacheAttributeForCompositeDrawing GetCacheAttributeForCompositeDrawing(uint smokeExhaustAreaId)
        {
            var attributesForCompositeDrawing = this.cacheAttributesForCompositeDrawing;
            if (attributesForCompositeDrawing == null)
            {
                return null;
            }

            CacheAttributeForCompositeDrawing attributeForCompositeDrawing = null;
            if (!attributesForCompositeDrawing.TryGetValue(smokeExhaustAreaId, out attributeForCompositeDrawing))
            {
                GC.KeepAlive(this);
                return null;
            }

            return attributeForCompositeDrawing;
        }
        #region OverrideProperties

        /// <summary>
        ///     Gets the type of the entity.
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "Facility.SmokeExhaustAreaSetting.SmokeExhaustAreaSetting";
            }
        }

        /// <summary>
        ///     Gets entity type dependent on this entity.
        /// </summary>
        public override string[] DependentEntityTypes
        {
            get
            {
                return new string[]
                {
                    "General.ZoneSetting.ZoneSetting",
                };
            }
        }

        #endregion OverrideProperties

        #region OverrideMethods

        /// <summary>
        /// (override) Clone this entity.
        /// </summary>
        public override DbEntity Clone()
        {
            var result = new SmokeExhaustAreaSetting();
            // Copy fills in the inner setting but not the composite-drawing cache, so the clone's
            // cache stays null.
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// (override) Copy this entity.
        /// </summary>
        /// <param name="sourceEntity"></param>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            // A source of another entity type still gets the base copy, but the inner setting is
            // left unchanged.
            var source = sourceEntity as SmokeExhaustAreaSetting;
            if (source != null)
            {
                this.smokeExhaustAreaSetting.Copy(source.smokeExhaustAreaSetting);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// (override) Read this entity.
        /// </summary>
        /// <param name="reader"></param>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            // The read order (base, setting, then the cache block) must match the write order in
            // Write, because all of them read from the same reader with an empty prefix.
            this.smokeExhaustAreaSetting.Read(reader, "");

            SettingsProvider provider = new SettingsProvider();
            provider.Read(reader, "");

            // A new dictionary is made on every read, so an old cache is dropped even when the
            // stored count is zero.
            this.cacheAttributesForCompositeDrawing = new Dictionary<uint, CacheAttributeForCompositeDrawing>();

            // A missing count reads as 0, which leaves an empty cache.
            int n = provider.GetInt32("CacheAttribute.Count", 0);
            for (int i = 0; i < n; i++)
            {
                // For i = 2 the keys read are "CacheAttribute.2.ID", "CacheAttribute.2.Name" and
                // so on, matching the keys built in Write.
                string prefix = "CacheAttribute." + i.ToString() + ".";
                CacheAttributeForCompositeDrawing attribute = new CacheAttributeForCompositeDrawing();
                uint smokeExhaustAreaId = provider.GetUInt32(prefix + "ID", 0);
                attribute.Name = provider.GetString(prefix + "Name", "");
                attribute.BaseFloorName = provider.GetString(prefix + "BaseFloorName", "");
                attribute.AreaSize = provider.GetDouble(prefix + "AreaSize", 0.0);

                // The indexer assignment means that when two entries share an ID, the later one
                // replaces the earlier one without an error.
                this.cacheAttributesForCompositeDrawing[smokeExhaustAreaId] = attribute;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// (override) Write this entity.
        /// </summary>
        /// <param name="writer"></param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            this.smokeExhaustAreaSetting.Write(writer, "");

            SettingsProvider provider = new SettingsProvider();
            int n = 0;

            // The count and entries come from the database's current area list, not from the
            // loaded cache, so what is saved reflects the last UpdateSmokeExhaustAreas rebuild.
            provider.set_Int32("CacheAttribute.Count", this.Database.SmokeExhaustAreas.Count);
            foreach (ValleLia.Tools.SmokeExhaustArea smokeExhaustArea in this.Database.SmokeExhaustAreas)
            {
                // n restarts at 0 and goes up by one per area, giving the 0-based indexes that
                // Read's loop expects.
                string prefix = "CacheAttribute." + n + ".";
                provider.set_UInt32(prefix + "ID", smokeExhaustArea.ID);
                provider.set_String(prefix + "Name", smokeExhaustArea.Name);
                provider.set_String(prefix + "BaseFloorName", smokeExhaustArea.BaseFloorName);
                provider.set_Double(prefix + "AreaSize", smokeExhaustArea.AreaSize);
                n++;
            }
            provider.Write(writer, "");
            GC.KeepAlive(this);
        }

        public override bool GetParameter(string name, ref string value)
        {
            // Adds no parameters of its own and just passes on the base result.
            if (!base.GetParameter(name, ref value))
            {
                return false;
            }
            return true;
        }

        public override bool SetParameter(string name, string value)
        {
            // Passes on the base result unchanged.
            if (!base.SetParameter(name, value))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        ///     (override) Add this entity to Database.
        /// </summary>
        public override void AddToDatabaseEvent(DatabaseEventArg arg)
        {
            // Does the same database update as Set, but without Backup.
            var smokeExhaustAreaSetting_ = this.smokeExhaustAreaSetting;
            this.Database.SmokeExhaustAreaSetting.Copy(smokeExhaustAreaSetting_);
            this.UpdateSmokeExhaustAreas();
        }

        /// <summary>
        ///     (override) Remove this entity from Database.
        /// </summary>
        public override void RemoveToDatabaseEvent(DatabaseEventArg arg)
        {
            // Clears both the database setting and the rebuilt area list, so neither keeps data
            // after this entity is removed.
            this.Database.SmokeExhaustAreaSetting.Clear();
            this.Database.SmokeExhaustAreas.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        ///     (override) Restore this entity to Database.
        /// </summary>
        public override void RestoreToDatabaseEvent(DatabaseEventArg arg)
        {
            var smokeExhaustAreaSetting_ = this.smokeExhaustAreaSetting;
            this.Database.SmokeExhaustAreaSetting.Copy(smokeExhaustAreaSetting_);
            this.UpdateSmokeExhaustAreas();
        }

        #endregion OverrideMethods

        public void UpdateSmokeExhaustAreas()
        {
            // The list is rebuilt from scratch each time, so areas removed from the setting also
            // disappear from the database.
            this.Database.SmokeExhaustAreas.Clear();
            foreach (Tools.SmokeExhaustArea smokeExhaustArea_ in this.smokeExhaustAreaSetting)
            {
                var smokeExhaustArea = new ValleLia.Tools.SmokeExhaustArea(smokeExhaustArea_);
                bool linked = false;
                // An area with an empty reference key goes straight to the unlinked branch.
                if (!smokeExhaustArea.ReferenceSpaceEntityKey.IsEmpty)
                {
                    EntityKey key = smokeExhaustArea.ReferenceSpaceEntityKey;
                    var referenceZone = this.GetReferenceZone(key);
                    if (referenceZone != null)
                    {
                        smokeExhaustArea.SetCacheSpaceName(referenceZone.ZoneName);
                        // The zone's size is divided by one million; for example, a zone AreaSize
                        // of 25,000,000 stores 25.0.
                        smokeExhaustArea.SetCacheSpaceAreaSize(referenceZone.AreaSize / 1000000.0);
                        smokeExhaustArea.SetCacheSpaceBaseFloorName(referenceZone.BaseFloorName);
                        linked = true;
                    }
                }
                // Covers both an empty key and a key whose zone cannot be found, such as a missing
                // external database.
                if (!linked)
                {
                    smokeExhaustArea.SetCacheSpaceNameUnlink();
                    smokeExhaustArea.SetCacheSpaceAreaSize(0);
                    smokeExhaustArea.SetCacheSpaceBaseFloorNameUnlink();
                }

                this.Database.SmokeExhaustAreas.Add(smokeExhaustArea);
            }
            // Runs once after every area has been added, so name uniqueness is worked out across
            // the whole list.
            this.Database.SmokeExhaustAreas.UpdateSpaceNamesForUnique();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 指定参照空間に関連付けられたゾーンを取得する。
        /// </summary>
        /// <param name="referenceZoneEntityKey"></param>
        private Zone GetReferenceZone(EntityKey referenceZoneEntityKey)
        {
            Zone referenceZone = null;
            // An external key only resolves when this entity is not itself external; otherwise the
            // result stays null and the area is treated as unlinked.
            if (referenceZoneEntityKey.IsExternal)
            {
                if (!this.IsExternal)
                {
                    ValleLia.Databases.ExternalReferenceDatabases.Item item
                        = this.Database.ExternalReferenceDatabases.Find(referenceZoneEntityKey.ExternalID);
                    if (item != null && item.Database != null)
                    {
                        referenceZone = item.Database.Zones.FindZone(referenceZoneEntityKey.EntityID);
                    }
                }
            }
            else
            {
                // A local key looks the zone up in this entity's own database by entity ID.
                referenceZone = this.Database.Zones.FindZone(referenceZoneEntityKey.EntityID);
            }
            GC.KeepAlive(this);
            return referenceZone;
        }

        /// <summary>
        /// Plain holder for one area's cached values as loaded by Read; its fields start as null
        /// and 0 until they are set.
        /// </summary>
        public class CacheAttributeForCompositeDrawing
        {
            public string Name;
            public string BaseFloorName;
            public double AreaSize;

            public CacheAttributeForCompositeDrawing()
            {
            }
        }
    }
}
