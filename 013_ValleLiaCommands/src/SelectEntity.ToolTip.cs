using System;
using ValleLia.Drawing;

namespace ValleLia.Commands
{
    public partial class SelectEntity
    {
        /// <summary>
        /// Shows, once the hover wait has passed, which of the candidates under the mouse is the
        /// current one and how to step through them; hides the tip when there is none, and while
        /// a context menu shows.
        /// </summary>
        private void UpdateToolTip()
        {
            if (activeDrawingPanel == null)
            {
                return;
            }
            if (!showSearchEntity || searchEntityIDs.Count == 0 || this.Command.IsShowContext)
            {
                activeDrawingPanel.HideToolTip();
                return;
            }
            string toolTip;
            if (searchEntityIDsList != null && searchEntityIDsList.Count > 1)
            {
                toolTip = string.Format("{0}/{1} (Space=次候補, Ctrl+Space=前候補)", searchEntityIDsListPosition + 1, searchEntityIDsList.Count);
            }
            else
            {
                toolTip = "(Space=次候補, Ctrl+Space=前候補)";
            }
            activeDrawingPanel.ShowToolTip(toolTip);
            GC.KeepAlive(this);
        }
    }
}
