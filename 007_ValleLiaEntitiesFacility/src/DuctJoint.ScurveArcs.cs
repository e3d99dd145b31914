/*
 * Builds the two circular arcs of a rectangular-section S-curve duct joint, and supports its
 * layout with point sampling and a cut-sheet length calculation. GetScurveParametersArcs first
 * trims the larger of the lower and upper faces to the smaller one along the bending direction. It
 * then solves a quadratic for the half bend angle and places the lower arc after the lower
 * straight and the upper arc before the upper straight, writing both through ref parameters. The
 * two DividePoints overloads sample an arc or a line into point arrays. SetCardBoardSCurveAngle
 * derives a total length from a safety angle and stores it in data slots 0 and 2 of the joint.
 */
using System;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Databases;

/// <summary>
/// ValleLia.Entities.Facility namespace
/// </summary>
namespace ValleLia.Entities.Facility
{
  /// <summary>
  /// Duct Joint class.
  /// </summary>
  /// <remarks>
  /// Details refer to the development specification.
  /// </remarks>
  public partial class DuctJoint : DuctParts,
    IMeasure, IModifyOnAxis, IDordeNoExport, ISmokeExhaustDiffuser, IIFCExportInsulationThickness
  {
    /// <summary>
    /// Gets the S curve parameter arcs. ※Rectangle(rectangular/round/oval) only
    /// </summary>
    /// <param name="vertical">if set to <c>true</c> is vertical.</param>
    /// <param name="right">if set to <c>true</c> is right.</param>
    /// <param name="shapeOfLower">The shape of lower.</param>
    /// <param name="centerOfUpper">The center of upper.</param>
    /// <param name="widthOfUpper">The width of upper.</param>
    /// <param name="heightOfUpper">The height of upper.</param>
    /// <param name="straightOfLower">The straight of lower.</param>
    /// <param name="straightOfUpper">The straight of upper.</param>
    /// <param name="arcOfLower">The arc of lower.</param>
    /// <param name="arcOfUpper">The arc of upper.</param>
    /// <param name="okflag">if set to <c>true</c> [okflag].</param>
    /// <returns>
    ///   <c>true</c> if the arcs were computed, <c>false</c> otherwise.
    /// </returns>
    bool GetScurveParametersArcs(bool vertical, bool right, Rectangle shapeOfLower,
      Point centerOfUpper, double widthOfUpper, double heightOfUpper,
      double straightOfLower, double straightOfUpper, ref Arc arcOfLower, ref Arc arcOfUpper, ref bool okflag)
    {
      // Valvavan of the center offset against the lower face normal; it is later reduced by both
      // straights to give len.
      double chainsDist = Point.Valvavan(centerOfUpper - shapeOfLower.Center, shapeOfLower.Normal);
      var fittedLower = shapeOfLower;
      // The upper shape gets the upper face's center and size assigned, but its axes come from
      // shapeOfLower, so both faces are handled with one set of axes.
      var shapeOfUpper = shapeOfLower;
      shapeOfUpper.Center = centerOfUpper;
      shapeOfUpper.Width = widthOfUpper;
      shapeOfUpper.Height = heightOfUpper;

      if (vertical)
      {
        // 回転軸はXヘイ
        double heightOfLower = fittedLower.Height;

        // Along the height, the larger face is cut to the smaller one and shifted by half the
        // difference, so one edge stays put. For lower height 400 and upper height 300, offsetY is
        // 50 and fittedLower becomes 300 high. When right is true it moves 50 along YVector, which
        // keeps its top edge at center + 200.
        if (heightOfLower > heightOfUpper)
        {
          double offsetY = (heightOfLower - heightOfUpper) * 0.5;
          fittedLower.Height = heightOfUpper;

          if (right)
          {
            fittedLower.Center += fittedLower.YVector * offsetY;
          }
          else
          {
            fittedLower.Center -= fittedLower.YVector * offsetY;
          }

        }
        else
        {
          // Otherwise the upper face is the one reduced, with the same half-difference shift;
          // equal heights give an offset of 0 and no move.
          double offsetY = (heightOfUpper - heightOfLower) * 0.5;
          shapeOfUpper.Height = heightOfLower;

          if (right)
          {
            shapeOfUpper.Center += shapeOfUpper.YVector * offsetY;
          }

          else
          {
            shapeOfUpper.Center -= shapeOfUpper.YVector * offsetY;
          }
        }
      }
      else
      {
        // 回転軸はYヘイ
        double widthOfLower = fittedLower.Width;
        double widthOfUpperLocal = shapeOfUpper.Width;

        // Same trimming as the vertical case, but along the width and the Vector axis.
        if (widthOfLower > widthOfUpperLocal)
        {
          double offsetX = (widthOfLower - widthOfUpperLocal) * 0.5;
          fittedLower.Width = widthOfUpperLocal;

          if (right)
          {
            fittedLower.Center += fittedLower.Vector * offsetX;
          }
          else
          {
            fittedLower.Center -= fittedLower.Vector * offsetX;
          }
        }
        else
        {
          double offsetX = (widthOfUpperLocal - widthOfLower) * 0.5;
          shapeOfUpper.Width = widthOfLower;

          if (right)
          {
            shapeOfUpper.Center += shapeOfUpper.Vector * offsetX;
          }
          else
          {
            shapeOfUpper.Center -= shapeOfUpper.Vector * offsetX;
          }
        }
      }

      // len is the part of the face distance that must be bridged by the two arcs once both
      // straight runs are taken off.
      double len = chainsDist - straightOfLower - straightOfUpper;

      Point lowerTangent;
      double fittedLowerSize = 0.0;
      double lowerExternalSize = 0.0;
      double upperExternalSize = 0.0;
      // fittedLowerSize is the trimmed size, while the external sizes are the untrimmed face sizes
      // in the bending direction. lowerTangent is the lower face axis across which the S offsets.
      if (vertical)
      {
        fittedLowerSize = fittedLower.Height;
        lowerExternalSize = shapeOfLower.Height;
        upperExternalSize = heightOfUpper;
        lowerTangent = shapeOfLower.YVector;
      }
      else
      {
        fittedLowerSize = fittedLower.Width;
        lowerExternalSize = shapeOfLower.Width;
        upperExternalSize = widthOfUpper;
        lowerTangent = shapeOfLower.Vector;
      }

      Point normal;
      // normal lies across the bending direction; it orients the arcs and measures any sideways
      // offset of the upper face.
      if (vertical)
      {
        normal = -shapeOfLower.Vector;
      }
      else
      {
        normal = shapeOfLower.YVector;
      }

      Point crossNormal = normal;
      Point upperNormal = shapeOfLower.Normal;
      Point reverseTangent = -lowerTangent;
      Point centerDiff = shapeOfUpper.Center - fittedLower.Center;
      // Signed offset between the trimmed centers along -lowerTangent. Its sign picks which way
      // the S bends, and its size is the rise to climb.
      double uintVecResolve = centerDiff.ComponentsOfVector(reverseTangent);
      // Faces already in line need no S curve, so the method returns false here and leaves okflag
      // as it was.
      if (Calc.IsNearZero(uintVecResolve))
      {
        GC.KeepAlive(this);
        return false;
      }

      double absVecResolve = System.Math.Abs(uintVecResolve);
      double dL = len * 2;
      double minusAbsVecResolve = -absVecResolve;
      double LExLTan = dL * dL;
      double u0 = 0.5;
      double sol1 = -((LExLTan / (minusAbsVecResolve * 4) - absVecResolve) / (upperExternalSize + lowerExternalSize)) * 0.5 - 0.001;
      if (u0 > sol1)
      {
        u0 = sol1;//優先解
        if ((sol1 < 0.5))
        {
          u0 = 0.5;
        }
      }

      // Leading coefficient of the quadratic solved below: absVecResolve minus 4 times u0 times
      // fittedLowerSize. A zero value would divide by zero in M.
      double miExH2 = absVecResolve - u0 * 2 * fittedLowerSize * 2;
      if (Calc.IsNearZero(miExH2))
      {
        okflag = false;
        GC.KeepAlive(this);
        return false;
      }

      // Discriminant of miExH2·M² + dL·M − absVecResolve = 0. A negative value means there is no
      // real half-angle tangent, so the curve cannot be built.
      double discForM = LExLTan - miExH2 * 4 * minusAbsVecResolve;
      if (discForM < 0.0)
      {
        okflag = false;
        GC.KeepAlive(this);
        return false;
      }

      // Positive-root form of that quadratic. M is tan(theta/2), so theta is twice its arctangent.
      double M = (System.Math.Sqrt(discForM) - dL) / (miExH2 * 2);
      double tanThetad2Local = System.Math.Atan(M);
      double theta = tanThetad2Local * 2;

      // A bend near 0° (sin near zero) has no solution, while one beyond 90° is clamped to exactly
      // 90° and u0 is recomputed.
      if (Calc.IsNearZero(System.Math.Sin(theta))
        || Angle.ToDegree(theta) > 90.0)
      {
        if (Angle.ToDegree(theta) > 90.0)
        {
          // 解あるけど90度以上になる
          u0 = (minusAbsVecResolve + absVecResolve + dL) / (fittedLowerSize * 4);
          // In the u0 set just above, the two absVecResolve terms cancel, leaving dL / (4 ·
          // fittedLowerSize). A result under 0.5 is still rejected.
          theta = System.Math.PI / 2;

          if (u0 < 0.5)
          {
            // 理論的にここは通らない
            okflag = false;
            GC.KeepAlive(this);
            return false;
          }
        }
        else
        {
          // 解無し
          okflag = false;
          GC.KeepAlive(this);
          return false;
        }
      }

      double sinTheta = System.Math.Sin(theta);
      // Arc offsets scale the untrimmed face sizes by u0; with u0 at 0.5 and a lower face 400
      // across, lowerHeight is 200.
      double lowerHeight = u0 * lowerExternalSize;
      double upperHeight = u0 * upperExternalSize;
      double tanThetaHalf = System.Math.Tan(theta * 0.5);

      Point cDirSum = shapeOfUpper.Center - fittedLower.Center;
      // Sideways component of the center offset along normal; it is subtracted from the upper
      // arc's anchor point below.
      double upperMoveDist = cDirSum.ComponentsOfVector(normal);

      // The lower arc's vector and normal follow the sign of the rise, so the S can bend toward
      // either side of lowerTangent.
      if (uintVecResolve >= 0.0)
      {
        arcOfLower.Vector = lowerTangent;
        arcOfLower.Normal = -normal;
      }
      else
      {
        arcOfLower.Vector = -lowerTangent;
        arcOfLower.Normal = crossNormal;
      }

      // When the bend turns toward the edge chosen by right, half the face size is added to
      // lowerHeight; otherwise it is subtracted. With lowerHeight 200 and a 400 face, that gives
      // 400 or 0.
      if ((uintVecResolve >= 0.0 && right) || (uintVecResolve < 0.0 && !right))
      {
        if (vertical)
        {
          arcOfLower.Radius = shapeOfLower.Height * 0.5 + lowerHeight;
        }
        else
        {
          arcOfLower.Radius = shapeOfLower.Width * 0.5 + lowerHeight;
        }
      }
      else
      {
        if (vertical)
        {
          arcOfLower.Radius = lowerHeight - shapeOfLower.Height * 0.5;
        }
        else
        {
          arcOfLower.Radius = lowerHeight - shapeOfLower.Width * 0.5;
        }
      }

      // Abs keeps the radius non-negative when lowerHeight is smaller than half the face.
      arcOfLower.Radius = System.Math.Abs(arcOfLower.Radius);
      Point pt = new Point();
      // pt is the lower face edge on the side chosen by right: Top or Right when true, Bottom or
      // Left when false.
      if (right)
      {
        if (vertical)
        {
          pt = shapeOfLower.Top;
        }
        else
        {
          pt = shapeOfLower.Right;
        }
      }
      else
      {
        if (vertical)
        {
          pt = shapeOfLower.Bottom;
        }
        else
        {
          pt = shapeOfLower.Left;
        }
      }

      // The center is pt moved past the lower straight along the lower face normal, then one
      // radius back along arcOfLower.Vector.
      Point lCen = pt + upperNormal * straightOfLower - arcOfLower.Vector * arcOfLower.Radius;
      arcOfLower.Center = lCen;
      arcOfLower.StartAngle = 0;
      arcOfLower.SweepAngle = Angle.ToDegree(theta);


      // The upper arc takes the vector and normal pairing that the lower arc uses for the opposite
      // sign of the rise.
      if (uintVecResolve >= 0.0)
      {
        arcOfUpper.Vector = -lowerTangent;
        arcOfUpper.Normal = crossNormal;
      }
      else
      {
        arcOfUpper.Vector = lowerTangent;
        arcOfUpper.Normal = -normal;
      }

      // The radius rule is the inverse of the lower arc's: the case that adds half the face there
      // subtracts it here.
      if ((uintVecResolve >= 0.0 && right) || (uintVecResolve < 0.0 && !right))
      {
        if (vertical)
        {
          arcOfUpper.Radius = upperHeight - heightOfUpper * 0.5;
        }
        else
        {
          arcOfUpper.Radius = upperHeight - widthOfUpper * 0.5;
        }
      }
      else
      {
        if (vertical)
        {
          arcOfUpper.Radius = heightOfUpper * 0.5 + upperHeight;
        }
        else
        {
          arcOfUpper.Radius = widthOfUpper * 0.5 + upperHeight;
        }
      }

      arcOfUpper.Radius = System.Math.Abs(arcOfUpper.Radius);
      Point tmpPt = new Point();

      // tmpPt is the upper face edge on the side chosen by right, taken from the untrimmed upper
      // center and size.
      if (right)
      {
        if (vertical)
        {
          tmpPt = centerOfUpper + lowerTangent * (heightOfUpper * 0.5);
        }
        else
        {
          tmpPt = centerOfUpper + lowerTangent * (widthOfUpper * 0.5);
        }
      }
      else
      {
        if (vertical)
        {
          tmpPt = centerOfUpper - lowerTangent * (heightOfUpper * 0.5);
        }
        else
        {
          tmpPt = centerOfUpper - lowerTangent * (widthOfUpper * 0.5);
        }
      }

      // Removing the sideways offset lines the anchor up with the lower arc. The upper straight
      // and one radius are then backed off, as for the lower center.
      tmpPt -= normal * upperMoveDist;
      Point uCen = tmpPt - upperNormal * straightOfUpper - arcOfUpper.Vector * arcOfUpper.Radius;
      arcOfUpper.Center = uCen;
      // Starting at -theta with a sweep of theta makes the upper arc end at angle 0.
      arcOfUpper.StartAngle = -Angle.ToDegree(theta);
      arcOfUpper.SweepAngle = Angle.ToDegree(theta);

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// Divides the points.
    /// </summary>
    /// <param name="arc">The arc.</param>
    /// <param name="line">The line.</param>
    /// <param name="normal">The normal.</param>
    /// <param name="vector">The vector.</param>
    /// <param name="divideCount">The divide count.</param>
    /// <returns></returns>
    PointArray DividePoints(Arc arc, Line line, Point normal, Point vector, int divideCount)
    {
      // addDirV is the unit cross of normal and vector. It and vector trade roles as the
      // projection direction and the plane axis, depending on the arc.
      Point addDir = Point.Cross(normal, vector);
      Point addDirV = addDir.UnitVector();
      PointArray ptArray = new PointArray();
      // When the arc normal is parallel to vector, points are projected along vector; otherwise
      // they are projected along addDirV.
      bool isAddDir = arc.Normal.IsParallel(vector) ? false : true;
      PointArray ptsc = arc.Divide(divideCount);

      Point dirLC = new Point();
      Point dirLCOther = new Point();

      if (isAddDir)
      {
        dirLC = addDirV;
        dirLCOther = vector;
      }
      else
      {
        dirLC = vector;
        dirLCOther = addDirV;
      }

      // The target plane passes through line.S, and its normal is the unit cross of line.Vector
      // and dirLCOther, so it contains both directions.
      Plane srPl = new Plane();
      srPl.Point = line.S;
      Point tmpPt = Point.Cross(line.Vector, dirLCOther);
      Point dis = tmpPt.UnitVector();
      srPl.Normal = dis;

      // Each arc division point is projected onto that plane along dirLC, giving one result per
      // point from arc.Divide, in the same order.
      foreach (Point q in ptsc)
      {
        Point q2 = srPl.Project(q, dirLC);
        ptArray.Add(q2);
      }

      GC.KeepAlive(this);
      return ptArray;
    }

    /// <summary>
    /// Divides the points.
    /// </summary>
    /// <param name="line">The line.</param>
    /// <param name="divideCount">The divide count.</param>
    /// <returns></returns>
    PointArray DividePoints(Line line, int divideCount)
    {
      PointArray ptArray = new PointArray();
      // A divideCount of 0 makes divLen non-finite, but the loop then adds nothing and only line.S
      // is returned.
      double divLen = line.Length() / divideCount;
      Point tmp = line.S;
      ptArray.Add(tmp);

      // Adds divideCount further points, each one step of line.Vector times divLen. For length 100
      // and divideCount 4, it returns 5 points 25 apart when line.Vector has unit length.
      for (int i = divideCount; i > 0; i--)
      {
        Point v = line.Vector * divLen;
        tmp += v;
        ptArray.Add(tmp);
      }

      GC.KeepAlive(this);
      return ptArray;
    }

    /// <summary>
    /// S字の張合せ時の調整用の安全角度部分のS曲線
    /// </summary>
    /// <param name="angle">The angle.</param>
    /// <param name="chain1">The chain1.</param>
    /// <param name="chain2">The chain2.</param>
    /// <param name="straight1">The straight1.</param>
    /// <returns></returns>
    bool SetCardBoardSCurveAngle(double angle, ChainedItem chain1, ChainedItem chain2, double straight1)
    {
      // A zero angle would make h below infinite, so it is rejected first.
      if (Calc.IsNearZero(angle))
      {
        GC.KeepAlive(this);
        return false;
      }

      double length = GetCardBoardRectSCurve(chain1, chain2);
      double tan = System.Math.Tan(Angle.ToRadian(angle));

      if (!Calc.IsNearZero(tan))
      {
        Point start = new Point();
        Point end = new Point();
        Point add = new Point();
        Point normal = new Point();
        Point center = new Point();
        Point addDirV = new Point();
        Point moveV = new Point();
        Point sDir = new Point();
        Point eDir = new Point();

        Rectangle src = chain1.GetRectangle();
        // Outside viewport 0, the face rectangle is moved to the origin, transformed by the
        // viewport matrix and moved back, so the transform acts about its own center.
        if (CurrentViewportID != 0)
        {
          Matrix trans = new Matrix();
          trans = CurrentViewport.TransformMatrix;
          Point pt = src.Center;
          src.Center -= pt;
          src *= trans;
          src.Center += pt;
        }

        Point yVec = YVector;
        double chaneOffsetY = Point.Valvavan(chain2.Point - chain1.Point, yVec);
        Point zVec = Normal;
        double changeOffsetZ = Point.Valvavan(chain2.Point - chain1.Point, zVec);
        double len;

        // If the chains have no offset along the joint's YVector, the face height is used;
        // otherwise the width.
        if (Calc.IsNearZero(chaneOffsetY))
        {
          len = src.Height;
        }
        else
        {
          len = src.Width;
        }

        // start is the face's top edge midpoint backed off by straight1 along the face normal. end
        // is start plus len times the cross of -src.Vector and the face normal turned by angle
        // about src.Vector.
        add = src.YVector * (len * 0.5);
        Point mstr = src.Center + add;
        start = mstr - src.Normal * straight1;
        addDirV = -src.Normal;
        addDirV.RotateV(src.Vector, angle);
        normal = Point.Cross(-src.Vector, addDirV) * len;
        end = start + normal;

        moveV = src.YVector * (len * 0.5);
        Point movePoint = src.Center - moveV;
        sDir = movePoint - src.Normal * straight1;
        eDir = end + addDirV;
        Line crLine = new Line();

        // Crossing of the line from movePoint through sDir with the line from end through eDir.
        // The distance from movePoint to that crossing becomes the radius, and no crossing returns
        // false.
        if (Line.GetCrossPoint(movePoint, sDir, end, eDir, ref crLine))
        {
          center = movePoint - crLine.E;
          double radius = center.Length();
          // Total length is h = |length| / tan(angle), plus radius, plus straight1. For length 100
          // at 45°, radius 30 and straight1 50, it is 100 + 30 + 50 = 180, written to data slots 0
          // and 2.
          double h = System.Math.Abs(length) / System.Math.Tan(Angle.ToRadian(angle));
          double totLen = System.Math.Abs(h) + (radius + straight1);
          set_Data(0, totLen);
          set_Data(2, totLen);
          return true;
        }
        else
        {
          GC.KeepAlive(this);
          return false;
        }
      }

      // Reached when tan(angle) is near zero, for example at 180°.
      GC.KeepAlive(this);
      return false;
    }
  }
}
