/*
 * Paints and measures single-line list items for owner-drawn controls: plain text rows, color rows
 * with a small framed swatch, layout rows with an icon, and rows for packed CG or RGB color
 * values. Most public overloads work out a label and a Color, fill the whole bounds with the back
 * color, then hand off to the seven-argument DrawColorItem, which places the swatch in a fixed
 * 20-device-unit gutter and draws the text after it. The Measure methods build the same label text
 * with the same precedence rules and add that gutter width, so measured and painted widths match.
 * Pixel sizes pass through Application.DpiHelper.ToDevice, so all spacing scales with DPI.
 */
using System;
using System.Drawing;
using ValleLia.Tools;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Forms
{
    public partial class ControlPaint
    {
        #region DrawRectangle

        /// <summary>
        /// Brush is disposed right after the fill; bounds is filled exactly as given.
        /// </summary>
        public static void FillRectangle(Graphics graphics, Rectangle bounds, Color color)
        {
            using (SolidBrush brush = new SolidBrush(color))
                graphics.FillRectangle(brush, bounds);
        }

        /// <summary>
        /// Fills the interior and then outlines it with a pen of the same color, so the shape
        /// covers its outline pixels as well as the interior. An empty or null point array goes
        /// straight to GDI+ unchecked.
        /// </summary>
        public static void FillPolygon(Graphics graphics, Point[] range, Color color)
        {
            using (SolidBrush brush = new SolidBrush(color))
                graphics.FillPolygon(brush, range);
            using (Pen pen = new Pen(color))
                graphics.DrawPolygon(pen, range);
        }

        public static void DrawRectangle(Graphics graphics, Rectangle bounds, Color color)
        {
            using (Pen pen = new Pen(color))
                graphics.DrawRectangle(pen, bounds);
        }

        /// <summary>
        /// Draws a frame of the given pen width that stays inside bounds. GDI+ centers the pen on
        /// the rectangle edge and a DrawRectangle outline spans Width+1 pixels, so the rectangle is
        /// inset by half the width and shrunk by the full width. Example: width 3 on (0,0,20,10)
        /// draws (1,1,17,7). With width 1 the half is 0 and only the size shrinks by 1, which keeps
        /// the right and bottom edges inside bounds.
        /// </summary>
        public static void DrawRectangleInner(Graphics graphics, Rectangle bounds,
            Color color, int width)
        {
            using (Pen pen = new Pen(color, width))
            {
                int half = width / 2;
                bounds.X += half;
                bounds.Y += half;
                bounds.Width -= width;
                bounds.Height -= width;
                graphics.DrawRectangle(pen, bounds);
            }
        }

        /// <summary>
        /// One-pixel pen; the inset in the main overload then only trims Width and Height by 1.
        /// </summary>
        public static void DrawRectangleInner(Graphics graphics, Rectangle bounds, Color color)
        {
            DrawRectangleInner(graphics, bounds, color, 1);
        }

        /// <summary>
        /// Strokes four quarter arcs of diameter 2*radius in the corners, then four straight edges
        /// joining them. Example: bounds (0,0,100,50), radius 5 gives d=10, arcs at x 0 and 90, y 0
        /// and 40, and the left edge runs from y=5 to y=0+50+1-5=46. A radius of 0 gives zero-size
        /// arcs and edges the full length of bounds.
        /// </summary>
        public static void DrawRoundedRectangle(Graphics graphics, Rectangle bounds, int radius,
            Color color, int width)
        {
            using (Pen pen = new Pen(color, width))
            {
                int d = radius * 2;

                // Top-left corner: sweep from 180° to 270°.
                graphics.DrawArc(pen, bounds.Left, bounds.Top, d, d, 180, 90);

                int x = bounds.Right - d;

                // Top-right corner: sweep from 270° to 360°.
                graphics.DrawArc(pen, x, bounds.Top, d, d, 270, 90);

                int y = bounds.Bottom - d;

                // Bottom-left corner: sweep from 90° to 180°.
                graphics.DrawArc(pen, bounds.Left, y, d, d, 90, 90);

                int b = bounds.Bottom - d;

                // Bottom-right corner: sweep from 0° to 90°.
                graphics.DrawArc(pen, bounds.Right - d, b, d, d, 0, 90);

                // Offset 1 - radius ends each straight edge radius-1 pixels before the far corner.
                int n = 1 - radius;
                int bottom = bounds.Bottom + n;
                int top = bounds.Top + radius;

                graphics.DrawLine(pen, bounds.Left, top, bounds.Left, bottom);

                int m = bounds.Bottom + n;
                int l = bounds.Top + radius;

                graphics.DrawLine(pen, bounds.Right, l, bounds.Right, m);

                int m2 = bounds.Right + n;
                int left = bounds.Left + radius;

                graphics.DrawLine(pen, left, bounds.Top, m2, bounds.Top);

                int right2 = bounds.Right + n;
                int left2 = bounds.Left + radius;

                graphics.DrawLine(pen, left2, bounds.Bottom, right2, bounds.Bottom);
            }
        }

        #endregion

        #region DrawTextItem

        /// <summary>
        /// Fills bounds with backColor, then draws one line of text vertically centered. The flag
        /// set truncates with an ellipsis, shows '&amp;' literally, and keeps the Graphics clip and
        /// translate transform so the text lands inside a translated or clipped item. Any alignment
        /// other than Right or Center leaves the flags without a horizontal flag, which draws
        /// left-aligned.
        /// </summary>
        public static void DrawTextItem(Graphics graphics, string text, Font font,
            Rectangle bounds, Color foreColor, Color backColor, HorizontalAlignment align)
        {
            using (SolidBrush backBrush = new SolidBrush(backColor))
                graphics.FillRectangle(backBrush, bounds);

            TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix |
                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter |
                TextFormatFlags.PreserveGraphicsClipping |
                TextFormatFlags.PreserveGraphicsTranslateTransform;
            // Right and Center add only TextFormatFlags.Right or HorizontalCenter to the same base
            // flags.
            if (align == HorizontalAlignment.Right)
                flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix |
                    TextFormatFlags.Right | TextFormatFlags.SingleLine |
                    TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping |
                    TextFormatFlags.PreserveGraphicsTranslateTransform;
            else if (align == HorizontalAlignment.Center)
                flags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter |
                    TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine |
                    TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping |
                    TextFormatFlags.PreserveGraphicsTranslateTransform;
            TextRenderer.DrawText(graphics, text, font, bounds, foreColor, flags);
        }

        /// <summary>
        /// Same alignment handling as the filled overload but paints no background, so whatever is
        /// already under bounds shows through.
        /// </summary>
        public static void DrawTextItem(Graphics graphics, string text, Font font,
            Rectangle bounds, Color foreColor, HorizontalAlignment align)
        {
            TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix |
                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter |
                TextFormatFlags.PreserveGraphicsClipping |
                TextFormatFlags.PreserveGraphicsTranslateTransform;

            if (align == HorizontalAlignment.Right)
                flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix |
                    TextFormatFlags.Right | TextFormatFlags.SingleLine |
                    TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping |
                    TextFormatFlags.PreserveGraphicsTranslateTransform;
            else if (align == HorizontalAlignment.Center)
                flags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter |
                    TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine |
                    TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping |
                    TextFormatFlags.PreserveGraphicsTranslateTransform;
            TextRenderer.DrawText(graphics, text, font, bounds, foreColor, flags);
        }

        /// <summary>
        /// Maps the bool to Right or Left and uses the filled, alignment-based overload.
        /// </summary>
        public static void DrawTextItem(Graphics graphics, string text, Font font,
            Rectangle bounds, Color foreColor, Color backColor, [MarshalAs(UnmanagedType.U1)]
            bool right)
        {
            DrawTextItem(graphics, text, font, bounds, foreColor, backColor,
                (right) ? HorizontalAlignment.Right : HorizontalAlignment.Left);
        }

        /// <summary>
        /// Unfilled bool variant: true right-aligns, false uses the default left alignment.
        /// </summary>
        public static void DrawTextItem(Graphics graphics, string text, Font font,
            Rectangle bounds, Color foreColor, [MarshalAs(UnmanagedType.U1)] bool right)
        {
            TextFormatFlags flags = (right) ? TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix |
                TextFormatFlags.Right | TextFormatFlags.SingleLine |
                TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping |
                TextFormatFlags.PreserveGraphicsTranslateTransform :
                TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine |
                TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping |
                TextFormatFlags.PreserveGraphicsTranslateTransform;
            TextRenderer.DrawText(graphics, text, font, bounds, foreColor, flags);
        }

        /// <summary>
        /// Filled, left-aligned shortcut.
        /// </summary>
        public static void DrawTextItem(Graphics graphics, string text, Font font,
            Rectangle bounds, Color foreColor, Color backColor)
        {
            DrawTextItem(graphics, text, font, bounds, foreColor, backColor, false);
        }

        /// <summary>
        /// Unfilled, left-aligned, with the same flags as the other DrawTextItem overloads.
        /// </summary>
        public static void DrawTextItem(Graphics graphics, string text, Font font,
            Rectangle bounds, Color foreColor)
        {
            TextRenderer.DrawText(graphics, text, font, bounds, foreColor,
                TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine |
                TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping |
                TextFormatFlags.PreserveGraphicsTranslateTransform);
        }

        /// <summary>
        /// An Int32.MaxValue proposed size keeps the single line from being constrained, so the
        /// result is the full unwrapped text size. No Graphics is involved, so the Preserve* flags
        /// used when drawing are not passed here.
        /// </summary>
        public static Size MeasureTextItem(string text, Font font)
        {
            Size proposedSize = new Size(Int32.MaxValue, Int32.MaxValue);
            return TextRenderer.MeasureText(text, font, proposedSize,
                TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine |
                TextFormatFlags.VerticalCenter);
        }

        #endregion

        #region DrawColorItem

        /// <summary>
        /// Chooses label and swatch color in fixed precedence: a valid colorNo from the table, then
        /// colorNo 999 with SystemColors.Paper, then a valid layerColorNo shown as the by-layer
        /// label plus that color's name in parentheses, then layerColorNo 999, and otherwise the
        /// by-layer label alone with no swatch. A null or empty byLayerText falls back to the
        /// built-in label. A non-empty subMsg is appended after two full-width spaces.
        /// </summary>
        public static void DrawColorItem(Graphics graphics, Colors colors, int colorNo,
            int layerColorNo, Font font, Rectangle bounds, Color foreColor, Color backColor,
            string byLayerText, string subMsg)
        {
            if (string.IsNullOrEmpty(byLayerText))
                byLayerText = "レイヤー色";
            string text;
            Color color = default(Color);
            bool hideColor = false;

            // colorNo wins over layerColorNo whenever both are valid.
            if (colors.IsEnableIndex(colorNo))
            {
                text = colors[colorNo].Name;
                color = colors[colorNo].Color;
            }
            else if (colorNo == 999)
            {
                text = "用紙色";
                color = Application.SystemColors.Paper;
            }
            else if (colors.IsEnableIndex(layerColorNo))
            {
                text = byLayerText + " （" + colors[layerColorNo].Name + "）";
                color = colors[layerColorNo].Color;
            }
            else if (layerColorNo == 999)
            {
                text = byLayerText + " （" + "用紙色" + "）";
                color = Application.SystemColors.Paper;
            }
            else
            {
                text = byLayerText;
                // White is only a placeholder; with Hide the swatch is not drawn.
                hideColor = true;
                color = Color.White;
            }

            if (!string.IsNullOrEmpty(subMsg))
                text += "　　" + subMsg;

            DrawColorType drawColorType = (hideColor) ? DrawColorType.Hide : DrawColorType.Normal;

            using (SolidBrush backBrush = new SolidBrush(backColor))
                graphics.FillRectangle(backBrush, bounds);

            // Background is already filled above, so the overload without backColor is used.
            DrawColorItem(graphics, drawColorType, color, text, font, bounds, foreColor);
        }

        /// <summary>
        /// Same precedence as the subMsg overload, but byLayerText is used as given, with no
        /// fallback for null or empty and no extra message.
        /// </summary>
        public static void DrawColorItem(Graphics graphics, Colors colors, int colorNo,
    int layerColorNo, Font font, Rectangle bounds, Color foreColor, Color backColor,
    string byLayerText)
        {
            Color color = default(Color);
            string text;
            DrawColorType drawColorType = DrawColorType.Normal;

            if (colors.IsEnableIndex(colorNo))
            {
                text = colors[colorNo].Name;
                color = colors[colorNo].Color;
            }
            else if (colorNo == 999)
            {
                text = "用紙色";
                color = Application.SystemColors.Paper;
            }
            else if (colors.IsEnableIndex(layerColorNo))
            {
                text = byLayerText + " （" + colors[layerColorNo].Name + "）";
                color = colors[layerColorNo].Color;
            }
            else if (layerColorNo == 999)
            {
                text = byLayerText + " （" + "用紙色" + "）";
                color = Application.SystemColors.Paper;
            }
            else
            {
                text = byLayerText;
                color = Color.White;
                drawColorType = DrawColorType.Hide;
            }
            using (SolidBrush backBrush = new SolidBrush(backColor))
                graphics.FillRectangle(backBrush, bounds);
            DrawColorItem(graphics, drawColorType, color, text, font, bounds, foreColor);
        }

        /// <summary>
        /// Uses the built-in by-layer label.
        /// </summary>
        public static void DrawColorItem(Graphics graphics, Colors colors, int colorNo,
            int layerColorNo, Font font, Rectangle bounds, Color foreColor, Color backColor)
        {
            DrawColorItem(graphics, colors, colorNo, layerColorNo, font, bounds, foreColor,
                backColor, "レイヤー色");
        }

        /// <summary>
        /// Caller supplies color and text directly; hideColor true suppresses the swatch but keeps
        /// the gutter.
        /// </summary>
        public static void DrawColorItem(Graphics graphics, Color color, string text,
            [MarshalAs(UnmanagedType.U1)] bool hideColor, Font font, Rectangle bounds,
            Color foreColor, Color backColor)
        {
            DrawColorType drawColorType = (!hideColor) ? DrawColorType.Normal : DrawColorType.Hide;

            using (SolidBrush backBrush = new SolidBrush(backColor))
                graphics.FillRectangle(backBrush, bounds);

            DrawColorItem(graphics, drawColorType, color, text, font, bounds, foreColor);
        }

        /// <summary>
        /// Fills the background and delegates.
        /// </summary>
        public static void DrawColorItem(Graphics graphics, DrawColorType drawColorType, Color color,
            string text, Font font, Rectangle bounds, Color foreColor, Color backColor)
        {
            using (SolidBrush backBrush = new SolidBrush(backColor))
                graphics.FillRectangle(backBrush, bounds);

            DrawColorItem(graphics, drawColorType, color, text, font, bounds, foreColor);
        }

        /// <summary>
        /// Lays out a 20-device-unit gutter at the left of bounds. Normal and None draw a swatch
        /// inset 2 units horizontally with its height one font line minus 2 units. None also
        /// strikes it with a red diagonal. Hide leaves the gutter empty. Text always starts after
        /// the gutter, so hidden and shown items align.
        /// </summary>
        public static void DrawColorItem(Graphics graphics, DrawColorType drawColorType, Color color,
            string text, Font font, Rectangle bounds, Color foreColor)
        {
            int d20 = Application.DpiHelper.ToDevice(20);
            if (drawColorType == DrawColorType.Normal || drawColorType == DrawColorType.None)
            {
                int d2 = Application.DpiHelper.ToDevice(2);
                int d1 = Application.DpiHelper.ToDevice(1);
                Rectangle rect = bounds;
                rect.X += d2;
                rect.Width = d20 - d2 * 2;
                rect.Height = font.Height - d1 * 2;
                // Vertically centers the swatch, rounding the odd pixel upward. Example at 96 DPI:
                // bounds.Height 20, font.Height 15, so rect.Height 13 and ys (20+1-13)/2 = 4,
                // leaving 4 pixels above and 3 below.
                int ys = (bounds.Height + (1 - rect.Height)) / 2;
                rect.Y += ys;

                // The swatch is filled before its frame so the frame stays on top; a transparent
                // color leaves only the frame visible.
                using (SolidBrush backBrush = new SolidBrush(color))
                    graphics.FillRectangle(backBrush, rect);

                if (drawColorType == DrawColorType.None)
                {
                    // Diagonal from the lower-left to the upper-right corner, kept one d1 inside
                    // the swatch.
                    using (Pen pen = new Pen(Color.Red, d1))
                        graphics.DrawLine(pen, rect.X + d1, rect.Bottom - d1 - 1,
                            rect.Right - d1 - 1, rect.Y + d1);
                }

                // The frame uses the text color and is inset by DrawRectangleInner, so it never
                // exceeds rect.
                DrawRectangleInner(graphics, rect, foreColor, d1);
            }

            Rectangle textRect = bounds;
            textRect.X += d20;
            textRect.Width -= d20;
            // Bounds narrower than the gutter leave no room for text, so drawing is skipped rather
            // than passing a zero or negative width.
            if (0 < textRect.Width)
            {
                TextRenderer.DrawText(graphics, text, font, textRect, foreColor,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix |
                    TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter |
                    TextFormatFlags.PreserveGraphicsClipping |
                    TextFormatFlags.PreserveGraphicsTranslateTransform);
            }
        }

        /// <summary>
        /// Rebuilds the label with the same precedence as DrawColorItem so the measured width
        /// matches what is painted. Any subMsg text is not included.
        /// </summary>
        public static Size MeasureColorItem(Colors colors, int colorNo, int layerColorNo,
            Font font, string byLayerText)
        {
            string text;

            if (colors.IsEnableIndex(colorNo))
                text = colors[colorNo].Name;
            else if (colorNo == 999)
                text = "用紙色";
            else if (colors.IsEnableIndex(layerColorNo))
                text = byLayerText + " （" + colors[layerColorNo].Name + "）";
            else if (layerColorNo == 999)
                text = byLayerText + " （" + "用紙色" + "）";
            else
                text = byLayerText;
            // Adds the gutter width on top of the text size.
            return MeasureColorItem(text, font);
        }

        /// <summary>
        /// Uses the built-in by-layer label.
        /// </summary>
        public static Size MeasureColorItem(Colors colors, int colorNo, int layerColorNo,
            Font font)
        {
            return MeasureColorItem(colors, colorNo, layerColorNo, font, "レイヤー色");
        }

        /// <summary>
        /// Text size from the same flags as MeasureTextItem, widened by the 20-unit swatch gutter.
        /// Example at 96 DPI: text 80 wide gives 100.
        /// </summary>
        public static Size MeasureColorItem(string text, Font font)
        {
            int d20 = Application.DpiHelper.ToDevice(20);
            Size proposedSize = new Size(Int32.MaxValue, Int32.MaxValue);
            Size size = TextRenderer.MeasureText(text, font, proposedSize,
                TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine |
                TextFormatFlags.VerticalCenter);
            size.Width += d20;
            return size;
        }

        #endregion

        #region DrawLayoutItem

        /// <summary>
        /// The icon is looked up by the packed color only when Application.SmallImages exists;
        /// otherwise a null image goes to DrawImageItem.
        /// </summary>
        public static void DrawLayoutItem(Graphics graphics, uint rgbColor, string text, Font font,
            Rectangle bounds, Color foreColor, Color backColor)
        {
            Image image = null;
            if (Application.SmallImages != null)
                image = Application.SmallImages.LayoutIcon(rgbColor);

            using (SolidBrush backBrush = new SolidBrush(backColor))
                graphics.FillRectangle(backBrush, bounds);

            DrawImageItem(graphics, image, text, font, bounds, foreColor);
        }

        /// <summary>
        /// Adds the same 20-unit gutter as MeasureColorItem, leaving room for the icon.
        /// </summary>
        public static Size MeasureLayoutItem(string text, Font font)
        {
            Size proposedSize = new Size(Int32.MaxValue, Int32.MaxValue);
            Size size = TextRenderer.MeasureText(text, font, proposedSize,
                TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine |
                TextFormatFlags.VerticalCenter);
            size.Width += Application.DpiHelper.ToDevice(20);
            return size;
        }

        #endregion

        #region CGColor...

        /// <summary>
        /// Returns the name registered for this packed value in Application.RGBColorNames.
        /// </summary>
        public static string CGColorToString(uint cgColor)
        {
            return Application.RGBColorNames[cgColor];
        }

        /// <summary>
        /// The label is chosen by byLayerColor, and a non-zero layerCGColor appends its sub name.
        /// The swatch is always drawn, so a value of 0 yields Color.FromArgb(0), which is fully
        /// transparent and leaves only the frame.
        /// </summary>
        public static void DrawCGColorItem(Graphics graphics,
            [MarshalAs(UnmanagedType.U1)] bool byLayerColor, uint layerCGColor, Font font,
            Rectangle bounds, Color foreColor, Color backColor)
        {
            string text;
            if (byLayerColor)
                text = "レイヤー色";
            else
                text = "レイヤーＣＧ色";
            if (layerCGColor != 0)
                text += Application.RGBColorNames.get_SubName(layerCGColor);
            // The uint is reinterpreted as a 32-bit ARGB value, so its high byte becomes alpha;
            // values above Int32.MaxValue wrap to negative ints in an unchecked context without
            // changing bits.
            Color color = Color.FromArgb((int)layerCGColor);

            using (SolidBrush backBrush = new SolidBrush(backColor))
                graphics.FillRectangle(backBrush, bounds);

            DrawColorItem(graphics, DrawColorType.Normal, color, text, font, bounds, foreColor);
        }

        /// <summary>
        /// A non-zero value shows its registered name and color. Zero shows the fixed CG by-layer
        /// label with a transparent swatch, so only the frame appears.
        /// </summary>
        public static void DrawCGColorItem(Graphics graphics, uint cgColor, Font font,
            Rectangle bounds, Color foreColor, Color backColor)
        {
            if (cgColor != 0)
            {
                string text = Application.RGBColorNames[cgColor];
                Color color = Color.FromArgb((int)cgColor);

                using (SolidBrush backBrush = new SolidBrush(backColor))
                    graphics.FillRectangle(backBrush, bounds);

                DrawColorItem(graphics, DrawColorType.Normal, color, text, font, bounds, foreColor);
            }
            else
            {
                string text = "レイヤーＣＧ色";
                Color color = Color.FromArgb(0);

                using (SolidBrush backBrush = new SolidBrush(backColor))
                    graphics.FillRectangle(backBrush, bounds);

                DrawColorItem(graphics, DrawColorType.Normal, color, text, font, bounds, foreColor);
            }
        }

        /// <summary>
        /// Caller-provided label; the swatch is always drawn, even for 0.
        /// </summary>
        public static void DrawCGColorItem(Graphics graphics, uint cgColor, string text, Font font,
            Rectangle bounds, Color foreColor, Color backColor)
        {
            Color color = Color.FromArgb((int)cgColor);

            using (SolidBrush backBrush = new SolidBrush(backColor))
                graphics.FillRectangle(backBrush, bounds);

            DrawColorItem(graphics, DrawColorType.Normal, color, text, font, bounds, foreColor);
        }

        /// <summary>
        /// Builds the same label as the by-layer DrawCGColorItem overload and measures it with the
        /// gutter.
        /// </summary>
        public static Size MeasureCGColorItem([MarshalAs(UnmanagedType.U1)] bool byLayerColor,
            uint layerCGColor, Font font)
        {
            string text;
            if (byLayerColor)
                text = "レイヤー色";
            else
                text = "レイヤーＣＧ色";
            if (layerCGColor != 0)
                text += Application.RGBColorNames.get_SubName(layerCGColor);
            return MeasureColorItem(text, font);
        }

        /// <summary>
        /// Same choice as the value-based DrawCGColorItem: registered name for non-zero values, the
        /// fixed label for 0.
        /// </summary>
        public static Size MeasureCGColorItem(uint cgColor, Font font)
        {
            string text;
            if (cgColor != 0)
                text = Application.RGBColorNames[cgColor];
            else
                text = "レイヤーＣＧ色";
            return MeasureColorItem(text, font);
        }

        public static Size MeasureCGColorItem(string text, Font font)
        {
            return MeasureColorItem(text, font);
        }

        /// <summary>
        /// Returns the widest measured item among cgColors and, if byLayer is set, the by-layer
        /// entry. A null or empty array with byLayer false returns 0. The result includes the
        /// 20-unit gutter, so it can size a drop-down directly.
        /// </summary>
        public static int MeasureCGColorItemMaxWidth(uint[] cgColors,
            [MarshalAs(UnmanagedType.U1)] bool byLayer, [MarshalAs(UnmanagedType.U1)] bool byLayerColor,
            uint layerCGColor, Font font)
        {
            int width = 0;
            if (cgColors != null)
            {
                int index = 0;
                // Guards the do-while, which would otherwise read index 0 of an empty array.
                if (0 < cgColors.Length)
                {
                    do
                    {
                        var size = MeasureCGColorItem(cgColors[index], font);
                        if (width < size.Width)
                            width = size.Width;
                        index++;
                    }
                    while (index < cgColors.Length);
                }
            }

            // The by-layer entry is measured with the same label rules used when drawing it.
            if (byLayer)
            {
                var size = MeasureCGColorItem(byLayerColor, layerCGColor, font);
                if (width < size.Width)
                    width = size.Width;
            }
            return width;
        }

        #endregion

        #region RGBColor...

        /// <summary>
        /// Same lookup as CGColorToString; both index Application.RGBColorNames by the packed
        /// value.
        /// </summary>
        public static string RGBColorToString(uint rgbColor)
        {
            return Application.RGBColorNames[rgbColor];
        }

        /// <summary>
        /// Unlike the CG overloads, an rgbColor of 0 hides the swatch while still showing the
        /// registered name after the empty gutter.
        /// </summary>
        public static void DrawRGBColorItem(Graphics graphics, uint rgbColor, Font font,
            Rectangle bounds, Color foreColor, Color backColor)
        {
            string text = Application.RGBColorNames[rgbColor];
            Color color = Color.FromArgb((int)rgbColor);
            DrawColorType drawColorType = (rgbColor == 0) ? DrawColorType.Hide : DrawColorType.Normal;

            using (SolidBrush backBrush = new SolidBrush(backColor))
                graphics.FillRectangle(backBrush, bounds);

            DrawColorItem(graphics, drawColorType , color, text, font, bounds, foreColor);
        }

        /// <summary>
        /// Caller-provided label; 0 again hides the swatch.
        /// </summary>
        public static void DrawRGBColorItem(Graphics graphics, uint rgbColor, string text, Font font,
            Rectangle bounds, Color foreColor, Color backColor)
        {
            Color color = Color.FromArgb((int)rgbColor);
            DrawColorType drawColorType = (rgbColor == 0) ? DrawColorType.Hide : DrawColorType.Normal;

            using (SolidBrush backBrush = new SolidBrush(backColor))
                graphics.FillRectangle(backBrush, bounds);

            DrawColorItem(graphics, drawColorType, color, text, font, bounds, foreColor);
        }

        /// <summary>
        /// Always hides the swatch; the white color is never painted.
        /// </summary>
        public static void DrawRGBNonColorItem(Graphics graphics, string text, Font font,
            Rectangle bounds, Color foreColor, Color backColor)
        {
            Color color = Color.White;

            using (SolidBrush backBrush = new SolidBrush(backColor))
                graphics.FillRectangle(backBrush, bounds);

            DrawColorItem(graphics, DrawColorType.Hide, color, text, font, bounds, foreColor);
        }

        /// <summary>
        /// Measures the registered name of the value through the text-based MeasureRGBColorItem
        /// overload.
        /// </summary>
        public static Size MeasureRGBColorItem(uint cgColor, Font font)
        {
            return MeasureRGBColorItem(Application.RGBColorNames[cgColor], font);
        }

        #endregion
    }
}
