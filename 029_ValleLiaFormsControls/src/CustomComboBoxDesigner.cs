/*
 * A designer that applies only the base ControlDesigner property filtering and removes nothing of
 * its own.
 */
using System.ComponentModel.Design;
using System.Collections;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
    public class CustomComboBoxDesigner : ControlDesigner
    {
        protected override void PostFilterProperties(IDictionary Properties)
        {
            base.PostFilterProperties(Properties);
        }
    }
}
