/*
 * Hides a fixed set of the designed control's properties from the design-time property grid by
 * removing their entries after the base designer has filtered them.
 */
using System;
using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
    public class TextFormatSettingButtonDesigner : ControlDesigner
    {
        protected override void PostFilterProperties(IDictionary properties)
        {
            // The base filtering runs first, so the removals below act on its finished set.
            base.PostFilterProperties(properties);
            // Removing a name that is not in the dictionary does nothing, so each removal is
            // harmless if that property is absent.
            properties.Remove("TextFormats");
            properties.Remove("TextFormat");
            properties.Remove("StandardScale");
            properties.Remove("Billboard");
            properties.Remove("Background");
            properties.Remove("PaperMode");
            properties.Remove("TextFormatSpuitButtonChecked");
            properties.Remove("TextFormatSpuitSelectButtonChecked");

            // Keeps this designer reachable by the garbage collector until this point.
            GC.KeepAlive(this);

        }
    }
}
