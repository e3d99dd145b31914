/*
 * Provides a combo box of font families. A designer hides the generic value-box settings, and the
 * constructor fills the items with the FontFamily objects returned by
 * ControlPaint.GetFontFamilies. FamilyName maps between the selected item and a family name.
 * Setting an unknown name falls back through two preset names and then to the first item. Items
 * are painted through ControlPaint.DrawFontItem.
 */
using ValleLia.Math;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Forms.Controls
{
    public class FontComboBoxDesigner : ValueBoxDesigner
    {
        protected override void PostFilterProperties(IDictionary Properties)
        {
            base.PostFilterProperties(Properties);
            Properties.Remove("Style");
            Properties.Remove("TextAlign");
            Properties.Remove("Value");
            Properties.Remove("Text");
            Properties.Remove("ValueType");
            Properties.Remove("FormatString");
            Properties.Remove("EmptyValueDispleyText");
            Properties.Remove("SelectedIndex");
            Properties.Remove("OwnerDropDown");
            Properties.Remove("Items");
            Properties.Remove("DispleyTexts");
            Properties.Remove("SuffixTexts");
            Properties.Remove("Items");
            Properties.Remove("OwnerDrawItem");
            Properties.Remove("FamilyName");
        }
    }
    [Designer(typeof(FontComboBoxDesigner))]
    public class FontComboBox : ValueBox
    {
        public FontComboBox()
        {
            try
            {
                // The style is fixed to a list combo box and the family list is loaded up front;
                // any failure disposes the control and rethrows.
                BoxOnly = true;
                Size = new Size(150, 20);
                Style = ValueBoxStyle.ListComboBox;
                Items.AddRange(ControlPaint.GetFontFamilies());
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }
        public string FamilyName
        {
            get
            {
                // Every item is assumed to be a FontFamily; with no items or no selection the name
                // is empty.
                if (Items.Count > 0 && 0 <= this.SelectedIndex)
                {
                    string result = ((FontFamily)Items[SelectedIndex]).Name;
                    return result;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // Matching uses StringConvert.IsEqualFontFamilyName, and the first match wins;
                // with no match, or no items, the index is -1.
                int index = -1;
                for (int i = 0; i < Items.Count; i++)
                {
                    if (StringConvert.IsEqualFontFamilyName((FontFamily)Items[i], value))
                    {
                        index = i;
                        break;
                    }
                }
                this.SelectedIndex = index;
                // With no match, the setter calls itself with the first preset name, then the
                // second, then picks index 0, so it recurses at most twice. Example: an unknown
                // name tries the first preset; if that is also missing, value now equals first, so
                // the second preset is tried; if that is missing too, item 0 is selected.
                if (0 < Items.Count && index < 0)
                {
                    string first = "HGPｺﾞｼｯｸM";
                    string second = "ＭＳ Ｐゴシック";
                    if (value != first && value != second)
                    {
                        FamilyName = first;
                    }
                    else if (value != second)
                    {
                        FamilyName = second;
                    }
                    else
                    {
                        SelectedIndex = 0;
                    }
                }
            }
        }
        public bool ContainsFamilyName(string familyName)
        {
            // Uses the same matching rule as the FamilyName setter, without changing the
            // selection.
            for (int i = 0; i < Items.Count; i++)
            {
                if (StringConvert.IsEqualFontFamilyName((FontFamily)Items[i], familyName))
                {
                    return true;
                }
            }
            return false;
        }
        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            if (e.Index < 0)
            {
              return;
            }
        }
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // A negative index gets only the background. Otherwise the item's family is drawn with
            // the event's colors, at the height of the event's font.
            if (e.Index < 0)
            {
                e.DrawBackground();
            }
            else
            {
                FontFamily family = (FontFamily)Items[e.Index];
                {
                    Color backColor = e.BackColor;
                    Color foreColor = e.ForeColor;
                    Rectangle bounds = e.Bounds;
                    ControlPaint.DrawFontItem(e.Graphics, family, (int)e.Font.Height, bounds, foreColor, backColor);
                }
            }
            // The focus rectangle is drawn only in the edit portion.
            if (e.State.HasFlag(DrawItemState.ComboBoxEdit))
            {
                e.DrawFocusRectangle();
            }
        }
    }
}
