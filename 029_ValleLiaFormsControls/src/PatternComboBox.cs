/*
 * A drop-down list of Pattern objects, each drawn with its name and pattern. Assigning Patterns or
 * UseAllPattern rebuilds the items: the hatching pattern comes first when UseAllPattern is on and
 * the collection has it, then every local pattern in order. SelectedID maps between pattern IDs
 * and list positions. Selection, measuring and drawing act only while Patterns is set, and the
 * designer class hides these properties and the list events from the property grid.
 */
using ValleLia.Tools;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.ComponentModel.Design;
namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// Hides the data and list properties and the list events, so they are set from code.
    /// </summary>
    public class PatternComboBoxDesigner : ValueBoxDesigner
    {
        protected override void PostFilterProperties(IDictionary properties)
        {
            base.PostFilterProperties(properties);
            properties.Remove("Patterns");
            properties.Remove("UseAllPattern");
            properties.Remove("OwnerDropDown");
            properties.Remove("Items");
            properties.Remove("DispleyTexts");
            properties.Remove("ItemHeight");
            properties.Remove("OwnerDrawItem");
        }

        protected override void PostFilterEvents(IDictionary events)
        {
            base.PostFilterEvents(events);

            events.Remove("ValueChanged");
            events.Remove("DropDown");
            events.Remove("DropDownClosed");
            events.Remove("NextItem");
            events.Remove("PrevItem");
            events.Remove("MeasureItem");
            events.Remove("DrawItem");
            events.Remove("CalculateOpening");
            events.Remove("CalculateClosed");
        }
    }

    [Designer(typeof(PatternComboBoxDesigner))]
    public class PatternComboBox : ValueBox
    {
        ValleLia.Tools.PatternsEx patterns;
        bool useAllPattern;

        /// <summary>
        /// Default size 120 by 20 in list style; a failure disposes the control and rethrows.
        /// </summary>
        public PatternComboBox()
        {
            try
            {
                this.Size = new Size(120, 20);
                this.Style = ValueBoxStyle.ListComboBox;
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Reads 0 when there are no patterns or no valid selection.
        /// </summary>
        public uint SelectedID
        {
            get
            {
                if (this.patterns != null)
                {
                    int index = this.SelectedIndex;
                    if (index >= 0 && index < this.Items.Count)
                    {
                        return ((Pattern)Items[index]).ID;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (this.patterns != null)
                {
                    int selectIndex = -1;
                    for (int index = 0; index < this.Items.Count; index++)
                    {
                        if (((Pattern)this.Items[index]).ID == value)
                        {
                            selectIndex = index;
                            break;
                        }
                    }
                    // There is no fallback: an unknown ID leaves selectIndex at -1, which clears
                    // the selection. Example: for IDs 1 and 4, setting 4 selects index 1.
                    this.SelectedIndex = selectIndex;
                }
            }
        }

        public PatternsEx Patterns
        {
            get
            {
                return this.patterns;
            }
            set
            {
                this.patterns = value;
                this.SetComboBoxItem();
            }
        }

        /// <summary>
        /// Changing it rebuilds the list, so the hatching entry appears or disappears at index 0
        /// and every later index shifts by one.
        /// </summary>
        public bool UseAllPattern
        {
            get
            {
                return this.useAllPattern;
            }
            set
            {
                this.useAllPattern = value;
                this.SetComboBoxItem();
            }
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            if (this.patterns != null)
            {
                if (e.Index >= 0 && e.Index < Items.Count)
                {
                    Pattern pattern = (Pattern)Items[e.Index];
                    // The width depends only on the name and the control's font.
                    Size size = ControlPaint.MeasurePatternItem(pattern.Name, this.Font);
                    e.ItemWidth = size.Width;
                }
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (this.patterns != null)
            {
                if (e.Index >= 0 && e.Index < Items.Count)
                {
                    Pattern pattern = (Pattern)Items[e.Index];
                    Color backColor = e.BackColor;
                    Color foreColor = e.ForeColor;
                    Rectangle bounds = e.Bounds;
                    ControlPaint.DrawPatternItem(e.Graphics, pattern.Pattern, pattern.Name, false, e.Font, bounds, foreColor, backColor);
                }
                else
                {
                    // With no valid item, only the background is painted.
                    e.DrawBackground();
                }

                // The focus rectangle is drawn only for the edit portion.
                if (e.State.HasFlag(DrawItemState.ComboBoxEdit))
                {
                    e.DrawFocusRectangle();
                }
            }
        }

        private void SetComboBoxItem()
        {
            Items.Clear();

            PatternsEx source = this.patterns;

            if (source != null)
            {
                // The hatching pattern goes first only when UseAllPattern is on and the collection
                // contains it; if it is missing, it is skipped.
                if (useAllPattern)
                {
                    Pattern defpattern = source.FindByID(PatternCode.HatchingCode);
                    if (defpattern != null)
                    {
                        Items.Add(defpattern);
                    }
                }

                // Local patterns follow in collection order.
                foreach (Pattern pattern in source.LocalPatterns)
                {
                    Items.Add(pattern);
                }
            }
        }
    }
}
