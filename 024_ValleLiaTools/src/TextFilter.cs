/*
 * Provides whitespace-separated keyword matching and a persisted, most-recent-first history of
 * filter texts. TextFilter splits its input once, and IsMatch requires every piece to occur in the
 * tested value. Both sides are normalized through StringConvert.ToFullKana and compared ignoring
 * case and width. TextFilterHistory keeps its list in a SettingsProvider under prefix +
 * ".History.Count" and prefix + ".History.Item<n>". It reads the list on each call and rewrites it
 * after each Add, so it holds no cached state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using ValleLia.Math;

namespace ValleLia.Tools
{
    [Serializable]
    public class TextFilter
    {
        private string[] pieces;

        public TextFilter(string input)
        {
            pieces = StringConvert.SplitByWhiteSpace(input);
        }

        public bool Empty { [return: MarshalAs(UnmanagedType.U1)] get { return pieces.Length == 0; } }

        /// <summary>
        /// An empty filter matches everything, null included. Otherwise a null or empty value never
        /// matches. The pieces are combined with AND: for example, the filter "pump 2" matches
        /// "Pump-20" but not "Pump-A". The comparison uses the current culture's CompareInfo.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsMatch(string value)
        {
            if (pieces.Length == 0)
            {
                return true;
            }
            if (!string.IsNullOrEmpty(value))
            {
                value = StringConvert.ToFullKana(value);

                var compareInfo = CultureInfo.CurrentCulture.CompareInfo;
                string additionalCondition;
                var index = 0;

                foreach (string erc in pieces)
                {
                    additionalCondition = pieces[index];
                    additionalCondition = StringConvert.ToFullKana(additionalCondition);
                    if (compareInfo.IndexOf(value, additionalCondition, CompareOptions.IgnoreCase | CompareOptions.IgnoreWidth) < 0)
                    {
                        return false;
                    }
                    index++;
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Persists a list of recent filter strings, capped at maxCount, with the newest first.
    /// </summary>
    [Serializable]
    public class TextFilterHistory
    {
        private SettingsProvider settings;
        private string prefixKey;
        private int maxCount;

        /// <summary>
        /// A maximum of zero or less falls back to 20 items.
        /// </summary>
        public TextFilterHistory(SettingsProvider settings, string savePrefixKey, int maxItemCount)
        {
            this.settings = settings;
            prefixKey = savePrefixKey;
            int itemCount;
            if (maxItemCount <= 0)
            {
                itemCount = 20;
            }
            else
            {
                itemCount = maxItemCount;
            }
            int limit = itemCount;
            maxCount = limit;
        }

        /// <summary>
        /// An existing identical entry, compared ordinally, is moved to the front rather than
        /// duplicated. The list is then cut to maxCount. For example, with a maximum of 3, [a, b,
        /// c] plus "b" gives [b, a, c], and adding "d" gives [d, b, a]. Null or empty text is
        /// ignored.
        /// </summary>
        public void Add(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                List<string> strs = AcquireParameters();
                int keep;
                int oldIndex = strs.IndexOf(text);
                if (oldIndex >= 0)
                {
                    strs.RemoveAt(oldIndex);
                }
                strs.Insert(0, text);
                int limit = maxCount;
                if (strs.Count > limit)
                {
                    keep = maxCount;
                    strs.RemoveRange(keep, strs.Count - keep);
                }
                UpdateParameters(strs);
            }
        }

        /// <summary>
        /// AcquireParameters already caps the list at maxCount, so the Min here returns the full
        /// list at most that size.
        /// </summary>
        public string[] GetItems()
        {
            string[] item;
            List<string> strs = AcquireParameters();
            int limit = maxCount;
            item = new string[System.Math.Min(strs.Count, limit)];
            strs.CopyTo(0, item, 0, item.Length);
            GC.KeepAlive(this);
            return item;
        }

        /// <summary>
        /// Reads items in index order until stored Count is reached or maxCount items have been
        /// gathered. Empty items are skipped and do not use up a slot, so the result can be shorter
        /// than the stored Count.
        /// </summary>
        private List<string> AcquireParameters()
        {
            int index;
            List<string> strs;
            string item;
            int storedCount;
            string item1 = null;
            strs = new List<string>();
            storedCount = 0;
            string str;
            int limit;
            string[] strArrays = new string[] { prefixKey, ".History.Count" };
            string str1 = string.Concat(strArrays);
            settings.GetValue(str1, ref storedCount);
            index = 0;
            if (0 < storedCount)
            {
                do
                {
                    limit = maxCount;
                    if (strs.Count >= limit)
                    {
                        break;
                    }
                    item1 = "";
                    strArrays = new string[] { prefixKey, ".History.Item", null, null };
                    strArrays[2] = index.ToString();
                    str = string.Concat(strArrays);
                    settings.GetValue(str, ref item1);
                    item = item1;
                    if (!string.IsNullOrEmpty(item))
                    {
                        strs.Add(item);
                    }
                    index++;
                } while (index < storedCount);
            }
            GC.KeepAlive(this);
            return strs;
        }

        /// <summary>
        /// Writes the items first and then the count. Item keys beyond the new count are not
        /// deleted, but readers ignore them because reading stops at Count.
        /// </summary>
        private void UpdateParameters(List<string> items)
        {
            int index, count;
            string str, str1, str2;
            int limit = maxCount;
            count = System.Math.Min(items.Count, limit);
            index = 0;
            if (0 < count)
            {
                do
                {
                    str2 = items[index];
                    string[] strArrays = new string[] { prefixKey, ".History.Item", null, null };
                    strArrays[2] = index.ToString();
                    str1 = string.Concat(strArrays);
                    settings.SetValue(str1, str2);
                    index++;
                } while (index < count);
            }
            string[] strArrays1 = new string[] { prefixKey, ".History.Count" };
            str = string.Concat(strArrays1);
            settings.SetValue(str, count);
            GC.KeepAlive(this);
        }
    }
}
