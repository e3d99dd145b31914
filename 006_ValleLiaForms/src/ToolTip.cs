/*
 * Shows one balloon at a time for registered controls: Set stores a title and text per control in
 * a dictionary and hooks its hover, leave and dispose events once. Hovering creates a new system
 * tooltip just below the control, or below an ancestor a given number of levels up, and leaving, a
 * combo box drop-down or the form closing hides and disposes it. Show and the Popup handler share
 * popupPoint, popupCancel and toolTipSize: when the popup would run past the bottom of the working
 * area, the handler cancels it, and Show shows it again above the control, kept inside the working
 * area.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Forms {
  public class ToolTip : IMainFormToolTip {
    public Form MainForm;

    /// <summary>
    /// Maps each registered control to its tooltip content; the control object itself is the key,
    /// looked up through the event sender.
    /// </summary>
    private Dictionary<object, Item> dictionary;
    private EventHandler controlMouseHoverEventHandler;
    private EventHandler controlMouseLeaveEventHandler;
    private EventHandler controlDisposedEventHandler;
    private EventHandler topFormClosedEventHandler;
    private System.Windows.Forms.PopupEventHandler toolTipPopupEventHandler;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.Form topForm;
    private Point popupPoint;
    private bool popupCancel;
    private Size toolTipSize;

    public ToolTip() {
      dictionary = new Dictionary<object, Item>();
      // Each handler is created once and kept, so the same delegate is added when a control is
      // registered and removed from the form in Hide.
      controlMouseHoverEventHandler = Control_MouseHover;
      controlMouseLeaveEventHandler = Control_MouseLeave;
      controlDisposedEventHandler = Control_Disposed;
      topFormClosedEventHandler = TopForm_Closed;
      toolTipPopupEventHandler = ToolTip_Popup;
    }

    public virtual void Set(Control control, string toolTipInfoID, int offsetParentCount) {
      ToolTipInfo toolTipInfo = ValleLia.Application.ToolTipInfos[toolTipInfoID];
      // An unknown ID leaves the control unregistered and leaves any earlier content unchanged.
      if (toolTipInfo == null) {
        GC.KeepAlive(this);
        return;
      }
      Set(control, toolTipInfo.Title, toolTipInfo.Text, offsetParentCount);
    }

    public virtual void Set(Control control, string title, string text, int offsetParentCount) {
      Item item = new Item {
        Title = title, Text = text, OffsetParentCount = offsetParentCount
      };
      // A control already registered only gets its content replaced, so its events are never
      // hooked twice.
      if (dictionary.ContainsKey(control)) {
        dictionary[control] = item;
      }
      else {
        dictionary[control] = item;
        control.MouseHover += controlMouseHoverEventHandler;
        control.MouseLeave += controlMouseLeaveEventHandler;
        control.Disposed += controlDisposedEventHandler;
        ComboBox syatemControl = control as ComboBox;
        if (syatemControl != null) {
          // Opening a combo box's list hides the tip, the same as the pointer leaving.
          syatemControl.DropDown += controlMouseLeaveEventHandler;
        }       
      }
      GC.KeepAlive(this);
    }

    public virtual void SetByCommand(Control control, string commandID, int offsetParentCount, bool shortcutKey) {
      CommandInfo commandInfo = ValleLia.Application.CommandInfos[commandID];
      if (commandInfo == null) {
        GC.KeepAlive(this);
        return;
      }
      string toolTipName = commandInfo.Name;
      if (shortcutKey == true) {
        string displayString = ValleLia.Application.ShortcutKeys.GetDisplayString(commandID);
        if (!string.IsNullOrEmpty(displayString)) {
          // The shortcut's display string is added in brackets after the command name, for example
          // "Name (X)"; an empty string adds nothing.
          string shortcutSuffix = " (" + displayString + ")";
          toolTipName = toolTipName + shortcutSuffix;
        }
      }
      Set(control, toolTipName, commandInfo.Explanation, offsetParentCount);
    }

    public virtual void SetByCommand(Control control, string commandID, int offsetParentCount) {
      SetByCommand(control, commandID, offsetParentCount, false);
    }

    public void Show(Control control, string title, string text, int offsetParentCount) {
      Hide();
      Form topLevelControl = (Form)control.TopLevelControl;
      topForm = topLevelControl;
      if (topLevelControl != null) {
        topLevelControl.Closed += topFormClosedEventHandler;
        Rectangle clientRectangle = control.ClientRectangle;
        Rectangle screenRectangle = control.RectangleToScreen(clientRectangle);
        Point point = new Point(screenRectangle.Left, screenRectangle.Bottom);
        int height = control.Height;
        // With offsetParentCount n above 0, the tip is placed under the n-th ancestor and uses
        // that ancestor's height. If the parent chain is shorter, the control itself is used.
        if (offsetParentCount > 0) {
          int parentCount = 0;
          Control parent = control.Parent;
          while (parent != null) {
            parentCount++;
            if (parentCount == offsetParentCount) {
              Rectangle parentRectangle = parent.ClientRectangle;
              screenRectangle = parent.RectangleToScreen(parentRectangle);
              point.Y = screenRectangle.Bottom;
              height = parent.Height;
              break;
            }
            parent = parent.Parent;
          }
        }
        // The point becomes an offset from the form's top-left corner, which is how it is passed
        // to ToolTip.Show.
        int left = topForm.Left;
        point.X -= left;
        int top = topForm.Top;
        point.Y -= top;
        toolTip = new System.Windows.Forms.ToolTip();
        toolTip.Popup += toolTipPopupEventHandler;
        toolTip.ShowAlways = true;
        toolTip.ToolTipTitle = title;
        // The Popup handler runs inside the Show call below, so popupCancel can be read right
        // after it returns.
        popupCancel = false;
        popupPoint = topForm.PointToScreen(point);
        toolTip.Show(text, topForm, point);
        if (popupCancel) {
          // The tip is moved above the control by its height plus the tip's height. For example, y
          // 500, height 24 and tip height 60 give 416, before it is clamped to the working area.
          int aboveY = point.Y - height;
          point.Y = aboveY - toolTipSize.Height;
          popupPoint = topForm.PointToScreen(point);
          Rectangle rect = new Rectangle(popupPoint, toolTipSize);
          Rectangle workingRectangle = ControlPaint.BoundsInWorkingArea(rect);
          popupPoint = workingRectangle.Location;
          point = topForm.PointToClient(popupPoint);
          toolTip.Show(text, topForm, point);
        }
        GC.KeepAlive(this);
      }
    }

    public void Hide() {
      System.Windows.Forms.ToolTip syatemToolTip = toolTip;
      if (syatemToolTip != null) {
        System.Windows.Forms.Form systemForm = topForm;
        if (systemForm != null) {
          syatemToolTip.Hide(systemForm);
          // The form's Closed handler is removed here because Show adds it again on every show.
          topForm.Closed -= topFormClosedEventHandler;
          topForm = null;
        }
        syatemToolTip?.Dispose();
        toolTip = null;
      }
    }

    private void Control_MouseHover(object sender, EventArgs e) {
      if (dictionary.ContainsKey(sender) == false) {
        GC.KeepAlive(this);
        return;
      }
      Item item = dictionary[sender];
      Show((Control)sender, item.Title, item.Text, item.OffsetParentCount);
    }

    private void Control_MouseLeave(object sender, EventArgs e) {
      Hide();
    }

    private void Control_Disposed(object sender, EventArgs e) {
      Hide();
      // The entry is dropped so the dictionary does not keep the disposed control as a key.
      if (dictionary.ContainsKey(sender)) {
        dictionary.Remove(sender);
      }
      GC.KeepAlive(this);
    }

    private void TopForm_Closed(object sender, EventArgs e) {
      Hide();
    }

    private void ToolTip_Popup(object sender, System.Windows.Forms.PopupEventArgs e) {
      // The bottom is taken from the working area of the screen under the pointer, compared with
      // the popup's planned screen bottom.
      int y = Screen.GetWorkingArea(Control.MousePosition).Bottom;
      Size popupSize = e.ToolTipSize;
      int popupBottom = popupPoint.Y + popupSize.Height;
      if (y < popupBottom) {
        Size toolTipSize = e.ToolTipSize;
        this.toolTipSize = toolTipSize;
        popupCancel = true;
        e.Cancel = true;
      }
      GC.KeepAlive(this);
    }

    private class Item {
      public string Title;
      public string Text;
      public int OffsetParentCount;
    }
  }
}
