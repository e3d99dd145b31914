/*
 * Measures and draws tags: a filled rounded border, a single line of centered text cut with an
 * ellipsis, and an optional square icon on the left. Every method converts small logical-pixel
 * constants with DpiHelper.ToDevice before laying anything out. MeasureTag gives the size a tag
 * needs, and the DrawTag family splits the bounds into an icon square sized from the height and a
 * text box to its right. The icon painters draw a bordered circle, a label shape with a round
 * hole, or an image looked up in Images. Each painter that changes Graphics settings saves and
 * restores the state, so the caller's settings are unchanged afterwards.
 */
namespace ValleLia.Forms.Controls
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;
    using static ValleLia.Application;

    // Helper class for rendering tag-style items with a rounded border, text and an optional icon
    public class TagRender
    {
        /// <summary>
        /// These are base sizes in logical pixels; each method converts them into locals of the
        /// same names, which hide these fields.
        /// </summary>
        static int TAG_BORDER_WIDTH = 1;
        static int TAG_PADDING = 1;
        static int TAG_MARGIN = 1;
        static int ICON_MARGIN = 1;

        /// <summary>
        /// The height is the font height at the device DPI, rounded up, plus border and padding on
        /// both sides; the width adds the measured text and, with an icon, iconSize plus
        /// TAG_PADDING minus two icon margins. Example: if each constant converts to 1, a font
        /// height of 12 and text 40 wide give margin 4, iconWidth 1 - 2 + 12 = 11 and Size(55, 16).
        /// </summary>
        public static Size MeasureTag(string text, Font font, bool drawIcon)
        {
            Size constraint = new Size(int.MaxValue, int.MaxValue);
            // NoPadding measures the text without extra side padding, which matches the NoPadding
            // flag used when drawing.
            Size textSize = TextRenderer.MeasureText(text, font, constraint, TextFormatFlags.NoPadding);
            int iconSize = (int)Math.Ceiling( font.GetHeight(DpiHelper.DeviceDpi) );
            int TAG_BORDER_WIDTH = DpiHelper.ToDevice(TagRender.TAG_BORDER_WIDTH);
            int TAG_PADDING = DpiHelper.ToDevice(TagRender.TAG_PADDING);
            int S = DpiHelper.ToDevice(ICON_MARGIN);
            int margin = (TAG_PADDING + TAG_BORDER_WIDTH) * 2;
            int iconWidth = drawIcon ? TAG_PADDING - S * 2 + iconSize : 0;
            int width = (textSize.Width + iconWidth + margin);
            Size result = new Size(width, margin + iconSize);
            return result;
        }

        /// <summary>
        /// The icon only decides whether icon width is reserved; its kind does not change the size.
        /// </summary>
        public static Size MeasureTag(ITag tag, Font font)
        {
            return MeasureTag(tag.Text, font, tag.Icon != null);
        }

        public static void DrawTag(Graphics graphics, Rectangle bounds,
            string text, Font font,
            Color foreColor,
            Color backColor,
            ITagIcon icon)
        {
            Size constraint = new Size(int.MaxValue, int.MaxValue);
            Size textSize = TextRenderer.MeasureText(text, font, constraint, TextFormatFlags.NoPadding);
            int TAG_BORDER_WIDTH = DpiHelper.ToDevice(TagRender.TAG_BORDER_WIDTH);
            int TAG_PADDING = DpiHelper.ToDevice(TagRender.TAG_PADDING);
            int TAG_MARGIN = DpiHelper.ToDevice(TagRender.TAG_MARGIN);
            int margin = (TAG_PADDING + TAG_BORDER_WIDTH) * 2;
            // size is the side of the icon square: the bounds height minus padding twice and minus
            // the margin. Example: with every constant converting to 1 and a height of 16, margin
            // is 4 and size is 10, the icon sits at (X+3, Y+3), and the text box starts at (X+14,
            // Y+2) with width Width-15 and height 12.
            int size = bounds.Height - TAG_PADDING * 2 - margin;
            var iconYOffset = bounds.Y + TAG_PADDING + TAG_BORDER_WIDTH + TAG_MARGIN;
            Rectangle iconBounds = new Rectangle(
                bounds.X + TAG_PADDING + TAG_BORDER_WIDTH + TAG_MARGIN,
               iconYOffset, size, size);

            var h = bounds.Height - margin;
            var w = bounds.Width - size - margin - TAG_BORDER_WIDTH;

            var textYOffset = bounds.Y + TAG_BORDER_WIDTH + TAG_MARGIN;
            Rectangle textBounds = new Rectangle(bounds.X + TAG_BORDER_WIDTH * 2 + size + TAG_PADDING + TAG_MARGIN, textYOffset, w, h);

            // The border color comes from the current visual style, not from foreColor.
            var borderColor = VisualStyleInformation.TextControlBorder;

            // DrawBorder fills the background, so the text and the icon must be drawn after it.
            DrawBorder(graphics, bounds, borderColor, backColor);
            // The text is one line, centered in textBounds and cut with an ellipsis when it is too
            // wide; NoPrefix shows '&' literally.
            TextRenderer.DrawText(
                graphics, text, font, textBounds, foreColor,
                TextFormatFlags.EndEllipsis |
                TextFormatFlags.HorizontalCenter |
                TextFormatFlags.NoPrefix |
                TextFormatFlags.SingleLine |
                TextFormatFlags.VerticalCenter |
                TextFormatFlags.PreserveGraphicsClipping |
                TextFormatFlags.PreserveGraphicsTranslateTransform |
                TextFormatFlags.NoPadding);
            // With a null icon the square stays empty, but the text keeps its shifted position.
            if (icon != null)
                icon.Draw(graphics, iconBounds);
        }

        /// <summary>
        /// In this overload the text box is inset by border plus padding on every side and has no
        /// icon square.
        /// </summary>
        public static void DrawTag(Graphics graphics, Rectangle bounds,
            string text, Font font, Color foreColor, Color backColor)
        {
            Size constraint = new Size(int.MaxValue, int.MaxValue);
            Size textSize = TextRenderer.MeasureText(text, font, constraint, TextFormatFlags.NoPadding);

            int TAG_BORDER_WIDTH = DpiHelper.ToDevice(TagRender.TAG_BORDER_WIDTH);
            int TAG_PADDING = DpiHelper.ToDevice(TagRender.TAG_PADDING);

            int margin = (TAG_PADDING + TAG_BORDER_WIDTH) * 2;

            var h = bounds.Height - margin;
            var w = bounds.Width - margin;

            var tagY = bounds.Y + TAG_BORDER_WIDTH + TAG_PADDING;
            Rectangle textBounds = new Rectangle(bounds.X + TAG_BORDER_WIDTH + TAG_PADDING, tagY, w, h);

            var borderColor = VisualStyleInformation.TextControlBorder;

            DrawBorder(graphics, bounds, borderColor, backColor);
            TextRenderer.DrawText(
                graphics, text, font, textBounds, foreColor,
                TextFormatFlags.EndEllipsis |
                TextFormatFlags.HorizontalCenter |
                TextFormatFlags.NoPrefix |
                TextFormatFlags.SingleLine |
                TextFormatFlags.VerticalCenter |
                TextFormatFlags.PreserveGraphicsClipping |
                TextFormatFlags.PreserveGraphicsTranslateTransform |
                TextFormatFlags.NoPadding);
        }

        /// <summary>
        /// tag.Icon chooses the layout: only a non-null icon reserves the left square.
        /// </summary>
        public static void DrawTag(Graphics graphics, Rectangle bounds, ITag tag,
            Font font, Color foreColor, Color backColor)
        {
            if (tag.Icon != null)
                DrawTag(graphics, bounds, tag.Text, font, foreColor, backColor, tag.Icon);
            else
                DrawTag(graphics, bounds, tag.Text, font, foreColor, backColor);
        }

        /// <summary>
        /// Uses the same layout as the icon DrawTag but always paints a color circle through
        /// DrawColorIcon.
        /// </summary>
        public static void DrawColorTag(Graphics graphics, Rectangle bounds,
            string text, Font font,
            Color foreColor,
            Color backColor,
            Color iconColor)
        {
            Size constraint = new Size(int.MaxValue, int.MaxValue);
            Size textSize = TextRenderer.MeasureText(text, font, constraint, TextFormatFlags.NoPadding);
            int TAG_BORDER_WIDTH = DpiHelper.ToDevice(TagRender.TAG_BORDER_WIDTH);
            int TAG_PADDING = DpiHelper.ToDevice(TagRender.TAG_PADDING);
            int TAG_MARGIN = DpiHelper.ToDevice(TagRender.TAG_MARGIN);
            int margin = (TAG_PADDING + TAG_BORDER_WIDTH) * 2;
            int size = bounds.Height - TAG_PADDING * 2 - margin;
            var iconYOffset = bounds.Y + TAG_PADDING + TAG_BORDER_WIDTH + TAG_MARGIN;
            Rectangle iconBounds = new Rectangle(
                bounds.X + TAG_PADDING + TAG_BORDER_WIDTH + TAG_MARGIN,
               iconYOffset, size, size);

            var h = bounds.Height - margin;
            var w = bounds.Width - size - margin - TAG_BORDER_WIDTH;

            var textYOffset = bounds.Y + TAG_BORDER_WIDTH + TAG_MARGIN;
            Rectangle textBounds = new Rectangle(bounds.X + TAG_BORDER_WIDTH * 2 + size + TAG_PADDING + TAG_MARGIN, textYOffset, w, h);

            var borderColor = VisualStyleInformation.TextControlBorder;

            DrawBorder(graphics, bounds, borderColor, backColor);
            TextRenderer.DrawText(
                graphics, text, font, textBounds, foreColor,
                TextFormatFlags.EndEllipsis |
                TextFormatFlags.HorizontalCenter |
                TextFormatFlags.NoPrefix |
                TextFormatFlags.SingleLine |
                TextFormatFlags.VerticalCenter |
                TextFormatFlags.PreserveGraphicsClipping |
                TextFormatFlags.PreserveGraphicsTranslateTransform |
                TextFormatFlags.NoPadding);
            DrawColorIcon(graphics, iconBounds, iconColor);
        }

        /// <summary>
        /// Uses the same layout, with the label shape drawn by DrawLabelIcon in iconColor.
        /// </summary>
        public static void DrawLabelTag(Graphics graphics, Rectangle bounds,
            string text, Font font,
            Color foreColor,
            Color backColor,
            Color iconColor)
        {
            Size constraint = new Size(int.MaxValue, int.MaxValue);
            Size textSize = TextRenderer.MeasureText(text, font, constraint, TextFormatFlags.NoPadding);
            int TAG_BORDER_WIDTH = DpiHelper.ToDevice(TagRender.TAG_BORDER_WIDTH);
            int TAG_PADDING = DpiHelper.ToDevice(TagRender.TAG_PADDING);
            int TAG_MARGIN = DpiHelper.ToDevice(TagRender.TAG_MARGIN);
            int margin = (TAG_PADDING + TAG_BORDER_WIDTH) * 2;
            int size = bounds.Height - TAG_PADDING * 2 - margin;
            var iconYOffset = bounds.Y + TAG_PADDING + TAG_BORDER_WIDTH + TAG_MARGIN;
            Rectangle iconBounds = new Rectangle(
                bounds.X + TAG_PADDING + TAG_BORDER_WIDTH + TAG_MARGIN,
               iconYOffset, size, size);

            var h = bounds.Height - margin;
            var w = bounds.Width - size - margin - TAG_BORDER_WIDTH;

            var textYOffset = bounds.Y + TAG_BORDER_WIDTH + TAG_MARGIN;
            Rectangle textBounds = new Rectangle(bounds.X + TAG_BORDER_WIDTH * 2 + size + TAG_PADDING + TAG_MARGIN, textYOffset, w, h);

            var borderColor = VisualStyleInformation.TextControlBorder;

            DrawBorder(graphics, bounds, borderColor, backColor);
            TextRenderer.DrawText(
                graphics, text, font, textBounds, foreColor,
                TextFormatFlags.EndEllipsis |
                TextFormatFlags.HorizontalCenter |
                TextFormatFlags.NoPrefix |
                TextFormatFlags.SingleLine |
                TextFormatFlags.VerticalCenter |
                TextFormatFlags.PreserveGraphicsClipping |
                TextFormatFlags.PreserveGraphicsTranslateTransform |
                TextFormatFlags.NoPadding);
            DrawLabelIcon(graphics, iconBounds, iconColor);
        }

        public static void DrawLabelTag(Graphics graphics, Rectangle bounds,
            string text, Font font, Color foreColor, Color backColor)
        {
            // LabelTagIcon.DefaultColor is read at the time of the call.
            DrawLabelTag(graphics, bounds, text, font, foreColor, backColor, LabelTagIcon.DefaultColor);
        }

        /// <summary>
        /// Uses the same layout; the icon is looked up by key in the large or the small set, and
        /// the border and text are still drawn when the lookup returns null.
        /// </summary>
        public static void DrawImageTag(Graphics graphics, Rectangle bounds,
            string text, Font font, Color foreColor, Color backColor,
            string iconImageKey, bool largeIcon, bool scaleIcon)
        {
            Size constraint = new Size(int.MaxValue, int.MaxValue);
            Size textSize = TextRenderer.MeasureText(text, font, constraint, TextFormatFlags.NoPadding);

            int TAG_BORDER_WIDTH = DpiHelper.ToDevice(TagRender.TAG_BORDER_WIDTH);
            int TAG_PADDING = DpiHelper.ToDevice(TagRender.TAG_PADDING);
            int TAG_MARGIN = DpiHelper.ToDevice(TagRender.TAG_MARGIN);

            int margin = (TAG_PADDING + TAG_BORDER_WIDTH) * 2;

            int size = bounds.Height - TAG_PADDING * 2 - margin;

            var iconYOffset = bounds.Y + TAG_PADDING + TAG_BORDER_WIDTH + TAG_MARGIN;
            Rectangle iconBounds = new Rectangle(
                bounds.X + TAG_PADDING + TAG_BORDER_WIDTH + TAG_MARGIN,
              iconYOffset, size, size);

            var h = bounds.Height - margin;
            var w = bounds.Width - size - margin - TAG_BORDER_WIDTH;

            var textYOffset = bounds.Y + TAG_BORDER_WIDTH + TAG_MARGIN;
            Rectangle textBounds = new Rectangle(bounds.X + TAG_BORDER_WIDTH * 2 + size + TAG_PADDING + TAG_MARGIN, textYOffset, w, h);

            var borderColor = VisualStyleInformation.TextControlBorder;

            DrawBorder(graphics, bounds, borderColor, backColor);
            TextRenderer.DrawText(
                graphics, text, font, textBounds, foreColor,
                TextFormatFlags.EndEllipsis |
                TextFormatFlags.HorizontalCenter |
                TextFormatFlags.NoPrefix |
                TextFormatFlags.SingleLine |
                TextFormatFlags.VerticalCenter |
                TextFormatFlags.PreserveGraphicsClipping |
                TextFormatFlags.PreserveGraphicsTranslateTransform |
                TextFormatFlags.NoPadding);

            Image icon;
            if (largeIcon)
                icon = Images.GetLargeIcon(iconImageKey);
            else icon = Images.GetSmallIcon(iconImageKey);

            if (icon != null)
                DrawImageIcon(graphics, iconBounds, icon, scaleIcon);
        }

        /// <summary>
        /// Fills and outlines a rounded rectangle; Right and Bottom are reduced by 1 so the
        /// one-pixel outline stays inside bounds.
        /// </summary>
        public static void DrawBorder(Graphics graphics, Rectangle bounds, Color borderColor, Color backColor)
        {
            GraphicsPath path;

            var left = bounds.Left;
            var right = bounds.Right - 1;
            var top = bounds.Top;
            var bottom = bounds.Bottom - 1;
            // The radius is 4 logical pixels, and each corner arc is drawn in a square twice that
            // size; if ToDevice(4) gives 4, each arc fits an 8 by 8 square.
            int CornerRadius = DpiHelper.ToDevice(4);
            int adjustedCornerRadius;

            adjustedCornerRadius = CornerRadius * 2;

            Pen pen = new Pen(borderColor);
            SolidBrush brush = new SolidBrush(backColor);
            path = new System.Drawing.Drawing2D.GraphicsPath();

            // The saved state lets the finally block restore SmoothingMode for the caller, and the
            // pen, brush and path are disposed there too.
            var state = graphics.Save();
            try
            {
                path.StartFigure();
                path.AddArc(left, top, adjustedCornerRadius, adjustedCornerRadius, 180, 90); // TL Corner
                var tr = right - CornerRadius;
                path.AddLine(CornerRadius + left, top, tr, top);//T
                var tr1 = right - adjustedCornerRadius;
                path.AddArc(tr1, top, adjustedCornerRadius, adjustedCornerRadius, 270, 90);//TR Corner
                var br = bottom - CornerRadius;
                path.AddLine(right, CornerRadius + top, right, br);//R
                var br1 = bottom - adjustedCornerRadius;
                path.AddArc(tr1, br1, adjustedCornerRadius, adjustedCornerRadius, 0, 90);//BR Corner
                path.AddLine(tr, bottom, CornerRadius + left, bottom);//B
                path.AddArc(left, br1, adjustedCornerRadius, adjustedCornerRadius, 90, 90);//BL Corner
                path.AddLine(left, br, left, CornerRadius + top);//L
                path.CloseFigure();

                graphics.SmoothingMode = SmoothingMode.HighQuality;
                // The fill comes before the outline so the outline stays visible on top.
                graphics.FillPath(brush, path);
                graphics.DrawPath(pen, path);
            }
            finally
            {
                pen?.Dispose();
                brush?.Dispose();
                path?.Dispose();
                graphics.Restore(state);
            }
        }

        /// <summary>
        /// Draws with the same text flags as the tags but without a border or insets;
        /// PreserveGraphicsClipping and PreserveGraphicsTranslateTransform make the text respect
        /// the Graphics clip and translation.
        /// </summary>
        public static void DrawText(Graphics graphics, Rectangle bounds, string text, Font font, Color color)
        {
            TextRenderer.DrawText(
                graphics, text, font, bounds, color,
                TextFormatFlags.EndEllipsis |
                TextFormatFlags.HorizontalCenter |
                TextFormatFlags.NoPrefix |
                TextFormatFlags.SingleLine |
                TextFormatFlags.VerticalCenter |
                TextFormatFlags.PreserveGraphicsClipping |
                TextFormatFlags.PreserveGraphicsTranslateTransform |
                TextFormatFlags.NoPadding);
        }

        public static void DrawColorIcon(Graphics graphics, Rectangle bounds, Color color)
        {
            // The diameter is one less than the shorter side so the outline fits. Example: bounds
            // of 10 by 14 give diam 9, an x offset of 0 and a y offset of 2 by integer division.
            int diam = Math.Min(bounds.Width, bounds.Height) - 1;
            int diffx = (bounds.Width - diam) / 2;
            var x = bounds.X + diffx;
            int diffy = (bounds.Height - diam) / 2;
            var y = bounds.Y + diffy;

            using (SolidBrush brush = new SolidBrush(color))
            using (Pen pen = new Pen(VisualStyleInformation.TextControlBorder))
            {
                // The state is saved so SmoothingMode reverts after drawing.
                var state = graphics.Save();

                try
                {
                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    graphics.FillEllipse(brush, x, y, diam, diam);
                    graphics.DrawEllipse(pen, x, y, diam, diam);
                }
                finally
                {
                    graphics.Restore(state);
                }
            }
        }

        public static void DrawLabelIcon(Graphics graphics, Rectangle bounds, Color color)
        {
            // The icon is drawn in a square of side min(Width, Height), centered with float
            // offsets.
            int iconSize = Math.Min(bounds.Width, bounds.Height);

            float offsetX = (1f * (bounds.Width - iconSize)) * 0.5f;
            float left = bounds.X + offsetX;

            float iconWidth = iconSize;
            float right = left + iconWidth - 1f;

            float offsetY = (1f * (bounds.Height - iconSize)) * 0.5f;
            float top = bounds.Y + offsetY;

            float bottom = top + iconWidth - 1f;
            // curve is 40 percent of the side and the hole is 18 percent; for a 20-pixel square,
            // curve is 8 and the circle is 3.6 wide, placed 3.6 from the top-left corner.
            float curve = iconWidth * 0.4f;
            float circleDiameter = iconWidth * 0.18f;

            float circleX = circleDiameter;
            float circleY = circleDiameter;
            float circleWidth = circleDiameter;
            float circleHeight = circleDiameter;

            using (SolidBrush brush = new SolidBrush(color))
            using (Pen pen = new Pen(VisualStyleInformation.TextControlBorder))
            using (GraphicsPath path = new GraphicsPath())
            {
                var state = graphics.Save();

                try
                {
                    path.StartFigure();

                    float firstCurveEndX = curve + left;
                    // The outline runs from the top-left corner along the top by curve, diagonally
                    // down to the right edge curve above the bottom, to the bottom edge curve left
                    // of the right edge, diagonally back to the left edge curve below the top, and
                    // then up to the start.
                    path.AddLine(left, top, firstCurveEndX, top);

                    float secondCurveYStart = bottom - curve;
                    path.AddLine(firstCurveEndX, top, right, secondCurveYStart);

                    float secondCurveXEnd = right - curve;
                    path.AddLine(right, secondCurveYStart, secondCurveXEnd, bottom);

                    float thirdCurveYStart = curve + top;
                    path.AddLine(secondCurveXEnd, bottom, left, thirdCurveYStart);
                    path.AddLine(left, thirdCurveYStart, left, top);
                    path.CloseFigure();

                    float circleLeft = circleX + left;
                    float circleTop = circleY + top;

                    // The circle is a second figure in the same path; under the path's default
                    // alternate fill mode its inside is left unfilled where it lies within the
                    // outline, and both figures are outlined.
                    path.StartFigure();
                    path.AddEllipse(circleLeft, circleTop, circleWidth, circleHeight); // Circle(CX, CY, CW, CH)
                    path.CloseFigure();

                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    graphics.FillPath(brush, path);
                    graphics.DrawPath(pen, path);
                }
                finally
                {
                    graphics.Restore(state);
                }
            }
        }

        public static void DrawImageIcon(Graphics graphics, Rectangle bounds, Image image, bool scale)
        {
            var state = graphics.Save();

            try
            {
                // The quality modes apply to the stretched or clipped image and are restored in
                // the finally block.
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

                if (scale)
                {
                    // The image is stretched into a centered square one pixel smaller than the
                    // shorter side, so a non-square image loses its aspect ratio.
                    int iconSize = Math.Min(bounds.Width, bounds.Height) - 1;

                    int diffx = (bounds.Width - iconSize) / 2;
                    var x = bounds.X + diffx;
                    int diffy = (bounds.Height - iconSize) / 2;
                    var y = bounds.Y + diffy;

                    graphics.DrawImage(image, x, y, iconSize, iconSize);
                }
                else
                {
                    // The image is drawn at its own pixel size, clamped to bounds and centered.
                    // Example: an 8 by 8 image in 10 by 14 bounds lands at offset (1, 3), and a 16
                    // by 16 image in the same bounds shows only its top-left 10 by 14 pixels.
                    int imageWidth = Math.Min(image.Width, bounds.Width);
                    int imageHeight = Math.Min(image.Height, bounds.Height);

                    int diffx = (bounds.Width - imageWidth) / 2;
                    var x = bounds.X + diffx;
                    int diffy = (bounds.Height - imageHeight) / 2;
                    var y = bounds.Y + diffy;

                    // src is passed as the destination rectangle; the source region is the image's
                    // top-left imageWidth by imageHeight pixels, in pixel units.
                    var src = new Rectangle(x, y, imageWidth, imageHeight);

                    graphics.DrawImage(image, src, 0, 0, imageWidth, imageHeight, GraphicsUnit.Pixel);
                }
            }
            finally
            {
                graphics.Restore(state);
            }
        }

        /// <summary>
        /// Looks the key up in the large or the small set of Images and draws nothing when the
        /// result is null.
        /// </summary>
        public static void DrawImageIcon(Graphics graphics, Rectangle bounds, string imageKey, bool largeIcon, bool scale)
        {
            Image image;
            if (largeIcon)
                image = Images.GetLargeIcon(imageKey);
            else image = Images.GetSmallIcon(imageKey);

            if (image != null)
                DrawImageIcon(graphics, bounds, image, scale);
        }
    }
}
