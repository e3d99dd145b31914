/*
 * Owner-drawn list box that paints each entry as a flat button with an optional image and text. It
 * tracks the row under the mouse separately from the selected row. Entries are normally ItemData
 * objects carrying a key, text and image, and any other object is shown through its ToString. The
 * item height field feeds OnMeasureItem, and the hover index kept by OnMouseMove and OnMouseLeave
 * picks the hot look in OnDrawItem. GetMaxWidth measures with the same paddings and image gap that
 * the drawing uses, so the width it returns fits every row.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;

namespace ValleLia.Forms.Controls
{
    [Designer(typeof(FlatButtonListBoxDesigner))]
    public class FlatButtonListBox : ListBox
    {
        /// <summary>
        /// Row height handed to every row by OnMeasureItem; the variable draw mode measures each
        /// row through that override, so this field, not the base height, decides the size.
        /// </summary>
        private int itemHeight;

        /// <summary>
        /// Index of the row under the mouse, or -1 when there is none; only OnMouseMove and
        /// OnMouseLeave change it, and OnDrawItem compares each row with it to choose the hot look.
        /// </summary>
        private int hilightIndex;

        /// <summary>
        /// When set, the selected row shows the PinON image and the hovered row the PinOFF image at
        /// its right edge, and GetMaxWidth adds room for the pin; changing it does not repaint by
        /// itself.
        /// </summary>
        private bool showPin;

        [Category("FlatButtonListBox")]
        [Description("ハイライトチェンジ")]
        public event EventHandler HilightChanged;

        [DefaultValue(44)]
        [Category("FlatButtonListBox")]
        [Description("アイテムの高さ")]
        [Browsable(true)]
        public override int ItemHeight
        {
            get
            {
                return this.itemHeight;
            }
            set
            {
                this.itemHeight = value;
                // RefreshItems refreshes every item, so the owner-drawn list measures all rows
                // again with the new height instead of keeping their old size.
                base.RefreshItems();
            }
        }

        [Browsable(true)]
        [Category("FlatButtonListBox")]
        [DefaultValue(false)]
        [Description("ピンの表示")]
        public bool ShowPin
        {
            get
            {
                return this.showPin;
            }
            set
            {
                this.showPin = value;
            }
        }


        public string HilightKey
        {
            get
            {
                // The range check covers a hover index left over after rows were removed; the
                // result is null when nothing is hovered or the row is not an ItemData.
                if (this.hilightIndex >= 0 && this.hilightIndex < this.Items.Count)
                {
                    FlatButtonListBox.ItemData itemData = this.Items[this.hilightIndex] as FlatButtonListBox.ItemData;
                    if (itemData != null)
                    {
                        return itemData.Key;
                    }
                }
                return null;
            }
        }

        public string SelectedKey
        {
            get
            {
                FlatButtonListBox.ItemData itemData = this.SelectedItem as FlatButtonListBox.ItemData;
                if (itemData == null)
                {
                    return null;
                }
                return itemData.Key;
            }
            set
            {
                // The first row whose key equals the value wins; with no match the selection is
                // cleared, and a null value matches a row whose key is null.
                foreach (object item in this.Items)
                {
                    FlatButtonListBox.ItemData itemData = item as FlatButtonListBox.ItemData;
                    if (itemData != null && itemData.Key == value)
                    {
                        this.SelectedItem = item;
                        return;
                    }
                }
                this.SelectedItem = null;
            }
        }

        public int ItemCount
        {
            get
            {
                return this.Items.Count;
            }
        }

        public FlatButtonListBox()
        {
            // -1 means no hovered row, the same value IndexFromPoint gives for a point below the
            // last item.
            this.hilightIndex = -1;

            this.DoubleBuffered = true;
            this.ResizeRedraw = true;

            this.BackColor = SystemColors.Control;
            this.ItemHeight = 44;
            // With IntegralHeight off the control keeps any height instead of snapping to whole
            // rows.
            this.IntegralHeight = false;

            // Variable owner draw makes the list call OnMeasureItem for each row and OnDrawItem
            // for painting.
            this.DrawMode = DrawMode.OwnerDrawVariable;
        }

        public int AddItem(Image image, string text, string key)
        {
            FlatButtonListBox.ItemData itemDatum = new FlatButtonListBox.ItemData()
            {
                Image = image,
                Text = text,
                Key = key
            };
            return this.Items.Add(itemDatum);
        }

        public int AddItem(Image image, string text)
        {
            // The text doubles as the key, so SelectedKey and HilightKey report the text for rows
            // added this way.
            return this.AddItem(image, text, text);
        }

        public void InsertItem(int index, Image image, string text, string key)
        {
            FlatButtonListBox.ItemData itemDatum = new FlatButtonListBox.ItemData()
            {
                Image = image,
                Text = text,
                Key = key
            };
            this.Items.Insert(index, itemDatum);
        }

        public void InsertItem(int index, Image image, string text)
        {
            this.InsertItem(index, image, text, text);
        }

        public void RemoveItem(int index)
        {
            this.Items.RemoveAt(index);
        }

        public void ClearItem(int index)
        {
            this.Items.Clear();
        }

        public void UpdateWidth(int minWidth)
        {
            this.Width = this.GetMaxWidth(minWidth);
        }

        public int GetMaxWidth(int minWidth)
        {
            // The paddings and the 20-unit pin allowance go through DpiHelper so the measured
            // width scales like the drawn content.
            int padding = Application.DpiHelper.ToDevice(5);
            int maxWidth = 0;
            foreach (object item in this.Items)
            {
                // Each row needs padding on both sides, the image width plus the 1-pixel gap
                // OnDrawItem leaves after it, the rendered text width and the pin allowance. With
                // a padding of 5, a 16-pixel image and 60 pixels of text, that is 10 + 17 + 60 =
                // 87.
                int itemWidth = padding * 2;
                string text = string.Empty;
                Image image = null;
                if (item != null)
                {
                    FlatButtonListBox.ItemData itemData = item as FlatButtonListBox.ItemData;
                    if (itemData != null)
                    {
                        text = itemData.Text;
                        image = itemData.Image;
                    }
                    else
                    {
                        text = item.ToString();
                    }
                }
                if (image != null)
                {
                    itemWidth = itemWidth + (image.Width + 1);
                }
                int width = TextRenderer.MeasureText(text, this.Font).Width;
                itemWidth = itemWidth + width;
                if (this.showPin)
                {
                    itemWidth = itemWidth + Application.DpiHelper.ToDevice(20);
                }
                maxWidth = itemWidth <= maxWidth ? maxWidth : itemWidth;
            }
            // Room for the vertical scroll bar keeps the widest row clear of it; an empty list
            // yields just this extra room, and the result is never below minWidth.
            maxWidth = maxWidth + (Application.DpiHelper.ToDevice(4) + SystemInformation.VerticalScrollBarWidth);
            return minWidth <= maxWidth ? maxWidth : minWidth;
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // Only full scaling is handled, and any other request does nothing. The size is
            // captured before the base call and rescaled here together with the row height: a
            // factor of 1.5 turns a 44 row into 66 and 120 by 200 into 180 by 300.
            if (specified == BoundsSpecified.All)
            {
                Size size = base.Size;
                base.ScaleControl(factor, BoundsSpecified.All);
                this.ItemHeight = (int)System.Math.Round(factor.Height * (double)this.ItemHeight);
                size.Width = (int)System.Math.Round(factor.Width * (double)size.Width);
                size.Height = (int)System.Math.Round(factor.Height * (double)size.Height);
                this.Size = size;
            }
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            e.ItemHeight = this.itemHeight;
            base.OnMeasureItem(e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index >= 0 && e.Index < this.Items.Count)
            {
                object item = this.Items[e.Index];
                string str = string.Empty;
                Image element = null;
                if (item != null)
                {
                    var itemData = item as FlatButtonListBox.ItemData;
                    if (itemData != null)
                    {
                        str = itemData.Text;
                        element = itemData.Image;
                    }
                    else
                    {
                        str = item.ToString();
                    }
                }
                Rectangle bounds = e.Bounds;
                // A disabled list paints every row with the plain background, so neither selection
                // nor hover shows.
                if (this.Enabled)
                {
                    if ((e.State & DrawItemState.Selected) != DrawItemState.None)
                    {
                        ControlPaint.DrawButton(e.Graphics, bounds, PushButtonState.Pressed);
                        if (this.showPin)
                        {
                            Image pinImage = Application.SmallImages["PinON"];
                            // The pin sits flush right with a 2-unit gap and is centred
                            // vertically: for a row at X 0, width 200 and a 16-pixel pin, x = 200
                            // + (0 - 16 - 2) = 182.
                            int offset = bounds.X - pinImage.Width - Application.DpiHelper.ToDevice(2);
                            int x = bounds.Width + offset;
                            int margin = (bounds.Height - pinImage.Height) / 2;
                            int y = bounds.Y + margin;
                            e.Graphics.DrawImage(pinImage, x, y, pinImage.Width, pinImage.Height);
                        }
                    }
                    else if (e.Index == this.hilightIndex)
                    {
                        ControlPaint.DrawButton(e.Graphics, bounds, PushButtonState.Hot);
                        if (this.showPin)
                        {
                            Image image = Application.SmallImages["PinOFF"];
                            int offset = bounds.X - image.Width - Application.DpiHelper.ToDevice(2);
                            int x = bounds.Width + offset;
                            int margin = (bounds.Height - image.Height) / 2;
                            int y = bounds.Y + margin;
                            e.Graphics.DrawImage(image, x, y, image.Width, image.Height);
                        }
                    }
                    else
                    {
                        Color backColor = this.BackColor;
                        ControlPaint.FillRectangle(e.Graphics, bounds, backColor);
                    }
                }
                else
                {
                    Color backColor = this.BackColor;
                    ControlPaint.FillRectangle(e.Graphics, bounds, backColor);
                }
                // The content area is the row shrunk by the paddings on each side, matching the
                // two paddings GetMaxWidth counts.
                int paddingX = Application.DpiHelper.ToDevice(5);
                int paddingY = Application.DpiHelper.ToDevice(2);
                bounds.X = bounds.X + paddingX;
                bounds.Y = bounds.Y + paddingY;
                bounds.Width = bounds.Width - paddingX * 2;
                bounds.Height = bounds.Height - paddingY * 2;
                if (element != null)
                {
                    int imageX = bounds.X;
                    int imageMargin = (bounds.Height - element.Height) / 2;
                    int imageY = bounds.Y + imageMargin;
                    if (!this.Enabled)
                    {
                        Color disabledBackColor = this.BackColor;
                        System.Windows.Forms.ControlPaint.DrawImageDisabled(e.Graphics, element, imageX, imageY, disabledBackColor);
                    }
                    else
                    {
                        e.Graphics.DrawImage(element, imageX, imageY, element.Width, element.Height);
                    }
                    // The text starts 1 pixel after the image and loses the same width, the image
                    // width plus 1 that GetMaxWidth adds.
                    bounds.X = element.Width + bounds.X + 1;
                    int widthChange = -1 - element.Width;
                    bounds.Width = bounds.Width + widthChange;
                }
                var color = this.Enabled ? this.ForeColor : SystemColors.GrayText;
                // NoPrefix draws an ampersand literally instead of as a mnemonic; WordBreak with
                // EndEllipsis wraps long text and ends the last visible line with an ellipsis.
                TextRenderer.DrawText(e.Graphics, str, e.Font, bounds, color, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.NoFullWidthCharacterBreak | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Rectangle itemRectangle;
            Rectangle rectangle;
            Point location = e.Location;
            int index = this.IndexFromPoint(location);
            // Only the old and new rows are invalidated, so moving within one row repaints nothing
            // and crossing rows repaints just those two. The event fires once per change,
            // including a move into empty space where the index becomes -1.
            if (this.hilightIndex != index)
            {
                if (index >= 0 && index < this.Items.Count)
                {
                    rectangle = this.GetItemRectangle(index);
                    this.Invalidate(rectangle);
                }
                if (this.hilightIndex >= 0 && this.hilightIndex < this.Items.Count)
                {
                    itemRectangle = this.GetItemRectangle(this.hilightIndex);
                    this.Invalidate(itemRectangle);
                }
                this.hilightIndex = index;
                this.HilightChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            int index = this.hilightIndex;
            // Leaving the control clears the hover and repaints the row that had it; if nothing
            // was hovered, no event is raised.
            if (index != -1)
            {
                if (index >= 0 && index < this.Items.Count)
                {
                    int hilightIndex = this.hilightIndex;

                    Rectangle itemRectangle = this.GetItemRectangle(hilightIndex);
                    this.Invalidate(itemRectangle);
                }
                this.hilightIndex = -1;
                this.HilightChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Row payload: Key identifies the row for SelectedKey and HilightKey, Text is drawn and
        /// measured, and a non-null Image is drawn at its own size to the left of the text.
        /// </summary>
        public class ItemData
        {
            public string Key;

            public string Text;

            public Image Image;
        }
    }
}
