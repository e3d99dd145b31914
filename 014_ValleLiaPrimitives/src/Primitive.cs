/*
 * Defines the abstract base for drawing primitives and the static helpers that build concrete
 * primitives. Every primitive carries two 16-bit flag words, `flags` and `flags2`, which the
 * boolean and enum properties below read and write bit by bit; `Copy`, `Read` and `Write` move
 * them as whole words. `CreatePrimitives` splits hidden-line vertex runs by pen pattern and hands
 * curved runs to `CreateCurvePrimitive`. `ExplodeEdgeMark` turns an edge-mark description into
 * lines, polylines and circles. Several virtual methods (`Explode2D`, `Explode3D`,
 * `GetBoundingBox` with a plane, `GetDrawRange`) clone or transform through the abstract members,
 * which each subclass supplies.
 */
using System;
using System.Runtime.InteropServices;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
  /// <summary>
  /// 図形のベースシェイプクラス
  /// </summary>
  [Serializable]
  public abstract class Primitive : IPrimitive
  {
    /// <summary>
    /// Pen colour a new primitive starts with: zero, as the pen fields of the other primitives.
    /// </summary>
    public const short DefPen = 0;

    /// <summary>
    /// Paint values with a meaning of their own: a primitive without paint of its own (None)
    /// takes the paint of the entity that holds it.
    /// </summary>
    public static class PaintKind
    {
      public const PaintFlags FromParent = PaintFlags.None;
    }

    /// <summary>
    /// フラグ
    /// 0 描画表示フラグ
    /// 1 表示属性消去部有効フラグ
    /// 2 表示消去部有効フラグ
    /// 3 表示消去反転部有効フラグ
    /// 4 描画図枠属性フラグ
    /// 5 図面接続点作成不可フラグ
    /// 6 常時描画フラグ
    /// 7 サーチ対象外フラグ
    /// 8 隠線データ非表示フラグ
    /// 9 隠線データメッシュ非表示フラグ
    /// 10 隠線データ非表示隙間フラグ
    /// 11 隠線データ隙間線フラグ
    /// 12 隠線データメッシュ非表示部品表面フラグ
    /// 13 隠線データ隙間線部品表面フラグ
    /// 14 隠線データ非表示図面表面フラグ
    /// 15 隠線データ中心線フラグ
    /// </summary>
    private ushort flags;

    /// <summary>
    /// フラグ2
    /// 0 影線アルファタイプ0ビット
    /// 1 影線アルファタイプ1ビット
    /// 2 影線アルファタイプ2ビット
    /// 3 影線アルファタイプ3ビット
    /// 4 断熱材フラグ
    /// 5 ドリルフラグ
    /// 6 描画フラグ
    /// 7 背景消しフラグ
    /// 8 描画表示消去除くフラグ
    /// </summary>
    private ushort flags2;

    // 描画表示フラグ
    private const ushort showPaint = 0x0001;
    // フラグ PaintFlag
    private const ushort noneShowPart = 0x0002;
    // フラグ PaintFlag
    private const ushort noneHidePart = 0x0004;
    // フラグ PaintFlag
    private const ushort hideShowPart = 0x0008;
    // 描画 PaintFlag
    private const ushort solidPaint = 0x0010;
    /// <summary>
    /// Bit 5 of `flags`; `NoneCreateAlignmentPoint` uses the same mask written as the literal 32.
    /// </summary>
    private const ushort noneCreateAlignmentPoint = 0x0020;
    // 描画表示消去除く
    private const ushort noneShowPartExceptHatch = 0x0100;
    private const ushort alwaysPaint = 0x0040; // 常時描画フラグ
    private const ushort notSearch = 0x0080; //サーチ対象外フラグ
    /// <summary>
    /// The eight `hl_` masks are bits 8 to 15 of `flags`, and the masks after them are bits of
    /// `flags2`. The properties write these masks out again as literals, so moving a bit means
    /// changing both places.
    /// </summary>
    private const ushort hl_NoneHiddenLine = 0x0100;
    private const ushort hl_NoneHideMesh = 0x0200;
    private const ushort hl_NoneGapHideMesh = 0x0400;
    private const ushort hl_NoneCrossLineMesh = 0x0800;
    private const ushort hl_NoneHideMeshInEntity = 0x1000;
    private const ushort hl_NoneCrossLineMeshInEntity = 0x2000;
    private const ushort hl_NotHiddenInEntity = 0x4000;
    private const ushort hl_RouteCenterLine = 0x8000;
    private const ushort shadingAlphaType = 0x000F;
    private const ushort insulationMesh = 0x0010;
    private const ushort drillMesh = 0x0020;
    private const ushort noneDrawPoint = 0x0040;
    private const ushort eraseBackground = 0x0080;

    /// <summary>
    /// Both flag words start at zero. A new primitive therefore reads `ShowPaint` false, `Paint`
    /// None, `ShadingAlphaType` None and `AlphaPaint` true, because `AlphaPaint` is the inverse of
    /// bit 4.
    /// </summary>
    public Primitive()
    {
    }

    /// <summary>
    /// The class name is looked up in the ValleLia.Primitives namespace and assembly. Any failure,
    /// or a type that is not a Primitive, returns null rather than throwing.
    /// </summary>
    public static Primitive CreateInstance(string className)
    {
      // `className` is the simple type name without its namespace: `Circle` becomes
      // `ValleLia.Primitives.Circle`. This is the form `ClassName` returns, so
      // `CreateInstance(p.ClassName)` can rebuild a primitive of the same type.
      string strName = "ValleLia.Primitives." + className;
      Primitive obj = null;
      try
      {
        string assemblyName = "ValleLia.Primitives";
        // The runtime needs a public parameterless constructor to build the object. An abstract or
        // unknown type throws and is caught below, while a type that exists but is not a
        // `Primitive` makes the `as` cast yield null.
        obj = AppDomain.CurrentDomain.CreateInstanceAndUnwrap(assemblyName , strName) as Primitive;
      }
      catch (Exception)
      {
        obj = null;
      }
      return obj;
    }
    //HiddenLines -> primitives
    public static PrimitiveList CreatePrimitives(HiddenLines hiddenLines)
    {
      // Vertices that share the same `HidePenPattern` form a run. Pattern 0 and -1 runs are
      // dropped, a -2 run is drawn with the `HiddenLines` pen, and any other value is drawn with
      // width 1 and that value as the pattern. Each run ends on the first vertex of the next run,
      // so the drawn pieces meet without gaps.
      PrimitiveList lst = new PrimitiveList();
      // Collects the points of the current run. It is cleared after each emitted run and after
      // each vertex line, so it never carries points from one line into the next.
      ValleLia.Math.PointArray temp2 = new PointArray();
      foreach (HiddenLine lines in hiddenLines.Items)
      {
        foreach (ValleLia.Drawing.HiddenLine.Vertexs line in lines.Items)
        {
          bool temp3 = line.Closed;
          // Pattern of the current run, reset for each line. A first vertex with pattern 0 matches
          // this start value and joins an undrawn run. Example: patterns -2, -2, 3, 3 on p0 to p3
          // give a -2 run p0, p1, p2 and a pattern 3 run p2, p3.
          short index = 0;
          foreach (ValleLia.Drawing.HiddenLine.Vertex item in line)
          {
            short newIndex = item.HidePenPattern;
            // A change of pattern ends the current run, if it has points, and starts a new one at
            // this vertex.
            if (index != newIndex)
            {
              if (temp2.Count > 0)
              {
                // The boundary vertex is appended to the run that is ending, so that run reaches
                // the point where the next one begins.
                Math.Point temp4 = item.Point;
                temp2.Add(temp4);
                // Pattern 0 and -1 runs are discarded here, although their points were still
                // collected so the boundary logic works the same.
                if (index != -1 && index != 0)
                {
                  if (index == -2)
                  {
                    var temp5 = line.CurveInfo;
                    if (temp5 != null)
                    {
                      // A run cut off by a pattern change is a partial piece, so it is passed as
                      // open. `CreateCurvePrimitive` then yields an arc or elliptic arc, or null
                      // when fewer than two points.
                      var temp6 = CreateCurvePrimitive(temp5, temp2, false, lines.PenColor, lines.PenWidth, lines.PenPattern);
                      if (temp6 != null)
                      {
                        lst.Add(temp6);
                      }
                    }
                    else
                    {
                      var temp7 = new Polyline();
                      temp7.PenColor       = lines.PenColor;
                      temp7.PenWidth       = lines.PenWidth;
                      temp7.PenPattern     = lines.PenPattern;
                      temp7.Points.Add(temp2);
                      lst.Add(temp7);
                    }
                  }
                  else
                  {
                    var temp8 = line.CurveInfo;
                    if (temp8 != null)
                    {
                      // Runs with an explicit hidden-line pattern keep the line's colour but are
                      // forced to width 1, with the run's pattern value as the pen pattern.
                      var temp9 = CreateCurvePrimitive(temp8, temp2, false, lines.PenColor, 1, index);
                      if (temp9 != null)
                      {
                        lst.Add(temp9);
                      }
                    }
                    else
                    {
                      var temp10 = new Polyline();
                      temp10.PenColor = lines.PenColor;
                      temp10.PenWidth = 1;
                      temp10.PenPattern = index;
                      temp10.Points.Add(temp2);
                      lst.Add(temp10);
                    }
                  }
                }
                temp2.Clear();
                // Once a run has been split, the whole line can no longer be emitted as one closed
                // shape. temp3 (closed) is cleared; the loop below then appends the first point to
                // the last run to complete the loop. The first vertex starts a run without
                // splitting one, so it keeps the line closed.
                temp3 = false;
              }
              // Starts the new run with the same boundary vertex just added to the previous run,
              // so both runs share it.
              Math.Point temp11 = item.Point;
              temp2.Add(temp11);
              index = newIndex;
            }
            else
            {
              Math.Point temp12 = item.Point;
              temp2.Add(temp12);
            }
          }
          // For a closed line that was split, the first vertex is appended so the last run wraps
          // back to the start. Continuing the example with a closed line, the pattern 3 run
          // becomes p2, p3, p0.
          if (!temp3 && line.Closed && line.Count > 0)
          {
            Math.Point temp13 = line[0].Point;
            temp2.Add(temp13);
          }
          // The final run needs at least two points to form a drawable piece. As in the loop,
          // pattern 0 and -1 runs emit nothing.
          if (temp2.Count > 1 && index != -1 && index != 0)
          {
            if (index == -2)
            {
              var temp14 = line.CurveInfo;
              if (temp14 != null)
              {
                // `temp3` is still true only for a closed line that never split. Such a line
                // becomes a full circle or ellipse here, or a closed polyline below.
                var temp15 = CreateCurvePrimitive(temp14, temp2 , temp3, lines.PenColor, lines.PenWidth, lines.PenPattern);
                if (temp15 != null)
                {
                  lst.Add(temp15);
                }
              }
              else
              {
                var temp16 = new Polyline();
                temp16.PenColor   = lines.PenColor;
                temp16.PenWidth   = lines.PenWidth;
                temp16.PenPattern = lines.PenPattern;
                temp16.Points.Add(temp2);
                temp16.Closed = temp3;
                lst.Add(temp16);
              }
            }
            else
            {
              var temp17 = line.CurveInfo;
              if (temp17 != null)
              {
                var temp18 = CreateCurvePrimitive(temp17, temp2 , temp3, lines.PenColor, 1, index);
                if (temp18 != null)
                {
                  lst.Add(temp18);
                }
              }
              else
              {
                var temp19 = new Polyline();
                temp19.PenColor   = lines.PenColor;
                temp19.PenWidth   = 1;
                temp19.PenPattern = index;
                temp19.Points.Add(temp2);
                temp19.Closed     = temp3;
                lst.Add(temp19);
              }
            }
          }
          // Clears the points before the next vertex line. Without this, an undrawn final run
          // would leak its points into the next line's first run.
          temp2.Clear();
        }
      }
      return lst;
    }
    public static Primitive CreateCurvePrimitive(CurveInfo curveInfo, PointArray points , [MarshalAs(UnmanagedType.U1)] bool closed, short penColor, short penWidth, short penPattern)
    {
      // Equal radii choose a circle type, otherwise an ellipse type; the comparison is exact
      // floating-point equality. A closed curve ignores `points` entirely. An open curve needs at
      // least two points or the method returns null, which the callers in `CreatePrimitives` check
      // for.
      Primitive primitive = null;
      if (closed)
      {
        if (curveInfo.XRadius == curveInfo.YRadius)
        {
          var temp1 = new Circle();
          temp1.PenColor   = penColor;
          temp1.PenWidth   = penWidth;
          temp1.PenPattern = penPattern;
          temp1.Shape.Center = curveInfo.Center;
          temp1.Shape.Normal = curveInfo.Normal;
          temp1.Shape.Vector = curveInfo.Vector;
          temp1.Shape.Radius = curveInfo.XRadius;
          primitive = temp1;
        }
        else
        {
          var temp2 = new Ellipse();
          temp2.PenColor   = penColor;
          temp2.PenWidth   = penWidth;
          temp2.PenPattern = penPattern;
          temp2.Shape.Center  = curveInfo.Center;
          temp2.Shape.Normal  = curveInfo.Normal;
          temp2.Shape.Vector  = curveInfo.Vector;
          temp2.Shape.XRadius = curveInfo.XRadius;
          temp2.Shape.YRadius = curveInfo.YRadius;
          primitive = temp2;
        }
      }
      else if (points.Count >= 2)
      {
        if (curveInfo.XRadius == curveInfo.YRadius)
        {
          var temp3 = new Arc();
          temp3.PenColor   = penColor;
          temp3.PenWidth   = penWidth;
          temp3.PenPattern = penPattern;
          temp3.Shape.Center = curveInfo.Center;
          temp3.Shape.Normal = curveInfo.Normal;
          temp3.Shape.Vector = curveInfo.Vector;
          temp3.Shape.Radius = curveInfo.XRadius;
          // With three or more points, the arc's angles come from the first point, the second
          // point and the last point; intermediate points beyond the second are not consulted.
          if (points.Count >= 3)
          {
            var temp4 = points[0];
            var temp5 = points[1];
            var temp6 = points[points.Count - 1];
            temp3.Shape.SetAngle(temp4, temp5, temp6);
          }
          else
          {
            // With exactly two points, only the start and the next point set the angles.
            var temp7 = points[0];
            var temp8 = points[1];
            temp3.Shape.SetAngle(temp7, temp8);
          }
          primitive = temp3;
        }
        else
        {
          var temp9 = new EllipseArc();
          temp9.PenColor   = penColor;
          temp9.PenWidth   = penWidth;
          temp9.PenPattern = penPattern;
          temp9.Shape.Center  = curveInfo.Center;
          temp9.Shape.Normal  = curveInfo.Normal;
          temp9.Shape.Vector  = curveInfo.Vector;
          temp9.Shape.XRadius = curveInfo.XRadius;
          temp9.Shape.YRadius = curveInfo.YRadius;
          if (points.Count >= 3)
          {
            var temp10 = points[0];
            var temp11 = points[1];
            var temp12 = points[points.Count - 1];
            temp9.Shape.SetAngle(temp10, temp11, temp12);
          }
          else
          {
            var temp13 = points[0];
            var temp14 = points[1];
            temp9.Shape.SetAngle(temp13, temp14);
          }
          primitive = temp9;
        }
      }
      return primitive;
    }
    public static PrimitiveList ExplodeEdgeMark(EdgeMark.Type type, EdgeMark.Direction direction, EdgeMark.Size size, Math.Point point, Math.Point vector, Math.Point normal, short penColor, short penWidth, short penPattern)
    {
      // Every mark is built in the plane given by `normal`. `side = Cross(normal, vector)` spans
      // the mark's width, and `vector` runs along the edge toward `point`. An unlisted type falls
      // through the switch and returns an empty list.
      PrimitiveList list = new PrimitiveList();
      switch (type)
      {
        case EdgeMark.Type.Arrow:
        {
          // Open arrowhead: barb, tip, barb. With `Length` 4 and `Width` 2, the barbs are `point -
          // 4*vector + side` and `point - 4*vector - side`.
          var temp1 = Math.Point.Cross(normal, vector);
          var temp2 = new Polyline();
          temp2.PenColor   = penColor;
          temp2.PenWidth   = penWidth;
          temp2.PenPattern = penPattern;
          temp2.Closed     = false;
          var temp3 = (double)size.Width * 0.5;
          var temp4 = temp1 * temp3;
          var temp5 = vector * (-((double)size.Length));
          var temp6 = temp5 + temp4 + point;
          temp2.Points.Add(temp6);
          temp2.Points.Add(point);
          var temp7 = temp1 * (-temp3);
          var temp8 = vector * (-((double)size.Length));
          var temp9 = temp8 + temp7 + point;
          temp2.Points.Add(temp9);
          list.Add(temp2);
          break;
        }
        case EdgeMark.Type.Hatch:
        {
          // Three lines leave `point` forward along `+vector`. Two go to `point + Length*vector ±
          // side*Width/2`, and the middle one goes straight out to `point + 2*Length*vector`.
          var temp10 = Math.Point.Cross(normal, vector);
          var temp11 = new Line();
          var temp12 = new Line();
          var temp13 = new Line();
          temp11.PenColor   = penColor;
          temp11.PenWidth   = penWidth;
          temp11.PenPattern = penPattern;
          temp12.PenColor   = penColor;
          temp12.PenWidth   = penWidth;
          temp12.PenPattern = penPattern;
          temp13.PenColor   = penColor;
          temp13.PenWidth   = penWidth;
          temp13.PenPattern = penPattern;
          temp11.Shape.S = point;
          var temp14 = (double)size.Width * 0.5;
          var temp15 = temp10 * temp14;
          var temp16 = size.Length;
          var temp17 = (double)temp16;
          var temp18 = vector * temp17;
          var temp19 = temp18 + temp15 + point;
          temp11.Shape.E = temp19;
          temp12.Shape.S = point;
          var temp20 = temp10 * (-temp14);
          var temp21 = vector * temp17;
          var temp22 = temp21 + temp20 + point;
          temp12.Shape.E = temp22;
          temp13.Shape.S = point;
          // The centre line is twice the length of the two side lines.
          var temp23 = temp17 * 2.0;
          var temp24 = vector * temp23 + point;
          temp13.Shape.E = temp24;
          list.Add(temp11);
          list.Add(temp12);
          list.Add(temp13);
          break;
        }
        case EdgeMark.Type.Circle:
        {
          var temp25 = new Circle();
          temp25.PenColor   = penColor;
          temp25.PenWidth   = penWidth;
          temp25.PenPattern = penPattern;
          temp25.Shape.Center = point;
          temp25.Shape.Normal = normal;
          temp25.Shape.Vector = vector;
          // Only `Diameter` sizes a circle mark; `Width` and `Length` are not used. This mark is
          // outline only, and its flags keep their defaults.
          temp25.Shape.Radius = (double)size.Diameter * 0.5;
          list.Add(temp25);
          break;
        }
        case EdgeMark.Type.FillCircle:
        {
          var temp26 = new Circle();
          temp26.PenColor   = penColor;
          temp26.PenWidth   = penWidth;
          temp26.PenPattern = penPattern;
          temp26.Shape.Center                      = point;
          temp26.Shape.Normal                      = normal;
          temp26.Shape.Vector                      = vector;
          temp26.Shape.Radius                      = (double)size.Diameter * 0.5;
          // These four flags make the circle filled. `ShowPaint` sets bit 0 and `AlphaPaint` false
          // sets bit 4, so `Paint` then reads `PaintFlags.Paint`.
          temp26.NoneShowPart                      = true;
          temp26.ShowPaint                         = true;
          temp26.AlphaPaint                        = false;
          temp26.AlwaysPaint                       = true;
          list.Add(temp26);
          break;
        }
        // The ISO arrowhead is the closed triangle.
        case EdgeMark.Type.ArrowIso:
        case EdgeMark.Type.FillTriangle:
        {
          var temp27 = Math.Point.Cross(normal, vector);
          var temp28 = new Polyline();
          temp28.PenColor   = penColor;
          temp28.PenWidth   = penWidth;
          temp28.PenPattern = penPattern;
          // Closed triangle with the tip at `point` and the base `Length` behind it, using the
          // same corners as the open arrow. No fill flags are set.
          temp28.Closed     = true;
          temp28.Points.Add(point);
          var temp29 = (double)size.Width * 0.5;
          var temp30 = temp27 * temp29;
          var temp31 = vector * (-((double)size.Length));
          var temp32 = temp31 + temp30 + point;
          temp28.Points.Add(temp32);
          var temp33 = temp27 * (-temp29);
          var temp34 = vector * (-((double)size.Length));
          var temp35 = temp34 + temp33 + point;
          temp28.Points.Add(temp35);
          list.Add(temp28);
          break;
        }
        case EdgeMark.Type.DoubleTriangle:
        {
          // Two closed triangles in a row along the mark, each half of size.Length long: the
          // first has its tip at point, the second its tip at the first one's base.
          var side = Math.Point.Cross(normal, vector) * ((double)size.Width * 0.5);
          var back = vector * (-((double)size.Length) * 0.5);
          var tip = point;
          for (int i = 0; i < 2; i++)
          {
            var triangle = new Polyline();
            triangle.PenColor   = penColor;
            triangle.PenWidth   = penWidth;
            triangle.PenPattern = penPattern;
            triangle.Closed     = true;
            triangle.Points.Add(tip);
            triangle.Points.Add(back + side + tip);
            triangle.Points.Add(back + side * -1.0 + tip);
            list.Add(triangle);
            // Moves the next tip back by half the length. With `Length` 4, the first triangle
            // spans `point` to `point - 2*vector` and the second spans `point - 2*vector` to
            // `point - 4*vector`.
            tip = back + tip;
          }
          break;
        }
        case EdgeMark.Type.FillSquare:
        {
          var temp36 = Math.Point.Cross(normal, vector);
          var temp37 = new Polyline();
          temp37.PenColor   = penColor;
          temp37.PenWidth   = penWidth;
          temp37.PenPattern = penPattern;
          temp37.Closed     = true;
          // Uses the same three corners as the triangle marks, with the same fill flags as
          // `FillCircle`.
          temp37.NoneShowPart = true;
          temp37.ShowPaint    = true;
          temp37.AlphaPaint   = false;
          temp37.AlwaysPaint  = true;
          temp37.Points.Add(point);
          var temp38 = (double)size.Width * 0.5;
          var temp39 = temp36 * temp38;
          var temp40 = vector * (-((double)size.Length));
          var temp41 = temp40 + temp39 + point;
          temp37.Points.Add(temp41);
          var temp42 = temp36 * (-temp38);
          var temp43 = vector * (-((double)size.Length));
          var temp44 = temp43 + temp42 + point;
          temp37.Points.Add(temp44);
          list.Add(temp37);
          break;
        }
        case EdgeMark.Type.Cross45:
        {
          // A single diagonal from `point - (side + vector)*Width/2` to `point + (side +
          // vector)*Width/2`. With `Width` 2 it runs from `point - side - vector` to `point + side
          // + vector`. `Length` is not used.
          var temp45 = Math.Point.Cross(normal, vector);
          var temp46 = new Line();
          temp46.PenColor   = penColor;
          temp46.PenWidth   = penWidth;
          temp46.PenPattern = penPattern;
          var temp47 = (double)size.Width * 0.5;
          var temp48 = -temp47;
          var temp49 = temp45 * temp48;
          var temp50 = vector * temp48;
          var temp51 = temp50 + temp49 + point;
          temp46.Shape.S = temp51;
          var temp52 = temp45 * temp47;
          var temp53 = vector * temp47;
          var temp54 = temp53 + temp52 + point;
          temp46.Shape.E = temp54;
          list.Add(temp46);
          break;
        }
        case EdgeMark.Type.Cross:
        {
          // The opposite diagonal to `Cross45`: from `point + side*h - vector*h` to `point -
          // side*h + vector*h`, where h is `Width/2`.
          var temp55 = Math.Point.Cross(normal, vector);
          var temp56 = new Line();
          temp56.PenColor   = penColor;
          temp56.PenWidth   = penWidth;
          temp56.PenPattern = penPattern;
          var temp57 = (double)size.Width * 0.5;
          var temp58 = temp55 * temp57;
          var temp59 = -temp57;
          var temp60 = vector * temp59;
          var temp61 = temp60 + temp58 + point;
          temp56.Shape.S = temp61;
          var temp62 = temp55 * temp59;
          var temp63 = vector * temp57;
          var temp64 = temp63 + temp62 + point;
          temp56.Shape.E = temp64;
          list.Add(temp56);
          break;
        }
        case EdgeMark.Type.Mix:
        {
          // Both diagonals together. The first line matches `Cross45` and the second matches
          // `Cross`, giving an X centred on `point`.
          var temp65 = Math.Point.Cross(normal, vector);
          var temp66 = new Line();
          var temp67 = new Line();
          temp66.PenColor   = penColor;
          temp66.PenWidth   = penWidth;
          temp66.PenPattern = penPattern;
          temp67.PenColor   = penColor;
          temp67.PenWidth   = penWidth;
          temp67.PenPattern = penPattern;
          var temp68 = (double)size.Width * 0.5;
          var temp69 = -temp68;
          var temp70 = temp65 * temp69;
          var temp71 = vector * temp69;
          var temp72 = temp71 + temp70 + point;
          temp66.Shape.S = temp72;
          var temp73 = temp65 * temp68;
          var temp74 = vector * temp68;
          var temp75 = temp74 + temp73 + point;
          temp66.Shape.E = temp75;
          var temp76 = temp65 * temp68;
          var temp77 = vector * temp69;
          var temp78 = temp77 + temp76 + point;
          temp67.Shape.S = temp78;
          var temp79 = temp65 * temp69;
          var temp80 = vector * temp68;
          var temp81 = temp80 + temp79 + point;
          temp67.Shape.E = temp81;
          list.Add(temp66);
          list.Add(temp67);
          break;
        }
        case EdgeMark.Type.Cumul:
        {
          var temp82 = Math.Point.Cross(normal, vector);
          // The side direction is flipped for `Reverse`, and for `Auto` whenever
          // `Text.Calc.IsReverse` reports true for `vector`. Any other direction keeps
          // `Cross(normal, vector)` unchanged.
          if (direction == EdgeMark.Direction.Auto)
          {
            if (ValleLia.Drawing.Text.Calc.IsReverse(vector))
            {
              temp82.Reverse();
            }
          }
          else if (direction == EdgeMark.Direction.Reverse)
          {
            temp82.Reverse();
          }
          // A single tick from `point` back to one barb, on the side chosen above.
          var temp83 = new Line();
          temp83.PenColor    = penColor;
          temp83.PenWidth    = penWidth;
          temp83.PenPattern  = penPattern;
          temp83.Shape.S = point;
          var temp84 = temp82 * ((double)size.Width * 0.5);
          var temp85 = vector * (-((double)size.Length));
          var temp86 = temp85 + temp84 + point;
          temp83.Shape.E = temp86;
          list.Add(temp83);
          break;
        }
        case EdgeMark.Type.CumulMark:
        {
          var temp87 = Math.Point.Cross(normal, vector);
          if (direction == EdgeMark.Direction.Auto)
          {
            if (ValleLia.Drawing.Text.Calc.IsReverse(vector))
            {
              temp87.Reverse();
            }
          }
          else if (direction == EdgeMark.Direction.Reverse)
          {
            temp87.Reverse();
          }
          // Open path from the tip to one barb, then back onto the axis at `point -
          // Length*vector`, drawing one half of an arrowhead.
          var temp88 = new Polyline();
          temp88.PenColor   = penColor;
          temp88.PenWidth   = penWidth;
          temp88.PenPattern = penPattern;
          temp88.Points.Add(point);
          var temp89 = temp87 * ((double)size.Width * 0.5);
          var temp90 = vector * (-((double)size.Length));
          var temp91 = temp90 + temp89 + point;
          temp88.Points.Add(temp91);
          var temp92 = vector * (-((double)size.Length)) + point;
          temp88.Points.Add(temp92);
          list.Add(temp88);
          break;
        }
      }
      return list;
    }
    public ValleLia.Math.Mesh CreateInterferenceMesh()
    {
      // Uses the application-wide interference divide setting. The base `CreateMesh` returns null,
      // so the result is null unless a subclass overrides it.
      var temp1 = CreateMesh(Application.InterferenceSettings.DivideSetting);
      // Keeps this object reachable until after `CreateMesh` has returned.
      GC.KeepAlive(this);
      return temp1;
    }
    public static int GetDrawingHatchPenWidth(HatchStyle hatchStyle, short hatchWidth)
    {
      // Zero means "take the hatch style's width". A positive width is returned negated, and a
      // negative width passes through. Examples: 0 with style width 3 gives -3; 2 gives -2; -4
      // gives -4. This is the same negative form `SetSystemPenWidth` stores.
      if (hatchWidth == 0)
      {
        hatchWidth = hatchStyle.PenWidth;
      }
      if (hatchWidth > 0)
      {
        return -hatchWidth;
      }
      return hatchWidth;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsNearPrimitiveForOverlapEntity(Primitive prim)
    {
      // Fixed tolerances of 0.001 for position, angle and size. The base four-argument `IsNear`
      // returns false, so only an override of it can report a match.
      return IsNear(prim, 0.001, 0.001, 0.001);
    }
    public void SetPartsAlignmentInfo(Matrix mat, double scale, double scaleX, double scaleY, double scaleZ, [MarshalAs(UnmanagedType.U1)] bool reverseX, [MarshalAs(UnmanagedType.U1)] bool reverseY, [MarshalAs(UnmanagedType.U1)] bool reverseZ, Math.Point point)
    {
      // A zero uniform scale means "no uniform scaling" and is skipped.
      if (scale != 0.0)
      {
        Scale(scale);
      }
      // Per-axis scaling runs when any axis is non-zero, and a zero axis is treated as 1. Example:
      // `scaleX` 2 with the others 0 calls `Scale(2, 1, 1)`. The base three-axis `Scale` does
      // nothing.
      if (scaleX != 0.0 || scaleY != 0.0 || scaleZ != 0.0)
      {
        double scaleXX  = (((double)scaleX != 0.0) ? scaleX : 1.0);
        double scaleYY  = (((double)scaleY != 0.0) ? scaleY : 1.0);
        double scaleZZ  = (((double)scaleZ != 0.0) ? scaleZ : 1.0);
        Scale(scaleXX, scaleYY, scaleZZ);
      }
      // The order is scale, reverse, rotate by `mat`, then move. `point` is applied after all of
      // the others.
      Reverse(reverseX, reverseY, reverseZ);
      Rotate(mat);
      Move(point);
    }
    public virtual PrimitiveList Explode2D(Explode2DSettings explode2DSettings, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
    {
      // Works on a clone so this primitive is left unchanged. The clone takes the surface matrix,
      // scale and offset in that order, the same order `GetDrawRange` uses. The base two-argument
      // `Explode2D` returns null.
      var temp1 = Clone();
      var temp2 = drawingSurface.TransformMatrix;
      temp1.Rotate(temp2);
      temp1.Scale(drawingSurface.TransformScale);
      var temp3 = drawingSurface.TransformOffset;
      temp1.Move(temp3);
      var temp4 = temp1.Explode2D(explode2DSettings, envelopeData);
      GC.KeepAlive(this);
      return temp4;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool CheckCuttingForExplode2D(Explode2DSettings explode2DSettings, ValleLia.Math.Rectangle range)
    {
      // Returns false only when two checks both give `ChkCode2`: the bounding box's plane 1
      // containing `range`, and `range` containing the box. Every other outcome returns true.
      var temp1 = GetBoundingBox();
      var temp2 = temp1.get_Plane(1);
      if (temp2.Contains3D(range) == ValleLia.Math.Rectangle.ContainsRes.ChkCode2)
      {
        if (range.Contains3D(temp1) == ValleLia.Math.Rectangle.ContainsRes.ChkCode2)
        {
          return false;
        }
        return true;
      }
      return true;
    }
    public virtual PrimitiveList CuttingForExplode2D(Explode2DSettings explode2DSettings, PointArray cuttingPoints)
    {
      // The base has no cutting and returns null, so callers have to handle a null list.
      return null;
    }
    /// <summary>
    /// No-op in the base class. `SetPartsAlignmentInfo` gets per-axis scaling only from overrides
    /// of this method.
    /// </summary>
    public virtual void Scale(double scaleX, double scaleY, double scaleZ)
    {
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsIfcSweptShape()
    {
      return false;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsIfcSurfaceModelShape()
    {
      return false;
    }
    public virtual PointArray GetCrossPointXY(Math.Point s, Math.Point e)
    {
      // Returns an empty array, not null, when a primitive has no crossings to report.
      return new PointArray();
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsNear(Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize)
    {
      return false;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsNear(Primitive primitive, double epsilon)
    {
      return false;
    }
    /// <summary>
    /// For a two-axis request, the result is the OR of the two single-axis results. For a single
    /// axis, each base axis in turn takes the primitive vector with the largest absolute valvavan
    /// product that is not yet taken. A taken vector scores -1, so no vector is picked twice. Ties
    /// prefer X, then Y, then Z.
    /// </summary>
    protected ParameterAxis GetNearAxis(ParameterAxis axis, Math.Point[] vectorBaseAxis, Math.Point[] vectorPrimitive)
    {
      // `XYZ` needs no matching and is returned as is. Any value other than the listed single and
      // paired axes skips every branch and ends as `None`.
      if (axis == ParameterAxis.XYZ)
      {
        return ParameterAxis.XYZ;
      }
      if (axis == ParameterAxis.XY)
      {
        // Each single-axis call runs the full three-axis matching, so its answer takes earlier
        // axes' picks into account. The `ParameterAxis` bit groups do not overlap, so OR merges
        // the two results. Example: Y mapping to Z and X mapping to X gives `XZ`.
        return GetNearAxis(ParameterAxis.Y, vectorBaseAxis, vectorPrimitive) | GetNearAxis(ParameterAxis.X, vectorBaseAxis, vectorPrimitive);
      }
      if (axis == ParameterAxis.XZ)
      {
        return GetNearAxis(ParameterAxis.Z, vectorBaseAxis, vectorPrimitive) | GetNearAxis(ParameterAxis.X, vectorBaseAxis, vectorPrimitive);
      }
      if (axis == ParameterAxis.YZ)
      {
        return GetNearAxis(ParameterAxis.Z, vectorBaseAxis, vectorPrimitive) | GetNearAxis(ParameterAxis.Y, vectorBaseAxis, vectorPrimitive);
      }
      bool usedX = false;
      bool usedY = false;
      bool usedZ = false;
      ParameterAxis[] nearAxes = new ParameterAxis[3];
      nearAxes[0] = ParameterAxis.None;
      nearAxes[1] = ParameterAxis.None;
      nearAxes[2] = ParameterAxis.None;
      // Base axes are matched in the fixed order X, Y, Z. Both arrays must hold at least three
      // vectors.
      for (int i = 0; i < 3; i++)
      {
        Math.Point baseAxis = vectorBaseAxis[i];
        double valvavanX = usedX ? -1.0 : System.Math.Abs(Math.Point.Valvavan(baseAxis, vectorPrimitive[0]));
        double valvavanY = usedY ? -1.0 : System.Math.Abs(Math.Point.Valvavan(baseAxis, vectorPrimitive[1]));
        double valvavanZ = usedZ ? -1.0 : System.Math.Abs(Math.Point.Valvavan(baseAxis, vectorPrimitive[2]));
        if (valvavanX >= valvavanY && valvavanX >= valvavanZ)
        {
          usedX = true;
          nearAxes[i] = ParameterAxis.X;
        }
        else if (valvavanY >= valvavanX && valvavanY >= valvavanZ)
        {
          usedY = true;
          nearAxes[i] = ParameterAxis.Y;
        }
        else if (valvavanZ >= valvavanX && valvavanZ >= valvavanY)
        {
          usedZ = true;
          nearAxes[i] = ParameterAxis.Z;
        }
      }
      // Only the entry for the requested base axis is returned, although all three were computed.
      if (axis == ParameterAxis.X)
      {
        return nearAxes[0];
      }
      if (axis == ParameterAxis.Y)
      {
        return nearAxes[1];
      }
      if (axis == ParameterAxis.Z)
      {
        return nearAxes[2];
      }
      return ParameterAxis.None;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    protected bool IsIfcShortageLength(double length)
    {
      // Strictly less than 0.1, so a length of exactly 0.1 does not count as short.
      return length < 0.1;
    }
    public string ClassName
    {
      get
      {
        // The simple name of the runtime type, such as `Circle`. This is the form `CreateInstance`
        // expects.
        var temp1 = GetType();
        var temp2 = temp1.Name;
        GC.KeepAlive(this);
        return temp2;
      }
    }
    public bool NotSearch
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // Bit 7 of `flags`.
        uint temp1 = flags;
        uint temp2 = (temp1 >> 7) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags |= 0x80;
        }
        else
        {
          flags &= 0xFF7F;
        }
      }
    }
    public ushort HL_Flags
    {
      get
      {
        // Exposes bits 8 to 14 as one word. The setter keeps bits 0 to 7 and bit 15, so
        // `HL_RouteCenterLine` is neither read nor written here. Example: flags `0x8081` with
        // value `0xFFFF` becomes `0xFF81`.
        return (ushort)(flags & 0x7F00);
      }
      set
      {
        flags = (ushort)((flags & 0x80FF) | (value & 0x7F00));
      }
    }
    public bool NoneDrawPoint
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // Bit 6 of `flags2`.
        uint temp1 = flags2;
        uint temp2 = (temp1 >> 6) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags2 |= 0x40;
        }
        else
        {
          flags2 &= 0xFFBF;
        }
      }
    }
    /// <summary>
    /// This and the following `HL_` properties each own one bit of `flags`, from bit 8 up to bit
    /// 15. Each setter clears its bit with the 16-bit complement of that bit's mask.
    /// </summary>
    public bool HL_NoneHiddenLine
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        uint temp1 = flags;
        uint temp2 = (temp1 >> 8) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags |= 1 << 8;
        }
        else
        {
          flags &= 0xFEFF;
        }
      }
    }
    public bool HL_NoneHideMesh
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        uint temp1 = flags;
        uint temp2 = (temp1 >> 9) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags |= 1 << 9;
        }
        else
        {
          flags &= 0xFDFF;
        }
      }
    }
    public bool HL_NoneGapHideMesh
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        uint temp1 = flags;
        uint temp2 = (temp1 >> 10) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags |= 1 << 10;
        }
        else
        {
          flags &= 0xFBFF;
        }
      }
    }
    public bool HL_NoneCrossLineMesh
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        uint temp1 = flags;
        uint temp2 = (temp1 >> 11) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags |= 1 << 11;
        }
        else
        {
          flags &= 0xF7FF;
        }
      }
    }
    public bool HL_NoneHideMeshInEntity
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        uint temp1 = flags;
        uint temp2 = (temp1 >> 12) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags |= 1 << 12;
        }
        else
        {
          flags &= 0xEFFF;
        }
      }
    }
    public bool HL_NoneCrossLineMeshInEntity
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        uint temp1 = flags;
        uint temp2 = (temp1 >> 13) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags |= 1 << 13;
        }
        else
        {
          flags &= 0xDFFF;
        }
      }
    }
    public bool HL_NotHiddenInEntity
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        uint temp1 = flags;
        uint temp2 = (temp1 >> 14) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags |= 1 << 14;
        }
        else
        {
          flags &= 0xBFFF;
        }
      }
    }
    public bool HL_RouteCenterLine
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        uint temp1 = flags;
        uint temp2 = (temp1 >> 15) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags |= 1 << 15;
        }
        else
        {
          flags &= 0x7FFF;
        }
      }
    }
    public ShadingSettings.AlphaTypes ShadingAlphaType
    {
      get
      {
        var valAlpha = ShadingSettings.AlphaTypes.None;
        // The low four bits of `flags2` hold a code: 1 Transparent, 2 SemiTransparent, 3
        // OptimizeTransparent, 4 DarkTransparent. Code 0 and any code from 5 to 15 read back as
        // None.
        switch (flags2 & 0x0000000f)
        {
          case 1:
            valAlpha = ShadingSettings.AlphaTypes.Transparent;
            break;
          case 2:
            valAlpha = ShadingSettings.AlphaTypes.SemiTransparent;
            break;
          case 3:
            valAlpha = ShadingSettings.AlphaTypes.OptimizeTransparent;
            break;
          case 4:
            valAlpha = ShadingSettings.AlphaTypes.DarkTransparent;
            break;
        }
        return valAlpha;
      }
      set
      {
        // Only the low four bits are replaced, leaving the mesh, drawing and background bits
        // untouched. Any enum value without its own case stores 0, which reads back as None.
        switch (value)
        {
          case ShadingSettings.AlphaTypes.Transparent:
            flags2 = (ushort)((flags2 & 0xfff0) | 0x01);
            break;
          case ShadingSettings.AlphaTypes.SemiTransparent:
            flags2 = (ushort)((flags2 & 0xfff0) | 0x02);
            break;
          case ShadingSettings.AlphaTypes.DarkTransparent:
            flags2 = (ushort)((flags2 & 0xfff0) | 0x04);
            break;
          case ShadingSettings.AlphaTypes.OptimizeTransparent:
            flags2 = (ushort)((flags2 & 0xfff0) | 0x03);
            break;
          default:
            flags2 = (ushort)((flags2 & 0xfff0) | 0x00);
            break;
        }
      }
    }
    public bool InsulationMesh
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // Bit 4 of `flags2`.
        uint temp1 = flags2;
        uint temp2 = (temp1 >> 4) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags2 |= 1 << 4;
        }
        else
        {
          flags2 &= 0xFFEF;
        }
      }
    }
    public bool DrillMesh
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // Bit 5 of `flags2`.
        uint temp1 = flags2;
        uint temp2 = (temp1 >> 5) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags2 |= 0x0020;
        }
        else
        {
          flags2 &= 0xFFDF;
        }
      }
    }
    public bool ShowPaint
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // Bit 0 of `flags`. It is shared with `Paint`, which treats a cleared bit 0 as None.
        uint temp1 = flags;
        uint temp2 = temp1 & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags |= 1;
        }
        else
        {
          flags &= 0xFFFE;
        }
      }
    }
    public bool AlwaysPaint
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // Bit 6 of `flags`.
        uint temp1 = flags;
        uint temp2 = (temp1 >> 6) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags |= 0x40;
        }
        else
        {
          flags &= 0xFFBF;
        }
      }
    }
    public bool AlphaPaint
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // Bit 4 of `flags`, inverted: true when the bit is clear. The XOR with -1 complements the
        // value, so a fresh primitive with bit 4 at zero reports true.
        uint temp1 = (uint)(flags ^ -1);
        uint temp2 = (temp1 >> 4) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags &= 0xFFEF;
        }
        else
        {
          flags |= 0x0010;
        }
      }
    }
    public PaintFlags Paint
    {
      get
      {
        // Combines bit 0 and bit 4. If bit 0 is clear the result is None whatever bit 4 holds;
        // otherwise bit 4 set means Paint and bit 4 clear means Edge. These are the same bits as
        // `ShowPaint` and `AlphaPaint`.
        uint temp1 = flags & 65535u;
        if ((temp1 & 1u) != 0)
        {
          PaintFlags result = ((((uint)(flags & 16) == 0) ? PaintFlags.Edge : PaintFlags.Paint));
          return result;
        }
        return PaintFlags.None;
      }
      set
      {
        // Paint sets bits 0 and 4 together. Edge clears both, then sets bit 0 again. Any other
        // value clears both bits, which reads back as None.
        if (value == PaintFlags.Paint)
        {
          flags |= 0x11;
          return;
        }
        if (value == PaintFlags.Edge)
        {
          flags &= 0xFFEE;
          flags |= 1;
          return;
        }
        flags &= 0xFFEE;
      }
    }
    public bool NoneShowPart
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // Bit 1 of `flags`.
        uint temp1 = flags;
        uint temp2 = (temp1 >> 1) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags |= 2;
        }
        else
        {
          flags &= 0xfffd;
        }
      }
    }
    public bool NoneHidePart
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // Bit 2 of `flags`.
        uint temp1 = flags;
        uint temp2 = (temp1 >> 2) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags |= 0x0004;
        }
        else
        {
          flags &= 0xfffb;
        }
      }
    }
    protected bool NoneShowPartExceptHatch
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // Bit 8 of `flags2`, not of `flags`, where bit 8 belongs to `HL_NoneHiddenLine`.
        uint temp1 = flags2;
        uint temp2 = (temp1 >> 8) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags2 |= 0x0100;
        }
        else
        {
          flags2 &= 0xfeff;
        }
      }
    }
    public bool HideShowPart
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // Bit 3 of `flags`.
        uint temp1 = flags;
        uint temp2 = (temp1 >> 3) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags |= 8;
        }
        else
        {
          flags &= 0xfff7;
        }
      }
    }
    public bool EraseBackground
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // Bit 7 of `flags2`.
        uint temp1 = flags2;
        uint temp2 = (temp1 >> 7) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags2 |= 0x80;
        }
        else
        {
          flags2 &= 0xFF7F;
        }
      }
    }
    public bool NoneCreateAlignmentPoint
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // Bit 5 of `flags`.
        uint temp1 = flags;
        uint temp2 = (temp1 >> 5) & 1u;
        return (byte)temp2 != 0;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if (value)
        {
          flags |= 32;
        }
        else
        {
          flags &= 0xFFDF;
        }
      }
    }
    public virtual void SetPenColor(System.Drawing.Color color)
    {
      // Converts the colour to the application's pen colour index, then hands it to the abstract
      // `short` overload.
      var temp1 = Application.CustomColors.GetPenColor(color);
      SetPenColor(temp1);
    }
    public virtual void SetPrintDesing(PrintDesignEx pd, [MarshalAs(UnmanagedType.U1)] bool usedSingle)
    {
      // Colour 0 takes the design's colour. Colour 999 is left unchanged. Any other colour is
      // replaced by the override colour. In each case only a positive design value is applied.
      var temp1 = GetPenColor();
      if (temp1 == 0)
      {
        var temp2 = ((PrintDesign)pd).PenColor;
        if (temp2 > 0)
        {
          SetPenColor((short)temp2);
        }
      }
      else if (temp1 != 999)
      {
        var temp3 = pd.OverridePenColor;
        if (temp3 > 0)
        {
          SetPenColor((short)temp3);
        }
      }
      short temp4 = GetPenWidth();
      bool temp5 = false;
      // A negative width is the system-width form written by `SetSystemPenWidth`. Its magnitude is
      // used below, and `temp5` records that it was negative.
      if (temp4 < 0)
      {
        temp4 = (short)-temp4;
        temp5 = true;
      }
      // `usedSingle` switches every lookup to the `Single` fields; otherwise both branches apply
      // the same rules.
      if (usedSingle)
      {
        short temp6 = 0;
        // Only an unset width (0) takes the design width. A set width, or a design width of 0,
        // falls through to the override width.
        if (temp4 == 0)
        {
          temp6 = ((PrintDesign)pd).SinglePenWidth;
        }
        if (temp6 > 0)
        {
          SetPenWidth((short)temp6);
        }
        else
        {
          temp6 = pd.OverrideSinglePenWidth;
          if (temp6 > 0)
          {
            // An ordinary width is replaced by the override outright. A system width keeps the
            // smaller of its magnitude and the override, stored positive. Example: -5 with
            // override 3 gives 3; -2 with override 3 gives 2.
            if (!temp5)
            {
              SetPenWidth(temp6);
            }
            else if (temp4 > temp6)
            {
              SetPenWidth(temp6);
            }
            else
            {
              SetPenWidth(temp4);
            }
          }
        }
        temp6 = 0;
        // Patterns follow the width rule: an unset pattern takes the design pattern if positive,
        // and otherwise the positive override pattern applies.
        if (GetPenPattern() == 0)
        {
          temp6 = ((PrintDesign)pd).SinglePenPattern;
        }
        if (temp6 > 0)
        {
          SetPenPattern((short)temp6);
        }
        else
        {
          temp6 = pd.OverrideSinglePenPattern;
          if (temp6 > 0)
          {
            SetPenPattern((short)temp6);
          }
        }
      }
      else
      {
        // Same rules as the single branch, reading `PenWidth`, `OverridePenWidth`, `PenPattern`
        // and `OverridePenPattern` instead.
        short temp7 = 0;
        if (temp4 == 0)
        {
          temp7 = ((PrintDesign)pd).PenWidth;
        }
        if (temp7 > 0)
        {
          SetPenWidth((short)temp7);
        }
        else
        {
          temp7 = pd.OverridePenWidth;
          if (temp7 > 0)
          {
            if (!temp5)
            {
              SetPenWidth(temp7);
            }
            else if (temp4 > temp7)
            {
              SetPenWidth(temp7);
            }
            else
            {
              SetPenWidth(temp4);
            }
          }
        }
        temp7 = 0;
        if (GetPenPattern() == 0)
        {
          temp7 = ((PrintDesign)pd).PenPattern;
        }
        if (temp7 > 0)
        {
          SetPenPattern((short)temp7);
        }
        else
        {
          temp7 = pd.OverridePenPattern;
          if (temp7 > 0)
          {
            SetPenPattern((short)temp7);
          }
        }
      }
    }
    public void SetSystemPenWidth(short penWidth)
    {
      // Stores the width in negative form: 3 becomes -3, while -3 and 0 stay as they are.
      int temp1 = 0;
      if (penWidth > 0)
      {
        temp1 = -penWidth;
      }
      else
      {
        temp1 = penWidth;
      }
      SetPenWidth((short)temp1);
    }
    public void SetCGColor(System.Drawing.Color color)
    {
      // `ToArgb` packs the colour as `0xAARRGGBB`, which is passed on as an unsigned value.
      var temp1 = (uint)color.ToArgb();
      SetCGColor(temp1);
    }
    public abstract bool Is2D
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get;
    }
    /// <summary>
    /// `Explode2D`, `Explode3D` and the plane overload of `GetBoundingBox` rotate, scale or move
    /// the clone in place. An override that shared geometry with the original would let those
    /// methods change the original too.
    /// </summary>
    public abstract Primitive Clone();
    public abstract void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface);
    public abstract void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface);
    public abstract void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings);
    public abstract void Move(Math.Point vector);
    public abstract void Rotate(Matrix mat);
    public abstract void Scale(double scale);
    public abstract void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z);
    public abstract Box GetBoundingBox();
    public abstract void GetParameter(string targetName, SettingsProvider parameter);
    public abstract void SetParameter(string targetName, SettingsProvider parameter);
    public abstract void GetParametricPointParameter(string targetName, SettingsProvider parameter);
    public abstract void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter);
    public abstract short GetPenColor();
    public abstract short GetPenWidth();
    public abstract short GetPenPattern();
    public abstract short GetHatchStyle();
    public abstract float GetHatchPitch();
    public abstract short GetHatchWidth();
    public abstract uint GetCGColor();
    public abstract void SetPenColor(short penColor);
    public abstract void SetPenWidth(short penWidth);
    public abstract void SetPenPattern(short penPattern);
    public abstract void SetHatchStyle(short hatchStyle);
    public abstract void SetHatchPitch(float hatchPitch);
    public abstract void SetHatchWidth(short hatchWidth);
    public abstract void SetCGColor(uint cgColor);
    public abstract Math.Point GetBasePoint();
    public virtual void Copy(Primitive sourcePrimitive)
    {
      // Copies only the two flag words. Geometry, pens and hatch belong to the subclass overrides.
      flags  = sourcePrimitive.flags;
      flags2 = sourcePrimitive.flags2;
    }
    public virtual void Read(DictionaryReader reader, string key)
    {
      // The two words are stored under `key + "Flags"` and `key + "Flags2"`. These names must stay
      // identical to the ones `Write` uses.
      reader.ReadUInt16(key + "Flags", ref flags);
      reader.ReadUInt16(key + "Flags2", ref flags2);
    }
    public virtual void Write(DictionaryWriter writer, string key)
    {
      var temp1 = flags;
      writer.WriteUInt16(key + "Flags", temp1);
      var temp2 = flags2;
      writer.WriteUInt16(key + "Flags2", temp2);
    }
    public virtual void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
    {
      // The base class ignores `envelopeData` and draws as the two-argument overload does.
      AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
    }
    public virtual void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
    {
      AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
    }
    public virtual ValleLia.Math.Mesh CreateMesh(DivideSetting divideSetting)
    {
      // The base has no mesh. `Explode3D` then falls back to a clone, and `CreateInterferenceMesh`
      // returns null.
      return null;
    }
    public virtual PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
    {
      return null;
    }
    public virtual PrimitiveList Explode3D(Explode3DSettings explode3DSettings)
    {
      // The list holds exactly one item: a mesh carrying this primitive's pen, hatch and CG colour
      // values, or a clone of itself when `CreateMesh` yields null.
      PrimitiveList lst = new PrimitiveList();
      var temp1 = CreateMesh(explode3DSettings.DivideSetting);
      if (temp1 != null)
      {
        Mesh mesh = new Mesh();
        mesh.Shape       = temp1;
        mesh.PenColor    = GetPenColor();
        mesh.PenWidth    = GetPenWidth();
        mesh.PenPattern  = GetPenPattern();
        mesh.HatchStyle  = GetHatchStyle();
        mesh.HatchPitch  = GetHatchPitch();
        mesh.HatchWidth  = GetHatchWidth();
        mesh.CGColor     = GetCGColor();
        lst.Add(mesh);
      }
      else
      {
        lst.Add(Clone());
      }
      return lst;
    }
    public virtual PrimitiveList DeleteRange(PointArray rangePoints, [MarshalAs(UnmanagedType.U1)] bool inside)
    {
      // The base class deletes nothing and returns null.
      return null;
    }
    public virtual void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
    {
    }
    public virtual void CheckEnvelopeData(IDrawingSurface drawingSurface, EnvelopeData envelopeData)
    {
    }
    public virtual Box GetBoundingBox(Math.Point normal, Math.Point vector)
    {
      // The clone is rotated into the plane's coordinates, boxed there, and the box is rotated
      // back with `FromPlane`. The result is a box aligned to the plane rather than to the world
      // axes.
      var temp1 = Clone();
      var temp2 = Matrix.ToPlane(normal, vector);
      temp1.Rotate(temp2);
      var temp3 = temp1.GetBoundingBox();
      var temp4 = Matrix.FromPlane(normal, vector);
      temp3.Rotate(temp4);
      return temp3;
    }
    public virtual System.Drawing.RectangleF GetDrawRange(IDrawingSurface drawingSurface)
    {
      // Applies the surface matrix, scale and offset in the same order as `Explode2D`. A null
      // surface leaves the box untransformed before it is reduced to its XY range.
      var temp1 = GetBoundingBox();
      if (drawingSurface != null)
      {
        var temp2 = drawingSurface.TransformMatrix;
        temp1.op_MultiplicationAssignment(temp2);
        temp1.op_MultiplicationAssignment(drawingSurface.TransformScale);
        var temp3 = drawingSurface.TransformOffset;
        temp1.op_AdditionAssignment(temp3);
      }
      var temp4 = temp1.GetRangeOnXY();
      GC.KeepAlive(this);
      return temp4;
    }
    public enum ParameterAxis
    {
      /// <summary>
      /// Each axis sits in its own 4-bit group (1, 16, 256), so combined values are plain ORs.
      /// `GetNearAxis` relies on this when it merges per-axis results.
      /// </summary>
      None = 0,
      X    = 1,
      Y    = 1 << 4,
      Z    = 1 << 8,
      XY = X | Y,
      YZ = Y | Z,
      XZ = Z | X,
      XYZ = X | Y | Z
    }
  }
}
