/*
 * Draws a close-style icon button on a Label and tracks the mouse to choose its visual state. hot
 * records whether the pointer is over the client area, and mouseDown records whether a left press
 * began while hot. Each mouse handler refreshes only when one of these changes, and OnPaint maps
 * them to a ButtonState passed to ControlPaint.DrawCloseIconButton.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls;

public class DockingHideButton : Label
{
    private bool hot;

    private bool mouseDown;

    /// <summary>
    /// Left empty so no base background is painted before OnPaint draws.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        ButtonState buttonState = ButtonState.Normal;
        // Disabled overrides hover and press; Pressed needs both hot and mouseDown.
        if (Enabled)
        {
            bool flag = hot;
            if (flag && mouseDown)
            {
                buttonState = ButtonState.Pressed;
            }
            else if (flag)
            {
                buttonState = ButtonState.Hot;
            }
        }
        else
        {
            buttonState = ButtonState.Disabled;
        }

        ControlPaint.DrawCloseIconButton(e.Graphics, ClientRectangle, ForeColor, BackColor, buttonState);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        bool contains = ClientRectangle.Contains(e.Location);
        if (hot != contains)
        {
            hot = contains;
            Refresh();
        }
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        base.OnMouseLeave(e);
        if (hot || mouseDown)
        {
            mouseDown = false;
            hot = false;
            Refresh();
        }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        if (e.Button == MouseButtons.Left && hot)
        {
            mouseDown = true;
            Refresh();
        }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        // Releasing also clears hot, so the button paints Normal until the next mouse move sets it
        // again.
        if (e.Button == MouseButtons.Left && mouseDown)
        {
            mouseDown = false;
            hot = false;
            Refresh();
        }
    }
}
