/*
 * Filters the design-time view of CheckedListBox's combo counterpart after the base ValueBox
 * designer runs. It removes value, text, item-list, style and owner-draw properties of ValueBox,
 * and its value, selection, item-navigation, drawing and text-change events. What remains is the
 * combo's own separator and dropdown settings and the CheckedItemsTextChanged event.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;

namespace ValleLia.Forms.Controls
{
	public class CheckedListComboBoxDesigner : ValueBoxDesigner
	{
		public CheckedListComboBoxDesigner() : base()
		{
		}

		protected override void PostFilterProperties(IDictionary properties)
		{
			base.PostFilterProperties(properties);

			// データバインディング
			properties.Remove("CheckedItemsText");

			// 値
			properties.Remove("LabelText");
			properties.Remove("HeadlineWidth");
			properties.Remove("EmptyText");
			properties.Remove("SubTexts");

			// 外観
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

			// リストアイテム
			properties.Remove("Items");
			properties.Remove("DispleyTexts");
			properties.Remove("SuffixTexts");

			// オーナー描画
			properties.Remove("ItemHeight");
			properties.Remove("OwnerDrawItem");
		}

		protected override void PostFilterEvents(IDictionary events)
		{
			base.PostFilterEvents(events);

			events.Remove("ValueChanged");
			events.Remove("SelectedIndexChanged");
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
