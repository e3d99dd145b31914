/*
 * Holds pin data for a marker as public fields: key, number, type, title, base point and box. The
 * list type adds a linear search by EntityKey and a check for whether its items share one marker
 * number.
 */
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// マーカーピン情報
    /// </summary>
    public class MarkerPinItem
    {
        /// <summary>
        /// エンティティキー
        /// </summary>
        public EntityKey EntityKey;

        /// <summary>
        /// 番号
        /// </summary>
        public int No;

        /// <summary>
        /// 種類
        /// </summary>
        public string Type;

        /// <summary>
        /// 題名
        /// </summary>
        public string Title;

        /// <summary>
        /// 基準点
        /// </summary>
        public Point BasePoint;

        /// <summary>
        /// 対象物
        /// </summary>
        public Box Box;
    }

    /// <summary>
    /// マーカーピン情報リスト
    /// </summary>
    public class MarkerPinItems : List<MarkerPinItem>
    {
        /// <summary>
        /// エンティティキーがリストの中にあるか判定する
        /// </summary>
        /// <param name="entityKey">エンティティキー</param>
        /// <returns>判定結果</returns>
        public bool Contains(EntityKey entityKey)
        {
            foreach (MarkerPinItem info in this)
            {
                // Uses EntityKey's == operator for each item in order and stops at the first
                // match.
                if (info.EntityKey == entityKey)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// すべての要素の番号が同じか
        /// </summary>
        /// <returns>判定結果</returns>
        public bool IsOneMarker()
        {
            // An empty list is never treated as a single marker.
            if (this.Count == 0)
            {
                return false;
            }
            int v = 0;
            foreach (MarkerPinItem info in this)
            {
                // v starts at 0 and the first nonzero No becomes the reference. Items with No 0
                // before it are skipped. For Nos 3, 3, 3 this returns true, and for 3, 4 it
                // returns false.
                if (v == 0)
                {
                    v = info.No;
                    continue;
                }
                if (v != info.No)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
