/*
 * Design-time filtering for EdgeMarkComboBox. After the ValueBox designer's own filtering, it
 * drops the properties and events listed here, so they no longer appear in the Properties window.
 * The items are fixed by the control's constructor, so item, text and value settings are hidden
 * along with their events.
 */
using System;
using System.Collections;

namespace ValleLia.Forms.Controls;

public class EdgeMarkComboBoxDesigner : ValueBoxDesigner
{
  /// <summary>
  /// 表示するプロパティの指定
  /// </summary>
  /// <param name="properties"></param>
  protected override void PostFilterProperties(IDictionary properties)
  {
    base.PostFilterProperties(properties);
    // Keys must match property names exactly, including spellings such as Displey. A name the
    // dictionary lacks is skipped, so a renamed property would quietly stay visible.
    properties.Remove("SelectedEdgeMarkName");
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

  /// <summary>
  /// 表示するイベントハンドラの指定
  /// </summary>
  /// <param name="events"></param>
  protected override void PostFilterEvents(IDictionary events)
  {
    base.PostFilterEvents(events);
    // These event names are removed with the same exact-match rule as the properties.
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
