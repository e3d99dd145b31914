/*
 * Keeps rubber items in insertion order and draws them according to the drawing mode: in Blink
 * mode only items whose IsBlink() is true are drawn, otherwise only those for which it is false.
 * Drawing stops right after the item during which drawingResource.Cancel becomes set.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
    public class RubberItems
    {
        // Fields
        private List<IRubberItem> list;

        // Methods
        public RubberItems()
        {
            // 初期化
            this.list = new List<IRubberItem>();
        }

        public void Add(IRubberItem item)
        {
            // 追加
            this.list.Add(item);

            GC.KeepAlive(this);
        }

        public void Clear()
        {
            // 消去
            this.list.Clear();

            GC.KeepAlive(this);
        }

        public void Draw(DrawingResource drawingResource)
        {
            // 描画
            foreach (IRubberItem item in this.list)
            {
                // Each item is drawn in exactly one of the two modes, never in both.
                if (drawingResource.Mode == DrawingResource.ModeFlags.Blink)
                {
                    if (item.IsBlink())
                    {
                        item.DrawRubber(drawingResource);
                    }
                }
                else if (!(item.IsBlink()))
                {
                    item.DrawRubber(drawingResource);
                }

                // Cancel is checked after each item, so the current item always finishes before
                // the loop breaks.
                if (drawingResource.Cancel)
                {
                    break;
                }
            }

            GC.KeepAlive(this);
        }

        public void Remove(IRubberItem item)
        {
            // 削除
            list.Remove(item);

            GC.KeepAlive(this);
        }

        // Properties
        public int BlinkCount
        {
            get
            {
                // 総数
                int blinkCount = 0;

                // Calls IsBlink on every item at each get, so the count follows the items' current
                // state.
                this.list.ForEach(delegate(IRubberItem item) {
                    if (item.IsBlink())
                    {
                        blinkCount++;
                    }
                });

                GC.KeepAlive(this);

                return blinkCount;
            }
        }

        public int Count
        {
            get
            {
                // 総数
                int count = this.list.Count;

                GC.KeepAlive(this);

                return count;
            }
        }

        /// <summary>
        /// Returns the internal list itself, so adds or removes made through it change what Draw
        /// iterates.
        /// </summary>
        public List<IRubberItem> List
        {
            get
            {
                // リスト
                return this.list;
            }
        }
    }
}
