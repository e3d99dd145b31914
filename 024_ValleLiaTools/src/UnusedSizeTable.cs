using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// Maps a pipe material group name to the sizes that must not be used for that group;
    /// refrigerant groups share one entry.
    /// </summary>
    public class UnusedSizeTable : Dictionary<string, List<double>>
    {
        /// <summary>
        /// A group with no entry or an empty list allows every size; the match is exact double
        /// equality, so a size must equal the stored value bit for bit.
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
        public List<double> GetUnuseSizeList(string sizeType)
        {
            // Normalise first so any refrigerant variant finds the shared entry.
            sizeType = GetSizeTypeName(sizeType);
            if (!ContainsKey(sizeType))
            {
                return null;
            }
            return this[sizeType];
        }
        public static string GetSizeTypeName(string sizeType)
        {
            // Any group name containing the refrigerant marker collapses to the single copper
            // refrigerant group.
            if (sizeType.Contains("冷媒"))
            {
                sizeType = "銅管（冷媒）系";
            }
            return sizeType;
        }
        /// <summary>
        /// Settings layout: "UnusedSizeTable.Count" groups, each with ".j.Name", ".j.Count" and
        /// ".j.0", ".j.1", and so on; e.g. group 2, third size is "UnusedSizeTable.2.2".
        /// </summary>
        public void Load(SettingsProvider setting)
        {
            // Existing entries are dropped, so a load replaces the table rather than merging into
            // it.
            Clear();
            var num = 0;
            setting.GetValue("UnusedSizeTable.Count", ref num);
            var j = 0;
            if (0 < num)
            {
                do
                {
                    var section = "UnusedSizeTable." + j + ".";
                    var str = "";
                    var key = section + "Name";
                    setting.GetValue(key, ref str);
                    var text = str;
                    // A slot with no name is skipped, but the index still advances so later groups
                    // keep their numbers.
                    if (!string.IsNullOrEmpty(text))
                    {
                        var list = new List<double>();
                        // A repeated name overwrites the earlier group's list.
                        this[text] = list;
                        var num2 = 0;
                        var key2 = section + "Count";
                        setting.GetValue(key2, ref num2);
                        var k = 0;
                        if (0 < num2)
                        {
                            do
                            {
                                var num3 = 0.0;
                                var key3 = section + k;
                                setting.GetValue(key3, ref num3);
                                // Zero or negative values, including missing keys left at 0.0, are
                                // not stored.
                                if (num3 > 0.0)
                                {
                                    list.Add(num3);
                                }
                                k++;
                            } while (k < num2);
                        }
                    }
                    j++;
                } while (j < num);
            }
        }
        public void Save(SettingsProvider setting)
        {
            // All old keys go first so groups removed since the last save leave no stale numbered
            // entries behind.
            setting.RemoveStartsWith("UnusedSizeTable.");
            var num = 0;
            foreach (var text in Keys)
            {
                var list = this[text];
                // Empty lists are not written, and the numbering stays dense because num only
                // advances for written groups.
                if (list.Count > 0)
                {
                    var section = "UnusedSizeTable." + num + ".";
                    var key = section + "Name";
                    setting.SetValue(key, text);
                    var num2 = list.Count;
                    var key2 = section + "Count";
                    setting.SetValue(key2, num2);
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
                    num++;
                }
            }
            setting.SetValue("UnusedSizeTable.Count", num);
        }
    }
}
