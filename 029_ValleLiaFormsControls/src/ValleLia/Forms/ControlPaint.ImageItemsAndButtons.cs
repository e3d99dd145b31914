/*
 * Paints owner-drawn list items, line-end markers and push, combo and cell buttons onto a
 * caller-supplied Graphics, and measures image-plus-text rows so that the measured width matches
 * the painted layout. Drawing overloads that take an image key look the image up in
 * Application.SmallImages, or build it with Application.CreateSmallImageForDesigner when that list
 * is null, and then pass it on to an Image overload. Overloads that take a back color fill bounds
 * first and then delegate. Pixel sizes are scaled through Application.DpiHelper.ToDevice, and
 * button overloads draw Pressed as Hot when Application.MachineSpec.IsWindows10Later is true. Each
 * pen and brush is created per call and disposed after use, and cell buttons save and restore the
 * Graphics state around a narrowed clip.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ValleLia.Forms;

public partial class ControlPaint {
 /// <summary>
 /// Draws a horizontal line through the vertical middle of bounds, ending in a shape chosen by
 /// endOfUseName: Circle, Rect, CircleReverse, RectReverse or None, compared exactly and
 /// case-sensitively. Any other value draws one solid line across the full width. In the shaped
 /// cases the line is solid up to the shape and dashed after it with a 4-on, 2-off pattern.
 /// </summary>
 public static void DrawEndOfUseItem(
    Graphics graphics,
    String endOfUseName,
    Rectangle bounds,
    Color color
 ) {
    Pen linePen;
    Pen valvavanPen;
    int middle_x;
    int height;
    int arc;
    float width;
    Point origin = new Point();
    Point middle = new Point();
    Point end = new Point();

    height = bounds.Height;
    // arc is half the height, so every shape spans the full height of bounds; with height 20, arc
    // is 10.
    arc = height / 2;
    // Line width is one device-scaled pixel, shared by both pens.
    width = Application.DpiHelper.ToDevice(1);

    linePen = new Pen(color, width);
    valvavanPen = new Pen(color, width);
    valvavanPen.DashPattern = new float[] { 4, 2 };

    origin.X = bounds.X;
    origin.Y = bounds.Y + arc;

    // Right - 1 keeps the last drawn pixel inside bounds.
    end.X = bounds.Right - 1;
    end.Y = origin.Y;

    middle.X = (end.X + origin.X) / 2;
    middle.Y = origin.Y;

    // Offset that moves the shape right of centre. The integer division happens first, so height
    // 20 gives 20/4*3 - 10 = 5, and height 21 also gives 15 - 10 = 5.
    middle_x = height / 4 * 3 - arc;

    // Example with bounds (0,0,100,20): middle.X becomes 49 + 5 = 54. The solid line runs from 0
    // to 64 and the dashed line from 64 to 99. The right half of a 20 by 20 circle is drawn in the
    // box 44..64. Two strokes run left from 54 to 34 along the top and bottom edges, giving a cap
    // that opens to the left.
    if (endOfUseName == "Circle") {
       middle.X = middle.X + middle_x;

       graphics.DrawLine(linePen, origin.X, origin.Y, middle.X + arc, middle.Y);

       graphics.DrawLine(valvavanPen, middle.X + arc, middle.Y, end.X, end.Y);

       graphics.DrawArc(linePen, middle.X - arc, middle.Y - arc, height, height, -90, 180);
       graphics.DrawLine(linePen, middle.X, middle.Y - arc, middle.X - height, middle.Y - arc);
       graphics.DrawLine(linePen, middle.X, middle.Y + arc, middle.X - height, middle.Y + arc);
    } else if (endOfUseName == "Rect") {
       middle.X = middle.X + middle_x;

       graphics.DrawLine(linePen, origin.X, origin.Y, middle.X + arc, middle.Y);

       graphics.DrawLine(valvavanPen, middle.X + arc, middle.Y, end.X, end.Y);

       graphics.DrawLine(linePen, middle.X + arc, middle.Y - arc, middle.X + arc, middle.Y + arc);
       graphics.DrawLine(linePen, middle.X + arc, middle.Y - arc, middle.X - height, middle.Y - arc);
       graphics.DrawLine(linePen, middle.X + arc, middle.Y + arc, middle.X - height, middle.Y + arc);
    } else if (endOfUseName == "CircleReverse") {
       middle.X = middle.X + (middle_x - arc);

       graphics.DrawLine(linePen, origin.X, origin.Y, middle.X - arc, middle.Y);

       graphics.DrawLine(valvavanPen, middle.X - arc, middle.Y, end.X, end.Y);

       graphics.DrawArc(linePen, middle.X - arc, middle.Y - arc, height, height, 90, 180);
       graphics.DrawLine(linePen, middle.X, middle.Y - arc, middle.X + height, middle.Y - arc);
       graphics.DrawLine(linePen, middle.X, middle.Y + arc, middle.X + height, middle.Y + arc);
    } else if (endOfUseName == "RectReverse") {
       middle.X = middle.X + (middle_x - arc);

       graphics.DrawLine(linePen, origin.X, origin.Y, middle.X - arc, middle.Y);

       graphics.DrawLine(valvavanPen, middle.X - arc, middle.Y, end.X, end.Y);

       graphics.DrawLine(linePen, middle.X - arc, middle.Y - arc, middle.X - arc, middle.Y + arc);
       graphics.DrawLine(linePen, middle.X - arc, middle.Y - arc, middle.X + height, middle.Y - arc);
       graphics.DrawLine(linePen, middle.X - arc, middle.Y + arc, middle.X + height, middle.Y + arc);
    } else if (endOfUseName == "None") {
       graphics.DrawLine(linePen, origin.X, origin.Y, middle.X, middle.Y);

       graphics.DrawLine(valvavanPen, middle.X, middle.Y, end.X, end.Y);
    } else {
       graphics.DrawLine(linePen, origin.X, origin.Y, end.X, end.Y);
    }

    if (linePen != null)
       linePen.Dispose();

    if (valvavanPen != null)
       valvavanPen.Dispose();
 }

 /// <summary>
 /// Resolves imageKey to an image and draws it with the text through the Image overload. If the
 /// lookup yields null, that overload still reserves the image column and draws only the text.
 /// </summary>
 public static void DrawImageItem(
    Graphics graphics,
    String imageKey,
    String text,
    Font font,
    Rectangle bounds,
    Color foreColor
 ) {
    Image image;

    // When Application.SmallImages is null, the image is built by
    // Application.CreateSmallImageForDesigner instead.
    if (Application.SmallImages != null)
       image = Application.SmallImages[imageKey];
    else
       image = Application.CreateSmallImageForDesigner(imageKey);

    DrawImageItem(graphics, image, text, font, bounds, foreColor);
 }

 /// <summary>
 /// Same as the previous overload, but fills bounds with backColor before drawing the image and
 /// text on top.
 /// </summary>
 public static void DrawImageItem(
    Graphics graphics,
    String imageKey,
    String text,
    Font font,
    Rectangle bounds,
    Color foreColor,
    Color backColor
 ) {
    SolidBrush brush;
    Image image;

    if (Application.SmallImages != null)
       image = Application.SmallImages[imageKey];
    else
       image = Application.CreateSmallImageForDesigner(imageKey);

    brush = new SolidBrush(backColor);
    graphics.FillRectangle(brush, bounds);

    if (brush != null)
       brush.Dispose();

    DrawImageItem(graphics, image, text, font, bounds, foreColor);
 }

 /// <summary>
 /// Lays out one row: on the left, an image column as wide as the image plus one scaled 2-pixel
 /// margin on each side; after it, single-line text in the rest of bounds. The image is never
 /// scaled. It is cropped to its vertical middle when taller than bounds and centred when shorter,
 /// so the source and destination rectangles always end up the same size. A null image draws
 /// nothing in the column but still reserves a 16-pixel scaled width, the same as MeasureImageItem.
 /// </summary>
 public static void DrawImageItem(
    Graphics graphics,
    Image image,
    String text,
    Font font,
    Rectangle bounds,
    Color foreColor
 ) {
    int margin;
    int defaultImageSize;
    int width;
    int y;
    int bound_top;
    int bounds_center;
    int image_height;
    int image_top;
    int center;
    Rectangle srcImageRect;
    Rectangle destImageRect;
    Rectangle destTextRect;
    Size imageSize;

    imageSize = new Size();

    if (image != null)
       imageSize = image.Size;
    else {
       defaultImageSize = Application.DpiHelper.ToDevice(16);
       imageSize.Width = defaultImageSize;
       imageSize.Height = defaultImageSize;
    }

    destImageRect = new Rectangle();
    destImageRect.X = bounds.X;
    destImageRect.Y = bounds.Y;

    // width holds both margins together, e.g. 4 when ToDevice(2) returns 2. It is used again below
    // to place the text.
    margin = Application.DpiHelper.ToDevice(2);
    width = margin * 2;
    destImageRect.Width = imageSize.Width + width;
    destImageRect.Height = bounds.Height;

    if (image != null) {
       srcImageRect = new Rectangle(0, 0, imageSize.Width, imageSize.Height);

       // Crops a too-tall image to its middle rows. With a 32 px image in a 20 px row, center =
       // (32 + 1 - 20) / 2 = 6, so source rows 6 to 25 are drawn. The + 1 rounds an odd leftover
       // up: 33 in 20 gives 7.
       if (srcImageRect.Height > destImageRect.Height) {
          y = 1 - destImageRect.Height;
          center = (srcImageRect.Height + y) / 2;

          srcImageRect.Y = srcImageRect.Y + center;
          srcImageRect.Height = destImageRect.Height;
       }

       // Narrows the destination from the whole column to the image itself, inset by one margin.
       destImageRect.X = destImageRect.X + margin;
       destImageRect.Width = destImageRect.Width - width;

       // Centres a too-short image vertically. A 16 px image in a 20 px row gets image_top = (20 +
       // 1 - 16) / 2 = 2; in a 21 px row it gets 3, so the odd spare pixel goes above the image.
       if (srcImageRect.Height < destImageRect.Height) {
          image_height = 1 - srcImageRect.Height;
          image_top = (destImageRect.Height + image_height) / 2;
          destImageRect.Y = destImageRect.Y + image_top;
          destImageRect.Height = srcImageRect.Height;
       }

       // GraphicsUnit.Pixel makes srcImageRect a pixel rectangle within the image. Since both
       // rectangles now have the same size, the image is copied 1:1.
       graphics.DrawImage(image, destImageRect, srcImageRect, GraphicsUnit.Pixel);
    }

    destTextRect = new Rectangle();
    // Text starts after the full image column. Example: bounds at X 0 with width 100, a 16 px
    // image and margins of 2 give text at X 20 with width 80.
    destTextRect.X = imageSize.Width + bounds.X + width;
    destTextRect.Y = bounds.Y;

    bounds_center = bounds.Width - width;
    destTextRect.Width = bounds_center - imageSize.Width;
    destTextRect.Height = bounds.Height;

    // Nothing is drawn when the image column already fills the row. The flags keep the text on one
    // line trimmed with an ellipsis, show & literally instead of as a mnemonic, and honour the
    // Graphics clip and translation.
    if (destTextRect.Width > 0)
       TextRenderer.DrawText(graphics, text, font, destTextRect, foreColor,
          (TextFormatFlags.EndEllipsis |
          TextFormatFlags.NoPrefix |
          TextFormatFlags.SingleLine |
          TextFormatFlags.VerticalCenter |
          TextFormatFlags.PreserveGraphicsClipping |
          TextFormatFlags.PreserveGraphicsTranslateTransform));
 }

 /// <summary>
 /// Fills bounds with backColor, then draws exactly as the overload without a back color.
 /// </summary>
 public static void DrawImageItem(
    Graphics graphics,
    Image image,
    String text,
    Font font,
    Rectangle bounds,
    Color foreColor,
    Color backColor
 ) {
    SolidBrush brush;

    brush = new SolidBrush(backColor);
    graphics.FillRectangle(brush, bounds);

    if (brush != null)
       brush.Dispose();

    DrawImageItem(graphics, image, text, font, bounds, foreColor);
 }

 /// <summary>
 /// Looks the key up only in Application.SmallImages. Unlike the drawing overloads, it does not
 /// fall back to the designer image, so without a list it measures the default 16-pixel scaled
 /// square.
 /// </summary>
 public static Size MeasureImageItem(String imageKey, String text, Font font) {
    Image image = null;

    if (Application.SmallImages != null)
       image = Application.SmallImages[imageKey];

    return MeasureImageItem(image, text, font);
 }

 /// <summary>
 /// Returns the width the drawing overload needs for the row: measured text width plus image width
 /// plus both margins. The height returned is the text height alone; the image height is not taken
 /// into account.
 /// </summary>
 public static Size MeasureImageItem(Image image, String text, Font font) {
    int margin;
    int defaultImageSize;
    Size imageSize;
    Size textSize;
    Size proposedSize;

    imageSize = new Size();

    if (image != null)
       imageSize = image.Size;
    else {
       defaultImageSize = Application.DpiHelper.ToDevice(16);
       imageSize.Width = defaultImageSize;
       imageSize.Height = defaultImageSize;
    }

    // An unbounded proposed size lets the whole text be measured on one line.
    proposedSize = new Size(int.MaxValue, int.MaxValue);
    textSize = TextRenderer.MeasureText(text, font, proposedSize,
       TextFormatFlags.EndEllipsis |
       TextFormatFlags.NoPrefix |
       TextFormatFlags.SingleLine |
       TextFormatFlags.VerticalCenter);

    margin = Application.DpiHelper.ToDevice(2);
    textSize.Width = textSize.Width + imageSize.Width + (margin * 2);

    return textSize;
 }

 /// <summary>
 /// Returns the largest row width over texts. Each text is measured with a null image, that is,
 /// with the default 16-pixel scaled image column. An empty array returns 0.
 /// </summary>
 public static int MeasureImageItemMaxWidth(
    String[] texts,
    Font font
 ) {
    int i;
    int width;
    Image image = null;
    Size size;

    width = 0;
    size = new Size();

    for (i = 0; i < texts.Length; i = i + 1) {
       size = MeasureImageItem(image, texts[i], font);

       if (width < size.Width)
          width = size.Width;
    }

    return width;
 }

 /// <summary>
 /// Same as the array overload, but for a StringCollection; an empty collection returns 0.
 /// </summary>
 public static int MeasureImageItemMaxWidth(
    StringCollection texts,
    Font font
 ) {
    int width;
    String text;
    Size size;
    Image image = null;

    width = 0;
    size = new Size();

    foreach (String tempText in texts) {
       text = tempText;
       size = MeasureImageItem(image, text, font);

       if (width < size.Width)
          width = size.Width;
    }

    return width;
 }

 /// <summary>
 /// Owner-draw handler for shading-marker lists. The item index selects the marker: 0 plain line, 1
 /// two-sided arrow head, 3 upper half only, 4 upper half plus a vertical stroke, 2 filled valvavan. Any
 /// other index draws only the background and the focus rectangle. With reverse, the marker sits at
 /// the right end instead of the left.
 /// </summary>
 public static void DrawShadingMarkupArrowItem(DrawItemEventArgs e, bool reverse) {
    Pen pen;
    int defaultBoundsWidth;
    int defaultPadding;
    Color foreColor;
    Color backColor;
    int defaultTriangleSize;
    int smoothingPixel;
    int thinLinePixel;
    int halfLinePixel;
    int defaultLinePixel;
    int defaultLinePixel2;
    int defaultLinePixel3;
    int defaultLinePixel4;
    int defaultLinePixel5;
    int defaultLinePixel6;
    Point origin;
    Point middle;
    Rectangle clippedRect;

    origin = new Point();
    middle = new Point();

    foreColor = e.ForeColor;
    backColor = e.BackColor;

    // Disabled items use gray text on the control colour, whatever colours e supplies.
    if ((e.State & DrawItemState.Disabled) != 0) {
       foreColor = SystemColors.GrayText;
       backColor = SystemColors.Control;
    }

    // defaultBoundsWidth, 15 scaled pixels, is the gap left free at one end of the line.
    // defaultPadding, 2 scaled pixels, also serves as the pen width.
    defaultBoundsWidth = Application.DpiHelper.ToDevice(15);
    defaultPadding = Application.DpiHelper.ToDevice(2);

    // In both cases the line runs from origin to middle. The marker is drawn at origin when not
    // reversed and at middle when reversed, which is the end next to the 15-pixel gap.
    if (reverse) {
          origin.X = e.Bounds.X;
          origin.Y = e.Bounds.Y + (e.Bounds.Height / 2);
          middle.X = e.Bounds.Right - defaultBoundsWidth - 1;
          middle.Y = origin.Y;
    } else {
          origin.X = e.Bounds.X + defaultBoundsWidth;
          origin.Y = e.Bounds.Y + (e.Bounds.Height / 2);
          middle.X = e.Bounds.Right - 1;
          middle.Y = origin.Y;
    }

    clippedRect = e.Bounds;
    SolidBrush backBrush = new SolidBrush(backColor);
    e.Graphics.FillRectangle(backBrush, clippedRect);

    if (backBrush != null)
       backBrush.Dispose();

    if (e.Index == 0) {
       pen = new Pen(foreColor, (float)defaultPadding);
       e.Graphics.DrawLine(pen, origin, middle);

       if (pen != null)
          pen.Dispose();
    } else if (e.Index == 1 || e.Index == 3 || e.Index == 4) {
       int halfTriangleSize;
       pen = new Pen(foreColor, (float)defaultPadding);
       e.Graphics.DrawLine(pen, origin, middle);

       // Offsets in scaled pixels, from 1 up to 12, used to build the staircase below.
       smoothingPixel = Application.DpiHelper.ToDevice(1);
       thinLinePixel = Application.DpiHelper.ToDevice(2);
       defaultTriangleSize = Application.DpiHelper.ToDevice(3);
       halfLinePixel = Application.DpiHelper.ToDevice(4);
       defaultLinePixel = Application.DpiHelper.ToDevice(5);
       defaultLinePixel2 = Application.DpiHelper.ToDevice(6);
       halfTriangleSize = Application.DpiHelper.ToDevice(7);
       defaultLinePixel3 = Application.DpiHelper.ToDevice(8);
       defaultLinePixel4 = Application.DpiHelper.ToDevice(9);
       defaultLinePixel5 = Application.DpiHelper.ToDevice(10);
       defaultLinePixel6 = Application.DpiHelper.ToDevice(12);

       // Each barb is five short horizontal strokes, each one pixel further from the line than the
       // last. They span 2..4, 4..6, 6..8, 8..10 and 10..12 scaled pixels from the line end,
       // forming a slanted edge whose tip sits at that end.
       if (reverse) {
          e.Graphics.DrawLine(pen, middle.X - thinLinePixel, middle.Y - smoothingPixel, middle.X - halfLinePixel, middle.Y - smoothingPixel);
          e.Graphics.DrawLine(pen, middle.X - halfLinePixel, middle.Y - thinLinePixel, middle.X - defaultLinePixel2, middle.Y - thinLinePixel);
          e.Graphics.DrawLine(pen, middle.X - defaultLinePixel2, middle.Y - defaultTriangleSize, middle.X - defaultLinePixel3, middle.Y - defaultTriangleSize);
          e.Graphics.DrawLine(pen, middle.X - defaultLinePixel3, middle.Y - halfLinePixel, middle.X - defaultLinePixel5, middle.Y - halfLinePixel);
          e.Graphics.DrawLine(pen, middle.X - defaultLinePixel5, middle.Y - defaultLinePixel, middle.X - defaultLinePixel6, middle.Y - defaultLinePixel);
       } else {
          e.Graphics.DrawLine(pen, origin.X + thinLinePixel, origin.Y - smoothingPixel, origin.X + halfLinePixel, origin.Y - smoothingPixel);
          e.Graphics.DrawLine(pen, origin.X + halfLinePixel, origin.Y - thinLinePixel, origin.X + defaultLinePixel2, origin.Y - thinLinePixel);
          e.Graphics.DrawLine(pen, origin.X + defaultLinePixel2, origin.Y - defaultTriangleSize, origin.X + defaultLinePixel3, origin.Y - defaultTriangleSize);
          e.Graphics.DrawLine(pen, origin.X + defaultLinePixel3, origin.Y - halfLinePixel, origin.X + defaultLinePixel5, origin.Y - halfLinePixel);
          e.Graphics.DrawLine(pen, origin.X + defaultLinePixel5, origin.Y - defaultLinePixel, origin.X + defaultLinePixel6, origin.Y - defaultLinePixel);
       }

       // Index 1 repeats the staircase below the line to make a two-sided head; index 3 keeps only
       // the upper half.
       if (e.Index == 1) {
          if (reverse) {
             e.Graphics.DrawLine(pen, middle.X - thinLinePixel, middle.Y + smoothingPixel, middle.X - halfLinePixel, middle.Y + smoothingPixel);
             e.Graphics.DrawLine(pen, middle.X - halfLinePixel, middle.Y + thinLinePixel, middle.X - defaultLinePixel2, middle.Y + thinLinePixel);
             e.Graphics.DrawLine(pen, middle.X - defaultLinePixel2, middle.Y + defaultTriangleSize, middle.X - defaultLinePixel3, middle.Y + defaultTriangleSize);
             e.Graphics.DrawLine(pen, middle.X - defaultLinePixel3, middle.Y + halfLinePixel, middle.X - defaultLinePixel5, middle.Y + halfLinePixel);
             e.Graphics.DrawLine(pen, middle.X - defaultLinePixel5, middle.Y + defaultLinePixel, middle.X - defaultLinePixel6, middle.Y + defaultLinePixel);
          } else {
             e.Graphics.DrawLine(pen, origin.X + thinLinePixel, origin.Y + smoothingPixel, origin.X + halfLinePixel, origin.Y + smoothingPixel);
             e.Graphics.DrawLine(pen, origin.X + halfLinePixel, origin.Y + thinLinePixel, origin.X + defaultLinePixel2, origin.Y + thinLinePixel);
             e.Graphics.DrawLine(pen, origin.X + defaultLinePixel2, origin.Y + defaultTriangleSize, origin.X + defaultLinePixel3, origin.Y + defaultTriangleSize);
             e.Graphics.DrawLine(pen, origin.X + defaultLinePixel3, origin.Y + halfLinePixel, origin.X + defaultLinePixel5, origin.Y + halfLinePixel);
             e.Graphics.DrawLine(pen, origin.X + defaultLinePixel5, origin.Y + defaultLinePixel, origin.X + defaultLinePixel6, origin.Y + defaultLinePixel);
          }
       } else if (e.Index == 4) {
          // Index 4 closes the upper barb with a vertical stroke 12 scaled pixels from the end,
          // rising 5 pixels, which is the height of the last step.
          if (reverse)
             e.Graphics.DrawLine(pen, middle.X - defaultLinePixel6, middle.Y, middle.X - defaultLinePixel6, middle.Y - defaultLinePixel);
          else
             e.Graphics.DrawLine(pen, origin.X + defaultLinePixel6, origin.Y, origin.X + defaultLinePixel6, origin.Y - defaultLinePixel);
       }

       if (pen != null)
       pen.Dispose();
    } else if (e.Index == 2) {
       // The line is drawn first and the filled circle after it, so the circle covers the line
       // end.
       pen = new Pen(foreColor, (float)defaultPadding);
       e.Graphics.DrawLine(pen, origin, middle);

       if (pen != null)
          pen.Dispose();

       // The valvavan radius is 4 device-scaled px, centred on the line end.
       defaultTriangleSize = Application.DpiHelper.ToDevice(4);
       SolidBrush brush = new SolidBrush(foreColor);

       if (reverse)
          e.Graphics.FillEllipse(brush, middle.X - defaultTriangleSize, middle.Y - defaultTriangleSize, defaultTriangleSize * 2, defaultTriangleSize * 2);
       else
          e.Graphics.FillEllipse(brush, origin.X - defaultTriangleSize, origin.Y - defaultTriangleSize, defaultTriangleSize * 2, defaultTriangleSize * 2);

       if (brush != null)
          brush.Dispose();
    }

    // Drawn last so the focus rectangle stays on top of the marker.
    e.DrawFocusRectangle();
 }

 /// <summary>
 /// Returns Hot for Pressed when Application.MachineSpec.IsWindows10Later is true, and otherwise
 /// returns the state unchanged. The DrawButton and DrawCellButton overloads below apply the same
 /// rule inline.
 /// </summary>
 public static PushButtonState ToCorrectPushButtonState(PushButtonState state) {
    if (Application.MachineSpec.IsWindows10Later) {
       if (state == PushButtonState.Pressed)
          state = PushButtonState.Hot;
    }

    return state;
 }

 /// <summary>
 /// Maps ButtonState to PushButtonState, drawing any unlisted value as Normal. It then fills bounds
 /// with backColor and draws the text button through the PushButtonState overload.
 /// </summary>
 public static void DrawButton(
    Graphics graphics,
    Rectangle bounds,
    String text,
    Color backColor,
    ButtonState state
 ) {
    PushButtonState pbState;
    SolidBrush brush;

    pbState = state switch {
       ButtonState.Normal => PushButtonState.Normal,
       ButtonState.Hot => PushButtonState.Hot,
       ButtonState.Pressed => PushButtonState.Pressed,
       ButtonState.Disabled => PushButtonState.Disabled,
       _ => PushButtonState.Normal
    };

    brush = new SolidBrush(backColor);
    graphics.FillRectangle(brush, bounds);

    if (brush != null)
       brush.Dispose();

    DrawButton(graphics, bounds, text, pbState);
 }

 /// <summary>
 /// Draws a themed push button with the image centred in it. image must not be null, since its size
 /// is read directly.
 /// </summary>
 public static void DrawButton(
    Graphics graphics,
    Rectangle bounds,
    Image image,
    PushButtonState state
 ) {
    int imagePadding;
    int borderPadding;
    Rectangle srcImageRect;
    PushButtonState pbState;

    borderPadding = 1;
    imagePadding = Application.DpiHelper.ToDevice(1);

    // When ToDevice(1) is greater than 1, bounds shrink by the difference on every side. If it
    // returns 2, Inflate(-1, -1) takes 2 pixels off both width and height; at 1 nothing changes.
    if (imagePadding > 1) {
       int borders = borderPadding - imagePadding;
       bounds.Inflate(borders, borders);
    }

    // Centres the image in the possibly shrunk bounds: a 16 by 16 image in 24 by 24 bounds gets
    // top = 12 - 8 = 4 and left = 4. Odd leftovers are split by integer division.
    int top = (bounds.Height / 2) - (image.Height / 2);
    int left = (bounds.Width / 2) - (image.Width / 2);

    srcImageRect = new Rectangle(bounds.X + left, bounds.Y + top,
       image.Width, image.Height);

    pbState = state;

    if (Application.MachineSpec.IsWindows10Later) {
       if (state == PushButtonState.Pressed)
          pbState = PushButtonState.Hot;
    }

    // focused is false, so no focus cue is drawn. srcImageRect gives where the image is placed
    // within bounds.
    ButtonRenderer.DrawButton(graphics, bounds, image, srcImageRect, false,
       pbState);
 }

 /// <summary>
 /// Text variant of the button. The text is always drawn in SystemFonts.DefaultFont, with the same
 /// shrink and Pressed rule as the image overload.
 /// </summary>
 public static void DrawButton(
    Graphics graphics,
    Rectangle bounds,
    String text,
    PushButtonState state
 ) {
    int imagePadding;
    int borderPadding;
    PushButtonState pbState;

    borderPadding = 1;
    imagePadding = Application.DpiHelper.ToDevice(1);

    if (imagePadding > 1) {
       int borders = borderPadding - imagePadding;
       bounds.Inflate(borders, borders);
    }

    pbState = state;

    if (Application.MachineSpec.IsWindows10Later) {
       if (state == PushButtonState.Pressed)
          pbState = PushButtonState.Hot;
    }

    ButtonRenderer.DrawButton(graphics, bounds, text, SystemFonts.DefaultFont, false, pbState);
 }

 /// <summary>
 /// Empty button with the same shrink and Pressed rule. DrawImageButton uses it when no image is
 /// found.
 /// </summary>
 public static void DrawButton(
    Graphics graphics,
    Rectangle bounds,
    PushButtonState state
 ) {
    int imagePadding;
    int borderPadding;
    PushButtonState pbState;

    borderPadding = 1;
    imagePadding = Application.DpiHelper.ToDevice(1);

    if (imagePadding > 1) {
       int borders = borderPadding - imagePadding;
       bounds.Inflate(borders, borders);
    }

    pbState = state;

    if (Application.MachineSpec.IsWindows10Later) {
       if (state == PushButtonState.Pressed)
          pbState = PushButtonState.Hot;
    }

    ButtonRenderer.DrawButton(graphics, bounds, pbState);
 }

 /// <summary>
 /// Draws a combo-box drop-down button, themed when ComboBoxRenderer.IsSupported is true and in the
 /// classic style otherwise.
 /// </summary>
 public static void DrawComboButton(
    Graphics graphics,
    Rectangle bounds,
    ButtonState state
 ) {
    if (ComboBoxRenderer.IsSupported) {
       ComboBoxState cbState = state switch {
          ButtonState.Normal => ComboBoxState.Normal,
          ButtonState.Hot => ComboBoxState.Hot,
          ButtonState.Pressed => ComboBoxState.Pressed,
          ButtonState.Disabled => ComboBoxState.Disabled,
          _ => ComboBoxState.Normal
       };

       ComboBoxRenderer.DrawDropDownButton(graphics, bounds, cbState);
    } else {
       // The classic System.Windows.Forms.ButtonState has no hot value, so Hot is drawn as Normal.
       // Pressed becomes Pushed and Disabled becomes Inactive.
       System.Windows.Forms.ButtonState wfState = state switch {
          ButtonState.Normal => System.Windows.Forms.ButtonState.Normal,
          ButtonState.Hot => System.Windows.Forms.ButtonState.Normal,
          ButtonState.Pressed => System.Windows.Forms.ButtonState.Pushed,
          ButtonState.Disabled => System.Windows.Forms.ButtonState.Inactive,
          _ => System.Windows.Forms.ButtonState.Normal
       };

       System.Windows.Forms.ControlPaint.DrawComboButton(graphics, bounds, wfState);
    }
 }

 /// <summary>
 /// Resolves imageKey the same way DrawImageItem does and fills bounds with backColor. It then
 /// draws an image button, or a plain button when the lookup yields null.
 /// </summary>
 public static void DrawImageButton(
    Graphics graphics,
    Rectangle bounds,
    String imageKey,
    Color backColor,
    ButtonState state
 ) {
    PushButtonState pbState;
    SolidBrush brush;
    Image image;

    pbState = state switch {
       ButtonState.Normal => PushButtonState.Normal,
       ButtonState.Hot => PushButtonState.Hot,
       ButtonState.Pressed => PushButtonState.Pressed,
       ButtonState.Disabled => PushButtonState.Disabled,
       _ => PushButtonState.Normal
    };

    if (Application.SmallImages != null)
       image = Application.SmallImages[imageKey];
    else
       image = Application.CreateSmallImageForDesigner(imageKey);

    brush = new SolidBrush(backColor);
    graphics.FillRectangle(brush, bounds);

    if (brush != null)
       brush.Dispose();

    if (image == null)
       DrawButton(graphics, bounds, pbState);
    else
       DrawButton(graphics, bounds, image, pbState);
 }

 /// <summary>
 /// Maps ButtonState to PushButtonState, drawing unlisted values as Normal, and draws through the
 /// text cell overload.
 /// </summary>
 public static void DrawCellButton(
    Graphics graphics,
    Rectangle bounds,
    String text,
    ButtonState state
 ) {
    PushButtonState pbState = state switch {
       ButtonState.Normal => PushButtonState.Normal,
       ButtonState.Hot => PushButtonState.Hot,
       ButtonState.Pressed => PushButtonState.Pressed,
       ButtonState.Disabled => PushButtonState.Disabled,
       _ => PushButtonState.Normal
    };

    DrawCellButton(graphics, bounds, text, pbState);
 }

 /// <summary>
 /// Draws a button whose outer border falls just outside bounds and is clipped off, with the image
 /// centred on a SystemColors.Control background. image must not be null.
 /// </summary>
 public static void DrawCellButton(
    Graphics graphics,
    Rectangle bounds,
    Image image,
    PushButtonState state
 ) {
    int left;
    int top;
    PushButtonState pbState;
    GraphicsState gState;
    Rectangle innerRect;
    Rectangle srcImageRect;
    SolidBrush brush;
    Color backColor;

    // The Graphics state is saved so that Restore at the end can undo the narrowed clip; without
    // this, the caller would be left with the narrowed clip.
    gState = graphics.Save();
    graphics.IntersectClip(bounds);
    // The inflate comes after the clip is set. Bounds (10,10,20,20) become (9,9,22,22) while the
    // clip stays on the original cell, so the button's outermost ring of pixels is cut away.
    bounds.Inflate(1, 1);

    // Centring uses the inflated bounds: a 16 by 16 image in 22 by 22 gets top = 11 - 8 = 3 and
    // left = 3.
    top = (bounds.Height / 2) - (image.Height / 2);
    left = (bounds.Width / 2) - (image.Width / 2);

    srcImageRect = new Rectangle(bounds.X + left, bounds.Y + top,
       image.Width, image.Height);

    pbState = state;

    if (Application.MachineSpec.IsWindows10Later) {
       if (state == PushButtonState.Pressed)
          pbState = PushButtonState.Hot;
    }

    // The fill covers the inflated rectangle, but only the clipped cell area is actually painted.
    backColor = SystemColors.Control;
    innerRect = bounds;

    brush = new SolidBrush(backColor);
    graphics.FillRectangle(brush, innerRect);

    if (brush != null)
       brush.Dispose();

    ButtonRenderer.DrawButton(graphics, bounds, image, srcImageRect, false,
       pbState);

    graphics.Restore(gState);
 }

 /// <summary>
 /// Text version of the cell button, with the same clip, inflate and Control background; the text
 /// uses SystemFonts.DefaultFont.
 /// </summary>
 public static void DrawCellButton(
    Graphics graphics,
    Rectangle bounds,
    String text,
    PushButtonState state
 ) {
    PushButtonState pbState;
    GraphicsState gState;
    Rectangle innerRect;
    SolidBrush brush;
    Color backColor;

    gState = graphics.Save();
    graphics.IntersectClip(bounds);
    bounds.Inflate(1, 1);

    pbState = state;

    if (Application.MachineSpec.IsWindows10Later) {
       if (state == PushButtonState.Pressed)
          pbState = PushButtonState.Hot;
    }

    backColor = SystemColors.Control;
    innerRect = bounds;

    brush = new SolidBrush(backColor);
    graphics.FillRectangle(brush, innerRect);

    if (brush != null)
       brush.Dispose();

    ButtonRenderer.DrawButton(graphics, bounds, text, SystemFonts.DefaultFont, false, pbState);

    graphics.Restore(gState);
 }
}
