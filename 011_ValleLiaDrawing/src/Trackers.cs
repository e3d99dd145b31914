/*
 * Holds an ordered list of trackers and runs hit tests, drawing and space-key resets over it for a
 * drawing panel. Find and Draw share one rule: if any full-size tracker is visible, enabled and
 * not hidden by the space key, the first such one takes over. Otherwise only non-full-size
 * trackers whose Mode is All or equals the requested mode are considered. Order matters, because
 * Draw paints in list order and the point search returns the last hit, so later trackers lie on
 * top and win clicks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ValleLia.Drawing
{
    /// <summary>トラッカー配列を表現するクラスです。</summary>
    public class Trackers
    {
        #region クラスの変数
        /// <summary>
        /// The backing list is also returned as is by List, so changes made through List affect
        /// this collection directly.
        /// </summary>
        List<Tracker> list;
        #endregion

        /// <summary>初期化子</summary>
        public Trackers()
        {
            list = new List<Tracker>();
        }

        /// <summary>数を取得します。</summary>
        public int Count
        {
            get
            {
                int result = list.Count;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>配列を取得します。</summary>
        public List<Tracker> List => list;

        /// <summary>配列を追加します。</summary>
        public void Add(Trackers trackers)
        {
            if (trackers != null)
            {
                // Copies the other collection's tracker references in their order, so both
                // collections then share the same tracker objects; a null argument is ignored.
                list.AddRange(trackers.list);
            }
            GC.KeepAlive(this);
        }

        /// <summary>トラッカーを追加します。</summary>
        public void Add(Tracker tracker)
        {
            if (tracker != null)
            {
                list.Add(tracker);
            }
            GC.KeepAlive(this);
        }

        /// <summary>トラッカーを割り込ませます。</summary>
        public void Insert(int index, Tracker tracker)
        {
            if (tracker != null)
            {
                list.Insert(index, tracker);
            }
            GC.KeepAlive(this);
        }

        /// <summary>トラッカーを割り込ませます。</summary>
        public void Insert(Tracker tracker)
        {
            if (tracker != null)
            {
                // Inserting at the front gives the tracker the lowest priority: it is drawn first,
                // under the others, and any later match wins point hit tests.
                list.Insert(0, tracker);
            }
            GC.KeepAlive(this);
        }

        /// <summary>トラッカーを削除します。</summary>
        public void Remove(uint layoutID)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].LayoutID == layoutID)
                {
                    // Decrementing i after a removal rechecks the element that moved into that
                    // slot; e.g. LayoutIDs 3, 3, 5 with layoutID 3 lose both 3s and keep 5.
                    list.RemoveAt(i--);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>トラッカーを削除します。</summary>
        public void Remove(Tracker tracker)
        {
            // Removes only the first occurrence if the tracker was added more than once.
            list.Remove(tracker);
            GC.KeepAlive(this);
        }

        /// <summary>トラッカーを全て削除します。</summary>
        public void Clear()
        {
            list.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>指定したトラッカーを含むかを取得します。</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(Tracker tracker)
        {
            bool result = list.Contains(tracker);
            GC.KeepAlive(this);
            return result;
        }


        #region コマンドのイベント処理をするメソッド

        /// <summary>矩形領域に完全に含まれる配列を検索します。</summary>
        public List<Tracker> Find(DrawingPanel drawingPanel, Rectangle range, TrackerMode mode)
        {
            List<Tracker> result = new List<Tracker>();
            if (drawingPanel == null)
                return result;
            //  　フルサイズを探る
            foreach (Tracker tracker in list)
            {
                // An active full-size tracker disables rectangle selection: the result is empty
                // even if other trackers lie in range.
                if (tracker.FullSize && !tracker.HiddenBySpaceKey && tracker.Visible && tracker.Enabled)
                {
                    GC.KeepAlive(this);
                    return result;
                }
            }
            // フルサイズでないものを探る
            foreach (Tracker tracker in list)
            {
                if (tracker.FullSize)
                {
                    continue;
                }
                TrackerMode mode2 = tracker.Mode;
                if (mode2 != TrackerMode.All && mode2 != mode)
                {
                    continue;
                }
                // Contains applies the layout, visibility, space-key and viewport checks, and
                // requires the whole box to lie inside range.
                if (tracker.Contains(drawingPanel, range))
                {
                    result.Add(tracker);
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>ウィンドウの座標位置を含む配列を検索します。</summary>
        public Tracker Find(DrawingPanel drawingPanel, Point point, TrackerMode mode)
        {
            if (drawingPanel == null)
                return null;
            //  　フルサイズを探る
            foreach (Tracker tracker in list)
            {
                // An active full-size tracker captures every point, whether or not the point lies
                // on it.
                if (tracker.FullSize && !tracker.HiddenBySpaceKey && tracker.Visible && tracker.Enabled)
                {
                    GC.KeepAlive(this);
                    return tracker;
                }
            }
            // フルサイズでないものを探る
            Tracker result = null;
            foreach (Tracker tracker in list)
            {
                if (tracker.FullSize)
                {
                    continue;
                }
                TrackerMode mode2 = tracker.Mode;
                if (mode2 != TrackerMode.All && mode2 != mode)
                {
                    continue;
                }
                if (tracker.Contains(drawingPanel, point))
                {
                    // There is no break, so later matches overwrite earlier ones; of overlapping
                    // trackers, the last in the list is returned, the one Draw paints on top.
                    result = tracker;
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>トラッカーを描画します。</summary>
        public void Draw(DrawingPanel drawingPanel, Graphics graphics, TrackerMode mode)
        {
            foreach (Tracker tracker in list)
            {
                // Only the first active full-size tracker is drawn, whatever its Mode, and all
                // other trackers are skipped while it is active.
                if (tracker.FullSize && !tracker.HiddenBySpaceKey && tracker.Visible && tracker.Enabled)
                {
                    tracker.Draw(drawingPanel, graphics);
                    GC.KeepAlive(this);
                    return;
                }
            }
            foreach (Tracker tracker in list)
            {
                if (tracker.FullSize)
                {
                    continue;
                }
                TrackerMode trackerMode = tracker.Mode;
                if (trackerMode == TrackerMode.All || trackerMode == mode)
                {
                    tracker.Draw(drawingPanel, graphics);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>空白キーの非表示をすべて解除します。(マウス付近)</summary>
        public void ResetHiddenBySpaceKey(DrawingPanel drawingPanel, Point point)
        {
            // A box reaching 50 device-scaled pixels each way from the mouse; at a scale that
            // keeps 50, point (200, 200) gives the box (150, 150, 100, 100).
            int halfBox = Application.DpiHelper.ToDevice(50);
            var x = point.X - halfBox;
            var y = point.Y - halfBox;
            int boxSize = halfBox * 2;
            Rectangle A = new Rectangle(x, y, boxSize, boxSize);
            foreach (Tracker tracker in list)
            {
                if (tracker.HiddenBySpaceKey)
                {
                    Rectangle rectangle = tracker.GetRectangle(drawingPanel);
                    // Trackers near the mouse stay hidden; only hidden trackers whose box is clear
                    // of this box are shown again.
                    if (!A.IntersectsWith(rectangle))
                    {
                        tracker.HiddenBySpaceKey = false;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>空白キーの非表示をすべて解除します。</summary>
        public void ResetHiddenBySpaceKey()
        {
            foreach (Tracker tracker in list)
            {
                if (tracker.HiddenBySpaceKey)
                {
                    tracker.HiddenBySpaceKey = false;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>配列にキーワードが含まれるかを調べます。</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsKeyForTrackerCommand(string key)
        {
            // Returns true on the first tracker whose Command contains key as a substring;
            // trackers without a Command are skipped.
            for (int i = 0; i < list.Count; i++)
                if (list[i].Command != null && list[i].Command.IndexOf(key) != -1)
                    return true;
            GC.KeepAlive(this);
            return false;
        }
        #endregion
    }
}
