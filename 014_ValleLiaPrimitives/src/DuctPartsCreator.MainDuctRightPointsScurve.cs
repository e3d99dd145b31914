/*
 * Builds the right-hand outline of a main duct as an S-curve of two arcs between shapeOfLower and
 * the upper section, and turns outline points into mesh vertices. GetMainDuctRightPointsScurve
 * starts from a ridge arc and trims or mirrors it to cover the sideways offset between the two
 * ends. It then reflects that arc into a second one and shifts and re-radiuses both to meet the
 * lower and upper straight parts. Whenever a test fails, it returns GetMainDuctRightPointsHopper
 * called with its own arguments, so the ref outputs come from whichever path returns.
 * AddMeshMainDuct_AddScurveVertex moves each point along shapeOfLower.YVector onto the top or
 * bottom surface, picking the surface by where the point falls along shapeOfLower.Normal.
 */
using System;
using ValleLia.Math;

namespace ValleLia.Primitives
{
  public partial class DuctPartsCreator
  {
    #region 메인 분리기 　작성_우
    /// <summary>
    /// Returns the outline points in order from the lower right end to the upper end. okflag is
    /// only ever set to false here, never to true, so it must arrive true for the S-curve to be
    /// tried. straight is written before any fallback and is passed on to
    /// GetMainDuctRightPointsHopper.
    /// </summary>
    private static PointArray GetMainDuctRightPointsScurve(DivideSetting divideSetting, Math.Rectangle shapeOfLower, bool attachOfRight, double widthOfLowerRight, double straightOfLowerRight, bool attachOfLeft, double widthOfLowerLeft, double straightOfLowerLeft, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double straightOfUpper, Math.Point centerOfRight, double widthOfRight, double heightOfRight, double angleOfRight, double straightOfRight, Math.Arc ridgeArcOutSideRight, PointArray ridgeArcOutSideRightPoints, Math.Point centerOfLeft, double widthOfLeft, double heightOfLeft, double angleOfLeft, double straightOfLeft, Math.Arc ridgeArcOutSideLeft, PointArray ridgeArcOutSideLeftPoints, ref Math.Point slantingStartPoint, ref Math.Point slantingEndPoint, ref bool straight, ref bool okflag)
    {
      double lowerWidth = 0;
      // lowerWidth is filled through ref by the same call that returns the lower center point.
      Math.Point pointOfLower = GetPointOfLowerCenter(shapeOfLower, attachOfRight, widthOfLowerRight, attachOfLeft, widthOfLowerLeft, widthOfUpper, widthOfRight, widthOfLeft, ref lowerWidth);
      double delta;
      bool isFromLeft;
      int sideSelect;
      Math.Arc[] arcs;
      double wtemp;
      Matrix m;
      double angle, angle2;
      Math.Point startOfUpperLeft;

      startOfUpperLeft = pointOfLower + shapeOfLower.Vector * lowerWidth * 0.5;

      Math.Point pointOfUpperLeft = centerOfUpper + shapeOfLower.Vector * widthOfUpper * 0.5;

      // delta is the Valvavan of the gap between the lower end (half lowerWidth out) and the upper
      // end (half widthOfUpper out) against shapeOfLower.Vector. A positive delta makes isFromLeft
      // true, and a near-zero delta means no curve is needed.
      delta = Math.Point.Valvavan(pointOfUpperLeft - startOfUpperLeft, shapeOfLower.Vector);
      // restAngle keeps the part of the wanted turn that the ridge arc's sweep cannot supply.
      // doubleCurve becomes true only in the last branch below.
      double restAngle = 0;
      bool doubleCurve = false;
      sideSelect = delta > 0.0 ? 1 : 0;
      isFromLeft = sideSelect > 0;

      arcs = new Math.Arc[2];

      straight = Calc.IsNearZero(delta);
      Math.Rectangle shapeOfRight = GetShapeOfRight(shapeOfLower, centerOfRight, widthOfRight, heightOfRight, angleOfRight);

      Math.Point lowerRightEnd = pointOfLower + shapeOfLower.Vector * lowerWidth * 0.5;
      // Counts as overlapping when shapeOfRight.Left is not more than 0.001 past the lower right
      // end in Valvavan terms.
      bool overlapOfRight = Math.Point.Valvavan(shapeOfRight.Left - lowerRightEnd, shapeOfLower.Vector) < 0.001;

      Math.Rectangle shapeOfLeft = GetShapeOfLeft(shapeOfLower, centerOfLeft, widthOfLeft, heightOfLeft, angleOfLeft);

      bool overlapOfLeft;
      if (attachOfLeft)
      {
        Math.Point lowerLeftEnd = pointOfLower - shapeOfLower.Vector * lowerWidth * 0.5;
        overlapOfLeft = Math.Point.Valvavan(shapeOfLeft.Right - lowerLeftEnd, -shapeOfLower.Vector) < 0.001;
      }
      else
      {
        // With no left attachment the left test reuses the right result, so the later "both
        // overlap" test depends on overlapOfRight alone.
        overlapOfLeft = overlapOfRight;
      }

      if (straight)
      {
        // For a straight run the right ridge arc is kept with zero sweep, and no arc points are
        // emitted later because delta is near zero.
        arcs[0] = ridgeArcOutSideRight;
        arcs[0].SweepAngle = 0;
      }
      else if (attachOfRight && isFromLeft)
      {
        if (overlapOfRight)
        {
          okflag = false;
        }
        else
        {
          arcs[0] = ridgeArcOutSideRight;
          wtemp = System.Math.Abs(arcs[0].Radius);
          // Two arcs of radius R that each turn by θ shift sideways by 2R(1 − cos θ), which gives
          // cos θ = (R − delta/2)/R. Example: R = 100 and delta = 40 give 80/100, and Acos(0.8) ≈
          // 36.87°.
          angle2 = wtemp - (delta * 0.5);
          angle = System.Math.Acos(angle2 / wtemp);
          angle = Angle.ToDegree(angle);
          // Math.Acos returns NaN outside −1..1. With a positive delta this happens once delta
          // exceeds 4R (400 for R = 100), and clearing okflag sends the call to the hopper before
          // the NaN is used.
          if (System.Math.Abs(angle2) > System.Math.Abs(wtemp))
          {
            okflag = false;
          }

          var sweep = System.Math.Abs(ridgeArcOutSideRight.SweepAngle);
          // The turn is clamped to the ridge arc's sweep. Example: 36.87° against a 30° sweep
          // leaves angle 30 and restAngle 6.87, which is handled later by moving arcs[1].
          if (angle > sweep)
          {
            restAngle = angle - sweep;
            angle = sweep;
          }
          // The sign of the original sweep is kept, so only the size of the turn changes.
          if (arcs[0].SweepAngle < 0.0)
          {
            arcs[0].SweepAngle = -angle;
          }
          else
          {
            arcs[0].SweepAngle = angle;
          }
        }
      }
      else
      {
        // Reached when the right side is not attached or delta is not positive. This branch always
        // builds the double curve.
        if (overlapOfLeft && overlapOfRight)
        {
          okflag = false;
        }
        else
        {
          if (isFromLeft)
          {
            // After this, delta is negative in both cases. The formula at 130 then matches the one
            // at 69 for the same size of offset: delta = −40 and R = 100 give angle2 = 80 again.
            delta = -delta;
          }
          if (attachOfLeft)
          {
            arcs[0] = ridgeArcOutSideLeft;
            double radius = arcs[0].Radius;

            if (radius < 0)
            {
              // The left ridge arc's radius is widened by lowerWidth while keeping its sign.
              arcs[0].Radius = radius - lowerWidth;
            }
            else
            {
              arcs[0].Radius = radius + lowerWidth;
            }
          }
          else
          {
            // Without a left attachment, the right ridge arc is mirrored. Its center moves back
            // 2|R| along shapeOfLower.Vector, its start angle turns by 180 and its sweep is
            // reversed.
            arcs[0] = ridgeArcOutSideRight;
            Math.Point startDelta = shapeOfLower.Vector * System.Math.Abs(arcs[0].Radius) * 2;

            arcs[0].Center -= startDelta;
            arcs[0].StartAngle += 180;
            arcs[0].SweepAngle = -arcs[0].SweepAngle;
          }

          wtemp = System.Math.Abs(arcs[0].Radius);
          angle2 = delta * 0.5 + wtemp;
          angle = System.Math.Acos(angle2 / wtemp);
          angle = Angle.ToDegree(angle);
          // Fails once |delta| exceeds 4R, for the same reason as at 72.
          if (System.Math.Abs(angle2) > System.Math.Abs(wtemp))
          {
            okflag = false;
          }
          var sweep = System.Math.Abs(arcs[0].SweepAngle);
          if (angle > sweep)
          {
            restAngle = angle - sweep;
            angle = sweep;
          }
          if (arcs[0].SweepAngle < 0.0)
          {
            arcs[0].SweepAngle = -angle;
          }
          else
          {
            arcs[0].SweepAngle = angle;
          }

          // Undoes the mirroring for the from-left case by turning the arc back and moving its
          // center forward by 2|R|.
          if (isFromLeft)
          {
            Math.Point angleDelta = shapeOfLower.Vector * System.Math.Abs(arcs[0].Radius) * 2;

            arcs[0].StartAngle += 180;
            arcs[0].SweepAngle = -arcs[0].SweepAngle;
            arcs[0].Center += angleDelta;
          }

          doubleCurve = true;
        }
      }

      // First fallback: an overlap, an impossible angle or a failed fit sends every argument on to
      // the hopper builder.
      if (!okflag)
      {
        return GetMainDuctRightPointsHopper(
          divideSetting,
          shapeOfLower,
          attachOfRight,
          widthOfLowerRight,
          straightOfLowerRight,
          attachOfLeft,
          widthOfLowerLeft,
          straightOfLowerLeft,
          centerOfUpper,
          widthOfUpper,
          heightOfUpper,
          straightOfUpper,
          centerOfRight,
          widthOfRight,
          heightOfRight,
          angleOfRight,
          straightOfRight,
          ridgeArcOutSideRight,
          ridgeArcOutSideRightPoints,
          centerOfLeft,
          widthOfLeft,
          heightOfLeft,
          angleOfLeft,
          straightOfLeft,
          ridgeArcOutSideLeft,
          ridgeArcOutSideLeftPoints,
          ref slantingStartPoint,
          ref slantingEndPoint,
          ref straight,
          ref okflag);
      }

      arcs[1] = arcs[0];

      // The center is reflected through arcs[1].E, as 2E − C. Example: center (0,0) and E (100,0)
      // give (200,0). The copy keeps the same radius on the far side of that point.
      arcs[1].Center = arcs[1].E + (arcs[1].E - arcs[1].Center);

      // When the turn was clamped, arcs[1] is pushed farther out to make up the rest of the
      // offset.
      if (restAngle != 0)
      {
        double a;

        if (isFromLeft)
        {
          a = angleOfRight;
        }
        else
        {
          a = angleOfLeft;
        }

        var fromTo = arcs[0].E - arcs[0].S;
        double p = Math.Point.Valvavan(fromTo, shapeOfLower.Vector);
        // d is the offset still missing once the two arcs' spans (2p) are subtracted from delta.
        // The angle a comes from the right shape when isFromLeft is true, otherwise from the left
        // shape.
        var d = delta - p * 2;

        // The Normal shift is |d| / tan(a). Example: d = 10 and a = 45° move the center 10 along
        // Vector and 10 along Normal.
        double dt2 = System.Math.Abs(d) / System.Math.Tan(Angle.ToRadian(a));
        Math.Point dt3 = shapeOfLower.Normal * dt2;
        Math.Point dt4 = shapeOfLower.Vector * d + dt3;
        arcs[1].Center += dt4;
      }

      // StartAngle and SweepAngle are rewritten so the same span, from StartAngle to StartAngle +
      // SweepAngle, is walked from its other end.
      arcs[1].Vector.Reverse();
      arcs[1].StartAngle += arcs[1].SweepAngle;
      arcs[1].SweepAngle = -arcs[1].SweepAngle;

      // pointOfUpperRight lies straightOfUpper before centerOfUpper along shapeOfLower.Normal.
      // Both the curve fitting and the end points are measured against it.
      Math.Point pointOfUpperRight = centerOfUpper - shapeOfLower.Normal * straightOfUpper;

      if (doubleCurve)
      {
        // Both centers get the same Normal shift. From the left, this lines up arcs[0].S with
        // pointOfLower; otherwise it lines up arcs[1].E with pointOfUpperRight.
        if (isFromLeft)
        {
          Math.Point fromToRight = pointOfLower - arcs[0].S;
          double normalDelta1 = Math.Point.Valvavan(fromToRight, shapeOfLower.Normal);

          Math.Point startOffset1 = shapeOfLower.Normal * normalDelta1;

          arcs[0].Center += startOffset1;
          Math.Point startOffset2 = shapeOfLower.Normal * normalDelta1;

          arcs[1].Center += startOffset2;
        }
        else
        {
          Math.Point fromToLeft = pointOfUpperRight - arcs[1].E;
          double normalDelta1 = Math.Point.Valvavan(fromToLeft, shapeOfLower.Normal);

          Math.Point startOffset1 = shapeOfLower.Normal * normalDelta1;

          arcs[0].Center += startOffset1;
          Math.Point startOffset2 = shapeOfLower.Normal * normalDelta1;

          arcs[1].Center += startOffset2;
        }

        Math.Point fromToEnd1 = arcs[1].E - arcs[0].S;
        double statrFromEndDelta1 = Math.Point.Valvavan(fromToEnd1, shapeOfLower.Normal);
        double p1 = Math.Point.Valvavan(pointOfUpperRight - pointOfLower, shapeOfLower.Normal);

        // When the curve's Normal extent exceeds the room between pointOfLower and
        // pointOfUpperRight, both centers move by half the excess. Example: extent 120 and room
        // 100 shift each center by 10, with the direction set by delta1's sign.
        if (statrFromEndDelta1 > p1)
        {
          double delta1;
          if (isFromLeft)
          {
            Math.Point fromToEnd2 = arcs[1].E - pointOfUpperRight;
            delta1 = Math.Point.Valvavan(fromToEnd2, shapeOfLower.Normal);
          }
          else
          {
            Math.Point fromToEnd2 = arcs[0].S - pointOfLower;
            delta1 = Math.Point.Valvavan(fromToEnd2, shapeOfLower.Normal);
          }

          double shift;
          if (delta1 < 0)
          {
            shift = statrFromEndDelta1 - p1;
          }
          else
          {
            shift = p1 - statrFromEndDelta1;
          }

          var startOffset1 = shapeOfLower.Normal * shift * 0.5;
          arcs[0].Center += startOffset1;

          var startOffset2 = shapeOfLower.Normal * shift * 0.5;
          arcs[1].Center += startOffset2;

        }
      }

      // If arcs[1].E runs more than 0.001 past pointOfUpperRight, arcs[1] is refitted as a rounded
      // corner against the upper straight edge.
      if (Math.Point.Valvavan(arcs[1].E - pointOfUpperRight, shapeOfLower.Normal) > 0.001)
      {
        #region p
        Math.Point pointOfUpperLeft2 = pointOfUpperRight + shapeOfLower.Vector * widthOfUpper * 0.5;

        Math.Point shapeOfLowerYVector;
        Math.Point v;
        if (isFromLeft)
        {
          shapeOfLowerYVector = shapeOfLower.YVector;
          Math.Point sub = arcs[1].S - arcs[1].Center;
          // v is the unit result of Math.Point.Cross of the radius line at arcs[1].S with YVector.
          // Its angle to Normal sets the corner size.
          Math.Point tapTo = Math.Point.Cross(sub, shapeOfLowerYVector);

          v = tapTo.UnitVector();
        }
        else
        {
          shapeOfLowerYVector = shapeOfLower.YVector;
          Math.Point center = arcs[1].S;
          Math.Point sub = arcs[1].Center - center;
          Math.Point tapTo = Math.Point.Cross(sub, shapeOfLowerYVector);

          v = tapTo.UnitVector();
        }

        double vangle = v.Angle(shapeOfLower.Normal);

        Math.Point p1 = pointOfUpperLeft2 + shapeOfLower.Normal;
        Math.Point p = arcs[1].S + v;
        Math.Line line = new Math.Line();

        // The line from arcs[1].S along v is crossed with the line from pointOfUpperLeft2 along
        // Normal, and the middle of the returned line is taken as the corner point.
        if (Math.Line.GetCrossPoint(arcs[1].S, p, pointOfUpperLeft2, p1, ref line))
        {
          Math.Point middle = line.Middle;

          double p2 = Math.Point.Valvavan(pointOfUpperRight - middle, shapeOfLower.Normal);

          // A corner point not at least 0.001 before pointOfUpperRight leaves no room for the arc,
          // so the hopper outline is returned. okflag is not cleared on this path.
          if (p2 < 0.001)
          {
            return GetMainDuctRightPointsHopper(
              divideSetting,
              shapeOfLower,
              attachOfRight,
              widthOfLowerRight,
              straightOfLowerRight,
              attachOfLeft,
              widthOfLowerLeft,
              straightOfLowerLeft,
              centerOfUpper,
              widthOfUpper,
              heightOfUpper,
              straightOfUpper,
              centerOfRight,
              widthOfRight,
              heightOfRight,
              angleOfRight,
              straightOfRight,
              ridgeArcOutSideRight,
              ridgeArcOutSideRightPoints,
              centerOfLeft,
              widthOfLeft,
              heightOfLeft,
              angleOfLeft,
              straightOfLeft,
              ridgeArcOutSideLeft,
              ridgeArcOutSideLeftPoints,
              ref slantingStartPoint,
              ref slantingEndPoint,
              ref straight,
              ref okflag);
          }

          // dt is the tangent length for a corner of angle vangle. Example: p2 = 10 and vangle =
          // 60° give 10 / tan 30° ≈ 17.32, and this becomes the new radius.
          double dt = p2 / System.Math.Tan(Angle.ToRadian(vangle * 0.5));
          Math.Point ep = new Math.Point();

          if (isFromLeft)
          {
            Math.Point deltaOfEndent1 = shapeOfLower.Vector * dt;
            ep = pointOfUpperLeft2 - deltaOfEndent1;
          }
          else
          {
            Math.Point deltaOfEndent1 = shapeOfLower.Vector * dt;
            ep = pointOfUpperLeft2 + deltaOfEndent1;
          }

          // The center is moved by the Normal and Vector parts of the gap from the old center to
          // ep, so it lands on ep within those two directions.
          double normalDelta3 = Math.Point.Valvavan(ep - arcs[1].Center, shapeOfLower.Normal);
          double normalDelta4 = Math.Point.Valvavan(ep - arcs[1].Center, shapeOfLower.Vector);

          Math.Point endentDelta2 = shapeOfLower.Vector * normalDelta4;
          Math.Point endentDelta1 = shapeOfLower.Normal * normalDelta3 + endentDelta2;

          arcs[1].Center += endentDelta1;
          // The radius becomes dt with its former sign kept.
          if (arcs[1].Radius < 0)
          {
            arcs[1].Radius = -dt;
          }
          else
          {
            arcs[1].Radius = dt;
          }
        }
        #endregion
      }

      // Same refit at the lower end: arcs[0] is fitted against the lower straight edge when
      // arcs[0].S lies past pointOfLower.
      if (Math.Point.Valvavan(pointOfLower - arcs[0].S, shapeOfLower.Normal) > 0.001)
      {
        Math.Point pointOfLowerRight = pointOfLower + shapeOfLower.Vector * lowerWidth * 0.5;
        Math.Point shapeOfLowerYVector;
        Math.Point v;
        if (isFromLeft)
        {
          shapeOfLowerYVector = shapeOfLower.YVector;
          Math.Point center = arcs[0].E;
          Math.Point sub = arcs[0].Center - center;
          Math.Point tapTo = Math.Point.Cross(sub, shapeOfLowerYVector);

          v = tapTo.UnitVector();
        }
        else
        {
          shapeOfLowerYVector = shapeOfLower.YVector;
          Math.Point arcEnd = arcs[0].E;
          Math.Point arcCenter = arcs[0].Center;
          Math.Point sub = arcEnd - arcCenter;
          Math.Point tapTo = Math.Point.Cross(sub, shapeOfLowerYVector);

          v = tapTo.UnitVector();
        }
        double vangle = v.Angle(shapeOfLower.Normal);
        Math.Point p1 = pointOfLowerRight + shapeOfLower.Normal;
        Math.Point p = arcs[0].E + v;
        Math.Line line = new Math.Line();
        if (Math.Line.GetCrossPoint(arcs[0].E, p, pointOfLowerRight, p1, ref line))
        {
          // p2 is the distance along Normal from pointOfLower to the corner point, and it feeds
          // the same tangent-length formula.
          double p2 = Math.Point.Valvavan(line.Middle - pointOfLower, shapeOfLower.Normal);
          Math.Point ep = new Math.Point();
          double dt;
          dt = p2 / System.Math.Tan(Angle.ToRadian(vangle * 0.5));

          if (isFromLeft)
          {
            Math.Point endentDelta1 = shapeOfLower.Vector * dt;
            ep = pointOfLowerRight + endentDelta1;
          }
          else
          {
            Math.Point endentDelta1 = shapeOfLower.Vector * dt;
            ep = pointOfLowerRight - endentDelta1;
          }

          double normalDelta3 = Math.Point.Valvavan(ep - arcs[0].Center, shapeOfLower.Normal);
          double normalDelta4 = Math.Point.Valvavan(ep - arcs[0].Center, shapeOfLower.Vector);

          Math.Point endentDelta2 = shapeOfLower.Vector * normalDelta4;
          Math.Point endentDelta3 = shapeOfLower.Normal * normalDelta3 + endentDelta2;

          arcs[0].Center += endentDelta3;
          if (arcs[0].Radius < 0)
          {
            arcs[0].Radius = -dt;
          }
          else
          {
            arcs[0].Radius = dt;
          }
        }
      }

      // arcRight and circleRight are both built from ridgeArcOutSideLeft and moved into the plane
      // given by m. The later crossing tests then run in XY.
      Math.Circle circle1 = new Math.Circle();
      circle1.Center = ridgeArcOutSideLeft.Center;
      circle1.Radius = System.Math.Abs(ridgeArcOutSideLeft.Radius);
      circle1.Vector = ridgeArcOutSideLeft.Vector;
      circle1.Normal = ridgeArcOutSideLeft.Normal;

      m = Matrix.ToPlane(ridgeArcOutSideLeft.Normal, ridgeArcOutSideLeft.Vector);
      Math.Arc arcRight = ridgeArcOutSideLeft;
      double r = arcRight.Radius;
      // A negative radius is turned positive and its Vector negated, so the XY tests receive a
      // non-negative radius.
      if (r < 0)
      {
        arcRight.Radius = -r;
        arcRight.Vector = -arcRight.Vector;
      }
      Math.Circle circleRight = circle1;
      arcRight *= m;
      circleRight *= m;
      
      // Each of the two arcs is tested against the ridge arc. A circle crossing that lies on both
      // arcs means the curve hits the ridge, and okflag is cleared.
      for (int i = 0; i < 2; ++i)
      {
        Math.Circle circle2 = new Math.Circle();
        circle2.Center = arcs[i].Center;
        circle2.Radius = System.Math.Abs(arcs[i].Radius);
        circle2.Vector = arcs[i].Vector;
        circle2.Normal = arcs[i].Normal;

        var arcLeft = arcs[i];
        if (arcLeft.Radius < 0)
        {
          arcLeft.Radius = -arcLeft.Radius;
          arcLeft.Vector = -arcLeft.Vector;
        }
        var circleLeft = circle2;

        arcLeft *= m;
        circleLeft *= m;

        foreach (Math.Point p in circleRight.GetCrossPointXY(circleLeft))
        {
          if (arcLeft.IsOnLineXY(p) && arcRight.IsOnLineXY(p))
          {
            okflag = false;
          }
        }
      }

      var left = arcs[1].S;
      var right = arcs[0].E;

      // When the arcs do not meet, the straight piece joining them is checked against the same
      // ridge arc.
      if (!right.IsNear(left))
      {
        var arcR = arcs[0];
        var arcL = arcs[1];
        arcR *= m;
        arcL *= m;

        Math.Point s1p = arcL.S;
        Math.Point se1p = arcR.E;

        foreach (Math.Point p in circleRight.GetCrossPointXY(se1p, s1p))
        {
          if (Math.Line.IsOnLineXY(arcR.E, arcL.S, p) && arcRight.IsOnLineXY(p))
          {
            okflag = false;
          }
        }

        var end = arcs[0].E;

        // A joining piece with near-zero Normal extent cannot be used, so the hopper outline is
        // returned at once.
        if (Calc.IsNearZero(Math.Point.Valvavan(arcs[1].S - end, shapeOfLower.Normal)))
        {
          okflag = false;
          return GetMainDuctRightPointsHopper(
            divideSetting,
            shapeOfLower,
            attachOfRight,
            widthOfLowerRight,
            straightOfLowerRight,
            attachOfLeft,
            widthOfLowerLeft,
            straightOfLowerLeft,
            centerOfUpper,
            widthOfUpper,
            heightOfUpper,
            straightOfUpper,
            centerOfRight,
            widthOfRight,
            heightOfRight,
            angleOfRight,
            straightOfRight,
            ridgeArcOutSideRight,
            ridgeArcOutSideRightPoints,
            centerOfLeft,
            widthOfLeft,
            heightOfLeft,
            angleOfLeft,
            straightOfLeft,
            ridgeArcOutSideLeft,
            ridgeArcOutSideLeftPoints,
            ref slantingStartPoint,
            ref slantingEndPoint,
            ref straight,
            ref okflag);
        }
      }

      // Final fallback for a clash found by the crossing tests above.
      if (!okflag)
      {
        return GetMainDuctRightPointsHopper(
          divideSetting,
          shapeOfLower,
          attachOfRight,
          widthOfLowerRight,
          straightOfLowerRight,
          attachOfLeft,
          widthOfLowerLeft,
          straightOfLowerLeft,
          centerOfUpper,
          widthOfUpper,
          heightOfUpper,
          straightOfUpper,
          centerOfRight,
          widthOfRight,
          heightOfRight,
          angleOfRight,
          straightOfRight,
          ridgeArcOutSideRight,
          ridgeArcOutSideRightPoints,
          centerOfLeft,
          widthOfLeft,
          heightOfLeft,
          angleOfLeft,
          straightOfLeft,
          ridgeArcOutSideLeft,
          ridgeArcOutSideLeftPoints,
          ref slantingStartPoint,
          ref slantingEndPoint,
          ref straight,
          ref okflag);
      }

      PointArray points = new PointArray();

      Math.Point startPoint = shapeOfLower.Vector * lowerWidth * 0.5;
      Math.Point startOfLeft = pointOfLower + startPoint;

      // The outline always begins at the lower right end, half lowerWidth along Vector from
      // pointOfLower.
      points.Add(startOfLeft);

      // When delta is near zero, only the straight end points are added.
      if (!Calc.IsNearZero(delta))
      {
        if (!doubleCurve)
        {
          // The single-curve case reuses the precomputed ridge points up to arcs[0].E's Normal
          // station, then adds the points of arcs[1].
          double transPointX = Math.Point.Valvavan(arcs[0].E - pointOfLower, shapeOfLower.Normal);
          for (int j = 0; j < ridgeArcOutSideRightPoints.Count; ++j)
          {
            Math.Point p = ridgeArcOutSideRightPoints[j];
            if (Math.Point.Valvavan(p - pointOfLower, shapeOfLower.Normal) > transPointX)
            {
              break;
            }
            points.Add(p);
          }
          var temp = arcs[1].Divide(divideSetting);

          Math.Point outPoint1 = arcs[1].S;
          // If the last ridge point already matches arcs[1].S, the first divided point is dropped
          // so it is not repeated. Otherwise arcs[0].E is inserted to close the gap.
          if (points[points.Count - 1].IsNear(outPoint1))
          {
            temp.RemoveAt(0);
          }
          else
          {
            Math.Point outPoint = arcs[0].E;
            temp.Insert(0, outPoint);
          }
          points.Add(temp);
        }
        else
        {
          points.Add(arcs[0].Divide(divideSetting));
          Math.Point arcPoint30 = arcs[1].S;
          Math.Point arcPoint29 = arcs[0].E;

          // When the two arcs meet, the last point of arcs[0] is removed because arcs[1] starts
          // there.
          if (arcPoint29.IsNear(arcPoint30))
          {
            points.RemoveAt(points.Count - 1);
          }
          points.Add(arcs[1].Divide(divideSetting));
        }
      }

      Math.Point deltaOfEnd = shapeOfLower.Vector * widthOfUpper * 0.5;

      Math.Point endOfRight = pointOfUpperRight + deltaOfEnd;

      points.Add(endOfRight);

      // When straightOfUpper is zero, pointOfUpperRight equals centerOfUpper, so this second point
      // would repeat endOfRight and is skipped.
      if (straightOfUpper != 0)
      {
        Math.Point pointOfUpperRightStart = shapeOfLower.Vector * widthOfUpper * 0.5;
        Math.Point pointOfUpperRightEnd = centerOfUpper + pointOfUpperRightStart;

        points.Add(pointOfUpperRightEnd);
      }

      if (straight)
      {

        // In the straight case, the slanting line runs from shapeOfLower.Right along Normal by the
        // Normal distance to pointOfUpperRight. Otherwise it spans the curve's two arc ends.
        var delta1 = Math.Point.Valvavan(pointOfUpperRight - shapeOfLower.Center, shapeOfLower.Normal);

        slantingStartPoint = shapeOfLower.Right;

        Math.Point a = shapeOfLower.Normal  * delta1;
        slantingEndPoint = shapeOfLower.Right + a;
      }
      else
      {
        slantingStartPoint = arcs[0].S;
        slantingEndPoint = arcs[1].E;
      }

      return points;
    }

    /// <summary>
    /// Adds one vertex per point, moved along shapeOfLower.YVector to the top surface when isTop is
    /// true, otherwise to the bottom. The surface height is taken from the band, between the
    /// stations of arcOfLower and arcOfUpper, that the point falls in.
    /// </summary>
    private static void AddMeshMainDuct_AddScurveVertex(Math.Mesh mesh, Math.Rectangle shapeOfLower, Math.Point centerOfUpper, double heightOfUpper, Math.Arc arcOfLower, Math.Arc arcOfUpper, PointArray points, bool isTop)
    {
      double delta;
      Matrix m1;

      // pd1 to pd4 are the Normal stations of both arcs' ends. The chain below tests them in
      // order, so a point falls into the first band whose bound exceeds it.
      double pd1 = Math.Point.Valvavan(arcOfLower.S - shapeOfLower.Center, shapeOfLower.Normal);

      double pd2 = Math.Point.Valvavan(arcOfLower.E - shapeOfLower.Center, shapeOfLower.Normal);

      double pd3 = Math.Point.Valvavan(arcOfUpper.S - shapeOfLower.Center, shapeOfLower.Normal);

      double pd4 = Math.Point.Valvavan(arcOfUpper.E - shapeOfLower.Center, shapeOfLower.Normal);

      for (int i = 0; i < points.Count; ++i)
      {
        // A point at the lower center's station goes straight to shapeOfLower.Top or Bottom.
        if (Calc.IsNearZero(Math.Point.Valvavan(points[i] - shapeOfLower.Center, shapeOfLower.Normal)))
        {
          delta = isTop ? Math.Point.Valvavan(shapeOfLower.Top - points[i], shapeOfLower.YVector) : Math.Point.Valvavan(shapeOfLower.Bottom - points[i], shapeOfLower.YVector);

          Math.Point p2 = shapeOfLower.YVector * delta;

          mesh.AddVertex((PointF)(points[i] + p2));
        }
        else if (Calc.IsNearZero(Math.Point.Valvavan(points[i] - centerOfUpper, shapeOfLower.Normal)))
        {
          // A point at the upper center's station goes half heightOfUpper above or below
          // centerOfUpper.
          delta = isTop ? Math.Point.Valvavan(centerOfUpper + shapeOfLower.YVector * heightOfUpper * 0.5 - points[i], shapeOfLower.YVector) : Math.Point.Valvavan(centerOfUpper - shapeOfLower.YVector * heightOfUpper * 0.5 - points[i], shapeOfLower.YVector);
          
          Math.Point p2 = shapeOfLower.YVector * delta;

          mesh.AddVertex((PointF)(points[i] + p2));
        }
        else
        {

          Math.Point p1 = points[i];
          Math.Point plusVector = shapeOfLower.YVector;
          Math.Point ct1 = shapeOfLower.Center;
          Math.Point ct2 = centerOfUpper;
          Math.Arc arcs1 = arcOfLower;
          Math.Arc arcs2 = arcOfUpper;

          m1 = Matrix.ToPlane(shapeOfLower.Vector, shapeOfLower.Normal);
          var m2 = Matrix.FromPlane(shapeOfLower.Vector, shapeOfLower.Normal);

          // Copies are multiplied by m1 so the XY crossing routines can run. points[i] itself
          // stays unchanged, and each crossing is multiplied by m2 before being measured against
          // it.
          p1 *= m1;
          plusVector *= m1;
          ct1 *= m1;
          ct2 *= m1;
          arcs1 *= m1;
          arcs2 *= m1;

          delta = Math.Point.Valvavan(points[i] - shapeOfLower.Center, shapeOfLower.Normal);
          // Before the lower arc, the surface follows the line from the lower center to arcs1.S.
          // If that crossing fails, Top or Bottom is used.
          if (delta < pd1)
          {
            Math.Point cp = new Math.Point();
            if (Math.Line.GetCrossPointXY(ct1, arcs1.S, p1, p1 + plusVector, ref cp))
            {
              cp *= m2;
              delta = Math.Point.Valvavan(cp - points[i], shapeOfLower.YVector);
            }
            else
            {
              delta = isTop ? Math.Point.Valvavan(shapeOfLower.Top - points[i], shapeOfLower.YVector) : Math.Point.Valvavan(shapeOfLower.Bottom - points[i], shapeOfLower.YVector);
            }
          }
          else if (delta < pd2)
          {
            // Inside the lower arc's band, the first crossing of the arc with the vertical through
            // the point is used.
            PointArray cpa = arcs1.GetCrossPointXY(p1, p1 + plusVector);
            if (cpa.Count > 0)
            {
              Math.Point cp = cpa[0];
              cp *= m2;
              delta = Math.Point.Valvavan(cp - points[i], shapeOfLower.YVector);
            }
            else
            {
              delta = isTop ? Math.Point.Valvavan(shapeOfLower.Top - points[i], shapeOfLower.YVector) : Math.Point.Valvavan(shapeOfLower.Bottom - points[i], shapeOfLower.YVector);
            }
          }
          else if (delta < pd3)
          {
            Math.Point cp = new Math.Point();
            if (Math.Line.GetCrossPointXY(arcs2.S, arcs1.E, p1, p1 + plusVector, ref cp))
            {
              cp *= m2;
              delta = Math.Point.Valvavan(cp - points[i], shapeOfLower.YVector);
            }
            else
            {
              // Between the arcs, a failed crossing adds no vertex at all, so the mesh can get
              // fewer vertices than there are points.
              continue;
            }
          }
          else if (delta < pd4)
          {
            PointArray cpa = arcs2.GetCrossPointXY(p1, p1 + plusVector);
            if (cpa.Count > 0)
            {
              Math.Point cp = cpa[0];
              
              cp *= m2;
              delta = Math.Point.Valvavan(cp - points[i], shapeOfLower.YVector);
            }
            else
            {
              delta = isTop ? Math.Point.Valvavan(centerOfUpper + shapeOfLower.YVector * heightOfUpper * 0.5 - points[i], shapeOfLower.YVector) : Math.Point.Valvavan(centerOfUpper - shapeOfLower.YVector * heightOfUpper * 0.5 - points[i], shapeOfLower.YVector);
            }
          }
          else
          {
            Math.Point cp = new Math.Point();
            // Past the upper arc, the surface follows the line from arcs2.E to the upper center.
            // If that fails, it falls back to the upper half height.
            if (Math.Line.GetCrossPointXY(ct2, arcs2.E, p1, p1 + plusVector, ref cp))
            {
              cp *= m2;
              delta = Math.Point.Valvavan(cp - points[i], shapeOfLower.YVector);
            }
            else
            {
              delta = isTop ? Math.Point.Valvavan(centerOfUpper + shapeOfLower.YVector * heightOfUpper * 0.5 - points[i], shapeOfLower.YVector) : Math.Point.Valvavan(centerOfUpper - shapeOfLower.YVector * heightOfUpper * 0.5 - points[i], shapeOfLower.YVector);
            }
          }

          // delta is the Valvavan gap from the point to its surface point, and the vertex is the
          // point moved by that amount along YVector.
          Math.Point p2 = shapeOfLower.YVector * delta;

          mesh.AddVertex((PointF)(points[i] + p2));
        }
      }
    }
    #endregion
  }
}
