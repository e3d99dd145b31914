/*
 * Draws a combo-box frame with a drop-down button itself and hosts a borderless TextBoxWithUnit
 * inside it for typed input. Text, TextChanged and Leave are routed to the inner text box, so
 * callers read and subscribe to the box rather than the control. OnLayout and LeftOfTextBox size
 * the box to fill the space between the left margin and the button. Up/Down keys and the mouse
 * wheel first select all text, and only when all of it is selected do they raise OnNextItem or
 * OnPrevItem. The mouseDowned flag is set by a left press on the button area and cleared on
 * release or mouse leave, and OnPaint reads it to draw the pressed look.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// 文字入力できるコンボボックス
    /// </summary>

    [Designer(typeof(CustomTextComboBoxDesigner))]
    
    public class CustomTextComboBox : CustomComboBox
    {
        // 入力用のテキストボックス
        /// <summary>
        /// 入力用のテキストボックス
        /// </summary>
        private TextBoxWithUnit textBox = null;

        // マウスが押されたかどうか
        private bool mouseDowned = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CustomTextComboBox()
        {
            // Size is set before textBox exists, so a layout pass triggered here would find it
            // null, which is why OnLayout checks for null.
            this.Size = new Size(120, 20);
            this.DoubleBuffered = true;

            // プロパティの初期化
            this.mouseDowned = false;

            this.textBox = new TextBoxWithUnit();
            this.textBox.Left = 4;
            // With no border of its own, the box shows only the combo frame painted in OnPaint
            // around it.
            this.textBox.BorderStyle = BorderStyle.None;
            this.textBox.KeyDown += new KeyEventHandler(TextBox_KeyDown);

            this.Controls.Add(this.textBox);
        }

        /// <summary>
        /// テキストボックスのテキスト
        /// </summary>
        public override string Text
        {
            // Nothing is stored on the control itself; the value lives only in the inner box.
            get
            {
                return this.textBox.Text;
            }
            set
            {
                this.textBox.Text = value;
            }
        }

        /// <summary>
        /// テキストボックスの左からの距離
        /// </summary>
        [Category("CustomTextComboBox")]
        [Localizable(true)]
        [Browsable(true)]
        [Description("テキストボックスの左からの距離")]
        [DefaultValue(3)]
        public int LeftOfTextBox
        {
            get
            {
                return this.textBox.Left;
            }
            set
            {
                this.textBox.Left = value;
                Rectangle rectButton =
                    ControlPaint.GetComboBoxButtonBounds(this.ClientRectangle);
                // The left offset is also used as the right margin, so the box is centered in the
                // space left of the button.
                int textMargin = this.textBox.Left * 2;
                int textBoxWidth = this.Width - textMargin;
                // For example, Width 120 and Left 4 with a 16-pixel button give 120 - 8 - 16 = 96.
                textBox.Width = textBoxWidth - rectButton.Width;
                this.Invalidate();
            }
        }

        /// <summary>
        /// テキストボックス
        /// </summary>
        public TextBoxWithUnit TextBox
        {
            // Exposes the inner box so callers can set its own properties directly.
            get { return this.textBox; }
        }

        /// <summary>
        /// Declared with new, so handlers attach to the inner box and fire as the user types; code
        /// holding a Control-typed reference still reaches the base event instead.
        /// </summary>
        [Category("CustomTextComboBox")]
        [Browsable(true)]
        [Description("Textプロパティの値がコントロールで変更されたときに発生するイベントです。")]
        public new event EventHandler TextChanged
        {
            add
            {
                textBox.TextChanged += value;
            }
            remove
            {
                textBox.TextChanged -= value;
            }
        }

        /// <summary>
        /// Also hides the base event with new, so handlers added here run when focus leaves the
        /// inner box.
        /// </summary>
        [Category("CustomTextComboBox")]
        [Browsable(true)]
        [Description("入力フォーカスがコントロールを離れると発生します。")]
        public new event EventHandler Leave
        {
            add
            {
                textBox.Leave += value;
            }
            remove
            {
                textBox.Leave -= value; ;
            }
        }

        /// <summary>
        /// テキストボックスでキーが押されたときに呼ばれる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyData must equal the bare key, so Down with Shift, Ctrl or Alt is left to the text
            // box.
            if (e.KeyData == Keys.Down)
            {
                // An empty box also passes this test (0 == 0), so with no text the first press
                // moves straight to the next item.
                if (this.textBox.SelectionLength == this.textBox.TextLength)
                {
                    this.OnNextItem(EventArgs.Empty);
                }
                else
                {
                    this.textBox.SelectAll();
                }
                // Marking the key handled stops the text box from processing it as caret movement.
                e.Handled = true;
            }
            else if (e.KeyData == Keys.Up)
            {
                if (this.textBox.SelectionLength == this.textBox.TextLength)
                {
                    this.OnPrevItem(EventArgs.Empty);
                }
                else
                {
                    this.textBox.SelectAll();
                }
                e.Handled = true;
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);

            TextBoxWithUnit tb = this.textBox;
            if (tb != null)
            {
                // Centers the box vertically; with Height 20 and a 16-pixel box, Top is 2.
                textBox.Top = (this.Height - tb.Height) / 2;

                Rectangle rectButton =
                    ControlPaint.GetComboBoxButtonBounds(this.ClientRectangle);
                int textMargin = this.textBox.Left * 2;
                int textBoxWidth = this.Width - textMargin;
                textBox.Width = textBoxWidth - rectButton.Width;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // クライアント領域
            Rectangle rect = this.ClientRectangle;
            // The order sets priority: disabled, then pressed from mouseDowned, then hot when the
            // cursor is over the button, otherwise normal.
            ButtonState bs;
            // クライアント領域からComboBoxButtonの部分だけ控除
            Rectangle rectButton =
                ControlPaint.GetComboBoxButtonBounds(rect);
            Color forecolor;
            Color backcolor;

            DrawItemState dis;

            // ボタンの状態
            if (!this.Enabled)
            {
                bs = ButtonState.Disabled;
            }
            else if (this.mouseDowned)
            {
                bs = ButtonState.Pressed;
            }
            else
            {
                // Paint has no mouse data, so the live cursor position is read; the hot look only
                // updates when something invalidates the control.
                System.Drawing.Point mousePos = this.PointToClient(System.Windows.Forms.Control.MousePosition);
                if (rectButton.Contains(mousePos))
                {
                    bs = ButtonState.Hot;
                }
                else
                {
                    bs = ButtonState.Normal;
                }
            }

            // ComboBoxButtonを描画
            ControlPaint.DrawComboBox(e.Graphics, rect, bs); rect = ControlPaint.GetComboBoxItemBounds(rect);

            // By now rect has been narrowed to the item area beside the button, and the colors
            // below apply to that area.
            forecolor = new Color();
            backcolor = new Color();

            // 使用可能かどうか
            if (!this.Enabled)
            {
                dis = DrawItemState.Disabled;
                forecolor = SystemColors.GrayText;
                backcolor = SystemColors.Control;
                ControlPaint.FillRectangle(e.Graphics, rect, backcolor);
            }
            // フォーカスがあるかどうか
            else if (this.Focused)
            {
                // The background is filled with the window color, but highlight colors are passed
                // on to OnDrawItem for its own drawing.
                dis = DrawItemState.Focus;
                forecolor = SystemColors.HighlightText;
                backcolor = SystemColors.Highlight;
                Color windowcolor = SystemColors.Window;
                ControlPaint.FillRectangle(e.Graphics, rect, windowcolor);
            }
            // 通常状態
            else
            {
                dis = DrawItemState.None;
                forecolor = SystemColors.WindowText;
                backcolor = SystemColors.Window;

                Color windowcolor = SystemColors.Window;
                ControlPaint.FillRectangle(e.Graphics, rect, windowcolor);
            }

            // An empty item area, such as a control narrower than its button, skips item drawing.
            if ((rect.Width > 0) && (rect.Height > 0))
            {
                // Clipping keeps OnDrawItem handlers from painting over the button.
                e.Graphics.IntersectClip(rect);
                // Index -1 marks that no list item is being drawn by position.
                this.OnDrawItem(new DrawItemEventArgs(e.Graphics,
                    this.Font, rect, -1, dis, forecolor, backcolor));
            }

            // Paint subscribers draw last, still under the narrowed clip when the item area was
            // drawn.
            base.OnPaint(e);

        }

        /// <summary>
        /// マウスが押されたときの処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Repaints at once, before the press is evaluated.
            this.Refresh();
            base.OnMouseDown(e);
            // クライアント領域からComboBoxButtonの部分だけ控除
            Rectangle boundRect =
                ControlPaint.GetComboBoxButtonBounds(this.ClientRectangle);
            // マウスポインタのフォーム上の位置
            System.Drawing.Point pos = System.Windows.Forms.Control.MousePosition;
            // クライアント上の位置
            System.Drawing.Point p = this.PointToClient(pos);

            // マウスの位置がComboBoxButtonの上かつ左ボタンが押されているなら
            if (boundRect.Contains(p) && e.Button == MouseButtons.Left)
            {
                // The flag makes OnPaint show the pressed look until OnMouseUp or OnMouseLeave
                // clears it.
                this.mouseDowned = true;
                this.Invalidate();
                // ドロップダウンイベントを発生させる
                this.OnDropDown(EventArgs.Empty);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // マウスの左ボタンが離されたら無効
            if (e.Button == MouseButtons.Left)
            {
                // Only releasing the left button ends the pressed look, matching the press that
                // set it.
                this.mouseDowned = false;
                this.Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            // Cleared whatever button is down, so dragging off the control cancels the pressed
            // look.
            this.mouseDowned = false;
            this.Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Negative delta moves to the next item and positive to the previous one, with the
            // same select-all-first rule as the arrow keys.
            if (e.Delta != 0)
            {
                if (this.textBox.SelectionLength == this.textBox.TextLength)
                {
                    // 下にスクロールされたら次のアイテムを選択
                    if (e.Delta < 0)
                    {
                        this.OnNextItem(EventArgs.Empty);
                    }
                    // 上にスクロールされたら前のアイテムを選択
                    else if (e.Delta > 0)
                    {
                        this.OnPrevItem(EventArgs.Empty);
                    }
                }
                else
                {
                    this.textBox.SelectAll();
                }
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            // Repaints so the focus-dependent background from OnPaint is redrawn.
            this.Invalidate();
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            this.Invalidate();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            return base.ProcessDialogKey(keyData);
        }
    }
}
