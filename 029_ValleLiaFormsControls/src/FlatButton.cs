/*
 * A label-based push button that paints its own face, image or colour swatch, text and drop-down
 * arrow, and raises ButtonClick from its own mouse handling instead of Label's click. Visual
 * property setters store a field and call Invalidate, so OnPaint rebuilds everything from the
 * fields each time. OnPaint picks a ButtonState, lets GetBounds split the client area into image,
 * text and arrow rectangles, then draws border, arrow, icon and text in that order. The mouse
 * handlers keep hot and mouseDown in step and call OnButtonClick on a left release over the
 * enabled control.
 */
using static ValleLia.Application;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ValleLia.Forms.Controls
{
  using ValleLia.Tools;
  using SystemColors = System.Drawing.SystemColors;

  [Designer(typeof(FlatButtonDesigner))]
  [DefaultProperty("Name")]
  [DefaultEvent("ButtonClick")]
  public class FlatButton : Label, IHelpTopic
  {
    /// <summary>
    /// Chosen in OnPaint in this priority: Disabled first, then Checked shown as Pressed, then hot
    /// with the mouse held shown as Pressed, then hot alone, else Normal.
    /// </summary>
    public enum ButtonState
    {
      Normal,
      Hot,
      Pressed,
      Disabled,
    }
    /// <summary>
    /// Only Auto, Near, Center and Far have cases in DrawText and DrawString. Aliases equal to
    /// those behave the same. Members with their own values 4 to 12 match no case, so they draw at
    /// the left horizontally and at the top vertically.
    /// </summary>
    public enum TextAlignment
    {
      Auto,
      Near,
      Center,
      Far,
      // the names that callers write for Near, Center and Far
      Left = Near, Right = Far, far = Far, BottomRight = Far, MiddleCenter = Center,
      Leading = Near, MiddleLeft = Near, MiddleRight = Far,
      BottomCenter = 4,
      BoxCenter = 5,
      CENTER = Center,
      CenterAlignment = 6,
      CenterMiddle = 7,
      End = 8,
      Full = 9,
      LeftAlignment = 10,
      Middle = 11,
      NEAR = Near,
      RightMiddle = 12,
      center = Center,
    }

    readonly PushButtonState buttonState;
    string helpTopic;
    string buttonText;
    string buttonImageKey;
    bool flatStyle;
    bool dropDownButtonFlatStyle;
    bool showText;
    bool showImage;
    bool largeImage;
    bool vertical;
    bool dropDownButton;
    bool dropDownMarkAlignmentBottom;
    /// <summary>
    /// Both start as Auto, the enum's first member, which matches their DefaultValue attributes.
    /// </summary>
    TextAlignment textHorizontalAlignment;
    TextAlignment textVerticalAlignment;
    bool clipText;
    bool @checked;
    bool checkOnClick;
    bool showDisableChecked;
    bool showColorIcon;
    /// <summary>
    /// Starts as Color.Empty, for which DrawColorIcon draws nothing.
    /// </summary>
    Color iconColor;
    bool textSingleLine;
    bool imageToRight;
    int imageOffset;
    int dropDownMarkButtonSize;
    /// <summary>
    /// hot is true while the pointer is inside the client area. mouseDown is true from a left press
    /// made while hot until the release or the mouse leaving.
    /// </summary>
    bool hot;
    bool mouseDown;
    bool captionButtonMode;
    bool causesValidation;
    /// <summary>
    /// Sets only the fields whose defaults are not the type's zero value, matching the DefaultValue
    /// attributes on their properties. If an assignment throws, the partly built control is
    /// disposed before the exception leaves.
    /// </summary>
    public FlatButton()
    {
      bool success = false;

      try
      {
        buttonState = PushButtonState.Normal;
        helpTopic = "";
        buttonText = "";
        buttonImageKey = "";
        flatStyle = true;
        dropDownButtonFlatStyle = true;
        showText = true;
        success = true;
      }
      finally
      {
        if (!success)
        {
          Dispose(true);
        }
      }
    }

    /// <summary>
    /// Raised by OnButtonClick after a left press and release inside the control, not by Label's
    /// Click.
    /// </summary>
    [Category("1.アクション")]
    [Description("ボタンクリック")]
    public event EventHandler ButtonClick;
    /// <summary>
    /// Raised only when Checked really changes value, whether it is set in code or toggled by
    /// CheckOnClick.
    /// </summary>
    [Category("1.アクション")]
    [Description("チェックの切り替え")]
    public event EventHandler CheckedChange;

    /// <summary>
    /// Name and the layout and style members below are redeclared only to attach designer category,
    /// description and visibility attributes. Each one reads and writes the base member unchanged.
    /// </summary>
    [Category("0.名前")]
    [Browsable(true)]
    [Description("コントロールの名前を取得または設定します。")]
    public new string Name { get => base.Name; set => base.Name = value; }

    [Category("1.配置")]
    [Browsable(true)]
    [Localizable(true)]
    [Description("コンテナーの左上隅に対する相対座標として、コントロールの左上隅の座標を取得または設定します。")]
    public new Point Location { get => base.Location; set => base.Location = value; }

    [Category("1.配置")]
    [Browsable(true)]
    [Localizable(true)]
    [Description("コントロールの高さと幅を取得または設定します。")]
    public new Size Size { get => base.Size; set => base.Size = value; }

    [Category("1.配置")]
    [Browsable(true)]
    [Localizable(true)]
    [Description("コントロール間の空白を取得または設定します。")]
    public new Padding Margin { get => base.Margin; set => base.Margin = value; }

    [Category("1.配置")]
    [Browsable(true)]
    [Description("コントロールがバインドされるコンテナーの端を取得または設定し、親のサイズ変更時に、コントロールのサイズがどのように変化するかを決定します。")]
    public override AnchorStyles Anchor { get => base.Anchor; set => base.Anchor = value; }

    [Category("1.配置")]
    [Browsable(true)]
    [Description("コントロールの境界のうち、親コントロールにドッキングする境界を取得または設定します。また、コントロールのサイズが親コントロール内でどのように変化するかを決定します。")]
    public override DockStyle Dock { get => base.Dock; set => base.Dock = value; }

    [Category("2.スタイル")]
    [Browsable(true)]
    [Description("コントロールがユーザーとの対話に応答できるかどうかを示す値を取得または設定します。")]
    public new bool Enabled { get => base.Enabled; set => base.Enabled = value; }

    [Category("2.スタイル")]
    [Browsable(true)]
    [Description("コントロールとそのすべての子コントロールが表示されているかどうかを示す値を取得または設定します。")]
    public new bool Visible { get => base.Visible; set => base.Visible = value; }


    /// <summary>
    /// When true, DrawBorder paints no frame in the Normal or Disabled state, so the button shows
    /// only its background until it is hovered, pressed or checked.
    /// </summary>
    [Category("2.スタイル")]
    [Browsable(true)]
    [Description("フラットスタイル表示にするかを取得、設定します。")]
    [DefaultValue(true)]
    public bool FlatStyle
    {
      get => flatStyle;
      set
      {
        flatStyle = value;
        Invalidate();
      }
    }

    [Category("2.スタイル")]
    [Browsable(true)]
    [Description("ドロップダウンボタン表示にするかを取得、設定します。")]
    [DefaultValue(false)]
    public bool DropDownButton
    {
      get => dropDownButton;
      set
      {
        dropDownButton = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Matters only while FlatStyle is true. Setting it to false gives the arrow area its own frame
    /// in the Normal and Disabled states; see DrawDropDown.
    /// </summary>
    [Category("2.スタイル")]
    [Browsable(true)]
    [Description("ドロップダウンボタンフラットスタイルを取得、設定します。")]
    [DefaultValue(true)]
    public bool DropDownButtonFlatStyle
    {
      get => dropDownButtonFlatStyle;
      set
      {
        dropDownButtonFlatStyle = value;
        Invalidate();
      }
    }

    /// <summary>
    /// When true, the arrow sits in a strip along the bottom edge instead of a column at the right,
    /// and GetBounds takes the space from the text height instead of its width.
    /// </summary>
    [Category("2.スタイル")]
    [Browsable(true)]
    [Description("ドロップダウンマークを下に配置するかを取得、設定します。")]
    [DefaultValue(false)]
    public bool DropDownMarkAlignmentBottom
    {
      get => dropDownMarkAlignmentBottom;
      set
      {
        dropDownMarkAlignmentBottom = value;
        Invalidate();
      }
    }
    /// <summary>
    /// Height of the bottom strip or width of the right column for the arrow, used as given without
    /// DPI scaling. Zero or less uses SystemInformation.VerticalScrollBarWidth.
    /// </summary>
    [Category("2.スタイル")]
    [Browsable(true)]
    [Description("ドロップダウンマークのボタンサイズを取得、設定します。")]
    [DefaultValue(0)]
    public int DdropDownMarkButtonSize
    {
      get => dropDownMarkButtonSize;
      set
      {
        dropDownMarkButtonSize = value;
        Invalidate();
      }
    }

    [Category("3.テキスト")]
    [Browsable(true)]
    [Description("テキストの表示非表示を取得、設定します。")]
    [DefaultValue(true)]
    public bool ShowText
    {
      get => showText;
      set
      {
        showText = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Kept apart from Label.Text. Drawing and GetTextOverLength read it through the virtual
    /// GetButtonText, so a subclass can supply other text.
    /// </summary>
    [Category("3.テキスト")]
    [Browsable(true)]
    [Localizable(true)]
    [Description("ボタンのテキストを取得、設定します。")]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
    [DefaultValue("")]
    public string ButtonText
    {
      get => buttonText;
      set
      {
        buttonText = value;
        Invalidate();
      }
    }

    [Category("3.テキスト")]
    [Browsable(true)]
    [Description("テキストの水平位置を取得、設定します。")]
    [DefaultValue(TextAlignment.Auto)]
    public TextAlignment TextHorizontalAlignment
    {
      get => textHorizontalAlignment;

      set
      {
        textHorizontalAlignment = value;
        Invalidate();
      }
    }

    [Category("3.テキスト")]
    [Browsable(true)]
    [Description("テキストの垂直位置を取得、設定します。")]
    [DefaultValue(TextAlignment.Auto)]
    public TextAlignment TextVerticalAlignment
    {
      get => textVerticalAlignment;

      set
      {
        textVerticalAlignment = value;
        Invalidate();
      }
    }

    /// <summary>
    /// False adds NoClipping and NoFullWidthCharacterBreak in DrawText, so text may spill past its
    /// rectangle. The DrawString path used in caption mode ignores this setting.
    /// </summary>
    [Category("3.テキスト")]
    [Browsable(true)]
    [Description("テキストのクリップを取得、設定します。")]
    [DefaultValue(false)]
    public bool ClipText
    {
      get => clipText;
      set
      {
        clipText = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Adds SingleLine in DrawText only; the DrawString path ignores it.
    /// </summary>
    [Category("3.テキスト")]
    [Browsable(true)]
    [Description("横幅を超える文字列を改行しない取得または設定します。")]
    [DefaultValue(false)]
    public bool TextSingleLine
    {
      get => textSingleLine;
      set
      {
        textSingleLine = value;
        Invalidate();
      }
    }

    [Category("4.アイコン")]
    [Browsable(true)]
    [Description("イメージの表示非表示を取得、設定します。")]
    [DefaultValue(false)]
    public bool ShowImage
    {
      get => showImage;
      set
      {
        showImage = value;
        Invalidate();
      }
    }

    [Category("4.アイコン")]
    [Browsable(true)]
    [Description("ボタンのイメージキーを取得、設定します。")]
    [DefaultValue("")]
    public string ButtonImageKey
    {
      get => buttonImageKey;
      set
      {
        buttonImageKey = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Selects the large image collection for ButtonImageKey. It also selects the 32-unit fallback
    /// size and the 30-unit swatch instead of 16 and 14.
    /// </summary>
    [Category("4.アイコン")]
    [Browsable(true)]
    [Description("イメージサイズを取得、設定します。")]
    [DefaultValue(false)]
    public bool LargeImage
    {
      get => largeImage;
      set
      {
        largeImage = value;
        Invalidate();
      }
    }

    /// <summary>
    /// OnPaint draws the swatch only when ShowImage is false, so ShowImage wins when both are set.
    /// </summary>
    [Category("4.アイコン")]
    [Browsable(true)]
    [Description("色アイコンを表示するかを取得または設定します。イメージとは排他利用となります。")]
    [DefaultValue(false)]
    public bool ShowColorIcon
    {
      get => showColorIcon;
      set
      {
        showColorIcon = value;
        Invalidate();
      }
    }

    [Category("4.アイコン")]
    [Browsable(true)]
    [Description("色アイコンの色を取得または設定します。")]
    [DefaultValue(typeof(Color), "")]
    public Color IconColor
    {
      get => iconColor;
      set
      {
        iconColor = value;
        Invalidate();
      }
    }

    /// <summary>
    /// With text shown, this puts the image in a band at the top of the inner area and the text
    /// below it. Auto horizontal alignment then centres the text.
    /// </summary>
    [Category("4.アイコン")]
    [Browsable(true)]
    [Description("イメージをテキストの上に配置するかを取得、設定します。")]
    [DefaultValue(false)]
    public bool Vertical
    {
      get => vertical;
      set
      {
        vertical = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Used only in the horizontal layout. The image moves to the inner right edge, and the text
    /// keeps its left edge but still loses the image width.
    /// </summary>
    [Category("4.アイコン")]
    [Browsable(true)]
    [Description("アイコンを右に配置するかを取得、設定します。")]
    [DefaultValue(false)]
    public bool ImageToRight
    {
      get => imageToRight;
      set
      {
        imageToRight = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Scaled with DpiHelper and used only in the horizontal layout, as a gap from the inner left
    /// edge, or from the inner right edge when ImageToRight is set.
    /// </summary>
    [Category("4.アイコン")]
    [Browsable(true)]
    [Description("アイコンのオフセットを取得、設定します。")]
    [DefaultValue(0)]
    public int ImageOffset
    {
      get => imageOffset;
      set
      {
        imageOffset = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Assigning the current value does nothing. A change repaints and raises CheckedChange.
    /// </summary>
    [Category("5.チェック")]
    [Browsable(true)]
    [Description("チェックのON/OFFを取得、設定します。")]
    [DefaultValue(false)]
    public bool Checked
    {
      get => @checked;
      set
      {
        if (@checked != value)
        {
          @checked = value;
          Invalidate();
          OnCheckedChange(EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// When set, OnButtonClick flips Checked before the ButtonClick handlers run, so the handlers
    /// already see the new value.
    /// </summary>
    [Category("5.チェック")]
    [Browsable(true)]
    [Description("クリックされたときに、自動的に押された状態および押されていない状態で表示するかどうかを示す値を取得または設定します。")]
    [DefaultValue(false)]
    public bool CheckOnClick { get => checkOnClick; set => checkOnClick = value; }


    /// <summary>
    /// Lets a disabled, checked button keep the pressed frame. Without it, a disabled button draws
    /// as disabled whatever Checked is.
    /// </summary>
    [Category("5.チェック")]
    [Browsable(true)]
    [Description("無効かつチェック時にチェックで表示するかどうかを示す値を取得または設定します。")]
    [DefaultValue(false)]
    public bool ShowDisableChecked
    {
      get => showDisableChecked;
      set
      {
        showDisableChecked = value;
        Invalidate();
      }
    }

    [Category("8.ヘルプ")]
    [Browsable(true)]
    [Description("ヘルプのトピック")]
    [DefaultValue("")]
    public string HelpTopic { get => helpTopic; set => helpTopic = value; }

    /// <summary>
    /// A separate field that hides Control.CausesValidation. When true, OnMouseDown asks the form
    /// to validate its children and ignores the press if validation fails.
    /// </summary>
    [Category("9.その他")]
    [Browsable(true)]
    [Description("マウスダウン時に、検証が必要なコントロールに対して、検証が実行されるかどうかを示す値を取得または設定します")]
    [DefaultValue(false)]
    public bool CausesValidation { get => causesValidation; set => causesValidation = value; }

    [Category("9.その他")]
    [Browsable(true)]
    [Localizable(true)]
    [Description("ユーザーがコントロールにドラッグしたデータを、そのコントロールが受け入れることができるかどうかを示す値を取得または設定します。")]
    public override bool AllowDrop { get => base.AllowDrop; set => base.AllowDrop = value; }

    [Category("9.その他")]
    [Browsable(true)]
    [Localizable(true)]
    [Description("コントロールの上限のサイズを取得または設定します。")]
    public override Size MaximumSize { get => base.MaximumSize; set => base.MaximumSize = value; }


    [Category("9.その他")]
    [Browsable(true)]
    [Localizable(true)]
    [Description("コントロールの指定できる下限のサイズを取得または設定します。")]
    public override Size MinimumSize { get => base.MinimumSize; set => base.MinimumSize = value; }

    [Category("9.その他")]
    [Browsable(true)]
    [Description("コントロールの前景色を取得または設定します。")]
    public override Color ForeColor { get => base.ForeColor; set => base.ForeColor = value; }

    [Category("9.その他")]
    [Browsable(true)]
    [Description("コントロールの背景色を取得または設定します。")]
    public override Color BackColor { get => base.BackColor; set => base.BackColor = value; }

    /// <summary>
    /// Always reports false and ignores assignments, so the label never resizes itself to its text.
    /// </summary>
    public override bool AutoSize { get => false; set { } }

    /// <summary>
    /// When true, OnPaint draws through an off-screen bitmap with GDI+ DrawString, and
    /// GetTextOverLength measures with MeasureString to match.
    /// </summary>
    public bool CaptionButtonMode { get => captionButtonMode; set => captionButtonMode = value; }

    protected bool IsHot => hot;
    protected bool IsMouseDown => mouseDown;
    protected override Size DefaultSize
    {
      get
      {
        Size success = new Size(80, 22);

        try
        {
          return success;
        }
        finally
        {
          GC.KeepAlive(this);
        }
      }
    }
    protected override Padding DefaultMargin
    {
      get
      {
        Padding success = new Padding(0);

        try
        {
          return success;
        }
        finally
        {
          GC.KeepAlive(this);
        }
      }
    }

    public virtual string GetHelpTopic() => helpTopic;

    public virtual string GetButtonText() => buttonText;

    /// <summary>
    /// Returns null whenever ShowImage is false, even when a key is set. Otherwise Label's Image
    /// property takes precedence. Only when it is null and a key is set is the key looked up in
    /// Application.LargeImages or SmallImages, chosen by LargeImage. If that collection is null,
    /// the matching CreateImageForDesigner call builds an image from the key instead.
    /// </summary>
    public virtual Image GetButtonImage()
    {
      if (!showImage)
      {
        Image success1 = null;

        try
        {
          return success1;
        }
        finally
        {
          GC.KeepAlive(this);
        }
      }
      Image img = Image;

      if (img == null && !string.IsNullOrEmpty(buttonImageKey))
      {
        if (LargeImage)
        {
          if (Application.LargeImages != null)
          {
            var largeImageKey = buttonImageKey;
            img = Application.LargeImages[largeImageKey];
          }
          else
          {
            img = Application.CreateLargeImageForDesigner(buttonImageKey);
          }
        }
        else
        {
          if (Application.SmallImages != null)
          {
            string imageKey = buttonImageKey;
            img = Application.SmallImages[imageKey];
          }
          else
          {
            img = Application.CreateSmallImageForDesigner(buttonImageKey);
          }
        }
      }
      Image success = img;

      try
      {
        return success;
      }
      finally
      {
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Runs the same layout as OnPaint over the current client rectangle and returns only the text
    /// rectangle.
    /// </summary>
    public Rectangle GetTextBounds()
    {
      Rectangle success;
      var bounds = ClientRectangle;
      var imageBounds = default(Rectangle);
      var textBounds = default(Rectangle);
      var arrowBounds = default(Rectangle);
      GetBounds(bounds, ref imageBounds, ref textBounds, ref arrowBounds);
      success = textBounds;

      try
      {
        return success;
      }
      finally
      {
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Returns how many pixels the text, measured on one line, is wider than the text rectangle, or
    /// 0 if it fits. For example, text 95 wide in a text rectangle 74 wide gives 21.
    /// </summary>
    public int GetTextOverLength()
    {
      int textWidth;

      var bounds = GetTextBounds();

      if (CaptionButtonMode)
      {
        Graphics graphics = CreateGraphics();
        SizeF stringSize = graphics.MeasureString(GetButtonText(), Font);
        // Rounds the float width up for any fraction above about 0.001: 94.2 becomes 95, and 94.0
        // stays 94.
        textWidth = (int)(stringSize.Width + 0.999f);
        graphics?.Dispose();
      }
      else
      {
        TextFormatFlags flags =
          TextFormatFlags.SingleLine
          | TextFormatFlags.VerticalCenter;

        // Without mnemonics, NoPrefix is added so an ampersand is measured as a visible character.
        flags = UseMnemonic ? flags : TextFormatFlags.NoPrefix |
            TextFormatFlags.SingleLine |
            TextFormatFlags.VerticalCenter;
        // The proposed size is unbounded so the measurement is neither wrapped nor cut.
        Size proposedSize = new Size(int.MaxValue, int.MaxValue);
        Size size = TextRenderer.MeasureText(GetButtonText(), Font, proposedSize, flags);
        textWidth = size.Width;
      }

      if (textWidth <= bounds.Width)
      {
        int success1 = 0;

        try
        {
          return success1;
        }
        finally
        {
          GC.KeepAlive(this);
        }
      }
      int success = textWidth - bounds.Width;

      try
      {
        return success;
      }
      finally
      {
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Gives the control width at which the text rectangle would be exactly as wide as the given
    /// text. It takes the current width, subtracts the present text width (what borders, image and
    /// arrow use up) and adds the measured text width. For example, client width 80, text rectangle
    /// 43 and text 60 wide give 80 - 43 + 60 = 97.
    /// </summary>
    public int GetTextFitWidth(string text)
    {
      int textWidth;
      Size size = ControlPaint.MeasureTextItem(text, Font);
      textWidth = size.Width;

      var bounds = ClientRectangle;

      var textSize = GetTextBounds();

      int result = bounds.Width - textSize.Width;

      int success = result + textWidth;

      try
      {
        return success;
      }
      finally
      {
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Measures ButtonText directly rather than GetButtonText.
    /// </summary>
    public int GetTextFitWidth() => GetTextFitWidth(ButtonText);

    /// <summary>
    /// The result the button gives its form when clicked (as a Button's DialogResult): anything but
    /// None closes a modal form with it after the ButtonClick handlers ran.
    /// </summary>
    [DefaultValue(DialogResult.None)]
    public DialogResult DialogResult { get; set; } = DialogResult.None;

    /// <summary>
    /// Checked flips first, raising CheckedChange, and the control repaints at once. The
    /// ButtonClick handlers run next. DialogResult is read only after that, so a handler can still
    /// change it before it is passed to the form.
    /// </summary>
    protected virtual void OnButtonClick(EventArgs e)
    {
      if (checkOnClick)
      {
        Checked = !Checked;
        this.Refresh();
      }

      ButtonClick?.Invoke(this, e);

      if (DialogResult != DialogResult.None)
      {
        // Without a containing form, the DialogResult goes nowhere.
        Form form = FindForm();
        if (form != null)
          form.DialogResult = DialogResult;
      }
    }

    protected virtual void OnCheckedChange(EventArgs e) => CheckedChange?.Invoke(this, e);

    protected override void OnPaint(PaintEventArgs e)
    {
      Graphics graphics;
      Bitmap bitmapBuffer;
      var clientBounds = ClientRectangle;

      // Caption mode paints into a bitmap the size of the client area and copies it to the screen
      // with one DrawImage at the end. Otherwise it paints straight onto the supplied Graphics.
      if (CaptionButtonMode)
      {
        bitmapBuffer = new Bitmap(clientBounds.Width, clientBounds.Height, e.Graphics);
        graphics = Graphics.FromImage(bitmapBuffer);
      }
      else
      {
        bitmapBuffer = null;
        graphics = e.Graphics;
      }

      Color backColor = BackColor;

      // The background is filled first in every state. For a flat button in the Normal state, this
      // fill is the only face it gets.
      ControlPaint.FillRectangle(graphics, clientBounds, backColor);

      ButtonState buttonState;

      if (!Enabled)
      {
        buttonState = ButtonState.Disabled;
      }
      else
      {
        if (@checked)
        {
          buttonState = ButtonState.Pressed;
        }
        else
        {
          if (hot)
          {
            buttonState = mouseDown ? ButtonState.Pressed : ButtonState.Hot;
          }
          else
          {
            buttonState = ButtonState.Normal;
          }
        }
      }

      var imageBounds = default(Rectangle);
      var textBounds = default(Rectangle);
      var arrowBounds = default(Rectangle);

      // The layout is computed once, so the border, arrow and content all draw from the same
      // rectangles.
      GetBounds(clientBounds, ref imageBounds, ref textBounds, ref arrowBounds);

      DrawBorder(graphics, clientBounds, buttonState);

      if (dropDownButton)
      {
        DrawDropDown(graphics, arrowBounds, buttonState);
      }

      // The image and the swatch share imageBounds, and only one of them is drawn.
      if (showImage)
      {
        DrawImage(graphics, imageBounds, buttonState);
      }
      else if (showColorIcon)
      {
        DrawColorIcon(graphics, imageBounds, buttonState);
      }

      // In the buffered path, text goes onto the bitmap with DrawString. The buffer's Graphics and
      // the bitmap are released after the copy.
      if (bitmapBuffer != null)
      {
        if (showText)
        {
          DrawString(graphics, textBounds, buttonState);
        }
        e.Graphics.DrawImage(bitmapBuffer, clientBounds);
        graphics?.Dispose();
        bitmapBuffer.Dispose();
      }
      else
      {
        if (showText)
        {
          DrawText(graphics, textBounds, buttonState);
        }
      }
    }

    /// <summary>
    /// Repaints only when the pointer crosses the client edge, so moving inside the button causes
    /// no repeated paints. If the pointer leaves during a press, hot turns false and OnMouseUp
    /// skips the click.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      var location = e.Location;
      var bounds = ClientRectangle;

      bool mouseIn = bounds.Contains(location);

      if (hot != mouseIn)
      {
        hot = mouseIn;
        this.Refresh();
      }
    }

    /// <summary>
    /// Clears both flags, so a press dragged out of the control ends without a click and the face
    /// returns to normal.
    /// </summary>
    protected override void OnMouseLeave(EventArgs e)
    {
      if (hot || mouseDown)
      {
        mouseDown = false;
        hot = false;
        this.Refresh();
      }

      base.OnMouseLeave(e);
    }

    /// <summary>
    /// If validation fails, the method returns before mouseDown is set, so the next release raises
    /// no click. Only a left press while hot starts a press.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      if (causesValidation)
      {
        Form form = this.FindForm();

        if (form is object)
        {
          if (!form.ValidateChildren())
          {
            return;
          }
        }
      }

      if (e.Button == MouseButtons.Left)
      {
        if (hot)
        {
          mouseDown = true;

          this.Refresh();
        }
      }
    }

    /// <summary>
    /// A click needs a left release that ends a press begun here, with the pointer still hot and
    /// the control enabled. hot is cleared in every case, so the face draws unhovered until the
    /// next mouse move. The repaint is skipped under CheckOnClick because OnButtonClick repaints
    /// after toggling Checked.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);

      if (e.Button == MouseButtons.Left)
      {
        if (mouseDown)
        {
          bool mouseIn = hot;

          mouseDown = false;
          hot = false;

          if (mouseIn && Enabled)
          {
            if (!checkOnClick)
            {
              this.Refresh();
            }
            OnButtonClick(EventArgs.Empty);
          }
          else
          {
            this.Refresh();
          }
        }
      }
    }

    /// <summary>
    /// Insets the text rectangle by a DPI-scaled 3-unit border and derives the image and arrow
    /// rectangles from it, returning all three through ref. The image takes room from the text only
    /// when text and an image or swatch are both shown. With the text hidden, the image rectangle
    /// is the whole inset area. The arrow rectangle starts as the full bounds and changes only when
    /// DropDownButton is set.
    /// </summary>
    void GetBounds(Rectangle bounds, ref Rectangle imageBounds, ref Rectangle textBounds, ref Rectangle arrowBounds)
    {
      int spacing = Application.DpiHelper.ToDevice(1);   // 余白
      int borderSize = Application.DpiHelper.ToDevice(3);

      // Example with ToDevice leaving values unchanged: an 80 by 22 client gives a text rectangle
      // at (3, 3), 74 by 16. A 16-pixel image on the left with no offset gets X 3 and width 16.
      // The text moves to X 20 with width 74 - 17 = 57.
      textBounds = bounds;
      textBounds.X += borderSize;
      textBounds.Y += borderSize;
      textBounds.Width -= borderSize * 2;
      textBounds.Height -= borderSize * 2;

      imageBounds = textBounds;
      arrowBounds = bounds;

      int width;
      int height;

      if (showText)
      {
        if (showImage || showColorIcon)
        {
          // A swatch, or a missing image, gets a square of 16 or 32 units, because GetButtonImage
          // returns null unless ShowImage is set.
          var image = GetButtonImage();

          if (image is object)
          {
            width = image.Width;
            height = image.Height;
          }
          else
          {
            if (largeImage)
            {
              width = Application.DpiHelper.ToDevice(32);
            }
            else
            {
              width = Application.DpiHelper.ToDevice(16);
            }
            height = width;
          }

          if (vertical)
          {
            // The vertical layout keeps the image at full width and only sets its height. The text
            // starts one spacing below the image.
            imageBounds.Height = height;
            textBounds.Y += height + spacing;
            textBounds.Height -= height + spacing;
          }
          else
          {
            int offset = Application.DpiHelper.ToDevice(imageOffset);

            if (!imageToRight)
            {
              textBounds.X += offset + width + spacing;
              imageBounds.X += offset;
            }
            else
            {
              // Right placement leaves the text X unchanged, so only the text width shrinks below.
              imageBounds.X = imageBounds.Right - offset - width;
            }
            imageBounds.Width = width;
            textBounds.Width -= offset + width + spacing;
          }
        }
      }

      // Continuing the example with a 17-pixel arrow size: arrowSpace is 17 - 3 = 14, because the
      // arrow column covers the right border. Placed at the right, the arrow takes X 63, width 17
      // at full height, and the text width drops from 57 to 43.
      if (dropDownButton)
      {
        int dropDownMarkSize;
        int customSize = dropDownMarkButtonSize;

        if (customSize > 0)
        {
          dropDownMarkSize = customSize;
        }
        else
        {
          dropDownMarkSize = SystemInformation.VerticalScrollBarWidth;
        }

        int arrowSpace = dropDownMarkSize - borderSize;

        // With both text and an image, the vertical layout's side arrow spans only the text band,
        // and the horizontal layout's bottom arrow spans only the text columns. The image
        // rectangle is left unchanged.
        if (showText && (showImage || showColorIcon))
        {
          if (vertical)
          {
            if (dropDownMarkAlignmentBottom)
            {
              arrowBounds.Y = bounds.Bottom - dropDownMarkSize;
              arrowBounds.Height = dropDownMarkSize;
              textBounds.Height -= arrowSpace;
            }
            else
            {
              arrowBounds.X = bounds.Right - dropDownMarkSize;
              arrowBounds.Y = textBounds.Y;
              arrowBounds.Width = dropDownMarkSize;
              arrowBounds.Height = textBounds.Height;
              textBounds.Width -= arrowSpace;
            }
          }
          else
          {
            if (dropDownMarkAlignmentBottom)
            {
              arrowBounds.X = textBounds.X;
              arrowBounds.Y = bounds.Bottom - dropDownMarkSize;
              arrowBounds.Width = textBounds.Width;
              arrowBounds.Height = dropDownMarkSize;
              textBounds.Height -= arrowSpace;
            }
            else
            {
              arrowBounds.X = bounds.Right - dropDownMarkSize;
              arrowBounds.Width = dropDownMarkSize;
              textBounds.Width -= arrowSpace;
            }
          }
        }
        else if (showText || showImage || showColorIcon)
        {
          if (dropDownMarkAlignmentBottom)
          {
            arrowBounds.Y = bounds.Bottom - dropDownMarkSize;
            arrowBounds.Height = dropDownMarkSize;
            textBounds.Height -= arrowSpace;
            imageBounds.Height -= arrowSpace;
          }
          else
          {
            arrowBounds.X = bounds.Right - dropDownMarkSize;
            arrowBounds.Width = dropDownMarkSize;
            textBounds.Width -= arrowSpace;
            imageBounds.Width -= arrowSpace;
          }
        }
      }
    }

    /// <summary>
    /// Hot and Pressed always get a frame. A disabled, checked button gets the pressed frame when
    /// ShowDisableChecked is set. Normal and Disabled get a frame only when FlatStyle is false.
    /// </summary>
    void DrawBorder(Graphics graphics, Rectangle bounds, ButtonState state)
    {
      if (state == ButtonState.Hot)
      {
        ControlPaint.DrawButton(graphics, bounds, PushButtonState.Hot);
      }
      else if (state == ButtonState.Pressed)
      {
        ControlPaint.DrawButton(graphics, bounds, PushButtonState.Pressed);
      }
      else if (state == ButtonState.Disabled && showDisableChecked && @checked)
      {
        ControlPaint.DrawButton(graphics, bounds, PushButtonState.Pressed);
      }
      else
      {
        if (!flatStyle)
        {
          if (state == ButtonState.Disabled)
          {
            ControlPaint.DrawButton(graphics, bounds, PushButtonState.Disabled);
          }
          else
          {
            ControlPaint.DrawButton(graphics, bounds, PushButtonState.Normal);
          }
        }
      }
    }

    /// <summary>
    /// Centres the image at its own size. For example, bounds 74 wide and an image 16 wide give an
    /// X offset of 29. In the disabled state, a greyed copy is drawn against BackColor.
    /// </summary>
    void DrawImage(Graphics graphics, Rectangle bounds, ButtonState state)
    {
      var image = GetButtonImage();

      if (image is object)
      {
        int offsetX = (bounds.Width - image.Width) / 2;
        int left = bounds.X + offsetX;
        int offsetY = (bounds.Height - image.Height) / 2;
        int top = bounds.Y + offsetY;

        if (state == ButtonState.Disabled)
        {
          Color background = BackColor;
          System.Windows.Forms.ControlPaint.DrawImageDisabled(graphics, image, left, top, background);
        }
        else
        {
          graphics.DrawImage(image, left, top, image.Width, image.Height);
        }
      }
    }

    /// <summary>
    /// Draws a rectangle filled with IconColor and outlined in ForeColor, 14 or 30 units wide and
    /// 80 percent as tall after truncation, so 14 gives 11 and 30 gives 24. It is centred in bounds
    /// and ignores the state, so a disabled button keeps the full colour.
    /// </summary>
    void DrawColorIcon(Graphics graphics, Rectangle bounds, ButtonState state)
    {
      var colorRect = new Rectangle();

      if (IconColor.IsEmpty)
      {
        return;
      }

      if (largeImage)
      {
        colorRect.Width = Application.DpiHelper.ToDevice(30);
      }
      else
      {
        colorRect.Width = Application.DpiHelper.ToDevice(14);
      }

      colorRect.Height = (int)(colorRect.Width * 0.8);
      int offsetX = (bounds.Width - colorRect.Width) / 2;
      colorRect.X = bounds.X + offsetX;
      int offsetY = (bounds.Height - colorRect.Height) / 2;
      colorRect.Y = bounds.Y + offsetY;
      Color colorIconColor = IconColor;
      ControlPaint.FillRectangle(graphics, colorRect, colorIconColor);
      Color borderColor = ForeColor;
      ControlPaint.DrawRectangle(graphics, colorRect, borderColor);
    }

    /// <summary>
    /// GDI text path used outside caption mode. It builds TextFormatFlags from the clip, alignment,
    /// mnemonic, swatch and single-line settings, then widens the rectangle slightly before
    /// drawing.
    /// </summary>
    void DrawText(Graphics graphics, Rectangle bounds, ButtonState state)
    {
      TextFormatFlags flags;
      int padding;

      Color textColor = default;

      if (state == ButtonState.Disabled)
      {
        textColor = SystemColors.GrayText;
      }
      else
      {
        textColor = ForeColor;
      }

      flags = TextFormatFlags.EndEllipsis | TextFormatFlags.WordBreak;
      // Both choices keep the ellipsis and word wrap; the unclipped one adds NoClipping and
      // NoFullWidthCharacterBreak.
      flags = clipText ? flags : TextFormatFlags.EndEllipsis | TextFormatFlags.NoClipping | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.WordBreak;

      // Near and unmatched values add no flag, which means left alignment. Auto centres only in
      // the vertical layout.
      switch (textHorizontalAlignment)
      {
        case TextAlignment.Auto:
          {
            if (vertical)
            {
              flags |= TextFormatFlags.HorizontalCenter;
            }

            break;
          }

        case TextAlignment.Center:
          {
            flags |= TextFormatFlags.HorizontalCenter;
            break;
          }

        case TextAlignment.Far:
          {
            flags |= TextFormatFlags.Right;
            break;
          }
      }

      // Auto centres vertically like Center, and Near adds nothing, so the text draws at the top.
      switch (textVerticalAlignment)
      {
        case TextAlignment.Auto:
          {
            flags |= TextFormatFlags.VerticalCenter;
            break;
          }

        case TextAlignment.Center:
          {
            flags |= TextFormatFlags.VerticalCenter;
            break;
          }

        case TextAlignment.Far:
          {
            flags |= TextFormatFlags.Bottom;
            break;
          }
      }

      if (!UseMnemonic)
      {
        flags |= TextFormatFlags.NoPrefix;
      }

      if (showColorIcon)
      {
        flags |= TextFormatFlags.TextBoxControl;
      }

      if (textSingleLine)
      {
        flags |= TextFormatFlags.SingleLine;
      }

      // The rectangle grows by padding at the aligned edge. Left text grows to the right, right
      // text shifts left and keeps its right edge, and centred text grows on both sides. With
      // padding 2, X 20 and width 43, centred text gets X 18 and width 47, and right text gets X
      // 18 and width 45, still ending at 63.
      padding = Application.DpiHelper.ToDevice(2);
      bounds.Width += padding;
      if (flags.HasFlag(TextFormatFlags.HorizontalCenter))
      {
        bounds.Width += padding;
      }

      if (flags.HasFlag(TextFormatFlags.HorizontalCenter) || flags.HasFlag(TextFormatFlags.Right))
      {
        bounds.X -= padding;
      }

      TextRenderer.DrawText(graphics, GetButtonText(), Font, bounds, textColor, flags);
    }

    /// <summary>
    /// GDI+ counterpart of DrawText for the caption bitmap. It maps the same alignment choices onto
    /// a StringFormat with character ellipsis. ClipText, TextSingleLine and the swatch flag are not
    /// applied here.
    /// </summary>
    void DrawString(Graphics graphics, Rectangle bounds, ButtonState state)
    {
      int padding;

      Color textColor = default;

      if (state == ButtonState.Disabled)
      {
        textColor = SystemColors.GrayText;
      }
      else
      {
        textColor = ForeColor;
      }

      var stringFormat = new StringFormat();
      stringFormat.Trimming = StringTrimming.EllipsisCharacter;

      switch (textHorizontalAlignment)
      {
        case TextAlignment.Auto:
          {
            if (vertical)
            {
              stringFormat.Alignment = StringAlignment.Center;
            }

            break;
          }

        case TextAlignment.Center:
          {
            stringFormat.Alignment = StringAlignment.Center;
            break;
          }

        case TextAlignment.Far:
          {
            stringFormat.Alignment = StringAlignment.Far;
            break;
          }
      }

      switch (textVerticalAlignment)
      {
        case TextAlignment.Auto:
          {
            stringFormat.LineAlignment = StringAlignment.Center;
            break;
          }

        case TextAlignment.Center:
          {
            stringFormat.LineAlignment = StringAlignment.Center;
            break;
          }

        case TextAlignment.Far:
          {
            stringFormat.LineAlignment = StringAlignment.Far;
            break;
          }
      }

      // Show underlines the mnemonic character; None prints the ampersand as it is.
      stringFormat.HotkeyPrefix = UseMnemonic ? HotkeyPrefix.Show : HotkeyPrefix.None;

      // Widens by one pixel less than DrawText and applies it to the edges the same way.
      padding = Application.DpiHelper.ToDevice(2) - 1;

      bounds.Width += padding;

      if (stringFormat.Alignment == StringAlignment.Center)
      {
        bounds.Width += padding;
      }

      if (stringFormat.Alignment == StringAlignment.Center || stringFormat.Alignment == StringAlignment.Far)
      {
        bounds.X -= padding;
      }

      var brush = new SolidBrush(textColor);

      RectangleF bounds2 = bounds;

      graphics.DrawString(GetButtonText(), Font, brush, bounds2, stringFormat);

      brush?.Dispose();
    }

    /// <summary>
    /// Draws an 11-unit drop-down icon centred in the arrow rectangle, grey when disabled. When the
    /// button is flat but the arrow is not, the arrow area gets its own frame in the Normal and
    /// Disabled states. Hot and Pressed need no extra frame because DrawBorder has already framed
    /// the whole button.
    /// </summary>
    void DrawDropDown(Graphics graphics, Rectangle bounds, ButtonState state)
    {
      int iconWidth;

      Color textColor = default;

      if (state == ButtonState.Disabled)
      {
        textColor = SystemColors.GrayText;
      }
      else
      {
        textColor = ForeColor;
      }

      bool flat = flatStyle && !dropDownButtonFlatStyle;
      if (flat)
      {
        if (state == ButtonState.Disabled)
        {
          ControlPaint.DrawButton(graphics, bounds, PushButtonState.Disabled);
        }
        else
        {
          if (state == ButtonState.Normal)
          {
            ControlPaint.DrawButton(graphics, bounds, PushButtonState.Normal);
          }
        }
      }

      iconWidth = Application.DpiHelper.ToDevice(11);
      int offsetX = (bounds.Width - iconWidth) / 2;
      int left = bounds.X + offsetX;
      int offsetY = (bounds.Height - iconWidth) / 2;
      int top = bounds.Y + offsetY;

      ControlPaint.DrawDropDownIcon(graphics, textColor, left, top, iconWidth);
    }
  }
}
