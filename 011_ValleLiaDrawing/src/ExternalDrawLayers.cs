using System;
using System.Collections.Generic;

namespace ValleLia.Drawing
{
    /// <summary>
    /// 描画に利用する所属情報のレイヤ情報です。
    /// </summary>
    /// <remarks>usage historyへ</remarks>

    public class ExternalDrawLayers
    {
        #region 変数
        /// <summary>
        /// 所属情報を取得するための辞書
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        private Dictionary<uint, DrawLayers> dictionary;
        #endregion

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public ExternalDrawLayers()
        {
            // Holds one DrawLayers set for each external reference ID.
            this.dictionary = new Dictionary<uint, DrawLayers>();
        }

        #region プロパティ
        /// <summary>
        /// 登録数を取得します。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public int Count
        {
            get
            {
                int ret = this.dictionary.Count;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 所属情報のコレクションを取得します。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public Dictionary<uint, DrawLayers>.ValueCollection Values
        {
            get
            {
                Dictionary<uint, DrawLayers>.ValueCollection ret = this.dictionary.Values;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// IDより所属情報を検索して取得するためのIndexerです。
        /// </summary>
        /// <param name="id">レイヤのID</param>
        /// <returns>iDが見つからなければnull</returns>
        /// <remarks>usage historyへ</remarks>
        public DrawLayers this[uint id]
        {
            get
            {
                DrawLayers ret = null;
                // A missing ID gives null instead of throwing.
                if (!this.dictionary.TryGetValue(id, out ret))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                return ret;
            }
        }
        #endregion

        #region 機能
        /// <summary>
        /// 登録されているかどうか検索します。
        /// </summary>
        /// <param name="id">所属情報の作成日時</param>
        /// <returns>trueなら登録されている</returns>
        /// <remarks>usage historyへ</remarks>
        public bool Contains(uint id)
        {
            bool ret = this.dictionary.ContainsKey(id);
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// 所属情報を登録します。
        /// </summary>
        /// <param name="id">所属情報の作成日時</param>
        /// <param name="drawLayers">所属情報</param>
        /// <remarks>usage historyへ</remarks>
        public void Add(uint id, DrawLayers drawLayers)
        {
            // The key is passed separately because a DrawLayers has no ID of its own; an existing
            // entry under the same key is replaced.
            this.dictionary[id] = drawLayers;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 所属情報を削除します。
        /// </summary>
        /// <param name="id">所属情報の作成日時</param>
        /// <remarks>usage historyへ</remarks>
        public void Remove(uint id)
        {
            this.dictionary.Remove(id);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 登録されている全ての所属情報をクリアします。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public void Clear()
        {
            this.dictionary.Clear();
            GC.KeepAlive(this);
        }
        #endregion
    }

}
