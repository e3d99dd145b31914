/*
 * Draws the outline of a clip box as a rubber overlay on each viewport whose BeginDraw succeeds.
 * SetBox must be called before DrawRubber, and Visible must be set to true, because it defaults to
 * false and DrawRubber then returns at once. For each viewport, the box's eight corners are mapped
 * to paper coordinates and joined with GDI lines between BeginGdi and EndGdi. The lines form two
 * four-sided loops, then either the four joining edges when the box has depth, or lines along the
 * projected normal when it is flat. Any exception ends the loop silently, and the graphics state
 * saved at the start is still restored.
 */
namespace ValleLia.Drawing {
  using System;
  using System.Drawing;
  using ValleLia.Tools;
  using ValleLia.Math;
  using static ValleLia.Application;
  using Point = ValleLia.Math.Point;


  //===============================================================================
  public class RubberOfClipBox : IRubberItem {
    //---------------------------------------------------------
    public RubberOfClipBox() {
    }

    //---------------------------------------------------------
    public void SetBox(Box clipBox) {
      this.clipBox = clipBox;
    }

    //---------------------------------------------------------
    public Box GetBox() {
      return this.clipBox;
    }

    //---------------------------------------------------------
    public virtual void DrawRubber(DrawingResource drawingResource) {
      // Visible is a public field that defaults to false.
      if (!this.Visible) {
        return;
      }
      PointArray points;
      Viewport viewport;

      Layout layout = drawingResource.Layout;
      // A missing layout or viewport list returns before the state is saved, so there is nothing
      // to restore.
      if (layout == null) {
        return;
      }
      if (layout.ViewportList == null) {
        return;
      }

      System.Drawing.Drawing2D.GraphicsState state =
                                    drawingResource.Graphics.Save();
      DrawEntity entity = new DrawEntity();
      try {
        Color drawColor = Application.SystemColors.Rubber;
        float thick = (float)Application.DpiHelper.ToDevice(2);

        Pen pen = new Pen(drawColor, (float)(thick / drawingResource.Scale));
        // The loop below reads indices 0 to 7, so GetEdges must return at least eight corners. It
        // is called once and shared by every viewport.
        PointArray edges = this.clipBox.GetEdges();

        foreach (Viewport vpt in drawingResource.Layout.ViewportList.List) {
          viewport = vpt;

          // Projection and drawing happen only when BeginDraw returns true, and EndDraw is paired
          // with that success.
          if (viewport.BeginDraw(drawingResource)) {
            points = new PointArray();

            // ボックスの頂点は技術者座標なので、ペーパーの座標に変更する
            for (int i = 0; i < 8; i++) {
              // Each corner goes through ToPaperMatrix, is multiplied by the viewport scale, then
              // has Y negated. For example, a corner mapped to (3,2) at scale 2 becomes (6,-4).
              Matrix m = viewport.ToPaperMatrix;
              Point point = edges[i] * m * viewport.Scale;
              point.Y =   -point.Y;

              points.Add(point);
            }



            // All GdiGraphics calls for this viewport sit between BeginGdi and EndGdi, and EndGdi
            // runs before EndDraw.
            drawingResource.BeginGdi();

            Color c = Application.SystemColors.Rubber;
            // These four lines join 0-1, 2-3, 4-5 and 6-7. The next four add 1-2, 3-0, 5-6 and
            // 7-4, closing the loops 0-1-2-3 and 4-5-6-7.
            drawingResource.GdiGraphics.DrawLine(points[0].op_Implicit(), 
                                                 points[1].op_Implicit(),
                                                 c, 2);
            c = Application.SystemColors.Rubber;
            drawingResource.GdiGraphics.DrawLine(points[2].op_Implicit(),
                                                 points[3].op_Implicit(),
                                                 c, 2);
            c = Application.SystemColors.Rubber;
            drawingResource.GdiGraphics.DrawLine(points[4].op_Implicit(),
                                                 points[5].op_Implicit(),
                                                 c, 2);
            c = Application.SystemColors.Rubber;
            drawingResource.GdiGraphics.DrawLine(points[6].op_Implicit(),
                                                 points[7].op_Implicit(),
                                                 c, 2);

            c = Application.SystemColors.Rubber;
            drawingResource.GdiGraphics.DrawLine(points[1].op_Implicit(),
                                                 points[2].op_Implicit(),
                                                 c, 2);
            c = Application.SystemColors.Rubber;
            drawingResource.GdiGraphics.DrawLine(points[3].op_Implicit(),
                                                 points[0].op_Implicit(),
                                                 c, 2);
            c = Application.SystemColors.Rubber;
            drawingResource.GdiGraphics.DrawLine(points[5].op_Implicit(),
                                                 points[6].op_Implicit(),
                                                 c, 2);
            c = Application.SystemColors.Rubber;
            drawingResource.GdiGraphics.DrawLine(points[7].op_Implicit(),
                                                 points[4].op_Implicit(),
                                                 c, 2);


            // With positive depth, the loops are joined 0-4, 1-5, 2-6 and 3-7, completing twelve
            // edges. A depth of zero or less takes the normal branch instead.
            if (this.clipBox.Depth > 0) {
              c = Application.SystemColors.Rubber;
              drawingResource.GdiGraphics.DrawLine(points[0].op_Implicit(),
                                                   points[4].op_Implicit(),
                                                   c, 2);
              c = Application.SystemColors.Rubber;
              drawingResource.GdiGraphics.DrawLine(points[1].op_Implicit(),
                                                   points[5].op_Implicit(),
                                                   c, 2);
              c = Application.SystemColors.Rubber;
              drawingResource.GdiGraphics.DrawLine(points[2].op_Implicit(),
                                                   points[6].op_Implicit(),
                                                   c, 2);
              c = Application.SystemColors.Rubber;
              drawingResource.GdiGraphics.DrawLine(points[3].op_Implicit(),
                                                   points[7].op_Implicit(),
                                                   c, 2);

            }
            else {
              //
              // 法線ベクトルを書く
              //
              Point normal = viewport.VectorToPaper(this.clipBox.Normal);
              // The normal is converted with VectorToPaper rather than PointToPaper, and its Y is
              // flipped to match the corners.
              normal.Y = -normal.Y;

              //
              // Z方向が書き込める角度の時だけ法線ベクトルを描く
              //
              if (!normal.IsNearXY()) {
                //------------------------
                c = Application.SystemColors.Rubber;
                // A DrawXline is made from each of corners 0 to 3 along the normal. When IsNearXY
                // reports true, a flat box gets only its two loops.
                drawingResource.GdiGraphics.DrawXline(points[0].op_Implicit(),
                                                      normal.op_Implicit(),
                                                      c, 2);
                //------------------------
                c = Application.SystemColors.Rubber;
                drawingResource.GdiGraphics.DrawXline(points[1].op_Implicit(),
                                                      normal.op_Implicit(),
                                                      c, 2);
                //------------------------
                c = Application.SystemColors.Rubber;
                drawingResource.GdiGraphics.DrawXline(points[2].op_Implicit(),
                                                      normal.op_Implicit(),
                                                      c, 2);
                //------------------------
                c = Application.SystemColors.Rubber;
                drawingResource.GdiGraphics.DrawXline(points[3].op_Implicit(),
                                                      normal.op_Implicit(),
                                                      c,2 );
              }
            }
            drawingResource.EndGdi();
            viewport.EndDraw(drawingResource);
          }
          // This runs whether or not BeginDraw succeeded. ExcludeClipTo acts on the shared
          // Graphics, whose clip carries into later viewports of this loop until Restore.
          if (!viewport.NonBackground) {
            viewport.ExcludeClipTo(drawingResource.Graphics);
          }
          // Cancel is checked after each viewport, so lines already drawn stay and the remaining
          // viewports are skipped.
          if (drawingResource.Cancel) {
            break;
          }
        }
      }
      catch (Exception exception) {
      }

      // Restore follows the try/catch, so normal completion, a break and a swallowed exception all
      // end with the state saved before the loop.
      drawingResource.Graphics.Restore(state);
      drawingResource.UpdateClipBounds();
    }

    //---------------------------------------------------------
    public virtual bool IsBlink() {
      // Always false, so the clip box is drawn steadily.
      return false;
    }

    //---------------------------------------------------------
    ValleLia.Math.Box clipBox;
    /// <summary>
    /// Public flag read at the start of DrawRubber.
    /// </summary>
    public bool Visible;
  }
}
