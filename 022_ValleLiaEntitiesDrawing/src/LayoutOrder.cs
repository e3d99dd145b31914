/*
 * Keeps the display order of layouts as an array of layout ids and the order of tab groups as an
 * array of group names, and mirrors both into Database.LayoutOrder and Database.LayoutGroupOrder.
 * The Order and GroupOrder properties copy arrays in both directions; their setters call Backup,
 * update Database and invalidate the tab panel. Sort regroups the ids by each layout's tab group
 * so that the groups follow GroupOrder, and it writes the result through Order. The database
 * notifications publish, clear or republish both arrays. Read and Write store the arrays under
 * counted keys with the Item. and GroupItem. prefixes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;

namespace ValleLia.Entities.Drawing
{
    //============================================================================
    /// <summary>
    /// レイアウトの順番情報をもっているオブジェクトです。
    /// </summary>
    [Serializable]
    public class LayoutOrder : SystemEntity
    {
        /// <summary>
        /// Null until it is set, copied or read; the getters treat null as an empty array.
        /// </summary>
        private UInt32[] order;
        /// <summary>
        /// Group names, which may include empty or repeated entries; Sort ignores those.
        /// </summary>
        private String[] groupOrder;


        public LayoutOrder()
        {
        }


        /// <summary>
        /// レイアウト順番を取り出したり格納します。
        /// </summary>
        public UInt32[] Order
        {
            get
            {
                UInt32[] result = this.order;
                if (result == null)
                {
                    // A null field yields a new empty array; otherwise a copy is returned, so
                    // callers cannot change the stored order.
                    return new UInt32[0];
                }
                result = (UInt32[])result.Clone();
                
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // value must not be null, since it is cloned directly. Backup is called while the
                // old array is still stored.
                this.Backup();
                this.order = (UInt32[])value.Clone();
                
                // Database receives a copy through the getter, not the stored array itself.
                this.Database.LayoutOrder = this.Order;
                this.Database.InvalidateTabPanel();

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// レイアウトのグループ順番を取り出したり格納します。
        /// </summary>
        public String[] GroupOrder
        {
            get
            {
                String[] result = this.groupOrder;
                if (result == null)
                {
                    return new String[0];
                }
                result = (String[])result.Clone();
                
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.Backup();
                this.groupOrder = (String[])value.Clone();
                
                this.Database.LayoutGroupOrder = this.GroupOrder;
                this.Database.InvalidateTabPanel();

                GC.KeepAlive(this);
            }
        }

        public void Sort( [MarshalAs(UnmanagedType.U1)] Boolean updateTabPanel)
        {
            UInt32[] currentOrder = this.order;
            // Fewer than two ids cannot be reordered, so nothing changes and no Backup happens.
            if (currentOrder == null || currentOrder.Length < 2)
            {
                return;
            }
            List<List<UInt32>> groups = new List<List<UInt32>>();
            List<String> groupNames = new List<String>();
            String[] currentGroupOrder = this.groupOrder;
            if (currentGroupOrder != null)
            {
                // Named groups come first, in GroupOrder order. Empty names and repeats are
                // skipped, so each name maps to exactly one list.
                foreach (String groupName in currentGroupOrder)
                {
                    if (!String.IsNullOrEmpty(groupName) && !groupNames.Contains(groupName))
                    {
                        groupNames.Add(groupName);
                        groups.Add(new List<UInt32>());
                    }
                }
            }
            foreach (UInt32 id in currentOrder)
            {
                // Ids for which FindLayout returns null are left out of the new order.
                ValleLia.Drawing.Layout layout = this.FindLayout(id);
                if (layout != null)
                {
                    Int32 groupIndex = groupNames.IndexOf(layout.TabGroupText);
                    // A group not named in GroupOrder gets a new list at the end, in the order its
                    // first layout appears; layouts with an empty group text are handled this way
                    // too.
                    if (groupIndex < 0)
                    {
                        groupIndex = groupNames.Count;
                        groupNames.Add(layout.TabGroupText);
                        groups.Add(new List<UInt32>());
                    }
                    groups[groupIndex].Add(id);
                }
            }
            // groups is empty only when GroupOrder has no usable names and no id matched a layout;
            // the order is then kept as it is. If GroupOrder has names but no id matches, all
            // lists are empty and Order becomes an empty array.
            if (groups.Count <= 0)
            {
                GC.KeepAlive(this);
                return;
            }
            // Worked example: order 5, 7, 9 and GroupOrder B, A, with layouts 5 and 9 in group A
            // and 7 in group B. This gives the lists B: 7 and A: 5, 9, joined into 7, 5, 9. Ids
            // keep their relative order within a group.
            for (Int32 index = 1; index < groups.Count; index++)
            {
                groups[0].AddRange(groups[index]);
            }
            // Going through the Order setter backs up, updates Database and invalidates the tab
            // panel; GroupOrder itself is not changed.
            this.Order = groups[0].ToArray();
            if (updateTabPanel)
            {
                // UpdateTabPanel is an optional step on top of the invalidation the setter has
                // already done.
                this.Database.UpdateTabPanel();
            }

            GC.KeepAlive(this);
        }

        #region DbEntity の仮想関数

        /// <summary>
        /// 固有のタイプをデーターベース内で出力します。
        /// </summary>
        public override String EntityType
        {
            get
            {
                return "Drawing.LayoutOrder.LayoutOrder";
            }
        }

        /// <summary>
        /// 生成するためのメソッドです。
        /// </summary>
        public override DbEntity Clone()
        {
            LayoutOrder clone = new LayoutOrder();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// コピーするメソッドです。
        /// </summary>
        /// <param name="sourceEntity">コピー元のデーターベースのオブジェクトです。</param>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            // Arrays are copied, not shared, so later edits to either entity do not reach the
            // other; a null source array stays null.
            LayoutOrder from = sourceEntity as LayoutOrder;
            if (from != null)
            {
                UInt32[] sourceOrder = from.order;
                if (sourceOrder == null)
                {
                    this.order = null;
                }
                else
                {
                    this.order = (UInt32[])sourceOrder.Clone();
                }
                String[] sourceGroupOrder = from.groupOrder;
                if (sourceGroupOrder == null)
                {
                    this.groupOrder = null;
                }
                else
                {
                    this.groupOrder = (String[])sourceGroupOrder.Clone();
                }
            }
        }

        /// <summary>
        /// データーベースから読み込みます。
        /// </summary>
        /// <param name="reader">読み込むリーダーオブジェクトです。</param>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            String itemKey = "Item.";
            Int32 count = 0;
            // Keys are the prefix plus Count or plus the index, e.g. Item.Count, Item.0, Item.1.
            // count starts at 0, so if the reader leaves it unchanged the array comes back empty
            // rather than null.
            reader.ReadInt32(String.Concat(itemKey, "Count"), ref count);
            this.order = new UInt32[count];
            for (Int32 index = 0; index < count; index++)
            {
                UInt32 id = 0;
                reader.ReadID(String.Concat(itemKey, index), ref id);
                this.order[index] = id;
            }
            String groupKey = "GroupItem.";
            count = 0;
            reader.ReadInt32(String.Concat(groupKey, "Count"), ref count);
            this.groupOrder = new String[count];
            for (Int32 index = 0; index < count; index++)
            {
                String groupName = null;
                reader.ReadString(String.Concat(groupKey, index), ref groupName);
                this.groupOrder[index] = groupName;
            }
        }

        /// <summary>
        /// データーベースに書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライターオブジェクトです。</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            String itemKey = "Item.";
            UInt32[] currentOrder = this.order;
            // A null array writes no keys at all, not even its Count.
            if (currentOrder != null)
            {
                writer.WriteInt32(String.Concat(itemKey, "Count"), currentOrder.Length);
                for (Int32 index = 0; index < currentOrder.Length; index++)
                {
                    writer.WriteID(String.Concat(itemKey, index), currentOrder[index]);
                }
            }
            String groupKey = "GroupItem.";
            String[] currentGroupOrder = this.groupOrder;
            if (currentGroupOrder != null)
            {
                writer.WriteInt32(String.Concat(groupKey, "Count"), currentGroupOrder.Length);
                for (Int32 index = 0; index < currentGroupOrder.Length; index++)
                {
                    writer.WriteString(String.Concat(groupKey, index), currentGroupOrder[index]);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 文字列から数値を取り出すオブジェクトを返すメソッドです。
        /// </summary>
        /// <param name="name">數値を取り出す文字列です。</param>
        /// <param name="value">取りだした数値です。</param>
        /// <returns>成功すれば true を返します。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean GetParameter(String name, ref String value)
        {
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            Boolean boolean = false;
            // Order is the only extra name; its value is the id array as converted by
            // StringConvert.ToString.
            if (name == "Order")
            {
                boolean = true;
                value = StringConvert.ToString<UInt32>(this.Order);
            }

            GC.KeepAlive(this);
            return boolean;
        }

        /// <summary>
        /// 文字列から数値を取り出すメソッドです。
        /// </summary>
        /// <param name="name">文字列から数値を取り出すメソッドです。</param>
        /// <param name="value">取りだした数値です。</param>
        /// <returns>成功すれば true を返します。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean SetParameter(String name, String value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }
            Boolean boolean = false;
            if (name == "Order")
            {
                boolean = true;
                // Setting Order this way goes through the property setter, so the change is backed
                // up and pushed to Database like any other.
                this.Order = StringConvert.ToUInt32Array(value);
            }

            GC.KeepAlive(this);
            return boolean;
        }

        /// <summary>
        /// データーベースに書き込まれた時に通知されるでメソッドです。
        /// </summary>
        /// <param name="arg">通知される事由です。</param>
        public override void AddToDatabaseEvent(DatabaseEventArg arg)
        {
            this.Database.LayoutOrder = this.Order;
            this.Database.LayoutGroupOrder = this.GroupOrder;

            // During Undo the arrays are published, but the tab panel is not invalidated.
            if (arg != DatabaseEventArg.Undo)
            {
                this.Database.InvalidateTabPanel();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// データーベースから削除される時に通知されるメソッドです。
        /// </summary>
        /// <param name="arg">通知される事由です。</param>
        public override void RemoveToDatabaseEvent(DatabaseEventArg arg)
        {
            // Removal publishes empty arrays rather than null; invalidation is skipped during
            // Redo.
            this.Database.LayoutOrder = new UInt32[0];
            this.Database.LayoutGroupOrder = new String[0];

            if (arg != DatabaseEventArg.Redo)
            {
                this.Database.InvalidateTabPanel();
            }
            
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 変更が取消されて復帰する時に通知されるメソッドです。
        /// </summary>
        /// <param name="arg">通知される事由です。</param>
        public override void RestoreToDatabaseEvent(DatabaseEventArg arg)
        {
            // Restore always republishes both arrays and invalidates the tab panel.
            this.Database.LayoutOrder = this.Order;
            this.Database.LayoutGroupOrder = this.GroupOrder;
            this.Database.InvalidateTabPanel();
            
            GC.KeepAlive(this);
        }
        #endregion // #region DbEntity の仮想関数
    }
}
