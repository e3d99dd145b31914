/*
 * Holds a named set of lifting height tables keyed by pipe kind, plus a map from shape key strings
 * to result kinds, and moves both to and from a SettingsProvider under a common key prefix. Save
 * writes the scalar fields, a table count and each table under an index-based prefix, then the
 * shape map under "Shape.". Load reads the same layout back by index, so a Save followed by a Load
 * on the same prefix restores the pipe kinds and shape entries. Clone builds a copy whose tables
 * are cloned and whose shape map is a new dictionary.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ValleLia.Tools {
    [DefaultMember("Item")]
    public class LiftingHeightSetting : Dictionary<LiftingHeightInterval.PipeKinds, LiftingHeightTable>
    {
        private string name;

        private string comment;

        private bool readOnly;

        /// <summary>
        /// Created lazily by ShapeTypeAllocation and replaced by Load. While it stays null, Save
        /// writes no Shape entries and Clone leaves the copy's map null too.
        /// </summary>
        private Dictionary<string, LiftingHeightResult.ResultKinds> shapeTypeAllocation;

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

        public Dictionary<string, LiftingHeightResult.ResultKinds> ShapeTypeAllocation
        {
            get
            {
                // Because the map is created on first access, any read of this property makes Save
                // write a Shape.Count afterwards, even if nothing was added.
                if (this.shapeTypeAllocation == null)
                {
                    this.shapeTypeAllocation = new Dictionary<string, LiftingHeightResult.ResultKinds>();
                }
                return this.shapeTypeAllocation;
            }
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

            // Tables are read by position. Entry i keeps its pipe kind under baseKey + i + ".Key"
            // and its own data under baseKey + i + ".", which is the layout Save writes. With
            // baseKey "S." the first kind is at "S.0.Key".
            int tableCount = 0;
            settings.GetValue(baseKey + "Count", ref tableCount);
            for (int index = 0; index < tableCount; index++)
            {
                // The default passed to GetEnum is PipeKinds.None. If several entries resolve to
                // the same kind, the indexer keeps only the last table. Entries already present
                // under other kinds stay, because the dictionary is not cleared before loading.
                LiftingHeightInterval.PipeKinds pipeKind = settings.GetEnum<LiftingHeightInterval.PipeKinds>(baseKey + index + ".Key", LiftingHeightInterval.PipeKinds.None);
                LiftingHeightTable table = new LiftingHeightTable(pipeKind);
                table.Load(settings, baseKey + index + ".");
                base[pipeKind] = table;
            }

            // The shape map is replaced rather than merged, so entries present before Load are
            // dropped even when the store holds no Shape entries.
            this.shapeTypeAllocation = new Dictionary<string, LiftingHeightResult.ResultKinds>();
            int shapeCount = 0;
            settings.GetValue(baseKey + "Shape.Count", ref shapeCount);
            for (int index = 0; index < shapeCount; index++)
            {
                string shapeKey = "";
                settings.GetValue(baseKey + "Shape." + index + ".Key", ref shapeKey);
                LiftingHeightResult.ResultKinds resultKind = settings.GetEnum<LiftingHeightResult.ResultKinds>(baseKey + "Shape." + index + ".Value", LiftingHeightResult.ResultKinds.None);
                this.shapeTypeAllocation[shapeKey] = resultKind;
            }
        }

        public void Save(SettingsProvider settings, string baseKey)
        {
            settings.SetValue(baseKey + "Name", this.name);
            settings.SetValue(baseKey + "Comment", this.comment);
            settings.SetValue<bool>(baseKey + "ReadOnly", this.readOnly);
            settings.SetValue<int>(baseKey + "Count", this.Count);

            int index = 0;
            // The index follows the dictionary's enumeration order and ties each key to its
            // table's prefix. Load rebuilds the entries in that order.
            foreach (LiftingHeightInterval.PipeKinds pipeKind in base.Keys)
            {
                settings.SetValue(baseKey + index + ".Key", pipeKind.ToString());
                base[pipeKind].Save(settings, baseKey + index + ".");
                index++;
            }

            // When the map was never created, this block is skipped and Shape.Count is not written
            // by this call.
            Dictionary<string, LiftingHeightResult.ResultKinds> allocation = this.shapeTypeAllocation;
            if (allocation != null)
            {
                settings.SetValue<int>(baseKey + "Shape.Count", allocation.Count);
                int shapeIndex = 0;
                foreach (string shapeKey in this.shapeTypeAllocation.Keys)
                {
                    settings.SetValue(baseKey + "Shape." + shapeIndex + ".Key", shapeKey);
                    // Result kinds are stored as enum names and read back with GetEnum.
                    settings.SetValue(baseKey + "Shape." + shapeIndex + ".Value", this.shapeTypeAllocation[shapeKey].ToString());
                    shapeIndex++;
                }
            }
        }

        public LiftingHeightSetting Clone()
        {
            LiftingHeightSetting liftingHeightSetting = new LiftingHeightSetting();
            liftingHeightSetting.name = this.name;
            liftingHeightSetting.comment = this.comment;
            liftingHeightSetting.readOnly = this.readOnly;
            // Null tables are skipped, so the copy may have fewer keys than the original. The
            // remaining tables are copied through LiftingHeightTable.Clone.
            foreach (LiftingHeightInterval.PipeKinds pipeKind in base.Keys)
            {
                LiftingHeightTable table = base[pipeKind];
                if (table != null)
                {
                    liftingHeightSetting[pipeKind] = table.Clone();
                }
            }
            if (this.shapeTypeAllocation != null)
            {
                // A new dictionary keeps later edits to either map from reaching the other. The
                // values are enum values, so copying them is enough.
                liftingHeightSetting.shapeTypeAllocation = new Dictionary<string, LiftingHeightResult.ResultKinds>();
                foreach (string shapeKey in this.shapeTypeAllocation.Keys)
                {
                    liftingHeightSetting.shapeTypeAllocation[shapeKey] = this.shapeTypeAllocation[shapeKey];
                }
            }
            return liftingHeightSetting;
        }
    }
}
