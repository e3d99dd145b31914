using System;
using System.Collections.Generic;
using System.Drawing;

namespace ValleLia.Drawing
{
    /// <summary>
    /// 描画スタックを管理するクラスです。
    /// </summary>

    /// <remarks>usage historyへ</remarks>
    public class StackDrawRange
    {
        /// <summary>
        /// 描画する座標範囲を保持するスタックです。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        private Stack<Item> items;
        /// <summary>
        /// 描画項目です。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        private class Item
        {
            /// <summary>
            /// 描画席の管理単位です。
            /// </summary>
            /// <remarks>usage historyへ</remarks>
            public uint LayoutID;
            /// <summary>
            /// 描画する座標の範囲です。
            /// </summary>
            /// <remarks>usage historyへ</remarks>
            public RectangleF Range;
        }

        /// <summary>
        /// Last in, first out: the range pushed last is popped first.
        /// </summary>
        public StackDrawRange()
        {
            this.items = new Stack<Item>();
        }
        /// <summary>
        /// 描画範囲の登録数を取得します
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public int Count
        {
            get
            {
                int ret = this.items.Count;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// スタックに描画する座標の範囲を登録します。
        /// </summary>
        /// <param name="layoutID">描画範囲の設定単位</param>
        /// <param name="range">描画する座標の範囲</param>
        /// <remarks>usage historyへ</remarks>
        public void Push(uint layoutID, RectangleF range)
        {
            Item item = new Item();
            item.LayoutID = layoutID;
            item.Range = range;
            this.items.Push(item);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// スタックに描画する座標の範囲が登録されていれば1つ取得し、スタックから削除します。
        /// </summary>
        /// <param name="layoutID">描画範囲の設定単位</param>
        /// <param name="range">描画する座標の範囲</param>
        /// <returns>範囲が取得できればtrue</returns>
        /// <remarks>usage historyへ</remarks>
        public bool Pop(ref uint layoutID, ref RectangleF range)
        {
            // An empty stack returns false and leaves layoutID and range as they were.
            if (this.items.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            Item item = this.items.Pop();
            layoutID = item.LayoutID;
            range = item.Range;
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// スタックをクリアします。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public void Clear()
        {
            this.items.Clear();
            GC.KeepAlive( this );
        }

    }
}
