/*
 * A Windows Forms panel holding a split of sections, each section a tab of bars, that turns paint,
 * size and mouse events into calls on that split. Its own overrides forward every event to
 * internal OnPanel handlers with isHover false and itself as sender. Those handlers use the
 * sender's client rectangle for painting and hit testing. One ActionInfo keeps the action begun on
 * mouse down until mouse up or a double click ends it. After that, OnChildChanged lays out the
 * sections again and decides which bars, and whether the panel, are visible.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms.Docking
{
    /// <summary>
    /// ドッキングパネルクラス
    /// 画面の端（またはフローティング・ウィンドウ）に置かれ、DockingSplit で区切った区画ごとに
    /// DockingTab を持つ。描画とマウス操作を DockingSplit／DockingTab に振り分ける。
    /// </summary>
    public class DockingPanel : Panel
    {
        /// <summary>
        /// タイトルの高さ
        /// </summary>
        protected const int titleHeightBase = 18;

        /// <summary>
        /// パネルボタンのサイズ
        /// </summary>
        protected const int buttonSizeBase = 16;

        /// <summary>
        /// 区画の一覧
        /// </summary>
        private readonly DockingSplit split;

        /// <summary>
        /// マウス操作の状態
        /// </summary>
        private readonly ActionInfo action;

        /// <summary>
        /// ドッキングする位置
        /// </summary>
        private readonly DockStyle dockingStyle;

        /// <summary>
        /// ホバーモードのつまみ
        /// </summary>
        private readonly DockingHover hover;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dockingStyle">ドッキングする位置（フローティングは Fill）</param>
        public DockingPanel(DockStyle dockingStyle)
        {
            // If any step fails, the half-built control is disposed before the exception is passed
            // on.
            try
            {
                this.dockingStyle = dockingStyle;
                this.split = new DockingSplit(this);
                this.action = new ActionInfo();
                this.hover = new DockingHover(this);
                this.hover.Visible = false;
                // All painting happens in OnPaint with double buffering, and the whole panel is
                // redrawn on resize.
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                    | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// タイトルの高さ
        /// </summary>
        public static int TitleHeight
        {
            // Scaled to device pixels on each read, so it follows the current DPI; ButtonSize
            // works the same way.
            get { return Application.DpiHelper.ToDevice(titleHeightBase); }
        }

        /// <summary>
        /// パネルボタンのサイズ
        /// </summary>
        public static int ButtonSize
        {
            get { return Application.DpiHelper.ToDevice(buttonSizeBase); }
        }

        /// <summary>
        /// 区画の一覧
        /// </summary>
        public DockingSplit Split
        {
            get { return split; }
        }

        /// <summary>
        /// ドッキングする位置
        /// </summary>
        public DockStyle DockingStyle
        {
            get { return dockingStyle; }
        }

        /// <summary>
        /// 区画が縦に並ぶかどうか（左右にドッキング）
        /// </summary>
        public bool IsVertical
        {
            // Only left and right panels count as vertical; top, bottom and floating panels, which
            // are created with Fill, do not.
            get { return dockingStyle == DockStyle.Left || dockingStyle == DockStyle.Right; }
        }

        /// <summary>
        /// ホバーモード（自動的に隠れる）かどうか
        /// </summary>
        public bool IsHoverMode { get; set; }

        /// <summary>
        /// ホバーモードのつまみ
        /// </summary>
        public DockingHover Hover
        {
            get { return hover; }
        }

        /// <summary>
        /// ホバーモードのつまみの表示
        /// </summary>
        public bool HoverVisible
        {
            get { return hover.Visible; }
            set { hover.Visible = value; }
        }

        /// <summary>
        /// ホバーモードで開いたパネルを前面に出して、フォーカスを置く
        /// </summary>
        public void HoverFocus()
        {
            BringToFront();
            Focus();
        }

        /// <summary>
        /// タイトルの色（フォーカスがあればアクティブ色）
        /// </summary>
        public Color GetTitleColor()
        {
            // Active caption colour while this panel or any child has focus, inactive otherwise.
            return ContainsFocus ? SystemColors.ActiveCaption : SystemColors.InactiveCaption;
        }

        /// <summary>
        /// コントロールを載せる（載っていれば何もしない）
        /// </summary>
        public void ControlsAdd(Control control)
        {
            // The check lets repeated layout passes run without adding a bar twice; null is
            // ignored.
            if (control != null && !Controls.Contains(control))
                Controls.Add(control);
        }

        /// <summary>
        /// コントロールを外す（載っていなければ何もしない）
        /// </summary>
        public void ControlsRemove(Control control)
        {
            if (control != null && Controls.Contains(control))
                Controls.Remove(control);
        }

        /// <summary>
        /// パネルとつまみを再描画する
        /// </summary>
        public void InvalidatePanel()
        {
            Invalidate();
            if (hover.Visible)
                hover.Invalidate();
        }

        /// <summary>
        /// タブや区画が変わった時：幅を合わせ直し、選択中のコントロールだけを見せる。
        /// ホバーモードでなければ、見せるタブが無い時にパネルを隠す。
        /// </summary>
        public void OnChildChanged()
        {
            // Sections are first sized to the current client area. Then each tab shows only its
            // selected bar, or no bar when the tab itself is not shown.
            split.SplitSizeChange(ClientRectangle);
            foreach (DockingTab tab in split.DockingTabs)
            {
                DockingControl selected = tab.IsShow ? tab.SelectedControl : null;
                foreach (DockingControl control in tab.DockingControls)
                {
                    if (control == null)
                        continue;
                    // Bars become children of this panel here, so a bar moved into a tab appears
                    // on the next layout pass.
                    ControlsAdd(control);
                    bool visible = ReferenceEquals(control, selected);
                    // Visible is written only when it changes.
                    if (control.Visible != visible)
                        control.Visible = visible;
                }
            }
            // A hover panel's visibility is left to the hover logic. Other panels hide when no
            // section has anything to show and reappear when one does.
            if (!IsHoverMode && Visible != split.IsShow)
                Visible = split.IsShow;
            InvalidatePanel();
        }

        /// <summary>
        /// タブの表示／選択が変わった時
        /// </summary>
        /// <param name="show">表示したかどうか</param>
        /// <param name="hoverOpen">ホバーモードでパネルを開くかどうか</param>
        public void OnShowSelected(bool show, bool hoverOpen)
        {
            // Showing a tab on a hover panel reveals its hover knob, and with hoverOpen also opens
            // the panel, brings it to the front and focuses it. Otherwise only the relayout runs.
            if (show && IsHoverMode)
            {
                HoverVisible = true;
                if (hoverOpen)
                {
                    Visible = true;
                    HoverFocus();
                }
            }
            OnChildChanged();
        }

        internal void OnPanelSizeChanged(bool isHover, Control sender)
        {
            // When isHover is set, sections are not resized, only redrawn.
            if (!isHover)
                split.SplitSizeChange(ClientRectangle);
            InvalidatePanel();
        }

        internal void OnPanelPaint(bool isHover, Control sender, Graphics grp)
        {
            // The background is filled here because OnPaintBackground does nothing.
            using (SolidBrush brush = new SolidBrush(BackColor))
                grp.FillRectangle(brush, sender.ClientRectangle);
            split.OnPaint(isHover, sender.ClientRectangle, grp);
        }

        internal void OnPanelMouseDown(bool isHover, Control sender, MouseEventArgs e)
        {
            // Only the left button starts an action. The action is reset to Normal and the press
            // point recorded before the split is asked.
            if (e.Button != MouseButtons.Left)
                return;
            Rectangle rect = sender.ClientRectangle;
            action.Type = ActionInfo.Types.Normal;
            action.StartPoint = e.Location;
            // Split size handles are tried first, then tabs, then section titles; the first that
            // accepts the press wins and the rest are not tried.
            if (split.OnMouseDownSplitSize(action, rect, e.Location)
                || split.OnMouseDownTab(action, rect, e.Location)
                || split.OnMouseDownSplitTitle(action, rect, e.Location))
            {
                // Capture keeps move and up events coming to the sender while the mouse is outside
                // it, so EndAction is still reached.
                sender.Capture = true;
                OnChildChanged();
            }
        }

        internal void OnPanelMouseMove(bool isHover, Control sender, Point location)
        {
            Rectangle rect = sender.ClientRectangle;
            if (split.OnMouseMoveSplitSize(action, rect, location))
            {
                // Vertical panels stack their sections top to bottom, so their dividers get the
                // horizontal split cursor and horizontal panels the vertical one. A redraw happens
                // only while a split size drag is under way.
                sender.Cursor = IsVertical ? Cursors.HSplit : Cursors.VSplit;
                if (action.Type == ActionInfo.Types.SplitSize)
                    InvalidatePanel();
            }
            else if (split.OnMouseMoveTab(action, rect, location))
            {
                InvalidatePanel();
            }
            else if (action.Type == ActionInfo.Types.Normal)
            {
                sender.Cursor = Cursors.Default;
            }
        }

        internal void OnPanelMouseUp(bool isHover, Control sender, MouseEventArgs e)
        {
            EndAction(sender);
        }

        internal void OnPanelMouseLeave(bool isHover, Control sender, EventArgs e)
        {
            // The cursor is left alone during a drag so it keeps its drag shape after leaving.
            if (action.Type == ActionInfo.Types.Normal)
                sender.Cursor = Cursors.Default;
        }

        internal void OnPanelMouseDoubleClick(bool isHover, Control sender, MouseEventArgs e)
        {
            // A double click also ends any action the preceding press started.
            EndAction(sender);
        }

        /// <summary>
        /// ドラッグを終える
        /// </summary>
        private void EndAction(Control sender)
        {
            // Relayout runs only when an action was under way, so a release with no action does no
            // extra work.
            bool changed = action.Type != ActionInfo.Types.Normal;
            action.Type = ActionInfo.Types.Normal;
            sender.Capture = false;
            sender.Cursor = Cursors.Default;
            if (changed)
                OnChildChanged();
        }

        /// <summary>
        /// Left empty so the background is not erased before OnPanelPaint fills it, which avoids
        /// flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The panel's own events always pass isHover false and the panel itself as sender.
            OnPanelPaint(false, this, e.Graphics);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            OnPanelSizeChanged(false, this);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            OnPanelMouseDown(false, this, e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            OnPanelMouseUp(false, this, e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            OnPanelMouseMove(false, this, e.Location);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            OnPanelMouseLeave(false, this, e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            OnPanelMouseDoubleClick(false, this, e);
        }
    }
}
