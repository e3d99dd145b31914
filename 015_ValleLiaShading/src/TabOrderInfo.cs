/*
 * Keeps the ordered list of tab names for a Scenes collection, plus a selected index, and keeps
 * that collection's scenes in step when tabs are removed, renamed, swapped or cleared. Add, Insert
 * and Replace trim names first. Add and Replace reject empty or already-present names. MovePrev
 * and MoveNext work through Swap, which swaps two names in the list and then regroups every scene
 * by its tab name. Read and Write store the list under key-prefixed entries, and Read rebuilds it
 * through Add.
 */
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ValleLia.Shading
{
    /// <summary>
    /// タブの並び順とその選択インデックスを保持するクラスです。
    /// </summary>
    [Serializable]
    public class TabOrderInfo : IEnumerable
    {
        /// <summary>
        /// Shared with the caller and not copied, so Remove, Clear, Swap and Replace change the
        /// caller's scenes directly.
        /// </summary>
        private Scenes scenes;
        /// <summary>
        /// Tab names in display order, compared as exact strings by Contains and IndexOf.
        /// </summary>
        private List<string> order;

        /// <summary>
        /// Index into the tab order. The constructor and Clear set it to 0 and Read and Clone
        /// assign it, while the editing methods here leave it unchanged even when tabs move or
        /// disappear.
        /// </summary>
        public int SelectedIndex;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="scenes">紐づく Scenes インスタンス</param>
        public TabOrderInfo(Scenes scenes)
        {
            this.scenes = scenes;
            // A new instance always starts with one default tab, so Count is 1 before any Add.
            this.order = new List<string>();
            this.order.Add("タブ");

            SelectedIndex = 0;
        }

        /// <summary>
        /// 指定したインデックスのタブ名を返します
        /// </summary>
        /// <param name="value">0 始まりのインデックス</param>
        public string this[int value]
        {
            get
            {
                // An index outside 0 to Count-1 makes List throw ArgumentOutOfRangeException. The
                // KeepAlive calls here and below only keep this instance reachable until that
                // point and do not change any result.
                string ns = this.order[value];
                GC.KeepAlive(this);
                return ns;
            }
        }

        /// <summary>
        /// 現在のタブ順序の数を返します。
        /// </summary>
        public int Count
        {
            get
            {
                int count = this.order.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// 新しいタブ名を末尾に追加します。
        /// </summary>
        /// <param name="tabName">追加するタブ名</param>
        public bool Add(string tabName)
        {
            if (tabName == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Trimming first means " A " and "A" count as the same name in the duplicate check
            // below, and a name made only of spaces is rejected.
            tabName = tabName.Trim();

            if (string.IsNullOrEmpty(tabName) == false)
            {
                if (this.order.Contains(tabName) == false)
                {
                    this.order.Add(tabName);

                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 指定したインデックスにタブ名を挿入します。
        /// </summary>
        /// <param name="index">挿入位置</param>
        /// <param name="tabName">挿入するタブ名</param>
        public bool Insert(int index, string tabName)
        {
            if (tabName == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            tabName = tabName.Trim();

            if (string.IsNullOrEmpty(tabName))
            {
                GC.KeepAlive(this);
                return false;
            }

            #region 挿入位置補正
            // Out-of-range positions are clamped, not rejected. With Count 3, index 7 becomes 3
            // (append) and index -2 becomes 0.
            if (index < 0)
            {
                index = 0;
            }
            else if (index > this.Count)
            {
                index = this.Count;
            }
            #endregion

            // Unlike Add, Insert does not check for an existing name, so the same name can appear
            // more than once.
            this.order.Insert(index, tabName);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 指定したタブと、そのタブに属するシーンを削除します
        /// </summary>
        public bool Remove(string tabName)
        {
            // Any other name returns true, even if no tab or scene matched.
            if (string.IsNullOrEmpty(tabName))
            {
                GC.KeepAlive(this);
                return false;
            }

            // Matches are collected first and removed in a second loop, because removing from
            // scenes while it is being enumerated would break the foreach.
            List<Scene> removelist = new List<Scene>();
            foreach (Scene scene in this.scenes)
            {
                if (scene.TabName == tabName)
                {
                    removelist.Add(scene);
                }
            }

            foreach (Scene scene in removelist)
            {
                this.scenes.Remove(scene);
            }

            int cnt = this.Count - 1;
            // Walking backwards removes every occurrence of the name, since each RemoveAt only
            // shifts entries that were already checked.
            for (int i = cnt; i >= 0; i--)
            {
                if (this.order[i] == tabName)
                {
                    this.order.RemoveAt(i);
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// リストおよび全シーンをクリアします。
        /// </summary>
        public void Clear()
        {
            this.order.Clear();
            // This also empties the shared Scenes collection, and it leaves no default tab, unlike
            // the constructor.
            this.scenes.Clear();
            this.SelectedIndex = 0;
        }

        /// <summary>
        /// 2つのタブを入れ替えます
        /// </summary>
        public void Swap(string tabNameA, string tabNameB)
        {
            // The double negation means the method returns when either name is null or empty.
            if (!string.IsNullOrEmpty(tabNameA) == false || !string.IsNullOrEmpty(tabNameB) == false)
            {
                GC.KeepAlive(this);
                return;
            }

            int indexA = this.order.IndexOf(tabNameA);
            GC.KeepAlive(this);
            int indexB = this.order.IndexOf(tabNameB);
            GC.KeepAlive(this);

            // If either name is missing, nothing changes, neither the list nor the scenes.
            if (indexA >= 0 && indexB >= 0)
            {
                // リストの文字を入れ替え
                this.order[indexA] = tabNameB;
                this.order[indexB] = tabNameA;

                // シーンの順序を再構築
                var newSceneOrder = new Dictionary<string, List<Scene>>();
                // Scenes are grouped per tab name, and each group keeps the relative order in
                // which the scenes were enumerated.
                foreach (Scene sc in this.scenes)
                {
                    string tab = sc.TabName;
                    if (!newSceneOrder.ContainsKey(tab))
                        newSceneOrder.Add(tab, new List<Scene>());
                    newSceneOrder[tab].Add(sc);
                }

                // The scenes are cleared only after grouping, because the groups hold the only
                // references used to put them back.
                this.scenes.Clear();

                //リストをもとにシーンを入れ替え
                foreach (var list in newSceneOrder.Values)
                {
                    this.scenes.AddRangeByTab(list);
                }

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 指定したタブ名を、リスト上で１つ前に移動します。
        /// </summary>
        /// <param name="tabName">移動するタブ名</param>
        public void MovePrev(string tabName)
        {
            if (string.IsNullOrEmpty(tabName))
            {
                GC.KeepAlive(this);
                return;
            }

            int index = this.order.IndexOf(tabName);
            GC.KeepAlive(this);

            // Index 0 has no previous tab, and -1 means the name is absent. With [A,B,C],
            // MovePrev("C") finds 2 and calls Swap("B","C"), giving [A,C,B].
            if (index > 0)
            {
                this.Swap(this.order[index - 1], tabName);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 指定したタブ名を、リスト上で１つ後に移動します。
        /// </summary>
        /// <param name="tabName">移動するタブ名</param>
        public void MoveNext(string tabName)
        {
            if (string.IsNullOrEmpty(tabName))
            {
                GC.KeepAlive(this);
                return;
            }

            int index = this.order.IndexOf(tabName);
            GC.KeepAlive(this);

            // The last tab cannot move further back. With [A,B,C], MoveNext("A") calls
            // Swap("A","B"), giving [B,A,C], while MoveNext("C") does nothing.
            if (index >= 0 && index < Count - 1)
            {
                this.Swap(tabName, this.order[index + 1]);
                GC.KeepAlive(this);
            }
        }

        public bool Contains(string tabName)
        {
            bool isContain = this.order.Contains(tabName);
            GC.KeepAlive(this);
            return isContain;
        }

        public int IndexOf(string tabName)
        {
            int index = this.order.IndexOf(tabName);
            GC.KeepAlive(this);
            return index;
        }

        /// <summary>
        /// 指定されたタブ名を新しい名前に置換します。
        /// </summary>
        /// <param name="replacedTabName">置換したいタブ名</param>
        /// <param name="newTabName">新しいタブ名</param>
        /// <returns>置換に成功した場合は true，失敗した場合は false</returns>
        public bool Replace(string replacedTabName, string newTabName)
        {
            if (newTabName == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Only the new name is trimmed, so the old name must match the stored entry exactly.
            newTabName = newTabName.Trim();
            if (!string.IsNullOrEmpty(replacedTabName) && !string.IsNullOrEmpty(newTabName))
            {
                // Renaming a tab to its own name counts as success, with nothing changed and no
                // scenes flagged.
                if (replacedTabName == newTabName)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                int index = this.order.IndexOf(replacedTabName);
                if (index < 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // This rejects a rename onto another existing tab, which would otherwise leave two
                // entries with the same name.
                if (this.order.Contains(newTabName))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                this.order[index] = newTabName;

                // 紐づく Scenes のタブ名を更新
                foreach (Scene scene in this.scenes)
                {
                    // Scenes follow the renamed tab and are flagged as needing a save, because
                    // their stored tab name has changed.
                    if (scene.TabName == replacedTabName)
                    {
                        scene.TabName = newTabName;
                        scene.NeedSaveByViewer = true;
                    }
                }

                GC.KeepAlive(this);
                return true;
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }
        }

        public string[] ToArray()
        {
            string[] ss = this.order.ToArray();
            GC.KeepAlive(this);
            return ss;
        }

        public TabOrderInfo Clone(Scenes scenes)
        {
            var clone = new TabOrderInfo(scenes);
            // A separate copy of the list, so later edits to the clone or the original do not
            // affect each other. It replaces the default tab added by the constructor.
            clone.order = new List<string>(this.order);
            clone.SelectedIndex = this.SelectedIndex;
            return clone;
        }

        public virtual IEnumerator GetEnumerator()
        {
            IEnumerator enumerator = this.order.GetEnumerator();
            GC.KeepAlive(this);
            return enumerator;
        }
        #region " Read/Write methods "

        public void Read(ValleLia.Tools.DictionaryReader reader, string key)
        {
            // Entries are keyed by the prefix. With key "Tab" they are "TabOrderCount",
            // "TabTabNameOrder0", "TabTabNameOrder1" and so on, and "TabSelectedIndex", matching
            // what Write produces.
            string orderKey = "OrderCount";

            string value = null;

            //TabNameOrder
            this.order.Clear();
            int i;
            int orderCount = 0;
            reader.ReadInt32(key + orderKey, ref orderCount);
            for (i = 0; i < orderCount; i++)
            {
                value = "";
                reader.ReadString(key + "TabNameOrder" + i, ref value);
                if (string.IsNullOrEmpty(value) == false)
                {
                    // Going through Add trims each name and drops duplicates, so Count can end up
                    // smaller than the stored count. A stored count of 0 leaves the list empty.
                    this.Add(value);
                }
            }

            //選択タブ
            reader.ReadInt32(key + "SelectedIndex", ref this.SelectedIndex);

            GC.KeepAlive(this);
        }

        public void Write(ValleLia.Tools.DictionaryWriter writer, string key)
        {
            string orderKey = "OrderCount";

            // 並び順に書き込み
            writer.WriteInt32(key + orderKey, this.Count);
            int i;
            for (i = 0; i < this.Count; i++)
            {
                string tab = this.order[i];
                GC.KeepAlive(this);
                writer.WriteString(key + "TabNameOrder" + i, tab);
            }
            //選択タブ
            int selectedIndex = this.SelectedIndex;
            writer.WriteInt32(key + "SelectedIndex", selectedIndex);

            GC.KeepAlive(this);
        }
        #endregion
    }
}
