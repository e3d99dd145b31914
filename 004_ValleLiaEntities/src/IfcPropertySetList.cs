/*
 * Holds property-set entries identified by a property-set name and an item name. It supports deep
 * copy, lookup by that name pair, and two separate persistence paths. Write stores the count under
 * a fixed key and then has each entry write itself with its position. Read clears the list and
 * rebuilds it in that same index order, so the two must be used as a pair. Save and Load keep only
 * the name pairs under a settings key prefix. Load gives each restored pair one empty value and
 * skips blank or repeated pairs.
 */
namespace ValleLia.Entities
{
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class IfcPropertySetList : List<IfcPropertySetValue>
    {

        public IfcPropertySetList()
        {
        }

        /// <summary>
        /// Builds a new entry for each source item and copies into it, rather than sharing the
        /// source's objects. A null source leaves the current contents untouched.
        /// </summary>
        public void Copy(IfcPropertySetList source)
        {
            if (source != null)
            {
                Clear();
                IfcPropertySetValue destValue;
                foreach (IfcPropertySetValue sourceValue in source)
                {
                    destValue = new IfcPropertySetValue();
                    destValue.Copy(sourceValue);
                    Add(destValue);
                }
            }
        }
        public void Read(DictionaryReader reader)
        {
            Clear();
            int index;
            int count = 0;
            IfcPropertySetValue value;
            // Reads the count from the same key that Write uses. Entry i is then read with index
            // i, matching the order Write produced.
            reader.ReadInt32("IfcPropertySetList.Count", ref count);
            for (index = 0; index < count; index++)
            {
                value = new IfcPropertySetValue();
                value.Read(reader, index);
                this.Add(value);
            }
        }

        public void Write(DictionaryWriter writer)
        {
            int index;
            string key = $"IfcPropertySetList.Count";
            writer.WriteInt32(key, this.Count);
            for (index = 0; index < this.Count; index++)
            {
                this[index].Write(writer, index);
            }
        }


        /// <summary>
        /// Does not check for an existing pair, so this overload can add duplicates. The Load path
        /// calls Contains first to avoid them.
        /// </summary>
        public void Add(string psetName, string itemName, string value)
        {
            IfcPropertySetValue item = new IfcPropertySetValue();
            item.PsetName = psetName;
            item.ItemName = itemName;
            item.Add(value);
            this.Add(item);
        }
        public bool Contains(string psetName, string itemName)
        {
            foreach (IfcPropertySetValue value in this)
            {
                if (value.PsetName == psetName &&
                    value.ItemName == itemName)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Scans in list order and returns the first match. If a pair appears twice, later copies
        /// can't be reached by lookup, and value is left unchanged on a miss.
        /// </summary>
        public bool TryGetValue(string psetName, string itemName, ref IfcPropertySetValue value)
        {
            foreach (IfcPropertySetValue item in this)
            {
                if (item.PsetName == psetName &&
                    item.ItemName == itemName)
                {
                    value = item;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns null when the pair is missing or when index is not below the entry's value
        /// count. For example, an entry with one value returns null for index 1.
        /// </summary>
        public string GetValue(string psetName, string itemName, int index)
        {
            IfcPropertySetValue item = null;
            if (this.TryGetValue(psetName, itemName, ref item) &&
                item.Count > index)
            {
                string value = item[index];
                GC.KeepAlive(this);
                return value;
            }
            return null;
        }
        public IfcPropertySetValue GetValue(string psetName, string itemName)
        {
            IfcPropertySetValue psetValue = null;
            if (TryGetValue(psetName, itemName, ref psetValue))
            {
                return psetValue;
            }
            return null;
        }

        public void Load(SettingsProvider settingsProvider, string prmkey)
        {
            this.Clear();
            // With prefix "P.", the keys are "P.Pset.Count", "P.Pset.Name.0" and "P.Pset.Item.0".
            // A missing count defaults to 0, which leaves the list empty.
            int count = settingsProvider.GetInt32(prmkey + "Pset.Count", 0);
            for (int i = 0; i < count; i++)
            {
                string defName = "";
                string itemName;
                string psetName;
                string defItemName = "";
                psetName = settingsProvider.GetString(prmkey + "Pset.Name." + i.ToString(), defName);
                defItemName = "";
                itemName = settingsProvider.GetString(prmkey + "Pset.Item." + i.ToString(), defItemName);
                if (!string.IsNullOrEmpty(psetName) &&
                    !string.IsNullOrEmpty(itemName) &&
                    !Contains(psetName, itemName))
                {
                    // The single empty value makes GetValue(pset, item, 0) return "" rather than
                    // null for loaded pairs.
                    this.Add(psetName, itemName, "");
                }
            }
        }
        public void Load(SettingsProvider settingsProvider)
        {
            Load(settingsProvider, $"Cmd.IFCdirect.ImportSettingsDialog.");
        }
        public void Save(SettingsProvider settingsProvider, string prmkey)
        {
            int index;
            string itemName;
            string psetName;
            string key = $"Pset.Count";
            // Only names are stored, not values. Keys left from an earlier, longer save stay in
            // place, but Load ignores them because it reads only up to the stored count.
            settingsProvider.set_Int32(prmkey + key, this.Count);
            for (index = 0; index < this.Count; index++)
            {

                psetName = this[index].PsetName;
                settingsProvider.set_String(prmkey + "Pset.Name." + index.ToString(), psetName);

                itemName = this[index].ItemName;
                settingsProvider.set_String(prmkey + "Pset.Item." + index.ToString(), itemName);

            }
        }

        public void Save(SettingsProvider settingsProvider)
        {
            // Uses the same default prefix as the parameterless Load, so the two round-trip.
            Save(settingsProvider, $"Cmd.IFCdirect.ImportSettingsDialog.");
        }
    }

}
