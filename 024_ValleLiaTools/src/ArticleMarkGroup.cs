/*
 * Holds one mark group: an id fixed at construction, a free Name and an ArticleMarkOrder list of
 * ids. The group supports copy, clone and value equality over all three. Id 0 is the unclassified
 * group: it shows a fixed label instead of Name, and equality ignores Name for it.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// 墨芽マークグループ情報を格納する
    /// </summary>
    [Serializable]
    public class ArticleMarkGroup
    {
        private UInt32 id;
        public String Name;
        private ArticleMarkOrder order;

        public ArticleMarkGroup(UInt32 id)
        {
            this.id = id;
            // The order list is created once and kept for the group's lifetime; Copy refills it in
            // place, so a list obtained through Order stays attached to this group.
            this.order = new ArticleMarkOrder();
        }

        public UInt32 ID => this.id;

        public ArticleMarkOrder Order => this.order;

        public String DisplayName
        {
            get
            {
                if (this.id == 0)
                {
                    return "未分類";
                }
                return this.Name;
            }
        }

        public override String ToString()
        {
            return this.DisplayName;
        }

        public void Copy(ArticleMarkGroup source)
        {
            this.id = source.id;
            this.Name = source.Name;
            this.order.Clear();
            this.order.AddRange(source.order);
        }

        public ArticleMarkGroup Clone()
        {
            // Copy sets the id again and copies the order entries into the new group's own list,
            // so the clone and this group do not share one list.
            ArticleMarkGroup group = new ArticleMarkGroup(this.id);
            group.Copy(this);
            return group;
        }

        public override Boolean Equals(Object obj)
        {
            UInt32 otherOrderID;
            Int32 count;
            ArticleMarkGroup group = obj as ArticleMarkGroup;
            if (group == null)
            {
                return false;
            }
            UInt32 ownID = this.id;
            if (ownID != group.id)
            {
                return false;
            }
            if ((ownID != 0) && (this.Name != group.Name))
            {
                return false;
            }
            if (this.order.Count != group.order.Count)
            {
                return false;
            }
            count = this.order.Count;
            // Ids are compared position by position, so two groups holding the same ids in a
            // different order are not equal.
            for (Int32 index = 0; index < count; index++)
            {
                otherOrderID = group.order[index];
                if (this.order[index] != otherOrderID)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
