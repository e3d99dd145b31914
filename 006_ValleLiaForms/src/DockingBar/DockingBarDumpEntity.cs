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
    public class DockingBarDumpEntity : DockingControl, IHelpTopic
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DockingBarDumpEntity"/> class.
        /// </summary>
        public DockingBarDumpEntity()
        {
        }

        /// <summary>
        /// Gets the help topic.
        /// </summary>
        /// <returns></returns>
        public virtual string GetHelpTopic()
        {
            // This panel shares the database dump topic, so both dump panels open the same help
            // page; changing one key does not change the other.
            return "Guide.DumpDatabase";
        }
    }
}
