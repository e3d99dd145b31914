/*
 * Hides a fixed set of properties and events from the Windows Forms designer's property grid,
 * removing them by name after the base ValueBoxDesigner has done its own filtering.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
  public class ObjectTreeComboBoxDesigner : ValueBoxDesigner
  {
    /// <summary>
    /// Names must match the property names exactly, including spellings such as
    /// EmptyValueDispleyText and DispleyTexts, or the property stays visible in the designer.
    /// </summary>
    protected override void PostFilterProperties(IDictionary properties)
    {
      // The base pass runs first, so these removals act on its result and have the last word.
      base.PostFilterProperties(properties);
      properties.Remove((object) "SelectedObject");
      properties.Remove((object) "TreeViewNodeSorter");
      properties.Remove((object) "LabelText");
      properties.Remove((object) "HeadlineWidth");
      properties.Remove((object) "EmptyText");
      properties.Remove((object) "SubTexts");
      properties.Remove((object) "DropDownStyle");
      properties.Remove((object) "AutoUpdateDropDownWidth");
      properties.Remove((object) "FormattingEnabled");
      properties.Remove((object) "Style");
      properties.Remove((object) "TextAlign");
      properties.Remove((object) "Value");
      properties.Remove((object) "Text");
      properties.Remove((object) "ValueType");
      properties.Remove((object) "FormatString");
      properties.Remove((object) "EmptyValueDispleyText");
      properties.Remove((object) "EmptyValueDispleyGrayText");
      properties.Remove((object) "SelectedIndex");
      properties.Remove((object) "OwnerDropDown");
      properties.Remove((object) "Items");
      properties.Remove((object) "DispleyTexts");
      properties.Remove((object) "SuffixTexts");
      properties.Remove((object) "ItemHeight");
      properties.Remove((object) "OwnerDrawItem");
    }

    /// <summary>
    /// Only the listed events vanish from the designer's events view; all others left by the base
    /// pass remain.
    /// </summary>
    protected override void PostFilterEvents(IDictionary events)
    {
      base.PostFilterEvents(events);
      events.Remove((object) "ValueChanged");
      events.Remove((object) "SelectedIndexChanged");
      events.Remove((object) "DropDown");
      events.Remove((object) "DropDownClosed");
      events.Remove((object) "NextItem");
      events.Remove((object) "PrevItem");
      events.Remove((object) "MeasureItem");
      events.Remove((object) "DrawItem");
      events.Remove((object) "CalculateOpening");
      events.Remove((object) "CalculateClosed");
      events.Remove((object) "TextChanged");
    }
  }
}
