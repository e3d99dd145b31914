/*
 * Maps purpose names to HiddenLinePurposeItem settings and builds a default for any purpose that
 * has no stored entry. Lookups by name return copies, so a caller changes a setting by reading an
 * item, editing it and assigning it back through the indexer, which stores a copy as well.
 * GetPurposeOrder walks the shared PurposeList category by category and item by item and resolves
 * each name through the indexer, so stored entries and defaults come out in list order. Load and
 * Save move the stored entries to and from a SettingsProvider under numbered keys.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// 目的の上下関係のディクショナリ
    /// </summary>
    public class HiddenLinePurposeOrder
    {
        /// <summary>
        /// Supplies each purpose's category for the defaults and the order used by GetPurposeOrder.
        /// The constructor keeps the reference without copying, so later changes to the list show
        /// up here.
        /// </summary>
        private PurposeList purposeList;

        /// <summary>目的名をキーとする目的の上下関係データのディクショナリ</summary>
    private Dictionary<string, HiddenLinePurposeItem> dic;

        /// <summary>目的名を指定して (<see cref="HiddenLinePurposeItem.PurposeName" /> プロパティに対応)、目的の上下関係データを参照する (<see cref="HiddenLinePurposeItem" />)。データがない場合は参照操作により、新しいデータが作成されて返される。その際、目的名に対応する線の前後関係の優先順 (<see cref="HiddenLinePurposeItem.Priority" />) は、<see cref="PurposeList" /> のデフォルトに合わせて仮決めされる</summary>
        public HiddenLinePurposeItem this[string purposeName]
        {
            get
            {
                HiddenLinePurposeItem hiddenLinePurposeItem = null;
                // A stored item comes back as a copy, so editing the result leaves the dictionary
                // unchanged until it is assigned back.
                if (dic.ContainsKey(purposeName))
                {
                    HiddenLinePurposeItem result = new HiddenLinePurposeItem(dic[purposeName]);
                    GC.KeepAlive(this);
                    return result;
                }
                // This default item is returned without being stored, so each read of an unknown
                // name builds a fresh one and Save does not write it.
                hiddenLinePurposeItem = new HiddenLinePurposeItem();
                hiddenLinePurposeItem.PurposeName = purposeName;
                // If the purpose has no category in the list, none of the branches below run and
                // the item keeps the constructor's priority 70 and Lower.
                PurposeCategory purposeCategory = purposeList.GetPurposeCategory(purposeName);
                if (purposeCategory != null)
                {
                    // The groups take base priorities 10, 20, 30, 40, 50, 60 and 70 in that order,
                    // from front to back. A few named purposes move to the back of their group's
                    // band; for example ドレン(空調) gets 29 instead of 20. Every branch sets Lower.
                    if (purposeCategory.GroupName == "電気")
                    {
                        // 電気
                        hiddenLinePurposeItem.Priority = 10;
                        hiddenLinePurposeItem.RoutePriority = HiddenLinePurposeItem.HiddenLineRoutePriority.Lower;
                    }
                    else if (purposeCategory.GroupName == "空調－配管")
                    {
                        // 空調配管
                        if (purposeName == "ドレン(空調)")
                        {
                            hiddenLinePurposeItem.Priority = 29;
                        }
                        else
                        {
                            hiddenLinePurposeItem.Priority = 20;
                        }
                        hiddenLinePurposeItem.RoutePriority = HiddenLinePurposeItem.HiddenLineRoutePriority.Lower;
                    }
                    else if (purposeCategory.GroupName == "空調－ダクト")
                    {
                        // 空調ダクト
                        if (purposeName == "煙導")
                        {
                            hiddenLinePurposeItem.Priority = 39;
                        }
                        else
                        {
                            hiddenLinePurposeItem.Priority = 30;
                        }
                        hiddenLinePurposeItem.RoutePriority = HiddenLinePurposeItem.HiddenLineRoutePriority.Lower;
                    }
                    else if (purposeCategory.GroupName == "衛生－消火")
                    {
                        // 衛生消火
                        if (purposeName == "ドレン(消火)")
                        {
                            hiddenLinePurposeItem.Priority = 49;
                        }
                        else
                        {
                            hiddenLinePurposeItem.Priority = 40;
                        }
                        hiddenLinePurposeItem.RoutePriority = HiddenLinePurposeItem.HiddenLineRoutePriority.Lower;
                    }
                    else if (purposeCategory.GroupName == "衛生－ガス")
                    {
                        // 衛生ガス
                        hiddenLinePurposeItem.Priority = 50;
                        hiddenLinePurposeItem.RoutePriority = HiddenLinePurposeItem.HiddenLineRoutePriority.Lower;
                    }
                    else if (purposeCategory.GroupName == "衛生－給排水")
                    {
                        // 衛生給排水
                        if (purposeName == "給水" || purposeName.StartsWith("給湯"))
                        {
                            hiddenLinePurposeItem.Priority = 60;
                        }
                        else if (purposeName == "汚水" || purposeName == "雑排水")
                        {
                            hiddenLinePurposeItem.Priority = 69;
                        }
                        else
                        {
                            hiddenLinePurposeItem.Priority = 65;
                        }
                        hiddenLinePurposeItem.RoutePriority = HiddenLinePurposeItem.HiddenLineRoutePriority.Lower;
                    }
                    else
                    {
                        // その他
                        hiddenLinePurposeItem.Priority = 70;
                        hiddenLinePurposeItem.RoutePriority = HiddenLinePurposeItem.HiddenLineRoutePriority.Lower;
                    }
                }
                GC.KeepAlive(this);
                return hiddenLinePurposeItem;
            }
            set
            {
                // The value is copied before it is stored, so later changes to the caller's object
                // do not reach the dictionary. The key is the indexer argument, not
                // value.PurposeName. A null value stores an item with a null name, priority 0 and
                // Same.
                HiddenLinePurposeItem value2 = new HiddenLinePurposeItem(value);
                dic[purposeName] = value2;
                GC.KeepAlive(this);
            }
        }

        /// <summary>初期化を指定して、HiddenLinePurposeOrder インスタンスを初期化する (<see cref="HiddenLinePurposeOrder" />)</summary>
        /// <param name="purposeList">初期化時に目的の上下関係データを設定するために参照する (<see cref="PurposeList" />)</param>
        public HiddenLinePurposeOrder(PurposeList purposeList)
        {
            this.purposeList = purposeList;
            dic = new Dictionary<string, HiddenLinePurposeItem>();
        }

        /// <summary>目的リストの順に従って整列した目的の上下関係のリストを取得する</summary>
        public List<HiddenLinePurposeItem> GetPurposeOrder()
        {
            List<HiddenLinePurposeItem> list = new List<HiddenLinePurposeItem>();
            // Only purposes present in the list appear, so stored entries for names missing from
            // the list are left out. A name listed twice yields two items.
            foreach (PurposeCategory purposeCategory in purposeList)
            {
                foreach (PurposeItem purposeItem in purposeCategory)
                {
                    // Going through the indexer means each element is a copy or a fresh default,
                    // never the stored object.
                    HiddenLinePurposeItem hiddenLinePurposeItem = this[purposeItem.Name];
                    list.Add(hiddenLinePurposeItem);
                }
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>目的の上下関係のデータを消去する</summary>
        public void Clear()
        {
            // After clearing, every lookup falls back to the group defaults.
            dic.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 設定値を指定された SettingsProvider から読み込みます
        /// </summary>
        /// <param name="settingsProvider">設定値の読み込み元</param>
        public void Load(SettingsProvider settingsProvider)
        {
            // Entries already in the dictionary but absent from the provider are dropped, not
            // merged.
            dic.Clear();
            // Starts at 0, so if the provider leaves the count unchanged the loop reads nothing.
            int count = 0;
            settingsProvider.GetValue("HiddenLinePurposeOrder.Count", ref count);
            for (int i = 0; i < count; i++)
            {
                string value = "";
                settingsProvider.GetValue($"HiddenLinePurposeOrder.{i}.Name", ref value);
                string text = value;
                // An empty name skips that index, and the loop still runs up to count.
                if (!string.IsNullOrEmpty(text))
                {
                    HiddenLinePurposeItem hiddenLinePurposeItem = new HiddenLinePurposeItem();
                    hiddenLinePurposeItem.PurposeName = text;
                    // 70 and Lower are the fallbacks when an entry has no stored priority or route
                    // relation, the same values the parameterless constructor sets.
                    int priority = 70;
                    settingsProvider.GetValue($"HiddenLinePurposeOrder.{i}.Priority", ref priority);
                    hiddenLinePurposeItem.Priority = priority;
                    hiddenLinePurposeItem.RoutePriority = settingsProvider.GetEnum<HiddenLinePurposeItem.HiddenLineRoutePriority>($"HiddenLinePurposeOrder.{i}.RoutePriority", HiddenLinePurposeItem.HiddenLineRoutePriority.Lower);
                    // A name that appears under two indices keeps the later entry.
                    dic[text] = hiddenLinePurposeItem;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 設定値を指定された SettingsProvider に保存します
        /// </summary>
        /// <param name="settingsProvider">設定値の保存先</param>
        public void Save(SettingsProvider settingsProvider)
        {
            int count = dic.Count;
            // The count equals the number of indices written after it, so Load reads back exactly
            // these entries. Keys with higher indices left by an earlier, larger save are not
            // removed; Load ignores them because it stops at Count.
            settingsProvider.SetValue("HiddenLinePurposeOrder.Count", count);
            int index = 0;
            foreach (HiddenLinePurposeItem item in dic.Values)
            {
                // The saved name is the item's own PurposeName, and Load then uses that name as
                // the dictionary key.
                string purposeName = item.PurposeName;
                settingsProvider.SetValue($"HiddenLinePurposeOrder.{index}.Name", purposeName);
                int priority = item.Priority;
                settingsProvider.SetValue($"HiddenLinePurposeOrder.{index}.Priority", priority);
                settingsProvider.SetValue($"HiddenLinePurposeOrder.{index}.RoutePriority", item.RoutePriority);
                index++;
            }
            GC.KeepAlive(this);
        }
    }
}
