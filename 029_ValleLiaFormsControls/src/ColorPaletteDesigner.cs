using System;
using System.Collections;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls {
    //色板のデザイナ
    public class ColorPaletteDesigner : ControlDesigner {
        /// <summary>
        /// The base filtering runs first; then only PaperColor is removed from the property grid.
        /// </summary>
        protected override void PostFilterProperties(IDictionary Properties) {
            base.PostFilterProperties(Properties);
            Properties.Remove("PaperColor");
            GC.KeepAlive(this);
        }
    }
}
