/*
 * Draws and hit-tests a mouse-driven controller inside a Label. It has a central pad with a square
 * stick zone and four arrow zones, a surrounding ring that either snaps to 45-degree steps or is
 * dragged to rotate, and two small buttons in the lower corners. Hit tests and painting both work
 * in a 160-unit design square, scaled for DPI and stretched to the control's size; hit tests shift
 * it to centre-relative coordinates with Y growing downward. OnMouseDown classifies the point with
 * GetButtonType, stores the zone in buttonType, raises the matching event and marks the press.
 * While pressed, OnMouseMove feeds either the stick or the ring drag; otherwise it re-classifies
 * for hover. OnMouseUp and ResetRefresh clear the press, and DirectionAngle both rotates the drawn
 * ring highlight and shifts ring hit angles.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ValleLia.Math;

using Application = ValleLia.Application;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Shading
{
  /// <summary>
  /// Everything visible is painted in OnPaint. Width and Height scale the design square separately
  /// on each axis, so a non-square control stretches the whole layout.
  /// </summary>
  public class ShadingControllerButton : Label
  {
    /// <summary>
    /// True between mouse enter and mouse leave; together with buttonType it picks the hover
    /// artwork.
    /// </summary>
    private bool isHover;
    /// <summary>
    /// Set by OnMouseDown for any hit other than None and cleared by mouse up, mouse leave and
    /// ResetRefresh. While it is set, OnMouseMove stops re-classifying and buttonType stays fixed.
    /// </summary>
    private bool isDown;
    /// <summary>
    /// Set only when a press lands on the Analog zone; it enables knob drawing in OnPaint and
    /// AnalogValue updates in OnMouseMove.
    /// </summary>
    private bool isDrag;
    /// <summary>
    /// Last classified zone. Until the first hit test it holds Analog, the enum's first member and
    /// therefore its default value.
    /// </summary>
    private ButtonTypes buttonType;
    /// <summary>
    /// Stick press position in centre-relative design units; it is subtracted from later positions
    /// to get the stick displacement.
    /// </summary>
    private System.Drawing.Point dragPoint;
    /// <summary>
    /// Latest raw client-pixel mouse position, read by OnPaint to place the knob during a drag.
    /// </summary>
    private System.Drawing.Point mousePoint;

    /// <summary>
    /// Artwork loaded once in the constructor. T/B/L/R suffixes pair with the Top/Bottom/Left/Right
    /// zones, and the News images pair with the ring members of ButtonTypes.
    /// </summary>
    private Image imgNormal;
    private Image imgHoverT;
    private Image imgHoverB;
    private Image imgHoverL;
    private Image imgHoverR;
    private Image imgDownT;
    private Image imgDownB;
    private Image imgDownL;
    private Image imgDownR;
    private Image imgAnalogD;
    private Image imgAnalogH;
    private Image imgAnalogMove;
    private Image imgAnalogMove2;
    private Image imgAnalogBar;
    private Image imgAnalogBar2;
    private Image imgNewsR;
    private Image imgNewsRHover;
    private Image imgNewsNormal;
    private Image imgNewsHoverN;
    private Image imgNewsHoverNE;
    private Image imgNewsHoverNW;
    private Image imgNewsHoverS;
    private Image imgNewsHoverSE;
    private Image imgNewsHoverSW;
    private Image imgNewsHoverE;
    private Image imgNewsHoverW;
    private Image imgMoveL;
    private Image imgMoveLH;
    private Image imgMoveLD;
    private Image imgMoveR;
    private Image imgMoveRH;
    private Image imgMoveRD;

    /// <summary>
    /// Ring rotation in degrees; it is added to ring hit angles and used to rotate the ring
    /// highlight image.
    /// </summary>
    private double directionAngle = 0.0;
    /// <summary>
    /// Clockwise bearing from design north at the moment a ring drag starts, measured without
    /// directionAngle.
    /// </summary>
    private double dragStartNewsAngle = 0.0;
    /// <summary>
    /// Value of directionAngle when the ring drag started; drag output is reported relative to it.
    /// </summary>
    private double dragStartNewsDirection = 0.0;
    /// <summary>
    /// Quantised stick output during an analog drag. Each axis is 0, ±0.5, ±1 or ±2 times
    /// ToDevice(1), with X positive to the right and Y positive upward.
    /// </summary>
    public PointF AnalogValue = new PointF(0, 0);

    public ShadingControllerButton()
    {
      // A failed load is swallowed, so every image assigned after the failing call stays null.
      // OnPaint wraps its drawing in a catch that falls back to a plain outline.
      try
      {
        this.imgNormal = Application.Images.GetOther("CG\\btn-n");
        this.imgHoverT = Application.Images.GetOther("CG\\btn-h-t");
        this.imgHoverB = Application.Images.GetOther("CG\\btn-h-b");
        this.imgHoverL = Application.Images.GetOther("CG\\btn-h-l");
        this.imgHoverR = Application.Images.GetOther("CG\\btn-h-r");
        this.imgDownT = Application.Images.GetOther("CG\\btn-d-t");
        this.imgDownB = Application.Images.GetOther("CG\\btn-d-b");
        this.imgDownL = Application.Images.GetOther("CG\\btn-d-l");
        this.imgDownR = Application.Images.GetOther("CG\\btn-d-r");
        this.imgAnalogD = Application.Images.GetOther("CG\\btn-Ana-d");
        this.imgAnalogH = Application.Images.GetOther("CG\\btn-Ana-h");
        this.imgAnalogMove = Application.Images.GetOther("CG\\btn-Ana-m");
        this.imgAnalogMove2 = Application.Images.GetOther("CG\\btn-Ana-m2");
        this.imgAnalogBar = Application.Images.GetOther("CG\\btn-Ana-bar");
        this.imgAnalogBar2 = Application.Images.GetOther("CG\\btn-Ana-bar2");
        this.imgNewsNormal = Application.Images.GetOther("CG\\btn-News-n");
        this.imgNewsR = Application.Images.GetOther("CG\\btn-News-r");
        this.imgNewsRHover = Application.Images.GetOther("CG\\btn-News-r-h");
        this.imgNewsHoverN = Application.Images.GetOther("CG\\btn-News-h-n");
        this.imgNewsHoverNE = Application.Images.GetOther("CG\\btn-News-h-ne");
        this.imgNewsHoverNW = Application.Images.GetOther("CG\\btn-News-h-nw");
        this.imgNewsHoverS = Application.Images.GetOther("CG\\btn-News-h-s");
        this.imgNewsHoverSE = Application.Images.GetOther("CG\\btn-News-h-se");
        this.imgNewsHoverSW = Application.Images.GetOther("CG\\btn-News-h-sw");
        this.imgNewsHoverE = Application.Images.GetOther("CG\\btn-News-h-e");
        this.imgNewsHoverW = Application.Images.GetOther("CG\\btn-News-h-w");
        this.imgMoveL = Application.Images.GetOther("CG\\btn-move-l");
        this.imgMoveLH = Application.Images.GetOther("CG\\btn-move-l-h");
        this.imgMoveLD = Application.Images.GetOther("CG\\btn-move-l-d");
        this.imgMoveR = Application.Images.GetOther("CG\\btn-move-r");
        this.imgMoveRH = Application.Images.GetOther("CG\\btn-move-r-h");
        this.imgMoveRD = Application.Images.GetOther("CG\\btn-move-r-d");
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Setting the angle repaints at once; the next ring hit test reads the new field value.
    /// </summary>
    public double DirectionAngle
    {
      get
      {
        return directionAngle;
      }
      set
      {
        directionAngle = value;
        this.Refresh();
      }
    }

    /// <summary>
    /// Each raise_ method copies the delegate to a local before the null check, so a handler
    /// removed between the check and the call cannot cause a null invocation.
    /// </summary>
    public event EventHandler ButtonClickMoveLeft;
    protected void raise_ButtonClickMoveLeft(object value0, EventArgs value1) {var handler0 = ButtonClickMoveLeft; if (handler0 != null) handler0(value0, value1); }

    public event EventHandler ButtonClickMoveRight;
    protected void raise_ButtonClickMoveRight(object value0, EventArgs value1) {var handler0 = ButtonClickMoveRight; if (handler0 != null) handler0(value0, value1); }

    public event EventHandler ButtonClickFront;
    protected void raise_ButtonClickFront(object value0, EventArgs value1) {var handler0 = ButtonClickFront; if (handler0 != null) handler0(value0, value1); }

    public event EventHandler ButtonClickBack;
    protected void raise_ButtonClickBack(object value0, EventArgs value1) {var handler0 = ButtonClickBack; if (handler0 != null) handler0(value0, value1); }

    public event EventHandler ButtonClickLeft90;
    protected void raise_ButtonClickLeft90(object value0, EventArgs value1) {var handler0 = ButtonClickLeft90; if (handler0 != null) handler0(value0, value1); }

    public event EventHandler ButtonClickRight90;
    protected void raise_ButtonClickRight90(object value0, EventArgs value1) {var handler0 = ButtonClickRight90; if (handler0 != null) handler0(value0, value1); }

    public event EventHandler ButtonClickAnalog;
    protected void raise_ButtonClickAnalog(object value0, EventArgs value1) {var handler0 = ButtonClickAnalog; if (handler0 != null) handler0(value0, value1); }

    /// <summary>
    /// Raised on mouse up for every zone outside the ring, and by ResetRefresh while a press is
    /// still held; EventArgs is always null.
    /// </summary>
    public event EventHandler ButtonUp;
    protected void raise_ButtonUp(object value0, EventArgs value1) {var handler0 = ButtonUp; if (handler0 != null) handler0(value0, value1); }

    /// <summary>
    /// The sender is the snapped ring angle (0, 45, … 315) boxed as a double, with null EventArgs.
    /// Handlers must unbox the sender rather than treat it as the control.
    /// </summary>
    public event EventHandler ButtonClickNews;
    protected void raise_ButtonClickNews(object value0, EventArgs value1) {var handler0 = ButtonClickNews; if (handler0 != null) handler0(value0, value1); }

    public event EventHandler ButtonClickNone;
    protected void raise_ButtonClickNone(object value0, EventArgs value1) {var handler0 = ButtonClickNone; if (handler0 != null) handler0(value0, value1); }

    /// <summary>
    /// The sender is also a boxed double: the current direction on press, then on each move the new
    /// direction in degrees, wrapped to −180..180.
    /// </summary>
    public event EventHandler ButtonClickAnalogNews;
    protected void raise_ButtonClickAnalogNews(object value0, EventArgs value1) {var handler0 = ButtonClickAnalogNews; if (handler0 != null) handler0(value0, value1); }

    /// <summary>
    /// Maps a client-pixel point to a zone and, for ring hits only, writes the bearing to angle;
    /// other zones leave the caller's angle untouched. Example at 1x scale in a 320×320 control:
    /// (200,80) becomes design (100,40), then centre-relative (20,−40), radius about 44.7 &lt; 60.
    /// |Y| exceeds 20, so it is not Analog; |X|&lt;|Y| with Y&lt;0, so the result is Top.
    /// </summary>
    private ButtonTypes GetButtonType(System.Drawing.Point location, ref double angle)
    {
      ButtonTypes buttonType = ButtonTypes.None;
      var point = location;
      var standardSize = Application.DpiHelper.ToDevice(160);
      // Pixels per design unit on each axis; dividing by it converts client pixels to design
      // units.
      var siz = new SizeF(this.Width / (float)standardSize, this.Height / (float)standardSize);
      point.X = (int)Calc.Round((double)point.X / siz.Width);
      point.Y = (int)Calc.Round((double)point.Y / siz.Height);
      var baseHalf = standardSize / 2;
      // From here the point is centre-relative, with Y growing downward.
      point.X -= baseHalf;
      point.Y -= baseHalf;
      {
        // Radii in design units: the inner pad is below 60, the stick is a 20-unit half-square,
        // the ring lies strictly between 63 and 80, and 55 is the inner edge of the corner
        // buttons. Points in the 60–63 gap fall through to the corner tests.
        var backR = Application.DpiHelper.ToDevice(60);
        var backR2 = Application.DpiHelper.ToDevice(20);
        var newsR1 = Application.DpiHelper.ToDevice(63);
        var newsR2 = Application.DpiHelper.ToDevice(80);
        var news2r1 = Application.DpiHelper.ToDevice(55);
        var xx = point.X * point.X;
        var r = System.Math.Sqrt(point.Y * point.Y + xx);
        if (r < backR)
        {
          // A square centre region counts as the stick, even though the rest of the pad is split
          // along the diagonals.
          if (System.Math.Abs(point.X) <= backR2 && System.Math.Abs(point.Y) <= backR2)
          {
            buttonType = ButtonTypes.Analog;
          }
          else if (System.Math.Abs(point.X) < System.Math.Abs(point.Y))
          {
            // The axis with the larger magnitude wins; a vertical hit with downward (positive) Y
            // is Bottom.
            buttonType = point.Y >= 0 ? ButtonTypes.Bottom : ButtonTypes.Top;
          }
          else
          {
            // An exact tie |X| == |Y| lands here, as Left or Right.
            buttonType = point.X <= 0 ? ButtonTypes.Left : ButtonTypes.Right;
          }
        }
        else if (newsR1 < r && r < newsR2)
        {
          // Y is negated so screen-up points up. The angle from the Y axis, mirrored to 360 minus
          // itself for negative X, becomes a clockwise bearing; adding directionAngle moves it
          // into the rotated frame. Example: (70,0) with directionAngle 0 gives 90, so NewsE with
          // angle 90.
          var oppositeY = -point.Y;
          var xVector = new Point(point.X, oppositeY, 0.0);
          var xAxis = Point.YVector;
          angle = xAxis.Angle(xVector);
          if (point.X < 0) angle = 360.0 - angle;
          angle += directionAngle;
          angle = Angle.Revise360(angle);
          // Near 0 or 360 (per Calc.IsNearValue with 4) gives NewsN first. Each other multiple of
          // 45 snaps both the type and the angle, and anything in between is NewsAnalog with the
          // unsnapped angle. Example: (0,−70) with directionAngle 30 gives 30, near no step, so
          // NewsAnalog at 30.
          if (!Calc.IsNearValue(0, angle, 4) && !Calc.IsNearValue(360, angle, 4))
          {
            if (Calc.IsNearValue(45, angle, 4))
            {
              buttonType = ButtonTypes.NewsNE;
              angle = 45;
            }
            else if (Calc.IsNearValue(90, angle, 4))
            {
              buttonType = ButtonTypes.NewsE;
              angle = 90;
            }
            else if (Calc.IsNearValue(135, angle, 4))
            {
              buttonType = ButtonTypes.NewsSE;
              angle = 135;
            }
            else if (Calc.IsNearValue(180, angle, 4))
            {
              buttonType = ButtonTypes.NewsS;
              angle = 180;
            }
            else if (Calc.IsNearValue(225, angle, 4))
            {
              buttonType = ButtonTypes.NewsSW;
              angle = 225;
            }
            else if (Calc.IsNearValue(270, angle, 4))
            {
              buttonType = ButtonTypes.NewsW;
              angle = 270;
            }
            else if (Calc.IsNearValue(315, angle, 4))
            {
              buttonType = ButtonTypes.NewsNW;
              angle = 315;
            }
            else
            {
              buttonType = ButtonTypes.NewsAnalog;
            }
          }
          else
          {
            buttonType = ButtonTypes.NewsN;
            angle = 0;
          }
        }
        else if ((-newsR2 <= point.X && point.X <= -news2r1) && (newsR2 >= point.Y && point.Y >= news2r1))
        {
          buttonType = ButtonTypes.MoveL;
        }
        else if ((newsR2 >= point.X && point.X >= news2r1) && (newsR2 >= point.Y))
        {
          buttonType = point.Y < news2r1 ? ButtonTypes.None : ButtonTypes.MoveR;
        }
      }
      // Points outside every region, including the 60–63 gap, return None.
      return buttonType;
    }

    /// <summary>
    /// Releases a press from code. It raises ButtonUp first if a press is held, so listeners see a
    /// release without a mouse up, then clears all three flags and repaints.
    /// </summary>
    public void ResetRefresh()
    {
      if (this.isDown) raise_ButtonUp(this, null);
      this.isDrag = false;
      this.isDown = false;
      this.isHover = false;
      this.Refresh();
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      // Registers for analog gestures with Application.TouchWindow once a window handle exists;
      // OnHandleDestroyed releases the registration before the base handles the destruction.
      Application.TouchWindow.RegisterGestureEvent(this, Application.TouchWindow.GestureType.Analog);
    }

    protected override void OnHandleDestroyed(EventArgs e)
    {
      Application.TouchWindow.ReleaseGestureEvent(this);
      base.OnHandleDestroyed(e);
    }

    /// <summary>
    /// Left empty so the base class paints no background; OnPaint fills the whole client area with
    /// BackColor itself.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    /// <summary>
    /// Paint order: background, ring base, rotated ring highlight, central pad (knob and bar while
    /// dragging, otherwise pressed, hover or normal art), then the two corner buttons.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      var standardSize = Application.DpiHelper.ToDevice(160);
      var baseHalf = Application.DpiHelper.ToDevice(160) / 2;
      var siz = new SizeF(this.Width / (float)standardSize, this.Height / (float)standardSize);
      using (Brush brs = new SolidBrush(this.BackColor))
      {
        var rct = new Rectangle(0, 0, this.Width, this.Height);
        e.Graphics.FillRectangle(brs, rct);
      }
      // From here coordinates are in design units; the inverse scale at the end returns the
      // transform to pixels.
      e.Graphics.ScaleTransform(siz.Width, siz.Height);
      try
      {
        Rectangle rect;
        // The ring base uses its hover image only while hovering the free-rotation part of the
        // ring.
        if (isHover && this.buttonType == ButtonTypes.NewsAnalog)
        {
          rect = new Rectangle(0, 0, standardSize, standardSize);
          e.Graphics.DrawImageUnscaledAndClipped(this.imgNewsRHover, rect);
        }
        else
        {
          rect = new Rectangle(0, 0, standardSize, standardSize);
          e.Graphics.DrawImageUnscaledAndClipped(this.imgNewsR, rect);
        }

        var img = this.imgNewsNormal;
        // The highlight follows buttonType only while hovering or pressed; any non-ring zone keeps
        // the plain image.
        if (isHover || isDown)
        {
          switch (this.buttonType)
          {
            case ButtonTypes.NewsN:
              img = this.imgNewsHoverN;
              break;
            case ButtonTypes.NewsE:
              img = this.imgNewsHoverE;
              break;
            case ButtonTypes.NewsS:
              img = this.imgNewsHoverS;
              break;
            case ButtonTypes.NewsW:
              img = this.imgNewsHoverW;
              break;
            case ButtonTypes.NewsNE:
              img = this.imgNewsHoverNE;
              break;
            case ButtonTypes.NewsNW:
              img = this.imgNewsHoverNW;
              break;
            case ButtonTypes.NewsSE:
              img = this.imgNewsHoverSE;
              break;
            case ButtonTypes.NewsSW:
              img = this.imgNewsHoverSW;
              break;
          }
        }

        // The highlight is rotated by −DirectionAngle about the design centre. GDI+ rotates about
        // the origin, so the image is drawn at p, which is the centre rotated by the angle minus
        // the centre; this places the image centre back on the design centre. Example: angle 0
        // gives p = (0,0), so there is no shift.
        var angle = Calc.Round(this.DirectionAngle, 0);
        var half = baseHalf;
        var p = new Point(half, half, 0);
        p.RotateZ(angle);
        var half_ = new Point(half, half, 0);
        p -= half_;
        // The angle is already rounded, so the short cast keeps it whole. The second
        // RotateTransform undoes this one before the pad is drawn.
        e.Graphics.RotateTransform((short)(-angle));
        e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
        p.Round(0);
        {
          var rect_ = new Rectangle((int)p.X, (int)p.Y, standardSize, standardSize);
          e.Graphics.DrawImageUnscaledAndClipped(img, rect_);
          e.Graphics.RotateTransform((short)angle);
        }
        // The pad spans design (20,20) to (140,140) at 1x DPI, inset 20 units on each side.
        var r1 = Application.DpiHelper.ToDevice(20);
        var r2 = standardSize - (r1 * 2);
        rect = new Rectangle(r1, r1, r2, r2);
        if (isDrag)
        {
          e.Graphics.DrawImageUnscaledAndClipped(this.imgAnalogD, rect);
          {
            // The design-space mouse position minus the centre-relative press point equals the
            // design centre plus the drag displacement. Example at 1x: a press at (85,80) gives
            // dragPoint (5,0); the mouse at (125,80) then gives (120,80), 40 right of centre.
            var position = this.mousePoint;
            position.X = (int)Calc.Round((double)position.X / siz.Width);
            position.Y = (int)Calc.Round((double)position.Y / siz.Height);
            position.X -= dragPoint.X;
            position.Y -= dragPoint.Y;
            // Each axis within 10 units of centre snaps to centre; beyond that it is pulled 10
            // units inward, matching the dead zone OnMouseMove applies. In the example, 120
            // becomes 110.
            var snap2 = Application.DpiHelper.ToDevice(10);
            if (System.Math.Abs(position.X - baseHalf) <= snap2)
              position.X = baseHalf;
            else if (position.X - baseHalf >= 0)
              position.X -= snap2;
            else
              position.X += snap2;
            if (System.Math.Abs(position.Y - baseHalf) <= snap2)
              position.Y = baseHalf;
            else if (position.Y - baseHalf >= 0)
              position.Y -= snap2;
            else
              position.Y += snap2;

            // Subtracting 15 turns the knob centre into the top-left corner of the 30-unit knob.
            // Both axes are then clamped to 15..115 so the knob stays on the pad; in the example,
            // (110,80) becomes (95,65).
            var bR = Application.DpiHelper.ToDevice(15);
            var oR = Application.DpiHelper.ToDevice(115);
            position.X -= bR;
            position.Y -= bR;
            if (position.X < bR) position.X = bR;
            if (position.X > oR) position.X = oR;
            if (position.Y < bR) position.Y = bR;
            if (position.Y > oR) position.Y = oR;
            // The bar from centre to knob appears only once AnalogValue is non-zero; a drag still
            // inside the dead zone shows the knob plus the overlay drawn further down.
            if (this.AnalogValue.X != 0 || this.AnalogValue.Y != 0)
            {
              // boX and boY are the knob centre relative to the design centre (position + 15 −
              // 80). Their angle to the X axis, mirrored when boY is positive, sets a rotation so
              // both bars run along the rotated X axis from baP, which maps back to the design
              // centre. Example: top-left (95,65) gives (30,0), angle 0.
              var baseR = bR - baseHalf;
              var boX = position.X + baseR;
              var boY = position.Y + baseR;
              var xAxis = Point.XVector;
              var xVector = new Point(boX, boY, 0);
              var baseAngle = Point.Angle(xVector, xAxis);
              if (boY > 0)
                baseAngle = 360 - baseAngle;
              e.Graphics.RotateTransform((short)(-baseAngle));
              var baP = new Point(half, half, 0);
              baP.RotateZ(baseAngle);
              // Bar length is the centre-to-knob distance. bar2 is a 20-by-14 cap centred on the
              // start point, and bar is 14 high, running outward from the centre.
              var rhrl = (int)System.Math.Sqrt(boY * boY + boX * boX);
              var r2h = Application.DpiHelper.ToDevice(7);
              var h2r2 = r2h * 2;
              rect = new Rectangle((int)baP.X - (r2h), (int)baP.Y - (r2h), r1, h2r2);
              e.Graphics.DrawImageUnscaledAndClipped(this.imgAnalogBar2, rect);
              rect = new Rectangle((int)baP.X, (int)baP.Y - (r2h), rhrl, h2r2);
              e.Graphics.DrawImageUnscaledAndClipped(this.imgAnalogBar, rect);
              // Undoes the bar rotation so the knob is drawn unrotated.
              e.Graphics.RotateTransform((short)(baseAngle));
            }
            var r4 = Application.DpiHelper.ToDevice(30);
            rect = new Rectangle(position.X, position.Y, r4, r4);
            e.Graphics.DrawImageUnscaledAndClipped(this.imgAnalogMove, rect);
            // With zero AnalogValue a fixed overlay is drawn over the pad centre in addition to
            // the knob.
            if (this.AnalogValue.X == 0 && this.AnalogValue.Y == 0)
            {
              var r5 = Application.DpiHelper.ToDevice(47);
              var r6 = Application.DpiHelper.ToDevice(48);
              var r7 = Application.DpiHelper.ToDevice(66);
              var r8 = Application.DpiHelper.ToDevice(63);
              rect = new Rectangle(r5, r6, r7, r8);
              e.Graphics.DrawImageUnscaledAndClipped(this.imgAnalogMove2, rect);
            }
          }
        }
        else if (isDown)
        {
          // Pressed without a drag: only Analog and the four arrow zones have pressed art; a ring
          // or corner press shows the normal pad.
          switch (this.buttonType)
          {
            case ButtonTypes.Analog:
              e.Graphics.DrawImageUnscaledAndClipped(this.imgAnalogD, rect);
              break;
            case ButtonTypes.Top:
              e.Graphics.DrawImageUnscaledAndClipped(this.imgDownT, rect);
              break;
            case ButtonTypes.Bottom:
              e.Graphics.DrawImageUnscaledAndClipped(this.imgDownB, rect);
              break;
            case ButtonTypes.Left:
              e.Graphics.DrawImageUnscaledAndClipped(this.imgDownL, rect);
              break;
            case ButtonTypes.Right:
              e.Graphics.DrawImageUnscaledAndClipped(this.imgDownR, rect);
              break;
            default:
              e.Graphics.DrawImageUnscaledAndClipped(this.imgNormal, rect);
              break;
          }
        }
        else if (isHover)
        {
          // Hover uses the same mapping with the hover images.
          switch (this.buttonType)
          {
            case ButtonTypes.Analog:
              e.Graphics.DrawImageUnscaledAndClipped(this.imgAnalogH, rect);
              break;
            case ButtonTypes.Top:
              e.Graphics.DrawImageUnscaledAndClipped(this.imgHoverT, rect);
              break;
            case ButtonTypes.Bottom:
              e.Graphics.DrawImageUnscaledAndClipped(this.imgHoverB, rect);
              break;
            case ButtonTypes.Left:
              e.Graphics.DrawImageUnscaledAndClipped(this.imgHoverL, rect);
              break;
            case ButtonTypes.Right:
              e.Graphics.DrawImageUnscaledAndClipped(this.imgHoverR, rect);
              break;
            default:
              e.Graphics.DrawImageUnscaledAndClipped(this.imgNormal, rect);
              break;
          }
        }
        else
        {
          e.Graphics.DrawImageUnscaledAndClipped(this.imgNormal, rect);
        }
        // Corner buttons sit at design (0,135) and (135,135), 25 units square. When buttonType is
        // a button's own zone, pressed art takes priority over hover art.
        var img2 = this.imgMoveL;
        if (this.buttonType == ButtonTypes.MoveL)
        {
          if (isDown)
            img2 = this.imgMoveLD;
          else if (isHover)
            img2 = this.imgMoveLH;
        }
        var len = Application.DpiHelper.ToDevice(135);
        var len4 = Application.DpiHelper.ToDevice(25);
        rect = new Rectangle(0, len, len4, len4);
        e.Graphics.DrawImageUnscaledAndClipped(img2, rect);
        img2 = this.imgMoveR;
        if (this.buttonType == ButtonTypes.MoveR)
        {
          if (isDown)
            img2 = this.imgMoveRD;
          else if (isHover)
            img2 = this.imgMoveRH;
        }

        rect = new Rectangle(len, len, len4, len4);
        e.Graphics.DrawImageUnscaledAndClipped(img2, rect);
      }
      catch (Exception)
      {
        // An exception stops the remaining drawing and adds an outline of the design square over
        // whatever was already drawn.
        var rct = new Rectangle(0, 0, standardSize, standardSize);
        e.Graphics.DrawRectangle(SystemPens.ControlLight, rct);
      }
      var xScale = (float)(1.0 / siz.Width);
      var yScale = (float)(1.0 / siz.Height);
      e.Graphics.ScaleTransform(xScale, yScale);
    }

    /// <summary>
    /// Leaving clears hover, press and drag without raising ButtonUp, unlike ResetRefresh.
    /// </summary>
    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      this.isHover = false;
      this.isDown = false;
      this.isDrag = false;
      this.Refresh();
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);
      // Only enables hover and repaints; buttonType itself is updated on the next move.
      this.isHover = true;
      this.Refresh();
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      var standardSize = (float)Application.DpiHelper.ToDevice(160);
      var halfSize = Application.DpiHelper.ToDevice(160) / 2;
      var siz = new SizeF(this.Width / standardSize, this.Height / standardSize);
      // Stored before classification so OnPaint can place the knob; pointm is the same point in
      // centre-relative design units.
      this.mousePoint = e.Location;
      {
        var pointm = this.mousePoint;
        pointm.X = (int)Calc.Round((double)pointm.X / siz.Width);
        pointm.Y = (int)Calc.Round((double)pointm.Y / siz.Height);
        pointm.X -= halfSize;
        pointm.Y -= halfSize;
        ButtonTypes buttonType;
        double angle = 0;
        // While pressed, buttonType stays at the zone of the press; only ring drags and stick
        // drags react to movement.
        if (isDown)
        {
          buttonType = this.buttonType;
          switch (buttonType)
          {
            case ButtonTypes.NewsAnalog:
              {
                // Same bearing as GetButtonType but without directionAngle. The output is start
                // bearing minus current bearing plus the starting direction, wrapped and rounded.
                // Example: a press at 90 with direction 0, moved to 60, gives 30; a press at 10
                // moved to 350 gives −340, which wraps to 20.
                var oppositeY = -pointm.Y;
                var xVector = new Point(pointm.X, oppositeY, 0.0);
                var xAxis = Point.YVector;
                var nowAngle = xAxis.Angle(xVector);
                if (pointm.X < 0) nowAngle = 360.0 - nowAngle;
                nowAngle = dragStartNewsAngle - nowAngle + dragStartNewsDirection;
                if (180.0 < nowAngle)
                  nowAngle -= 360.0;
                if (-180.0 > nowAngle)
                  nowAngle += 360.0;
                nowAngle = Calc.Round(nowAngle, 0);
                this.raise_ButtonClickAnalogNews(nowAngle, null);
                break;
              }
            default:
              if (isDrag)
              {
                if (buttonType == ButtonTypes.Analog)
                {
                  // Per axis, the displacement is capped at 60, reduced by a 10-unit dead zone
                  // (below 10 becomes 0), then quantised to 2, 1 or 0.5 units with the sign
                  // restored. Example at 1x: an X displacement of 50 becomes 40, above 35, so 2;
                  // 25 becomes 15, above 10, so 1.
                  var one = Application.DpiHelper.ToDevice(1);
                  var s1 = Application.DpiHelper.ToDevice(10);
                  var s2 = Application.DpiHelper.ToDevice(35);
                  var m = Application.DpiHelper.ToDevice(10);
                  var sv = Application.DpiHelper.ToDevice(15);
                  var maxV = Application.DpiHelper.ToDevice(60);
                  AnalogValue.X = pointm.X - dragPoint.X;
                  var minusX = AnalogValue.X < 0 ? true : false;
                  AnalogValue.X = System.Math.Abs(AnalogValue.X);
                  if (maxV < AnalogValue.X)
                    AnalogValue.X = maxV;
                  if (AnalogValue.X < s1)
                    AnalogValue.X = 0;
                  else
                    AnalogValue.X -= s1;
                  if (s2 < System.Math.Abs(AnalogValue.X))
                    AnalogValue.X = one * 2;
                  else if (m < System.Math.Abs(AnalogValue.X))
                    AnalogValue.X = one;
                  else if (0 < System.Math.Abs(AnalogValue.X))
                    AnalogValue.X = one * 0.5f;
                  if (minusX) AnalogValue.X *= -1;
                  // Y is press minus current, so upward drags are positive. Its middle threshold
                  // is 15 instead of X's 10, so a reduced 15 gives 0.5 on Y but 1 on X.
                  AnalogValue.Y = dragPoint.Y - pointm.Y;
                  var minusY = AnalogValue.Y < 0 ? true : false;
                  AnalogValue.Y = System.Math.Abs(AnalogValue.Y);
                  if (maxV < AnalogValue.Y)
                    AnalogValue.Y = maxV;
                  if (AnalogValue.Y < s1)
                    AnalogValue.Y = 0;
                  else
                    AnalogValue.Y -= s1;
                  if (s2 < System.Math.Abs(AnalogValue.Y))
                    AnalogValue.Y = one * 2;
                  else if (sv < System.Math.Abs(AnalogValue.Y))
                    AnalogValue.Y = one;
                  else if (0 < System.Math.Abs(AnalogValue.Y))
                    AnalogValue.Y = one * 0.5f;
                  if (minusY) AnalogValue.Y *= -1;
                  // The value is logged only when Application.Debug is set.
                  if (Application.Debug)
                    Application.Message.Debug("CGのデバッグ", "AnalogValue " + AnalogValue);
                }
              }
              break;
          }
        }
        else
        {
          // Not pressed: the point is re-classified for hover, and the ring angle returned here is
          // discarded.
          this.buttonType = GetButtonType(this.mousePoint, ref angle);
        }
      }
      // Repaints only when hovering or dragging.
      if (isHover || isDrag) this.Refresh();
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      var standardSize = (float)Application.DpiHelper.ToDevice(160);
      var halfSize = Application.DpiHelper.ToDevice(160) / 2;
      var siz = new SizeF(this.Width / standardSize, this.Height / standardSize);
      this.mousePoint = e.Location;
      // Only left-button presses count, and a second press while one is held is ignored;
      // mousePoint is updated before these checks.
      if (e.Button != MouseButtons.Left)
        return;
      if (isDown) return;
      {
        double angle = 0;
        var pointm = this.mousePoint;
        // The zone is classified fresh here, so a press works even without a preceding move.
        var buttonType = GetButtonType(this.mousePoint, ref angle);
        this.buttonType = buttonType;
        switch (this.buttonType)
        {
          case ButtonTypes.None:
            // A press outside all zones raises ButtonClickNone without setting isDown, so no
            // pressed art or drag handling follows.
            this.raise_ButtonClickNone(this, null);
            break;
          default:
            {
              pointm.X = (int)Calc.Round((double)pointm.X / siz.Width);
              pointm.Y = (int)Calc.Round((double)pointm.Y / siz.Height);
              pointm.X -= halfSize;
              pointm.Y -= halfSize;
              switch (this.buttonType)
              {
                case ButtonTypes.Analog:
                  // Starts a stick drag: the centre-relative press point becomes the zero
                  // reference, and AnalogValue is reset before listeners are notified.
                  this.dragPoint = pointm;
                  this.isDrag = true;
                  AnalogValue.X = 0;
                  AnalogValue.Y = 0;
                  this.raise_ButtonClickAnalog(this, null);
                  break;
                case ButtonTypes.Top:
                  this.raise_ButtonClickFront(this, null);
                  break;
                case ButtonTypes.Bottom:
                  this.raise_ButtonClickBack(this, null);
                  break;
                case ButtonTypes.Left:
                  this.raise_ButtonClickLeft90(this, null);
                  break;
                case ButtonTypes.Right:
                  this.raise_ButtonClickRight90(this, null);
                  break;
                case ButtonTypes.NewsAnalog:
                  // Starts a ring drag: it remembers the press bearing without directionAngle plus
                  // the current direction, and reports that direction as the starting value.
                  var oppositeY = -pointm.Y;
                  var xVector = new Point(pointm.X, oppositeY, 0.0);
                  var xAxis = Point.YVector;
                  this.dragStartNewsAngle = xAxis.Angle(xVector);
                  if (pointm.X < 0) this.dragStartNewsAngle = 360.0 - this.dragStartNewsAngle;
                  var na = directionAngle;
                  this.dragStartNewsDirection = na;
                  this.raise_ButtonClickAnalogNews(na, null);
                  break;
                case ButtonTypes.NewsN:
                case ButtonTypes.NewsE:
                case ButtonTypes.NewsS:
                case ButtonTypes.NewsW:
                case ButtonTypes.NewsNE:
                case ButtonTypes.NewsNW:
                case ButtonTypes.NewsSE:
                case ButtonTypes.NewsSW:
                  // angle holds the snapped ring bearing written by GetButtonType.
                  this.raise_ButtonClickNews(angle, null);
                  break;
                case ButtonTypes.MoveL:
                  this.raise_ButtonClickMoveLeft(this, null);
                  break;
                case ButtonTypes.MoveR:
                  this.raise_ButtonClickMoveRight(this, null);
                  break;
                default:
                  break;
              }
              // Every zone other than None marks the control pressed, including the corner and
              // ring zones.
              this.isDown = true;
              this.Refresh();
              break;
            }
        }
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      this.mousePoint = e.Location;
      if (e.Button != MouseButtons.Left)
        return;
      // Ring zones raise no ButtonUp on release. Every other zone, None included, raises it even
      // when no press was held, and then the flags are cleared.
      switch (this.buttonType)
      {
        case ButtonTypes.NewsN:
        case ButtonTypes.NewsE:
        case ButtonTypes.NewsS:
        case ButtonTypes.NewsW:
        case ButtonTypes.NewsNE:
        case ButtonTypes.NewsNW:
        case ButtonTypes.NewsSE:
        case ButtonTypes.NewsSW:
        case ButtonTypes.NewsAnalog:
          break;
        default:
          raise_ButtonUp(this, null);
          break;
      }
      this.isDown = false;
      this.isDrag = false;
      this.Refresh();
    }
    /// <summary>
    /// Zones returned by GetButtonType: the News members are the ring (eight 45-degree snaps plus
    /// NewsAnalog for free rotation), and MoveL and MoveR are the lower corner buttons.
    /// </summary>
    public enum ButtonTypes
    {
      Analog,
      None,
      Top,
      Bottom,
      Left,
      Right,
      NewsAnalog,
      NewsN,
      NewsE,
      NewsS,
      NewsW,
      NewsNE,
      NewsNW,
      NewsSE,
      NewsSW,
      MoveL,
      MoveR
    }
  }
}
