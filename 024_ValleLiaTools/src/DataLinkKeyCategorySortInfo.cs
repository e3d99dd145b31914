/*
 * Orders categories by their output property values, one value per priority in ValueOrder, and
 * falls back to DataLinkKeyCategory.CompareTo. OutputPropertyValueList supplies the value list for
 * a key tuple, ValueOrder gives the priority keys and their direction, and OrderListDict gives
 * explicit value orders for keys sorted by a fixed list.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
    [Serializable]
    public class DataLinkKeyCategorySortInfo : IComparer<DataLinkKeyCategory>
    {
        public DataLinkValueOrder ValueOrder;
        public Dictionary<List<string>, List<string>> OutputPropertyValueList;
        public Dictionary<string, List<string>> OrderListDict;

        #region IComparer<DataLinkKeyCategory>

        /// <summary>
        /// Categories that have output values come before those that do not; two categories without
        /// values use the natural order.
        /// </summary>
        public virtual int Compare(DataLinkKeyCategory x, DataLinkKeyCategory y)
        {
            bool containsX = this.OutputPropertyValueList.ContainsKey(x.KeyCategories);
            bool containsY = this.OutputPropertyValueList.ContainsKey(y.KeyCategories);
            if (!containsX)
                return containsY ? 1 : x.CompareTo(y);
            if (!containsY)
                return -1;
            List<string> stringList1 = this.OutputPropertyValueList[x.KeyCategories];
            int count1 = stringList1.Count;
            List<string> stringList2 = this.OutputPropertyValueList[y.KeyCategories];
            int count2 = stringList2.Count;
            int index1 = 0;
            int priorityCount = this.ValueOrder.Count;
            for (int priorityIndex = 0; priorityIndex < priorityCount; ++priorityIndex)
            {
                // Stops once both lists are used up; a position past the end of only one list
                // counts as an empty value.
                if (index1 >= count1 && index1 >= count2)
                    break;
                // str2 holds the value for x and str1 the value for y, so a negative result puts x
                // first. A non-empty value sorts ahead of an empty one, and two empty values move
                // on to the next priority.
                string str2 = index1 < count1 ? stringList1[index1] : null;
                string str1 = index1 < count2 ? stringList2[index1] : null;
                ++index1;
                if (string.IsNullOrEmpty(str2) || string.IsNullOrEmpty(str1))
                {
                    if (!string.IsNullOrEmpty(str2))
                        return -1;
                    if (!string.IsNullOrEmpty(str1))
                        return 1;
                }
                else
                {
                    string key = this.ValueOrder.PriorityList[priorityIndex];
                    DataLinkValueOrder.Type type = this.ValueOrder[key];
                    // Ascending and Desending pass the values to StringConvert.CompareDivideNumber
                    // in opposite order; a tie moves on to the next priority.
                    if (type == DataLinkValueOrder.Type.Ascending)
                    {
                        int comparison = StringConvert.CompareDivideNumber(str2, str1);
                        if (comparison != 0)
                            return comparison;
                    }
                    else if (type == DataLinkValueOrder.Type.Desending)
                    {
                        int comparison = StringConvert.CompareDivideNumber(str1, str2);
                        if (comparison != 0)
                            return comparison;
                    }
                    else
                    {
                        // Any other type uses the list in OrderListDict for this key. Listed
                        // values come first, by list position, and unlisted values come after; two
                        // unlisted values or a missing list move on to the next priority. Example:
                        // with list [High, Mid, Low], x Low and y High returns 2 - 0 = 2, so y
                        // comes first.
                        List<string> orderList = new List<string>();
                        if (this.TryGetOrder(key, orderList))
                        {
                            int index2 = orderList.IndexOf(str2);
                            int index3 = orderList.IndexOf(str1);
                            if (index2 >= 0)
                            {
                                if (index3 < 0)
                                    return -1;
                                if (index2 != index3)
                                    return index2 - index3;
                            }
                            else if (index3 >= 0)
                            {
                                return 1;
                            }
                        }
                    }
                }
            }
            // All priorities tied, so the key tuples decide.
            return x.CompareTo(y);
        }

        #endregion

        /// <summary>
        /// Copies the order list for propertyID into orderList, which is cleared even when nothing
        /// is found.
        /// </summary>
        private bool TryGetOrder(string propertyID, List<string> orderList)
        {
            orderList.Clear();
            if (this.OrderListDict.ContainsKey(propertyID))
            {
                orderList.AddRange(this.OrderListDict[propertyID]);
                return true;
            }
            return false;
        }
    }
}
