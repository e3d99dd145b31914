/*
 * Keeps DrawLayer objects keyed by their ID in a single dictionary, with lookup, membership test,
 * add, remove and clear. Add takes the key from the layer itself, so each entry is stored under
 * the ID it had when it was added. A lazily built static DrawLayer serves as the default shared by
 * all instances.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Drawing
{
    /// <summary>
    /// 描画に利用する所属物描画レイヤ情報です。
    /// </summary>
    public class DrawLayers
    {
        #region 変数
        /// <summary>
        /// レイヤ情報を取得するための辞書
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        private Dictionary<uint, DrawLayer> dictionary;
        /// <summary>
        /// 共通公開変数
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        private static DrawLayer defaultDrawLayer;
        #endregion

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public DrawLayers()
        {
            this.dictionary = new Dictionary<uint, DrawLayer>();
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
                // GC.KeepAlive(this) keeps this instance reachable until the dictionary has been
                // read; it does not change the returned value.
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// レイヤ情報のコレクションを取得します。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public Dictionary<uint, DrawLayer>.ValueCollection Values
        {
            get
            {
                // The ValueCollection is a live view, not a copy. Later Add, Remove or Clear calls
                // show through it, and changing the dictionary while enumerating it throws
                // InvalidOperationException.
                Dictionary<uint, DrawLayer>.ValueCollection ret = this.dictionary.Values;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// IDよりレイヤ情報を検索して取得するためのIndexerです。
        /// </summary>
        /// <param name="id">レイヤのID</param>
        /// <returns>iDが見つからなければnull</returns>
        /// <remarks>usage historyへ</remarks>
        public DrawLayer this[uint id]
        {
            get
            {
                DrawLayer ret = null;
                // A missing ID yields null instead of the KeyNotFoundException that the dictionary
                // indexer would throw, so callers must check for null.
                if (!this.dictionary.TryGetValue(id, out ret))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                return ret;
            }
        }
        #endregion

        #region 共通変数
        /// <summary>
        /// レイヤの初期値です。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public static DrawLayer DefaultDrawLayer
        {
            get
            {
                // Built on first access and then shared by every caller, so changing a field on
                // the returned object changes the default everywhere. It differs from Initialize:
                // PenColor is 7, and ID, EnabledSinglePen, the override fields and the exclusion
                // fields keep their zero or false defaults.
                if (defaultDrawLayer == null)
                {
                    defaultDrawLayer = new DrawLayer();
                    defaultDrawLayer.Display = true;
                    defaultDrawLayer.Search = true;
                    defaultDrawLayer.Paint = true;
                    defaultDrawLayer.Print = true;
                    defaultDrawLayer.PenColor = 7;
                    defaultDrawLayer.PenWidth = 1;
                    defaultDrawLayer.PenPattern = 1;
                    defaultDrawLayer.SinglePenWidth = 1;
                    defaultDrawLayer.SinglePenPattern = 1;
                    defaultDrawLayer.SearchPoint = false;
                }
                return defaultDrawLayer;
            }
        }
        #endregion

        #region 機能
        /// <summary>
        /// 登録されているかどうか検索します。
        /// </summary>
        /// <param name="id">レイヤの作成日時</param>
        /// <returns>trueなら登録されている</returns>
        /// <remarks>usage historyへ</remarks>
        public bool Contains(uint id)
        {
            bool ret = this.dictionary.ContainsKey(id);
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// レイヤ情報を登録します。
        /// </summary>
        /// <param name="drawLayer">レイヤ情報</param>
        /// <remarks>usage historyへ</remarks>
        public void Add(DrawLayer drawLayer)
        {
            // Assigning through the indexer means a layer whose ID is already present replaces the
            // earlier one instead of throwing.
            this.dictionary[drawLayer.ID] = drawLayer;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// レイヤ情報を削除します。
        /// </summary>
        /// <param name="id">レイヤの作成日時</param>
        /// <remarks>usage historyへ</remarks>
        public void Remove(uint id)
        {
            // Removing an ID that is not registered does nothing.
            this.dictionary.Remove(id);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 登録されている全てのレイヤ情報をクリアします。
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
