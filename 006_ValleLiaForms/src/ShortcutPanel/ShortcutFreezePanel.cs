/*
 * User control that never paints its own background.
 */
using System.Windows.Forms;

namespace ValleLia.Forms.ShortcutPanel
{
    public class ShortcutFreezePanel : UserControl
    {
        public ShortcutFreezePanel() : base()
        {
        }

        /// <summary>
        /// The empty override skips the default fill with BackColor, so areas that children or
        /// OnPaint leave uncovered are not cleared.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // don't paint the background
        }
    }
}
