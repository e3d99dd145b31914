/*
 * Draws highlight overlays ("rubber") for part-search results onto a drawing surface. DrawRubber
 * visits every search item in every viewport of the current layout. For each pair it works out a
 * ring position and radius, and decides whether to draw a ring and a leader line to a caption near
 * the top-right of the clip area. Sleeve-check items seen through a viewport bar are passed on to
 * RubberOfDrawMeasure, which draws box outlines, dimension lines and route texts. The graphics
 * state and smoothing mode are saved at the start of DrawRubber and restored at its end.
 */
using ValleLia.Math;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime;
using Point = ValleLia.Math.Point;

namespace ValleLia.Drawing
{
  public class RubberOfPartsSearch
  {
    /// <summary>
    /// Search results to highlight; the first element doubles as the caption item whose Name1 and
    /// Name2 are drawn at the top right.
    /// </summary>
    PartsSearchPanel.SearchItem[] searchItems = null;
    /// <summary>
    /// Font family for dimension and route texts in RubberOfDrawMeasure; the caption in DrawRubber
    /// uses Arial regardless.
    /// </summary>
    string familyName = null;
    /// <summary>
    /// When true, the first item gets a leader line and a caption even if there are several items;
    /// otherwise that happens only for a single item.
    /// </summary>
    bool isEnabledLineAtFirstLine = false;
    /// <summary>
    /// Suppresses rings, leader lines and the caption, but not the measurement drawing done through
    /// RubberOfDrawMeasure.
    /// </summary>
    public bool HideRubber = false;

    public RubberOfPartsSearch(PartsSearchPanel.SearchItem[] items, string name, bool isEnabledLineAtFirstLine)
    {
      this.searchItems = items;
      this.familyName = name;
      this.isEnabledLineAtFirstLine = isEnabledLineAtFirstLine;
    }
    /// <summary>
    /// Leaves isEnabledLineAtFirstLine at false, so a leader line appears only when exactly one
    /// item is given.
    /// </summary>
    public RubberOfPartsSearch(PartsSearchPanel.SearchItem[] items, string name)
    {
      this.searchItems = items;
      this.familyName = name;
    }

    /// <summary>
    /// Falls back to Arial as the family for measurement texts.
    /// </summary>
    public RubberOfPartsSearch(PartsSearchPanel.SearchItem[] items)
    {
      this.searchItems = items;
      this.familyName = "Arial";
    }

    /// <summary>
    /// Draws every item in every viewport of drawingResource.Layout; currentViewportID picks the
    /// only viewport whose leader line may be drawn.
    /// </summary>
    public void DrawRubber(DrawingResource drawingResource, uint currentViewportID)
    {
      PartsSearchPanel.SearchItem item;
      Viewport viewportBar = null;
      Point basePointOnPaper;
      double marginOnPaper;

      string addText;
      PartsSearchPanel.SearchItem neckItem;

      // With no items nothing is drawn and the graphics state is left untouched.
      if (this.searchItems == null || this.searchItems.Length == 0)
      {
        return;
      }

      System.Drawing.Drawing2D.GraphicsState state = drawingResource.Graphics.Save();
      System.Drawing.Drawing2D.SmoothingMode before = drawingResource.Graphics.SmoothingMode;
      drawingResource.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

      // Margin and pen widths are given in device units and divided by drawingResource.Scale; for
      // example, a margin of 10 at Scale 2 gives scaleDevice 5.
      marginOnPaper = (float)Application.DpiHelper.ToDevice(10);

      float scale = drawingResource.Scale;
      float scaleDevice = (float)(marginOnPaper / scale);

      double textScale = drawingResource.RubberTextScale;
      // Example: RubberTextScale 1 and Scale 2 give a 5-point caption font.
      float fontScale = (float)(textScale * (10.0 / scale));
      Font font = new Font("Arial", fontScale, FontStyle.Regular);

      neckItem = searchItems[0];
      addText = neckItem.Name2;
      // The caption text is measured once here; its width places the caption and its height sets
      // the minimum ring radius for every item.
      SizeF stringSize = drawingResource.Graphics.MeasureString(neckItem.Name1 + " " + addText, font);

      // The caption's top sits two margins below the clip top, and its right edge one margin
      // inside the clip's right edge. Y is stored negated because paper Y is flipped into Graphics
      // Y on every draw call.
      float now = (float)drawingResource.ClipBounds.Top + scaleDevice*2;
      float right = (float)drawingResource.ClipBounds.Right;
      float nextPoint = stringSize.Width + scaleDevice;
      basePointOnPaper = new Point(right - nextPoint, -now, 0.0);

      for (int itemIndex = 0; itemIndex < this.searchItems.Length; itemIndex++)
      {
        item = this.searchItems[itemIndex];

        Color c = item.RubberColor;
        // An empty RubberColor falls back to the system rubber color, and the same fallback is
        // repeated for the caption.
        if (c.IsEmpty) c = Application.SystemColors.Rubber;

        // Null unless the item is a sleeve-check item; only those can reach the measurement
        // drawing.
        var measureItem = item as PartsSearchPanel.SearchItemOfSleeveCheck;


        foreach (Viewport viewport in drawingResource.Layout.ViewportList.List)
        {
          // viewportBar is never reset. Once a bar is met it stays set for the remaining viewports
          // and all later items, which turns off leader lines and the final caption.
          if (viewport.IsViewportBar)
          {
            viewportBar = viewport;
          }

          Point p1, p2, p3;
          p1 = new Point();
          p2 = new Point();
          p3 = new Point();

          // A nonzero LayoutID marks a paper-space item, whose box is already in paper coordinates
          // and needs no viewport projection.
          if (
            item.LayoutID != 0
            )
          {
            //paper space
            Box box = item.Box;

            p1 = box.get_Edge(0);
            p1.Z = 0;

            p2 = box.get_Edge(2);
            p2.Z = 0;

            // p3 is the centre of the box face on the normal side, half the depth away from the
            // centre.
            var normalVector = box.Normal * box.Depth * 0.5;
            p3 = box.Center + normalVector;
            p3.Z = 0;
          }
          else
          {
            //model space
            Box box = item.Box;
            // The box centre is pulled toward BasePoint by the viewport scale: centre (10,0,0),
            // base (0,0,0) and scale 0.5 give basePt (5,0,0) and pt (5,0,0).
            Point pt = box.Center;
            Point basePt = pt - item.BasePoint;
            basePt *= viewport.Scale;
            pt -= basePt;
            Point edgeDir1 = box.Normal * box.Depth * 0.5;
            Point p = pt + edgeDir1;
            p3 = viewport.PointToPaper(p);
            p3.Z = 0;

            p1 = box.get_Edge(0);
            p1 = viewport.PointToPaper(p1);
            p1.Z = 0;

            p2 = box.get_Edge(2);
            p2 = viewport.PointToPaper(p2);
            p2.Z = 0;
          }
          // The ring radius is 1.2 times the larger distance from p3 to the two box corners, but
          // never less than the caption height.
          double length = System.Math.Max(p3.Distance(p1), p3.Distance(p2)) * 1.2;
          float height = (float)stringSize.Height;
          if (height < (float)length) height = (float)length;

          Point end = p3;
          bool isDrawLine = false;

          // The line end is moved from p3 toward the caption by the ring radius, so the leader
          // starts on the ring and not at its centre.
          if (viewportBar == null)
          {
            Point vector = basePointOnPaper - p3;
            Point unitVector = vector.UnitVector() * (double)height;
            end += unitVector;

            if (viewport.ID == currentViewportID)
            {
              // Only the current viewport gets a leader line, and only for a single item or for
              // the first item when isEnabledLineAtFirstLine is set.
              if (this.searchItems.Length == 1 || (this.isEnabledLineAtFirstLine && itemIndex == 0))
              {
                isDrawLine = true;
              }
            }
          }

          bool isDrawRing = false;

          if (this.HideRubber == false)
          {
            if (item.LayoutID != 0)
            {
              // A paper-space item is ringed only on its own layout and only while no bar has been
              // met; on another layout its leader line is dropped too.
              if (item.LayoutID == drawingResource.Layout.ID)
              {
                isDrawRing = (viewportBar == null);
              }
              else
              {
                isDrawLine = false;
              }
            }
            else
            {
              // A model-space item is ringed when its projected point lies inside the viewport's
              // range. Sleeve-check items lose the ring once a bar is set, because
              // RubberOfDrawMeasure draws them instead.
              System.Drawing.PointF testPoint = p3.op_Implicit();
              isDrawRing = viewport.Range.Contains(testPoint);
              if ((measureItem != null) && (viewportBar != null))
              {
                isDrawRing = false;
              }
            }

            // Each extra point gets a ring of radius equal to the caption height. A wider
            // background-colored pen goes under a narrower colored pen, which gives the ring a
            // halo. Points outside the viewport range are skipped.
            if (isDrawRing == true && item.OtherPoints != null)
            {
              double penWidthDevice = (float)Application.DpiHelper.ToDevice(5);
              float penWidth = (float)(penWidthDevice / (double)drawingResource.Scale);
              using (Pen pBack = new Pen(drawingResource.BackgroundColor, penWidth))
              {
                double penWidth1Device = (float)Application.DpiHelper.ToDevice(3);
                float penWidth1 = (float)(penWidth1Device / (double)drawingResource.Scale);

                using (Pen rubberPen = new Pen(c, penWidth1))
                {
                  for (int i = 0; i < item.OtherPoints.Count; i++)
                  {
                    var pt = item.OtherPoints[i];
                    Point tmp = viewport.PointToPaper(pt);
                    System.Drawing.PointF p = tmp.op_Implicit();
                    if (viewport.Range.Contains(p) == false) continue;
                    float ringSize = stringSize.Height * 2;
                    drawingResource.Graphics.DrawEllipse(pBack, (float)tmp.X - stringSize.Height, (float)(-tmp.Y) - stringSize.Height, ringSize, ringSize);
                    drawingResource.Graphics.DrawEllipse(rubberPen, (float)tmp.X - stringSize.Height, (float)(-tmp.Y) - stringSize.Height, ringSize, ringSize);
                  }
                }
              }
            }
          }
          else
          {
            isDrawLine = false;
          }

          {
            // First pass: the line and ring are traced with a wide pen in the background color.
            // The colored pass below then draws on top with a narrower pen.
            double width = (float)Application.DpiHelper.ToDevice(5);
            Pen pBack = new Pen(drawingResource.BackgroundColor, (float)(width / (double)drawingResource.Scale));

            try
            {
              if (isDrawLine)
              {
                // Leader lines end at the caption's bottom-left corner, which is the caption top
                // plus the text height.
                float captionBottom = (float)((double)stringSize.Height - (float)basePointOnPaper.Y);
                drawingResource.Graphics.DrawLine(pBack, (float)end.X, (float)(-end.Y), (float)basePointOnPaper.X, captionBottom);
              }
              if (isDrawRing)
              {
                float outerRadius = height * 2;
                // The ellipse's bounding box is centred on p3 with a side of twice the radius.
                drawingResource.Graphics.DrawEllipse(pBack, (float)((float)p3.X - (float)height), (float)(-(float)p3.Y - height), outerRadius, outerRadius);
              }
            }
            catch (Exception e)
            {

            }
            pBack.Dispose();
          }

          double addWidth = (float)Application.DpiHelper.ToDevice(3);
          Pen pen = new Pen(c, (float)(addWidth / (double)drawingResource.Scale));
          try
          {
            if (isDrawLine)
            {
              //ビューポートバー以外
              float captionBottom2 = (float)((double)stringSize.Height - (float)basePointOnPaper.Y);
              drawingResource.Graphics.DrawLine(pen, (float)end.X, (float)(-end.Y), (float)basePointOnPaper.X, captionBottom2);
            }
            if (isDrawRing)
            {
              float outerRadius = height * 2;
              drawingResource.Graphics.DrawEllipse(pen, (float)((float)p3.X - (float)height), (float)(-(float)p3.Y - height), outerRadius, outerRadius);

            }
          }
          catch (Exception e)
          {

          }
          pen.Dispose();
        }

        // The measurement overlay is drawn only through a bar and only for sleeve-check items. The
        // item must either be internal (ExternalID 0) and not hidden by the bar, or be listed
        // among the bar's shown external entities.
        if (
          viewportBar != null
          && measureItem != null
          && (
            (
              item.ExternalID == 0
              && viewportBar.HideEntityIDs.Contains(item.ID) == false
            )
            ||
            (
              viewportBar.ShowExternalEntityIDsOfViewportBar.Contains(item.ExternalID, item.ID)
            )
          )
        )
        {
          RubberOfDrawMeasure(drawingResource, viewportBar, measureItem);
        }

      }

      // The caption is drawn once after the loops, for the first item. It uses the same
      // single-item or first-line condition as the leader lines.
      if (viewportBar == null)
      {
        if (this.searchItems.Length == 1 || this.isEnabledLineAtFirstLine == true)
        {
          if (this.HideRubber == false)
          {
            PartsSearchPanel.SearchItem neckItem_OutOfLoop = searchItems[0];
            Color c = neckItem_OutOfLoop.RubberColor;
            if (c.IsEmpty) c = Application.SystemColors.Rubber;

            try
            {
              SolidBrush b = new SolidBrush(drawingResource.BackgroundColor);
              float y = (float)basePointOnPaper.Y;
              float x = (float)basePointOnPaper.X;
              // The background-filled rectangle blanks the area under the caption. The colored
              // underline follows at the caption's bottom edge, and then the text.
              drawingResource.Graphics.FillRectangle(b, x, (float)-y, stringSize.Width, stringSize.Height);
              b.Dispose();

              double width = (float)Application.DpiHelper.ToDevice(3);
              Pen pen = new Pen(c, (float)(width / (double)drawingResource.Scale));
              drawingResource.Graphics.DrawLine(pen, x, (float)(-(y - stringSize.Height)), (float)((double)stringSize.Width + (double)x), (float)(-(y - stringSize.Height)));
              pen.Dispose();

              SolidBrush brush = new SolidBrush(c);
              string addText_OutOfLoop = neckItem_OutOfLoop.Name2;
              drawingResource.Graphics.DrawString(neckItem_OutOfLoop.Name1 + " " + addText_OutOfLoop, font, brush, x, (float)-y);
              brush.Dispose();
            }

            catch (Exception e)
            {

            }
          }
        }
      }


      // Smoothing mode and graphics state are put back, so transforms changed in
      // RubberOfDrawMeasure do not leak to later drawing.
      drawingResource.Graphics.SmoothingMode = before;
      drawingResource.Graphics.Restore(state);
      drawingResource.UpdateClipBounds();

      // Keeps this instance reachable until drawing finishes.
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Works in the bar viewport's paper space. It draws box outlines first, then dimension lines
    /// for each measure, then the leader lines and texts for route information.
    /// </summary>
    void RubberOfDrawMeasure(DrawingResource drawingResource, Viewport viewport, PartsSearchPanel.SearchItemOfSleeveCheck itemOfSleeveCheck)
    {
      if (
        itemOfSleeveCheck.BeamBaseBoxs != null
        && 0 < itemOfSleeveCheck.BeamBaseBoxs.Count
        )
      {
        // A box has 12 edges. Each edge is projected to paper and checked against the edges
        // already drawn for the same box, in either direction. A match is collapsed to zero length
        // and skipped, so edges that overlap in projection are drawn only once.
        for (int iBox = 0; iBox < itemOfSleeveCheck.BeamBaseBoxs.Count; iBox++)
        {
          var box = itemOfSleeveCheck.BeamBaseBoxs[iBox];
          //四角形も連結してるものは内側の線を探す
          List<Line> edgeLines = new List<Line>();
          for (int lineNG = 0; lineNG < 12; lineNG++)
          {
            Point startOfEdgeLine = viewport.PointToPaper(box.get_EdgeLine(lineNG).S);
            Point endOfEdgeLine = viewport.PointToPaper(box.get_EdgeLine(lineNG).E);
            bool isSharedEdge = false;
            for (int count = 0; count < edgeLines.Count; count++)
            {
              if (edgeLines[count].S.IsNearXY(startOfEdgeLine) && edgeLines[count].E.IsNearXY(endOfEdgeLine))
              {
                isSharedEdge = true;
                break;
              }
              if (edgeLines[count].S.IsNearXY(endOfEdgeLine) && edgeLines[count].E.IsNearXY(startOfEdgeLine))
              {
                isSharedEdge = true;
                break;
              }
            }
            if (isSharedEdge)
            {
              startOfEdgeLine = endOfEdgeLine;
            }
            if (startOfEdgeLine.IsNearXY(endOfEdgeLine) == false)
            {
              Pen rubberPen = new Pen(Color.Green, (float)Application.DpiHelper.ToDevice(3) / drawingResource.Scale);
              rubberPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
              drawingResource.Graphics.DrawLine(rubberPen, (float)startOfEdgeLine.X, (float)(-startOfEdgeLine.Y), (float)endOfEdgeLine.X, (float)(-endOfEdgeLine.Y));
              rubberPen.Dispose();
              Line line = new Line(startOfEdgeLine, endOfEdgeLine);
              edgeLines.Add(line);
            }
          }
        }
      }

      if (viewport.Normal.IsVertical(itemOfSleeveCheck.ViewportBarNormal))
      {
        GC.KeepAlive(this);
        return;//鉛直方向で見られている場合は寸法矢線部分が１ポイントで寸法線勝手にだせないので終了
      }

      // A positive component of the bar normal along the view normal means the view is reversed.
      // Route texts then swap their Left and Right alignment.
      bool isViewportBarNormalReverce = false;
      if (viewport.Normal.ComponentsOfVector(itemOfSleeveCheck.ViewportBarNormal) > 0)
      {
        isViewportBarNormalReverce = true;
      }
      var StringFormat = new System.Drawing.StringFormat();

      // Text size follows the viewport scale: Scale 0.02 gives 3, and Scale 0.04 gives 6.
      float fontScale = (float)(viewport.Scale / 0.02 * 3);
      Font font = new Font(this.familyName, fontScale, FontStyle.Regular);

      StringFormat.LineAlignment = StringAlignment.Far;
      StringFormat.Alignment = StringAlignment.Center;

      // Radius of the endpoint markers, which scales like the font; Scale 0.02 gives 0.4, and the
      // marker diameter is twice that.
      float ringWidthWidth = (float)(viewport.Scale / 0.02 * 0.4);
      Color ringColor = Color.FromArgb(0x89, 0x89, 0x89);
      Color infoColor = Color.Blue;
      Color infoErrorColor = Color.Red;


      for (int iMeasure = 0; iMeasure < itemOfSleeveCheck.MeasureCount; iMeasure++)
      {
        var measure = itemOfSleeveCheck.get_Measure(iMeasure);

        var directionVec = measure.measureVector;

        PointArray pointArray = measure.ToDrawPointArray();
        var measureVector = measure.measureVector;
        // A measure needs a nonzero vector and at least two points, because each pass draws the
        // segment between a point and its successor.
        if (
            measureVector.IsEmpty() == false
            && pointArray != null
            && 2 <= pointArray.Count
          )
        {
          //-------
          //まずはレンダリング用のPointArrayを計算して平易な寸法線を用意してやる
          //-------
          Point locusSamplePoint = measure.measurePoint + measure.measureVector;
          Point measureLineP = measure.measurePoint;
          Line measureLine = new Line(measureLineP, locusSamplePoint);
          Point drawMeasureBias = new Point(0, 0, 0);
          //寸法線が直線した状態で描画されるようにデータをひっくり返す
          //measureの基準点を通り、ビューポートバーの法線を法線とする平面へ射影したものをつくってやる
          Plane plane = new Plane();
          plane.Point = measure.measurePoint;
          plane.Normal = itemOfSleeveCheck.ViewportBarNormal;

          for (int iPoint = 0; iPoint < pointArray.Count; iPoint++)
          {
            var screenPoint = pointArray[iPoint];
            Point planePoint = plane.Project(screenPoint);
            pointArray[iPoint] = planePoint;
          }


          //同じ処理をレンダリングでもやるので寸方向判定もにしておく
          float rotateAngleRenderingFont = 0;
          // Measures whose direction is not parallel to the bar vector get their text rotated by
          // -90 degrees.
          if (directionVec.IsParallel(itemOfSleeveCheck.ViewportBarVector) == false)
          {
            rotateAngleRenderingFont = -90;
          }
          // Z offset for the status text above each segment. It starts at -50 and alternates with
          // -300 at the end of each pass, so texts of neighbouring segments are staggered.
          Point drawBias = Point.ZVector * -50.0;

          //寸法線の始点終点のマーカはScreenに対して視認性悪くならないようにどれくらいマージンを取ってるか計算する
          //始点終点同士の辺方向に単位ベクトルを作っておく
          for (int iPoint = 0; iPoint < pointArray.Count - 1; iPoint++)
          {
            float markerLength = ringWidthWidth * 2;
            float rotateAngleOfDim = -rotateAngleRenderingFont;
            double rotateAngleOfDimD = rotateAngleOfDim;

            Point begin = pointArray[iPoint];
            Point beginOnPaper = measureLine.Project(begin);
            Point end = pointArray[iPoint + 1];
            Point endOnPaper = measureLine.Project(end);
            Point offset = new Point(0, 0, 0);

            // A point that lies off the measure line is offset by 100 units along the direction
            // from the point toward its projection. The extension lines are then drawn at that
            // offset.
            if (beginOnPaper.IsNear(pointArray[iPoint]) == false)
            {
              Point offsetVector = beginOnPaper - pointArray[iPoint];
              offset = offsetVector.UnitVector() * 2.0 * 50.0;
            }

            // The distance text sits at the midpoint of the projected segment. The status text
            // sits at the same midpoint shifted by drawBias.
            Point measureTextP = (beginOnPaper + endOnPaper) * 0.5 + drawMeasureBias;

            Point textOnPaper = viewport.PointToPaper(measureTextP);

            Point textOnPaperHighPoint = (beginOnPaper + endOnPaper) * 0.5 + drawMeasureBias + drawBias;
            Point textOnPaperHigh = viewport.PointToPaper(textOnPaperHighPoint);


            //描画する点をめぐる
            Point beginOnPaperReal = viewport.PointToPaper(beginOnPaper);
            beginOnPaperReal.Z = 0;
            Point endOnPaperReal = viewport.PointToPaper(endOnPaper);
            endOnPaperReal.Z = 0;
            Point measureTextOnPaperReal = textOnPaper;
            measureTextOnPaperReal.Z = 0;
            Point measureTextOnPaperRealHigh = textOnPaperHigh;
            measureTextOnPaperRealHigh.Z = 0;


            //必ず見えるように始点終点に丸のマーカを描画する
            Pen penMeasurePointRing = new Pen(ringColor, 0.001f);
            drawingResource.Graphics.DrawLine(penMeasurePointRing, (float)endOnPaperReal.X, (float)(-endOnPaperReal.Y), (float)beginOnPaperReal.X, (float)(-beginOnPaperReal.Y));
            penMeasurePointRing.Dispose();
            SolidBrush brushMeasurePointRing;
            brushMeasurePointRing = new SolidBrush(ringColor);
            drawingResource.Graphics.FillEllipse(brushMeasurePointRing, (float)((float)endOnPaperReal.X - ringWidthWidth), (float)(-(float)endOnPaperReal.Y - ringWidthWidth), markerLength, markerLength);
            brushMeasurePointRing.Dispose();
            brushMeasurePointRing = new SolidBrush(ringColor);
            drawingResource.Graphics.FillEllipse(brushMeasurePointRing, (float)((float)beginOnPaperReal.X - ringWidthWidth), (float)((float)(-beginOnPaperReal.Y) - ringWidthWidth), markerLength, markerLength);
            brushMeasurePointRing.Dispose();

            //キャプション描画を平行移動起点で回転する前に逆に回して文字の回転を正しい角度にする
            measureTextOnPaperReal.Y = -measureTextOnPaperReal.Y;
            measureTextOnPaperReal.RotateZ(rotateAngleOfDimD);

            measureTextOnPaperRealHigh.Y = -measureTextOnPaperRealHigh.Y;
            measureTextOnPaperRealHigh.RotateZ(rotateAngleOfDimD);

            //次に回転してやる
            drawingResource.Graphics.RotateTransform(rotateAngleRenderingFont);

            //NG文字処理
            Color textColor = ringColor;
            // Only segments with a status text get one; it is blue, or red when it contains "NG".
            // The distance text then takes the same color, and stays grey otherwise.
            if (iPoint < measure.NGorOKTextsCount())
            {
              textColor = infoColor;
              if (measure[iPoint].Contains("NG"))
              textColor = infoErrorColor;
              StringFormat.LineAlignment = StringAlignment.Near;

              SolidBrush brushMeasureTextInfoText = new SolidBrush(textColor);
              drawingResource.Graphics.DrawString(measure[iPoint], font, brushMeasureTextInfoText, (float)measureTextOnPaperRealHigh.X, (float)measureTextOnPaperRealHigh.Y, StringFormat);
              brushMeasureTextInfoText.Dispose();
            }

            //数字文字処理
            double distance = Calc.Round(beginOnPaper.Distance(endOnPaper),0);
            string distanceStr = distance.ToString();
            StringFormat.LineAlignment = StringAlignment.Far;

            SolidBrush brushMeasureText = new SolidBrush(textColor);
            drawingResource.Graphics.DrawString(distanceStr, font, brushMeasureText, (float)measureTextOnPaperReal.X, (float)measureTextOnPaperReal.Y, StringFormat);
            brushMeasureText.Dispose();

            // Rotating by the opposite angle undoes the text rotation before the extension lines
            // are drawn.
            drawingResource.Graphics.RotateTransform(rotateAngleOfDim);


            //ここでオフセット用の寸法線などを描画
            Point beginOffset = pointArray[iPoint] + offset;
            Point beginOffsetOnPaper = viewport.PointToPaper(beginOffset);
            beginOffsetOnPaper.Z = 0;

            Point beginOnPaperRealOffset = beginOnPaper + offset;
            beginOnPaperReal = viewport.PointToPaper(beginOnPaperRealOffset);
            beginOnPaperReal.Z = 0;

            Point endOnPaperRealOffset = endOnPaper + offset;
            endOnPaperReal = viewport.PointToPaper(endOnPaperRealOffset);
            endOnPaperReal.Z = 0;

            //元の点からオフセット位置の始点と終点までの引き出し線を描画
            if ((beginOffsetOnPaper.IsNear(beginOnPaperReal) == false))
            {
              Pen penMeasurePointOffset = new Pen(ringColor, 0.001f);
              drawingResource.Graphics.DrawLine(penMeasurePointOffset, (float)beginOffsetOnPaper.X, (float)(-beginOffsetOnPaper.Y), (float)beginOnPaperReal.X, (float)(-beginOnPaperReal.Y));
              penMeasurePointOffset.Dispose();
            }

            // Only the last segment also draws the extension line at its end point, so shared
            // points between segments get a single line.
            if (iPoint == pointArray.Count - 2)
            {
              Point endOffset = pointArray[iPoint + 1] + offset;
              Point endOffsetOnPaper = viewport.PointToPaper(endOffset);
              endOffsetOnPaper.Z = 0;

              if (endOnPaperReal.IsNear(endOffsetOnPaper) == false)
              {
                Pen penMeasurePointOffset2 = new Pen(ringColor, 0.001f);
                drawingResource.Graphics.DrawLine(penMeasurePointOffset2, (float)endOffsetOnPaper.X, (float)(-endOffsetOnPaper.Y), (float)endOnPaperReal.X, (float)(-endOnPaperReal.Y));
                penMeasurePointOffset2.Dispose();
              }
            }

            //次々回描画する寸法線の吹き出しに表示されるオフセットをレンダリング用に余分にオフセットしておく
            double iPointDb = iPoint * 0.5;
            if (iPointDb == Calc.Round(iPointDb, 0))
            {
              float measureOffset = 50.0f * 6;
              drawBias = Point.ZVector * -measureOffset;
            }
            else
            {
              drawBias = Point.ZVector * -50.0;
            }
          }
        }
      }
      //文字オフセット位置の描画が終わったら、文字オフセット位置から元の位置までに引き出し線をひいておく
      for (int iRouteCount = 0; iRouteCount < itemOfSleeveCheck.RouteInfomationTextCount; iRouteCount++)
      {
        // LineAlignment is reset because the measure loop above leaves the shared StringFormat
        // changed. Far alignment keeps the text above its underline.
        StringFormat.LineAlignment = StringAlignment.Far;

        for (int iRouteCountDraw = 0; iRouteCountDraw < itemOfSleeveCheck.RouteInfomationTextCount; iRouteCountDraw++)
        {
          PartsSearchPanel.RubberCreateItemOfRouteInfomationText pickupText = itemOfSleeveCheck[iRouteCountDraw];
          Color textColor = infoColor;
          if (pickupText.text.Contains("NG"))
          {
            textColor = infoErrorColor;
          }
          // The leader runs from the entity's link point to the text point; it is dotted for a
          // Center anchor and solid otherwise.
          Point measurePoint = pickupText.textPoint;
          Point measurePointOnPaper = viewport.PointToPaper(measurePoint);
          measurePointOnPaper.Z = 0;
          Point measureTextPoint = pickupText.entityPoint.linkPoint;
          Point measureTextPointOnPaper = viewport.PointToPaper(measureTextPoint);
          measureTextPointOnPaper.Z = 0;
          Point measureTextOnPaper = viewport.PointToPaper(measurePoint);
          measureTextOnPaper.Z = 0;

          PartsSearchPanel.RubberCreateItemOfRouteInfomationText.AnchorTypes pickupAnchor = pickupText.anchor;

          if (pickupAnchor == PartsSearchPanel.RubberCreateItemOfRouteInfomationText.AnchorTypes.Center)
          {
            //引き出し描画
            Pen penPickupText = new Pen(textColor, 0.001f);
            penPickupText.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            drawingResource.Graphics.DrawLine(penPickupText, (float)measureTextPointOnPaper.X, (float)(-measureTextPointOnPaper.Y), (float)measureTextOnPaper.X, (float)(-measureTextOnPaper.Y));
            penPickupText.Dispose();
          }
          else
          {
            //引き出し描画
            Pen penPickupText = new Pen(textColor, 0.001f);
            drawingResource.Graphics.DrawLine(penPickupText, (float)measureTextPointOnPaper.X, (float)(-measureTextPointOnPaper.Y), (float)measureTextOnPaper.X, (float)(-measureTextOnPaper.Y));
            penPickupText.Dispose();
          }

          SizeF stringSizeInfoText = drawingResource.Graphics.MeasureString(pickupText.text, font);
          //ピンの下線描画
          Pen penPickupDownline = new Pen(textColor, 0.001f);
          // Left anchors extend the underline to the right of the text point with Near alignment,
          // and Right anchors extend it to the left with Far alignment; a reversed view swaps the
          // two. All other anchors centre both the underline and the text.
          if (
            pickupAnchor == PartsSearchPanel.RubberCreateItemOfRouteInfomationText.AnchorTypes.Right
            ||
            pickupAnchor == PartsSearchPanel.RubberCreateItemOfRouteInfomationText.AnchorTypes.Left
          )
          {
            bool isNearAlignment = (pickupAnchor == PartsSearchPanel.RubberCreateItemOfRouteInfomationText.AnchorTypes.Left);
            if (isViewportBarNormalReverce)
            {
              isNearAlignment = !isNearAlignment;
            }
            if (isNearAlignment)
            {
              StringFormat.Alignment = StringAlignment.Near;
              drawingResource.Graphics.DrawLine(penPickupDownline, (float)measurePointOnPaper.X, (float)(-measurePointOnPaper.Y), (float)(measurePointOnPaper.X + stringSizeInfoText.Width), (float)(-measurePointOnPaper.Y));
            }
            else
            {
              StringFormat.Alignment = StringAlignment.Far;
              drawingResource.Graphics.DrawLine(penPickupDownline, (float)measurePointOnPaper.X, (float)(-measurePointOnPaper.Y), (float)(measurePointOnPaper.X - stringSizeInfoText.Width), (float)(-measurePointOnPaper.Y));
            }
          }
          else
          {
            StringFormat.Alignment = StringAlignment.Center;
            drawingResource.Graphics.DrawLine(penPickupDownline, (float)(measurePointOnPaper.X - stringSizeInfoText.Width * 0.5), (float)(-measurePointOnPaper.Y), (float)(stringSizeInfoText.Width * 0.5 + measurePointOnPaper.X), (float)(-measurePointOnPaper.Y));
          }
          penPickupDownline.Dispose();

          SolidBrush brushPickupString = new SolidBrush(textColor);
          drawingResource.Graphics.DrawString(pickupText.text, font, brushPickupString, (float)measureTextOnPaper.X, (float)(-measureTextOnPaper.Y), StringFormat);
          brushPickupString.Dispose();
        }

      }

      // Keeps this instance reachable until drawing finishes.
      GC.KeepAlive(this);
    }

  }
}
