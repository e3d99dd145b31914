/*
 * Keeps, for each size-type group name, a list of sizes that must not be used, and stores the
 * table in a SettingsProvider under keys that start with "UnusedSizeTable.". Every lookup goes
 * through GetSizeTypeName, so all type names that contain the marker substring share one group.
 * CanUse returns true unless that group holds the exact size. Load clears the table and rebuilds
 * it from the numbered keys. Save removes every key with the prefix before writing them again, so
 * Load and Save read and write the same layout.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public class UnusedSizeTable : Dictionary<string, List<double>>
    {
        /// <summary>
        /// Returns true when the group is missing or empty. Otherwise the size is usable only if no
        /// stored value equals it exactly, using plain double equality, so 25.0 and 25.0000001
        /// count as different.
        /// </summary>
        public bool CanUse(string sizeType, double size)
        {
            List<double> unuseSizeList = GetUnuseSizeList(sizeType);
            if (unuseSizeList != null && unuseSizeList.Count != 0)
            {
                bool result = !unuseSizeList.Contains(size);
                GC.KeepAlive(this);
                return result;
            }
            return true;
        }
        /// <summary>
        /// Normalises the type name first and returns null instead of throwing when no group
        /// exists; CanUse treats null as no restriction.
        /// </summary>
        public List<double> GetUnuseSizeList(string sizeType)
        {
            sizeType = GetSizeTypeName(sizeType);
            if (!ContainsKey(sizeType))
            {
                return null;
            }
            return this[sizeType];
        }
        /// <summary>
        /// A name that contains the first literal is replaced by the single second literal, so
        /// several type names map to one group; other names pass through unchanged. A null name
        /// throws, because Contains is called on it.
        /// </summary>
        public static string GetSizeTypeName(string sizeType)
        {
            if (sizeType.Contains("冷媒"))
            {
                sizeType = "銅管（冷媒）系";
            }
            return sizeType;
        }
        /// <summary>
        /// Reads this key layout: UnusedSizeTable.Count gives the number of groups; group j uses
        /// UnusedSizeTable.j.Name, UnusedSizeTable.j.Count and UnusedSizeTable.j.k for each size k.
        /// For example, a Count of 2 reads groups 0 and 1.
        /// </summary>
        public void Load(SettingsProvider setting)
        {
            Clear();
            var groupCount = 0;
            setting.GetValue("UnusedSizeTable.Count", ref groupCount);
            var j = 0;
            if (0 < groupCount)
            {
                do
                {
                    var section = "UnusedSizeTable." + j + ".";
                    var str = "";
                    var key = section + "Name";
                    setting.GetValue(key, ref str);
                    var text = str;
                    // Groups with an empty name are skipped. A repeated name replaces the earlier
                    // list, because the indexer assigns rather than adds.
                    if (!string.IsNullOrEmpty(text))
                    {
                        var list = new List<double>();
                        this[text] = list;
                        var sizeCount = 0;
                        var key2 = section + "Count";
                        setting.GetValue(key2, ref sizeCount);
                        var k = 0;
                        if (0 < sizeCount)
                        {
                            do
                            {
                                var size = 0.0;
                                var key3 = section + k;
                                setting.GetValue(key3, ref size);
                                // Only positive sizes are kept, so zero and negative values are
                                // dropped.
                                if (size > 0.0)
                                {
                                    list.Add(size);
                                }
                                k++;
                            } while (k < sizeCount);
                        }
                    }
                    j++;
                } while (j < groupCount);
            }
        }
        public void Save(SettingsProvider setting)
        {
            // Removing the whole prefix first clears any group keys beyond the ones written below.
            setting.RemoveStartsWith("UnusedSizeTable.");
            var groupIndex = 0;
            foreach (var text in Keys)
            {
                var list = this[text];
                // Empty lists are not written, and the numbering stays dense because groupIndex only
                // advances for written groups.
                if (list.Count > 0)
                {
                    var section = "UnusedSizeTable." + groupIndex + ".";
                    var key = section + "Name";
                    setting.SetValue(key, text);
                    var sizeCount = list.Count;
                    var key2 = section + "Count";
                    setting.SetValue(key2, sizeCount);
                    var i = 0;
                    if (0 < list.Count)
                    {
                        do
                        {
                            var val = list[i];
                            var key3 = section + i;
                            setting.SetValue(key3, val);
                            i++;
                        } while (i < list.Count);
                    }
                    groupIndex++;
                }
            }
            // Written last with the number of groups actually written, which Load uses as its loop
            // bound.
            setting.SetValue("UnusedSizeTable.Count", groupIndex);
        }
    }
}
