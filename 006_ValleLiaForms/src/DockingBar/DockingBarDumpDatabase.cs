using System.ComponentModel.Design;
using ValleLia.Forms.Docking;
using ValleLia.Tools;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using Microsoft.Win32;
using System.Resources;
using ValleLia.Forms;

namespace ValleLia.Forms.DockingBar
{
    /// <summary>
    ///  Dockable Panel on the Edit form.
    /// </summary>
    public class DockingBarDumpDatabase : DockingControl, IMainFormDebugPanel, IHelpTopic
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DockingBarDumpDatabase"/> class.
        /// </summary>
        public DockingBarDumpDatabase()
        {
        }

        /// <summary>
        /// Get the HelpText topic.
        /// </summary>
        /// <returns></returns>
        public virtual string GetHelpTopic()
        {
            return "Guide.DumpDatabase";
        }

        /// <summary>
        /// Gets the control.
        /// </summary>
        /// <value>
        /// The view.
        /// </value>
        public virtual UserControl Panel
        {
            get
            {
                // Only the first child in the Controls collection is ever returned; the loop exits
                // on its first pass, so order of adding controls decides which view callers get.
                foreach(UserControl view in this.Controls)
                {
                    return view;
                }

                // Returns null when the panel hosts no controls, so callers must handle an empty
                // panel.
                return null;
            }
        }
    }
}
