/*
 * Three designers trim the design-time property grid and event list of their combo boxes.
 * HatchStyleComboBoxDesigner builds on ValueBoxDesigner and removes many inherited value-box
 * members. FloorHeightComboBoxDesigner and HeightComboBoxDesigner derive straight from
 * ControlDesigner, so only the standard control filtering runs before their few removals. In every
 * override the base call comes first and the removals follow, so a name dropped here stays
 * dropped.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Collections;

namespace ValleLia.Forms.Controls
{
    public class HatchStyleComboBoxDesigner : ValueBoxDesigner
    {
        protected override void PostFilterProperties(IDictionary properties)
        {
            // Removing a name the dictionary lacks leaves it unchanged, so no check is needed
            // before each removal.
            base.PostFilterProperties(properties);
            properties.Remove("HatchStyles");
            properties.Remove("HatchStyleIndex");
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
            // Unlike the external reference combo box designer, SelectedIndexChanged is not
            // removed, so it stays in the events list.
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

    /// <summary>
    /// This designer derives from ControlDesigner, not ValueBoxDesigner, so none of the value-box
    /// removals apply here.
    /// </summary>
    public class FloorHeightComboBoxDesigner : ControlDesigner
    {
        /// <summary>
        /// The base filtering runs first. These run-time values depend on the floor setting, so
        /// they are kept out of the property grid and out of the generated form code.
        /// </summary>
        protected override void PostFilterProperties(IDictionary Properties)
        {
            base.PostFilterProperties(Properties);
            Properties.Remove("BaseHeight");
            Properties.Remove("BaseHeightFloorLock");
            Properties.Remove("FloorHeight");
            Properties.Remove("FloorName");
        }
    }
    /// <summary>
    /// Only ConnectHeight is hidden; every other member passes through ControlDesigner's filtering
    /// unchanged.
    /// </summary>
    public class HeightComboBoxDesigner : ControlDesigner
    {
        protected override void PostFilterProperties(IDictionary Properties)
        {
            base.PostFilterProperties(Properties);
            Properties.Remove("ConnectHeight");
        }
    }
}
