/*
 * Orders layers for a sorted list. Each Sorter holds four sort-key strings and a reverse flag,
 * read from settings or fixed. The Division setter chooses which Sorter is in use. Compare calls
 * CompareNoReverse, which tries the active keys in order through CompareSingle and then falls back
 * to layer name and file name; Compare then negates the whole result when the active Sorter asks
 * for reverse order. Several keys rely on lookup tables held in public fields. The caller must
 * fill these fields before sorting, or those keys compare as equal.
 */
using Collections = System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Tools;
using System;

namespace ValleLia.Drawing
{
    public class LayerComparer : Collections::IComparer<Layer>
    {
        /// <summary>
        /// PurposeCategories maps a purpose ID to a division label for the "区分" key; PurposeOrder
        /// and PartsSubSetOrder give rank numbers for the "用途" and "材料" keys; LayerCounts gives
        /// per-layer element counts keyed by layer ID for "要素数"; LayerGroup orders group names for
        /// "グループ".
        /// </summary>
        public Collections::Dictionary<uint, string> PurposeCategories;
        public Collections::Dictionary<uint, int> PurposeOrder;
        public Collections::Dictionary<uint, int> PartsSubSetOrder;
        public UInt32Counter LayerCounts;
        public LayerGroups LayerGroup;

        /// <summary>
        /// Index into sorters chosen by Division; when it is outside the list, the indexer yields
        /// empty keys and SortReverse yields true.
        /// </summary>
        private int currentSorterNo;
        private Collections::List<Sorter> sorters;

        #region constructors
        /// <summary>
        /// Builds a single Sorter from Application.Settings for one tab and selects it; with only
        /// index 0 present, setting Division to anything but "汎用" leaves no active Sorter.
        /// </summary>
        public LayerComparer(int tabIndex)
        {
            sorters = new Collections::List<Sorter>();
            var sorter = new Sorter(tabIndex);
            sorters.Add(sorter);
            currentSorterNo = 0;
        }
        /// <summary>
        /// Builds seven Sorters for tabs 0 to 6 from the given settings and starts on index 3, the
        /// same index Division picks for "すべて".
        /// </summary>
        public LayerComparer(SettingsProvider settings)
        {
            sorters = new Collections::List<Sorter>();
            for (int j = 0; j < 7; j++)
            {
                var sorter = new Sorter(settings, j);
                sorters.Add(sorter);
            }
            currentSorterNo = 3;
        }
        #endregion
        public string Division
        {
            set
            {
                // Known labels select Sorters 0, 1, 3 and 4; any other text, such as a division
                // label like "電気", selects Sorter 2.
                if(value == "汎用")
                {
                    currentSorterNo = 0;
                }
                else if (value == "建築")
                {
                    currentSorterNo = 1;
                }
                else if (value == "すべて")
                {
                    currentSorterNo = 3;
                }
                else if (value == "全体一覧")
                {
                    currentSorterNo = 4;
                }
                else
                {
                    currentSorterNo = 2;
                }
            }
        }
        /// <summary>
        /// The attribute names the indexer "SortKey" in metadata; C# callers still use this[index].
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("SortKey")]
        public string this[int index]
        {
            get
            {
                // Out-of-range sorter or key positions give an empty string, which CompareSingle
                // treats as "no key" and returns 0 for, so the comparison moves on to the next
                // slot.
                if (currentSorterNo >= 0 && currentSorterNo < sorters.Count)
                {
                    if (index >= 0 && index < sorters[currentSorterNo].SortKeys.Count)
					{
						var ret = sorters[currentSorterNo].SortKeys[index];
						GC.KeepAlive(this);
						return ret;
                    }
					GC.KeepAlive(this);
					return "";
				}
                else
                {
					GC.KeepAlive(this);
					return "";
				}
            }
            set
            {
                if (currentSorterNo >= 0 && currentSorterNo < sorters.Count)
                {
                    // Writes outside the four slots, or with no active Sorter, are ignored
                    // silently.
                    if (index >= 0 && index < sorters[currentSorterNo].SortKeys.Count)
                        sorters[currentSorterNo].SortKeys[index] = value;
					GC.KeepAlive(this);
				}
                else
                {
					GC.KeepAlive(this);
				}
            }
        }

        public bool SortReverse
        {
            get
            {
                if (currentSorterNo >= 0 && currentSorterNo < sorters.Count)
                {
                    var ret = sorters[currentSorterNo].SortReverse;
					GC.KeepAlive(this);
					return ret;
                }
                else
                {
					GC.KeepAlive(this);
					return true;
				}
            }
        }
        /// <summary>
        /// 比較を実行します。
        /// </summary>
        /// <param name="x">比較対象１</param>
        /// <param name="y">比較対象２</param>
        /// <returns>比較結果</returns>
        public virtual int Compare(Layer x, Layer y)
        {
            // Reversal wraps everything CompareNoReverse decides, including the null ordering and
            // the name and file-name tie-breakers.
            int result;
            result = this.CompareNoReverse(x, y);

            if (this.SortReverse == true)
                result = -result;

            return result;
        }

        public int CompareNoReverse(Layer x, Layer y)
        {
            int result;

            // Before any reversal, null layers sort first and two nulls are equal, so
            // CompareSingle never sees a null layer.
            if ((x == null) && (y == null))
                return 0;
            else if (x == null)
                return -1;
            else if (y == null)
                return 1;

            int index = 0;
            // Tries slots 0 to 3 of the active Sorter and stops at the first non-zero result;
            // empty or unknown keys give 0 and are passed over.
            while(true)
            {
                result = CompareSingle(this[index], x, y);
                if (result != 0)
                    break;
                index++;
                if (index >= 4)
                    break;
            }
            // When all four slots tie, layer name and then file name decide. Two layers equal on
            // both still compare as 0.
            if(result == 0)
            {
                result = CompareSingle("レイヤー名",x, y);
                if (result != 0)
                    return result;
                result = CompareSingle("ファイル名",x, y);
                return result;
            }
            return result;
        }

        public int CompareSingle(string sortKey, Layer x, Layer y)
        {
            // Dispatches on the exact key text; a key matching no branch, or an empty one,
            // compares as equal.
            if (string.IsNullOrEmpty(sortKey))
            {
                GC.KeepAlive(this);
                return 0;
            }
            if (sortKey == "レイヤー名")
            {
                var ret = StringConvert.CompareDivideNumber(x.Name, y.Name);
                GC.KeepAlive(this);
                return ret;
            }
            if (sortKey == "分類")
            {
                int xi = x.CategoryNo;
                var ret = xi.CompareTo(y.CategoryNo);
                GC.KeepAlive(this);
                return ret;
            }
            if (sortKey == "区分")
            {
                // Each layer is reduced to a division label and then to its 0 to 7 code, e.g. an
                // Architecture layer gives "建築" and so 1. An unrecognised label gives -1 and sorts
                // first.
                int xi = Layer.GetDivisionNo(GetDivision(x.Category, x.PurposeID));
                var ret = xi.CompareTo(Layer.GetDivisionNo(GetDivision(y.Category, y.PurposeID)));
                GC.KeepAlive(this);
                return ret;
            }
            if (sortKey == "用途")
            {
                uint pu = x.PurposeID;
                // Layers without a purpose (ID 0) sort before those with one. When either ID is
                // missing from PurposeOrder, or the table is null, control falls through to the
                // final return 0.
                if (pu == 0 && y.PurposeID == 0)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                else if (pu == 0)
                    return -1;
                else if (y.PurposeID == 0)
                    return 1;
                if (PurposeOrder != null && PurposeOrder.ContainsKey(pu) && PurposeOrder.ContainsKey(y.PurposeID))
                {
                    int xi = PurposeOrder[x.PurposeID];
                    var ret = xi.CompareTo(PurposeOrder[y.PurposeID]);
                    GC.KeepAlive(this);
                    return ret;
                }
            }
            if (sortKey == "材料")
            {
                uint pp = x.PartsSubSetID;
                // Same rule as the purpose key: ID 0 sorts first, and an ID absent from
                // PartsSubSetOrder makes the pair compare as equal.
                if (pp == 0 && y.PartsSubSetID == 0)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                else if (pp == 0)
                    return -1;
                else if (y.PartsSubSetID == 0)
                    return 1;
                if (PartsSubSetOrder != null && PartsSubSetOrder.ContainsKey(pp) && PartsSubSetOrder.ContainsKey(y.PartsSubSetID))
                {
                    int xi = PartsSubSetOrder[x.PartsSubSetID];
                    var ret = xi.CompareTo(PartsSubSetOrder[y.PartsSubSetID]);
                    GC.KeepAlive(this);
                    return ret;
                }
            }
            if (sortKey == "グループ")
            {
                if (this.LayerGroup != null)
                {
                    // GroupName substitutes its fallback text for an unset group, so unset layers
                    // are ranked by wherever LayerGroup.IndexOf places that text; with LayerGroup
                    // null this key compares as equal.
                    int xi = this.LayerGroup.IndexOf(x.GroupName);
                    var ret = xi.CompareTo(this.LayerGroup.IndexOf(y.GroupName));
                    GC.KeepAlive(this);
                    return ret;
                }
            }
            if (sortKey == "ファイル名")
            {
                // Empty file names sort first: ~0 is -1, so an empty x before a non-empty y gives
                // -1, two empties give 0, and a non-empty x against an empty y gives 1.
                if (string.IsNullOrEmpty(x.Filename))
                {
                    int ret = 0;
                    if (string.IsNullOrEmpty(y.Filename) == false)
                        ret = ~ret;
                    GC.KeepAlive(this);
                    return ret;
                }
                else if (string.IsNullOrEmpty(y.Filename))
                {
					GC.KeepAlive(this);
					return 1;
				}
                var ret2 = StringConvert.CompareDivideNumber(x.Filename, y.Filename);
                GC.KeepAlive(this);
                return ret2;
            }
            if (sortKey == "色")
            {
                short xi = x.PenColor;
                var ret = xi.CompareTo(y.PenColor);
                GC.KeepAlive(this);
                return ret;
            }
            if (sortKey == "太さ" || sortKey == "太さ(単線/複線)")
            {
                {
                    // The double-pen width decides first; only when it ties does the single-pen
                    // width decide, e.g. widths 2/1 against 2/3 compare 1 with 3 and give a
                    // negative result.
                    short xi = x.PenWidth;
                    if (xi == y.PenWidth)
                    {
                        xi = x.SinglePenWidth;
                        var ret2 = xi.CompareTo(y.SinglePenWidth);
                        GC.KeepAlive(this);
                        return ret2;
                    }
                    else
                    {
						var ret2 = xi.CompareTo(y.PenWidth);
						GC.KeepAlive(this);
						return ret2;
                    }
                }
            }
            if (sortKey == "線種" || sortKey == "線種(単線/複線)")
            {
                {
                    // Same two-step rule as width, using the double-pen pattern first and the
                    // single-pen pattern on a tie.
                    short xn = x.PenPattern;
                    short yn = y.PenPattern;
                    if(xn == yn)
                    {
                        xn = x.SinglePenPattern;
                        var ret2 = xn.CompareTo(y.SinglePenPattern);
                        GC.KeepAlive(this);
                        return ret2;
                    }
                    else
                    {
						var ret2 = xn.CompareTo(yn);
						GC.KeepAlive(this);
						return ret2;
                    }
                }
            }
            if (sortKey == "ＣＧ色")
            {
                uint xu = x.CGColor;
                var ret = xu.CompareTo(y.CGColor);
                GC.KeepAlive(this);
                return ret;
            }
            if (sortKey == "要素数")
            {
                {
                    int xc = 0;
                    int yc = 0;
                    // A layer whose ID is absent from LayerCounts, or any layer when the table is
                    // null, counts as 0 elements.
                    if(LayerCounts != null && LayerCounts.ContainsKey(x.ID))
                    {
                        xc = LayerCounts[x.ID];
                    }
                    if (LayerCounts != null && LayerCounts.ContainsKey(y.ID))
                    {
                        yc = LayerCounts[y.ID];
                    }
                    var ret = xc.CompareTo(yc);
                    GC.KeepAlive(this);
                    return ret;
                }
            }
            {
				GC.KeepAlive(this);
				return 0;
            }
        }

        /// <summary>
        /// Each of these reports true without checking anything, so a caller asking which tables to
        /// supply is told to supply all five.
        /// </summary>
        public bool IsNeedPurposeCategories()
        {
            return true;
		}

        public bool IsNeedPurposeOrder()
        {
            return true;
        }

        public bool IsNeedPartsSubSetOrder()
        {
            return true;
        }

        public bool IsNeedLayerCounts()
        {
            return true;
        }
        public bool IsNeedLayerGroup()
        {
            return true;
        }
        #region method

        public string GetDivision(Layer.LayerCategory category, uint purposeID)
        {
            // The category is checked before the purpose table, which is the reverse of
            // Layer.GetDivision: Architecture and General layers keep their fixed label whatever
            // their purpose. Only other categories consult PurposeCategories, and any miss gives
            // "汎用".
            if (category == Layer.LayerCategory.Architecture)
            {
				GC.KeepAlive(this);
				return "建築";
            }
            if(category == Layer.LayerCategory.General)
            {
				GC.KeepAlive(this);
				return "汎用";
            }
            var pc = this.PurposeCategories;
            if (pc != null && pc.ContainsKey(purposeID))
            {
				var ret = PurposeCategories[purposeID];
				GC.KeepAlive(this);
				return ret;
            }
			GC.KeepAlive(this);
			return "汎用";
        }
        #endregion
        #region nested class
        /// <summary>
        /// Holds exactly four sort-key slots and a reverse flag; CompareNoReverse reads at most
        /// these four.
        /// </summary>
        private class Sorter
        {
            public Collections::List<string> SortKeys;
            public bool SortReverse;
            public Sorter(int tabIndex)
            {
                SortKeys = new Collections::List<string>();
                for (uint i = 0; i < 4; ++i)
                    SortKeys.Add("");
                var target = "LayersSettingDialog.";
                var endWith = ".SortKeyCount";
                // Settings keys join the prefix, tab number and suffix, e.g. tab 2 slot 1 reads
                // "LayersSettingDialog.2.SortKey1". A stored count of 0 puts the layer-name key in
                // slot 1 and leaves slot 0 empty. A negative count reads no keys and sets no
                // default, so only the name and file-name tie-breakers remain.
                var count = Application.Settings.GetInt32(target + tabIndex + endWith, 0);
                if (count == 0)
                    SortKeys[1] = "レイヤー名";
                // The loop stops at four slots even when the stored count is larger; slots beyond
                // the count keep their empty or default value.
                for (int j = 0; j < SortKeys.Count && j < count; j++)
                {
                    target = "LayersSettingDialog.";
                    endWith = ".SortKey";
                    var def = "";
                    SortKeys[j] = Application.Settings.GetString(target + tabIndex + endWith + j, def);
                }
                target = "LayersSettingDialog.";
                endWith = ".SortReverse";
                SortReverse = Application.Settings.GetBoolean(target + tabIndex + endWith, false);
                GC.KeepAlive(this);
            }
            public Sorter(SettingsProvider settings, int tabNo)
            {
                SortKeys = new Collections::List<string>();
                for (uint i = 0; i < 4; ++i)
                    SortKeys.Add("");
                // Tab 4 ignores settings entirely and uses a fixed order of file name, division,
                // purpose and layer name, never reversed.
                if (tabNo == 4)
                {
                    SortKeys[0] = "ファイル名";
                    SortKeys[1] = "区分";
                    SortKeys[2] = "用途";
                    SortKeys[3] = "レイヤー名";
                    SortReverse = false;
                }
                else
                {
                    string target = "LayersSettingDialog.";
                    string endWith = ".SortKeyCount";
                    var count = settings.GetInt32(target + tabNo + endWith, 0);
                    // Here the default for a zero count is purpose in slot 1 and layer name in
                    // slot 2. It differs from the single-tab constructor's default.
                    if (count == 0)
                    {
                        SortKeys[1] = "用途";
                        SortKeys[2] = "レイヤー名";
                    }
                    for (int j = 0; j < SortKeys.Count && j < count; j++)
                    {
                        target = "LayersSettingDialog.";
                        endWith = ".SortKey";
                        var def = "";
                        SortKeys[j] = settings.GetString(target + tabNo + endWith + j, def);
                    }
                    target = "LayersSettingDialog.";
                    endWith = ".SortReverse";
                    SortReverse = settings.GetBoolean(target + tabNo + endWith, false);
                    GC.KeepAlive(this);
                }
            }
        }
        #endregion
    }
}
