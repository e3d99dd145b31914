/*
 * Runs at design time to trim what the designer shows for GroupComboBox. After the base class
 * filters, it removes inherited properties such as label, text, combo-box style, item lists and
 * drawing settings, and events for index changes, item navigation, drawing and the standard
 * drop-down. Members it does not name, including DropSizeKey, CollapseNamesKey and
 * SelectedChanged, stay visible.
 */
using System;
using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// グループコンボボックスのデザイナーを扱います。
	/// </summary>
	public class GroupComboBoxDesigner : ValueBoxDesigner
	{
		// Methods
		#region 抽出/抑制
		/// <summary>
		/// プロパティの抽出/抑制を行います。
		/// </summary>
		/// <param name="properties">プロパティ一覧。</param>
		protected override void PostFilterProperties(IDictionary properties)
		{
			// The base filtering runs first, and these removals are applied on top of its result.
			base.PostFilterProperties(properties);

			properties.Remove("SelectedObject");
			properties.Remove("TreeViewNodeSorter");

			properties.Remove("LabelText");
			properties.Remove("HeadlineWidth");
			properties.Remove("EmptyText");
			properties.Remove("SubTexts");

			properties.Remove("DropDownStyle");
			properties.Remove("AutoUpdateDropDownWidth");
			properties.Remove("FormattingEnabled");
			// Hidden because the control's constructor always sets Style to ComboBox.
			properties.Remove("Style");
			properties.Remove("TextAlign");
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
		/// イベントの抽出/抑制を行います。
		/// </summary>
		/// <param name="events">イベント一覧。</param>
		protected override void PostFilterEvents(IDictionary events)
		{
			base.PostFilterEvents(events);

			events.Remove("SelectedIndexChanged");
			// OnDropDown is overridden to show the tree drop-down, and a selection is reported
			// through SelectedChanged and ValueChanged instead.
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
		#endregion
	}
}
