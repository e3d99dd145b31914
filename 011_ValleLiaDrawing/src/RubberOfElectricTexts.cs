/*
 * Draws temporary text labels for line segments, grouped by the viewport ID they were added under.
 * AddTextItem files each label in its viewport's list. The public DrawRubber saves the Graphics
 * state, visits every viewport of the layout and draws only that viewport's list, then restores
 * the state and refreshes the clip bounds. Each TextItem works out its own reading direction with
 * CheckVector. It then draws itself at the segment midpoint inside a rotated transform, over a
 * filled background so the line beneath does not show through the text.
 */
using System;
using System.Collections.Generic;
using how = System.Runtime.InteropServices;
using System.Drawing;

namespace ValleLia.Drawing
{
  public class RubberOfElectricTexts : IRubberItem
  {
    public class TextItem
    {
      /// <summary>
      /// Floor for minimumLength in CheckVector: a segment shorter than 1 paper unit still reports
      /// length 1.
      /// </summary>
      private const float dispMinimumLength = 1;
      public string Text;
      public uint ViewportID;
      public Math.Point S;
      public Math.Point E;
      public TextItem(string text, Math.Point s, Math.Point e)
      {
        this.Text = text;
        this.S = s;
        this.E = e;
      }
      /// <summary>
      /// Direction from S to E. When the two points coincide in X and Y, the X unit vector is used
      /// so the angle calculation still has a direction.
      /// </summary>
      public Math.Point TextVector
      {
        get
        {
          Math.Point _vector;
          if(E.IsNearXY(S) == false)
          {
            _vector = (E - S);
          }
          else
          {
            _vector = Math.Point.XVector;
          }
          return _vector;
        }
      }
      /// <summary>
      /// Maps TextVector into paper space and returns results through the ref arguments. A vector
      /// with X-Y length gives verticalFlag 0 and a rotation angle. A vector with none gives flag 1
      /// or 2 and angle 0. minimumLength is the paper length, raised to at least dispMinimumLength.
      /// </summary>
      public void CheckVector(Viewport viewport, ref int verticalFlag, ref float angle, ref double minimumLength)
      {
        Math.Point paperVector = this.TextVector;

        // 単位ベクトルだとY軸も計算に入ってしまうので1:1:1に調整する
        paperVector = viewport.VectorToPaper(paperVector);
        // A vector along Z alone has no drawable direction on paper, so only its Z sign picks the
        // flag. Z above 0.001 gives 1; anything else, including zero and tiny positive values,
        // gives 2.
        if (Math.Calc.IsNearZero(paperVector.LengthXY()) == true)
        {
          angle = 0;
          if (paperVector.Z > 0.001)
          {
            verticalFlag = 1;
          }
          else
          {
            verticalFlag = 2;
          }
          return;
        }

        verticalFlag = 0;
        paperVector.Y *= -1; // academicPaper領域では水平方向がプラス、それ以外はマイナス

        Math.Point upperVertical = paperVector.Vertical(); // これで算出して実装はうまくいってる
        double YfromX = upperVertical.X;
        double XfromY = -upperVertical.Y;

        // tan 75° is about 3.732. With YfromX >= 0 and XfromY <= 0 the vector is always reversed.
        // When both are positive it is reversed only if YfromX exceeds 3.732 times XfromY: 4 and 1
        // reverses, 3 and 1 does not. When both are negative the comparison is inverted. Reversal
        // turns the angle below by 180 degrees but keeps the same line.
        double tangent75 = System.Math.Tan(Math.Angle.ToRadian(75));
        // Yが左にあるときかXが上にあるとき（正の方向)の時
        if ((YfromX >= 0 && XfromY <= 0))
        {
          // 矢印の方向を逆にする
          paperVector *= -1;
        }
        else if (YfromX > 0 && XfromY > 0)
        {
          double diffY = System.Math.Abs(XfromY) * tangent75;
          if (System.Math.Abs(YfromX) > diffY)
          {
            paperVector *= -1;
          }
        }
        else if (YfromX < 0 && XfromY < 0)
        {
          double diffY = System.Math.Abs(XfromY) * tangent75;
          if (System.Math.Abs(YfromX) < diffY)
          {
            paperVector *= -1;
          }
        }

        // The angle goes unchanged to Graphics.RotateTransform, so it is used as degrees.
        angle = (float)paperVector.AngleXY();
        double vectorLength = (float)paperVector.LengthXY();
        minimumLength = vectorLength;
        if (vectorLength < dispMinimumLength) // 線分が短すぎる場合は調整する(別途チェックするほうがいいかも）
        {
          minimumLength = dispMinimumLength;
        }
      }
      public void DrawRubber(DrawingResource drawingResource, Viewport viewport, SizeF textSize, Font font, SolidBrush bgBrush, SolidBrush textBrush)
      {
        Math.Point pt = new Math.Point();
        Math.Matrix m = viewport.ToPaperMatrix;
        // Midpoint of S and E, taken to paper coordinates and multiplied by the viewport scale. Y
        // is negated to match the downward Y of GDI+ drawing coordinates.
        pt = (S + E) * 0.5 * m * viewport.Scale;
        pt.Y = -pt.Y;
        Math.Point ptAngleTest = pt;

        double minimumLength = 100;

        int verticalFlag = 0;
        float angle = 0;
        this.CheckVector(viewport, ref verticalFlag, ref angle, ref minimumLength); // 自身の現在向きを計算しangleに格納する

        // The point is rotated by -angle because the Graphics is rotated by +angle before drawing.
        // The two cancel, so the text lands on the midpoint while the glyphs follow the segment.
        ptAngleTest.RotateZ(-(double)angle);
        PointF drawPointAngleTest;
        drawPointAngleTest = new PointF((float)ptAngleTest.X, (float)ptAngleTest.Y);

        StringFormat sf = new StringFormat();

        // LineAlignment設定
        if (verticalFlag == 1)
        {
          // Upward vertical (flag 1) puts the text above and to the right of the point. Downward
          // (flag 2) puts it below and to the left. Otherwise the text is centred horizontally and
          // sits just above the point.
          sf.LineAlignment = StringAlignment.Far;
          sf.Alignment = StringAlignment.Near;
        }
        else if (verticalFlag == 2)
        {
          sf.LineAlignment = StringAlignment.Near;
          sf.Alignment = StringAlignment.Far;
        }
        else
        {
          sf.LineAlignment = StringAlignment.Far;
          sf.Alignment = StringAlignment.Center;
        }
        sf.FormatFlags = StringFormatFlags.NoWrap;

        // 文字列描画
        string drawText = this.Text; // 表示文字列

        SizeF stringSize = drawingResource.Graphics.MeasureString(drawText, font);

        // 描画
        drawingResource.Graphics.RotateTransform(angle);

        float w = drawPointAngleTest.X;
        float h = drawPointAngleTest.Y;

        // 表示位置を調整
        if (sf.Alignment == StringAlignment.Center)
        {
          // FillRectangle ignores StringFormat, so the background's top-left corner is derived
          // from the same alignment. For example, point (100, 50), text 40x12, centred and Far
          // gives the corner (80, 38).
          w = (float)(w - (stringSize.Width * 0.5));
        }
        else if (sf.Alignment == StringAlignment.Far)
        {
          w = (float)(w - stringSize.Width);
        }
        if (sf.LineAlignment == StringAlignment.Far)
        {
          h = (float)(h - stringSize.Height);
        }
        else if (sf.LineAlignment == StringAlignment.Center)
        {
          h = (float)(h - stringSize.Height * 0.5);
        }

        // One device pixel converted to drawing units with the same divide-by-Scale,
        // times-RubberTextScale conversion the font size uses.
        double dBorderSize = (float)Application.DpiHelper.ToDevice(1);
        float borderSize = (float)(dBorderSize / drawingResource.Scale * drawingResource.RubberTextScale);

        float myHeight = (float)(stringSize.Height - borderSize); // 下に出てしまう？線分と文字が重ならないようわずかに小さくする

        drawingResource.Graphics.FillRectangle(bgBrush, w, h, stringSize.Width, myHeight);
        PointF drawPointText = new PointF(drawPointAngleTest.X, drawPointAngleTest.Y);

        drawingResource.Graphics.DrawString(drawText, font, textBrush, drawPointText, sf);

        // Undoes the rotation, so the next item starts from the unrotated transform.
        drawingResource.Graphics.RotateTransform(-angle);
      }
    }

    private SizeF textSize;

    /// <summary>
    /// Labels keyed by viewport ID; the per-viewport DrawRubber looks each list up by Viewport.ID.
    /// </summary>
    Dictionary<uint, List<TextItem>> textItems;

    public RubberOfElectricTexts(SizeF textSize)
    {
      this.textItems = new Dictionary<uint,List<TextItem>>();
      this.textSize = textSize;
    }
    public RubberOfElectricTexts()
    {
      this.textItems = new Dictionary<uint, List<TextItem>>();
      this.textSize = new SizeF(10, 10);
    }

    /// <summary>
    /// The list is created with the first label for a viewport; duplicate labels are kept as
    /// separate items.
    /// </summary>
    public void AddTextItem(uint viewportID, string text, Math.Point s, Math.Point e)
    {
      List<TextItem> items = null;
      if(this.textItems.TryGetValue(viewportID, out items) == false)
      {
        items = new List<TextItem>();
        this.textItems[viewportID] = items;
      }
      items.Add(new TextItem(text, s, e));
    }
    /// <summary>
    /// Viewports without labels, or whose BeginDraw fails, return before anything touches the
    /// Graphics.
    /// </summary>
    private void DrawRubber(DrawingResource drawingResource, Viewport viewport, SizeF textSize)
    {
      List<TextItem> items = null;
      if(this.textItems.TryGetValue(viewport.ID, out items) == false)
      {
        // 該当ビューポートにアイテムがない
        return;
      }

      if (viewport.BeginDraw(drawingResource) == false)
      {
        return;
      }

      double h = textSize.Height;
      // With height 10, Scale 2 and RubberTextScale 1, the font size is 5.
      float rubberFontSize = (float)((h / drawingResource.Scale) * drawingResource.RubberTextScale); // ラバーバンドの文字列表示はビューポートやペーパースペースの
                                                                                                     // スケールに影響を受けないようにする。&文字高さはスクリーンサイズに影響を受けない
                                                                                                     // (ズームイン・ズームアウトしても文字高さは同じに表示しないと、クリックによる仮登録時に位置がずれる)

      string fn = "ＭＳ Ｐゴシック"; // 文字フォント
      Font rubberFont = new Font(fn, rubberFontSize, FontStyle.Regular);

      // The font and brushes are shared by all items of this viewport and disposed after the loop.
      SolidBrush bgBrush = new SolidBrush(drawingResource.BackgroundColor);
      SolidBrush textBrush = new SolidBrush(Application.SystemColors.Rubber);
      // 描画開始
      try
      {
        foreach (TextItem item in items)
        {
          item.DrawRubber(drawingResource, viewport, textSize, rubberFont, bgBrush, textBrush);
        }
        // 描画終了
        viewport.EndDraw(drawingResource);
        // Clipping changed here stays on the shared Graphics until the public DrawRubber restores
        // the saved state.
        if (viewport.NonBackground == false)
        {
          // ビューポートの範囲外はラバーバンドを書かない
          viewport.ExcludeClipTo(drawingResource.Graphics);
        }
      }
      catch (Exception)
      {
      }
      bgBrush.Dispose();
      textBrush.Dispose();
      rubberFont.Dispose();
    }

    /// <summary>
    /// The Graphics state is saved before the viewport loop and restored after it, because
    /// per-viewport drawing changes the clipping.
    /// </summary>
    public virtual void DrawRubber(DrawingResource drawingResource)
    {
      Graphics g = drawingResource.Graphics;

      System.Drawing.Drawing2D.GraphicsState state = g.Save();

      foreach (Viewport viewport in drawingResource.Layout.ViewportList.List)
      {
        DrawRubber(drawingResource, viewport, this.textSize);
      }
      g.Restore(state);
      drawingResource.UpdateClipBounds();
    }

    public virtual bool IsBlink()
    {
      return false;
    }
  }
}
