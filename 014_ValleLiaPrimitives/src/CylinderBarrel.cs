/*
 * Models a solid of revolution whose two end circles share one radius and sit Depth apart along
 * the lower circle's normal, while RadiusOfPass sets the radius at mid-height. Equal radii give a
 * straight cylinder; unequal ones give a side formed by a circular arc revolved about the axis,
 * either bulging or pinched. The drawing, hidden-line and 2D-explode paths build their outline
 * through AddDrawItemTo. That method draws the outline analytically for two view directions and
 * otherwise extracts it from a side mesh, which it hands back by ref so the hatch and paint steps
 * can reuse it. CreateMesh adds end caps and an optional gap inflation for hidden-line meshes, and
 * shading builds its own triangles with normals. Persistence, parameter, copy and transform
 * methods act on the stored fields, from which the upper and pass circles are derived on every
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
  /// <summary>
  /// 円柱胴素
  /// </summary>
  [Serializable]
  public class CylinderBarrel : Primitive
  {
    /// <summary>
    /// ペンの色番号
    /// </summary>
    public short PenColor;
    /// <summary>
    /// ペンの太さ
    /// </summary>
    public short PenWidth;
    /// <summary>
    /// ペンのパターン
    /// </summary>
    public short PenPattern;
    /// <summary>
    /// ハッチスタイル
    /// </summary>
    public short HatchStyle;
    /// <summary>
    /// ハッチのピッチ
    /// </summary>
    public float HatchPitch;
    /// <summary>
    /// ハッチの太さ
    /// </summary>
    public short HatchWidth;
    /// <summary>
    /// 彩色
    /// </summary>
    public uint CGColor;
    /// <summary>
    /// 下端円非表示
    /// </summary>
    public bool HideShapeOfLower;
    /// <summary>
    /// 上端円非表示
    /// </summary>
    public bool HideShapeOfUpper;

    /// <summary>
    /// 下端の円
    /// </summary>
    public Math.Circle ShapeOfLower;
    /// <summary>
    /// 開口の半径
    /// </summary>
    public double RadiusOfPass;
    /// <summary>
    /// 厚さ
    /// </summary>
    public double Depth;

    /// <summary>
    /// 開口の円
    /// </summary>
    public Math.Circle ShapeOfPass
    {
      // Yields the mid-height circle: it has the lower circle's orientation, its center is moved
      // half of Depth along Normal, and its radius is RadiusOfPass. Example: lower center (0,0,0),
      // Normal (0,0,1), Depth 10 and RadiusOfPass 6 give center (0,0,5) and radius 6.
      get
      {
        Math.Circle circle = ShapeOfLower;
        circle.Center += circle.Normal * Depth * 0.5;
        circle.Radius = RadiusOfPass;
        return circle;
      }
    }
    /// <summary>
    /// 上端の円
    /// </summary>
    public Math.Circle ShapeOfUpper
    {
      // The upper end keeps the lower circle's radius and orientation, and only its center moves
      // by the full Depth along Normal. Both ends therefore have equal radii, and the barrel shape
      // comes solely from RadiusOfPass.
      get
      {
        Math.Circle circle = ShapeOfLower;
        circle.Center += circle.Normal * Depth;
        return circle;
      }
    }

    /// <summary>
    /// Reports a 3D primitive in every case.
    /// </summary>
    public override bool Is2D
    {
      get { return false; }
    }

    /// <summary>
    /// 平面描画アイテムセットを作成
    /// </summary>
    /// <param name="showItem"></param>
    /// <param name="hideItem"></param>
    /// <param name="shapeOfLower"></param>
    /// <param name="radiusOfPass"></param>
    /// <param name="depth"></param>
    /// <param name="simple"></param>
    /// <param name="sideFaceMesh"></param>
    private bool AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem,
      Math.Circle shapeOfLower, double radiusOfPass, double depth, bool simple, ref Math.Mesh sideFaceMesh)
    {
      // Chooses how to outline the shape and returns true only when the mesh route ran. Direction
      // 1 is the case where Normal.Z is near zero, and 0 is the case where Normal.IsNearXY()
      // holds. The value −1 means neither applies, and the outline is then taken from a side mesh.
      int direction = -1;

      bool usedMesh;

      if (Calc.IsNearZero(shapeOfLower.Normal.Z))
      {
        direction = 1;
        usedMesh = false;
      }
      else
      {
        if (shapeOfLower.Normal.IsNearXY())
          direction = 0;
        // Only the unmatched case builds or reuses sideFaceMesh; the analytic cases leave it as it
        // was. Callers that need the mesh afterwards must still create it when it is null.
        if (direction < 0)
        {
          usedMesh = true;
          AddDrawItemToByMesh(showItem, hideItem, shapeOfLower, radiusOfPass, depth, ref sideFaceMesh);
        }
        else
          usedMesh = false;
      }

      // Both analytic cases share AddDrawItemToByCalc, which branches on direction again.
      if (direction >= 0)
      {
        AddDrawItemToByCalc(showItem, hideItem, shapeOfLower, radiusOfPass, depth, direction, simple);
      }

      // AddHiddenItemsToHiddenEntity tests this result to decide whether to set HiddenLineInItem.
      return usedMesh;
    }

    /// <summary>
    /// 平面描画アイテムセットを作成
    /// </summary>
    /// <param name="showItem"></param>
    /// <param name="hideItem"></param>
    private void AddDrawItemToByCalc(IAddDrawItem showItem, IAddDrawItem hideItem,
      Math.Circle shapeOfLower, double radiusOfPass, double depth, int direction, bool simple)
    {
      // Draws the outline straight from the geometry for the two analytic directions. With
      // direction 1 the end circles are seen edge-on.
      if (direction == 1)
      {
        // Vector is replaced by Normal.Vertical(), so p1 and p2 are the two ends of the lower
        // diameter along that vector. p1v and p2v are the matching ends on the upper circle,
        // reached by adding Normal times depth.
        Math.Point vector = shapeOfLower.Normal.Vertical();
        shapeOfLower.Vector = vector;
        Math.Point r1 = shapeOfLower.Vector * shapeOfLower.Radius;
        Math.Point vzv = shapeOfLower.Normal * depth;

        Math.Point p1 = shapeOfLower.Center + r1;
        Math.Point p2 = shapeOfLower.Center - r1;
        Math.Point p1v = p1 + vzv;
        Math.Point p2v = p2 + vzv;

        // With simple set, each end circle collapses to its diameter line; otherwise a half arc
        // starting at 180° and sweeping 180° is drawn. Each end goes to showItem, or to hideItem
        // when its Hide flag is set, and a null target simply skips that end.
        if (simple)
        {
          if (!HideShapeOfLower)
          {
            if (showItem != null)
              showItem.AddLine(p1, p2);
          }
          else
          {
            if (hideItem != null)
              hideItem.AddLine(p1, p2);
          }
          if (!HideShapeOfUpper)
          {
            if (showItem != null)
              showItem.AddLine(p1v, p2v);
          }
          else
          {
            if (hideItem != null)
              hideItem.AddLine(p1v, p2v);
          }
        }
        else
        {
          Math.Arc arc = new Math.Arc();
          {
            arc.Center = shapeOfLower.Center;
            arc.Normal = shapeOfLower.Normal;
            arc.Vector = shapeOfLower.Vector;
            arc.Radius = shapeOfLower.Radius;
            arc.StartAngle = 180.0;
            arc.SweepAngle = 180.0;
          }

          if (!HideShapeOfLower)
          {
            if (showItem != null)
              showItem.AddArc(arc);
          }
          else
          {
            if (hideItem != null)
              hideItem.AddArc(arc);
          }
          // The same arc object is shifted by vzv and added again for the upper end, so the lower
          // arc must be added before this shift.
          arc.Center += vzv;
          if (!HideShapeOfUpper)
          {
            if (showItem != null)
              showItem.AddArc(arc);
          }
          else
          {
            if (hideItem != null)
              hideItem.AddArc(arc);
          }
        }

        // The side profile goes only to showItem; the Hide flags of the ends do not affect the
        // side lines or arcs.
        if (showItem != null)
        {
          // Equal radii mean a straight cylinder, so each side is one straight line from a lower
          // diameter end to the matching upper end.
          if (Calc.IsNearValue(radiusOfPass, shapeOfLower.Radius))
          {
            showItem.AddLine(p1, p1v);
            showItem.AddLine(p2, p2v);
          }
          else
          {
            // Otherwise each side is a circular arc through a diameter end, the pass point at
            // mid-height and the upper end. hv is half the height and a is the depth of the bulge
            // or pinch. The result r2 works out to (hv² + a²) / (2a), the radius through those
            // three points. Example: depth 10, radius 5 and RadiusOfPass 6 give hv 5, a 1, b
            // 67.38° and r2 = 5 / cos 67.38° = 13.
            double hv = depth * 0.5;
            double a = System.Math.Abs(radiusOfPass - shapeOfLower.Radius);
            double b = System.Math.PI / 2.0 - (System.Math.PI - (System.Math.Atan2(hv, a) * 2.0));
            double r2 = hv / System.Math.Cos(b);
            Math.Point r2hu = shapeOfLower.Vector * (r2 - a);
            Math.Point du = shapeOfLower.Normal * hv;
            // The arc lies in the XY plane with Vector set to the axis direction. It starts at b
            // and sweeps 180 − 2b, so its span is centered on 90°. In the example it starts at
            // 67.38° and sweeps 45.24°.
            Math.Arc arc = new Math.Arc();
            {
              arc.Normal = Math.Point.ZVector;
              arc.Vector = shapeOfLower.Normal;
              arc.Radius = r2;
              double start = Angle.ToDegree(b);
              arc.StartAngle = start;
              arc.SweepAngle = 180.0 - (start * 2);
            }
            // Each arc center sits at mid-height, r2 − a from one diameter end along Vector, so
            // the arc's extreme point lands RadiusOfPass from the axis. Bulge example: p2 is at
            // −5, the center is at −5 + 12 = 7, and 7 − 13 = −6. The second arc uses the other
            // end, subtracts r2hu and turns its start by 180°.
            if (radiusOfPass > shapeOfLower.Radius)
            {
              Math.Point c = p2 + du + r2hu;
              arc.Center = c;
              showItem.AddArc(arc);
              Math.Point cv = p1 + du - r2hu;
              arc.Center = cv;
              arc.StartAngle += 180.0;
              showItem.AddArc(arc);
            }
            else
            {
              // Pinch example: with RadiusOfPass 4, a is still 1 and r2 13. p1 is at +5, the
              // center at 5 + 12 = 17, and the arc's nearest point to the axis is 17 − 13 = 4.
              Math.Point c = p1 + du + r2hu;
              arc.Center = c;
              showItem.AddArc(arc);
              Math.Point cv = p2 + du - r2hu;
              arc.Center = cv;
              arc.StartAngle += 180.0;
              showItem.AddArc(arc);
            }
          }
        }
      }
      else
      {
        // With direction 0 only one end circle is drawn: the lower one when Normal.Z is negative,
        // the upper one otherwise. Each is routed by its own Hide flag.
        if (shapeOfLower.Normal.Z < 0.0)
        {
          if (!HideShapeOfLower)
          {
            if (showItem != null)
              showItem.AddCircle(shapeOfLower);
          }
          else
          {
            if (hideItem != null)
              hideItem.AddCircle(shapeOfLower);
          }
        }
        else
        {
          Math.Circle shapeOfUpper = shapeOfLower;
          Math.Point zv = shapeOfLower.Normal * depth;

          shapeOfUpper.Center += zv;

          if (!HideShapeOfUpper)
          {
            if (showItem != null)
              showItem.AddCircle(shapeOfUpper);
          }
          else
          {
            if (hideItem != null)
              hideItem.AddCircle(shapeOfUpper);
          }
        }
        // A bulging side reaches beyond the end circles, so the mid-height circle of RadiusOfPass
        // is added as the outer outline. A pinched side stays within the end circle in this view
        // and adds nothing.
        if (!Calc.IsNearValue(radiusOfPass, shapeOfLower.Radius))
        {
          if (radiusOfPass > shapeOfLower.Radius)
          {
            Math.Circle shapePass = shapeOfLower;
            shapePass.Radius = radiusOfPass;
            Math.Point l = shapeOfLower.Normal * (depth * 0.5);
            shapePass.Center += l;
            if (showItem != null)
              showItem.AddCircle(shapePass);
          }
        }
      }
    }

    /// <summary>
    /// 平面描画アイテムセットを作成
    /// </summary>
    /// <param name="showItem"></param>
    /// <param name="hideItem"></param>
    private void AddDrawItemToByMesh(IAddDrawItem showItem, IAddDrawItem hideItem,
      Math.Circle shapeOfLower, double radiusOfPass, double depth, ref Math.Mesh sideFaceMesh)
    {
      // Builds the side mesh only when the caller has none. One mesh then serves this outline and
      // the caller's later hatch or paint steps.
      if (sideFaceMesh == null)
      {
        sideFaceMesh = CreateMeshSideFace(shapeOfLower, radiusOfPass, depth, HideShapeOfLower, HideShapeOfUpper);
      }
      // 1本線
      List<PointFArray> showSolidList = null;
      // A line list is created only for each target item that was passed in.
      List<PointFArray> hideSolidList = null;
      if (showItem != null)
        showSolidList = new List<PointFArray>();
      if (hideItem != null)
        hideSolidList = new List<PointFArray>();
      sideFaceMesh.GetDrawLine(showSolidList, hideSolidList);


      if (showItem != null)
      {
        showItem.AddPolyline(showSolidList);
        // End circles are chosen by the sign of Normal.Z with a ±0.001 margin: the lower end for Z
        // ≤ −0.001, the upper for Z ≥ 0.001, and neither when |Z| is smaller. The hatch, paint and
        // explode code repeats this rule.
        if (!HideShapeOfLower)
        {
          if (shapeOfLower.Normal.Z <= -0.001)
          {
            showItem.AddCircle(shapeOfLower);
          }
        }
        if (!HideShapeOfUpper)
        {
          if (shapeOfLower.Normal.Z >= 0.001)
          {
            Math.Circle shapeOfUpper = shapeOfLower;
            Math.Point zv = shapeOfLower.Normal * depth;
            shapeOfUpper.Center += zv;
            showItem.AddCircle(shapeOfUpper);
          }
        }
      }
      if (hideItem != null)
      {
        hideItem.AddPolyline(hideSolidList);
        // Hidden end circles go to hideItem whatever the sign of Normal.Z.
        if (HideShapeOfLower)
        {
          hideItem.AddCircle(shapeOfLower);
        }
        if (HideShapeOfUpper)
        {
          Math.Circle shapeOfUpper = shapeOfLower;
          Math.Point zv = shapeOfLower.Normal * depth;
          shapeOfUpper.Center += zv;
          hideItem.AddCircle(shapeOfUpper);
        }
      }
    }

    /// <summary>
    /// Mesh を作成
    /// </summary>
    /// <returns></returns>
    public static Math.Mesh CreateMeshSideFace(Math.Circle shapeOfLower, double radiusOfPass, double depth,
      bool hideShapeOfLower, bool hideShapeOfUpper)
    {
      // Builds the side surface only, without end caps, as stacked rings of vertices joined by
      // loop faces. For a straight cylinder there are two rings: the lower circle's division
      // points, and the same points moved by depth. This gives one band.
      Math.Mesh faceMesh = new Math.Mesh();
      int divisionCount;
      int divisionCountR;
      if (Calc.IsNearValue(shapeOfLower.Radius, radiusOfPass))
      { // 単純円柱
        PointArray primaryPoints = shapeOfLower.Divide();
        for (int c = 0; c < primaryPoints.Count; c++)
        {
          faceMesh.AddVertex((PointF)primaryPoints[c]);
        }

        Math.Point vzv = shapeOfLower.Normal * depth;
        for (int c = 0; c < primaryPoints.Count; c++)
        {
          faceMesh.AddVertex((PointF)(primaryPoints[c] + vzv));
        }

        divisionCount = 1;
        divisionCountR = primaryPoints.Count;
      }
      else
      {
        // 円を Revolve させる
        double hv = depth * 0.5;
        // For a barrel the profile is an arc of radius ar1 = hv / sin a2, where a2 is half the
        // angle the arc spans; ar1 equals r2 in AddDrawItemToByCalc. Example: hv 5 and adif 1 give
        // a2 = 180° − 2·78.69° = 22.62° and ar1 = 5 / 0.3846 = 13.
        double adif = System.Math.Abs(radiusOfPass - shapeOfLower.Radius);

        double a2 = System.Math.PI - (System.Math.Atan2(hv, adif) * 2.0);
        double ar2 = System.Math.Sin(a2);
        double ar1 = hv / ar2;
        // The profile step count comes from the arc's angle and radius. The point count per ring
        // comes from a full turn at the larger of the two radii and is used for every ring.
        divisionCount = Calc.GetDivideCount(Angle.ToDegree(a2), ar1);
        divisionCountR = Calc.GetDivideCount(360.0, System.Math.Max(shapeOfLower.Radius, radiusOfPass));

        // delAngle is taken from the half-angle count before that count is doubled. The loop
        // therefore walks from −a2 to +a2 in twice as many steps. Example: a count of 4 gives 8
        // bands and 9 rings.
        double delAngle = a2 / divisionCount;
        divisionCount = divisionCount * 2;

        for (int cX = 0; cX <= divisionCount; cX++)
        {
          // Each ring center starts at mid-height and moves ar1·sin(angle) along the axis,
          // reaching the lower end at −a2 and the upper end at +a2. The ring radius is
          // RadiusOfPass minus ar1·(1 − cos) for a bulge and plus it for a pinch, so it equals
          // RadiusOfPass at angle 0. Example: 6 − 13·(1 − cos 22.62°) = 5 at both ends.
          double angle = (cX * delAngle) - a2;
          double cos = System.Math.Cos(angle);
          double sin = System.Math.Sin(angle);
          double r = ar1;
          Math.Circle circleL = shapeOfLower;
          Math.Point vector = circleL.Normal * hv;
          circleL.Center += vector;

          circleL.Radius = radiusOfPass;
          double r3 = r * sin;
          Math.Point sinv = circleL.Normal * r3;
          circleL.Center += sinv;
          double r4 = r * cos;
          if (shapeOfLower.Radius < radiusOfPass)
          {
            circleL.Radius = r4 - (r - radiusOfPass);
          }
          else
          {
            circleL.Radius = r - r4 + radiusOfPass;
          }
          faceMesh.AddVertex(circleL.Divide(divisionCountR));
        }
      }
      // Each loop face joins ring c, whose first vertex is c·divisionCountR, to ring c + 1.
      // Indices are cast to short, so the total vertex count must stay within the short range.
      for (int c = 0; c < divisionCount; c++)
      {
        Math.Mesh.FaceEdgeFlags flags0, flags1;
        // Edges between inner rings get lineHide for a bulge and lineBack for a pinch. For each
        // end that is not hidden, the first band's lower edge and the last band's upper edge are
        // overridden. The lower edge becomes lineBack when Z ≤ −0.001, the upper edge when Z ≥
        // 0.001, and each is lineFront otherwise. A straight cylinder has one band, so both
        // overrides land on it.
        if (radiusOfPass > shapeOfLower.Radius)
        {
          flags0 = Math.Mesh.FaceEdgeFlags.lineHide;
          flags1 = Math.Mesh.FaceEdgeFlags.lineHide;
        }
        else
        {
          flags0 = Math.Mesh.FaceEdgeFlags.lineBack;
          flags1 = Math.Mesh.FaceEdgeFlags.lineBack;
        }
        if (c == 0 && !hideShapeOfLower)
        {
          if (shapeOfLower.Normal.Z <= -0.001)
            flags0 = Math.Mesh.FaceEdgeFlags.lineBack;
          else
            flags0 = Math.Mesh.FaceEdgeFlags.lineFront;
        }
        if (c == (divisionCount - 1) && !hideShapeOfUpper)
        {
          if (shapeOfLower.Normal.Z >= 0.001)
            flags1 = Math.Mesh.FaceEdgeFlags.lineBack;
          else
            flags1 = Math.Mesh.FaceEdgeFlags.lineFront;
        }
        short lineBegin = (short)(c * divisionCountR);
        faceMesh.AddLoopFace(lineBegin, (short)(lineBegin + divisionCountR), (short)divisionCountR, flags0, flags1);
      }
      return faceMesh;
    }

    /// <summary>
    /// Mesh を作成
    /// </summary>
    /// <returns></returns>
    public override Math.Mesh CreateMesh(DivideSetting divideSetting)
    {
      // Uses the stored, untransformed geometry with no gap.
      return CreateMesh(divideSetting,
        ShapeOfLower, RadiusOfPass, Depth, HideShapeOfLower, HideShapeOfUpper, 0.0);
    }

    public static Math.Mesh CreateMesh(DivideSetting divideSetting,
        Math.Circle shapeOfLower, double radiusOfPass, double depth,
        bool hideShapeOfLower, bool hideShapeOfUpper, double gap)
    {
      // Builds a closed mesh: side rings as in CreateMeshSideFace, then the lower and upper center
      // points as the last two vertices. The cap faces at the end rely on those two positions.
      Math.Mesh faceMesh = new Math.Mesh();
      int divisionCount;
      int divisionCountR;
      if (Calc.IsNearValue(shapeOfLower.Radius, radiusOfPass))
      {
        // 単純円柱
        if (gap != 0.0)
        {
          // A nonzero gap inflates the cylinder on every side: the base moves back by gap along
          // the axis, the radius grows by gap and the depth by twice gap. Example: radius 5, depth
          // 10 and gap 0.5 become radius 5.5 and depth 11, starting 0.5 below the original base.
          Math.Point m = shapeOfLower.Normal * gap;
          shapeOfLower.Center -= m;
          shapeOfLower.Radius += gap;
          depth += gap * 2.0;
        }
        // Division follows the caller's divideSetting, unlike CreateMeshSideFace.
        PointArray shapePartLower = shapeOfLower.Divide(divideSetting);
        for (int c = 0; c < shapePartLower.Count; c++)
        {
          faceMesh.AddVertex((PointF)shapePartLower[c]);
        }
        // vzv
        Math.Point vzv = shapeOfLower.Normal * depth;
        for (int c = 0; c < shapePartLower.Count; c++)
        {
          faceMesh.AddVertex((PointF)(shapePartLower[c] + vzv));
        }
        // Example with 36 ring points: 0–35 form the lower ring, 36–71 the upper ring, 72 is the
        // lower center and 73 the upper center.
        faceMesh.AddVertex((PointF)shapeOfLower.Center);
        faceMesh.AddVertex((PointF)(shapeOfLower.Center + vzv));
        //
        divisionCount = 1;
        divisionCountR = shapePartLower.Count;
      }
      else
      {
        if (gap != 0.0)
        {
          // For a barrel the gap widens both radii but leaves the profile's height unchanged; the
          // ends are extended separately below.
          shapeOfLower.Radius += gap;
          radiusOfPass += gap;
        }
        // 円を Revolve させる
        double hv = depth * 0.5;
        double adif = System.Math.Abs(radiusOfPass - shapeOfLower.Radius);

        double a2 = System.Math.PI - (System.Math.Atan2(hv, adif) * 2.0);
        double ar2 = System.Math.Sin(a2);
        double ar1 = hv / ar2;
        divisionCount = Calc.GetDivideCount(divideSetting, Angle.ToDegree(a2), ar1);
        divisionCountR = Calc.GetDivideCount(divideSetting, 360.0, System.Math.Max(shapeOfLower.Radius, radiusOfPass));
        Math.Point center = shapeOfLower.Center;
        Math.Point vzv = shapeOfLower.Normal * depth;
        Math.Point centerV = shapeOfLower.Center + vzv;

        // With a gap, an extra ring of the widened lower radius is placed gap below the base,
        // ahead of the profile rings. A matching ring goes gap above the top after them, and
        // divisionCount then grows by 2 for the two extra bands. The cap centers move by the same
        // amounts.
        if (gap != 0.0)
        {
          Math.Point vz = shapeOfLower.Normal * gap;
          center -= vz;
          Math.Point vzv2 = shapeOfLower.Normal * gap;
          centerV += vzv2;
          Math.Circle circle = shapeOfLower;
          {
            circle.Center = center;
          }
          faceMesh.AddVertex(circle.Divide(divisionCountR));
        }

        double delAngle = a2 / divisionCount;
        divisionCount = divisionCount * 2;

        // Same ring construction as in CreateMeshSideFace, here with the gap-widened radii.
        for (int cX = 0; cX <= divisionCount; cX++)
        {
          double angle = (cX * delAngle) - a2;
          double cos = System.Math.Cos(angle);
          double sin = System.Math.Sin(angle);
          double r = ar1;
          Math.Circle circleL = shapeOfLower;
          Math.Point vector = circleL.Normal * hv;
          circleL.Center += vector;

          circleL.Radius = radiusOfPass;
          double r3 = r * sin;
          Math.Point sinv = circleL.Normal * r3;
          circleL.Center += sinv;
          double r4 = r * cos;
          if (shapeOfLower.Radius < radiusOfPass)
          {
            circleL.Radius = r4 - (r - radiusOfPass);
          }
          else
          {
            circleL.Radius = r - r4 + radiusOfPass;
          }
          faceMesh.AddVertex(circleL.Divide(divisionCountR));
        }
        if (gap != 0.0)
        {
          Math.Circle circle = shapeOfLower;
          {
            circle.Center = centerV;
          }
          faceMesh.AddVertex(circle.Divide(divisionCountR));
          divisionCount = divisionCount + 2;
        }

        faceMesh.AddVertex((PointF)center);
        faceMesh.AddVertex((PointF)centerV);
      }
      //
      Math.Mesh.FaceEdgeFlags flags1 = hideShapeOfLower ? Math.Mesh.FaceEdgeFlags.lineHide : Math.Mesh.FaceEdgeFlags.lineFront;
      // Each end edge takes lineFront unless that end is hidden, in which case it takes lineHide
      // like every inner edge. The lower flag applies to the first band and the upper flag to the
      // last.
      Math.Mesh.FaceEdgeFlags flags1v = hideShapeOfUpper ? Math.Mesh.FaceEdgeFlags.lineHide : Math.Mesh.FaceEdgeFlags.lineFront;
      for (int c = 0; c < divisionCount; c++)
      {
        short lineBegin = (short)(c * divisionCountR);
        Math.Mesh.FaceEdgeFlags flagsE = (c == (divisionCount - 1)) ? flags1v : Math.Mesh.FaceEdgeFlags.lineHide;
        Math.Mesh.FaceEdgeFlags flagsS = (c == 0) ? flags1 : Math.Mesh.FaceEdgeFlags.lineHide;
        {
          faceMesh.AddLoopFace(lineBegin, (short)(lineBegin + divisionCountR), (short)divisionCountR, flagsS, flagsE);
        }
      }

      // 下蓋
      short iCenter = (short)(faceMesh.Vertexs.Count - 2);
      // The caps fan out from the two center vertices. iCenter is the second-to-last vertex, the
      // lower center, and the lower cap uses the first ring, which starts at index 0. In the
      // 36-point example iCenter is 72.
      short iConer = (short)(divisionCountR);
      faceMesh.AddCircleFace(iCenter, 0, iConer, true, flags1);

      // 上蓋
      short iBeginLoop = (short)(faceMesh.Vertexs.Count + (-2 - divisionCountR));
      // The upper cap uses the upper center at iCenter + 1 and the last ring, which starts
      // divisionCountR + 2 vertices before the end; in the 36-point example iBeginLoop is 36.
      faceMesh.AddCircleFace((short)(iCenter + 1), iBeginLoop, iConer, false, flags1v);
      return faceMesh;
    }

    /// <summary>
    /// 複製
    /// </summary>
    /// <returns></returns>
    public override Primitive Clone()
    {
      // Creates an empty instance and fills it through Copy, so a new field needs handling only in
      // Copy.
      CylinderBarrel primitive = new CylinderBarrel();
      primitive.Copy(this);
      return primitive;
    }

    /// <summary>
    /// 複製
    /// </summary>
    /// <param name="sourcePrimitive"></param>
    public override void Copy(Primitive sourcePrimitive)
    {
      // Base fields are always copied. The cylinder fields are copied only when the source is a
      // CylinderBarrel; otherwise they keep their current values.
      base.Copy(sourcePrimitive);
      CylinderBarrel sprimitive = sourcePrimitive as CylinderBarrel;
      if (sprimitive != null)
      {
        PenColor = sprimitive.PenColor;
        PenWidth = sprimitive.PenWidth;
        PenPattern = sprimitive.PenPattern;
        HatchStyle = sprimitive.HatchStyle;
        HatchPitch = sprimitive.HatchPitch;
        HatchWidth = sprimitive.HatchWidth;
        CGColor = sprimitive.CGColor;
        HideShapeOfLower = sprimitive.HideShapeOfLower;
        HideShapeOfUpper = sprimitive.HideShapeOfUpper;
        this.ShapeOfLower = sprimitive.ShapeOfLower;
        RadiusOfPass = sprimitive.RadiusOfPass;
        Depth = sprimitive.Depth;
      }
    }

    /// <summary>
    /// 辞書を読込む
    /// </summary>
    /// <param name="reader"></param>
    public override void Read(DictionaryReader reader, string key)
    {
      // Each key is the given key plus the field name and must match the key used in Write.
      base.Read(reader, key);
      byte b = 0;

      reader.ReadInt16(key + "PenColor", ref PenColor);
      reader.ReadInt16(key + "PenWidth", ref PenWidth);
      reader.ReadInt16(key + "PenPattern", ref PenPattern);
      reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
      reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
      reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
      // When no CGColor entry is read, the color comes from the palette entry at PenColor, so
      // PenColor must be read first. An index that IsEnableIndex rejects gives 0.
      if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
      {
        if (Application.Colors.IsEnableIndex(PenColor))
          CGColor = (uint)Application.Colors[PenColor].Color.ToArgb();
        else
          CGColor = 0;
      }
      // Both hide flags share one byte: bit 0 for the lower end and bit 1 for the upper. b starts
      // at 0, so if ReadByte leaves it unchanged both ends come out visible. Example: 3 hides both
      // ends and 2 hides only the upper.
      reader.ReadByte(key + "HideShapeBits", ref b);
      // Circle
      reader.ReadVector(key + "Normal", ref ShapeOfLower.Normal);
      reader.ReadVector(key + "Vector", ref ShapeOfLower.Vector);
      reader.ReadPoint(key + "Center", ref ShapeOfLower.Center);
      reader.ReadDouble(key + "Radius", ref ShapeOfLower.Radius);
      reader.ReadDouble(key + "RadiusOfPass", ref RadiusOfPass);
      reader.ReadDouble(key + "Depth", ref Depth);
      // Ex
      bool hideShapeOfLower = (b & 0x1) != 0;
      HideShapeOfLower = hideShapeOfLower;
      bool hideShapeOfUpper = ((b & 0x2) >> 1) != 0;
      HideShapeOfUpper = hideShapeOfUpper;
    }

    /// <summary>
    /// 辞書を書き込む 
    /// </summary>
    /// <param name="writer"></param>
    public override void Write(DictionaryWriter writer, string key)
    {
      base.Write(writer, key);
      // Packs the hide flags in the same bit layout that Read decodes.
      byte b = 0;
      b |= HideShapeOfLower ? (byte)0x1 : (byte)0x0;
      b |= HideShapeOfUpper ? (byte)0x2 : (byte)0x0;
      {
        short v = PenColor;
        writer.WriteInt16(key + "PenColor", v);
      }
      {
        short v = PenWidth;
        writer.WriteInt16(key + "PenWidth", v);
      }
      {
        short v = PenPattern;
        writer.WriteInt16(key + "PenPattern", v);
      }
      {
        short v = HatchStyle;
        writer.WriteInt16(key + "HatchStyle", v);
      }
      {
        float v = HatchPitch;
        writer.WriteSingle(key + "HatchPitch", v);
      }
      {
        short v = HatchWidth;
        writer.WriteInt16(key + "HatchWidth", v);
      }
      {
        uint v = CGColor;
        writer.WriteUInt32(key + "CGColor", v);
      }
      writer.WriteByte(key + "HideShapeBits", b);

      // Circle
      writer.WriteVector(key + "Normal", ShapeOfLower.Normal);
      writer.WriteVector(key + "Vector", ShapeOfLower.Vector);
      writer.WritePoint(key + "Center", ShapeOfLower.Center);
      {
        double v = ShapeOfLower.Radius;
        writer.WriteDouble(key + "Radius", v);
      }
      {
        double v = RadiusOfPass;
        writer.WriteDouble(key + "RadiusOfPass", v);
      }
      {
        double v = Depth;
        writer.WriteDouble(key + "Depth", v);
      }
    }

    /// <summary>
    /// ドロー項目を描画要素に登録する
    /// </summary>
    /// <param name="drawEntity">描画要素</param>
    /// <param name="drawingSurface">マトリクス計算用に使用。nullだと計算しない。</param>
    public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
    {
      // Builds the wireframe, hatch and paint for one drawing entity, working on locals taken from
      // the fields. When a surface is given, the circle is transformed by its matrix and scale.
      // RadiusOfPass and Depth are scaled by the same factor so the proportions hold.
      GdiItem showItem = null;
      GdiItem hideItem = null;
      GdiItem hatchItem = null;
      FillItem fillItem = null;
      // faceMesh is shared by the outline, hatch and paint steps. AddDrawItemTo may fill it, and
      // the later steps build it only if it is still null.
      Math.Mesh faceMesh = null;
      double depth, radiusOfPass;
      #region TransformMatrix
      Math.Circle shapeOfLower = this.ShapeOfLower;
      radiusOfPass = RadiusOfPass;
      depth = Depth;
      if (drawingSurface != null)
      {
        shapeOfLower *= drawingSurface.TransformMatrix;
        shapeOfLower *= drawingSurface.TransformScale;
        radiusOfPass *= drawingSurface.TransformScale;
        depth *= drawingSurface.TransformScale;
      }
      #endregion TransformMatrix

      faceMesh = null;
      if (!NoneShowPart)
      {
        // A show item is built only in three cases: the entity's hidden-line pass has not
        // finished, this primitive is exempt through HL_NoneHiddenLine, or HideShowPart is set.
        if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
        {
          showItem = new GdiItem();
          showItem.Hide = HideShowPart;
          showItem.PenColor = PenColor;
          showItem.PenWidth = PenWidth;
          showItem.PenPattern = PenPattern;
        }
      }
      if (!NoneHidePart)
      {
        // The hidden-part item always has Hide = true and the same pen as the visible item.
        hideItem = new GdiItem();
        hideItem.Hide = true;
        hideItem.PenColor = PenColor;
        hideItem.PenWidth = PenWidth;
        hideItem.PenPattern = PenPattern;
      }
      if (showItem != null || hideItem != null)
      {
        // simple = true draws edge-on end circles as straight diameter lines.
        AddDrawItemTo(showItem, hideItem, shapeOfLower, radiusOfPass, depth, true, ref faceMesh);
        if (showItem != null)
          drawEntity.AddGdiItem(showItem);
        if (hideItem != null)
          drawEntity.AddGdiItem(hideItem);
      }

      if (!NoneShowPart)
      {
        // HatchStyle 0 means no hatch, and an index that GetHatchStyle cannot resolve also skips
        // it.
        if (HatchStyle != 0)
        {
          if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
          {
            float pitch = HatchPitch;
            short hatchIndex = HatchStyle;
            HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(hatchIndex, pitch);
            if (hatchStyle != null)
            {
              hatchItem = new GdiItem();
              hatchItem.Hide = HideShowPart;
              hatchItem.PenColor = PenColor;
              // Hatch lines use the width from GetDrawingHatchPenWidth and a fixed pattern of 1,
              // not the outline pen's pattern.
              hatchItem.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
              hatchItem.PenPattern = 1;
              // End hatching follows the same ±0.001 Normal.Z rule as the outline's end circles,
              // and the side is hatched through the side mesh.
              if (!HideShapeOfLower)
              {
                if (shapeOfLower.Normal.Z <= -0.001)
                {
                  hatchItem.AddHatch(shapeOfLower, hatchStyle);
                }
              }
              if (!HideShapeOfUpper)
              {
                if (shapeOfLower.Normal.Z >= 0.001)
                {
                  Math.Circle shapeOfUpper = shapeOfLower;
                  Math.Point zv = shapeOfLower.Normal * depth;
                  shapeOfUpper.Center += zv;
                  hatchItem.AddHatch(shapeOfUpper, hatchStyle);
                }
              }
              if (faceMesh == null)
              {
                faceMesh = CreateMeshSideFace(shapeOfLower, radiusOfPass, depth, HideShapeOfLower, HideShapeOfUpper);
              }
              hatchItem.AddHatch(faceMesh, hatchStyle);
              drawEntity.AddGdiItem(hatchItem);
            }
          }
        }
      }

      #region Paint
      // Paint needs ShowPaint on this primitive and no NonePaint on the entity. It fills the end
      // circle picked by the Z rule plus the side mesh.
      if (this.ShowPaint)
      {
        if (!drawEntity.NonePaint)
        {
          fillItem = new FillItem();
          fillItem.PenColor = PenColor;
          fillItem.Alpha = this.AlphaPaint;
          fillItem.Always = this.AlwaysPaint;

          if (!HideShapeOfLower)
          {
            if (shapeOfLower.Normal.Z <= -0.001)
            {
              fillItem.AddCircle(shapeOfLower);
            }
          }
          if (!HideShapeOfUpper)
          {
            if (shapeOfLower.Normal.Z >= 0.001)
            {
              Math.Circle shapeOfUpper = shapeOfLower;
              Math.Point zv = shapeOfLower.Normal * depth;
              shapeOfUpper.Center += zv;
              fillItem.AddCircle(shapeOfUpper);
            }
          }
          if (faceMesh == null)
          {
            faceMesh = CreateMeshSideFace(shapeOfLower, radiusOfPass, depth, HideShapeOfLower, HideShapeOfUpper);
          }
          fillItem.AddMesh(faceMesh);
          drawEntity.AddFillItem(fillItem);
        }
      }
      #endregion Paint
    }

    /// <summary>
    /// 非表示線アイテムを描画要素に登録する
    /// </summary>
    /// <param name="hiddenEntity">描画要素</param>
    /// <param name="drawingSurface">マトリクス計算用に使用。nullだと計算しない。</param>
    public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
    {
      // Feeds hidden-line removal with an outline and optional hatch as HiddenLines, plus closed
      // meshes. It uses the same surface transform as AddDrawItemsToDrawEntity.
      HiddenEntityItem hiddenEntityItem;
      HiddenLine hiddenLine;
      double depth, radiusOfPass;
      Math.Mesh mesh = null;
      #region TransformMatrix
      Math.Circle shapeOfLower = this.ShapeOfLower;
      radiusOfPass = RadiusOfPass;
      depth = Depth;
      if (drawingSurface != null)
      {
        shapeOfLower *= drawingSurface.TransformMatrix;
        shapeOfLower *= drawingSurface.TransformScale;
        radiusOfPass *= drawingSurface.TransformScale;
        depth *= drawingSurface.TransformScale;
      }
      #endregion TransformMatrix
      hiddenEntityItem = new HiddenEntityItem();
      hiddenEntityItem.HiddenLineInEntity = !HL_NotHiddenInEntity;
      hiddenEntityItem.Insulation = this.InsulationMesh;
      hiddenEntityItem.CrossLinePenColor = this.PenColor;
      hiddenEntityItem.CrossLinePenWidth = this.PenWidth;
      hiddenEntityItem.CrossLinePenPattern = this.PenPattern;
      // Outlines are produced only for a part that is present and not hidden, that takes part in
      // hidden-line removal, and only while the entity's hidden-line pass is unfinished.
      if (!NoneShowPart)
      {
        if (!HideShowPart)
        {
          if (!HL_NoneHiddenLine)
          {
            if (!hiddenEntity.FinishedHiddenLine)
            {
              hiddenLine = new HiddenLine();
              hiddenLine.PenColor = PenColor;
              hiddenLine.PenWidth = PenWidth;
              hiddenLine.PenPattern = PenPattern;
              mesh = null;
              // simple = false, so edge-on ends become half arcs here rather than lines.
              // HiddenLineInItem is set when the mesh route was taken and the side is pinched,
              // that is, when RadiusOfPass is below the end radius.
              if (AddDrawItemTo(hiddenLine, null, shapeOfLower, radiusOfPass, depth, false, ref mesh))
              {
                if (!Calc.IsNearValue(radiusOfPass, shapeOfLower.Radius))
                {
                  if (radiusOfPass < shapeOfLower.Radius)
                  {
                    hiddenEntityItem.HiddenLineInItem = true;
                  }
                }
              }
              hiddenEntityItem.HiddenLines.Add(hiddenLine);

              short hs = HatchStyle;
              if (hs != 0)
              {
                float pitch = HatchPitch;
                HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hs, pitch);
                if (hatchStyle2 != null)
                {
                  hiddenLine = new HiddenLine();
                  hiddenLine.PenColor = PenColor;
                  hiddenLine.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
                  hiddenLine.PenPattern = 1;
                  if (!HideShapeOfLower)
                  {
                    if (shapeOfLower.Normal.Z <= -0.001)
                    {
                      hiddenLine.AddHatch(shapeOfLower, hatchStyle2);
                    }
                  }
                  if (!HideShapeOfUpper)
                  {
                    if (shapeOfLower.Normal.Z >= 0.001)
                    {
                      Math.Circle shapeOfUpper = shapeOfLower;
                      Math.Point zv = shapeOfLower.Normal * depth;
                      shapeOfUpper.Center += zv;
                      hiddenLine.AddHatch(shapeOfUpper, hatchStyle2);
                    }
                  }
                  // Reuses the side mesh that AddDrawItemTo built on the mesh route; after an
                  // analytic route it is still null and is built here.
                  if (mesh == null)
                  {
                    mesh = CreateMeshSideFace(shapeOfLower, radiusOfPass, depth, HideShapeOfLower, HideShapeOfUpper);
                  }
                  hiddenLine.AddHatch(mesh, hatchStyle2);
                  hiddenEntityItem.HiddenLines.Add(hiddenLine);
                }
              }
            }
          }
        }
      }

      bool hideShapeOfUpper = HideShapeOfUpper;
      bool hideShapeOfLower = HideShapeOfLower;
      // From here mesh is replaced by a closed mesh with caps at the default division, with back
      // faces removed and unused vertices purged. This single instance goes into every list whose
      // HL_ flag allows it.
      mesh = CreateMesh((ValleLia.Math.Calc.DefaultDivideSetting), shapeOfLower, radiusOfPass, depth, hideShapeOfLower, hideShapeOfUpper, 0.0);
      mesh.DeleteBackFace();
      mesh.PurgeVertex();
      if (!HL_NoneHideMesh)
      {
        hiddenEntityItem.HideMeshes.Add(mesh);
        if (!HL_NoneGapHideMesh)
        {
          // A gap mesh inflated by hiddenEntity.Gap is built only when hide meshes and gap meshes
          // are both enabled and the gap is positive.
          float gap = hiddenEntity.Gap;
          if (gap > 0.0f)
          {
            hideShapeOfUpper = HideShapeOfUpper;
            hideShapeOfLower = HideShapeOfLower;
            Math.Mesh gapMesh = CreateMesh((ValleLia.Math.Calc.DefaultDivideSetting), shapeOfLower, radiusOfPass, depth, hideShapeOfLower, hideShapeOfUpper, gap);
            gapMesh.DeleteBackFace();
            gapMesh.PurgeVertex();
            hiddenEntityItem.GapHideMeshes.Add(gapMesh);
          }
        }
      }
      if (!HL_NoneCrossLineMesh)
      {
        hiddenEntityItem.CrossLineMeshes.Add(mesh);
      }
      if (!HL_NoneHideMeshInEntity)
      {
        hiddenEntityItem.HideMeshesInEntity.Add(mesh);
      }
      if (!HL_NoneCrossLineMeshInEntity)
      {
        hiddenEntityItem.CrossLineMeshesInEntity.Add(mesh);
      }
      hiddenEntity.Add(hiddenEntityItem);
    }

    /// <summary>
    /// シェーディングアイテム群を描画要素に登録する
    /// </summary>
    /// <param name="shadingEntity">シェーディング描画要素</param>
    /// <param name="createSettings">作成設定</param>
    public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
    {
      // Nothing is shaded for a part that is absent or hidden. Unlike the drawing paths, this uses
      // the stored geometry with no surface transform.
      if (NoneShowPart || HideShowPart)
      {
        return;
      }
      ShadingItem shadingItem = new ShadingItem();
      {
        shadingItem.Color = CGColor;
        shadingItem.AlphaType = this.ShadingAlphaType;
      }
      int divisionCount;
      int divisionCountR;
      //
      Math.Circle shapeOfUpper = this.ShapeOfLower;
      Math.Point vv = shapeOfUpper.Normal * Depth;
      shapeOfUpper.Center += vv;
      if (Calc.IsNearValue(this.ShapeOfLower.Radius, this.RadiusOfPass))
      {
        // 単純円柱
        PointArray shapeL = this.ShapeOfLower.Divide(Application.ShadingSettings.DivideSetting);
        PointArray n = new PointArray();
        for (int c = 0; c < shapeL.Count; c++)
        {
          // Each normal is the point's radial direction from the lower center. The upper ring
          // reuses the same normals after shapeL is moved by Depth.
          Math.Point nn = shapeL[c] - ShapeOfLower.Center;
          nn = nn.UnitVector();
          n.Add(nn);
        }
        shadingItem.AddVertex(shapeL, n);
        Math.Point vzv = this.ShapeOfLower.Normal * Depth;

        shapeL.Move(vzv);
        shadingItem.AddVertex(shapeL, n);

        divisionCount = 1;
        divisionCountR = shapeL.Count;
      }
      else
      {
        // 円を Revolve させる
        double hv = Depth * 0.5;
        // Same profile arc as in CreateMesh, divided by the shading settings.
        double adif = System.Math.Abs(this.RadiusOfPass - ShapeOfLower.Radius);
        double a2 = System.Math.PI - (System.Math.Atan2(hv, adif) * 2.0);
        double ar1 = hv / System.Math.Sin(a2);

        divisionCount = Calc.GetDivideCount(Application.ShadingSettings.DivideSetting, Angle.ToDegree(a2), ar1);
        double radiusUpper = RadiusOfPass;
        double radiusLower = ShapeOfLower.Radius;
        divisionCountR = Calc.GetDivideCount(Application.ShadingSettings.DivideSetting, 360.0, System.Math.Max(radiusLower, radiusUpper));

        double delAngle = a2 / divisionCount;
        divisionCount = divisionCount * 2;

        // shapeU is a mid-height ring of radius RadiusOfPass ∓ ar1, the circle of profile-arc
        // centers. Each normal runs between a ring point and the shapeU point with the same index.
        // With radius 5, RadiusOfPass 6 and depth 10, ar1 is 13 and the shapeU radius is 6 − 13 =
        // −7.
        Math.Circle circle = this.ShapeOfPass;
        {
          if (this.ShapeOfLower.Radius < this.RadiusOfPass)
          {
            circle.Radius -= ar1;
          }
          else
          {
            circle.Radius += ar1;
          }
        }
        PointArray shapeU = circle.Divide(divisionCountR);

        for (int cV = 0; cV <= divisionCount; cV++)
        {
          // Rings are built exactly as in CreateMesh, so the vertex layout matches the triangle
          // loops below.
          double angle = (cV * delAngle) - a2;
          Math.Circle shapeLower = ShapeOfLower;
          Math.Point yv = shapeLower.Normal * hv;
          shapeLower.Center += yv;
          shapeLower.Radius = RadiusOfPass;
          double r3 = System.Math.Sin(angle) * ar1;
          Math.Point yv2 = shapeLower.Normal * r3;
          shapeLower.Center += yv2;
          double r4 = System.Math.Cos(angle) * ar1;
          if (this.ShapeOfLower.Radius < this.RadiusOfPass)
          {
            shapeLower.Radius = r4 - (ar1 - this.RadiusOfPass);
          }
          else
          {
            shapeLower.Radius = ar1 - r4 + this.RadiusOfPass;
          }
          PointArray shape = shapeLower.Divide(divisionCountR);
          for (int cR = 0; cR < divisionCountR; cR++)
          {
            // The subtraction order flips with the shape. For a bulge the normal points from the
            // arc center to the surface, and for a pinch from the surface toward the outer arc
            // center.
            if (this.ShapeOfLower.Radius < this.RadiusOfPass)
            {
              Math.Point normalL = shape[cR] - shapeU[cR];
              Math.Point unitL = normalL.UnitVector();
              shadingItem.AddVertex(shape[cR], unitL);
            }
            else
            {
              Math.Point normalL = shapeU[cR] - shape[cR];
              Math.Point unitL = normalL.UnitVector();
              shadingItem.AddVertex(shape[cR], unitL);
            }
          }
        }
      }

      // Joins each ring to the next with a triangle loop, giving divisionCount bands from
      // divisionCount + 1 rings; a cylinder has one band.
      int loopEnd = divisionCountR * divisionCount;
      for (int c = 0; c < loopEnd; c += divisionCountR)
      {
        shadingItem.AddTriangleLoop((short)c, (short)(c + divisionCountR), (short)divisionCountR);
      }

      // Cap vertices follow the side vertices. Each cap adds a center and one ring, both carrying
      // the axis normal, negated for the lower cap.
      int startVertex = shadingItem.VertexCount;
      // 下蓋
      if (!HideShapeOfLower)
      {
        Math.Point normalLower = ShapeOfLower.Normal * -1.0;
        shadingItem.AddVertex(ShapeOfLower.Center, normalLower);
        Math.Point normalLowerEdge = ShapeOfLower.Normal * -1.0;
        shadingItem.AddVertex(ShapeOfLower.Divide(divisionCountR), normalLowerEdge);
        for (int c = startVertex + 1; c < startVertex + divisionCountR; c++)
        {
          // Fan triangles run from consecutive ring points to the center, with the fourth index
          // repeating the center. The closing triangle joins the last ring point back to the
          // first. The lower cap lists each ring pair in the opposite order from the upper cap.
          shadingItem.AddTriangle((short)(c + 1), (short)c, (short)startVertex, (short)startVertex);
        }
        shadingItem.AddTriangle((short)(startVertex + 1), (short)(startVertex + divisionCountR), (short)startVertex, (short)startVertex);
        // Edge lines are added only when the settings ask for them for this entity's material
        // type.
        if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
        {
          shadingItem.AddLineLoop((short)(startVertex + 1), (short)divisionCountR);
        }
        // startVertex moves past the lower cap's center and ring so the upper cap's indices follow
        // them. With the lower end hidden it stays at the end of the side vertices.
        startVertex = startVertex + divisionCountR + 1;
      }
      // 上蓋
      if (!HideShapeOfUpper)
      {
        shadingItem.AddVertex(shapeOfUpper.Center, shapeOfUpper.Normal);
        shadingItem.AddVertex(shapeOfUpper.Divide(divisionCountR), shapeOfUpper.Normal);
        for (int c = startVertex + 1; c < startVertex + divisionCountR; c++)
        {
          shadingItem.AddTriangle((short)c, (short)(c + 1), (short)startVertex, (short)startVertex);
        }
        shadingItem.AddTriangle((short)(startVertex + divisionCountR), (short)(startVertex + 1), (short)startVertex, (short)startVertex);
        if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
        {
          shadingItem.AddLineLoop((short)(startVertex + 1), (short)divisionCountR);
        }
      }
      shadingEntity.Add(shadingItem);
    }

    /// <summary>
    /// ２次元分割を行う。
    /// </summary>
    /// <returns>分割した図形リスト</returns>
    public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
    {
      PrimitiveList list = new PrimitiveList();
      Math.Mesh faceMesh = null;
      ValleLia.Math.Box box = GetBoundingBox();
      // Explodes only when the bounding box is not wholly outside Range.
      if (explode2DSettings.Range.Contains3D(box) != ValleLia.Math.Rectangle.ContainsRes.Not)
      {
        // 画面に入っている場合だけ、分割する
        PrimitiveCreator showprimitive = null;
        PrimitiveCreator fillprimitive = null;
        PrimitiveCreator hatchprimitive = null;
        faceMesh = null;
        if (!NoneShowPart)
        {
          if (!HideShowPart)
          {
            if (!explode2DSettings.PaintOnly)
            {
              if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine)
              {
                showprimitive = new PrimitiveCreator();
                showprimitive.PenColor = PenColor;
                showprimitive.PenWidth = PenWidth;
                showprimitive.PenPattern = PenPattern;
                // Uses the stored geometry with simple = true. Each generated primitive inherits
                // HL_NoneHiddenLine and is exploded in turn with no envelope.
                AddDrawItemTo(showprimitive, null, ShapeOfLower, RadiusOfPass, Depth, true, ref faceMesh);
                foreach (Primitive p in showprimitive.List)
                {
                  p.HL_NoneHiddenLine = HL_NoneHiddenLine;
                  list.AddRange(p.Explode2D(explode2DSettings, null));
                }
                short hs = HatchStyle;
                if (hs != 0)
                {
                  float pitch = HatchPitch;
                  HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hs, pitch);
                  if (hatchStyle2 != null)
                  {
                    hatchprimitive = new PrimitiveCreator();
                    hatchprimitive.PenColor = PenColor;
                    hatchprimitive.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
                    hatchprimitive.PenPattern = 1;
                    if (!HideShapeOfLower)
                    {
                      if (ShapeOfLower.Normal.Z <= -0.001)
                      {
                        hatchprimitive.AddHatch(ShapeOfLower, hatchStyle2);
                      }
                    }
                    if (!HideShapeOfUpper)
                    {
                      if (ShapeOfLower.Normal.Z >= 0.001)
                      {
                        Math.Circle shapeOfUpper = ShapeOfLower;
                        Math.Point zv = ShapeOfLower.Normal * Depth;
                        shapeOfUpper.Center += zv;
                        hatchprimitive.AddHatch(shapeOfUpper, hatchStyle2);
                      }
                    }
                    if (faceMesh == null)
                    {
                      faceMesh = CreateMeshSideFace(ShapeOfLower, RadiusOfPass, Depth, HideShapeOfLower, HideShapeOfUpper);
                    }
                    hatchprimitive.AddHatch(faceMesh, hatchStyle2);
                    foreach (Primitive p in hatchprimitive.List)
                    {
                      p.HL_NoneHiddenLine = HL_NoneHiddenLine;
                      list.AddRange(p.Explode2D(explode2DSettings, null));
                    }
                  }
                }
              }
            }
          }
        }

        #region Paint
        if (this.ShowPaint)
        {
          // With AlwaysPaint set, paint is produced only when PaintOnly is off; without it, only
          // when NonePaint is off. Example: PaintOnly on together with AlwaysPaint on skips
          // painting.
          if (!explode2DSettings.NonePaint || AlwaysPaint)
          {
            if (!explode2DSettings.PaintOnly || !AlwaysPaint)
            {
              fillprimitive = new PrimitiveCreator();
              fillprimitive.PenColor = PenColor;
              fillprimitive.AlphaPaint = this.AlphaPaint;
              fillprimitive.AlwaysPaint = this.AlwaysPaint;
              if (!HideShapeOfLower)
              {
                if (ShapeOfLower.Normal.Z <= -0.001)
                {
                  fillprimitive.AddPaint(ShapeOfLower);
                }
              }
              if (!HideShapeOfUpper)
              {
                if (ShapeOfLower.Normal.Z >= 0.001)
                {
                  Math.Circle shapeOfUpper = ShapeOfLower;
                  Math.Point zv = ShapeOfLower.Normal * Depth;
                  shapeOfUpper.Center += zv;
                  fillprimitive.AddPaint(shapeOfUpper);
                }
              }
              if (faceMesh == null)
              {
                faceMesh = CreateMeshSideFace(ShapeOfLower, RadiusOfPass, Depth, HideShapeOfLower, HideShapeOfUpper);
              }
              if (faceMesh != null)
              {
                fillprimitive.AddPaint(faceMesh);
              }
              foreach (Primitive p in fillprimitive.List)
              {
                list.AddRange(p.Explode2D(explode2DSettings, null));
              }
            }
          }
        }
        #endregion Paint
      }
      return list;
    }

    /// <summary>
    /// スナップ点検索用の座標点を登録する。
    /// </summary>
    /// <param name="searchPoints">スナップ点検索用構造体</param>
    /// <param name="drawingSurface">座標変換用の描画面</param>
    public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
    {
      // Registers 27 snap points and two circles. Each end circle gives its center, its four
      // get_Edge points and points at 45°, 135°, 225° and 315°. The pass circle gives the same
      // eight rim points but not its center, and the axis midpoint is added last. Both end circles
      // are then registered as lines.
      searchPoints.AddPrimitivePoint(ShapeOfLower.Center, drawingSurface);
      for (int c = 0; c < 4; c++)
      {
        Math.Point edge = ShapeOfLower.get_Edge(c);
        searchPoints.AddPrimitivePoint(edge, drawingSurface);
      }
      for (int c = 0; c < 4; c++)
      {
        Math.Point edgec = ShapeOfLower.GetPointInCircumference(c * 90.0 + 45.0);
        searchPoints.AddPrimitivePoint(edgec, drawingSurface);
      }

      Math.Circle shapeOfUpper = ShapeOfUpper;
      searchPoints.AddPrimitivePoint(shapeOfUpper.Center, drawingSurface);

      for (int c = 0; c < 4; c++)
      {
        Math.Point edge = ShapeOfUpper.get_Edge(c);
        searchPoints.AddPrimitivePoint(edge, drawingSurface);
      }
      for (int c = 0; c < 4; c++)
      {
        Math.Point edgec = ShapeOfUpper.GetPointInCircumference(c * 90.0 + 45.0);
        searchPoints.AddPrimitivePoint(edgec, drawingSurface);
      }

      for (int c = 0; c < 4; c++)
      {
        Math.Point edge = ShapeOfPass.get_Edge(c);
        searchPoints.AddPrimitivePoint(edge, drawingSurface); ;
      }

      for (int c = 0; c < 4; c++)
      {
        Math.Point edgec = ShapeOfPass.GetPointInCircumference(c * 90.0 + 45.0);
        searchPoints.AddPrimitivePoint(edgec, drawingSurface);
      }

      // The axis midpoint coincides with the pass circle's center.
      Math.Point pz = (ShapeOfLower.Center + shapeOfUpper.Center) * 0.5;
      searchPoints.AddPrimitivePoint(pz, drawingSurface);

      searchPoints.AddPrimitiveLine(ShapeOfLower, drawingSurface);

      Math.Circle p2 = ShapeOfUpper;
      searchPoints.AddPrimitiveLine(p2, drawingSurface);
    }

    /// <summary>
    /// 移動させる
    /// </summary>
    /// <param name="vector">移動ベクトル</param>
    public override void Move(Math.Point vector)
    {
      // Only ShapeOfLower holds position and orientation, and the upper and pass circles derive
      // from it, so changing it moves the whole shape; Rotate and Reverse rely on the same fact.
      ShapeOfLower.Move(vector);
    }

    /// <summary>
    /// 回転移動させる
    /// </summary>
    /// <param name="mat">回転行列</param>
    public override void Rotate(Matrix mat)
    {
      ShapeOfLower.Rotate(mat);
    }

    /// <summary>
    /// スケール拡大する
    /// </summary>
    /// <param name="scale">拡大割合</param>
    public override void Scale(double scale)
    {
      ShapeOfLower.Scale(scale);
      // RadiusOfPass and Depth are plain lengths kept outside the circle, so they must be scaled
      // along with it.
      RadiusOfPass *= scale;
      Depth *= scale;
    }

    /// <summary>
    /// 座標成分を反転させる
    /// </summary>
    public override void Reverse(bool x, bool y, bool z)
    {
      ShapeOfLower.Reverse((x), (y), (z));
    }

    /// <summary>
    /// バウンディングボックスを取得する
    /// </summary>
    /// <returns></returns>
    public override Box GetBoundingBox()
    {
      // Width and height are the diameter of the larger of the end and pass radii, and depth is
      // Depth. The box is placed with the lower circle's center and axes. Example: radius 5 and
      // RadiusOfPass 6 give 12 × 12 × Depth.
      double radius;
      double p = ShapeOfLower.Radius;
      if (p > ShapeOfPass.Radius)
      {
        radius = (p * 2);
      }
      else
      {
        radius = (ShapeOfPass.Radius * 2);
      }
      Box box = new Box();
      {
        box.Width = radius;
        box.Height = radius;
        box.Depth = Depth;
        box.Center = ShapeOfLower.Center;
        box.Normal = ShapeOfLower.Normal;
        box.Vector = ShapeOfLower.Vector;
      }
      return box;
    }

    /// <summary>
    /// パラメータ設定を取出す
    /// </summary>
    /// <param name="targetName"></param>
    /// <param name="parameter"></param>
    public override void GetParameter(string targetName, SettingsProvider parameter)
    {
      {
        // Keys mirror SetParameter. The circle's Vector is not among them, unlike in Read and
        // Write.
        short v = PenColor;
        parameter.SetValue<short>(targetName + "PenColor", v);
      }
      {
        short v = PenWidth;
        parameter.SetValue<short>(targetName + "PenWidth", v);
      }
      {
        short v = PenPattern;
        parameter.SetValue<short>(targetName + "PenPattern", v);
      }
      {
        short v = HatchStyle;
        parameter.SetValue<short>(targetName + "HatchStyle", v);
      }
      {
        float v = HatchPitch;
        parameter.SetValue<float>(targetName + "HatchPitch", v);
      }
      {
        short v = HatchWidth;
        parameter.SetValue<short>(targetName + "HatchWidth", v);
      }
      {
        uint v = CGColor;
        parameter.SetValue<uint>(targetName + "CGColor", v);
      }
      {
        bool v = HideShapeOfLower;
        parameter.SetValue<bool>(targetName + "HideShapeOfLower", v);
      }
      {
        bool v = HideShapeOfUpper;
        parameter.SetValue<bool>(targetName + "HideShapeOfUpper", v);
      }
      parameter.SetValue<Math.Point>(targetName + "ShapeOfLower.Center", ShapeOfLower.Center);
      parameter.SetValue<Math.Point>(targetName + "ShapeOfLower.Normal", ShapeOfLower.Normal);
      {
        double v = ShapeOfLower.Radius;
        parameter.SetValue<double>(targetName + "ShapeOfLower.Radius", v);
      }
      {
        double v = RadiusOfPass;
        parameter.SetValue<double>(targetName + "RadiusOfPass", v);
      }
      {
        double v = Depth;
        parameter.SetValue<double>(targetName + "Depth", v);
      }
    }

    /// <summary>
    /// パラメータ設定に入力する
    /// </summary>
    /// <param name="targetName"></param>
    /// <param name="parameter"></param>
    public override void SetParameter(string targetName, SettingsProvider parameter)
    {
      // Reads back the keys that GetParameter writes; ShapeOfLower.Vector keeps its current value.
      parameter.GetValue(targetName + "PenColor", ref PenColor);
      parameter.GetValue(targetName + "PenWidth", ref PenWidth);
      parameter.GetValue(targetName + "PenPattern", ref PenPattern);
      parameter.GetValue(targetName + "HatchStyle", ref HatchStyle);
      parameter.GetValue(targetName + "HatchPitch", ref HatchPitch);
      parameter.GetValue(targetName + "HatchWidth", ref HatchWidth);
      parameter.GetValue(targetName + "CGColor", ref CGColor);
      parameter.GetValue(targetName + "HideShapeOfLower", ref HideShapeOfLower);
      parameter.GetValue(targetName + "HideShapeOfUpper", ref HideShapeOfUpper);
      parameter.GetValue(targetName + "ShapeOfLower.Center", ref ShapeOfLower.Center);
      parameter.GetValue(targetName + "ShapeOfLower.Normal", ref ShapeOfLower.Normal);
      parameter.GetValue(targetName + "ShapeOfLower.Radius", ref ShapeOfLower.Radius);
      parameter.GetValue(targetName + "RadiusOfPass", ref RadiusOfPass);
      parameter.GetValue(targetName + "Depth", ref Depth);
    }

    /// <summary>
    /// パラメトリック点パラメータ設定を取出す
    /// </summary>
    /// <param name="targetName"></param>
    /// <param name="parameter"></param>
    public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
    {
      // Only the lower center is exposed as the parametric point.
      parameter.SetValue<Math.Point>(targetName + "ShapeOfLower.Center", ShapeOfLower.Center);
    }

    /// <summary>
    /// パラメトリック軸パラメータ設定を取出す
    /// </summary>
    /// <param name="vectorBaseAxis"></param>
    /// <param name="axis"></param>
    /// <param name="parameter"></param>
    public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
    {
      // The axis candidates, in order, are the circle's Vector, YVector and Normal, and
      // GetNearAxis picks the one matching the requested axis. XY exposes both radii and Z exposes
      // Depth; any other result sets nothing.
      Math.Point[] distAxis = new Math.Point[]
      {
        this.ShapeOfLower.Vector, this.ShapeOfLower.YVector, this.ShapeOfLower.Normal,
      };
      ParameterAxis nearAxis;

      nearAxis = GetNearAxis(axis, vectorBaseAxis, distAxis);

      switch (nearAxis)
      {
        case ParameterAxis.XY:
          {
            double radiusOfPass = RadiusOfPass;
            parameter.SetValue<double>(targetName + "RadiusOfPass", radiusOfPass);

            double radiusOfLower = ShapeOfLower.Radius;
            parameter.SetValue<double>(targetName + "ShapeOfLower.Radius", radiusOfLower);
            break;
          }
        case ParameterAxis.Z:
          {
            double depth = Depth;
            parameter.SetValue<double>(targetName + "Depth", depth);

            break;
          }
      }
    }

    /// <summary>
    /// ペンの色番号を取得する
    /// </summary>
    /// <returns>ペンの色番号を返す</returns>
    public override short GetPenColor()
    {
      // The pen, hatch and color accessors read and write the public fields directly, with no
      // range checks.
      return PenColor;
    }

    /// <summary>
    /// ペンの太さを取得する
    /// </summary>
    /// <returns>ペンの太さを返す</returns>
    public override short GetPenWidth()
    {
      return PenWidth;
    }

    /// <summary>
    /// ペンのパターンを取得する
    /// </summary>
    /// <returns>ペンのパターンを返す</returns>
    public override short GetPenPattern()
    {
      return PenPattern;
    }

    /// <summary>
    /// ハッチ図形名を取得する
    /// </summary>
    /// <returns>ハッチ図形名を返す</returns>
    public override short GetHatchStyle()
    {
      return HatchStyle;
    }

    /// <summary>
    /// ハッチのピッチ（参照ピッチ）を取得する
    /// </summary>
    /// <returns>ハッチのピッチ（参照ピッチ）を返す</returns>
    public override float GetHatchPitch()
    {
      return HatchPitch;
    }

    /// <summary>
    /// ハッチ線の太さを取得する
    /// </summary>
    /// <returns>ハッチ線の太さを返す</returns>
    public override short GetHatchWidth()
    {
      return HatchWidth;
    }

    /// <summary>
    /// 彩色
    /// </summary>
    /// <returns>使用色を返す</returns>
    public override uint GetCGColor()
    {
      return CGColor;
    }

    /// <summary>
    /// ペンの色番号を設定する
    /// </summary>
    /// <param name="penColor">ペンの色番号</param>
    public override void SetPenColor(short penColor)
    {
      PenColor = penColor;
    }

    /// <summary>
    /// ペンの太さを設定する
    /// </summary>
    /// <param name="penWidth">ペンの太さ</param>
    public override void SetPenWidth(short penWidth)
    {
      PenWidth = penWidth;
    }

    /// <summary>
    /// ペンのパターンを設定する
    /// </summary>
    /// <param name="penPattern">ペンのパターン</param>
    public override void SetPenPattern(short penPattern)
    {
      PenPattern = penPattern;
    }

    /// <summary>
    /// ハッチ図形名を設定する
    /// </summary>
    /// <param name="hatchStyle">ハッチ図形名</param>
    public override void SetHatchStyle(short hatchStyle)
    {
      HatchStyle = hatchStyle;
    }

    /// <summary>
    /// ハッチのピッチ（参照ピッチ）を設定する
    /// </summary>
    /// <param name="hatchPitch">ハッチのピッチ（参照ピッチ）</param>
    public override void SetHatchPitch(float hatchPitch)
    {
      HatchPitch = hatchPitch;
    }

    /// <summary>
    /// ハッチ線の太さを設定する
    /// </summary>
    /// <param name="hatchWidth">ハッチ線の太さ</param>
    public override void SetHatchWidth(short hatchWidth)
    {
      HatchWidth = hatchWidth;
    }

    /// <summary>
    /// 彩色
    /// </summary>
    /// <param name="cgColor">使用色を設定する</param>
    public override void SetCGColor(uint cgColor)
    {
      CGColor = cgColor;
    }

    #region 追加
    /// <summary>
    /// IFC 解析用の SurfaceModel で作成するかどうか？
    /// </summary>
    /// <returns>SurfaceModel で作成する場合は true を返す。</returns>
    public override bool IsIfcSurfaceModelShape()
    {
      // Example: radius 0.05 or Depth 0.08 gives true, while radius 5 with Depth 10 gives false.
      if (ShapeOfLower.Radius < 0.1 || Depth < 0.1)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// IFCの解析に必要な基準点を取得する
    /// </summary>
    /// <returns>下端の円の中心点を返す</returns>
    public override ValleLia.Math.Point GetBasePoint()
    {
      return ShapeOfLower.Center;
    }

    /// <summary>
    /// 指定した図形と近似しているか判定する
    /// </summary>
    /// <param name="primitive">比較する図形</param>
    /// <returns></returns>
    public override bool IsNear(Primitive primitive, double epsilon)
    {
      // Only the lower circle, RadiusOfPass and Depth are compared within epsilon; pen, hatch,
      // color and hide flags are ignored. A primitive of any other type returns false.
      CylinderBarrel target = primitive as CylinderBarrel;
      if (target == null)
        return false;
      if (!ShapeOfLower.IsNear(target.ShapeOfLower, epsilon))
        return false;
      if (!Calc.IsNearValue(RadiusOfPass, target.RadiusOfPass, epsilon))
        return false;
      if (!Calc.IsNearValue(Depth, target.Depth, epsilon))
        return false;
      return true;
    }
    #endregion 追加
  }
}
