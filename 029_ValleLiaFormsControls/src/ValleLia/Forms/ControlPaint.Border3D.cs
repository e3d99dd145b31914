/*
 * Draws a three-dimensional border by passing the graphics surface, rectangle and style unchanged
 * to the Windows Forms ControlPaint.DrawBorder3D.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms
{
    public partial class ControlPaint
    {
        /// <summary>
        /// 三次元の枠線を描きます。
        /// </summary>
        public static void DrawBorder3D(Graphics graphics, Rectangle rectangle, Border3DStyle style)
        {
            System.Windows.Forms.ControlPaint.DrawBorder3D(graphics, rectangle, style);
        }
    }
}
