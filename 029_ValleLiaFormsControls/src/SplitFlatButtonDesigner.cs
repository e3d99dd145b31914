/*
 * Trims the design-time Properties window for the control this designer is attached to. It removes
 * a fixed set of inherited property and event names from the dictionaries that the base
 * ControlDesigner has already filtered. Anything not removed stays visible, and removing it here
 * does not change the control's members at run time. Each name is removed on its own, so one entry
 * can be taken out to expose it again.
 */
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Collections;
namespace ValleLia.Forms.Controls
{
    //
    // SplitFlatButtonDesigner
    //
    public class SplitFlatButtonDesigner : ControlDesigner
    {
        //
        // Methods
        //
        protected override void PostFilterProperties(IDictionary properties)
        {
            // The base filter runs first so these removals act on its finished result;
            // IDictionary.Remove leaves the dictionary unchanged for a name that is absent, so
            // missing names do no harm.
            base.PostFilterProperties(properties);
            // Binding, tagging, validation and accessibility entries are taken out as a group.
            properties.Remove("ApplicationSettings");
            properties.Remove("DataBindings");
            properties.Remove("Tag");
            properties.Remove("CausesValidation");
            properties.Remove("AccessibleDescription");
            properties.Remove("AccessibleName");
            properties.Remove("AccessibleRole");
            // Scrolling, sizing, padding and tab order entries are hidden, so they cannot be set
            // from the Properties window.
            properties.Remove("AutoScroll");
            properties.Remove("ContextMenuStrip");
            properties.Remove("UseCompatibleTextRendering");
            properties.Remove("AutoEllipsis");
            properties.Remove("AutoSize");
            properties.Remove("Padding");
            properties.Remove("TabIndex");
            // Background, border, cursor, font and colour appearance settings are hidden.
            properties.Remove("BackColor");
            properties.Remove("BackgroundImage");
            properties.Remove("BackgroundImageLayout");
            properties.Remove("BorderStyle");
            properties.Remove("Cursor");
            properties.Remove("Font");
            properties.Remove("ForeColor");
            properties.Remove("RightToLeft");
            // Text and its alignment options are removed with the other text settings below.
            properties.Remove("Text");
            properties.Remove("TextAlign");
            properties.Remove("UseMnemonic");
            properties.Remove("UseWaitCursor");
            // All of the image entries, including the image list, key, index and alignment, are
            // removed.
            properties.Remove("ImageList");
            properties.Remove("ImageAlign");
            properties.Remove("ImageKey");
            properties.Remove("Image");
            properties.Remove("ImageIndex");
        }

        protected override void PostFilterEvents(IDictionary events)
        {
            // As with the properties, the base filter runs first and absent names are skipped
            // without error.
            base.PostFilterEvents(events);
            events.Remove("DataBindings");
            // Generic click and mouse-click events are hidden along with the other raw input
            // events below.
            events.Remove("Click");
            events.Remove("DoubleClick");
            events.Remove("MouseCaptureChanged");
            events.Remove("MouseClick");
            events.Remove("MouseDoubleClick");
            events.Remove("Scroll");
            events.Remove("PreviewKeyDown");
            // The drag-and-drop events are removed together.
            events.Remove("DragDrop");
            events.Remove("DragEnter");
            events.Remove("DragLeave");
            events.Remove("DragOver");
            events.Remove("GiveFeedback");
            events.Remove("QueryContinueDrag");
            // Focus and validation events are hidden.
            events.Remove("Enter");
            events.Remove("Leave");
            events.Remove("Validated");
            events.Remove("Validating");
            events.Remove("AutoSizeChanged");
            events.Remove("AutoValidateChanged");
            // Every property-changed notification from this line down is hidden.
            events.Remove("BackColorChanged");
            events.Remove("BackgroundImageChanged");
            events.Remove("BackgroundImageLayoutChanged");
            events.Remove("BindingContextChanged");
            events.Remove("CausesValidationChanged");
            events.Remove("ClientSizeChanged");
            events.Remove("ContextMenuStripChanged");
            events.Remove("CursorChanged");
            events.Remove("DockChanged");
            events.Remove("EnabledChanged");
            events.Remove("FontChanged");
            events.Remove("ForeColorChanged");
            events.Remove("LocationChanged");
            events.Remove("ParentChanged");
            events.Remove("RegionChanged");
            events.Remove("RightToLeftChanged");
            events.Remove("SizeChanged");
            events.Remove("TabIndexChanged");
            events.Remove("TabStopChanged");
            events.Remove("TextAlignChanged");
            events.Remove("TextChanged");
            events.Remove("VisibleChanged");
            // Raw mouse events are removed.
            events.Remove("MouseDown");
            events.Remove("MouseEnter");
            events.Remove("MouseHover");
            events.Remove("MouseLeave");
            events.Remove("MouseMove");
            events.Remove("MouseUp");
            events.Remove("ChangeUICues");
            events.Remove("ControlAdded");
            events.Remove("ControlRemoved");
            events.Remove("HelpRequested");
            events.Remove("ImeModeChanged");
            events.Remove("Load");
            events.Remove("QueryAccessibilityHelp");
            events.Remove("StyleChanged");
            events.Remove("SystemColorsChanged");
            // DPI, layout, movement and resize notifications are removed, which ends the list.
            events.Remove("DpiChangedAfterParent");
            events.Remove("DpiChangedBeforeParent");
            events.Remove("Layout");
            events.Remove("MarginChanged");
            events.Remove("Move");
            events.Remove("PaddingChanged");
            events.Remove("Resize");
        }
    }

}
