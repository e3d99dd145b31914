/*
 * Draws one temporary text label for a route segment in each viewport of the layout that passes
 * its filters. An IPoints provider can optionally replace the end points per viewport. For each
 * viewport, DrawRubber checks the name and target filters, maps the segment midpoint to paper
 * space, and has CheckVector pick the text angle or a vertical mode. It then measures the text;
 * when the text is wider than the segment, it shrinks the text, swaps in subText or draws a small
 * triangle instead. Finally it paints a plain or rounded background, an optional box or circle
 * decoration, the text and, for vertical segments, a leader line. All of this happens inside a
 * rotated transform that is undone before EndDraw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using how = System.Runtime.InteropServices;

namespace ValleLia.Drawing
{
  public class RubberOfRouteText : IRubberItem
  {
    #region 宣言
    private Math.Point s = Math.Point.Empty; // 始点
    private Math.Point e = Math.Point.Empty; // 終点
    /// <summary>
    /// When not empty, TextVector uses this direction instead of e minus s.
    /// </summary>
    private Math.Point vector; // ベクトル
    private string text; // 表示文字列
    private SizeF textSize = new SizeF(10,10); // 線分文字サイズ
    /// <summary>
    /// Shown instead of text when text is wider than a horizontal segment.
    /// </summary>
    private string subText; // 代替文字列
    private bool ductMode; // ダクトモード(centerを基準に表示する)

    /// <summary>
    /// Raises the text by offsetY times the viewport scale, only when the segment is not vertical.
    /// </summary>
    private double offsetY; // オフセットY

    private const float dispMinimumLength = 1;

    /// <summary>
    /// toolTip or redBack switches the background from a plain fill to a rounded, framed box.
    /// redBack decides the fill colour when both are set.
    /// </summary>
    private bool toolTip; // ToolTip表示（背景、枠、エッジの表示)

    private bool redBack; // 背景を赤にする

    /// <summary>
    /// When the text does not fit and this is set, a triangle at the midpoint is drawn instead of
    /// the text.
    /// </summary>
    private bool dispTriangle; // ToolTip表示が小さい場合に表示する三角

    private bool noWidthCheck; // 文字幅のチェックをおこなわない
    
    /// <summary>
    /// Makes the decoration as wide as it is high and squeezes wider text horizontally to fit
    /// inside it.
    /// </summary>
    private bool decorationFit;
    private DecorationType decoration; // 文字装飾

    /// <summary>
    /// Converted through DpiHelper.ToDevice and divided by the drawing scale in DrawTriangleRubber.
    /// </summary>
    private const float TriangleSize = 8f; // ミリ
    #endregion

    private string viewportName;
    /// <summary>
    /// Supplies end points per viewport. SetRubberPoints may overwrite s and e, and returning false
    /// skips that viewport. Because the fields themselves are overwritten, the next viewport starts
    /// from the previous viewport's values.
    /// </summary>
    public interface IPoints
    {
      bool SetRubberPoints(Viewport viewport, uint TargetID, ref Math.Point s, ref Math.Point e);
    }

    public enum DecorationType
    {
      None,
      Box,
      Circle,
      Cube = 3,
      Square = 4,
    }

    /// <summary>
    /// Passed to SetRubberPoints. With DrawingTargetIDOnly set, only viewports whose DrawEntities
    /// contain this ID draw the label.
    /// </summary>
    public uint TargetID; // 対象IDのビューポートにのみ表示する場合に指定
    public bool DrawingTargetIDOnly; // TargetIDをのみを対象にするか

    public RubberOfRouteText(Math.Point s, Math.Point e, Math.Point vector, string text)
    {
      this.s = s;
      this.e = e;
      this.vector = vector;
      this.text = text;
      viewportName = "";
    }
    public RubberOfRouteText(Math.Point s, Math.Point e, string text, string subText)
    {
      this.s = s;
      this.e = e;
      this.text = text;
      this.subText = subText;
      viewportName = "";
    }
    public RubberOfRouteText(Math.Point s, Math.Point e, string text)
    {
      this.s = s;
      this.e = e;
      this.text = text;
      viewportName = "";
    }
    /// <summary>
    /// s and e stay Empty unless an IPoints provider fills them in before drawing.
    /// </summary>
    public RubberOfRouteText(string text)
    {
      this.text = text;
      viewportName = "";
    }

    public bool DuctMode
    {
      set { ductMode = value; }
    }

    public IPoints RubberPoints { set { rubberPoints = value; } }

    public double OffsetY
    {
      set { offsetY = value; }
    }

    public bool ToolTip
    {
      set { toolTip = value; }
    }
    public bool RedBack
    {
      set { redBack = value; }
    }

    public bool DispTriangle
    {
      set { dispTriangle = value; }
    }
    public bool NoWidthCheck
    {
      set { noWidthCheck = value; }
    }

    public bool DecorationFit
    {
      set { decorationFit = value; }
    }
    public DecorationType Decoration
    {
      set { decoration = value; }
    }
    public string ViewportName
    {
      set { viewportName = value; }
    }
    public SizeF TextSize
    {
      set { textSize = value; }
    }

    /// <summary>
    /// An empty vector falls back to e minus s. A zero result reaches CheckVector as a vector with
    /// no length and is drawn as the downward vertical case (flag 2).
    /// </summary>
    public Math.Point TextVector
    {
      get
      {
        Math.Point _vector;
        if(vector.IsEmpty() == true)
        {
          _vector = (e - s);
        }
        else
        {
          _vector = vector;
        }
        return _vector;
      }
    }
    IPoints rubberPoints = null; // アンカー点によるポイントの算出が必要か
    
    /// <summary>
    /// The name filter, target filter and points provider are all checked before BeginDraw, so a
    /// rejected viewport leaves the Graphics untouched. Once BeginDraw succeeds, every path that
    /// draws something ends with EndDraw.
    /// </summary>
    protected void DrawRubber(DrawingResource drawingResource, Viewport viewport)
    {
      if(String.IsNullOrEmpty(viewportName) == false)
      {
        if(viewport.IsDrawViewportName(viewportName, null) == false)
        {
          return;
        }
      }
      if(this.DrawingTargetIDOnly == true)
      {
        uint targetID = this.TargetID;
        if(viewport.DrawEntities.Contains(targetID) == false)
        {
          return;
        }
      }

      if(this.rubberPoints != null)
      {
        if(this.rubberPoints.SetRubberPoints(viewport, this.TargetID, ref this.s, ref this.e) == false)
        {
          return;
        }
      }
      if(viewport.BeginDraw(drawingResource) == false)
      {
        return;
      }
      // 描画開始
      Font rubberFont = null;
      try 
      { 
        Math.Point pt = new Math.Point();
        Math.Point ptAngleTest = new Math.Point(); // テスト用の点
        Math.Matrix m = viewport.ToPaperMatrix;
        // Midpoint in paper coordinates scaled by the viewport, with Y negated for the downward
        // GDI+ Y. ptAngleTest keeps this unshifted midpoint for the triangle and the leader line.
        pt = (s + e) * 0.5 * m * viewport.Scale;
        pt.Y = -pt.Y;
        ptAngleTest = pt;

        double minimumLength = 100;

        int verticalFlag = 0;
        float angle = 0;
        this.CheckVector(viewport, ref verticalFlag, ref angle, ref minimumLength); // 自身の現在向きを計算しangleに格納する

        // デコレーションとテキストの間隔を見せるための調整
        if(verticalFlag == 1) // 始点から終ん点で上を向いている
        {
          // Vertical segments have angle 0, so the anchor moves 20 device units right and up (flag
          // 1) or left and down (flag 2). The units are converted like the font: RubberTextScale
          // times ToDevice(20) over Scale. If ToDevice(20) is 20, Scale 2 and RubberTextScale 1,
          // the shift is 10 on each axis.
          pt.X = ((double)drawingResource.RubberTextScale * ((Application.DpiHelper.ToDevice(20)) / drawingResource.Scale)) + pt.X;
          pt.Y = pt.Y - ((double)drawingResource.RubberTextScale * ((Application.DpiHelper.ToDevice(20)) / drawingResource.Scale));
        }
        else if(verticalFlag == 2) // 始点から終ん点で下を向いている
        {
          pt.X = pt.X - ((double)drawingResource.RubberTextScale * ((Application.DpiHelper.ToDevice(20)) / drawingResource.Scale));
          pt.Y = ((double)drawingResource.RubberTextScale * ((Application.DpiHelper.ToDevice(20)) / drawingResource.Scale)) + pt.Y;
        }

        // Both points are rotated by -angle to cancel the RotateTransform(angle) applied before
        // drawing, so on screen they sit at their unrotated positions.
        pt.RotateZ(-(double)angle);
        ptAngleTest.RotateZ(-(double)angle);
        PointF drawPoint;
        PointF drawPointAngleTest;
        drawPoint = new PointF((float)pt.X, (float)pt.Y);
        drawPointAngleTest = new PointF((float)ptAngleTest.X, (float)ptAngleTest.Y);

        if(verticalFlag == 0) // 垂直方向でない時
        {
          // Applied after the rotation, so the offset moves the text perpendicular to the segment,
          // along the text's up direction.
          drawPoint.Y = (float)(drawPoint.Y - (float)(viewport.Scale * this.offsetY));
        }
        StringFormat sf = new StringFormat();

        // LineAlignment設定
        if(verticalFlag == 1)
        {
          sf.LineAlignment = StringAlignment.Far;
          sf.Alignment = StringAlignment.Near;
        }
        else if(verticalFlag == 2)
        {
          sf.LineAlignment = StringAlignment.Near;
          sf.Alignment = StringAlignment.Far;
        }
        else
        {
          // Duct mode centres the text vertically on the anchor instead of placing it above.
          if(ductMode == true)
          {
            sf.LineAlignment = StringAlignment.Center;
          }
          else
          {
            sf.LineAlignment = StringAlignment.Far;
          }
          sf.Alignment = StringAlignment.Center;
        }
        sf.FormatFlags = StringFormatFlags.NoWrap;

        // 文字列描画
        string drawText = text; // 表示文字列
        float rubberFontSize = (float)((textSize.Height / drawingResource.Scale) * drawingResource.RubberTextScale); // ラバーバンドの文字列表示はビューポートやペーパースペースの
                                                                                                                     // スケールに影響を受けないようにする。&文字高さはスクリーンサイズに影響を受けない
                                                                                                                     // (ズームイン・ズームアウトしても文字高さは同じに表示しないと、クリックによる仮登録時に位置がずれる)

        string rubfontFamily = "ＭＳ Ｐゴシック"; // 文字フォント
        rubberFont = new Font(rubfontFamily, rubberFontSize, FontStyle.Regular);
        SizeF stringSize = drawingResource.Graphics.MeasureString(drawText, rubberFont);

        // The width limit is viewport.Scale times minimumLength, the segment length on screen.
        // With noWidthCheck set, or for vertical segments, the text is drawn at full size whatever
        // the segment length.
        if(!this.noWidthCheck)
        {
          // ビューポート内で矢印がはみ出ている場合はそもそも表示しない
          if(verticalFlag == 0) // 水平向きの場合のみ、はみ出しの考慮を行う
          {
            if(stringSize.Width > (viewport.Scale * minimumLength))
            {
              if(string.IsNullOrEmpty(this.subText) == true)
              {
                // subTextがない場合
                if(dispTriangle == true)
                {
                  this.DrawTriangleRubber(drawingResource, drawPointAngleTest, angle);
                  viewport.EndDraw(drawingResource);
                  if(viewport.NonBackground == false)
                  {
                    // ビューポートの範囲外はラバーバンドを書かない
                    viewport.ExcludeClipTo(drawingResource.Graphics);
                  }
                  return;
                }
                else
                {
                  // Shrinks the font in proportion to the overflow: with a limit of 40, a measured
                  // width of 50 and size 10, the new size is 8. The text is then measured again.
                  rubberFontSize = (float)(((viewport.Scale * minimumLength) / stringSize.Width) * rubberFontSize);
                  if(Math.Calc.IsNearZero(rubberFontSize))
                  {
                    return;
                  }
                  // The old font is disposed before it is replaced; the finally block disposes
                  // whichever font is current.
                  rubberFont.Dispose();
                  rubberFont = new Font(rubfontFamily, rubberFontSize, FontStyle.Regular);
                  stringSize = drawingResource.Graphics.MeasureString(drawText, rubberFont);
                }
              }
              else
              {
                // subTextを表示する場合
                drawText = subText;
                // subText is measured with the unshrunk font. If it still does not fit, nothing is
                // drawn, or only the triangle when dispTriangle is set.
                stringSize = drawingResource.Graphics.MeasureString(drawText, rubberFont);
                if(stringSize.Width > (viewport.Scale * minimumLength))
                {
                  if(dispTriangle == true)
                  {
                    this.DrawTriangleRubber(drawingResource, drawPointAngleTest, angle);
                    viewport.EndDraw(drawingResource);
                    if(viewport.NonBackground == false)
                    {
                      // ビューポートの範囲外はラバーバンドを書かない
                      viewport.ExcludeClipTo(drawingResource.Graphics);
                    }
                  }
                  return;
                }
              }
            }
          }
        }
        SizeF measureSize = stringSize;
        float height = measureSize.Height;

        // 文字描画
        drawingResource.Graphics.RotateTransform(angle);
        float decoratoinXScale = 1; // 装飾のX方向の伸び

        // One device pixel in drawing units, trimmed from the background height so the fill stops
        // just short of the segment line below the text.
        float borderSize = (float)(Application.DpiHelper.ToDevice(1) / drawingResource.Scale * drawingResource.RubberTextScale);

        // FillRectangle ignores StringFormat, so the background's top-left corner is derived from
        // the same alignment. Centred and Far text, 40x12, at point (100, 50) gives (80, 38).
        float DrawBackPointX = drawPoint.X;
        float DrawBackPointY = drawPoint.Y;

        // 表示位置を調整
        if(sf.Alignment == StringAlignment.Center)
        {
          DrawBackPointX = (float)(DrawBackPointX - (measureSize.Width * 0.5));
        }
        else if(sf.Alignment == StringAlignment.Far)
        {
          DrawBackPointX = (float)(DrawBackPointX - measureSize.Width);
        }
        if(sf.LineAlignment == StringAlignment.Far)
        {
          DrawBackPointY = (float)(DrawBackPointY - height);
        }
        else if(sf.LineAlignment == StringAlignment.Center)
        {
          DrawBackPointY = (float)(DrawBackPointY - height * 0.5);
        }

        if(this.toolTip == false && this.redBack == false)
        {
          // 背景色を塗る（ビューポートでは塗ると図が見えなくなる)
          SolidBrush bkBrush = new SolidBrush(drawingResource.BackgroundColor);
          float shapedHeigth = (float)(measureSize.Height - borderSize); // 下に出てしまう？線分と文字が重ならないようわずかに小さくする

          drawingResource.Graphics.FillRectangle(bkBrush, DrawBackPointX, DrawBackPointY, measureSize.Width, shapedHeigth);
          bkBrush.Dispose();
        }
        else
        {
          SolidBrush toolTipBrush = null;

          if(this.redBack == true)
          {
            toolTipBrush = new SolidBrush(Application.SystemColors.CalcRubberRedBack);
          }
          else
          {
            toolTipBrush = new SolidBrush(Application.SystemColors.CalcRubberBack);
          }

          // The rounded fill combines two rectangles, one inset by border top and bottom and one
          // inset by border left and right. Four circles of diameter 2*border fill the corners.
          // With border 4, each inset is 4 and each corner circle is 8 wide.
          float border = (float)(Application.DpiHelper.ToDevice(4) / drawingResource.Scale * drawingResource.RubberTextScale);
          double shapedHeigth = (double)measureSize.Height - borderSize; // 下に出てしまう？線分と文字が重ならないようわずかに小さくする
          
          double borderX2 = (double)border * 2;
          float shapeDrawBackPointY = (float)((double)border + DrawBackPointY);

          // 四角部分を塗る
          drawingResource.Graphics.FillRectangle(toolTipBrush, DrawBackPointX, shapeDrawBackPointY, measureSize.Width, (float)(shapedHeigth - borderX2));
          float afterSHE = (float)shapedHeigth;
          float afterWithBorder = (float)(measureSize.Width - borderX2);
          float shpDrawPointX = (float)((double)border + DrawBackPointX);
          drawingResource.Graphics.FillRectangle(toolTipBrush, shpDrawPointX, DrawBackPointY, afterWithBorder, afterSHE);

          // 角の部分を塗る
          float corWidth = border * 2; // 角の描いた弧がはみ出るようにする
          drawingResource.Graphics.FillEllipse(toolTipBrush, DrawBackPointX, DrawBackPointY, corWidth, corWidth);
          double doubleDBPY = (double)DrawBackPointY + (double)measureSize.Height - borderSize;
          float fDBPY = (float)(doubleDBPY - borderX2);
          drawingResource.Graphics.FillEllipse(toolTipBrush, DrawBackPointX, fDBPY, corWidth, corWidth);
          float fDrawBackPointX = (float)((double)measureSize.Width + (double)DrawBackPointX - borderX2);
          drawingResource.Graphics.FillEllipse(toolTipBrush, fDrawBackPointX, DrawBackPointY, corWidth, corWidth);
          float fDrawBackPointXX = (float)((double)measureSize.Width + (double)DrawBackPointX - borderX2);
          drawingResource.Graphics.FillEllipse(toolTipBrush, fDrawBackPointXX, fDBPY, corWidth, corWidth);

          // 枠を描く
          Pen toolTipPen = new Pen(Application.SystemColors.CalcRubberFrame, 0.001f); // 背景 0.001f:ペン幅はビューポートを無視

          // The frame edges stop border short of each corner, so the straight lines meet the
          // quarter arcs drawn below.
          float fDBPYY = (float)(doubleDBPY - border); // DBPY-描画部 の位置0 ---------- y軸－ 描画部のエッジ下部 
          drawingResource.Graphics.DrawLine(toolTipPen, DrawBackPointX, shapeDrawBackPointY, DrawBackPointX, fDBPYY);

          float fDrawBackPointXPlWid = measureSize.Width + DrawBackPointX;
          float fDrawBackPointXPlWidXX = (float)((double)measureSize.Width + (double)DrawBackPointX);
          drawingResource.Graphics.DrawLine(toolTipPen, fDrawBackPointXPlWidXX, shapeDrawBackPointY, fDrawBackPointXPlWid, fDBPYY);

          float borderXsubThis = (float)(measureSize.Width + (DrawBackPointX - border));
          drawingResource.Graphics.DrawLine(toolTipPen, shpDrawPointX, DrawBackPointY, borderXsubThis, DrawBackPointY);
          float fDoubleDBPY = (float)doubleDBPY;
          float subDrawBackPointXWidth = (float)((double)measureSize.Width + (double)DrawBackPointX - (double)border);
          drawingResource.Graphics.DrawLine(toolTipPen, shpDrawPointX, fDoubleDBPY, subDrawBackPointXWidth, fDoubleDBPY);

          // GDI+ measures arc angles clockwise from the x-axis, so 180-270 is the top-left corner,
          // 90-180 bottom-left, 270-360 top-right and 0-90 bottom-right.
          drawingResource.Graphics.DrawArc(toolTipPen, DrawBackPointX, DrawBackPointY, corWidth, corWidth, 180, 90);
          drawingResource.Graphics.DrawArc(toolTipPen, DrawBackPointX, fDBPY, corWidth, corWidth, 90, 90);
          float fMeasureSizeWid = (float)((double)measureSize.Width + (double)DrawBackPointX - borderX2);
          drawingResource.Graphics.DrawArc(toolTipPen, fMeasureSizeWid, DrawBackPointY, corWidth, corWidth, 270, 90);
          float fmeasureSizeWhole = (float)((double)measureSize.Width + (double)DrawBackPointX - borderX2);
          drawingResource.Graphics.DrawArc(toolTipPen, fmeasureSizeWhole, fDBPY, corWidth, corWidth, 0, 90);
          toolTipPen.Dispose();
        }

        // The decoration height equals the trimmed background height.
        float decorationWidth = (float)(measureSize.Height - borderSize);
        float textLength = measureSize.Width;
        if (decorationFit == true)
        {
          // テキストと枠のサイズを合わせる
          float fixed1 = (float)((decorationWidth - textLength) * 0.5); // 文字
          // Centres the square on the text by moving its left edge by half the width difference.
          // Text 38 wide with decoration 19 gives fixed1 -9.5, so the edge moves 9.5 right and the
          // text is squeezed to 0.5 of its width. Narrower text keeps scale 1, and the box extends
          // past it on both sides.
          DrawBackPointX = (float)(DrawBackPointX - fixed1);
          if (decorationWidth < textLength)
          {
            decoratoinXScale = (float)(decorationWidth / textLength);
          }
          textLength = decorationWidth; // サイズ調整
        }

        // 文字の装飾
        switch (decoration)
        {
          case DecorationType.None:
            {
              break;
            }

          // Four edges of a rectangle textLength wide and decorationWidth high, starting at the
          // background's top-left corner.
          case DecorationType.Box:
            {
              Pen boxPen = new Pen(Application.SystemColors.Rubber, 0.001f); // 0.001:ペン幅はビューポートを無視

              float dbpy = (float)((double)decorationWidth + DrawBackPointY);
              drawingResource.Graphics.DrawLine(boxPen, DrawBackPointX, DrawBackPointY, DrawBackPointX, dbpy);
              float bpxDtl = (float)((double)textLength + DrawBackPointX);
              drawingResource.Graphics.DrawLine(boxPen, bpxDtl, DrawBackPointY, bpxDtl, dbpy);

              drawingResource.Graphics.DrawLine(boxPen, DrawBackPointX, DrawBackPointY, bpxDtl, DrawBackPointY);
              drawingResource.Graphics.DrawLine(boxPen, DrawBackPointX, dbpy, bpxDtl, dbpy);
              boxPen.Dispose();

              break;
            }
          case DecorationType.Circle:
            {
              // The diameter is the larger of the height and textLength. The circle's bounding
              // square starts at the background's top-left corner.
              if (decorationWidth < textLength)
              {
                decorationWidth = textLength;
              }
              Pen circlePen = new Pen(Application.SystemColors.Rubber, 0.001f); // 0.001:ペン幅はビューポートを無視

              drawingResource.Graphics.DrawArc(circlePen, DrawBackPointX, DrawBackPointY, decorationWidth, decorationWidth, 0, 360);
              circlePen.Dispose();
              break;
            }
        }
        // The anchor x is divided by the scale, so ScaleTransform multiplies it back to the same
        // place and only the glyphs are narrowed. With scale 1 this changes nothing.
        drawingResource.Graphics.ScaleTransform(decoratoinXScale, 1);
        PointF drawPointText = new PointF((float)((double)drawPoint.X / (double)decoratoinXScale), drawPoint.Y);
        // Text is drawn in the rubber colour on the plain background, and in the frame colour on
        // the tooltip or red backgrounds.
        if (this.redBack == false && this.toolTip == false)
        {
          SolidBrush rubberBrush = new SolidBrush(Application.SystemColors.Rubber);
          drawingResource.Graphics.DrawString(drawText, rubberFont, rubberBrush, drawPointText, sf);
          rubberBrush.Dispose();
        }
        else
        {
          SolidBrush rubberBrush = new SolidBrush(Application.SystemColors.CalcRubberFrame);
          drawingResource.Graphics.DrawString(drawText, rubberFont, rubberBrush, drawPointText, sf);
          rubberBrush.Dispose();
        }
        // ScaleTransform multiplies onto the current scale, so the inverse scale undoes the squeeze.
        drawingResource.Graphics.ScaleTransform(1 / decoratoinXScale, 1);
        // Vertical labels were shifted away from the midpoint, so a line joins the shifted anchor
        // back to the midpoint.
        if (verticalFlag != 0)
        {
          // 線を引く
          Pen rubberPen = new Pen(Application.SystemColors.Rubber, 0.001f);

          drawingResource.Graphics.DrawLine(rubberPen, drawPoint, drawPointAngleTest);
          rubberPen.Dispose();
        }

        drawingResource.Graphics.RotateTransform(-angle);

        // 描画終了
        viewport.EndDraw(drawingResource);
        if(viewport.NonBackground == false)
        {
          // ビューポートの範囲外はラバーバンドを書かない
          viewport.ExcludeClipTo(drawingResource.Graphics);
        }
      }
      catch (Exception)
      {
      }
      finally
      {
        // Runs on every exit, including returns from inside the try, and also disposes the
        // replacement font created when shrinking.
        if (rubberFont != null)
          rubberFont.Dispose();
      }
    }
    /// <summary>
    /// The Graphics state is saved before the viewport loop because ExcludeClipTo changes clipping.
    /// It is restored afterwards, then the clip bounds are refreshed.
    /// </summary>
    public virtual void DrawRubber(DrawingResource drawingResource)
    {
      Graphics g = drawingResource.Graphics;

      System.Drawing.Drawing2D.GraphicsState state = g.Save();

      foreach (Viewport viewport in drawingResource.Layout.ViewportList.List)
      {
        DrawRubber(drawingResource, viewport);
      }
      g.Restore(state);
      drawingResource.UpdateClipBounds();
    }

    public virtual bool IsBlink()
    {
      return false;
    }

    // 始点から終点の方向を求める(4方向のどちらか)
    // rad:0 度:0 = 水平
    // rad:90 度:90 = 垂直 垂直フラグ = 1
    // rad:270 度:-90 = 垂直 垂直フラグ = 2
    protected void CheckVector(Viewport viewport, ref int verticalFlag, ref float angle, ref double minimumLength)
    {
      // The direction comes from TextVector, which prefers the explicit vector over e minus s.
      Math.Point paperVector = this.TextVector;

      // 単位ベクトルだとY軸も計算に入ってしまうので1:1:1に調整する
      paperVector = viewport.VectorToPaper(paperVector);
      // A vector with no X-Y length takes its flag from the sign of Z only: above 0.001 gives 1,
      // otherwise 2.
      if(Math.Calc.IsNearZero(paperVector.LengthXY()) == true)
      {
        angle = 0;
        if(paperVector.Z > 0.001)
        {
          verticalFlag = 1;
        }
        else
        {
          verticalFlag = 2;
        }
        return;
      }
      else
      {
        verticalFlag = 0;
      }

      paperVector.Y *= -1; // academicPaper領域では水平方向がプラス、それ以外はマイナス

      Math.Point upperVertical = paperVector.Vertical(); // これで算出して実装はうまくいってる
      double YfromX = upperVertical.X;
      double XfromY = -upperVertical.Y;

      // tan 75° is about 3.732. The vector is always reversed when YfromX >= 0 and XfromY <= 0.
      // When both are positive, it is reversed only if YfromX exceeds 3.732 times XfromY: 4 and 1
      // reverses, 3 and 1 does not. When both are negative the test is inverted.
      double tangent75 = System.Math.Tan(Math.Angle.ToRadian(75));
      // Yが左にあるときかXが上にあるとき（正の方向)の時
      if((YfromX >= 0 && XfromY <= 0))
      {
        // 矢印の方向を逆にする
        paperVector *= -1;
      }
      else if(YfromX > 0 && XfromY > 0)
      {
        double diffY = System.Math.Abs(XfromY) * tangent75;
        if(System.Math.Abs(YfromX) > diffY)
        {
          paperVector *= -1;
        }
      }
      else if(YfromX < 0 && XfromY < 0)
      {
        double diffY = System.Math.Abs(XfromY) * tangent75;
        if(System.Math.Abs(YfromX) < diffY)
        {
          paperVector *= -1;
        }
      }

      angle = (float)paperVector.AngleXY();
      double vectorLength = (float)paperVector.LengthXY();
      // The length is narrowed to float, then raised to at least 1 so the width limit in
      // DrawRubber never comes from a near-zero segment.
      minimumLength = vectorLength;
      if(vectorLength < dispMinimumLength) // 線分が短すぎる場合は調整する(別途チェックするほうがいいかも）
      {
        minimumLength = dispMinimumLength;
      }
    }

    /// <summary>
    /// Fills and outlines a triangle with its apex at drawPoint and a base triSize wide, lying
    /// triSize toward smaller Y (above the apex on screen), inside the label's rotation. The caller
    /// passes the midpoint already rotated by -angle, so the apex lands on the segment midpoint.
    /// The fill colour follows redBack first, then toolTip, otherwise the rubber colour.
    /// </summary>
    protected void DrawTriangleRubber(DrawingResource drawingResource, PointF drawPoint, float angle)
    {
      drawingResource.Graphics.RotateTransform(angle);
      Pen trianglepen = new Pen(Application.SystemColors.CalcRubberFrame, 0.001f); // 背景 0.001f:ペン幅はビューポートを無視
      SolidBrush trianglebrush;

      if(this.redBack == true)
      {
        trianglebrush = new SolidBrush(Application.SystemColors.CalcRubberRedBack);
      }
      else if(this.toolTip == true)
      {
        trianglebrush = new SolidBrush(Application.SystemColors.CalcRubberBack);
      }
      else
      {
        trianglebrush = new SolidBrush(Application.SystemColors.Rubber);
      }

      // The size is divided by the drawing scale, in the same way as the font size.
      double dTriSize = (float)Application.DpiHelper.ToDevice(TriangleSize);
      float triSize = (float)(dTriSize / drawingResource.Scale); // 引数が小さいと倍率依存が少なくなる（倍率が大きくても相対的には小さくななる)

      PointF[] points = new PointF[3];

      points[0] = drawPoint;

      float trianglePointY1 = (float)(drawPoint.Y - triSize);
      float moveHalb = (float)(triSize * 0.5);
      PointF trianglePoint2 = new PointF((float)(drawPoint.X - moveHalb), trianglePointY1);
      points[1] = trianglePoint2;

      float trianglePointY3 = (float)(drawPoint.Y - triSize);
      PointF trianglePoint3 = new PointF((float)(drawPoint.X + moveHalb), trianglePointY3);
      points[2] = trianglePoint3;
      drawingResource.Graphics.FillPolygon(trianglebrush, points);
      drawingResource.Graphics.DrawPolygon(trianglepen, points);

      trianglebrush.Dispose();
      trianglepen.Dispose();
      drawingResource.Graphics.RotateTransform(-angle);
    }
  }
}
