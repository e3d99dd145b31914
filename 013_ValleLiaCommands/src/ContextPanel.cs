/*
 * Builds a vertical list of buttons, check boxes, radio groups, arbitrary controls and separator
 * lines, one row after another. The pos field holds the Y coordinate of the next row. Each Add
 * method places its control at pos, grows ClientSize height by the row height, widens the panel
 * only when the new control needs more room, and then advances pos. Fixed spacings are design
 * pixels multiplied by scaleFactor, which ScaleControl keeps current. ClearControl returns the
 * panel to its empty state, and GetChecked reads a named check box back.
 */
namespace ValleLia.Commands
{
    using Application = ValleLia.Application;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Point = System.Drawing.Point;
    using CheckBox = ValleLia.Forms.Controls.CheckBox;
    using RadioButton = ValleLia.Forms.Controls.RadioButton;
    using Label = ValleLia.Forms.Controls.Label;
    using Rectangle = System.Drawing.Rectangle;

    public class ContextPanel : UserControl
    {
        private Container components;
        /// <summary>
        /// Last scale passed to ScaleControl; all spacing in design pixels is multiplied by it.
        /// Until the first scaling it is one, matching standard display scaling.
        /// </summary>
        private SizeF scaleFactor = new SizeF(1f, 1f);
        /// <summary>
        /// Y coordinate, in client pixels, where the next row starts. Every Add method advances it
        /// by the height it took, and ClearControl resets it to zero.
        /// </summary>
        private int pos;

        /// <summary>
        /// If InitializeComponent or the font setup throws, the finally block disposes the partly
        /// built control before the exception leaves the constructor.
        /// </summary>
        public ContextPanel()
        {
            bool constructed = false;
            try
            {
                this.InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Owned components are disposed only when disposing is true. base.Dispose(true) sits in
        /// finally, so base cleanup still runs if that disposal throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(disposing);
            }
            else
            {
                try
                {
                    System.ComponentModel.Container components = this.components;
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    GC.KeepAlive(this);
                }
                finally
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// The panel starts 100 by 0 pixels, scaled from a 96 DPI design base, so its height comes
        /// only from the rows added later.
        /// </summary>
        private void InitializeComponent()
        {
            base.SuspendLayout();
            base.AutoScaleDimensions = new SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.Name = "ContextPanel";
            base.Size = new Size(100, 0);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Adds a full-width flat button as one row 22 design pixels tall. For example, at scale
        /// 1.5 the row is 33 pixels: the button gets height 33, ClientSize height grows by 33 and
        /// pos moves down 33.
        /// </summary>
        public void AddButton(string text, string imageKey, string name, [MarshalAs(UnmanagedType.U1)] bool enable, [MarshalAs(UnmanagedType.U1)] bool @checked, EventHandler eventHandler)
        {
            FlatButton button = new FlatButton {
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };
            if (!string.IsNullOrEmpty(name))
            {
                button.Name = name;
            }
            // The row height is recomputed from the current scale on every call, so rows added
            // after a DPI change use the new factor.
            SizeF tf2 = this.scaleFactor;
            int rowHeight = (int) Calc.Round((double) (tf2.Height * 22.0));
            if (!string.IsNullOrEmpty(imageKey))
            {
                button.ButtonImageKey = imageKey;
                button.ShowImage = true;
            }
            button.ButtonText = text;
            button.Enabled = enable;
            button.Checked = @checked;
            // The button spans the current client width at pos. Its Left and Right anchors let it
            // follow later widenings of the panel.
            button.Location = new Point(0, this.pos);
            Size clientSize = this.ClientSize;
            button.Size = new Size(clientSize.Width, rowHeight);
            // The panel's own handler, which closes the parent form, is attached ahead of the
            // caller's handler on the same event.
            button.ButtonClick += new EventHandler(this.ButtonClick);
            button.ButtonClick += eventHandler;
            this.Controls.Add(button);
            // The width the button needs is its width minus its current text area, plus the
            // measured text and a 2 design pixel margin. Example at scale 1: button 100 wide, text
            // bounds 70, text 90 gives 100 + (2 - 70) + 90 = 122, so the panel widens to 122.
            Rectangle textBounds = button.GetTextBounds();
            Size size = TextRenderer.MeasureText(text, button.Font);
            SizeF tf3 = this.scaleFactor;
            int extraWidth = ((int) Calc.Round((double) (tf3.Width * 2.0))) - textBounds.Width;
            int neededWidth = (button.Width + extraWidth) + size.Width;
            // The new size is built in a copy and assigned once, so height and width change in a
            // single ClientSize update. Width only ever grows here.
            clientSize = this.ClientSize;
            clientSize.Height += rowHeight;
            Size size4 = this.ClientSize;
            if (neededWidth > size4.Width)
            {
                clientSize.Width = neededWidth;
            }
            this.ClientSize = clientSize;
            this.pos += rowHeight;
        }

        /// <summary>
        /// Adds an enabled, unchecked button with an image and no name.
        /// </summary>
        public void AddButton(string text, string imageKey, EventHandler eventHandler)
        {
            this.AddButton(text, imageKey, null, true, false, eventHandler);
        }

        /// <summary>
        /// Adds an enabled, unchecked named button with an image.
        /// </summary>
        public void AddButton(string text, string imageKey, string name, EventHandler eventHandler)
        {
            this.AddButton(text, imageKey, name, true, false, eventHandler);
        }

        /// <summary>
        /// Adds an enabled, unchecked button with text only.
        /// </summary>
        public void AddButton(string text, EventHandler eventHandler)
        {
            this.AddButton(text, null, null, true, false, eventHandler);
        }

        /// <summary>
        /// Adds an auto-sized check box inset 3 design pixels from the left and from the top of its
        /// 22-pixel row. When hintID is given, a help icon is placed beside it.
        /// </summary>
        public void AddCheckBox(string text, string name, [MarshalAs(UnmanagedType.U1)] bool @checked, EventHandler eventHandler, string hintID)
        {
            SizeF scaleFactor;
            CheckBox box = new CheckBox();
            if (!string.IsNullOrEmpty(name))
            {
                box.Name = name;
            }
            scaleFactor = this.scaleFactor;
            int leftInset = (int) Calc.Round((double) (scaleFactor.Width * 3.0));
            scaleFactor = this.scaleFactor;
            int topInset = (int) Calc.Round((double) (scaleFactor.Height * 3.0));
            box.AutoSize = true;
            box.Location = new Point(leftInset, this.pos + topInset);
            box.Text = text;
            box.Checked = @checked;
            box.UseVisualStyleBackColor = true;
            // A null handler is simply not attached, so the check box can still be read later
            // through GetChecked.
            if (eventHandler != null)
            {
                box.CheckedChanged += eventHandler;
            }
            this.Controls.Add(box);
            // The help icon sits right after the box's right edge at the same Y, and its name is
            // name plus "HelpIcon". With no name it is just "HelpIcon".
            if (!string.IsNullOrEmpty(hintID))
            {
                HelpIcon icon = new HelpIcon {
                    Name = name + "HelpIcon",
                    PageName = hintID
                };
                Point location = box.Location;
                Size size = box.Size;
                int iconX = size.Width + location.X;
                icon.Location = new Point(iconX, box.Location.Y);
                this.Controls.Add(icon);
            }
            // The panel is widened to the box width plus a 6 design pixel right margin only when
            // that exceeds the current width. Example at scale 1: a 130-pixel box in a 100-pixel
            // panel makes it 136 wide. The help icon's width is not counted.
            scaleFactor = this.scaleFactor;
            int rowHeight = (int) Calc.Round((double) (scaleFactor.Height * 22.0));
            scaleFactor = this.scaleFactor;
            int rightMargin = (int) Calc.Round((double) (scaleFactor.Width * 6.0));
            Size clientSize = this.ClientSize;
            clientSize.Height += rowHeight;
            Size size7 = this.ClientSize;
            if ((box.Width + rightMargin) > size7.Width)
            {
                clientSize.Width = box.Width + rightMargin;
            }
            this.ClientSize = clientSize;
            this.pos += rowHeight;
        }

        /// <summary>
        /// Adds a named check box with no help icon.
        /// </summary>
        public void AddCheckBox(string text, string name, [MarshalAs(UnmanagedType.U1)] bool @checked, EventHandler eventHandler)
        {
            this.AddCheckBox(text, name, @checked, eventHandler, null);
        }

        /// <summary>
        /// Adds an unnamed check box with no help icon.
        /// </summary>
        public void AddCheckBox(string text, [MarshalAs(UnmanagedType.U1)] bool @checked, EventHandler eventHandler)
        {
            this.AddCheckBox(text, null, @checked, eventHandler);
        }

        /// <summary>
        /// Adds a named check box with no handler and no help icon.
        /// </summary>
        public void AddCheckBox(string text, string name, [MarshalAs(UnmanagedType.U1)] bool @checked)
        {
            this.AddCheckBox(text, name, @checked, null);
        }

        /// <summary>
        /// Places the caller's control at pos without scaling it. Its own height becomes the row
        /// height, and the panel widens to the control's width with no margin.
        /// </summary>
        public void AddControl(Control control)
        {
            control.Location = new Point(0, this.pos);
            this.Controls.Add(control);
            Size clientSize = this.ClientSize;
            clientSize.Height += control.Height;
            Size size = this.ClientSize;
            if (control.Width > size.Width)
            {
                clientSize.Width = control.Width;
            }
            this.ClientSize = clientSize;
            int oldPos = this.pos;
            this.pos = control.Height + oldPos;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Radio buttons with the same groupKey are collected in one child Panel named
        /// "ContextRadioPanel_" plus the key. The panel is created on first use at the current pos
        /// and grows by one row per button.
        /// </summary>
        public void AddRadioButton(string text, string name, string groupKey, [MarshalAs(UnmanagedType.U1)] bool @checked, EventHandler eventHandler)
        {
            SizeF scaleFactor;
            Size size2;
            Panel panel = null;
            string str = "ContextRadioPanel_" + groupKey;
            // If a control with that name exists but is not a Panel, the names key2, key3 and so
            // on are tried until a Panel is found or a name is free. Example: if
            // "ContextRadioPanel_A" is a Label and "ContextRadioPanel_A2" is absent, the loop
            // stops and a new panel takes the name "ContextRadioPanel_A2".
            if (this.Controls.ContainsKey(str))
            {
                panel = this.Controls[str] as Panel;
                int suffixNumber = 2;
                while (panel == null)
                {
                    int id = suffixNumber;
                    str = "ContextRadioPanel_" + groupKey + id.ToString();
                    suffixNumber++;
                    if (!this.Controls.ContainsKey(str))
                    {
                        break;
                    }
                    panel = this.Controls[str] as Panel;
                }
            }
            // A new group panel starts at full client width and zero height. Its height is raised
            // only by the rows added below.
            if (panel == null)
            {
                panel = new Panel {
                    Location = new Point(0, this.pos)
                };
                Size panelClientSize = this.ClientSize;
                panel.Size = new Size(panelClientSize.Width, 0);
                panel.Name = str;
                this.Controls.Add(panel);
            }
            RadioButton button = new RadioButton();
            if (!string.IsNullOrEmpty(name))
            {
                button.Name = name;
            }
            scaleFactor = this.scaleFactor;
            int leftInset = (int) Calc.Round((double) (scaleFactor.Width * 3.0));
            scaleFactor = this.scaleFactor;
            int topInset = (int) Calc.Round((double) (scaleFactor.Height * 3.0));
            // The button's Y is relative to its group panel: the panel's current height plus the
            // top inset, so each new button lands under the previous one in that group.
            Size size = panel.Size;
            int groupHeight = size.Height;
            button.AutoSize = true;
            button.Location = new Point(leftInset, groupHeight + topInset);
            button.Text = text;
            button.Checked = @checked;
            button.UseVisualStyleBackColor = true;
            if (eventHandler != null)
            {
                button.CheckedChanged += eventHandler;
            }
            panel.Controls.Add(button);
            // The group panel and this control both grow by one row, and both widen together when
            // the button plus its 6 design pixel margin is wider than the client area.
            scaleFactor = this.scaleFactor;
            int rowHeight = (int) Calc.Round((double) (scaleFactor.Height * 22.0));
            scaleFactor = this.scaleFactor;
            int rightMargin = (int) Calc.Round((double) (scaleFactor.Width * 6.0));
            Size clientSize = this.ClientSize;
            size2 = panel.Size;
            clientSize.Height += rowHeight;
            size2.Height += rowHeight;
            Size size5 = this.ClientSize;
            if ((button.Width + rightMargin) > size5.Width)
            {
                clientSize.Width = button.Width + rightMargin;
                size2.Width = button.Width + rightMargin;
            }
            this.ClientSize = clientSize;
            panel.Size = size2;
            this.pos += rowHeight;
        }

        public void AddRadioButton(string text, string groupKey, [MarshalAs(UnmanagedType.U1)] bool @checked, EventHandler eventHandler)
        {
            this.AddRadioButton(text, null, groupKey, @checked, eventHandler);
        }

        public void AddRadioButton(string text, string name, string groupKey, [MarshalAs(UnmanagedType.U1)] bool @checked)
        {
            this.AddRadioButton(text, name, groupKey, @checked, null);
        }

        /// <summary>
        /// Nothing is added while the panel has no children, so a list never begins with a line.
        /// </summary>
        public void AddSeparator()
        {
            if (this.Controls.Count <= 0)
            {
                GC.KeepAlive(this);
            }
            else
            {
                Label label = new Label();
                label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                // The line is one design pixel thick after scaling. At scale 2.0 it is 2 pixels
                // high, and pos and the client height move by the same amount.
                int lineThickness = (int) Calc.Round((double) this.scaleFactor.Height);
                Color windowText = SystemColors.WindowText;
                label.BackColor = windowText;
                label.Location = new Point(0, this.pos);
                Size clientSize = this.ClientSize;
                label.Size = new Size(clientSize.Width, lineThickness);
                this.Controls.Add(label);
                clientSize = this.ClientSize;
                clientSize.Height += lineThickness;
                this.ClientSize = clientSize;
                this.pos += lineThickness;
            }
        }

        /// <summary>
        /// Attached to every button, so any button click closes the form hosting this panel.
        /// </summary>
        private void ButtonClick(object sender, EventArgs e)
        {
            this.ParentForm.Close();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Removes all children and restores the 100 design pixel wide, zero-high empty state, so
        /// the next Add starts again at the top.
        /// </summary>
        public void ClearControl()
        {
            this.Controls.Clear();
            this.pos = 0;
            int defaultWidth = (int) Calc.Round((double) (this.scaleFactor.Width * 100.0));
            this.Size = new Size(defaultWidth, 0);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns true and writes the state of the first direct child whose name matches and is a
        /// CheckBox. A same-named control of another type is passed over. Radio buttons inside
        /// group panels are never found, and on false the checked argument is left unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetChecked(string name, ref bool @checked)
        {
            System.Collections.IEnumerator enumerator = this.Controls.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    Control current = (Control) enumerator.Current;
                    if (current.Name == name)
                    {
                        CheckBox box = current as CheckBox;
                        if (box != null)
                        {
                            @checked = box.Checked;
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
            }
            finally
            {
                // The enumerator is disposed if it supports IDisposable, the same cleanup a
                // foreach loop performs.
                System.IDisposable disposable = enumerator as System.IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Stores the factor after base scaling. Rows added later multiply their design-pixel
        /// spacings by it.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            this.scaleFactor = factor;
        }
    }
}
