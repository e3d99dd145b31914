/*
 * Keeps an ordered list of strings for each key and turns a string into its position in that list,
 * so the position can act as a sort number. Add never replaces an existing key, but the indexer
 * setter does.
 */
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public class AggregateCustomPropertySortNumberList
    {
        private Dictionary<string, List<string>> sortNumberDic;

        public AggregateCustomPropertySortNumberList()
        {
            this.sortNumberDic = new Dictionary<string, List<string>>();
        }

        //
        //指定したキー情報を取得または設定する
        //
        public List<string> this[string key]
        {
            get { return this.sortNumberDic[key]; }
            set { this.sortNumberDic[key] = value; }
        }

        //
        //指定したキーと値の組を辞書に追加する
        //
        public void Add(string key, List<string> valueList)
        {
            if (!this.sortNumberDic.ContainsKey(key))
            {
                this.sortNumberDic.Add(key, valueList);
            }
        }

        //
        //辞書から全てのキーと値を削除する
        //
        public void Clear()
        {
            this.sortNumberDic.Clear();
        }
        

        /// <summary>
        /// Returns the position of keyValue in the key's list. A null or empty keyValue, or one not
        /// in the list, gets the list's count, so it sorts after every listed value. Example: for
        /// the list [A,B,C], B gives 1, Z gives 3 and an empty value gives 3. A key not in the
        /// dictionary gives 0.
        /// </summary>
        public int GetIndex(string key, string keyValue)
        {
            int index = 0;
            if (this.sortNumberDic.ContainsKey(key))
            {
                List<string> valueList = this.sortNumberDic[key];
                if (string.IsNullOrEmpty(keyValue))
                {
                    return valueList.Count;
                }
                foreach (string value in valueList)
                {
                    if (value == keyValue)
                    {
                        return index;
                    }
                    index++;
                }
            }
            return index;
        }
    }
}
