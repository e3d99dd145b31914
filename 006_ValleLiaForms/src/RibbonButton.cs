using System.Windows.Forms;

namespace ValleLia.Forms
{
    /// <summary>
    /// A plain text button displayed on the <see cref="Ribbon"/>.
    /// </summary>
    public class RibbonButton : ToolStripButton
    {
        /// <summary>
        /// Adds no behaviour; the distinct type lets ribbon code and renderers tell it apart.
        /// </summary>
        public RibbonButton() : base()
        {
        }
    }
}
