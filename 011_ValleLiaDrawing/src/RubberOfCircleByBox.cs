/*
 * Draws a ring around one box as a temporary rubber overlay on the layout's viewports. Callers set
 * BaseBox, and optionally ViewportName and IsRoute, before calling DrawRubber. The public
 * DrawRubber saves the graphics state, hands each viewport to the protected overload, then
 * restores the state. The overload projects the box to paper, sizes the ring from two box corners
 * and strokes it twice: first a wide background-colored pen, then a narrower rubber-colored pen on
 * top.
 */
namespace ValleLia.Drawing {
  using System;
  using System.Drawing;
  using System.Collections.Generic;
  using ValleLia.Math;
  using Point = ValleLia.Math.Point;

  public class RubberOfCircleByBox : IRubberItem {
    //---------------------------------------------------------
    public RubberOfCircleByBox() {
    }

    //---------------------------------------------------------
    public uint ExternalID {
      get { return this.externalID; }
      set { this.externalID = value; }
    }

    //---------------------------------------------------------
    public uint ID {
      get { return this.id; }
      set { this.id = value; }
    }

    //---------------------------------------------------------
    public bool IsRoute {
      set { this.isRoute = value; }
      get { return this.isRoute; }
    }

    //---------------------------------------------------------
    public string ViewportName {
      set { this.viewportName = value; }
    }

    //---------------------------------------------------------
    public Box BaseBox {
      set { this.box = value; }
    }

    //---------------------------------------------------------
    public virtual void DrawRubber(DrawingResource drawingResource) {
      // The state is saved once around the whole loop, and UpdateClipBounds runs after the restore
      // so the resource's clip bounds match the restored graphics.
      System.Drawing.Drawing2D.GraphicsState state = drawingResource.Graphics.Save();

      foreach (Viewport v in drawingResource.Layout.ViewportList.List) {
        Viewport viewport = v;
        this.DrawRubber(drawingResource, viewport);
      }

      drawingResource.Graphics.Restore(state);
      drawingResource.UpdateClipBounds();

      // Keeps this instance reachable until drawing has finished.
      GC.KeepAlive(this);
    }

    //---------------------------------------------------------
    protected void DrawRubber(DrawingResource drawingResource,
                              Viewport viewport) {
      //---------------------------------------------
      //
      // 指定のビューポート名では無い場合はスキップ
      //
      if (!string.IsNullOrEmpty(this.viewportName)) {
        // A null or empty ViewportName means draw on every viewport; otherwise viewports whose
        // IsDrawViewportName rejects the name are skipped.
        string val = this.viewportName;
        if (!viewport.IsDrawViewportName(val, null)) {
          GC.KeepAlive(this);
          return;
        }
      }

      //---------------------------------------------
      //
      // 円の中心=ボックスの中心+法線の方向
      //
      Point normalVector = this.box.Normal * this.box.Depth * 0.5;
      // The center is the box center moved half the depth along the normal. For example, Center
      // (0,0,0), Normal (0,0,1) and Depth 4 give (0,0,2).
      Point centerPoint  = this.box.Center + normalVector;
      // Z is zeroed after projection so that the distances below are measured in the paper plane
      // only.
      Point center = viewport.PointToPaper(centerPoint);
      center.Z = 0;

      //
      // ビューポートの矩形領域:center内に入っていない場合はスキップ
      //
      if (!viewport.Range.Contains(center.op_Implicit())) {
        // The ring is skipped whenever its projected center lies outside the viewport range, even
        // if part of the ring would overlap it.
        GC.KeepAlive(this);
        return;
      }

      //
      // ボックスのエッジを求める
      //
      Point edge0 = this.box.get_Edge(0);
      // Corners 0 and 2 are projected the same way as the center, and the farther of the two sets
      // the radius.
      Point edge0Paper = viewport.PointToPaper(edge0);
      edge0Paper.Z = 0;

      Point edge1 = this.box.get_Edge(2);
      Point edge1Paper = viewport.PointToPaper(edge1);
      edge1Paper.Z = 0;

      //
      // 円の半径=centerとエッジとの距離*倍率
      //
      double val2 = System.Math.Max(center.Distance(edge0Paper),
                                    center.Distance(edge1Paper)) * 1.2;

      // Radius example: corner distances 10 and 6 give 12. A route caps this at 8, and the floor
      // below lifts anything under 5, so 3 becomes 3.6 and then 5.
      if (this.isRoute) {
        val2 = System.Math.Min(val2, 8d);
      }

      val2 = System.Math.Max(val2, 5d);

      // Paper Y is negated for the Graphics Y-down axis, and the ellipse's bounding square has a
      // side of twice the radius.
      float boxLeft = (float)(center.X - val2);
      float boxTop = (float)(-center.Y - val2);
      float diameter = (float)val2 * 2f;

      //---------------------------------------------
      //
      // 最初にｷｬﾝﾊﾞｽの背景色で描いて、その上にラバー色で描いて表示する
      //
      double penWidth = ((float)Application.DpiHelper.ToDevice(5));
      // Pen widths are divided by Scale so the stroke keeps the same on-screen thickness at any
      // zoom. This 5-unit background stroke leaves a halo around the 3-unit rubber stroke drawn
      // over it.
      Pen pen = new Pen(drawingResource.BackgroundColor,
                        (float)(penWidth / drawingResource.Scale));

      drawingResource.Graphics.DrawEllipse(pen, boxLeft, boxTop, diameter, diameter);
      pen.Dispose();

      //---------------------------------------------
      //
      // ラバー色で描画
      //
      Color c = Application.SystemColors.Rubber;
      penWidth = ((float)Application.DpiHelper.ToDevice(3));
      pen = new Pen(c, (float)(penWidth / drawingResource.Scale));

      drawingResource.Graphics.DrawEllipse(pen, boxLeft, boxTop, diameter, diameter);
      pen.Dispose();

      GC.KeepAlive(this);
    }

    //---------------------------------------------------------
    public virtual bool IsBlink() {
        // Always false, so the ring is drawn steadily.
        return false;
    }

    //---------------------------------------------------------
    uint externalID;
    uint               id      = 0;
    bool               isRoute = false;
    string             viewportName;
    ValleLia.Math.Box    box;
  }
}
