/*
 * Design-time designer that, after the base filtering, drops the CheckBoxes entry from the
 * properties shown for the designed control.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls {
    public class CheckTreeViewDesigner : ControlDesigner {
        protected override void PostFilterProperties(IDictionary properties) {
            base.PostFilterProperties(properties);
            properties.Remove("CheckBoxes");
            GC.KeepAlive(this);
        }
    }
}
