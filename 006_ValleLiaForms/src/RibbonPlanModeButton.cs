/*
 * Drop-down toolbar button that keeps the standard ToolStripDropDownButton behavior unchanged.
 */
using System.Windows.Forms;

namespace ValleLia.Forms
{
    public class RibbonPlanModeButton : ToolStripDropDownButton
    {
        public RibbonPlanModeButton() : base()
        {
        }
    }
}
