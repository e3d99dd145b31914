/*
 * Paints a combo box, a progress bar and an insert marker, and computes rectangles for a combo
 * box's drop-down button, its item area and a text box's inner area. Each drawing method first
 * checks whether the matching visual-style renderer is supported, and otherwise falls back to
 * classic 3D borders or plain fills. DrawComboBox and GetComboBoxItemBounds both take the button
 * rectangle from GetComboBoxButtonBounds, so a change there moves both the painted button and the
 * item area. The methods are static and keep no state between calls.
 */
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ValleLia.Forms
{
    public partial class ControlPaint
    {
        #region Method

        /// <summary>
        /// Draws the text field over the whole bounds first, then the drop-down button inside it,
        /// so the button paints over the field's right end.
        /// </summary>
        public static void DrawComboBox(Graphics graphics, Rectangle bounds, ButtonState buttonState)
        {
            Rectangle buttonBounds = GetComboBoxButtonBounds(bounds);

            if (ComboBoxRenderer.IsSupported)
            {              
                System.Windows.Forms.VisualStyles.ComboBoxState state;
                // Maps the four states one to one onto visual-style combo states; any other value
                // draws as Normal.
                switch (buttonState)
                {
                    case ButtonState.Normal:
                        state = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
                        break;
                    case ButtonState.Hot:
                        state = System.Windows.Forms.VisualStyles.ComboBoxState.Hot;
                        break;
                    case ButtonState.Pressed:
                        state = System.Windows.Forms.VisualStyles.ComboBoxState.Pressed;
                        break;
                    case ButtonState.Disabled:
                        state = System.Windows.Forms.VisualStyles.ComboBoxState.Disabled;
                        break;
                    default:
                        state = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
                        break;
                }

                ComboBoxRenderer.DrawTextBox(graphics, bounds, state);
                ComboBoxRenderer.DrawDropDownButton(graphics, buttonBounds, state);
            }
            else
            {
                System.Windows.Forms.ButtonState buttonState2;
                // Classic buttons have no hot look, so Hot draws as Normal, Pressed becomes a flat
                // pushed button and Disabled an inactive one.
                switch (buttonState)
                {
                    case ButtonState.Normal:
                        buttonState2 = System.Windows.Forms.ButtonState.Normal;
                        break;
                    case ButtonState.Hot:
                        buttonState2 = System.Windows.Forms.ButtonState.Normal;
                        break;
                    case ButtonState.Pressed:
                        buttonState2 = System.Windows.Forms.ButtonState.Flat | System.Windows.Forms.ButtonState.Pushed;
                        break;
                    case ButtonState.Disabled:
                        buttonState2 = System.Windows.Forms.ButtonState.Inactive;
                        break;
                    default:
                        buttonState2 = System.Windows.Forms.ButtonState.Normal;
                        break;
                }

                // GetComboBoxButtonBounds insets the button from this sunken border on this path.
                System.Windows.Forms.ControlPaint.DrawBorder3D(graphics, bounds, Border3DStyle.Sunken);
                System.Windows.Forms.ControlPaint.DrawComboButton(graphics, buttonBounds, buttonState2);
            }
        }

        public static Rectangle GetComboBoxButtonBounds(Rectangle bounds)
        {
            // The button width is the system vertical scroll bar width less twice what ToDevice(1)
            // returns; for a 17-pixel scroll bar and a return of 1, the button is 15 wide.
            int scrollWidth = SystemInformation.VerticalScrollBarWidth - Application.DpiHelper.ToDevice(1) * 2;
            Rectangle rectangle = new Rectangle();

            if (ComboBoxRenderer.IsSupported)
            {
                // With visual styles the button sits flush against the right edge at full height.
                rectangle.X = bounds.Right - scrollWidth;
                rectangle.Y = bounds.Y;
                rectangle.Width = scrollWidth;                
                rectangle.Height = bounds.Height;
            }
            else
            {
                // Without visual styles the button is inset by the 3D border on the right, top and
                // bottom so it stays inside the sunken frame: bounds (0,0,100,21), a 2x2 border
                // and width 15 give (83,2,15,17).
                rectangle.X = bounds.Right - scrollWidth - SystemInformation.Border3DSize.Width;

                rectangle.Y = SystemInformation.Border3DSize.Height + bounds.Top;
                rectangle.Width = scrollWidth;                
                rectangle.Height = bounds.Height - SystemInformation.Border3DSize.Height * 2;
            }

            return rectangle;
        }

        /// <summary>
        /// Top and bottom each lose one BorderSize, but the width loses one border width plus the
        /// button width. With visual styles, bounds (0,0,100,21), a 1-pixel border and a 15-wide
        /// button give (1,1,84,19), ending at x 85 where the button starts.
        /// </summary>
        public static Rectangle GetComboBoxItemBounds(Rectangle bounds)
        {
            Rectangle buttonBounds = GetComboBoxButtonBounds(bounds);
            Rectangle rectangle = new Rectangle();

            rectangle.X = SystemInformation.BorderSize.Width + bounds.X;
            rectangle.Y = SystemInformation.BorderSize.Height + bounds.Y;
            rectangle.Width = (bounds.Width - SystemInformation.BorderSize.Width) - buttonBounds.Width;
            rectangle.Height = bounds.Height - (SystemInformation.BorderSize.Height * 2);

            return rectangle;
        }

        /// <summary>
        /// Shrinks the bounds by the system BorderSize on all four sides, so (0,0,100,21) with a
        /// 1-pixel border gives (1,1,98,19).
        /// </summary>
        public static Rectangle GetTextBoxItemBounds(Rectangle bounds)
        {
            Rectangle rectangle = new Rectangle();

            rectangle.X = SystemInformation.BorderSize.Width + bounds.Left;
            rectangle.Y = SystemInformation.BorderSize.Height + bounds.Top;
            rectangle.Width = bounds.Width - SystemInformation.BorderSize.Width * 2;
            rectangle.Height = bounds.Height - (SystemInformation.BorderSize.Height * 2);

            return rectangle;
        }

        /// <summary>
        /// value is a percentage; bounds is a struct copy, so the inset and scaling below leave the
        /// caller's rectangle unchanged.
        /// </summary>
        public static void DrawProgressBar(Graphics graphics, Rectangle bounds, int value)
        {
            if (ProgressBarRenderer.IsSupported)
            {
                ProgressBarRenderer.DrawHorizontalBar(graphics, bounds);

                // The chunks go one pixel inside the track on each side.
                bounds.X = bounds.X + 1;
                bounds.Y = bounds.Y + 1;
                bounds.Width = bounds.Width - 2;
                bounds.Height = bounds.Height - 2;
                // Scales the inner width by value/100, rounding up: a 98-pixel width gives 49 at
                // 50 and 1 at 1, so any positive value shows at least a pixel, while 0 gives 0.
                // Nothing clamps value, so callers keep it within 0 to 100 to stay inside the
                // track.
                bounds.Width = (bounds.Width * value + 99) / 100;

                ProgressBarRenderer.DrawHorizontalChunks(graphics, bounds);
            }
            else
            {
                // Classic path: a one-pixel ControlDark frame, then the same inset and scaling,
                // filled with a fixed green rather than a system color.
                Color controlDark = SystemColors.ControlDark;
                DrawRectangleInner(graphics, bounds, controlDark, 1);

                bounds.X = bounds.X + 1;
                bounds.Y = bounds.Y + 1;
                bounds.Width = bounds.Width - 2;
                bounds.Height = bounds.Height - 2;
                bounds.Width = (bounds.Width * value + 99) / 100;

                var barColor = Color.FromArgb(6, 176, 37);

                // The brush is disposed as soon as the fill ends.
                using (var brush = new SolidBrush(barColor))
                {
                    graphics.FillRectangle(brush, bounds);
                }
            }
        }

        /// <summary>
        /// Fills an eight-point polygon shaped like an I-beam: full size at the two ends, narrowing
        /// to a bar between them. When vertical is true the bar runs top to bottom with flared top
        /// and bottom; otherwise it runs left to right with flared ends.
        /// </summary>
        public static void	DrawInsertLine(Graphics graphics, Rectangle bounds, bool vertical, Color color)
		{
			Point[] points = new Point[8];

			if (vertical)
			{
				// The flare depth is three eighths of the width, truncated: for Left 0 and width 8
				// the offset is 3, and the bar spans x 3 to x 4.
				int offset = (int) (bounds.Width * 0.125 * 3);

				points[0] = new Point(bounds.Left, bounds.Top);
				points[1] = new Point(bounds.Left + offset, bounds.Top + offset);
				points[2] = new Point(bounds.Left + offset, bounds.Bottom - offset - 1);
				points[3] = new Point(bounds.Left, bounds.Bottom - 1);

				points[4] = new Point(bounds.Right - 1, bounds.Bottom - 1);
				points[5] = new Point(bounds.Right - offset - 1, bounds.Bottom - offset - 1);
				points[6] = new Point(bounds.Right - offset - 1, bounds.Top + offset);
				points[7] = new Point(bounds.Right - 1, bounds.Top);
			}
			else
			{
				// The same shape turned sideways, with the offset taken from the height.
				int offset = (int) (bounds.Height * 0.125 * 3);

				points[0] = new Point(bounds.Left, bounds.Top);
				points[1] = new Point(bounds.Left + offset, bounds.Top + offset);
				points[2] = new Point(bounds.Right - offset - 1, bounds.Top + offset);
				points[3] = new Point(bounds.Right - 1, bounds.Top);

				points[4] = new Point(bounds.Right - 1, bounds.Bottom - 1);
				points[5] = new Point(bounds.Right - offset - 1, bounds.Bottom - offset - 1);
				points[6] = new Point(bounds.Left + offset, bounds.Bottom - offset - 1);
				points[7] = new Point(bounds.Left, bounds.Bottom - 1);
			}

			// Hands the points and color to this class's own FillPolygon helper.
			FillPolygon(graphics, points, color);
		}
		#endregion

		#region Field

		private static FontFamily[] fontFamilies = null;
        #endregion
    }
}
