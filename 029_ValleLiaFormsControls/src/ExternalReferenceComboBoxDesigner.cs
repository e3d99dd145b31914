/*
 * Hides from the form designer the external reference combo box properties and events that are not
 * meant to be set at design time, on top of whatever ValueBoxDesigner already filters. Each
 * override lets the base run first and then deletes keys by name, so these removals apply to the
 * final set that the property grid and the generated form code see.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 外部参照コンボボックスのデザイナ。ValleLia.Forms.Controls.cs の同じクラスはそのファイルごとビルドから外れているので、ここで組みます。
	/// </summary>
	public class ExternalReferenceComboBoxDesigner : ValueBoxDesigner
	{
		// Methods
		protected override void PostFilterProperties(IDictionary properties)
		{
			// Keys must match the property names exactly as spelled; removing a name the
			// dictionary lacks leaves it unchanged.
			base.PostFilterProperties(properties);
			properties.Remove("SelectedExternalID");
			properties.Remove("TreeViewNodeSorter");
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
			// Events follow the same order: the base filter runs first, then each listed event
			// name is dropped.
			base.PostFilterEvents(events);
			events.Remove("ValueChanged");
			events.Remove("SelectedIndexChanged");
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
