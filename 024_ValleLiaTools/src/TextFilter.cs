using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// Splits the search text on white space. A value matches only if it holds every word, ignoring
    /// case and character width.
    /// </summary>
    [Serializable]
    public class TextFilter
    {
        private string[] pieces;

        public TextFilter(string input)
        {
            pieces = StringConvert.SplitByWhiteSpace(input);
        }

        public bool Empty { [return: MarshalAs(UnmanagedType.U1)] get { return pieces.Length == 0; } }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsMatch(string value)
        {
            // No search words means no filter, so every value matches, even a null or empty one.
            if (pieces.Length == 0)
            {
                return true;
            }
            if (!string.IsNullOrEmpty(value))
            {
                // Both the value and each word are converted with ToFullKana before comparing, so
                // the two sides are matched in the same form.
                value = StringConvert.ToFullKana(value);

                var compareInfo = CultureInfo.CurrentCulture.CompareInfo;
                string additionalCondition;
                var num = 0;

                // Each word may sit anywhere in the value and in any order. The first missing word
                // ends the test with false.
                foreach (string erc in pieces)
                {
                    additionalCondition = pieces[num];
                    additionalCondition = StringConvert.ToFullKana(additionalCondition);
                    if (compareInfo.IndexOf(value, additionalCondition, CompareOptions.IgnoreCase | CompareOptions.IgnoreWidth) < 0)
                    {
                        return false;
                    }
                    num++;
                }
                return true;
            }
            // When there are search words, a null or empty value never matches.
            return false;
        }
    }

    /// <summary>
    /// Keeps a most-recent-first list of search texts in the settings. It uses the keys
    /// prefix.History.Count and prefix.History.Item0 to ItemN-1.
    /// </summary>
    [Serializable]
    public class TextFilterHistory
    {
        private SettingsProvider settings;
        private string prefixKey;
        private int maxCount;

        public TextFilterHistory(SettingsProvider settings, string savePrefixKey, int maxItemCount)
        {
            this.settings = settings;
            prefixKey = savePrefixKey;
            int num;
            // A max item count of zero or less falls back to 20 entries.
            if (maxItemCount <= 0)
            {
                num = 20;
            }
            else
            {
                num = maxItemCount;
            }
            int num1 = num;
            maxCount = num1;
        }

        public void Add(string text)
        {
            // Null or empty text is ignored, so it is never stored.
            if (!string.IsNullOrEmpty(text))
            {
                List<string> strs = AcquireParameters();
                int num;
                int num1 = strs.IndexOf(text);
                // A repeated text is removed from its old position so that it appears once, at the
                // front.
                if (num1 >= 0)
                {
                    strs.RemoveAt(num1);
                }
                strs.Insert(0, text);
                int num2 = maxCount;
                // Once the list grows past maxCount, the oldest entries at the tail are dropped.
                // For example, with a max of 20 and 21 items, index 20 is removed.
                if (strs.Count > num2)
                {
                    num = maxCount;
                    strs.RemoveRange(num, strs.Count - num);
                }
                UpdateParameters(strs);
            }
        }

        public string[] GetItems()
        {
            string[] item;
            List<string> strs = AcquireParameters();
            int num = maxCount;
            item = new string[System.Math.Min(strs.Count, num)];
            strs.CopyTo(0, item, 0, item.Length);
            GC.KeepAlive(this);
            return item;
        }

        private List<string> AcquireParameters()
        {
            int num;
            List<string> strs;
            string item;
            int num1;
            string item1 = null;
            strs = new List<string>();
            num1 = 0;
            string str;
            int num2;
            string[] strArrays = new string[] { prefixKey, ".History.Count" };
            string str1 = string.Concat(strArrays);
            settings.GetValue(str1, ref num1);
            num = 0;
            // Empty stored items are skipped. They do not count toward maxCount, and reading stops
            // after maxCount non-empty items.
            if (0 < num1)
            {
                do
                {
                    num2 = maxCount;
                    if (strs.Count >= num2)
                    {
                        break;
                    }
                    item1 = "";
                    strArrays = new string[] { prefixKey, ".History.Item", null, null };
                    strArrays[2] = num.ToString();
                    str = string.Concat(strArrays);
                    settings.GetValue(str, ref item1);
                    item = item1;
                    if (!string.IsNullOrEmpty(item))
                    {
                        strs.Add(item);
                    }
                    num++;
                } while (num < num1);
            }
            GC.KeepAlive(this);
            return strs;
        }

        private void UpdateParameters(List<string> items)
        {
            int num, num1;
            string str, str1, str2;
            int num2 = maxCount;
            num1 = System.Math.Min(items.Count, num2);
            num = 0;
            // Item keys past the new count are not removed. Readers rely on the Count key to
            // ignore them.
            if (0 < num1)
            {
                do
                {
                    str2 = items[num];
                    string[] strArrays = new string[] { prefixKey, ".History.Item", null, null };
                    strArrays[2] = num.ToString();
                    str1 = string.Concat(strArrays);
                    settings.SetValue(str1, str2);
                    num++;
                } while (num < num1);
            }
            string[] strArrays1 = new string[] { prefixKey, ".History.Count" };
            str = string.Concat(strArrays1);
            settings.SetValue(str, num1);
            GC.KeepAlive(this);
        }
    }
}
