/*
 * Builds the left-side outline of a duct between a lower rectangle and an upper opening as a
 * PointArray, joining the two with a pair of arcs when their left edges are offset. One arc is
 * taken from a ridge arc and trimmed, and the second is formed by reflecting its center through
 * the first arc's E point. Both arcs are then shifted and resized to fit between lowerCenter and
 * the upper level. Any failed geometric check clears okflag and hands every argument to
 * GetMainDuctLeftPointsHopper instead. The ref outputs slantingStartPoint, slantingEndPoint and
 * straight are set on the way.
 */
using System;
using ValleLia.Math;

namespace ValleLia.Primitives {
  public partial class DuctPartsCreator {
    /// <summary>
    /// okflag is both input and output: it must be true on entry, or the check before the point
    /// building returns the Hopper result at once; straight and the slanting points are overwritten
    /// whenever this method returns its own array.
    /// </summary>
    static PointArray GetMainDuctLeftPointsScurve(DivideSetting divideSetting, Math.Rectangle shapeOfLower, bool attachOfRight, double widthOfLowerRight, double straightOfLowerRight, bool attachOfLeft, double widthOfLowerLeft, double straightOfLowerLeft, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double straightOfUpper, Math.Point centerOfRight, double widthOfRight, double heightOfRight, double angleOfRight, double straightOfRight, Math.Arc ridgeArcOutSideRight, PointArray ridgeArcOutSideRightPoints, Math.Point centerOfLeft, double widthOfLeft, double heightOfLeft, double angleOfLeft, double straightOfLeft, Math.Arc ridgeArcOutSideLeft, PointArray ridgeArcOutSideLeftPoints, ref Math.Point slantingStartPoint, ref Math.Point slantingEndPoint, ref bool straight, ref bool okflag) {
      double widtharc = 0;
      // widtharc is filled through ref by GetPointOfLowerCenter and is then used as the width at
      // lowerCenter, so lowerCenter minus half widtharc along Vector is the lower left point.
      Math.Point lowerCenter = GetPointOfLowerCenter(shapeOfLower, attachOfRight, widthOfLowerRight, attachOfLeft, widthOfLowerLeft, widthOfUpper, widthOfRight, widthOfLeft, ref widtharc);
      Math.Point farest = -shapeOfLower.Vector;
      // vectorChange is the Valvavan of the offset from the lower left point to the upper left
      // point (centerOfUpper less half widthOfUpper) against −Vector; its sign picks isUp, and
      // near zero means no curve is needed.
      double vectorChange = Math.Point.Valvavan(centerOfUpper - (shapeOfLower.Vector * widthOfUpper * 0.5) - (lowerCenter - (shapeOfLower.Vector * widtharc * 0.5)), farest);
      double addedAngle = 0;
      bool bchangeEnd = false;
      bool isUp = vectorChange > 0;
      // Slot 0 holds the first arc and slot 1 holds the arc derived from it; every later step
      // edits these two in place.
      var lastValue = new Math.Arc[2];
      straight = ValleLia.Math.Calc.IsNearZero(vectorChange);
      Math.Rectangle shapeOfLeft = GetShapeOfLeft(shapeOfLower, centerOfLeft, widthOfLeft, heightOfLeft, angleOfLeft);
      // The left shape counts as attached when its Right point sits within 0.001 of the lower left
      // point, measured against −Vector.
      bool bLeftAttach = Math.Point.Valvavan(shapeOfLeft.Right - (lowerCenter - (shapeOfLower.Vector * widtharc * 0.5)), -shapeOfLower.Vector) < 0.001;
      Math.Rectangle shapeOfRight = GetShapeOfRight(shapeOfLower, centerOfRight, widthOfRight, heightOfRight, angleOfRight);
      // Without a right attachment, bRightAttach simply repeats bLeftAttach, so the "both
      // attached" test below reduces to the left test alone.
      bool bRightAttach = attachOfRight ? Math.Point.Valvavan(shapeOfRight.Left - (lowerCenter + (shapeOfLower.Vector * widtharc * 0.5)), shapeOfLower.Vector) < 0.001 : bLeftAttach;
      // Edges in line: the left ridge arc is kept but its sweep is set to 0, which adds no curve.
      if(straight) {
        lastValue[0] = ridgeArcOutSideLeft;
        lastValue[0].SweepAngle = 0;
      } else if(attachOfLeft && isUp) {
        // An up-offset beside an attached left shape cannot be curved, so this case falls back to
        // the Hopper layout.
        if(bLeftAttach) {
          okflag = false;
        } else {
          lastValue[0] = ridgeArcOutSideLeft;
          double tLeftR = System.Math.Abs(lastValue[0].Radius);
          double tLeftLength = tLeftR - vectorChange * 0.5;
          // The arc is trimmed to the angle whose cosine is (R − vectorChange/2)/R. For example, R
          // = 10 and vectorChange = 4 give acos(0.8) ≈ 36.87°. A ratio outside ±1 yields NaN, and
          // the next check then clears okflag.
          double tLeftAngle = System.Math.Acos(tLeftLength / tLeftR);
          double tLeftDegreeAngle = Angle.ToDegree(tLeftAngle);
          if(System.Math.Abs(tLeftLength) > System.Math.Abs(tLeftR)) {
            okflag = false;
          }
          double ridgeAngle = System.Math.Abs(ridgeArcOutSideLeft.SweepAngle);
          // The angle cannot exceed the ridge sweep; the excess is kept in addedAngle and later
          // moves the second arc. For example, 36.87° against a 30° sweep leaves 6.87°.
          if(tLeftDegreeAngle > ridgeAngle) {
            addedAngle = tLeftDegreeAngle - ridgeAngle;
            tLeftDegreeAngle = ridgeAngle;
          }
          // The sweep's original sign, and so its direction, is kept while its size is replaced.
          if(lastValue[0].SweepAngle < 0) {
            lastValue[0].SweepAngle = -tLeftDegreeAngle;
          } else {
            lastValue[0].SweepAngle = tLeftDegreeAngle;
          }
        }
      } else {
        if(bLeftAttach && bRightAttach) {
          okflag = false;
        } else {
          if(isUp) {
            // The sign is made negative here so that R + vectorChange/2 below is always less than
            // R.
            vectorChange = -vectorChange;
          }
          if(!attachOfRight) {
            // With nothing on the right, the left ridge arc is mirrored: its center moves 2|R|
            // along Vector, its start turns by 180° and its sweep is negated.
            lastValue[0] = ridgeArcOutSideLeft;
            Math.Point tSDomi = shapeOfLower.Vector * System.Math.Abs(lastValue[0].Radius) * 2;
            lastValue[0].Center += tSDomi;
            lastValue[0].StartAngle += 180;
            lastValue[0].SweepAngle = -lastValue[0].SweepAngle;
          } else {
            lastValue[0] = ridgeArcOutSideRight;
            // The right ridge arc is widened by widtharc while its radius sign is kept. For
            // example, a radius of −20 with widtharc 5 becomes −25.
            double tSDomi2 = lastValue[0].Radius;
            if(tSDomi2 < 0) {
              lastValue[0].Radius = tSDomi2 - widtharc;
            } else {
              lastValue[0].Radius = tSDomi2 + widtharc;
            }
          }
          double tLeftR = System.Math.Abs(lastValue[0].Radius);
          // For example, R = 10 with vectorChange = −4 gives 8/10, the same 36.87° as in the other
          // branch.
          double tLeftLength = vectorChange * 0.5 + tLeftR;
          double tLeftAngle = System.Math.Acos(tLeftLength / tLeftR);
          double tLeftDegreeAngle = Angle.ToDegree(tLeftAngle);
          if(System.Math.Abs(tLeftLength) > System.Math.Abs(tLeftR)) {
            okflag = false;
          }
          double ridgeAngle = System.Math.Abs(lastValue[0].SweepAngle);
          if(tLeftDegreeAngle > ridgeAngle) {
            addedAngle = tLeftDegreeAngle - ridgeAngle;
            tLeftDegreeAngle = ridgeAngle;
          }
          if(lastValue[0].SweepAngle < 0) {
            lastValue[0].SweepAngle = -tLeftDegreeAngle;
          } else {
            lastValue[0].SweepAngle = tLeftDegreeAngle;
          }
          // For an up-offset the arc is turned back by 180° and its center is moved 2|R| against
          // Vector, undoing the mirror so that it rises on the left side.
          if(isUp) {
            lastValue[0].StartAngle += 180;
            lastValue[0].SweepAngle = -lastValue[0].SweepAngle;
            Math.Point tSDomi = shapeOfLower.Vector * System.Math.Abs(lastValue[0].Radius) * 2;
            lastValue[0].Center -= tSDomi;
          }
          // bchangeEnd marks arcs built in this branch, which still need shifting along Normal
          // further down.
          bchangeEnd = true;
        }
      }
      // Checked here before slot 1 is built from slot 0, so an arc with a NaN sweep is never used.
      if(!okflag) {
        return GetMainDuctLeftPointsHopper(divideSetting, shapeOfLower, attachOfRight, widthOfLowerRight, straightOfLowerRight, attachOfLeft, widthOfLowerLeft, straightOfLowerLeft, centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, centerOfRight, widthOfRight, heightOfRight, angleOfRight, straightOfRight, ridgeArcOutSideRight, ridgeArcOutSideRightPoints, centerOfLeft, widthOfLeft, heightOfLeft, angleOfLeft, straightOfLeft, ridgeArcOutSideLeft, ridgeArcOutSideLeftPoints, ref slantingStartPoint, ref slantingEndPoint, ref straight, ref okflag);
      }
      lastValue[1] = lastValue[0];
      // Slot 1's center becomes 2·E − C: the first center reflected through slot 0's E point, so
      // both centers lie the same distance from E on opposite sides.
      Math.Point distance = lastValue[1].E - lastValue[1].Center;
      Math.Point tmp = lastValue[1].E + distance;
      lastValue[1].Center = tmp;
      // When the trim clipped the angle, the leftover rise is spread over the side angle: the
      // offset along Normal is |vectorLengthChange| / tan(angle). For example, 3 at 45° gives 3.
      if(addedAngle != 0) {
        double tAngle = isUp ? angleOfLeft : angleOfRight;
        var tFarestPoint = -shapeOfLower.Vector;
        Math.Point tPoint2 = lastValue[1].S;
        double tValvavan = Math.Point.Valvavan(lastValue[1].E - tPoint2, tFarestPoint);
        double vectorLengthChange = vectorChange - (tValvavan * 2);
        double lengthChange = System.Math.Abs(vectorLengthChange) / System.Math.Tan(Angle.ToRadian(tAngle));
        Math.Point lengthChange2 = shapeOfLower.Normal * lengthChange;
        Math.Point vectorLengthChange2 = -shapeOfLower.Vector * vectorLengthChange + lengthChange2;
        lastValue[1].Center += vectorLengthChange2;
      }
      // Reversing Vector, moving the start by the sweep and negating the sweep makes the arc run
      // back over the same span of angles.
      lastValue[1].Vector.Reverse();
      lastValue[1].StartAngle += lastValue[1].SweepAngle;
      lastValue[1].SweepAngle = -lastValue[1].SweepAngle;
      double tCHeight = straightOfUpper;
      // tTemp2 is the upper level, found by moving straightOfUpper back from centerOfUpper along
      // Normal; the curve has to end there.
      Math.Point tTemp2 = centerOfUpper - (shapeOfLower.Normal * tCHeight);
      // Only arcs from the widened or mirrored branch are moved. Both centers shift by the same
      // Normal amount, so their join is kept, and slot 0's S is brought level with lowerCenter
      // (up) or slot 1's E with tTemp2 (down).
      if(bchangeEnd) {
        double tNorDomi;
        if(isUp) {
          Math.Point tPoint2 = lastValue[0].S;
          tNorDomi = Math.Point.Valvavan(lowerCenter - tPoint2, shapeOfLower.Normal);
        } else {
          Math.Point tPoint2 = lastValue[1].E;
          tNorDomi = Math.Point.Valvavan(tTemp2 - tPoint2, shapeOfLower.Normal);
        }
        Math.Point tNorDomi2 = shapeOfLower.Normal * tNorDomi;
        lastValue[0].Center += tNorDomi2;
        Math.Point tNorDomi3 = shapeOfLower.Normal * tNorDomi;
        lastValue[1].Center += tNorDomi3;
        Math.Point tPoint = lastValue[0].S;
        double tTemp = Math.Point.Valvavan(lastValue[1].E - tPoint, shapeOfLower.Normal);
        double tDomi = Math.Point.Valvavan(tTemp2 - lowerCenter, shapeOfLower.Normal);
        // When the pair now spans more along Normal than the room between lowerCenter and tTemp2,
        // both centers move by half the difference. Which sign is used depends on the side the
        // earlier shift measured.
        if(tTemp > tDomi) {
          double tLeftR;
          if(isUp) {
            tLeftR = Math.Point.Valvavan(lastValue[1].E - tTemp2, shapeOfLower.Normal);
          } else {
            tLeftR = Math.Point.Valvavan(lastValue[0].S - lowerCenter, shapeOfLower.Normal);
          }
          double tRightR = tLeftR < 0 ? tTemp - tDomi : tDomi - tTemp;
          Math.Point tLDomi = shapeOfLower.Normal * tRightR * 0.5;
          lastValue[0].Center += tLDomi;
          Math.Point tLDomi2 = shapeOfLower.Normal * tRightR * 0.5;
          lastValue[1].Center += tLDomi2;
        }
      }
      // Slot 1 still ends past the upper level, so it is refitted. A line from its S point along
      // tUDomi is intersected with the Normal line through the upper left point, which gives a
      // corner angle.
      if(Math.Point.Valvavan(lastValue[1].E - tTemp2, shapeOfLower.Normal) > 0.001) {
        Math.Point tHDomi = shapeOfLower.Vector * widthOfUpper * 0.5;
        Math.Point tTemp = tTemp2 - tHDomi;
        var tRDomi = new Math.Line();
        Math.Point tUDomi;
        if(isUp) {
          tUDomi = Math.Point.Cross(lastValue[1].Center - lastValue[1].S, shapeOfLower.YVector).UnitVector();
        } else {
          tUDomi = Math.Point.Cross(lastValue[1].S - lastValue[1].Center, shapeOfLower.YVector).UnitVector();
        }
        double tAngle = tUDomi.Angle(shapeOfLower.Normal);
        Math.Point tMDomi = tTemp + shapeOfLower.Normal;
        Math.Point tDDomi = lastValue[1].S + tUDomi;
        if(Math.Line.GetCrossPoint(lastValue[1].S, tDDomi, tTemp, tMDomi, ref tRDomi)) {
          Math.Point middle = tRDomi.Middle;
          double tHeight = Math.Point.Valvavan(tTemp2 - middle, shapeOfLower.Normal);
          // With no height left between the intersection and the upper level, no arc fits, so the
          // Hopper layout is used.
          if(tHeight < 0.001) {
            return GetMainDuctLeftPointsHopper(divideSetting, shapeOfLower, attachOfRight, widthOfLowerRight, straightOfLowerRight, attachOfLeft, widthOfLowerLeft, straightOfLowerLeft, centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, centerOfRight, widthOfRight, heightOfRight, angleOfRight, straightOfRight, ridgeArcOutSideRight, ridgeArcOutSideRightPoints, centerOfLeft, widthOfLeft, heightOfLeft, angleOfLeft, straightOfLeft, ridgeArcOutSideLeft, ridgeArcOutSideLeftPoints, ref slantingStartPoint, ref slantingEndPoint, ref straight, ref okflag);
          }
          // This is the tangent length of a fillet: height / tan(angle/2). For example, a height
          // of 10 at 90° gives 10. It is used both as the new radius, with its sign kept, and as
          // the offset along Vector for the new center.
          double tPositions = tHeight / System.Math.Tan(Angle.ToRadian(tAngle * 0.5));
          Math.Point tPoint2;
          if(isUp) {
            tPoint2 = tTemp + shapeOfLower.Vector * tPositions;
          } else {
            tPoint2 = tTemp - shapeOfLower.Vector * tPositions;
          }
          double tChangeHeight = Math.Point.Valvavan(tPoint2 - lastValue[1].Center, shapeOfLower.Normal);
          double tChangeHeight2 = Math.Point.Valvavan(tPoint2 - lastValue[1].Center, shapeOfLower.Vector);
          Math.Point tChangeHeight3 = shapeOfLower.Vector * tChangeHeight2;
          Math.Point tChangeHeight4 = shapeOfLower.Normal * tChangeHeight + tChangeHeight3;
          // The center is moved by the Normal and Vector components of tPoint2 minus the center.
          lastValue[1].Center += tChangeHeight4;
          lastValue[1].Radius = lastValue[1].Radius < 0 ? -tPositions : tPositions;
        }
      }
      Math.Point tTopStart = lastValue[0].S;
      // This mirrors the refit above for slot 0 against lowerCenter, except that no small-height
      // fallback is applied here.
      if(Math.Point.Valvavan(lowerCenter - tTopStart, shapeOfLower.Normal) > 0.001) {
        Math.Point tLDomi = shapeOfLower.Vector * widtharc * 0.5;
        Math.Point tTemp = lowerCenter - tLDomi;
        var tRDomi = new Math.Line();
        Math.Point tUDomi;
        if(isUp) {
          tUDomi = Math.Point.Cross(lastValue[0].E - lastValue[0].Center, shapeOfLower.YVector).UnitVector();
        } else {
          tUDomi = Math.Point.Cross(lastValue[0].Center - lastValue[0].E, shapeOfLower.YVector).UnitVector();
        }
        double tAngle = tUDomi.Angle(shapeOfLower.Normal);
        Math.Point tMDomi = tTemp + shapeOfLower.Normal;
        Math.Point tDDomi = lastValue[0].E + tUDomi;
        if(Math.Line.GetCrossPoint(lastValue[0].E, tDDomi, tTemp, tMDomi, ref tRDomi)) {
          Math.Point middle = tRDomi.Middle;
          double tHeight = Math.Point.Valvavan(middle - lowerCenter, shapeOfLower.Normal);
          double tPositions = tHeight / System.Math.Tan(Angle.ToRadian(tAngle * 0.5));
          Math.Point tPoint2;
          if(isUp) {
            tPoint2 = tTemp - shapeOfLower.Vector * tPositions;
          } else {
            tPoint2 = tTemp + shapeOfLower.Vector * tPositions;
          }
          double tChangeHeight = Math.Point.Valvavan(tPoint2 - lastValue[0].Center, shapeOfLower.Normal);
          double tChangeHeight2 = Math.Point.Valvavan(tPoint2 - lastValue[0].Center, shapeOfLower.Vector);
          Math.Point tChangeHeight3 = shapeOfLower.Vector * tChangeHeight2;
          Math.Point tChangeHeight4 = shapeOfLower.Normal * tChangeHeight + tChangeHeight3;
          lastValue[0].Center += tChangeHeight4;
          lastValue[0].Radius = lastValue[0].Radius < 0 ? -tPositions : tPositions;
        }
      }
      var tRArc = new Math.Circle();
      tRArc.Center = ridgeArcOutSideRight.Center;
      tRArc.Radius = System.Math.Abs(ridgeArcOutSideRight.Radius);
      tRArc.Vector = ridgeArcOutSideRight.Vector;
      tRArc.Normal = ridgeArcOutSideRight.Normal;
      // Everything is projected with the right ridge arc's plane matrix so that crossings can be
      // tested in XY. A negative radius is made positive by flipping Vector before testing.
      Matrix tMatrix = Matrix.ToPlane(ridgeArcOutSideRight.Normal, ridgeArcOutSideRight.Vector);
      Math.Arc tARight = ridgeArcOutSideRight;
      if(tARight.Radius < 0) {
        tARight.Radius = -tARight.Radius;
        Math.Point tTemp = -tARight.Vector;
        tARight.Vector = tTemp;
      }
      tRArc = tRArc * tMatrix;
      tARight *= tMatrix;
      for(int i = 0; i < 2; i++) {
        var tLeft = new Math.Circle();
        tLeft.Center = lastValue[i].Center;
        tLeft.Radius = System.Math.Abs(lastValue[i].Radius);
        tLeft.Vector = lastValue[i].Vector;
        tLeft.Normal = lastValue[i].Normal;
        Math.Arc tLeft2 = lastValue[i];
        if(tLeft2.Radius < 0) {
          tLeft2.Radius = -tLeft2.Radius;
          tLeft2.Vector = -tLeft2.Vector;
        }
        Math.Circle tRight = tLeft;
        tLeft2 *= tMatrix;
        tRight *= tMatrix;
        // Any circle crossing that lies on both the trimmed arc and the right ridge arc means the
        // left curve cuts the right side, which is rejected.
        foreach(Math.Point tTemp in tRArc.GetCrossPointXY(tRight)) {
          if(tLeft2.IsOnLineXY(tTemp) && tARight.IsOnLineXY(tTemp)) {
            okflag = false;
          }
        }
      }
      Math.Point tLeftStart = lastValue[1].S;
      // When the two arcs do not meet, the straight piece between them is checked against the
      // right ridge arc too. A piece with no Normal extent is also rejected.
      if(!(lastValue[0].E.IsNear(tLeftStart))) {
        Math.Arc tLeft = lastValue[0];
        Math.Arc tRight = lastValue[1];
        tLeft *= tMatrix;
        tRight *= tMatrix;
        Math.Point tPoint2 = tRight.S;
        Math.Point tPoint = tLeft.E;
        foreach(Math.Point tTemp in tRArc.GetCrossPointXY(tPoint, tPoint2)) {
          Math.Point tPoint3 = tRight.S;
          if(Math.Line.IsOnLineXY(tLeft.E, tPoint3, tTemp) && tARight.IsOnLineXY(tTemp)) {
            okflag = false;
          }
        }
        if(Calc.IsNearZero(Math.Point.Valvavan(lastValue[1].S - lastValue[0].E, shapeOfLower.Normal))) {
          okflag = false;
        }
      }
      if(!okflag) {
        return GetMainDuctLeftPointsHopper(divideSetting, shapeOfLower, attachOfRight, widthOfLowerRight, straightOfLowerRight, attachOfLeft, widthOfLowerLeft, straightOfLowerLeft, centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, centerOfRight, widthOfRight, heightOfRight, angleOfRight, straightOfRight, ridgeArcOutSideRight, ridgeArcOutSideRightPoints, centerOfLeft, widthOfLeft, heightOfLeft, angleOfLeft, straightOfLeft, ridgeArcOutSideLeft, ridgeArcOutSideLeftPoints, ref slantingStartPoint, ref slantingEndPoint, ref straight, ref okflag);
      }
      var tPointArray = new PointArray();
      Math.Point sstart = shapeOfLower.Vector * widtharc * 0.5;
      Math.Point topleftpoint = lowerCenter - sstart;
      tPointArray.Add(topleftpoint);
      // When vectorChange is near zero, which matches straight, only the corner points are
      // emitted.
      if(!ValleLia.Math.Calc.IsNearZero(vectorChange)) {
        if(!bchangeEnd) {
          double tTemp = Math.Point.Valvavan(lastValue[0].E - lowerCenter, shapeOfLower.Normal);
          // The left ridge points are copied up to slot 0's E level along Normal, stopping at the
          // first point beyond it; this relies on the points being ordered upward.
          for(int i = 0; i < ridgeArcOutSideLeftPoints.Count; i++) {
            Math.Point tRidgePoint = ridgeArcOutSideLeftPoints[i];
            double tTemp3 = Math.Point.Valvavan(tRidgePoint - lowerCenter, shapeOfLower.Normal);
            if(tTemp3 > tTemp) {
              break;
            }
            tPointArray.Add(tRidgePoint);
          }
          PointArray tLeft = lastValue[1].Divide(divideSetting);
          Math.Point tPoint2 = lastValue[1].S;
          Math.Point tPoint = tPointArray[tPointArray.Count - 1];
          // The first divided point of slot 1 is dropped if it repeats the last copied point;
          // otherwise slot 0's E point is put in front to bridge the gap.
          if(tPoint.IsNear(tPoint2)) {
            tLeft.RemoveAt(0);
          } else {
            Math.Point tPoint3 = lastValue[0].E;
            tLeft.Insert(0, tPoint3);
          }
          tPointArray.Add(tLeft);
        } else {
          tPointArray.Add(lastValue[0].Divide(divideSetting));
          Math.Point tPoint = lastValue[1].S;
          Math.Point tPoint3 = lastValue[0].E;
          if(tPoint3.IsNear(tPoint)) {
            // When the arcs join, the last point of slot 0's division is removed so that the
            // shared point appears only once.
            tPointArray.RemoveAt(tPointArray.Count - 1);
          }
          tPointArray.Add(lastValue[1].Divide(divideSetting));
        }
      }
      Math.Point secondTopY = shapeOfLower.Vector * widthOfUpper * 0.5;
      Math.Point secondTop = tTemp2 - secondTopY;
      tPointArray.Add(secondTop);
      // The top corner is added only when there is an upper straight part, since otherwise it
      // would coincide with secondTop.
      if(straightOfUpper != 0) {
        Math.Point oneTopY = shapeOfLower.Vector * widthOfUpper * 0.5;
        Math.Point oneTop = centerOfUpper - oneTopY;
        tPointArray.Add(oneTop);
      }
      // When straight, the slant runs from the lower rectangle's Left up to the upper level along
      // Normal; otherwise it runs from slot 0's S point to slot 1's E point.
      if(straight) {
        double tTemp = Math.Point.Valvavan(tTemp2 - shapeOfLower.Center, shapeOfLower.Normal);
        slantingStartPoint = shapeOfLower.Left;
        Math.Point sstartChangeNor = shapeOfLower.Normal * tTemp;
        slantingEndPoint = shapeOfLower.Left + sstartChangeNor;
      } else {
        Math.Point tPoint2 = lastValue[0].S;
        slantingStartPoint = tPoint2;
        Math.Point tPoint = lastValue[1].E;
        slantingEndPoint = tPoint;
      }
      return tPointArray;
    }  // GetMainDuctLeftPointsScurve()
  }
}
