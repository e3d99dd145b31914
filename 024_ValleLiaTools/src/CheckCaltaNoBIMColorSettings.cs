/*
 * Groups several CheckCaltaNoBIMColorSetting objects, each identified by its PropertyName, and can
 * build them from a property collection, merge, clone and persist them. Add keeps group names
 * unique, while the indexer setter replaces a matching group in place. Lookups such as GetColor go
 * first by group name and then by entry name, and give Color.Empty or null when either step finds
 * nothing. Load and Save keep every key under the "CheckCaltaNoBIM." prefix, with each group
 * stored under that prefix plus its index.
 */
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ValleLia.Tools
{
    [Serializable]
    public class CheckCaltaNoBIMColorSettings : System.Collections.IEnumerable
    {
        List<CheckCaltaNoBIMColorSetting> checkCaltaNoBIMColorSettings;


        /// <summary>
        /// A null or empty collection creates no groups. Otherwise five groups are built, keyed by
        /// each property's ColorCode, Timestamp text, UpdatedBy, Legend and LegendAndColor
        /// respectively. For each key value, the first property that has it supplies the entry's
        /// color; later properties with the same value are skipped, and empty values are never
        /// added. Example: properties (ColorCode "A", red) then ("A", blue) give a single entry "A"
        /// colored red.
        /// </summary>
        public CheckCaltaNoBIMColorSettings(CaltaNoBimProperties caltaNoBimProperties)
        {
            this.checkCaltaNoBIMColorSettings = new List<CheckCaltaNoBIMColorSetting>();
            if (caltaNoBimProperties != null)
            {
                if (caltaNoBimProperties.Count > 0)
                {
                    {
                        CheckCaltaNoBIMColorSetting col = new CheckCaltaNoBIMColorSetting();
                        col.PropertyName = "色";

                        CheckCaltaNoBIMColorSetting timestamps = new CheckCaltaNoBIMColorSetting();
                        timestamps.PropertyName = "タイムスタンプ";
                        CheckCaltaNoBIMColorSetting updatedBys = new CheckCaltaNoBIMColorSetting();
                        updatedBys.PropertyName = "塗った人";

                        CheckCaltaNoBIMColorSetting legends = new CheckCaltaNoBIMColorSetting();
                        legends.PropertyName = "凡例";
                        CheckCaltaNoBIMColorSetting legendAndColors = new CheckCaltaNoBIMColorSetting();
                        legendAndColors.PropertyName = "凡例-色";

                        foreach (CaltaNoBimProperty property in caltaNoBimProperties.Values)
                        {
                            if (!(col.Contains(property.ColorCode)))
                            {
                                if (!string.IsNullOrEmpty(property.ColorCode))
                                {
                                    CheckCaltaNoBIMColorData data = new CheckCaltaNoBIMColorData(property.ColorCode, property.Color);
                                    col.Add(data);
                                }
                            }
                            // The timestamp is compared and stored as its ToString text, so
                            // properties whose timestamps print the same share one entry.
                            if (!(timestamps.Contains(property.Timestamp.ToString())))
                            {
                                if (!string.IsNullOrEmpty(property.Timestamp.ToString()))
                                {
                                    CheckCaltaNoBIMColorData data = new CheckCaltaNoBIMColorData(property.Timestamp.ToString(), property.Color);
                                    timestamps.Add(data);
                                }
                            }
                            if (!(updatedBys.Contains(property.UpdatedBy)))
                            {
                                if (!string.IsNullOrEmpty(property.UpdatedBy))
                                {
                                    CheckCaltaNoBIMColorData data = new CheckCaltaNoBIMColorData(property.UpdatedBy, property.Color);
                                    updatedBys.Add(data);
                                }
                            }

                            if (!(legends.Contains(property.Legend)))
                            {
                                if (!string.IsNullOrEmpty(property.Legend))
                                {
                                    CheckCaltaNoBIMColorData data = new CheckCaltaNoBIMColorData(property.Legend, property.Color);
                                    legends.Add(data);
                                }
                            }
                            if (!(legendAndColors.Contains(property.LegendAndColor)))
                            {
                                if (!string.IsNullOrEmpty(property.LegendAndColor))
                                {
                                    CheckCaltaNoBIMColorData data = new CheckCaltaNoBIMColorData(property.LegendAndColor, property.Color);
                                    legendAndColors.Add(data);
                                }
                            }
                        }
                        // Groups are added only after the loop, in this fixed order, which is also
                        // the order that Equals compares and Save numbers.
                        checkCaltaNoBIMColorSettings.Add(col);
                        checkCaltaNoBIMColorSettings.Add(timestamps);
                        checkCaltaNoBIMColorSettings.Add(updatedBys);

                        checkCaltaNoBIMColorSettings.Add(legends);
                        checkCaltaNoBIMColorSettings.Add(legendAndColors);
                    }
                }
            }
        }

        public CheckCaltaNoBIMColorSettings()
        {
            this.checkCaltaNoBIMColorSettings = new List<CheckCaltaNoBIMColorSetting>();
        }

        public CheckCaltaNoBIMColorSetting this[string name]
        {
            // Returns the first group whose PropertyName equals name, or null.
            get
            {
                foreach (CheckCaltaNoBIMColorSetting setting in checkCaltaNoBIMColorSettings)
                {
                    if (setting.PropertyName == name)
                    {
                        return setting;
                    }
                }
                return null;
            }
            // A null value is ignored. A group named name is replaced at the same position even if
            // value has a different PropertyName. Otherwise value goes through Add, which checks
            // value's own PropertyName, so setting this["A"] to a group named "B" adds nothing
            // when "B" already exists.
            set
            {
                if (value != null)
                {
                    for (int i = 0; i < checkCaltaNoBIMColorSettings.Count; i++)
                    {
                        if (checkCaltaNoBIMColorSettings[i].PropertyName == name)
                        {
                            checkCaltaNoBIMColorSettings[i] = value;
                            return;
                        }
                    }
                    this.Add(value);
                }
            }
        }

        public int Count { get => checkCaltaNoBIMColorSettings.Count; }

        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return checkCaltaNoBIMColorSettings.GetEnumerator();
        }

        /// <summary>
        /// Groups are compared position by position with CheckCaltaNoBIMColorSetting.Equals, so the
        /// same groups in a different order are not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            CheckCaltaNoBIMColorSettings work = obj as CheckCaltaNoBIMColorSettings;

            if (work == null) { return false; }
            if (this.Count != work.Count) { return false; }

            for (int i = 0; i < this.Count; i++)
            {
                if (!this.checkCaltaNoBIMColorSettings[i].Equals(work.checkCaltaNoBIMColorSettings[i])) { return false; }
            }

            return true;
        }

        /// <summary>
        /// Builds an empty instance and fills it through Copy.
        /// </summary>
        public CheckCaltaNoBIMColorSettings Clone()
        {
            CheckCaltaNoBIMColorSettings ret = new CheckCaltaNoBIMColorSettings();
            ret.Copy(this);

            return ret;
        }

        /// <summary>
        /// A null source is ignored. Otherwise the current groups are discarded and replaced by
        /// clones of the source's groups, so the two instances share no group or entry objects.
        /// </summary>
        public void Copy(CheckCaltaNoBIMColorSettings source)
        {
            if (source != null)
            {
                checkCaltaNoBIMColorSettings.Clear();
                foreach (CheckCaltaNoBIMColorSetting setting in source)
                {
                    checkCaltaNoBIMColorSettings.Add(setting.Clone());
                }
            }
        }

        public bool Contains(string name)
        {
            foreach (CheckCaltaNoBIMColorSetting setting in this.checkCaltaNoBIMColorSettings)
            {
                if (setting.PropertyName == name)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false when the name is already used; otherwise adds an empty group with that
        /// name.
        /// </summary>
        public bool Add(string name)
        {
            if (Contains(name)) { return false; }

            CheckCaltaNoBIMColorSetting setting = new CheckCaltaNoBIMColorSetting(name);
            return Add(setting);
        }

        /// <summary>
        /// Rejects null and any group whose PropertyName is already present; a null PropertyName
        /// matches an existing group whose name is also null.
        /// </summary>
        public bool Add(CheckCaltaNoBIMColorSetting setting)
        {
            if (setting == null) { return false; }

            if (Contains(setting.PropertyName))
            {
                return false;
            }

            this.checkCaltaNoBIMColorSettings.Add(setting);

            return true;
        }

        public void Clear()
        {
            this.checkCaltaNoBIMColorSettings.Clear();
        }

        public int IndexOf(string name)
        {
            for (int i = 0; i < this.checkCaltaNoBIMColorSettings.Count; i++)
            {
                if (this.checkCaltaNoBIMColorSettings[i].PropertyName == name)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Only the first group with that name is removed, and the result tells whether one was
        /// found.
        /// </summary>
        public bool Remove(string name)
        {
            int index = IndexOf(name);

            if (index >= 0)
            {
                RemoveAt(index);
                return true;
            }
            return false;
        }

        public void RemoveAt(int index)
        {
            if (index >= 0 && index < this.checkCaltaNoBIMColorSettings.Count)
            {
                this.checkCaltaNoBIMColorSettings.RemoveAt(index);
            }
        }

        /// <summary>
        /// An existing group of the same name is merged entry by entry, as in
        /// CheckCaltaNoBIMColorSetting.Marge. A missing group is added as a clone directly to the
        /// list, so later changes to the argument do not reach this instance.
        /// </summary>
        public void Marge(CheckCaltaNoBIMColorSetting setting, bool overWrite)
        {
            CheckCaltaNoBIMColorSetting work = this[setting.PropertyName];
            if (work != null)
            {
                work.Marge(setting, overWrite);
            }
            else
            {
                this.checkCaltaNoBIMColorSettings.Add(setting.Clone());
            }
            
        }
        /// <summary>
        /// Groups are merged one at a time in the order of settings, each through the single-group
        /// overload.
        /// </summary>
        public void Marge(CheckCaltaNoBIMColorSettings settings, bool overWrite)
        {
            foreach (CheckCaltaNoBIMColorSetting setting in settings)
            {
                Marge(setting, overWrite);
            }

        }


        /// <summary>
        /// The null-conditional operator stops at a missing group. A missing group, a missing entry
        /// and an entry whose color is Color.Empty therefore all give Color.Empty, and the result
        /// alone cannot tell them apart.
        /// </summary>
        public Color GetColor(string propertyName, string dataName)
        {
            CheckCaltaNoBIMColorData data = this[propertyName]?[dataName];
            if (data == null)
            {
                return Color.Empty;
            }
            return data.Color;
        }


        /// <summary>
        /// Returns null when the group is missing; otherwise returns the first entry with that
        /// name, or null. The entry itself is returned, not a copy, so changes to it apply to this
        /// collection.
        /// </summary>
        public CheckCaltaNoBIMColorData GetCheckCaltaNoBIMColorData(string propertyName, string dataName)
        {
            CheckCaltaNoBIMColorSetting setting = this[propertyName];
            if (setting == null)
            {
                return null;
            }
            return setting[dataName];
        }

        /// <summary>
        /// Clears the existing groups, then reads "CheckCaltaNoBIM.Count" groups, each under
        /// "CheckCaltaNoBIM.&lt;i&gt;.". For example, group 0's first entry comes from
        /// "CheckCaltaNoBIM.0.0.Name" and "CheckCaltaNoBIM.0.0.Color". Groups go through Add, so a
        /// stored group that repeats an earlier name is dropped. The method always returns true.
        /// </summary>
        public bool Load(SettingsProvider settings)
        {
            {
                this.checkCaltaNoBIMColorSettings.Clear();

                int count;
                int i;
                CheckCaltaNoBIMColorSetting setting;
                count = 0;
                settings.GetValue("CheckCaltaNoBIM.Count", ref count);
                for (i = 0; i < count; i++)
                {
                    setting = new CheckCaltaNoBIMColorSetting();
                    string key = ("CheckCaltaNoBIM." + i) + ".";
                    setting.Load(key, settings);
                    this.Add(setting);
                }
            }

            return true;
        }

        /// <summary>
        /// Each group writes its own Name and Count plus a Name and Color for each entry. Two
        /// groups of three entries therefore produce 1 + 2×2 + 6×2 = 17 keys under the prefix.
        /// </summary>
        public void Save(SettingsProvider settings)
        {
            // Old "CheckCaltaNoBIM." keys are removed first, otherwise a shorter list would leave
            // stale entries from a longer earlier save.
            settings.RemoveStartsWith("CheckCaltaNoBIM.");
            {
                int i;
                List<CheckCaltaNoBIMColorSetting> work = this.checkCaltaNoBIMColorSettings;

                if (work != null)
                {
                    int count = work.Count;
                    // The count is written so that Load knows how many "CheckCaltaNoBIM.<i>."
                    // prefixes to read back.
                    settings.SetValue("CheckCaltaNoBIM.Count", count);

                    i = 0;
                    foreach (CheckCaltaNoBIMColorSetting setting in this.checkCaltaNoBIMColorSettings)
                    {
                        // Keys follow "CheckCaltaNoBIM.<i>." so each group's "Name", "Count" and
                        // entries sit under their own prefix, matching Load.
                        string key = ("CheckCaltaNoBIM." + i) + ".";
                        setting.Save(key, settings);
                        i++;
                    }
                }
            }
        }
    }
}
