/*
 * Tallies custom properties by type and name, and orders them. CustomPropertyInfo holds one tally
 * and defines the sort order: by SortNo first, then by name, with two fixed names kept at the end.
 * CustomPropertyInfos merges tallies. A repeated type and name pair raises the existing Count
 * instead of adding an entry, so the list keeps at most one entry per pair when it is filled only
 * through these methods.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ValleLia.Commands
{
    /// <summary>
    /// カスタム属性の情報クラス
    /// </summary>
    public class CustomPropertyInfo : IComparable<CustomPropertyInfo>
    {
        public string Type;
        public string Name;
        public int Count;
        public int SortNo;

        /// <summary>
        /// True only when both fields match exactly, using ordinal string equality.
        /// </summary>
        public bool EqualsTypeAndName(string type, string name)
        {
            if (Type == type && Name == name)
                return true;
            else
                return false;
        }
        /// <summary>
        /// The lower SortNo comes first. Among equal SortNo, a matching name returns 0. The name
        /// "自定义属性项目未登录的对象" sorts after every other name, and "未设置" sorts after ordinary names but
        /// before that one. All remaining names use string.CompareTo.
        /// </summary>
        public virtual int CompareTo(CustomPropertyInfo obj)
        {
            if (this.SortNo < obj.SortNo)
                return -1;
            else if (this.SortNo > obj.SortNo)
                return 1;
            if (Name == obj.Name)
                return 0;
            //追加項目
            if ("自定义属性项目未登录的对象" == obj.Name)
                return -1;
            if ("自定义属性项目未登录的对象" == Name)
                return 1;
            if ("未设置" == obj.Name)
                return -1;
            if ("未设置" == Name)
                return 1;
            return Name.CompareTo(obj.Name);
        }
    }

    /// <summary>
    /// カスタム属性の情報クラスのリスト
    /// </summary>
    [DefaultMember("Item")]
    public class CustomPropertyInfos : List<CustomPropertyInfo>
    {
        /// <summary>
        /// Searches the list in order. For a pair already present, only Count rises and sortNo is
        /// ignored, so the first SortNo seen is kept. A new pair is appended with Count 1.
        /// </summary>
        public void Add(string type, string name, int sortNo)
        {
            foreach (CustomPropertyInfo info in this)
            {
                if (info.EqualsTypeAndName(type, name))
                {
                    info.Count += 1;
                    return;
                }
            }
            CustomPropertyInfo newInfo = new CustomPropertyInfo();
            newInfo.Type = type;
            newInfo.Name = name;
            newInfo.Count = 1;
            newInfo.SortNo = sortNo;
            Insert(this.Count, newInfo);
        }
        /// <summary>
        /// Copies into a fresh instance rather than storing addInfo, so later changes to addInfo do
        /// not reach this list. For example, an existing count of 2 plus an addInfo count of 3
        /// gives 5.
        /// </summary>
        public void AddInfo(CustomPropertyInfo addInfo)
        {
            foreach (CustomPropertyInfo info in this)
            {
                if (info.EqualsTypeAndName(addInfo.Type, addInfo.Name))
                {
                    info.Count += addInfo.Count;
                    return;
                }
            }
            CustomPropertyInfo newInfo = new CustomPropertyInfo();
            newInfo.Type = addInfo.Type;
            newInfo.Name = addInfo.Name;
            newInfo.Count = addInfo.Count;
            newInfo.SortNo = addInfo.SortNo;
            Insert(this.Count, newInfo);
        }
        /// <summary>
        /// Merges entry by entry through AddInfo, so pairs that appear in both lists are summed
        /// rather than duplicated.
        /// </summary>
        public void AddRange(CustomPropertyInfos addInfos)
        {
            foreach (CustomPropertyInfo addInfo in addInfos)
            {
                AddInfo(addInfo);
            }
        }
        public CustomPropertyInfos()
        {
        }
    }
}
