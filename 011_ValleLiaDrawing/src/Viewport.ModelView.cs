/*
 * Paints the view buttons on a viewport bar and the printed viewport name, and builds the
 * hollow-edge outlines of a viewport together with the search points laid along them.
 * DrawViewButton draws every button in a dim idle style first, then draws the hot or pressed
 * button last so it sits on top. UpdateHollowEdgePoints sends the hollow rectangles through
 * CreateHollowEdgePoints, which fills the two cached outline arrays in place.
 * CreateSearchPointsForHollowEdge later reads those arrays, so the update must run first. The
 * static viewport-bar ID helpers pack a bar number into the low four bits of a fixed flag pattern.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Tools;
using GL = System.Drawing.GraphicsUnit;
using Colors = System.Drawing.Color;
using Point = ValleLia.Math.Point;
using Rectangle = System.Drawing.Rectangle;
using PointF = System.Drawing.PointF;

namespace ValleLia.Drawing {
  public partial class Viewport: IDrawingSurface {
    /// <summary>
    /// Does nothing while the panel is in capture mode or the viewport is not a bar. Buttons are
    /// indexed by their offset from HotButtonFlags.OrgView, and the same index is used for the
    /// bounds array, the order array and the colour and triangle lookups.
    /// </summary>
    public void DrawViewButton(Graphics graphics, DrawingPanel drawingPanel) {
      if(IsViewportBar && ! drawingPanel.CaptureMode) {
        // While a button is held down, the highlight is kept only if the pointer is still over
        // that same button. Otherwise buttonResid becomes -1, so every button is drawn plain and
        // the highlight block at the end is skipped.
        int buttonResid = HotButton - HotButtonFlags.OrgView;
        if(PushButton != HotButtonFlags.None) {
          buttonResid = (HotButton == PushButton) ? buttonResid : (-1);
        }
        int i;
        int buttonCount;
        int diameter;
        Image img;
        Rectangle rect;
        // One brush is reused for every triangle, with its colour changed per button, and it is
        // disposed at the end of the method.
        SolidBrush pen = new SolidBrush(Application.SystemColors.AxisZ);

        Rectangle[] buttonBounds = GetViewButtonBounds(drawingPanel);
        int[] buttonOrders=GetViewButtonOrder();
        buttonCount = buttonOrders.Length;
        // Walks the order array from last to first. Buttons with zero width are hidden and
        // skipped. The hot button is skipped too, because it is redrawn after the loop.
        for(i = buttonCount - 1;i >= 0;i--) {
          int resid = buttonOrders[i];
          if(buttonBounds[resid].Width == 0)
            continue;

          if(buttonResid == resid)
            continue;

          // Indexes 0 to 5 are the axis-view buttons, drawn as filled triangles. Higher indexes
          // are text or image buttons.
          if(resid <= 5) {
            Color pencolor;
            PointF[] triPoints;
            Rectangle region;

            pencolor = GetViewButtonColor(resid);
            // The triangle comes relative to the origin and is moved onto the button centre. For
            // bounds (10,20,16,16) the centre is (18,28), and a point (-4,3) lands at (14,31).
            triPoints = GetViewButtonTriangle(resid);
            region = buttonBounds[resid];
            SizeF center = new SizeF(
                (float)(region.X + (float)(Convert.ToDouble(region.Width) * 0.5)),
                (float)(region.Y + (float)(Convert.ToDouble(region.Height) * 0.5))
              );

            for(int j = 0;j < triPoints.Length;j++) {
              triPoints[j] += center;
            }
            pen.Color = pencolor;
            graphics.FillPolygon(pen, triPoints);
          } else {
            // The position-text button draws its caption twice. The first pass uses the paper
            // colour, offset one device pixel right and down. The second pass is in the
            // top-left-adjusted position and uses gray 105, or white on a black background.
            if(resid + (int)HotButtonFlags.OrgView == (int)HotButtonFlags.FlowAdvance) {
              int margin;
              SolidBrush brush;
              Size size;
              Color color;
              PointF point;
              string title;

              brush = new SolidBrush(Application.SystemColors.Paper);

              size = GetViewportBarPositionSize(drawingPanel);
              Rectangle origin = GetViewportBarPositionButtonBounds(drawingPanel);
              // Centres the measured text inside the button bounds. A 40-wide button with 30-wide
              // text gives a left inset of 5; integer division drops any odd pixel.
              int top = (origin.Height - size.Height) / 2;
              int y = origin.Y + top;
              int left= (origin.Width - size.Width) / 2;
              int x = origin.X + left;
              Rectangle bounds = new Rectangle(x,y,size.Width,size.Height);

              margin = Application.DpiHelper.ToDevice(1);
              bounds.X += margin;
              bounds.Y += margin;
              point = bounds.Location;
              title = viewportBarPosition;
              graphics.DrawString(title,drawingPanel.Font,brush,point);

              color = Color.FromArgb(105,105,105);

              brush.Color = color;
              if(Application.ColorSettings.BlackBack) {
                Color white = Colors.White;
                brush.Color = white;
              }

              bounds.X -= margin;
              bounds.Y -= margin;
              point = bounds.Location;
              title = viewportBarPosition;
              graphics.DrawString(title,drawingPanel.Font,brush,point);
            } else {
              // The two move buttons use the rotate images at BackButtonLogicalSize. Every other
              // index uses the 16-pixel dropper image, all scaled to device pixels.
              if(resid + (int)HotButtonFlags.OrgView == (int)HotButtonFlags.ViewMoveDown) {
                String resName = "RotateZ2";
                img = Application.OtherImages[resName];
                diameter = Application.DpiHelper.ToDevice(BackButtonLogicalSize);
              } else if(resid + (int)HotButtonFlags.OrgView == (int)HotButtonFlags.ViewMoveLeft) {
                String resName = "RotateZ3";
                img = Application.OtherImages[resName];
                diameter = Application.DpiHelper.ToDevice(BackButtonLogicalSize);
              } else {
                String resName = "Dropper";
                img = Application.SmallImages[resName];
                diameter = Application.DpiHelper.ToDevice(16);
              }
              // Centres a square of side diameter in the button. A 24-high button with a 16-pixel
              // image gives a top offset of 4.
              int offsetY = (buttonBounds[resid].Height - diameter) / 2;
              int y = buttonBounds[resid].Y + offsetY;
              int offsetX = (buttonBounds[resid].Width - diameter) / 2;
              rect = new Rectangle(buttonBounds[resid].X + offsetX,y,diameter,diameter);
              ImageAttributes imageAttribute = new ImageAttributes();
              // A new ColorMatrix starts as the identity, so setting Matrix33 only scales alpha.
              // Idle images are drawn at 70% opacity on black backgrounds and at 50% otherwise.
              ColorMatrix matrix = new ColorMatrix();
              if(Application.ColorSettings.BlackBack) {
                matrix.Matrix33 = 0.7f;
              } else {
                matrix.Matrix33 = 0.5f;
              }
              imageAttribute.SetColorMatrix(matrix);

              graphics.DrawImage(img,rect,0,0,img.Width,img.Height,GL.Pixel,imageAttribute);
            }
          }
        }
        // Draws the hot button last, and only when its index lies inside the bounds array and the
        // button is visible. It gets pressed chrome while held and hot chrome while only hovered.
        if(buttonResid >= 0 && buttonResid < buttonBounds.Length && buttonBounds[buttonResid].Width != 0) {
          bool isPush = HotButton == PushButton;
          if(isPush) {
            Forms.ControlPaint.DrawButton(graphics,buttonBounds[buttonResid], System.Windows.Forms.VisualStyles.PushButtonState.Pressed);
          } else {
            Forms.ControlPaint.DrawButton(graphics,buttonBounds[buttonResid], System.Windows.Forms.VisualStyles.PushButtonState.Hot);
          }
          if(buttonResid <= 5) {
            Color pencolor;
            PointF[] triPoints;
            Rectangle region;

            pencolor = GetViewButtonColor(buttonResid);
            triPoints = GetViewButtonTriangle(buttonResid);
            region = buttonBounds[buttonResid];
            SizeF center = new SizeF(
                (float)(region.X + (float)(Convert.ToDouble(region.Width) * 0.5)),
                (float)(region.Y + (float)(Convert.ToDouble(region.Height) * 0.5))
              );

            for(int j = 0;j < triPoints.Length;j++) {
              triPoints[j] += center;
            }
            pen.Color = pencolor;
            graphics.FillPolygon(pen,triPoints);
          } else {
            // The hot position text is drawn once in black, centred, with no paper-colour shadow.
            if(buttonResid + (int)HotButtonFlags.OrgView == (int)HotButtonFlags.FlowAdvance) {
              SolidBrush brush;
              Size size;
              string title;
              PointF point;

              brush = new SolidBrush(Colors.Black);

              size = GetViewportBarPositionSize(drawingPanel);
              Rectangle bounds = GetViewportBarPositionButtonBounds(drawingPanel);
              int posY = (bounds.Height - size.Height) / 2;
              int posY2 = bounds.Y + posY;
              int posX1 = (bounds.Width - size.Width) / 2;
              int posX2 = bounds.X + posX1;
              Rectangle drawRect = new Rectangle(posX2,posY2,size.Width,size.Height);
              point = drawRect.Location;
              title = viewportBarPosition;
              graphics.DrawString(title,drawingPanel.Font,brush,point);

            } else {
              if(buttonResid + (int)HotButtonFlags.OrgView == (int)HotButtonFlags.ViewMoveDown) {
                String resName = "RotateZ2";
                img = Application.OtherImages[resName];
                diameter = Application.DpiHelper.ToDevice(BackButtonLogicalSize);
              } else if(buttonResid + (int)HotButtonFlags.OrgView == (int)HotButtonFlags.ViewMoveLeft) {
                String resName = "RotateZ3";
                img = Application.OtherImages[resName];
                diameter = Application.DpiHelper.ToDevice(BackButtonLogicalSize);
              } else {
                String resName = "Dropper";
                img = Application.SmallImages[resName];
                diameter = Application.DpiHelper.ToDevice(16);
              }
              int offsetY = (buttonBounds[buttonResid].Height - diameter) / 2;
              int y = buttonBounds[buttonResid].Y + offsetY;
              int offsetX = (buttonBounds[buttonResid].Width - diameter) / 2;
              rect = new Rectangle(buttonBounds[buttonResid].X + offsetX,y,diameter,diameter);

              // The hot image is drawn without image attributes, so it appears at full opacity,
              // unlike the dimmed idle images.
              graphics.DrawImage(img,rect,0,0,img.Width,img.Height,GL.Pixel);
            }
          }
        }
        if(pen != null)
          pen.Dispose();
        GC.KeepAlive(this);
      }
    }
    /// <summary>
    /// Prints the viewport name as an annotation. It is skipped when HideButtonWithoutDrawMode is
    /// set. In model mode it is also skipped when IsHideButton says the buttons are hidden. A text
    /// setting with zero character width or height draws nothing.
    /// </summary>
    public void DrawViewportNameForPrint(Graphics graphics,DrawingPanel drawingPanel,DrawingMode drawingMode,[MarshalAs(UnmanagedType.U1)] bool hideViewButtonOnlyCurrentViewport) {
      if(!HideButtonWithoutDrawMode) {
        if(drawingMode!=DrawingMode.Model || !IsHideButton(hideViewButtonOnlyCurrentViewport)) {
          double scale = Scale;
          String name = Name;
          Setting setting = PrintViewportName.GetTextSetting(name,scale);
          DrawingData data = setting.CreateDrawingData();
          if(! ValleLia.Math.Calc.IsNearZero(data.CharacterWidth) && ! ValleLia.Math.Calc.IsNearZero(data.CharacterHeight)) {
            RectangleF bounds = drawingPanel.RectangleToWindowF(Range);
            float margin = (float)(drawingPanel.Scale * (float)PrintViewportName.Margin);
            float x;
            float y;
            // Left alignments use an x inset by the margin from the left edge, right alignments an
            // x inset from the right edge, and anything else the horizontal centre. Only the three
            // top alignments measure y from the top; all others measure it from the bottom.
            if(PrintViewportName.Position == Alignment.LeftTop || PrintViewportName.Position == Alignment.LeftBottom) {
              x = (float)(bounds.Left + margin);
            } else if(PrintViewportName.Position == Alignment.RightTop || PrintViewportName.Position == Alignment.RightBottom) {
              x = (float)(bounds.Right - margin);
            } else {
              x = (float)(bounds.Left + bounds.Width * 0.5);
            }
            if(PrintViewportName.Position == Alignment.LeftTop || PrintViewportName.Position == Alignment.Top || PrintViewportName.Position == Alignment.RightTop) {
              y = (float)(bounds.Top + margin);
            } else {
              y = (float)(bounds.Bottom - margin);
            }
            var drawingState = graphics.Save();
            var drawingMatrix = new System.Drawing.Drawing2D.Matrix();
            drawingMatrix.Translate(x,y);
            // The font below is 1000 world units high, so scaling by size times panel scale
            // divided by 1000 gives the real size. With a character height of 3 and a panel scale
            // of 4, the factor is 0.012 and the glyphs come out 12 units high.
            drawingMatrix.Scale((float)(data.CharacterWidth * drawingPanel.Scale / 1000),(float)(data.CharacterHeight * drawingPanel.Scale / 1000));
            graphics.MultiplyTransform(drawingMatrix);

            var eraseBrush = new SolidBrush(Application.SystemColors.Paper);
            // Clears the text box to the paper colour before drawing, so model lines under the
            // name do not show through.
            graphics.FillRectangle(eraseBrush,data.Range);
            eraseBrush.Dispose();

            var drawingFont = new Font(data.FamilyName,1000,data.FontStyle,GL.World);
            var drawingBrush = new SolidBrush(PrintViewportName.DrawingColor);

            // Each character is drawn on its own at its precomputed point. The Points array
            // therefore needs at least as many entries as the string has characters.
            for(int i = 0;i < setting.String.Length;i++) {
              var stringFormat = data.StringFormat;
              var points = data.Points;
              graphics.DrawString(setting.String.Substring(i,1),drawingFont,drawingBrush,points[i],stringFormat);
            }
            drawingBrush.Dispose();
            drawingFont.Dispose();

            // An underline follows the bottom edge of the text range and a box outlines the whole
            // range. Both use the text colour and stay in the scaled coordinate space.
            if(PrintViewportName.Decoration != DecorationType.None) {
              var pen = new Pen(PrintViewportName.DrawingColor);
              if(PrintViewportName.Decoration == DecorationType.Underline) {
                graphics.DrawLine(pen,data.Range.Left,data.Range.Bottom,data.Range.Right,data.Range.Bottom);
              } else if(PrintViewportName.Decoration == DecorationType.Box) {
                graphics.DrawRectangle(pen,data.Range.Left,data.Range.Top,data.Range.Width,data.Range.Height);
              }
              pen.Dispose();
            }
            // Restores the graphics state saved before the transform, so later drawing on this
            // Graphics is not scaled.
            graphics.Restore(drawingState);
            drawingMatrix.Dispose();
            GC.KeepAlive(this);
          } else {
            GC.KeepAlive(this);
          }
        }
      }
    }
    /// <summary>
    /// An ID belongs to a viewport bar when every bit except the low four matches the flag pattern.
    /// For example, ToViewportBarID(3) gives 0x80000023, IsViewportBarID accepts it, and
    /// ToViewportBarNo returns 3. A bar number of 16 or more spills into bit 0x10 and fails the
    /// check.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsViewportBarID(int id) {
      return (id & ~0x0f) == unchecked((int)0x80000020);
    }
    public static uint ToViewportBarID(int no) {
      return (uint)(no | unchecked((int)0x80000020));
    }
    public static int ToViewportBarNo(uint id) {
      return (int)(id & 0x0f);
    }
    /// <summary>
    /// Keeps the rectangle list and rebuilds both cached outline arrays from it.
    /// CreateHollowEdgePoints clears those arrays before refilling them.
    /// </summary>
    public void UpdateHollowEdgePoints(List<RectangleF> rangeList) {
      hollowEdgeList = rangeList;
      CreateHollowEdgePoints(Range,rangeList,rangeEdgeWithHollowEdgeArray,hollowEdgeArray);
      GC.KeepAlive(this);
    }
    /// <summary>
    /// Builds two outputs from the hollow rectangles. The first is the range outline, opened by
    /// every group that touches it. The second holds the remaining outlines: merged groups that do
    /// not touch the range, lone rectangles, and finally the list of inner openings.
    /// </summary>
    public static void CreateHollowEdgePoints(
      RectangleF range,List<RectangleF> rangeList,
      Point2DArrayArray rangeEdgeWithHollowEdges,Point2DArrayArray hollowEdges
    ) {
      var info = DividehollowEdgeType(range,rangeList);
      #region Create internal edges arrays.
      // Despite its name, this collects the inner opening outlines produced while merging. It is
      // shared by both merge loops and is appended to hollowEdges only after both loops have
      // finished, so it contains the openings from each group.
      var ignoreIndexList = new Point2DArrayArray();
      var hollowEdgeCollectionList = new Point2DArrayArray();
      foreach(Int32Collection collection in info.IntersectWithEdgeList) {
        var hollowEdgeCollection =
          GetIntersectsHollowEdgePointsArrays(rangeList,collection,ignoreIndexList)
        ;
        hollowEdgeCollectionList.Add(hollowEdgeCollection);
      }
      #endregion
      #region Set external edge.
      var p1 = new ValleLia.Math.Rectangle(range);
      rangeEdgeWithHollowEdges.Clear();
      // With no edge-touching groups, rangeEdgeWithHollowEdges is left empty rather than holding
      // the plain range outline.
      if(hollowEdgeCollectionList.Count > 0) {
        var withEdges = Point2DArray.Opening(
            p1.GetEdgePoint2DArray(),hollowEdgeCollectionList
          );
        rangeEdgeWithHollowEdges.Add(withEdges);
      }
      #endregion
      #region Create another edge arrays.
      hollowEdges.Clear();
      foreach(Int32Collection collection in info.ExceptWithEdgeList) {
        var hollowEdgeCollection =
          GetIntersectsHollowEdgePointsArrays(rangeList,collection,ignoreIndexList)
        ;
        hollowEdges.Add(hollowEdgeCollection);
      }
      #endregion
      #region Set alone place edge.
      foreach(int i in info.StandaloneIndexs) {
        var p2 = new ValleLia.Math.Rectangle(rangeList[i]);
        var other=  p2.GetEdgePoint2DArray();
        hollowEdges.Add(other);
      }
      #endregion
      #region Add edges without intersect list.
      hollowEdges.Add(ignoreIndexList);
      #endregion
    }

    /// <summary>
    /// Lays a named point on each outline vertex and a named line along each side. Each outline is
    /// closed with a line from its last point back to its first. A four-point outline gives four
    /// points and four lines; an empty outline gives neither. Point and line numbers run on across
    /// all outlines.
    /// </summary>
    public static SearchPoints CreateSearchPointsForHollowEdge(IDrawingSurface drawingSurface,Point2DArrayArray hollowEdgeArrayList,Point offset,double scale,Matrix toModelMatrix,String pointName,String lineName,[MarshalAs(UnmanagedType.U1)] bool inModel) {
      var searchPoints = new SearchPoints();
      int pointIndex = 0;
      int lineIndex = 0;
      foreach(Point2DArray pArray in hollowEdgeArrayList) {
        var isFootnote = true;
        var footnote = new Point();
        var lastPoint = new Point();
        foreach(Point2D p in pArray) {
          var point = new Point();
          // When inModel is set, each vertex is moved from surface to model coordinates by
          // removing the offset, dividing by the scale and applying toModelMatrix, in that order.
          if(inModel) {
            point = p;
            point -= offset;
            point /= scale;
            point *= toModelMatrix;
          } else {
            point = p;
          }
          var no = pointIndex;
          pointIndex++;
          var pointItemName = String.Format(pointName + "[{0}]",no);
          searchPoints.AddPoint(pointItemName,point,drawingSurface);
          if(isFootnote) {
            isFootnote = false;
            footnote = point;
          } else {
            var nowIndex = lineIndex;
            lineIndex++;
            var lineItemName = String.Format(lineName + "[{0}]",nowIndex);
            searchPoints.AddOnLine(lineItemName,lastPoint,point,drawingSurface);
          }
          lastPoint = point;
        }
        if(!isFootnote) {
          var nowIndex = lineIndex;
          lineIndex++;
          var lineItemName = String.Format(lineName + "[{0}]",nowIndex);
          searchPoints.AddOnLine(lineItemName,lastPoint,footnote,drawingSurface);
        }
      }
      return searchPoints;
    }

    /// <summary>
    /// Uses the cached outlines, so UpdateHollowEdgePoints must have run first. The points are
    /// always converted into model coordinates with this viewport's offset, scale and matrix.
    /// </summary>
    public SearchPoints CreateSearchPointsForHollowEdge(IDrawingSurface drawingSurface,String pointName,String lineName) {
      var arrayList = new Point2DArrayArray();
      arrayList.Add(hollowEdgeArray);
      arrayList.Add(rangeEdgeWithHollowEdgeArray);
      Point offset = Offset;
      var searchPoints = CreateSearchPointsForHollowEdge(drawingSurface,arrayList,offset,Scale,toModelMatrix,pointName,lineName,true);
      GC.KeepAlive(this);
      return searchPoints;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    private bool IsHideButton(DrawingMode drawingMode,[MarshalAs(UnmanagedType.U1)] bool hideViewButtonOnlyCurrentViewport) {
      if(HideButtonWithoutDrawMode) {
        return true;
      }
      if(drawingMode == DrawingMode.Model) {
        return IsHideButton(hideViewButtonOnlyCurrentViewport);
      }
      return false;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    private bool IsHideButton([MarshalAs(UnmanagedType.U1)] bool hideViewButtonOnlyCurrentViewport) {
      if(HideButtonWithoutDrawMode) {
        return true;
      }
      // An explicitly hidden viewport or a viewport bar always counts as hidden. Any other
      // viewport is hidden only when the caller asks to hide the current viewport's buttons and
      // this viewport is the layout's current one.
      if(!HideButton && !IsViewportBar) {
        if(hideViewButtonOnlyCurrentViewport) {
          var id = ID;
          if(Layout.CurrentViewportID == id) {
            return true;
          }
        }
      } else {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Tests every pair of rectangles once and groups the pairs for which IntersectPlane returns
    /// ContainsIn. Index j joins the first group already holding i; otherwise a new group {i,j} is
    /// made. Groups can still share indexes, for example {0,2,3} and {1,3}, so they are merged at
    /// the end.
    /// </summary>
    private static List<Int32Collection> GetIntersectsHollowEdgeList(List<RectangleF> hollowEdgeRects) {
      var intersectList = new List<Int32Collection>();
      int count = hollowEdgeRects.Count;
      int i, j;
      for(i = 0;i < count;i++) {
        var m = hollowEdgeRects[i];
        var m1 = new ValleLia.Math.Rectangle(m);
        for(j = i + 1;j < count;j++) {
          var n = hollowEdgeRects[j];
          var n1 = new ValleLia.Math.Rectangle(n);
          if(m1.IntersectPlane(n1,(PointArray)null) == ValleLia.Math.Rectangle.ContainsRes.ContainsIn) {
            Int32Collection hit = null;
            foreach(Int32Collection collection in intersectList) {
              if(collection.Contains(i)) {
                hit = collection;
                break;
              }
            }
            if(hit != null) {
              if(!hit.Contains(j)) {
                hit.Add(j);
              }
            } else {
              var n2 = new Int32Collection();
              n2.Add(i);
              n2.Add(j);
              intersectList.Add(n2);
            }
          }
        }
      }
      return CombineCollectionsBySameIndex(intersectList);
    }

    /// <summary>
    /// Merges groups that share any index until no two groups overlap. In one pass, a group absorbs
    /// every later group that overlaps it, growing as it goes. The merged and untouched groups then
    /// go through another round. For [{0,2,3},{1,3}], the first round yields [{0,1,2,3}], and the
    /// next round returns it unchanged. Each round that merges has at least one group fewer, so the
    /// recursion ends.
    /// </summary>
    private static List<Int32Collection> CombineCollectionsBySameIndex(List<Int32Collection> intersectList) {
      int count = intersectList.Count;
      List<Int32Collection> resultList;
      resultList = new List<Int32Collection>();
      for(int i = 0;i < count;i++) {
        var setList = new List<HashSet<int>>();
        var src = new HashSet<int>(intersectList[i]);
        setList.Add(src);
        bool isCombine = false;
        for(int j = i + 1;j < count;j++) {
          var dest = new HashSet<int>(intersectList[j]);
          if(dest.Overlaps(src)) {
            src.UnionWith(dest);
            isCombine = true;
          } else {
            setList.Add(dest);
          }
        }
        if(isCombine) {
          foreach(HashSet<int> set in setList) {
            var newCollection = new Int32Collection();
            foreach(int no in set) {
              newCollection.Add(no);
            }
            resultList.Add(newCollection);
          }
          return CombineCollectionsBySameIndex(resultList);
        }
        resultList.Add(intersectList[i]);
      }
      return resultList;
    }
    /// <summary>
    /// internal edge点配列を取得します。
    /// </summary>
    /// <param name="hollowEdgeRects">中空エッジの矩形リスト。</param>
    /// <param name="collection">重なる中空エッジのインデックスリスト。</param>
    /// <param name="openings">他の穴エッジ点配列リスト。</param>
    private static Point2DArrayArray GetIntersectsHollowEdgePointsArrays(List<RectangleF> hollowEdgeRects,Int32Collection collection,Point2DArrayArray openings) {
      Point2DArray edgeArray;
      var edgeArrays = new Point2DArrayArray();
      foreach(int no in collection) {
        var hollowEdgeRect = hollowEdgeRects[no];
        var hollowEdgeRect2 = new ValleLia.Math.Rectangle(hollowEdgeRect);
        edgeArray = hollowEdgeRect2.GetEdgePoint2DArray();
        // Each outline is passed through Expend(0.1) before Combine, and the merged results
        // through Expend(-0.1) afterwards. The opening outlines Combine reports also get
        // Expend(0.1).
        edgeArrays.Add(edgeArray.Expend(0.1));
      }
      var openingEdges = new Dictionary<int,Point2DArrayArray>();
      var newEdges = Point2DArray.Combine(edgeArrays,openingEdges);
      int edgeCount = newEdges.Count;
      for(int i = 0;i < edgeCount;i++) {
        newEdges[i] = newEdges[i].Expend(-0.1);
      }

      // Opening outlines are not returned. They are appended to the caller's openings list, which
      // is shared across every group in CreateHollowEdgePoints.
      foreach(Point2DArrayArray edges in openingEdges.Values) {
        int openingCount = edges.Count;
        for(int i = 0;i < openingCount;i++) {
          edges[i] = edges[i].Expend(0.1);
        }
        openings.Add(edges);
      }
      return newEdges;
    }

    #region viewport margin drawing methods.
    /// <summary>
    /// Dotted 1-device-pixel frame-colour lines are drawn for the four margin sides. Each call
    /// pairs the two hot-button flags at the ends of one side, and the single pen is shared and
    /// disposed after all four calls.
    /// </summary>
    public void DrawMarginTriangles(Graphics graphics,DrawingPanel drawingPanel) {
      var displayWidth = Application.DpiHelper.ToDevice(1);
      var pen = new Pen(Application.SystemColors.ViewportFrame,displayWidth) {
        StartCap = System.Drawing.Drawing2D.LineCap.Square,
        EndCap = System.Drawing.Drawing2D.LineCap.Square,
        DashStyle = System.Drawing.Drawing2D.DashStyle.Dot,
      };
      var marginBounds = MarginRange;
      DrawMarginTriangleToTriangle(graphics,drawingPanel,pen,marginBounds,HotButtonFlags.MarginLeftTop,HotButtonFlags.MarginLeftBottom);
      DrawMarginTriangleToTriangle(graphics,drawingPanel,pen,marginBounds,HotButtonFlags.MarginRightTop,HotButtonFlags.MarginRightBottom);
      DrawMarginTriangleToTriangle(graphics,drawingPanel,pen,marginBounds,HotButtonFlags.MarginTopLeft,HotButtonFlags.MarginTopRight);
      DrawMarginTriangleToTriangle(graphics,drawingPanel,pen,marginBounds,HotButtonFlags.MarginBottomLeft,HotButtonFlags.MarginBottomRight);
      pen.Dispose();
      GC.KeepAlive(this);
    }
    public HotButtonFlags ContainsMarginTriangles(DrawingPanel drawingPanel,PointF point) {
      return HotButtonFlags.None;
    }
    #endregion
    public void SetDrawFlowDirection([MarshalAs(UnmanagedType.U1)] bool value) {
      this.drawFlowDirection=value;
    }
  }
}
