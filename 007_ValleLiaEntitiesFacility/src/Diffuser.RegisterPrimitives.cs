/*
 * Builds the drawing primitives for a register-style diffuser, either as a flat plane outline or
 * as solid geometry made of a box, a body, a frame, a face panel and louver lines.
 * GetPrimitivesRegister reads the size and frame properties and classifies the drawing surface.
 * For plane views of the IsRegister2 or IsSmoke2 kinds it hands off to GetPrimitivesRegisterPlane.
 * Otherwise it adds cubes for the box or body and the outer frame. When the frame faces the viewer
 * it also adds a panel with lines spaced 20 apart, or an inset rectangle for smoke types. Both
 * methods place everything from PartsAlignmentInfo and may finish by adding center lines spanning
 * the outer frame size.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using System;
using Line = ValleLia.Primitives.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
  using Primitives = ValleLia.Primitives.Primitives;
  using Rectangle = ValleLia.Primitives.Rectangle;

  public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser
  {
    private Primitives GetPrimitivesRegister(IDrawingSurface drawingSurface)
    {
      // Front, Left and Right surfaces count as side views and never take the plane path; any
      // other surface type does so only if IsPlaneView also holds and the part is one of the two
      // variant kinds.
      bool isSideView = drawingSurface.Type == DrawingSurfaceType.Front || drawingSurface.Type == DrawingSurfaceType.Left || drawingSurface.Type == DrawingSurfaceType.Right;
      if (!isSideView && IsPlaneView(drawingSurface) && (IsRegister2() || IsSmoke2()))
        return GetPrimitivesRegisterPlane(drawingSurface);
      Primitives primitives1 = new Primitives();
      double bodyHeight = StringConvert.ToDouble(GetPropertyValue("縦サイズ"));
      double bodyWidth = StringConvert.ToDouble(GetPropertyValue("横サイズ"));
      double boxDepth = StringConvert.ToDouble(GetPropertyValue("ボックス高さ"));
      double frameWidth = StringConvert.ToDouble(GetPropertyValue("FW(外枠の横)"));
      double frameHeight = StringConvert.ToDouble(GetPropertyValue("FH(外枠の縦)"));
      double frameThickness = StringConvert.ToDouble(GetPropertyValue("FD(外枠の厚み)"));
      string propertyValue = GetPropertyValue("種別");
      bool boolean1 = StringConvert.ToBoolean(GetPropertyValue("ボックスの表示"));
      bool showBody = StringConvert.ToBoolean(GetPropertyValue("制気口の表示"));
      // The body cube is drawn 2 smaller in each direction for the IsRegister2 kind, so 300 x 200
      // becomes 298 x 198; the box and the frame keep the full size.
      double bodyShrink = 0.0;
      if (IsRegister2())
        bodyShrink = 2.0;
      // Records whether the box cube was added, so that the body cube is drawn only when no box
      // takes its place.
      bool boxDrawn = false;
      // A part that cannot have a box gets its body forced visible whatever its own display flag
      // says, so it is never drawn empty.
      if (!IsEnabledHaveBox())
      {
        showBody = true;
      }
      else if (boolean1)
      {
        Cube cube = new Cube();
        cube.Depth = boxDepth;
        cube.ShapeOfLower.Center = PartsAlignmentInfo.Point;
        cube.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
        cube.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
        cube.ShapeOfLower.Width = bodyWidth;
        cube.ShapeOfLower.Height = bodyHeight;
        // Hatch style 1 marks insulation only when the insulation thickness is positive and this
        // surface displays insulation; otherwise it is 0.
        cube.HatchStyle = InsulationThickness <= 0.0 || !IsInsulationDisp(drawingSurface) ? (short) 0 : (short) 1;
        primitives1.Add("Box", cube);
        boxDrawn = true;
      }
      if (!boxDrawn && showBody)
      {
        Cube cube1 = new Cube();
        // The three shutter variants and smoke types get a body 100 deep; every other type gets
        // 70.
        if (!(propertyValue == "Ｖ型(シャッタ付)") && !(propertyValue == "Ｈ型(シャッタ付)") && (!(propertyValue == "ＶＨ型(シャッタ付)") && !IsSmoke()))
          cube1.Depth = 70.0;
        else
          cube1.Depth = 100.0;
        cube1.ShapeOfLower.Center = PartsAlignmentInfo.Point;
        cube1.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
        cube1.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
        cube1.ShapeOfLower.Width = bodyWidth - bodyShrink;
        cube1.ShapeOfLower.Height = bodyHeight - bodyShrink;
        cube1.HatchStyle = InsulationThickness <= 0.0 || !IsInsulationDisp(drawingSurface) ? (short) 0 : (short) 1;
        primitives1.Add("Cube1", cube1);
        if (IsSmoke2() && canSingleDepiction(drawingSurface))
        {
          // The view's Z axis is mapped back into model space to find which face of the body the
          // viewer sees. Parallel to YVector picks the front face and parallel to Vector picks the
          // left face; anything else keeps the empty default rectangle.
          Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
          Point point1 = Point.ZVector * transformReverseMatrix;
          ValleLia.Math.Rectangle rectangle = new ValleLia.Math.Rectangle();
          if (point1.IsParallel(YVector))
            rectangle = cube1.ShapeOfFront;
          else if (point1.IsParallel(Vector))
            rectangle = cube1.ShapeOfLeft;
          // An area of 0.001 or less means no face was matched, so marking is skipped.
          if (rectangle.Height * rectangle.Width > 0.001)
            SetMarking(rectangle, primitives1, drawingSurface);
        }
      }
      if (showBody)
      {
        Cube cube2 = new Cube();
        cube2.Depth = frameThickness;
        cube2.ShapeOfLower.Center = PartsAlignmentInfo.Point;
        // The frame is extruded along the reversed normal, away from the side where the body and
        // box extend.
        cube2.ShapeOfLower.Normal = -PartsAlignmentInfo.Normal;
        cube2.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
        // The frame width is added on both sides: a body 300 wide with a frame width of 25 gives
        // 350.
        double outerWidth = frameWidth * 2.0 + bodyWidth;
        cube2.ShapeOfLower.Width = outerWidth;
        double outerHeight = frameHeight * 2.0 + bodyHeight;
        cube2.ShapeOfLower.Height = outerHeight;
        primitives1.Add("Cube", cube2);
        // Side views always get the face details. Other views get them only when the part's
        // normal, mapped into view coordinates, lies along -Z within 0.001.
        bool facesViewer = true;
        if (!isSideView)
        {
          Matrix transformMatrix = drawingSurface.TransformMatrix;
          Point point2 = PartsAlignmentInfo.Normal * transformMatrix;
          facesViewer = Calc.IsNearValue(point2.Z, -1.0, 0.001);
        }
        if (facesViewer)
        {
          Rectangle rectangle = new Rectangle();
          // The panel lies on the outer face of the frame, one frame thickness back along the
          // normal, and is 30 narrower and 30 shorter than the body.
          Point point3 = PartsAlignmentInfo.Point - PartsAlignmentInfo.Normal * frameThickness;
          rectangle.Shape.Center = point3;
          rectangle.Shape.Normal = PartsAlignmentInfo.Normal;
          rectangle.Shape.Vector = PartsAlignmentInfo.Vector;
          double panelWidth = bodyWidth - 30.0;
          rectangle.Shape.Width = panelWidth;
          double panelHeight = bodyHeight - 30.0;
          rectangle.Shape.Height = panelHeight;
          primitives1.Add("Rectangle", rectangle);
          if (!IsSmoke())
          {
            // The first pair of type values gets lines across the width, the second pair lines
            // across the height, and the third pair both sets. Any other value gets only the panel
            // rectangle.
            if (!(propertyValue == "Ｖ型") && !(propertyValue == "Ｖ型(シャッタ付)"))
            {
              if (!(propertyValue == "Ｈ型") && !(propertyValue == "Ｈ型(シャッタ付)"))
              {
                if (propertyValue == "ＶＨ型" || propertyValue == "ＶＨ型(シャッタ付)")
                {
                  // Half-extent offsets: each line is centred on its start point and then
                  // stretched by one of these offsets in both directions, so it spans the full
                  // panel.
                  Point point4 = PartsAlignmentInfo.Vector * panelWidth * 0.5;
                  Point point5 = PartsAlignmentInfo.YVector * panelHeight * 0.5;
                  int lineNo = 0;
                  double widthOffset = 0.0;
                  // Offsets start at the panel edge on the negative Vector side and step by 20. A
                  // width of 270 gives offsets 0 to 260, which is 14 lines, the last one 10 short
                  // of the far edge. A body 30 or less wide leaves a non-positive panel width and
                  // no lines.
                  if (0.0 < panelWidth)
                  {
                    double halfWidth = panelWidth * 0.5;
                    do
                    {
                      Line line = new Line();
                      Point point6 = rectangle.Shape.Center - PartsAlignmentInfo.Vector * (halfWidth - widthOffset);
                      line.Shape.S = point6;
                      line.Shape.E = line.Shape.S + point5;
                      line.Shape.S -= point5;
                      primitives1.Add("Line" + lineNo, line);
                      ++lineNo;
                      widthOffset += 20.0;
                    }
                    while (widthOffset < panelWidth);
                  }
                  // lineNo carries on from the first loop, so the keys of the horizontal lines
                  // never collide with those of the vertical lines.
                  double heightOffset = 0.0;
                  if (0.0 < panelHeight)
                  {
                    double halfHeight = panelHeight * 0.5;
                    do
                    {
                      Line line = new Line();
                      // Lines start at the panel edge on the negative YVector side; offset 0 gives
                      // Center - YVector * halfHeight.
                      Point point6 = rectangle.Shape.Center - PartsAlignmentInfo.YVector * (halfHeight - heightOffset);
                      line.Shape.S = point6;
                      line.Shape.E = line.Shape.S + point4;
                      line.Shape.S -= point4;
                      primitives1.Add("Line" + lineNo, line);
                      ++lineNo;
                      heightOffset += 20.0;
                    }
                    while (heightOffset < panelHeight);
                  }
                }
              }
              else
              {
                Point point4 = PartsAlignmentInfo.Vector * panelWidth * 0.5;
                int lineNo = 0;
                double heightOffset = 0.0;
                // The same 20 spacing applies here; a body 30 or less tall produces no lines.
                if (0.0 < panelHeight)
                {
                  double halfHeight = panelHeight * 0.5;
                  do
                  {
                    Line line = new Line();
                    Point point5 = rectangle.Shape.Center - PartsAlignmentInfo.YVector * (halfHeight - heightOffset);
                    line.Shape.S = point5;
                    line.Shape.E = line.Shape.S + point4;
                    line.Shape.S -= point4;
                    primitives1.Add("Line" + lineNo, line);
                    ++lineNo;
                    heightOffset += 20.0;
                  }
                  while (heightOffset < panelHeight);
                }
              }
            }
            else
            {
              Point point4 = PartsAlignmentInfo.YVector * panelHeight * 0.5;
              int lineNo = 0;
              double widthOffset = 0.0;
              if (0.0 < panelWidth)
              {
                double halfWidth = panelWidth * 0.5;
                do
                {
                  Line line = new Line();
                  Point point5 = rectangle.Shape.Center - PartsAlignmentInfo.Vector * (halfWidth - widthOffset);
                  line.Shape.S = point5;
                  line.Shape.E = line.Shape.S + point4;
                  line.Shape.S -= point4;
                  primitives1.Add("Line" + lineNo, line);
                  ++lineNo;
                  widthOffset += 20.0;
                }
                while (widthOffset < panelWidth);
              }
            }
          }
          else
          {
            // Smoke types get, instead of lines, an inset rectangle 100 smaller than the body in
            // each direction, on the same plane as the panel.
            Rectangle rectangle1 = new Rectangle();
            Point point4 = PartsAlignmentInfo.Normal * frameThickness;
            Point point5 = PartsAlignmentInfo.Point - point4;
            rectangle1.Shape.Center = point5;
            rectangle1.Shape.Normal = PartsAlignmentInfo.Normal;
            rectangle1.Shape.Vector = PartsAlignmentInfo.Vector;
            rectangle1.Shape.Height = bodyHeight - 100.0;
            rectangle1.Shape.Width = bodyWidth - 100.0;
            primitives1.Add("Rectangle1", rectangle1);
          }
        }
        // Center lines span the outer frame size, not the body size.
        if (IsCenterLineDiaplay(drawingSurface) && !IsHideCenterLine(drawingSurface.ViewportID))
          CreateCenterLines(outerWidth, outerHeight, primitives1);
      }
      return primitives1;
    }

    /// <summary>
    /// Plane rendering builds a body outline at the alignment point, which is given marking, and a
    /// four-corner face covering the outer frame. The corners run +V+Y, +V-Y, -V-Y, -V+Y, so they
    /// go around the rectangle in order.
    /// </summary>
    private Primitives GetPrimitivesRegisterPlane(IDrawingSurface drawingSurface)
    {
      Primitives primitives = new Primitives();
      double bodyHeight = StringConvert.ToDouble(GetPropertyValue("縦サイズ"));
      double bodyWidth = StringConvert.ToDouble(GetPropertyValue("横サイズ"));
      double frameWidth = StringConvert.ToDouble(GetPropertyValue("FW(外枠の横)"));
      double frameHeight = StringConvert.ToDouble(GetPropertyValue("FH(外枠の縦)"));
      Rectangle rectangle1 = new Rectangle();
      rectangle1.Shape.Center = PartsAlignmentInfo.Point;
      rectangle1.Shape.Normal = PartsAlignmentInfo.Normal;
      rectangle1.Shape.Vector = PartsAlignmentInfo.Vector;
      rectangle1.Shape.Height = bodyHeight;
      rectangle1.Shape.Width = bodyWidth;
      primitives.Add("Rectangle", rectangle1);
      SetMarking(rectangle1.Shape, primitives, drawingSurface);
      double outerHeight = frameHeight * 2.0 + bodyHeight;
      double outerWidth = frameWidth * 2.0 + bodyWidth;
      Point point1 = PartsAlignmentInfo.Point;
      Point point2 = PartsAlignmentInfo.Vector * (outerWidth * 0.5);
      Point point3 = PartsAlignmentInfo.YVector * (outerHeight * 0.5);
      Face face = new Face();
      Point point4 = point1 + point2 + point3;
      face.Point0 = point4;
      Point point5 = point1 + point2 - point3;
      face.Point1 = point5;
      Point point6 = point1 - point2 - point3;
      face.Point2 = point6;
      Point point7 = point1 - point2 + point3;
      face.Point3 = point7;
      primitives.Add("Face", face);
      // When a box or duct is visible on this surface, everything in the collection at this point
      // is switched to the hidden pattern: the outline, the face and anything SetMarking put
      // there. Center lines are added afterwards and are not affected.
      if (IsBoxOrDuctVisible(drawingSurface))
      {
        foreach (Primitive primitive in primitives.Values)
          primitive.SetPenPattern(DiffuserHiddenPattern);
      }
      // This path checks only the viewport hide flag, without the IsCenterLineDiaplay test used by
      // the solid rendering.
      if (!IsHideCenterLine(drawingSurface.ViewportID))
        CreateCenterLines(outerWidth, outerHeight, primitives);
      return primitives;
    }
  }
}
