/*
 * Stores per-entity base line settings in one dictionary keyed by EntityKey, and offers lookup,
 * mutation, comparison, deep copying and columnar persistence for them. Add, Remove and Clear
 * change that dictionary in place. ReplaceExternalEntityIDs swaps it for a rebuilt one, so a key
 * collection taken earlier from Keys no longer reflects it. Write flattens the entries into four
 * parallel arrays named from a prefix, and Read rebuilds the dictionary from those same arrays.
 * Equals, Clone and CopyTo work on Flags, Value1, Value2 and TentativeDisplay, while persistence
 * carries only the first three.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
    [Serializable]
    public class ExternalArchiBaseLineSettings
    {
        /// <summary>
        /// Single store for all entries; each EntityKey maps to at most one setting.
        /// </summary>
        private Dictionary<EntityKey, ExternalArchiBaseLineSetting> settings;

        public ExternalArchiBaseLineSettings()
        {
            settings = new Dictionary<EntityKey, ExternalArchiBaseLineSetting>();
        }

        public int Count
        {
            get
            {
                // Each GC.KeepAlive(this) in this class keeps the instance reachable until the
                // dictionary access before it has finished.
                int result = settings.Count;
                GC.KeepAlive(this);
                return result;
            }
        }

        public ExternalArchiBaseLineSetting this[EntityKey entityKey]
        {
            get
            {
                // A missing key yields null rather than throwing, so callers must check the
                // result.
                if (settings.ContainsKey(entityKey))
                {
                    ExternalArchiBaseLineSetting result = settings[entityKey];
                    GC.KeepAlive(this);
                    return result;
                }

                GC.KeepAlive(this);
                return null;
            }
        }

        public Dictionary<EntityKey, ExternalArchiBaseLineSetting>.KeyCollection Keys
        {
            get
            {
                // This is the dictionary's live key view: it reflects later Add and Remove calls,
                // and enumerating it while the collection is modified throws.
                Dictionary<EntityKey, ExternalArchiBaseLineSetting>.KeyCollection result = settings.Keys;
                GC.KeepAlive(this);
                return result;
            }
        }

        public void Add(EntityKey entityKey, ExternalArchiBaseLineSetting externalArchiBaseLineSetting)
        {
            // Indexer assignment means adding an existing key replaces its setting instead of
            // throwing.
            settings[entityKey] = externalArchiBaseLineSetting;
            GC.KeepAlive(this);
        }

        public void Remove(EntityKey entityKey)
        {
            settings.Remove(entityKey);
            GC.KeepAlive(this);
        }

        public void Clear()
        {
            settings.Clear();
            GC.KeepAlive(this);
        }

        public EntityKey[] GetKeyArray()
        {
            // A snapshot of the keys that can be kept while entries are added or removed.
            EntityKey[] result = new EntityKey[settings.Count];
            int index = 0;
            foreach (EntityKey key in settings.Keys)
            {
                result[index] = key;
                index++;
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Entries of other external IDs are copied unchanged. Entries of externalID are re-keyed
        /// through replaceIDs by their EntityID, and those whose EntityID has no mapping are
        /// dropped. For example, with externalID 3 and a map 10→20, key (3,10) becomes (3,20),
        /// (3,11) is removed and (4,10) stays.
        /// </summary>
        public void ReplaceExternalEntityIDs(uint externalID, UInt32Dictionary replaceIDs)
        {
            Dictionary<EntityKey, ExternalArchiBaseLineSetting> dictionary =
                new Dictionary<EntityKey, ExternalArchiBaseLineSetting>();
            foreach (EntityKey key in this.settings.Keys)
            {
                if (key.ExternalID == externalID)
                {
                    if (replaceIDs.TryGetValue(key.EntityID, out var value))
                    {
                        EntityKey key2 = new EntityKey(key.ExternalID, value);
                        // Dictionary.Add throws if two entries end up with the same key, such as a
                        // mapped ID equal to one already kept; settings then stays the old
                        // dictionary because the swap below is not reached.
                        dictionary.Add(key2, settings[key]);
                    }
                }
                else
                {
                    dictionary.Add(key, settings[key]);
                }
            }

            // The setting objects are shared between the old and new dictionaries, not copied.
            this.settings = dictionary;
        }

        public static bool Equals(ExternalArchiBaseLineSettings status1,
                                  ExternalArchiBaseLineSettings status2)
        {
            // A null instance counts as equal to an empty one, so null against empty is true but
            // null against one entry is false.
            if (status1 == null)
            {
                if (status2 != null && status2.settings.Count != 0)
                {
                    return false;
                }

                return true;
            }

            if (status2 == null)
            {
                return status1.settings.Count == 0;
            }

            // Equal counts plus every key of status1 being present in status2 means the key sets
            // match exactly.
            if (status1.settings.Count != status2.settings.Count)
            {
                return false;
            }

            foreach (EntityKey key in status1.settings.Keys)
            {
                if (!status2.settings.ContainsKey(key))
                {
                    return false;
                }

                ExternalArchiBaseLineSetting externalArchiBaseLineSetting = status1.settings[key];
                ExternalArchiBaseLineSetting externalArchiBaseLineSetting2 = status2.settings[key];
                if (externalArchiBaseLineSetting.Flags != externalArchiBaseLineSetting2.Flags ||
                    externalArchiBaseLineSetting.Value1 != externalArchiBaseLineSetting2.Value1 ||
                    externalArchiBaseLineSetting.Value2 != externalArchiBaseLineSetting2.Value2 ||
                    externalArchiBaseLineSetting.TentativeDisplay != externalArchiBaseLineSetting2.TentativeDisplay)
                {
                    return false;
                }
            }

            return true;
        }

        public virtual bool Equals(ExternalArchiBaseLineSettings obj)
        {
            return Equals(this, obj);
        }

        public ExternalArchiBaseLineSettings Clone()
        {
            ExternalArchiBaseLineSettings externalArchiBaseLineSettings = new ExternalArchiBaseLineSettings();
            CopyTo(externalArchiBaseLineSettings);
            return externalArchiBaseLineSettings;
        }

        /// <summary>
        /// Despite its name, source is the destination: it is cleared and filled with new setting
        /// objects carrying the four copied fields, so later changes to one side's settings do not
        /// affect the other.
        /// </summary>
        public void CopyTo(ExternalArchiBaseLineSettings source)
        {
            source.settings.Clear();
            foreach (EntityKey key in settings.Keys)
            {
                ExternalArchiBaseLineSetting externalArchiBaseLineSetting = settings[key];
                ExternalArchiBaseLineSetting externalArchiBaseLineSetting2 = new ExternalArchiBaseLineSetting();
                externalArchiBaseLineSetting2.Flags = externalArchiBaseLineSetting.Flags;
                externalArchiBaseLineSetting2.Value1 = externalArchiBaseLineSetting.Value1;
                externalArchiBaseLineSetting2.Value2 = externalArchiBaseLineSetting.Value2;
                externalArchiBaseLineSetting2.TentativeDisplay = externalArchiBaseLineSetting.TentativeDisplay;
                source.settings.Add(key, externalArchiBaseLineSetting2);
            }

            GC.KeepAlive(this);
        }

        public void Read(DictionaryReader reader, string key)
        {
            ulong[] array = null;
            ushort[] flagsColumn = null;
            double[] value1Column = null;
            double[] value2Column = null;
            settings.Clear();
            array = null;
            flagsColumn = null;
            value1Column = null;
            value2Column = null;
            // Entries are added only if all four arrays read successfully; otherwise the
            // collection stays empty after the Clear above. The columns are indexed up to the key
            // array's length, so each must be at least that long.
            if (reader.ReadUInt64Array(key + "Key", ref array) && reader.ReadUInt16Array(key + "Flags", ref flagsColumn) &&
                reader.ReadDoubleArray(key + "Value1", ref value1Column) &&
                reader.ReadDoubleArray(key + "Value2", ref value2Column))
            {
                for (int i = 0; i < array.Length; i++)
                {
                    // The key is rebuilt from the FullID value that Write stores.
                    EntityKey key2 = new EntityKey(array[i]);
                    ExternalArchiBaseLineSetting externalArchiBaseLineSetting = new ExternalArchiBaseLineSetting();
                    externalArchiBaseLineSetting.Flags = flagsColumn[i];
                    externalArchiBaseLineSetting.Value1 = value1Column[i];
                    externalArchiBaseLineSetting.Value2 = value2Column[i];
                    // TentativeDisplay is not persisted, so a read setting keeps the value a new
                    // setting starts with.
                    settings.Add(key2, externalArchiBaseLineSetting);
                }
            }

            GC.KeepAlive(this);
        }

        public void Write(DictionaryWriter writer, string key)
        {
            // Both loops walk settings.Keys in the same order, since the dictionary is not changed
            // in between, so index i in every array describes the same entry.
            ulong[] array = new ulong[settings.Count];
            int position = 0;
            foreach (EntityKey key2 in settings.Keys)
            {
                array[position] = key2.FullID;
                position++;
            }

            ushort[] flagsColumn = new ushort[settings.Count];
            double[] value1Column = new double[settings.Count];
            double[] value2Column = new double[settings.Count];
            position = 0;
            foreach (EntityKey key3 in settings.Keys)
            {
                ExternalArchiBaseLineSetting externalArchiBaseLineSetting = settings[key3];
                flagsColumn[position] = externalArchiBaseLineSetting.Flags;
                value1Column[position] = externalArchiBaseLineSetting.Value1;
                value2Column[position] = externalArchiBaseLineSetting.Value2;
                position++;
            }

            // With key "Base" the arrays are stored as BaseKey, BaseFlags, BaseValue1 and
            // BaseValue2, the names Read looks up.
            writer.WriteUInt64Array(key + "Key", array);
            writer.WriteUInt16Array(key + "Flags", flagsColumn);
            writer.WriteDoubleArray(key + "Value1", value1Column);
            writer.WriteDoubleArray(key + "Value2", value2Column);
            GC.KeepAlive(this);
        }
    }
}
