/*
 * Collects the outcomes of a load. The Add methods record updated volume-input entities grouped by
 * volume type, IDs of entities that received values, property IDs with errors per entity,
 * read-only properties sorted by ID prefix into lists of display names, and property IDs whose
 * mapping failed. Every Add method except AddVolumeInputEnt skips duplicates. Getters return
 * arrays, clones or new dictionaries instead of the fields themselves; the dictionary copies are
 * shallow, so their inner lists are still the stored ones.
 */
using ValleLia.Databases;
using ValleLia.Entities.General;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Commands.Drawing
{
    class LoadResultArg
    {
        /// <summary>
        /// Volume type to infos in call order; the same entity added twice is kept twice.
        /// </summary>
        private Dictionary<int, List<VolumeInputInfo>> updatedVolumeInputEnts;

        private UInt32Collection settedEntIDs;

        /// <summary>
        /// Entity ID to the property IDs that failed for it, each property ID stored once per
        /// entity.
        /// </summary>
        private Dictionary<uint, StringCollection> errorDict;

        private List<string> readonlyPartsProperties;

        private List<string> readonlyCustomProperties;

        private List<string> readonlyHyperLinkProperties;

        private List<string> readonlyPartsStemCodeProperties;

        private List<string> readonlyPartsStemItemProperties;

        /// <summary>
        /// Every full property ID passed to AddReadOnlyPropertyID, used to skip repeats; IDs with
        /// no property info or with an unmatched prefix are recorded only here.
        /// </summary>
        private StringCollection readonlyPropertyIDs;

        private StringCollection failedMappingPropertyIDs;

        //----------------------------------------------------------

        public bool ExistUpdatedVolumeInputEnts
        {
            get
            {
                var result = (this.updatedVolumeInputEnts.Count > 0);

                GC.KeepAlive(this);
                return result;
            }
        }

        public Dictionary<int, List<VolumeInputInfo>> UpdatedVolumeInputDict
        {
            get
            {
                // The copy constructor copies keys and list references only, so adding to a list
                // from the returned dictionary changes the stored one.
                var result = new Dictionary<int, List<VolumeInputInfo>>(
                    this.updatedVolumeInputEnts);
                return result;
            }
        }

        public UInt32Collection SettedEntIDs
        {
            get
            {
                var result = this.settedEntIDs.Clone();

                GC.KeepAlive(this);
                return result;
            }
        }

        public Dictionary<uint, StringCollection> ErrorDict
        {
            get
            {
                // Shallow copy as well: the StringCollection values are shared with the stored
                // dictionary.
                var result = new Dictionary<uint, StringCollection>(
                    this.errorDict);
                return result;
            }
        }

        public string[] ReadOnlyPartsProperties
        {
            get
            {
                var result = this.readonlyPartsProperties.ToArray();

                GC.KeepAlive(this);
                return result;
            }
        }

        public string[] ReadOnlyCustomProperties
        {
            get
            {
                var result = this.readonlyCustomProperties.ToArray();

                GC.KeepAlive(this);
                return result;
            }
        }

        public string[] ReadOnlyHyperLinkProperties
        {
            get
            {
                var result = this.readonlyHyperLinkProperties.ToArray();

                GC.KeepAlive(this);
                return result;
            }
        }

        public string[] ReadOnlyPartsStemCodeProperties
        {
            get
            {
                var result = this.readonlyPartsStemCodeProperties.ToArray();

                GC.KeepAlive(this);
                return result;
            }
        }

        public string[] ReadOnlyPartsStemItemProperties
        {
            get
            {
                var result = this.readonlyPartsStemItemProperties.ToArray();

                GC.KeepAlive(this);
                return result;
            }
        }

        public string[] FailedMappingPropertyIDs
        {
            get
            {
                var result = this.failedMappingPropertyIDs.ToArray();

                GC.KeepAlive(this);
                return result;
            }
        }

        //----------------------------------------------------------

        public LoadResultArg()
        {
            this.updatedVolumeInputEnts = new Dictionary<int, List<VolumeInputInfo>>();

            this.settedEntIDs = new UInt32Collection();

            this.errorDict = new Dictionary<uint, StringCollection>();

            this.readonlyPartsProperties = new List<string>();

            this.readonlyCustomProperties = new List<string>();

            this.readonlyHyperLinkProperties = new List<string>();

            this.readonlyPartsStemCodeProperties = new List<string>();

            this.readonlyPartsStemItemProperties = new List<string>();

            this.readonlyPropertyIDs = new StringCollection();

            this.failedMappingPropertyIDs = new StringCollection();
        }

        public void AddVolumeInputEnt(int volumeType, DbEntity ent, double value, double prevValue)
        {
            // A type's list is created with its first entity; each info keeps both the previous
            // and the new value.
            if (!this.updatedVolumeInputEnts.ContainsKey(volumeType))
            {
                this.updatedVolumeInputEnts[volumeType] = new List<VolumeInputInfo>();
            }

            var info = new VolumeInputInfo();
            info.Entity = ent;
            info.PrevValue = prevValue;
            info.InputValue = value;

            this.updatedVolumeInputEnts[volumeType].Add(info);

            GC.KeepAlive(this);
        }

        public DbEntities GetVolumeInputEnts(ref int volumeType)
        {
            // Reports -1 when there are no entries, the only key when there is one volume type,
            // and 2 when there are several.
            volumeType = -1;

            var ents = new DbEntities();

            foreach (var key in this.updatedVolumeInputEnts.Keys)
            {
                // Example with keys 1 then 0: the first pass sees -1 and takes 1; the second sees
                // 1 >= 0 and sets 2. This assumes non-negative keys, since a negative first key
                // would be replaced by the next key instead of giving 2.
                volumeType = (volumeType >= 0) ? 2 : key;

                // Entities of all types are merged in dictionary enumeration order; an entity
                // added under two types appears twice.
                foreach (var info in this.updatedVolumeInputEnts[key])
                {
                    ents.Add(info.Entity);
                }
            }

            GC.KeepAlive(this);
            return ents;
        }

        public void AddSettedEnt(IEnumerable<uint> entityIDs)
        {
            foreach (var entityID in entityIDs)
            {
                AddSettedEnt(entityID);
            }

            GC.KeepAlive(this);
        }

        public void AddSettedEnt(uint entityID)
        {
            // Keeps each entity ID once, however often it is reported.
            if (!this.settedEntIDs.Contains(entityID))
            {
                this.settedEntIDs.Add(entityID);
            }

            GC.KeepAlive(this);
        }

        public void AddErrorPropertyID(uint entityID, string propertyID)
        {
            if (!this.errorDict.ContainsKey(entityID))
            {
                this.errorDict[entityID] = new StringCollection();
            }

            // Duplicates are checked per entity, so the same property ID failing on two entities
            // is recorded under both.
            if (!this.errorDict[entityID].Contains(propertyID))
            {
                this.errorDict[entityID].Add(propertyID);
            }

            GC.KeepAlive(this);
        }

        public void AddReadOnlyPropertyID(string propertyID)
        {
            // The full ID is recorded before the info lookup, so an ID without property info is
            // still remembered and later calls with it return early.
            if (this.readonlyPropertyIDs.Contains(propertyID
                ))
            {
                GC.KeepAlive(this);
                return;
            }
            this.readonlyPropertyIDs.Add(propertyID);

            var propertyInfo = Application.PropertyInfos[propertyID];
            if (propertyInfo == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // Each prefix includes its trailing dot, so "PartsStemValue." and "PartsStemItem." IDs
            // do not match "Parts." and reach their own branches.
            if (propertyID.StartsWith("Parts."))
            {
                if (!this.readonlyPartsProperties.Contains(propertyInfo.Name))
                {
                    this.readonlyPartsProperties.Add(propertyInfo.Name);
                }
            }
            else if (propertyID.StartsWith("Custom."))
            {
                // Custom properties are listed by the title from
                // CustomPropertySetting.ToPropertyTitle, not propertyInfo.Name. Names are
                // deduplicated apart from IDs, so two IDs that share a display name give one
                // entry.
                var title = CustomPropertySetting.ToPropertyTitle(propertyID);

                if (!this.readonlyCustomProperties.Contains(title))
                {
                    this.readonlyCustomProperties.Add(title);
                }
            }
            else if (propertyID.StartsWith("HyperLink."))
            {
                if (!this.readonlyHyperLinkProperties.Contains(propertyInfo.Name))
                {
                    this.readonlyHyperLinkProperties.Add(propertyInfo.Name);
                }
            }
            else if (propertyID.StartsWith("PartsStemValue."))
            {
                if (!this.readonlyPartsStemCodeProperties.Contains(propertyInfo.Name))
                {
                    this.readonlyPartsStemCodeProperties.Add(propertyInfo.Name);
                }
            }
            else if (propertyID.StartsWith("PartsStemItem."))
            {
                if (!this.readonlyPartsStemItemProperties.Contains(propertyInfo.Name))
                {
                    this.readonlyPartsStemItemProperties.Add(propertyInfo.Name);
                }
            }
            GC.KeepAlive(this);
        }

        public void AddFailedMappingPropertyID(string propertyID)
        {
            // Keeps each failed property ID once; the getter returns them in first-seen order.
            if (!this.failedMappingPropertyIDs.Contains(propertyID))
            {
                this.failedMappingPropertyIDs.Add(propertyID);
            }

            GC.KeepAlive(this);
        }

    }
}
