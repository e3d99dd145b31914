/*
 * Lays out a row or column of DockingTab groups inside one DockingPanel, and keeps one pixel
 * length per group in splitWidth, parallel to tabList. SplitSizeChange fits those lengths to the
 * panel's client size, and GetSplitRect and GetSplitTitleRect turn them into content and title
 * rectangles for the panel's DockStyle. OnPaint draws the titles and separator lines and moves
 * each group's selected control into its content area. Mouse handlers share an ActionInfo: a
 * mouse-down hit test changes its Type from Normal and records SplitIndex, and later moves act on
 * that recorded state. Add, Insert and RemoveAt notify the panel through OnChildChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Forms.Docking
{
    public class DockingSplit
    {
        /// <summary>
        /// Gap in logical pixels between two neighbouring shown groups, converted to device pixels
        /// by SplitSpace.
        /// </summary>
        public const int SplitSpaceBase = 4;
        /// <summary>
        /// Smallest length in logical pixels that resizing lets a shown group reach, converted to
        /// device pixels by SplitMinWidth.
        /// </summary>
        public const int SplitMinWidthBase = 30;

        public DockingPanel Panel;

        /// <summary>
        /// Length along the split axis for each group, at the same index as tabList. A value of 0
        /// means no length has been assigned yet, and SplitSizeChange then gives the group a
        /// default share.
        /// </summary>
        private List<int> splitWidth;
        private List<DockingTab> tabList;

        public DockingSplit(DockingPanel panel)
        {
            this.Panel = panel;
            this.splitWidth = new List<int>();
            this.tabList = new List<DockingTab>();
        }

        /// <summary>
        /// Re-evaluated on every read, so the gap follows the current DPI scale.
        /// </summary>
        public static int SplitSpace
        {
            get { return DpiHelper.ToDevice(SplitSpaceBase); }
        }
        public static int SplitMinWidth
        {
            get { return DpiHelper.ToDevice(SplitMinWidthBase); }
        }

        /// <summary>
        /// The setter binds the new tab to this panel and re-fits all lengths to the panel's client
        /// rectangle. It keeps whatever splitWidth entry the slot already had.
        /// </summary>
        public DockingTab this[int index]
        {
            get
            {
                return this.tabList[index];
            }
            set
            {
                value.Panel = this.Panel;
                this.tabList[index] = value;
                var rect = this.Panel.ClientRectangle;
                this.SplitSizeChange(rect);
            }
        }
        public int Count
        {
            get
            {
                return this.tabList.Count;
            }
        }
        /// <summary>
        /// Counts the groups whose IsShow is true. Hidden groups still keep their slots in both
        /// lists.
        /// </summary>
        public int ShowCount
        {
            get
            {
                int value = 0;
                for (int i = 0; i < this.tabList.Count; i++)
                {
                    if (this.tabList[i].IsShow)
                        value++;
                }
                return value;
            }
        }
        public bool IsShow
        {
            get
            {
                return 0 < this.ShowCount;
            }
        }

        /// <summary>
        /// Reads or writes splitWidth directly, with no re-layout. A byte index picks this overload
        /// instead of the DockingTab indexer.
        /// </summary>
        public int this[byte index]
        {
            get { return this.splitWidth[index]; }
            set { this.splitWidth[index] = value; }
        }

        /// <summary>
        /// Returns the backing list itself, typed as IEnumerable, not a copy.
        /// </summary>
        public IEnumerable<DockingTab> DockingTabs
        {
            get
            {
                return this.tabList;
            }
        }

        /// <summary>
        /// Paints only the shown groups. showNo counts shown groups, so the test against showCount
        /// finds the last shown one even when hidden groups come after it.
        /// </summary>
        internal void OnPaint(bool isHover, Rectangle rect, Graphics grp)
        {

            var showCount = this.ShowCount;
            int showNo = 0;
            for (int i = 0; i < this.Count; i++)
            {
                var split = this.tabList[i];
                if (split.IsShow)
                {
                    showNo++;

                    var bounds = this.GetSplitRect(rect, i);
                    var titleBounds = this.GetSplitTitleRect(rect, i);
                    // The last shown group's title strip is shortened by ButtonSize along its
                    // length, so the tab's own painting stays out of that end area.
                    if (showCount == showNo)
                    {
                        if (this.Panel.IsVertical)
                            titleBounds.Height -= DockingPanel.ButtonSize;
                        else
                            titleBounds.Width -= DockingPanel.ButtonSize;
                    }
                    // Clips the tab's painting to its title strip. The clip is reset straight
                    // afterwards so the separator lines below are not clipped.
                    grp.Clip = new Region(titleBounds);

                    split.OnPaint(isHover, titleBounds, grp);

                    grp.ResetClip();

                    // Line thickness is one logical pixel scaled to device pixels. The offsets
                    // below are multiples of it, so the lines keep their place at any scale.
                    var str = DpiHelper.ToDevice(1);
                    using (var pen1 = new Pen(System.Drawing.SystemColors.ControlDarkDark, str))
                    {
                        if (this.Panel.IsVertical)
                        {
                            var p1y = bounds.Top - str;
                            var p2y = bounds.Top - str;
                            grp.DrawLine(pen1, bounds.Left, p2y, bounds.Right, p1y);

                            var p3y = bounds.Bottom;
                            grp.DrawLine(pen1, bounds.Left, p3y, bounds.Right, p3y);

                            var x3c = str * 3;
                            var x = titleBounds.Top - x3c;
                            var x4c = str * 4;
                            var r1x = titleBounds.Right - x4c;
                            var p4y = titleBounds.Top - x3c;
                            grp.DrawLine(pen1, titleBounds.Left + x3c, p4y, r1x, x);

                            var x2c = str * 2;
                            var p5y = titleBounds.Top - x2c;
                            var r2x = titleBounds.Right - x4c;
                            var p6y = titleBounds.Top - x2c;
                            grp.DrawLine(pen1, titleBounds.Left + x3c, p6y, r2x, p5y);
                        }
                        else
                        {
                            var p1x = bounds.Left - str;
                            var p2x = bounds.Left - str;
                            grp.DrawLine(pen1, p2x, bounds.Top, p1x, bounds.Bottom);

                            var p3x = bounds.Right;
                            grp.DrawLine(pen1, p3x, bounds.Top, p3x, bounds.Bottom);

                            var x4c = str * 4;
                            var y = titleBounds.Bottom - x4c;
                            var x3c = str * 3;
                            var p4x = titleBounds.Left - x3c;
                            var p5y = titleBounds.Top + x3c;
                            grp.DrawLine(pen1, titleBounds.Left - x3c, p5y, p4x, y);

                            var p6y = titleBounds.Bottom - x4c;
                            var x2c = str * 2;
                            var p7x = titleBounds.Left - x2c;
                            var p8y = titleBounds.Top + x3c;
                            grp.DrawLine(pen1, titleBounds.Left - x2c, p8y, p7x, p6y);
                        }
                    }

                    // Shrinks the content rectangle by one line thickness on every side, so the
                    // hosted control does not cover the separator lines.
                    bounds.X += str;
                    bounds.Width -= str * 2;
                    bounds.Y += str;
                    bounds.Height -= str * 2;

                    var ctrl = split.SelectedControl;
                    if (ctrl != null)
                    {
                        // Bounds is assigned only when it differs, so a repaint does not trigger a
                        // needless move or resize of the control.
                        if (ctrl.Bounds != bounds)
                            ctrl.Bounds = bounds;

                        if (!ctrl.Visible)
                            ctrl.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Walks backwards because RemoveAt shifts later indices down. Empty groups are dropped.
        /// Hidden groups get length 0, so SplitSizeChange gives them a fresh default share when
        /// they are shown again.
        /// </summary>
        internal void OnChildChanged()
        {
            for (int i = this.Count - 1; 0 <= i; i--)
            {
                if (this.tabList[i].Count == 0)
                    this.RemoveAt(i);
                else if (!this.tabList[i].IsShow)
                    this.splitWidth[i] = 0;
            }
            this.Panel.OnChildChanged();
        }

        /// <summary>
        /// No title move is handled here: this always returns false.
        /// </summary>
        internal bool OnMouseMoveSplitTitle(ActionInfo action, Rectangle rect, Point location)
        {
            return false;
        }


        /// <summary>
        /// Only starts an action from the Normal state. A hit on a title strip switches the action
        /// to SplitTitle and records which group was hit.
        /// </summary>
        internal bool OnMouseDownSplitTitle(ActionInfo action, Rectangle rect, Point location)
        {
            if (action.Type != ActionInfo.Types.Normal)
                return false;
            var index = this.ContainsSplitTitle(rect, location);
            if (0 <= index)
            {
                action.Type = ActionInfo.Types.SplitTitle;
                action.SplitIndex = index;
                return true;
            }
            return false;
        }

        /// <summary>
        /// In Normal state this only reports whether the pointer is over a resize gap. During a
        /// SplitSize drag it measures the total offset from the drag's StartPoint, along Y or X,
        /// and re-applies it to the widths copied at mouse-down.
        /// </summary>
        internal bool OnMouseMoveSplitSize(ActionInfo action, Rectangle rect, Point location)
        {
            if (action.Type == ActionInfo.Types.Normal)
            {
                if (0 <= this.ContainsSplitSize(location))
                    return true;
            }
            else if (action.Type == ActionInfo.Types.SplitSize)
            {
                int move;
                if (this.Panel.IsVertical)
                    move = location.Y - action.StartPoint.Y;
                else
                    move = location.X - action.StartPoint.X;
                this.SplitSizeMove(action, rect, move);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the current lengths into action.SplitSize. SplitSizeMove always works from this
        /// copy plus the total offset, so small deltas never accumulate rounding or clamping
        /// errors.
        /// </summary>
        internal bool OnMouseDownSplitSize(ActionInfo action, Rectangle rect, Point location)
        {
            if (action.Type != ActionInfo.Types.Normal)
                return false;
            var index = this.ContainsSplitSize(location);
            if (0 <= index)
            {
                action.Type = ActionInfo.Types.SplitSize;
                action.SplitIndex = index;
                action.SplitSize.Clear();
                action.SplitSize.AddRange(this.splitWidth);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Passes the move to the group recorded at mouse-down, together with that group's title
        /// strip.
        /// </summary>
        internal bool OnMouseMoveTab(ActionInfo action, Rectangle rect, Point location)
        {
            if (action.Type == ActionInfo.Types.Tab)
            {
                var titleRect = this.GetSplitTitleRect(rect, action.SplitIndex);
                var tab = this.tabList[action.SplitIndex];
                return tab.OnMouseMoveTab(action, titleRect, location);
            }
            return false;
        }


        /// <summary>
        /// Only groups holding more than one entry are offered the click. The first group that
        /// accepts it has its index stored in the action.
        /// </summary>
        internal bool OnMouseDownTab(ActionInfo action, Rectangle rect, Point location)
        {
            if (action.Type != ActionInfo.Types.Normal)
                return false;
            for (int i = 0; i < this.Count; i++)
            {
                if (1 < this.tabList[i].Count)
                {
                    var titleRect = this.GetSplitTitleRect(rect, i);
                    if (this.tabList[i].OnMouseDownTab(action, titleRect, location))
                    {
                        action.SplitIndex = i;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A new group starts with length 0, so the next SplitSizeChange gives it a default share.
        /// </summary>
        internal void Add(DockingTab tab)
        {
            tab.Panel = this.Panel;
            this.tabList.Add(tab);
            this.splitWidth.Add(0);
            this.Panel.OnChildChanged();
        }

        /// <summary>
        /// Takes every entry of the group out of the panel's controls before removing the group and
        /// its length from both lists, so the two lists stay aligned.
        /// </summary>
        internal void RemoveAt(int index)
        {
            for (int i = 0; i < this.tabList[index].Count; i++)
            {
                this.Panel.ControlsRemove(this.tabList[index][i]);
                this.Panel.ControlsRemove(this.tabList[index][i]);
            }
            this.tabList.RemoveAt(index);
            this.splitWidth.RemoveAt(index);
            this.Panel.OnChildChanged();
        }

        /// <summary>
        /// An index at or past the end appends through Add. Otherwise the group and a 0 length are
        /// inserted at the same position in both lists.
        /// </summary>
        internal void Insert(int index, DockingTab tab)
        {
            tab.Panel = this.Panel;
            if (this.Count <= index)
                this.Add(tab);
            else
            {
                this.tabList.Insert(index, tab);
                this.splitWidth.Insert(index, 0);
                this.Panel.OnChildChanged();
            }
        }

        /// <summary>
        /// Finds the nearest shown group before index, or -1 when none exists.
        /// </summary>
        private int BeforeSplitIndex(int index)
        {
            for (int i = index - 1; 0 <= i; i--)
            {
                if (this.tabList[i].IsShow)
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Finds the nearest shown group after index, or -1 when none exists. SplitSizeMove uses it
        /// so a drag shifts length to the next visible neighbour and skips hidden ones.
        /// </summary>
        private int AfterSplitIndex(int index)
        {
            for (int i = index + 1; i < this.Count; i++)
            {
                if (this.tabList[i].IsShow)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Empties both lists together and does not notify the panel.
        /// </summary>
        public void Clear()
        {
            this.splitWidth.Clear();
            this.tabList.Clear();
        }

        /// <summary>
        /// Along the split axis, the offset is the sum of the lengths of the shown groups before
        /// index, plus one SplitSpace after each. For example, with lengths 100 and 80 and a gap of
        /// 4, group 2 starts at 188. Across the axis, the TitleHeight strip is cut from the side
        /// used by GetSplitTitleRect for the same DockStyle.
        /// </summary>
        public Rectangle GetSplitRect(Rectangle rect, int index)
        {
            switch (this.Panel.DockingStyle)
            {
                case DockStyle.Left:
                    {
                        rect.Width -= DockingPanel.TitleHeight;
                        // The axis offset is counted from 0, not from rect.Y, so the result is
                        // relative to the panel's client origin.
                        rect.Y = 0;
                        for (int i = 0; i < index; i++)
                        {
                            if (this.tabList[i].IsShow)
                                rect.Y += this.splitWidth[i] + DockingSplit.SplitSpace;
                        }
                        rect.Height = this.splitWidth[index];
                    }
                    break;
                case DockStyle.Right:
                    {
                        rect.X += DockingPanel.TitleHeight;
                        rect.Width -= DockingPanel.TitleHeight;
                        rect.Y = 0;
                        for (int i = 0; i < index; i++)
                        {
                            if (this.tabList[i].IsShow)
                                rect.Y += this.splitWidth[i] + DockingSplit.SplitSpace;
                        }
                        rect.Height = this.splitWidth[index];
                    }
                    break;
                case DockStyle.Top:
                    {
                        rect.X = 0;
                        for (int i = 0; i < index; i++)
                        {
                            if (this.tabList[i].IsShow)
                                rect.X += this.splitWidth[i] + DockingSplit.SplitSpace;
                        }
                        rect.Width = this.splitWidth[index];
                        rect.Y = 0;
                        rect.Height -= DockingPanel.TitleHeight;
                    }
                    break;
                case DockStyle.Bottom:
                // Bottom and Fill share one layout, with the title strip on top and the content
                // below it.
                case DockStyle.Fill:
                    {
                        rect.X = 0;
                        for (int i = 0; i < index; i++)
                        {
                            if (this.tabList[i].IsShow)
                                rect.X += this.splitWidth[i] + DockingSplit.SplitSpace;
                        }
                        rect.Width = this.splitWidth[index];
                        rect.Y += DockingPanel.TitleHeight;
                        rect.Height -= DockingPanel.TitleHeight;
                    }
                    break;
            }
            return rect;
        }

        /// <summary>
        /// Gives the TitleHeight-thick strip along each group, placed with the same axis offsets as
        /// GetSplitRect. Left puts it at the far X edge, Right at X unchanged, Top at the bottom,
        /// and Bottom and Fill at the top.
        /// </summary>
        public Rectangle GetSplitTitleRect(Rectangle rect, int index)
        {
            switch (this.Panel.DockingStyle)
            {
                case DockStyle.Left:
                    {
                        rect.X = rect.Width - DockingPanel.TitleHeight;
                        rect.Width = DockingPanel.TitleHeight;
                        rect.Y = 0;
                        for (int i = 0; i < index; i++)
                        {
                            if (this.tabList[i].IsShow)
                                rect.Y += this.splitWidth[i] + DockingSplit.SplitSpace;
                        }
                        rect.Height = this.splitWidth[index];
                    }
                    break;
                case DockStyle.Right:
                    {
                        rect.Width = DockingPanel.TitleHeight;
                        rect.Y = 0;
                        for (int i = 0; i < index; i++)
                        {
                            if (this.tabList[i].IsShow)
                                rect.Y += this.splitWidth[i] + DockingSplit.SplitSpace;
                        }
                        rect.Height = this.splitWidth[index];
                    }
                    break;
                case DockStyle.Top:
                    {
                        rect.X = 0;
                        for (int i = 0; i < index; i++)
                        {
                            if (this.tabList[i].IsShow)
                                rect.X += this.splitWidth[i] + DockingSplit.SplitSpace;
                        }
                        rect.Width = this.splitWidth[index];
                        rect.Y = rect.Height - DockingPanel.TitleHeight;
                        rect.Height = DockingPanel.TitleHeight;
                    }
                    break;
                case DockStyle.Bottom:
                case DockStyle.Fill:
                    {
                        rect.X = 0;
                        for (int i = 0; i < index; i++)
                        {
                            if (this.tabList[i].IsShow)
                                rect.X += this.splitWidth[i] + DockingSplit.SplitSpace;
                        }
                        rect.Width = this.splitWidth[index];
                        rect.Height = DockingPanel.TitleHeight;
                    }
                    break;
            }
            return rect;
        }

        /// <summary>
        /// Moves the boundary between the dragged group and its next shown neighbour, so their
        /// combined length stays constant. The offset is clamped so that neither side drops below
        /// SplitMinWidth. Example with min 30 and start lengths 100 and 50: move 40 gives 140 and
        /// 10, so move becomes 40 + (10 - 30) = 20, giving 120 and 30.
        /// </summary>
        public void SplitSizeMove(ActionInfo action, Rectangle rect, int move)
        {
            var index = action.SplitIndex;
            var afterIndex = this.AfterSplitIndex(index);
            // With no shown group after the dragged one there is no boundary to move, and nothing
            // changes.
            if (afterIndex != -1)
            {
                var minWidth = DockingSplit.SplitMinWidth;
                var width = action.SplitSize[index] + move;
                var after = action.SplitSize[afterIndex] - move;
                if (minWidth > width)
                    move += minWidth - width;
                if (minWidth > after)
                    move += after - minWidth;
                width = action.SplitSize[index] + move;
                after = action.SplitSize[afterIndex] - move;

                // Writes only when a value actually changes.
                if (width != this.splitWidth[index] || after != this.splitWidth[afterIndex])
                {
                    this.splitWidth[index] = width;
                    this.splitWidth[afterIndex] = after;
                }
            }
        }

        /// <summary>
        /// Fits the lengths of the shown groups to the panel's extent along the split axis, after
        /// taking out one SplitSpace per gap between them. Nothing changes when no room is left.
        /// </summary>
        public void SplitSizeChange(Rectangle rect)
        {
            var width = 0;
            if (this.Panel.IsVertical)
            {
                var space = (this.ShowCount - 1) * DockingSplit.SplitSpace;
                width = rect.Height - space;
            }
            else
            {
                var space = (this.ShowCount - 1) * DockingSplit.SplitSpace;
                width = rect.Width - space;
            }
            if (0 < width)
            {
                var size = 0;
                var list = new List<int>();
                var indexList = new List<int>();
                for (int i = 0; i < this.Count; i++)
                {
                    var w = this.splitWidth[i];
                    var tab = this.tabList[i];
                    if (tab.IsShow)
                    {
                        // An unsized group gets the available length divided by one less than the
                        // shown count, or all of it when it is the only shown group. The overshoot
                        // this causes is trimmed by the loop below.
                        if (w == 0)
                        {
                            if (1 == this.ShowCount)
                                w = width;
                            else
                                w = width / (this.ShowCount - 1);
                        }
                        // Every shown group starts at SplitMinWidth or more. list keeps a 0 for
                        // each hidden group, so it stays index-aligned with splitWidth.
                        if (w < DockingSplit.SplitMinWidth)
                            w = DockingSplit.SplitMinWidth;
                        indexList.Add(i);
                        list.Add(w);
                        size += w;
                    }
                    else
                        list.Add(0);
                }
                // isUp records whether the total is too large at the start. Only in that case does
                // the one-pixel path shrink, and stop at SplitMinWidth.
                bool isUp = size > width;
                // Repeats until the total equals the target, or until every group has been removed
                // from indexList after reaching the minimum. Example: three unsized groups with a
                // height of 200 and a gap of 4 give a target of 192 and a start of 96 each, total
                // 288; each is -32, and every group drops to 64.
                while (true)
                {
                    if (size == width)
                        break;
                    for (int i = indexList.Count - 1; 0 <= i; i--)
                    {
                        // Entries marked -1 in the last pass hit the minimum and are removed
                        // before the share is worked out again.
                        if (indexList[i] == -1)
                            indexList.RemoveAt(i);
                    }
                    if (0 == indexList.Count)
                        break;
                    var move = width - size;
                    var each = move / indexList.Count;
                    for (int index = 0; index < indexList.Count; index++)
                    {
                        var i = indexList[index];
                        if (0 <= i)
                        {
                            // When the difference is smaller than the number of groups, integer
                            // division gives 0. The remainder is then spread one pixel at a time,
                            // e.g. a shortfall of 2 across 3 groups adds 1 to each of the first
                            // two.
                            if (each == 0)
                            {
                                if (isUp)
                                {
                                    if (DockingSplit.SplitMinWidth < list[i])
                                    {
                                        list[i]--;
                                        size--;
                                        move++;
                                    }
                                    else
                                    {
                                        // A group already at the minimum is taken out of later
                                        // passes, and this pass stops here.
                                        indexList[index] = -1;
                                        break;
                                    }
                                }
                                else
                                {
                                    list[i]++;
                                    size++;
                                    move--;
                                }
                                if (move == 0)
                                    break;
                            }
                            else
                            {
                                list[i] = list[i] + each;
                                var rem = 0;
                                // A share that would push a group below the minimum is capped
                                // there, and the pixels it could not give up are added back to
                                // size. The group takes no further part.
                                if (list[i] < DockingSplit.SplitMinWidth)
                                {
                                    rem = DockingSplit.SplitMinWidth - list[i];
                                    list[i] = DockingSplit.SplitMinWidth;
                                    indexList[index] = -1;
                                }
                                size += rem + each;
                            }
                        }
                    }
                }
                for (int i = 0; i < this.splitWidth.Count; i++)
                    this.splitWidth[i] = list[i];
            }
        }


        /// <summary>
        /// Returns the index of the shown group whose trailing gap holds the coordinate, counted
        /// from 0 along the axis. Example: with lengths 100 and 80 and a gap of 4, any coordinate
        /// from 100 to 104 returns 0. The last group, and any gap not followed by a shown group,
        /// never match, so -1 means no resize handle.
        /// </summary>
        public int ContainsSplitSize(Point location)
        {
            var size = 0;
            for (int i = 0; i < this.Count - 1; i++)
            {
                var tab = this.tabList[i];
                if (tab.IsShow)
                {
                    size += this.splitWidth[i];
                    if (this.Panel.IsVertical)
                    {
                        if (size <= location.Y && location.Y <= DockingSplit.SplitSpace + size)
                        {
                            var index = i;
                            var nextIndex = index + 1;
                            for (; nextIndex < this.Count; nextIndex++)
                            {
                                if (this.tabList[nextIndex].IsShow)
                                    return index;
                            }
                        }
                    }
                    else
                    {
                        if (size <= location.X && location.X <= DockingSplit.SplitSpace + size)
                        {
                            var index = i;
                            var nextIndex = index + 1;
                            for (; nextIndex < this.Count; nextIndex++)
                            {
                                if (this.tabList[nextIndex].IsShow)
                                    return index;
                            }
                        }
                    }

                    size += DockingSplit.SplitSpace;
                }
            }
            return -1;
        }

        /// <summary>
        /// Finds where a dragged item would be inserted along the axis. The hit zone is widened by
        /// 20 scaled pixels on each side. It returns the index of the shown group whose leading
        /// edge is near the coordinate, or Count when the coordinate is near or past the end of the
        /// last group. Otherwise it returns -1.
        /// </summary>
        public int ContainsInsert(Point location)
        {
            var limitSpace = DpiHelper.ToDevice(20);

            var size = 0;
            for (int i = 0; i < this.Count; i++)
            {
                var tab = this.tabList[i];
                if (tab.IsShow)
                {
                    if (this.Panel.IsVertical)
                    {
                        if (size <= location.Y + limitSpace && location.Y - limitSpace <= DockingSplit.SplitSpace + size)
                            return i;
                    }
                    else
                    {

                        if (size <= location.X + limitSpace && location.X - limitSpace <= DockingSplit.SplitSpace + size)
                            return i;
                    }
                    size += this.splitWidth[i];
                }
                // Only checked on the last slot, so an index equal to Count means append.
                if (i + 1 == this.Count)
                {
                    if (this.Panel.IsVertical)
                    {
                        if (size - DockingSplit.SplitSpace <= location.Y + limitSpace)
                            return i + 1;
                    }
                    else
                    {
                        if (size - DockingSplit.SplitSpace <= location.X + limitSpace)
                            return i + 1;
                    }
                }
                if (0 < i)
                    size += DockingSplit.SplitSpace;
            }
            return -1;
        }

        /// <summary>
        /// Tests the whole area first, then each group's title strip in order. It returns the first
        /// index hit, or -1.
        /// </summary>
        public int ContainsSplitTitle(Rectangle rect, Point location)
        {
            if (rect.Contains(location))
            {
                for (int i = 0; i < this.Count; i++)
                {
                    var titleRect = this.GetSplitTitleRect(rect, i);
                    if (titleRect.Contains(location))
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gives the preview rectangle for a drop at splitIndex: w2 is the axis offset and w the
        /// length of that group, or of the last shown group when splitIndex is past them all. For a
        /// tab drop, the preview covers that group itself.
        /// </summary>
        public Rectangle GetInsertBounds(Rectangle rect, int splitIndex, bool isTab)
        {
            int w2 = 0;
            int w = 0;
            for (int i = 0; i < this.Count; i++)
            {
                var tab = this.tabList[i];
                if (tab.IsShow)
                {
                    w = this.splitWidth[i];
                    if (i >= splitIndex)
                        break;
                    w2 += this.splitWidth[i] + DockingSplit.SplitSpace;
                }
            }

            // For a split drop, offset and length are averaged with those of the previous shown
            // group, so the preview straddles the boundary. Example with lengths 100 and 100, a
            // gap of 4 and splitIndex 1: the offset becomes (0 + 104) / 2 = 52 and the length (100
            // + 100) / 2 = 100.
            if (!isTab)
            {
                int w2b = 0;
                int wb = 0;
                splitIndex = this.BeforeSplitIndex(splitIndex);
                if (0 <= splitIndex)
                {
                    for (int i = 0; i < this.Count; i++)
                    {
                        var tab = this.tabList[i];
                        if (tab.IsShow)
                        {
                            wb = this.splitWidth[i];
                            if (i >= splitIndex)
                                break;
                            w2b += this.splitWidth[i] + DockingSplit.SplitSpace;
                        }
                    }
                }

                var w2t = w2b + w2;
                if (0 < w2t)
                    w2 = w2t / 2;

                var wbw2 = wb + w;
                if (0 < wbw2)
                    w = wbw2 / 2;
            }

            // Clamps the length so that the preview does not run past the far edge of rect.
            if (this.Panel.IsVertical)
            {
                if (rect.Height < w + w2)
                    w = rect.Height - w2;
                rect.Y += w2;
                rect.Height = w;
            }
            else
            {
                if (rect.Width < w + w2)
                    w = rect.Width - w2;
                rect.X += w2;
                rect.Width = w;
            }
            return rect;
        }
    }
}
