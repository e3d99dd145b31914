/*
 * Draws a combo-box-style control that holds no items: handlers of DrawItem paint the current
 * value, and mouse, wheel and arrow-key input become DropDown, NextItem and PrevItem
 * notifications. OnPaint picks a button state from Enabled, the mouseDowned flag and whether the
 * cursor is over the control. It draws the box, fills the narrowed rectangle from
 * GetComboBoxItemBounds according to the enabled and focus state, then raises DrawItem clipped to
 * that rectangle. The mouse and focus overrides update mouseDowned or invalidate, so the next
 * paint shows the new state. Each event goes through a virtual On method and then a raise_ method.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls;




/// <summary>
/// No item list or selected index is kept here, so callers track the current item themselves and
/// move it when NextItem or PrevItem fires.
/// </summary>
[Designer(typeof(CustomComboBoxDesigner))]
public class CustomComboBox
   : System.Windows.Forms.UserControl
{
   /// <summary>
   /// Set on a mouse-down with any button, and cleared on a left-button up or when the mouse
   /// leaves. OnPaint reads it to draw the button pressed.
   /// </summary>
   private bool mouseDowned;

   [Browsable(true)]
   [Category("CustomComboBox")]
   [Description("クリックされた時に発生します。")]
   public event
      EventHandler
         DropDown;

   [Browsable(true)]
   [Category("CustomComboBox")]
   [Description("次のアイテムに変更する操作が行われた時に発生します。")]
   public event
      EventHandler
         NextItem;

   [Browsable(true)]
   [Category("CustomComboBox")]
   [Description("前のアイテムに変更する操作が行われた時に発生します。")]
   public event
      EventHandler
         PrevItem;

   [Browsable(true)]
   [Category("CustomComboBox")]
   [Description("アイテムに描画が必要な時に発生します。")]
   public event
      System.Windows.Forms.DrawItemEventHandler
         DrawItem;

   public
      CustomComboBox()
   {
      // If any setup step throws, the finally block disposes the partly built control before the
      // exception leaves the constructor.
      bool succeeded = false;

      try
      {
         this.Size =
            new System.Drawing.Size(120, 20);

         // Every mouse move invalidates and repaints the whole control, and double buffering keeps
         // those repeated repaints from flickering.
         this.DoubleBuffered = true;

         this.mouseDowned = false;

         succeeded = true;
      }
      finally
      {
         if (succeeded == false)
         {
            this.Dispose();
         }
      }
   }

   protected void
      raise_DropDown(
         object sender,
         EventArgs e)
   {
      // The delegate is copied to a local first, so a handler removed between the null check and
      // the call cannot make the call hit null.
      EventHandler handler = this.DropDown;

      if (handler != null)
      {
         handler(sender, e);
      }
   }

   protected void
      raise_NextItem(
         object sender,
         EventArgs e)
   {
      EventHandler handler = this.NextItem;

      if (handler != null)
      {
         handler(sender, e);
      }
   }

   protected void
      raise_PrevItem(
         object sender,
         EventArgs e)
   {
      EventHandler handler = this.PrevItem;

      if (handler != null)
      {
         handler(sender, e);
      }
   }

   protected void
      raise_DrawItem(
         object sender,
         System.Windows.Forms.DrawItemEventArgs e)
   {
      System.Windows.Forms.DrawItemEventHandler handler = this.DrawItem;

      if (handler != null)
      {
         handler(sender, e);
      }
   }

   protected override void
      OnPaint(
         PaintEventArgs e)
   {
      var ClientRectangle =
         this.ClientRectangle;

      ButtonState
         buttonState;

      // Disabled takes priority over pressed, and pressed over hover. For example, a disabled
      // control that is being clicked still draws as Disabled.
      if (this.Enabled == false)
      {
         buttonState =
            ButtonState.Disabled;
      }
      else
      if (this.mouseDowned == true)
      {
         buttonState =
            ButtonState.Pressed;
      }
      else
      {
         // MousePosition is in screen coordinates, so it is converted before the hit test against
         // the client rectangle.
         var point =
            this.PointToClient(
               Control
                  .MousePosition);

         buttonState =
            ClientRectangle
               .Contains(point)
                  ? ButtonState.Hot
                  : ButtonState.Normal;
      }

      ControlPaint.DrawComboBox(
         e.Graphics,
         ClientRectangle,
         buttonState);

      {
         // From here on, the local ClientRectangle holds the narrowed rectangle rather than the
         // whole control. The fill, the clip and the DrawItem bounds all use it.
         ClientRectangle =
            ControlPaint
               .GetComboBoxItemBounds(
                  ClientRectangle);
      }

      System.Windows.Forms.DrawItemState
         drawItemState;

      System.Drawing.Color
         foreColor =
         System.Drawing.Color.Empty,
      backColor =
         System.Drawing.Color.Empty;

      System.Drawing.Color
         color;

      if (this.Enabled == false)
      {
         drawItemState =
            System.Windows.Forms
              .DrawItemState
                 .Disabled;

         foreColor =
            System.Drawing.SystemColors.GrayText;

         // When disabled, the back colour given to handlers is the same Control colour used for
         // the fill. When focused, the fill is Window but handlers receive Highlight as the back
         // colour.
         backColor =
         color =
            System.Drawing.SystemColors.Control;

         ControlPaint
            .FillRectangle(
               e.Graphics,
               ClientRectangle,
               color);
      }
      else
      if (this.Focused == true)
      {
         drawItemState =
            System.Windows.Forms
               .DrawItemState
                  .Focus;

         foreColor =
            System.Drawing.SystemColors.HighlightText;

         backColor =
            System.Drawing.SystemColors.Highlight;

         color =
            System.Drawing.SystemColors.Window;

         ControlPaint
            .FillRectangle(
               e.Graphics,
               ClientRectangle,
               color);
      }
      else
      {
         drawItemState =
            System.Windows.Forms
               .DrawItemState
                  .None;

         foreColor =
            System.Drawing.SystemColors.WindowText;

         backColor =
            System.Drawing.SystemColors.Window;

         color =
            System.Drawing.SystemColors.Window;

         ControlPaint
            .FillRectangle(
               e.Graphics,
               ClientRectangle,
               color);
      }

      // A control so small that the narrowed rectangle is empty raises no DrawItem at all.
      if (ClientRectangle.Width > 0
          &&
          ClientRectangle.Height > 0)
      {
         // The clip keeps handler drawing inside the narrowed rectangle, so handlers cannot paint
         // over the rest of the box.
         e.Graphics.IntersectClip(
            ClientRectangle);

         // Index -1 is passed because the control has no item list to index into.
         this.OnDrawItem(
            new System.Windows.Forms.DrawItemEventArgs(
               e.Graphics,
               this.Font,
               ClientRectangle,
               -1,
               drawItemState,
               foreColor,
               backColor));
      }
      
      base.OnPaint(e);
   }

   protected override void
      OnMouseDown(
         MouseEventArgs e)
   {
      this.mouseDowned =
         true;

      // Refresh repaints at once, so the pressed look is visible before MouseDown and DropDown
      // handlers run.
      this.Refresh();

      base.OnMouseDown(e);

      if (e.Button == MouseButtons.Left)
      {
         this.Invalidate();

         // Only the left button raises DropDown, but other buttons still set the pressed flag
         // above.
         this.OnDropDown(
            EventArgs.Empty);
      }
   }

   protected override void
      OnMouseUp(
         MouseEventArgs e)
   {
      base.OnMouseUp(e);

      if (e.Button == MouseButtons.Left)
      {
         this.mouseDowned =
            false;

         this.Invalidate();
      }
   }

   protected override void
      OnMouseMove(
         MouseEventArgs e)
   {
      base.OnMouseMove(e);
      // Repainting on every move lets the Hot state follow the cursor in and out.
      this.Invalidate();
   }

   protected override void
      OnMouseLeave(
         EventArgs e)
   {
      base.OnMouseLeave(e);

      // The pressed flag is cleared even if the button is still held, so coming back in shows Hot
      // or Normal rather than Pressed.
      this.mouseDowned =
         false;

      this.Invalidate();
   }

   protected override void
      OnMouseWheel(
         MouseEventArgs e)
   {
      base.OnMouseWheel(e);

      // A negative delta (scrolling down) moves to the next item and a positive one to the
      // previous item; a zero delta raises nothing. One wheel message raises one event whatever
      // its size, so a delta of -240 still raises a single NextItem.
      if (e.Delta < 0)
      {
         this.OnNextItem(
            EventArgs.Empty);
      }
      else
      if (e.Delta > 0)
      {
         this.OnPrevItem(
            EventArgs.Empty);
      }

      // Marking the wheel message handled stops it from also being passed on to a containing
      // control.
      if (e is HandledMouseEventArgs hargs)
      {
         hargs.Handled = true;
      }
   }

   protected override void
      OnEnter(
         EventArgs e)
   {
      base.OnEnter(e);
      // Focus changes which fill and colours OnPaint uses, so both entering and leaving repaint.
      this.Invalidate();
   }

   protected override void
      OnLeave(
         EventArgs e)
   {
      base.OnLeave(e);
      this.Invalidate();
   }

   protected override bool
      ProcessDialogKey(
         Keys keyData)
   {
      // Right and Down step forward and Up and Left step back. Returning true consumes the key
      // before dialog navigation can use the arrows to move focus; other keys go to the base
      // handling.
      switch (keyData)
      {
      case Keys.Right:
      case Keys.Down:
         this.OnNextItem(
            EventArgs.Empty);

         return true;

      case Keys.Up:
      case Keys.Left:
         this.OnPrevItem(
            EventArgs.Empty);

         return true;
      }

      return
         base.ProcessDialogKey(keyData);
   }

   // イベントを発生させるメソッドを定義します1

   protected virtual void
      OnDropDown(
         EventArgs e)
   {
      this.raise_DropDown(this, e);
   }

   protected virtual void
      OnNextItem(
         EventArgs e)
   {
      this.raise_NextItem(this, e);
   }

   protected virtual void
      OnPrevItem(
         EventArgs e)
   {
      this.raise_PrevItem(this, e);
   }

   protected virtual void
      OnDrawItem(
         System.Windows.Forms
            .DrawItemEventArgs
               e)
   {
      this.raise_DrawItem(this, e);
   }
}
