using static ValleLia.Application;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms
{
    /// <summary>
    /// Provides extended user interface painting methods.
    /// </summary>
    public partial class ControlPaint
    {
        /// <summary>
        /// Draws a button control with a close icon in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="size">Size of icon.</param>
        public static void DrawCloseIcon(Graphics graphics, Color color, int x, int y, int size)
        {
            Point[] points = new Point[6];
            int margin = DpiHelper.ToDevice(2);
            int small_margin = DpiHelper.ToDevice(3);
            // If ToDevice returns 2 and 3, size 11 gives large_margin 7 and far_margin 8. The
            // first band then runs from (2, 2) to (8, 8) and the second from (2, 8) to (8, 2),
            // crossing in the middle.
            int large_margin = size - small_margin - 1;
            int far_margin = size - margin - 1;
            using (Pen pen = new Pen(color))
            using (SolidBrush brush = new SolidBrush(color))
            {
                points[0] = new Point(margin + x, margin + y);
                points[1] = new Point(small_margin + x, margin + y);
                points[2] = new Point(far_margin + x, large_margin + y);
                points[3] = new Point(far_margin + x, far_margin + y);
                points[4] = new Point(large_margin + x, far_margin + y);
                points[5] = new Point(margin + x, small_margin + y);
                // The pen outline adds edge pixels that a GDI+ polygon fill alone leaves out. This
                // matters for a band only a pixel or two wide.
                graphics.DrawPolygon(pen, points);
                graphics.FillPolygon(brush, points);
                points[0] = new Point(margin + x, far_margin + y);
                points[1] = new Point(small_margin + x, far_margin + y);
                points[2] = new Point(far_margin + x, small_margin + y);
                points[3] = new Point(far_margin + x, margin + y);
                points[4] = new Point(large_margin + x, margin + y);
                points[5] = new Point(margin + x, large_margin + y);
                graphics.DrawPolygon(pen, points);
                graphics.FillPolygon(brush, points);
            }
        }

        /// <summary>
        /// Draws down arrow of a button control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        public static void DrawDownArrowIcon(Graphics graphics, Color color, int x, int y)
        {
            // The default size is 11 logical pixels through DpiHelper.ToDevice, which matches the
            // 11-unit grid the sized overload scales.
            DrawDownArrowIcon(graphics, color, x, y, DpiHelper.ToDevice(11));
        }

        /// <summary>
        /// Draws down arrow of a button control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="size">Size of icon.</param>
        public static void DrawDownArrowIcon(Graphics graphics, Color color, int x, int y, int size)
        {
            Point[] points = new Point[6];
            // Every point is laid out on an 11-unit grid scaled by diff. At size 11 the tip lands
            // at (5, 7) from the passed corner, the arms end at (9, 3) and (1, 3), and the inner
            // notch is at (5, 5).
            float diff = size / 11f;
            x += (int)System.Math.Round(diff * 5);
            y += (int)System.Math.Round(diff * 7);
            // Casting a negative float truncates toward zero, so this is (floor(9 * diff) - 1) / 2
            // in integer division. Size 11 gives an arm length of 4 and size 22 gives 8; the same
            // formula recurs in every arrow below.
            int height = (-1 - (int)(diff * -9)) / 2;
            // Stroke thickness truncates. It is 1 for sizes 11 to 14, 2 from 15 and 3 at 22.
            int width = (int)(diff * 1.5);
            points[0] = new Point(x, y);
            points[1] = new Point(height + x, y - height);
            // Points 2 to 4 trace the inner edge back up, and the notch sits width * 2 above the
            // tip. At size 11 they are (8, 2), (5, 5) and (2, 2).
            points[2] = new Point(height - width + x, y - height - width);
            points[3] = new Point(x, y - width * 2);
            points[4] = new Point(width - height + x, y - height - width);
            points[5] = new Point(x - height, y - height);
            FillPolygon(graphics, points, color);
        }

        /// <summary>
        /// Draws up arrow of a button control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        public static void DrawUpArrowIcon(Graphics graphics, Color color, int x, int y)
        {
            DrawUpArrowIcon(graphics, color, x, y, DpiHelper.ToDevice(11));
        }

        /// <summary>
        /// Draws up arrow of a button control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="size">Size of icon.</param>
        public static void DrawUpArrowIcon(Graphics graphics, Color color, int x, int y, int size)
        {
            Point[] points = new Point[6];
            float diff = size / 11f;
            x += (int)System.Math.Round(diff * 5);
            // Mirror of the down arrow. At size 11 the tip is at (5, 3), the arms end at (9, 7)
            // and (1, 7), and the notch is at (5, 5).
            y += (int)System.Math.Round(diff * 3);
            int height = (-1 - (int)(diff * -9)) / 2;
            int width = (int)(diff * 1.5);
            int _height = width + height + y;
            points[0] = new Point(x, y);
            points[1] = new Point(height + x, height + y);
            points[2] = new Point(height - width + x, _height);
            points[3] = new Point(x, width * 2 + y);
            points[4] = new Point(width - height + x, _height);
            points[5] = new Point(x - height, height + y);
            FillPolygon(graphics, points, color);
        }

        /// <summary>
        /// Draws left arrow of a button control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        public static void DrawLeftArrowIcon(Graphics graphics, Color color, int x, int y)
        {
            DrawLeftArrowIcon(graphics, color, x, y, DpiHelper.ToDevice(11));
        }

        /// <summary>
        /// Draws left arrow of a button control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="size">Size of icon.</param>
        public static void DrawLeftArrowIcon(Graphics graphics, Color color, int x, int y, int size)
        {
            Point[] points = new Point[6];
            float diff = size / 11f;
            // At size 11 the tip is at (3, 5), the arms end at (7, 9) and (7, 1), and the notch is
            // at (5, 5).
            x += (int)System.Math.Round(diff * 3);
            y += (int)System.Math.Round(diff * 5);
            int height = (-1 - (int)(diff * -9)) / 2;
            int width = (int)(diff * 1.5);
            int _width = width + height + x;
            points[0] = new Point(x, y);
            points[1] = new Point(height + x, height + y);
            points[2] = new Point(_width, height - width + y);
            points[3] = new Point(width * 2 + x, y);
            points[4] = new Point(_width, width - height + y);
            points[5] = new Point(height + x, y - height);
            FillPolygon(graphics, points, color);
        }

        /// <summary>
        /// Draws right arrow of a button control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        public static void DrawRightArrowIcon(Graphics graphics, Color color, int x, int y)
        {
            DrawRightArrowIcon(graphics, color, x, y, DpiHelper.ToDevice(11));
        }

        /// <summary>
        /// Draws right arrow of a button control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="size">Size of icon.</param>
        public static void DrawRightArrowIcon(Graphics graphics, Color color, int x, int y, int size)
        {
            Point[] points = new Point[6];
            float diff = size / 11f;
            // At size 11 the tip is at (7, 5), the arms end at (3, 9) and (3, 1), and the notch is
            // at (5, 5).
            x += (int)System.Math.Round(diff * 7);
            y += (int)System.Math.Round(diff * 5);
            int height = (-1 - (int)(diff * -9)) / 2;
            int width = (int)(diff * 1.5);
            int _width = x - width - height;
            points[0] = new Point(x, y);
            points[1] = new Point(x - height, height + y);
            points[2] = new Point(_width, height - width + y);
            points[3] = new Point(x - width * 2, y);
            points[4] = new Point(_width, width - height + y);
            points[5] = new Point(x - height, y - height);
            FillPolygon(graphics, points, color);
        }

        /// <summary>
        /// Draws down cell arrow of a button control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        public static void DrawDropDownCellIcon(Graphics graphics, Color color, int x, int y)
        {
            DrawDropDownCellIcon(graphics, color, x, y, DpiHelper.ToDevice(11));
        }

        /// <summary>
        /// Draws down cell arrow of a button control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="size">Size of icon.</param>
        public static void DrawDropDownCellIcon(Graphics graphics, Color color, int x, int y, int size)
        {
            Point[] points = new Point[6];
            float diff = size / 11f;
            x += (int)System.Math.Round(diff * 5);
            // Unlike the plain arrows, the notch is only one width behind the tip and the arm ends
            // are cut square. Size 11 gives (5, 8), (9, 4), (9, 3), (5, 7), (1, 3), (1, 4).
            y += (int)System.Math.Round(diff * 8);
            int height = (-1 - (int)(diff * -9)) / 2;
            int width = (int)(diff * 1.5);
            int _y = y - width;
            int _height = y - height;
            int _x = x - height;
            points[0] = new Point(x, y);
            points[1] = new Point(height + x, _height);
            points[2] = new Point(height + x, _y - height);
            points[3] = new Point(x, _y);
            points[4] = new Point(_x, _y - height);
            points[5] = new Point(_x, _height);
            FillPolygon(graphics, points, color);
        }

        /// <summary>
        /// Draws up cell arrow of a button control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        public static void DrawDropUpCellIcon(Graphics graphics, Color color, int x, int y)
        {
            DrawDropUpCellIcon(graphics, color, x, y, DpiHelper.ToDevice(11));
        }

        /// <summary>
        /// Draws up cell arrow of a button control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="size">Size of icon.</param>
        public static void DrawDropUpCellIcon(Graphics graphics, Color color, int x, int y, int size)
        {
            Point[] points = new Point[6];
            float diff = size / 11f;
            x += (int)System.Math.Round(diff * 5);
            // Size 11 gives (5, 2), (9, 6), (9, 7), (5, 3), (1, 7), (1, 6), with the notch one
            // width below the tip.
            y += (int)System.Math.Round(diff * 2);
            int height = (-1 - (int)(diff * -9)) / 2;
            int width = (int)(diff * 1.5);
            int _y = width + height + y;
            int _x = x - height;
            points[0] = new Point(x, y);
            points[1] = new Point(height + x, height + y);
            points[2] = new Point(height + x, _y);
            points[3] = new Point(x, width + y);
            points[4] = new Point(_x, _y);
            points[5] = new Point(_x, height + y);
            FillPolygon(graphics, points, color);
        }

        /// <summary>
        /// Draws left cell arrow of a button control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        public static void DrawDropLeftCellIcon(Graphics graphics, Color color, int x, int y)
        {
            DrawDropLeftCellIcon(graphics, color, x, y, DpiHelper.ToDevice(11));
        }

        /// <summary>
        /// Draws left cell arrow of a button control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="size">Size of icon.</param>
        public static void DrawDropLeftCellIcon(Graphics graphics, Color color, int x, int y, int size)
        {
            Point[] points = new Point[6];
            float diff = size / 11f;
            // Size 11 gives (2, 5), (6, 9), (7, 9), (3, 5), (7, 1), (6, 1), so the arm ends are
            // cut horizontally.
            x += (int)System.Math.Round(diff * 2);
            y += (int)System.Math.Round(diff * 5);
            int height = (-1 - (int)(diff * -9)) / 2;
            int width = (int)(diff * 1.5);
            int _x = width + height + x;
            int _y = y - height;
            points[0] = new Point(x, y);
            points[1] = new Point(height + x, height + y);
            points[2] = new Point(_x, height + y);
            points[3] = new Point(width + x, y);
            points[4] = new Point(_x, _y);
            points[5] = new Point(height + x, _y);
            FillPolygon(graphics, points, color);
        }

        /// <summary>
        /// Draws right cell arrow of a button control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        public static void DrawDropRightCellIcon(Graphics graphics, Color color, int x, int y)
        {
            DrawDropRightCellIcon(graphics, color, x, y, DpiHelper.ToDevice(11));
        }

        /// <summary>
        /// Draws right cell arrow of a button control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="size">Size of icon.</param>
        public static void DrawDropRightCellIcon(Graphics graphics, Color color, int x, int y, int size)
        {
            Point[] points = new Point[6];
            float diff = size / 11f;
            // Size 11 gives (8, 5), (4, 9), (3, 9), (7, 5), (3, 1), (4, 1).
            x += (int)System.Math.Round(diff * 8);
            y += (int)System.Math.Round(diff * 5);
            int height = (-1 - (int)(diff * -9)) / 2;
            int width = (int)(diff * 1.5);
            int _x = x - height;
            int _width = x - width;
            int _height = height + y;
            points[0] = new Point(x, y);
            points[1] = new Point(_x, _height);
            points[2] = new Point(_width - height, _height);
            points[3] = new Point(_width, y);
            points[4] = new Point(_width - height, y - height);
            points[5] = new Point(_x, y - height);
            FillPolygon(graphics, points, color);
        }

        /// <summary>
        /// Draws plus-box icon of the specified size in a Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of check mark.</param>
        /// <param name="boxColor">Color of plus-box.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        public static void DrawPlusBoxIcon(Graphics graphics, Color color, Color boxColor, int x, int y)
        {
            DrawPlusBoxIcon(graphics, color, boxColor, x, y, DpiHelper.ToDevice(11));
        }

        /// <summary>
        /// Draws plus-box icon of the specified size in a Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of check mark.</param>
        /// <param name="boxColor">Color of plus-box.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="size">Size of box icon.</param>
        public static void DrawPlusBoxIcon(Graphics graphics, Color color,
            Color boxColor, int x, int y, int size)
        {
            float diff = size / 11f;
            // Truncates to whole device pixels. Width and margin are 1 for sizes 11 to 21 and 2
            // from 22. Below 11 both become 0, which leaves no margin and bars of zero thickness.
            int width = (int)(double)diff;
            int margin2 = width;
            int width_ = size - margin2 * 2;
            Rectangle rectangle = new Rectangle(margin2 + x, margin2 + y, width_, width_);
            // The box is filled first so the border and bars painted after it stay visible.
            using (SolidBrush solid_brush = new SolidBrush(boxColor))
                graphics.FillRectangle(solid_brush, rectangle);
            DrawRectangleInner(graphics, rectangle, color, width);
            // At size 11 the bars are 5 long, start 3 in and cross at 5, giving (x+3, y+5, 5, 1)
            // and (x+5, y+3, 1, 5). At size 22 they are 10 long, with offsets 6 and 10.
            int c = size - margin2 * 6;
            int b = size / 2 - width / 2;
            int a = margin2 * 3;
            Rectangle rectangle2 = new Rectangle(a + x, b + y, c, width);
            using (SolidBrush solid_brush = new SolidBrush(color))
                graphics.FillRectangle(solid_brush, rectangle2);
            Rectangle rectangle3 = new Rectangle(b + x, a + y, width, c);
            using (SolidBrush solid_brush = new SolidBrush(color))
                graphics.FillRectangle(solid_brush, rectangle3);
        }

        /// <summary>
        /// Draws minus-box icon of the specified size in a Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of check mark.</param>
        /// <param name="boxColor">Color of minus-box.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        public static void DrawMinusBoxIcon(Graphics graphics, Color color, Color boxColor, int x, int y)
        {
            DrawMinusBoxIcon(graphics, color, boxColor, x, y, DpiHelper.ToDevice(11));
        }

        /// <summary>
        /// Draws minus-box icon of the specified size in a Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of check mark.</param>
        /// <param name="boxColor">Color of minus-box.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="size">Size of box icon.</param>
        public static void DrawMinusBoxIcon(Graphics graphics, Color color,
            Color boxColor, int x, int y, int size)
        {
            float diff = size / 11f;
            int width = (int)(double)diff;
            int margin2 = width;
            int width_ = size - margin2 * 2;
            Rectangle rectangle = new Rectangle(margin2 + x, margin2 + y, width_, width_);
            using (SolidBrush solid_brush = new SolidBrush(boxColor))
                graphics.FillRectangle(solid_brush, rectangle);
            DrawRectangleInner(graphics, rectangle, color, width);
            // This is the same horizontal bar as the plus-box, (x+3, y+5, 5, 1) at size 11.
            Rectangle rectangle2 = new Rectangle(margin2 * 3 + x,
                size / 2 - width / 2 + y, size - margin2 * 6, width);
            using (SolidBrush solid_brush = new SolidBrush(color))
                graphics.FillRectangle(solid_brush, rectangle2);
        }

        /// <summary>
        /// Draws back icon of the specified size in a Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of back icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        public static void DrawBackIcon(Graphics graphics, Color color, int x, int y)
        {
            DrawBackIcon(graphics, color, x, y, DpiHelper.ToDevice(11));
        }

        /// <summary>
        /// Draws back icon of the specified size in a Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="color">Color of back icon.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the
        /// rectangle to draw.</param>
        /// <param name="size">Size of box icon.</param>
        public static void DrawBackIcon(Graphics graphics, Color color, int x, int y, int size)
        {
            Point[] points = new Point[7];
            float diff = size / 11f;
            x += (int)System.Math.Round(diff);
            y += (int)System.Math.Round(diff * 5);
            int height = (-1 - (int)(diff * -9)) / 2;
            // Same truncation rule with 3 in place of 9, giving the shaft half-thickness. It is 1
            // at size 11.
            int width = (-1 - (int)(diff * -3)) / 2;
            points[0] = new Point(x, y);
            points[1] = new Point(height + x, height + y);
            points[2] = new Point(height + x, width + y);
            // At size 11 the outline is (1, 5), (5, 9), (5, 6), (10, 6), (10, 4), (5, 4), (5, 1).
            // That is a head pointing left with its back at x 5 and a shaft from y 4 to y 6.
            int _x = height * 2 + width + x;
            points[3] = new Point(_x, width + y);
            int _y = y - width;
            points[4] = new Point(_x, _y);
            points[5] = new Point(height + x, _y);
            points[6] = new Point(height + x, y - height);
            FillPolygon(graphics, points, color);
        }

        public static Rectangle GetDropDownBounds(Rectangle cellBounds, Size dropDownSize)
        {
            return GetDropDownBounds(cellBounds, dropDownSize, false);
        }

        /// <summary>
        /// Places a popup below cellBounds and keeps it on the screen holding the largest part of
        /// the cell. cellBounds must therefore be in screen coordinates. The popup is moved, never
        /// resized.
        /// </summary>
        public static Rectangle GetDropDownBounds(Rectangle cellBounds,
            Size dropDownSize, bool alignRight)
        {
            Rectangle result = new Rectangle();
            // Unless alignRight is set, a popup at least as wide as the cell shares its left edge.
            // A narrower popup, or any popup with alignRight, shares the cell's right edge.
            if (alignRight == false && dropDownSize.Width >= cellBounds.Width)
                result.X = cellBounds.Left;
            else
                result.X = cellBounds.Right - dropDownSize.Width;
            result.Y = cellBounds.Bottom;
            result.Width = dropDownSize.Width;
            result.Height = dropDownSize.Height;
            Rectangle workingArea = Screen.GetWorkingArea(cellBounds);
            // The popup flips above the cell only when it overflows the bottom. For example, cell
            // (100, 900, 80, 20), popup 200 by 300 and working area (0, 0, 1920, 1040) give Y 920
            // and bottom 1220, so Y becomes 600.
            if (workingArea.Bottom < result.Bottom)
                result.Y = cellBounds.Top - result.Height;
            // If the flipped popup also crosses the top, it is pinned to the top of the working
            // area and may cover the cell.
            if (workingArea.Top > result.Top)
                result.Y = workingArea.Y;
            if (workingArea.Right < result.Right)
                result.X = workingArea.Right - result.Width;
            // The left test runs after the right one, so a popup wider than the working area keeps
            // its left edge visible.
            if (workingArea.Left > result.Left)
                result.X = workingArea.X;
            return result;
        }

        /// <summary>
        /// Mirror of GetDropDownBounds. The popup sits above the cell and moves below it when it
        /// crosses the top. If that then overflows the bottom, Y becomes the working area's top.
        /// The horizontal rules are the same.
        /// </summary>
        public static Rectangle GetDropUpBounds(Rectangle cellBounds, Size dropDownSize)
        {
            Rectangle result = new Rectangle();
            if (dropDownSize.Width < cellBounds.Width)
                result.X = cellBounds.Right - dropDownSize.Width;
            else
                result.X = cellBounds.Left;
            result.Y = cellBounds.Top - dropDownSize.Height;
            result.Width = dropDownSize.Width;
            result.Height = dropDownSize.Height;
            Rectangle workingArea = Screen.GetWorkingArea(cellBounds);
            if (workingArea.Top > result.Top)
                result.Y = cellBounds.Bottom;
            if (workingArea.Bottom < result.Bottom)
                result.Y = workingArea.Y;
            if (workingArea.Right < result.Right)
                result.X = workingArea.Right - result.Width;
            if (workingArea.Left > result.Left)
                result.X = workingArea.X;
            return result;
        }

        /// <summary>
        /// Shifts bounds into the working area of the screen holding most of it, without resizing.
        /// Top and left are applied last, so an oversized rectangle keeps its top-left corner
        /// visible.
        /// </summary>
        public static Rectangle BoundsInWorkingArea(Rectangle bounds)
        {
            Rectangle workingArea = Screen.GetWorkingArea(bounds);
            if (workingArea.Bottom < bounds.Bottom)
                bounds.Y = workingArea.Bottom - bounds.Height;
            if (workingArea.Top > bounds.Top)
                bounds.Y = workingArea.Y;
            if (workingArea.Right < bounds.Right)
                bounds.X = workingArea.Right - bounds.Width;
            if (workingArea.Left > bounds.Left)
                bounds.X = workingArea.X;
            return bounds;
        }

        /// <summary>
        /// Leaves bounds alone while its inner part, inset by 16 logical pixels on each side, still
        /// overlaps the working area. Only a rectangle showing no more than its border band is
        /// pulled back in, by the same rules as BoundsInWorkingArea.
        /// </summary>
        public static Rectangle BoundsIntersectWorkingArea(Rectangle bounds)
        {
            Rectangle workingArea = Screen.GetWorkingArea(bounds);
            Rectangle rect2 = bounds;
            int margin = DpiHelper.ToDevice(16);
            rect2.X += margin;
            rect2.Y += margin;
            // Subtracting twice the margin from the size, 32 for a margin of 16, keeps the inset
            // equal on all four sides.
            int _margin = margin * 2;
            rect2.Width -= _margin;
            rect2.Height -= _margin;
            if (workingArea.IntersectsWith(rect2)) return bounds;
            if (workingArea.Bottom < bounds.Bottom)
                bounds.Y = workingArea.Bottom - bounds.Height;
            if (workingArea.Top > bounds.Top)
                bounds.Y = workingArea.Y;
            if (workingArea.Right < bounds.Right)
                bounds.X = workingArea.Right - bounds.Width;
            if (workingArea.Left > bounds.Left)
                bounds.X = workingArea.X;
            return bounds;
        }

        /// <summary>
        /// Get installed font family names.
        /// </summary>
        /// <returns>Installed font family names.</returns>
        public static FontFamily[] GetFontFamilies()
        {
            // The list is cached after the first call, so fonts installed later are not picked up.
            if (fontFamilies != null)
                return fontFamilies;
            List<FontFamily> list = new List<FontFamily>();
            FontFamily[] arr = FontFamily.Families;
            for (int i = 0; i < arr.Length; i++)
            {
                FontFamily family = arr[i];
                // Families without a regular style are left out, so every returned family supports
                // FontStyle.Regular.
                if (family.IsStyleAvailable(FontStyle.Regular))
                    list.Add(family);
            }
            fontFamilies = list.ToArray();
            return fontFamilies;
        }

        /// <summary>
        /// Load font family names.
        /// </summary>
        public static void LoadFont()
        {
            // Enumerates the installed fonts. The array is not stored and fontFamilies is not
            // filled, so GetFontFamilies still enumerates on its first call.
            FontFamily[] arr = FontFamily.Families;
        }

        /// <summary>
        /// Load font family names in the background.
        /// </summary>
        public static void BackgroundLoadFont()
        {
            Action action = LoadFont;
            // The task is neither kept nor awaited, so this returns at once and callers cannot
            // tell when loading ends.
            Task.Factory.StartNew(action);
        }

        /// <summary>
        /// Gets the font-family name to be specified from the specified font family.
        /// </summary>
        /// <param name="familyName">font-family name.</param>
        /// <returns>The font-family name to be specified.</returns>
        public static string GetFontFamilyName(string familyName)
        {
            // mode records the best fallback seen, 2 for fontName and 1 for fontNameP. fontName
            // wins whatever the order of the two in the list.
            int mode = 0;
            string fontNameP = "ＭＳ Ｐゴシック";
            string fontName = "HGPｺﾞｼｯｸM";
            FontFamily[] arr = GetFontFamilies();
            for (int i = 0; i < arr.Length; i++)
            {
                FontFamily family = arr[i];
                // An exact match returns at once, ahead of any fallback. The comparison is ordinal
                // and case-sensitive.
                if (family.Name == familyName) return familyName;
                if (mode < 2 && family.Name == fontName)
                    mode = 2;
                else if (mode < 1 && family.Name == fontNameP)
                    mode = 1;
            }
            if (mode == 2) return fontName;
            if (mode == 1) return fontNameP;
            // With neither fallback installed, the first family with a regular style is used. An
            // empty list yields an empty string.
            if (arr.Length > 0)
                return arr[0].Name;
            return "";
        }

        /// <summary>
        /// Draws a text box control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="bounds">Bounding Rectangle of the control.</param>
        /// <param name="state">TextBoxState of the control.</param>
        public static void DrawTextBox(Graphics graphics, Rectangle bounds, TextBoxState state)
        {
            // IsSupported is false when visual styles are off. The classic path draws only a
            // sunken 3D border and ignores state.
            if (TextBoxRenderer.IsSupported)
            {
                System.Windows.Forms.VisualStyles.TextBoxState textBoxState;
                switch (state)
                {
                    case TextBoxState.Normal:
                        textBoxState = System.Windows.Forms.VisualStyles.TextBoxState.Normal;
                        break;
                    case TextBoxState.Hot:
                        textBoxState = System.Windows.Forms.VisualStyles.TextBoxState.Hot;
                        break;
                    case TextBoxState.Selected:
                        textBoxState = System.Windows.Forms.VisualStyles.TextBoxState.Selected;
                        break;
                    case TextBoxState.Disabled:
                        textBoxState = System.Windows.Forms.VisualStyles.TextBoxState.Disabled;
                        break;
                    case TextBoxState.Readonly:
                        textBoxState = System.Windows.Forms.VisualStyles.TextBoxState.Readonly;
                        break;
                    // Values outside the enum draw as Normal.
                    default:
                        textBoxState = System.Windows.Forms.VisualStyles.TextBoxState.Normal;
                        break;
                }
                TextBoxRenderer.DrawTextBox(graphics, bounds, textBoxState);
            }
            else
            {
                System.Windows.Forms.ControlPaint.DrawBorder3D(graphics, bounds, Border3DStyle.Sunken);
            }
        }

        /// <summary>
        /// Draws a combo box button control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="bounds">Bounding Rectangle of the button.</param>
        /// <param name="buttonState">ButtonState of the button.</param>
        public static void DrawComboBoxButton(Graphics graphics, Rectangle bounds, ButtonState buttonState)
        {
            if (ComboBoxRenderer.IsSupported)
            {
                System.Windows.Forms.VisualStyles.ComboBoxState comboBoxState;
                // This ButtonState is the project's own enum, not the Windows Forms one; each
                // state draws as the theme state of the same name.
                switch (buttonState)
                {
                    case ButtonState.Normal:
                        comboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
                        break;
                    case ButtonState.Hot:
                        comboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Hot;
                        break;
                    case ButtonState.Pressed:
                        comboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Pressed;
                        break;
                    case ButtonState.Disabled:
                        comboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Disabled;
                        break;
                    default:
                        comboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
                        break;
                }
                ComboBoxRenderer.DrawDropDownButton(graphics, bounds, comboBoxState);
            }
            else
            {
                System.Windows.Forms.ButtonState button_state;
                switch (buttonState)
                {
                    // Classic drawing has no hot look, so None and Normal render the same.
                    case ButtonState.Normal:
                        button_state = System.Windows.Forms.ButtonState.Normal;
                        break;
                    case ButtonState.Hot:
                        button_state = System.Windows.Forms.ButtonState.Normal;
                        break;
                    case ButtonState.Pressed:
                        // A pressed button draws flat and pushed.
                        button_state = System.Windows.Forms.ButtonState.Flat
                            | System.Windows.Forms.ButtonState.Pushed;
                        break;
                    case ButtonState.Disabled:
                        // Inactive gives the classic disabled look.
                        button_state = System.Windows.Forms.ButtonState.Inactive;
                        break;
                    default:
                        button_state = System.Windows.Forms.ButtonState.Normal;
                        break;
                }
                System.Windows.Forms.ControlPaint.DrawComboButton(graphics, bounds, button_state);
            }
        }

        /// <summary>
        /// Draws a updown-box pushbutton control in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="bounds">Bounding Rectangle of the updown-box.</param>
        /// <param name="buttonState">ButtonState of the button.</param>
        /// <param name="up">Display the upper button.</param>
        public static void DrawUpDownBoxButton(Graphics graphics, Rectangle bounds,
            ButtonState buttonState, bool up)
        {
            System.Windows.Forms.VisualStyles.PushButtonState pushButtonState;
            // Same mapping as DrawComboBoxButton.
            switch (buttonState)
            {
                case ButtonState.Normal:
                    pushButtonState = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
                    break;
                case ButtonState.Hot:
                    pushButtonState = System.Windows.Forms.VisualStyles.PushButtonState.Hot;
                    break;
                case ButtonState.Pressed:
                    pushButtonState = System.Windows.Forms.VisualStyles.PushButtonState.Pressed;
                    break;
                case ButtonState.Disabled:
                    pushButtonState = System.Windows.Forms.VisualStyles.PushButtonState.Disabled;
                    break;
                default:
                    pushButtonState = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
                    break;
            }
            System.Windows.Forms.VisualStyles.PushButtonState pushButtonStateOther = pushButtonState;
            // On Windows 10 and later the active half is drawn Hot when pressed, rather than
            // Pressed.
            if (MachineSpec.IsWindows10Later)
            {
                if (pushButtonState == System.Windows.Forms.VisualStyles.PushButtonState.Pressed)
                    pushButtonStateOther = System.Windows.Forms.VisualStyles.PushButtonState.Hot;
            }
            Color color;
            if (buttonState == ButtonState.Disabled)
                color = SystemColors.GrayText;
            else
                color = SystemColors.ControlText;
            Rectangle rectangle1 = bounds;
            Rectangle rectangle2 = bounds;
            // With an odd height the lower half gets the extra pixel, so height 21 splits into 10
            // and 11.
            rectangle1.Height = rectangle1.Height / 2;
            rectangle2.Y = rectangle2.Y + rectangle1.Height;
            rectangle2.Height = rectangle2.Height - rectangle1.Height;
            // Both halves grow by one pixel on every side, and the upper half grows one more in
            // height, so the button borders overlap. The lower half is always painted second and
            // covers the overlap. Bounds (0, 0, 17, 20) become (-1, -1, 19, 13) and (-1, 9, 19,
            // 12).
            rectangle1.Inflate(1, 1);
            rectangle2.Inflate(1, 1);
            rectangle1.Height = rectangle1.Height + 1;
            // Only the half chosen by up shows buttonState; the other half is always drawn Normal.
            if (up)
            {
                ButtonRenderer.DrawButton(graphics, rectangle1, pushButtonStateOther);
                ButtonRenderer.DrawButton(graphics, rectangle2, System.Windows.Forms.VisualStyles.PushButtonState.Normal);
            }
            else
            {
                ButtonRenderer.DrawButton(graphics, rectangle1, System.Windows.Forms.VisualStyles.PushButtonState.Normal);
                ButtonRenderer.DrawButton(graphics, rectangle2, pushButtonStateOther);
            }
            // d is both the triangle height and its half base width. Bounds width 17 with
            // ToDevice(3) at 3 gives 5.
            int d = bounds.Width / 2 - DpiHelper.ToDevice(3);
            // up
            int e = (rectangle1.Width - 1) / 2;
            // c and b are the left and right x of the tip. They coincide for an odd inflated width
            // (19 gives 8 and 8) and differ by one for an even width, giving a two-pixel flat tip.
            int c = rectangle1.X + e;
            e = rectangle1.Width / 2;
            int b = rectangle1.X + e;
            // Centres the upper triangle in the upper half. With the example above, the tip is at
            // y 3 and the base at y 8.
            e = (rectangle1.Height - d) / 2;
            int a = rectangle1.Top + e;
            Point[] points = new Point[4];
            // Both triangles are drawn every time, after the buttons, so they sit on top.
            points[0] = new Point(c, a);
            int _c = c - d;
            points[1] = new Point(_c, a + d);
            points[2] = new Point(b + d, a + d);
            points[3] = new Point(b, a);
            FillPolygon(graphics, points, color);
            // down
            e = -1 - (rectangle1.Height - d) / 2;
            a = rectangle2.Bottom + e;
            points[0] = new Point(c, a);
            int _a = a - d;
            points[1] = new Point(_c, _a);
            points[2] = new Point(b + d, _a);
            points[3] = new Point(b, a);
            FillPolygon(graphics, points, color);
        }

        /// <summary>
        /// Draws combobox in the specified bounding Rectangle.
        /// </summary>
        /// <param name="graphics">Drawing surface to draw on.</param>
        /// <param name="imageKey">Image key.</param>
        /// <param name="text">Display text.</param>
        /// <param name="font">Display font.</param>
        /// <param name="bounds">Bounding Rectangle.</param>
        /// <param name="enabled">true to enable drawing; otherwise, false.</param>
        /// <param name="focused">true to focus drawing; otherwise, false.</param>
        /// <param name="buttonState">ButtonState of the button.</param>
        public static void DrawComboBox(Graphics graphics, string imageKey, string text, Font font,
            Rectangle bounds, bool enabled, bool focused, ButtonState buttonState)
        {
            // The frame and button are drawn first so the item and focus rectangle land on top.
            DrawComboBox(graphics, bounds, buttonState);
            Rectangle rect = GetComboBoxItemBounds(bounds);
            Color foreColor = SystemColors.WindowText;
            Color backColor = SystemColors.Window;
            // Disabled wins over focused: a disabled, focused box gets gray text on the control
            // color, though the focus rectangle below still follows focused.
            if (!enabled)
            {
                foreColor = SystemColors.GrayText;
                backColor = SystemColors.Control;
            }
            else if (focused)
            {
                foreColor = SystemColors.HighlightText;
                backColor = SystemColors.Highlight;
            }
            // Only null selects the text-only path; any other key goes to DrawImageItem.
            if (imageKey == null)
            {
                DrawTextItem(graphics, text, font, rect, foreColor, backColor, false);
            }
            else
            {
                DrawImageItem(graphics, imageKey, text, font, rect, foreColor, backColor);
            }
            // The focus rectangle is drawn last, using the same colors as the item, so it stays
            // visible on the highlight.
            if (focused)
                System.Windows.Forms.ControlPaint.DrawFocusRectangle(graphics, rect, foreColor, backColor);
        }
    }
}
