using System.Windows.Forms;

namespace ValleLia.Forms
{
    /// <summary>
    /// A button with a drop-down arrow displayed on the <see cref="Ribbon"/>.
    /// </summary>
    public class RibbonSplitButton : ToolStripSplitButton
    {
        /// <summary>
        /// Adds no behaviour; keeps drop-down arrow handling from ToolStripSplitButton unchanged.
        /// </summary>
        public RibbonSplitButton() : base()
        {
        }
    }
}
