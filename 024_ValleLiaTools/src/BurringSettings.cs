/*
 * Stores burring heights per pipe size for two materials, steel and stainless, each in its own
 * dictionary keyed by size. Lookups for a size with no entry fall back to DefaultHeight. Steel
 * heights use a get/set method pair and stainless heights use the indexer. Load and Save persist
 * both tables through a SettingsProvider: each table is written as a Count key followed by Size.N
 * and Height.N key pairs, with N running from 0 to Count-1.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SpreadsheetGear;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public class BurringSettings
    {
        /// <summary>
        /// Returned by both lookups for any pipe size without its own entry, and used as the
        /// starting height when Load reads each entry.
        /// </summary>
        public const double DefaultHeight = 8.0;
        /// <summary>
        /// Keys are compared by exact double equality, so 25.0 and 25.0000001 are separate entries
        /// and a lookup must use the same value that was stored.
        /// </summary>
        private Dictionary<double, double> steelHeights;
        private Dictionary<double, double> stainlessHeights;
        public BurringSettings()
        {
            steelHeights = new Dictionary<double, double>();
            stainlessHeights = new Dictionary<double, double>();
        }

        /// <summary>
        /// For a size with no entry this returns DefaultHeight without adding an entry, so Save
        /// will not write that fallback.
        /// </summary>
        public double get_SteelBurringHeight(double pipeSize)
        {
            if (steelHeights.ContainsKey(pipeSize))
            {
                return steelHeights[pipeSize];
            }
            else
            {
                return BurringSettings.DefaultHeight;
            }
        }
        public void set_SteelBurringHeight(double pipeSize, double value)
        {
            steelHeights[pipeSize] = value;
        }

        /// <summary>
        /// The attribute renames the indexer's underlying property from Item to
        /// StainlessBurringHeight for callers that do not use C# indexer syntax.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("StainlessBurringHeight")]
        public double this[double pipeSize]
        {
            get
            {
                if (stainlessHeights.ContainsKey(pipeSize))
                {
                    return stainlessHeights[pipeSize];
                }
                else
                {
                    return BurringSettings.DefaultHeight;
                }

            }
            set
            {
                stainlessHeights[pipeSize] = value;
            }
        }

        public void Load(SettingsProvider settingsProvider)
        {
            // Both tables are emptied first, so a load replaces the current entries rather than
            // merging with them.
            steelHeights.Clear();
            stainlessHeights.Clear();

            // count is preset to 0, and each size and height is preset before its GetValue call,
            // so those values stand whenever the provider leaves the ref argument unchanged.
            int count = 0;
            settingsProvider.GetValue("BurringSettings.SteelHeights.Count", ref count);
            for (int index = 0; index < count; ++index)
            {
                string key;
                double size = 0;

                key = "BurringSettings.SteelHeights.Size." + index;
                settingsProvider.GetValue(key, ref size);

                string key2;
                double height = BurringSettings.DefaultHeight;

                key2 = "BurringSettings.SteelHeights.Height." + index;
                settingsProvider.GetValue(key2, ref height);

                // If two indices hold the same size, the later index overwrites the earlier one.
                steelHeights[size] = height;
            }

            count = 0;
            settingsProvider.GetValue("BurringSettings.StainlessHeights.Count", ref count);
            for (int index = 0; index < count; ++index)
            {
                string key;
                double size = 0;

                key = "BurringSettings.StainlessHeights.Size." + index;
                settingsProvider.GetValue(key, ref size);

                string key2;
                double height = BurringSettings.DefaultHeight;

                key2 = "BurringSettings.StainlessHeights.Height." + index;
                settingsProvider.GetValue(key2, ref height);

                stainlessHeights[size] = height;
            }
        }

        public void Save(SettingsProvider settingsProvider)
        {
            // The index is positional, following the dictionary's key order, and it matches the
            // 0..Count-1 loop in Load. For example, two steel entries produce Count=2 plus Size.0,
            // Height.0, Size.1 and Height.1.
            int count = steelHeights.Count;
            settingsProvider.SetValue("BurringSettings.SteelHeights.Count", count);
            int index = 0;
            foreach (double size in steelHeights.Keys)
            {
                string key;

                key = "BurringSettings.SteelHeights.Size." + index;
                settingsProvider.SetValue(key, size);

                double height = steelHeights[size];

                string key2;

                key2 = "BurringSettings.SteelHeights.Height." + index;
                settingsProvider.SetValue(key2, height);

                index = index + 1;
            }

            count = stainlessHeights.Count;
            settingsProvider.SetValue("BurringSettings.StainlessHeights.Count", count);
            index = 0;
            foreach (double size in stainlessHeights.Keys)
            {

                string key;

                key = "BurringSettings.StainlessHeights.Size." + index;
                settingsProvider.SetValue(key, size);

                double height = stainlessHeights[size];

                string key2;
                key2 = "BurringSettings.StainlessHeights.Height." + index;
                settingsProvider.SetValue(key2, height);

                index = index + 1;

            }

        }
    }
}
