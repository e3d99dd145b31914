/*
 * A drop-down list of ConstructDivisionInfo entries, each drawn with its name and the line pattern
 * it refers to. The items come from ConstructDivisionSetting.GetInfoList, and each entry's pattern
 * is looked up by PatternID in Patterns; assigning either property rebuilds the list. Selection,
 * measuring and drawing act only while both properties are non-null, and SelectedID converts
 * between entry IDs and list positions. The designer class hides the control's data, list and
 * value properties and events from the property grid.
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
    /// Hides the data properties and the inherited ValueBox list and value members, so the control
    /// is set up from code.
    /// </summary>
    public class ConstructDivisionComboBoxDesigner : ValueBoxDesigner
    {
        protected override void PostFilterProperties(IDictionary properties)
        {
            base.PostFilterProperties(properties);
            properties.Remove("Patterns");
            properties.Remove("ConstructDivisionSetting");

            properties.Remove("SelectedID");
            properties.Remove("LinesFlag");
            properties.Remove("LabelText");
            properties.Remove("HeadlineWidth");
            properties.Remove("EmptyText");
            properties.Remove("SubTexts");
            properties.Remove("DropDownStyle");
            properties.Remove("AutoUpdateDropDownWidth");
            properties.Remove("FormattingEnabled");
            properties.Remove("Style");
            properties.Remove("TextAlign");
            properties.Remove("Value");
            properties.Remove("Text");
            properties.Remove("ValueType");
            properties.Remove("FormatString");
            properties.Remove("EmptyValueDispleyText");
            properties.Remove("EmptyValueDispleyGrayText");
            properties.Remove("SelectedIndex");
            properties.Remove("OwnerDropDown");
            properties.Remove("Items");
            properties.Remove("DispleyTexts");
            properties.Remove("SuffixTexts");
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
            events.Remove("TextChanged");
        }
    }

    [Designer(typeof(ConstructDivisionComboBoxDesigner))]
    public class ConstructDivisionComboBox : ValueBox
    {
        ValleLia.Tools.PatternsEx patterns;
        ValleLia.Tools.ConstructDivisionSetting setting;
        bool linesFlag;


        public ConstructDivisionComboBox()
        {
            // Default size 120 by 20 in list style; a failure disposes the control and rethrows.
            try
            {
                this.Size = new Size(120, 20);
                this.Style = ValueBoxStyle.ListComboBox;
                this.linesFlag = false;
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Assigning rebuilds the items, although they come only from the setting; the patterns are
        /// used when drawing.
        /// </summary>
        public ValleLia.Tools.PatternsEx Patterns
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

        public ConstructDivisionSetting ConstructDivisionSetting
        {
            get
            {
                return this.setting;
            }
            set
            {
                this.setting = value;
                this.SetComboBoxItem();
            }
        }

        /// <summary>
        /// Returns 0 when either source is missing or nothing valid is selected, so 0 also stands
        /// for no selection.
        /// </summary>
        public uint SelectedID
        {
            get
            {
                if (this.patterns != null && this.setting != null)
                {
                    int index = this.SelectedIndex;
                    if (index >= 0 && index < this.Items.Count)
                    {
                        return ((ConstructDivisionInfo)Items[index]).ID;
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
            // Does nothing until both Patterns and ConstructDivisionSetting are set, so assign
            // those first.
            set
            {
                if (this.patterns != null && this.setting != null)
                {
                    int selectIndex = -1;
                    for (int index = 0; index < this.Items.Count; index++)
                    {
                        if (((ConstructDivisionInfo)this.Items[index]).ID == value)
                        {
                            selectIndex = index;
                            break;
                        }
                    }
                    // An unknown ID selects the first entry; with an empty list the index stays
                    // -1. Example: for IDs 3 and 7, setting 5 selects index 0, so SelectedID then
                    // reads 3.
                    if (selectIndex == -1)
                    {
                        selectIndex = Items.Count > 0 ? 0 : selectIndex;
                    }

                    this.SelectedIndex = selectIndex;
                }
            }
        }

        public bool LinesFlag
        {
            get
            {
                return linesFlag;
            }
            set
            {
                linesFlag = value;
            }
        }

        /// <summary>
        /// The width comes from the entry's name in the control's font; the pattern does not affect
        /// it.
        /// </summary>
        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            if (this.patterns != null && this.setting != null)
            {
                if (e.Index >= 0 && e.Index < Items.Count)
                {
                    ConstructDivisionInfo info = (ConstructDivisionInfo)Items[e.Index];
                    float[] array = null;
                    if (this.patterns.Contains(info.PatternID))
                    {
                        array = this.patterns[info.PatternID].Pattern;
                    }

                    Size size = ControlPaint.MeasurePatternItem(info.Name, this.Font);
                    e.ItemWidth = size.Width;
                }
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (this.patterns != null && this.setting != null)
            {
                if (e.Index >= 0 && e.Index < Items.Count)
                {
                    ConstructDivisionInfo info = (ConstructDivisionInfo)Items[e.Index];
                    float[] array = null;
                    // An entry whose PatternID is not in Patterns is drawn with a null pattern
                    // array.
                    if (this.patterns.Contains(info.PatternID))
                    {
                        array = this.patterns[info.PatternID].Pattern;
                    }

                    Color backColor = e.BackColor;
                    Color foreColor = e.ForeColor;
                    Rectangle bounds = e.Bounds;
                    ControlPaint.DrawPatternItem(e.Graphics, array, info.Name, false, e.Font, bounds, foreColor, backColor, info.LinesFlag);
                }
                else
                {
                    // An index outside the list, such as -1 when no item is shown, paints only the
                    // background.
                    e.DrawBackground();
                }

                // The focus rectangle is drawn only for the edit portion, not for the list rows.
                if (e.State.HasFlag(DrawItemState.ComboBoxEdit))
                {
                    e.DrawFocusRectangle();
                }
            }
        }

        /// <summary>
        /// Clears the list first, then fills it in GetInfoList order; with no setting the list
        /// stays empty.
        /// </summary>
        private void SetComboBoxItem()
        {
            Items.Clear();

            ValleLia.Tools.ConstructDivisionSetting source = this.setting;

            if (source != null)
            {
                foreach (ConstructDivisionInfo info in source.GetInfoList())
                {
                    Items.Add(info);
                }
            }
        }
    }
}
