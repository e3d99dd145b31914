/*
 * Flat button that closes the form it sits directly on and paints itself as a thick X. Painting
 * reads the FlatButton base's IsHot and IsMouseDown state, so hovering and pressing change the
 * glyph.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls {
    [Designer(typeof(CloseButtonDesigner))]
    public class CloseButton : FlatButton {
        public CloseButton() {
            try {
                Size = new Size(DEFAULT_SIZE, DEFAULT_SIZE);
            } catch {
                Dispose();
                throw;
            }
        }
        private const int DEFAULT_SIZE = 15;
        protected override Size DefaultSize => new Size(DEFAULT_SIZE, DEFAULT_SIZE);
        protected override void OnButtonClick(EventArgs e) {
            // Only a Form that is the direct Parent is closed; inside a panel the click does
            // nothing.
            if (Parent is Form form) {
                form.Close();
            }

            GC.KeepAlive(this);
        }
        protected override void OnPaint(PaintEventArgs e) {
            Rectangle rect = ClientRectangle;
            ControlPaint.FillRectangle(e.Graphics, rect, BackColor);
            if (IsHot) {
                ControlPaint.DrawRectangleInner(e.Graphics, rect, ForeColor);
            }

            Pen pen;
            using (pen = new Pen(ForeColor)) {
                // When pressed while hovered, the X shifts one pixel down and to the right.
                if (IsHot && IsMouseDown) {
                    rect.Offset(1, 1);
                }

                // Each stroke is three lines, the diagonal plus copies one pixel to either side;
                // at 15 by 15 this one runs from (3,3) to (11,11).
                e.Graphics.DrawLine(pen, rect.Left + 3, rect.Top + 3, rect.Right - 4, rect.Bottom - 4);
                e.Graphics.DrawLine(pen, rect.Left + 4, rect.Top + 3, rect.Right - 4, rect.Bottom - 5);
                e.Graphics.DrawLine(pen, rect.Left + 3, rect.Top + 4, rect.Right - 5, rect.Bottom - 4);

                e.Graphics.DrawLine(pen, rect.Left + 3, rect.Bottom - 4, rect.Right - 4, rect.Top + 3);
                e.Graphics.DrawLine(pen, rect.Left + 4, rect.Bottom - 4, rect.Right - 4, rect.Top + 4);
                e.Graphics.DrawLine(pen, rect.Left + 3, rect.Bottom - 5, rect.Right - 5, rect.Top + 3);
            }
        }
    }
}
