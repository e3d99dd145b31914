/*
 * Hides inherited value-box and list settings and events from the designer's Properties and Events
 * windows, for a pattern combo box that does not expose them. Each list is filtered after the base
 * designer has applied its own filtering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
    public class PatternComboBoxDesigner : ValueBoxDesigner
    {
        protected override void PostFilterProperties(IDictionary properties)
        {
            // Removing keys after the base call hides them whatever the base designer kept.
            base.PostFilterProperties(properties);
            properties.Remove("Patterns");
            properties.Remove("PatternNo");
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
            // Events are filtered in the same way, so handlers for these cannot be wired from the
            // designer's event list.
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
}
