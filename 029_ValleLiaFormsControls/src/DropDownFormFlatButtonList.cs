/*
 * Builds a borderless drop-down form of FlatButton controls and reports which one the user picks.
 * One of three builders fills it: SetItems with explicit row and column positions, SetItems with a
 * string list wrapped into rows, or SetItemsListStyle for a single column with separators. After
 * building, CalcListStyleWidth can widen the list style and CalcBounds places the form from a cell
 * rectangle; both read the size the builders set, so they run afterwards. Every button click goes
 * to Button_Click, which raises Selected with the button's TabIndex (the item's index) and closes
 * the form. Showing and closing register and unregister the form with Application.FormManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;
using SystemColors = System.Drawing.SystemColors;
namespace ValleLia.Forms.Controls
{
    //
    // DropDownFormFlatButtonList
    //
    public class DropDownFormFlatButtonList : Form
    {
        /// <summary>
        /// Grid position of one button, counted in cells that are ItemWidth pixels wide and 66
        /// pixels high.
        /// </summary>
        public class Item
        {
            public int Row;
            public int Column;
            public string Text;
            public string ImageKey;
        }
        //
        // Events
        //
        public event SelectedIndexEventHandler Selected;
        /// <summary>
        /// Cell width used by every builder and as the list-style form width; the builders read it,
        /// so it has to be set before they are called.
        /// </summary>
        public int ItemWidth;

        public DropDownFormFlatButtonList()
        {
            this.ItemWidth = 60;
        }

        /// <summary>
        /// Places item i at (Column * ItemWidth, Row * 66), so Row 1, Column 2 with the default
        /// width lands at (120, 66); two items with the same Row and Column overlap, and the
        /// builder does not check for this.
        /// </summary>
        public void SetItems(List<DropDownFormFlatButtonList.Item> items, bool showText, int selected)
        {
            SuspendLayout();
            // Declares the layout as designed at 96 DPI so Dpi auto-scaling can resize it on other
            // displays.
            SizeF s = new SizeF(96f, 96f);
            AutoScaleDimensions = s;
            AutoScaleMode = AutoScaleMode.Dpi;
            ControlBox = false;
            Rectangle r = new Rectangle();
            r.Width = ItemWidth;
            r.Height = 66;
            EventHandler handler = this.Button_Click;
            for (int i = 0; i < items.Count; i++)
            {
                int col = items[i].Column;
                r.X = (ItemWidth * col);
                r.Y = (items[i].Row * 66);
                FlatButton b = new FlatButton();
                b.ButtonText = items[i].Text;
                b.ButtonImageKey = items[i].ImageKey;
                b.ShowText = showText;
                b.ShowImage = true;
                b.LargeImage = true;
                b.Location = r.Location;
                b.Size = r.Size;
                b.Vertical = true;
                // Matches against the list index, so a selected value of -1 or one past the end
                // leaves no button checked.
                b.Checked = (i == selected);
                // TabIndex holds the item index that Button_Click passes to Selected.
                b.TabIndex = i;
                b.ButtonClick += handler;
                Controls.Add(b);
                b.GetButtonImage();
            }
            // The client size is the furthest right and bottom edge of any child, starting from
            // zero, so an empty list gives a zero-sized client area; Controls is never cleared, so
            // children from an earlier build count too.
            Size cs = new Size();
            IEnumerator myEnum = Controls.GetEnumerator();
            while (myEnum.MoveNext())
            {
                Control c = (Control)myEnum.Current;
                if (cs.Width < c.Right)
                    cs.Width = c.Right;
                if (cs.Height < c.Bottom)
                    cs.Height = c.Bottom;
            }
            ClientSize = cs;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "DropDownFormFlatButtonList";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ResumeLayout(false);
            Application.DpiHelper.SetupDefaultFont(this);
        }

        /// <summary>
        /// Lays the strings out left to right and wraps after breakCount buttons per row; image
        /// keys pair with items by index.
        /// </summary>
        public void SetItems(StringCollection items, StringCollection itemImageKeys, bool showText, int breakCount, int selected)
        {
            SuspendLayout();
            SizeF s = new SizeF(96f, 96f);
            AutoScaleDimensions = s;
            AutoScaleMode = AutoScaleMode.Dpi;
            ControlBox = false;
            Rectangle r = new Rectangle();
            r.X = 0;
            r.Y = 0;
            r.Width = ItemWidth;
            r.Height = 66;
            // With no usable breakCount, picks the smallest n of at least 2 with n*n >= count: 5
            // items try 2 (5 > 4), then 3, giving 3 columns; 4 items stop at 2; 0 or 1 item keep
            // 1.
            if (breakCount <= 0)
            {
                breakCount = 1;
                if (items.Count > 1)
                {
                    do
                        breakCount++;
                    while (items.Count > breakCount * breakCount);
                }
            }
            EventHandler handler = this.Button_Click;
            // col counts buttons already in the current row. When it reaches breakCount, the next
            // button starts a new row 66 pixels lower as its first entry, so col becomes 1. With
            // breakCount 3, items 0 to 2 fill row 0 and item 3 wraps.
            int col = 0;
            for (int i = 0; i < items.Count; i++)
            {
                if (col >= breakCount)
                {
                    col = 1;
                    r.X = 0;
                    r.Y += r.Height;
                }
                else
                {
                    col++;
                }
                FlatButton b = new FlatButton();
                b.ButtonText = items[i];
                // If there are fewer image keys than items, the remaining buttons get no key.
                if (i < itemImageKeys.Count)
                    b.ButtonImageKey = itemImageKeys[i];
                b.ShowText = showText;
                b.ShowImage = true;
                b.LargeImage = true;
                b.Location = r.Location;
                b.Size = r.Size;
                b.Vertical = true;
                b.Checked = (i == selected);
                b.TabIndex = i;
                b.ButtonClick += handler;
                Controls.Add(b);
                b.GetButtonImage();
                // Advances by the button's width, which is the ItemWidth assigned from r.Size
                // above.
                r.X += b.Width;
            }
            Size cs = new Size();
            IEnumerator myEnum = Controls.GetEnumerator();
            while (myEnum.MoveNext())
            {
                Control c = (Control)myEnum.Current;
                if (cs.Width < c.Right)
                    cs.Width = c.Right;
                if (cs.Height < c.Bottom)
                    cs.Height = c.Bottom;
            }
            ClientSize = cs;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "DropDownFormFlatButtonList";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ResumeLayout(false);
            Application.DpiHelper.SetupDefaultFont(this);
        }

        /// <summary>
        /// Stacks 22-pixel rows in one column. Entries equal to "Separator" become a 1-pixel line
        /// that takes 3 pixels of height and cannot be clicked. The list index i still counts
        /// separators, so selected and the reported index of later buttons both refer to positions
        /// in items.
        /// </summary>
        public void SetItemsListStyle(StringCollection items, StringCollection itemImageKeys, int selected)
        {
            SuspendLayout();
            SizeF s = new SizeF(96f, 96f);
            AutoScaleDimensions = s;
            AutoScaleMode = AutoScaleMode.Dpi;
            ControlBox = false;
            Rectangle r = new Rectangle();
            r.X = 0;
            r.Y = 0;
            r.Width = ItemWidth;
            r.Height = 22;
            EventHandler handler = this.Button_Click;
            for (int i = 0; i < items.Count; i++)
            {
                string name = "Separator";
                if ((items[i] == name))
                {
                    Label sep = new Label();
                    sep.Name = "Separator";
                    Point p = new Point(r.X, (r.Y + 1));
                    sep.Location = p;
                    Size sz = new Size((ItemWidth - 2), 1);
                    sep.Size = sz;
                    Color cl = SystemColors.ControlDark;
                    sep.BackColor = cl;
                    Controls.Add(sep);
                    r.Y += 3;
                }
                else
                {
                    FlatButton b = new FlatButton();
                    b.ShowText = true;
                    b.ButtonText = items[i];
                    // A null key list hides images on every button; a shorter list shows images
                    // but leaves the keys of later buttons unset.
                    if ((itemImageKeys != null))
                    {
                        b.ShowImage = true;
                        if ((i < itemImageKeys.Count))
                            b.ButtonImageKey = itemImageKeys[i];
                    }
                    else
                    {
                        b.ShowImage = false;
                    }
                    b.Bounds = r;
                    b.Checked = (i == selected);
                    b.TabIndex = i;
                    b.ButtonClick += handler;
                    Controls.Add(b);
                    r.Y += 22;
                }
            }
            // The height is the accumulated row offset; the width stays ItemWidth until
            // CalcListStyleWidth widens it.
            int w = ItemWidth;
            Size cs = new Size(w, r.Y);
            ClientSize = cs;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "DropDownFormFlatButtonList";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ResumeLayout(false);
            Application.DpiHelper.SetupDefaultFont(this);
        }

        /// <summary>
        /// Takes the largest GetTextOverLength among the buttons and adds it to every child,
        /// separators included, and to the form. Each call adds again, and a largest value of 0 or
        /// less changes nothing.
        /// </summary>
        public void CalcListStyleWidth()
        {
            int w = 0;
            IEnumerator myEnum = Controls.GetEnumerator();
            while (myEnum.MoveNext())
            {
                FlatButton c = (myEnum.Current as FlatButton);
                if ((c != null))
                {
                    int cw = c.GetTextOverLength();
                    if ((cw > w))
                        w = cw;
                }
            }

            if ((w > 0))
            {
                myEnum = Controls.GetEnumerator();
                while (myEnum.MoveNext())
                {
                    Control c = (Control)myEnum.Current;
                    c.Width += w;
                }
                Width += w;
            }
        }

        /// <summary>
        /// Depends on the current Size, so it belongs after the items are built and any widening is
        /// done.
        /// </summary>
        public void CalcBounds(Rectangle cellBounds)
        {
            Rectangle r = ControlPaint.GetDropDownBounds(cellBounds, Size);
            Bounds = r;
        }

        /// <summary>
        /// Enter and Escape both close the form without raising Selected; returning true stops
        /// further handling of the key.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if ((keyData == Keys.Enter))
            {
                Close();
                return true;
            }
            else
            {
                if ((keyData == Keys.Escape))
                {
                    Close();
                    return true;
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Registration here is paired with the Remove call in OnClosed.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Application.FormManager.AddDropDown(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.FormManager.Remove(this);
        }

        /// <summary>
        /// Selected is raised before Close, so handlers still see the open form; a sender that is
        /// not a FlatButton only closes it.
        /// </summary>
        private void Button_Click(object sender, EventArgs e)
        {
            FlatButton b = (sender as FlatButton);
            if ((b != null))
            {
                // Copying the delegate first means an unsubscribe between the null check and the
                // call cannot cause a null invocation.
                SelectedIndexEventHandler handler = this.Selected;
                if (handler != null)
                    handler(this, new SelectedIndexEventArgs(b.TabIndex));
            }
            Close();
        }
    }
}
