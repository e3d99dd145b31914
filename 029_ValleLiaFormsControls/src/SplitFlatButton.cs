/*
 * Paints a Label as a two-part split button: a main button area and a drop-down area, split side
 * by side or one above the other, and each part has its own hot, pressed and disabled look. Mouse
 * moves set hotIndex to the part under the pointer, and a left press copies it into
 * mouseDownIndex. A release over that same part raises ButtonClick or DropDownButtonClick; the
 * drop-down click also opens a context menu built from the items added with AddDropDownItem.
 * OnPaint turns the two indices, Checked and the enabled flags into one ButtonState per part, and
 * the two GetBounds overloads compute the split, image, text and arrow rectangles the Draw methods
 * paint into. Most property setters just store a value and call Invalidate, so the whole layout is
 * worked out again on every paint.
 */
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms.Controls {

    /// <summary>
    /// Implements IHelpTopic through HelpTopic and GetHelpTopic. AutoSize is forced to false, so
    /// the size always comes from Size, and from DefaultSize (80x22) when no size is set.
    /// </summary>
    [Designer(typeof(SplitFlatButtonDesigner))]
    [DefaultProperty("Name")]
    [DefaultEvent("ButtonClick")]
    public class SplitFlatButton : Label, IHelpTopic {



        /// <summary>
        /// One drop-down menu entry. OnDropDownButtonClick turns it into a ToolStripMenuItem with
        /// Click attached, or into a separator when Text is exactly "Separator", the marker that
        /// AddDropDownSeparator stores.
        /// </summary>
        public class DropDownItem {
            public string Text;
            /// <summary>
            /// Looked up in Application.SmallImages only when it is not null or empty.
            /// </summary>
            public string ImageKey;
            public EventHandler Click;
        }

        /// <summary>
        /// Drawing state of one part. A part gets LowHot when the other part is hot or pressed.
        /// DrawBorder paints LowHot with a Normal push-button border, so in flat style it shows an
        /// outline where Normal shows none. Inside this class the name hides
        /// System.Windows.Forms.ButtonState.
        /// </summary>
        public enum ButtonState { Normal, Hot, LowHot,Pressed ,Disabled}

        /// <summary>
        /// Right, MiddleCenter and center share the values of Far and Center, so the switches in
        /// DrawText treat them the same. Near has no case of its own there, which gives left
        /// alignment horizontally and top alignment vertically.
        /// </summary>
        public enum TextAlignment { Auto, Near, Center, Far, Right = Far, MiddleCenter = Center,
 center = Center,
 }

        PushButtonState buttonState = PushButtonState.Normal;

        string helpTopic;
        string buttonText = "";
        string buttonImageKey = "";
        bool flatStyle=true;
        bool showText=true;
        bool showImage;
        bool largeImage;
        bool vertical;
        bool splitVertical;
        bool textInDropDown;

        TextAlignment textHorizontalAlignment = TextAlignment.Auto;

        TextAlignment textVerticalAlignment = TextAlignment.Auto;

        bool overlapText;
        /// <summary>
        /// While the control and ButtonEnabled are true, this makes the main part paint as Pressed
        /// whatever the mouse does.
        /// </summary>
        bool @checked = false;
        bool checkOnClick = false;
        bool buttonEnabled = true;
        bool dropDownButtonEnabled = true;
        /// <summary>
        /// Part under the pointer: 0 none, 1 main part (the first rectangle of the three-out
        /// GetBounds), 2 drop-down part (the second). SetHotIndex sets it, and mouse leave and
        /// mouse up clear it.
        /// </summary>
        int hotIndex;
        /// <summary>
        /// Part where the left button went down, using the same codes as hotIndex. A click fires on
        /// release only if hotIndex still matches it.
        /// </summary>
        int mouseDownIndex;

        /// <summary>
        /// Kept as float so ScaleControl can multiply them again and again without rounding at each
        /// step; the int properties round when read. A value of 0 or less means GetBounds uses
        /// SystemInformation.VerticalScrollBarWidth instead.
        /// </summary>
        float verticalSplitSize = 0;
        float horizontalSplitSize = 0;

        /// <summary>
        /// Stays null until the first AddDropDownItem and goes back to null after ClearDropDown; a
        /// null or empty list means no menu is shown.
        /// </summary>
        List<DropDownItem> dropDownItems;

        /// <summary>
        /// Both events start with an empty delegate, so OnButtonClick and OnDropDownButtonClick
        /// call them without a null check.
        /// </summary>
        [Category("1.アクション"), Description("ボタンクリック")]
        public event EventHandler ButtonClick = delegate { };

        [Category("1.アクション"), Description("ドロップダウンボタンクリック")]
        public event EventHandler DropDownButtonClick = delegate { };


        public SplitFlatButton() : base() {
        }
        #region property

        /// <summary>
        /// This and the layout properties below only add designer attributes and pass straight
        /// through to the base member.
        /// </summary>
        [Browsable(true)]
        [Category("0.名前"), Description("コントロールの名前を取得または設定します。")]
        public new string Name {
            get {
                return base.Name;
            }
            set {
               base.Name = value;
            }
        }
        [Browsable(true)]
        [Category("1.配置"), Description("コントロール間の空白を取得または設定します。")]
        [Localizable(true)]
        public new Padding Margin {
            get {
                return base.Margin;
            }
            set {
                base.Margin = value;
            }
        }

        [Browsable(true)]
        [Category("1.配置"), Description("コンテナーの左上隅に対する相対座標として、コントロールの左上隅の座標を取得または設定します。")]
        [Localizable(true)]
        public new Point Location {
            get {
                return base.Location;
            }
            set {
                base.Location = value;
            }
        }

        [Browsable(true)]
        [Category("1.配置"), Description("コントロールの高さと幅を取得または設定します。")]
        [Localizable(true)]
        public new Size Size {
            get {
                return base.Size;
            }
            set {
                base.Size = value;
            }
        }
        [Browsable(true)]
        [Category("1.配置"), Description("コントロールがバインドされるコンテナーの端を取得または設定し、親のサイズ変更時に、コントロールのサイズがどのように変化するかを決定します。")]
        public override AnchorStyles Anchor {
            get {
                return base.Anchor;
            }
            set {
               base.Anchor = value;
            }
        }

        [Browsable(true)]
        [Category("1.配置"), Description("コントロールの境界のうち、親コントロールにドッキングする境界を取得または設定します。また、コントロールのサイズが親コントロール内でどのように変化するかを決定します。")]
        public override DockStyle Dock {
            get {
               return base.Dock;
            }
            set {
               base.Dock = value;
            }
        }

        /// <summary>
        /// Turns off only the main part: it paints as Disabled and a mouse release over it raises
        /// no ButtonClick, while the drop-down part keeps working.
        /// </summary>
        [Browsable(true)]
        [Category("2.スタイル"), Description("ボタンのみ有効・無効"), DefaultValue(true)]
        public bool ButtonEnabled {
            get {
                return buttonEnabled;
            }
            set {
                buttonEnabled = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Turns off only the drop-down part: its state and arrow become Disabled and
        /// OnDropDownButtonClick is not called from the mouse.
        /// </summary>
        [Browsable(true)]
        [Category("2.スタイル"), Description("ドロップダウンボタンのみ有効・無効"), DefaultValue(true)]
        public bool DropDownButtonEnabled {
            get {
                return dropDownButtonEnabled;
            }
            set {
                dropDownButtonEnabled = value;
                Invalidate();
            }
        }
        /// <summary>
        /// When true, parts in the Normal or Disabled state draw no border at all, only the
        /// background fill. When false, they get a Normal or Disabled push-button border.
        /// </summary>
        [Browsable(true)]
        [Category("2.スタイル"), Description("フラットスタイル"), DefaultValue(true)]
        public bool FlatStyle {
            get {
                return flatStyle;
            }
            set {
                flatStyle = value;
                Invalidate();
            }
        }
        /// <summary>
        /// False makes both parts Disabled in OnPaint, stops clicks in OnMouseUp, and blocks
        /// ProcessMnemonic.
        /// </summary>
        [Browsable(true)]
        [Category("2.スタイル"), Description("コントロールがユーザーとの対話に応答できるかどうかを示す値を取得または設定します。")]
        public new bool Enabled {
            get {
                return base.Enabled;
            }
            set {
                base.Enabled=value;
            }
        }

        [Browsable(true)]
        [Category("2.スタイル"), Description("コントロールとそのすべての子コントロールが表示されているかどうかを示す値を取得または設定します。")]
        public new bool Visible {
            get {
                return base.Visible;
            }
            set {
                base.Visible = value;
            }
        }

        /// <summary>
        /// This is the text OnPaint draws and GetTextOverLength measures; the inherited Text is not
        /// drawn by OnPaint.
        /// </summary>
        [Browsable(true)]
        [Category("3.テキスト"), Description("ボタンのテキスト"), DefaultValue("")]
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor)), Localizable(true)]
        public string ButtonText {
            get {
                return buttonText;
            }
            set {
                buttonText = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Auto means left alignment, or centered when Vertical is true; Center centers and Far
        /// aligns right.
        /// </summary>
        [Browsable(true)]
        [Category("3.テキスト"), Description("テキストの水平位置"), DefaultValue(TextAlignment.Auto)]
        public TextAlignment TextHorizontalAlignment {
            get {
                return textHorizontalAlignment;
            }
            set {
                textHorizontalAlignment = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Auto and Center center the text vertically, Far puts it at the bottom, and Near leaves
        /// it at the top.
        /// </summary>
        [Browsable(true)]
        [Category("3.テキスト"), Description("テキストの垂直位置"), DefaultValue(TextAlignment.Auto)]
        public TextAlignment TextVerticalAlignment {
            get {
                return textVerticalAlignment;
            }
            set {
                textVerticalAlignment = value;
                Invalidate();
            }
        }


        /// <summary>
        /// When true, GetBounds does not shrink the text rectangle to leave room for the image or
        /// for the arrow, so they can overlap.
        /// </summary>
        [Browsable(true)]
        [Category("3.テキスト"), Description("テキストをイメージと重ねる")]
        [DefaultValue(false)]
        public bool OverlapText {
            get {
                return overlapText;
            }
            set {
                overlapText = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Also changes the layout: when false, GetBounds centers the image in the main part
        /// instead of placing it beside or above the text.
        /// </summary>
        [Browsable(true)]
        [Category("3.テキスト"), Description("イメージの表示非表示"), DefaultValue(true)]
        public bool ShowText {
            get {
                return showText;
            }
            set {
                showText = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Used only when the inherited Image is null; GetButtonImage resolves it through
        /// Application's large or small image collection.
        /// </summary>
        [Browsable(true)]
        [Category("4.アイコン"), Description("ボタンのイメージキー"), DefaultValue("")]
        public string ButtonImageKey {
            get {
                return buttonImageKey;
            }
            set {
                buttonImageKey = value;
                Invalidate();
            }
        }


        /// <summary>
        /// Picks the large or small image collection in GetButtonImage, and sets the fallback image
        /// size in GetBounds to 32 or 16 device pixels.
        /// </summary>
        [Browsable(true)]
        [Category("4.アイコン"), Description("32X32・16X16"), DefaultValue(false)]
        public bool LargeImage {
            get {
                return largeImage;
            }
            set {
                largeImage = value;
                Invalidate();
            }
        }
        /// <summary>
        /// When true, the image sits above the text instead of to its left, Auto text is centered,
        /// and in TextInDropDown mode the arrow moves to the bottom of the drop-down part.
        /// </summary>
        [Browsable(true)]
        [Category("4.アイコン"), Description("テキストとイメージの位置"), DefaultValue(false)]
        public bool Vertical {
            get {
                return vertical;
            }
            set {
                vertical = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Controls only whether the image is drawn and whether the text makes room for it;
        /// GetBounds still computes the image rectangle when this is false.
        /// </summary>
        [Browsable(true)]
        [Category("4.アイコン"), Description("イメージの表示非表示"), DefaultValue(false)]
        public bool ShowImage {
            get {
                return showImage;
            }
            set {
                showImage = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Setting this directly repaints the control but raises no event.
        /// </summary>
        [Browsable(true)]
        [Category("5.チェック"), Description("チェック"), DefaultValue(false)]
        public bool Checked {
            get {
                return @checked;
            }
            set {
                @checked = value;
                Invalidate();
            }
        }
        /// <summary>
        /// No Invalidate here because the flag has no visible effect until the next OnButtonClick
        /// toggles Checked.
        /// </summary>
        [Browsable(true)]
        [Category("5.チェック"), Description("クリックされたときに、自動的に押された状態および押されていない状態で表示するかどうかを示す値を取得または設定します。"), DefaultValue(false)]
        public bool CheckOnClick {
            get {
                return checkOnClick;
            }
            set {
                checkOnClick = value;
            }
        }

        /// <summary>
        /// Width of the drop-down part when SplitVertical is false. The getter rounds the stored
        /// float, so 17 scaled by 1.5 is stored as 25.5 and read as 26.
        /// </summary>
        [Browsable(true)]
        [Category("6.ドロップダウン"), Description("横型時の分割サイズ")]
        [Localizable(true)]
        [DefaultValue(0)]
        public int HorizontalSplitSize {
            get {
                return (int)System.Math.Round(horizontalSplitSize);
            }
            set {
                horizontalSplitSize = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Height of the drop-down part when SplitVertical is true, read and rounded the same way
        /// as HorizontalSplitSize.
        /// </summary>
        [Browsable(true)]
        [Category("6.ドロップダウン"), Description("縦型時の分割サイズ")]
        [Localizable(true)]
        [DefaultValue(0)]
        public int VerticalSplitSize {
            get {
                return (int)System.Math.Round(verticalSplitSize);
            }
            set {
                verticalSplitSize = value;
                Invalidate();
            }
        }

        /// <summary>
        /// True puts the drop-down part below the main part; false puts it to the right.
        /// </summary>
        [Browsable(true)]
        [Category("6.ドロップダウン"), Description("縦型・横型")]
        [DefaultValue(false)]
        public bool SplitVertical {
            get {
                return splitVertical;
            }
            set {
                splitVertical = value;
                Invalidate();
            }
        }

        /// <summary>
        /// When true, the text is laid out inside the drop-down part next to the arrow, and the
        /// image is centered alone in the main part.
        /// </summary>
        [Browsable(true)]
        [Category("6.ドロップダウン"), Description("テキストをドロップボタン")]
        [DefaultValue(false)]
        public bool TextInDropDown {
            get {
                return textInDropDown;
            }
            set {
                textInDropDown = value;
                Invalidate();
            }
        }

        [Browsable(true),
         Category("8.ヘルプ"),
         Description("ヘルプのトピック"),
         DefaultValue("")]
        public string HelpTopic {
            get {
                return helpTopic;
            }
            set {
                helpTopic = value;
            }
        }

        #endregion

        public virtual string GetHelpTopic() {
            return helpTopic;
        }

        public virtual string GetButtonText() {
            return buttonText;
        }

        /// <summary>
        /// The inherited Image wins. Otherwise ButtonImageKey is looked up in the large or small
        /// collection, or, when that collection is null, an image is created with Application's
        /// designer helper. The result is null when Image is null and the key is empty.
        /// </summary>
        public virtual Image GetButtonImage() {
            Image image = Image;
            if (image == null && !string.IsNullOrEmpty(buttonImageKey)) {

                if (LargeImage) {
                    if (Application.LargeImages != null) {
                        image = Application.LargeImages[buttonImageKey];
                    } else {
                        image = Application.CreateLargeImageForDesigner(buttonImageKey);
                    }
                } else {
                    if (Application.SmallImages != null) {
                        image = Application.SmallImages[buttonImageKey];
                    } else {
                        image = Application.CreateSmallImageForDesigner(buttonImageKey);
                    }
                }


            }
            return image;
        }


        /// <summary>
        /// True while the pointer is over the drop-down part.
        /// </summary>
        public bool IsHotDropDownButton() {
            return hotIndex == 2;
        }
        protected override Padding DefaultMargin => new Padding(0);
        protected override Padding DefaultPadding => new Padding(4);

        /// <summary>
        /// Without AutoSize, a newly created control is 80x22 unless Size is set.
        /// </summary>
        protected override Size DefaultSize => new Size(80, 22);


        [Browsable(true)]
        [Category("9.その他"), Description("ユーザーがコントロールにドラッグしたデータを、そのコントロールが受け入れることができるかどうかを示す値を取得または設定します。")]
        [Localizable(true)]
        public override bool AllowDrop {
            get {
                return base.AllowDrop;
            }
            set {
                base.AllowDrop = value;
            }
        }

        [Browsable(true)]
        [Category("9.その他"), Description("コントロールの上限のサイズを取得または設定します。")]
        [Localizable(true)]
        public override Size MaximumSize {
            get {
                return base.MaximumSize;
            }
            set {
                base.MaximumSize = value;
            }
        }
        [Browsable(true)]
        [Category("9.その他"), Description("コントロールの指定できる下限のサイズを取得または設定します。")]
        [Localizable(true)]
        public override Size MinimumSize {
            get {
                return base.MinimumSize;
            }
            set {
                base.MinimumSize = value;
            }
        }

        /// <summary>
        /// Always reports false and ignores assignments, so the control never sizes itself to its
        /// content.
        /// </summary>
        public override bool AutoSize {
            get {
                return false;
            }
            set {
            }
        }

        /// <summary>
        /// Items are kept in the order they are added. The list is created on first use, and the
        /// handler is attached when the menu is built, not here.
        /// </summary>
        public void AddDropDownItem(string text, string imageKey,EventHandler clickEventHandler) {
            if (dropDownItems==null) {
                dropDownItems = new List<DropDownItem>();
            }
            DropDownItem item = new DropDownItem();
            item.Text = text;
            item.ImageKey = imageKey;
            item.Click = clickEventHandler;
            dropDownItems.Add(item);
        }

        /// <summary>
        /// Stores the "Separator" text marker with no image and no handler, which
        /// OnDropDownButtonClick turns into a ToolStripSeparator.
        /// </summary>
        public void AddDropDownSeparator() {
            AddDropDownItem("Separator", "", null);
        }

        /// <summary>
        /// Drops every item, so the next drop-down click shows no menu until items are added again.
        /// </summary>
        public void ClearDropDown() {
            dropDownItems = null;
        }

        /// <summary>
        /// Returns the split rectangle of the drop-down part from the client area, without the
        /// overlap GetBounds and DrawBorder add to the main part.
        /// </summary>
        public virtual Rectangle GetDropDownButtonRectangle() {
            Rectangle bounds = ClientRectangle;
            GetBounds(bounds, out var bounds1, out var bounds2);
            return bounds2;
        }


        /// <summary>
        /// Matches the mnemonic against the inherited Text and, on a match, goes through
        /// OnButtonClick, so CheckOnClick toggling also applies to keyboard access.
        /// </summary>
        protected override bool ProcessMnemonic(char charCode) {
            if (UseMnemonic && Enabled) {
                if (TopLevelControl != null && IsMnemonic(charCode, Text)) {
                    OnButtonClick(EventArgs.Empty);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// テキストを表示する位置を取得します。
        /// </summary>
        /// <returns>テキストを表示する位置</returns>
        public Rectangle GetTextBounds() {
            // Uses the same layout as OnPaint, so this is the rectangle before DrawText widens it
            // by its small text offset.
            Rectangle bounds = ClientRectangle;
            GetBounds(bounds, out var imageBounds, out var textBounds, out var arrowBounds);
            return textBounds;
        }
        /// <summary>
        /// テキストがはみ出している部分の幅を取得します。
        /// </summary>
        /// <returns>テキストがはみ出している部分の幅</returns>
        public int GetTextOverLength() {
            // Measures ButtonText as one unconstrained line and returns how far it sticks out. For
            // example, text measuring 100 pixels in a 60-pixel text rectangle gives 40; text that
            // fits gives 0.
            Rectangle rect = GetTextBounds();
            TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
            // Without mnemonics, NoPrefix makes an ampersand count as a visible character, as it
            // does when drawn.
            flags = UseMnemonic ? flags : (TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
            Size proposedSize = new Size(int.MaxValue, int.MaxValue);
            Size size = TextRenderer.MeasureText(GetButtonText(), Font, proposedSize, flags);
            int drawWidth = size.Width;
            if (drawWidth <= rect.Width) {
                return 0;
            }
            int result = drawWidth - rect.Width;
            return result;
        }

        /// <summary>
        /// The split sizes are rescaled only when all bounds are scaled, and both are multiplied by
        /// factor.Height before the base class scales the control itself.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified) {
            if (specified == BoundsSpecified.All) {
                verticalSplitSize *= (float)factor.Height;
                horizontalSplitSize *=  (float)factor.Height;
            }
            base.ScaleControl(factor, specified);
        }
        

        /// <summary>
        /// 自身のクリックイベントを発生させます。
        /// </summary>
        /// <param name="e">イベントのデータを格納している EventArgs。</param>
        protected virtual void OnButtonClick(EventArgs e) {
            // Checked is toggled and repainted at once with Refresh, before ButtonClick is raised,
            // so handlers already see the new value.
            if (checkOnClick) {
                @checked = !@checked;
                Refresh();
            }
            ButtonClick(this, e);
        }

        /// <summary>
        /// 自身のドロップダウンボタンのクリックイベントを発生させます。
        /// </summary>
        /// <param name="e">イベントのデータを格納している EventArgs。</param>
        protected virtual void OnDropDownButtonClick(EventArgs e) {
            // Raised before the menu is built, so a handler can still add or clear items and the
            // change shows up in this same menu.
            DropDownButtonClick(this, e);
            ContextMenuStrip contextMenu;
            if (dropDownItems != null && dropDownItems.Count>0) {
                // A new ContextMenuStrip is built on every click from the current items.
                contextMenu = new ContextMenuStrip();
                foreach (var item in dropDownItems) {
                    // Any item whose text is exactly "Separator" becomes a separator, not only the
                    // ones added by AddDropDownSeparator.
                    if (item.Text == "Separator") {
                        contextMenu.Items.Add(new ToolStripSeparator());
                    } else {
                        ToolStripMenuItem menuItem = new ToolStripMenuItem();
                        menuItem.Text = item.Text;
                        if (!string.IsNullOrEmpty(item.ImageKey)) {
                            menuItem.Image = Application.SmallImages[item.ImageKey];
                        }
                        menuItem.Click += item.Click;
                        contextMenu.Items.Add(menuItem);
                    }
                }
                Rectangle bounds = ClientRectangle;
                Rectangle r = ClientRectangle;
                // The menu is anchored at the lower-left corner of the client area, so it opens
                // just below the whole control.
                Point point =new Point( r.Left, bounds.Bottom);
                Application.ContextMenu.Show(contextMenu, this, point);
            }
        }

        /// <summary>
        /// Works out a state for each part, fills the background, draws both borders, then draws
        /// the arrow, the image and the text in that order, so content lies on top of borders.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            ButtonState buttonState, dropDownButtonState;
            Rectangle bounds = ClientRectangle;
            Graphics graphics = e.Graphics;
            Color backColor = BackColor;
            ControlPaint.FillRectangle(graphics, bounds, backColor);

            // Main part state: Checked forces Pressed. Otherwise, hovering the main part gives
            // Pressed when it was also pressed, LowHot when the press began on the drop-down, and
            // Hot when nothing is pressed. Hovering the drop-down makes the main part LowHot;
            // hovering nothing makes it Normal.
            if (Enabled && buttonEnabled) {
                if (@checked) {
                    buttonState = ButtonState.Pressed;
                } else {
                    switch (hotIndex) {
                    case 1:
                        switch (mouseDownIndex) {
                        case 1:
                            buttonState = ButtonState.Pressed;
                            break;
                        default:
                            buttonState = (mouseDownIndex == 2 ? ButtonState.LowHot : ButtonState.Hot);
                            break;
                        }
                        break;
                    default:
                        buttonState = (hotIndex == 2 ? ButtonState.LowHot : ButtonState.Normal);
                        break;
                    }
                }
            } else {
                buttonState = ButtonState.Disabled;
            }

            // Mirrors the main part without the Checked rule. For example, hotIndex 2 with
            // mouseDownIndex 0 gives a Hot drop-down and a LowHot main part.
            if (Enabled && dropDownButtonEnabled) {
                switch (hotIndex) {
                case 2:
                    switch (mouseDownIndex) {
                    case 2:
                        dropDownButtonState = ButtonState.Pressed;
                        break;
                    default:
                        dropDownButtonState = (mouseDownIndex == 1 ? ButtonState.LowHot : ButtonState.Hot);
                        break;
                    }
                    break;
                default:
                    dropDownButtonState = (hotIndex == 1 ? ButtonState.LowHot : ButtonState.Normal);
                    break;
                }
            } else {
                dropDownButtonState = ButtonState.Disabled;
            }
            DrawBorder(graphics, bounds, buttonState, dropDownButtonState);

            // The layout is recomputed on each paint, so changes to size, split or flags take
            // effect without any other call.
            GetBounds(bounds, out var imageBounds, out var textBounds, out var arrowBounds);
            DrawDropDown(graphics, arrowBounds, dropDownButtonState);
            if (showImage) {
                DrawImage(graphics, imageBounds, buttonState);
            }
            if (showText) {
                DrawText(graphics, textBounds, buttonState);
            }
        }

        /// <summary>
        /// Every move calls SetHotIndex, which also restores the hot part after OnMouseUp has
        /// cleared it.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            Point location = e.Location;
            SetHotIndex(location);
        }

        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);
            // Repaints only when something was set, and cancels any press in progress, so
            // releasing outside the control clicks nothing.
            if (hotIndex != 0 || mouseDownIndex != 0) {
                mouseDownIndex = 0;
                hotIndex = 0;
                Refresh();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);
            // A press over neither part (hotIndex 0) is not recorded, so its release does nothing.
            if (e.Button == MouseButtons.Left) {
                var index = hotIndex;
                if (index != 0) {
                    mouseDownIndex = index;
                    Refresh();
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left) {
                // The indices are copied into locals because both fields are reset before the
                // click decision is made.
                var mouseDownIndex = this.mouseDownIndex;
                if (mouseDownIndex != 0) {
                    var downIndex = mouseDownIndex;
                    var hotIndex = this.hotIndex;
                    // Both indices are cleared and the control repainted before any click is
                    // raised, so the released look is already on screen when handlers run.
                    this.mouseDownIndex = 0;
                    this.hotIndex = 0;
                    Refresh();
                    // A click needs the press and release over the same part, the control enabled,
                    // and that part's own enabled flag.
                    if (hotIndex == downIndex &&Enabled) {
                        if (hotIndex == 1) {
                            if (this.buttonEnabled) {
                                OnButtonClick(EventArgs.Empty);
                            }
                        } else if (hotIndex == 2) {
                            if (dropDownButtonEnabled) {
                                OnDropDownButtonClick(EventArgs.Empty);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a point to 0, 1 or 2 by testing the main rectangle first and then the drop-down
        /// rectangle.
        /// </summary>
        void SetHotIndex(Point location) {
            var newHotIndex = 0;
            Rectangle bounds = ClientRectangle;
            // The first out value is the main part and the second the drop-down part, despite the
            // local names.
            GetBounds(bounds, out Rectangle dropDownPushButtonBounds, out Rectangle arrowBounds);
            if (dropDownPushButtonBounds.Contains(location)) {
                newHotIndex = 1;
            } else if (arrowBounds.Contains(location)) {
                newHotIndex = 2;
            }

            // Repaints only when the hot part actually changes, not on every mouse move.
            if (hotIndex != newHotIndex) {
                hotIndex = newHotIndex;
                Refresh();
            }
        }

        /// <summary>
        /// Draws the border for one part. Hot, Pressed and LowHot always get a push-button border,
        /// with LowHot drawn as Normal. Normal and Disabled get a border only when FlatStyle is
        /// off.
        /// </summary>
        void DrawBorder(Graphics graphics, Rectangle bounds, ButtonState state) {
            if (state == ButtonState.LowHot) {
                ControlPaint.DrawButton(graphics, bounds, PushButtonState.Normal);
            } else if (state == ButtonState.Hot) {
                ControlPaint.DrawButton(graphics, bounds, PushButtonState.Hot);
            } else if (state == ButtonState.Pressed) {
                ControlPaint.DrawButton(graphics, bounds, PushButtonState.Pressed);
            } else if(!flatStyle){
                if (state == ButtonState.Disabled) {
                    ControlPaint.DrawButton(graphics, bounds, PushButtonState.Disabled);
                } else {
                    ControlPaint.DrawButton(graphics, bounds, PushButtonState.Normal);
                }
            }
        }

        /// <summary>
        /// The main rectangle is grown toward the drop-down by twice the one-pixel border plus one,
        /// so the two borders overlap and no gap shows between the parts. borderPadding is not used
        /// here.
        /// </summary>
        void DrawBorder(Graphics graphics, Rectangle bounds, ButtonState state1, ButtonState state2) {
            int borderWidth = Application.DpiHelper.ToDevice(1);
            int borderPadding = Application.DpiHelper.ToDevice(3);
            GetBounds(bounds, out Rectangle bounds1, out Rectangle bounds2);
            if (splitVertical) {
                bounds1.Height += borderWidth * 2 +1;
            } else {
                bounds1.Width += borderWidth * 2 + 1;
            }
            // The hot or pressed part is drawn last so its border lies on top of the shared edge.
            // When the main part is Hot or Pressed the drop-down goes first; otherwise the main
            // part goes first.
            switch (state1) {
            case ButtonState.Hot:
            case ButtonState.Pressed:
                DrawBorder(graphics, bounds2, state2);
                DrawBorder(graphics, bounds1, state1);
                break;
            default:
                DrawBorder(graphics, bounds1, state1);
                DrawBorder(graphics, bounds2, state2);
                break;
            }
        }

        /// <summary>
        /// Draws at the image's own size from the rectangle's top-left corner, without scaling. A
        /// disabled part uses ControlPaint.DrawImageDisabled against BackColor.
        /// </summary>
        void DrawImage(Graphics graphics, Rectangle bounds, ButtonState state) {
            Image image = GetButtonImage();
            if (image != null) {
                if (state == ButtonState.Disabled) {
                    Color backColor = BackColor;
                    System.Windows.Forms.ControlPaint.DrawImageDisabled(graphics, image, bounds.X, bounds.Y, backColor);
                } else {
                    graphics.DrawImage(image, bounds.X, bounds.Y, image.Width, image.Height);
                }
            }
        }

        void DrawText(Graphics graphics, Rectangle bounds, ButtonState state) {
            Color foreColor ;
            if (state == ButtonState.Disabled) {
                foreColor = SystemColors.GrayText;
            } else {
                foreColor = ForeColor;
            }
            // Start with left alignment plus ellipsis and word breaking; the switch below replaces
            // these flags only for centered or right text.
            TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;
            switch (textHorizontalAlignment) {
            case TextAlignment.Auto:
                if (vertical) {
                    flags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;
                }
                break;
            case TextAlignment.Center:
                flags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;
                break;
            case TextAlignment.Far:
                flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.Right | TextFormatFlags.WordBreak;
                break;
            default:
                break;
            }

            // No vertical flag is added for Near, which leaves the text at the top.
            switch (textVerticalAlignment) {
            case TextAlignment.Auto:
                flags |= TextFormatFlags.VerticalCenter;
                break;
            case TextAlignment.Center:
                flags |= TextFormatFlags.VerticalCenter;
                break;
            case TextAlignment.Far:
                flags |= TextFormatFlags.Bottom;
                break;
            }

            if (!UseMnemonic) {
                flags = flags | TextFormatFlags.NoPrefix;
            }
            // Gives the text extra room of offset o on the side away from its anchor. Left text
            // keeps X and grows by o; centered text spans X minus o to the right edge plus o, so
            // its center stays put; right text keeps its right edge and grows o to the left.
            int textOffset = Application.DpiHelper.ToDevice(2);
            bounds.Width += textOffset;
            if (flags.HasFlag( TextFormatFlags.HorizontalCenter) ) {
                bounds.Width += textOffset;
            }
            if (flags.HasFlag(TextFormatFlags.HorizontalCenter) || flags.HasFlag(TextFormatFlags.Right)) {
                bounds.X -= textOffset;
            }
            TextRenderer.DrawText(graphics, GetButtonText(), Font, bounds, foreColor, flags);
        }

        /// <summary>
        /// Builds the image, text and arrow rectangles from the client area. It starts from the
        /// split, grows the main part by the same overlap DrawBorder uses, then places items by
        /// TextInDropDown, ShowText, Vertical and OverlapText. Image size is the inherited Image's
        /// size, or a square of 32 or 16 device pixels.
        /// </summary>
        void GetBounds(Rectangle bounds, out Rectangle imageBounds, out Rectangle textBounds, out Rectangle arrowBounds) {
            imageBounds = Rectangle.Empty;
            arrowBounds = Rectangle.Empty;
            int borderPadding = Application.DpiHelper.ToDevice(1);
            int padding = Application.DpiHelper.ToDevice(3);
            GetBounds(bounds, out var bounds1, out var bounds2);
            if (splitVertical) {
                bounds1.Height += borderPadding* 2 + 1;
            } else {
                bounds1.Width += borderPadding * 2 + 1;
            }
            // In this mode the image is centered in the main part, while the text and arrow share
            // the drop-down part.
            if (textInDropDown) { 
                if (Image != null) {
                    imageBounds.Width = Image.Width;
                    imageBounds.Height = Image.Height;
                } else {
                    if (largeImage) {
                        imageBounds.Width = Application.DpiHelper.ToDevice(32);
                    } else {
                        imageBounds.Width = Application.DpiHelper.ToDevice(16);
                    }
                    imageBounds.Height = imageBounds.Width;
                }
                int imageOffsetX = (bounds1.Width - imageBounds.Width) / 2;
                imageBounds.X = bounds1.X + imageOffsetX;
                int imageOffsetY = (bounds1.Height - imageBounds.Height) / 2;
                imageBounds.Y = bounds1.Y + imageOffsetY;

                // The arrow box is 11 device pixels square and sits 15 pixels in from the far
                // edge: the bottom when Vertical is true, otherwise the right side.
                arrowBounds.Width = Application.DpiHelper.ToDevice(11);
                arrowBounds.Height = Application.DpiHelper.ToDevice(11);
                if (vertical) {
                    int arrowOffsetX = (bounds2.Width - arrowBounds.Width) / 2;
                    arrowBounds.X = bounds2.X + arrowOffsetX;
                    arrowBounds.Y = bounds2.Bottom - Application.DpiHelper.ToDevice(15);
                } else {
                    arrowBounds.X = bounds2.Right - Application.DpiHelper.ToDevice(15);
                    int arrowOffsetY = (bounds2.Height - arrowBounds.Height) / 2;
                    arrowBounds.Y = bounds2.Y + arrowOffsetY;
                }
                textBounds = bounds2;
                textBounds.X += padding;
                textBounds.Y += padding;
                int borderXY = padding * 2;
                textBounds.Width -= borderXY;
                textBounds.Height -= borderXY;
                // Unless OverlapText is set, the text is cut off where the arrow begins, by height
                // when Vertical is true and by width otherwise.
                if (!overlapText) {
                    if (vertical) {
                        textBounds.Height = arrowBounds.Y - textBounds.Y;
                    } else {
                        textBounds.Width = arrowBounds.X - textBounds.X;
                    }
                }
            } else {
                // Normal mode: the text starts as the main part inset by the padding on every
                // side, and the arrow is centered in the drop-down part.
                textBounds = bounds1;
                textBounds.X += padding;
                textBounds.Y += padding;
                int borderXY = padding * 2;
                textBounds.Width -= borderXY;
                textBounds.Height -= borderXY;
                if (Image != null) {
                    imageBounds.Width = Image.Width;
                    imageBounds.Height = Image.Height; 
                } else {
                    if (largeImage) {
                        imageBounds.Width = Application.DpiHelper.ToDevice(32);
                    } else {
                        imageBounds.Width = Application.DpiHelper.ToDevice(16);
                    }
                    imageBounds.Height = imageBounds.Width;
                    
                }

                // With text shown, the image sits at the top center (Vertical) or at the left,
                // vertically centered, and the text moves past it unless it overlaps.
                if (showText) {
                    if (vertical) {
                        int imageOffsetX = (textBounds.Width - imageBounds.Width) / 2;
                        imageBounds.X = textBounds.X + imageOffsetX;
                        imageBounds.Y = textBounds.Y;
                        if (!overlapText && showImage) {
                            textBounds.Y = imageBounds.Height + textBounds.Y + borderPadding;
                            int height = textBounds.Height - borderPadding;
                            textBounds.Height = height - imageBounds.Height;
                        }
                    } else {
                        imageBounds.X = textBounds.X;
                        int imageOffsetY = (textBounds.Height - imageBounds.Height) / 2;
                        imageBounds.Y = textBounds.Y + imageOffsetY;
                        if (!overlapText && showImage) {
                            // Example where ToDevice(n) is n, in an 80x22 control with a 17-pixel
                            // split: the main part is 63 wide, 66 after overlap. Text starts at
                            // (3,3) size 60x16, and a 16-pixel image at X 3 moves the text to X 20
                            // and width 43.
                            textBounds.X = imageBounds.Width + textBounds.X + borderPadding;
                            int width = textBounds.Width - borderPadding;
                            textBounds.Width = width - imageBounds.Width;
                        }
                    }

                } else {
                    // Without text, the image is centered in the inset main part.
                    int imageOffsetX = (textBounds.Width - imageBounds.Width) / 2;
                    imageBounds.X = textBounds.X + imageOffsetX;
                    int imageOffsetY = (textBounds.Height - imageBounds.Height) / 2;
                    imageBounds.Y = textBounds.Y + imageOffsetY;
                }

                arrowBounds.Width = Application.DpiHelper.ToDevice(11);
                arrowBounds.Height = Application.DpiHelper.ToDevice(11);
                // Adding 1 before halving rounds the offset up. In a 17x22 drop-down part, the
                // 11-pixel arrow gets offsets 3 and 6.
                int arrowOffsetX = ((bounds2.Width + 1) - arrowBounds.Width) / 2;
                arrowBounds.X = bounds2.X + arrowOffsetX;
                int arrowOffsetY = ((bounds2.Height + 1) - arrowBounds.Height) / 2;
                arrowBounds.Y = bounds2.Y + arrowOffsetY;
            }
        }

        /// <summary>
        /// Splits the client area into the main part and the drop-down part. The drop-down takes
        /// the split size from its right side, or from its bottom when SplitVertical is true, and
        /// the main part keeps the rest. For example, 80x22 with a 17-pixel split gives (0,0,63,22)
        /// and (63,0,17,22).
        /// </summary>
        void GetBounds(Rectangle bounds, out Rectangle bounds1, out Rectangle bounds2) {
            bounds1 = bounds;
            bounds2 = bounds;
            if (splitVertical) {
                int splitSize = VerticalSplitSize;
                // A split size of 0 or less falls back to the system vertical scroll bar width,
                // the same fallback in both orientations.
                if (splitSize <= 0) {
                    splitSize = SystemInformation.VerticalScrollBarWidth;
                }
                bounds2.Height = splitSize;
                bounds1.Height -= bounds2.Height;
                bounds2.Y = bounds1.Bottom;
            } else {
                int splitSize = HorizontalSplitSize;
                if (splitSize <= 0) {
                    splitSize = SystemInformation.VerticalScrollBarWidth;
                }
                bounds2.Width = splitSize;
                bounds1.Width -= bounds2.Width;
                bounds2.X = bounds1.Right;
            }
        }

        /// <summary>
        /// The arrow icon is drawn at the top-left corner of the arrow rectangle, in ForeColor, or
        /// in GrayText when the drop-down part is Disabled.
        /// </summary>
        void DrawDropDown(Graphics graphics, Rectangle bounds, ButtonState state) {
            Color foreColor;
            if (state == ButtonState.Disabled) {
                foreColor = SystemColors.GrayText;
            } else {
                foreColor = ForeColor;
            }
            ControlPaint.DrawDropDownIcon(graphics, foreColor, bounds.X, bounds.Y);
        }
    }
}
