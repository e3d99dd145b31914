/*
 * Keeps every registered fabrication set plus the name of the current one, and persists them under
 * the fixed prefix "FabricateDuctMethodSettings". Load reads the current name and SetCount, then
 * loads each set from prefix.Set0, prefix.Set1 and so on. Save first calls RemoveStartsWith on the
 * prefix and then writes the same layout, which each set extends with its own Name, ItemCount and
 * Item keys. GetCurrentSet finds the current set by name through TryGetSet. Copy and Equals walk
 * the list in order.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// ダクト工作方法設定群の情報クラス
    /// </summary>
    public class FabricateDuctMethodSettings
    {
        #region メンバー変数

        /// <summary>
        /// 現在の工作管理パターン設定群
        /// </summary>
        private string currentSetName;

        /// <summary>
        /// 工作管理パターン設定群の登録リスト
        /// </summary>
        private List<FabricateDuctMethodSet> list = new List<FabricateDuctMethodSet>();
        #endregion

        #region プロパティ
        /// <summary>
        /// 現在の工作管理パターン設定群
        /// </summary>
        public string CurrentSetName { get { return this.currentSetName; } set { this.currentSetName = value; } }

        /// <summary>
        /// 工作管理パターン設定群の登録リスト
        /// </summary>
        public List<FabricateDuctMethodSet> List { get { return this.list; } }

        #endregion

        #region メソッド
        /// <summary>
        /// 既に利用されている工作管理パターンの名前リストを取得する
        /// </summary>
        /// <returns>既に利用されている工作管理パターンの名前リスト</returns>
        public List<string> GetUsedNameList()
        {
            // Names come back in list order. Duplicates and empty names are kept as they are.
            List<string> nameList = new List<string>();
            foreach (FabricateDuctMethodSet set in this.list)
            {
                nameList.Add(set.Name);
            }
            return nameList;
        }

        /// <summary>
        /// 指定の名前に等しい工作管理パターン設定群を取得する
        /// </summary>
        /// <param name="name">工作管理パターン設定群の名前</param>
        /// <param name="value">工作管理パターン設定群</param>
        /// <returns>取得判定</returns>
        public bool TryGetSet(string name, ref FabricateDuctMethodSet value)
        {
            // Names are compared with ordinal string equality, and the first set with that name
            // wins. When nothing matches, value keeps whatever the caller passed in.
            foreach (FabricateDuctMethodSet set in this.list)
            {
                if (set.Name == name)
                {
                    value = set;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 現在の工作管理パターンの工作管理パターン設定群を取得する
        /// 現在の工作管理パターンがない場合はnullを返す
        /// </summary>
        /// <returns>現在の工作管理パターンの工作管理パターン設定群</returns>
        public FabricateDuctMethodSet GetCurrentSet()
        {
            // Returns null when the current name matches no set, which includes an empty list or a
            // current name that was never loaded.
            string setName = this.currentSetName;
            FabricateDuctMethodSet set = null;
            if (TryGetSet(setName, ref set))
            {
                return set;
            }
            return null;
        }

        /// <summary>
        /// ダクト工作方法設定群の情報クラスを生成
        /// </summary>
        public FabricateDuctMethodSettings()
        {

        }

        /// <summary>
        /// 指定の情報から、設定の読込を行う
        /// </summary>
        /// <param name="settingsProvider">設定情報を保持した情報元</param>
        public void Load(SettingsProvider settingsProvider)
        {
            const string key = "FabricateDuctMethodSettings";
            // The current name is read with get_String, without a default supplied here.
            this.currentSetName = settingsProvider.get_String(key + ".CurrentSetName");
            this.list.Clear();
            int setCount = 0;
            // The count is seeded with 0, so without a SetCount key the list stays empty after the
            // Clear above.
            settingsProvider.GetValue(key + ".SetCount", ref setCount);
            for (int i = 0; i < setCount; i++)
            {
                FabricateDuctMethodSet set = new FabricateDuctMethodSet();
                set.Load(settingsProvider, key + ".Set" + i.ToString());
                this.list.Add(set);
            }
        }

        /// <summary>
        /// 指定の情報に、設定の保存を行う
        /// </summary>
        /// <param name="settingsProvider">設定情報を保持する保存先</param>
        public void Save(SettingsProvider settingsProvider)
        {
            const string key = "FabricateDuctMethodSettings";
            // This runs before anything is written, so it acts only on the old contents under the
            // prefix. The writes that follow then hold the current sets.
            settingsProvider.RemoveStartsWith(key + ".");
            settingsProvider.SetValue(key + ".CurrentSetName", this.currentSetName);

            int setCount = this.list.Count;
            settingsProvider.SetValue(key + ".SetCount", setCount);
            for (int i = 0; i < setCount; i++)
            {
                // Set i is written under "FabricateDuctMethodSettings.Set" plus i, the same key
                // Load passes to set i.
                this.list[i].Save(settingsProvider, key + ".Set" + i.ToString());
            }
        }

        /// <summary>
        /// 工作モードのクローンを取得する
        /// </summary>
        /// <returns>ダクト工作方法設定群の情報クラスのクローンを返す</returns>
        public FabricateDuctMethodSettings Clone()
        {
            // The new instance starts with an empty list, and Copy fills it.
            FabricateDuctMethodSettings retValue = new FabricateDuctMethodSettings();
            // 複製されたクラスを返す。
            retValue.Copy(this);

            return retValue;
        }

        /// <summary>
        /// ダクト工作方法設定群を複写を行う
        /// </summary>
        /// <param name="source">複写元のダクト工作方法設定群</param>
        public void Copy(FabricateDuctMethodSettings source)
        {
            // Every set is rebuilt through FabricateDuctMethodSet.Copy, which in turn copies each
            // item. The clone shares no sets or items with the source.
            this.currentSetName = source.currentSetName;
            this.list.Clear();
            foreach (FabricateDuctMethodSet item in source.list)
            {
                FabricateDuctMethodSet newItem = new FabricateDuctMethodSet();
                newItem.Copy(item);
                this.list.Add(newItem);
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
            FabricateDuctMethodSettings target = obj as FabricateDuctMethodSettings;
            if (target == null) return false;
            // Two settings are equal when the current name matches, the counts match and each set
            // equals the set at the same index.
            if (this.currentSetName != target.currentSetName) return false;
            if (this.list.Count != target.list.Count) return false;
            for (int i = 0; i < this.list.Count; i++)
            {
                if (!this.list[i].Equals(target.list[i])) return false;
            }
            return true;
        }
        #endregion
    }
}
