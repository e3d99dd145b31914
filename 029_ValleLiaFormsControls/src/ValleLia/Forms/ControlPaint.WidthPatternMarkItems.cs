/*
 * Draws and measures owner-drawn list items that show a line-width sample, a dash-pattern sample,
 * an article mark or a hatch-style name, and measures colour-item text widths. Each drawing
 * overload turns an index into a label and a sample: the entry itself if it exists, else the
 * layer's entry shown as the by-layer text with the layer entry's name in brackets, else a plain
 * label with no sample. It then hands these to a core painter that fills the background, draws the
 * sample in a fixed-width strip on the left and passes the rest of the rectangle to DrawTextItem.
 * The measure methods build the same text and add the same strip width so that measured sizes
 * match what is drawn. The MaxWidth methods repeat a measurement over every entry to size a
 * drop-down. Everything is static with no shared state, and every brush, pen and font is created
 * per call and disposed by a using block.
 */
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Forms
{
    /// <summary>
    /// Common rendering utilities for CAD drawing-related controls.
    /// Provides static methods for color, width, pattern, article mark and hatch style item drawing,
    /// DPI-aware scaling, and text measurement used in combo boxes.
    /// </summary>
    public partial class ControlPaint
    {
        /// <summary>
        /// Returns the single-line text size plus a flat 20 pixels for the colour swatch; unlike
        /// the width and pattern measures, this 20 is not passed through DpiHelper.ToDevice.
        /// </summary>
        public static Size MeasureRGBColorItem(string text, Font font)
        {
            Size size;
            Size maxSize = new Size(int.MaxValue, int.MaxValue);
            var alignment = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
            size = TextRenderer.MeasureText( text, font, maxSize, alignment);
            // The extra width reserves the swatch area to the left of the text; the height is the
            // text height alone.
            size.Width += 20;

            return size;
        }

        /// <summary>
        /// Finds the widest colour item by measuring indices up to colors.Count inclusive; returns
        /// 0 if nothing is measured.
        /// </summary>
        public static int MeasureColorItemMaxWidth( Colors colors, int layerColorNo, Font font, string byLayerText)
        {
            int maxWidth = 0;
            // Index 0 is the by-layer entry, so it is measured only when a layer colour number is
            // given (layerColorNo >= 0); otherwise the loop starts at 1.
            for (int i = (layerColorNo >= 0 ? 0 : 1); i <= colors.Count; i++)
            {
                Size size = MeasureColorItem(colors, i, layerColorNo, font, byLayerText);
                if (maxWidth < size.Width)
                    maxWidth = size.Width; 
            }
            return maxWidth;
        }

        /// <summary>
        /// Same as the four-argument version, using the fixed default by-layer label.
        /// </summary>
        public static int MeasureColorItemMaxWidth(Colors colors, int layerColorNo, Font font)
        {
            return MeasureColorItemMaxWidth(colors, layerColorNo, font, "レイヤー色");
        }

        /// <summary>
        /// Draws a width item with an optional second message; an empty or null byLayerText is
        /// replaced by the fixed default label before the text is built.
        /// </summary>
        public static void DrawWidthItem( Graphics graphics, Widths widths, int widthNo, int layerWidthNo, Font font, Rectangle bounds, Color foreColor, Color backColor, string byLayerText, string subMsg)
        {
            if (string.IsNullOrEmpty(byLayerText))
            {
                byLayerText = "レイヤー太さ";
            }
            string text;
            float width;
            bool hideLine = false;
            // The entry's own name and width win; the layer entry is tried only when widthNo is
            // not a valid index.
            if (widths.IsEnableIndex(widthNo))
            {
                text = widths[widthNo].Name;
                width = widths[widthNo].Width;
            }
            else if (widths.IsEnableIndex(layerWidthNo))
            {
                // By-layer case: the text becomes byLayerText + " （" + layer name + "）" and the
                // sample uses the layer entry's width, so the row shows the width it actually
                // resolves to.
                string layerWidthName = widths[layerWidthNo].Name;
                text = string.Concat(new string[]
                {
                    byLayerText,
                    " （",
                    layerWidthName,
                    "）"
                });
                width = widths[layerWidthNo].Width;
            }
            else if (widthNo == 0)
            {
                // No valid entry and no valid layer width, with widthNo 0: only the by-layer label
                // is shown and no sample line is drawn.
                text = byLayerText;
                hideLine = true;
                width = 0f;
            }
            else
            {
                // Any other invalid widthNo falls back to a fixed label, also with no sample line.
                text = "ヒゲなし";
                hideLine = true;
                width = 0f;
            }
            // subMsg is appended after two full-width spaces, so it shares the same text rectangle
            // and is clipped with it.
            if (!string.IsNullOrEmpty(subMsg))
            {
                text += "　　" + subMsg;
            }
            DrawWidthItem(graphics, width, text, hideLine, font, bounds, foreColor, backColor);
        }

        /// <summary>
        /// Same branch order as the subMsg overload, but byLayerText is used exactly as passed,
        /// with no default applied for null or empty.
        /// </summary>
        public static void DrawWidthItem(Graphics graphics, Widths widths, int widthNo, int layerWidthNo, Font font, Rectangle bounds, Color foreColor, Color backColor, string byLayerText)
        {
            float width;
            string text;
            bool hideLine = false;
            if (widths.IsEnableIndex(widthNo))
            {
                text = widths[widthNo].Name;
                width = widths[widthNo].Width;
            }
            else if (widths.IsEnableIndex(layerWidthNo))
            {
                string layerWidthName = widths[layerWidthNo].Name;
                text = string.Concat(new string[]
                {
                    byLayerText,
                    " （",
                    layerWidthName,
                    "）"
                });
                width = widths[layerWidthNo].Width;
            }
            else if (widthNo == 0)
            {
                text = byLayerText;
                hideLine = true;
                width = 0f;
            }
            else
            {
                text = "ヒゲなし";
                hideLine = true;
                width = 0f;
            }
            DrawWidthItem(graphics, width, text, hideLine, font, bounds, foreColor, backColor);
        }

        /// <summary>
        /// Uses the fixed default by-layer label.
        /// </summary>
        public static void DrawWidthItem(Graphics graphics, Widths widths, int widthNo, int layerWidthNo, Font font, Rectangle bounds, Color foreColor, Color backColor)
        {
            DrawWidthItem(graphics, widths, widthNo, layerWidthNo, font, bounds, foreColor, backColor, "レイヤー太さ");
        }

        /// <summary>
        /// Core width painter: fills bounds with backColor, draws a horizontal sample line of the
        /// physical width in the left strip, then draws the text to the right of the strip.
        /// </summary>
        public static void DrawWidthItem(Graphics graphics, float width, string text, bool hideLine, Font font, Rectangle bounds, Color foreColor, Color backColor)
        {
            // h is the width of the sample strip; MeasureWidthItem adds the same ToDevice(20), so
            // drawing and measuring agree.
            int h = DpiHelper.ToDevice(20);
            Rectangle r = bounds;
            using (var brush = new SolidBrush(backColor))
            {
                graphics.FillRectangle(brush, r);
            }

            if (!hideLine)
            {
                int delta = DpiHelper.ToDevice(2);
                // Converts width from millimetres to device pixels using the vertical DPI and
                // rounds it; for example, DpiY 96 and width 0.5 give 96*0.5/25.4 = 1.89, plus 0.5
                // gives 2.39, so the pen is 2 pixels.
                int thick = (int)((graphics.DpiY * width * (1 / 25.4) + 0.5));
                // Clamps the pen so that a very thick width cannot paint past the item's height.
                if (thick > bounds.Height)
                {
                    thick = bounds.Height;
                }
                using (var pen = new Pen(foreColor, thick))
                {
                    // The line is centred vertically and runs from delta inside the left edge to
                    // delta short of the strip's right edge.
                    int centerY = bounds.Height / 2;
                    int y = bounds.Y + centerY;
                    int xl = bounds.X + (h - delta);
                    graphics.DrawLine(pen, bounds.X + delta, y, xl, y);
                }
            }

            // The text rectangle is bounds moved right by the strip width h and narrowed by the
            // same amount.
            var s = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            s.X += h;
            s.Width -= h;
            // When bounds is narrower than the strip, no text is drawn, which avoids a zero or
            // negative-width rectangle.
            if (s.Width > 0)
            {
                DrawTextItem(graphics, text, font, s, foreColor, backColor, false);
            }
        }

        #region Width

        /// <summary>
        /// Builds the same text as DrawWidthItem's first two branches; every other case measures
        /// byLayerText, including the cases that DrawWidthItem draws with a different fixed label.
        /// </summary>
        public static Size MeasureWidthItem(Widths widths, int widthNo, int layerWidthNo, Font font, string byLayerText)
        {
            string text;
            if (widths.IsEnableIndex(widthNo))
            {
                text = widths[widthNo].Name;
            }
            else if (widths.IsEnableIndex(layerWidthNo))
            {
                string layerWidthName = widths[layerWidthNo].Name;
                text = string.Concat(new string[]
                {
                    byLayerText,
                    " （",
                    layerWidthName,
                    "）"
                });
            }
            else
            {
                // Here the fallback does not distinguish widthNo 0 from other invalid numbers.
                text = byLayerText;
            }
            return MeasureWidthItem(text, font);
        }

        public static Size MeasureWidthItem(Widths widths, int widthNo, int layerWidthNo, Font font)
        {
            return MeasureWidthItem(widths, widthNo, layerWidthNo, font, "レイヤー太さ");
        }

        /// <summary>
        /// Single-line text size plus the sample-strip width used by the core DrawWidthItem.
        /// </summary>
        public static Size MeasureWidthItem(string text, Font font)
        {
            Size size;
            int w = DpiHelper.ToDevice(20);
            Size maxSize = new Size(int.MaxValue, int.MaxValue);
            var alignment = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
            size = TextRenderer.MeasureText( text, font, maxSize, alignment);
            // Without this addition the measured width would be too small for the sample line plus
            // the text.
            size.Width += w;

            return size;
        }

        /// <summary>
        /// Widest width item over indices up to widths.Count inclusive, with index 0 measured only
        /// when a layer width number exists; returns 0 if nothing is measured.
        /// </summary>
        public static int MeasureWidthItemMaxWidth(Widths widths, int layerWidthNo, Font font, string byLayerText)
        {
            int maxWidth = 0;
            for (int i = (layerWidthNo >= 0 ? 0 : 1); i <= widths.Count; i++)
            {
                // Each index is measured through the same text rules as drawing, so by-layer rows
                // include the bracketed layer name.
                Size size = ControlPaint.MeasureWidthItem(widths, i, layerWidthNo, font, byLayerText);
                if (maxWidth < size.Width)
                {
                    maxWidth = size.Width;
                }
            }
            return maxWidth;
        }

        public static int MeasureWidthItemMaxWidth(Widths widths, int layerWidthNo, Font font)
        {
            return MeasureWidthItemMaxWidth(widths, layerWidthNo, font, "レイヤー太さ");
        }

        #endregion

        #region Pattern

        /// <summary>
        /// Core pattern painter: fills the background, draws a dashed sample of one line or two
        /// parallel lines in a left strip, then draws the text to the right of the strip.
        /// </summary>
        public static void DrawPatternItem(Graphics graphics, float[] pattern, string text, bool hideLine, Font font, Rectangle bounds, Color foreColor, Color backColor, bool lines)
        {
            // The strip is wider than the width strip, and MeasurePatternItem adds the same
            // ToDevice(50).
            int h = DpiHelper.ToDevice(50);
            Rectangle r = bounds;
            using (var brush = new SolidBrush(backColor))
            {
                graphics.FillRectangle(brush, r);
            }

            if (!hideLine)
            {
                int delta = DpiHelper.ToDevice(2);
                // The sample pen is one DPI-scaled pixel wide; with a dash pattern set, GDI+
                // treats dash lengths as multiples of the pen width.
                using (Pen pen = new Pen(foreColor, DpiHelper.ToDevice(1)))
                {
                    // A pattern with fewer than two entries (or none) leaves the pen solid,
                    // because a dash needs at least a dash and a gap.
                    if (pattern != null && pattern.Length >= 2)
                    {
                        float maxLength = 0f;
                        // Scale turns millimetre pattern lengths into pixels at 70%; at DpiX 96 it
                        // is 96/25.4*0.7 ≈ 2.646.
                        float scale = (float)(graphics.DpiX / 25.4 * 0.7);
                        float[] dashArray = new float[pattern.Length];

                        for (int i = 0; i < dashArray.Length; i++)
                        {
                            int length = (int)(pattern[i] * scale + 0.5);
                            // Rounds each length and forces it to at least 1, because zero-length
                            // dash entries are not usable.
                            length = length > 0 ? length : 1;
                            dashArray[i] = length;
                            maxLength += dashArray[i];
                        }

                        // When one cycle exceeds 45 pixels, the pattern is fitted so that a full
                        // cycle shows within the sample; shorter cycles are used as they are.
                        if (maxLength > 45)
                        {
                            float lineLength = dashArray[0];
                            var count = dashArray.Length;
                            // Special case: the first dash takes at least half of the cycle and
                            // there are more than two entries, so only the first dash is shortened
                            // and the rest keep their shape.
                            if (maxLength * 0.5 <= lineLength && count > 2)
                            {
                                double otherLength = maxLength - lineLength;
                                // If the remaining entries themselves exceed 25 pixels, every
                                // entry, including the first, is rescaled so that the remainder is
                                // about 25, and the total is recomputed.
                                if (otherLength > 25)
                                {
                                    // 左だけが長い場合は左だけ短く
                                    scale = (float)(25 / otherLength);

                                    maxLength = 0f;
                                    for (int i = 0; i < dashArray.Length; i++)
                                    {
                                        int length = (int)(dashArray[i] * scale + 0.5);
                                        length = length > 0 ? length : 1;
                                        dashArray[i] = length;
                                        maxLength += dashArray[i];
                                    }
                                }
                                // The first dash gets half of the room left in 45; for example,
                                // {53,5,3,5} has a remainder of 13, so the first becomes
                                // (45-13)*0.5 = 16.
                                dashArray[0] = (float)((45 - (maxLength - dashArray[0])) * 0.5);
                            }
                            else
                            {
                                // Uniform fit to 45; for example, {40,13} (total 53) is scaled by
                                // 45/53, giving 34 and 11, a total of 45. Each value keeps its
                                // minimum of 1.
                                scale = (float)(45 / maxLength);
                                for (int i = 0; i < dashArray.Length; i++)
                                {
                                    int length = (int)(dashArray[i] * scale + 0.5);
                                    length = length > 0 ? length : 1;
                                    dashArray[i] = length;
                                }
                            }
                        }
                        // The pen receives the fitted array; the caller's pattern array is never
                        // written to, because dashArray is a new array.
                        pen.DashPattern = dashArray;
                    }

                    // lines draws two parallel dashed lines ToDevice(2) above and below the
                    // vertical centre; otherwise one line is drawn on the centre.
                    if (lines)
                    {
                        int tempV = bounds.Height / 2;
                        int yb = bounds.Y + tempV;
                        int delta2 = DpiHelper.ToDevice(2);
                        int yu = yb - delta2;
                        int xl = h - delta;
                        int x = bounds.X + xl;
                        graphics.DrawLine(pen, bounds.X + delta, yu, x, yu);
                        int y2 = bounds.X + xl;
                        graphics.DrawLine(pen, bounds.X + delta, delta2 + yb, y2, delta2 + yb);
                    }
                    else
                    {
                        int delta2 = bounds.Height / 2;
                        int y = bounds.Y + delta2;
                        int delta3 = h - delta;
                        int x = bounds.X + delta3;
                        graphics.DrawLine(pen, bounds.X + delta, y, x, y);
                    }
                }
            }

            // Text area: bounds moved right by the strip width; text is skipped when nothing is
            // left.
            var s = new Rectangle( bounds.X, bounds.Y, bounds.Width, bounds.Height);
            s.X += h;
            s.Width -= h;
            if (s.Width > 0)
            {
                DrawTextItem(graphics, text, font, s, foreColor, backColor, false);
            }
        }

        /// <summary>
        /// Resolves a pattern number to its name and dash array, falling back to the layer pattern
        /// shown with bracketed name, else byLayerText with no sample.
        /// </summary>
        public static void DrawPatternItem(Graphics graphics, PatternsEx patterns, int patternNo, int layerPatternNo, Font font, Rectangle bounds, Color foreColor, Color backColor, string byLayerText, bool lines)
        {
            string text;
            float[] pattern;
            bool hideLine = false;
            // The lookup casts the number to short for Contains, but the indexer receives the int
            // unchanged.
            if (patterns.Contains((short)patternNo))
            {
                text = patterns[patternNo].Name;
                pattern = patterns[patternNo].Pattern;
            }
            else if (patterns.Contains((short)layerPatternNo))
            {
                var namae = patterns[layerPatternNo].Name;
                text = string.Concat(new string[]
                {
                    byLayerText,
                    " （",
                    namae,
                    "）"
                });
                pattern = patterns[layerPatternNo].Pattern;
            }
            else
            {
                // Unlike width items, every unresolved number, 0 included, gets byLayerText and no
                // sample line.
                text = byLayerText;
                hideLine = true;
                pattern = null;
            }
            DrawPatternItem(graphics, pattern, text, hideLine, font, bounds, foreColor, backColor, lines);
        }

        /// <summary>
        /// Single-line variant with a caller-supplied label.
        /// </summary>
        public static void DrawPatternItem(Graphics graphics, PatternsEx patterns, int patternNo, int layerPatternNo, Font font, Rectangle bounds, Color foreColor, Color backColor, string byLayerText)
        {
            DrawPatternItem(graphics, patterns, patternNo, layerPatternNo, font, bounds, foreColor, backColor, byLayerText, false);
        }

        public static void DrawPatternItem(Graphics graphics, PatternsEx patterns, int patternNo, int layerPatternNo, Font font, Rectangle bounds, Color foreColor, Color backColor, bool lines)
        {
            DrawPatternItem(graphics, patterns, patternNo, layerPatternNo, font, bounds, foreColor, backColor, "レイヤー線種", lines);
        }

        public static void DrawPatternItem(Graphics graphics, PatternsEx patterns, int patternNo, int layerPatternNo, Font font, Rectangle bounds, Color foreColor, Color backColor)
        {
            DrawPatternItem(graphics, patterns, patternNo, layerPatternNo, font, bounds, foreColor, backColor, "レイヤー線種", false);
        }

        public static void DrawPatternItem(Graphics graphics, float[] pattern, string text, bool hideLine, Font font, Rectangle bounds, Color foreColor, Color backColor)
        {
            DrawPatternItem(graphics, pattern, text, hideLine, font, bounds, foreColor, backColor, false);
        }

        /// <summary>
        /// Same lookup as the lines overload, but an empty or null byLayerText becomes the default
        /// label, subMsg may be appended, and the sample is always a single line.
        /// </summary>
        public static void DrawPatternItem(Graphics graphics, PatternsEx patterns, int patternNo, int layerPatternNo, Font font, Rectangle bounds, Color foreColor, Color backColor, string byLayerText, string subMsg)
        {
            if (string.IsNullOrEmpty(byLayerText))
            {
                byLayerText = "レイヤー線種";
            }
            string text;
            float[] pattern;
            bool hideLine = false;
            if (patterns.Contains((short)patternNo))
            {
                text = patterns[patternNo].Name;
                pattern = patterns[patternNo].Pattern;
            }
            else if (patterns.Contains((short)layerPatternNo))
            {
                var namae = patterns[layerPatternNo].Name;
                text = string.Concat(new string[]
                {
                    byLayerText,
                    " （",
                    namae,
                    "）"
                });
                pattern = patterns[layerPatternNo].Pattern;
            }
            else
            {
                text = byLayerText;
                hideLine = true;
                pattern = null;
            }
            // Appends subMsg after two full-width spaces, as the width variant does.
            if (!string.IsNullOrEmpty(subMsg))
            {
                text += "　　" + subMsg;
            }
            DrawPatternItem(graphics, pattern, text, hideLine, font, bounds, foreColor, backColor, false);
        }

        /// <summary>
        /// Measures the text DrawPatternItem would build for these numbers, plus the pattern strip
        /// width.
        /// </summary>
        public static Size MeasurePatternItem(PatternsEx patterns, int patternNo, int layerPatternNo, Font font, string byLayerText)
        {
            string text;
            if (patterns.Contains((short)patternNo))
            {
                text = patterns[patternNo].Name;
            }
            else if (patterns.Contains((short)layerPatternNo))
            {
                string layerPatternName = patterns[layerPatternNo].Name;
                text = string.Concat(new string[]
                {
                    byLayerText,
                    " （",
                    layerPatternName,
                    "）"
                });
            }
            else
            {
                text = byLayerText;
            }
            return MeasurePatternItem(text, font);
        }

        public static Size MeasurePatternItem(PatternsEx patterns, int patternNo, int layerPatternNo, Font font)
        {
            return MeasurePatternItem(patterns, patternNo, layerPatternNo, font, "レイヤー線種");
        }

        /// <summary>
        /// Text size plus ToDevice(50), the same strip width as the core DrawPatternItem.
        /// </summary>
        public static Size MeasurePatternItem(string text, Font font)
        {
            Size size;
            int w = DpiHelper.ToDevice(50);
            Size maxSize = new Size(int.MaxValue, int.MaxValue);
            var alignment = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
            size = TextRenderer.MeasureText( text, font, maxSize, alignment);
            size.Width += w;

            return size;
        }

        /// <summary>
        /// Widest pattern item: the by-layer row (number 0) is included only when a layer pattern
        /// exists, then all standard and custom pattern names are measured.
        /// </summary>
        public static int MeasurePatternItemMaxWidth(PatternsEx patterns, int layerPatternNo, Font font, string byLayerText)
        {
            int maxWidth = 0;
            if (layerPatternNo >= 0)
            {
                Size size = ControlPaint.MeasurePatternItem(patterns, 0, layerPatternNo, font, byLayerText);
                maxWidth = size.Width;
            }
            Size size2 = default(Size);
            // Standard patterns are indexed from 1 to patterns.Patterns.Count inclusive through
            // the PatternsEx indexer.
            for (int i = 1; i <= patterns.Patterns.Count; i++)
            {
                size2 = ControlPaint.MeasurePatternItem(patterns[i].Name, font);
                if (maxWidth < size2.Width)
                {
                    maxWidth = size2.Width;
                }
            }
            // Custom patterns are measured by name only, so they add to the maximum in the same
            // way as standard ones.
            foreach (var item in patterns.CustomPatterns.Values)
            {
                size2 = ControlPaint.MeasurePatternItem(item.Name, font);
                if (maxWidth < size2.Width)
                {
                    maxWidth = size2.Width;
                }
            }
            return maxWidth;
        }

        public static int MeasurePatternItemMaxWidth(PatternsEx patterns, int layerPatternNo, Font font)
        {
            return MeasurePatternItemMaxWidth(patterns, layerPatternNo, font, "レイヤー線種");
        }

        #endregion

        #region ArticleMark

        /// <summary>
        /// Draws an article mark: a dashed line or two lines across the full width, then, unless
        /// lineOnly is set, a centred mark of slanted strokes or an arc, with a subscript placed by
        /// subscriptAlignment.
        /// </summary>
        public static void DrawArticleMarkItem(Graphics graphics, ArticleMarkInfo info, string subscriptFontName, string subscriptAlignment, Patterns.Item item, Rectangle bounds, Color foreColor, Color backColor, bool linesFlag, bool lineOnly)
        {
            // h starts as the one-pixel pen width but is reused later for other lengths.
            int h = DpiHelper.ToDevice(1);
            Rectangle r = bounds;
            using (var brush = new SolidBrush(backColor))
            {
                graphics.FillRectangle(brush, r);
            }

            // The pen width is copied into width here, so later reassignments of h do not change
            // either pen.
            float width = h;
            float[] dashArray;

            using (var pen = new Pen(foreColor, width))
            {
                if (item != null)
                {
                    // With no item, or an empty pattern, the line stays solid.
                    var p = item.Pattern;
                    if (p != null && p.Length > 0)
                    {
                        // Clone gives a separate array, so item.Pattern itself is not changed by
                        // the scaling below.
                        dashArray = (float[])p.Clone();
                        for (int i = 0; i < dashArray.Length; i++)
                        {
                            // Each entry becomes (int)(value*2 + 1.5), with a minimum of 1; for
                            // example, 1.0 gives 3 and 0 gives 1. This is independent of DPI,
                            // unlike pattern items.
                            var l = (int)(item.Pattern[i] * 2 + 1.5);
                            l = l > 0 ? l : 1;
                            dashArray[i] = l;
                        }

                        pen.DashPattern = dashArray;
                    }
                }

                // Unlike pattern items, these lines span the whole bounds from Left to Right-1,
                // with no text area.
                if (linesFlag)
                {
                    int height;
                    int sh;
                    int x2;
                    height = bounds.Height / 2;
                    sh = (bounds.Y + height);
                    var delta = DpiHelper.ToDevice(2);
                    var y = sh - delta;
                    x2 = bounds.Right - 1;
                    graphics.DrawLine(pen, bounds.Left, y, x2, y);
                    x2 = bounds.Right - 1;
                    graphics.DrawLine(pen, bounds.Left, delta + sh, x2, delta + sh);
                }
                else
                {
                    int v = bounds.Height / 2;
                    int x2;
                    var y = (bounds.Y + v);
                    x2 = bounds.Right - 1;
                    graphics.DrawLine(pen, bounds.Left, y, x2, y);
                }
            }

            // The mark is drawn over the line, centred at (cx, cy).
            if (!lineOnly)
            {
                using (var p = new Pen(foreColor, width))
                {
                    var x = bounds.Width / 2;
                    var y = bounds.Height / 2;
                    var cx = (bounds.X + x);
                    var cy = (bounds.Y + y);

                    // h2 is the stroke height (one third of the item height), and l is the
                    // horizontal run of a 60° stroke, h2/√3 truncated; at height 24, h2 = 8 and l
                    // = 4.
                    var h2 = bounds.Height / 3;
                    var l = (int)(h2 / System.Math.Sqrt(3));
                    var total = 0;
                    int w;
                    int l2;
                    // EmptyPlumbing draws an open arc instead of strokes.
                    if (info.EmptyPlumbing)
                    {
                        // total keeps the stroke run, which later widens the subscript's left or
                        // right offset.
                        total = l;
                        l = DpiHelper.ToDevice(6);
                        h = l;
                        // The arc is drawn in a box ToDevice(6) wide and twice as tall that ends
                        // at cx, starting at 40° and sweeping 280°, so the 80° gap faces right.
                        graphics.DrawArc(p, cx - l, cy - h, l, h * 2, 40, 280);
                    }
                    else
                    {
                        int max;
                        int maxCount;
                        int x2;
                        int u;
                        int d;
                        var powerLines = info.PowerLines;
                        var earthLines = info.EarthLines;
                        var arraysU = new List<int>(powerLines.Length);
                        var arraysD = new List<int>(earthLines.Length);
                        int xl;
                        // h is the spacing between strokes in a group (height/6), and xl is the
                        // larger gap between groups (height/3); at height 24 these are 4 and 8.
                        h = bounds.Height / 6;
                        xl = bounds.Height / 3;
                        l2 = 0;
                        x2 = 0;
                        w = powerLines.Length;
                        // Collects one horizontal offset per power stroke; the spacing h is added
                        // only between strokes of the same group, and xl only between groups.
                        while (x2 < w)
                        {
                            int j = 0;
                            while (j < powerLines[x2])
                            {
                                arraysU.Add(l2);
                                // The last stroke of a group does not advance, so each group spans
                                // (count-1)*h.
                                if (! (j == (powerLines[x2] - 1)))
                                {
                                    l2 += h;
                                    total += h;
                                }
                                j++;
                            }
                            w = powerLines.Length;
                            // No trailing gap after the last power group.
                            if (x2 != (w - 1))
                            {
                                l2 += xl;
                                total += xl;
                            }
                            x2++;
                        }
                        // A group gap separates power strokes from earth strokes only when the
                        // first earth group has strokes.
                        if (earthLines.Length > 0)
                        {
                            if (earthLines[0] > 0)
                            {
                                l2 += xl;
                                total += xl;
                            }
                        }
                        int i = 0;
                        w = earthLines.Length;
                        // Earth offsets continue from where power offsets stopped, using the same
                        // spacing rules, so total ends equal to the last offset.
                        while (i < w)
                        {
                            int j = 0;
                            while (j < earthLines[i])
                            {
                                arraysD.Add(l2);
                                if (! (j == (earthLines[i] - 1)))
                                {
                                    l2 += h;
                                    total += h;
                                }
                                j++;
                            }
                            w = earthLines.Length;
                            if (i != (w - 1))
                            {
                                l2 += xl;
                                total += xl;
                            }
                            i++;
                        }
                        // maxCount counts all strokes; when there is at least one, the run l is
                        // added so that total covers the slant of the outer stroke.
                        max = powerLines.Length;
                        maxCount = 0;
                        if (0 < max)
                        {
                            for (i = 0; i < max; i++)
                            {
                                maxCount += powerLines[i];
                            }
                        }
                        max = earthLines.Length;

                        if (0 < max)
                        {
                            for (i = 0; i < max; i++)
                            {
                                maxCount += earthLines[i];
                            }
                        }
                        // Example: power {2}, earth {1}, height 24 gives offsets 0 and 4 plus 12,
                        // total 12, then 16 after adding l.
                        if (maxCount > 0)
                        {
                            total += l;
                        }
                        // Power strokes slant down-left from (offset+xl+cx, u) to l pixels further
                        // left; with the example, xl = 2-8 = -6, so their tops sit at cx-6 and
                        // cx-2.
                        xl = l / 2 - total / 2;
                        u = (cy - h2 / 2);
                        d = u + h2;
                        foreach (var item2 in arraysU)
                        {
                            x2 = item2 + xl + cx;
                            graphics.DrawLine(p, x2, u, x2 - l, d);
                        }
                        // Earth strokes slant down-right; with the example, xl = -2-8 = -10, so
                        // the top of the earth stroke sits at cx+2.
                        xl = l / -2 - total / 2;
                        u = (cy - h2 / 2);
                        d = u + h2;
                        foreach (var item2 in arraysD)
                        {
                            x2 = item2 + xl + cx;
                            graphics.DrawLine(p, x2, u, x2 + l, d);
                        }
                    }
                    var subscript = info.Subscript;
                    // The subscript font is a third of the item height in pixels, using the named
                    // font family.
                    using (var font = new Font(subscriptFontName, bounds.Height / 3f, GraphicsUnit.Pixel))
                    {
                        Size maxSize;
                        Size textSize;
                        var alignment = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
                        maxSize = new Size(int.MaxValue, int.MaxValue);
                        // The size from TextRenderer sets the offsets; the string itself is then
                        // drawn with Graphics.DrawString, starting centred on the mark.
                        textSize = TextRenderer.MeasureText( subscript, font, maxSize, alignment);
                        var px = (float)((float)cx - (float)textSize.Width * 0.5);
                        var py = (float)((float)cy - (float)textSize.Height * 0.5);
                        // The exact value "Top" or "Bottom" moves the text vertically by half of
                        // text height plus stroke height, clear of the strokes; any other value is
                        // taken as a compound such as a Left or Right prefix with an optional Top
                        // or Bottom suffix. subscriptAlignment must not be null, because
                        // StartsWith is called on it.
                        if (subscriptAlignment == "Top")
                        {
                            py -= (float)(textSize.Height + h2) * 0.5f;
                        }
                        else if (subscriptAlignment == "Bottom")
                        {
                            py += (float)(textSize.Height + h2) * 0.5f;
                        }
                        else
                        {
                            // Left moves the text by half of text width plus mark span, plus 2
                            // more; for example, textWidth 10 and total 16 give a shift of 15.
                            // Right uses the same half sum without the 2.
                            if (subscriptAlignment.StartsWith("Left"))
                            {
                                px -= (float)((float)(textSize.Width + total) * 0.5 + 2);
                            }
                            else if (subscriptAlignment.StartsWith("Right"))
                            {
                                px += (float)(textSize.Width + total) * 0.5f;
                            }
                            // A Top or Bottom suffix only moves the text by half its own height,
                            // less than the plain Top or Bottom case.
                            if (subscriptAlignment.EndsWith("Top"))
                            {
                                py -= (float)textSize.Height * 0.5f;
                            }
                            else if (subscriptAlignment.EndsWith("Bottom"))
                            {
                                py += (float)textSize.Height * 0.5f;
                            }
                        }
                        using (var brush = new SolidBrush(foreColor))
                        {
                            graphics.DrawString(subscript, font, brush, px, py);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws both the line and the mark (lineOnly false).
        /// </summary>
        public static void DrawArticleMarkItem(Graphics graphics, ArticleMarkInfo info, string subscriptFontName, string subscriptAlignment, Patterns.Item item, Rectangle bounds, Color foreColor, Color backColor, bool linesFlag)
        {
            DrawArticleMarkItem(graphics, info, subscriptFontName, subscriptAlignment, item, bounds, foreColor, backColor, linesFlag, false);
        }   

        /// <summary>
        /// Text size plus a caller-supplied mark width, taken as pixels without DPI scaling.
        /// </summary>
        public static Size MeasureArticleMarkItem(string text, Font font, int markWidth)
        {
            Size size;
            Size maxSize = new Size(int.MaxValue, int.MaxValue);
            var alignment = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
            size = TextRenderer.MeasureText( text, font, maxSize, alignment);
            size.Width += markWidth;

            return size;
        }

        /// <summary>
        /// Widest article-mark row over infoList, by name plus markWidth; an empty list gives 0.
        /// </summary>
        public static int MeasureArticleMarkItemMaxWidth(List<ArticleMarkInfo> infoList, Font font, int markWidth)
        {
            int maxWidth = 0;
            Size size = default(Size);
            foreach (ArticleMarkInfo info in infoList)
            {
                string name = info.Name;
                Size maxSize = new Size(int.MaxValue, int.MaxValue);
                var alignment = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
                size = TextRenderer.MeasureText( name, font, maxSize, alignment);
                size.Width += markWidth;
                if (maxWidth < size.Width)
                {
                    maxWidth = size.Width;
                }
            }
            return maxWidth;
        }

        #endregion

        #region Hatch style

        /// <summary>
        /// Hatch-style items are text only: number 0 shows a fixed label, a known number shows its
        /// style's name, and anything else draws an empty string.
        /// </summary>
        public static void DrawHatchStyleItem(Graphics graphics, HatchStyles hatchStyles, int hatchStyleNo, Font font, Rectangle bounds, Color foreColor, Color backColor)
        {
            // 0 is checked before Contains, so it always gets the fixed label.
            if (hatchStyleNo == 0)
            {
                DrawTextItem(graphics, "なし", font, bounds, foreColor, backColor, false);
                return;
            }
            // For a known style, no text is drawn when bounds has no width.
            if (hatchStyles.Contains(hatchStyleNo))
            {
                HatchStyle hatchStyle;
                Rectangle r2 = bounds;
                hatchStyle = hatchStyles[hatchStyleNo];
                if (r2.Width > 0)
                {
                    DrawTextItem(graphics, hatchStyle.Name, font, r2, foreColor, backColor, false);
                }
                return;
            }
            // Unknown numbers still go through DrawTextItem, but with empty text.
            DrawTextItem(graphics, "", font, bounds, foreColor, backColor, false);
        }

        /// <summary>
        /// Draws the given style's name; nothing at all is drawn when bounds has no width.
        /// </summary>
        public static void DrawHatchStyleItem(Graphics graphics, HatchStyle hatchStyle, Font font, Rectangle bounds, Color foreColor, Color backColor)
        {
            Rectangle r2 = bounds;
            if (r2.Width > 0)
            {
                DrawTextItem(graphics, hatchStyle.Name, font, r2, foreColor, backColor, false);
            }
        }  

        #endregion
    }
}
