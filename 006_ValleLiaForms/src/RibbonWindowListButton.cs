using System.Windows.Forms;

namespace ValleLia.Forms
{
    /// <summary>
    /// A window list button displayed on the <see cref="Ribbon"/>.
    /// </summary>
    public class RibbonWindowListButton : ToolStripButton
    {
        /// <summary>
        /// Adds no behaviour; a separate type marks it as the ribbon's window list button.
        /// </summary>
        public RibbonWindowListButton() : base()
        {
        }
    }
}
