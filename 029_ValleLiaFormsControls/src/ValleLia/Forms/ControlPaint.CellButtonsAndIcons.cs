/*
 * Paints grid-cell buttons, small icon buttons, tab outlines, check boxes and vector glyphs as
 * static helpers on ControlPaint. The cell-button methods turn the caller's ButtonState into a
 * visual-styles PushButtonState and let DrawCellButton draw a themed button clipped to the cell.
 * They then center an arrow or an image on top of it. The icon-button methods fill a background,
 * frame it when hot or pressed, grey the glyph when disabled or nudge it one unit when pressed,
 * and then call the glyph painters. Glyph painters lay out their shapes on an 11-unit grid
 * multiplied by size / 11; the shorter overloads take that size from
 * Application.DpiHelper.ToDevice(11).
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ValleLia.Forms
{
    public partial class ControlPaint
    {
        /// <summary>
        /// Draws a themed push button that fills a cell edge to edge. The Graphics state is saved
        /// first and restored at the end, so the clip narrowing below is undone before the caller
        /// paints anything else; without the Restore, later drawing on this Graphics would stay
        /// confined to this cell.
        /// </summary>
        public static void DrawCellButton(Graphics graphics, Rectangle bounds, PushButtonState state)
        {
            GraphicsState originState = graphics.Save();
            graphics.IntersectClip(bounds);
            // The clip is set to the original bounds, then the rectangle is grown by one pixel on
            // every side, so the button's own border falls just outside the clip and is cut off. A
            // cell at (10,10) of size 20x16 draws the button at (9,9) of size 22x18, but only the
            // 20x16 area shows. Rectangle is a value type, so only this local copy changes, not
            // the caller's rectangle.
            bounds.Inflate(1, 1);

            PushButtonState adjustState = state;
            // When Application.MachineSpec.IsWindows10Later is true, a Pressed request is drawn as
            // Hot instead; every other state passes through unchanged.
            if (Application.MachineSpec.IsWindows10Later)
            {
                if (state == PushButtonState.Pressed) adjustState = PushButtonState.Hot;
            }
            // The cell is painted with the system control color before the renderer runs, so any
            // part the themed button leaves unpainted shows that color rather than whatever was
            // under the cell.
            using (Brush backBrush = new SolidBrush(SystemColors.Control))
            {
                graphics.FillRectangle(backBrush, bounds);
            }
            ButtonRenderer.DrawButton(graphics, bounds, adjustState);
            graphics.Restore(originState);
        }

        /// <summary>
        /// Draws a cell button with a downward arrow centered on it. Arrow placement uses the
        /// caller's bounds, which DrawCellButton's inflation does not alter.
        /// </summary>
        public static void DrawDropDownCellButton(Graphics graphics, Rectangle bounds, ButtonState state)
        {
            PushButtonState buttonState = PushButtonState.Normal;
            Color arrowBackgroundColor = SystemColors.ControlText;
            // Maps the caller's state onto PushButtonState; any value not listed falls through the
            // default label to Normal. Only Disabled also switches the arrow to the grey-text
            // color.
            switch (state)
            {
                default:
                case ButtonState.Normal:
                    buttonState = PushButtonState.Normal;
                    break;
                case ButtonState.Hot:
                    buttonState = PushButtonState.Hot;
                    break;
                case ButtonState.Pressed:
                    buttonState = PushButtonState.Pressed;
                    break;
                case ButtonState.Disabled:
                    buttonState = PushButtonState.Disabled;
                    arrowBackgroundColor = SystemColors.GrayText;
                    break;
            }

            // The button is painted first so the arrow lands on top of it.
            DrawCellButton(graphics, bounds, buttonState);

            // The arrow box is the ToDevice result for 11 in both directions, centered with
            // integer division. For a 30x20 cell at (0,0) and a box of 11, the box starts at
            // (9,4). Only the width goes to the icon; the height serves just for vertical
            // centering.
            int arrowAreaWidth = Application.DpiHelper.ToDevice(11);
            int arrowAreaHeight = Application.DpiHelper.ToDevice(11);
            int arrowBoundsX = bounds.X + (bounds.Width - arrowAreaWidth) / 2;
            int arrowBoundsY = bounds.Y + (bounds.Height - arrowAreaHeight) / 2;
            DrawDropDownCellIcon(graphics, arrowBackgroundColor, arrowBoundsX, arrowBoundsY, arrowAreaWidth);
        }

        /// <summary>
        /// Same state mapping, button and centered box as DrawDropDownCellButton, finished with
        /// DrawDropUpCellIcon.
        /// </summary>
        public static void DrawDropUpCellButton(Graphics graphics, Rectangle bounds, ButtonState state)
        {
            PushButtonState buttonState = PushButtonState.Normal;
            Color arrowBackgroundColor = SystemColors.ControlText;
            switch (state)
            {
                default:
                case ButtonState.Normal:
                    buttonState = PushButtonState.Normal;
                    break;
                case ButtonState.Hot:
                    buttonState = PushButtonState.Hot;
                    break;
                case ButtonState.Pressed:
                    buttonState = PushButtonState.Pressed;
                    break;
                case ButtonState.Disabled:
                    buttonState = PushButtonState.Disabled;
                    arrowBackgroundColor = SystemColors.GrayText;
                    break;
            }

            DrawCellButton(graphics, bounds, buttonState);

            int arrowAreaWidth = Application.DpiHelper.ToDevice(11);
            int arrowAreaHeight = Application.DpiHelper.ToDevice(11);
            int arrowBoundsX = bounds.X + (bounds.Width - arrowAreaWidth) / 2;
            int arrowBoundsY = bounds.Y + (bounds.Height - arrowAreaHeight) / 2;
            DrawDropUpCellIcon(graphics, arrowBackgroundColor, arrowBoundsX, arrowBoundsY, arrowAreaWidth);
        }

        /// <summary>
        /// Same state mapping, button and centered box as DrawDropDownCellButton, finished with
        /// DrawDropLeftCellIcon.
        /// </summary>
        public static void DrawDropLeftCellButton(Graphics graphics, Rectangle bounds, ButtonState state)
        {
            PushButtonState buttonState = PushButtonState.Normal;
            Color arrowBackgroundColor = SystemColors.ControlText;
            switch (state)
            {
                default:
                case ButtonState.Normal:
                    buttonState = PushButtonState.Normal;
                    break;
                case ButtonState.Hot:
                    buttonState = PushButtonState.Hot;
                    break;
                case ButtonState.Pressed:
                    buttonState = PushButtonState.Pressed;
                    break;
                case ButtonState.Disabled:
                    buttonState = PushButtonState.Disabled;
                    arrowBackgroundColor = SystemColors.GrayText;
                    break;
            }

            DrawCellButton(graphics, bounds, buttonState);

            int arrowAreaWidth = Application.DpiHelper.ToDevice(11);
            int arrowAreaHeight = Application.DpiHelper.ToDevice(11);
            int arrowBoundsX = bounds.X + (bounds.Width - arrowAreaWidth) / 2;
            int arrowBoundsY = bounds.Y + (bounds.Height - arrowAreaHeight) / 2;
            DrawDropLeftCellIcon(graphics, arrowBackgroundColor, arrowBoundsX, arrowBoundsY, arrowAreaWidth);
        }

        /// <summary>
        /// Same state mapping, button and centered box as DrawDropDownCellButton, finished with
        /// DrawDropRightCellIcon.
        /// </summary>
        public static void DrawDropRightCellButton(Graphics graphics, Rectangle bounds, ButtonState state)
        {
            PushButtonState buttonState = PushButtonState.Normal;
            Color arrowBackgroundColor = SystemColors.ControlText;
            switch (state)
            {
                default:
                case ButtonState.Normal:
                    buttonState = PushButtonState.Normal;
                    break;
                case ButtonState.Hot:
                    buttonState = PushButtonState.Hot;
                    break;
                case ButtonState.Pressed:
                    buttonState = PushButtonState.Pressed;
                    break;
                case ButtonState.Disabled:
                    buttonState = PushButtonState.Disabled;
                    arrowBackgroundColor = SystemColors.GrayText;
                    break;
            }

            DrawCellButton(graphics, bounds, buttonState);

            int arrowAreaWidth = Application.DpiHelper.ToDevice(11);
            int arrowAreaHeight = Application.DpiHelper.ToDevice(11);
            int arrowBoundsX = bounds.X + (bounds.Width - arrowAreaWidth) / 2;
            int arrowBoundsY = bounds.Y + (bounds.Height - arrowAreaHeight) / 2;
            DrawDropRightCellIcon(graphics, arrowBackgroundColor, arrowBoundsX, arrowBoundsY, arrowAreaWidth);
        }

        /// <summary>
        /// Draws a cell button showing an image looked up by key. The state is mapped the same way
        /// as for the arrow buttons, but Disabled sets no grey color here.
        /// </summary>
        public static void DrawImageCellButton(Graphics graphics, Rectangle bounds, string imageKey, ButtonState state)
        {
            PushButtonState buttonState = PushButtonState.Normal;
            switch (state)
            {
                default:
                case ButtonState.Normal:
                    buttonState = PushButtonState.Normal;
                    break;
                case ButtonState.Hot:
                    buttonState = PushButtonState.Hot;
                    break;
                case ButtonState.Pressed:
                    buttonState = PushButtonState.Pressed;
                    break;
                case ButtonState.Disabled:
                    buttonState = PushButtonState.Disabled;
                    break;
            }

            // When Application.SmallImages is null, the image comes from
            // Application.CreateSmallImageForDesigner instead of the collection. If no image
            // results, the button is drawn without one.
            Image image = Application.SmallImages != null ? Application.SmallImages[imageKey] : Application.CreateSmallImageForDesigner(imageKey);
            if (image == null)
            {
                DrawCellButton(graphics, bounds, buttonState);
            }
            else
            {
                // Image-bearing overload of DrawCellButton.
                DrawCellButton(graphics, bounds, image, buttonState);
            }
        }

        /// <summary>
        /// Outlines bounds through DrawRectangleInner with a line width of ToDevice(1).
        /// </summary>
        public static void DrawIconButtonBorder(Graphics graphics, Rectangle bounds, Color color)
        {
            DrawRectangleInner(graphics, bounds, color, Application.DpiHelper.ToDevice(1));
        }

        /// <summary>
        /// Paints a small close button in three steps: background, then a frame for Hot or Pressed,
        /// then the glyph. The frame is drawn before the Pressed offset is applied, so only the
        /// glyph moves while the frame stays in place.
        /// </summary>
        public static void DrawCloseIconButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, ButtonState state)
        {
            using (Brush backBrush = new SolidBrush(backColor))
            {
                graphics.FillRectangle(backBrush, bounds);
            }
            if (state == ButtonState.Hot || state == ButtonState.Pressed)
            {
                Rectangle bounds2 = bounds;
                DrawRectangleInner(graphics, bounds2, foreColor, Application.DpiHelper.ToDevice(1));
            }
            if (state == ButtonState.Disabled)
            {
                foreColor = SystemColors.GrayText;
            }
            else if (state == ButtonState.Pressed)
            {
                // Pressed shifts the glyph one device unit right and down. Disabled greys the
                // glyph instead and does not shift it.
                bounds.Offset(Application.DpiHelper.ToDevice(1), Application.DpiHelper.ToDevice(1));
            }
            // The glyph is square, sized by the smaller side and anchored at the top-left corner
            // rather than centered. A 16x12 button gives a 12-unit glyph flush with its left edge.
            DrawCloseIcon(graphics, foreColor, bounds.X, bounds.Y, System.Math.Min(bounds.Width, bounds.Height));
        }

        /// <summary>
        /// Uses the same background, frame, grey and press offset steps as DrawCloseIconButton.
        /// When pushed is true it draws the upright pushed-pin glyph; otherwise it draws the
        /// sideways pin.
        /// </summary>
        public static void DrawPinIconButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, bool pushed, ButtonState state)
        {
            using (Brush backBrush = new SolidBrush(backColor))
            {
                graphics.FillRectangle(backBrush, bounds);
            }
            if (state == ButtonState.Hot || state == ButtonState.Pressed)
            {
                Rectangle bounds2 = bounds;
                DrawRectangleInner(graphics, bounds2, foreColor, Application.DpiHelper.ToDevice(1));
            }
            if (state == ButtonState.Disabled)
            {
                foreColor = SystemColors.GrayText;
            }
            else if (state == ButtonState.Pressed)
            {
                bounds.Offset(Application.DpiHelper.ToDevice(1), Application.DpiHelper.ToDevice(1));
            }
            if (pushed)
            {
                DrawPushedPinIcon(graphics, foreColor, bounds.X, bounds.Y, System.Math.Min(bounds.Width, bounds.Height));
            }
            else
            {
                DrawPinIcon(graphics, foreColor, bounds.X, bounds.Y, System.Math.Min(bounds.Width, bounds.Height));
            }
        }

        /// <summary>
        /// Scroll-arrow button that goes through the same background, frame, grey and press offset
        /// steps as the other icon buttons.
        /// </summary>
        public static void DrawScrollIconButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, ScrollButton direction, ButtonState state)
        {
            // One device unit, used both as the press shift and as the arrow's inset.
            int offset = Application.DpiHelper.ToDevice(1);
            using (Brush backBrush = new SolidBrush(backColor))
            {
                graphics.FillRectangle(backBrush, bounds);
            }
            if (state == ButtonState.Hot || state == ButtonState.Pressed)
            {
                Rectangle bounds2 = bounds;
                DrawRectangleInner(graphics, bounds2, foreColor, Application.DpiHelper.ToDevice(1));
            }
            if (state == ButtonState.Disabled)
            {
                foreColor = SystemColors.GrayText;
            }
            else if (state == ButtonState.Pressed)
            {
                bounds.Offset(offset, offset);
            }
            // Each arrow gets a square box inset by offset on every side, so a 16x16 button with
            // offset 1 gives a 14-unit box at (X+1, Y+1). Only Up, Down, Left and Right are
            // matched, so any other ScrollButton value, such as All, leaves just the background
            // and frame.
            switch (direction)
            {
                case ScrollButton.Up:
                    {
                        int arrowAreaWidth = System.Math.Min(bounds.Width, bounds.Height) - offset * 2;
                        // Here arrowBoundsX holds the vertical position and is passed as the y
                        // argument.
                        int arrowBoundsX = bounds.Y + offset;
                        DrawUpArrowIcon(graphics, foreColor, bounds.X + offset, arrowBoundsX, arrowAreaWidth);
                        break;
                    }
                case ScrollButton.Down:
                    {
                        int arrowAreaWidth2 = System.Math.Min(bounds.Width, bounds.Height) - offset * 2;
                        int arrowBoundsY = bounds.Y + offset;
                        DrawDownArrowIcon(graphics, foreColor, bounds.X + offset, arrowBoundsY, arrowAreaWidth2);
                        break;
                    }
                case ScrollButton.Left:
                    {
                        int arrowAreaWidth3 = System.Math.Min(bounds.Width, bounds.Height) - offset * 2;
                        int arrowBoundsY2 = bounds.Y + offset;
                        DrawLeftArrowIcon(graphics, foreColor, bounds.X + offset, arrowBoundsY2, arrowAreaWidth3);
                        break;
                    }
                case ScrollButton.Right:
                    {
                        int arrowAreaWidth4 = System.Math.Min(bounds.Width, bounds.Height) - offset * 2;
                        int arrowBoundsY3 = bounds.Y + offset;
                        DrawRightArrowIcon(graphics, foreColor, bounds.X + offset, arrowBoundsY3, arrowAreaWidth4);
                        break;
                    }
            }
        }

        /// <summary>
        /// Drop-down arrow button with the same inset box as DrawScrollIconButton. When Pressed,
        /// the box itself moves one unit right and down before its size is computed.
        /// </summary>
        public static void DrawDropDownIconButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, ButtonState state)
        {
            int offset = Application.DpiHelper.ToDevice(1);
            using (Brush backBrush = new SolidBrush(backColor))
            {
                graphics.FillRectangle(backBrush, bounds);
            }
            if (state == ButtonState.Hot || state == ButtonState.Pressed)
            {
                Rectangle bounds2 = bounds;
                DrawRectangleInner(graphics, bounds2, foreColor, Application.DpiHelper.ToDevice(1));
            }
            if (state == ButtonState.Disabled)
            {
                foreColor = SystemColors.GrayText;
            }
            else if (state == ButtonState.Pressed)
            {
                bounds.Offset(offset, offset);
            }
            int arrowAreaWidth = System.Math.Min(bounds.Width, bounds.Height) - offset * 2;
            int arrowBoundsY = bounds.Y + offset;
            DrawDropDownIcon(graphics, foreColor, bounds.X + offset, arrowBoundsY, arrowAreaWidth);
        }

        /// <summary>
        /// Draws a tab with chamfered outer corners as three filled polygons. points is a 12-point
        /// closed outline: 0 to 5 trace the outer edge from the open side around the chamfered end
        /// and back, and 6 to 11 retrace that path moved inward by dX. Filling all 12 points
        /// therefore gives an edge band dX thick.
        /// </summary>
        public static void DrawTabItem(Graphics graphics, Rectangle bounds, Color tabColor, Color underColor, Color edgeColor, TabAlignment alignment)
        {
            Point[] points = new Point[12];
            // dY is the chamfer depth, twice ToDevice(1), and dX ends up one less than
            // ToDevice(1). If ToDevice(1) returns 1, dX is 0 and dY is 2; if it returns 2, dX is 1
            // and dY is 4.
            int dX = Application.DpiHelper.ToDevice(1);
            int dY = dX * 2;
            dX--;
            // Bottom mirrors the Top layout vertically, and Left and Right turn it sideways, so
            // the chamfered end always faces away from the side the tab is attached to.
            switch (alignment)
            {
                // With bounds (0,0,40,20), dX 0 and dY 2, the outer points run (0,19), (0,2),
                // (2,0), (37,0), (39,2), (39,19).
                case TabAlignment.Top:
                    points[0] = new Point(bounds.Left, bounds.Bottom - 1);
                    points[1] = new Point(bounds.Left, bounds.Top + dY);
                    points[2] = new Point(bounds.Left + dY, bounds.Top);
                    points[3] = new Point(bounds.Right - dY - 1, bounds.Top);
                    points[4] = new Point(bounds.Right - 1, bounds.Top + dY);
                    points[5] = new Point(bounds.Right - 1, bounds.Bottom - 1);
                    points[6] = new Point(bounds.Right - dX - 1, bounds.Bottom - 1);
                    points[7] = new Point(bounds.Right - dX - 1, bounds.Top + dX + dY);
                    points[8] = new Point(bounds.Right - dX - dY - 1, bounds.Top + dX);
                    points[9] = new Point(bounds.Left + dX + dY, bounds.Top + dX);
                    points[10] = new Point(bounds.Left + dX, bounds.Top + dX + dY);
                    points[11] = new Point(bounds.Left + dX, bounds.Bottom - 1);
                    break;
                case TabAlignment.Bottom:
                    points[0] = new Point(bounds.Left, bounds.Top);
                    points[1] = new Point(bounds.Left, bounds.Bottom - dY - 1);
                    points[2] = new Point(bounds.Left + dY, bounds.Bottom - 1);
                    points[3] = new Point(bounds.Right - dY - 1, bounds.Bottom - 1);
                    points[4] = new Point(bounds.Right - 1, bounds.Bottom - dY - 1);
                    points[5] = new Point(bounds.Right - 1, bounds.Top);
                    points[6] = new Point(bounds.Right - dX - 1, bounds.Top);
                    points[7] = new Point(bounds.Right - dX - 1, bounds.Bottom - dX - dY - 1);
                    points[8] = new Point(bounds.Right - dX - dY - 1, bounds.Bottom - dX - 1);
                    points[9] = new Point(bounds.Left + dX + dY, bounds.Bottom - dX - 1);
                    points[10] = new Point(bounds.Left + dX, bounds.Bottom - dX - dY - 1);
                    points[11] = new Point(bounds.Left + dX, bounds.Top);
                    break;
                case TabAlignment.Left:
                    points[0] = new Point(bounds.Right - 1, bounds.Top);
                    points[1] = new Point(bounds.Left + dY, bounds.Top);
                    points[2] = new Point(bounds.Left, bounds.Top + dY);
                    points[3] = new Point(bounds.Left, bounds.Bottom - dY - 1);
                    points[4] = new Point(bounds.Left + dY, bounds.Bottom - 1);
                    points[5] = new Point(bounds.Right - 1, bounds.Bottom - 1);
                    points[6] = new Point(bounds.Right - 1, bounds.Bottom - dX - 1);
                    points[7] = new Point(bounds.Left + dX + dY, bounds.Bottom - dX - 1);
                    points[8] = new Point(bounds.Left + dX, bounds.Bottom - dX - dY - 1);
                    points[9] = new Point(bounds.Left + dX, bounds.Top + dX + dY);
                    points[10] = new Point(bounds.Left + dX + dY, bounds.Top + dX);
                    points[11] = new Point(bounds.Right - 1, bounds.Top + dX);
                    break;
                case TabAlignment.Right:
                    points[0] = new Point(bounds.Left, bounds.Top);
                    points[1] = new Point(bounds.Right - dY - 1, bounds.Top);
                    points[2] = new Point(bounds.Right - 1, bounds.Top + dY);
                    points[3] = new Point(bounds.Right - 1, bounds.Bottom - dY - 1);
                    points[4] = new Point(bounds.Right - dY - 1, bounds.Bottom - 1);
                    points[5] = new Point(bounds.Left, bounds.Bottom - 1);
                    points[6] = new Point(bounds.Left, bounds.Bottom - dX - 1);
                    points[7] = new Point(bounds.Right - dX - dY - 1, bounds.Bottom - dX - 1);
                    points[8] = new Point(bounds.Right - dX - 1, bounds.Bottom - dX - dY - 1);
                    points[9] = new Point(bounds.Right - dX - 1, bounds.Top + dX + dY);
                    points[10] = new Point(bounds.Right - dX - dY - 1, bounds.Top + dX);
                    points[11] = new Point(bounds.Left, bounds.Top + dX);
                    break;
            }
            // borderPoints (points 0, 1, 4, 5) is the tab body below the chamfer line. lastPoints
            // (points 1 to 4) is the trapezoid between that line and the outer end. In the Top
            // example the body spans y 2 to 19 and the trapezoid spans y 0 to 2.
            Point[] borderPoints = new Point[4]
            {
                points[0],
                points[1],
                points[4],
                points[5]
            };
            Point[] lastPoints = new Point[4]
            {
                points[1],
                points[2],
                points[3],
                points[4]
            };
            // Order matters: body and end are filled first and the outline last, so the edge color
            // lies over the seam where the two fills meet.
            FillPolygon(graphics, borderPoints, tabColor);
            FillPolygon(graphics, lastPoints, underColor);
            FillPolygon(graphics, points, edgeColor);
        }

        /// <summary>
        /// Single-fill overload in which the chamfered end gets the same color as the body.
        /// </summary>
        public static void DrawTabItem(Graphics graphics, Rectangle bounds, Color tabColor, Color edgeColor, TabAlignment alignment)
        {
            ControlPaint.DrawTabItem(graphics, bounds, tabColor, tabColor, edgeColor, alignment);
        }

        /// <summary>
        /// Centers the themed check-box glyph in bounds; a 20x20 cell and a 13x13 glyph put it 3
        /// pixels in from the left and the top. If the glyph is larger than bounds, the offsets go
        /// negative and it spills over the edges.
        /// </summary>
        public static void DrawCheckBox(Graphics graphics, Rectangle bounds, System.Windows.Forms.VisualStyles.CheckBoxState checkBoxState)
        {
            Size glyphSize = CheckBoxRenderer.GetGlyphSize(graphics, checkBoxState);
            Point location = default(Point);
            int nX = (bounds.Width - glyphSize.Width) / 2;
            location.X = bounds.X + nX;
            int nY = (bounds.Height - glyphSize.Height) / 2;
            location.Y = bounds.Y + nY;
            CheckBoxRenderer.DrawCheckBox(graphics, location, checkBoxState);
        }

        /// <summary>
        /// Combines check state and button state into one of twelve CheckBoxState values.
        /// Indeterminate maps to the Mixed states, Checked to the Checked states, and anything else
        /// to the Unchecked states. Within each group Disabled is tested first, then Pressed, then
        /// Hot, and every remaining state becomes Normal.
        /// </summary>
        public static void DrawCheckBox(Graphics graphics, Rectangle bounds, CheckState checkState, ButtonState state)
        {
            System.Windows.Forms.VisualStyles.CheckBoxState checkBoxState = System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal;
            if (checkState == CheckState.Indeterminate)
            {
                if (state == ButtonState.Disabled)
                {
                    checkBoxState = System.Windows.Forms.VisualStyles.CheckBoxState.MixedDisabled;
                }
                else if (state == ButtonState.Pressed)
                {
                    checkBoxState = System.Windows.Forms.VisualStyles.CheckBoxState.MixedPressed;
                }
                else
                {
                    checkBoxState = (state != ButtonState.Hot) ? System.Windows.Forms.VisualStyles.CheckBoxState.MixedNormal : System.Windows.Forms.VisualStyles.CheckBoxState.MixedHot;
                }
            }
            else if (checkState == CheckState.Checked)
            {
                if (state == ButtonState.Disabled)
                {
                    checkBoxState = System.Windows.Forms.VisualStyles.CheckBoxState.CheckedDisabled;
                }
                else if (state == ButtonState.Pressed)
                {
                    checkBoxState = System.Windows.Forms.VisualStyles.CheckBoxState.CheckedPressed;
                }
                else
                {
                    checkBoxState = (state != ButtonState.Hot) ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal : System.Windows.Forms.VisualStyles.CheckBoxState.CheckedHot;
                }
            }
            else if (state == ButtonState.Disabled)
            {
                checkBoxState = System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled;
            }
            else if (state == ButtonState.Pressed)
            {
                checkBoxState = System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedPressed;
            }
            else
            {
                checkBoxState = (state != ButtonState.Hot) ? System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedHot;
            }
            ControlPaint.DrawCheckBox(graphics, bounds, checkBoxState);
        }

        /// <summary>
        /// Draws at the size ToDevice(11), which makes ascale ToDevice(11) / 11.
        /// </summary>
        public static void DrawDropDownIcon(Graphics graphics, Color color, int x, int y)
        {
            DrawDropDownIcon(graphics, color, x, y, Application.DpiHelper.ToDevice(11));
        }

        /// <summary>
        /// Fills a downward-pointing triangle laid out on an 11-unit grid scaled by ascale = size /
        /// 11. x and y are first moved to the tip at grid point (5,7), rounded to whole pixels, and
        /// the base sits half-width above the tip.
        /// </summary>
        public static void DrawDropDownIcon(Graphics graphics, Color color, int x, int y, int size)
        {
            float ascale = size / 11f;
            x += (int)System.Math.Round(ascale * 5.0);
            y += (int)System.Math.Round(ascale * 7.0);
            // Half-width is (-1 - (int)(-9 * ascale)) / 2, where the cast truncates toward zero.
            // Size 11 at (0,0) gives (-1 + 9) / 2 = 4: base (1,3) to (9,3), tip (5,7). Size 22
            // gives (-1 + 18) / 2 = 8, tip (10,14), base (2,6) to (18,6).
            int width = (0 - 1 - (int)(ascale * -9.0)) / 2;
            Point[] points = new Point[3];
            int ya2 = y - width;
            points[0] = new Point(x - width, ya2);
            points[1] = new Point(width + x, ya2);
            points[2] = new Point(x, y);
            FillPolygon(graphics, points, color);
        }

        /// <summary>
        /// Draws at the size ToDevice(11).
        /// </summary>
        public static void DrawPinIcon(Graphics graphics, Color color, int x, int y)
        {
            DrawPinIcon(graphics, color, x, y, Application.DpiHelper.ToDevice(11));
        }

        /// <summary>
        /// Strokes a pin lying on its side with the needle pointing left, using a pen ascale wide
        /// whose square caps extend each line half a pen width past its ends. At size 11 at the
        /// origin: collar at x 4 from y 2 to 8, head box from x 4 to 9 between y 3 and 7 with an
        /// inner line at y 6, and the needle along y 5 from x 1 to the collar.
        /// </summary>
        public static void DrawPinIcon(Graphics graphics, Color color, int x, int y, int size)
        {
            float ascale = size / 11f;
            using (Pen pen = new Pen(color, ascale)
            {
                StartCap = LineCap.Square,
                EndCap = LineCap.Square
            })
            {
                float left = x;
                float top = y;
                float stemX = (float)(ascale * 4.0 + left);
                graphics.DrawLine(pen, stemX, (float)(ascale * 2.0 + top), stemX, (float)(ascale * 8.0 + top));
                float headBottom = (float)(ascale * 7.0 + top);
                float headRight = (float)(ascale * 9.0 + left);
                float headTop = (float)(ascale * 3.0 + top);
                graphics.DrawLine(pen, headRight, headTop, headRight, headBottom);
                graphics.DrawLine(pen, stemX, headTop, headRight, headTop);
                float innerY = (float)(ascale * 6.0 + top);
                graphics.DrawLine(pen, stemX, innerY, headRight, innerY);
                graphics.DrawLine(pen, stemX, headBottom, headRight, headBottom);
                float needleY = (float)(ascale * 5.0 + top);
                graphics.DrawLine(pen, (float)((double)left + (double)ascale), needleY, stemX, needleY);
            }
        }

        /// <summary>
        /// Draws at the size ToDevice(11).
        /// </summary>
        public static void DrawPushedPinIcon(Graphics graphics, Color color, int x, int y)
        {
            DrawPushedPinIcon(graphics, color, x, y, Application.DpiHelper.ToDevice(11));
        }

        /// <summary>
        /// Strokes an upright pin with the needle pointing down, on the same scaled grid and pen.
        /// At size 11: a top line at y 1 from x 3 to 7, a base line at y 6 from x 2 to 8, verticals
        /// at x 3, 6 and 7 joining them, and the needle at x 5 from y 6 to 9.
        /// </summary>
        public static void DrawPushedPinIcon(Graphics graphics, Color color, int x, int y, int size)
        {
            float ascale = size / 11f;
            using (Pen pen = new Pen(color, ascale)
            {
                StartCap = LineCap.Square,
                EndCap = LineCap.Square
            })
            {
                float left = x;
                float top = y;
                float headTop = (float)((double)top + (double)ascale);
                float headRight = (float)(ascale * 7.0 + left);
                float headLeft = (float)(ascale * 3.0 + left);
                graphics.DrawLine(pen, headLeft, headTop, headRight, headTop);
                // middleOffset is used twice, as the base line's y offset and as the middle
                // vertical's x offset, so both sit 6 grid units in.
                double middleOffset = ascale * 6.0;
                float baseY = (float)(top + middleOffset);
                graphics.DrawLine(pen, (float)(ascale * 2.0 + left), baseY, (float)(ascale * 8.0 + left), baseY);
                graphics.DrawLine(pen, headLeft, headTop, headLeft, baseY);
                float middleX = (float)(left + middleOffset);
                graphics.DrawLine(pen, middleX, headTop, middleX, baseY);
                graphics.DrawLine(pen, headRight, headTop, headRight, baseY);
                float needleX = (float)(ascale * 5.0 + left);
                graphics.DrawLine(pen, needleX, baseY, needleX, (float)(ascale * 9.0 + top));
            }
        }

        /// <summary>
        /// Close glyph at the size ToDevice(11); the sized overload does the drawing.
        /// </summary>
        public static void DrawCloseIcon(Graphics graphics, Color color, int x, int y)
        {
            DrawCloseIcon(graphics, color, x, y, Application.DpiHelper.ToDevice(11));
        }
    }
}
