/*
 * Keeps one equipment summary made of four running totals (load capacity in VA and W, rated and
 * maximum current sums), nine string lists, five tallies that map a distinct number to how many
 * times it was counted, and two lists of entity keys. Read and Write flatten every member into
 * named entries under a caller-given prefix. Each collection is stored as a count followed by
 * indexed items, so the two methods must keep the same entry names for data to round-trip. In Sum
 * the totals add, string lists gain only the values they lack, tallies add counts for matching
 * numbers, and entity lists are appended as they are. Copy and Clone duplicate an instance, and
 * Equals compares every member.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections.Specialized;
using System.Web.UI;
using SpreadsheetGear;

namespace ValleLia.Tools {
    /// <summary>
    /// An instance starts with zero totals and empty collections. It gets its contents in one of
    /// four ways: callers write through the collection properties and the public total fields, Read
    /// loads them, Copy duplicates another instance, or Sum accumulates other instances into this
    /// one.
    /// </summary>
    public class ElectricBoardManagementAutoSumEquipmentInfo {
        //負荷名称
        private StringCollection loadNames;
        //部品コード
        private StringCollection partsCodes;
        //部品品名
        private StringCollection partsItemNames;
        //回路番号の添え字リスト
        private StringCollection circuitNumberSubscriptList;
        //回路番号の添え字リスト2
        private StringCollection circuitNumberSubscript2List;
        //回路番号の添え字リスト3
        private StringCollection circuitNumberSubscript3List;
        //負荷容量[VA]
        private Dictionary<double, int> loadCapacityDictionaryVA;
        //負荷容量[W]
        private Dictionary<double, int> loadCapacityDictionaryW;
        //相
        private StringCollection phases;
        //電圧
        private Dictionary<double, int> voltageDictionary;
        //計算用定格電流
        private Dictionary<double, int> opeRatedCurrentsDictionary;
        //計算用最大電流
        private Dictionary<double, int> opeMaxCurrentsDictionary;
        //工事区分
        private StringCollection constructionSections;
        //起動方式
        private StringCollection startMethods;

        //外部ID、参照ID、設備リスト
        private List<EntityKey> machineEntityList;
        //外部ID、参照ID、配線・器具リスト
        private List<EntityKey> wireEntityList;

        // 負荷容量[VA]
        public double LoadCapacityVA;
        // 負荷容量[W]
        public double LoadCapacityW;
        // 計算用定格電流合計
        public double OpeRatedCurrentAllSum;
        // 計算用最大電流合計
        public double OpeMaxCurrentAllSum;

        /// <summary>
        /// Creates every collection once. No method assigns these fields again; the methods only
        /// clear and refill them. A reference obtained from a property therefore stays attached to
        /// this instance for its whole life.
        /// </summary>
        public ElectricBoardManagementAutoSumEquipmentInfo() {
            this.loadNames = new StringCollection();
            this.partsCodes = new StringCollection();
            this.partsItemNames = new StringCollection();

            // The three subscript lists are separate collections. Read, Write, Copy, Sum and
            // Equals handle each one the same way as the other string lists, each under its own
            // entry name.
            this.circuitNumberSubscriptList = new StringCollection();
            this.circuitNumberSubscript2List = new StringCollection();
            this.circuitNumberSubscript3List = new StringCollection();
            // Each Dictionary<double, int> is a tally: the key is a numeric value and the int is
            // how many times that value was counted. This is why Sum adds the ints for a shared
            // key instead of replacing them.
            this.loadCapacityDictionaryVA = new Dictionary<double, int>();
            this.loadCapacityDictionaryW = new Dictionary<double, int>();
            this.phases = new StringCollection();
            this.voltageDictionary = new Dictionary<double, int>();
            this.opeRatedCurrentsDictionary = new Dictionary<double, int>();
            this.opeMaxCurrentsDictionary = new Dictionary<double, int>();
            this.constructionSections = new StringCollection();
            this.startMethods = new StringCollection();

            // Entity lists hold EntityKey pairs of an external ID and an entity ID. Unlike the
            // string lists, they keep duplicates, because Sum appends to them without checking.
            this.machineEntityList = new List<EntityKey>();
            this.wireEntityList = new List<EntityKey>();
        }

        //負荷名称
        public StringCollection LoadNames {
            get {
                // The getter returns the instance's own collection, not a copy. Anything a caller
                // adds or removes through it is what Write, Sum, Copy and Equals will later see.
                return this.loadNames;
            }
        }

        //部品コード
        public StringCollection PartsCodes {
            get {
                return this.partsCodes;
            }
        }

        //部品品名
        public StringCollection PartsItemNames {
            get {
                return this.partsItemNames;
            }
        }

        //回路番号の添え字リスト
        public StringCollection CircuitNumberSubscriptList {
            get {
                return this.circuitNumberSubscriptList;
            }
        }

        //回路番号の添え字リスト2
        public StringCollection CircuitNumberSubscript2List {
            get {
                return this.circuitNumberSubscript2List;
            }
        }

        //回路番号の添え字リスト3
        public StringCollection CircuitNumberSubscript3List {
            get {
                return this.circuitNumberSubscript3List;
            }
        }

        //負荷容量[VA]
        public Dictionary<double, int> LoadCapacityDictionaryVA {
            get {
                // Tally keys are matched by exact double equality. For example, 100.0 and
                // 100.00000001 become two separate entries, each with its own count.
                return this.loadCapacityDictionaryVA;
            }
        }

        //負荷容量[W]
        public Dictionary<double, int> LoadCapacityDictionaryW {
            get {
                return this.loadCapacityDictionaryW;
            }
        }

        //相
        public StringCollection Phases {
            get {
                return this.phases;
            }
        }

        //電圧
        public Dictionary<double, int> VoltageDictionary {
            get {
                return this.voltageDictionary;
            }
        }

        //計算用定格電流
        public Dictionary<double, int> OpeRatedCurrentDictionary {
            get {
                return this.opeRatedCurrentsDictionary;
            }
        }

        //計算用最大電流
        public Dictionary<double, int> OpeMaxCurrentDictionary {
            get {
                return this.opeMaxCurrentsDictionary;
            }
        }

        //工事区分
        public StringCollection ConstructionSections {
            get {
                return this.constructionSections;
            }
        }

        //起動方式
        public StringCollection StartMethods {
            get {
                return this.startMethods;
            }
        }

        //エンティティリスト
        public List<EntityKey> MachineEntityList {
            get {
                // This list is returned live like the other properties. Read and Write store its
                // entries under the "Entity." prefix, with "EntityCount" as the count entry.
                return this.machineEntityList;
            }
        }
        /// <summary>
        /// Exposes the wire list field under a different property name. Its entries are stored
        /// under "WireEntity." with "WireEntityCount", kept apart from the machine list.
        /// </summary>
        public List<EntityKey> WireAndFixtureEntityList {
            get {
                return this.wireEntityList;
            }
        }

        /// <summary>
        /// Replaces this instance's contents with the entries found under the given prefix. The
        /// totals are read first; then each collection is cleared and refilled from its count entry
        /// and that many indexed entries. If the reader leaves a ref argument unchanged when a name
        /// is missing, a collection with no count entry ends up empty, because its count stays 0
        /// and the loop runs zero times.
        /// </summary>
        public void Read(DictionaryReader reader, string key) {
            // Each total is zeroed before its read. If the reader does not assign the ref
            // argument, the field then holds 0 rather than the value it had before the call.
            this.LoadCapacityVA = 0;
            reader.ReadDouble(key + "LoadCapacityVA", ref this.LoadCapacityVA);
            this.LoadCapacityW = 0;
            reader.ReadDouble(key + "LoadCapacityW", ref this.LoadCapacityW);
            this.OpeRatedCurrentAllSum = 0;
            reader.ReadDouble(key + "OpeRatedCurrentAllSum", ref this.OpeRatedCurrentAllSum);
            this.OpeMaxCurrentAllSum = 0;
            reader.ReadDouble(key + "OpeMaxCurrentAllSum", ref this.OpeMaxCurrentAllSum);

            this.loadNames.Clear();
            int loadNameCount = 0;
            // The count entry decides how many indexed names are tried. With key "P." this reads
            // "P.LoadNameCount" and then "P.LoadName.0", "P.LoadName.1" and so on.
            reader.ReadInt32(key + "LoadNameCount", ref loadNameCount);
            for (int loadNameIndex = 0; loadNameIndex < loadNameCount; loadNameIndex++) {
                string loadName = null;
                // Only items the reader reports as found are added, so a missing index is skipped
                // and later items move up. For example, with a count of 3 and no entry at index 1,
                // the list holds the items from indexes 0 and 2 at positions 0 and 1.
                if (reader.ReadString(key + "LoadName." + loadNameIndex, ref loadName)) {
                    this.loadNames.Add(loadName);
                }
            }

            this.partsCodes.Clear();
            int partsCodeCount = 0;
            reader.ReadInt32(key + "PartsCodeCount", ref partsCodeCount);
            for (int partsCodeIndex = 0; partsCodeIndex < partsCodeCount; partsCodeIndex++) {
                // The local is named loadName in every string loop, but it holds the item of the
                // list being read; here that is a parts code.
                string loadName = null;
                if (reader.ReadString(key + "PartsCode." + partsCodeIndex, ref loadName)) {
                    this.partsCodes.Add(loadName);
                }
            }

            this.partsItemNames.Clear();
            int partsItemNameCount = 0;
            reader.ReadInt32(key + "PartsItemNameCount", ref partsItemNameCount);
            for (int partsItemNameIndex = 0; partsItemNameIndex < partsItemNameCount; partsItemNameIndex++) {
                string loadName = null;
                if (reader.ReadString(key + "PartsItemName." + partsItemNameIndex, ref loadName)) {
                    this.partsItemNames.Add(loadName);
                }
            }

            // Each subscript list has its own count entry and item prefix and is read
            // independently of the other two, so one list can be longer than another.
            this.circuitNumberSubscriptList.Clear();
            int circuitNumberSubscriptCount = 0;
            reader.ReadInt32(key + "CircuitNumberSubscriptCount", ref circuitNumberSubscriptCount);
            for (int circuitNumberSubscriptCountIndex = 0; circuitNumberSubscriptCountIndex < circuitNumberSubscriptCount; circuitNumberSubscriptCountIndex++) {
                string loadName = null;
                if (reader.ReadString(key + "CircuitNumberSubscript." + circuitNumberSubscriptCountIndex, ref loadName)) {
                    this.circuitNumberSubscriptList.Add(loadName);
                }
            }
            this.circuitNumberSubscript2List.Clear();
            int circuitNumberSubscript2Count = 0;
            reader.ReadInt32(key + "CircuitNumberSubscript2Count", ref circuitNumberSubscript2Count);
            for (int circuitNumberSubscript2CountIndex = 0; circuitNumberSubscript2CountIndex < circuitNumberSubscript2Count; circuitNumberSubscript2CountIndex++) {
                string loadName = null;
                if (reader.ReadString(key + "CircuitNumberSubscript2." + circuitNumberSubscript2CountIndex, ref loadName)) {
                    this.circuitNumberSubscript2List.Add(loadName);
                }
            }
            this.circuitNumberSubscript3List.Clear();
            int circuitNumberSubscript3Count = 0;
            reader.ReadInt32(key + "CircuitNumberSubscript3Count", ref circuitNumberSubscript3Count);
            for (int circuitNumberSubscript3CountIndex = 0; circuitNumberSubscript3CountIndex < circuitNumberSubscript3Count; circuitNumberSubscript3CountIndex++) {
                string loadName = null;
                if (reader.ReadString(key + "CircuitNumberSubscript3." + circuitNumberSubscript3CountIndex, ref loadName)) {
                    this.circuitNumberSubscript3List.Add(loadName);
                }
            }

            this.loadCapacityDictionaryVA.Clear();
            int loadCapacityIndividualVACount = 0;
            reader.ReadInt32(key + "LoadCapacityIndividualVACount", ref loadCapacityIndividualVACount);
            for (int loadCapacityIndividualVACountIndex = 0; loadCapacityIndividualVACountIndex < loadCapacityIndividualVACount; loadCapacityIndividualVACountIndex++) {
                // string.Concat joins the prefix, the name, the index and a dot. With key "P.",
                // the first pair is read from "P.LoadCapacityIndividualVA.0.Value" and
                // "P.LoadCapacityIndividualVA.0.Count".
                string loadCapacityKey = string.Concat(key, "LoadCapacityIndividualVA.", loadCapacityIndividualVACountIndex, ".");

                double value = 0;
                reader.ReadDouble(loadCapacityKey + "Value", ref value);
                int count = 0;
                reader.ReadInt32(loadCapacityKey + "Count", ref count);

                // The indexer assigns rather than adds. If two indexed entries carry the same
                // value, the later count replaces the earlier one and no exception is thrown, so
                // the dictionary can end with fewer keys than the stored count.
                this.loadCapacityDictionaryVA[value] = count;
            }

            this.loadCapacityDictionaryW.Clear();
            int loadCapacityIndividualWCount = 0;
            reader.ReadInt32(key + "LoadCapacityIndividualWCount", ref loadCapacityIndividualWCount);
            for (int loadCapacityIndividualWCountIndex = 0; loadCapacityIndividualWCountIndex < loadCapacityIndividualWCount; loadCapacityIndividualWCountIndex++) {
                string loadCapacityKey = string.Concat(key, "LoadCapacityIndividualW.", loadCapacityIndividualWCountIndex, ".");

                double value = 0;
                reader.ReadDouble(loadCapacityKey + "Value", ref value);
                int count = 0;
                reader.ReadInt32(loadCapacityKey + "Count", ref count);

                this.loadCapacityDictionaryW[value] = count;
            }
            // Phases form a plain string list, stored with the same count-then-index scheme as the
            // load names.
            this.phases.Clear();
            int phaseCount = 0;
            reader.ReadInt32(key + "PhaseCount", ref phaseCount);
            for (int phaseCountIndex = 0; phaseCountIndex < phaseCount; phaseCountIndex++) {
                string loadName = null;
                if (reader.ReadString(key + "Phase." + phaseCountIndex, ref loadName)) {
                    this.phases.Add(loadName);
                }
            }

            // The voltage, rated current and maximum current tallies use the same Value/Count pair
            // layout as the capacity tallies.
            this.voltageDictionary.Clear();
            int voltageCount = 0;
            reader.ReadInt32(key + "VoltageCount", ref voltageCount);
            for (int voltageCountIndex = 0; voltageCountIndex < voltageCount; voltageCountIndex++) {
                string voltageKey = string.Concat(key, "Voltage.", voltageCountIndex, ".");

                double value = 0;
                reader.ReadDouble(voltageKey + "Value", ref value);
                int count = 0;
                reader.ReadInt32(voltageKey + "Count", ref count);

                this.voltageDictionary[value] = count;
            }

            // The local is named voltageKey here and in the next loop, but the prefix it builds is
            // "OpeRatedCurrent.", which matches what Write stores for this tally.
            this.opeRatedCurrentsDictionary.Clear();
            int opeRatedCurrentCount = 0;
            reader.ReadInt32(key + "OpeRatedCurrentCount", ref opeRatedCurrentCount);
            for (int opeRatedCurrentCountIndex = 0; opeRatedCurrentCountIndex < opeRatedCurrentCount; opeRatedCurrentCountIndex++) {
                string voltageKey = string.Concat(key, "OpeRatedCurrent.", opeRatedCurrentCountIndex, ".");

                double value = 0;
                reader.ReadDouble(voltageKey + "Value", ref value);
                int count = 0;
                reader.ReadInt32(voltageKey + "Count", ref count);

                this.opeRatedCurrentsDictionary[value] = count;
            }

            this.opeMaxCurrentsDictionary.Clear();
            int opeMaxCurrentCount = 0;
            reader.ReadInt32(key + "OpeMaxCurrentCount", ref opeMaxCurrentCount);
            for (int opeMaxCurrentCountIndex = 0; opeMaxCurrentCountIndex < opeMaxCurrentCount; opeMaxCurrentCountIndex++) {
                string voltageKey = string.Concat(key, "OpeMaxCurrent.", opeMaxCurrentCountIndex, ".");

                double value = 0;
                reader.ReadDouble(voltageKey + "Value", ref value);
                int count = 0;
                reader.ReadInt32(voltageKey + "Count", ref count);

                this.opeMaxCurrentsDictionary[value] = count;
            }

            this.constructionSections.Clear();
            int constructionSectionCount = 0;
            reader.ReadInt32(key + "ConstructionSectionCount", ref constructionSectionCount);
            for (int constructionSectionCountIndex = 0; constructionSectionCountIndex < constructionSectionCount; constructionSectionCountIndex++) {
                string loadName = null;
                if (reader.ReadString(key + "ConstructionSection." + constructionSectionCountIndex, ref loadName)) {
                    this.constructionSections.Add(loadName);
                }
            }
            this.startMethods.Clear();
            int startMethodCount = 0;
            reader.ReadInt32(key + "StartMethodCount", ref startMethodCount);
            for (int startMethodCountIndex = 0; startMethodCountIndex < startMethodCount; startMethodCountIndex++) {
                string loadName = null;
                if (reader.ReadString(key + "StartMethod." + startMethodCountIndex, ref loadName)) {
                    this.startMethods.Add(loadName);
                }
            }

            // Every indexed entity is added whether its IDs were found or not; there is no success
            // check as in the string loops. For a positive count, the list ends with exactly that
            // many entries.
            this.machineEntityList.Clear();
            int entityCount = 0;
            reader.ReadInt32(key + "EntityCount", ref entityCount);
            for (int entityCountIndex = 0; entityCountIndex < entityCount; entityCountIndex++) {
                string entityKey = string.Concat(key, "Entity.", entityCountIndex, ".");

                uint externalID = 0;
                reader.ReadUInt32(entityKey + "ExternalID", ref externalID);
                uint entityID = 0;
                reader.ReadUInt32(entityKey + "EntityID", ref entityID);
                // Each key is rebuilt from its two stored IDs, and the list order follows the
                // indexes. The order matters because Equals compares entity lists position by
                // position.
                EntityKey entityKeyObject = new EntityKey(externalID, entityID);
                this.machineEntityList.Add(entityKeyObject);
            }

            this.wireEntityList.Clear();
            int wireEntityCount = 0;
            reader.ReadInt32(key + "WireEntityCount", ref wireEntityCount);
            for (int wireEntityCountIndex = 0; wireEntityCountIndex < wireEntityCount; wireEntityCountIndex++) {
                string entityKey = string.Concat(key, "WireEntity.", wireEntityCountIndex, ".");

                uint externalID = 0;
                reader.ReadUInt32(entityKey + "ExternalID", ref externalID);
                uint entityID = 0;
                reader.ReadUInt32(entityKey + "EntityID", ref entityID);
                EntityKey entityKeyObject = new EntityKey(externalID, entityID);
                this.wireEntityList.Add(entityKeyObject);
            }

            // GC.KeepAlive(this) only keeps this instance reachable until this point; it changes
            // no data.
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// Stores every member under names built from the prefix, mirroring Read entry for entry. A
        /// count is written before each collection's items so that Read knows how many indexes to
        /// try. Indexed entries beyond the new count are not touched here, and Read never looks
        /// past the count.
        /// </summary>
        public void Write(DictionaryWriter writer, string key) {
            // The four totals are written as single doubles with no index.
            writer.WriteDouble(key + "LoadCapacityVA", this.LoadCapacityVA);
            writer.WriteDouble(key + "LoadCapacityW", this.LoadCapacityW);
            writer.WriteDouble(key + "OpeRatedCurrentAllSum", this.OpeRatedCurrentAllSum);
            writer.WriteDouble(key + "OpeMaxCurrentAllSum", this.OpeMaxCurrentAllSum);

            int loadNameIndex = 0;
            // StringCollection is walked with foreach, so a separate counter supplies the index.
            // It starts at 0 and rises by one per item, giving the same 0-based names that Read
            // tries.
            writer.WriteInt32(key + "LoadNameCount", this.loadNames.Count);
            foreach (string loadName in this.loadNames) {
                writer.WriteString(key + "LoadName." + loadNameIndex, loadName);
                loadNameIndex++;
            }

            int partsCodesIndex = 0;
            writer.WriteInt32(key + "PartsCodeCount", this.partsCodes.Count);
            foreach (string partsCode in this.partsCodes) {
                writer.WriteString(key + "PartsCode." + partsCodesIndex, partsCode);
                partsCodesIndex++;
            }

            int partsItemNameIndex = 0;
            writer.WriteInt32(key + "PartsItemNameCount", this.partsItemNames.Count);
            foreach (string partsItemName in this.partsItemNames) {
                writer.WriteString(key + "PartsItemName." + partsItemNameIndex, partsItemName);
                partsItemNameIndex++;
            }

            int circuitNumberSubscriptIndex = 0;
            writer.WriteInt32(key + "CircuitNumberSubscriptCount", this.circuitNumberSubscriptList.Count);
            foreach (string circuitNumberSubscript in this.circuitNumberSubscriptList) {
                writer.WriteString(key + "CircuitNumberSubscript." + circuitNumberSubscriptIndex, circuitNumberSubscript);
                circuitNumberSubscriptIndex++;
            }
            int circuitNumberSubscript2Index = 0;
            writer.WriteInt32(key + "CircuitNumberSubscript2Count", this.circuitNumberSubscript2List.Count);
            foreach (string circuitNumberSubscript2 in this.circuitNumberSubscript2List) {
                writer.WriteString(key + "CircuitNumberSubscript2." + circuitNumberSubscript2Index, circuitNumberSubscript2);
                circuitNumberSubscript2Index++;
            }
            int circuitNumberSubscript3Index = 0;
            writer.WriteInt32(key + "CircuitNumberSubscript3Count", this.circuitNumberSubscript3List.Count);
            foreach (string circuitNumberSubscript3 in this.circuitNumberSubscript3List) {
                writer.WriteString(key + "CircuitNumberSubscript3." + circuitNumberSubscript3Index, circuitNumberSubscript3);
                circuitNumberSubscript3Index++;
            }
            // Dictionary items have no stored position, so the index is just the order in which
            // Keys enumerates them. Read rebuilds the dictionary by value, so a different order on
            // a later write still reads back as the same tally.
            writer.WriteInt32(key + "LoadCapacityIndividualVACount", this.loadCapacityDictionaryVA.Count);
            int loadCapacityIndividualVAIndex = 0;
            foreach (double value in this.loadCapacityDictionaryVA.Keys) {
                string loadCapacityIndividualVAKey = string.Concat(key, "LoadCapacityIndividualVA.", loadCapacityIndividualVAIndex, ".");
                writer.WriteDouble(loadCapacityIndividualVAKey + "Value", value);
                // The count is looked up by the key being enumerated. Reading the dictionary while
                // enumerating its Keys is allowed because nothing is modified.
                int count = this.loadCapacityDictionaryVA[value];
                writer.WriteInt32(loadCapacityIndividualVAKey + "Count", count);
                loadCapacityIndividualVAIndex++;
            }
            writer.WriteInt32(key + "LoadCapacityIndividualWCount", this.loadCapacityDictionaryW.Count);
            int loadCapacityIndividualWIndex = 0;
            foreach (double value in this.loadCapacityDictionaryW.Keys) {
                string loadCapacityIndividualWKey = string.Concat(key, "LoadCapacityIndividualW.", loadCapacityIndividualWIndex, ".");
                writer.WriteDouble(loadCapacityIndividualWKey + "Value", value);
                int count = this.loadCapacityDictionaryW[value];
                writer.WriteInt32(loadCapacityIndividualWKey + "Count", count);
                loadCapacityIndividualWIndex++;
            }

            int phaseIndex = 0;
            writer.WriteInt32(key + "PhaseCount", this.phases.Count);
            foreach (string phase in this.phases) {
                writer.WriteString(key + "Phase." + phaseIndex, phase);
                phaseIndex++;
            }

            int voltageIndex = 0;
            writer.WriteInt32(key + "VoltageCount", this.voltageDictionary.Count);
            foreach (double value in this.voltageDictionary.Keys) {
                string voltageKey = string.Concat(key, "Voltage.", voltageIndex, ".");
                writer.WriteDouble(voltageKey + "Value", value);
                int count = this.voltageDictionary[value];
                writer.WriteInt32(voltageKey + "Count", count);
                voltageIndex++;
            }
            int opeRatedCurrentIndex = 0;
            writer.WriteInt32(key + "OpeRatedCurrentCount", this.opeRatedCurrentsDictionary.Count);
            foreach (double value in this.opeRatedCurrentsDictionary.Keys) {
                string opeRatedCurrentKey = string.Concat(key, "OpeRatedCurrent.", opeRatedCurrentIndex, ".");
                writer.WriteDouble(opeRatedCurrentKey + "Value", value);
                int count = this.opeRatedCurrentsDictionary[value];
                writer.WriteInt32(opeRatedCurrentKey + "Count", count);
                opeRatedCurrentIndex++;
            }
            int opeMaxCurrentIndex = 0;
            writer.WriteInt32(key + "OpeMaxCurrentCount", this.opeMaxCurrentsDictionary.Count);
            foreach (double value in this.opeMaxCurrentsDictionary.Keys) {
                string opeMaxCurrentKey = string.Concat(key, "OpeMaxCurrent.", opeMaxCurrentIndex, ".");
                writer.WriteDouble(opeMaxCurrentKey + "Value", value);
                int count = this.opeMaxCurrentsDictionary[value];
                writer.WriteInt32(opeMaxCurrentKey + "Count", count);
                opeMaxCurrentIndex++;
            }

            int constructionSectionIndex = 0;
            writer.WriteInt32(key + "ConstructionSectionCount", this.constructionSections.Count);
            foreach (string constructionSection in this.constructionSections) {
                writer.WriteString(key + "ConstructionSection." + constructionSectionIndex, constructionSection);
                constructionSectionIndex++;
            }
            int startMethodIndex = 0;
            writer.WriteInt32(key + "StartMethodCount", this.startMethods.Count);
            foreach (string startMethod in this.startMethods) {
                writer.WriteString(key + "StartMethod." + startMethodIndex, startMethod);
                startMethodIndex++;
            }


            // The machine entity count is written before its pairs, just as Read expects
            // "EntityCount" before the indexed "Entity." entries.
            writer.WriteInt32(key + "EntityCount", this.machineEntityList.Count);
            int entityIndex = 0;
            foreach (EntityKey entityKey in this.machineEntityList) {
                // Here the index is joined with "+" before Concat, but the name comes out the same
                // as in Read. With key "P.", the first machine entity goes to
                // "P.Entity.0.ExternalID" and "P.Entity.0.EntityID".
                string entityKeyKey = string.Concat(key, "Entity." + entityIndex, ".");
                writer.WriteUInt32(entityKeyKey + "ExternalID", entityKey.ExternalID);
                writer.WriteUInt32(entityKeyKey + "EntityID", entityKey.EntityID);
                entityIndex++;
            }
            writer.WriteInt32(key + "WireEntityCount", this.wireEntityList.Count);
            int wireEntityIndex = 0;
            foreach (EntityKey entityKey in this.wireEntityList) {
                string wireEntityKeyKey = string.Concat(key, "WireEntity." + wireEntityIndex, ".");
                writer.WriteUInt32(wireEntityKeyKey + "ExternalID", entityKey.ExternalID);
                writer.WriteUInt32(wireEntityKeyKey + "EntityID", entityKey.EntityID);
                wireEntityIndex++;
            }

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// Makes this instance's contents equal to the source's. Totals are assigned and each
        /// collection is cleared and refilled, so previous contents are replaced, not merged. The
        /// collections stay this instance's own, so later adds or removes on the source do not show
        /// up here. A null source throws on its first field access.
        /// </summary>
        public void Copy(ElectricBoardManagementAutoSumEquipmentInfo autoSumEquipmentInfo) {

            this.LoadCapacityVA = autoSumEquipmentInfo.LoadCapacityVA;
            this.LoadCapacityW = autoSumEquipmentInfo.LoadCapacityW;
            this.OpeRatedCurrentAllSum = autoSumEquipmentInfo.OpeRatedCurrentAllSum;
            this.OpeMaxCurrentAllSum = autoSumEquipmentInfo.OpeMaxCurrentAllSum;

            // Clear comes before AddRange so the result is exactly the source's items in the
            // source's order. Without it, the source items would be appended after the old ones.
            this.partsCodes.Clear();
            this.partsCodes.AddRange(autoSumEquipmentInfo.partsCodes);
            this.partsItemNames.Clear();
            this.partsItemNames.AddRange(autoSumEquipmentInfo.partsItemNames);
            this.loadNames.Clear();
            this.loadNames.AddRange(autoSumEquipmentInfo.loadNames);

            this.circuitNumberSubscriptList.Clear();
            this.circuitNumberSubscriptList.AddRange(autoSumEquipmentInfo.circuitNumberSubscriptList);
            this.circuitNumberSubscript2List.Clear();
            this.circuitNumberSubscript2List.AddRange(autoSumEquipmentInfo.circuitNumberSubscript2List);
            this.circuitNumberSubscript3List.Clear();
            this.circuitNumberSubscript3List.AddRange(autoSumEquipmentInfo.circuitNumberSubscript3List);

            // Dictionaries have no AddRange, so each key and its count are copied one by one into
            // this instance's cleared dictionary.
            this.loadCapacityDictionaryVA.Clear();
            foreach (double value in autoSumEquipmentInfo.loadCapacityDictionaryVA.Keys) {
                this.loadCapacityDictionaryVA[value] = autoSumEquipmentInfo.loadCapacityDictionaryVA[value];
            }
            this.loadCapacityDictionaryW.Clear();
            foreach (double value in autoSumEquipmentInfo.loadCapacityDictionaryW.Keys) {
                this.loadCapacityDictionaryW[value] = autoSumEquipmentInfo.loadCapacityDictionaryW[value];
            }
            this.phases.Clear();
            this.phases.AddRange(autoSumEquipmentInfo.phases);
            this.voltageDictionary.Clear();
            foreach (double value in autoSumEquipmentInfo.voltageDictionary.Keys) {
                this.voltageDictionary[value] = autoSumEquipmentInfo.voltageDictionary[value];
            }
            this.opeRatedCurrentsDictionary.Clear();
            foreach (double value in autoSumEquipmentInfo.opeRatedCurrentsDictionary.Keys) {
                this.opeRatedCurrentsDictionary[value] = autoSumEquipmentInfo.opeRatedCurrentsDictionary[value];
            }
            this.opeMaxCurrentsDictionary.Clear();
            foreach (double value in autoSumEquipmentInfo.opeMaxCurrentsDictionary.Keys) {
                this.opeMaxCurrentsDictionary[value] = autoSumEquipmentInfo.opeMaxCurrentsDictionary[value];
            }
            this.constructionSections.Clear();
            this.constructionSections.AddRange(autoSumEquipmentInfo.constructionSections);
            this.startMethods.Clear();
            this.startMethods.AddRange(autoSumEquipmentInfo.startMethods);

            // The entity lists are copied in order, which keeps a copy equal under Equals'
            // position-by-position comparison.
            this.machineEntityList.Clear();
            this.machineEntityList.AddRange(autoSumEquipmentInfo.machineEntityList);
            this.wireEntityList.Clear();
            this.wireEntityList.AddRange(autoSumEquipmentInfo.wireEntityList);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds a fresh instance and copies this one into it. The clone shares no collection
        /// objects with the original, so the two can be changed or summed independently.
        /// </summary>
        public ElectricBoardManagementAutoSumEquipmentInfo Clone() {
            ElectricBoardManagementAutoSumEquipmentInfo target = new ElectricBoardManagementAutoSumEquipmentInfo();
            target.Copy(this);
            return target;
        }

        /// <summary>
        /// Merges the other instance into this one and leaves the other unchanged. Summing the same
        /// source twice doubles its contribution to the totals, the tally counts and the entity
        /// lists. The string lists stay as they were after the first merge.
        /// </summary>
        public void Sum(ElectricBoardManagementAutoSumEquipmentInfo autoSumEquipmentInfo) {

            // Example: a LoadCapacityVA of 1500 here and 800 in the source leaves 2300 here.
            this.LoadCapacityVA = autoSumEquipmentInfo.LoadCapacityVA + this.LoadCapacityVA;
            this.LoadCapacityW = autoSumEquipmentInfo.LoadCapacityW + this.LoadCapacityW;
            this.OpeRatedCurrentAllSum = autoSumEquipmentInfo.OpeRatedCurrentAllSum + this.OpeRatedCurrentAllSum;
            this.OpeMaxCurrentAllSum = autoSumEquipmentInfo.OpeMaxCurrentAllSum + this.OpeMaxCurrentAllSum;

            // Contains makes this a union in first-seen order: this list ["A","B"] merged with
            // ["B","C"] becomes ["A","B","C"]. Matching is exact, so "a" and "A" are kept as
            // separate entries. Duplicates already in this list are not removed.
            foreach (string loadName in autoSumEquipmentInfo.loadNames) {
                if (!this.loadNames.Contains(loadName)) {
                    this.loadNames.Add(loadName);
                }
            }
            foreach (string partsCode in autoSumEquipmentInfo.partsCodes) {
                if (!this.partsCodes.Contains(partsCode)) {
                    this.partsCodes.Add(partsCode);
                }
            }
            foreach (string partsItemName in autoSumEquipmentInfo.partsItemNames) {
                if (!this.partsItemNames.Contains(partsItemName)) {
                    this.partsItemNames.Add(partsItemName);
                }
            }

            // The three subscript lists are each merged on their own. A string present in the
            // source's first list is checked only against this instance's first list.
            foreach (string circuitNumberSubscript in autoSumEquipmentInfo.circuitNumberSubscriptList) {
                if (!this.circuitNumberSubscriptList.Contains(circuitNumberSubscript)) {
                    this.circuitNumberSubscriptList.Add(circuitNumberSubscript);
                }
            }
            foreach (string circuitNumberSubscript2 in autoSumEquipmentInfo.circuitNumberSubscript2List) {
                if (!this.circuitNumberSubscript2List.Contains(circuitNumberSubscript2)) {
                    this.circuitNumberSubscript2List.Add(circuitNumberSubscript2);
                }
            }
            foreach (string circuitNumberSubscript3 in autoSumEquipmentInfo.circuitNumberSubscript3List) {
                if (!this.circuitNumberSubscript3List.Contains(circuitNumberSubscript3)) {
                    this.circuitNumberSubscript3List.Add(circuitNumberSubscript3);
                }
            }
            // Counts for a value present on both sides are added. For example, {100: 2} here
            // merged with {100: 1, 200: 3} gives {100: 3, 200: 3}.
            foreach (double value in autoSumEquipmentInfo.loadCapacityDictionaryVA.Keys) {
                if (this.loadCapacityDictionaryVA.ContainsKey(value)) {
                    int count = autoSumEquipmentInfo.loadCapacityDictionaryVA[value];
                    // The addition is plain int arithmetic. Under the default unchecked context, a
                    // sum beyond int.MaxValue wraps to a negative number instead of throwing.
                    int sumCount = this.loadCapacityDictionaryVA[value] + count;
                    this.loadCapacityDictionaryVA[value] = sumCount;
                } else {
                    // A value not yet tallied here takes the source's count as it is.
                    this.loadCapacityDictionaryVA[value] = autoSumEquipmentInfo.loadCapacityDictionaryVA[value];
                }
            }
            foreach (double value in autoSumEquipmentInfo.loadCapacityDictionaryW.Keys) {
                if (this.loadCapacityDictionaryW.ContainsKey(value)) {
                    int count = autoSumEquipmentInfo.loadCapacityDictionaryW[value];
                    int sumCount = this.loadCapacityDictionaryW[value] + count;
                    this.loadCapacityDictionaryW[value] = sumCount;
                } else {
                    this.loadCapacityDictionaryW[value] = autoSumEquipmentInfo.loadCapacityDictionaryW[value];
                }
            }
            foreach (string phase in autoSumEquipmentInfo.phases) {
                if (!this.phases.Contains(phase)) {
                    this.phases.Add(phase);
                }
            }
            // The voltage and current tallies merge by the same rule as the capacity tallies:
            // matching values add their counts, and new values are inserted.
            foreach (double value in autoSumEquipmentInfo.voltageDictionary.Keys) {
                if (this.voltageDictionary.ContainsKey(value)) {
                    int count = autoSumEquipmentInfo.voltageDictionary[value];
                    int sumCount = this.voltageDictionary[value] + count;
                    this.voltageDictionary[value] = sumCount;
                } else {
                    this.voltageDictionary[value] = autoSumEquipmentInfo.voltageDictionary[value];
                }
            }
            foreach (double value in autoSumEquipmentInfo.opeRatedCurrentsDictionary.Keys) {
                if (this.opeRatedCurrentsDictionary.ContainsKey(value)) {
                    int count = autoSumEquipmentInfo.opeRatedCurrentsDictionary[value];
                    int sumCount = this.opeRatedCurrentsDictionary[value] + count;
                    this.opeRatedCurrentsDictionary[value] = sumCount;
                } else {
                    this.opeRatedCurrentsDictionary[value] = autoSumEquipmentInfo.opeRatedCurrentsDictionary[value];
                }
            }
            foreach (double value in autoSumEquipmentInfo.opeMaxCurrentsDictionary.Keys) {
                if (this.opeMaxCurrentsDictionary.ContainsKey(value)) {
                    int count = autoSumEquipmentInfo.opeMaxCurrentsDictionary[value];
                    int sumCount = this.opeMaxCurrentsDictionary[value] + count;
                    this.opeMaxCurrentsDictionary[value] = sumCount;
                } else {
                    this.opeMaxCurrentsDictionary[value] = autoSumEquipmentInfo.opeMaxCurrentsDictionary[value];
                }
            }
            foreach (string constructionSection in autoSumEquipmentInfo.constructionSections) {
                if (!this.constructionSections.Contains(constructionSection)) {
                    this.constructionSections.Add(constructionSection);
                }
            }
            foreach (string startMethod in autoSumEquipmentInfo.startMethods) {
                if (!this.startMethods.Contains(startMethod)) {
                    this.startMethods.Add(startMethod);
                }
            }

            // There is no duplicate check here: appending lists of 2 and 3 keys gives 5, even if
            // some keys are the same.
            this.machineEntityList.AddRange(autoSumEquipmentInfo.machineEntityList);
            this.wireEntityList.AddRange(autoSumEquipmentInfo.wireEntityList);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns true only when obj is this class, or a type derived from it, and all totals,
        /// tallies, entity lists and string lists match. Cheap count comparisons run before any
        /// per-item comparison, so a size mismatch returns early.
        /// </summary>
        public override bool Equals(object obj) {
            ElectricBoardManagementAutoSumEquipmentInfo electricBoardManagementAutoSumEquipmentInfo = obj as ElectricBoardManagementAutoSumEquipmentInfo;
            // The as cast yields null both for a null argument and for an object of another type,
            // so both cases return false.
            if (null == electricBoardManagementAutoSumEquipmentInfo) {
                return false;
            }

            // Totals are compared with exact double equality. A total built as 0.1 + 0.2 through
            // Sum does not equal a stored 0.3.
            if (this.LoadCapacityVA != electricBoardManagementAutoSumEquipmentInfo.LoadCapacityVA) {
                return false;
            }
            if (this.LoadCapacityW != electricBoardManagementAutoSumEquipmentInfo.LoadCapacityW) {
                return false;
            }
            if (this.OpeRatedCurrentAllSum != electricBoardManagementAutoSumEquipmentInfo.OpeRatedCurrentAllSum) {
                return false;
            }
            if (this.OpeMaxCurrentAllSum != electricBoardManagementAutoSumEquipmentInfo.OpeMaxCurrentAllSum) {
                return false;
            }

            // Comparing counts first lets the later key loops check only one direction. If both
            // tallies hold 2 keys and both keys here exist in the other with equal counts, the key
            // sets must be the same.
            int loadCapacityDictionaryVACount = electricBoardManagementAutoSumEquipmentInfo.loadCapacityDictionaryVA.Count;
            if (this.loadCapacityDictionaryVA.Count != loadCapacityDictionaryVACount) {

                GC.KeepAlive(this);
                return false;
            }
            int loadCapacityDictionaryWCount = electricBoardManagementAutoSumEquipmentInfo.loadCapacityDictionaryW.Count;
            if (this.loadCapacityDictionaryW.Count != loadCapacityDictionaryWCount) {
                GC.KeepAlive(this);
                return false;
            }
            int voltageDictionaryCount = electricBoardManagementAutoSumEquipmentInfo.voltageDictionary.Count;
            if (this.voltageDictionary.Count != voltageDictionaryCount) {

                GC.KeepAlive(this);
                return false;
            }
            int opeRatedCurrentsDictionaryCount = electricBoardManagementAutoSumEquipmentInfo.opeRatedCurrentsDictionary.Count;
            if (this.opeRatedCurrentsDictionary.Count != opeRatedCurrentsDictionaryCount) {
                GC.KeepAlive(this);
                return false;
            }
            int opeMaxCurrentsDictionaryCount = electricBoardManagementAutoSumEquipmentInfo.opeMaxCurrentsDictionary.Count;
            if (this.opeMaxCurrentsDictionary.Count != opeMaxCurrentsDictionaryCount) {
                GC.KeepAlive(this);
                return false;
            }

            int machineEntityListCount = electricBoardManagementAutoSumEquipmentInfo.machineEntityList.Count;
            if (this.machineEntityList.Count != machineEntityListCount) {
                GC.KeepAlive(this);
                return false;
            }
            int wireEntityListCount = electricBoardManagementAutoSumEquipmentInfo.wireEntityList.Count;
            if (this.wireEntityList.Count != wireEntityListCount) {
                GC.KeepAlive(this);
                return false;
            }

            // Each key of this tally must exist in the other with the same count. Because the
            // counts are already equal, this also rules out keys present only in the other.
            foreach (double value in this.loadCapacityDictionaryVA.Keys) {
                if (!electricBoardManagementAutoSumEquipmentInfo.loadCapacityDictionaryVA.ContainsKey(value)) {
                    GC.KeepAlive(this);
                    return false;
                }
                int count = electricBoardManagementAutoSumEquipmentInfo.loadCapacityDictionaryVA[value];
                if (this.loadCapacityDictionaryVA[value] != count) {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            foreach (double value in this.loadCapacityDictionaryW.Keys) {
                if (!electricBoardManagementAutoSumEquipmentInfo.loadCapacityDictionaryW.ContainsKey(value)) {
                    GC.KeepAlive(this);
                    return false;
                }
                int count = electricBoardManagementAutoSumEquipmentInfo.loadCapacityDictionaryW[value];
                if (this.loadCapacityDictionaryW[value] != count) {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            // Lists are compared by index, so [k1, k2] and [k2, k1] are unequal. The earlier count
            // check keeps the index within the other list's range. Each pair is compared with the
            // != operator of EntityKey.
            for (int index = 0; index < this.machineEntityList.Count; index++) {
                EntityKey machineEntityKey = electricBoardManagementAutoSumEquipmentInfo.machineEntityList[index];
                if (this.machineEntityList[index] != machineEntityKey) {
                    return false;
                }
            }
            for (int wireEntityListIndex = 0; wireEntityListIndex < this.wireEntityList.Count; wireEntityListIndex++) {
                EntityKey machineEntityKey = electricBoardManagementAutoSumEquipmentInfo.wireEntityList[wireEntityListIndex];
                if (this.wireEntityList[wireEntityListIndex] != machineEntityKey) {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            // String lists are compared with the IsEqual extension, whose rules for order and case
            // decide this result.
            if (!this.loadNames.IsEqual(electricBoardManagementAutoSumEquipmentInfo.loadNames)) {
                GC.KeepAlive(this);
                return false;
            }
            if (!this.partsCodes.IsEqual(electricBoardManagementAutoSumEquipmentInfo.partsCodes)) {
                GC.KeepAlive(this);
                return false;
            }
            if (!this.partsItemNames.IsEqual(electricBoardManagementAutoSumEquipmentInfo.partsItemNames)) {
                GC.KeepAlive(this);
                return false;
            }
            if (!this.phases.IsEqual(electricBoardManagementAutoSumEquipmentInfo.phases)) {
                GC.KeepAlive(this);
                return false;
            }
            if (!this.circuitNumberSubscriptList.IsEqual(electricBoardManagementAutoSumEquipmentInfo.circuitNumberSubscriptList)) {
                GC.KeepAlive(this);
                return false;
            }
            if (!this.circuitNumberSubscript2List.IsEqual(electricBoardManagementAutoSumEquipmentInfo.circuitNumberSubscript2List)) {
                GC.KeepAlive(this);
                return false;
            }
            if (!this.circuitNumberSubscript3List.IsEqual(electricBoardManagementAutoSumEquipmentInfo.circuitNumberSubscript3List)) {
                GC.KeepAlive(this);
                return false;
            }

            // The voltage and current tallies are checked last, with the same key-and-count test
            // used for the capacity tallies.
            foreach (double value in this.voltageDictionary.Keys) {
                if (!electricBoardManagementAutoSumEquipmentInfo.voltageDictionary.ContainsKey(value)) {
                    GC.KeepAlive(this);
                    return false;
                }
                int count = electricBoardManagementAutoSumEquipmentInfo.voltageDictionary[value];
                if (this.voltageDictionary[value] != count) {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            foreach (double value in this.opeRatedCurrentsDictionary.Keys) {
                if (!electricBoardManagementAutoSumEquipmentInfo.opeRatedCurrentsDictionary.ContainsKey(value)) {
                    GC.KeepAlive(this);
                    return false;
                }
                int count = electricBoardManagementAutoSumEquipmentInfo.opeRatedCurrentsDictionary[value];
                if (this.opeRatedCurrentsDictionary[value] != count) {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            foreach (double value in this.opeMaxCurrentsDictionary.Keys) {
                if (!electricBoardManagementAutoSumEquipmentInfo.opeMaxCurrentsDictionary.ContainsKey(value)) {
                    GC.KeepAlive(this);
                    return false;
                }
                int count = electricBoardManagementAutoSumEquipmentInfo.opeMaxCurrentsDictionary[value];
                if (this.opeMaxCurrentsDictionary[value] != count) {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            if (!this.constructionSections.IsEqual(electricBoardManagementAutoSumEquipmentInfo.constructionSections)) {
                GC.KeepAlive(this);
                return false;
            }
            if (!this.startMethods.IsEqual(electricBoardManagementAutoSumEquipmentInfo.startMethods)) {
                GC.KeepAlive(this);
                return false;
            }

            // Reaching this point means every total, tally, entity list and string list matched.
            return true;
        }
    }
}
