/*
 * Holds one summary of equipment data: two capacity totals, six string collections, four tables
 * that map a double value to an int count, and two lists of entity keys. Read and Write move every
 * member through a key-value store, using a caller-supplied prefix plus fixed names, with one
 * count entry and then indexed entries per group, so the two must keep identical key names. Sum
 * merges another instance into this one by adding totals and counts, uniting strings and appending
 * entity keys. Copy and Clone replace contents, and Equals compares every member. The collections
 * are created once in the constructor and afterwards only cleared and refilled in place, so
 * references handed out by the properties stay attached to this instance.
 */
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public class AutoSumEquipmentInfo
    {
        /// <summary>
        /// Sum appends only names that are not already present, so Sum never adds a duplicate here;
        /// Read and Copy load whatever strings the source holds, repeats included.
        /// </summary>
        private StringCollection loadNames;

        private StringCollection partsCodes;

        private StringCollection partsItemNames;

        /// <summary>
        /// Maps each individual VA capacity value to an int count. Sum adds the counts of equal
        /// keys, and Write stores each pair as a Value entry and a Count entry.
        /// </summary>
        private Dictionary<double, int> loadCapacityDictionaryVA;

        /// <summary>
        /// Same value-to-count layout as the VA table, stored under the LoadCapacityIndividualW
        /// names.
        /// </summary>
        private Dictionary<double, int> loadCapacityDictionaryW;

        private StringCollection phases;

        /// <summary>
        /// Same value-to-count layout as the capacity tables, stored under the Voltage names.
        /// </summary>
        private Dictionary<double, int> voltageDictionary;

        /// <summary>
        /// Same value-to-count layout again, stored under the OpeMaxCurrent names. Note the
        /// property exposing it is named OpeMaxCurrentDictionary.
        /// </summary>
        private Dictionary<double, int> opeMaxCurrentsDictionary;

        private StringCollection constructionSections;

        private StringCollection startMethods;

        /// <summary>
        /// Kept in insertion order with duplicates allowed. Equals compares it position by
        /// position, and Sum appends to it without checking for repeats.
        /// </summary>
        private List<EntityKey> machineEntityList;

        /// <summary>
        /// Handled exactly like the machine list, but stored under the WireEntity names.
        /// </summary>
        private List<EntityKey> wireEntityList;

        /// <summary>
        /// A running total: Sum adds the other instance's value to it, and Read overwrites it from
        /// the store.
        /// </summary>
        public double LoadCapacityVA;

        public double LoadCapacityW;

        /// <summary>
        /// Returns the live collection, not a copy, so a caller that adds to it changes this
        /// instance, what Write stores and what Equals compares.
        /// </summary>
        public StringCollection LoadNames
        {
            get
            {
                return loadNames;
            }
        }

        public StringCollection PartsCodes
        {
            get
            {
                return partsCodes;
            }
        }

        public StringCollection PartsItemNames
        {
            get
            {
                return partsItemNames;
            }
        }

        public Dictionary<double, int> LoadCapacityDictionaryVA
        {
            get
            {
                return loadCapacityDictionaryVA;
            }
        }

        public Dictionary<double, int> LoadCapacityDictionaryW
        {
            get
            {
                return loadCapacityDictionaryW;
            }
        }

        public StringCollection Phases
        {
            get
            {
                return phases;
            }
        }

        public Dictionary<double, int> VoltageDictionary
        {
            get
            {
                return voltageDictionary;
            }
        }

        public Dictionary<double, int> OpeMaxCurrentDictionary
        {
            get
            {
                return opeMaxCurrentsDictionary;
            }
        }

        public StringCollection ConstructionSections
        {
            get
            {
                return constructionSections;
            }
        }

        public StringCollection StartMethods
        {
            get
            {
                return startMethods;
            }
        }

        public List<EntityKey> MachineEntityList
        {
            get
            {
                return machineEntityList;
            }
        }

        public List<EntityKey> WireEntityList
        {
            get
            {
                return wireEntityList;
            }
        }

        /// <summary>
        /// Creates every collection up front. No other member assigns these fields, so Read, Copy
        /// and Sum can clear and fill them without null checks.
        /// </summary>
        public AutoSumEquipmentInfo()
        {
            loadNames = new StringCollection();
            partsCodes = new StringCollection();
            partsItemNames = new StringCollection();
            loadCapacityDictionaryVA = new Dictionary<double, int>();
            loadCapacityDictionaryW = new Dictionary<double, int>();
            phases = new StringCollection();
            voltageDictionary = new Dictionary<double, int>();
            opeMaxCurrentsDictionary = new Dictionary<double, int>();
            constructionSections = new StringCollection();
            startMethods = new StringCollection();
            machineEntityList = new List<EntityKey>();
            wireEntityList = new List<EntityKey>();
        }

        /// <summary>
        /// Replaces all contents with the entries stored under the prefix key. Each group reads its
        /// count, then indices 0 through count minus 1. A count of zero, a negative count or a
        /// count the reader leaves unassigned (still 0) gives an empty group. The prefix is joined
        /// with no separator, so key "Eq." reads "Eq.LoadName.0", while key "Eq" reads
        /// "EqLoadName.0".
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            string lastReadName = null;
            double lastReadLoadCapacityVA;
            double lastReadLoadCapacityW;
            int lastReadLoadNameCount;
            int lastReadPartsCodeCount;
            int lastReadPartsItemNameCount;
            int lastReadLoadCapacityIndividualVACount;
            int lastReadLoadCapacityIndividualWCount;
            int lastReadPhaseCount;
            int lastReadVoltageCount;
            int lastReadOpeMaxCurrentCount;
            int lastReadConstructionSectionCount;
            int lastReadStartMethodCount;
            int lastReadEntityCount;
            int lastReadWireEntityCount;
            // Preset to 0.0, which passing by ref also requires. If the reader leaves it
            // unassigned, the total becomes 0 rather than keeping its previous value.
            lastReadLoadCapacityVA = 0.0;
            reader.ReadDouble(key + "LoadCapacityVA", ref lastReadLoadCapacityVA);
            LoadCapacityVA = lastReadLoadCapacityVA;
            lastReadLoadCapacityW = 0.0;
            reader.ReadDouble(key + "LoadCapacityW", ref lastReadLoadCapacityW);
            LoadCapacityW = lastReadLoadCapacityW;
            // Cleared before reading, so no earlier content survives, even when the stored group
            // is empty or absent.
            loadNames.Clear();
            lastReadLoadNameCount = 0;
            reader.ReadInt32(key + "LoadNameCount", ref lastReadLoadNameCount);
            int i;
            // The guard keeps the do-while body from running once for a zero or negative count.
            if (0 < lastReadLoadNameCount)
            {
                i = 0;
                do
                {
                    lastReadName = null;
                    // Entries whose read returns false are skipped rather than padded, so later
                    // entries shift down. With a count of 3 and only index 1 failing, the list
                    // holds the strings from indices 0 and 2 at positions 0 and 1.
                    if (reader.ReadString(key + "LoadName." + i, ref lastReadName))
                    {
                        loadNames.Add(lastReadName);
                    }
                    i = i + 1;
                }
                while (i < lastReadLoadNameCount);
            }
            // Parts codes, item names, phases, construction sections and start methods all follow
            // the same count-then-indexed-string pattern as load names, each under its own name.
            partsCodes.Clear();
            lastReadPartsCodeCount = 0;
            reader.ReadInt32(key + "PartsCodeCount", ref lastReadPartsCodeCount);
            int j;
            if (0 < lastReadPartsCodeCount)
            {
                j = 0;
                do
                {
                    lastReadName = null;
                    if (reader.ReadString(key + "PartsCode." + j, ref lastReadName))
                    {
                        partsCodes.Add(lastReadName);
                    }
                    j = j + 1;
                }
                while (j < lastReadPartsCodeCount);
            }
            partsItemNames.Clear();
            lastReadPartsItemNameCount = 0;
            reader.ReadInt32(key + "PartsItemNameCount", ref lastReadPartsItemNameCount);
            int k;
            if (0 < lastReadPartsItemNameCount)
            {
                k = 0;
                do
                {
                    lastReadName = null;
                    if (reader.ReadString(key + "PartsItemName." + k, ref lastReadName))
                    {
                        partsItemNames.Add(lastReadName);
                    }
                    k = k + 1;
                }
                while (k < lastReadPartsItemNameCount);
            }
            loadCapacityDictionaryVA.Clear();
            lastReadLoadCapacityIndividualVACount = 0;
            reader.ReadInt32(key + "LoadCapacityIndividualVACount", ref lastReadLoadCapacityIndividualVACount);
            int l;
            if (0 < lastReadLoadCapacityIndividualVACount)
            {
                l = 0;
                do
                {
                    string entryKey;
                    double lastReadValue;
                    int lastReadCount;
                    // Each table entry uses two sub-keys. With key "Eq." and index 1 these are
                    // "Eq.LoadCapacityIndividualVA.1.Value" and
                    // "Eq.LoadCapacityIndividualVA.1.Count".
                    entryKey = key + "LoadCapacityIndividualVA." + l + ".";
                    lastReadValue = 0.0;
                    // Value and count are preset to 0 and stored even if the reads do not assign
                    // them. This differs from the string groups, which skip entries whose read
                    // fails.
                    reader.ReadDouble(entryKey + "Value", ref lastReadValue);
                    lastReadCount = 0;
                    reader.ReadInt32(entryKey + "Count", ref lastReadCount);
                    // Indexer assignment rather than Add, so a repeated Value overwrites the
                    // earlier count instead of throwing. Entries (230.0, 2) at index 0 and (230.0,
                    // 5) at index 1 leave one key 230.0 with count 5, and the table ends smaller
                    // than its stored count.
                    loadCapacityDictionaryVA[lastReadValue] = lastReadCount;
                    l = l + 1;
                }
                while (l < lastReadLoadCapacityIndividualVACount);
            }
            // The W, Voltage and OpeMaxCurrent tables repeat this value-and-count layout under
            // their own names.
            loadCapacityDictionaryW.Clear();
            lastReadLoadCapacityIndividualWCount = 0;
            reader.ReadInt32(key + "LoadCapacityIndividualWCount", ref lastReadLoadCapacityIndividualWCount);
            int m;
            if (0 < lastReadLoadCapacityIndividualWCount)
            {
                m = 0;
                do
                {
                    string entryKey;
                    double lastReadValue;
                    int lastReadCount;
                    entryKey = key + "LoadCapacityIndividualW." + m + ".";
                    lastReadValue = 0.0;
                    reader.ReadDouble(entryKey + "Value", ref lastReadValue);
                    lastReadCount = 0;
                    reader.ReadInt32(entryKey + "Count", ref lastReadCount);
                    loadCapacityDictionaryW[lastReadValue] = lastReadCount;
                    m = m + 1;
                }
                while (m < lastReadLoadCapacityIndividualWCount);
            }
            phases.Clear();
            lastReadPhaseCount = 0;
            reader.ReadInt32(key + "PhaseCount", ref lastReadPhaseCount);
            int n;
            if (0 < lastReadPhaseCount)
            {
                n = 0;
                do
                {
                    lastReadName = null;
                    if (reader.ReadString(key + "Phase." + n, ref lastReadName))
                    {
                        phases.Add(lastReadName);
                    }
                    n = n + 1;
                }
                while (n < lastReadPhaseCount);
            }
            voltageDictionary.Clear();
            lastReadVoltageCount = 0;
            reader.ReadInt32(key + "VoltageCount", ref lastReadVoltageCount);
            int o;
            if (0 < lastReadVoltageCount)
            {
                o = 0;
                do
                {
                    string entryKey;
                    double lastReadValue;
                    int lastReadCount;
                    entryKey = key + "Voltage." + o + ".";
                    lastReadValue = 0.0;
                    reader.ReadDouble(entryKey + "Value", ref lastReadValue);
                    lastReadCount = 0;
                    reader.ReadInt32(entryKey + "Count", ref lastReadCount);
                    voltageDictionary[lastReadValue] = lastReadCount;
                    o = o + 1;
                }
                while (o < lastReadVoltageCount);
            }
            opeMaxCurrentsDictionary.Clear();
            lastReadOpeMaxCurrentCount = 0;
            reader.ReadInt32(key + "OpeMaxCurrentCount", ref lastReadOpeMaxCurrentCount);
            int p;
            if (0 < lastReadOpeMaxCurrentCount)
            {
                p = 0;
                do
                {
                    string entryKey;
                    double lastReadValue;
                    int lastReadCount;
                    entryKey = key + "OpeMaxCurrent." + p + ".";
                    lastReadValue = 0.0;
                    reader.ReadDouble(entryKey + "Value", ref lastReadValue);
                    lastReadCount = 0;
                    reader.ReadInt32(entryKey + "Count", ref lastReadCount);
                    opeMaxCurrentsDictionary[lastReadValue] = lastReadCount;
                    p = p + 1;
                }
                while (p < lastReadOpeMaxCurrentCount);
            }
            constructionSections.Clear();
            lastReadConstructionSectionCount = 0;
            reader.ReadInt32(key + "ConstructionSectionCount", ref lastReadConstructionSectionCount);
            int q;
            if (0 < lastReadConstructionSectionCount)
            {
                q = 0;
                do
                {
                    lastReadName = null;
                    if (reader.ReadString(key + "ConstructionSection." + q, ref lastReadName))
                    {
                        constructionSections.Add(lastReadName);
                    }
                    q = q + 1;
                }
                while (q < lastReadConstructionSectionCount);
            }
            startMethods.Clear();
            lastReadStartMethodCount = 0;
            reader.ReadInt32(key + "StartMethodCount", ref lastReadStartMethodCount);
            int r;
            if (0 < lastReadStartMethodCount)
            {
                r = 0;
                do
                {
                    lastReadName = null;
                    if (reader.ReadString(key + "StartMethod." + r, ref lastReadName))
                    {
                        startMethods.Add(lastReadName);
                    }
                    r = r + 1;
                }
                while (r < lastReadStartMethodCount);
            }
            // Entity entries are always appended, with 0 for any ID the reader does not assign.
            // The list length therefore equals the stored count whenever that count is positive.
            machineEntityList.Clear();
            lastReadEntityCount = 0;
            reader.ReadInt32(key + "EntityCount", ref lastReadEntityCount);
            int s;
            if (0 < lastReadEntityCount)
            {
                s = 0;
                do
                {
                    string entryKey;
                    uint lastReadExternalID;
                    uint lastReadEntityID;
                    EntityKey lastReadEntityKey;
                    entryKey = key + "Entity." + s + ".";
                    lastReadExternalID = 0U;
                    reader.ReadUInt32(entryKey + "ExternalID", ref lastReadExternalID);
                    lastReadEntityID = 0U;
                    reader.ReadUInt32(entryKey + "EntityID", ref lastReadEntityID);
                    // Both IDs are read before the key is built, so one entry's ExternalID and
                    // EntityID always come from the same index.
                    lastReadEntityKey = new EntityKey(lastReadExternalID, lastReadEntityID);
                    machineEntityList.Add(lastReadEntityKey);
                    s = s + 1;
                }
                while (s < lastReadEntityCount);
            }
            // Wire entities follow the machine-entity layout, prefixed with WireEntity.
            wireEntityList.Clear();
            lastReadWireEntityCount = 0;
            reader.ReadInt32(key + "WireEntityCount", ref lastReadWireEntityCount);
            int t;
            if (0 < lastReadWireEntityCount)
            {
                t = 0;
                do
                {
                    string entryKey;
                    uint lastReadExternalID;
                    uint lastReadEntityID;
                    EntityKey lastReadEntityKey;
                    entryKey = key + "WireEntity." + t + ".";
                    lastReadExternalID = 0U;
                    reader.ReadUInt32(entryKey + "ExternalID", ref lastReadExternalID);
                    lastReadEntityID = 0U;
                    reader.ReadUInt32(entryKey + "EntityID", ref lastReadEntityID);
                    lastReadEntityKey = new EntityKey(lastReadExternalID, lastReadEntityID);
                    wireEntityList.Add(lastReadEntityKey);
                    t = t + 1;
                }
                while (t < lastReadWireEntityCount);
            }
        }

        /// <summary>
        /// Stores every member under the prefix, using exactly the names Read looks up, with each
        /// group's count written alongside its indexed entries. String and entity indices run from
        /// 0 in list order, so Read returns them in the same order. Table entries are numbered in
        /// key enumeration order, which is harmless because Read turns them back into keys.
        /// </summary>
        public void Write(DictionaryWriter writer, string key)
        {
            writer.WriteDouble(key + "LoadCapacityVA", LoadCapacityVA);
            writer.WriteDouble(key + "LoadCapacityW", LoadCapacityW);
            // The count stored is the collection's Count, matching the number of indexed entries
            // the loop writes, so Read's loop finds each one.
            writer.WriteInt32(key + "LoadNameCount", loadNames.Count);
            int i = 0;
            foreach (string loadName in loadNames)
            {
                writer.WriteString(key + "LoadName." + i, loadName);
                i = i + 1;
            }
            writer.WriteInt32(key + "PartsCodeCount", partsCodes.Count);
            int j = 0;
            foreach (string partsCode in partsCodes)
            {
                writer.WriteString(key + "PartsCode." + j, partsCode);
                j = j + 1;
            }
            writer.WriteInt32(key + "PartsItemNameCount", partsItemNames.Count);
            int k = 0;
            foreach (string partsItemName in partsItemNames)
            {
                writer.WriteString(key + "PartsItemName." + k, partsItemName);
                k = k + 1;
            }
            writer.WriteInt32(key + "LoadCapacityIndividualVACount", loadCapacityDictionaryVA.Count);
            int l = 0;
            // Keys are enumerated and each count is looked up by key. Dictionary keys are
            // distinct, so no Value is written twice and Read rebuilds the same table.
            foreach (double value in loadCapacityDictionaryVA.Keys)
            {
                string entryKey;
                int count;
                entryKey = key + "LoadCapacityIndividualVA." + l + ".";
                writer.WriteDouble(entryKey + "Value", value);
                count = loadCapacityDictionaryVA[value];
                writer.WriteInt32(entryKey + "Count", count);
                l = l + 1;
            }
            writer.WriteInt32(key + "LoadCapacityIndividualWCount", loadCapacityDictionaryW.Count);
            int m = 0;
            foreach (double value in loadCapacityDictionaryW.Keys)
            {
                string entryKey;
                int count;
                entryKey = key + "LoadCapacityIndividualW." + m + ".";
                writer.WriteDouble(entryKey + "Value", value);
                count = loadCapacityDictionaryW[value];
                writer.WriteInt32(entryKey + "Count", count);
                m = m + 1;
            }
            writer.WriteInt32(key + "PhaseCount", phases.Count);
            int n = 0;
            foreach (string phase in phases)
            {
                writer.WriteString(key + "Phase." + n, phase);
                n = n + 1;
            }
            writer.WriteInt32(key + "VoltageCount", voltageDictionary.Count);
            int o = 0;
            foreach (double value in voltageDictionary.Keys)
            {
                string entryKey;
                int count;
                entryKey = key + "Voltage." + o + ".";
                writer.WriteDouble(entryKey + "Value", value);
                count = voltageDictionary[value];
                writer.WriteInt32(entryKey + "Count", count);
                o = o + 1;
            }
            writer.WriteInt32(key + "OpeMaxCurrentCount", opeMaxCurrentsDictionary.Count);
            int p = 0;
            foreach (double value in opeMaxCurrentsDictionary.Keys)
            {
                string entryKey;
                int count;
                entryKey = key + "OpeMaxCurrent." + p + ".";
                writer.WriteDouble(entryKey + "Value", value);
                count = opeMaxCurrentsDictionary[value];
                writer.WriteInt32(entryKey + "Count", count);
                p = p + 1;
            }
            writer.WriteInt32(key + "ConstructionSectionCount", constructionSections.Count);
            int q = 0;
            foreach (string constructionSection in constructionSections)
            {
                writer.WriteString(key + "ConstructionSection." + q, constructionSection);
                q = q + 1;
            }
            writer.WriteInt32(key + "StartMethodCount", startMethods.Count);
            int r = 0;
            foreach (string startMethod in startMethods)
            {
                writer.WriteString(key + "StartMethod." + r, startMethod);
                r = r + 1;
            }
            // Machine entities are stored under Entity, not MachineEntity, so Read must use the
            // same name to find them.
            writer.WriteInt32(key + "EntityCount", machineEntityList.Count);
            int s = 0;
            foreach (EntityKey entityKey in machineEntityList)
            {
                string entryKey;
                entryKey = key + "Entity." + s + ".";
                writer.WriteUInt32(entryKey + "ExternalID", entityKey.ExternalID);
                writer.WriteUInt32(entryKey + "EntityID", entityKey.EntityID);
                s = s + 1;
            }
            writer.WriteInt32(key + "WireEntityCount", wireEntityList.Count);
            int t = 0;
            foreach (EntityKey entityKey in wireEntityList)
            {
                string entryKey;
                entryKey = key + "WireEntity." + t + ".";
                writer.WriteUInt32(entryKey + "ExternalID", entityKey.ExternalID);
                writer.WriteUInt32(entryKey + "EntityID", entityKey.EntityID);
                t = t + 1;
            }
        }

        /// <summary>
        /// Makes this instance's contents match the source's, member by member, while keeping this
        /// instance's own collection objects. Each target collection is cleared before its
        /// counterpart is read, so the source must be another instance: passing this one would
        /// leave each collection empty.
        /// </summary>
        public void Copy(AutoSumEquipmentInfo autoSumEquipmentInfo)
        {
            LoadCapacityVA = autoSumEquipmentInfo.LoadCapacityVA;
            LoadCapacityW = autoSumEquipmentInfo.LoadCapacityW;
            partsCodes.Clear();
            partsCodes.AddRange(autoSumEquipmentInfo.partsCodes);
            partsItemNames.Clear();
            partsItemNames.AddRange(autoSumEquipmentInfo.partsItemNames);
            loadNames.Clear();
            loadNames.AddRange(autoSumEquipmentInfo.loadNames);
            loadCapacityDictionaryVA.Clear();
            // Tables are refilled entry by entry through the indexer because they are filled in
            // place rather than replaced by the source's objects.
            foreach (double value in autoSumEquipmentInfo.loadCapacityDictionaryVA.Keys)
            {
                loadCapacityDictionaryVA[value] = autoSumEquipmentInfo.loadCapacityDictionaryVA[value];
            }
            loadCapacityDictionaryW.Clear();
            foreach (double value in autoSumEquipmentInfo.loadCapacityDictionaryW.Keys)
            {
                loadCapacityDictionaryW[value] = autoSumEquipmentInfo.loadCapacityDictionaryW[value];
            }
            phases.Clear();
            phases.AddRange(autoSumEquipmentInfo.phases);
            voltageDictionary.Clear();
            foreach (double value in autoSumEquipmentInfo.voltageDictionary.Keys)
            {
                voltageDictionary[value] = autoSumEquipmentInfo.voltageDictionary[value];
            }
            opeMaxCurrentsDictionary.Clear();
            foreach (double value in autoSumEquipmentInfo.opeMaxCurrentsDictionary.Keys)
            {
                opeMaxCurrentsDictionary[value] = autoSumEquipmentInfo.opeMaxCurrentsDictionary[value];
            }
            constructionSections.Clear();
            constructionSections.AddRange(autoSumEquipmentInfo.constructionSections);
            startMethods.Clear();
            startMethods.AddRange(autoSumEquipmentInfo.startMethods);
            // Entity keys are added in the source's order, so Equals, which compares positions,
            // holds between the two after the copy.
            machineEntityList.Clear();
            machineEntityList.AddRange(autoSumEquipmentInfo.machineEntityList);
            wireEntityList.Clear();
            wireEntityList.AddRange(autoSumEquipmentInfo.wireEntityList);
        }

        /// <summary>
        /// Returns a new instance with its own collections, filled through Copy. Adding to or
        /// clearing a collection on either instance afterwards does not change the other.
        /// </summary>
        public AutoSumEquipmentInfo Clone()
        {
            AutoSumEquipmentInfo newAutoSumEquipmentInfo = new AutoSumEquipmentInfo();
            newAutoSumEquipmentInfo.Copy(this);
            return newAutoSumEquipmentInfo;
        }

        /// <summary>
        /// Merges the argument into this instance and only reads the argument. Totals are added,
        /// and each string collection gains the argument's strings it lacks, appended in the
        /// argument's order after the existing ones. Tables add counts per matching key, and entity
        /// lists are concatenated.
        /// </summary>
        public void Sum(AutoSumEquipmentInfo autoSumEquipmentInfo)
        {
            // Example: VA totals of 1500.0 and 800.0 give 2300.0; the W total is added the same
            // way.
            LoadCapacityVA = autoSumEquipmentInfo.LoadCapacityVA + LoadCapacityVA;
            LoadCapacityW = autoSumEquipmentInfo.LoadCapacityW + LoadCapacityW;
            // Uniting by Contains keeps each string once: ["A","B"] summed with ["B","C"] gives
            // ["A","B","C"]. A string repeated inside the argument is also added only once, since
            // each Add is visible to the next Contains check.
            foreach (string loadName in autoSumEquipmentInfo.loadNames)
            {
                if (!loadNames.Contains(loadName))
                {
                    loadNames.Add(loadName);
                }
            }
            foreach (string partsCode in autoSumEquipmentInfo.partsCodes)
            {
                if (!partsCodes.Contains(partsCode))
                {
                    partsCodes.Add(partsCode);
                }
            }
            foreach (string partsItemName in autoSumEquipmentInfo.partsItemNames)
            {
                if (!partsItemNames.Contains(partsItemName))
                {
                    partsItemNames.Add(partsItemName);
                }
            }
            // Counts for equal values are added and new values are inserted: {100.0: 2} summed
            // with {100.0: 3, 200.0: 1} gives {100.0: 5, 200.0: 1}. Keys match only on exactly
            // equal doubles, so 100.0 and 100.0000001 stay separate entries.
            foreach (double value in autoSumEquipmentInfo.loadCapacityDictionaryVA.Keys)
            {
                if (loadCapacityDictionaryVA.ContainsKey(value))
                {
                    loadCapacityDictionaryVA[value] = autoSumEquipmentInfo.loadCapacityDictionaryVA[value] + loadCapacityDictionaryVA[value];
                }
                else
                {
                    loadCapacityDictionaryVA[value] = autoSumEquipmentInfo.loadCapacityDictionaryVA[value];
                }
            }
            foreach (double value in autoSumEquipmentInfo.loadCapacityDictionaryW.Keys)
            {
                if (loadCapacityDictionaryW.ContainsKey(value))
                {
                    loadCapacityDictionaryW[value] = autoSumEquipmentInfo.loadCapacityDictionaryW[value] + loadCapacityDictionaryW[value];
                }
                else
                {
                    loadCapacityDictionaryW[value] = autoSumEquipmentInfo.loadCapacityDictionaryW[value];
                }
            }
            // Phases, construction sections and start methods are united the same way as the
            // string collections above.
            foreach (string phase in autoSumEquipmentInfo.phases)
            {
                if (!phases.Contains(phase))
                {
                    phases.Add(phase);
                }
            }
            // Voltage and operating-current tables add counts per key, exactly like the capacity
            // tables.
            foreach (double value in autoSumEquipmentInfo.voltageDictionary.Keys)
            {
                if (voltageDictionary.ContainsKey(value))
                {
                    voltageDictionary[value] = autoSumEquipmentInfo.voltageDictionary[value] + voltageDictionary[value];
                }
                else
                {
                    voltageDictionary[value] = autoSumEquipmentInfo.voltageDictionary[value];
                }
            }
            foreach (double value in autoSumEquipmentInfo.opeMaxCurrentsDictionary.Keys)
            {
                if (opeMaxCurrentsDictionary.ContainsKey(value))
                {
                    opeMaxCurrentsDictionary[value] = autoSumEquipmentInfo.opeMaxCurrentsDictionary[value] + opeMaxCurrentsDictionary[value];
                }
                else
                {
                    opeMaxCurrentsDictionary[value] = autoSumEquipmentInfo.opeMaxCurrentsDictionary[value];
                }
            }
            foreach (string constructionSection in autoSumEquipmentInfo.constructionSections)
            {
                if (!constructionSections.Contains(constructionSection))
                {
                    constructionSections.Add(constructionSection);
                }
            }
            foreach (string startMethod in autoSumEquipmentInfo.startMethods)
            {
                if (!startMethods.Contains(startMethod))
                {
                    startMethods.Add(startMethod);
                }
            }
            // Appended as they are, so summing two instances that share an entity key lists it
            // twice, and the lists grow with every call to Sum.
            machineEntityList.AddRange(autoSumEquipmentInfo.machineEntityList);
            wireEntityList.AddRange(autoSumEquipmentInfo.wireEntityList);
        }

        /// <summary>
        /// Compares every member. Totals and table keys use exact double equality, table counts are
        /// compared per key, entity lists position by position, and string collections through
        /// IsEqual. Sizes of the tables and entity lists are checked first. This lets the later
        /// loops index the other instance's lists without going out of range, and makes checking
        /// only this side's keys enough, since equal sizes plus every key being found means the key
        /// sets match.
        /// </summary>
        public override bool Equals(object obj)
        {
            AutoSumEquipmentInfo lastReadAutoSumEquipmentInfo = obj as AutoSumEquipmentInfo;
            if (lastReadAutoSumEquipmentInfo == null)
            {
                return false;
            }
            // Plain != on doubles, so totals of 0.1 + 0.2 and 0.3 count as different, and two NaN
            // totals also compare unequal.
            if (LoadCapacityVA != lastReadAutoSumEquipmentInfo.LoadCapacityVA)
            {
                return false;
            }
            if (LoadCapacityW != lastReadAutoSumEquipmentInfo.LoadCapacityW)
            {
                return false;
            }
            if (loadCapacityDictionaryVA.Count != lastReadAutoSumEquipmentInfo.loadCapacityDictionaryVA.Count)
            {
                return false;
            }
            if (loadCapacityDictionaryW.Count != lastReadAutoSumEquipmentInfo.loadCapacityDictionaryW.Count)
            {
                return false;
            }
            if (voltageDictionary.Count != lastReadAutoSumEquipmentInfo.voltageDictionary.Count)
            {
                return false;
            }
            if (opeMaxCurrentsDictionary.Count != lastReadAutoSumEquipmentInfo.opeMaxCurrentsDictionary.Count)
            {
                return false;
            }
            if (machineEntityList.Count != lastReadAutoSumEquipmentInfo.machineEntityList.Count)
            {
                return false;
            }
            if (wireEntityList.Count != lastReadAutoSumEquipmentInfo.wireEntityList.Count)
            {
                return false;
            }
            // A key missing on the other side returns false before the indexer is reached, so the
            // lookup on the next check cannot throw.
            foreach (double value in loadCapacityDictionaryVA.Keys)
            {
                if (!lastReadAutoSumEquipmentInfo.loadCapacityDictionaryVA.ContainsKey(value))
                {
                    return false;
                }
                if (loadCapacityDictionaryVA[value] != lastReadAutoSumEquipmentInfo.loadCapacityDictionaryVA[value])
                {
                    return false;
                }
            }
            foreach (double value in loadCapacityDictionaryW.Keys)
            {
                if (!lastReadAutoSumEquipmentInfo.loadCapacityDictionaryW.ContainsKey(value))
                {
                    return false;
                }
                if (loadCapacityDictionaryW[value] != lastReadAutoSumEquipmentInfo.loadCapacityDictionaryW[value])
                {
                    return false;
                }
            }
            // Order matters: the same keys in a different order make the instances unequal. This
            // matches Write and Read, which keep list order.
            for (int i = 0; i < machineEntityList.Count; i++)
            {
                if (machineEntityList[i] != lastReadAutoSumEquipmentInfo.machineEntityList[i])
                {
                    return false;
                }
            }
            for (int i = 0; i < wireEntityList.Count; i++)
            {
                if (wireEntityList[i] != lastReadAutoSumEquipmentInfo.wireEntityList[i])
                {
                    return false;
                }
            }
            if (!loadNames.IsEqual(lastReadAutoSumEquipmentInfo.loadNames))
            {
                return false;
            }
            if (!partsCodes.IsEqual(lastReadAutoSumEquipmentInfo.partsCodes))
            {
                return false;
            }
            if (!partsItemNames.IsEqual(lastReadAutoSumEquipmentInfo.partsItemNames))
            {
                return false;
            }
            if (!phases.IsEqual(lastReadAutoSumEquipmentInfo.phases))
            {
                return false;
            }
            // Voltage and operating-current tables are checked like the capacity tables, but only
            // after the string collections, so a string mismatch returns false before these loops
            // run.
            foreach (double value in voltageDictionary.Keys)
            {
                if (!lastReadAutoSumEquipmentInfo.voltageDictionary.ContainsKey(value))
                {
                    return false;
                }
                if (voltageDictionary[value] != lastReadAutoSumEquipmentInfo.voltageDictionary[value])
                {
                    return false;
                }
            }
            foreach (double value in opeMaxCurrentsDictionary.Keys)
            {
                if (!lastReadAutoSumEquipmentInfo.opeMaxCurrentsDictionary.ContainsKey(value))
                {
                    return false;
                }
                if (opeMaxCurrentsDictionary[value] != lastReadAutoSumEquipmentInfo.opeMaxCurrentsDictionary[value])
                {
                    return false;
                }
            }
            if (!constructionSections.IsEqual(lastReadAutoSumEquipmentInfo.constructionSections))
            {
                return false;
            }
            return startMethods.IsEqual(lastReadAutoSumEquipmentInfo.startMethods);
        }
    }
}
