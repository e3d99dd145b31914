/*
 * Holds named pressure loss coefficient tables keyed by table name, plus an allocation map from
 * shape keys to table names that may carry a '.'-separated number. Version fields are stored
 * alongside. GetTableByShapeKey resolves a shape key through the allocation map to a stored table
 * and reports the number, and ReplaceTableNameShapeKey rewrites that number in an allocated name.
 * Save and Load share one index-based key layout under a prefix, with tables first and allocations
 * under "Table.". Clone makes a copy with cloned tables and a separate allocation map.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ValleLia.Tools {
    [DefaultMember("Item")]
    public class PressureLossCoefficientsSetting : Dictionary<string, PressureLossCoefficientTable>
    {
        private string name;

        private string comment;

        private bool readOnly;

        private double excelVersion;

        private int repairVersion;

        /// <summary>
        /// Created lazily through TableAllocation. GetTableByShapeKey and Load both go through that
        /// getter, so after either call Save writes Table entries even when the map is empty.
        /// </summary>
        private Dictionary<string, string> tableAllocation;

        public const int CurrentRepairVersion = 1;

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public string Comment
        {
            get
            {
                return this.comment;
            }
            set
            {
                this.comment = value;
            }
        }

        public bool ReadOnly
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.readOnly;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.readOnly = value;
            }
        }

        public double ExcelVersion
        {
            get
            {
                return this.excelVersion;
            }
            set
            {
                this.excelVersion = value;
            }
        }

        public int RepairVersion
        {
            get
            {
                return this.repairVersion;
            }
            set
            {
                this.repairVersion = value;
            }
        }

        public Dictionary<string, string> TableAllocation
        {
            get
            {
                if (this.tableAllocation == null)
                {
                    this.tableAllocation = new Dictionary<string, string>();
                }
                return this.tableAllocation;
            }
        }

        public PressureLossCoefficientsSetting()
            : base()
        {
            // A new setting starts at repair version 1, the same value as CurrentRepairVersion.
            // Load replaces it with the stored value.
            this.repairVersion = 1;
        }

        /// <summary>
        /// An allocated name may carry a numeric suffix after a valvavan. For example, "Elbow.2" looks
        /// up table "Elbow" and sets no to 2. Without a valvavan, no is left unchanged. Returns null for
        /// an unknown shape key, an empty name, or a table that is not present.
        /// </summary>
        public PressureLossCoefficientTable GetTableByShapeKey(string shapeKey, string addTableName, ref double no)
        {
            // Going through TableAllocation here creates an empty map if none exists, so even a
            // failed lookup changes what Save later writes.
            if (!this.TableAllocation.ContainsKey(shapeKey))
            {
                return null;
            }
            string tableName = this.TableAllocation[shapeKey];
            if (string.IsNullOrEmpty(tableName))
            {
                return null;
            }
            string[] parts = tableName.Split(new char[] { '.' });
            // Only the first two valvavan-separated parts are used. For "A.1.5", the table is "A" and
            // no is parsed from "1".
            if (parts.Length > 1)
            {
                tableName = parts[0];
                no = StringConvert.ToDouble(parts[1]);
            }
            // The suffix is appended after the valvavan part is stripped. "Elbow.2" with addTableName
            // "X" looks up "ElbowX".
            tableName = string.Concat(tableName, addTableName);
            // These two names are never taken from the stored tables. Each call returns a new
            // table holding only the name, so changes made to it are not kept. An allocation
            // "SilentBox.1" with an empty suffix sets no to 1 and returns such a fresh table.
            if (tableName == "SilentBox" || tableName == "SilentBoxNoSudden")
            {
                return new PressureLossCoefficientTable()
                {
                    Name = tableName
                };
            }
            // The lookup matches the exact key using the dictionary's default string comparison,
            // so case must match.
            if (!base.ContainsKey(tableName))
            {
                return null;
            }
            return base[tableName];
        }

        public PressureLossCoefficientTable GetTableByShapeKey(string shapeKey, ref double no)
        {
            return this.GetTableByShapeKey(shapeKey, "", ref no);
        }

        /// <summary>
        /// Swaps the numeric suffix of an allocated name. "Elbow.2" with no 3 gives "Elbow.3".
        /// Names without a valvavan, and null or empty names, come back unchanged, so no suffix is ever
        /// added.
        /// </summary>
        public string ReplaceTableNameShapeKey(string tableName, double no)
        {
            if (!string.IsNullOrEmpty(tableName))
            {
                string[] parts = tableName.Split(new char[] { '.' });
                if (parts.Length > 1)
                {
                    // Only the first part is kept, so "A.1.5" with no 2 becomes "A.2". A whole
                    // value such as 3 is written as "3", without decimals.
                    return string.Concat(parts[0], ".", no.ToString());
                }
            }
            return tableName;
        }

        public override string ToString()
        {
            return this.name;
        }

        public void Load(SettingsProvider settings, string baseKey)
        {
            string nameValue = "";
            settings.GetValue(baseKey + "Name", ref nameValue);
            this.name = nameValue;

            string commentValue = "";
            settings.GetValue(baseKey + "Comment", ref commentValue);
            this.comment = commentValue;

            bool readOnlyValue = false;
            settings.GetValue(baseKey + "ReadOnly", ref readOnlyValue);
            this.readOnly = readOnlyValue;

            double excelVersionValue = 0;
            settings.GetValue(baseKey + "ExcelVersion", ref excelVersionValue);
            this.excelVersion = excelVersionValue;

            int repairVersionValue = 0;
            settings.GetValue(baseKey + "RepairVersion", ref repairVersionValue);
            this.repairVersion = repairVersionValue;

            // Tables are read by position. Entry i has its name under baseKey + i + ".Key" and its
            // data under baseKey + i + ".", which matches Save. With baseKey "P." the first name
            // is at "P.0.Key". An empty name is still added, a repeated name keeps only the last
            // table, and existing tables are not cleared.
            int tableCount = 0;
            settings.GetValue(baseKey + "Count", ref tableCount);
            for (int index = 0; index < tableCount; index++)
            {
                string tableKey = "";
                settings.GetValue(baseKey + index + ".Key", ref tableKey);
                PressureLossCoefficientTable table = new PressureLossCoefficientTable();
                table.Load(settings, baseKey + index + ".");
                base[tableKey] = table;
            }

            // Allocations are merged into the current map rather than replacing it. Entries that
            // were already present stay unless the same shape key is read again.
            int allocationCount = 0;
            settings.GetValue(baseKey + "Table.Count", ref allocationCount);
            for (int index = 0; index < allocationCount; index++)
            {
                string shapeKey = "";
                settings.GetValue(baseKey + "Table." + index + ".Key", ref shapeKey);
                string tableName = "";
                settings.GetValue(baseKey + "Table." + index + ".Value", ref tableName);
                // Entries with an empty shape key are dropped, but an empty table name is kept.
                // GetTableByShapeKey returns null for such an entry.
                if (!string.IsNullOrEmpty(shapeKey))
                {
                    this.TableAllocation[shapeKey] = tableName;
                }
            }
        }

        public void Save(SettingsProvider settings, string baseKey)
        {
            settings.SetValue(baseKey + "Name", this.name);
            settings.SetValue(baseKey + "Comment", this.comment);
            settings.SetValue<bool>(baseKey + "ReadOnly", this.readOnly);
            settings.SetValue<double>(baseKey + "ExcelVersion", this.excelVersion);
            settings.SetValue<int>(baseKey + "RepairVersion", this.repairVersion);
            settings.SetValue<int>(baseKey + "Count", this.Count);

            // The index follows the dictionary's enumeration order and pairs each table name with
            // its data prefix. Load reads the pairs back in that order.
            int index = 0;
            foreach (string tableKey in base.Keys)
            {
                settings.SetValue(baseKey + index + ".Key", tableKey);
                base[tableKey].Save(settings, baseKey + index + ".");
                index++;
            }

            // When the map was never created, no Table entries are written by this call.
            Dictionary<string, string> allocation = this.tableAllocation;
            if (allocation != null)
            {
                settings.SetValue<int>(baseKey + "Table.Count", allocation.Count);
                int allocationIndex = 0;
                foreach (string shapeKey in this.tableAllocation.Keys)
                {
                    settings.SetValue(baseKey + "Table." + allocationIndex + ".Key", shapeKey);
                    settings.SetValue(baseKey + "Table." + allocationIndex + ".Value", this.tableAllocation[shapeKey]);
                    allocationIndex++;
                }
            }
        }

        public PressureLossCoefficientsSetting Clone()
        {
            PressureLossCoefficientsSetting pressureLossCoefficientsSetting = new PressureLossCoefficientsSetting()
            {
                name = this.name,
                comment = this.comment,
                readOnly = this.readOnly,
                excelVersion = this.excelVersion,
                repairVersion = this.repairVersion
            };
            // Null tables are skipped, so the copy can have fewer keys than the original. The rest
            // are copied through PressureLossCoefficientTable.Clone.
            foreach (string tableKey in base.Keys)
            {
                PressureLossCoefficientTable table = base[tableKey];
                if (table != null)
                {
                    pressureLossCoefficientsSetting[tableKey] = table.Clone();
                }
            }
            if (this.tableAllocation != null)
            {
                // A new dictionary keeps later edits to one allocation map out of the other.
                // Strings are immutable, so sharing the values is enough.
                pressureLossCoefficientsSetting.tableAllocation = new Dictionary<string, string>();
                foreach (string shapeKey in this.tableAllocation.Keys)
                {
                    pressureLossCoefficientsSetting.tableAllocation[shapeKey] = this.tableAllocation[shapeKey];
                }
            }
            return pressureLossCoefficientsSetting;
        }
    }
}
