/*
 * Draws a title strip on a Label with an optional close button and pin toggle, and lets the user
 * drag the top-level form by pressing on the rest of the strip. The mouse handlers share
 * per-button hover and pressed flags. OnMouseMove sets the hover flags, OnMouseDown sets a pressed
 * flag or starts a drag, and OnMouseUp acts only when both flags of the same button are still set.
 * OnPaint reads the same flags to pick each button's ButtonState. Both painting and hit-testing
 * take button positions from the same bounds methods, which depend on Dock. A companion designer
 * hides the inherited label properties from the property grid.
 */
#pragma warning disable IDE0079
#pragma warning disable CS8625
#pragma warning restore CS8618
namespace ValleLia.Forms.Controls
{
    using System;
#pragma warning restore IDE0079
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using static ValleLia.Application;
    using ButtonState = ValleLia.Forms.ButtonState;
    using ControlPaint = ValleLia.Forms.ControlPaint;
    using Application = ValleLia.Application;
    /// <summary>
    /// ミニタイトル
    /// </summary>
    [Designer(typeof(MiniTitleDesigner))]
    public partial class MiniTitle : Label
    {
        /// <summary>
        /// 閉じるボタン　　ON
        /// </summary>
        private bool hotCloseButton;

        /// <summary>
        /// 閉じるボタン　　押下中
        /// </summary>
        private bool mouseDownCloseButton;

        /// <summary>
        /// ピンボタン　　ON
        /// </summary>
        private bool hotPinButton;

        /// <summary>
        /// ピンボタン　　押下中
        /// </summary>
        private bool mouseDownPinButton;

        /// <summary>
        /// フォームの移動するか
        /// </summary>
        private bool formMove;

        /// <summary>
        /// フォームの移動前の位置
        /// </summary>
        private Point formMovePoint;

        /// <summary>
        /// コンストラクタ 
        /// </summary>
        public MiniTitle()
        {
            // These defaults match the DefaultValue attributes on the public properties, so the
            // designer treats an untouched control as unchanged and does not serialize these
            // values.
            this.showCloseButton = true;
            this.showPinButton = false;
            this.pushedPinButton = false;
        }
    }
    /// <summary>
    /// ControlDesigner
    /// </summary>
    public class MiniTitleDesigner : ControlDesigner
    {
        #region MiniTitleDesigner's methods

        /// <summary>
        /// ControlDesigner
        /// </summary>
        protected override void PostFilterProperties(IDictionary Properties)
        {
            // The base filter runs first, then the label's text, image, font, cursor and sizing
            // properties are removed from the grid. OnPaint draws no text or image, and AutoSize
            // is fixed to false.
            base.PostFilterProperties(Properties);
            Properties.Remove("AutoSize");
            Properties.Remove("Image");
            Properties.Remove("ImageAlign");
            Properties.Remove("ImageIndex");
            Properties.Remove("ImageKey");
            Properties.Remove("ImageList");
            Properties.Remove("Text");
            Properties.Remove("TextAlign");
            Properties.Remove("Font");
            Properties.Remove("RightToLeft");
            Properties.Remove("Cursor");
            GC.KeepAlive(this);
        }
        #endregion
    }

    /// <summary>
    /// MiniTitle's methods
    /// </summary>
    public partial class MiniTitle : Label
    {
        /// <summary>
        /// 閉じるボタンの表示非表示
        /// </summary>
        private bool showCloseButton;

        /// <summary>
        /// ピンボタンの表示非表示
        /// </summary>
        private bool showPinButton;

        /// <summary>
        /// ピンボタンのOn/Off
        /// </summary>
        private bool pushedPinButton;

        #region MiniTitle's methods

        /// <summary>
        /// 閉じるボタンの表示非表示
        /// </summary>
        [Category("MiniTitle")]
        [DefaultValue(true)]
        [Browsable(true)]
        [Description("閉じるボタンの表示非表示")]
        public bool ShowCloseButton
        {
            get
            {
                return showCloseButton;
            }
            set
            {
                // The setter does not compare the new value with the old one, so assigning the
                // same value still schedules a repaint.
                showCloseButton = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// ピンボタンの表示非表示
        /// </summary>
        [Category("MiniTitle")]
        [DefaultValue(false)]
        [Browsable(true)]
        [Description("ピンボタンの表示非表示")]
        public bool ShowPinButton
        {
            get
            {
                return showPinButton;
            }
            set
            {
                // Showing or hiding the pin does not clear its hover or pressed flags. Those flags
                // are only rechecked on the next mouse move.
                showPinButton = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// ピンボタンのOn/Off
        /// </summary>
        [Category("MiniTitle")]
        [DefaultValue(false)]
        [Browsable(true)]
        [Description("ピンボタンのOn/Off")]
        public bool PushedPinButton
        {
            get
            {
                return pushedPinButton;
            }
            set
            {
                // Setting this from code raises no event. The mouse toggle in OnMouseUp writes the
                // field directly and repaints with Refresh instead.
                pushedPinButton = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// 閉じるボタンクリック
        /// </summary>
        [Category("MiniTitle")]
        [Description("閉じるボタンクリック")]
        public event EventHandler CloseButtonClick;

        /// <summary>
        ///　DefaultSize
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                // With the default Dock, an 80 by 22 strip puts the 11-unit buttons in a column
                // centered across the 80-pixel width.
                Size size = new Size(80, 22);
                Size result = size;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        ///　DefaultMargin
        /// </summary>
        protected override Padding DefaultMargin
        {
            get
            {
                Padding padding = new Padding(0);
                Padding result = padding;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        ///　DefaultPadding
        /// </summary>
        protected override Padding DefaultPadding
        {
            get
            {
                Padding padding = new Padding(5);
                Padding result = padding;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        ///　AutoSize
        /// </summary>
        public override bool AutoSize
        {
            get
            {
                // Always false, and the setter ignores the value, so the control keeps whatever
                // size it is given.
                return false;
            }
            set
            {
              
            }
        }
        /// <summary>
        /// 背景ペイント 
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            //何もしない
        }
        /// <summary>
        /// ペイント 
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The whole client rectangle is filled here, which is why OnPaintBackground can skip
            // the background pass without leaving unpainted areas.
            Color colorFace = Application.SystemColors.RibonItemBorder;
            Rectangle rectangle = this.ClientRectangle;
            ControlPaint.FillRectangle(e.Graphics, rectangle, colorFace);
            if (this.showCloseButton)
            {
                // Disabled overrides everything. Pressed needs both hover and pressed. For
                // example, if the user presses on the close button and then moves off it,
                // hotCloseButton becomes false and the button draws Normal, even though
                // mouseDownCloseButton is still true.
                ButtonState d = ButtonState.Normal;
                if (this.Enabled)
                {
                    bool isHover = this.hotCloseButton;
                    if (isHover && this.mouseDownCloseButton)
                    {
                        d = ButtonState.Pressed;
                    }
                    else if (isHover)
                    {
                        d = ButtonState.Hot;
                    }
                }
                else
                {
                    d = ButtonState.Disabled;
                }
                Color colorBG = Application.SystemColors.RibonItemBorder;
                Color colorFG = Application.SystemColors.RibonItemText;
                Rectangle bounds2 = this.GetCloseButtonBounds();
                ControlPaint.DrawCloseIconButton(e.Graphics, bounds2, colorFG, colorBG, d);
            }
            if (this.showPinButton)
            {
                // The same state rules apply as for the close button. The pin's on/off state is
                // passed separately, so a pushed pin can still show Hot or Pressed.
                ButtonState d = ButtonState.Normal;
                if (this.Enabled)
                {
                    bool isHover = this.hotPinButton;
                    if (isHover && this.mouseDownPinButton)
                    {
                        d = ButtonState.Pressed;
                    }
                    else if (isHover)
                    {
                        d = ButtonState.Hot;
                    }
                }
                else
                {
                    d = ButtonState.Disabled;
                }
                Color colorBG = Application.SystemColors.RibonItemBorder;
                Color colorFG =  Application.SystemColors.RibonItemText;
                Rectangle bounds2 = this.GetPinButtonBounds();
                var isPushed = this.pushedPinButton;
                ControlPaint.DrawPinIconButton(e.Graphics, bounds2, colorFG, colorBG, isPushed, d);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// MouseMove 
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // While formMove is false, moves only update hover. While it is true, moves drag the
            // form and hover flags are left unchanged.
            if (!this.formMove)
            {
                // isRefresh is set only when a hover flag actually flips. This means at most one
                // synchronous repaint per move event, and none while the cursor stays inside or
                // outside a button.
                bool isRefresh = false;
                if (this.showCloseButton)
                {
                    Point cursorPoint = e.Location;
                    Rectangle rect = this.GetCloseButtonBounds();
                    bool contains = rect.Contains(cursorPoint);
                    if (this.hotCloseButton != contains)
                    {
                        this.hotCloseButton = contains;
                        isRefresh = true;
                    }
                }
                if (this.showPinButton)
                {
                    Point cursorPoint = e.Location;
                    Rectangle rect = this.GetPinButtonBounds();
                    bool contains = rect.Contains(cursorPoint);
                    if (this.hotPinButton != contains)
                    {
                        this.hotPinButton = contains;
                        isRefresh = true;
                    }
                }
                if (isRefresh)
                {
                    this.Refresh();
                }
            }
            else
            {
                // If the top-level control is not a Form, the drag does nothing.
                if (this.TopLevelControl is Form form)
                {
                    Point p = e.Location;
                    Point pointScreen = this.PointToScreen(p);
                    // Screen coordinates are used because the control moves along with the form,
                    // so e.Location would barely change during a drag. For example, with a
                    // recorded point of (100,50) and the cursor now at (104,47), the delta is
                    // (4,-3). The form shifts by that amount and (104,47) becomes the new
                    // reference.
                    int height = pointScreen.Y - this.formMovePoint.Y;
                    Size delta = new Size(pointScreen.X - this.formMovePoint.X, height);
                    // A zero delta leaves both the form and the reference point unchanged.
                    if ((delta.Height != 0) || (delta.Width != 0))
                    {
                        this.formMovePoint = pointScreen;
                        Point location = form.Location + delta;
                        form.Location = location;
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// MouseLeave 
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving the control ends any drag and clears all button flags. A fast drag that lets
            // the cursor get ahead of the form therefore stops moving the form.
            base.OnMouseLeave(e);
            bool isRefresh = false;
            this.formMove = false;
            if (hotCloseButton || mouseDownCloseButton)
            {
                mouseDownCloseButton = false;
                hotCloseButton = false;
                isRefresh = true;
            }
            if (hotPinButton || mouseDownPinButton)
            {
                mouseDownPinButton = false;
                hotPinButton = false;
                isRefresh = true;
            }
            if (isRefresh)
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// MouseDown 
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the left button matters. The close button is checked before the pin, and a
            // press counts on a button only if an earlier move already marked it hot.
            if (e.Button == MouseButtons.Left)
            {
                if (this.hotCloseButton)
                {
                    this.mouseDownCloseButton = true;
                    this.Refresh();
                }
                else if (this.hotPinButton)
                {
                    this.mouseDownPinButton = true;
                    this.Refresh();
                }
                else
                {
                    Point p = e.Location;
                    Rectangle  cr = this.ClientRectangle;
                    // A drag starts from the screen position of the press, which OnMouseMove then
                    // uses as the reference point for each delta.
                    if(cr.Contains(p))
                    {
                        this.formMove = true;
                        Point p2 = e.Location;
                        Point cp = this.PointToScreen(p2);
                        this.formMovePoint = cp;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// MouseUp 
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // A release that is not part of a drag acts only when hover and pressed are both still
            // set on the same button. Pressing a button, sliding off and releasing therefore
            // cancels the action.
            if (e.Button == MouseButtons.Left)
            {
                if (!this.formMove)
                {
                    if (this.hotCloseButton && this.mouseDownCloseButton)
                    {
                        // The event is raised before Close, so handlers run while the form is
                        // still open. With no Form at the top, neither the event nor Close
                        // happens.
                        if (this.TopLevelControl is Form form)
                        {
                            this.OnClickCloseButton();
                            form.Close();
                        }
                    }
                    else if (this.hotPinButton && this.mouseDownPinButton)
                    {
                        // The pin toggles on each completed click and repaints at once. No event
                        // reports the change.
                        bool Pinned = !this.pushedPinButton;
                        this.pushedPinButton = Pinned;
                        this.Refresh();
                    }
                    // Every non-drag left release clears all flags, so the buttons draw Normal
                    // until the next mouse move marks one hot again.
                    this.hotCloseButton = false;
                    this.mouseDownCloseButton = false;
                    this.hotPinButton = false;
                    this.mouseDownPinButton = false;
                }
                else
                {
                    // Releasing after a drag only ends the drag. The button flags stay as they
                    // were, because moves during the drag do not touch them.
                    this.formMove = false;
                }
            }
        }

        /// <summary>
        /// 閉じるボタンのサイズ
        /// </summary>
        private Rectangle GetCloseButtonBounds()
        {
            // In a strip docked to the top or bottom, the button sits flush with the right edge
            // and is centered vertically. For example, a 200 by 22 client area with a size of 11
            // gives X = 0 - 11 + 200 = 189 and Y = (22 - 11) / 2 = 5, using integer division.
            // Otherwise the button is centered horizontally at the top. For example, a width of 22
            // gives X = 5 and Y = 0.
            int buttonSize = DpiHelper.ToDevice(11);
            Rectangle r = this.ClientRectangle;
            if ((this.Dock == DockStyle.Top) || (this.Dock == DockStyle.Bottom))
            {
                int paddingx = r.X - buttonSize;
                r.X = r.Width + paddingx;
                int paddingy = (r.Height - buttonSize) / 2;
                r.Y += paddingy;
                r.Width = buttonSize;
                r.Height = buttonSize;
            }
            else
            {
                int padding = (r.Width - buttonSize) / 2;
                r.X += padding;
                r.Width = buttonSize;
                r.Height = buttonSize;
            }
            GC.KeepAlive(this);
            return r;
        }

        /// <summary>
        /// ピンボタンのサイズ
        /// </summary>
        private Rectangle GetPinButtonBounds()
        {
            // The pin uses the close button's position and is shifted one button size when the
            // close button is shown. In a top or bottom strip it moves left (189 becomes 178 in
            // the 200-wide example). Otherwise it moves down, stacking below the close button.
            // Hit-testing in OnMouseMove uses these same bounds.
            Rectangle r = this.ClientRectangle;
            int buttonSize = DpiHelper.ToDevice(11);
            if ((this.Dock == DockStyle.Top) || (this.Dock == DockStyle.Bottom))
            {
                int padding = r.X - buttonSize;
                r.X = r.Width + padding;
                int paddingy = (r.Height - buttonSize) / 2;
                r.Y += paddingy;
                r.Width = buttonSize;
                r.Height = buttonSize;
                if (this.showCloseButton)
                {
                    r.X -= buttonSize;
                }
            }
            else
            {
                int padding = (r.Width - buttonSize) / 2;
                r.X += padding;
                r.Width = buttonSize;
                r.Height = buttonSize;
                if (this.showCloseButton)
                {
                    r.Y += buttonSize;
                }
                
            }
            GC.KeepAlive(this);
            return r;
        }

        /// <summary>
        /// 閉じるボタンクリック
        /// </summary>
        private void OnClickCloseButton()
        {
            // With no subscribers, nothing is called. OnMouseUp calls this just before closing the
            // form.
            this.CloseButtonClick?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
