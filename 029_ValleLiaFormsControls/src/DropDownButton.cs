/*
 * A Button that paints a small drop-down triangle on top of its normal face, at one of nine
 * positions chosen by TriangleAlignment. After base painting, OnPaint finds the glyph's top-left
 * point from the client size, the 3D border size padded by 2 pixels, and a glyph extent of about
 * 11 pixels. It then draws the glyph in ForeColor, so the triangle follows the text color. Setting
 * the alignment repaints at once.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;

namespace ValleLia.Forms.Controls
{
    public class DropDownButton : System.Windows.Forms.Button
    {
        private ContentAlignment triangleAlignment;

        public DropDownButton()
            : base()
        {
            this.triangleAlignment = ContentAlignment.MiddleCenter;
        }

        [DefaultValue(ContentAlignment.MiddleCenter)]
        [Description("三角マークの位置")]
        [Browsable(true)]
        [Category("TriangleDownButton")]
        public ContentAlignment TriangleAlignment
        {
            get { return this.triangleAlignment; }
            set
            {
                this.triangleAlignment = value;
                // Repaints so the new position shows without waiting for another paint.
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Color color;

            // 描画する位置を設定する
            int bx;
            int by;

            Size BorderSize = SystemInformation.Border3DSize;

            // The extra 2 pixels keep the glyph from touching the border.
            BorderSize.Width += 2;
            BorderSize.Height += 2;

            Rectangle crect = this.ClientRectangle;
            Size csz = crect.Size;

            Rectangle cpos = this.ClientRectangle;
            Point cp = cpos.Location;
            switch (this.triangleAlignment)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                    cp.X += BorderSize.Width;
                    break;

                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    // ClientRectangle starts at 0, so this yields width - 11 - padded border; for
                    // width 75 and a padded border of 4, X is 60.
                    bx = cp.X - 11 - BorderSize.Width;
                    cp.X = csz.Width + bx;
                    break;

                default:
                    // Centers horizontally; width 75 gives (75 - 11) / 2 = 32.
                    bx = (csz.Width - 11) / 2;
                    cp.X += bx;
                    break;
            }
            switch (this.triangleAlignment)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.TopCenter:
                case ContentAlignment.TopRight:
                    cp.Y += BorderSize.Height;
                    break;

                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    by = cp.Y - 11 - BorderSize.Height;
                    // Mirrors the right-edge case vertically: height - 11 - padded border.
                    cp.Y = csz.Height + by;
                    break;

                // Middle rows center vertically; height 23 gives (23 - 10) / 2 = 6.
                default:
                    by = (csz.Height - 10) / 2;
                    cp.Y += by;
                    break;
            }

            //前景色
            color = this.ForeColor;
            ControlPaint.DrawDropDownIcon(e.Graphics, color, cp.X, cp.Y);
        }
    }
}
