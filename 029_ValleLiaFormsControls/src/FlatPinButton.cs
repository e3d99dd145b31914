/*
 * Paints a pin icon button on a Label that shows the Pushed on/off state along with hover and
 * press feedback. The mouse handlers maintain hot and mouseDown and refresh only when one changes.
 * OnPaint passes Pushed and the ButtonState derived from those flags and Enabled to
 * ControlPaint.DrawPinIconButton. Pushed changes only through its setter; none of the mouse
 * handlers toggle it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls;

public class FlatPinButton : Label
{
    private bool hot;

    private bool mouseDown;

    private bool pushed;

    /// <summary>
    /// The setter repaints on every assignment, even if the value is unchanged.
    /// </summary>
    public bool Pushed
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return pushed;
        }

        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            pushed = value;
            Refresh();
        }
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        ButtonState buttonState = ButtonState.Normal;
        // Disabled overrides hover and press; Pressed needs both hot and mouseDown, and Pushed is
        // drawn independently of this state.
        if (Enabled)
        {
            bool isHot = hot;
            if (isHot && mouseDown)
            {
                buttonState = ButtonState.Pressed;
            }
            else if (isHot)
            {
                buttonState = ButtonState.Hot;
            }
        }
        else
        {
            buttonState = ButtonState.Disabled;
        }

        bool isPushed = pushed;
        ControlPaint.DrawPinIconButton(e.Graphics, ClientRectangle, ForeColor, BackColor, isPushed, buttonState);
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
        // A press registers only with the left button while the pointer is over the control; other
        // buttons leave the state alone.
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
