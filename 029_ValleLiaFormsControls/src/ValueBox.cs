/*
 * Implements a Windows Forms control that draws an optional title beside a value box and behaves
 * as a plain text box, an editable combo box, a selection-only list combo box or a numeric up-down
 * box, depending on Style. The value is always stored as the text of a hidden, borderless child
 * TextBox. In the editable styles that child is laid over the box and shown while the control has
 * focus, then hidden again on focus loss, after which the box is painted through OnDrawItem. The
 * Value and SelectedIndex setters keep items, index and text in step, raising
 * SelectedIndexChanging (cancellable), then ValueChanged through the child's TextChanged, then
 * SelectedIndexChanged. Mouse, wheel and arrow-key input goes through hover and press flags, a
 * repeat timer and OnNextItem, OnPrevItem, OnUp and OnDown, while drop-down lists, the calculator
 * dialog and tooltips are separate windows created on demand.
 */
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// ValueBox
    /// </summary>
    [DefaultProperty("Name")]
    [Designer(typeof(ValueBoxDesigner))]
    [DefaultEvent("ValueChanged")]
    public class ValueBox : UserControl, IHelpTopic
    {
        /// <summary>
        /// Child editor that holds the value text; it stays hidden and disabled except while the
        /// control has focus in an editable style, and its Enabled state serves throughout as the
        /// "editing now" flag.
        /// </summary>
        private TextBox textBox;
        /// <summary>
        /// Text captured in OnGotFocus when editing begins; TextBox_LostFocus compares against it
        /// to decide whether a deferred ValueChanged is due.
        /// </summary>
        private string textBeforeEditing;
        /// <summary>
        /// When true, keystrokes during editing raise no ValueChanged; it is raised once on focus
        /// loss if the text changed, and explicitly by up/down steps.
        /// </summary>
        private bool disabledValueChangedEventsWhileEditing;
        private string title;
        /// <summary>
        /// A negative value sizes the title from its measured text. A positive value is a fixed
        /// width that includes a 4-unit left inset. Zero, or a negative value with an empty title,
        /// leaves no title area; see GetBounds.
        /// </summary>
        private int titleWidth;
        private bool titleAlwaysEnabled;
        private bool ownerDrawTitle;
        private ValueBoxStyle style;
        private bool boxOnly;
        /// <summary>
        /// Set when a built-in drop-down form is shown and cleared by its Closed handler; exposed
        /// read-only through DroppedDown.
        /// </summary>
        private bool droppedDown;
        /// <summary>
        /// When true, the built-in drop-down list and the built-in next/previous selection are
        /// skipped, leaving both to event handlers.
        /// </summary>
        private bool ownerDropDown;
        private int dropDownWidth;
        private int dropDownMinimumHeight;
        private int dropDownMaximumHeight;
        private ValueBoxItems items;
        /// <summary>
        /// Optional display strings indexed like Items; an entry here takes priority over any text
        /// derived from the item itself.
        /// </summary>
        private string[] displeyTexts;
        private string[] suffixTexts;
        private Image[] images;
        private Color[] colors;
        private string formatString;
        private ValueType valueType;
        private string emptyValueDispleyText;
        private bool emptyValueDispleyGrayText;
        /// <summary>
        /// Index into items, or -1 when the current text matches no item; changed only through the
        /// Value and SelectedIndex setters and reset by Items_Cleared.
        /// </summary>
        private int selectedIndex;
        private int itemHeight;
        private bool ownerDrawItem;
        /// <summary>
        /// Auto-repeat timer for the up-down buttons; started on mouse down over a button and
        /// stopped on mouse up or mouse leave.
        /// </summary>
        private Timer upDownTimer;
        /// <summary>
        /// Ticks counted since the button was pressed while the pointer stayed over the same half;
        /// it decides when auto-repeat starts and whether mouse up still performs a single step.
        /// </summary>
        private int upDownTimerTickCounter;
        private int upDownPitch;
        /// <summary>
        /// Clamping bounds for UpDownBox: the upper bound applies only when minimum &lt; maximum,
        /// the lower bound whenever the two differ, so equal values disable clamping.
        /// </summary>
        private int upDownMinimum;
        private int upDownMaximum;
        private string helpTopic;
        private System.Windows.Forms.ToolTip toolTip;
        private string toolTipText;
        private bool showToolTipWhenOverflow;
        /// <summary>
        /// Hover flags updated by OnMouseMove: pointer over the box, over the drop-down or up-down
        /// button area, and over the upper half of the up-down button.
        /// </summary>
        private bool hotBox;
        private bool hotButton;
        private bool hotUpButton;
        /// <summary>
        /// Press flags set by OnMouseDown and cleared on mouse up or leave; pushUpButton records
        /// which up-down half was pressed, so dragging onto the other half does not count.
        /// </summary>
        private bool pushBox;
        private bool pushButton;
        private bool pushUpButton;

        #region コンストラクタ
        /// <summary>
        /// ValueBoxを初期化します。
        /// </summary>
        public ValueBox()
        {
            // Tracks whether construction finished; the finally block disposes the partly built
            // control if any step throws.
            bool ok = false;
            try
            {
                // TextBoxの初期化
                textBox = new TextBox();
                textBox.Text = string.Empty;
                // The child is borderless because OnPaint draws the box frame itself; it starts
                // disabled and hidden so the box is painted rather than edited until focus
                // arrives.
                textBox.BorderStyle = BorderStyle.None;
                textBox.Enabled = false;
                textBox.Visible = false;
                textBox.ReadOnly = false;
                // Copies the control's own IME mode; ValueType and OnImeModeChanged keep it in
                // step for text values.
                textBox.ImeMode = ImeMode;
                textBox.MaxLength = 32766;
                // These handlers tie the child to the value events, the end-of-edit handling and
                // the control's Click.
                textBox.TextChanged += new EventHandler(TextBox_TextChanged);
                textBox.LostFocus += new EventHandler(TextBox_LostFocus);
                textBox.Click += new EventHandler(TextBox_Click);

                // Repaint on every resize because title and box geometry depend on the client
                // size; double buffering backs the frequent Refresh calls made during mouse
                // handling.
                this.ResizeRedraw = true;
                this.DoubleBuffered = true;
                title = string.Empty;
                // -1 selects automatic title width, measured from the text.
                titleWidth = -1;
                titleAlwaysEnabled = false;
                ownerDrawTitle = false;
                style = ValueBoxStyle.TextBox;
                ownerDropDown = false;
                dropDownWidth = 0;
                dropDownMinimumHeight = 0;
                dropDownMaximumHeight = 300;
                // Clearing the item collection resets selectedIndex through Items_Cleared.
                items = new ValueBoxItems();
                items.Cleared += new EventHandler(Items_Cleared);
                suffixTexts = null;
                displeyTexts = null;
                formatString = string.Empty;
                valueType = ValueType.Text;
                emptyValueDispleyText = string.Empty;
                selectedIndex = -1;
                itemHeight = 16;
                ownerDrawItem = false;

                // UpDownのためのTimerの初期化
                upDownTimer = new Timer();
                // Ticks nominally every 10 ms; UpDownTimer_Tick derives the repeat delay and rate
                // from the tick count.
                upDownTimer.Interval = 10;
                upDownTimer.Tick += new EventHandler(UpDownTimer_Tick);

                upDownPitch = 1;
                upDownMinimum = 0;
                // Minimum and maximum both 0 means no clamping.
                upDownMaximum = 0;

                helpTopic = string.Empty;

                // TextBoxの追加
                Controls.Add(textBox);

                // Builds the cut/copy/paste/delete menu and assigns it to both the child and the
                // control.
                InitializeContextMenu();

                ok = true;
            }
            finally
            {
                // Releases whatever was created if an exception escaped; the exception itself
                // still propagates.
                if (!ok) base.Dispose(true);
            }
        }
        #endregion

        #region デストラクタ
        /// <summary>
        /// ValueBoxのデストラクタです。
        /// </summary>
        private void WhenDispose()
        {
            // Called only from Dispose(true); the shared context menu is disposed once and then
            // unhooked from both the control and the child.
            if (ContextMenuStrip != null) ContextMenuStrip.Dispose();
            ContextMenuStrip = null;
            textBox.ContextMenuStrip = null;

            // The field is read into a local and nulled after disposal, so a later SetToolTipText
            // with non-empty text would create a fresh ToolTip.
            System.Windows.Forms.ToolTip toolTip = this.toolTip;
            if (toolTip != null)
            {
                toolTip.Dispose();
                this.toolTip = null;
            }
        }
        #endregion

        #region コントロールの非表示プロパティ
        /// <summary>
        /// コントロールの名前を取得または設定します。
        /// </summary>
        [Description("コントロールの名前を取得または設定します。")]
        [Category("0.名前")]
        [Browsable(true)]
        public new string Name
        {
            // Forwards to the base member; the new declaration only changes how the designer lists
            // the property, through the attributes above it.
            get { return base.Name; }
            set { base.Name = value; }
        }
        /// <summary>
        /// コントロールがバインドされるコンテナーの端を取得または設定し、
        /// 親のサイズ変更時に、コントロールのサイズがどのように
        /// 変化するかを決定します。
        /// </summary>
        [Description("コントロールがバインドされるコンテナーの端を取得または設定し、親のサイズ変更時に、コントロールのサイズがどのように変化するかを決定します。")]
        [Category("1.配置")]
        [Browsable(true)]
        public override AnchorStyles Anchor
        {
            get { return base.Anchor; }
            set { base.Anchor = value; }
        }
        /// <summary>
        /// コンテナーの左上隅に対する相対座標として、コントロールの左上隅の座標を取得または設定します。
        /// </summary>
        [Browsable(true)]
        [Category("1.配置")]
        [Localizable(true)]
        [Description("コンテナーの左上隅に対する相対座標として、コントロールの左上隅の座標を取得または設定します。")]
        public new Point Location
        {
            get { return base.Location; }
            set { base.Location = value; }
        }
        /// <summary>
        /// コントロールの高さと幅を取得または設定します。
        /// </summary>
        [Localizable(true)]
        [Description("コントロールの高さと幅を取得または設定します。")]
        [Browsable(true)]
        [Category("1.配置")]
        public new Size Size
        {
            get { return base.Size; }
            set { base.Size = value; }
        }
        /// <summary>
        /// Tab キーで、このコントロールにフォーカスを
        /// 移すことができるかどうかを示す値を取得または設定します。
        /// </summary>
        [Browsable(true)]
        [Category("1.配置")]
        [Description("Tab キーで、このコントロールにフォーカスを移すことができるかどうかを示す値を取得または設定します。")]
        [Localizable(true)]
        public new int TabIndex
        {
            get { return base.TabIndex; }
            set { base.TabIndex = value; }
        }
        /// <summary>
        /// Tab キーで、このコントロールにフォーカスを
        /// 移すことができるかどうかを示す値を取得または設定します。
        /// </summary>
        [Browsable(true)]
        [Category("1.配置")]
        [Description("Tab キーで、このコントロールにフォーカスを移すことができるかどうかを示す値を取得または設定します。")]
        [Localizable(true)]
        public new bool TabStop
        {
            get { return base.TabStop; }
            set { base.TabStop = value; }
        }
        /// <summary>
        /// デフォルトのサイズを取得します。
        /// </summary>
        [Browsable(false)]
        protected override Size DefaultSize
        {
            get
            {
                // Initial size of a newly placed control: 120 by 22.
                Size size = new Size(120, 22);
                // The GC.KeepAlive(this) calls throughout keep the control reachable up to that
                // point and do not affect any returned value.
                GC.KeepAlive(this);
                return size;
            }
        }
        /// <summary>
        /// デフォルトのマージンを取得します。
        /// </summary>
        [Browsable(false)]
        protected override Padding DefaultMargin
        {
            get { return Padding.Empty; }
        }
        /// <summary>
        /// デフォルトのパディングを取得します。
        /// </summary>
        [Browsable(false)]
        protected override Padding DefaultPadding
        {
            get { return Padding.Empty; }
        }
        #endregion

        #region スタイルのプロパティ
        /// <summary>
        /// ValueBoxのスタイル
        /// </summary>
        [Category("2.スタイル")]
        [DefaultValue(ValueBoxStyle.TextBox)]
        [Description("ValueBoxのスタイル")]
        [Browsable(true)]
        public ValueBoxStyle Style
        {
            get { return style; }
            set
            {
                // Changing the style only repaints; a visible child editor keeps its bounds until
                // the next GotFocus or resize lays it out.
                style = value;
                Invalidate();
            }
        }
        /// <summary>
        /// 読み取り専用
        /// </summary>
        [Category("2.スタイル")]
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("読み取り専用")]
        public bool ReadOnly
        {
            get
            {
                // Read-only state lives in the child. OnPaint, the mouse and key handlers and the
                // context menu all check it, so a read-only box also ignores arrows, wheel and
                // button presses.
                bool ret = textBox.ReadOnly;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                textBox.ReadOnly = value;
                Invalidate();
            }
        }
        /// <summary>
        /// パスワード用
        /// </summary>
        [DefaultValue((char)0)]
        [Browsable(true)]
        [Description("パスワード用")]
        [Category("2.スタイル")]
        public char PasswordChar
        {
            get
            {
                // A non-zero character masks the caption in GetDisplayText and disables copy and
                // cut in the context menu.
                char ret = textBox.PasswordChar;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                textBox.PasswordChar = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Enabled
        /// </summary>
        [Description("コントロールがユーザーとの対話に応答できるかどうかを示す値を取得または設定します。")]
        [Browsable(true)]
        [Category("2.スタイル")]
        public new bool Enabled
        {
            get { return base.Enabled; }
            set { base.Enabled = value; }
        }
        /// <summary>
        /// Visible
        /// </summary>
        [Description("コントロールとそのすべての子コントロールが表示されているかどうかを示す値を取得または設定します。")]
        [Category("2.スタイル")]
        [Browsable(true)]
        public new bool Visible
        {
            get { return base.Visible; }
            set { base.Visible = value; }
        }
        /// <summary>
        /// テキスト配置
        /// </summary>
        [Description("コントロールでテキストをどのように配置するかを取得または設定します。")]
        [Browsable(true)]
        [DefaultValue(HorizontalAlignment.Left)]
        [Category("2.スタイル")]
        public HorizontalAlignment TextAlign
        {
            get
            {
                // Alignment is stored on the child and also passed to DrawTextItem when the box is
                // painted, so edited and painted text line up alike.
                HorizontalAlignment ret = textBox.TextAlign;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                textBox.TextAlign = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Boxのみ
        /// </summary>
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("Boxのみスタイルに取得または設定します。")]
        [Category("2.スタイル")]
        public bool BoxOnly
        {
            get { return boxOnly; }
            set
            {
                // BoxOnly hides the title: GetBounds gives the box the whole client area and
                // OnPaint skips drawing the title.
                boxOnly = value;
                Invalidate();
            }
        }
        #endregion

        #region タイトルのプロパティ
        /// <summary>
        /// Titleを取得または設定します。
        /// </summary>
        [Category("3.タイトル")]
        [Localizable(true)]
        [Description("タイトルの文字列を取得、設定します。")]
        [Browsable(true)]
        [DefaultValue("")]
        public string Title
        {
            get { return title; }
            set
            {
                // With automatic width the title text also decides where the box starts, so the
                // control is repainted.
                title = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Titleを使用してください。
        /// </summary>
        [Browsable(false)]
        public string Headline { get { return Title; } set { Title = value; } }
        /// <summary>
        /// TitleWidthを取得、設定します。
        /// </summary>
        [Description("タイトルの幅を取得、設定します。")]
        [DefaultValue(-1)]
        [Localizable(true)]
        [Browsable(true)]
        [Category("3.タイトル")]
        public int TitleWidth
        {
            get { return titleWidth; }
            set
            {
                // Only repaints; a visible child editor is not moved until the next layout.
                titleWidth = value;
                Invalidate();
            }
        }
        /// <summary>
        /// TitleAlwaysEnabledを取得、設定します。
        /// </summary>
        [Browsable(true)]
        [DefaultValue(false)]
        [Category("3.タイトル")]
        [Description("タイトルを常に有効状態で表示するかを取得、設定します。")]
        public bool TitleAlwaysEnabled
        {
            // Read by OnPaint: when true, the title keeps ForeColor even while the control is
            // disabled.
            get { return titleAlwaysEnabled; }
            set { titleAlwaysEnabled = value; }
        }
        /// <summary>
        /// OwnerDrawTitleを取得、設定します。
        /// </summary>
        [Description("オーナーでタイトルを描画するかを取得、設定します。")]
        [DefaultValue(false)]
        [Category("3.タイトル")]
        [Browsable(true)]
        public bool OwnerDrawTitle
        {
            // When true, OnDrawTitle raises DrawTitle instead of drawing the title text itself.
            get { return ownerDrawTitle; }
            set { ownerDrawTitle = value; }
        }
        /// <summary>
        /// DrawTitleイベント
        /// </summary>
        [Description("タイトルに描画が必要な時に発生します。")]
        [Category("1.タイトル")]
        [Browsable(true)]
        public event DrawItemEventHandler DrawTitle;
        #endregion

        #region 値のプロパティ
        /// <summary>
        /// Valueを取得または設定します。
        /// </summary>
        [DefaultValue("")]
        [Description("値を取得、設定します。")]
        [Localizable(true)]
        [Category("4.値")]
        [Browsable(true)]
        public string Value
        {
            get
            {
                // The child's text is the only store of the value; there is no separate field.
                string ret = textBox.Text;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                // Null is treated as empty, so the comparisons and IndexOfValue below always work
                // with a string.
                if (value == null) value = string.Empty;
                // Finds the first item whose value equals the new text, or -1; this keeps
                // selectedIndex matched to assigned or typed text.
                int index = IndexOfValue(value);
                // SelectedIndexChanging is raised only when the index would change, and a cancel
                // abandons the whole assignment, text included.
                if (selectedIndex != index)
                {
                    CancelEventArgs e = new CancelEventArgs();
                    e.Cancel = false;
                    OnSelectedIndexChanging(e);
                    if (e.Cancel)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
                // Setting the child's text raises its TextChanged, which raises ValueChanged
                // unless deferred editing is in effect; at that moment selectedIndex still holds
                // the old index.
                if (textBox.Text != value)
                {
                    textBox.Text = value;
                    Invalidate();
                }
                // Example: items "A" and "B" with "A" selected; assigning "B" raises Changing,
                // sets the text, then sets index 1 and raises SelectedIndexChanged, while
                // assigning "C" ends with index -1.
                if (selectedIndex != index)
                {
                    selectedIndex = index;
                    Invalidate();
                    OnSelectedIndexChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Text
        /// </summary>
        [Browsable(false)]
        public override string Text
        {
            get
            {
                // For text values while not editing, returns the caption shown in the box, such as
                // a DispleyTexts entry or an item's Name, rather than the stored value; otherwise
                // returns Value.
                if (ValueType == ValueType.Text && !textBox.Enabled)
                {
                    GC.KeepAlive(this);
                    return GetDisplayText(SelectedIndex);
                }
                return Value;
            }
            set
            {
                // A string matching an item's display text selects that item, so Text round-trips
                // through the getter; anything else is stored as the value itself, which may still
                // select an item by value.
                if (ValueType == ValueType.Text)
                {
                    int index = IndexOfDisplayText(value);
                    if (index >= 0)
                        SelectedIndex = index;
                    else
                        Value = value;
                }
                else
                    Value = value;
            }
        }
        /// <summary>
        /// ValueDoubleを取得または設定します。
        /// </summary>
        [Browsable(false)]
        public double ValueDouble
        {
            get
            {
                // The stored text is converted and, for UpDownBox only, clamped: with minimum 0
                // and maximum 10, text 12 reads as 10 and -3 reads as 0; with equal bounds nothing
                // is clamped.
                double ret = StringConvert.ToDouble(Value);
                if (Style == ValueBoxStyle.UpDownBox)
                {
                    // When minimum exceeds maximum this first test fails and only the lower bound
                    // is applied.
                    if (UpDownMinimum < UpDownMaximum && ret > UpDownMaximum)
                        ret = UpDownMaximum;
                    else if (UpDownMinimum != UpDownMaximum && ret < UpDownMinimum)
                        ret = UpDownMinimum;
                }
                return ret;
            }
            set
            {
                // The same clamping is applied before the number is written back as text using the
                // current culture's default formatting.
                if (Style == ValueBoxStyle.UpDownBox)
                {
                    if (UpDownMinimum < UpDownMaximum && value > UpDownMaximum)
                        value = UpDownMaximum;
                    else if (UpDownMinimum != UpDownMaximum && value < UpDownMinimum)
                        value = UpDownMinimum;
                }
                double svalue = value;
                // Goes through Value, so the item index and the selection events follow the new
                // text.
                Value = svalue.ToString();
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// ValueSingleを取得または設定します。
        /// </summary>
        [Browsable(false)]
        public float ValueSingle
        {
            get
            {
                // Same conversion and clamping as ValueDouble, but with float precision.
                float ret = StringConvert.ToSingle(Value);
                if (Style == ValueBoxStyle.UpDownBox)
                {
                    if (UpDownMinimum < UpDownMaximum && ret > UpDownMaximum)
                        ret = UpDownMaximum;
                    else if (UpDownMinimum != UpDownMaximum && ret < UpDownMinimum)
                        ret = UpDownMinimum;
                }
                return ret;
            }
            set
            {
                if (Style == ValueBoxStyle.UpDownBox)
                {
                    if (UpDownMinimum < UpDownMaximum && value > UpDownMaximum)
                        value = UpDownMaximum;
                    else if (UpDownMinimum != UpDownMaximum && value < UpDownMinimum)
                        value = UpDownMinimum;
                }
                float svalue = value;
                // Written through Value, like the other numeric setters.
                Value = svalue.ToString();
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// ValueIntegerを取得または設定します。
        /// </summary>
        [Browsable(false)]
        public int ValueInteger
        {
            get
            {
                // Same clamping rules as ValueDouble; OnUp, OnDown and the focus-loss
                // normalization use this property for integer values.
                int ret = StringConvert.ToInt32(Value);
                if (Style == ValueBoxStyle.UpDownBox)
                {
                    if (UpDownMinimum < UpDownMaximum && ret > UpDownMaximum)
                        ret = UpDownMaximum;
                    else if (UpDownMinimum != UpDownMaximum && ret < UpDownMinimum)
                        ret = UpDownMinimum;
                }
                return ret;
            }
            set
            {
                if (Style == ValueBoxStyle.UpDownBox)
                {
                    if (UpDownMinimum < UpDownMaximum && value > UpDownMaximum)
                        value = UpDownMaximum;
                    else if (UpDownMinimum != UpDownMaximum && value < UpDownMinimum)
                        value = UpDownMinimum;
                }
                int svalue = value;
                Value = svalue.ToString();
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// ValueTypeを取得または設定します。
        /// </summary>
        [DefaultValue(ValueType.Text)]
        [Description("値のタイプ")]
        [Category("4.値")]
        [Browsable(true)]
        public ValueType ValueType
        {
            get { return valueType; }
            set
            {
                valueType = value;
                // Numeric types turn the IME off and cap typed length; 11 characters fit the
                // longest int text, -2147483648, sign included.
                if (value == ValueType.Integer)
                {
                    textBox.ImeMode = ImeMode.Disable;
                    textBox.MaxLength = 11;
                }
                else if (value == ValueType.Double)
                {
                    textBox.ImeMode = ImeMode.Disable;
                    textBox.MaxLength = 23;
                }
                else
                {
                    // Text values return to the control's own IME mode and the general length
                    // limit.
                    textBox.ImeMode = ImeMode;
                    textBox.MaxLength = 32766;
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// FormatStringを取得または設定します。
        /// </summary>
        [Browsable(true)]
        [Category("4.値")]
        [DefaultValue("")]
        [Localizable(true)]
        [Description("文字列の表示書式を設定します。")]
        public string FormatString
        {
            // Composite format string applied by GetFormatedText, with the value as argument {0};
            // empty means the text is shown unchanged.
            get { return formatString; }
            set { formatString = value; }
        }
        /// <summary>
        /// 値の後ろに表示する単位を設定します（FormatString "{0} 単位" と同じ表示になります）。
        /// </summary>
        [Browsable(false)]
        public string Unit
        {
            // Builds a format that appends the unit after a space: Unit "kg" gives "{0} kg", so
            // value 5 shows as "5 kg"; null or empty clears FormatString entirely, discarding any
            // format set earlier.
            set { FormatString = string.IsNullOrEmpty(value) ? string.Empty : "{0} " + value; }
        }
        /// <summary>
        /// EmptyValueDispleyTextを取得または設定します。
        /// </summary>
        [Category("4.値")]
        [DefaultValue("")]
        [Localizable(true)]
        [Browsable(true)]
        [Description("値が空の時に表示される文字を設定します。")]
        public string EmptyValueDispleyText
        {
            // Shown by GetDisplayText when no item is selected and Value is empty; it is not
            // written into the child, so Value stays empty.
            get { return emptyValueDispleyText; }
            set { emptyValueDispleyText = value; }
        }
        /// <summary>
        /// EmptyValueDispleyGrayTextを取得または設定します。
        /// </summary>
        [Category("4.値")]
        [DefaultValue(false)]
        [Browsable(true)]
        [Description("値が空の時に表示される文字を設定します。")]
        public bool EmptyValueDispleyGrayText
        {
            // When true, OnDrawItem paints that placeholder in GrayText instead of the normal text
            // color.
            get { return emptyValueDispleyGrayText; }
            set { emptyValueDispleyGrayText = value; }
        }
        /// <summary>
        /// SelectedIndexを取得、設定します。
        /// </summary>
        [DefaultValue(-1)]
        [Browsable(true)]
        [Category("4.値")]
        [Description("選択されているアイテムのインデックスを取得、設定します。")]
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                int index;
                string text;
                // Any out-of-range value, including indexes past the end, becomes -1 with empty
                // text, so setting -1 also clears the value.
                if (value >= 0 && value < items.Count)
                {
                    index = value;
                    text = ItemToValue(items[value]);
                }
                else
                {
                    index = -1;
                    text = string.Empty;
                }
                // Same order as the Value setter: a cancellable Changing, then the text (raising
                // ValueChanged), then the index and SelectedIndexChanged.
                if (selectedIndex != index)
                {
                    CancelEventArgs e = new CancelEventArgs();
                    e.Cancel = false;
                    OnSelectedIndexChanging(e);
                    if (e.Cancel)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
                // The text is rewritten even when the index is unchanged, which restores an item's
                // value if the user edited the text while that item stayed selected.
                if (textBox.Text != text)
                {
                    textBox.Text = text;
                    Invalidate();
                }
                if (selectedIndex != index)
                {
                    selectedIndex = index;
                    Invalidate();
                    OnSelectedIndexChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// UpDownPitchを取得、設定します。
        /// </summary>
        [Browsable(true)]
        [Description("値をアップダウンさせるピッチを取得、設定します。")]
        [DefaultValue(1)]
        [Category("4.値")]
        public int UpDownPitch
        {
            get { return upDownPitch; }
            set { upDownPitch = value; }
        }
        /// <summary>
        /// UpDownMinimumを取得、設定します。
        /// </summary>
        [Browsable(true)]
        [Category("4.値")]
        [Description("アップダウン時の最小値を取得、設定します。UpDownMaximumと同じ場合は使用されません。")]
        [DefaultValue(0)]
        public int UpDownMinimum
        {
            get { return upDownMinimum; }
            set { upDownMinimum = value; }
        }
        /// <summary>
        /// UpDownMaximumを取得、設定します。
        /// </summary>
        [Category("4.値")]
        [DefaultValue(0)]
        [Description("アップダウン時の最大値を取得、設定します。UpDownMinimum以下の場合は使用されません。")]
        [Browsable(true)]
        public int UpDownMaximum
        {
            get { return upDownMaximum; }
            set { upDownMaximum = value; }
        }
        /// <summary>
        /// DisabledValueChangedEventsWhileEditingを取得、設定します。
        /// </summary>
        [DefaultValue(false)]
        [Description("編集中はValueChangedイベントを発生させないようにします。フォーカスを失った場合に発生します。")]
        [Category("4.値")]
        [Browsable(true)]
        public bool DisabledValueChangedEventsWhileEditing
        {
            get { return disabledValueChangedEventsWhileEditing; }
            set { disabledValueChangedEventsWhileEditing = value; }
        }
        /// <summary>
        /// ShowToolTipWhenOverflowを取得、設定します。文字が表示範囲からはみ出た場合に、ツールチップを表示するかを設定、取得します。
        /// </summary>
        [Browsable(true)]
        [Description("文字が表示範囲からはみ出た場合に、ツールチップを表示するかを設定、取得します。")]
        [DefaultValue(false)]
        [Category("4.値")]
        public bool ShowToolTipWhenOverflow
        {
            // Read by OnDrawItem, which then shows the full caption as a tooltip only while its
            // measured width exceeds the box and the child editor is hidden.
            get { return showToolTipWhenOverflow; }
            set { showToolTipWhenOverflow = value; }
        }
        #endregion

        #region ドロップダウンのプロパティ
        /// <summary>
        /// SelectedItemを取得、設定します。
        /// </summary>
        [Browsable(false)]
        public object SelectedItem
        {
            get
            {
                // Returns null when nothing is selected or when the index lies beyond a collection
                // that has since shrunk.
                if (selectedIndex >= 0)
                {
                    int index = selectedIndex;
                    if (index < items.Count)
                    {
                        object item = items[index];
                        GC.KeepAlive(this);
                        return item;
                    }
                }
                GC.KeepAlive(this);
                return null;
            }
            set
            {
                // Matches by reference through == on object, not Equals, so an equal but distinct
                // object is not found; the first match wins, and no match clears the selection
                // with SelectedIndex = -1.
                int index = 0;
                while (index < items.Count)
                {
                    if (items[index] == value)
                    {
                        SelectedIndex = index;
                        return;
                    }
                    index++;
                }
                SelectedIndex = -1;
            }
        }
        /// <summary>
        /// OwnerDropDownを取得、設定します。
        /// </summary>
        [DefaultValue(false)]
        [Description("ドロップダウンのオーナーで処理するかを取得、設定します。")]
        [Category("5.ドロップダウン")]
        [Browsable(true)]
        public bool OwnerDropDown
        {
            // When true, OnDropDown, OnNextItem and OnPrevItem only raise their events.
            get { return ownerDropDown; }
            set { ownerDropDown = value; }
        }
        /// <summary>
        /// DropDownMaximumHeightを取得、設定します。
        /// </summary>
        [Browsable(true)]
        [Category("5.ドロップダウン")]
        [Description("ドロップダウンの最大高さを取得、設定します。")]
        [DefaultValue(300)]
        public int DropDownMaximumHeight
        {
            get { return dropDownMaximumHeight; }
            set { dropDownMaximumHeight = value; }
        }
        /// <summary>
        /// DropDownMinimumHeightを取得、設定します。
        /// </summary>
        [Browsable(true)]
        [Category("5.ドロップダウン")]
        [Description("ドロップダウンの最小高さを取得、設定します。")]
        [DefaultValue(0)]
        public int DropDownMinimumHeight
        {
            get { return dropDownMinimumHeight; }
            set { dropDownMinimumHeight = value; }
        }
        /// <summary>
        /// DropDownWidthを取得、設定します。
        /// </summary>
        [DefaultValue(0)]
        [Browsable(true)]
        [Category("5.ドロップダウン")]
        [Description("ドロップダウンの幅を取得、設定します。")]
        public int DropDownWidth
        {
            // Zero means OnDropDown measures the list width from the widest item; ScaleControl
            // leaves zero unchanged.
            get { return dropDownWidth; }
            set { dropDownWidth = value; }
        }
        /// <summary>
        /// DroppedDownを取得します。
        /// </summary>
        [Browsable(false)]
        public bool DroppedDown
        {
            get { return droppedDown; }
        }
        #endregion

        #region アイテムのプロパティ
        /// <summary>
        /// Itemsを取得します。
        /// </summary>
        [Localizable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DefaultValue("")]
        [System.ComponentModel.Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(CollectionConverter))]
        [Category("6.アイテム")]
        [Description("このComboBox に含まれている項目のコレクションを表すオブジェクトを取得します。")]
        [Browsable(true)]
        public ValueBoxItems Items
        {
            // Returns the collection itself; its Cleared event is the only change the control
            // subscribes to, so adding or removing items does not re-match the current text until
            // the next Value or SelectedIndex assignment.
            get { return items; }
        }
        /// <summary>
        /// DispleyTextsを取得または設定します。
        /// </summary>
        [Category("6.アイテム")]
        [DefaultValue(null)]
        [Localizable(true)]
        [Browsable(true)]
        [Description("アイテムの表示用文字列")]
        public string[] DispleyTexts
        {
            // Entries beyond the item count are unused, and items past the array's end fall back
            // to text derived from the item.
            get { return displeyTexts; }
            set { displeyTexts = value; }
        }
        /// <summary>
        /// SuffixTextsを取得、設定します。
        /// </summary>
        [Localizable(true)]
        [DefaultValue(null)]
        [Description("ドロップダウンに表示されるアイテムごとの接尾語")]
        [Category("6.アイテム")]
        [Browsable(true)]
        public string[] SuffixTexts
        {
            // Appended to an item's text in drop-down rows and measurement, but not in the box
            // caption, which uses GetDisplayText.
            get { return suffixTexts; }
            set { suffixTexts = value; }
        }
        /// <summary>
        /// Imagesを取得または設定します。
        /// </summary>
        [Browsable(false)]
        public Image[] Images
        {
            // Any non-null array, even an empty one, switches every item to image layout through
            // IsShowImage; indexes past its end yield null from GetImage.
            get { return images; }
            set { images = value; }
        }
        /// <summary>
        /// Colorsを取得または設定します。
        /// </summary>
        [Browsable(false)]
        public Color[] Colors
        {
            // Any non-null array likewise switches to color-swatch layout unless Images is also
            // set, which takes precedence; indexes past its end give Color.Empty.
            get { return colors; }
            set { colors = value; }
        }
        /// <summary>
        /// ItemHeightを取得、設定します。
        /// </summary>
        [DefaultValue(16)]
        [Category("6.アイテム")]
        [Browsable(true)]
        [Description("アイテムの高さを取得、設定します。")]
        public int ItemHeight
        {
            // Row height passed to the drop-down list; scaled in ScaleControl.
            get { return itemHeight; }
            set { itemHeight = value; }
        }
        /// <summary>
        /// OwnerDrawItemを取得、設定します。
        /// </summary>
        [Browsable(true)]
        [Description("オーナーでアイテムを描画するかを取得、設定します。")]
        [Category("6.アイテム")]
        [DefaultValue(false)]
        public bool OwnerDrawItem
        {
            // When true, MeasureItem and DrawItem handlers do all item measuring and drawing,
            // including the caption inside the box.
            get { return ownerDrawItem; }
            set { ownerDrawItem = value; }
        }
        /// <summary>
        /// アイテムの値を取得します。
        /// </summary>
        [Category("6.アイテム")]
        public string get_ItemValue(int index)
        {
            // An out-of-range index gives an empty string rather than an exception; the numeric
            // variants below convert this result.
            if (index >= 0 && index < items.Count)
            {
                string val = ItemToValue(items[index]);
                GC.KeepAlive(this);
                return val;
            }
            GC.KeepAlive(this);
            return string.Empty;
        }
        /// <summary>
        /// アイテムの値を取得します。
        /// </summary>
        [Category("6.アイテム")]
        public double get_ItemValueDouble(int index)
        {
            double ret = StringConvert.ToDouble(get_ItemValue(index));
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// アイテムの値を取得します。
        /// </summary>
        [Category("6.アイテム")]
        public float get_ItemValueSingle(int index)
        {
            float ret = StringConvert.ToSingle(get_ItemValue(index));
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// アイテムの値を取得します。
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("ItemValueInteger")]
        [Category("6.アイテム")]
        [Browsable(false)]
        public int this[int index]
        {
            get
            {
                // Indexer exposed as ItemValueInteger: this[i] returns item i's value converted to
                // int, not the item itself.
                int ret = StringConvert.ToInt32(get_ItemValue(index));
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// Helpを取得または設定します。
        /// </summary>
        [Browsable(true)]
        [Description("ヘルプのトピック")]
        [Category("8.ヘルプ")]
        [DefaultValue("")]
        public string HelpTopic
        {
            get { return helpTopic; }
            set { helpTopic = value; }
        }
        #endregion
        #region その他プロパティ
        /// <summary>
        /// AllowDropを取得、設定します。
        /// </summary>
        [Browsable(true)]
        [Localizable(true)]
        [Description("ユーザーがコントロールにドラッグしたデータを、そのコントロールが受け入れることができるかどうかを示す値を取得または設定します。")]
        [Category("9.その他")]
        public override bool AllowDrop
        {
            get { return base.AllowDrop; }
            set { base.AllowDrop = value; }
        }
        /// <summary>
        /// ImeModeを取得、設定します。
        /// </summary>
        [Description("コントロールの IME (Input Method Editor) モードを取得または設定します。")]
        [Category("9.その他")]
        [Browsable(true)]
        public new ImeMode ImeMode
        {
            // The control's IME mode; OnImeModeChanged copies it to the child while the value type
            // is Text.
            get { return base.ImeMode; }
            set { base.ImeMode = value; }
        }
        /// <summary>
        /// MaximumSizeを取得、設定します。
        /// </summary>
        [Localizable(true)]
        [Description("コントロールの上限のサイズを取得または設定します。")]
        [Category("9.その他")]
        [Browsable(true)]
        public override System.Drawing.Size MaximumSize
        {
            get { return base.MaximumSize; }
            set { base.MaximumSize = value; }
        }
        /// <summary>
        /// MinimumSizeを取得、設定します。
        /// </summary>
        [Browsable(true)]
        [Description("コントロールの指定できる下限のサイズを取得または設定します。")]
        [Localizable(true)]
        [Category("9.その他")]
        public override System.Drawing.Size MinimumSize
        {
            get { return base.MinimumSize; }
            set { base.MinimumSize = value; }
        }
        #endregion

        #region 名前の異なるプロパティ
        /// <summary>
        /// ボック部の境界を取得します。
        /// </summary>
        [Browsable(false)]
        public Rectangle BoxBounds
        {
            get
            {
                // Computed afresh from the current client size, title and font on every call.
                Rectangle titleBounds, boxBounds;
                GetBounds(out titleBounds, out boxBounds);
                return boxBounds;
            }
        }
        /// <summary>
        /// SelectedTextを取得、設定します。
        /// </summary>
        [Browsable(false)]
        public string SelectedText
        {
            get
            {
                string ret = textBox.SelectedText;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                // Replaces the child's selected text, which raises ValueChanged through the
                // child's TextChanged.
                textBox.SelectedText = value;
                Invalidate();
            }
        }
        /// <summary>
        /// SelectionStartを取得、設定します。
        /// </summary>
        [Browsable(false)]
        public int SelectionStart
        {
            get
            {
                int ret = textBox.SelectionStart;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                textBox.SelectionStart = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// SelectionLengthを取得、設定します。
        /// </summary>
        [Browsable(false)]
        public int SelectionLength
        {
            get
            {
                int ret = textBox.SelectionLength;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                textBox.SelectionLength = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Focusedを取得します。
        /// </summary>
        [Browsable(false)]
        public override bool Focused
        {
            // Reports focus on the control or on any child, so focus inside the editor counts as
            // focused.
            get { return ContainsFocus; }
        }
        /// <summary>
        /// MaxLengthを取得、設定します。
        /// </summary>
        [Browsable(false)]
        public int MaxLength
        {
            get
            {
                int ret = textBox.MaxLength;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                // Overrides the limit set by ValueType until ValueType is assigned again.
                textBox.MaxLength = value;
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region イベント
        /// <summary>
        /// ValueChangedイベント
        /// </summary>
        [Category("2.値")]
        [Browsable(true)]
        [Description("Valueが変更された時に発生します。")]
        public event EventHandler ValueChanged;
        /// <summary>
        /// TextChangedイベント
        /// </summary>
        [Category("X.使用禁止")]
        [Browsable(true)]
        [Description("ValueChangedを使用してください。")]
        public new event EventHandler TextChanged
        {
            // Handlers attached to TextChanged are attached to ValueChanged, so they receive that
            // event and follow its deferral rules.
            add { ValueChanged += value; }
            remove { ValueChanged -= value; }
        }
        /// <summary>
        /// SelectedIndexChangingイベント
        /// </summary>
        [Category("2.値")]
        [Browsable(true)]
        [Description("SelectedIndexが変更される時に発生します。")]
        public event CancelEventHandler SelectedIndexChanging;
        /// <summary>
        /// SelectedIndexChangedイベント
        /// </summary>
        [Category("2.値")]
        [Browsable(true)]
        [Description("SelectedIndexが変更された時に発生します。")]
        public event EventHandler SelectedIndexChanged;
        /// <summary>
        /// ValueEditEndイベント
        /// </summary>
        [Category("2.値")]
        [Browsable(true)]
        [Description("値の編集が終了された時に発生します。")]
        public event EventHandler ValueEditEnd;
        /// <summary>
        /// DropDownイベント
        /// </summary>
        [Category("3.ドロップダウン")]
        [Browsable(true)]
        [Description("ドロップダウンを表示する前に発生します。")]
        public event EventHandler DropDown;
        /// <summary>
        /// DropDownClosedイベント
        /// </summary>
        [Category("3.ドロップダウン")]
        [Browsable(true)]
        [Description("ドロップダウンが閉じられた時に発生します。")]
        public event EventHandler DropDownClosed;
        /// <summary>
        /// DropDownSelectedイベント
        /// </summary>
        [Category("3.ドロップダウン")]
        [Browsable(true)]
        [Description("ドロップダウンでアイテムを選択した時に発生します。")]
        public event EventHandler DropDownSelected;
        /// <summary>
        /// NextItemイベント
        /// </summary>
        [Category("4.アイテム")]
        [Browsable(true)]
        [Description("次のアイテムに変更する操作が行われた時に発生します。")]
        public event EventHandler NextItem;
        /// <summary>
        /// PrevItemイベント
        /// </summary>
        [Category("4.アイテム")]
        [Browsable(true)]
        [Description("前のアイテムに変更する操作が行われた時に発生します。")]
        public event EventHandler PrevItem;
        /// <summary>
        /// MeasureItemイベント
        /// </summary>
        [Category("4.アイテム")]
        [Browsable(true)]
        [Description("アイテムの幅が必要な時に発生します。")]
        public event MeasureItemEventHandler MeasureItem;
        /// <summary>
        /// DrawItemイベント
        /// </summary>
        [Category("4.アイテム")]
        [Browsable(true)]
        [Description("アイテムに描画が必要な時に発生します。")]
        public event DrawItemEventHandler DrawItem;
        /// <summary>
        /// CalculateOpeningイベント
        /// </summary>
        [Category("5.計算機")]
        [Browsable(true)]
        [Description("計算機が表示される直前に発生するイベントです。")]
        public event EventHandler CalculateOpening;
        /// <summary>
        /// CalculateClosedイベント
        /// </summary>
        [Category("5.計算機")]
        [Browsable(true)]
        [Description("計算機が閉じられた時に発生するイベントです。")]
        public event EventHandler CalculateClosed;
        /// <summary>
        /// CalculateDialogSelectedイベント
        /// </summary>
        [Category("5.計算機")]
        [Browsable(true)]
        [Description("計算機で値を指定された時に発生するイベントです。")]
        public event EventHandler CalculateSelected;
        #endregion

        #region パブリック メソッド
        /// <summary>
        /// ヘルプファイルのトピックを取得します。
        /// </summary>
        public virtual string GetHelpTopic()
        {
            return helpTopic;
        }
        /// <summary>
        /// start文字目からlength文字を選択状態にします。
        /// </summary>
        public void Select(int start, int length)
        {
            // Selects within the child's text; start and length are interpreted by TextBox.Select.
            textBox.Select(start, length);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// すべてのtextを選択状態にします。
        /// </summary>
        public void SelectAll()
        {
            textBox.SelectAll();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// すべての選択状態を解除します。
        /// </summary>
        public void DeselectAll()
        {
            textBox.DeselectAll();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// itemのインデックスを取得します。
        /// </summary>
        public int IndexOf(object item)
        {
            int ret = items.IndexOf(item);
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// textと等しい表示文字を持つアイテムのインデックスを返します。
        /// </summary>
        public int IndexOfDisplayText(string text)
        {
            // Linear scan comparing each item's GetDisplayText, so DispleyTexts entries and
            // formatting are what must match; duplicates resolve to the first index, and null
            // gives -1.
            if (text == null)
            {
                GC.KeepAlive(this);
                return -1;
            }
            int index = 0;
            if (index < items.Count)
            {
                do
                {
                    if (GetDisplayText(index) == text)
                        return index;
                    index++;
                } while (index < items.Count);
            }
            GC.KeepAlive(this);
            return -1;
        }
        /// <summary>
        /// valueと等しい値を持つアイテムのインデックスを返します。
        /// </summary>
        public int IndexOfValue(string value)
        {
            // Compares ItemToValue results with ordinal string equality; the first match wins, so
            // an item whose value duplicates an earlier one is never selected by value.
            if (value == null)
            {
                GC.KeepAlive(this);
                return -1;
            }
            int index = 0;
            if (index < items.Count)
            {
                do
                {
                    if (ItemToValue(items[index]) == value)
                        return index;
                    index++;
                } while (index < items.Count);
            }
            GC.KeepAlive(this);
            return -1;
        }
        /// <summary>
        /// valueと等しい値を持つアイテムが存在するか判定します。
        /// </summary>
        public bool ContainsValue(string value)
        {
            if (IndexOfValue(value) >= 0) return true;
            return false;
        }
        /// <summary>
        /// textに近い項目を検索して、インデックスを返します。
        /// </summary>
        public int FindNearItem(string value)
        {
            // Two passes: an exact value match first, then the first item whose value starts with
            // the text. With values apple and apricot, "apricot" gives 1 in the first pass, "ap"
            // gives 0 in the second and "b" gives -1.
            if (value == null)
            {
                GC.KeepAlive(this);
                return -1;
            }
            int index = 0;
            if (index < items.Count)
            {
                do
                {
                    if (ItemToValue(items[index]) == value)
                        return index;
                    index++;
                } while (index < items.Count);
            }
            // The prefix pass uses culture-sensitive StartsWith, and an empty string matches the
            // first item.
            index = 0;
            if (index < items.Count)
            {
                do
                {
                    if (ItemToValue(items[index]).StartsWith(value))
                    {
                        GC.KeepAlive(this);
                        return index;
                    }
                    index++;
                } while (index < items.Count);
            }
            return -1;
        }
        /// <summary>
        /// index番目のアイテムの表示文字と、前後の文字を結合した文字を返します。
        /// </summary>
        public string GetDisplayItemText(int index)
        {
            string ret = GetDisplayText(index);
            // Suffixes are indexed like items; an index beyond SuffixTexts leaves the display text
            // unchanged.
            if (suffixTexts != null && index >= 0 && index < suffixTexts.Length)
                ret = ret + suffixTexts[index];
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// 現在選択されているテキストをクリップボードにコピーします。
        /// </summary>
        public void Copy()
        {
            textBox.Copy();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// クリップボードにあるテキストを TextBox コントロールの現在のキャレット位置に挿入します。
        /// </summary>
        public void Paste()
        {
            textBox.Paste();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// TextBox の内容からすべてのテキストを消去します。
        /// </summary>
        public void Clear()
        {
            // Clearing the child raises ValueChanged but leaves selectedIndex as it was until the
            // next Value or SelectedIndex assignment.
            textBox.Clear();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// アップボタンを決定されたものとして操作と同じ操作を行います。
        /// </summary>
        public void UpButton()
        {
            // Runs the same step as a click on the up arrow, whatever the Style.
            OnUp(EventArgs.Empty);
        }
        /// <summary>
        /// ダウンボタンを決定されたものとして操作と同じ操作を行います。
        /// </summary>
        public void DownButton()
        {
            OnDown(EventArgs.Empty);
        }
        /// <summary>
        /// SelectedIndexを1つ現在のアイテムより上に設定します。
        /// </summary>
        public void UpSelectedIndex(bool loop)
        {
            // Up here moves to index + 1. Example with three items: index 2 becomes 0 with loop
            // and stays 2 without; no valid selection goes to 0; with no items nothing is set.
            int index = SelectedIndex;
            if (index >= 0 && index < items.Count)
            {
                int newIndex = index + 1;
                if (newIndex < items.Count)
                    index = newIndex;
                else if (loop)
                    index = 0;
            }
            else
            {
                index = 0;
            }
            // Reassigning the same index raises no selection events but still restores that item's
            // value text.
            if (index >= 0 && index < items.Count)
            {
                SelectedIndex = index;
            }
        }
        /// <summary>
        /// SelectedIndexを1つ現在のアイテムより下に設定します。
        /// </summary>
        public void DownSelectedIndex(bool loop)
        {
            // Moves to index - 1, and from 0 wraps to the last item only when loop is true; with
            // no valid selection it also goes to 0, not to the last item.
            int index = SelectedIndex;
            if (index >= 0 && index < items.Count)
            {
                int newIndex = index - 1;
                if (newIndex >= 0)
                    index = newIndex;
                else if (loop)
                    index = items.Count - 1;
            }
            else
            {
                index = 0;
            }
            if (index >= 0 && index < items.Count)
            {
                SelectedIndex = index;
            }
        }
        /// <summary>
        /// ToolTip を追加します。
        /// </summary>
        public void SetToolTipText(string text)
        {
            // The ToolTip is created lazily on the first non-empty text; a null or empty text
            // before then does nothing, and afterwards it clears the tip.
            if (toolTip == null)
            {
                if (string.IsNullOrEmpty(text))
                {
                    GC.KeepAlive(this);
                    return;
                }
                toolTip = new System.Windows.Forms.ToolTip();
            }
            // Remembering the last text avoids resetting the tip on every paint, since OnDrawItem
            // calls this each time the caption is drawn with ShowToolTipWhenOverflow on.
            if (toolTipText != text)
            {
                toolTipText = text;
                toolTip.SetToolTip(this, text);
            }
        }
        #endregion

        #region プロテクテッド メソッド
        /// <summary>
        /// アイテムで画像を表示する場合に true を返します。
        /// </summary>
        protected virtual bool IsShowImage()
        {
            if (images == null) return false;
            return true;
        }
        /// <summary>
        /// index番目のアイテム画像を返します。
        /// </summary>
        protected virtual Image GetImage(int index)
        {
            Image[] temp = images;
            if (temp == null) return null;
            if (index >= 0 && index < temp.Length)
                return temp[index];
            return null;
        }
        /// <summary>
        /// アイテムで色を表示する場合に true を返します。
        /// </summary>
        protected virtual bool IsShowColor()
        {
            if (colors == null) return false;
            return true;
        }
        /// <summary>
        /// index番目のアイテム色を返します。
        /// </summary>
        protected virtual Color GetColor(int index)
        {
            Color[] temp = colors;
            if (temp == null) return Color.Empty;
            if (index >= 0 && index < temp.Length)
                return temp[index];
            return Color.Empty;
        }
        #endregion

        #region プライベート メソッド
        /// <summary>
        /// アイテムの値を取得します。
        /// </summary>
        private string ItemToValue(object item)
        {
            // Value resolution order: null gives empty; ValueListItem and ValueBoxItemWithCategory
            // give their Value property; anything else gives its ToString(), so plain strings are
            // their own values.
            if (item == null) return string.Empty;
            ValueListItem valueListItem = item as ValueListItem;
            if (valueListItem != null)
            {
                string ret = valueListItem.Value;
                GC.KeepAlive(this);
                return ret;
            }
            ValueBoxItemWithCategory valueBoxItemList = item as ValueBoxItemWithCategory;
            if (valueBoxItemList != null)
            {
                GC.KeepAlive(this);
                return valueBoxItemList.Value;
            }
            string value = item.ToString();
            GC.KeepAlive(this);
            return value;
        }
        /// <summary>
        /// 境界を取得します。
        /// </summary>
        private void GetBounds(out Rectangle titleBounds, out Rectangle boxBounds)
        {
            // Starts from the whole client area; with BoxOnly the box takes all of it and the
            // title gets zero width.
            titleBounds = ClientRectangle;
            if (boxOnly)
            {
                boxBounds = titleBounds;
                titleBounds.Width = 0;
                GC.KeepAlive(this);
            }
            else
            {
                boxBounds = new Rectangle();
                // One device unit of inset around the box; ToDevice converts logical units to the
                // current DPI.
                int ofs = Application.DpiHelper.ToDevice(1);
                // Automatic width: a 4-unit left margin, then the measured title text plus 1 unit.
                if (titleWidth < 0 && !string.IsNullOrEmpty(title))
                {
                    titleBounds.X += Application.DpiHelper.ToDevice(4);
                    Size size = ControlPaint.MeasureTextItem(title, Font);
                    titleBounds.Width = size.Width + Application.DpiHelper.ToDevice(1);
                }
                else if (titleWidth > 0)
                {
                    // Fixed width: the 4-unit margin is taken out of titleWidth, so the box starts
                    // exactly titleWidth units from the left edge.
                    titleBounds.X += Application.DpiHelper.ToDevice(4);
                    int width = titleWidth;
                    titleBounds.Width = width - Application.DpiHelper.ToDevice(4);
                }
                else
                {
                    // No title: only the 1-unit inset remains before the box.
                    titleBounds.X += ofs;
                    titleBounds.Width = 0;
                }
                // Worked example at a DPI where ToDevice(n) is n, with a 120 by 22 client and
                // TitleWidth 40: the title gets X 4 and width 36, and the box gets X 40, Y 1,
                // width 119 - 40 = 79 and height 20.
                boxBounds.X = titleBounds.Right;
                boxBounds.Y = titleBounds.Y + ofs;
                Rectangle rect = ClientRectangle;
                int right = rect.Right - ofs;
                boxBounds.Width = right - titleBounds.Right;
                boxBounds.Height = titleBounds.Height - ofs * 2;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// テキストボックスのレイアウトを行います。
        /// </summary>
        private void LayoutTextBox()
        {
            // Places the child in the box's inner text area, which excludes the button for every
            // style except TextBox.
            Rectangle rect = new Rectangle();
            if (style != ValueBoxStyle.TextBox)
                rect = ControlPaint.GetComboBoxItemBounds(BoxBounds);
            else
                rect = ControlPaint.GetTextBoxItemBounds(BoxBounds);
            // Indents the child 2 units on the left, narrows it by the same amount, keeps its
            // natural height and centers it vertically: inner height 18 with child height 13 gives
            // an offset of (18 - 13) / 2 = 2.
            int ofs = Application.DpiHelper.ToDevice(2);
            rect.X += ofs;
            int height = textBox.Height;
            int y = (rect.Height - height) / 2;
            rect.Y += y;
            rect.Width -= ofs;
            rect.Height = textBox.Height;
            textBox.Bounds = rect;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 表示文字列を取得します。
        /// </summary>
        private string GetDisplayText(int index)
        {
            // Chooses the box caption. A valid index uses a DispleyTexts entry, else
            // ValueListItem.Name, else a category item's DisplayText or "Name(Category)", else the
            // formatted value. With no valid index, an empty value shows the placeholder, then
            // password masking applies, else the formatted Value.
            string text = string.Empty;
            if (index >= 0 && index < items.Count)
            {
                string[] temp = displeyTexts;
                if (temp != null && index < temp.Length)
                    text = temp[index];
                else if (items[index] is ValueListItem)
                    text = ((ValueListItem)items[index]).Name;
                else if (items[index] is ValueBoxItemWithCategory)
                {
                    ValueBoxItemWithCategory item = (ValueBoxItemWithCategory)items[index];
                    // Example: Category "Fruit", Name "Apple" and no DisplayText give
                    // "Apple(Fruit)".
                    if (!string.IsNullOrEmpty(item.DisplayText)) text = item.DisplayText;
                    else text = string.Format("{1}({0})", item.Category, item.Name);
                }
                else
                    text = GetFormatedText(ItemToValue(items[index]));
            }
            else if (string.IsNullOrEmpty(Value) && !string.IsNullOrEmpty(emptyValueDispleyText))
                text = emptyValueDispleyText;
            else if (PasswordChar != '\0')
            {
                // One PasswordChar per character of Value, so "abc" with '*' shows "***" and an
                // empty value shows nothing; the placeholder check above runs first.
                int n = 0;
                if (n < Value.Length)
                {
                    do
                    {
                        text += PasswordChar;
                        n++;
                    } while (n < Value.Length);
                }
            }
            else
                text = GetFormatedText(Value);
            return text;
        }
        /// <summary>
        /// formatStringに合わせて文字を整形します。
        /// </summary>
        private string GetFormatedText(string text)
        {
            // Empty text stays empty, so a FormatString never turns an empty value into a bare
            // unit such as " kg".
            if (string.IsNullOrEmpty(text))
            {
                GC.KeepAlive(this);
                return string.Empty;
            }
            if (string.IsNullOrEmpty(formatString))
            {
                GC.KeepAlive(this);
                return text;
            }
            // Numeric types are parsed first so numeric format specifiers apply: with Integer and
            // "{0:D3}", "7" becomes "007". Text that does not parse is shown unchanged, and Text
            // values are formatted as strings.
            switch (valueType)
            {
                case ValueType.Integer:
                    {
                        int ivalue = 0;
                        if (int.TryParse(text, out ivalue))
                            text = string.Format(formatString, ivalue);
                        break;
                    }
                case ValueType.Double:
                    {
                        double dvalue = 0;
                        if (double.TryParse(text, out dvalue))
                            text = string.Format(formatString, dvalue);
                        break;
                    }
                default:
                    // A FormatString that is not a valid composite format makes string.Format
                    // throw here, during painting or measuring.
                    text = string.Format(formatString, text);
                    break;
            }
            GC.KeepAlive(this);
            return text;
        }
        /// <summary>
        /// コントロールのドロップダウンリストに描画される最大の幅を取得します。
        /// </summary>
        private int GetMaxDropDownItemWidth()
        {
            // Asks OnMeasureItem for each item's width (owner handlers when OwnerDrawItem is set),
            // keeps the largest and adds 2 units on each side; with no items the result is just
            // those 4 units of padding.
            int ret = 0;
            Graphics graphics = this.CreateGraphics();
            int index = 0;
            if (index < items.Count)
            {
                do
                {
                    MeasureItemEventArgs e = new MeasureItemEventArgs(graphics, index);
                    OnMeasureItem(e);
                    if (e.ItemWidth > ret)
                        ret = e.ItemWidth;
                    index++;
                } while (index < items.Count);
            }
            ret = ret + Application.DpiHelper.ToDevice(2) * 2;
            if (graphics != null) graphics.Dispose();
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// コンテキストメニューを初期化します。
        /// </summary>
        private void InitializeContextMenu()
        {
            // The item Names are the keys that Menu_Opening and MenuItem_Click switch on, so all
            // three must stay in step.
            ContextMenuStrip contextMenu = new ContextMenuStrip();
            contextMenu.ShowImageMargin = false;
            ToolStripMenuItem cut, copy, paste, delete;
            EventHandler click = new EventHandler(MenuItem_Click);

            cut = new ToolStripMenuItem();
            cut.Text = "切り取り";
            cut.Name = "cut";
            cut.Click += click;
            contextMenu.Items.Add(cut);

            copy = new ToolStripMenuItem();
            copy.Text = "コピー";
            copy.Name = "copy";
            copy.Click += click;
            contextMenu.Items.Add(copy);

            paste = new ToolStripMenuItem();
            paste.Text = "貼り付け";
            paste.Name = "paste";
            paste.Click += click;
            contextMenu.Items.Add(paste);

            delete = new ToolStripMenuItem();
            delete.Text = "削除";
            delete.Name = "delete";
            delete.Click += click;
            contextMenu.Items.Add(delete);

            contextMenu.Opening += new CancelEventHandler(Menu_Opening);

            // The same strip serves the child while editing and the control while it is painted,
            // so a right-click on either opens it.
            textBox.ContextMenuStrip = contextMenu;
            ContextMenuStrip = contextMenu;
        }
        /// <summary>
        /// コンテキストメニューが表示される直前に発生します。
        /// </summary>
        private void Menu_Opening(object sender, CancelEventArgs e)
        {
            // Focus is taken first so that, in editable styles, OnGotFocus shows the child and its
            // selection is what the menu items act on.
            if (!ContainsFocus) Focus();
            // ListComboBox has no editable text, so no menu is shown.
            if (Style == ValueBoxStyle.ListComboBox)
            {
                e.Cancel = true;
                GC.KeepAlive(this);
                return;
            }
            if (!ReadOnly)
            {
                // Editable numeric values get the calculator dialog instead of the menu: the menu
                // is cancelled, and the dialog starts with the current text and is placed like a
                // drop-down below the box in screen coordinates.
                switch (valueType)
                {
                    case ValueType.Integer:
                    case ValueType.Double:
                        {
                            e.Cancel = true;
                            OnCalculateOpening(EventArgs.Empty);
                            CalculateDialog dlg = new CalculateDialog();
                            dlg.Value = textBox.Text;
                            Size size = dlg.Size;
                            Rectangle rect = BoxBounds;
                            rect = ControlPaint.GetDropDownBounds(RectangleToScreen(rect), size);
                            dlg.Bounds = rect;
                            dlg.Selected += new SelectedValueEventHandler(CalculateDialog_Selected);
                            dlg.Closed += new EventHandler(CalculateDialog_Closed);
                            // Shown modeless with this control as owner; its Selected handler
                            // assigns Value, and its Closed handler raises CalculateClosed.
                            dlg.Show(this);
                            return;
                        }
                }
            }
            // Enables each entry for the current state: copy and cut need a selection and no
            // password masking, cut, paste and delete need an editable box, and paste also depends
            // on Application.Clipboard.IsEnableText().
            foreach (ToolStripMenuItem item in textBox.ContextMenuStrip.Items)
            {
                if (item.Name == "copy")
                    item.Enabled = textBox.SelectionLength > 0 && PasswordChar == '\0';
                else if (item.Name == "cut")
                    item.Enabled = !ReadOnly && textBox.SelectionLength > 0 && PasswordChar == '\0';
                else if (item.Name == "paste")
                    item.Enabled = !ReadOnly && Application.Clipboard.IsEnableText();
                else if (item.Name == "delete")
                    item.Enabled = !ReadOnly && textBox.SelectionLength > 0;
            }
        }
        /// <summary>
        ///  コンテキストメニューのメニューアイテムがクリックされた時に発生します。
        /// </summary>
        private void MenuItem_Click(object sender, EventArgs e)
        {
            // Dispatches on the item's Name; delete replaces the selection with an empty string,
            // which raises ValueChanged like any edit.
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null)
            {
                if (item.Name == "cut")
                    textBox.Cut();
                else if (item.Name == "copy")
                    textBox.Copy();
                else if (item.Name == "paste")
                    textBox.Paste();
                else if (item.Name == "delete")
                    textBox.SelectedText = "";
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// textBoxのTextChangedイベント
        /// </summary>
        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            // Raised immediately unless the user is editing (child enabled) with deferred events
            // on; in that case TextBox_LostFocus raises it once at the end.
            if (!textBox.Enabled || !disabledValueChangedEventsWhileEditing)
                OnValueChanged(e);
        }
        /// <summary>
        /// テキストボックスのLostFocusイベント
        /// </summary>
        private void TextBox_LostFocus(object sender, EventArgs e)
        {
            // Up-down numbers are normalized by reading the clamped value and writing it back, so
            // typed text above the maximum ends up as the maximum's text.
            if (Style == ValueBoxStyle.UpDownBox)
            {
                if (ValueType == ValueType.Integer)
                    ValueInteger = ValueInteger;
                else if (ValueType == ValueType.Double)
                    ValueDouble = ValueDouble;
            }
            // Leaving edit mode: the child is disabled and hidden before Value is reassigned, so
            // from here on text changes raise ValueChanged directly and the box is painted
            // instead.
            this.Invalidate();
            textBox.Enabled = false;
            textBox.Visible = false;
            // Reassigning the same text re-matches it against the items, which updates
            // selectedIndex and raises the selection events for whatever was typed.
            Value = textBox.Text;
            // In deferred mode ValueChanged is raised only if the text differs from when editing
            // began; ValueEditEnd is raised in every case.
            if (disabledValueChangedEventsWhileEditing && textBeforeEditing != textBox.Text)
                OnValueChanged(e);
            OnValueEditEnd(e);
        }
        /// <summary>
        /// テキストボックスのClickイベント
        /// </summary>
        private void TextBox_Click(object sender, EventArgs e)
        {
            // Clicks on the child are reported as clicks on the control.
            this.OnClick(e);
        }
        /// <summary>
        /// ドロップダウンリストボックスのDrawItemイベント
        /// </summary>
        private void DropDownListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            OnDrawItem(e);
        }
        /// <summary>
        /// ドロップダウンリストボックスのSelectedイベント
        /// </summary>
        private void DropDownListBox_Selected(object sender, SelectedIndexEventArgs e)
        {
            // Applies the chosen row through SelectedIndex, so the usual cancellable selection
            // events run, and re-selects the child's text while editing.
            SelectedIndex = e.Index;
            if (textBox.Enabled) textBox.SelectAll();
            OnDropDownSelected(EventArgs.Empty);
        }
        /// <summary>
        /// ドロップダウンリストボックスのClosedイベント
        /// </summary>
        private void DropDownListBox_Closed(object sender, EventArgs e)
        {
            // DroppedDown is cleared before DropDownClosed is raised, so handlers see the closed
            // state.
            droppedDown = false;
            OnDropDownClosed(e);
        }
        /// <summary>
        /// アップダウン時間が来た時に発生するイベントです。
        /// </summary>
        private void UpDownTimer_Tick(object sender, EventArgs e)
        {
            // Counts only while the pressed button is still under the pointer and on the same half
            // it was pressed on.
            if (hotButton && pushButton)
            {
                bool push = pushUpButton;
                if (hotUpButton == push)
                {
                    upDownTimerTickCounter++;
                    int counter = upDownTimerTickCounter;
                    // No repeat for the first 49 ticks, then a step on every 5th tick from tick
                    // 50, then on every tick from 200; at the nominal 10 ms this is about 0.5 s of
                    // delay, then 20 steps a second, then 100 a second after 2 s.
                    if (counter >= 50 && (counter >= 200 || (counter % 5 == 0)))
                    {
                        if (push) OnUp(e);
                        else OnDown(e);
                    }
                }
            }
        }
        /// <summary>
        /// 計算機ダイアログのClosedイベント
        /// </summary>
        private void CalculateDialog_Closed(object sender, EventArgs e)
        {
            OnCalculateClosed(e);
        }
        /// <summary>
        /// 計算機ダイアログのSelectedイベント
        /// </summary>
        private void CalculateDialog_Selected(object sender, SelectedValueEventArgs e)
        {
            // The dialog's value goes through Value, so it is matched against the items and raises
            // the usual events before CalculateSelected.
            Value = e.Value;
            OnCalculateSelected(EventArgs.Empty);
        }
        /// <summary>
        /// ItemsのClearedイベント
        /// </summary>
        private void Items_Cleared(object sender, EventArgs e)
        {
            // Resets the index directly, without SelectedIndexChanging or SelectedIndexChanged,
            // and leaves the value text as it was.
            selectedIndex = -1;
            this.Invalidate();
        }
        #endregion

        #region プロテクテッド メソッド
        /// <summary>
        /// OnPaintイベント
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Paint order: background; title through OnDrawTitle; box frame in a state-dependent
            // look; inner fill; a button for non-TextBox styles; then the caption through
            // OnDrawItem, clipped to the inner area.
            Color backColor = this.BackColor;
            ControlPaint.FillRectangle(e.Graphics, this.ClientRectangle, backColor);
            Rectangle titleBounds, boxBounds;
            GetBounds(out titleBounds, out boxBounds);
            if (!string.IsNullOrEmpty(title) && !BoxOnly)
            {
                Color foreColor;
                // A disabled control grays the title unless TitleAlwaysEnabled is set.
                if (!Enabled && !TitleAlwaysEnabled)
                    foreColor = SystemColors.GrayText;
                else
                    foreColor = ForeColor;
                Color titleBackColor = BackColor;
                DrawItemEventArgs epi = new DrawItemEventArgs(e.Graphics, Font, titleBounds, -1, DrawItemState.None, foreColor, titleBackColor);
                OnDrawTitle(epi);
            }
            TextBoxState textBoxState;
            // Frame state priority: disabled, then read-only, then focused, then hovered, then
            // normal.
            if (!Enabled)
                textBoxState = TextBoxState.Disabled;
            else if (ReadOnly)
                textBoxState = TextBoxState.Readonly;
            else if (ContainsFocus)
                textBoxState = TextBoxState.Selected;
            else
                textBoxState = hotBox ? TextBoxState.Hot : TextBoxState.Normal;
            ControlPaint.DrawTextBox(e.Graphics, boxBounds, textBoxState);
            Rectangle rect = ControlPaint.GetTextBoxItemBounds(boxBounds);
            Color editBackColor = SystemColors.Control;
            ControlPaint.FillRectangle(e.Graphics, rect, editBackColor);
            // Non-TextBox styles draw a button and shrink the caption area to exclude it.
            if (style != ValueBoxStyle.TextBox)
            {
                Rectangle buttonRect = ControlPaint.GetComboBoxButtonBounds(boxBounds);
                ButtonState state;
                if (Enabled && !ReadOnly)
                {
                    // The pressed look shows only while the pointer is over the pressed button
                    // (for up-down, on the same half); the hover look shows only while nothing is
                    // pressed.
                    if (hotButton && pushButton && hotUpButton == pushUpButton)
                        state = ButtonState.Pressed;
                    else if (hotButton && !pushButton)
                        state = ButtonState.Hot;
                    else
                        state = ButtonState.Normal;
                }
                else
                    state = ButtonState.Disabled;
                if (style == ValueBoxStyle.UpDownBox)
                    ControlPaint.DrawUpDownBoxButton(e.Graphics, buttonRect, state, hotUpButton);
                else
                    ControlPaint.DrawComboBoxButton(e.Graphics, buttonRect, state);
                rect = ControlPaint.GetComboBoxItemBounds(boxBounds);
            }
            if (rect.Width > 0 && rect.Height > 0)
            {
                // Clipping keeps owner-drawn or long captions inside the box.
                e.Graphics.IntersectClip(rect);
                DrawItemState drawItemState = DrawItemState.ComboBoxEdit;
                Color textColor = SystemColors.WindowText;
                Color textBackColor = SystemColors.Window;
                if (!Enabled)
                {
                    drawItemState = DrawItemState.ComboBoxEdit | DrawItemState.Disabled;
                    textColor = SystemColors.GrayText;
                    textBackColor = SystemColors.Control;
                }
                else if (ReadOnly)
                {
                    textColor = SystemColors.ControlText;
                    textBackColor = SystemColors.Control;
                }
                else if (Focused && !textBox.Enabled)
                {
                    // Focused without editing, as with ListComboBox, paints the caption
                    // highlighted like a selected combo box.
                    drawItemState = DrawItemState.ComboBoxEdit | DrawItemState.Focus;
                    textColor = SystemColors.HighlightText;
                    textBackColor = SystemColors.Highlight;
                }
                // The selected index is passed so OnDrawItem and DrawItem handlers can render the
                // current item; -1 means the caption comes from Value.
                DrawItemEventArgs dei = new DrawItemEventArgs(e.Graphics, Font, rect, SelectedIndex, drawItemState, textColor, textBackColor);
                OnDrawItem(dei);
            }
            base.OnPaint(e);
        }
        /// <summary>
        /// MouseMoveイベント
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point pt = e.Location;
            // Recomputes the hover flags: for ListComboBox the whole box counts as the button,
            // ComboBox uses the button rectangle, and UpDownBox also records whether the pointer
            // is on the button's upper half.
            bool newHotBox = BoxBounds.Contains(pt);
            bool newHotButton = false;
            bool newHotUpButton = false;
            if (Style == ValueBoxStyle.ComboBox)
            {
                Point pt2 = e.Location;
                newHotButton = ControlPaint.GetComboBoxButtonBounds(BoxBounds).Contains(pt2);
            }
            else if (Style == ValueBoxStyle.ListComboBox)
            {
                newHotButton = newHotBox;
            }
            else if (Style == ValueBoxStyle.UpDownBox)
            {
                Rectangle rect = ControlPaint.GetComboBoxButtonBounds(BoxBounds);
                Point pt2 = e.Location;
                newHotButton = rect.Contains(pt2);
                // Example: a 20-unit-high button rectangle at Y 1 makes Y 1 to 10 the up half and
                // the rest the down half.
                rect.Height = rect.Height / 2;
                Point pt3 = e.Location;
                newHotUpButton = rect.Contains(pt3);
            }
            // Refresh repaints synchronously, and is called only when a flag actually changed.
            if (hotButton != newHotButton || hotBox != newHotBox || hotUpButton != newHotUpButton)
            {
                hotBox = newHotBox;
                hotButton = newHotButton;
                hotUpButton = newHotUpButton;
                Refresh();
            }
        }
        /// <summary>
        /// MouseLeaveイベント
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving resets all hover and press state and stops auto-repeat, so OnMouseUp then
            // finds no armed press to act on.
            if (hotBox || hotButton || pushBox || pushButton)
            {
                hotBox = false;
                hotButton = false;
                hotUpButton = false;
                pushBox = false;
                pushButton = false;
                pushUpButton = false;
                if (upDownTimer.Enabled) upDownTimer.Stop();
                Refresh();
            }
        }
        /// <summary>
        /// MouseDownイベント
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the left button on an editable box arms a press; a button press also starts
            // auto-repeat for UpDownBox, with the tick count reset.
            if (e.Button == MouseButtons.Left && !ReadOnly)
            {
                if (hotButton)
                {
                    pushButton = true;
                    pushUpButton = hotUpButton;
                    if (Style == ValueBoxStyle.UpDownBox)
                    {
                        upDownTimerTickCounter = 0;
                        upDownTimer.Start();
                    }
                    Refresh();
                }
                else if (hotBox)
                {
                    pushBox = true;
                    Refresh();
                }
            }
        }
        /// <summary>
        /// MouseUpイベント
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                // A release over the pressed button acts: UpDownBox performs one step only if
                // auto-repeat has not started (fewer than 50 ticks), while ComboBox and
                // ListComboBox open the drop-down.
                if (hotButton && pushButton)
                {
                    if (Style == ValueBoxStyle.UpDownBox)
                    {
                        bool push = pushUpButton;
                        if (hotUpButton == push && upDownTimerTickCounter < 50)
                        {
                            if (push) OnUp(EventArgs.Empty);
                            else OnDown(EventArgs.Empty);
                        }
                    }
                    else
                        OnDropDown(EventArgs.Empty);
                }
                else if (hotBox && pushBox && textBox.Enabled)
                {
                    // A release inside the visible child editor, after a press in the box, is
                    // reported as a Click.
                    Point pt = e.Location;
                    if (textBox.Bounds.Contains(pt))
                        this.OnClick(EventArgs.Empty);
                }
                // Press state is cleared and the timer stopped on every left release.
                pushBox = false;
                pushButton = false;
                pushUpButton = false;
                if (upDownTimer.Enabled) upDownTimer.Stop();
                Refresh();
            }
        }
        /// <summary>
        /// MouseWheelイベント
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!ReadOnly)
            {
                Rectangle titleBounds, boxBounds;
                GetBounds(out titleBounds, out boxBounds);
                Point pt2 = e.Location;
                // Only wheel turns over the box act: turning down selects the next item or steps
                // down, turning up selects the previous item or steps up, and TextBox style
                // consumes the event without acting.
                if (boxBounds.Contains(pt2))
                {
                    if (e.Delta < 0)
                    {
                        if (Style == ValueBoxStyle.ComboBox || Style == ValueBoxStyle.ListComboBox)
                            OnNextItem(EventArgs.Empty);
                        else if (Style == ValueBoxStyle.UpDownBox)
                            OnDown(EventArgs.Empty);
                    }
                    else if (e.Delta > 0)
                    {
                        if (Style == ValueBoxStyle.ComboBox || Style == ValueBoxStyle.ListComboBox)
                            OnPrevItem(EventArgs.Empty);
                        else if (Style == ValueBoxStyle.UpDownBox)
                            OnUp(EventArgs.Empty);
                    }
                    // Marking the event handled stops it from being passed on to the default wheel
                    // handling.
                    HandledMouseEventArgs hme = e as HandledMouseEventArgs;
                    if (hme != null) hme.Handled = true;
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// GotFocusイベント
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            this.Invalidate();
            // Editable styles enter edit mode: the child is laid over the box, its starting text
            // remembered, then shown, focused and fully selected; ListComboBox stays painted and
            // is only highlighted.
            if (Style == ValueBoxStyle.TextBox ||
                Style == ValueBoxStyle.ComboBox ||
                Style == ValueBoxStyle.UpDownBox)
            {
                LayoutTextBox();
                // Captured before the child is enabled; TextBox_LostFocus compares against this
                // text.
                textBeforeEditing = textBox.Text;
                textBox.Enabled = true;
                textBox.Visible = true;
                textBox.Focus();
                textBox.SelectAll();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// LostFocusイベント
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            this.Invalidate();
        }
        /// <summary>
        /// Resizeイベント
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Only while editing; the hidden child is laid out again on the next focus.
            if (textBox.Enabled) LayoutTextBox();
        }
        /// <summary>
        /// ImeModeChangedイベント
        /// </summary>
        protected override void OnImeModeChanged(EventArgs e)
        {
            base.OnImeModeChanged(e);
            // Numeric value types keep the child's IME disabled regardless of the control's mode.
            if (valueType == ValueType.Text)
                textBox.ImeMode = ImeMode;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// コマンド キーを処理します。
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Arrow keys are consumed before the child sees them: Up and Down change the item or
            // step for the combo and up-down styles, and Left and Right act only for ListComboBox;
            // read-only boxes pass every key on.
            if (!ReadOnly)
            {
                if (keyData == Keys.Down)
                {
                    if (Style == ValueBoxStyle.ComboBox || Style == ValueBoxStyle.ListComboBox)
                    {
                        OnNextItem(EventArgs.Empty);
                        return true;
                    }
                    else if (Style == ValueBoxStyle.UpDownBox)
                    {
                        OnDown(EventArgs.Empty);
                        return true;
                    }
                }
                else if (keyData == Keys.Up)
                {
                    if (Style == ValueBoxStyle.ComboBox || Style == ValueBoxStyle.ListComboBox)
                    {
                        OnPrevItem(EventArgs.Empty);
                        return true;
                    }
                    else if (Style == ValueBoxStyle.UpDownBox)
                    {
                        OnUp(EventArgs.Empty);
                        return true;
                    }
                }
                else if (keyData == Keys.Right)
                {
                    if (Style == ValueBoxStyle.ListComboBox)
                    {
                        OnNextItem(EventArgs.Empty);
                        return true;
                    }
                }
                else if (keyData == Keys.Left && Style == ValueBoxStyle.ListComboBox)
                {
                    OnPrevItem(EventArgs.Empty);
                    return true;
                }
            }
            // Other keys, and arrows for styles without a mapping such as Up in TextBox style,
            // continue through normal processing.
            return base.ProcessCmdKey(ref msg, keyData);
        }
        /// <summary>
        /// ScaleControlイベント
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            // Unit-valued settings are scaled with the control when both size and location are
            // scaled; with factor 1.5, TitleWidth 40 becomes 60, ItemHeight 16 becomes 24 and
            // DropDownMaximumHeight 300 becomes 450.
            if (specified == BoundsSpecified.All)
            {
                // Only a positive TitleWidth is scaled, so -1 keeps meaning automatic; a zero
                // DropDownWidth stays zero and so stays automatic.
                if (titleWidth > 0)
                {
                    double val = factor.Width;
                    titleWidth = (int)System.Math.Round((float)titleWidth * val);
                }
                {
                    double val = factor.Height;
                    itemHeight = (int)System.Math.Round((float)itemHeight * val);
                }
                {
                    double val = factor.Width;
                    dropDownWidth = (int)System.Math.Round((float)dropDownWidth * val);
                }
                {
                    double val = factor.Height;
                    dropDownMinimumHeight = (int)System.Math.Round((float)dropDownMinimumHeight * val);
                }
                {
                    double val = factor.Height;
                    dropDownMaximumHeight = (int)System.Math.Round((float)dropDownMaximumHeight * val);
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ValueChangedイベントを発生させます。
        /// </summary>
        protected virtual void OnValueChanged(EventArgs e)
        {
            // Raised from the child's TextChanged, from TextBox_LostFocus in deferred mode, and
            // from OnUp and OnDown.
            if (ValueChanged != null) ValueChanged(this, e);
        }
        /// <summary>
        /// SelectedIndexChangingイベントを発生させます。
        /// </summary>
        protected virtual void OnSelectedIndexChanging(CancelEventArgs e)
        {
            // Handlers may set Cancel to veto a selection change before anything is modified.
            if (SelectedIndexChanging != null) SelectedIndexChanging(this, e);
        }
        /// <summary>
        /// SelectedIndexChangedイベントを発生させます。
        /// </summary>
        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedIndexChanged != null) SelectedIndexChanged(this, e);
        }
        /// <summary>
        /// ValueEditEndイベントを発生させます。
        /// </summary>
        protected virtual void OnValueEditEnd(EventArgs e)
        {
            if (ValueEditEnd != null) ValueEditEnd(this, e);
        }
        /// <summary>
        /// DropDownイベントを発生させます。
        /// </summary>
        protected virtual void OnDropDown(EventArgs e)
        {
            // Clears any overflow tooltip first, then lets DropDown handlers run before the
            // built-in list opens.
            SetToolTipText(null);
            if (DropDown != null) DropDown(this, e);
            if (!ownerDropDown)
            {
                // A first item of type ValueBoxItemWithCategory selects the categorized list,
                // which is filled from each item's Category and Name.
                if (items.Count > 0 && items[0] is ValueBoxItemWithCategory)
                {
                    DropDownFormListBoxWithCategory ddflb = new DropDownFormListBoxWithCategory();
                    foreach (ValueBoxItemWithCategory item in items)
                        ddflb.AddItem(item.Category, item.Name);
                    ddflb.SelectedIndex = SelectedIndex;
                    ddflb.Selected += new SelectedIndexEventHandler(DropDownListBox_Selected);
                    ddflb.Closed += new EventHandler(DropDownListBox_Closed);
                    Rectangle rect = BoxBounds;
                    rect = RectangleToScreen(rect);
                    ddflb.CalcBounds(rect);
                    ddflb.Show(this);
                    droppedDown = true;
                }
                else
                {
                    DropDownFormListBox ddflb = new DropDownFormListBox();
                    ddflb.MinimumHeight = dropDownMinimumHeight;
                    ddflb.MaximumHeight = dropDownMaximumHeight;
                    // Width 0 means every item is measured; the row height comes from ItemHeight,
                    // and rows are drawn back through OnDrawItem.
                    int width = dropDownWidth;
                    int maxWidth = (width == 0) ? GetMaxDropDownItemWidth() : width;
                    int height = itemHeight;
                    ddflb.SetDropDownOwnerDrawItems(items.Count, maxWidth, height);
                    int selectedIndex;
                    // ComboBox highlights the nearest match for the typed text, from FindNearItem;
                    // the other styles highlight the current selection.
                    if (Style == ValueBoxStyle.ComboBox)
                        selectedIndex = FindNearItem(Value);
                    else
                        selectedIndex = SelectedIndex;
                    ddflb.SelectedIndex = selectedIndex;
                    ddflb.DrawItem += new DrawItemEventHandler(DropDownListBox_DrawItem);
                    ddflb.Selected += new SelectedIndexEventHandler(DropDownListBox_Selected);
                    ddflb.Closed += new EventHandler(DropDownListBox_Closed);
                    Rectangle rect = BoxBounds;
                    rect = RectangleToScreen(rect);
                    // The list is positioned from the box's screen rectangle, and DroppedDown is
                    // set once it is shown.
                    ddflb.CalcBounds(rect);
                    ddflb.Show(this);
                    droppedDown = true;
                }
            }
        }
        /// <summary>
        /// DropDownClosedイベントを発生させます。
        /// </summary>
        protected virtual void OnDropDownClosed(EventArgs e)
        {
            if (DropDownClosed != null) DropDownClosed(this, e);
        }
        /// <summary>
        /// DropDownSelectedイベントを発生させます。
        /// </summary>
        protected virtual void OnDropDownSelected(EventArgs e)
        {
            if (DropDownSelected != null) DropDownSelected(this, e);
        }
        /// <summary>
        /// NextItemイベントを発生させます。
        /// </summary>
        protected virtual void OnNextItem(EventArgs e)
        {
            // NextItem handlers run first; without OwnerDropDown the selection then advances by
            // one and stops at the last item without wrapping.
            if (NextItem != null) NextItem(this, e);
            if (!ownerDropDown)
            {
                if (SelectedIndex >= 0 && SelectedIndex < items.Count)
                {
                    if (SelectedIndex + 1 < items.Count)
                        SelectedIndex = SelectedIndex + 1;
                }
                else
                {
                    // With no valid selection the nearest match to the current text is chosen,
                    // else the first item; text "ap" with values apple and apricot selects 0.
                    int index = FindNearItem(Value);
                    if (index >= 0)
                        SelectedIndex = index;
                    else if (items.Count > 0)
                        SelectedIndex = 0;
                }
                // Selecting all of the child's text lets the next keystroke replace the chosen
                // value.
                SelectAll();
            }
        }
        /// <summary>
        /// PrevItemイベントを発生させます。
        /// </summary>
        protected virtual void OnPrevItem(EventArgs e)
        {
            if (PrevItem != null) PrevItem(this, e);
            if (!ownerDropDown)
            {
                if (SelectedIndex >= 0 && SelectedIndex < items.Count)
                {
                    if (SelectedIndex - 1 >= 0)
                        SelectedIndex = SelectedIndex - 1;
                }
                else
                {
                    // Mirrors OnNextItem; with no near match the last item is chosen instead of
                    // the first.
                    int index = FindNearItem(Value);
                    if (index >= 0)
                        SelectedIndex = index;
                    else if (items.Count > 0)
                        SelectedIndex = items.Count - 1;
                }
                SelectAll();
            }
        }
        /// <summary>
        /// アップを行います。
        /// </summary>
        protected virtual void OnUp(EventArgs e)
        {
            // Only Integer and Double values step; Text values are left unchanged.
            if (ValueType == ValueType.Integer)
            {
                // At the maximum, with bounds active, the value stays and is only reselected.
                // Example with bounds 0..10 and pitch 3: 6 becomes 9, 9 becomes 12 and is clamped
                // to 10 by the setter, and 10 stays 10.
                if (UpDownMinimum < UpDownMaximum && ValueInteger == UpDownMaximum)
                    SelectAll();
                else
                {
                    // Reads the clamped current value, adds the pitch and writes it through the
                    // clamping setter and Value.
                    ValueInteger += UpDownPitch;
                    SelectAll();
                    // In deferred mode the child's TextChanged is suppressed while editing, so the
                    // step raises ValueChanged itself.
                    if (DisabledValueChangedEventsWhileEditing)
                        OnValueChanged(e);
                }
            }
            else if (ValueType == ValueType.Double)
            {
                if (UpDownMinimum < UpDownMaximum && ValueDouble == UpDownMaximum)
                    SelectAll();
                else
                {
                    // The integer pitch is widened to double, so 2.5 with pitch 1 becomes 3.5.
                    double ofs = UpDownPitch;
                    ValueDouble += ofs;
                    SelectAll();
                    if (DisabledValueChangedEventsWhileEditing)
                        OnValueChanged(e);
                }
            }
        }
        /// <summary>
        /// ダウンを行います。
        /// </summary>
        protected virtual void OnDown(EventArgs e)
        {
            if (ValueType == ValueType.Integer)
            {
                // The lower-bound test needs only the bounds to differ, matching the clamping
                // rules, so with minimum above maximum stepping still stops at the minimum.
                if (UpDownMinimum != UpDownMaximum && ValueInteger == UpDownMinimum)
                    SelectAll();
                else
                {
                    // Example with bounds 0..10 and pitch 3: 2 becomes -1, which is clamped to 0,
                    // and the next step finds 0 and stops.
                    ValueInteger -= UpDownPitch;
                    SelectAll();
                    if (DisabledValueChangedEventsWhileEditing)
                        OnValueChanged(e);
                }
            }
            else if (ValueType == ValueType.Double)
            {
                if (UpDownMinimum != UpDownMaximum && ValueDouble == UpDownMinimum)
                    SelectAll();
                else
                {
                    double ofs = UpDownPitch;
                    ValueDouble -= ofs;
                    SelectAll();
                    if (DisabledValueChangedEventsWhileEditing)
                        OnValueChanged(e);
                }
            }
        }
        /// <summary>
        /// MeasureItemイベントを発生させます。
        /// </summary>
        protected virtual void OnMeasureItem(MeasureItemEventArgs e)
        {
            // Owner mode leaves ItemWidth to MeasureItem handlers; otherwise the width is measured
            // from the item text with its suffix, using image or color layout when those arrays
            // are set.
            if (ownerDrawItem)
            {
                if (MeasureItem != null) MeasureItem(this, e);
            }
            else
            {
                string text = GetDisplayItemText(e.Index);
                Size itemSize = new Size();
                if (IsShowImage())
                    itemSize = ControlPaint.MeasureImageItem(GetImage(e.Index), text, Font);
                else if (IsShowColor())
                    itemSize = ControlPaint.MeasureColorItem(text, Font);
                else
                    itemSize = ControlPaint.MeasureTextItem(text, Font);
                e.ItemWidth = itemSize.Width;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// DrawItemイベントを発生させます。
        /// </summary>
        protected virtual void OnDrawItem(DrawItemEventArgs e)
        {
            // Owner mode hands every draw, the box caption and the list rows alike, to DrawItem
            // handlers.
            if (ownerDrawItem)
            {
                if (DrawItem != null) DrawItem(this, e);
            }
            else
            {
                // ComboBoxEdit marks the caption inside the box, drawn from GetDisplayText; list
                // rows use GetDisplayItemText, which adds suffixes.
                if (e.State.HasFlag(DrawItemState.ComboBoxEdit))
                {
                    Color foreColor = e.ForeColor;
                    // The placeholder is grayed only when EmptyValueDispleyGrayText is set,
                    // nothing is selected, Value is empty and a placeholder text exists.
                    if (emptyValueDispleyGrayText && (e.Index < 0 || e.Index >= items.Count) && string.IsNullOrEmpty(Value))
                    {
                        if (!string.IsNullOrEmpty(emptyValueDispleyText))
                            foreColor = SystemColors.GrayText;
                    }
                    string text = GetDisplayText(e.Index);
                    if (IsShowImage())
                        ControlPaint.DrawImageItem(e.Graphics, GetImage(e.Index), text, e.Font, e.Bounds, foreColor, e.BackColor);
                    else if (IsShowColor())
                        ControlPaint.DrawColorItem(e.Graphics, DrawColorType.Normal, GetColor(e.Index), text, e.Font, e.Bounds, foreColor, e.BackColor);
                    else
                        ControlPaint.DrawTextItem(e.Graphics, text, e.Font, e.Bounds, foreColor, e.BackColor, TextAlign);
                    e.DrawFocusRectangle();
                    // The tooltip carries the full caption only while its measured width exceeds
                    // the box and the child editor is hidden; otherwise any tip is cleared.
                    if (showToolTipWhenOverflow)
                    {
                        Size size = new Size();
                        if (IsShowImage())
                            size = ControlPaint.MeasureImageItem(GetImage(e.Index), text, Font);
                        else if (IsShowColor())
                            size = ControlPaint.MeasureColorItem(text, Font);
                        else
                            size = ControlPaint.MeasureTextItem(text, Font);
                        if (size.Width > e.Bounds.Width && !textBox.Visible)
                            SetToolTipText(text);
                        else
                            SetToolTipText(null);
                    }
                }
                else if (e.Index >= 0)
                {
                    // List rows with a negative index are not drawn.
                    if (IsShowImage())
                        ControlPaint.DrawImageItem(e.Graphics, GetImage(e.Index), GetDisplayItemText(e.Index), e.Font, e.Bounds, e.ForeColor, e.BackColor);
                    else if (IsShowColor())
                        ControlPaint.DrawColorItem(e.Graphics, DrawColorType.Normal, GetColor(e.Index), GetDisplayItemText(e.Index), e.Font, e.Bounds, e.ForeColor, e.BackColor);
                    else
                        ControlPaint.DrawTextItem(e.Graphics, GetDisplayItemText(e.Index), e.Font, e.Bounds, e.ForeColor, e.BackColor, TextAlign);
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// DrawTitleイベントを発生させます。
        /// </summary>
        protected virtual void OnDrawTitle(DrawItemEventArgs e)
        {
            if (ownerDrawTitle)
            {
                if (DrawTitle != null) DrawTitle(this, e);
            }
            else
            {
                // The title rectangle is widened by one device unit before the title text is drawn
                // in the given color.
                Rectangle rect = e.Bounds;
                rect.Width = rect.Width + Application.DpiHelper.ToDevice(1);
                Color foreColor = e.ForeColor;
                string text = title;
                ControlPaint.DrawTextItem(e.Graphics, text, e.Font, rect, foreColor);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// CalculateOpeningイベントを発生させます。
        /// </summary>
        protected virtual void OnCalculateOpening(EventArgs e)
        {
            // Raised from Menu_Opening just before the calculator dialog is created.
            if (CalculateOpening != null) CalculateOpening(this, e);
        }
        /// <summary>
        /// CalculateClosedイベントを発生させます。
        /// </summary>
        protected virtual void OnCalculateClosed(EventArgs e)
        {
            if (CalculateClosed != null) CalculateClosed(this, e);
        }
        /// <summary>
        /// CalculateSelectedイベントを発生させます。
        /// </summary>
        protected virtual void OnCalculateSelected(EventArgs e)
        {
            if (CalculateSelected != null) CalculateSelected(this, e);
        }
        #endregion

        #region プロテクテッド メソッド
        /// <summary>
        /// Disposeメソッド
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposeManagedResources)
        {
            // Managed disposal releases the context menu and tooltip through WhenDispose, and the
            // finally block still runs base disposal if that throws.
            if (disposeManagedResources)
            {
                try { WhenDispose(); }
                finally { base.Dispose(true); }
            }
            else
                base.Dispose(false);
        }
        #endregion
    }
}
