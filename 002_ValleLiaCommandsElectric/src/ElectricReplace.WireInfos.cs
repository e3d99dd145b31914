/*
 * Turns one grouped set of wire primitives into ElectricWireInfo objects, one per wire run, found
 * one run per pass. Each pass uses either the laceway builder or the ordinary builder, attaches
 * the article mark found for that run, and turns its lines and arcs into a point list. Ordinary
 * runs also get a bend radius, a curve flag and end marks, and an end point is pushed outward when
 * a mark reports a length. The lists elements, usedMarkPrimitives and articleMarkPoints, and
 * maximamRadius, stay alive across passes and are shared by the helper calls.
 */
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System.Collections.Generic;
using Line = ValleLia.Primitives.Line;
using Arc = ValleLia.Primitives.Arc;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Electric
{
  public partial class ElectricReplace : ElectricCommand
  {
    /// <summary>
    /// Returns only the wires whose points pass CheckPoints after Normalize. A run that fails is
    /// still added to elements but is not returned.
    /// </summary>
    private List<ElectricWireInfo> CreateElectricWireInfos(GroupingEntitiesForWire groupingEntities)
    {
      PrimitiveList unitedPrimitives = groupingEntities.PrimitiveList;
      List<PrimitiveList> elements = new List<PrimitiveList>();
      List<ElectricWireInfo> results = new List<ElectricWireInfo>();
      List<Primitive> usedMarkPrimitives = new List<Primitive>();

      List<GroupingEntities> replacementTextGroupingEntitiesList = groupingEntities.ReplacementTextGroupingEntitiesList;
      List<Primitive> hiddenMarkPrimitives = groupingEntities.HiddenMarkPrimitives;
      PrimitiveList restPrimitives = unitedPrimitives.Clone();
      List<ArticleMarkItem> articleMarkPoints = new List<ArticleMarkItem>();
      double maximamRadius = 0;

      // The only exit is a builder returning an empty run, so every pass must either yield a new
      // run or end the loop.
      while (true)
      {
        if (IsLacewayWire(restPrimitives, elements))
        {
          // maximamRadius is passed by reference and never reset, so its value carries from one
          // laceway run to the next.
          PrimitiveList targets = this.CreateElectricLacewayWireCore(restPrimitives, elements, hiddenMarkPrimitives, usedMarkPrimitives, ref maximamRadius);
          ArticleMarkInfo markInfo = this.GetArticleMark(targets, usedMarkPrimitives, replacementTextGroupingEntitiesList, articleMarkPoints, true);
          if (targets.Count == 0)
          {
            break;
          }
          elements.Add(targets);
          ElectricWireInfo ewi = new ElectricWireInfo();
          ewi.MarkInfo = markInfo;
          ewi.ArticleMarkPoints.AddRange(articleMarkPoints);
          // Each line adds its end point, and only the first also adds its start, so three chained
          // lines give four points. Other primitives add none.
          for (int i = 0; i < targets.Count; i++)
          {
            Primitive p = targets[i];
            if (typeof(Line).IsInstanceOfType(p))
            {
              Line l = (Line)p;
              if (i == 0)
              {
                ewi.Points.Add(l.Shape.S);
              }
              ewi.Points.Add(l.Shape.E);
            }
          }
          ewi.Normalize();
          if (ewi.CheckPoints())
          {
            results.Add(ewi);
          }
          continue;
        }

        PrimitiveList targetPrimitives = this.CreateElectricWireCore(restPrimitives, elements, hiddenMarkPrimitives, usedMarkPrimitives);
        ArticleMarkInfo markInfo1 = this.GetArticleMark(targetPrimitives, usedMarkPrimitives, replacementTextGroupingEntitiesList, articleMarkPoints, false);
        if (targetPrimitives.Count == 0)
        {
          break;
        }
        elements.Add(targetPrimitives);
        ElectricWireInfo ew = new ElectricWireInfo();
        // The wire starts as curved and any line clears the flag, so a run counts as curved only
        // when it holds no line.
        ew.IsCurve = true;

        // 半径の判定
        for (int i = 0; i < targetPrimitives.Count; i++)
        {
          Arc a = targetPrimitives[i] as Arc;
          if (a != null)
          {
            double r = a.Shape.Radius;
            if (CurrentViewport != null)
            {
              // Puts the radius in viewport scale. For example, radius 10 with TransformScale 0.5
              // gives 5.
              r = CurrentViewport.TransformScale * r;
            }
            if (r > ew.BendRadius)
            {
              ew.BendRadius = r;
            }
          }
          else
          {
            if (typeof(Line).IsInstanceOfType(targetPrimitives[i]))
            {
              ew.IsCurve = false;
            }
          }
        }

        ew.MarkInfo = markInfo1;
        ew.ArticleMarkPoints.AddRange(articleMarkPoints);
        // Unlike the laceway case, inner line ends are skipped. The points are the run's start,
        // one corner per arc and the run's end.
        for (int i = 0; i < targetPrimitives.Count; i++)
        {
          Primitive p = targetPrimitives[i];
          if (typeof(Line).IsInstanceOfType(p))
          {
            Line l = (Line)p;
            if (i == 0)
            {
              ew.Points.Add(l.Shape.S);
            }
            if (i == targetPrimitives.Count - 1)
            {
              ew.Points.Add(l.Shape.E);
            }
            continue;
          }
          if (typeof(Arc).IsInstanceOfType(p))
          {
            Arc a = (Arc)p;
            if (i == 0)
            {
              ew.Points.Add(a.Shape.S);
            }
            // An arc's corner is where its tangents at S and E cross, worked out in the arc's
            // plane. For centre (0,0,0), normal (0,0,1), S (1,0,0) and E (0,1,0), the tangents are
            // x=1 and y=1, giving the corner (1,1,0).
            Matrix m = Matrix.ToPlane(a.Shape.Normal, a.Shape.Vector);
            Point ppp = a.Shape.S * m;
            Point vs = Point.Cross((a.Shape.S - a.Shape.Center), a.Shape.Normal);
            Point v0 = vs.UnitVector() * m;
            Point ppp2 = a.Shape.E * m;
            Point ve = Point.Cross((a.Shape.E - a.Shape.Center), a.Shape.Normal);
            Point v1 = ve.UnitVector() * m;
            Point crossPoint = new Point();
            Point pe = ppp2 + v1;
            Point ps = ppp + v0;
            if (ValleLia.Math.Line.GetCrossPointXY(ppp, ps, ppp2, pe, ref crossPoint))
            {
              Matrix mi = Matrix.FromPlane(a.Shape.Normal, a.Shape.Vector);
              crossPoint *= mi;
              Point center = Plane.Project(a.Shape.Center, a.Shape.Normal, crossPoint);
              // When no crossing is reported, as with parallel tangents, this arc adds no corner.
              ew.Points.Add(center);
            }
            if (i == targetPrimitives.Count - 1)
            {
              ew.Points.Add(a.Shape.E);
            }
          }
        }

        // 末端に中断点（丸印）
        if (restPrimitives.Count != 0)
        {
          Primitive first = targetPrimitives[0];
          //record the end point and then get the edge cut symbol
          Point p = new Point();
          Point v = new Point();
          if (typeof(Line).IsInstanceOfType(first))
          {
            Line l1 = (Line)first;
            p = l1.Shape.S;
            v = -l1.Shape.Vector;
          }
          else if (typeof(Arc).IsInstanceOfType(first))
          {
            Arc a1 = (Arc)first;
            p = a1.Shape.S;
            Point AC = Point.Cross((a1.Shape.S - a1.Shape.Center), a1.Shape.Normal);
            v = AC.UnitVector();
          }
          double recordLength = 0;
          ew.OmitMarkTypeS = this.GetEdgeMark(restPrimitives, p, v, ref recordLength);
          // A non-zero length moves the first point along v. For example, v (0,-1,0) and length 2
          // move (1,0,0) to (1,-2,0).
          if (recordLength != 0)
          {
            Point ed = v * recordLength;
            Point bucklePoint = ew.Points[0] + ed;
            ew.Points[0] = bucklePoint;
          }

        }
        if (restPrimitives.Count != 0)
        {
          Primitive last = targetPrimitives[targetPrimitives.Count - 1];
          //record the end point and then get the edge cut symbol
          Point p = new Point();
          Point v = new Point();
          if (typeof(Line).IsInstanceOfType(last))
          {
            Line l1 = (Line)last;
            p = l1.Shape.E;
            v = l1.Shape.Vector;
          }
          else if (typeof(Arc).IsInstanceOfType(last))
          {
            Arc a1 = (Arc)last;
            p = a1.Shape.E;
            Point e = a1.Shape.E;
            // The operands are swapped compared with the start case, so this tangent turns the
            // opposite way round the centre. With the arc above it gives (-1,0,0) at E.
            Point AC = Point.Cross((a1.Shape.Center - e), a1.Shape.Normal);
            v = AC.UnitVector();
          }
          double recordLength = 0;
          ew.OmitMarkTypeE = this.GetEdgeMark(restPrimitives, p, v, ref recordLength);
          if (recordLength != 0)
          {
            // Shifts whichever point is last, which is the run's end point added for the last
            // primitive.
            int lastElementIndex = ew.Points.Count - 1;
            Point ed = v * recordLength;
            Point bucklePoint = ew.Points[lastElementIndex] + ed;
            ew.Points[lastElementIndex] = bucklePoint;
          }
        }

        ew.Normalize();
        if (ew.CheckPoints())
        {
          results.Add(ew);
        }
      }
      return results;
    }
  }
}
