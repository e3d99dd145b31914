/*
 * A borderless, transparent pop-up for editing a length: a numeric text box plus two radio buttons
 * that callers place at screen points, so the controls appear to float over whatever lies beneath.
 * The caller sets the starting value with SetDefLength, places the controls with the Set...Pos
 * methods, and can call CheckOverlap to move the text box off the buttons. Enter closes and keeps
 * the typed value; Escape restores the default first. Text and radio changes are re-raised as the
 * dialog's own TextChanged and checkChanged events, and dragging the form or the text box moves
 * the whole window.
 */
namespace ValleLia.Commands.Facility
{
    using ValleLia.Forms.Controls;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
    using static ValleLia.Application;
    using System.Collections.Generic;
    using ValleLia.Entities;
    using ValleLia.Entities.Architecture;
    using System.Runtime.InteropServices;
    using System.Runtime.ExceptionServices;
    using RadioButton = System.Windows.Forms.RadioButton;

    public class SetLengthDialog : Form
    {
        private Container components = null;
        private TextBoxWithHeadline textBoxWithHeadline1;
        private RadioButton radioButtonLeft;
        private RadioButton radioButtonRight;
        /// <summary>
        /// True between a mouse press and release on the form or text box; only while set does
        /// MouseMove move the window.
        /// </summary>
        private bool mouseDown;
        /// <summary>
        /// Press position in the client coordinates of the control that got the press, used as the
        /// drag origin.
        /// </summary>
        private Point DownPoint;
        private bool closed = false;
        /// <summary>
        /// Value that Escape restores; it stays 0 until SetDefLength is called.
        /// </summary>
        private double defLength;

        public SetLengthDialog()
        {
            // Cleared only once setup succeeds, so a throwing InitializeComponent disposes the
            // half-built form before the exception propagates.
            bool shouldDispose = true;

            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                shouldDispose = false;
            }
            finally
            {
                if (shouldDispose)
                {
                    base.Dispose(true);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The components container is disposed only on an explicit Dispose; base disposal
            // still runs in the finally even if that throws.
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void DisposeComponents()
        {
            Container container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
            GC.KeepAlive(this);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SetLengthDialog));
            this.textBoxWithHeadline1 = new TextBoxWithHeadline();
            this.radioButtonLeft = new RadioButton();
            this.radioButtonRight = new RadioButton();
            this.SuspendLayout();
            resources.ApplyResources(this.textBoxWithHeadline1, "textBoxWithHeadline1");
            this.textBoxWithHeadline1.Name = "textBoxWithHeadline1";
            this.textBoxWithHeadline1.ValueType = ValleLia.Forms.Controls.ValueType.NormalLen;
            this.textBoxWithHeadline1.TextChanged += new EventHandler(this.textBoxWithHeadline1_TextChanged);
            this.textBoxWithHeadline1.MouseDown += new MouseEventHandler(this.textBoxWithHeadline1_MouseDown);
            this.textBoxWithHeadline1.MouseMove += new MouseEventHandler(this.textBoxWithHeadline1_MouseMove);
            this.textBoxWithHeadline1.MouseUp += new MouseEventHandler(this.textBoxWithHeadline1_MouseUp);
            resources.ApplyResources(this.radioButtonLeft, "radioButtonLeft");
            this.radioButtonLeft.Name = "radioButtonLeft";
            this.radioButtonLeft.TabStop = true;
            this.radioButtonLeft.UseVisualStyleBackColor = true;
            this.radioButtonLeft.CheckedChanged += new EventHandler(this.radioButtonLeft_CheckedChanged);
            resources.ApplyResources(this.radioButtonRight, "radioButtonRight");
            this.radioButtonRight.Name = "radioButtonRight";
            this.radioButtonRight.TabStop = true;
            this.radioButtonRight.UseVisualStyleBackColor = true;
            this.radioButtonRight.CheckedChanged += new EventHandler(this.radioButtonRight_CheckedChanged);
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Dpi;
            Color magenta = Color.Magenta;
            this.BackColor = magenta;
            this.ControlBox = false;
            RadioButton[] buttons = new RadioButton[] { this.radioButtonRight, this.radioButtonLeft };
            this.Controls.AddRange(buttons);
            TextBoxWithHeadline[] textBoxes = new TextBoxWithHeadline[] { this.textBoxWithHeadline1 };
            this.Controls.AddRange(textBoxes);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "SetLengthDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            Color color2 = Color.Magenta;
            base.TransparencyKey = color2;
            base.Paint += new PaintEventHandler(this.SetLengthDialog_Paint);
            base.MouseDown += new MouseEventHandler(this.SetLengthDialog_MouseDown);
            base.MouseMove += new MouseEventHandler(this.SetLengthDialog_MouseMove);
            base.MouseUp += new MouseEventHandler(this.SetLengthDialog_MouseUp);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public double Length
        {
            get
            {
                // Returns whatever the text box currently reports, so after Escape this is
                // defLength again.
                double valueDouble = this.textBoxWithHeadline1.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                this.textBoxWithHeadline1.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public bool MeasureAnchor
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Reports only the left button; true means left is chosen, false means anything
                // else, including both unchecked.
                bool flag = this.radioButtonLeft.Checked;
                GC.KeepAlive(this);
                return flag;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Checking one button lets WinForms uncheck its sibling, so the setter never sets
                // Checked to false itself.
                if (value)
                {
                    this.radioButtonLeft.Checked = true;
                }
                else
                {
                    this.radioButtonRight.Checked = true;
                }
                GC.KeepAlive(this);
            }
        }
        public Size TextBoxSize
        {
            get
            {
                Size size = this.textBoxWithHeadline1.Size;
                GC.KeepAlive(this);
                return size;
            }
        }

        public void SetDefLength(double value)
        {
            // Stored and also shown, so the box starts with the value Escape later falls back to.
            this.defLength = value;
            this.Length = value;
        }

        public void SetLeftButtonPos(Point point)
        {
            Point point2;
            // The incoming point is in screen coordinates. The button is centred on it: client
            // (100,50) with a 20x16 button gives location (90,42).
            point = this.PointToClient(point);
            int height = this.radioButtonLeft.Height;
            int y = point.Y;
            int width = this.radioButtonLeft.Width;
            int x = point.X;
            point2 = new Point(x - (width / 2), y - (height / 2));
            this.radioButtonLeft.Location = point2;
            GC.KeepAlive(this);
        }

        public void SetRightButtonPos(Point point)
        {
            Point point2;
            point = this.PointToClient(point);
            int height = this.radioButtonRight.Height;
            int y = point.Y;
            int width = this.radioButtonRight.Width;
            int x = point.X;
            point2 = new Point(x - (width / 2), y - (height / 2));
            this.radioButtonRight.Location = point2;
            GC.KeepAlive(this);
        }

        public void SetTextBoxPos(Point point)
        {
            // Unlike the buttons, the text box's top-left corner, not its centre, goes on the
            // point.
            point = this.PointToClient(point);
            this.textBoxWithHeadline1.Location = point;
            GC.KeepAlive(this);
        }

        public void SetRadioEnable([MarshalAs(UnmanagedType.U1)] bool l, [MarshalAs(UnmanagedType.U1)] bool r)
        {
            this.radioButtonLeft.Visible = l;
            this.radioButtonRight.Visible = r;
            // If the left button is hidden while it is the checked one, the choice moves to the
            // right button; the next test does the mirror case.
            if (!(l || !this.radioButtonLeft.Checked))
            {
                this.radioButtonRight.Checked = true;
            }
            if (!(r || !this.radioButtonRight.Checked))
            {
                this.radioButtonLeft.Checked = true;
            }
            GC.KeepAlive(this);
        }

        public new event EventHandler TextChanged;

        protected void raise_TextChanged(object value0, EventArgs value1)
        {
            EventHandler textChanged = this.TextChanged;
            textChanged?.Invoke(value0, value1);
        }

        public event EventHandler checkChanged;

        protected void raise_checkChanged(object value0, EventArgs value1)
        {
            EventHandler checkChanged = this.checkChanged;
            checkChanged?.Invoke(value0, value1);
        }

        public void CheckOverlap()
        {
            int halfButtonHeight;
            Point offset;
            Rectangle bounds = this.textBoxWithHeadline1.Bounds;
            Rectangle leftBounds = this.radioButtonLeft.Bounds;
            Rectangle rightBounds = this.radioButtonRight.Bounds;
            if (bounds.IntersectsWith(leftBounds) || bounds.IntersectsWith(rightBounds))
            {
                Point location = this.textBoxWithHeadline1.Location;
                Point leftLocation = leftBounds.Location;
                Point rightLocation = rightBounds.Location;
                // Buttons farther apart horizontally than vertically: the text box is raised by
                // half its height plus half a button height plus 1, e.g. heights 20 and 16 give an
                // offset of -19. Otherwise it is shifted right by half its width plus 1, e.g.
                // width 100 gives +51.
                if (Math.Abs((int) (leftLocation.X - rightLocation.X)) > Math.Abs((int) (leftLocation.Y - rightLocation.Y)))
                {
                    halfButtonHeight = (int) (leftBounds.Height * 0.5);
                    offset = new Point(0, -1 - ((int) (bounds.Height * 0.5)) - halfButtonHeight);
                }
                else
                {
                    offset = new Point(1 - ((int) (bounds.Width * -0.5)), 0);
                }
                // Moved once with no second overlap test, so a very large box may still cover a
                // button.
                location.Offset(offset);
                this.textBoxWithHeadline1.Location = location;
            }
            GC.KeepAlive(this);
        }

        private void SetLengthDialog_MouseDown(object sender, MouseEventArgs e)
        {
            this.mouseDown = true;
            Point location = e.Location;
            this.DownPoint = location;
            GC.KeepAlive(this);
        }

        private void SetLengthDialog_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.mouseDown)
            {
                Rectangle bounds = this.Bounds;
                Point point = e.Location;
                // The delta from the press point is added to the window bounds. Because the window
                // follows the cursor, the cursor keeps the same client position, so each move adds
                // only the newest motion.
                int y = point.Y - this.DownPoint.Y;
                Point point2 = e.Location;
                Point point3 = new Point(point2.X - this.DownPoint.X, y);
                bounds.X = point3.X + bounds.X;
                bounds.Y = point3.Y + bounds.Y;
                base.Bounds = bounds;
            }
        }

        private void SetLengthDialog_MouseUp(object sender, MouseEventArgs e)
        {
            this.mouseDown = false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter closes without touching the value, so Length keeps what was typed.
            if (keyData == Keys.Return)
            {
                this.Close();
                return true;
            }
            if (keyData == Keys.Escape)
            {
                // Restored before closing so a caller reading Length after close sees the default.
                this.Length = this.defLength;
                this.Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Registration on show is paired with the removal in OnClosed.
            FormManager.AddDropDown(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            FormManager.Remove(this);
        }

        private void radioButtonLeft_CheckedChanged(object sender, EventArgs e)
        {
            // Both buttons' handlers report here, so one click that moves the choice may raise
            // checkChanged twice, once per button; the sender is the dialog.
            this.raise_checkChanged(this, e);
        }

        private void radioButtonRight_CheckedChanged(object sender, EventArgs e)
        {
            this.raise_checkChanged(this, e);
        }

        private void textBoxWithHeadline1_TextChanged(object sender, EventArgs e)
        {
            // Re-raised with the dialog as sender through the new TextChanged event, which hides
            // Form.TextChanged.
            this.raise_TextChanged(this, e);
        }

        private void textBoxWithHeadline1_MouseDown(object sender, MouseEventArgs e)
        {
            // The press is forwarded so that dragging on the text box moves the window too;
            // DownPoint is then in text box coordinates, and the moves that follow come from the
            // same box, so the delta stays consistent.
            this.SetLengthDialog_MouseDown(sender, e);
        }

        private void textBoxWithHeadline1_MouseMove(object sender, MouseEventArgs e)
        {
            this.SetLengthDialog_MouseMove(sender, e);
        }

        private void textBoxWithHeadline1_MouseUp(object sender, MouseEventArgs e)
        {
            this.SetLengthDialog_MouseUp(sender, e);
        }

        private void SetLengthDialog_Paint(object sender, PaintEventArgs e)
        {
        }
    }
}
