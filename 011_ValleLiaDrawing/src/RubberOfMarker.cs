/*
 * Draws rubber marks for a set of marker pins. Each pin gets a ring around its box in every
 * viewport. When IsOneMarker is true, a "No." label goes in the top right of the clip bounds, with
 * a leader line from one ring to it. DrawRubber saves the graphics state and smoothing mode and
 * measures the label text once. It then pairs every pin with every viewport, drawing each line and
 * ring first with a wide background-colored pen and then with a narrower rubber-colored pen. The
 * label is drawn after the loops, and HideRubber suppresses rings, the leader line and the label.
 */
namespace ValleLia.Drawing {
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using static ValleLia.Application;
  using ValleLia.Math;
  using ValleLia.Tools;
  using Point = ValleLia.Math.Point;

  //===============================================================================
  public class RubberOfMarker {
    //---------------------------------------------------------
    public RubberOfMarker(MarkerPinItems items, string name) {
      // items may be null; DrawRubber then returns without drawing.
      this.markerPinItems = items;
      this.familyName     = name;
    }

    //---------------------------------------------------------
    public RubberOfMarker(MarkerPinItems items) {
      this.markerPinItems = items;
      this.familyName     = "Arial";
    }


    //---------------------------------------------------------
    public void DrawRubber(DrawingResource       drawingResource,
                           uint                  currentViewportID) {
      // A null or empty item set returns before any graphics state is saved.
      if(this.markerPinItems == null) {
        GC.KeepAlive(this);
        return;
      }
      if (this.markerPinItems.Count == 0) {
        GC.KeepAlive(this);
        return;
      }
      

      // Both the state and the smoothing mode are put back at the end. Anti-aliasing smooths the
      // rings and leader line.
      GraphicsState  state  = drawingResource.Graphics.Save();
      SmoothingMode  smooth = drawingResource.Graphics.SmoothingMode;
      drawingResource.Graphics.SmoothingMode = 
                            SmoothingMode.AntiAlias;

      //---------------------------------------------------------
      float thickness =(float)Application.DpiHelper.ToDevice(10);
      // xdist is a margin of 10 device units in drawing units. For example, ToDevice(10) = 10 at
      // Scale 2 gives 5.
      float xdist = (float)(thickness / drawingResource.Scale);

      // The font size shrinks as Scale grows, so the label keeps a steady screen size. For
      // example, RubberTextScale 1 at Scale 2 gives 5.
      float fontSize = (float)(drawingResource.RubberTextScale * (10.0 / drawingResource.Scale));
      Font font = new Font("Arial", fontSize, FontStyle.Regular);


      // Count was checked above, so index 0 exists. Only the first pin's number is measured and
      // later shown.
      int no = this.markerPinItems[0].No;
      string str = "No.";
      SizeF textSize = drawingResource.Graphics.MeasureString(str + no.ToString(), 
                                                             font);
      //---------------------------------------------------------
      // ナンバー表示はビューポートの右上に表示される
      //
      double top = -(drawingResource.ClipBounds.Top + xdist * 2);    
      // The label's top-left is placed in Y-up form, then negated again when drawn. For example,
      // clip Top 0, Right 400, xdist 5 and text width 60 give numberPos (335, -10).
      double right = drawingResource.ClipBounds.Right;
      Point numberPos = new Point(right - textSize.Width - xdist, top, 0);
      // Once any viewport with IsViewportBar is met, deviceViewport stays set for all later
      // viewports and pins. From then on it blocks leader lines and the label, but viewports
      // visited earlier may already have drawn a leader.
      Viewport deviceViewport = null;
      // Limits the leader line to one per call: it is set after the first line is drawn and
      // checked before any other.
      bool drawnFirstMarker = false;

      foreach (MarkerPinItem markerPinItem  in this.markerPinItems) {
        foreach (Viewport v in drawingResource.Layout.ViewportList.List) {
          Viewport viewport = v;

          if (viewport.IsViewportBar) {
            deviceViewport = viewport;
          }
          
          // The center is computed the same way as the ring center: box center plus half the depth
          // along the normal.
          Point normalVector = markerPinItem.Box.Normal * markerPinItem.Box.Depth * 0.5;
          Point center = markerPinItem.Box.Center + normalVector;

          Point center2 = viewport.PointToPaper(center);
          center2.Z = 0;

          Point edge0 = markerPinItem.Box.get_Edge(0);
          Point edge0Paper = viewport.PointToPaper(edge0);
          edge0Paper.Z = 0;

          Point edge1 = markerPinItem.Box.get_Edge(2);
          Point edge1Paper = viewport.PointToPaper(edge1);
          edge1Paper.Z = 0;

          // The value named diameter is used as the ring radius: 1.2 times the larger corner
          // distance. allowance then raises it to at least the text height. For example, distances
          // 10 and 6 with text height 14 give 12, then 14.
          double diameter = System.Math.Max(center2.Distance(edge0Paper), 
                                            center2.Distance(edge1Paper)) * 1.2;
          float allowance = textSize.Height;

          if (allowance < ((float)diameter)) {
            allowance = (float)diameter;
          }

          //-------------------------------------------------------
          // 引き出し線の始点は、球の中心からナンバー描画の方向に
          // 半径分ずらした位置にする
          //
          bool drawLine;
          // pos is moved from the ring center toward numberPos by allowance along the unit
          // direction, so the leader starts on the ring rather than at its center.
          Point pos = center2;
          if (deviceViewport == null) {
            Point deltaPos = numberPos - center2;
            Point deltaUnitVector = deltaPos.UnitVector() * allowance;
            pos.op_AdditionAssignment(deltaUnitVector);

            // A leader is drawn only for the viewport matching currentViewportID, only when
            // IsOneMarker is true and only if no leader has been drawn yet.
            if (viewport.ID == currentViewportID
                && this.markerPinItems.IsOneMarker()
                && drawnFirstMarker == false) {
              //
              // 現在のビューポートで最初のマーカーの時だけ
              // 引き出し線を描く
              //
              drawLine = true;
            }
            else {
              drawLine = false;
            }
          }
          else {
            //
            // ビューポートバーの場合は、計算しているナンバー表示位置に
            // 球が交差しないので、その位置計算をしない
            //
            drawLine           = false;
          }


          bool isInsideView = false;
          // Hidden rubber leaves both flags false, so nothing is drawn for this pair. The loop
          // still runs, and deviceViewport can still be set.
          if (this.HideRubber) {
            drawLine = false;
          }
          else {
            isInsideView = viewport.Range.Contains(center2.op_Implicit());
          }

          float penWidth = (float)Application.DpiHelper.ToDevice(5);
          Pen pen = new Pen(drawingResource.BackgroundColor,
                            (float)(penWidth / drawingResource.Scale));
          //---------------------------------------------------------
          // 線と球を背景色で最初に描画する。
          //
          try {
            if (drawLine) {
              // The line ends at the label's bottom edge in screen Y. For example, numberPos.Y -10
              // and text height 14 give 24.
              float tmp = (float)(textSize.Height - (float)numberPos.Y);
              drawingResource.Graphics.DrawLine(pen,
                                                (float)pos.X, (float)-pos.Y, 
                                                (float)numberPos.X, tmp);
            }

            // The bounding square has a side of 2 * allowance and is centered on the projected
            // center, with Y negated.
            if (isInsideView) {
              float diameter4 = allowance * 2f;
              drawingResource.Graphics.DrawEllipse(
                pen,
                (float)((float)center2.X - allowance),
                (float)((float)(-center2.Y) - allowance),
                diameter4, diameter4);
            }
          }
          catch (Exception exc) {
          }
          // The empty catch lets execution reach this point, so the pen is disposed even if
          // drawing throws.
          pen.Dispose();

          //---------------------------------------------------------
          // その上に印を付ける
          //
          Color c = Application.SystemColors.Rubber;
          penWidth = (float)Application.DpiHelper.ToDevice(3);
          pen = new Pen(c, (float)(penWidth / drawingResource.Scale));
          try {
            if (drawLine) {
              double lineEndY = textSize.Height - (float)numberPos.Y;
              drawingResource.Graphics.DrawLine(pen, 
                                                (float)pos.X, 
                                                (float)-pos.Y,
                                                (float) numberPos.X, 
                                                (float)lineEndY);
            }

            if (isInsideView) {
              float ringDiameter = allowance * 2f;

              drawingResource.Graphics.DrawEllipse(
                    pen,
                    (float)((float)center2.X - allowance),
                    (float)((float)(-center2.Y) - allowance),
                    ringDiameter, 
                    ringDiameter);
            }
          }
          catch (Exception exc) {
          }
          pen.Dispose();
          
          // Setting this flag here keeps the check at 446 false for every later pin and viewport.
          if (drawLine) {
            drawnFirstMarker = true;
          }
        }
      }

      //---------------------------------------------------------
      // ナンバー表示
      //
      if(deviceViewport == null 
          && this.markerPinItems.IsOneMarker()
          && !this.HideRubber) {
        // The label is drawn only with no viewport bar seen, IsOneMarker true and rubber shown. It
        // is a background-filled rectangle sized to the measured text, a rubber-colored underline,
        // then the text.
        try {
          //---------------------------------------------
          //（背景色）塗りつぶし描画する矩形領域を指定
          SolidBrush brush = new SolidBrush(drawingResource.BackgroundColor);
          float x2      = (float)numberPos.X;
          float y       = (float)(-numberPos.Y);
          float width   = textSize.Width;
          float height  = textSize.Height;

          //---------------------------------------------
          // 背景色において作図時に画面表示されている絵を隠す形で描いてゆく
          drawingResource.Graphics.FillRectangle(brush, x2, y, width, height);
          // The fill covers whatever is under the label area, so the text stays readable.
          brush.Dispose();
          
          //---------------------------------------------
          //
          // 矩形領域の下辺の線を描く
          //
          Color lineColor = Application.SystemColors.Rubber;
          float lineThickness = (float)Application.DpiHelper.ToDevice(3);
          Pen rectPen = new Pen(lineColor, 
                                (float)(lineThickness / drawingResource.Scale));

          //------------------------
          // 左下から右下へ引く線
          float lineX1 =  (float)numberPos.X;
          // The underline runs the text width at the label's bottom. With the example numbers it
          // goes from x 335 to 395 at y 24.
          float lineX2 =  (float)(width + numberPos.X);
          float lineY  =  (float)-(numberPos.Y - textSize.Height);

          drawingResource.Graphics.DrawLine(rectPen, lineX1, lineY, lineX2, lineY);
          rectPen.Dispose();

          //---------------------------------------------
          // 番号文字列を描く
          //
          SolidBrush textBrush = new SolidBrush(Application.SystemColors.Rubber);

          // The label re-reads pin 0's number, the same value used for the measurement.
          no = this.markerPinItems[0].No;
          str = "No.";
          string noString = str + no.ToString();

          //------------------------
          // 表示文字列
          drawingResource.Graphics.DrawString(noString, font, textBrush, 
                                              x2, y);
          textBrush.Dispose();
        }
        catch (Exception exc) { }
      }
      // The font lives until after the label, since both the measurement and DrawString use it.
      font.Dispose();

      // The saved smoothing mode is reapplied, then the state is restored and the clip bounds are
      // updated.
      drawingResource.Graphics.SmoothingMode = smooth;
      drawingResource.Graphics.Restore(state);
      drawingResource.UpdateClipBounds();

      GC.KeepAlive(this);
    }

    //---------------------------------------------------------
    MarkerPinItems  markerPinItems;
    string          familyName;
    /// <summary>
    /// When true, only the loop bookkeeping runs, and nothing appears.
    /// </summary>
    public bool     HideRubber = false;
  }
}
