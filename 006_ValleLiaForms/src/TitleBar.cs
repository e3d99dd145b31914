/*
 * Draws a custom title bar for its top-level form and turns mouse input on it into window
 * commands. HitTest maps a point to a region code, and the mouse handlers and OnPaint share that
 * code through hotButtonIndex (under the pointer) and pushedButtonIndex (under a left press). The
 * codes are -1 outside, 1 for the left icon square, 2 to 4 for close, maximize/restore and
 * minimize from the right edge, 5 for the top sizing strip, and 0 for the rest. A button acts only
 * when it is released while still under the pointer. Presses on region 0 or 5 start a move or a
 * top-edge resize, through Windows where user32 exists and through OnMouseMove otherwise.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Forms {
  public class TitleBar : Panel {
    /// <summary>
    /// Backing fields for the two properties below; only the property setters repaint, so the title
    /// text is laid out again.
    /// </summary>
    public int quickAccessToolBarWidth;
    public bool quickAccessToolBarToRight;
    public const int ButtonWidth = 46;
    public const int ButtonHeight = 28;

    /// <summary>
    /// Region code under the pointer, or -1 when the pointer is outside; it picks the hover colours
    /// in OnPaint.
    /// </summary>
    private int hotButtonIndex;
    /// <summary>
    /// Region code that got the left press, or -1; it is cleared on release and when the pointer
    /// leaves.
    /// </summary>
    private int pushedButtonIndex;

    [DllImport("user32.dll")]
    private static extern IntPtr SetCapture(IntPtr hWnd);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool ReleaseCapture();

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool PostMessageW(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    // Where user32 is missing (Mono), the title bar moves (0) or top-edge sizes (5) the form itself:
    // the region pressed, the pointer's screen point and the form's bounds at the press.
    private int managedDragIndex = -1;
    private Point managedDragStart;
    private Rectangle managedDragBounds;

    /// <summary>
    /// Lets Windows run its modal move or size loop (WM_SYSCOMMAND); without user32 the drag is
    /// followed in OnMouseMove instead.
    /// </summary>
    private void StartSysCommandDrag(Form form, int command, int index) {
      try {
        // The form takes the capture and releases it at once, so no window holds the mouse when
        // the posted command starts its loop.
        SetCapture(form.Handle);
        ReleaseCapture();
        PostMessageW(form.Handle, 0x112, new IntPtr(command), IntPtr.Zero);
        return;
      }
      catch (DllNotFoundException) {
      }
      catch (EntryPointNotFoundException) {
      }
      // The managed fallback runs only for a normal window, so a maximized or minimized form is
      // not moved or sized. OnMouseUp clears the drag and the capture.
      if (form.WindowState == FormWindowState.Normal) {
        managedDragIndex = index;
        managedDragStart = Control.MousePosition;
        managedDragBounds = form.Bounds;
        Capture = true;
      }
    }

    public TitleBar() {
      // If any setter throws, the half-built control is disposed and the exception is rethrown.
      try {
        DoubleBuffered = true;
        ResizeRedraw = true;
        Dock = DockStyle.Top;
        // The extra device-scaled 8 pixels on top of the system caption height are the same band
        // that is cut off the top when the form is maximized.
        Height = ValleLia.Application.DpiHelper.ToDevice(8) + SystemInformation.CaptionHeight;
        BackColor = SystemColors.ControlLightLight;
        ForeColor = SystemColors.ControlText;
        hotButtonIndex = -1;
        pushedButtonIndex = -1;
      }
      catch {
        Dispose(true);
        throw;
      }
    }

    public int QuickAccessToolBarWidth {
      get => quickAccessToolBarWidth;
      set {
        quickAccessToolBarWidth = value;
        Invalidate();
      }
    }

    public bool QuickAccessToolBarToRight {
      get => quickAccessToolBarToRight;
      set {
        quickAccessToolBarToRight = value;
        Invalidate();
      }
    }

    /// <summary>
    /// The toolbar's top-left point: flush left after the icon square, or ending at the left edge
    /// of the three caption buttons. It is centred vertically in the same band OnPaint uses, which
    /// moves down 8 device pixels when the form is maximized.
    /// </summary>
    public Point GetQuickAccessToolBarLocation(int quickAccessToolBarHeight) {
      Point point = new Point(0, 0);
      Form topForm = TopLevelControl as Form;
      if (topForm == null) {
        return point;
      }
      Rectangle clientRectangle = ClientRectangle;
      if (topForm.WindowState == FormWindowState.Maximized) {
        clientRectangle.Y += ValleLia.Application.DpiHelper.ToDevice(8);
        clientRectangle.Height -= ValleLia.Application.DpiHelper.ToDevice(8);
      }
      if (quickAccessToolBarToRight) {
        int deviceWidth = ValleLia.Application.DpiHelper.ToDevice(ButtonWidth);
        // For example, with a 1000-pixel client width, a 46-pixel device button width and a
        // 120-wide toolbar, the buttons start at 862 and the toolbar at 742.
        int buttonsLeft = clientRectangle.Right - (deviceWidth * 3);
        point.X = buttonsLeft - quickAccessToolBarWidth;
      }
      else {
        int iconAreaWidth = 0;
        if (topForm.Icon != null) {
          // The icon area is a square as wide as the full bar height, the same width HitTest and
          // OnPaint use.
          iconAreaWidth = ClientRectangle.Height;
        }
        point.X = clientRectangle.X + iconAreaWidth;
      }
      int offsetY = (clientRectangle.Height - quickAccessToolBarHeight) / 2;
      point.Y = clientRectangle.Y + offsetY;
      return point;
    }

    /// <summary>
    /// Left empty because OnPaint fills the whole client area itself; this avoids a second fill
    /// that could flicker.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e) {
    }

    protected override void OnPaint(PaintEventArgs e) {
      Rectangle bounds = ClientRectangle;
      ControlPaint.FillRectangle(e.Graphics, bounds, BackColor);
      Form form = TopLevelControl as Form;
      if (form == null) {
        return;
      }
      // The bar is drawn as inactive only when neither the form nor any form it owns holds the
      // focus, so an open owned dialog keeps the caption active.
      bool inactive = !form.ContainsFocus;
      if (inactive) {
        foreach (Form ownedForm in form.OwnedForms) {
          if (ownedForm.ContainsFocus) {
            inactive = false;
            break;
          }
        }
      }
      if (form.WindowState == FormWindowState.Maximized) {
        bounds.Y += ValleLia.Application.DpiHelper.ToDevice(8);
        bounds.Height -= ValleLia.Application.DpiHelper.ToDevice(8);
      }
      int buttonWidth = ValleLia.Application.DpiHelper.ToDevice(ButtonWidth);
      int buttonHeight = ValleLia.Application.DpiHelper.ToDevice(ButtonHeight);
      int iconAreaWidth = 0;
      if (form.Icon != null) {
        iconAreaWidth = ClientRectangle.Height;
        int iconSize = ValleLia.Application.DpiHelper.ToDevice(16);
        int iconTop = bounds.Y + (bounds.Height - iconSize) / 2;
        Rectangle iconRectangle = new Rectangle(bounds.X + ((iconAreaWidth - iconSize) / 2), iconTop, iconSize, iconSize);
        e.Graphics.DrawIcon(form.Icon, iconRectangle);
      }
      // The title takes the width left after three buttons, the icon square and the toolbar. With
      // width 1000, buttons 46, icon 39 and toolbar 120 it is 703 wide from x 159. When the
      // toolbar is on the right, x moves back to 39, so the text ends at 742, where the toolbar
      // begins.
      int textWidth = ((bounds.Width - (buttonWidth * 3)) - iconAreaWidth) - quickAccessToolBarWidth;
      int textLeft = (bounds.X + quickAccessToolBarWidth) + iconAreaWidth;
      Rectangle layoutRectangle = new Rectangle(textLeft, bounds.Y, textWidth, bounds.Height);
      if (quickAccessToolBarToRight) {
        layoutRectangle.X -= quickAccessToolBarWidth;
      }
      StringFormat format = new StringFormat();
      format.FormatFlags = StringFormatFlags.NoWrap;
      format.Trimming = StringTrimming.EllipsisCharacter;
      format.Alignment = StringAlignment.Center;
      format.LineAlignment = StringAlignment.Center;
      Color textColor = ForeColor;
      if (inactive) {
        textColor = SystemColors.GrayText;
      }
      Brush brush = new SolidBrush(textColor);
      e.Graphics.DrawString(form.Text, SystemFonts.CaptionFont, brush, layoutRectangle, format);
      brush?.Dispose();

      int buttonTop = bounds.Y + (bounds.Height - buttonHeight) / 2;
      Rectangle buttonRectangle = new Rectangle(bounds.Right - buttonWidth, buttonTop, buttonWidth, buttonHeight);
      int imageSize = ValleLia.Application.DpiHelper.ToDevice(16);
      int imageTop = buttonRectangle.Y + (buttonRectangle.Height - imageSize) / 2;
      int imageLeft = buttonRectangle.X + (buttonRectangle.Width - imageSize) / 2;
      Rectangle imageRectangle = new Rectangle(imageLeft, imageTop, imageSize, imageSize);
      // The close button is the rightmost slot. A darker fill shows a press held on it, a lighter
      // red shows hover with no press, and a press held on another region shows no highlight.
      int pushedIndex = pushedButtonIndex;
      if (pushedIndex == 2 && hotButtonIndex == 2) {
        ControlPaint.FillRectangle(e.Graphics, buttonRectangle, Color.FromArgb(255, 241, 112, 122));
        e.Graphics.DrawImage(ValleLia.Application.Images.GetSmallIcon("MainCaptionCloseHot"), imageRectangle);
      }
      else if (pushedIndex == -1 && hotButtonIndex == 2) {
        ControlPaint.FillRectangle(e.Graphics, buttonRectangle, Color.FromArgb(255, 232, 17, 35));
        e.Graphics.DrawImage(ValleLia.Application.Images.GetSmallIcon("MainCaptionCloseHot"), imageRectangle);
      }
      else if (inactive) {
        System.Windows.Forms.ControlPaint.DrawImageDisabled(e.Graphics, ValleLia.Application.Images.GetSmallIcon("MainCaptionClose"), imageRectangle.X, imageRectangle.Y, BackColor);
      }
      else {
        e.Graphics.DrawImage(ValleLia.Application.Images.GetSmallIcon("MainCaptionClose"), imageRectangle);
      }
      // Walks left from the close slot: pass 0 draws maximize or restore (code 3) and pass 1 draws
      // minimize (code 4), each shifted one button width.
      int buttonIndex = 0;
      do {
        buttonRectangle.X -= buttonWidth;
        imageRectangle.X -= buttonWidth;
        Image image = null;
        if (buttonIndex == 0) {
          string smallImageName;
          if (form.WindowState == FormWindowState.Maximized) {
            smallImageName = "MainCaptionRestore";
          }
          else {
            smallImageName = "MainCaptionMaximize";
          }
          image = ValleLia.Application.Images.GetSmallIcon(smallImageName);
        }
        else if (buttonIndex == 1) {
          image = ValleLia.Application.Images.GetSmallIcon("MainCaptionMinimize");
        }
        int pushed = pushedButtonIndex;
        if (pushed == buttonIndex + 3 && hotButtonIndex == buttonIndex + 3) {
          ControlPaint.FillRectangle(e.Graphics, buttonRectangle, Color.FromArgb(255, 204, 204, 204));
          e.Graphics.DrawImage(image, imageRectangle);
        }
        else if (pushed == -1 && hotButtonIndex == buttonIndex + 3) {
          ControlPaint.FillRectangle(e.Graphics, buttonRectangle, Color.FromArgb(255, 229, 229, 229));
          e.Graphics.DrawImage(image, imageRectangle);
        }
        else if (inactive) {
          System.Windows.Forms.ControlPaint.DrawImageDisabled(e.Graphics, image, imageRectangle.X, imageRectangle.Y, BackColor);
        }
        else {
          e.Graphics.DrawImage(image, imageRectangle);
        }
        buttonIndex++;
      } while (buttonIndex < 2);
    }

    protected override void OnMouseMove(MouseEventArgs e) {
      base.OnMouseMove(e);
      Form dragForm = TopLevelControl as Form;
      // A managed drag from StartSysCommandDrag takes over every move until release. Hover
      // tracking is skipped while it runs.
      if (managedDragIndex >= 0 && dragForm != null) {
        Point pointer = Control.MousePosition;
        int dx = pointer.X - managedDragStart.X;
        int dy = pointer.Y - managedDragStart.Y;
        if (managedDragIndex == 0) {
          dragForm.Location = new Point(managedDragBounds.X + dx, managedDragBounds.Y + dy);
        } else {
          // The top-edge resize keeps the bottom edge fixed. If the bounds were Y 100 and height
          // 600 and the pointer rose 20 pixels (dy -20), the form becomes Y 80 and height 620.
          dragForm.SetBounds(managedDragBounds.X, managedDragBounds.Y + dy, managedDragBounds.Width, managedDragBounds.Height - dy);
        }
        return;
      }
      Point location = e.Location;
      int hitIndex = HitTest(location);
      // The bar repaints only when the region under the pointer changes, not on every move.
      if (hotButtonIndex != hitIndex) {
        hotButtonIndex = hitIndex;
        Refresh();
      }
      if (hitIndex == 5) {
        Cursor = ValleLia.Application.Cursors["SizeNS"];
      }
      else {
        Cursor = ValleLia.Application.Cursors["Default"];
      }
    }

    protected override void OnMouseLeave(EventArgs e) {
      base.OnMouseLeave(e);
      // Both hover and press are cleared on leave, so a press that goes off the bar does not fire
      // on release.
      if ((hotButtonIndex != -1) || (pushedButtonIndex != -1)) {
        hotButtonIndex = -1;
        pushedButtonIndex = -1;
        Refresh();
      }
    }

    protected override void OnMouseDown(MouseEventArgs e) {
      Form topLevelControl;
      base.OnMouseDown(e);
      // The active drawing panel takes the focus before the press is handled.
      ValleLia.Application.MainForm.FocusToActiveDrawingPanel(false);
      Point location = e.Location;
      int hitIndex = HitTest(location);
      if (hotButtonIndex != hitIndex) {
        hotButtonIndex = hitIndex;
        Refresh();
      }
      if (hitIndex == 5) {
        Cursor = ValleLia.Application.Cursors["SizeNS"];
      } else {
        Cursor = ValleLia.Application.Cursors["Default"];
      }

      if (e.Button == System.Windows.Forms.MouseButtons.Left) {
        // A left press pushes whatever region is hot, including 0, 1 and 5, which are not drawn as
        // buttons.
        int hotIndex = hotButtonIndex;
        if (pushedButtonIndex != hotIndex) {
          pushedButtonIndex = hotIndex;
          Refresh();
        }

        topLevelControl = TopLevelControl as Form;
        if (topLevelControl != null) {
          // A single click on the drag area or top strip starts a move or resize, and a click on
          // the icon square opens the system menu below the bar's left edge. A single click on a
          // caption button does nothing here; OnMouseUp acts on it.
          if (e.Clicks == 1) {
            switch (pushedButtonIndex) {
              case 0: {
                  StartSysCommandDrag(topLevelControl, 0xf012, 0);
                  return;
                }

              case 1: {
                  Rectangle clientRectangle = ClientRectangle;
                  Point topLevelPoint = new Point(clientRectangle.Left, clientRectangle.Bottom);
                  Point screenPoint = PointToScreen(topLevelPoint);
                  ValleLia.Application.Windows.ShowSystemMenu(topLevelControl, screenPoint);
                  return;
                }

              case 5: {
                  StartSysCommandDrag(topLevelControl, 0xf003, 5);
                  return;
                }
            }
            return;
          }
          // On a double click, the icon square closes the form and the drag area toggles between
          // maximized and normal.
          int pushedIndex = pushedButtonIndex;
          if (pushedIndex == 1) {
            topLevelControl.Close();
          } else if (pushedIndex == 0) {
            if (topLevelControl.WindowState == System.Windows.Forms.FormWindowState.Maximized) {
              topLevelControl.WindowState = System.Windows.Forms.FormWindowState.Normal;
            } else {
              topLevelControl.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            }
          }
        }
      }
    }

    protected override void OnMouseUp(MouseEventArgs e) {
      base.OnMouseUp(e);
      if (managedDragIndex >= 0) {
        managedDragIndex = -1;
        Capture = false;
      }
      if (e.Button == System.Windows.Forms.MouseButtons.Left) {
        Form topLevelControl;
        int pushedIndex = pushedButtonIndex;
        // The button acts only if it is released over the same region it was pressed on; moving
        // off it first updates hotButtonIndex in OnMouseMove and cancels the action.
        if ((pushedIndex >= 0) && (pushedIndex == hotButtonIndex)) {
          topLevelControl = TopLevelControl as Form;
          if (topLevelControl != null) {
            switch (pushedButtonIndex) {
              case 2: {
                  topLevelControl.Close();
                  break;
                }

              case 3: {
                  if (topLevelControl.WindowState == System.Windows.Forms.FormWindowState.Maximized) {
                    topLevelControl.WindowState = System.Windows.Forms.FormWindowState.Normal;
                    break;
                  }
                  topLevelControl.WindowState = System.Windows.Forms.FormWindowState.Maximized;
                  break;
                }

              case 4: {
                  topLevelControl.WindowState = System.Windows.Forms.FormWindowState.Minimized;
                  break;
                }
            }
          }
        }
        pushedButtonIndex = -1;
        Refresh();
      }
    }

    protected override void OnMouseClick(MouseEventArgs e) {
      base.OnMouseClick(e);
      if (e.Button == System.Windows.Forms.MouseButtons.Right) {
        Form topForm = TopLevelControl as Form;
        if (topForm != null) {
          Point screenPoint;
          Point point = e.Location;
          screenPoint = PointToScreen(point);
          ValleLia.Application.Windows.ShowSystemMenu(topForm, screenPoint);
        }
      }
    }

    /// <summary>
    /// Regions are tested in order, so the icon square and the caption buttons win over the top
    /// sizing strip where they overlap. The icon square counts whether or not the form has an icon.
    /// </summary>
    private int HitTest(Point point) {
      Form topLevelControl;
      Rectangle clientRectangle = ClientRectangle;
      if (!clientRectangle.Contains(point)) {
        return -1;
      }
      Rectangle rectangle = ClientRectangle;
      rectangle.Width = rectangle.Height;
      if (rectangle.Contains(point)) {
        return 1;
      }
      rectangle = ClientRectangle;
      int buttonWidth = ValleLia.Application.DpiHelper.ToDevice(ButtonWidth);
      rectangle.X = rectangle.Right - buttonWidth;
      rectangle.Width = buttonWidth;
      for (int buttonIndex = 0; buttonIndex < 3; buttonIndex++) {
        if (rectangle.Contains(point)) {
          return buttonIndex + 2;
        }
        rectangle.X -= buttonWidth;
      }
      topLevelControl = TopLevelControl as Form;
      // The 8-pixel top sizing strip exists only for a normal window; a maximized or minimized
      // form cannot be sized from it.
      if ((topLevelControl != null) && (topLevelControl.WindowState == FormWindowState.Normal)) {
        rectangle = ClientRectangle;
        rectangle.Height = ValleLia.Application.DpiHelper.ToDevice(8);
        if (rectangle.Contains(point)) {
          return 5;
        }
      }
      return 0;
    }
  }
}
