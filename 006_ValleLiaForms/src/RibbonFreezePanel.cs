using System.Windows.Forms;

namespace ValleLia.Forms
{
    /// <summary>
    /// Ribbon freeze panel.
    /// </summary>
    public class RibbonFreezePanel : Panel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonFreezePanel"/> class.
        /// </summary>
        public RibbonFreezePanel()
        {
        }

        /// <inheritdoc/>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
