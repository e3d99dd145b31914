using System;
using System.Collections;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls {
    //色板のデザイナ
    public class ColorPaletteDesigner : ControlDesigner {
        /// <summary>
        /// Base filtering is not called here; only PaperColor is removed from the property grid.
        /// </summary>
        protected override void PostFilterProperties(IDictionary Properties) {
            Properties.Remove("PaperColor");
            GC.KeepAlive(this);
        }
    }
}
