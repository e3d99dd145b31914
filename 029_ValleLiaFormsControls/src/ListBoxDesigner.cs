/*
 * Design-time filter for the list box control. After the base filtering, it removes a fixed set of
 * property and event names from what the designer shows. IDictionary.Remove ignores keys that are
 * absent, so names the control does not have do no harm.
 */
using System;
using System.Windows.Forms.Design;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace ValleLia.Forms.Controls
{
	public class ListBoxDesigner:System.Windows.Forms.Design.ControlDesigner
	{
		/// <summary>
		/// The removed names cover data binding, accessibility, appearance and validation settings;
		/// none of them appear in the property grid.
		/// </summary>
		protected override void PostFilterProperties(System.Collections.IDictionary properties)
		{
			base.PostFilterProperties(properties);
			properties.Remove("DrawMode");
			properties.Remove("SelectedValue");
			properties.Remove("ItemValue");
			properties.Remove("ApplicationSettings");
			properties.Remove("DataBindings");
			properties.Remove("DataSource");
			properties.Remove("DisplayMember");
			properties.Remove("Tag");
			properties.Remove("ValueMember");
			properties.Remove("CausesValidation");
			properties.Remove("AccessibleDescription");
			properties.Remove("AccessibleName");
			properties.Remove("AccessibleRole");
			properties.Remove("AutoValidate");
			properties.Remove("UseTabStops");
			properties.Remove("Margin");
			properties.Remove("BackColor");
			properties.Remove("Cursor");
			properties.Remove("Font");
			properties.Remove("ForeColor");
			properties.Remove("RightToLeft");
			properties.Remove("UseWaitCursor");
			properties.Remove("FormatString");
			properties.Remove("FormattingEnabled");
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Hides mouse-click, property-changed, layout and DPI notification events from the
		/// designer's event list. Code can still subscribe to them.
		/// </summary>
		protected override void PostFilterEvents(System.Collections.IDictionary events)
		{
			base.PostFilterEvents(events);
			events.Remove("Click");
			events.Remove("DoubleClick");
			events.Remove("MouseCaptureChanged");
			events.Remove("MouseClick");
			events.Remove("MouseDoubleClick");
			events.Remove("BackColorChanged");
			events.Remove("BindingContextChanged");
			events.Remove("CausesValidationChanged");
			events.Remove("ClientSizeChanged");
			events.Remove("ContextMenuStripChanged");
			events.Remove("CursorChanged");
			events.Remove("DataSourceChanged");
			events.Remove("DisplayMemberChanged");
			events.Remove("DockChanged");
			events.Remove("EnabledChanged");
			events.Remove("FontChanged");
			events.Remove("ForeColorChanged");
			events.Remove("Format");
			events.Remove("FormatStringChanged");
			events.Remove("FormattingEnabledChanged");
			events.Remove("LocationChanged");
			events.Remove("ParentChanged");
			events.Remove("RegionChanged");
			events.Remove("RightToLeftChanged");
			events.Remove("SelectedValueChanged");
			events.Remove("SizeChanged");
			events.Remove("TabIndexChanged");
			events.Remove("TabStopChanged");
			events.Remove("ValueMemberChanged");
			events.Remove("VisibleChanged");
			events.Remove("ChangeUICues");
			events.Remove("ControlAdded");
			events.Remove("ControlRemoved");
			events.Remove("HelpRequested");
			events.Remove("ImeModeChanged");
			events.Remove("QueryAccessibilityHelp");
			events.Remove("StyleChanged");
			events.Remove("SystemColorsChanged");
			events.Remove("DpiChangedAfterParent");
			events.Remove("DpiChangedBeforeParent");
			events.Remove("Layout");
			events.Remove("MarginChanged");
			events.Remove("Move");
			events.Remove("PaddingChanged");
			GC.KeepAlive(this);
		}
	}
}
