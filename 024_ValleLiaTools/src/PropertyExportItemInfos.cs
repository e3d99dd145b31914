/*
 * Holds export entries, each pairing a property description (category, property name and a sum
 * flag) with a collection of property ID strings, plus a list type that builds, deep-copies and
 * queries such entries. Copy and Clone on both types make new PropertyExportPropertyInfo objects
 * and new ID collections. The Add overloads copy the property description but keep the caller's ID
 * collection object as it is.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace ValleLia.Tools
{
    /// <summary>
    /// PropertyExportItemInfoクラス
    /// </summary>
    public class PropertyExportItemInfo
    {
        /// <summary>
        /// プロパティ情報
        /// </summary>
        public PropertyExportPropertyInfo PropertyInfo;

        /// <summary>
        /// 文字列リスト
        /// </summary>
        public StringCollection PropertyIDs;

        /// <summary>
        /// PropertyExportItemInfoクラスをコピーする
        /// </summary>
        /// <param name="source"></param>
        public void Copy(PropertyExportItemInfo source)
        {
            // A new PropertyExportPropertyInfo is filled through its own Copy, so this item never
            // shares the description object with the source.
            PropertyExportPropertyInfo propertyInfo = new PropertyExportPropertyInfo();
            propertyInfo.Copy(source.PropertyInfo);
            this.PropertyInfo = propertyInfo;
            this.PropertyIDs = new StringCollection();
            // OfType<string>() passes on only non-null string elements, so null entries in the
            // source are dropped. A null source.PropertyIDs makes OfType throw
            // ArgumentNullException.
            this.PropertyIDs.AddRange(source.PropertyIDs.OfType<string>().ToArray());
            GC.KeepAlive(this);
        }

        /// <summary>
        /// PropertyExportItemInfoクラスを複製する
        /// </summary>
        /// <returns></returns>
        public PropertyExportItemInfo Clone()
        {
            // The clone is a fresh item filled by Copy, so it shares neither PropertyInfo nor the
            // ID collection with this one.
            PropertyExportItemInfo result = new PropertyExportItemInfo();
            result.Copy(this);
            return result;
        }
    }

    /// <summary>
    /// PropertyExportItemInfoリスト
    /// </summary>
    public class PropertyExportItemInfos : List<PropertyExportItemInfo>
    {
        /// <summary>
        /// プロパティ情報と文字列リストを追加する
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ids"></param>
        public void Add(PropertyExportPropertyInfo info, StringCollection ids)
        {
            PropertyExportItemInfo itemInfo = new PropertyExportItemInfo();
            PropertyExportPropertyInfo propertyInfo = new PropertyExportPropertyInfo();
            propertyInfo.Copy(info);
            itemInfo.PropertyInfo = propertyInfo;
            // ids is stored by reference, not copied: later changes the caller makes to that
            // collection show up in this entry, and GetPropertyIDsList hands out the same object.
            itemInfo.PropertyIDs = ids;
            // With a single item argument, this call resolves to List<T>.Add, not to the overloads
            // declared here.
            this.Add(itemInfo);
        }

        /// <summary>
        /// プロパティ名とタグの情報と文字列リストを追加する
        /// </summary>
        /// <param name="categoryName"></param>
        /// <param name="propertyName"></param>
        /// <param name="isSum"></param>
        /// <param name="ids"></param>
        public void Add(string categoryName, string propertyName, bool isSum, StringCollection ids)
        {
            PropertyExportPropertyInfo propertyInfo = new PropertyExportPropertyInfo();
            propertyInfo.CategoryName = categoryName;
            propertyInfo.PropertyName = propertyName;
            propertyInfo.IsSum = isSum;
            // The other overload copies this description again, so the instance built here is not
            // the one kept in the list.
            this.Add(propertyInfo, ids);
        }

        /// <summary>
        /// 現在のインスタンスにソースの各要素の複製を設定する
        /// </summary>
        /// <param name="source"></param>
        public void Copy(PropertyExportItemInfos source)
        {
            PropertyExportItemInfo itemInfo;
            PropertyExportItemInfo copy;
            // Existing items are dropped first. Each source item is then copied through
            // PropertyExportItemInfo.Copy, so the two lists share no items or ID collections.
            this.Clear();
            foreach (PropertyExportItemInfo item in source)
            {
                itemInfo = item;
                copy = new PropertyExportItemInfo();
                copy.Copy(itemInfo);
                this.Add(copy);
            }
        }

        /// <summary>
        /// 現在のインスタンスのソースと同じコピーを返す
        /// </summary>
        /// <returns></returns>
        public PropertyExportItemInfos Clone()
        {
            PropertyExportItemInfos result = new PropertyExportItemInfos();
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// 各要素のプロパティIDの文字列リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<StringCollection> GetPropertyIDsList()
        {
            // The result holds the items' own ID collections in list order, not copies. An empty
            // list gives an empty result.
            List<StringCollection> result = new List<StringCollection>();
            foreach (PropertyExportItemInfo info in this)
            {
                result.Add(info.PropertyIDs);
            }
            return result;
        }

        /// <summary>
        /// 合計値セット設定存在チェック
        /// </summary>
        /// <returns>存在するか</returns>
        public bool ExistsSumProperty()
        {
            // Returns at the first item whose IsSum is set, and an empty list gives false. Each
            // item's PropertyInfo must be non-null here.
            foreach (PropertyExportItemInfo info in this)
            {
                if (info.PropertyInfo.IsSum)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
