/*
 * Drop-down for choosing a hatch style; its items are a 0 entry followed by the short keys of a
 * HatchStyles collection. Assigning HatchStyles rebuilds the items, and each item is measured and
 * painted by ControlPaint's hatch-style helpers using that same collection. HatchStyleIndex reads
 * and writes the selection by key rather than by position.
 */
using ValleLia.Tools;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
    [Designer(typeof(HatchStyleComboBoxDesigner))]
    public class HatchStyleComboBox : ValueBox
    {
        private HatchStyles hatchStyles;

        [Browsable(false)]
        public short HatchStyleIndex
        {
            get
            {
                int selectedIndex = this.SelectedIndex;
                if (selectedIndex >= 0 && selectedIndex < this.Items.Count)
                {
                    // Items are boxed shorts, so this unboxing cast needs exactly that type; an
                    // item of any other type would throw InvalidCastException.
                    short item = (short)this.Items[selectedIndex];
                    return item;
                }
                return -1;
            }
            set
            {
                int index = -1;
                for (int i = 0; i < this.Items.Count; i++)
                {
                    if ((short)this.Items[i] == value)
                    {
                        index = i;
                        break;
                    }
                }
                // An unknown non-negative key falls back to the first entry, the 0 item, while an
                // unknown negative key clears the selection; if the keys include 0, the first
                // match wins.
                if (index == -1 && value >= 0 && this.Items.Count > 0)
                {
                    index = 0;
                }
                this.SelectedIndex = index;
            }
        }

        [Browsable(false)]
        public HatchStyles HatchStyles
        {
            get
            {
                return this.hatchStyles;
            }
            set
            {
                this.hatchStyles = value;
                this.SetComboBoxItem();
            }
        }

        public HatchStyleComboBox()
        {
            this.BoxOnly = true;
            this.Size = new Size(120, 20);
            this.Style = ValueBoxStyle.ListComboBox;
        }

        private void dispose()
        {
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index >= 0 && e.Index < this.Items.Count)
            {
                HatchStyles styles;
                Rectangle rectangle;
                Color foreColor;
                Color backColor;
                short styleIndex = (short)this.Items[e.Index];
                backColor = e.BackColor;
                foreColor = e.ForeColor;
                rectangle = e.Bounds;
                styles = this.hatchStyles;
                ControlPaint.DrawHatchStyleItem(e.Graphics, styles, styleIndex, e.Font, rectangle, foreColor, backColor);
            }
            else
            {
                e.DrawBackground();
            }
            // The focus rectangle is drawn only for the edit portion of the box, not for rows in
            // the open list.
            if ((e.State & DrawItemState.ComboBoxEdit) != DrawItemState.None)
            {
                e.DrawFocusRectangle();
            }
        }

        protected void SetComboBoxItem()
        {
            this.Items.Clear();
            // The explicit short cast keeps this entry the same boxed type as the keys, which the
            // getter and drawing code unbox as short. Assigning a null collection leaves only this
            // entry.
            this.Items.Add((short)0);
            HatchStyles hatchStyles = this.hatchStyles;
            if (hatchStyles != null)
            {
                foreach (short key in hatchStyles.Keys)
                {
                    this.Items.Add(key);
                }
            }
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            if (e.Index >= 0 && e.Index < this.Items.Count)
            {
                short item = (short)this.Items[e.Index];
                Size size = ControlPaint.MeasureHatchStyleItem(this.hatchStyles, item, this.Font);
                // Only the width comes from the measured size; the row height stays as the event
                // supplied it.
                e.ItemWidth = size.Width;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    dispose();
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
    }
}
