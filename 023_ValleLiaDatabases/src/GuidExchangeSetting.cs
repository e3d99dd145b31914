using System;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    /// <summary>
    /// GUIDs to use in place of the GUIDs of entities of older data: by exchange key (entity ID,
    /// external ID and the entity's own GUID), the GUID the entity is known by instead. Kept in
    /// the drawing's settings.
    /// </summary>
    public class GuidExchangeSetting
    {
        private const string KeyPrefix = "GuidExchangeSetting.";
        private Dictionary<string, string> settings;

        public GuidExchangeSetting()
        {
            this.settings = new Dictionary<string, string>();
        }

        /// <summary>
        /// Exchange key to GUID.
        /// </summary>
        public Dictionary<string, string> Settings { get { return this.settings; } }

        /// <summary>
        /// The key "externalID:entityID:guid", so the same GUID in another drawing does not match.
        /// </summary>
        public static string CreateExchangeKey(uint entityID, uint externalID, string guid)
        {
            return externalID + ":" + entityID + ":" + guid;
        }

        private static bool SplitExchangeKey(string key, out uint externalID, out uint entityID, out string guid)
        {
            externalID = 0;
            entityID = 0;
            guid = null;
            string[] parts = key.Split(new char[] { ':' }, 3);
            if (parts.Length != 3 || !uint.TryParse(parts[0], out externalID) || !uint.TryParse(parts[1], out entityID))
            {
                return false;
            }
            guid = parts[2];
            return true;
        }

        public GuidExchangeSetting Clone()
        {
            GuidExchangeSetting clone = new GuidExchangeSetting();
            foreach (KeyValuePair<string, string> pair in this.settings)
            {
                clone.settings.Add(pair.Key, pair.Value);
            }
            return clone;
        }

        public bool IsEqual(GuidExchangeSetting other)
        {
            if (other == null || other.settings.Count != this.settings.Count)
            {
                return false;
            }
            foreach (KeyValuePair<string, string> pair in this.settings)
            {
                string value;
                if (!other.settings.TryGetValue(pair.Key, out value) || value != pair.Value)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The external IDs that keys are held for, each once.
        /// </summary>
        public uint[] GetExternalIDs()
        {
            List<uint> ids = new List<uint>();
            foreach (string key in this.settings.Keys)
            {
                uint externalID, entityID;
                string guid;
                if (SplitExchangeKey(key, out externalID, out entityID, out guid) && !ids.Contains(externalID))
                {
                    ids.Add(externalID);
                }
            }
            return ids.ToArray();
        }

        /// <summary>
        /// Drops the keys of the external reference.
        /// </summary>
        public void RemoveExchangeKeys(uint externalID)
        {
            foreach (string key in new List<string>(this.settings.Keys))
            {
                uint keyExternalID, entityID;
                string guid;
                if (SplitExchangeKey(key, out keyExternalID, out entityID, out guid) && keyExternalID == externalID)
                {
                    this.settings.Remove(key);
                }
            }
        }

        /// <summary>
        /// Moves the keys of the external reference from the old entity IDs to the new ones
        /// (replaceIDs: old ID to new ID); keys of IDs not in the table stay.
        /// </summary>
        public void ReplaceExchangeKeys(uint externalID, UInt32Dictionary replaceIDs)
        {
            Dictionary<string, string> replaced = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> pair in this.settings)
            {
                uint keyExternalID, entityID, newID;
                string guid;
                if (SplitExchangeKey(pair.Key, out keyExternalID, out entityID, out guid) && keyExternalID == externalID && replaceIDs.TryGetValue(entityID, out newID))
                {
                    replaced[CreateExchangeKey(newID, externalID, guid)] = pair.Value;
                }
                else
                {
                    replaced[pair.Key] = pair.Value;
                }
            }
            this.settings = replaced;
        }

        public void Load(SettingsProvider provider)
        {
            this.settings.Clear();
            int count = 0;
            provider.GetValue(KeyPrefix + "Count", ref count);
            for (int i = 0; i < count; i++)
            {
                string key = null;
                string value = null;
                provider.GetValue(KeyPrefix + "Key" + i, ref key);
                provider.GetValue(KeyPrefix + "Value" + i, ref value);
                if (!string.IsNullOrEmpty(key))
                {
                    this.settings[key] = value;
                }
            }
        }

        public void Save(SettingsProvider provider)
        {
            provider.RemoveStartsWith(KeyPrefix);
            provider.SetValue(KeyPrefix + "Count", this.settings.Count);
            int i = 0;
            foreach (KeyValuePair<string, string> pair in this.settings)
            {
                provider.SetValue(KeyPrefix + "Key" + i, pair.Key);
                provider.SetValue(KeyPrefix + "Value" + i, pair.Value);
                i++;
            }
        }
    }
}
