/*
 * Holds a named list of duct fabrication rules that is persisted under a caller-given key. The
 * constructor seeds one default rule, but Load clears the list and rebuilds it from the stored
 * ItemCount and Item0, Item1 and so on, handing each item its own sub-key. Save writes the name,
 * then the count, then each item in list order under matching sub-keys. Copy rebuilds the list
 * with fresh copies, Equals compares the name and the items position by position, and two searches
 * look for a matching or default target.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// ダクト工作方法設定群のクラス
    /// </summary>
    public class FabricateDuctMethodSet
    {
        #region メンバー変数

        /// <summary>
        /// 工作管理パターン
        /// </summary>
        private string name;

        /// <summary>
        /// 工作管理パターンに適用する工作方法の設定リストを保持
        /// </summary>
        private List<FabricateDuctMethodItem> items = new List<FabricateDuctMethodItem>();
        #endregion

        #region プロパティ
        /// <summary>
        /// 工作管理パターン
        /// </summary>
        public string Name { get { return this.name; } set { this.name = value; } }

        /// <summary>
        /// 工作方法の設定リスト
        /// </summary>
        public List<FabricateDuctMethodItem> Items { get { return this.items; } }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FabricateDuctMethodSet()
        {
            // The name starts empty, and the list starts with one match-everything rule.
            this.name = "";// 未登録;
            // 必ず一つ以上は設定を入れておく
            this.items.Add(FabricateDuctMethodItem.GetDefaultItem());
        }
        #endregion

        #region メソッド
        /// <summary>
        /// 指定の情報から、設定の読込を行う
        /// </summary>
        /// <param name="settingsProvider">設定情報を保持した情報元</param>
        /// <param name="key">キー</param>
        public void Load(SettingsProvider settingsProvider, string key)
        {
            // The name is seeded with "", so a store without a Name key yields an empty name.
            string fabricateDuctMethodSetName = "";
            string strNamekey = key + ".Name";
            settingsProvider.GetValue(strNamekey, ref fabricateDuctMethodSetName);
            this.name = fabricateDuctMethodSetName;
            
            // Clearing also removes the constructor's default item. When ItemCount is missing or
            // not positive, the set ends with no items at all.
            this.items.Clear();
            int itemCount = 0;
            string strItemCountkey = key + ".ItemCount";
            settingsProvider.GetValue(strItemCountkey, ref itemCount);
            if (0 < itemCount)
            {
                for (int i = 0; i < itemCount; i++)
                {
                    FabricateDuctMethodItem item = new FabricateDuctMethodItem();
                    // Each item gets an indexed sub-key. For example, key
                    // "FabricateDuctMethodSettings.Set1" and i = 0 give
                    // "FabricateDuctMethodSettings.Set1.Item0".
                    item.Load(settingsProvider, key + ".Item" + i.ToString());
                    this.items.Add(item);
                }
            }
        }
        /// <summary>
        /// 指定の情報に、設定の保存を行う
        /// </summary>
        /// <param name="settingsProvider">設定情報を保持する保存先</param>
        /// <param name="key">キー</param>
        public void Save(SettingsProvider settingsProvider, string key)
        {
            settingsProvider.SetValue(key + ".Name", this.name);

            // The count is written alongside items 0 to count-1, and Load reads that same
            // contiguous range.
            int count = this.items.Count;
            settingsProvider.SetValue(key + ".ItemCount", count);
            for (int i = 0; i < count; i++)
            {
                this.items[i].Save(settingsProvider, key + ".Item" + i.ToString());
            }
        }

        /// <summary>
        /// 工作モードのクローンを取得する
        /// </summary>
        /// <returns>ダクト工作方法設定群のクローンを返す</returns>
        public FabricateDuctMethodSet Clone()
        {
            // The default item added by the constructor is discarded when Copy clears the list, so
            // the clone holds exactly the source's items.
            FabricateDuctMethodSet retValue = new FabricateDuctMethodSet();
            // 複製されたクラスを返す。
            retValue.Copy(this);

            return retValue;
        }

        /// <summary>
        /// ダクト工作方法設定群の複写を行う
        /// </summary>
        /// <param name="source">複写元のダクト工作方法設定群</param>
        public void Copy(FabricateDuctMethodSet source)
        {
            // Each source item is copied into a new item. The clone and the source share no
            // FabricateDuctMethodItem instances.
            this.name = source.name;
            this.items.Clear();
            foreach (FabricateDuctMethodItem item in source.items)
            {
                FabricateDuctMethodItem newItem = new FabricateDuctMethodItem();
                newItem.Copy(item);
                this.items.Add(newItem);
            }
        }

        /// <summary>
        /// 指定のオブジェクトと値が等しいか判定する
        /// </summary>
        /// <param name="obj">比較対象のオブジェクト</param>
        /// <returns>指定のオブジェクトと値が等しい場合はtrue、等しくない場合はfalse</returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            FabricateDuctMethodSet targetSet = obj as FabricateDuctMethodSet;
            if (targetSet == null) return false;
            if (this.name != targetSet.name) return false;
            // Equality depends on order: the same rules in a different order make two sets
            // unequal.
            if (this.items.Count != targetSet.items.Count) return false;
            for (int i = 0; i < this.items.Count; i++)
            {
                if (!this.items[i].Equals(targetSet.items[i])) return false;
            }
            return true;
        }

        /// <summary>
        /// 工作管理パターンが保持しているいずれかの工作方法設定と"対象"の設定が等しいか判定する
        /// </summary>
        /// <param name="item"></param>
        /// <returns>同一の"対象"がある場合はtrue、それ以外はfalse</returns>
        public bool ContainsSameTarget(FabricateDuctMethodItem item)
        {
            // This is a linear scan that returns at the first item whose target matches, comparing
            // the output parts not at all.
            for (int i = 0; i < this.items.Count; i++)
            {
                if (this.items[i].IsSameTarget(item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 工作管理パターンが保持している既定の工作方法設定を取得する
        /// 既定の工作方法設定がない場合はnullを返す
        /// </summary>
        /// <returns>既定の工作方法設定</returns>
        public FabricateDuctMethodItem GetDefaultTargetItem()
        {
            // Returns the first item with a match-everything target. That is the stored instance
            // itself, so changes to it show up in this set.
            for (int i = 0; i < this.items.Count; i++)
            {
                if (this.items[i].IsDefaultTarget())
                {
                    return this.items[i];
                }
            }
            return null;
        }
        #endregion
    }
}
