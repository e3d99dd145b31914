/*
 * Adjusts the design-time view of CheckedListBox after the base ListBox designer has filtered it.
 * It removes SelectionMode, Items and the per-row accessor names from the property list. It also
 * removes the click and selection-change events from the event list.
 */
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	public class CheckedListBoxDesigner : ListBoxDesigner
	{
		public CheckedListBoxDesigner() : base()
		{
		}

		protected override void PostFilterProperties(IDictionary properties)
		{
			base.PostFilterProperties(properties);

			properties.Remove("SelectionMode");
			properties.Remove("Items");
			properties.Remove("SelectedByMouseMove");
			properties.Remove("Item");
			properties.Remove("ItemValue");
			properties.Remove("ItemTag");
			properties.Remove("ItemCheckState");
			properties.Remove("ItemDisabled");
			properties.Remove("ItemSelected");
		}

		protected override void PostFilterEvents(IDictionary events)
		{
			base.PostFilterEvents(events);

			events.Remove("ItemClick");
			events.Remove("ItemDoubleClick");
			events.Remove("SelectedIndexChanged");
		}
	}
}
