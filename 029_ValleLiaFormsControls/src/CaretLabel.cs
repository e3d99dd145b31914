/*
 * Defines two WinForms controls and the designers that trim their design-time property lists.
 * CaretLabel paints its own text and draws a vertical caret after it, toggled by a timer at the
 * system caret blink rate. CGColorComboBox shows one numeric color, opens a new palette drop-down
 * each time it drops down, and writes the picked color back through CGColor, which raises
 * SelectedCGColorChanged. In CGColorComboBox, a color value of 0 is drawn as the layer color
 * instead of a literal color. The two designers run the base filter first and then remove named
 * properties and events from the designer.
 */
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel.Design;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms.Controls
{
    /// <summary>文字列の位置にキャレットを表示するラベルコントロール。
    /// ユーザーが文字を入力する部分のようにみせるためのもの。</summary>
    [System.ComponentModel.Designer(typeof(CaretLabelDesigner))]
    public class CaretLabel : System.Windows.Forms.Label, IHelpTopic
    {

        /// <summary>
        /// Stays null when the system reports no caret blink time, and ShowCaret checks for this
        /// case.
        /// </summary>
        private Timer timer = null;
        private string helpTopic;
        private bool showCaret;
        /// <summary>
        /// Whether the caret is in its visible phase; OnPaint draws it only when this, ShowCaret
        /// and Enabled are all true.
        /// </summary>
        private bool blinkCaret = false;

        public CaretLabel()
        {
            // The flag is set only after every step succeeds, so the finally block disposes the
            // half-built control if anything throws.
            bool success = false;
            try
            {
                HelpTopic = "";
                // A blink time of zero or less means no blinking, so no timer is made and the
                // caret is shown steadily instead.
                if ((SystemInformation.CaretBlinkTime > 0))
                {
                    timer = new Timer();
                    timer.Interval = SystemInformation.CaretBlinkTime;
                    timer.Tick += Blink;
                }
                GC.KeepAlive(this);
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("ヘルプのトピック")]
        [System.ComponentModel.Category("CaretLabel")]
        public string HelpTopic
        {
            get { return helpTopic; }
            set { helpTopic = value; }
        }


        /// <summary>キャレットを表示するかどうかを取得または設定します。</summary>
        /// <returns>キャレットを表示すればTrue。</returns>
        public bool ShowCaret
        {
            get { return showCaret; }
            // Acts only on a real change, so setting the same value twice does not restart the
            // timer or repaint.
            set
            {
                if (showCaret != value)
                {
                    showCaret = value;
                    Timer t = this.timer;
                    if ((t != null))
                    {
                        // When the caret is turned on, it stays hidden until the first Tick, one
                        // blink interval later, because blinkCaret is still false.
                        if ((value))
                            t.Start();
                        else
                        {
                            // Stopping also forces the hidden phase and repaints at once, so the
                            // caret cannot be left drawn after it is switched off.
                            t.Stop();
                            blinkCaret = false;
                            this.Refresh();
                        }
                    }
                    else
                    {
                        // Without a timer the caret simply follows ShowCaret and never blinks.
                        this.blinkCaret = value;
                        this.Refresh();
                    }
                }
            }
        }

        /// <summary>自動的にサイズ調整をするかどうかを取得または設定します。この機能はサポートされません。</summary>
        /// <returns>自動サイズにするならTrue。</returns>

        public override bool AutoSize
        {
            // Always reports false and ignores writes, so the control keeps whatever size it is
            // given.
            get { return false; }
            set
            {
            }
        }

        protected override Size DefaultSize
        {
            get
            {
                // Gives a new label an 80 by 22 pixel client size.
                Size tempRect = new Size(80, 22);
                Size result = tempRect;
                GC.KeepAlive(this);
                return result;
            }
        }

        protected override Padding DefaultMargin
        {
            get
            {
                // Zero margin and zero padding let the label sit flush with neighboring controls.
                Padding tempRect = new Padding(0);
                Padding result = tempRect;
                GC.KeepAlive(this);
                return result;
            }
        }

        protected override Padding DefaultPadding
        {
            get
            {
                Padding tempRect = new Padding(0);
                Padding result = tempRect;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>このコントロールに割り当てられたヘルプトピックを返します。
        /// ヘルプトピックには、F1キーが押された時にオープンするヘルプファイルの
        /// キーワード文字列に利用します。</summary>
        /// <returns>ヘルプトピック。</returns>
        public virtual string GetHelpTopic()
        {
            return this.helpTopic;
        }

        /// <summary>
        /// Left empty because OnPaint fills the whole client area with BackColor itself, so erasing
        /// the background first would only cause flicker.
        /// </summary>
        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
        {
            /* nop */
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            var clientRect = this.ClientRectangle;
            SolidBrush brush;
            brush = new SolidBrush(this.BackColor);

            e.Graphics.FillRectangle(brush, clientRect);

            if (brush != null)
                brush.Dispose();

            // Measures the single-line text so the drawing rectangle and the caret position can
            // fit its real width.
            Size textSize = TextRenderer.MeasureText(e.Graphics, this.Text, this.Font);
            // When the text is wider than the control, the rectangle is shifted left so the end of
            // the text, where the caret is, stays visible. Example: X 0, Width 50, text 80 gives
            // diff -80 and X -30, so the first 30 pixels are clipped.
            if ((clientRect.Width < textSize.Width))
            {
                int diff = clientRect.X - textSize.Width;
                clientRect.X = (clientRect.Width) + diff;
            }
            // After this, clientRect.Right is the end of the text, which places the caret right
            // after the last character.
            clientRect.Width = textSize.Width;

            Color textColor = new Color();
            // A disabled label draws its text in the system gray-text color, and the caret is then
            // not drawn at all.
            if ((this.Enabled == false))
            {
                textColor = SystemColors.GrayText;
            }
            else
            {
                textColor = this.ForeColor;
            }

            TextRenderer.DrawText(e.Graphics, this.Text, this.Font, clientRect, textColor, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform);

            if (this.Enabled && ShowCaret && blinkCaret)
            {
                Pen pen = new Pen(this.ForeColor);
                // Left and right are both Right - 1, so the caret is a vertical line inset 2
                // pixels from the top and 3 from the bottom.
                int bottom = clientRect.Bottom - 3;
                int right = clientRect.Right - 1;
                int top = clientRect.Top + 2;
                int left = clientRect.Right - 1;
                e.Graphics.DrawLine(pen, left, top, right, bottom);
                if (pen != null)
                    pen.Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>Blink論理値を反転させます。
        /// タイマーのインターバルを設定したときにOnPaintを呼び出し、Labelを再描画する。</summary>
        /// <param name="sender">イベントの送り手。</param>
        /// <param name="e">イベントデータ。</param>
        private void Blink(object sender, System.EventArgs e)
        {
            // Turns true into 1 - 1 = 0, which is false, and false into 1 - 0 = 1, which is true;
            // the Refresh then repaints the new phase at once.
            blinkCaret = Convert.ToBoolean(1 - Convert.ToInt32(blinkCaret));
            this.Refresh();
        }
    }
    public class CGColorComboBoxDesigner : ValueBoxDesigner
    {
        protected override void PostFilterProperties(IDictionary properties)
        {
            // The base filter runs first so that the inherited ValueBox properties exist before
            // these removals. Keys not in the dictionary are skipped by IDictionary.Remove.
            base.PostFilterProperties(properties);

            // 非表示にするプロパティを削除する。

            properties.Remove("Colors");
            properties.Remove("ColorNo");

            properties.Remove("LabelText");
            properties.Remove("HeadlineWidth");
            properties.Remove("EmptyText");
            properties.Remove("SubTexts");

            properties.Remove("DropDownStyle");
            properties.Remove("AutoUpdateDropDownWidth");
            properties.Remove("FormattingEnabled");
            properties.Remove("Style");
            properties.Remove("TextAlign");

            properties.Remove("Value");
            properties.Remove("Text");
            properties.Remove("ValueType");
            properties.Remove("FormatString");
            properties.Remove("EmptyValueDispleyText");
            properties.Remove("EmptyValueDispleyGrayText");

            properties.Remove("SelectedIndex");

            properties.Remove("OwnerDropDown");
            properties.Remove("Items");
            properties.Remove("DispleyTexts");
            properties.Remove("SuffixTexts");
            properties.Remove("ItemHeight");
            properties.Remove("OwnerDrawItem");

            GC.KeepAlive(this);
        }

        protected override void PostFilterEvents(IDictionary events)
        {
            // Events are trimmed the same way; the control reports changes through
            // SelectedCGColorChanged.
            base.PostFilterEvents(events);

            // 非表示にするイベントを削除する。

            events.Remove("ValueChanged");
            events.Remove("SelectedIndexChanged");
            events.Remove("DropDown");
            events.Remove("DropDownClosed");
            events.Remove("NextItem");
            events.Remove("PrevItem");

            events.Remove("MeasureItem");
            events.Remove("DrawItem");
            events.Remove("CalculateOpening");
            events.Remove("CalculateClosed");

            events.Remove("TextChanged");

            GC.KeepAlive(this);
        }
    }
    /// <summary>DXFのカラー型を選択するためのコンボボックス。
    /// ドロップダウンで標準の色パレットが開く。
    /// BoxOnlyをtrueにしているためボックスボタンが無い。</summary>
    [System.ComponentModel.Designer(typeof(CGColorComboBoxDesigner))]
    public class CGColorComboBox : ValueBox
    {
        /// <summary>
        /// When true, the box paints only its background and CGColor is treated as unset; writing
        /// CGColor clears it.
        /// </summary>
        private bool cgColorEmpty;
        private UInt32 cgColor;
        private bool byLayer;
        private bool byLayerColor;
        private UInt32 layerCGColor;

        public CGColorComboBox()
        {
            bool success = false;
            try
            {
                // Box-only list style with a fixed 120 by 20 size. ByLayer starts true, which
                // agrees with its DefaultValue attribute.
                this.BoxOnly = true;
                Style = ValueBoxStyle.ListComboBox;
                Size size = new Size(120, 20);
                this.Size = size;
                byLayer = true;
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>選択されている色が変更された場合に発生する。</summary>
        [Category("CGColorComboBox")]
        [Description("選択されている色が変更された場合に発生します。")]
        [Browsable(true)]
        public event System.EventHandler SelectedCGColorChanged;

        /// <summary>色が未設定かどうかを取得または設定します。</summary>
        [System.ComponentModel.Description("バイレイヤーを追加します。")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("CGColorComboBox")]
        [System.ComponentModel.DefaultValue(false)]
        public bool CGColorEmpty
        {
            get { return cgColorEmpty; }
            set
            {
                // Changing this flag repaints but does not raise SelectedCGColorChanged.
                cgColorEmpty = value;
                this.Invalidate();
            }
        }
        /// <summary>色を取得か設定を行う。</summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("色の設定と取得します。")]
        [System.ComponentModel.Category("CGColorComboBox")]
        public UInt32 CGColor
        {
            get { return this.cgColor; }
            set
            {
                // The event is raised when the value changes, and also when the box was empty,
                // even if the stored number is the same. Because of this, choosing the current
                // color from an empty state still notifies listeners.
                if ((this.cgColorEmpty == true || this.cgColor != value))
                {
                    cgColorEmpty = false;
                    this.cgColor = value;
                    this.Invalidate();
                    this.OnSelectedCGColorChanged(System.EventArgs.Empty);
                }
            }
        }
        /// <summary>バイレイヤーを表示するか。</summary>
        [System.ComponentModel.Category("CGColorComboBox")]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("バイレイヤーを追加します。")]
        public bool ByLayer
        {
            get { return this.byLayer; }
            // Takes effect only when the next drop-down opens, so no repaint is needed.
            set { this.byLayer = value; }
        }
        /// <summary>バイレイヤー色を表示するか。</summary>
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("バイレイヤーを追加します。")]
        [System.ComponentModel.Category("CGColorComboBox")]
        [System.ComponentModel.Browsable(true)]
        public bool ByLayerColor
        {
            get { return this.byLayerColor; }
            set { this.byLayerColor = value; }
        }
        /// <summary>レイヤーCG色をセットします。</summary>
        [System.ComponentModel.Description("バイレイヤーの色番号を設定します。")]
        [System.ComponentModel.Category("CGColorComboBox")]
        [System.ComponentModel.DefaultValue((short)0)]
        [System.ComponentModel.Browsable(true)]
        public UInt32 LayerCGColor
        {
            // Shown for the zero color in both the palette and OnDrawItem, so a change repaints.
            get { return this.layerCGColor; }
            set
            {
                this.layerCGColor = value;
                this.Invalidate();
            }
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Boxのみスタイルに取得または設定します。")]
        [System.ComponentModel.Category("2.スタイル")]
        public new bool BoxOnly
        {
            // Redeclared only to carry designer attributes; storage and behavior stay in the base
            // class.
            get { return base.BoxOnly; }
            set { base.BoxOnly = value; }
        }
        /// <summary>ドロップダウンの時に呼び出されます。
        /// ドロップダウンのパレットを表示します。</summary>
        /// <param name="e">イベントオブジェクト。</param>
        protected override void OnDropDown(System.EventArgs e)
        {
            // A new palette is built for each drop-down, so its settings and its Selected handler
            // are set up fresh every time.
            DropDownFormRGBColorPalette dropDown = new DropDownFormRGBColorPalette();
            dropDown.RecentKey = "CGColor";
            // An empty box passes no selected color, so the palette keeps its own default
            // selection.
            if ((this.cgColorEmpty == false))
            {
                dropDown.SelectedColor = this.cgColor;
            }
            // With ByLayer, color 0 is offered as the layer entry labeled by ByLayerColor and
            // shown in layerCGColor. Without ByLayer, the zero entry is disabled.
            if ((byLayer))
            {
                if ((byLayerColor))
                {
                    dropDown.ZeroColorText = "レイヤー色";
                }
                else
                {
                    dropDown.ZeroColorText = "レイヤーＣＧ色";
                }
                dropDown.ZeroColor = this.layerCGColor;
            }
            else
            {
                dropDown.EnabledZeroColor = false;
            }

            Rectangle clientRect;
            Rectangle screenRect;
            clientRect = this.ClientRectangle;

            // The palette positions itself from the control's bounds in screen coordinates, not
            // client coordinates.
            screenRect = this.RectangleToScreen(clientRect);
            dropDown.CalcBounds(screenRect);
            dropDown.Selected += DropDownRGBColorPalette_Selected;
            dropDown.Show(this);
        }

        /// <summary>次の項目が選択された時に呼び出されます。</summary>
        /// <param name="e">イベントオブジェクト。</param>
        protected override void OnNextItem(System.EventArgs e)
        {
            /* nop */
        }

        /// <summary>前の項目が選択された時に呼び出されます。</summary>
        /// <param name="e">イベントオブジェクト。</param>
        protected override void OnPrevItem(System.EventArgs e)
        {
            /* nop */
        }

        /// <summary>項目を描画する時に呼び出されます。
        /// 色をパレットのように描画します。</summary>
        /// <param name="e">イベントオブジェクト。</param>
        protected override void OnDrawItem(System.Windows.Forms.DrawItemEventArgs e)
        {
            // Empty state draws only the background, with no color swatch.
            if ((this.cgColorEmpty))
            {
                e.DrawBackground();
            }
            else
            {
                // Zero means by-layer, so this path draws with the layer color and the
                // ByLayerColor flag instead of the number itself.
                if ((this.cgColor == 0))
                {
                    bool byLayerColor;
                    UInt32 layerCGColor;
                    Rectangle bounds;
                    Color foreColor, backColor;
                    backColor = e.BackColor;
                    foreColor = e.ForeColor;
                    bounds = e.Bounds;
                    layerCGColor = this.layerCGColor;
                    byLayerColor = this.byLayerColor;
                    ControlPaint.DrawCGColorItem(e.Graphics, byLayerColor, layerCGColor, e.Font, bounds, foreColor, backColor);
                }
                else
                {
                    UInt32 color;
                    Rectangle bounds;
                    Color foreColor, backColor;
                    backColor = e.BackColor;
                    foreColor = e.ForeColor;
                    bounds = e.Bounds;
                    color = this.cgColor;
                    ControlPaint.DrawCGColorItem(e.Graphics, color, e.Font, bounds, foreColor, backColor);
                }
            }

            // Drawn in every branch so keyboard focus stays visible whatever the color state.
            e.DrawFocusRectangle();

            GC.KeepAlive(this);
        }

        /// <summary>色が変更されたときに呼び出されます。
        ///選択されている色が変更された場合に発生する。</summary>
        /// <param name="e">イベントオブジェクト。</param>
        protected virtual void OnSelectedCGColorChanged(System.EventArgs e)
        {
            // Copying the delegate to a local before the null check avoids calling a handler list
            // that was emptied in between.
            System.EventHandler handler = this.SelectedCGColorChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>セレクトされた色が取得された時に発生するイベント。
        /// 選択された色を取得します。</summary>
        /// <param name="color">選択された色。</param>
        private void DropDownRGBColorPalette_Selected(uint color)
        {
            // Goes through the CGColor setter so the repaint and the SelectedCGColorChanged event
            // happen just as they would for a code assignment.
            this.CGColor = color;
        }
    }

    /* RGBColorPaletteのデザイナー */
    public class RGBColorPaletteDesigner : ControlDesigner
    {
        /// <summary>
        /// The base filter runs first; then only these three palette properties are removed from
        /// the designer.
        /// </summary>
        protected override void PostFilterProperties(IDictionary Properties)
        {
            // The removals run after the base filter, so the base class does not add these entries
            // back.
            base.PostFilterProperties(Properties);
            Properties.Remove("RecentKey");
            Properties.Remove("ZeroColor");
            Properties.Remove("SelectedColor");

            GC.KeepAlive(this);
        }
    }
}
