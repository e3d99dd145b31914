/*
 * Manages the tabs of one docking panel: three parallel lists hold each control, its measured tab
 * length and its hide button, and Add, RemoveAt, set_Item and drag reordering keep them in step.
 * OnPaint measures new tabs and creates their hide buttons on first paint. It then decides whether
 * the strip overflows and needs the two offset buttons, and draws each visible tab along the edge
 * given by the panel's DockingStyle, rotating text for vertical strips. ContainsTab maps a mouse
 * point onto that same geometry, which OnMouseDownTab and OnMouseMoveTab use to select and drag
 * tabs. Selection is stored in each control's IsSelected flag, and reading SelectedIndex also
 * normalizes those flags.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms.Docking
{
    /// <summary>
    /// ドッキングタブクラスの実装
    /// </summary>
    public class DockingTab
    {
        /// <summary>
        /// タブの幅
        /// </summary>
        private List<Int32> tabWidth;

        /// <summary>
        /// コントロールリスト
        /// </summary>
        private List<DockingControl> controlList;

        /// <summary>
        /// ボタンリスト
        /// </summary>
        private List<DockingHideButton> buttonList;

        /// <summary>
        /// オフセットインデックス
        /// </summary>
        private Int32 showOffsetIndex;

        /// <summary>
        /// オフセットボタン 「－」
        /// </summary>
        private FlatOffsetButton offsetButtonMinus;

        /// <summary>
        /// オフセットボタン 「＋」
        /// </summary>
        private FlatOffsetButton offsetButtonPlus;

        /// <summary>
        /// タブスタート
        /// </summary>
        protected const Int32 tabStartSpaceBase = 15;

        /// <summary>
        /// タブの高さ
        /// </summary>
        protected const Int32 tabHeightBase = 15;

        /// <summary>
        /// アイコンサイズ
        /// </summary>
        protected const Int32 iconSizeBase = 13;

        /// <summary>
        /// ボタンサイズ
        /// </summary>
        protected const Int32 buttonSizeBase = 13;

        /// <summary>
        /// オフセットボタンの幅
        /// </summary>
        protected const Int32 offsetButtonWidthBase = 13;

        /// <summary>
        /// オフセットボタンの高さ
        /// </summary>
        protected const Int32 offsetButtonHeightBase = 13;

        /// <summary>
        /// テキストの開始位置
        /// </summary>
        protected const Int32 textSpaceBase = 5;

        /// <summary>
        /// アイコンの開始位置
        /// </summary>
        protected const Int32 iconSpaceBase = 3;

        /// <summary>
        /// パネル
        /// </summary>
        public DockingPanel Panel;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="panel">ドッキングパネル</param>
        public DockingTab(DockingPanel panel)
        {
            //フィールドの初期化
            this.Panel = panel;
            // tabWidth, controlList and buttonList are parallel lists: entry i of each describes
            // the same tab, and every insert, remove or move in this class touches all three so
            // their lengths stay equal. A tabWidth of 0 means the tab has not been measured yet
            // and has no hide button; OnPaint fills both on its next pass.
            tabWidth = new List<Int32>();
            controlList = new List<DockingControl>();
            buttonList = new List<DockingHideButton>();
            // -1 means no scrolling; once OnPaint finds the strip too short this becomes the
            // number of visible tabs scrolled past, moved by the offset buttons within
            // 0..ShowCount-1.
            showOffsetIndex = -1;

            //オフセット「－」ボタンの初期化
            offsetButtonMinus = new FlatOffsetButton();
            // The two offset buttons are created once here and reused; they are attached to the
            // panel only from OnPaint when scrolling is needed and detached in RemoveAt, and their
            // BackColor is replaced by the panel's title color on every scrolled paint.
            offsetButtonMinus.BackColor = SystemColors.ActiveCaption;
            offsetButtonMinus.ForeColor = SystemColors.ControlLightLight;
            offsetButtonMinus.Width = DpiHelper.ToDevice(offsetButtonWidthBase);
            offsetButtonMinus.Height = DpiHelper.ToDevice(offsetButtonHeightBase);
            // The minus button scrolls the strip back toward the first tab by lowering
            // showOffsetIndex.
            offsetButtonMinus.Click += new EventHandler(this.OnClickOffsetMinus);

            //オフセット「＋」ボタンの初期化
            offsetButtonPlus = new FlatOffsetButton();
            offsetButtonPlus.BackColor = SystemColors.ActiveCaption;
            offsetButtonPlus.ForeColor = SystemColors.ControlLightLight;
            offsetButtonPlus.Width = DpiHelper.ToDevice(offsetButtonWidthBase);
            offsetButtonPlus.Height = DpiHelper.ToDevice(offsetButtonHeightBase);
            // The plus button scrolls forward by raising showOffsetIndex.
            offsetButtonPlus.Click += new EventHandler(this.OnClickOffsetPlus);
        }

        /// <summary>
        /// タブの高さの取得
        /// </summary>
        private Int32 TabHeight
        {
            get
            {
                // Each sizing property passes its base constant through DpiHelper.ToDevice on
                // every read instead of caching the result.
                return DpiHelper.ToDevice(tabHeightBase);
            }
        }

        /// <summary>
        /// タブのスタート位置の取得
        /// </summary>
        public Int32 TabStartSpace
        {
            get
            {
                // The same value serves as the gap before the first tab along the strip and, in
                // GetTabRect and ContainsTab, as the thickness of the tab strip itself.
                return DpiHelper.ToDevice(tabStartSpaceBase);
            }
        }

        /// <summary>
        /// アイコンのサイズを取得
        /// </summary>
        public Int32 IconSize
        {
            get
            {
                return DpiHelper.ToDevice(iconSizeBase);
            }
        }

        /// <summary>
        /// ボタンのサイズを取得
        /// </summary>
        public Int32 ButtonSize
        {
            get
            {
                return DpiHelper.ToDevice(buttonSizeBase);
            }
        }

        /// <summary>
        /// オフセットボタンの幅を取得
        /// </summary>
        public Int32 OffsetButtonWidth
        {
            get
            {
                return DpiHelper.ToDevice(offsetButtonWidthBase);
            }
        }

        /// <summary>
        /// オフセットボタンの高さを取得
        /// </summary>
        public Int32 OffsetButtonHeight
        {
            get
            {
                return DpiHelper.ToDevice(offsetButtonHeightBase);
            }
        }

        /// <summary>
        /// テキスト開始位置
        /// </summary>
        public Int32 TextSpace
        {
            get
            {
                return DpiHelper.ToDevice(textSpaceBase);
            }
        }

        /// <summary>
        /// アイコン開始位置
        /// </summary>
        public Int32 IconSpace
        {
            get
            {
                return DpiHelper.ToDevice(iconSpaceBase);
            }
        }

        /// <summary>
        /// ドッキングコントロール一覧の取得
        /// </summary>
        public IEnumerable<DockingControl> DockingControls
        {
            get
            {
                // The live list is returned, so callers see later additions and reorders, and an
                // entry can be null after set_Item is given null.
                return controlList;
            }
        }

        /// <summary>
        /// オフセット値の取得
        /// </summary>
        private Int32 ShowOffsetPoint
        {
            get
            {
                Int32 width;
                Int32 ofset = 0;
                Int32 max;
                // The result is the negative total length of the first showOffsetIndex visible
                // tabs, so adding it to a tab's position slides the strip back past them. Example:
                // visible widths 60, 80 and 70 with showOffsetIndex 2 give 0 - 60 - 80 = -140,
                // putting the third tab where the first would be. At -1 the loop is skipped and
                // the result is 0.
                if (showOffsetIndex >= 0)
                {
                    max = 0;
                    for (width = 0; width < this.Count; width++)
                    {
                        // max counts only non-null visible tabs while the loop variable walks the
                        // raw list, so each counted tab's width is read at its raw list index.
                        if (controlList[width] != null && controlList[width].IsShow)
                        {
                            if (max >= this.showOffsetIndex)
                            {
                                break;
                            }
                            max++;
                            ofset -= tabWidth[width];
                        }
                    }
                }
                return ofset;
            }
        }

        /// <summary>
        /// 選択されているタブインデックスの取得
        /// </summary>
        public Int32 SelectedIndex
        {
            get
            {
                // This getter has side effects: it rewrites IsSelected flags and hide-button
                // visibility so that the selection it reports is also the one stored on the
                // controls.
                Int32 selected = -1;
                for (Int32 index = 0; index < this.Count; index++)
                {
                    // A null entry anywhere ends the getter with -1; flags already cleared for
                    // earlier indexes stay cleared.
                    if (this.controlList[index] == null)
                        return -1;
                    // Once the first selected tab is found, every later tab is deselected and its
                    // hide button hidden, so only the lowest selected index survives. Example:
                    // flags false, true, true give selected 1 and clear index 2.
                    if (selected != -1)
                    {
                        this.controlList[index].IsSelected = false;
                        if (buttonList[index] != null)
                            buttonList[index].Visible = false;
                        continue;
                    }
                    selected = this.controlList[index].IsSelected ? index : selected;
                }
                // A selected tab that has been hidden passes its selection on, first to the
                // nearest shown tab after it, otherwise to the nearest shown tab before it.
                // Example: A shown, B selected but hidden, C hidden: the forward loop finds
                // nothing and the backward loop selects A, returning 0.
                if (selected != -1 && !this.controlList[selected].IsShow)
                {
                    this.controlList[selected].IsSelected = false;
                    if (buttonList[selected] != null)
                        buttonList[selected].Visible = false;
                    Int32 next;
                    // No entry is null by this point, because the first loop returned -1 on any
                    // null.
                    for (next = selected; next < this.Count; next++)
                    {
                        if (this.controlList[next].IsShow)
                        {
                            this.controlList[next].IsSelected = true;
                            selected = next;
                            break;
                        }
                    }
                    // If the forward loop already moved selected to a shown tab, this loop starts
                    // on that tab and stops at once without change.
                    for (next = selected; next >= 0; next--)
                    {
                        if (this.controlList[next].IsShow)
                        {
                            this.controlList[next].IsSelected = true;
                            selected = next;
                            break;
                        }
                    }
                }
                // With nothing selected but at least one visible tab, the first visible tab
                // becomes selected, so with a visible tab and no null entry the getter never
                // returns -1.
                if (selected == -1 && 0 < ShowCount)
                {
                    for (Int32 i = 0; i < this.Count; i++)
                    {
                        if (this.controlList[i].IsShow)
                        {
                            this.controlList[i].IsSelected = true;
                            selected = i;
                            break;
                        }
                    }
                }
                return selected;
            }
            set
            {
                // Only index value ends up selected with its hide button shown; every other tab is
                // deselected and its existing button hidden. A value outside 0..Count-1, such as
                // -1, deselects every tab.
                for (Int32 i = 0; i < this.Count; i++)
                {
                    this.controlList[i].IsSelected = i == value;
                    if (this.buttonList[i] != null)
                    {
                        this.buttonList[i].Visible = i == value;
                    }
                }
            }
        }

        /// <summary>
        /// 選択されているコントロールの取得
        /// </summary>
        public DockingControl SelectedControl
        {
            get
            {
                // Reading SelectedIndex here runs its repair of the selection flags; the range
                // check turns -1 into null.
                Int32 index = SelectedIndex;
                if (this.Count > index && index >= 0)
                {
                    return this.controlList[index];
                }
                return null;
            }
            set
            {
                // Entries are compared by reference; a control not held by this tab leaves the
                // selection unchanged.
                for (Int32 index = 0; index < this.Count; index++)
                {
                    if (this.controlList[index] == value)
                    {
                        SelectedIndex = index;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 指定したインデックスに対応したコントロールの取得
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <returns>コントロール</returns>
        public DockingControl get_Item(Int32 index)
        {
            return controlList[index];
        }

        /// <summary>
        /// 指定したインデックスに対応したコントロールの設定
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="control">コントロール</param>
        public void set_Item(Int32 index, DockingControl control)
        {
            // The replaced control and its hide button are detached from the panel; the new
            // control itself is not added to the panel here.
            if (controlList[index] != null)
            {
                //以前のコントロールの削除
                this.Panel.ControlsRemove(controlList[index]);
            }
            if (control != null)
            {
                control.ParentTab = this;
            }
            //コントロールの設定
            controlList[index] = control;
            // Resetting the width to 0 and the button to null makes the next OnPaint measure the
            // new title and create a fresh hide button for this slot.
            tabWidth[index] = 0;
            if (buttonList[index] != null)
            {
                //以前のボタンの削除
                this.Panel.ControlsRemove(buttonList[index]);
            }
            buttonList[index] = null;
        }

        /// <summary>
        /// タブ数の取得
        /// </summary>
        public Int32 Count
        {
            get
            {
                return controlList.Count;
            }
        }

        /// <summary>
        /// 表示しているタブの数
        /// </summary>
        public Int32 ShowCount
        {
            get
            {
                // Null entries are skipped, so ShowCount counts only real controls with IsShow
                // set, and IsShow below is true when at least one exists.
                Int32 count = 0;
                for (Int32 index = 0; index < this.Count; index++)
                {
                    if (this.controlList[index] == null)
                        continue;
                    if (this.controlList[index].IsShow)
                        count++;
                }
                return count;
            }
        }

        /// <summary>
        /// 表示の有無
        /// </summary>
        public Boolean IsShow
        {
            get
            {
                return 0 < ShowCount;
            }
        }

        /// <summary>
        /// 指定したインデックスに対応したボタンを取得
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <returns>ボタン</returns>
        [System.Runtime.CompilerServices.IndexerName("Button")]
        public DockingHideButton this[Int32 index]
        {
            // IndexerName renames this indexer's accessors from the default get_Item to
            // get_Button, which lets the class declare its own get_Item and set_Item methods. An
            // entry is null until that tab's first paint.
            get
            {
                return buttonList[index];
            }
        }

        /// <summary>
        /// 描画処理
        /// </summary>
        /// <param name="isHover">ホバー状態</param>
        /// <param name="rect">領域</param>
        /// <param name="grp">グラフィックス</param>
        internal void OnPaint(Boolean isHover, Rectangle rect, Graphics grp)
        {
            //選択されているインデックスの取得
            Int32 selected = this.SelectedIndex;

            //ホバーかどうか
            if (Panel.IsHoverMode)
            {
                // In hover mode the strip is drawn with no selected tab unless the mouse is over
                // it, which also sends every tab through the branch below that hides its hide
                // button.
                selected = isHover ? selected : -1;
            }

            //要素数を取得
            Int32 count = this.Count;

            //ボタン追加処理
            for (Int32 index = 0; index < count; index++)
            {
                //ボタンを未作成の場合
                if (tabWidth[index] == 0 && this.controlList[index] != null)
                {
                    DockingControl control = this.controlList[index];
                    SizeF cs = grp.MeasureString(control.Title, SystemFonts.DefaultFont);
                    // The tab length is the measured title width plus text padding on both sides
                    // plus room for the icon and the hide button. Example: a title measuring 40.6
                    // with TextSpace 5, ButtonSize 13 and IconSize 13 gives 40 + 10 + 13 + 13 =
                    // 76, the fraction cut off by the cast.
                    tabWidth[index] = (Int32)cs.Width + this.TextSpace * 2 + this.ButtonSize + this.IconSize;
                    //ボタンの作成
                    DockingHideButton button = new DockingHideButton();
                    button.BackColor = SystemColors.ControlLightLight;
                    button.ForeColor = Color.Red;
                    button.Width = DpiHelper.ToDevice(buttonSizeBase);
                    button.Height = DpiHelper.ToDevice(buttonSizeBase);
                    // New hide buttons start hidden; the drawing loop shows only the selected
                    // tab's button, and only where it fits inside the strip.
                    button.Visible = false;
                    button.Click += new EventHandler(this.OnClickHide);
                    //親コントロールに追加
                    Panel.ControlsAdd(button);
                    // Setting the width and the button together keeps the rule that a nonzero
                    // width means the slot has a button, which the drawing loop relies on when it
                    // touches buttonList.
                    buttonList[index] = button;
                }
            }
            //線の幅
            Int32 border = DpiHelper.ToDevice(1);
            //［線と間隔］の幅
            Int32 mode = DpiHelper.ToDevice(2);
            //タブの領域
            Rectangle area = rect;
            //オフセットが必要かどうか
            Boolean offset = IsShowOffset(rect);
            // Scrolling is switched off whenever everything fits, so showOffsetIndex restarts from
            // 0 the next time the strip overflows.
            if (!offset)
            {
                showOffsetIndex = -1;
            }
            else
            {
                if (showOffsetIndex == -1)
                {
                    // The first overflowing paint starts with nothing scrolled; after that only
                    // the offset buttons move showOffsetIndex.
                    showOffsetIndex = 0;
                }
                this.offsetButtonMinus.BackColor = this.Panel.GetTitleColor();
                this.offsetButtonPlus.BackColor = this.Panel.GetTitleColor();

                RectangleF flat = rect;
                if (Panel.IsVertical)
                {
                    this.offsetButtonMinus.Width = this.OffsetButtonWidth;
                    this.offsetButtonMinus.Height = this.OffsetButtonHeight;
                    this.offsetButtonMinus.Direction = ScrollButton.Up;
                    // Vertical strips stack the minus button above the plus button at the bottom
                    // of rect. Example: rect.Bottom 300 with both button sizes 13 and mode 2 puts
                    // minus at y 272 and plus at y 285.
                    this.offsetButtonMinus.Location = new Point(rect.Left + border, rect.Bottom - this.OffsetButtonHeight - this.OffsetButtonWidth - mode);

                    this.offsetButtonPlus.Width = this.OffsetButtonWidth;
                    this.offsetButtonPlus.Height = this.OffsetButtonHeight;
                    this.offsetButtonPlus.Direction = ScrollButton.Down;
                    this.offsetButtonPlus.Location = new Point(rect.Left + border, rect.Bottom - this.OffsetButtonHeight - mode);
                    // flat becomes the clip rectangle; it loses the buttons' length plus a border
                    // so tabs scrolled under the buttons are cut off rather than drawn beneath
                    // them.
                    flat.Height -= this.OffsetButtonWidth + this.OffsetButtonHeight + border;
                }
                else
                {
                    this.offsetButtonMinus.Width = this.OffsetButtonWidth;
                    this.offsetButtonMinus.Height = this.OffsetButtonHeight;
                    this.offsetButtonMinus.Direction = ScrollButton.Left;
                    // Horizontal strips put minus left of plus at the right end of rect, one
                    // border below its top. Example: rect.Right 400 with width 13 and mode 2 puts
                    // minus at x 372 and plus at x 385.
                    this.offsetButtonMinus.Location = new Point(rect.Right - this.OffsetButtonWidth - this.OffsetButtonWidth - mode, rect.Top + border);

                    this.offsetButtonPlus.Width = this.OffsetButtonWidth;
                    this.offsetButtonPlus.Height = this.OffsetButtonHeight;
                    this.offsetButtonPlus.Direction = ScrollButton.Right;
                    this.offsetButtonPlus.Location = new Point(rect.Right - this.OffsetButtonWidth - mode, rect.Top + border);
                    flat.Width -= this.OffsetButtonWidth + this.OffsetButtonWidth + border;
                }
                //クリッピング
                grp.Clip = new Region(flat);
                //ボタンの表示
                Panel.ControlsAdd(this.offsetButtonMinus);
                Panel.ControlsAdd(this.offsetButtonPlus);
                if (Panel.IsVertical)
                {
                    // area is shortened by both buttons so the hide-button fit test below treats
                    // the space under the offset buttons as outside the strip.
                    area.Height -= this.OffsetButtonHeight + this.OffsetButtonWidth;
                }
                else
                {
                    area.Width -= this.OffsetButtonWidth + this.OffsetButtonWidth;
                }
            }
            //オフセット位置の取得
            Int32 offsetPoint = ShowOffsetPoint;
            // area also drops the start gap, so a hide button overlapping the first TabStartSpace
            // pixels counts as out of bounds.
            if (Panel.IsVertical)
            {
                area.Y += this.TabStartSpace;
                area.Height -= this.TabStartSpace;
            }
            else
            {
                area.X += this.TabStartSpace;
                area.Width -= this.TabStartSpace;
            }
            //境界線ペン
            Pen Black = new Pen(SystemColors.ControlDarkDark, border);
            Pen White = new Pen(SystemColors.ControlLightLight, border);
            //テキストブラシ
            SolidBrush TextBrush = new SolidBrush(ValleLia.Application.SystemColors.RibonItemText);
            //タブの描画
            for (Int32 width = 0; width < count; width++)
            {
                //コントロールの取得
                DockingControl control = this.controlList[width];
                // Null and hidden entries take no space; GetTabRect likewise skips them when
                // summing the widths before a tab.
                if (control != null && control.IsShow)
                {
                    //タブの領域の取得
                    Rectangle tab = this.GetTabRect(rect, width, count);
                    //オフセットいる場合
                    if (offset)
                    {
                        if (Panel.IsVertical)
                        {
                            // GetTabRect places tabs as if nothing were scrolled; the negative
                            // offsetPoint slides them back toward the start.
                            tab.Y += offsetPoint;
                        }
                        else
                        {
                            tab.X += offsetPoint;
                        }
                    }
                    //選択されているのかどうか
                    if (width == selected)
                    {
                        // The selected tab's hide button follows its tab on each paint, with
                        // Location assigned only when it actually changed.
                        Point locate = GetButtonLocation(tab);
                        //ボタンの位置の設定
                        if (buttonList[width].Location != locate)
                        {
                            buttonList[width].Location = locate;
                        }
                        Rectangle bounds = buttonList[width].Bounds;
                        //領域外にあるのかどうか
                        if (!area.Contains(bounds))
                        {
                            //ボタンの非表示
                            buttonList[width].Visible = false;
                        }
                        else
                        {
                            if (!buttonList[width].Visible)
                            {
                                //ボタンの表示
                                buttonList[width].Visible = true;
                            }
                        }
                    }
                    else
                    {
                        // Every non-selected tab has its hide button hidden, so at most one hide
                        // button is visible after a paint.
                        if (buttonList[width].Visible)
                        {
                            //ボタンの非表示
                            buttonList[width].Visible = false;
                        }
                    }
                    //オフセットに含まれているかどうか
                    if (width >= showOffsetIndex)
                    {
                        // Tabs whose list index is below showOffsetIndex are not drawn at all. The
                        // rest take their icon from SmallImages under "Main." plus the control's
                        // ID, except that every ID beginning with "ViewportBar(" shares the single
                        // "Main.ViewportBar" icon.
                        String icon = "Main." + control.ID;
                        String key = "ViewportBar(";
                        if (control.ID.StartsWith(key))
                        {
                            icon = "Main.ViewportBar";
                        }
                        Single left;
                        Single top;
                        if (Panel.IsVertical)
                        {
                            //縦分割の場合
                            if (width == selected)
                            {
                                // A selected vertical tab is drawn with right alignment on a
                                // left-docked panel and left alignment on any other vertical
                                // panel.
                                if (Panel.DockingStyle == DockStyle.Left)
                                {
                                    ControlPaint.DrawTabItem(grp, tab, SystemColors.ControlLightLight,
                                        SystemColors.ControlDarkDark, TabAlignment.Right);
                                }
                                else
                                {
                                    ControlPaint.DrawTabItem(grp, tab, SystemColors.ControlLightLight,
                                        SystemColors.ControlDarkDark, TabAlignment.Left);
                                }
                                // After RotateTransform(90) a point (x, y) lands at (-y, x)
                                // relative to the earlier transform, so left runs down the tab and
                                // top must be negative. Example: tab.Right 20 and border 1 give
                                // top -19, placing the text's top edge at device x 19, reading
                                // downward with its body extending left into the tab.
                                grp.RotateTransform(90);
                                //リソースの取得
                                if (SmallImages[icon] != null)
                                {
                                    top = 1 - tab.Right + border;
                                    left = tab.Top + this.IconSpace;
                                    grp.DrawImage(SmallImages[icon], left, top, this.IconSize, this.IconSize);
                                }
                                top = border - tab.Right;
                                left = tab.Top + this.IconSize + this.TextSpace + this.IconSpace;
                                grp.DrawString(control.Title, SystemFonts.DefaultFont, SystemBrushes.ControlText, left, top);
                                // Rotating back by -90 restores the transform before the next tab,
                                // which the separator lines and the horizontal layout depend on.
                                grp.RotateTransform(-90);
                            }
                            else
                            {
                                // Unselected tabs get a separator line at their far end, skipped
                                // when the next list index is the selected tab.
                                if (width + 1 != selected)
                                {
                                    //下のボーダーの描画
                                    Int32 end = tab.Right - mode;
                                    Int32 start = tab.Left + mode;
                                    // In a vertical strip the separator is a horizontal line along
                                    // tab.Bottom, inset by mode on both sides. Example: tab.Left 0
                                    // and tab.Right 15 with mode 2 draw from x 2 to x 13.
                                    grp.DrawLine(White, start, tab.Bottom, end, tab.Bottom);
                                }
                                grp.RotateTransform(90);
                                //リソースの取得
                                if (SmallImages[icon] != null)
                                {
                                    top = 1 - tab.Right + border;
                                    left = tab.Top + this.IconSpace;
                                    grp.DrawImage(SmallImages[icon], left, top, this.IconSize, this.IconSize);
                                }
                                top = border - tab.Right;
                                left = tab.Top + this.IconSize + this.TextSpace + this.IconSpace;
                                // Unselected titles use TextBrush, built from
                                // ValleLia.Application.SystemColors.RibonItemText, while the
                                // selected title uses SystemBrushes.ControlText.
                                grp.DrawString(control.Title, SystemFonts.DefaultFont, TextBrush, left, top);
                                grp.RotateTransform(-90);
                            }
                        }
                        else
                        {
                            if (width == selected)
                            {
                                //選択されている場合
                                if (Panel.DockingStyle == DockStyle.Top)
                                {
                                    // A selected horizontal tab uses bottom alignment on a
                                    // top-docked panel and top alignment otherwise.
                                    ControlPaint.DrawTabItem(grp, tab, SystemColors.ControlLightLight,
                                        SystemColors.ControlDarkDark, TabAlignment.Bottom);
                                }
                                else
                                {
                                    ControlPaint.DrawTabItem(grp, tab, SystemColors.ControlLightLight,
                                        SystemColors.ControlDarkDark, TabAlignment.Top);
                                }
                                //リソースの取得
                                if (SmallImages[icon] != null)
                                {
                                    // Horizontal text is not rotated: icon and text share the top
                                    // tab.Top + border, and the text starts after the icon gap,
                                    // the icon and the text gap. Example: tab.Left 100 with
                                    // IconSpace 3, IconSize 13 and TextSpace 5 puts the icon at x
                                    // 103 and the text at x 121.
                                    top = tab.Top + border;
                                    left = tab.Left + this.IconSpace;
                                    grp.DrawImage(SmallImages[icon], left, top, this.IconSize, this.IconSize);
                                }
                                top = tab.Top + border;
                                left = tab.Left + this.IconSize + this.TextSpace + this.IconSpace;
                                //テキストの描画
                                grp.DrawString(control.Title, SystemFonts.DefaultFont, SystemBrushes.ControlText, left, top);
                            }
                            else
                            {
                                if (width + 1 != selected)
                                {
                                    //右のボーダーの描画
                                    Int32 end = tab.Bottom - mode;
                                    Int32 start = tab.Top + mode;
                                    // In a horizontal strip the separator is a vertical line along
                                    // tab.Right, inset by mode at top and bottom.
                                    grp.DrawLine(White, tab.Right, start, tab.Right, end);
                                }
                                //リソースの取得
                                if (SmallImages[icon] != null)
                                {
                                    top = tab.Top + border;
                                    left = tab.Left + this.IconSpace;
                                    grp.DrawImage(SmallImages[icon], left, top, this.IconSize, this.IconSize);
                                }
                                top = tab.Top + border;
                                left = tab.Left + this.IconSize + this.TextSpace + this.IconSpace;
                                //テキストの描画
                                grp.DrawString(control.Title, SystemFonts.DefaultFont, TextBrush, left, top);
                            }
                        }
                    }
                }
            }
            //リソースの開放
            if (TextBrush != null)
            {
                // The pens and the brush are created on every paint and released here once all
                // tabs are drawn.
                TextBrush.Dispose();
            }
            if (Black != null)
            {
                Black.Dispose();
            }
            if (White != null)
            {
                White.Dispose();
            }
            Boolean invisible;
            if (offset)
            {
                // Each offset button is visible only while scrolling is on and its bounds lie
                // wholly within rect; Visible is written only when it differs from the wanted
                // value.
                if (rect.Contains(this.offsetButtonMinus.Bounds))
                {
                    invisible = true;
                }
                else
                {
                    invisible = false;
                }
            }
            else
            {
                invisible = false;
            }
            if (this.offsetButtonMinus.Visible != invisible)
            {
                this.offsetButtonMinus.Visible = invisible;
            }
            Boolean flags;
            if (offset)
            {
                if (rect.Contains(this.offsetButtonPlus.Bounds))
                {
                    flags = true;
                }
                else
                {
                    flags = false;
                }
            }
            else
            {
                flags = false;
            }
            if (this.offsetButtonPlus.Visible != flags)
            {
                this.offsetButtonPlus.Visible = flags;
            }
        }

        /// <summary>
        /// タブのドラック処理
        /// </summary>
        /// <param name="action">アクション</param>
        /// <param name="rect">領域</param>
        /// <param name="location">マウスの位置</param>
        /// <returns>タブ移動に成功かどうか</returns>
        internal Boolean OnMouseMoveTab(ActionInfo action, Rectangle rect, Point location)
        {
            //タイプ
            if (action.Type == ActionInfo.Types.Tab)
            {
                // Hit-testing uses action.TabWidth, the widths copied when the press began, rather
                // than the live tabWidth list.
                Int32 target = this.ContainsTab(rect, location, action.TabWidth);
                if (target != -1)
                {
                    Int32 tabIndex = action.TabIndex;
                    if (tabIndex != target)
                    {
                        // The dragged entry is moved in all three lists together so they stay
                        // parallel.
                        DockingControl copy = this.controlList[tabIndex];
                        Int32 width = this.tabWidth[action.TabIndex];
                        DockingHideButton button = this.buttonList[action.TabIndex];
                        controlList.RemoveAt(action.TabIndex);
                        tabWidth.RemoveAt(action.TabIndex);
                        buttonList.RemoveAt(action.TabIndex);
                        // After the removal Count is one smaller, so a target at or past the end
                        // appends. Example: with three tabs, dragging index 0 onto index 2 leaves
                        // Count 2 and appends, ending at index 2; dragging index 2 onto 0 inserts
                        // at 0.
                        if (this.Count <= target)
                        {
                            controlList.Add(copy);
                            tabWidth.Add(width);
                            buttonList.Add(button);
                        }
                        else
                        {
                            controlList.Insert(target, copy);
                            tabWidth.Insert(target, width);
                            buttonList.Insert(target, button);
                        }
                        // Updating action.TabIndex lets the next mouse move continue from the
                        // tab's new position; the method returns true only when the order changed.
                        action.TabIndex = target;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// タブの押下処理
        /// </summary>
        /// <param name="action">アクション</param>
        /// <param name="rect">領域</param>
        /// <param name="location">マウスの位置</param>
        /// <returns>タブの押下処理に成功かどうか</returns>
        internal Boolean OnMouseDownTab(ActionInfo action, Rectangle rect, Point location)
        {
            // A press starts a tab action only when no other action is in progress.
            if (action.Type != ActionInfo.Types.None)
            {
                return false;
            }
            //タブがあるかどうか
            Int32 index = this.ContainsTab(rect, location, tabWidth);
            if (0 <= index)
            {
                //タブの選択
                this.SelectedIndex = index;
                //アクションの設定
                action.Type = ActionInfo.Types.Tab;
                // The press selects the tab, then records the action type, the tab index and a
                // copy of the current widths for OnMouseMoveTab to hit-test against during the
                // drag.
                action.TabIndex = index;
                action.TabWidth.Clear();
                // AddRange copies the Int32 values, so later changes to tabWidth leave this
                // snapshot as it was.
                action.TabWidth.AddRange(this.tabWidth);
                return true;
            }
            return false;
        }

        /// <summary>
        /// マウスカーソルが指定領域に存在するかどうか
        /// </summary>
        /// <param name="rect">領域</param>
        /// <param name="location">マウスの位置</param>
        /// <returns>存在する場合は選元に対応したインデックスを返す。それ以外は"-1"</returns>
        internal Int32 ContainsTab(Rectangle rect, Point location)
        {
            return this.ContainsTab(rect, location, tabWidth);
        }

        /// <summary>
        /// マウスカーソルが指定領域に存在するかどうか
        /// </summary>
        /// <param name="rect">領域</param>
        /// <param name="location">マウスの位置</param>
        /// <param name="width">幅</param>
        /// <returns>存在する場合は選元に対応したインデックスを返す。それ以外は"-1"</returns>
        internal Int32 ContainsTab(Rectangle rect, Point location, List<Int32> width)
        {
            //タブの開始位置
            Int32 x = 0;
            //マウスの位置
            Int32 y = 0;
            //分割方法でチェック方法を分ける
            switch (Panel.DockingStyle)
            {
                // Each dock style accepts only points inside a band TabStartSpace thick along its
                // strip edge: top for Top, bottom for Bottom and Fill, left for Left, right for
                // Right. It also rejects the square of that size at the strip's start, which holds
                // no tab. x becomes the strip's starting coordinate and y the pointer's coordinate
                // along the strip.
                case DockStyle.Top:
                    if (rect.Top <= location.Y && location.Y <= rect.Top + DpiHelper.ToDevice(tabStartSpaceBase))
                    {
                        if (rect.Left <= location.X && location.X <= rect.Left + DpiHelper.ToDevice(tabStartSpaceBase))
                        {
                            return -1;
                        }
                        x = rect.Left;
                        y = location.X;
                        break;
                    }
                    return -1;
                case DockStyle.Bottom:
                case DockStyle.Fill:
                    if (rect.Bottom - DpiHelper.ToDevice(tabStartSpaceBase) <= location.Y
                        && location.Y <= rect.Bottom)
                    {
                        if (rect.Left <= location.X && location.X <= rect.Left + DpiHelper.ToDevice(tabStartSpaceBase))
                        {
                            return -1;
                        }
                        x = rect.Left;
                        y = location.X;
                        break;
                    }
                    return -1;
                case DockStyle.Left:
                    if (rect.Left <= location.X && location.X <= rect.Left + DpiHelper.ToDevice(tabStartSpaceBase))
                    {
                        if (rect.Top <= location.Y && location.Y <= rect.Top + DpiHelper.ToDevice(tabStartSpaceBase))
                        {
                            return -1;
                        }
                        x = rect.Top;
                        y = location.Y;
                        break;
                    }
                    return -1;
                case DockStyle.Right:
                    if (rect.Right - DpiHelper.ToDevice(tabStartSpaceBase) <= location.X
                        && location.X <= rect.Right)
                    {
                        if (rect.Top <= location.Y && location.Y <= rect.Top + DpiHelper.ToDevice(tabStartSpaceBase))
                        {
                            return -1;
                        }
                        x = rect.Top;
                        y = location.Y;
                        break;
                    }
                    return -1;
            }
            // Any other dock style leaves x and y at 0. Walking visible tabs from the strip start
            // plus the scroll offset and gap, each tab claims an inclusive range, so a shared
            // boundary goes to the earlier tab. Example: rect.Left 100, gap 15, no scroll, widths
            // 60 and 80 give 115..175 and 175..255; X 175 returns 0 and X 200 returns 1.
            x += this.ShowOffsetPoint + DpiHelper.ToDevice(tabStartSpaceBase);
            for (Int32 index = 0; index < this.Count; index++)
            {
                //コントロールの取得
                DockingControl control = controlList[index];
                // Hidden tabs add no length but keep their place, so the returned value is a raw
                // list index usable with controlList and tabWidth.
                if (control.IsShow)
                {
                    if (x <= y && y <= width[index] + x)
                    {
                        return index;
                    }
                    x += width[index];
                }
            }
            return -1;
        }

        /// <summary>
        /// コントロールの追加
        /// </summary>
        /// <param name="control">コントロール</param>
        internal void Add(DockingControl control)
        {
            if (control != null)
            {
                control.ParentTab = this;
            }
            // A new tab starts with width 0 and no hide button; OnPaint measures it and creates
            // the button on its next pass, and the split is then told its child changed.
            controlList.Add(control);
            tabWidth.Add(0);
            buttonList.Add(null);
            //レイアウト更新依頼
            this.Panel.Split.OnChildChanged();
        }

        /// <summary>
        /// 指定したインデックスに対応したタブ、ボタン、コントロールの削除
        /// </summary>
        /// <param name="index">インデックス</param>
        internal void RemoveAt(Int32 index)
        {
            this.Panel.ControlsRemove(controlList[index]);
            this.Panel.ControlsRemove(buttonList[index]);
            // The offset buttons are detached too; OnPaint adds them back if the shorter strip
            // still overflows.
            this.Panel.ControlsRemove(offsetButtonPlus);
            this.Panel.ControlsRemove(offsetButtonMinus);
            // All three lists shrink together so their indexes stay aligned.
            controlList.RemoveAt(index);
            tabWidth.RemoveAt(index);
            buttonList.RemoveAt(index);
            //レイアウト更新依頼
            this.Panel.Split.OnChildChanged();
        }

        /// <summary>
        /// タブ用スペースが足りているかどうか
        /// </summary>
        /// <param name="rect">領域</param>
        /// <returns>オフセットが必要な場合は"true",それ以外は"false"</returns>
        private Boolean IsShowOffset(Rectangle rect)
        {
            // With one or no visible tab the strip never scrolls, however long the title.
            if (this.ShowCount <= 1)
            {
                return false;
            }
            Int32 width;
            // The needed length is the start gap plus every visible tab's width, compared with
            // rect's height for vertical strips and its width otherwise. Example: widths 60 and 80
            // need 15 + 140 = 155, so a rect 150 wide scrolls and one 155 wide does not.
            Int32 ofset = DpiHelper.ToDevice(tabStartSpaceBase);
            for (width = 0; width < this.Count; width++)
            {
                //コントロールの取得
                DockingControl control = this.controlList[width];
                if (control != null && control.IsShow)
                {
                    ofset += this.tabWidth[width];
                }
            }
            if (this.Panel.IsVertical)
            {
                return rect.Height < ofset;
            }
            return rect.Width < ofset;
        }

        /// <summary>
        /// 指定したインデックスのタブ領域を取得
        /// </summary>
        /// <param name="rect">領域</param>
        /// <param name="index">インデックス</param>
        /// <param name="size">要素数</param>
        /// <returns>タブの領域</returns>
        private Rectangle GetTabRect(Rectangle rect, Int32 index, Int32 size)
        {
            // rect is a struct passed by value, so the caller's rectangle is unchanged. Each case
            // moves the start by the gap plus the widths of visible tabs before index, makes the
            // tab tabWidth[index] long and TabStartSpace thick. Example for Top: rect.X 100,
            // widths 60, hidden 50, then 80 at index 2 give X 175 and width 80.
            switch (Panel.DockingStyle)
            {
                case DockStyle.Top:
                    rect.X += DpiHelper.ToDevice(tabStartSpaceBase);
                    for (Int32 x = 0; x < index; x++)
                    {
                        //コントロールの取得
                        DockingControl control = this.controlList[x];
                        if (control != null && control.IsShow)
                        {
                            rect.X += this.tabWidth[x];
                        }
                    }
                    rect.Width = this.tabWidth[index];
                    rect.Height = DpiHelper.ToDevice(tabStartSpaceBase);
                    break;
                case DockStyle.Bottom:
                case DockStyle.Fill:
                    rect.X += DpiHelper.ToDevice(tabStartSpaceBase);
                    for (Int32 x = 0; x < index; x++)
                    {
                        //コントロールの取得
                        DockingControl control = this.controlList[x];
                        if (control != null && control.IsShow)
                        {
                            rect.X += this.tabWidth[x];
                        }
                    }
                    rect.Width = this.tabWidth[index];
                    // Bottom and Fill put the strip along the bottom edge. Example: rect.Y 0 and
                    // height 200 with thickness 15 give Y 185.
                    rect.Y = rect.Y - DpiHelper.ToDevice(tabStartSpaceBase) + rect.Height;
                    rect.Height = DpiHelper.ToDevice(tabStartSpaceBase);
                    break;
                case DockStyle.Left:
                    rect.Y += DpiHelper.ToDevice(tabStartSpaceBase);
                    for (Int32 y = 0; y < index; y++)
                    {
                        //コントロールの取得
                        DockingControl control = this.controlList[y];
                        if (control != null && control.IsShow)
                        {
                            rect.Y += this.tabWidth[y];
                        }
                    }
                    rect.Height = this.tabWidth[index];
                    rect.Width = DpiHelper.ToDevice(tabStartSpaceBase);
                    break;
                case DockStyle.Right:
                    rect.Y += DpiHelper.ToDevice(tabStartSpaceBase);
                    for (Int32 y = 0; y < index; y++)
                    {
                        //コントロールの取得
                        DockingControl control = this.controlList[y];
                        if (control != null && control.IsShow)
                        {
                            rect.Y += this.tabWidth[y];
                        }
                    }
                    rect.Height = this.tabWidth[index];
                    // Right docking puts the strip along the right edge, X becoming rect.Right
                    // minus the strip thickness.
                    rect.X = rect.X - DpiHelper.ToDevice(tabStartSpaceBase) + rect.Width;
                    rect.Width = DpiHelper.ToDevice(tabStartSpaceBase);
                    break;
            }
            return rect;
        }

        /// <summary>
        /// 指定したタブ領域からボタンの位置を取得
        /// </summary>
        /// <param name="area">領域</param>
        /// <returns>位置</returns>
        private Point GetButtonLocation(Rectangle area)
        {
            // space insets the hide button from the far end of its tab; any dock style not handled
            // below yields the point (0, 0).
            Int32 space = DpiHelper.ToDevice(2);
            Point point = new Point();
            switch (Panel.DockingStyle)
            {
                case DockStyle.Top:
                    {
                        // Top: at the tab's right end on its top edge. Example: area.Right 200
                        // with button size 13 and space 2 gives x 185.
                        Int32 x2 = area.Right - DpiHelper.ToDevice(buttonSizeBase) - space;
                        Point p2 = new Point(x2, area.Top);
                        point = p2;
                    }
                    break;
                case DockStyle.Bottom:
                case DockStyle.Fill:
                    {
                        // Bottom and Fill: at the right end, aligned to the tab's bottom edge.
                        Int32 y1 = area.Bottom - DpiHelper.ToDevice(buttonSizeBase);
                        Int32 x5 = area.Right - DpiHelper.ToDevice(buttonSizeBase) - space;
                        Point p5 = new Point(x5, y1);
                        point = p5;
                    }
                    break;
                case DockStyle.Left:
                    {
                        // Left: at the tab's bottom end on its left edge.
                        Int32 y2 = area.Bottom - DpiHelper.ToDevice(buttonSizeBase) - space;
                        Point p3 = new Point(area.Left, y2);
                        point = p3;
                    }
                    break;
                case DockStyle.Right:
                    {
                        // Right: at the tab's bottom end, aligned to its right edge.
                        Int32 x1 = area.Right - DpiHelper.ToDevice(buttonSizeBase);
                        Int32 y3 = area.Bottom - DpiHelper.ToDevice(buttonSizeBase) - space;
                        Point p4 = new Point(x1, y3);
                        point = p4;
                    }
                    break;
            }
            return point;
        }

        /// <summary>
        /// 指定したコントロールを表示する
        /// </summary>
        /// <param name="control">コントロール</param>
        public void ShowControl(DockingControl control)
        {
            // Only the visibility flag changes; the control is not selected here, and the panel is
            // notified afterward.
            control.IsShow = true;
            Panel.OnChildChanged();
        }

        /// <summary>
        /// 指定したコントロールを非表示にする
        /// </summary>
        /// <param name="control">コントロール</param>
        public void HideControl(DockingControl control)
        {
            control.IsShow = false;
            // The hide button is hidden at once; if this control was selected, the next
            // SelectedIndex read moves the selection to a visible neighbour.
            for (Int32 index = 0; index < this.Count; index++)
            {
                if (this.controlList[index] == control)
                {
                    if (this.buttonList[index] != null)
                    {
                        this.buttonList[index].Visible = false;
                    }
                    break;
                }
            }
            Panel.OnChildChanged();
        }

        /// <summary>
        /// 非表示ボタン押下処理
        /// </summary>
        /// <param name="object">オブジェクト</param>
        /// <param name="e">イベント</param>
        public void OnClickHide(Object @object, EventArgs e)
        {
            // In hover mode the panel gets hover focus first. Only the selected tab's hide button
            // is ever made visible, so the click is applied to the tab SelectedIndex reports.
            if (Panel.IsHoverMode)
            {
                //ホバーフォーカス
                Panel.HoverFocus();
            }
            Int32 index = SelectedIndex;
            //タブの表示状態を無効に
            this.controlList[index].IsShow = false;
            //ボタンの非表示
            this.buttonList[index].Visible = false;
            // When nothing in the whole split is shown and the panel is in hover mode, the panel
            // itself is hidden along with its hover state.
            if (!Panel.Split.IsShow)
            {
                if (Panel.IsHoverMode)
                {
                    //パネルを非表示に
                    Panel.Visible = false;
                    Panel.HoverVisible = false;
                }
            }
            Panel.OnChildChanged();
        }

        /// <summary>
        /// 指定したコントロールに対して表示の有無を設定
        /// </summary>
        /// <param name="control">コントロール</param>
        /// <param name="show">表示の有無</param>
        /// <param name="hoverOpen">ホバーモードで開くかどうか</param>
        public void OnShowSelected(DockingControl control, Boolean show, Boolean hoverOpen)
        {
            for (Int32 index = 0; index < this.Count; index++)
            {
                if (this.controlList[index] == control)
                {
                    if (show)
                    {
                        // Showing marks the control selected and shown, and the SelectedIndex
                        // setter then clears every other tab's selection and hide button.
                        this.controlList[index].IsSelected = true;
                        this.controlList[index].IsShow = true;
                        SelectedIndex = index;
                    }
                    else
                    {
                        //ホバーモードかどうか
                        if (!Panel.IsHoverMode)
                        {
                            // Outside hover mode hiding deselects and hides the control and its
                            // button; in hover mode the control keeps its state and only the panel
                            // call below acts.
                            this.controlList[index].IsSelected = false;
                            this.controlList[index].IsShow = false;
                            if (this.buttonList[index] != null)
                            {
                                this.buttonList[index].Visible = false;
                            }
                        }
                    }
                    break;
                }
            }
            // The panel is notified even when the control is not held by this tab.
            Panel.OnShowSelected(show, hoverOpen);
        }

        /// <summary>
        /// オフセット「－」押下処理
        /// </summary>
        /// <param name="object">オブジェクト</param>
        /// <param name="e">イベント</param>
        public void OnClickOffsetMinus(Object @object, EventArgs e)
        {
            //オフセット値による描画の関係上
            this.showOffsetIndex--;
            // The index is clamped at 0 and the panel is invalidated so the next paint applies the
            // new scroll position.
            if (this.showOffsetIndex < 0)
            {
                this.showOffsetIndex = 0;
            }
            this.Panel.InvalidatePanel();
        }

        /// <summary>
        /// オフセット「＋」押下処理
        /// </summary>
        /// <param name="object">オブジェクト</param>
        /// <param name="e">イベント</param>
        public void OnClickOffsetPlus(Object @object, EventArgs e)
        {
            //オフセット値による描画の関係上
            this.showOffsetIndex++;
            Int32 show = this.ShowCount - 1;
            // The index is clamped to ShowCount - 1 so at least one visible tab remains past the
            // scroll point. Example: with four visible tabs, clicking at index 3 keeps it at 3.
            if (this.showOffsetIndex >= show)
            {
                this.showOffsetIndex = this.ShowCount - 1;
            }
            this.Panel.InvalidatePanel();
        }
    }
}
