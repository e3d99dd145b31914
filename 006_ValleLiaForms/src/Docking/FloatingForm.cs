/*
 * Provides a form that reports whether its floating quick-access bar may be overridden, by walking
 * the tabs and controls of its docking panels.
 */
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Forms.Docking
{


    public class FloatingForm : System.Windows.Forms.Form, IOverridableQuickAccessFloatingBar
    {
     
        public virtual bool IsOverridable()
        {
            // Returns true at the first shown docking control that asks to override the bar.
            // Hidden controls and non-panel children are ignored, so an empty form yields false.
            foreach (Control c in this.Controls)
            {
                DockingPanel d = c as DockingPanel;
                if (d != null)
                {
                    foreach (DockingTab tab in d.Split.DockingTabs)
                    {
                        foreach (DockingControl control in tab.DockingControls)
                        {
                            if (control.IsShow)
                            {
                                if (control.OverrideQuickAccessFloatingBar)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
