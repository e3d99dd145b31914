/*
 * Owner-draws the items of a combo box that works with a PropertyPanel. Each EntityTypeInfo item
 * is drawn with an indent band, an icon chosen from its type, its display name and a count suffix.
 * Any other item gets only its background. While the panel is editing, a left-button-down message
 * is taken over to end that edit.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ValleLia.Commands
{
    public class PropertyComboBox : ComboBox
    {
        public PropertyPanel panel;
        public PropertyComboBox(PropertyPanel panel)
            : base()
        {
            this.panel = panel;
        }

        protected override void WndProc(ref Message m)
        {
            // 0x201 is WM_LBUTTONDOWN. During an edit, the click only calls EndEditValue and is
            // not passed to the base handler, so the combo box never reacts to that click.
            if (m.Msg == 0x201 && this.panel.IsEditing)
            {
                this.panel.EndEditValue();
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            EntityTypeInfo info = null;
            base.OnDrawItem(e);
            if (e.Index >= 0 && e.Index < this.Items.Count)
            {
                info = this.Items[e.Index] as EntityTypeInfo;
            }
            if (info != null)
            {
                Rectangle rc = e.Bounds;
                // The indent applies only to rows in the drop-down list, not to the edit portion.
                if ((e.State & DrawItemState.ComboBoxEdit) == 0)
                {
                    int indent = info.Indent;
                    if (indent > 0)
                    {
                        // For example, an indent of 2 fills a 20-pixel band with the background
                        // colour, then moves the text rectangle 20 pixels right and narrows it by
                        // 20.
                        rc.Width = indent * 10; 
                        Color backColor = e.BackColor;
                        ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, rc, backColor);
                        rc.X = rc.X + rc.Width;
                        rc.Width = e.Bounds.Width - rc.Width;
                    }
                }
                string imageKey;
                string text = info.DisplayName;
                // Three fixed type names map to fixed icon keys, any other non-empty type gets a
                // file icon key, and an empty type falls back to the category icon.
                if (info.IsCategory)
                {
                    if (info.Type == "すべて")
                    {
                        imageKey = "EntityCategory";
                    }
                    else if (info.Type == "現在の図面")
                    {
                        imageKey = "file_reb";
                    }
                    else if (info.Type == "外部参照図面")
                    {
                        imageKey = "External";
                    }
                    else if (!string.IsNullOrEmpty(info.Type))
                    {
                        imageKey = ValleLia.Application.Images.GetFileIconKey(info.Type);
                    }
                    else
                    {
                        imageKey = "EntityCategory";
                    }
                    text += " (" + info.Count.ToString() + ")";
                }
                else
                {
                    imageKey = "EntityType";
                    // The count is left off only when this is the sole item and its count is 1, so
                    // a single item with count 3 still shows "(3)".
                    if (info.Count != 1 || this.Items.Count != 1)
                    {
                        text += " (" + info.Count.ToString() + ")";
                    }                    
                }
                if (this.Enabled)
                {
                    Color backColor = e.BackColor;
                    Color foreColor = e.ForeColor;
                    ValleLia.Forms.ControlPaint.DrawImageItem(e.Graphics, imageKey, text, e.Font, rc, foreColor, backColor);
                }
                else
                {
                    // When disabled, the row uses system colours in place of the colours given by
                    // the event.
                    Color backColor = SystemColors.Control;
                    Color foreColor = SystemColors.GrayText;
                    ValleLia.Forms.ControlPaint.DrawImageItem(e.Graphics, imageKey, text, e.Font, rc, foreColor, backColor);
                }
            }
            else
            {
                // Covers an index outside the item range and any item that is not an
                // EntityTypeInfo.
                e.DrawBackground();
            }
            e.DrawFocusRectangle();
        }
    }
}
