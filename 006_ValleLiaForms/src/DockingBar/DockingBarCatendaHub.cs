using System.ComponentModel.Design;
using ValleLia.Forms.Docking;
using ValleLia.Tools;

namespace ValleLia.Forms.DockingBar
{
    /// <summary>
    ///  Dockable Panel on the Edit form.
    /// </summary>
    public class DockingBarCatendaHub : DockingControl, IHelpTopic
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DockingBarCatendaHub"/> class.
        /// </summary>
        public DockingBarCatendaHub()
        {
        }

        /// <summary>
        /// Get the HelpText topic.
        /// </summary>
        /// <returns></returns>
        public virtual string GetHelpTopic()
        {
            // The returned key selects the help page for this panel, so it must match a topic name
            // known to the help system; renaming it here breaks the lookup.
            return "Main.CatendaHubBar";
        }
    }
}
